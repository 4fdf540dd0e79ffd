/*
 * Answers a date and time request in version 1 form, with a flag and the date as text. The body is
 * one flag byte, then the date string in ASCII running to the end of the data with no length
 * prefix.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.Text;
    using System.IO;
    
    public class DateTimeResVB20MsgV1 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
    {
        #region Private Constructor
        internal DateTimeResVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // Any nonzero byte counts as true here, while WriteBytes only ever sends 1 or 0.
            NTPServerUsed=reader.ReadByte()!=0;
            // The date text is every byte left in the underlying stream, so that stream must hold
            // this message alone.
            DateString = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }
        #endregion Private Constructor

        #region Public Constructor
        public DateTimeResVB20MsgV1(bool ntpServerUsed, string dateString)
            : this(ntpServerUsed, dateString, 0xFFFF)
        {
        }
        public DateTimeResVB20MsgV1(bool ntpServerUsed, string dateString, ushort messageId)
            : base(VB20Type.GetDateTime, 1, messageId)
        {
            NTPServerUsed = ntpServerUsed;
            DateString = dateString;
        }
        #endregion Public Constructor

        #region Public Methods and Properties
        public bool NTPServerUsed { get; private set; }
        public string DateString { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write((byte)(NTPServerUsed?1:0));
            // DateString is written with no length or terminator. The read side relies on it being
            // the last field, and it must be non-null here.
            writer.Write(Encoding.ASCII.GetBytes(DateString));
        }

        public override string ToString()
        {
            return string.Format("DateTimeResVB20MsgV1: ID={0}, NTPServerUsed={1}, DateString={2}", ID, NTPServerUsed, DateString);
        }
        #endregion Public Methods and Properties
    }
}
