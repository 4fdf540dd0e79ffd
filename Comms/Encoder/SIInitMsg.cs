using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// Contains binary data from the encoder representing 
    /// the initial audio/video decoder config information.
    /// This is always derived from the encoding codec and cannot
    /// be provided externally.
    /// </summary>
    public class SIInitMsg : Common.CommsMsg, Common.IEncoderToServerMsg {
        /// <summary>
        /// Reads the sequence number (1 byte), the sequence count (1 byte), the data length (4
        /// bytes, big-endian), then the data.
        /// </summary>
        public SIInitMsg(BinaryReader rdr)
            : base(rdr) {
            SeqNo = rdr.ReadByte();
            SeqCount = rdr.ReadByte();
            int numBytes = IPAddress.NetworkToHostOrder(rdr.ReadInt32());
            Stream stream = rdr.BaseStream;
            // Rejects a length larger than the remaining bytes before allocating. This check only
            // applies when the stream can seek.
            if (stream.CanSeek && numBytes > stream.Length - stream.Position) {
                throw new EndOfStreamException("SIInitMsg data length exceeds the message size.");
            }
            Data = new byte[numBytes];
            rdr.Read(Data, 0, numBytes);
        }

        public SIInitMsg(byte seqNo, byte seqCount, byte[] data)
            : base((byte)EncoderMsgType.SI_INIT_MSG) {
            SeqNo = seqNo;
            SeqCount = seqCount;
            Data = data;
        }
        #region Public properties
        /// <summary>
        /// Sequence # (zero based) of this packet within the totla set of SI packets.
        /// </summary>
        public int SeqNo { get; private set; }
        /// <summary>
        /// How many SI packets wikl be forthcoming to the server.  
        /// </summary>
        public int SeqCount { get; private set; }
        /// <summary>
        /// The data for this SI packet.
        /// </summary>
        public byte[] Data { get; private set; }
        #endregion

        protected override void WriteBytes(BinaryWriter writer) {
            BaseGetAsBytes(writer); //need to do this first

            // SeqNo and SeqCount are ints but go on the wire as single bytes, so only values from
            // 0 to 255 survive. For example, 256 would be sent as 0.
            writer.Write((byte)SeqNo);
            writer.Write((byte)SeqCount);
            if (Data == null || Data.Length.Equals(0)) {
                // An int zero is four zero bytes in either byte order, so it matches the
                // big-endian length the constructor reads.
                writer.Write(0);
            } else {
                writer.Write(IPAddress.HostToNetworkOrder(Data.Length));
                writer.Write(Data);
            }
        }

        public override string ToString() {
            return string.Format("SIInitMsg: SeqNo={0}, SeqCount={1}, DataLen={2}", SeqNo, SeqCount, Data?.Length ?? 0);
        }
    }
}
