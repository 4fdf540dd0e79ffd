/*
 * Passthrough PTZ lock request holding an enLockRequestType. After the base header it is sent as a
 * four-byte big-endian integer and read back the same way.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class PtzLockReqPtMsgV1 : PassthroughMsg, IClientToServerMsg, IServerToEncoderMsg
    {
        /// <summary>
        /// Defaults to unlock. Both constructors overwrite it, and the RequestType setter can
        /// change it before writing.
        /// </summary>
        private enLockRequestType _requestType = enLockRequestType.unlock;

        public PtzLockReqPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            // The int is cast straight to the enum, so a number with no named member is kept as it
            // is; for example, the value 2 travels as 00 00 00 02.
            _requestType = (enLockRequestType)IPAddress.NetworkToHostOrder(reader.ReadInt32());
        }

        public PtzLockReqPtMsgV1(enLockRequestType requestType)
            : base(PassthroughType.PtzLock, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
            _requestType = requestType;
        }


        public enLockRequestType RequestType
        {
            get { return _requestType; }
            set { _requestType = value; }
        }


        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write(IPAddress.HostToNetworkOrder((int)_requestType));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("PtzLockReqPtMsgV1");
            sb.AppendFormat(": Version({0})", Version);
            sb.AppendFormat(", RequestType({0})",_requestType);
            return sb.ToString();

        }
    }
}
