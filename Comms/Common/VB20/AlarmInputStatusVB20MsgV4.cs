/*
 * Reports the state of one alarm input of a named stream, sent from encoder to server. After the
 * base header come a big-endian 32-bit stream name length and the ASCII name, then one byte each
 * for status and input id, then a one-byte name length and the ASCII input name. One constructor
 * wraps an AlarmInputStatusVB20MsgV3, copying its status, id, name and message id and adding the
 * stream name.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Text;
    using System.Net;

    public class AlarmInputStatusVB20MsgV4 : VB20Msg, IEncoderToServerMsg
    {
        internal AlarmInputStatusVB20MsgV4(BinaryReader reader)
            : base(reader)
        {
            int streamLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.StreamName = streamLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(streamLength, reader.BaseStream.Length - reader.BaseStream.Position))) : String.Empty;

            // The byte is cast straight to the enum, so a value with no named member is kept as is
            // without error.
            this.AlarmInputStatus = (AlarmInputStatus)reader.ReadByte();
            this.AlarmInputId = reader.ReadByte();
            int nameLength = reader.ReadByte();

            // A zero name length gives null here, whereas a missing stream name gives
            // String.Empty.
            this.AlarmInputName = nameLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(nameLength)) : null;
        }

        /// <summary>
        /// Keeps the message id of the wrapped message instead of using UInt16.MaxValue.
        /// </summary>
        public AlarmInputStatusVB20MsgV4(string streamName, AlarmInputStatusVB20MsgV3 msg)
            : this(streamName, msg.AlarmInputStatus, msg.AlarmInputId, msg.AlarmInputName, msg.ID)
        {
        }

        public AlarmInputStatusVB20MsgV4(string streamName, AlarmInputStatus status, byte alarmInputId)
            : this(streamName, status, alarmInputId, null)
        {
        }

        public AlarmInputStatusVB20MsgV4(string streamName, AlarmInputStatus status, byte alarmInputId, string alarmInputName)
            : this(streamName, status, alarmInputId, alarmInputName, UInt16.MaxValue)
        {
        }

        public AlarmInputStatusVB20MsgV4(string streamName, AlarmInputStatus status, byte alarmInputId, string alarmInputName, ushort messageId)
            : base(VB20Type.AlarmInputStatus, 4, messageId)
        {
            this.StreamName = streamName;
            this.AlarmInputStatus = status;
            this.AlarmInputId = alarmInputId;
            this.AlarmInputName = alarmInputName;
        }

        public string StreamName { get; private set; }
        public AlarmInputStatus AlarmInputStatus { get; private set; }
        public byte AlarmInputId { get; private set; }
        public string AlarmInputName { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);

            // We use stream name length 0 to indicate no stream name present in message...
            if (string.IsNullOrEmpty(this.StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(this.StreamName));
            }
            
            // The order of status, id and name must match the reader constructor.
            writer.Write((byte)this.AlarmInputStatus);
            writer.Write(this.AlarmInputId);
            if (string.IsNullOrEmpty(this.AlarmInputName))
            {
                writer.Write((byte)0);
            }
            else
            {
                // The length is a single byte, so names must stay under 256 characters. A
                // 300-character name is announced as 44 while all 300 bytes follow, and the reader
                // then takes only 44 of them as the name.
                writer.Write((byte)this.AlarmInputName.Length);
                writer.Write(Encoding.ASCII.GetBytes(this.AlarmInputName));
            }
        }

        public override String ToString()
        {
            return String.Format("AlarmInputStatusVB20MsgV3: ID={0}, Stream={1}, AlarmInputStatus={2}, AlarmInputId={3}, AlarmInputName={4}", new object[] { this.ID, this.StreamName, this.AlarmInputStatus, this.AlarmInputId, this.AlarmInputName });
        }
    }
}
