/*
 * Carries one triggered event: its time, its type, a stream name and a data string. The data
 * string packs source, info, info data, UTC offset and daylight-saving offset separated by '|'.
 * The reading constructor unpacks that string through the Data setter, and WriteBytes packs it
 * through the Data getter. The InfoData setter and ParseTimeOffset both share the offset fields,
 * so the order of assignments matters. EventTime must be set before any data, because InfoData
 * falls back to the local time zone offset of EventTime when no offset is supplied.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Representation of a CMD_TRIGGERED_EVENT
    ///  Type: 40
    ///  Subtype: 1
    /// Raw Binary Message Representation
    /// Event Time
    ///   | -------- | -------- | -------- | -------- |--------  |---------  |---------  |
    ///   |    Year            |  Month  |  Day    |  Hour      | Minute    | Seconds  |  
    ///   |    short | int16   |  byte   |  byte   |  byte      |  byte     |  byte    | 
    ///  The data is then denoted by a byte for
    ///   the event type (looking for an ONVIF Event) - see TriggeredEventTypes
    ///   |  Event Type   | Length of StreamName  |  stream name          |  data_length | data.         | 
    ///   |  byte         |   int32   |            |  - 'n' -              |  int32       |  - 'n' -      |
   ///
    /// </summary>
    public class TriggeredEventVB20MsgV1: VB20Msg, IEncoderToServerMsg, IServerToClientMsg, IServerToEncoderMsg, IClientToServerMsg, ISupportStreamName
    {
        /// <summary>
        /// These backing fields are filled either from the Data setter or from the constructor
        /// arguments through the private setters.
        /// </summary>
        private int _dlsOffset;
        private string _sourceListing = "";
        private string _info = "";
        private string _info_data = "";
        private TimeSpan _localOffsetToUTC = new TimeSpan(0, 0, 0);

        /// <summary>
        /// Expects the base constructor to have consumed the header. An out-of-range date part
        /// makes the DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public TriggeredEventVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            short      year   = IPAddress.NetworkToHostOrder(reader.ReadInt16());
            byte       month  = reader.ReadByte();
            byte       day    = reader.ReadByte();
            byte       hour   = reader.ReadByte();
            byte       minute = reader.ReadByte();
            byte       second = reader.ReadByte();
                       
            EventTime = new DateTime(year, month, day, hour, minute, second);
            
            // The type is read as a signed byte so that a negative enum value, written as its
            // unsigned byte by WriteBytes, is restored; -1 goes out as 255 and comes back as -1.
            EventType = (TriggeredEventTypes)reader.ReadSByte();

            // Read in the stream name
            int size = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = (size > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(size)) : string.Empty);

            size = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // Assigning Data runs its setter, which splits the text into the individual fields;
            // EventTime is already set above, so any offset fallback uses the event's own time.
            Data = (size > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(size)) : string.Empty);
        }


        /// <summary>
        /// EventTime is assigned before InfoData because the InfoData setter may derive the UTC
        /// offset from it. info_data may itself carry "data|offset|dls" to supply both offsets.
        /// </summary>
        public TriggeredEventVB20MsgV1(DateTime eventTime, TriggeredEventTypes eventType, string sourceListing, string info, string info_data, string streamName, UInt16 messageId)
            : base(VB20Type.TriggeredEvent, 1, messageId)
        {
            EventTime           = eventTime;
            EventType           = eventType;
            SourceListing       = sourceListing;
            Info                = info;
            InfoData            = info_data;
            StreamName          = streamName;
        }



        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);

            writer.Write(IPAddress.HostToNetworkOrder((short)EventTime.Year));
            writer.Write((byte)EventTime.Month);
            writer.Write((byte)EventTime.Day);
            writer.Write((byte)EventTime.Hour);
            writer.Write((byte)EventTime.Minute);
            writer.Write((byte)EventTime.Second);

            // Writes the enum's low byte, so values outside -128 to 255 do not round-trip.
            writer.Write((byte)EventType);

            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

            // The getter builds "source|info|infodata|offset|dls" once here, so the length and the
            // bytes come from the same string.
            string data = Data;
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

        public DateTime EventTime { get; set; }
        
        public TriggeredEventTypes EventType { get; set; }

        public string StreamName { get; set; }

        public string SourceListing
        {
            get { return _sourceListing; }
            // Removing '|' keeps the field from splitting into extra parts when Data is rebuilt.
            private set { _sourceListing = value.Replace("|", ""); }
        }

        public string Info
        {
            get { return _info; }
            private set { _info = value.Replace("|", ""); }
        }

        public string InfoData
        {
            get { return _info_data; }
            // Only the first '|' part is kept as the data itself; optional second and third parts
            // set the UTC offset and the daylight-saving offset. When no offset part is present,
            // the offset is taken from this machine's time zone at EventTime. The Data setter may
            // then overwrite it with its own fourth part.
            private set
            {
                string[] vals = value.Split(new char[] { '|' });
                if (vals.Length > 0)
                {
                    _info_data = vals[0];
                }

                bool offsetRead = false;
                if (vals.Length > 1)
                {
                    _localOffsetToUTC = ParseTimeOffset(vals[1]);
                    offsetRead = true;
                }

                if (vals.Length > 2)
                {
                    int.TryParse(vals[2], out _dlsOffset);
                }

                if (!offsetRead)
                {
                    _localOffsetToUTC = EventTime - EventTime.ToUniversalTime();
                }
            }
        }

        public string InfoDataDisplay
        {
            get { return InfoData.Replace("\f", "   "); }
        }

        public TimeSpan LocalOffsetToUTC
        {
            get { return _localOffsetToUTC; }
        }

        public int DayLightSavingOffset
        {
            get { return _dlsOffset; }
        }

        public String Data
        {
            // For example, with source "cam1", info "on", data "x", a +5:30 offset and dls 1, the
            // result is "cam1|on|x|+5:30|1".
            get { return string.Format("{0}|{1}|{2}|{3}", SourceListing, Info, InfoData, GetUTCAndDLSForData()); }

            // Clears the fields first, then fills them positionally, so a string with fewer parts
            // leaves the later fields at their cleared values. Part three is a single piece with
            // no '|', so InfoData's own fallback offset applies until part four replaces it.
            set
            {
                SourceListing = "";
                Info = "";
                _localOffsetToUTC = new TimeSpan(0, 0, 0);
                _dlsOffset = 0;
                string[] strs = value.Split(new char[] { '|' });
                if (strs.Length > 0)
                {
                    SourceListing = strs[0];
                }

                if (strs.Length > 1)
                {
                    Info = strs[1];
                }

                if (strs.Length > 2)
                {
                    InfoData = strs[2];
                }

                if (strs.Length > 3)
                {
                    _localOffsetToUTC = ParseTimeOffset(strs[3]);
                }
                
                if (strs.Length > 4)
                {
                    int.TryParse(strs[4], out _dlsOffset);
                }
            }
        }

        /// <summary>
        /// A zero offset gives "+0". Otherwise the sign comes from the ticks and both parts are
        /// written unsigned, so minus three and a half hours gives "-3:30". The minutes are omitted
        /// when zero, and the daylight-saving value follows after '|', as in "-3:30|0".
        /// </summary>
        private string GetUTCAndDLSForData()
        {
            string offsetInfo = "";
            
            if (_localOffsetToUTC.Ticks == 0)
            {
                offsetInfo = "+0";    
            }
            else
            {
                offsetInfo += _localOffsetToUTC.Ticks > -1 ? "+" : "-";        
                offsetInfo += Math.Abs(_localOffsetToUTC.Hours).ToString();
                if (_localOffsetToUTC.Minutes != 0)
                {
                    offsetInfo += ":" + Math.Abs(_localOffsetToUTC.Minutes).ToString("00");
                }
            }

            offsetInfo += "|" + _dlsOffset.ToString();

            return offsetInfo;
        }

        /// <summary>
        /// Parses "H" or "H:MM". "+5" parses to 5 hours because int.TryParse accepts a leading
        /// plus, and unparsable parts count as zero.
        /// </summary>
        private TimeSpan ParseTimeOffset(string input)
        {
            string[] entries = input.Split(new char[] { ':' });

            if (entries.Length == 0)
            {
                return new TimeSpan(0, 0, 0);
            }

            if (entries.Length == 1)
            {
                int offsetHours = 0;
                int.TryParse(entries[0], out offsetHours);
                return new TimeSpan(offsetHours, 0, 0);
            }

            int hours = 0;
            int.TryParse(entries[0], out hours);
            int minutes = 0;
            int.TryParse(entries[1], out minutes);
            // The written minutes carry no sign, so they take the hour's sign here. "-3:30"
            // becomes -3 hours and -30 minutes, and "-0:30" becomes minus half an hour even though
            // the hour part parses to zero.
            if (entries[0].TrimStart().StartsWith("-"))
            {
                minutes = -Math.Abs(minutes);
            }

            return new TimeSpan(hours, minutes, 0);
        }
    }
}
