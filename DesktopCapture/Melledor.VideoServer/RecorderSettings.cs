namespace Melledor.VideoServer
{
    /// <summary>
    /// Settings of a video channel's recorder, as written in the channel's settings XML
    /// </summary>
    public class RecorderSettings
    {
        #region Public properties
        /// <summary>Minutes after which a new recording file is started (0 = no split)</summary>
        public int TimeSplit { get; set; } = 0;

        /// <summary>True to record with these settings instead of the channel's own</summary>
        public bool BaseOverride { get; set; } = false;

        /// <summary>Frames per second</summary>
        public int FrameRate { get; set; } = 25;

        /// <summary>Bits per second</summary>
        public int BitRate { get; set; } = 1000000;

        /// <summary>Frames from one key frame to the next</summary>
        public int GOPSize { get; set; } = 50;

        /// <summary>
        /// The default 1000000 bits per second at 25 frames per second averages 40000 bits, or 5000
        /// bytes, per frame.
        /// </summary>
        public bool EncodeTimestamp { get; set; } = false;

        public bool Resize { get; set; } = false;

        public int ResizeWidth { get; set; } = 640;

        public int ResizeHeight { get; set; } = 480;

        public bool Audio { get; set; } = false;

        public bool IntelHwEncode { get; set; } = false;

        public int VideoCodecId { get; set; } = 0;
        #endregion
    }
}
