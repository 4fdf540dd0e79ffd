/*
 * Carries a whole data file for a named stream, sent gzip-compressed along with a 32-byte ASCII
 * checksum of the compressed bytes. When reading, the constructor parses the stream name, the
 * flag, the checksum and the compressed payload, recomputes the hash over the payload, and
 * decompresses into DataFile only when the hashes match. The value constructors compress first and
 * then hash the compressed result, while the V1-based constructors copy an existing message's
 * fields without recomputing anything. WriteBytes re-emits the stored checksum and compressed
 * bytes in the order the reader expects.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    #endregion

    /// <summary>
    /// A VB20 message to indicate a data file response has been received.
    /// </summary>
    public class DataFileResVB20MsgV3 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg, ISupportStreamName
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFileResVB20MsgV3"/> class from the
        /// supplied reader.
        /// </summary>
        internal DataFileResVB20MsgV3(BinaryReader reader) : base(reader)
        {
            // The stream name is prefixed by a big-endian byte count; zero or a negative value
            // gives an empty name and reads no bytes.
            var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            // The flag gates nothing here: the checksum and the payload always follow it.
            this.FileNameValid = (reader.ReadByte() == 1);
            this.ChecksumBytes = reader.ReadBytes(32);
            // Lower-casing the received text stops the ordinal == comparison below from failing
            // only because the sender used uppercase letters.
            this.Checksum = Encoding.ASCII.GetString(this.ChecksumBytes).ToLower();
            // The compressed payload runs to the end of the stream, and the checksum covers these
            // compressed bytes, not the decompressed file.
            this.ZippedBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            this.ChecksumValid = DataFileResVB20MsgV3.CalculateMD5Hash(this.ZippedBytes) == this.Checksum;

            // On a mismatch DataFile stays null and nothing is decompressed, so callers must check
            // ChecksumValid before using DataFile.
            if (this.ChecksumValid)
            {
                this.DataFile = DataFileResVB20MsgV3.UnGZip(this.ZippedBytes);
            }
        }

        public DataFileResVB20MsgV3(string streamName, bool filenameValid, byte[] dataFile)
            : this(streamName, filenameValid, dataFile, ushort.MaxValue)
        {
        }

        public DataFileResVB20MsgV3(string streamName, bool filenameValid, byte[] dataFile, ushort messageId)
            : base(VB20Type.DataFile, 3, messageId)
        {
            this.StreamName = streamName;
            this.FileNameValid = filenameValid;
            this.DataFile = (dataFile == null) ? new byte[0] : dataFile;
            // Compression must come before hashing, because the reader checks the hash against the
            // compressed bytes.
            this.ZippedBytes = DataFileResVB20MsgV3.GZip(this.DataFile);
            this.Checksum = DataFileResVB20MsgV3.CalculateMD5Hash(this.ZippedBytes);
            this.ChecksumBytes = Encoding.ASCII.GetBytes(this.Checksum);
            this.ChecksumValid = true;
        }

        /// <summary>
        /// Reuses the V1 message's id rather than ushort.MaxValue.
        /// </summary>
        public DataFileResVB20MsgV3(string streamName, DataFileResVB20MsgV1 msg)
            : this(streamName, msg, msg.ID)
        {
        }

        /// <summary>
        /// Copies the V1 message's decoded data, compressed data and checksum result as they are
        /// and shares its arrays, so a V1 message that failed its check yields one with
        /// ChecksumValid false.
        /// </summary>
        public DataFileResVB20MsgV3(string streamName, DataFileResVB20MsgV1 msg, ushort messageId)
            : base(VB20Type.DataFile, 3, messageId)
        {
            this.StreamName = streamName;
            this.FileNameValid = msg.FilenameValid;
            this.DataFile = msg.DataFile;
            this.ZippedBytes = msg.ZippedBytes;
            this.Checksum = msg.Checksum;
            this.ChecksumBytes = msg.ChecksumBytes;
            this.ChecksumValid = msg.ChecksumValid;
        }
        #endregion

        #region Properties
        public string StreamName { get; private set; }
        public bool FileNameValid { get; private set; }
        public byte[] DataFile { get; private set; }
        public bool ChecksumValid { get; private set; }
        public string Checksum { get; private set; }
        /// <summary>
        /// Kept so that WriteBytes can resend the compressed bytes without compressing them again.
        /// </summary>
        private byte[] ZippedBytes { get; set; }
        private byte[] ChecksumBytes { get; set; }
        #endregion

        #region Methods

        #region protected override void WriteBytes(BinaryWriter writer)
        /// <summary>
        /// Writes the message to the supplied BinaryWriter.
        /// </summary>
        /// <param name="writer">The BinaryWriter to write to.</param>
        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            if (String.IsNullOrEmpty(this.StreamName))
            {
                // A null or empty name is sent as length zero and reads back as an empty string,
                // not null.
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(this.StreamName));
            }
            writer.Write(this.FileNameValid ? (byte)1 : (byte)0);
            // The reader takes exactly 32 bytes here, so this array must be 32 bytes long for the
            // payload to line up.
            writer.Write(this.ChecksumBytes);
            writer.Write(this.ZippedBytes);
        }
        #endregion


        #region public override string ToString()
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileResVB20MsgV3: ID={0} Stream={1} FilenameValid={2} Checksum={3} ChecksumValid={4} DataFile={5}", this.ID, this.StreamName, this.FileNameValid, this.Checksum, this.ChecksumValid, this.DataFile == null ? 0 : this.DataFile.Length);
        }
        #endregion 
        #endregion
    }
}
