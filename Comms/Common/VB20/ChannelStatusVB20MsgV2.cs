/*
 * Carries the same channel list as ChannelStatusVB20MsgV1, preceded by a big-endian 32-bit stream
 * name length and the ASCII name. The records after the name are read and written exactly as in
 * V1, including the one-byte count, the per-record 16-bit length and the skipping of unknown
 * trailing record bytes. One constructor wraps a V1 message with a stream name, reusing its list
 * and message id.
 */
namespace Melledor.StreamingServer.Comms.Common.VB20
{
    using System;
    using System.IO;
    using System.Text;
    using System.Collections.Generic;
    using System.Net;
    
    public class ChannelStatusVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ISupportStreamName
    {
        internal ChannelStatusVB20MsgV2(BinaryReader reader)
            : base(reader)
        {
            int streamLength = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Clamped to the remaining bytes; a zero or negative length gives String.Empty.
            this.StreamName = streamLength > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(streamLength, reader.BaseStream.Length - reader.BaseStream.Position))) : String.Empty;

            this.ChannelStatusList = new List<ChannelStatus>();

            // The count is one byte, so 0 to 255 channels are read.
            byte channelCount = reader.ReadByte();
            for (int i = 0; i < channelCount; i++)
            {               
                // The length covers the id, name length, name and status, so the record for "Cam1"
                // declares 7.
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

                // Skips any declared bytes beyond the four known fields: declaring 10 with 7
                // consumed skips 3, while a smaller declared length skips nothing.
                if (index < length)
                {
                    reader.ReadBytes(length - index);
                }

                this.ChannelStatusList.Add(new ChannelStatus(id, name, status));
            }
        }

        /// <summary>
        /// The list reference is shared, not copied, so later changes to msg.ChannelStatusList show
        /// up in this message.
        /// </summary>
        public ChannelStatusVB20MsgV2(string streamName, ChannelStatusVB20MsgV1 msg)
            : this(streamName, msg.ChannelStatusList, msg.ID)
        {
        }

        public ChannelStatusVB20MsgV2(string streamName, List<ChannelStatus> channelStatusList)
            : this(streamName, channelStatusList, UInt16.MaxValue)
        {
        }

        public ChannelStatusVB20MsgV2(string streamName, List<ChannelStatus> channelStatusList, ushort messageId)
            : base(VB20Type.ChannelStatus, 2, messageId)
        {
            this.StreamName = streamName;
            this.ChannelStatusList = channelStatusList;
        }

        public string StreamName { get; private set; }
        public List<ChannelStatus> ChannelStatusList { get; private set; }

        protected override void WriteBytes(BinaryWriter writer)
        {
            this.BaseGetAsBytes(writer);

            // We use stream name length 0 to indicate no stream name present in message...
            if (string.IsNullOrEmpty(this.StreamName))
            {
                // Null and empty names both go out as length 0 and read back as String.Empty.
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(this.StreamName.Length));
                writer.Write(System.Text.Encoding.ASCII.GetBytes(this.StreamName));
            }

            // More than 255 channels wrap in this byte cast while every record is still written.
            writer.Write((byte)this.ChannelStatusList.Count);
            for (int i = 0; i < this.ChannelStatusList.Count; i++)
            {
                // Truncates names to 255 characters so they fit the one-byte length; a null name
                // throws here.
                byte length = (byte)Math.Min(this.ChannelStatusList[i].Name.Length, 255);

                // The record length is 2 bytes for the id and name length, plus 1 for the status,
                // plus the name length.
                writer.Write(IPAddress.HostToNetworkOrder((short)(2 + length + 1)));
                writer.Write(this.ChannelStatusList[i].Id);
                writer.Write(length);
                writer.Write(Encoding.ASCII.GetBytes(this.ChannelStatusList[i].Name.Substring(0, length)));
                writer.Write((byte)this.ChannelStatusList[i].ChannelRecordingStatus);
            }
        }

        public override String ToString()
        {
            return String.Format("ChannelStatusVB20MsgV2: ID={0}, Stream={1}, ChannelStatus={2}", this.ID, this.StreamName, this.GetChannelStatusListString());
        }
 
        /// <summary>
        /// Joins the channels as id,name,status separated by "|" for ToString.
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
