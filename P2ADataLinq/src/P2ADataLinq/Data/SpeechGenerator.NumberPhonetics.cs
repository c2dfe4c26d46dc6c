/*
 * Converts between radio speech and written values: PhoneticToAlpha reads a spelling-alphabet word
 * back to its character, and the GenerateSmallNumberPhonetic overloads spell a number digit by
 * digit using words from PhraseologyResources. ConvertNumeralsToWords scans a sentence for
 * all-digit tokens and replaces each one through the double overload. The altitude, altimeter,
 * heading and number helpers hand off to GenerateAltitudePhonetic, GenerateAltimeterPhonetic,
 * GenerateHeadingPhonetic and GenerateNumberPhonetic. Output depends on shared state read at call
 * time: AppSettings for units and the decimal word, and the user aircraft's transition altitude in
 * DataMgr.
 */
using System;
using Phonetic = AtcPhraseology.PhraseologyResources;
using System.Linq;
using System.Text;
using System.Windows.Controls;

namespace P2ADataLinq.Data {
    public partial class SpeechGenerator {
        // Returns the letter or digit for a phonetic word.
        // Returns the original input if it cannot find a match.
        public static string PhoneticToAlpha(string input) {
            // Matching ignores case because the input is upper-cased first, so "alpha" and "Alpha"
            // both give "A". Input must not be null, since ToUpper is called on it directly.
            switch (input.ToUpper()) {
                case "ALPHA": return "A";
                case "BRAVO": return "B";
                case "CHARLIE": return "C";
                case "DELTA": return "D";
                case "ECHO": return "E";
                case "FOXTROT": return "F";
                case "GOLF": return "G";
                case "HOTEL": return "H";
                case "INDIA": return "I";
                case "JULIET": return "J";
                case "KILO": return "K";
                case "LIMA": return "L";
                case "MIKE": return "M";
                case "NOVEMBER": return "N";
                case "OSCAR": return "O";
                case "PAPA": return "P";
                case "QUEBEC": return "Q";
                case "ROMEO": return "R";
                case "SIERRA": return "S";
                case "TANGO": return "T";
                case "UNIFORM": return "U";
                case "VICTOR": return "V";
                case "WHISKEY": return "W";
                case "XRAY": return "X";
                case "YANKEE": return "Y";
                case "ZULU": return "Z";
                // NINER and FIVE are the only number words recognised here; a word such as "ONE"
                // falls through to the default and comes back unchanged.
                case "NINER": return "9";
                case "FIVE": return "5";

                case "0": return "0";
                case "1": return "1";
                case "2": return "2";
                case "3": return "3";
                case "4": return "4";
                case "5": return "5";
                case "6": return "6";
                case "7": return "7";
                case "8": return "8";
                case "9": return "9";

                // The default returns the input in its original casing, not the upper-cased copy.
                // For example, "x-ray" comes back as "x-ray" because only the unhyphenated XRAY is
                // matched.
                default:
                    return input;
            }

        }


        // Returns a spoken string version of a given altitude.
        public static string AltitudeSpoken(int Alt, int transAlt = 0) {
            // A transAlt of 0 means none was given, so the current transition altitude of
            // DataMgr.userAcft is used instead.
            if (transAlt == 0) { transAlt = DataMgr.userAcft.CurrentTransitionAltitude; }
            return GenerateAltitudePhonetic(Alt, transAlt, null, false);
        }


        public static string AltitudeDisplay(int Alt, int transAlt = 0, bool appendFeet = true) {
            // transAlt is passed on as given, so a 0 reaches CreateAltitudeString without the
            // aircraft lookup that AltitudeSpoken does.
            return Helper.CreateAltitudeString(Alt, transAlt, true);
        }


        #region Speech Helpers
        internal static string generate_number_phonetic(int number) {
            return GenerateNumberPhonetic(number);
        }

        /// <summary>
        /// Returns plain digits with no spoken words; for example, 250 gives "250".
        /// </summary>
        internal static string generate_number_phoneticOLD(int number) {
            return number.ToString();
        }

        internal static string generate_altimeter_phonetic(float value) {
            return GenerateAltimeterPhonetic(value);
        }

        internal static string generate_inhg_to_period_format(float value) {
            string speech = "";
            // Standard English units, or any value below 100, are formatted with two decimals; for
            // example, 29.9 gives "29.90".
            if (AppSettings.UnitsOfMeasure == Unit.StandardEnglish || value < 100) {
                speech = value.ToString("0.00");
            }
            else {
                // Values of 100 or more in other units are padded to four characters with leading
                // zeros; for example, 998 gives "0998" and 1013 stays "1013".
                speech = value.ToString().PadLeft(4, '0');
            }

            return speech;
        }

        internal static string generate_heading_phonetic(int heading) {
            string result = "";
            result = GenerateHeadingPhonetic(heading);
            return result;
        }
        internal static string generate_heading_phoneticOLD(int heading) {
            string result = "";
            // A heading of 0 is read as 360.
            if (heading == 0) {
                heading = 360;
            }
            result = String.Format("heading {0} . Are you wanting to climb or descend ", heading);
            return result;
        }
        #endregion

        #region OLD

        public static int RoundToNearest(int Num, int Nearest) {
            // Dividing as decimal keeps the fraction that integer division would drop. Math.Round
            // on a decimal rounds halves to even, so RoundToNearest(1250, 100) goes 12.5 to 12 to
            // 1200, while 1350 goes 13.5 to 14 to 1400. A Nearest of 0 throws
            // DivideByZeroException.
            return (int)(Math.Round((decimal)Num / Nearest, 0) * Nearest);

        }
        #endregion
        #region New

