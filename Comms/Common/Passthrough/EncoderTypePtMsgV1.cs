/*
 * Passthrough message pairing a stream name with an EncoderType. After the base header the body is
 * a four-byte big-endian name length, the ASCII name bytes, then the encoder type as one byte. The
 * reader constructor parses these fields in that order.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class EncoderTypePtMsgV1 : PassthroughMsg, IServerToClientMsg
    {
        internal EncoderTypePtMsgV1(BinaryReader reader)
            : base(reader)
        {
            // The length is converted from network order. Zero or a negative value yields
            // String.Empty without reading any name bytes.
            int len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.StreamName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(len)) : String.Empty;
            this.EncoderType = (EncoderType)reader.ReadByte();
        }

        public EncoderTypePtMsgV1(string streamName, EncoderType encoderType)
            : base(PassthroughType.EncoderType, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
            this.StreamName = streamName;
            this.EncoderType = encoderType;
        }

        public string StreamName { get; private set; }
        public EncoderType EncoderType { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            // Null and empty names both go out as length 0, so a null name reads back as
            // String.Empty.
            if(string.IsNullOrEmpty(this.StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                // ASCII encodes one byte per char, so Length matches the number of bytes written;
                // for example "cam1" becomes 00 00 00 04 followed by four bytes.
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(this.StreamName));
            }
            writer.Write((byte)EncoderType);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("EncoderTypePtMsgV1");
            sb.AppendFormat(": Version({0})", Version);
            sb.AppendFormat(", Stream({0})", String.IsNullOrEmpty(this.StreamName) ? string.Empty : this.StreamName);
            sb.AppendFormat(", EncoderType({0})", this.EncoderType);
            return sb.ToString();
        }
    }
}
