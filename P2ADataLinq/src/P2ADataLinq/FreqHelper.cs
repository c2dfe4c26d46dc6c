/*
 * Converts radio frequencies between a packed 16-bit value, text and numbers, and snaps them to 25
 * kHz or 8.33 kHz channel spacing. The packed value holds the four digits after the leading 1, one
 * per hex nibble, so 118.70 is stored as 0x1870. The constructors build that value. ToString
 * unpacks it to "1XX.XX" and, depending on the current aircraft profile, may pass it through
 * FullGA25kHzFreq or FullGA833kHzFreq. ToDecimal parses that text back, and the static helpers
 * rewrite the second and third decimal digits of three-decimal text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq
{
    using System.ComponentModel;
    /// <summary>
    /// ExpandableObjectConverter lets property grids show the struct as an expandable node.
    /// </summary>
    [TypeConverterAttribute(typeof(ExpandableObjectConverter))]
    public struct FreqHelper
    {
        /// <summary>
        /// Four decimal digits, one per nibble. The string constructor stores zero when parsing
        /// fails, and zero unpacks to 100.00.
        /// </summary>
        ushort _freqBCD;
        public FreqHelper(ushort freqBCD)
        {
            _freqBCD = freqBCD;
        }
        /// <summary>
        /// decimal.TryParse here uses the current culture, so the decimal separator must match it.
        /// </summary>
        public FreqHelper(string freqString)
        {
            if (decimal.TryParse(freqString, out var freq100))
            {
                // Packed the same way as the decimal constructor: "123.45" gives 0x2345.
                this = new FreqHelper(freq100);
            }
            else
            {
                _freqBCD = 0000;
            }
        }
        public FreqHelper(decimal freqDecimal)
        {
            // Scales the value to four digits with the leading 1 dropped, so 118.7 becomes 1870,
            // packed as 0x1870: the decimal digits are formatted as text and read back as hex.
            // Input below 100 makes the parse throw; decimals past the second are dropped.
            freqDecimal = (freqDecimal - 100) * 100;
            // Casting to int truncates, so 118.705 becomes 1870 and the third decimal is lost.
            _freqBCD = ushort.Parse(((int)freqDecimal).ToString("D4"), System.Globalization.NumberStyles.AllowHexSpecifier);
        }
        public ushort ToBCD()
        {
            return _freqBCD;
        }
        public decimal ToDecimal()
        {
            // Goes through ToString, so the result carries the profile's snapping. For example,
            // 0x1872 gives 118.725 under 25 kHz spacing.
            var f = ToString();
            // Parsed with the current culture, matching the culture ToString formats with.
            return decimal.Parse(f, System.Globalization.CultureInfo.CurrentCulture);
        }
        public override string ToString()
        {
            // Hex-formatting the nibbles gives the digits back, so 0x1872 becomes "1872" and then
            // "118.72". A nibble above 9 makes the parse fail, and the raw text is returned
            // instead.
            var     freq    = _freqBCD.ToString("X4");
            var     freqStr = "1" + freq.Substring(0,2) + "." + freq.Substring(2,2);

            if (double.TryParse(freqStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var freq1)) {
                // A missing profile counts as 25 kHz spacing. The double's own ToString output
                // uses the current culture.
                if (AircraftProfileMgr.CurrentAcftProfile == null || AircraftProfileMgr.CurrentAcftProfile.GA25kHzComs) {
                    // 25 Khz
                    return FullGA25kHzFreq(freq1).ToString();
                }
                else if (   AircraftProfileMgr.CurrentAcftProfile != null && 
                            AircraftProfileMgr.CurrentAcftProfile.GAComs) {
                    // "XXX.XXX"
                    return FullGA833kHzFreq(freq1).ToString();
                }
                else {
                    // "XXX.XX"
                    return freq1.ToString();
                }
            }
            return freqStr;
        }

        /// <summary>
        /// Returns the fractional digits as an integer, padded with zeros to accuracy digits. With
        /// accuracy 3, 0.72 gives "720" and so 720. Text that does not parse gives 0.
        /// </summary>
        public static int GetDecimalPart(float number, int accuracy)
        {
            decimal _num = Convert.ToDecimal(number);
            double _counter = Math.Pow(10, accuracy);
            // Both separators are removed so the digits come out under cultures that use a dot or
            // a comma.
            var s = (_num % 1).ToString().Replace("0.", "").Replace("0,", "").PadRight(accuracy, '0');
            // A three-digit result ending in 2 or 7 gets its last digit set to 5, so 0.727 gives
            // 725.
            if (s.Length == 3)
            {
                if(s.EndsWith("7") || s.EndsWith("2"))
                {
                    s = s.Remove(s.Length - 1);
                    s += '5';
                }
            }
            if (int.TryParse(s, out var result))
            {
                return result;
            }
            return 0;
        }
        /// <summary>
        /// Rounds to three decimals and keeps at most seven characters, enough for "118.725". Whole
        /// parts with more digits lose decimals. Format and parse both use the current culture, and
        /// 0 is returned if parsing fails.
        /// </summary>
        public static double FullGA833kHzFreq(double freq)
        {
            //### x.xxx
            var freq1  = Math.Round(freq, 3);
            var freq1s = freq1.ToString("F3");
            if(freq1s.Length > 7) {
                freq1s = freq1s.Substring(0,7);
            }
            if(double.TryParse(freq1s, out freq1)) {
                return Math.Round(freq1, 3);
            }
            return 0;
        }

        /// <summary>
        /// Character 5 is the second decimal when the whole part has three digits. A 2 or 7 there
        /// gets a third decimal of 5, so 118.72 becomes 118.725. A 0 or 5 gets a third decimal of
        /// 0.
        /// </summary>
        public static double FullGA25kHzFreq(double freq)
        {
            //### x.xxx
            var freq1   =           Math.Round(freq, 3);
            var freq1s  =           freq1.ToString("F3");
            //# 25kHz VHF assumed
            if(freq1s.Length > 7) {
                freq1s = freq1s.Substring(0,7);
            }
            if(freq1s.Length >= 6) {
                if("27".Contains(freq1s[5])) {
                    freq1s =            freq1s.Substring(0,6) + "5";
                    return              Convert.ToDouble(freq1s);
                } 
                else if("05".Contains(freq1s[5])) {
                    freq1s =            freq1s.Substring(0,6) + "0";
                    return              Convert.ToDouble(freq1s);
                }
                else {
                    // Other digits first move to a neighbour: 1→0, 3→2, 4→5, 6→5, 8→7, 9→0. The
                    // 25/00 rule then applies, so 118.73 becomes 118.725 and 118.79 becomes
                    // 118.70.
                    switch (freq1s[5]) {
                        case '1':
                            // Inserting at index 5 and cutting to six characters replaces the
                            // second decimal and drops the third.
                            freq1s =    freq1s.Insert(5,"0").Substring(0,6);
                            break;
                        case '3':
                            freq1s =    freq1s.Insert(5,"2").Substring(0,6);
                            break;
                        case '4':
                            freq1s =    freq1s.Insert(5,"5").Substring(0,6);
                            break;
                        case '6':
                            freq1s =    freq1s.Insert(5,"5").Substring(0,6);
                            break;
                        case '8':
                            freq1s =    freq1s.Insert(5,"7").Substring(0,6);
                            break;
                        case '9':
                            freq1s =    freq1s.Insert(5,"0").Substring(0,6);
                            break;
                    }
                    if("27".Contains(freq1s[5])) {
                        freq1s =            freq1s.Substring(0,6) + "5";
                        return              Convert.ToDouble(freq1s);
                    } 
                    else if("05".Contains(freq1s[5])) {
                        freq1s =            freq1s.Substring(0,6) + "0";
                    }
                    return              Convert.ToDouble(freq1s);                        
                }
            }

            // Text shorter than six characters, such as "5.000" for a one-digit whole part, is
            // parsed unchanged.
            return              Convert.ToDouble(freq1s);
        }
        /// <summary>
        /// Snaps with FullGA25kHzFreq, then cuts to two decimals. So 118.725 gives 118.72 and
        /// 118.75 stays 118.75.
        /// </summary>
        public static double ValidGA25kHzFreq(double freq) {
            //### x.xxx
            var freq3   =           FullGA25kHzFreq(freq);
            var freq4   =           freq3.ToString("F3");            
            //# 25kHz VHF assumed
            if(freq4.Length > 7) {
                freq4 = freq4.Substring(0,7);
            }
            if(freq4.Length == 7) {
                freq4 = freq4.Substring(0,6) + "5";
            }
            if(freq4.Length >= 6) {
                freq4 = freq4.Substring(0,6);
                // Second decimals of 0, 2, 5 or 7 are already on the grid, so the two-decimal text
                // is parsed with the current culture.
                if("0257".Contains(freq4.Last())) {
                    return double.Parse(freq4);
                } else {
                    // Uses the same neighbour mapping as FullGA25kHzFreq. A result of 2 or 7 gets
                    // a 5 appended, giving three decimals.
                    switch (freq4.Last()) {
                        case '1':
                            freq4 = freq4.Insert(5,"0").Substring(0,6);
                            break;
                        case '3':
                            freq4 = freq4.Insert(5,"2").Substring(0,6);
                            break;
                        case '4':
                            freq4 = freq4.Insert(5,"5").Substring(0,6);
                            break;
                        case '6':
                            freq4 = freq4.Insert(5,"5").Substring(0,6);
                            break;
                        case '8':
                            freq4 = freq4.Insert(5,"7").Substring(0,6);
                            break;
                        case '9':
                            freq4 = freq4.Insert(5,"0").Substring(0,6);
                            break;
                    }
                    if("27".Contains(freq4.Last())) {
                        freq4 = freq4 + "5";
                    }
                    return double.Parse(freq4);                        
                }
            }

            return double.Parse(freq4);
        }
    }
}
