/*
 * Carries a text string as a big-endian 32-bit length followed by ASCII bytes. Null and empty text
 * are both sent as length 0, and the reader then produces an empty string.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class StreamTextPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, ICommsMsg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg
    {
        internal StreamTextPtMsgV1(BinaryReader reader)
          : base(reader)
        {
            // The length arrives in network order; it is the count that WriteBytes took from the
            // string's length.
            var count = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            Text = Encoding.ASCII.GetString(reader.ReadBytes(count));
        }

        public StreamTextPtMsgV1(string text)
          : base(PassthroughType.StreamText, PTMsgVersion.One)
        {
            Text = text;
        }

        public string Text { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            if (string.IsNullOrEmpty(Text))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(Text.Length));
                writer.Write(Encoding.ASCII.GetBytes(Text));
            }
        }

        public override string ToString()
        {
            return string.Format("StreamTextPtMsgV1: {0}", Text == null ? "(null)" : Text);
        }
    }
}
