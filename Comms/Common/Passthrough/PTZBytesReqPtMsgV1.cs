/*
 * Passthrough request carrying raw PTZ bytes with no length field. After the base header the bytes
 * run to the end of the message, and the reader constructor takes the rest of the stream as
 * PTZBytes.
 */
using System;
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class PTZBytesReqPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal PTZBytesReqPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            this.PTZBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
        }

        public PTZBytesReqPtMsgV1(byte[] ptzBytes)
            : base(PassthroughType.PTZBytes, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
            this.PTZBytes = ptzBytes;
        }

        public byte[] PTZBytes { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            // A null array writes nothing after the header and reads back as an empty array.
            if (this.PTZBytes != null)
            {
                writer.Write(this.PTZBytes);
            }
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("PTZBytesReqPtMsgV1");
            sb.AppendFormat(": Version({0})", Version);
            if (this.PTZBytes == null)
            {
                sb.Append(", (null)");
            }
            else
            {
                // Shows at most 16 bytes in hyphenated hex. A 20-byte array prints its first 16
                // bytes followed by "...", while an 8-byte array prints all 8.
                sb.AppendFormat(", {0}{1}", BitConverter.ToString(PTZBytes, 0, this.PTZBytes.Length > 16 ? 16 : this.PTZBytes.Length), (this.PTZBytes.Length > 16 ? "..." : string.Empty));
            }
            return sb.ToString();
        }
    }
}
