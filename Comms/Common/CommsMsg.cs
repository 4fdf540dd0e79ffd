/*
 * Base for the wire messages: each one starts with a one-byte message type, and subclasses append
 * their own fields in WriteBytes. Reading runs the other way. The reader constructor takes the
 * type byte, then a subclass constructor reads its fields from the same reader. GetAsBytes
 * serialises a message either bare or behind a four-byte big-endian length, which is filled in
 * once the body size is known.
 */
using System;
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common
{
    public abstract class CommsMsg : ICommsMsg
    {
        /// <summary>
        /// Set once by a constructor, either from the first byte of the stream or from the value
        /// the subclass supplies.
        /// </summary>
        public byte MsgType { get; private set; }

        /// <summary>
        /// Consumes exactly one byte, so the reader must sit at the start of a message. Subclass
        /// constructors continue from the byte after it.
        /// </summary>
        protected CommsMsg(BinaryReader reader)
        {
            MsgType = reader.ReadByte();
        }

        protected CommsMsg(byte msgType)
        {
            MsgType = msgType;
        }

        /// <summary>
        /// Subclasses write their whole body here, starting with BaseGetAsBytes so the type byte
        /// comes first.
        /// </summary>
        protected abstract void WriteBytes(BinaryWriter writer);

        /// <summary>
        /// Same as GetAsBytes(false): the body only, with no length prefix.
        /// </summary>
        public byte[] GetAsBytes()
        {
            return GetAsBytes(false);
        }

        /// <summary>
        /// A fresh MemoryStream holds the output, so with a prefix the placeholder starts at
        /// position 0 and the result is the length followed by the body.
        /// </summary>
        public byte[] GetAsBytes(bool includeLengthPrefix)
        {
            using (var ms = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    if (includeLengthPrefix)
                    {
                        GetAsBytes(writer);
                    }
                    else
                    {
                        WriteBytes(writer);
                    }
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Example: a three-byte body gives 00 00 00 03 followed by those three bytes. The length
        /// is measured from the end of the placeholder, so it counts only the body. The base stream
        /// must be seekable because the prefix is rewritten after the body is written.
        /// </summary>
        public void GetAsBytes(BinaryWriter writer)
        {
            long placeholderIdx;
            long placeholderEndIdx;
            WriteLengthPlaceholder(writer, out placeholderIdx, out placeholderEndIdx);

            WriteBytes(writer);
            writer.Flush();

            UpdateLengthPlaceholder(writer, placeholderIdx, (int)(writer.BaseStream.Position - placeholderEndIdx));
        }

        private void WriteLengthPlaceholder(BinaryWriter writer, out long startIdx, out long endIdx)
        {
            startIdx = writer.BaseStream.Position;

            // Writes four zero bytes that UpdateLengthPlaceholder later overwrites; the Flush
            // makes Position reflect them.
            writer.Write(0);
            writer.Flush();

            endIdx = writer.BaseStream.Position;
        }

        private void UpdateLengthPlaceholder(BinaryWriter writer, long idx, int length)
        {
            // Remembers the end of the body so that writes after this call continue there rather
            // than over the body.
            var lastIdx = writer.BaseStream.Position;

            writer.BaseStream.Position = idx;
            // HostToNetworkOrder followed by BitConverter yields the length bytes in big-endian
            // order on a little-endian host.
            writer.Write(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(length)));
            writer.Flush();
            writer.BaseStream.Position = lastIdx;
        }

        /// <summary>
        /// Array form of the type-byte header, returning a single element holding MsgType.
        /// </summary>
        protected virtual byte[] BaseGetAsBytes()
        {
            byte[] ret = new byte[1];
            ret[0] = MsgType;
            return ret;
        }

        protected virtual void BaseGetAsBytes(BinaryWriter writer)
        {
            writer.Write(MsgType);
        }
    }
}
