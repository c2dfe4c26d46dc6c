/*
 * Exports the flight plan as a line-based FMS plan file. The text is built in one StringBuilder:
 * header lines, then departure and arrival procedure lines taken from the active SID, STAR and
 * approach, then the enroute block, into which a NUMENR count is inserted once the block is
 * complete. Waypoints are read from clones of the route list. The enroute block is built under the
 * invariant culture, which is restored afterwards, and the finished text is written as ISO-8859-1
 * before a spoken info message reports the file name.
 */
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
        // Methods
        public void ExportToXPlane11FMSFile(string FilePath)
        {
            string departureIcao;
            string destinationIcao;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("A");
            stringBuilder.AppendLine("1100 Version");
            // The cycle comes from application settings at export time, so the file carries
            // whatever cycle is configured when the export runs.
            stringBuilder.AppendLine("CYCLE " + AppSettings.AIRACCycle);
            List<Wpt> wpts = new List<Wpt>();
            // Select keeps route order, which the repeat check in the loop relies on because it
            // compares each waypoint with the one before it.
            wpts.AddRange(this.Route.Wpts.Select(w => w.Clone()));
            string[] items = new string[] { "LEMD", "LFPG", "LEBL", "LPPT", "LIMC", "LFMT", "LFSB", "LFLL", "LFMN", "LFML" };
            // The leading K is dropped only when Helper.StringContainsOneOf matches the departure
            // code against this list and the code starts with K; any other code is written
            // unchanged. The result is reused for the ADEP header and the first enroute line.
            if (Helper.StringContainsOneOf(this.DepartureAirportICAO, items.ToList()))
            {
                departureIcao = !this.DepartureAirportICAO.StartsWith("K") ? this.DepartureAirportICAO : this.DepartureAirportICAO.Remove(0, 1);
            }
            else
            {
                departureIcao = this.DepartureAirportICAO;
            }
            stringBuilder.AppendLine("ADEP " + departureIcao);
            // With an active SID the departure runway comes from the SID. A transition line is
            // written only when its name matches the fix name of one of the SID's enroute
            // segments, so a transition that is set but not among those segments is left out.
            if (this.ActiveSID != null)
            {
                stringBuilder.AppendLine("DEPRWY RW" + this.ActiveSID.ActiveRunwayName);
                stringBuilder.AppendLine("SID " + this.ActiveSID.Name);
                if (!string.IsNullOrEmpty(this.ActiveSID.ActiveTransitionName) && this.ActiveSID.EnrouteSegs.Any(x => x.FixName == this.ActiveSID.ActiveTransitionName))
                {
                    stringBuilder.AppendLine("SIDTRANS " + this.ActiveSID.ActiveTransitionName);
                }
            }
            else
            {
                // Without a SID the runway comes from the departure airport's IFR departure
                // runway, and no SID line is written.
                stringBuilder.AppendLine("DEPRWY RW" + this.DepartureAirport.IFRDepartureRunway.Name);
            }
            // The same list and the same K rule as for the departure code apply to the destination
            // code.
            items = new string[] { "LEMD", "LFPG", "LEBL", "LPPT", "LIMC", "LFMT", "LFSB", "LFLL", "LFMN", "LFML" };
            if (Helper.StringContainsOneOf(this.DestinationAirportICAO, items.ToList()))
            {
                destinationIcao = !this.DestinationAirportICAO.StartsWith("K") ? this.DestinationAirportICAO : this.DestinationAirportICAO.Remove(0, 1);
            }
            else
            {
                destinationIcao = this.DestinationAirportICAO;
            }
            stringBuilder.AppendLine("ADES " + destinationIcao);
            // The destination runway prefers the approach's runway over the airport's arrival
            // runway.
            if (this.ActiveApproach != null)
            {
                stringBuilder.AppendLine("DESRWY RW" + this.ActiveApproach.RunwayName);
            }
            else
            {
                // Without an approach, an airport that has no IFR arrival runway yet is set up for
                // arrival first; if it still has none, the file gets no DESRWY line at all.
                if (this.DestinationAirport.IFRArrivalRunway == null)
                {
                    this.DestinationAirport.SetUpForArrival(this, false, "", false);
                }
                if (this.DestinationAirport.IFRArrivalRunway != null)
                {
                    stringBuilder.AppendLine("DESRWY RW" + this.DestinationAirport.IFRArrivalRunway.Name);
                }
            }
            if (this.ActiveSTAR != null)
            {
                stringBuilder.AppendLine("STAR " + this.ActiveSTAR.Name);
                // As with the SID, the STAR transition is written only if it names one of the
                // STAR's enroute segment fixes.
                if (!string.IsNullOrEmpty(this.ActiveSTAR.ActiveTransitionName) && this.ActiveSTAR.EnrouteSegs.Any(x => x.FixName == this.ActiveSTAR.ActiveTransitionName))
                {
                    stringBuilder.AppendLine("STARTRANS " + this.ActiveSTAR.ActiveTransitionName);
                }
            }
            if (this.ActiveApproach != null)
            {
                stringBuilder.AppendLine("APP " + this.ActiveApproach.ApprName);
                // An approach transition named LAND is not written, and neither is an empty one.
                if (!string.IsNullOrEmpty(this.ActiveApproach.ActiveTransitionName) && !(this.ActiveApproach.ActiveTransitionName == "LAND"))
                {
                    stringBuilder.AppendLine("APPTRANS " + this.ActiveApproach.ActiveTransitionName);
                }
            }
            // NUMENR is inserted here once the enroute lines are written, and counts the lines
            // actually written: the departure and destination lines and every route waypoint that
            // is not a merged repeat, a "SKIP" leg or a TOD point.
            // Latitude, longitude and elevation are joined with the invariant culture's number
            // format, which is set while these lines are built, so they are always written with a
            // decimal point.
            CultureInfo previousCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try {
            // The offset is taken before the departure line, so the NUMENR line lands just after
            // the header and procedure lines and the count includes the departure line.
            int enrouteStart = stringBuilder.Length;
            // The departure line always uses type 1 and ADEP in the via column, with the airport
            // elevation where waypoints carry their target altitude.
            stringBuilder.AppendLine("1 " + departureIcao + " ADEP " + this.DepartureAirport.Elevation.ToString() + " " + this.DepartureAirport.Position.Latitude.ToString() + " " + this.DepartureAirport.Position.Longitude.ToString());
            for (int i = 0; i < wpts.Count; i++)
            {
                Wpt wpt = wpts[i];
                // Because the check starts at i = 2, a repeat at index 1 of index 0 is still
                // written. Example: for A, B, B the third entry takes the second's track, distance
                // and time, A and that entry are linked to each other, and it is skipped, so only
                // one B line appears; a fourth B would compare equal to the skipped one and be
                // skipped too.
                if (i > 1 && wpt.Identifier == wpts[i - 1].Identifier)
                {
                    // These assignments change the export's copies, not the route waypoints, so
                    // the plan's own links and tracks stay as they were.
                    Wpt previousWpt = wpts[i - 2];
                    wpt.Track = wpts[i - 1].Track;
                    wpt.TrackDistance = wpts[i - 1].TrackDistance;
                    wpt.TrackETE = wpts[i - 1].TrackETE;
                    wpt.PreviousWaypoint = previousWpt;
                    previousWpt.NextWaypoint = wpt;
                    continue;
                }
                // A Via of "H SKIP" (with every "H" removed, "SKIP") leaves the leg out of the file.
                if (StringExtensions.Replace(wpt.Via ?? "", "H", "", StringComparison.OrdinalIgnoreCase) == "SKIP")
                {
                    continue;
                }
                // The via column: DRCT for a direct leg, otherwise the airway's name.
                string alt = string.IsNullOrEmpty(wpt.Via) || wpt.Via.ToUpper() == "DIRECT" || wpt.Via.ToUpper() == "DCT" ? "DRCT" : wpt.Via.Split(' ')[0];
                // The leading number on each line is the entry type: 1 for airports and runways, 2
                // for NDBs, 3 for VORs and 11 for any other fix.
                switch (wpt.Type)
                {
                    case WptType.Airport:
                        stringBuilder.AppendLine("1 " + wpt.Identifier + " " + alt + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString());
                        break;
                    case WptType.NDB:
                        stringBuilder.AppendLine("2 " + wpt.Identifier + " " + alt + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString());
                        break;
                    case WptType.VOR:
                        stringBuilder.AppendLine("3 " + wpt.Identifier + " " + alt + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString());
                        break;
                    case WptType.Unknown:
                    case WptType.UserDefined:
                    {
                        // Unknown and user-defined points are named by ConvertToGPSCoord rather
                        // than by their own identifier.
                        string identifier = ConvertToGPSCoord(wpt);
                        stringBuilder.AppendLine("11 " + identifier + " " + alt + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString());
                        break;
                    }
                    case WptType.Waypoint:
                    case WptType.Terminal_Waypoint:
                    case WptType.Named:
                    case WptType.NavFix:
                    {
                        // A named fix (also one made from a database NavFix) keeps its identifier only when a matching navaid lies near
                        // its position; otherwise it falls back to the coordinate-based name.
                        NavFix nearestNavFix = DataMgr.GetNearestNavFix(wpt.Identifier, wpt.Position);
                        if (nearestNavFix != null)
                        {
                            stringBuilder.AppendLine("11 " + wpt.Identifier + " " + alt + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString());
                        }
                        else
                        {
                            string identifier = ConvertToGPSCoord(wpt);
                            stringBuilder.AppendLine("11 " + identifier + " " + alt + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString());
                        }
                        break;
                    }
                    case WptType.Runway:
                        stringBuilder.AppendLine("1 " + wpt.Identifier + " " + alt + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString());
                        break;
                    // Terminal legs are written without the via column. A leg with a NavFix_Id of
                    // zero gets a coordinate name; otherwise the type of the nearest matching
                    // navaid picks the code, and with no match the leg falls back to the
                    // coordinate name.
                    case WptType.TERPLeg:
                    {
                        string identifier;
                        if (wpt.NavFix_Id == 0L)
                        {
                            identifier = ConvertToGPSCoord(wpt);
                            stringBuilder.AppendLine("11 " + identifier + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString());
                        }
                        else
                        {
                            NavFix nearestNavFix = DataMgr.GetNearestNavFix(wpt.Identifier, wpt.Position);
                            if (nearestNavFix != null)
                            {
                                // The code follows the database navaid's type, not the leg's type,
                                // and any navaid type other than airport, NDB or VOR is written as
                                // 11.
                                switch (nearestNavFix.Type)
                                {
                                    case NavFixType.Airport: stringBuilder.AppendLine("1 " + wpt.Identifier + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString()); break;
                                    case NavFixType.NDB: stringBuilder.AppendLine("2 " + wpt.Identifier + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString()); break;
                                    case NavFixType.VOR: stringBuilder.AppendLine("3 " + wpt.Identifier + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString()); break;
                                    default: stringBuilder.AppendLine("11 " + wpt.Identifier + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString()); break;
                                }
                            }
                            else
                            {
                                identifier = ConvertToGPSCoord(wpt);
                                stringBuilder.AppendLine("11 " + identifier + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString());
                            }
                        }
                        break;
                    }
                    default:
                        // Top-of-descent points produce no line; every other type not listed above
                        // falls through to a coordinate-named type 11 line.
                        if (wpt.Type != WptType.TOD)
                        {
                            string identifier = ConvertToGPSCoord(wpt);
                            stringBuilder.AppendLine("11 " + identifier + " " + alt + " " + wpt.TargetAltitude.ToString() + " " + wpt.Position.Latitude.ToString() + " " + wpt.Position.Longitude.ToString());
                        }
                        break;
                }
            }
            // The destination line mirrors the departure line, with ADES in the via column and the
            // destination elevation.
            stringBuilder.AppendLine("1 " + destinationIcao + " ADES " + this.DestinationAirport.Elevation.ToString() + " " + this.DestinationAirport.Position.Latitude.ToString() + " " + this.DestinationAirport.Position.Longitude.ToString());
            // The count is taken from the text written since enrouteStart, split on
            // Environment.NewLine, which AppendLine uses; RemoveEmptyEntries drops the empty piece
            // after the final newline. Example: the departure line, three written waypoints and
            // the destination line give NUMENR 5.
            int numEnroute = stringBuilder.ToString(enrouteStart, stringBuilder.Length - enrouteStart).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length;
            stringBuilder.Insert(enrouteStart, "NUMENR " + numEnroute.ToString() + Environment.NewLine);
            } finally {
                // Restoring in finally means an exception while building the lines does not leave
                // the thread on the invariant culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = previousCulture;
            }
            // The file is overwritten rather than appended to, and the text is encoded as
            // ISO-8859-1.
            using (StreamWriter writer = new StreamWriter(FilePath, false, Encoding.GetEncoding("iso-8859-1")))
            {
                writer.Write(stringBuilder.ToString());
                writer.Close();
            }
            // The message is published only after the file has been written, so an exception from
            // the writer stops it from being spoken.
            SpeechExchangeMgr.PublishPhrase("The flight plan has been exported to X-Plane 11 CSV format and the FMC_FLIGHTPLAN from the var of the FMC, stored as " + Path.GetFileName(FilePath) + ".", "", SpeechExchangeEventType.PublishInfo);
        }
    }
}
