/*
 * Reports the audio output state of a named stream from encoder to server. After the base header
 * come a big-endian 32-bit stream name length, the ASCII name and a single status byte. One
 * constructor wraps an AudioOutputStatusVB20MsgV1, keeping its status and message id and adding
 * the stream name.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;
       
    public class AudioOutputStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal AudioOutputStatusVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            int streamLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Clamped to the remaining bytes; a zero or negative length gives String.Empty.
            this.StreamName = streamLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(streamLength, reader.BaseStream.Length - reader.BaseStream.Position))) : String.Empty;
            // Cast directly to the enum without a range check, so unnamed values pass through.
            this.AudioOutputStatus = (AudioOutputStatus)reader.ReadByte();
        }

        public AudioOutputStatusVB20MsgV2(string streamName, AudioOutputStatusVB20MsgV1 msg)
            : this(streamName, msg.AudioOutputStatus, msg.ID)
        {
        }

        public AudioOutputStatusVB20MsgV2(string streamName, AudioOutputStatus status)
            : this(streamName, status, UInt16.MaxValue)
        {
        }

        public AudioOutputStatusVB20MsgV2(string streamName, AudioOutputStatus status, UInt16 id)
            : base(VB20Type.AudioOutputStatus, 2, id)
        {
            this.StreamName = streamName;
            this.AudioOutputStatus = status;
        }

        public string StreamName { get; private set; }
        public AudioOutputStatus AudioOutputStatus { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            // We use stream name length 0 to indicate no stream name present in message...
            if (string.IsNullOrEmpty(this.StreamName))
            {
                // Null and empty names are both sent as length 0 and read back as String.Empty.
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(this.StreamName));
            }

            // The status byte comes last, after the name, matching the read order.
            writer.Write((byte)this.AudioOutputStatus);
        }

        public override String ToString()
        {
            return String.Format("AudioOutputStatusVB20MsgV2: ID={0}, Stream={1}, AudioOutputStatus={2}", this.ID, this.StreamName, this.AudioOutputStatus);
        }
    }
}
