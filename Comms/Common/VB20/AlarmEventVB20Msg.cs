/*
 * Models an alarm-event message in two wire forms, each carrying a free-text ASCII event string as
 * the last payload field with no length prefix. Parsing takes every byte left in the reader's
 * stream as the string, so the stream must end where the message ends. The second form puts a
 * length-prefixed stream name first and can be built from the first form. ushort.MaxValue is the
 * ID when none is given.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class AlarmEventVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal AlarmEventVB20MsgV1(System.IO.BinaryReader reader)
            : base(reader)
        {
            // Reads from the current position up to the stream's Length, so the underlying stream
            // must report Length and Position; an empty remainder gives an empty string.
            EventString = System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        public AlarmEventVB20MsgV1(string eventString)
            : this(eventString, ushort.MaxValue)
        {
        }

        public AlarmEventVB20MsgV1(string eventString, ushort id)
            : base(VB20Type.AlarmEvent, 1, id)
        {
            EventString = eventString;
        }

        public string EventString { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            // The raw ASCII is written with no terminator or prefix, which is why it must stay the
            // last field; a null EventString makes GetBytes throw ArgumentNullException.
            writer.Write(System.Text.Encoding.ASCII.GetBytes(EventString));
        }

        public override string ToString()
        {
            return string.Format(
                "AlarmEventVB20MsgV1: ID={0}, EventString={1}",
                ID,
                EventString
                );
        }
    }

    public class AlarmEventVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal AlarmEventVB20MsgV2(System.IO.BinaryReader reader)
            : base(reader)
        {
            int streamNameLen = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = streamNameLen > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)System.Math.Min(streamNameLen, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
            // Whatever remains after the clamped name read forms the event string; if the name
            // prefix overstated its length, the name takes everything and the event string comes
            // back empty.
            EventString = System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        /// <summary>
        /// Keeps the wrapped message's event string and ID, adding only the stream name.
        /// </summary>
        public AlarmEventVB20MsgV2(string streamName, AlarmEventVB20MsgV1 msg)
            : this(streamName, msg.EventString, msg.ID)
        {
        }

        public AlarmEventVB20MsgV2(string streamName, string eventString)
            : this(streamName, eventString, ushort.MaxValue)
        {
        }

        public AlarmEventVB20MsgV2(string streamName, string eventString, ushort id)
            : base(VB20Type.AlarmEvent, 2, id)
        {
            StreamName = streamName;
            EventString = eventString;
        }

        public string StreamName { get; private set; }

        public string EventString { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(0)
                    );
            }
            else
            {
                // Character count and byte count agree because ASCII writes one byte per
                // character.
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(StreamName.Length)
                    );
                writer.Write(
                    System.Text.Encoding.ASCII.GetBytes(StreamName)
                    );
            }

            writer.Write(System.Text.Encoding.ASCII.GetBytes(EventString));
        }

        public override string ToString()
        {
            return string.Format(
                "AlarmEventVB20MsgV2: ID={0}, Stream={1}, EventString={2}",
                ID,
                StreamName,
                EventString
                );
        }
    }
}
