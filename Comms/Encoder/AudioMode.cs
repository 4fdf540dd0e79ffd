/*
 * Audio codec modes, each carried as a single byte on the wire by AudioStreamInfoMsg.
 */
namespace Melledor.StreamingServer.Comms.Encoder {
  public enum AudioMode : byte {
    AMR0 = 0,
    AMR1 = 1,
    AMR2 = 2,
    AMR3 = 3,
    AMR4 = 4,
    AMR5 = 5,
    AMR6 = 6,
    AMR7 = 7,
    ALAW = 8,
    ULAW = 9,
    OPUSMONO = 10,
    OPUSSTEREO = 11
  }
}
