using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Represents an Advanced Playback Mode VB20 Message V1
	/// </summary>
	public class AdvancedPlaybackVB20MsgV1 : VB20Msg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg, IServerToEncoderMsg, ISupportStreamName
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class using a binary reader
		/// </summary>
		/// <param name="reader">Binary reader containing message data</param>
		public AdvancedPlaybackVB20MsgV1(BinaryReader reader) : base(reader)
		{
			//Extract the Stream Name from the mesage data. It is prepended with an int that holds the length of the string.
			// Only if it is > 0, we can convert it to an ASCII string.
			var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			// A length of zero or below reads no bytes and gives an empty name. Every field after
			// this is read in the same order WriteBytes writes it, so the two must change
			// together.
			StreamName = length > 0
						? Encoding.ASCII.GetString(reader.ReadBytes(length))
						: string.Empty;
			// The mode is a single byte and the cast does not check that the value is a defined
			// AdvancedPlaybackMode.
			PlaybackMode = (AdvancedPlaybackMode)reader.ReadByte();
			// The year is a 16-bit big-endian value. Month through second follow as one byte each,
			// 7 bytes in all.
			Year = IPAddress.NetworkToHostOrder(reader.ReadInt16());
			Month = reader.ReadByte();
			Day = reader.ReadByte();
			Hour = reader.ReadByte();
			Minute = reader.ReadByte();
			Second = reader.ReadByte();
			// The last three bytes are optional so that a shorter message ending at Second still
			// parses. Each one checks the remaining length on its own, so a message carrying only
			// the channel id gets speed 1/1. This needs a stream whose Length and Position can be
			// read.
			ChannelId = (reader.BaseStream.Position < reader.BaseStream.Length) ? reader.ReadByte() : (byte)0; // optional channel id 
			// Defaults of 1 and 1 match what the chained constructors pass when no speed is given.
			SpeedNumerator = (reader.BaseStream.Position < reader.BaseStream.Length) ? reader.ReadByte() : (byte)1; // optional command speed numerator
			SpeedDenominator = (reader.BaseStream.Position < reader.BaseStream.Length) ? reader.ReadByte() : (byte)1;; // optional command speed denominator
		}
		
		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the advanced playback applies to</param>
		public AdvancedPlaybackVB20MsgV1(string streamName) : this(streamName, AdvancedPlaybackMode.Off)
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the advanced playback applies to</param>
		/// <param name="playbackMode">The advanced playback mode</param>
		public AdvancedPlaybackVB20MsgV1(string streamName, AdvancedPlaybackMode playbackMode) : this(streamName, playbackMode, DateTime.MinValue)
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the advanced playback applies to</param>
		/// <param name="playbackMode">The advanced playback mode</param>
		/// <param name="datetime">The date and time</param>
		public AdvancedPlaybackVB20MsgV1(string streamName, AdvancedPlaybackMode playbackMode, DateTime datetime) : this(streamName, playbackMode, datetime, 0)
		{

		}


		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the advanced playback applies to</param>
		/// <param name="playbackMode">The advanced playback mode</param>
		/// <param name="datetime">The date and time</param>
		/// <param name="channelId">The channel id of the encoder</param>
		public AdvancedPlaybackVB20MsgV1(string streamName, AdvancedPlaybackMode playbackMode, DateTime datetime, byte channelId) : this(streamName, playbackMode, datetime, channelId, 1, 1)
		{

		}

		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the advanced playback applies to</param>
		/// <param name="playbackMode">The advanced playback mode</param>
		/// <param name="datetime">The date and time</param>
		/// <param name="channelId">The channel id of the encoder</param>
		/// <param name="speedDenominator">command speed denominator</param>
		/// <param name="speedNumerator">command speed numerator</param>
		public AdvancedPlaybackVB20MsgV1(string streamName, AdvancedPlaybackMode playbackMode, DateTime datetime, byte channelId, byte speedNumerator, byte speedDenominator)
			: this(streamName, playbackMode, datetime, channelId, speedNumerator, speedDenominator, UInt16.MaxValue)
		{ }

		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the advanced playback applies to</param>
		/// <param name="playbackMode">The advanced playback mode</param>
		/// <param name="datetime">The date and time</param>
		/// <param name="channelId">The channel id of the encoder</param>
		/// <param name="speedDenominator">command speed denominator</param>
		/// <param name="speedNumerator">command speed numerator</param>
		/// <param name="messageId">The message id of the message</param>
		public AdvancedPlaybackVB20MsgV1(string streamName, AdvancedPlaybackMode playbackMode, DateTime datetime, byte channelId, byte speedNumerator, byte speedDenominator, ushort messageId)
			: this(streamName, playbackMode, (short)datetime.Year, (byte)datetime.Month, (byte)datetime.Day, (byte)datetime.Hour, (byte)datetime.Minute, (byte)datetime.Second, channelId, speedNumerator, speedDenominator, messageId)
		{
		}

		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the advanced playback applies to</param>
		/// <param name="playbackMode">The advanced playback mode</param>
		/// <param name="year">The playback year that the video should start at</param>
		/// <param name="month">The playback month that the video should start at</param>
		/// <param name="day">The playback day that the video should start at</param>
		/// <param name="hour">The playback hour that the video should start at</param>
		/// <param name="minute">The playback minute that the video should start at</param>
		/// <param name="second">The playback second that the video should start at</param>
		public AdvancedPlaybackVB20MsgV1(string streamName, AdvancedPlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second)
			: this(streamName, playbackMode, year, month, day, hour, minute, second, 0)
		{
		}

		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the advanced playback applies to</param>
		/// <param name="playbackMode">The advanced playback mode</param>
		/// <param name="year">The playback year that the video should start at</param>
		/// <param name="month">The playback month that the video should start at</param>
		/// <param name="day">The playback day that the video should start at</param>
		/// <param name="hour">The playback hour that the video should start at</param>
		/// <param name="minute">The playback minute that the video should start at</param>
		/// <param name="second">The playback second that the video should start at</param>
		/// <param name="channelId">The channel id of the encoder</param>
		public AdvancedPlaybackVB20MsgV1(string streamName, AdvancedPlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second, byte channelId)
			: this(streamName, playbackMode, year, month, day, hour, minute, second, channelId, 1, 1)
		{
		}

		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the advanced playback applies to</param>
		/// <param name="playbackMode">The advanced playback mode</param>
		/// <param name="year">The playback year that the video should start at</param>
		/// <param name="month">The playback month that the video should start at</param>
		/// <param name="day">The playback day that the video should start at</param>
		/// <param name="hour">The playback hour that the video should start at</param>
		/// <param name="minute">The playback minute that the video should start at</param>
		/// <param name="second">The playback second that the video should start at</param>
		/// <param name="channelId">The channel id of the encoder</param>
		/// <param name="speedDenominator">command speed denominator</param>
		/// <param name="speedNumerator">command speed numerator</param>
		public AdvancedPlaybackVB20MsgV1(string streamName, AdvancedPlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second, byte channelId, byte speedNumerator, byte speedDenominator)
			: this(streamName, playbackMode, year, month, day, hour, minute, second, channelId, speedNumerator, speedDenominator, UInt16.MaxValue)
		{ }


		/// <summary>
		/// Initializes a new instance of the AdvancedPlaybackVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the advanced playback applies to</param>
		/// <param name="playbackMode">The advanced playback mode</param>
		/// <param name="year">The playback year that the video should start at</param>
		/// <param name="month">The playback month that the video should start at</param>
		/// <param name="day">The playback day that the video should start at</param>
		/// <param name="hour">The playback hour that the video should start at</param>
		/// <param name="minute">The playback minute that the video should start at</param>
		/// <param name="second">The playback second that the video should start at</param>
		/// <param name="channelId">The channel id of the encoder</param>
		/// <param name="speedDenominator">command speed denominator</param>
		/// <param name="speedNumerator">command speed numerator</param>
		/// <param name="messageId">The message id of the message</param>
		public AdvancedPlaybackVB20MsgV1(string streamName, AdvancedPlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second, byte channelId, byte speedNumerator, byte speedDenominator, ushort messageId)
			: base(VB20Type.AdvancedPlayback, 1, messageId)
		{
			// The constructor chain supplies the defaults: mode Off, DateTime.MinValue (written as
			// year 1, month 1, day 1, 00:00:00), channel 0, speed 1/1, and message id
			// UInt16.MaxValue (65535). No field is range-checked here, so the ranges in the
			// property comments are not enforced. When a DateTime is passed in, only whole seconds
			// are kept.
			StreamName = streamName;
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
		#endregion

		#region Properties
		/// <summary>
		/// Gets the stream name the advanced playback applies to
		/// </summary>
		public string StreamName { get; private set; }

		/// <summary>
		/// Gets the playback mode
		/// </summary>
		public AdvancedPlaybackMode PlaybackMode { get; private set; }

		/// <summary>
		/// Gets or sets the Year that the video should start at
		/// Year expressed as YYYY
		/// </summary>
		public short Year { get; set; }

		/// <summary>
		/// Gets or sets the Month that the video should start at
		/// Month is 1-12
		/// </summary>
		public byte Month { get; set; }

		/// <summary>
		/// Gets or sets the Day Of Month that the video should start at
		/// Day is 1-31
		/// </summary>
		public byte Day { get; set; }

		/// <summary>
		/// Gets or sets the Hour that the video should start at
		/// Hour is 0-23
		/// </summary>
		public byte Hour { get; set; }

		/// <summary>
		/// Gets or sets the Minute that the video should start at
		/// Minute is 0-59
		/// </summary>
		public byte Minute { get; set; }

		/// <summary>
		/// Gets or sets the Second that the video should start at
		/// Second is 0-59
		/// </summary>
		public byte Second { get; set; }

		/// <summary>
		/// Gets or sets the Channel Id
		/// Optional parameter. Default value is 0.
		/// </summary>
		public byte ChannelId { get; set; }

		/// <summary>
		/// Gets or sets command speed numerator
		/// Optional parameter. Default value is 1.
		/// </summary>
		public byte SpeedNumerator { get; set; }

		/// <summary>
		/// Gets or sets command speed denominator
		/// Optional parameter. Default value is 1.
		/// </summary>
		public byte SpeedDenominator { get; set; }

		#endregion

		#region Methods
		/// <summary>
		/// Writes the comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		protected override void WriteBytes(BinaryWriter writer)
		{
			// The base header comes first, then the fields in exactly the order the reader
			// constructor expects.
			base.BaseGetAsBytes(writer);
			if (string.IsNullOrEmpty(StreamName))
			{
				// Null and empty names both go out as length 0, and the reader turns that into an
				// empty string.
				writer.Write(IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				// ASCII gives one byte per char, so the char count equals the byte count of the
				// name that follows.
				writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
				writer.Write(Encoding.ASCII.GetBytes(StreamName));
			}
			// Written as one byte, so any enum value above 255 would be truncated.
			writer.Write((byte)PlaybackMode);
			// The short overload keeps the year to 2 big-endian bytes, matching the ReadInt16 in
			// the reader.
			writer.Write(IPAddress.HostToNetworkOrder(Year));
			writer.Write(Month);
			writer.Write(Day);
			writer.Write(Hour);
			writer.Write(Minute);
			writer.Write(Second);
			// All three trailing bytes are always written, even though the reader treats them as
			// optional.
			writer.Write(ChannelId);
			writer.Write(SpeedNumerator);
			writer.Write(SpeedDenominator);
		}


		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="AdvancedPlaybackVB20MsgV1"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="AdvancedPlaybackVB20MsgV1"/>.</returns>
		public override string ToString()
		{
			// The date is shown in day/month/year order with zero padding, for example 07/03/0001
			// for day 7, month 3, year 1.
			return string.Format("AdvancedPlaybackVB20MsgV1: Stream={0}, PlaybackMode={1}, DateTime={2:00}/{3:00}/{4:0000} {5:00}:{6:00}:{7:00} ChannelId={8} Speed={9}/{10}",
				StreamName, PlaybackMode, Day, Month, Year, Hour, Minute, Second, ChannelId, SpeedNumerator, SpeedDenominator);
		}
		#endregion
	}
}
