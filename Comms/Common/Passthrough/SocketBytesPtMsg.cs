/*
 * Wraps raw tunnelled socket bytes in a passthrough message. The V1 and V2 forms differ only in
 * their version and in how ToString reads a header from the bytes. Both take the payload as
 * everything left in the stream and write it after the header with no length prefix, writing
 * nothing for null.
 */
using System;
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class SocketBytesPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, ICommsMsg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg
    {
        internal SocketBytesPtMsgV1(BinaryReader reader)
          : base(reader)
        {
            // No length prefix; the rest of the stream is the payload.
            SocketBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
        }

        public SocketBytesPtMsgV1(byte[] bytes)
          : base(PassthroughType.SocketBytes, PTMsgVersion.One)
        {
            SocketBytes = bytes;
        }

        public byte[] SocketBytes { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            if (SocketBytes != null)
            {
                writer.Write(SocketBytes);
            }
        }

        public override string ToString()
        {
            // With at least 10 bytes, V1 reads byte 0 as the service number and byte 1 as the
            // command. It reads two big-endian ints at offsets 2 and 6 as target and own id
            // (1+1+4+4 = 10). Shorter arrays show only the length.
            return SocketBytes != null && SocketBytes.Length >= 10 ? string.Format("SocketBytesPtMsgV1: servicenumber={0} cmd={1} target={2} myid={3} Bytes={4}", SocketBytes[0], SocketBytes[1], IPAddress.NetworkToHostOrder(BitConverter.ToInt32(SocketBytes, 2)), IPAddress.NetworkToHostOrder(BitConverter.ToInt32(SocketBytes, 6)), SocketBytes == null ? 0 : SocketBytes.Length) : string.Format("SocketBytesPtMsgV1: Bytes={0}", SocketBytes == null ? 0 : SocketBytes.Length);
        }
    }

  
    public class SocketBytesPtMsgV2 : PassthroughMsg, IServerToEncoderMsg, ICommsMsg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg
    {
        internal SocketBytesPtMsgV2(BinaryReader reader)
          : base(reader)
        {
            SocketBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
        }

        public SocketBytesPtMsgV2(byte[] bytes)
          : base(PassthroughType.SocketBytes, PTMsgVersion.Two)
        {
            SocketBytes = bytes;
        }

        public byte[] SocketBytes { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            if (SocketBytes != null)
            {
                writer.Write(SocketBytes);
            }
        }

        public override string ToString()
        {
            // V2 widens the service number to a big-endian int at offset 0, which moves the
            // command to byte 4 and the ids to offsets 5 and 9, needing 4+1+4+4 = 13 bytes.
            return this.SocketBytes != null && this.SocketBytes.Length >= 13 ? string.Format("SocketBytesPtMsgV2: servicenumber={0} cmd={1} target={2} myid={3} Bytes={4}", IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.SocketBytes, 0)), this.SocketBytes[4], IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.SocketBytes, 5)), IPAddress.NetworkToHostOrder(BitConverter.ToInt32(this.SocketBytes, 9)), this.SocketBytes == null ? 0 : this.SocketBytes.Length) : string.Format("SocketBytesPtMsgV2: Bytes={0}", this.SocketBytes == null ? 0 : this.SocketBytes.Length);
        }
    }
}
