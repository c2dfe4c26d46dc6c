/*
 * Writes the current flight plan out as text route files in two formats, and picks an unused
 * numbered plan name. Each export reads the plan's shared state: Route.Wpts or DisplayRoute, the
 * active SID and STAR, the departure and destination airports, and AppSettings. It builds the
 * whole file in a StringBuilder, writes it in one go over any existing file at the path, and then
 * publishes an info phrase through SpeechExchangeMgr. If the write throws, the phrase is never
 * published. Waypoints with the identifier HMSND are left out of both route bodies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.VisualBasic;
using P2ADataLinq;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using P2ADataLinq.Utilities;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Builds the PMDG route text in this order: a cycle header, the leg count, the departure
        /// airport record, an optional SID exit record, one record per route waypoint, and the
        /// destination airport record. Each position is the PositionToPMDGPosition string followed
        /// by a slash and an elevation or TargetAltitude.
        /// </summary>
        public void ExportToPMDG_Rte_File(string FilePath)
        {
            StringBuilder TextLine = new StringBuilder();

            TextLine.AppendLine("I1 ASLW CYCLE " + AppSettings.AIRACCycle);
            TextLine.AppendLine("");

            // The count starts at the route waypoints plus the two airports, and drops by one if
            // any waypoint has Via "initial". Example: 5 route waypoints, one of them via initial,
            // and a SID ending at a fix other than the first route waypoint give 5 + 2 - 1 + 1 =
            // 7, before the STAR rule below.
            int LegsCount = Route.Wpts.Count + 2;
            if (Route.Wpts.FindIndex(x => x.Via == "initial") > -1) LegsCount--;
            if ((ActiveSID != null))
            {
                // The SID adds a leg only when its last named waypoint is not already the first
                // route waypoint, or when the route is empty; the SID block below is written under
                // the same condition, so the count and the body agree.
                if ((Route.Wpts.Count == 0) || (ActiveSID.NamedWpts.Last().Identifier != Route.Wpts.First().Identifier))
                    LegsCount++;
            }

            // The STAR adds one leg when its first named waypoint differs from the last route
            // waypoint, or when the route is empty.
            if ((ActiveSTAR != null))
            {
                if ((Route.Wpts.Count == 0) || (ActiveSTAR.NamedWpts.First().Identifier != Route.Wpts.Last().Identifier))
                    LegsCount++;
            }

            TextLine.AppendLine(LegsCount.ToString());
            TextLine.AppendLine("");

            TextLine.AppendLine(DepartureAirportICAO);
            TextLine.AppendLine("DIR");
            TextLine.AppendLine("START");
            // The departure record's position field is "A", the airport position, a slash and the
            // field elevation.
            TextLine.AppendLine("A" + PositionToPMDGPosition(DepartureAirport.Position) + "/" + DepartureAirport.Elevation);
            TextLine.AppendLine("APT");
            TextLine.AppendLine("DIR");
            TextLine.AppendLine("F    ----");
            TextLine.AppendLine("");

            // A second departure block repeats the field elevation on its own line.
            TextLine.AppendLine("DIR");
            TextLine.AppendLine(DepartureAirport.Elevation.ToString());
            TextLine.AppendLine("/");
            TextLine.AppendLine("*");
            TextLine.AppendLine("*");

            // Writes the SID's last named waypoint as a CF record, so the route continues from the
            // procedure exit. It is skipped when that waypoint already opens the route, which
            // avoids a duplicate record.
            if ((ActiveSID != null) && ((Route.Wpts.Count == 0) || (ActiveSID.NamedWpts.Last().Identifier != Route.Wpts.First().Identifier)))
            {
                Wpt wpt = ActiveSID.NamedWpts.Last();

                // The record names the first route waypoint's airway only if that waypoint is
                // reached via an airway and DataMgr.GetAirwayWpts lists the SID exit fix on it.
                // Otherwise the leg is DIRECT.
                string routeVia = "DIRECT";

                if (Route.Wpts.Count > 0)
                {
                    if (Route.Wpts.First().ViaType == RouteVia.viaAirway)
                    {
                        if (DataMgr.GetAirwayWpts(Route.Wpts.First().viaName).Any(x => x.Identifier == wpt.Identifier))
                        {
                            routeVia = Route.Wpts.First().viaName;
                        }
                    }
                }

                TextLine.AppendLine(wpt.Identifier);
                TextLine.AppendLine("CF");
                TextLine.AppendLine(routeVia);
                TextLine.AppendLine("A" + PositionToPMDGPosition(wpt.Position) + "/" +
                                    wpt.TargetAltitude);
                // Every waypoint record ends with four empty lines: three explicit ones plus the
                // bare AppendLine. The route records below use the same layout.
                TextLine.AppendLine("");
                TextLine.AppendLine("");
                TextLine.AppendLine("");
                TextLine.AppendLine();
            }

            for (int i = 0, loopTo = Route.Wpts.Count - 1; i <= loopTo; i++)
            {
                if (Route.Wpts[i].Identifier != "HMSND")
                {
                    var route = Route.Wpts[i];
                    // The via written on a record is the airway leading on to the next waypoint,
                    // not the one used to reach this one. Example: B followed by C via J80 writes
                    // J80 under B. The final waypoint gets DIRECT, and so does one whose successor
                    // has an empty Via or viaName.
                    string nextVia = "DIRECT";

                    if (i + 1 < Route.Wpts.Count)
                    {
                        if (!(string.IsNullOrEmpty(Route.Wpts[i + 1].Via)))
                        {
                            nextVia = Route.Wpts[i + 1].viaName;
                        }
                    }

                    if (string.IsNullOrEmpty(nextVia))
                    {
                        nextVia = "DIRECT";
                    }

                    TextLine.AppendLine(route.Identifier);

                    // Airport waypoints get APT in place of CF; every other type gets CF.
                    if ((route.Type == WptType.Airport))
                    {
                        TextLine.AppendLine("APT");
                    }
                    else
                    {
                        TextLine.AppendLine("CF");
                    }

                    TextLine.AppendLine(nextVia);
                    TextLine.AppendLine("A" + PositionToPMDGPosition(route.Position) + "/" +
                                        route.TargetAltitude);
                    TextLine.AppendLine("");
                    TextLine.AppendLine("");
                    TextLine.AppendLine("");
                    TextLine.AppendLine();
                }
            }

            // The destination record mirrors the departure record, with APT fields and the
            // destination elevation.
            TextLine.AppendLine(DestinationAirportICAO);
            TextLine.AppendLine("APT");
            TextLine.AppendLine("DIR");
            TextLine.AppendLine("A" + PositionToPMDGPosition(DestinationAirport.Position) + "/" + DestinationAirport.Elevation);
            TextLine.AppendLine("APT");
            TextLine.AppendLine("");
            TextLine.AppendLine("");
            TextLine.AppendLine("APT");
            TextLine.AppendLine(DestinationAirport.Elevation.ToString());
            TextLine.AppendLine("/");
            TextLine.AppendLine("*");
            TextLine.AppendLine("*");
            TextLine.AppendLine();

            // A StreamWriter built from a path alone overwrites an existing file and writes UTF-8
            // without a byte order mark.
            using (StreamWriter sw = new StreamWriter(FilePath))
            {
                sw.Write(TextLine.ToString());
                sw.Close();

            }
            SpeechExchangeMgr.PublishPhrase("ASLW: the flightplan has been exported.  The file - " + Path.GetFileName(FilePath) + " - is ready to import into the PMDG navigation system.", "",SpeechExchangeEventType.PublishInfo);
        }

        /// <summary>
        /// Returns a plan name made from baseIdentifier plus a two-digit suffix not yet present in
        /// names. The caller's list is sorted in place. Substring(8) reads each name after its
        /// first eight characters, so any name shorter than eight characters throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string NewFltPlanName(string baseIdentifier, List<string> names)
        {
            int appendix = 0;
            if (names.Count() > 0)
            {
                names.Sort();
                // Slot i is tried only when the i-th sorted name has a numeric suffix above zero,
                // as read by Conversion.Val. The first such slot missing from the list is appended
                // and ends the search. appendix counts the passes that did not break.
                for (int i = 1, loopTo = names.Count; i <= loopTo; i++)
                {
                    if (Conversion.Val(names[i - 1].Substring(8)) > 0d)
                    {
                        if (!names.Contains(baseIdentifier + i.ToString().PadLeft(2, '0')))
                        {
                            baseIdentifier += i.ToString().PadLeft(2, '0');
                            break;
                        }
                    }

                    appendix += 1;
                }
            }

            // Without a free numbered slot, an 8-character base gets the count of names checked as
            // its suffix, or the next number when that name is taken; a base of any other length
            // is returned unchanged.
            if (baseIdentifier.Length == 8)
            {
                // Example: base KJFKKLAX with names KJFKKLAX01 and KJFKKLAX02 finds both slots
                // taken, so appendix ends at 2. Because KJFKKLAX02 exists it becomes 3, giving
                // KJFKKLAX03. With KJFKKLAX01 and KJFKKLAX03 instead, slot 02 is free at i = 2,
                // giving KJFKKLAX02; the base is then ten characters long, so this block is
                // skipped.
                if (names.Contains(baseIdentifier + appendix.ToString().PadLeft(2, '0')))
                    appendix += 1;
                baseIdentifier += appendix.ToString().PadLeft(2, '0');
            }

            return baseIdentifier;
        }

        /// <summary>
        /// Builds the TFDi text in this order: header lines naming the airports and cruise
        /// altitude, one PPOS or RTE line per selected waypoint, a blank line, and the -66 trailer.
        /// </summary>
        public void ExporttoTFDiFile(string filePath)
        {
            StringBuilder TextLine = new StringBuilder();

            TextLine.AppendLine("I");
            TextLine.AppendLine("3 version");
            TextLine.AppendLine("ADEP " + DepartureAirportICAO + " " + "-- Departure Aerodrome");
            TextLine.AppendLine("ADES " + DestinationAirportICAO + " " + "-- Destination Aerodrome");
            TextLine.AppendLine("ALTN " + CruiseAltitude + " RFL" + " " + "Cruise Level");
            TextLine.AppendLine("NPTS");

            List<Wpt> wayPts = new List<Wpt>();

            // Both branches keep only isRouteWaypoint entries. With ExportSIDSTARWaypoints off,
            // any waypoint whose Via starts with SIDVIA, STARVIA, APPRVIA, RUNWAYVIA, MISSVIA,
            // STARDEST or APPRDEST is also dropped.
            if (AppSettings.ExportSIDSTARWaypoints)
                wayPts = DisplayRoute.Where(x => x.isRouteWaypoint && x.Identifier != "HMSND")
                    .ToList();
            else
                wayPts = DisplayRoute.Where(x => x.isRouteWaypoint && x.Identifier != "HMSND" && !(
                        x.Via.StartsWith("SIDVIA")
                        || x.Via.StartsWith("STARVIA")
                        || x.Via.StartsWith("APPRVIA")
                        || x.Via.StartsWith("RUNWAYVIA")
                        || x.Via.StartsWith("MISSVIA")
                        || x.Via.StartsWith("STARDEST")
                        || x.Via.StartsWith("APPRDEST")
                    ))
                    .ToList();

            foreach (var wPt in wayPts)
            {
                string waypointType = "";

                // Waypoints with Via "initial", and procedure waypoints when the setting is on,
                // become PPOS lines; all others become RTE lines. The single | evaluates both
                // operands.
                if ((wPt.Via == "initial") |
                    (AppSettings.ExportSIDSTARWaypoints && (wPt.Via.StartsWith("SIDVIA") ||
                                                            wPt.Via.StartsWith("STARVIA") ||
                                                            wPt.Via.StartsWith("APPRVIA") ||
                                                            wPt.Via.StartsWith("RUNWAYVIA") ||
                                                            wPt.Via.StartsWith("MISSVIA") ||
                                                            wPt.Via.StartsWith("STARDEST") ||
                                                            wPt.Via.StartsWith("APPRDEST"))))
                {
                    // A type not listed here leaves waypointType empty, so that waypoint writes no
                    // line.
                    switch (wPt.Type)
                    {
                        case WptType.Waypoint:
                        case WptType.Terminal_Waypoint:
                        case WptType.Named:
                        case WptType.UnNamed:
                        case WptType.ArcAnchor:
                        case WptType.TERPLeg:
                        {
                            waypointType = "FIX";
                            break;
                        }

                        case WptType.VOR:
                        case WptType.NDB:
                        case WptType.Terminal_NDB:
                        {
                            waypointType = "NAVAID";
                            break;
                        }

                        case WptType.Airport:
                        {
                            // The departure and destination airports keep an empty type and so
                            // produce no PPOS line; only other airports become Dynamic. The ?? ""
                            // makes a null identifier match a null ICAO code.
                            if ((wPt.Identifier ?? "") != (DepartureAirportICAO ?? ""))
                            {
                                if ((wPt.Identifier ?? "") != (DestinationAirportICAO ?? ""))
                                {
                                    waypointType = "Dynamic";
                                }
                            }

                            break;
                        }

                        case WptType.UserDefined:
                        {
                            waypointType = "LATLONG";
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(waypointType))
                    {
                        // Coordinates use InvariantCulture so the decimal separator is a period
                        // whatever the machine's culture.
                        TextLine.AppendLine("PPOS N" + " " + waypointType + " " + wPt.Identifier + " " +
                                            wPt.Position.Latitude.ToString(CultureInfo.InvariantCulture) + " " + wPt.Position.Longitude.ToString(CultureInfo.InvariantCulture) +
                                            " ; Current Position of Aircraft - " +
                                            "updated on Clicking Evaluate button ACT Wpt");
                    }
                }
                else
                {
                    // RTE lines always use the LATLONG type, whatever the waypoint's own type.
                    waypointType = "LATLONG";
                    string viaType = "";

                    // The airway kind comes from the first letter of Via: J, Q and U give "U" and
                    // all others, and an empty Via, give "V".
                    switch (wPt.Via.FirstOrDefault())
                    {
                        case var @case when @case == 'A':
                        case var case1 when case1 == 'T':
                        case var case2 when case2 == 'V':
                        {
                            viaType = "V";
                            break;
                        }
                        case var case3 when case3 == 'J':
                        case var case4 when case4 == 'Q':
                        case var case5 when case5 == 'U':
                        {
                            viaType = "U";
                            break;
                        }

                        default:
                        {
                            viaType = "V";
                            break;
                        }
                    }

                    // Each RTE line carries the type, the airway kind, the identifier, the
                    // invariant-culture latitude and longitude, the fixed 25000 and ADIZ ONLY
                    // fields, and the raw Via.
                    TextLine.AppendLine("RTE N" + " " + waypointType + " " + viaType + " " + wPt.Identifier + " " +
                                        wPt.Position.Latitude.ToString(CultureInfo.InvariantCulture) + " " + wPt.Position.Longitude.ToString(CultureInfo.InvariantCulture) + " " + "25000" + " " +
                                        "ADIZ ONLY" + " " + wPt.Via);
                }
            }

            TextLine.AppendLine("");
            TextLine.AppendLine("-66");
            // The append flag is false, so an existing file is replaced, and the text is encoded
            // in the Windows-1252 code page.
            using (StreamWriter sw = new StreamWriter(filePath, false, Encoding.GetEncoding(1252)))
            {
                sw.Write(TextLine.ToString());
                sw.Close();
            }
            // The phrase is published only after the file has been written and closed.
            SpeechExchangeMgr.PublishPhrase("ASLW: the flightplan has been exported.  The file - " + Path.GetFileName(filePath) + " - is ready to import into the PMDG navigation system.", "",SpeechExchangeEventType.PublishInfo);

        }
    }
}
