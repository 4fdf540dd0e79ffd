namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Indicates the status of audio recording.
	/// </summary>
	public enum AudioRecordingStatus : byte
	{
		/// <summary>
		/// The audio recording is off.
		/// </summary>
		Off,
		/// <summary>
		/// The audio recording is on.
		/// </summary>
		On,
		/// <summary>
		/// The audio recording is disabled.
		/// </summary>
		Disabled = 255,
	}
}
