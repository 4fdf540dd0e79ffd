namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// The payload is a single Value byte after the base header, with no stream name.
	/// FreezeBufferResVB20MsgV1 uses the same type, version and layout.
	/// </summary>
	public class FreezeBufferReqVB20MsgV1 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg
	{
		/// <summary>
		/// Constructs a <see cref="FreezeBufferReqVB20MsgV1"/> message from the specified <see cref="BinaryReader"/>.
		/// </summary>
		internal FreezeBufferReqVB20MsgV1(System.IO.BinaryReader reader) : base(reader)
		{
			// If the stream has no byte left, this throws EndOfStreamException.
			Value = reader.ReadByte();
		}

		/// <summary>
		/// Constructs a <see cref="FreezeBufferReqVB20MsgV1"/> message with the specified value and with an auto generated message ID.
		/// </summary>
		/// <param name="value">The value</param>
		public FreezeBufferReqVB20MsgV1(byte value) : this(value, ushort.MaxValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="FreezeBufferReqVB20MsgV1"/> message with the specified value and with the specified message ID.
		/// </summary>
		/// <param name="value">The value</param>
		/// <param name="messageId">The message ID</param>
		public FreezeBufferReqVB20MsgV1(byte value, ushort messageId) : base(VB20Type.FreezeBuffer, 1, messageId)
		{
			Value = value;
		}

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
			// Written last, matching the reader, which reads it straight after the header.
			writer.Write(Value);
		}

		/// <summary>
		/// Returns a human readable string representation of this object.
		/// </summary>
		public override string ToString()
		{
			return string.Format("FreezeBufferReqVB20MsgV1: ID={0} Value={1}", ID, Value);
		}
	}
}
