/*
 * Version 2 of the FreezeBuffer message puts a stream name ahead of the single value byte. On the
 * wire the body is a 4-byte big-endian name length, that many ASCII name bytes, then the value
 * byte. The reader constructor and WriteBytes must keep this same order.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class FreezeBufferResVB20MsgV2 : VB20Msg, IServerToClientMsg, ICommsMsg, IEncoderToServerMsg, ISupportStreamName
	{
		internal FreezeBufferResVB20MsgV2(BinaryReader reader)
			: base(reader)
		{
			var len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A zero or negative length gives an empty name without reading any bytes. A larger
            // length is cut to the bytes left in the stream. For example, 00 00 00 04 followed by
            // "cam1" yields "cam1".
            StreamName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(len, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
            
            Value = reader.ReadByte();
		}

        public FreezeBufferResVB20MsgV2(string streamName, byte value)
            : this(streamName, value, ushort.MaxValue)
		{

		}

        public FreezeBufferResVB20MsgV2(string streamName, byte value, ushort messageId)
			: base(VB20Type.FreezeBuffer, 2, messageId)
		{
            StreamName = streamName;

			Value = value;
		}

		#region Properties

        public string StreamName { get; private set; }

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
            // A null or empty name is sent as a zero length and decodes as string.Empty.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
            writer.Write(Value);
		}

		public override string ToString()
		{
            return string.Format("FreezeBufferResVB20MsgV2: ID={0}  Stream={1} Value={2}", ID, StreamName, Value);
		}

		#endregion
	}
}
