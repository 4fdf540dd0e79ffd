using System;
using System.Drawing;

namespace Melledor.VideoServer
{
    /// <summary>
    /// Writes images into a named shared memory image buffer. A writer can read back what it holds.
    /// </summary>
    public interface ISharedMemoryImageWriter : ISharedMemoryImageReader
    {
        #region Methods
        /// <summary>
        /// Get a buffer suitable for writing an image into
        /// </summary>
        IntPtr GetNextImageWriteBuffer(out Int32 bufferSize);

        /// <summary>
        /// Clear the image.
        /// </summary>
        bool Clear();

        /// <summary>
        /// Send a Bitmap to the remote process, in raw pixel format
        /// </summary>
        bool SendImage(Image image);

        /// <summary>
        /// Send an image to the remote process. This identifies a FourCC or PixelFormat
        /// </summary>
        bool SendImage(SharedMemoryFourCC format, Int32 width, Int32 height, byte[] data);

        /// <summary>
        /// Send an image to the remote process. This identifies a FourCC or PixelFormat
        /// </summary>
        bool SendImage(SharedMemoryFourCC format, Int32 width, Int32 height, byte[] data, Int32 datalen);

        /// <summary>
        /// Send an image to the remote process. This identifies a FourCC or PixelFormat
        /// </summary>
        bool SendImage(SharedMemoryFourCC format, Int32 width, Int32 height, byte[] data, Int32 startidx, Int32 datalen);

        /// <summary>
        /// Send an image to the remote process. This identifies a FourCC or PixelFormat.
        /// No copy is made when data is the buffer returned by GetNextImageWriteBuffer.
        /// </summary>
        bool SendImage(SharedMemoryFourCC format, Int32 width, Int32 height, IntPtr data, Int32 datalen);
        #endregion
    }
}
