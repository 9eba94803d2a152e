/*
 * Changes a pipe's label text and visibility together as one undoable step, and undo restores both
 * old values. The old values are read from the pipe's Label in the constructor, so create the
 * command before the label is edited. The pipe and both of its end connectors are reported as
 * affected, so a group command that collects this one can gather them.
 */
using System;
using System.Collections.Generic;

using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using Sumo.Logic.Models;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class ChangePipeLabelCommand :
        ProjectModifyingCommand,
        INameManipulatingCommand
    {
        private Pipe _pipe;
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

        public ChangePipeLabelCommand(V1.BasicProject project, Pipe pipe, string name, bool visible) : base(project)
        {
            _pipe = pipe;
            // Text and visibility are saved as a pair. Undo restores both, even when only one of
            // them was changed.
            _oldname = _pipe.Label.Text;
            _newname = name;
            _oldvis = _pipe.Label.Visible;
            _newvis = visible;

            _affectedconnectors.Add(pipe.Input);
            _affectedconnectors.Add(pipe.Output);
            _affectedpipes.Add(pipe);
        }

        protected override void doExecute()
        {
            _pipe.Label.Text = _newname;
            _pipe.Label.Visible = _newvis;
        }

        protected override void doRedo()
        {
            _pipe.Label.Text = _newname;
            _pipe.Label.Visible = _newvis;
        }

        protected override void doUndo()
        {
            _pipe.Label.Text = _oldname;
            _pipe.Label.Visible = _oldvis;
        }

        public override string Message()
        {
            // The message passes the pipe's Name and the new label text, not the old label.
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_RELABELPIPE", _pipe.Name, _newname);
        }
    }
}
