/*
 * Turns a column reorder into an undoable step by snapshotting the table's column list twice: the
 * constructor copies the order before the user's change, and execute copies the order after it.
 * Undo and redo clear the table's columns, refill them from one snapshot, and refresh.
 */
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using System.Collections.Generic;

namespace Sumo.GUI.Charts.Tables.Commands
{
    internal class ColumnsReorderedCommand : ProjectModifyingCommand
    {
        private TableContainer _table;
        private List<ColumnDescriptor> _old = new List<ColumnDescriptor>();
        private List<ColumnDescriptor> _new = new List<ColumnDescriptor>();

        public ColumnsReorderedCommand(BasicProject project, TableContainer table)
            : base(project)
        {
            _table = table;

            // The command must be created before the columns are moved, because execute changes
            // nothing itself and only records the order already present.
            _old.AddRange(_table.Columns);
        }


        protected override void doExecute()
        {
            _new.Clear();
            _new.AddRange(_table.Columns);
        }

        protected override void doUndo()
        {
            _table.Columns.Clear();
            _table.Columns.AddRange(_old);
            _table.RefreshColumns();
        }

        protected override void doRedo()
        {
            _table.Columns.Clear();
            _table.Columns.AddRange(_new);
            _table.RefreshColumns();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_OUTPUTSETUP_TABLE_COMMAND_REORDER_COLUMNS");
        }
    }
}
