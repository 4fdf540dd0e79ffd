using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
	/// <summary>
	/// Represents a Connection CCUID Passthrough Message
	/// </summary>
	public class CCUIDPtMsgV1 : PassthroughMsg, IEncoderToServerMsg, IServerToClientMsg, ISupportStreamName
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the CCUIDPtMsgV1 class using a binary reader
		/// </summary>
		/// <param name="reader">Binary reader containing message data</param>
		internal CCUIDPtMsgV1(BinaryReader reader) : base(reader)
		{
			// Big-endian 32-bit byte count. Zero or negative gives an empty name and consumes no
			// name bytes before the CCUId byte.
			var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			StreamName = length > 0
						? Encoding.ASCII.GetString(reader.ReadBytes(length))
						: string.Empty;
			CCUId = reader.ReadByte();
		}
		
		/// <summary>
		/// Initializes a new instance of the CCUIDPtMsgV1 class
		/// </summary>
		public CCUIDPtMsgV1(byte ccuId) : this(ccuId, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the CCUIDPtMsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the message is being sent from</param>
		public CCUIDPtMsgV1(byte ccuId, string streamName) : base(PassthroughType.CCUID, PTMsgVersion.One)
		{
			CCUId = ccuId;
			StreamName = streamName;
		}
		#endregion

		/// <summary>
		/// Gets the encoder name
		/// </summary>
		public string StreamName { get; set; }

		/// <summary>
		/// Gets the CCUId
		/// </summary>
		public byte CCUId { get; private set; }

		/// <summary>
		/// Writes the comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);
			// Null and empty names both write a zero length, so both read back as an empty string.
			if (string.IsNullOrEmpty(StreamName))
			{
				writer.Write(IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				// The char count equals the ASCII byte count because ASCII encoding emits one byte
				// per char and replaces non-ASCII chars with '?'.
				writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
				writer.Write(Encoding.ASCII.GetBytes(StreamName));
			}
			// CCUId follows the name, in the same order the reader uses.
			writer.Write(CCUId);
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="CCUIDPtMsgV1"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="CCUIDPtMsgV1"/>.</returns>
		public override string ToString()
		{
			return string.Format("CCUIDPtMsgV1: Stream={0}, CCUId={1}",
				StreamName, CCUId);
		}
	}
}
