/*
 * Snapshot request in two versions. V1 has no payload beyond the header. V2 adds a stream name as
 * a big-endian 32-bit length followed by ASCII bytes. Null and empty names are both sent as length
 * 0 and decode as an empty string.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class SnapshotReqPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, ICommsMsg, IClientToServerMsg
    {
        internal SnapshotReqPtMsgV1(BinaryReader reader)
          : base(reader)
        {
        }

        public SnapshotReqPtMsgV1()
          : base(PassthroughType.Snapshot, PTMsgVersion.One)
        {
        }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
        }

        public override string ToString()
        {
            return nameof(SnapshotReqPtMsgV1);
        }
    }

    public class SnapshotReqPtMsgV2 : PassthroughMsg, IServerToEncoderMsg, ICommsMsg, IClientToServerMsg, ISupportStreamName
    {
        internal SnapshotReqPtMsgV2(BinaryReader reader)
          : base(reader)
        {
            // A length of zero or below reads no bytes and yields an empty string.
            var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
        }

        public SnapshotReqPtMsgV2(string streamName)
          : base(PassthroughType.Snapshot, PTMsgVersion.Two)
        {
            StreamName = streamName;
        }

        public string StreamName { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            if (string.IsNullOrEmpty(StreamName))
            {
                // An empty or null name still writes the 4-byte length, so the reader always finds
                // it.
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
        }

        public override string ToString()
        {
            return nameof(SnapshotReqPtMsgV2);
        }
    }
}
