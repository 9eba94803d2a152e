/*
 * Records a unit change on one output row as an undoable project command: the row's current unit
 * is captured when the command is built, execute and redo write the new unit, and undo writes the
 * captured one back.
 */
using Sumo.GUI.Basic.TableViews.OutputDescriptors;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using System;

namespace Sumo.GUI.Charts.Tables.Commands
{
    internal class ChangeUnitCommand : ProjectModifyingCommand
    {
        private String _old;
        private String _new;

        private OutputRow _row;

        public ChangeUnitCommand(BasicProject project, OutputRow row, String newunit)
            : base(project)
        {
            _new = newunit;
            // The old unit is read here, so the command must be built before the row's unit
            // changes, or undo would restore the new unit.
            _old = row.CurrentUnit;

            _row = row;
        }


        protected override void doExecute()
        {
            _row.CurrentUnit = _new;
        }

        protected override void doUndo()
        {
            _row.CurrentUnit = _old;
        }

        protected override void doRedo()
        {
            _row.CurrentUnit = _new;
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_OUTPUTSETUP_TABLE_COMMAND_UNIT_CHANGE");
        }
    }
}
