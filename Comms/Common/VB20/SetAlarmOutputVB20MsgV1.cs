/*
 * Switches an alarm output on or off, with a duration in seconds sent as a 3-byte big-endian value
 * after the on/off byte. Both the reader and the value constructor cap the duration at 86400.
 */
using System;
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class SetAlarmOutputVB20MsgV1 : VB20Msg, IClientToServerMsg, IServerToEncoderMsg
    {
        public SetAlarmOutputVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // Only exactly 0x01 means on; any other byte reads as off.
            On = reader.ReadByte() == 0x01;
            // Assembles the three bytes most significant first. For example, 01 51 80 gives 65536
            // + 20736 + 128 = 86400.
            Seconds = Math.Min(86400, (((uint)reader.ReadByte()) << 16) + (((uint)reader.ReadByte()) << 8) + (uint)reader.ReadByte());
        }

        public SetAlarmOutputVB20MsgV1(bool on, uint seconds) :
            this(on, seconds, 0xFFFF)
        {
        }

        public SetAlarmOutputVB20MsgV1(bool on, uint seconds, ushort messageId) : 
            base(VB20Type.SetAlarmOutput, 0x01, messageId)
        {
            On = on;
            Seconds = Math.Min(86400, seconds);
        }

        public bool On { get; private set; }

        public uint Seconds { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write(On ? (byte)0x01 : (byte)0x00);
            // BitConverter uses the machine's byte order. On a little-endian host, bytes[2],
            // bytes[1] and bytes[0] are the high, middle and low bytes, and the 86400 cap means
            // the skipped bytes[3] is zero.
            byte[] bytes = BitConverter.GetBytes(Seconds);
            writer.Write(bytes[2]);
            writer.Write(bytes[1]);
            writer.Write(bytes[0]);
        }

        public override string ToString()
        {
            return String.Format("SetAlarmOutputVB20MsgV1: ID={0} On={1} Seconds={2}", ID, On, Seconds);
        }
    }
}
