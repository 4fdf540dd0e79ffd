// Stand-in for the microphone that push-to-talk audio comes from (a device): it gives silent buffers.
namespace DesktopCapture
{
	internal class Microphone
	{
		/// <summary>
		/// The size of one buffer: 20 ms of 8 kHz 16-bit mono audio.
		/// </summary>
		public const int BufferBytes = 320;

		/// <summary>
		/// Reads the next buffer of talk audio.
		/// </summary>
		public byte[] Read()
		{
			return new byte[BufferBytes];
		}
	}
}
