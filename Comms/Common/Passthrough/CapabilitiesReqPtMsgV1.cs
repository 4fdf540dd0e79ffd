/*
 * Passthrough capabilities request with no fields of its own. Its body is only the base header
 * written by BaseGetAsBytes, and its reader constructor reads nothing beyond what the base
 * constructor consumes.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class CapabilitiesReqPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal CapabilitiesReqPtMsgV1(BinaryReader reader)
            : base(reader)
        {
        }

        public CapabilitiesReqPtMsgV1()
            : base(PassthroughType.Capabilities, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
        }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
        }

        public override string ToString()
        {
            return string.Format("CapabilitiesReqPtMsgV1");
        }
    }
}
