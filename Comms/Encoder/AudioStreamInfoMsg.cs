using System.IO;

namespace Melledor.StreamingServer.Comms.Encoder {
  /// <summary>
  /// Provides extended information about an encoder audio stream.
  /// </summary>
  public class AudioStreamInfoMsg : StreamInfoMsg {
    public AudioStreamInfoMsg( BinaryReader rdr )
      : base( rdr ) {
      // The mode byte follows StreamId and StreamCount, which the base constructor has already
      // consumed.
      AudioMode = ( AudioMode )rdr.ReadByte();
    }

    public AudioStreamInfoMsg( AudioMode audioMode, byte streamId, byte streamCount )
      : base( (byte)EncoderMsgType.AUDIO_STREAM_INFO_MSG, streamId, streamCount ) {
      AudioMode = audioMode;
    }

    /// <summary>Hardware provided audio mode.</summary>
    public AudioMode AudioMode { get; private set; }

    protected override void WriteBytes( BinaryWriter writer ) {
      // This goes to the StreamInfoMsg override, so the common header, StreamId and StreamCount
      // are written before the mode byte.
      base.BaseGetAsBytes( writer );

      writer.Write( (byte)AudioMode );
    }

    /// <summary>
    /// Readable version of this object.
    /// </summary>
    /// <returns>Readable version of this object.</returns>
    public override string ToString() { return string.Format( "AudioStreamInfoMsg: StreamId={0}, Mode={1}", this.StreamId, this.AudioMode ); }
  }
}
