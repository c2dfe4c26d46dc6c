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
        /// Unlinks the waypoint at Index from its neighbours, drops it from the owning SID, STAR or
        /// approach list, then removes it. An Index at or beyond the count does nothing.
        /// </summary>
        public void RemoveDisplayWptsAt(int Index)
        {
            if (Index < DisplayRoute.Count)
            {
                // Interior waypoint: its neighbours are linked straight to each other. The last
                // waypoint needs no relinking because nothing follows it.
                if (Index < DisplayRoute.Count - 1 && Index > 0)
                {
                    DisplayRoute[Index + 1].PreviousWaypoint = DisplayRoute[Index - 1];
                    DisplayRoute[Index - 1].NextWaypoint = DisplayRoute[Index + 1];
                    // Once a waypoint is gone the airway is no longer continuous, so the next
                    // waypoint becomes a direct leg owned by the route.
                    if (DisplayRoute[Index + 1].OwnerType == WptOwnerType.Airway)
                    {
                        DisplayRoute[Index + 1].ViaType = RouteVia.viaDirect;
                        DisplayRoute[Index + 1].OwnerType = WptOwnerType.Route;
                    }
                }
                else if (Index == 0 && DisplayRoute.Count() > 1)
                {
                    DisplayRoute[1].PreviousWaypoint = null;
                    if (DisplayRoute.Count() > 2)
                    {
                        DisplayRoute[1].NextWaypoint = DisplayRoute[2];
                    }
                }
                // The waypoint is also removed from its procedure's full list, so rebuilding the
                // routes from the procedures does not bring it back. This must happen before
                // RemoveAt, while the index still points at it.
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
        /// Links the first DirectorOrVector waypoint out of FullRoute and DisplayRoute without
        /// removing it from either list. Its TrackDistance is added to the next waypoint, so the
        /// total route distance stays the same. For example, legs of 6 NM and 9 NM become a single
        /// 15 NM leg.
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
                // A vector waypoint in last place has no successor to absorb its distance and is
                // left as it is. Otherwise its PreviousWaypoint must be non-null.
                if (vectorIndex < FullRoute.Count() - 1)
                {
                    Wpt nextWpt = FullRoute[vectorIndex + 1];
                    nextWpt.TrackDistance += vectorWpt.TrackDistance;
                    nextWpt.PreviousWaypoint = vectorWpt.PreviousWaypoint;
                    vectorWpt.PreviousWaypoint.NextWaypoint = nextWpt;
                }
            }
            if (DisplayRoute == null || DisplayRoute.Count() == 0)
            {
                return;
            }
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
            get => cd88cc3082c234b4c3b94f1eb2ad4167b;
            set => cd88cc3082c234b4c3b94f1eb2ad4167b = value;
        }

        public int VectorStartLeadSeconds { get => c37ff806fea0b57b43742205f148368ab; set => c37ff806fea0b57b43742205f148368ab = value; }

        public int ApprStartLeadSeconds { get => c0044b2d07f0a0361b2503600f62c6f6c; set => c0044b2d07f0a0361b2503600f62c6f6c = value; }

        public int BlendedApprSpeed { get => ca0d0a68ef48c329ccbefb376e8de7bcd; set => ca0d0a68ef48c329ccbefb376e8de7bcd = value; }

        public int ArrivalStartAltitude { get => cef965272facfa3dbbd8762fb209f4e07; set => cef965272facfa3dbbd8762fb209f4e07 = value; }

        public GeoPoint ApproachStartPosition { get => c928bb3c8139b43d466be42130678da1d; set => c928bb3c8139b43d466be42130678da1d = value; }

        public bool SettingVectorStartPoint { get => c3849a754813d888fe71abcb9bd278efa; set => c3849a754813d888fe71abcb9bd278efa = value; }

        /// <summary>
        /// Falls back from the en-route list to the SID's last named waypoint, then to the
        /// departure waypoint.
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
                    // The routes are built first so that DepartureWpt is filled in before it is
                    // read.
                    BuildFullAndDisplayRoutes();
                    wpt = DepartureWpt;
                }
                return wpt;
            }
        }

        internal global::TerminalAreaEngine.ArrivalContext ArrivalContext { get => cd16895501c0270c536f4dc35219a6d4a; set => cd16895501c0270c536f4dc35219a6d4a = value; }

        /// <summary>
        /// Builds the vectored start of the approach and inserts it, followed by any pattern
        /// waypoints, at the head of the approach lists. It returns without changes when there is
        /// no usable start position.
        /// </summary>
        internal void SetVectoredApproachStart()
        {
            if (c365243701c606b7ca8d85ef66d091821 == null || c365243701c606b7ca8d85ef66d091821.EspWpt == null || c365243701c606b7ca8d85ef66d091821.EspWpt.Position == null || c365243701c606b7ca8d85ef66d091821.EspWpt.Position.IsEmpty)
            {
                return;
            }
            ApproachStartWpt = c365243701c606b7ca8d85ef66d091821.EspWpt.Clone();
            ApproachStartWpt.Identifier = "APPRSTART";
            ApproachStartWpt.Name = "APPRSTART";
            ApproachStartWpt.Owner = ActiveApproach;
            ApproachStartWpt.OwnerType = WptOwnerType.Vector;
            // The start is moved only when the entry leg leads to the destination and the start
            // lies within one vector leg distance of that leg's end (a start placed exactly one
            // vector leg back counts, whatever the rounding), where the approach would be flown
            // back out to the IF from it.
            if (c365243701c606b7ca8d85ef66d091821.EspLeg.Identifier.Contains(DestinationAirportICAO) && ApproachStartWpt.Position.DistanceTo(c365243701c606b7ca8d85ef66d091821.EspLeg.EndPos) <= (double)acftProfile.VectorLegDistance + global::TerminalAreaEngine.Gis.MAGIC_DIST_DELTA)
            {
                FPLeg espLeg = c365243701c606b7ca8d85ef66d091821.EspLeg;
                if (espLeg.StartWpt.TrackTrue != 0.0)
                {
                    GeoPoint geoPoint = espLeg.StartPos;
                    if (c365243701c606b7ca8d85ef66d091821.PatternLegs.Count > 0)
                    {
                        FPLeg fPLeg = c365243701c606b7ca8d85ef66d091821.PatternLegs.FirstOrDefault();
                        if (fPLeg != null)
                        {
                            // Where the entry leg crosses the reciprocal of the first pattern leg,
                            // that crossing becomes the reference point. If the entry leg does not
                            // cross it, the next-to-last display leg is tried.
                            GeoPoint geoPoint2 = NavMath.SegmentIntersectionWithInfinite(espLeg, fPLeg.StartPos, NavMath.Normalize360(fPLeg.TrackTrue + 180.0));
                            if (geoPoint2 == null && espLeg.Identifier.Contains(DestinationAirportICAO) && DisplayLegs.Count > 1)
                            {
                                geoPoint2 = NavMath.SegmentIntersectionWithInfinite(DisplayLegs.NextToLast(), fPLeg.StartPos, NavMath.Normalize360(fPLeg.TrackTrue + 180.0));
                            }
                            if (geoPoint2 != null)
                            {
                                geoPoint = geoPoint2;
                            }
                        }
                    }
                    // The point is placed back along the reciprocal of the entry track by half the
                    // vector leg distance. It is capped at 0.1 NM short of the leg length so it
                    // stays before the leg start. For example, a 10 NM vector leg with a 4 NM
                    // track distance gives min(5, 3.9) = 3.9 NM.
                    GeoPoint geoPoint3 = Geo.GetLatLonOfRadialDistanceNM(geoPoint, NavMath.Normalize360(espLeg.StartWpt.TrackTrue + 180.0), Math.Min((double)acftProfile.VectorLegDistance / 2.0, espLeg.StartWpt.TrackDistance - 0.1));
                    if (geoPoint3 != null)
                    {
                        ApproachStartWpt.Position = geoPoint3;
                        ApproachStartPosition = geoPoint3;
                    }
                }
            }
            List<Wpt> list = new List<Wpt>();
            list.Add(ApproachStartWpt);
            if (c365243701c606b7ca8d85ef66d091821.PatternWpts != null && c365243701c606b7ca8d85ef66d091821.PatternWpts.Count > 0)
            {
                list.AddRange(c365243701c606b7ca8d85ef66d091821.PatternWpts);
            }
            // Arrival entry points are dropped, and every remaining point is relabelled as a
            // vector owned by the approach.
            list.RemoveAll((Wpt e) => e.OwnerType == WptOwnerType.ArrivalEntryPoint);
            foreach (Wpt item in list)
            {
                item.Owner = ActiveApproach;
                item.OwnerType = WptOwnerType.Vector;
            }
            // Earlier vector points and APPRSTART are removed before inserting, so repeated calls
            // do not stack duplicates.
            ActiveApproach.NamedWpts.RemoveAll((Wpt e) => e.OwnerType == WptOwnerType.Vector || e.Identifier == "APPRSTART");
            ActiveApproach.FullWpts.RemoveAll((Wpt e) => e.Identifier == "APPRSTART");
            ActiveApproach.ActiveTransitionName = "";
            ActiveApproach.NamedWpts.InsertAndRepairWpts(0, list, DestinationAirport.MagVariation);
            ActiveApproach.FullWpts.InsertAndRepairWpts(0, list, DestinationAirport.MagVariation);
            // The descent is recalculated only after the new start is in place, because it depends
            // on the inserted points.
            CalcApproachDescent();
        }

        internal void SetDirectApproachStart()
        {
            if (c365243701c606b7ca8d85ef66d091821 != null && c365243701c606b7ca8d85ef66d091821.EspWpt != null)
            {
                ApproachStartWpt = c365243701c606b7ca8d85ef66d091821.EspWpt.Clone();
                if (ApproachStartWpt != null)
                {
                    ApproachStartWpt.Identifier = "APPRSTART";
                    ApproachStartWpt.Owner = ActiveApproach;
                    // With a transition active, the start belongs to the transition rather than
                    // the core approach.
                    if (ActiveApproach.ActiveTransition != null)
                    {
                        ApproachStartWpt.OwnerType = WptOwnerType.ApprTransition;
                    }
                    else
                    {
                        ApproachStartWpt.OwnerType = WptOwnerType.APPR;
                    }
                    // Any previous APPRSTART and arrival entry points are removed from both lists
                    // before the new start goes in at index 0.
                    ActiveApproach.NamedWpts.RemoveAll((Wpt e) => e.Identifier == "APPRSTART");
                    ActiveApproach.NamedWpts.RemoveAll((Wpt e) => e.OwnerType == WptOwnerType.ArrivalEntryPoint);
                    ActiveApproach.NamedWpts.InsertAndRepairWpts(0, ApproachStartWpt);
                    ActiveApproach.FullWpts.RemoveAll((Wpt e) => e.Identifier == "APPRSTART");
                    ActiveApproach.FullWpts.RemoveAll((Wpt e) => e.OwnerType == WptOwnerType.ArrivalEntryPoint);
                    ActiveApproach.FullWpts.InsertAndRepairWpts(0, ApproachStartWpt);
                }
            }
        }

        /// <summary>
        /// Works out the arrival context, then chooses a vectored or direct start. It does nothing
        /// when no approach is active.
        /// </summary>
        public void SetApprStartPoint(bool ForceVectors = false, GeoPoint startPt = null, bool StartAtAcft = false)
        {
            if (ActiveApproach == null)
            {
                return;
            }
            if (ActiveApproach.ActiveTransition == null)
            {
                ActiveApproach.RestoreTransition();
            }
            ArrivalContext = ProcedureAnalyzer.GetArrivalContext(this, DataMgr.userAcft, CruiseAltitude, ActiveApproach, ActiveSTAR);
            if (StartAtAcft)
            {
                c365243701c606b7ca8d85ef66d091821 = ArrivalContext.c281152169117b5bc951c244383b133f8(this, DataMgr.userAcft, ForceVectors, StartAtAcft);
            }
            else if (ActiveSTAR != null)
            {
                Wpt wpt = null;
                bool forceVectors = false;
                // If the STAR ends at the destination airport itself, its next-to-last waypoint is
                // used as the point the approach is joined from.
                wpt = ((!ActiveSTAR.NamedWpts.Last().Identifier.Contains(DestinationAirportICAO)) ? ActiveSTAR.NamedWpts.Last() : ActiveSTAR.NamedWpts.NextToLast());
                // Vectors are forced when joining the IF would need a turn of more than 50 degrees
                // and there is no transition to fly instead.
                if (!ActiveApproach.IF.Matches(wpt) && Math.Abs(Geo.TurnToBearingDegrees(wpt.Track, wpt.Position.BearingToTrue(ActiveApproach.IF.Position))) > 50.0 && ActiveApproach.ActiveTransition == null)
                {
                    forceVectors = true;
                }
                c365243701c606b7ca8d85ef66d091821 = ArrivalContext.c281152169117b5bc951c244383b133f8(this, null, forceVectors, StartAtAcft);
            }
            else
            {
                c365243701c606b7ca8d85ef66d091821 = ArrivalContext.c281152169117b5bc951c244383b133f8(this, null, ForceVectors, StartAtAcft);
            }
            // ApproachStartPosition keeps its old value unless a non-empty position was produced.
            if (c365243701c606b7ca8d85ef66d091821 != null && c365243701c606b7ca8d85ef66d091821.EspWpt != null && c365243701c606b7ca8d85ef66d091821.EspWpt.Position != null && !c365243701c606b7ca8d85ef66d091821.EspWpt.Position.IsEmpty)
            {
                ApproachStartPosition = c365243701c606b7ca8d85ef66d091821.EspWpt.Position;
            }
            // Either the context demanding radar vectors or the presence of pattern waypoints
            // makes the approach vectored.
            isVectoredApproach = ArrivalContext.ApproachRequiresRadarVectors || (c365243701c606b7ca8d85ef66d091821.PatternWpts != null && c365243701c606b7ca8d85ef66d091821.PatternWpts.Count > 0);
            if (isVectoredApproach)
            {
                SetVectoredApproachStart();
            }
            else
            {
                SetDirectApproachStart();
            }
        }

        public bool SettingUpApproach { get => c45adea26e6c2df06c0e511150145ff85; set => c45adea26e6c2df06c0e511150145ff85 = value; }

        /// <summary>
        /// Picks the approach from the airport's preference or from the ATC assignment, depending
        /// on the setting. It returns false when no approach has been assigned.
        /// </summary>
        public bool SetUpApproach(bool ForceVectors = false, bool StartApproachNow = false, bool StartAtAcftPos = false)
        {
            if (ActiveApproach == null)
            {
                if (AppSettings.ATCAssignsApproaches)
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
            // The approach is deactivated first, so activation always starts from a clean state.
            DeactivateApproach("", "", 13215);
            return ActivateApproach(ForceVectors, StartApproachNow, StartAtAcftPos);
        }
    }
}
