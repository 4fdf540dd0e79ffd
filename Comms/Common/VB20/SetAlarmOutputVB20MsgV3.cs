/*
 * Command to switch an alarm output on or off for a number of seconds, as version 3 of the
 * SetAlarmOutput message type. The body is an output ID byte, an on/off byte and the duration as
 * three big-endian bytes. Both the reader and the constructors clamp the duration to 86400.
 */
using System;
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class SetAlarmOutputVB20MsgV3 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg
    {
        public SetAlarmOutputVB20MsgV3(BinaryReader reader)
            : base(reader)
        {
            OutputId = reader.ReadByte();
            // Only a byte equal to 1 means on; any other byte reads as off.
            On = (reader.ReadByte() == 1);
            // Three bytes hold at most 16777215, so the 86400 cap always fits. For example, bytes
            // 00 0E 10 give 0x0E00 + 0x10 = 3600.
            uint secondsHigh = (uint)reader.ReadByte() << 16;
            uint secondsMid = (uint)reader.ReadByte() << 8;
            uint secondsLow = reader.ReadByte();
            Seconds = Math.Min(86400, secondsHigh + secondsMid + secondsLow); //24 hrs max of alarm duration

        }

        public SetAlarmOutputVB20MsgV3(byte outputId, bool on, uint seconds)
            : this(outputId, on, seconds, ushort.MaxValue)
        {

        }

        public SetAlarmOutputVB20MsgV3(byte outputId, bool on, uint seconds, ushort messageId)
            : base(VB20Type.SetAlarmOutput, 3, messageId)
        {
            OutputId = outputId;
            On = on;
            Seconds = Math.Min(86400, seconds);
        }

        #region Properties

        public byte OutputId
        {
            get;
            private set;
        }

        public bool On
        {
            get;
            private set;
        }

        public uint Seconds
        {
            get;
            private set;
        }

        #endregion

        #region Overrides

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write(OutputId);
            writer.Write((byte)(On ? 1 : 0));
            // With little-endian GetBytes, indexes 2, 1, 0 are the three low bytes, high first.
            // The top byte is always zero because Seconds is capped at 86400.
            var time = BitConverter.GetBytes(Seconds);
            writer.Write(time[2]);
            writer.Write(time[1]);
            writer.Write(time[0]);

        }

        public override string ToString()
        {
            return string.Format("SetAlarmOutputVB20MsgV3: ID={0} OutputId={1} On={2} Seconds={3}", ID, OutputId, On, Seconds);
        }

        #endregion
    }
}
