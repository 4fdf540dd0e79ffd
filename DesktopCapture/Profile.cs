/*
 * Holds one capture-and-streaming configuration: the video and audio sources, the encoder
 * settings, the streaming server output and an optional camera controller. Category, DisplayName
 * and Description attributes describe each setting for a property editor. For XML serialization,
 * each DefaultValue attribute paired with a ShouldSerialize method keeps values equal to their
 * defaults out of the output. A new profile gets its defaults by reflecting over those
 * DefaultValue attributes, while the copy constructor takes every setting from another profile.
 * ToString renders a tab-aligned text summary at several levels of detail, and
 * ConvertOutputStreamId turns a purely numeric stream id into one qualified by the machine name.
 */
using DirectShowLib;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Melledor.Encoder;
using Melledor.Encoder.Controllers;
using Melledor.Encoder.DirectShow;


namespace DesktopCapture
{
	/// <summary>
	/// Implements IFormattable so callers can pick a summary style by format code: "n" gives the
	/// name, "nb" gives name, codec and bitrate, and "a" or any other code gives the full
	/// multi-line summary ("a" adds more device detail).
	/// </summary>
	public class Profile : IFormattable
	{
	#region Generic Attributes
		/// <summary>
		/// Each category name starts with its own number of zero-width spaces: Profile seven, Video
		/// six, Video Encoding five, Audio three, Controller two, Output one. They are invisible on
		/// screen, but grouping needs an exact string match, so a property added to a category must
		/// copy that category's prefix exactly.
		/// </summary>
		[Category("\u200B\u200B\u200B\u200B\u200B\u200B\u200BProfile")]
		[DisplayName("Name")]
		[Description("Indicates the name used to identify this profile.")]
		public string		Name { get; set; }
	#endregion

	#region Video Attributes
		[Category("\u200B\u200B\u200B\u200B\u200B\u200BVideo")]
		[DisplayName("Source")]
		[Description("Indicates the video input source type.")]
		[DefaultValue(SourceType.Device)]
		public SourceType	VideoSourceType { get; set; }
		/// <summary>
		/// The XmlSerializer calls ShouldSerialize{Property} methods to decide whether to write an
		/// element. Each one here returns false when the value equals the default the constructor
		/// would give, so such values never appear in saved XML.
		/// </summary>
		public bool ShouldSerializeVideoSourceType()	{ return VideoSourceType != SourceType.Device; }

		[Category("\u200B\u200B\u200B\u200B\u200B\u200BVideo")]
		[DisplayName("Device Path")]
		[Description("Indicates the path identifier for a video source, when the type is a device.")]
		[DefaultValue("")]
		public string VideoDevicePath { get; set; }
		public bool ShouldSerializeVideoDevicePath()	{ return VideoDevicePath != string.Empty; }

		[Category("\u200B\u200B\u200B\u200B\u200B\u200BVideo")]
		[DisplayName("Device Name")]
		[Description("Indicates the name identifier for a video source, when the type is a device.")]
		[DefaultValue("")]
		public string VideoDeviceName { get; set; }
		public bool ShouldSerializeVideoDeviceName()	{ return VideoDeviceName != string.Empty; }

		[Category("\u200B\u200B\u200B\u200B\u200B\u200BVideo")]
		[DisplayName("Media SubType")]
		[Description("Indicates the video input format type, when the type is a device.")]
		public Guid			VideoDeviceMediaSubType { get; set; }
		/// <summary>
		/// This property has no DefaultValue attribute, so ApplyDefaultValues skips it; the
		/// constructor sets Guid.Empty explicitly instead.
		/// </summary>
		public bool ShouldSerializeVideoDeviceMediaSubType()	{ return VideoDeviceMediaSubType != Guid.Empty; }

