using System;
using System.Text;

namespace Utl
{
    /// <summary>
    /// Keeps one StringBuilder per thread for reuse, so short strings can be built without a new
    /// builder each time. Builders larger than MaxBuilderSize are not kept.
    /// </summary>
    public static class SumoStringBuilderCache
    {
        private const int MaxBuilderSize = 360;

        [ThreadStatic]
        private static StringBuilder cachedInstance;

        public static StringBuilder Acquire(int capacity = 16)
        {
            if (capacity <= MaxBuilderSize)
            {
                StringBuilder sb = cachedInstance;
                if (sb != null && capacity <= sb.Capacity)
                {
                    // The cached builder is handed out once; Release puts it back.
                    cachedInstance = null;
                    sb.Clear();
                    return sb;
                }
            }

            return new StringBuilder(capacity);
        }

        public static void Release(StringBuilder sb)
        {
            if (sb.Capacity <= MaxBuilderSize)
            {
                cachedInstance = sb;
            }
        }

        public static string GetStringAndRelease(StringBuilder sb)
        {
            string result = sb.ToString();
            Release(sb);
            return result;
        }
    }
}
