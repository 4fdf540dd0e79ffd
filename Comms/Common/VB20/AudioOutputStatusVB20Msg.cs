/*
 * A single-form audio-output status message whose payload, after the base fields, is one byte
 * holding the AudioOutputStatus value. The reading constructor and WriteBytes handle that byte in
 * matching order, and ushort.MaxValue is the ID when none is given.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class AudioOutputStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal AudioOutputStatusVB20MsgV1(System.IO.BinaryReader reader)
            : base(reader)
        {
            // Any byte value is accepted by the cast, including ones the enum does not name.
            AudioOutputStatus = (AudioOutputStatus)reader.ReadByte();
        }

        public AudioOutputStatusVB20MsgV1(AudioOutputStatus status)
            : this(status, ushort.MaxValue)
        {
        }

        public AudioOutputStatusVB20MsgV1(AudioOutputStatus status, ushort id)
            : base(VB20Type.AudioOutputStatus, 1, id)
        {
            AudioOutputStatus = status;
        }

        public AudioOutputStatus AudioOutputStatus { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write((byte)AudioOutputStatus);
        }

        public override string ToString()
        {
            return string.Format(
                "AudioOutputStatusVB20MsgV1: ID={0}, AudioOutputStatus={1}",
                ID,
                AudioOutputStatus
                );
        }
    }
}
