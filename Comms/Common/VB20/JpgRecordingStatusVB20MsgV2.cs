/*
 * Carries a JPEG recording status for a named stream. The layout is the base header, a 4-byte
 * big-endian name length, the ASCII name, and then one status byte. Because the last field has a
 * fixed size, parsing does not depend on reading to the end of the stream. A
 * JpgRecordingStatusVB20MsgV1 can be upgraded by supplying a stream name, which keeps its status
 * and ID.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class JpgRecordingStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal JpgRecordingStatusVB20MsgV2(BinaryReader reader) : base(reader)
        {
            // Zero or negative lengths leave StreamName empty and move straight on to the status
            // byte.
            int streamNameLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = streamNameLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(streamNameLength))
                                              : string.Empty;
            this.JpgRecordingStatus = (JpgRecordingStatus)reader.ReadByte();
        }

        public JpgRecordingStatusVB20MsgV2(string streamName,
            JpgRecordingStatusVB20MsgV1 msg) :
            this(streamName, msg.JpgRecordingStatus, msg.ID)
        {
        }

        public JpgRecordingStatusVB20MsgV2(string streamName, JpgRecordingStatus status) :
            this(streamName, status, 0xFFFF)
        {
        }

        public JpgRecordingStatusVB20MsgV2(string streamName, JpgRecordingStatus status, ushort id) :
            base(VB20Type.JpgRecordingStatus, 0x02, id)
        {
            StreamName = streamName;
            this.JpgRecordingStatus = status;
        }

        public string StreamName { get; private set; }

        public JpgRecordingStatus JpgRecordingStatus { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            // Empty and null names both go out as a zero length, so a round trip turns null into
            // an empty string.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
            writer.Write((byte)this.JpgRecordingStatus);
        }

        public override string ToString()
        {
            return string.Format("JpgRecordingStatusVB20MsgV2: ID={0}, Stream={1}, JpgRecordingStatus={2}",
                ID, StreamName, this.JpgRecordingStatus);
        }
    }
}
