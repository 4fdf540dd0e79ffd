using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Message sent from client to server requesting a full data file listing from the encoder.
    /// </summary>
    public class DataFileFullListingReqVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
    {
        #region Constructors

        /// <summary>
        /// Creates an instance from a series of bytes.
        /// </summary>
        /// <param name="reader">The reader to create the object from.</param>
        internal DataFileFullListingReqVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // Stream name prefix: a big-endian 32-bit length, then that many ASCII bytes. Zero or
            // less reads nothing and gives an empty name.
            int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            DataFileType = (DataFileType) reader.ReadByte();
            // The dates are optional. Each is 14 ASCII digits in ddMMyyyyHHmmss form (two digits
            // each, except a four-digit year, with a 24-hour clock), so 28 bytes are needed for
            // the pair. If fewer remain, both are skipped.
            if (reader.BaseStream.Length - reader.BaseStream.Position >= 28)
            {
                // ParseExact throws FormatException on text that does not fit the pattern, and the
                // exception leaves the constructor.
                StartDateTime = DateTime.ParseExact(Encoding.ASCII.GetString(reader.ReadBytes(14)), "ddMMyyyyHHmmss", null);
                EndDateTime = DateTime.ParseExact(Encoding.ASCII.GetString(reader.ReadBytes(14)), "ddMMyyyyHHmmss", null);
            }
            else
            {
                // MinValue marks "no dates". WriteBytes uses the same marker to decide whether to
                // send them.
                StartDateTime = EndDateTime = DateTime.MinValue;
            }

            // One byte left after the dates, or after the type when the dates were skipped, is
            // read as the camera id. If none is left, Camera stays null. A lone camera byte is
            // under 28 bytes, so it is never taken for dates.
            if (reader.BaseStream.Position != reader.BaseStream.Length)
            {
                Camera = reader.ReadByte();
            }
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        public DataFileFullListingReqVB20MsgV2(string streamName, DataFileFullListingReqVB20MsgV1 msg)
            : this(streamName, msg.DataFileType, msg.StartDateTime, msg.EndDateTime, msg.ID, msg.Camera)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        public DataFileFullListingReqVB20MsgV2(string streamName, DataFileType dataFileType, byte? camera)
            : this(streamName, dataFileType, 0xFFFF, camera)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="startDateTime">The start date and time (meaningful only with DataFileTypes.Beginning, otherwise MinValue).</param>
        /// <param name="endDateTime">The end date and time (meaningful only with DataFileTypes.End, otherwise MinValue).</param>
        /// <param name="camera">Camera instance id (not present in older ProtocolVersion, in this case null).</param>
        public DataFileFullListingReqVB20MsgV2(string streamName, DataFileType dataFileType, DateTime startDateTime, DateTime endDateTime, byte? camera)
            : this(streamName, dataFileType, startDateTime, endDateTime, 0xFFFF, camera)
        {
        }

         /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="messageId">The ID of the loop message</param>
        /// <param name="camera">Camera instance id (not present in older ProtocolVersion, in this case null).</param>
        public DataFileFullListingReqVB20MsgV2(string streamName, DataFileType dataFileType, ushort messageId, byte? camera)
            : this(streamName, dataFileType, DateTime.MinValue, DateTime.MinValue, messageId, camera)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="startDateTime">The start date and time (meaningful only with DataFileTypes.Beginning, otherwise MinValue).</param>
        /// <param name="endDateTime">The end date and time (meaningful only with DataFileTypes.End, otherwise MinValue).</param>
        /// <param name="messageId">The ID of the loop message</param>
        /// <param name="camera">Camera instance id (not present in older ProtocolVersion, in this case null).</param>
        public DataFileFullListingReqVB20MsgV2(string streamName, DataFileType dataFileType, DateTime startDateTime, DateTime endDateTime, ushort messageId, byte? camera)
            : base(VB20Type.DataFileFullListing, 2, messageId)
        {
            // Dates are kept as given. WriteBytes omits them only when both are MinValue.
            StreamName = streamName;
            DataFileType = dataFileType;
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            Camera = camera;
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
        /// Gets the start date and time (not MinValue only if DataFileType is Beginning).
        /// </summary>
        public DateTime StartDateTime { get; private set; }

        /// <summary>
        /// Gets the end date and time (not MinValue only if DataFileType is End).
        /// </summary>
        public DateTime EndDateTime { get; private set; }

        /// <summary>
        /// Gets the camera instance id (or null if undefined - older ProtocolVersion).
        /// </summary>
        public byte? Camera { get; private set; }

        #endregion Properties

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            // Null and empty names are both sent as length 0, so the reader rebuilds them as an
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

            writer.Write((byte)DataFileType);
            // Both dates are written whenever either one is set, so the reader's 28-byte test sees
            // a full pair. For example, a set start with a MinValue end still sends 28 bytes, and
            // the end then round-trips as the MinValue timestamp.
            if (StartDateTime != DateTime.MinValue || EndDateTime != DateTime.MinValue)
            {
                writer.Write(Encoding.ASCII.GetBytes(StartDateTime.ToString("ddMMyyyyHHmmss")));
                writer.Write(Encoding.ASCII.GetBytes(EndDateTime.ToString("ddMMyyyyHHmmss")));
            }

            // A null camera adds no byte. The reader then finds no bytes left and also leaves
            // Camera null.
            if (Camera != null)
            {
                writer.Write((byte)Camera);
            }
        }

        #region Methods

        /// <summary>
        /// Returns a string representation of the instance.
        /// </summary>
        /// <returns>A string representation of the instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileFullListingReqVB20MsgV2: ID={0} Stream={1} DataFileType={2} StartDateTime={3} EndDateTime={4}",
                 ID, StreamName, DataFileType, StartDateTime, EndDateTime);
        }
        #endregion Methods
    }

    /// <summary>
    /// Message sent from client to server requesting a full data file listing from the encoder.
    /// </summary>
    public class DataFileFullListingReqVB20MsgV1 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg
    {
        #region Constructors

        /// <summary>
        /// Creates an instance from a series of bytes.
        /// </summary>
        /// <param name="reader">The reader to create the object from.</param>
        internal DataFileFullListingReqVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // V1 has no stream name; the type byte follows the header directly.
            DataFileType = (DataFileType)reader.ReadByte();
            // Same optional 28-byte date pair as V2: two 14-digit ddMMyyyyHHmmss strings, read
            // only when enough bytes remain.
            if (reader.BaseStream.Length - reader.BaseStream.Position >= 28)
            {
                StartDateTime = DateTime.ParseExact(Encoding.ASCII.GetString(reader.ReadBytes(14)), "ddMMyyyyHHmmss", null);
                EndDateTime = DateTime.ParseExact(Encoding.ASCII.GetString(reader.ReadBytes(14)), "ddMMyyyyHHmmss", null);
            }
            else
            {
                StartDateTime = EndDateTime = DateTime.MinValue;
            }

            // A remaining byte is the camera id. If the stream ends here, Camera stays null.
            if (reader.BaseStream.Position != reader.BaseStream.Length)
            {
                Camera = reader.ReadByte();
            }
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        public DataFileFullListingReqVB20MsgV1(DataFileType dataFileType)
            : this(dataFileType, 0xFFFF, null)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="messageId">The ID of the loop message</param>
        /// <param name="camera">Camera instance id (not present in older ProtocolVersion, in this case null).</param>
        public DataFileFullListingReqVB20MsgV1(DataFileType dataFileType, ushort messageId, byte? camera)
            : this(dataFileType, DateTime.MinValue, DateTime.MinValue, messageId, camera)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="startDateTime">The start date and time (meaningful only with DataFileTypes.Beginning, otherwise MinValue).</param>
        /// <param name="endDateTime">The end date and time (meaningful only with DataFileTypes.End, otherwise MinValue).</param>
        /// /// <param name="camera">Camera instance id (not present in older ProtocolVersion, in this case null).</param>
        public DataFileFullListingReqVB20MsgV1(DataFileType dataFileType, DateTime startDateTime, DateTime endDateTime, byte? camera)
            : this(dataFileType, startDateTime, endDateTime, 0xFFFF, camera)
        {
        }

        /// <summary>
        /// Creates an instance.
        /// </summary>
        /// <param name="dataFileType">The type of data file requested (beginning or the end of a certain date)</param>
        /// <param name="startDateTime">The start date and time (meaningful only with DataFileTypes.Beginning, otherwise MinValue).</param>
        /// <param name="endDateTime">The end date and time (meaningful only with DataFileTypes.End, otherwise MinValue).</param>
        /// <param name="messageId">The ID of the loop message</param>
        /// <param name="camera">Camera instance id (not present in older ProtocolVersion, in this case null).</param>
        public DataFileFullListingReqVB20MsgV1(DataFileType dataFileType, DateTime startDateTime, DateTime endDateTime, ushort messageId, byte? camera)
            : base(VB20Type.DataFileFullListing, 1, messageId)
        {
            DataFileType = dataFileType;
            StartDateTime = startDateTime;
            EndDateTime = endDateTime;
            Camera = camera;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the type of data file.
        /// </summary>
        public DataFileType DataFileType { get; private set; }

        /// <summary>
        /// Gets the start date and time (not MinValue only if DataFileType is Beginning).
        /// </summary>
        public DateTime StartDateTime { get; private set; }

        /// <summary>
        /// Gets the end date and time (not MinValue only if DataFileType is End).
        /// </summary>
        public DateTime EndDateTime { get; private set; }

        /// <summary>
        /// Gets the camera instance id (or null if undefined - older protocol versions).
        /// </summary>
        public byte? Camera { get; private set; }

        #endregion Properties

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write((byte)DataFileType);
            // The dates go out as a pair if either is set, and both are dropped only when both are
            // MinValue. This keeps the reader's 28-byte check aligned.
            if (StartDateTime != DateTime.MinValue || EndDateTime != DateTime.MinValue)
            {
                writer.Write(Encoding.ASCII.GetBytes(StartDateTime.ToString("ddMMyyyyHHmmss")));
                writer.Write(Encoding.ASCII.GetBytes(EndDateTime.ToString("ddMMyyyyHHmmss")));
            }

            // Omitted when null, matching the reader, which leaves Camera null at the end of the
            // stream.
            if (Camera != null)
            {
                writer.Write((byte)Camera);
            }
        }

        #region Methods

        /// <summary>
        /// Returns a string representation of the instance.
        /// </summary>
        /// <returns>A string representation of the instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileFullListingReqVB20MsgV1: ID={0} DataFileType={1} StartDateTime={2} EndDateTime={3}",
                 ID, DataFileType, StartDateTime, EndDateTime);
        }

        #endregion Methods
    }
}
