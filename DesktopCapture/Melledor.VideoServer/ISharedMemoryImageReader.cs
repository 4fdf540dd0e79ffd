using System;

namespace Melledor.VideoServer
{
    /// <summary>
    /// Reads the latest image from a named shared memory image buffer
    /// </summary>
    public interface ISharedMemoryImageReader
    {
        #region Methods
        /// <summary>
        /// Get the latest read buffer
        /// </summary>
        bool GetLatestImageReadBuffer(out SharedMemoryFourCC format, out Int32 width, out Int32 height, out IntPtr pData, out Int32 pDataSize);
        #endregion
    }
}
