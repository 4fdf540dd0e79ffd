/*
 * Switches audio recording on or off for a named stream; only the version 2 form appears here. The
 * body is the length-prefixed ASCII stream name, then one on/off byte. The reader constructor and
 * WriteBytes follow that same order.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System.Text;
    using System.IO;
    using System.Net;

    public class SetAudioRecordingVB20MsgV2 : VB20Msg, IServerToEncoderMsg, ICommsMsg, IClientToServerMsg, ISupportStreamName
    {
        internal SetAudioRecordingVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            // The big-endian length decides how many name bytes come before the flag. A value of
            // zero or less skips straight to the flag.
            int nameLen = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            StreamName = nameLen > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(nameLen)) : string.Empty;
            // Only the byte 1 means on; 0 or any other value reads as off.
            On = reader.ReadByte() == 1;
        }

        public SetAudioRecordingVB20MsgV2(string streamName, bool on)
            : this(streamName, on, 0xFFFF)
        {
        }

        public SetAudioRecordingVB20MsgV2(string streamName, bool on, ushort id)
            : base(VB20Type.SetAudioRecording, 2, id)
        {
            StreamName = streamName;
            On = on;
        }

        public string StreamName { get; private set; }
        public bool On { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);

            if (string.IsNullOrEmpty(StreamName))
                writer.Write(IPAddress.HostToNetworkOrder(0));
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
            // The flag comes after the name, so the reader must consume the whole name before it
            // can find the flag.
            writer.Write((byte)(On ? 1 : 0));
        }

        public override string ToString()
        {
            return string.Format("SetAudioRecordingVB20MsgV2: ID={0}, Stream={1}, On={2}", ID, StreamName, On);
        }
    }
}
