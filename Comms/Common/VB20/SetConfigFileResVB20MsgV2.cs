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
    public class SetConfigFileResVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg, ISupportStreamName
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigFileResVB20MsgV2" /> class
        /// from the supplied reader.
        /// </summary>
        /// <param name="reader">The reader to read the message from.</param>
        internal SetConfigFileResVB20MsgV2(BinaryReader reader) : base(reader)
        {
            // Payload is a 4-byte network-order length, the ASCII stream name, then one MD5Check
            // byte.
            var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A zero or negative length gives an empty name and reads no name bytes.
            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            // Only a byte of exactly 1 reads as true. Any other value is false.
            this.MD5Check = (reader.ReadByte() == 1);
        }

        #region public SetConfigFileResVB20MsgV2( string streamName, bool md5Check )
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigFileResVB20MsgV2" /> class
        /// based on supplied values.
        /// </summary>
        /// <param name="md5Check">if set to <c>true</c> [MD5 check].</param>
        public SetConfigFileResVB20MsgV2(string streamName, bool md5Check)
            : this(streamName, md5Check, ushort.MaxValue)
        {
        }
        #endregion


        #region public SetConfigFileResVB20MsgV2( string streamName, bool md5Check, ushort messageId )
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigFileResVB20MsgV2" /> class
        /// based on supplied values.
        /// </summary>
        /// <param name="md5Check">if set to <c>true</c> [MD5 check].</param>
        /// <param name="messageId">The message id.</param>
        public SetConfigFileResVB20MsgV2(string streamName, bool md5Check, ushort messageId)
            : base(VB20Type.SetConfigFile, 2, messageId)
        {
            // Uses the same VB20Type.SetConfigFile and version 2 as SetConfigFileReqVB20MsgV2.
            // Only the implemented interfaces and the payload differ.
            this.StreamName = streamName;
            this.MD5Check = md5Check;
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


        #region public bool MD5Check { get; private set; }
        /// <summary>
        /// Gets a value indicating whether set config file MD5 checks out.
        /// </summary>
        /// <value>
        /// <c>true</c> if config successfully set; otherwise, <c>false</c>.
        /// </value>
        public bool MD5Check
        {
            get;
            private set;
        }
        #endregion
        #endregion


        #region Methods

        #region protected override void WriteBytes(BinaryWriter writer)
        /// <summary>
        /// Writes to binary.
        /// </summary>
        /// <param name="writer">The writer.</param>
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
                // HostToNetworkOrder here matches NetworkToHostOrder in the reader constructor.
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(this.StreamName));
            }
            // The flag must come after the name, because the reader takes it only once the name
            // has been read.
            writer.Write(this.MD5Check ? (byte)1 : (byte)0);
        }
        #endregion


        #region public override string ToString()
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return String.Format("SetConfigFileResVB20MsgV2: ID={0}, Stream={1}, MD5Check={2}",
                this.ID,
                this.StreamName,
                this.MD5Check
            );
        }
        #endregion
        #endregion
    }
}
