/*
 * Abstract base control for chart output tabs that wires up drag and drop, optional scrollbars and
 * redraw suspension, and leaves the chart behaviour to subclasses. The constructor routes
 * DragEnter and DragOver to EnableDrop and DragDrop to ExecuteDrop, so each subclass decides what
 * it accepts and how it inserts it. ShowScrollbars shows or hides the bottom strip holding hbar
 * and the right-docked vbar, and adjusts padding to match. StartUpdate and StopUpdate are meant to
 * bracket batches of changes: the first switches window painting off, and the second switches it
 * back on and repaints. Subclasses supply resetting, cloning, XML persistence, engine updates and
 * listener registration.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Sumo.Engine;
using Sumo.Engine.Interfaces;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Charts.Interfaces;
using Sumo.GUI.Charts.Styles;
using Sumo.Support.DataManipulation;
using Sumo.Logic.Projects.Interfaces;

namespace Sumo.GUI.Charts
{
    abstract partial class OutputTab : UserControl, IVariablesListenersContainer, ICloneable, BasicProjectElement {
        /// <summary>
        /// Window message that disables painting when wParam is 0 and re-enables it when wParam is
        /// nonzero.
        /// </summary>
        private const int WM_SETREDRAW = 0x000b;

        public virtual int Identifier {
            get;
            set;
        }

        /// <summary>
        /// Pixels of top padding, and of bottom padding when scrollbars are hidden; halved to give
        /// the scrollbar strip's minimum right panel (10 gives 5).
        /// </summary>
        int _radius = 10;

        protected BasicProject  _project;
        bool                    _showscroll;
        public bool             ShowScrollbars {
            get {
                return _showscroll;
            }
            // Bottom padding drops to 0 when shown, because the docked scrollbar strip occupies
            // that edge; the splitter is placed so the right panel is exactly vbar's width (369 -
            // 20 = 349 with designer sizes), and the strip height equals vbar's width so both bars
            // share one thickness.
            set {
                _showscroll = value;
                if ( _showscroll ) {
                    this.Padding = new Padding(0,_radius,0,0);
                    sc_bottom.Show();
                    vbar.Show();
                    sc_bottom.Panel2MinSize = _radius / 2;
                    sc_bottom.SplitterDistance = sc_bottom.Width - vbar.Width;
                    sc_bottom.Height = vbar.Width;
                }
                else {
                    this.Padding = new Padding(0,_radius,0,_radius);
                    sc_bottom.Hide();
                    vbar.Hide();
                }
            }
        }

        /// <summary>
        /// InitializeComponent must run before ShowScrollbars is set, because the setter touches
        /// sc_bottom and vbar, which it creates; a null project fails on the Identifier line.
        /// </summary>
        public OutputTab( BasicProject project  ) : base() {
            InitializeComponent();

            DoubleBuffered = true;

            AllowDrop       = true;
            DragEnter       += OutputTab_EnableDrop;
            DragOver        += OutputTab_EnableDrop;
            DragDrop        += OutputTab_DragDrop;

            _project        = project;

            ShowScrollbars  = false;

            Identifier      = _project.PlantSetup.Plant.NextPID;
        } 

        /// <summary>
        /// Shared by DragEnter and DragOver; the effect is set to Move only when the subclass
        /// accepts the data, otherwise it is left unchanged.
        /// </summary>
        private void OutputTab_EnableDrop(object sender, DragEventArgs e) {
            if ( EnableDrop(e) )  e.Effect = DragDropEffects.Move;
        }
        private void OutputTab_DragDrop(object sender, DragEventArgs e) {
            ExecuteDrop(e);
        }

        public abstract void Reset();

        public abstract bool EnableDrop(DragEventArgs e);
        public abstract void ExecuteDrop(DragEventArgs e);

        public abstract object Clone();
        public abstract void UpdateFromEngine(ProtoEngine engine);
        public abstract void RegisterListeners();
        public abstract void UnregisterListeners();
        public abstract void ObjectXML(IStringBuilder sbuilder, string tab);
        public abstract void FromXML(XmlNode node);
        public abstract void CheckArrays(ProtoEngine engine);

        /// <summary>
        /// Sends WM_SETREDRAW with wParam 0 directly to the default window procedure, bypassing any
        /// WndProc override; reading Handle creates the window handle if it does not exist yet.
        /// </summary>
        public virtual void StartUpdate() { 
            Message msgSuspendUpdate = Message.Create(base.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            NativeWindow window = NativeWindow.FromHandle(base.Handle);
            window.DefWndProc(ref msgSuspendUpdate);
        }
        
        /// <summary>
        /// Painting is re-enabled with wParam 1, and Invalidate is needed because changes made
        /// while painting was off were never drawn.
        /// </summary>
        public virtual void StopUpdate() { 
            IntPtr wparam = new IntPtr(1);
            Message msgResumeUpdate = Message.Create(base.Handle, WM_SETREDRAW, wparam, IntPtr.Zero);
            NativeWindow window = NativeWindow.FromHandle(base.Handle);
            window.DefWndProc(ref msgResumeUpdate);
            this.Invalidate();
        }
    }


}
