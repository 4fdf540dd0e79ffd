/*
 * Round-trips AlertServerMsg through AlertServerMsg.Create using the shared MsgAssert.RoundTrip,
 * once with a type and id and once without. It also checks that Create returns null for null,
 * empty, cut-short and other-family bytes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Melledor.StreamingServer.Comms.Common;
using Melledor.StreamingServer.Comms.Common.AlertServer;
using Xunit;

namespace DesktopCapture.Tests
{
	public class CommsAlertServerMsgTests
	{
		public static IEnumerable<object[]> AlertServerMessages()
		{
			yield return new object[] { new MsgCase(new AlertServerMsg((byte)'E', "enc-7", Encoding.ASCII.GetBytes("ALARM,3,ON")), "AlertServerMsg.Create", AlertServerMsg.Create) };
			// The note only changes how the row is named; the message is built with the
			// payload-only constructor.
			yield return new object[] { new MsgCase(new AlertServerMsg(Encoding.ASCII.GetBytes("PING")), "AlertServerMsg.Create", AlertServerMsg.Create, "no id") };
		}

		[Theory]
		[MemberData(nameof(AlertServerMessages))]
		public void AlertServerMessageRoundTrips(MsgCase msgCase)
		{
			MsgAssert.RoundTrip(msgCase);
		}

		public static IEnumerable<object[]> BadAlertServerBytes()
		{
			byte[] alert = new AlertServerMsg((byte)'E', "enc-7", new byte[] { 1, 2 }).GetAsBytes();
			yield return new object[] { "null", null };
			yield return new object[] { "empty", new byte[0] };
			yield return new object[] { "no id terminator", alert.Take(5).ToArray() };
			// The leading byte belongs to another message family, so the alert server factory must
			// refuse it.
			yield return new object[] { "not an alert server message", new byte[] { (byte)CommsMsgType.VB20_MSG, (byte)'E', (byte)',', 1 } };
		}

		[Theory]
		[MemberData(nameof(BadAlertServerBytes))]
		public void AlertServerMsgCreateRejectsBadBytes(string what, byte[] bytes)
		{
			// The case name is the assertion message, so a failing row says which bad input got
			// through.
			Assert.True(AlertServerMsg.Create(bytes) == null, what);
		}
	}
}
