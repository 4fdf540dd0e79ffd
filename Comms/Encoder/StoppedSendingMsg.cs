using System.IO;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// The encoder sends this message to the server 
    /// to inform the server that transmission has stopped
    /// and no more data will arrive.
    /// The encoder only sends this message to the server
    /// if it has been stopped by the StopSendingMsg from the server.
    /// If the encoder fails for some other reason it will
    /// not send this message to the server.
    /// </summary>
    public class StoppedSendingMsg : Common.CommsMsg, Common.IEncoderToServerMsg {

        /// <summary>
        /// Header-only message. Both constructors produce the same bytes: the common header and
        /// nothing else.
        /// </summary>
        public StoppedSendingMsg(BinaryReader rdr)
            : base(rdr) { }
        public StoppedSendingMsg()
            : base((byte)EncoderMsgType.STOPPED_SENDING_MSG) { }

        protected override void WriteBytes(BinaryWriter writer) {
            BaseGetAsBytes(writer); //need to do this first
        }

        public override string ToString() { return string.Format("StoppedSendingMsg"); }
    }
}
