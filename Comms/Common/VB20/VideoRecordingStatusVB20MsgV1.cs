/*
 * Reports video recording status as one byte after the base header, cast to and from
 * VideoRecordingStatus.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class VideoRecordingStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal VideoRecordingStatusVB20MsgV1(BinaryReader reader) : base(reader)
        {
            // The cast does not check the byte against the enum's defined members, so unknown
            // values pass through unchanged.
            VideoRecordingStatus = (VideoRecordingStatus) reader.ReadByte();
        }

        public VideoRecordingStatusVB20MsgV1(VideoRecordingStatus status) :
            this(status, 0xFFFF)
        {
        }

        public VideoRecordingStatusVB20MsgV1(VideoRecordingStatus status, ushort id) : 
            base(VB20Type.VideoRecordingStatus, 0x01, id)
        {
            VideoRecordingStatus = status;
        }

        public VideoRecordingStatus VideoRecordingStatus { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            // Only the low 8 bits of the enum value are written, mirroring the single byte read
            // back.
            writer.Write((byte)VideoRecordingStatus);
        }

        public override string ToString()
        {
            return string.Format("VideoRecordingStatusVB20MsgV1: ID={0}, VideoRecordingStatus={1}", 
                ID, VideoRecordingStatus);
        }
    }
}
