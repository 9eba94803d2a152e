/*
 * Drives the main window's status strip through three WinForms timers created in the constructor.
 * The build/run label shows plain status text, temporary text restored after 3 s, and blinking
 * warnings. The graphics label shows the zoom as a percentage. The message-pane button blinks in
 * the colour of the most significant unread message type until OnMessageRead is called. Public
 * handlers may be called from worker threads: label writes go through setBuildRunText and
 * setGraphicsText, which marshal onto the status strip's thread, and timer starts and stops are
 * marshalled the same way where needed.
 */
using Sumo.Logic;
using Sumo.Support.Conversion;
using Sumo.Support.EventArguments;
using System;
using System.Windows.Forms;
using Sumo.Logic.Projects;

namespace Sumo.GUI.Main {
    class StatusBarMgr {
        StatusStrip _parent;

        ToolStripStatusLabel _buildRun, _graphics;
        ToolStripSplitButton _messagePane;

        String _warningtext = "";
        Timer tm_warning;
        Timer tm_temporal;
        /// <summary>
        /// Remaining warning-blink ticks; 0 or less means no blink is running.
        /// </summary>
        int _blinktime;
        /// <summary>
        /// Label text saved before a temporary message, restored when tm_temporal fires.
        /// </summary>
        String _oldtext = "";

        Timer tm_messagepaneblink;
        /// <summary>
        /// Toggled on each blink tick; true shows the coloured icon, false shows the plain one.
        /// </summary>
        bool _messagePaneState;
        /// <summary>
        /// Most significant message type since blinking started, compared by enum order.
        /// </summary>
        BasicErrorTypes _blinkStatus = BasicErrorTypes.Fix;
        object _objectid = null;
        IAsyncResult _endinvoke = null;

        public object ObjectID {
            get {
                return _objectid;
            }
            set {
                _objectid = value;
            }
        }
        /// <summary>
        /// Intervals are 200 ms for warning blinks, 3 s for temporary text and 500 ms for the
        /// message pane; no timer is started here.
        /// </summary>
        public StatusBarMgr(StatusStrip parent,
            ToolStripStatusLabel buildRun,
            ToolStripStatusLabel graphics,
            ToolStripSplitButton messagePane) {

            this._parent = parent;
            this._buildRun = buildRun;
            this._graphics = graphics;
            this._messagePane = messagePane;

            tm_warning = new System.Windows.Forms.Timer();
            tm_warning.Interval = 200;
            tm_warning.Tick += tm_warning_Tick;

            tm_temporal = new System.Windows.Forms.Timer();
            tm_temporal.Interval = 3000;
            tm_temporal.Tick += tm_temporal_Tick;

            tm_messagepaneblink = new System.Windows.Forms.Timer();
            tm_messagepaneblink.Interval = 500;
            tm_messagepaneblink.Tick += tm_messagepaneblink_Tick;
        }

        /// <summary>
        /// Alternates every 500 ms between the coloured and plain icon, a full cycle per second;
        /// Fix and Main share the green icon.
        /// </summary>
        void tm_messagepaneblink_Tick(object sender, EventArgs e) {
            _messagePaneState = !_messagePaneState;

            if ( _messagePaneState ) {
                switch ( _blinkStatus ) {
                    case BasicErrorTypes.Error:
                    _messagePane.Image = Properties.Resources.msgpane_new;
                    break;
                    case BasicErrorTypes.Fix:
                    _messagePane.Image = Properties.Resources.msgpane_new_green;
                    break;
                    case BasicErrorTypes.Info:
                    _messagePane.Image = Properties.Resources.msgpane_new_blue;
                    break;
                    case BasicErrorTypes.Warning :
                    _messagePane.Image = Properties.Resources.msgpane_new_yellow;
                    break;
                    case BasicErrorTypes.Main :
                    _messagePane.Image = Properties.Resources.msgpane_new_green;
                    break;
                }
            }
            else {
                _messagePane.Image = Properties.Resources.msgpane;
            }
        }

        /// <summary>
        /// One-shot: the saved text is restored and the timer is stopped, so it fires only once per
        /// temporary message.
        /// </summary>
        void tm_temporal_Tick(object sender, EventArgs e) {
            setBuildRunText(_oldtext);
            tm_temporal.Stop();
        }


        /// <summary>
        /// Marshalled synchronously. The first message while not blinking starts the blink with its
        /// own type; later messages only raise the type when theirs compares greater, so an earlier
        /// higher type keeps its colour.
        /// </summary>
        public void OnMessageArrived(object sender, MessageBroadcasterArgs e) {
            if ( _parent.InvokeRequired ) {
                _parent.Invoke(new MethodInvoker(() => {
                    OnMessageArrived(sender, e);
                }));
                return;
            }

            if (!tm_messagepaneblink.Enabled) {
                tm_messagepaneblink.Enabled = true;

                _blinkStatus = e.Message.MessageType;
            } else {
                if ( _blinkStatus < e.Message.MessageType ) {
                    _blinkStatus = e.Message.MessageType;
                }
            }
        }

        /// <summary>
        /// Stops blinking and shows the plain icon; the next message restarts blinking with its own
        /// type.
        /// </summary>
        public void OnMessageRead() {
            tm_messagepaneblink.Enabled = false;
            _messagePane.Image = Properties.Resources.msgpane;
        }


