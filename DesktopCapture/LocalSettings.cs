/*
 * Per-machine encoder options as settable properties whose initializers are the defaults; nothing
 * here validates or applies them.
 */
namespace DesktopCapture
{
	/// <summary>
	/// The settings of this machine that the encoder builds its graph with.
	/// </summary>
	internal class LocalSettings
	{
		/// <summary>
		/// Three flags default to true (this one, AllowPartialNameMatch, NoDelay); the other five
		/// start false.
		/// </summary>
		public bool AllowDataSaver { get; set; } = true;
		public int DataSaverQuantIntel { get; set; } = 40;
		public int DataSaverQuantX264 { get; set; } = 45;
		public bool ROT { get; set; }
		public bool AllowPartialNameMatch { get; set; } = true;
		public int MaxVideoBufferSeconds { get; set; } = 10;
		public bool NoDelay { get; set; } = true;
		public bool UseUDP { get; set; }
		public bool IntelHWEncode { get; set; }
		public bool UseACMWrapper { get; set; }
		public int AudioBufferMs { get; set; } = 100;
		public bool WindowlessRendering { get; set; }
		public VideoRenderer VideoRenderer { get; set; } = VideoRenderer.Default;
	}
}
