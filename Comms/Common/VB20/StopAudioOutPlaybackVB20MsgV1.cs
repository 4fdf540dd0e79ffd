/*
 * Stops audio output playback. The message has no payload of its own, so reading and writing cover
 * only the base part.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class StopAudioOutPlaybackVB20MsgV1 : VB20Msg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal StopAudioOutPlaybackVB20MsgV1(BinaryReader reader) : base(reader)
        {
        }

        /// <summary>
        /// The parameterless form uses 0xFFFF as the message ID.
        /// </summary>
        public StopAudioOutPlaybackVB20MsgV1() :
            this(0xFFFF)
        {
        }

        
        public StopAudioOutPlaybackVB20MsgV1(ushort id) : base(VB20Type.StopAudioOutPlayback, 0x01, id)
        {
        }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
        }

        public override string ToString()
        {
            return string.Format("StopAudioOutPlaybackVb20MsgV1: ID={0}", ID);
        }


    }
}
