/*
 * Makes a column width change undoable. The column's width before the change is read from the
 * table when the command is built. Execute, undo and redo then set that column to the new or the
 * saved width.
 */
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Charts.Tables.Commands
{
    internal class ColumnResizeCommand : ProjectModifyingCommand
    {
        private int _colix;
        private float _old;
        private float _new;

        private TableContainer _table;

        public ColumnResizeCommand(BasicProject project, TableContainer table, int colix, float newwidth)
            : base(project)
        {
            _table = table;
            _colix = colix;
            // Read at construction, so build the command before the resize is applied.
            _old = _table.GetColumnWidth(_colix);
            _new = newwidth;
        }


        protected override void doExecute()
        {
            // Unlike undo and redo, execute does not call RefreshColumns.
            _table.SetColumnWidth(_colix, _new);
        }

        protected override void doUndo()
        {
            _table.SetColumnWidth(_colix, _old);
            _table.RefreshColumns();
        }

        protected override void doRedo()
        {
            _table.SetColumnWidth(_colix, _new);
            _table.RefreshColumns();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_OUTPUTSETUP_TABLE_COMMAND_RESIZE_COLUMNS");
        }
    }
}
