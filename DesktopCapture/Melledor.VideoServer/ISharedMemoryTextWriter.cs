namespace Melledor.VideoServer
{
    /// <summary>
    /// Writes text into a named shared memory text buffer. A writer can read back what it holds.
    /// </summary>
    public interface ISharedMemoryTextWriter : ISharedMemoryTextReader
    {
        #region Methods
        /// <summary>
        /// Clear the text.
        /// </summary>
        bool Clear();

        /// <summary>
        /// Send a text to the remote process
        /// </summary>
        bool SendText(string text);
        #endregion
    }
}
