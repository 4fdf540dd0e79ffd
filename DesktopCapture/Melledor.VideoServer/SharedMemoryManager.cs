/*
 * Publishes video frames and short text strings to other processes through named Windows shared
 * memory. SharedMemoryManager hands out one cached writer per integer id. Each writer creates or
 * opens a mapping backed by the paging file, named from the manager's prefix and the id, and a
 * named mutex guards that setup. Every mapping holds one index byte followed by three fixed-size
 * slots. A writer fills the slot after the current one and only then stores its index in the first
 * byte, while a reader reads whichever slot that byte names. The reader interfaces are served by
 * the same writer objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Melledor.VideoServer
{
    /// <summary>
    /// Owns every writer it creates and disposes them when it is disposed. All dictionary access
    /// goes through _objectLock, so ids can be requested from several threads.
    /// </summary>
    class SharedMemoryManager : IDisposable
    {
        #region SharedMemoryAccessor Class
        /// <summary>
        /// Base wrapper for one mapped view. The constructor creates or opens the mapping and maps
        /// it. Dispose unmaps the view and closes the mapping, and can first let the derived class
        /// blank the content.
        /// </summary>
        private class SharedMemoryAccessor : IDisposable
        {
            #region Interop
            [DllImport("kernel32", SetLastError = true)]
            private static extern IntPtr CreateMutex(IntPtr sec, bool bInitialOwner, String lpName);

            [DllImport("kernel32", SetLastError = true)]
            private static extern int ReleaseMutex(IntPtr handle);

            [DllImport("kernel32", SetLastError = true)]
            private static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

            [DllImport("kernel32", SetLastError = true)]
            protected static extern void CopyMemory(IntPtr destination, IntPtr source, int length);

            [DllImport("kernel32.dll", SetLastError = true)]
            private static extern int WaitForSingleObject(IntPtr handle, int ms);

            [DllImport("kernel32", SetLastError = true)]
            private static extern IntPtr CloseHandle(IntPtr handle);

            /// <summary>
            /// Passing INVALID_HANDLE_VALUE as the file handle gives a mapping backed by the system
            /// paging file instead of a disk file.
            /// </summary>
            [DllImport("kernel32", SetLastError = true)]
            private static extern IntPtr CreateFileMapping(int hFile, IntPtr lpAttributes, int flProtect,
                int dwMaxSizeHigh, int maxSizeLow, string lpName);

            [DllImport("kernel32", SetLastError = true)]
            private static extern IntPtr OpenFileMapping(int access, bool inheritHandle, string name);

            [DllImport("kernel32", SetLastError = true)]
            private static extern IntPtr MapViewOfFile(IntPtr handle, int dwAccess, int dwFileOffsetHigh,
                int dwFileOffsetLow, int bytesToMap);
            #endregion

            #region Private Fields
            /// <summary>
            /// Byte size requested for the mapping. Each derived accessor supplies it from its own
            /// layout constant, and it is set once by the constructor.
            /// </summary>
            readonly int SHARED_MEMORY_SIZE;
            /// <summary>
            /// _fileMapping is the mapping handle and _ptr is the base address of the view. Both
            /// stay IntPtr.Zero if setup failed, and every derived read or write treats a zero _ptr
            /// as nothing to do.
            /// </summary>
            protected IntPtr _fileMapping = IntPtr.Zero;
            protected IntPtr _ptr = IntPtr.Zero;
            private bool _disposed;
            #endregion

            #region Private Methods
            /// <summary>
            /// The shorter constructors chain to clearOnDispose = true and throwOnError = false.
            /// </summary>
            protected SharedMemoryAccessor(int sharedMemorySize, string name) : this(sharedMemorySize, name, true)
            {
            }

            protected SharedMemoryAccessor(int sharedMemorySize, string name, bool clearOnDispose) : this(sharedMemorySize, name, clearOnDispose, false)
            {
            }

            /// <summary>
            /// With throwOnError false, every failure is swallowed and the object is still
            /// constructed, just with _ptr left at zero. With it true, failures surface as
            /// SharedMemoryException, and other exceptions are wrapped in one. The name and size
            /// checks use a non-short-circuit &amp; and throw only when throwOnError is set;
            /// otherwise the values go on into the Windows calls inside the try.
            /// </summary>
            protected SharedMemoryAccessor(int sharedMemorySize, string name, bool clearOnDispose, bool throwOnError)
            {
                // validate name
                if (String.IsNullOrEmpty(name) & throwOnError) throw new SharedMemoryException("Name cannot be null or blank");

                // validate size
                if (sharedMemorySize <= 0 & throwOnError) throw new SharedMemoryException("Shared memory size must be greater than zero");

                SHARED_MEMORY_SIZE = sharedMemorySize;
                Name = name;
                ClearOnDispose = clearOnDispose;

                IntPtr hMutex = IntPtr.Zero;
                bool mutexAcquired = false;
                // A named mutex (the mapping name plus "_M") serializes creation across processes.
                // This makes sure only the process that creates a new mapping initializes it in
                // OnCreated, which runs while the mutex is still held. The lock lasts only for
                // this constructor.
                try
                {
                    // create/get mutex
                    hMutex = CreateMutex(IntPtr.Zero, false, Name + "_M");
                    if (IntPtr.Zero == hMutex)
                    {
                        throw new SharedMemoryException("CreateMutex failed", new Win32Exception(Marshal.GetLastWin32Error()));
                    }

                    // WAIT_ABANDONED counts as acquired: the previous owner ended while holding
                    // the mutex, but ownership still passes to this thread.
                    const int WAIT_ABANDONED = 0x00000080;
                    const int WAIT_OBJECT_0 = 0x00000000;
                    const int WAIT_TIMEOUT = 0x00000102;
                    const int WAIT_FAILED = -1;
                    // lock mutex
                    int wait_res = WaitForSingleObject(hMutex, 5 * 1000);
                    // The wait is bounded at 5 seconds (5 * 1000 ms). A timeout or WAIT_FAILED
                    // throws before the mapping is touched.
                    if (WAIT_OBJECT_0 == wait_res || WAIT_ABANDONED == wait_res)
                    {
                        mutexAcquired = true;
                    }
                    else if (WAIT_TIMEOUT == wait_res)
                    {
                        throw new SharedMemoryException("WaitForSingleObject timed out", new Win32Exception(Marshal.GetLastWin32Error()));
                    }
                    else if (WAIT_FAILED == wait_res)
                    {
                        throw new SharedMemoryException("WaitForSingleObject failed", new Win32Exception(Marshal.GetLastWin32Error()));
                    }

                    // If a mapping with this name already exists, CreateFileMapping opens the
                    // existing one rather than creating a new one.
                    const int INVALID_HANDLE_VALUE = -1;
                    // create or open the shared memory
                    _fileMapping = CreateFileMapping(INVALID_HANDLE_VALUE, IntPtr.Zero, (int)EMemoryProtection.PAGE_READWRITE, 0, SHARED_MEMORY_SIZE, Name);
                    if (IntPtr.Zero == _fileMapping)
                    {
                        throw new SharedMemoryException("CreateFileMapping failed", new Win32Exception(Marshal.GetLastWin32Error()));
                    }

                    // GetLastWin32Error must be read right after CreateFileMapping, before another
                    // interop call replaces the thread's last error. ERROR_ALREADY_EXISTS there is
                    // what tells an opened mapping apart from a new one, and it decides whether
                    // OnCreated initializes the slots.
                    const int ERROR_ALREADY_EXISTS = 183;
                    // indicate if the shared memory already existed
                    bool fileMappingAlreadyExisted = (ERROR_ALREADY_EXISTS == Marshal.GetLastWin32Error());

                    // get a pointer to the shared memory
                    _ptr = MapViewOfFile(_fileMapping, (int)EFileMapAccess.FILE_MAP_WRITE, 0, 0, 0);
                    // MapViewOfFile with 0 bytes maps the whole mapping. On failure the error code
                    // is captured before CloseHandle can change it, and the mapping handle is
                    // closed and zeroed so Dispose has nothing to release.
                    if (IntPtr.Zero == _ptr)
                    {
                        int errcode = Marshal.GetLastWin32Error();
                        CloseHandle(_fileMapping);
                        _fileMapping = IntPtr.Zero;
                        throw new SharedMemoryException(String.Format("MapViewOfFile failed ({0})", errcode), new Win32Exception(errcode));
                    }

                    // allow the derived class to do initialization
                    OnCreated(fileMappingAlreadyExisted);
                }
                catch (SharedMemoryException e)
                {
                    // Rethrows only when the caller asked for errors; otherwise the failure is
                    // dropped and _ptr stays zero.
                    if (throwOnError) throw e;
                }
                catch (Exception e)
                {
                    // Any other exception, including one raised from a derived OnCreated, is
                    // wrapped the same way.
                    if (throwOnError) throw new SharedMemoryException("Unexpected error", e);
                }
                finally
                {
                    // see if we still need to release the mutex
                    if (IntPtr.Zero != hMutex)
                    {
                        // The mutex is released only if the wait succeeded, but the handle is
                        // closed in either case.
                        if (mutexAcquired) ReleaseMutex(hMutex);

                        CloseHandle(hMutex);
                    }
                }
            }

            /// <summary>
            /// The finalizer also runs OnClear and unmaps, because Dispose(bool) does not branch on
            /// disposing.
            /// </summary>
            ~SharedMemoryAccessor()
            {
                Dispose(false);
            }
            #endregion

            #region Protected Methods
            /// <summary>
            /// Allow derived class to be notified the shared memory has been created
            /// </summary>
            /// <param name="already_exists">True if the shared memory already existed</param>
            protected virtual void OnCreated(bool already_exists)
            {
            }
            /// <summary>
            /// Allow derived class to be notified the shared memory is being cleared. Derived class can clear own buffers
            /// </summary>
            /// <returns>True for success</returns>
            protected virtual bool OnClear()
            {
                return true;
            }
            #endregion

            #region IDisposable
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Repeat calls are ignored through _disposed. When ClearOnDispose is set, OnClear runs
            /// before the view is unmapped, since it writes through _ptr; its result is ignored.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (_disposed) return;

                if (IntPtr.Zero != _ptr)
                {
                    if (ClearOnDispose)
                    {
                        OnClear();
                    }
                    UnmapViewOfFile(_ptr);
                    _ptr = IntPtr.Zero;
                }

                if (IntPtr.Zero != _fileMapping)
                {
                    CloseHandle(_fileMapping);
                    _fileMapping = IntPtr.Zero;
                }

                _disposed = true;
            }
            #endregion
            /// <summary>
            /// Kernel object name of the mapping; the mutex name is built from it.
            /// </summary>
            public string Name
            {
                get;
                private set;
            }

            /// <summary>
            /// Has a public setter so the manager can change it after construction. It is read only
            /// at Dispose.
            /// </summary>
            public bool ClearOnDispose
            {
                get;
                set;
            }
        }
        #endregion // SharedMemoryAccessor Class

        #region SharedMemoryImageAccessor Class
        /// <summary>
        /// Lays out an image mapping as one index byte followed by BUFFER_COUNT slots. Each slot is
        /// a 20-byte header plus room for the largest frame: 3840 x 2160 at 4 bytes per pixel.
        /// </summary>
        private class SharedMemoryImageAccessor : SharedMemoryAccessor
        {
            #region Constants
            protected const int BUFFER_COUNT = 3;
            /// <summary>
            /// The header is five Int32 values in this order: total size (header plus data), format
            /// code, width, height, and data length.
            /// </summary>
            protected const int IMAGE_HEADER_SIZE = 20;      // sizeof(SharedMemoryImageHeader)

            protected const int MAX_IMAGEWIDTH = 3840;
            protected const int MAX_IMAGEHEIGHT = 2160;
            protected const int MAX_BYTESPERPIXEL = 4;
            /// <summary>
            /// 3840 * 2160 * 4 = 33,177,600 bytes per frame.
            /// </summary>
            protected const int MAX_IMAGEBYTECOUNT = MAX_IMAGEWIDTH * MAX_IMAGEHEIGHT * MAX_BYTESPERPIXEL;

            protected const int IMAGEPLUSHEADERBYTECOUNT = MAX_IMAGEBYTECOUNT + IMAGE_HEADER_SIZE;

            /// <summary>
            /// 1 + 33,177,620 * 3 = 99,532,861 bytes in total; slot i starts at offset 1 + i *
            /// 33,177,620.
            /// </summary>
            const int SHARED_MEMORY_SIZE = 1 + (IMAGEPLUSHEADERBYTECOUNT * BUFFER_COUNT);   // 1 = sizeof(SharedMemoryImagePlusHeader::currentImageBuffer)
            #endregion //Constants

            #region Private Methods
            protected SharedMemoryImageAccessor(string name) : base(SHARED_MEMORY_SIZE, name)
            {
            }

            protected SharedMemoryImageAccessor(string name, bool clearOnDispose) : base(SHARED_MEMORY_SIZE, name, clearOnDispose)
            {
            }

            protected SharedMemoryImageAccessor(string name, bool clearImageOnDispose, bool throwOnError) : base(SHARED_MEMORY_SIZE, name, clearImageOnDispose, throwOnError)
            {
            }

            /// <summary>
            /// Allow derived class to be notified the shared memory has been created
            /// </summary>
            /// <param name="already_exists">True if the shared memory already existed</param>
            protected override void OnCreated(bool already_exists)
            {
                // Only the process that created the mapping writes an empty I420 frame (0 x 0, no
                // data). A new mapping's memory reads as zeros: index 0, and a slot 0 total size
                // of 0 that the reader rejects. After this send, the index byte is 1 and slot 1
                // holds a valid "no frame" header. Errors throw here so the constructor's catch
                // decides whether they reach the caller.
                if (!already_exists)
                {
                    // clear the shared memory
                    SendImage(SharedMemoryFourCC.I420, 0, 0, IntPtr.Zero, 0, true);
                }
            }
            /// <summary>
            /// Allow derived class to be notified the shared memory is being cleared. Derived class can clear own buffers
            /// </summary>
            /// <returns>True for success</returns>
            protected override bool OnClear()
            {
                // clear the shared memory
                return SendImage(SharedMemoryFourCC.I420, 0, 0, IntPtr.Zero, 0);
            }
            /// <summary>
            /// Non-throwing form, used by OnClear and by the writer's public overloads.
            /// </summary>
            protected bool SendImage(SharedMemoryFourCC format, int width, int height, IntPtr data, int datalen)
            {
                return SendImage(format, width, height, data, datalen, false);
            }

            /// <summary>
            /// Returns false on any failure unless throwOnError is set. With a zero _ptr it writes
            /// nothing.
            /// </summary>
            protected bool SendImage(SharedMemoryFourCC format, int width, int height, IntPtr data, int datalen, bool throwOnError)
            {
                bool imageSent = false;
                try
                {
                    if (IntPtr.Zero == _ptr & throwOnError) throw new SharedMemoryException("SendImage - No _ptr");

                    if (IntPtr.Zero != _ptr)
                    {
                        // Worked example: a 1920 x 1080 RGB32 frame with datalen 8,294,400 stores
                        // a total size of 8,294,420, then the format code, 1920, the height as
                        // passed, and 8,294,400.
                        byte[] headerBuf = new byte[IMAGE_HEADER_SIZE];
                        Buffer.BlockCopy(BitConverter.GetBytes(IMAGE_HEADER_SIZE + datalen), 0, headerBuf, 0, 4);
                        Buffer.BlockCopy(BitConverter.GetBytes((Int32)format), 0, headerBuf, 4, 4);
                        Buffer.BlockCopy(BitConverter.GetBytes(width), 0, headerBuf, 8, 4);
                        Buffer.BlockCopy(BitConverter.GetBytes(height), 0, headerBuf, 12, 4);
                        Buffer.BlockCopy(BitConverter.GetBytes(datalen), 0, headerBuf, 16, 4);

                        // get the buffer index
                        byte bufferIdx = (byte)((Marshal.ReadByte(_ptr) + 1) % BUFFER_COUNT);

                        // write the header
                        IntPtr destination = new IntPtr(((Int64)_ptr) + 1 + (bufferIdx * IMAGEPLUSHEADERBYTECOUNT));
                        // The target slot is the one after the published index; for example, a
                        // published 2 gives slot 0 at offset 1. It always differs from the
                        // published slot, so the frame readers point at stays intact until the
                        // third send after it.
                        Marshal.Copy(headerBuf, 0, destination, headerBuf.Length);

                        // advance to the image data
                        destination = new IntPtr(((Int64)destination) + headerBuf.Length);

                        // When the caller filled the slot directly through
                        // GetNextImageWriteBuffer, data already equals this address and the copy
                        // is skipped. Otherwise datalen bytes are copied from data. The index byte
                        // is written only after the header and pixels are in place, so readers
                        // switch to a complete slot.
                        if (data != destination)
                        {
                            // write the data
                            CopyMemory(destination, data, datalen);
                        }

                        // swap the current buffer
                        Marshal.WriteByte(_ptr, bufferIdx);

                        imageSent = true;
                    }
                }
                catch (SharedMemoryException e)
                {
                    if (throwOnError) throw e;
                }
                catch (Exception e)
                {
                    if (throwOnError) throw new SharedMemoryException("SendImage - Unexpected error", e);
                }
                return imageSent;
            }
            #endregion
        }
        #endregion // SharedMemoryImageAccessor Class

        #region SharedMemoryImageReader Class
        /// <summary>
        /// Read side of an image mapping. Readers are built with clearOnDispose false, so disposing
        /// one leaves the last frame for other processes.
        /// </summary>
        private class SharedMemoryImageReader : SharedMemoryImageAccessor, ISharedMemoryImageReader
        {
            #region Public Methods
            public SharedMemoryImageReader(string name) : base(name, false)
            {
            }

            public SharedMemoryImageReader(string name, bool throwOnError) : base(name, false, throwOnError)
            {
            }

            protected SharedMemoryImageReader(string name, bool clearImageOnDispose, bool throwOnError) : base(name, clearImageOnDispose, throwOnError)
            {
            }

            /// <summary>
            /// Get the latest read buffer
            /// </summary>
            public bool GetLatestImageReadBuffer(out SharedMemoryFourCC format, out Int32 width, out Int32 height, out IntPtr pData, out Int32 pDataSize)
            {
                // Returns a pointer into the shared slot, not a copy, so the pixels can change
                // once writers reuse that slot. Whenever the result is false, the out values stay
                // at YV12, 0 x 0 and no data.
                bool imageRead = false;
                format = SharedMemoryFourCC.YV12;
                width = 0;
                height = 0;
                pData = IntPtr.Zero;
                pDataSize = 0;

                if (IntPtr.Zero != _ptr)
                {
                    // get the buffer index
                    byte bufferIdx = Marshal.ReadByte(_ptr);
                    // An index byte outside 0..2 does not name a slot of this layout, so nothing
                    // is returned.
                    if (bufferIdx >= BUFFER_COUNT)
                    {
                        return imageRead;
                    }

                    // advance to the image header
                    IntPtr imagePlusHeaderPtr = new IntPtr(((Int64)_ptr) + 1 + (bufferIdx * IMAGEPLUSHEADERBYTECOUNT));

                    // size of data
                    Int32 totalSize = Marshal.ReadInt32(imagePlusHeaderPtr);
                    //validate package size
                    if (totalSize >= IMAGE_HEADER_SIZE - 4)
                    {
                        // advance to the format
                        imagePlusHeaderPtr = new IntPtr(((Int64)imagePlusHeaderPtr) + 4);

                        // read the format
                        format = (SharedMemoryFourCC)Marshal.ReadInt32(imagePlusHeaderPtr);

                        // advance to the width
                        imagePlusHeaderPtr = new IntPtr(((Int64)imagePlusHeaderPtr) + 4);

                        // width
                        width = Marshal.ReadInt32(imagePlusHeaderPtr);

                        // advance to the height
                        imagePlusHeaderPtr = new IntPtr(((Int64)imagePlusHeaderPtr) + 4);

                        // height
                        height = Marshal.ReadInt32(imagePlusHeaderPtr);

                        // zero height or width means no frame
                        if (0 == width || 0 == height)
                        {
                            // A header with 0 width or 0 height, as written by OnCreated and
                            // OnClear, counts as a successful read of "no frame": the call returns
                            // true with pData zero. Reading it needs only the first 16 header
                            // bytes (total size at least IMAGE_HEADER_SIZE - 4), while a real
                            // frame needs all 20.
                            imageRead = true;
                        }
                        else if (totalSize >= IMAGE_HEADER_SIZE)
                        {
                            // advance to the data length
                            imagePlusHeaderPtr = new IntPtr(((Int64)imagePlusHeaderPtr) + 4);

                            // data length
                            Int32 dataLen = Marshal.ReadInt32(imagePlusHeaderPtr);

                            // The data length must fit a slot and be covered by the total size.
                            // For example, a total of 8,294,420 with a data length of 8,294,400
                            // passes, while any data length above 33,177,600 is rejected.
                            if (dataLen >= 0 && dataLen <= MAX_IMAGEBYTECOUNT && totalSize >= dataLen + IMAGE_HEADER_SIZE)
                            {
                                // advance to the image data
                                pData = new IntPtr(((Int64)imagePlusHeaderPtr) + 4);
                                pDataSize = dataLen;

                                imageRead = true;
                            }
                        }
                    }
                }

                return imageRead;
            }
            #endregion

        }
        #endregion // SharedMemoryImageReader Class

        #region SharedMemoryImageWriter Class
        /// <summary>
        /// Write side. It derives from the reader so one object serves both interfaces, and the
        /// manager returns this same object for reading and writing.
        /// </summary>
        private class SharedMemoryImageWriter : SharedMemoryImageReader, ISharedMemoryImageWriter, ISharedMemoryImageReader
        {
            #region Public Methods
            public SharedMemoryImageWriter(string name) : this(name, true)
            {
            }
            public SharedMemoryImageWriter(string name, bool clearImageOnDispose) : this(name, clearImageOnDispose, false)
            {
            }

            public SharedMemoryImageWriter(string name, bool clearImageOnDispose, bool throwOnError) : base(name, clearImageOnDispose, throwOnError)
            {
            }

            /// <summary>
            /// Get a buffer suitable for writing an image into
            /// </summary>
            public IntPtr GetNextImageWriteBuffer(out Int32 bufferSize)
            {
                // Zero-copy path: returns the pixel area of the slot SendImage will fill next,
                // with capacity MAX_IMAGEBYTECOUNT. The caller writes pixels there and then passes
                // this same pointer to SendImage, which publishes without copying. If another send
                // happens between the two calls, SendImage targets a different slot and copies
                // from this pointer into it. With a zero _ptr the call returns IntPtr.Zero and a
                // size of 0.
                IntPtr pData = IntPtr.Zero;
                bufferSize = 0;

                if (IntPtr.Zero != _ptr)
                {
                    // get the buffer index
                    byte bufferIdx = (byte)((Marshal.ReadByte(_ptr) + 1) % BUFFER_COUNT);

                    // advance to the buffer and data
                    pData = new IntPtr(((Int64)_ptr) + 1 + (bufferIdx * IMAGEPLUSHEADERBYTECOUNT) + IMAGE_HEADER_SIZE);

                    bufferSize = MAX_IMAGEBYTECOUNT;
                }

                return pData;
            }

            /// <summary>
            /// Clear the image.
            /// </summary>
            public bool Clear()
            {
                // Publishes an empty 0 x 0 frame, which readers report as "no frame".
                return OnClear();
            }

            /// <summary>
            /// Send a Bitmap to the remote process, in raw pixel format
            /// </summary>
            public bool SendImage(Image image)
            {
                bool imageSent = false;
                // Only Bitmap instances in 24bpp RGB, 32bpp RGB or 32bpp ARGB are sent; any other
                // image, or any exception, yields false. The bitmap is locked read-only for the
                // copy and unlocked in finally.
                Bitmap bitmap = image as Bitmap;

                if (null != bitmap)
                {
                    BitmapData bitmapData = null;

                    try
                    {
                        // see if the bitmap is in a format we recognize
                        SharedMemoryFourCC format = SharedMemoryFourCC.RGB24;
                        switch (image.PixelFormat)
                        {
                            case PixelFormat.Format24bppRgb:
                                format = SharedMemoryFourCC.RGB24;
                                bitmapData = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, image.PixelFormat);
                                break;
                            case PixelFormat.Format32bppRgb:
                            case PixelFormat.Format32bppArgb:
                                format = SharedMemoryFourCC.RGB32;
                                bitmapData = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, image.PixelFormat);
                                break;
                        }

                        if (null != bitmapData)
                        {
                            // The sign of the sent height encodes row order. For a bottom-up
                            // bitmap (negative stride), the lowest address is Scan0 + stride *
                            // (height - 1); that address is sent with a positive height. For a
                            // top-down bitmap, Scan0 is sent with the height negated. Example: 640
                            // x 480 RGB24 with stride -1920 sends 921,600 bytes from Scan0 - 1920
                            // * 479, with height 480.
                            if (bitmapData.Stride < 0)
                            {
                                imageSent = SendImage(format, bitmapData.Width, bitmapData.Height, new IntPtr(bitmapData.Scan0.ToInt64() + (bitmapData.Stride * (bitmapData.Height - 1))), Math.Abs(bitmapData.Stride) * bitmapData.Height);
                            }
                            else
                            {
                                imageSent = SendImage(format, bitmapData.Width, -bitmapData.Height, bitmapData.Scan0, bitmapData.Stride * bitmapData.Height);
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        if (null != bitmapData) bitmap.UnlockBits(bitmapData);
                    }
                }

                return imageSent;
            }

            /// <summary>
            /// Send an image to the remote process. This identifies a FourCC or PixelFormat
            /// </summary>
            public bool SendImage(SharedMemoryFourCC format, Int32 width, Int32 height, byte[] data)
            {
                // Sends the whole array; a null array sends a header with no data.
                return SendImage(format, width, height, data, 0, (data == null ? 0 : data.Length));
            }
            /// <summary>
            /// Send an image to the remote process. This identifies a FourCC or PixelFormat
            /// </summary>
            public bool SendImage(SharedMemoryFourCC format, Int32 width, Int32 height, byte[] data, Int32 datalen)
            {
                // datalen is clipped to the array length.
                return SendImage(format, width, height, data, 0, (data == null ? 0 : Math.Min(data.Length, datalen)));
            }
            /// <summary>
            /// Send an image to the remote process. This identifies a FourCC or PixelFormat
            /// </summary>
            public bool SendImage(SharedMemoryFourCC format, Int32 width, Int32 height, byte[] data, Int32 startidx, Int32 datalen)
            {
                bool imageSent = false;

                // The array is pinned so its address stays fixed during the unmanaged copy;
                // startidx selects the first byte sent. The handle is freed even if the send
                // throws. A null array or a zero length skips pinning and goes to the pointer
                // overload with IntPtr.Zero.
                if (null != data && 0 != datalen)
                {
                    // pin the array
                    System.Runtime.InteropServices.GCHandle handle = System.Runtime.InteropServices.GCHandle.Alloc(data, System.Runtime.InteropServices.GCHandleType.Pinned);
                    try
                    {
                        IntPtr data_ptr =
                            Marshal.UnsafeAddrOfPinnedArrayElement(data,
                                startidx);

                        imageSent = SendImage(format, width, height, data_ptr, datalen);
                    }
                    finally
                    {
                        // unpin the array
                        handle.Free();
                    }
                }
                else
                {
                    imageSent = SendImage(format, width, height, IntPtr.Zero, datalen);
                }

                return imageSent;
            }
            /// <summary>
            /// Send an image to the remote process. This identifies a FourCC or PixelFormat
            /// </summary>
            public new bool SendImage(SharedMemoryFourCC format, Int32 width, Int32 height, IntPtr data, Int32 datalen)
            {
                // Makes the protected base overload public for ISharedMemoryImageWriter. It uses
                // new, so it hides the base method rather than overriding it.
                return base.SendImage(format, width, height, data, datalen);
            }
            #endregion
        }
        #endregion // SharedMemoryImageWriter Class

        #region SharedMemoryTextAccessor Class
        /// <summary>
        /// Uses the same three-slot scheme as the image accessor, but each slot holds a 4-byte
        /// length header and up to 4096 bytes of ASCII text: 1 + 4100 * 3 = 12,301 bytes in total.
        /// </summary>
        private class SharedMemoryTextAccessor : SharedMemoryAccessor
        {
            #region Constants
            protected const int BUFFER_COUNT = 3;
            protected const int TEXT_HEADER_SIZE = 4;      
            protected const int MAX_TEXTBYTECOUNT = 4096;
            protected const int TEXTPLUSHEADERBYTECOUNT = MAX_TEXTBYTECOUNT + TEXT_HEADER_SIZE;
            const int SHARED_MEMORY_SIZE = 1 + (TEXTPLUSHEADERBYTECOUNT * BUFFER_COUNT);
            #endregion //Constants

            #region Private Methods
            protected SharedMemoryTextAccessor(string name) : base(SHARED_MEMORY_SIZE, name)
            {
            }

            protected SharedMemoryTextAccessor(string name, bool clearOnDispose) : base(SHARED_MEMORY_SIZE, name, clearOnDispose)
            {
            }

            protected SharedMemoryTextAccessor(string name, bool clearOnDispose, bool throwOnError) : base(SHARED_MEMORY_SIZE, name, clearOnDispose, throwOnError)
            {
            }

            /// <summary>
            /// Allow derived class to be notified the shared memory has been created
            /// </summary>
            /// <param name="already_exists">True if the shared memory already existed</param>
            protected override void OnCreated(bool already_exists)
            {
                // Only the creating process publishes an empty string, so readers of a new mapping
                // find a valid zero-length slot.
                if (!already_exists)
                {
                    // clear the shared memory
                    SendText(string.Empty, true);
                }
            }
            /// <summary>
            /// Allow derived class to be notified the shared memory is being cleared. Derived class can clear own buffers
            /// </summary>
            /// <returns>True for success</returns>
            protected override bool OnClear()
            {
                // clear the shared memory
                return SendText(string.Empty);
            }
            protected bool SendText(string text)
            {
                return SendText(text, false);
            }

            protected bool SendText(string text, bool throwOnError)
            {
                bool textSent = false;
                try
                {
                    if (IntPtr.Zero == _ptr & throwOnError) throw new SharedMemoryException("SendText - No _ptr");

                    if (IntPtr.Zero != _ptr)
                    {
                        // The header holds the character count clipped to 4096. ASCII encoding
                        // gives one byte per character, so this matches the bytes copied below; a
                        // 5000-character string, for example, stores 4096 and its first 4096
                        // bytes. The ASCII encoder writes characters outside ASCII as '?'. A null
                        // text throws inside the try, so the call returns false unless
                        // throwOnError is set.
                        byte[] headerBuf = BitConverter.GetBytes( string.IsNullOrEmpty( text) ? 0 : Math.Min( MAX_TEXTBYTECOUNT, text.Length ));

                        // get the buffer index
                        byte bufferIdx = (byte)((Marshal.ReadByte(_ptr) + 1) % BUFFER_COUNT);

                        // write the header
                        IntPtr destination = new IntPtr(((Int64)_ptr) + 1 + (bufferIdx * TEXTPLUSHEADERBYTECOUNT));
                        // As with images, the slot after the published one is filled and the index
                        // byte is updated last.
                        Marshal.Copy(headerBuf, 0, destination, headerBuf.Length);

                        // advance to the text data
                        destination = new IntPtr(((Int64)destination) + headerBuf.Length);
                        
                        // write the data
                        Marshal.Copy( ASCIIEncoding.ASCII.GetBytes( text), 0, destination, Math.Min( MAX_TEXTBYTECOUNT, text.Length));

                        // swap the current buffer
                        Marshal.WriteByte(_ptr, bufferIdx);

                        textSent = true;
                    }
                }
                catch (SharedMemoryException e)
                {
                    if (throwOnError) throw e;
                }
                catch (Exception e)
                {
                    if (throwOnError) throw new SharedMemoryException("SendImage - Unexpected error", e);
                }
                return textSent;
            }
            #endregion
        }
        #endregion // SharedMemoryTextAccessor Class

        #region SharedMemoryTextReader Class
        /// <summary>
        /// Read side of a text mapping. clearOnDispose is false, so disposing a reader leaves the
        /// current text in place.
        /// </summary>
        private class SharedMemoryTextReader : SharedMemoryTextAccessor, ISharedMemoryTextReader
        {
            #region Public Methods
            public SharedMemoryTextReader(string name) : base(name, false)
            {
            }

            public SharedMemoryTextReader(string name, bool throwOnError) : base(name, false, throwOnError)
            {
            }

            protected SharedMemoryTextReader(string name, bool clearOnDispose, bool throwOnError) : base(name, clearOnDispose, throwOnError)
            {
            }

            /// <summary>
            /// Get the latest read buffer
            /// </summary>
            public bool ReadText( out string text)
            {
                // Copies the current slot's bytes out, so the returned string is not affected by
                // later writes. Returns false with text null when the index byte is out of range
                // or the stored length is outside 0..4096. A stored length of 0 yields an empty
                // string and true.
                bool textRead = false;
                text = null;

                if (IntPtr.Zero != _ptr)
                {
                    // get the buffer index
                    byte bufferIdx = Marshal.ReadByte(_ptr);
                    if (bufferIdx >= BUFFER_COUNT)
                    {
                        return textRead;
                    }

                    // advance to the text header
                    IntPtr textPlusHeaderPtr = new IntPtr(((Int64)_ptr) + 1 + (bufferIdx * TEXTPLUSHEADERBYTECOUNT));

                    // size of data
                    Int32 totalSize = Marshal.ReadInt32(textPlusHeaderPtr);
                    //validate package size
                    if ( totalSize >= 0 && totalSize <= MAX_TEXTBYTECOUNT)
                    {
                        // advance to the text data
                        textPlusHeaderPtr = new IntPtr(((Int64)textPlusHeaderPtr) + 4);

                        // read the text
                        byte[] buf = new byte[totalSize];
                        Marshal.Copy(textPlusHeaderPtr, buf, 0, totalSize);
                        text = ASCIIEncoding.ASCII.GetString(buf);

                        textRead = true;
                    }
                }

                return textRead;
            }
            #endregion
        }
        #endregion // SharedMemoryTextReader Class

        #region SharedMemoryTextWriter Class
        /// <summary>
        /// Write side; it derives from the reader so the same object serves both interfaces.
        /// </summary>
        private class SharedMemoryTextWriter : SharedMemoryTextReader, ISharedMemoryTextWriter
        {
            #region Public Methods
            public SharedMemoryTextWriter(string name) : this(name, true)
            {
            }
            public SharedMemoryTextWriter(string name, bool clearOnDispose) : this(name, clearOnDispose, false)
            {
            }

            public SharedMemoryTextWriter(string name, bool clearOnDispose, bool throwOnError) : base(name, clearOnDispose, throwOnError)
            {
            }

            /// <summary>
            /// Clear the text.
            /// </summary>
            public bool Clear()
            {
                // Publishes an empty string.
                return OnClear();
            }

            /// <summary>
            /// Makes the protected base SendText public. Errors return false instead of throwing.
            /// </summary>
            public new bool SendText(string text)
            {
                return base.SendText(text);
            }
            #endregion
        }
        #endregion // SharedMemoryTextWriter Class


        #region Public Methods
        /// <summary>
        /// Create a SharedMemoryManager
        /// </summary>
        public SharedMemoryManager(string prefix)
        {
            // The prefix starts every mapping name. With prefix "cam", for example, image id 3
            // maps "cam3" and text id 3 maps "cam3text".
            _prefix = prefix;
        }

        /// <summary>
        /// Get an image reader for the specified identifier
        /// </summary>
        public ISharedMemoryImageReader GetImageReader(int id)
        {
            // A reader is the cached writer object for that id. Passing null leaves an existing
            // writer's ClearOnDispose unchanged, and creates a new writer with it set to false, so
            // a reader request alone does not make the frame blank on dispose.
            return GetImageWriter(id, null);
        }

        /// <summary>
        /// Get an image writer for the specified identifier
        /// </summary>
        public ISharedMemoryImageWriter GetImageWriter(int id)
        {
            // Defaults clearOnDispose to true, which also turns it on for a writer first created
            // through GetImageReader.
            return GetImageWriter(id, true);
        }

        /// <summary>
        /// Get an image writer for the specified identifier
        /// </summary>
        public ISharedMemoryImageWriter GetImageWriter(int id, bool clearOnDispose)
        {
            return GetImageWriter(id, (bool?)clearOnDispose);
        }

        /// <summary>
        /// Get an image writer for the specified identifier
        /// </summary>
        ISharedMemoryImageWriter GetImageWriter(int id, bool? clearOnDispose)
        {
            // Creates at most one writer per id under _objectLock and caches it. throwOnError is
            // true, so a mapping that cannot be set up throws SharedMemoryException to the caller
            // and nothing is cached.
            if (_disposed) throw new ObjectDisposedException( "SharedMemoryManager");

            SharedMemoryImageWriter writer = null;

            lock (_objectLock)
            {
                if (!_imageWriters.TryGetValue(id, out writer))
                {
                    writer = new SharedMemoryImageWriter(String.Format("{0}{1}", _prefix, id), clearOnDispose.HasValue ? clearOnDispose.Value : false, true);

                    // Save the writer
                    _imageWriters[id] = writer;
                }
                else
                {
                    // An explicit clearOnDispose overrides the cached writer's setting, so the
                    // latest caller wins.
                    if (clearOnDispose.HasValue) writer.ClearOnDispose = clearOnDispose.Value;
                }
            }
            return writer;
        }

        /// <summary>
        /// Get a text reader for the specified identifier
        /// </summary>
        public ISharedMemoryTextReader GetTextReader(int id)
        {
            // Returns the cached text writer for the id, which is created with clearOnDispose
            // true.
            return GetTextWriter(id);
        }

        /// <summary>
        /// Get a text writer for the specified identifier
        /// </summary>
        public ISharedMemoryTextWriter GetTextWriter(int id)
        {
            if (_disposed) throw new ObjectDisposedException("SharedMemoryManager");

            SharedMemoryTextWriter writer = null;

            lock (_objectLock)
            {
                if (!_textWriters.TryGetValue(id, out writer))
                {
                    // Text mappings clear on dispose and throw on setup failure. The "text" suffix
                    // keeps their names apart from the image mapping with the same id.
                    writer = new SharedMemoryTextWriter(String.Format("{0}{1}text", _prefix, id), true, true);

                    // Save the writer
                    _textWriters[id] = writer;
                }
            }

            return writer;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Disposes every cached writer, which unmaps each one and first blanks those with
        /// ClearOnDispose set, then empties both caches. After this, the Get methods throw
        /// ObjectDisposedException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (_objectLock)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        // dispose other owned objects
                        if (_imageWriters?.Count > 0)
                        {
                            foreach (var writer in _imageWriters)
                            {
                                writer.Value?.Dispose();
                            }
                            _imageWriters.Clear();
                        }
                        if (_textWriters?.Count > 0)
                        {
                            foreach (var writer in _textWriters)
                            {
                                writer.Value?.Dispose();
                            }
                            _textWriters.Clear();
                        }
                    }

                    _disposed = true;
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region Private Fields
        string _prefix;
        /// <summary>
        /// Guards both writer dictionaries and the change of _disposed.
        /// </summary>
        object _objectLock = new object();
        Dictionary<int, SharedMemoryImageWriter> _imageWriters = new Dictionary<int, SharedMemoryImageWriter>();
        Dictionary<int, SharedMemoryTextWriter> _textWriters = new Dictionary<int, SharedMemoryTextWriter>();
        bool _disposed;
        #endregion

    }
}
