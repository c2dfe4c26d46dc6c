/*
 * Decides where this flight plan's arrival begins. The result is either an approach start
 * (ApprStartWpt plus ApprStartLeadSeconds) or a radar-vector start (VectorStartWpt plus
 * VectorStartLeadSeconds), and that choice is then turned into ArrivalStartPoint and
 * ArrivalStartAltitude. SetVectorStartPoint works on a clone of the active or ATC-planned approach
 * and on a working list copied from DisplayRoute. Most lead times are multiples of one unit: the
 * seconds needed to fly one vector leg at the blended approach speed. A STAR-based pass runs
 * first, a route-based cascade runs only if neither start was chosen, and a final pass converts
 * the chosen start into a point. SettingVectorStartPoint blocks re-entry until the finally block
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using static P2ADataLinq.DataModel.Airport;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Computes and stores the arrival start fields. It returns early, without touching them,
        /// when there is no destination airport, no current aircraft profile, or a call already
        /// running. ForceVectors pushes the route-based cascade toward vector results. At the
        /// cascade's end it also replaces an approach-only result with vectors to the destination.
        /// </summary>
        public void SetVectorStartPoint(bool ForceVectors = false)
        {
            if (DestinationAirport == null) return;
            // SettingVectorStartPoint is set inside the try below, so a nested or overlapping call
            // returns here instead of recomputing the same fields.
            if (SettingVectorStartPoint) return;
            if (AircraftProfileMgr.CurrentAcftProfile == null) return;

            Approach approach = null;

            if (ActiveApproach == null)
            {

                // With neither an active nor an ATC-planned approach, SetUpForArrival is asked to
                // plan one. Its result is discarded, and success is judged by re-reading
                // ATCMgr.PlannedApproach below. The runway-forcing argument is true whenever
                // ForcePilotRunwaySelection is on; otherwise it follows ForceArrRwy.
                if (ATCMgr.PlannedApproach == null)
                {
                    _ = DestinationAirport.SetUpForArrival(this, true, "", AppSettings.ForcePilotRunwaySelection ? true : AppSettings.ForceArrRwy);
                }

                if (ATCMgr.PlannedApproach != null)
                {
                    // A planned approach is promoted to ActiveApproach so later calls take the
                    // else branch and reuse it. The rest of this method edits the object returned
                    // by Clone().
                    ActiveApproach = ATCMgr.PlannedApproach;
                    approach = ATCMgr.PlannedApproach.Clone();
                }
                else
                {
                    // Without any planned approach, the VFR arrival runway is converted into an
                    // approach so the checks below still have waypoint lists to work with.
                    approach = DestinationAirport.VFRArrivalRunway.ToApproach().Clone();
                }          
            }
            else
            {
                approach = ActiveApproach.Clone();
            }

            if (approach == null) return;

            // Keeps only named waypoints that are enroute fixes, have no '.' in their identifier
            // and are not manually terminated. The First() calls on NamedWpts later in the method
            // depend on what survives this filter.
            _ = approach.NamedWpts.RemoveAll(w => !w.IsEnrouteFix || w.Identifier.Contains('.') || w.ManualTermination);
            _ = approach.FullWpts.RemoveAll(w =>  w == null);
            // All three lists must be non-empty because code below calls First() on NamedWpts and
            // FinalWpts without rechecking. A corrupt approach is logged and the method leaves the
            // previous start fields as they were, since they are only cleared further down.
            if (approach.FullWpts.Count == 0 || approach.NamedWpts.Count == 0 || approach.FinalWpts.Count == 0)
            {
                NLogger.Error("Unable to set vector start point, approach is corrupt");
                return;
            }

            try
            {
                // Set before any work so the guard at the top rejects re-entry. The finally block
                // clears it on every exit path, including the early returns and exceptions inside
                // this try.
                SettingVectorStartPoint = true;

                // vectorStartWpts holds the same Wpt objects as DisplayRoute, so the Track and
                // TrackDistance rewrites further down change those route waypoints. RemoveAll and
                // RemoveAt only change this list. Top-of-climb, top-of-descent and user-position
                // entries are dropped so that index and neighbour lookups below skip them.
                List<Wpt> vectorStartWpts = new List<Wpt>();
                vectorStartWpts.AddRange(DisplayRoute);
                _ = vectorStartWpts.RemoveAll(w => w.Type == WptType.TOC || w.Type == WptType.TOD);
                _ = vectorStartWpts.RemoveAll(w => w.IsUserPosn == true);

                // An empty list becomes present position followed by the destination waypoint.
                if (vectorStartWpts.Count == 0)
                {
                    vectorStartWpts.Add(new Wpt(DataMgr.userAcft.Position, "Present Posn", magVar: (float)DataMgr.userAcft.MagVar));
                    vectorStartWpts.Add(DestinationWpt);
                }
                // Later code treats Last() as the destination and NextToLast() or Count - 2 as the
                // fix before it. So the destination is appended whenever the list does not already
                // end with a matching waypoint.
                if (!vectorStartWpts.Last().Matches(DestinationWpt))
                {
                    vectorStartWpts.Add(DestinationWpt);
                }

                // The outputs are cleared first because each branch below assigns only some of
                // them. Any field left untouched stays null or zero, which is also what an early
                // return after this point leaves behind.
                VectorStartWpt = null;
                ApprStartWpt = null;
                VectorStartLeadSeconds = 0;
                ApprStartLeadSeconds = 0;

                // second is the base lead time in seconds, set once the vector leg length is
                // known. Nearly every lead below is a multiple or fraction of it.
                int second = 0;

                if (approach.NamedWpts.Count == 0)
                {
                    Task.WaitAll(approach.Build(false));
                }

                BuildFullAndDisplayRoutes();

                // Blended approach speed comes from the profile between cruise altitude and the
                // target altitude of the approach's first fix, capped at 225 kt. 125 kt is used
                // when there is no profile.
                if (approach.NamedWpts.Count > 0 && DataMgr.userAcft.acftProfile != null)
                    BlendedApprSpeed = Math.Min(225, DataMgr.userAcft.acftProfile.BlendedApprSpeed(CruiseAltitude, approach.NamedWpts.First().TargetAltitude));
                else BlendedApprSpeed = 125;

                // When airborne, the speed is further capped by ground speed: a 200 kt blend at
                // 170 kt ground speed gives 170.
                if (!DataMgr.userAcft.OnGround)
                    BlendedApprSpeed = (int)Math.Min(BlendedApprSpeed, DataMgr.userAcft.GS);

                // The leg length is 2.5 times the distance Geo.TurnDistance gives for a 90 degree
                // turn at that speed, capped at 6 nm. A 2 nm result gives 5 nm; a 3 nm result
                // gives 7.5, which is capped to 6.
                var turnRadiusNM = Geo.TurnDistance(90, BlendedApprSpeed);
                var vectorLegDistNM = Math.Min(6, turnRadiusNM * 2.5);
                // A zero leg falls back to the first positive VectorLegDistance, taken from the
                // aircraft's own profile, then the current profile, and finally 3 nm.
                if (vectorLegDistNM == 0)
                {
                    if (DataMgr.userAcft != null && DataMgr.userAcft.acftProfile != null && DataMgr.userAcft.acftProfile.VectorLegDistance > 0)
                        vectorLegDistNM = DataMgr.userAcft.acftProfile.VectorLegDistance;
                    else if (AircraftProfileMgr.CurrentAcftProfile != null && AircraftProfileMgr.CurrentAcftProfile.VectorLegDistance > 0)
                        vectorLegDistNM = AircraftProfileMgr.CurrentAcftProfile.VectorLegDistance;
                    else vectorLegDistNM = 3;
                }
                // second is the time to fly one vector leg at BlendedApprSpeed, with a minimum of
                // 30. For example, 6 nm at 180 kt gives 120 s, while 1 nm at 180 kt gives 20,
                // which is raised to 30.
                second = (int)Math.Max(30, vectorLegDistNM / BlendedApprSpeed * 3600);

                Wpt vsw = null;
                bool starVectorsSet = false;
                if (ActiveSTAR != null)
                {
                    // A STAR with no named waypoints is initialised first so the comparisons below
                    // have waypoints to work with.
                    if (ActiveSTAR.NamedWpts.Count == 0) ActiveSTAR.Init();
                }

                if (ActiveSTAR != null)
                {
                    if (ActiveSTAR.NamedWpts.Count > 0 && approach != null)
                    {
                        if (approach.NamedWpts.Count > 0)
                        {
                            // The STAR pass only runs when the STAR's first fix differs from the
                            // approach's first fix. Setting starVectorsSet skips the fallback pass
                            // below, even if this pass ends up assigning neither start.
                            if (!ActiveSTAR.NamedWpts.First().Matches(approach.NamedWpts.First()))
                            {
                                starVectorsSet = true;
                                // beforeWpt is the last STAR fix before the airport. When the last
                                // named waypoint's identifier contains the destination ICAO code,
                                // the one before it is used instead.
                                Wpt beforeWpt = ActiveSTAR.NamedWpts.Last();
                                if (beforeWpt.Identifier.Contains(DestinationAirportICAO))
                                {
                                    beforeWpt = ActiveSTAR.NamedWpts.NextToLast();
                                }

                                vsw = beforeWpt;

                                // The vectorstart wpt must be something that is identifiable to the
                                // navigation system. Difficult to place certain points onto the flight
                                // plan, and many airports do not allow vectors from a hold entry,
                                // or considers this to be a normal radar heading so only start the vectors
                                // if it is a separate wpt.
                                if (ActiveSTAR.NamedWpts.Any(w => (w.OwnerType == WptOwnerType.HOLD) ||
                                           Regex.IsMatch(w.Identifier, @"^[A-Z]+[0-9]+$")))
                                {
                                    // Prefers the first STAR fix whose identifier is capital
                                    // letters followed by digits. If none matches, the previous
                                    // choice is kept.
                                    vsw = ActiveSTAR.NamedWpts.Find(w => Regex.IsMatch(w.Identifier, @"^[A-Z]+[0-9]+$")) ?? vsw;
                                    var identifier = vsw.Identifier;
                                    // Entries made of letters, digits or hyphens, then a dot, then
                                    // letters and digits, are dropped from the STAR. vsw is then
                                    // re-found by identifier in what remains, so it refers to the
                                    // STAR's own object.
                                    ActiveSTAR.NamedWpts.RemoveAll(w => Regex.IsMatch(w.Identifier, @"^[A-Z-0-9]+\.[A-Z]+[0-9]+$"));
                                    vsw = ActiveSTAR.NamedWpts.Where(w => w.Identifier == identifier).FirstOrDefault();
                                    // ManualTermination sends this fix into the manual-termination
                                    // branch below. It also stops the turn-based lead additions at
                                    // the end of this pass.
                                    if (vsw != null) vsw.ManualTermination = true;
                                    beforeWpt = vsw;
                                }
                                // appIAF is only used to triple the vector lead in the last branch
                                // that applies when a transition is present.
                                var appIAF = approach.NamedWpts.Where(w => w.OwnerType == WptOwnerType.APPR).FirstOrDefault();

                                if (approach.ActiveTransition == null)
                                {
                                    // trackStar is the STAR's inbound track to beforeWpt. trackTo
                                    // is the turn from vsw's track onto the final bearing; a track
                                    // of 030 onto a final of 090 is a 60 degree turn.
                                    int trackStar = beforeWpt.Track;
                                    float trackTo = Geo.TurnToBearingDegrees((float)vsw.Track, (float)approach.FinalBearing);

                                    // The STAR counts as already lined up in two cases. Either its
                                    // inbound track is within 20 degrees of the final bearing, or
                                    // the magnetic bearing from the last non-airport STAR fix to
                                    // the first final waypoint is within 20 degrees of it.
                                    if (Math.Abs(Geo.TurnToBearingDegrees(trackStar, approach.FinalBearing)) < 20 && Math.Abs(Geo.TurnToBearingDegrees(beforeWpt.Track, approach.FinalBearing)) < 100 ||
                                        Math.Abs(Geo.TurnToBearingDegrees((ActiveSTAR.NamedWpts.Last().Identifier.Contains(DestinationAirportICAO) ?
                                        ActiveSTAR.NamedWpts.NextToLast() : ActiveSTAR.NamedWpts.Last()).Position.BearingToMag(approach.FinalWpts.First().Position, DestinationAirport.MagVar), approach.FinalBearing)) < 20)
                                    {
                                        // The STAR will take us straight to the the final approach, no radar vectors needed.
                                        ApprStartLeadSeconds = second;
                                        vsw = beforeWpt;
                                        ApprStartWpt = vsw;
                                    }
                                    else if (Math.Abs(trackTo) < 50 || ActiveSTAR.NamedWpts.Last().Matches(approach.NamedWpts.First()))
                                    {
                                        // A turn within 50 degrees of the final, or a STAR that
                                        // ends at the approach's first fix, joins the approach at
                                        // vsw with a one-leg lead.
                                        ApprStartLeadSeconds = second;
                                        ApprStartWpt = vsw;
                                    }
                                    else if (!vsw.ManualTermination && Math.Abs(trackTo) <= 180 && Math.Abs(trackTo) > 170 && vsw.Position.DistanceTo(approach.FinalWpts.First().Position) > (double)vectorLegDistNM * 0.8)
                                    {
                                        // The star merges onto the final track, but the track from the IAF to the FAF does not have enough room for the 
                                        // aircraft to properly configure.
                                        var distBack = vsw.TrackDistance / BlendedApprSpeed * 3600 * 0.75;
                                        // Nearly reversed tracks (more than 170 degrees) far
                                        // enough from the final get at most half a leg, bounded by
                                        // 75% of the time to fly vsw's inbound leg. For example,
                                        // with second 120 and a 10 nm leg at 150 kt, that bound is
                                        // 180, so the lead is 60.
                                        ApprStartLeadSeconds = (int)Math.Min(second / 2, distBack);
                                        ApprStartWpt = vsw;
                                    }
                                    else if (vsw.ManualTermination)
                                    {
                                        // A manually terminated fix becomes the vector start, with
                                        // a lead of at most 40 seconds.
                                        VectorStartWpt = vsw;
                                        VectorStartLeadSeconds = Math.Min(40, second);
                                    }
                                    else
                                    {
                                        // When the approach has no FAF and is not already being
                                        // set up, a vectored approach is built from vsw's position
                                        // and track. Dotted identifiers are then stripped again,
                                        // matching the filter at the top of the method.
                                        if (approach != null && approach.SettingUpVectoredApproach == false && approach.NamedWpts.Any(w => w.IsFAF()) == false)
                                        {
                                            var added = approach.SetUpVectoredApproach(vsw.Position, vsw.Track, this);
                                            approach.NamedWpts.RemoveAll(w => w.Identifier.Contains('.'));
                                        }

                                        // Vectors are chosen in any of three cases: the approach's
                                        // first fix is nearer the airport than vsw; the true
                                        // bearings to the airport from vsw and from that fix
                                        // differ by 50 degrees or more; or vsw's track is 50
                                        // degrees or more off the final bearing. Otherwise this
                                        // branch sets neither start.
                                        if (approach.NamedWpts.First().Position.DistanceTo(DestinationAirport.Position) < vsw.Position.DistanceTo(DestinationAirport.Position) ||
                                           (Math.Abs(Geo.TurnToBearingDegrees(vsw.Position.BearingToTrue(DestinationAirport.Position), approach.NamedWpts[0].Position.BearingToTrue(DestinationAirport.Position))) >= 50 ||
                                            Math.Abs(Geo.TurnToBearingDegrees(vsw.Track, approach.FinalBearing)) >= 50))
                                        {
                                            VectorStartWpt = vsw;
                                            // Since we will be calling ATC for vectors, stretch the time to get on path.
                                            var leadable = Math.Min(30, second);
                                            // Each DisplayRoute leg time is recomputed at the
                                            // blended speed so the walk below measures time at
                                            // approach speed.
                                            DisplayRoute.ForEach(w => w.TrackETE = TimeSpan.FromHours(w.TrackDistance / BlendedApprSpeed));

                                            // Walks back one fix at a time while vsw's leg takes
                                            // less time than the remaining lead, subtracting each
                                            // leg's time. With 30 s to place and a 12 s leg, 18 s
                                            // remain and the previous fix is tried; a 40 s leg
                                            // there ends the walk and VectorStartLeadSeconds
                                            // becomes 18. VectorStartWpt keeps the fix chosen
                                            // before the walk.
                                            while (vsw.TrackETE < TimeSpan.FromSeconds(leadable))
                                            {
                                                leadable -= (int)vsw.TrackETE.TotalSeconds;
                                                vsw = vsw.PreviousWaypoint;
                                            }
                                            VectorStartLeadSeconds = leadable;
                                        }
                                    }
                                }
                                else if (approach.NamedWpts.First().Matches(beforeWpt))
                                {
                                    // With a transition already active, a STAR that ends at the
                                    // approach's first fix, or one whose inbound track is within
                                    // 45 degrees of the final, joins the approach at beforeWpt
                                    // with a one-leg lead.
                                    ApprStartLeadSeconds = second;
                                    vsw = beforeWpt;
                                    ApprStartWpt = vsw;
                                }
                                else if (Math.Abs(Geo.TurnToBearingDegrees(beforeWpt.Track, approach.FinalBearing)) < 45)
                                {
                                    ApprStartLeadSeconds = second;
                                    vsw = beforeWpt;
                                    ApprStartWpt = vsw;
                                }
                                else
                                {
                                    // Otherwise vectors start at vsw half a leg early. This is
                                    // tripled to 1.5 legs when the approach has an APPR-owned fix,
                                    // so second 80 gives either 40 or 120.
                                    VectorStartWpt = vsw;
                                    VectorStartLeadSeconds = second / 2;

                                    if (appIAF != null)
                                    {
                                        VectorStartLeadSeconds *= 3;
                                    }
                                }

                                // This uses FinalWpts[1] when the final segment has two points,
                                // otherwise the final bearing.
                                int finalTrack = approach.FinalWpts.Count > 1 ? approach.FinalWpts[1].Track : (int)approach.FinalBearing;
                                // vsw's track is recomputed as the magnetic course from its
                                // previous waypoint, so the turn below reflects the leg that leads
                                // into it.
                                if (vsw.PreviousWaypoint != null)
                                {
                                    vsw.Track = Geo.GetMagneticCourseDegrees(vsw.PreviousWaypoint.Position, vsw.Position, DestinationAirport.MagVar);
                                }
                                // Larger turns earn extra lead unless beforeWpt is manually
                                // terminated. Vector leads gain one leg beyond 60 degrees and
                                // another beyond 120, measured against the track of the approach's
                                // first fix. Approach leads gain half a leg beyond 60 degrees and
                                // a full leg beyond 120, measured against finalTrack. With second
                                // 60 and a 130 degree turn, the approach lead grows by 90.
                                int turnToFinal = Math.Abs(Geo.TurnToBearingDegrees(vsw.Track, finalTrack));
                                if (!beforeWpt.ManualTermination)
                                {
                                    if (VectorStartLeadSeconds > 0)
                                    {
                                        turnToFinal = Math.Abs(Geo.TurnToBearingDegrees(vsw.Track, approach.NamedWpts.First().Track));
                                        if (turnToFinal > 60) VectorStartLeadSeconds += second;
                                        if (turnToFinal > 120) VectorStartLeadSeconds += second;
                                    }
                                    else
                                    {
                                        if (turnToFinal > 60) ApprStartLeadSeconds += second / 2;
                                        if (turnToFinal > 120) ApprStartLeadSeconds += second;
                                    }
                                }
                            }
                        }
                    }
                }

                // This pass runs only when the STAR pass did not. vsw is assigned only inside that
                // pass, so it is null here and the else branch leaves ApprStartWpt null. The only
                // way this pass yields an approach start is a STAR containing one of the profile's
                // NoVectorWpts. In that case the approach starts at its first published waypoint
                // with a one-leg lead.
                if (!starVectorsSet)
                {
                    if (ActiveSTAR != null && ActiveSTAR.NamedWpts.Any(w => w.Identifier.ToUpper().ContainsAny(DataMgr.userAcft.acftProfile.NoVectorWpts)))
                    {
                        ApprStartWpt = approach.FirstPublishedWpt;
                    }
                    else
                        ApprStartWpt = vsw;

                    if (ApprStartWpt != null)
                        ApprStartLeadSeconds = second;
                }

                Wpt found = null;
                // The route-based cascade runs only when neither start has been chosen. found
                // becomes the reference fix for every decision in it.
                if (VectorStartWpt == null)
                {
                    if (ApprStartWpt == null)
                    {
                        // Candidates are tried in this order: the first APPR-owned approach fix;
                        // with a STAR, whatever vsw the STAR pass left, possibly null; the last
                        // route fix not farther from the departure than the destination is; the
                        // SID's last fix; the last route entry; the departure airport.
                        if (approach.NamedWpts.Any(w => w.OwnerType == WptOwnerType.APPR))
                        {
                            vsw = approach.NamedWpts.Find(w => w.OwnerType == WptOwnerType.APPR);
                        }
                        else if (ActiveSTAR != null)
                        {
                            found = vsw;
                        }
                        else if (route.Wpts.Count > 0)
                        {
                            // Walks back from the last route fix while it lies farther from the
                            // departure than the destination does, stopping at a fix matching the
                            // first one. With a 300 nm trip and the last three fixes 280, 310 and
                            // 320 nm out, the walk stops at the 280 nm fix. If the stop is still
                            // beyond the trip distance, the SID's last fix is used when a SID
                            // exists.
                            var at = route.Wpts.Count - 1;
                            while (at >= 0 && (route.Wpts[at].Position.DistanceTo(DepartureAirport.Position) >
                                DepartureAirport.Position.DistanceTo(DestinationAirport.Position) &&
                                !route.Wpts[at].Matches(route.Wpts.First())))
                            {
                                at--;
                            }

                            vsw = route.Wpts[at];
                            if (vsw.Position.DistanceTo(DepartureAirport.Position) >
                               DepartureAirport.Position.DistanceTo(DestinationAirport.Position))
                            {
                                if (ActiveSID != null)
                                {
                                    vsw = ActiveSID.NamedWpts.LastOrDefault();
                                }
                            }
                        }
                        else if (ActiveSID != null)
                        {
                            vsw = ActiveSID.NamedWpts.LastOrDefault();
                        }
                        else if (route.Count() > 0)
                        {
                            vsw = route.Last();
                        }
                        else if (DepartureAirport != null)
                        {
                            vsw = new Wpt(DepartureAirport);
                        }

                        // Present position is the last resort. With no position either, the method
                        // returns with both starts cleared, and the finally block resets the flag.
                        if (vsw == null && DataMgr.userAcft != null)
                        {
                            if (!DataMgr.userAcft.Position.IsEmpty)
                                vsw = new Wpt(DataMgr.userAcft.Position, "Present Posn", magVar: (float)DataMgr.userAcft.MagVar);
                        }

                        if (vsw == null) return;
                        found = vsw;

                        // turnNeeded is the size of the turn onto the final from the candidate
                        // fix. It selects among the branches below.
                        int turnNeeded = Math.Abs(approach.TurnToFinalDegrees(this, vsw.Position));

                        // If we do not have the approach already selected, use the planned transition.
                        if (AppSettings.ATCAssignsApproaches && approach.ActiveTransition == null)
                        {
                            // When ATC assigns approaches and neither runway-forcing setting is
                            // on, the transition whose TransProcName matches ActiveApproach's is
                            // made active, so the transition branch below can run.
                            if (approach.Transitions != null && approach.Transitions.Count > 0 && AppSettings.ForceArrRwy == false &&
                                (AppSettings.ForcePilotRunwaySelection == false))
                            {
                                var plannedTransition = approach.Transitions.Where(w => w.TransProcName == ActiveApproach?.TransProcName).FirstOrDefault();

                                if (plannedTransition != null)
                                {
                                    if (AppSettings.ForceArrRwy == false)
                                    {
                                        approach.ActiveTransition = plannedTransition;
                                    }
                                }
                            }
                        }
                        // In the transition branch, decisions are made relative to the active
                        // transition and the approach's first fix.
                        if (approach.ActiveTransition != null && approach.NamedWpts.Count > 0)
                        {
                            // if the plane is dead ahead of the final approach fix...
                            if (found.OwnerType != WptOwnerType.APPR)
                            {
                                // A non-approach candidate that matches the approach's first fix
                                // is swapped for the approach's own waypoint object, so its
                                // OwnerType and neighbour links come from the approach.
                                if (found.Matches(approach.NamedWpts.First()))
                                {
                                    found = approach.NamedWpts.First();
                                }
                            }

                            // A hold entry in the approach sets both starts: vectors begin at the
                            // hold entry and the approach starts at its first fix. The leads
                            // depend on how the hold lines up with the final.
                            if (approach.NamedWpts.Any(w => w.IsHoldEntry))
                            {
                                var holdEntry = approach.NamedWpts.Find(w => w.IsHoldEntry);

                                // Aircraft should be going nearly the same direction as the initial leg of the hold
                                // i.e. the current entry procedure has been removed by the user, but the hold remains.
                                // So we must compensate by going more direct to the final to shorten the hold.
                                if (Math.Abs(Geo.GetTurnToCourseDegrees(holdEntry.Track, holdEntry.Position.BearingToMag(approach.FinalWpts.First().Position, approach.Airport.MagVar))) >= 90)
                                {
                                    // The plane is basically going the opposite direction as the approach so force vector 
                                    // into the hold and continue processing for IAF regardless of distance.
                                    if (approach.FinalWpts.Count > 1 &&
                                        Math.Abs(Geo.GetDistanceOffCourseNM(approach.FinalWpts[0].Position, approach.FinalWpts[1].Position, holdEntry.Position)) > (vectorLegDistNM * 2))
                                    {
                                        // If the hold is more than two legs off the line through
                                        // the first two final waypoints, vectors start three legs
                                        // before the hold and the approach two legs before its
                                        // first fix. Closer in, both use two legs.
                                        VectorStartWpt = holdEntry;
                                        VectorStartLeadSeconds = second * 3;
                                        ApprStartLeadSeconds = second * 2;
                                        ApprStartWpt = approach.NamedWpts.First();
                                    }
                                    else if (approach.FinalWpts.Count > 0) // First Wpt is IAF.
                                    {
                                        ApprStartWpt = approach.NamedWpts.First();
                                        ApprStartLeadSeconds = second * 2;

                                        VectorStartWpt = holdEntry;
                                        VectorStartLeadSeconds = second * 2;
                                    }
                                }
                                // approach.FinalWpts[0] is interpreted to be the IAF, and FinalWpts[1] the FAF. 
                                // Maybe we are not going in the exact direction of the hold, but we need to back-track at least 100 degrees
                                // to turn towards the IAF.
                                else if (approach.FinalWpts.Count > 1 &&
                                    Math.Abs(Geo.GetTurnToCourseDegrees(holdEntry.Track, (int)approach.FinalBearing)) > 100 &&
                                    Math.Abs(Geo.GetDistanceOffCourseNM(approach.FinalWpts[0].Position, approach.FinalWpts[1].Position, holdEntry.Position)) > (vectorLegDistNM * 2))
                                {
                                    // Too far off course to get directly to IAF-FAF without vectors.
                                    ApprStartWpt = approach.NamedWpts.First();
                                    // If the hold's track is more than 100 degrees off the final
                                    // and the hold is more than two legs off the final line, the
                                    // approach starts two legs early and vectors one leg early.
                                    ApprStartLeadSeconds = second * 2;
                                    VectorStartWpt = holdEntry;
                                    VectorStartLeadSeconds = second;
                                }
                                // Figure out if we need to head directly for the IAF-FAF path, or just get vectored from the
                                // hold exit to the IAF.
                                else if (approach.NamedWpts.Count > 0)
                                {
                                    // This overload of TurnToFinalDegrees takes only the hold
                                    // entry position. A turn under 100 degrees gives a one-leg
                                    // vector lead; otherwise the lead is 2.5 legs, e.g. 150 s for
                                    // a 60 s leg.
                                    if (Math.Abs(approach.TurnToFinalDegrees(holdEntry.Position)) < 100)
                                    {
                                        // Just go straight to IAF
                                        ApprStartWpt = approach.NamedWpts.First();
                                        ApprStartLeadSeconds = second * 2;
                                        VectorStartWpt = holdEntry;
                                        VectorStartLeadSeconds = second;
                                    }
                                    else
                                    {
                                        // Usually can't fly the STAR - so we need vectors more towards the initial approach fix.
                                        ApprStartWpt = approach.NamedWpts.First();
                                        ApprStartLeadSeconds = second * 2;
                                        VectorStartWpt = holdEntry;
                                        VectorStartLeadSeconds = (int)(second * 2.5);
                                    }
                                }
                            }
                            else if (approach.ActiveTransition.FullWpts.Count > 0 && approach.ActiveTransition.FullWpts.First().Identifier == found.Identifier)
                            {
                                // if we are bypassing the STAR.
                                if (route.Wpts.Count == 0 || (route.Wpts.Count > 0 && route.Wpts.Last().Identifier != approach.ActiveTransition.NamedWpts.First().Identifier))
                                {
                                    // Here the candidate is the transition's first fix and the
                                    // route does not end there. Vectors start at the destination
                                    // waypoint or at that fix, with a lead of at least two legs.
                                    if ((route.Wpts.Count == 0 || (route.Wpts.Count > 0 && route.Wpts.Last().Identifier != approach.ActiveTransition.NamedWpts.First().Identifier)) ||
                                        DepartureAirport.Position.DistanceTo(DestinationAirport.Position) < DepartureAirport.Position.DistanceTo(approach.ActiveTransition.NamedWpts.First().Position))
                                    {
                                        VectorStartWpt = DestinationWpt;
                                    }
                                    else
                                    {
                                        VectorStartWpt = approach.ActiveTransition.NamedWpts.First();
                                    }
                                    VectorStartLeadSeconds = second * 2;

                                    if (route.Wpts.Count == 0 || (route.Wpts.Count > 0 && route.Wpts.Last().Identifier != approach.ActiveTransition.NamedWpts.First().Identifier))
                                    {
                                        var fromStart = DestinationAirport.Position.DistanceTo(approach.ActiveTransition.NamedWpts.First().Position);
                                        // The lead is raised to the time needed to cover the
                                        // distance from the destination airport to the
                                        // transition's first fix. That time uses 120 kt, or the
                                        // profile's ApprTAS when it is positive: 30 nm at 120 kt
                                        // gives 900 s.
                                        var leadable = (int)(fromStart / 120 * 3600);
                                        if (acftProfile != null)
                                        {
                                            if (acftProfile.ApprTAS > 0) leadable = (int)(fromStart / acftProfile.ApprTAS * 3600);
                                        }

                                        VectorStartLeadSeconds = Math.Max(leadable, VectorStartLeadSeconds);
                                    }
                                }                                            
                                else
                                {
                                    // The route already ends at the transition start, so the
                                    // approach starts at found 1.5 legs early.
                                    ApprStartLeadSeconds = (int)(second * 1.5);

                                    // IAFFAFDist is measured from the list's last entry, which is
                                    // the destination, to found.
                                    var IAFFAFDist = vectorStartWpts.Last().GetDistanceTo(found.Position);
                                    if (vectorStartWpts.Count > 0)
                                    {
                                        // Extra time is added when found is not in the working
                                        // list, lies within 60 nm of the destination, and is owned
                                        // by neither APPR nor a transition. It is the time to fly
                                        // that distance at ground speed capped at 250 kt, falling
                                        // back to the ATC and then the GPS plan ground speed; 30
                                        // nm at 200 kt adds 540 s.
                                        if (vectorStartWpts.FindIndex(w => w.Matches(found)) == -1 && IAFFAFDist < 60)
                                        {
                                            if (found.OwnerType != WptOwnerType.APPR)
                                            {
                                                if (found.OwnerType != WptOwnerType.ApprTransition)
                                                {
                                                    ApprStartLeadSeconds += (int)(IAFFAFDist / Math.Min(250, DataMgr.userAcft.GS > 0 ? DataMgr.userAcft.GS : DataMgr.ATCFltPlan.PlanGS > 0 ? DataMgr.ATCFltPlan.PlanGS : DataMgr.GPSFltPlan.PlanGS) * 3600);
                                                }
                                            }
                                        }
                                    }
                                    ApprStartWpt = found;
                                }
                            }
                            else if (approach.ActiveTransition.FullWpts.Any(w => w.Matches(found)))
                            {
                                // We are ON the STAR
                                ApprStartLeadSeconds = second;
                                // The approach start is the fix before found in its own sequence,
                                // with a one-leg lead.
                                ApprStartWpt = found.PreviousWaypoint; // applies in transition only
                            }
                            // Check if we can expect to follow the STAR as-is
                            else if (approach.NamedWpts.Count > 0 && approach.NamedWpts.First().Track > 0 &&
                                Math.Abs(Geo.TurnToBearingDegrees((float)approach.NamedWpts.First().Position.BearingToMag
                                    (approach.FinalWpts.First().Position, approach.Airport.MagVar), (float)approach.FinalBearing)) < 5 &&
                                Math.Abs(Geo.TurnToBearingDegrees((float)approach.NamedWpts.First().Track, (float)approach.FinalBearing)) > 90)
                            {
                                // The approach's first fix points straight at the final (bearing
                                // within 5 degrees) but its own inbound track is more than 90
                                // degrees off it. Vectors therefore start at found two legs early.
                                VectorStartWpt = found;
                                VectorStartLeadSeconds = second * 2;
                            }
                            // if the wpt is abeam the FAF we should perform teardrop entry, and turn towards the final,
                            // instead of having the vectoring aircraft fly along the STAR.
                            else if (turnNeeded > 120 && !approach.NamedWpts.Any(w => w.OwnerType == WptOwnerType.HOLD))
                            {
                                // For a turn over 120 degrees with no hold, both starts are set
                                // when found is more than two legs off the line through the
                                // approach's first two fixes: vectors 2.5 legs early and the
                                // approach two legs early. Nearer that line, only the approach
                                // start is set.
                                if (approach.NamedWpts.Count > 1 &&
                                   Math.Abs(Geo.GetDistanceOffCourseNM(approach.NamedWpts[0].Position, approach.NamedWpts[1].Position, found.Position)) > (2 * vectorLegDistNM))
                                {
                                    ApprStartWpt = approach.NamedWpts.First();
                                    ApprStartLeadSeconds = second * 2;
                                    VectorStartWpt = found;
                                    VectorStartLeadSeconds = (int)(second * 2.5);

                                    // Sanity check is to ensure that if there is a Tight turn around where the resume needs to be, we can short-cut and resume earlier
                                    // using RESUME APPROACH, should be the one measure of last resort.
                                    if (DataMgr.userAcft != null && DataMgr.userAcft.OnGround == false && DataMgr.userAcft.Position.DistanceTo(VectorStartWpt.Position)
                                        > DataMgr.userAcft.Position.DistanceTo(approach.FinalWpts.Last().Position) &&
                                        Math.Abs(DataMgr.userAcft.TurnToPosition(approach.FinalWpts.Last().Position)) < 90)
                                    {
                                        // Some extra time is added for an airborne aircraft that
                                        // is nearer the last final waypoint than the vector start
                                        // and less than 90 degrees off it. It is the time to fly
                                        // from the vector start to that waypoint; 12 nm at 160 kt
                                        // adds 270 s.
                                        VectorStartLeadSeconds += (int)(VectorStartWpt.Position.DistanceTo(approach.FinalWpts.Last().Position) / BlendedApprSpeed * 3600);
                                    }
                                }
                                else if (approach.NamedWpts.Count > 0)
                                {
                                    ApprStartWpt = approach.NamedWpts.First();
                                    ApprStartLeadSeconds = (int)(second * 2);
                                }
                            }
                            else if (ForceVectors)
                            {
                                // If ForceVectors is set and none of the cases above apply,
                                // vectors start at found 2.5 legs early.
                                VectorStartLeadSeconds = (int)(second * 2.5);
                                VectorStartWpt = found;
                            }
                            else if (route.Count() > 0 && route.Last().Matches(approach.NamedWpts.First()))
                            {
                                // A route that ends on the approach's first fix joins the approach
                                // there 1.25 legs early.
                                ApprStartWpt = route.Last();
                                ApprStartLeadSeconds = (int)(second * 1.25);
                            }
                            else if (found.Identifier == DepartureAirport.IcaoCode)
                            {
                                // found is the departure airport, which comes from the fallback
                                // cascade. The approach starts at the destination waypoint, and
                                // the lead comes from an intercept geometry.
                                ApprStartWpt = DestinationWpt;

                                int rotateLeft = 0;
                                // rotateLeft is +70 when the turn from the approach start's track
                                // to the second approach fix's track is zero or negative, else
                                // -70. The radial is the reciprocal of the transition's second
                                // full waypoint track, rotated by that amount: 090 with +70 gives
                                // (90 + 70 + 180) % 360 = 340.
                                if (Geo.TurnToBearingDegrees(ApprStartWpt.Track, approach.NamedWpts[1].Track) <= 0)
                                {
                                    rotateLeft = 70;
                                }
                                else
                                {
                                    rotateLeft = -70;
                                }

                                int IAFtoFAFDiff = (approach.ActiveTransition.FullWpts[1].Track + rotateLeft + 180) % 360;
                                // That radial is crossed with the radial from vsw along the
                                // approach start's track. The lead is the flight time over the
                                // remaining distance at PlanGS, or half a leg when the radials do
                                // not meet. The final pass recomputes leads for approach starts on
                                // the destination, so this value can be replaced.
                                var IAFFAFIntersect = Geo.GetIntersectionOfRadialsDeg(approach.NamedWpts.First().Position, IAFtoFAFDiff, vsw.Position, ApprStartWpt.Track);
                                if (IAFFAFIntersect != null)
                                {
                                    var FAFIAFDist = DistanceToWpt(IAFFAFIntersect, ApprStartWpt, true, null, false);
                                    ApprStartLeadSeconds = Convert.ToInt32(FAFIAFDist / PlanGS * 3600);
                                }
                                else
                                {
                                    ApprStartLeadSeconds = second / 2;
                                }
                            }
                            else
                            {
                                // Default for the transition branch: join the approach at found
                                // 1.5 legs early.
                                ApprStartLeadSeconds = (int)(second * 1.5);
                                ApprStartWpt = found;
                            }
                        }
                        else
                        {
                            // With no transition and a turn under 70 degrees, a better candidate
                            // is searched for in the working list. The search steps back from the
                            // fix before the destination while it is at least as far from the
                            // list's first entry as the IAF is. A list of two or fewer entries
                            // uses the departure airport instead, unless found already names it.
                            if (turnNeeded < 70)
                            {
                                // generating a vector entry to starting approach/ departure from the downwind leg for departing airports
                                // and if the aircraft is closer to departure. still not the right turn but can be adjusted with speed.
                                if (vectorStartWpts.Count > 2)
                                {
                                    int tryVSW = vectorStartWpts.Count - 2;
                                    while (tryVSW > 0 && approach.IAF != null && vectorStartWpts[0].GetDistanceTo(vectorStartWpts[tryVSW].Position) >= 
                                        vectorStartWpts[0].GetDistanceTo(approach.IAF.Position)) tryVSW--;

                                    found = vectorStartWpts[tryVSW];
                                }
                                else if (found == null || !found.Identifier.StartsWith(DepartureAirportICAO))
                                {
                                    found = new Wpt(DepartureAirport);
                                }
                            }

                            // && binds tighter than ||, so vectors are used in four cases: when
                            // forced, when the turn exceeds 40 degrees, for any visual
                            // straight-in, or for a VOR, VORTAC or VOR_DME approach whose first
                            // named fix is its first final waypoint.
                            if (ForceVectors || turnNeeded > 40 || (approach.Type == ApproachType.VisualStraightIn || 
                                new [] { ApproachType.VOR, ApproachType.VORTAC , ApproachType.VOR_DME }.Contains(approach.Type) && approach.NamedWpts.Count > 0 &&
                                approach.FinalWpts.Count > 0 && approach.NamedWpts.First().Matches(approach.FinalWpts.First())))
                            {
                                if (ActiveSTAR != null)
                                {
                                    // With a STAR and a turn over 120 degrees, vectors start at
                                    // found when it is more than two legs off the approach's first
                                    // leg, or when its track is within 90 degrees of the second
                                    // fix's track; otherwise an approach start is set. Smaller
                                    // turns get vectors. Every lead here is 2.5 legs.
                                    if (turnNeeded > 120)
                                    {
                                        if (approach.NamedWpts.Count > 1 &&
                                            Math.Abs(Geo.GetDistanceOffCourseNM(approach.NamedWpts[0].Position, approach.NamedWpts[1].Position, found.Position)) > (2 * vectorLegDistNM))
                                        {
                                            VectorStartWpt = found;
                                            VectorStartLeadSeconds = (int)(second * 2.5);
                                        }
                                        else if (approach.NamedWpts.Count > 1 &&
                                            Math.Abs(Geo.GetTurnToCourseDegrees(found.Track, approach.NamedWpts[1].Track)) < 90)
                                        {
                                            VectorStartWpt = found;
                                            VectorStartLeadSeconds = (int)(second * 2.5);
                                        }
                                        else
                                        {
                                            ApprStartWpt = found;
                                            ApprStartLeadSeconds = (int)(second * 2.5);
                                        }
                                    }
                                    else
                                    {
                                        VectorStartWpt = found;
                                        VectorStartLeadSeconds = (int)(second * 2.5);
                                    }

                                    // A candidate nearer the airport than the start of the final
                                    // switches vectors to the destination waypoint and adds the
                                    // time to fly the final segment: second 60 with 8 nm at 160 kt
                                    // gives 150 + 180 = 330 s. Any approach start already set in
                                    // this branch stays.
                                    if (found.Position.DistanceTo(DestinationAirport.Position) < found.Position.DistanceTo(approach.FinalWpts.First().Position))
                                    {
                                        var trackToFAF = approach.FinalWpts.First().Position.DistanceTo(approach.FinalWpts.LastOrDefault().Position);
                                        VectorStartLeadSeconds = (int)(second * 2.5 + trackToFAF / BlendedApprSpeed * 3600);
                                        VectorStartWpt = DestinationWpt;
                                    }
                                }
                                // No STAR, but approach could be STRAIGHT INs or VORs or start after route is completed.
                                else if (DepartureAirport != null && DestinationAirport != null &&
                                    DepartureAirport.Position.DistanceTo(found.Position) > DepartureAirport.Position.DistanceTo(approach.FinalWpts.First().Position))
                                {
                                    // With no STAR and the candidate beyond the start of the final
                                    // (measured from the departure), vsw walks back through the
                                    // working list. Each passed entry is removed, until vsw is no
                                    // farther than the final's last waypoint or the walk leaves
                                    // the list.
                                    vsw = found;
                                    while (vsw.PreviousWaypoint != null && DepartureAirport.Position.DistanceTo(vsw.Position) > DepartureAirport.Position.DistanceTo(approach.FinalWpts.Last().Position))
                                    {
                                        var at = vectorStartWpts.IndexOf(vsw);
                                        if (at > 0 && vectorStartWpts.Count > at)
                                        {
                                            vsw = vectorStartWpts[at - 1];
                                            vectorStartWpts.RemoveAt(at);
                                        }
                                        else break;
                                    }

                                    // Entries were removed, so each remaining entry's track and
                                    // distance are recomputed from its predecessor. These are the
                                    // shared route waypoint objects.
                                    if (vsw != found)
                                    {
                                        // now reset the tracks and distances
                                        for (int at = vectorStartWpts.Count - 1; at > 0; at--)
                                        {
                                            vectorStartWpts[at].Track = vectorStartWpts[at - 1].Position.BearingToMag(vectorStartWpts[at].Position, DestinationAirport.MagVar);
                                            vectorStartWpts[at].TrackDistance = vectorStartWpts[at - 1].Position.DistanceTo(vectorStartWpts[at].Position);
                                        }
                                    }
                                    // trackDistanceDiff is how much farther from the departure the
                                    // final's first waypoint is than its last. The lead is two
                                    // legs plus that distance at the blended speed; for example,
                                    // 10 nm at 150 kt adds 240 s.
                                    var trackDistanceDiff = DepartureAirport.Position.DistanceTo(approach.FinalWpts.First().Position) - DepartureAirport.Position.DistanceTo(approach.FinalWpts.Last().Position);

                                    VectorStartLeadSeconds = (int)(second * 2 + trackDistanceDiff / BlendedApprSpeed * 3600);

                                    // if we are after the FAF, set the vectors to dest.
                                    if (trackDistanceDiff > 0)
                                    {
                                        // A positive difference means the final heads back toward
                                        // the departure. In that case the vector start is found
                                        // when the along-route distance from the departure to the
                                        // destination exceeds the distance to found, and the
                                        // destination waypoint otherwise.
                                        if (DistanceToWpt(DepartureAirport.Position, DestinationWpt, true, vectorStartWpts[1], false) >
                                            DistanceToWpt(DepartureAirport.Position, found, true, DisplayRoute[1], false))
                                        {
                                            VectorStartWpt = found;
                                        }
                                        else
                                            VectorStartWpt = DestinationWpt;
                                    }
                                    else
                                        VectorStartWpt = found;
                                }
                                else if (found != null && found.Position != null && found.Position.DistanceTo(approach.FinalWpts.First().Position) > 30 || approach.Type == ApproachType.VisualStraightIn)
                                {
                                    // Vectors default to the destination waypoint. With more than
                                    // two list entries, they move to the entry right after the
                                    // last one that is not farther from the departure than the
                                    // destination. For entries A, B, C, D and the destination,
                                    // where only C and D lie beyond, vswIdx stops at B and C is
                                    // used.
                                    VectorStartWpt = DestinationWpt;

                                    if (vectorStartWpts.Count > 2)
                                    {
                                        int vswIdx = vectorStartWpts.Count - 2;
                                        var vswWpt = vectorStartWpts[vswIdx];
                                        while (vswIdx > 0 && DepartureAirport.Position.DistanceTo(vswWpt.Position) > DepartureAirport.Position.DistanceTo(DestinationWpt.Position))
                                        {
                                            vswIdx--;
                                            vswWpt = vectorStartWpts[vswIdx];
                                        }
                                        if (vectorStartWpts.Count > vswIdx + 1)
                                        {
                                            VectorStartWpt = vectorStartWpts[vswIdx + 1];
                                        }
                                    }

                                    // A vector start beyond the destination distance gets the
                                    // larger of three legs and 1.5 times the final's flying time.
                                    // A 10 nm final at 150 kt gives 360 s, which beats 180 s for a
                                    // 60 s leg.
                                    if (DepartureAirport.Position.DistanceTo(VectorStartWpt.Position) > DepartureAirport.Position.DistanceTo(DestinationWpt.Position))
                                    {
                                        VectorStartLeadSeconds = (int)Math.Max(second * 3, approach.FinalDistance / BlendedApprSpeed * 3600 * 1.5);
                                    }
                                    else if ((Math.Abs(approach.TurnToFinalDegrees(this, vsw.Position)) == turnNeeded))
                                    {
                                        int angleOut = 0;
                                        int vecSum = 0;
                                        long trackInto = approach.FinalBearing;
                                        var outPoint = approach.NamedWpts.First().Position;

                                        if (approach.TurnToFinalDegrees(this, vsw.Position) < 0)
                                        {
                                            angleOut = 45;
                                        }
                                        else
                                        {
                                            angleOut = -45;
                                        }
                                        long bearingFrmFAF = (trackInto + angleOut + 180) % 360;
                                        var ip1 = Geo.GetIntersectionOfRadialsDeg(outPoint, bearingFrmFAF, vsw.Position, VectorStartWpt.Track);

                                        // Each pass widens angleOut by 15 degrees until the
                                        // radials meet and the intercept needs at least a 90
                                        // degree turn onto trackInto. Past 135 degrees, while the
                                        // anchor is still the approach's first fix, the anchor
                                        // moves one vector leg sideways. trackInto then becomes
                                        // the reciprocal of that sideways track and angleOut
                                        // restarts at 45.
                                        while (ip1 == null || Math.Abs(vecSum) < 90)
                                        {
                                            angleOut = Math.Sign(angleOut) * (Math.Abs(angleOut) + 15);
                                            if (Math.Abs(angleOut) > 135)
                                            {
                                                if (outPoint.Matches(approach.NamedWpts.First().Position))
                                                {
                                                    long perpTrack = Math.Sign(angleOut) * -90 + trackInto;
                                                    outPoint = Geo.GetLatLonOfRadialDistanceNM(outPoint, perpTrack, vectorLegDistNM);
                                                    trackInto = (perpTrack + 180) % 360;
                                                    angleOut = 45 * Math.Sign(angleOut);
                                                }
                                            }
                                            bearingFrmFAF = (trackInto + angleOut + 180) % 360;
                                            ip1 = Geo.GetIntersectionOfRadialsDeg(outPoint, bearingFrmFAF, vsw.Position, VectorStartWpt.Track);
                                            if (ip1 != null)
                                            {
                                                vecSum = Geo.TurnToBearingDegrees(ip1.BearingToTrue(outPoint), (int)trackInto);
                                            }
                                        }
                                        // The lead depends on the leg from the intercept to the
                                        // vector start. A bearing more than 90 degrees off the
                                        // final gives one leg's time. More than 45 degrees with a
                                        // DistanceToWpt of at least 90 gives two legs' time. A
                                        // DistanceToWpt under 90 gives that distance's time, e.g.
                                        // 20 at 150 kt is 480 s. Otherwise the vector start
                                        // becomes an approach start 2.5 legs early.
                                        if (ip1 != null)
                                        {
                                            var dist2 = DistanceToWpt(ip1, VectorStartWpt, true, null, true);
                                            var vecRight = Math.Abs(Geo.TurnToBearingDegrees((float)ip1.BearingToTrue(VectorStartWpt.Position), (float)approach.FinalBearing));
                                            if (vecRight > 90)
                                            {
                                                VectorStartLeadSeconds = Convert.ToInt32(vectorLegDistNM / BlendedApprSpeed * 3600);
                                            }
                                            else
                                            if (vecRight > 45 && dist2 >= 90)
                                            {
                                                VectorStartLeadSeconds = Convert.ToInt32(vectorLegDistNM * 2 / BlendedApprSpeed * 3600);
                                            }
                                            else if (dist2 < 90)
                                            {
                                                VectorStartLeadSeconds = Convert.ToInt32(dist2 / BlendedApprSpeed * 3600);
                                            }
                                            else
                                            {
                                                ApprStartWpt = VectorStartWpt;
                                                ApprStartLeadSeconds = (int)(second * 2.5);
                                                VectorStartWpt = null;
                                                VectorStartLeadSeconds = 0;
                                            }
                                        }
                                        else
                                        {
                                            VectorStartLeadSeconds = (int)(second * 1.5);
                                        }
                                    }
                                    else
                                    {
                                        // When the turn from vsw does not equal turnNeeded, the
                                        // lead is two thirds of a leg, e.g. 60 for a 90 s leg.
                                        VectorStartLeadSeconds = (int)(second / 1.5);
                                    }
                                }
                                else if (new[] { ApproachType.VOR, ApproachType.VORTAC, ApproachType.VOR_DME }.Contains(approach.Type) &&
                                    approach.NamedWpts.First().Matches(approach.FinalWpts.First()))
                                {
                                    // For a VOR-type approach that starts at its final, vectors
                                    // start at found. The lead is one leg plus 1.5 times the
                                    // final's flying time when found lies beyond the final start
                                    // and both see the destination within 40 degrees of each
                                    // other; otherwise it is half a leg.
                                    VectorStartWpt = found;
                                    if (found.Position.DistanceTo(DestinationWpt.Position) > found.Position.DistanceTo(approach.FinalWpts.First().Position) &&
                                        Math.Abs(Geo.TurnToBearingDegrees(found.Position.BearingToTrue(DestinationWpt.Position), approach.FinalWpts.First().Position.BearingToTrue(DestinationWpt.Position))) < 40)
                                    {
                                        VectorStartLeadSeconds = (int)(second + approach.FinalDistance / BlendedApprSpeed * 3600 * 1.5);
                                    }
                                    else
                                    {
                                        VectorStartLeadSeconds = second / 2;
                                    }
                                }
                                else
                                {
                                    // The remaining vector cases use found, or present position
                                    // when found is missing. On the approach's first fix, vectors
                                    // go to the destination 2.5 legs early. If found is nearer the
                                    // airport than that fix, they go to the destination 1.5 legs
                                    // early. Otherwise vectors start at found half a leg early.
                                    if (found == null || found.Position == null)
                                    {
                                        found = new Wpt(DataMgr.userAcft.Position, "Present Posn", magVar: (float)DataMgr.userAcft.MagVar);
                                    }

                                    if (found.Equals(approach.NamedWpts.First()))
                                    {
                                        // We are on the STAR
                                        VectorStartWpt = DestinationWpt;
                                        // STAR-> APPR transition is to be moving in one plane for about 1 minute and measurable, after it is issued
                                        VectorStartLeadSeconds = (int)(second * 2.5);
                                    }
                                    else if (found.Position.DistanceTo(DestinationAirport.Position) < found.Position.DistanceTo(approach.NamedWpts.First().Position))
                                    {
                                        VectorStartWpt = DestinationWpt;
                                        VectorStartLeadSeconds = (int)(second * 1.5);
                                    }
                                    else
                                    {
                                        VectorStartWpt = found;
                                        VectorStartLeadSeconds = Convert.ToInt32(second * 0.5);
                                    }
                                }
                            }
                            else
                            {
                                // No vectors are needed here. The approach starts two legs early
                                // at the STAR's last fix, or at the one before it when the last
                                // names the destination airport.
                                ApprStartLeadSeconds = second * 2;
                                if (ActiveSTAR != null)
                                {
                                    ApprStartWpt = ActiveSTAR.NamedWpts.LastOrDefault();
                                    if (ActiveSTAR.NamedWpts.Count > 1)
                                    {
                                        if (ApprStartWpt.Identifier.ToUpper().Contains(DestinationAirportICAO))
                                        {
                                            ApprStartWpt = ActiveSTAR.NamedWpts[ActiveSTAR.NamedWpts.Count - 2];
                                        }
                                    }
                                }
                                else if (approach.ActiveTransition == null && approach.Transitions != null && approach.Transitions.Count > 0 && route.Wpts.Count > 0 &&
                                    approach.Transitions.Any(w => w.FlightPlanWpts.Any(x => x.Identifier.ContainsAny(route.Wpts.Select(y => y.Identifier)))))
                                {
                                    // With no STAR and no active transition, the first transition
                                    // whose FlightPlanWpts identifiers contain any route
                                    // identifier is activated on the approach, and found becomes
                                    // the approach start.
                                    var plannedTransition = approach.Transitions.Where(w => w.FlightPlanWpts.Any(x => x.Identifier.ContainsAny(route.Wpts.Select(y => y.Identifier)))).FirstOrDefault();
                                    if (plannedTransition != null)
                                    {
                                        approach.ActiveTransition = plannedTransition;
                                        ApprStartWpt = found;
                                    }
                                }
                                else if (route.Count() > 0 && route.Last() != null &&
                                    found.Position.DistanceTo(route.Last().Position) > found.Position.DistanceTo(approach.FinalWpts.First().Position))
                                {
                                    // When the route's last fix is farther from found than the
                                    // final start is, a positive off-course value makes the
                                    // route's last fix the approach start; otherwise the IAF is
                                    // used.
                                    double offtrack = Geo.GetDistanceOffCourseNM(found.Position, route.Last().Position, approach.FinalWpts.First().Position);
                                    if (offtrack > 0)
                                    {
                                        int angle = 60;
                                        // This rewrites the first final waypoint's Track to the
                                        // second's plus 60. The reciprocal radials of the final
                                        // and of the route's last leg are then intersected.
                                        approach.FinalWpts.First().Track = approach.FinalWpts[1].Track + angle;
                                        var secntWpt = Geo.GetIntersectionOfRadialsDeg(approach.FinalWpts.First().Position,
                                            (approach.FinalWpts[1].Track + 180) % 360, route.Last().Position, (route.Last().Track + 180) % 360);

                                        // dist is the distance from the route's last fix to that
                                        // intersection, or to the final start when the radials do
                                        // not meet. Between 0 and 60 nm, a third of its flying
                                        // time at cruise TAS is added: 30 nm at 300 kt adds 120 s.
                                        double dist = route.Last().Position.DistanceTo(approach.FinalWpts.First().Position);
                                        if (secntWpt != null && secntWpt.IsEmpty == false) dist = secntWpt.DistanceTo(route.Last().Position);

                                        if (dist > 0 && dist < 60)
                                        {
                                            ApprStartLeadSeconds += (int)(dist / AircraftProfileMgr.CurrentAcftProfile.CruiseTAS * 3600) / 3; // push us back (earlier time)
                                        }

                                        ApprStartWpt = route.Last();
                                    }
                                    else
                                    {
                                        ApprStartWpt = approach.IAF;
                                    }
                                }
                                else
                                {
                                    // When none of these apply, the approach starts at the
                                    // destination waypoint.
                                    ApprStartWpt = DestinationWpt;
                                }
                            }
                        }

                        if (ForceVectors)
                        {
                            // When setting up vectored approaches, make sure we are invariable back in vector mode after the such
                            // setup is complete.
                            if (VectorStartWpt == null)
                            {
                                // An approach-only result is discarded in favour of vectors to the
                                // destination, three legs early.
                                ApprStartWpt = null;
                                ApprStartLeadSeconds = 0;
                                VectorStartWpt = DestinationWpt;
                                VectorStartLeadSeconds = second * 3;
                            }
                        }
                    }
                }

                // verify track of all pseudo points.
                if (vectorStartWpts.Count > 0)
                {
                    // If the list's last entry has no track, every entry after the first gets the
                    // magnetic bearing and distance from its predecessor, using the approach
                    // airport's variation. These are shared route waypoints, so DisplayRoute sees
                    // the values.
                    if (vectorStartWpts.Last().Track == 0)
                    {
                        for (int at = 1; at < vectorStartWpts.Count; at++)
                        {
                            vectorStartWpts[at].Track = vectorStartWpts[at - 1].Position.BearingToMag(vectorStartWpts[at].Position, approach.Airport.MagVar);
                            vectorStartWpts[at].TrackDistance = vectorStartWpts[at - 1].Position.DistanceTo(vectorStartWpts[at].Position);
                        }
                    }
                }

                if (ApprStartWpt != null)
                {
                    // Setting ArrivalStartPoint in both cases is done as soon as the above code determines that
                    // ApprStartWpt is not null   
                    ArrivalStartPoint = null;

                    // A negative lead is replaced by one leg.
                    if (ApprStartLeadSeconds < 0)
                        ApprStartLeadSeconds = second;

                    // With a STAR and an active transition, the approach start is walked back past
                    // APPR and transition fixes to the first fix outside them, or to one with no
                    // predecessor. The arrival point is then placed the lead's distance before it:
                    // 120 s at 150 kt is 5 nm.
                    if (ActiveSTAR != null && approach != null && approach.ActiveTransition != null)
                    {
                        while (ApprStartWpt.PreviousWaypoint != null && (ApprStartWpt.OwnerType == WptOwnerType.ApprTransition || ApprStartWpt.OwnerType == WptOwnerType.APPR))
                        {
                            ApprStartWpt = ApprStartWpt.PreviousWaypoint; // Backup to fix at times when IAF is designated but runway is not set to do a procedure turn.
                        }

                        ArrivalStartPoint = GetPointBeforeWpt(ApprStartWpt, ApprStartLeadSeconds * BlendedApprSpeed / 3600);
                    }
                    else if (ApprStartWpt.Position.Equals(DestinationWpt.Position))
                    {
                        // An approach start on the destination repeats the intercept geometry used
                        // for departure-airport candidates. This happens when found is nearer the
                        // transition's first fix, or the approach's first fix, than the
                        // destination. Otherwise FAFIAFDist stays 0, and that is the distance
                        // passed to GetPointBeforeWpt.
                        double FAFIAFDist = 0;
                        if (approach.ActiveTransition != null && found.Position.DistanceTo(approach.ActiveTransition.NamedWpts.First().Position) < found.Position.DistanceTo(ApprStartWpt.Position) || found.Position.DistanceTo(approach.NamedWpts.First().Position) < found.Position.DistanceTo(ApprStartWpt.Position))
                        {
                            int rotateLeft = 0;
                            if (Geo.TurnToBearingDegrees(ApprStartWpt.Track, approach.NamedWpts[1].Track) <= 0)
                            {
                                rotateLeft = 70;
                            }
                            else
                            {
                                rotateLeft = -70;
                            }

                            int trackSide = ApprStartWpt.Track;

                            if (approach.ActiveTransition != null)
                            {
                                // The transition's second leg supplies the track when a transition
                                // is active; otherwise the approach start's own track is used.
                                trackSide = approach.ActiveTransition.FullWpts[1].Track;
                            }

                            int IAFtoFAFDiff = (trackSide + rotateLeft + 180) % 360;
                            var IAFFAFIntersect = Geo.GetIntersectionOfRadialsDeg(approach.NamedWpts.First().Position, IAFtoFAFDiff, vsw.Position, ApprStartWpt.Track);
                            if (IAFFAFIntersect != null)
                            {
                                FAFIAFDist = DistanceToWpt(IAFFAFIntersect, ApprStartWpt, true, null, false);
                                // A DistanceToWpt of 80 or more gives a half-leg lead. Shorter
                                // ones give the flight time at PlanGS, e.g. 20 at 240 kt is 300 s.
                                if (FAFIAFDist < 80)
                                {
                                    ApprStartLeadSeconds = Convert.ToInt32(FAFIAFDist / PlanGS * 3600);
                                }
                                else
                                {
                                    ApprStartLeadSeconds = second / 2;
                                }
                            }
                            else
                            {
                                ApprStartLeadSeconds = second / 2;
                            }
                        }
                        ArrivalStartPoint = GetPointBeforeWpt(ApprStartWpt, FAFIAFDist);
                    }
                    else
                    {
                        // Otherwise the lead is turned into a distance before the approach start,
                        // using double arithmetic.
                        ArrivalStartPoint = GetPointBeforeWpt(ApprStartWpt, (double)ApprStartLeadSeconds * (double)BlendedApprSpeed / 3600);
                    }
                }
                else if (VectorStartWpt != null)
                {
                    // In the vector branch, a first arrival point is placed before the vector
                    // start. Later steps may replace it with an intercept nearer the approach.
                    ArrivalStartPoint = null;

                    // The distance is the larger of three legs and the lead's distance capped at
                    // 15. With 5 nm legs it is 15 whatever the lead. With 4 nm legs and a 240 s
                    // lead at 150 kt, min(15, 10) gives 10, which loses to 12.
                    var seconds = Math.Max(vectorLegDistNM * 3, Math.Min(15, VectorStartLeadSeconds * BlendedApprSpeed / 3600));
                    ArrivalStartPoint = GetPointBeforeWpt(VectorStartWpt, seconds);

                    // The vectored approach is built from that point if the approach still has no
                    // FAF and is not already being set up.
                    if (approach != null && approach.SettingUpVectoredApproach == false && approach.NamedWpts.Any(w => w.IsFAF()) == false)
                    {
                        approach.SetUpVectoredApproach(ArrivalStartPoint, VectorStartWpt.Track, this);
                    }

                    var vswDeviation = 0F;
                    var apprTrack = 0F;
                    // vswApprHdg starts at the entry before the list's last entry. Without a STAR,
                    // it steps back past entries farther from the departure than the destination
                    // airport.
                    int at = vectorStartWpts.Count - 2;
                    Wpt vswApprHdg = vectorStartWpts[at];

                    // Fix for vsw in holds
                    if (ActiveSTAR == null)
                    {
                        while (at > 0 && DepartureAirport.Position.DistanceTo(vswApprHdg.Position) > DepartureAirport.Position.DistanceTo(DestinationAirport.Position))
                        {
                            at--;
                            vswApprHdg = vectorStartWpts[at];
                        }
                    }
                    var vswApprStart = approach.NamedWpts.Find(w => w.IsIAF());
                    // When that entry belongs to the approach or a transition, the next entry
                    // becomes the heading reference. The IAF, or the first final waypoint, anchors
                    // a deviation radial.
                    if (new[] { WptOwnerType.APPR, WptOwnerType.ApprTransition }.Contains(vswApprHdg.OwnerType))
                    {
                        if (vectorStartWpts.Count > at + 1)
                        {
                            vswApprHdg = vectorStartWpts[at + 1];
                        }

                        if (vswApprStart == null) vswApprStart = approach.FinalWpts.First();

                        // vswAt is the fix after the IAF. An anchor not found in NamedWpts gives
                        // IndexOf -1, so vswAt becomes 0 and the first named fix supplies the
                        // track.
                        var vswAt = approach.NamedWpts.IndexOf(vswApprStart) + 1;
                        if (vswAt > -1 && vswAt < approach.NamedWpts.Count)
                        {
                            var vswTrack = approach.NamedWpts[vswAt].Track;

                            // The deviation is the true reciprocal of that track, offset 45
                            // degrees toward the turn's side. Track 090 with no variation gives
                            // 315 for a left turn and 225 for a right one; 0 is stored as 360.
                            if (Geo.TurnToBearingTurnDirection(vswApprHdg.Track, vswTrack) == TurnDirection.Left)
                            {
                                vswDeviation = (vswTrack + 225 + approach.Airport.MagVar) % 360;
                            }
                            else
                            {
                                vswDeviation = (vswTrack + 135 + approach.Airport.MagVar) % 360;
                            }
                            if (vswDeviation == 0) vswDeviation = 360;
                        }
                        else
                        {
                            // Without a fix after the IAF, the final bearing is used the same way.
                            if (Geo.TurnToBearingTurnDirection(vswApprHdg.Track, approach.FinalBearing) == TurnDirection.Left)
                            {
                                vswDeviation = (approach.FinalBearing + 225 + approach.Airport.MagVar) % 360;
                            }
                            else
                            {
                                vswDeviation = (approach.FinalBearing + 135 + 360 + approach.Airport.MagVar) % 360;
                            }
                            if (vswDeviation == 0) vswDeviation = 360;
                        }

                        // Scans the list from the end, where apprTrack is each entry's reciprocal
                        // true track. A deviation within 30 degrees of it is pushed 45 degrees
                        // away, and then the two radials are intersected. The first non-empty
                        // crossing within 75 nm of the airport replaces the arrival point.
                        for (at = vectorStartWpts.Count - 1; at > 0; at--)
                        {
                            apprTrack = (vectorStartWpts[at].Track + 180 + approach.Airport.MagVar) % 360;
                            if (apprTrack == 0) apprTrack = 360;
                            if (Math.Abs(Geo.TurnToBearingDegrees(apprTrack, vswDeviation)) < 30)
                            {
                                if (Geo.TurnToBearingDirection((int)apprTrack, (int)vswDeviation) == "Left")
                                {
                                    vswDeviation = (apprTrack - 45 + 360) % 360;
                                }
                                else
                                {
                                    vswDeviation = (apprTrack + 45) % 360;
                                }
                            }

                            var vswIP2 = Geo.GetIntersectionOfRadialsDeg(vswApprStart.Position, vswDeviation, vectorStartWpts[at].Position, apprTrack);
                            // Sometimes an intersect is out in space because it is incompatible with the approach. e.g. a hold exit vsw on a exact careen to the IAF
                            // causes the vswIP2 to be down the extended path from the IAF, thus moving the approach start after the IAF.
                            if (vswIP2 != null)
                            {
                                if (vswIP2.IsEmpty == false)
                                {
                                    if (vswIP2.DistanceTo(DestinationAirport.Position) < 75)
                                    {
                                        ArrivalStartPoint = vswIP2;
                                        break;
                                    }                                        
                                }
                            }
                        }
                    }
                    else
                    {
                        // The reverse lookup intersects the reciprocal of the IAF's next display
                        // leg with the reciprocal track from the list's next-to-last entry. The
                        // result is accepted only within 75 nm of the airport.
                        if (vswApprStart != null && ActiveApproach.IsActivated && ArrivalStartPoint == null) // reverse lookup so we can construct the wpts after or before.
                        {
                            // This goofy looking Arrivalstart point check means that if it is not null, keep the current value; because the next evaluation sets out
                            // in space, and breaks entire segments.
                            vswDeviation = (vswApprStart.NextDisplayWpt.Track + 180 + approach.Airport.MagVar) % 360;
                            var mostFAF = ListExtension.NextToLast(vectorStartWpts);
                            var vswIP2 = Geo.GetIntersectionOfRadialsDeg(vswApprStart.Position, vswDeviation, mostFAF.Position, (mostFAF.Track + 180 + approach.Airport.MagVar) % 360);
                            if (vswIP2 != null && vswIP2.IsEmpty == false && vswIP2.DistanceTo(DestinationAirport.Position) < 75)
                            {
                                ArrivalStartPoint = vswIP2;
                            }
                        }
                        else if (ArrivalStartPoint == null || ArrivalStartPoint.IsEmpty)
                        {
                            // Otherwise, when there is no arrival point, one is projected back
                            // from the heading reference along its reciprocal true track by the
                            // lead's distance. It is again accepted only within 75 nm.
                            vswDeviation = (vswApprHdg.Track + 180 + approach.Airport.MagVar) % 360;

                            var vswIP2 = Geo.GetLatLonOfRadialDistanceNM(vswApprHdg.Position, vswDeviation, VectorStartLeadSeconds * BlendedApprSpeed / 3600);
                            if (vswIP2 != null && vswIP2.IsEmpty == false)
                            {
                                if (vswIP2.DistanceTo(DestinationAirport.Position) < 75)
                                {
                                    ArrivalStartPoint = vswIP2;
                                }                                    
                            }
                        }
                    }

                    // When there is still no point, && binds tighter than ||. A two-entry list, or
                    // a last leg over three legs long whose turn value from the previous leg is
                    // under 90, puts the point three legs before the last entry. Otherwise it goes
                    // one leg before the entry preceding it.
                    if (ArrivalStartPoint == null)
                    {
                        if (vectorStartWpts.Count > 1 && vectorStartWpts.Last().TrackDistance > vectorLegDistNM * 3 &&
                            Geo.TurnToBearingDegrees(vectorStartWpts[vectorStartWpts.Count - 2].Track, vectorStartWpts.Last().Track) < 90 || vectorStartWpts.Count == 2)
                        {
                            ArrivalStartPoint = GetPointBeforeWpt(vectorStartWpts.Last(), vectorLegDistNM * 3, vectorStartWpts);
                        }
                        else if (vectorStartWpts.Count > 1)
                        {
                            ArrivalStartPoint = GetPointBeforeWpt(vectorStartWpts[vectorStartWpts.Count - 2], vectorLegDistNM, vectorStartWpts);
                        }
                    }
                    else
                    {
                        // When a point exists, the lead is at least the time from the vector start
                        // to it at the blended speed: 10 nm at 150 kt gives 240 s.
                        VectorStartLeadSeconds = Math.Max(VectorStartLeadSeconds, (int)(VectorStartWpt.Position.DistanceTo(ArrivalStartPoint) / BlendedApprSpeed * 3600));
                    }

                    if (approach != null)
                    {
                        // A zero MinVectorApprStartAltitude triggers a vectored setup from the
                        // arrival point before its value is copied to ArrivalStartAltitude.
                        if (approach.MinVectorApprStartAltitude == 0)
                        {
                            var added = approach.SetUpVectoredApproach(ArrivalStartPoint, VectorStartWpt.Track, this);
                        }
                        // we can safely set this inside the block for it to be picked up by SetWpts()
                        ArrivalStartAltitude = approach.MinVectorApprStartAltitude;
                    }
                    else
                    {
                        NLogger.Info("Cannot set up Vectoring Approach because no Approach has been set up!");
                        return;
                    }

                    // A TOD vector start moves to the next waypoint and adds that leg's time, so
                    // the lead keeps the same moment in flight. For example, 60 s before TOD with
                    // a 120 s leg becomes 180 s before the next fix.
                    if (VectorStartWpt.Type == WptType.TOD)
                    {
                        if (VectorStartWpt.NextWaypoint != null)
                        {
                            VectorStartLeadSeconds += (int)VectorStartWpt.NextWaypoint.TrackETE.TotalSeconds;
                            VectorStartWpt = VectorStartWpt.NextWaypoint;
                        }
                    }

                    if (VectorStartWpt == null)
                    {
                        // If the aircraft is not in the vector phase, and VectorStartWpt and aircraft are on opposites sides of ApprStart/NavPoint/ATZ
                        // Then the aircraft may be too  close to the airport to do any vector, it could have been set too low,
                        // 120kt = 2nm/min
                        NLogger.Info("Vectoring start point is " + VectorStartLeadSeconds.ToString() + " seconds");
                    }
                    else
                        NLogger.Info("Vectoring start point is " + VectorStartLeadSeconds.ToString() + " seconds before " + VectorStartWpt.Identifier);
                }

                // This method does not assign ArrivalStartAltitude on the approach-start path, so
                // the value logged there is whatever was set before.
                NLogger.Info("Minimum vectoring altitude is " + ArrivalStartAltitude.ToString());
                if (ApprStartWpt != null)
                {
                    // Same TOD shift for the approach start, keeping its moment in flight.
                    if (ApprStartWpt.Type == WptType.TOD)
                    {
                        if (ApprStartWpt.NextWaypoint != null)
                        {
                            ApprStartLeadSeconds += (int)ApprStartWpt.NextWaypoint.TrackETE.TotalSeconds;
                            ApprStartWpt = ApprStartWpt.NextWaypoint;
                        }
                    }

                    NLogger.Info("Approach Start point is " + ApprStartLeadSeconds.ToString() + " seconds before " + ApprStartWpt.Identifier);

                    // Both starts can be set, as in the hold cases, so the vector start is logged
                    // as well.
                    if (VectorStartWpt != null)
                        NLogger.Info("Vectoring Points not set, setting it to the NavPoint instead - distance " + VectorStartLeadSeconds.ToString() + " seconds before " + VectorStartWpt.Identifier);
                }
                // Cleared on normal completion. The finally block repeats this for the early
                // returns and for exceptions.
                SettingVectorStartPoint = false;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, leaving whichever start fields were
                // assigned before the failure.
                NLogger.Error("Unable to set up Vectored Arrival: " + ex.ToString());
                return;
            }
            finally
            {
                SettingVectorStartPoint = false;
            }
        }

    }
}
