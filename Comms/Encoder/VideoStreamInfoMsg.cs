/*
 * Adds video details to stream info. After StreamInfoMsg's stream id and count it carries a
 * one-byte video type, then width, height and frame interval as big-endian 32-bit ints, 13 bytes
 * in all.
 */
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Encoder
{
    /// <summary>
    /// Provides extended information about an encoder video stream
    /// when using the proprietary v264 video protocol.
    /// </summary>
    public class VideoStreamInfoMsg : StreamInfoMsg, Common.IEncoderToServerMsg
    {
        public VideoStreamInfoMsg(BinaryReader rdr)
            : base(rdr)
        {
            // The read order here must match WriteBytes below; the base constructor has already
            // read the stream id and count.
            VideoType = (V264VideoType)rdr.ReadByte();
            Width = IPAddress.NetworkToHostOrder(rdr.ReadInt32());
            Height = IPAddress.NetworkToHostOrder(rdr.ReadInt32());
            FrameIntervalMs = IPAddress.NetworkToHostOrder(rdr.ReadInt32());
        }

        public VideoStreamInfoMsg(V264VideoType videoType, int width, int height, int frameIntervalMs, byte streamId, byte streamCount)
            : base((byte)EncoderMsgType.VIDEO_STREAM_INFO_MSG, streamId, streamCount)
        {
            VideoType = videoType;
            Width = width;
            Height = height;
            FrameIntervalMs = frameIntervalMs;
        }

        public V264VideoType VideoType { get; private set; }
        public int FrameIntervalMs { get; private set; }
        public int Height { get; private set; }
        public int Width { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            // This resolves to StreamInfoMsg's override, so the stream id and count are written
            // before the video fields.
            BaseGetAsBytes(writer); //need to do this first

            writer.Write((byte)VideoType);
            // Each int is swapped to network order, so a width of 1280 (0x500) goes out as 00 00
            // 05 00.
            writer.Write(IPAddress.HostToNetworkOrder(Width));
            writer.Write(IPAddress.HostToNetworkOrder(Height));
            writer.Write(IPAddress.HostToNetworkOrder(FrameIntervalMs));
        }

        public override string ToString() { return string.Format("VideoStreamInfoMsg: StreamId={0}, VideoType={1}, Width={2}, Height={3}, FrameIntervalMs={4}", StreamId, VideoType, Width, Height, FrameIntervalMs); }
    }
}
