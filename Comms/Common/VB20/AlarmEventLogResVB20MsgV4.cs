using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Represents an Alarm Event Log Response V4 Message
	/// </summary>
	public class AlarmEventLogResVB20MsgV4 : VB20Msg, IEncoderToServerMsg, IServerToClientMsg, ISupportStreamName
	{
		/// <summary>
		/// Gets the stream name the alarm event log is from
		/// </summary>
		public string StreamName { get; private set; }

		/// <summary>
		/// Gets the alarm event log list
		/// </summary>
		public string[] AlarmEventLogList { get; private set;}

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogResVB20MsgV4 class using a binary reader
		/// </summary>
		/// <param name="reader">Binary reader containing message data</param>
		public AlarmEventLogResVB20MsgV4(BinaryReader reader) : base(reader)
		{
			// A length of zero or below gives an empty name. This read is not capped at the
			// remaining bytes, so ReadBytes just returns fewer bytes if the stream ends.
			var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			StreamName = length > 0
						? Encoding.ASCII.GetString(reader.ReadBytes(length))
						: string.Empty;

			// The log text is everything left in the stream after the name, with no length prefix
			// and no compression.
			var log = Encoding.Default.GetString(reader.ReadBytes((int) (reader.BaseStream.Length - reader.BaseStream.Position)));
			// The split on CR and LF drops blank entries, so empty strings in the sent list do not
			// survive a round trip.
			AlarmEventLogList = log.Split(new [] {'\r','\n'}, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogResVB20MsgV4 class
		/// </summary>
		/// <param name="streamName">The stream name the alarm event log is from</param>
		/// <param name="alarmEventLogList">The alarm event log list returned</param>
		public AlarmEventLogResVB20MsgV4(string streamName, string[] alarmEventLogList) : this(streamName, alarmEventLogList, UInt16.MaxValue)
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogResVB20MsgV4 class
		/// </summary>
		/// <param name="streamName">The stream name the alarm event log is from</param>
		/// <param name="alarmEventLogList">The alarm event log list returned</param>
		/// <param name="messageId">The message id of the message</param>
		public AlarmEventLogResVB20MsgV4(string streamName, string[] alarmEventLogList, ushort messageId)
			: base(VB20Type.AlarmEventLog, 4, messageId)
		{
			StreamName = streamName;
			AlarmEventLogList = alarmEventLogList;
		}

		/// <summary>
		/// Writes the comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);
			// Null and empty names both go out as length 0.
			if (string.IsNullOrEmpty(StreamName))
			{
				writer.Write(IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
				// ASCII gives one byte per char, so this matches the length prefix written above
				// it.
				writer.Write(Encoding.ASCII.GetBytes(StreamName));
			}
			// The log is joined with Environment.NewLine after every entry and is sent
			// uncompressed, unlike the GZip body of versions 1 and 2.
			var stringBuilder = new StringBuilder();
			if (AlarmEventLogList != null)
			{
				foreach (var logEntry in AlarmEventLogList)
				{
					stringBuilder.Append(logEntry);
					stringBuilder.Append(Environment.NewLine);
				}
			}
			// An empty or null list leaves the message ending right after the stream name.
			var stringToSend = stringBuilder.ToString();
			if(!string.IsNullOrEmpty(stringToSend))
				writer.Write(Encoding.ASCII.GetBytes(stringToSend));
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="AlarmEventLogResVB20MsgV4"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="AlarmEventLogResVB20MsgV4"/>.</returns>
		public override string ToString()
		{
			return string.Format("AlarmEventLogResVB20MsgV4: ID={0}, Stream={1},  AlarmEventLogList.Length={2}", ID, StreamName, AlarmEventLogList != null ? AlarmEventLogList.Length : 0);
		}
	}
}
