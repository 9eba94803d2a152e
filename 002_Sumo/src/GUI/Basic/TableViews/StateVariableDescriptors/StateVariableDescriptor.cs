/*
 * Resets a state-variable row by setting its owner's ChosenHandling back to "default", not the
 * row's copy, and gives no number formatter by returning null.
 */
using Sumo.Support.Conversion;
using Sumo.GUI.Basic.TableViews.Interfaces;
namespace Sumo.GUI.Basic.TableViews.StateVariableDescriptors
{
    class StateVariableDescriptor : IParameterDescriptor<StateVariableRow>
    {
        public static readonly StateVariableDescriptor Instance = new StateVariableDescriptor();

        private StateVariableDescriptor()
        {
        }

        public void Reset(StateVariableRow param)
        {
            param.Owner.ChosenHandling = "default";
        }

        public IFormatter Format(StateVariableRow param)
        {
            return null;
        }
    }
}
