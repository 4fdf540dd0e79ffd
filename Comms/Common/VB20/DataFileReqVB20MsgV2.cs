namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.Linq;
    using System.Text;
    using System.IO;
    using System.Net;

    /// <summary>
    /// Message sent from client to server requesting a data file from the encoder.
    /// </summary>
    public class DataFileReqVB20MsgV2 : VB20Msg, IServerToEncoderMsg, ICommsMsg, IClientToServerMsg, ISupportStreamName
    {
        #region Constructors

        /// <summary>
        /// Creates an instance from a series of bytes.
        /// </summary>
        /// <param name="reader">The reader to create the object from.</param>
        internal DataFileReqVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // The stream name is preceded by a four-byte big-endian length. A length of zero or
            // less gives an empty name, so a null name and an empty name both read back as empty.
            int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            DataFileType = (DataFileType) reader.ReadByte();
            // As in V1, the file name runs to the end of the stream, so it must stay the last
            // field. Any bytes after the message would become part of the name.
            DataFileName = Encoding.ASCII.GetString(reader.ReadBytes((int) (reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        /// <summary>
        /// Creates an instance of the message using values contained in a server
        /// equivalent.
        /// </summary>
        /// <param name="msg">The server specific version of this message.</param>
        public DataFileReqVB20MsgV2(string streamName, DataFileReqVB20MsgV1 msg)
            : this(streamName, msg.DataFileType, msg.DataFileName, msg.ID)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="streamName">The name of the stream.</param>
        /// <param name="dataFileType">The type of data file requested</param>
        /// <param name="dataFilename">The name of the data file to receive</param>
        public DataFileReqVB20MsgV2(string streamName, DataFileType dataFileType, string dataFilename)
            : this(streamName, dataFileType, dataFilename, 0xFFFF)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested</param>
        /// <param name="dataFilename">The name of the data file to receive</param>
        /// <param name="messageId">The ID of the loop message</param>
        public DataFileReqVB20MsgV2(string streamName, DataFileType dataFileType, string dataFilename, ushort messageId)
            : base(VB20Type.DataFile, 2, messageId)
        {
            this.StreamName = streamName;
            DataFileType = dataFileType;
            DataFileName = dataFilename;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the name of the stream.
        /// </summary>
        public string StreamName { get; private set; }

        /// <summary>
        /// Gets the type of data file.
        /// </summary>
        public DataFileType DataFileType { get; private set; }

        /// <summary>
        /// Gets the name of the data file.
        /// </summary>
        public string DataFileName { get; private set; }

        #endregion Properties

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            // Null and empty names both go out as a zero length. This matches the reader's
            // handling of a non-positive length.
            if (String.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                // For an ASCII name such as "abc" the length is 3 and the bytes written are 00 00
                // 00 03 61 62 63.
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

            // The type byte follows the stream name. Field order here must mirror the reading
            // constructor exactly.
            writer.Write((byte)DataFileType);
            writer.Write(Encoding.ASCII.GetBytes(DataFileName));
        }

        #region Methods

        /// <summary>
        /// Returns a string representation of the instance.
        /// </summary>
        /// <returns>A string representation of the instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileReqVB20MsgV2: ID={0} Stream={1} DataFileType={2} DataFileName={3}", ID,
                StreamName, DataFileType, DataFileName);
        }

        #endregion Methods
    }
}
