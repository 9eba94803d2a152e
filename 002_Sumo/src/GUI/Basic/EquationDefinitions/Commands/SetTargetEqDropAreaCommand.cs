/*
 * An undoable command that sets an equation drop area's target to a unit or port, or clears it
 * with null. The constructor records the area's current target; execute and redo assign the new
 * one, and undo puts the recorded one back. InContext links the command to its tab, target or drop
 * area.
 */
using Sumo.Logic.Projects;
using Sumo.Logic.Projects.V1;
using Sumo.GUI.Basic.EquationDefinitions.Generalized;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.EquationDefinitions.Commands
{
    class SetTargetEqDropAreaCommand : PlantModifyingCommand
    {
        private GeneralEquation _tab;
        private EqUnitOrPort _target;
        private EqUnitOrPort _oldtarget;
        private EqDropArea _droparea;
        
        public SetTargetEqDropAreaCommand(BasicProject project, EqUnitOrPort target, EqDropArea droparea, GeneralEquation tab)
            : base(project)
        {
            _tab = tab;
            _target = target;
            // Read at construction rather than at execute, so undo restores whatever target the
            // area held when the command was created.
            _oldtarget = droparea.Target;
            _droparea = droparea;
        }

        
        protected override void doExecute()
        {
            _droparea.Target = _target;
        }

        protected override void doRedo()
        {
            doExecute();
        }

        protected override void doUndo()
        {
            _droparea.Target = _oldtarget;
        }

        public override string Message()
        {
            // A null target means the area was cleared, so the cleared message, which takes only
            // the area name, is used.
            if (_target != null)
                return LanguageSupport.Instance().Translate("@TR_PLANTWIDE_GENERALEQUATION_DROPPED", _droparea.Name, _target.Name);
            else
                return LanguageSupport.Instance().Translate("@TR_PLANTWIDE_GENERALEQUATION_CLEARED", _droparea.Name);
        }
        public override bool InContext(object context)
        {
            if (context == _tab || context == _target || context == _droparea)
                return true;
            return base.InContext(context);
        }
    }
}
