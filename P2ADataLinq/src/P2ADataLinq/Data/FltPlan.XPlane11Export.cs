/*
 * Builds a text flight-plan file from this plan in one StringBuilder and then writes it to disk.
 * Header lines come first: version, AIRAC cycle, departure and destination codes, runways, and any
 * SID, STAR and approach with their transitions. One line per route waypoint follows, between an
 * origin airport line and a destination airport line. The waypoints are cloned and some
 * consecutive repeats of an identifier are skipped. Each line's leading code comes from the
 * waypoint type or from a nav-fix lookup through DataMgr. Once all route lines exist, their count
 * is inserted ahead of them, the text is saved in Windows-1252, and an info phrase is published.
 */
using GMap.NET;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Overwrites FilePath, or creates it, with the exported plan. Reads SID, STAR and approach
        /// state and may call DestinationAirport.SetUpForArrival, but leaves the route's own
        /// waypoints unchanged.
        /// </summary>
        public void ExportToXPlane11FMSFile(string FilePath)
        {
            StringBuilder sb = new StringBuilder();
            // The three header lines always come first and in this order, before any
            // airport-specific handling.
            StringBuilder l1 = sb.AppendLine("1100 Version");
            StringBuilder l2 = sb.AppendLine("CYCLE " + AppSettings.AIRACCycle);
            StringBuilder l3 = sb.AppendLine("ADEP " + DepartureAirportICAO);
            string departureAirportID;
            List<Wpt> Wpts = new List<Wpt>();
            // Copies of the waypoints go into a separate list, so the loop below works on a fixed
            // snapshot of the route's order and leaves the route's own waypoints as they are.
            Wpts.AddRange(route.Wpts.Select(w => w.Clone()));
            // The result keeps the ICAO code except when Helper.StringContainsOneOf reports a
            // match and the code starts with K. Then the leading K is dropped, so "KSEA" becomes
            // "SEA". Every other branch keeps the code as it is.
            if (Helper.StringContainsOneOf(DepartureAirportICAO, new[] { "K", "C", "P", "TJ", "MX", "M", "TI", "N", "O", "PA", "PAQ", "TX" }.ToList()))
            {
                if (DepartureAirportICAO.StartsWith("K"))
                    departureAirportID = DepartureAirportICAO.Remove(0, 1);
                else
                    departureAirportID = DepartureAirportICAO;
            }
            else
                departureAirportID = DepartureAirportICAO;
            StringBuilder l4 = sb.AppendLine("ORIGIN " + departureAirportID);
            // With a SID, the runway comes from the SID's active runway. Without one, it comes
            // from the departure airport's IFR departure runway, which is read directly.
            if (ActiveSID is object)
            {
                sb.AppendLine("DEPRWY RW" + ActiveSID.ActiveRunwayName);
                StringBuilder l5 = sb.AppendLine("SID " + ActiveSID.Name);
                if (!string.IsNullOrEmpty(ActiveSID.ActiveTransitionName))
                {
                    // A SID transition is written only if some enroute segment's TransitionName
                    // starts with the active name. A prefix match is enough here, while the STAR
                    // check below needs an exact match.
                    if (ActiveSID.EnrouteSegs.Any(a => a.TransitionName.StartsWith(ActiveSID.ActiveTransitionName)))
                    {
                        StringBuilder l6 = sb.AppendLine("SIDTRANS " + ActiveSID.ActiveTransitionName);
                    }
                }
            }
            else
            {
                StringBuilder l7 = sb.AppendLine("DEPRWY RW" + DepartureAirport.IFRDepartureRunway.Name);
            }

            string destAirportCode;
            // Uses the same rule as the departure code: "KJFK" gives "JFK" and "EGLL" stays
            // "EGLL".
            if (Helper.StringContainsOneOf(DestinationAirportICAO, new[] { "K", "C", "P", "TJ", "MX", "M", "TI", "N", "O", "PA", "PAQ", "TX" }.ToList()))
            {
                if (DestinationAirportICAO.StartsWith("K"))
                    destAirportCode = DestinationAirportICAO.Remove(0, 1);
                else
                    destAirportCode = DestinationAirportICAO;
            }
            else
                destAirportCode = DestinationAirportICAO;
            StringBuilder l8 = sb.AppendLine("DEST " + destAirportCode);

            if (ActiveApproach is object)
            {
                StringBuilder l9 = sb.AppendLine("APPRRW " + ActiveApproach.RunwayName);
            }
            else
            {
                // With no approach selected, the destination airport is first set up for arrival
                // to get a runway. If it still has none, no APPRRW line is written at all.
                if (DestinationAirport.IFRArrivalRunway == null)
                    DestinationAirport.SetUpForArrival(this, false, "", false);
                if (DestinationAirport.IFRArrivalRunway is object)
                {
                    StringBuilder l10 = sb.AppendLine("APPRRW " + DestinationAirport.IFRArrivalRunway.Name);
                }
            }

            // The STAR lines follow the arrival runway line. The APPR lines come after the STAR,
            // so the header order is fixed by the order of these blocks.
            if (ActiveSTAR is object)
            {
                StringBuilder l11 = sb.AppendLine("STAR " + ActiveSTAR.Name);
                if (!string.IsNullOrEmpty(ActiveSTAR.ActiveTransitionName))
                {
                    if (ActiveSTAR.EnrouteSegs.Any(a => a.TransitionName == ActiveSTAR.ActiveTransitionName))
                    {
                        sb.AppendLine("STARTRANS " + ActiveSTAR.ActiveTransitionName);
                    }
                }
            }
            if (ActiveApproach is object)
            {
                StringBuilder l12 = sb.AppendLine("APPR " + ActiveApproach.ApprName);
                if (!string.IsNullOrEmpty(ActiveApproach.ActiveTransitionName))
                {
                    // "{NONE}" is treated as no approach transition, the same as an empty name.
                    if (ActiveApproach.ActiveTransitionName != "{NONE}")
                    {
                        StringBuilder l13 = sb.AppendLine("APPRTRANS " + ActiveApproach.ActiveTransitionName);
                    }
                }
            }

            // Coordinates are written with invariant formatting so the decimal separator is always a point.
            var previousCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // The finally block puts the caller's culture back even if building a route line
            // throws. The file is written only after that, from the finished string.
            try
            {

            int numRoutePoints = Wpts.Count;
            // The count is taken from the lines actually written, including the origin and
            // destination airport lines around the route waypoints.
            int enrouteStart = sb.Length;
            // The origin line puts "0" in the Via slot and the airport elevation in the altitude
            // slot. Every route line uses the same layout: code, identifier, via, altitude,
            // latitude, longitude.
            sb.AppendLine("11 " + departureAirportID + " 0 " + DepartureAirport.Elevation.ToString() + " " + DepartureAirport.Position.Latitude.ToString() + " " + DepartureAirport.Position.Longitude.ToString());
            List<Wpt> lst = new List<Wpt>();

            for (int i = 0, loopTo = Wpts.Count - 1; i <= loopTo; i++)
            {
                var Wpt = Wpts[i];

                // Handles an identifier that repeats the one just before it, from index 2 on. The
                // repeat takes over the earlier copy's track, distance and ETE and is linked to
                // the waypoint two places back. It then gets no line of its own. For A,B,B,C only
                // A, the first B and C are written. Because of the i > 1 guard, a repeat at
                // indexes 0 and 1 is written twice.
                if (i > 1 && Wpt.Identifier == Wpts[i - 1].Identifier)
                {
                    var prevWaypoint = Wpts[i - 2];
                    // The copy happens on the export's own Wpt copies, so the route's own waypoints
                    // are not changed.
                    Wpt.Track = Wpts[i - 1].Track;
                    Wpt.TrackDistance = Wpts[i - 1].TrackDistance;
                    Wpt.TrackETE = Wpts[i - 1].TrackETE;
                    lst.Add(Wpts[i - 1]);
                    Wpt.PreviousWaypoint = prevWaypoint;
                    prevWaypoint.NextWaypoint = Wpt;

                    continue;
                }

                // Via defaults to 0.000000. When the leg's Via text contains DIRECT in any case,
                // that word is removed and the rest is used, so "Direct" and "DIRECT" give the
                // same result. A Via that is only DIRECT keeps 0.000000, so the field is never empty.
                string Via = "0.000000";
                if (Wpt.Via.ToUpper().Contains("DIRECT") == true)
                    Via = Wpt.Via.MyReplace("DIRECT", "", System.StringComparison.OrdinalIgnoreCase).Trim();
                if (Via.Length == 0)
                    Via = "0.000000";

                // A waypoint whose Via text is exactly this value gets no line.
                if (Via != "109.923077")
                {
                    switch (Wpt.Type)
                    {
                        // Airports are written with code 11, NDBs with 2, VORs with 3, and Unknown
                        // or UserDefined points with 28 under the identifier from
                        // TransformUserwaypoint.
                        case var @case when @case == P2AEnums.WptType.Airport:
                            {
                                StringBuilder l15 = sb.AppendLine("11 " + Wpt.Identifier + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                break;
                            }

                        case var case1 when case1 == P2AEnums.WptType.NDB:
                            {
                                StringBuilder l16 = sb.AppendLine("2 " + Wpt.Identifier + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                break;
                            }

                        case var case2 when case2 == P2AEnums.WptType.VOR:
                            {
                                StringBuilder l17 = sb.AppendLine("3 " + Wpt.Identifier + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                break;
                            }

                        case var case3 when case3 == P2AEnums.WptType.Unknown || case3 == P2AEnums.WptType.UserDefined:
                            {
                                string wptId = TransformUserwaypoint(Wpt);
                                StringBuilder l18 = sb.AppendLine("28 " + wptId + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                break;
                            }

                        case var case4 when case4 == P2AEnums.WptType.Waypoint || case4 == P2AEnums.WptType.Terminal_Waypoint || case4 == P2AEnums.WptType.Named:
                            {
                                // Named fixes keep their own identifier and code 11 only when
                                // DataMgr finds a nav fix matching that identifier near the
                                // position. Otherwise they fall back to the code 28 coordinate
                                // form.
                                if (DataMgr.GetNearestNavFix(Wpt.Identifier, Wpt.Position) is object)
                                {
                                    StringBuilder l22 = sb.AppendLine("11 " + Wpt.Identifier + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                }
                                else
                                {
                                    // Must be a lat / long point
                                    string wptId = TransformUserwaypoint(Wpt);
                                    StringBuilder l23 = sb.AppendLine("28 " + wptId + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                }

                                break;
                            }
                        // Runway waypoints share code 11 with airports and named fixes.
                        case var case8 when case8 == P2AEnums.WptType.Runway:
                            {
                                StringBuilder l24 = sb.AppendLine("11 " + Wpt.Identifier + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                break;
                            }

                        case var case9 when case9 == P2AEnums.WptType.TERPLeg:
                            {
                                string wptId;
                                // A NavFix_Id of 0 means no linked fix, so the point goes out as
                                // code 28 without a lookup.
                                if (Wpt.NavFix_Id == 0L)
                                {
                                    wptId = TransformUserwaypoint(Wpt);
                                    StringBuilder l25 = sb.AppendLine("28 " + wptId + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                }
                                else
                                {
                                    var nf = DataMgr.GetNearestNavFix(Wpt.Identifier, Wpt.Position);
                                    if (nf is object)
                                    {
                                        // The fix type found decides the code: NDB gives 2,
                                        // Airport gives 11, and VOR or any other type gives 3.
                                        switch (nf.Type)
                                        {
                                            case var case10 when case10 == P2AEnums.NavFixType.NDB:
                                                {
                                                    StringBuilder l26 = sb.AppendLine("2 " + Wpt.Identifier + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                                    break;
                                                }

                                            case var case11 when case11 == P2AEnums.NavFixType.VOR:
                                                {
                                                    StringBuilder l27 = sb.AppendLine("3 " + Wpt.Identifier + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                                    break;
                                                }

                                            case var case12 when case12 == P2AEnums.NavFixType.Airport:
                                                {
                                                    StringBuilder l28 = sb.AppendLine("11 " + Wpt.Identifier + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                                    break;
                                                }

                                            default:
                                                {
                                                    StringBuilder l29 = sb.AppendLine("3 " + Wpt.Identifier + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                                    break;
                                                }
                                        }
                                    }
                                    else
                                    {
                                        wptId = TransformUserwaypoint(Wpt);
                                        sb.AppendLine("28 " + wptId + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                    }
                                }

                                break;
                            }

                        default:
                            {
                                // Waypoints of type TOD get no line. Every other type not matched
                                // above goes out as code 28.
                                if (Wpt.Type != P2AEnums.WptType.TOD)
                                {
                                    string wptId = TransformUserwaypoint(Wpt);
                                    StringBuilder l30 = sb.AppendLine("28 " + wptId + " " + Via + " " + Wpt.TargetAltitude.ToString() + " " + Wpt.Position.Latitude.ToString() + " " + Wpt.Position.Longitude.ToString());
                                }

                                break;
                            }
                    }
                }
            }

            // The destination line mirrors the origin line and closes the route section, so it is
            // counted in NUMENROUTE.
            StringBuilder l31 = sb.AppendLine("11 " + destAirportCode + " 0 " + DestinationAirport.Elevation.ToString() + " " + DestinationAirport.Position.Latitude.ToString() + " " + DestinationAirport.Position.Longitude.ToString());
            // Counts the non-empty lines from enrouteStart to the end. Origin, three written
            // waypoints and destination give 5, so "NUMENROUTE 5" is inserted.
            numRoutePoints = sb.ToString(enrouteStart, sb.Length - enrouteStart).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length;
            // Inserting at enrouteStart puts the count directly above the origin line and after
            // every header line.
            StringBuilder l14 = sb.Insert(enrouteStart, "NUMENROUTE " + numRoutePoints.ToString() + Environment.NewLine);

            }
            finally
            {
                CultureInfo.CurrentCulture = previousCulture;
            }

            // The second argument false makes the writer replace any existing file rather than
            // append to it.
            using (var writer = new StreamWriter(FilePath, false, Encoding.GetEncoding("Windows-1252")))
            {
                writer.Write(sb.ToString());
                writer.Close();
            }

            // Published only after the write has finished. An exception from the file write
            // propagates, so no phrase is sent in that case.
            SpeechExchangeMgr.PublishPhrase("Exported flight plan in X-Plane 11 format to file " + Path.GetFileName(FilePath) + " in program base folder", "", SpeechExchangeEventType.PublishInfo);
        }
    }
}
