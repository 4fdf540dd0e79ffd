/*
 * Carries a file name to play back, as a single length byte followed by that many ASCII bytes
 * after the shared VB20 header. The message id defaults to UInt16.MaxValue when none is given, and
 * the name is fixed at construction.
 */
using System;
using System.IO;
using System.Text;
using Melledor.StreamingServer.Comms.Common.VB20;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Representation of a CMD_PLAYBACK_FILE
    ///  Type: 39
    ///  Subtype: 1
    /// Raw Binary Message Representation
    /// |  Size of Filename    |   Filename.... |
    /// |   byte               |   - 'n' -      |
    /// 
    public class PlaybackFileVB20MsgV1 : VB20Msg, IEncoderToServerMsg, IServerToClientMsg
    {
        /// <summary>
        /// Reads a length byte after the base header; zero yields an empty name, so a null name
        /// written by WriteBytes comes back as empty.
        /// </summary>
        public PlaybackFileVB20MsgV1(BinaryReader reader) : base(reader)
        {
            byte size = reader.ReadByte();
            Filename = (size > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(size)) : string.Empty);
        }

        public PlaybackFileVB20MsgV1(string filename)
            : this(filename, UInt16.MaxValue)
        {
        }

        public PlaybackFileVB20MsgV1(string filename, UInt16 messageId)
            : base(VB20Type.PlaybackFile, 1, messageId)
        {
            Filename = filename;
        }

        public string Filename { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);

            if (string.IsNullOrEmpty(Filename))
            {
                writer.Write((byte)0);
            }
            else
            {
                // The one-byte prefix limits the name to 255 characters; ASCII gives one byte per
                // character, so the count matches the bytes written.
                writer.Write((byte)(Filename.Length));
                writer.Write(Encoding.ASCII.GetBytes(Filename));
            }
        }

        public override string ToString()
        {
            return string.Format("PlaybackFileVB20MsgV1: ID={0}, Filename={1}", ID, Filename);
        }
    }
}
