using System;
using System.IO;

namespace Melledor.StreamingServer.Comms.Common.Passthrough
{
	/// <summary>
	/// Represents a Passthrough Message
	/// </summary>
	public abstract class PassthroughMsg : CommsMsg
	{
		#region Constants
		/// <summary>
		/// The version that a passthrough message has unless it says otherwise
		/// </summary>
		protected const byte PASSTHROUGH_MSG_DEFAULT_VERSION = PTMsgVersion.One;

		/// <summary>
		/// The passthrough message versions
		/// </summary>
		protected static class PTMsgVersion
		{
			/// <summary>
			/// Version is the byte at offset 2 of a passthrough message, and Create dispatches on
			/// it.
			/// </summary>
			public const byte One = 1;
			public const byte Two = 2;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the passthrough type
		/// </summary>
		public PassthroughType PassthroughType { get; private set; }

		/// <summary>
		/// Gets the version
		/// </summary>
		public byte Version { get; private set; }
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the PassthroughMsg class using a binary reader
		/// </summary>
		/// <param name="reader">Binary reader containing message data</param>
		protected PassthroughMsg(BinaryReader reader) : base(reader)
		{
			// The header is type byte, passthrough type and version at offsets 0, 1 and 2. Create
			// peeks offsets 1 and 2 before choosing a class, so this order must match.
			PassthroughType = (PassthroughType) reader.ReadByte();
			Version = reader.ReadByte();
		}

