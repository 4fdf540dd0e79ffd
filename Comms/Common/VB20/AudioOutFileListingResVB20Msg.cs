/*
 * Carries an audio-out file listing as ASCII text, one entry per line, in two wire forms; the
 * second puts a 4-byte big-endian length-prefixed stream name first. Each instance keeps both the
 * entry array and its encoded bytes. Built from an array, the bytes are assembled once in the
 * constructor; parsed from a reader, the bytes are kept as received and split into entries.
 * WriteBytes then sends the stored bytes unchanged after the base fields.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class AudioOutFileListingResVB20MsgV3 : VB20Msg, IEncoderToServerMsg
    {
        internal AudioOutFileListingResVB20MsgV3(System.IO.BinaryReader reader)
            : base(reader)
        {
            // The listing has no length prefix and runs to the end of the stream, so it must be
            // the last field.
            ListingBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));

            char[] separator = new char[] { '\r', '\n' };
            // Splitting on both CR and LF with empty entries removed accepts CRLF or LF line ends
            // and drops blank lines: the text a, CR, LF, CR, LF, b, CR, LF gives two entries, a
            // and b.
            FileListing = System.Text.Encoding.ASCII.GetString(ListingBytes).Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
        }

        public AudioOutFileListingResVB20MsgV3(string[] fileListing)
            : this(fileListing, ushort.MaxValue)
        {
        }

        public AudioOutFileListingResVB20MsgV3(string[] fileListing, ushort messageId)
            : base(VB20Type.AudioOutFileListing, 3, messageId)
        {
            FileListing = fileListing;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // The array must not be null, since foreach over it would throw. Each entry is
            // followed by Environment.NewLine, so an empty entry, or one containing CR or LF, does
            // not round-trip: ["a", "", "b"] reads back as two entries.
            foreach (string file in fileListing)
            {
                builder.Append(file);
                builder.Append(System.Environment.NewLine);
            }
            // The bytes are fixed here; later edits to the FileListing array's elements do not
            // change what WriteBytes sends.
            ListingBytes = System.Text.Encoding.ASCII.GetBytes(builder.ToString());
        }

        public string[] FileListing { get; private set; }

        private byte[] ListingBytes { get; set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            writer.Write(ListingBytes);
        }

        public override string ToString()
        {
            return string.Format(
                "AudioOutFileListingResVB20MsgV3: ID={0} List.Count={1}",
                ID,
                FileListing == null ? 0 : FileListing.Length
                );
        }
    }

    public class AudioOutFileListingResVB20MsgV4 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal AudioOutFileListingResVB20MsgV4(System.IO.BinaryReader reader)
            : base(reader)
        {
            int streamNameLen = System.Net.IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = streamNameLen > 0 ? System.Text.Encoding.ASCII.GetString(reader.ReadBytes((int)System.Math.Min(streamNameLen, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
            // Whatever follows the clamped stream name is the listing; if the name length is
            // overstated, the listing comes back empty.
            ListingBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));

            char[] separator = new char[] { '\r', '\n' };
            FileListing = System.Text.Encoding.ASCII.GetString(ListingBytes).Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Rebuilds the listing bytes from the wrapped message's entries rather than reusing its
        /// stored bytes, so line endings follow Environment.NewLine whatever the original bytes
        /// used.
        /// </summary>
        public AudioOutFileListingResVB20MsgV4(string streamName, AudioOutFileListingResVB20MsgV3 msg)
            : this(streamName, msg.FileListing, msg.ID)
        {
        }

        public AudioOutFileListingResVB20MsgV4(string streamName, string[] fileListing)
            : this(streamName, fileListing, ushort.MaxValue)
        {
        }

        public AudioOutFileListingResVB20MsgV4(string streamName, string[] fileListing, ushort messageId)
            : base(VB20Type.AudioOutFileListing, 4, messageId)
        {
            StreamName = streamName;
            FileListing = fileListing;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (string file in fileListing)
            {
                builder.Append(file);
                builder.Append(System.Environment.NewLine);
            }
            ListingBytes = System.Text.Encoding.ASCII.GetBytes(builder.ToString());
        }

        public string StreamName { get; private set; }

        public string[] FileListing { get; private set; }

        private byte[] ListingBytes { get; set; }

        protected override void WriteBytes(System.IO.BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);

            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(0)
                    );
            }
            else
            {
                writer.Write(
                    System.Net.IPAddress.HostToNetworkOrder(StreamName.Length)
                    );
                writer.Write(
                    System.Text.Encoding.ASCII.GetBytes(StreamName)
                    );
            }
            // The listing bytes go last because the reader takes everything remaining as the
            // listing.
            writer.Write(ListingBytes);
        }

        public override string ToString()
        {
            return string.Format(
                "AudioOutFileListingResVB20MsgV2: ID={0} Stream={1} List.Count={2}",
                ID,
                StreamName,
                FileListing == null ? 0 : FileListing.Length
                );
        }
    }
}
