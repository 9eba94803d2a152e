/*
 * Undoable command that removes every mark of one prototype from an equation. Execute records the
 * unit or port each mark was attached to, detaches the mark and then empties the list. Undo
 * rebuilds the marks by cloning the prototype onto each recorded target, so the restored marks are
 * new objects, not the originals.
 */
using System.Collections.Generic;
using Sumo.Logic.Projects;
using Sumo.GUI.Basic.EquationDefinitions.Generalized;
using Sumo.Support.Conversion;
using Sumo.Logic.Projects.V1;
using Sumo.Support.DataManipulation;
using Sumo.Support.Logging;
using Sumo.Logic.Plants;

namespace Sumo.GUI.Basic.EquationDefinitions.Commands
{
    class ClearMarksCommand : PlantModifyingCommand
    {
        GeneralEquation _tab;
        IEqMark _prototype;
        /// <summary>
        /// Holds the targets captured by the last execute, in list order, and undo reattaches marks
        /// in that same order.
        /// </summary>
        List<EqUnitOrPort> _elements = new List<EqUnitOrPort>();
        
        public ClearMarksCommand(BasicProject project, IEqMark prototype, GeneralEquation tab)
            : base(project)
        {
            this._tab = tab;
            this._prototype = prototype;
        }

        protected override void doExecute()
        {
            // Cleared first so that a redo does not append to the targets from the previous
            // execute; otherwise undo would create duplicate marks.
            _elements.Clear();

            foreach (var v in _tab.Marks[_prototype])
            {
                _elements.Add(v.AttachedTo);
                v.Detach();
            }

            // The list is emptied only after the loop, so the loop above walks every mark.
            _tab.Marks[_prototype].Clear();
        }

        protected override void doRedo()
        {
            doExecute();
        }

        protected override void doUndo()
        {
            foreach (var e in _elements)
            {
                _tab.Marks[_prototype].Add(_prototype.CloneToAttached(e));
            }
        }

        public override string Message()
        {
            return Sumo.Support.Conversion.LanguageSupport.Instance().Translate("@TR_PLANTWIDE_GENERALEQUATION_MARKSCLEARED",
                _prototype.Name);
        }

        public override bool InContext(object context)
        {
            if (context == this._tab || context == _prototype)
            {
                return true;
            }
            return base.InContext(context);
        }

    }
}
