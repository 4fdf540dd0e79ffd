/*
 * Version 2 PlaybackFile message carrying a stream name and a file name. The stream name uses a
 * 4-byte big-endian length prefix, while the file name uses a single length byte. The reader and
 * WriteBytes must treat each prefix at its own width.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
	public class PlaybackFileVB20MsgV2 : VB20Msg, IEncoderToServerMsg, ICommsMsg, IServerToClientMsg, ISupportStreamName
	{
		public PlaybackFileVB20MsgV2(BinaryReader reader)
			: base(reader)
		{
			var len = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			StreamName = (len > 0) ? Encoding.ASCII.GetString(reader.ReadBytes((int)Math.Min(len, reader.BaseStream.Length - reader.BaseStream.Position))) : string.Empty;

			// The file name length is one byte, 0 to 255; zero gives an empty name with nothing
			// read.
			var lenF = reader.ReadByte();
			Filename = lenF > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(lenF)) : string.Empty;
		}

		/// <summary>
		/// Upgrades a version 1 message, keeping its file name and message ID and adding the stream
		/// name.
		/// </summary>
		public PlaybackFileVB20MsgV2(string streamName, PlaybackFileVB20MsgV1 msg)
			: this(streamName, msg.Filename, msg.ID)
		{

		}

		public PlaybackFileVB20MsgV2(string streamName, string filename)
			: this(streamName, filename, ushort.MaxValue)
		{

		}

		public PlaybackFileVB20MsgV2(string streamName, string filename, ushort messageId)
			: base(VB20Type.PlaybackFile, 2, messageId)
		{
			StreamName = streamName;
			Filename = filename;
		}

		#region Properties

		public string StreamName { get; private set; }
		public string Filename { get; private set; }

		#endregion

		#region Overridden Methods

		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);
			if (string.IsNullOrEmpty(StreamName))
			{
				writer.Write(IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
				writer.Write(Encoding.ASCII.GetBytes(StreamName));
			}

			// A null or empty file name is sent as a lone zero length byte.
			if (string.IsNullOrEmpty(Filename))
			{
				writer.Write((byte)0);
			}
			else
			{
				writer.Write((byte)Filename.Length);
				writer.Write(Encoding.ASCII.GetBytes(Filename));
			}
		}

		public override string ToString()
		{
			return string.Format("PlaybackFileVB20MsgV2: ID={0}, Stream={1}, Filename={2}", ID, StreamName, Filename);
		}

		#endregion
	}
}
