/*
 * Converts airport, runway, taxi-route, sky-condition and temperature data into text to be spoken
 * or shown, mostly by pulling spoken names off Airport and Runway objects and returning "Unknown"
 * when one is missing. The two taxi-route builders follow the same steps: collapse the path list,
 * phrase each path, add a request prefix, then append hold-short runways resolved from each hold
 * point. Both builders write the resolved runway back onto each hold point, so later calls on the
 * same route skip the lookup. They also share the static taxiRouteWording:
 * GenerateTaxiRoutePhonetic picks it at random and TaxiRouteDisplay only reads it, so calling the
 * spoken builder first keeps the two prefixes alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FuzzySharp;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using Microsoft.VisualBasic;

namespace P2ADataLinq.Data
{
    public partial class SpeechGenerator
    {
        /// <summary>
        /// Turns spoken runway words into a runway designator, for example "two seven left" into
        /// "27L", or "RW27L" when AddRW is true; null or empty input returns null.
        /// </summary>
        public static string SpokenRunwayToRunwayName(string Input, bool AddRW)
        {
            if (string.IsNullOrEmpty(Input)) { return null; }

            // Splitting on single spaces means repeated spaces produce empty words, which fall to
            // the default case and are dropped along with any unrecognised word.
            var words = Input.Trim().Split(' ');
            var spoken = new StringBuilder();

            foreach (string word in words)
            {
                switch (word.ToUpper() ?? "")
                {
                    case "ONE":
                        {
                            spoken.Append("1");
                            break;
                        }

                    case "TWO":
                    // TWENTY and THIRTY yield only their tens digit, so "twenty seven" builds "2"
                    // then "7", giving "27", while "thirty" alone gives "3", which is padded to
                    // "03" below.
                    case "TWENTY":
                        {
                            spoken.Append("2");
                            break;
                        }

                    case "THREE":
                    case "TREE":
                    case "THIRTY":
                        {
                            spoken.Append("3");
                            break;
                        }

                    case "FOUR":
                    case "FOR":
                        {
                            spoken.Append("4");
                            break;
                        }

                    case "FIVE":
                        {
                            spoken.Append("5");
                            break;
                        }

                    case "SIX":
                        {
                            spoken.Append("6");
                            break;
                        }

                    case "SEVEN":
                        {
                            spoken.Append("7");
                            break;
                        }

                    case "EIGHT":
                        {
                            spoken.Append("8");
                            break;
                        }

                    case "NINE":
                    case "NINER":
                        {
                            spoken.Append("9");
                            break;
                        }

                    case "ZERO":
                        {
                            spoken.Append("0");
                            break;
                        }

                    case "LEFT":
                        {
                            spoken.Append("L");
                            break;
                        }

                    case "RIGHT":
                        {
                            spoken.Append("R");
                            break;
                        }

                    case "CENTER":
                        {
                            spoken.Append("C");
                            break;
                        }

                    default:
                        {
                            break;
                        }
                }
            }

            // Pads to two digits. A lone digit is padded ("9" becomes "09") unless it is "0". A
            // non-numeric result of length two, such as "4L", becomes "04L". "27" and "27L" stay
            // as they are. If no word matched, the text is empty and the method returns "" or just
            // "RW".
            if (Information.IsNumeric(spoken.ToString()))
            {
                if (spoken.ToString().Length == 1)
                {
                    if (spoken.ToString() != "0")
                    {
                        spoken.Insert(0, "0");
                    }
                }
            }
            else if (spoken.ToString().Length == 2)
            {
                spoken.Insert(0, "0");
            }

            if (AddRW)
            {
                return ("RW" + spoken.ToString()).Trim();
            }
            else
            {
                return spoken.ToString();
            }

        }


        /// <summary>
        /// Null-safe lookup returning the airport's stored spoken name, or "Unknown" when there is
        /// no airport.
        /// </summary>
        public static string SpokenAirportName(Airport Apt)
        {
            if ((Apt != null))
            {
                return Apt.SpokenName;
            }
            else
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Same pattern as SpokenAirportName, but returns the spoken ICAO code.
        /// </summary>
        public static string SpokenAirportICAO(Airport Apt)
        {
            if ((Apt != null))
            {
                return Apt.SpokenIcaoCode;

            }
            else
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Picks the IFR or VFR departure runway; Apt must not be null because it is dereferenced
        /// before any check, and only a missing runway falls back to "Unknown".
        /// </summary>
        public static string SpokenDepartureRunway(Airport Apt, bool isIFR = true)
        {
            Runway rw;

            if (isIFR)
            {
                rw = Apt.IFRDepartureRunway;
            }
            else
            {
                rw = Apt.VFRDepartureRunway;
            }

            if ((rw != null))
            {
                return rw.SpokenName;
            }
            else
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Mirrors SpokenDepartureRunway for arrival runways, with the same non-null requirement on
        /// Apt, but isIFR has no default here.
        /// </summary>
        public static string SpokenArrivalRunway(Airport Apt, bool isIFR)
        {
            Runway rw;

            if (isIFR)
            {
                rw = Apt.IFRArrivalRunway;
            }
            else
            {
                rw = Apt.VFRArrivalRunway;
            }

            if ((rw != null))
            {
                return rw.SpokenName;
            }
            else
            {
                return "Unknown";
            }
        }


        /// <summary>
        /// Rebuilds a code from space-separated tokens: single-character tokens are copied as they
        /// are and longer tokens go through PhoneticToAlpha, so "K alpha" becomes "K" followed by
        /// whatever PhoneticToAlpha returns for "alpha"; null or empty input gives "".
        /// </summary>
        public static string SpokenIcaoCodeToLetters(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();

            foreach (string x in input.Split(' ').ToList())
            {
                if (x.Trim().Length == 1)
                {
                    sb.Append(x.Trim());
                }
                else
                {
                    sb.Append(PhoneticToAlpha(x));
                }
            }

            return Strings.Trim(sb.ToString());
        }

        /// <summary>
        /// Builds the spoken taxi clearance request: path phrases, a request prefix, then " hold
        /// short" and the named runways. Runway names in the path list are converted with
        /// SpokenRunwayFromRunwayName, and other names are converted with GeneratePhonetic.
        /// </summary>
        public static string GenerateTaxiRoutePhonetic(TaxiRoute Rte)
        {
            StringBuilder sb = new StringBuilder();
            List<TaxiPath> paths = new List<TaxiPath>();
            List<string> RwyHoldsSaid = new List<string>();

            // A route made of the single placeholder path is spoken as a fixed phrase, and paths
            // stays empty, so the prefix step below is skipped.
            if(Rte.Paths.Count == 1 && Rte.Paths[0].Name == "Taxi From Current Position")
            {
                sb.Append("Taxi as instructed.");
            }
            else
            {

                // Remove path duplicates
                foreach (TaxiPath p in Rte.Paths)
                {
                    if ((paths.Count > 0) && (paths.Last().Name == p.Name))
                    {
                        continue;
                    }

                    paths.Add(p);
                }

                // Remove Runway that is last path in Taxi Routing
                if ((paths.Count > 0))
                {
                    // Strips every trailing runway path, not just one, so a route whose paths are
                    // all runways ends up with no path phrases and no prefix.
                    while (paths.Count > 0 && paths.Last().PathType == TaxiPathType.Runway)
                    {
                        paths.RemoveAt(paths.Count - 1);
                    }

                    foreach (TaxiPath p in paths)
                    {
                        // Paths with an empty name are skipped. Otherwise the checks run in order
                        // and the first match wins, so a name matched by the first list is joined
                        // with " then" even if it would also match the taxiway list.
                        if (!string.IsNullOrEmpty(p.Name))
                        {
                            if (p.PathType == TaxiPathType.Runway)
                            {
                                sb.Append(" runway " + SpokenRunwayFromRunwayName(p.RwyName) + " and "); //Rwy
                            }
                            else if (Helper.StringContainsOneOf(p.Name, new List<string>() { "S", "SS", "Row", "Lot" }))
                            {
                                sb.Append(p.Name + " then"); //S
                            }
                            else if (Helper.StringContainsOneOf(p.Name, new List<string>() { "Taxiway", "TW", "Twy", "Taxilane", "TL", "Tlane" }))
                            {
                                sb.Append(p.Name + " and ");
                            }
                            else
                            {
                                sb.Append(GeneratePhonetic(p.Name) + " and ");
                            }
                        }

                    }
                }
            }
            //taxi to alpha 5 hold short runway 27
           

            if ((paths.Count > 0))
            {
                // The prefix is inserted at index 0 after the path phrases are built, because the
                // choice depends on the finished text: whether it contains "si pakee" or starts
                // with "runway".
                if (sb.ToString().ToLower().Contains("si pakee"))
                {
                    sb.Insert(0, "taxi via "); //Si pakee?
                }
                else if (!(sb.ToString().Trim().ToLower().StartsWith("runway")))
                {
                    // Random.Next(0, 2) returns 0 or 1. The value is stored in the shared static
                    // so TaxiRouteDisplay can reuse the same wording; 1 gives the capitalised
                    // "Request Taxi Route ", 0 the lower-case form.
                    taxiRouteWording = new Random().Next(0, 2);
                    if (taxiRouteWording == 1)
                    {
                        if (paths.Count > 1)
                        {
                            sb.Insert(0, "Request Taxi Route "); //Si pakee?
                        }
                        else
                        {
                            sb.Insert(0, "Request Taxi Route "); //Si pakee?
                        }
                    }
                    else
                    {
                        sb.Insert(0, "Request taxi route ");
                    }
                }
                else
                {
                    sb.Insert(0, "Request taxi route ");
                }
            }


            // " hold short" is appended whether or not any hold point produces a runway name.
            sb.Append(" hold short");

            for (int i = 0; i < Rte.HoldPoints.Count; i++)
            {
                TaxiHoldPoint hp = Rte.HoldPoints[i];

                //Runway has not been set, find it.
                if (hp.Runway == null)
                {
                    if (!string.IsNullOrEmpty(hp.RunwayName))
                    {
                        string sp = hp.RunwayName.Replace("runway", "", StringComparison.OrdinalIgnoreCase).Trim();

                        if (sp.Length == 2)
                        {
                            if (!Information.IsNumeric((sp.Last())))
                            {
                                sp = "0" + sp;
                            }
                        }

                        if (!(sp.StartsWith("RW")))
                        {
                            sp = "RW" + sp.ToUpper();
                        }

                        hp.Runway = Rte.airport.GetRunway(sp);

                        //Nothing yet? Get from location
                        if (hp.Runway == null)
                        {
                            hp.Runway = Rte.airport.GetNearestRunway(hp.Position);
                        }
                    }
                }

                if (hp.Runway != null)
                {
                    // Hold points without a RunwayName are skipped entirely, even when a Runway
                    // was found earlier.
                    if (!string.IsNullOrEmpty(hp.RunwayName))
                    {
                        //Figure nearest runway end or change out.
                        if (hp.Position.DistanceTo(hp.Runway.Position) > hp.Position.DistanceTo(hp.Runway.OppositeRunway.Position))
                        {
                            if (hp.Position.DistanceTo(hp.Runway.OppositeRunway.Position) > 0.5)
                            {
                                hp.Runway = hp.Runway.OppositeRunway;
                            }
                        }

                        // The first spoken runway says "Both Runways" whenever the route has more
                        // than one hold point. That depends on the count of hold points, not of
                        // distinct runways, so two hold points with the same name still say
                        // "Both".
                        if (RwyHoldsSaid.Count == 0)
                        {


                            if (Rte.HoldPoints.Count > 1)
                            {
                                sb.Append(" Both Runways " + hp.Runway.SpokenName);
                            }
                            else
                            {
                                sb.Append(" Runway " + hp.Runway.SpokenName);
                            }
                            RwyHoldsSaid.Add(hp.RunwayName);
                        }
                        else if ((RwyHoldsSaid.Last() != hp.RunwayName))
                        {
                            sb.Append(" and " + hp.Runway.SpokenName);
                            RwyHoldsSaid.Add(hp.RunwayName);
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the written form of the same request as GenerateTaxiRoutePhonetic, using raw path
        /// names and RwyName instead of spoken names. It follows the same steps: placeholder check,
        /// collapsing adjacent duplicates, trimming trailing runways, adding the prefix and
        /// resolving hold points.
        /// </summary>
        public static string TaxiRouteDisplay(TaxiRoute Rte)
        {
            StringBuilder sb = new StringBuilder();
            List<TaxiPath> paths = new List<TaxiPath>();
            List<string> RwyHoldsSaid = new List<string>();
            
            if (Rte.Paths.Count == 1 && Rte.Paths[0].Name == "Taxi From Current Position")
            {
                sb.Append("Taxi as instructed.");
            }
            else
            {
                // Remove path duplicates
                foreach (TaxiPath p in Rte.Paths)
                {
                    if ((paths.Count > 0) && (paths.Last().Name == p.Name))
                    {
                        continue;
                    }

                    paths.Add(p);
                }

                // Remove Runway that is last path in Taxi Routing
                if ((paths.Count > 0))
                {
                    while (paths.Count > 0 && paths.Last().PathType == TaxiPathType.Runway)
                    {
                        paths.RemoveAt(paths.Count - 1);
                    }

                    // Every non-runway branch here appends the name with " and " except the "
                    // then" branch, so the shorter taxiway list changes nothing in the output.
                    foreach (TaxiPath p in paths)
                    {
                        if (!string.IsNullOrEmpty(p.Name))
                        {
                            if (p.PathType == TaxiPathType.Runway)
                            {
                                sb.Append(" runway " + p.RwyName + " and "); //Rwy
                            }
                            else if (Helper.StringContainsOneOf(p.Name, new List<string>() { "S", "SS", "Row", "Lot" }))
                            {
                                sb.Append(p.Name + " then"); //S
                            }
                            else if (Helper.StringContainsOneOf(p.Name, new List<string>() { "Taxiway", "TW", "Twy"}))
                            {
                                sb.Append(p.Name + " and ");
                            }
                            else
                            {
                                sb.Append(p.Name + " and ");
                            }
                        }
                    }
                }
            }

            if ((paths.Count > 0))
            {
                if (sb.ToString().ToLower().Contains("si pakee"))
                {
                    sb.Insert(0, "taxi via "); //Si pakee?
                }
                else if (!(sb.ToString().Trim().ToLower().StartsWith("runway")))
                {
                    // Reads the wording chosen by the last GenerateTaxiRoutePhonetic call instead
                    // of drawing a new random value. Calling this right after the spoken builder
                    // on the same route therefore gives matching capitalisation, and the static's
                    // default value is used if the spoken builder has never run.
                    if (taxiRouteWording == 1)
                    {
                        if (paths.Count > 1)
                        {
                            sb.Insert(0, "Request Taxi Route "); //Si pakee?
                        }
                        else
                        {
                            sb.Insert(0, "Request Taxi Route ");
                        }

                    }
                    else
                    {
                        sb.Insert(0, "Request taxi route ");
                    }
                }
                else
                {
                    sb.Insert(0, "Request taxi route ");
                }
            }


            sb.Append(" hold short");

            for (int i = 0; i < Rte.HoldPoints.Count; i++)
            {
                // Hold points may already hold runways resolved, and possibly switched to the
                // opposite end, by an earlier GenerateTaxiRoutePhonetic call; the same resolution
                // runs here when Runway is still null.
                TaxiHoldPoint hp = Rte.HoldPoints[i];

                //Runway has not been set, find it.
                if (hp.Runway == null)
                {
                    if (!string.IsNullOrEmpty(hp.RunwayName))
                    {
                        string sp = hp.RunwayName.Replace("runway", "", StringComparison.OrdinalIgnoreCase).Trim();

                        if (sp.Length == 2)
                        {
                            if (!Information.IsNumeric((sp.Last())))
                            {
                                sp = "0" + sp;
                            }
                        }

                        if (!(sp.StartsWith("RW")))
                        {
                            sp = "RW" + sp.ToUpper();
                        }

                        hp.Runway = Rte.airport.GetRunway(sp);

                        //Nothing yet? Get from location
                        if (hp.Runway == null)
                        {
                            hp.Runway = Rte.airport.GetNearestRunway(hp.Position);
                        }
                    }
                }

                if (hp.Runway != null)
                {
                    if (!string.IsNullOrEmpty(hp.RunwayName))
                    {
                        //Figure nearest runway end or change out.
                        if (hp.Position.DistanceTo(hp.Runway.Position) > hp.Position.DistanceTo(hp.Runway.OppositeRunway.Position))
                        {
                            if (hp.Position.DistanceTo(hp.Runway.OppositeRunway.Position) > 0.5)
                            {
                                hp.Runway = hp.Runway.OppositeRunway;
                            }
                        }

                        // As in the spoken builder, "both runways" depends on the number of hold
                        // points, and only consecutive repeats of a runway name are dropped.
                        if (RwyHoldsSaid.Count == 0)
                        {


                            if (Rte.HoldPoints.Count > 1)
                            {
                                sb.Append(" both runways " + hp.Runway.RwyName);
                            }
                            else
                            {
                                sb.Append(" runway " + hp.Runway.RwyName);
                            }
                            RwyHoldsSaid.Add(hp.RunwayName);
                        }
                        else if ((RwyHoldsSaid.Last() != hp.RunwayName))
                        {
                            sb.Append(" and " + hp.Runway.RwyName );
                            RwyHoldsSaid.Add(hp.RunwayName);
                        }
                    }
                }
            }


            return sb.ToString();
        }
        /// <summary>
        /// Maps each listed sky condition to words; any value not listed, including ones added to
        /// the enum later, returns an empty string.
        /// </summary>
        public static string SpokenSkyCondition(SkyCondition Condition)
        {
            switch (Condition)
            {
                case SkyCondition.BKN:
                    return "Broken";

                case SkyCondition.CLR:
                    return "Clear";

                case SkyCondition.FEW:
                    return "Few";

                case SkyCondition.MCLR:
                    return "Mostly Clear";

                case SkyCondition.OVC:
                    return "Overcast";

                case SkyCondition.SCT:
                    return "Scattered";

                default:
                    return "";
            }
        }

        /// <summary>
        /// Zero is handled here as the word "Zero"; every other value, negative ones included, is
        /// passed unchanged to GenerateMediumNumberPhonetic.
        /// </summary>
        public static string SpokenTempDP(int Degrees)
        {
            if ((Degrees == 0))
            {
                return "Zero";
            }
            else
            {
				return GenerateMediumNumberPhonetic(Degrees); ;
            }
        }
    }
}
