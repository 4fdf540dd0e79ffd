/*
 * Describes a card status plus four presence flags (jpg, audio, log, video) in two wire forms; the
 * second prefixes a 4-byte big-endian length-prefixed ASCII stream name and can be built from the
 * first, copying every field and the ID. On the wire the payload is a status byte, then one byte
 * per flag in the order jpg, audio, log, video, which differs from the order the properties are
 * declared in. Writers always emit all four flags, while readers treat the video flag as optional
 * and leave it false when the stream ends first.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class CardStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        /// <summary>
        /// Unlike the internal reading constructors of the alarm and audio messages, this one is
        /// public, so code outside the assembly can parse it directly.
        /// </summary>
        public CardStatusVB20MsgV1(System.IO.BinaryReader reader)
            : base(reader)
        {
            CardStatus = (CardStatus)reader.ReadByte();
            // Only a byte equal to 1 counts as true; 0, 2 or 255 all read as false.
            JpgDataPresent = reader.ReadByte() == 1;
            AudioDataPresent = reader.ReadByte() == 1;
            LogDataPresent = reader.ReadByte() == 1;

            // The video byte is read only if bytes remain, so a four-byte payload 03 01 00 01
            // gives status 3, jpg true, audio false, log true and video false. Comparing Position
            // with Length needs a stream that reports both.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                VideoDataPresent = reader.ReadByte() == 1;
            }
        }

        public CardStatusVB20MsgV1(
            CardStatus status,
            bool jpgPresent,
            bool audioPresent,
            bool logPresent,
            bool videoPresent
            )
            : this(status, jpgPresent, audioPresent, logPresent, videoPresent, ushort.MaxValue)
        {
        }

        public CardStatusVB20MsgV1(
            CardStatus status,
            bool jpgPresent,
            bool audioPresent,
            bool logPresent,
            bool videoPresent,
            ushort messageId
            )
            : base(VB20Type.CardStatus, 1, messageId)
        {
            CardStatus = status;
            JpgDataPresent = jpgPresent;
            AudioDataPresent = audioPresent;
            LogDataPresent = logPresent;
            VideoDataPresent = videoPresent;
        }

        public CardStatus CardStatus { get; private set; }

        public bool JpgDataPresent { get; private set; }

        public bool AudioDataPresent { get; private set; }

        public bool VideoDataPresent { get; private set; }

        public bool LogDataPresent { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write((byte)CardStatus);
            // Flags are written as exactly 1 or 0, matching the reader's test for 1.
            writer.Write((byte)(JpgDataPresent ? 1 : 0));
            writer.Write((byte)(AudioDataPresent ? 1 : 0));
            writer.Write((byte)(LogDataPresent ? 1 : 0));
            // Video is always written last, so a message built here always has five payload bytes
            // after the base fields and the reader's optional branch is taken.
            writer.Write((byte)(VideoDataPresent ? 1 : 0));
        }

        public override string ToString()
        {
            return string.Format(
                "CardStatusVB20MsgV1: ID={0}, Status={1} Jpg={2} Audio={3} Log={4} Video={5}",
                ID,
                CardStatus,
                JpgDataPresent,
                AudioDataPresent,
                LogDataPresent,
                VideoDataPresent
                );
        }
    }

    public class CardStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        public CardStatusVB20MsgV2(System.IO.BinaryReader reader)
            : base(reader)
        {
            int streamNameLen = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A positive name length is capped at the bytes left; if the prefix overstates it, the
            // name swallows the rest and the status read throws EndOfStreamException.
            StreamName = streamNameLen > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)System.Math.Min(streamNameLen, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
            CardStatus = (CardStatus)reader.ReadByte();
            JpgDataPresent = reader.ReadByte() == 1;
            AudioDataPresent = reader.ReadByte() == 1;
            LogDataPresent = reader.ReadByte() == 1;

            // Same optional video byte as the first form, checked after the stream name and the
            // other three flags.
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                VideoDataPresent = reader.ReadByte() == 1;
            }
        }

        /// <summary>
        /// Copies status, all four flags and the ID from a first-form message, adding only the
        /// stream name.
        /// </summary>
        public CardStatusVB20MsgV2(string streamName, CardStatusVB20MsgV1 msg)
            : this(
                streamName,
                msg.CardStatus,
                msg.JpgDataPresent,
                msg.AudioDataPresent,
                msg.LogDataPresent,
                msg.VideoDataPresent,
                msg.ID
                )
        {
        }

        public CardStatusVB20MsgV2(
            string streamName,
            CardStatus status,
            bool jpgPresent,
            bool audioPresent,
            bool logPresent,
            bool videoPresent
            )
            : this(streamName, status, jpgPresent, audioPresent, logPresent, videoPresent, ushort.MaxValue)
        {
        }

        public CardStatusVB20MsgV2(
            string streamName,
            CardStatus status,
            bool jpgPresent,
            bool audioPresent,
            bool logPresent,
            bool videoPresent,
            ushort messageId
            )
            : base(VB20Type.CardStatus, 2, messageId)
        {
            StreamName = streamName;
            CardStatus = status;
            JpgDataPresent = jpgPresent;
            AudioDataPresent = audioPresent;
            LogDataPresent = logPresent;
            VideoDataPresent = videoPresent;
        }

        public string StreamName { get; private set; }

        public CardStatus CardStatus { get; private set; }

        public bool JpgDataPresent { get; private set; }

        public bool AudioDataPresent { get; private set; }

        public bool VideoDataPresent { get; private set; }

        public bool LogDataPresent { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            // A null or empty name is written as a zero length, which the reader turns into an
            // empty string.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(0)
                    );
            }
            else
            {
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(StreamName.Length)
                    );
                writer.Write(
                    System.Text.Encoding.ASCII.GetBytes(StreamName)
                    );
            }

            writer.Write((byte)CardStatus);
            writer.Write((byte)(JpgDataPresent ? 1 : 0));
            writer.Write((byte)(AudioDataPresent ? 1 : 0));
            writer.Write((byte)(LogDataPresent ? 1 : 0));
            writer.Write((byte)(VideoDataPresent ? 1 : 0));
        }

        public override string ToString()
        {
            return string.Format(
                "CardStatusVB20MsgV2: ID={0}, Stream={1}, Status={2} Jpg={3} Audio={4} Log={5} Video={6}",
                ID,
                StreamName,
                CardStatus,
                JpgDataPresent,
                AudioDataPresent,
                LogDataPresent,
                VideoDataPresent
                );
        }
    }
}
