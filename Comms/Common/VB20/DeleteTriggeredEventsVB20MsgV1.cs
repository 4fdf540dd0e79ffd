/*
 * Requests deletion of stored triggered events older than a cut-off time, optionally limited to a
 * set of event types and to one stream. After the shared VB20 header, the reading constructor and
 * WriteBytes handle the same body: a big-endian year, then month, day, hour, minute and second as
 * single bytes. A length-prefixed comma-separated list of numeric event type ids follows, and then
 * a length-prefixed stream name. ParseFilterString and GenerateEventFilterString convert between
 * that text list and EventTypesFilter, so both ends must use the same separator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    /// <summary>
    /// Representation of a CMD_DELETE_EVENTS
    ///  Type: 44
    ///  Subtype: 1
    /// Used to request the deletion of all stored events in an event list
    ///  that are older than the supplied date.
    /// Raw Binary Message Representation
    ///   | -------- | -------- | -------- | -------- |--------  |---------  |---------  | --------- -- | ---------- --- | -------- | 
    ///  |    Year            |  Month  |  Day    |  Hour      | Minute    | Seconds  | Size of Filter      |  Filter...  | Size of StreamName      | StreamName      |
    ///  |    short | int16  |  byte   |  byte   |  byte      |  byte     |  byte    |  int32                 |  - 'n' -    |  int32 =  'n'                   |  - 'n' -        |
    /// Note that the Filter is a list of enabled events ids seperated by a comma. The specific type numbers are defined 
    /// in the DataTypesDefinitions file in the comms module.
    /// 
    public class DeleteTriggeredEventsVB20MsgV1: VB20Msg, IEncoderToServerMsg, IServerToClientMsg, IServerToEncoderMsg, IClientToServerMsg, ISupportStreamName
    {
        /// <summary>
        /// Expects the base constructor to have consumed the header. The date parts go to DateTime
        /// unchecked, so an out-of-range field such as month 0 makes the DateTime constructor throw
        /// ArgumentOutOfRangeException and no message is built.
        /// </summary>
        public DeleteTriggeredEventsVB20MsgV1(BinaryReader reader)
            : base(reader)
        {
            short      year   = IPAddress.NetworkToHostOrder(reader.ReadInt16());
            byte       month  = reader.ReadByte();
            byte       day    = reader.ReadByte();
            byte       hour   = reader.ReadByte();
            byte       minute = reader.ReadByte();
            byte       second = reader.ReadByte();
                       
            // Only whole seconds travel on the wire, so the result has no milliseconds and Kind
            // Unspecified.
            EventsOlder = new DateTime(year, month, day, hour, minute, second);

            int size = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            // A zero size yields an empty string, which ParseFilterString turns into an empty list
            // rather than null.
            string filter_string = (size > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(size)) : string.Empty);
            EventTypesFilter = ParseFilterString(filter_string);

            size = IPAddress.NetworkToHostOrder(reader.ReadInt32());
            StreamName = (size > 0 ? Encoding.ASCII.GetString(reader.ReadBytes(size)) : string.Empty);
        }


        /// <summary>
        /// A null filter is replaced by an empty list so that WriteBytes and callers can enumerate
        /// EventTypesFilter without a null check.
        /// </summary>
        public DeleteTriggeredEventsVB20MsgV1(DateTime eventsOlder, List<TriggeredEventTypes> eventFilter, string streamName, UInt16 messageId)
            : base(VB20Type.DeleteTriggedEvents, 1, messageId)
        {
            EventsOlder     = eventsOlder;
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

            // The year is narrowed to a signed 16-bit value sent high byte first, and any
            // milliseconds in EventsOlder are dropped.
            writer.Write(IPAddress.HostToNetworkOrder((short)EventsOlder.Year));
            writer.Write((byte)EventsOlder.Month);
            writer.Write((byte)EventsOlder.Day);
            writer.Write((byte)EventsOlder.Hour);
            writer.Write((byte)EventsOlder.Minute);
            writer.Write((byte)EventsOlder.Second);

            // An empty filter list becomes an empty string and goes out as a zero length with no
            // bytes after it.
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
                writer.Write(IPAddress.HostToNetworkOrder(StreamName.Length));
                writer.Write(Encoding.ASCII.GetBytes(StreamName));
            }
        }

        public DateTime EventsOlder { get; set; }
        
        public List<TriggeredEventTypes> EventTypesFilter { get; set; }
        
        public string StreamName { get; set; }

        /// <summary>
        /// Joins the numeric values of the types with commas and no spaces. For example, values 3,
        /// 7 and 12 give "3,7,12", which WriteBytes sends with length 6.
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
        /// Keeps each comma-separated entry that parses as an integer and drops the rest, so
        /// "3,x,7" yields two types. An empty string splits into one empty entry that fails to
        /// parse, giving an empty list. Numbers with no matching enum member are still cast and
        /// kept.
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
