/*
 * Reports a software version string for a named stream, as version 2 of the SoftwareVersion
 * message type. The body is a 4-byte big-endian name length, the ASCII name, then the version as
 * bare ASCII up to the end of the stream. The version must therefore be the last field, and the
 * stream must end with the message.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    public class SoftwareVersionVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg, ISupportStreamName
	{
		internal SoftwareVersionVB20MsgV2(BinaryReader reader)
			: base(reader)
		{
			var len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A zero or negative length gives an empty name, and a larger length is cut to the
            // bytes left in the stream.
            StreamName = len > 0 ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(len, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;
			// Having no length of its own, the version takes every byte left after the name.
			SoftwareVersion = Encoding.ASCII.GetString(reader.ReadBytes(((int)(reader.BaseStream.Length - reader.BaseStream.Position))));
		}

        /// <summary>
        /// Upgrades a version 1 message by copying its version string and message ID alongside the
        /// new stream name.
        /// </summary>
        public SoftwareVersionVB20MsgV2(string streamName, SoftwareVersionVB20MsgV1 msg)
            : this(streamName, msg.SoftwareVersion, msg.ID)
		{

		}

        public SoftwareVersionVB20MsgV2(string streamName, string softwareVersion)
            : this(streamName, softwareVersion, ushort.MaxValue)
		{

		}

        public SoftwareVersionVB20MsgV2(string streamName, string softwareVersion, ushort messageId)
			: base(VB20Type.SoftwareVersion, 2, messageId)
		{
            StreamName = streamName;

			SoftwareVersion = softwareVersion;
		}

		#region Properties

        public string StreamName { get; private set; }

		public string SoftwareVersion
		{
			get;
			private set;
		}

		#endregion

		#region Overrides

		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);
            // Null and empty names both go out as a zero length and are read back as string.Empty.
            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
            writer.Write(Encoding.ASCII.GetBytes(SoftwareVersion));
		}

		public override string ToString()
		{
            return string.Format("SoftwareVersionVB20MsgV2: ID={0}, Stream={1}, SoftwareVersion={2}", ID, StreamName, SoftwareVersion);
		}

		#endregion
	}
}
