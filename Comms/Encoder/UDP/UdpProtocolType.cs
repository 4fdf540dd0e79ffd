/*
 * Byte-backed UDP protocol codes: Supported 0, StatusOK 1, MissingPackets 2.
 */
namespace Melledor.StreamingServer.Comms.Encoder.UDP
{
    public enum UdpProtocolType : byte
    {
        Supported = 0,
        StatusOK,
        MissingPackets
    }
}
