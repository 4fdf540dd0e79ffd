/*
 * Drives a real main form against a loopback listener that stands in for the streaming server, and
 * reads back what the form's channel writes to shared memory through a second manager on the same
 * prefix. Each test instance gets its own listener on a port the OS chooses, its own temp profile
 * path and its own form. Dispose tears these down and deletes the channel settings file written
 * beside the profile path. Private fields of the form are reached by reflection. Every wait pumps
 * this thread's messages, because the form's callbacks arrive through the message loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Melledor.StreamingServer.Comms.Common.Passthrough;
using Melledor.StreamingServer.Comms.Common.VB20;
using Melledor.StreamingServer.Comms.Encoder;
using Melledor.VideoServer;
using Xunit;

namespace DesktopCapture.Tests
{
	/// <summary>
	/// The main form as the program runs it: the server's messages reach the engine and the video channel,
	/// and the channel feeds the shared memory "melledor1" that the profile's source reads.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		/// <summary>
		/// Port 0 lets the OS pick a free port. The profile reads the real port back from
		/// LocalEndpoint after Start has bound the listener.
		/// </summary>
		private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
		/// <summary>
		/// The GUID keeps each test instance's path distinct. Dispose deletes the .channel.xml file
		/// derived from this path.
		/// </summary>
		private readonly string _profileFile = Path.Combine(Path.GetTempPath(), "MainFormTests" + Guid.NewGuid().ToString("N") + ".xml");
		private readonly Profile _profile;
		private readonly MainForm _form;
		/// <summary>
		/// Opens the same prefix the channel writes to, so tests read image slot 1 and text slot 1
		/// as an outside consumer would.
		/// </summary>
		private readonly SharedMemoryManager _reader = new SharedMemoryManager("melledor");

		public MainFormTests()
		{
			_listener.Start();
			// A 64 x 48 frame at 10 fps keeps each frame small, and the port must be read here,
			// after the listener has started.
			_profile = new Profile("form")
			{
				VideoDeviceName = "Melledor Shared Memory Source", VideoDeviceWidth = 64, VideoDeviceHeight = 48, EncodingFramerate = 10,
				OutputServerPort = ((IPEndPoint)_listener.LocalEndpoint).Port, OutputStreamId = "1",
			};
			_form = new MainForm(_profile, _profileFile);
		}

		public void Dispose()
		{
			_form.Dispose();
			_reader.Dispose();
			_listener.Stop();
			// File.Delete does not throw when the file is absent, so this also works for tests
			// that never close the form.
			File.Delete(Path.ChangeExtension(_profileFile, ".channel.xml"));
		}

		private IVideoChannel Channel
		{
			// GetField returns null if MainForm has no private _channel field, and this getter
			// then throws.
			get { return (IVideoChannel)typeof(MainForm).GetField("_channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form); }
		}

		private ListBox Messages
		{
			get { return (ListBox)typeof(MainForm).GetField("_messageList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form); }
		}

		/// <summary>
		/// Fails the test with the given text when the condition is not true within five seconds of
		/// pumping.
		/// </summary>
		private static void WaitFor(Func<bool> condition, string what)
		{
			Assert.True(StreamingTests.Pump(condition, 5000), what);
		}

		[Fact]
		public void ServerMessagesReachTheEngineAndTheChannel()
		{
			// Start(true) makes the form connect to the listener. The test accepts that connection
			// and expects the stream id as the first message.
			_form.Start(true);
			WaitFor(() => _listener.Pending(), "the encoder did not connect");
			TcpClient client = _listener.AcceptTcpClient();
			NetworkStream server = client.GetStream();
			Assert.IsType<StreamIdMsg>(StreamingTests.Receive(server));

			StreamingTests.Send(server, new DataSaverPtMsgV1(true));
			// DataAvailable turns true once the form sends the data saver state back, and the
			// parsed reply must keep Enabled as sent.
			WaitFor(() => server.DataAvailable, "the data saver state was not reported");
			Assert.True(Assert.IsType<DataSaverPtMsgV1>(StreamingTests.Receive(server)).Enabled);

			StreamingTests.Send(server, new StreamTextPtMsgV1("on air"));
			string text = null;
			// Text slot 1 is polled until it holds the text the server sent, which shows the form
			// passed it on into shared memory.
			WaitFor(() => _reader.GetTextReader(1).ReadText(out text) && text == "on air", "the stream text did not reach melledor1text");

			StreamingTests.Send(server, new TriggeredEventVB20MsgV1(DateTime.Now, TriggeredEventTypes.IO, "input 1", "alarm", "", "stream", 1));
			// The triggered IO event must switch the channel into event recording, read here
			// through the concrete channel type.
			WaitFor(() => ((VideoChannel)Channel).EventRecording, "the triggered event did not reach the channel");
			client.Close();
		}

		[Fact]
		public void StartWithAnUnknownDeviceShowsTheEncodersMessageAlone()
		{
			// The form was built with this same Profile instance, so the changed device name is in
			// effect when Start runs.
			_profile.VideoDeviceName = "No Such Camera";

			_form.Start(false);

			// Only the newest list entry is checked: the encoder's error text must be last, with
			// nothing added after it.
			Assert.Equal("Unable to find specified video device.", Messages.Items[Messages.Items.Count - 1]);
			Assert.False(Channel.Started);
		}

		[Fact]
		public void ChannelFeedsTheSourceWhilePreviewingAndWritesItsSettingsOnExit()
		{
			// format is read after the wait, and the compiler cannot prove the lambda ever
			// assigned it, so it needs an initial value.
			SharedMemoryFourCC format = 0;
			int width = 0, height, size;
			IntPtr data;

			_form.Start(false);
			Assert.True(Channel.Started);
			// The wait ends only once a frame of the profile's 64-pixel width has arrived, not
			// merely when the slot can be read.
			WaitFor(() => _reader.GetImageReader(1).GetLatestImageReadBuffer(out format, out width, out height, out data, out size) && width == 64,
				"the desktop did not reach melledor1");
			Assert.Equal(SharedMemoryFourCC.RGB32, format);

			// Stopping the encoder must also stop the channel, so Started goes back to false.
			_form.StopEncoder();
			Assert.False(Channel.Started);

			// Showing and then closing the form lets its close handling run. Afterwards the
			// channel settings file must exist beside the profile path, holding channel id 1.
			_form.Show();
			_form.Close();
			string settings = File.ReadAllText(Path.ChangeExtension(_profileFile, ".channel.xml"));
			Assert.Contains("<videochannel id=\"1\" name=\"Desktop\"", settings);
		}
	}
}
