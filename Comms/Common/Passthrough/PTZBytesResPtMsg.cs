/*
 * Carries an opaque block of PTZ bytes. The reader constructor takes everything left in the stream
 * after the header, and WriteBytes appends the array after the header, writing nothing for null.
 */
using System;
using System.IO;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class PTZBytesResPtMsgV1 : PassthroughMsg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
    {
        internal PTZBytesResPtMsgV1(BinaryReader reader)
          : base(reader)
        {
            // There is no length prefix; the payload runs to the end of the stream, so the stream
            // must end where this message ends.
            PTZBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
        }

        public PTZBytesResPtMsgV1(byte[] ptzBytes)
          : base(PassthroughType.PTZBytes, PTMsgVersion.One)
        {
            PTZBytes = ptzBytes;

        }

        public byte[] PTZBytes { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            if (PTZBytes != null)
            {
                writer.Write(PTZBytes);
            }
        }

        public override string ToString()
        {
            var stringBuilder = new StringBuilder("PTZBytesResPtMsgV1");
            stringBuilder.AppendFormat(": Version({0})", Version);
            if (PTZBytes == null)
            {
                stringBuilder.Append(", (null)");
            }
            else
            {
                // Shows at most the first 16 bytes as hex, adding "..." when there are more; 20
                // bytes show 16 hex pairs followed by "...".
                stringBuilder.AppendFormat(", {0}{1}", BitConverter.ToString(PTZBytes, 0, PTZBytes.Length > 16 ? 16 : PTZBytes.Length), PTZBytes.Length > 16 ? "..." : string.Empty);
            }
            return stringBuilder.ToString();
        }
    }
}