		/// <summary>
		/// Initializes a new instance of the PassthroughMsg class
		/// </summary>
		/// <param name="ptType">The passthrough type</param>
		/// <param name="version">The version number</param>
		protected PassthroughMsg(PassthroughType ptType, byte version) : base((byte) CommsMsgType.PASS_THROUGH_V2_MSG)
		{
			// Messages built here always carry PASS_THROUGH_V2_MSG (254) as their type byte.
			PassthroughType = ptType;
			Version = version;
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Gets a passthrough message that originated from the client from a byte array
		/// </summary>
		/// <param name="bytes">The byte array to create the passthrough message from</param>
		/// <returns>The default passthrough message or null if the byte array doesn't contain a passthrough message</returns>
		public static PassthroughMsg ClientCreate(byte[] bytes)
		{
			// Both wrappers share Create; only the isClient flag differs.
			return Create(true, bytes);
		}

		/// <summary>
		/// Gets a passthrough message that originated from the Encoder from a byte array
		/// </summary>
		/// <param name="bytes">The byte array to create the passthrough message from</param>
		/// <returns>The default passthrough message or null if the byte array doesn't contain a passthrough message</returns>
		public static PassthroughMsg EncoderCreate(byte[] bytes)
		{
			return Create(false, bytes);
		}

		/// <summary>
		/// Create a message
		/// </summary>
		/// <param name="isClient">True if message originated from the client, otherwise false</param>
		/// <param name="bytes">The byte array to create the passthrough message from</param>
		/// <returns></returns>
		private static PassthroughMsg Create(bool isClient, byte[] bytes)
		{
			// Returns null instead of throwing for null input, an unknown type, an unsupported
			// version or direction, or an exception while parsing.
			PassthroughMsg returnMsg = null;

			try
			{
				if (bytes != null)
				{
					// The reader starts at offset 0, so each constructor rereads the whole header,
					// including the first byte, which is not checked here.
					using (var stream = new MemoryStream(bytes))
					{
						using (var reader = new BinaryReader(stream))
						{
							// Input shorter than three bytes fails with an exception, which the
							// catch turns into null.
							var ptType = (PassthroughType) bytes[1];
							// For types with two classes, isClient picks which one is built.
							// ProfileChange, InputChange, FramedZoom, EncoderType and CCUID are
							// parsed for one value of isClient only.
							switch (ptType)
							{
								case PassthroughType.PTZBytes:
									if (bytes[2] == 1)
									{
										returnMsg = isClient ? (PassthroughMsg) new PTZBytesResPtMsgV1(reader) : new PTZBytesReqPtMsgV1(reader);
									}
									break;
								case PassthroughType.Snapshot:
									switch (bytes[2])
									{
										case 1:
											returnMsg = isClient ? (PassthroughMsg) new SnapshotResPtMsgV1(reader) : new SnapshotReqPtMsgV1(reader);
											break;
										case 2:
											returnMsg = isClient ? (PassthroughMsg) new SnapshotResPtMsgV2(reader) : new SnapshotReqPtMsgV2(reader);
											break;
									}
									break;
								case PassthroughType.SignalStrength:
									switch (bytes[2])
									{
										case 1:
											returnMsg = isClient ? (PassthroughMsg) new SignalStrengthResPtMsgV1(reader) : new SignalStrengthReqPtMsgV1(reader);
											break;
										case 2:
											returnMsg = isClient ? (PassthroughMsg) new SignalStrengthResPtMsgV2(reader) : new SignalStrengthReqPtMsgV2(reader);
											break;
									}
									break;
								case PassthroughType.Capabilities:
									if (bytes[2] == 1)
									{
										returnMsg = isClient ? (PassthroughMsg) new CapabilitiesResPtMsgV1(reader) : new CapabilitiesReqPtMsgV1(reader);
									}
									break;
								case PassthroughType.PTZ:
									if (bytes[2] == 1)
									{
										returnMsg = new PTZReqPtMsgV1(reader);
									}
									break;
								case PassthroughType.ProfileChange:
									if (bytes[2] == 1 && !isClient)
									{
										returnMsg = new ProfileChangeReqPtMsgV1(reader);
									}
									break;
								case PassthroughType.InputChange:
									if (bytes[2] == 1 && !isClient)
									{
										returnMsg = new InputChangeReqPtMsgV1(reader);
									}
									break;
								case PassthroughType.XmlMessage:
									if (bytes[2] == 1)
									{
										returnMsg = new XmlPtMsgV1(reader);
									}
									break;
								case PassthroughType.ProfileOptions:
									if (bytes[2] == 1)
									{
										returnMsg = new ProfileOptionsPtMsgV1(reader);
									}
									break;
								case PassthroughType.EncoderType:
									if (bytes[2] == 1 && isClient)
									{
										returnMsg = new EncoderTypePtMsgV1(reader);
									}
									break;
								case PassthroughType.CycleInputOptions:
									if (bytes[2] == 1)
									{
										returnMsg = new CycleInputOptionsPtMsgV1(reader);
									}
									break;
								case PassthroughType.InputSnapshot:
									if (bytes[2] == 1)
									{
										returnMsg = isClient ? (PassthroughMsg) new InputSnapshotResPtMsgV1(reader) : new InputSnapshotReqPtMsgV1(reader);
									}
									break;
								case PassthroughType.StreamText:
									if (bytes[2] == 1)
									{
										returnMsg = new StreamTextPtMsgV1(reader);
									}
									break;
								case PassthroughType.SocketBytes:
									// Versions 1 and 2 map to separate classes; any other version
									// gives null.
									switch (bytes[2])
									{
										case 1:
											returnMsg = new SocketBytesPtMsgV1(reader);
											break;
										case 2:
											returnMsg = new SocketBytesPtMsgV2(reader);
											break;
									}
									break;
								case PassthroughType.DataSaver:
									if (bytes[2] == 1)
									{
										returnMsg = new DataSaverPtMsgV1(reader);
									}
									break;
								case PassthroughType.EncryptionStatusOrSet:
									switch (bytes[2])
									{
										case 1:
											returnMsg = new EncryptionStatusOrSetMsgV1(reader);
											break;
										case 2:
											returnMsg = new EncryptionStatusOrSetMsgV2(reader);
											break;
									}
									break;
								case PassthroughType.EncryptionPublicKeyChange:
									// Built for any version byte, unlike the other types.
									returnMsg = new EncryptionPublicKeyChangeReqPtMsgV1(reader);
									break;
								case PassthroughType.SocketTunnelServices:
									switch (bytes[2])
									{
										case 1:
											returnMsg = new SocketTunnelServicesPtMsgV1(reader);
											break;
										case 2:
											returnMsg = new SocketTunnelServicesPtMsgV2(reader);
											break;
									}
									break;
								case PassthroughType.FramedZoom:
									if (bytes[2] == 1 && !isClient)
									{
										returnMsg = new FramedZoomPtMsgV1(reader);
									}
									break;
								case PassthroughType.CCUID:
									if (bytes[2] == 1)
									{
										returnMsg = isClient ? new CCUIDPtMsgV1(reader) : null;
									}
									break;
								case PassthroughType.PtzLock:
									if (bytes[2] == 1)
									{
										returnMsg = isClient ? (PassthroughMsg) new PtzLockStatusPtMsgV1(reader) : new PtzLockReqPtMsgV1(reader);
									}
									break;
								case PassthroughType.PreSet:
									if (bytes[2] == 1)
									{
										returnMsg = isClient ? (PassthroughMsg) new PresetsPtMsgV1(reader) : new PresetsPtMsgV1(reader);
									}
									break;	  
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// The input is logged as a hex dump when no message was built; null is returned
				// either way.
				if (returnMsg == null)
				{
					System.Diagnostics.Trace.TraceError(string.Format("PassthroughMsg.Create() : {0}{1}{2}", e.Message,
					                  Environment.NewLine, bytes == null ? "(null)" : BitConverter.ToString(bytes)));
				}
				returnMsg = null;
			}

			return returnMsg;
		}
		#endregion

		#region Byte Array Methods
		/// <summary>
		/// Returns the comms message as a byte array
		/// </summary>
		/// <returns>The comms message as a byte array</returns>
		protected override byte[] BaseGetAsBytes()
		{
			// Header bytes only: 0xFE, then the PassthroughType byte, then the version, for
			// example 0x01.
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					WriteBaseBytes(writer);
					return stream.ToArray();
				}
			}
		}

		/// <summary>
		/// Writes the comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		protected override void BaseGetAsBytes(BinaryWriter writer)
		{
			WriteBaseBytes(writer);
		}

		/// <summary>
		/// Writes the base comms message bytes to the binary writer
		/// </summary>
		/// <param name="writer">The binary writer that we want to get the bytes for the comms message from</param>
		private void WriteBaseBytes(BinaryWriter writer)
		{
			// Calls the CommsMsg method explicitly so the type byte comes first; calling the
			// overridden BaseGetAsBytes here would recurse without end.
			base.BaseGetAsBytes(writer);
			writer.Write((byte) PassthroughType);
			writer.Write(Version);
		}
		#endregion
	}
}
