namespace Melledor.StreamingServer.Comms.Common.VB20
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Text;

    #endregion


    /// <summary>
    /// Represents configuration data for server encoders.
    /// </summary>
    public class GetConfigFileResVB20MsgV1 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GetConfigFileResVB20MsgV1" />
        /// class from the supplied reader.
        /// </summary>
        /// <param name="reader">The reader to read the message from.</param>
        internal GetConfigFileResVB20MsgV1(BinaryReader reader) : base(reader)
        {
            // Layout after the header: one type byte, 32 ASCII checksum bytes, then the config
            // bytes filling the rest of the stream with no length prefix. The config bytes must
            // therefore stay last.
            this.ConfigFileType = (ConfigFileType)reader.ReadByte();
            // This is a fixed 32-byte field. The sender's checksum text must be exactly 32 ASCII
            // characters, or the config bytes read below start at the wrong offset.
            this.ChecksumBytes = reader.ReadBytes(32);
            // The received text is lowercased before the comparison. A match therefore needs
            // CalculateMD5Hash to return lowercase text.
            this.Checksum = Encoding.ASCII.GetString(this.ChecksumBytes).ToLower();
            // Requires a stream that supports Length and Position. Whatever remains in the stream,
            // possibly nothing, becomes the config bytes.
            this.ConfigBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            // A mismatch does not throw. It only sets ChecksumValid to false, and the received
            // bytes are kept.
            this.ChecksumValid = GetConfigFileResVB20MsgV1.CalculateMD5Hash(this.ConfigBytes) == this.Checksum;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetConfigFileResVB20MsgV1" />
        /// class based on the supplied values.
        /// </summary>
        /// <param name="configFileType">Type of the config file.</param>
        /// <param name="configBytes">The config bytes.</param>
        public GetConfigFileResVB20MsgV1(ConfigFileType configFileType, byte[] configBytes)
            : this(configFileType, configBytes, ushort.MaxValue)
        {
        }


        #region public GetConfigFileResVB20MsgV1( ..., ushort messageId )
        /// <summary>
        /// Initializes a new instance of the <see cref="GetConfigFileResVB20MsgV1" />
        /// class based on the supplied values.
        /// </summary>
        /// <param name="configFileType">Type of the config file.</param>
        /// <param name="configBytes">The config bytes.</param>
        /// <param name="messageId">The message id.</param>
        public GetConfigFileResVB20MsgV1(ConfigFileType configFileType, byte[] configBytes, ushort messageId)
            : base(VB20Type.GetConfigFile, 1, messageId)
        {
            this.ConfigFileType = configFileType;
            this.ConfigBytes = configBytes;
            // The checksum is computed from the supplied bytes, and ChecksumValid is set to true
            // without any comparison.
            this.Checksum = GetConfigFileResVB20MsgV1.CalculateMD5Hash(configBytes);
            this.ChecksumBytes = Encoding.ASCII.GetBytes(this.Checksum);
            this.ChecksumValid = true;
        }
        #endregion
        #endregion


        #region Properties

        #region public ConfigFileType ConfigFileType { get; private set; }
        /// <summary>
        /// Gets the type of the config file.
        /// </summary>
        /// <value>The type of the config file.</value>
        public ConfigFileType ConfigFileType
        {
            get;
            private set;
        }
        #endregion


        #region public byte[] ConfigBytes { get; private set; }
        /// <summary>
        /// Gets the config bytes.
        /// </summary>
        /// <value>The config bytes.</value>
        public byte[] ConfigBytes
        {
            get;
            private set;
        }
        #endregion


        #region public bool ChecksumValid { get; private set; }
        /// <summary>
        /// Gets whether the checksum bytes are valid.
        /// </summary>
        public bool ChecksumValid
        {
            get;
            private set;
        }
        #endregion


        #region public string Checksum { get; private set; }
        /// <summary>
        /// Gets the checksum.
        /// </summary>
        /// <value>The checksum.</value>
        public string Checksum
        {
            get;
            private set;
        }
        #endregion


        #region private byte[] ChecksumBytes { get; set; }
        /// <summary>
        /// Gets or sets the checksum bytes.
        /// </summary>
        /// <value>The checksum bytes.</value>
        private byte[] ChecksumBytes
        {
            get;
            set;
        }
        #endregion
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

            writer.Write((byte)this.ConfigFileType);
            // Written raw with no prefix; the reader takes exactly 32 bytes here.
            writer.Write(this.ChecksumBytes);
            // Written without a length prefix, because the receiver reads the config bytes to the
            // end of the stream.
            writer.Write(this.ConfigBytes);
        }
        #endregion


        #region public override string ToString()
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return String.Format(
                "GetConfigFileResVB20MsgV1: ID={0} ConfigFileType={1} Checksum={2} ChecksumValid={3} ConfigBytes={4}",
                this.ID,
                this.ConfigFileType,
                this.Checksum,
                this.ChecksumValid,
                this.ConfigBytes != null ? this.ConfigBytes.Length : 0
            );
        }
        #endregion
        #endregion
    }
}