        /// <summary>
        /// Status text replaces the label and cancels any pending restore. StatusTemp saves the
        /// current text only when no temporary timer is running, so chained messages restore the
        /// text from before the first one. Example: label "Ready", temp A saves "Ready", and temp B
        /// 1 s later restarts the 3 s countdown; 3 s after B the label shows "Ready".
        /// </summary>
        public void BroadcastHandler(object sender, TextBroadcasterArgs e) {
            if (e.BroadCastType == BroadCastType.Status) {
                StopTemporalTimer();
                setBuildRunText(e.Message);
            }
            else if (e.BroadCastType == BroadCastType.StatusTemp) {
                if ( !tm_temporal.Enabled ) {
                    _oldtext = _buildRun.Text;
                } else {
                    StopTemporalTimer();
                }
                setBuildRunText(e.Message);
                StartTemporalTimer();
            }
        }

        /// <summary>
        /// The timer is stopped on the status strip's thread when called from another thread.
        /// </summary>
        void StopTemporalTimer() {
            if ( _parent.InvokeRequired ) {
                _parent.Invoke(new MethodInvoker(() => {
                    tm_temporal.Stop();
                }));
                return;
            }
            tm_temporal.Stop();
        }

        void StartTemporalTimer() {
            if ( _parent.InvokeRequired ) {
                _parent.Invoke(new MethodInvoker( () => {
                    tm_temporal.Start();
                }));
                return;
            }
            tm_temporal.Start();
        }

        /// <summary>
        /// Build, model and unload events each show one fixed translated status text.
        /// </summary>
        public void OnBuildStarted(object sender, EventArgs e) {
            setBuildRunText(LanguageSupport.Instance().Translate("@TR_STATUS_BUILDSTARTED"));
        }

        public void OnBuildFinished(object sender, BuildFinishedArgs e) {
            setBuildRunText(LanguageSupport.Instance().Translate("@TR_STATUS_BUILDFINISHED"));
        }

        public void OnBuildError(object sender, BuildErrorArgs e) {
            setBuildRunText(LanguageSupport.Instance().Translate("@TR_STATUS_BUILDFAIL"));
        }

        public void OnBuildAborted(object sender, EventArgs e) {
            setBuildRunText(LanguageSupport.Instance().Translate("@TR_STATUS_BUILDABORT"));
        }

        public void AfterModelInitialized(object sender, ModelLoadedArgs e)
        {
            if (e.Success) {
                setBuildRunText(LanguageSupport.Instance().Translate("@TR_STATUS_MODELLOADED"));
            } else {
                setBuildRunText(LanguageSupport.Instance().Translate("@TR_STATUS_MODELLOADFAIL"));
            }

        }

        public void OnModelUnloaded(object sender, EventArgs e)
        {
            setBuildRunText(LanguageSupport.Instance().Translate("@TR_STATUS_DEFAULT"));
        }

        public void OnZoomChanged ( object sender, FloatEventArgs e ) {
            doSetZoom(e.Value);
        }

        public void SetZoom(float zoom) {
            doSetZoom(zoom);
        }

        /// <summary>
        /// The factor is shown as a whole percentage: 1.25 gives "125" and 0.333 gives "33".
        /// </summary>
        void doSetZoom(float zoom) {
            setGraphicsText(
                LanguageSupport.Instance().Translate(
                "@TR_STATUS_ZOOM", (zoom*100).ToString("0")));
        }

        public void OnWarningText(object sender, StringEventArgs e) {
            doWarningText(e.Message);
        }

        /// <summary>
        /// The timer starts only if no blink is running; a warning during a blink replaces the text
        /// and resets the count to 12. The exclamation sound plays on every call.
        /// </summary>
        void doWarningText(String text) {
            if ( _blinktime <= 0) {
                tm_warning.Interval = 200;
                tm_warning.Start();
            }

            _warningtext = text;
            _blinktime = 12; // lass es für mindestens so lange blinken

            setBuildRunText(_warningtext);
            System.Media.SystemSounds.Exclamation.Play();
        }

        /// <summary>
        /// 12 ticks at 200 ms last 2.4 s: odd counts blank the label and even counts show the text,
        /// ending at 0 with the warning left visible.
        /// </summary>
        void tm_warning_Tick(object sender, EventArgs e) {
            _blinktime--;
            setBuildRunText(( _blinktime % 2 == 0)?_warningtext : "");
            if ( _blinktime <= 0 ) {
                tm_warning.Stop(); // dann hör auf mit dem blinken
            }
        }


        /// <summary>
        /// Text over 200 characters is cut to 200 plus " ...", and "&amp;" is doubled because tool
        /// strip items treat a single one as a mnemonic marker. A previous queued update is waited
        /// for first, so updates apply in order; off the UI thread the new text is queued
        /// asynchronously.
        /// </summary>
        private void setBuildRunText(string text) {
            if ( text.Length > 200 ) {
                text = text.Substring(0,200) + " ...";
            }

            text = text.Replace("&", "&&");

            if ( _endinvoke != null ) {
                _parent.EndInvoke( _endinvoke );
                _endinvoke = null;
            }

            if ( _parent.InvokeRequired ) {
                _endinvoke = _parent.BeginInvoke(new MethodInvoker(() => {
                    _buildRun.Text = text;
                }));
                return;
            }
            
            _buildRun.Text = text;
        }
        /// <summary>
        /// Unlike the build/run label, the graphics label is updated with a blocking Invoke.
        /// </summary>
        private void setGraphicsText(string text) {
            if ( _parent.InvokeRequired ) {
                _parent.Invoke(new MethodInvoker (() => {
                    _graphics.Text = text;
                }));
                return;
            }

            _graphics.Text = text;
        }
    }
}
