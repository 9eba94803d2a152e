/*
 * Adds a list of variables as parameters to a table tab as one undoable command, and may rename
 * the tab. The constructor saves the tab title and current rows. Execute adds each variable
 * through the chart, then snapshots the resulting rows so redo can restore them without adding
 * again. Undo and redo swap in the saved rows and title and refresh the chart columns and parent;
 * execute and redo also call the chart's state-loaded handler, while undo does not.
 */
using Sumo.Engine;
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.EventArguments;
using System;
using System.Collections.Generic;

namespace Sumo.GUI.Charts.Tables.Commands
{
    internal class CommandAddTableParameters : ProjectModifyingCommand
    {
        private String _oldname;
        private String _newname;

        private TableTab _table;
        private List<VariableItem> _variables;
        private List<OutputRow> _oldrows = new List<OutputRow>();
        private List<OutputRow> _newrows = new List<OutputRow>();


        public CommandAddTableParameters(BasicProject project, TableTab table, VariableItemsArgs vars)
            : base(project)
        {
            _table = table;
            _variables = vars.Variables;

            _oldname = _table.Text;

            _newname = vars.SuggestedName == null ? _oldname : vars.SuggestedName;

            // The suggestion only applies while the tab still has the title "Table". For example,
            // "Table" with suggestion "Flows" becomes "Flows", "Pumps" stays "Pumps", and a null
            // suggestion keeps the old title either way.
            if (_oldname != "Table")
            {
                _newname = _oldname;
            }
            _oldrows.AddRange(_table.Chart.Rows);
        }

        protected override void doExecute()
        {
            foreach (VariableItem v in _variables)
            {
                _table.Chart.AddParameter(v);
            }
            _newrows.Clear();
            _newrows.AddRange(_table.Chart.Rows);
            _table.Text = _newname;
            _table.Chart.RefreshColumns();
            _table.Parent.Refresh();

            _table.Chart.Engine_SystemStateLoaded(this, new StringEventArgs("addparameter"));
        }

        protected override void doUndo()
        {
            _table.Chart.Rows.Clear();
            _table.Chart.Rows.AddRange(_oldrows);
            _table.Text = _oldname;
            _table.Chart.RefreshColumns();
            _table.Parent.Refresh();
        }

        protected override void doRedo()
        {
            _table.Chart.Rows.Clear();
            _table.Chart.Rows.AddRange(_newrows);
            _table.Text = _newname;
            _table.Chart.RefreshColumns();
            _table.Parent.Refresh();

            _table.Chart.Engine_SystemStateLoaded(this, new StringEventArgs("addparameter"));
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_ADD_PARAMETER_TO_TABLE");
        }
    }
}
