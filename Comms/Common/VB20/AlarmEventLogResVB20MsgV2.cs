/*
 * Works like the V1 log response, but puts a stream name in front of the compressed log body. The
 * layout is a big-endian 32-bit name length, the ASCII name, then GZip data spanning the rest of
 * the message. The reader must consume the name first because the log takes every byte that
 * remains.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    public class AlarmEventLogResVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        public AlarmEventLogResVB20MsgV2(BinaryReader reader)
           : base(reader)
        {
            int streamLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Clamped to the remaining bytes; a zero or negative length yields String.Empty.
            this.StreamName = streamLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(streamLength, reader.BaseStream.Length - reader.BaseStream.Position))) : String.Empty;
            // Everything after the name is treated as the compressed log, so nothing may follow it
            // in the message.
            byte[] remainingBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            this.AlarmEventLogList = Encoding.Default.GetString(UnGZip(remainingBytes)).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public AlarmEventLogResVB20MsgV2(string streamName, string[] alarmEventLogList)
            : this(streamName, alarmEventLogList, UInt16.MaxValue)
        {
        }

        public AlarmEventLogResVB20MsgV2(string streamName, string[] alarmEventLogList, ushort messageId)
            : base(VB20Type.AlarmEventLog, 2, messageId)
        {
            this.StreamName = streamName;
            this.AlarmEventLogList = alarmEventLogList;
        }

        public string StreamName { get; private set; }
        public string[] AlarmEventLogList { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);

            // We use stream name length 0 to indicate no stream name present in message...
            if (string.IsNullOrEmpty(this.StreamName))
            {
                // Length 0 covers both null and empty names; either reads back as String.Empty.
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(this.StreamName));
            }

            // Each entry gets Environment.NewLine appended. Entries that are empty or contain CR
            // or LF do not come back as the same items after the reader's split.
            StringBuilder result = new StringBuilder();
            if (this.AlarmEventLogList != null)
            {
                foreach (string item in this.AlarmEventLogList)
                {
                    result.Append(item);
                    result.Append(Environment.NewLine);
                }
            }

            string eventList = result.ToString();
            // A null or empty list leaves the message ending right after the stream name.
            if (!string.IsNullOrEmpty(eventList))
            {
                writer.Write(GZip(Encoding.ASCII.GetBytes(eventList)));
            }
        }

        public override String ToString()
        {
            return String.Format("AlarmEventLogResVB20MsgV2: ID={0}, Stream={1},  AlarmEventLogList.Length={2}", this.ID, this.StreamName, this.AlarmEventLogList != null ? this.AlarmEventLogList.Length : 0);
        }

    }
}
