/*
 * IList<T> over an inner List<T> that holds at most MaxCount items. Once the list is full, Add and
 * Insert do nothing and give the caller no signal. Lowering MaxCount trims surplus items from the
 * end. Most other members forward straight to the inner list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sumo.Support.DataManipulation
{
    internal class MaxedList<T> : IList<T>
    {
        private int _maxcount = 0;
        private List<T> _lst = new List<T>();

        public MaxedList(int maxcount)
        {
            _maxcount = maxcount;
        }

        public int MaxCount 
        { 
            get
            {
                return _maxcount;
            }
            set
            {
                _maxcount = value;
                // Removes items from the tail until the count fits; lowering MaxCount from 5 to 3
                // drops the last two. The Count > 0 check stops the loop at an empty list when
                // MaxCount is negative.
                while (_lst.Count > _maxcount && _lst.Count > 0)
                {
                    _lst.RemoveAt(_lst.Count - 1);
                }
            }
        }

        #region IList<T> Members

        public int IndexOf(T item)
        {
            return _lst.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            // The limit applies at any index, so an insert at the front of a full list is dropped
            // too.
            if (_maxcount > _lst.Count) _lst.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _lst.RemoveAt(index);
        }

        public T this[int index]
        {
            get
            {
                return _lst[index];
            }
            set
            {
                // Replacing an item leaves the count unchanged, so no limit check is needed.
                _lst[index] = value;
            }
        }

        #endregion

        #region ICollection<T> Members

        public void Add(T item)
        {
            if (_maxcount > _lst.Count) _lst.Add(item);
        }

        public void Clear()
        {
            _lst.Clear();
        }

        public bool Contains(T item)
        {
            return _lst.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _lst.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _lst.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(T item)
        {
            return _lst.Remove(item);
        }

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return _lst.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _lst.GetEnumerator();
        }

        #endregion
    }
}
