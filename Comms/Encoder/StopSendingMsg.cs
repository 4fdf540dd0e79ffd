using System.IO;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// This message instructs the encoder to gracefully stop 
    /// transmission of audio/video data.
    /// </summary>
    public class StopSendingMsg : Common.CommsMsg, Common.IServerToEncoderMsg {

        /// <summary>
        /// Header-only message with no payload. Nothing is read past the common header.
        /// </summary>
        public StopSendingMsg()
            : base((byte)EncoderMsgType.STOP_SENDING_MSG) { }

        public StopSendingMsg(BinaryReader rdr)
            : base(rdr) { }

        protected override void WriteBytes(BinaryWriter writer) {

            BaseGetAsBytes(writer); //need to do this first
        }

        public override string ToString() { return "StopSendingMsg"; }
    }
}
