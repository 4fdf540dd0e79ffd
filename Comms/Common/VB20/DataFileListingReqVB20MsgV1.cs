using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Message sent from client to server requesting a data file listing from the encoder.
    /// </summary>
    public class DataFileListingReqVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
    {
        #region Constructors

        /// <summary>
        /// Creates an instance from a series of bytes.
        /// </summary>
        /// <param name="reader">The reader to create the object from.</param>
        internal DataFileListingReqVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // The name is prefixed by a big-endian Int32 length. Zero or a negative value yields
            // an empty name, so a null name written by WriteBytes reads back as empty, not null.
            int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            // The type byte follows the name. This order must match WriteBytes exactly, because
            // nothing in the message marks where a field starts.
            DataFileType = (DataFileType) reader.ReadByte();
        }

        /// <summary>
        /// Creates an instance of the message using values contained in a server
        /// equivalent.
        /// </summary>
        public DataFileListingReqVB20MsgV2(string streamName, DataFileListingReqVB20MsgV1 msg)
            : this(streamName, msg.DataFileType, 0xFFFF)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="streamName">The name of the stream.</param>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        public DataFileListingReqVB20MsgV2(string streamName, DataFileType dataFileType)
            : this(streamName, dataFileType, 0xFFFF)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="messageId">The ID of the loop message</param>
        public DataFileListingReqVB20MsgV2(string streamName, DataFileType dataFileType, ushort messageId)
            : base(VB20Type.DataFileListing, 2, messageId)
        {
            // This is version 2 of the DataFileListing request, which adds a stream name to V1.
            // The name may be null or empty; it is then sent as a zero length.
            this.StreamName = streamName;
            DataFileType = dataFileType;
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

        #endregion Properties

        protected override void WriteBytes(BinaryWriter writer)
        {
            // The base header goes first, then the name, then the type byte, mirroring the reading
            // constructor.
            base.BaseGetAsBytes(writer);
            if (String.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                // The prefix counts characters, and ASCII encoding gives one byte per character,
                // so it equals the byte count. For example, "cam1" is sent as 00 00 00 04 followed
                // by 4 bytes.
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

            // The DataFileType values must fit in one byte, because only the low byte is sent.
            writer.Write((byte)DataFileType);
        }

        #region Methods

        /// <summary>
        /// Returns a string representation of the instance.
        /// </summary>
        /// <returns>A string representation of the instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileListingReqVB20MsgV2: ID={0} Stream={1} DataFileType={2}", ID,
                 StreamName, DataFileType);
        }

        #endregion Methods
    }

    /// <summary>
    /// Message sent from client to server requesting a data file listing from the encoder.
    /// </summary>
    public class DataFileListingReqVB20MsgV1 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg
    {
        #region Constructors

        /// <summary>
        /// Creates an instance from a series of bytes.
        /// </summary>
        /// <param name="reader">The reader to create the object from.</param>
        internal DataFileListingReqVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // V1 carries no stream name, so only the type byte follows the header.
            DataFileType = (DataFileType)reader.ReadByte();
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        public DataFileListingReqVB20MsgV1(DataFileType dataFileType)
            : this(dataFileType, 0xFFFF)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="messageId">The ID of the loop message</param>
        public DataFileListingReqVB20MsgV1(DataFileType dataFileType, ushort messageId)
            : base(VB20Type.DataFileListing, 1, messageId)
        {
            DataFileType = dataFileType;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the type of data file.
        /// </summary>
        public DataFileType DataFileType { get; private set; }

        #endregion Properties

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write((byte)DataFileType);
        }

        #region Methods

        /// <summary>
        /// Returns a string representation of the instance.
        /// </summary>
        /// <returns>A string representation of the instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileListingReqVB20MsgV1: ID={0} DataFileType={1}", ID,
                  DataFileType);
        }

        #endregion Methods
    }
}
