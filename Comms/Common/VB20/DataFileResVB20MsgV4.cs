/*
 * Carries one packet of a data file response for a named stream: a length-prefixed ASCII stream
 * name, a valid-filename flag and, only when the flag is set, the packet size, packet count,
 * packet number and raw packet bytes. The reader constructor decodes this body after the base
 * header, and WriteBytes emits it in the same order. The constructors that take a
 * DataFileResVB20MsgV2 copy its fields and add a stream name, and every public constructor ends in
 * the last, full one.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    #endregion

    /// <summary>
    /// A VB20 message to indicate a data file response has been received.
    /// </summary>
    public class DataFileResVB20MsgV4 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg, ISupportStreamName
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataFileResVB20MsgV4"/> class from the
        /// supplied reader.
        /// </summary>
        internal DataFileResVB20MsgV4(BinaryReader reader) : base(reader)
        {
            // A zero or negative length gives an empty stream name and consumes no bytes.
            var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());

            this.StreamName = length > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(length)) : string.Empty;
            // Only the byte 1 counts as true; any other value leaves the packet fields zeroed and
            // reads nothing more.
            this.FilenameValid = (reader.ReadByte() == 1);

            if (this.FilenameValid)
            {
                // Counts travel as big-endian 32-bit ints cast to uint, so values above
                // int.MaxValue survive: 4,000,000,000 goes out as -294,967,296 and comes back
                // unchanged.
                this.BytesPerPacket = (uint)IPAddress.NetworkToHostOrder(reader.ReadInt32());
                this.PacketCount = (uint)IPAddress.NetworkToHostOrder(reader.ReadInt32());
                this.PacketNumber = (uint)IPAddress.NetworkToHostOrder(reader.ReadInt32());
                // The packet data has no length prefix and takes every remaining byte, so the
                // stream must end where the message ends.
                this.DataBytes = reader.ReadBytes((int) (reader.BaseStream.Length - reader.BaseStream.Position));
            }
            else
            {
                this.BytesPerPacket = 0;
                this.PacketCount = 0;
                this.PacketNumber = 0;
                this.DataBytes = new byte[0];
            }
        }

        /// <summary>
        /// Keeps the V2 message's id, so the converted message carries the same id.
        /// </summary>
        public DataFileResVB20MsgV4(string streamName, DataFileResVB20MsgV2 msg)
            : this(streamName, msg, msg.ID)
        {
        }

        /// <summary>
        /// DataBytes is passed on by reference, so both messages share one array.
        /// </summary>
        public DataFileResVB20MsgV4(string streamName, DataFileResVB20MsgV2 msg, ushort messageId)
            : this(streamName, msg.FilenameValid, msg.BytesPerPacket, msg.PacketCount, msg.PacketNumber, msg.DataBytes, messageId)
        {
        }

        /// <summary>
        /// Builds a filename-not-valid response for the stream with zeroed counts and no data.
        /// </summary>
        public DataFileResVB20MsgV4(string streamName)
            : this(streamName, false, 0, 0, 0, null)
        {
        }

        public DataFileResVB20MsgV4(string streamName, bool filenameValid, uint bytesPerPacket, uint packetCount, uint packetNumber, byte[] dataFile)
            : this(streamName, filenameValid, bytesPerPacket, packetCount, packetNumber, dataFile, ushort.MaxValue)
        {
        }

        public DataFileResVB20MsgV4(string streamName, bool filenameValid, uint bytesPerPacket, uint packetCount, uint packetNumber, byte[] dataFile, ushort messageId)
            : base(VB20Type.DataFile, 4, messageId)
        {
            this.StreamName = streamName;
            this.FilenameValid = filenameValid;
            this.BytesPerPacket = bytesPerPacket;
            this.PacketCount = packetCount;
            this.PacketNumber = packetNumber;
            // Null data becomes an empty array, so DataBytes is never null.
            this.DataBytes = (dataFile == null) ? new byte[0] : dataFile;
        }
        #endregion

        #region Properties
        public string StreamName { get; private set; }
        public bool FilenameValid { get; private set; }
        public uint BytesPerPacket { get; private set; }
        public uint PacketCount { get; private set; }
        public uint PacketNumber { get; private set; }
        public byte[] DataBytes { get; private set; } 
        #endregion

        #region Methods

        #region protected override void WriteBytes(BinaryWriter writer)
        /// <summary>
        /// Writes the message to the supplied BinaryWriter.
        /// </summary>
        /// <param name="writer">The BinaryWriter to write to.</param>
        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);

            // A null or empty name is sent as length zero, so a null StreamName reads back as an
            // empty string.
            if (String.IsNullOrEmpty(this.StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                // The prefix counts characters, which matches the byte count because ASCII encodes
                // each character as one byte.
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(this.StreamName));
            }

            writer.Write(this.FilenameValid ? (byte) 1 : (byte) 0);

            if (this.FilenameValid)
            {
                // NetworkToHostOrder applies the same byte swap as HostToNetworkOrder, so these
                // values are written big-endian as the reader expects.
                writer.Write(IPAddress.NetworkToHostOrder((int) this.BytesPerPacket));
                writer.Write(IPAddress.NetworkToHostOrder((int) this.PacketCount));
                writer.Write(IPAddress.NetworkToHostOrder((int) this.PacketNumber));
                // Written last and without a length prefix, matching the reader, which takes
                // everything left in the stream.
                writer.Write(this.DataBytes);
            }
        }
        #endregion


        #region public override string ToString()
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return String.Format("DataFileResVB20MsgV4: ID={0} Stream={1} FilenameValid={2} BytesPerPacket={3} PacketCount={4} PacketNumber={5} DataBytes={6}", this.ID, this.StreamName, this.FilenameValid, this.BytesPerPacket, this.PacketCount, this.PacketNumber, this.DataBytes == null ? 0 : this.DataBytes.Length);
        }
        #endregion 
        #endregion
    }
}
