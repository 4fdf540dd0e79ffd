/*
 * Carries profile auto-switching options and can travel in either direction between server,
 * encoder and client. The reader constructor and WriteBytes share a fixed 8-byte payload after the
 * header. That payload is three single bytes (two flags and an index), a big-endian 32-bit seconds
 * value, and a final flag byte. Changing the order or size of any field in one method requires the
 * same change in the other.
 */
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
    public class ProfileOptionsPtMsgV1 : PassthroughMsg, IServerToEncoderMsg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg, IClientToServerMsg
    {
        internal ProfileOptionsPtMsgV1(BinaryReader reader)
          : base(reader)
        {
            // Flags decode as true for any nonzero byte, while WriteBytes only ever writes 0 or 1.
            this.AutoDecrease = reader.ReadByte() > 0;
            this.AutoChange = reader.ReadByte() > 0;
            this.AutoChangeIndex = reader.ReadByte();
            // The seconds value arrives in network byte order and is converted to host order here.
            this.AutoChangeSeconds = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            this.AutoChangeProgressive = reader.ReadByte() > 0;
        }

        public ProfileOptionsPtMsgV1(
          bool autoDecrease,
          bool autoChange,
          byte autoChangeIndex,
          int autoChangeSeconds,
          bool autoChangeProgressive)
          : base(PassthroughType.ProfileOptions, PTMsgVersion.One)
        {
            this.AutoDecrease = autoDecrease;
            this.AutoChange = autoChange;
            this.AutoChangeIndex = autoChangeIndex;
            this.AutoChangeSeconds = autoChangeSeconds;
            this.AutoChangeProgressive = autoChangeProgressive;
        }

        public bool AutoDecrease { get; private set; }

        public bool AutoChange { get; private set; }

        public byte AutoChangeIndex { get; private set; }

        public int AutoChangeSeconds { get; private set; }

        public bool AutoChangeProgressive { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);
            writer.Write(this.AutoDecrease ? (byte)1 : (byte)0);
            writer.Write(this.AutoChange ? (byte)1 : (byte)0);
            writer.Write(this.AutoChangeIndex);
            // Converted to network order to match the reader, so 30 seconds goes out as bytes 00
            // 00 00 1E.
            writer.Write(IPAddress.HostToNetworkOrder(this.AutoChangeSeconds));
            writer.Write(this.AutoChangeProgressive ? (byte)1 : (byte)0);
        }

        public override string ToString()
        {
            var stringBuilder = new System.Text.StringBuilder("ProfileOptionsPtMsgV1: ");
            stringBuilder.AppendFormat(", AutoDecrease({0})", AutoDecrease);
            stringBuilder.AppendFormat(", AutoChange({0})", AutoChange);
            stringBuilder.AppendFormat(", AutoChangeIndex({0})", AutoChangeIndex);
            stringBuilder.AppendFormat(", AutoChangeSeconds({0})", AutoChangeSeconds);
            stringBuilder.AppendFormat(", AutoChangeProgressive({0})", AutoChangeProgressive);
            return stringBuilder.ToString();
        }
    }
}
