/*
 * Declares int-backed error codes, where 1 means INVALID_LICENSE.
 */
namespace Melledor.StreamingServer.Comms.Encoder
{
    public enum ErrorCode
    {
        INVALID_LICENSE = 1
    }
}
