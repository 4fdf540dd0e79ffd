namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    /// <summary>
    /// Type of PTZ the encoder supports.
    /// </summary>
    public enum PtzTranslation : byte
    {
        /// <summary>
        /// None.
        /// </summary>
        None,
        /// <summary>
        /// Overview encoder.
        /// </summary>
        Overview,
        /// <summary>
        /// PelcoD type of PTZ.
        /// </summary>
        PelcoD,
        /// <summary>
        /// PelcoP type of PTZ.
        /// </summary>
        PelcoP,
        /// <summary>
        /// Visca type of PTZ, used in the EMHY encoder.
        /// </summary>
        Visca,
        /// <summary>
        /// ForwardVision PTZ.
        /// </summary>
        ForwardVision,
        /// <summary>
        /// Apec type of PTZ, used in the AZ820 encoder.
        /// </summary>
        Apec,
        /// <summary>
        /// Canon PTZ system.
        /// </summary>
        Canon, // Canon SCC-54
        /// <summary>
        /// Values continue implicitly: Canon is 7, Sonic 8, Dstl 9 and CanonME 10. Inserting or
        /// reordering any member here changes the value of every member after it.
        /// </summary>
        Sonic, // Sonic
        Dstl,
        /// <summary>
        /// CANON_ME type of PTZ
        /// </summary>
        CanonME,
    };
}