		[Category("\u200B\u200B\u200B\u200B\u200B\u200BVideo")]
		[DisplayName("Input AvgTimePerFrame")]
		[Description("Indicates The average display time of the input video frames from an input device, in 100-nanosecond units.")]
		[DefaultValue(0)]
		public long			VideoDeviceAvgTimePerFrame { get; set; }
		/// <summary>
		/// Uses 100-nanosecond units, so 333333 is about 30 frames per second (10,000,000 /
		/// 333,333). Zero is the default and is not serialized.
		/// </summary>
		public bool ShouldSerializeVideoDeviceAvgTimePerFrame()	{ return VideoDeviceAvgTimePerFrame != 0; }

		[Category("\u200B\u200B\u200B\u200B\u200B\u200BVideo")]
		[DisplayName("Width")]
		[Description("Specifies the width of the video input, in pixels.")]
		[DefaultValue(176)]
		public int			VideoDeviceWidth { get; set; }
		/// <summary>
		/// Width and height also feed the aspect-ratio calculation in ToString, where the width is
		/// the divisor.
		/// </summary>
		public bool ShouldSerializeVideoDeviceWidth()	{ return VideoDeviceWidth != 176; }

		[Category("\u200B\u200B\u200B\u200B\u200B\u200BVideo")]
		[DisplayName("Height")]
		[Description("Specifies the height of the video input, in pixels.")]
		[DefaultValue(144)]
		public int			VideoDeviceHeight { get; set; }
		public bool ShouldSerializeVideoDeviceHeight()	{ return VideoDeviceHeight != 144; }

		[Category("\u200B\u200B\u200B\u200B\u200B\u200BVideo")]
		[DisplayName("Crossbar Index")]
		[Description("Indicates which analog video input is to be used for a video device.")]
		[DefaultValue(-1)]
		public int			VideoDeviceCrossbarIndex { get; set; }
		public bool ShouldSerializeVideoDeviceCrossbarIndex()	{ return VideoDeviceCrossbarIndex != -1; }

		[Category("\u200B\u200B\u200B\u200B\u200B\u200BVideo")]
		[DisplayName("Analog Video Standard")]
		[Description("Indicates the format of the video input analog signal.")]
		[DefaultValue(AnalogVideoStandard.None)]
		public AnalogVideoStandard VideoDeviceAnalogVideoStandard { get; set; }
		public bool ShouldSerializeVideoDeviceAnalogVideoStandard()	{ return VideoDeviceAnalogVideoStandard != AnalogVideoStandard.None; }

		[Category("\u200B\u200B\u200B\u200B\u200B\u200BVideo")]
		[DisplayName("Shared Filename")]
		[Description("Indicates the identifier of the shared file to be used when the input is a Melledor Bitmap or YV12 filter.")]
		[DefaultValue("melledor1")]
		public string		VideoDeviceSharedFileName { get; set; }
		public bool ShouldSerializeVideoDeviceSharedFileName()	{ return VideoDeviceSharedFileName != "melledor1"; }
	#endregion

	#region Audio Attributes
		[Category("\u200B\u200B\u200BAudio")]
		[DisplayName("Source")]
		[Description("Indicates the audio input source type.")]
		[DefaultValue(SourceType.None)]
		public SourceType	AudioSourceType { get; set; }
		/// <summary>
		/// Audio defaults to no source, unlike video, which defaults to a device.
		/// </summary>
		public bool ShouldSerializeAudioSourceType()	{ return AudioSourceType != SourceType.None; }

		[Category("\u200B\u200B\u200BAudio")]
		[DisplayName("Device Path")]
		[Description("Indicates the path identifier for an audio source, when the type is a device.")]
		public string AudioDevicePath { get; set; }
		/// <summary>
		/// This property has no DefaultValue attribute, so ApplyDefaultValues leaves it unset on a
		/// new profile.
		/// </summary>
		public bool ShouldSerializeAudioDevicePath() { return AudioDevicePath != string.Empty; }

		[Category("\u200B\u200B\u200BAudio")]
		[DisplayName("Device Name")]
		[Description("Indicates the name identifier for an audio source, when the type is a device.")]
		[DefaultValue("")]
		public string AudioDeviceName { get; set; }
		public bool ShouldSerializeAudioDeviceName() { return AudioDeviceName != string.Empty; }

	#endregion

