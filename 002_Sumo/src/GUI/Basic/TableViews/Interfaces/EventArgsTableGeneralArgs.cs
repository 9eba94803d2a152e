/*
 * Event arguments pairing a table row object with the column descriptor involved, both fixed at
 * construction through private setters.
 */
#region

using System;

#endregion

namespace Sumo.GUI.Basic.TableViews.Interfaces
{
    internal class EventArgsTableGeneralArgs<P> : EventArgs
    {
        public P Parameter
        {
            get;
            private set;
        }

        public IColumnDescriptor<P> Column
        {
            get;
            private set;
        }

        public EventArgsTableGeneralArgs(P parameter, IColumnDescriptor<P> column)
        {
            Parameter = parameter;
            Column = column;
        }
    }
}
