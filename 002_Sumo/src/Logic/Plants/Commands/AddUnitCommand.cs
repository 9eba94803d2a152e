/*
 * Adds a process unit to a working table as one undoable step, storing it in the table's Units
 * under the unit's Identifier. Undo removes that key and redo adds the same unit object back.
 */
using System.Collections.Generic;

using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class AddUnitCommand :
        PlantModifyingCommand
    {
        private ProcUnit _procunit;

        private WorkingTable _table;

        public AddUnitCommand(V1.BasicProject project, WorkingTable table, ProcUnit procunit ) : base(project)
        {
            _procunit = procunit;
            _table = table;
        }

        protected override void doExecute()
        {
            // Execute also points the unit's Parent at the table. Undo leaves Parent as it is, so
            // redo only has to restore the Units entry.
            _table.Units.Add(_procunit.Identifier, _procunit);
            _procunit.Parent = _table;
        }

        protected override void doUndo()
        {
            _table.Units.Remove(_procunit.Identifier);
        }

        protected override void doRedo()
        {
            _table.Units.Add(_procunit.Identifier, _procunit);
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_ADDUNIT", _procunit.Name);
        }
    }
}
