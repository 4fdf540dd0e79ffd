/*
 * Abstract base and factory for UDP protocol messages, which share one encoder message type and
 * add a protocol type byte after the common header. Create picks the subclass from that byte. It
 * returns null for null input, unknown kinds or parse failures, and logs only the failures.
 * Serialization overrides both BaseGetAsBytes forms, so each subclass writes the header and the
 * type byte before its own fields.
 */
using System;
using System.Diagnostics;
using System.IO;

using Melledor.StreamingServer.Comms.Common;

namespace Melledor.StreamingServer.Comms.Encoder.UDP
{
    public abstract class UdpProtocolMsg : Common.CommsMsg
    {
        public UdpProtocolType UdpProtocolType { get; private set; }

        protected UdpProtocolMsg(System.IO.BinaryReader reader)
            : base(reader) {
            UdpProtocolType = (UdpProtocolType)reader.ReadByte();
        }
        protected UdpProtocolMsg(UdpProtocolType type)
            : base((byte)EncoderMsgType.UDP_PROTOCOL_MSG) {
            UdpProtocolType = type;
        }

        public static UdpProtocolMsg Create(byte[] bytes) {
            UdpProtocolMsg retMsg = null;
            try {
                if (bytes != null) {
                    using (MemoryStream ms = new MemoryStream(bytes)) {
                        using (BinaryReader rdr = new BinaryReader(ms)) {
                            // The kind is taken from bytes[1], next to the message type at
                            // bytes[0]; a one-byte array throws here and is caught below.
                            switch (( UdpProtocolType )bytes[1]) {
                            case UdpProtocolType.Supported:
                                retMsg = new UdpSupportedMsg(rdr);
                                break;
                            case UdpProtocolType.StatusOK:
                                retMsg = new UdpStatusReportMsg(rdr);
                                break;
                            case UdpProtocolType.MissingPackets:
                                retMsg = new UdpMissingPacketsMsg(rdr);
                                break;
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                if (retMsg == null) {
                    // At most the first 20 bytes are logged, so a 50-byte message shows 20 hex
                    // pairs.
                    Trace.TraceError(string.Format("UdpProtocolMsg.Create() : {0}{1}{2}", ex.Message,
                        Environment.NewLine, (bytes == null) ? "(null)" : BitConverter.ToString(bytes, 0, Math.Min(20, bytes.Length))));
                }
                retMsg = null;
            }
            return retMsg;
        }

        protected override byte[] BaseGetAsBytes() {
            using (MemoryStream ms = new MemoryStream()) {
                using (BinaryWriter writer = new BinaryWriter(ms)) {
                    WriteBaseBytes(writer);
                    return ms.ToArray();
                }
            }
        }

        protected override void BaseGetAsBytes(BinaryWriter writer) { WriteBaseBytes(writer); }

        /// <summary>
        /// Calls CommsMsg's version through base, because calling the overridden method here would
        /// recurse.
        /// </summary>
        private void WriteBaseBytes(BinaryWriter writer) {
            //need to do this first
            base.BaseGetAsBytes(writer);

            writer.Write((byte)UdpProtocolType);
        }
    }
}
