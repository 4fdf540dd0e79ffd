/*
 * A ping that either side can send, carrying a big-endian int id and a one-byte request/response
 * flag after the common header.
 */
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Encoder
{
    public class PingMsg : Common.CommsMsg, Common.IServerToEncoderMsg, Common.IEncoderToServerMsg
    {
        public PingMsg(BinaryReader rdr)
            : base(rdr)
        {
            Id =IPAddress.NetworkToHostOrder( rdr.ReadInt32());
            // Any non-zero byte counts as a response, while WriteBytes only ever writes 1 or 0.
            IsResponse = rdr.ReadByte() != 0;
        }

        /// <summary>
        /// The one-argument form builds a request, with IsResponse false.
        /// </summary>
        public PingMsg(int id):  this(id, false){}

        public PingMsg(int id, bool isResponse)
            : base((byte)EncoderMsgType.PING_MSG)
        {
            Id = id;
            IsResponse = isResponse;
        }

        public bool IsResponse { get; set; }
        public int Id { get; private set; }

        protected override void WriteBytes(BinaryWriter writer) {

            BaseGetAsBytes(writer); //need to do this first

            writer.Write(IPAddress.HostToNetworkOrder(Id));
            writer.Write(IsResponse ? (byte)1 : (byte)0);
        }

        public override string ToString() {
            return string.Format("PingMsg: Id={0} {1}", Id, IsResponse ? "Response" : "Request");
        }

    }

}
