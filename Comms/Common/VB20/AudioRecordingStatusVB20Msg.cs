/*
 * Wraps audio-recording status in two wire forms that share one status byte. The second inserts a
 * stream name before that byte, sent as a big-endian Int32 character count and then the ASCII
 * characters. It can be built from a first-form message, keeping that message's status and ID.
 * Readers and writers handle fields in the same order after the base part, and when no ID is
 * given, ushort.MaxValue is used.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class AudioRecordingStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal AudioRecordingStatusVB20MsgV1(System.IO.BinaryReader reader)
            : base(reader)
        {
            // The byte becomes the enum directly, with no check that the value is named.
            AudioRecordingStatus = (AudioRecordingStatus)reader.ReadByte();
        }

        public AudioRecordingStatusVB20MsgV1(AudioRecordingStatus status)
            : this(status, ushort.MaxValue)
        {
        }

        public AudioRecordingStatusVB20MsgV1(AudioRecordingStatus status, ushort id)
            : base(VB20Type.AudioRecordingStatus, 1, id)
        {
            AudioRecordingStatus = status;
        }

        public AudioRecordingStatus AudioRecordingStatus { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write((byte)AudioRecordingStatus);
        }

        public override string ToString()
        {
            return string.Format(
                "AudioRecordingStatusVB20MsgV1: ID={0}, AudioRecordingStatus={1}",
                ID,
                AudioRecordingStatus
                );
        }
    }

    public class AudioRecordingStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal AudioRecordingStatusVB20MsgV2(System.IO.BinaryReader reader)
            : base(reader)
        {
            int streamNameLen = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Lengths of zero or below leave the name empty; longer ones are limited to what the
            // stream still holds. With a prefix of 8 and 3 bytes left, 3 bytes are read and the
            // following ReadByte throws EndOfStreamException.
            StreamName = streamNameLen > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)System.Math.Min(streamNameLen, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
            AudioRecordingStatus = (AudioRecordingStatus)reader.ReadByte();
        }

        /// <summary>
        /// Carries over the first form's status and message ID, adding the stream name.
        /// </summary>
        public AudioRecordingStatusVB20MsgV2(string streamName, AudioRecordingStatusVB20MsgV1 msg)
            : this(streamName, msg.AudioRecordingStatus, msg.ID)
        {
        }

        public AudioRecordingStatusVB20MsgV2(string streamName, AudioRecordingStatus status)
            : this(streamName, status, ushort.MaxValue)
        {
        }

        public AudioRecordingStatusVB20MsgV2(string streamName, AudioRecordingStatus status, ushort id)
            : base(VB20Type.AudioRecordingStatus, 2, id)
        {
            StreamName = streamName;
            AudioRecordingStatus = status;
        }

        public string StreamName { get; private set; }

        public AudioRecordingStatus AudioRecordingStatus { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            // Null and empty names look the same on the wire: both become a zero length.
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

            // The status byte follows the name, matching the reader, which takes it only after the
            // name.
            writer.Write((byte)AudioRecordingStatus);
        }

        public override string ToString()
        {
            return string.Format(
                "AudioRecordingStatusVB20MsgV2: ID={0}, Stream={1}, AudioRecordingStatus={2}",
                ID,
                StreamName,
                AudioRecordingStatus
                );
        }
    }
}
