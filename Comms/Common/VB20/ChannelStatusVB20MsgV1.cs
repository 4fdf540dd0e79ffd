/*
 * Describes channels by id, name and recording status, and carries a list of them from encoder to
 * server. On the wire the message holds a one-byte channel count and then, for each channel, a
 * big-endian 16-bit record length, an id byte, a name length byte, the ASCII name and a status
 * byte. ChannelStatus defines value equality over all three of its fields, with a matching hash.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Text;
    using System.Collections.Generic;
    using System.Net;
    
    public class ChannelStatus
    {
        public ChannelStatus(byte id, string name, ChannelRecordingStatus channelRecordingStatus)
        {
            this.Id = id;
            this.Name = name;
            this.ChannelRecordingStatus = channelRecordingStatus;
        }

        public byte Id { get; private set; }
        public string Name { get; private set; }
        public ChannelRecordingStatus ChannelRecordingStatus { get; private set; }

        #region HashCode & Equals
        /// <summary>
        /// Requires exactly the same runtime type, so a subclass instance never equals a base
        /// instance. Names compare ordinally, and two null names count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != this.GetType())
            {
                return false;
            }

            ChannelStatus status = (ChannelStatus)obj;

            return (status.Id == this.Id && status.Name == this.Name && status.ChannelRecordingStatus == this.ChannelRecordingStatus);
        }

        public override int GetHashCode()
        {
            // The byte id widens to int before the XOR. Equal objects always give equal hashes, as
            // Equals requires.
            return this.Id ^ (this.Name == null ? 0 : this.Name.GetHashCode()) ^ this.ChannelRecordingStatus.GetHashCode();
        }

        #endregion
    }

    public class ChannelStatusVB20MsgV1 : VB20Msg, IEncoderToServerMsg
    {
        internal ChannelStatusVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            this.ChannelStatusList = new List<ChannelStatus>();

            // The count is one byte, so at most 255 channels are read.
            byte channelCount = reader.ReadByte();
            for (int i = 0; i < channelCount; i++)
            {               
                // The record length counts the bytes after itself. index tallies the bytes
                // actually consumed so that the difference can be skipped.
                short length = IPAddress.NetworkToHostOrder(reader.ReadInt16());
                int index = 0;
                byte id = reader.ReadByte();
                index++;
                byte nameLength = reader.ReadByte();
                index++;
                string name = Encoding.ASCII.GetString(reader.ReadBytes(nameLength));
                index += nameLength;
                ChannelRecordingStatus status = (ChannelRecordingStatus)reader.ReadByte();
                index++;

                // Bytes past the known fields are skipped so the next record starts in the right
                // place: a declared length of 10 for the name "Cam1" consumes 7 bytes and skips 3.
                // A declared length shorter than what was read skips nothing and does not rewind.
                if (index < length)
                {
                    reader.ReadBytes(length - index);
                }

                this.ChannelStatusList.Add(new ChannelStatus(id, name, status));
            }
        }

        public ChannelStatusVB20MsgV1(List<ChannelStatus> channelStatusList)
            : this(channelStatusList, UInt16.MaxValue)
        {
        }

        public ChannelStatusVB20MsgV1(List<ChannelStatus> channelStatusList, ushort messageId)
            : base(VB20Type.ChannelStatus, 1, messageId)
        {
            this.ChannelStatusList = channelStatusList;
        }

        public List<ChannelStatus> ChannelStatusList { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            base.BaseGetAsBytes(writer);
            // The count is cast to byte, so 256 channels would be sent as 0 while all 256 records
            // still follow.
            writer.Write((byte)this.ChannelStatusList.Count);
            for (int i = 0; i < this.ChannelStatusList.Count; i++)
            {
                // Names are cut to at most 255 characters to fit the one-byte length; a null Name
                // throws here.
                byte length = (byte)Math.Min(this.ChannelStatusList[i].Name.Length, 255);

                // The record length is 3 plus the name length: the id and name length bytes make
                // 2, and the status byte makes 1. For "Cam1" that is 7.
                writer.Write(IPAddress.HostToNetworkOrder((short)(2 + length + 1)));
                writer.Write(this.ChannelStatusList[i].Id);
                writer.Write(length);
                // Only the truncated part of the name is written, so the byte count agrees with
                // the length just sent.
                writer.Write(Encoding.ASCII.GetBytes(this.ChannelStatusList[i].Name.Substring(0, length)));
                writer.Write((byte)this.ChannelStatusList[i].ChannelRecordingStatus);
            }
        }

        public override String ToString()
        {
            return String.Format("ChannelStatusVB20MsgV1: ID={0}, ChannelStatus={1}", this.ID, GetChannelStatusListString());
        }

        /// <summary>
        /// Formats each channel as id,name,status, with "|" between channels and no separator
        /// before the first.
        /// </summary>
        private string GetChannelStatusListString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < this.ChannelStatusList.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append("|");
                }

                sb.Append(this.ChannelStatusList[i].Id);
                sb.Append(",");
                sb.Append(this.ChannelStatusList[i].Name);
                sb.Append(",");
                sb.Append(this.ChannelStatusList[i].ChannelRecordingStatus);
            }

            return sb.ToString();
        }
    }
}
