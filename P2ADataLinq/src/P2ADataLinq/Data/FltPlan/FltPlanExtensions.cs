using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    /// <summary>List helpers the plan, procedure and controller code call.</summary>
    public static class ListExtension
    {
        /// <summary>The item before the last one (the only one in a one-item list, default when empty).</summary>
        public static T NextToLast<T>(this IList<T> list) =>
            list == null || list.Count == 0 ? default : list[System.Math.Max(0, list.Count - 2)];

        public static void RemoveLast<T>(this List<T> list)
        {
            if (list.Count > 0) list.RemoveAt(list.Count - 1);
        }

        public static void RemoveFirst<T>(this List<T> list)
        {
            if (list.Count > 0) list.RemoveAt(0);
        }

        /// <summary>The items that do not meet the condition.</summary>
        public static IEnumerable<T> Skip<T>(this IEnumerable<T> items, System.Func<T, bool> condition) => items.Where(x => !condition(x));

        /// <summary>The first item of each key, in order.</summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> items, System.Func<T, TKey> key)
        {
            var seen = new HashSet<TKey>();
            return items.Where(x => seen.Add(key(x)));
        }

        /// <summary>Index of the first item that is one of the given ones (-1 when none is).</summary>
        public static int FirstIndexOfAny<T>(this IEnumerable<T> items, IEnumerable<T> any)
        {
            var set = new HashSet<T>(any);
            int i = 0;
            foreach (var x in items) { if (set.Contains(x)) return i; i++; }
            return -1;
        }

        public static bool ContainsAnyItems<T>(IEnumerable<T> items, IEnumerable<T> candidates) =>
            items != null && candidates != null && candidates.Any(items.Contains);
    }
}

namespace P2ADataLinq.Data
{
    /// <summary>Waypoint-list helpers that keep the previous/next links and the tracks right.</summary>
    public static class WptListExtension
    {
        /// <summary>Relinks the waypoints and sets each one's track (magnetic) and distance from the one before.</summary>
        public static void RepairWpts(this List<Wpt> wpts, float magVar = 0)
        {
            for (int i = 0; i < wpts.Count; i++)
            {
                wpts[i].PreviousWaypoint = i > 0 ? wpts[i - 1] : null;
                wpts[i].NextWaypoint = i < wpts.Count - 1 ? wpts[i + 1] : null;
                if (i == 0 || wpts[i].Position == null || wpts[i - 1].Position == null) continue;
                if (wpts[i].MagVar == 0) wpts[i].MagVar = magVar;
                wpts[i].Track = wpts[i - 1].Position.BearingToMag(wpts[i].Position, wpts[i].MagVar);
                wpts[i].TrackDistance = wpts[i - 1].Position.DistanceTo(wpts[i].Position);
            }
        }

        /// <summary>Removes the matching waypoints and repairs the list; returns how many went.</summary>
        public static int RemoveAndRepairWpts(this List<Wpt> wpts, System.Func<Wpt, bool> match)
        {
            int n = wpts.RemoveAll(w => match(w));
            wpts.RepairWpts();
            return n;
        }

        /// <summary>Inserts the waypoint (unless one matching it is already there when skipDuplicate) and repairs the list; returns the new count.</summary>
        public static int InsertAndRepairWpts(this List<Wpt> wpts, int index, Wpt wpt, bool skipDuplicate = false)
        {
            if (wpt != null && !(skipDuplicate && wpts.Any(w => w.Matches(wpt))))
                wpts.Insert(System.Math.Min(System.Math.Max(0, index), wpts.Count), wpt);
            wpts.RepairWpts(wpt?.MagVar ?? 0);
            return wpts.Count;
        }

        public static int InsertAndRepairWpts(this List<Wpt> wpts, int index, List<Wpt> newWpts, float magVar = 0, bool skipDuplicates = false)
        {
            var add = (newWpts ?? new List<Wpt>()).Where(n => !(skipDuplicates && wpts.Any(w => w.Matches(n)))).ToList();
            wpts.InsertRange(System.Math.Min(System.Math.Max(0, index), wpts.Count), add);
            wpts.RepairWpts(magVar);
            return wpts.Count;
        }

        /// <summary>Inserts the waypoint before the first one matching the condition; returns 1, or 0 when none matches.</summary>
        public static int InsertAndRepairWpts(this List<Wpt> wpts, Wpt wpt, System.Func<Wpt, bool> before)
        {
            int i = wpts.FindIndex(w => before(w));
            if (i < 0 || wpt == null) return 0;
            wpts.Insert(i, wpt);
            wpts.RepairWpts(wpt.MagVar);
            return 1;
        }

        /// <summary>Inserts the waypoint at the index; returns 1, or 0 when the index is outside the list.</summary>
        public static int InsertAndRepairWpts(this List<Wpt> wpts, Wpt wpt, int index)
        {
            if (wpt == null || index < 0 || index > wpts.Count) return 0;
            wpts.Insert(index, wpt);
            wpts.RepairWpts(wpt.MagVar);
            return 1;
        }

        /// <summary>Removes the waypoints owned by any of the given owner types.</summary>
        public static int RemoveAll(this List<Wpt> wpts, WptOwnerType[] ownerTypes) => wpts.RemoveAll(w => ownerTypes.Contains(w.OwnerType));
    }
}

namespace P2ADataLinq.Data.FltPlan
{
    /// <summary>Message lookup of the route checks: no translations ship, so a key reads as itself.</summary>
    internal static class L
    {
        public static string _(string key) => key;
    }
}
