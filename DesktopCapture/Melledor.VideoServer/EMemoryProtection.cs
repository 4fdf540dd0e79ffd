namespace Melledor.VideoServer
{
    /// <summary>
    /// Win32 page protection of a file mapping (CreateFileMapping flProtect)
    /// </summary>
    public enum EMemoryProtection
    {
        /// <summary>
        /// The value is the Win32 constant, passed unchanged to CreateFileMapping.
        /// </summary>
        PAGE_READWRITE = 0x04,
    }
}
