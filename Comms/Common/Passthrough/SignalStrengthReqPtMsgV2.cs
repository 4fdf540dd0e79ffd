/*
 * Passthrough signal strength request for a named stream, tagged version Two. After the base
 * header the body is a big-endian name length followed by the ASCII name, and the reader
 * constructor reads the same two parts.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class SignalStrengthReqPtMsgV2 : PassthroughMsg, IServerToEncoderMsg, IClientToServerMsg, ISupportStreamName
    {
        public string StreamName { get; private set; }

        internal SignalStrengthReqPtMsgV2(BinaryReader reader)
            : base(reader)
        {
            int len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Zero or a negative length gives String.Empty with no further read.
            this.StreamName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(len)) : String.Empty;
        }

        public SignalStrengthReqPtMsgV2(String streamName)
            : base(PassthroughType.SignalStrength, PTMsgVersion.Two)
        {
            this.StreamName = streamName;
        }       
       
        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            // Null and empty names are both written as length 0, so either reads back as
            // String.Empty.
            if (String.IsNullOrEmpty(this.StreamName))
            {
                writer.Write(System.Net.IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(System.Net.IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(this.StreamName));  
            }          
        }

        public override string ToString()
        {
            return string.Format("SignalStrengthReqPtMsgV2");
        }
    }
}
