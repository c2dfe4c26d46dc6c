/*
 * Turns wind, weather and frequency values into two forms of text: phonetic phrases for speech and
 * plain digit strings for display. Each spoken method has a display twin with the same branch
 * order, so a change to one usually needs the same change in the other. The two weather builders
 * fetch a METAR through DataMgr.WxMgr and then append sky, visibility, wind, cloud decks,
 * altimeter and temperature in that fixed order. They call the wind builders without a gust value.
 * SpokenFreqToDecimal goes the other way, turning a spoken frequency back into a number.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    public partial class SpeechGenerator
    {
        /// <summary>
        /// Spells each digit of a heading and left-pads with spoken zeros to three digits, so 90
        /// gives "zee ro niner zee ro" and 5 gives "zee ro zee ro fife". Zero returns its own fixed
        /// phrase instead of padded zeros, and values of four or more digits get no padding.
        /// </summary>
        public static string GenerateWindDirectionPhonetic(int input)
        {
            StringBuilder sbPhoneSOund = new StringBuilder();
            if (input == 0)
            {
                return "niner zero zero";
            }
            // A minus sign matches no case but still gets a trailing space, which the final Trim
            // only removes at the ends.
            foreach (char chr in input.ToString().ToCharArray())
            {
                switch (chr)
                {
                    case '1':
                        sbPhoneSOund.Append("wun");

                        break;
                    case '2':
                        sbPhoneSOund.Append("too");
                        break;
                    case '3':
                        sbPhoneSOund.Append("tree");
                        break;
                    case '4':
                        sbPhoneSOund.Append("fow er");
                        break;
                    case '5':
                        sbPhoneSOund.Append("fife");
                        break;
                    case '6':
                        sbPhoneSOund.Append("siks");
                        break;
                    case '7':
                        sbPhoneSOund.Append("sev en");
                        break;
                    case '8':
                        sbPhoneSOund.Append("ate");
                        break;
                    case '9':
                        sbPhoneSOund.Append("niner");
                        break;
                    case '0':
                        sbPhoneSOund.Append("zee ro");
                        break;
                }
                sbPhoneSOund.Append(" ");
            }
            string inputDigits = input.ToString();
            // Padding is inserted after the digit loop because the number of missing leading zeros
            // is known only from the digit count.
            if (inputDigits.Length == 2)
            {
                sbPhoneSOund.Insert(0, "zee ro ");
            }
            if (inputDigits.Length == 1)
            {
                sbPhoneSOund.Insert(0, "zee ro zee ro ");
            }
            return sbPhoneSOund.ToString().Trim();
        }

        /// <summary>
        /// Branch order decides the wording. Speed under 2 is calm before the direction is looked
        /// at, so even a VAR direction reads as calm. VAR under 5 knots is light, and VAR from 5
        /// knots up is variable with a speed. A numeric direction gives a heading, and any other
        /// text falls back to light.
        /// </summary>
        public static string SpokenWinds(string WindDirStr, int WindSpeedKts, int WindGustKts = 0)
        {
            StringBuilder sbPhoneSOund = new StringBuilder();
            string strDirection = "Winds ";
            if ((WindSpeedKts < 2))
            {
                sbPhoneSOund.Append(strDirection + " Calm");
            }
            else if (((WindSpeedKts < 5) && (WindDirStr == "VAR")))
            {
                sbPhoneSOund.Append(strDirection + " light");
            }
            else if (((WindSpeedKts >= 5) && (WindDirStr == "VAR")))
            {
                sbPhoneSOund.Append((strDirection + " variable at ")
                            + (GenerateSmallNumberPhonetic(WindSpeedKts) + " knots."));
            }
            else if (int.TryParse(WindDirStr, out int Result))
            {
                // The parsed direction goes through GenerateWindDirectionPhonetic, so 270 at 12
                // knots reads as "too sev en zee ro" followed by the spoken speed.
                sbPhoneSOund.Append((strDirection + " heading of ")
                            + (GenerateWindDirectionPhonetic(Result) + (" at " + (GenerateSmallNumberPhonetic(WindSpeedKts) + " knots."))));
            }
            else
            {
                sbPhoneSOund.Append((strDirection + " light"));
            }
            // Without a gust the phrase is closed with a period, so callers that pass no gust
            // always get a terminated sentence.
            if ((WindGustKts > 0))
            {
                sbPhoneSOund.Append((" gusts to " + (GenerateNumberPhonetic(WindGustKts) + " kts.")));
            }
            else
            {
                sbPhoneSOund.Append(".");
            }
            return sbPhoneSOund.ToString();
        }

        /// <summary>
        /// A missing airport or missing current weather yields an empty string rather than an
        /// exception, so callers can append the result unconditionally.
        /// </summary>
        public static string SpokenWinds(Airport apt)
        {
            if (apt == null || apt.CurrentWeather == null)
            {
                return "";
            }
            return SpokenWinds(apt.CurrentWeather.WindDirectionStr, apt.CurrentWeather.WindSpeedKts, apt.CurrentWeather.WindGustKts);
        }


        /// <summary>
        /// Mirrors SpokenWinds branch for branch but writes speeds and gusts as plain integers.
        /// </summary>
        public static string DisplayWinds(string WindDirStr, int WindSpeedKts, int WindGustKts = 0)
        {
            StringBuilder sbPhoneSOund = new StringBuilder();
            string strDirection = "Winds ";
            if ((WindSpeedKts < 2))
            {
                sbPhoneSOund.Append(strDirection + " Calm");
            }
            else if (((WindSpeedKts < 5) && (WindDirStr == "VAR")))
            {
                sbPhoneSOund.Append(strDirection + " light");
            }
            else if (((WindSpeedKts >= 5) && (WindDirStr == "VAR")))
            {
                sbPhoneSOund.Append((strDirection + " variable at ")
                            + (WindSpeedKts.ToString() + " knots."));
            }
            else if (int.TryParse(WindDirStr, out int Result))
            {
                sbPhoneSOund.Append((strDirection + " heading of ")
                            + (string.Format("Ń0#T#{0:000}°", Result) + (" at " + (WindSpeedKts.ToString() + " knots."))));
            }
            else
            {
                sbPhoneSOund.Append((strDirection + " light"));
            }
            if ((WindGustKts > 0))
            {
                sbPhoneSOund.Append((" gusts to " + (WindGustKts.ToString() + " kts.")));
            }
            else
            {
                sbPhoneSOund.Append(".");
            }
            return sbPhoneSOund.ToString();
        }

        /// <summary>
        /// Same null guard as the spoken overload, returning an empty string when there is no
        /// airport or weather.
        /// </summary>
        public static string DisplayWinds(Airport apt)
        {
            if (apt == null || apt.CurrentWeather == null)
            {
                return "";
            }
            return DisplayWinds(apt.CurrentWeather.WindDirectionStr, apt.CurrentWeather.WindSpeedKts, apt.CurrentWeather.WindGustKts);
        }

        /// <summary>
        /// Matches on the enum's name text, so any coverage value not listed falls to the clear-sky
        /// wording.
        /// </summary>
        private static string Sky_Cond(SkyCondition sk)
        {
            switch (sk.ToString())
            {
                case "CLR":
                    return "skies are clear";
                case "SKC":
                    return "skys are clear (mot a cloud in sight)";
                case "FEW":
                    return "reports few clouds";
                case "SCT":
                    return "scattered cloud cover";
                case "BKN":
                    return "broken cloud cover";
                case "OVC":
                    return "overcast";
                default:
                    return "skies are clear";
            }
        }

        public static string SpokenWeatherReadback(Airport Apt)
        {
            // Waits synchronously on the async weather lookup, so the calling thread is held until
            // the fetch completes.
            METAR Wx = DataMgr.WxMgr.GetWeatherAsync(Apt.IcaoCode).GetAwaiter().GetResult();
            if (Wx == null || Wx.FullString == "UNKNOWN")
                return "Weather not available, use caution " + Apt.SpokenName;
            StringBuilder sb = new StringBuilder();
            // The airport is named only when it differs from the active channel controller's
            // airport, or when that controller has no airport; otherwise the report starts with
            // just "Currently".
            if (ComChannelMgr.ActiveChannel.controller.Airport == null || Apt.IcaoCode != ComChannelMgr.ActiveChannel.controller.Airport.IcaoCode)
            {
                sb.Append("Currently at ");
                sb.Append(Apt.SpokenName);
            }
            else
                sb.Append("Currently ");

            sb.Append(", Sky conditions ");
            sb.Append(SpokenSkyCondition(Wx.SkyCondition));
            // Numeric visibility above 10 miles is spoken as unlimited, and other numeric values
            // are spoken as a number. Non-numeric text is read out verbatim, and an empty value
            // gives the not-reported wording.
            if (Information.IsNumeric(Wx.VisibilitySM))
                if (double.Parse(Wx.VisibilitySM) > 10)
                {
                    sb.Append(" and visibility unlimited");
                }
                else
                {
                    sb.Append(" and visibility " + GenerateSmallNumberPhonetic(double.Parse(Wx.VisibilitySM)) + " miles");
                }
            else if (!string.IsNullOrEmpty(Wx.VisibilitySM))
            {
                sb.Append(" and visibility " + Wx.VisibilitySM);
            }
            else
            {
                sb.Append(" with no visibility reported");
            }

            // No gust is passed, so the default of zero makes the wind phrase end with a period.
            sb.Append(" " + SpokenWinds(Wx.WindDirStr, Wx.WindSpeedKts));


            if (Wx.CloudDecks.Count > 0)
            {
                sb.Append(" Cloud Base: ");
                // Each deck adds its base in feet and its coverage wording, in the list's order.
                foreach (CloudDeck deck in Wx.CloudDecks)
                    sb.Append(" " + GenerateNumberPhonetic(deck.BaseInFeet) + " " + Sky_Cond(deck.CloudCoverage));

            }

            // A zero altimeter is replaced with standard pressure, 29.92 and 1013, written into
            // the fetched METAR object itself. After this the else branch below is reached only
            // for a negative altimeter.
            if (Wx.Altimeter == 0)
            {
                Wx.Altimeter = 29.92f;
                Wx.QNH = 1013;
            }

            

            if (Wx.Altimeter > 0)
            {
                // The unit setting picks which pressure value is read out. The emph tags wrap only
                // the number.
                if (AppSettings.UnitsOfMeasure == AppEnums.Units.Imperial)
                {
                    sb.Append(" altimeter is <emph>" + GenerateAltimeterPhonetic(Wx.Altimeter) + "</emph> inches of mercury.");
                }
                else
                {
                    sb.Append(" QNH is <emph>" + GenerateAltimeterPhonetic(Wx.QNH) + "</emph> inches of mercury.");
                }
            }
            else
            {
                sb.Append(" NO ALTIMETER!!");
            }

            // A report with neither temperature nor dew point holds both at zero, so only a zero
            // pair falls to "not reported"; the dew point is read only alongside the temperature.
            if (Wx.Temperature != 0 || Wx.DewPoint != 0)
            {
                sb.Append(" Temperature " + GenerateSmallNumberPhonetic(Wx.Temperature) + " degrees centigrade, dew point " + GenerateSmallNumberPhonetic(Wx.DewPoint) + ".");
            }
            else
            {

                sb.Append(" Temperature not reported.");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the same sentence as SpokenWeatherReadback in the same order, but with raw values
        /// and enum names instead of phonetic words.
        /// </summary>
        public static string DisplayWeather(Airport Apt)
        {

            if (Apt == null)
                return "shits null";
            METAR Wx = DataMgr.WxMgr.GetWeatherAsync(Apt.IcaoCode).GetAwaiter().GetResult();

            if (Wx == null || Wx.FullString == "UNKNOWN")
                return "Weather not available, use caution " + Apt.SpokenName;
            StringBuilder sb = new StringBuilder();
            if (ComChannelMgr.ActiveChannel.controller.Airport == null || Apt.IcaoCode != ComChannelMgr.ActiveChannel.controller.Airport.IcaoCode)
            {
                sb.Append("Currently at ");
                sb.Append(Apt.SpokenName);
            }
            else
                sb.Append("Currently ");

            sb.Append(", Sky conditions ");
            // Appends the sky condition through its ToString, so the enum name appears as is.
            sb.Append(Wx.SkyCondition);
            if (Information.IsNumeric(Wx.VisibilitySM))
                if (double.Parse(Wx.VisibilitySM) > 10)
                {
                    sb.Append(" and visibility unlimited");
                }
                else
                {
                    sb.Append(" and visibility " + Wx.VisibilitySM + " miles");
                }
            else if (!string.IsNullOrEmpty(Wx.VisibilitySM))
            {
                sb.Append(" and visibility " + Wx.VisibilitySM);
            }
            else
            {
                sb.Append(" with no visibility reported");
            }

            sb.Append(" " + DisplayWinds(Wx.WindDirStr, Wx.WindSpeedKts));


            if (Wx.CloudDecks.Count > 0)
            {
                sb.Append(" Cloud Base: ");
                foreach (CloudDeck deck in Wx.CloudDecks)
                    sb.Append(" " + deck.BaseInFeet.ToString() + " " + deck.CloudCoverage.ToString());

            }

            // Same standard-pressure substitution as the spoken readback, also written into the
            // fetched METAR.
            if (Wx.Altimeter == 0)
            {
                Wx.Altimeter = 29.92f;
                Wx.QNH = 1013;
            }

            if (Wx.Altimeter > 0)
            {
                if (AppSettings.UnitsOfMeasure == AppEnums.Units.Imperial)
                {
                    sb.Append(" altimeter is <emph>" + DisplayPressure(Wx.Altimeter) + "</emph> inches of mercury.");
                }
                else
                {
                    sb.Append(" QNH is <emph>" + DisplayPressure(Wx.QNH) + "</emph> inches of mercury.");
                }
            }
            else
            {
                sb.Append(" NO ALTIMETER!!");
            }

            if (Wx.Temperature != 0 || Wx.DewPoint != 0)
            {
                sb.Append(" Temperature " + Wx.Temperature.ToString() + " degrees centigrade, dew point " + Wx.DewPoint.ToString() + ".");
            }
            else
            {
                sb.Append(" Temperature not reported.");
            }
            return sb.ToString();
        }

        /// <summary>
        ///  converts a frequency to its spoken phonetic words
        /// </summary>
        /// <param name="input">the frequency</param>
        /// <returns>the phonetic words</returns>
        public static string GenerateFrequecyPhonetic(double input)
        {
            // The word list is split from this first result, so the three-word test and the
            // six-word cut both look at the text before any suffix is added.
            string output = GenerateSmallNumberPhonetic(input);

            //if this comes out as three words we need to handle the .00 that should read out as decimal
            List<string> words = output.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // Only three-word output gets the suffix. Because the word count is fixed at that
            // point, the six-word cut below never applies to it.
            if (words.Count == 3)
            {
                if (AppSettings.UseDecimalInsteadOfPoint)
                {
                    output += " decimal zero zero zero";
                }
                else
                {
                    output += " point zero zero zero";
                }
            }

            //if the output is longer than 6 words we need to remove the words after the 6th word 
            if (words.Count > 6)
            {
                // Keeps only the first six words, so a seven-word phrase loses its last word.
                words = words.Take(6).ToList();
                output = string.Join(" ", words);
            }
            return output;
        }

        internal static string DisplayFreq(double frequency)
        {
            // Uses default double formatting, so trailing zeros vanish: 118.0 shows as "118" and
            // 121.50 as "121.5".
            return string.Format("{0}", frequency);
        }

        /// <summary>
        /// Empty or null input returns 0. Otherwise the spoken number is converted first, then
        /// optionally extended to three decimals, and finally lifted into the airband if the
        /// leading hundred was left out.
        /// </summary>
        public static decimal SpokenFreqToDecimal(string input, bool ThreeDecimalPlaces)
        {
            if (string.IsNullOrEmpty(input))
                return 0;
            decimal Result = SpokenSmallNumberToDecimal(input);
            // A six-character value ending in 2 or 7 gets a 5 appended when three decimals are
            // requested. For example, 118.02 becomes 118.025 and 121.07 becomes 121.075.
            if (Result.ToString().Length == 6 & ThreeDecimalPlaces)
            {
                if (Result.ToString().Last() == '2' | Result.ToString().Last() == '7') // we have to check for the 2.5 and 7.5 frquecies
                    Result = (decimal)Conversion.Val(Result.ToString() + "5");
            }
            // A positive value under 100 has 100 added, so a spoken 18.5 becomes 118.5. Zero and
            // negative results pass through unchanged.
            if (Result > 0)
            {
                if (Result < 100)
                {
                    Result = Result + 100;
                }
            }
            return Result;
        }
    }
}
