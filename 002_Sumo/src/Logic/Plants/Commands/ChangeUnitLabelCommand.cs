/*
 * Changes a process unit's label text and visibility as one undoable step. Both old values are
 * read from the unit's Label in the constructor, and undo restores them as a pair. Only the unit
 * is reported as affected, so a group command collecting this one adds no pipes or connectors for
 * it.
 */
using System;
using System.Collections.Generic;

using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using Sumo.Logic.Models;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class ChangeUnitLabelCommand :
        ProjectModifyingCommand,
        INameManipulatingCommand
    {
        private ProcUnit _unit;
        private String _oldname;
        private String _newname;
        private bool _oldvis;
        private bool _newvis;

        public IEnumerable<Connector> AffectedConnectors { get { return _affectedconnectors; } }
        public IEnumerable<Pipe> AffectedPipes { get { return _affectedpipes; } }
        public IEnumerable<ProcUnit> AffectedUnits { get { return _affectedunits; } }

        List<Connector> _affectedconnectors = new List<Connector>();
        List<Pipe> _affectedpipes = new List<Pipe>();
        List<ProcUnit> _affectedunits = new List<ProcUnit>();

        public ChangeUnitLabelCommand(V1.BasicProject project, ProcUnit unit, string name, bool visible) : base(project)
        {
            _unit = unit;
            // Read here, not in doExecute, so undo returns to the label as it was when the command
            // was created.
            _oldname = _unit.Label.Text;
            _newname = name;
            _oldvis = _unit.Label.Visible;
            _newvis = visible;
            _affectedunits.Add(unit);
        }

        protected override void doExecute()
        {
            _unit.Label.Text = _newname;
            _unit.Label.Visible = _newvis;
        }

        protected override void doRedo()
        {
            _unit.Label.Text = _newname;
            _unit.Label.Visible = _newvis;
        }

        protected override void doUndo()
        {
            _unit.Label.Text = _oldname;
            _unit.Label.Visible = _oldvis;
        }

        public override string Message()
        {
            // The message passes the unit's Name and the new label text.
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_RELABELUNIT", _unit.Name, _newname);
        }
    }
}
