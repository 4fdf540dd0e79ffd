using System;
using System.IO;
using System.Net;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Represents an Alarm Event Log Request V1 Message
	/// </summary>
	public class AlarmEventLogReqVB20MsgV1 : VB20Msg, IClientToServerMsg, IServerToEncoderMsg
	{
		/// <summary>
		/// Gets the start datetime to request from
		/// </summary>
		public DateTime StartDateTime { get; private set; }

		/// <summary>
		/// Gets the end datetime to request until
		/// </summary>
		public DateTime EndDateTime { get; private set; }

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogReqVB20MsgV1 class
		/// </summary>
		/// <param name="reader"></param>
		internal AlarmEventLogReqVB20MsgV1(BinaryReader reader) : base(reader)
		{
			// Each timestamp takes 7 bytes: a big-endian 16-bit year, then month, day, hour,
			// minute and second as one byte each. The DateTime constructor throws
			// ArgumentOutOfRangeException for values such as month 0 or day 31 in a 30-day month.
			// The result has Kind Unspecified.
			StartDateTime = new DateTime(IPAddress.NetworkToHostOrder(reader.ReadInt16()), reader.ReadByte(),
			                             reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
			// The end timestamp follows the start timestamp directly, with the same 7-byte layout.
			EndDateTime = new DateTime(IPAddress.NetworkToHostOrder(reader.ReadInt16()), reader.ReadByte(),
										 reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
		}

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogReqVB20MsgV1 class
		/// </summary>
		public AlarmEventLogReqVB20MsgV1() : this(DateTime.MinValue)
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogReqVB20MsgV1 class
		/// </summary>
		/// <param name="startDateTime">The start datetime to request from</param>
		public AlarmEventLogReqVB20MsgV1(DateTime startDateTime) : this(startDateTime, DateTime.MaxValue)
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogReqVB20MsgV1 class
		/// </summary>
		/// <param name="startDateTime">The start datetime to request from</param>
		/// <param name="endDateTime">The end datetime to request until</param>
		public AlarmEventLogReqVB20MsgV1(DateTime startDateTime, DateTime endDateTime) : this(startDateTime, endDateTime, UInt16.MaxValue)
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the AlarmEventLogReqVB20MsgV1 class
		/// </summary>
		/// <param name="startDateTime">The start datetime to request from</param>
		/// <param name="endDateTime">The end datetime to request until</param>
		/// <param name="messageId">The message id of the message</param>
		public AlarmEventLogReqVB20MsgV1(DateTime startDateTime, DateTime endDateTime, ushort messageId)
			: base(VB20Type.AlarmEventLog, 1, messageId)
		{
			// The shorter constructors default to DateTime.MinValue through DateTime.MaxValue,
			// with message id 65535. MaxValue goes on the wire as 9999-12-31 23:59:59, so after a
			// round trip EndDateTime no longer equals DateTime.MaxValue.
			StartDateTime = startDateTime;
			EndDateTime = endDateTime;
		}

		/// <summary>
		/// Writes the comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);

			// Only whole seconds are written, so sub-second parts are lost. Year 9999 still fits
			// in the short cast.
			writer.Write(IPAddress.HostToNetworkOrder((short)StartDateTime.Year));
			writer.Write((byte)StartDateTime.Month);
			writer.Write((byte)StartDateTime.Day);
			writer.Write((byte)StartDateTime.Hour);
			writer.Write((byte)StartDateTime.Minute);
			writer.Write((byte)StartDateTime.Second);
			writer.Write(IPAddress.HostToNetworkOrder((short)EndDateTime.Year));
			writer.Write((byte)EndDateTime.Month);
			writer.Write((byte)EndDateTime.Day);
			writer.Write((byte)EndDateTime.Hour);
			writer.Write((byte)EndDateTime.Minute);
			writer.Write((byte)EndDateTime.Second);
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="AlarmEventLogReqVB20MsgV1"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="AlarmEventLogReqVB20MsgV1"/>.</returns>
		public override string ToString()
		{
			return string.Format("AlarmEventLogReqVB20MsgV1: ID={0} StartDateTime={1}, EndDateTime={2}", ID, StartDateTime, EndDateTime);
		}
	}
}
