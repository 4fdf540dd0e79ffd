// Stand-in for the maker's native V264 DirectShow filters' interop (V264Filters.Interop): the interfaces,
// parameter structs and enums as DesktopCapture's Encoder calls them, and plain filters that keep the
// parameters given to them. The Melledor sources (ISMSource, IBMPSource, IYV12Source) are the devices that
// the DirectShow stand-in lists. The TCP sender, which does real network work, is in V264TcpSender.cs.
using System;
using System.Runtime.InteropServices;
using DirectShowLib;
using Melledor.Encoder.DirectShow;

namespace V264Filters.Interop
{
	public enum ConnectionStatus
	{
		Disconnected,
		Connected,
	}

	public enum SendStatus
	{
		StopSending,
		StartSending,
	}

	public enum PushToTalkStatus
	{
		OK,
		Busy,
		Free,
		Unavailable,
	}

	public enum OverlayPosition
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	}

	public struct H264EncoderParameters
	{
		public int bitrate;
		public int frame_interval_ms;
		public int si_frame_interval_ms;
		public int threads;
		public bool useIntelHW;
		public int codec;
	}

	public struct H264QuantParameters
	{
		public int intel_min_quant;
		public int intel_max_quant;
		public int x264_min_quant;
		public int x264_max_quant;
	}

	public struct H264ResizeParameters
	{
		public bool resize;
		public int resize_width;
		public int resize_height;
		public int resize_algorithm;
		public bool maintain_aspect_ratio;
	}

	public struct H264OverlayParameters
	{
		public bool Show;
		public OverlayText Type;
		public OverlayPosition Position;
	}

	public interface IV264TcpSenderCB
	{
		int Status(ConnectionStatus connectionStatus, SendStatus sendStatus);
	}

	public interface IPassThroughCB
	{
		int MessageReceived(byte[] message, int messageLength);
	}

	public interface IPushToTalkCB
	{
		int Init(byte codec);
		int Status(PushToTalkStatus pStatus);
		int MessageReceived(byte[] message, int messageLength);
	}

	public interface IV264TcpSender
	{
		int put_V264TcpSenderParameters(string host, int port);
		int put_StreamInfo(string streamInfo);
		int put_StreamId(string streamId);
		int put_SSL(bool ssl);
		int put_SSLValidateServerCertificate(bool validate);
		int put_NetworkInterface(string networkInterface);
		int put_MaxBufferSeconds(int seconds);
		int put_NoDelay(bool noDelay);
		int put_UseUDP(bool useUdp);
		int SetCallback(IV264TcpSenderCB callback);
	}

	public interface IPassThrough3
	{
		int SetCallback(IPassThroughCB callback);
		int SendMessageV2(byte[] message, int messageLength);
		int SendBlockingMessageV2(byte[] message, int messageLength);
	}

	public interface IPushToTalk
	{
		int SetCallback(IPushToTalkCB callback);
		int Init(byte codec);
		int RequestStart(bool start);
		int SendData(byte[] buffer, int bufferLength);
	}

	public interface IH264Encoder
	{
		int get_H264EncoderParameters(out H264EncoderParameters parameters);
		int put_H264EncoderParameters(H264EncoderParameters parameters);
		int get_H264QuantParameters(out H264QuantParameters parameters);
		int put_H264QuantParameters(H264QuantParameters parameters);
		int get_H264ResizeParameters(out H264ResizeParameters parameters);
		int put_H264ResizeParameters(H264ResizeParameters parameters);
		int get_H264OverlayParameters(out H264OverlayParameters parameters);
		int put_H264OverlayParameters(H264OverlayParameters parameters);
		int SetFrameRate(int fps);
	}

	[ComImport, Guid("f9c4a2e7-b8c4-413c-ae33-a5be930f519d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAMREncoder
	{
		[PreserveSig]
		int put_AMRMode(int mode);
		[PreserveSig]
		int put_Bitrate(int bitrate);
	}

	public interface ISMSource
	{
		int put_SharedFile(string sharedFile);
		int get_SharedFile(out string sharedFile);
		int SetFrameRate(int fps);
	}

	public interface IBMPSource
	{
		int put_SharedFile(string sharedFile);
	}

	public interface IYV12Source
	{
		int put_SharedFile(string sharedFile);
	}

	/// <summary>Plain H.264 encoder: keeps its parameters, produces no packets.</summary>
	public class H264Encoder : StandInFilter, IH264Encoder
	{
		public H264EncoderParameters EncoderParameters;
		public H264QuantParameters QuantParameters;
		public H264ResizeParameters ResizeParameters;
		public H264OverlayParameters OverlayParameters;

		public int get_H264EncoderParameters(out H264EncoderParameters parameters) { parameters = EncoderParameters; return 0; }
		public int put_H264EncoderParameters(H264EncoderParameters parameters) { EncoderParameters = parameters; return 0; }
		public int get_H264QuantParameters(out H264QuantParameters parameters) { parameters = QuantParameters; return 0; }
		public int put_H264QuantParameters(H264QuantParameters parameters) { QuantParameters = parameters; return 0; }
		public int get_H264ResizeParameters(out H264ResizeParameters parameters) { parameters = ResizeParameters; return 0; }
		public int put_H264ResizeParameters(H264ResizeParameters parameters) { ResizeParameters = parameters; return 0; }
		public int get_H264OverlayParameters(out H264OverlayParameters parameters) { parameters = OverlayParameters; return 0; }
		public int put_H264OverlayParameters(H264OverlayParameters parameters) { OverlayParameters = parameters; return 0; }
		public int SetFrameRate(int fps) { EncoderParameters.frame_interval_ms = 1000 / Math.Max(1, fps); return 0; }
	}

	/// <summary>Plain H.264 decoder.</summary>
	public class H264Decoder : StandInFilter
	{
	}

	/// <summary>The AMR encoder's COM class, as Encoder creates it: its object is an <see cref="AMREncoderFilter"/> (see ComClassFactory).</summary>
	[ComImport, Guid("c0f0308b-2c6b-4365-962d-8b548f5f9a44")]
	public class AMREncoder
	{
	}

	/// <summary>Plain AMR encoder: keeps its parameters.</summary>
	public class AMREncoderFilter : StandInFilter, IAMREncoder
	{
		public int AMRMode { get; private set; }
		public int Bitrate { get; private set; }

		public int put_AMRMode(int mode) { AMRMode = mode; return 0; }
		public int put_Bitrate(int bitrate) { Bitrate = bitrate; return 0; }
	}

	/// <summary>A Melledor source that reads a named shared file.</summary>
	public abstract class SharedFileSource : StandInFilter
	{
		public string SharedFile { get; private set; }

		protected SharedFileSource()
		{
			AddPin(PinDirection.Output, PinCategory.Capture, MediaType.Video);
			AddPin(PinDirection.Output, PinCategory.Preview, MediaType.Video);
		}

		public int put_SharedFile(string sharedFile) { SharedFile = sharedFile; return 0; }
		public int get_SharedFile(out string sharedFile) { sharedFile = SharedFile; return 0; }
	}

	/// <summary>The Melledor shared-memory source.</summary>
	public class SMSource : SharedFileSource, ISMSource
	{
		public int FrameRate { get; private set; }

		public int SetFrameRate(int fps) { FrameRate = fps; return 0; }
	}

	/// <summary>The Melledor bitmap source.</summary>
	public class BMPSource : SharedFileSource, IBMPSource
	{
	}

	/// <summary>The Melledor YV12 source.</summary>
	public class YV12Source : SharedFileSource, IYV12Source
	{
	}
}
