/*
 * Returns an audio-out file listing from encoder to server as a 32-byte checksum text followed by
 * the GZip-compressed listing. Building from a string array joins the paths with
 * Environment.NewLine, ASCII-encodes them, compresses them and computes Checksum with
 * CalculateMD5Hash over the compressed bytes. Parsing recomputes that value over the received
 * compressed bytes and expands and splits the listing only when the two match.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Text;
    using System.IO.Compression;
    using System.Security.Cryptography;

    public class AudioOutFileListingResVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal AudioOutFileListingResVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            this.ChecksumBytes = reader.ReadBytes(32);
            // Lowercased before the comparison below, so only a lowercase result from
            // CalculateMD5Hash can match.
            this.Checksum = Encoding.ASCII.GetString(this.ChecksumBytes).ToLower();
            this.ZippedBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            this.ChecksumValid = (CalculateMD5Hash(this.ZippedBytes) == this.Checksum);
            // On a mismatch ListingBytes and FileListing stay null, and ToString then reports a
            // count of 0.
            if (this.ChecksumValid)
            {
                this.ListingBytes = UnGZip(this.ZippedBytes);
                this.FileListing = Encoding.Default.GetString(this.ListingBytes).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        public AudioOutFileListingResVB20MsgV1(string[] fileListing)
            : this(fileListing, UInt16.MaxValue)
        {
        }

        public AudioOutFileListingResVB20MsgV1(string[] fileListing, ushort messageId)
            : base(VB20Type.AudioOutFileListing, 1, messageId)
        {
            StringBuilder sb = new StringBuilder();
            // A null fileListing throws NullReferenceException here.
            foreach (string filePath in fileListing)
            {
                sb.Append(filePath);
                sb.Append(Environment.NewLine);
            }

            this.FileListing = fileListing;
            this.ListingBytes = Encoding.ASCII.GetBytes(sb.ToString());
            this.ZippedBytes = GZip(this.ListingBytes);
            this.Checksum = CalculateMD5Hash(this.ZippedBytes);
            this.ChecksumBytes = Encoding.ASCII.GetBytes(this.Checksum);
            this.ChecksumValid = true;
        }

        public bool ChecksumValid { get; private set; }
        public string Checksum { get; private set; }
        public string[] FileListing { get; private set; }
        /// <summary>
        /// These arrays have public setters, and WriteBytes sends them as stored. Replacing
        /// ZippedBytes without a matching ChecksumBytes makes the receiver set ChecksumValid to
        /// false.
        /// </summary>
        public byte[] ListingBytes { get; set; }
        public byte[] ZippedBytes { get; set; }
        public byte[] ChecksumBytes { get; set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            // The reader takes exactly 32 bytes for the checksum, so ChecksumBytes must be 32
            // bytes long or the compressed data that follows is read from the wrong offset.
            writer.Write(this.ChecksumBytes);
            writer.Write(this.ZippedBytes);
        }

        public override String ToString()
        {
            return String.Format("AudioOutFileListingResVB20MsgV1: ID={0} Checksum={1} Valid={2} List.Count={3}", new object[] { this.ID, this.Checksum, this.ChecksumValid, this.FileListing == null ? 0 : this.FileListing.Length });
        }
    }
}
