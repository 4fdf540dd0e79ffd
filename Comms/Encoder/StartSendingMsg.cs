using System.IO;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// This message instructs the encoder to begin transmission
    /// of audio/video data streams to the server.
    /// </summary>
    public class StartSendingMsg : Common.CommsMsg, Common.IServerToEncoderMsg {

        /// <summary>
        /// Header-only message with no payload. The reader constructor consumes nothing past the
        /// common header.
        /// </summary>
        public StartSendingMsg()
            : base((byte)EncoderMsgType.START_SENDING_MSG) { }

        public StartSendingMsg(BinaryReader rdr)
            : base(rdr) { }
        #region Public methods

        protected override void WriteBytes(BinaryWriter writer) {

            BaseGetAsBytes(writer); //need to do this first
        }

        public override string ToString() { return "StartSendingMsg"; }

        #endregion

    }
}
