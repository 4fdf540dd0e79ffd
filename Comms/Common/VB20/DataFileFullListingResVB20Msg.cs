namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Version 3 of the listing reply. The body is a type byte followed by the listing as plain
	/// ASCII lines up to the end of the stream, with no checksum or compression.
	/// </summary>
	public class DataFileFullListingResVB20MsgV3 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
	{
		/// <summary>
		/// Constructs a <see cref="DataFileFullListingResVB20MsgV3"/> message from the specified <see cref="BinaryReader"/>.
		/// </summary>
		internal DataFileFullListingResVB20MsgV3(System.IO.BinaryReader reader) : base(reader)
		{
			DataFileType = (DataFileType)reader.ReadByte();
			// The listing takes every remaining byte, so no field may follow it on the wire.
			ListingBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));

			// Splitting on both CR and LF and dropping empty entries accepts CRLF or LF line ends.
			// Blank entries do not survive a round trip: "a", "", "b" arrives as "a", "b".
			FileListing = System.Text.Encoding.ASCII.GetString(ListingBytes)
				.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Constructs a <see cref="DataFileFullListingResVB20MsgV3"/> message with the specified data file type and file listing and with an auto generated message ID.
		/// </summary>
		/// <param name="dataFileType">The data file type</param>
		/// <param name="fileListing">The file listing</param>
		public DataFileFullListingResVB20MsgV3(DataFileType dataFileType, string[] fileListing) : this(dataFileType, fileListing, ushort.MaxValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="DataFileFullListingResVB20MsgV3"/> message with the specified data file type and file listing and with the specified message ID.
		/// </summary>
		/// <param name="dataFileType">The data file type</param>
		/// <param name="fileListing">The file listing</param>
		/// <param name="messageId">The message ID</param>
		public DataFileFullListingResVB20MsgV3(DataFileType dataFileType, string[] fileListing, ushort messageId) : base(VB20Type.DataFileFullListing, 3, messageId)
		{
			DataFileType = dataFileType;
			FileListing = fileListing;

			var stringBuilder = new System.Text.StringBuilder();
			// A null listing throws here, because foreach dereferences it.
			foreach(string s in fileListing)
			{
				stringBuilder.Append(s);
				// Environment.NewLine makes the line end depend on the sending platform. The
				// reader accepts either form.
				stringBuilder.Append(System.Environment.NewLine);
			}
			// ListingBytes is built only here. Its public setter lets it be replaced later, and
			// WriteBytes then sends the new bytes while FileListing keeps the old array.
			ListingBytes = System.Text.Encoding.ASCII.GetBytes(stringBuilder.ToString());
		}

		/// <summary>
		/// Gets the data file type.
		/// </summary>
		public DataFileType DataFileType { get; private set; }

		/// <summary>
		/// Gets the file listing.
		/// </summary>
		public string[] FileListing { get; private set; }

		/// <summary>
		/// Gets or sets the file listing byte array
		/// </summary>
		public byte[] ListingBytes { get; set; }

		/// <summary>
		/// Writes this object to the specified <see cref="BinaryWriter"/>.
		/// </summary>
		protected override void WriteBytes(System.IO.BinaryWriter writer)
		{
			BaseGetAsBytes(writer);
			writer.Write((byte)DataFileType);
			writer.Write(ListingBytes);
		}

		/// <summary>
		/// Returns a human readable string representation of this object.
		/// </summary>
		public override string ToString()
		{
			return string.Format("DataFileFullListingResVB20MsgV3: ID={0} DataFileType={1} List.Count={2}", ID, DataFileType, FileListing == null ? 0 : FileListing.Length);
		}
	}

	/// <summary>
	/// Version 4 adds a stream name, prefixed by a big-endian 32-bit length, before the V3 fields.
	/// </summary>
	public class DataFileFullListingResVB20MsgV4 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg, ISupportStreamName
	{
		/// <summary>
		/// Constructs a <see cref="DataFileFullListingResVB20MsgV4"/> message from the specified <see cref="BinaryReader"/>.
		/// </summary>
		internal DataFileFullListingResVB20MsgV4(System.IO.BinaryReader reader) : base(reader)
		{
			// This length prefixes the stream name. Zero or less reads no bytes and gives an empty
			// name.
			int cameraNameLength = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
			StreamName = cameraNameLength > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes(cameraNameLength)) : string.Empty;
			DataFileType = (DataFileType)reader.ReadByte();
			// As in V3, the listing is the rest of the stream.
			ListingBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));

			FileListing = System.Text.Encoding.ASCII.GetString(ListingBytes)
				.Split(new char[]{'\r', '\n'}, System.StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Constructs a <see cref="DataFileFullListingResVB20MsgV4"/> message with the specified stream name and the message ID and values of the V3 message
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="msg">The V3 message</param>
		public DataFileFullListingResVB20MsgV4(string streamName, DataFileFullListingResVB20MsgV3 msg) : this(streamName, msg.DataFileType, msg.FileListing, msg.ID)
		{
		}

		/// <summary>
		/// Constructs a <see cref="DataFileFullListingResVB20MsgV4"/> message with the specified stream name, data file type and file listing and with an auto generated message ID.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="dataFileType">The data file type</param>
		/// <param name="fileListing">The file listing</param>
		public DataFileFullListingResVB20MsgV4(string streamName, DataFileType dataFileType, string[] fileListing) : this(streamName, dataFileType, fileListing, ushort.MaxValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="DataFileFullListingResVB20MsgV4"/> message with the specified stream name, data file type and file listing and with the specified message ID.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="dataFileType">The data file type</param>
		/// <param name="fileListing">The file listing</param>
		/// <param name="messageId">The message ID</param>
		public DataFileFullListingResVB20MsgV4(string streamName, DataFileType dataFileType, string[] fileListing, ushort messageId) : base(VB20Type.DataFileFullListing, 4, messageId)
		{
			StreamName = streamName;
			DataFileType = dataFileType;
			FileListing = fileListing;

			var stringBuilder = new System.Text.StringBuilder();
			// A null listing throws here. Each entry ends with Environment.NewLine, which the
			// reader splits on.
			foreach(string s in fileListing)
			{
				stringBuilder.Append(s);
				stringBuilder.Append(System.Environment.NewLine);
			}
			ListingBytes = System.Text.Encoding.ASCII.GetBytes(stringBuilder.ToString());
		}

		/// <summary>
		/// Gets the stream name.
		/// </summary>
		public string StreamName { get; private set; }

		/// <summary>
		/// Gets the data file type.
		/// </summary>
		public DataFileType DataFileType { get; private set; }

		/// <summary>
		/// Gets the file listing.
		/// </summary>
		public string[] FileListing { get; private set; }

		/// <summary>
		/// Gets or sets the file listing byte array
		/// </summary>
		public byte[] ListingBytes { get; set; }

		/// <summary>
		/// Writes this object to the specified <see cref="BinaryWriter"/>.
		/// </summary>
		protected override void WriteBytes(System.IO.BinaryWriter writer)
		{
			BaseGetAsBytes(writer);

			// Null and empty names are both sent as length 0.
			if (string.IsNullOrEmpty(StreamName))
			{
				writer.Write(System.Net.IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				writer.Write(System.Net.IPAddress.HostToNetworkOrder(StreamName.Length));
				writer.Write(System.Text.Encoding.ASCII.GetBytes(StreamName));
			}

			writer.Write((byte)DataFileType);
			// Must stay the last write, because the reader takes the remainder as the listing.
			writer.Write(ListingBytes);
		}

		/// <summary>
		/// Returns a human readable string representation of this object.
		/// </summary>
		public override string ToString()
		{
			return string.Format("DataFileFullListingResVB20MsgV4: ID={0} Stream={1} DataFileType={2} List.Count={3}", ID, StreamName, DataFileType, FileListing == null ? 0 : FileListing.Length);
		}
	}
}
