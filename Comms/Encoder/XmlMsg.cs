/*
 * Carries XML text from the encoder as a big-endian 32-bit length followed by that many ASCII
 * bytes.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Encoder {
  /// <summary>
  /// RTSP single stream Xml (http://xxx/yyy/stream/stream.xml)
  /// </summary>
  public class XmlMsg : Common.CommsMsg, Common.IEncoderToServerMsg {
    public XmlMsg(BinaryReader rdr)
      : base(rdr) {
      int len = IPAddress.NetworkToHostOrder(rdr.ReadInt32());
      Stream stream = rdr.BaseStream;
      // A length beyond the remaining bytes is rejected only on a seekable stream, and a negative
      // length makes ReadBytes throw.
      if (stream.CanSeek && len > stream.Length - stream.Position) {
        throw new EndOfStreamException("XmlMsg length exceeds the message size.");
      }
      XmlString = Encoding.ASCII.GetString(rdr.ReadBytes(len));
    }

    public XmlMsg(string xmlString)
      : base((byte)EncoderMsgType.XML_MSG) {
      XmlString = xmlString;
    }

    public string XmlString { get; private set; }

    protected override void WriteBytes(BinaryWriter writer) {
      BaseGetAsBytes(writer); //need to do this first

      // Null and empty text write a zero length, which is the same in either byte order, and both
      // read back as an empty string.
      if (string.IsNullOrEmpty(XmlString)) {
        writer.Write(0);
      } else {
        writer.Write(IPAddress.HostToNetworkOrder(XmlString.Length));
        writer.Write(Encoding.ASCII.GetBytes(XmlString));
      }
    }

    public override string ToString() { return string.Format("XmlMessage: XmlString={0}", XmlString); }
  }
}
