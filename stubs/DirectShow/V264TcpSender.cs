// Stand-in for the maker's native V264 TCP sender filter (V264Filters.Interop). Unlike the other stand-ins it
// does the real network work: when the graph runs it connects over TCP to the server it was given, sends the
// stream id, reports the connection and send status, exchanges passthrough, VB20, alert server and push-to-talk
// messages, and answers pings. It carries no video: the H.264 encoder is a plain stand-in and gives it no packets.
// SSL, SSL validation, the network interface, buffering and UDP are kept as settings only.
// Wire: every message is CommsMsg.GetAsBytes(true), a 4-byte big-endian length and then the message.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DirectShowLib;
using Melledor.StreamingServer.Comms.Common;
using Melledor.StreamingServer.Comms.Common.PTT;
using Melledor.StreamingServer.Comms.Encoder;

namespace V264Filters.Interop
{
	public class V264TcpSender : StandInFilter, IV264TcpSender, IPassThrough3, IPushToTalk
	{
		private const int MaxMessageLength = 16 * 1024 * 1024;
		private const int E_FAIL = unchecked((int)0x80004005);
		private const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209);

		public string Host { get; private set; }
		public int Port { get; private set; }
		public string StreamInfo { get; private set; }
		public string StreamId { get; private set; }
		public bool SSL { get; private set; }
		public bool SSLValidateServerCertificate { get; private set; }
		public string NetworkInterface { get; private set; }
		public int MaxBufferSeconds { get; private set; }
		public bool NoDelay { get; private set; }
		public bool UseUDP { get; private set; }

		private IV264TcpSenderCB _callback;
		private IPassThroughCB _passThroughCallback;
		private IPushToTalkCB _pushToTalkCallback;

		// _lock guards the session state and the callbacks; _writeLock keeps whole messages together on the wire.
		private readonly object _lock = new object();
		private readonly object _writeLock = new object();
		private int _session;
		private bool _active;
		private bool _connected;
		private TcpClient _client;
		private NetworkStream _stream;

		public int put_V264TcpSenderParameters(string host, int port) { Host = host; Port = port; return 0; }
		public int put_StreamInfo(string streamInfo) { StreamInfo = streamInfo; return 0; }
		public int put_StreamId(string streamId) { StreamId = streamId; return 0; }
		public int put_SSL(bool ssl) { SSL = ssl; return 0; }
		public int put_SSLValidateServerCertificate(bool validate) { SSLValidateServerCertificate = validate; return 0; }
		public int put_NetworkInterface(string networkInterface) { NetworkInterface = networkInterface; return 0; }
		public int put_MaxBufferSeconds(int seconds) { MaxBufferSeconds = seconds; return 0; }
		public int put_NoDelay(bool noDelay) { NoDelay = noDelay; return 0; }
		public int put_UseUDP(bool useUdp) { UseUDP = useUdp; return 0; }
		public int SetCallback(IV264TcpSenderCB callback) { lock (_lock) _callback = callback; return 0; }
		public int SetCallback(IPassThroughCB callback) { lock (_lock) _passThroughCallback = callback; return 0; }
		public int SetCallback(IPushToTalkCB callback) { lock (_lock) _pushToTalkCallback = callback; return 0; }

		public int SendMessageV2(byte[] message, int messageLength) { return WriteFramed(message, messageLength); }
		public int SendBlockingMessageV2(byte[] message, int messageLength) { return WriteFramed(message, messageLength); }
		public int Init(byte codec) { return Write(new PTTInitMsg(codec)); }
		public int RequestStart(bool start) { return Write(new PTTRequestMsg(start)); }

		public int SendData(byte[] buffer, int bufferLength)
		{
			if (buffer == null || bufferLength < 0 || bufferLength > buffer.Length)
				return DsError.E_POINTER;

			byte[] payload = new byte[bufferLength];
			Buffer.BlockCopy(buffer, 0, payload, 0, bufferLength);
			return Write(new PTTDataMsg(payload));
		}

		/// <summary>Starts connecting in the background; the outcome is reported through IV264TcpSenderCB.</summary>
		public override int Run(long tStart)
		{
			base.Run(tStart);
			lock (_lock)
			{
				if (_active)
					return 0;

				_active = true;
				var reader = new Thread(Connection) { IsBackground = true, Name = "V264TcpSender" };
				reader.Start(++_session);
			}
			return 0;
		}

		/// <summary>Disconnects; reports (Disconnected, StopSending) before it returns if it was connected, then no more.</summary>
		public override int Stop()
		{
			base.Stop();
			lock (_lock)
			{
				if (!_active)
					return 0;

				_session++;
				bool wasConnected = Close();
				if (wasConnected)
					Report(() => _callback?.Status(ConnectionStatus.Disconnected, SendStatus.StopSending));
			}
			return 0;
		}

