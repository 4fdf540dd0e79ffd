/*
 * Turns audio recording on or off with a single payload byte after the base header: 0x01 for on
 * and 0x00 for off.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class SetAudioRecordingVB20MsgV1 : VB20Msg, IServerToEncoderMsg, IClientToServerMsg
    {
        internal SetAudioRecordingVB20MsgV1(BinaryReader reader) : base(reader)
        {
            // Only 0x01 reads as on; every other byte reads as off.
            On = reader.ReadByte() == 0x01;
        }


        public SetAudioRecordingVB20MsgV1(bool on)
            : this(on, 0xFFFF)
        {
        }

        public SetAudioRecordingVB20MsgV1(bool on, ushort id) : base(VB20Type.SetAudioRecording, 0x01, id)
        {
            On = on;
        }

        public bool On { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write(On ? (byte)0x01 : (byte)0x00);
        }

        public override string ToString()
        {
            return string.Format("SetAudioRecordingVB20MsgV1: ID={0}, On={1}", ID, On);
        }
    }
}
