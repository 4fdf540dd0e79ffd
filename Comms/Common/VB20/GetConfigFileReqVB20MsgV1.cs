namespace Melledor.StreamingServer.Comms.Common.VB20
{
    #region Using Directives

    using System;
    using System.IO;

    #endregion


    /// <summary>
    /// Represents configuration data for server encoders.
    /// </summary>
    public class GetConfigFileReqVB20MsgV1 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg
    {
        #region Constructors
        /// <summary>
        /// The payload is one byte holding the config file type.
        /// </summary>
        internal GetConfigFileReqVB20MsgV1(BinaryReader reader) : base(reader)
        {
            // Every byte value is cast, including values that are not defined in ConfigFileType.
            this.ConfigFileType = (ConfigFileType)reader.ReadByte();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetConfigFileReqVB20MsgV1" />
        /// class based on the supplied values.
        /// </summary>
        /// <param name="configFileType">Type of the config file.</param>
        public GetConfigFileReqVB20MsgV1(ConfigFileType configFileType)
            : this(configFileType, ushort.MaxValue)
        {
        }


        #region public GetConfigFileReqVB20MsgV1( ..., ushort messageId )
        /// <summary>
        /// Initializes a new instance of the <see cref="GetConfigFileReqVB20MsgV1" />
        /// class based on the supplied values.
        /// </summary>
        /// <param name="configFileType">Type of the config file.</param>
        /// <param name="messageId">The message id.</param>
        public GetConfigFileReqVB20MsgV1(ConfigFileType configFileType, ushort messageId)
            : base(VB20Type.GetConfigFile, 1, messageId)
        {
            this.ConfigFileType = configFileType;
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
            // Only the low byte of the enum value goes on the wire, so ConfigFileType values must
            // lie in 0..255 to survive a round trip.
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
            // The type appears by its enum name, or as a number when the value is not defined.
            return String.Format("GetConfigFileReqVB20MsgV1: ID={0} ConfigFileType={1}",
                this.ID,
                this.ConfigFileType
            );
        }
        #endregion
        #endregion
    }
}
