/*
 * Passthrough message carrying a public key file name and the key file contents. After the base
 * header it writes a big-endian name length, the ASCII name, a big-endian data length and the raw
 * data. The reader constructor reads the same four parts back. Both properties are settable, so
 * the content can change after construction and before WriteBytes runs.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class EncryptionPublicKeyChangeReqPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IEncoderToServerMsg
    {
        /// <summary>
        /// Null until set; WriteBytes sends a null array as a zero length.
        /// </summary>
        private byte[] _keyFileData = null;

        /// <summary>
        /// Starts as String.Empty, so the name length written is 0 when no name is given.
        /// </summary>
        private String _publicKeyFileName = String.Empty;

        public EncryptionPublicKeyChangeReqPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            int len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A non-positive length leaves the name as String.Empty without reading any bytes.
            this.PublicKeyFileName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(len)) : String.Empty;

            // Read Key File Data
            len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // With a zero length ReadBytes returns an empty array, so null data that was written
            // out reads back as empty rather than null.
            this.PublicKeyFileData = reader.ReadBytes(len);
        }

        public EncryptionPublicKeyChangeReqPtMsgV1(string publicKeyFileName, byte[] publicKeyFileData)
            : base(PassthroughType.EncryptionPublicKeyChange, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
            this.PublicKeyFileName = publicKeyFileName;
            this.PublicKeyFileData = publicKeyFileData;
        }
        public String PublicKeyFileName
        {
            get { return _publicKeyFileName; }
            set { _publicKeyFileName = value; }
        }

        public byte[] PublicKeyFileData
        {
            get { return _keyFileData; }
            set { _keyFileData = value; }
        }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            //  Write Key File Name
            writer.Write(IPAddress.HostToNetworkOrder(_publicKeyFileName.Length));
            writer.Write(Encoding.ASCII.GetBytes(_publicKeyFileName));

            // Write Key File Data
            if (_keyFileData != null)
            {
                writer.Write(IPAddress.HostToNetworkOrder(_keyFileData.Length));
                writer.Write(_keyFileData);                
            }
            else
            {
                // A plain zero needs no byte swap, since all four of its bytes are zero.
                writer.Write(0);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("EncryptionStatusMsgV1");
            sb.AppendFormat(": Version({0})", Version);
            sb.AppendFormat(", PublicKeyFileName({0})", PublicKeyFileName);
            sb.AppendFormat(", PublicKeyFileData({0} Bytes)", PublicKeyFileData == null ? "0" : PublicKeyFileData.Length.ToString());
            return sb.ToString();
        }
    }
}
