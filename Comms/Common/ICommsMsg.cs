/*
 * Defines the type byte that opens each message, plus marker interfaces that tag which of client,
 * server and encoder may send a message to which.
 */
using System;
using System.IO;

namespace Melledor.StreamingServer.Comms.Common
{
	/// <summary>
	/// AlertServerMsg.Create compares bytes[0] against these values.
	/// </summary>
	public enum CommsMsgType : byte
	{
		VB20_MSG					= 0x32, // '2'
		ALERT_SERVER_MSG			= 0x41, // 'A'
		PTT_INIT_MSG				= 0xC8,	// 200
		PTT_DATA_MSG				= 0xC9, // 201
		PTT_REQUEST_MSG				= 0xCA, // 202
		PTT_STATUS_MSG				= 0xCB, // 203

		PASS_THROUGH_V2_MSG			= Byte.MaxValue - 1,	// 254
	}

	public interface ICommsMsg
	{
		byte MsgType { get; }
		byte[] GetAsBytes();
		byte[] GetAsBytes( bool includeLengthPrefix );
		void GetAsBytes(BinaryWriter writer);
	}

	public interface ISupportStreamName
	{
		string StreamName { get; }
	}

	public interface IEncoderToServerMsg : ICommsMsg
	{
	}

	public interface IServerToEncoderMsg : ICommsMsg
	{
	}

	public interface IClientToServerMsg : ICommsMsg
	{
	}

	public interface IServerToClientMsg : ICommsMsg
	{
	}

}
