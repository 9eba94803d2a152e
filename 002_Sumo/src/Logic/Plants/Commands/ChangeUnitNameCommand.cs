/*
 * Renames a process unit as one undoable step. The constructor captures the unit's current Name,
 * execute and redo write the new name, and undo restores the captured one. The unit alone is
 * reported as affected for group commands.
 */
using System;
using System.Collections.Generic;

using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class ChangeUnitNameCommand :
        PlantModifyingCommand,
        INameManipulatingCommand
    {
        private ProcUnit _unit;
        private String _oldname;
        private String _newname;

        public IEnumerable<Connector> AffectedConnectors { get { return _affectedconnectors; } }
        public IEnumerable<Pipe> AffectedPipes { get { return _affectedpipes; } }
        public IEnumerable<ProcUnit> AffectedUnits { get { return _affectedunits; } }

        List<Connector> _affectedconnectors = new List<Connector>();
        List<Pipe> _affectedpipes = new List<Pipe>();
        List<ProcUnit> _affectedunits = new List<ProcUnit>();

        public ChangeUnitNameCommand(V1.BasicProject project, ProcUnit unit, String name) : base(project)
        {
            _unit = unit;
            // Captured at construction. A rename made after this and before execute is lost on
            // undo.
            _oldname = _unit.Name;
            _newname = name;

            _affectedunits.Add(unit);
        }

        protected override void doExecute()
        {
            _unit.Name = _newname;
        }

        protected override void doRedo()
        {
            _unit.Name = _newname;
        }

        protected override void doUndo()
        {
            _unit.Name = _oldname;
        }

        public override string Message()
        {
            // The message passes the old name first and then the new one.
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_RENAMEUNIT", _oldname, _newname);
        }
    }
}