        public static string ConvertNumeralsToWords(string input) {
            // Null or empty input gives an empty string. Input with no digit tokens is returned as
            // is at the end.
            if (string.IsNullOrEmpty(input)) { return ""; }
            var words = input.Split(' ').ToList();
            // Tokens come from splitting on single spaces, so a number joined to punctuation, such
            // as "250,", is not all digits and stays as written. Empty tokens from doubled spaces
            // are skipped by the length check.
            var indx = words.FindIndex(s => s.Length > 0 && s.All(char.IsDigit));

            if (indx > -1) {
                while (indx > -1) {
                    // int.Parse would lose a leading zero ("007" becomes 7), so such tokens are
                    // spoken one digit at a time to keep every zero.
                    if (words[indx].StartsWith("0")) {
                        var numberPhonedics = new System.Text.StringBuilder();
                        for (int i = 0; i < words[indx].Length; i++) {
                            var single = words[indx][i].ToString();
                            // int.Parse returns an int, which binds to the double overload, so
                            // each digit's words arrive with a leading and trailing space.
                            numberPhonedics.Append(GenerateSmallNumberPhonetic(int.Parse(single)));
                        }
                        words[indx] = numberPhonedics.ToString();

                    }
                    else {
                        // Other tokens are parsed whole and then spelled digit by digit. A token
                        // beyond int range, such as "9999999999", makes int.Parse throw
                        // OverflowException.
                        words[indx] = GenerateSmallNumberPhonetic(int.Parse(words[indx]));
                    }
                    // The scan restarts from the first token each time. It still ends, because
                    // every replacement starts with a space and so can never again be all digits.
                    indx = words.FindIndex(s => s.Length > 0 && s.All(char.IsDigit));
                }
                // Replaced tokens keep their own padding spaces, so the joined text can hold runs
                // of spaces around spoken numbers.
                return string.Join(" ", words);
            }


            return input;
        }

        public static string GenerateSmallNumberPhonetic(string input) {
            // Input that Helper.IsNumeric rejects yields an empty string rather than partial
            // speech.
            if (!Helper.IsNumeric(input)) { return ""; }
            System.Text.StringBuilder result = new System.Text.StringBuilder(" ");
            foreach (char c in input.ToString().ToCharArray()) {
                switch (c) {
                    case '1':
                        result.Append(Phonetic.num1);
                        break;
                    case '2':
                        result.Append(Phonetic.num2);
                        break;
                    case '3':
                        result.Append(Phonetic.num3);
                        break;
                    case '4':
                        result.Append(Phonetic.num4);
                        break;
                    case '5':
                        result.Append(Phonetic.num5);
                        break;
                    case '6':
                        result.Append(Phonetic.num6);
                        break;
                    case '7':
                        result.Append(Phonetic.num7);
                        break;
                    case '8':
                        result.Append(Phonetic.num8);
                        break;
                    case '9':
                        result.Append(Phonetic.numNiner);
                        break;
                    case '0':
                        result.Append(Phonetic.num0);
                        break;
                    // The point is spoken as numDecimal or numPoint depending on
                    // AppSettings.UseDecimalInsteadOfPoint. For example, "1.5" gives the words for
                    // one, the separator and five.
                    case '.':
                        if (AppSettings.UseDecimalInsteadOfPoint) {
                            result.Append(Phonetic.numDecimal);
                        }
                        else {
                            result.Append(Phonetic.numPoint);
                        }
                        break;
                }
                // A space follows every character, including any that match no case, such as '-'
                // or ','; these add only an extra gap.
                result.Append(" ");
            }
            // Trim drops the leading and trailing spaces, but inner double spaces left by
            // unmatched characters remain.
            return result.ToString().Trim();
        }
        public static string GenerateSmallNumberPhonetic(double input) {
            System.Text.StringBuilder result = new System.Text.StringBuilder(" ");
            // A negative value gets numMinus first and is then spelled as its absolute value, so
            // -3.5 reads as minus, three, the point word, five.
            if (input < 0) {
                result.Append(Phonetic.numMinus + " ");
                input = input * -1;
            }
            // The digits come from the double's default ToString, so 250.0 is spelled as "250"
            // with no decimal part.
            foreach (char c in input.ToString().ToCharArray()) {
                switch (c) {
                    case '1':
                        result.Append(Phonetic.num1);
                        break;
                    case '2':
                        result.Append(Phonetic.num2);
                        break;
                    case '3':
                        result.Append(Phonetic.num3);
                        break;
                    case '4':
                        result.Append(Phonetic.num4);
                        break;
                    case '5':
                        result.Append(Phonetic.num5);
                        break;
                    case '6':
                        result.Append(Phonetic.num6);
                        break;
                    case '7':
                        result.Append(Phonetic.num7);
                        break;
                    case '8':
                        result.Append(Phonetic.num8);
                        break;
                    case '9':
                        result.Append(Phonetic.numNiner);
                        break;
                    case '0':
                        result.Append(Phonetic.num0);
                        break;
                    case '.':
                        if (AppSettings.UseDecimalInsteadOfPoint) {
                            result.Append(Phonetic.numDecimal);
                        }
                        else {
                            result.Append(Phonetic.numPoint);
                        }
                        break;
                }
                result.Append(" ");
            }
            // Unlike the string overload, this result is not trimmed and keeps its leading and
            // trailing spaces. The leading space is what stops ConvertNumeralsToWords from
            // matching a replaced token again.
            return result.ToString();
        }

        #endregion
    }
}
