using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// Periodically the server sends this message
    /// to report on the received data quality.
    /// For example, indicating data has not arrived
    /// in a very long time, meaning upstream failure.
    /// It also allows trapping any stalled pipelines
    /// within the encoder.
    /// </summary>
    public class StatusReportMsg : Common.CommsMsg, Common.IServerToEncoderMsg {

        #region Public constructors

        public StatusReportMsg(uint lastRecvTimestamp)
            : base((byte)EncoderMsgType.STATUS_REPORT_MSG) {
            LastRecvTimestamp = lastRecvTimestamp;
        }

        public StatusReportMsg(BinaryReader rdr)
            : base(rdr) {
            // The uint travels as a big-endian int32 and round-trips bit for bit. For example,
            // 4294967295 is cast to -1, sent as FF FF FF FF and read back as 4294967295.
            LastRecvTimestamp = (uint)IPAddress.NetworkToHostOrder(rdr.ReadInt32());
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Last recieved packet timestamp.
        /// </summary>
        public uint LastRecvTimestamp { get; private set; }
        #endregion

        #region Public methods

        protected override void WriteBytes(BinaryWriter writer) {

            BaseGetAsBytes(writer); //need to do this first

            // The cast to int is unchecked, so timestamps above int.MaxValue are not lost.
            writer.Write(IPAddress.HostToNetworkOrder((int)LastRecvTimestamp));
        }

        public override string ToString() { return string.Format("StatusReportMsg: LastRecvTimestamp={0}", LastRecvTimestamp); }

        #endregion

    }
}
