/*
 * Passthrough framed-zoom request holding two corner points, X1,Y1 and X2,Y2, as unsigned 16-bit
 * values. After the base header each value is sent as two big-endian bytes, in the order X1, Y1,
 * X2, Y2.
 */
using System;
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class FramedZoomPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal FramedZoomPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            // ReadUInt16 reads little-endian, and the swap through short turns the big-endian wire
            // value into the host value: bytes 01 00 read as 1 and become 256. In the default
            // unchecked context the casts keep all 16 bits, so values above 32767 survive.
            this.X1 = (UInt16)(IPAddress.NetworkToHostOrder((short)reader.ReadUInt16()));
            this.Y1 = (UInt16)(IPAddress.NetworkToHostOrder((short)reader.ReadUInt16()));
            this.X2 = (UInt16)(IPAddress.NetworkToHostOrder((short)reader.ReadUInt16()));
            this.Y2 = (UInt16)(IPAddress.NetworkToHostOrder((short)reader.ReadUInt16()));
        }

        public FramedZoomPtMsgV1(UInt16 x1, UInt16 y1, UInt16 x2, UInt16 y2)
            : base(PassthroughType.FramedZoom, PASSTHROUGH_MSG_DEFAULT_VERSION)
        {
            this.X1 = x1;
            this.Y1 = y1;
            this.X2 = x2;
            this.Y2 = y2;
        }

        public UInt16 X1 { get; private set; }

        public UInt16 Y1 { get; private set; }

        public UInt16 X2 { get; private set; }

        public UInt16 Y2 { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            // NetworkToHostOrder swaps the same way as HostToNetworkOrder, so 256 becomes 0x0001
            // and is written as bytes 01 00.
            writer.Write((UInt16)IPAddress.NetworkToHostOrder((short)this.X1));
            writer.Write((UInt16)IPAddress.NetworkToHostOrder((short)this.Y1));
            writer.Write((UInt16)IPAddress.NetworkToHostOrder((short)this.X2));
            writer.Write((UInt16)IPAddress.NetworkToHostOrder((short)this.Y2));
        }

        public override string ToString()
        {
            return string.Format(string.Format("FramedZoomPtMsgV1: X1={0} Y1={1} X2={2} Y2={3}", X1, Y1, X2, Y2));
        }
    }
}
