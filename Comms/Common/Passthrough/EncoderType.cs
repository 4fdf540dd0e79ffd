namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    /// <summary>
    /// Type of encoder this is.
    /// </summary>
    public enum EncoderType : byte
    {
        /// <summary>
        /// Melledor encoder
        /// </summary>
        Melledor,
        /// <summary>
        /// VideoBridge encoder
        /// </summary>
        VB20,
        /// <summary>
        /// Android encoder
        /// </summary>
        Android,
        /// <summary>
        /// Unknown encoder
        /// </summary>
        Unknown = 255,
    }
}
