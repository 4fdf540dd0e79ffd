/*
 * Carries a request, marked as client-to-server and server-to-encoder, for the alarm and event log
 * of one named stream between a start and an end time. The reader constructor parses what follows
 * the base header, and WriteBytes emits the same layout after BaseGetAsBytes. The layout is a
 * big-endian 32-bit stream name length and the ASCII name, then each DateTime as a big-endian
 * 16-bit year followed by single bytes for month, day, hour, minute and second. The public
 * constructors chain down to the four-argument one, which fills an open time range and
 * UInt16.MaxValue as the message id when these are omitted.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    public class AlarmEventLogReqVB20MsgV2 : VB20Msg, IClientToServerMsg, IServerToEncoderMsg, ISupportStreamName
    {
        internal AlarmEventLogReqVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            int streamLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // The declared length is clamped to the bytes left in the stream, so a length of 10
            // with 6 bytes remaining yields a 6-character name. A zero or negative length gives
            // String.Empty.
            this.StreamName = streamLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(streamLength, reader.BaseStream.Length - reader.BaseStream.Position))) : String.Empty;
            // Field order must match WriteBytes. The DateTime constructor throws
            // ArgumentOutOfRangeException on impossible values such as month 0, and a short buffer
            // makes BinaryReader throw EndOfStreamException.
            this.StartDateTime = new DateTime(IPAddress.NetworkToHostOrder(reader.ReadInt16()), reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
            this.EndDateTime = new DateTime(IPAddress.NetworkToHostOrder(reader.ReadInt16()), reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
        }

        /// <summary>
        /// Defaults the range to DateTime.MinValue through DateTime.MaxValue, which is sent as year
        /// 1, January 1 00:00:00 to year 9999, December 31 23:59:59.
        /// </summary>
        public AlarmEventLogReqVB20MsgV2(string streamName)
            : this(streamName, DateTime.MinValue)
        {
        }

        public AlarmEventLogReqVB20MsgV2(string streamName, DateTime startDateTime)
            : this(streamName, startDateTime, DateTime.MaxValue)
        {
        }

        public AlarmEventLogReqVB20MsgV2(string streamName, DateTime startDateTime, DateTime endDateTime)
            : this(streamName, startDateTime, endDateTime, UInt16.MaxValue)
        {
        }

        public AlarmEventLogReqVB20MsgV2(string streamName, DateTime startDateTime, DateTime endDateTime, ushort messageId)
            : base(VB20Type.AlarmEventLog, 2, messageId)
        {
            this.StreamName = streamName;
            this.StartDateTime = startDateTime;
            this.EndDateTime = endDateTime;
        }

        public string StreamName { get; private set; }
        public DateTime StartDateTime { get; private set; }
        public DateTime EndDateTime { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);

            // We use stream name length 0 to indicate no stream name present in message...
            if (string.IsNullOrEmpty(this.StreamName))
            {
                // Null and empty names both go out as length 0 and are read back as String.Empty,
                // so a null name does not survive a round trip.
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(this.StreamName));
            }

            // Only whole seconds are sent: milliseconds, ticks and DateTimeKind are dropped, so a
            // parsed copy can differ from the original below one second. A year of 9999 goes out
            // as the two bytes 0x27 0x0F.
            writer.Write(IPAddress.HostToNetworkOrder((short)this.StartDateTime.Year));
            writer.Write((byte)this.StartDateTime.Month);
            writer.Write((byte)this.StartDateTime.Day);
            writer.Write((byte)this.StartDateTime.Hour);
            writer.Write((byte)this.StartDateTime.Minute);
            writer.Write((byte)this.StartDateTime.Second);
            writer.Write(IPAddress.HostToNetworkOrder((short)this.EndDateTime.Year));
            writer.Write((byte)this.EndDateTime.Month);
            writer.Write((byte)this.EndDateTime.Day);
            writer.Write((byte)this.EndDateTime.Hour);
            writer.Write((byte)this.EndDateTime.Minute);
            writer.Write((byte)this.EndDateTime.Second);
        }

        public override String ToString()
        {
            return String.Format("AlarmEventLogReqVB20MsgV2: ID={0}, Stream={1}, StartDateTime={2}, EndDateTime={3}", new object[] { this.ID, this.StreamName, this.StartDateTime, this.EndDateTime });
        }
    }
}
