/*
 * Version 2 of the data file count request, which puts a stream name ahead of the data file type.
 * The body is a big-endian 32-bit name length, that many ASCII name bytes, then one type byte. The
 * reader constructor and WriteBytes must keep this order in step.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.Text;
    using System.IO;
    using System.Net;

    public class DataFileCountReqVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
    {
        internal DataFileCountReqVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // The length arrives in network byte order. Zero or a negative value gives an empty
            // name and reads no name bytes.
            int nameLen = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            StreamName = nameLen > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(nameLen)) : string.Empty;
            DataFileType = (DataFileType)reader.ReadByte();
        }

        public DataFileCountReqVB20MsgV2(string streamName, DataFileType dataFileType)
            : this(streamName, dataFileType, 0xFFFF)
        {
        }

        public DataFileCountReqVB20MsgV2(string streamName, DataFileType dataFileType, ushort messageId)
            : base(VB20Type.DataFileCount, 2, messageId)
        {
            StreamName = streamName;
            DataFileType = dataFileType;
        }

        public string StreamName { get; private set; }
        public DataFileType DataFileType { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);

            // A null or empty name is written as length 0, so a null name reads back as an empty
            // string. ASCII uses one byte per character, so for "Cam1" the length 4 goes out as 00
            // 00 00 04, followed by four name bytes.
            if (string.IsNullOrEmpty(StreamName))
                writer.Write(IPAddress.HostToNetworkOrder(0));
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

            writer.Write((byte)DataFileType);
        }

        public override string ToString()
        {
            return string.Format("DataFileCountReqVB20MsgV2: ID={0} Stream={1} DataFileType={2}", ID, StreamName, DataFileType);
        }
    }
}
