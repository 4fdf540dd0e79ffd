/*
 * Base for VB20 messages: after the base header it reads and writes a type byte, a version byte
 * and a 16-bit ID in network byte order. ClientCreate and EncoderCreate both call Create. Create
 * picks a concrete subclass from the type at bytes[1], the version at bytes[2] and the side it was
 * called for, then passes that subclass's reader constructor a reader positioned at offset 0.
 * Unmatched combinations return null without a trace, while parse exceptions are traced with the
 * bytes as hex and also return null. Static MD5 and gzip helpers let subclasses build or unpack
 * payloads.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;


namespace Melledor.StreamingServer.Comms.Common.VB20
{
	public abstract class VB20Msg : CommsMsg
	{
		#region Properties...

		/// <summary>
		/// Only the constructors set these, so a message's type and version cannot change after
		/// creation, while ID stays settable.
		/// </summary>
		public VB20Type VB20Type { get; private set; }
		public byte Version { get; private set; }
		public UInt16 ID { get; set; }

		#endregion

		#region Constructors...

		/// <summary>
		/// The field order must match WriteBaseBytes: base fields, then type, then version, then
		/// the ID.
		/// </summary>
		protected VB20Msg( BinaryReader reader )
			: base( reader )
		{
			// The type is not range-checked, so a byte that matches no VB20Type member is still
			// stored as that number.
			VB20Type = (VB20Type) reader.ReadByte();
			Version = reader.ReadByte();
			// ReadInt16 reads little-endian and NetworkToHostOrder swaps it, so on a little-endian
			// host the wire bytes 0x12,0x34 give ID 0x1234. The cast through short keeps IDs above
			// 32767: for example 0xFF,0xFF reads as -1 and becomes 65535.
			ID = (UInt16) IPAddress.NetworkToHostOrder( reader.ReadInt16() );
		}

		/// <summary>
		/// Used when building a message to send; this constructor always sets the base type byte to
		/// VB20_MSG.
		/// </summary>
		protected VB20Msg( VB20Type type, byte version, UInt16 id )
			: base( (byte) CommsMsgType.VB20_MSG )
		{
			VB20Type = type;
			Version = version;
			ID = id;
		}
		#endregion

		#region Methods...

		/// <summary>
		/// Hashes the ASCII bytes of input, so any non-ASCII character is hashed as '?'.
		/// </summary>
		protected static string CalculateMD5Hash( string input )
		{
			return CalculateMD5Hash( Encoding.ASCII.GetBytes( input ) );
		}

		protected static string CalculateMD5Hash( byte[] inputBytes )
		{
			byte[] hash = MD5.Create().ComputeHash( inputBytes );

			StringBuilder sb = new StringBuilder();

			// Each of the 16 hash bytes becomes two lowercase hex digits, so 0x0A gives "0a" and
			// the result is always 32 characters.
			for ( int i = 0; i < hash.Length; i++ )
				sb.Append( hash[ i ].ToString( "x2" ) );

			return sb.ToString();
		}

		/// <summary>
		/// All four GZip overloads lead into the stream-to-stream one. The byte-array overloads
		/// wrap the input in a MemoryStream, and the array-returning ones collect the output into
		/// one.
		/// </summary>
		protected static byte[] GZip( byte[] inputBytes )
		{
			// The temporary input stream is disposed after compression, and the returned array
			// does not depend on it.
			using(MemoryStream inStream = new MemoryStream(inputBytes))
				return GZip( inStream );
		}

		protected static byte[] GZip( Stream inStream )
		{
			using(MemoryStream outStream = new MemoryStream())
			{
				// The inner call closes outStream when its GZipStream is disposed, which writes
				// the gzip trailer first. ToArray still works on a closed MemoryStream, so the
				// full compressed bytes are returned.
				GZip( inStream, outStream );
				outStream.Flush();
				return outStream.ToArray();
			}
		}

		protected static void GZip( byte[] inputBytes, Stream outStream )
		{
			using(MemoryStream inStream = new MemoryStream(inputBytes))
				GZip( inStream, outStream );
		}

		protected static void GZip( Stream inStream, Stream outStream )
		{
			// GZipStream is created without leaveOpen, so disposing it also closes the caller's
			// outStream. Callers must not write to outStream after this returns.
			using(GZipStream zipStream = new GZipStream(outStream, CompressionMode.Compress))
				CopyStream(inStream, zipStream);
		}
		
		
		/// <summary>
		/// The UnGZip overloads mirror the GZip ones, sending every form into the stream-to-stream
		/// version.
		/// </summary>
		protected static byte[] UnGZip( byte[] inputBytes )
		{
			using(MemoryStream inStream = new MemoryStream(inputBytes))
				 return UnGZip( inStream );
		}

		protected static byte[] UnGZip( Stream inStream )
		{
			using(MemoryStream outStream = new MemoryStream())
			{
				// The inner call closes inStream, not outStream, so outStream is still open here
				// and ToArray returns all the decompressed bytes.
				UnGZip( inStream, outStream );
				outStream.Flush();
				return outStream.ToArray();
			}
		}

		protected static void UnGZip( byte[] inputBytes, Stream outStream )
		{
			using(MemoryStream inStream = new MemoryStream(inputBytes))
				UnGZip( inStream, outStream );
		}

		protected static void UnGZip( Stream inStream, Stream outStream )
		{
			// Disposing the decompressing GZipStream also closes the caller's inStream.
			using(GZipStream zipStream = new GZipStream(inStream, CompressionMode.Decompress))
				CopyStream(zipStream, outStream);
		}

		protected static void CopyStream(Stream input, Stream output)
		{
			// Copies in 32 KB chunks until Read returns 0. For a MemoryStream source of 70,000
			// bytes the chunks are 32,768, 32,768 and 4,464, and then an empty read ends the loop.
			byte[] buffer = new byte[32768];
			
			while(true)
			{
				int read = input.Read(buffer, 0, buffer.Length);
			       
				// A short read does not end the copy; only 0 or less stops it, so partial reads
				// from a GZipStream are still copied in full.
				if (read <= 0)
					return;

				output.Write(buffer, 0, read);
			}
		}

		/// <summary>
		/// Parses with isClient set, which selects the status and response (Res) classes and
		/// returns null for command and request types.
		/// </summary>
		public static VB20Msg ClientCreate( byte[] bytes )
		{
			return Create(true, bytes);
		}

		/// <summary>
		/// Parses with isClient cleared, which selects the Set, Start, Stop and request (Req)
		/// classes and returns null for status-only types.
		/// </summary>
		public static VB20Msg EncoderCreate( byte[] bytes )
		{
			return Create(false, bytes);
		}

		/// <summary>
		/// Selection uses bytes[1] as the type and bytes[2] as the version, which assumes the base
		/// header is the single byte at bytes[0]. The reader is still at offset 0, so the chosen
		/// constructor parses from the start.
		/// </summary>
		private static VB20Msg Create( bool isClient, byte[] bytes )
		{
			// Stays null unless a case below matches, and that null is what Create returns when
			// nothing matches.
			VB20Msg msg = null;

			try
			{
				// A null array skips parsing and returns null without a trace. An empty or
				// one-byte array throws on bytes[1], and that error is traced.
				if( bytes != null )
				{
					using( MemoryStream stream = new MemoryStream( bytes ) )
					{
						using( BinaryReader reader = new BinaryReader( stream ) )
						{
							VB20Type type = (VB20Type) bytes[ 1 ]; // The Type but;
							// A type with no case here, an unlisted version, or a call from the
							// wrong side all leave msg null, so Create returns null with no trace.
							switch( type )
							{
                                // Status classes V1 to V4 are built only for the client side. For
                                // example, a buffer whose bytes[1] is AlarmInputStatus and
                                // bytes[2] is 3 gives AlarmInputStatusVB20MsgV3 from ClientCreate
                                // and null from EncoderCreate. A version byte of 5 gives null from
                                // both.
                                case VB20Type.AlarmInputStatus:
									// Each inner switch keys on the version byte, and the isClient
									// test inside a case means a matching version can still
									// produce null.
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new AlarmInputStatusVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new AlarmInputStatusVB20MsgV2( reader );
											break;
                                        case 3:
                                            if (isClient)
                                                msg = new AlarmInputStatusVB20MsgV3(reader);
                                            break;
                                        case 4:
                                            if (isClient)
                                                msg = new AlarmInputStatusVB20MsgV4(reader);
                                            break;
                                    }
                                    break;
								// Follows the same client-only pattern as input status for
								// versions 1 to 4, so an EncoderCreate call with this type returns
								// null.
								case VB20Type.AlarmOutputStatus:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new AlarmOutputStatusVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new AlarmOutputStatusVB20MsgV2( reader );
											break;
                                        case 3:
                                            if (isClient)
                                                msg = new AlarmOutputStatusVB20MsgV3(reader);
                                            break;

                                        case 4:
                                            if (isClient)
                                                msg = new AlarmOutputStatusVB20MsgV4(reader);
                                            break;


										
									}
                                    break;
								// Commands like this one work the other way: SetAlarmOutput V1 to
								// V4 are built only when isClient is false, so ClientCreate
								// returns null for them.
								case VB20Type.SetAlarmOutput:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new SetAlarmOutputVB20MsgV1( reader );
											break;
										case 2 :
											if( !isClient )
												msg = new SetAlarmOutputVB20MsgV2( reader );
											break;
                                        case 3:
                                            if (!isClient)
                                                msg = new SetAlarmOutputVB20MsgV3(reader);
                                            break;

                                        case 4:
                                            if (!isClient)
                                                msg = new SetAlarmOutputVB20MsgV4(reader);
                                            break;
										
									}
                                    break;
								// Only versions 1 and 2 exist for audio recording; a version 3
								// buffer returns null rather than falling back to an older class.
								case VB20Type.SetAudioRecording:
									switch( bytes[ 2 ] )
									{
										case 1 :
                                            if (!isClient)
                                                msg = new SetAudioRecordingVB20MsgV1(reader);
                                            break;
                                        case 2:
                                            if (!isClient)
                                                msg = new SetAudioRecordingVB20MsgV2(reader);
                                            break;
                                    }
                                    break;
                                // Uses the same versions as SetAudioRecording but is built only
                                // when isClient is true.
                                case VB20Type.AudioRecordingStatus:
									switch( bytes[ 2 ] )
									{
										case 1 :
                                            if (isClient)
                                                msg = new AudioRecordingStatusVB20MsgV1(reader);
                                            break;
                                        case 2:
                                            if (isClient)
                                                msg = new AudioRecordingStatusVB20MsgV2(reader);
                                            break;
                                    }
                                    break;
								case VB20Type.SetJpgRecording:
									switch( bytes[ 2 ] )
									{
										case 1 :
                                            if (!isClient)
                                                msg = new SetJpgRecordingVB20MsgV1(reader);
                                            break;
                                        case 2:
                                            if (!isClient)
                                                msg = new SetJpgRecordingVB20MsgV2(reader);
                                            break;
                                    }
                                    break; 
								// JpgRecordingStatus is built only when isClient is true, for
								// versions 1 and 2, the opposite side from SetJpgRecording above.
								case VB20Type.JpgRecordingStatus:
									switch( bytes[ 2 ] )
									{
										case 1 :
                                            if (isClient)
                                                msg = new JpgRecordingStatusVB20MsgV1(reader);
                                            break;
                                        case 2:
                                            if (isClient)
                                                msg = new JpgRecordingStatusVB20MsgV2(reader);
                                            break;
                                    }
                                    break;
								// EjectCard is parsed only from EncoderCreate and CardStatus only
								// from ClientCreate, each for versions 1 and 2.
								case VB20Type.EjectCard:
									switch( bytes[ 2 ] )
									{
										case 1 :
                                            if (!isClient)
                                                msg = new EjectCardVB20MsgV1(reader);
                                            break;
                                        case 2:
                                            if (!isClient)
                                                msg = new EjectCardVB20MsgV2(reader);
                                            break;
                                    }
                                    break;
								case VB20Type.CardStatus:
									switch( bytes[ 2 ] )
									{
										case 1 :
                                            if (isClient)
                                                msg = new CardStatusVB20MsgV1(reader);
                                            break;
                                        case 2:
                                            if (isClient)
                                                msg = new CardStatusVB20MsgV2(reader);
                                            break;
                                    }
                                    break;
								// Request/response pairs share one type byte. The same bytes give
								// a Res class from ClientCreate and a Req class from
								// EncoderCreate, so the side alone decides the layout that gets
								// parsed.
								case VB20Type.DataFileListing:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new DataFileListingResVB20MsgV1( reader );
											else
												msg = new DataFileListingReqVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new DataFileListingResVB20MsgV2( reader );
											else
												msg = new DataFileListingReqVB20MsgV2( reader );
											break;

                                        // Versions 3 and 4 have only a response class, so
                                        // EncoderCreate returns null for them, while versions 1
                                        // and 2 still give a request.
                                        case 3:
                                            if (isClient)
                                                msg = new DataFileListingResVB20MsgV3(reader);
                                            break;
                                        case 4:
                                            if (isClient)
                                                msg = new DataFileListingResVB20MsgV4(reader);
                                            break;
                                    }
                                    break;
								// Uses the same split as DataFileListing: V1 and V2 on both sides,
								// V3 and V4 only as responses.
								case VB20Type.DataFile:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new DataFileResVB20MsgV1( reader );
											else
												msg = new DataFileReqVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new DataFileResVB20MsgV2( reader );
											else
												msg = new DataFileReqVB20MsgV2( reader );
											break;
                                        case 3:
                                            if (isClient)
                                                msg = new DataFileResVB20MsgV3(reader);
                                            break;
                                        case 4:
                                            if (isClient)
                                                msg = new DataFileResVB20MsgV4(reader);
                                            break;
                                    }
                                    break;
                                // GPS status is parsed only for the client side, versions 1 and 2.
                                case VB20Type.GPS:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new GPSStatusVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new GPSStatusVB20MsgV2( reader );
											break;
									}
                                    break;
                                // SetConfigAsDefault and the RestoreDefaultConfig case below are
                                // built only from EncoderCreate, for versions 1 and 2.
                                case VB20Type.SetConfigAsDefault:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new SetConfigAsDefaultVB20MsgV1( reader );
											break;
										case 2:
											if( !isClient )
												msg = new SetConfigAsDefaultVB20MsgV2(reader );
											break;
									}
                                    break;
							    case VB20Type.RemoteReset:
									switch( bytes[ 2 ] )
									{
										// Both branches build the same class, so RemoteReset
										// parses identically from either entry point.
										case 1 :
											if( isClient )
												msg = new RemoteResetVB20MsgV1( reader );
											else
												msg = new RemoteResetVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new RemoteResetVB20MsgV2( reader );
											else
												msg = new RemoteResetVB20MsgV2( reader );
											break;
									}
                                    break;
							    case VB20Type.RestoreDefaultConfig:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new RestoreDefaultConfigVB20MsgV1( reader );
											break;
										case 2:
											if( !isClient )
												msg = new RestoreDefaultConfigVB20MsgV2(reader );
											break;
									}
                                    break;
							    // The config file get and set types give a Res or Req class for
							    // versions 1 and 2, depending on the side that calls.
							    case VB20Type.GetConfigFile:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new GetConfigFileResVB20MsgV1( reader );
											else
												msg = new GetConfigFileReqVB20MsgV1( reader );
											break;
										case 2:
											if( isClient )
												msg = new GetConfigFileResVB20MsgV2( reader );
											else
												msg = new GetConfigFileReqVB20MsgV2( reader );
											break;
									}
                                    break;
                                case VB20Type.SetConfigFile:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new SetConfigFileResVB20MsgV1( reader );
											else
												msg = new SetConfigFileReqVB20MsgV1( reader );
											break;
										case 2:
											if( isClient )
												msg = new SetConfigFileResVB20MsgV2( reader );
											else
												msg = new SetConfigFileReqVB20MsgV2( reader );
											break;
									}
                                    break;
								// SetDateTime and SetHostAndWtcInfomation have only version 1; any
								// other version byte gives null.
								case VB20Type.SetDateTime:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new SetDateTimeVB20MsgV1( reader );
											break;
									}
                                    break;
								case VB20Type.SetHostAndWtcInfomation:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new SetHostAndWtcInfomationVB20MsgV1( reader );
											break;
									}
                                    break;  
								// The type is GetDateTime, but the classes are DateTimeRes and
								// DateTimeReq, chosen by side as with the other pairs.
								case VB20Type.GetDateTime:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new DateTimeResVB20MsgV1( reader );
											else
												msg = new DateTimeReqVB20MsgV1( reader );
											break;
										case 2:
											if( isClient )
												msg = new DateTimeResVB20MsgV2( reader );
											else
												msg = new DateTimeReqVB20MsgV2( reader );
											break;
									}
                                    break;
								case VB20Type.DataFileCount:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new DataFileCountResVB20MsgV1( reader );
											else
												msg = new DataFileCountReqVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new DataFileCountResVB20MsgV2( reader );
											else
												msg = new DataFileCountReqVB20MsgV2( reader );
											break;
									}
                                    break;
								// As with the data file listings, versions 3 and 4 exist only as
								// responses.
								case VB20Type.AudioOutFileListing:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new AudioOutFileListingResVB20MsgV1( reader );
											else
												msg = new AudioOutFileListingReqVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new AudioOutFileListingResVB20MsgV2( reader );
											else
												msg = new AudioOutFileListingReqVB20MsgV2( reader );
											break;
                                        case 3:
                                            if (isClient)
                                                msg = new AudioOutFileListingResVB20MsgV3( reader );
                                            break;
                                        case 4:
                                            if (isClient)
                                                msg = new AudioOutFileListingResVB20MsgV4( reader );
                                            break;
                                    }
                                    break;
								// StartAudioOutPlayback and StopAudioOutPlayback are built only
								// when isClient is false, and AudioOutputStatus only when it is
								// true.
								case VB20Type.StartAudioOutPlayback:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new StartAudioOutPlaybackVB20MsgV1( reader );
											break;
                                        case 2:
                                            if (!isClient)
                                                msg = new StartAudioOutPlaybackVB20MsgV2(reader);
                                            break;

                                    }
                                    break;
							    case VB20Type.AudioOutputStatus:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new AudioOutputStatusVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new AudioOutputStatusVB20MsgV2( reader );
											break;
									}
                                    break;
								case VB20Type.StopAudioOutPlayback:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new StopAudioOutPlaybackVB20MsgV1( reader );
											break;
                                        case 2:
                                            if (!isClient)
                                                msg = new StopAudioOutPlaybackVB20MsgV2(reader);
                                            break;
                                    }
                                    break;
								// Delete has only a request class, so a ClientCreate call for it
								// returns null.
								case VB20Type.DataFileDelete:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new DataFileDeleteReqVB20MsgV1( reader );
											break;
										case 2 :
											if( !isClient )
												msg = new DataFileDeleteReqVB20MsgV2( reader );
											break;
									}
                                    break;
								case VB20Type.DataFileFullListing:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new DataFileFullListingResVB20MsgV1( reader );
											else
												msg = new DataFileFullListingReqVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new DataFileFullListingResVB20MsgV2( reader );
											else
												msg = new DataFileFullListingReqVB20MsgV2( reader );
											break;
                                        case 3:
                                            if (isClient)
                                                msg = new DataFileFullListingResVB20MsgV3(reader);
                                            break;
                                        case 4:
                                            if (isClient)
                                                msg = new DataFileFullListingResVB20MsgV4(reader);
                                            break;
                                    }
                                    break;
								// SetPlayback and the SetVMDPlayback case below build only request
								// classes, for versions 1 and 2, and only from EncoderCreate.
								case VB20Type.SetPlayback:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new SetPlaybackReqVB20MsgV1( reader );
											break;
										case 2:
											if( !isClient )
												msg = new SetPlaybackReqVB20MsgV2( reader );
											break;
									}
                                    break;
								// SetVideoRecording accepts versions 1 to 3, while
								// VideoRecordingStatus stops at 2.
								case VB20Type.SetVideoRecording:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new SetVideoRecordingVB20MsgV1( reader );
											break;
										case 2:
											if( !isClient )
												msg = new SetVideoRecordingVB20MsgV2( reader );
											break;
                                        case 3:
                                            if (!isClient)
                                                msg = new SetVideoRecordingVB20MsgV3(reader);
                                            break;
                                    }
                                    break;
								case VB20Type.VideoRecordingStatus:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new VideoRecordingStatusVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new VideoRecordingStatusVB20MsgV2( reader );
											break;
									}
                                    break;
								// AlarmEventStatus ignores isClient, so either entry point builds
								// the same class for versions 1 and 2.
								case VB20Type.AlarmEventStatus:
									switch( bytes[ 2 ] )
									{
										case 1 :
											msg = new AlarmEventStatusVB20MsgV1( reader );
											break;
										case 2 :
											msg = new AlarmEventStatusVB20MsgV2( reader );
											break;
									}
                                    break;
								// Unlike AlarmEventStatus just above, AlarmEvent does check the
								// side and parses only from ClientCreate.
								case VB20Type.AlarmEvent:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new AlarmEventVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new AlarmEventVB20MsgV2( reader );
											break;
									}
                                    break;
								// Response classes go up to version 4, but request classes stop at
								// 2.
								case VB20Type.AlarmEventLog:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new AlarmEventLogResVB20MsgV1( reader );
											else
												msg = new AlarmEventLogReqVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new AlarmEventLogResVB20MsgV2( reader );
											else
												msg = new AlarmEventLogReqVB20MsgV2( reader );
											break;
                                        case 3:
                                            if (isClient)
                                                msg = new AlarmEventLogResVB20MsgV3(reader);
                                            break;
                                        case 4:
                                            if (isClient)
                                                msg = new AlarmEventLogResVB20MsgV4(reader);
                                            break;

                                    }
                                    break;
								case VB20Type.SetVMDPlayback:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( !isClient )
												msg = new SetVMDPlaybackReqVB20MsgV1( reader );
											break;
										case 2 :
											if( !isClient )
												msg = new SetVMDPlaybackReqVB20MsgV2( reader );
											break;
									}
                                    break;
								case VB20Type.NetworkStatus:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new NetworkStatusVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new NetworkStatusVB20MsgV2( reader );
											break;
									}
                                    break;
								// FreezeBuffer and RawImage are request/response pairs chosen by
								// side, for versions 1 and 2.
								case VB20Type.FreezeBuffer:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new FreezeBufferResVB20MsgV1( reader );
											else
												msg = new FreezeBufferReqVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new FreezeBufferResVB20MsgV2( reader );
											else
												msg = new FreezeBufferReqVB20MsgV2( reader );
											break;
									}
                                    break;
								case VB20Type.RawImage:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new RawImageResVB20MsgV1( reader );
											else
												msg = new RawImageReqVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new RawImageResVB20MsgV2( reader );
											else
												msg = new RawImageReqVB20MsgV2( reader );
											break;
									}
                                    break;
								// SoftwareVersion, IPAddress, ChannelStatus and PlaybackFile are
								// all client-side only, for versions 1 and 2.
								case VB20Type.SoftwareVersion:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new SoftwareVersionVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new SoftwareVersionVB20MsgV2( reader );
											break;
									}
                                    break;
								case VB20Type.IPAddress:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new IPAddressVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new IPAddressVB20MsgV2( reader );
											break;
									}
                                    break;
								case VB20Type.ChannelStatus:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new ChannelStatusVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new ChannelStatusVB20MsgV2( reader );
											break;
									}
                                    break;
								case VB20Type.PlaybackFile:
									switch( bytes[ 2 ] )
									{
										case 1 :
											if( isClient )
												msg = new PlaybackFileVB20MsgV1( reader );
											break;
										case 2 :
											if( isClient )
												msg = new PlaybackFileVB20MsgV2( reader );
											break;
									}
                                    break;
								// From here on the cases ignore isClient: each builds one class
								// from either entry point, mostly for version 1 only.
								case VB20Type.DeleteTriggedEvents:
									switch( bytes[ 2 ] )
									{
										case 1 :
											msg = new DeleteTriggeredEventsVB20MsgV1( reader );
											break;
									}
                                    break;
								// GetHistoricEvents and HistoricEvents use separate type bytes, so
								// the Req and Res classes are picked here by type, not by side.
								case VB20Type.GetHistoricEvents:
									switch( bytes[ 2 ] )
									{
										case 1 :
											msg = new HistoricEventsReqVB20MsgV1( reader );
											break;
									}
                                    break;
								case VB20Type.HistoricEvents:
									switch( bytes[ 2 ] )
									{
										case 1 :
											msg = new HistoricEventsResVB20MsgV1( reader );
											break;
									}
                                    break;
								// AddBookmark, TriggeredEvent and AdvancedPlayback accept only
								// version 1, whichever entry point is used.
								case VB20Type.AddBookmark:
									switch( bytes[ 2 ] )
									{
										case 1 :
											msg = new AddBookmarkVB20MsgV1( reader );
											break;
									}
                                    break;
								case VB20Type.TriggeredEvent:
									switch( bytes[ 2 ] )
									{
										case 1 :
											msg = new TriggeredEventVB20MsgV1( reader );
											break;
									}
                                    break;
							    case VB20Type.AdvancedPlayback:
									switch( bytes[ 2 ] )
									{
										case 1 :
											msg = new AdvancedPlaybackVB20MsgV1( reader );
											break;
									}
                                    break;
								// CancelDownload accepts versions 1 and 2 from either entry point.
								case VB20Type.CancelDownload:
									switch( bytes[ 2 ] )
									{
                                        case 1 :
                                            msg = new CancelDownloadVB20MsgV1( reader );
                                            break;
                                        case 2:
                                            msg = new CancelDownloadVB20MsgV2( reader );
                                            break;
									}
                                    break;
								// In this last case, the single version-1 class is built for
								// either side. Any type byte with no case skips the whole switch
								// and leaves msg null.
								case VB20Type.MobileApplicationConfigMsg:
									switch( bytes[ 2 ] )
									{
										case 1 :
											msg = new MobileApplicationConfigMsgV1( reader );
											break;
									}
                                    break;
							}
						}
					}
				}
			}
			catch( Exception exc )
			{
				// If msg is not null then we know we simply didn't have the msg handler set to process this msg and we can ignore it 
				// but errors here will prevent us from parsing the entire msg especially any payload data it may contain  (messages are length prefixed).
				// we need to know about these errors atm to fix them.
				if( msg == null )
					Trace.TraceError( $"VB20Msg.Create() : {exc.Message}{Environment.NewLine}{(bytes == null ? "(null)" : BitConverter.ToString( bytes ))}" );
				// Any exception returns null, even if a message had been assigned before the
				// exception was thrown.
				msg = null;
			}

			return msg;
		}

		/// <summary>
		/// Returns only the VB20 header: base fields, then type, version and ID. That is five bytes
		/// if the base writes one, and no subclass payload is included.
		/// </summary>
		protected override byte[] BaseGetAsBytes()
		{
			using( MemoryStream stream = new MemoryStream() )
			{
				using( BinaryWriter writer = new BinaryWriter( stream ) )
				{
					WriteBaseBytes( writer );
					// The array holds only the header, since this stream and writer are local to
					// the method.
					return stream.ToArray();
				}
			}
		}

		/// <summary>
		/// Both BaseGetAsBytes overrides go through WriteBaseBytes, so the header layout is defined
		/// in one place.
		/// </summary>
		protected override void BaseGetAsBytes( BinaryWriter writer )
		{
			WriteBaseBytes( writer );
		}

		private void WriteBaseBytes( BinaryWriter writer )
		{
			// Calls the CommsMsg version explicitly, because calling the virtual BaseGetAsBytes
			// here would land back in this class's override and recurse.
			base.BaseGetAsBytes( writer );
			// Written in the order Create indexes: the type at bytes[1] and the version at
			// bytes[2], when the base header is one byte.
			writer.Write( (byte) VB20Type );
			writer.Write( Version );
			// HostToNetworkOrder swaps the value so BinaryWriter's little-endian write puts the
			// high byte first. On a little-endian host, ID 0x1234 goes out as 0x12,0x34, and the
			// short and ushort casts carry IDs above 32767 through unchanged in the default
			// unchecked context.
			writer.Write( (ushort) IPAddress.HostToNetworkOrder( (short) ID ) );
		}
		#endregion
	}
}