	#region Video Encoding Attributes
		private int			_EncodingMode;
		/// <summary>
		/// This property's category string differs from the other encoding settings ("Video
		/// Encoding Mode" rather than "Video Encoding"), so the editor shows it in a group of its
		/// own. ToString reads 1 as H265 and every other value as H264.
		/// </summary>
		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding Mode")]
		[DisplayName("Codec")]
		[Description("Indicates the codec with which to encode the video.")]
		[DefaultValue(0)]
		public int	EncodingMode {
			get { return _EncodingMode; }
			set { _EncodingMode = value; }
		}
		public bool ShouldSerializeEncodingMode()	{ return EncodingMode != 0; }

		private int		_EncodingBitrate;
		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Bitrate")]
		[Description("Indicates the bitrate at which to encode the video, in bits per second.")]
		[DefaultValue(20000)]
		public int	EncodingBitrate {
			get { return _EncodingBitrate; }
			set { _EncodingBitrate = value; }
		}
		public bool ShouldSerializeEncodingBitrate()	{ return EncodingBitrate != 20000; }

		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Framerate")]
		[Description("Indicates the frame rate at which to encode the video, in frames per second.")]
		[DefaultValue(4.0)]
		public double		EncodingFramerate { get; set; }
		/// <summary>
		/// Compares the double exactly with 4.0, so any other stored value, even one very close to
		/// 4.0, is written out.
		/// </summary>
		public bool ShouldSerializeEncodingFramerate()	{ return EncodingFramerate != 4.0; }

		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("SI Interval")]
		[Description("Indicates at what time interval to generate an intra frame, in seconds.")]
		[DefaultValue(0.0)]
		public double		EncodingSIInterval { get; set; }
		public bool ShouldSerializeEncodingSIInterval()	{ return EncodingSIInterval != 0; }

		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Resize")]
		[Description("Indicates whether the encoder should resize the video prior to encoding.")]
		[DefaultValue(false)]
		public bool		EncodingResize { get; set; }
		/// <summary>
		/// The default is false, so the flag itself decides: it is serialized only when true.
		/// </summary>
		public bool ShouldSerializeEncodingResize()	{ return EncodingResize; }

		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Resize Width")]
		[Description("Indicates the resize width prior to encoding.")]
		[DefaultValue(0)]
		public int			EncodingWidth { get; set; }
		public bool ShouldSerializeEncodingWidth()	{ return EncodingWidth != 0; }

		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Resize Height")]
		[Description("Indicates the resize height prior to encoding.")]
		[DefaultValue(0)]
		public int			EncodingHeight { get; set; }
		public bool ShouldSerializeEncodingHeight()	{ return EncodingHeight != 0; }

		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Maintain Aspect Ratio")]
		[Description("Indicates whether encoding resize should maintain input aspect ratio. (EncodingHeight will be ignored)")]
		[DefaultValue(true)]
		public bool EncodingMaintainAspectRatio { get; set; }
		/// <summary>
		/// The default is true, so the setting is written only when it is false. When true,
		/// ToString derives the encoded height from the input size instead of using EncodingHeight.
		/// </summary>
		public bool ShouldSerializeEncodingMaintainAspectRatio() { return !EncodingMaintainAspectRatio; }

		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Resize Algorithm")]
		[Description("Algorithm to use during encoder resize.")]
		[DefaultValue(ScaleAlgorithm.Bilinear)]
		public ScaleAlgorithm EncodingScaleAlgorithm { get; set; }
		public bool ShouldSerializeEncodingScaleAlgorithm() { return EncodingScaleAlgorithm != ScaleAlgorithm.Bilinear; }

		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Show Overlay Text")]
		[Description("Encode the Overlay Text into the image.")]
		[DefaultValue(false)]
		public bool EncodingShowOverlayText { get; set; }
		public bool ShouldSerializeEncodingShowOverlayText() { return EncodingShowOverlayText; }
		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Overlay Text")]
		[Description("The Overlay Text to encode into the image.")]
		[DefaultValue(OverlayText.DateTime)]
		public OverlayText EncodingOverlayText { get; set; }
		public bool ShouldSerializeEncodingOverlayText() { return EncodingOverlayText != OverlayText.DateTime; }
		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Overlay Position")]
		[Description("The position to encode the OverlayText in the image.")]
		[DefaultValue(default(V264Filters.Interop.OverlayPosition))]
		public V264Filters.Interop.OverlayPosition EncodingOverlayPosition { get; set; }
		/// <summary>
		/// The default is the enum's zero value, and only other positions are serialized.
		/// </summary>
		public bool ShouldSerializeEncodingOverlayPosition() { return EncodingOverlayPosition != default(V264Filters.Interop.OverlayPosition); }

