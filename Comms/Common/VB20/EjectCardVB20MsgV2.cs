/*
 * Version 2 of the eject card message, naming the stream it applies to. Its only body field is the
 * stream name, written as a big-endian 32-bit length followed by ASCII bytes and read back in the
 * same order.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.Text;
    using System.IO;
    using System.Net;

    public class EjectCardVB20MsgV2 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
    {
        public EjectCardVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // A length of zero or less reads nothing and leaves the name empty.
            int nameLen = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            StreamName = nameLen > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(nameLen)) : string.Empty;
        }

        public EjectCardVB20MsgV2(string streamName)
            : this(streamName, 0xFFFF)
        {
        }

        public EjectCardVB20MsgV2(string streamName, ushort messageId)
            : base(VB20Type.EjectCard, 2, messageId)
        {
            StreamName = streamName;
        }

        public string StreamName { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);

            // Null and empty names are both written as length 0 and read back as an empty string.
            // A non-empty name writes its character count, which equals its ASCII byte count.
            if (string.IsNullOrEmpty(StreamName))
                writer.Write(IPAddress.HostToNetworkOrder(0));
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
        }

        public override string ToString()
        {
            return string.Format("EjectCardVB20MsgV2: ID={0} Stream={1}", ID, StreamName);
        }
    }
}
