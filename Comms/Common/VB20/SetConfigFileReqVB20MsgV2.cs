namespace Melledor.StreamingServer.Comms.Common.VB20
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    #endregion


    /// <summary>
    /// Represents configuration data for server encoders.
    /// </summary>
    /// <remarks>Version 2 adds support for stream name</remarks>
    public class SetConfigFileReqVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigFileReqVB20MsgV2" />
        /// class from the supplied reader.
        /// </summary>
        /// <param name="reader">The reader to read the message from.</param>
        internal SetConfigFileReqVB20MsgV2(BinaryReader reader) : base(reader)
        {

            // Version 2 puts a 4-byte network-order length and ASCII stream name before the V1
            // fields. Everything after the name matches SetConfigFileReqVB20MsgV1.
            var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            // A zero or negative length gives an empty name and reads no name bytes.
            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            // The type byte is cast as-is, with no range check.
            this.ConfigFileType = (ConfigFileType)reader.ReadByte();
            // Fixed at 32 bytes, the length of an MD5 digest as hex text. ReadBytes returns fewer
            // bytes if the stream ends first.
            this.ChecksumBytes = reader.ReadBytes(32);
            // The comparison below is ordinal, so the received text is lowercased first. It
            // matches only when CalculateMD5Hash also returns lowercase.
            this.Checksum = Encoding.ASCII.GetString(this.ChecksumBytes).ToLower();
            // Takes everything left in the stream, so the config must stay the last field and the
            // stream must hold only this message.
            this.ConfigBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            // A mismatch does not throw. The message is still built, so callers must check
            // ChecksumValid.
            this.ChecksumValid = SetConfigFileReqVB20MsgV2.CalculateMD5Hash(this.ConfigBytes) == this.Checksum;
        }

        #region public SetConfigFileReqVB20MsgV2( string streamName, ConfigFileType configFileType, byte[] configBytes )
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigFileReqVB20MsgV2" />
        /// class based on the supplied values.
        /// </summary>
        /// <param name="configFileType">Type of the config file.</param>
        /// <param name="configBytes">The config bytes.</param>
        public SetConfigFileReqVB20MsgV2(string streamName, ConfigFileType configFileType, byte[] configBytes)
            : this(streamName, configFileType, configBytes, ushort.MaxValue)
        {
        }
        #endregion


        #region public SetConfigFileReqVB20MsgV2( string streamName, ConfigFileType configFileType, byte[] configBytes, ushort messageId )
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigFileReqVB20MsgV2" />
        /// class based on the supplied values.
        /// </summary>
        /// <param name="configFileType">Type of the config file.</param>
        /// <param name="configBytes">The config bytes.</param>
        /// <param name="messageId">The message id.</param>
        public SetConfigFileReqVB20MsgV2(string streamName, ConfigFileType configFileType, byte[] configBytes, ushort messageId)
            : base(VB20Type.SetConfigFile, 2, messageId)
        {
            this.StreamName = streamName;
            this.ConfigFileType = configFileType;
            this.ConfigBytes = configBytes;
            // Hashed from the same bytes being sent, so ChecksumValid is always true for a message
            // built locally.
            this.Checksum = SetConfigFileReqVB20MsgV2.CalculateMD5Hash(configBytes);
            // Sent as-is, and the reader takes exactly 32 bytes, so the hash string must encode to
            // 32 ASCII bytes.
            this.ChecksumBytes = Encoding.ASCII.GetBytes(this.Checksum);
            this.ChecksumValid = true;
        }
        #endregion
        #endregion

        #region Properties

        #region public string StreamName { get; private set; }
        /// <summary>
        /// Gets the name of the stream.
        /// </summary>
        /// <value>The name of the stream.</value>
        public string StreamName
        {
            get;
            private set;
        }
        #endregion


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

            // Null and empty names are both sent as length 0, so null reads back as an empty
            // string.
            if (String.IsNullOrEmpty(this.StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(this.StreamName));
            }
            writer.Write((byte)this.ConfigFileType);
            // Neither the checksum nor the config has a length prefix. The reader relies on the
            // fixed 32-byte checksum and on the config running to the end of the stream.
            writer.Write(this.ChecksumBytes);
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
            // ConfigBytes is shown by length only, with null shown as 0.
            return String.Format(
                "SetConfigFileReqVB20MsgV2: ID={0}  Stream={1} ConfigFileType={2} Checksum={3} ChecksumValid={4} ConfigBytes={5}",
                this.ID,
                this.StreamName,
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
