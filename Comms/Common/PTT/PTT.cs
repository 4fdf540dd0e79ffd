/*
 * Defines four push-to-talk messages. Each is a CommsMsg whose body is the type byte written by
 * BaseGetAsBytes followed by at most one field. The base constructor consumes the type byte, then
 * each reader constructor reads its own field. PTTDataMsg takes everything left in the stream as
 * its payload, so its stream must hold just that one message.
 */
using System.IO;
namespace Melledor.StreamingServer.Comms.Common.PTT {
    public class PTTDataMsg : CommsMsg, IServerToEncoderMsg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg {
        public byte[] Payload { get; private set; }

        public PTTDataMsg(BinaryReader rdr) : base(rdr) {
            // Length minus Position needs a seekable stream; if nothing follows the type byte, the
            // payload is an empty array.
            Payload = rdr.ReadBytes((int)(rdr.BaseStream.Length - rdr.BaseStream.Position));
        }

        public PTTDataMsg(byte[] payload) : base((byte)CommsMsgType.PTT_DATA_MSG) {
            Payload = payload;
        }

        protected override void WriteBytes(BinaryWriter writer) {
            BaseGetAsBytes(writer);
            // Null and empty payloads both produce a bare type byte, which reads back as an empty
            // array rather than null.
            if (Payload != null && Payload.Length > 0)
            {
                writer.Write(Payload);
            }
        }

        public override string ToString() {
            return string.Format("PTTDataMsg: Bytes={0}", (Payload == null ? 0 : Payload.Length));
        }
    }

    public class PTTInitMsg : CommsMsg, IServerToEncoderMsg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg {
        public byte Codec { get; private set; }

        public PTTInitMsg(BinaryReader rdr) : base(rdr) {
            // The codec byte is kept as read, with no check of its value.
            Codec = rdr.ReadByte();
        }
        public PTTInitMsg(byte codec) : base((byte)CommsMsgType.PTT_INIT_MSG) {
            Codec = codec;
        }

        protected override void WriteBytes(BinaryWriter writer) {
            BaseGetAsBytes(writer);
            writer.Write(Codec);
        }

        public override string ToString() {
            return string.Format("PTTInitMsg: Codec={0}", Codec);
        }
    }

    public class PTTRequestMsg : CommsMsg, IServerToEncoderMsg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg {
        public bool Start { get; private set; }

        public PTTRequestMsg(BinaryReader rdr) : base(rdr) {
            // Any non-zero byte reads as true; WriteBytes always emits 1 or 0.
            Start = rdr.ReadByte() > 0 ? true : false;
        }

        public PTTRequestMsg(bool start) : base((byte)CommsMsgType.PTT_REQUEST_MSG) {
            Start = start;
        }

        protected override void WriteBytes(BinaryWriter writer) {
            BaseGetAsBytes(writer);
            writer.Write((byte)(Start ? 1 : 0));
        }

        public override string ToString() {
            return string.Format("PTTRequestMsg: Start={0}", Start);
        }
    }

    public class PTTStatusMsg : CommsMsg, IServerToEncoderMsg, IEncoderToServerMsg, IServerToClientMsg, IClientToServerMsg {
        public PTTStatus PTTStatus { get; private set; }

        public PTTStatusMsg(BinaryReader rdr) : base(rdr) {
            // The byte is cast straight to PTTStatus, so a value with no named member is kept as a
            // plain number.
            PTTStatus = (PTTStatus)rdr.ReadByte();
        }

        public PTTStatusMsg(PTTStatus pttStatus) : base((byte)CommsMsgType.PTT_STATUS_MSG) {
            PTTStatus = pttStatus;
        }

        protected override void WriteBytes(BinaryWriter writer) {
            BaseGetAsBytes(writer);
            // The status goes out as a single byte, matching the one byte the reader constructor
            // takes.
            writer.Write((byte)PTTStatus);
        }

        public override string ToString() {
            return string.Format("PTTStatus Status={0}", PTTStatus);
        }
    }

}
