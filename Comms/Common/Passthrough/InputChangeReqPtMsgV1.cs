/*
 * Passthrough request naming one input by a single-byte InputId, written after the base header and
 * read back from the byte that follows it.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class InputChangeReqPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal InputChangeReqPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            // The id is taken as read, with no range check, so any value from 0 to 255 is
            // accepted.
            this.InputId = reader.ReadByte();
        }

        public InputChangeReqPtMsgV1(byte inputId)
            : base(PassthroughType.InputChange, PASSTHROUGH_MSG_DEFAULT_VERSION)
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
            return string.Format(string.Format("InputChangeReqPtMsgV1: InputID={0}", this.InputId));
        }
    }
}