		[Category("\u200B\u200B\u200B\u200B\u200BVideo Encoding")]
		[DisplayName("Threads")]
		[Description("Indicates the number of threads to use for the encoding process.")]
		public int			EncodingThreads { get; set; }
		/// <summary>
		/// This property has no DefaultValue attribute. The constructor uses the current processor
		/// count instead, and the same count is the "unchanged" test here. For example, 8 threads
		/// saved on an 8-core machine writes no element. The XmlSerializer builds objects through
		/// the parameterless constructor, so loading that XML on a 4-core machine yields 4 threads.
		/// </summary>
		public bool ShouldSerializeEncodingThreads()	{ return EncodingThreads != Environment.ProcessorCount; }

		[Category("\u200B\u200B\u200BAudio")]
		[DisplayName("Mode")]
		[Description("Indicates the audio encoding mode.")]
		[DefaultValue(0)]
		public int			AudioMode { get; set; }
		/// <summary>
		/// ToString knows codes 0 to 11: 0–7 are AMR modes, 8 and 9 are PCM a-law and u-law, and 10
		/// and 11 are Opus mono and stereo.
		/// </summary>
		public bool ShouldSerializeAudioMode()			{ return AudioMode != 0; }

		[Category("\u200B\u200B\u200BAudio")]
		[DisplayName("Bitrate")]
		[Description("Indicates the audio encoding bitrate.")]
		[DefaultValue(32000)]
		public int			AudioBitrate { get; set; }
		public bool ShouldSerializeAudioBitrate()		{ return AudioBitrate != 32000; }
		#endregion

	#region Output Properties
		[Category("\u200BOutput")]
		[DisplayName("Server Host")]
		[Description("Indicates the host name or IP address of the Melledor Streaming Server.")]
		[DefaultValue("127.0.0.1")]
		public string		OutputServerHost { get; set; }
		public bool ShouldSerializeOutputServerHost()	{ return OutputServerHost != "127.0.0.1"; }

		[Category("\u200BOutput")]
		[DisplayName("Server Port")]
		[Description("Indicates the TCP port number to connect to on the Melledor Streaming Server.")]
		[DefaultValue(8000)]
		public int			OutputServerPort { get; set; }
		public bool ShouldSerializeOutputServerPort()	{ return OutputServerPort != 8000; }

		[Category("\u200BOutput")]
		[DisplayName("Server StreamId")]
		[Description("Indicates the stream id to connect to the Melledor Streaming Server with.")]
		[DefaultValue("1")]
		public string		OutputStreamId { get; set; }
		/// <summary>
		/// Kept as a string so that non-numeric ids are possible; ConvertOutputStreamId qualifies
		/// numeric ids with the machine name.
		/// </summary>
		public bool ShouldSerializeOutputStreamId()		{ return OutputStreamId != "1"; }

		[Category("\u200BOutput")]
		[DisplayName("SSL")]
		[Description("Indicates that the encoder should use SSL for encryption on connection to the Melledor Streaming Server.")]
		[DefaultValue(false)]
		public bool			OutputSSL { get; set; }
		public bool ShouldSerializeOutputSSL()			{ return OutputSSL; }

		[Category("\u200BOutput")]
		[DisplayName("Validate Server Certificate")]
		[Description("Indicates that the encoder should validate the certificate received when using a secure connection to the Melledor Streaming Server.")]
		[DefaultValue(false)]
		public bool			OutputSSLValidateServer { get; set; }
		public bool ShouldSerializeOutputSSLValidateServer()	{ return OutputSSLValidateServer; }

