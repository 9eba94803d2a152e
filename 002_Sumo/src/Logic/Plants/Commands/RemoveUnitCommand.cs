/*
 * Removes a process unit from a working table's Units by Identifier as one undoable step. Undo
 * puts the same unit object back under the same key, and redo repeats execute.
 */
using System.Collections.Generic;
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class RemoveUnitCommand :
        PlantModifyingCommand
    {
        private WorkingTable _table;
        private ProcUnit _unit;

        public RemoveUnitCommand(V1.BasicProject project, WorkingTable table, ProcUnit unit) : base(project)
        {
            _table = table;
            _unit = unit;
        }

        protected override void doExecute()
        {
            // Only the table entry is removed here. The unit's Parent and its connectors are not
            // touched.
            _table.Units.Remove(_unit.Identifier);
        }


        protected override void doUndo()
        {
            _table.Units.Add(_unit.Identifier, _unit);
        }


        protected override void doRedo()
        {
            doExecute();
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_REMOVEUNIT", _unit.Name);
        }
    }
}
