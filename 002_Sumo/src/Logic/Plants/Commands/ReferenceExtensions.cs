using System.Collections.Generic;

namespace Sumo.Logic.Plants.Commands
{
    /// <summary>
    /// Lookups in the elements a name-manipulating command reports.
    /// </summary>
    static class ReferenceExtensions
    {
        /// <summary>
        /// True when the very object is in the sequence; equal but different objects do not count.
        /// </summary>
        public static bool ContainsRef<T>(this IEnumerable<T> items, T item) where T : class
        {
            foreach (T i in items)
            {
                if (ReferenceEquals(i, item))
                    return true;
            }
            return false;
        }
    }
}
