/*
 * Carries one licence-type byte from the encoder to the server. It is either parsed from a reader,
 * after the base constructor's part, or built for sending, and it is serialized as the common
 * header followed by that byte.
 */
using System.IO;


namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// Provides extended information about an encoder
    /// </summary>
    public class EncoderInfoMsg : Common.CommsMsg, Common.IEncoderToServerMsg
    {
        public EncoderInfoMsg(BinaryReader reader) : base(reader)
        {
            // Read right after the base constructor's part, in the same order WriteBytes writes
            // it.
            EncoderLicenceType = reader.ReadByte();
        }

        public EncoderInfoMsg(byte encoderLicenceType) : base((byte)EncoderMsgType.ENCODER_INFO)
        {
            EncoderLicenceType = encoderLicenceType;
        }

        public byte EncoderLicenceType { get; set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer); //need to do this first

            writer.Write(EncoderLicenceType);
        }

        public override string ToString()
        {
            return string.Format("EncoderInfoMsg: EncoderLicenceType={0}",EncoderLicenceType);
        }
    }
}
