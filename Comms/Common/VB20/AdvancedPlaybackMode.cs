namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// The advanced playback mode to control the playback of a video.
    /// </summary>
    public enum AdvancedPlaybackMode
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
        /// <summary>
        /// Jump forward in time by 30 seconds.
        /// </summary>
        JumpForward = 3,
        /// <summary>
        /// Jump backwards in time by 30 seconds.
        /// </summary>
        JumpBackward = 4,
    }
}
