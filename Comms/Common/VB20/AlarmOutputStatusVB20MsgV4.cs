/*
 * Carries an alarm output's open or closed state, the encoder or camera name it belongs to and an
 * optional output name. The reading constructor takes a BinaryReader that the base constructor has
 * already moved past the shared VB20 header. WriteBytes emits that header through BaseGetAsBytes
 * and then the same fields in the same order. The stream name has a big-endian four-byte length
 * and the output name a one-byte length, so reader and writer must agree on that layout.
 * Properties are set only by constructors, and every public constructor chains down to the one
 * that fixes subtype 4.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Denotes whether an alarm output sensor has been opened / closed.
    /// 
    /// With support for different named IO devices.
    ///  |  Bytes  |   Description                 |
    ///  |------------------------------------------ 
    ///  |    1    |   Start of data = 1           |
    ///  |    1    |   Type 0 - Reserved           |
    ///  |    1    |   Type 1 - VB20               |
    ///  |    1    |   SubType - 4                 |
    ///  |    2    |   Comms ID LSB first          |
    ///  |    4    |   Length                      |
    ///  |  'n'    |   Encoder / Camera name       |
    ///  |    1    |   AlarmOutputStatus           |
    ///  |    1    |   AlarmOutputId               |
    ///  |    1    |   Length                      |
    ///  |  'n'    |   AlarmOutputName             |
    /// 
    /// 
    /// </summary>
    public class AlarmOutputStatusVB20MsgV4 : VB20Msg, IEncoderToServerMsg, IServerToClientMsg
    {
        /// <summary>
        /// The reader is positioned at the stream-name length when this runs. A zero length gives
        /// an empty StreamName but a null AlarmOutputName, so a message written with both names
        /// missing reads back with those two different values.
        /// </summary>
        internal AlarmOutputStatusVB20MsgV4(BinaryReader reader)
            : base(reader)
        {
            // The length arrives high byte first and is converted to host order before use, so
            // bytes 00 00 00 05 give 5 and five ASCII bytes follow.
            var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            AlarmOutputStatus = (AlarmOutputStatus)reader.ReadByte();
            AlarmOutputId = reader.ReadByte();
            var nameLength = reader.ReadByte();
            AlarmOutputName = nameLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(nameLength)) : null;
        }

        /// <summary>
        /// Used on when converting from previous version.
        /// </summary>
        public AlarmOutputStatusVB20MsgV4(string streamName, AlarmOutputStatusVB20MsgV3 msg)
            : this(streamName, msg.AlarmOutputStatus, msg.AlarmOutputId, msg.AlarmOutputName, msg.ID)
        {
        }

        /// <summary>
        /// Leaves the output name null, so WriteBytes sends a zero length byte for it; the message
        /// id then falls back to UInt16.MaxValue through the chain.
        /// </summary>
        public AlarmOutputStatusVB20MsgV4(string streamName, AlarmOutputStatus status, byte alarmOutputId)
            : this(streamName, status, alarmOutputId, null)
        {
        }

        public AlarmOutputStatusVB20MsgV4(string streamName, AlarmOutputStatus status, byte alarmOutputId, string alarmOutputName)
            : this(streamName, status, alarmOutputId, alarmOutputName, UInt16.MaxValue)
        {
        }

        /// <summary>
        /// Every other public constructor ends here; the base call stamps type AlarmOutputStatus
        /// with subtype 4, which marks this body layout.
        /// </summary>
        public AlarmOutputStatusVB20MsgV4(string streamName, AlarmOutputStatus status, byte alarmOutputId, string alarmOutputName, UInt16 messageId)
            : base(VB20Type.AlarmOutputStatus, 4, messageId)
        {
            StreamName = streamName;
            AlarmOutputStatus = status;
            AlarmOutputId = alarmOutputId;
            AlarmOutputName = alarmOutputName;
        }

        public string StreamName { get; private set; }

        public AlarmOutputStatus AlarmOutputStatus { get; private set; }

        public byte AlarmOutputId { get; private set; }

        public string AlarmOutputName { get; private set; }

        /// <summary>
        /// The header must be written first because the reading side expects the base to consume it
        /// before the body. Null and empty names are both written as length zero, so the wire
        /// cannot tell them apart.
        /// </summary>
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
            writer.Write((byte)AlarmOutputStatus);
            writer.Write(AlarmOutputId);
            if (string.IsNullOrEmpty(AlarmOutputName))
            {
                writer.Write((byte)0);
            }
            else
            {
                // ASCII encoding gives one byte per character, so the character count written here
                // matches the byte count the reader takes.
                writer.Write((byte)AlarmOutputName.Length);
                writer.Write(Encoding.ASCII.GetBytes(AlarmOutputName));
            }
        }

        public override string ToString()
        {
            return string.Format("AlarmOutputStatusVB20MsgV4: ID={0}, Stream={1}, AlarmOutputStatus={2}, AlarmOutputId={3}, AlarmOutputName={4}", ID, StreamName, AlarmOutputStatus, AlarmOutputId, AlarmOutputName);
        }
    }
}
