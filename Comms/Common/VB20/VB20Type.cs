namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Indicates the format of the message.
    /// </summary>
    public enum VB20Type : byte
    {
        /// <summary>
        /// The input alarm status message format.
        /// </summary>
        AlarmInputStatus = 0,

        /// <summary>
        /// The output alarm status message format.
        /// </summary>
        AlarmOutputStatus = 1,

        /// <summary>
        /// The set alarm output status message format.
        /// </summary>
        SetAlarmOutput = 2,

        /// <summary>
        /// The set audio recording status message format.
        /// </summary>
        SetAudioRecording = 3,

        /// <summary>
        /// The audio recording status message format.
        /// </summary>
        AudioRecordingStatus = 4,

        /// <summary>
        /// The set JPEG recording status messsage format.
        /// </summary>
        SetJpgRecording = 5,

        /// <summary>
        /// The JPEG recording status message format.
        /// </summary>
        JpgRecordingStatus = 6,

        /// <summary>
        /// The eject card command format.
        /// </summary>
        EjectCard = 7,

        /// <summary>
        /// The card status command format.
        /// </summary>
        CardStatus = 8,

        /// <summary>
        /// The data file listing command format.
        /// </summary>
        DataFileListing = 9,

        /// <summary>
        /// The data file response message format.
        /// </summary>
        DataFile = 10,

        /// <summary>
        /// The GPS data message format.
        /// </summary>
        GPS = 11,

        /// <summary>
        /// Set the configuration as default command format.
        /// </summary>
        SetConfigAsDefault = 12,

        /// <summary>
        /// The remote reset command format.
        /// </summary>
        RemoteReset = 13,

        /// <summary>
        /// The restore default configuration command format.
        /// </summary>
        RestoreDefaultConfig = 14,

        /// <summary>
        /// The get configuration file command message format.
        /// </summary>
        GetConfigFile = 15,

        /// <summary>
        /// The configuration file response message format.
        /// </summary>
        SetConfigFile = 16,

        /// <summary>
        /// The set date and time command format.
        /// </summary>
        SetDateTime = 17,

        /// <summary>
        /// The get date and time command format.
        /// </summary>
        GetDateTime = 18,

        /// <summary>
        /// Returns the number of data files on the SC card.
        /// </summary>
        DataFileCount = 19,

        /// <summary>
        /// The audio out file listing format.
        /// </summary>
        AudioOutFileListing = 20,

        /// <summary>
        /// The start audio out file playback message format.
        /// </summary>
        StartAudioOutPlayback = 21,

        /// <summary>
        /// The audio out file playback status message format.
        /// </summary>
        AudioOutputStatus = 22,

        /// <summary>
        /// The stop audio out file playback message format.
        /// </summary>
        StopAudioOutPlayback = 23,

        /// <summary>
        /// The delete data file message format.
        /// </summary>
        DataFileDelete = 24,

        /// <summary>
        /// Retrieves a full listing of the data files.
        /// </summary>
        DataFileFullListing = 25,

        /// <summary>
        /// Message format sent by a streamservice to set the playback mode.
        /// </summary>
        SetPlayback = 26,

        /// <summary>
        /// Message format sent by a streamservice to set the video recording mode.
        /// </summary>
        SetVideoRecording = 27,

        /// <summary>
        /// Message format for the video recording status.
        /// </summary>
        VideoRecordingStatus = 28,

        /// <summary>
        /// Message format sent by a streamservice to set the alarm event status.
        /// </summary>
        AlarmEventStatus = 29,
        
        /// <summary>
        /// Message format sent by a streamservice to set an alarm event.
        /// </summary>
        AlarmEvent = 30,

        /// <summary>
        /// Message format used to log an alarm event to file.
        /// </summary>
        AlarmEventLog = 31,

        /// <summary>
        /// Message format sent by a streamservice to set vehicle movement detection (VMD) playback mode.
        /// </summary>
        SetVMDPlayback = 32,

        /// <summary>
        /// Message format retrieve the Networking properties
        /// </summary>
        NetworkStatus = 33,

        /// <summary>
        /// Message format send a freeze request/response
        /// </summary>
        FreezeBuffer = 34,

        /// <summary>
        /// Message format for a RawImage packet
        /// </summary>
        RawImage = 35,

        //1.3.12
        /// <summary>
        /// message format for retrieving the software version
        /// </summary>
        SoftwareVersion = 36,

        //1.3.12 IP update message
        IPAddress = 37,

        //1.3.13
        ChannelStatus = 38,
        /// <summary>
        /// Every member has an explicit number, and the set runs from 0 through 48 with no gaps.
        /// Declaration order and the blank lines between groups never change a value. Renumbering
        /// any member changes the byte that identifies its message format.
        /// </summary>
        PlaybackFile = 39,

        //1.3.14
        TriggeredEvent = 40,
        /// <summary>
        /// C# accepts two members with the same number without error, and ToString on such a value
        /// may return either name. Each new format therefore needs a number that is not yet used.
        /// </summary>
        GetHistoricEvents = 41,
        HistoricEvents = 42,
        /// <summary>
        /// The byte base type limits values to 0 through 255. 48 is currently the highest, so the
        /// next format would take 49.
        /// </summary>
        AddBookmark = 43,


        /// <summary>
        /// Renaming a member leaves its number, 44 here, unchanged. It does alter the text that
        /// ToString produces and Enum.Parse accepts, so text saved under the old name would no
        /// longer parse.
        /// </summary>
        DeleteTriggedEvents = 44,

        //1.3.19
        AdvancedPlayback = 45,

        //1.3.19
        CancelDownload = 46,

        //1.3.19
        MobileApplicationConfigMsg = 47,

        //1.3.19
        SetHostAndWtcInfomation = 48,
    }
}
