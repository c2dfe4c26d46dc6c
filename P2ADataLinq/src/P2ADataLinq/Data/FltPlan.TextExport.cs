/*
 * Turns a flight plan, held as a Route of waypoints plus an optional SID, STAR and approach, into
 * text. DepartureAirportICAO and DestinationAirportICAO read the first and last route waypoints
 * and feed the exports. ExportToiFly_ROUTE writes a sectioned key=value file with one [pointN]
 * block per route waypoint. RouteToString and ToTextString instead build one space-separated line;
 * ToTextString also reads DisplayRoute and the AppSettings.ExportSIDSTARWaypoints switch to decide
 * whether procedures are spelled out or abbreviated. ExportToTextString writes ToTextString's
 * result to a file, and both file exports then publish an info phrase naming the file.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    public class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Read only by ToTextString, which needs at least two entries and takes its first and last
        /// entries as the departure and arrival ends of the line.
        /// </summary>
        public List<Wpt> DisplayRoute;

        public string Name { get; set; }

        public FltPlanType Type { get; set; }

        /// <summary>
        /// Yields the first route waypoint's identifier only when that waypoint is an airport,
        /// otherwise an empty string, including for an empty route.
        /// </summary>
        public string DepartureAirportICAO
        {
            get
            {
                if (route.Wpts.Count > 0)
                {
                    if (route.Wpts[0].Type == WptType.Airport)
                        return route.Wpts[0].Identifier;
                }

                return "";
            }
        }

        public SID ActiveSID { get; set; }

        public Route route { get; set; }

        /// <summary>
        /// Mirrors DepartureAirportICAO on the last route waypoint, so a route ending at a runway
        /// or fix gives an empty string.
        /// </summary>
        public string DestinationAirportICAO
        {
            get
            {
                if (route.Wpts.Count > 0)
                {
                    if (route.Wpts[route.Wpts.Count - 1].Type == WptType.Airport)
                        return route.Wpts[route.Wpts.Count - 1].Identifier;
                }

                return "";
            }
        }

        public STAR ActiveSTAR { get; set; }

        public Approach ActiveApproach { get; set; }

        /// <summary>
        /// Builds the whole file in memory first, then writes it in one go, so nothing is written
        /// if building fails part way.
        /// </summary>
        public void ExportToiFly_ROUTE(string Filepath)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("A320");
            sb.AppendLine("departure=" + DepartureAirportICAO);
            sb.AppendLine("arrival=" + DestinationAirportICAO);

            if (ActiveSID == null)
            {
                sb.AppendLine("SID=");
            }
            else
            {
                // Every "RW" in the runway name is removed, so for example "RW27L" is written as
                // "SID=27L".
                sb.AppendLine("SID=" + ActiveSID.ActiveRunwayName.Replace("RW",""));
            }

            if (ActiveSID == null)
            {
                sb.AppendLine("SIDTRANS=");
                sb.AppendLine("STAR=");
            }
            else
            {
                // The SID name goes under SIDTRANS and the SID transition name under STAR, and the
                // STAR and approach keys below shift the same way.
                sb.AppendLine("SIDTRANS=" + ActiveSID.Name);
                if (String.IsNullOrEmpty(ActiveSID.ActiveTransitionName))
                    sb.AppendLine("STAR=");
                else
                    sb.AppendLine("STAR=" + ActiveSID.ActiveTransitionName);
            }
            if (ActiveSTAR == null)
            {
                sb.AppendLine("STARTRANS=");
                sb.AppendLine("APP=");
            }
            else
            {
                sb.AppendLine("STARTRANS=" + ActiveSTAR.Name);
                if (String.IsNullOrEmpty(ActiveSTAR.ActiveTransitionName))
                    sb.AppendLine("APP=");
                else
                    sb.AppendLine("APP=" + ActiveSTAR.ActiveTransitionName);

            }

            if (ActiveApproach == null)
            {
                sb.AppendLine("APPTRANS=");
            }
            else
            {
                sb.AppendLine("APPTRANS=" + ActiveApproach.Name);
                // The VIA value comes from ActiveTransitionName, but whether it is written at all
                // depends on ActiveTransition being non-null.
                if (ActiveApproach.ActiveTransition == null)
                {
                    sb.AppendLine("VIA=");
                }
                else
                {
                    sb.AppendLine("VIA=" + ActiveApproach.ActiveTransitionName);
                }
            }
            sb.AppendLine("");

            // Starts at -1 so the increment at the top of the loop numbers the first section
            // point0.
            int n = -1;

            foreach (Wpt w in route.Wpts)
            {
                n++;

                // The section header is written before the Origin check, so an Origin waypoint
                // still uses up a number and leaves an empty [pointN] section.
                sb.AppendLine("[point" + n.ToString().Trim() + "]");

                if (w.Identifier == "Origin")
                    continue;

                // Direct legs, whether "DCT" or any Via containing "DIRECT" or "Direct", are
                // written with an empty airway value.
                if ((w.Via == "DCT") || w.Via.Contains("DIRECT") || w.Via.Contains("Direct"))
                {
                    sb.AppendLine("airway=");

                }
                else
                {
                    sb.AppendLine("airway=" + w.Via);
                }

                sb.AppendLine("name=" + w.Identifier);
                // ToString uses the invariant culture, so the decimal separator is always a point
                // in the file.
                sb.AppendLine("lat=" + w.Position.Latitude.ToString(CultureInfo.InvariantCulture));
                sb.AppendLine("lon=" + w.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                // Altitude is always written as 0, and descent and ignore restrictions as 0,
                // whatever the waypoint holds.
                sb.AppendLine("alt=0");
                sb.AppendLine("");
                sb.AppendLine("useDescRestrictions=0");
                sb.AppendLine("");
                sb.AppendLine("ignoreRestrictions=0");
                sb.AppendLine("");
                sb.AppendLine("");
            }

            // The file always ends with an [OnPoints] section whose Count is left empty.
            sb.AppendLine("[OnPoints]");
            sb.AppendLine("Count=");
            sb.AppendLine("");

            // StreamWriter on a path replaces any existing file at that path.
            using (StreamWriter outfile = new StreamWriter(Filepath))
            {
                outfile.Write(sb.ToString());
                outfile.Close();
            }

            // Only the file name, not the full path, is spoken back in the info message.
            Speech.SpeechExchangeMgr.PublishPhrase("Route exported as " + Path.GetFileName(Filepath) + ".", "", Speech.SpeechExchangeEventType.PublishInfo);
        }

        /// <summary>
        /// Produces departure ICAO, the waypoints with their airway names, and destination ICAO,
        /// separated by spaces.
        /// </summary>
        public string RouteToString()
        {
            var sb = new StringBuilder(DepartureAirportICAO + " ");
            var prevVia = "";

            foreach (Wpt wpt in route.Wpts)
            {
                if (wpt.Identifier == "Origin")
                    continue;

                switch(wpt.ViaType)
                {
                    case RouteVia.viaAirway:
                        // On entering a new airway, both the airway name and the waypoint are
                        // appended. Later waypoints on the same airway do not repeat the airway
                        // name.
                        if (wpt.viaName != prevVia)
                        {
                            sb.Append(wpt.viaName + " ");
                            prevVia = wpt.viaName;
                            sb.Append(wpt.Identifier + " ");
                        }
                        else if (wpt.viaName == prevVia)
                        {
                            // For a later waypoint on the same airway, the builder and the new
                            // identifier are handed to Helper.ReplaceLastWord instead of appending
                            // again.
                            Helper.ReplaceLastWord(ref sb, wpt.Identifier + " ");
                        }
                        break;
                    // Any non-airway leg resets prevVia, so re-entering the same airway afterwards
                    // writes its name again.
                    default:
                        prevVia = "";
                        sb.Append(wpt.Identifier + " ");
                        break;
                }
            }

            // Appended without a trailing space, so the line has no trailing blank unless
            // DestinationAirportICAO is empty.
            sb.Append(DestinationAirportICAO);

            return sb.ToString();
        }

        /// <summary>
        /// Builds the line in stages: departure, SID, main route, STAR, approach, arrival. Several
        /// stages look at the text built so far to avoid repeating a fix.
        /// </summary>
        public string ToTextString()
        {
            // A DisplayRoute with fewer than two entries gives an empty string.
            if (DisplayRoute.Count < 2) return "";

            var sb = new StringBuilder(DepartureAirportICAO + " ");

            // Only add departure airport if SID is NOT defined
            if ((ActiveSID == null) || !AppSettings.ExportSIDSTARWaypoints)
            {
                // Reached only without a SID or with the export switch off; a runway or a
                // differing airport at the start of DisplayRoute follows the departure ICAO.
                if (DisplayRoute[0].Type == WptType.Runway)
                {
                    // Only add departure runway name if SID sand SIDs displat is OFF.
                    sb.Append(DisplayRoute[0].Identifier + " ");
                }
                else if (DisplayRoute[0].Type == WptType.Airport && DisplayRoute[0].Identifier != DepartureAirportICAO)
                {
                    sb.Append(DisplayRoute[0].Identifier + " ");
                }
            }
            // Adding SID
            if (!(ActiveSID == null))
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    foreach (Wpt wpt in ActiveSID.FullWpts)
                    {
                        sb.Append(wpt.Identifier + " ");
                    }
                }
                else
                {
                    // With the switch off, the SID collapses to "... " and its last fix, for
                    // example "... ABC ".
                    sb.Append("... ");
                    sb.AppendFormat(ActiveSID.FullWpts.Last().Identifier + " ");
                }
            }

            // Adding main route
            string prevVia = "";
            string prevTransition = "";
            for (int i = 0; i <= route.Wpts.Count - 1; i++)
            {
                Wpt wpt = route.Wpts[i];

                // Skipping first route waypoint 
                if (i == 0)
                    if (sb.ToString().EndsWith(wpt.Identifier + " "))
                        continue;

                // Origin entries never reach the output, but prevTransition keeps its previous
                // value across them.
                if (wpt.Identifier == "Origin") // Skipping Origin point
                    continue;

                // The "Contains" check scans the whole line, so only the first DCT leg takes this
                // branch. With a SID and the switch off it writes "... ", without a SID it writes
                // "DIRECT TO ", and with the switch on it writes nothing.
                if ((wpt.Via == "DCT") && !sb.ToString().Contains("DIRECT TO"))
                {
                    if (ActiveSID != null)
                    {
                        if (!AppSettings.ExportSIDSTARWaypoints)
                            sb.Append("... ");
                    }
                    else if (!AppSettings.ExportSIDSTARWaypoints)
                        sb.Append("DIRECT TO ");
                    prevVia = "";
                }
                else if (wpt.Via == "DCT")
                {
                    // Every later DCT leg writes "DIRECT TO " in full.
                    sb.Append("DIRECT TO ");
                    prevVia = "";
                }
                else if (wpt.Via.Trim().StartsWith("Transition="))
                {
                    // Strip line breaks, then drop the whole "Transition=" prefix.
                    string f = wpt.Via.Trim().Replace("\r\n", "");
                    // For example, a Via of "Transition=ABC1A" appends "ABC1A ".
                    f = f.Substring("Transition=".Length);
                    sb.Append(f + " ");
                }
                else
                {
                    // write something on the way if different airway and no SID transition exists
                    if (!string.IsNullOrEmpty(wpt.Via) && (string.IsNullOrEmpty(prevVia) || (prevVia != wpt.Via)) && (wpt.Via != "DCT"))
                    {
                        // The trimmed name is stored, so the next comparison is against the
                        // trimmed form.
                        sb.Append(wpt.Via.Trim() + " ");
                        prevVia = wpt.Via.Trim();
                    }
                    else if (!string.IsNullOrEmpty(prevTransition) && (prevVia == wpt.Via))
                    {
                        // remove filler generic airway info to combine sid transition string with airway string      
                        string tail = prevTransition + " ";
                        // On a repeated airway, the previous fix is dropped if it is a whole word
                        // at the end. For "J80 ABC " followed by DEF on J80, "ABC " is cut, and
                        // DEF then gives "J80 DEF ".
                        string current = sb.ToString();
                        if (current.EndsWith(tail) && (current.Length == tail.Length || current[current.Length - tail.Length - 1] == ' '))
                            sb.Length -= tail.Length;
                    }
                }
                //write waypoint
                prevTransition = wpt.Identifier;
                // A "continue" in this switch skips the waypoint for the loop, after
                // prevTransition has already been set to its identifier.
                switch (wpt.Type)
                {
                    case WptType.UserDefined:
                        // export coordinate WPT only if valid, traditional, conversion, PBD or IRBD
                        if (wpt.Identifier.Length != 11 || !(new[] { 'S', 'N' }).Contains(wpt.Identifier[4]))
                            continue;

                        // Kept only when the identifier is 11 characters long with 'S' or 'N' as
                        // its fifth character; other user points are dropped.
                        sb.Append(wpt.Identifier + " ");
                        break;

                    case WptType.Airport:
                        sb.Append(wpt.Identifier + " ");
                        break;

                    case WptType.NDB:
                        sb.Append(wpt.Identifier + " ");
                        break;

                    case WptType.VOR:
                        sb.Append(wpt.Identifier + " ");
                        break;

                    case WptType.TERPLeg:
                        // Fix types are written only when DataMgr.GetNearestNavFix finds a match
                        // for the identifier and position; a null result drops the waypoint.
                        if (DataMgr.GetNearestNavFix(wpt.Identifier, wpt.Position) == null)
                            continue;
                        sb.Append(wpt.Identifier + " ");
                        break;

                    case WptType.Waypoint:
                        if (DataMgr.GetNearestNavFix(wpt.Identifier, wpt.Position) == null)
                            continue;
                        sb.Append(wpt.Identifier + " ");
                        break;

                    case WptType.Named:
                    case WptType.Terminal_Waypoint:

                        if (DataMgr.GetNearestNavFix(wpt.Identifier, wpt.Position) == null)
                            continue;
                        sb.Append(wpt.Identifier + " ");
                        break;

                    case WptType.Runway:
                        sb.Append(wpt.Identifier + " ");
                        break;
                }
            }

            // Adding STAR 
            if (!(ActiveSTAR == null))
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    foreach (Wpt wpt in ActiveSTAR.FullWpts)
                    {
                        // The check is a plain suffix test on the trimmed line, so a STAR fix is
                        // skipped when the line already ends with its identifier text.
                        if (!sb.ToString().Trim().EndsWith(wpt.Identifier))
                        {
                            if (wpt.Identifier == "Origin") // Skipping Origin point
                                continue;
                            sb.Append(wpt.Identifier + " ");
                        }
                    }
                }
                else
                {
                    // With the switch off, the STAR is reduced to a direct leg to its first fix,
                    // unless the line already ends there, followed by "... ".
                    if (!sb.ToString().EndsWith(ActiveSTAR.FullWpts.First().Identifier + " "))
                    {
                        sb.Append("DIRECT TO " + ActiveSTAR.FullWpts.First().Identifier + " ");
                    }

                    sb.Append("... ");
                }
            }

            // Adding Approach 
            if (!(ActiveApproach == null))
            {
                // Approach fixes appear only with the switch on. With the switch on but no
                // approach, a bare "DIRECT TO " leads into the arrival.
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    foreach (Wpt wpt in ActiveApproach.FullWpts)
                    {
                        sb.Append(wpt.Identifier + " ");
                    }
                }
            }
            else if (AppSettings.ExportSIDSTARWaypoints)
            {
                sb.Append("DIRECT TO ");
            }

            // Only add arrival airport if STAR is NOT defined
            if ((ActiveApproach == null) || !AppSettings.ExportSIDSTARWaypoints)
                if (DisplayRoute.Last().Type == WptType.Runway)
                {
                    sb.Append(DisplayRoute.Last().Identifier);
                }
                else if (DisplayRoute.Last().Type == WptType.Airport)
                {
                    sb.Append(DisplayRoute.Last().Identifier);
                }

            // The arrival runway or airport is added only when no approach was spelled out;
            // otherwise the line ends with a trailing space.
            return sb.ToString();
        }

        public void ExportToTextString(string FilePath)
        {
            // An empty string from ToTextString still produces an empty file and the spoken
            // confirmation.
            string FltPlanStr = ToTextString();

            using (StreamWriter fs = new StreamWriter(FilePath))
            {
                fs.Write(FltPlanStr);
                fs.Close();
            }

            Speech.SpeechExchangeMgr.PublishPhrase("Route exported as " + Path.GetFileName(FilePath) + ".", "", Speech.SpeechExchangeEventType.PublishInfo);
        }
    }
}
