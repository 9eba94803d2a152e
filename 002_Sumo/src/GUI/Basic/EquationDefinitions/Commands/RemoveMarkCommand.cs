/*
 * Undoable command that removes the mark of one prototype attached to a given unit or port.
 * Execute looks the mark up by its target every time instead of storing it, because undo puts back
 * a fresh clone, so the object removed on redo is not the one removed the first time.
 */
using Sumo.Logic.Plants;
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.Support.Conversion;
using Sumo.Support.DataManipulation;
using Sumo.GUI.Basic.EquationDefinitions.Generalized;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sumo.GUI.Basic.EquationDefinitions.Commands
{
    class RemoveMarkCommand : PlantModifyingCommand
    {
        GeneralEquation _tab;
        EqUnitOrPort _target;
        IEqMark _prototype;

        public RemoveMarkCommand(BasicProject project, EqUnitOrPort target, IEqMark prototype, GeneralEquation tab)
            : base(project)
        {
            this._tab = tab;
            this._prototype = prototype;
            this._target = target;
        }

        /// <summary>
        /// Returns the first mark in the prototype's list whose AttachedTo is the very same object
        /// as the target, or null if none matches. The object casts force a reference comparison,
        /// so no overloaded equality is used.
        /// </summary>
        private IEqMark GetMark()
        {
            foreach (var entry in _tab.Marks[_prototype])
            {
                if ((object)entry.AttachedTo == (object)_target)
                {
                    return entry;
                }
            }

            return null;
        }

        protected override void doExecute()
        {
            // Precondition: the target must carry a mark of this prototype, because the result is
            // used without a null check.
            IEqMark mark = GetMark();
            mark.Detach();
            _tab.Marks[_prototype].Remove(mark);
        }

        protected override void doRedo()
        {
            doExecute();
        }

        protected override void doUndo()
        {
            // Undo attaches a new clone of the prototype to the target instead of restoring the
            // removed object.
            _tab.Marks[_prototype].Add(_prototype.CloneToAttached(_target));
        }

        public override string Message()
        {
            return Sumo.Support.Conversion.LanguageSupport.Instance().Translate("@TR_PLANTWIDE_GENERALEQUATION_MARKREMOVED",
                _target.Name, _prototype.Name);
        }

        public override bool InContext(object context)
        {
            if (context == this._tab || context == _prototype || context == _target)
            {
                return true;
            }
            return base.InContext(context);
        }

    }
}
