/*
 * Round-trip tests for the comms message library. Each MsgCase pairs a message built with its
 * public constructor with the factory expected to parse it back. MsgAssert.RoundTrip writes the
 * message, checks the length-prefixed form, parses the bytes back, and compares the result by
 * class, by public property values (through SameValues' reflection walk) and by the bytes it
 * writes again. CommsEncoderMsgTests feeds every encoder message type to EncoderMsg.Create,
 * including passthrough, VB20 and alert server messages. It also checks that null, empty, unknown
 * and cut-short bytes give null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using Melledor.StreamingServer.Comms.Common;
using Melledor.StreamingServer.Comms.Common.AlertServer;
using Melledor.StreamingServer.Comms.Common.Passthrough;
using Melledor.StreamingServer.Comms.Common.PTT;
using Melledor.StreamingServer.Comms.Common.VB20;
using Melledor.StreamingServer.Comms.Encoder;
using Melledor.StreamingServer.Comms.Encoder.UDP;
using Xunit;

namespace DesktopCapture.Tests
{
	/// <summary>
	/// One row of a round trip theory: a message built with its public constructor
	/// and the library factory that must parse its bytes back.
	/// </summary>
	public sealed class MsgCase
	{
		/// <summary>
		/// Used only by ToString.
		/// </summary>
		private readonly string _factoryName;
		private readonly string _note;

		public MsgCase(CommsMsg message, string factoryName, Func<byte[], CommsMsg> factory, string note = null)
		{
			Message = message;
			Factory = factory;
			_factoryName = factoryName;
			_note = note;
		}

		public CommsMsg Message { get; private set; }

		public Func<byte[], CommsMsg> Factory { get; private set; }

		public override string ToString()
		{
			// For example, "AlertServerMsg (no id) via AlertServerMsg.Create".
			return Message.GetType().Name + (_note == null ? "" : " (" + _note + ")") + " via " + _factoryName;
		}
	}

	/// <summary>
	/// Round trip checks shared by the comms message tests.
	/// </summary>
	public static class MsgAssert
	{
		/// <summary>
		/// Writes the message, parses it back with the factory and checks the result is the same
		/// class with the same public property values and writes the same bytes again; also checks
		/// that GetAsBytes(true) is a 4-byte big-endian length followed by the GetAsBytes() bytes.
		/// </summary>
		public static void RoundTrip(MsgCase msgCase)
		{
			CommsMsg sent = msgCase.Message;
			byte[] bytes = sent.GetAsBytes();

			// For a 10-byte message this gives 14 bytes, starting 00 00 00 0A.
			byte[] framed = sent.GetAsBytes(true);
			Assert.Equal(bytes.Length + 4, framed.Length);
			// NetworkToHostOrder turns the big-endian prefix back into a plain int, so the check
			// holds whatever the host's byte order.
			Assert.Equal(bytes.Length, IPAddress.NetworkToHostOrder(BitConverter.ToInt32(framed, 0)));
			Assert.Equal(bytes, framed.Skip(4).ToArray());

			// The factory gets the bytes without the 4-byte prefix.
			CommsMsg received = msgCase.Factory(bytes);
			Assert.NotNull(received);
			// The received object must be exactly the sent class; a subclass or base class fails.
			Assert.IsType(sent.GetType(), received);
			SameValues(sent, received, sent.GetType().Name);
			// Writing the bytes again catches state that the property comparison cannot see, such
			// as fields with no public getter.
			Assert.Equal(bytes, received.GetAsBytes());
		}

		/// <summary>
		/// Compares public readable properties recursively: collections element by element,
		/// values (primitives, enums, strings, DateTime, TimeSpan) with Equals. Null and empty
		/// strings or collections count as equal, the wire does not tell them apart.
		/// </summary>
		public static void SameValues(object expected, object actual, string path)
		{
			if (expected == null || actual == null)
			{
				// A null string and "" pass, as do null and an empty list, but null against a
				// non-empty value fails.
				Assert.True(IsEmpty(expected) && IsEmpty(actual), string.Format("{0}: expected <{1}> but got <{2}>", path, expected ?? "null", actual ?? "null"));
				return;
			}

			Type type = expected.GetType();
			// These are compared whole with Equals; any other struct falls through to the property
			// walk below.
			if (type.IsPrimitive || type.IsEnum || expected is string || expected is DateTime || expected is TimeSpan || expected is decimal)
			{
				Assert.True(expected.Equals(actual), string.Format("{0}: expected <{1}> but got <{2}>", path, expected, actual));
				return;
			}

			// Strings are enumerable too, so they must be handled by the value branch above before
			// this one. Byte arrays and lists are compared here item by item, with the index added
			// to the path in failure messages.
			if (expected is IEnumerable)
			{
				List<object> expectedItems = ((IEnumerable)expected).Cast<object>().ToList();
				List<object> actualItems = ((IEnumerable)actual).Cast<object>().ToList();
				Assert.True(expectedItems.Count == actualItems.Count, string.Format("{0}: expected {1} items but got {2}", path, expectedItems.Count, actualItems.Count));
				for (int i = 0; i < expectedItems.Count; i++)
				{
					SameValues(expectedItems[i], actualItems[i], path + "[" + i + "]");
				}
				return;
			}

			// Only public instance properties are walked; anything held elsewhere is covered by
			// the byte comparison in RoundTrip.
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				// Indexers are skipped because GetValue with no index arguments cannot read them;
				// write-only properties have no getter and are skipped too.
				if (property.GetGetMethod() != null && property.GetIndexParameters().Length == 0)
				{
					SameValues(property.GetValue(expected, null), property.GetValue(actual, null), path + "." + property.Name);
				}
			}
		}

		private static bool IsEmpty(object value)
		{
			return value == null || (value is string && ((string)value).Length == 0) || (value is IEnumerable && !((IEnumerable)value).Cast<object>().Any());
		}
	}

	public class CommsEncoderMsgTests
	{
		private const string FactoryName = "EncoderMsg.Create";

		public static IEnumerable<object[]> EncoderMessages()
		{
			// The method group is turned into a delegate once, and every row shares it.
			Func<byte[], CommsMsg> create = EncoderMsg.Create;
			CommsMsg[] messages =
			{
				new VideoStreamInfoMsg(V264VideoType.VideoTypePlayH265, 1920, 1080, 40, 1, 2),
				new AudioStreamInfoMsg(AudioMode.OPUSSTEREO, 2, 3),
				new PacketDataMsg(1, 0xFEDCBA98, new byte[] { 0, 0, 0, 1, 0x65, 0x88, 0x84, 0x21 }),
				new SIInitMsg(1, 3, new byte[] { 0x67, 0x42, 0xC0, 0x1E, 0x68, 0xCE }),
				new SIRequestMsg(),
				new StartSendingMsg(),
				new StopSendingMsg(),
				new ReStartSendingMsg(),
				new StoppedSendingMsg(),
				new StatusReportMsg(0xFFFFFF01),
				new StreamIdMsg("desktop/stream1"),
				new PingMsg(-123456, true),
				new XmlMsg("<stream name=\"desktop\" fps=\"25\"/>"),
				new ErrorMsg(ErrorCode.INVALID_LICENSE),
				new RawFrameIdMsg(3, 4000000000, -70000),
				new EncoderInfoMsg(5),
				new UdpSupportedMsg(50000, 0xABCD, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 }),
				new UdpStatusReportMsg(0x1234, 0xBEEF, new List<UdpChannelStatus> { new UdpChannelStatus(0, 0x0102, 7), new UdpChannelStatus(1, 0xF00D, 250) }),
				new UdpMissingPacketsMsg(2, 200, 0xCAFE, 7),
				new PTTInitMsg(3),
				new PTTDataMsg(new byte[] { 0xD5, 0x55, 0x54, 0xD4 }),
				new PTTRequestMsg(true),
				new PTTStatusMsg(PTTStatus.Busy),
			};
			foreach (CommsMsg message in messages)
			{
				// Each message becomes its own theory row, so one failing type does not hide the
				// others.
				yield return new object[] { new MsgCase(message, FactoryName, create) };
			}

			// bytes of the other families are handed on to their own factories
			yield return new object[] { new MsgCase(new SnapshotReqPtMsgV2("cam-01"), FactoryName, create, "passthrough") };
			yield return new object[] { new MsgCase(new SetAlarmOutputVB20MsgV4("cam-01", 2, true, 30, 0x1234), FactoryName, create, "VB20") };
			yield return new object[] { new MsgCase(new AlertServerMsg((byte)'E', "enc-7", new byte[] { 0x10, 0x2C, 0x30 }), FactoryName, create, "alert server") };
		}

		[Theory]
		[MemberData(nameof(EncoderMessages))]
		public void EncoderMessageRoundTrips(MsgCase msgCase)
		{
			MsgAssert.RoundTrip(msgCase);
		}

		public static IEnumerable<object[]> BadEncoderBytes()
		{
			// This is a ping request built with the one-argument constructor; below it is cut to
			// its first three bytes.
			byte[] ping = new PingMsg(42).GetAsBytes();
			byte[] packet = new PacketDataMsg(1, 1000, new byte[] { 1, 2, 3, 4 }).GetAsBytes();
			byte[] video = new VideoStreamInfoMsg(V264VideoType.VideoTypeSI, 640, 480, 40, 0, 1).GetAsBytes();
			yield return new object[] { "null", null };
			yield return new object[] { "empty", new byte[0] };
			yield return new object[] { "unknown type", new byte[] { 99, 0, 0, 0, 0 } };
			// The UDP protocol type is known, but its second byte (9) is not a UDP subtype that
			// the factory accepts.
			yield return new object[] { "unknown UDP protocol type", new byte[] { (byte)EncoderMsgType.UDP_PROTOCOL_MSG, 9, 0, 0 } };
			yield return new object[] { "truncated ping", ping.Take(3).ToArray() };
			// Dropping only the last payload byte checks that the factory checks the length rather
			// than reading past the end.
			yield return new object[] { "truncated packet data", packet.Take(packet.Length - 1).ToArray() };
			yield return new object[] { "truncated video stream info", video.Take(video.Length - 2).ToArray() };
		}

		[Theory]
		[MemberData(nameof(BadEncoderBytes))]
		public void EncoderMsgCreateRejectsBadBytes(string what, byte[] bytes)
		{
			// Null is required: if the factory threw instead, this theory row would fail.
			Assert.True(EncoderMsg.Create(bytes) == null, what);
		}
	}
}
