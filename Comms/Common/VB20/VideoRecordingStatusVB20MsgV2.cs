/*
 * Reports video recording status for a named stream. The layout is the base header, a 4-byte
 * big-endian name length, the ASCII name, and then one status byte. A
 * VideoRecordingStatusVB20MsgV1 can be wrapped with a stream name, keeping its status and ID; the
 * other constructors default the ID to 0xFFFF.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class VideoRecordingStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal VideoRecordingStatusVB20MsgV2(BinaryReader reader) : base(reader)
        {
            // Converts the big-endian prefix to host order. Zero or a negative value gives an
            // empty name, and the status byte is read next.
            int streamNameLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = streamNameLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(streamNameLength))
                                              : string.Empty;
            VideoRecordingStatus = (VideoRecordingStatus) reader.ReadByte();
        }

        public VideoRecordingStatusVB20MsgV2(string streamName,
            VideoRecordingStatusVB20MsgV1 msg) :
            this(streamName, msg.VideoRecordingStatus, msg.ID)
        {
        }

        public VideoRecordingStatusVB20MsgV2(string streamName, VideoRecordingStatus status) :
            this(streamName, status, 0xFFFF)
        {
        }

        public VideoRecordingStatusVB20MsgV2(string streamName, VideoRecordingStatus status, ushort id) :
            base(VB20Type.VideoRecordingStatus, 0x02, id)
        {
            StreamName = streamName;
            VideoRecordingStatus = status;
        }

        public string StreamName { get; private set; }

        public VideoRecordingStatus VideoRecordingStatus { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            // Null and empty names are both written as length 0, so they read back as an empty
            // string.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
            // The status byte comes last and has a fixed size, so parsing does not depend on the
            // stream ending where this message ends.
            writer.Write((byte)VideoRecordingStatus);
        }

        public override string ToString()
        {
            return string.Format("VideoRecordingStatusVB20MsgV2: ID={0}, Stream={1}, VideoRecordingStatus={2}", 
                ID, StreamName, VideoRecordingStatus);
        }
    }
}
