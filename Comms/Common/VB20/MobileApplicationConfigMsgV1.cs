using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
	/// <summary>
	/// Represents a Mobile Application Config V1 message
	/// </summary>
	public class MobileApplicationConfigMsgV1 : VB20Msg, IServerToEncoderMsg, IServerToClientMsg
	{
		/// <summary>
		/// Gets or sets the Configuration Data
		/// </summary>
		public string ConfigurationData
		{
			get { return _configurationData; }
			set { _configurationData = value; }
		}
		private string _configurationData = string.Empty;

		/// <summary>
		/// Initializes a new instance of the MobileApplicationConfigMsgV1 class using a binary reader
		/// </summary>
		/// <param name="reader">Binary reader containing message data</param>
		public MobileApplicationConfigMsgV1(BinaryReader reader) : base(reader)
		{
			// A big-endian int32 length is followed by ASCII text. A zero or negative length gives
			// an empty string.
			var length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
			ConfigurationData = length > 0
						? Encoding.ASCII.GetString(reader.ReadBytes(length))
						: string.Empty;
		}

		/// <summary>
		/// Initializes a new instance of the MobileApplicationConfigMsgV1 class
		/// </summary>
		/// <param name="configurationData"></param>
		/// <param name="messageId">The message id of the message</param>
		public MobileApplicationConfigMsgV1(string configurationData, ushort messageId) : base(VB20Type.MobileApplicationConfigMsg, 1, messageId)
		{
			// A null value is stored as is. It is written as length 0 and read back as an empty
			// string.
			ConfigurationData = configurationData;
		}
		/// <summary>
		/// Writes the comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		protected override void WriteBytes(BinaryWriter writer)
		{
			base.BaseGetAsBytes(writer);
			if (string.IsNullOrEmpty(ConfigurationData))
			{
				writer.Write(IPAddress.HostToNetworkOrder(0));
			}
			else
			{
				// The prefix counts characters, which matches the byte count for ASCII text.
				// Characters outside ASCII are encoded as '?'.
				writer.Write(IPAddress.HostToNetworkOrder(ConfigurationData.Length));
				writer.Write(Encoding.ASCII.GetBytes(ConfigurationData));
			}
		}
	}
}
