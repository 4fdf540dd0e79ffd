/*
 * Passthrough PTZ request made of a command byte and two argument bytes. After the base header
 * they are written in the order Command, Argument1, Argument2 and read back in that order.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class PTZReqPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal PTZReqPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            // The three bytes are stored unchanged with no range check. ReadByte throws at the end
            // of the stream, so a body shorter than three bytes fails to construct.
            this.Command = reader.ReadByte();
            this.Argument1 = reader.ReadByte();
            this.Argument2 = reader.ReadByte();
        }

        public PTZReqPtMsgV1(byte command, byte argument1, byte argument2)
            : base(PassthroughType.PTZ, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
            this.Command = command;
            this.Argument1 = argument1;
            this.Argument2 = argument2;
        }

        public byte Command { get; private set; }

        public byte Argument1 { get; private set; }

        public byte Argument2 { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write(this.Command);
            writer.Write(this.Argument1);
            writer.Write(this.Argument2);
        }

        public override string ToString()
        {
            return string.Format(string.Format("PTZReqPtMsgV1: Command={0}, Arg1={1}, Arg2={2}", this.Command, this.Argument1, this.Argument2));
        }
    }
}
