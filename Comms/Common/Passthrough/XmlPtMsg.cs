/*
 * Carries an XML document as raw ASCII with no length prefix. The reader takes all bytes left in
 * the stream, and WriteBytes writes nothing after the header for null or empty text. A message
 * written from null text therefore decodes as an empty string.
 */
using System.IO;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class XmlPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, ICommsMsg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg
    {
        internal XmlPtMsgV1(BinaryReader reader)
          : base(reader)
        {
            XmlString = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        public XmlPtMsgV1(string xmlString)
          : base(PassthroughType.XmlMessage, PTMsgVersion.One)
        {

            XmlString = xmlString;
        }

        public string XmlString { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            if (string.IsNullOrEmpty(XmlString))
            {
                return;
            }

            writer.Write(Encoding.ASCII.GetBytes(XmlString));
        }

        public override string ToString()
        {
            return string.Format("XmlPtMsgV1: {0}", XmlString == null ? "(null)" : XmlString);
        }
    }
}