		[Category("\u200BOutput")]
		[DisplayName("Network")]
		[Description("Specified when a specific Network Interface is to be used for connection to the Melledor Streaming Server.")]
		[DefaultValue("")]
		public string		OutputNetworkInterface { get; set; }
		public bool ShouldSerializeOutputNetworkInterface()	{ return OutputNetworkInterface != string.Empty; }
	#endregion
			
	#region Controller Properties
		/// <summary>
		/// Each XmlElement attribute maps one concrete controller type to its own element name, so
		/// the serializer knows which type to write and read back. The null default means
		/// ApplyDefaultValues clears it, and a null controller writes no element.
		/// </summary>
		[Category("\u200B\u200BController")]
		[DisplayName("Controller")]
		[Description("Indicates the camera swiching options.")]
		[DefaultValue((string)null)]
		[XmlElement(ElementName = "ApecController", Type = typeof(ApecController))]
		[XmlElement(ElementName = "MolynxController", Type = typeof(MolynxController))]
		[XmlElement(ElementName = "MelledorSourceController", Type = typeof(MelledorSourceController))]
		public Controller Controller { get; set; }
	#endregion
	
		#region OutputSettings - helper methods
		/// <summary>
		/// Returns "MACHINENAME-3" for "3". A value that does not parse as an int, such as "cam",
		/// is returned unchanged, and so is null, because TryParse fails on it.
		/// </summary>
		public string ConvertOutputStreamId() {
			int streamNumber = 1;
			// TryParse overwrites the initial 1, and on a failed parse the number is not used.
			if (int.TryParse(OutputStreamId, out streamNumber)) {
				return string.Format("{0}-{1}", System.Environment.MachineName, streamNumber);
			}
			return OutputStreamId;
		}
		#endregion

		#region Constructor
		/// <summary>
		/// All constructors route to the two-argument one. Passing a null name with a source
		/// profile keeps that profile's name.
		/// </summary>
		public Profile(Profile profile) : this(null, profile) {}
		public Profile() : this(string.Empty) {}
		public Profile(string name) : this(name, null) {}
		public Profile(string name, Profile profile)
		{
			// With a source profile, every setting is copied across, including the controller, and
			// ApplyDefaultValues is not run.
			if (profile != null)
			{
				Name = name ?? profile.Name;
				VideoSourceType = profile.VideoSourceType;
				VideoDevicePath = profile.VideoDevicePath;
				VideoDeviceName = profile.VideoDeviceName;
				VideoDeviceMediaSubType = profile.VideoDeviceMediaSubType;
				VideoDeviceAvgTimePerFrame = profile.VideoDeviceAvgTimePerFrame;
				VideoDeviceWidth = profile.VideoDeviceWidth;
				VideoDeviceHeight = profile.VideoDeviceHeight;
				VideoDeviceCrossbarIndex = profile.VideoDeviceCrossbarIndex;
				VideoDeviceAnalogVideoStandard = profile.VideoDeviceAnalogVideoStandard;
				VideoDeviceSharedFileName = profile.VideoDeviceSharedFileName;
				EncodingMode = profile.EncodingMode;
				EncodingBitrate = profile.EncodingBitrate;
				EncodingFramerate=profile.EncodingFramerate;
				EncodingSIInterval=profile.EncodingSIInterval;
				EncodingThreads = profile.EncodingThreads;
				EncodingResize = profile.EncodingResize;
				EncodingWidth = profile.EncodingWidth;
				EncodingHeight = profile.EncodingHeight;
				EncodingMaintainAspectRatio=profile.EncodingMaintainAspectRatio;
				EncodingScaleAlgorithm = profile.EncodingScaleAlgorithm;
				EncodingShowOverlayText = profile.EncodingShowOverlayText;
				EncodingOverlayText = profile.EncodingOverlayText;
				EncodingOverlayPosition = profile.EncodingOverlayPosition;
				AudioSourceType = profile.AudioSourceType;
				AudioDevicePath = profile.AudioDevicePath;
				AudioDeviceName = profile.AudioDeviceName;
				AudioMode = profile.AudioMode;
				AudioBitrate = profile.AudioBitrate;
				OutputServerHost = profile.OutputServerHost;
				OutputServerPort = profile.OutputServerPort;
				OutputStreamId = profile.OutputStreamId;
				OutputSSL = profile.OutputSSL;
				OutputSSLValidateServer = profile.OutputSSLValidateServer;
				OutputNetworkInterface = profile.OutputNetworkInterface;
				Controller = profile.Controller;
			}
			else
			{
				// Name, the media subtype and the thread count lack DefaultValue attributes, so
				// they must be set here. ApplyDefaultValues then fills only the attributed
				// properties and leaves these three untouched.
				Name = name;
				VideoDeviceMediaSubType = Guid.Empty;
				EncodingThreads = Environment.ProcessorCount;
				ApplyDefaultValues(this);
			}
		}
		#endregion

