/*
 * Starts playback of an audio file, sending a loop flag byte after the base header and then the
 * file name as ASCII up to the end of the message. The shorter constructors default to no looping
 * and a message ID of 0xFFFF.
 */
using System.IO;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class StartAudioOutPlaybackVB20MsgV1 : VB20Msg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal StartAudioOutPlaybackVB20MsgV1(BinaryReader reader) : base(reader)
        {
            // Any nonzero byte enables looping, while WriteBytes only ever sends 0x01 or 0x00.
            Loop = reader.ReadByte() != 0x00;
            // The file name has no length prefix, so all bytes left in the stream belong to it.
            AudioFileName = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        public StartAudioOutPlaybackVB20MsgV1(string audioFileName) :
            this(audioFileName, false)
        {
        }

        public StartAudioOutPlaybackVB20MsgV1(string audioFileName, bool loop) :
            this(audioFileName, loop, 0xFFFF)
        {
        }

        public StartAudioOutPlaybackVB20MsgV1(string audioFileName, bool loop,
            ushort messageId) :
            base(VB20Type.StartAudioOutPlayback, 0x01, messageId)
        {
            AudioFileName = audioFileName;
            Loop = loop;
        }

        public string AudioFileName { get; private set; }

        public bool Loop { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write(Loop ? (byte)0x01 : (byte)0x00);
            writer.Write(Encoding.ASCII.GetBytes(AudioFileName));
        }

        public override string ToString()
        {
            return string.Format("StartAudioOutPlaybackVB20MsgV1: ID={0}, Loop={1} AudioFileName={2}",
                ID, Loop, AudioFileName);
        }
    }
}
