/*
 * Two event-argument types for table views that carry the affected row object: one adds the newly
 * chosen formatter, the other an open flag for an expansion click.
 */
using System;
using Sumo.Support.Conversion;

namespace Sumo.GUI.Basic.TableViews.Interfaces
{
    class EventArgsFormatChanged<P> : EventArgs
    {
        public P Parameter
        {
            get;
            private set;
        }

        public IFormatter Format
        {
            get;
            private set;
        }

        public EventArgsFormatChanged(P parameter, IFormatter format)
        {
            Parameter = parameter;
            Format = format;
        }
    }

    class EventArgsExpansionClicked<P> : EventArgs
    {
        /// <summary>
        /// Publicly settable, unlike Parameter, so a handler can change the flag after
        /// construction.
        /// </summary>
        public Boolean Open
        {
            get;
            set;
        }

        public P Parameter
        {
            get;
            private set;
        }

        public EventArgsExpansionClicked(P parameter, Boolean open)
        {
            Open = open;
            Parameter = parameter;
        }
    }
}
