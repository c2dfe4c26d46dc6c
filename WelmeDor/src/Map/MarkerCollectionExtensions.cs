using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace WelmeDor.Map
{
    static class MarkerCollectionExtensions
    {
        /// <summary>Removes every matching item (e.g. from the map's Markers) and returns how many went.</summary>
        public static int RemoveAll<T>(this Collection<T> items, Func<T, bool> match)
        {
            var gone = items.Where(match).ToList();
            foreach (T item in gone)
                items.Remove(item);
            return gone.Count;
        }
    }
}