		private void Connection(object state)
		{
			int session = (int)state;
			var client = new TcpClient();
			try
			{
				lock (_lock)
				{
					if (session != _session)
						return;
					_client = client;
				}

				client.Connect(Host, Port);
				client.NoDelay = NoDelay;

				NetworkStream stream = client.GetStream();
				lock (_lock)
				{
					if (session != _session)
						return;
					_stream = stream;
					_connected = true;
					Report(() => _callback?.Status(ConnectionStatus.Connected, SendStatus.StopSending));
				}

				if (!String.IsNullOrEmpty(StreamId))
					Write(new StreamIdMsg(StreamId));

				byte[] message;
				while ((message = Read(stream)) != null)
					Dispatch(session, message);
			}
			catch (Exception)
			{
				// No server, a broken connection or Stop(): all end in a disconnect below.
			}
			finally
			{
				lock (_lock)
				{
					if (session == _session)
					{
						Close();
						_active = false;
						Report(() => _callback?.Status(ConnectionStatus.Disconnected, SendStatus.StopSending));
					}
				}
				client.Close();
			}
		}

		private void Dispatch(int session, byte[] message)
		{
			CommsMsg answer = null;
			lock (_lock)
			{
				if (session != _session)
					return;

				switch ((EncoderMsgType)message[0])
				{
					case EncoderMsgType.PASS_THROUGH_V2_MSG:
					case EncoderMsgType.VB20_MSG:
					case EncoderMsgType.ALERT_SERVER_MSG:
						Report(() => _passThroughCallback?.MessageReceived(message, message.Length));
						return;
				}

				switch (EncoderMsg.Create(message))
				{
					case StartSendingMsg _:
						Report(() => _callback?.Status(ConnectionStatus.Connected, SendStatus.StartSending));
						break;
					case StopSendingMsg _:
						Report(() => _callback?.Status(ConnectionStatus.Connected, SendStatus.StopSending));
						break;
					case PingMsg ping when !ping.IsResponse:
						answer = new PingMsg(ping.Id, true);
						break;
					case PTTStatusMsg status:
						Report(() => _pushToTalkCallback?.Status((PushToTalkStatus)status.PTTStatus));
						break;
					case PTTDataMsg data:
						byte[] payload = data.Payload ?? new byte[0];
						Report(() => _pushToTalkCallback?.MessageReceived(payload, payload.Length));
						break;
					case PTTInitMsg init:
						Report(() => _pushToTalkCallback?.Init(init.Codec));
						break;
				}
			}

			// Written outside _lock, so that a slow write never holds up Stop().
			if (answer != null)
				Write(answer);
		}

		/// <summary>Runs a callback, keeping the reader alive whatever it throws. Called under _lock.</summary>
		private static void Report(Func<int?> callback)
		{
			try
			{
				callback();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>Drops the connection; returns whether it was connected. Called under _lock.</summary>
		private bool Close()
		{
			bool wasConnected = _connected;
			_connected = false;
			_active = false;
			_stream = null;
			if (_client != null)
			{
				_client.Close();
				_client = null;
			}
			return wasConnected;
		}

		private int Write(CommsMsg message)
		{
			return WriteBytes(message.GetAsBytes(true));
		}

		private int WriteFramed(byte[] message, int messageLength)
		{
			if (message == null || messageLength < 0 || messageLength > message.Length)
				return DsError.E_POINTER;

			byte[] framed = new byte[4 + messageLength];
			BitConverter.GetBytes(IPAddress.HostToNetworkOrder(messageLength)).CopyTo(framed, 0);
			Buffer.BlockCopy(message, 0, framed, 4, messageLength);
			return WriteBytes(framed);
		}

		private int WriteBytes(byte[] framed)
		{
			NetworkStream stream;
			lock (_lock)
				stream = _stream;
			if (stream == null)
				return VFW_E_NOT_CONNECTED;

			try
			{
				lock (_writeLock)
					stream.Write(framed, 0, framed.Length);
				return 0;
			}
			catch (Exception)
			{
				return E_FAIL;
			}
		}

		/// <summary>Reads one framed message; null when the server closed the connection between messages.</summary>
		private static byte[] Read(Stream stream)
		{
			byte[] prefix = new byte[4];
			if (!ReadExactly(stream, prefix, true))
				return null;

			int length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(prefix, 0));
			if (length <= 0 || length > MaxMessageLength)
				throw new InvalidDataException("Bad message length " + length);

			byte[] message = new byte[length];
			ReadExactly(stream, message, false);
			return message;
		}

		private static bool ReadExactly(Stream stream, byte[] buffer, bool endAllowed)
		{
			int done = 0;
			while (done < buffer.Length)
			{
				int read = stream.Read(buffer, done, buffer.Length - done);
				if (read <= 0)
				{
					if (done == 0 && endAllowed)
						return false;
					throw new EndOfStreamException();
				}
				done += read;
			}
			return true;
		}
	}
}
