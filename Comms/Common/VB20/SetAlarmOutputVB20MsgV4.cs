/*
 * Version 4 of the alarm output command adds a length-prefixed stream name in front of the version
 * 3 body. The wire order is a 4-byte big-endian name length, the ASCII name, the output ID byte,
 * the on/off byte, and a three-byte big-endian duration in seconds capped at 86400. The reader
 * constructor and WriteBytes follow this order exactly.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class SetAlarmOutputVB20MsgV4 : VB20Msg, IClientToServerMsg, ICommsMsg, IServerToEncoderMsg, ISupportStreamName
    {
        public SetAlarmOutputVB20MsgV4(BinaryReader reader)
            : base(reader)
        {
            var len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Non-positive lengths give an empty name; longer lengths are cut to the bytes left in
            // the stream.
            StreamName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(len, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;

            OutputId = reader.ReadByte();
            // Any byte other than 1 is read as off.
            On = (reader.ReadByte() == 1);
            // The duration is reassembled from three bytes, high first; for example, 01 51 80
            // gives 86400.
            uint secondsHigh = (uint)reader.ReadByte() << 16;
            uint secondsMid = (uint)reader.ReadByte() << 8;
            uint secondsLow = reader.ReadByte();
            Seconds = Math.Min(86400, secondsHigh + secondsMid + secondsLow); //24 hrs max of alarm duration
        }

        /// <summary>
        /// Upgrades a version 1 alarm message, taking its on flag, duration and message ID. The
        /// output ID comes from the argument, not from msg.
        /// </summary>
        public SetAlarmOutputVB20MsgV4(string streamName, byte outputId, SetAlarmOutputVB20MsgV1 msg)
            : this(streamName, outputId, msg.On, msg.Seconds, msg.ID)
        {

        }

        /// <summary>
        /// Without a duration argument, Seconds is 0.
        /// </summary>
        public SetAlarmOutputVB20MsgV4(string streamName, byte outputId, bool on)
            : this(streamName, outputId, on, 0, ushort.MaxValue)
        {

        }

        public SetAlarmOutputVB20MsgV4(string streamName, byte outputId, bool on, uint seconds)
            : this(streamName, outputId, on, seconds, ushort.MaxValue)
        {

        }

        public SetAlarmOutputVB20MsgV4(string streamName, byte outputId, bool on, uint seconds, ushort messageId)
            : base(VB20Type.SetAlarmOutput, 4, messageId)
        {
            StreamName = streamName;

            OutputId = outputId;
            On = on;
            Seconds = Math.Min(86400, seconds);
        }

        #region Properties

        public string StreamName { get; private set; }
        public byte OutputId { get; private set; }
        public bool On { get; private set; }
        public uint Seconds { get; private set; }

        #endregion

        #region Overrides

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            // Null and empty names both go out as a zero length and are read back as string.Empty.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

            writer.Write(OutputId);

            writer.Write((byte)(On ? 1 : 0));
            // Writes bytes 2, 1, 0 of the little-endian GetBytes result, which are the three low
            // bytes high first; 3600 goes out as 00 0E 10.
            var time = BitConverter.GetBytes(Seconds);
            writer.Write(time[2]);
            writer.Write(time[1]);
            writer.Write(time[0]);
        }

        public override string ToString()
        {
            return string.Format("SetAlarmOutputVB20MsgV4: ID={0} Stream={1} OutputId={2} On={3} Seconds={4}", ID, StreamName, OutputId, On, Seconds);
        }

        #endregion
    }
}
