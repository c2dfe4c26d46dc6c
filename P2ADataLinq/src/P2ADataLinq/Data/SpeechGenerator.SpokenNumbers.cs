/*
 * Converts integers into spoken word phrases and parses spoken words back into numbers.
 * GenerateMediumNumberPhonetic handles values below 100 with PhraseologyResources words,
 * GenerateNumberPhonetic recurses through million, thousand and hundred groups, and
 * ConvertFiveDigits reads a number in two-digit pairs through ConvertTwoDigits.
 * SpokenNumberToDecimal runs the other way, matching each word against the SpokenNumberWords table
 * and building a digit string plus a power-of-ten exponent, and SpokenNumberToInteger narrows its
 * result. All methods are static, read lookup tables indexed by digit or word position, and keep
 * no state between calls.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using AtcPhraseology;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace P2ADataLinq.Data {

   public partial class SpeechGenerator {

        /// <summary>
        /// Builds the phrase from at most two words, a tens or teens word and then a units word,
        /// each followed by a space. For example, -47 yields numMinus, num40 and num7, in that
        /// order.
        /// </summary>
        public static string GenerateMediumNumberPhonetic(int input)
        {
            StringBuilder b = new StringBuilder();

            // The sign word is emitted first and the value is made positive, so the digit logic
            // below only sees non-negative input.
            if (input < 0)
            {
                b.Append(PhraseologyResources.numMinus + Strings.Chr(32));
                input *= -1;
            }

            // Chooses by the tens digit. Values of 100 or more match no case here, so only the
            // units step below can add a word for them.
            switch (System.Math.Truncate(input / (double)10))
            {
                // Only values 0 to 9 reach this branch. Zero is spoken here, and the later units
                // step never speaks a zero.
                case 0.0:
                    switch (input)
                    {
                        case 1:
                            b.Append(PhraseologyResources.num1 + Strings.Chr(32));
                            break;
                        case 2:
                            b.Append(PhraseologyResources.num2 + Strings.Chr(32));
                            break;
                        case 3:
                            b.Append(PhraseologyResources.num3 + Strings.Chr(32));
                            break;
                        case 4:
                            b.Append(PhraseologyResources.num4 + Strings.Chr(32));
                            break;
                        case 5:
                            b.Append(PhraseologyResources.num5 + Strings.Chr(32));
                            break;
                        case 6:
                            b.Append(PhraseologyResources.num6 + Strings.Chr(32));
                            break;
                        case 7:
                            b.Append(PhraseologyResources.num7 + Strings.Chr(32));
                            break;
                        case 8:
                            b.Append(PhraseologyResources.num8 + Strings.Chr(32));
                            break;
                        case 9:
                            b.Append(PhraseologyResources.num9 + Strings.Chr(32));
                            break;
                        case 0:
                            b.Append(PhraseologyResources.num0 + Strings.Chr(32));
                            break;
                    }

                    break;
                case 1.0:
                    // The teens each have their own word, so for 10 to 19 this branch gives the
                    // whole phrase and the units step below is skipped.
                    switch (RoundToNearest(input, 1))
                    {
                        case 10:
                            b.Append(PhraseologyResources.num10 + Strings.Chr(32));
                            break;
                        case 11:
                            b.Append(PhraseologyResources.num11 + Strings.Chr(32));
                            break;
                        case 12:
                            b.Append(PhraseologyResources.num12 + Strings.Chr(32));
                            break;
                        case 13:
                            b.Append(PhraseologyResources.num13 + Strings.Chr(32));
                            break;
                        case 14:
                            b.Append(PhraseologyResources.num14 + Strings.Chr(32));
                            break;
                        case 15:
                            b.Append(PhraseologyResources.num15 + Strings.Chr(32));
                            break;
                        case 16:
                            b.Append(PhraseologyResources.num16 + Strings.Chr(32));
                            break;
                        case 17:
                            b.Append(PhraseologyResources.num17 + Strings.Chr(32));
                            break;
                        case 18:
                            b.Append(PhraseologyResources.num18 + Strings.Chr(32));
                            break;
                        case 19:
                            b.Append(PhraseologyResources.num19 + Strings.Chr(32));
                            break;
                    }

                    break;
                // For 20 to 99 only the tens word is added here, and the units word follows in the
                // next step.
                case 2.0:
                    b.Append(PhraseologyResources.num20 + Strings.Chr(32));
                    break;
                case 3.0:
                    b.Append(PhraseologyResources.num30 + Strings.Chr(32));
                    break;
                case 4.0:
                    b.Append(PhraseologyResources.num40 + Strings.Chr(32));
                    break;
                case 5.0:
                    b.Append(PhraseologyResources.num50 + Strings.Chr(32));
                    break;
                case 6.0:
                    b.Append(PhraseologyResources.num60 + Strings.Chr(32));
                    break;
                case 7.0:
                    b.Append(PhraseologyResources.num70 + Strings.Chr(32));
                    break;
                case 8.0:
                    b.Append(PhraseologyResources.num80 + Strings.Chr(32));
                    break;
                case 9.0:
                    b.Append(PhraseologyResources.num90 + Strings.Chr(32));
                    break;
            }

            // Adds the units digit for values above 20, read from the last character of the
            // decimal text. A units digit of 0 matches no case, so 30 stays a single word while 37
            // adds num7.
            if (input > 20)
            {
                switch (Conversions.ToInteger(Conversion.Val(input.ToString().Last())))
                {
                    case 1:
                        b.Append(PhraseologyResources.num1 + Strings.Chr(32));
                        break;
                    case 2:
                        b.Append(PhraseologyResources.num2 + Strings.Chr(32));
                        break;
                    case 3:
                        b.Append(PhraseologyResources.num3 + Strings.Chr(32));
                        break;
                    case 4:
                        b.Append(PhraseologyResources.num4 + Strings.Chr(32));
                        break;
                    case 5:
                        b.Append(PhraseologyResources.num5 + Strings.Chr(32));
                        break;
                    case 6:
                        b.Append(PhraseologyResources.num6 + Strings.Chr(32));
                        break;
                    case 7:
                        b.Append(PhraseologyResources.num7 + Strings.Chr(32));
                        break;
                    case 8:
                        b.Append(PhraseologyResources.num8 + Strings.Chr(32));
                        break;
                    case 9:
                        b.Append(PhraseologyResources.num9 + Strings.Chr(32));
                        break;
                }
            }

            // Every appended word carries a trailing space, so a non-empty result ends with a
            // space.
            return b.ToString();
        }
        /// <summary>
        /// Speaks a value from 0 to 99999 as two-digit groups, for example 1234 as the groups 12
        /// and 34.
        /// </summary>
        private static string ConvertFiveDigits(int number)
        {
            if (number < 0 || number > 99999)
            {
                throw new ArgumentOutOfRangeException("number", "The input must be between 0 and 99999 inclusive.");
            }

            string numString = number.ToString();

            // Make sure numString has an even length (multiple of 2)
            while (numString.Length % 2 != 0)
            {
                // Pads with zeros on the left to an even length so the pairs line up from the
                // right. For example, 12345 becomes "012345", which gives the pairs 01, 23 and 45.
                numString = "0" + numString;
            }

            // Process the numString in pairs of digits and build the phonetic result
            List<string> result = new List<string>();

            for (int i = 0; i < numString.Length; i += 2)
            {
                // Each pair is 0 to 99, which is the range ConvertTwoDigits indexes its tables
                // with.
                int twoDigits = int.Parse(numString.Substring(i, 2));
                result.Add(ConvertTwoDigits(twoDigits));
            }

            // Remove leading "zero" if the input number is less than five digits
            if (result[0] == "zero")
            {
                // Drops the first group only when its text is exactly "zero". This depends on the
                // string TwoDigitOnes holds for the pair's value.
                result.RemoveAt(0);
            }

            // Groups are joined with single spaces, so unlike the Generate methods there is no
            // trailing space.
            return string.Join(" ", result);
        }

        /// <summary>
        /// Expects 0 to 99. Values under 20 index TwoDigitOnes directly, and larger values are
        /// split into a tens word and a units word.
        /// </summary>
        private static string ConvertTwoDigits(int number)
        {
            if (number < 20)
            {
                return TwoDigitOnes[number];
            }
            else
            {
                // For example, 45 splits into tens 4 and ones 5, giving TwoDigitTens[4] + " " +
                // TwoDigitOnes[5]. A round value such as 40 returns TwoDigitTens[4] alone.
                int tensDigit = number / 10;
                int onesDigit = number % 10;

                if (onesDigit == 0)
                {
                    return TwoDigitTens[tensDigit];
                }
                else
                {
                    return TwoDigitTens[tensDigit] + " " + TwoDigitOnes[onesDigit];
                }
            }
        }

        /// <summary>
        /// Speaks any magnitude by peeling off millions, thousands and hundreds in that order. Each
        /// group count is spoken by a recursive call, which is never zero there, so the num0 early
        /// return only applies to a literal 0 input.
        /// </summary>
        public static string GenerateNumberPhonetic(int number) {
            if (number == 0)
                return PhraseologyResources.num0 + " ";

            if (number < 0) {
                // The sign word goes in front of the spoken absolute value.
                return PhraseologyResources.numNegative + " " + GenerateNumberPhonetic(Math.Abs(number));
            }

            string result = "";

            // The count of millions can be up to a few thousand for an int, so the recursive call
            // may itself produce a thousands group.
            if ((number / 1000000) > 0) {
                result += GenerateNumberPhonetic(number / 1000000) + " " + PhraseologyResources.numMillion + " ";
                number %= 1000000;
            }

            if ((number / 1000) > 0) {
                result += GenerateNumberPhonetic(number / 1000) + " " + PhraseologyResources.num1000 + " ";
                number %= 1000;
            }

            if ((number / 100) > 0) {
                result += GenerateNumberPhonetic(number / 100) + " " + PhraseologyResources.num100 + " ";
                number %= 100;
            }

            if (number > 0) {
                // numAnd only links a remainder below 100 to an earlier group, for example 234
                // gives two, num100, numAnd, thirty, four. Because the scale words already end in
                // a space, two spaces come before numAnd.
                if (result != "") {
                    result += " " + PhraseologyResources.numAnd + " ";
                }

                // Below 20, PhoneticOnes covers the whole value. Above it, PhoneticTens is indexed
                // by the tens digit (2 to 9), and a units word is added only when the units digit
                // is not zero.
                if (number < 20) {
                    result += PhoneticOnes[number];
                }
                else {
                    result += PhoneticTens[number / 10];
                    if ((number % 10) > 0)
                        result += " " + PhoneticOnes[number % 10];
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a spoken number, word by word, into a decimal value.
        /// </summary>
        public static decimal SpokenNumberToDecimal(string Input) {
            // A null or empty input returns 0 and does not throw.
            if (string.IsNullOrEmpty(Input))
                return 0;

            int Exp = 0;

            // The text is lowercased, trimmed and split on single spaces. Repeated spaces give
            // empty parts, which are skipped, and words missing from SpokenNumberWords are
            // ignored.
            var Left_Parts = Input.ToLower().Trim().Split(' ');
            StringBuilder result = new StringBuilder("");

            foreach (var Part in  Left_Parts) {
                if (string.IsNullOrEmpty(Part))
                    continue;
                // The word's position in SpokenNumberWords decides how it is handled. Positions 0
                // to 21 are single digits, 22 to 31 are tens, 32 to 39 are scale words, 40 and 41
                // add zeros without a digit, and anything above 41 adds its text directly.
                int Single_Location = SpokenNumberWords.IndexOf(Part.ToLower().Trim());

                if (Single_Location > -1){
                    switch (Single_Location) {
                        // A digit word after a scale word fills one of the pending zero places.
                        // Tens below take two places, and that can drive Exp to -1, which then
                        // means no scaling.
                        case int n when n < 22:
                            //'singles list
                            _ = result.Append(SpokenNumberDigits[Single_Location]);
                            if (Exp > 0)
                                Exp -= 1;
                            break;
                        case int n when n < 32:
                            //'tens list
                            _ = result.Append(SpokenNumberDigits[Single_Location]);
                            if (Exp > 0)
                                Exp -= 2;
                            break;
                        // A scale word adds one pending zero place and appends only the first
                        // character of its SpokenNumberDigits entry.
                        case int n when n < 40:
                            //these are the exponents
                            Exp += 1;
                            _ = result.Append(SpokenNumberDigits[Single_Location].First());
                            break;
                        // This word adds two zero places, but only while none are pending.
                        case 40:
                            //'alternates thousand, oh, hundred, hundred and
                            if (Exp == 0)
                                Exp += 2;
                            break;
                        // Adds three zero places each time it appears. For example, a single whose
                        // digit string is "5" followed by this word leaves "5" with Exp 3, giving
                        // 5000.
                        case 41:
                            //'alternates thousand, oh, hundred, hundred and
                            Exp += 3;
                            break;
                        case int n when n > 41:
                            //'this a alternate for point, hack
                            _ = result.Append(SpokenNumberDigits[Single_Location]);
                            break;
                    }
                }
            }

            // If the digits gathered do not form a number, for example when no words matched, the
            // result is 0.
            if (!Information.IsNumeric(result.ToString())) {
                return 0;
            }

            else {
                double  Calculation = Conversion.Val(result.ToString());

                // Only a positive Exp scales the value. Zero or a negative Exp leaves the parsed
                // digits as they are.
                if (Exp > 0){
                    Calculation *= System.Math.Pow(10, Exp);
                }
                return (decimal)Calculation;
            }
        }

        /// <summary>
        /// Converts a spoken number into an integer value.
        /// </summary>
        public static int SpokenNumberToInteger(string Input) {
            // The decimal-to-int cast drops any fractional part, so 12.7 becomes 12, and it throws
            // an OverflowException when the value falls outside the int range.
            return (int)SpokenNumberToDecimal(Input);
        }
    }
}
