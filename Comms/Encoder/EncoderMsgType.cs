/*
 * Defines one-byte codes that name encoder message types. Members without an explicit number
 * continue by one from the previous member, and explicit values are spread across the byte range.
 */
namespace Melledor.StreamingServer.Comms.Encoder
{
    public enum EncoderMsgType : byte
    {
        VIDEO_STREAM_INFO_MSG = 1,
        /// <summary>
        /// Numbered implicitly from VIDEO_STREAM_INFO_MSG = 1, so this is 2, and the run ends with
        /// ERROR_MSG at 14.
        /// </summary>
        AUDIO_STREAM_INFO_MSG,
        STOPPED_SENDING_MSG,
        RESTART_SENDING_MSG,
        SI_REQUEST_MSG,
        STATUS_REPORT_MSG,
        PACKET_DATA_MSG,
        SI_INIT_MSG,
        START_SENDING_MSG,
        STOP_SENDING_MSG,
        STREAM_ID_MSG,
        PING_MSG,
        XML_MSG,
        ERROR_MSG,
        /// <summary>
        /// Explicit numbering restarts here, and no member takes 15.
        /// </summary>
        RAW_FRAMEID_MSG = 16,
        ENCODER_INFO = 17,
        UDP_PROTOCOL_MSG = 18,
        VB20_MSG = 50,
        ALERT_SERVER_MSG = 65,
        PTT_INIT_MSG = 200,
        PTT_DATA_MSG = 201,
        PTT_REQUEST_MSG = 202,
        PTT_STATUS_MSG = 203,
        PASS_THROUGH_V2_MSG = 254,
    }
}
