using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// Allows the encoder to communicate configuration errors to the server.
    /// </summary>
    public class ErrorMsg : Common.CommsMsg, Common.IServerToEncoderMsg {

        #region Public constructors

        /// <summary>
        /// Construct the object.
        /// </summary>
        /// <param name="rdr">A reader over the underlying binary entity that composes this object.</param>
        public ErrorMsg(BinaryReader rdr)
            : base(rdr) {
            // The code is a 4-byte big-endian int. Values without a matching ErrorCode member are
            // kept as undefined enum values, not rejected.
            ErrorCode = (ErrorCode)IPAddress.NetworkToHostOrder(rdr.ReadInt32());
        }

        /// <summary>
        /// Construct the object.
        /// </summary>
        /// <param name="errorCode">The error the encoders is reporting</param>
        public ErrorMsg(ErrorCode errorCode)
            : base((byte)EncoderMsgType.ERROR_MSG) { ErrorCode = errorCode; }
        #endregion

        #region Public properties

        public ErrorCode ErrorCode { get; private set; }
        #endregion

        protected override void WriteBytes(BinaryWriter writer) {

            BaseGetAsBytes(writer); //need to do this first

            // This mirrors the reader. For example, code 2 goes out as 00 00 00 02 regardless of
            // host byte order.
            writer.Write(IPAddress.HostToNetworkOrder((int)ErrorCode));
        }

        public override string ToString() {
            return string.Format("ErrorMsg: ErrorCode={0}", ErrorCode);
        }

    }
}
