using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq
{
    public static class EnumExtensions
    {
        /// <summary>The values of T, ordered by their names (for pick lists).</summary>
        public static List<T> SortEnumByName<T>() where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>().OrderBy(v => v.ToString(), StringComparer.Ordinal).ToList();
        }
    }
}
