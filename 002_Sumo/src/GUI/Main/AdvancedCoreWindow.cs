/*
 * A console-like window for a SumoCore: it shows core messages and outgoing commands with
 * timestamps in a read-only rich text box, and sends the text typed into the bottom box when Enter
 * is pressed. Init moves the two event subscriptions from any previous core to the new one and
 * fills the hierarchy tree. Events raised off the UI thread are marshalled onto it while the
 * window is visible; while it is hidden, the text is collected in _storedmessages and appended
 * when it becomes visible again. Sent commands go into a doubly linked history that the Up and
 * Down keys walk. Closing by the user only hides the window.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Sumo.Engine;
using Sumo.GUI.Basic.VariableTrees;
using Sumo.Support.EventArguments;

namespace Sumo.GUI.Main {
    class CommandSent {
        public string Command;
        public CommandSent Next;
        public CommandSent Prev;
    }
    /// <summary>
    /// Curr null means "not browsing"; Prev then starts at End and Next at Start. Stepping past
    /// either end returns "" and resets Curr to null. With history a, b, c, repeated Up gives c, b,
    /// a, "", then c again.
    /// </summary>
    class CommandList {

        public CommandSent Start;
        public CommandSent End;
        public CommandSent Curr;

        public void Add( string command ) {
            CommandSent cs = new CommandSent();
            cs.Command = command;
            if ( End == null ) {
                Start = cs;
                End = cs;
            }
            else {
                End.Next = cs;
                cs.Prev = End;
                End = cs;
            }
            // Each new command ends any browsing, so the next Up starts from the newest entry.
            Curr = null;
        }
        public string Prev() {
            if ( Curr == null ) {
                Curr = End;
            }
            else {
                Curr = Curr.Prev;
            }

            if ( Curr == null ) {
                return "";
            }

            return Curr.Command;
        }
        public string Next() {
            if ( Curr == null ) {
                Curr = Start;
            }
            else {
                Curr = Curr.Next;
            }

            if ( Curr == null ) {
                return "";
            }

            return Curr.Command;
        }
    }

    partial class AdvancedCoreWindow : Form {

        SumoCore           _core;
        /// <summary>
        /// Both handler delegates are kept in fields so that DisconnectFromCore removes the same
        /// instances that Init added.
        /// </summary>
        EventHandler<StringEventArgs> _core_messages;
        EventHandler<StringEventArgs> _core_commands;
        CommandList        _commands    = new CommandList();
        /// <summary>
        /// Result of the last BeginInvoke; EndInvoke on it blocks until that queued call has run
        /// before another one is queued.
        /// </summary>
        IAsyncResult       _endinvoke   = null;
        /// <summary>
        /// Text collected while the window is hidden, appended to the box when it becomes visible.
        /// </summary>
        string             _storedmessages = "";

        public AdvancedCoreWindow() {
            InitializeComponent();

            _core_messages = new EventHandler<StringEventArgs>(core_CoreMessages);
            _core_commands = new EventHandler<StringEventArgs>(core_Commands);
        }

        /// <summary>
        /// Subscriptions change only when a different core is passed, and null just detaches; the
        /// tree is refilled on every call, synchronously on the UI thread.
        /// </summary>
        public void Init(SumoCore core) {
            if ( core != _core ) { 
                DisconnectFromCore();

                _core = core;
                if ( core != null ) {
                    _core.CoreMessages          +=  _core_messages;
                    _core.BeforeCommandSent     +=  _core_commands;
                }                    
            }

            if ( this.InvokeRequired ) {
                this.Invoke(new MethodInvoker(() => {
                    sht.FillData(core);

                }));
                return;
            }

            sht.FillData(core);
        }

        /// <summary>
        /// Off the UI thread, this waits for any previously queued call, queues itself
        /// asynchronously and returns without waiting.
        /// </summary>
        public void Clear() {
            if ( this.InvokeRequired ) {
                if ( _endinvoke != null ) {
                    this.EndInvoke(_endinvoke);
                }
                _endinvoke = this.BeginInvoke(new MethodInvoker(() => {
                    Clear();
                }));
                return;
            }

            rtb.Text = "";
            sht.Clear();
        }

        private void DisconnectFromCore() {
            if ( _core != null ) {
                _core.CoreMessages      -=  _core_messages;
                _core.BeforeCommandSent -=  _core_commands;
                _core = null;
            }
        }


        /// <summary>
        /// Marshalling happens only while visible; a hidden window handles the event on the calling
        /// thread and writes only to the buffer, touching no control.
        /// </summary>
        void core_CoreMessages(object sender, StringEventArgs e) {
            if(this.IsDisposed) {
                return;
            }
            if ( this.Visible && rtb.InvokeRequired ) {
                if ( _endinvoke != null ) {
                    this.EndInvoke(_endinvoke);
                }
                _endinvoke = this.BeginInvoke(new MethodInvoker(() => {
                    core_CoreMessages(sender, e);
                }));
                return;
            }

            // The message is split on '#', empty pieces are dropped, and each piece becomes its
            // own line with the same timestamp: "a##b" gives "[t] : a" and "[t] : b".
            string[] message = e.Message.Split("#".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            StringBuilder text = new StringBuilder();
            var dstring = DateTime.Now.ToLongTimeString();
            foreach ( string msg in message ) {
                text.Append("[");
                text.Append(dstring);
                text.Append("] : ");
                text.Append(msg);
                text.Append(Environment.NewLine);
            }

            if ( this.Visible ) {
                rtb.Text += text.ToString();
                // The view scrolls to the end only when the user has no text selected, so a
                // selection in progress is not disturbed.
                if ( rtb.SelectionLength == 0 ) {
                    rtb.SelectionStart = rtb.Text.Length;
                    rtb.ScrollToCaret();
                }
            }else {
                lock( _storedmessages ) { 
                    _storedmessages += text.ToString();
                }
            }

        }


        /// <summary>
        /// Unlike core messages, commands are marshalled with a blocking Invoke, and each line uses
        /// "&gt;" instead of ":" to mark outgoing text.
        /// </summary>
        void core_Commands(object sender, StringEventArgs e) {
            if ( this.Visible && rtb.InvokeRequired ) {
                this.Invoke(new MethodInvoker( () => {
                    core_Commands(sender, e);
                }));
                return;
            }

            var dstring = DateTime.Now.ToLongTimeString();
            if ( this.Visible ) {
                rtb.Text += string.Format("[{0}] > {1}\n", dstring, e.Message);
                if ( rtb.SelectionLength == 0 ) {
                    rtb.SelectionStart = rtb.Text.Length;
                    rtb.ScrollToCaret();
                }
            }
            else {
                lock ( _storedmessages ) {
                    _storedmessages += string.Format("[{0}] > {1}\n", dstring, e.Message);
                }
            }
        }

        /// <summary>
        /// Only a close requested by the user is cancelled and turned into Hide, which keeps the
        /// core subscriptions and buffer alive for reopening; other close reasons proceed.
        /// </summary>
        private void AdvancedCoreWindow_FormClosing(object sender, FormClosingEventArgs e) {
            if ( e.CloseReason != CloseReason.UserClosing ) {
                return;
            }
            e.Cancel    = true;
            this.Hide();
        }

        /// <summary>
        /// Enter records the text in the history, sends it to the core and clears the box; Handled
        /// stops the carriage return being processed further by the text box.
        /// </summary>
        private void tb_KeyPress(object sender, KeyPressEventArgs e) {
            if ( e.KeyChar == '\r' ) {
                _commands.Add(tb.Text);
                _core.CSumo_Command_Send(tb.Text);
                tb.Text = "";
                e.Handled = true;
            }
        }

        /// <summary>
        /// Up and Down are intercepted before the text box handles them, but only while it has
        /// focus; the base call still processes the key.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            if ( tb.Focused ) {
                if ( Keys.Up == keyData ) {
                    tb.Text = _commands.Prev();
                }
                else if ( Keys.Down == keyData ) {
                   tb.Text = _commands.Next();
                }
            }
            return base.ProcessCmdKey(ref msg,keyData);
        }

        /// <summary>
        /// On becoming visible, the buffered text is flushed into the box, any selection is
        /// dropped, and the view scrolls to the end.
        /// </summary>
        private void AdvancedCoreWindow_VisibleChanged(object sender, EventArgs e) {
            if ( this.Visible == true && string.IsNullOrEmpty(_storedmessages) == false ) {
                lock ( _storedmessages ) {
                    rtb.Text += _storedmessages;
                    _storedmessages = "";
                }
                rtb.SelectionLength = 0;
                rtb.SelectionStart = rtb.Text.Length;
                rtb.ScrollToCaret();
            }
        }
    }
}
