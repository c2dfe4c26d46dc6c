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
            // When no item meets the condition, LastOrDefault returns the type's default and the
            // list stays unchanged.
            var item = list.Where(condition).LastOrDefault();
            if (item != null)
                list.Remove(item);
        }

        public static void RemoveFirst<T>(this List<T> list, Func<T, bool> condition)
        {
            // FirstOrDefault stops at the first match, so the condition is not run on later items.
            var item = list.Where(condition).FirstOrDefault();
            if (item != null)
                list.Remove(item);
        }
    }
}
