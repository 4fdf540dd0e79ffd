/*
 * Returns a requested data file, compressed by GZip and checked by a CalculateMD5Hash string. The
 * body is a filename-valid byte, 32 checksum bytes, then the compressed file up to the end of the
 * stream. Building from data compresses the file and computes the checksum. Parsing recomputes the
 * checksum over the received compressed bytes and decompresses only when the two match.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.Text;
    using System.IO;

    public class DataFileResVB20MsgV1 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg
    {
        #region Private Constructor

        internal DataFileResVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            FilenameValid = reader.ReadByte() == 1;
            ChecksumBytes = reader.ReadBytes(32);
            // The received checksum is lower-cased so that one sent in upper case still compares
            // equal to a lower-case value from CalculateMD5Hash.
            Checksum = Encoding.ASCII.GetString(ChecksumBytes).ToLower();
            ZippedBytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            ChecksumValid = CalculateMD5Hash(ZippedBytes) == Checksum;

            // On a mismatch DataFile stays null and ChecksumValid is false, so callers must check
            // ChecksumValid before using DataFile.
            if (ChecksumValid)
                DataFile = UnGZip(ZippedBytes);
        }

        #endregion Private Constructor
        #region Public Constructor
        public DataFileResVB20MsgV1(bool filenameValid, byte[] dataFile)
            : this(filenameValid, dataFile, 0xFFFF)
        {
        }
        public DataFileResVB20MsgV1(bool filenameValid, byte[] dataFile, ushort messageId)
            : base(VB20Type.DataFile, 1, messageId)
        {
            FilenameValid = filenameValid;
            // A null file becomes an empty array, so GZip and the checksum always get input.
            DataFile = dataFile == null ? new byte[0] : dataFile;
            ZippedBytes = GZip(DataFile);    
            Checksum = CalculateMD5Hash(ZippedBytes);
            // The reader takes exactly 32 checksum bytes. The string from CalculateMD5Hash must
            // therefore encode to 32 ASCII bytes, or the compressed data will be read from the
            // wrong offset.
            ChecksumBytes = Encoding.ASCII.GetBytes(Checksum);
            ChecksumValid = true;
        }
        #endregion Public Constructor

        #region Public Methods and Properties
        public bool FilenameValid { get; private set; }
        public byte[] DataFile { get; private set; }
        public bool ChecksumValid { get; private set; }
        public string Checksum { get; private set; }
        internal byte[] ZippedBytes { get; set; }
        internal byte[] ChecksumBytes { get; set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);
            writer.Write((byte)(FilenameValid ? 1 : 0));            
            writer.Write(ChecksumBytes);
            writer.Write(ZippedBytes);
        }

        public override string ToString()
        {
			return string.Format("DataFileResVB20MsgV1: ID={0} FilenameValid={1} Checksum={2} ChecksumValid={3} DataFile={4}",
				 ID, FilenameValid, Checksum, ChecksumValid,
				DataFile != null ? DataFile.Length : 0);
        }
        #endregion Public Methods and Properties
    }
}
