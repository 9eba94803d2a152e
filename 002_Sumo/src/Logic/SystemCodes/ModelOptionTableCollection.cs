/*
 * Holds every model option table, both by name and in load order, and keeps the selections across
 * tables consistent. LoadSheet groups the sheet rows into tables and parses every parameter's
 * rules and conditions only after all the tables exist. Init binds the project and runs a first
 * settling pass inside a group command. SelectionChanged asks each table to re-choose, repeating
 * until a full pass changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.Support.EventArguments;
using Sumo.Support.Initialization;
using Sumo.Support.Logging;
using Sumo.Support.Undomanager;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using ProcessCodeReader;
using Sumo.Logic.SystemCodes.Commands;
using Sumo.Logic.Plants;

namespace Sumo.Logic.SystemCodes {
    class ModelOptionTableCollection {
        public Dictionary<string, ModelOptionTable> Tables { get; private set; }
        public List<ModelOptionTable> List { get; private set; }
        /// <summary>
        /// Re-entrancy guard: while a settling loop runs, nested SelectionChanged calls return at
        /// once, and their effects are picked up by the outer loop's next pass.
        /// </summary>
        private Boolean _collectionMessingWithTables = false;
        private BasicProject _project;
        public BasicProject Project {
            get { return _project; }
        }

        public event EventHandler<StringEventArgs> SpecialValue;
        public void Ev_SpecialValue(String specialvalue) {
            if (SpecialValue != null) SpecialValue(this, new StringEventArgs(specialvalue));
        }

        public ModelOptionTableCollection() {
            Tables = new Dictionary<string, ModelOptionTable>();
            List = new List<ModelOptionTable>();
        }

        /// <summary>
        /// Any table reporting a change forces another full pass. The counter stops the loop after
        /// 51 passes with a log entry and a message box, and the guard is cleared on both outcomes.
        /// </summary>
        public void SelectionChanged() {
            if (_collectionMessingWithTables) return;
            _collectionMessingWithTables = true;
            Boolean changed = true;
            int cnt = 0;
            while (changed) {
                changed = false;
                foreach (var table in List) changed |= table.MakeYourChoice();
                cnt++;
                if (cnt > 50) {
                    SumoLogger.LogError(LogCategory.GUI_OPERATION, "Inconvergent model options");
                    SumoMessageBox.Show("Sumo was unable to apply your choice correctly due to an error in the systemcode.xlsx SumoFileHandler. See log for details.", "Systemcode error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
            }
            _collectionMessingWithTables = false;
        }

        public void Init(BasicProject project) {
            _project = project;
            // The first settling pass runs inside a group command, so its selections are collected
            // together before DropUndoCommand is called.
            UndoManager.Instance.BeginGroupCommandExecution(new GroupCommand());
            SelectionChanged();
            UndoManager.Instance.FinishGroupCommandExecution();
            UndoManager.Instance.DropUndoCommand(null);
        }

        /// <summary>
        /// Each row's $name chooses its table, and the first row seen for a name creates that
        /// table. Rule and Condition default to empty. A duplicate symbol is added to Rows twice,
        /// while Table keeps only the later row.
        /// </summary>
        public void LoadSheet(IList<SumoCode> lst) {
            foreach (SumoCode sumo in lst) {
                ModelOptionParameter par = new ModelOptionParameter();
                par.Symbol = sumo.GetProperty("Symbol");
                par.Value = sumo.GetProperty("Value");
                par.Name = sumo.GetProperty("Name");
                par.Rule = DConv.ToSafeString(sumo.GetProperty("Rule"), "");
                par.Condition = DConv.ToSafeString(sumo.GetProperty("Condition"), "");

                String tablename = sumo.GetProperty("$name");
                if (!Tables.ContainsKey(tablename)) {
                    ModelOptionTable mot = new ModelOptionTable();
                    mot.Name = tablename;
                    mot.Owner = this;
                    Tables[tablename] = mot;
                    List.Add(mot);

                    String info = sumo.GetProperty("$info");
                    // An $info value containing "ShowIndicator", read only from a table's first
                    // row, gives the table a status label.
                    if (!String.IsNullOrEmpty(info) && info.Contains("ShowIndicator")) {
                        mot.StatusLabel = new ToolStripStatusLabel();
                    }
                }
                par.Table = Tables[tablename];
                Tables[tablename].Rows.Add(par);
                Tables[tablename].Table[par.Symbol] = par;
            }
            // Rules and conditions are parsed in a second loop so that they can refer to
            // parameters in tables that load later.
            foreach (var tab in List) {
                foreach (var par in tab.Rows) {
                    par.ParseRules();
                    par.ParseConditions();
                }
            }
        }
    }
}
