/*
 * Passthrough signal strength reply for a named stream, tagged version Two like the request. After
 * the base header comes a big-endian name length and the ASCII name, then four single bytes: Val1,
 * Val2, Val3 and SignalStrength. The reader constructor parses the same sequence, so changing the
 * field order in one place needs the same change in the other.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class SignalStrengthResPtMsgV2 : PassthroughMsg, IEncoderToServerMsg, IServerToClientMsg, ISupportStreamName
    {
        public string StreamName { get; private set; }

        internal SignalStrengthResPtMsgV2(BinaryReader reader)
            : base(reader)
        {
            int len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A non-positive length yields String.Empty and consumes no name bytes, so the next
            // byte read is Val1.
            this.StreamName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(len)) : String.Empty;

            // Each value is one unchecked byte, from 0 to 255.
            this.Val1 = reader.ReadByte();
            this.Val2 = reader.ReadByte();
            this.Val3 = reader.ReadByte();
            this.SignalStrength = reader.ReadByte();
        }

        public SignalStrengthResPtMsgV2(string streamName, byte val1, byte val2, byte val3, byte signalStrength)
            : base(PassthroughType.SignalStrength, PTMsgVersion.Two)
        {
            this.StreamName = streamName;
            this.Val1 = val1;
            this.Val2 = val2;
            this.Val3 = val3;
            this.SignalStrength = signalStrength;
        }

        public byte Val1 { get; private set; }
        public byte Val2 { get; private set; }
        public byte Val3 { get; private set; }
        public byte SignalStrength { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            // Null and empty names both go out as length 0; for "cam1" the prefix is 00 00 00 04
            // followed by four ASCII bytes.
            if (String.IsNullOrEmpty(this.StreamName))
            {
                writer.Write(System.Net.IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(System.Net.IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(this.StreamName));                
            }

            writer.Write(this.Val1);
            writer.Write(this.Val2);
            writer.Write(this.Val3);
            writer.Write(this.SignalStrength);
        }

        public override string ToString()
        {
            return string.Format("SignalStrengthResPtMsgV2: Stream={0} {1} {2} {3} {4}", StreamName, Val1, Val2, Val3, SignalStrength);
        }
    }
}
