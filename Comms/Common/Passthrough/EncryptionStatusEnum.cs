namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    /// <summary>
    /// The Encryption Status of the Encoder
    /// </summary>
    public enum EncryptionStatusEnum : byte
    {
        /// <summary>
        /// The encryption is currently disabled
        /// </summary>
        Off,
        /// <summary>
        /// The encryption is currently enabled
        /// </summary>
        On,
        /// <summary>
        /// Encryption status is unknown
        /// </summary>
        Unknown = 255,
    }
}
