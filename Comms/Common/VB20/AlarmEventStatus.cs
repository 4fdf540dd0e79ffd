namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Describes the status of an alarm even (Triggered or not).
    /// </summary>
    public enum AlarmEventStatus : byte
    {
        /// <summary>
        /// The alarm status is off, the alarm not triggered.
        /// </summary>
        Off,
        /// <summary>
        /// The alarm status is on, the alarm is triggered.
        /// </summary>
        On,
        /// <summary>
        /// The alarm event is disabled.
        /// </summary>
        Disabled = 255,
    }
}
