/*
 * Undoable command that attaches a copy of a mark prototype to one unit or port and records the
 * copy in the equation's mark list for that prototype. Execute and redo both clone the prototype
 * again, so each redo produces a new mark object, and undo detaches whichever clone was created
 * last and removes it from the list.
 */
using System.Collections.Generic;
using Sumo.Logic.Projects;
using Sumo.GUI.Basic.EquationDefinitions.Generalized;
using Sumo.Support.Conversion;
using Sumo.Logic.Projects.V1;
using Sumo.Support.DataManipulation;
using Sumo.Logic.Plants;
using Sumo.Support.Logging;

namespace Sumo.GUI.Basic.EquationDefinitions.Commands
{
    class AddMarkCommand : PlantModifyingCommand
    {
        GeneralEquation _tab;
        EqUnitOrPort _target;
        IEqMark _mark;
        IEqMark _prototype;

        public AddMarkCommand(BasicProject project, EqUnitOrPort target, IEqMark prototype, GeneralEquation tab)
            : base(project)
        {
            this._tab = tab;
            this._prototype = prototype;
            this._target = target;
        }

        protected override void doExecute()
        {
            // A new clone is made on every execute, so _mark always holds the most recent one, and
            // undo depends on that reference.
            _mark = _prototype.CloneToAttached(_target);
            // The list is looked up by the prototype itself, so the prototype passed in must be
            // the key the equation uses for its marks.
            _tab.Marks[_prototype].Add(_mark);
        }

        protected override void doRedo()
        {
            doExecute();
        }

        protected override void doUndo()
        {
            _mark.Detach();
            _tab.Marks[_prototype].Remove(_mark);
        }

        public override string Message()
        {
            return Sumo.Support.Conversion.LanguageSupport.Instance().Translate("@TR_PLANTWIDE_GENERALEQUATION_ELEMENTMARKED",
                _target.Name, _prototype.Name);
        }

        /// <summary>
        /// The command counts as relevant to the equation, the prototype, the created mark or the
        /// target; any other context is left to the base class.
        /// </summary>
        public override bool InContext(object context)
        {
            if (context == this._tab || context == _prototype || context == _mark || context == _target)
            {
                return true;
            }
            return base.InContext(context);
        }

    }
}
