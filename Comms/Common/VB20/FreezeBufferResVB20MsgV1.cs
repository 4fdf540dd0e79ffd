/*
 * Carries one byte value for version 1 of the FreezeBuffer message type. The reader constructor
 * and WriteBytes mirror each other: the base handles the common part, then exactly one value byte
 * follows.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
	public class FreezeBufferResVB20MsgV1 : VB20Msg, IServerToClientMsg, ICommsMsg, IEncoderToServerMsg
	{
		internal FreezeBufferResVB20MsgV1(BinaryReader reader)
			: base(reader)
		{
			Value = reader.ReadByte();
		}

		/// <summary>
		/// Uses ushort.MaxValue as the message ID.
		/// </summary>
		public FreezeBufferResVB20MsgV1(byte value)
			: this(value, ushort.MaxValue)
		{

		}

		public FreezeBufferResVB20MsgV1(byte value, ushort messageId)
			: base(VB20Type.FreezeBuffer, 1, messageId)
		{
			Value = value;
		}

		#region Properties

		public byte Value
		{
			get;
			private set;
		}

		#endregion

		#region Overrides

		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);
			writer.Write(Value);
		}

		public override string ToString()
		{
			return string.Format("FreezeBufferResVB20MsgV1: ID={0} Value={1}", ID, Value);
		}

		#endregion
	}
}
