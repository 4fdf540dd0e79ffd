using System.ComponentModel;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Every member has an explicit number, so declaration order never affects a value. The
    /// negative members sit below the event types numbered 1 to 17. Nothing is assigned 0, so
    /// default(TriggeredEventTypes) matches no named member. The Description text is a display
    /// string read through System.ComponentModel, and it can change without altering the stored
    /// number.
    /// </summary>
    public enum TriggeredEventTypes
    {
        /// <summary>No Type Assigned</summary>
        [Description("Encoder Connect / Disconnect")]
        EncoderConnectDisconnect = -4,
        /// <summary>No Type Assigned</summary>
        [Description("Encoder connect")]
        EncoderConnect = -3,
        /// <summary>No Type Assigned</summary>
        [Description("Encoder disconnect")]
        EncoderDisconnect = -2,
        /// <summary>No Type Assigned</summary>
        [Description("Unknown")]
        Unknown = -1,

        /// <summary>IO event</summary>
        [Description("IO")]
        IO = 1,
        /// <summary>bookmark event</summary>
        [Description("Bookmark")]
        Bookmark = 2,
        /// <summary>VMD event</summary>
        [Description("VMD")]
        VMD = 3,

        /// <summary>GPS event</summary>
        [Description("GPS")]
        GPS = 4,
        /// <summary>ONVIF event</summary>
        [Description("ONVIF")]
        ONVIF = 5,
        /// <summary>Tamper event</summary>
        [Description("Tamper")]
        Tamper = 6,
        /// <summary>Hardware event</summary>
        [Description("Hardware")]
        Hardware = 7,

        /// <summary>Vibration event</summary>
        [Description("Vibration")]
        Vibration = 8,

        /// <summary>Seismic event</summary>
        [Description("Seismic")]
        Seismic = 9,

        /// <summary>Pressure event</summary>
        [Description("Pressure")]
        Pressure = 10,

        /// <summary>Audio event</summary>
        [Description("Audio")]
        Audio = 11,

        /// <summary>Device event</summary>
        [Description("Device")]
        Device = 12,
        /// <summary>Configuration change event</summary>
        [Description("Configuration Change")]
        ConfigurationChange = 13,

        /// <summary>SystemMonitoring event</summary>
        [Description("System Monitoring")]
        SystemMonitoring = 14,

        /// <summary>Security event</summary>
        [Description("Security")]
        Security = 15,

        /// <summary>Disk error event</summary>
        [Description("Disk Error")]
        DiskError = 16,

        // 1.4.10
        /// <summary>Recording event</summary>
        [Description("Recording")]
        Recording = 17,
    }
}
