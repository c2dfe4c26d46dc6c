using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq
{
    /// <summary>Small helpers the ATC code calls on strings, lists and values.</summary>
    public static class ATCExtensions
    {
        /// <summary>The items in order, keeping the first of those equal in all the keys given.</summary>
        public static IEnumerable<T> DistinctBy<T>(this IEnumerable<T> items, params Func<T, object>[] keys)
        {
            var seen = new HashSet<string>();
            foreach (var item in items)
            {
                if (seen.Add(string.Join("\u0001", keys.Select(k => k(item)?.ToString() ?? "\u0000"))))
                    yield return item;
            }
        }

        /// <summary>Whether the text holds one of the phrases; ignoreCase compares without regard to case.</summary>
        public static bool ContainsAny(this string s, IEnumerable<string> phrases, bool ignoreCase = true)
        {
            if (string.IsNullOrEmpty(s))
                return false;
            var cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return phrases.Any(p => !string.IsNullOrEmpty(p) && s.IndexOf(p, cmp) >= 0);
        }

        /// <summary>Whether the text holds one of the phrases (as ContainsAny).</summary>
        public static bool Contains(this string s, IEnumerable<string> phrases, bool ignoreCase) => s.ContainsAny(phrases, ignoreCase);

        public static bool ContainsText(this string s, string phrase, StringComparison comparison) =>
            s != null && phrase != null && s.IndexOf(phrase, comparison) >= 0;

        public static string ReplaceText(this string s, string oldValue, string newValue, StringComparison comparison) =>
            s == null || string.IsNullOrEmpty(oldValue) ? s : s.Replace(oldValue, newValue, comparison);

        /// <summary>Whether the string equals one of the list; ignoreCase compares without regard to case.</summary>
        public static bool InList(this string s, IEnumerable<string> list, bool ignoreCase = false) =>
            list.Any(x => string.Equals(s, x, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));

        public static bool InList<T>(this T value, IEnumerable<T> list) => list.Contains(value);

        public static bool In<T>(this T value, params T[] list) => list.Contains(value);

        /// <summary>The text between the first start marker and the end marker after it (the end of the text when end is empty); "" when start is not found.</summary>
        public static string SubstringBetween(this string s, string start, string end, StringComparison comparison)
        {
            int a = s?.IndexOf(start, comparison) ?? -1;
            if (a < 0)
                return "";
            a += start.Length;
            int b = string.IsNullOrEmpty(end) ? -1 : s.IndexOf(end, a, comparison);
            return b < 0 ? s.Substring(a) : s.Substring(a, b - a);
        }

        /// <summary>The text with trailing spaces and punctuation removed; keepPeriod keeps a final period.</summary>
        public static string TrimEnd(this string s, bool keepPeriod) =>
            s == null ? "" : s.TrimEnd(keepPeriod ? new[] { ' ', ',', ';' } : new[] { ' ', ',', ';', '.' });

        /// <summary>The first of the call signs the text holds (longest first), or "".</summary>
        public static string ExtractCallSign(this string s, IEnumerable<string> callSigns) =>
            callSigns.Where(c => !string.IsNullOrEmpty(c) && s.IndexOf(c, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderByDescending(c => c.Length).FirstOrDefault() ?? "";

        /// <summary>The call sign found among the other words of a recognized phrase; the spoken call sign when none is.</summary>
        public static string DetectCallSignFromOtherWords(this string s, IEnumerable<string> callSigns)
        {
            string cs = s.ExtractCallSign(callSigns);
            return string.IsNullOrEmpty(cs) ? CallSignMgr.SpokenCallSignFromPhrase(s ?? "") : cs;
        }

        /// <summary>An assigned altitude as spoken (flight level at or above the transition altitude).</summary>
        public static string toAltitudePhrase(this int altitude, int currentAltitude, int transitionAltitude, object maintain, bool appendFeet) =>
            Data.SpeechGenerator.GenerateAltitudePhonetic(altitude, transitionAltitude, null, appendFeet);

        /// <summary>Whole-word match of two names (runway names in the taxi checks).</summary>
        public static bool Matches(this string a, string b) => a != null && b != null && a.Matches(b, 100);

        /// <summary>Same runway by name.</summary>
        public static bool Matches(this DataModel.Runway a, DataModel.Runway b) => a != null && b != null && a.Name == b.Name;

        /// <summary>The value as an item of the ATC information panel.</summary>
        public static ATCInfo ToATCInfo(this object value) => new ATCInfo(value?.ToString() ?? "");
    }
}
