namespace Melledor.StreamingServer.Comms.Common.VB20
{
	public class NetworkStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
	{
		/// <summary>
		/// Constructs a <see cref="NetworkStatusVB20MsgV1"/> message from the specified <see cref="BinaryReader"/>.
		/// </summary>
		internal NetworkStatusVB20MsgV1(System.IO.BinaryReader reader) : base(reader)
		{		
			// Status has no length prefix: it takes every byte left in the stream, so the stream
			// must end where this message ends. With no bytes left, the status is an empty string.
			Status = System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
		}

		/// <summary>
		/// Constructs a <see cref="NetworkStatusVB20MsgV1"/> message with the specified status and with an auto generated message ID.
		/// </summary>
		/// <param name="status">The status</param>
		public NetworkStatusVB20MsgV1(string status) : this(status, ushort.MaxValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="NetworkStatusVB20MsgV1"/> message with the specified values and with the specified message ID.
		/// </summary>
		/// <param name="status">The status</param>
		/// <param name="messageId">The message ID</param>
		public NetworkStatusVB20MsgV1(string status, ushort messageId) : base(VB20Type.NetworkStatus, 1, messageId)
		{
			Status = status;
		}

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
			// Written last and without a prefix, because the reader treats all remaining bytes as
			// the status.
			writer.Write(System.Text.Encoding.ASCII.GetBytes(Status));
		}

		/// <summary>
		/// Returns a human readable string representation of this object.
		/// </summary>
		public override string ToString()
		{
			return string.Format("NetworkStatusVB20MsgV1: ID={0}, Status={1}", ID, Status);
		}
	}
}
