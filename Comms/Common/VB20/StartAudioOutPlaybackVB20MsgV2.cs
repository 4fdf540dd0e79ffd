/*
 * Starts audio playback for a named stream. The layout is the base header, a 4-byte big-endian
 * name length, the ASCII name, a loop flag byte, and the ASCII file name filling the rest of the
 * message. Constructors given no loop flag or message ID use false and 0xFFFF. The reader and
 * WriteBytes must keep this order, because only the name carries a length and the file name is
 * found by reading to the end.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class StartAudioOutPlaybackVB20MsgV2 : VB20Msg, IClientToServerMsg, IServerToEncoderMsg,
    ISupportStreamName
    {
        internal StartAudioOutPlaybackVB20MsgV2(BinaryReader reader) : base(reader)
        {
            int streamNameLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A zero or negative length yields an empty StreamName, and the next byte is read as
            // the loop flag.
            StreamName = streamNameLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(streamNameLength))
                                              : string.Empty;
            Loop = reader.ReadByte() != 0x00;
            // Reads up to the stream's Length, so the stream must not hold any further message.
            AudioFileName = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        public StartAudioOutPlaybackVB20MsgV2(string streamName, string audioFileName) :
            this(streamName, audioFileName, false)
        {
        }

        public StartAudioOutPlaybackVB20MsgV2(string streamName, string audioFileName, bool loop) :
            this(streamName, audioFileName, loop, 0xFFFF)
        {
        }

        public StartAudioOutPlaybackVB20MsgV2(string streamName, string audioFileName, bool loop,
            ushort messageId) :
            base(VB20Type.StartAudioOutPlayback, 0x02, messageId)
        {
            StreamName = streamName;
            AudioFileName = audioFileName;
            Loop = loop;
        }

        public string StreamName { get; private set; }

        public string AudioFileName { get; private set; }

        public bool Loop { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            // For example, the name "A" writes 00 00 00 01 41, while a null or empty name writes
            // 00 00 00 00.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

            writer.Write(Loop ? (byte)0x01 : (byte)0x00);
            writer.Write(Encoding.ASCII.GetBytes(AudioFileName));
        }

        public override string ToString()
        {
            return string.Format("StartAudioOutPlaybackVB20MsgV2: ID={0} Stream={1} Loop={2} AudioFileName={3}",
                ID, StreamName, Loop, AudioFileName);
        }
    }
}
