/*
 * Requests playback, in version 1 form. It carries a PlaybackMode byte and, for mode On, a start
 * time, a channel and a speed given as a numerator and a denominator. WriteBytes always writes
 * every field after the mode: a big-endian 16-bit year, single bytes for month, day, hour, minute
 * and second, then channel, speed numerator and speed denominator. The reader constructor reads
 * those fields only when the mode is On. Otherwise it fills them from DateTime.MinValue, with
 * channel 0 and speed 1/1. Every public constructor chains down to the last one.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.Net;
    using System;
    using System.IO;

    public class SetPlaybackReqVB20MsgV1 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg
    {
        #region Private Constructor
        public SetPlaybackReqVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // The mode byte decides how much of the body is read. For any mode other than On, the
            // date, channel and speed bytes that WriteBytes sends are left unread in the stream.
            PlaybackMode = (PlaybackMode)reader.ReadByte();

            if (PlaybackMode == PlaybackMode.On)
            {
                // The year takes two big-endian bytes, so the bytes 00 01 give year 1. Month, day,
                // hour, minute and second follow as one byte each, in that order.
                Year = IPAddress.NetworkToHostOrder(reader.ReadInt16());
                Month = reader.ReadByte();
                Day = reader.ReadByte();
                Hour = reader.ReadByte();
                Minute = reader.ReadByte();
                Second = reader.ReadByte();
                // Each trailing field is read only if bytes remain. A message that stops after
                // Second still parses, with channel 0 and speed 1/1. One that stops after the
                // channel keeps that channel and gets speed 1/1.
                ChannelId = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadByte() : (byte)0;
                SpeedNumerator = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadByte() : (byte)1;
                SpeedDenominator = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadByte() : (byte)1;
            }
            else
            {
                // DateTime.MinValue gives year 1, month 1, day 1 and 00:00:00. A message whose
                // mode is not On therefore reports 01/01/0001 00:00:00.
                var minTime = DateTime.MinValue;
                Year = (short)minTime.Year;
                Month = (byte)minTime.Month;
                Day = (byte)minTime.Day;
                Hour = (byte)minTime.Hour;
                Minute = (byte)minTime.Minute;
                Second = (byte)minTime.Second;
                ChannelId = 0;
                SpeedNumerator = 1;
                SpeedDenominator = 1;
            }
        }
        #endregion Private Constructor

        #region Public Constructor
        /// <summary>
        /// Builds an Off request with the minimum date, channel 0, speed 1/1 and ID 0xFFFF.
        /// </summary>
        public SetPlaybackReqVB20MsgV1()
            : this(PlaybackMode.Off)
        {
        }
        public SetPlaybackReqVB20MsgV1(PlaybackMode playbackMode)
            : this(playbackMode, DateTime.MinValue)
        {
        }
        public SetPlaybackReqVB20MsgV1(PlaybackMode playbackMode, DateTime datetime)
            : this(playbackMode, datetime, 0)
        {
        }
        public SetPlaybackReqVB20MsgV1(PlaybackMode playbackMode, DateTime datetime, byte channelId)
            : this(playbackMode, datetime, channelId, 1, 1)
        {
        }
        public SetPlaybackReqVB20MsgV1(PlaybackMode playbackMode, DateTime datetime, byte channelId, byte speedNumerator, byte speedDenominator)
            : this(playbackMode, datetime, channelId, speedNumerator, speedDenominator, 0xFFFF)
        {
        }
        /// <summary>
        /// Splits the DateTime into its parts. Years 1 to 9999 fit in a short, and anything below
        /// seconds, such as milliseconds, is dropped.
        /// </summary>
        public SetPlaybackReqVB20MsgV1(PlaybackMode playbackMode, DateTime datetime, byte channelId, byte speedNumerator, byte speedDenominator, ushort messageId)
            : this(playbackMode, (short)datetime.Year, (byte)datetime.Month, (byte)datetime.Day,
                (byte)datetime.Hour, (byte)datetime.Minute, (byte)datetime.Second, channelId,
                speedNumerator, speedDenominator, messageId)
        {
        }
        /// <summary>
        /// These overloads take the date already split into parts and fill channel 0, speed 1/1 and
        /// ID 0xFFFF where those are not given.
        /// </summary>
        public SetPlaybackReqVB20MsgV1(PlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second)
            : this(playbackMode, year, month, day, hour, minute, second, 0)
        {
        }
        public SetPlaybackReqVB20MsgV1(PlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second, byte channelId)
            : this(playbackMode, year, month, day, hour, minute, second, channelId, 1, 1)
        {
        }
        public SetPlaybackReqVB20MsgV1(PlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second, byte channelId, byte speedNumerator, byte speedDenominator)
            : this(playbackMode, year, month, day, hour, minute, second, channelId, speedNumerator, speedDenominator, 0xFFFF)
        {
        }
        /// <summary>
        /// All other constructors end here. The values are stored as given, with no range check, so
        /// a month of 13 is kept as is.
        /// </summary>
        public SetPlaybackReqVB20MsgV1(PlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second, byte channelId, byte speedNumerator, byte speedDenominator, ushort messageId)
            : base(VB20Type.SetPlayback, 1, messageId)
        {
            PlaybackMode = playbackMode;
            Year = year;
            Month = month;
            Day = day;
            Hour = hour;
            Minute = minute;
            Second = second;
            ChannelId = channelId;
            SpeedNumerator = speedNumerator;
            SpeedDenominator = speedDenominator;
        }
        #endregion Public Constructor

        #region Public Methods and Properties
        public PlaybackMode PlaybackMode { get; private set; }
        public short Year { get; private set; }
        public byte Month { get; private set; }
        public byte Day { get; private set; }
        public byte Hour { get; private set; }
        public byte Minute { get; private set; }
        public byte Second { get; private set; }
        public byte ChannelId { get; private set; }
        public byte SpeedNumerator { get; private set; }
        public byte SpeedDenominator { get; private set; }
        
        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write((byte)PlaybackMode);
            // The short overload of HostToNetworkOrder is used, so exactly two big-endian bytes go
            // out for the year.
            writer.Write(IPAddress.HostToNetworkOrder(Year));
			writer.Write(Month); 
			writer.Write(Day); 
			writer.Write(Hour);
			writer.Write(Minute); 
			writer.Write(Second); 
			// Channel and speed bytes are always written, even though the reader looks for them
			// only in On mode.
			writer.Write(ChannelId);
            writer.Write(SpeedNumerator);
            writer.Write(SpeedDenominator);
        }

        public override string ToString()
        {
			// Prints the date as day/month/year with zero padding, such as 01/01/0001 00:00:00 for
			// the defaults, and the speed as numerator/denominator, such as 1/1. The message ID is
			// not included.
			return string.Format("SetPlaybackReqVB20MsgV1: PlaybackMode={0} DateTime={1:00}/{2:00}/{3:0000} {4:00}:{5:00}:{6:00} ChannelId={7} Speed={8}/{9}",
				PlaybackMode, Day, Month, Year, Hour, Minute, Second, ChannelId, SpeedNumerator, SpeedDenominator);
        }
        #endregion Public Methods and Properties
    }
}
