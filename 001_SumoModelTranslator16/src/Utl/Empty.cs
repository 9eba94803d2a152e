/*
 * Supplies one shared, zero-length, fixed-size array per element type T.
 */
using System.Collections.Generic;

namespace Utl
{
    public static class Empty<T>
    {
        private static T[] elements = new T[] { };

        public static IList<T> Elements { get { return elements; } }
        public static ICollection<T> ElementsColl { get { return elements; } }
    }
}
