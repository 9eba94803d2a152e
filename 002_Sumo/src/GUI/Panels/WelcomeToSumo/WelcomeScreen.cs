/*
 * Builds a welcome screen from four scrollable quadrants inside a splitter control: project and
 * documentation buttons, recent projects, support and license info, and examples. Each heading
 * label and its picture buttons form a group in _groups. PlaceWelcome flows these groups left to
 * right and wraps by width, and it starts fresh at the top whenever a group's label sits in a
 * different panel. Layout reruns on splitter move, resize and language change, and after the
 * example or recent-project buttons are filled in. Clicks become events for the host, and once
 * Init supplies a table, splitter positions are saved to and restored from its project.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sumo.Support;
using Sumo.GUI.Basic.Buttons;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using System.Drawing;
using Sumo.Logic.Projects;
using System.IO;
using Sumo.Support.Logging;
using System.Diagnostics;
using Sumo.Support.Examples;
using Sumo.Logic.Plants;
using Sumo.GUI.Basic.Panels;

namespace Sumo.GUI.Panels.WelcomeToSumo
{
    class WelcomeScreen : UserControl
    {
        /// <summary>
        /// Stays null until Init runs. While it is null, splitter positions are neither saved nor
        /// restored.
        /// </summary>
        private Logic.Plants.WorkingTable _table;

        private PictureButton bt_new;
        private PictureButton bt_open;

        private Label lb_projectmanagement;

        private Label lb_examples;

        private PictureButton bt_manual;
        private Label lb_documentation;

        private Label lb_support;
        private Label lb_licenseinfo;
        private PictureButton bt_nothing;

        private Label lb_recent;

        /// <summary>
        /// Both groups start without widgets and are filled at runtime. They are also added to
        /// _groups, so layout places them.
        /// </summary>
        WelcomeClass _examples;
        WelcomeClass _recentprojects;

        const int _nopicdy = 30;

        private FourPanelControl fpc;

        /// <summary>
        /// While true, fpc_SplitterMoved skips layout. SetExamples uses this so that adding many
        /// buttons triggers a single layout at the end.
        /// </summary>
        bool _dontresizetrigger = false;
        private DyScrollArea pn_newp;
        private DyScrollArea pn_recent;
        private DyScrollArea pn_license;
        private DyScrollArea pn_examples;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Layout walks the groups in this list order. The order decides which group flows after
        /// which inside the same panel.
        /// </summary>
        List<WelcomeClass> _groups = new List<WelcomeClass>();

        /// <summary>
        /// User clicked on a recent project
        /// </summary>
        public event EventHandler<StringEventArgs> WE_RecentProject;
        /// <summary>
        /// User clicked on new project button
        /// </summary>
        public event EventHandler WE_NewProject;

        /// <summary>
        /// User clicked on open project button
        /// </summary>
        public event EventHandler WE_OpenProject;
        /// <summary>
        /// User clicked on manual opener button
        /// </summary>
        public event EventHandler WE_ManualClicked;
        /// <summary>
        /// User clicked on license extend button
        /// </summary>
        public event EventHandler WE_LicenseExtend;

        /// <summary>
        /// Maps each recent-project button to its full path. Every refill disposes and clears these
        /// buttons.
        /// </summary>
        Dictionary<Control, String> _recentprojectstrings = new Dictionary<Control, string>();

        public WelcomeScreen()
        {
            InitializeComponent();

            // A scale of 0.5 makes half-size buttons. At a DPI scale of 1 that is 150*0.5=75 wide
            // and 187*0.5=93 high.
            _groups.Add(new WelcomeClass(lb_projectmanagement, 0.5f, 0.5f, bt_new, bt_open));
            _groups.Add(new WelcomeClass(lb_documentation, 0.5f, 0.5f, bt_manual));
            _groups.Add(new WelcomeClass(lb_support, 0.5f, 0.5f, bt_nothing, lb_licenseinfo));

            // Examples and recent projects use full button width and half height.
            _examples = new WelcomeClass(lb_examples, 1f, 0.5f);
            _recentprojects = new WelcomeClass(lb_recent, 1f, 0.5f);
            // Forces the recent group onto a new row even when there would be room beside the
            // previous group.
            _recentprojects.StartNewLine = true;
            _groups.Add(_recentprojects);
            _groups.Add(_examples);

            bt_new.SetPicture(ImageCache.SumoConstruction);
            bt_open.SetPicture(ImageCache.SumoOpen);
            bt_manual.SetPicture(Properties.Resources.manual);
            bt_nothing.SetPicture(Properties.Resources.zenlaniaweb);

            // Gives the license label its non-hover background from the start, instead of the
            // designer's colour.
            lb_licenseinfo_MouseLeave(this, EventArgs.Empty);

            LanguageSupport.Instance().AddControl(lb_projectmanagement, LanguageSupport.ControlText, "@TR_WELCOME_LABEL_PROJECTMANAGEMENT");
            LanguageSupport.Instance().AddControl(lb_support, LanguageSupport.ControlText, "@TR_WELCOME_LABEL_SUPPORT");
            LanguageSupport.Instance().AddControl(lb_examples, LanguageSupport.ControlText, "@TR_WELCOME_LABEL_EXAMPLES");
            LanguageSupport.Instance().AddControl(lb_documentation, LanguageSupport.ControlText, "@TR_WELCOME_LABEL_DOCUMENTATION");
            LanguageSupport.Instance().AddControl(lb_recent, LanguageSupport.ControlText, "@TR_WELCOME_LABEL_RECENT");

            LanguageSupport.Instance().AddControl(bt_new, PictureButton.PictureButtonText, "@TR_WELCOME_LABEL_NEWPROJECT");
            LanguageSupport.Instance().AddControl(bt_manual, PictureButton.PictureButtonText, "@TR_WELCOME_LABEL_MANUAL");
            LanguageSupport.Instance().AddControl(bt_open, PictureButton.PictureButtonText, "@TR_WELCOME_LABEL_OPENPROJECT");

            // Translated labels change width, so a language change reruns the layout.
            LanguageSupport.Instance().LanguageChanged += new EventHandler(fpc_SplitterMoved);

            HoverFocusHelper.RegisterControl(lb_recent, null);

        }

        public void SetExamples(ExampleCollection examples)
        {
            _dontresizetrigger = true;

            foreach (Example e in examples.Examples.Values)
            {
                PictureButton pb = new PictureButton();
                pb.BoxingColor = Color.FromArgb(80, Color.LightBlue);
                pb.BoxingColorHover = Color.LightBlue;
                pb.ButtonText = e.Name;
                pb.Image = e.Image;
                // This size is only a starting value. PlaceWelcome overwrites width and height
                // from the group scale.
                pb.Size = bt_new.Size;

                pn_examples.Controls.Add(pb);

                // The Tag carries the example so that example_Click can read its path.
                pb.Tag = e;

                pb.Visible = true;
                pb.Location = new Point(0, 0);
                pb.Click += new EventHandler(example_Click);

                _examples.BoxWidgets.Add(pb);

            }

            _dontresizetrigger = false;
            // Runs one layout pass for all the added buttons, after the suppression flag is
            // cleared.
            fpc_SplitterMoved(this, EventArgs.Empty);
        }

        public void SetLicenseInfo(string str)
        {
            lb_licenseinfo.Text = str;
        }

        /// <summary>
        /// Restores the saved splitter percentages. Splitter moves are only written back to the
        /// project after this call.
        /// </summary>
        public void Init(WorkingTable table)
        {
            _table = table;
            fpc.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
            fpc.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
        }

        /// <summary>
        /// Rebuilds the recent-project buttons from a list of full paths.
        /// </summary>
        public void FillRecentProjects(List<String> projects)
        {
            // Old buttons are disposed before the map and the group are cleared, so repeated calls
            // don't pile up controls.
            foreach (Control c in _recentprojectstrings.Keys)
            {
                c.Dispose();
            }

            _recentprojectstrings.Clear();
            _recentprojects.BoxWidgets.Clear();

            // A null list only broadcasts a warning and returns before any relayout. The group is
            // left empty, and the next layout pass hides its label.
            if (projects == null)
            {
                TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.Initialization,
                    LanguageSupport.Instance().Translate("@WARNING_WELCOME_CANTLOADRECENT"),
                    LanguageSupport.Instance().Translate("@WARNING_WELCOME_CANTLOADRECENT_SUGGESTION"),
                    BasicErrorTypes.Warning));
                return;
            }

            foreach (String fullpath in projects)
            {
                try
                {
                    // Paths that no longer exist are skipped silently. Any exception for a single
                    // entry is logged, and the loop moves on to the next path.
                    if (SumoFileHandler.Exists(fullpath))
                    {

                        String fname = Path.GetFileNameWithoutExtension(fullpath);
                        String dir = Path.GetDirectoryName(fullpath);
                        if (dir.EndsWith("\\"))
                            dir = dir.Substring(0, dir.Length - 1);

                        Image projectimage = BasicProjectPackager.GetProjectImage(fullpath);

                        PictureButton pb = new PictureButton();
                        pb.BoxingColor = Color.FromArgb(80, Color.LightBlue);
                        pb.BoxingColorHover = Color.LightBlue;

                        // This map entry is what lb_name_Click later reads to find the path.
                        _recentprojectstrings[pb] = fullpath;
                        pb.Click += new EventHandler(lb_name_Click);
                        pb.Width = bt_new.Size.Width;
                        pb.Height = bt_new.Size.Height;

                        pb.Image = projectimage;

                        pb.ButtonText = fname;

                        _recentprojects.BoxWidgets.Add(pb);
                        pn_recent.Controls.Add(pb);

                    }
                }
                catch (Exception ex)
                {
                    SumoLogger.LogException(ex);
                }
            }

            // Relayouts so that the new buttons get their size and position.
            fpc_SplitterMoved(this,EventArgs.Empty);

        }

        /// <summary>
        /// Looks up the stored path for the sender cast to Label and hands it to Process.Start.
        /// </summary>
        private void lb_path_Click(object sender, EventArgs e)
        {
            Process.Start(_recentprojectstrings[sender as Label]);
        }

        /// <summary>
        /// Raises WE_RecentProject with the full path stored for the clicked button.
        /// </summary>
        private void lb_name_Click(object sender, EventArgs e)
        {
            if (WE_RecentProject != null)
                WE_RecentProject(this, new StringEventArgs(_recentprojectstrings[sender as Control]));
        }

        /// <summary>
        /// Examples reuse WE_RecentProject, so the host opens an example exactly like a recent
        /// project, by its path.
        /// </summary>
        private void example_Click(object sender, EventArgs e)
        {
            if (WE_RecentProject != null)
                WE_RecentProject(this, new StringEventArgs(((sender as PictureButton).Tag as Example).FullPath));
        }

        private void bt_new_Click(object sender, EventArgs e)
        {
            if (WE_NewProject != null)
                WE_NewProject(this, e);
        }

        private void bt_open_Click(object sender, EventArgs e)
        {
            if (WE_OpenProject != null)
                WE_OpenProject(this, e);
        }

        private void bt_manual_Click(object sender, EventArgs e)
        {
            if (WE_ManualClicked != null)
                WE_ManualClicked(this, e);
        }

        /// <summary>
        /// Positions every group's label and widgets in its panel. The called values are margin 10,
        /// item gap 20, group gap 70, label gap 10 and start y 50, all multiplied by the DPI scale.
        /// </summary>
        private void PlaceWelcome(int margin, int itemmargin, int groupmargin, int labelspace, int starty)
        {
            margin = (int)(margin * Constants.DPI.DPIScale);
            itemmargin = (int)(itemmargin * Constants.DPI.DPIScale);
            groupmargin = (int)(groupmargin * Constants.DPI.DPIScale);
            labelspace = (int)(labelspace * Constants.DPI.DPIScale);
            starty = (int)(starty * Constants.DPI.DPIScale);

            int buttonwidth = (int)(150 * Constants.DPI.DPIScale);
            // The base button is 150 wide and 150/0.8 high, which is 187 at scale 1.
            int buttonheight = (int)((double)buttonwidth / 0.8);

            Control parent = null;
            int currentx = 0;

            // The start is one group gap above starty, so the first wrap adds the gap back:
            // 50-70+70+0 = 50.
            int currenty = starty - groupmargin;
            int maxwidth = 10;
            int thegroupmargin = 0;

            foreach (WelcomeClass g in _groups)
            {
                if (g.BoxWidgets.Count == 0)
                {
                    if (g.Label != null)
                    {
                        g.Label.Hide();
                    }
                }
                else
                {
                    if (g.Label != null)
                    {
                        g.Label.Show();

                        // The first group in a new panel resets the flow. Setting currentx to the
                        // full panel width makes the wrap test below always succeed, and the panel
                        // is scrolled back to the top.
                        if (parent != g.Label.Parent)
                        {
                            parent = g.Label.Parent;
                            currentx = parent.Width;
                            maxwidth = parent.Width - margin;
                            currenty = starty - groupmargin;
                            thegroupmargin = 0;

                            if (parent is DyScrollArea)
                                (parent as DyScrollArea).VerticalScrollBar.Value = 0;
                        }
                    }

                    int addx = (int)(buttonwidth * g.ScaleX);
                    int addy = (int)(buttonheight * g.ScaleY);

                    int labelwidth = g.Label == null ? 0 : g.Label.Width;
                    int itemswidth = g.BoxWidgets.Count * (addx + itemmargin);

                    // The group wraps when all its items or its label would pass the right limit,
                    // or when it asks for a new line.
                    if ((currentx + itemswidth > maxwidth) || (currentx + labelwidth > maxwidth) || g.StartNewLine)
                    {
                        currentx = margin;
                        // Moves down by the group gap plus the height of the last widget placed,
                        // which is zero in a fresh panel.
                        currenty += groupmargin + thegroupmargin;
                    }

                    if (g.Label != null)
                    {
                        // The label sits above the row: its top is currenty minus its height minus
                        // the label gap.
                        g.Label.Top = currenty - g.Label.Height - labelspace;
                        g.Label.Left = currentx;
                    }

                    bool newrow = false;

                    foreach (Control l in g.BoxWidgets)
                    {
                        l.Width = addx;
                        l.Height = addy;

                        // Single widgets also wrap inside a group once the next one would pass the
                        // right limit.
                        if (currentx + l.Width > maxwidth)
                        {
                            currenty += l.Height + itemmargin;
                            currentx = margin;
                            newrow = true;
                        }

                        l.Top = currenty;
                        l.Left = currentx;
                        currentx += l.Width + itemmargin;

                        // Remembers this height so the next group's wrap clears the current row.
                        thegroupmargin = l.Height;

                    }

                    // After an inner wrap, pushing currentx to the panel width makes the next
                    // group start on a new line.
                    if (newrow)
                        currentx = parent.Width;
                    else if (itemswidth < labelwidth)
                    {
                        int singleitemwidth = addx + itemmargin;
                        int possiblenumberofvertical = (labelwidth - itemswidth + singleitemwidth - 1) / singleitemwidth;

                        currentx += possiblenumberofvertical * singleitemwidth;
                    }



                }
            }

            // Scroll ranges are refreshed after all positions have changed.
            pn_examples.UpdateScrollbar();
            pn_license.UpdateScrollbar();
            pn_newp.UpdateScrollbar();
            pn_recent.UpdateScrollbar();


        }

        /// <summary>
        /// Wired to clicks on the license info label.
        /// </summary>
        private void bt_extendlicense_Click(object sender, EventArgs e)
        {
            if (WE_LicenseExtend != null)
                WE_LicenseExtend(this, e);
        }

        /// <summary>
        /// Opens the fixed web address through the shell.
        /// </summary>
        private void bt_nothing_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.zenlania.example");
        }

        /// <summary>
        /// Handles SplitterMoved, Resize and LanguageChanged. It saves the split percentages, then
        /// relayouts. Any failure is logged and shown in a message box instead of escaping the
        /// event.
        /// </summary>
        private void fpc_SplitterMoved(object sender, EventArgs e)
        {
            try
            {
                if (!_dontresizetrigger)
                {
                    if (_table != null)
                    {
                        _table.Project.VerticalSplitterPercentagle = fpc.VerticalSplit;
                        _table.Project.HorizontalSplitterPercentagle = fpc.HorizontalSplit;
                    }

                    PlaceWelcome(10, 20, 70, 10, 50);
                }
            }
            catch (Exception ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@zenlania.example (logs are found at View->Directories->Logs)");
            }
        }

        /// <summary>
        /// When the control becomes visible again, the splitter is set back to the project's stored
        /// percentages.
        /// </summary>
        private void fpc_VisibleChanged(object sender, EventArgs e)
        {
            if (_table != null)
            {
                fpc.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
                fpc.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;

            }
        }

        private void lb_licenseinfo_MouseEnter(object sender, EventArgs e)
        {
            lb_licenseinfo.BackColor = Color.LightBlue;
        }

        private void lb_licenseinfo_MouseLeave(object sender, EventArgs e)
        {
            lb_licenseinfo.BackColor = DConv.ColorBetween(Color.White, Color.LightBlue, 80);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WelcomeScreen));
            this.fpc = new Sumo.GUI.Basic.Panels.FourPanelControl();
            this.pn_license = new Sumo.GUI.Basic.Panels.DyScrollArea();
            this.lb_licenseinfo = new System.Windows.Forms.Label();
            this.lb_support = new System.Windows.Forms.Label();
            this.bt_nothing = new Sumo.GUI.Basic.Buttons.PictureButton();
            this.pn_examples = new Sumo.GUI.Basic.Panels.DyScrollArea();
            this.lb_examples = new System.Windows.Forms.Label();
            this.pn_newp = new Sumo.GUI.Basic.Panels.DyScrollArea();
            this.lb_projectmanagement = new System.Windows.Forms.Label();
            this.lb_documentation = new System.Windows.Forms.Label();
            this.bt_new = new Sumo.GUI.Basic.Buttons.PictureButton();
            this.bt_open = new Sumo.GUI.Basic.Buttons.PictureButton();
            this.bt_manual = new Sumo.GUI.Basic.Buttons.PictureButton();
            this.pn_recent = new Sumo.GUI.Basic.Panels.DyScrollArea();
            this.lb_recent = new System.Windows.Forms.Label();
            this.fpc.SuspendLayout();
            this.pn_license.SuspendLayout();
            this.pn_examples.SuspendLayout();
            this.pn_newp.SuspendLayout();
            this.pn_recent.SuspendLayout();
            this.SuspendLayout();
            // 
            // fpc
            // 
            this.fpc.BackColor = System.Drawing.Color.White;
            this.fpc.BottomLeft = this.pn_license;
            this.fpc.BottomRight = this.pn_examples;
            this.fpc.Controls.Add(this.pn_license);
            this.fpc.Controls.Add(this.pn_examples);
            this.fpc.Controls.Add(this.pn_newp);
            this.fpc.Controls.Add(this.pn_recent);
            this.fpc.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fpc.HorizontalSplit = 0.5F;
            this.fpc.Location = new System.Drawing.Point(0, 0);
            this.fpc.Margin = new System.Windows.Forms.Padding(4);
            this.fpc.MinSize = 50;
            this.fpc.Name = "fpc";
            this.fpc.PanelsBackBottom = System.Drawing.Color.White;
            this.fpc.PanelsBackTop = System.Drawing.Color.LightBlue;
            this.fpc.Size = new System.Drawing.Size(909, 494);
            this.fpc.TabIndex = 14;
            this.fpc.TopLeft = this.pn_newp;
            this.fpc.TopRight = this.pn_recent;
            this.fpc.VerticalSplit = 0.5F;
            this.fpc.SplitterMoved += new System.EventHandler(this.fpc_SplitterMoved);
            this.fpc.VisibleChanged += new System.EventHandler(this.fpc_VisibleChanged);
            this.fpc.Resize += new System.EventHandler(this.fpc_SplitterMoved);
            // 
            // pn_license
            // 
            this.pn_license.AutoHorizontal = false;
            this.pn_license.AutoHorizontalVal = 0;
            this.pn_license.AutoVertical = true;
            this.pn_license.AutoVerticalVal = 0;
            this.pn_license.Controls.Add(this.lb_licenseinfo);
            this.pn_license.Controls.Add(this.lb_support);
            this.pn_license.Controls.Add(this.bt_nothing);
            this.pn_license.Location = new System.Drawing.Point(10, 252);
            this.pn_license.Name = "pn_license";
            this.pn_license.ShowScrollbars = false;
            this.pn_license.Size = new System.Drawing.Size(439, 232);
            this.pn_license.TabIndex = 15;
            // 
            // lb_licenseinfo
            // 
            this.lb_licenseinfo.BackColor = System.Drawing.Color.LightBlue;
            this.lb_licenseinfo.ForeColor = System.Drawing.Color.Black;
            this.lb_licenseinfo.Location = new System.Drawing.Point(238, 53);
            this.lb_licenseinfo.Name = "lb_licenseinfo";
            this.lb_licenseinfo.Size = new System.Drawing.Size(150, 150);
            this.lb_licenseinfo.TabIndex = 0;
            this.lb_licenseinfo.Text = "no license";
            this.lb_licenseinfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lb_licenseinfo.Click += new System.EventHandler(this.bt_extendlicense_Click);
            this.lb_licenseinfo.MouseEnter += new System.EventHandler(this.lb_licenseinfo_MouseEnter);
            this.lb_licenseinfo.MouseLeave += new System.EventHandler(this.lb_licenseinfo_MouseLeave);
            // 
            // lb_support
            // 
            this.lb_support.AutoSize = true;
            this.lb_support.Font = new System.Drawing.Font("Calibri", 15F);
            this.lb_support.ForeColor = System.Drawing.Color.Navy;
            this.lb_support.Location = new System.Drawing.Point(80, 10);
            this.lb_support.Name = "lb_support";
            this.lb_support.Size = new System.Drawing.Size(93, 31);
            this.lb_support.TabIndex = 9;
            this.lb_support.Text = "support";
            // 
            // bt_nothing
            // 
            this.bt_nothing.BackColor = System.Drawing.Color.LightBlue;
            this.bt_nothing.BoxingColor = System.Drawing.Color.White;
            this.bt_nothing.BoxingColorHover = System.Drawing.Color.Empty;
            this.bt_nothing.ButtonText = "zenlania.example";
            this.bt_nothing.ForeColor = System.Drawing.Color.Black;
            this.bt_nothing.Image = ((System.Drawing.Image)(resources.GetObject("bt_nothing.Image")));
            this.bt_nothing.Location = new System.Drawing.Point(52, 53);
            this.bt_nothing.Name = "bt_nothing";
            this.bt_nothing.Size = new System.Drawing.Size(150, 150);
            this.bt_nothing.TabIndex = 11;
            this.bt_nothing.Click += new System.EventHandler(this.bt_nothing_Click);
            // 
            // pn_examples
            // 
            this.pn_examples.AutoHorizontal = false;
            this.pn_examples.AutoHorizontalVal = 0;
            this.pn_examples.AutoVertical = true;
            this.pn_examples.AutoVerticalVal = 0;
            this.pn_examples.Controls.Add(this.lb_examples);
            this.pn_examples.Location = new System.Drawing.Point(459, 252);
            this.pn_examples.Name = "pn_examples";
            this.pn_examples.ShowScrollbars = false;
            this.pn_examples.Size = new System.Drawing.Size(440, 232);
            this.pn_examples.TabIndex = 15;
            // 
            // lb_examples
            // 
            this.lb_examples.AutoSize = true;
            this.lb_examples.Font = new System.Drawing.Font("Calibri", 15F);
            this.lb_examples.ForeColor = System.Drawing.Color.Navy;
            this.lb_examples.Location = new System.Drawing.Point(0, 0);
            this.lb_examples.Name = "lb_examples";
            this.lb_examples.Size = new System.Drawing.Size(110, 31);
            this.lb_examples.TabIndex = 8;
            this.lb_examples.Text = "examples";
            // 
            // pn_newp
            // 
            this.pn_newp.AutoHorizontal = false;
            this.pn_newp.AutoHorizontalVal = 0;
            this.pn_newp.AutoVertical = true;
            this.pn_newp.AutoVerticalVal = 0;
            this.pn_newp.Controls.Add(this.lb_projectmanagement);
            this.pn_newp.Controls.Add(this.lb_documentation);
            this.pn_newp.Controls.Add(this.bt_new);
            this.pn_newp.Controls.Add(this.bt_open);
            this.pn_newp.Controls.Add(this.bt_manual);
            this.pn_newp.Location = new System.Drawing.Point(10, 10);
            this.pn_newp.Name = "pn_newp";
            this.pn_newp.ShowScrollbars = false;
            this.pn_newp.Size = new System.Drawing.Size(439, 232);
            this.pn_newp.TabIndex = 15;
            // 
            // lb_projectmanagement
            // 
            this.lb_projectmanagement.AutoSize = true;
            this.lb_projectmanagement.Font = new System.Drawing.Font("Calibri", 15F);
            this.lb_projectmanagement.ForeColor = System.Drawing.Color.Navy;
            this.lb_projectmanagement.Location = new System.Drawing.Point(14, 10);
            this.lb_projectmanagement.Name = "lb_projectmanagement";
            this.lb_projectmanagement.Size = new System.Drawing.Size(226, 31);
            this.lb_projectmanagement.TabIndex = 5;
            this.lb_projectmanagement.Text = "project management";
            // 
            // lb_documentation
            // 
            this.lb_documentation.AutoSize = true;
            this.lb_documentation.Font = new System.Drawing.Font("Calibri", 15F);
            this.lb_documentation.ForeColor = System.Drawing.Color.Navy;
            this.lb_documentation.Location = new System.Drawing.Point(0, 0);
            this.lb_documentation.Name = "lb_documentation";
            this.lb_documentation.Size = new System.Drawing.Size(169, 31);
            this.lb_documentation.TabIndex = 6;
            this.lb_documentation.Text = "documentation";
            // 
            // bt_new
            // 
            this.bt_new.BackColor = System.Drawing.Color.White;
            this.bt_new.BoxingColor = System.Drawing.Color.Empty;
            this.bt_new.BoxingColorHover = System.Drawing.Color.Empty;
            this.bt_new.ButtonText = "new project";
            this.bt_new.ForeColor = System.Drawing.Color.Black;
            this.bt_new.Image = ((System.Drawing.Image)(resources.GetObject("bt_new.Image")));
            this.bt_new.Location = new System.Drawing.Point(23, 52);
            this.bt_new.Name = "bt_new";
            this.bt_new.Size = new System.Drawing.Size(150, 150);
            this.bt_new.TabIndex = 1;
            this.bt_new.Click += new System.EventHandler(this.bt_new_Click);
            // 
            // bt_open
            // 
            this.bt_open.BackColor = System.Drawing.Color.LightBlue;
            this.bt_open.BoxingColor = System.Drawing.Color.White;
            this.bt_open.BoxingColorHover = System.Drawing.Color.Empty;
            this.bt_open.ButtonText = "open project";
            this.bt_open.ForeColor = System.Drawing.Color.Black;
            this.bt_open.Image = ((System.Drawing.Image)(resources.GetObject("bt_open.Image")));
            this.bt_open.Location = new System.Drawing.Point(223, 63);
            this.bt_open.Name = "bt_open";
            this.bt_open.Size = new System.Drawing.Size(150, 150);
            this.bt_open.TabIndex = 2;
            this.bt_open.Click += new System.EventHandler(this.bt_open_Click);
            // 
            // bt_manual
            // 
            this.bt_manual.BackColor = System.Drawing.Color.LightBlue;
            this.bt_manual.BoxingColor = System.Drawing.Color.White;
            this.bt_manual.BoxingColorHover = System.Drawing.Color.Empty;
            this.bt_manual.ButtonText = "manual";
            this.bt_manual.ForeColor = System.Drawing.Color.Black;
            this.bt_manual.Image = ((System.Drawing.Image)(resources.GetObject("bt_manual.Image")));
            this.bt_manual.Location = new System.Drawing.Point(0, 0);
            this.bt_manual.Name = "bt_manual";
            this.bt_manual.Size = new System.Drawing.Size(150, 150);
            this.bt_manual.TabIndex = 7;
            this.bt_manual.Click += new System.EventHandler(this.bt_manual_Click);
            // 
            // pn_recent
            // 
            this.pn_recent.AutoHorizontal = false;
            this.pn_recent.AutoHorizontalVal = 0;
            this.pn_recent.AutoVertical = true;
            this.pn_recent.AutoVerticalVal = 0;
            this.pn_recent.BackColor = System.Drawing.Color.White;
            this.pn_recent.Controls.Add(this.lb_recent);
            this.pn_recent.Location = new System.Drawing.Point(459, 10);
            this.pn_recent.Name = "pn_recent";
            this.pn_recent.ShowScrollbars = false;
            this.pn_recent.Size = new System.Drawing.Size(440, 232);
            this.pn_recent.TabIndex = 15;
            // 
            // lb_recent
            // 
            this.lb_recent.AutoSize = true;
            this.lb_recent.Font = new System.Drawing.Font("Calibri", 15F);
            this.lb_recent.ForeColor = System.Drawing.Color.Navy;
            this.lb_recent.Location = new System.Drawing.Point(0, 0);
            this.lb_recent.Name = "lb_recent";
            this.lb_recent.Size = new System.Drawing.Size(167, 31);
            this.lb_recent.TabIndex = 13;
            this.lb_recent.Text = "recent projects";
            // 
            // WelcomeScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fpc);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "WelcomeScreen";
            this.Size = new System.Drawing.Size(909, 494);
            this.fpc.ResumeLayout(false);
            this.pn_license.ResumeLayout(false);
            this.pn_license.PerformLayout();
            this.pn_examples.ResumeLayout(false);
            this.pn_examples.PerformLayout();
            this.pn_newp.ResumeLayout(false);
            this.pn_newp.PerformLayout();
            this.pn_recent.ResumeLayout(false);
            this.pn_recent.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }

    /// <summary>
    /// Describes one layout group: a heading label, its widgets, scale factors applied to the base
    /// button size, and a flag that forces a new row. PlaceWelcome reads all of these.
    /// </summary>
    class WelcomeClass
    {
        public Label Label { get; set; }
        public List<Control> BoxWidgets { get; set; }
        public bool StartNewLine { get; set; }
        public float ScaleX { get; set; }
        public float ScaleY { get; set; }

        public WelcomeClass(Label label, float scaleX, float scaleY, params Control[] widgets)
        {
            StartNewLine = false;

            BoxWidgets = new List<Control>();

            // With no widgets passed, params supplies an empty array. The null check only matters
            // when null is passed explicitly.
            if (widgets != null)
                BoxWidgets.AddRange(widgets);

            Label = label;
            ScaleX = scaleX;
            ScaleY = scaleY;
        }



    }

}
