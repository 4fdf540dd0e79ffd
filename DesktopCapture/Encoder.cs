/*
 * Builds and runs a DirectShow filter graph that captures video and audio from devices and, in
 * capture mode, encodes them to H.264 and AMR and hands them to a TCP sender filter that streams
 * to a server. Start always tears down any previous graph, then runs CreateGraph,
 * AddSourceFilters, BuildCapture (capture mode only) and UpdateVideoDimensions in that order, and
 * finally runs the graph. Native filters call back into this object through the sender,
 * pass-through, push-to-talk and graph-builder callback interfaces. Each event except FrameDecoded
 * is re-posted to the owning control's UI thread with BeginInvoke. Graph events arrive as window
 * messages that the owner must forward to ProcessGraphNotifyMessage. DestroyGraph unhooks the
 * callbacks, releases every COM object, and resets the status, server state and video dimensions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using MediaFoundation;
using MediaFoundation.EVR;

using DirectShowLib;

using V264Filters.Interop;

using Melledor.Encoder.Controllers;
using Melledor.Encoder.DirectShow;
using Melledor.StreamingServer.Comms.Common;


namespace DesktopCapture
{
	/// <summary>
	/// Encapsulates the encoding engine and capture graph for the client.
	/// </summary>
	/// <remarks>
	/// The application should call the <see cref="StartPreview"/> method to start the engine/graph in a previewing (non-encoding mode).  This method will start the capture filters and preview the video.  The <see cref="InputVideoWidth"/> and <see cref="InputVideoHeight"/> will change to the dimensions at which the video is rendered.
	/// 
	/// The <see cref="StartCapture"/> method can then be called to start the capture (encoding) process.  When the engine switches from preview to encoding mode, the <see cref="OutputVideoWidth"/> and <see cref="OutputVideoHeight"/> properties will be set to the dimensions that are being sent to the server.  The <see cref="EncoderStatus"/> changed event will also be raised with a value of <see cref="DesktopCapture.EncoderStatus.Encoding"/>.
	/// 
	/// The capture process can be stopped by calling <see cref="Stop"/>, which stops the graph and releases its resources.  The <see cref="EncoderStatus"/> changed event will be raised with a value of <see cref="DesktopCapture.EncoderStatus.Stopped"/> after the graph has been destroyed.  Calling the <see cref="Dispose()"/> method or destroying this object will also release all of the encoding and capture resources.
	/// </remarks>
	internal class Encoder : IV264TcpSenderCB, IPassThroughCB, IDisposable,
    IAMGraphBuilderCallback, IPushToTalkCB
    {
        /// <summary>
        /// Message id that CreateGraph registers with SetNotifyWindow and DestroyGraph clears
        /// again. The owning control compares incoming window messages against it through
        /// GraphNotifyMessage before calling ProcessGraphNotifyMessage.
        /// </summary>
        private static int WM_GRAPHNOTIFY = 0x8001;
        /// <summary>
        /// Process-wide counter shared by every Encoder instance. The constructor increments it
        /// atomically, and each result becomes that instance's id, which is also passed to
        /// SetNotifyWindow as the instance data.
        /// </summary>
        private static int ENCODERINSTANCEID = 0;

        /// <summary>
        /// Provides an integer value which can be passed in as the instance parameter when calling the <see cref="ProcessGraphNotifyMessage"/> method to process messages reported by the native code.
        /// </summary>
        public static int GraphNotifyMessage { get { return WM_GRAPHNOTIFY; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="Encoder"/> class.
        /// </summary>
        /// <param name="parent">A winform <see cref="Control"/> which owns this object.  This is used by the encoding engine to properly raise events within the correct context.</param>
        /// <exception cref="ArgumentNullException"><paramref name="parent"/> is null</exception>
        public Encoder(Control parent)
        {
            // The parent is required: every marshalled event uses its InvokeRequired and
            // BeginInvoke, and CreateGraph needs its window handle. The check runs before the
            // counter increment, so a rejected call consumes no instance id.
            if (parent == null)
                throw new ArgumentNullException("parent");

            // Interlocked.Increment returns the incremented value, so the first encoder gets id 1
            // and concurrent constructors never get the same id.
            _encoderInstanceId = Interlocked.Increment(ref Encoder.ENCODERINSTANCEID);
            _parent = parent;
            // Runs once per instance. Any failure while reading the file is swallowed, so
            // SelectedFilter may see an empty list.
            LoadFilterExclusionList();
        }

        /// <summary>
        /// The finalizer passes false, so DestroyGraph is not called from the finalizer thread. The
        /// object is only marked as disposed.
        /// </summary>
        ~Encoder()
        {
            this.Dispose(false);
        }

       #region Events and protected methods...
       /// <summary>
       /// Occurs when <see cref="EncoderStatus"/> changes.
       /// </summary>
       public event EventHandler<EncoderStatusEventArgs> EncoderStatusChanged;

       /// <summary>
       /// Supplies this object as the sender and delegates to the private overload, which does the
       /// thread marshalling.
       /// </summary>
       protected void OnVideoDimensionsChanged(VideoDimensionsEventArgs e)
       {
          this.OnVideoDimensionsChanged(this, e);
       }

       /// <summary>
       /// This is the marshalling pattern every On* method here except OnFrameDecoded follows. When
       /// called off the UI thread, it re-posts itself to the parent with the same sender and
       /// arguments and returns at once, so handlers only ever run on the parent's thread.
       /// BeginInvoke is asynchronous, so a native callback thread never waits for the UI.
       /// </summary>
       private void OnVideoDimensionsChanged(object sender, VideoDimensionsEventArgs e)
       {
          if (_parent.InvokeRequired)
          {
             _parent.BeginInvoke(new EventHandler<VideoDimensionsEventArgs>(OnVideoDimensionsChanged),
                new object[] { sender, e });
             return;
          }

          // The event is read again on the UI thread, so subscribers added before the posted call
          // runs still receive it.
          if (this.VideoDimensionsChanged != null)
             this.VideoDimensionsChanged(sender, e);
       }
        /// <summary>
        /// Occurs when <see cref="InputVideoWidth"/> or <see cref="InputVideoHeight"/> changes.
        /// </summary>
       public event EventHandler<VideoDimensionsEventArgs> VideoDimensionsChanged;

       /// <summary>
       /// Fed by IPassThroughCB.MessageReceived, which always hands over a freshly copied payload
       /// array.
       /// </summary>
       protected void OnMessageReceived(object sender, MessageEventArgs e)
       {
          if (_parent.InvokeRequired)
          {
             _parent.BeginInvoke(new EventHandler<MessageEventArgs>(this.OnMessageReceived),
                new object[] { sender, e });
             return;
          }

          if (this.MessageReceived != null)
             this.MessageReceived(sender, e);
       }

        /// <summary>
        /// Occurs when a response message is received from the server.
        /// </summary>
       public event EventHandler<MessageEventArgs> MessageReceived;
       
        /// <summary>
        /// Unlike the other raisers, this one does not marshal. It is called only from
        /// ProcessGraphNotifyMessage, which the documentation requires to run on the UI thread.
        /// </summary>
        protected void OnFrameDecoded(object sender, EventArgs e)
       {
            if (this.FrameDecoded != null)
                this.FrameDecoded(sender, e);
       }

        /// <summary>
        /// Occurs when a video frame has been decoded.
        /// </summary>
        public event EventHandler<EventArgs> FrameDecoded;

        /// <summary>
        /// Raised from the Status callback when the sender reports a change, and from DestroyGraph
        /// when it resets the connection state.
        /// </summary>
        protected void OnServerStatusChanged(object sender, ServerStatusEventArgs e)
        {
            if (_parent.InvokeRequired)
            {
                _parent.BeginInvoke(new EventHandler<ServerStatusEventArgs>(this.OnServerStatusChanged),
                    new object[] { sender, e });
                return;
            }

            if (this.ServerStatusChanged != null)
                this.ServerStatusChanged(sender, e);
        }

        /// <summary>
        /// Occurs when the connection status for the server changes.
        /// </summary>
        public event EventHandler<ServerStatusEventArgs> ServerStatusChanged;

        /// <summary>
        /// Fed by IPushToTalkCB.MessageReceived with a copied payload and marshalled to the UI
        /// thread the same way as OnMessageReceived.
        /// </summary>
        protected void OnPTTMessageReceived(object sender, MessageEventArgs e)
        {
            if (_parent.InvokeRequired)
            {
                _parent.BeginInvoke(new EventHandler<MessageEventArgs>(this.OnPTTMessageReceived),
                   new object[] { sender, e });
                return;
            }

            if (this.PTTMessageReceived != null)
                this.PTTMessageReceived(sender, e);
        }

        /// <summary>
        /// Occurs when the sender's push-to-talk channel delivers a message. Handlers run on the
        /// parent control's thread.
        /// </summary>
        public event EventHandler<MessageEventArgs> PTTMessageReceived;

        /// <summary>
        /// Raised for every push-to-talk status callback, even when the status has not changed.
        /// </summary>
        protected void OnPTTStatus(object sender, PTTStatusEventArgs e)
        {
            if (_parent.InvokeRequired)
            {
                _parent.BeginInvoke(new EventHandler<PTTStatusEventArgs>(this.OnPTTStatus),
                    new object[] { sender, e });
                return;
            }

            if (this.PTTStatus != null)
                this.PTTStatus(sender, e);
        }

        /// <summary>
        /// Occurs when the sender reports a push-to-talk status. Handlers run on the parent
        /// control's thread.
        /// </summary>
        public event EventHandler<PTTStatusEventArgs> PTTStatus;
        #endregion

        /// <summary>
        /// Gets the current encoding status.
        /// </summary>
        public EncoderStatus EncoderStatus
        {
           get { return _encoderStatus; }
           // Only a real change raises the event. For example, a second DestroyGraph while already
           // Stopped changes nothing and raises nothing. When set from a native thread, the event
           // is delivered later on the UI thread.
           private set
           {
              if (_encoderStatus != value)
              {
                 _encoderStatus = value;
                 this.OnEncoderStatusChanged(this, new EncoderStatusEventArgs(value));
              }
           }
        }

        /// <summary>
        /// Marshals to the parent's thread like the other raisers. The event arguments carry the
        /// value captured at set time, not the value current when the handler runs.
        /// </summary>
        protected void OnEncoderStatusChanged(object sender, EncoderStatusEventArgs e)
        {
            if (_parent.InvokeRequired)
            {
                _parent.BeginInvoke(new EventHandler<EncoderStatusEventArgs>(OnEncoderStatusChanged),
                   new object[] { sender, e });
                return;
            }

            if (this.EncoderStatusChanged != null)
                this.EncoderStatusChanged(sender, e);
        }

        /// <summary>
        /// Gets the current connection status of the server.
        /// </summary>
        public ConnectionStatus ConnectionStatus
        {
            get { return _connectionStatus; }

            // Raises nothing by itself. Status and DestroyGraph update this and SendStatus
            // together and then raise a single ServerStatusChanged.
            private set
            {
                _connectionStatus = value;
            }
        }

        /// <summary>
        /// Gets the current sending status of the server.
        /// </summary>
        public SendStatus SendStatus
        {
            get { return _sendStatus; }

            private set
            {
                _sendStatus = value;
            }
        }

        /// <summary>
        /// Gets the engines encoder ID.
        /// </summary>
        public int EncoderInstanceId { get { return _encoderInstanceId; } }

        /// <summary>
        /// Gets the width of the input video.  This will be the width of the input video as reported by the video capture device.
        /// </summary>
        public int InputVideoWidth
        {
            get { return _inputVideoWidth; }
            // The public setter writes the field directly and raises no event. Only
            // SetVideoDimensions raises VideoDimensionsChanged, and the next Start or DestroyGraph
            // overwrites any value set here.
            set { _inputVideoWidth = value; }
        }

        /// <summary>
        /// Gets the height of the input video.  This will be the height of the input video as reported by the video capture device.
        /// </summary>
        public int InputVideoHeight
        {
            get { return _inputVideoHeight; }
            set { _inputVideoHeight = value; }
        }

        /// <summary>
        /// Gets the width of the output video.  This will be the width of the encoded video.
        /// </summary>
        public int OutputVideoWidth
        {
            get { return _outputVideoWidth; }
            // Like the input setters, this bypasses SetVideoDimensions and raises no event.
            set { _outputVideoWidth = value; }
        }

        /// <summary>
        /// Gets the height of the output video.  This will be the height of the encoded video.
        /// </summary>
        public int OutputVideoHeight
        {
            get { return _outputVideoHeight; }
            set { _outputVideoHeight = value; }
        }

        /// <summary>
        /// Specifies whether to render the input video.
        /// </summary>
        public bool RenderInput { get; set; }

        /// <summary>
        /// Specifies whether to render the output video.  If you don't need to preview your output, setting this to false prevents rendering of the graph which can save CPU cycles.
        /// </summary>
        public bool RenderOutput { get; set; }

        /// <summary>
        /// Enables or disables data saver mode.
        /// </summary>
        public bool DataSaver
        {
            get { return _dataSaver; }
            // If an encoder exists, the new value is pushed to it at once, and any failure from
            // SetDataSaver is swallowed. The value is recorded either way, so the next
            // BuildCapture applies it through SetDataSaver(_dataSaver).
            set
            {
                if (_dataSaver != value)
                {
                    try
                    {
                        SetDataSaver(value);
                    }
                    catch
                    {
                    }

                    _dataSaver = value;
                }
            }
        }

       /// <summary>
       /// Does nothing when no encoder exists, for example in preview mode or after Stop. Otherwise
       /// it reads the current quantization parameters, changes only the four limit fields and
       /// writes them back, so other fields keep their values. The Intel limits apply only when
       /// both AllowDataSaver and on are true; the x264 minimum depends only on on. For example,
       /// on=true with AllowDataSaver=false gives Intel min/max 0/0 and x264 min
       /// DataSaverQuantX264.
       /// </summary>
       private void SetDataSaver(bool on)
       {
            if (_h264Encoder == null)
                return;

           H264QuantParameters h264QuantParameters;
           int hr = _h264Encoder.get_H264QuantParameters(out h264QuantParameters);
           if (hr < 0)
               ThrowEncoderException("get_H264QuantParameters() failed.", hr);

           // When data saver is enabled, restrict the range of quantization levels, (thereby increasing Qmin and decreasing 
           //      quality and bitrate) to increase performance on lower-end desktops (e.g. on-board graphics, etc)
           h264QuantParameters.intel_min_quant = Program.LocalSettings.AllowDataSaver && on ? Program.LocalSettings.DataSaverQuantIntel : 0;
           h264QuantParameters.intel_max_quant = Program.LocalSettings.AllowDataSaver && on ? 51 : 0;
           h264QuantParameters.x264_min_quant = on ? Program.LocalSettings.DataSaverQuantX264 : 0;
           h264QuantParameters.x264_max_quant = 69;

           // A failed write throws an EncoderException. The DataSaver setter swallows it, but
           // during BuildCapture it propagates and Start tears the graph down.
           hr = _h264Encoder.put_H264QuantParameters(h264QuantParameters);
           if (hr < 0)
               ThrowEncoderException("put_H264QuantParameters() failed.", hr);
       }

       #region Public methods...
        /// <summary>
        /// Releases encoder resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Suppresses finalization because the graph has already been destroyed, so the
            // finalizer would have nothing left to do.
            GC.SuppressFinalize(this);
        }

       /// <summary>
       /// Only the first call with disposing=true runs DestroyGraph. The flag is set on every path,
       /// after which Start and Stop throw ObjectDisposedException and further Dispose calls do
       /// nothing.
       /// </summary>
       protected virtual void Dispose(bool disposing)
       {
          if (!(_disposed))
          {
             if (disposing)
             {
                this.DestroyGraph();
             }
          }

          _disposed = true;
       }

        /// <summary>
        /// Applies a new frame rate at runtime to whichever of the encoder and the shared-memory
        /// source exist. Either may be absent, for example in preview there is no encoder, and the
        /// return values of both calls are ignored.
        /// </summary>
        public void TestFramerateChange(int fps)
        {
            if (_h264Encoder != null)
            {
                _h264Encoder.SetFrameRate(fps);
            }

            ISMSource ismSource = _videoSource as ISMSource;
            if (ismSource != null)
            {
                ismSource.SetFrameRate(fps);
            }
        }


        /// <summary>
        /// Starts the encoding engine in preview mode; rendering video with no encoding process.
        /// </summary>
        /// <param name="profile">The <see cref="Profile"/> controlling how the encoding engine builds the graph and executes.  This value must not be null.</param>
        /// <exception cref="ArgumentNullException"><paramref name="profile"/> is null</exception>
        /// <exception cref="EncoderException">Unable to build the preview graph.</exception>
        /// <exception cref="EncoderException">Profile information is incorrect.</exception>
        public void StartPreview(Profile profile)
        {
            // Preview skips BuildCapture, so the graph holds only the source filters: there is no
            // encoder, sender, pass-through or push-to-talk, and SendMessage returns false.
            this.Start(profile, false);
        }

        /// <summary>
        /// Starts the encoding engine in encoding/capture mode.  Video will be rendered, encoded and sent to a media server at this point.
        /// </summary>
        /// <param name="profile">The <see cref="Profile"/> controlling how the encoding engine builds the graph and executes.  This value must not be null.</param>
        /// <exception cref="ArgumentNullException"><paramref name="profile"/> is null</exception>
        /// <exception cref="EncoderException">Unable to build the capture graph.</exception>
        public void StartCapture(Profile profile)
        {
            // Builds the full capture graph, which connects to the server through the TCP sender
            // filter.
            this.Start(profile, true);
        }

       /// <summary>
       /// Any existing graph is torn down first, which raises Stopping and Stopped if it was
       /// running, and this happens even when profile then turns out to be null.
       /// </summary>
       private void Start(Profile profile, bool capture)
       {
          if (_disposed)
             throw new ObjectDisposedException("Encoder");

          this.DestroyGraph();

          if (profile == null)
             throw new ArgumentNullException("profile");

          try
          {
              // The order matters. CreateGraph creates _graphBuilder and _captureGraphBuilder,
              // AddSourceFilters needs both of them, and BuildCapture needs the _videoSource and
              // _audioSource that AddSourceFilters sets.
              this.CreateGraph(profile);
              this.AddSourceFilters(profile);

              if (capture)
                  this.BuildCapture(profile);

              bool canPlay = true;
              // Preview is disabled only when both dimensions exceed 1080p. For example, 2560x1440
              // gives false, while 2560x1080 gives true because its height is not above 1080.
              if (profile.VideoDeviceWidth > 1920 && profile.VideoDeviceHeight > 1080)
              {
                  // No preview of video unless resolution is 1920 x 1080 or less.
                  canPlay = false;
              }

              this.UpdateVideoDimensions(profile, canPlay);

              // Run starts every filter in the graph. EncoderStatus changes only after Run
              // succeeds, so a failed start never reports Previewing or Encoding.
              int hr = _mediaControl.Run();
              if (hr < 0)
                  this.ThrowEncoderException("IMediaControl.Run failed.", hr);

              this.EncoderStatus = capture ? EncoderStatus.Encoding : EncoderStatus.Previewing;
          }
          catch (Exception ex)
          {
              // Tears down whatever was built, so the next Start begins from an empty graph.
              // EncoderExceptions pass through unchanged, and anything else is wrapped with "Start
              // Capture failed" or "Start Preview failed".
              this.DestroyGraph();
              throw ex is EncoderException ?
                 ex : new EncoderException(String.Format("Start {0} failed", capture ? "Capture" : "Preview"), ex);
          }
       }

        /// <summary>
        /// Stops the encoding process.
        /// </summary>
        public void Stop()
        {
            // After disposal this throws rather than silently doing nothing, so callers can tell
            // the two states apart.
            if (_disposed)
                throw new ObjectDisposedException("Encoder");

            this.DestroyGraph();
        }

        /// <summary>
        /// Processes messages from the encoding engine.  This method must be called on the UI thread.
        /// </summary>
        /// <param name="msg">A <see cref="Message"/> which contains information about the message.</param>
        /// <remarks>
        /// This method must be called when the owning control receives a native window message equal to the value of the <see cref="GraphNotifyMessage"/> constant.
        /// </remarks>
        public void ProcessGraphNotifyMessage(Message msg)
       {
          // The main reason for this function is that the filter graph may post messages to a window instead of sending events.
          // In order to post to a window, the filter graph must know its owning control since it must specify the window handle
          // in IMediaEventEx.SetNotifyWindow.  The code here, in this class, is the only code that knows about the owning control
          // so it must be here.

          if (_mediaEventEx != null)
          {
              // GetEvent with a zero timeout drains every queued event without blocking. The loop
              // ends at the first non-zero result, meaning the queue is empty.
              EventCode eventCode;
              IntPtr param1;
              IntPtr param2;

              while (_mediaEventEx.GetEvent(out eventCode, out param1, out param2, 0) == 0)
             {
                // OleEvent is treated as a decoded-frame notification and raised synchronously,
                // which relies on this method running on the UI thread.
                if (eventCode == EventCode.OleEvent)
                {
                    this.OnFrameDecoded(this, EventArgs.Empty);
                }

                // End of stream is handled by status. While stopping or stopped it is ignored, so
                // DestroyGraph's own shutdown does not trigger anything.
                if (eventCode == EventCode.Complete)
                {
                   switch (_encoderStatus)
                   {
                      case EncoderStatus.Stopping: // Ignore
                         break;
                      case EncoderStatus.Stopped: // Ignore
                         break;
                      case EncoderStatus.Previewing: // Seek to the beginning.
                         if (_mediaPosition != null)
                            _mediaPosition.put_CurrentPosition(0);
                         break;
                      case EncoderStatus.Encoding: // Stop the encoding process.
                          // Stop destroys the graph, which nulls _mediaEventEx, so the loop must
                          // return here instead of touching the event interface again.
                          Stop();
                         return;
                   }
                }

                // Every event taken with GetEvent is passed back to FreeEventParams so the graph
                // can free the event parameters.
                _mediaEventEx.FreeEventParams(eventCode, param1, param2);
             }
          }
       }

        /// <summary>
        /// Sends a message to the server.
        /// </summary>
        /// <param name="message">The <see cref="CommsMsg"/> to send to the server.  This value must not be null.</param>
        /// <returns>True if the <paramref name="message"/> was successfully sent to the server, otherwise false is returned.</returns>
        public bool SendMessage(CommsMsg message)
        {
            // Non-blocking: no server response is requested.
            return SendMessage(message, false);
        }

        /// <summary>
        /// Sends a message to the server.
        /// </summary>
        /// <param name="message">The <see cref="CommsMsg"/> to send to the server.  This value must not be null.</param>
        /// <param name="blocking">True to request a response to be sent by the server.  <see cref="MessageReceived"/> will be raised in this case when the server responds.</param>
        /// <returns>True if the <paramref name="message"/> was successfully sent to the server, otherwise false is returned.</returns>
        public bool SendMessage(CommsMsg message, bool blocking)
        {
            // Returns false when the message is null, when no capture graph exists (no
            // pass-through), or when the send fails. Exceptions are logged and never rethrown. A
            // send counts as successful for any non-negative result.
            bool ret = false;

            if (message != null && _passThrough != null)
            {
                try
                {
                    // The message is serialized once, and the same buffer and length go to either
                    // the blocking or the non-blocking send.
                    byte[] buff = message.GetAsBytes();

                    if (blocking)
                    {
                        ret = _passThrough.SendBlockingMessageV2(buff, buff.Length) >= 0;
                    }
                    else
                    {
                        ret = _passThrough.SendMessageV2(buff, buff.Length) >= 0;
                    }
                }
                catch(Exception ex)
                {
                    Program.Log(ex.Message);
                }
            }

            return ret;
        }

        /// <summary>
        /// Push-to-talk exists only while a capture graph is built. Unlike SendMessage, success
        /// here requires a result of exactly 0, not merely a non-negative one.
        /// </summary>
        public bool SendPushToTalkInitMessage()
        {
            bool ret = false;
            if (_pushToTalk != null)
            {
                try
                {
                    ret = _pushToTalk.Init(0) == 0;
                }
                catch (Exception ex)
                {
                    Program.Log(ex.Message);
                }
            }

            return ret;
        }

        /// <summary>
        /// Passes start through to the sender; false covers a missing graph, a non-zero result or
        /// an exception, which is only logged.
        /// </summary>
        public bool SendPushToTalkRequest(bool start)
        {
            bool ret = false;
            if (_pushToTalk != null)
            {
                try
                {
                    ret = _pushToTalk.RequestStart(start) == 0;
                }
                catch (Exception ex)
                {
                    Program.Log(ex.Message);
                }
            }

            return ret;
        }

        /// <summary>
        /// A null or empty buffer returns false without calling into the sender.
        /// </summary>
        public bool SendPushToTalkData(byte[] buffer)
        {
            bool ret = false;
            if (buffer != null && buffer.Length > 0 && _pushToTalk != null)
            {
                try
                {
                    ret = _pushToTalk.SendData(buffer, buffer.Length) == 0;
                }
                catch (Exception ex)
                {
                    Program.Log(ex.Message);
                }
            }

            return ret;
        }

        #endregion

        #region Private methods...
        /// <summary>
        /// Can be called repeatedly: every step checks its field for null and nulls it after
        /// release. Status moves to Stopping first, so end-of-stream events that arrive during
        /// teardown are ignored by ProcessGraphNotifyMessage. The graph is then stopped, window
        /// notifications are detached, and native callbacks are cleared before any object is
        /// released. Filters are released before the graph interfaces.
        /// </summary>
        private void DestroyGraph()
       {
          if (this.EncoderStatus != EncoderStatus.Stopped)
             this.EncoderStatus = EncoderStatus.Stopping;

           // The graph must stop streaming before its filters are released.
           if (_mediaControl != null)
               _mediaControl.Stop();

           // A zero window handle stops the graph from posting further notify messages to the
           // parent.
           if (_mediaEventEx != null)
               _mediaEventEx.SetNotifyWindow(IntPtr.Zero, Encoder.WM_GRAPHNOTIFY, IntPtr.Zero);

           // _passThrough and _pushToTalk are interfaces of the same sender object as _tcpSender.
           // They are only unhooked and nulled here; the object itself is released once, through
           // _tcpSender.
           if (_passThrough != null)
           {
               try
               {
                   _passThrough.SetCallback(null);
               }
               catch
               {
               }
               finally
               {
                   _passThrough = null;
               }
           }

            if (_pushToTalk != null)
            {
                try
                {
                    _pushToTalk.SetCallback(null);
                }
                catch
                {
                }
                finally
                {
                    _pushToTalk = null;
                }
            }

            if (_tcpSender != null)
           {
               try
               {
                    // The callback is cleared before the final release so the sender stops calling
                    // Status on this object. FinalReleaseComObject drops the wrapper's whole
                    // reference count at once.
                    _tcpSender.SetCallback(null);
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_tcpSender);
               }
               catch
               {
               }
               finally
               {
                   _tcpSender = null;
               }
           }

           // Each release sits in try/catch with the null assignment in finally, so the field is
           // cleared even when releasing throws.
           if (_h264Encoder != null)
           {
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_h264Encoder);
               }
               catch
               {
               }
               finally
               {
                   _h264Encoder = null;
               }
           }

            if (_previewRenderer != null)
            {
                try
                {
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_previewRenderer);
                }
                catch
                {
                }
                finally
                {
                    _previewRenderer = null;
                }
            }

            if (_fileInfTee != null)
           {
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_fileInfTee);
               }
               catch
               {
               }
               finally
               {
                   _fileInfTee = null;
               }
           }

           if (_amCrossbar != null)
           {
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_amCrossbar);
               }
               catch
               {
               }
               finally
               {
                   _amCrossbar = null;
               }
           }

           if (_audioSource != null)
           {
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_audioSource);
               }
               catch
               {
               }
               finally
               {
                   _audioSource = null;
               }
           }

           if (_videoSource != null)
           {
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_videoSource);
               }
               catch
               {
               }
               finally
               {
                   _videoSource = null;
               }
           }

           // Removes the graph from the running object table when ROT registration was enabled in
           // CreateGraph.
           if (_dsROTEntry != null)
           {
               try
               {
                   _dsROTEntry.Dispose();
               }
               catch
               {
               }
               finally
               {
                   _dsROTEntry = null;
               }
           }

           // Undoes the SetSite(this) from CreateGraph so the graph no longer calls SelectedFilter
           // on this object.
           if (_objWithSite != null)
           {
               _objWithSite.SetSite(null);
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_objWithSite);
               }
               catch
               {
               }
               finally
               {
                   _objWithSite = null;
               }
           }

           if (_captureGraphBuilder != null)
           {
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_captureGraphBuilder);
               }
               catch
               {
               }
               finally
               {
                   _captureGraphBuilder = null;
               }
           }

           // _mediaControl, _mediaEventEx and _mediaPosition were all obtained from the
           // _graphBuilder object in CreateGraph. Each field is released and cleared in turn, with
           // errors swallowed.
           if (_mediaPosition != null)
           {
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_mediaPosition);
               }
               catch
               {
               }
               finally
               {
                   _mediaPosition = null;
               }
           }

           if (_mediaEventEx != null)
           {
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_mediaEventEx);
               }
               catch
               {
               }
               finally
               {
                   _mediaEventEx = null;
               }
           }

           if (_mediaControl != null)
           {
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_mediaControl);
               }
               catch
               {
               }
               finally
               {
                   _mediaControl = null;
               }
           }

           if (_graphBuilder != null)
           {
               try
               {
                   System.Runtime.InteropServices.Marshal.FinalReleaseComObject(_graphBuilder);
               }
               catch
               {
               }
               finally
               {
                   _graphBuilder = null;
               }
           }

           // The server is reported as disconnected only if it was not already, so repeated
           // teardowns raise ServerStatusChanged once. This happens before EncoderStatus reaches
           // Stopped.
           if (this.ConnectionStatus != ConnectionStatus.Disconnected ||
               this.SendStatus != SendStatus.StopSending)
           {
               this.ConnectionStatus = ConnectionStatus.Disconnected;
               this.SendStatus = SendStatus.StopSending;
               this.OnServerStatusChanged(this, new ServerStatusEventArgs(this.ConnectionStatus, this.SendStatus));
           }

           // Stopped is set only after everything is released, matching the documentation that the
           // event follows destruction of the graph.
           this.EncoderStatus = EncoderStatus.Stopped;

           // Zero dimensions raise VideoDimensionsChanged only if they were non-zero, so every
           // Start after a running session raises the event twice: once for 0x0 and once for the
           // profile size.
           this.SetVideoDimensions(0, 0, 0, 0);

           // Resets the overlay state to the same defaults the field initializers use, ready for
           // the next BuildCapture.
           _showOverlayText = false;
           _overlayTextType = OverlayText.DateTime;
       }

        /// <summary>
        /// Every interface is stored in its field before it is checked, so on a throw Start's
        /// DestroyGraph still releases whatever was already created.
        /// </summary>
        private void CreateGraph(Profile profile)
        {
            int hr = 0;

            _graphBuilder = new FilterGraph() as IGraphBuilder;
            if (_graphBuilder == null)
                this.ThrowEncoderException("Failed to get IGraphBuilder interface.");

            _mediaControl = _graphBuilder as IMediaControl;
            if (_mediaControl == null)
                this.ThrowEncoderException("Failed to get IMediaControl interface.");

            _mediaEventEx = _graphBuilder as IMediaEventEx;
            if (_mediaEventEx == null)
                this.ThrowEncoderException("Failed to get IMediaEventEx interface.");

            _mediaPosition = _graphBuilder as IMediaPosition;
            if (_mediaPosition == null)
                this.ThrowEncoderException("Failed to get IMediaPosition interface.");

            _captureGraphBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
            if (_captureGraphBuilder == null)
                this.ThrowEncoderException("Failed to get ICaptureGraphBuilder2 interface.");

            // See http://blogs.msdn.com/b/mediasdkstuff/archive/2012/08/31/10344829.aspx
            IGraphConfig graphConfig = _graphBuilder as IGraphConfig;
            // The AVI decompressor is put into the graph's filter cache, which makes it available
            // for intelligent connect without inserting it into the graph. The local reference is
            // released at once.
            if (graphConfig != null)
            {
                IBaseFilter avidec = new AVIDec() as IBaseFilter;
                if (avidec != null)
                {
                    graphConfig.AddFilterToCache(avidec);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(avidec);
                }
            }

            // Reading _parent.Handle ties notifications to the parent's window. The instance id
            // travels with each posted message.
            hr = _mediaEventEx.SetNotifyWindow(_parent.Handle, Encoder.WM_GRAPHNOTIFY, new IntPtr(_encoderInstanceId));
            if (hr < 0)
                this.ThrowEncoderException("SetNotifyWindow failed.", hr);

            // The capture builder must be bound to this graph before AddSourceFilters and
            // BuildCapture call its FindInterface and RenderStream.
            hr = _captureGraphBuilder.SetFiltergraph(_graphBuilder);
            if (hr < 0)
                this.ThrowEncoderException("SetFiltergraph failed.", hr);

            // Setting this object as the graph's site lets the graph consult its
            // IAMGraphBuilderCallback methods, so SelectedFilter can veto filters during
            // intelligent connect.
            _objWithSite = _graphBuilder as IObjectWithSite;
            if (_objWithSite != null)
                _objWithSite.SetSite(this);

            // ROT registration is optional and controlled by a local setting. The entry is
            // disposed in DestroyGraph.
            if (Program.LocalSettings.ROT)
                _dsROTEntry = new DsROTEntry(_graphBuilder);
        }

        /// <summary>
        /// Returns null when the video source is not an ISMSource, when reading the value throws,
        /// or when the value is empty. Otherwise it returns the source's current shared-file value.
        /// </summary>
        public string GetCurrentSharedMemoryValue()
        {
            string value = null;

            try
            {
                ISMSource ismSource = _videoSource as ISMSource;
                if (ismSource != null)
                    ismSource.get_SharedFile(out value);
            }
            catch
            {
            }

            if (!String.IsNullOrEmpty(value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Only SourceType.Device adds filters. For any other type the source fields stay null, and
        /// BuildCapture then skips the matching video or audio branch.
        /// </summary>
        private void AddSourceFilters(Profile profile)
        {
            int hr = 0;

            if (profile.VideoSourceType == SourceType.Device)
            {
                // Whether a partial device name may match is controlled by a local setting.
                // Failing to find the device aborts the start.
                _videoSource = DsUtility.GetVideoDeviceFilter(
                    profile.VideoDevicePath, profile.VideoDeviceName, Program.LocalSettings.AllowPartialNameMatch);
                if (_videoSource == null)
                    this.ThrowEncoderException("Unable to find specified video device.");

                hr = _graphBuilder.AddFilter(_videoSource, profile.VideoDeviceName);
                if (hr < 0)
                    this.ThrowEncoderException("Failed to add video device to graph.", hr);

                // Capture and preview pins get the same subtype, frame time and size, so both
                // outputs of the device agree.
                DsUtility.SetCaptureFormat(_videoSource, profile.VideoDeviceMediaSubType,
                    profile.VideoDeviceAvgTimePerFrame, profile.VideoDeviceWidth, profile.VideoDeviceHeight);
                DsUtility.SetPreviewFormat(_videoSource, profile.VideoDeviceMediaSubType,
                    profile.VideoDeviceAvgTimePerFrame, profile.VideoDeviceWidth, profile.VideoDeviceHeight);

                Object obj;
                // The crossbar is searched upstream of the device. A failed search only means
                // there is no crossbar and is not treated as an error.
                hr = _captureGraphBuilder.FindInterface(FindDirection.UpstreamOnly, null,
                    _videoSource, typeof(IAMCrossbar).GUID, out obj);
                if (hr >= 0)
                {
                    _amCrossbar = (IAMCrossbar)obj;
                    DsUtility.SetCrossbarInputIndex(_amCrossbar, profile.VideoDeviceCrossbarIndex);
                }

                // The TV standard is applied only when the profile names one and the device
                // exposes the analog decoder interface. A failed set aborts the start.
                if (profile.VideoDeviceAnalogVideoStandard != AnalogVideoStandard.None)
                {
                    IAMAnalogVideoDecoder analogVideoDecoder = _videoSource as IAMAnalogVideoDecoder;
                    if (analogVideoDecoder != null)
                    {
                        hr = analogVideoDecoder.put_TVFormat(profile.VideoDeviceAnalogVideoStandard);
                        if (hr < 0)
                            this.ThrowEncoderException("IAMAnalogVideoDecoder.put_TVFormat failed.", hr);
                    }
                }

                // The three shared-file source interfaces are tried in order, and only the first
                // one supported receives the file name. An ISMSource is also given to a
                // MelledorSourceController profile controller.
                IBMPSource BMPSource = _videoSource as IBMPSource;
                if (BMPSource != null)
                {
                    hr = BMPSource.put_SharedFile(profile.VideoDeviceSharedFileName);
                    if (hr < 0)
                        this.ThrowEncoderException("IBMPSource.put_SharedFile failed.", hr);
                }
                else
                {
                    IYV12Source yv12Source = _videoSource as IYV12Source;
                    if (yv12Source != null)
                    {
                        hr = yv12Source.put_SharedFile(profile.VideoDeviceSharedFileName);
                        if (hr < 0)
                            this.ThrowEncoderException("IYV12Source.put_SharedFile failed.", hr);
                    }
                    else
                    {
                        ISMSource ismSource = _videoSource as ISMSource;
                        if (ismSource != null)
                        {
                            hr = ismSource.put_SharedFile(profile.VideoDeviceSharedFileName);
                            if (hr < 0)
                                this.ThrowEncoderException("ISMSource.put_SharedFile failed.", hr);

                            MelledorSourceController controller = profile.Controller as MelledorSourceController;
                            if (controller != null)
                            {
                                controller.ISMSource = ismSource;
                            }
                        }
                    }
                }
            }

            if (profile.AudioSourceType == SourceType.Device)
            {
                // The device name is reused as the filter's name in the graph.
                _audioSource =
                    DsUtility.GetAudioDeviceFilter(profile.AudioDevicePath, profile.AudioDeviceName);

                hr = _graphBuilder.AddFilter(_audioSource, profile.AudioDeviceName);
                if (hr < 0)
                    this.ThrowEncoderException("Failed to add audio device to graph.", hr);
            }
       }

       /// <summary>
       /// Filters held only in locals are released in the finally block once the graph has them.
       /// _tcpSender and _h264Encoder stay in fields because DestroyGraph and SetDataSaver use them
       /// later.
       /// </summary>
       private void BuildCapture(Profile profile)
       {
          IBaseFilter nullRenderer = null;
          IBaseFilter infTee = null;
          IBaseFilter h264Decoder = null;
          IBaseFilter smartTee = null;
          IBaseFilter tcpSender = null;
          IBaseFilter acmWrapper = null;
          IAMREncoder amrEncoder = null;
          int hr = 0;

          // The encoder output is fed into the TCP sender to send to the server.  When the output is rendered, it is also
          // split by an InfTee into the H264 decoder filter, a smart tee and a null renderer.
          //
          //   (Capture->) Encoder-->TcpSender
          try
          {
              // Build the TCP Sender filter.
              tcpSender = new V264TcpSender() as IBaseFilter;
              if (tcpSender == null)
                  this.ThrowEncoderException("Unable to create V264TcpSender.");

              _tcpSender = tcpSender as IV264TcpSender;
              if (_tcpSender == null)
                  this.ThrowEncoderException("Unable to get IV264TcpSender interface.");

              // Host and port come from the profile. Each sender setter below aborts the build
              // with an EncoderException on a negative result.
              hr = _tcpSender.put_V264TcpSenderParameters(profile.OutputServerHost, profile.OutputServerPort);
              if (hr < 0)
                  this.ThrowEncoderException(
                      String.Format("put_V264TcpSenderParameters({0}, {1}) failed.", profile.OutputServerHost,
                      profile.OutputServerPort), hr);

              // Stream info and id are sent only when the profile has a stream id. The credentials
              // come from SetDynamicUsernamePassword, so that method must be called before
              // StartCapture to take effect.
              if (!String.IsNullOrEmpty(profile.OutputStreamId))
              {
                  string streamId = profile.ConvertOutputStreamId();
                  
                  string streamInfo = 
                      String.Format("usr={0}&pass={1}", _dynamicUsername, _dynamicPassword);
                  Program.Log(String.Format("Set dynamic user: {0}", _dynamicUsername));

                  // Note: Server Username/Password information is set here, but only used if the stream is not already open and
                  // the new stream ID is sent to the server instead of a reuse.  The Username/Password information is not requested
                  // by the server until a new open stream is created.  Open stream request/reuse occurs when the Stream ID is changed
                  // and 'put_StreamId()' is called below.  If the stream ID is an existing, open stream, and a username and password
                  // is assigned to that stream, we don't want to wipe out the username or password while renewing the stream.
                  // An anonymous idle stream can't be closed and recreated with a username or password set, so we need to leave this
                  // information when recreating that stream!
                  hr = _tcpSender.put_StreamInfo(streamInfo);
                  if (hr < 0)
                      this.ThrowEncoderException(
                          String.Format("put_StreamInfo({0}) failed.", streamInfo), hr);

                  hr = _tcpSender.put_StreamId(streamId);
                  if (hr < 0)
                      this.ThrowEncoderException(
                          String.Format("put_StreamId({0}) failed.", streamId), hr);
              }

              // SSL use and server-certificate validation come from the profile.
              hr = _tcpSender.put_SSL(profile.OutputSSL);
              if (hr < 0)
                  this.ThrowEncoderException(
                      String.Format("put_SSL({0}) failed.", profile.OutputSSL), hr);

              hr = _tcpSender.put_SSLValidateServerCertificate(profile.OutputSSLValidateServer);
              if (hr < 0)
                  this.ThrowEncoderException(
                      String.Format("put_SSLValidateServerCertificate({0}) failed.", profile.OutputSSLValidateServer), hr);

              // A network interface is set only when the profile names one.
              if (!String.IsNullOrEmpty(profile.OutputNetworkInterface))
              {
                  hr = _tcpSender.put_NetworkInterface(profile.OutputNetworkInterface);
                  if (hr < 0)
                      this.ThrowEncoderException(
                          String.Format("put_NetworkInterface({0}) failed.", profile.OutputNetworkInterface), hr);
              }

              // Buffering, no-delay and UDP options come from local settings rather than the
              // profile.
              hr = _tcpSender.put_MaxBufferSeconds(Program.LocalSettings.MaxVideoBufferSeconds);
              if (hr < 0)
                  this.ThrowEncoderException(
                      String.Format("put_MaxBufferSeconds({0}) failed.", Program.LocalSettings.MaxVideoBufferSeconds), hr);

              hr = _tcpSender.put_NoDelay(Program.LocalSettings.NoDelay);
              if (hr < 0)
                  this.ThrowEncoderException(
                      String.Format("put_NoDelay({0}) failed.", Program.LocalSettings.NoDelay), hr);

              hr = _tcpSender.put_UseUDP(Program.LocalSettings.UseUDP);
              if (hr < 0)
                  this.ThrowEncoderException(
                      String.Format("put_UseUDP({0}) failed.", Program.LocalSettings.UseUDP), hr);

              // The status callback is registered before the filter joins the graph, so no status
              // report is missed once connections begin.
              hr = _tcpSender.SetCallback(this);
              if (hr < 0)
                  this.ThrowEncoderException("IV264TcpSender.SetCallback failed.", hr);

              // Always true here, so the sender is always offered as the graph's clock.
              bool setSyncSource = true;

              hr = _graphBuilder.AddFilter(tcpSender, "TCP Sender Filter.");
              if (hr < 0)
                  this.ThrowEncoderException("Failed to add V264TcpSender to graph.", hr);

              // The pass-through and push-to-talk interfaces come from the same sender object.
              // Both are required, and a missing one aborts the build.
              _passThrough = _tcpSender as IPassThrough3;
              if (_passThrough == null)
                  this.ThrowEncoderException("Unable to get IPassThrough3 interface.");

              hr = _passThrough.SetCallback(this);
              if (hr < 0)
                  this.ThrowEncoderException("IPassThrough.SetCallback failed.", hr);

                ///////////////////
                //PUSH TO TALK///
                //////////////////

                _pushToTalk = _tcpSender as IPushToTalk;
                if (_pushToTalk == null)
                    this.ThrowEncoderException("Unable to get IPushToTalk interface.");

                hr = _pushToTalk.SetCallback(this);
                if (hr < 0)
                    this.ThrowEncoderException("IPushToTalk.SetCallback failed.", hr);

                if (setSyncSource)
                {
                  IMediaFilter mediaFilter = _graphBuilder as IMediaFilter;
                  if (mediaFilter != null)
                  {
                     // The sender is offered as the graph's reference clock. If it does not
                     // implement IReferenceClock, null is passed.
                     hr = mediaFilter.SetSyncSource(tcpSender as IReferenceClock);
                     if (hr < 0)
                        this.ThrowEncoderException("SetSyncSource failed.", hr);
                  }
              }

              // The video branch is built only when AddSourceFilters added a video device.
              if (_videoSource != null)
              {
                  // Add H264 Encoder.
                  _h264Encoder = new H264Encoder() as IH264Encoder;
                  if (_h264Encoder == null)
                      this.ThrowEncoderException("Unable to create H264Encoder.");

                  H264EncoderParameters h264EncParams;
                  hr = _h264Encoder.get_H264EncoderParameters(out h264EncParams);
                  if (hr < 0)
                      this.ThrowEncoderException("IH264Encoder.get_H264EncoderParameters() failed.", hr);

                  h264EncParams.bitrate = profile.EncodingBitrate;
                  // The interval is truncated to whole milliseconds. For example, 30 fps gives
                  // 1000/30 = 33.3, stored as 33.
                  h264EncParams.frame_interval_ms = (int)(1000.0 / profile.EncodingFramerate);
                  // The SI interval is given in seconds. For example, 2.5 becomes 2500 ms.
                  h264EncParams.si_frame_interval_ms = (int)(1000.0 * profile.EncodingSIInterval);
                  h264EncParams.threads = profile.EncodingThreads;
                  h264EncParams.useIntelHW = Program.LocalSettings.IntelHWEncode;

                  // Codec 1 is chosen only when the profile's encoding mode is 1, Intel H.265
                  // support was detected and Intel hardware encoding is enabled. Any other
                  // combination gives 0.
                  int encType = (profile.EncodingMode == 1 
                                  && Program.IntelH265EncoderSupport && Program.LocalSettings.IntelHWEncode) ? 1 : 0;

                  h264EncParams.codec = encType;
                  hr = _h264Encoder.put_H264EncoderParameters(h264EncParams);
                  if (hr < 0)
                      this.ThrowEncoderException("IH264Encoder.put_H264EncoderParameters() failed.", hr);

                  // Re-applies the data saver choice to the freshly created encoder, because the
                  // DataSaver setter can only reach an encoder that already exists.
                  this.SetDataSaver(this._dataSaver);

                  H264ResizeParameters resizeParams;
                  hr = _h264Encoder.get_H264ResizeParameters(out resizeParams);
                  if (hr < 0)
                      this.ThrowEncoderException("IH264Encoder.get_H264ResizeParameters() failed.", hr);

                  // Resizing is left off, but the target size, algorithm and aspect flag are still
                  // written to the encoder.
                  resizeParams.resize = false;
                  resizeParams.resize_width = profile.EncodingWidth;
                  resizeParams.resize_height = profile.EncodingHeight;
                  resizeParams.resize_algorithm = (int)profile.EncodingScaleAlgorithm;
                  resizeParams.maintain_aspect_ratio = true;
                  hr = _h264Encoder.put_H264ResizeParameters(resizeParams);
                  if (hr < 0)
                      this.ThrowEncoderException("IH264Encoder.put_H264ResizeParameters() failed.", hr);

                  H264OverlayParameters overlayParams;
                  hr = _h264Encoder.get_H264OverlayParameters(out overlayParams);
                  if (hr < 0)
                      this.ThrowEncoderException("IH264Encoder.get_H264OverlayParameters() failed.", hr);

                  // The chained assignments store the overlay choice in the fields as well as in
                  // the parameters. DestroyGraph resets those fields.
                  overlayParams.Show = _showOverlayText = profile.EncodingShowOverlayText;
                  overlayParams.Type = _overlayTextType = profile.EncodingOverlayText;
                  overlayParams.Position = profile.EncodingOverlayPosition;
                  hr = _h264Encoder.put_H264OverlayParameters(overlayParams);
                  if (hr < 0)
                      this.ThrowEncoderException("IH264Encoder.put_H264OverlayParameters() failed.", hr);

                  hr = _graphBuilder.AddFilter(_h264Encoder as IBaseFilter, "H264 Encoder");
                  if (hr < 0)
                      this.ThrowEncoderException("Failed to add H264Encoder to graph.", hr);

                  // Connect video device to H264 Encoder.
                  if (profile.VideoSourceType == SourceType.Device)
                  {
                      // Only a device source is wired to the encoder here, through its capture
                      // pin.
                      hr = _captureGraphBuilder.RenderStream(PinCategory.Capture, MediaType.Video,
                          _videoSource, null, _h264Encoder as IBaseFilter);
                      if (hr < 0)
                          this.ThrowEncoderException("Video capture device is unavailable for capture.", hr);
                  }

                  // Tracks which filter feeds the sender: the encoder itself, or the InfTee when
                  // output rendering is on.
                  IBaseFilter encoderOutputFilter = _h264Encoder as IBaseFilter;

                  // With RenderOutput on, the chain is encoder to InfTee, InfTee to decoder,
                  // decoder to SmartTee, and SmartTee to null renderer. The InfTee also feeds the
                  // sender below.
                  if (RenderOutput)
                  {
                      // Connect encoder to InfTee for playback out.
                      infTee = new InfTee() as IBaseFilter;
                      if (infTee == null)
                          this.ThrowEncoderException("Unable to create play stream InfTee.");

                      hr = _graphBuilder.AddFilter(infTee, "Play Stream Splitter");
                      if (hr < 0)
                          this.ThrowEncoderException("Failed to add play stream InfTee to graph.", hr);

                      hr = _captureGraphBuilder.RenderStream(null, MediaType.Video, _h264Encoder, null, infTee);
                      if (hr < 0)
                          this.ThrowEncoderException("Failed to render H264Encoder/InfTee.", hr);

                      // Render InfTee out to H264 Decoder then to SmartTee.
                      encoderOutputFilter = infTee;
                      h264Decoder = new H264Decoder() as IBaseFilter;
                      if (h264Decoder == null)
                          this.ThrowEncoderException("Unable to create H264Decoder.");

                      hr = _graphBuilder.AddFilter(h264Decoder, "H264 Decoder");
                      if (hr < 0)
                          this.ThrowEncoderException("Failed to add H264Decoder to graph.", hr);

                      hr = _captureGraphBuilder.RenderStream(null, MediaType.Video, encoderOutputFilter, null, h264Decoder);
                      if (hr < 0)
                          this.ThrowEncoderException("Failed to render InfTee/H264Decoder.", hr);

                      smartTee = new SmartTee() as IBaseFilter;
                      if (smartTee == null)
                          this.ThrowEncoderException("Unable to create SmartTee.");

                      hr = _graphBuilder.AddFilter(smartTee, "Smart Tee");
                      if (hr < 0)
                          this.ThrowEncoderException("Failed to add SmartTee to graph.", hr);

                      hr = _captureGraphBuilder.RenderStream(null, MediaType.Video, h264Decoder, null, smartTee);
                      if (hr < 0)
                          this.ThrowEncoderException("Failed to render H264Decoder/SmartTee.", hr);

                      // Connect Decoder/SmartTee to null renderer source.
                      nullRenderer = new NullRenderer() as IBaseFilter;
                      if (nullRenderer == null)
                          this.ThrowEncoderException("Unable to create NullRenderer.");

                      hr = _graphBuilder.AddFilter(nullRenderer, "null renderer");
                      if (hr < 0)
                          this.ThrowEncoderException("Failed to add NullRenderer to graph.", hr);

                      // The null media type lets RenderStream connect whatever pin type the
                      // SmartTee offers.
                      hr = _captureGraphBuilder.RenderStream(null, null, smartTee, null, nullRenderer);
                      if (hr < 0)
                          this.ThrowEncoderException("Failed to render SmartTee/NullRenderer.", hr);
                  }

                  // The error text names InfTee or H264Encoder, depending on which filter is
                  // feeding the sender.
                  hr = _captureGraphBuilder.RenderStream(null, null, encoderOutputFilter, null, tcpSender);
                  if (hr < 0)
                      this.ThrowEncoderException(
                          String.Format("Failed to render play {0}/V264TcpSender.",
                          encoderOutputFilter != _h264Encoder as IBaseFilter ? "InfTee" : "H264Encoder"), hr);

                  // siEncoderOutputFilter is always the encoder here, so any error text from this
                  // second connection names H264Encoder.
                  IBaseFilter siEncoderOutputFilter = _h264Encoder as IBaseFilter;
                  if (tcpSender != null)
                  {
                      hr = _captureGraphBuilder.RenderStream(null, null, siEncoderOutputFilter, null, tcpSender);
                      if (hr < 0)
                          this.ThrowEncoderException(
                              String.Format("Failed to render {0}/V264TcpSender.",
                              siEncoderOutputFilter != _h264Encoder as IBaseFilter ? "SI InfTee" : "H264Encoder"), hr);
                  }
              }

              // Build Audio Capture Graph.
              if (_audioSource != null)
              {
                  // The ACM wrapper is optional. When it is null, RenderStream connects the audio
                  // device straight to the AMR encoder.
                  if (Program.LocalSettings.UseACMWrapper)
                  {
                      acmWrapper = new ACMWrapper() as IBaseFilter;
                      if (acmWrapper == null)
                          this.ThrowEncoderException("Unable to create ACMWrapper.");

                      hr = _graphBuilder.AddFilter(acmWrapper, "ACM Wrapper");
                      if (hr < 0)
                          this.ThrowEncoderException("Failed to add ACMWrapper to graph.", hr);
                  }

                  amrEncoder = new AMREncoder() as IAMREncoder;
                  if (amrEncoder == null)
                      this.ThrowEncoderException("Unable to create AMREncoder.");

                  // AMR mode and bitrate come from the profile, and a failed set aborts the build.
                  hr = amrEncoder.put_AMRMode(profile.AudioMode);
                  if (hr < 0)
                      this.ThrowEncoderException(String.Format("put_AMRMode({0}) failed.", profile.AudioMode), hr);

                  hr = amrEncoder.put_Bitrate(profile.AudioBitrate);
                  if (hr < 0)
                      this.ThrowEncoderException(String.Format("put_Bitrate({0}) failed.", profile.AudioBitrate), hr);

                  hr = _graphBuilder.AddFilter(amrEncoder as IBaseFilter, "AMR Encoder");
                  if (hr < 0)
                      this.ThrowEncoderException("Failed to add AMREncoder to graph.", hr);

                  // The buffer suggestion is made before RenderStream connects the pins, because
                  // IAMBufferNegotiation suggestions take effect at connection time. Its result is
                  // only logged.
                  this.SetAudioLatency(_audioSource, amrEncoder as IBaseFilter, Program.LocalSettings.AudioBufferMs);

                  // Connect audio device to AMR Encoder.
                  hr = _captureGraphBuilder.RenderStream(null, MediaType.Audio,
                      _audioSource, acmWrapper, amrEncoder as IBaseFilter);
                  if (hr < 0)
                      this.ThrowEncoderException(
                          String.Format("Failed to render Audio stream/{0}AMREncoder.",
                          (acmWrapper != null) ? "ACMWrapper/" : ""), hr);

                  // Called after connection only to log the buffer size actually negotiated. The
                  // return value is ignored.
                  GetAudioBufferSize(_audioSource);

                  if (tcpSender != null)
                  {
                      // Connect AMR Encoder to TCP Sender.
                      hr = _captureGraphBuilder.RenderStream(null, MediaType.Audio, amrEncoder as IBaseFilter, null, tcpSender);
                      if (hr < 0)
                          ThrowEncoderException("Failed to render AMREncoder/V264TcpSender.", hr);
                  }
              }

              IAMGraphStreams gs = _graphBuilder as IAMGraphStreams;
              if (gs != null)
              {
                  // Tells the graph to keep streams in sync using stream offsets. This runs only
                  // if the graph exposes the IAMGraphStreams interface.
                  hr = gs.SyncUsingStreamOffset(true);
                  if (hr < 0)
                      this.ThrowEncoderException("SyncUsingStreamOffset failed.", hr);
              }
          }
          finally
          {
              // Local references are dropped on both success and failure; the graph keeps its own
              // references to the filters it holds. tcpSender is only nulled, because _tcpSender
              // refers to the same object and DestroyGraph releases it.
              if (acmWrapper != null)
              {
                  System.Runtime.InteropServices.Marshal.ReleaseComObject(acmWrapper);
                  acmWrapper = null;
              }

              if (amrEncoder != null)
              {
                  System.Runtime.InteropServices.Marshal.ReleaseComObject(amrEncoder);
                  amrEncoder = null;
              }

              if (tcpSender != null)
              {
                  tcpSender = null;
              }

              if (nullRenderer != null)
              {
                  System.Runtime.InteropServices.Marshal.ReleaseComObject(nullRenderer);
                  nullRenderer = null;
              }

              if (infTee != null)
              {
                  System.Runtime.InteropServices.Marshal.ReleaseComObject(infTee);
                  infTee = null;
              }

              if (smartTee != null)
              {
                  System.Runtime.InteropServices.Marshal.ReleaseComObject(smartTee);
                  smartTee = null;
              }

              if (h264Decoder != null)
              {
                  System.Runtime.InteropServices.Marshal.ReleaseComObject(h264Decoder);
                  h264Decoder = null;
              }
          }
       }

       /// <summary>
       /// Returns false, with a log line, when any pin, interface or format is missing, and true
       /// only when the allocator suggestion succeeds. The requested time is clamped to 10–1000 ms:
       /// 2000 becomes 1000, and 5 becomes 10.
       /// </summary>
       private bool SetAudioLatency(IBaseFilter audioSource, IBaseFilter audioEncoder, int bufferSizeMilliSeconds)
       {
          int hr = 0;
          AMMediaType mt = null;
          AMMediaType[] mts = new AMMediaType[1];
          IPin audioSourcePin = null;
          IPin audioEncoderPin = null;
          IEnumMediaTypes enumMediaTypes = null;

          try
          {
              bufferSizeMilliSeconds = Math.Max(10, Math.Min(bufferSizeMilliSeconds, 1000));

              audioSourcePin = DsFindPin.ByCategory(audioSource,
                  PinCategory.Capture, 0);
              if (audioSourcePin == null)
              {
                  Program.Log("SetAudioLatency Capture pin not found");
                  return false;
              }

              IAMStreamConfig streamConfig = audioSourcePin as IAMStreamConfig;
              if (streamConfig == null)
              {
                  Program.Log("SetAudioLatency IAMStreamConfig not found");
                  return false;
              }

              IAMBufferNegotiation audioBufferNego = audioSourcePin as IAMBufferNegotiation;
              if (audioBufferNego == null)
              {
                  Program.Log("SetAudioLatency IAMBufferNegotiation not found");
                  return false;
              }

              hr = streamConfig.GetFormat(out mt);
              if (hr < 0)
              {
                  Program.Log(
                      String.Format("SetAudioLatency IAMStreamConfig.GetFormat returned {0} {1}", 
                          hr, DsError.GetErrorText(hr)));
                  return false;
              }

              // The source pin must report a WAVEFORMATEX format. Its byte rate is not used; the
              // encoder pin's format is.
              if (mt.formatType != FormatType.WaveEx)
              {
                  Program.Log(String.Format("SetAudioLatency Unexpected FormatType {0}", mt.formatType));
                  return false;
              }

              // The bytes-per-second figure comes from the first media type the AMR encoder's
              // input pin enumerates.
              audioEncoderPin = DsFindPin.ByDirection(audioEncoder, PinDirection.Input, 0);
              if (audioEncoderPin == null)
              {
                  Program.Log("SetAudioLatency Input pin not found");
                  return false;
              }

              // Get connection AM Media Type
              hr = audioEncoderPin.EnumMediaTypes(out enumMediaTypes);
              if (hr < 0)
              {
                  Program.Log(
                      String.Format("SetAudioLatency EnumMediaTypes returned {0} {1}", 
                          hr, DsError.GetErrorText(hr)));
                  return false;
              }

              hr = enumMediaTypes.Next(1, mts, IntPtr.Zero);
              if (hr < 0)
              {
                  Program.Log(
                      String.Format("SetAudioLatency Failed to get media type[0] {0} {1}", 
                          hr, DsError.GetErrorText(hr)));
                  return false;
              }

              if (mts[0].formatType != FormatType.WaveEx)
              {
                  Program.Log(String.Format("SetAudioLatency Unexpected FormatType {0}", mt.formatType));
                  return false;
              }

              // The size check ensures PtrToStructure never reads past the end of the format
              // block.
              if (mts[0].formatSize < System.Runtime.InteropServices.Marshal.SizeOf(typeof(WaveFormatEx)))
              {
                  Program.Log(String.Format("SetAudioLatency Unexpected formatSize {0}", mt.formatSize));
                  return false;
              }

              WaveFormatEx wfx = (WaveFormatEx)System.Runtime.InteropServices.Marshal.PtrToStructure(
                  mts[0].formatPtr, typeof(WaveFormatEx));

              AllocatorProperties props = new AllocatorProperties();
              props.cBuffers = -1;
              // Bytes = average bytes per second × ms / 1000. For example, 16000 bytes/s at 40 ms
              // gives 640. The other fields are -1, which leaves them to the allocator.
              props.cbBuffer = wfx.nAvgBytesPerSec * bufferSizeMilliSeconds / 1000;
              props.cbAlign = -1;
              props.cbPrefix = -1;
              hr = audioBufferNego.SuggestAllocatorProperties(props);
              Program.Log(
                  String.Format("SuggestAllocatorProperties {0}ms = {1} bytes, return = {2}", 
                      bufferSizeMilliSeconds, props.cbBuffer, hr));

              return (hr >= 0);
          }
          finally
          {
              // Runs on every exit path, including the early returns, freeing both media types and
              // releasing the enumerator and both pins.
              DsUtils.FreeAMMediaType(mt);
              DsUtils.FreeAMMediaType(mts[0]);
              if (enumMediaTypes != null)
                  System.Runtime.InteropServices.Marshal.ReleaseComObject(enumMediaTypes);
              if (audioEncoderPin != null)
                  System.Runtime.InteropServices.Marshal.ReleaseComObject(audioEncoderPin);
              if (audioSourcePin != null)
                  System.Runtime.InteropServices.Marshal.ReleaseComObject(audioSourcePin);
          }
       }

       /// <summary>
       /// Reads back the capture pin's allocator properties after connection, logs the buffer size
       /// or the error text, and releases the pin on every path.
       /// </summary>
       private bool GetAudioBufferSize(IBaseFilter audioSource)
       {
          int hr = 0;

          IPin pin = DsFindPin.ByCategory(audioSource, PinCategory.Capture, 0);
          if (pin == null)
          {
              Program.Log("GetAudioBufferSize Capture pin not found");
              return false;
          }

          IAMBufferNegotiation bufferNego = pin as IAMBufferNegotiation;
          if (bufferNego == null)
          {
              Program.Log("GetAudioBufferSize IAMBufferNegotiation not found");
              System.Runtime.InteropServices.Marshal.ReleaseComObject(pin);
              return false;
          }

          AllocatorProperties props = new AllocatorProperties();
          hr = bufferNego.GetAllocatorProperties(props);
          System.Runtime.InteropServices.Marshal.ReleaseComObject(pin);
          Program.Log(
              String.Format("GetAudioBufferSize {0}", (hr >= 0) ? 
                  String.Format("= {0} bytes", props.cbBuffer) : 
                  String.Format("{0} {1}", hr, DsError.GetErrorText(hr))));

          return (hr >= 0);
       }

        /// <summary>
        /// Creates the renderer selected in settings and adds it to the graph. With a window
        /// source, an EVR is configured through IMFGetService. Otherwise, if windowless rendering
        /// is enabled, VMR7 and then VMR9 are tried. If the display control cast fails, the
        /// obtained object is released and the exception rethrown.
        /// </summary>
        private void AddVideoRenderer(IGraphBuilder graphBuilder, IVideoWindowSource videoWindowSource, out IBaseFilter videoRenderer)
        {
            int hr = 0;

            // Create video renderer filter.
            videoRenderer = this.GetVideoRenderer();
            if (videoRenderer == null)
                this.ThrowEncoderException("Unable to create video renderer");

            hr = graphBuilder.AddFilter(videoRenderer, "Video Renderer");
            if (hr < 0)
                this.ThrowEncoderException("Unable to add video renderer to graph", hr);

            if (videoWindowSource != null)
            {
                // Configure video renderer.
                IMFGetService getService = videoRenderer as IMFGetService;
                if (getService != null)
                {
                    Object obj;

                    getService.GetService(MFServices.MR_VIDEO_RENDER_SERVICE, typeof(IMFVideoDisplayControl).GUID, out obj);
                    try
                    {
                        videoWindowSource.IMFVideoDisplayControl = (IMFVideoDisplayControl)obj;
                    }
                    catch
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);

                        throw;
                    }
                }
                else if (Program.LocalSettings.WindowlessRendering)
                {
                    IVMRFilterConfig renderConfig = videoRenderer as IVMRFilterConfig;
                    if (renderConfig != null)
                    {
                        hr = renderConfig.SetRenderingMode(VMRMode.Windowless);
                        if (hr < 0)
                            this.ThrowEncoderException("Failed to set rendering mode to VMRMode.Windowless", hr);

                        renderConfig.SetNumberOfStreams(1);

                        videoWindowSource.IVMRWindowlessControl = (IVMRWindowlessControl)videoRenderer;
                    }
                    else
                    {
                        IVMRFilterConfig9 renderConfig9 = videoRenderer as IVMRFilterConfig9;
                        if (renderConfig9 != null)
                        {
                            hr = renderConfig9.SetRenderingMode(VMR9Mode.Windowless);
                            if (hr < 0)
                                this.ThrowEncoderException("Failed to set rendering mode to VMR9Mode.Windowless", hr);

                            renderConfig9.SetNumberOfStreams(1);

                            videoWindowSource.IVMRWindowlessControl9 = (Melledor.Encoder.DirectShow.IVMRWindowlessControl9)videoRenderer;
                        }
                    }
                }
            }

            return;
        }

       /// <summary>
       /// Enhanced uses the EVR only when the OS major version is above 5, and the default renderer
       /// otherwise. Any exception while creating a renderer also falls back to the default
       /// renderer.
       /// </summary>
       private IBaseFilter GetVideoRenderer()
       {
          IBaseFilter videoRenderer = null;

          try
          {
              switch (Program.LocalSettings.VideoRenderer)
              {
                  case VideoRenderer.Enhanced:
                      videoRenderer = (System.Environment.OSVersion.Version.Major > 5) ?
                         (IBaseFilter)new EnhancedVideoRenderer() : new DirectShowLib.VideoRendererDefault() as IBaseFilter;
                      break;
                  case VideoRenderer.VMR9:
                      videoRenderer = new VideoMixingRenderer9() as IBaseFilter;
                      break;
                  case VideoRenderer.VMR7:
                      videoRenderer = new VideoMixingRenderer() as IBaseFilter;
                      break;
                  case VideoRenderer.Legacy:
                      videoRenderer = new DirectShowLib.VideoRenderer() as IBaseFilter;
                      break;
                  case VideoRenderer.Default:
                  default:
                      videoRenderer = new DirectShowLib.VideoRendererDefault() as IBaseFilter;
                      break;
              }
          }
          catch
          {
              videoRenderer = new DirectShowLib.VideoRendererDefault() as IBaseFilter;
          }

          return videoRenderer;
       }

       /// <summary>
       /// Turns off auto-show, makes the window a clipped child, shows it, and only then hands it
       /// to the source. Any failed step throws before the source receives the window.
       /// </summary>
       private void ConfigureVideoWindow(IVideoWindowSource source, IVideoWindow videoWindow)
       {
          int hr = 0;

          hr = videoWindow.put_AutoShow(OABool.False);
          if (hr < 0)
             this.ThrowEncoderException("Failed to IVideoWindow.put_Autoshow failed", hr);

          hr = videoWindow.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipChildren | WindowStyle.ClipSiblings);
          if (hr < 0)
             this.ThrowEncoderException("Failed to IVideoWindow.put_WindowStyle failed", hr);

          hr = videoWindow.put_Visible(OABool.True);
          if (hr < 0)
             this.ThrowEncoderException("Failed to IVideoWindow.put_Visible failed", hr);

          source.IVideoWindow = videoWindow;
       }

        /// <summary>
        /// Passes 0, so CreateExceptionForHR returns null and the EncoderException has no inner
        /// exception.
        /// </summary>
        private void ThrowEncoderException(String message)
        {
            this.ThrowEncoderException(message, 0);
        }

       /// <summary>
       /// Always throws, so callers can treat the call as the end of their current path.
       /// </summary>
       private void ThrowEncoderException(String message, int hr)
       {
          throw new EncoderException(message, this.CreateExceptionForHR(hr));
       }

        /// <summary>
        /// Returns null for non-negative results. Otherwise it returns a COMException carrying the
        /// HRESULT and DsError's text, or an empty message when no text is available.
        /// </summary>
        public Exception CreateExceptionForHR(int hr)
        {
            if (hr >= 0)
                return null;

            string message;
            message = DsError.GetErrorText(hr);

            return new System.Runtime.InteropServices.COMException(message != null ? message : "", hr);
        }


        /// <summary>
        /// Input and output are both set to the profile's device size, whatever canRenderPreview
        /// says. The finally block frees the media type and releases the pin if set.
        /// </summary>
        private void UpdateVideoDimensions(Profile profile, bool canRenderPreview)
       {
          IPin pin = null;
          AMMediaType mediaType = new AMMediaType();

          try
          {
              // Input and output dimensions are the same.
              this.SetVideoDimensions(profile.VideoDeviceWidth, profile.VideoDeviceHeight, profile.VideoDeviceWidth, profile.VideoDeviceHeight);
          }
          finally
          {
             DsUtils.FreeAMMediaType(mediaType);

             if (pin != null)
             {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(pin);
                pin = null;
             }
          }
       }

       /// <summary>
       /// Reads the BITMAPINFOHEADER from a VideoInfo or MpegVideo block, or from a VideoInfo2 or
       /// Mpeg2Video block, but only when formatSize covers the whole header structure. Any other
       /// format throws, so a normal return always carries a header.
       /// </summary>
       private BitmapInfoHeader GetBitmapInfoHeader(AMMediaType mt)
       {
          BitmapInfoHeader bmiHeader = null;

          if ((mt.formatType.Equals(FormatType.VideoInfo) ||
             mt.formatType.Equals(FormatType.MpegVideo)) &&
             mt.formatSize >= System.Runtime.InteropServices.Marshal.SizeOf(typeof(VideoInfoHeader)))
          {
             VideoInfoHeader vih = new VideoInfoHeader();
             System.Runtime.InteropServices.Marshal.PtrToStructure(mt.formatPtr, vih);
             bmiHeader = vih.BmiHeader;
          }
          else if ((mt.formatType.Equals(FormatType.VideoInfo2) ||
             mt.formatType.Equals(FormatType.Mpeg2Video)) &&
             mt.formatSize >= System.Runtime.InteropServices.Marshal.SizeOf(typeof(VideoInfoHeader2)))
          {
             VideoInfoHeader2 vih2 = new VideoInfoHeader2();
             System.Runtime.InteropServices.Marshal.PtrToStructure(mt.formatPtr, vih2);
             bmiHeader = vih2.BmiHeader;
          }
          else
          {
            ThrowEncoderException("Unexpected video format type.");
          }

          return bmiHeader;
       }

        /// <summary>
        /// Raises VideoDimensionsChanged only when at least one of the four values differs. For
        /// example, setting 0,0,0,0 twice raises it at most once.
        /// </summary>
        private void SetVideoDimensions(int inputWidth, int inputHeight, int outputWidth, int outputHeight)
        {
           bool raiseEvent =
              (_inputVideoWidth != inputWidth ||
               _inputVideoHeight != inputHeight ||
               _outputVideoWidth != outputWidth ||
               _outputVideoHeight != outputHeight);

           _inputVideoWidth = inputWidth;
           _inputVideoHeight = inputHeight;
           _outputVideoWidth = outputWidth;
           _outputVideoHeight = outputHeight;

           if (raiseEvent)
           {
              this.OnVideoDimensionsChanged(
                 new VideoDimensionsEventArgs(inputWidth, inputHeight, outputWidth, outputHeight));
           }
        }

        /// <summary>
        /// Reads FilterExclusions.xml from the assembly's directory and upper-cases each
        /// /filters/filter entry. A missing or malformed file leaves the list empty, or holding
        /// whatever was read before the error.
        /// </summary>
        private void LoadFilterExclusionList()
        {
            _filterExclusionList = new List<string>();
            try
            {
                string filename = String.Format("{0}\\FilterExclusions.xml", 
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                Program.Log(String.Format("Loading exclusion list ({0})", filename));
                XmlDocument doc = new XmlDocument();
                doc.Load(filename);
                foreach (XmlNode node in doc.SelectNodes("/filters/filter"))
                {
                    Program.Log(String.Format("Adding {0} to exclusion list", node.InnerText.ToUpper()));
                    _filterExclusionList.Add(node.InnerText.ToUpper());
                }
            }
            catch
            {
            }
        }

        #endregion

        #region IV264TcpSenderCB implementation.
        /// <summary>
        /// Called by the sender. Both fields are updated, and a single ServerStatusChanged is
        /// raised if either changed. Returning 0 reports success to the caller.
        /// </summary>
        public int Status(ConnectionStatus connectionStatus, SendStatus sendStatus)
        {
            bool raised = (this.ConnectionStatus != connectionStatus) || (this.SendStatus != sendStatus);

            this.ConnectionStatus = connectionStatus;
            this.SendStatus = sendStatus;

            if (raised)
            {
                this.OnServerStatusChanged(this, new ServerStatusEventArgs(connectionStatus, sendStatus));
            }

            return 0;
        }
        #endregion

        #region IPassThroughCB implementation.
        /// <summary>
        /// Copies the whole array before raising, because handlers run later on the UI thread and
        /// must not share the buffer the native side passed in.
        /// </summary>
        int IPassThroughCB.MessageReceived(byte[] message, int messageLength)
        {
            if (message != null)
            {
                byte[] payload = new byte[message.Length];
                System.Buffer.BlockCopy(message, 0, payload, 0, message.Length);
                this.OnMessageReceived(this, new MessageEventArgs(payload));
            }

            return 0;
        }
        #endregion

        #region IAMGraphBuilderCallback implementation.

        /// <summary>
        /// Returns 0 to accept every filter the graph creates.
        /// </summary>
        public int CreatedFilter(IBaseFilter pFil)
        {
            // Not used
            return 0;
        }

        /// <summary>
        /// Rejects a filter during intelligent connect by returning -1 when its upper-cased moniker
        /// display name contains any exclusion entry. Any exception is logged and the filter is
        /// accepted.
        /// </summary>
        public int SelectedFilter(System.Runtime.InteropServices.ComTypes.IMoniker pMon)
        {
            try
            {
                if (_filterExclusionList != null)
                {
                    string filterName;
                    pMon.GetDisplayName(null, null, out filterName);
                    foreach (string s in _filterExclusionList)
                    {
                        if (filterName.ToUpper().Contains(s))
                        {
                            Program.Log(String.Format("Encoder.SelectedFilter() Excluding filter {0}", filterName));
                            return -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Log("Encoder.SelectedFilter() " + ex.Message);
            }
            return 0;
        }
        #endregion

        #region IPushToTalkCB implementation
        /// <summary>
        /// Returns 0 and ignores the codec value.
        /// </summary>
        public int Init(byte codec)
        {
            // Not used
            return 0;
        }

        /// <summary>
        /// Forwards every push-to-talk status to the UI thread, without checking for changes.
        /// </summary>
        public int Status(PushToTalkStatus pStatus)
        {
            this.OnPTTStatus(this, new PTTStatusEventArgs(pStatus));
            return 0;
        }

        /// <summary>
        /// Same copy-then-marshal handling as the pass-through message callback, but it raises
        /// PTTMessageReceived.
        /// </summary>
        int IPushToTalkCB.MessageReceived(byte[] message, int messageLength)
        {
            if (message != null)
            {
                byte[] payload = new byte[message.Length];
                System.Buffer.BlockCopy(message, 0, payload, 0, message.Length);
                this.OnPTTMessageReceived(this, new MessageEventArgs(payload));
            }

            return 0;
        }

        #endregion

        /// <summary>
        /// The stored values are used only by the next BuildCapture, and only when the profile has
        /// a stream id.
        /// </summary>
        internal void SetDynamicUsernamePassword(string username, string password)
        {
            _dynamicUsername = username;
            _dynamicPassword = password;
        }

       /// <summary>
       /// Set once in the constructor from the shared counter.
       /// </summary>
       private int _encoderInstanceId = 0;
       private int _inputVideoWidth = 0;
       private int _inputVideoHeight = 0;
       private int _outputVideoWidth = 0;
       private int _outputVideoHeight = 0;
       /// <summary>
       /// Owner control that supplies the UI thread for events and the window handle for graph
       /// notifications.
       /// </summary>
       private Control _parent = null;

       private bool _disposed = false;

       /// <summary>
       /// All three start in the idle state that DestroyGraph also restores.
       /// </summary>
       private EncoderStatus _encoderStatus = EncoderStatus.Stopped;
       private ConnectionStatus _connectionStatus = ConnectionStatus.Disconnected;
       private SendStatus _sendStatus = SendStatus.StopSending;

       /// <summary>
       /// The control, event and position fields are interfaces of the same graph object created in
       /// CreateGraph.
       /// </summary>
       private IGraphBuilder _graphBuilder = null;
       private IMediaControl _mediaControl = null;
       private IMediaEventEx _mediaEventEx = null;
       private IMediaPosition _mediaPosition = null;
       private ICaptureGraphBuilder2 _captureGraphBuilder = null;
        private DsROTEntry _dsROTEntry = null;

        private IBaseFilter _videoSource = null;
        private IBaseFilter _audioSource = null;
        private IAMCrossbar _amCrossbar = null;
        private IBaseFilter _fileInfTee = null;
        /// <summary>
        /// Interface views of the one sender filter created in BuildCapture. Only _tcpSender is
        /// used to release the object.
        /// </summary>
        private IV264TcpSender _tcpSender = null;
        private IPassThrough3 _passThrough = null;
        private IPushToTalk _pushToTalk = null;
        private IH264Encoder _h264Encoder = null;
        private IBaseFilter _previewRenderer = null;

        private IObjectWithSite _objWithSite = null;

        /// <summary>
        /// Sent as stream info on the next capture build that has a stream id.
        /// </summary>
        private string _dynamicUsername = "";
        private string _dynamicPassword = "";

        private bool _showOverlayText = false;
        private OverlayText _overlayTextType = OverlayText.DateTime;

        /// <summary>
        /// Stored preference, applied again on every new encoder even if pushing it to a live
        /// encoder failed.
        /// </summary>
        private bool _dataSaver = false;

        /// <summary>
        /// Upper-cased name fragments that SelectedFilter matches against filter display names. The
        /// constructor replaces this list.
        /// </summary>
        private List<string> _filterExclusionList = new List<string>();
    }
}
