/*
 * Passthrough message reporting a PTZ lock state as an enPtzLockStatus, written after the base
 * header as a four-byte big-endian integer and read back the same way.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    /// <summary>
    /// This pass-through message will document the lock status of the PTZ
    /// </summary>
    public class PtzLockStatusPtMsgV1 : PassthroughMsg, IServerToClientMsg
    {
        private enPtzLockStatus _lockStatus;

        public PtzLockStatusPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            // The swapped int is cast straight to the enum with no check, so an unnamed value is
            // kept as a plain number.
            _lockStatus = (enPtzLockStatus)IPAddress.NetworkToHostOrder(reader.ReadInt32());
        }

        public PtzLockStatusPtMsgV1(enPtzLockStatus status)
            : base(PassthroughType.PtzLock, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
            _lockStatus = status;
        }

        public enPtzLockStatus LockStatus
        {
            get { return _lockStatus; }
            set { _lockStatus = value; }
        }
        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            // The status is widened to int before the swap, so it always occupies four bytes on
            // the wire.
            writer.Write(IPAddress.HostToNetworkOrder((int)_lockStatus));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("PtzLockStatusPtMsgV1");
            sb.AppendFormat(": Version({0})", Version);
            sb.AppendFormat(", LockStatus({0})",LockStatus);
            return sb.ToString();

        }
    }
}
