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
    public class RestoreDefaultConfigVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreDefaultConfigVB20MsgV2" />
        /// class from the supplied reader.
        /// </summary>
        public RestoreDefaultConfigVB20MsgV2(BinaryReader reader) : base(reader)
        {
            // Payload after the header is a 4-byte length in network byte order, followed by that
            // many ASCII bytes of stream name.
            var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            // A zero or negative length gives an empty name and reads no further bytes.
            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreDefaultConfigVB20MsgV2" />
        /// class based on the supplied values.
        /// </summary>
        public RestoreDefaultConfigVB20MsgV2(string streamName)
            : this(streamName,  ushort.MaxValue)
        {
        }

        #region public RestoreDefaultConfigVB20MsgV2( string streamName, ushort messageId )
        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreDefaultConfigVB20MsgV2" />
        /// class based on the supplied values.
        /// </summary>
        public RestoreDefaultConfigVB20MsgV2(string streamName, ushort messageId)
            : base(VB20Type.RestoreDefaultConfig, 2, messageId)
        {
            // Null is stored as given. WriteBytes sends it as length 0, so it reads back as an
            // empty string.
            this.StreamName = streamName;
        }
        #endregion
        #endregion

        #region Properties
        public string StreamName { get; private set; }
        #endregion

        #region Methods
        #region protected override void WriteBytes(BinaryWriter writer)
        /// <summary>
        /// Writes the message to the supplied BinaryWriter.
        /// </summary>
        /// <param name="writer">The BinaryWriter to write to.</param>
        protected override void WriteBytes(BinaryWriter writer)
        {
            // The header goes first because the reader's base constructor consumes it before the
            // length prefix is read.
            this.BaseGetAsBytes(writer);
            // Null and empty names are both sent as a single zero length with no name bytes.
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
        }
        #endregion


        #region public override string ToString()
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return String.Format("RestoreDefaultConfigVB20MsgV2: ID={0} Stream={1}", this.ID, this.StreamName);
        }
        #endregion
        #endregion
    }
}
