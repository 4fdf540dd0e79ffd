/*
 * A signal strength request with no payload beyond the passthrough header; WriteBytes writes only
 * the header, and the reader constructor reads nothing more.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class SignalStrengthReqPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, ICommsMsg, IClientToServerMsg
    {
        internal SignalStrengthReqPtMsgV1(BinaryReader reader)
          : base(reader)
        {
        }

        public SignalStrengthReqPtMsgV1()
          : base(PassthroughType.SignalStrength, PTMsgVersion.One)
        {
        }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
        }

        public override string ToString()
        {
            return nameof(SignalStrengthReqPtMsgV1);
        }
    }
}
