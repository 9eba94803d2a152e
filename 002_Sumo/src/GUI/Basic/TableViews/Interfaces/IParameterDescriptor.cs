/*
 * Per-row hooks for type P: reset a parameter and supply its formatter.
 */
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.TableViews.Interfaces
{
    interface IParameterDescriptor<P>
    {
        void Reset(P param);
        IFormatter Format(P param);
    }
}
