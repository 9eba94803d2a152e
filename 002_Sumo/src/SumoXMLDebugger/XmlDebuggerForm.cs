/*
 * Loads a SumoXML model file and shows it as two trees, one of namespaces and one of blocks and
 * their nested sections, with grids on the right for whatever node or variable is picked. LoadXML
 * is the single entry point for loading: it clears the views, loads into the shared _sumoxml,
 * rebuilds both trees and reattaches the dependency walker form, and it shows a message box
 * instead of throwing. The two build items generate plant-wide code, run the translator into a
 * debug XML in the project data folder with a temporarily overridden "nocompile" setting, then
 * load that file. Init must be called with a project before the file dialog, "Load Current XML" or
 * either build item is used, since those read _project. Closing only hides the form, so the loaded
 * model stays until the next load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ProcessCodeReader;
using Sumo.GUI.Basic.EquationDefinitions;
using Sumo.Support.Initialization;
using Sumo.Logic.Projects.V1;
using Sumo.Translation;
using Sumo.Support.Logging;

namespace SumoXMLDebugger
{
    internal class XmlDebuggerForm : Form
    {
        /// <summary>
        /// Null until Init is called; every member that reads it assumes Init has already run.
        /// </summary>
        private BasicProject _project;
        private IContainer components;
        private SplitContainer sc_main;
        private TreeView tv_ns;
        private MenuStrip menu;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem loadXMLToolStripMenuItem;
        private OpenFileDialog ofd_xml;
        private SplitContainer sc_left;
        private StatusStrip ss;
        private ToolStripStatusLabel lb_status;
        private SplitContainer sc_right;
        private DataGridView dgv_varattr;
        private DataGridViewTextBoxColumn c_varname;
        private DataGridViewTextBoxColumn c_sumotype;
        private DataGridViewTextBoxColumn c_datatype;
        private DataGridViewTextBoxColumn c_defaultvalue;
        private TabControl tc_left;
        private TabPage tp_nspaces;
        private TabPage tp_blocks;
        private TreeView tv_blocks;
        private DataGridViewTextBoxColumn c_sect;
        private DataGridViewTextBoxColumn c_line;
        private DataGridViewTextBoxColumn c_code;
        private DataGridView dgv_section;
        private VariableListControl vlc;
        private ToolStripMenuItem dependencyWalkerToolStripMenuItem;
        public DataGridView dgv_code;
        private DataGridViewTextBoxColumn c_block;
        private DataGridViewTextBoxColumn c_section;
        private DataGridViewTextBoxColumn c_caller;
        private DataGridViewTextBoxColumn c_known;
        private ToolStripMenuItem mi_loadcurrent;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem mi_buildsorted;
        private ToolStripMenuItem mi_buildnonsorted;
        private ToolStripSeparator toolStripMenuItem1;
        private TextBox tb_filter;
        /// <summary>
        /// The same instance is given to vlc and _dwf and is never replaced, so every load goes
        /// through this one object.
        /// </summary>
        private SumoXML _sumoxml = new SumoXML();
        private DependencyWalkerForm _dwf = new DependencyWalkerForm();
        TranslatorWrapper _translator = new TranslatorWrapper();

        public XmlDebuggerForm()
        {
            // Must run first, because every control field below is created inside
            // InitializeComponent.
            InitializeComponent();

            _sumoxml.UpdateStatus += sumoxml_UpdateStatus;

            // Both header grids sit in the same panel and fill it; the click handlers show one and
            // hide the other.
            dgv_section.Dock = DockStyle.Fill;
            dgv_varattr.Dock = DockStyle.Fill;

            vlc.SumoXML = _sumoxml;
            vlc.VariableList.SelectedValueChanged += lb_var_SelectedValueChanged;

            _dwf.Init(_sumoxml);
            _dwf.MainForm = this;
        }

        void sumoxml_UpdateStatus(object sender, StringEventArgs e)
        {
            lb_status.Text = e.Message;
        }

        /// <summary>
        /// A cancelled dialog returns before LoadXML, so the current views stay as they are.
        /// </summary>
        private void loadXMLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ofd_xml.ShowDialog() != DialogResult.OK)
                return;
            LoadXML(ofd_xml.FileName);
        }

        public void Init(BasicProject project)
        {
            _project = project;
            ofd_xml.InitialDirectory = _project.ProjectDataPath;
        }

        public void LoadXML(string filename)
        {
            // The walker is detached while loading and reattached only after both trees are built.
            // The header grids are not cleared here.
            tv_ns.Nodes.Clear();
            dgv_code.Rows.Clear();
            tv_blocks.Nodes.Clear();
            _dwf.Init(null);

            try
            {
                _sumoxml.Load(filename);
                ShowNamespaceTree();
                ShowBlockSectionTree();
                _dwf.Init(_sumoxml);
            }
            catch (Exception)
            {
                // The trees are cleared again because a failure part-way can leave them partly
                // filled; the exception itself is dropped after the message.
                tv_ns.Nodes.Clear();
                tv_blocks.Nodes.Clear();
                _dwf.Init(null);
                SumoMessageBox.Show("Can't load " + filename);
            }
        }

        /// <summary>
        /// Depth-first recursion; each node's Tag holds its namespace so the click handler can cast
        /// it back.
        /// </summary>
        private void ExtendNamespace(SumoNamespace nspace, TreeNode node)
        {
            foreach (var child in nspace.Children)
            {
                var cnode = new TreeNode(child.Name);
                cnode.Tag = child;
                node.Nodes.Add(cnode);
                ExtendNamespace(child, cnode);
            }
        }

        private void ShowNamespaceTree()
        {
            tv_ns.Nodes.Clear();
            // The root namespace itself gets no node; its children become the top-level nodes.
            foreach (var child in _sumoxml.Root.Children)
            {
                var node = new TreeNode(child.Name);
                node.Tag = child;
                tv_ns.Nodes.Add(node);
                ExtendNamespace(child, node);
            }
        }

        private void ExtendSection(SumoSection section, TreeNode node)
        {
            foreach (var child in section.InnerSections)
            {
                var cnode = new TreeNode(child.Name);
                cnode.Tag = child;
                node.Nodes.Add(cnode);
                ExtendSection(child, cnode);
            }
        }

        private void ShowBlockSectionTree()
        {
            tv_blocks.Nodes.Clear();
            // Block nodes are tagged with the block and section nodes with the section; the click
            // handler reacts only to section tags.
            foreach (var block in _sumoxml.Blocks)
                {
                    var node = new TreeNode(block.Name);
                    node.Tag = block;
                    tv_blocks.Nodes.Add(node);
                    foreach (var section in block.Sections)
                    {
                        var snode = new TreeNode(section.Name);
                        snode.Tag = section;
                        node.Nodes.Add(snode);
                        ExtendSection(section, snode);
                    }
                }
        }

        private void tv_ns_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            vlc.VariableList.Items.Clear();
            // The cast holds because every node in tv_ns is tagged with a namespace by the two
            // builders above.
            var nspace = (SumoNamespace)e.Node.Tag;
            foreach (var vr in nspace.Variables)
                vlc.VariableList.Items.Add(vr);
        }

        private void lb_var_SelectedValueChanged(object sender, EventArgs e)
        {
            // The selection change can fire with nothing selected, for example after the list is
            // cleared, so that case is skipped.
            if (vlc.VariableList.SelectedItem == null)
                return;
            var svar = (SumoVariable)vlc.VariableList.SelectedItem;

            dgv_varattr.Show();
            dgv_section.Hide();

            //show def values
            dgv_varattr.Rows.Clear();
            dgv_varattr.Rows.Add();
            var row = dgv_varattr.Rows[0];
            row.Cells[0].Value = svar.FullName;
            row.Cells[1].Value = svar.SumoType;
            row.Cells[2].Value = svar.DataType;
            row.Cells[3].Value = svar.DefaultValue;

            //show lists

            dgv_code.Rows.Clear();
            // A row is added only to obtain a template whose cells match dgv_code's columns; after
            // Clear it is detached and reused, and each added row is cloned for the next one,
            // because a row already in a grid cannot be added again.
            dgv_code.Rows.Add();
            row = dgv_code.Rows[0];

            dgv_code.Rows.Clear();
            foreach (var ssect in svar.OnLeftSide)
            {
                row.Cells[0].Value = ssect.Section.Block.Name + "/" + ssect.Section.Name;
                row.Cells[1].Value = ssect.LineInSection;
                row.Cells[2].Value = ssect.Text;
                dgv_code.Rows.Add(row);
                row = (DataGridViewRow)row.Clone();
            }

            // A blank row separates the left-side uses from the right-side ones; with 2 left and 3
            // right uses the grid has 6 rows, the blank one at index 2.
            row.Cells[0].Value = "";
            row.Cells[1].Value = "";
            row.Cells[2].Value = "";
            dgv_code.Rows.Add(row);
            row = (DataGridViewRow)row.Clone();

            foreach (var ssect in svar.OnRightSide)
            {
                row.Cells[0].Value = ssect.Section.Block.Name + "/" + ssect.Section.Name;
                row.Cells[1].Value = ssect.LineInSection;
                row.Cells[2].Value = ssect.Text;
                dgv_code.Rows.Add(row);
                row = (DataGridViewRow)row.Clone();
            }


        }

        private void tv_blocks_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Clicks on block nodes fall through and change nothing.
            if (e.Node.Tag is SumoSection)
            {
                var section = (SumoSection)e.Node.Tag;

                dgv_section.Show();
                dgv_varattr.Hide();

                //show details
                dgv_section.Rows.Clear();
                dgv_section.Rows.Add();
                var row = dgv_section.Rows[0];
                row.Cells[0].Value = section.Block.Name;
                row.Cells[1].Value = section.Name;
                // A section with no caller is shown as "Core"; otherwise the caller is given as
                // block/section plus its line.
                if (section.Caller == null)
                    row.Cells[2].Value = "Core";
                else
                    row.Cells[2].Value = section.Caller.Section.Block.Name + "/" + section.Caller.Section.Name + " line " + section.Caller.LineInSection;
                // Each known section adds a leading space, so two sections give " B1/S1 B2/S2".
                var sects = "";
                foreach (var nsect in section.KnownSections)
                    sects += " " + nsect.Block.Name + "/" + nsect.Name;
                row.Cells[3].Value = sects;

                //lines
                dgv_code.Rows.Clear();
                dgv_code.Rows.Add();
                row = dgv_code.Rows[0];

                dgv_code.Rows.Clear();
                // Warnings come first, with the word "Warning" in the Line column, and the filter
                // does not apply to them.
                foreach (var err in section.Errors)
                {
                    row.Cells[0].Value = err.Section.Block.Name + "/" + err.Section.Name;
                    row.Cells[1].Value = "Warning";
                    row.Cells[2].Value = err.Warning;
                    dgv_code.Rows.Add(row);
                    row = (DataGridViewRow)row.Clone();
                }
                
                // The filter is an ordinal, case-sensitive substring match on the equation text,
                // and it is read only when a section node is clicked.
                if (string.IsNullOrWhiteSpace(tb_filter.Text))
                    foreach (var eq in section.Equations)
                    {
                        row.Cells[0].Value = eq.Section.Block.Name + "/" + eq.Section.Name;
                        row.Cells[1].Value = eq.LineInSection;
                        row.Cells[2].Value = eq.Text;
                        dgv_code.Rows.Add(row);
                        row = (DataGridViewRow)row.Clone();
                    }
                else
                    foreach (var eq in section.Equations)
                        if (eq.Text.Contains(tb_filter.Text))
                        {
                            row.Cells[0].Value = eq.Section.Block.Name + "/" + eq.Section.Name;
                            row.Cells[1].Value = eq.LineInSection;
                            row.Cells[2].Value = eq.Text;
                            dgv_code.Rows.Add(row);
                            row = (DataGridViewRow)row.Clone();
                        }
            }
        }

        private void dependencyWalkerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The one walker instance is reused; Focus brings it forward if it is already open.
            _dwf.Show();
            _dwf.Focus();
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }

        private void mi_loadcurrent_Click(object sender, EventArgs e)
        {
            LoadXML(_project.ModelXmlPath);
        }

        /// <summary>
        /// Each plant-wide equation tab adds its code to the two lists, and the translator is
        /// pointed at the requested output file before the lists are returned for Translate.
        /// </summary>
        Tuple<List<SumoCode>, List<SumoCode>> PrepareBuild(string outputfile)
        {
            var plantCode = new List<SumoCode>();
            var supportCode = new List<SumoCode>();
            foreach (EquationTab tab in _project.Environment.PlantWide.GetPages())
                tab.CreatePlantWideCode(plantCode, supportCode);

            _translator.SetOutputFilePath(outputfile);
            _translator.SetPlantWideCodeFilePath(_project.GetPlantWideCodeFilePath(false));
            return new Tuple<List<SumoCode>, List<SumoCode>>(plantCode, supportCode);
        }

        /// <summary>
        /// Clears both trees and detaches the walker, then appends the message and the stack trace
        /// as two rows in the Code column without clearing the rows already there.
        /// </summary>
        void AddException(Exception ex)
        {
            tv_ns.Nodes.Clear();
            tv_blocks.Nodes.Clear();
            _dwf.Init(null);
            dgv_code.Rows.Add();
            dgv_code.Rows[dgv_code.Rows.Count - 1].Cells[2].Value = ex.Message;
            dgv_code.Rows.Add();
            dgv_code.Rows[dgv_code.Rows.Count - 1].Cells[2].Value = ex.StackTrace;
        }

        private void mi_buildsorted_Click(object sender, EventArgs e)
        {
            var f = Path.Combine(_project.ProjectDataPath, "debug_sorted.xml");
            var l = PrepareBuild(f); //output
            // The previous "nocompile" value is saved and written back on both the success and the
            // failure path, so this build's "false" does not persist.
            var nocompile = INIManager.Instance.Value("nocompile");
            INIManager.Instance["nocompile"] = "false";
            try
            {
                _translator.Translate(_project.PlantSetup.Plant, l.Item1, l.Item2);
                INIManager.Instance["nocompile"] = nocompile;
                // LoadXML catches its own failures, so a bad output file ends in a message box
                // rather than in AddException.
                LoadXML(f);
            }
            catch (Exception ex)
            {
                AddException(ex);
                INIManager.Instance["nocompile"] = nocompile;
            }
        }

        private void mi_buildnonsorted_Click(object sender, EventArgs e)
        {
            // The same as the sorted build except for the output file name and the "nosort" value
            // given to "nocompile" during translation.
            var f = Path.Combine(_project.ProjectDataPath, "debug_nonsorted.xml");
            var l = PrepareBuild(f); //output
            var nocompile = INIManager.Instance.Value("nocompile");
            INIManager.Instance["nocompile"] = "nosort";
            try
            {
                _translator.Translate(_project.PlantSetup.Plant, l.Item1, l.Item2);
                INIManager.Instance["nocompile"] = nocompile;
                LoadXML(f);
            }
            catch (Exception ex)
            {
                AddException(ex);
                INIManager.Instance["nocompile"] = nocompile;
            }            
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close and hiding instead keeps this instance and its loaded model
            // alive so it can be shown again.
            e.Cancel = true;
            Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: the right split's top panel is fixed at 70 pixels and holds both overlapping
        /// header grids, while the bottom panel holds dgv_code filling the space above the
        /// bottom-docked filter box. Ctrl+Space opens the dependency walker.
        /// </summary>
        private void InitializeComponent()
        {
            sc_main = new SplitContainer();
            sc_left = new SplitContainer();
            tc_left = new TabControl();
            tp_nspaces = new TabPage();
            tv_ns = new TreeView();
            tp_blocks = new TabPage();
            tv_blocks = new TreeView();
            sc_right = new SplitContainer();
            dgv_section = new DataGridView();
            c_block = new DataGridViewTextBoxColumn();
            c_section = new DataGridViewTextBoxColumn();
            c_caller = new DataGridViewTextBoxColumn();
            c_known = new DataGridViewTextBoxColumn();
            dgv_varattr = new DataGridView();
            c_varname = new DataGridViewTextBoxColumn();
            c_sumotype = new DataGridViewTextBoxColumn();
            c_datatype = new DataGridViewTextBoxColumn();
            c_defaultvalue = new DataGridViewTextBoxColumn();
            dgv_code = new DataGridView();
            c_sect = new DataGridViewTextBoxColumn();
            c_line = new DataGridViewTextBoxColumn();
            c_code = new DataGridViewTextBoxColumn();
            menu = new MenuStrip();
            fileToolStripMenuItem = new ToolStripMenuItem();
            mi_loadcurrent = new ToolStripMenuItem();
            loadXMLToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripSeparator();
            mi_buildsorted = new ToolStripMenuItem();
            mi_buildnonsorted = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            dependencyWalkerToolStripMenuItem = new ToolStripMenuItem();
            ofd_xml = new OpenFileDialog();
            ss = new StatusStrip();
            lb_status = new ToolStripStatusLabel();
            vlc = new VariableListControl();
            tb_filter = new TextBox();
            ((ISupportInitialize)sc_main).BeginInit();
            sc_main.Panel1.SuspendLayout();
            sc_main.Panel2.SuspendLayout();
            sc_main.SuspendLayout();
            ((ISupportInitialize)sc_left).BeginInit();
            sc_left.Panel1.SuspendLayout();
            sc_left.Panel2.SuspendLayout();
            sc_left.SuspendLayout();
            tc_left.SuspendLayout();
            tp_nspaces.SuspendLayout();
            tp_blocks.SuspendLayout();
            ((ISupportInitialize)sc_right).BeginInit();
            sc_right.Panel1.SuspendLayout();
            sc_right.Panel2.SuspendLayout();
            sc_right.SuspendLayout();
            ((ISupportInitialize)dgv_section).BeginInit();
            ((ISupportInitialize)dgv_varattr).BeginInit();
            ((ISupportInitialize)dgv_code).BeginInit();
            menu.SuspendLayout();
            ss.SuspendLayout();
            SuspendLayout();
            // sc_main
            sc_main.BorderStyle = BorderStyle.FixedSingle;
            sc_main.Dock = DockStyle.Fill;
            sc_main.Location = new Point(0, 28);
            sc_main.Margin = new Padding(4);
            sc_main.Name = "sc_main";
            sc_main.Panel1.Controls.Add(sc_left);
            sc_main.Panel2.Controls.Add(sc_right);
            sc_main.Size = new Size(944, 416);
            sc_main.SplitterDistance = 314;
            sc_main.SplitterWidth = 5;
            sc_main.TabIndex = 0;
            // sc_left
            sc_left.BorderStyle = BorderStyle.FixedSingle;
            sc_left.Dock = DockStyle.Fill;
            sc_left.Location = new Point(0, 0);
            sc_left.Margin = new Padding(4);
            sc_left.Name = "sc_left";
            sc_left.Orientation = Orientation.Horizontal;
            sc_left.Panel1.Controls.Add(tc_left);
            sc_left.Panel2.Controls.Add(vlc);
            sc_left.Size = new Size(314, 416);
            sc_left.SplitterDistance = 207;
            sc_left.SplitterWidth = 5;
            sc_left.TabIndex = 1;
            // tc_left
            tc_left.Controls.Add(tp_nspaces);
            tc_left.Controls.Add(tp_blocks);
            tc_left.Dock = DockStyle.Fill;
            tc_left.Location = new Point(0, 0);
            tc_left.Margin = new Padding(4);
            tc_left.Name = "tc_left";
            tc_left.SelectedIndex = 0;
            tc_left.Size = new Size(312, 205);
            tc_left.TabIndex = 1;
            // tp_nspaces
            tp_nspaces.Controls.Add(tv_ns);
            tp_nspaces.Location = new Point(4, 25);
            tp_nspaces.Margin = new Padding(4);
            tp_nspaces.Name = "tp_nspaces";
            tp_nspaces.Padding = new Padding(4);
            tp_nspaces.Size = new Size(304, 176);
            tp_nspaces.TabIndex = 0;
            tp_nspaces.Text = "Namespaces";
            tp_nspaces.UseVisualStyleBackColor = true;
            // tv_ns
            tv_ns.Dock = DockStyle.Fill;
            tv_ns.Location = new Point(4, 4);
            tv_ns.Margin = new Padding(4);
            tv_ns.Name = "tv_ns";
            tv_ns.Size = new Size(296, 168);
            tv_ns.TabIndex = 0;
            tv_ns.NodeMouseClick += tv_ns_NodeMouseClick;
            // tp_blocks
            tp_blocks.Controls.Add(tv_blocks);
            tp_blocks.Location = new Point(4, 25);
            tp_blocks.Margin = new Padding(4);
            tp_blocks.Name = "tp_blocks";
            tp_blocks.Padding = new Padding(4);
            tp_blocks.Size = new Size(304, 176);
            tp_blocks.TabIndex = 1;
            tp_blocks.Text = "Blocks";
            tp_blocks.UseVisualStyleBackColor = true;
            // tv_blocks
            tv_blocks.Dock = DockStyle.Fill;
            tv_blocks.Location = new Point(4, 4);
            tv_blocks.Margin = new Padding(4);
            tv_blocks.Name = "tv_blocks";
            tv_blocks.Size = new Size(296, 168);
            tv_blocks.TabIndex = 0;
            tv_blocks.NodeMouseClick += tv_blocks_NodeMouseClick;
            // sc_right
            sc_right.Dock = DockStyle.Fill;
            sc_right.FixedPanel = FixedPanel.Panel1;
            sc_right.IsSplitterFixed = true;
            sc_right.Location = new Point(0, 0);
            sc_right.Margin = new Padding(4);
            sc_right.Name = "sc_right";
            sc_right.Orientation = Orientation.Horizontal;
            sc_right.Panel1.Controls.Add(dgv_section);
            sc_right.Panel1.Controls.Add(dgv_varattr);
            sc_right.Panel2.Controls.Add(dgv_code);
            sc_right.Panel2.Controls.Add(tb_filter);
            sc_right.Size = new Size(623, 414);
            sc_right.SplitterDistance = 70;
            sc_right.SplitterWidth = 5;
            sc_right.TabIndex = 0;
            // dgv_section
            dgv_section.AllowUserToAddRows = false;
            dgv_section.AllowUserToDeleteRows = false;
            dgv_section.AllowUserToResizeRows = false;
            dgv_section.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dgv_section.BackgroundColor = SystemColors.Control;
            dgv_section.BorderStyle = BorderStyle.None;
            dgv_section.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dgv_section.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dgv_section.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv_section.Columns.AddRange(new DataGridViewColumn[] { c_block, c_section, c_caller, c_known });
            dgv_section.Location = new Point(336, 0);
            dgv_section.Margin = new Padding(4);
            dgv_section.Name = "dgv_section";
            dgv_section.RowHeadersVisible = false;
            dgv_section.ScrollBars = ScrollBars.Horizontal;
            dgv_section.Size = new Size(271, 62);
            dgv_section.TabIndex = 1;
            // c_block
            c_block.HeaderText = "Block";
            c_block.Name = "c_block";
            c_block.Width = 71;
            // c_section
            c_section.HeaderText = "Section";
            c_section.Name = "c_section";
            c_section.Width = 84;
            // c_caller
            c_caller.HeaderText = "Caller";
            c_caller.Name = "c_caller";
            c_caller.Width = 73;
            // c_known
            c_known.HeaderText = "KnownSections";
            c_known.Name = "c_known";
            c_known.Width = 133;
            // dgv_varattr
            dgv_varattr.AllowUserToAddRows = false;
            dgv_varattr.AllowUserToDeleteRows = false;
            dgv_varattr.AllowUserToResizeRows = false;
            dgv_varattr.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgv_varattr.BackgroundColor = SystemColors.Control;
            dgv_varattr.BorderStyle = BorderStyle.None;
            dgv_varattr.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dgv_varattr.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dgv_varattr.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv_varattr.Columns.AddRange(new DataGridViewColumn[] { c_varname, c_sumotype, c_datatype, c_defaultvalue });
            dgv_varattr.Location = new Point(0, 0);
            dgv_varattr.Margin = new Padding(4);
            dgv_varattr.Name = "dgv_varattr";
            dgv_varattr.RowHeadersVisible = false;
            dgv_varattr.ScrollBars = ScrollBars.None;
            dgv_varattr.Size = new Size(271, 62);
            dgv_varattr.TabIndex = 0;
            // c_varname
            c_varname.HeaderText = "Name";
            c_varname.Name = "c_varname";
            // c_sumotype
            c_sumotype.HeaderText = "SumoType";
            c_sumotype.Name = "c_sumotype";
            // c_datatype
            c_datatype.HeaderText = "DataType";
            c_datatype.Name = "c_datatype";
            // c_defaultvalue
            c_defaultvalue.HeaderText = "DefaultValue";
            c_defaultvalue.Name = "c_defaultvalue";
            // dgv_code
            dgv_code.AllowUserToAddRows = false;
            dgv_code.AllowUserToDeleteRows = false;
            dgv_code.AllowUserToResizeRows = false;
            dgv_code.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            dgv_code.BackgroundColor = SystemColors.Control;
            dgv_code.BorderStyle = BorderStyle.None;
            dgv_code.CellBorderStyle = DataGridViewCellBorderStyle.None;
            dgv_code.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dgv_code.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgv_code.Columns.AddRange(new DataGridViewColumn[] { c_sect, c_line, c_code });
            dgv_code.Dock = DockStyle.Fill;
            dgv_code.EditMode = DataGridViewEditMode.EditOnEnter;
            dgv_code.Location = new Point(0, 0);
            dgv_code.Margin = new Padding(4);
            dgv_code.Name = "dgv_code";
            dgv_code.RowHeadersVisible = false;
            dgv_code.Size = new Size(623, 317);
            dgv_code.TabIndex = 1;
            // c_sect
            c_sect.HeaderText = "Block/Section";
            c_sect.Name = "c_sect";
            c_sect.Width = 122;
            // c_line
            c_line.HeaderText = "Line";
            c_line.Name = "c_line";
            c_line.Width = 64;
            // c_code
            c_code.HeaderText = "Code";
            c_code.Name = "c_code";
            c_code.Width = 70;
            // menu
            menu.ImageScalingSize = new Size(20, 20);
            menu.Items.AddRange(new ToolStripItem[] { fileToolStripMenuItem });
            menu.Location = new Point(0, 0);
            menu.Name = "menu";
            menu.Padding = new Padding(8, 2, 0, 2);
            menu.Size = new Size(944, 28);
            menu.TabIndex = 1;
            menu.Text = "menuStrip1";
            // fileToolStripMenuItem
            fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { mi_loadcurrent, loadXMLToolStripMenuItem, toolStripMenuItem2, mi_buildsorted, mi_buildnonsorted, toolStripMenuItem1, dependencyWalkerToolStripMenuItem });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new Size(44, 24);
            fileToolStripMenuItem.Text = "File";
            // mi_loadcurrent
            mi_loadcurrent.Name = "mi_loadcurrent";
            mi_loadcurrent.Size = new Size(298, 26);
            mi_loadcurrent.Text = "Load Current XML";
            mi_loadcurrent.Click += mi_loadcurrent_Click;
            // loadXMLToolStripMenuItem
            loadXMLToolStripMenuItem.Name = "loadXMLToolStripMenuItem";
            loadXMLToolStripMenuItem.Size = new Size(298, 26);
            loadXMLToolStripMenuItem.Text = "Load Custom XML";
            loadXMLToolStripMenuItem.Click += loadXMLToolStripMenuItem_Click;
            // toolStripMenuItem2
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new Size(295, 6);
            // mi_buildsorted
            mi_buildsorted.Name = "mi_buildsorted";
            mi_buildsorted.Size = new Size(298, 26);
            mi_buildsorted.Text = "Build Sorted XML";
            mi_buildsorted.Click += mi_buildsorted_Click;
            // mi_buildnonsorted
            mi_buildnonsorted.Name = "mi_buildnonsorted";
            mi_buildnonsorted.Size = new Size(298, 26);
            mi_buildnonsorted.Text = "Build Non-Sorted XML";
            mi_buildnonsorted.Click += mi_buildnonsorted_Click;
            // toolStripMenuItem1
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new Size(295, 6);
            // dependencyWalkerToolStripMenuItem
            dependencyWalkerToolStripMenuItem.Name = "dependencyWalkerToolStripMenuItem";
            dependencyWalkerToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Space;
            dependencyWalkerToolStripMenuItem.Size = new Size(298, 26);
            dependencyWalkerToolStripMenuItem.Text = "Dependency Walker";
            dependencyWalkerToolStripMenuItem.Click += dependencyWalkerToolStripMenuItem_Click;
            // ofd_xml
            ofd_xml.Filter = "*.xml|*.xml";
            // ss
            ss.ImageScalingSize = new Size(20, 20);
            ss.Items.AddRange(new ToolStripItem[] { lb_status });
            ss.Location = new Point(0, 444);
            ss.Name = "ss";
            ss.Padding = new Padding(1, 0, 19, 0);
            ss.Size = new Size(944, 25);
            ss.TabIndex = 2;
            ss.Text = "statusStrip1";
            // lb_status
            lb_status.Name = "lb_status";
            lb_status.Size = new Size(50, 20);
            lb_status.Text = "Ready";
            // vlc
            vlc.Dock = DockStyle.Fill;
            vlc.Location = new Point(0, 0);
            vlc.Margin = new Padding(5);
            vlc.Name = "vlc";
            vlc.Size = new Size(312, 202);
            vlc.SumoXML = null;
            vlc.TabIndex = 0;
            // tb_filter
            tb_filter.Dock = DockStyle.Bottom;
            tb_filter.Location = new Point(0, 317);
            tb_filter.Name = "tb_filter";
            tb_filter.Size = new Size(623, 22);
            tb_filter.TabIndex = 2;
            // XmlDebuggerForm
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(944, 469);
            Controls.Add(sc_main);
            Controls.Add(menu);
            Controls.Add(ss);
            Margin = new Padding(4);
            Name = "XmlDebuggerForm";
            Text = "Sumo XML Debugger";
            FormClosing += Form1_FormClosing;
            Load += Form1_Load;
            sc_main.Panel1.ResumeLayout(false);
            sc_main.Panel2.ResumeLayout(false);
            ((ISupportInitialize)sc_main).EndInit();
            sc_main.ResumeLayout(false);
            sc_left.Panel1.ResumeLayout(false);
            sc_left.Panel2.ResumeLayout(false);
            ((ISupportInitialize)sc_left).EndInit();
            sc_left.ResumeLayout(false);
            tc_left.ResumeLayout(false);
            tp_nspaces.ResumeLayout(false);
            tp_blocks.ResumeLayout(false);
            sc_right.Panel1.ResumeLayout(false);
            sc_right.Panel2.ResumeLayout(false);
            sc_right.Panel2.PerformLayout();
            ((ISupportInitialize)sc_right).EndInit();
            sc_right.ResumeLayout(false);
            ((ISupportInitialize)dgv_section).EndInit();
            ((ISupportInitialize)dgv_varattr).EndInit();
            ((ISupportInitialize)dgv_code).EndInit();
            menu.ResumeLayout(false);
            menu.PerformLayout();
            ss.ResumeLayout(false);
            ss.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
