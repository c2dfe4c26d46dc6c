using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq
{
    public static class IReadOnlyListExtension
    {
        /// <summary>
        /// Matching uses static object.Equals, so a null property value matches a null value, and
        /// other values compare through their own Equals override.
        /// </summary>
        public static int FindIndex<T, TKey>(this IEnumerable<T> items, Func<T, TKey> property, object value)
        {
            var item = items.Where(x => Equals(property(x), value));
            if (item == null) return -1;
            return items.FirstIndexOfAny(item);
        }

        public static void RemoveLast<T>(this List<T> list, Func<T, bool> condition)
        {
            // When no item meets the condition, FindLastIndex returns -1 and the
            // list stays unchanged.
            var index = list.FindLastIndex(x => condition(x));
            if (index >= 0)
                list.RemoveAt(index);
        }

        public static void RemoveFirst<T>(this List<T> list, Func<T, bool> condition)
        {
            // FindIndex stops at the first match, so the condition is not run on later items.
            var index = list.FindIndex(x => condition(x));
            if (index >= 0)
                list.RemoveAt(index);
        }
    }
}
