using System;
using System.Linq;
using System.Text.RegularExpressions;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// The call-sign handling the ATC code calls but CallSignMgr declares nowhere: counting,
    /// replacing and trimming the user's call sign (in any of its spoken forms) in a phrase.
    /// </summary>
    public partial class CallSignMgr
    {
        private static string[] SpokenForms => new[] { SpokenFullCallSign, SpokenTailCallSign, USSpokenCallSign, USSpokenFullCallSign,
            USSpokenShortCallSign, SpokenShortCallSign, SpokenCallSign, SpokenAirlineCallSign, USSpokenAirlineCallSign, CallSign }
            .Where(f => !string.IsNullOrWhiteSpace(f)).Select(f => f.Trim()).Distinct().OrderByDescending(f => f.Length).ToArray();

        /// <summary>How many times the phrase names the user's call sign.</summary>
        public static int ContainsCallSign(string phrase)
        {
            if (string.IsNullOrEmpty(phrase))
                return 0;
            string rest = Xlate.CleanCallSign(phrase);
            int n = 0;
            foreach (string f in SpokenForms)
            {
                n += Regex.Matches(rest, Regex.Escape(Xlate.CleanCallSign(f)), RegexOptions.IgnoreCase).Count;
                rest = Regex.Replace(rest, Regex.Escape(Xlate.CleanCallSign(f)), " ", RegexOptions.IgnoreCase);
            }
            return n;
        }

        /// <summary>The phrase with every spoken form of the call sign replaced by newValue.</summary>
        public static string ReplaceCallSign(string phrase, string newValue) => Replace(phrase, newValue);

        /// <summary>The phrase without the call sign at its start or end, and without the separators left there.</summary>
        public static string TrimCallSign(string phrase, string newValue) =>
            ReplaceCallSign(phrase, newValue).Trim(' ', ',', '-', '.');

        /// <summary>The phrase with the call sign taken out (put as newValue).</summary>
        public static string ExtractCallSignFromPhrase(string phrase, string newValue) => ReplaceCallSign(phrase, newValue);

        /// <summary>The phrase with its call sign, whatever form it had, said the way ATC says it (or as given).</summary>
        public static string GenerateSpeechFriendlyCallSign(string phrase, string callSign) =>
            ContainsCallSign(phrase) == 0 ? phrase : ReplaceCallSign(phrase, string.IsNullOrEmpty(callSign) ? SpokenCallSign : callSign);

        /// <summary>Gives the exchange the user's call sign and puts it in its phrases where it belongs.</summary>
        public static void FindLastCallSign(ref SpeechExchange se)
        {
            if (string.IsNullOrEmpty(se.CallSign) && DataMgr.userAcft != null)
                se.CallSign = DataMgr.userAcft.CallSign;
            AddCallSignToPhrases(ref se);
        }
    }

    /// <summary>Text clean-up for comparing spoken phrases.</summary>
    public static class Xlate
    {
        public static string FirstUpper(string s) =>
            string.IsNullOrEmpty(s) ? "" : char.ToUpper(s[0]) + s.Substring(1);

        /// <summary>The phrase without punctuation (brackets kept) and with single spaces.</summary>
        public static string CleanPhrase(string s) =>
            Regex.Replace(Regex.Replace(s ?? "", @"[^\w\s\[\]']", " "), @"\s+", " ").Trim();

        /// <summary>The text with single spaces; punctuation is kept so a phrase stays readable.</summary>
        public static string CleanCallSign(string s) => Regex.Replace(s ?? "", @"\s+", " ");

        public static int Compare(string phrase, string callSign) =>
            string.Compare(CleanPhrase(phrase), CleanPhrase(callSign), StringComparison.OrdinalIgnoreCase);
    }

    public static class SpeechSystem
    {
        /// <summary>Marks the point in a reply where the copilot's part starts.</summary>
        public const string SpeechRecSeperatorToken = " - ";
    }
}
