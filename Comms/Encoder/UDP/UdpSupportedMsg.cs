/*
 * A UDP protocol message of the Supported kind carrying a port and a session id in network byte
 * order, plus an optional key sent as a one-byte length and its bytes.
 */
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Encoder.UDP
{
    public class UdpSupportedMsg : UdpProtocolMsg, Common.IServerToEncoderMsg
    {
        public UdpSupportedMsg(ushort port, ushort sessionId, byte[] encryptionkey)
            : base(UdpProtocolType.Supported)
        {
            Port = port;
            SessionId = sessionId;
            Encryptionkey = encryptionkey;
        }

        public UdpSupportedMsg(BinaryReader rdr) : base(rdr)
        {
            // The two bytes are read, reinterpreted as short and swapped, so on a little-endian
            // host the bytes 1F 90 give port 8080.
            Port = (ushort)IPAddress.NetworkToHostOrder((short)rdr.ReadUInt16());
            SessionId = (ushort)IPAddress.NetworkToHostOrder((short)rdr.ReadUInt16());
            byte encryptionkeylen = rdr.ReadByte();
            // A zero length reads back as a null key, so an empty non-null key sent by WriteBytes
            // arrives as null.
            Encryptionkey = encryptionkeylen > 0 ? rdr.ReadBytes(encryptionkeylen) : null;
        }

        public ushort Port { get; private set; }
        public ushort SessionId { get; private set; }
        public byte[] Encryptionkey { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer); //need to do this first

            writer.Write(IPAddress.HostToNetworkOrder((short)Port));
            writer.Write(IPAddress.HostToNetworkOrder((short)SessionId));
            if (Encryptionkey != null)
            {
                // The length prefix is one byte, so a key must be at most 255 bytes long for the
                // prefix to match the bytes that follow.
                writer.Write((byte)Encryptionkey.Length);
                writer.Write(Encryptionkey);
            }
            else { writer.Write((byte)0); }
        }

        public override string ToString()
        {
            return string.Format("UdpSupportMsg: Port={0}, SessionId={1}, KeyLen={2}", Port, SessionId,
                (Encryptionkey != null) ? Encryptionkey.Length : 0);
        }
    }

}
