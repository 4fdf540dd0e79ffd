namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Indicates the status of channel recording.
	/// </summary>
	public enum ChannelRecordingStatus : byte
	{
		/// <summary>
		/// The channel recording is off.
		/// </summary>
		Off,
		/// <summary>
		/// The channel recording is on.
		/// </summary>
		On,
		/// <summary>
		/// The channel recording is disabled.
		/// </summary>
		Disabled = 255,
	}
}
