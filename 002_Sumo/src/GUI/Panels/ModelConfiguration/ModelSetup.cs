/*
 * Hosts the model-setup tab. The user picks a global model from a library viewer or from model
 * options, browses its parameter tables and state variables in a side list, and edits global
 * values or per-unit overrides for the units selected on a shared drawing board. Init must run
 * before the tab is used, and ConnectBDBToPanel attaches the board. ShowModel fills the list;
 * choosing an entry fills the global grids, and UpdateLocalTable derives the local grids from the
 * selected units. Edits go to the UndoManager singleton as commands, grouped when several units
 * change, and its undo, redo and execute events refresh the grids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Sumo.Logic.Models;
using Sumo.Support.Undomanager;
using Sumo.SumoExport;
using Sumo.Support.EventArguments;
using Sumo.Support.DataManipulation;
using Sumo.Logic.SystemCodes;
using Sumo.Logic.SystemCodes.Commands;
using Sumo.Logic.Plants;
using Sumo.Engine;
using Sumo.GUI.Panels.ModelConfiguration.Commands;
using Sumo.GUI.Basic.TableViews.StateVariableDescriptors;
using Sumo.GUI.Basic.TableViews;
using Sumo.GUI.Basic.TableViews.Interfaces;
using Sumo.GUI.Panels.InputConfiguration.Commands;
using Sumo.GUI.Basic.Panels;
using Sumo.GUI.Basic.TableViews.ParameterDescriptors;
using Sumo.GUI.Basic.Drawingboards;
using Sumo.Support.Logging;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Panels.ModelConfiguration
{
    internal partial class ModelSetup: SumoTabPanel
    {
        /// <summary>
        /// Drawing board whose PlantView supplies the selected process units. It is set by
        /// ConnectBDBToPanel or, failing that, taken from the project environment in
        /// SelectUnitForWatching, and most handlers below read it directly, so it must be set
        /// before they run.
        /// </summary>
        private BasicDrawingBoard pn;
        /// <summary>
        /// Set by Init and the source of the global model, model palette and project; handlers that
        /// may run before Init test it for null.
        /// </summary>
        private WorkingTable _table;
        /// <summary>
        /// Model whose parameter tables are listed in lb_partable; only ShowModel assigns it, and
        /// both list handlers return early while it is null.
        /// </summary>
        private Model _modelshown;
        private ProtoEngine _engine;
        /// <summary>
        /// Option row whose value is "advancedmodel", found while Init lays out option labels;
        /// _table_GlobalModelChanged searches this row's table for the row naming the global model.
        /// </summary>
        private ModelOptionParameter _advancedmop;
        private ModelOptionTableCollection _modeloptions;
        /// <summary>
        /// When false, parameter tables marked advanced are filtered out of the list, and the
        /// state-variable title and list stay hidden.
        /// </summary>
        private bool _showadvancedparameters = false;

        /// <summary>
        /// Raised by ModelClick only when the clicked model differs from the current global model,
        /// carrying the table, the old model and the new one.
        /// </summary>
        public event EventHandler<ModelChangedArgs> ModelChanged;

        public Sumo.Logic.Projects.V1.BasicProject Project { get; set; }
        /// <summary>
        /// Setting the flag also shows or hides the state-variable title and list, then rebuilds
        /// the list through ShowModel so the new filter applies at once; before Init there is
        /// nothing to rebuild.
        /// </summary>
        public bool ShowAdvancedParameters
        {
            get { return _showadvancedparameters; }
            set
            {
                _showadvancedparameters = value;
                lb_svtitle.Visible = value;
                lb_statevariables.Visible = value;
                if(_table != null)
                    ShowModel(_table.GlobalModel);
            }
        }
        public ModelOptionParameter AdvancedMOP
        {
            get
            {
                return _advancedmop;
            }
        }

		/// <summary>
		/// Adjusts the window styles used when the handle is created: one bit is cleared from Style
		/// and the same-valued bit is set in ExStyle.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.Style &= ~0x02000000;
				cp.ExStyle |= 0x02000000;
				return cp;
			}
		}

        /// <summary>
        /// Handles a click in the library viewer and is also called directly by
        /// modeloptions_SpecialValue. The palette must load the model first; on failure the error
        /// is logged, a message box is shown and nothing else changes.
        /// </summary>
        private void ModelClick(object sender, Basic.CategoryViewers.ObjectSelectedEventArgs e)
        {
            Model m = (Model)e.Object;
            if (!this._table.ModelPalette.EnsureLoad(m))
            {
                SumoLogger.LogError(LogCategory.SETUP, "Unable to load model: " + m.Name);
                SumoMessageBox.Show("Sumo was unable to load model " + m.Name);
                return;
            }

            // The event fires only for a different model, but ShowModel runs either way, so
            // clicking the current model still refreshes the list.
            if(m != this._table.GlobalModel && ModelChanged != null)
                ModelChanged(this, new ModelChangedArgs(this._table, this._table.GlobalModel, m));
            
            ShowModel(m);
        }

        /// <summary>
        /// Rebuilds the parameter-table list for the given model, keeping only tables allowed by
        /// the advanced filter, then refreshes the grids, the global label, the local side and the
        /// list heights. The global label takes its name from the table's global model, not from
        /// the argument.
        /// </summary>
        private void ShowModel(Model model)
        {
            _modelshown = model;
            // The index is read before Clear because clearing the items drops the selection.
            // Example: index 3 with a new model that shows only 2 tables fails the check and
            // leaves nothing selected; index -1 always passes and stays -1.
            int loadedindex = lb_partable.SelectedIndex;
            lb_partable.Items.Clear();
            foreach (ParameterTable px in model.Parameters.Tables)
            {

                if (ShowAdvancedParameters || !px.MarkedAdvanced)
                {
                    lb_partable.Items.Add(px.Name);
                }
            }
            if (loadedindex < lb_partable.Items.Count)
            {
                lb_partable.SelectedIndex = loadedindex;
            }
            // Called explicitly so the grids follow the new model even when no index was restored;
            // with index -1 the handler only checks the shown model and changes nothing.
            lb_partable_SelectedIndexChanged(this, EventArgs.Empty);
            lb_global.Text = LanguageSupport.Instance().Translate("@TR_MODELSETUP_LABEL_GLOBAL", new string[] { this._table.GlobalModel.Name });
            SelectUnitForWatching();
            SetListboxHeights();
        }
        /// <summary>
        /// Entering the tab reuses the board's selection handler, so the local side matches
        /// whatever units are currently selected on the shared board.
        /// </summary>
        protected override void OnTabPanelEntered()
        {
            pn_SelectionChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each time the panel becomes visible after Init, the library scroll range is recomputed,
        /// the splitter fractions stored on the project are restored and the list is rebuilt for
        /// the global model.
        /// </summary>
        private void ModelSetup_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible && _table != null)
            {
                pn_left_Resize(sender, e);
                fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
                fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
                ShowModel(_table.GlobalModel);
            }
        }

        /// <summary>
        /// Wired to both Undone and Redone and active only while visible. A group command undone
        /// while the parameter grid shows refills that grid through the list handler and stops
        /// there. A global-model change reselects the model in the viewer. Otherwise, while the
        /// state grid shows, handling or option changes make both state grids re-read their rows.
        /// </summary>
        private void UndoManager_Undone(object sender, UndoableCommandEventArgs e)
        {
            if (Visible)
            {
                if (_modelshown != null && stv_globalParameters.Visible && e.Command is GroupCommand)
                {
                    lb_partable_SelectedIndexChanged(sender, e);
                    return;
                }

                if (e.Command is ChangeGlobalModelCommand)
                {
                    ml_chooser.SelectObject(_table.GlobalModel);
                    ml_chooser.Refresh();
                }
                else if(stv_states.Visible)
                {
                    if (e.Command is ChangeStateVariableHandlingCommand || e.Command is ChangeModelOptionCommand)
                    {
                        stv_states.RefreshData();
                        stv_localstates.RefreshData();
                    }
                }
            }
        }
        /// <summary>
        /// After any executed command, an option change re-reads both state grids when they are
        /// visible; other commands are ignored here.
        /// </summary>
        private void UndoManager_Executed(object sender, UndoableCommandEventArgs e)
        {
            if (stv_states.Visible && e.Command is ChangeModelOptionCommand)
            {
                stv_states.RefreshData();
                stv_localstates.RefreshData();
            }
        }

        /// <summary>
        /// Keeps the viewer's drawing offset in step with the panel's scrollbar; the value is cast
        /// to int before it is stored.
        /// </summary>
        private void VerticalScrollBar_Scroll(object sender, EventArgs e)
        {
            ml_chooser.ScrollUp = (int)pn_advanced.VerticalScrollBar.Value;
            ml_chooser.Refresh();
        }

        /// <summary>
        /// Adds each model to the library viewer as the palette reports it loaded, filed under the
        /// model's own name and category.
        /// </summary>
        private void ModelLoaded(object sender, ModelEventArgs e)
        {
            ml_chooser.AddObject(e.Model, e.Model.Name, e.Model.Category);
        }

        /// <summary>
        /// Wired to the board's selection change. When units are selected but none is the primary
        /// Selected unit, the first selected one becomes it before the local side is rebuilt.
        /// Before Init all four grids are simply hidden and the preview is repainted.
        /// </summary>
        private void pn_SelectionChanged(object sender, EventArgs e)
        {
            if (_table != null)
            {
                if(pn.PlantView.SelectedUnits.Any() && pn.PlantView.Selected == null)
                {
                    pn.PlantView.Selected = pn.PlantView.SelectedUnits.First();
                }
                SelectUnitForWatching();
            }
            else
            {
                stv_globalParameters.Hide();
                stv_states.Hide();
                stv_localstates.Hide();
                stv_localparameters.Hide();
                pb_elemshow.Refresh();
            }
        }

        /// <summary>
        /// Recomputes the library scrollbar range as estimated content height minus visible height,
        /// floored at zero. Example: content 500 and visible 182 give 318; a bar sitting at 400 is
        /// pulled back to 318 together with the viewer offset. Any exception is logged and reported
        /// in a message box instead of propagating.
        /// </summary>
        private void pn_left_Resize(object sender, EventArgs e)
        {
            try
            {
                float estimatedscroll = ml_chooser.EstimatedHeight - ml_chooser.Height;
                if (estimatedscroll < 0) estimatedscroll = 0;
                if (estimatedscroll < pn_advanced.VerticalScrollBar.Value)
                {
                    pn_advanced.VerticalScrollBar.Value = estimatedscroll;
                    ml_chooser.ScrollUp = estimatedscroll;
                }
                pn_advanced.VerticalScrollBar.PreferredMaximum = estimatedscroll;
                pn_advanced.VerticalScrollBar.ViewArea = ml_chooser.Height;
                pn_advanced.VerticalScrollBar.Refresh();
            }
            catch (Exception ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
            }
        }

        /// <summary>
        /// Shows the chosen parameter table in the global grid and deselects the state-variable
        /// list, so only one of the two lists is active at a time.
        /// </summary>
        private void lb_partable_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_modelshown == null)
            {
                lb_partable.SelectedIndex = -1;
                return;
            }

            if (lb_partable.SelectedIndex >= 0)
            {
                lb_statevariables.SelectedIndex = -1; //deselect statevariables
                lb_statevariables.Refresh();
                // This filter must match the one in ShowModel, because the list index counts only
                // visible tables. Example: with tables A (advanced), B and C and advanced tables
                // hidden, index 1 is C.
                ParameterTable pt = _modelshown.Parameters.Tables
                    .Where(t => ShowAdvancedParameters || !t.MarkedAdvanced)
                    .ElementAt(lb_partable.SelectedIndex);

                // Each parameter is wrapped in a fresh view row; the edit handlers read each row's
                // Tag back as the Parameter it came from.
                List<ITableViewParameter> ps = new List<ITableViewParameter>();
                foreach (Parameter p in pt.Table.Values)
                {
                    ps.Add(TableViewParameter.FromParameter(p));
                }
                stv_globalParameters.DataSource = ps;
                UpdateLocalTable();
                // Both parameter grids are raised above the state grids, which are docked into the
                // same areas.
                stv_globalParameters.Show();
                stv_globalParameters.BringToFront();
                stv_localparameters.Show();
                stv_localparameters.BringToFront();
                stv_states.Hide();
                stv_localstates.Hide();
            }
        }

        /// <summary>
        /// Builds the two local grids from the units selected on the board. For each global
        /// parameter row, units with an override contribute their values; the local row shows the
        /// shared value, or NaN when the units differ or any unit lacks an override. A row is added
        /// only when at least one unit overrides, and Init must have set the local data sources
        /// first.
        /// </summary>
        private void UpdateLocalTable()
        {
            stv_localparameters.DataSource.Clear();
            if (stv_globalParameters.DataSource != null)
            {
                foreach (TableViewParameter view in stv_globalParameters.DataSource)
                {
                    // Example with three units holding 2, 2 and no override: the value is 2 after
                    // the first two units and NaN after the third, and the row is still added
                    // because an override was found.
                    Parameter representant = null;
                    bool set = false;
                    double value = double.NaN;
                    string comment = "";
                    foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                    {
                        // The global parameter is the key into each unit's override dictionary.
                        Parameter tag = view.Tag as Parameter;
                        if (u.CustomParameters.ContainsKey(tag))
                        {
                            representant = u.CustomParameters[tag];
                            if (!set)
                            {
                                value = representant.Value.ToDouble();
                                comment = representant.Comment;
                                set = true;
                            }
                            else
                            {
                                if (value != representant.Value.ToDouble())
                                {
                                    value = double.NaN;
                                }
                            }
                        }
                        else
                        {
                            // Marking the value as set here keeps a later unit's override from
                            // replacing the NaN. Example: unit A has no override, unit B overrides
                            // with 5; B then takes the else branch, and 5 != NaN, so the value
                            // stays NaN.
                            set = true;
                            value = double.NaN;
                        }
                    }
                    // The last override found supplies the row's metadata, while its value and
                    // comment are replaced by the merged ones.
                    if (representant != null)
                    {
                        TableViewParameter newview = TableViewParameter.FromParameter(representant);
                        newview.Value = value;
                        newview.Comment = comment;
                        stv_localparameters.DataSource.Add(newview);
                    }
                }
            }
            stv_localparameters.Reconstruct();

            stv_localstates.DataSource.Clear();
            // State rows follow the global model's state variables, not the model shown in the
            // list.
            foreach (StateVariable sv in _table.GlobalModel.StateVariables.Rows)
            {
                string handling = null;
                bool set = false;
                bool isconstant = false;
                // After the first unit this flag is true, so when the first override appears on a
                // later unit its handling is recorded as null. Example: A without an override and
                // B with "x" gives null; A and B both with "x" gives "x".
                bool wasFreeAndGlobalSetToFixed = false;
                foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                {
                    if (u.Attributes.CustomSVHandling.ContainsKey(sv.SumoSymbol))
                    {
                        Attribute<string> representant = u.Attributes.CustomSVHandling[sv.SumoSymbol];
                        if (!set)
                        {
                            handling = wasFreeAndGlobalSetToFixed ? null : representant.Value;
                            set = true;
                        }
                        else
                        {
                            if (handling != representant.Value)
                            {
                                handling = null;
                            }
                        }
                        // A constant rule on any one unit's override makes the merged row
                        // non-modifiable.
                        if (representant.Rule_Constant)
                        {
                            isconstant = true;
                        }
                    }
                    else if (set)
                    {
                        handling = null;
                    }
                    wasFreeAndGlobalSetToFixed = true;
                }
                // As with parameters, a state row appears only when at least one selected unit
                // overrides that variable.
                if (set)
                {
                    StateVariableRow newview = StateVariableRow.FromStateVariableLocal(sv, _table, handling);
                    newview.NonModifiable = isconstant;
                    stv_localstates.DataSource.Add(newview);
                }
            }
            stv_localstates.Reconstruct();
        }
        /// <summary>
        /// Switches the table area between two layouts. With no units selected, the split container
        /// is hidden and the global grids, reset button and label move directly into pn_table. With
        /// a selection they go back into the left split panel, row dragging is turned on, and the
        /// local label, the preview width and the local grids are rebuilt.
        /// </summary>
        private void SelectUnitForWatching()
        {
            if (pn == null)
            {
                pn = _table.Project.Environment.DrawingBoard;
            }

            if (!pn.PlantView.SelectedUnits.Any())
            {
                sc_table.Hide();
                // Controls.Add moves the same control instances between parents, so the global
                // grids exist only once in either layout.
                pn_table.Controls.Add(stv_states);
                pn_table.Controls.Add(stv_globalParameters);
                pn_table.Controls.Add(bt_resetglobal);
                pn_table.Controls.Add(lb_global);

                this.stv_globalParameters.DragRows = false;
                this.stv_states.DragRows = false;
            }
            else
            {
                sc_table.Panel1.Controls.Add(stv_states);
                sc_table.Panel1.Controls.Add(stv_globalParameters);
                sc_table.Panel1.Controls.Add(bt_resetglobal);
                sc_table.Panel1.Controls.Add(lb_global);

                // Rows can be dragged only while the local grids are visible to receive them.
                this.stv_globalParameters.DragRows = true;
                this.stv_states.DragRows = true;

                sc_table.Show();
                StringBuilder sb = new StringBuilder();
                foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                {
                    // Each name is prefixed with ", " and Substring(2) removes the first
                    // separator: units P1 and P2 give ", P1, P2" and then "P1, P2". This branch
                    // always has at least one unit, so the string is never shorter than two
                    // characters.
                    sb.Append(", ");
                    sb.Append(u.VisibleName);
                }
                lb_local.Text = LanguageSupport.Instance().Translate("@TR_MODELSETUP_LABEL_LOCAL", new string[] { sb.ToString().Substring(2) });
                // Twenty pixels are added to the unit's width because pb_elemshow_Paint centres
                // the unit at half its width plus 10, leaving a 10-pixel margin on each side.
                this.pb_elemshow.Width = (int)(pn.PlantView.SelectedUnits.First().Width + 20);
                this.pb_elemshow.Refresh();
                this.UpdateLocalTable();
            }
        }

        /// <summary>
        /// Owner-draw callback that bolds a list entry when any parameter of that visible table is
        /// overridden by a selected unit or differs from its default; it stops at the first hit.
        /// e.Index must map through the same filter ShowModel uses.
        /// </summary>
        private void lb_partable_IsBoldItem(object sender, BoldItemEventArgs e)
        {
            if (_table == null) return;
            if (_modelshown == null) return;
            foreach (Parameter p in _modelshown.Parameters.Tables.Where(t => ShowAdvancedParameters || !t.MarkedAdvanced).ElementAt(e.Index).Table.Values)
            {
                foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                {
                    if (u.CustomParameters.ContainsKey(p))
                    {
                        e.Bold = true;
                        return;
                    }
                }
                if (p.DefaultValue != p.Value)
                {
                    e.Bold = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Wires the panel-internal and process-wide events. The library scrollbar drives the
        /// viewer offset, and the palette and undo-manager singletons call back into this panel.
        /// The grid events are subscribed in Init instead, and ClearControl removes only those.
        /// </summary>
        public ModelSetup()
        {
            InitializeComponent();

            pn_advanced.VerticalScrollBar.Show();
            lb_modellibrary.BringToFront();
            ml_chooser.BringToFront();

            pn_advanced.VerticalScrollBar.ValueChanged += VerticalScrollBar_Scroll;
            pn_advanced.VerticalScrollBar.AttachedToControl = ml_chooser;

            ml_chooser.EstimatedHeightChanged += pn_left_Resize;
            lb_partable.IsBoldItem += lb_partable_IsBoldItem;
            ModelPalette.Instance().ModelLoaded += ModelLoaded;
            ModelPalette.Instance().AllModelsLoaded += ModelPalette_AllModelsLoaded;
            UndoManager.Instance.Undone += UndoManager_Undone;
            UndoManager.Instance.Redone += UndoManager_Undone;
            UndoManager.Instance.Executed += UndoManager_Executed;
            ml_chooser.ObjectClick += this.ModelClick;


            // The paint hook draws a drag hint while the local parameter grid has no rows.
            stv_localparameters.DataGridView.Paint += stv_localparameters_Paint;
            this.stv_globalParameters.DataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            HoverFocusHelper.RegisterControl(ml_chooser, null);
            HoverFocusHelper.RegisterControl(lb_partable, null);
            HoverFocusHelper.RegisterControl(pn_advanced, null);
            HoverFocusHelper.RegisterControl(pn_optionlabels, null);
            HoverFocusHelper.RegisterControl(stv_globalParameters.DataGridView, null);
            HoverFocusHelper.RegisterControl(stv_localparameters.DataGridView, null);
            HoverFocusHelper.RegisterControl(stv_localstates.DataGridView, null);
            HoverFocusHelper.RegisterControl(stv_states.DataGridView, null);
        }

        /// <summary>
        /// The name is prefixed with "model " so that modeloptions_SpecialValue strips those six
        /// characters again and routes the name through ModelClick, like an option row carrying
        /// that value. The undo manager is then asked to drop a command, with null as the argument.
        /// </summary>
        public void ForceGlobalModel(string modelname)
        {
            modeloptions_SpecialValue(this, new StringEventArgs("model " + modelname));
            UndoManager.Instance.DropUndoCommand(null);
        }

        /// <summary>
        /// Attaches the shared drawing board to the top-right panel; a null board is ignored. A
        /// board that is already stored is kept even if another is passed. Scrollbars are rebound
        /// on every call, but the permissions, the selection subscription and the add are applied
        /// only when the board is not yet a child, so repeated calls do not subscribe twice.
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
            pn.SetScrollBars(this.pn_right.HorizontalScrollBar, this.pn_right.VerticalScrollBar);

            //check if the control is already in the pn_right
            if (pn_right.Contains(pn))
            {
                return;
            }
            
            pn.AllowBasicUnitSelect = true;
            pn.WarnEmptyPorts = true;
            pn.AllowMoveElements = true;
            pn.AllowPopupPanels = false;
            pn.AllowRectangleUnitSelect = true;
            pn.EnablePlantModifiers(false);
            pn.TabIndex = 1;
            pn.PlantView.SelectionChanged += pn_SelectionChanged;            
            this.pn_right.Controls.Add(pn);           
            pn.BringToFront();
            pn.Focus();
        }

        /// <summary>
        /// Undoes the attachment but keeps the reference in pn, so a later ConnectBDBToPanel reuses
        /// the same board.
        /// </summary>
        public void DisconnectBDBFromPanel()
        {
            if (pn != null && pn_right.Contains(pn))
            {
                this.pn.PlantView.SelectionChanged -= pn_SelectionChanged;
                this.pn_right.Controls.Remove(pn);
            }
        }

        /// <summary>
        /// Must run once before the panel is used, since most handlers read _table. It registers
        /// translated labels, builds the column sets and subscribes to the grid events. The global
        /// grid gets a Default column; only the local grid accepts drops and row removal, which
        /// removes overrides. Both state grids share one column list, and the method ends by
        /// syncing with the current global model.
        /// </summary>
        public void Init(WorkingTable table, ProtoEngine engine, ModelOptionTableCollection modeloptions)
        {
            _table = table;
            _engine = engine;

            //translate
            LanguageSupport lang = LanguageSupport.Instance();
            lang.AddControl(lb_modelinfo, LanguageSupport.ControlText, "@TR_MODELSETUP_LABEL_MODELPARAMETERS");
            lang.AddControl(lb_modellibrary, LanguageSupport.ControlText, "@TR_MODELSETUP_LABEL_MODELLIBRARY");
            lang.AddControl(lb_svtitle, LanguageSupport.ControlText, "@TR_MODELSETUP_LABEL_SVHANDLING");
            lang.AddControl(lb_modeloptions, LanguageSupport.ControlText, "@TR_MODELSETUP_LABEL_MODELOPTIONS");
            lang.AddControl(bt_advanced, LanguageSupport.ControlText, "@TR_MODELOPTION_BUTTON_ADVANCED");
            lang.AddControl(bt_backtomodeloptions, LanguageSupport.ControlText, "@TR_MODELOPTION_BUTTON_BACK");
            // The button label names the action the next click performs; bt_modelparams_Click
            // registers it again on every toggle.
            lang.AddControl(bt_modelparams, LanguageSupport.ControlText,
                ShowAdvancedParameters ? "@TR_MODELSETUP_PARAMETERS_SHOWIMPORTANT":
                "@TR_MODELSETUP_PARAMETERS_SHOWALL");
            lang.LanguageChanged += this.lang_LanguageChanged;

            this._table.GlobalModelChanged += _table_GlobalModelChanged;
            
            List<IColumnDescriptor<ITableViewParameter>> lstcd = new List<IColumnDescriptor<ITableViewParameter>>();
            lstcd.Add(Basic.TableViews.ParameterDescriptors.NameDescriptor.Instance);            
            lstcd.Add(DefaultDescriptor.Instance);
            lstcd.Add(ValueDescriptor.Instance);
            lstcd.Add(UnitDescriptor.Instance);
            lstcd.Add(CommentDescriptor.Instance);

            this.stv_globalParameters.ParameterDescriptor = ParameterDescriptor.Instance;
            this.stv_globalParameters.Columns = lstcd;
            

            lstcd = new List<IColumnDescriptor<ITableViewParameter>>();
            lstcd.Add(Basic.TableViews.ParameterDescriptors.NameDescriptor.Instance);
            lstcd.Add(ValueDescriptor.Instance);
            lstcd.Add(UnitDescriptor.Instance);
            lstcd.Add(CommentDescriptor.Instance);

            this.stv_localparameters.Columns = lstcd;
            this.stv_localparameters.ParameterDescriptor = ParameterDescriptor.Instance;
            this.stv_localparameters.AllowDrop = true;
            
            this.stv_globalParameters.UnitConverter = UnitConverter.MasterInstance;
            this.stv_localparameters.UnitConverter = UnitConverter.MasterInstance;

            this.stv_localparameters.DataSource = new List<ITableViewParameter>();

            this.stv_globalParameters.ValueChanged += stv_tableView_ValueChanged;
            this.stv_globalParameters.FormatChanged += stv_tableView_FormatChanged;
            this.stv_globalParameters.CellChanged += stv_tableView_CellChanged;

            this.stv_localparameters.CellChanged += stv_tableView_CellChanged;
            this.stv_localparameters.ValueChanged += stv_tableView_ValueChanged;
            this.stv_localparameters.AllowRemoveRows = true;
            this.stv_localparameters.RowDeleted += stv_localparameters_RowDeleted;

            this.stv_states.ValueChanged += stv_states_ValueChanged;
            this.stv_localstates.ValueChanged += stv_states_ValueChanged;

            this.stv_localstates.DataSource = new List<StateVariableRow>();
            List<IColumnDescriptor<StateVariableRow>> svcd = new List<IColumnDescriptor<StateVariableRow>>();
            svcd.Add(Basic.TableViews.StateVariableDescriptors.NameDescriptor.Instance);
            svcd.Add(Basic.TableViews.StateVariableDescriptors.HandlingDescriptor.Instance);

            this.stv_states.Columns = svcd;
            this.stv_states.UnitConverter = UnitConverter.MasterInstance;
            this.stv_states.ParameterDescriptor = Basic.TableViews.StateVariableDescriptors.StateVariableDescriptor.Instance;

            this.stv_localstates.Columns = svcd;
            this.stv_localstates.UnitConverter = UnitConverter.MasterInstance;
            this.stv_localstates.ParameterDescriptor = Basic.TableViews.StateVariableDescriptors.StateVariableDescriptor.Instance;

            pn_modeloptions.Dock = DockStyle.Fill;
            pn_modeloptions.BackColor = Color.White;

            if (modeloptions != null)
            {
                // Option labels are stacked from the top: the table name at x=5, each visible
                // option at x=15, 16 pixels per line and 10 between tables. Example: a table with
                // two visible options starting at 10 puts its name at 10, the options at 26 and
                // 42, and the next table at 68.
                int ypos = 10;
                _modeloptions = modeloptions;
                modeloptions.SpecialValue += modeloptions_SpecialValue;
                foreach (ModelOptionTable optiontable in modeloptions.List)
                {
                    pn_optionlabels.Controls.Add(optiontable.NameLabel);
                    optiontable.NameLabel.Top = ypos;
                    optiontable.NameLabel.Left = 5;
                    optiontable.NameLabel.AutoSize = true;
                    ypos += 16;
                    int shown = 0;
                    foreach (ModelOptionParameter op in optiontable.Rows)
                    {
                        if (!op.Rule_Hidden)
                        {
                            pn_optionlabels.Controls.Add(op.Label);
                            op.Label.Top = ypos;
                            op.Label.Left = 15;
                            op.Label.AutoSize = true;
                            ypos += 16;
                            shown++;
                        }

                        // The "advancedmodel" row is recorded even when it is hidden; if several
                        // rows match, the last one wins.
                        if (op.Value.ToLowerInvariant() == "advancedmodel")
                        {
                            _advancedmop = op;
                        }
                    }

                    // A table with no visible option hides its name and gives back that line,
                    // leaving only the 10-pixel gap.
                    if (shown == 0) { optiontable.NameLabel.Hide(); ypos -= 16; }
                    ypos += 10;
                }
            }

            fp.TopLeft = pn_modeloptions;
            if (_table.Project != null)
            {
                fp.HorizontalSplit = _table.Project.HorizontalSplitterPercentagle;
                fp.VerticalSplit = _table.Project.VerticalSplitterPercentagle;
            }

            // Centres the split between the global and local grids at half the current width.
            sc_table.SplitterDistance = sc_table.Width / 2;
            // Syncs the viewer and the model-option selection with the current global model right
            // away, through the same handler the table event uses.
            _table_GlobalModelChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Re-translates the two labels whose text embeds names, the global model name and the
        /// selected unit names, using the same ", " prefix trimming as SelectUnitForWatching; the
        /// other labels were registered with LanguageSupport in Init.
        /// </summary>
        private void lang_LanguageChanged(object sender, EventArgs e)
        {
            if (_table != null && _table.GlobalModel != null)
            {
                this.lb_global.Text = LanguageSupport.Instance().Translate("@TR_MODELSETUP_LABEL_GLOBAL", new string[] { this._table.GlobalModel.Name });
                StringBuilder sb = new StringBuilder();
                if (pn.PlantView.SelectedUnits.Any())
                {
                    foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                    {
                        sb.Append(", ");
                        sb.Append(u.VisibleName);
                    }
                    lb_local.Text = LanguageSupport.Instance().Translate("@TR_MODELSETUP_LABEL_LOCAL", new string[] { sb.ToString().Substring(2) });
                }
            }
        }

        /// <summary>
        /// Handles only comment-column edits; value edits arrive through ValueChanged. A global row
        /// becomes one command. A local row is built from a unit's override whose ClonedFrom is the
        /// global parameter, which is the key into each unit's overrides. Units already holding the
        /// same comment are skipped, the rest are grouped so that one undo restores them all, and
        /// the board is repainted.
        /// </summary>
        private void stv_tableView_CellChanged(object sender, EventArgsTableGeneralArgs<ITableViewParameter> e)
        {
            if (e.Column == CommentDescriptor.Instance)
            {
                string comment = e.Parameter.Comment;
                if (sender == this.stv_globalParameters)
                {
                    UndoManager.Instance.Execute(new InputConfiguration.Commands.ChangeParameterCommentCommand(this.Project, e.Parameter.Tag as Parameter, comment, stv_globalParameters));
                }
                else
                {
                    Parameter p = (e.Parameter.Tag as Parameter).ClonedFrom;
                    List<ICommand> commands = new List<ICommand>();
                    foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                    {
                        if (u.CustomParameters.ContainsKey(p))
                        {
                            if (u.CustomParameters[p].Comment != comment)
                            {
                                commands.Add(new ChangeParameterCommentCommand(this.Project, u.CustomParameters[p], comment, stv_localparameters));
                            }
                        }
                    }
                    if (commands.Count > 0)
                    {
                        UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                        foreach (ICommand cmd in commands)
                        {
                            UndoManager.Instance.Execute(cmd);
                        }
                        UndoManager.Instance.FinishGroupCommandExecution();
                    }
                }
                this.pn.Refresh();
            }
        }

        /// <summary>
        /// Calls MakeYourChoice on every option table, so Init must have received a non-null
        /// collection.
        /// </summary>
        public void CalculateMOPs()
        {
            foreach (var list in _modeloptions.List)
            {
                list.MakeYourChoice();
            }
        }

        /// <summary>
        /// Can be raised off the UI thread, in which case it re-enters itself through Invoke. It
        /// selects the global model in the viewer by name and looks for the option row whose value
        /// equals "model " plus that name, ignoring case, so a model Foo matches "MODEL foo". When
        /// no row matches, the advancedmodel row itself is used.
        /// </summary>
        private void _table_GlobalModelChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => _table_GlobalModelChanged(sender, e)));
                return;
            }
            if (_table.GlobalModel == null)
            {
                return;
            }

            if (ml_chooser.Selected == null || ml_chooser.Selected.Description != _table.GlobalModel.Name)
            {
                this.ml_chooser.SelectDescription(_table.GlobalModel.Name);
            }

            ModelOptionParameter representant = _advancedmop;

            string selectedModelOption = ("model " + _table.GlobalModel.Name).ToLowerInvariant();
            foreach (var model in _advancedmop.Table.Rows)
            {
                if (selectedModelOption == model.Value.ToLowerInvariant())
                {
                    representant = model;
                    break;
                }
            }

            // The row is selected, coloured and reported to its owner only when it is not already
            // selected, so repeated events cause no extra selection notices.
            if (representant.Table.Selected != representant)
            {
                representant.Table.Selected = representant;
                representant.Label.ForeColor = SumoSettings.GUISettings.SelectedColor;
                representant.Table.Owner.SelectionChanged();
            }
            SetListboxHeights();
            // All grids are hidden and the state list is deselected, so after a model change
            // nothing shows until a list entry is chosen again.
            stv_states.Hide();
            stv_localstates.Hide();
            stv_globalParameters.Hide();
            stv_localparameters.Hide();
            lb_statevariables.SelectedIndex = -1;
        }

        private void pn_optionlabels_Scroll(object sender, ScrollEventArgs e)
        {
            pn_modeloptions.Refresh();
        }

        /// <summary>
        /// Reacts to option values that need a GUI action. A value starting with "model ", checked
        /// without regard to case, has those six characters cut off and the rest, in its original
        /// case, selected in the viewer and passed to ModelClick. "advancedmodel" swaps the
        /// top-left slot to the library viewer; any other value is ignored.
        /// </summary>
        private void modeloptions_SpecialValue(object sender, StringEventArgs e)
        {
            if (e.Message.ToLowerInvariant().StartsWith("model "))
            {
                this.ml_chooser.SelectDescription(e.Message.Substring(6));
                ModelClick(this, this.ml_chooser.Selected);
            }
            else
            {
                string val = e.Message.ToLowerInvariant();
                if (val == "advancedmodel")
                {
                    this.fp.TopLeft = pn_advanced;                    
                    this.pn_advanced.Show();
                }
            }
        }        
        
        /// <summary>
        /// For the global state grid, a handling change with no unit is grouped with a matching
        /// option selection when the variable has a handling set. For the local grid, one handling
        /// command is issued per selected unit, all in one group.
        /// </summary>
        private void stv_states_ValueChanged(object sender, EventArgsTableParameterArgs<StateVariableRow> e)
        {
            if (sender == this.stv_states)
            {
                UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());

                
                UndoManager.Instance.Execute(new ChangeStateVariableHandlingCommand(this._table.Project, e.Parameter.Owner, e.Parameter.ChosenHandling, null));
                if (e.Parameter.Owner.HandlingSet != null)
                {
                    ModelOptionTable mot = e.Parameter.Owner.HandlingSet.Table;
                    // The specific row "svhandling <symbol> <handling>" and the wildcard
                    // "svhandling <symbol> *" are both accepted, and the first match in row order
                    // wins. Example: symbol X with handling fixed matches "svhandling x fixed" or
                    // "svhandling x *".
                    string valSpec = ("svhandling " + e.Parameter.Owner.SumoSymbol + " " + e.Parameter.ChosenHandling).ToLowerInvariant();
                    string valGen = ("svhandling " + e.Parameter.Owner.SumoSymbol + " *").ToLowerInvariant();
                    foreach (ModelOptionParameter mop in mot.Rows)
                    {
                        if (mop.Value.ToLowerInvariant() == valSpec || mop.Value.ToLowerInvariant() == valGen)
                        {
                            ModelOptionParameter selected = mop;
                            UndoManager.Instance.Execute(new ChangeModelOptionCommand(this._table.Project, mot, selected));
                            break;
                        }
                    }
                }

                UndoManager.Instance.FinishGroupCommandExecution();
            }
            else if (sender == this.stv_localstates)
            {
                UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                List<ICommand> commands = new List<ICommand>();

                foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                {
                    commands.Add(new ChangeStateVariableHandlingCommand(this._table.Project, e.Parameter.Owner, e.Parameter.ChosenHandling, u));                    
                }

                foreach (ICommand c in commands)
                {
                    UndoManager.Instance.Execute(c);
                }

                UndoManager.Instance.FinishGroupCommandExecution();
            }
        }

        /// <summary>
        /// Once every model has loaded, opens the category named "Full plant models" in the viewer
        /// if it exists.
        /// </summary>
        private void ModelPalette_AllModelsLoaded(object sender, EventArgs e)
        {
            if (ml_chooser.Categories.ContainsKey("Full plant models"))
            {
                ml_chooser.Categories["Full plant models"].Closed = false;
            }
        }

        /// <summary>
        /// The row's error flag is copied to the parameter before any command runs, whether or not
        /// the value then changes. A global edit becomes one command. A local edit makes a command
        /// for each selected unit that lacks an override or stores a different value, so units
        /// without an override receive one. The commands are grouped, and the list is repainted to
        /// update bold entries.
        /// </summary>
        private void stv_tableView_ValueChanged(object sender, EventArgsTableParameterArgs<ITableViewParameter> e)
        {
            //always first change the errorous property
            if (e.Parameter != null && e.Parameter.Tag != null)
            {
                Parameter p = e.Parameter.Tag as Parameter;
                if (p != null)
                {
                    p.Errorous = e.Parameter.Errorous;
                }
            }

            //check if it should be changed, errorous or not
            string value = SumoConverter.ToString(e.Parameter.Value);
            if (sender == this.stv_globalParameters)
            {
                UndoManager.Instance.Execute(new ChangeGlobalParameterCommand(this.Project, this._table.GlobalModel, e.Parameter.Tag as Parameter, e.Parameter.Value, stv_globalParameters, _engine));
            }
            else
            {
                Parameter p = (e.Parameter.Tag as Parameter).ClonedFrom;
                List<ICommand> commands = new List<ICommand>();
                foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                {
                    // The stored override value is compared with the string formatted by
                    // SumoConverter above, not with the raw edited value.
                    if (!u.CustomParameters.ContainsKey(p) || u.CustomParameters[p].Value != value)
                    {
                        commands.Add(new ChangeLocalParameterCommand(this.Project, u, p, e.Parameter.Value, stv_localparameters, _engine));
                    }
                }
                if (commands.Count > 0)
                {
                    UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                    foreach (ICommand cmd in commands)
                    {
                        UndoManager.Instance.Execute(cmd);
                    }
                    UndoManager.Instance.FinishGroupCommandExecution();
                }
            }
            
            lb_partable.Refresh();
        }

        private void stv_tableView_FormatChanged(object sender, EventArgsFormatChanged<ITableViewParameter> e)
        {

        }

        /// <summary>
        /// Draws the first selected unit into the preview box unrotated: SpecAngles is set to 0 and
        /// restored afterwards, so the board's own drawing keeps its angle. The centre lies at half
        /// the unit size offset by 10 pixels horizontally and 20 vertically.
        /// </summary>
        private void pb_elemshow_Paint(object sender, PaintEventArgs e)
        {
            int ypos = 0 + 20;
            if (pn.PlantView.SelectedUnits.Count() > 0)
            {
                ProcUnit u = pn.PlantView.SelectedUnits.First();

                float prevAngles = u.SpecAngles;
                u.SpecAngles = 0;
                u.PaintRec(e.Graphics, u.Size.Width / 2 + 10,
                                       u.Size.Height / 2 + ypos,
                                       u.Size.Width,
                                       u.Size.Height,
                                       u.Rotates, false, false, 1f);
                u.SpecAngles = prevAngles;
                ypos += 20;
            }
        }

        /// <summary>
        /// Empties the list, hides every grid and detaches the grid handlers added in Init; the
        /// constructor's subscriptions and the board connection are left as they are.
        /// </summary>
        public void ClearControl()
        {
            lb_partable.Items.Clear();
            SetListboxHeights();
            stv_globalParameters.Hide();
            stv_states.Hide();
            stv_localstates.Hide();
            stv_localparameters.Hide();

            this.stv_globalParameters.ValueChanged -= stv_tableView_ValueChanged;
            this.stv_globalParameters.FormatChanged -= stv_tableView_FormatChanged;
            this.stv_globalParameters.CellChanged -= stv_tableView_CellChanged;

            this.stv_localparameters.CellChanged -= stv_tableView_CellChanged;
            this.stv_localparameters.RowDeleted -= stv_localparameters_RowDeleted;
            this.stv_localparameters.ValueChanged -= stv_tableView_ValueChanged;

            this.stv_states.ValueChanged -= stv_states_ValueChanged;
            this.stv_localstates.ValueChanged -= stv_states_ValueChanged;
        }

        public void ObjectXML(IStringBuilder sbuilder, string tab) { }
        public void FromXML(XmlNode node) { }

        /// <summary>
        /// The state list holds a single fixed item, so selecting it lists every state variable of
        /// the shown model. The table list is deselected, the state grids are raised over the
        /// parameter grids and the local side is rebuilt.
        /// </summary>
        private void lb_statevariables_SelectedIndexChanged(object sender, EventArgs e)
        {
            if(_modelshown == null)
            {
                lb_statevariables.SelectedIndex = -1;
                return;
            }

            if (lb_statevariables.SelectedIndex >= 0)
            {
                lb_partable.SelectedIndex = -1; //deselect partable
                lb_partable.Refresh();
                List<StateVariableRow> statevariables = new List<StateVariableRow>();
                foreach (StateVariable sv in _modelshown.StateVariables.Table.Values)
                {
                    StateVariableRow tableviewsvrow = StateVariableRow.FromStateVariable(sv, _table);
                    statevariables.Add(tableviewsvrow);
                }
                stv_states.DataSource = statevariables;
                stv_globalParameters.Hide();
                stv_states.Show();
                stv_states.BringToFront();
                stv_localstates.Show();
                stv_localstates.BringToFront();
                stv_localparameters.Hide();
                this.UpdateLocalTable();
            }
        }

        /// <summary>
        /// Gives the state list whatever height the table list leaves between the title label and
        /// the button, with a minimum of one item plus 10. With the designer sizes the space is
        /// 203-21-21=161: five 20-pixel tables use 100, leaving 61, while eight use 160, so the
        /// list falls back to 30.
        /// </summary>
        private void SetListboxHeights()
        {
            int allparupper = lb_partable.ItemHeight * lb_partable.Items.Count;
            int allparlower = lb_statevariables.ItemHeight + 10;
            int heightOfSplitter = bt_modelparams.Top - lb_modelinfo.Bottom - (lb_svtitle.Height);
            if (allparupper + allparlower > heightOfSplitter)
            {
                lb_statevariables.Height = allparlower;
            }
            else
            {
                lb_statevariables.Height = heightOfSplitter - allparupper;
            }
        }

        private void bt_backtomodeloptions_Click(object sender, EventArgs e)
        {
            fp.TopLeft = pn_modeloptions;
        }

        private void bt_advanced_Click(object sender, EventArgs e)
        {
            fp.TopLeft = pn_advanced;
        }

        /// <summary>
        /// The property setter rebuilds the list with the new filter; the button text is registered
        /// again so it names the opposite action.
        /// </summary>
        private void bt_modelparams_Click(object sender, EventArgs e)
        {
            ShowAdvancedParameters = !ShowAdvancedParameters;
            LanguageSupport.Instance().AddControl(bt_modelparams, LanguageSupport.ControlText,
                ShowAdvancedParameters ? "@TR_MODELSETUP_PARAMETERS_SHOWIMPORTANT" :
                "@TR_MODELSETUP_PARAMETERS_SHOWALL");
        }

        /// <summary>
        /// Stores the splitter fractions on the project; Init and ModelSetup_VisibleChanged read
        /// them back.
        /// </summary>
        private void fp_SplitterMoved(object sender, EventArgs e)
        {
            _table.Project.VerticalSplitterPercentagle = fp.VerticalSplit;
            _table.Project.HorizontalSplitterPercentagle = fp.HorizontalSplit;
        }

        /// <summary>
        /// Accepts a drag only when it carries a TableViewParameter; any other data leaves the drop
        /// effect unchanged.
        /// </summary>
        private void stv_localparameters_DragEnter(object sender, DragEventArgs e)
        {
            if (
                e.Data.GetDataPresent(typeof(TableViewParameter)))
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// A dropped global row's Tag is the global parameter itself. Each selected unit without an
        /// override gets one, set to the parameter's current view value, and units that already
        /// override keep theirs. The commands are grouped and the local side is rebuilt.
        /// </summary>
        private void stv_localparameters_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(TableViewParameter)))
            {
                TableViewParameter tvp = e.Data.GetData(typeof(TableViewParameter)) as TableViewParameter;
                Parameter p = tvp.Tag as Parameter;
                List<ICommand> commands = new List<ICommand>();
                foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                {
                    if (!u.CustomParameters.ContainsKey(p))
                    {
                        commands.Add(new ChangeLocalParameterCommand(_table.Project, u, p, p.View.Value, stv_localparameters, _engine));
                    }
                }
                if (commands.Count > 0)
                {
                    UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                    foreach (ICommand cmd in commands)
                    {
                        UndoManager.Instance.Execute(cmd);
                    }
                    UndoManager.Instance.FinishGroupCommandExecution();
                }

                stv_localparameters.Focus();
                SelectUnitForWatching();
            }
        }
        /// <summary>
        /// Each selected unit, including one that already overrides, gets the state variable's
        /// current global handling as its own, in one group. The local side is rebuilt even when
        /// the drag carried no state row.
        /// </summary>
        private void stv_localstates_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(StateVariableRow)))
            {
                StateVariableRow svr = e.Data.GetData(typeof(StateVariableRow)) as StateVariableRow;
                List<ICommand> commands = new List<ICommand>();
                foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                {
                    commands.Add(new ChangeStateVariableHandlingCommand(_table.Project, svr.Owner, svr.Owner.CurrentHandling(_table), u));
                }
                if (commands.Count > 0)
                {
                    UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                    foreach (ICommand cmd in commands)
                    {
                        UndoManager.Instance.Execute(cmd);
                    }
                    UndoManager.Instance.FinishGroupCommandExecution();
                }
            }
            SelectUnitForWatching();
        }
        private void stv_localstates_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(StateVariableRow)))
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// Removing a local row removes that override from each selected unit that has it. The
        /// global parameter is found by SumoSymbol in the current global model, and nothing happens
        /// when the symbol is missing there. The local grid is rebuilt only if some command ran.
        /// </summary>
        private void stv_localparameters_RowDeleted(object sender, EventArgsTableParameterArgs<ITableViewParameter> e)
        {
            Parameter p = (e.Parameter.Tag as Parameter).ClonedFrom;
            if (_table.GlobalModel.Parameters.ParameterBySumoSymbol.ContainsKey(p.SumoSymbol))
            {
                Parameter g = _table.GlobalModel.Parameters.ParameterBySumoSymbol[p.SumoSymbol];
                List<ICommand> commands = new List<ICommand>();
                foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                {
                    if (u.CustomParameters.ContainsKey(g))
                    {
                        commands.Add(new RemoveLocalParameterCommand(_table.Project, u, g, this.stv_localparameters, _engine));
                    }
                }
                if (commands.Count > 0)
                {
                    UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
                    foreach (ICommand cmd in commands)
                    {
                        UndoManager.Instance.Execute(cmd);
                    }
                    UndoManager.Instance.FinishGroupCommandExecution();
                    this.UpdateLocalTable();
                }
            }
        }

        /// <summary>
        /// Resizing the lower-left panel rebuilds the list, which also recomputes the list heights;
        /// errors are logged and reported as in pn_left_Resize.
        /// </summary>
        private void pn_locals_Resize(object sender, EventArgs e)
        {
            try
            {
                if (_table != null && _table.GlobalModel != null)
                {
                    ShowModel(_table.GlobalModel);
                }
            }
            catch (Exception ex)
            {
                SumoLogger.LogError(LogCategory.GUI_OPERATION, "Resize Error");
                SumoLogger.LogException(ex);
                SumoMessageBox.Show("Resize error occured. Please send the log to support@vendor.example (logs are found at View->Directories->Logs)");
            }
        }

        /// <summary>
        /// Option-label positions are scaled by the ratio of new to old DPI: 96 to 144 gives 1.5,
        /// so a label at 26 moves to 39, truncated to an integer. Item heights instead come from
        /// fixed base sizes of 20 and 24 times the global DPI scale, so repeated changes do not
        /// compound them.
        /// </summary>
        public void DPIChanged(object sender, DPIChangedEventArgs e)
        {
            var scale = ((float)e.NewDPI)/ e.OldDPI;
            foreach (Control ctrl in pn_optionlabels.Controls)
            {
                ctrl.Top = (int)(ctrl.Top * scale);
            }
            this.lb_partable.ItemHeight = (int)(20 * Constants.DPI.DPIScale);
            this.ml_chooser.ItemHeight = (int)(20 * Constants.DPI.DPIScale);
            this.ml_chooser.CategorySpace = (int)(24 * Constants.DPI.DPIScale);
            this.lb_statevariables.ItemHeight = (int)(20 * Constants.DPI.DPIScale);

        }

        /// <summary>
        /// Everything runs inside one group command with layout suspended, so the grid resets and
        /// the removal commands issued here form a single undo step. While the parameter grid
        /// shows, the overrides of the parameters in the table at the list's selected index are
        /// removed from every selected unit.
        /// </summary>
        private void bt_resetglobal_Click(object sender, EventArgs e)
        {
            UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
            this.SuspendLayout();
            if (this.stv_globalParameters.Visible)
            {
                if (this.lb_partable.SelectedIndex >= 0)
                {
                    this.stv_globalParameters.Reset();
                    var cmds = new List<ICommand>();
                    foreach (ProcUnit u in pn.PlantView.SelectedUnits)
                    {
                        foreach (Parameter p in this._table.GlobalModel.Parameters.Tables[this.lb_partable.SelectedIndex].Rows)
                        {
                            if (u.CustomParameters.ContainsKey(p))
                            {
                                cmds.Add(new RemoveLocalParameterCommand(_table.Project, u, p, this.stv_localparameters, _engine));
                            }
                        }
                    }
                    foreach (var cmd in cmds)
                    {
                        UndoManager.Instance.Execute(cmd);
                    }
                }
            }
            if (this.stv_states.Visible)
            {
                this.stv_states.Reset();
            }
            this.ResumeLayout();
            UndoManager.Instance.FinishGroupCommandExecution();
        }

        /// <summary>
        /// While the local parameter grid is empty, a translated hint is drawn centred in its
        /// client area, inviting the user to drag parameters in.
        /// </summary>
        private void stv_localparameters_Paint(object sender, PaintEventArgs e)
        {
            if (this.stv_localparameters.DataSource.Count == 0)
            {
                RectangleF r = (RectangleF)(sender as Control).ClientRectangle;
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                e.Graphics.DrawString(LanguageSupport.Instance().Translate("@TR_MODELSETUP_LABEL_DRAGPARAMETERSHERE"), this.Font,
                    new SolidBrush(Color.Black), r, sf);
            }
        }
    }
}
