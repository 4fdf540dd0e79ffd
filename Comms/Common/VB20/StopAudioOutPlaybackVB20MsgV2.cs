/*
 * Stops audio output playback for a named stream, adding only a 4-byte big-endian name length and
 * the ASCII name after the base header. A null or empty name is sent as length 0 with no name
 * bytes and reads back as an empty string.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class StopAudioOutPlaybackVB20MsgV2 : VB20Msg, IClientToServerMsg, IServerToEncoderMsg, 
                                                 ISupportStreamName
    {
        public StopAudioOutPlaybackVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            int streamNameLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Lengths of zero or below read no bytes and set an empty name.
            StreamName = streamNameLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(streamNameLength))
                                              : string.Empty;
        }

        public StopAudioOutPlaybackVB20MsgV2(string streamName) :
            this(streamName, 0xFFFF)
        {
        }

        public StopAudioOutPlaybackVB20MsgV2(string streamName, ushort messageId) : 
            base(VB20Type.StopAudioOutPlayback, 0x02, messageId)
        {
            StreamName = streamName;
        }

        public string StreamName { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
                // Nothing follows the name, so returning here leaves the complete zero-length
                // form.
                return;
            }
            writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
            writer.Write(Encoding.ASCII.GetBytes(StreamName));
        }

        public override string ToString()
        {
            return string.Format("StopAudioOutPlaybackVB20MsgV2: ID={0} Stream={1}",
                ID, StreamName);
        }
    }
}
