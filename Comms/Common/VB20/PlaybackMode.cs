namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// The playback mode to control the playback of a video.
    /// </summary>
    public enum PlaybackMode
    {
        /// <summary>
        /// Turn playback on.
        /// </summary>
        On = 1,
        /// <summary>
        /// Turn playback off.
        /// </summary>
        Off = 0,
        /// <summary>
        /// Pause playback.
        /// </summary>
        Pause = 2,
    }
}
