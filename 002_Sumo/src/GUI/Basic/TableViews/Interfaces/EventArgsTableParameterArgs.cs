/*
 * Event arguments carrying only the affected table row object, set once in the constructor.
 */
using System;

namespace Sumo.GUI.Basic.TableViews.Interfaces
{
    class EventArgsTableParameterArgs<P> : EventArgs
    {
        public P Parameter
        {
            get;
            private set;
        }

        public EventArgsTableParameterArgs(P parameter)
        {
            Parameter = parameter;
        }
    }

}
