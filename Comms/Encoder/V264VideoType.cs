/*
 * Byte-backed video type codes from 1 to 3; 0 has no name.
 */
namespace Melledor.StreamingServer.Comms.Encoder
{
    public enum V264VideoType : byte
    {
        VideoTypeSI = 1,
        VideoTypePlay = 2,
        VideoTypePlayH265 = 3
    }
}
