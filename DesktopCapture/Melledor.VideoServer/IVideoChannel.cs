using System.ComponentModel;

namespace Melledor.VideoServer
{
    /// <summary>
    /// A video channel as its users see it: identity, state, recording, and its settings XML
    /// </summary>
    public interface IVideoChannel : INotifyPropertyChanged
    {
        #region Properties
        int Id { get; }

        bool Started { get; }

        bool Record { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// In DesktopVideoChannel, a second Start or a second Stop does nothing further to the
        /// capture.
        /// </summary>
        void Start();

        void Stop();

        void EventRecordingTrigger();

        void Serialize(System.Xml.XmlTextWriter writer);
        #endregion
    }
}
