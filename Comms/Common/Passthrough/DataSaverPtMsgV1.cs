/*
 * Passthrough message with a single enabled flag, sent as one byte after the base header.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class DataSaverPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg
    {
        internal DataSaverPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            // Any non-zero byte reads as true, so 0x01 and 0xFF both give Enabled; writing always
            // produces 1 or 0.
            Enabled = reader.ReadByte() != 0 ? true : false;
        }

        public DataSaverPtMsgV1(bool enabled)
            : base(PassthroughType.DataSaver, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
            this.Enabled = enabled;
        }

        public bool Enabled { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write((byte)(this.Enabled ? 1 : 0));
        }

        public override string ToString()
        {
            return string.Format(string.Format("DataSaverPtMsgV1: Enabled={0}", Enabled));
        }
    }
}
