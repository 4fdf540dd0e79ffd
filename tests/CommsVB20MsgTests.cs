/*
 * Round-trips the VB20 messages listed here through VB20Msg.ClientCreate or VB20Msg.EncoderCreate.
 * It also checks how the factories handle a shortened SetDateTime encoding, payload checksums and
 * malformed input. VB20Messages builds one MsgCase per message, and the helpers attach an optional
 * note that tells apart rows sharing a type, such as the overloads built without dates.
 * ChecksummedMessages reuses some of those messages to show that a corrupted payload still parses
 * but reports ChecksumValid as false. BadVB20Bytes lists inputs the factories must answer with
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melledor.StreamingServer.Comms.Common;
using Melledor.StreamingServer.Comms.Common.VB20;
using Xunit;

namespace DesktopCapture.Tests
{
	public class CommsVB20MsgTests
	{
		/// <summary>
		/// The two bytes of 0x1234 differ, so an id read with its bytes swapped would come back as
		/// 0x3412 instead.
		/// </summary>
		private const ushort Id = 0x1234;
		private const string Stream = "cam-01";
		/// <summary>
		/// Start and End differ in every date and time field, and none of those fields is zero, so
		/// a field written or read in the wrong position changes the value.
		/// </summary>
		private static readonly DateTime Start = new DateTime(2024, 2, 29, 23, 59, 58);
		private static readonly DateTime End = new DateTime(2024, 3, 1, 7, 8, 9);
		/// <summary>
		/// The first two names share a pattern and the third does not. The same array feeds every
		/// listing response and supplies names for the file requests.
		/// </summary>
		private static readonly string[] Files = { "20240229_235958_ch1.mp4", "20240301_000102_ch2.mp4", "events.log" };
		/// <summary>
		/// ASCII payload reused as file, config and image data, and as the checksummed content in
		/// ChecksummedMessages.
		/// </summary>
		private static readonly byte[] Payload = Encoding.ASCII.GetBytes("<config><profile name=\"High\" bitrate=\"2048\"/></config>");

		/// <summary>
		/// The note stays null for most rows and only labels rows whose message type appears more
		/// than once.
		/// </summary>
		private static object[] Client(VB20Msg message, string note = null)
		{
			return new object[] { new MsgCase(message, "VB20Msg.ClientCreate", VB20Msg.ClientCreate, note) };
		}

		/// <summary>
		/// Encoder-bound counterpart of Client, parsed with EncoderCreate.
		/// </summary>
		private static object[] Encoder(VB20Msg message, string note = null)
		{
			return new object[] { new MsgCase(message, "VB20Msg.EncoderCreate", VB20Msg.EncoderCreate, note) };
		}

		/// <summary>
		/// Most families appear in several numbered versions, and each version gets its own row
		/// because each has its own layout.
		/// </summary>
		public static IEnumerable<object[]> VB20Messages()
		{
			// V2 adds a stream, V3 an input number and name, and V4 both; the output-status family
			// below follows the same pattern.
			yield return Client(new AlarmInputStatusVB20MsgV1(AlarmInputStatus.On, Id));
			yield return Client(new AlarmInputStatusVB20MsgV2(Stream, AlarmInputStatus.Disabled, Id));
			yield return Client(new AlarmInputStatusVB20MsgV3(AlarmInputStatus.On, 3, "Door", Id));
			yield return Client(new AlarmInputStatusVB20MsgV4(Stream, AlarmInputStatus.On, 4, "Gate", Id));
			yield return Client(new AlarmOutputStatusVB20MsgV1(AlarmOutputStatus.On, Id));
			yield return Client(new AlarmOutputStatusVB20MsgV2(Stream, AlarmOutputStatus.Disabled, Id));
			yield return Client(new AlarmOutputStatusVB20MsgV3(AlarmOutputStatus.On, 5, "Siren", Id));
			yield return Client(new AlarmOutputStatusVB20MsgV4(Stream, AlarmOutputStatus.On, 6, "Lamp", Id));
			// V1 and V2 use a duration of 300, while V3 and V4 add an output number and use 70000,
			// which exceeds 16 bits.
			yield return Encoder(new SetAlarmOutputVB20MsgV1(true, 300, Id));
			yield return Encoder(new SetAlarmOutputVB20MsgV2(Stream, true, 300, Id));
			yield return Encoder(new SetAlarmOutputVB20MsgV3(2, true, 70000, Id));
			yield return Encoder(new SetAlarmOutputVB20MsgV4(Stream, 2, true, 70000, Id));
			yield return Encoder(new SetAudioRecordingVB20MsgV1(true, Id));
			yield return Encoder(new SetAudioRecordingVB20MsgV2(Stream, true, Id));
			yield return Client(new AudioRecordingStatusVB20MsgV1(AudioRecordingStatus.On, Id));
			yield return Client(new AudioRecordingStatusVB20MsgV2(Stream, AudioRecordingStatus.Disabled, Id));
			yield return Encoder(new SetJpgRecordingVB20MsgV1(true, Id));
			yield return Encoder(new SetJpgRecordingVB20MsgV2(Stream, true, Id));
			yield return Client(new JpgRecordingStatusVB20MsgV1(JpgRecordingStatus.NotRecording, Id));
			yield return Client(new JpgRecordingStatusVB20MsgV2(Stream, JpgRecordingStatus.Disabled, Id));
			yield return Encoder(new EjectCardVB20MsgV1(Id));
			yield return Encoder(new EjectCardVB20MsgV2(Stream, Id));
			// The four flags are set to different patterns in V1 and V2, so swapped or dropped
			// booleans would show.
			yield return Client(new CardStatusVB20MsgV1(CardStatus.Mounted, true, false, false, true, Id));
			yield return Client(new CardStatusVB20MsgV2(Stream, CardStatus.Disabled, false, true, true, false, Id));
			yield return Encoder(new DataFileListingReqVB20MsgV1(DataFileType.Event, Id));
			yield return Encoder(new DataFileListingReqVB20MsgV2(Stream, DataFileType.GPS, Id));
			// All four listing versions carry the same three names, so only layout differences
			// between versions are tested.
			yield return Client(new DataFileListingResVB20MsgV1(DataFileType.Video, Files, Id));
			yield return Client(new DataFileListingResVB20MsgV2(Stream, DataFileType.Video, Files, Id));
			yield return Client(new DataFileListingResVB20MsgV3(DataFileType.Audio, Files, Id));
			yield return Client(new DataFileListingResVB20MsgV4(Stream, DataFileType.Audio, Files, Id));
			yield return Encoder(new DataFileReqVB20MsgV1(DataFileType.Video, Files[0], Id));
			yield return Encoder(new DataFileReqVB20MsgV2(Stream, DataFileType.Log, Files[2], Id));
			yield return Client(new DataFileResVB20MsgV1(true, Payload, Id));
			// V2 and V4 add three numbers ahead of the payload, with distinct values so their
			// order is checked.
			yield return Client(new DataFileResVB20MsgV2(true, 1024, 3, 2, Payload, Id));
			yield return Client(new DataFileResVB20MsgV3(Stream, true, Payload, Id));
			yield return Client(new DataFileResVB20MsgV4(Stream, true, 1024, 3, 2, Payload, Id));
			// The GPS text contains many commas and must come back as one unchanged string.
			yield return Client(new GPSStatusVB20MsgV1("$GPRMC,235958,A,5130.00,N,00007.00,W,0.0,0.0,290224,,", Id));
			yield return Client(new GPSStatusVB20MsgV2(Stream, "$GPGGA,235958,5130.00,N,00007.00,W,1,08,0.9,45.0,M,,,,", Id));
			yield return Encoder(new SetConfigAsDefaultVB20MsgV1(Id));
			yield return Encoder(new SetConfigAsDefaultVB20MsgV2(Stream, Id));
			yield return Encoder(new RemoteResetVB20MsgV1(Id));
			yield return Encoder(new RemoteResetVB20MsgV2(Stream, Id));
			yield return Encoder(new RestoreDefaultConfigVB20MsgV1(Id));
			yield return Encoder(new RestoreDefaultConfigVB20MsgV2(Stream, Id));
			yield return Encoder(new GetConfigFileReqVB20MsgV1(ConfigFileType.Motion, Id));
			yield return Encoder(new GetConfigFileReqVB20MsgV2(Stream, ConfigFileType.IP_Camera, Id));
			yield return Client(new GetConfigFileResVB20MsgV1(ConfigFileType.Profiles, Payload, Id));
			yield return Client(new GetConfigFileResVB20MsgV2(Stream, ConfigFileType.Interface, Payload, Id));
			yield return Encoder(new SetConfigFileReqVB20MsgV1(ConfigFileType.Record, Payload, Id));
			yield return Encoder(new SetConfigFileReqVB20MsgV2(Stream, ConfigFileType.Operator, Payload, Id));
			yield return Client(new SetConfigFileResVB20MsgV1(true, Id));
			yield return Client(new SetConfigFileResVB20MsgV2(Stream, true, Id));
			// The encoder id "enc-7" is set here; the empty-id case has its own fact below.
			yield return Encoder(new SetDateTimeVB20MsgV1(true, 24, 2, 29, 23, 59, 58, Id, 2, "enc-7"));
			yield return Encoder(new SetHostAndWtcInfomationVB20MsgV1("https://rtc.example.net/enc-7/", Id));
			yield return Encoder(new DateTimeReqVB20MsgV1(Id));
			yield return Encoder(new DateTimeReqVB20MsgV2(Stream, Id));
			// The date and time travel as text rather than as separate fields.
			yield return Client(new DateTimeResVB20MsgV1(true, "29/02/2024 23:59:58", Id));
			yield return Client(new DateTimeResVB20MsgV2(Stream, true, "01/03/2024 07:08:09", Id));
			yield return Encoder(new DataFileCountReqVB20MsgV1(DataFileType.Log, Id));
			yield return Encoder(new DataFileCountReqVB20MsgV2(Stream, DataFileType.AudioOut, Id));
			// Counts of 70000 and 70001 exceed 65535, so the count field must be wider than 16
			// bits.
			yield return Client(new DataFileCountResVB20MsgV1(DataFileType.Audio, 70000, Id));
			yield return Client(new DataFileCountResVB20MsgV2(Stream, DataFileType.Jpg, 70001, Id));
			yield return Encoder(new AudioOutFileListingReqVB20MsgV1(Id));
			yield return Encoder(new AudioOutFileListingReqVB20MsgV2(Stream, Id));
			// V1 to V4 repeat the same list, differing only in stream and version.
			yield return Client(new AudioOutFileListingResVB20MsgV1(Files, Id));
			yield return Client(new AudioOutFileListingResVB20MsgV2(Stream, Files, Id));
			yield return Client(new AudioOutFileListingResVB20MsgV3(Files, Id));
			yield return Client(new AudioOutFileListingResVB20MsgV4(Stream, Files, Id));
			yield return Encoder(new StartAudioOutPlaybackVB20MsgV1("siren.wav", true, Id));
			yield return Encoder(new StartAudioOutPlaybackVB20MsgV2(Stream, "chime.wav", true, Id));
			yield return Client(new AudioOutputStatusVB20MsgV1(AudioOutputStatus.On, Id));
			yield return Client(new AudioOutputStatusVB20MsgV2(Stream, AudioOutputStatus.Disabled, Id));
			yield return Encoder(new StopAudioOutPlaybackVB20MsgV1(Id));
			yield return Encoder(new StopAudioOutPlaybackVB20MsgV2(Stream, Id));
			yield return Encoder(new DataFileDeleteReqVB20MsgV1(DataFileType.Jpg, "img_0001.jpg", Id));
			yield return Encoder(new DataFileDeleteReqVB20MsgV2(Stream, DataFileType.Video, Files[1], Id));
			// Each full-listing version appears twice: once with Start and End, and once through
			// the overload without dates. The note keeps the two rows apart.
			yield return Encoder(new DataFileFullListingReqVB20MsgV1(DataFileType.Video, Start, End, Id, 3));
			yield return Encoder(new DataFileFullListingReqVB20MsgV1(DataFileType.Video, Id, 3), "camera, no dates");
			yield return Encoder(new DataFileFullListingReqVB20MsgV2(Stream, DataFileType.Event, Start, End, Id, 4));
			yield return Encoder(new DataFileFullListingReqVB20MsgV2(Stream, DataFileType.Event, Id, 4), "camera, no dates");
			yield return Client(new DataFileFullListingResVB20MsgV1(DataFileType.Video, Files, Id));
			yield return Client(new DataFileFullListingResVB20MsgV2(Stream, DataFileType.Video, Files, Id));
			yield return Client(new DataFileFullListingResVB20MsgV3(DataFileType.Event, Files, Id));
			yield return Client(new DataFileFullListingResVB20MsgV4(Stream, DataFileType.Event, Files, Id));
			yield return Encoder(new SetPlaybackReqVB20MsgV1(PlaybackMode.On, Start, 2, 1, 4, Id));
			// Pause with DateTime.MinValue tests the no-date case; the note separates it from the
			// On row of the same type.
			yield return Encoder(new SetPlaybackReqVB20MsgV1(PlaybackMode.Pause, DateTime.MinValue, 0, 1, 1, Id), "pause, no date");
			yield return Encoder(new SetPlaybackReqVB20MsgV2(Stream, PlaybackMode.On, End, 3, 4, 1, Id));
			yield return Encoder(new SetVideoRecordingVB20MsgV1(true, Id));
			yield return Encoder(new SetVideoRecordingVB20MsgV2(Stream, true, Id));
			yield return Encoder(new SetVideoRecordingVB20MsgV3(Stream, 5, true, Id));
			yield return Client(new VideoRecordingStatusVB20MsgV1(VideoRecordingStatus.On, Id));
			yield return Client(new VideoRecordingStatusVB20MsgV2(Stream, VideoRecordingStatus.Disabled, Id));
			yield return Client(new AlarmEventStatusVB20MsgV1(AlarmEventStatus.On, Id));
			yield return Client(new AlarmEventStatusVB20MsgV2(Stream, AlarmEventStatus.Disabled, Id));
			yield return Client(new AlarmEventVB20MsgV1("29/02/2024 23:59:58 Input 3 On", Id));
			yield return Client(new AlarmEventVB20MsgV2(Stream, "01/03/2024 07:08:09 Input 4 Off", Id));
			// Alarm log entries reused by all four log response versions.
			string[] alarms = { "29/02/2024 23:59:58 Input 3 On", "01/03/2024 07:08:09 Input 3 Off" };
			yield return Encoder(new AlarmEventLogReqVB20MsgV1(Start, End, Id));
			yield return Encoder(new AlarmEventLogReqVB20MsgV2(Stream, Start, End, Id));
			yield return Client(new AlarmEventLogResVB20MsgV1(alarms, Id));
			yield return Client(new AlarmEventLogResVB20MsgV2(Stream, alarms, Id));
			yield return Client(new AlarmEventLogResVB20MsgV3(alarms, Id));
			yield return Client(new AlarmEventLogResVB20MsgV4(Stream, alarms, Id));
			yield return Encoder(new SetVMDPlaybackReqVB20MsgV1(PlaybackMode.On, Start, 2, Id));
			yield return Encoder(new SetVMDPlaybackReqVB20MsgV2(Stream, PlaybackMode.On, End, 3, Id));
			yield return Client(new NetworkStatusVB20MsgV1("wlan0 192.168.1.20 -61dBm", Id));
			yield return Client(new NetworkStatusVB20MsgV2(Stream, "eth0 10.0.0.7 up", Id));
			// The constructors take a byte, so the enum values are cast first.
			yield return Encoder(new FreezeBufferReqVB20MsgV1((byte)FreezeAction.Continue, Id));
			yield return Encoder(new FreezeBufferReqVB20MsgV2(Stream, (byte)FreezeAction.Stop, Id));
			yield return Client(new FreezeBufferResVB20MsgV1((byte)FreezeResponse.Busy, Id));
			yield return Client(new FreezeBufferResVB20MsgV2(Stream, (byte)FreezeResponse.Busy, Id));
			// The request's first value, 0x0102, has two different bytes; the response repeats the
			// request fields and adds two counters and the payload.
			yield return Encoder(new RawImageReqVB20MsgV1(0x0102, 10, 20, 630, 470, 320, 240, Id));
			yield return Encoder(new RawImageReqVB20MsgV2(Stream, 0x0304, 11, 21, 631, 471, 321, 241, Id));
			yield return Client(new RawImageResVB20MsgV1(0x0102, 10, 20, 630, 470, 320, 240, 3, 1, Payload, Id));
			yield return Client(new RawImageResVB20MsgV2(Stream, 0x0304, 11, 21, 631, 471, 321, 241, 4, 1, Payload, Id));
			yield return Client(new SoftwareVersionVB20MsgV1("1.3.19.7", Id));
			yield return Client(new SoftwareVersionVB20MsgV2(Stream, "1.3.19.8", Id));
			yield return Client(new IPAddressVB20MsgV1("192.168.1.20", Id));
			yield return Client(new IPAddressVB20MsgV2(Stream, "10.0.0.7", Id));
			// Two channels with different numbers, names and statuses, so entries mixed up inside
			// the list would show.
			List<ChannelStatus> channels = new List<ChannelStatus>
			{
				new ChannelStatus(1, "Front", ChannelRecordingStatus.On),
				new ChannelStatus(2, "Rear", ChannelRecordingStatus.Disabled),
			};
			yield return Client(new ChannelStatusVB20MsgV1(channels, Id));
			yield return Client(new ChannelStatusVB20MsgV2(Stream, channels, Id));
			yield return Client(new PlaybackFileVB20MsgV1(Files[0], Id));
			yield return Client(new PlaybackFileVB20MsgV2(Stream, Files[1], Id));
			// Three event types form the filter shared by the delete request and the history
			// request.
			List<TriggeredEventTypes> filter = new List<TriggeredEventTypes> { TriggeredEventTypes.IO, TriggeredEventTypes.EncoderDisconnect, TriggeredEventTypes.Recording };
			yield return Encoder(new DeleteTriggeredEventsVB20MsgV1(Start, filter, Stream, Id));
			yield return Encoder(new HistoricEventsReqVB20MsgV1(Start, End, filter, Stream, Id));
			// The second entry has empty Info and InfoData, so empty strings must survive the
			// round trip too.
			List<HistoricEventInformationV1> history = new List<HistoricEventInformationV1>
			{
				new HistoricEventInformationV1 { EventTime = Start, EventType = TriggeredEventTypes.VMD, Source = "ch1", Info = "zone 2", InfoData = "area 35%" },
				new HistoricEventInformationV1 { EventTime = End, EventType = TriggeredEventTypes.EncoderConnect, Source = "enc-7", Info = "", InfoData = "" },
			};
			yield return Client(new HistoricEventsResVB20MsgV1(Stream, history, Id));
			yield return Encoder(new AddBookmarkVB20MsgV1(Stream, 90, "operator 3", "suspicious vehicle", Id));
			yield return Client(new TriggeredEventVB20MsgV1(Start, TriggeredEventTypes.ONVIF, "ch1", "motion", "cell 12|+2:30|1", Stream, Id));
			// A second TriggeredEvent row with a different type and a negative offset in its data
			// text; the note gives it a distinct case name.
			yield return Client(new TriggeredEventVB20MsgV1(End, TriggeredEventTypes.EncoderDisconnect, "enc-7", "link lost", "|-3:30|0", Stream, Id), "negative event type");
			yield return Encoder(new AdvancedPlaybackVB20MsgV1(Stream, AdvancedPlaybackMode.JumpBackward, Start, 2, 1, 4, Id));
			yield return Encoder(new CancelDownloadVB20MsgV1(Id));
			yield return Encoder(new CancelDownloadVB20MsgV2(Stream, Id));
			// The configuration is a JSON string with quotes and punctuation, carried as one text
			// value.
			yield return Encoder(new MobileApplicationConfigMsgV1("{\"server\":\"stream.example.net\",\"port\":5544}", Id));
		}

		[Theory]
		[MemberData(nameof(VB20Messages))]
		public void VB20MessageRoundTrips(MsgCase msgCase)
		{
			MsgAssert.RoundTrip(msgCase);
		}

		/// <summary>
		/// Checks that an encoding missing its last byte, produced with an empty encoder id, is
		/// still accepted.
		/// </summary>
		[Fact]
		public void SetDateTimeWithoutEncoderIdIsWrittenAgainWithAnEmptyOne()
		{
			// Built with an empty encoder id, so the encoding ends with whatever the writer emits
			// for that empty id.
			byte[] bytes = new SetDateTimeVB20MsgV1(true, 24, 2, 29, 23, 59, 58, Id, 2, "").GetAsBytes();
			// EncoderCreate must accept bytes one short of the full encoding instead of returning
			// null.
			CommsMsg received = VB20Msg.EncoderCreate(bytes.Take(bytes.Length - 1).ToArray());
			// Writing the parsed message again must produce the full original encoding, including
			// the dropped byte.
			Assert.Equal(bytes, received.GetAsBytes());
		}

		/// <summary>
		/// Only types that expose a ChecksumValid property may be listed, because the test looks it
		/// up by reflection.
		/// </summary>
		public static IEnumerable<object[]> ChecksummedMessages()
		{
			yield return Encoder(new SetConfigFileReqVB20MsgV1(ConfigFileType.Record, Payload, Id));
			yield return Encoder(new SetConfigFileReqVB20MsgV2(Stream, ConfigFileType.Operator, Payload, Id));
			yield return Client(new GetConfigFileResVB20MsgV1(ConfigFileType.Profiles, Payload, Id));
			yield return Client(new GetConfigFileResVB20MsgV2(Stream, ConfigFileType.Interface, Payload, Id));
			yield return Client(new DataFileResVB20MsgV1(true, Payload, Id));
			yield return Client(new DataFileResVB20MsgV3(Stream, true, Payload, Id));
			yield return Client(new DataFileListingResVB20MsgV1(DataFileType.Video, Files, Id));
			yield return Client(new DataFileListingResVB20MsgV2(Stream, DataFileType.Video, Files, Id));
			yield return Client(new DataFileFullListingResVB20MsgV1(DataFileType.Video, Files, Id));
			yield return Client(new DataFileFullListingResVB20MsgV2(Stream, DataFileType.Video, Files, Id));
			yield return Client(new AudioOutFileListingResVB20MsgV1(Files, Id));
			yield return Client(new AudioOutFileListingResVB20MsgV2(Stream, Files, Id));
		}

		[Theory]
		[MemberData(nameof(ChecksummedMessages))]
		public void CorruptPayloadFailsChecksum(MsgCase msgCase)
		{
			// The same array is parsed intact first and then corrupted in place.
			byte[] bytes = msgCase.Message.GetAsBytes();
			// The property is looked up on the original message's type and read from the parsed
			// result, so the factory must return that type. A type without ChecksumValid would
			// cause a NullReferenceException here.
			Assert.True((bool)msgCase.Message.GetType().GetProperty("ChecksumValid").GetValue(msgCase.Factory(bytes), null));

			// XOR with 0x5A always changes the last byte whatever its value, because 0x5A is not
			// zero.
			bytes[bytes.Length - 1] ^= 0x5A;
			CommsMsg corrupt = msgCase.Factory(bytes);
			// A checksum mismatch does not make the factory reject the message: it still returns
			// the same type.
			Assert.IsType(msgCase.Message.GetType(), corrupt);
			Assert.False((bool)corrupt.GetType().GetProperty("ChecksumValid").GetValue(corrupt, null));
		}

		/// <summary>
		/// Each row holds a label, whether ClientCreate (true) or EncoderCreate (false) is used,
		/// and the bytes to parse.
		/// </summary>
		public static IEnumerable<object[]> BadVB20Bytes()
		{
			byte[] setAlarm = new SetAlarmOutputVB20MsgV1(true, 300, Id).GetAsBytes();
			byte[] alarmStatus = new AlarmInputStatusVB20MsgV4(Stream, AlarmInputStatus.On, 4, "Gate", Id).GetAsBytes();
			// Cloned so that setAlarm stays intact for its truncated and wrong-direction rows.
			byte[] unknownVersion = (byte[])setAlarm.Clone();
			// The byte at index 2 is the one treated as the version; 9 is not a known version.
			unknownVersion[2] = 9;
			yield return new object[] { "null", true, null };
			yield return new object[] { "null", false, null };
			yield return new object[] { "empty", false, new byte[0] };
			// Only the first five bytes are kept, so no message body follows.
			yield return new object[] { "header only", false, setAlarm.Take(5).ToArray() };
			yield return new object[] { "truncated", false, setAlarm.Take(setAlarm.Length - 2).ToArray() };
			// The first 12 bytes of a V4 alarm status end partway through its stream and name
			// data.
			yield return new object[] { "truncated", true, alarmStatus.Take(12).ToArray() };
			// Right message class and version 1, but 200 is not a known type; 0x12 and 0x34 are
			// Id's two bytes.
			yield return new object[] { "unknown type", true, new byte[] { (byte)CommsMsgType.VB20_MSG, 200, 1, 0x12, 0x34, 1 } };
			yield return new object[] { "unknown version", false, unknownVersion };
			// Valid messages handed to the factory for the other direction must also yield null.
			yield return new object[] { "encoder-bound message", true, setAlarm };
			yield return new object[] { "client-bound message", false, alarmStatus };
		}

		[Theory]
		[MemberData(nameof(BadVB20Bytes))]
		public void VB20FactoriesRejectBadBytes(string what, bool isClient, byte[] bytes)
		{
			// Rejection means null, not an exception; the label identifies the row.
			Assert.True((isClient ? VB20Msg.ClientCreate(bytes) : VB20Msg.EncoderCreate(bytes)) == null, what);
		}
	}
}
