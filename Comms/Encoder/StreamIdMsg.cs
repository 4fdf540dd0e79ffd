/*
 * Carries a stream id string from the encoder as a big-endian 32-bit length followed by that many
 * ASCII bytes.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Encoder {
  /// <summary>
  /// RTSP single stream StreamId (http://xxx/yyy/stream)
  /// </summary>
  public class StreamIdMsg : Common.CommsMsg, Common.IEncoderToServerMsg {
    public StreamIdMsg(BinaryReader rdr)
      : base(rdr) {
      int len = IPAddress.NetworkToHostOrder(rdr.ReadInt32());
      Stream stream = rdr.BaseStream;
      // On a seekable stream an oversized length throws EndOfStreamException, and a negative
      // length makes ReadBytes throw.
      if (stream.CanSeek && len > stream.Length - stream.Position) {
        throw new EndOfStreamException("StreamIdMsg length exceeds the message size.");
      }
      StreamId = Encoding.ASCII.GetString(rdr.ReadBytes(len));
    }

    public StreamIdMsg(string streamId)
      : base((byte)EncoderMsgType.STREAM_ID_MSG) {
      StreamId = streamId;
    }

    public string StreamId { get; private set; }

    protected override void WriteBytes(BinaryWriter writer) {
      BaseGetAsBytes(writer); //need to do this first

      // Null and empty ids both write a zero length, so both read back as an empty string.
      if (string.IsNullOrEmpty(StreamId)) {
        writer.Write(IPAddress.HostToNetworkOrder(0));
      } else {
        // The prefix is the character count, which equals the byte count for ASCII text because
        // ASCII encoding gives one byte per character.
        writer.Write(IPAddress.HostToNetworkOrder(StreamId.Length));
        writer.Write(Encoding.ASCII.GetBytes(StreamId));
      }
    }

    public override string ToString() { return string.Format("StreamIdMsg: StreamId={0}", StreamId); }
  }
}
