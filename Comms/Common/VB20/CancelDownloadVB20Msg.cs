/*
 * A cancel-download message in two forms. The first carries only the base fields. The second
 * carries a stream name as its whole payload: a 4-byte big-endian length, then the ASCII bytes.
 * Neither form offers a constructor that defaults the ID, so every caller must supply one.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class CancelDownloadVB20MsgV1 : VB20Msg, IServerToEncoderMsg
    {
        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
        }

        internal CancelDownloadVB20MsgV1(System.IO.BinaryReader reader)
            : base(reader)
        {
        }

        public CancelDownloadVB20MsgV1(ushort id)
            : base(VB20Type.CancelDownload, 1, id)
        {
        }

        public override string ToString()
        {
            return string.Format(
                "CancelDownloadVB20MsgV1: ID={0}",
                ID
                );
        }
    }

    public class CancelDownloadVB20MsgV2 : VB20Msg, IClientToServerMsg, IServerToEncoderMsg, ISupportStreamName
    {
        public string StreamName { get; private set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            // A null or empty name is written as a zero length with no name bytes, and reads back
            // as an empty string.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(0)
                    );
            }
            else
            {
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(StreamName.Length)
                    );
                writer.Write(
                    System.Text.Encoding.ASCII.GetBytes(StreamName)
                    );
            }
        }

        internal CancelDownloadVB20MsgV2(System.IO.BinaryReader reader)
            : base(reader)
        {
            int streamNameLen = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A zero or negative length gives an empty name. A positive one is capped at the bytes
            // remaining, so a truncated name is shortened without throwing, since no field follows
            // it.
            StreamName = streamNameLen > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)System.Math.Min(streamNameLen, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
        }

        public CancelDownloadVB20MsgV2(string streamName, ushort id)
            : base(VB20Type.CancelDownload, 2, id)
        {
            StreamName = streamName;
        }

        public override string ToString()
        {
            return string.Format(
                "CancelDownloadVB20MsgV2: ID={0} Stream={1}",
                ID,
                StreamName
                );
        }
    }
}
