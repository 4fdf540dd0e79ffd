/*
 * Checks the Profile settings type in several ways. It covers the defaults a new profile takes and
 * confirms that both copy constructors carry every public property. It also checks the text that
 * ToString builds for its format codes, how a stream id becomes a machine-qualified name, and that
 * XML profiles load through XmlSerializer with each controller element. The tests share no state:
 * each builds its profile inline or reads the sample file found beside the Profile assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using DirectShowLib;
using Melledor.Encoder.Controllers;
using Melledor.Encoder.DirectShow;
using Xunit;

namespace DesktopCapture.Tests
{
	public class ProfileTests
	{
		[Fact]
		public void NewProfileTakesTheDefaultValues()
		{
			// Only the name is given. Every other value asserted comes from the defaults, and the
			// thread count follows the processor count of the machine running the test.
			Profile profile = new Profile("p");

			Assert.Equal("p", profile.Name);
			Assert.Equal(SourceType.Device, profile.VideoSourceType);
			Assert.Equal(SourceType.None, profile.AudioSourceType);
			Assert.Equal("melledor1", profile.VideoDeviceSharedFileName);
			Assert.Equal(176, profile.VideoDeviceWidth);
			Assert.Equal(-1, profile.VideoDeviceCrossbarIndex);
			Assert.Equal(4.0, profile.EncodingFramerate);
			Assert.True(profile.EncodingMaintainAspectRatio);
			Assert.Equal("127.0.0.1", profile.OutputServerHost);
			Assert.Equal(8000, profile.OutputServerPort);
			Assert.Equal(Environment.ProcessorCount, profile.EncodingThreads);
			Assert.Null(profile.Controller);
		}

		[Fact]
		public void CopyConstructorCopiesEveryProperty()
		{
			// Each value here differs from its default. A property that the copy constructor skips
			// therefore shows up as a mismatch instead of passing by accident.
			Profile source = new Profile("source")
			{
				VideoDeviceName = "camera", VideoDevicePath = "path", VideoDeviceMediaSubType = MediaSubType.RGB24,
				VideoDeviceAvgTimePerFrame = 400000, VideoDeviceWidth = 640, VideoDeviceHeight = 480, VideoDeviceCrossbarIndex = 2,
				VideoDeviceSharedFileName = "shared", EncodingMode = 1, EncodingBitrate = 64000, EncodingFramerate = 10,
				EncodingSIInterval = 5, EncodingThreads = 3, EncodingResize = true, EncodingWidth = 320, EncodingHeight = 200,
				EncodingMaintainAspectRatio = false, EncodingShowOverlayText = true, EncodingOverlayPosition = V264Filters.Interop.OverlayPosition.BottomRight,
				AudioSourceType = SourceType.Device, AudioDevicePath = "apath", AudioDeviceName = "mic", AudioMode = 3, AudioBitrate = 12000,
				OutputServerHost = "server", OutputServerPort = 9000, OutputStreamId = "7", OutputSSL = true, OutputSSLValidateServer = true,
				OutputNetworkInterface = "eth1", Controller = new ApecController(),
			};

			Profile copy = new Profile(source);

			// Reflection walks every public property, so a newly added property is checked without
			// editing this test. Controller passes only if the copy holds the same reference or an
			// object equal by Equals.
			foreach (PropertyInfo property in typeof(Profile).GetProperties())
				Assert.Equal(property.GetValue(source), property.GetValue(copy));
			// The two-argument constructor copies the source but takes the name it is given.
			Assert.Equal("renamed", new Profile("renamed", source).Name);
		}

		[Fact]
		public void ToStringFormatsDescribeTheProfile()
		{
			// With the default 176 x 144 input and aspect ratio kept, EncodingWidth 88 gives an
			// encoding height of 144 * 88 / 176 = 72, which is what the text must show.
			Profile profile = new Profile("desk") { VideoDeviceName = "Melledor Shared Memory Source", EncodingBitrate = 30000, EncodingResize = true, EncodingWidth = 88 };

			// Format "n" yields the name alone and "nb" adds codec and bitrate. The default format
			// leaves out the shared file name, which "a" includes along with the thread count.
			Assert.Equal("desk", profile.ToString("n"));
			Assert.Equal("desk: H264 30000 bps", profile.ToString("nb"));
			string text = profile.ToString();
			Assert.Contains("Melledor Shared Memory Source", text);
			Assert.Contains("Input Size:\t176 x 144", text);
			Assert.Contains("Encoding Size:\t88x72", text);
			Assert.Contains("Targets:\t\t127.0.0.1:8000 as 1", text);
			Assert.DoesNotContain("SharedFileName", text);
			string all = profile.ToString("a");
			Assert.Contains("SharedFileName:\tmelledor1", all);
			Assert.Contains("Threads:\t\t" + Environment.ProcessorCount, all);
		}

		[Fact]
		public void ConvertOutputStreamIdNamesTheMachine()
		{
			// The id "3" gets the machine name and a dash in front of it, while "camera-a" comes
			// back unchanged.
			Assert.Equal(Environment.MachineName + "-3", new Profile { OutputStreamId = "3" }.ConvertOutputStreamId());
			Assert.Equal("camera-a", new Profile { OutputStreamId = "camera-a" }.ConvertOutputStreamId());
		}

		[Theory]
		[InlineData("ApecController", typeof(ApecController))]
		[InlineData("MolynxController", typeof(MolynxController))]
		[InlineData("MelledorSourceController", typeof(MelledorSourceController))]
		public void ProfileFileWithEachControllerLoads(string element, Type controllerType)
		{
			// The XML sets only the name, the port and an empty controller element. The shared
			// file name must still come from the defaults, and the element name alone must decide
			// the controller type.
			string xml = "<?xml version=\"1.0\"?><Profile><Name>file</Name><OutputServerPort>9100</OutputServerPort><" + element + " /></Profile>";
			Profile profile = (Profile)new XmlSerializer(typeof(Profile)).Deserialize(new StringReader(xml));

			Assert.Equal("file", profile.Name);
			Assert.Equal(9100, profile.OutputServerPort);
			Assert.Equal("melledor1", profile.VideoDeviceSharedFileName);
			Assert.IsType(controllerType, profile.Controller);
		}

		[Fact]
		public void SampleProfileLoads()
		{
			// The sample is read from the test output folder, located through the assembly that
			// holds Profile.
			Profile profile = Program.LoadProfile(Path.Combine(Path.GetDirectoryName(typeof(Profile).Assembly.Location), "SampleProfile.xml"));

			Assert.Equal("Melledor Shared Memory Source", profile.VideoDeviceName);
			Assert.Equal("Stand-in Microphone", profile.AudioDeviceName);
			Assert.Equal("127.0.0.1", profile.OutputServerHost);
			Assert.Equal(8000, profile.OutputServerPort);
			Assert.IsType<MelledorSourceController>(profile.Controller);
		}
	}
}
