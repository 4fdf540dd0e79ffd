/*
 * Response to a raw image request, as version 1 of the RawImage message type. The requested frame
 * and region come first as seven big-endian 16-bit fields, followed by a pixel format byte, a
 * success byte and the image bytes. The image has no length prefix and runs to the end of the
 * stream, so the stream boundary marks where the message ends.
 */
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
	public class RawImageResVB20MsgV1 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
	{
		public RawImageResVB20MsgV1(BinaryReader reader)
			: base(reader)
		{
			FrameID = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			X1 = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			Y1 = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			X2 = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			Y2 = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			Width = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			Height = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			PixelFormat = reader.ReadByte();
			Success = reader.ReadByte();
			// Whatever is left after the 16 fixed bytes of fields is the image. With nothing left,
			// Data is null rather than an empty array.
			var remaining = reader.BaseStream.Length - reader.BaseStream.Position;
			Data = remaining > 0 ? reader.ReadBytes((int)remaining) : null;
		}

		/// <summary>
		/// Uses ushort.MaxValue as the message ID; data may be null for a response that carries no
		/// image.
		/// </summary>
		public RawImageResVB20MsgV1(ushort frameId, ushort x1, ushort y1, ushort x2, ushort y2, ushort width, ushort height, byte pixelFormat, byte success, byte[] data)
			: this(frameId, x1, y1, x2, y2, width, height, pixelFormat, success, data, ushort.MaxValue)
		{

		}

		public RawImageResVB20MsgV1(ushort frameId, ushort x1, ushort y1, ushort x2, ushort y2, ushort width, ushort height, byte pixelFormat, byte success, byte[] data, ushort messageId)
			: base(VB20Type.RawImage, 1, messageId)
		{
			FrameID = frameId;
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
			Width = width;
			Height = height;
			Success = success;
			PixelFormat = pixelFormat;
			Data = data;
		}

		#region Properties

		public ushort FrameID
		{
			get;
			private set;
		}

		public ushort X1
		{
			get;
			private set;
		}

		public ushort Y1
		{
			get;
			private set;
		}

		public ushort X2
		{
			get;
			private set;
		}

		public ushort Y2
		{
			get;
			private set;
		}

		public ushort Width
		{
			get;
			private set;
		}

		public ushort Height
		{
			get;
			private set;
		}

		public byte Success
		{
			get;
			private set;
		}

		public byte PixelFormat
		{
			get;
			private set;
		}

		public byte[] Data
		{
			get;
			private set;
		}

		#endregion

		#region Overrides

		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);

			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)FrameID));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)X1));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)Y1));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)X2));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)Y2));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)Width));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)Height));
			writer.Write(PixelFormat);
			writer.Write(Success);

			// Null and empty Data both write no bytes, and the reader yields null for both, so an
			// empty array comes back as null.
			if (Data != null && Data.Length > 0)
			{
				writer.Write(Data);
			}
		}

		public override string ToString()
		{
			// Data is reported as its length, 0 when null, not as its contents.
			return string.Format("RawImageResVB20MsgV1: ID={0} FrameID={1} {{{2},{3}}} {{{4},{5}}} {6}x{7} Success={8} PixelFormat={9} Data={10}", ID, FrameID, X1, Y1, X2, Y2, Width, Height, Success, PixelFormat, Data == null ? 0 : Data.Length);
		}

		#endregion
	}
}
