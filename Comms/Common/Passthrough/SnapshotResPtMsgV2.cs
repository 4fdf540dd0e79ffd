using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
	/// <summary>
	/// Represents a Snapshot Response Passthrough Message V2
	/// </summary>
	public class SnapshotResPtMsgV2 : PassthroughMsg, IEncoderToServerMsg, IServerToClientMsg, ISupportStreamName
	{
		/// <summary>
		/// Initializes a new instance of the SnapshotResPtMsgV2 class using a binary reader
		/// </summary>
		/// <param name="reader">Binary reader containing message data</param>
		internal SnapshotResPtMsgV2(BinaryReader reader) : base(reader)
		{
			// The name comes first with a 4-byte big-endian length, and the image fills whatever
			// follows.
			var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			StreamName = length > 0
						? Encoding.ASCII.GetString(reader.ReadBytes(length))
						: string.Empty;
			// No image length is sent, so the image must stay last and the stream must end with
			// this message.
			ImageBytes = reader.ReadBytes((int) (reader.BaseStream.Length - reader.BaseStream.Position));
		}

		/// <summary>
		/// Initializes a new instance of the SnapshotResPtMsgV2 class
		/// </summary>
		/// <param name="streamName">The encoder this snapshot represents</param>
		/// <param name="imageBytes">Image bytes</param>
		public SnapshotResPtMsgV2(string streamName, byte[] imageBytes)
		: base(PassthroughType.Snapshot, PTMsgVersion.Two)
		{
			StreamName = streamName;
			ImageBytes = imageBytes;
		}
		
		/// <summary>
		/// Gets the encoder this snapshot is from
		/// </summary>
		public string StreamName { get; private set; }

		/// <summary>
		/// Gets the image
		/// </summary>
		public byte[] ImageBytes { get; private set; }

		/// <summary>
		/// Writes the comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);
			if (string.IsNullOrEmpty(StreamName))
			{
				// Null and empty names both encode as length 0, and both read back as empty.
				writer.Write(IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
				writer.Write(Encoding.ASCII.GetBytes(StreamName));
			}
			if (ImageBytes != null)
			{
				writer.Write(ImageBytes);
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="SnapshotResPtMsgV2"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="SnapshotResPtMsgV2"/>.</returns>
		public override string ToString()
		{
			return string.Format("SnapshotResPtMsgV2: Stream= {0} Bytes={1}",
				StreamName, ImageBytes == null ? 0 : ImageBytes.Length);
		}
	}
}
