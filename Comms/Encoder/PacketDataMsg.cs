/*
 * Carries one chunk of stream data after the common header: a stream id byte, a big-endian
 * timestamp, a big-endian payload length and then the payload bytes.
 */
using System;
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Encoder {
  /// <summary>
  /// Provides an audio/video data packet.
  /// </summary>
  public class PacketDataMsg : Common.CommsMsg, Common.IEncoderToServerMsg {
    #region Public constructors
    public PacketDataMsg( BinaryReader rdr )
      : base( rdr ) {
      StreamId = rdr.ReadByte();
      TimeStamp = ( uint )IPAddress.NetworkToHostOrder( rdr.ReadInt32() );
      // A negative length makes the array allocation below throw. On a seekable stream, a length
      // larger than the bytes left throws EndOfStreamException before allocating.
      int payloadlen = IPAddress.NetworkToHostOrder( rdr.ReadInt32() );
      Stream stream = rdr.BaseStream;
      if ( stream.CanSeek && payloadlen > stream.Length - stream.Position ) {
        throw new EndOfStreamException( "PacketDataMsg payload length exceeds the message size." );
      }
      Data = new byte[payloadlen];
      rdr.Read( Data, 0, payloadlen );
    }

    public PacketDataMsg( byte streamId, uint timestamp, byte[] data )
      : base( (byte)EncoderMsgType.PACKET_DATA_MSG ) {
      StreamId = streamId;
      TimeStamp = timestamp;
      Data = data;
    }
    #endregion

    #region Public properties
    public byte StreamId { get; set; }
    public byte[] Data { get; private set; }
    public uint TimeStamp { get; private set; }
    #endregion

    #region pubic methods
    protected override void WriteBytes( BinaryWriter writer ) {
      BaseGetAsBytes( writer ); //need to do this first

      writer.Write( StreamId );
      // The uint is cast to int only to reuse HostToNetworkOrder; the bits are unchanged, so
      // 0x80000000 round-trips.
      writer.Write( IPAddress.HostToNetworkOrder( ( int )TimeStamp ) );
      // Null and empty data both write a zero length, so both read back as an empty array, not
      // null.
      if ( Data == null || Data.Length.Equals( 0 ) ) {
        writer.Write( IPAddress.HostToNetworkOrder( 0 ) );
      } else {
        writer.Write( IPAddress.HostToNetworkOrder( Data.Length ) );
        writer.Write( Data );
      }
    }

    public override string ToString() {
      // When the payload has more than four bytes, its fifth byte is added in hex.
      return string.Format( "PacketDataMsg: Id={0}, Ts={1}, Len={2,5}{3}", StreamId, TimeStamp, Data?.Length ?? 0,
                            ( Data?.Length > 4 ) ? string.Format( ", Type=0x{0:X}", Data[4] ) : string.Empty );
    }
    #endregion
  }
}
