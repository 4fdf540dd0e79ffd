/*
 * Turns one raw encoder message into its typed message object by switching on the first byte and
 * handing the bytes to the matching class. Most types are parsed by a constructor that takes a
 * BinaryReader over the whole array. Passthrough, UDP protocol, VB20 and alert server messages are
 * instead given the raw array and parsed by their own Create methods. Any failure is logged and
 * reported as a null result, so callers must check for null rather than catch exceptions.
 */
using System;
using System.Diagnostics;
using System.IO;

using Melledor.StreamingServer.Comms.Common;
using Melledor.StreamingServer.Comms.Common.AlertServer;
using Melledor.StreamingServer.Comms.Common.Passthrough;
using Melledor.StreamingServer.Comms.Common.PTT;
using Melledor.StreamingServer.Comms.Common.VB20;
using Melledor.StreamingServer.Comms.Encoder.UDP;

namespace Melledor.StreamingServer.Comms.Encoder {
  public class EncoderMsg {
    public static CommsMsg Create( byte[] b ) {
      CommsMsg retMsg = null;
      try {
        // A null array throws here, and an empty one throws IndexOutOfRangeException; both land in
        // the catch below and give null.
        EncoderMsgType type = ( EncoderMsgType )b[0];
        using( MemoryStream ms = new MemoryStream( b ) ) {
          // The reader starts at offset 0, so each constructor sees the message from its type byte
          // onward.
          using( BinaryReader rdr = new BinaryReader( ms ) ) {
            // A type byte with no matching case leaves retMsg null, which is returned without any
            // trace message.
            switch ( type ) {
              case EncoderMsgType.VIDEO_STREAM_INFO_MSG:
                retMsg = new VideoStreamInfoMsg( rdr );
                break;
              case EncoderMsgType.AUDIO_STREAM_INFO_MSG:
                retMsg = new AudioStreamInfoMsg( rdr );
                break;
              case EncoderMsgType.STOPPED_SENDING_MSG:
                retMsg = new StoppedSendingMsg( rdr );
                break;
              case EncoderMsgType.PACKET_DATA_MSG:
                retMsg = new PacketDataMsg( rdr );
                break;
              case EncoderMsgType.SI_INIT_MSG:
                retMsg = new SIInitMsg( rdr );
                break;
              case EncoderMsgType.START_SENDING_MSG:
                retMsg = new StartSendingMsg( rdr );
                break;
              case EncoderMsgType.STOP_SENDING_MSG:
                retMsg = new StopSendingMsg( rdr );
                break;
              case EncoderMsgType.RESTART_SENDING_MSG:
                retMsg = new ReStartSendingMsg( rdr );
                break;
              case EncoderMsgType.SI_REQUEST_MSG:
                retMsg = new SIRequestMsg( rdr );
                break;
              case EncoderMsgType.STATUS_REPORT_MSG:
                retMsg = new StatusReportMsg( rdr );
                break;
              case EncoderMsgType.PASS_THROUGH_V2_MSG:
                // This case and the other Create-based ones parse from the array b; the reader
                // built above goes unused for them.
                retMsg = PassthroughMsg.EncoderCreate( b );
                break;
              case EncoderMsgType.STREAM_ID_MSG:
                retMsg = new StreamIdMsg( rdr );
                break;
              case EncoderMsgType.PING_MSG:
                retMsg = new PingMsg( rdr );
                break;
              case EncoderMsgType.XML_MSG:
                retMsg = new XmlMsg( rdr );
                break;
              case EncoderMsgType.ERROR_MSG:
                retMsg = new ErrorMsg( rdr );
                break;
              case EncoderMsgType.RAW_FRAMEID_MSG:
                retMsg = new RawFrameIdMsg( rdr );
                break;
              case EncoderMsgType.UDP_PROTOCOL_MSG:
                retMsg = UdpProtocolMsg.Create( b );
                break;
              case EncoderMsgType.ENCODER_INFO:
                retMsg = new EncoderInfoMsg( rdr );
                break;
              case EncoderMsgType.PTT_INIT_MSG:
                retMsg = new PTTInitMsg( rdr );
                break;
              case EncoderMsgType.PTT_DATA_MSG:
                retMsg = new PTTDataMsg( rdr );
                break;
              case EncoderMsgType.PTT_REQUEST_MSG:
                retMsg = new PTTRequestMsg( rdr );
                break;
              case EncoderMsgType.PTT_STATUS_MSG:
                retMsg = new PTTStatusMsg( rdr );
                break;
              case EncoderMsgType.VB20_MSG:
                retMsg = VB20Msg.EncoderCreate( b );
                break;
              case EncoderMsgType.ALERT_SERVER_MSG:
                retMsg = AlertServerMsg.Create( b );
                break;
            }
          }
        }
      } catch ( Exception ex ) {
        // The log shows the whole message as hyphen-separated hex pairs, so bytes 0x01, 0xA0 print
        // as 01-A0.
        Trace.TraceError( "EncoderMsg.Create failed: {0}{1}{2}", ex.Message, Environment.NewLine,
                          ( b == null ) ? "(null)" : BitConverter.ToString( b ) );
        // Clears the result so that a failed message always returns null.
        retMsg = null;
      }

      return ( retMsg );
    }
  }
}
