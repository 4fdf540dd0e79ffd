namespace Melledor.StreamingServer.Comms.Common.VB20
{
    #region Using Directives

    using System;
    using System.IO;

    #endregion


    /// <summary>
    /// Represents configuration data for server encoders.
    /// </summary>
    public class SetConfigAsDefaultVB20MsgV1 : VB20Msg, IServerToEncoderMsg, ICommsMsg, IClientToServerMsg
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigAsDefaultVB20MsgV1" />
        /// class from the supplied reader.
        /// </summary>
        internal SetConfigAsDefaultVB20MsgV1(BinaryReader reader) : base(reader)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigAsDefaultVB20MsgV1" />
        /// class based on the supplied values.
        /// </summary>
        public SetConfigAsDefaultVB20MsgV1()
            : this(ushort.MaxValue)
        {
        }

        #region public SetConfigAsDefaultVB20MsgV1( ushort id )
        /// <summary>
        /// Initializes a new instance of the <see cref="SetConfigAsDefaultVB20MsgV1" />
        /// class based on the supplied values.
        /// </summary>
        public SetConfigAsDefaultVB20MsgV1(ushort id)
            : base(VB20Type.SetConfigAsDefault, 1, id)
        {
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
            // This message carries nothing beyond the header written here, which is why the reader
            // constructor reads nothing after the base constructor. SetConfigAsDefaultVB20MsgV2
            // adds a stream name under version 2 and leaves this layout unchanged. A field added
            // here without a matching read would leave bytes unread on the other side.
            this.BaseGetAsBytes(writer);
        }
        #endregion


        #region public override string ToString()
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return String.Format("SetConfigAsDefaultVB20MsgV1: ID={0}", this.ID);
        }
        #endregion
        #endregion
    }
}
