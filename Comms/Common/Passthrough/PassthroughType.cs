namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    /// <summary>
    /// The passthrough type.
    /// </summary>
    public enum PassthroughType : byte
    {
        /// <summary>
        /// Raw PTZ bytes.
        /// </summary>
        PTZBytes,
        /// <summary>
        /// Get tha last full frame.
        /// </summary>
        Snapshot,
        /// <summary>
        /// Get the last signal strength update.
        /// </summary>
        SignalStrength,
        /// <summary>
        /// Capabilities of the encoder.
        /// </summary>
        Capabilities,
        /// <summary>
        /// Type of PTZ.
        /// </summary>
        PTZ,
        /// <summary>
        /// Profile change.
        /// </summary>
        ProfileChange,
        /// <summary>
        /// Input change.
        /// </summary>
        InputChange,
        /// <summary>
        /// XML for custom PTZ.
        /// </summary>
        XmlMessage,
        /// <summary>
        /// Setup of profiles.
        /// </summary>
        ProfileOptions,
        /// <summary>
        /// Type of encoder this is.
        /// </summary>
        EncoderType = 10,
        /// <summary>
        /// Get which input the encoder is currently on, and if it's cycling.
        /// </summary>
        CycleInputOptions,
        /// <summary>
        /// Get a snapshot of a specific input type, if there is one.
        /// </summary>
        InputSnapshot,
        /// <summary>
        /// Display text over the video.
        /// </summary>
        StreamText,
        /// <summary>
        /// Send raw data over the socket tunnel.
        /// </summary>
        SocketBytes,
        /// <summary>
        /// Data Saver mode.
        /// </summary>
        DataSaver,
        /// <summary>
        /// Encryption Status
        /// </summary>
        EncryptionStatusOrSet,
        /// <summary>
        /// Encryption Public Key Changed
        /// </summary>
        EncryptionPublicKeyChange,
        /// <summary>
        /// List of services available on the device.
        /// </summary>
        SocketTunnelServices,
        /// <summary>
        /// Framed Zoom information
        /// </summary>
        FramedZoom,
        /// <summary>
        /// Ctrl Unit ID
        /// </summary>
        CCUID,
        /// <summary>
        /// PTZ Lock message
        /// </summary>
        PtzLock,
        /// <summary>
        /// PreSet
        /// </summary>
        PreSet,
    }
}
