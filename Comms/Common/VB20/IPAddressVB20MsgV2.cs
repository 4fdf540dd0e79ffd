/*
 * Version 2 of the IPAddress message puts a length-prefixed stream name before the bare ASCII
 * address. The body is a 4-byte big-endian name length, the name bytes, then the address running
 * to the end of the stream. WriteBytes emits the fields in the same order the reader constructor
 * consumes them.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class IPAddressVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg, ISupportStreamName
	{
		internal IPAddressVB20MsgV2(BinaryReader reader)
			: base(reader)
		{
			var len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(len, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
			// The address has no length of its own and takes all remaining bytes once the name has
			// been consumed.
			Address = Encoding.ASCII.GetString(reader.ReadBytes(((int)(reader.BaseStream.Length - reader.BaseStream.Position))));
		}

        /// <summary>
        /// Upgrades a version 1 message by copying its address and message ID and adding the given
        /// stream name.
        /// </summary>
        public IPAddressVB20MsgV2(string streamName, IPAddressVB20MsgV1 msg)
            : this(streamName, msg.Address, msg.ID)
		{

		}

        public IPAddressVB20MsgV2(string streamName, string address)
            : this(streamName, address, ushort.MaxValue)
		{

		}

        public IPAddressVB20MsgV2(string streamName, string address, ushort messageId)
			: base(VB20Type.IPAddress, 2, messageId)
		{
            StreamName = streamName;

			Address = address;
		}

		#region Properties

        public string StreamName { get; private set; }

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
            // Null and empty names both go out as a zero length and are read back as string.Empty.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
            writer.Write(Encoding.ASCII.GetBytes(Address));
		}

		public override string ToString()
		{
            return string.Format("IPAddressVB20MsgV2: ID={0}, Stream={1}, Address={2}", ID, StreamName, Address);
		}

		#endregion
	}
}
