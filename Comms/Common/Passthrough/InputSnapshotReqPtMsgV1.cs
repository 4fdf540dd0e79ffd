/*
 * Passthrough snapshot request for one input, whose body is the base header followed by the
 * one-byte InputId.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class InputSnapshotReqPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal InputSnapshotReqPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            this.InputId = reader.ReadByte();
        }

        public InputSnapshotReqPtMsgV1(byte inputId)
            : base(PassthroughType.InputSnapshot, PTMsgVersion.One)
        {
            this.InputId = inputId;
        }

        public byte InputId { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write(InputId);
        }

        public override string ToString()
        {
            return string.Format(string.Format("InputSnapshotReqPtMsgV1: InputId={0}", InputId));
        }
    }
}
