/*
 * Describes a UDP status report: a 16-bit bandwidth and a 16-bit timestamp, followed by one 4-byte
 * entry per channel holding its number, a 16-bit timestamp and a sequence byte. Entries are read
 * until the message ends and written in list order, with 16-bit values in BinaryWriter's
 * little-endian order.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melledor.StreamingServer.Comms.Encoder.UDP
{
    public class UdpChannelStatus
    {
        public UdpChannelStatus(byte channelNo, ushort timestamp, byte sequenceNo)
        {
            ChannelNo = channelNo;
            Timestamp = timestamp;
            SequenceNo = sequenceNo;
        }

        public byte ChannelNo { get; private set; }
        public ushort Timestamp { get; private set; }
        public byte SequenceNo { get; private set; }

        public override string ToString()
        {
            return string.Format("CHANNEL={0}, TS-SEQ={1}-{2}", ChannelNo, Timestamp, SequenceNo);
        }
    }

    public class UdpStatusReportMsg : UdpProtocolMsg, Common.IServerToEncoderMsg
    {
        /// <summary>
        /// Starts empty, so a parsed report with no entries has an empty list. The sending
        /// constructor replaces it with the caller's list; a null list there makes WriteBytes and
        /// ToString throw.
        /// </summary>
        public List<UdpChannelStatus> Statuses { get; private set; } = new List<UdpChannelStatus>();

        public UdpStatusReportMsg(ushort bandwidth, ushort timestamp, List<UdpChannelStatus> statuses)
            : base(UdpProtocolType.StatusOK)
        {
            Bandwidth = bandwidth;
            Timestamp = timestamp;
            Statuses = statuses;
        }

        public UdpStatusReportMsg(BinaryReader reader) : base(reader)
        {
            Bandwidth = reader.ReadUInt16();
            Timestamp = reader.ReadUInt16();
            // A leftover of one to three bytes makes a read throw EndOfStreamException, so
            // UdpProtocolMsg.Create returns null for the whole report.
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // C# evaluates arguments left to right, so the bytes are consumed as channel,
                // timestamp, then sequence.
                Statuses.Add(new UdpChannelStatus(reader.ReadByte(), reader.ReadUInt16(), reader.ReadByte()));
            }
        }

        public ushort Bandwidth { get; private set; }
        public ushort Timestamp { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer); //need to do this first

            writer.Write(Bandwidth);
            writer.Write(Timestamp);
            for (int i = 0; i < Statuses.Count; i++)
            {
                writer.Write(Statuses[i].ChannelNo);
                writer.Write(Statuses[i].Timestamp);
                writer.Write(Statuses[i].SequenceNo);
            }
        }

        public override string ToString()
        {
            StringBuilder statusBuilder = new StringBuilder();
            foreach (UdpChannelStatus status in Statuses)
            {
                statusBuilder.AppendFormat("{0}[{1}]", statusBuilder.Length > 0 ? "" : string.Empty, status);
            }

            // Bandwidth prints in hex, so 300 appears as 12C; entries follow in brackets with
            // nothing between them.
            return string.Format("UdpStatusReportMsg: BW={0:X} TS={1} {2}", Bandwidth, Timestamp, statusBuilder);
        }
    }
}
