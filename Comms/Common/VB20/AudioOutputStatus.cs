namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Indicates the status of an audio output.
	/// </summary>
	public enum AudioOutputStatus : byte
	{
		/// <summary>
		/// The audio output is off.
		/// </summary>
		Off,
		/// <summary>
		/// The audio output is on.
		/// </summary>
		On,
		/// <summary>
		/// The audio output is disabled.
		/// </summary>
		Disabled = 255,
	}
}
