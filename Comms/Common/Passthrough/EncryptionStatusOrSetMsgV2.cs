/*
 * Version Two of the encryption status-or-set passthrough message, which adds a stream name. After
 * the base header the body is a big-endian stream-name length and the ASCII name, then the status
 * byte, then a big-endian key-file-name length and the ASCII name. The reader constructor parses
 * in that order. WriteBytes writes a zero length for each null or empty string, so either reads
 * back as String.Empty.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class EncryptionStatusOrSetMsgV2 : PassthroughMsg, IServerToClientMsg, IClientToServerMsg, IServerToEncoderMsg, IEncoderToServerMsg, ISupportStreamName
    {
        public EncryptionStatusOrSetMsgV2(BinaryReader reader)
            : base(reader)
        {
            // Example: a stream named "cam1" arrives as 00 00 00 04 followed by four name bytes;
            // the swapped length 4 decides how many bytes form the name.
            int len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.StreamName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(len)) : String.Empty;
            this.Status = (EncryptionStatusEnum)reader.ReadByte();

            len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.PublicKeyFileName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(len)) : String.Empty;
        }

        /// <summary>
        /// Passes PTMsgVersion.Two to the base rather than the default version that V1 uses.
        /// </summary>
        public EncryptionStatusOrSetMsgV2(String streamName, EncryptionStatusEnum status, String publicKeyFilename)
            : base(PassthroughType.EncryptionStatusOrSet, PTMsgVersion.Two)
        {
            this.StreamName = streamName;
            this.Status = status;
            this.PublicKeyFileName = publicKeyFilename;
        }

        public String StreamName { get; private set; }
        /// <summary>
        /// Status and PublicKeyFileName have public setters, unlike StreamName, so they can change
        /// before WriteBytes runs.
        /// </summary>
        public EncryptionStatusEnum Status { get; set; }

        public String PublicKeyFileName { get; set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            if (String.IsNullOrEmpty(this.StreamName))
            {
                writer.Write(System.Net.IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(System.Net.IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(this.StreamName));
            }
            // One byte for the status, placed between the two strings where the reader expects it.
            writer.Write((byte)this.Status);

            if (String.IsNullOrEmpty(this.PublicKeyFileName))
            {
                writer.Write(System.Net.IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(System.Net.IPAddress.HostToNetworkOrder(this.PublicKeyFileName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(this.PublicKeyFileName));
            }
        }

        public override string ToString()
        {
            return string.Format("EncryptionStatusOrSetMsgV2: Stream={0} Staus={1}, PublicKeyFileName={2}", StreamName, Status, PublicKeyFileName);
        }
    }
}
