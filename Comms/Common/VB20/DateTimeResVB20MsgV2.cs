/*
 * Converts a date-time reply for a named stream to and from bytes. The layout is the base header,
 * a 4-byte big-endian stream-name length, the ASCII name, one NTP flag byte, and an ASCII date
 * string that runs to the end. The reader constructor and WriteBytes must keep this field order in
 * step.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class DateTimeResVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal DateTimeResVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // A zero or negative length leaves StreamName empty and reads no name bytes.
            int streamNameLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = streamNameLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(streamNameLength))
                                              : string.Empty;
            // Any nonzero byte counts as true, not only 0x01.
            NTPServerUsed = reader.ReadByte() != 0x00;
            // Every byte left in the underlying stream becomes the date string, so that stream
            // must end where this message ends.
            this.DateString = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        public DateTimeResVB20MsgV2(string streamName, DateTimeResVB20MsgV1 msg)
            : this(streamName, msg.NTPServerUsed, msg.DateString, msg.ID)
        {
        }

        public DateTimeResVB20MsgV2(string streamName, bool ntpServerUsed, string dateString) :
            this(streamName, ntpServerUsed, dateString, 0xFFFF)
        {
        }

        public DateTimeResVB20MsgV2(string streamName, bool ntpServerUsed, string dateString, ushort messageId) : 
            base(VB20Type.GetDateTime, 0x02, messageId)
        {
            StreamName = streamName;
            NTPServerUsed = ntpServerUsed;
            DateString = dateString;
        }

        public bool NTPServerUsed { get; private set; }

        public string DateString { get; private set; }

        public string StreamName { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            // Null and empty names are both written as length 0 and read back as an empty string.
            // For example, "cam1" writes 00 00 00 04 and then four ASCII bytes.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
            writer.Write(NTPServerUsed ? (byte)0x01 : (byte)0x00);
            // The date string has no length prefix because the reader takes the rest of the
            // stream.
            writer.Write(Encoding.ASCII.GetBytes(DateString));
        }

        public override string ToString()
        {
            return String.Format("DateTimeResVB20MsgV2: ID={0}, Stream={1}, NTPServerUsed={2}, DateString={3}",
                ID, StreamName, NTPServerUsed, DateString);
        }
    }
}
