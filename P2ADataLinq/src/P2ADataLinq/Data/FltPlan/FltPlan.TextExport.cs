/*
 * Turns the flight plan's departure and destination airports, SID, STAR, approach and Route.Wpts
 * into three text forms: a one-token-per-line list ending in "1/1", an XML-like waypoint listing,
 * and a single-line route string. ToTextString builds the route string and ExportToTextString
 * writes it to a file, while RouteToString gives a shorter route form that leaves out the
 * procedures. Every method only reads the plan's state (ActiveSID, ActiveSTAR, ActiveApproach,
 * DisplayRoute, Route.Wpts) and changes none of it. Each file export overwrites the target file
 * and then announces the file name through SpeechExchangeMgr.PublishPhrase.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using P2ADataLinq.P2AEnums;
using System.IO;
using P2ADataLinq.Speech;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Writes one token per line in this order: departure, destination, SID name and its
        /// transition, the route tokens, the STAR tokens, then "1/1".
        /// </summary>
        public void ExportToUFMCFormat(string FilePath)
        {
            // With fewer than two display points nothing is written, so no file is created or
            // overwritten.
            if (DisplayRoute.Count < 2) return;

            // The SID transition is added only when the SID has a non-empty name.
            List<string> myList = new List<string>() { DepartureAirportICAO, DestinationAirportICAO };

            if (ActiveSID != null)
            {
                if (!string.IsNullOrEmpty(ActiveSID.Name))
                {
                    myList.Add(ActiveSID.Name);
                    if (ActiveSID.ActiveTransition != null)
                    {
                        myList.Add(ActiveSID.ActiveTransitionName);
                    }
                }
            }


            // Holds the airway name written last, so that a later waypoint on that same airway is
            // skipped instead of writing the airway again.
            string sViaChk = "";
            var wptList = Route.Wpts;

            for (int i = 0; i < wptList.Count(); i++)
            {
                var wpt = wptList[i];

                // A DCT leg always gives two tokens, "DCT" and the fix; waypoints with an empty
                // Via add nothing.
                if (wpt.Via == "DCT")
                {
                    myList.Add("DCT");
                    myList.Add(wpt.Identifier.Trim());
                }
                else if (!string.IsNullOrEmpty(wpt.Via))
                {
                    if (!string.IsNullOrEmpty(sViaChk))
                        if (sViaChk == wpt.Via) continue;

                    myList.Add(wpt.Via.Trim());
                    sViaChk = wpt.Via.Trim();

                    // Moves i forward past every waypoint on this airway. Example: B and C on UL9,
                    // then D marked DCT, with B at index 1: i runs 1→2→3 and stops at D because
                    // D's Via differs.
                    while (wptList[i].Via == sViaChk && i < wptList.Count() - 1)
                    {
                        i++;
                    }

                    // When the airway runs to the end of the list the while loop stops on the last
                    // index without passing it, so i is pushed one past the end so that the shared
                    // i-- below lands on the last waypoint.
                    if (i == wptList.Count() - 1)
                        if (wptList[i].Via == sViaChk)
                            i++;

                    // Steps back to the last waypoint on the airway (C in the example), so only
                    // the airway name and its exit fix are written; the for loop's i++ then
                    // resumes at the first waypoint after the airway.
                    i--;

                    myList.Add(wptList[i].Identifier.Trim());
                }
            }

            if (ActiveSTAR != null)
            {
                if (!string.IsNullOrEmpty(ActiveSTAR.ActiveTransitionName))
                {
                    // The transition fix is not written twice if the route already ended on it.
                    if (myList.Last() != ActiveSTAR.ActiveTransitionName)
                    {
                        myList.Add("DCT");

                        myList.Add(ActiveSTAR.ActiveTransitionName);
                    }
                }
                myList.Add(ActiveSTAR.Name);
                myList.Add(ActiveSTAR.ActiveRunwayName);
            }

            var modFPL = new StringBuilder();

            foreach (var item in myList)
            {
                modFPL.AppendLine(item);
            }

            // The closing "1/1" line follows the last token in every written file.
            modFPL.AppendLine("1/1");


            // new StreamWriter(path) replaces any existing file at that path.
            using (var outputFile = new StreamWriter(FilePath))
            {
                outputFile.Write(modFPL.ToString());
                outputFile.Close();
            }

            SpeechExchangeMgr.PublishPhrase("File " + Path.GetFileName(FilePath) + " saved to application folder", "", SpeechExchangeEventType.PublishInfo);
        }

        public void ExportToiFly_ROUTE(string Filepath)
        {
            var modFPL = new StringBuilder();

            // Writes a header line, then one line for each procedure field with an empty value
            // when there is no SID, STAR or approach.
            modFPL.AppendLine("<?xml version = '1.0' encoding = 'utf-8'?>\r\n<FlightPlan Engine=\"MSFSX\" Version=\"1\" AppVersion=\"10.1.1.46343\">");
            modFPL.AppendLine("    <Departure>" + DepartureAirportICAO);
            modFPL.AppendLine("    <Destination>" + DestinationAirportICAO);

            if (ActiveSID == null)
            {
                modFPL.AppendLine("    <DepartureRunway>");
            }
            else
            {
                // Replace removes every "RW" in the runway name, so "RW25C" becomes "25C".
                modFPL.AppendLine("    <DepartureRunway>" + ActiveSID.ActiveRunwayName.Replace("RW", ""));
            }

            if (ActiveSID == null)
            {
                modFPL.AppendLine("    <Sid>");
                modFPL.AppendLine("    <SidTrans>");
            }
            else
            {
                modFPL.AppendLine("    <Sid>" + ActiveSID.Name);

                if (!string.IsNullOrEmpty(ActiveSID.ActiveTransitionName))
                    modFPL.AppendLine("    <SidTrans>" + ActiveSID.ActiveTransitionName);
                else
                    modFPL.AppendLine("    <SidTrans>");
            }

            if (ActiveSTAR == null)
            {
                modFPL.AppendLine("    <Star>");
                modFPL.AppendLine("    <StarTrans>");
            }
            else
            {
                modFPL.AppendLine("    <Star>" + ActiveSTAR.Name);
                if (string.IsNullOrEmpty(ActiveSTAR.ActiveTransitionName))
                {
                    modFPL.AppendLine("    <StarTrans>");
                }
                else
                    modFPL.AppendLine("    <StarTrans>" + ActiveSTAR.ActiveTransitionName);
            }

            if (ActiveApproach == null)
            {
                modFPL.AppendLine("    <ArrivalRunway>");
            }
            else
            {
                modFPL.AppendLine("    <ArrivalRunway>" + ActiveApproach.Name);
                if (ActiveApproach.ActiveTransition == null)
                {
                    modFPL.AppendLine("    <ApproachType>");
                }
                else
                    modFPL.AppendLine("    <ApproachType>" + ActiveApproach.ActiveTransitionName);
            }
            modFPL.AppendLine("");

            // Starts at -1 so the first waypoint is numbered 0.
            var Iterator = -1;
            foreach (var wpt in Route.Wpts)
            {
                Iterator += 1;
                // The number is written before the default-name check, so numbers follow each
                // entry's position in Route.Wpts, counting entries that are skipped.
                modFPL.AppendLine("    <Waypoint Number=\"" + (Iterator).ToString().Trim() + "\">");

                if (wpt.Identifier == Waypoint.NameDefault)
                    continue;

                // Non-short-circuit | evaluates all three tests; the Via text is written after the
                // type tag only for other Via values, such as airway names.
                if (wpt.Via == "DCT" | wpt.Via.Contains("MANUAL") | wpt.Via.Contains("RADAR"))
                {
                    modFPL.AppendLine("      <Type>VESSEL</Type>");
                }
                else
                {
                    modFPL.AppendLine("      <Type>VESSEL</Type>" + wpt.Via);
                }

                modFPL.AppendLine("      <Identifier>" + wpt.Identifier);
                // The invariant culture keeps a '.' decimal separator whatever the machine's
                // locale.
                modFPL.AppendLine("      <Lat>" + wpt.Position.Latitude.ToString(CultureInfo.InvariantCulture));
                modFPL.AppendLine("      <Lon>" + wpt.Position.Longitude.ToString(CultureInfo.InvariantCulture));

                modFPL.AppendLine("      <Altitude>0</Altitude>");
                modFPL.AppendLine("      <ATC_Airway />");
                modFPL.AppendLine("      <Airway />");

                modFPL.AppendLine("      <ICAO_Region />");
                modFPL.AppendLine("      <ICAO_SubRegion />");

                modFPL.AppendLine("    </Waypoint>");
                modFPL.AppendLine("");
            }

            modFPL.AppendLine("  </Route>");
            modFPL.AppendLine("</FlightPlan>");


            using (var outputFile = new StreamWriter(Filepath))
            {
                outputFile.Write(modFPL.ToString());
                outputFile.Close();
            }

            SpeechExchangeMgr.PublishPhrase("File " + Path.GetFileName(Filepath) + " saved to application folder", "", SpeechExchangeEventType.PublishInfo);
        }

        /// <summary>
        /// Writes departure, the route fixes and destination on one line, skipping default-named
        /// waypoints. Airway legs are written as airway and fix only when the airway changes; a
        /// further fix on the same airway is handed to Helper.ReplaceLastWord instead of being
        /// appended.
        /// </summary>
        public string RouteToString()
        {
            var sb = new StringBuilder(DepartureAirportICAO + " ");

            string sVia = "";

            foreach (var wpt in Route.Wpts)
            {
                if (wpt.Identifier == Waypoint.NameDefault) continue;

                switch (wpt.ViaType)
                {
                    case RouteVia.viaAirway:
                        if (wpt.viaName != sVia)
                        {
                            sb.Append(wpt.viaName + " " + wpt.Identifier + " ");
                            sVia = wpt.viaName;
                        }
                        else if (wpt.viaName == sVia)
                        {
                            Helper.ReplaceLastWord(ref sb, wpt.Identifier + " ");
                        }

                        break;

                    // Any leg that is not on an airway clears sVia, so a later return to the same
                    // airway writes the airway name again.
                    default:
                        sVia = "";
                        sb.Append(wpt.Identifier + " ");
                        break;
                }
            }

            sb.Append(DestinationAirportICAO);
            return sb.ToString();
        }

        /// <summary>
        /// Builds the one-line route text: departure, then either the SID fixes or a DCT to the
        /// SID's last fix, then the route, then the STAR and approach, then the last display point.
        /// AppSettings.ExportSIDSTARWaypoints decides whether procedure fixes are listed in full.
        /// </summary>
        public string ToTextString()
        {
            // An empty string is returned, and ExportToTextString then writes an empty file.
            if (DisplayRoute.Count < 2) return "";

            var sb = new StringBuilder(DepartureAirportICAO + " ");
            string sVia;
            string sLastwpt = "";

            // The first display point is written when it is a runway, or an airport other than the
            // departure ICAO.
            if (ActiveSID == null | AppSettings.ExportSIDSTARWaypoints == false)
            {
                if (DisplayRoute[0].Type == WptType.Runway)
                    sb.Append(DisplayRoute[0].Identifier + " ");
                else if (DisplayRoute[0].Type == WptType.Airport && DisplayRoute[0].Identifier != DepartureAirportICAO)
                    sb.Append(DisplayRoute[0].Identifier + " ");
            }

            // The else belongs to the inner if, so it runs only when a SID exists and full
            // procedure export is off, giving "DCT" and the SID's last fix.
            if (ActiveSID != null) if (AppSettings.ExportSIDSTARWaypoints == true)
                {

                    foreach (var wpt in ActiveSID.FullWpts)
                        sb.Append(wpt.Identifier + " ");
                }
                else
                {
                    sb.Append("DCT ");//from runway to sid
                    sb.AppendFormat(ActiveSID.FullWpts.Last().Identifier + " ");
                }

            sVia = "";
            sLastwpt = "";
            for (int i = 0; i <= Route.Wpts.Count - 1; i++)
            {
                var wpt = Route.Wpts[i];

                // Skips the first route waypoint when the text already ends with it, for example
                // when the SID ends at that fix.
                if (i == 0)
                    if (sb.ToString().EndsWith(wpt.Identifier + " "))
                        continue;

                if (wpt.Identifier == Waypoint.NameDefault) continue;


                // The first DCT is written only when full procedure export is off; "Contains"
                // checks the whole text so far, so any earlier "DCT", including the one written
                // after the SID, sends later DCT legs to the next branch, which always writes
                // them.
                if (wpt.Via == "DCT" && !sb.ToString().Contains("DCT"))
                {
                    if (ActiveSID != null)
                    {
                        if (AppSettings.ExportSIDSTARWaypoints == false)
                            sb.Append("DCT ");
                    }
                    else
                    {
                        if (AppSettings.ExportSIDSTARWaypoints == false)
                            sb.Append("DCT ");

                    }

                    sVia = "";
                }
                else if (wpt.Via == "DCT")
                {
                    sb.Append("DCT ");
                    sVia = "";
                }
                else if (wpt.Via.Trim().StartsWith("VIATYPE_"))
                {
                    string viatype = wpt.Via.Trim();
                    viatype = viatype.Substring("VIATYPE_".Length);
                    sb.Append(viatype + " ");
                }
                else
                {
                    // Set when this waypoint starts a new airway, so the removal below applies
                    // only to further fixes on an airway already written.
                    bool viaAdded = false;

                    if (!string.IsNullOrEmpty(wpt.Via))
                    {
                        if (string.IsNullOrEmpty(sVia) || sVia != wpt.Via)
                        {
                            if (wpt.Via != "DCT")
                            {
                                sb.Append(wpt.Via.Trim() + " ");
                                sVia = wpt.Via.Trim();
                                viaAdded = true;
                            }
                        }
                    }

                    // When the waypoint stays on the airway already written, the fix written
                    // before it is removed, so only the airway and its latest fix remain. Only
                    // the last occurrence of that fix followed by a space is removed.
                    if (!viaAdded && !string.IsNullOrEmpty(sLastwpt) && sVia == wpt.Via)
                    {
                        int lastAt = sb.ToString().LastIndexOf(sLastwpt + " ");
                        if (lastAt >= 0)
                            sb.Remove(lastAt, sLastwpt.Length + 1);    //remove wpt before for airway
                    }
                }

                // Records the identifier before the type check, so it is recorded even when the
                // switch below does not write it.
                sLastwpt = wpt.Identifier;

                switch (wpt.Type)
                {
                    case WptType.UserDefined:
                        // A user-defined point is written only when its identifier has 11
                        // characters and its fifth character is 'S' or 'N'; other user points are
                        // left out.
                        if (wpt.Identifier.Length == 11 && new[] { 'S', 'N' }.Contains(wpt.Identifier[4]))
                            sb.Append(wpt.Identifier + " ");
                        break;
                    case WptType.Waypoint:
                    case WptType.Terminal_Waypoint:
                    case WptType.Named:
                    case WptType.NavFix:
                        // Named fixes are written only when DataMgr.GetNearestNavFix finds a match
                        // for the identifier and position.
                        if (DataMgr.GetNearestNavFix(wpt.Identifier, wpt.Position) == null) break;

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
                        if (DataMgr.GetNearestNavFix(wpt.Identifier, wpt.Position) == null) break;

                        sb.Append(wpt.Identifier + " ");
                        break;
                    case WptType.Runway:
                        sb.Append(wpt.Identifier + " ");
                        break;
                    // Other waypoint types are not written at all.
                    default:
                        continue;
                }
            }

            // With full export each STAR fix is added unless the text already ends with it;
            // otherwise only "DCT" and the first STAR fix are written, unless already present,
            // followed by "FROM ".
            if (ActiveSTAR != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints == true)
                {
                    foreach (var wpt in ActiveSTAR.FullWpts)
                    {
                        if (!sb.ToString().Trim().EndsWith(wpt.Identifier))
                            if (wpt.Identifier != Waypoint.NameDefault)
                                sb.Append(wpt.Identifier + " ");
                    }
                }
                else
                {
                    if (!sb.ToString().EndsWith(ActiveSTAR.FullWpts.First().Identifier + " "))
                        sb.Append("DCT " + ActiveSTAR.FullWpts.First().Identifier + " ");
                    sb.Append("FROM ");
                }
            }

            // With full export the approach fixes are listed, or "DCT" is written when there is no
            // approach.
            if (ActiveApproach != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints == true)
                {
                    foreach (var wpt in ActiveApproach.FullWpts)
                        sb.Append(wpt.Identifier + " ");
                }
            }
            else
            {
                if (AppSettings.ExportSIDSTARWaypoints == true)
                    sb.Append("DCT ");
            }



            // The last display point, when it is a runway or an airport, closes the string with no
            // trailing space; it is left out when approach fixes were listed in full.
            if (ActiveApproach == null | AppSettings.ExportSIDSTARWaypoints == false)
            {
                if (DisplayRoute.Last().Type == WptType.Runway)
                    sb.Append(DisplayRoute.Last().Identifier);
                else if (DisplayRoute.Last().Type == WptType.Airport)
                    sb.Append(DisplayRoute.Last().Identifier);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes ToTextString's result to the file, replacing any existing content, then announces
        /// the file name.
        /// </summary>
        public void ExportToTextString(string FilePath)
        {
            string output = ToTextString();

            using (var outputFile = new StreamWriter(FilePath))
            {
                outputFile.Write(output);
                outputFile.Close();
            }

            SpeechExchangeMgr.PublishPhrase("File " + Path.GetFileName(FilePath) + " saved to application folder", "", SpeechExchangeEventType.PublishInfo);
        }
    }
}
