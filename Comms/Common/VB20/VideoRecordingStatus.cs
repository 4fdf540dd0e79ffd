namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Specifies the status of video recording.
	/// </summary>
	public enum VideoRecordingStatus : byte
	{
		/// <summary>
		/// Video recording is off.
		/// </summary>
		Off,
		/// <summary>
		/// Video recording is on.
		/// </summary>
		On,
		/// <summary>
		/// Video recording is disabled.
		/// </summary>
		Disabled = 255,
		/// <summary>
		/// These share values with On and Off, so a status of 1 may print as either On or
		/// Recording.
		/// </summary>
		Recording = 0x01,
		NotRecording = 0x00
	}
}
