using System;
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
	/// <summary>
	/// Represents a Signal Strength Response Passthrough Message V1
	/// </summary>
	public class SignalStrengthResPtMsgV1 : PassthroughMsg, IEncoderToServerMsg, IServerToClientMsg
	{
		/// <summary>
		/// Initializes a new instance of the SignalStrengthResPtMsgV1 class using a binary reader
		/// </summary>
		/// <param name="reader">Binary reader containing message data</param>
		internal SignalStrengthResPtMsgV1(BinaryReader reader) : base(reader)
		{
			// Four single bytes in a fixed order: the three values, then the strength, 4 bytes in
			// all.
			Val1 = reader.ReadByte();
			Val2 = reader.ReadByte();
			Val3 = reader.ReadByte();
			SignalStrength = reader.ReadByte();
		}

		/// <summary>
		/// Initializes a new instance of the SignalStrengthResPtMsgV1 class
		/// </summary>
		/// <param name="val1">Unknown</param>
		/// <param name="val2">Unknown</param>
		/// <param name="val3">Unknown</param>
		/// <param name="signalStrength">The Signal Strength</param>
		public SignalStrengthResPtMsgV1(byte val1, byte val2, byte val3, byte signalStrength) : base(PassthroughType.SignalStrength, PTMsgVersion.One)
		{
			Val1 = val1;
			Val2 = val2;
			Val3 = val3;
			SignalStrength = signalStrength;
		}

		/// <summary>
		/// Gets the Unknown value
		/// </summary>
		public byte Val1 { get; private set; }

		/// <summary>
		/// Gets the Unknown value
		/// </summary>
		public byte Val2 { get; private set; }

		/// <summary>
		/// Gets the Unknown value
		/// </summary>
		public byte Val3 { get; private set; }

		/// <summary>
		/// Gets the Signal Strength
		/// </summary>
		public byte SignalStrength { get; private set; }

		/// <summary>
		/// Writes the comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		protected override void WriteBytes(BinaryWriter writer)
		{
			// Must write in the same order the reading constructor reads, with SignalStrength
			// last.
			base.BaseGetAsBytes(writer);
			writer.Write(Val1);
			writer.Write(Val2);
			writer.Write(Val3);
			writer.Write(SignalStrength);
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="SignalStrengthResPtMsgV1"/>.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents the current <see cref="SignalStrengthResPtMsgV1"/>.</returns>
		public override string ToString()
		{
			return string.Format("SignalStrengthResPtMsgV1: {0} {1} {2} {3}",
				Val1, Val2, Val3, SignalStrength);
		}
	}
}
