/*
 * Renames a pipe as one undoable step. The constructor reads the old Name, execute and redo write
 * the new name, and undo writes the old one back. The pipe and its two end connectors are listed
 * as affected so that a group command can collect them.
 */
using System;
using System.Collections.Generic;

using Sumo.Logic.Projects;
using Sumo.Support.Conversion;
using Sumo.Logic.Models;
using V1 = Sumo.Logic.Projects.V1;

namespace Sumo.Logic.Plants.Commands
{
    class ChangePipeNameCommand :
        PlantModifyingCommand,
        INameManipulatingCommand
    {
        private Pipe _pipe;
        private String _oldname;
        private String _newname;
        private Model _model;

        public IEnumerable<Connector> AffectedConnectors { get { return _affectedconnectors; } }
        public IEnumerable<Pipe> AffectedPipes { get { return _affectedpipes; } }
        public IEnumerable<ProcUnit> AffectedUnits { get { return _affectedunits; } }

        List<Connector> _affectedconnectors = new List<Connector>();
        List<Pipe> _affectedpipes = new List<Pipe>();
        List<ProcUnit> _affectedunits = new List<ProcUnit>();

        public ChangePipeNameCommand(V1.BasicProject project, Pipe pipe, String name, Sumo.Logic.Models.Model model) 
            : base(project)
        {
            _newname = name;
            _pipe = pipe;
            // Read at construction. If the pipe is renamed between building and executing this
            // command, undo goes back to the name seen here, not to the later one.
            _oldname = pipe.Name;
            _model = model;

            _affectedconnectors.Add(pipe.Input);
            _affectedconnectors.Add(pipe.Output);
            _affectedpipes.Add(pipe);
        }


        protected override void doExecute()
        {
            _pipe.Name = _newname;
        }


        protected override void doRedo()
        {
            _pipe.Name = _newname;
        }


        protected override void doUndo()
        {
            _pipe.Name = _oldname;
        }

        public override string Message()
        {
            // The message carries both names. Renaming P1 to P2 passes P1 and then P2 to the
            // translation.
            return LanguageSupport.Instance().Translate("@TR_GUI_UNDO_RENAMEPIPE", _oldname, _newname);    
        }
    }
}
