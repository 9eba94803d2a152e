/*
 * Makes a row reorder undoable by snapshotting the table's row list twice: the constructor copies
 * the order before the change, and execute copies the order after it. Undo and redo clear the
 * rows, refill them from one snapshot and refresh the table.
 */
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using System.Collections.Generic;

namespace Sumo.GUI.Charts.Tables.Commands
{
    internal class RowsReorderedCommand : ProjectModifyingCommand
    {
        private TableContainer _table;
        private List<OutputRow> _old = new List<OutputRow>();
        private List<OutputRow> _new = new List<OutputRow>();

        public RowsReorderedCommand(BasicProject project, TableContainer table)
            : base(project)
        {
            _table = table;

            // Taken before the rows are moved, so the command must be built first; execute only
            // records the current order.
            _old.AddRange(_table.Rows);
        }


        protected override void doExecute()
        {
            _new.Clear();
            _new.AddRange(_table.Rows);
        }

        protected override void doUndo()
        {
            _table.Rows.Clear();
            _table.Rows.AddRange(_old);
            _table.RefreshColumns();
        }

        protected override void doRedo()
        {
            _table.Rows.Clear();
            _table.Rows.AddRange(_new);
            _table.RefreshColumns();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_OUTPUTSETUP_TABLE_COMMAND_REORDER_ROWS");
        }
    }
}
