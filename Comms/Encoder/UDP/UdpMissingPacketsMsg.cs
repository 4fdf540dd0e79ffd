/*
 * A UDP protocol message of the MissingPackets kind with four fields after the protocol type byte:
 * channel, 16-bit timestamp, sequence byte and missing-packet count. The reader and writer use the
 * same field order, which differs from the constructor's parameter order.
 */
namespace Melledor.StreamingServer.Comms.Encoder.UDP
{
    public class UdpMissingPacketsMsg : UdpProtocolMsg, Common.IServerToEncoderMsg
    {
        public UdpMissingPacketsMsg(byte channelNo, byte sequenceReceived, ushort timestampReceived,
            byte missingPackets)
            : base(UdpProtocolType.MissingPackets)
        {
            ChannelNo = channelNo;
            SequenceReceived = sequenceReceived;
            TimestampReceived = timestampReceived;
            MissingPackets = missingPackets;
        }

        public UdpMissingPacketsMsg(System.IO.BinaryReader reader) : base(reader)
        {
            ChannelNo = reader.ReadByte();
            // The ushort uses BinaryReader's little-endian order with no network-order swap,
            // unlike the 32-bit fields of the other encoder messages.
            TimestampReceived = reader.ReadUInt16();
            SequenceReceived = reader.ReadByte();
            MissingPackets = reader.ReadByte();
        }

        public byte ChannelNo { get; private set; }
        public ushort TimestampReceived { get; private set; }
        public byte SequenceReceived { get; private set; }
        public byte MissingPackets { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            // This resolves to UdpProtocolMsg's override, so the common header and the protocol
            // type byte come first.
            BaseGetAsBytes(writer); //need to do this first

            writer.Write(ChannelNo);
            writer.Write(TimestampReceived);
            writer.Write(SequenceReceived);
            writer.Write(MissingPackets);
        }

        public override string ToString()
        {
            return string.Format("UdpMissingPacketsMsg: [CHANNELNO={0}, TS-SEQ={1}-{2}, MissingPackets={3}]",
                ChannelNo, TimestampReceived, SequenceReceived, MissingPackets);
        }
    }
}
