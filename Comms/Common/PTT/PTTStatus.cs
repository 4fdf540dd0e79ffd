/*
 * Byte-backed PTT status codes, from OK (0) through Unavailable (3).
 */
namespace Melledor.StreamingServer.Comms.Common.PTT
{
	public enum PTTStatus : byte
	{
		OK			= 0,
		Busy		= 1,
		Free		= 2,
		Unavailable	= 3,
	}
}
