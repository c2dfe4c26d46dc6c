/*
 * Builds and maintains the start of the approach in a flight plan, plus two helpers that unlink
 * waypoints from the route chains. SetUpApproach picks an approach if none is active, deactivates
 * it and then calls ActivateApproach. SetApprStartPoint builds a fresh ArrivalContext, stores its
 * entry-point result in espResult and, based on that result, calls either SetVectoredApproachStart
 * or SetDirectApproachStart. Both of those read espResult, so they depend on SetApprStartPoint
 * having run first. Each one puts an "APPRSTART" waypoint at the head of the active approach's
 * named and full waypoint lists, after removing any copy left by an earlier call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Data.FltPlan.TerminalAreaEngine;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Removes the display waypoint at Index and keeps the neighbour links and the active
        /// procedures consistent. An Index at or past the end does nothing. For the last element no
        /// relinking is done, because there is no successor to point back.
        /// </summary>
        public void RemoveDisplayWptsAt(int Index)
        {
            if (Index < DisplayRoute.Count)
            {
                // Middle element: with 5 waypoints and Index 2, waypoint 3 now points back to
                // waypoint 1 and waypoint 1 points forward to waypoint 3.
                if (Index < DisplayRoute.Count - 1 && Index > 0)
                {
                    DisplayRoute[Index + 1].PreviousWaypoint = DisplayRoute[Index - 1];
                    DisplayRoute[Index - 1].NextWaypoint = DisplayRoute[Index + 1];
                    // The successor's airway leg began at the removed waypoint, so it becomes a
                    // direct leg owned by the route.
                    if (DisplayRoute[Index + 1].OwnerType == WptOwnerType.Airway)
                    {
                        DisplayRoute[Index + 1].ViaType = RouteVia.viaDirect;
                        DisplayRoute[Index + 1].OwnerType = WptOwnerType.Route;
                    }
                }
                else if (Index == 0 && DisplayRoute.Count() > 1)
                {
                    // Removing the first element makes the second one the new head, so it has no
                    // predecessor.
                    DisplayRoute[1].PreviousWaypoint = null;
                    if (DisplayRoute.Count() > 2)
                    {
                        DisplayRoute[1].NextWaypoint = DisplayRoute[2];
                    }
                }
                // The waypoint is also dropped from the full list of the SID, STAR or approach
                // that owns it, as given by its owner type. This must happen before RemoveAt,
                // while DisplayRoute[Index] still refers to the waypoint being removed.
                if (DisplayRoute[Index].OwnerType == WptOwnerType.SID)
                {
                    ActiveSID.FullWpts.Remove(DisplayRoute[Index]);
                }
                else if (DisplayRoute[Index].OwnerType == WptOwnerType.STAR)
                {
                    bool r = ActiveSTAR.FullWpts.Remove(DisplayRoute[Index]);
                }
                else if (DisplayRoute[Index].OwnerType == WptOwnerType.APPR)
                {
                    ActiveApproach.FullWpts.Remove(DisplayRoute[Index]);
                }
                DisplayRoute.RemoveAt(Index);
            }
        }

        /// <summary>
        /// Cuts the first DirectorOrVector waypoint out of the linked chain of FullRoute and then
        /// of DisplayRoute, but leaves it in both lists. Its track distance is added to the
        /// following waypoint, and its predecessor is linked straight to that waypoint. Nothing
        /// changes if the vector waypoint is last. An empty or null FullRoute returns before
        /// DisplayRoute is looked at.
        /// </summary>
        private void BypassVectorWpt()
        {
            if (FullRoute == null || FullRoute.Count() == 0)
            {
                return;
            }
            int vectorIndex = FullRoute.FindIndex((Wpt e) => e.OwnerType == WptOwnerType.DirectorOrVector);
            if (vectorIndex > -1)
            {
                Wpt vectorWpt = FullRoute[vectorIndex];
                if (vectorIndex < FullRoute.Count() - 1)
                {
                    Wpt nextWpt = FullRoute[vectorIndex + 1];
                    // Example: a vector leg of 4.0 NM followed by a 6.5 NM leg leaves the next
                    // waypoint with 10.5 NM.
                    nextWpt.TrackDistance += vectorWpt.TrackDistance;
                    nextWpt.PreviousWaypoint = vectorWpt.PreviousWaypoint;
                    vectorWpt.PreviousWaypoint.NextWaypoint = nextWpt;
                }
            }
            if (DisplayRoute == null || DisplayRoute.Count() == 0)
            {
                return;
            }
            // The display list holds its own waypoint objects, so the same bypass is repeated on
            // it.
            vectorIndex = DisplayRoute.FindIndex((Wpt e) => e.OwnerType == WptOwnerType.DirectorOrVector);
            if (vectorIndex <= -1)
            {
                return;
            }
            Wpt vectorDisplayWpt = DisplayRoute[vectorIndex];
            if (vectorIndex < DisplayRoute.Count() - 1)
            {
                Wpt nextDisplayWpt = DisplayRoute[vectorIndex + 1];
                nextDisplayWpt.TrackDistance += vectorDisplayWpt.TrackDistance;
                nextDisplayWpt.PreviousWaypoint = vectorDisplayWpt.PreviousWaypoint;
                vectorDisplayWpt.PreviousWaypoint.NextWaypoint = nextDisplayWpt;
            }
        }

        public Wpt ApproachStartWpt
        {
            get => _ApproachStartWpt;
            set => _ApproachStartWpt = value;
        }

        public int VectorStartLeadSeconds { get => _VectorStartLeadSeconds; set => _VectorStartLeadSeconds = value; }

        public int ApprStartLeadSeconds { get => _ApprStartLeadSeconds; set => _ApprStartLeadSeconds = value; }

        public int BlendedApprSpeed { get => _BlendedApprSpeed; set => _BlendedApprSpeed = value; }

        public int ArrivalStartAltitude { get => _ArrivalStartAltitude; set => _ArrivalStartAltitude = value; }

        public GeoPoint ApproachStartPosition { get => approachStartPosition; set => approachStartPosition = value; }

        public bool SettingVectorStartPoint { get => _SettingVectorStartPoint; set => _SettingVectorStartPoint = value; }

        /// <summary>
        /// Falls back in order: the last en-route waypoint, then the last named waypoint of the
        /// active SID, then the departure waypoint. The last case first rebuilds the full and
        /// display routes, so reading this property can change state.
        /// </summary>
        public Wpt LastRouteWpt
        {
            get
            {
                Wpt wpt = null;
                if (Route.Count() > 0)
                {
                    wpt = Route.Last();
                }
                else if (ActiveSID != null)
                {
                    wpt = ActiveSID.NamedWpts.Last();
                }
                else
                {
                    BuildFullAndDisplayRoutes();
                    wpt = DepartureWpt;
                }
                return wpt;
            }
        }

        internal global::TerminalAreaEngine.ArrivalContext ArrivalContext { get => _ArrivalContext; set => _ArrivalContext = value; }

        /// <summary>
        /// Turns the entry-point waypoint into a vector-owned APPRSTART. It returns early when the
        /// result has no usable position. It may move the start back along the entry leg, puts it
        /// and any pattern waypoints at the front of the approach, and then recalculates the
        /// approach descent.
        /// </summary>
        internal void SetVectoredApproachStart()
        {
            if (espResult == null || espResult.EspWpt == null || espResult.EspWpt.Position == null || espResult.EspWpt.Position.IsEmpty)
            {
                return;
            }
            ApproachStartWpt = espResult.EspWpt.Clone();
            ApproachStartWpt.Identifier = "APPRSTART";
            ApproachStartWpt.Name = "APPRSTART";
            ApproachStartWpt.Owner = ActiveApproach;
            ApproachStartWpt.OwnerType = WptOwnerType.Vector;
            // The start is moved only when the entry leg leads to the destination and the start
            // lies within one vector leg distance of that leg's end (a start placed exactly one
            // vector leg back counts, whatever the rounding), where the approach would be flown
            // back out to the IF from it.
            if (espResult.EspLeg.Identifier.Contains(DestinationAirportICAO) && ApproachStartWpt.Position.DistanceTo(espResult.EspLeg.EndPos) <= acftProfile.VectorLegDistance + global::TerminalAreaEngine.Gis.MAGIC_DIST_DELTA)
            {
                FPLeg espLeg = espResult.EspLeg;
                // A true track of exactly 0 is treated as having no track, so the start is not
                // moved.
                if (espLeg.StartWpt.TrackTrue != 0.0)
                {
                    // Reference point: by default the start of the entry leg. If the reciprocal
                    // line of the first pattern leg crosses the entry leg, the crossing point is
                    // used instead. When the entry leg leads to the destination, the next-to-last
                    // display leg is tried as a second choice.
                    GeoPoint refPos = espLeg.StartPos;
                    if (espResult.PatternLegs.Count > 0)
                    {
                        FPLeg firstPatternLeg = espResult.PatternLegs.FirstOrDefault();
                        if (firstPatternLeg != null)
                        {
                            GeoPoint crossingPos = NavMath.SegmentIntersectionWithInfinite(espLeg, firstPatternLeg.StartPos, NavMath.Normalize360(firstPatternLeg.TrackTrue + 180.0));
                            if (crossingPos == null && espLeg.Identifier.Contains(DestinationAirportICAO) && DisplayLegs.Count > 1)
                            {
                                crossingPos = NavMath.SegmentIntersectionWithInfinite(DisplayLegs.NextToLast(), firstPatternLeg.StartPos, NavMath.Normalize360(firstPatternLeg.TrackTrue + 180.0));
                            }
                            if (crossingPos != null)
                            {
                                refPos = crossingPos;
                            }
                        }
                    }
                    // Goes back from the reference point along the reciprocal of the entry track
                    // by half a vector leg, but 0.1 NM short of that waypoint's track distance at
                    // most. Example: VectorLegDistance 10 and TrackDistance 3 give min(5, 2.9) =
                    // 2.9 NM.
                    GeoPoint startPos = Geo.GetLatLonOfRadialDistanceNM(refPos, NavMath.Normalize360(espLeg.StartWpt.TrackTrue + 180.0), Math.Min(acftProfile.VectorLegDistance / 2.0, espLeg.StartWpt.TrackDistance - 0.1));
                    if (startPos != null)
                    {
                        ApproachStartWpt.Position = startPos;
                        ApproachStartPosition = startPos;
                    }
                }
            }
            // APPRSTART first, then the pattern waypoints. Any entry-point-owned waypoints are
            // dropped and the rest are reassigned to the approach as vector waypoints.
            List<Wpt> startWpts = new List<Wpt>();
            startWpts.Add(ApproachStartWpt);
            if (espResult.PatternWpts != null && espResult.PatternWpts.Count > 0)
            {
                startWpts.AddRange(espResult.PatternWpts);
            }
            startWpts.RemoveAll((Wpt e) => e.OwnerType == WptOwnerType.ArrivalEntryPoint);
            foreach (Wpt item in startWpts)
            {
                item.Owner = ActiveApproach;
                item.OwnerType = WptOwnerType.Vector;
            }
            // Clears waypoints left by a previous call so that repeated calls do not pile up. The
            // named list loses every vector-owned waypoint, the full list only APPRSTART. The
            // transition name is cleared before the new waypoints are inserted at index 0 of both
            // lists.
            ActiveApproach.NamedWpts.RemoveAll((Wpt e) => e.OwnerType == WptOwnerType.Vector || e.Identifier == "APPRSTART");
            ActiveApproach.FullWpts.RemoveAll((Wpt e) => e.Identifier == "APPRSTART");
            ActiveApproach.ActiveTransitionName = "";
            ActiveApproach.NamedWpts.InsertAndRepairWpts(0, startWpts, DestinationAirport.MagVariation);
            ActiveApproach.FullWpts.InsertAndRepairWpts(0, startWpts, DestinationAirport.MagVariation);
            CalcApproachDescent();
        }

        /// <summary>
        /// Non-vectored start: a single APPRSTART cloned from the entry point. It is owned by the
        /// approach as a transition waypoint when a transition is active, otherwise as an approach
        /// waypoint. Any earlier APPRSTART or entry-point waypoint is removed from both lists
        /// before it is inserted at the front.
        /// </summary>
        internal void SetDirectApproachStart()
        {
            if (espResult != null && espResult.EspWpt != null)
            {
                ApproachStartWpt = espResult.EspWpt.Clone();
                if (ApproachStartWpt != null)
                {
                    ApproachStartWpt.Identifier = "APPRSTART";
                    ApproachStartWpt.Owner = ActiveApproach;
                    if (ActiveApproach.ActiveTransition != null)
                    {
                        ApproachStartWpt.OwnerType = WptOwnerType.ApprTransition;
                    }
                    else
                    {
                        ApproachStartWpt.OwnerType = WptOwnerType.APPR;
                    }
                    ActiveApproach.NamedWpts.RemoveAll((Wpt e) => e.Identifier == "APPRSTART");
                    ActiveApproach.NamedWpts.RemoveAll((Wpt e) => e.OwnerType == WptOwnerType.ArrivalEntryPoint);
                    ActiveApproach.NamedWpts.InsertAndRepairWpts(0, ApproachStartWpt);
                    ActiveApproach.FullWpts.RemoveAll((Wpt e) => e.Identifier == "APPRSTART");
                    ActiveApproach.FullWpts.RemoveAll((Wpt e) => e.OwnerType == WptOwnerType.ArrivalEntryPoint);
                    ActiveApproach.FullWpts.InsertAndRepairWpts(0, ApproachStartWpt);
                }
            }
        }

        public void SetApprStartPoint(bool ForceVectors = false, GeoPoint startPt = null, bool StartAtAcft = false)
        {
            if (ActiveApproach == null)
            {
                return;
            }
            // Restores a transition when none is active, before the arrival context is built from
            // the approach.
            if (ActiveApproach.ActiveTransition == null)
            {
                ActiveApproach.RestoreTransition();
            }
            // The context is rebuilt on every call from the plan, the user aircraft, the cruise
            // altitude, the approach and the STAR.
            ArrivalContext = ProcedureAnalyzer.GetArrivalContext(this, DataMgr.userAcft, CruiseAltitude, ActiveApproach, ActiveSTAR);
            // Only a start at the aircraft passes the user aircraft to the entry-point
            // calculation; the other branches pass null.
            if (StartAtAcft)
            {
                espResult = ArrivalContext.ComputeEspResult(this, DataMgr.userAcft, ForceVectors, StartAtAcft);
            }
            else if (ActiveSTAR != null)
            {
                Wpt wpt = null;
                bool forceVectors = false;
                // Uses the STAR's last named waypoint, or the one before it when the last
                // identifier contains the destination ICAO code.
                wpt = ((!ActiveSTAR.NamedWpts.Last().Identifier.Contains(DestinationAirportICAO)) ? ActiveSTAR.NamedWpts.Last() : ActiveSTAR.NamedWpts.NextToLast());
                // Vectors are forced when that waypoint is not the IF, has to turn more than 50
                // degrees to point at the IF, and no transition is active. Example: track 090 with
                // the IF bearing 160 is a 70-degree turn, so vectors are forced.
                if (!ActiveApproach.IF.Matches(wpt) && Math.Abs(Geo.TurnToBearingDegrees(wpt.Track, wpt.Position.BearingToTrue(ActiveApproach.IF.Position))) > 50.0 && ActiveApproach.ActiveTransition == null)
                {
                    forceVectors = true;
                }
                espResult = ArrivalContext.ComputeEspResult(this, null, forceVectors, StartAtAcft);
            }
            else
            {
                espResult = ArrivalContext.ComputeEspResult(this, null, ForceVectors, StartAtAcft);
            }
            // ApproachStartPosition keeps its previous value unless the new entry point has a
            // non-empty position.
            if (espResult != null && espResult.EspWpt != null && espResult.EspWpt.Position != null && !espResult.EspWpt.Position.IsEmpty)
            {
                ApproachStartPosition = espResult.EspWpt.Position;
            }
            // The approach counts as vectored when the context requires radar vectors or the
            // result contains pattern waypoints.
            isVectoredApproach = ArrivalContext.ApproachRequiresRadarVectors || (espResult.PatternWpts != null && espResult.PatternWpts.Count > 0);
            if (isVectoredApproach)
            {
                SetVectoredApproachStart();
            }
            else
            {
                SetDirectApproachStart();
            }
        }

        public bool SettingUpApproach { get => _SettingUpApproach; set => _SettingUpApproach = value; }

        /// <summary>
        /// Returns false only when ATC assigns approaches and none has been assigned yet. Otherwise
        /// it uses the already active approach, or picks the airport's preferred IFR approach or
        /// the ATC one. It then deactivates and reactivates the approach and returns
        /// ActivateApproach's result.
        /// </summary>
        public bool SetUpApproach(bool ForceVectors = false, bool StartApproachNow = false, bool StartAtAcftPos = false)
        {
            if (ActiveApproach == null)
            {
                if (!AppSettings.ATCAssignsApproaches)
                {
                    ActiveApproach = DestinationAirport.PreferredIFRApproach();
                }
                else
                {
                    if (ATCMgr.AssignedApproach == null)
                    {
                        return false;
                    }
                    ActiveApproach = ATCMgr.AssignedApproach;
                }
            }
            DeactivateApproach("", "", 13215);
            return ActivateApproach(ForceVectors, StartApproachNow, StartAtAcftPos);
        }
    }
}
