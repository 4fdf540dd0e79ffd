namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Indicates the status of an alarm input.
	/// </summary>
	public enum AlarmInputStatus : byte
	{
		/// <summary>
		/// The input is off.
		/// </summary>
		Off,
		/// <summary>
		/// The input is on.
		/// </summary>
		On,
		/// <summary>
		/// The input is disabled.
		/// </summary>
		Disabled = 255,
	}
}
