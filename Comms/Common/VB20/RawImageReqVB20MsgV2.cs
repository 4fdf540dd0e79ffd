/*
 * Version 2 of the raw image request, the same as version 1 except that a stream name precedes the
 * seven 16-bit fields. The body is a 4-byte big-endian name length and the ASCII name, then frame
 * ID, X1, Y1, X2, Y2, width and height as big-endian 16-bit values. The reader constructor and
 * WriteBytes mirror each other, so any added field must go in the same place in both.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class RawImageReqVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
	{
		internal RawImageReqVB20MsgV2(BinaryReader reader)
			: base(reader)
		{
			var len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A length of zero or less yields an empty name. A length larger than what remains is
            // cut to the remaining bytes.
            StreamName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(len, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
            
            // Each 16-bit field is read signed, converted from network order and cast back to
            // ushort, which keeps values above 32767 intact.
            FrameID = (ushort)(IPAddress.NetworkToHostOrder(reader.ReadInt16()));
			X1 = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			Y1 = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			X2 = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			Y2 = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			Width = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
			Height = (ushort)IPAddress.NetworkToHostOrder(reader.ReadInt16());
		}

        /// <summary>
        /// Uses ushort.MaxValue as the message ID.
        /// </summary>
        public RawImageReqVB20MsgV2(string streamName, ushort frameId, ushort x1, ushort y1, ushort x2, ushort y2, ushort width, ushort height)
            : this(streamName, frameId, x1, y1, x2, y2, width, height, ushort.MaxValue)
		{

		}

        public RawImageReqVB20MsgV2(string streamName, ushort frameId, ushort x1, ushort y1, ushort x2, ushort y2, ushort width, ushort height, ushort messageId)
			: base(VB20Type.RawImage, 2, messageId)
		{
            StreamName = streamName;

			FrameID = frameId;
			X1 = x1;
			Y1 = y1;
			X2 = x2;
			Y2 = y2;
			Width = width;
			Height = height;
		}

		#region Properties

        public string StreamName { get; private set; }
        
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

		#endregion

		#region Overrides

		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);

            // Null and empty names both go out as a zero length, which the reader turns into
            // string.Empty. A name such as "cam1" is written as 00 00 00 04 followed by its four
            // ASCII bytes.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

			// Uses the same two-byte big-endian encoding as version 1.
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)FrameID));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)X1));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)Y1));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)X2));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)Y2));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)Width));
			writer.Write((ushort)IPAddress.HostToNetworkOrder((short)Height));
		}

		public override string ToString()
		{
            return string.Format("RawImageReqVB20MsgV2: ID={0} Stream={1} FrameID={2} {{{3},{4}}} {{{5},{6}}} {7}x{8}", ID, StreamName, FrameID, X1, Y1, X2, Y2, Width, Height);
		}

		#endregion
	}
}
