using System;
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
	/// <summary>
	/// Represents a Snapshot Response Passthrough Message V1
	/// </summary>
	public class SnapshotResPtMsgV1 : PassthroughMsg, IEncoderToServerMsg, IServerToClientMsg
	{

		/// <summary>
		/// Initializes a new instance of the SnapshotResPtMsgV1 class using a binary reader
		/// </summary>
		/// <param name="reader">Binary reader containing message data</param>
		internal SnapshotResPtMsgV1(BinaryReader reader) : base(reader)
		{
			// The image takes every byte from the current position to the end of the stream, so
			// the stream must hold this message and nothing after it.
			ImageBytes = reader.ReadBytes((int) (reader.BaseStream.Length - reader.BaseStream.Position));
		}

		/// <summary>
		/// Initializes a new instance of the SnapshotResPtMsgV1 class
		/// </summary>
		/// <param name="imageBytes">The image</param>
		public SnapshotResPtMsgV1(byte[] imageBytes) : base(PassthroughType.Snapshot, PTMsgVersion.One)
		{
			ImageBytes = imageBytes;
		}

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
			// A null image writes no bytes and is read back as an empty array rather than null.
			if (ImageBytes != null)
			{
				writer.Write(ImageBytes);
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="SnapshotResPtMsgV1"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="SnapshotResPtMsgV1"/>.</returns>
		public override string ToString()
		{
			return string.Format("SnapshotResPtMsgV1: Bytes={0}",
				ImageBytes == null ? 0 : ImageBytes.Length);
		}
	}
}
