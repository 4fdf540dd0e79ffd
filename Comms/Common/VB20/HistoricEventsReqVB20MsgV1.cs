/*
 * Requests the stored triggered events that fall between a start and an end time, optionally
 * limited to a set of event types and to one stream. After the shared VB20 header come two
 * timestamps, each a big-endian year followed by month, day, hour, minute and second as single
 * bytes. A length-prefixed comma-separated list of numeric event type ids and a length-prefixed
 * stream name follow. The reading constructor and WriteBytes handle these fields in the same
 * order. The private filter helpers turn EventTypesFilter into that text and back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Representation of a CMD_REQUEST_HISTORIC_EVENTS
    ///  Type: 41
    ///  Subtype: 1
    /// Raw Binary Message Representation
    /// Start Time
    ///   | -------- | -------- | -------- | --------  |---------  |---------  |
    ///   |    Year            |  Month  |  Day       |  Hour     | Minute    | Seconds  | 
    ///   |    short | int16   |  byte   |  byte      |  byte     |  byte     |  byte    | 
    /// End Time
    ///   | -------- | -------- | -------- | --------  |---------  |---------  |
    ///   |    Year            |  Month  |  Day       |  Hour     | Minute    | Seconds  | 
    ///   |    short | int16   |  byte   |  byte      |  byte     |  byte     |  byte    | 
    ///  The data containing the Filter first as a string.
    /// |  Size of Filter      |  Filter...  | Size of StreamName      | StreamName      |
    /// |  int32 | int32       |  - 'n' -    |  int32 =  'n'           |  - 'n' -        |
    /// Note that the Filter is a list of enabled events ids seperated by a comma. The specific type numbers are defined in the DataTypesDefinitions
    /// file in the comms module.
    /// 
    public class HistoricEventsReqVB20MsgV1: VB20Msg, IEncoderToServerMsg, IServerToClientMsg, IServerToEncoderMsg, IClientToServerMsg, ISupportStreamName
    {
        /// <summary>
        /// Expects the base constructor to have consumed the header. Both timestamps are read back
        /// to back with the same local variables, so start must precede end on the wire. Any
        /// out-of-range date part makes the DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public HistoricEventsReqVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            short      year   = IPAddress.NetworkToHostOrder(reader.ReadInt16());
            byte       month  = reader.ReadByte();
            byte       day    = reader.ReadByte();
            byte       hour   = reader.ReadByte();
            byte       minute = reader.ReadByte();
            byte       second = reader.ReadByte();
                       
            // Built from whole seconds only, with Kind Unspecified; nothing checks that the start
            // is earlier than the end.
            StartOfRequest = new DateTime(year, month, day, hour, minute, second);

                       year   = IPAddress.NetworkToHostOrder(reader.ReadInt16());
                       month  = reader.ReadByte();
                       day    = reader.ReadByte();
                       hour   = reader.ReadByte();
                       minute = reader.ReadByte();
                       second = reader.ReadByte();
                       
            EndOfRequest = new DateTime(year, month, day, hour, minute, second);


            // The filter length is big-endian, and a zero length gives an empty string that parses
            // to an empty list.
            int size = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            string filter_string = (size > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(size)) : string.Empty);
            EventTypesFilter = ParseFilterString(filter_string);

            size = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = (size > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(size)) : string.Empty);
        }


        /// <summary>
        /// A null filter becomes an empty list, so EventTypesFilter is never null after
        /// construction unless a caller later assigns null through the public setter.
        /// </summary>
        public HistoricEventsReqVB20MsgV1(DateTime startOfRequest, DateTime endOfRequest, List<TriggeredEventTypes> eventFilter, string streamName, UInt16 messageId)
            : base(VB20Type.GetHistoricEvents, 1, messageId)
        {
            StartOfRequest  = startOfRequest;
            EndOfRequest    = endOfRequest;
            EventTypesFilter = eventFilter;
            if (EventTypesFilter == null)
            {
                EventTypesFilter = new List<TriggeredEventTypes>();
            }
            StreamName      = streamName;
        }



        protected override void WriteBytes(BinaryWriter writer)
        {
            BaseGetAsBytes(writer);

            // The start time is written first to match the reading order; its year is narrowed to
            // 16 bits and its milliseconds are dropped.
            writer.Write(IPAddress.HostToNetworkOrder((short)StartOfRequest.Year));
            writer.Write((byte)StartOfRequest.Month);
            writer.Write((byte)StartOfRequest.Day);
            writer.Write((byte)StartOfRequest.Hour);
            writer.Write((byte)StartOfRequest.Minute);
            writer.Write((byte)StartOfRequest.Second);

            // The end time follows immediately in the same seven-byte layout.
            writer.Write(IPAddress.HostToNetworkOrder((short)EndOfRequest.Year));
            writer.Write((byte)EndOfRequest.Month);
            writer.Write((byte)EndOfRequest.Day);
            writer.Write((byte)EndOfRequest.Hour);
            writer.Write((byte)EndOfRequest.Minute);
            writer.Write((byte)EndOfRequest.Second);

            // With no filter types the string is empty and only a zero length is written.
            string filterString = GenerateEventFilterString(EventTypesFilter);
            if (string.IsNullOrEmpty(filterString))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                writer.Write(IPAddress.HostToNetworkOrder(filterString.Length));
                writer.Write(Encoding.ASCII.GetBytes(filterString));
            }

            if (string.IsNullOrEmpty(StreamName))
            {
                writer.Write(IPAddress.HostToNetworkOrder(0));
            }
            else
            {
                // ASCII gives one byte per character, so the length written equals the number of
                // name bytes that follow.
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
        }


        public DateTime StartOfRequest { get; set; }
        
        public DateTime EndOfRequest { get; set; }
        
        public List<TriggeredEventTypes> EventTypesFilter { get; set; }
        
        public string StreamName { get; set; }

        /// <summary>
        /// Produces the numeric ids joined by commas. For example, types with values 2 and 40 give
        /// "2,40", four characters long.
        /// </summary>
        private string GenerateEventFilterString(List<TriggeredEventTypes>filters)
        {
            if (filters == null || filters.Count == 0)
            {
                return "";
            }

            string filterStr = "";
            for (int i = 0; i < filters.Count; i++)
            {
                if (i > 0)
                {
                    filterStr += ",";
                }
                 
                filterStr += ((int)filters[i]).ToString();
            }

            return filterStr;
        }

        /// <summary>
        /// Drops any entry that is not an integer, so an empty or malformed filter yields an empty
        /// list and never throws.
        /// </summary>
        private List<TriggeredEventTypes> ParseFilterString(string filterString)
        {
            List<TriggeredEventTypes> filters = new List<TriggeredEventTypes>();
            string[] entries = filterString.Split(new char[] { ',' });

            for (int i = 0; i < entries.Length; i++)
            {
                int parsed = 0;
                if (int.TryParse(entries[i], out parsed))
                {
                    filters.Add((TriggeredEventTypes)parsed);
                }
            }

            return filters;

        }
    }
}
