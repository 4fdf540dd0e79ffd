/*
 * Carries a set-date-time command. After the base header come the NTP flag and six date and time
 * bytes, then a protocol version byte and an encoder ID with a one-byte length prefix. The reader
 * treats the last two fields as optional, so shorter messages still parse with version 0 and an
 * empty encoder ID. WriteBytes always emits both fields.
 */
using System;
using System.IO;
using System.Text;


namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /***********************************************************************/
    /* SetDateTime
    (First Byte, 1=use NTP, 0=DO NOT use NTP) 
    (Second Byte = Year)
	(Third Byte = Month)
	(Fourth Byte = Day) 
	(Fifth Byte = Hour)
	(Sixth Byte = Minute)
	(Seventh Byte = Second) 
	 then protocol byte
    */
    /***********************************************************************/
    public class SetDateTimeVB20MsgV1 : VB20Msg, IClientToServerMsg, IServerToEncoderMsg
    {
        internal SetDateTimeVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            UseNTP = reader.ReadByte() == 0x01;
            Year = reader.ReadByte();
            Month = reader.ReadByte();
            Day = reader.ReadByte();
            Hour = reader.ReadByte();
            Minute = reader.ReadByte();
            Second = reader.ReadByte();

            // BinaryReader.ReadByte throws EndOfStreamException once the stream is exhausted.
            // Catching it here lets ProtocolVersion keep its default of 0.
            try
            {
                ProtocolVersion = reader.ReadByte();
            }
            catch
            {
                // Ignore protocol version byte
            }

            // If the stream ended at or before this point, the length read throws and EncoderId
            // falls back to an empty string. ReadBytes returns fewer bytes instead of throwing on
            // a short stream, and GetString decodes only the bytes actually read.
            try
            {
                byte encoderIdLen = reader.ReadByte();
                byte[] encoderIdBytes = reader.ReadBytes(encoderIdLen);
                EncoderId = Encoding.ASCII.GetString(encoderIdBytes, 0, encoderIdBytes.Length);
            }
            catch
            {
                // Ignore encoder ID bytes
                EncoderId = "";
            }
        }

        public SetDateTimeVB20MsgV1(bool useNTP, byte year, byte month, byte day, byte hour, byte minute, byte second) :
            this(useNTP, year, month, day, hour, minute, second, 0xFFFF)
        {
        }

        /// <summary>
        /// protocolVersion and encoderId default to 0 and an empty string, the same values the
        /// reader falls back to when the trailing fields are absent.
        /// </summary>
        public SetDateTimeVB20MsgV1(bool useNTP, byte year, byte month, byte day, byte hour, byte minute, byte second, ushort messageId,
            byte protocolVersion = 0, string encoderId = "")
            : base(VB20Type.SetDateTime, 0x01, messageId)
        {
            UseNTP = useNTP;
            Year = year;
            Month = month;
            Day = day;
            Hour = hour;
            Minute = minute;
            Second = second;
            ProtocolVersion = protocolVersion;
            EncoderId = encoderId;
        }

        public bool UseNTP { get; private set; }

        public byte Year { get; private set; }

        public byte Month { get; private set; }

        public byte Day { get; private set; }

        public byte Hour { get; private set; }

        public byte Minute { get; private set; }

        public byte Second { get; private set; }

        public byte ProtocolVersion { get; private set; }

        /// <summary>
        /// Unlike the other properties, this one has a public setter, so it can be changed before
        /// WriteBytes runs.
        /// </summary>
        public string EncoderId { get; set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write(UseNTP ? (byte)0x01 : (byte)0x00);
            writer.Write(Year);
            writer.Write(Month);
            writer.Write(Day);
            writer.Write(Hour);
            writer.Write(Minute);
            writer.Write(Second);
            writer.Write(ProtocolVersion);

            byte[] encoderId = Encoding.ASCII.GetBytes(EncoderId);
            // The length goes out as a single byte ahead of the ASCII bytes, matching the reader's
            // one-byte length read.
            writer.Write((byte)encoderId.Length);
            writer.Write(encoderId);
        }

        public override string ToString()
        {
            // Prints day before month and appends the protocol version and encoder ID after the
            // seconds, all colon separated. For example, day 5, month 3, year 24, 10:07:09,
            // version 1 and encoder "E1" print as 5/3/24 10:7:9:1:E1.
            return String.Format("SetDateTimeVB20MsgV1: ID={0}, UseNTP={1} DateTime={2}/{3}/{4} {5}:{6}:{7}:{8}:{9}",
                ID, UseNTP, Day, Month, Year, Hour, Minute, Second, ProtocolVersion, EncoderId);
        }
    }
}
