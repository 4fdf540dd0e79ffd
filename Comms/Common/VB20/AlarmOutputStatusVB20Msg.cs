/*
 * Provides two wire forms for an alarm-output status. Both end in a single byte cast from
 * AlarmOutputStatus. The second precedes that byte with a stream name, encoded as a network-order
 * 32-bit length and ASCII bytes, and can wrap a first-form message. Each reading constructor
 * mirrors the matching WriteBytes field for field, so changing one side means changing the other.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class AlarmOutputStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal AlarmOutputStatusVB20MsgV1(System.IO.BinaryReader reader)
            : base(reader)
        {
            // A byte value the enum does not name still casts without error.
            AlarmOutputStatus = (AlarmOutputStatus)reader.ReadByte();
        }

        public AlarmOutputStatusVB20MsgV1(AlarmOutputStatus status)
            : this(status, ushort.MaxValue)
        {
        }

        public AlarmOutputStatusVB20MsgV1(AlarmOutputStatus status, ushort id)
            : base(VB20Type.AlarmOutputStatus, 1, id)
        {
            AlarmOutputStatus = status;
        }

        public AlarmOutputStatus AlarmOutputStatus { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            // Base fields must precede the payload, since the reading constructor passes the
            // reader to the base before taking the status byte.
            base.BaseGetAsBytes(writer);
            writer.Write((byte)AlarmOutputStatus);
        }

        public override string ToString()
        {
            return string.Format(
                "AlarmOutputStatusVB20MsgV1: ID={0}, AlarmOutputStatus={1}",
                ID,
                AlarmOutputStatus
                );
        }
    }

    public class AlarmOutputStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal AlarmOutputStatusVB20MsgV2(System.IO.BinaryReader reader)
            : base(reader)
        {
            int streamNameLen = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Non-positive lengths give an empty name. Positive ones are clamped to the remaining
            // bytes, so a prefix that is too long swallows the status byte and the next read
            // throws EndOfStreamException.
            StreamName = streamNameLen > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)System.Math.Min(streamNameLen, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
            AlarmOutputStatus = (AlarmOutputStatus)reader.ReadByte();
        }

        public AlarmOutputStatusVB20MsgV2(string streamName, AlarmOutputStatusVB20MsgV1 msg)
            : this(streamName, msg.AlarmOutputStatus, msg.ID)
        {
        }

        /// <summary>
        /// Defaults the message ID to ushort.MaxValue.
        /// </summary>
        public AlarmOutputStatusVB20MsgV2(string streamName, AlarmOutputStatus status)
                : this(streamName, status, ushort.MaxValue)
        {
        }

        public AlarmOutputStatusVB20MsgV2(string streamName, AlarmOutputStatus status, ushort id)
            : base(VB20Type.AlarmOutputStatus, 2, id)
        {
            StreamName = streamName;
            AlarmOutputStatus = status;
        }

        public string StreamName { get; private set; }

        public AlarmOutputStatus AlarmOutputStatus { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(0)
                    );
            }
            else
            {
                // The prefix is the character count; ASCII writes one byte per character, so it
                // equals the number of bytes that follow.
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(StreamName.Length)
                    );
                writer.Write(
                    System.Text.Encoding.ASCII.GetBytes(StreamName)
                    );
            }

            writer.Write((byte)AlarmOutputStatus);
        }

        public override string ToString()
        {
            return string.Format(
                "AlarmOutputStatusVB20MsgV2: ID={0}, Stream={1}, AlarmOutputStatus={2}",
                ID,
                StreamName,
                AlarmOutputStatus
                );
        }
    }
}
