using System;
using System.IO;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Represents an Alarm Event Log Response V3 Message
	/// </summary>
	public class AlarmEventLogResVB20MsgV3 : VB20Msg, IEncoderToServerMsg, IServerToClientMsg
	{
		/// <summary>
		/// Gets the alarm event log list
		/// </summary>
		public string[] AlarmEventLogList { get; private set; }

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogResVB20MsgV3 class using a binary reader
		/// </summary>
		/// <param name="reader">Binary reader containing message data</param>
		public AlarmEventLogResVB20MsgV3(BinaryReader reader) : base(reader)
		{
			// The log is uncompressed text filling the rest of the stream, decoded with
			// Encoding.Default while the writer uses ASCII.
			var log = Encoding.Default.GetString(reader.ReadBytes((int) (reader.BaseStream.Length - reader.BaseStream.Position)));
			// The split on CR and LF with RemoveEmptyEntries removes blank entries and breaks up
			// any entry that contains a line break.
			AlarmEventLogList = log.Split(new [] {'\r','\n'}, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogResVB20MsgV3 class
		/// </summary>
		/// <param name="alarmEventLogList">The alarm event log list returned</param>
		public AlarmEventLogResVB20MsgV3(string[] alarmEventLogList) : this(alarmEventLogList, UInt16.MaxValue)
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogResVB20MsgV3 class
		/// </summary>
		/// <param name="alarmEventLogList">The alarm event log list returned</param>
		/// <param name="messageId">The message id of the message</param>
		public AlarmEventLogResVB20MsgV3(string[] alarmEventLogList, ushort messageId)
			: base(VB20Type.AlarmEventLog, 3, messageId)
		{
			AlarmEventLogList = alarmEventLogList;
		}

		/// <summary>
		/// Writes the comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		protected override void WriteBytes(BinaryWriter writer)
		{
			// There is no stream name field in this version: the log text follows the header
			// directly.
			base.BaseGetAsBytes(writer);
			var stringBuilder = new StringBuilder();
			if (AlarmEventLogList != null)
			{
				foreach (var logEntry in AlarmEventLogList)
				{
					stringBuilder.Append(logEntry);
					// Each entry is followed by Environment.NewLine, and the reader splits on
					// either CR or LF.
					stringBuilder.Append(Environment.NewLine);
				}
			}
			var stringToSend = stringBuilder.ToString();
			// No entries means nothing is written after the header.
			if(!string.IsNullOrEmpty(stringToSend))
				writer.Write(Encoding.ASCII.GetBytes(stringToSend));
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="AlarmEventLogResVB20MsgV3"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="AlarmEventLogResVB20MsgV3"/>.</returns>
		public override string ToString()
		{
			return string.Format("AlarmEventLogResVB20MsgV3: ID={0}, AlarmEventLogList.Length={1}", ID, AlarmEventLogList != null ? AlarmEventLogList.Length : 0);
		}
	}
}
