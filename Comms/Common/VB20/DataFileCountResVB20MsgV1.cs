/*
 * Answers a data file count request in version 1 form, echoing the DataFileType and carrying the
 * number of files. After the base fields the body is one type byte and then the count as a
 * big-endian 32-bit integer, read and written in that order.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.IO;
    using System.Net;

    public class DataFileCountResVB20MsgV1 : VB20Msg, IServerToClientMsg, ICommsMsg, IEncoderToServerMsg
    {
        #region Private Constructor

        internal DataFileCountResVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            DataFileType = (DataFileType)reader.ReadByte();
            // On a little-endian host NetworkToHostOrder reverses the big-endian bytes, so 00 00
            // 01 2C gives a count of 300.
            Count = IPAddress.NetworkToHostOrder(reader.ReadInt32());
        }

        #endregion Private Constructor
        #region Public Constructor
        public DataFileCountResVB20MsgV1(DataFileType dataFileType, int count)
            : this(dataFileType, count, 0xFFFF)
        {
        }
        public DataFileCountResVB20MsgV1(DataFileType dataFileType, int count, ushort messageId)
            : base(VB20Type.DataFileCount, 1, messageId)
        {
            DataFileType = dataFileType;
            Count = count;
        }
        #endregion Public Constructor

        #region Public Methods and Properties
        public DataFileType DataFileType { get; private set; }
        public int Count { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write((byte)DataFileType);
            writer.Write(IPAddress.HostToNetworkOrder(Count));
        }

        public override string ToString()
        {
            return string.Format("DataFileCountResVB20MsgV1: ID={0} DataFileType={1} Count={2}", ID, DataFileType, Count);
        }
        #endregion Public Methods and Properties
    }
}
