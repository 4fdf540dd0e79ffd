namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Version 2 puts a length-prefixed stream name before the Value byte. The order matters
	/// because the reader takes the name first.
	/// </summary>
	public class FreezeBufferReqVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
	{
		/// <summary>
		/// Constructs a <see cref="FreezeBufferReqVB20MsgV2"/> message from the specified <see cref="BinaryReader"/>.
		/// </summary>
		internal FreezeBufferReqVB20MsgV2(System.IO.BinaryReader reader) : base(reader)
		{
			// A big-endian int32. A zero or negative length gives an empty name without calling
			// ReadBytes.
			int cameraNameLength = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
			StreamName = cameraNameLength > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes(cameraNameLength)) : string.Empty;
			// ReadBytes returns fewer bytes when the stream is short, and then this ReadByte
			// throws EndOfStreamException.
			Value = reader.ReadByte();
		}

		/// <summary>
		/// Constructs a <see cref="FreezeBufferReqVB20MsgV2"/> message with the specified stream name and value and with an auto generated message ID.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="value">The value</param>
		public FreezeBufferReqVB20MsgV2(string streamName, byte value) : this(streamName, value, ushort.MaxValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="FreezeBufferReqVB20MsgV2"/> message with the specified values and with the specified message ID.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="value">The value</param>
		/// <param name="messageId">The message ID</param>
		public FreezeBufferReqVB20MsgV2(string streamName, byte value, ushort messageId) : base(VB20Type.FreezeBuffer, 2, messageId)
		{
			StreamName = streamName;
			Value = value;
		}

		/// <summary>
		/// Gets the stream name.
		/// </summary>
		public string StreamName { get; private set; }

		/// <summary>
		/// Gets a value indicating the value.
		/// </summary>
		public byte Value { get; private set; }

		/// <summary>
		/// Writes this object to the specified <see cref="BinaryWriter"/>.
		/// </summary>
		protected override void WriteBytes(System.IO.BinaryWriter writer)
		{
			BaseGetAsBytes(writer);

			// A null name and an empty name both go out as length 0 and read back as an empty
			// string.
			if (string.IsNullOrEmpty(StreamName))
			{
				writer.Write(System.Net.IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				writer.Write(System.Net.IPAddress.HostToNetworkOrder(StreamName.Length));
				writer.Write(System.Text.Encoding.ASCII.GetBytes(StreamName));
			}

			// Must come after the name so the reader finds it where it expects.
			writer.Write(Value);
		}

		/// <summary>
		/// Returns a human readable string representation of this object.
		/// </summary>
		public override string ToString()
		{
			return string.Format("FreezeBufferReqVB20MsgV2: ID={0}  Stream={1} Value={2}", ID, StreamName, Value);
		}
	}
}
