/*
 * The same alarm-output command as V1, but tied to a stream name. The layout is the base header, a
 * 4-byte big-endian name length, the ASCII name, an on/off byte, and a 3-byte big-endian seconds
 * value capped at 86400. A SetAlarmOutputVB20MsgV1 can be wrapped with a stream name, keeping its
 * state, duration and ID. The reader and WriteBytes must keep this field order.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class SetAlarmOutputVB20MsgV2 : VB20Msg, IClientToServerMsg, IServerToEncoderMsg, ISupportStreamName
    {
        public SetAlarmOutputVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            int streamNameLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = streamNameLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(streamNameLength))
                                              : string.Empty;
            On = reader.ReadByte() == 0x01;
            // Bytes come most significant first. For example, 00 0E 10 gives 3584 + 16 = 3600
            // seconds; a decoded value above 86400 is cut to 86400.
            Seconds = Math.Min(86400, (((uint)reader.ReadByte()) << 16) + (((uint)reader.ReadByte()) << 8) + (uint)reader.ReadByte());
        }

        public SetAlarmOutputVB20MsgV2(string streamName, SetAlarmOutputVB20MsgV1 msg) :
            this(streamName, msg.On, msg.Seconds, msg.ID)
        {
        }

        /// <summary>
        /// Omitting the duration sends 0 seconds.
        /// </summary>
        public SetAlarmOutputVB20MsgV2(string streamName, bool on):
            this(streamName, on, 0)
        {
        }

        public SetAlarmOutputVB20MsgV2(string streamName, bool on, uint seconds) :
            this (streamName, on, seconds, 0xFFFF)
        { }

        public SetAlarmOutputVB20MsgV2(string streamName, bool on, uint seconds, ushort messageId) : 
            base(VB20Type.SetAlarmOutput, 0x02, messageId)
        {
            StreamName = streamName;
            On = on;
            // For example, 100000 is stored as 86400; the cap also keeps the value within the
            // three bytes WriteBytes sends.
            Seconds = Math.Min(86400, seconds);
        }

        public string StreamName { get; private set; }

        public bool On { get; private set; }

        public uint Seconds { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
            writer.Write(On ? (byte)0x01 : (byte)0x00);
            // On a little-endian host these indices are the high, middle and low bytes. The byte
            // above them is dropped, and the 86400 cap makes it zero.
            byte[] bytes = BitConverter.GetBytes(Seconds);
            writer.Write(bytes[2]);
            writer.Write(bytes[1]);
            writer.Write(bytes[0]);
        }

        public override string ToString()
        {
            return String.Format("SetAlarmOutputVB20MsgV2: ID={0} Stream={1} On={2} Seconds={3}", 
                    ID, StreamName, On, Seconds);
        }
    }
}
