/*
 * Carries an alert-server payload laid out as a direction byte, an ASCII id ended by a comma, and
 * raw data that fills the rest of the buffer. Create checks the leading type byte and parses
 * through the reader constructor. WriteBytes emits the same layout after the base fields, so the
 * two must change together.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.AlertServer
{
	public class AlertServerMsg : CommsMsg, IClientToServerMsg, IServerToClientMsg, IServerToEncoderMsg, IEncoderToServerMsg
	{
		#region Properties...

		public byte Direction { get; private set; }
		public string Id { get; set; }
		public byte[] Data { get; private set; }

		#endregion

		#region Constructors...

		protected AlertServerMsg( BinaryReader reader )
			: base( reader )
		{
			Direction = reader.ReadByte();

			StringBuilder sb = new StringBuilder();
			byte chr = 0;
			// Stops at the first ',' and drops it, so an id must not contain a comma. If there is
			// no comma, ReadByte throws at end of stream and Create returns null.
			while( (chr = reader.ReadByte()) != ',' )
				sb.Append( (char) chr );

			Id = sb.ToString();

			// After the base fields, the bytes 'V','1','2',',',0x01,0x02 give Direction 'V', Id
			// "12" and a two-byte Data.
			Data = new byte[ reader.BaseStream.Length - reader.BaseStream.Position ];

			reader.BaseStream.Read( Data, 0, Data.Length );
		}

		public AlertServerMsg( byte direction, byte[] data )
			: this( direction, null, data )
		{
		}

		public AlertServerMsg( byte[] data )
			: this( (byte) 'V', null, data )
		{
		}
		public AlertServerMsg( byte direction, string id, byte[] data )
			: base( (byte) CommsMsgType.ALERT_SERVER_MSG )
		{
			Direction = direction;
			Id = id;
			Data = data;
		}
		#endregion

		#region Methods...

		public static AlertServerMsg Create( byte[] bytes )
		{
			AlertServerMsg msg = null;

			try
			{
				if( bytes != null && bytes.Length > 0 && bytes[ 0 ] == (byte) CommsMsgType.ALERT_SERVER_MSG )
				{
					using( MemoryStream stream = new MemoryStream( bytes ) )
					{
						using( BinaryReader reader = new BinaryReader( stream ) )
							msg = new AlertServerMsg( reader );
					}
				}
			}
			catch( Exception exc )
			{
				if( msg == null )
					Trace.TraceError( $"AlertServerMsg.Create() : {exc.Message}{Environment.NewLine}{(bytes == null ? "(null)" : BitConverter.ToString( bytes ))}" );
				msg = null;
			}

			return msg;
		}

		protected override void WriteBytes( BinaryWriter writer )
		{
			base.BaseGetAsBytes( writer );
			writer.Write( Direction );
			// A null or empty Id writes only the comma, and that reads back as an empty string,
			// not null.
			if( !string.IsNullOrEmpty( Id ) )
				writer.Write( Encoding.ASCII.GetBytes( Id ) );
			writer.Write( ',' );
			writer.Write( Data );
		}

		public override string ToString()
		{
			return string.Format( "AlertServerMsg: Direction={0}, ID={1}, Data={2}bytes", (char) Direction, Id, Data?.Length ?? 0 );
		}
		#endregion
	}
}
