using System.IO;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// The server sends this message ask encode for 
    /// audio/video decoder configuration information.
    /// </summary>
    public class SIRequestMsg : Common.CommsMsg, Common.IServerToEncoderMsg
    {
        /// <summary>
        /// Header-only message with no payload. The reader constructor consumes nothing past the
        /// common header.
        /// </summary>
        public SIRequestMsg()
            : base((byte)EncoderMsgType.SI_REQUEST_MSG) { }

        public SIRequestMsg(BinaryReader rdr)
            : base(rdr) { }
        #region pubic methods

        protected override void WriteBytes(BinaryWriter writer) {
            BaseGetAsBytes(writer); //need to do this first
        }

        public override string ToString() { return "SIRequestMsg"; }
        #endregion
    }
}
