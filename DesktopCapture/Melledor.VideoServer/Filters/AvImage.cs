using System;
using System.Runtime.InteropServices;

namespace Melledor.VideoServer.Filters
{
    /// <summary>
    /// An image as AVShim reads and writes it. Passed by reference: the native side receives a pointer to
    /// struct { int32 width, height, format; void* planes[3]; int32 strides[3]; } (natural alignment).
    /// Packed formats (RGB24, RGB32) use plane 0 only; I420 and YV12 use planes 0, 1, 2 in their memory order
    /// (I420: Y, U, V; YV12: Y, V, U). A stride is the byte distance from one row to the next; a negative stride
    /// with the plane pointing at the last row in memory walks a bottom-up image.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AvImage
    {
        #region Public Fields
        /// <summary>
        /// Field order and sizes must match the native struct. Inserting or reordering fields
        /// changes what the native side reads.
        /// </summary>
        public Int32 Width;
        public Int32 Height;
        public SharedMemoryFourCC Format;
        public IntPtr Plane0;
        public IntPtr Plane1;
        public IntPtr Plane2;
        public Int32 Stride0;
        public Int32 Stride1;
        public Int32 Stride2;
        #endregion

        #region Public Methods
        public AvImage()
        {
        }

        /// <summary>
        /// A packed image (RGB24, RGB32) of one plane
        /// </summary>
        public AvImage(SharedMemoryFourCC format, Int32 width, Int32 height, IntPtr plane, Int32 stride)
        {
            // Plane1, Plane2 and their strides stay zero, because a packed format uses plane 0
            // only.
            Format = format;
            Width = width;
            Height = height;
            Plane0 = plane;
            Stride0 = stride;
        }
        #endregion
    }
}
