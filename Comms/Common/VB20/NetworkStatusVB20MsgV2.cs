namespace Melledor.StreamingServer.Comms.Common.VB20
{
	public class NetworkStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg, ISupportStreamName
	{
		/// <summary>
		/// Constructs a <see cref="NetworkStatusVB20MsgV2"/> message from the specified <see cref="BinaryReader"/>.
		/// </summary>
		internal NetworkStatusVB20MsgV2(System.IO.BinaryReader reader) : base(reader)
		{
			// The 32-bit stream-name length arrives in network (big-endian) order. Zero or a
			// negative value means no name, which gives an empty string.
			int cameraNameLength = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
			StreamName = cameraNameLength > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes(cameraNameLength)) : string.Empty;
			// As in version 1, the status fills the rest of the stream, so it must stay the last
			// field.
			Status = System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
		}

		/// <summary>
		/// Constructs a <see cref="NetworkStatusVB20MsgV2"/> message with the specified stream name and the status and message ID of the specified msg
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="msg">The msg</param>
		public NetworkStatusVB20MsgV2(string streamName, NetworkStatusVB20MsgV1 msg) : this(streamName, msg.Status, msg.ID)
		{
		}

		/// <summary>
		/// Constructs a <see cref="NetworkStatusVB20MsgV2"/> message with the specified stream name and status and with an auto generated message ID.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="status">The status</param>
		public NetworkStatusVB20MsgV2(string streamName, string status) : this(streamName, status, ushort.MaxValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="NetworkStatusVB20MsgV2"/> message with the specified stream name and status and with the specified message ID.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="status">The status</param>
		/// <param name="messageId">The message ID</param>
		public NetworkStatusVB20MsgV2(string streamName, string status, ushort messageId) : base(VB20Type.NetworkStatus, 2, messageId)
		{
			StreamName = streamName;
			Status = status;
		}

		/// <summary>
		/// Gets the stream name.
		/// </summary>
		public string StreamName { get; private set; }

		/// <summary>
		/// Gets the status.
		/// </summary>
		public string Status { get; private set; }

		/// <summary>
		/// Writes this object to the specified <see cref="BinaryWriter"/>.
		/// </summary>
		protected override void WriteBytes(System.IO.BinaryWriter writer)
		{
			BaseGetAsBytes(writer);

			// Null and empty both go out as length 0, so a null name reads back as an empty
			// string.
			if (string.IsNullOrEmpty(StreamName))
			{
				writer.Write(System.Net.IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				// ASCII gives one byte per char, so the char count equals the byte count. For
				// example, "cam1" is written as 00 00 00 04 followed by four bytes.
				writer.Write(System.Net.IPAddress.HostToNetworkOrder(StreamName.Length));
				writer.Write(System.Text.Encoding.ASCII.GetBytes(StreamName));
			}

			writer.Write(System.Text.Encoding.ASCII.GetBytes(Status));
		}

		/// <summary>
		/// Returns a human readable string representation of this object.
		/// </summary>
		public override string ToString()
		{
			return string.Format("NetworkStatusVB20MsgV2: ID={0}, Stream={1}, Status={2}", ID, StreamName, Status);
		}
	}
}
