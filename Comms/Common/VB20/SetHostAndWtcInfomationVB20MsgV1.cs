/*
 * Carries a prefix string, as a single length byte followed by its ASCII bytes after the shared
 * VB20 header. The message id defaults to UInt16.MaxValue when none is given.
 */
using System;
using System.IO;
using System.Text;
using Melledor.StreamingServer.Comms.Common.VB20;

namespace Melledor.StreamingServer.Comms.Common.VB20 
{
    public class SetHostAndWtcInfomationVB20MsgV1 : VB20Msg, IClientToServerMsg, IServerToEncoderMsg
    {
        public string WebRTCPrefix { get; set; } = "";
        
        
        /// <summary>
        /// Decodes exactly size bytes after the header, so a size of zero gives an empty prefix.
        /// </summary>
        internal SetHostAndWtcInfomationVB20MsgV1(BinaryReader reader) : base(reader)
        {
            byte size = reader.ReadByte();
            byte[] data = reader.ReadBytes(size);
            WebRTCPrefix = Encoding.ASCII.GetString(data, 0, size);
        }

        public SetHostAndWtcInfomationVB20MsgV1(string webRTCPrefix)
            : this (webRTCPrefix, UInt16.MaxValue)
        {
        }

        public SetHostAndWtcInfomationVB20MsgV1(string webRTCPrefix, UInt16 messageId)
            : base(VB20Type.SetHostAndWtcInfomation, 1, messageId)
        {
            WebRTCPrefix = webRTCPrefix;
        }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            byte[] prefixBytes = Encoding.ASCII.GetBytes(WebRTCPrefix);
            // The byte count of the encoded prefix, not its character count, is what goes into the
            // length byte.
            writer.Write((byte)prefixBytes.Length);
            writer.Write(prefixBytes);
        }

        public override string ToString()
        {
            return string.Format("SetHostAndWtcInfomationVB20MsgV1: ID={0}, WebRTCPrefix={1}", ID, WebRTCPrefix);
        }
    }
}
