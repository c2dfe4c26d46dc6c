/*
 * Builds ATC clearance wording from phraseology resource templates. Heading clearances are
 * appended to a SpeechExchange in both a phonetic response and a display response, while altitude
 * and controller-assignment clearances are returned as strings. Each method picks a template by
 * comparing the target with the current value, then replaces tokens read from StringTable with
 * generated text.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;
using System;
using ClearancePhraseText = AtcPhraseology.PhraseologyResources;

namespace P2ADataLinq.User
{
    internal class ClearancePhrases
    {
        private static string callSign;

        public static string CallSign
        {
            get { return callSign; }
            set { callSign = value; }
        }

        /// <summary>
        /// A currentHeading of 0 yields no template unless heading is also 0, so in that case only
        /// the 5270 entry is appended.
        /// </summary>
        public static void AddHeadingClearance(ref SpeechExchange exchange, int heading, int currentHeading = 0, TurnDirection turnDirection = TurnDirection.Shortest)
        {
            string phrase = "";
            if (heading != currentHeading && currentHeading != 0)
            {
                if (turnDirection == TurnDirection.Shortest)
                {
                    // A normalized difference of 5 degrees or less gets maintain wording rather
                    // than a turn.
                    if (P2ADataLinq.Data.NavMath.NormalizeDeg(currentHeading - heading) > 5.0)
                        phrase += ClearancePhraseText.hdgTurnTo;
                    else
                        phrase += ClearancePhraseText.hdgMaintainHeading;
                }
                else if (turnDirection == TurnDirection.Left)
                    phrase += ClearancePhraseText.hdgTurnLeft;
                else
                    phrase += ClearancePhraseText.hdgTurnRight;
            }
            else if (currentHeading == heading)
                phrase += ClearancePhraseText.hdgMaintainHeading;
            phrase = StringTable.Get(5270) + phrase;
            // Only an empty or whitespace response is seeded with the 9743 entry; otherwise the
            // clearance extends the existing text.
            if (string.IsNullOrWhiteSpace(exchange.ResponsePhrase))
                exchange.ResponsePhrase = StringTable.Get(9743);
            // Token 52138 is replaced case-insensitively by the phonetic heading, padded with the
            // 5270 entry on each side; the next line does the same with the display form.
            exchange.ResponsePhrase += StringTools.Replace(phrase, StringTable.Get(52138), StringTable.Get(5270) + SpeechGenerator.GenerateHeadingPhonetic(heading) + StringTable.Get(5270), StringComparison.OrdinalIgnoreCase);
            exchange.DisplayResponsePhrase += StringTools.Replace(phrase, StringTable.Get(52138), StringTable.Get(5270) + SpeechGenerator.GenerateHeadingDisplay(heading) + StringTable.Get(5270), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the 9743 entry plus a climb or descent template, prefixed by the 5270 entry;
        /// equal altitudes, or a current altitude of 0 without expedite, add no template. Example:
        /// 10000 from 5000 with andMaintain gives the climb-and-maintain template.
        /// </summary>
        public static string GenerateAltitudeClearance(int altitude, int currentAltitude = 0, int transitionAltitude = 18000, bool andMaintain = true, bool expedite = false)
        {
            string phrase = StringTable.Get(9743);
            if (altitude > currentAltitude)
            {
                if (expedite)
                    phrase += ClearancePhraseText.altExpediteClimbTo;
                else if (currentAltitude != 0)
                {
                    if (andMaintain)
                        phrase += ClearancePhraseText.altClimbAndMaintain;
                    else
                        phrase += ClearancePhraseText.altClimbTo;
                }
            }
            else if (currentAltitude > altitude)
            {
                if (expedite)
                    phrase += ClearancePhraseText.altExpediteDescentTo;
                else if (currentAltitude != 0)
                {
                    if (andMaintain)
                        phrase += ClearancePhraseText.altDescendAndMaintain;
                    else
                        phrase += ClearancePhraseText.altDescendTo;
                }
            }
            // Token 42727 becomes the phonetic altitude, generated with transitionAltitude as
            // well.
            phrase = StringTools.Replace(phrase, StringTable.Get(42727), SpeechGenerator.GenerateAltitudePhonetic(altitude, transitionAltitude), StringComparison.OrdinalIgnoreCase);
            return StringTable.Get(5270) + phrase;
        }

        /// <summary>
        /// A null controller yields an empty string; otherwise tokens 79694 and 42767 in the assign
        /// template become the trimmed spoken type name and the spoken frequency.
        /// </summary>
        public static string GenerateAssignController(ATCController controller)
        {
            if (controller == null)
                return "";
            string phrase = ClearancePhraseText.atcAssignATC;
            phrase = StringTools.Replace(StringTools.Replace(phrase, StringTable.Get(79694), controller.SpokenTypeName.Trim(), StringComparison.OrdinalIgnoreCase), StringTable.Get(42767), controller.SpokenFreq, StringComparison.OrdinalIgnoreCase);
            return StringTable.Get(5270) + phrase;
        }
    }
}
