/*
 * Runs the encoder against a loopback listener that plays the server. The test accepts the
 * encoder's connection, reads length-framed messages from it and writes messages back. Each
 * encoder event handler only appends to a blocking collection, and Take drains these while pumping
 * messages. Pump, Send and Receive are internal so the main form tests reuse the same waiting,
 * framing and parsing. Each test starts capture with a profile pointing at this listener's port,
 * and Dispose disposes the encoder before closing the sockets and the owner control.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Melledor.StreamingServer.Comms.Common;
using Melledor.StreamingServer.Comms.Common.Passthrough;
using Melledor.StreamingServer.Comms.Common.PTT;
using Melledor.StreamingServer.Comms.Encoder;
using V264Filters.Interop;
using Xunit;

namespace DesktopCapture.Tests
{
	/// <summary>
	/// The encoder streaming to a server: the program's own Encoder (its V264 TCP sender) against a
	/// test-local listener that plays the Streaming Server with the comms library's factories.
	/// The encoder creates its owner's handle (SetNotifyWindow), so the sender's callbacks reach the
	/// events through BeginInvoke: the waits pump this thread's messages, as the main form's loop does.
	/// </summary>
	public class StreamingTests : IDisposable
	{
		/// <summary>
		/// Milliseconds used both as the limit for pumped waits and as the server stream's read
		/// timeout.
		/// </summary>
		private const int Timeout = 5000;

		/// <summary>
		/// Disposed last in Dispose, after the encoder that posts its callbacks to it.
		/// </summary>
		private readonly Control _owner = new Control();
		private readonly Encoder _encoder;
		private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
		/// <summary>
		/// Items are queued in the order the events fire, so a test can take them one by one and
		/// check the sequence.
		/// </summary>
		private readonly BlockingCollection<ServerStatusEventArgs> _statuses = new BlockingCollection<ServerStatusEventArgs>();
		private readonly BlockingCollection<byte[]> _messages = new BlockingCollection<byte[]>();
		private readonly BlockingCollection<PushToTalkStatus> _pttStatuses = new BlockingCollection<PushToTalkStatus>();
		private readonly BlockingCollection<byte[]> _pttMessages = new BlockingCollection<byte[]>();
		/// <summary>
		/// Set by StartAndAccept. A test that never connects leaves it null, which Dispose allows
		/// for.
		/// </summary>
		private TcpClient _server;

		public StreamingTests()
		{
			_listener.Start();
			_encoder = new Encoder(_owner);
			_encoder.ServerStatusChanged += (s, e) => _statuses.Add(e);
			_encoder.MessageReceived += (s, e) => _messages.Add(e.Payload);
			_encoder.PTTStatus += (s, e) => _pttStatuses.Add(e.Status);
			_encoder.PTTMessageReceived += (s, e) => _pttMessages.Add(e.Payload);
		}

		public void Dispose()
		{
			_encoder.Dispose();
			_server?.Close();
			_listener.Stop();
			_owner.Dispose();
		}

		[Fact]
		public void CaptureConnectsSendsStreamIdAndFollowsServerStartStop()
		{
			// Stream id "1" must arrive as the machine name plus "-1". The connect then raises
			// Connected with sending stopped until the server asks for it.
			NetworkStream server = StartAndAccept(((IPEndPoint)_listener.LocalEndpoint).Port);

			Assert.Equal(EncoderStatus.Encoding, _encoder.EncoderStatus);
			Assert.Equal(Environment.MachineName + "-1", Assert.IsType<StreamIdMsg>(Receive(server)).StreamId);
			ExpectStatus(ConnectionStatus.Connected, SendStatus.StopSending);

			// Each start or stop message from the server raises one status change that flips only
			// the send state.
			Send(server, new StartSendingMsg());
			ExpectStatus(ConnectionStatus.Connected, SendStatus.StartSending);
			Assert.Equal(SendStatus.StartSending, _encoder.SendStatus);

			Send(server, new StopSendingMsg());
			ExpectStatus(ConnectionStatus.Connected, SendStatus.StopSending);

			// After Stop, the encoder reports Disconnected and its socket is closed, so the
			// server-side read returns 0 bytes.
			_encoder.Stop();
			ExpectStatus(ConnectionStatus.Disconnected, SendStatus.StopSending);
			Assert.Equal(0, server.Read(new byte[1], 0, 1));
		}

		[Fact]
		public void CaptureWithoutServerStillEncodesAndStaysDisconnected()
		{
			// Starting and then stopping a listener gives a port that nobody listens on any more,
			// so the encoder's connect finds no server.
			var closed = new TcpListener(IPAddress.Loopback, 0);
			closed.Start();
			int port = ((IPEndPoint)closed.LocalEndpoint).Port;
			closed.Stop();

			_encoder.StartCapture(TestProfile(port));

			Assert.Equal(EncoderStatus.Encoding, _encoder.EncoderStatus);
			// Encoding still starts, but one second of pumping raises no status change, and
			// SendMessage returns false without a connection.
			Assert.False(Take(_statuses, out _, 1000), "no status change expected");
			Assert.Equal(ConnectionStatus.Disconnected, _encoder.ConnectionStatus);
			Assert.False(_encoder.SendMessage(new DataSaverPtMsgV1(true)));
		}

		[Fact]
		public void PassthroughMessagesAndPingsGoBothWays()
		{
			NetworkStream server = StartAndAccept(((IPEndPoint)_listener.LocalEndpoint).Port);
			Assert.IsType<StreamIdMsg>(Receive(server));

			var dataSaver = new DataSaverPtMsgV1(true);
			Send(server, dataSaver);
			// The payload raised must equal dataSaver.GetAsBytes(), the form without the argument
			// that Send passes, and it must parse back through EncoderCreate.
			Assert.True(Take(_messages, out byte[] received, Timeout), "MessageReceived not raised");
			Assert.Equal(dataSaver.GetAsBytes(), received);
			Assert.True(Assert.IsType<DataSaverPtMsgV1>(PassthroughMsg.EncoderCreate(received)).Enabled);

			Assert.True(_encoder.SendMessage(new DataSaverPtMsgV1(false)));
			Assert.False(Assert.IsType<DataSaverPtMsgV1>(Receive(server)).Enabled);

			// A ping from the server comes back with the same id and marked as a response.
			Send(server, new PingMsg(7));
			PingMsg pong = Assert.IsType<PingMsg>(Receive(server));
			Assert.Equal(7, pong.Id);
			Assert.True(pong.IsResponse);
		}

		[Fact]
		public void PushToTalkGoesBothWays()
		{
			NetworkStream server = StartAndAccept(((IPEndPoint)_listener.LocalEndpoint).Port);
			Assert.IsType<StreamIdMsg>(Receive(server));

			// Init, request and data calls each produce one framed message, read back in the order
			// sent, and the 320-byte data payload must arrive with its length unchanged.
			_encoder.SendPushToTalkInitMessage();
			Assert.Equal(0, Assert.IsType<PTTInitMsg>(Receive(server)).Codec);
			_encoder.SendPushToTalkRequest(true);
			Assert.True(Assert.IsType<PTTRequestMsg>(Receive(server)).Start);
			Assert.True(_encoder.SendPushToTalkData(new byte[320]));
			Assert.Equal(320, Assert.IsType<PTTDataMsg>(Receive(server)).Payload.Length);

			// The server's Busy status must surface as PushToTalkStatus.Busy, and inbound PTT data
			// is raised with its bytes as sent.
			Send(server, new PTTStatusMsg(PTTStatus.Busy));
			Assert.True(Take(_pttStatuses, out PushToTalkStatus pttStatus, Timeout), "PTTStatus not raised");
			Assert.Equal(PushToTalkStatus.Busy, pttStatus);

			Send(server, new PTTDataMsg(new byte[] { 1, 2, 3 }));
			Assert.True(Take(_pttMessages, out byte[] audio, Timeout), "PTTMessageReceived not raised");
			Assert.Equal(new byte[] { 1, 2, 3 }, audio);
		}

		/// <summary>
		/// Only the device, server address and stream id are set, and everything else keeps the
		/// profile defaults.
		/// </summary>
		private static Profile TestProfile(int port)
		{
			return new Profile("test")
			{
				VideoDeviceName = "Melledor Shared Memory Source",
				OutputServerHost = "127.0.0.1",
				OutputServerPort = port,
				OutputStreamId = "1",
			};
		}

		private NetworkStream StartAndAccept(int port)
		{
			_encoder.StartCapture(TestProfile(port));
			// Pending turns true once the encoder's connect reaches the listener, so
			// AcceptTcpClient returns at once instead of blocking.
			Assert.True(Pump(() => _listener.Pending(), Timeout), "the encoder did not connect");
			_server = _listener.AcceptTcpClient();
			NetworkStream stream = _server.GetStream();
			// With a read timeout, Receive fails after five seconds instead of hanging the run
			// when an expected message never comes.
			stream.ReadTimeout = Timeout;
			return stream;
		}

		private void ExpectStatus(ConnectionStatus connection, SendStatus send)
		{
			Assert.True(Take(_statuses, out ServerStatusEventArgs status, Timeout), "ServerStatusChanged not raised");
			Assert.Equal(connection, status.ConnectionStatus);
			Assert.Equal(send, status.SendStatus);
		}

		/// <summary>Waits for an event's item, pumping the messages that carry the events here.</summary>
		internal static bool Take<T>(BlockingCollection<T> items, out T item, int timeout)
		{
			// An out parameter cannot be used inside a lambda, so a captured local receives the
			// item and is copied out afterwards.
			T taken = default(T);
			bool found = Pump(() => items.TryTake(out taken), timeout);
			item = taken;
			return found;
		}

		/// <summary>Waits for a condition, pumping this thread's messages as the main form's loop does.</summary>
		internal static bool Pump(Func<bool> condition, int timeout)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// The condition is tested before the clock, so a condition that is already true
			// returns at once even with timeout 0. Each round then pumps pending messages and
			// sleeps 10 ms.
			while (!condition())
			{
				if (watch.ElapsedMilliseconds >= timeout)
					return false;
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
			return true;
		}

		internal static void Send(NetworkStream stream, CommsMsg message)
		{
			byte[] bytes = message.GetAsBytes(true);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>Reads one framed message and parses it as the server does.</summary>
		internal static CommsMsg Receive(NetworkStream stream)
		{
			byte[] prefix = ReadExactly(stream, 4);
			// The 4-byte prefix holds a big-endian length. For example, bytes 00 00 00 0C become
			// 12 after NetworkToHostOrder, and exactly that many payload bytes are then read.
			byte[] bytes = ReadExactly(stream, IPAddress.NetworkToHostOrder(BitConverter.ToInt32(prefix, 0)));
			CommsMsg message = EncoderMsg.Create(bytes);
			// A message that EncoderMsg.Create cannot parse fails the test here, not later at a
			// type check.
			Assert.NotNull(message);
			return message;
		}

		private static byte[] ReadExactly(NetworkStream stream, int count)
		{
			byte[] buffer = new byte[count];
			// Read may return fewer bytes than asked, so the loop continues until count bytes are
			// in. A return of 0 means the peer closed, which becomes EndOfStreamException.
			for (int done = 0, read; done < count; done += read)
			{
				read = stream.Read(buffer, done, count - done);
				if (read <= 0)
					throw new EndOfStreamException();
			}
			return buffer;
		}
	}
}
