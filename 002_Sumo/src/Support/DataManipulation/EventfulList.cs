/*
 * List<T> that raises Event_Add, Event_Remove or Event_Clear only after the base list has changed,
 * so handlers see the list already updated. These methods hide List<T>'s rather than override
 * them, so changes made through a List<T> or IList<T> reference raise no events.
 */
using System;
using System.Collections.Generic;

namespace Sumo.Support.DataManipulation
{
    internal class EventfulList<T> : List<T>
    {
        public class EventfulListEventArgs : EventArgs
        {
            public T Item { get; set; }
            public int Index { get; set; }

            public EventfulListEventArgs(T item, int index)
            {
                Item = item;
                Index = index;
            }
        }

        /// <summary>
        /// Add and Insert both raise Event_Add, and Index is the new item's position: Count-1 for
        /// Add, the given index for Insert.
        /// </summary>
        public event EventHandler<EventfulListEventArgs> Event_Add;
        public event EventHandler<EventfulListEventArgs> Event_Remove;
        public event EventHandler Event_Clear;

        new public void Add(T item)
        {
            base.Add(item);
            if (Event_Add != null)
                Event_Add(this, new EventfulListEventArgs(item, Count-1));
        }

        new public void Insert(int ix, T item)
        {
            base.Insert(ix, item);
            if (Event_Add != null)
                Event_Add(this, new EventfulListEventArgs(item, ix));
        }

        new public void RemoveAt(int ix)
        {
            // The item is read before it is removed so that the handler still receives it.
            T item = this[ix];
            base.RemoveAt(ix);
            if (Event_Remove != null)
                Event_Remove(this, new EventfulListEventArgs(item, ix));
        }

        new public void Remove(T item)
        {
            base.Remove(item);
            // Index is -1 because the position is never looked up, and the event is raised whether
            // or not the item was found.
            if (Event_Remove != null)
                Event_Remove(this, new EventfulListEventArgs(item, -1));
        }

        new public void Clear()
        {
            base.Clear();
            if (Event_Clear != null)
                Event_Clear(this, EventArgs.Empty);
        }
    }
}
