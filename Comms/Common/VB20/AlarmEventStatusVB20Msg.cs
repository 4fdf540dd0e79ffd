/*
 * Two wire forms of an alarm-event status message, each built from values for sending or parsed
 * from a BinaryReader after the base constructor has been handed the reader. Each reading
 * constructor takes payload fields in the same order its WriteBytes emits them after
 * BaseGetAsBytes, so the two must change together. The second form puts a stream name ahead of the
 * status byte: a 4-byte big-endian length, then the ASCII bytes. It can be made from a first-form
 * message, keeping that message's status and ID.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class AlarmEventStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal AlarmEventStatusVB20MsgV1(System.IO.BinaryReader reader)
            : base(reader)
        {
            // The byte is cast without a range check, so any value from 0 to 255 becomes an
            // AlarmEventStatus, even one the enum does not name.
            AlarmEventStatus = (AlarmEventStatus)reader.ReadByte();
        }

        public AlarmEventStatusVB20MsgV1(AlarmEventStatus status)
            : this(status, ushort.MaxValue)
        {
        }

        public AlarmEventStatusVB20MsgV1(AlarmEventStatus status, ushort id)
            : base(VB20Type.AlarmEventStatus, 1, id)
        {
            AlarmEventStatus = status;
        }

        public AlarmEventStatus AlarmEventStatus { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            // Base fields go first because the reading constructor passes the reader to the base
            // before reading the status byte; swapping the order would misalign every field.
            base.BaseGetAsBytes(writer);
            writer.Write((byte)AlarmEventStatus);
        }

        public override string ToString()
        {
            return string.Format(
                "AlarmEventStatusVB20MsgV1: ID={0}, AlarmEventStatus={1}",
                ID,
                AlarmEventStatus
                );
        }
    }

    public class AlarmEventStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, IServerToEncoderMsg, IClientToServerMsg, ISupportStreamName
    {
        internal AlarmEventStatusVB20MsgV2(System.IO.BinaryReader reader)
            : base(reader)
        {
            int streamNameLen = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A zero or negative length gives an empty name, so a null name written as 0 reads
            // back as empty. A positive length is clamped to the bytes left in the stream: with a
            // prefix of 10 and 6 bytes remaining, 6 name bytes are read and the status read then
            // throws EndOfStreamException.
            StreamName = streamNameLen > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)System.Math.Min(streamNameLen, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
            AlarmEventStatus = (AlarmEventStatus)reader.ReadByte();
        }

        public AlarmEventStatusVB20MsgV2(string streamName, AlarmEventStatusVB20MsgV1 msg)
            : this(streamName, msg.AlarmEventStatus, msg.ID)
        {
        }

        public AlarmEventStatusVB20MsgV2(string streamName, AlarmEventStatus status)
               : this(streamName, status, ushort.MaxValue)
        {
        }

        public AlarmEventStatusVB20MsgV2(string streamName, AlarmEventStatus status, ushort id)
            : base(VB20Type.AlarmEventStatus, 2, id)
        {
            StreamName = streamName;
            AlarmEventStatus = status;
        }

        public string StreamName { get; private set; }

        public AlarmEventStatus AlarmEventStatus { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            // Null and empty names both go out as a zero length with no name bytes.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(0)
                    );
            }
            else
            {
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(StreamName.Length)
                    );
                writer.Write(
                    System.Text.Encoding.ASCII.GetBytes(StreamName)
                    );
            }

            writer.Write((byte)AlarmEventStatus);
        }

        public override string ToString()
        {
            return string.Format(
                "AlarmEventStatusVB20MsgV2: ID={0}, Stream={1}, AlarmEventStatus={2}",
                ID,
                StreamName,
                AlarmEventStatus
                );
        }
    }
}
