/*
 * Requests one data file by type and name, in version 1 form. After the base fields the body is
 * one type byte and then the file name as ASCII. There is no length prefix, so the name runs to
 * the end of the data.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.Text;
    using System.IO;

    public class DataFileReqVB20MsgV1 : VB20Msg, IServerToEncoderMsg, ICommsMsg, IClientToServerMsg
    {
        #region Private Constructor

        internal DataFileReqVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            DataFileType = (DataFileType)reader.ReadByte();
            // With no length field, the name is every byte left in the underlying stream. That
            // stream must therefore end exactly where this message ends, or any extra bytes become
            // part of the name.
            DataFileName = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        #endregion Private Constructor
        #region Public Constructor
        public DataFileReqVB20MsgV1(DataFileType dataFileType, string dataFilename)
            : this(dataFileType, dataFilename, 0xFFFF)
        {
        }
        public DataFileReqVB20MsgV1(DataFileType dataFileType, string dataFilename, ushort messageId)
            : base(VB20Type.DataFile, 1, messageId)
        {
            DataFileType = dataFileType;
            DataFileName = dataFilename;
        }
        #endregion Public Constructor

        #region Public Methods and Properties
        public DataFileType DataFileType { get; private set; }
        public string DataFileName { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write((byte)DataFileType);
            // No terminator or length is written, matching the read side. DataFileName must be
            // non-null here, because Encoding.GetBytes rejects a null string.
            writer.Write(Encoding.ASCII.GetBytes(DataFileName));
        }

        public override string ToString()
        {
            return string.Format("DataFileReqVB20MsgV1: ID={0} DataFileType={1} DataFileName={2}", ID, DataFileType, DataFileName);
        }
        #endregion Public Methods and Properties
    }
}
