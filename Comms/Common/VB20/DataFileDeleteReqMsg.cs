using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Message sent from client to server requesting the deletion of a data file on the encoder.
    /// </summary>
    public class DataFileDeleteReqVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
    {
        #region Constructors

        /// <summary>
        /// Creates an instance from a series of bytes.
        /// </summary>
        /// <param name="reader">The reader to create the object from.</param>
        internal DataFileDeleteReqVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // Stream name prefix: a big-endian 32-bit length, then that many ASCII bytes. A length
            // of zero or less means no name and no bytes are read.
            int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            DataFileType = (DataFileType) reader.ReadByte();
            // The file name has no length prefix or terminator and takes every byte left in the
            // stream. It must stay the last field, and the reader's stream must end exactly where
            // this message ends.
            DataFileName = Encoding.ASCII.GetString(reader.ReadBytes((int) (reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="streamName">The name of the stream.</param>
        /// <param name="dataFileType">The type of data file requested</param>
        /// <param name="dataFilename">The name of the data file to delete</param>
        public DataFileDeleteReqVB20MsgV2(string streamName, DataFileType dataFileType, string dataFilename)
            : this(streamName, dataFileType, dataFilename, 0xFFFF)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested</param>
        /// <param name="dataFilename">The name of the data file to delete</param>
        /// <param name="messageId">The ID of the loop message</param>
        public DataFileDeleteReqVB20MsgV2(string streamName, DataFileType dataFileType, string dataFilename, ushort messageId)
            : base(VB20Type.DataFileDelete, 2, messageId)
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

            // Null and empty names are both written as length 0, so the reader rebuilds them as an
            // empty string.
            if (String.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

            // Field order must match the reading constructor: name length, name bytes, type byte,
            // then the file name.
            writer.Write((byte)DataFileType);
            // No length goes before the file name. The receiver finds its end only from the end of
            // the stream, so nothing may be written after it.
            writer.Write(Encoding.ASCII.GetBytes(DataFileName));
        }

        #region Methods

        /// <summary>
        /// Returns a string representation of the instance.
        /// </summary>
        /// <returns>A string representation of the instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileDeleteReqVB20MsgV2: ID={0} Stream={1} DataFileType={2}  DataFileName={3}",
             ID, StreamName, DataFileType, DataFileName);
        }

        #endregion Methods
    }

    /// <summary>
    /// Message sent from client to server requesting the deletion of a data file on the encoder.
    /// </summary>
    public class DataFileDeleteReqVB20MsgV1 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg
    {
        #region Constructors

        /// <summary>
        /// Creates an instance from a series of bytes.
        /// </summary>
        /// <param name="reader">The reader to create the object from.</param>
        internal DataFileDeleteReqVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // V1 has no stream name, so the type byte follows the header directly.
            DataFileType = (DataFileType)reader.ReadByte();
            // As in V2, the file name is whatever remains in the stream. An empty remainder gives
            // an empty name.
            DataFileName = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested</param>
        /// <param name="dataFilename">The name of the data file to delete</param>
        public DataFileDeleteReqVB20MsgV1(DataFileType dataFileType, string dataFilename)
            : this(dataFileType, dataFilename, 0xFFFF)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested</param>
        /// <param name="dataFilename">The name of the data file to delete</param>
        /// <param name="messageId">The ID of the loop message</param>
        public DataFileDeleteReqVB20MsgV1(DataFileType dataFileType, string dataFilename, ushort messageId)
            : base(VB20Type.DataFileDelete, 1, messageId)
        {
            DataFileType = dataFileType;
            DataFileName = dataFilename;
        }

        #endregion Constructors

        #region Properties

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
            writer.Write((byte)DataFileType);
            // Must stay the last write, because the reader takes the rest of the stream as the
            // name.
            writer.Write(Encoding.ASCII.GetBytes(DataFileName));
        }

        #region Methods

        /// <summary>
        /// Returns a string representation of the instance.
        /// </summary>
        /// <returns>A string representation of the instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileDeleteReqVB20MsgV1: ID={0} DataFileType={1}  DataFileName={2}",
              ID, DataFileType, DataFileName);
        }

        #endregion Methods
    }
}