		#region Output

		/// <summary>
		/// Walks every property through TypeDescriptor and assigns the value of its
		/// DefaultValueAttribute, if it has one. This keeps the constructor's defaults and the
		/// serializer's "is default" checks in line whenever an attribute is edited.
		/// </summary>
		private static void ApplyDefaultValues(object self) {
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(self)) {
				var attr = property.Attributes[typeof(DefaultValueAttribute)] as DefaultValueAttribute;
				if (attr != null) {
					property.SetValue(self, attr.Value);
				}
			}
		}

		/// <summary>
		/// The "G" format and the null format passed by the provider-only overload both fall
		/// through to the full summary. The format provider is ignored.
		/// </summary>
		public override string ToString() { return this.ToString("G", null); }
		public string ToString(string format) { return this.ToString(format, null); }
		public string ToString(IFormatProvider formatProvider) { return this.ToString(null, formatProvider); }
		public string ToString(string format, IFormatProvider formatProvider) {
			if (format == "n") { return Name; }
			if (format == "nb") {
				// For example: "Main: H264 20000 bps".
				return string.Format("{0}: {1} {2} bps", Name, (EncodingMode == 1 ? "H265" : "H264"), EncodingBitrate);
			}
			var sb = new System.Text.StringBuilder();
			sb.Append("Profile Name:\t");
			sb.Append(Name);
			sb.Append(Environment.NewLine);
			sb.Append("Video:\t\t");
			// Only None and Device add text after the "Video:" label. For a device, the input
			// size, encoder settings, resize, overlay and threads lines follow.
			if (VideoSourceType == SourceType.None) {
				sb.Append("-");
			}
			else if (VideoSourceType == SourceType.Device) {
				sb.Append(VideoDeviceName);
				sb.Append(Environment.NewLine);
				sb.Append("Input Size:\t");
				sb.Append(string.Format("{0} x {1}", VideoDeviceWidth, VideoDeviceHeight));
				// The "a" format adds the raw device details, with the media subtype turned into
				// readable text by DsUtility.
				if (format == "a") {
					sb.Append(Environment.NewLine);
					sb.Append("MediaSubType:\t");
					sb.Append(DsUtility.GetMediaSubTypeString(VideoDeviceMediaSubType));
					sb.Append(Environment.NewLine);
					sb.Append("AvgTimePerFrame:\t");
					sb.Append(VideoDeviceAvgTimePerFrame);
					sb.Append(Environment.NewLine);
					sb.Append("CrossbarIndex:\t");
					sb.Append(VideoDeviceCrossbarIndex);
					sb.Append(Environment.NewLine);
					sb.Append("AnalogStandard:\t");
					sb.Append(VideoDeviceAnalogVideoStandard);
					sb.Append(Environment.NewLine);
					sb.Append("SharedFileName:\t");
					sb.Append(VideoDeviceSharedFileName);
				}
				sb.Append(Environment.NewLine);
				sb.Append("Codec:\t\t");
				sb.Append(EncodingMode == 1 ? "H265" : "H264");
				sb.Append(Environment.NewLine);
				sb.Append("Bitrate:\t\t");
				sb.Append(EncodingBitrate);
				sb.Append(" bps");
				sb.Append(Environment.NewLine);
				sb.Append("Framerate:\t");
				sb.Append(EncodingFramerate);
				sb.Append(" fps");
				sb.Append(Environment.NewLine);
				sb.Append("SI Framerate:\t");
				sb.Append(EncodingSIInterval);
				sb.Append(" fps");
				// The line reads "Encoding Size:" followed by the width, an "x", and the height.
				if (EncodingResize) {
					sb.Append(Environment.NewLine);
					sb.Append("Encoding Size:\t");
					sb.Append(EncodingWidth);
					sb.Append("x");
					if (VideoSourceType == SourceType.Device) {
						if (EncodingMaintainAspectRatio) {
							// Uses integer arithmetic with the multiplication first. For example,
							// 320 × 144 / 176 = 46080 / 176 = 261, with the remainder dropped. A
							// zero VideoDeviceWidth here raises DivideByZeroException.
							sb.Append(EncodingWidth* VideoDeviceHeight/VideoDeviceWidth);
						}
						else {
							sb.Append(EncodingHeight);
						}
					}
					else {
						sb.Append(0);
					}
				}
				if (EncodingShowOverlayText) {
					sb.Append(Environment.NewLine);
					sb.Append("Overlay Text:\t");
					sb.Append(EncodingOverlayText);
					sb.Append(Environment.NewLine);
					sb.Append("Overlay Pos:\t");
					sb.Append(EncodingOverlayPosition);
				}
				// The thread count is shown for "a", or whenever it differs from this machine's
				// processor count.
				if (format == "a" || ShouldSerializeEncodingThreads()) {
					sb.Append(Environment.NewLine);
					sb.Append("Threads:\t\t");
					sb.Append(EncodingThreads);
				}
			}
			sb.Append(Environment.NewLine);
			sb.Append("Audio:\t\t");
			if (AudioSourceType == SourceType.None) {
				sb.Append("-");
			}
			else if (AudioSourceType == SourceType.Device) {
				sb.Append(AudioDeviceName);
				sb.Append(Environment.NewLine);
				sb.Append("Audio Mode:\t");
				// An audio mode outside 0–11 leaves the line with only its label.
				switch (AudioMode) {
				case 0: sb.Append("AMR Mode 0"); break;
				case 1: sb.Append("AMR Mode 1"); break;
				case 2: sb.Append("AMR Mode 2"); break;
				case 3: sb.Append("AMR Mode 3"); break;
				case 4: sb.Append("AMR Mode 4"); break;
				case 5: sb.Append("AMR Mode 5"); break;
				case 6: sb.Append("AMR Mode 6"); break;
				case 7: sb.Append("AMR Mode 7"); break;
				case 8: sb.Append("PCM alaw"); break;
				case 9: sb.Append("PCM ulaw"); break;
				case 10: sb.Append("Opus Mono"); break;
				case 11: sb.Append("Opus Stereo"); break;
				}
			}
			sb.Append(Environment.NewLine);
			// Shows the raw OutputStreamId, not the machine-qualified form from
			// ConvertOutputStreamId. The " as" suffix is left off when the id is null or empty.
			sb.Append("Targets:\t\t");
			sb.Append(OutputServerHost);
			sb.Append(":");
			sb.Append(OutputServerPort);

			if (!string.IsNullOrEmpty(OutputStreamId)) {
				sb.Append(" as ");
				sb.Append(OutputStreamId);
			}

			// The validation wording is added only when SSL is on, even if OutputSSLValidateServer
			// is set.
			if (OutputSSL) {
				sb.Append(Environment.NewLine);
				sb.Append("\t\t using SSL ");
				sb.Append(OutputSSLValidateServer ? "with" : "without");
				sb.Append(" validation");
			}

			// The network interface line is added only when an interface name is set.
			if(!string.IsNullOrEmpty(OutputNetworkInterface)) {
				sb.Append(Environment.NewLine);
				sb.Append("\t\t using \"");
				sb.Append(OutputNetworkInterface);
				sb.Append("\"");
			}
			return sb.ToString();
		}
		#endregion
	}
}
