/*
 * Undoable command that replaces the whole element list of a sum with a new list and keeps the old
 * list for undo. Both lists are copied in the constructor, so later changes to the caller's lists
 * do not change what execute, redo or undo put back.
 */
using System.Collections.Generic;
using System.Linq;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Basic.EquationDefinitions.Generalized;

namespace Sumo.GUI.Basic.EquationDefinitions.Commands
{
    class ModifyEqSumCommand : PlantModifyingCommand
    {

        private EqSum _sum;
        private List<IEqElement> _new;
        private List<IEqElement> _old;

        public ModifyEqSumCommand(BasicProject project, EqSum sum,
            List<IEqElement> lnew, List<IEqElement> lold)
            : base(project)
        {
            _sum = sum;
            _new = lnew.ToList();
            _old = lold.ToList();
        }

#region Plant modifying methods

        /// <summary>
        /// Execute and redo do the same thing: clear the sum's elements and refill them from the
        /// stored new list, so the result does not depend on what the sum held before.
        /// </summary>
        protected override void doExecute()
        {
            _sum.Elements.Clear();
            _sum.Elements.AddRange(_new);
        }

        protected override void doRedo()
        {
            _sum.Elements.Clear();
            _sum.Elements.AddRange(_new);
        }

        /// <summary>
        /// Undo restores the list the caller gave as the old state; only the lists were copied, so
        /// the elements are the same objects.
        /// </summary>
        protected override void doUndo()
        {
            _sum.Elements.Clear();
            _sum.Elements.AddRange(_old);
        }

        public override string Message()
        {
            return Sumo.Support.Conversion.LanguageSupport.Instance().Translate("--modify eq sum--");
        }

        public override bool InContext(object context)
        {
            if (context == this._sum)
            {
                return true;
            }
            return base.InContext(context);
        }

#endregion
    }
}
