/*
 * Passthrough message carrying a cycle-input on/off flag and a one-byte dwell time. After the base
 * header both are written as two bytes in that order, and the reader constructor reads them back
 * in the same order.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class CycleInputOptionsPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg
    {
        internal CycleInputOptionsPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            // Any non-zero byte means enabled; the writer always emits 1 or 0.
            this.Enabled = reader.ReadByte() != 0 ? true : false;
            // DwellTime is a single byte, so it ranges from 0 to 255.
            this.DwellTime = reader.ReadByte();
        }

        public CycleInputOptionsPtMsgV1(bool enabled, byte dwellTime)
            : base(PassthroughType.CycleInputOptions, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
            this.Enabled = enabled;
            this.DwellTime = dwellTime;
        }

        public bool Enabled { get; private set; }

        public byte DwellTime { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write((byte)(this.Enabled ? 1 : 0));
            writer.Write(this.DwellTime);
        }

        public override string ToString()
        {
            return string.Format(string.Format("CycleInputOptionsPtMsgV1: Enabled={0}, DwellTime={1}", Enabled, DwellTime));
        }
    }
}
