/*
 * Carries an encoder's alarm and event log as lines of text. WriteBytes appends
 * Environment.NewLine to each entry, ASCII-encodes the result and writes it through GZip after the
 * base header. The reader constructor takes every remaining byte, expands it with UnGZip, decodes
 * it with Encoding.Default and splits it back into entries.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Text;
    using System.IO.Compression;

    public class AlarmEventLogResVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        public AlarmEventLogResVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            byte[] remainingBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            // Splitting on both CR and LF with empty entries removed drops blank lines and the
            // trailing newline, so ["a", "", "b"] written as "a\r\n\r\nb\r\n" reads back as ["a",
            // "b"].
            this.AlarmEventLogList = Encoding.Default.GetString(UnGZip(remainingBytes)).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public AlarmEventLogResVB20MsgV1(string[] alarmEventLogList)
            : this(alarmEventLogList, UInt16.MaxValue)
        {
        }

        public AlarmEventLogResVB20MsgV1(string[] alarmEventLogList, ushort messageId)
            : base(VB20Type.AlarmEventLog, 1, messageId)
        {
            this.AlarmEventLogList = alarmEventLogList;
        }

        public string[] AlarmEventLogList { get; private set; }
        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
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
            // A null or empty list writes no body bytes at all after the header.
            if (!string.IsNullOrEmpty(eventList))
            {
                writer.Write(GZip(Encoding.ASCII.GetBytes(eventList)));
            }
        }

        public override String ToString()
        {
            return String.Format("AlarmEventLogResVB20MsgV1: ID={0}, AlarmEventLogList.Length={1}", this.ID, this.AlarmEventLogList != null ? this.AlarmEventLogList.Length : 0);
        }

    }
}
