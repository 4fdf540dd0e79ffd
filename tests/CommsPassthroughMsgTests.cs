/*
 * Exercises the passthrough message types listed here with xUnit theories. PassthroughMessages
 * builds one MsgCase per message, pairing it with the factory expected to parse it: ClientCreate
 * for client-bound messages and EncoderCreate for encoder-bound ones. PassthroughMessageRoundTrips
 * hands each case to MsgAssert.RoundTrip. A separate theory shows that SocketBytesPtMsgV2 reports
 * its header fields only when its payload is long enough to hold them. BadPassthroughBytes
 * supplies null, empty, truncated, unknown and wrong-direction input, which both factories must
 * answer with null rather than a message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melledor.StreamingServer.Comms.Common;
using Melledor.StreamingServer.Comms.Common.Passthrough;
using Xunit;

namespace DesktopCapture.Tests
{
	public class CommsPassthroughMsgTests
	{
		/// <summary>
		/// Stream name shared by every message constructor here that takes a stream.
		/// </summary>
		private const string Stream = "cam-01";
		/// <summary>
		/// Image payload reused by the snapshot response messages; the round trip only needs these
		/// bytes to come back unchanged.
		/// </summary>
		private static readonly byte[] Jpeg = { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0xFF, 0xD9 };

		/// <summary>
		/// xUnit MemberData wants one object[] per row, so each helper wraps its MsgCase in a
		/// one-element array together with the factory's name and delegate.
		/// </summary>
		private static object[] Client(PassthroughMsg message)
		{
			return new object[] { new MsgCase(message, "PassthroughMsg.ClientCreate", PassthroughMsg.ClientCreate) };
		}

		/// <summary>
		/// Picking the wrong helper would send an encoder-bound message to ClientCreate, which, as
		/// the "encoder-bound message" row below shows, returns null.
		/// </summary>
		private static object[] Encoder(PassthroughMsg message)
		{
			return new object[] { new MsgCase(message, "PassthroughMsg.EncoderCreate", PassthroughMsg.EncoderCreate) };
		}

		public static IEnumerable<object[]> PassthroughMessages()
		{
			// The PTZ bytes are carried as an opaque array, so the round trip compares them byte
			// for byte.
			yield return Encoder(new PTZBytesReqPtMsgV1(new byte[] { 0xFF, 0x01, 0x00, 0x04, 0x20, 0x00, 0x25 }));
			yield return Client(new PTZBytesResPtMsgV1(new byte[] { 0xFF, 0x01, 0x00, 0x07, 0x00, 0x01, 0x09 }));
			yield return Encoder(new SnapshotReqPtMsgV1());
			yield return Encoder(new SnapshotReqPtMsgV2(Stream));
			yield return Client(new SnapshotResPtMsgV1(Jpeg));
			yield return Client(new SnapshotResPtMsgV2(Stream, Jpeg));
			yield return Encoder(new SignalStrengthReqPtMsgV1());
			yield return Encoder(new SignalStrengthReqPtMsgV2(Stream));
			// The four values are all different, so two fields written or read in swapped order
			// would change the result.
			yield return Client(new SignalStrengthResPtMsgV1(11, 22, 33, 87));
			yield return Client(new SignalStrengthResPtMsgV2(Stream, 12, 23, 34, 65));
			yield return Encoder(new CapabilitiesReqPtMsgV1());
			// Covers nested Input and Auxiliary arrays and the value 0x01020304, whose four bytes
			// all differ, so any byte-order mismatch in that field shows up.
			yield return Client(new CapabilitiesResPtMsgV1(true, false, 0x01020304, new[] { "High", "Low" }, 1,
				new[] { new CapabilitiesResPtMsgV1.Input(1, "Desktop"), new CapabilitiesResPtMsgV1.Input(7, "Window") }, 7,
				PtzTranslation.PelcoD, 3, 4, new[] { new CapabilitiesResPtMsgV1.Auxiliary(1, "Wiper"), new CapabilitiesResPtMsgV1.Auxiliary(2, "Lamp") }));
			yield return Encoder(new PTZReqPtMsgV1(4, 32, 16));
			yield return Encoder(new ProfileChangeReqPtMsgV1(2));
			yield return Encoder(new InputChangeReqPtMsgV1(7));
			yield return Encoder(new XmlPtMsgV1("<ptz><preset id=\"3\"/></ptz>"));
			// 70000 is above 65535, so this field only round-trips if it is wider than 16 bits.
			yield return Client(new ProfileOptionsPtMsgV1(true, false, 2, 70000, true));
			yield return Client(new EncoderTypePtMsgV1(Stream, EncoderType.Android));
			yield return Client(new CycleInputOptionsPtMsgV1(true, 15));
			yield return Encoder(new InputSnapshotReqPtMsgV1(7));
			yield return Client(new InputSnapshotResPtMsgV1(7, Jpeg));
			yield return Encoder(new StreamTextPtMsgV1("Gate 3 - north"));
			// V1 goes to the encoder and V2 to the client, each carrying ASCII request or response
			// text.
			yield return Encoder(new SocketBytesPtMsgV1(Encoding.ASCII.GetBytes("GET / HTTP/1.0\r\n\r\n")));
			yield return Client(new SocketBytesPtMsgV2(Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\n")));
			yield return Encoder(new DataSaverPtMsgV1(true));
			yield return Client(new EncryptionStatusOrSetMsgV1(EncryptionStatusEnum.On, "server.pub"));
			yield return Client(new EncryptionStatusOrSetMsgV2(Stream, EncryptionStatusEnum.Unknown, "server2.pub"));
			yield return Encoder(new EncryptionPublicKeyChangeReqPtMsgV1("server.pub", Encoding.ASCII.GetBytes("-----BEGIN PUBLIC KEY-----\nMIIB\n-----END PUBLIC KEY-----\n")));
			yield return Client(new SocketTunnelServicesPtMsgV1(new List<SocketTunnelService>
			{
				new SocketTunnelService { ServiceID = 1, ServiceType = 2, ServiceDescription = "Web UI" },
				new SocketTunnelService { ServiceID = 9, ServiceType = 1, ServiceDescription = "SSH" },
			}, Stream));
			// ServiceID 70000 only appears in the V2 service list; the V1 list stays with small
			// IDs.
			yield return Client(new SocketTunnelServicesPtMsgV2(new List<SocketTunnelService2>
			{
				new SocketTunnelService2 { ServiceID = 70000, ServiceType = 2, ServiceDescription = "Web UI" },
				new SocketTunnelService2 { ServiceID = 443, ServiceType = 3, ServiceDescription = "HTTPS" },
			}, Stream));
			yield return Encoder(new FramedZoomPtMsgV1(10, 20, 630, 470));
			yield return Client(new CCUIDPtMsgV1(42, Stream));
			yield return Encoder(new PtzLockReqPtMsgV1(enLockRequestType.unlock));
			yield return Client(new PtzLockStatusPtMsgV1(enPtzLockStatus.busy));
			yield return Encoder(new PresetsPtMsgV1(2, 5, "Gate"));
		}

		/// <summary>
		/// Runs once per PassthroughMessages row, so a failing message type shows up as its own
		/// case.
		/// </summary>
		[Theory]
		[MemberData(nameof(PassthroughMessages))]
		public void PassthroughMessageRoundTrips(MsgCase msgCase)
		{
			MsgAssert.RoundTrip(msgCase);
		}

		/// <summary>
		/// The header is 13 bytes: a four-byte service number, a one-byte cmd, then four-byte
		/// target and myid. With 13 bytes they read as 1, 2, 3 and 4 (big-endian). At 12 bytes the
		/// header is incomplete, so only the byte count is reported.
		/// </summary>
		[Theory]
		[InlineData(12, "SocketBytesPtMsgV2: Bytes=12")]
		[InlineData(13, "SocketBytesPtMsgV2: servicenumber=1 cmd=2 target=3 myid=4 Bytes=13")]
		public void SocketBytesV2ReadsItsHeaderOnlyWhenItIsWhole(int length, string expected)
		{
			// Take(length) cuts the same header either to a whole header or to one byte short of
			// it.
			byte[] bytes = new byte[] { 0, 0, 0, 1, 2, 0, 0, 0, 3, 0, 0, 0, 4 }.Take(length).ToArray();
			// Serializes the message, parses it back with ClientCreate and compares ToString,
			// whose output shows whether the header was parsed.
			Assert.Equal(expected, PassthroughMsg.ClientCreate(new SocketBytesPtMsgV2(bytes).GetAsBytes()).ToString());
		}

		/// <summary>
		/// Each row holds a label, whether ClientCreate (true) or EncoderCreate (false) is used,
		/// and the bytes to parse.
		/// </summary>
		public static IEnumerable<object[]> BadPassthroughBytes()
		{
			byte[] signal = new SignalStrengthResPtMsgV1(11, 22, 33, 87).GetAsBytes();
			byte[] zoom = new FramedZoomPtMsgV1(10, 20, 630, 470).GetAsBytes();
			// Cloned so that zoom itself stays valid for the truncated and wrong-direction rows.
			byte[] unknownVersion = (byte[])zoom.Clone();
			// The byte at index 2 is the one treated as the version, and 9 is not a version the
			// factory knows.
			unknownVersion[2] = 9;
			// Null input is given to both factories.
			yield return new object[] { "null", true, null };
			yield return new object[] { "null", false, null };
			yield return new object[] { "empty", true, new byte[0] };
			// Each message is cut one byte short of its full encoding, one row per factory.
			yield return new object[] { "truncated", true, signal.Take(signal.Length - 1).ToArray() };
			yield return new object[] { "truncated", false, zoom.Take(zoom.Length - 1).ToArray() };
			// Right message class and version 1, but 200 is not a known message type.
			yield return new object[] { "unknown type", false, new byte[] { (byte)CommsMsgType.PASS_THROUGH_V2_MSG, 200, 1, 0, 0 } };
			yield return new object[] { "unknown version", false, unknownVersion };
			// Zoom is an encoder-bound message, so the client factory must refuse it even though
			// the bytes are intact.
			yield return new object[] { "encoder-bound message", true, zoom };
		}

		[Theory]
		[MemberData(nameof(BadPassthroughBytes))]
		public void PassthroughFactoriesRejectBadBytes(string what, bool isClient, byte[] bytes)
		{
			// Rejection means returning null, not throwing; the label names the failing row.
			Assert.True((isClient ? PassthroughMsg.ClientCreate(bytes) : PassthroughMsg.EncoderCreate(bytes)) == null, what);
		}
	}
}
