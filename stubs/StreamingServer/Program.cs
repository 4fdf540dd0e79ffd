// Stand-in for the Melledor Streaming Server: a console program that listens on 127.0.0.1 (port from the first
// argument, default 8000) for encoders such as DesktopCapture's V264 TCP sender. Every message is
// CommsMsg.GetAsBytes(true): a 4-byte big-endian length, then the message. It prints the ToString() of every
// message it receives as the comms library parses it (EncoderMsg.Create), one line each; its own notes start
// with "-- ". It answers a StreamIdMsg with StartSendingMsg, a PTTRequestMsg with PTTStatusMsg(OK) and a ping
// request with a ping response. Lines typed on its console are sent to the connected encoder:
// start, stop, datasaver on|off, text <words>. End of input leaves it running; Ctrl+C or kill stops it.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Melledor.StreamingServer.Comms.Common;
using Melledor.StreamingServer.Comms.Common.Passthrough;
using Melledor.StreamingServer.Comms.Common.PTT;
using Melledor.StreamingServer.Comms.Encoder;

namespace StreamingServer
{
	internal static class Program
	{
		private const string Usage = "-- usage: start | stop | datasaver on|off | text <words>";
		private const int MaxMessageLength = 16 * 1024 * 1024;

		private static readonly object _consoleLock = new object();
		private static Connection _current;

		private static int Main(string[] args)
		{
			int port = 8000;
			if (args.Length > 0 && (!Int32.TryParse(args[0], out port) || port < 0 || port > 65535))
			{
				Console.Error.WriteLine("usage: StreamingServer [port]");
				return 2;
			}

			var listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Print("-- listening on 127.0.0.1:{0}", ((IPEndPoint)listener.LocalEndpoint).Port);
			new Thread(ReadConsole) { IsBackground = true, Name = "Console" }.Start();

			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				var connection = new Connection(client);
				Volatile.Write(ref _current, connection);
				new Thread(connection.Serve) { IsBackground = true, Name = "Encoder" }.Start();
			}
		}

		internal static void Print(string format, params object[] args)
		{
			lock (_consoleLock)
			{
				Console.Out.WriteLine(format, args);
				Console.Out.Flush();
			}
		}

		private static void ReadConsole()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0)
					continue;

				CommsMsg message = Parse(line);
				if (message == null)
				{
					Print(Usage);
					continue;
				}

				Connection connection = Volatile.Read(ref _current);
				if (connection == null || !connection.Send(message))
					Print("-- no encoder connected");
			}
		}

		private static CommsMsg Parse(string line)
		{
			string[] parts = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
			string argument = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0].ToLowerInvariant())
			{
				case "start":
					return parts.Length == 1 ? new StartSendingMsg() : null;
				case "stop":
					return parts.Length == 1 ? new StopSendingMsg() : null;
				case "datasaver":
					if (argument == "on" || argument == "off")
						return new DataSaverPtMsgV1(argument == "on");
					return null;
				case "text":
					return parts.Length > 1 ? new StreamTextPtMsgV1(argument) : null;
				default:
					return null;
			}
		}

		/// <summary>One connected encoder: reads and prints its messages, answers them, sends the console's.</summary>
		private sealed class Connection
		{
			private readonly TcpClient _client;
			private readonly NetworkStream _stream;
			private readonly object _writeLock = new object();
			private bool _closed;

			public Connection(TcpClient client)
			{
				_client = client;
				_stream = client.GetStream();
			}

			public void Serve()
			{
				Print("-- encoder connected from {0}", _client.Client.RemoteEndPoint);
				try
				{
					byte[] bytes;
					while ((bytes = Read()) != null)
					{
						CommsMsg message = EncoderMsg.Create(bytes);
						Print("{0}", message != null ? message.ToString() : String.Format("unknown message type {0}, {1} bytes", bytes[0], bytes.Length));
						Answer(message);
					}
				}
				catch (Exception ex)
				{
					Print("-- connection error: {0}", ex.Message);
				}
				finally
				{
					lock (_writeLock)
						_closed = true;
					_client.Close();
					Interlocked.CompareExchange(ref _current, null, this);
					Print("-- encoder disconnected");
				}
			}

			public bool Send(CommsMsg message)
			{
				byte[] bytes = message.GetAsBytes(true);
				try
				{
					lock (_writeLock)
					{
						if (_closed)
							return false;
						_stream.Write(bytes, 0, bytes.Length);
					}
					Print("-- sent {0}", message);
					return true;
				}
				catch (Exception ex)
				{
					Print("-- send failed: {0}", ex.Message);
					return false;
				}
			}

			private void Answer(CommsMsg message)
			{
				switch (message)
				{
					case StreamIdMsg _:
						Send(new StartSendingMsg());
						break;
					case PTTRequestMsg _:
						Send(new PTTStatusMsg(PTTStatus.OK));
						break;
					case PingMsg ping when !ping.IsResponse:
						Send(new PingMsg(ping.Id, true));
						break;
				}
			}

			private byte[] Read()
			{
				byte[] prefix = new byte[4];
				if (!ReadExactly(prefix, true))
					return null;

				int length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(prefix, 0));
				if (length <= 0 || length > MaxMessageLength)
					throw new InvalidDataException("bad message length " + length);

				byte[] bytes = new byte[length];
				ReadExactly(bytes, false);
				return bytes;
			}

			private bool ReadExactly(byte[] buffer, bool endAllowed)
			{
				int done = 0;
				while (done < buffer.Length)
				{
					int read = _stream.Read(buffer, done, buffer.Length - done);
					if (read <= 0)
					{
						if (done == 0 && endAllowed)
							return false;
						throw new EndOfStreamException("connection closed inside a message");
					}
					done += read;
				}
				return true;
			}
		}
	}
}
