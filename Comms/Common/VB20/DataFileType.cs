namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Specifies the type of data file.
	/// </summary>
	public enum DataFileType : byte
	{
		/// <summary>
		/// Specifies a JPG file.
		/// </summary>
		Jpg,
		/// <summary>
		/// Specfies an audio file.
		/// </summary>
		Audio,
		/// <summary>
		/// Specifies a log file.
		/// </summary>
		Log,
		/// <summary>
		/// Specifies a video file.
		/// </summary>
		Video,
		/// <summary>
		/// Specifies an event file.
		/// </summary>
		Event,
		/// <summary>
		/// Specifies a location file.
		/// </summary>
		GPS,
		/// <summary>
		/// Specifies an audio out file.
		/// </summary>
		AudioOut = 99,
	}
}
