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
    public class GetConfigFileReqVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
    {
        #region Constructors
        /// <summary>
        /// Layout after the header: a big-endian int32 name length, the ASCII name, then the config
        /// file type byte. WriteBytes writes the fields in the same order.
        /// </summary>
        internal GetConfigFileReqVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            // A zero or negative length gives an empty name without calling ReadBytes. If the
            // stream is short, ReadBytes returns fewer bytes and the type read below throws
            // EndOfStreamException.
            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            // Byte values that are not defined in ConfigFileType are still cast.
            this.ConfigFileType = (ConfigFileType)reader.ReadByte();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetConfigFileReqVB20MsgV2" />
        /// class based on the supplied values.
        /// </summary>
        /// <param name="configFileType">Type of the config file.</param>
        public GetConfigFileReqVB20MsgV2(string streamName, ConfigFileType configFileType)
            : this(streamName, configFileType, ushort.MaxValue)
        {
        }


        #region public GetConfigFileReqVB20MsgV2( ..., ushort messageId )
        /// <summary>
        /// Initializes a new instance of the <see cref="GetConfigFileReqVB20MsgV2" />
        /// class based on the supplied values.
        /// </summary>
        /// <param name="configFileType">Type of the config file.</param>
        /// <param name="messageId">The message id.</param>
        public GetConfigFileReqVB20MsgV2(string streamName, ConfigFileType configFileType, ushort messageId)
            : base(VB20Type.GetConfigFile, 2, messageId)
        {
            this.StreamName = streamName;
            this.ConfigFileType = configFileType;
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
            // A null name and an empty name both go out as length 0 and read back as an empty
            // string.
            if (String.IsNullOrEmpty(this.StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                // ASCII writes one byte per character, and characters outside ASCII become '?'.
                // The prefix therefore equals the number of bytes written.
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(this.StreamName));
            }
            // Only the low byte is written, so ConfigFileType values must lie in 0..255.
            writer.Write((byte)this.ConfigFileType);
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
                "GetConfigFileReqVB20MsgV2: ID={0} Stream={1} ConfigFileType={2}",
                this.ID,
                this.StreamName,
                this.ConfigFileType
            );
        }
        #endregion   
        #endregion
    }
}
