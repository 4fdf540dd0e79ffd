/*
 * Builds the window around one Encoder and one desktop video channel that share the "melledor"
 * shared memory. Preview and Capture start the encoder first and then the channel, which writes
 * desktop frames into that shared memory; Stop ends both. Server messages arrive through encoder
 * events and can toggle data saver, put text into the channel's text buffer or trigger event
 * recording. Holding Talk sends push-to-talk requests and microphone data every 20 ms, and closing
 * tears everything down and saves the channel's XML.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Melledor.StreamingServer.Comms.Common;
using Melledor.StreamingServer.Comms.Common.Passthrough;
using Melledor.StreamingServer.Comms.Common.VB20;
using Melledor.StreamingServer.Comms.Encoder;
using Melledor.VideoServer;
using V264Filters.Interop;

namespace DesktopCapture
{
	/// <summary>
	/// The main window: shows the profile and the engine's state, starts and stops the engine, acts on the server's
	/// messages, talks to the server and feeds the desktop into the shared memory of the video channel.
	/// </summary>
	internal class MainForm : Form
	{
		private readonly Profile _profile;
		private readonly string _profileFile;
		private readonly Encoder _encoder;
		/// <summary>
		/// Owned by the form: the channel writes frames through it and ShowSource reads them back,
		/// so it is disposed only after the channel has stopped.
		/// </summary>
		private readonly SharedMemoryManager _sharedMemoryManager = new SharedMemoryManager("melledor");
		private readonly IVideoChannel _channel;
		private readonly Microphone _microphone = new Microphone();
		/// <summary>
		/// Runs only between StartTalking and StopTalking; each tick sends one microphone read.
		/// </summary>
		private readonly Timer _talkTimer = new Timer { Interval = 20 };
		private readonly Timer _sourceTimer = new Timer { Interval = 1000 };
		private PushToTalkStatus? _talkStatus;
		private int _talkAudioReceived;

		private readonly TextBox _profileText = new TextBox { Multiline = true, ReadOnly = true, TabStop = false, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
		private readonly Label _statusLabel = new Label { AutoSize = true };
		private readonly Label _dimensionsLabel = new Label { AutoSize = true };
		private readonly Label _serverLabel = new Label { AutoSize = true };
		private readonly Label _talkLabel = new Label { AutoSize = true };
		private readonly Label _channelLabel = new Label { AutoSize = true };
		private readonly Label _sourceLabel = new Label { AutoSize = true };
		private readonly CheckBox _recordBox = new CheckBox { Text = "Record", AutoSize = true };
		private readonly ListBox _messageList = new ListBox { Dock = DockStyle.Bottom, Height = 120, HorizontalScrollbar = true };

		public MainForm(Profile profile, string profileFile)
		{
			_profile = profile;
			_profileFile = profileFile;

			Text = "DesktopCapture - " + profile.ToString("n");
			ClientSize = new Size(640, 520);

			_profileText.Text = profile.ToString();

			// No Click handler: pressing starts push-to-talk and releasing stops it, so talking
			// lasts as long as the mouse button is held.
			Button talkButton = CreateButton("Talk", null);
			talkButton.MouseDown += (s, e) => StartTalking();
			talkButton.MouseUp += (s, e) => StopTalking();

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
			buttons.Controls.Add(CreateButton("Preview", (s, e) => Start(false)));
			buttons.Controls.Add(CreateButton("Capture", (s, e) => Start(true)));
			buttons.Controls.Add(CreateButton("Stop", (s, e) => StopEncoder()));
			buttons.Controls.Add(talkButton);
			buttons.Controls.Add(_recordBox);

			FlowLayoutPanel state = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown };
			state.Controls.AddRange(new Control[] { _statusLabel, _dimensionsLabel, _serverLabel, _talkLabel, _channelLabel, _sourceLabel });

			// The Fill control is added first because WinForms docks in reverse collection order:
			// buttons take the top, state sits below them, the list takes the bottom and the text
			// box gets the rest.
			Controls.Add(_profileText);
			Controls.Add(_messageList);
			Controls.Add(state);
			Controls.Add(buttons);

			// The encoder is given this form; WndProc hands its graph notification messages back
			// to it.
			_encoder = new Encoder(this);
			_encoder.EncoderStatusChanged += (s, e) => ShowStatus();
			_encoder.VideoDimensionsChanged += (s, e) => ShowDimensions(e.InputWidth, e.InputHeight, e.OutputWidth, e.OutputHeight);
			_encoder.ServerStatusChanged += (s, e) => ShowServerStatus(e.ConnectionStatus, e.SendStatus);
			_encoder.MessageReceived += OnMessageReceived;
			_encoder.PTTStatus += (s, e) => { _talkStatus = e.Status; ShowTalk(); };
			_encoder.PTTMessageReceived += (s, e) => { _talkAudioReceived++; ShowTalk(); };
			_talkTimer.Tick += (s, e) => _encoder.SendPushToTalkData(_microphone.Read());

			// Channel id 1 also keys the image and text buffers this form reads in ShowSource and
			// writes in OnMessageReceived.
			_channel = new DesktopVideoChannel(1, "Desktop", _sharedMemoryManager, profile.EncodingFramerate, profile.VideoDeviceWidth, profile.VideoDeviceHeight);
			_channel.PropertyChanged += (s, e) => ShowChannel();
			_recordBox.CheckedChanged += (s, e) => _channel.Record = _recordBox.Checked;
			_sourceTimer.Tick += (s, e) => ShowSource();
			_sourceTimer.Start();

			ShowStatus();
			ShowDimensions(0, 0, 0, 0);
			ShowServerStatus(_encoder.ConnectionStatus, _encoder.SendStatus);
			ShowTalk();
			ShowChannel();
			ShowSource();
		}

		private static Button CreateButton(string text, EventHandler click)
		{
			Button button = new Button { Text = text, Name = text };
			if (click != null)
				button.Click += click;
			return button;
		}

		/// <summary>
		/// Starts the engine with the profile; the video channel feeds a Melledor shared-memory source.
		/// </summary>
		internal void Start(bool capture)
		{
			// Only EncoderException is caught; any other exception leaves this method and skips
			// the ShowSource refresh.
			try
			{
				if (capture)
					_encoder.StartCapture(_profile);
				else
					_encoder.StartPreview(_profile);

				// The channel starts only when the encoder reports a shared memory value; when it
				// reports none, no desktop frames are written.
				if (_encoder.GetCurrentSharedMemoryValue() != null)
					_channel.Start();
			}
			catch (EncoderException ex)
			{
				// With an inner exception the two messages are joined, e.g. "Start failed: Device
				// busy"; otherwise only the outer message shows.
				ShowMessage(ex.InnerException == null ? ex.Message : String.Format("{0}: {1}", ex.Message, ex.InnerException.Message));
			}
			ShowSource();
		}

		internal void StopEncoder()
		{
			// The channel is stopped unconditionally, whether or not Start ran it.
			_encoder.Stop();
			_channel.Stop();
			ShowSource();
		}

		internal void StartTalking()
		{
			// The init message goes before the request, and audio only flows once both are sent.
			_encoder.SendPushToTalkInitMessage();
			_encoder.SendPushToTalkRequest(true);
			_talkTimer.Start();
		}

		internal void StopTalking()
		{
			// The timer stops before the release request, so no microphone data is sent after it.
			_talkTimer.Stop();
			_encoder.SendPushToTalkRequest(false);
		}

		/// <summary>
		/// Shows a message from the server and acts on what the program holds.
		/// </summary>
		private void OnMessageReceived(object sender, MessageEventArgs e)
		{
			// A null result means the payload is not a known message; it is then shown as
			// dash-separated hex, e.g. "01-2A-FF".
			CommsMsg message = EncoderMsg.Create(e.Payload);
			ShowMessage(message == null ? "Unknown message " + BitConverter.ToString(e.Payload) : message.ToString());

			DataSaverPtMsgV1 dataSaver = message as DataSaverPtMsgV1;
			if (dataSaver != null)
			{
				// The reply carries the value read back from the encoder after the change, not the
				// one received.
				_encoder.DataSaver = dataSaver.Enabled;
				_encoder.SendMessage(new DataSaverPtMsgV1(_encoder.DataSaver));
			}

			StreamTextPtMsgV1 streamText = message as StreamTextPtMsgV1;
			if (streamText != null)
				_sharedMemoryManager.GetTextWriter(_channel.Id).SendText(streamText.Text);

			if (message is TriggeredEventVB20MsgV1)
				_channel.EventRecordingTrigger();
		}

		private void ShowStatus()
		{
			_statusLabel.Text = "Status: " + _encoder.EncoderStatus;
		}

		private void ShowDimensions(int inputWidth, int inputHeight, int outputWidth, int outputHeight)
		{
			_dimensionsLabel.Text = String.Format("Input: {0} x {1}   Output: {2} x {3}", inputWidth, inputHeight, outputWidth, outputHeight);
		}

		private void ShowServerStatus(ConnectionStatus connectionStatus, SendStatus sendStatus)
		{
			_serverLabel.Text = String.Format("Server: {0}, {1}", connectionStatus, sendStatus);
		}

		private void ShowTalk()
		{
			_talkLabel.Text = String.Format("Talk: {0}, talk audio received: {1}", _talkStatus.HasValue ? _talkStatus.ToString() : "-", _talkAudioReceived);
		}

		private void ShowChannel()
		{
			_channelLabel.Text = String.Format("Channel {0}: {1}{2}", _channel.Id, _channel.Started ? "started" : "stopped", _channel.Record ? ", recording" : "");
		}

		/// <summary>
		/// Shows the engine's source and what the channel's shared memory holds.
		/// </summary>
		private void ShowSource()
		{
			SharedMemoryFourCC format;
			int width, height, size;
			IntPtr data;
			string text;
			// The readers' return values are ignored, so the label shows whatever the out
			// parameters hold even when nothing was read.
			_sharedMemoryManager.GetImageReader(_channel.Id).GetLatestImageReadBuffer(out format, out width, out height, out data, out size);
			_sharedMemoryManager.GetTextReader(_channel.Id).ReadText(out text);
			_sourceLabel.Text = String.Format("Source: {0}   Shared memory: {1} {2} x {3}, {4} bytes, text \"{5}\"",
				_encoder.GetCurrentSharedMemoryValue() ?? "-", format, width, height, size, text);
		}

		private void ShowMessage(string text)
		{
			Program.Log(text);
			_messageList.Items.Add(text);
			_messageList.TopIndex = _messageList.Items.Count - 1;
		}

		protected override void WndProc(ref Message m)
		{
			// The null check covers messages handled before the constructor assigns _encoder;
			// every message still reaches base.WndProc.
			if (m.Msg == Encoder.GraphNotifyMessage && _encoder != null)
				_encoder.ProcessGraphNotifyMessage(m);

			base.WndProc(ref m);
		}

		/// <summary>
		/// Stops the engine and the channel and writes the channel's settings beside the profile.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Timers stop first so no tick reaches the encoder or channel during teardown; the
			// channel is serialized after it stops, and the shared memory goes last.
			_sourceTimer.Stop();
			_talkTimer.Stop();
			_encoder.Dispose();
			_channel.Stop();

			// The profile file's last extension is replaced, e.g. cam.xml becomes cam.channel.xml;
			// without a file the profile name is resolved against the current directory.
			string settingsFile = Path.ChangeExtension(Path.GetFullPath(_profileFile ?? _profile.Name), ".channel.xml");
			using (XmlTextWriter writer = new XmlTextWriter(settingsFile, Encoding.UTF8) { Formatting = Formatting.Indented })
			{
				writer.WriteStartDocument();
				_channel.Serialize(writer);
				writer.WriteEndDocument();
			}
			Program.Log("Wrote " + settingsFile);

			_sharedMemoryManager.Dispose();
			base.OnFormClosed(e);
		}
	}
}
