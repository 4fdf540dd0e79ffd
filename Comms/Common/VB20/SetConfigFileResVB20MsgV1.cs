namespace Melledor.StreamingServer.Comms.Common.VB20
{
    #region Using Directives

    using System;
    using System.IO;

    #endregion


    /// <summary>
    /// Represents configuration data for server encoders.
    /// </summary>
    public class SetConfigFileResVB20MsgV1 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigFileResVB20MsgV1" /> class
        /// from the supplied reader.
        /// </summary>
        /// <param name="reader">The reader to read the message from.</param>
        internal SetConfigFileResVB20MsgV1(BinaryReader reader) : base(reader)
        {
            // Only a byte of exactly 1 reads as true. Any other value is false.
            this.MD5Check = (reader.ReadByte() == 1);
        }

        #region public SetConfigFileResVB20MsgV1( bool md5Check )
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigFileResVB20MsgV1" /> class
        /// based on supplied values.
        /// </summary>
        /// <param name="md5Check">if set to <c>true</c> [MD5 check].</param>
        public SetConfigFileResVB20MsgV1(bool md5Check)
            : this(md5Check, ushort.MaxValue)
        {
        }
        #endregion


        #region public SetConfigFileResVB20MsgV1( bool md5Check, ushort messageId )
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigFileResVB20MsgV1" /> class
        /// based on supplied values.
        /// </summary>
        /// <param name="md5Check">if set to <c>true</c> [MD5 check].</param>
        /// <param name="messageId">The message id.</param>
        public SetConfigFileResVB20MsgV1(bool md5Check, ushort messageId)
            : base(VB20Type.SetConfigFile, 1, messageId)
        {
            // Uses the same VB20Type.SetConfigFile and version 1 as SetConfigFileReqVB20MsgV1.
            // Only the implemented interfaces and the one-byte payload differ.
            this.MD5Check = md5Check;
        }
        #endregion
        #endregion

        #region Properties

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

            // Written as 1 or 0 so the reader's test for 1 round-trips the value.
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
            // The payload is the MD5Check flag alone, so the ID and the flag describe the whole
            // message.
            return String.Format("SetConfigFileResVB20MsgV1: ID={0}, MD5Check={1}", 
                this.ID, 
                this.MD5Check
            );
        }
        #endregion
        #endregion
    }
}
