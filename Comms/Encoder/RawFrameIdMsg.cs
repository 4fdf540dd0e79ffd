/*
 * Reports a stream id, a timestamp and a frame id from the encoder, laid out after the common
 * header as one byte followed by two big-endian 32-bit values.
 */
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// RawFrameIdMsg contains a frameid (value which is incremented for each frame) from the hardware
    /// </summary>
    public class RawFrameIdMsg : Common.CommsMsg, Common.IEncoderToServerMsg
    {
        public RawFrameIdMsg(BinaryReader reader)
            : base(reader)
        {
            StreamId = reader.ReadByte();
            // The timestamp travels as a signed big-endian int and is cast back to uint, so every
            // 32-bit pattern survives the round trip.
            TimeStamp = (uint)IPAddress.NetworkToHostOrder(reader.ReadInt32());
            FrameId = IPAddress.NetworkToHostOrder(reader.ReadInt32());
        }

        public RawFrameIdMsg(byte streamId, uint timestamp, int frameId) : base((byte)EncoderMsgType.RAW_FRAMEID_MSG)
        {
            StreamId = streamId;
            TimeStamp = timestamp;
            FrameId = frameId;
        }

        public byte StreamId { get; set; }
        public uint TimeStamp { get; private set; }
        public int FrameId { get; set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer); //need to do this first

            writer.Write(StreamId);
            // Writing the swapped value as uint still emits four bytes with the same bits as the
            // int the reader expects.
            writer.Write((uint)IPAddress.HostToNetworkOrder((int)TimeStamp));
            writer.Write(IPAddress.HostToNetworkOrder(FrameId));
        }

        public override string ToString() { return string.Format("RawFrameIdMsg: StreamId={0}, TimeStamp={1}, FrameId={2}", StreamId, TimeStamp, FrameId); }
    }
}
