/*
 * Carries a GPS status text tied to a stream name. After the base header come a 4-byte big-endian
 * name length, the ASCII name, and then the status text to the end of the message. A
 * GPSStatusVB20MsgV1 can be wrapped by passing a stream name, which keeps its status and ID. The
 * reader and WriteBytes must list the fields in the same order.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class GPSStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal GPSStatusVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // A zero or negative length gives an empty StreamName without consuming any name
            // bytes.
            int streamNameLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = streamNameLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(streamNameLength))
                                              : string.Empty;
            // Status has no length prefix, so every byte left in the stream belongs to it.
            Status = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        public GPSStatusVB20MsgV2(string streamName, GPSStatusVB20MsgV1 msg) :
            this(streamName, msg.Status, msg.ID)
        {
        }

        public GPSStatusVB20MsgV2(string streamName, string status) :
            this(streamName, status, 0xFFFF)
        {
        }

        public GPSStatusVB20MsgV2(string streamName, string status, ushort messageId) : 
            base(VB20Type.GPS, 0x02, messageId)
        {
            StreamName = streamName;
            Status = status;
        }

        public string StreamName { get; private set; }

        public string Status { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            // Null or empty names are sent as length 0 followed by no bytes, so a null name reads
            // back as an empty string.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
            writer.Write(Encoding.ASCII.GetBytes(Status));
        }

        public override string ToString()
        {
            return String.Format("GPSStatusVB20MsgV2: ID={0}, Stream={1}, Status={2}",
                ID, StreamName, Status.Trim());
        }
    }
}
