/*
 * Writes the active flight plan to a file in one of three text formats: a Garmin GTN .gfp route
 * string, or one of two keyed .flp layouts. Each method builds the whole text in a StringBuilder,
 * writes it to the given path with a StreamWriter, and then publishes a spoken info phrase through
 * SpeechExchangeMgr. All three read the same plan state: ActiveSID, ActiveSTAR, ActiveApproach,
 * the airport ICAO codes and Route.Wpts. The GTN export copies and filters the waypoint list
 * before walking it. The FlightFactor export can set PreviousWaypoint on the route's own
 * waypoints.
 */
using Microsoft.VisualBasic;
using P2ADataLinq;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        public void ExportToGTN_GFP(string FilePath, bool ExportLatLon = false)
        {
            // The departure record starts with "A" when a SID is active and with "D" otherwise, so
            // the first letter depends only on ActiveSID.
            StringBuilder gfpExport = new StringBuilder();

            //Airway
            if (ActiveSID != null)
                gfpExport.Append("A ");
            else
                gfpExport.Append("E ");

            // The departure ident comes from the first DisplayRoute entry, so DisplayRoute must
            // hold at least one item.
            string newDepIdent = DisplayRoute[0].Identifier;

            // When the helper finds one of these runway or helipad markers in the ident and the
            // ident starts with "R", only that first character is dropped.
            if (Helper.StringContainsOneOf(newDepIdent, new List<string>() { "RW", "RWY", "RUNWAY", "HELIPAD", "HELI", "VTOL", "VTOLAP", "FATO", "HEL"}))
            {
                if (newDepIdent.StartsWith("R"))
                    newDepIdent = newDepIdent.Remove(0, 1);
            }

            // Anything from the first colon on is cut off, so "KSEA:RW16" is written as "KSEA".
            if (newDepIdent.Contains(":"))
                newDepIdent = newDepIdent.Substring(0, newDepIdent.IndexOf(":")).Trim();

            gfpExport.Append(newDepIdent);

            if (ActiveSID != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    gfpExport.Append(" " + ActiveSID.Name);

                    if (!string.IsNullOrEmpty(ActiveSID.ActiveTransitionName))
                        gfpExport.Append(" " + ActiveSID.ActiveTransitionName);

                    // The runway loses its "RW" text; when the builder's last character counts as
                    // numeric, an "R" is added, so "RW16" is written as "16R" while "RW16L" stays
                    // "16L".
                    gfpExport.Append(" " + ActiveSID.ActiveRunwayName.Replace("RW", ""));

                    if (Information.IsNumeric(gfpExport.ToString().Last()))
                    {
                        gfpExport.Append("R");
                    }
                }
            }

            //Filter Route
            string curAirway = "";
            // These hold the state of the current output line: the airway being collapsed, the
            // last exit fix and its coordinates, and the last airway fix, whose coordinates close
            // the route text.
            string prevWaypoint = "";
            string prevWaypointAirway = "";
            string prevWaypointLatLon = "";

            Wpt endRoutePoint = null;

            // The copy lets RemoveAll drop NAT markers, empty idents and the other placeholder
            // entries without changing Route.Wpts; the waypoint objects themselves are still
            // shared.
            List<Wpt> newFltRoute = new List<Wpt>(Route.Wpts);

            //reomove all route waypoints not needed.
            int xCount = newFltRoute.RemoveAll(c => 
                c.Identifier.Trim() == "NAT" ||
                c.Identifier.Contains("oject to N") ||
                c.Identifier == "" ||
                c.Identifier.Contains("fm stor") ||
                c.Identifier == "independ_lat" ||
                c.Identifier == "independ_lon"
                );

            //end filter

            if (newFltRoute.Count() > 0)
            {
                //Export first route point
                if (ExportLatLon)
                    prevWaypointLatLon = FormatGPXPoint(newFltRoute[0]);

                // Coordinates follow the first point only when ExportLatLon is set, a second point
                // exists and that point is not reached by airway.
                gfpExport.Append("\r\nD " + newFltRoute[0].Identifier + ((newFltRoute.Count > 1 && newFltRoute[1].ViaType != RouteVia.viaAirway && !string.IsNullOrEmpty(prevWaypointLatLon))? " " + prevWaypointLatLon : ""));
            }

            //export rest of route points
            for (int i = 1; i < newFltRoute.Count(); i++)
            {
                Wpt curWpt = newFltRoute[i];

                // A user-defined point is written as a bare coordinate line and leaves the airway
                // state untouched, so a following leg on the same airway still collapses into the
                // earlier run.
                if (curWpt.Type == WptType.UserDefined)
                {
                    gfpExport.Append("\r\nD " + FormatGPXPoint(curWpt));
                    continue;
                }

                if (ExportLatLon)
                    prevWaypointLatLon = FormatGPXPoint(curWpt);

                // A direct leg always opens a new "D" line and ends any airway run, so the next
                // airway leg starts a new run on that line.
                if (curWpt.Via == "DCT")
                {
                    if (ExportLatLon)
                    {
                        // When the text still ends with the last airway exit fix, that fix's
                        // coordinates are added before the line break.
                        if (gfpExport.ToString().EndsWith(prevWaypoint))
                            gfpExport.Append(" " + prevWaypointAirway);
                    }
                    
                    gfpExport.Append("\r\nD " + curWpt.Identifier + (!string.IsNullOrEmpty(prevWaypointLatLon)? " " + prevWaypointLatLon : ""));
                    curAirway = "";
                    endRoutePoint = null;
                }
                else
                {
                    // This handles the first airway leg after a "D" line. For example, "D ABC"
                    // followed by DEF via J5 becomes "D ABC J5 DEF".
                    if (string.IsNullOrEmpty(curAirway))
                    {
                        if (!string.IsNullOrEmpty(curWpt.Via))
                        {
                            if (curWpt.Via != "DCT")
                            {
                                gfpExport.Append(" " + curWpt.viaName);
                                gfpExport.Append(" " + curWpt.Identifier);
                                curAirway = curWpt.viaName;
                                prevWaypoint = curWpt.Identifier;
                                prevWaypointAirway = FormatGPXPoint(curWpt);
                                endRoutePoint = curWpt;
                                continue;
                            }
                        }

                    }
                        

                    if (curWpt.Via != "DCT" && (curWpt.viaName ?? "") == (curAirway ?? ""))
                    {
                        // A run of legs on the same airway collapses to its last fix: the previous
                        // exit fix's text is replaced by the current one. For example, "J5 ABC"
                        // followed by DEF on J5 becomes "J5 DEF". Only the last occurrence in
                        // the builder is replaced.
                        int prevIdx = gfpExport.ToString().LastIndexOf(" " + prevWaypoint);
                        if (prevIdx >= 0)
                            gfpExport.Replace(prevWaypoint, curWpt.Identifier, prevIdx + 1, prevWaypoint.Length);
                    }
                    else if (curWpt.Via != "DCT" && (curWpt.viaName ?? "") != (curAirway ?? ""))
                    {
                        gfpExport.Append(" " + curWpt.viaName);
                        gfpExport.Append(" " + curWpt.Identifier);
                        curAirway = curWpt.viaName;
                    }
                    
                    // These are updated after both the collapse and the airway-change branches, so
                    // the next collapse replaces this fix.
                    prevWaypoint = curWpt.Identifier;
                    prevWaypointAirway = FormatGPXPoint(curWpt);
                    endRoutePoint = curWpt;
                }
            }

            // When the last leg is direct, endRoutePoint is null and nothing is appended; without
            // ExportLatLon the value stays empty.
            if (ExportLatLon)
                prevWaypointLatLon = endRoutePoint != null ? FormatGPXPoint(endRoutePoint) : "";

            if (!string.IsNullOrEmpty(prevWaypointLatLon))
                gfpExport.Append(" " + prevWaypointLatLon);
            //end Filter route

            //Destination Airport

            string newDestIdent = DestinationAirportICAO;

            if (Helper.StringContainsOneOf(newDestIdent, new List<string>() { "RW", "RWY", "RUNWAY", "HELIPAD", "HELI", "VTOL", "VTOLAP", "FATO", "HEL" }))
            {
                if (newDestIdent.StartsWith("R"))
                    newDestIdent = newDestIdent.Remove(0, 1);
            }

            // The destination line starts with "A" when a STAR is active and with "D" otherwise,
            // mirroring the departure record.
            if (ActiveSTAR != null)
                gfpExport.Append("\r\nA " + newDestIdent);
            else
                gfpExport.Append("\r\nD " + newDestIdent);
            //End Dest Airport code


            if (ActiveSTAR != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    gfpExport.Append(" " + ActiveSTAR.Name);

                    if (!string.IsNullOrEmpty(ActiveSTAR.ActiveTransitionName))
                        gfpExport.Append(" " + ActiveSTAR.ActiveTransitionName);

                    if (!string.IsNullOrEmpty(ActiveSTAR.ActiveRunwayName))
                    {
                        // A runway of "ALL" writes neither a runway nor VECTOR. Otherwise "RW16"
                        // becomes " RW16R VECTOR" through the same trailing-digit rule as the SID.
                        if (ActiveSTAR.ActiveRunwayName != "ALL")
                        {
                            gfpExport.Append(" RW" + ActiveSTAR.ActiveRunwayName.Replace("RW", ""));

                            if (Information.IsNumeric(gfpExport.ToString().Last()))
                            {
                                gfpExport.Append("R");
                            }

                            gfpExport.Append(" VECTOR");
                        }
                    }
                }
            }

            if (ActiveApproach != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    // After " I", a two-letter type code is written and the runway digits follow
                    // it with no space, so an ILS to RW16 gives " I IL16". Types not listed get no
                    // code, so they give " I16". VOR and VORTAC both map to "VV".
                    gfpExport.Append(" I");

                    switch (ActiveApproach.Type)
                    {
                        case ApproachType.ILS:
                            gfpExport.Append(" IL");
                            break;

                        case ApproachType.Localizer_Backcourse:
                            gfpExport.Append(" IB");
                            break;

                        case ApproachType.VOR_DME:
                            gfpExport.Append(" VD");
                            break;

                        case ApproachType.GPS:
                            gfpExport.Append(" GP");
                            break;

                        case ApproachType.LocalizerOnly:
                            gfpExport.Append(" IO");
                            break;

                        case ApproachType.NDB:
                            gfpExport.Append(" ND");
                            break;

                        case ApproachType.NDB_DME:
                            gfpExport.Append(" ML");
                            break;

                        case ApproachType.RNAV:
                            gfpExport.Append(" RV");
                            break;

                        case ApproachType.VORTAC:
                            gfpExport.Append(" VV");
                            break;

                        case ApproachType.TACAN:
                            gfpExport.Append(" VT");
                            break;

                        case ApproachType.VOR:
                            gfpExport.Append(" VV");
                            break;
                    }

                    gfpExport.Append(ActiveApproach.RwyName.Replace("RW", ""));

                    if (!string.IsNullOrEmpty(ActiveApproach.ActiveTransitionName))
                        gfpExport.Append(" " + ActiveApproach.ActiveTransitionName);
                }
            }

            // The StreamWriter overwrites any existing file. If writing throws, no announcement is
            // published.
            using (StreamWriter sw = new StreamWriter(FilePath))
            {
                sw.Write(gfpExport.ToString());
                sw.Close();
            }

            SpeechExchangeMgr.PublishPhrase("GTN Flight Plan Export: " + Path.GetFileName(FilePath) + " Exported", "", SpeechExchangeEventType.PublishInfo);
        }

        #region Export
        public void ExportToAerosoftAirbus_FLP(string Filepath)
        {
            StringBuilder flpExport = new StringBuilder();

            // Each setting is written as a bracketed key on its own line after the "#0" header,
            // and an empty key is still written when its procedure is missing.
            flpExport.AppendLine("#0");

            flpExport.AppendLine(" [TITLE] " + Name);

            flpExport.AppendLine(" [ORIGIN] " + DepartureAirportICAO);

            flpExport.AppendLine(" [DEST] " + DestinationAirportICAO);

            if (ActiveSID == null)
            {
                flpExport.AppendLine(" [RUNWAY] ");
            }
            else
            {
                // The runway is the departure ICAO followed by the runway without "RW", for
                // example "KSEA16L".
                flpExport.AppendLine(" [RUNWAY] " + DepartureAirportICAO + ActiveSID.ActiveRunwayName.Replace("RW", ""));
            }

            if (ActiveApproach == null)
            {
                flpExport.AppendLine(" [APP_RUNWAY] ");
                flpExport.AppendLine(" [APP_TYPE] ");
            }
            else
            {
                flpExport.AppendLine(" [APP_RUNWAY] " + DestinationAirportICAO + ActiveApproach.RwyName.Replace("RW", ""));
                // The approach type is TypeStr joined directly to the runway digits.
                flpExport.AppendLine(" [APP_TYPE] " + ActiveApproach.TypeStr + ActiveApproach.RwyName.Replace("RW", ""));
            }

            if (ActiveSID == null)
            {
                flpExport.AppendLine(" [SID] ");
            }
            else
            {
                flpExport.AppendLine(" [SID] " + ActiveSID.Name);
            }

            if (ActiveSTAR == null)
            {
                flpExport.AppendLine(" [STAR] ");
            }
            else
            {
                flpExport.AppendLine(" [STAR] " + ActiveSTAR.Name);
            }

            // The transition line needs both an approach and a transition object, but it writes
            // the transition's name.
            if (ActiveApproach == null || ActiveApproach.ActiveTransition == null)
            {
                flpExport.AppendLine(" [APP_TRANS] ");
            }
            else
            {
                flpExport.AppendLine(" [APP_TRANS] " + ActiveApproach.ActiveTransitionName);
            }

            // The counter rises only for waypoints that are written, so skipping NAT entries
            // leaves no gaps in the [N1], [N2] numbering.
            int N1 = 1;

            foreach (Wpt aWpt in Route.Wpts)
            {
                if (aWpt.Identifier == "NAT")
                    continue;

                flpExport.AppendLine(" [N" + N1.ToString() + "] " + aWpt.FltFactorShortIdentifier);
                // Invariant culture keeps "." as the decimal separator on any system locale.
                flpExport.AppendLine(" [N" + N1.ToString() + "_POS] " + aWpt.Position.Latitude.ToString(CultureInfo.InvariantCulture) + "," + aWpt.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                N1++;
            }

            using (StreamWriter sw = new StreamWriter(Filepath))
            {
                sw.Write(flpExport.ToString());
                sw.Close();
            }

            // This export announces itself with the same GTN phrase as the .gfp export.
            SpeechExchangeMgr.PublishPhrase("GTN Flight Plan Export: " + Path.GetFileName(Filepath) + " Exported", "", SpeechExchangeEventType.PublishInfo);
        }

        public void ExportToFlightFactor_FLP(string Filepath)
        {
            StringBuilder flpExport = new StringBuilder();

            flpExport.AppendLine("#0");

            flpExport.AppendLine(" [ORIGIN] " + DepartureAirportICAO);

            flpExport.AppendLine(" [DEST] " + DestinationAirportICAO);

            // Each exported leg writes three lines under one [Nn] key, in the order airway or
            // "POINT", from fix, to fix.
            int N1 = 1;

            foreach (Wpt aWpt in Route.Wpts)
            {
                if (aWpt.Identifier == "NAT")
                    continue;

                // A waypoint with no previous link gets its list neighbour assigned. This change
                // stays on the route's waypoint, and the neighbour may be a NAT entry. The first
                // waypoint never gets one and is never written as a leg.
                if (aWpt.PreviousWaypoint == null)
                {
                    if (Route.Wpts.IndexOf(aWpt) > 0)
                    {
                        int idx = Route.Wpts.IndexOf(aWpt);

                        aWpt.PreviousWaypoint = Route.Wpts[idx - 1];
                    }
                }

                if (aWpt.PreviousWaypoint != null)
                {
                    // Waypoints whose ident starts with "LAT" are skipped and produce no leg.
                    if (!aWpt.Identifier.StartsWith("LAT"))
                    {
                        if (aWpt.Identifier != "NAT")
                        {
                            // Direct legs and vias containing "POINT" or "POS" are written as
                            // "POINT"; any other via, such as "J5", is written as it is.
                            if (aWpt.Via == "DCT" || (aWpt.Via ?? "").Contains("POINT") || (aWpt.Via ?? "").Contains("POS"))
                            {
                                flpExport.AppendLine(" [N" + N1.ToString() + "] " + "POINT");
                            }
                            else
                            {
                                flpExport.AppendLine(" [N" + N1.ToString() + "] " + aWpt.Via);
                            }

                            // A NAT predecessor is replaced by the waypoint before it. When that
                            // one is also missing, the from line is left out, and the leg then has
                            // two lines.
                            if (aWpt.PreviousWaypoint.Identifier != "NAT")
                                flpExport.AppendLine(" [N" + N1.ToString() + "] " + aWpt.PreviousWaypoint.Identifier);
                            else if (aWpt.PreviousWaypoint.PreviousWaypoint != null)
                                flpExport.AppendLine(" [N" + N1.ToString() + "] " + aWpt.PreviousWaypoint.PreviousWaypoint.Identifier);

                            flpExport.AppendLine(" [N" + N1.ToString() + "] " + aWpt.Identifier);
                            N1++;
                        }
                    }
                }
            }

            using (StreamWriter sw = new StreamWriter(Filepath))
            {
                sw.Write(flpExport.ToString());
                sw.Close();
            }

            // The announcement is published only after the file has been written.
            SpeechExchangeMgr.PublishPhrase("GTN Flight Plan Export: " + Path.GetFileName(Filepath) + " Exported", "", SpeechExchangeEventType.PublishInfo);
        }
        #endregion
    }
}
