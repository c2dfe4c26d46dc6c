using System;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>The program's own strings looked up by number: like the other hidden-string lookups it holds no data.</summary>
    public static class StringTable
    {
        public static string Get(int id) => A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(id);
    }

    public static class StringTools
    {
        /// <summary>Replace with the comparison given; an empty oldValue leaves the text as it is.</summary>
        public static string Replace(string s, string oldValue, string newValue, StringComparison comparison) =>
            string.IsNullOrEmpty(s) || string.IsNullOrEmpty(oldValue) ? s : s.Replace(oldValue, newValue, comparison);

        public static bool Contains(string s, string value, StringComparison comparison) =>
            s != null && !string.IsNullOrEmpty(value) && s.IndexOf(value, comparison) >= 0;
    }

    public static class TurnPhrases
    {
        /// <summary>
        /// The turn instruction to a heading, with "{heading}" where the heading goes: "turn left
        /// heading {heading}" (the shorter turn unless a direction is given), or only "heading
        /// {heading}" when the aircraft is already within a few degrees of it or prependOnly is set.
        /// </summary>
        public static string TurnToHeading(int heading, int currentHeading, bool prependOnly, TurnDirection direction)
        {
            double turn = ((heading - currentHeading) % 360 + 540) % 360 - 180;
            if (prependOnly || (Math.Abs(turn) < 5 && direction == TurnDirection.Shortest))
                return "heading {heading}";
            bool left = direction == TurnDirection.Left || (direction == TurnDirection.Shortest && turn < 0);
            return (left ? "turn left" : "turn right") + " heading {heading}";
        }
    }

    public static class ATCManager
    {
        /// <summary>Shows the heading just assigned in the ATC information of the exchange.</summary>
        public static void AddCurrentInstruction(ref SpeechExchange exch, int heading, int currentHeading, TurnDirection direction) =>
            exch.ATCInfos.Add(new ATCInfo(heading));
    }
}
