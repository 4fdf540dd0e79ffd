using System;
using V264Filters.Interop;

namespace DesktopCapture
{
	/// <summary>
	/// Specifies the state of the encoding engine.
	/// </summary>
	public enum EncoderStatus
	{
		Stopped,
		Stopping,
		Previewing,
		Encoding,
	}

	/// <summary>
	/// Specifies the video renderer the engine previews with.
	/// </summary>
	public enum VideoRenderer
	{
		Default,
		Enhanced,
		VMR9,
		VMR7,
		Legacy,
	}

	/// <summary>
	/// The exception thrown when the engine can't build or run its graph.
	/// </summary>
	public class EncoderException : Exception
	{
		/// <summary>
		/// The engine wraps the underlying failure here. MainForm shows this message followed by
		/// the inner exception's message when there is one.
		/// </summary>
		public EncoderException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class EncoderStatusEventArgs : EventArgs
	{
		public EncoderStatusEventArgs(EncoderStatus encoderStatus)
		{
			EncoderStatus = encoderStatus;
		}

		public EncoderStatus EncoderStatus { get; private set; }
	}

	public class VideoDimensionsEventArgs : EventArgs
	{
		/// <summary>
		/// Input is the size the engine receives and output is the size it encodes. MainForm shows
		/// 0 x 0 until the first event.
		/// </summary>
		public VideoDimensionsEventArgs(int inputWidth, int inputHeight, int outputWidth, int outputHeight)
		{
			InputWidth = inputWidth;
			InputHeight = inputHeight;
			OutputWidth = outputWidth;
			OutputHeight = outputHeight;
		}

		public int InputWidth { get; private set; }
		public int InputHeight { get; private set; }
		public int OutputWidth { get; private set; }
		public int OutputHeight { get; private set; }
	}

	public class MessageEventArgs : EventArgs
	{
		/// <summary>
		/// The array is stored as passed, not copied, so the sender must not reuse it afterwards.
		/// </summary>
		public MessageEventArgs(byte[] payload)
		{
			Payload = payload;
		}

		/// <summary>
		/// Gets the bytes of the message.
		/// </summary>
		public byte[] Payload { get; private set; }
	}

	public class ServerStatusEventArgs : EventArgs
	{
		/// <summary>
		/// Both states come as one pair, so a handler always shows them together.
		/// </summary>
		public ServerStatusEventArgs(ConnectionStatus connectionStatus, SendStatus sendStatus)
		{
			ConnectionStatus = connectionStatus;
			SendStatus = sendStatus;
		}

		public ConnectionStatus ConnectionStatus { get; private set; }
		public SendStatus SendStatus { get; private set; }
	}

	public class PTTStatusEventArgs : EventArgs
	{
		public PTTStatusEventArgs(PushToTalkStatus status)
		{
			Status = status;
		}

		public PushToTalkStatus Status { get; private set; }
	}
}
