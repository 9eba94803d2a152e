/*
 * Shows a time-series table pasted from the clipboard and lets the user edit its name,
 * interpolation and cycle settings. A paste is parsed into a new InputDataTable, drawn in the grid
 * and announced through NewInputData; ShowTable(table, wtable) loads an existing table instead.
 * Interpolation and cycle edits become undoable commands run by UndoManager, and every executed,
 * undone or redone command refreshes the cycle fields from InputData. The _applying flag is raised
 * while the code itself sets controls, so their change handlers do not issue commands back. A name
 * change is only raised as InputNameChange; listeners apply it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sumo.Support;
using Sumo.Logic.Plants;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.Undomanager;
using Sumo.GUI.Panels.InputConfiguration.Commands;

using Sumo.Support.Logging;
using Sumo.Engine;
using Sumo.Support.EventArguments;

namespace Sumo.GUI.Panels.InputConfiguration
{
    internal partial class DataInputForm : UserControl
    {
        /// <summary>
        /// Holder of the project and of the processing units; paste looks up the owning unit here,
        /// and every command gets its Project.
        /// </summary>
        public WorkingTable WorkingTable { get; set; }
        public ProtoEngine Engine { get; set; }
        public bool ValidateHeaders { get; set; }
        /// <summary>
        /// ID of the owning unit, resolved through WorkingTable.GetUnitByID when data is pasted.
        /// </summary>
        public int OwnerProcUnit { get; set; }
        public InputDataTable InputData { get; set; }

        /// <summary>
        /// Raised after a paste is parsed and drawn, with InputData already set to the new table.
        /// </summary>
        public event System.EventHandler NewInputData;
        /// <summary>
        /// Carries the proposed new name; this form never writes InputData.Name itself.
        /// </summary>
        public event System.EventHandler<StringEventArgs> InputNameChange;

        /// <summary>
        /// True while the form sets its own controls, so handlers can tell programmatic changes
        /// from user edits.
        /// </summary>
        bool _applying = false;

        public DataInputForm()
        {
            // Held during setup so that events fired by InitializeComponent do not act as user
            // edits.
            _applying = true;
            InitializeComponent();

            LanguageSupport.Instance().LanguageChanged += new EventHandler(DataInputForm_LanguageChanged);

            LanguageSupport.Instance().AddControl(this.bt_paste, LanguageSupport.ControlText, "@TR_DATAINPUT_PASTE");
            LanguageSupport.Instance().AddControl(this.cb_cycle, LanguageSupport.ControlText, "@TR_DATAINPUT_CYCLE_START");
            LanguageSupport.Instance().AddControl(this.lb_cyclemid, LanguageSupport.ControlText, "@TR_DATAINPUT_CYCLE_MID");
            LanguageSupport.Instance().AddControl(this.lb_cycleend, LanguageSupport.ControlText, "@TR_DATAINPUT_CYCLE_END");
            _applying = false;
            // Fills the interpolation list and lays out the top row once, with the texts of the
            // current language.
            DataInputForm_LanguageChanged(this, EventArgs.Empty);

            // All three undo events go to one handler, so the cycle fields follow any command,
            // including ones from other views.
            UndoManager.Instance.Executed += new System.EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Undone += new System.EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            UndoManager.Instance.Redone += new System.EventHandler<UndoableCommandEventArgs>(Instance_Executed);
            this.ValidateHeaders = true;
            HoverFocusHelper.RegisterBreaker(tb_cyclestart);
            HoverFocusHelper.RegisterBreaker(tb_cycletime);
            HoverFocusHelper.RegisterBreaker(tb_name);
        }

        /// <summary>
        /// The start box and its middle label stay hidden in both cases; only the remaining cycle,
        /// interpolation and name controls follow the hide flag.
        /// </summary>
        public void HideExtra(bool hide = true)
        {
            tb_cyclestart.Visible = false;
            lb_cyclemid.Visible = false;
            lb_cycleend.Visible = cb_interpolation.Visible = tb_cycletime.Visible = cb_cycle.Visible = tb_name.Visible = !hide;
        }

        void Instance_Executed(object sender, UndoableCommandEventArgs e)
        {
            if (this.InputData == null)
            {
                return;
            }
            _applying = true;
            // Stored values are milliseconds; dividing by HOURS_TO_MS shows them in hours, the
            // unit the Leave handlers parse back.
            tb_cyclestart.Text = SumoConverter.ToString((double)InputData.CycleStartMs / (double)Sumo.Support.DataManipulation.Constants.UnitConversion.HOURS_TO_MS);
            tb_cycletime.Text = SumoConverter.ToString((double)InputData.CycleTimeMs / (double)Sumo.Support.DataManipulation.Constants.UnitConversion.HOURS_TO_MS);
            // Under _applying, so this does not start another ChangeCycleActiveCommand.
            cb_cycle.Checked = InputData.Cycle;
            _applying = false;
        }

        /// <summary>
        /// Rebuilds the language-dependent parts: the interpolation list and the horizontal layout
        /// whose widths change with the translated texts.
        /// </summary>
        void DataInputForm_LanguageChanged(object sender, EventArgs e)
        {
            _applying = true;
            // Keeps the user's choice across the rebuild; with nothing selected (-1) the first
            // entry is used.
            int selected = cb_interpolation.SelectedIndex;
            if (selected < 0)
            {
                selected = 0;
            }
            this.cb_interpolation.Items.Clear();
            for (InterpolationType i = InterpolationType.None; i < InterpolationType.MaxIT; i++)
            {
                // One entry per enum value from None up to MaxIT, so list index equals enum value;
                // None looks up the key @TR_DATAINPUT_INTERPOLATION_NONE.
                cb_interpolation.Items.Add(LanguageSupport.Instance().Translate("@TR_DATAINPUT_INTERPOLATION_" + i.ToString().ToUpperInvariant()));
            }
            this.cb_interpolation.SelectedIndex = selected;
            // Chains each control 5 pixels after the right edge of the one before it, since
            // auto-sized texts change width with the language.
            tb_name.Left = bt_paste.Right + 5;
            cb_interpolation.Left = tb_name.Right + 5;
            cb_cycle.Left = cb_interpolation.Right + 5;
            tb_cycletime.Left = cb_cycle.Right + 5;
            lb_cycleend.Left = tb_cycletime.Right + 5;
            bt_help.Left = lb_cycleend.Right + 5;
            _applying = false;
        }


        /// <summary>
        /// msg is a translation key, and args are filled into its translated text.
        /// </summary>
        private void MessageError(string msg,params string[] args)
        {
            string caption = LanguageSupport.Instance().Translate("@TR_DATAINPUT_INFORMATIONTITLE");
            string message = LanguageSupport.Instance().Translate(msg, args);
            SumoMessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);

        }

        private void bt_paste_Click(object sender, EventArgs e)
        {
            // The old table is dropped before parsing, so a failed paste leaves the form with no
            // InputData.
            this.InputData = null;
            InputDataTable data = new InputDataTable(this.WorkingTable.Project);
            if (!ClipboardWrapper.ContainsText())
            {
                MessageError("@ERROR_DATAINPUT_NODATAONCLIPBOARD");
                return;
            }
            // Carriage returns are removed so that Windows line endings reach the parser as plain
            // newlines.
            string t = ClipboardWrapper.GetText().Replace("\r", "");
            if (t == "")
            {
                MessageError("@ERROR_DATAINPUT_NODATAONCLIPBOARD");
                return;
            }
            ProcUnit pu = WorkingTable.GetUnitByID(OwnerProcUnit);
            

            // Parsing is against the owning unit; ValidateHeaders decides whether header checking
            // is done, and on failure the table's LastError key is shown.
            if (!data.PastedData(t, ValidateHeaders, pu))
            {
                MessageError(data.LastError);
                return;
            }
            ShowTable(data);
            InputData = data;
            if (this.NewInputData != null)
            {
                this.NewInputData(this, EventArgs.Empty);
            }
            // Checked again because a NewInputData handler can reset the form through ClearTable.
            if (InputData != null)
            {
                tb_name.Text = InputData.Name;
                // The current list choice is written straight into the new table, without an undo
                // command.
                InputData.Interpolation = (InterpolationType)cb_interpolation.SelectedIndex;
            }
        }

        /// <summary>
        /// Redraws the grid only; the name, interpolation and cycle controls are left as they are.
        /// </summary>
        private void ShowTable(InputDataTable table)
        {
            dgv_data.Columns.Clear();
            dgv_data.Rows.Clear();
            for (int c = 0; c < table.Columns.Count; c++)
            {
                DataGridViewTextBoxColumn tb = new DataGridViewTextBoxColumn();
                // Two-line header, for example a column header on the first line and its unit name
                // in brackets below; the header text gets the owner's VisibleName, or an empty
                // string when there is no owner.
                tb.HeaderText = string.Format("{0}\n({1})",
                    table.Columns[c].GetTSVHeader(table.Owner==null? "" : table.Owner.VisibleName),
                    table.Columns[c].UnitConversion.UnitName);
                this.dgv_data.Columns.Add(tb);
            }
            if (table.Columns.Count == 0)
            {
                return;
            }
            // The row count comes from the first column, so every column is read up to that
            // length.
            for(int r=0; r<table.Columns[0].Data.Count; r++)
            {
                this.dgv_data.Rows.Add();
                DataGridViewRow row = dgv_data.Rows[dgv_data.Rows.Count-1];
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    // NaN marks a missing value and is shown as "?"; other values are converted
                    // from native units to the column's display unit.
                    if (!double.IsNaN(table.Columns[c].Data[r]))
                    {
                        row.Cells[c].Value = table.Columns[c].UnitConversion.ConvertFromNative(table.Columns[c].Data[r]);
                    }
                    else
                    {
                        row.Cells[c].Value = "?";
                    }
                }
            }
        }
        /// <summary>
        /// Loads an existing table into the form and makes it current before any control is set.
        /// </summary>
        public void ShowTable(InputDataTable table, WorkingTable wtable)
        {
            this.InputData = table;
            this.WorkingTable = wtable;

            dgv_data.Columns.Clear();
            dgv_data.Rows.Clear();
            if (table == null)
            {
                SumoMessageBox.Show("no table");
                return;
            }
            _applying = true;
            // InputData already equals table here, so the interpolation handler sees no difference
            // and runs no command.
            this.cb_interpolation.SelectedIndex = (int)table.Interpolation;
            ShowTable(table);



            // Clears any red mark left by an earlier entry that failed to parse.
            tb_cyclestart.BackColor = Color.White;
            tb_cycletime.BackColor = Color.White;

            tb_cyclestart.Text = SumoConverter.ToString((double)table.CycleStartMs / (double)Sumo.Support.DataManipulation.Constants.UnitConversion.HOURS_TO_MS);
            tb_cycletime.Text = SumoConverter.ToString((double)table.CycleTimeMs / (double)Sumo.Support.DataManipulation.Constants.UnitConversion.HOURS_TO_MS);
            cb_cycle.Checked = table.Cycle;
            tb_name.Text = table.Name;
            _applying = false;

        }
        public void ClearTable()
        {
            // Held so that unchecking the cycle box does not run a ChangeCycleActiveCommand.
            _applying = true;
            this.dgv_data.Columns.Clear();
            this.dgv_data.Rows.Clear();
            this.tb_name.Clear();
            tb_cyclestart.Clear();
            tb_cycletime.Clear();
            cb_cycle.Checked = false;
            this.InputData = null;
            _applying = false;

        }

        /// <summary>
        /// Enter confirms the name; Handled keeps the key from reaching the text box.
        /// </summary>
        private void tb_name_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r' && this.InputData != null)
            {
                // Raised only when the text differs, so repeated Enter, Leave and Validated calls
                // do not raise it again once the name is applied.
                if (tb_name.Text != InputData.Name)
                {
                    if (this.InputNameChange != null)
                    {
                        this.InputNameChange(this, new StringEventArgs(tb_name.Text));
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Turns a user choice into an undoable ChangeInputInterpolationCommand; a choice equal to
        /// the table's current value does nothing.
        /// </summary>
        private void cb_interpolation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (WorkingTable == null || InputData == null)
            {
                return;
            }
            if (cb_interpolation.SelectedIndex >= 0 && cb_interpolation.SelectedIndex < (int)InterpolationType.MaxIT)
            {
                if (cb_interpolation.SelectedIndex >= 0 && cb_interpolation.SelectedIndex < (int)InterpolationType.MaxIT && cb_interpolation.SelectedIndex != (int)InputData.Interpolation)
                {
                    UndoManager.Instance.Execute(new ChangeInputInterpolationCommand(InputData, (InterpolationType)cb_interpolation.SelectedIndex, this.Engine, this.WorkingTable.Project));
                }
            }
        }

        private void tb_name_Validated(object sender, EventArgs e)
        {
            if (this.InputData == null)
            {
                return;
            }
            // Blank names are ignored here, while the Leave handler below still raises them.
            if (string.IsNullOrWhiteSpace(tb_name.Text))
            {
                return;
            }
            if (tb_name.Text != InputData.Name)
            {
                if (this.InputNameChange != null)
                {
                    this.InputNameChange(this, new StringEventArgs(tb_name.Text));
                }
            }
        }

        /// <summary>
        /// Reads hours, stores milliseconds: 1.5 becomes 1.5 × HOURS_TO_MS, rounded to a whole
        /// number by Convert.ToInt64.
        /// </summary>
        private void tb_cyclestart_Leave(object sender, EventArgs e)
        {
            if(InputData == null && !_applying)
            {
                return;
            }
            double starttmp = 0;
            if(SumoConverter.DoubleTryParse(tb_cyclestart.Text, out starttmp))
            {
                long start = Convert.ToInt64(starttmp * (double)Sumo.Support.DataManipulation.Constants.UnitConversion.HOURS_TO_MS);
                // Only a real change is sent to the undo manager, so leaving an untouched box adds
                // no undo step.
                if (start != InputData.CycleStartMs)
                {
                    UndoManager.Instance.Execute(new ChangeCycleStartCommand(InputData, start, this.Engine, this.WorkingTable.Project));
                }
                tb_cyclestart.BackColor = Color.White;
            }
            else
            {
                // Text that does not parse is marked red, and the stored start stays unchanged.
                tb_cyclestart.BackColor = Color.Red;
            }
        }

        /// <summary>
        /// Same flow as the cycle start: parse hours, convert to milliseconds, run a command only
        /// on change, mark bad text red.
        /// </summary>
        private void tb_cycletime_Leave(object sender, EventArgs e)
        {
            if (InputData == null && !_applying)
            {
                return;
            }

            double timetmp = 0;
            if (SumoConverter.DoubleTryParse(tb_cycletime.Text, out timetmp))
            {
                long time = Convert.ToInt64(timetmp * (double)Sumo.Support.DataManipulation.Constants.UnitConversion.HOURS_TO_MS);
                if (time != InputData.CycleTimeMs)
                {
                    UndoManager.Instance.Execute(new ChangeCycleTimeCommand(InputData, time, this.Engine, this.WorkingTable.Project));
                }
                tb_cycletime.BackColor = Color.White;
            }
            else
            {
                tb_cycletime.BackColor = Color.Red;
            }


        }

        /// <summary>
        /// Enter applies the value at once through the Leave logic instead of waiting for focus to
        /// move.
        /// </summary>
        private void tb_cycletime_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                tb_cycletime_Leave(sender, e);
                e.Handled = true;
            }
        }

        private void tb_cyclestart_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                tb_cyclestart_Leave(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Raises the name change when focus leaves, whatever the text is.
        /// </summary>
        private void tb_name_Leave(object sender, EventArgs e)
        {
            if (this.InputData != null)
            {
                if (tb_name.Text != InputData.Name)
                {
                    if (this.InputNameChange != null)
                    {
                        this.InputNameChange(this, new StringEventArgs(tb_name.Text));
                    }
                }
            }
        }



        /// <summary>
        /// User toggles become an undoable ChangeCycleActiveCommand; toggles made by the form
        /// itself are skipped.
        /// </summary>
        private void cb_cycle_CheckedChanged(object sender, EventArgs e)
        {
            if (InputData == null || _applying)
            {
                return;
            }
            UndoManager.Instance.Execute(new ChangeCycleActiveCommand(InputData, cb_cycle.Checked, this.Engine, this.WorkingTable.Project));
        }


        public void DPIChanged(object sender, DPIChangedEventArgs e)
        {
            // The top panel keeps a 40-pixel base height scaled by the DPI factor, for example 1.5
            // gives 60.
            this.sc.SplitterDistance = (int)(40f * Support.DataManipulation.Constants.DPI.DPIScale);

        }

        private void bt_help_Click(object sender, EventArgs e)
        {

            // Sends the general quick-help text for this input to message listeners instead of
            // opening a dialog.
            TextBroadcaster.Broadcast(this, new SumoMessage(SumoMessageCategory.QuickHelp,
                LanguageSupport.Instance().Translate("@TR_QUICKHELP_DYNAMICDATA_GENERAL"), "",
                Sumo.Logic.Projects.BasicErrorTypes.Info));
        }
    }
}
