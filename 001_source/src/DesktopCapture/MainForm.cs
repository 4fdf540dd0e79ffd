using System;
using System.Drawing;
using System.Windows.Forms;

namespace DesktopCapture
{
	/// <summary>
	/// The main window: shows the profile and the engine's state, and starts and stops the engine.
	/// </summary>
	internal class MainForm : Form
	{
		private readonly Profile _profile;
		private readonly string _profileFile;
		private readonly Encoder _encoder;

		private readonly TextBox _profileText = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
		private readonly Label _statusLabel = new Label { AutoSize = true };
		private readonly Label _dimensionsLabel = new Label { AutoSize = true };
		private readonly Label _serverLabel = new Label { AutoSize = true };
		private readonly ListBox _messageList = new ListBox { Dock = DockStyle.Bottom, Height = 120, HorizontalScrollbar = true };

		public MainForm(Profile profile, string profileFile)
		{
			_profile = profile;
			_profileFile = profileFile;

			Text = "DesktopCapture - " + profile.ToString("n");
			ClientSize = new Size(560, 440);

			_profileText.Text = profile.ToString();

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
			buttons.Controls.Add(CreateButton("Preview", (s, e) => Start(false)));
			buttons.Controls.Add(CreateButton("Capture", (s, e) => Start(true)));
			buttons.Controls.Add(CreateButton("Stop", (s, e) => _encoder.Stop()));

			FlowLayoutPanel state = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, FlowDirection = FlowDirection.TopDown };
			state.Controls.Add(_statusLabel);
			state.Controls.Add(_dimensionsLabel);
			state.Controls.Add(_serverLabel);

			Controls.Add(_profileText);
			Controls.Add(_messageList);
			Controls.Add(state);
			Controls.Add(buttons);

			_encoder = new Encoder(this);
			_encoder.EncoderStatusChanged += (s, e) => ShowStatus();
			_encoder.VideoDimensionsChanged += (s, e) => _dimensionsLabel.Text =
				String.Format("Input: {0} x {1}   Output: {2} x {3}", e.InputWidth, e.InputHeight, e.OutputWidth, e.OutputHeight);
			_encoder.ServerStatusChanged += (s, e) => _serverLabel.Text = String.Format("Server: {0}, {1}", e.ConnectionStatus, e.SendStatus);
			ShowStatus();
			_dimensionsLabel.Text = "Input: 0 x 0   Output: 0 x 0";
			_serverLabel.Text = String.Format("Server: {0}, {1}", _encoder.ConnectionStatus, _encoder.SendStatus);
		}

		private static Button CreateButton(string text, EventHandler click)
		{
			Button button = new Button { Text = text, Name = text };
			button.Click += click;
			return button;
		}

		private void Start(bool capture)
		{
			try
			{
				if (capture)
					_encoder.StartCapture(_profile);
				else
					_encoder.StartPreview(_profile);
			}
			catch (EncoderException ex)
			{
				ShowMessage(String.Format("{0}: {1}", ex.Message, ex.InnerException == null ? "" : ex.InnerException.Message));
			}
		}

		private void ShowStatus()
		{
			_statusLabel.Text = "Status: " + _encoder.EncoderStatus;
		}

		private void ShowMessage(string text)
		{
			Program.Log(text);
			_messageList.Items.Add(text);
			_messageList.TopIndex = _messageList.Items.Count - 1;
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == Encoder.GraphNotifyMessage && _encoder != null)
				_encoder.ProcessGraphNotifyMessage(m);

			base.WndProc(ref m);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_encoder.Dispose();
			base.OnFormClosed(e);
		}
	}
}
