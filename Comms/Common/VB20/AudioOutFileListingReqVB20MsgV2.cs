/*
 * Asks for the audio-out file listing of one named stream. The payload after the base header is
 * only a big-endian 32-bit name length and the ASCII name.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    public class AudioOutFileListingReqVB20MsgV2 : VB20Msg, IClientToServerMsg, IServerToEncoderMsg, ISupportStreamName
    {
        internal AudioOutFileListingReqVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            int streamLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A declared length larger than what remains is clamped; a zero or negative length
            // gives String.Empty.
            this.StreamName = streamLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(streamLength, reader.BaseStream.Length - reader.BaseStream.Position))) : String.Empty;
        }

        public AudioOutFileListingReqVB20MsgV2(string streamName)
            : this(streamName, UInt16.MaxValue)
        {
        }

        public AudioOutFileListingReqVB20MsgV2(string streamName, ushort messageId)
            : base(VB20Type.AudioOutFileListing, 2, messageId)
        {
            this.StreamName = streamName;
        }

        public string StreamName { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);

            // We use stream name length 0 to indicate no stream name present in message...
            if (string.IsNullOrEmpty(this.StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
                // Returning here ensures that no name bytes follow a zero length.
                return;
            }

            writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
            writer.Write(System.Text.Encoding.ASCII.GetBytes(this.StreamName));
        }

        public override String ToString()
        {
            return String.Format("AudioOutFileListingReqVB20MsgV2: ID={0} Stream={1}", ID, this.StreamName);
        }
    }
}
