using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Represents an Add Bookmark VB20 Message V1
	/// </summary>
	public class AddBookmarkVB20MsgV1 : VB20Msg, IEncoderToServerMsg, IServerToClientMsg, IServerToEncoderMsg, IClientToServerMsg, ISupportStreamName
	{
		#region Fields
		private string _sourceListing = "";
		private string _info = "";
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the AddBookmarkVB20MsgV1 class using a binary reader
		/// </summary>
		/// <param name="reader">Binary reader containing message data</param>
		public AddBookmarkVB20MsgV1(BinaryReader reader) : base(reader)
		{
			//Extract the EditPeriod Data
			EditPeriodInSeconds = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			// A length of zero or less yields an empty string and reads no bytes.
			int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			StreamName = length > 0
						? Encoding.ASCII.GetString(reader.ReadBytes(length))
						: String.Empty;
			length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			Data = length > 0
						? Encoding.ASCII.GetString(reader.ReadBytes(length))
						: String.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the AddBookmarkVB20MsgV1 class
		/// </summary>
		/// <param name="streamName">The encoder the add bookmark applies to</param>
		/// <param name="editPeriodInSeconds">How long after the add bookmark message is sent can the bookmark be edited</param>
		/// <param name="sourceListing">The source listing</param>
		/// <param name="info">The bookmark</param>
		/// <param name="messageId">The message id of the message</param>
		public AddBookmarkVB20MsgV1(string streamName, int editPeriodInSeconds, string sourceListing, string info, ushort messageId)
			: base(VB20Type.AddBookmark, 1, messageId)
		{
			StreamName = streamName;
			EditPeriodInSeconds = editPeriodInSeconds;
			SourceListing = sourceListing;
			Info = info;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Writes the comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		protected override void WriteBytes(BinaryWriter writer)
		{
			// The base header goes first. The fields below must keep the same order the reading
			// constructor uses: edit period, stream name, then data.
			base.BaseGetAsBytes(writer);

			writer.Write(IPAddress.HostToNetworkOrder(EditPeriodInSeconds));

			if (string.IsNullOrEmpty(StreamName))
			{
				writer.Write(IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				// The prefix is a character count. For ASCII text it equals the number of bytes
				// written and later read back.
				writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
				writer.Write(Encoding.ASCII.GetBytes(StreamName));
			}
			
			var data = Data;
			if (string.IsNullOrEmpty(data))
			{
				writer.Write(IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				writer.Write(IPAddress.HostToNetworkOrder(data.Length));
				writer.Write(Encoding.ASCII.GetBytes(data));
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the Edit Period
		/// 
		/// How long in seconds to allow the bookmark to be edited after it has been created.
		/// </summary>
		public int EditPeriodInSeconds { get; set; }

		/// <summary>
		/// Gets or sets the encoder's stream name
		/// </summary>
		public string StreamName { get; set; }

		/// <summary>
		/// Gets or sets the Source Listing
		/// 
		/// Can contain anything.
		/// '|' characters are ignored.
		/// </summary>
		public string SourceListing
		{
			get { return _sourceListing; }
			// A null value throws here, so callers must pass a string.
			set { _sourceListing = value.Replace("|", ""); }
		}

		/// <summary>
		/// Gets or sets the Info
		/// 
		/// Can contain anything.
		/// '|' characters are ignored.
		/// </summary>
		public string Info
		{
			get { return _info; }
			set { _info = value.Replace("|", ""); }
		}
		#endregion

		/// <summary>
		/// Gets or sets the Data
		/// </summary>
		private string Data
		{
			// Joins with '|' so the reader can split the two parts apart again. This only
			// round-trips because both setters strip '|'. For example, SourceListing "A" and Info
			// "B" give "A|B", and the result is never shorter than "|".
			get { return string.Format("{0}|{1}", SourceListing, Info); }
			set
			{
				// Both parts are cleared first so that any part missing from the received text
				// ends up empty rather than keeping an older value. Text after a second '|' is
				// dropped.
				SourceListing = "";
				Info = "";
				string[] split = value.Split('|');
				if (split.Length >= 1)
					SourceListing = split[0];

				if (split.Length >= 2)
					Info = split[1];
			}
		}
	}
}
