using System.IO;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// This message instructs the encoder to restart 
    /// transmission of audio/video data.
    /// </summary>
    public class ReStartSendingMsg : Common.CommsMsg, Common.IServerToEncoderMsg
    {

        /// <summary>
        /// Header-only message with no payload. The reader constructor consumes nothing past the
        /// common header.
        /// </summary>
        public ReStartSendingMsg()
            : base((byte)EncoderMsgType.RESTART_SENDING_MSG) { }

        public ReStartSendingMsg(BinaryReader rdr)
            : base(rdr) { }
        #region pubic methods


        protected override void WriteBytes(BinaryWriter writer) {
            BaseGetAsBytes(writer); //need to do this first
        }

        public override string ToString() { return "ReStartSendingMsg"; }
        #endregion
    }
}
