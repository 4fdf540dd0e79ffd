namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Indicates the status of an alarm output.
	/// </summary>
	public enum AlarmOutputStatus : byte
	{
		/// <summary>
		/// The output is off.
		/// </summary>
		Off,
		/// <summary>
		/// The output is on.
		/// </summary>
		On,
		/// <summary>
		/// The output is disabled.
		/// </summary>
		Disabled = 255,
	}
}
