/*
 * Adds a stream name ahead of the checksum and compressed listing of the V1 response. The layout
 * is a big-endian 32-bit length, the ASCII name, 32 checksum bytes, then GZip data up to the end
 * of the message. The reader recomputes CalculateMD5Hash over the compressed bytes and expands and
 * splits the listing only when it equals the lowercased checksum text. One constructor upgrades an
 * AudioOutFileListingResVB20MsgV1 by copying its fields and message id, and the other builds
 * everything from a path array the way V1 does.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    public class AudioOutFileListingResVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal AudioOutFileListingResVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            int streamLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Clamped to the remaining bytes; a zero or negative length yields String.Empty.
            this.StreamName = streamLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(streamLength, reader.BaseStream.Length - reader.BaseStream.Position))) : String.Empty;
            this.ChecksumBytes = reader.ReadBytes(32);
            this.Checksum = Encoding.ASCII.GetString(this.ChecksumBytes).ToLower();
            this.ZippedBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            // A mismatch leaves ListingBytes and FileListing null while ChecksumValid is false.
            this.ChecksumValid = (CalculateMD5Hash(this.ZippedBytes) == this.Checksum);
            if (this.ChecksumValid)
            {
                this.ListingBytes = UnGZip(this.ZippedBytes);
                this.FileListing = Encoding.Default.GetString(this.ListingBytes).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// The listing and byte arrays are assigned by reference, so changes to their contents are
        /// shared with msg, while later property assignments on either message are not.
        /// ChecksumValid is copied too, so a V1 message that failed its check stays invalid here
        /// and is resent with its original bytes.
        /// </summary>
        public AudioOutFileListingResVB20MsgV2(string streamName, AudioOutFileListingResVB20MsgV1 msg)
            : base(VB20Type.AudioOutFileListing, 2, msg.ID)
        {
            this.StreamName = streamName;
            this.ChecksumValid = msg.ChecksumValid;
            this.Checksum = msg.Checksum;
            this.FileListing = msg.FileListing;
            this.ListingBytes = msg.ListingBytes;
            this.ZippedBytes = msg.ZippedBytes;
            this.ChecksumBytes = msg.ChecksumBytes;
        }

        public AudioOutFileListingResVB20MsgV2(string streamName, string[] fileListing)
            : this(streamName, fileListing, UInt16.MaxValue)
        {
        }

        public AudioOutFileListingResVB20MsgV2(string streamName, string[] fileListing, ushort messageId)
            : base(VB20Type.AudioOutFileListing, 2, messageId)
        {
            this.StreamName = streamName;
            this.FileListing = fileListing;
            StringBuilder sb = new StringBuilder();
            // A null fileListing throws NullReferenceException here.
            foreach (string filePath in fileListing)
            {
                sb.Append(filePath);
                sb.Append(Environment.NewLine);
            }            
            
            this.ListingBytes = Encoding.ASCII.GetBytes(sb.ToString());
            this.ZippedBytes = GZip(this.ListingBytes);
            // The checksum is computed over the compressed bytes, not the plain listing, which is
            // what the reader checks.
            this.Checksum = CalculateMD5Hash(this.ZippedBytes);
            this.ChecksumBytes = Encoding.ASCII.GetBytes(this.Checksum);
            this.ChecksumValid = true;
        }

        public string StreamName { get; private set; }
        public bool ChecksumValid { get; private set; }
        public string Checksum { get; private set; }
        public string[] FileListing { get; private set; }
        public byte[] ListingBytes { get; set; }
        public byte[] ZippedBytes { get; set; }
        public byte[] ChecksumBytes { get; set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);

            // We use stream name length 0 to indicate no stream name present in message...
            if (string.IsNullOrEmpty(this.StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(this.StreamName));
            }

            // Written as stored. The reader expects exactly 32 checksum bytes before the
            // compressed data, which runs to the end of the message.
            writer.Write(this.ChecksumBytes);
            writer.Write(this.ZippedBytes);
        }

        public override String ToString()
        {
            return String.Format("AudioOutFileListingResVB20MsgV2: ID={0} Stream={1} Checksum={2} Valid={3} List.Count={4}", new object[] { this.ID, this.StreamName, this.Checksum, this.ChecksumValid, this.FileListing == null ? 0 : this.FileListing.Length });
        }
    }
}
