/*
 * Carries a request for the number of data files of one DataFileType, as version 1 of the
 * DataFileCount message type. The reader constructor parses it and WriteBytes writes the same
 * layout back: the base fields, then a single type byte.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.IO;

    public class DataFileCountReqVB20MsgV1 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg
    {
        #region Private Constructor

        internal DataFileCountReqVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // The base constructor has already consumed its own fields, so this one byte is the
            // whole body. The enum cast keeps any byte value, even one that matches no named
            // DataFileType member.
            DataFileType = (DataFileType)reader.ReadByte();
        }

        #endregion Private Constructor
        #region Public Constructor
        /// <summary>
        /// Without an explicit ID the message uses 0xFFFF.
        /// </summary>
        public DataFileCountReqVB20MsgV1(DataFileType dataFileType)
            : this(dataFileType, 0xFFFF)
        {
        }
        public DataFileCountReqVB20MsgV1(DataFileType dataFileType, ushort messageId)
            : base(VB20Type.DataFileCount, 1, messageId)
        {
            DataFileType = dataFileType;
        }
        #endregion Public Constructor

        #region Public Methods and Properties
        public DataFileType DataFileType { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write((byte)DataFileType);
        }

        public override string ToString()
        {
            return string.Format("DataFileCountReqVB20MsgV1: ID={0} DataFileType={1}", ID, DataFileType);
        }
        #endregion Public Methods and Properties
    }
}
