/*
 * Wraps an address string as the body of version 1 of the IPAddress message type. It is encoded as
 * bare ASCII after the base part, with no length prefix.
 */
using System.IO;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
	public class IPAddressVB20MsgV1 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
	{
		internal IPAddressVB20MsgV1(BinaryReader reader)
			: base(reader)
		{
			// With no length prefix, the address is every byte left in the underlying stream. It
			// must therefore be the last field, and the stream must end where the message ends.
			Address = Encoding.ASCII.GetString(reader.ReadBytes(((int)(reader.BaseStream.Length - reader.BaseStream.Position))));
		}

		public IPAddressVB20MsgV1(string address)
			: this(address, ushort.MaxValue)
		{

		}

		public IPAddressVB20MsgV1(string address, ushort messageId)
			: base(VB20Type.IPAddress, 1, messageId)
		{
			Address = address;
		}

		#region Properties

		public string Address
		{
			get;
			private set;
		}

		#endregion

		#region Overrides

		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);
			writer.Write(Encoding.ASCII.GetBytes(Address));
		}

		public override string ToString()
		{
			return string.Format("IPAddressVB20MsgV1: ID={0}, Address={1}", ID, Address);
		}

		#endregion
	}
}
