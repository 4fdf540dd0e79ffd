namespace Melledor.VideoServer
{
    /// <summary>
    /// Reads the latest text from a named shared memory text buffer
    /// </summary>
    public interface ISharedMemoryTextReader
    {
        #region Methods
        /// <summary>
        /// Read the latest text
        /// </summary>
        bool ReadText(out string text);
        #endregion
    }
}
