/*
 * Activates, deactivates and chooses the arrival part of a flight plan. ActivateApproach_Internal
 * clears points left by an earlier activation, fixes an entry point (ESP) on the route and trims
 * SID, STAR and transition points from the route tail so the route joins the approach. It then
 * appends the approach waypoints to DisplayRoute and FullRoute and rebuilds legs, altitudes and
 * the leg sequencer. DeactivateApproach clears the activation flag and start position and rebuilds
 * both routes. AddSTAR and AddApproach pick the STAR and approach from the destination airport,
 * and AddApproach can drop the STAR. DisplayRoute and FullRoute are mostly edited in matching
 * pairs.
 */
using Newtonsoft.Json;
using NLog;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TerminalAreaEngine;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Returns true only when the approach ends up appended. It returns false when no approach
        /// is active, when no usable start position results, when no ESP exists, or when any
        /// exception is thrown. IsActivated is already true by the time the later false returns
        /// happen. The three flags are passed on to SetApprStartPoint.
        /// </summary>
        public bool ActivateApproach_Internal(bool forceVectors = false, bool StartApproachNow = false, bool StartAtAcftPos = false)
        {
            try
            {
                if (ActiveApproach != null)
                {
                    ActiveApproach.IsActivated = true;
                }
                else
                {
                    return false;
                }

                {
                    // Leftover ESP/ECO points, the start point (the ESP renamed APPRSTART), the
                    // vector pattern points and the TOD from an earlier activation are cleared
                    // first, so repeated activation does not stack duplicates.
                    ActiveApproach.NamedWpts.RemoveAll(x => x.Identifier == "ESP");
                    ActiveApproach.FullWpts.RemoveAll(x => x.Identifier == "ESP");
                    DisplayRoute.RemoveAll(x => x.Identifier == "ECO");
                    FullRoute.RemoveAll(x => x.Identifier == "ECO");
                    DisplayRoute.RemoveAll(x => x.Identifier == "ESP" || x.Identifier == "APPRSTART" || x.OwnerType == WptOwnerType.Vector || x.Type == WptType.TOD);
                    FullRoute.RemoveAll(x => x.Identifier == "ESP" || x.Identifier == "APPRSTART" || x.OwnerType == WptOwnerType.Vector || x.Type == WptType.TOD);
                }

                // Legs are rebuilt from the cleaned routes so that GetESPLeg below searches legs
                // without the removed points.
                displayLegs = LegHelper.BuildLegs(this.DisplayRoute);
                FullLegs = LegHelper.BuildLegs(this.FullRoute);

                // With StartApproachNow the start point is computed from the user aircraft's
                // current position; otherwise SetApprStartPoint gets only forceVectors.
                if (StartApproachNow)
                {
                    SetApprStartPoint(forceVectors, DataMgr.userAcft.Position, StartAtAcftPos);
                }
                else
                {
                    SetApprStartPoint(forceVectors);
                }

                // A null or empty ApproachStartPosition after the call ends activation with false.
                if (ApproachStartPosition == null)
                {
                    return false;
                }

                if (ApproachStartPosition.IsEmpty)
                {
                    return false;
                }

                // If no ESP was produced, one is made at the aircraft position, owned by Vector
                // and carrying the destination's magnetic variation. With an empty aircraft
                // position none is made, and the final else branch logs and returns false.
                if ((espResult.EspWpt == null) &&
                    (DataMgr.userAcft.Position.IsEmpty == false))
                {
                    espResult.EspWpt = new Wpt(DataMgr.userAcft.Position,
                        "ESP", null, DestinationAirport.MagVariation,
                        ActiveApproach);

                    espResult.EspWpt.OwnerType = WptOwnerType.Vector;
                }

                if (espResult.EspWpt != null)
                {
                    if (espResult.EspLeg == null)
                    {
                        // The display leg the ESP falls on is split: EspLeg runs from that leg's
                        // start to the ESP, and the found leg now starts at the ESP. If no leg is
                        // found, EspLeg stays null and the EspLeg branches below are skipped.
                        FPLeg tempLeg = LegHelper.GetESPLeg(this.DisplayLegs.ToList(), espResult.EspWpt.Position);

                        if (tempLeg != null)
                        {
                            espResult.EspLeg = new FPLeg(tempLeg.StartWpt, espResult.EspWpt);
                            tempLeg.StartWpt = espResult.EspWpt;
                        }
                    }

                    // ESP entries are removed again, along with every SID, SID transition and SID
                    // enroute transition point, so that only arrival points stay ahead of the
                    // approach.
                    this.DisplayRoute.RemoveAll(x => x.Identifier == "ESP");
                    this.FullRoute.RemoveAll(x => x.Identifier == "ESP");

                    DisplayRoute.RemoveAll(new P2ADataLinq.P2AEnums.WptOwnerType[] { P2AEnums.WptOwnerType.SID,
                        P2AEnums.WptOwnerType.SID_Trans,
                        WptOwnerType.SIDEnrouteTransition });

                    FullRoute.RemoveAll(new P2ADataLinq.P2AEnums.WptOwnerType[] { P2AEnums.WptOwnerType.SID,
                        P2AEnums.WptOwnerType.SID_Trans,
                        WptOwnerType.SIDEnrouteTransition });

                    // ToUpper makes this match ESP in any casing, unlike the exact match at the
                    // top.
                    ActiveApproach.NamedWpts.RemoveAll(x => x.Identifier.ToUpper() == "ESP");
                    ActiveApproach.FullWpts.RemoveAll(x => x.Identifier.ToUpper() == "ESP");

                    // With StartAtAcftPos the ESP becomes the approach's own first point. Its
                    // owner type is Vector for a vectored approach, ApprTransition when no
                    // transition is active, and APPR otherwise.
                    if (StartAtAcftPos == true)
                    {
                        int i = 0;
                        espResult.EspWpt.Identifier = "ESP";
                        espResult.EspWpt.Name = "ESP";

                        if (isVectoredApproach)
                        {
                            espResult.EspWpt.OwnerType = P2AEnums.WptOwnerType.Vector;
                        }
                        else
                        {
                            if (ActiveApproach.ActiveTransition == null)
                            {
                                espResult.EspWpt.OwnerType = P2AEnums.WptOwnerType.ApprTransition;
                            }
                            else
                            {
                                espResult.EspWpt.OwnerType = P2AEnums.WptOwnerType.APPR;
                            }
                        }

                        // The ESP goes in at index 0 only when no named approach point has a top
                        // altitude above 0; i then moves to 1 so the pattern points follow it. If
                        // any fix has TopAltitude 3000, the ESP is skipped and the pattern points
                        // start at index 0.
                        if (ActiveApproach.NamedWpts.Any(x => x.TopAltitude > 0) == false)
                        {
                            int tmp = ActiveApproach.NamedWpts.InsertAndRepairWpts(i, espResult.EspWpt, true);
                            tmp = ActiveApproach.FullWpts.InsertAndRepairWpts(i, espResult.EspWpt, true);
                            i++;
                        }

                        // Pattern points are inserted only when no named leg has a calculated
                        // altitude angle, and inserting them marks the approach as vectored.
                        if (ActiveApproach.NamedLegs.Any(x => x.HasCalcAltAngle) == false)
                        {
                            if (espResult.PatternWpts != null)
                            {
                                if (espResult.PatternWpts.Count > 0)
                                {
                                    isVectoredApproach = true;
                                    ActiveApproach.NamedWpts.InsertAndRepairWpts(i, espResult.PatternWpts, DestinationAirport.MagVariation, true);
                                    ActiveApproach.FullWpts.InsertAndRepairWpts(i, espResult.PatternWpts, DestinationAirport.MagVariation, true);
                                }
                            }
                        }
                    }

                    // The tail trimming below runs only when vectors are shown: either the arrival
                    // needs radar vectors or the ESP result carries pattern points.
                    bool showVectors = (ArrivalContext.ApproachRequiresRadarVectors || (espResult.PatternWpts != null && espResult.PatternWpts.Count > 0));

                    if (showVectors == true)
                    {
                        if (StartAtAcftPos == false)
                        {
                            if (espResult.EspWpt != null)
                            {
                                if (ArrivalContext.IsManualTermination == false)
                                {
                                    if (this.DisplayLegs.Count > 0)
                                    {
                                        // Trimming starts only when the ESP lies more than 0.1 NM
                                        // off the last display leg, or when that leg's start is
                                        // nearer the second approach fix than the ESP is.
                                        // NamedWpts needs at least two entries here.
                                        if ((LegHelper.CrossTrackDistanceNm(this.DisplayLegs.Last(), espResult.EspWpt.Position) > 0.1 ||
                                            this.DisplayLegs.Last().StartPos.DistanceTo(this.ActiveApproach.NamedWpts[1].Position) < espResult.EspWpt.Position.DistanceTo(this.ActiveApproach.NamedWpts[1].Position)) == true)
                                        {
                                            // Tail points are dropped while more than one remains
                                            // and all three tests hold. First, reaching the first
                                            // approach fix needs a turn over 100° against the
                                            // second fix's track: a bearing of 10° against a track
                                            // of 190° gives 180°. Second, the point is within
                                            // VectorLegDistance of that fix, or the line to it
                                            // crosses the extended final segment. Third, it is
                                            // under 2 from the fix, or its positive track differs
                                            // from the bearing to the ESP by over 120°: 90°
                                            // against 250° gives 160°.
                                            while (this.DisplayRoute.Count > 1
                                                && (Math.Abs(Geo.TurnToBearingDegrees(this.DisplayRoute.Last().Position.BearingToTrue(this.ActiveApproach.NamedWpts.First().Position), this.ActiveApproach.NamedWpts[1].Track)) > 100)
                                                && ((this.DisplayRoute.Last().Position.DistanceTo(this.ActiveApproach.NamedWpts.First().Position) < acftProfile.VectorLegDistance)
                                                    || NavMath.SegmentsCrossInfinite(this.ActiveApproach.NamedWpts.First().Position, this.DisplayRoute.Last().Position, this.ActiveApproach.NamedWpts.Last().Position, ActiveApproach.NamedWpts.NextToLast().Position))
                                                && ((this.ActiveApproach.NamedWpts.First().Position.DistanceTo(this.DisplayRoute.Last().Position) < 2)
                                                    || this.DisplayRoute.Last().Track > 0 && Math.Abs(this.DisplayRoute.Last().Track - this.DisplayRoute.Last().Position.BearingToTrue(espResult.EspWpt.Position)) > 120))
                                            {
                                                // FullRoute drops its last point of a SID type,
                                                // while DisplayRoute drops its plain last point.
                                                FullRoute.RemoveLast(x => x.OwnerType == WptOwnerType.SIDEnrouteTransition || x.OwnerType == WptOwnerType.SID_Trans || x.OwnerType == WptOwnerType.SID);
                                                DisplayRoute.RemoveLast();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (showVectors == true)
                    {
                        // A second trim, skipped for downwind entries and manual terminations,
                        // removes tail points on the airport's side of the first approach fix. A
                        // point 8 from the airport, with the fix 12 away, is removed when the
                        // airport is not past the segment between them. A point not named after
                        // the destination ICAO is also removed when the line from it to the fix
                        // crosses the extended final segment.
                        if (ArrivalContext.IsDownwind == false)
                        {
                            if (ArrivalContext.IsManualTermination == false)
                            {
                                while (DisplayRoute.Count > 1 && ((!NavMath.AirportIsPastSegment(DisplayRoute.Last().Position, ActiveApproach.NamedWpts.First().Position, DestinationAirport.Position) &&
                                            DisplayRoute.Last().Position.DistanceTo(DestinationAirport.Position) < ActiveApproach.NamedWpts.First().Position.DistanceTo(DestinationAirport.Position)) ||
                                            (!DisplayRoute.Last().Identifier.Contains(DestinationAirportICAO) && NavMath.SegmentsCrossInfinite(ActiveApproach.NamedWpts.First().Position, DisplayRoute.Last().Position, ActiveApproach.NamedWpts.Last().Position, ActiveApproach.NamedWpts.NextToLast().Position))))
                                {
                                    FullRoute.RemoveLast(x => x.OwnerType == WptOwnerType.STAR || x.OwnerType == WptOwnerType.STAR_Trans || x.OwnerType == WptOwnerType.STAREnrouteTransition);
                                    DisplayRoute.RemoveLast();
                                }
                            }
                        }
                    }

                    if (espResult.EspLeg != null)
                    {
                        // With a manual termination and no overfly on the ESP leg, the last
                        // STAR-type point and the last SID transition point are dropped from each
                        // route.
                        if (ArrivalContext.IsManualTermination == true && espResult.EspLeg.HasOverflyWaypoint == false)
                        {
                            DisplayRoute.RemoveLast(x => x.OwnerType == WptOwnerType.STAR || x.OwnerType == WptOwnerType.STAR_Trans || x.OwnerType == WptOwnerType.STAREnrouteTransition);
                            FullRoute.RemoveLast(x => x.OwnerType == WptOwnerType.STAR || x.OwnerType == WptOwnerType.STAR_Trans || x.OwnerType == WptOwnerType.STAREnrouteTransition);
                            DisplayRoute.RemoveLast(x => x.OwnerType == WptOwnerType.SIDEnrouteTransition || x.OwnerType == WptOwnerType.SID_Trans);
                            FullRoute.RemoveLast(x => x.OwnerType == WptOwnerType.SIDEnrouteTransition || x.OwnerType == WptOwnerType.SID_Trans);
                        }
                        else if (ArrivalContext.IsManualTermination == false && ArrivalContext.ApproachRequiresRadarVectors == true)
                        {
                            // Without manual termination but with radar vectors, only the last
                            // STAR-type point is dropped from each route.
                            DisplayRoute.RemoveLast(x => x.OwnerType == WptOwnerType.STAR || x.OwnerType == WptOwnerType.STAR_Trans || x.OwnerType == WptOwnerType.STAREnrouteTransition);
                            FullRoute.RemoveLast(x => x.OwnerType == WptOwnerType.STAR || x.OwnerType == WptOwnerType.STAR_Trans || x.OwnerType == WptOwnerType.STAREnrouteTransition);
                        }
                        else if (this.DisplayLegs.Count > 1)
                        {
                            // Otherwise, with at least two display legs and no overfly on the
                            // next-to-last leg, the tail is tidied before the approach is added.
                            if (this.DisplayLegs.NextToLast().HasOverflyWaypoint == false)
                            {
                                if (this.DisplayRoute.Count > 1)
                                {
                                    if (this.FullRoute.Count > 1)
                                    {
                                        // When the last two points share an identifier, the
                                        // earlier point takes the manual termination and course
                                        // from the later one. The later point takes the altitude
                                        // constraint and limits from the earlier one, so both
                                        // carry the same data.
                                        if (this.DisplayRoute.NextToLast().Identifier == this.DisplayRoute.Last().Identifier)
                                        {
                                            DisplayRoute.NextToLast().ManualTermination = this.DisplayRoute.Last().ManualTermination;
                                            DisplayRoute.NextToLast().ManTermCourse = this.DisplayRoute.Last().ManTermCourse;
                                            this.DisplayRoute.Last().AltitudeConstraint = DisplayRoute.NextToLast().AltitudeConstraint;
                                            this.DisplayRoute.Last().TopAltitude = this.DisplayRoute.NextToLast().TopAltitude;
                                            this.DisplayRoute.Last().BottomAltitude = this.DisplayRoute.NextToLast().BottomAltitude;
                                        }

                                        if (this.FullRoute.NextToLast().Identifier == this.FullRoute.Last().Identifier)
                                        {
                                            this.FullRoute.NextToLast().ManualTermination = this.FullRoute.Last().ManualTermination;
                                            this.FullRoute.NextToLast().ManTermCourse = this.FullRoute.Last().ManTermCourse;
                                            this.FullRoute.Last().AltitudeConstraint = FullRoute.NextToLast().AltitudeConstraint;
                                            this.FullRoute.Last().TopAltitude = this.FullRoute.NextToLast().TopAltitude;
                                            this.FullRoute.Last().BottomAltitude = this.FullRoute.NextToLast().BottomAltitude;
                                        }

                                        // While any SID transition point is still in DisplayRoute,
                                        // tail points are dropped from both routes until the
                                        // display tail matches the ESP leg's start. One more SID
                                        // transition point is removed from each route afterwards.
                                        while (DisplayRoute.Count > 1 && (DisplayRoute.Any(x => x.OwnerType == WptOwnerType.SIDEnrouteTransition || x.OwnerType == WptOwnerType.SID_Trans) == true && espResult.EspLeg.StartWpt.Matches(DisplayRoute.Last()) == false))
                                        {
                                            DisplayRoute.RemoveLast();
                                            FullRoute.RemoveLast();
                                        }

                                        DisplayRoute.RemoveLast(x => x.OwnerType == WptOwnerType.SIDEnrouteTransition || x.OwnerType == WptOwnerType.SID_Trans);
                                        FullRoute.RemoveLast(x => x.OwnerType == WptOwnerType.SIDEnrouteTransition || x.OwnerType == WptOwnerType.SID_Trans);
                                    }
                                }
                            }
                        }
                    }

                    // The approach ends at the runway, so the destination airport point the routes end with goes.
                    DisplayRoute.Remove(DestinationWpt);
                    FullRoute.Remove(DestinationWpt);

                    if (DisplayRoute.Count > 1)
                    {
                        if (FullRoute.Count > 1)
                        {
                            // Takes the first real approach fix, skipping the start point at index
                            // 0 (the ESP, named APPRSTART once the start is set). Trailing route
                            // copies of that fix are then removed so it does not appear twice when
                            // the approach is appended.
                            Wpt ilsOrVorWpt = ActiveApproach.NamedWpts[0];

                            if (ilsOrVorWpt.Identifier == "ESP" || ilsOrVorWpt.Identifier == "APPRSTART")
                            {
                                ilsOrVorWpt = ActiveApproach.NamedWpts[1];
                            }

                            while (DisplayRoute.Last().Matches(ilsOrVorWpt))
                            {
                                DisplayRoute.RemoveLast();
                            }
                            while (FullRoute.Last().Matches(ilsOrVorWpt))
                            {
                                FullRoute.RemoveLast();
                            }
                        }
                    }

                    // If the first two approach points lie within 0.5 of each other and the second
                    // one's identifier contains a dot, that second point is removed from both
                    // approach lists. The results of Remove are not acted on.
                    if (ActiveApproach.NamedWpts[0].Position.DistanceTo(ActiveApproach.NamedWpts[1].Position) < 0.5)
                    {
                        if (this.ActiveApproach.NamedWpts[1].Identifier.Contains("."))
                        {
                            Wpt acftWpt = ActiveApproach.NamedWpts[1];

                            if (ActiveApproach.NamedWpts.Remove(acftWpt) == true)
                            {
                            }
                            if (this.ActiveApproach.FullWpts.Remove(acftWpt) == true)
                            {
                            }
                        }
                    }

                    // Approach points are appended after the trimmed tail: named points go to
                    // DisplayRoute and full points go to FullRoute. RepairWpts then runs on the
                    // joined lists with the destination's magnetic variation before legs and
                    // altitudes are rebuilt.
                    this.DisplayRoute.AddRange(ActiveApproach.NamedWpts);
                    this.FullRoute.AddRange(ActiveApproach.FullWpts);

                    DisplayRoute.RepairWpts(DestinationAirport.MagVariation);
                    FullRoute.RepairWpts(DestinationAirport.MagVariation);

                    BuildDisplayLegs();
                    BuildFullLegs();
                    CalcAltitudes();

                    // A missing sequencer is loaded fresh. An existing one gets the new legs and
                    // keeps its active leg. Unless the start is at the aircraft, the active leg is
                    // then moved to the one nearest the aircraft.
                    if (LegSequencer == null)
                    {
                        LoadLegSequencer();
                    }
                    else
                    {
                        if (StartAtAcftPos)
                        {
                            LegSequencer.ReplaceLegsPreserveActive(DisplayLegs);
                        }
                        else
                        {
                            LegSequencer.ReplaceLegsPreserveActive(DisplayLegs);
                            FPLeg setLeg = LegSequencer.SetActiveSequenceLegToNearest(DataMgr.userAcft.Position, true);
                        }
                    }

                    return true;
                }
                else
                {
                    // Reached when no ESP exists, which happens when the start-point step set none
                    // and the aircraft position is empty.
                    classLogger.Info(Identifier + " failed to activate using ActivateApproach_Internal");
                    return false;
                }
            }
            catch
            {
                // Any exception gives false with no logging, and route changes made before the
                // throw remain.
                return false;
            }
        }

        /// <summary>
        /// Does nothing when no approach is active. Otherwise it marks the approach inactive,
        /// clears its start position and rebuilds both routes with
        /// BuildFullAndDisplayRoutes(false). When the user aircraft exists, it then looks up the
        /// nearest active waypoint to the aircraft.
        /// </summary>
        public void DeactivateApproach([System.Runtime.CompilerServices.CallerMemberName] string caller = "", [System.Runtime.CompilerServices.CallerFilePath] string file = "", [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            if (this.ActiveApproach != null)
            {
                this.ActiveApproach.IsActivated = false;
                ApproachStartPosition = null;

                BuildFullAndDisplayRoutes(false);

                if (DataMgr.userAcft != null)
                {
                    Wpt w = GetNearestActiveWpt(DataMgr.userAcft.Position);
                }
            }
        }

        /// <summary>
        /// Sets ActiveSTAR for the destination and needs both airports to be present. The
        /// destination is set up for arrival unless a runway is already chosen and
        /// AppSettings.ForceArrRwy is set. The method then stops without changing ActiveSTAR when
        /// there is no arrival runway or that runway has no STARs. RwyName and the current
        /// ActiveApproach are passed to GetRecommendedSTAR.
        /// </summary>
        public void AddSTAR(string RwyName = null)
        {
            if (DepartureAirport == null || DestinationAirport == null)
            {
                return;
            }

            if (DestinationAirport.IFRArrivalRunway == null || AppSettings.ForceArrRwy == false)
            {
                bool b = DestinationAirport.SetUpForArrival(this);
            }

            if (DestinationAirport.IFRArrivalRunway == null || DestinationAirport.IFRArrivalRunway.STARs.Count == 0)
            {
                return;
            }

            ActiveSTAR = DestinationAirport.GetRecommendedSTAR(this, RwyName, ActiveApproach);
        }

        /// <summary>
        /// Picks the approach recommended for the STAR's last fix, falling back to the airport's
        /// general recommendation. With reconcileSTAR, a transition whose identifier is the STAR's
        /// last fix is made active and the STAR is dropped. A STAR ending at the approach's first
        /// fix is kept. So is one ending closer to that fix than its own first fix is to the
        /// runway, for example 4 against 30. Any other STAR is dropped.
        /// </summary>
        public Approach AddApproach(bool reconcileSTAR = false)
        {
            Approach StarApproach = null;

            if (this.ActiveSTAR != null)
            {
                // An empty runway name is passed together with the STAR's last fix identifier.
                StarApproach = DestinationAirport.GetRecommendedApproach(this, "", this.ActiveSTAR.NamedWpts.Last().Identifier);
            }

            if (StarApproach == null)
            {
                StarApproach = this.DestinationAirport.GetRecommendedApproach(this);
            }

            if (reconcileSTAR == true)
            {
                if (ActiveSTAR != null)
                {
                    if (StarApproach != null)
                    {
                        if (StarApproach.Transitions.Any(x => x.Identifier == ActiveSTAR.NamedWpts.Last().Identifier) == true)
                        {

                            StarApproach.ActiveTransitionName = StarApproach.Transitions.Find(x => x.Identifier == ActiveSTAR.NamedWpts.Last().Identifier).Name;
                            this.ActiveApproach = StarApproach;
                            ActiveSTAR = null;
                        }
                        else if (ActiveSTAR.NamedWpts.Last().Identifier == StarApproach.NamedWpts.First().Identifier)
                        {
                            this.ActiveApproach = StarApproach;
                        }
                        else if (ActiveSTAR.NamedWpts.Last().Position.DistanceTo(StarApproach.NamedWpts.First().Position) < ActiveSTAR.NamedWpts[0].Position.DistanceTo(DestinationAirport.IFRArrivalRunway.Position))
                        {
                            this.ActiveApproach = StarApproach;
                        }
                        else
                        {
                            ActiveSTAR = null;
                        }
                    }
                }
            }

            // This assignment runs on every path, so ActiveApproach always ends as the chosen
            // approach, null included, and the branch assignments above set that same value.
            this.ActiveApproach = StarApproach;

            return StarApproach;
        }
    }
}
