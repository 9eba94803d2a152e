/*
 * Adds dropped drawing-board objects to a table as columns in one undoable command. The
 * constructor snapshots the table's columns. Execute adds a column for each process unit,
 * connector and pipe in the drop arguments, then snapshots the grown list. Undo and redo replace
 * the columns with the saved before or after list and refresh; execute and redo also call the
 * table's state-loaded handler, but undo does not.
 */
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.EventArguments;
using System.Collections.Generic;

namespace Sumo.GUI.Charts.Tables.Commands
{
    internal class CommandAddTableUnits : ProjectModifyingCommand
    {
        private TableContainer _table;
        private List<ColumnDescriptor> _oldcolumns = new List<ColumnDescriptor>();
        private List<ColumnDescriptor> _newcolumns = new List<ColumnDescriptor>();

        private DropDrawingboardObjectArgs _ddoa;

        public CommandAddTableUnits(BasicProject project, TableContainer table, DropDrawingboardObjectArgs ddoa)
            : base(project)
        {
            _ddoa = ddoa;
            _table = table;
            _oldcolumns.AddRange(_table.Columns);
        }

        protected override void doExecute()
        {
            foreach (ProcUnit u in _ddoa.ProcUnits)
            {
                // A unit is added with its display port when it has one, otherwise with no port.
                if (u.DisplayPort != null) _table.AddUnit(u, u.DisplayPort);
                else _table.AddUnit(u, null);
            }

            foreach (Connector c in _ddoa.Connectors)
            {
                // Connectors pass their owner as the unit; pipes below pass no unit, only their
                // output.
                _table.AddUnit(c.Owner, c);
            }
            foreach (Pipe p in _ddoa.Pipes)
            {
                _table.AddUnit(null, p.Output);
            }

            _newcolumns.Clear();
            _newcolumns.AddRange(_table.Columns);
            _table.RefreshColumns();
            _table.Engine_SystemStateLoaded(this, new StringEventArgs("addparameter"));
        }

        protected override void doUndo()
        {
            _table.Columns.Clear();
            _table.Columns.AddRange(_oldcolumns);
            _table.RefreshColumns();
        }

        protected override void doRedo()
        {
            _table.Columns.Clear();
            _table.Columns.AddRange(_newcolumns);
            _table.RefreshColumns();

            _table.Engine_SystemStateLoaded(this, new StringEventArgs("addparameter"));
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_MONITOR_LABEL_COMMAND_ADD_UNITS_TO_TABLE");
        }
    }
}
