/*
 * Exercises the video server library directly, without the form or encoder. It covers shared
 * memory image and text slots, written and read by two managers on one prefix and by a separately
 * compiled program run under mono. It also covers the scaler's downscale and clear on pinned
 * buffers, the recorder hooks and change notices of a channel subclass, the channel's XML
 * settings, and a desktop channel feeding shared memory. Shared memory tests use a fresh random
 * prefix so tests and runs do not see each other's data. Buffers handed to native calls are
 * pinned, and their handles are freed in finally blocks.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using Melledor.VideoServer;
using Melledor.VideoServer.Filters;
using Melledor.VideoServer.Utility;
using Microsoft.CSharp;
using Xunit;

namespace DesktopCapture.Tests
{
	public class VideoServerTests
	{
		/// <summary>A shared memory prefix no other test (or run) uses</summary>
		static string UniquePrefix()
		{
			// Twelve hex characters of a new GUID make the prefix distinct for every call.
			return "melledortest" + Guid.NewGuid().ToString("N").Substring(0, 12) + "_";
		}

		/// <summary>RGB32 pixels (B, G, R, X) that differ from pixel to pixel</summary>
		static byte[] TestPixels(int width, int height)
		{
			// Four bytes per pixel, so a 4 x 3 image takes 48 bytes.
			var pixels = new byte[width * height * 4];
			for (int i = 0; i < width * height; i++)
			{
				// Each channel uses its own formula of the pixel index and wraps through the byte
				// cast. For example, at i = 20 blue is 140, green is 261 wrapped to 5, and red is
				// 235.
				pixels[i * 4] = (byte)(i * 7);
				pixels[i * 4 + 1] = (byte)(i * 13 + 1);
				pixels[i * 4 + 2] = (byte)(255 - i);
				pixels[i * 4 + 3] = 255;
			}
			return pixels;
		}

		static byte[] Read(IntPtr data, int length)
		{
			var bytes = new byte[length];
			// Copies length bytes from the native address into a managed array so they can be
			// compared with Assert.Equal.
			Marshal.Copy(data, bytes, 0, length);
			return bytes;
		}

		[Fact]
		public void SharedMemoryImageAndTextAreReadBackByNameAndCleared()
		{
			string prefix = UniquePrefix();
			byte[] pixels = TestPixels(4, 3);
			using (var writerManager = new SharedMemoryManager(prefix))
			using (var readerManager = new SharedMemoryManager(prefix))
			{
				ISharedMemoryImageWriter imageWriter = writerManager.GetImageWriter(1);
				ISharedMemoryTextWriter textWriter = writerManager.GetTextWriter(1);
				Assert.True(imageWriter.SendImage(SharedMemoryFourCC.RGB32, 4, 3, pixels));
				Assert.True(textWriter.SendText("camera 1"));

				// a second manager on the same name opens the existing memory and sees what is there
				ISharedMemoryImageReader imageReader = readerManager.GetImageReader(1);
				ISharedMemoryTextReader textReader = readerManager.GetTextReader(1);
				// The buffer read back must match what was sent in format, in size and in every
				// byte.
				Assert.True(imageReader.GetLatestImageReadBuffer(out var format, out int width, out int height, out IntPtr data, out int size));
				Assert.Equal(SharedMemoryFourCC.RGB32, format);
				Assert.Equal(4, width);
				Assert.Equal(3, height);
				Assert.Equal(pixels, Read(data, size));
				Assert.True(textReader.ReadText(out string text));
				Assert.Equal("camera 1", text);
				// A 4096-character text must round-trip whole through the text slot.
				string longest = new string('x', 4096);
				Assert.True(textWriter.SendText(longest));
				Assert.True(textReader.ReadText(out text));
				Assert.Equal(longest, text);

				// After Clear, the image slot still reads successfully but with zero width and
				// height, and the text slot reads as an empty string.
				Assert.True(imageWriter.Clear());
				Assert.True(textWriter.Clear());
				Assert.True(imageReader.GetLatestImageReadBuffer(out format, out width, out height, out data, out size));
				Assert.Equal(0, width);
				Assert.Equal(0, height);
				Assert.True(textReader.ReadText(out text));
				Assert.Equal(string.Empty, text);
			}
		}

		/// <summary>What the other process runs: it opens the image by name and prints it</summary>
		const string ReaderProgram = @"
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Melledor.VideoServer;

static class Reader
{
	static int Main(string[] args)
	{
		// the program's assembly is found on MONO_PATH
		Type managerType = typeof(ISharedMemoryImageReader).Assembly.GetType(""Melledor.VideoServer.SharedMemoryManager"", true);
		object manager = Activator.CreateInstance(managerType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { args[0] }, null);
		var reader = (ISharedMemoryImageReader)managerType.GetMethod(""GetImageReader"").Invoke(manager, new object[] { int.Parse(args[1]) });
		SharedMemoryFourCC format;
		int width, height, size;
		IntPtr data;
		if (!reader.GetLatestImageReadBuffer(out format, out width, out height, out data, out size)) return 1;
		byte[] bytes = new byte[size];
		Marshal.Copy(data, bytes, 0, size);
		Console.WriteLine(format + "" "" + width + "" "" + height + "" "" + BitConverter.ToString(bytes));
		return 0;
	}
}
";

		[Fact]
		public void AnotherProcessReadsTheImageByName()
		{
			string prefix = UniquePrefix();
			byte[] pixels = TestPixels(2, 2);
			// The compiled reader references this assembly by path and finds it at run time
			// through the MONO_PATH set below.
			string assembly = typeof(SharedMemoryManager).Assembly.Location;
			// The folder is named after the unique prefix, and the finally block deletes it with
			// everything in it.
			string folder = Path.Combine(Path.GetTempPath(), prefix);
			Directory.CreateDirectory(folder);
			try
			{
				string reader = Path.Combine(folder, "reader.exe");
				// CodeDom compiles the reader source into an executable in that folder, and any
				// error fails the test with the compiler output as the message.
				var parameters = new CompilerParameters(new[] { "System.dll", assembly }, reader) { GenerateExecutable = true };
				CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, ReaderProgram);
				Assert.False(compiled.Errors.HasErrors, string.Join(Environment.NewLine, compiled.Output.Cast<string>()));

				using (var manager = new SharedMemoryManager(prefix))
				{
					// Slot 5 is written before the child starts, and this manager stays open until
					// the child has exited.
					Assert.True(manager.GetImageWriter(5).SendImage(SharedMemoryFourCC.RGB32, 2, 2, pixels));

					// The arguments are the quoted reader path, the quoted prefix and slot 5,
					// matching args[0] and args[1] in the reader program.
					var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" 5", reader, prefix))
					{
						UseShellExecute = false,
						RedirectStandardOutput = true,
						RedirectStandardError = true,
					};
					start.EnvironmentVariables["MONO_PATH"] = Path.GetDirectoryName(assembly);
					using (Process process = Process.Start(start))
					{
						// Output is expected as format, width, height and the bytes in the
						// hyphenated hex form of BitConverter.ToString.
						string output = process.StandardOutput.ReadToEnd();
						string errors = process.StandardError.ReadToEnd();
						Assert.True(process.WaitForExit(30000));
						// A nonzero exit code fails the test with the child's error output as the
						// message.
						Assert.True(0 == process.ExitCode, errors);
						Assert.Equal("RGB32 2 2 " + BitConverter.ToString(pixels), output.Trim());
					}
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ScaleHalvesAnImageByAveragingEachBlock()
		{
			// 4x4 RGB32 whose channels change linearly, so each 2x2 block averages exactly
			var source = new byte[4 * 4 * 4];
			for (int y = 0; y < 4; y++)
			{
				for (int x = 0; x < 4; x++)
				{
					int i = (y * 4 + x) * 4;
					source[i] = (byte)(16 * x + 64 * y);
					source[i + 1] = (byte)(200 - 10 * x - 20 * y);
					source[i + 2] = (byte)(50 * x + 2 * y);
					source[i + 3] = 255;
				}
			}
			// expected holds the mean of each 2x2 block per channel, where j / 2 picks the row and
			// j % 2 the column. For the top-left block's first channel the sum is 0 + 16 + 64 + 80
			// = 160, giving 40.
			var expected = new byte[2 * 2 * 4];
			for (int y = 0; y < 2; y++)
			{
				for (int x = 0; x < 2; x++)
				{
					for (int c = 0; c < 4; c++)
					{
						int sum = 0;
						for (int j = 0; j < 4; j++)
						{
							sum += source[((2 * y + j / 2) * 4 + 2 * x + j % 2) * 4 + c];
						}
						// Integer division is exact here. Every block sum divides by 4; for
						// instance channel 1's top-left sum is 200 + 190 + 180 + 170 = 740, giving
						// 185.
						expected[(y * 2 + x) * 4 + c] = (byte)(sum / 4);
					}
				}
			}
			var dest = new byte[2 * 2 * 4];

			// Pinning keeps the arrays from moving while the native scaler reads and writes
			// through their addresses.
			GCHandle sourceHandle = GCHandle.Alloc(source, GCHandleType.Pinned);
			GCHandle destHandle = GCHandle.Alloc(dest, GCHandleType.Pinned);
			try
			{
				using (var scalar = new ScalarShim())
				{
					// The last arguments, 16 and 8, equal each image's row length in bytes, 4 x 4
					// and 2 x 4. The test expects 0 from each call.
					Assert.Equal(0, scalar.Scale(
						new AvImage(SharedMemoryFourCC.RGB32, 4, 4, sourceHandle.AddrOfPinnedObject(), 16),
						new AvImage(SharedMemoryFourCC.RGB32, 2, 2, destHandle.AddrOfPinnedObject(), 8)));
				}
			}
			finally
			{
				sourceHandle.Free();
				destHandle.Free();
			}
			Assert.Equal(expected, dest);
		}

		[Fact]
		public void ClearImageFillsWithTheColourGiven()
		{
			var pixels = TestPixels(3, 2);
			GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
			try
			{
				var image = new AvImage(SharedMemoryFourCC.RGB32, 3, 2, handle.AddrOfPinnedObject(), 12);
				using (var scalar = new ScalarShim())
				{
					// BT.601 red: Y 81, U 90, V 240 -> R 255, G 0, B 0
					Assert.Equal(0, scalar.ClearImage(image, 81, 90, 240));
					for (int i = 0; i < 6; i++)
					{
						// Bytes are stored B, G, R, X, so red reads 0, 0, 255 with the fourth byte
						// at 255.
						Assert.Equal(new byte[] { 0, 0, 255, 255 }, new ArraySegment<byte>(pixels, i * 4, 4));
					}

					// no colour: black
					Assert.Equal(0, scalar.ClearImage(image));
					for (int i = 0; i < 6; i++)
					{
						Assert.Equal(new byte[] { 0, 0, 0, 255 }, new ArraySegment<byte>(pixels, i * 4, 4));
					}
				}
			}
			finally
			{
				handle.Free();
			}
		}

		/// <summary>A channel that notes the recorder hooks VideoChannel calls</summary>
		class TestChannel : VideoChannel
		{
			/// <summary>
			/// Each overridden hook appends its name here instead of recording, so tests see which
			/// hooks ran and in what order.
			/// </summary>
			public readonly List<string> Hooks = new List<string>();

			/// <summary>
			/// As the serialize test reads back, these base arguments set the following: id 3, name
			/// lobby, stoponidle true, record false and allowremoterecord true. They also pass the
			/// recorder settings and web config port 8081.
			/// </summary>
			public TestChannel(RecorderSettings recorderSettings) : base(3, "lobby", true, false, true, recorderSettings, 8081)
			{
			}

			protected override void StartRecorder() { Hooks.Add("StartRecorder"); }
			protected override void StopRecorder() { Hooks.Add("StopRecorder"); }
			protected override void StartNewRecorderFile() { Hooks.Add("StartNewRecorderFile"); }

			public override void Serialize(XmlTextWriter writer)
			{
				// Nothing of its own is written between BeginSerialize and EndSerialize.
				BeginSerialize(writer);
				EndSerialize(writer);
			}
		}

		static List<string> Changes(IVideoChannel channel)
		{
			var changes = new List<string>();
			// Only notices raised after this call are captured in the returned list.
			channel.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
			return changes;
		}

		[Fact]
		public void RecordOnAStoppedChannelStartsItRecording()
		{
			var channel = new TestChannel(null);
			IVideoChannel videoChannel = channel;
			List<string> changes = Changes(videoChannel);

			// Setting Record on a stopped channel starts it. That makes one StartRecorder call,
			// then the Record and Started notices in that order.
			videoChannel.Record = true;

			Assert.True(videoChannel.Started);
			Assert.Equal(new[] { "StartRecorder" }, channel.Hooks);
			Assert.Equal(new[] { "Record", "Started" }, changes);
		}

		[Fact]
		public void RecordOnAStartedChannelTogglesTheRecorder()
		{
			var channel = new TestChannel(null);
			IVideoChannel videoChannel = channel;
			// Start alone calls no recorder hook, and notices are collected only from here on.
			videoChannel.Start();
			Assert.Empty(channel.Hooks);
			List<string> changes = Changes(videoChannel);

			videoChannel.Record = true;
			// The repeated Record = true raises neither a hook call nor a notice.
			videoChannel.Record = true;
			videoChannel.Record = false;

			Assert.Equal(new[] { "StartRecorder", "StopRecorder" }, channel.Hooks);
			Assert.Equal(new[] { "Record", "Record" }, changes);
		}

		[Fact]
		public void EventRecordingTriggerStartsOneRecordingFile()
		{
			var channel = new TestChannel(null);
			IVideoChannel videoChannel = channel;

			videoChannel.EventRecordingTrigger();
			// A second trigger while event recording is already on does not start another file.
			videoChannel.EventRecordingTrigger();

			Assert.True(channel.EventRecording);
			Assert.Equal(new[] { "StartNewRecorderFile" }, channel.Hooks);
		}

		[Fact]
		public void SerializeWritesTheChannelAndItsRecorderSettings()
		{
			var settings = new RecorderSettings
			{
				TimeSplit = 15, BaseOverride = true, FrameRate = 12, BitRate = 256000, GOPSize = 24, EncodeTimestamp = true,
				Resize = true, ResizeWidth = 320, ResizeHeight = 240, Audio = true, IntelHwEncode = true, VideoCodecId = 7,
			};
			IVideoChannel channel = new TestChannel(settings);
			var text = new StringWriter();
			using (var writer = new XmlTextWriter(text))
			{
				channel.Serialize(writer);
			}

			var xml = new XmlDocument();
			xml.LoadXml(text.ToString());
			XmlElement element = xml.DocumentElement;
			Assert.Equal("videochannel", element.Name);
			Assert.Equal("3", element.GetAttribute("id"));
			Assert.Equal("lobby", element.GetAttribute("name"));
			// Booleans appear as True and False.
			Assert.Equal("True", element.GetAttribute("stoponidle"));
			Assert.Equal("False", element.GetAttribute("record"));
			Assert.Equal("True", element.GetAttribute("allowremoterecord"));
			Assert.Equal("8081", element.GetAttribute("webconfigport"));
			var recorder = new Dictionary<string, string>();
			// Child elements are collected by name into a dictionary that must equal these twelve
			// entries. A repeated element name would overwrite the earlier value.
			foreach (XmlNode node in element["recorder"].ChildNodes)
			{
				recorder[node.Name] = node.InnerText;
			}
			Assert.Equal(new Dictionary<string, string>
			{
				{ "split", "15" }, { "override", "True" }, { "fps", "12" }, { "bps", "256000" }, { "gop", "24" }, { "ts", "True" },
				{ "resize", "True" }, { "resizewidth", "320" }, { "resizeheight", "240" }, { "audio", "True" },
				{ "intelhwencode", "True" }, { "videocodecid", "7" },
			}, recorder);
		}

		[Fact]
		public void StartedDesktopChannelPutsItsImageIntoSharedMemory()
		{
			string prefix = UniquePrefix();
			using (var manager = new SharedMemoryManager(prefix))
			using (var readerManager = new SharedMemoryManager(prefix))
			{
				// The 64 and 48 given here are the width and height that the reader on slot 2 must
				// see.
				var channel = new DesktopVideoChannel(2, "desktop", manager, 20, 64, 48);
				ISharedMemoryImageReader reader = readerManager.GetImageReader(2);
				channel.Start();
				try
				{
					SharedMemoryFourCC format = SharedMemoryFourCC.I420;
					int width = 0, height = 0, size = 0;
					IntPtr data;
					// Polls every 20 ms for up to 10 s until a frame with nonzero width appears,
					// and each read must succeed even while the slot is still empty.
					for (var watch = Stopwatch.StartNew(); width == 0 && watch.ElapsedMilliseconds < 10000;)
					{
						Thread.Sleep(20);
						Assert.True(reader.GetLatestImageReadBuffer(out format, out width, out height, out data, out size));
					}
					Assert.Equal(string.Empty, channel.Error);
					Assert.Equal(SharedMemoryFourCC.RGB32, format);
					Assert.Equal(64, width);
					Assert.Equal(48, height);
					// A full RGB32 frame is 64 x 48 x 4 = 12288 bytes.
					Assert.Equal(64 * 48 * 4, size);
				}
				finally
				{
					// Stop runs in finally, so capture ends even when an assert fails, and before
					// the managers are disposed.
					channel.Stop();
				}
				Assert.False(channel.Started);
			}
		}
	}
}
