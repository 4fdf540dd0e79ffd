namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Same layout as SetPlaybackReqVB20MsgV1, but with type SetVMDPlayback and no speed fields.
	/// After the mode byte, only when On, come a big-endian year, five date bytes and an optional
	/// channel byte.
	/// </summary>
	public class SetVMDPlaybackReqVB20MsgV1 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg
	{
		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV1"/> message from the specified <see cref="BinaryReader"/>.
		/// </summary>
		public SetVMDPlaybackReqVB20MsgV1(System.IO.BinaryReader reader) : base(reader)
		{
			// Any byte value is cast to PlaybackMode; only On leads to reading the date fields.
			PlaybackMode = (PlaybackMode)reader.ReadByte();

			if (PlaybackMode == PlaybackMode.On)
			{
				// Year is a big-endian 16-bit value, so bytes 07 E8 give 2024.
				Year = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt16());
				Month = reader.ReadByte();
				Day = reader.ReadByte();
				Hour = reader.ReadByte();
				Minute = reader.ReadByte();
				Second = reader.ReadByte();
				// The channel byte is optional and read only while the base stream has data left,
				// so the stream must support Position and Length. The check is against the end of
				// the whole stream, not of this message. A missing byte gives channel 0, the
				// default of the short constructors.
				ChannelId = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadByte() : (byte)0;
			}
			else
			{
				// When the mode is not On, nothing after the mode byte is read. Fields take
				// DateTime.MinValue parts, 1/1/1 00:00:00, and channel 0. These match what a
				// constructor given DateTime.MinValue stores.
				Year = (short)System.DateTime.MinValue.Year;
				Month = (byte)System.DateTime.MinValue.Month;
				Day = (byte)System.DateTime.MinValue.Day;
				Hour = (byte)System.DateTime.MinValue.Hour;
				Minute = (byte)System.DateTime.MinValue.Minute;
				Second = (byte)System.DateTime.MinValue.Second;
				ChannelId = 0;
			}
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV1"/> message with playback off and with an auto generated message ID.
		/// </summary>
		public SetVMDPlaybackReqVB20MsgV1() : this(PlaybackMode.Off)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV1"/> message with the specified playback mode and with an auto generated message ID.
		/// </summary>
		/// <param name="playbackMode">The playback mode</param>
		public SetVMDPlaybackReqVB20MsgV1(PlaybackMode playbackMode) : this(playbackMode, System.DateTime.MinValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV1"/> message with the specified values and with an auto generated message ID.
		/// </summary>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="datetime">The DateTime to playback to</param>
		public SetVMDPlaybackReqVB20MsgV1(PlaybackMode playbackMode, System.DateTime datetime) : this(playbackMode, datetime, 0)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV1"/> message with the specified values and with an auto generated message Id.
		/// </summary>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="datetime">The date and time of the playback</param>
		/// <param name="channelId">The channel Id</param>
		public SetVMDPlaybackReqVB20MsgV1(PlaybackMode playbackMode, System.DateTime datetime, byte channelId) : this(playbackMode, datetime, channelId, ushort.MaxValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV1"/> message with the specified values and with the specified message Id.
		/// </summary>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="datetime">The date and time of the playback</param>
		/// <param name="channelId">The channel Id</param>
		/// <param name="messageId">The message ID</param>
		public SetVMDPlaybackReqVB20MsgV1(PlaybackMode playbackMode, System.DateTime datetime, byte channelId, ushort messageId) : this(playbackMode, (short)datetime.Year, (byte)datetime.Month, (byte)datetime.Day, (byte)datetime.Hour, (byte)datetime.Minute, (byte)datetime.Second, channelId, messageId)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV1"/> message with the specified values and with an auto generated message Id.
		/// </summary>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="year">The year</param>
		/// <param name="month">The month</param>
		/// <param name="day">The day</param>
		/// <param name="hour">The hour</param>
		/// <param name="minute">The minute</param>
		/// <param name="second">The second</param>
		public SetVMDPlaybackReqVB20MsgV1(PlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second) : this(playbackMode, year, month, day, hour, minute, second, 0)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV1"/> message with the specified values and with an auto generated message Id.
		/// </summary>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="year">The year</param>
		/// <param name="month">The month</param>
		/// <param name="day">The day</param>
		/// <param name="hour">The hour</param>
		/// <param name="minute">The minute</param>
		/// <param name="second">The second</param>
		/// <param name="channelId">The channel Id</param>
		public SetVMDPlaybackReqVB20MsgV1(PlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second, byte channelId) : this(playbackMode, year, month, day, hour, minute, second, channelId, ushort.MaxValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV1"/> message with the specified values and with the specified message Id.
		/// </summary>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="year">The year</param>
		/// <param name="month">The month</param>
		/// <param name="day">The day</param>
		/// <param name="hour">The hour</param>
		/// <param name="minute">The minute</param>
		/// <param name="second">The second</param>
		/// <param name="channelId">The channel Id</param>
		/// <param name="messageId">Message ID</param>
		public SetVMDPlaybackReqVB20MsgV1(PlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second, byte channelId, ushort messageId) : base(VB20Type.SetVMDPlayback, 1, messageId)
		{
			// Values are stored as given, with no range checks on month, day, hour, minute or
			// second.
			PlaybackMode = playbackMode;
			Year = year;
			Month = month;
			Day = day;
			Hour = hour;
			Minute = minute;
			Second = second;
			ChannelId = channelId;
		}

		/// <summary>
		/// Gets the playback mode.
		/// </summary>
		public PlaybackMode PlaybackMode { get; private set; }

		/// <summary>
		/// Gets the Year value.
		/// </summary>
		public short Year { get; private set; }

		/// <summary>
		/// Gets the Month value.
		/// </summary>
		public byte Month { get; private set; }

		/// <summary>
		/// Gets the Day value.
		/// </summary>
		public byte Day { get; private set; }

		/// <summary>
		/// Gets the Hour value.
		/// </summary>
		public byte Hour { get; private set; }

		/// <summary>
		/// Gets the Minute value.
		/// </summary>
		public byte Minute { get; private set; }

		/// <summary>
		/// Gets the Second value.
		/// </summary>
		public byte Second { get; private set; }

		/// <summary>
		/// Gets the Channel ID.
		/// </summary>
		public byte ChannelId { get; private set; }

		/// <summary>
		/// Writes the bytes that make up this object to the specified <see cref="BinaryWriter"/>.
		/// </summary>
		protected override void WriteBytes(System.IO.BinaryWriter writer)
		{
			BaseGetAsBytes(writer);
			// Date and channel bytes are written whatever the mode, in the order the reader takes
			// them when the mode is On.
			writer.Write((byte)PlaybackMode);
			// Network (big-endian) order, so 2024 = 0x07E8 goes out as 07 E8.
			writer.Write(System.Net.IPAddress.HostToNetworkOrder(Year));
			writer.Write(Month);
			writer.Write(Day);
			writer.Write(Hour);
			writer.Write(Minute);
			writer.Write(Second);
			// No speed bytes follow here, unlike SetPlaybackReqVB20MsgV1; the channel is the last
			// byte.
			writer.Write(ChannelId);
		}

		/// <summary>
		/// Processes the contents of the message and returns a human readable representation of the message
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Day comes first, with zero padding. For example, 5 March 2024 14:07:09 prints as
			// 05/03/2024 14:07:09.
			return string.Format("SetVMDPlaybackReqVB20MsgV1: PlaybackMode={0} DateTime={1:00}/{2:00}/{3:0000} {4:00}:{5:00}:{6:00} ChannelId={7}", PlaybackMode, Day, Month, Year, Hour, Minute, Second, ChannelId);
		}
	}

	/// <summary>
	/// Named-stream form of SetVMDPlaybackReqVB20MsgV1, passing 2 to the base where V1 passes 1. A
	/// length-prefixed name comes before the mode byte, and the rest of the layout is the same.
	/// </summary>
	public class SetVMDPlaybackReqVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
	{
		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV2"/> message from the specified <see cref="BinaryReader"/>.
		/// </summary>
		public SetVMDPlaybackReqVB20MsgV2(System.IO.BinaryReader reader) : base(reader)
		{
			// The name length is a 32-bit count in network (big-endian) order. Zero or negative
			// reads no bytes and leaves the name empty.
			int cameraNameLength = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
			StreamName = cameraNameLength > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes(cameraNameLength)) : string.Empty;

			// Any byte value is accepted as the mode; only On leads to reading the date fields.
			PlaybackMode = (PlaybackMode)reader.ReadByte();

			if (PlaybackMode == PlaybackMode.On)
			{
				// Year is a big-endian 16-bit value, so bytes 07 E8 give 2024.
				Year = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt16());
				Month = reader.ReadByte();
				Day = reader.ReadByte();
				Hour = reader.ReadByte();
				Minute = reader.ReadByte();
				Second = reader.ReadByte();
				// The channel byte is optional and read only while the base stream has data left.
				// The stream must support Position and Length, and the check is against the end of
				// the whole stream. A missing byte gives channel 0.
				ChannelId = reader.BaseStream.Position < reader.BaseStream.Length ? reader.ReadByte() : (byte)0;
			}
			else
			{
				// When the mode is not On, only the mode byte is read. Fields take
				// DateTime.MinValue parts, 1/1/1 00:00:00, with channel 0.
				Year = (short)System.DateTime.MinValue.Year;
				Month = (byte)System.DateTime.MinValue.Month;
				Day = (byte)System.DateTime.MinValue.Day;
				Hour = (byte)System.DateTime.MinValue.Hour;
				Minute = (byte)System.DateTime.MinValue.Minute;
				Second = (byte)System.DateTime.MinValue.Second; 
				ChannelId = 0;
			}
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV2"/> message with the specified stream name, playback off and with an auto generated message ID.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		public SetVMDPlaybackReqVB20MsgV2(string streamName) : this(streamName, PlaybackMode.Off)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV2"/> message with the specified playback mode and with an auto generated message ID.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="playbackMode">The playback mode</param>
		public SetVMDPlaybackReqVB20MsgV2(string streamName, PlaybackMode playbackMode) : this(streamName, playbackMode, System.DateTime.MinValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV2"/> message with the specified values and with an auto generated message ID.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="datetime">The DateTime to playback to</param>
		public SetVMDPlaybackReqVB20MsgV2(string streamName, PlaybackMode playbackMode, System.DateTime datetime) : this(streamName, playbackMode, datetime, 0)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV2"/> message with the specified values and with an auto generated message Id.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="datetime">The date and time of the playback</param>
		/// <param name="channelId">The channel Id</param>
		public SetVMDPlaybackReqVB20MsgV2(string streamName, PlaybackMode playbackMode, System.DateTime datetime, byte channelId) : this(streamName, playbackMode, datetime, channelId, ushort.MaxValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV2"/> message with the specified values and with the specified message Id.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="datetime">The date and time of the playback</param>
		/// <param name="channelId">The channel Id</param>
		/// <param name="messageId">The message ID</param>
		public SetVMDPlaybackReqVB20MsgV2(string streamName, PlaybackMode playbackMode, System.DateTime datetime, byte channelId, ushort messageId) : this(streamName, playbackMode, (short)datetime.Year, (byte)datetime.Month, (byte)datetime.Day, (byte)datetime.Hour, (byte)datetime.Minute, (byte)datetime.Second, channelId, messageId)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV2"/> message with the specified values and with an auto generated message Id.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="year">The year</param>
		/// <param name="month">The month</param>
		/// <param name="day">The day</param>
		/// <param name="hour">The hour</param>
		/// <param name="minute">The minute</param>
		/// <param name="second">The second</param>
		public SetVMDPlaybackReqVB20MsgV2(string streamName, PlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second) : this(streamName, playbackMode, year, month, day, hour, minute, second, 0)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV2"/> message with the specified values and with an auto generated message Id.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="year">The year</param>
		/// <param name="month">The month</param>
		/// <param name="day">The day</param>
		/// <param name="hour">The hour</param>
		/// <param name="minute">The minute</param>
		/// <param name="second">The second</param>
		/// <param name="channelId">The channel Id</param>
		public SetVMDPlaybackReqVB20MsgV2(string streamName, PlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second, byte channelId) : this(streamName, playbackMode, year, month, day, hour, minute, second, channelId, ushort.MaxValue)
		{
		}

		/// <summary>
		/// Constructs a <see cref="SetVMDPlaybackReqVB20MsgV2"/> message with the specified values and with the specified message Id.
		/// </summary>
		/// <param name="streamName">The stream name</param>
		/// <param name="playbackMode">The playback mode</param>
		/// <param name="year">The year</param>
		/// <param name="month">The month</param>
		/// <param name="day">The day</param>
		/// <param name="hour">The hour</param>
		/// <param name="minute">The minute</param>
		/// <param name="second">The second</param>
		/// <param name="channelId">The channel Id</param>
		/// <param name="messageId">Message ID</param>
		public SetVMDPlaybackReqVB20MsgV2(string streamName, PlaybackMode playbackMode, short year, byte month, byte day, byte hour, byte minute, byte second, byte channelId, ushort messageId) : base(VB20Type.SetVMDPlayback, 2, messageId)
		{
			// Values are stored as given, with no range checks.
			StreamName = streamName;
			PlaybackMode = playbackMode;
			Year = year;
			Month = month;
			Day = day;
			Hour = hour;
			Minute = minute;
			Second = second;
			ChannelId = channelId;
		}

		/// <summary>
		/// Gets the stream name.
		/// </summary>
		public string StreamName { get; private set; }

		/// <summary>
		/// Gets the playback mode.
		/// </summary>
		public PlaybackMode PlaybackMode { get; private set; }

		/// <summary>
		/// Gets the Year value.
		/// </summary>
		public short Year { get; private set; }

		/// <summary>
		/// Gets the Month value.
		/// </summary>
		public byte Month { get; private set; }

		/// <summary>
		/// Gets the Day value.
		/// </summary>
		public byte Day { get; private set; }

		/// <summary>
		/// Gets the Hour value.
		/// </summary>
		public byte Hour { get; private set; }

		/// <summary>
		/// Gets the Minute value.
		/// </summary>
		public byte Minute { get; private set; }

		/// <summary>
		/// Gets the Second value.
		/// </summary>
		public byte Second { get; private set; }

		/// <summary>
		/// Gets the Channel ID.
		/// </summary>
		public byte ChannelId { get; private set; }

		/// <summary>
		/// Writes the bytes that make up this object to the specified <see cref="BinaryWriter"/>.
		/// </summary>
		protected override void WriteBytes(System.IO.BinaryWriter writer)
		{
			BaseGetAsBytes(writer);

			// Null and empty names both go out as length 0, so a null name reads back as empty.
			// The literal 0 is an int, so four bytes are written, matching the reader's Int32.
			if (string.IsNullOrEmpty(StreamName))
			{
				writer.Write(System.Net.IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				// ASCII gives one byte per character, with non-ASCII characters sent as '?', so
				// the character count equals the bytes written. For example, "cam1" is 00 00 00 04
				// followed by four bytes.
				writer.Write(System.Net.IPAddress.HostToNetworkOrder(StreamName.Length));
				writer.Write(System.Text.Encoding.ASCII.GetBytes(StreamName));
			}

			// Date and channel bytes are written whatever the mode, in the order the reader takes
			// them when the mode is On.
			writer.Write((byte)PlaybackMode);
			// Network (big-endian) order, so 2024 = 0x07E8 goes out as 07 E8.
			writer.Write(System.Net.IPAddress.HostToNetworkOrder(Year));
			writer.Write(Month);
			writer.Write(Day);
			writer.Write(Hour);
			writer.Write(Minute);
			writer.Write(Second);
			writer.Write(ChannelId);
		}

		/// <summary>
		/// Processes the contents of the message and returns a human readable representation of the message
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Day comes first, with zero padding, for example 05/03/2024 14:07:09.
			return string.Format("SetVMDPlaybackReqVB20MsgV2: Stream={0}, PlaybackMode={1}, DateTime={2:00}/{3:00}/{4:0000} {5:00}:{6:00}:{7:00} ChannelId={8}", StreamName, PlaybackMode, Day, Month, Year, Hour, Minute, Second, ChannelId);
		}
	}
}
