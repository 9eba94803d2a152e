/*
 * Hosts the plant drawing board in a four-pane splitter, next to a toolbox of unit prototypes and
 * a tabbed panel for unit options. Clicking a toolbox item starts a drag. DragEnter opens an undo
 * group and creates the unit. DragOver moves it under the cursor. DragDrop closes the group, and
 * DragLeave cancels the group and undoes it. Selection changes on the board's PlantView pick the
 * automatic or manual options tab, and option clicks become grouped undoable commands. Splitter
 * fractions are written to the project and read back from it; pn and _table must be set through
 * ConnectBDBToPanel and Init before most handlers run, because they are used without null checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Sumo.Support.EventArguments;
using Sumo.Logic.Plants;
using System.Xml;
using System.Drawing;
using Sumo.GUI.Panels.PlantConfiguration.Commands;
using Sumo.SumoExport;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.GUI.Basic.ToolTips;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Basic.CategoryViewers;


namespace Sumo.GUI.Panels.PlantConfiguration
{
    internal class DrawingBoard : SumoTabPanel
    {
        /// <summary>
        /// Hosted board. Only the first non-null board passed to ConnectBDBToPanel is stored, and
        /// it is kept after DisconnectBDBFromPanel, so a later connect re-adds this same instance.
        /// </summary>
        private BasicDrawingBoard pn;
        private WorkingTable _table;
        /// <summary>
        /// Unit whose options are shown. It is refreshed from PlantView.Selected on every selection
        /// change and when the automatic tab is selected.
        /// </summary>
        private ProcUnit _elementinfoshown;

        /// <summary>
        /// Reassigned to the board's current PlantView each time this tab is entered.
        /// </summary>
        public static PlantView _debug_test;

        public bool Energy { get; set; }

        /// <summary>
        /// Limits the toolbox scroll range to content height minus visible height, clamped at 0.
        /// For example, estimated 600 and height 210 give 390, so a current offset of 450 is pulled
        /// back to 390. It is also called on EstimatedHeightChanged and from VisibleChanged with a
        /// null argument.
        /// </summary>
        private void pn_left_Resize(object sender, System.EventArgs e)
        {
              try
              {
                  float _min = cv_toolbox.EstimatedHeight - cv_toolbox.Height;
                  if (_min < 0) _min = 0;
                  if (_min < pn_left.VerticalScrollBar.Value)
                  {
                      pn_left.VerticalScrollBar.Value = _min;
                      cv_toolbox.ScrollUp = _min;
                  }

                  pn_left.VerticalScrollBar.PreferredMaximum = _min;
                  pn_left.VerticalScrollBar.ViewArea = cv_toolbox.Height;
                  pn_left.VerticalScrollBar.Refresh();
              }
              catch (Exception ex)
              {
                  // Failures are logged and reported to the user instead of escaping the resize
                  // event.
                  SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                  SumoLogger.LogException(ex);
                  SumoMessageBox.Show("Resize error occured. Please send the log to support@helpdesk.example (logs are found at View->Directories->Logs)");
              }
        }

        /// <summary>
        /// The tooltip is hidden because the item under it moves. The cast to int drops any
        /// fractional scroll offset before it is applied to the toolbox.
        /// </summary>
        private void VerticalScrollBar_Scroll(object sender, System.EventArgs e)
        {
            ToolTipWindow.HideToolTip();
            cv_toolbox.ScrollUp = (int)pn_left.VerticalScrollBar.Value;
            cv_toolbox.Refresh();
        }

        /// <summary>
        /// Reapplies the project's splitter fractions each time the panel becomes visible, so
        /// positions saved by fp_SplitterMoved survive tab switches. Nothing happens before Init
        /// has set _table.
        /// </summary>
        private void DrawingBoard_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                if (_table != null)
                {
                    pn_left_Resize(this, null);
                    fp.VerticalSplit = (float)_table.Project.VerticalSplitterPercentagle;
                    fp.HorizontalSplit = (float)_table.Project.HorizontalSplitterPercentagle;
                }
            }
        }

        /// <summary>
        /// Draws the text centred in a 50x50 bitmap, used as a placeholder icon. For example, text
        /// measuring 20x13 is drawn at (15, 19), since integer division gives 13/2 = 6.
        /// </summary>
        private Bitmap BitmapStr(string text)
        {
            Bitmap result = new Bitmap(50, 50);
            System.Drawing.Size size = TextRenderer.MeasureText(text, SystemFonts.CaptionFont);
            Graphics.FromImage(result).DrawString(text, SystemFonts.CaptionFont, new SolidBrush(Color.Black), 25 - size.Width / 2, 25 - size.Height / 2);
            return result;
        }

        private LanguageSupport _lang = LanguageSupport.Instance();

        public DrawingBoard()
        {
            InitializeComponent();

            DataGridViewColumn column = new DataGridViewColumn();
            column.HeaderText = "Value";
            column.CellTemplate = new DataGridViewTextBoxCell();
            column.FillWeight = 100.0F;
            column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // The left panel's scroll bar drives cv_toolbox.ScrollUp through
            // VerticalScrollBar_Scroll rather than scrolling the panel itself.
            pn_left.VerticalScrollBar.Show();

            lb_elementlist.BringToFront();
            cv_toolbox.BringToFront();

            pn_left.VerticalScrollBar.ValueChanged += new System.EventHandler(VerticalScrollBar_Scroll);
            pn_left.VerticalScrollBar.AttachedToControl = cv_toolbox;
            pn_left.VerticalScrollBar.SmallChange = 20;

            // A toolbox click starts the drag, and a change in content height recalculates the
            // scroll range.
            cv_toolbox.ObjectClick += new System.EventHandler<ObjectSelectedEventArgs>(UnitSelected);
            cv_toolbox.EstimatedHeightChanged += new System.EventHandler(pn_left_Resize);

            // Tab order matters: index 0 is the automatic page and index 1 the manual page, as
            // table_SelectionChanged and tc_puoptions_TabSelected assume.
            tc_puoptions.TabPages.Add(pn_locals);
            tc_puoptions.TabPages.Add(pn_puselect);

            Sumo.Support.Conversion.HoverFocusHelper.RegisterControl(cv_toolbox, null);
            Sumo.Support.Conversion.HoverFocusHelper.RegisterControl(pn_puselect, null);
        }

        /// <summary>
        /// Returns early when the board is already inside pn_right. This keeps the += subscriptions
        /// in pn_ActivateDragDrop from being added twice, and DisconnectBDBFromPanel removes them
        /// again so each connect/disconnect cycle leaves one subscription per event.
        /// </summary>
        public void ConnectBDBToPanel(BasicDrawingBoard drawingBoard)
        {
            if (drawingBoard == null)
            {
                return;
            }
            if (pn == null)
            {
                pn = drawingBoard;
            }
            if (pn_right.Contains(pn))
            {
                return;
            }
            pn.AllowBasicUnitSelect = true;
            pn.WarnEmptyPorts = true;
            pn.AllowMoveElements = true;
            pn.AllowPopupPanels = false;
            pn.EnablePlantModifiers(true);
            pn.TabIndex = 4;
            // The board scrolls with pn_right's scroll bars instead of its own.
            pn.SetScrollBars(pn_right.HorizontalScrollBar, pn_right.VerticalScrollBar);
            pn_right.Controls.Add(pn);
            pn.BringToFront();
            pn.Focus();
            this.pn_ActivateDragDrop();
        }

        public void DisconnectBDBFromPanel()
        {
            if (pn != null && pn_right.Contains(pn))
            {
                // Removing a newly created delegate works because delegates with the same target
                // and method compare equal.
                pn.DragEnter -= new DragEventHandler(this.pn_DragEnter);
                pn.DragDrop -= new DragEventHandler(this.pn_DragDrop);
                pn.DragOver -= new DragEventHandler(this.pn_DragOver);
                pn.DragLeave -= new EventHandler(this.pn_DragLeave);
                pn_right.Controls.Remove(pn);
            }
        }

        private void pn_ActivateDragDrop()
        {
            if (pn != null)
            {
                pn.AllowDrop = true;
                pn.DragEnter += new DragEventHandler(this.pn_DragEnter);
                pn.DragDrop += new DragEventHandler(this.pn_DragDrop);
                pn.DragOver += new DragEventHandler(this.pn_DragOver);
                pn.DragLeave += new EventHandler(this.pn_DragLeave);
            }
        }

        /// <summary>
        /// DragEventArgs carries screen coordinates. They go to client coordinates, then to table
        /// coordinates, and the dragged unit is reselected and moved there while the mouse moves.
        /// </summary>
        private void pn_DragOver(object sender, DragEventArgs e)
        {
            if (this._unitDraggedOntoTheBoard != null)
            {
                Point point = pn.PointToClient(new Point(e.X, e.Y));
                PointF point2 = pn.PlantView.TableCoords(point.X, point.Y);
                pn.PlantView.Selected = this._unitDraggedOntoTheBoard;
                pn.MsCreate_UnitMove(point2);
                pn.Refresh();
            }
        }

        /// <summary>
        /// Backs out the unit created in DragEnter. The group opened there is finished before Undo
        /// so the whole group is reverted, and the redo entry is dropped so the addition cannot be
        /// redone. The cursor hidden on enter is shown again.
        /// </summary>
        private void pn_DragLeave(object sender, EventArgs e)
        {
            if (this._unitDraggedOntoTheBoard != null)
            {
                this._table.CancelAddingUnit(this._unitDraggedOntoTheBoard);
                UndoManager.Instance.FinishGroupCommandExecution();
                UndoManager.Instance.Undo(null);
                UndoManager.Instance.DropRedoCommand(null);
            }
            Cursor.Show();
            pn.MsCreate_UnitDropped();
            this._unitDraggedOntoTheBoard = null;
        }

        /// <summary>
        /// Non-null only during a drag over the board. DragEnter first sets it to the palette
        /// prototype, then replaces it with the unit created from that prototype.
        /// </summary>
        ProcUnit _unitDraggedOntoTheBoard;

        /// <summary>
        /// Makes sure the prototype's data is loaded before dragging. On failure an error is shown
        /// and no drag starts. DoDragDrop does not return until the drag ends, and DragEnter only
        /// reacts when the data reads as ObjectSelectedEventArgs.
        /// </summary>
        private void UnitSelected(object sender, ObjectSelectedEventArgs e)
        {
            if (!_table.UnitPalette.EnsureLoad((ProcUnit)e.Object))
            {
                SumoMessageBox.Show(_lang.Translate("@ERROR_DRAWINGBOARD_IO_CANNOTLOADUNIT"),
                _lang.Translate("@ERROR_GUI_TITLE"), MessageBoxButtons.OK,
                MessageBoxIcon.Hand);
                return;
            }
            if (pn != null)
            {
                pn.DoDragDrop(this.cv_toolbox.Selected, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// The guard ignores repeat DragEnter events while a unit is already being dragged. The
        /// undo group is opened before CreateUnit so that creating the unit and later edits fall
        /// into one group.
        /// </summary>
        private void pn_DragEnter(object sender, DragEventArgs e)
        {
            if (this._unitDraggedOntoTheBoard != null)
            {
                return;
            }
            ObjectSelectedEventArgs ooo = (ObjectSelectedEventArgs)e.Data.GetData(typeof(ObjectSelectedEventArgs));
            if (ooo != null)
            {
                UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                this._unitDraggedOntoTheBoard = (ProcUnit)ooo.Object;
                e.Effect = DragDropEffects.Move;
                Cursor.Hide();
                // CreateUnit reads the prototype from _unitDraggedOntoTheBoard, so the field must
                // hold the prototype before this call overwrites it with the created unit.
                this._unitDraggedOntoTheBoard = this.CreateUnit(new Point(e.X, e.Y));
                pn.Focus();
            }
        }

        /// <summary>
        /// Ends a drag that completed on the board. When FinishGroupCommandExecution reports false,
        /// the selection is cleared. The cursor is restored in every case.
        /// </summary>
        private void pn_DragDrop(object sender, DragEventArgs e)
        {
            if (this._unitDraggedOntoTheBoard != null)
            {
                if (!UndoManager.Instance.FinishGroupCommandExecution())
                {
                    pn.PlantView.Selected = null;
                }
                this._unitDraggedOntoTheBoard = null;
                pn.Focus();
            }
            pn.MsCreate_UnitDropped();
            Cursor.Show();
        }

        /// <summary>
        /// Adds a copy of the prototype to the working table and centres it on the screen point p.
        /// For example, table point (200, 100) with a 40x30 unit gives Left 180 and Top 85. The
        /// selection is set to the new unit, and the options panel is then synced.
        /// </summary>
        private ProcUnit CreateUnit(Point p)
        {

            if (pn != null)
            {
                Point p2 = pn.PointToClient(p);
                PointF pointF = pn.PlantView.TableCoords(p2.X, p2.Y);
                ProcUnit procUnit = this._table.AddUnit(this._unitDraggedOntoTheBoard, true);
                pn.PlantView.Selected = procUnit;
                pn.PlantView.ClearUnitSelection();
                pn.PlantView.AddUnitToSelection(procUnit);
                if (procUnit == null)
                {
                    return null;
                }
                procUnit.Left = pointF.X - procUnit.Width / 2f;
                procUnit.Top = pointF.Y - procUnit.Height / 2f;
                pn.Refresh();
                this.table_SelectionChanged(this, EventArgs.Empty);
                return procUnit;
            }
            return null;
        }

        /// <summary>
        /// Stores the working table, registers the label and tab texts for translation, and applies
        /// the project's splitter fractions when a project exists.
        /// </summary>
        public void Init(WorkingTable table)
        {
            _table = table;

            _lang.AddControl(lb_elementlist, LanguageSupport.ControlText, "@TR_DRAWINGBOARD_LABEL_ELEMENTLIST");
            _lang.AddControl(pn_locals, LanguageSupport.ControlText, "@TR_DRAWINGBOARD_BUTTON_AUTO");
            _lang.AddControl(pn_puselect, LanguageSupport.ControlText, "@TR_DRAWINGBOARD_BUTTON_MANUAL");


            if (_table.Project != null)
            {
                fp.HorizontalSplit = (float)_table.Project.HorizontalSplitterPercentagle;
                fp.VerticalSplit = (float)_table.Project.VerticalSplitterPercentagle;
            }
        }

        /// <summary>
        /// Rebuilds the toolbox with one entry per multi-unit default prototype, skipping those
        /// without a default and the two empty-input components. Entries are grouped by category,
        /// sorted, and the "Bioreactors" category is opened when present.
        /// </summary>
        public void FillCategoryViewer()
        {
            cv_toolbox.Clear();
            foreach (MultiProcessUnit item in UnitPalette.Instance().MultiPUs.Values)
            {
                ProcUnit @default = item.DefaultPrototype;
                if (@default != null && !(@default.Shared.CompName == "EmptyInput") && !(@default.Shared.CompName == "EmptyInputGas"))
                {

                    Image image = @default.GetStandardImage();
                    if (image == null)
                    {
                        image = BitmapStr("PU");
                    }
                    this.cv_toolbox.AddObject(@default, image, @default.Shared.MultiPU.CompName, @default.Shared.Category);
                }
            }
            cv_toolbox.Sort();
            if (cv_toolbox.Categories.ContainsKey("Bioreactors"))
            {
                cv_toolbox.Categories["Bioreactors"].Closed = false;
            }
        }
        /// <summary>
        /// Chooses the options tab from the selected unit. A unit not auto-chosen goes to the
        /// manual tab (1). A unit whose multi-unit has no GUI groups is forced to manual and the
        /// automatic page is disabled. For example, auto-chosen with 3 groups gives tab 0 enabled,
        /// and 0 groups gives tab 1 with pn_locals disabled.
        /// </summary>
        private void table_SelectionChanged(object sender, EventArgs e)
        {
            _elementinfoshown = pn.PlantView.Selected;
            if (_elementinfoshown != null)
            {
                bool manualy = !pn.PlantView.Selected.AutoChosenPU;
                bool forced = false;
                if ((pn.PlantView.Selected != null) && (pn.PlantView.Selected.Shared.MultiPU.ModelBased.GUIGroups.Count == 0))
                {
                    forced = true;
                    manualy = true;
                }
                tc_puoptions.SelectTab(manualy ? 1 : 0);
                pn_locals.Enabled = !forced;
            }
            else
            {
                pn_puselect.Clear();
                pn_locals.Enabled = true;
            }
            tc_puoptions.RefreshButtons();
        }

        /// <summary>
        /// Subscribes while the tab is active and unsubscribes on leave, so selection events are
        /// processed only here. The immediate call syncs the panel with the current selection.
        /// </summary>
        protected override void OnTabPanelEntered()
        {
            _debug_test = pn.PlantView;
            pn.PlantView.SelectionChanged += new System.EventHandler(table_SelectionChanged);
            table_SelectionChanged(this, EventArgs.Empty);
        }

        protected override void OnTabPanelLeft()
        {
            pn.PlantView.SelectionChanged -= new System.EventHandler(table_SelectionChanged);
        }

        public void ClearControl()
        {
        }

        public void ObjectXML(IStringBuilder sbuilder, string tab)
        {
        }

        /// <summary>
        /// Only "srtdefinition" children are read; they go to the plant-wide environment, and other
        /// children are ignored.
        /// </summary>
        public void FromXML(XmlNode node)
        {
            foreach (var item in node.ChildNodes)
            {
                if (((XmlNode)item).Name == "srtdefinition")
                {
                    _table.Project.Environment.PlantWide.FromXML((XmlNode)item);
                }
            }
        }


        /// <summary>
        /// Saves the splitter fractions into the project, where VisibleChanged and Init read them
        /// back.
        /// </summary>
        private void fp_SplitterMoved(object sender, EventArgs e)
        {
            _table.Project.VerticalSplitterPercentagle = fp.VerticalSplit;
            _table.Project.HorizontalSplitterPercentagle = fp.HorizontalSplit;
        }

        /// <summary>
        /// Scales base sizes by the DPI factor, replacing the designer values. For example, a scale
        /// of 1.5 gives category space 36, item size 36, grid 45 and button height 30.
        /// </summary>
        public void DPIChanged(object sender, DPIChangedEventArgs e)
        {
            cv_toolbox.CategorySpace = 24 * Sumo.Support.DataManipulation.Constants.DPI.DPIScale;
            cv_toolbox.ItemSize = 24 * Sumo.Support.DataManipulation.Constants.DPI.DPIScale;
            cv_toolbox.GridSize = 30 * Sumo.Support.DataManipulation.Constants.DPI.DPIScale;

            tc_puoptions.ButtonHeight = (int)(20 * Sumo.Support.DataManipulation.Constants.DPI.DPIScale);
        }

        /// <summary>
        /// e.Msg2 is the palette key of the chosen unit. Only selected units with the same
        /// multi-unit but a different component are switched, all in one undo group, and no group
        /// is opened when nothing changes.
        /// </summary>
        private void AttributeClicked_Manual(DoubleStringEventArgs e)
        {
            ProcUnit procUnit = UnitPalette.Instance().Units[e.Msg2];
            List<ICommand> list = new List<ICommand>();
            foreach (ProcUnit item in pn.PlantView.SelectedUnits)
            {
                if (item.Shared.MultiPU == procUnit.Shared.MultiPU && item.Shared.CompName != procUnit.Shared.CompName)
                {
                    list.Add(new ChangeProcessUnitCommand(_table.Project, item, procUnit, false, null));
                }
            }
            if (list.Count > 0)
            {
                UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                foreach (ChangeProcessUnitCommand item2 in list)
                {
                    UndoManager.Instance.Execute(item2);
                }
                UndoManager.Instance.FinishGroupCommandExecution();
            }
        }

        /// <summary>
        /// The new value is the inverse of the primary selected unit's attribute, applied to every
        /// selected unit that has the attribute and differs. For example, a primary value of true
        /// gives false, and units already false are skipped.
        /// </summary>
        private void AttributeClicked_Attribute(DoubleStringEventArgs e)
        {
            List<ICommand> list = new List<ICommand>();
            bool flag = !pn.PlantView.Selected.Attributes.PULevelAttributes[e.Msg2].Value;
            foreach (ProcUnit item in pn.PlantView.SelectedUnits)
            {
                if (item.Attributes.PULevelAttributes.ContainsKey(e.Msg2) && item.Attributes.PULevelAttributes[e.Msg2].Value != flag)
                {
                    list.Add(new ChangeAttribute(item, e.Msg2, flag));

                }
            }
            if (list.Count > 0)
            {
                UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                foreach (ICommand item2 in list)
                {
                    UndoManager.Instance.Execute(item2);
                }
                UndoManager.Instance.FinishGroupCommandExecution();
            }
        }

        /// <summary>
        /// e.Msg1 names the GUI group and e.Msg2 the chosen symbol. Only units with the primary
        /// unit's component and a different current symbol are changed.
        /// </summary>
        private void AttributeClicked_GUIGroup(DoubleStringEventArgs e)
        {
            List<ICommand> list = new List<ICommand>();
            foreach (ProcUnit item in pn.PlantView.SelectedUnits)
            {
                if (item.Shared.CompName == pn.PlantView.Selected.Shared.CompName && item.ModelBased.GUIGroups[e.Msg1].Selected.Symbol != e.Msg2)
                {
                    list.Add(new ChangePUOption(_table.Project, item, e));
                }
            }
            if (list.Count > 0)
            {
                UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                foreach (ICommand item2 in list)
                {
                    UndoManager.Instance.Execute(item2);
                }
                UndoManager.Instance.FinishGroupCommandExecution();
            }
        }

        private void AttributeClicked_AttributeGroup(DoubleStringEventArgs e)
        {
            // Strips the three-character "__/" prefix, so "__/Aeration" becomes "Aeration".
            string groupName = e.Msg1.Substring(3);
            List<ICommand> list = new List<ICommand>();
            foreach (ProcUnit item in pn.PlantView.SelectedUnits)
            {
                if (item.Shared.CompName == pn.PlantView.Selected.Shared.CompName && item.Attributes.AttributeGroups[groupName].Selected.Symbol != e.Msg2)
                {
                    list.Add(new ChangeAttributeGroupSelection(item, groupName, e.Msg2, _elementinfoshown.AutoChosenPU));
                }
            }
            if (list.Count > 0)
            {
                UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                foreach (ICommand item2 in list)
                {
                    UndoManager.Instance.Execute(item2);
                }
                UndoManager.Instance.FinishGroupCommandExecution();
            }
        }

        /// <summary>
        /// Routes by e.Msg1: "__Manual" switches the unit type, "__Attributes" toggles an
        /// attribute, a "__/" prefix selects in an attribute group, and anything else is a GUI
        /// group name. Tabs and board are refreshed afterwards.
        /// </summary>
        private void pn_puselect_AttributeClicked(object sender, DoubleStringEventArgs e)
        {

            if (e.Msg1 == "__Manual")
            {
                AttributeClicked_Manual(e);
            }
            else
            {
                if (e.Msg1 == "__Attributes")
                {
                    AttributeClicked_Attribute(e);
                }
                else if (e.Msg1.StartsWith("__/"))
                {
                    AttributeClicked_AttributeGroup(e);
                }
                else
                {
                    AttributeClicked_GUIGroup(e);
                }
            }
            table_SelectionChanged(this, EventArgs.Empty);
            pn.PleaseRefresh();
        }

        /// <summary>
        /// SpecAngles is zeroed so the preview draws unrotated, then restored so the unit on the
        /// board keeps its rotation.
        /// </summary>
        private void pb_elemshow_Paint(object sender, PaintEventArgs e)
        {
            if (_elementinfoshown != null)
            {
                float specAngles = this._elementinfoshown.SpecAngles;
                this._elementinfoshown.SpecAngles = 0f;
                this._elementinfoshown.PaintRec(e.Graphics, this._elementinfoshown.Size.Width / 2f + 10f, this._elementinfoshown.Size.Height / 2f + 20f, this._elementinfoshown.Size.Width, this._elementinfoshown.Size.Height, 0, true, true, 1f);
                this._elementinfoshown.SpecAngles = specAngles;
            }
        }

        /// <summary>
        /// Toggles automatic choice for the shown unit. When switching to automatic, a prototype is
        /// chosen and the unit is swapped only when it shares the multi-unit but differs in
        /// component.
        /// </summary>
        private void bt_manual_Click(object sender, EventArgs e)
        {
            if (_elementinfoshown != null)
            {
                _elementinfoshown.AutoChosenPU = !_elementinfoshown.AutoChosenPU;
                if (_elementinfoshown.AutoChosenPU)
                {

                    Dictionary<string, Attribute<string>> newAttrDic;
                    ProcUnit newPU = _elementinfoshown.ModelBased.ChoosePrototype(_table, out newAttrDic);

                    if ((_elementinfoshown.Shared.MultiPU == newPU.Shared.MultiPU) &&
                        (_elementinfoshown.Shared.CompName != newPU.Shared.CompName))
                    {
                        UndoManager.Instance.Execute(new ChangeProcessUnitCommand(_table.Project, _elementinfoshown, newPU, true, newAttrDic));
                    }
                }

                table_SelectionChanged(sender, e);
            }
        }

        /// <summary>
        /// On the automatic tab, a unit still set to manual gets a chosen prototype applied through
        /// an undoable command, with no same-component check. The selection panel is then filled in
        /// automatic mode and placed back into pn_locals. The manual tab fills it in manual mode.
        /// </summary>
        private void tc_puoptions_TabSelected(object sender, EventArgs e)
        {
            if (tc_puoptions.SelectedIndex == 0)
            {
                if (this.pn.PlantView.Selected != null)
                {
                    _elementinfoshown = pn.PlantView.Selected;
                    if (!this.pn.PlantView.Selected.AutoChosenPU)
                    {

                        Dictionary<string, Attribute<string>> newAttrDic;
                        ProcUnit newPU = _elementinfoshown.ModelBased.ChoosePrototype(_table, out newAttrDic);

                        UndoManager.Instance.Execute(new ChangeProcessUnitCommand(_table.Project, _elementinfoshown, newPU, true, newAttrDic));
                    }
                }

                pn_puselect.SelectPU(pn.PlantView.Selected, pn.PlantView.SelectedUnits, false);
                pn_locals.Controls.Add(pn_puselect);
            }
            else
            {
                pn_puselect.SelectPU(pn.PlantView.Selected, pn.PlantView.SelectedUnits, true);
            }
            pn.PleaseRefresh();
        }

        private System.ComponentModel.IContainer components = null;
        private DyPanel pn_table;
        private DyPanel pn_left;
        private CategoryViewer cv_toolbox;
        private Label lb_elementlist;
        private DyPanel pn_right;
        private DyPanel pn_locals;
        /// <summary>
        /// Four-pane splitter: toolbox at top left, board host at top right, options tabs at bottom
        /// left, and pn_table at bottom right.
        /// </summary>
        private FourPanelControl fp;
        private PUSelectPanel pn_puselect;
        private DyPanelTC tc_puoptions;

        /// <summary>
        /// Disposes the designer container before the base class cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Layout is suspended while children and properties are set, then resumed
        /// once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.fp = new FourPanelControl();
            this.tc_puoptions = new DyPanelTC();
            this.pn_table = new DyPanel();
            this.pn_left = new DyPanel();
            this.cv_toolbox = new CategoryViewer();
            this.lb_elementlist = new Label();
            this.pn_locals = new DyPanel();
            this.pn_puselect = new PUSelectPanel();
            this.pn_right = new DyPanel();
            this.fp.SuspendLayout();
            this.pn_left.SuspendLayout();
            this.pn_locals.SuspendLayout();
            this.SuspendLayout();
            // 
            // fp
            // 
            this.fp.BackColor = Color.White;
            this.fp.BottomLeft = this.tc_puoptions;
            this.fp.BottomRight = this.pn_table;
            this.fp.Controls.Add(this.pn_table);
            this.fp.Controls.Add(this.tc_puoptions);
            this.fp.Controls.Add(this.pn_left);
            this.fp.Controls.Add(this.pn_right);
            this.fp.Dock = DockStyle.Fill;
            this.fp.HorizontalSplit = 0.5F;
            this.fp.Location = new Point(0, 0);
            this.fp.Margin = new Padding(4);
            this.fp.MinSize = 50;
            this.fp.Name = "fp";
            this.fp.PanelsBackBottom = Color.White;
            this.fp.PanelsBackTop = Color.LightBlue;
            this.fp.Size = new System.Drawing.Size(933, 492);
            this.fp.TabIndex = 2;
            this.fp.TopLeft = this.pn_left;
            this.fp.TopRight = this.pn_right;
            this.fp.VerticalSplit = 0.5F;
            this.fp.SplitterMoved += new System.EventHandler(this.fp_SplitterMoved);
            // 
            // tc_puoptions
            // 
            this.tc_puoptions.BackColor = Color.White;
            this.tc_puoptions.ButtonHeight = 20;
            this.tc_puoptions.ButtonLineRightMargin = 0;
            this.tc_puoptions.FirstButtonX = 0;
            this.tc_puoptions.HoverFont = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold);
            this.tc_puoptions.Location = new Point(10, 251);
            this.tc_puoptions.Name = "tc_puoptions";
            this.tc_puoptions.Padding = new Padding(0, 20, 0, 0);
            this.tc_puoptions.Size = new System.Drawing.Size(451, 231);
            this.tc_puoptions.TabButtonStyle = TabButtonStyle.Skretch;
            this.tc_puoptions.TabIndex = 3;
            this.tc_puoptions.TitleMargin = 2F;
            this.tc_puoptions.TabSelected += new System.EventHandler(this.tc_puoptions_TabSelected);
            // 
            // pn_table
            // 
            this.pn_table.AutoVertical = false;
            this.pn_table.BackColor = Color.White;
            this.pn_table.Location = new Point(471, 251);
            this.pn_table.Margin = new Padding(4);
            this.pn_table.Name = "pn_table";
            this.pn_table.ShowScrollbars = false;
            this.pn_table.Size = new System.Drawing.Size(452, 231);
            this.pn_table.TabIndex = 0;
            // 
            // pn_left
            // 
            this.pn_left.AutoVertical = false;
            this.pn_left.BackColor = Color.White;
            this.pn_left.Controls.Add(this.cv_toolbox);
            this.pn_left.Controls.Add(this.lb_elementlist);
            this.pn_left.Controls.Add(this.pn_locals);
            this.pn_left.Location = new Point(10, 10);
            this.pn_left.Margin = new Padding(4);
            this.pn_left.Name = "pn_left";
            this.pn_left.ShowScrollbars = false;
            this.pn_left.Size = new System.Drawing.Size(451, 231);
            this.pn_left.TabIndex = 0;
            this.pn_left.Resize += new System.EventHandler(this.pn_left_Resize);
            // 
            // cv_toolbox
            // 
            this.cv_toolbox.CategorySpace = 24F;
            this.cv_toolbox.Dock = DockStyle.Fill;
            this.cv_toolbox.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.cv_toolbox.GridSize = 40F;
            this.cv_toolbox.ItemSize = 36F;
            this.cv_toolbox.LanguageComponent = "DRAWINGBOARD";
            this.cv_toolbox.Location = new Point(0, 21);
            this.cv_toolbox.Margin = new Padding(5);
            this.cv_toolbox.Name = "cv_toolbox";
            this.cv_toolbox.ScrollUp = 0F;
            this.cv_toolbox.Selected = null;
            this.cv_toolbox.Size = new System.Drawing.Size(451, 210);
            this.cv_toolbox.TabIndex = 2;
            // 
            // lb_elementlist
            // 
            this.lb_elementlist.AutoSize = true;
            this.lb_elementlist.BackColor = Color.White;
            this.lb_elementlist.Dock = DockStyle.Top;
            this.lb_elementlist.Font = new Font("Calibri", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.lb_elementlist.ForeColor = Color.Navy;
            this.lb_elementlist.Location = new Point(0, 0);
            this.lb_elementlist.Margin = new Padding(4, 0, 4, 0);
            this.lb_elementlist.Name = "lb_elementlist";
            this.lb_elementlist.Size = new System.Drawing.Size(92, 21);
            this.lb_elementlist.TabIndex = 3;
            this.lb_elementlist.Text = "element list";
            // 
            // pn_locals
            // 
            this.pn_locals.AutoVertical = false;
            this.pn_locals.BackColor = Color.White;
            this.pn_locals.Controls.Add(this.pn_puselect);
            this.pn_locals.Location = new Point(10, 251);
            this.pn_locals.Margin = new Padding(4);
            this.pn_locals.Name = "pn_locals";
            this.pn_locals.ShowScrollbars = false;
            this.pn_locals.Size = new System.Drawing.Size(451, 231);
            this.pn_locals.TabIndex = 0;
            // 
            // pn_puselect
            // 
            this.pn_puselect.AutoHorizontal = true;
            this.pn_puselect.AutoHorizontalVal = 0;
            this.pn_puselect.AutoVertical = true;
            this.pn_puselect.AutoVerticalVal = 0;
            this.pn_puselect.BackColor = Color.White;
            this.pn_puselect.Dock = DockStyle.Fill;
            this.pn_puselect.Location = new Point(0, 0);
            this.pn_puselect.Manual = false;
            this.pn_puselect.Name = "pn_puselect";
            this.pn_puselect.ShowScrollbars = true;
            this.pn_puselect.Size = new System.Drawing.Size(451, 231);
            this.pn_puselect.TabIndex = 2;
            this.pn_puselect.AttributeClicked += new System.EventHandler<DoubleStringEventArgs>(this.pn_puselect_AttributeClicked);
            // 
            // pn_right
            // 
            this.pn_right.AutoVertical = false;
            this.pn_right.BackColor = Color.White;
            this.pn_right.Location = new Point(471, 10);
            this.pn_right.Margin = new Padding(4);
            this.pn_right.Name = "pn_right";
            this.pn_right.ShowScrollbars = true;
            this.pn_right.Size = new System.Drawing.Size(452, 231);
            this.pn_right.TabIndex = 0;
            // 
            // DrawingBoard
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(0, 0, 0, 0);
            this.Controls.Add(this.fp);
            this.Margin = new Padding(4);
            this.Name = "DrawingBoard";
            this.Size = new System.Drawing.Size(933, 492);
            this.VisibleChanged += new System.EventHandler(this.DrawingBoard_VisibleChanged);
            this.fp.ResumeLayout(false);
            this.pn_left.ResumeLayout(false);
            this.pn_left.PerformLayout();
            this.pn_locals.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }

}
