/*
 * Represents alarm-input status in three wire forms. The first carries only a status byte. The
 * second adds a stream name ahead of it, as a 4-byte big-endian length and then ASCII bytes. The
 * third drops the stream name and instead sends the status, a one-byte input number and an ASCII
 * input name with a one-byte length prefix. Each reading constructor consumes fields in the same
 * order its WriteBytes emits them after the base fields. The second form can wrap a first-form
 * message, copying its status and ID.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class AlarmInputStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal AlarmInputStatusVB20MsgV1(System.IO.BinaryReader reader)
            : base(reader)
        {
            // The cast accepts any byte, including values the enum does not name.
            AlarmInputStatus = (AlarmInputStatus)reader.ReadByte();
        }

        public AlarmInputStatusVB20MsgV1(AlarmInputStatus status)
            : this(status, ushort.MaxValue)
        {
        }

        public AlarmInputStatusVB20MsgV1(AlarmInputStatus status, ushort id)
            : base(VB20Type.AlarmInputStatus, 1, id)
        {
            AlarmInputStatus = status;
        }

        public AlarmInputStatus AlarmInputStatus { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write((byte)AlarmInputStatus);
        }

        public override string ToString()
        {
            return string.Format(
                "AlarmInputStatusVB20MsgV1: ID={0}, AlarmInputStatus={1}",
                ID,
                AlarmInputStatus
                );
        }
    }

    public class AlarmInputStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal AlarmInputStatusVB20MsgV2(System.IO.BinaryReader reader)
            : base(reader)
        {
            int streamNameLen = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A name length of 0 or less reads as empty; a larger one is capped at the remaining
            // bytes before the status byte is read.
            StreamName = streamNameLen > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)System.Math.Min(streamNameLen, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
            AlarmInputStatus = (AlarmInputStatus)reader.ReadByte();
        }

        public AlarmInputStatusVB20MsgV2(string streamName, AlarmInputStatusVB20MsgV1 msg)
            : this(streamName, msg.AlarmInputStatus, msg.ID)
        {
        }

        public AlarmInputStatusVB20MsgV2(string streamName, AlarmInputStatus status)
            : this(streamName, status, ushort.MaxValue)
        {
        }

        public AlarmInputStatusVB20MsgV2(string streamName, AlarmInputStatus status, ushort id)
            : base(VB20Type.AlarmInputStatus, 2, id)
        {
            StreamName = streamName;
            AlarmInputStatus = status;
        }

        public string StreamName { get; private set; }

        public AlarmInputStatus AlarmInputStatus { get; private set; }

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
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(StreamName.Length)
                    );
                writer.Write(
                    System.Text.Encoding.ASCII.GetBytes(StreamName)
                    );
            }

            writer.Write((byte)AlarmInputStatus);
        }

        public override string ToString()
        {
            return string.Format(
                "AlarmInputStatusVB20MsgV2: ID={0}, Stream={1}, AlarmInputStatus={2}",
                ID,
                StreamName,
                AlarmInputStatus
                );
        }
    }

    /// <summary>
    /// Unlike the second form, this one has no stream name and does not implement
    /// ISupportStreamName.
    /// </summary>
    public class AlarmInputStatusVB20MsgV3 : VB20Msg, IEncoderToServerMsg
    {
        internal AlarmInputStatusVB20MsgV3(System.IO.BinaryReader reader)
            : base(reader)
        {
            AlarmInputStatus = (AlarmInputStatus)reader.ReadByte();
            AlarmInputId = reader.ReadByte();

            // The name length is a single unsigned byte, so it ranges from 0 to 255.
            int alarmInputNameLen = reader.ReadByte();
            // A zero length yields null rather than an empty string, unlike the stream-name
            // fields. ReadBytes returns fewer bytes when the stream ends early, so a truncated
            // name comes back shortened instead of throwing.
            AlarmInputName = alarmInputNameLen > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes(alarmInputNameLen)) : null;
        }

        /// <summary>
        /// Builds the message without an input name, which is sent as a single zero length byte.
        /// </summary>
        public AlarmInputStatusVB20MsgV3(AlarmInputStatus status, byte alarmInputId)
            : this(status, alarmInputId, null)
        {
        }

        public AlarmInputStatusVB20MsgV3(AlarmInputStatus status, byte alarmInputId, string alarmInputName)
            : this(status, alarmInputId, alarmInputName, ushort.MaxValue)
        {
        }

        /// <summary>
        /// messageId goes to the base as the message ID; alarmInputId is a separate payload byte
        /// written after the status.
        /// </summary>
        public AlarmInputStatusVB20MsgV3(AlarmInputStatus status, byte alarmInputId, string alarmInputName, ushort messageId)
            : base(VB20Type.AlarmInputStatus, 3, messageId)
        {
            AlarmInputStatus = status;
            AlarmInputId = alarmInputId;
            AlarmInputName = alarmInputName;
        }

        public AlarmInputStatus AlarmInputStatus { get; private set; }

        public byte AlarmInputId { get; private set; }

        public string AlarmInputName { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            writer.Write((byte)AlarmInputStatus);
            writer.Write(AlarmInputId);

            // A null or empty name writes a single zero byte, which reads back as null.
            if (string.IsNullOrEmpty(AlarmInputName))
            {
                writer.Write((byte)0);
            }
            else
            {
                // The one-byte prefix can describe names of up to 255 ASCII characters; a
                // 40-character name writes 40 followed by 40 bytes.
                writer.Write((byte)AlarmInputName.Length);
                writer.Write(System.Text.Encoding.ASCII.GetBytes(AlarmInputName));
            }
        }

        public override string ToString()
        {
            return string.Format(
                "AlarmInputStatusVB20MsgV3: ID={0}, AlarmInputStatus={1}, AlarmInputId={2}, AlarmInputName={3}",
                ID,
                AlarmInputStatus,
                AlarmInputId,
                AlarmInputName
                );
        }
    }
}
