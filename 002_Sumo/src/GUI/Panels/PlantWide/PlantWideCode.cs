/*
 * Plant-wide panel that holds a tab control of equation tabs, a drawing board used only for
 * selecting and dragging plant objects, and a variable list for the selected tab. Buttons create
 * tabs from named schemes, and the context menu and double-click rename or delete them, each
 * change running as a command through UndoManager. The delete command swaps whole page lists
 * through GetPages and SetEquationPages. Most handlers dereference _table, so Init must run before
 * them. Tabs are written as a PlantWide XML element and rebuilt from its generalequation children,
 * while splitter positions are stored on the project.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Sumo.GUI.Basic;
using Sumo.GUI.Basic.EquationDefinitions;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Basic.EquationDefinitions.Generalized;
using Sumo.GUI.Basic.EquationDefinitions.Commands;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Panels.PlantWide.Commands;

using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;

using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Initialization;
using Sumo.Support.Undomanager;

using Constants = Sumo.Support.DataManipulation.Constants;

namespace Sumo.GUI.Panels.PlantWide
{
    internal partial class PlantWideCode : SumoTabPanel
    {
        #region Properties

        public BasicProject Project { get; set; }

        #endregion

        #region Variables

        /// <summary>
        /// Set by Init; its Project supplies splitter positions, the engine, the error manager and
        /// the project handed to every command.
        /// </summary>
        private WorkingTable _table;

        /// <summary>
        /// Board shown in pn_right; taken from the first non-null board passed to ConnectBDBToPanel
        /// and never replaced afterwards.
        /// </summary>
        private BasicDrawingBoard pn;
        #endregion

        #region Constructors

        public PlantWideCode()
        {
            InitializeComponent();
            pn_table.Padding = new Padding(0, 0, 0, 0);

            HoverFocusHelper.RegisterBreaker(tb_renametab);
            tc.TabSelected += tc_TabSelected;
            
            bt_sum.Icon = ImageCache.Sum;
            bt_ratio.Icon = ImageCache.Ratio;
            bt_srt.Icon = ImageCache.SRT;
            bt_flowdep.Icon = ImageCache.FlowDep;
            bt_plantwide.Icon = ImageCache.Plantwide;

            // Row order here, not the designer Location values, sets the vertical order of the
            // buttons: SRT, sum, ratio, flow dependence, then plantwide, each given 40 as its row
            // value.
            pn_left.Rows.Add(new DyLayoutRow(bt_srt, 40));
            pn_left.Rows.Add(new DyLayoutRow(bt_sum, 40));
            pn_left.Rows.Add(new DyLayoutRow(bt_ratio, 40));
            pn_left.Rows.Add(new DyLayoutRow(bt_flowdep, 40));
            pn_left.Rows.Add(new DyLayoutRow(bt_plantwide, 40));

            pn_left.Rows.Add(new DyLayoutRow(null, 0));
        }
        #endregion

        #region Public members

        #region Tabs

        /// <summary>
        /// An empty selection clears the variable list and resets its scrollbar; otherwise the
        /// selected tab's chart fills pn_variables, which assumes every page is a
        /// GeneralEquationTab.
        /// </summary>
        void tc_TabSelected(object sender, EventArgs e)
        {
            if (tc.SelectedTab == null)
            {
                pn_variables.Controls.Clear();
                pn_variables.UpdateScrollbar();
            }
            else
            {
                var t = tc.SelectedTab as GeneralEquationTab;
                t.Chart.PlaceVariableChoices(pn_variables);
            }
        }


        /// <summary>
        /// Returns a new list, so a caller can keep it as a snapshot while the tab control's pages
        /// change.
        /// </summary>
        public List<EquationTab> GetEquationPages()
        {
            var result = new List<EquationTab>();
            foreach (EquationTab page in tc.TabPages) { result.Add(page); }
            return result;
        }

        /// <summary>
        /// Replaces all pages and tries to keep the selected index. Example: with index 2 selected
        /// and a new list of 2 tabs, 2 &gt; 2 fails and the last tab, index 1, is selected; an
        /// empty list always ends in SelectTab(-1).
        /// </summary>
        public void SetEquationPages(List<EquationTab> tabs)
        {
            var currTab = tc.SelectedIndex;
            // Layout is suspended so clearing and re-adding the pages is laid out once, when
            // ResumeLayout(true) runs.
            tc.SuspendLayout();
            tc.TabPages.Clear();
            tc.TabPages.AddRange(tabs.ToArray());
            if (tabs.Count > currTab)
            {
                tc.SelectTab(currTab);
            }
            else
            {
                tc.SelectTab(tc.TabPages.Count - 1);
            }
            tc.ResumeLayout(true);
            tc.Refresh();
        }

        /// <summary>
        /// Binds the panel to a table, registers the translatable texts, starts with no tabs and
        /// selection -1, and applies stored splitter positions only when the table has a project.
        /// </summary>
        public void Init(WorkingTable table, MixedSettingsMgr settings)
        {
            LanguageSupport l = LanguageSupport.Instance();
            this._table = table;
            l.AddControl(lb_variables, LanguageSupport.ControlText, "@TR_PLANTWIDE_LABEL_VARIABLES_LIST");
            l.AddControl(bt_srt, LanguageSupport.ControlText, "@TR_PLANTWIDE_LABEL_BUTTON_SRT");
            l.AddControl(bt_sum, LanguageSupport.ControlText, "@TR_PLANTWIDE_LABEL_BUTTON_SUM");
            l.AddControl(bt_ratio, LanguageSupport.ControlText, "@TR_PLANTWIDE_LABEL_BUTTON_RATIO");
            l.AddControl(bt_flowdep, LanguageSupport.ControlText, "@TR_PLANTWIDE_LABEL_BUTTON_FLOWDEP");
            l.AddControl(bt_plantwide, LanguageSupport.ControlText, "@TR_PLANTWIDE_LABEL_BUTTON_XLSX");

            tc.TabPages.Clear();
            tc.SelectTab(-1);

            if (this._table.Project != null)
            {
                fp.VerticalSplit = this._table.Project.VerticalSplitterPercentagle;
                fp.HorizontalSplit = this._table.Project.HorizontalSplitterPercentagle;
            }

            tc.AllowDrop = true;
        }

        #endregion

        /// <summary>
        /// Embeds the board in pn_right as a selection-only view: moving elements, popups and plant
        /// modifiers are off, while unit and rectangle selection stay on. Because only the first
        /// non-null board is kept, a later call with another board configures and re-adds the
        /// stored one, not the argument.
        /// </summary>
        public void ConnectBDBToPanel(BasicDrawingBoard drawingBoard)
        {
            if (drawingBoard == null) return;
            
            if (pn == null) pn = drawingBoard;
            
            // Returning once the board is a child keeps MouseDown from being subscribed twice.
            if (pn_right.Contains(pn)) return;
           
            pn.AllowBasicUnitSelect = true;
            pn.WarnEmptyPorts = false;
            pn.AllowMoveElements = false;
            pn.AllowPopupPanels = false;
            pn.AllowRectangleUnitSelect = true;
            pn.EnablePlantModifiers(false);

            pn.BackColor = Color.White;
            pn.Dock = DockStyle.Fill;
            pn.Location = new Point(0, 10);
            pn.Name = "pn";
            pn.Size = new Size(530, 28);
            pn.TabIndex = 1;

            // The board scrolls with pn_right's scroll bars instead of its own.
            pn.SetScrollBars(pn_right.HorizontalScrollBar, pn_right.VerticalScrollBar);

            pn.MouseDown += this.pn_MouseDown;

            pn_right.Controls.Add(pn);
            pn.BringToFront();
        }

        /// <summary>
        /// Only unhooks the mouse handler; the board stays among pn_right's controls, so a later
        /// ConnectBDBToPanel returns early without re-subscribing.
        /// </summary>
        public void DisconnectBDBFromPanel()
        {
            if (pn == null) return;
            if (!pn_right.Contains(pn)) return;

            pn.MouseDown -= this.pn_MouseDown;
        }

        #region BDB Events

        /// <summary>
        /// Starts a drag of what lies under the cursor, in priority order: a connector, then the
        /// multi-unit selection, then the single selected unit. Nothing starts while the board is
        /// in any drag state other than None or PrepareUnitMove.
        /// </summary>
        private void pn_MouseDown(object sender, MouseEventArgs e)
        {
            if (pn.DraggingState != DragEnum.None &&
                pn.DraggingState != DragEnum.PrepareUnitMove)
                return;

            // Mouse pixels are mapped through TableCoords before the hit tests, which work in the
            // plant view's coordinates.
            var pt = pn.PlantView.TableCoords(e.X, e.Y);
            var c = pn.PlantView.SelectConnector(pt.X, pt.Y);
            if (c != null)
            {
                pn.DoDragDrop(new DropDrawingboardObjectArgs(pn.PlantView.SelectedConn), DragDropEffects.All);
                return;
            }

            var u = pn.PlantView.SelectUnit(pt.X, pt.Y);
            if (u != null)
            {
                if (pn.PlantView.SelectedUnits.Any())
                {
                    pn.DoDragDrop(new DropDrawingboardObjectArgs(pn.PlantView.SelectedUnits), DragDropEffects.All);
                    return;
                }

                if (pn.PlantView.Selected != null)
                    pn.DoDragDrop(new DropDrawingboardObjectArgs(pn.PlantView.Selected), DragDropEffects.All);
            }
        }
        #endregion
        
        /// <summary>
        /// Hands the project's engine to every tab after a successful load; a failed load leaves
        /// the tabs as they are.
        /// </summary>
        public void OnModelLoaded(object sender, ModelLoadedArgs e)
        {
            if (!e.Success) return;
            foreach (EquationTab t in tc.TabPages)
            {
                t.OnSuccessfulModelLoad(_table.Project.Engine);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Reapplies the stored splitter positions each time the panel becomes visible; before Init
        /// there is no table, so nothing happens.
        /// </summary>
        private void Monitor_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible || _table == null) { return; }
            fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
            fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
        }

        /// <summary>
        /// A right-click selects the tab under the cursor before opening the menu, so Delete and
        /// Rename act on that tab.
        /// </summary>
        private void tc_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            for (int i = 0; i < tc.TabCount; i++)
            {
                if (tc.GetTabRect(i).Contains(e.Location))
                {
                    tc.SelectTab(i);
                    this.tabsContextMenu.Show(tc, e.Location);
                }
            }
        }

        #endregion

        #region Project operations

        public void ClearControl()
        {
            tc.TabPages.Clear();
            tc.SelectTab(-1);
        }

        #endregion

        #region Panel operations

        protected override void OnTabPanelEntered()
        { }

        protected override void OnTabPanelLeft()
        { }

        #endregion
        #region Output to file

        /// <summary>
        /// StartXmlTag is followed by an explicit '&gt;' and newline here; each tab writes its own
        /// XML indented two spaces beyond tab.
        /// </summary>
        public void ObjectXML(IStringBuilder sbuilder, string tab)
        {
            sbuilder.Append(tab);
            ProjectXmlHelper.StartXmlTag(sbuilder, "PlantWide");
            sbuilder.Append(">\n");

            foreach (EquationTab t in tc.TabPages)
            {
                t.ObjectXML(sbuilder, tab + "  ");
            }

            ProjectXmlHelper.CloseXmlTag(sbuilder, "PlantWide");
        }
        #endregion

        /// <summary>
        /// Each generalequation node creates a tab from its scheme attribute, default empty, and
        /// then loads the rest of the node into it. An unknown scheme makes CreateTabFromScheme
        /// return null, so that node is skipped silently; unknown element names are reported to the
        /// project's error manager instead. Loaded tabs are added through the same undoable command
        /// as the buttons use.
        /// </summary>
        public void FromXML(XmlNode node)
        {
            foreach (XmlNode n in node.ChildNodes)
            {
                var tagname = n.Name;
                switch (tagname)
                {
                    case "generalequation":
                        var schemeName = ProjectXmlHelper.ReadParamString(n, "scheme", "");
                        var tab = CreateTabFromScheme(schemeName);
                        if (tab != null)
                        {
                            tab.FromXML(n);
                        }
                        break;
                    default:
                        _table.Project.ErrorManager.AddError(BasicErrorTypes.Error,
                            LanguageSupport.Instance().Translate("@PROJECTISSUES_UNKNOWNPLANTWIDE", n.Name),
                            LanguageSupport.Instance().Translate("@PROJECTISSUES_UNKNOWNPLANTWIDE_SUGGESTION"), 10);
                        break;
                }
            }
        }

        #region Create scheme functions

        /// <summary>
        /// Matches on the visible Text, which renaming changes.
        /// </summary>
        private bool ContainsTabWithTitle(string name)
        {
            foreach (EquationTab page in tc.TabPages)
            {
                if (page.Text == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matches on SumoName, the name CreateTabFromScheme numbers to keep new tabs unique.
        /// </summary>
        private bool ContainsTabWithSumoName(string name)
        {
            foreach (EquationTab page in tc.TabPages)
            {
                if (page.SumoName == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same result as GetEquationPages; DeletePlantwideTabCommand takes its snapshot through
        /// this method.
        /// </summary>
        public List<EquationTab> GetPages()
        {
            var result = new List<EquationTab>();
            foreach (EquationTab page in tc.TabPages) { result.Add(page); }
            return result;
        }

        /// <summary>
        /// Overlays tb_renametab on the selected tab's header with all its text selected; the edit
        /// ends in tb_renametab_KeyPress on Enter or Escape.
        /// </summary>
        private void mi_rename_Click(object sender, EventArgs e)
        {
            if (tc.SelectedTab != null)
            {
                var index = tc.SelectedIndex;
                var rect = tc.GetTabRect(index);


                this.tb_renametab.Left = rect.Left;
                this.tb_renametab.Top = rect.Top;
                this.tb_renametab.Width = rect.Width;
                this.tb_renametab.Height = rect.Height;

                this.tb_renametab.Text = tc.SelectedTab.Text;
                this.tb_renametab.Visible = true;
                this.tb_renametab.Focus();
                this.tb_renametab.SelectionStart = 0;
                this.tb_renametab.SelectionLength = this.tb_renametab.Text.Length;
            }
        }

        private void tb_renametab_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // A blank or whitespace-only name is ignored, but the box still closes; a valid
                // name is applied as an undoable command.
                if (tc.SelectedTab != null && !string.IsNullOrWhiteSpace(this.tb_renametab.Text))
                {
                    UndoManager.Instance.Execute(new RenamePlantwideTabCommand(_table.Project, this, tc.SelectedTab as EquationTab, this.tb_renametab.Text));
                }
                // Marking Enter handled stops the text box from processing the key further.
                e.Handled = true;
                this.tb_renametab.Visible = false;
                this.pn_table.Refresh();
            }
            else if (e.KeyChar == 27)
            {
                // Escape, character 27, closes the box without creating any command.
                this.tb_renametab.Visible = false;
                e.Handled = true;
                this.pn_table.Refresh();
            }
        }

        /// <summary>
        /// With no selected tab, null is passed and the command's page list stays unchanged.
        /// RefreshButtons redraws the tab buttons after the page list changes.
        /// </summary>
        private void mi_delete_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.Execute(new DeletePlantwideTabCommand(_table.Project, this, tc.SelectedTab as EquationTab));
            tc.RefreshButtons();
        }

        /// <summary>
        /// A double-click starts renaming only for the left button, inside the strip from
        /// UIButtonStartX to UIButtonEndX, and over a tab header; the tab is selected first so
        /// mi_rename_Click edits it.
        /// </summary>
        private void tc_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            if (e.Location.X < tc.UIButtonStartX) return;
            if (e.Location.X > tc.UIButtonEndX) return;

            for (int i = 0; i < tc.TabCount; i++)
            {
                if (tc.GetTabRect(i).Contains(e.Location))
                {
                    tc.SelectTab(i);
                    mi_rename_Click(sender, e);
                    return;
                }
            }
        }

        /// <summary>
        /// Starts a process whose FileName is the project's plant-wide code file path.
        /// </summary>
        private void bt_plantwide_Click(object sender, EventArgs e)
        {
            var fileopenplantwide = this._table.Project.GetPlantWideCodeFilePath(false);

            System.Diagnostics.Process fileOpenPlantwide = new System.Diagnostics.Process();
            fileOpenPlantwide.StartInfo.FileName = fileopenplantwide;
            fileOpenPlantwide.Start();
        }


        /// <summary>
        /// Writes the splitter fractions back to the project so Init and Monitor_VisibleChanged can
        /// restore them.
        /// </summary>
        private void fp_SplitterMoved(object sender, EventArgs e)
        {
            this._table.Project.HorizontalSplitterPercentagle = this.fp.HorizontalSplit;
            this._table.Project.VerticalSplitterPercentagle = this.fp.VerticalSplit;
        }

        /// <summary>
        /// Scales the 20-pixel tab button height by the DPI factor, e.g. 1.5 gives 30, then relays
        /// out the button column.
        /// </summary>
        public void DPIChanged(object sender, DPIChangedEventArgs e)
        {
            this.tc.ButtonHeight = (int)(Constants.DPI.DPIScale * 20.0f);
            pn_left.UpdateLayout();
        }

        /// <summary>
        /// Returns null when SchemeStore has no scheme for the key. The title is scheme.Name plus
        /// the smallest counter from 1 not already used as a SumoName: with X1 and X2 present it is
        /// X3, and with only X2 present it is X1. The tab is added through an undoable command.
        /// </summary>
        private GeneralEquationTab CreateTabFromScheme(string schemeName)
        {
            var scheme = SchemeStore.GetScheme(schemeName);
            if (scheme == null) { return null; }

            //Make a unique tab name
            var title = scheme.Name;
            var count = 1;
            while (ContainsTabWithSumoName(title + count))
            {
                count++;
            }

            var newTab = scheme.CreateEq(_table.Project, title + count);
            // Chart.Scheme records the key passed in, which can differ from scheme.Name used for
            // the title.
            newTab.Chart.Scheme = schemeName;

            UndoManager.Instance.Execute(new CommandAddEquationTab(_table.Project, newTab, tc));
            return newTab;
        }

        /// <summary>
        /// Each create button passes its own fixed scheme key to CreateTabFromScheme.
        /// </summary>
        private void bt_srt_Click(object sender, EventArgs e)
        {
            CreateTabFromScheme("SRT");
        }

        private void bt_sum_Click(object sender, EventArgs e)
        {
            CreateTabFromScheme("SUM");
        }

        private void bt_ratio_Click(object sender, EventArgs e)
        {
            CreateTabFromScheme("RATIO");
        }

        private void bt_flowdependence_Click(object sender, EventArgs e)
        {
            CreateTabFromScheme("FLOWDEPENDENCE");
        }

        /// <summary>
        /// Recomputes the button rows whenever the left pane is resized.
        /// </summary>
        private void pn_left_Resize(object sender, EventArgs e)
        {
            this.pn_left.UpdateLayout();
        }

        #endregion
    }
}
