namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Indicats the status of JPEG recording.
	/// </summary>
	public enum JpgRecordingStatus : byte
	{
		/// <summary>
		/// JPG recording is off.
		/// </summary>
		Off,
		/// <summary>
		/// JPG recording is on.
		/// </summary>
		On,
		/// <summary>
		/// JPG recording is disabled.
		/// </summary>
		Disabled = 255,
		/// <summary>
		/// Shares 0x01 with On, so a received byte 1 matches both names.
		/// </summary>
		Recording = 0x01,
		NotRecording = 0x02
	}
}
