namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Specifies the freeze response.
	/// </summary>
	public enum FreezeResponse : byte
	{
		/// <summary>
		/// Specifies the freeze request has been accepted.
		/// </summary>
		OK,
		/// <summary>
		/// Specifies the other free has the ability to freeze.
		/// </summary>
		Busy,
	}
}
