namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    /// <summary>
    /// Single-bit values that stay clear of enPresetOperations' 16 and 32, so an action and an
    /// operation can be OR'd.
    /// </summary>
    public enum enPresetActions
    {
        enGet = 1,      // vShowPresets was previously titled "vGetPresets".
        enGoto = 2,     // vRequestPreset       "vShowPreset"
        enSet = 4,      // vSetPreset
        enDel = 8,      // vDeletePreset
    };

    public enum enPresetOperations
    {
        enPresets = 16, // vSetPresetOperation Prefix
        enTours = 32,   // vSetTourOperation Prefix                          
    }
}
