namespace Melledor.VideoServer
{
    /// <summary>
    /// Format of an image in shared memory, as written in the image header
    /// </summary>
    public enum SharedMemoryFourCC
    {
        /// <summary>Planar Y, U, V 4:2:0: FourCC 'I','4','2','0' little-endian</summary>
        I420 = 0x30323449,
        /// <summary>Planar Y, V, U 4:2:0: FourCC 'Y','V','1','2' little-endian</summary>
        YV12 = 0x32315659,
        // Uncompressed RGB has no FourCC: a DIB says BI_RGB (0) and tells 24 from 32 bits by its bit count,
        // so the two RGB formats carry their bit count, which no printable FourCC can equal.
        /// <summary>Packed B, G, R, 3 bytes a pixel (BI_RGB, 24 bits)</summary>
        RGB24 = 24,
        /// <summary>Packed B, G, R, X, 4 bytes a pixel (BI_RGB, 32 bits)</summary>
        RGB32 = 32,
    }
}
