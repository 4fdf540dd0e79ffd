namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Specifies the freeze action.
	/// </summary>
	public enum FreezeAction : byte
	{
		/// <summary>
		/// Specifies the start of the freeze.
		/// </summary>
		Start,
		/// <summary>
		/// Specifies continuation of the freeze.
		/// </summary>
		Continue,
		/// <summary>
		/// Specfies the end of the freeze.
		/// </summary>
		Stop,
	}
}
