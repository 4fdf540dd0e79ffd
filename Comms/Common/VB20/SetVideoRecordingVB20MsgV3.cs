/*
 * Command to turn recording on or off for an input on a named stream, as version 3 of the
 * SetVideoRecording message type. The body is a 4-byte big-endian name length, the ASCII name, an
 * input ID byte and a flag byte that is 1 for on and 0 for off. The reader constructor and
 * WriteBytes keep this order.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class SetVideoRecordingVB20MsgV3 : VB20Msg, IServerToEncoderMsg, ICommsMsg, IClientToServerMsg, ISupportStreamName
    {
        internal SetVideoRecordingVB20MsgV3(BinaryReader reader)
            : base(reader)
        {
            var len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Non-positive lengths give an empty name, and longer lengths are cut to the bytes
            // left in the stream; "cam1" arrives as 00 00 00 04 followed by its four bytes.
            StreamName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(len, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
            
            InputId = reader.ReadByte();
            // Only 1 reads as on; every other value is off.
            On = (reader.ReadByte() == 1);
        }

        /// <summary>
        /// Uses ushort.MaxValue as the message ID.
        /// </summary>
        public SetVideoRecordingVB20MsgV3(string streamName, byte inputId, bool on)
            : this(streamName, inputId, on, ushort.MaxValue)
        {

        }

        public SetVideoRecordingVB20MsgV3(string streamName, byte inputId, bool on, ushort id)
            : base(VB20Type.SetVideoRecording, 3, id)
        {
            StreamName = streamName;
            InputId = inputId;
            On = on;
        }

        #region Properties

        public string StreamName { get; private set; }
        public byte InputId { get; private set; }

        public bool On { get; private set; }

        #endregion

        #region Overrides

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            // Null and empty names are sent as a zero length and come back as string.Empty.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
            writer.Write(InputId);
            writer.Write((byte)(On ? 1 : 0));
        }

        public override string ToString()
        {
            return string.Format("SetVideoRecordingVB20MsgV3: ID={0}, Stream={1}, InputId={2}, On={3}", ID, StreamName, InputId, On);
        }

        #endregion
    }
}
