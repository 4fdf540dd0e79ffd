using System;

namespace Melledor.VideoServer
{
    /// <summary>
    /// Failure to create or use a shared memory buffer
    /// </summary>
    public class SharedMemoryException : Exception
    {
        #region Public Methods
        public SharedMemoryException(string message) : base(message)
        {
        }

        /// <summary>
        /// Where a kernel call fails, the inner exception is a Win32Exception carrying its error
        /// code.
        /// </summary>
        public SharedMemoryException(string message, Exception innerException) : base(message, innerException)
        {
        }
        #endregion
    }
}
