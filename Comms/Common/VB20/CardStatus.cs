namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Indicates the status of the SD memory card.
	/// </summary>
	public enum CardStatus : byte
	{
		/// <summary>
		/// The SD card is unmounted.
		/// </summary>
		Unmounted,
		/// <summary>
		/// The SD card is mounted.
		/// </summary>
		Mounted,
		/// <summary>
		/// The SD card is disabled.
		/// </summary>
		Disabled = 255,
	}
}
