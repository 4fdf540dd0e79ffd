namespace Melledor.VideoServer
{
    /// <summary>
    /// Win32 access to a view of a file mapping (MapViewOfFile dwDesiredAccess)
    /// </summary>
    public enum EFileMapAccess
    {
        /// <summary>
        /// The value is the Win32 constant, passed unchanged to MapViewOfFile.
        /// </summary>
        FILE_MAP_WRITE = 0x0002,
    }
}
