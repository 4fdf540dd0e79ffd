/*
 * Version 1 of the encryption status-or-set passthrough message, holding an EncryptionStatusEnum
 * and a public key file name. After the base header the body is the status as one byte, then a
 * big-endian name length and the ASCII name. The reader constructor reads them in that order.
 * EncryptionStatusOrSetMsgV2 uses the same PassthroughType with version Two and puts a stream name
 * ahead of these fields.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class EncryptionStatusOrSetMsgV1 : PassthroughMsg, IServerToEncoderMsg, IEncoderToServerMsg
    {
        /// <summary>
        /// Defaults to Unknown; the reader constructor replaces it with the byte it reads.
        /// </summary>
        private EncryptionStatusEnum _status = EncryptionStatusEnum.Unknown;

        public EncryptionStatusEnum Status
        {
            get { return _status; }
            set { _status = value; }
        }

        private String _publicKeyFileName = String.Empty;

        public String PublicKeyFileName
        {
            get { return _publicKeyFileName; }
            set { _publicKeyFileName = value; }
        }

        public EncryptionStatusOrSetMsgV1(BinaryReader reader)
            : base(reader)
        {
            this.Status = (EncryptionStatusEnum)reader.ReadByte();

            // Zero or a negative length gives String.Empty and reads no further bytes.
            int len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.PublicKeyFileName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(len)) : String.Empty;
        }

        public EncryptionStatusOrSetMsgV1(EncryptionStatusEnum status, String publicKeyFilename)
            : base(PassthroughType.EncryptionStatusOrSet, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {

            _status = status;
            _publicKeyFileName = publicKeyFilename;
        }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            // The enum is narrowed to one byte to match the single byte the reader takes.
            writer.Write((byte)_status);
            writer.Write(IPAddress.HostToNetworkOrder(_publicKeyFileName.Length));
            writer.Write(Encoding.ASCII.GetBytes(_publicKeyFileName));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("EncryptionStatusMsgV1");
            sb.AppendFormat(": Version({0})", Version);
            sb.AppendFormat(", Staus({0})", Status);
            sb.AppendFormat(", PublicKeyFileName({0})", String.IsNullOrEmpty(PublicKeyFileName) ? String.Empty : PublicKeyFileName );
            return sb.ToString();
        }
    }
}
