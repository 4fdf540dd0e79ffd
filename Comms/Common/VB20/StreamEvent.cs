/*
 * Describes one stream-event rule: a user, a triggered event type, text filters on source,
 * information and data, and an optional switch to a given camera and profile number. It is a
 * serializable holder of settings. Its description properties turn the values into display text:
 * the event type becomes its Description attribute text or enum name, and the switch targets
 * become empty text when the matching switch is disabled.
 */
using System;
using System.ComponentModel;

namespace Melledor.StreamingServer.Comms.Common.VB20
{
    [Serializable]
    public class StreamEvent
    {
        /// <summary>
        /// The defaults below give a parameterless instance type ONVIF, empty filters and switch
        /// targets of 1 with both switches off.
        /// </summary>
        private bool _cameraSwitchEnabled;
        private bool _profileSwitchEnabled;
        private string _user                                 = "";
        private TriggeredEventTypes _triggeredEvent          = TriggeredEventTypes.ONVIF;
        private string _sourceFilter                         = "";
        private string _informationFilter                    = "";
        private string _dataFilter                           = "";
        private int _cameraToSwitchTo                        = 1;
        private int _profileToSwitchTo                       = 1;

        public StreamEvent()
        {
        }

        /// <summary>
        /// Stores each argument as given; the filters may be null here, unlike with the
        /// parameterless constructor.
        /// </summary>
        public StreamEvent(string user, TriggeredEventTypes triggeredEventType, string sourceFilter, string informationFilter, string dataFilter, 
            bool cameraSwitchEnabled, int cameraToSwitchTo, bool profileSwitchEnabled, int profileToSwitchTo)
        {
            _user                  = user;
            _triggeredEvent        = triggeredEventType;
            _sourceFilter          = sourceFilter;
            _informationFilter     = informationFilter;
            _dataFilter            = dataFilter;

            _cameraSwitchEnabled   = cameraSwitchEnabled;
            _cameraToSwitchTo      = cameraToSwitchTo;

            _profileSwitchEnabled  = profileSwitchEnabled;
            _profileToSwitchTo     = profileToSwitchTo;
        }

        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        public TriggeredEventTypes EventType
        {
            get { return _triggeredEvent; }
            set { _triggeredEvent = value; }
        }

        public string EventTypeDescription
        {
            get
            {
                // Looks up the enum field named by the value and reads its Description attribute.
                // A value with no named member gives a numeric ToString, GetField returns null,
                // and the method falls back to that number.
                object[] attributes = EventType.GetType().GetField(EventType.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    return (attributes[0] as DescriptionAttribute).Description;
                }

                return EventType.ToString();
            }
        }

        public string SourceFilter
        {
            get { return _sourceFilter; }
            set { _sourceFilter = value; }
        }

        public string InformationFilter
        {
            get { return _informationFilter; }
            set { _informationFilter = value; }
        }

        public string DataFilter
        {
            get { return _dataFilter; }
            set { _dataFilter = value; }
        }

        public bool CameraSwitchEnabled
        {
            get { return _cameraSwitchEnabled; }
            set { _cameraSwitchEnabled = value; }
        }


        public int CameraToSwitchTo
        {
            get { return _cameraToSwitchTo; }
            set { _cameraToSwitchTo = value; }
        }

        /// <summary>
        /// Returns the camera number as text only while the switch is enabled, so a disabled rule
        /// shows an empty cell rather than the default 1.
        /// </summary>
        public string CameraToSwitchToDescription
        {
            get
            {
                if (CameraSwitchEnabled)
                {
                    return CameraToSwitchTo.ToString();
                }

                return "";
            }

        }

        public bool ProfileSwitchEnabled
        {
            get { return _profileSwitchEnabled; }
            set { _profileSwitchEnabled = value; }
        }

        public int ProfileToSwitchTo
        {
            get { return _profileToSwitchTo; }
            set { _profileToSwitchTo = value; }
        }

        /// <summary>
        /// Like the camera description, this shows the profile number only when profile switching
        /// is on.
        /// </summary>
        public string ProfileToSwitchToDescription
        {
            get
            {
                if (ProfileSwitchEnabled)
                {
                    return ProfileToSwitchTo.ToString();
                }

                return "";
            }

        }

        /// <summary>
        /// Shows the event type description, so a list of rules displays by type.
        /// </summary>
        public override string ToString()
        {
            return EventTypeDescription;
        }

    }
}
