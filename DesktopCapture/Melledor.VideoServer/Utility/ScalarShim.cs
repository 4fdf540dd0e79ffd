/*
 * Wraps a native scaler handle from AVShim.dll: the constructor obtains it, Scale and ClearImage
 * pass it with AvImage arguments to native calls and return their integer results, and Dispose or
 * the finalizer releases it once. After disposal, calls pass a zero handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

using Melledor.VideoServer.Filters;

namespace Melledor.VideoServer.Utility
{
    internal class ScalarShim : IDisposable
    {
        private int _handle = 0;
        private bool _disposed = false;

        [DllImport("AVShim.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ScalarCreate();
        [DllImport("AVShim.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int Scale(int handle, AvImage source, AvImage dest);
        [DllImport("AVShim.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ClearImage(int handle, AvImage source);
        [DllImport("AVShim.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ClearImage2(int handle, AvImage source, byte y, byte u, byte v);
        [DllImport("AVShim.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ScalarClose(int handle);

        public ScalarShim()
        {
            _handle = ScalarCreate();

            // A non-positive result counts as failure, so a constructed instance holds a positive
            // handle until disposal.
            if (_handle <= 0)
            {
                throw new ApplicationException("Failed to create scalar handle");
            }
        }

        public int Scale(AvImage source, AvImage dest)
        {
            return Scale(_handle, source, dest);
        }

        public int ClearImage(AvImage source)
        {
            // Uses the five-argument native clear with all three channel bytes set to zero.
            return ClearImage2(_handle, source, 0, 0, 0);
        }

        public int ClearImage(AvImage source, byte y, byte u, byte v)
        {
            return ClearImage2(_handle, source, y, u, v);
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is no longer needed once the handle is closed.
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // The flag makes repeated calls no-ops; the handle is closed whether or not disposing
            // is true, since it is unmanaged.
            if (!this._disposed)
            {
                if (this._handle != 0)
                {
                    ScalarClose(_handle);
                    _handle = 0;
                }

                _disposed = true;
            }
        }

        ~ScalarShim()
        {
            Dispose(false);
        }
    }
}
