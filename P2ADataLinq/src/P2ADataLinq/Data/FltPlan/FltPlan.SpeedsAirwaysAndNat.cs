/*
 * Computes leg tracks, distances, speeds and times for a flight plan, edits its waypoint lists,
 * and converts between coordinate strings and waypoints. CalcSpeedsAndTracks walks DisplayRoute
 * leg by leg, fills each waypoint's fields and sums them into PlanETE and PlanDist. InsertTOD
 * works from the TrackETE and TargetAltitude values already on the approach waypoints and splits
 * one leg at the top of descent. AddAirway and RemoveAirway resolve fixes and segments through
 * DataMgr and splice waypoints into or out of Route, and FileFltPlan resets the passed flags and
 * the plan state. The remaining helpers map between a five-character quadrant-letter identifier,
 * longer latitude/longitude strings and GeoPoints.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

#endregion

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Places a top-of-descent waypoint on the leg that ends at ActWpt, in both approach lists,
        /// and records it in TODWaypoint. The point is set so that a descent from CruiseAltitude at
        /// the profile's approach rate reaches ActWpt's TargetAltitude just as the leg's TrackETE
        /// runs out. The leg's distance and ETE are then split between the TOD and ActWpt.
        /// </summary>
        private void InsertTOD(Wpt ActWpt)
        {
            if (ActWpt == null)
                return;

            // Any earlier TOD is removed from both lists first, so repeated calls never leave more
            // than one TOD; its distance and time go back to the waypoint it shortened.
            var oldTOD = ActiveApproach.NamedWpts.Find(x => x.Type == WptType.TOD);
            if (oldTOD?.NextWaypoint != null)
            {
                oldTOD.NextWaypoint.TrackDistance += oldTOD.TrackDistance;
                oldTOD.NextWaypoint.TrackETE += oldTOD.TrackETE;
            }
            var removed = ActiveApproach.FullWpts.RemoveAll(x => x.Type == WptType.TOD);
            removed = ActiveApproach.NamedWpts.RemoveAll(x => x.Type == WptType.TOD);

            // The indices and the TOD position come from NamedWpts; FullWpts only receives the
            // same object at ActWpt's own index in that list.
            var destWpts = ActiveApproach.NamedWpts;

            var index = destWpts.IndexOf(ActWpt);
            var fullIndex = ActiveApproach.FullWpts.IndexOf(ActWpt);

            var planDescRateFpm = acftProfile.ApprDescentRate;             // fpm
            var planDescRateSpeed = acftProfile.ApprTAS;

            // altDiff is how far above CruiseAltitude a descent spread over the whole leg would
            // have to start. Example: a 10 minute leg at 1000 fpm to 3000 ft with cruise at 8000
            // gives 10*1000+3000-8000 = 5000. A negative value means the leg is too short to lose
            // the height, so no TOD is placed.
            var altDiff = ((destWpts[index].TrackETE.TotalMinutes * planDescRateFpm) + destWpts[index].TargetAltitude) - CruiseAltitude;
            if (altDiff < 0)
                return;

            // descMin is the level time before descending, counted from the previous waypoint. In
            // the example it is 5000/1000 = 5 minutes, which leaves the other 5 minutes to descend
            // 5000 ft. At 120 kt TAS the distance is 5*120/60 = 10 NM.
            var descMin = altDiff / planDescRateFpm;
            var descNMdist = descMin * planDescRateSpeed / 60f;

            // The TOD lies descNMdist out from the previous named waypoint, along the leg's Track
            // plus its MagVar.
            var TODPos = Geo.GetLatLonOfRadialDistanceNM(destWpts[index - 1].Position, destWpts[index].Track + destWpts[index].MagVar, descNMdist);

            var TODWpt = new Wpt
                         {
                             Identifier = "TOD",
                             Name = "TOD",
                             Type = WptType.TOD,
                             Track = destWpts[index].Track,
                             TrackDistance = descNMdist,
                             TrackETE = TimeSpan.FromMinutes(descMin),
                             TargetAltitude = CruiseAltitude,
                             TargetSpeed = planDescRateSpeed,
                             Position = TODPos,
                             MagVar = destWpts[index].MagVar,
                             Owner = destWpts[index].Owner,
                             OwnerType = destWpts[index].OwnerType,
                             MaxElevation = destWpts[index].MaxElevation,
                             ViaType = destWpts[index].ViaType,
                             viaName = destWpts[index].viaName
                         };

            // ActWpt's leg now starts at the TOD, so it keeps only the remainder. The restore of
            // an earlier TOD above depends on these two parts adding back up to the full leg.
            destWpts[index].TrackDistance -= TODWpt.TrackDistance;
            destWpts[index].TrackETE -= TimeSpan.FromMinutes(descMin);

            // The links are rewired so the TOD sits between the previous waypoint and ActWpt. The
            // TOD is then inserted at ActWpt's index, which moves ActWpt one place later.
            TODWpt.PreviousWaypoint = destWpts[index - 1];
            if (destWpts[index - 1] != null)
                destWpts[index - 1].NextWaypoint = TODWpt;

            TODWpt.NextWaypoint = destWpts[index];
            destWpts[index].PreviousWaypoint = TODWpt;

            destWpts.Insert(index, TODWpt);
            ActiveApproach.FullWpts.Insert(fullIndex, TODWpt);
            TODWaypoint = TODWpt;
        }

        /// <summary>
        /// Returns a speed for the leg from FromWpt to ToWpt, starting from the user aircraft's
        /// IAS. When FromWpt is below 10000 ft and ToWpt is at or above it, the result blends
        /// ToWpt.TargetSpeed with the IAS by time. It is PlanGS instead if crossing 10000 ft takes
        /// the whole leg or longer. Other legs use PlanGS when they end above 10000 ft and keep the
        /// IAS otherwise.
        /// </summary>
        private int GetWptSpeed(Wpt ToWpt, Wpt FromWpt)
        {
            var retVal = GetUserAcftIAS();
 
            // Missing waypoints, zero altitudes or a zero ETE leave nothing to interpolate with,
            // and the ETE is a divisor below.
            if (ToWpt == null || FromWpt == null || ToWpt.TargetAltitude == 0 ||
                FromWpt.TargetAltitude == 0 || FromWpt.TrackETE == TimeSpan.Zero)
                return retVal;

            if (FromWpt.TargetAltitude < 10000 && ToWpt.TargetAltitude >= 10000)
            {
                var altDiffTransition = ToWpt.TargetAltitude - 10000;
                // minsTransition is the time allotted, at DescentRate, to the height above 10000
                // ft. Example: ToWpt at 14000 ft with a DescentRate of 1000 gives 4 minutes. On an
                // 8 minute leg percInterp is then 0.5, so a TargetSpeed of 300 and an IAS of 250
                // give 275.
                var minsTransition = (double) altDiffTransition / DescentRate;

                if (minsTransition < FromWpt.TrackETE.TotalMinutes)
                {
                    var percInterp = minsTransition / FromWpt.TrackETE.TotalMinutes;
                    retVal = (int) Math.Round((percInterp * ToWpt.TargetSpeed) + ((1 - percInterp) * retVal));
                }
                else
                {
                    retVal = PlanGS;
                }
            }
            else
            {
                retVal = ToWpt.TargetAltitude <= 10000 ? retVal : PlanGS;
            }

            return retVal;
        }

        /// <summary>
        /// Recomputes the track, distance, target speed and ETE of each DisplayRoute leg and totals
        /// them into PlanETE and PlanDist. The totals are reset first, so repeated calls don't
        /// accumulate.
        /// </summary>
        public void CalcSpeedsAndTracks()
        {
            PlanETE = new TimeSpan(0, 0, 0);
            PlanDist = 0;

            // A zero CruiseAltitude or PlanGS is filled from the aircraft profile when there is
            // one. If either is still zero, nothing is computed and both totals stay zero.
            if (this.CruiseAltitude == 0)
            {
                if (this.acftProfile != null)
                    this.CruiseAltitude = this.acftProfile.CruiseAltitude;
            }

            if (this.PlanGS == 0)
            {
                if (this.acftProfile != null)
                    this.PlanGS = this.acftProfile.CruiseTAS;
            }

            if (this.CruiseAltitude == 0 || this.PlanGS == 0)
                return;

            if (DisplayRoute == null || DisplayRoute.Count < 2)
                return;

            for (var index = 1; index < DisplayRoute.Count; index++)
            {
                var destWpt = DisplayRoute[index];
                // The PreviousWaypoint link is set before the empty-position checks, so skipped
                // legs are still linked.
                var fromWpt = destWpt.PreviousWaypoint = DisplayRoute[index - 1];

                if (destWpt.Position.IsEmpty)
                    continue;

                if (fromWpt.Position.IsEmpty)
                    continue;

                // A nonzero Track is kept. Only a zero Track is computed from the two positions as
                // a magnetic bearing.
                if (destWpt.Track == 0)
                    destWpt.Track = fromWpt.Position.BearingToMag(destWpt.Position, destWpt.MagVar);

                
                destWpt.TrackDistance = fromWpt.Position.DistanceTo(destWpt.Position);

                // Above its TransitionAltitude a waypoint is flown at PlanGS; at or below it, the
                // speed is capped at 250.
                destWpt.TargetSpeed = destWpt.TargetAltitude > destWpt.TransitionAltitude ? PlanGS : Math.Min(PlanGS, 250);

                // Legs with zero distance or speed keep their previous ETE and add nothing to the
                // totals.
                if (destWpt.TrackDistance <= 0 || destWpt.TargetSpeed <= 0)
                    continue;

                // Distance over speed gives hours, and the factors turn hours into ticks: 10000
                // per millisecond, 1000 ms, 60 s and 60 min. Example: 120 NM at 240 kt is 0.5 h,
                // which gives a 30 minute ETE.
                destWpt.TrackETE = new TimeSpan((long) ( 10000 * 1.0f * 1000f * 60f * destWpt.TrackDistance /
                                                            destWpt.TargetSpeed * 60d));
                PlanETE = PlanETE.Add(destWpt.TrackETE);
                PlanDist += destWpt.TrackDistance;
            }

            // When the last waypoint's identifier contains the destination ICAO, its
            // TargetAltitude becomes the airport elevation, truncated to an int.
            if (DestinationAirport == null) return;
            if (DisplayRoute.Last().Identifier.Contains(DestinationAirportICAO))                 
                DisplayRoute.Last().TargetAltitude =  (int) DestinationAirport.Elevation.Value;
        }

        /// <summary>
        /// Validates the plan and clears every Passed flag in both lists except the first
        /// waypoint's. Then moves the state to Filed unless it is already Activated or Delivered.
        /// Both lists need at least one waypoint, because their first element is indexed directly.
        /// </summary>
        public void FileFltPlan()
        {
            
            Validate();
            FullRoute.ForEach(x => x.Passed = false);
            FullRoute[0].Passed = true;

            DisplayRoute.ForEach(x => x.Passed = false);
            DisplayRoute[0].Passed = true;
            // The speech grammar is reloaded only when the display waypoint count differs from the
            // count at the last filing, and only while the simulator is connected. The new count
            // is stored either way.
            if (DisplayRoute.Count != _filedDisplayWptCount)
            {
                _filedDisplayWptCount = DisplayRoute.Count;
                if (P2ASIM.IsConnected)
                {
                    var ret = ComChannelMgr.speechRecognizer.LoadGrammar(30);
                }
            }

            if (!new[] { FltPlanState.Activated, FltPlanState.Delivered }.Contains(State))
            {
                State = FltPlanState.Filed;
                // Entering Filed also clears the state manager's long handled triggers.
                DataMgr.FltStateMgr.LongHandledTriggers.Clear();
            }

            // When the plan is filed in flight, the active waypoint moves to the one nearest the
            // aircraft instead of staying at the start.
            if (P2ASIM.IsConnected && !DataMgr.userAcft.OnGround)
            {
                SetNearestActiveWpt(DataMgr.userAcft.Position);
            }
        }

        /// <summary>
        /// Resolves both waypoints to nav fixes by identifier and position, then delegates to the
        /// NavFix overload.
        /// </summary>
        public void AddAirway(Wpt startWpt, Wpt destwpt, Airway airway)
        {
            var fromNavFix = DataMgr.GetNavFix(startWpt.Identifier, startWpt.Position);
            var toNavFix = DataMgr.GetNavFix(destwpt.Identifier, destwpt.Position);
            AddAirway(fromNavFix, toNavFix, airway);
        }

        /// <summary>
        /// Looks up the airway segments between the two fixes and inserts the resulting waypoints
        /// into Route right after the From fix. Nothing happens if any argument is null, the airway
        /// has no segments or the lookup returns nothing.
        /// </summary>
        public void AddAirway(NavFix FromNavFix, NavFix ToNavFix, Airway Airway)
        {
            if (FromNavFix == null || ToNavFix == null || Airway == null || Airway.Segments.Count == 0)
                return;

            var airwayWptList = new List<AirwaySegment>();

            // The lookup is chosen in this order. A segment with a COUPLET route uses GetAirway.
            // Otherwise a Jet or Victor type on the first segment picks the high or low lookup.
            // Otherwise a CruiseAltitude below 18001 picks low and a higher one picks high, and
            // GetAirway is used when no cruise altitude is set.
            if (Airway.Segments.Any(x => x.Routes.Any(y => y.Identifier == "COUPLET")))
            {
                airwayWptList = DataMgr.GetAirway(this, FromNavFix, ToNavFix, Airway);
            }
            else if (Airway.Segments.First().Type == AirwayType.Jet)
            {
                airwayWptList = DataMgr.GetHiAirway(this, FromNavFix, ToNavFix, Airway);
            }
            else if (Airway.Segments.First().Type == AirwayType.Victor)
            {
                airwayWptList = DataMgr.GetLoAirway(this, FromNavFix, ToNavFix, Airway);
            }
            else if (CruiseAltitude > 0)
            {
                if (CruiseAltitude < 18001)
                    airwayWptList = DataMgr.GetLoAirway(this, FromNavFix, ToNavFix, Airway);
                else
                    airwayWptList = DataMgr.GetHiAirway(this, FromNavFix, ToNavFix, Airway);
            }
            else
            {
                airwayWptList = DataMgr.GetAirway(this, FromNavFix, ToNavFix, Airway);
            }

            if (airwayWptList != null && airwayWptList.Count > 0)
            {
                var finalWpts = new List<Wpt>();
                // The first segment's Direction sets the waypoint order. Forward lists the first
                // segment's NavFix1 and then each segment's NavFix2; Backward uses NavFix2 and
                // then each NavFix1. Any follows whichever order runs from FromNavFix to ToNavFix;
                // if neither does, finalWpts stays empty and nothing is inserted.
                switch (airwayWptList[0].Direction)
                {
                    case AirwaySegmentDirection.Forward:
                    case AirwaySegmentDirection.Any when
                        airwayWptList.First().NavFix1.Identifier == FromNavFix.Identifier &&
                        airwayWptList.Last().NavFix2.Identifier == ToNavFix.Identifier:
                        finalWpts.Add(new Wpt(airwayWptList.First().NavFix1, airwayWptList.First()));

                        foreach (var segment in airwayWptList)
                            finalWpts.Add(new Wpt(segment.NavFix2, segment));
                        break;

                    case AirwaySegmentDirection.Backward:
                    case AirwaySegmentDirection.Any when
                        airwayWptList.First().NavFix2.Identifier == FromNavFix.Identifier &&
                        airwayWptList.Last().NavFix1.Identifier == ToNavFix.Identifier:
                        finalWpts.Add(new Wpt(airwayWptList.First().NavFix2, airwayWptList.First()));

                        foreach (var segment in airwayWptList)
                            finalWpts.Add(new Wpt(segment.NavFix1, segment));
                        break;
                }

                // insertIndex stays 0 when the route is empty or doesn't contain FromNavFix,
                // because FindIndex's -1 plus one is 0. The airway then goes at the start of the
                // route.
                var insertIndex = 0;
                if (Route.Wpts.Count > 0 && finalWpts.Count > 0)
                    // Find the wpt index after this wpt.
                    if ((insertIndex = Route.Wpts.FindIndex(x => x.Identifier == FromNavFix.Identifier &&
                                                                 x.Position.Matches(FromNavFix.Position)) + 1) > 0)
                    {
                        // Ends that are already in the route are dropped. Example: route A, B and
                        // airway A-X-Y-B give finalWpts A, X, Y, B and an insertIndex of 1. A
                        // matches Route.Wpts[0] and B matches Route.Wpts[1], so only X and Y are
                        // inserted.
                        if (finalWpts.Count > 0 && insertIndex > 0)
                        {
                            if (Route.Wpts.Count > insertIndex - 1)
                                if (finalWpts.First().Identifier == Route.Wpts[insertIndex - 1].Identifier)
                                    finalWpts.RemoveFirst();

                            if (Route.Wpts.Count > insertIndex)
                                if (finalWpts.Last().Identifier == Route.Wpts[insertIndex].Identifier)
                                    finalWpts.RemoveLast();
                        }
                    }

                if (finalWpts.Count > 0)
                {
                    Route.InsertRange(insertIndex, finalWpts);
                }
            }
        }

        /// <summary>
        /// Resolves both waypoints to nav fixes the same way AddAirway does, then delegates to the
        /// NavFix overload.
        /// </summary>
        public void RemoveAirway(Wpt startWpt, Wpt destwpt, Airway airway)
        {
            var fromNavFix = DataMgr.GetNavFix(startWpt.Identifier, startWpt.Position);
            var toNavFix = DataMgr.GetNavFix(destwpt.Identifier, destwpt.Position);
            RemoveAirway(fromNavFix, toNavFix, airway);
        }

        /// <summary>
        /// Uses the same lookup choice as AddAirway, but the segment list only decides whether
        /// anything is removed. The span itself comes from finding both fixes in Route.Wpts.
        /// </summary>
        public void RemoveAirway(NavFix FromNavFix, NavFix ToNavFix, Airway Airway)
        {
            if (FromNavFix == null || ToNavFix == null || Airway == null)
                return;

            var airwayWptList = new List<AirwaySegment>();

            if (Airway.Segments.Any(x => x.Routes.Any(y => y.Identifier == "COUPLET")))
            {
                airwayWptList = DataMgr.GetAirway(this, FromNavFix, ToNavFix, Airway);
            }
            else if (Airway.Segments.First().Type == AirwayType.Jet)
            {
                    airwayWptList = DataMgr.GetHiAirway(this, FromNavFix, ToNavFix, Airway);
            }
            else if (Airway.Segments.First().Type == AirwayType.Victor)
            {
                airwayWptList = DataMgr.GetLoAirway(this, FromNavFix, ToNavFix, Airway);
            }
            else
            {
                if (CruiseAltitude > 0)
                    if (CruiseAltitude < 18001)
                        airwayWptList = DataMgr.GetLoAirway(this, FromNavFix, ToNavFix, Airway);
                    else
                        airwayWptList = DataMgr.GetHiAirway(this, FromNavFix, ToNavFix, Airway);
                else
                    airwayWptList = DataMgr.GetAirway(this, FromNavFix, ToNavFix, Airway);
            }

            if (airwayWptList.Count > 0)
            {
                var removeIndex = Route.Wpts.FindIndex(x => x.Identifier == FromNavFix.Identifier &&
                                                            x.Position == FromNavFix.Position) + 1;
                var removeEndIndex = Route.Wpts.FindIndex(x => x.Identifier == ToNavFix.Identifier &&
                                                               x.Position == ToNavFix.Position);
                // The removed span runs from just after the From fix through the waypoint that
                // matches the To fix. Nothing is removed if either fix is missing or no waypoint
                // lies between the two fixes.
                if (removeIndex > 0 && removeEndIndex > removeIndex)
                    Route.Wpts.RemoveRange(removeIndex, removeEndIndex - removeIndex + 1);
            }
        }

        /// <summary>
        /// Turns a compact coordinate string into a direct waypoint. A hemisphere letter at index 2
        /// marks the short form handled by GetNATWptFromLatLon. A letter at index 4 marks four
        /// latitude digits, the letter, five longitude digits and a final E or W. Any other string
        /// returns null.
        /// </summary>
        public Wpt GetLatLonWptFromLatLon(string LatLon)
        {
            if (new[] { 'S', 'N' }.Contains(LatLon[2]))
                return GetNATWptFromLatLon(LatLon);

            if (new[] { 'S', 'N' }.Contains(LatLon[4]))
            {
                // Example: 5230N05000W gives a latitude of 5230 and a longitude of 05000, which
                // the conversions below turn into 52.5 and -50. A part that fails to parse stays
                // 0.
                if (double.TryParse(LatLon.Substring(0, 4), out var lat))
                {
                    // An exact zero is nudged to .0001 and 90 becomes 89.999, before the sign and
                    // the minute conversion are applied.
                    switch (Conversion.Val(lat))
                    {
                        case 0:
                            lat = .0001;
                            break;
                        case 90:
                            lat = 89.999;
                            break;
                    }

                    // The sign is applied before degrees and minutes are split. Truncate and %
                    // both keep the sign, so -5230 still gives -52.5.
                    if (LatLon[4] == 'S')
                        lat *= -1;

                    // The first two digits are degrees and the last two are minutes, so 5230 becomes 52.5.
                    lat = Math.Truncate(lat / 100) + lat % 100 / 60;
                }

                if (double.TryParse(LatLon.Substring(5, 5), out var lon))
                {
                    switch (lon)
                    {
                        case 0:
                            lon = .0001;
                            break;
                        case 180:
                            lon = 179.999;
                            break;
                    }

                    if (LatLon.Last() == 'W')
                        lon *= -1;

                    // Longitude has five digits, DDDMM, and is split the same way, so W -5000
                    // becomes -50.
                    lon = Math.Truncate(lon / 100) + lon % 100 / 60;
                }

                return new Wpt
                       {
                           Type = WptType.UserDefined,
                           Identifier = LatLon,
                           Name = LatLon,
                           Position = new GeoPoint(lat, lon),
                           ViaType = RouteVia.viaDirect
                       };
            }

            return null;
        }

        /// <summary>
        /// Reads two latitude digits, N or S, three longitude digits and a final E or W, as whole
        /// degrees. For example, 52N050W becomes 52, -50. Parts that fail to parse become .0001. A
        /// nav fix found at that point replaces the new user-defined waypoint, and either way the
        /// waypoint is direct.
        /// </summary>
        public Wpt GetNATWptFromLatLon(string LatLon)
        {
            double.TryParse(LatLon.Substring(0, 2), out var lat);
            switch (Conversion.Val(lat))
            {
                case 0:
                    lat = .0001;
                    break;
                case 90:
                    lat = 89.999;
                    break;
            }

            if (LatLon[2] == 'S')
                lat *= -1;

            double lon;
            var wasDouble = double.TryParse(LatLon.Substring(3, 3), out lon);
            switch (lon)
            {
                case 0:
                    lon = .0001;
                    break;
                case 180:
                    lon = 179.999;
                    break;
            }

            if (LatLon.Last() == 'W')
                lon *= -1;

            var nav = DataMgr.GetNavFix(new GeoPoint(lat, lon));
            var wpt = nav == null
                ? new Wpt
                  {
                      Type = WptType.UserDefined,
                      Identifier = LatLon,
                      Name = LatLon,
                      Position = new GeoPoint(lat, lon)
                  }
                : new Wpt(nav);

            wpt.ViaType = RouteVia.viaDirect;
            return wpt;
        }

        /// <summary>
        /// Builds a dashed identifier from rounded absolute coordinates; for example, 52.5, -50
        /// gives N-52.5-W-50. A latitude of 0 counts as N and a longitude of 0 as W.
        /// </summary>
        private string ConvertToNATIdentifier(GeoPoint pos)
        {
            var latDir = "";
            var lonDir = "";

            if (pos.Latitude >= 0)
                latDir = "N";
            else
                latDir = "S";

            if (pos.Longitude > 0)
                lonDir = "E";
            else
                lonDir = "W";

            return latDir + "-" + Math.Round(Math.Abs(pos.Latitude), 4) + "-" + lonDir + "-" +
                   Math.Round(Math.Abs(pos.Longitude), 4);
        }

        /// <summary>
        /// Reverses the five-character form made by ConvertToNATIdentifier(double, double). The
        /// letter gives the quadrant: E is north-east, N north-west, S south-east and W south-west.
        /// For example, 5250N gives 52, -50 and 52N50 gives 52, -150. Any other input returns null.
        /// </summary>
        public GeoPoint CreatePositionFromNATIdentifier(string Ident)
        {
            var replIdent = Ident.Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "");

            if (Ident.Length == 5)
                if (Information.IsNumeric(replIdent))
                {
                    double lat = Conversion.Val(replIdent.Substring(0, 2));
                    double lon = Conversion.Val(replIdent.Substring(2, 2));

                    // Removing index 2 leaves only digits when the letter sits there, and that
                    // position marks a longitude of 100 or more.
                    if (Information.IsNumeric(Ident.Remove(2, 1)))
                        lon += 100;

                    if (Ident.Contains("W"))
                    {
                        lon *= -1;
                        lat *= -1;
                    }
                    else if (Ident.Contains("N"))
                    {
                        lon *= -1;
                    }
                    else if (Ident.Contains("S"))
                    {
                        lat *= -1;
                    }

                    return new GeoPoint(lat, lon);
                }

            return null;
        }

        /// <summary>
        /// Writes two latitude digits, the longitude digits and one quadrant letter that encodes
        /// both hemispheres: E for north-east, N north-west, S south-east and W south-west.
        /// </summary>
        private string ConvertToNATIdentifier(double Lat, double Lon)
        {
            var lonDir = "";

            if (Lat >= 0 && Lon >= 0)
            {
                lonDir = "E";
            }
            else if (Lat >= 0 && Lon < 0)
            {
                lonDir = "N";
            }
            else if (Lat < 0 && Lon >= 0)
            {
                lonDir = "S";
            }
            else if (Lat < 0 && Lon < 0)
            {
                lonDir = "W";
            }

            var absLat = Math.Abs(Lat).ToString().PadLeft(2, '0');

            // Longitudes of 100 or more put the letter before the longitude digits. For example,
            // 52, -50 gives "5250N" and 52, -150 gives "52N50".
            if (Math.Abs(Lon) < 100)
            {
                absLat += Math.Abs(Lon).ToString().PadLeft(2, '0');
                absLat += lonDir;
            }
            else
            {
                absLat += lonDir;
                absLat += (Math.Abs(Lon) - 100).ToString().PadLeft(2, '0');
            }

            return absLat;
        }

        /// <summary>
        /// Takes a form with the latitude letter between the numbers and the longitude letter at
        /// the end, such as 52N050W, and returns the five-character form, here 5250N.
        /// </summary>
        private string ConvertFromNATIdentifier(string SimbriefIdent)
        {
            int lat;
            int lon;

            // N is used when it is found at index 2 or later; otherwise the position of S is used.
            var dashIndex = SimbriefIdent.IndexOf("N");
            if (dashIndex < 2)
                dashIndex = SimbriefIdent.IndexOf("S");

            if (SimbriefIdent[dashIndex] == 'N')
            {
                int.TryParse(SimbriefIdent.Substring(0, dashIndex), out lat);
            }
            else if (int.TryParse(SimbriefIdent.Substring(0, dashIndex), out lat))
            {
                lat *= -1;
            }

            // The longitude is everything after the latitude letter except the final hemisphere
            // letter.
            var lonsubstr = SimbriefIdent.Substring(dashIndex + 1);
            lonsubstr = lonsubstr.Substring(0, lonsubstr.Length - 1);
            int.TryParse(lonsubstr, out lon);
            if (SimbriefIdent.Last() == 'W')
                lon *= -1;

            return ConvertToNATIdentifier(lat, lon);
        }

        /// <summary>
        /// Creates an unnamed waypoint at the given point, with its identifier and name both set to
        /// the five-character form.
        /// </summary>
        public Wpt CreateNATWptFromLatLon(double Lat, double Lon)
        {
            var wpt = new Wpt
                      {
                          Type = WptType.UnNamed,
                          Position = new GeoPoint(Lat, Lon)
                      };

            var ident = ConvertToNATIdentifier(Lat, Lon);
            wpt.Identifier = ident;
            wpt.Name = ident;

            return wpt;
        }
    }
}
