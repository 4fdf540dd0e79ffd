/*
 * Passthrough preset message carrying an action byte, a preset number byte and an ASCII data
 * string. After the base header the two bytes come first, and the string fills the rest of the
 * message with no length field. The reader constructor therefore takes every remaining byte as the
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class PresetsPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IClientToServerMsg, IServerToClientMsg, IEncoderToServerMsg
    {
        internal PresetsPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            this.Action = reader.ReadByte();
            this.Number = reader.ReadByte();
            
            List<byte> reservedData = new List<byte>();
            // ReadByte throws EndOfStreamException at the end of the stream, which ends the loop.
            // The catch takes any exception, so the bytes collected so far are kept whatever stops
            // the reads.
            try
            {
                while (true)
                {
                    byte b = reader.ReadByte();
                    reservedData.Add(b);
                }
            }
            catch
            {
                // stop reading when no more bytes
            }
            // If no bytes remain, the result is an empty string.
            this.Data = System.Text.Encoding.ASCII.GetString(reservedData.ToArray());
        }

        public PresetsPtMsgV1(byte action, byte number, string data)
            : base(PassthroughType.PreSet, PTMsgVersion.One)
        {
            this.Action = action;
            this.Number = number;
            this.Data = data;
        }

        public byte Action { get; private set; }

        public byte Number { get; private set; }

        public string Data { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write(this.Action);
            writer.Write(this.Number);
            // ASCII encoding replaces characters above 127 with '?', so such text does not read
            // back unchanged.
            writer.Write(System.Text.Encoding.ASCII.GetBytes(this.Data));
        }

        public override string ToString()
        {
            return string.Format("PresetsPtMsgV1 Action:{0} Number:{1} Data:{2}", this.Action.ToString() , this.Number.ToString(), Data);
        }
    }
}
