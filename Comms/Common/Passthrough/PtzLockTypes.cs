/*
 * Two enums name PTZ lock requests and reported lock states, numbered from zero.
 */
namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public enum enLockRequestType
    {
        getLock,
        unlock,
    };

    public enum enPtzLockStatus
    {
        /// <summary>
        /// Value zero, so a default-initialised status reads as not available.
        /// </summary>
        notAvailable,
        notLocked,
        locked,
        busy
    }
}
