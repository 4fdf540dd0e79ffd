/*
 * Version 2 of the data file count response. It puts a length-prefixed ASCII stream name before
 * the type byte and the big-endian count. Besides the usual constructors, one builds it from a
 * version 1 response plus a stream name, which converts that response to version 2 form while
 * keeping its type, count and ID.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.Linq;
    using System.Text;
    using System.IO;
    using System.Net;

    public class DataFileCountResVB20MsgV2 : VB20Msg, IServerToClientMsg, ICommsMsg, IEncoderToServerMsg, ISupportStreamName
    {
        internal DataFileCountResVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // Fields are read in the same order WriteBytes writes them: name length, name, type
            // byte, count.
            int nameLen = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            StreamName = nameLen > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(nameLen)) : string.Empty;
            DataFileType = (DataFileType)reader.ReadByte();
            Count = IPAddress.NetworkToHostOrder(reader.ReadInt32());
        }

        /// <summary>
        /// Copies the type, count and ID from the version 1 message. msg must not be null, since
        /// its members are read directly.
        /// </summary>
        public DataFileCountResVB20MsgV2(string streamName, DataFileCountResVB20MsgV1 msg)
            : this(streamName, msg.DataFileType, msg.Count, msg.ID)
        {
        }

        public DataFileCountResVB20MsgV2(string streamName, DataFileType dataFileType, int count)
            : this(streamName, dataFileType, count, 0xFFFF)
        {
        }

        public DataFileCountResVB20MsgV2(string streamName, DataFileType dataFileType, int count, ushort messageId)
            : base(VB20Type.DataFileCount, 2, messageId)
        {
            StreamName = streamName;
            DataFileType = dataFileType;
            Count = count;
        }

        public string StreamName { get; private set; }
        public DataFileType DataFileType { get; private set; }

        public int Count { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);

            // Null and empty names are both written as length 0 and read back as an empty string.
            if (string.IsNullOrEmpty(StreamName))
                writer.Write(IPAddress.HostToNetworkOrder(0));
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

            writer.Write((byte)DataFileType);
            // The count goes last in network order, matching the read in the reader constructor.
            writer.Write(IPAddress.HostToNetworkOrder(Count));
        }

        public override string ToString()
        {
            return string.Format("DataFileCountResVB20MsgV2: ID={0} Stream={1} DataFileType={2} Count={3}", ID, StreamName, DataFileType, Count);
        }
    }
}
