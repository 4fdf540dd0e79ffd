/*
 * Abstract base for stream info messages that puts a stream id byte and a stream count byte
 * directly after the common header. Both BaseGetAsBytes overloads are overridden. Subclasses that
 * call BaseGetAsBytes before writing their own fields therefore also emit these two bytes, in the
 * order the reading constructor expects.
 */
using System.IO;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// Provides extended information about an encoder stream.
    /// </summary>
    public abstract class StreamInfoMsg : Common.CommsMsg, Common.IEncoderToServerMsg
    {
        public StreamInfoMsg(BinaryReader rdr)
            : base(rdr)
        {
            StreamId = rdr.ReadByte();
            StreamCount = rdr.ReadByte();
        }

        public StreamInfoMsg(byte type, byte streamId, byte streamCount)
            : base(type)
        {
            StreamId = streamId;
            StreamCount = streamCount;
        }

        public byte StreamId { get; private set; }
        public byte StreamCount { get; private set; }

        protected override byte[] BaseGetAsBytes()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    WriteBaseBytes(writer);
                    return ms.ToArray();
                }
            }
        }

        protected override void BaseGetAsBytes(BinaryWriter writer) { WriteBaseBytes(writer); }

        /// <summary>
        /// Calls the CommsMsg version explicitly through base, because calling the overridden
        /// BaseGetAsBytes here would re-enter this method and recurse until the stack overflows.
        /// </summary>
        private void WriteBaseBytes(BinaryWriter writer) {
            //need to do this first
            base.BaseGetAsBytes(writer);

            writer.Write(StreamId);
            writer.Write(StreamCount);
        }

        public override string ToString() {
            return string.Format("StreamInfoMsg: StreamId={0}, StreamCount={1}", StreamId, StreamCount);
        }
    }
}
