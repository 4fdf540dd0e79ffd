/*
 * Reports the state of one alarm output, from encoder to server, with no stream name. After the
 * base header it holds one byte each for status and output id, then a one-byte name length and the
 * ASCII name. The reader constructor reads the fields back in that order.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Text;

    public class AlarmOutputStatusVB20MsgV3 : VB20Msg, IEncoderToServerMsg
    {
        internal AlarmOutputStatusVB20MsgV3(BinaryReader reader)
            : base(reader)
        {
            this.AlarmOutputStatus = (AlarmOutputStatus)reader.ReadByte();
            this.AlarmOutputId = reader.ReadByte();
            int nameLength = reader.ReadByte();

            // A zero length means no name and yields null, which matches the write side, where
            // null and empty both send 0.
            this.AlarmOutputName = nameLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(nameLength)) : null;
        }

        public AlarmOutputStatusVB20MsgV3(AlarmOutputStatus status, byte alarmOutputId)
            : this(status, alarmOutputId, null)
        {
        }

        public AlarmOutputStatusVB20MsgV3(AlarmOutputStatus status, byte alarmOutputId, string alarmOutputName)
            : this(status, alarmOutputId, alarmOutputName, UInt16.MaxValue)
        {
        }

        public AlarmOutputStatusVB20MsgV3(AlarmOutputStatus status, byte alarmOutputId, string alarmOutputName, ushort messageId)
            : base(VB20Type.AlarmOutputStatus, 3, messageId)
        {
            this.AlarmOutputStatus = status;
            this.AlarmOutputId = alarmOutputId;
            this.AlarmOutputName = alarmOutputName;
        }

        public AlarmOutputStatus AlarmOutputStatus { get; private set; }

        public byte AlarmOutputId { get; private set; }

        public string AlarmOutputName { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            writer.Write((byte)this.AlarmOutputStatus);
            writer.Write(this.AlarmOutputId);

            if (string.IsNullOrEmpty(this.AlarmOutputName))
            {
                writer.Write((byte)0);
            }
            else
            {
                // The length is a single byte, so names longer than 255 characters wrap. For
                // example, a 256-character name is sent as length 0, yet all 256 bytes are still
                // written.
                writer.Write((byte)this.AlarmOutputName.Length);
                writer.Write(Encoding.ASCII.GetBytes(this.AlarmOutputName));
            }
        }

        public override String ToString()
        {
            return String.Format("AlarmOutputStatusVB20MsgV3: ID={0}, AlarmOutputStatus={1}, AlarmOutputId={2}, AlarmOutputName={3}", new object[] { this.ID, this.AlarmOutputStatus, this.AlarmOutputId, this.AlarmOutputName });
        }
    }
}
