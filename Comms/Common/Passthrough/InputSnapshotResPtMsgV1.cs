/*
 * Passthrough snapshot reply carrying an InputId and image bytes. After the base header it writes
 * the id byte, a big-endian image length and the image. The reader constructor reads the id and
 * the length, then takes every byte left in the stream as the image.
 */
using System;
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class InputSnapshotResPtMsgV1 : PassthroughMsg, IEncoderToServerMsg, IServerToClientMsg
    {
        internal InputSnapshotResPtMsgV1(BinaryReader reader)
            : base(reader)
        {
            this.InputId = reader.ReadByte();

            int len = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            // Length minus Position needs a seekable stream that holds only this message; with
            // nothing left, the image is an empty array.
            this.ImageBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
        }

        public InputSnapshotResPtMsgV1(byte inputId, byte[] imageBytes)
            : base(PassthroughType.InputSnapshot, PTMsgVersion.One)
        {
            this.InputId = inputId;
            this.ImageBytes = imageBytes;
        }

        public byte InputId { get; private set; }

        public Byte[] ImageBytes { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write(InputId);
            // A null image is sent as length 0 with no data, and reads back as an empty array.
            if (ImageBytes == null)
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(ImageBytes.Length));
                writer.Write(ImageBytes);
            }
        }

        public override string ToString()
        {
            return string.Format("InputSnapshotResPtMsgV1: InputId={0} Bytes={1}", InputId, (ImageBytes == null ? 0 : ImageBytes.Length));
        }
    }
}
