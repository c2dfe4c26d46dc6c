/*
 * Writes the current flight plan to disk as text in three layouts: a line-based GFP file, a
 * keyword-per-line FLP file in two variants, and a UFMC file of one token per line. Each export
 * method builds the whole text in a StringBuilder from the active SID, STAR and approach, the
 * airport codes and route.Wpts. It then writes that text with a StreamWriter, which replaces any
 * existing file, and announces the file name through SpeechExchangeMgr. The methods share no
 * state, except that ExportToFlightFactor_FLP fills in PreviousWaypoint on route waypoints where
 * it is null, and those changes stay on the objects after the call.
 */
using P2ADataLinq.DataModel;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Exports the Flightplan to the GFP File Format
        /// </summary>
        public void ExportToGTN_GFP(string FilePath, bool ExportLatLon)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The first line is "I" when a SID is active and "U" otherwise.
            if (ActiveSID != null)
                sb.Append("I\n");
            else
                sb.Append("U\n");

            // Assumes DisplayRoute holds at least one entry.
            string FirstWaypoint = DisplayRoute[0].Identifier;
            // A leading "K" is dropped only when the identifier contains a digit. For example,
            // "K1W5" becomes "1W5", while "KSEA" stays as it is.
            if (Helper.StringContainsOneOf(FirstWaypoint, new List<string>() { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" }))
            {
                if (FirstWaypoint.StartsWith("K"))
                    FirstWaypoint = FirstWaypoint.Remove(0, 1);
            }

            sb.Append(FirstWaypoint);
            // SID lines are written only when ExportSIDSTARWaypoints is set, even though the "I"
            // header above depends only on ActiveSID.
            if (ActiveSID != null && AppSettings.ExportSIDSTARWaypoints)
            {
                sb.Append("\nSID " + ActiveSID.Name);
                if (!string.IsNullOrEmpty(ActiveSID.ActiveTransitionName))
                {
                    sb.Append("\n" + ActiveSID.ActiveTransitionName);
                }
                // "RWY27" becomes "RW27", and because the last character is a digit an "A"
                // follows, giving "RW27A". "RWY27L" stays "RW27L".
                sb.Append("\nRW" + ActiveSID.ActiveRunwayName.Replace("RWY", ""));
                if (Information.IsNumeric(sb.ToString().Last()))
                    sb.Append("A");
            }

            // Loop state: LastPosition is the airway of the run currently open and is cleared
            // after a direct line. LastName and LastWaypoint are the identifier and Wpt last
            // written as an airway fix.
            string LastPosition = "";
            string LastName = "";
            string AdditionalWaypointInfo = "";
            Wpt LastWaypoint = null;
            // CleanedRoute is a copy of route.Wpts, so this removal leaves the route itself
            // untouched.
            List<Wpt> CleanedRoute = new List<Wpt>(route.Wpts);
            // Airports are dropped here because the origin and destination lines come from
            // DisplayRoute[0] and DestinationAirportICAO instead.
            CleanedRoute.RemoveAll(delegate (Wpt Wpt)
            {
                return Wpt.Type == P2AEnums.WptType.Airport;
            });

            // The first remaining waypoint is always written as a "1" line, whatever its Via.
            if (CleanedRoute.Count() > 0)
            {
                if (ExportLatLon)
                {
                    AdditionalWaypointInfo = ToGTN_GFPLatLonString(CleanedRoute[0]);
                }
                sb.Append("\n1\n" + CleanedRoute[0].Identifier + (!string.IsNullOrEmpty(AdditionalWaypointInfo) ? " " + AdditionalWaypointInfo : ""));
            }
            // Index 0 was handled above, so the loop starts at 1.
            int i = 1;
            while (i < CleanedRoute.Count())
            {
                var Wpt = CleanedRoute[i];
                // User-defined waypoints are written as coordinates only and leave LastPosition
                // and LastName unchanged.
                if (Wpt.Type == P2AEnums.WptType.UserDefined)
                    sb.Append("\n1\n" + ToGTN_GFPLatLonString(Wpt));
                else
                {
                    // AdditionalWaypointInfo is only ever assigned when ExportLatLon is set, so
                    // otherwise no coordinates are appended anywhere.
                    if (ExportLatLon)
                    {
                        AdditionalWaypointInfo = ToGTN_GFPLatLonString(Wpt);
                    }
                    if (Wpt.Via == "DIRECT")
                    {
                        sb.Append("\n1\n" + Wpt.Identifier + (!string.IsNullOrEmpty(AdditionalWaypointInfo) ? " " + AdditionalWaypointInfo : ""));
                        LastPosition = "";
                    }
                    else
                    {
                        // This is the first airway waypoint after a direct line or after the
                        // start. It opens a run by writing the airway and the fix on separate
                        // lines. Trace for A direct, B via J1, C via J1, D via J2: this branch
                        // writes "J1" and "B"; C then replaces B; D enters the branch below.
                        if (string.IsNullOrEmpty(LastPosition) & !string.IsNullOrEmpty(Wpt.Via) && Wpt.Via != "DIRECT")
                        {
                            sb.Append("\n" + Wpt.Via);
                            sb.Append("\n" + Wpt.Identifier);
                            LastPosition = Wpt.Via;
                        }
                        else if (Wpt.Via != "DIRECT" && (Wpt.Via ?? "") == (LastPosition ?? ""))
                        {
                            // The waypoint continues the airway already written, so the previous
                            // identifier is swapped for this one. Only the last fix of each airway
                            // run stays in the file. Only the last occurrence of LastName, the
                            // line just written, is replaced.
                            sb.Replace(LastName, Wpt.Identifier, sb.ToString().LastIndexOf(LastName), LastName.Length);
                        }
                        else if (Wpt.Via != "DIRECT")
                        {
                            // A different airway begins. Before its lines are written, the
                            // previous run's final fix (LastWaypoint) gets its coordinates on the
                            // line already written.
                            if ((Wpt.Via ?? "") != (LastPosition ?? ""))
                            {
                                if (!string.IsNullOrEmpty(AdditionalWaypointInfo) & ExportLatLon)
                                {
                                    sb.Append(" " + ToGTN_GFPLatLonString(LastWaypoint));
                                }
                                sb.Append("\n" + Wpt.Via);
                                sb.Append("\n" + Wpt.Identifier);
                                LastPosition = Wpt.Via;
                            }
                        }

                        // Recorded for every airway waypoint, so the replacement branch can find
                        // this identifier on the next step.
                        LastName = Wpt.Identifier;
                        LastWaypoint = Wpt;
                    }
                }
                i++;
            }
            if (ExportLatLon)
            {
                // After the loop, the coordinates of the last airway waypoint are appended to the
                // final line when that line is its airway fix; a final direct line already has its own.
                AdditionalWaypointInfo = !string.IsNullOrEmpty(LastPosition) ? ToGTN_GFPLatLonString(LastWaypoint) : "";
            }
            // When ExportLatLon is false this is still empty, so nothing is added.
            if (!string.IsNullOrEmpty(AdditionalWaypointInfo))
                sb.Append(" " + AdditionalWaypointInfo);

            // The destination is shortened by the same leading-"K" rule as the first waypoint.
            string LastWaypointIdentifier = DestinationAirportICAO;

            if (Helper.StringContainsOneOf(LastWaypointIdentifier, new List<string>() { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" }))
            {
                if (LastWaypointIdentifier.StartsWith("K"))
                    LastWaypointIdentifier = LastWaypointIdentifier.Remove(0, 1);
            }

            // With a STAR the destination line is tagged "AA"; without one it is tagged "1".
            if (ActiveSTAR != null)
                sb.Append("\nAA\n" + LastWaypointIdentifier);
            else
                sb.Append("\n1\n" + LastWaypointIdentifier);

            if (ActiveSTAR != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    sb.Append("\nSTA " + ActiveSTAR.Name);
                    if (!string.IsNullOrEmpty(ActiveSTAR.ActiveTransitionName))
                    {
                        sb.Append("\n" + ActiveSTAR.ActiveTransitionName);
                    }
                    // An empty runway name, or "ALL", writes no runway line.
                    if (!string.IsNullOrEmpty(ActiveSTAR.ActiveRunwayName))
                        if (ActiveSTAR.ActiveRunwayName != "ALL")
                        {
                            sb.Append("\nRW" + ActiveSTAR.ActiveRunwayName.Replace("RWY", ""));
                            if (Information.IsNumeric(sb.ToString().Last()))
                                sb.Append("A");
                            // A line break is only added here when a STAR runway line was written.
                            // Otherwise the "APP" line below starts its own.
                            sb.AppendLine();
                        }
                }
            }

            if (ActiveApproach != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    // sb already holds at least the destination line, so indexing its last
                    // character is valid. The check avoids a blank line after the STAR runway's
                    // AppendLine.
                    sb.Append((sb[sb.Length - 1] == '\n' ? "" : "\n") + "APP");
                    // Approach types not listed here append nothing, so "APP" is followed directly
                    // by the runway.
                    switch (ActiveApproach.Type)
                    {
                        case P2AEnums.ApproachType.ILS:
                            {
                                sb.Append("ILS"); break;
                            }

                        case P2AEnums.ApproachType.Localizer_Backcourse:
                            {
                                sb.Append("BKC"); break;
                            }

                        case P2AEnums.ApproachType.VOR_DME:
                            {
                                sb.Append("VDM"); break;
                            }

                        case P2AEnums.ApproachType.GPS:
                            {
                                sb.Append("GPS"); break;
                            }

                        case P2AEnums.ApproachType.LocalizerOnly:
                            {
                                sb.Append("LOC"); break;
                            }

                        case P2AEnums.ApproachType.NDB:
                            {
                                sb.Append("NDB"); break;
                            }

                        case P2AEnums.ApproachType.NDB_DME:
                            {
                                sb.Append("NBD"); break;
                            }

                        case P2AEnums.ApproachType.RNAV:
                            {
                                sb.Append("RNV"); break;
                            }

                        case P2AEnums.ApproachType.VORTAC:
                            {
                                sb.Append("VTC"); break;
                            }

                        case P2AEnums.ApproachType.TACAN:
                            {
                                sb.Append("TAC"); break;
                            }

                        case P2AEnums.ApproachType.VOR:
                            {
                                sb.Append("VOR"); break;
                            }
                    }

                    // For example, ILS with RwyName "RWY09" yields "APPILS09".
                    sb.Append(ActiveApproach.RwyName.Replace("RWY", ""));

                    if (!string.IsNullOrEmpty(ActiveApproach.ActiveTransitionName))
                    {
                        sb.Append("\n" + ActiveApproach.ActiveTransitionName);
                    }
                }
            }

            // The file is written only after the whole text has been built, so an exception above
            // leaves no partial file.
            using (var sw = new System.IO.StreamWriter(FilePath))
            {
                sw.Write(sb.ToString());
                sw.Close();
            }

            // Every export method in this file announces the same phrase with the file name
            // appended.
            Speech.SpeechExchangeMgr.PublishPhrase("Exported Aerosoft FP file to file" + " " + System.IO.Path.GetFileName(FilePath) + " .",
                      "", Speech.SpeechExchangeEventType.PublishInfo);
        }

        /// <summary>
        /// Writes one "KEY value" line per field. An absent field keeps its trailing space, for
        /// example "SID ".
        /// </summary>
        public void ExportToAerosoftAirbus_FLP(string Filepath)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.AppendLine("FLIGHTPLAN");

            sb.AppendLine("FS2Crew Aerosoft Airbus: FP Name:" + " " + Name);


            sb.AppendLine("DEPARTURE" + " " + DepartureAirportICAO);
            sb.AppendLine("ARRIVAL" + " " + DestinationAirportICAO);

            if (ActiveSID == null)
            {
                sb.AppendLine("SID" + " ");
            }
            else
            {
                // Departure ICAO plus runway number, for example "EDDF" and "RWY25C" give "SID
                // EDDF25C".
                sb.AppendLine("SID" + " " + DepartureAirportICAO + ActiveSID.ActiveRunwayName.Replace("RWY", ""));
            }
            if (ActiveApproach == null)
            {
                sb.AppendLine("STAR" + " ");
                sb.AppendLine("TYPE" + " ");
            }
            else
            {
                // STAR and TYPE are taken from ActiveApproach, while APPTRANS below comes from
                // ActiveSTAR.Name.
                sb.AppendLine("STAR" + " " + DestinationAirportICAO + ActiveApproach.RwyName.Replace("RWY", ""));
                sb.AppendLine("TYPE" + " " + ActiveApproach.TypeStr + ActiveApproach.RwyName.Replace("RWY", ""));
            }
            if (ActiveSID == null)
            {
                sb.AppendLine("SIDTRANS" + " ");
            }
            else
            {
                sb.AppendLine("SIDTRANS" + " " + ActiveSID.Name);
            }
            if (ActiveSTAR == null)
            {
                sb.AppendLine("APPTRANS" + " ");
            }
            else
            {
                sb.AppendLine("APPTRANS" + " " + ActiveSTAR.Name);
            }

            // Empty when there is no approach or the approach has no active transition.
            if (ActiveApproach == null || ActiveApproach.ActiveTransition == null)
            {
                sb.AppendLine("STAR_TRANS" + " ");
            }
            else
            {
                sb.AppendLine("STAR_TRANS" + " " + ActiveApproach.ActiveTransitionName);
            }

            // Placeholder "_____" waypoints are skipped without using up a number. Each kept
            // waypoint writes a VIA line and a LATLON line with the same index.
            int i = 1;
            foreach (Wpt item in route.Wpts)
            {
                if (!(item.Identifier == "_____"))
                {
                    sb.AppendLine("ROUTE" + " " + i.ToString() + " " + "VIA" + " " + item.FltFactorShortIdentifier);
                    sb.AppendLine("ROUTE" + " " + i.ToString() + " " + "LATLON" + " " + item.Position.Latitude.ToString() + " " + item.Position.Longitude.ToString());
                    i += 1;
                }
            }

            using (var sw = new System.IO.StreamWriter(Filepath))
            {
                sw.Write(sb.ToString());
                sw.Close();
            }

            Speech.SpeechExchangeMgr.PublishPhrase("Exported Aerosoft FP file to file" + " " + System.IO.Path.GetFileName(Filepath) + " .",
                      "", Speech.SpeechExchangeEventType.PublishInfo);
        }

        /// <summary>
        /// Each written entry is a triple sharing one index: the airway (or DCT), the fix it starts
        /// from and the fix it reaches. For example, A then B via UL9 gives "ROUTE 1 VIA UL9",
        /// "ROUTE 1 FIX A", "ROUTE 1 ICAO B".
        /// </summary>
        public void ExportToFlightFactor_FLP(string Filepath)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.AppendLine("FLIGHTPLAN");
            sb.AppendLine("DEPARTURE" + " " + DepartureAirportICAO);
            sb.AppendLine("ARRIVAL" + " " + DestinationAirportICAO);

            int i = 1;
            foreach (Wpt wpt in route.Wpts)
            {
                if (!(wpt.Identifier == "_____"))
                {
                    // A missing PreviousWaypoint is set to the list predecessor, and this change
                    // stays on the route's Wpt. The waypoint at index 0 gets none, so it is never
                    // an entry of its own and appears only as the FIX of the next one.
                    if (wpt.PreviousWaypoint == null)
                    {
                        if (route.Wpts.IndexOf(wpt) > 0)
                        {
                            int prevIdx = route.Wpts.IndexOf(wpt);
                            wpt.PreviousWaypoint = route.Wpts[prevIdx - 1];
                        }
                    }
                    if (wpt.PreviousWaypoint != null)
                    {
                        // Waypoints named "User Defined…" are not exported as entries.
                        if (!wpt.Identifier.StartsWith("User Defined"))
                        {
                            if (wpt.Identifier != "_____")
                            {
                                // Legs whose airway name contains "MISS" or "HOLD" are written as
                                // DCT, just like direct legs.
                                if (wpt.Via == "DIRECT" | (wpt.Via ?? "").Contains("MISS") | (wpt.Via ?? "").Contains("HOLD"))
                                {
                                    sb.AppendLine("ROUTE" + " " + i.ToString() + " " + "DCT");
                                }
                                else
                                {
                                    sb.AppendLine("ROUTE" + " " + i.ToString() + " " + "VIA" + " " + wpt.Via);
                                }
                                // If the predecessor is a placeholder, the fix before it is used
                                // instead. If that one is null too, no FIX line is written.
                                if (wpt.PreviousWaypoint.Identifier != "_____")
                                {
                                    sb.AppendLine("ROUTE" + " " + i.ToString() + " " + "FIX" + " " + wpt.PreviousWaypoint.Identifier);
                                }
                                else if (wpt.PreviousWaypoint.PreviousWaypoint != null)
                                {
                                    sb.AppendLine("ROUTE" + " " + i.ToString() + " " + "FIX" + " " + wpt.PreviousWaypoint.PreviousWaypoint.Identifier);
                                }

                                sb.AppendLine("ROUTE" + " " + i.ToString() + " " + "ICAO" + " " + wpt.Identifier);

                                // The index advances only when an entry was written, so numbering
                                // stays contiguous.
                                i += 1;
                            }
                        }
                    }
                }
            }

            using (var sw = new System.IO.StreamWriter(Filepath))
            {
                sw.Write(sb.ToString());
                sw.Close();
            }

            Speech.SpeechExchangeMgr.PublishPhrase("Exported Aerosoft FP file to file" + " " + System.IO.Path.GetFileName(Filepath) + " .",
                      "", Speech.SpeechExchangeEventType.PublishInfo);
        }

        /// <summary>
        /// Exports the Flightplan to the UFMC file format.
        /// </summary>
        public void ExportToUFMCFormat(string FilePath)
        {
            // With fewer than two DisplayRoute entries the method returns without writing a file
            // or announcing anything.
            if (DisplayRoute.Count < 2)
            {
                return;
            }

            // The token list always starts with the departure and destination ICAO codes.
            var Waypoints = new List<string>() { DepartureAirportICAO, DestinationAirportICAO };

            // SID tokens are added only when the SID has a name. The transition is added when
            // ActiveTransition is set.
            if (ActiveSID != null)
            {
                if (!string.IsNullOrEmpty(ActiveSID.Name))
                {
                    Waypoints.Add(ActiveSID.Name);
                    if (ActiveSID.ActiveTransition != null)
                    {
                        Waypoints.Add(ActiveSID.ActiveTransitionName);
                    }
                }
            }

            string LastVia = "";

            // WaypointsList refers to route.Wpts itself, not a copy; the loop below only reads it.
            var WaypointsList = route.Wpts;

            int i;
            for (i = 0; i < WaypointsList.Count(); i++)
            {
                Wpt wpt = WaypointsList[i];
                // A direct leg adds two tokens, "DIRECT" and the identifier. A waypoint with an
                // empty Via adds nothing.
                if (wpt.Via == "DIRECT")
                {
                    Waypoints.Add("DIRECT");
                    Waypoints.Add(wpt.Identifier.Trim());
                }
                else if (!string.IsNullOrEmpty(wpt.Via))
                {
                    // Starts a new airway run. The inner loop consumes the whole run and writes
                    // only its airway and its final fix.
                    if (string.IsNullOrEmpty(LastVia) || (wpt.Via ?? "") != (LastVia ?? ""))
                    {
                        Waypoints.Add(wpt.Via.Trim());
                        LastVia = wpt.Via.Trim();

                        // Moves i forward to the first waypoint on a different airway, or stops at
                        // the last index.
                        while ((WaypointsList[i].Via ?? "") == (LastVia ?? "") && i < WaypointsList.Count() - 1)
                        {
                            i += 1;
                        }

                        // Unless the run reaches the end of the list, i has gone one step past the
                        // run, so it steps back to the run's last fix. The for loop's i++ then
                        // lands on the next run. Trace for A direct, B J1, C J1, D J2: the tokens
                        // are DIRECT, A, J1, C, J2, D. For D, i stops at index 3, the last index,
                        // and is not decremented.
                        if (!(i == WaypointsList.Count() - 1 && (WaypointsList[i].Via ?? "") == (LastVia ?? "")))
                        {
                            i -= 1;
                        }

                        Waypoints.Add(WaypointsList[i].Identifier.Trim());
                    }
                }
            }

            if (ActiveSTAR != null)
            {
                // A transition that is already the last token is not repeated. Otherwise it is
                // reached by a DIRECT.
                if (!string.IsNullOrEmpty(ActiveSTAR.ActiveTransitionName) && Waypoints.Last() != ActiveSTAR.ActiveTransitionName)
                {
                    Waypoints.Add("DIRECT");
                    Waypoints.Add(ActiveSTAR.ActiveTransitionName);
                }

                Waypoints.Add(ActiveSTAR.Name);
                // The runway name is added as stored, without removing "RWY".
                Waypoints.Add(ActiveSTAR.ActiveRunwayName);
            }

            var WaypointsFile = new System.Text.StringBuilder();

            // Each token goes on its own line, followed by the fixed "99999 0" closing line.
            foreach (var wpt in Waypoints)
            {
                WaypointsFile.AppendLine(wpt);
            }
            WaypointsFile.AppendLine("99999 0");

            using (var sw = new System.IO.StreamWriter(FilePath))
            {
                sw.Write(WaypointsFile.ToString());
                sw.Close();
            }

            Speech.SpeechExchangeMgr.PublishPhrase("Exported Aerosoft FP file to file" + " " + System.IO.Path.GetFileName(FilePath) + " .",
                      "", Speech.SpeechExchangeEventType.PublishInfo);
        }
    }
}
