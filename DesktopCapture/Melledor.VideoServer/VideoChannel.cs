/*
 * Base class for a video channel. It holds the channel's settings, raises PropertyChanged for each
 * change, and writes the common part of the channel's XML. Setters go through SetField, which
 * stores a value and notifies only when it really differs; OnPropertyChanged moves each handler
 * onto its own UI thread when the handler's target needs it. Start, Stop, the Record setter and
 * EventRecordingTrigger decide when the recorder hooks that derived channels override are called.
 * A derived Serialize calls BeginSerialize, writes its own content, and then calls EndSerialize.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;

namespace Melledor.VideoServer
{
    internal abstract class VideoChannel : IVideoChannel, INotifyPropertyChanged
    {
        #region Public static members
        /// <summary>
        /// Always true for this base type.
        /// </summary>
        public static bool ChannelTypeEnabled
        {
            get
            {
                return true;
            }
        }
        #endregion		// Public static members

        #region Abstract methods
        public abstract void Serialize(System.Xml.XmlTextWriter  writer);
        #endregion		// Abstract methods
        #region Protected Constructor
        /// <summary>
        /// Recording is off, remote recording is off, and recorder settings are the defaults.
        /// </summary>
        protected VideoChannel(int channel, string name, bool stopOnIdle, int webPortConfig) : 
            this( channel, name, stopOnIdle, false, false, null, webPortConfig)
        {
        }

        protected VideoChannel(int channel, string name, bool stopOnIdle, bool record, bool allowRemoteRecord, RecorderSettings recorderSettings, int webPortConfig)
        {
            _id = channel;
            _name = name;
            _stopOnIdle = stopOnIdle;
            _record = record;
            _allowRemoteRecord = allowRemoteRecord;
            _started = false;
            _error = String.Empty;
            _webPortConfig = webPortConfig;
            // A null recorderSettings is replaced by a default RecorderSettings, so BeginSerialize
            // can read it without a null check.
            _recorderSettings = recorderSettings == null ? new RecorderSettings() : recorderSettings;
        }
        #endregion
        #region Implementing IVideoChannel interface

        #region End ofIVideoChannel interface

        /// <summary>
        /// Values of zero or less are serialized as an empty webconfigport attribute.
        /// </summary>
        private int _webPortConfig = -1;

        #endregion // End ofIVideoChannel interface
        #endregion		

        #region Protected methods

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "<Pending>")]
        protected void BeginSerialize(System.Xml.XmlTextWriter writer)
        {
            // Opens <videochannel> and leaves it open so the derived Serialize can append children
            // before EndSerialize closes it; only the <recorder> child is written complete. Values
            // come from ToString, so booleans appear as True or False.
            writer.WriteStartElement("videochannel");
            writer.WriteAttributeString("id", this.Id.ToString());
            writer.WriteAttributeString("name", this.Name);
            writer.WriteAttributeString("stoponidle", this.StopOnIdle.ToString());
            writer.WriteAttributeString("record", this.Record.ToString());
            writer.WriteAttributeString("allowremoterecord", this.AllowRemoteRecord.ToString());
            string configPort = "";
            if (_webPortConfig > 0)
            {
                configPort = _webPortConfig.ToString();
            }
            writer.WriteAttributeString("webconfigport", configPort);
            
            writer.WriteStartElement("recorder");
            writer.WriteElementString("split", _recorderSettings.TimeSplit.ToString());
            writer.WriteElementString("override", _recorderSettings.BaseOverride.ToString());
            writer.WriteElementString("fps", _recorderSettings.FrameRate.ToString());
            writer.WriteElementString("bps", _recorderSettings.BitRate.ToString());
            writer.WriteElementString("gop", _recorderSettings.GOPSize.ToString());
            writer.WriteElementString("ts", _recorderSettings.EncodeTimestamp.ToString());
            writer.WriteElementString("resize", _recorderSettings.Resize.ToString());
            writer.WriteElementString("resizewidth", _recorderSettings.ResizeWidth.ToString());
            writer.WriteElementString("resizeheight", _recorderSettings.ResizeHeight.ToString());
            writer.WriteElementString("audio", _recorderSettings.Audio.ToString());
            writer.WriteElementString("intelhwencode", _recorderSettings.IntelHwEncode.ToString());
            writer.WriteElementString("videocodecid", _recorderSettings.VideoCodecId.ToString());
            writer.WriteEndElement();
        }

        protected void EndSerialize(System.Xml.XmlTextWriter writer)
        {
            writer.WriteEndElement();
        }

        #endregion // Protected methods

        #region Public properties

        public int Id
        {
            get { return _id; }
            set { this.SetField<int>( ref _id, value, "Id"); }
        }

        public string Name
        {
            get { return _name;  }
            set
            {
                this.SetField<string>(ref _name, value, "Name");
            }
        }

        public bool Started
        {
            get { return _started; }
            set
            {
                this.SetField<bool>(ref _started, value, "Started");
            }
        }

        public bool StopOnIdle
        {
            get { return _stopOnIdle; }
            set
            {
                this.SetField<bool>(ref _stopOnIdle, value, "StopOnIdle");
            }
        }

        public bool Record
        {
            get { return _record; }
            set
            {
                // While the channel is started, a real change starts or stops the recorder first
                // and only then stores and announces the flag. Setting the same value again does
                // nothing.
                if (_started)
                {
                    if (value != _record)
                    {
                        // only process change if value is changing
                        if (value)
                        {
                            StartRecorder();
                        }
                        else
                        {
                            StopRecorder();
                        }
                        // stopped or started, fire change notify
                        this.SetField<bool>(ref _record, value, "Record");

                    }
                }
                else
                {
                    // not started yet: store the flag and start the channel when recording is requested
                    this.SetField<bool>( ref _record, value, "Record");
                    // While the channel is stopped, the flag is stored first because Start reads
                    // _record. Setting true therefore leads Start to call StartRecorder and mark
                    // the channel started. Setting false only stores the flag.
                    if (value)
                    {
                        // changing the record flag. Need to start
                        Start();
                    }
                }
            }
        }

        public bool AllowRemoteRecord
        {
            get { return _allowRemoteRecord; }
            set
            {
                this.SetField<bool>(ref _allowRemoteRecord, value, "AllowRemoteRecord");
            }
        }

        public int WebPortConfig
        {
            get
            {
                return _webPortConfig;
            }
            set
            {
                this.SetField<int>(ref _webPortConfig, value, "WebPortConfig");
            }
        }

        /// <summary>
        /// Empty hooks for derived channels. Start, Stop and the Record setter call StartRecorder
        /// and StopRecorder, and EventRecordingTrigger calls StartNewRecorderFile.
        /// </summary>
        protected virtual void StartRecorder()
        {
            
        }

        protected virtual void StopRecorder()
        {

        }

        protected virtual void StartNewRecorderFile()
        {

        }

        public RecorderSettings RecorderSettings
        {
            get { return _recorderSettings; }
            set { this.SetField<RecorderSettings>(ref _recorderSettings, value, "RecorderSettings"); }
        }

        public string ControllerType
        {
            get { return _controllerType; }
            set { this.SetField<string>( ref _controllerType, value, "ControllerType"); }
        }

        public int PtzControllerCapabilities
        {
            get { return _ptzControllerCapabilities; }
            set
            {
                this.SetField<int>(ref _ptzControllerCapabilities, value, "PtzControllerCapabilities");
            }
        }

        public string RecordingFile
        {
            get { return _recordingFile; }
            protected set
            {
                this.SetField<string>(ref _recordingFile, value, "RecordingFile");
            }
        }

        public int KeepAliveTickCount
        {
            get { return _keepAliveTickCount; }
            // Plain setter with no change notification. Start stamps it with
            // Environment.TickCount.
            set { _keepAliveTickCount = value; }
        }

        public string Error
        {
            get { return _error; }
            set
            {
                this.SetField<string>(ref _error, value, "Error");
            }
        }

        public bool EventRecording
        {
            get; protected set;
        }

        /// <summary>
        /// Runs under _eventRecordingLock. The first trigger sets EventRecording and, unless
        /// continuous recording is on, starts a new recorder file. Triggers that arrive while
        /// EventRecording is already set only flag _eventAddedWhileRecording. EventRecording can be
        /// cleared only through its protected setter.
        /// </summary>
        public void EventRecordingTrigger()
        {
            lock (_eventRecordingLock)
            {
                // only process first trigger
                if (!this.EventRecording)
                {
                    EventRecording = true;
                    _eventAddedWhileRecording = false;
                    if (!this.Record)
                    {
                        // not always recording, need to start
                        this.StartNewRecorderFile();
                    }
                }
                else
                {
                    // recording, need to add segment
                    _eventAddedWhileRecording = true;
                }
            }
        }

        #endregion // Public properties

        #region Public Methods
        public virtual void Start()
        {
            // Repeat calls while started do nothing. The error is cleared and the keep-alive stamp
            // is taken before the recorder starts, and Started is set last, so listeners see it
            // only after StartRecorder has returned.
            if (!Started)
            {
                Error = String.Empty;
                KeepAliveTickCount = Environment.TickCount;

                if (_record)
                {
                    StartRecorder();
                }
                Started = true;
            }
        }

        public virtual void Stop()
        {
            // Does not check Started, so StopRecorder runs even if the channel was never started.
            StopRecorder();

            Error = String.Empty;

            Started = false;
        }
        #endregion

        /// <summary>
        /// Flag set by EventRecordingTrigger while holding _eventRecordingLock; derived classes can
        /// take the same lock when they read or reset it.
        /// </summary>
        protected bool _eventAddedWhileRecording;
        protected object _eventRecordingLock = new object();

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The event is copied to a local before the null check so that handlers removed
            // concurrently cannot cause a null invocation. Each handler whose target is an
            // ISynchronizeInvoke that needs invoking, such as a WinForms control, is queued with
            // BeginInvoke and runs later on that target's thread. All other handlers run
            // synchronously on the caller's thread.
            var ev = PropertyChanged;
            if (ev != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                foreach (PropertyChangedEventHandler del in ev.GetInvocationList())
                {
                    var handler = del.Target as ISynchronizeInvoke;
                    if (null != handler && handler.InvokeRequired)
                    {
                        handler.BeginInvoke(del, new object[] { this, args });
                    }
                    else
                    {
                        del(this, args);
                    }
                }
            }
        }

        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            // Compares with EqualityComparer<T>.Default, so an equal value raises no event and
            // returns false. A RecorderSettings value is compared through its Equals, which is
            // reference equality unless that type overrides it.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion

        #region Private Fields
        private int _id;
        private string _name;
        private bool _started;
        private bool _stopOnIdle;
        private bool _record;
        private bool _allowRemoteRecord;
        private int _keepAliveTickCount;
        private string _error;
        private RecorderSettings _recorderSettings;
        private string _controllerType;
        private string _recordingFile;
        private int _ptzControllerCapabilities = 0;
        #endregion
    }
}
