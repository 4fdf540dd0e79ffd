/*
 * Drives Encoder through preview, capture, stop and data-saver changes, inspects the DirectShow
 * filter graph it builds, and checks device lookup and media subtype naming in DsUtility. xUnit
 * constructs the class for each test and calls Dispose afterwards, so every test gets a fresh
 * Encoder and empty event lists. The constructor subscribes to VideoDimensionsChanged and
 * ServerStatusChanged so tests can read the last reported event. CreateProfile supplies a baseline
 * profile whose controller exposes the source filter, and Source and Filter reach through that
 * controller into the graph the encoder built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DirectShowLib;
using Melledor.Encoder.Controllers;
using Melledor.Encoder.DirectShow;
using V264Filters.Interop;
using Xunit;

namespace DesktopCapture.Tests
{
	public class EncoderTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own Encoder, created with a new Windows Forms Control.
		/// </summary>
		private readonly Encoder _encoder = new Encoder(new Control());
		/// <summary>
		/// Filled by the event handlers; tests read the last entry as the most recent report.
		/// </summary>
		private readonly List<VideoDimensionsEventArgs> _dimensions = new List<VideoDimensionsEventArgs>();
		private readonly List<ServerStatusEventArgs> _serverStatus = new List<ServerStatusEventArgs>();

		public EncoderTests()
		{
			_encoder.VideoDimensionsChanged += (s, e) => _dimensions.Add(e);
			_encoder.ServerStatusChanged += (s, e) => _serverStatus.Add(e);
		}

		public void Dispose()
		{
			// Releases the encoder after each test, so graphs from one test do not carry into the
			// next.
			_encoder.Dispose();
		}

		private static Profile CreateProfile()
		{
			// 500000 is in DirectShow's 100-nanosecond units, i.e. 50 ms per frame or 20 frames
			// per second, at 320 by 240.
			return new Profile("test")
			{
				VideoDeviceName = "Melledor Shared Memory Source", VideoDeviceWidth = 320, VideoDeviceHeight = 240,
				VideoDeviceAvgTimePerFrame = 500000, VideoDeviceSharedFileName = "melledor7",
				OutputServerPort = ClosedPort(), OutputStreamId = "1", Controller = new MelledorSourceController(),
			};
		}

		/// <summary>
		/// Port 0 lets the OS pick a free loopback port; stopping the listener right away leaves a
		/// port number with nothing listening on it at that moment.
		/// </summary>
		private static int ClosedPort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		private static StandInFilter Source(Profile profile)
		{
			// The cast throws InvalidCastException if the profile's controller or its ISMSource is
			// of a different type.
			return (StandInFilter)((MelledorSourceController)profile.Controller).ISMSource;
		}

		private static T Filter<T>(Profile profile)
		{
			// Single throws unless the graph holds exactly one filter of type T.
			return ((FilterGraph)Source(profile).Graph).Filters.OfType<T>().Single();
		}

		[Fact]
		public void PreviewBuildsTheGraphWithTheProfilesDevice()
		{
			Profile profile = CreateProfile();

			_encoder.StartPreview(profile);

			Assert.Equal(EncoderStatus.Previewing, _encoder.EncoderStatus);
			Assert.Equal("melledor7", _encoder.GetCurrentSharedMemoryValue());
			StandInFilter source = Source(profile);
			Assert.True(source.Running);
			Assert.Equal("Melledor Shared Memory Source", source.Name);
			AMMediaType mediaType;
			((IAMStreamConfig)DsFindPin.ByCategory(source, PinCategory.Capture, 0)).GetFormat(out mediaType);
			VideoInfoHeader vih = (VideoInfoHeader)Marshal.PtrToStructure(mediaType.formatPtr, typeof(VideoInfoHeader));
			// The structure is copied out by PtrToStructure before FreeAMMediaType runs; reversing
			// the order would read released memory.
			DsUtils.FreeAMMediaType(mediaType);
			// 320L makes the array long[], because AvgTimePerFrame is a long and Width and Height
			// widen to it.
			Assert.Equal(new[] { 320L, 240, 500000 }, new[] { vih.BmiHeader.Width, vih.BmiHeader.Height, vih.AvgTimePerFrame });
			// Preview reports input and output dimensions of 320 by 240, matching the profile.
			Assert.Equal(new[] { 320, 240, 320, 240 }, new[] { _dimensions.Last().InputWidth, _dimensions.Last().InputHeight, _dimensions.Last().OutputWidth, _dimensions.Last().OutputHeight });
		}

		[Fact]
		public void PreviewOfAnUnknownDeviceFails()
		{
			Profile profile = CreateProfile();
			profile.VideoDeviceName = "No Such Camera";

			// A device name that matches nothing must throw EncoderException and leave the status
			// at Stopped.
			EncoderException exception = Assert.Throws<EncoderException>(() => _encoder.StartPreview(profile));

			Assert.Equal("Unable to find specified video device.", exception.Message);
			Assert.Equal(EncoderStatus.Stopped, _encoder.EncoderStatus);
		}

		[Fact]
		public void CaptureConfiguresTheSenderAndTheEncoders()
		{
			Profile profile = CreateProfile();
			profile.EncodingBitrate = 48000;
			// 2.5 seconds is expected back as si_frame_interval_ms 2500.
			profile.EncodingSIInterval = 2.5;
			profile.EncodingThreads = 3;
			profile.OutputSSL = true;
			profile.OutputNetworkInterface = "lo";

			_encoder.StartCapture(profile);

			Assert.Equal(EncoderStatus.Encoding, _encoder.EncoderStatus);
			V264TcpSender sender = Filter<V264TcpSender>(profile);
			// StreamId is expected as the machine name plus "-" plus OutputStreamId "1".
			Assert.Equal(new object[] { "127.0.0.1", profile.OutputServerPort, Environment.MachineName + "-1", "usr=&pass=", true, "lo", 10, true, false },
				new object[] { sender.Host, sender.Port, sender.StreamId, sender.StreamInfo, sender.SSL, sender.NetworkInterface, sender.MaxBufferSeconds, sender.NoDelay, sender.UseUDP });
			H264EncoderParameters parameters = Filter<H264Encoder>(profile).EncoderParameters;
			Assert.Equal(new[] { 48000, 250, 2500, 3, 0 }, new[] { parameters.bitrate, parameters.frame_interval_ms, parameters.si_frame_interval_ms, parameters.threads, parameters.codec });
			Assert.True(sender.Running);
		}

		[Fact]
		public void CaptureWithAnAudioDeviceRunsTheAmrEncoderAndCapturesAgainAfterStop()
		{
			Profile profile = CreateProfile();
			profile.AudioSourceType = SourceType.Device;
			profile.AudioDeviceName = "Stand-in Microphone";
			profile.AudioMode = 7;
			profile.AudioBitrate = 12200;

			_encoder.StartCapture(profile);
			AMREncoderFilter amrEncoder = Filter<AMREncoderFilter>(profile);
			Assert.Equal(EncoderStatus.Encoding, _encoder.EncoderStatus);
			Assert.Equal(new[] { 7, 12200 }, new[] { amrEncoder.AMRMode, amrEncoder.Bitrate });
			Assert.True(amrEncoder.Running);

			// After Stop, the AMR filter from the first capture must no longer run.
			_encoder.Stop();
			Assert.False(amrEncoder.Running);
			_encoder.StartCapture(profile);
			Assert.Equal(EncoderStatus.Encoding, _encoder.EncoderStatus);
			// The filter is looked up again in the current graph rather than reusing amrEncoder.
			Assert.True(Filter<AMREncoderFilter>(profile).Running);
		}

		[Fact]
		public void StopReleasesTheGraph()
		{
			Profile profile = CreateProfile();
			_encoder.StartCapture(profile);
			V264TcpSender sender = Filter<V264TcpSender>(profile);

			_encoder.Stop();

			Assert.Equal(EncoderStatus.Stopped, _encoder.EncoderStatus);
			Assert.False(sender.Running);
			Assert.False(Source(profile).Running);
			Assert.Equal(ConnectionStatus.Disconnected, _encoder.ConnectionStatus);
			// After Stop, the input width, the output height and the last reported input width
			// must add up to zero.
			Assert.Equal(0, _encoder.InputVideoWidth + _encoder.OutputVideoHeight + _dimensions.Last().InputWidth);
		}

		[Fact]
		public void DataSaverPutsTheLocalSettingsQuantParameters()
		{
			Profile profile = CreateProfile();
			_encoder.StartCapture(profile);
			H264Encoder h264Encoder = Filter<H264Encoder>(profile);

			// QuantParameters are read right after each toggle, so the values reflect that
			// setting.
			_encoder.DataSaver = true;
			H264QuantParameters on = h264Encoder.QuantParameters;
			_encoder.DataSaver = false;
			H264QuantParameters off = h264Encoder.QuantParameters;

			// With DataSaver on, the minimums come from LocalSettings and the maximums are 51 for
			// Intel and 69 for x264.
			Assert.Equal(new[] { Program.LocalSettings.DataSaverQuantIntel, 51, Program.LocalSettings.DataSaverQuantX264, 69 },
				new[] { on.intel_min_quant, on.intel_max_quant, on.x264_min_quant, on.x264_max_quant });
			// With DataSaver off, only the x264 maximum of 69 remains and the rest are zero.
			Assert.Equal(new[] { 0, 0, 0, 69 }, new[] { off.intel_min_quant, off.intel_max_quant, off.x264_min_quant, off.x264_max_quant });
		}

		[Theory]
		[InlineData(@"@device:sw:melledor\bmpsource", "Melledor Shared Memory Source", true, typeof(BMPSource))]
		[InlineData("", "melledor yv12 source", false, typeof(YV12Source))]
		[InlineData("", "Shared Memory", true, typeof(SMSource))]
		[InlineData("", "Shared Memory", false, null)]
		[InlineData("", "", true, null)]
		public void VideoDeviceIsFoundByPathThenNameThenPartialName(string path, string name, bool allowPartialNameMatch, Type expected)
		{
			// The rows cover a match by device path, an exact name, a partial name allowed and
			// then disallowed, and an empty name that matches nothing.
			IBaseFilter filter = DsUtility.GetVideoDeviceFilter(path, name, allowPartialNameMatch);

			// Comparing types lets a null result stand for "not found".
			Assert.Equal(expected, filter == null ? null : filter.GetType());
		}

		[Fact]
		public void MediaSubTypesAreNamed()
		{
			Assert.Equal("RGB32", DsUtility.GetMediaSubTypeString(MediaSubType.RGB32));
			// The YV12 subtype is given as a literal GUID and must map to its name.
			Assert.Equal("YV12", DsUtility.GetMediaSubTypeString(new Guid("32315659-0000-0010-8000-00aa00389b71")));
			// An unknown GUID falls back to its own string form.
			Assert.Equal(Guid.Empty.ToString(), DsUtility.GetMediaSubTypeString(Guid.Empty));
		}
	}
}
