/*
 * Carries a software version string. The payload is the ASCII text after the base header, with no
 * length or terminator, so it spans the rest of the message.
 */
using System;
using System.IO;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class SoftwareVersionVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal SoftwareVersionVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // Every remaining byte in the stream is taken as the version, so the stream must end
            // with this message.
            SoftwareVersion = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        public SoftwareVersionVB20MsgV1(string softwareVersion)
            : this(softwareVersion, 0xFFFF)
        {
        }

        public SoftwareVersionVB20MsgV1(string softwareVersion, ushort messageId) : 
            base(VB20Type.SoftwareVersion, 0x01, messageId)
        {
            SoftwareVersion = softwareVersion;
        }

        public string SoftwareVersion { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write(Encoding.ASCII.GetBytes(SoftwareVersion));
        }

        public override string ToString()
        {
            return String.Format("SoftwareVersionVB20MsgV1: ID={0}, SoftwareVersion={1}", ID, SoftwareVersion);
        }
    }
}
