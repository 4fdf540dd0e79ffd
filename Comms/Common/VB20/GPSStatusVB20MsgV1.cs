/*
 * Carries a GPS status text, read and written as an ASCII string that follows the base header and
 * fills the rest of the message.
 */
using System;
using System.IO;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class GPSStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal GPSStatusVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            // Reads all remaining bytes of the underlying stream, so the stream must hold nothing
            // after this message.
            Status = Encoding.ASCII.GetString(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }

        public GPSStatusVB20MsgV1(string status) :
            this(status, 0xFFFF)
        {
        }

        public GPSStatusVB20MsgV1(string status, ushort messageId) : 
            base(VB20Type.GPS, 0x01, messageId)
        {
            Status = status;
        }

        public string Status { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write(Encoding.ASCII.GetBytes(Status));
        }

        public override string ToString()
        {
            // Trim affects only the logged text; Status itself keeps any padding.
            return String.Format("GPSStatusVB20MsgV1: ID={0}, Status={1}", ID, Status.Trim());
        }
    }
}
