using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using AtcPhraseology;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// The phrases the controllers build with but the other SpeechGenerator parts declare nowhere:
    /// the number tables those parts index, and the spoken and displayed forms of altitudes,
    /// headings, times, speeds, call-sign letters and controller types. Number words come from the
    /// phraseology strings (PhraseologyResources).
    /// </summary>
    public partial class SpeechGenerator
    {
        private static readonly NLog.Logger classLogger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>A pause inside a sentence, and the end of one.</summary>
        public static string BreakString => ", ";
        public static string SentenceBreakString => ". ";

        #region Number tables of the other parts
        private static string[] Ones => new[] { PhraseologyResources.num0, PhraseologyResources.num1, PhraseologyResources.num2,
            PhraseologyResources.num3, PhraseologyResources.num4, PhraseologyResources.num5, PhraseologyResources.num6,
            PhraseologyResources.num7, PhraseologyResources.num8, PhraseologyResources.num9, PhraseologyResources.num10,
            PhraseologyResources.num11, PhraseologyResources.num12, PhraseologyResources.num13, PhraseologyResources.num14,
            PhraseologyResources.num15, PhraseologyResources.num16, PhraseologyResources.num17, PhraseologyResources.num18,
            PhraseologyResources.num19 };
        private static string[] Tens => new[] { "", PhraseologyResources.num10, PhraseologyResources.num20, PhraseologyResources.num30,
            PhraseologyResources.num40, PhraseologyResources.num50, PhraseologyResources.num60, PhraseologyResources.num70,
            PhraseologyResources.num80, PhraseologyResources.num90 };
        // Words 0-19 and the tens, indexed by value (ConvertTwoDigits, GenerateNumberPhonetic).
        private static string[] TwoDigitOnes => Ones;
        private static string[] TwoDigitTens => Tens;
        private static string[] PhoneticOnes => Ones;
        private static string[] PhoneticTens => Tens;

        // SpokenNumberToDecimal's word list and the digits each word gives: 0-21 single words,
        // 22-31 tens, 32-39 scale words (the first character is appended and the exponent grows),
        // 40 "hundred", 41 "thousand", from 42 the decimal point words.
        private static readonly List<string> SpokenNumberWords = new List<string>
        {
            "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "niner", "ten",
            "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen", "oh",
            "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety", "fourty", "",
            "", "", "", "", "", "", "", "",
            "hundred", "thousand",
            "decimal", "point", "dot",
        };
        private static readonly List<string> SpokenNumberDigits = new List<string>
        {
            "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "9", "10",
            "11", "12", "13", "14", "15", "16", "17", "18", "19", "0",
            "2", "3", "4", "5", "6", "7", "8", "9", "4", "3",
            "0", "0", "0", "0", "0", "0", "0", "0",
            "", "",
            ".", ".", ".",
        };

        /// <summary>The last choice between the two taxi-route wordings (0 or 1).</summary>
        private static int taxiRouteWording;

        /// <summary>Words read as numbers when gate and taxi names are spoken.</summary>
        private static readonly List<string> Skips = new List<string> { "zero", "one", "two", "three", "four", "five", "six", "seven",
            "eight", "nine", "niner", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen",
            "nineteen", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety", "hundred", "thousand" };
        #endregion

        private static readonly string[] nato = { "alpha", "bravo", "charlie", "delta", "echo", "foxtrot", "golf", "hotel", "india",
            "juliet", "kilo", "lima", "mike", "november", "oscar", "papa", "quebec", "romeo", "sierra", "tango", "uniform", "victor",
            "whiskey", "x-ray", "yankee", "zulu" };

        private static string DigitWord(char d) => d == '9' ? PhraseologyResources.numNiner : Ones[d - '0'];

        /// <summary>Letters and digits one by one in the phonetic alphabet ("N12" gives "november one two").</summary>
        public static string AlphaNumToPhonetic(string input)
        {
            var words = new List<string>();
            foreach (char c in (input ?? "").ToUpperInvariant())
            {
                if (char.IsDigit(c))
                    words.Add(DigitWord(c));
                else if (c >= 'A' && c <= 'Z')
                    words.Add(nato[c - 'A']);
            }
            return string.Join(" ", words);
        }

        public static string GeneratePhonetic(string input) => AlphaNumToPhonetic(input);

        /// <summary>A number given as text, in words; text that is no number is spelled.</summary>
        public static string GenerateNumberPhonetic(string number) =>
            int.TryParse(number, out int n) ? GenerateNumberPhonetic(n) : AlphaNumToPhonetic(number);

        public static string SpokenICAOToLetters(string input) => AlphaNumToPhonetic(input);

        /// <summary>Phonetic words back to their letters and digits ("kilo lima x-ray" gives "KLX").</summary>
        public static string SpokenPhoneticAlphaToLetterString(string input)
        {
            var sb = new StringBuilder();
            foreach (string w in (input ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string word = w.Replace("-", "");
                string letter = PhoneticToAlpha(word);
                if (letter != word || word.Length == 1)
                    sb.Append(letter);
                else
                {
                    int i = SpokenNumberWords.IndexOf(word.ToLower());
                    sb.Append(i >= 0 && i < 22 ? SpokenNumberDigits[i] : word);
                }
            }
            return sb.ToString().ToUpperInvariant();
        }

        /// <summary>A number read digit by digit with an optional decimal point ("one two one decimal five" gives 121.5).</summary>
        public static decimal SpokenSmallNumberToDecimal(string input)
        {
            var sb = new StringBuilder();
            foreach (string w in (input ?? "").ToLower().Split(new[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (w.All(char.IsDigit) || w == ".")
                    sb.Append(w);
                else
                {
                    int i = SpokenNumberWords.IndexOf(w);
                    if (i >= 0 && (i < 22 || i >= 42))
                        sb.Append(SpokenNumberDigits[i]);
                }
            }
            return decimal.TryParse(sb.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out decimal d) ? d : 0;
        }

        public static int SpokenHeadingToInteger(string input) => (int)SpokenSmallNumberToDecimal(input);

        #region Altitudes
        /// <summary>
        /// An altitude as spoken: "flight level three five zero" at or above the transition
        /// altitude, otherwise thousands and hundreds ("four thousand five hundred"), followed by
        /// the suffix given. limitRA changes nothing here.
        /// </summary>
        public static string GenerateAltitudePhonetic(int altitude, int transitionAltitude, string suffix = null, bool limitRA = false)
        {
            string s;
            if (transitionAltitude > 0 && altitude >= transitionAltitude)
                s = PhraseologyResources.altFltLevel + " " + string.Join(" ", (altitude / 100).ToString("000").Select(DigitWord));
            else
            {
                int thousands = altitude / 1000, hundreds = altitude % 1000 / 100;
                var words = new List<string>();
                if (thousands > 0)
                    words.Add(string.Join(" ", thousands.ToString().Select(DigitWord)) + " thousand");
                if (hundreds > 0 || thousands == 0)
                    words.Add(DigitWord((char)('0' + hundreds)) + " hundred");
                s = string.Join(" ", words);
            }
            return string.IsNullOrEmpty(suffix) ? s : s + " " + suffix;
        }

        private static string AltitudeChange(int current, int target, int tolerance, string alt)
        {
            // The maintain and climb phrases carry their altitude word ("Alt", "Climb"), as the clearance replaces it.
            if (Math.Abs(target - current) <= tolerance)
                return PhraseologyResources.altMaintainAltitude.Replace("Alt", alt, StringComparison.OrdinalIgnoreCase);
            if (target > current)
                return "climb and " + PhraseologyResources.altClimbAndMaintain.Replace("Climb", alt, StringComparison.OrdinalIgnoreCase);
            return PhraseologyResources.altDescendAndMaintain + " " + alt;
        }

        /// <summary>"climb and maintain", "descend and maintain" or "maintain" the target altitude, as spoken.</summary>
        public static string SpokenAltitudeChange(int current, int target, int tolerance, int transitionAltitude, bool appendFeet)
            => AltitudeChange(current, target, tolerance, GenerateAltitudePhonetic(target, transitionAltitude));

        public static string DisplayAltitudeChange(int current, int target, int tolerance, int transitionAltitude, bool appendFeet)
            => AltitudeChange(current, target, tolerance, AltitudeDisplay(target, transitionAltitude, appendFeet));

        /// <summary>An altimeter setting as shown: inches with two decimals, hectopascals whole.</summary>
        public static string ConvertToFlightLevelStr(float altimeter) =>
            altimeter < 100 ? altimeter.ToString("0.00", CultureInfo.InvariantCulture) : altimeter.ToString("0000", CultureInfo.InvariantCulture);

        public static string DisplayAltimeter(float altimeter) => ConvertToFlightLevelStr(altimeter);

        internal static string DisplayPressure(float altimeter) => ConvertToFlightLevelStr(altimeter);

        public static string SpokenAltimeterToLetters(float altimeter) => GenerateAltimeterPhonetic(altimeter);
        #endregion

        #region Headings
        private static int Heading(double heading)
        {
            int h = (int)Math.Round(heading) % 360;
            if (h < 0)
                h += 360;
            return h == 0 ? 360 : h;
        }

        /// <summary>A heading digit by digit ("three six zero").</summary>
        public static string GenerateHeadingPhonetic(int heading) => string.Join(" ", Heading(heading).ToString("000").Select(DigitWord));

        public static string Heading3Dig(int heading) => Heading(heading).ToString("000");
        public static string DisplayHeading(int heading) => Heading3Dig(heading);
        public static string HeadingDisplay(int heading) => Heading3Dig(heading);
        public static string StandardDisplayHeading(int heading) => Heading3Dig(heading);
        public static string DisplayHeadingConversion(int heading) => Heading3Dig(heading);
        public static string ConvertHeading2String(int heading) => Heading3Dig(heading);
        public static string GenerateHeadingDisplay(int heading) => Heading3Dig(heading);

        private static bool TurnsLeft(double current, double target, TurnDirection direction)
        {
            if (direction == TurnDirection.Left)
                return true;
            if (direction == TurnDirection.Right)
                return false;
            return ((target - current) % 360 + 360) % 360 > 180;
        }

        /// <summary>"turn left heading two seven zero" (or right, whichever the direction or the shorter turn is).</summary>
        public static string SpokenTurnToFix(double currentHeading, double newHeading, TurnDirection direction = TurnDirection.Shortest) =>
            (TurnsLeft(currentHeading, newHeading, direction) ? PhraseologyResources.hdgTurnLeft : PhraseologyResources.hdgTurnRight)
            + " " + PhraseologyResources.hdgHeading + " " + GenerateHeadingPhonetic((int)Math.Round(newHeading));

        public static string DisplayTurnToFix(double currentHeading, double newHeading, TurnDirection direction = TurnDirection.Shortest) =>
            (TurnsLeft(currentHeading, newHeading, direction) ? PhraseologyResources.hdgTurnLeft : PhraseologyResources.hdgTurnRight)
            + " " + PhraseologyResources.hdgHeading + " " + Heading3Dig((int)Math.Round(newHeading));
        #endregion

        #region Speeds, times, names
        public static string SpeakASSpeed(int knots) => GenerateNumberPhonetic(knots).Trim() + " knots";

        public static string DisplayASSpeed(int knots) => knots + " knots";

        /// <summary>A time ("14:35:00", a time of day or a date and time) as its four digits, with "zulu" for UTC.</summary>
        public static string GenerateTimePhonetic(string time, bool zulu)
        {
            string digits = new string((DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime t)
                ? t.ToString("HHmm") : new string((time ?? "").Where(char.IsDigit).Take(4).ToArray())).ToArray());
            return string.Join(" ", digits.Select(DigitWord)) + (zulu ? " zulu" : "");
        }

        public static string DisplayTime(TimeSpan time, bool zulu) => time.ToString("hhmm") + (zulu ? "Z" : "");

        public static string DisplayTime(DateTime time, bool zulu) => time.ToString("HHmm") + (zulu ? "Z" : "");

        /// <summary>A flight number as airlines say it: up to two digits whole, longer ones in pairs ("1234" gives "twelve thirty four").</summary>
        public static string GenerateAirlineFltNumberPhonetic(string number, bool forceUSCallSign)
        {
            string digits = new string((number ?? "").Where(char.IsDigit).ToArray());
            if (digits.Length == 0)
                return AlphaNumToPhonetic(number);
            var groups = new List<string>();
            int start = digits.Length % 2;
            if (start == 1)
                groups.Add(DigitWord(digits[0]));
            for (int i = start; i < digits.Length; i += 2)
            {
                int n = int.Parse(digits.Substring(i, 2));
                groups.Add(digits[i] == '0' ? DigitWord('0') + " " + DigitWord(digits[i + 1])
                    : n < 20 ? Ones[n] : Tens[n / 10] + (n % 10 > 0 ? " " + Ones[n % 10] : ""));
            }
            return string.Join(" ", groups);
        }

        public static string FrequencyToDisplayString(double frequency) => frequency.ToString("0.000", CultureInfo.InvariantCulture);

        /// <summary>A greeting to end a call with (the recorded salutations are for the pilot's side).</summary>
        public static string SpokenRandomSalutation() => SpokenRandomGreeting();

        /// <summary>A random short greeting to end a call with.</summary>
        public static string SpokenRandomGreeting()
        {
            string[] greetings = { "good day.", "have a good one.", "so long." };
            return greetings[new Random().Next(greetings.Length)];
        }

        /// <summary>How a controller type is named on the radio ("ground", "tower", "approach"...).</summary>
        public static string SpokenATCControllerType(ATCCtlrType type)
        {
            string t = type.ToString();
            if (t.Contains("Twr")) return "tower";
            if (t.Contains("Gnd")) return "ground";
            if (t.StartsWith("Clr")) return "clearance delivery";
            switch (type)
            {
                case ATCCtlrType.ClearanceDelivery: return "clearance delivery";
                case ATCCtlrType.Ground: return "ground";
                case ATCCtlrType.Tower: return "tower";
                case ATCCtlrType.Departure: return "departure";
                case ATCCtlrType.Approach: return "approach";
                case ATCCtlrType.Center: return "center";
                case ATCCtlrType.ATIS: return "information";
                default: return t.ToLower().Replace("_", " ");
            }
        }
        #endregion
    }
}
