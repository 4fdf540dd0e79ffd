using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Message sent from server to client with the requested data file listing.
    /// </summary>
    public class DataFileFullListingResVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg, ISupportStreamName
    {
        #region Constructors

        /// <summary>
        /// Creates an instance from a series of bytes.
        /// </summary>
        /// <param name="reader">The reader to create the object from.</param>
        internal DataFileFullListingResVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // Stream name prefix: a big-endian 32-bit length, then that many ASCII bytes. Zero or
            // less gives an empty name.
            int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            DataFileType = (DataFileType) reader.ReadByte();
            // The checksum is a fixed 32 ASCII bytes with no length prefix. Everything after it is
            // the compressed listing.
            ChecksumBytes = reader.ReadBytes(32); //32 ChecksumBytes always present
            Checksum = Encoding.ASCII.GetString(ChecksumBytes).ToLower();
            ZippedBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            // The checksum covers the compressed bytes, not the listing text. On a mismatch
            // nothing is decompressed: ListingBytes and FileListing stay null, and ToString
            // reports a count of 0.
            ChecksumValid = CalculateMD5Hash(ZippedBytes) == Checksum;
            if (ChecksumValid)
            {
                ListingBytes = UnGZip(ZippedBytes);
                // Splitting on CR and LF with empty entries removed accepts either line ending
                // from the sender and drops blank lines.
                FileListing = Encoding.Default.GetString(ListingBytes).Split(new char[] { '\r', '\n' },
                    StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Creates an instance of the message using values contained in a server
        /// equivalent.
        /// </summary>
        /// <param name="msg">The server specific version of this message.</param>
        public DataFileFullListingResVB20MsgV2(string streamName, DataFileFullListingResVB20MsgV1 msg)
            : base(VB20Type.DataFileFullListing, 2, msg.ID)
        {
            // Nothing is recompressed or rechecked. The V1 bytes, checksum and validity flag carry
            // over as they are, so WriteBytes resends exactly what V1 held, and an invalid V1
            // checksum stays invalid.
            this.StreamName = streamName;
            DataFileType = msg.DataFileType;
            ChecksumValid = msg.ChecksumValid;
            Checksum = msg.Checksum;
            FileListing = msg.FileListing;
            ListingBytes = msg.ListingBytes;
            ZippedBytes = msg.ZippedBytes;
            ChecksumBytes = msg.ChecksumBytes;
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="fileListing"></param>
        public DataFileFullListingResVB20MsgV2(string streamName, DataFileType dataFileType, string[] fileListing)
            : this(streamName, dataFileType, fileListing, 0xFFFF)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="fileListing"></param>
        /// <param name="messageId">The ID of the loop message</param>
        public DataFileFullListingResVB20MsgV2(string streamName, DataFileType dataFileType, string[] fileListing, ushort messageId)
            : base(VB20Type.DataFileFullListing, 2, messageId)
        {
            StreamName = streamName;
            DataFileType = dataFileType;
            FileListing = fileListing;

            // Each entry is followed by Environment.NewLine, so the text depends on the sending
            // platform's line ending. The reader splits on both CR and LF.
            StringBuilder sb = new StringBuilder();
            foreach (string file in fileListing)
            {
                sb.Append(file);
                sb.Append(Environment.NewLine);
            }
            ListingBytes = Encoding.ASCII.GetBytes(sb.ToString());
            // Order matters: compress first, then hash the compressed bytes, because the reader
            // hashes ZippedBytes before it decompresses.
            ZippedBytes = GZip(ListingBytes);
            Checksum = CalculateMD5Hash(ZippedBytes);
            // The reader takes exactly 32 bytes for this field, so the checksum text must be 32
            // ASCII characters.
            ChecksumBytes = Encoding.ASCII.GetBytes(Checksum);
            // Marked valid because the checksum was just computed from these bytes.
            ChecksumValid = true;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the name of the stream.
        /// </summary>
        public string StreamName { get; private set; }

        /// <summary>
        /// Gets the type of data file.
        /// </summary>
        public DataFileType DataFileType { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the checksum is valid.
        /// </summary>
        public bool ChecksumValid { get; private set; }

        /// <summary>
        /// Gets the checksum (hex lowercase characters).
        /// </summary>
        public string Checksum { get; private set; }

        /// <summary>
        /// Gets data file listing.
        /// </summary>
        public string[] FileListing { get; private set; }

        /// <summary>
        /// The bytes of the listing.
        /// </summary>
        private byte[] ListingBytes { get; set; }

        /// <summary>
        /// The bytes of the zipped listing.
        /// </summary>
        private byte[] ZippedBytes { get; set; }

        private byte[] ChecksumBytes { get; set; }

        #endregion Properties
        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            if (String.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

            writer.Write((byte)DataFileType);
            // The checksum goes before the compressed data, which must come last because the
            // reader takes the rest of the stream for it.
            writer.Write(ChecksumBytes);
            writer.Write(ZippedBytes);
        }

        #region Methods

        /// <summary>
        /// Returns a string representation of the instance.
        /// </summary>
        /// <returns>A string representation of the instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileFullListingResVB20MsgV2: ID={0} Stream={1} DataFileType={2} Checksum={3} Valid={4} List.Count={5}",
                ID, StreamName, DataFileType, Checksum, ChecksumValid, FileListing == null ? 0 : FileListing.Length);
        }

        #endregion Methods
    }

    /// <summary>
    /// Message sent from server to client with the requested data file listing.
    /// </summary>
    public class DataFileFullListingResVB20MsgV1 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
    {
        #region Constructors

        /// <summary>
        /// Creates an instance from a series of bytes.
        /// </summary>
        /// <param name="reader">The reader to create the object from.</param>
        internal DataFileFullListingResVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // V1 has no stream name, so the type byte follows the header directly.
            DataFileType = (DataFileType)reader.ReadByte();
            // A fixed 32-byte ASCII checksum comes first, and the compressed listing fills the
            // rest of the stream.
            ChecksumBytes = reader.ReadBytes(32); //32 ChecksumBytes always present
            Checksum = Encoding.ASCII.GetString(ChecksumBytes).ToLower();
            ZippedBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            // The hash is over the compressed bytes. If it does not match, nothing is decompressed
            // and ListingBytes and FileListing remain null.
            ChecksumValid = CalculateMD5Hash(ZippedBytes) == Checksum;
            if (ChecksumValid)
            {
                ListingBytes = UnGZip(ZippedBytes);
                // Accepts CRLF or LF line ends and drops blank lines.
                FileListing = Encoding.Default.GetString(ListingBytes).Split(new char[] { '\r', '\n' },
                    StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="fileListing"></param>
        public DataFileFullListingResVB20MsgV1(DataFileType dataFileType, string[] fileListing)
            : this(dataFileType, fileListing, 0xFFFF)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="fileListing"></param>
        /// <param name="messageId">The ID of the loop message</param>
        public DataFileFullListingResVB20MsgV1(DataFileType dataFileType, string[] fileListing, ushort messageId)
            : base(VB20Type.DataFileFullListing, 1, messageId)
        {
            DataFileType = dataFileType;
            FileListing = fileListing;

            StringBuilder sb = new StringBuilder();
            foreach (string file in fileListing)
            {
                sb.Append(file);
                sb.Append(Environment.NewLine);
            }
            // The listing is encoded as ASCII, compressed, and then hashed. The checksum must come
            // from the compressed bytes, since that is what the reader verifies.
            ListingBytes = Encoding.ASCII.GetBytes(sb.ToString());
            ZippedBytes = GZip(ListingBytes);
            Checksum = CalculateMD5Hash(ZippedBytes);
            ChecksumBytes = Encoding.ASCII.GetBytes(Checksum);
            // Set to true because the checksum was computed here from the same bytes that will be
            // sent.
            ChecksumValid = true;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the type of data file.
        /// </summary>
        public DataFileType DataFileType { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the checksum is valid.
        /// </summary>
        public bool ChecksumValid { get; private set; }

        /// <summary>
        /// Gets the checksum (hex lowercase characters).
        /// </summary>
        public string Checksum { get; private set; }

        /// <summary>
        /// Gets data file listing.
        /// </summary>
        public string[] FileListing { get; private set; }

        /// <summary>
        /// The bytes of the listing.
        /// </summary>
        public byte[] ListingBytes { get; set; }

        /// <summary>
        /// The bytes of the zipped listing.
        /// </summary>
        public byte[] ZippedBytes { get; set; }

        public byte[] ChecksumBytes { get; set; }

        #endregion Properties

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write((byte)DataFileType);
            // The checksum precedes the compressed data. The data is last because the reader reads
            // it to the end of the stream.
            writer.Write(ChecksumBytes);
            writer.Write(ZippedBytes);
        }

        #region Methods

        /// <summary>
        /// Returns a string representation of the instance.
        /// </summary>
        /// <returns>A string representation of the instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileFullListingResVB20MsgV1: ID={0} DataFileType={1} Checksum={2} Valid={3} List.Count={4}",
                ID, DataFileType, Checksum, ChecksumValid, FileListing == null ? 0 : FileListing.Length);
        }

        #endregion Methods
    }
}
