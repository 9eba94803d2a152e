/*
 * Undoable deletion of one plant-wide equation tab, done by swapping whole page lists: the
 * constructor snapshots the panel's pages, execute and redo install the list without the deleted
 * tab, and undo restores the snapshot.
 */
using System.Collections.Generic;
using Sumo.GUI.Basic.EquationDefinitions;
using Sumo.Logic.Projects;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Panels.PlantWide.Commands
{
    class DeletePlantwideTabCommand: PlantModifyingCommand
    {
        private readonly List<EquationTab> _old = new List<EquationTab>();
        private readonly List<EquationTab> _new = new List<EquationTab>();
        private readonly PlantWideCode _parent;

        public DeletePlantwideTabCommand(Logic.Projects.V1.BasicProject project, PlantWideCode parent, EquationTab del): base(project)
        {
            this._parent = parent;
            this._old.AddRange(parent.GetPages());
            foreach (EquationTab tab in this._old)
            {
                // Removal is by reference identity, so if del is null or not among the pages, _new
                // equals _old and executing changes nothing visible.
                if (!ReferenceEquals(tab, del))
                {
                    this._new.Add(tab);
                }
            }
        }

        protected override void doExecute()
        {
            this._parent.SetEquationPages(this._new);
        }

        protected override void doRedo()
        {
            this._parent.SetEquationPages(this._new);
        }

        protected override void doUndo()
        {
            this._parent.SetEquationPages(this._old);
        }

        public override string Message()
        {
            return LanguageSupport.Instance().Translate("@TR_PLANTWIDE_UNDO_DELETETAB");
        }


    }
}
