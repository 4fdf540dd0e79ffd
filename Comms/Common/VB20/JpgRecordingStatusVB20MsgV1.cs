/*
 * Carries a JPEG recording status as a single byte after the base header, cast to and from
 * JpgRecordingStatus.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class JpgRecordingStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal JpgRecordingStatusVB20MsgV1(BinaryReader reader) : base(reader)
        {
            // The cast accepts any byte value, including ones JpgRecordingStatus does not name, so
            // the property can hold an undefined enum value.
            this.JpgRecordingStatus = (JpgRecordingStatus)reader.ReadByte();
        }

        public JpgRecordingStatusVB20MsgV1(JpgRecordingStatus status) :
            this(status, 0xFFFF)
        {
        }

        public JpgRecordingStatusVB20MsgV1(JpgRecordingStatus status, ushort id) :
            base(VB20Type.JpgRecordingStatus, 0x01, id)
        {
            this.JpgRecordingStatus = status;
        }

        public JpgRecordingStatus JpgRecordingStatus { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            // Casting to byte keeps only the low 8 bits of the enum value, matching the single
            // byte the reader takes.
            writer.Write((byte)this.JpgRecordingStatus);
        }

        public override string ToString()
        {
            return string.Format("JpgRecordingStatusVB20MsgV1: ID={0}, JpgRecordingStatus={1}",
                ID, this.JpgRecordingStatus);
        }
    }
}
