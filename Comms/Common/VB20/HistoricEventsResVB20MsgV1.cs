/*
 * Returns a batch of historic triggered events for a stream as gzip-compressed text, one event per
 * line. HistoricEventInformationV1 turns one event into a pipe-separated line through GetTextData
 * and back through ParseTextData. The response message joins those lines with '\n', compresses
 * them through GZip and writes them after a length-prefixed stream name. On reading, it reverses
 * these steps with UnGZip and keeps only the lines whose event type parsed to something other than
 * Unknown. The text setters strip '|' so that a field value cannot shift the positions of later
 * fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Holds one historic event and converts it to and from the line format
    /// time|type|source|info|infodata|hours:minutes,dls.
    /// </summary>
    public class HistoricEventInformationV1
    {
        private string      _source = "";
        private string      _info = "";
        private string      _infoData = "";
        /// <summary>
        /// Stays zero unless ParseTextData sets it; the class offers no setter for it or for the
        /// daylight-saving offset.
        /// </summary>
        private TimeSpan    _localOffsetToUTC = new TimeSpan(0, 0, 0);
        private int         _dlsOffset;
        /// <summary>
        /// The event time in a line must match this pattern exactly: four-digit year, month, day, a
        /// dash, then 24-hour hour, minute and second.
        /// </summary>
        private const string DATE_TIME_FORMAT = "yyyyMMdd-HHmmss";

        public DateTime EventTime { get; set; }

        public TriggeredEventTypes EventType { get; set; }

        public string Source 
        { 
            get { return _source; }
            // Removing '|' keeps the field from adding extra separators to the line built by
            // GetTextData.
            set { _source = value.Replace("|", ""); }
        }

        public string Info 
        { 
            get { return _info; }
            set { _info = value.Replace("|", ""); }
        }

        public string InfoData 
        { 
            get { return _infoData; }
            set { _infoData = value.Replace("|", ""); }
        }

        public TimeSpan LocalOffsetToUTC
        {
            get { return _localOffsetToUTC; }
        }

        public int DayLightSavingOffset
        {
            get { return _dlsOffset; }
        }

        public string InfoDataDisplay
        {
            // A form-feed character is shown as three spaces for display; the stored value keeps
            // the form feed.
            get { return InfoData.Replace("\f", "   "); }
        }

        public string EventData
        {
            get
            {
                return string.Format("{0}  Source: {1}  Value: {2}  Data: {3}", EventType.ToString(), Source, Info, InfoData);
            }
        }

        public string FullEventString
        {
            get
            {
                return string.Format("{0} {1}", EventTime.ToString("dd-MM-yyyy_HH-mm-ss"), EventData);
            }
        }

        /// <summary>
        /// The offset goes out as Hours:Minutes, so a negative offset of three and a half hours
        /// gives "-3:-30". ParseTimeOffset reads that back as -3 hours and -30 minutes, keeping the
        /// sign. The daylight-saving value follows after a comma, for example "5:30,1".
        /// </summary>
        public string GetTextData()
        {
            return string.Format("{0}|{1}|{2}|{3}|{4}|{5},{6}", EventTime.ToString(DATE_TIME_FORMAT), ((int)EventType).ToString(), Source, Info, InfoData, string.Format("{0}:{1}", LocalOffsetToUTC.Hours, LocalOffsetToUTC.Minutes), DayLightSavingOffset);
        }

        /// <summary>
        /// Resets the time, type, source, info and offsets first, so a line that fails part way
        /// leaves those defaults. Any exception, such as a time that does not match
        /// DATE_TIME_FORMAT, is swallowed. The event then keeps type Unknown and the response
        /// constructor drops it.
        /// </summary>
        public void ParseTextData(string text)
        {
            EventTime = DateTime.MinValue;
            EventType = TriggeredEventTypes.Unknown;
            Source = "";
            Info = "";
            _localOffsetToUTC = new TimeSpan(0, 0, 0);
            _dlsOffset = 0;
            try
            {
                if (text == null || text.Length == 0)
                {
                    return;
                }

                // Removes stray line-break characters, such as the '\r' of a CRLF-terminated line,
                // so they do not end up in the last field.
                text = text.Replace("\n", "");
                text = text.Replace("\r", "");

                string[] entries = text.Split(new char[] { '|' });

                if (entries.Length > 0)
                {
                    var provider = System.Globalization.CultureInfo.InvariantCulture;
                    EventTime = DateTime.ParseExact(entries[0], DATE_TIME_FORMAT, provider);
                }


                if (entries.Length > 1)
                {
                    int eventType = 0;
                    if (int.TryParse(entries[1], out eventType))
                    {
                        EventType = (TriggeredEventTypes)eventType;
                    }
                }

                if (entries.Length > 2)
                {
                    Source = entries[2];
                }

                if (entries.Length > 3)
                {
                    Info = entries[3];
                }

                if (entries.Length > 4)
                {
                    InfoData = entries[4];
                }

                // A line with a sixth field carries its own offset and daylight-saving value
                // separated by a comma.
                if (entries.Length > 5)
                {
                    string[] extraEntries   = entries[5].Split(new char[] { ',' });
                    if (extraEntries.Length > 0)
                    {
                        _localOffsetToUTC = ParseTimeOffset(extraEntries[0]);
                    }

                    if (extraEntries.Length > 1)
                    {
                        int.TryParse(extraEntries[1], out _dlsOffset);
                    }
                }
                else
                {
                    // Older lines without offset data fall back to this machine's time zone.
                    // ParseExact gives Kind Unspecified, which ToUniversalTime treats as local
                    // time.
                    _localOffsetToUTC   = EventTime - EventTime.ToUniversalTime();
                }

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// "5" gives five hours and "5:30" gives five hours thirty minutes. Unparsable parts count
        /// as zero. Minutes keep their own sign, so "-3:-30" is needed for a negative half hour.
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

            return new TimeSpan(hours, minutes, 0);
        }
    }

    /// <summary>
    /// Representation of a CMD_RESPONSE_HISTORIC_EVENTS
    ///  Type: 42
    ///  Subtype: 1
    /// Raw Binary Message Representation
    ///  The Text Data for the Historic Events is GZip compressed:
    /// 
    /// |  Size of StreamName    |  StreamName    |  Size of Data   |  Data...     |
    /// |  int32                 |  - 'n' -       |   int32         |  - 'n' -     |
    /// 
    /// On Decode the data is first decompressed, converted to a string
    ///  and then split by the '\n'
    ///   On Encode the data is converted first to ascii format and then compressed.
    /// {Time}|{Type}|{Source}|{Info}|{InfoData}|{Offset},{DayLightSavingOffset}
    /// </summary>
    public class HistoricEventsResVB20MsgV1: VB20Msg, IEncoderToServerMsg, IServerToClientMsg, IServerToEncoderMsg, IClientToServerMsg, ISupportStreamName
    {
        /// <summary>
        /// Expects the header to be consumed. An empty data section leaves HistoricEventInfo an
        /// empty list.
        /// </summary>
        public HistoricEventsResVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            int size = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = (size > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(size)) : string.Empty);
            HistoricEventInfo = new List<HistoricEventInformationV1>();

            size = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            if (size > 0)
            {
                byte[] data = UnGZip(reader.ReadBytes(size));

                // Each line goes through ParseTextData; blank lines return early with type Unknown
                // and are skipped, as are lines that fail to parse.
                string ascii = System.Text.Encoding.Default.GetString(data);
                string[] lines = ascii.Split('\n');
                
                for (int i = 0; i < lines.Length; i++)
                {
                    HistoricEventInformationV1 newEvent = new HistoricEventInformationV1();
                    newEvent.ParseTextData(lines[i]);
                    if (newEvent.EventType != TriggeredEventTypes.Unknown)
                    {
                        HistoricEventInfo.Add(newEvent);
                    }
                }
            }
        }


        /// <summary>
        /// A null list becomes an empty one, so WriteBytes can always iterate it and produce a
        /// compressed empty string.
        /// </summary>
        public HistoricEventsResVB20MsgV1(string streamName, List<HistoricEventInformationV1> historicInfo, UInt16 messageId)
            : base(VB20Type.HistoricEvents, 1, messageId)
        {
            StreamName          = streamName;
            HistoricEventInfo   = historicInfo;
            if (HistoricEventInfo == null)
            {
                HistoricEventInfo = new List<HistoricEventInformationV1>();
            }
                  
        }



        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);

            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }

            // Lines are joined with '\n' and have no trailing newline, matching the Split('\n') on
            // the reading side.
            StringBuilder buildStr = new StringBuilder();
            for (int i = 0; i < HistoricEventInfo.Count; i++)
            {
               if (i > 0)
               {
                   buildStr.Append("\n");
               }
                
               buildStr.Append(HistoricEventInfo[i].GetTextData());
            }

            // The length written is that of the compressed bytes, which is the count the reader
            // passes to ReadBytes before UnGZip.
            byte[] gz_data = GZip(Encoding.ASCII.GetBytes(buildStr.ToString()));
            
            writer.Write(IPAddress.HostToNetworkOrder(gz_data.Length));
            
            writer.Write(gz_data);
        }

        public string StreamName { get; set; }
        
        public List <HistoricEventInformationV1> HistoricEventInfo { get; set; }
    }
}
