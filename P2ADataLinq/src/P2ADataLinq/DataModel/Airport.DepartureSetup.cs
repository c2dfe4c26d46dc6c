/*
 * Chooses an arrival approach for this airport and sets up its departure runway and SID, for both
 * IFR and VFR flight plans. GetRecommendedApproach filters the airport's approaches by type and
 * arrival runway, picks one by name, and then chooses a transition either by comparing route
 * lengths on cloned plans or by checking terrain around the field. SetUpForDeparture is the
 * departure entry point. It settles a runway name from the caller, ATCMgr or the plan, then hands
 * off to SetUpForIFRDeparture or SetUpForVFRDeparture. The results are written into shared state:
 * UserSelectedDepRwy, the IFR and VFR runway fields, ATCMgr's planned and assigned runway and SID,
 * the plan's ActiveSID and DepartureSetupComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using P2ADataLinq.Data;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using FSUIPC;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    public partial class Airport
    {
        /// <summary>
        /// Returns null when there is no plan or destination, or when no approach matches. An empty
        /// ApprTypeStr takes the type from the arrival runway's preferred approach, or VISUAL if
        /// that runway has none.
        /// </summary>
        public Approach GetRecommendedApproach(FltPlan FP, string ApprTypeStr = "", string transWptName = "")
        {
            Approach Appr = null;
            if (FP == null || FP.DestinationAirport == null)
                return null;


            // The plan's current approach is kept only when it is for this arrival runway and the
            // requested transition is one of its named transitions. Otherwise a new approach is
            // chosen below.
            if (FP.ActiveApproach != null)
            {
                if (FP.ActiveApproach._Runway.Equals(this.IFRArrivalRunway))
                {
                    if (!String.IsNullOrEmpty(transWptName))
                    {
                        if (FP.ActiveApproach.TransitionNames.Contains(transWptName))
                            return FP.ActiveApproach;
                    }
                }
            }

            List<Approach> rwyApprs = null;
            string ApprType = ApprTypeStr;
            // With no arrival runway and no type given, ApprType stays empty and matches no case,
            // so the method returns null.
            if (this.IFRArrivalRunway != null && String.IsNullOrEmpty(ApprTypeStr))
            {
                if (IFRArrivalRunway.Approaches.Count > 0)
                    ApprType = this.IFRArrivalRunway.PreferredIFRApproach.TypeStr;
                else
                    ApprType = "VISUAL";
            }

            switch (ApprType)
            {
                case "ILS":
                    // When IFRArrivalRunway is null, the runway filter is skipped and matching
                    // approaches to any runway qualify.
                    rwyApprs = this.Approaches.Where(x => x.ProcIdUsesILS && (this.IFRArrivalRunway == null || x.RunwayId == this.IFRArrivalRunway.Id)).ToList();
                    break;
                case "GPS":
                    rwyApprs = this.Approaches.Where(x => x.ProcIdUsesGPS && (this.IFRArrivalRunway == null || x.RunwayId == this.IFRArrivalRunway.Id)).ToList();
                    break;
                case "VOR":
                    rwyApprs = this.Approaches.Where(x => x.ProcIdUsesVOR && (this.IFRArrivalRunway == null || x.RunwayId == this.IFRArrivalRunway.Id)).ToList();
                    break;
                case "NDB":
                    rwyApprs = this.Approaches.Where(x => x.ProcIdUsesNDB && (this.IFRArrivalRunway == null || x.RunwayId == this.IFRArrivalRunway.Id)).ToList();
                    break;
                case "RNAV":
                    rwyApprs = this.Approaches.Where(x => x.ProcIdUsesRNAV && (this.IFRArrivalRunway == null || x.RunwayId == this.IFRArrivalRunway.Id)).ToList();
                    break;
                case "VISUAL":
                    // The visual approach comes from the arrival runway and is built, including
                    // its leg, before it is used as the only candidate.
                    var visAppr = IFRArrivalRunway.ResetVisualApproach();
                    var t = visAppr.Build(buildOnlyLeg: false);
                    rwyApprs = new List<Approach>();
                    rwyApprs.Add(visAppr);
                    break;
            }

            if (rwyApprs == null || rwyApprs.Count == 0)
                return null;

            // Approaches whose ProcIdType2 is "Z" are preferred. Within the chosen set, the one
            // whose Name sorts last wins.
            var runway270Apprs = rwyApprs.Where(x => x.ProcIdType2 == "Z").ToList();
            if (runway270Apprs.Count > 0)
            {
                Appr = runway270Apprs.OrderBy(x => x.Name).LastOrDefault();
            }
            else
            {
                Appr = rwyApprs.OrderBy(x => x.Name).LastOrDefault();
            }

            if (Appr == null)
                return null;

            // Without a last route waypoint there is nothing to measure a transition from, so the
            // approach is returned with its transition left as it was.
            var lastFPWpt = FP.LastRouteWpt;
            if (lastFPWpt == null)
                return Appr;
            if (Appr.TransitionNames.Contains(transWptName))
                Appr.ActiveTransitionName = transWptName;
            else
            {   //Get appropriate transition
                if (Appr.TransitionNames.Count() > 0)
                {
                    // If any transition is FIX-typed, the choice is between the first NORMAL
                    // transition and none, decided by route length. Otherwise the terrain check
                    // below decides.
                    var hasFixBasedTransition = Appr.Transitions.Any(x => x.TransType == TransitionType.FIX);
                    if  (hasFixBasedTransition)
                    {
                        var appTransNameToUse = Appr.Transitions.Where(x => x.TransType == TransitionType.NORMAL).Select(x => x.TransName).FirstOrDefault();

                        double fpDist = FP.DistanceToDestination(lastFPWpt.Position, false);

                        // The plan and approach are cloned so the trial build with the transition
                        // does not change the live plan or the chosen approach.
                        FltPlan testFP = FP.Clone();
                        Approach testAppr = Appr.Clone();
                        testAppr.ActiveTransitionName = appTransNameToUse;
                        testFP.ActiveApproach = testAppr;
                        testFP.BuildFullAndDisplayRoutes(false);
                        double fpWithAppDist = testFP.DistanceToDestination(lastFPWpt.Position, false);

                        // The transition is used only when both distances are finite and the ratio
                        // with-approach/without exceeds 1 plus the bloat term. For example, a term
                        // of 0.2 with 50 without and 65 with gives 1.3 > 1.2, so the transition is
                        // set. An unknown distance (MaxValue) falls to the else branch and clears
                        // the transition.
                        if (fpDist < double.MaxValue && fpWithAppDist < double.MaxValue && (fpWithAppDist / fpDist) > (1 + AppSettings.MaxProcedureBloat / 100))
                        {
                            //use the transition
                            Appr.ActiveTransitionName = appTransNameToUse;
                        }
                        else
                        {
                            //no transition
                            Appr.ActiveTransitionName = string.Empty;
                        }
                    }
                    else
                    {   //RNAV approach - check for change in elevation
                        // The maximum elevation around the airport position is sampled with
                        // arguments 15 and 1. Only a rise of more than 2500 above field elevation
                        // triggers the transition search; a null Elevation skips it.
                        var maxElevpAlongRoute = Geo.GetMaxElevationAroundPos(this.Position, 15, 1);
                        if (this.Elevation != null && maxElevpAlongRoute - this.Elevation > 2500)
                        {   //significant change in elevation between airport and final approach fix
                            // The transition is cleared first, so it stays null unless the
                            // steeper-terrain test below selects one.
                            Appr.ActiveTransition = null;
                            double advanceApprBy = 30;
                            var startCoord = lastFPWpt.Position;
                            var bearing = Geo.GetTrueCourseDegrees(startCoord, Position);
                            // The build starts from the last route waypoint, or, if that is
                            // farther than 30 from the airport, from the point 30 out on the
                            // radial from the airport toward it. The bearing used is always the
                            // course from the original waypoint to the airport.
                            if (startCoord.DistanceTo(Position) > advanceApprBy)
                                startCoord = Geo.GetLatLonOfRadialDistanceNM(this.Position, Geo.GetTrueCourseDegrees(this.Position, startCoord), advanceApprBy);
                            Appr.BuildFromStartPosition(startCoord, bearing, null);
                            // The peak elevation is taken along the path from the start point to
                            // the first named waypoint, then along each consecutive pair of named
                            // waypoints.
                            var approachMaxElev = Geo.GetMaxElevationAlongPath(startCoord, Appr.NamedWpts.First().Position, 5f, 1f);
                            for (int i = 0; i < Appr.NamedWpts.Count - 1; i++)
                            {
                                var legSegMaxElev = Geo.GetMaxElevationAlongPath(Appr.NamedWpts[i].Position, Appr.NamedWpts[i + 1].Position, 5f, 1f);
                                if (legSegMaxElev > approachMaxElev) approachMaxElev = legSegMaxElev;
                            }
                            if (approachMaxElev - this.Elevation > 2500)
                            {
                                //significant change in elevation between airport and 25nm from final approach fix
                                var closestTransFix = Appr.Transitions.OrderBy(x => startCoord.DistanceTo(x.NamedWpts.First().Position)).FirstOrDefault();
                                // The transition whose first waypoint is nearest the start point
                                // is taken only if it lies less than 10 farther than the first
                                // final-approach waypoint. Otherwise no transition is set.
                                if (closestTransFix != null && startCoord.DistanceTo(closestTransFix.NamedWpts.First().Position) < startCoord.DistanceTo(Appr.FinalWpts.First().Position) + 10)
                                    Appr.ActiveTransition = closestTransFix;
                            }
                        }
                    }
                }
            }
            return Appr;
        }

        /// <summary>
        /// Filters approaches by type and exact RunwayName. An unrecognised type or no match
        /// returns null.
        /// </summary>
        private Approach GetBestApproachForRunway(string runwayName, string approachType)
        {
            Approach Appr = null;
            classLogger.Info($"{"Start: GetRecommendedApproach() at "}{DateTime.Now.ToLongTimeString()}");

            var Rwy = GetRunway(runwayName);
            List<Approach> rwyApprs = null;

            switch (approachType)
            {
                case "ILS":
                    rwyApprs = this.Approaches.Where(_ => _.ProcIdUsesILS && _.RunwayName == runwayName).ToList();
                    break;
                case "GPS":
                    rwyApprs = this.Approaches.Where(_ => _.ProcIdUsesGPS && _.RunwayName == runwayName).ToList();
                    break;
                case "VOR":
                    rwyApprs = this.Approaches.Where(_ => _.ProcIdUsesVOR && _.RunwayName == runwayName).ToList();
                    break;
                case "NDB":
                    rwyApprs = this.Approaches.Where(_ => _.ProcIdUsesNDB && _.RunwayName == runwayName).ToList();
                    break;
                case "RNAV":
                    rwyApprs = this.Approaches.Where(_ => _.ProcIdUsesRNAV && _.RunwayName == runwayName).ToList();
                    break;
            }
            if (rwyApprs == null || rwyApprs.Count == 0)
                return null;
            // With several matches, they are ordered by ProcIdSuffix, each is cloned, and the last
            // is returned. A single match is returned as the list element itself, without Clone.
            if (rwyApprs.Count > 1)
            {
                rwyApprs = rwyApprs.ToList().OrderBy(x => x.ProcIdSuffix).Select(x => x.Clone()).ToList();
                Appr = rwyApprs.Last();
            }
            else
                Appr = rwyApprs.First();
            return Appr;
        }

        #region Departure Functions
        /// <summary>
        /// Set to true at the end of both SetUpForVFRDeparture and SetUpForIFRDeparture.
        /// </summary>
        public bool DepartureSetupComplete
        {
            get
            {
                return _departureSetupComplete;
            }
            set
            {
                _departureSetupComplete = value;
            }
        }

        /// <summary>
        /// Returns false only on the IFR path when no SID results. VFR handling, including a
        /// missing plan, departure or destination airport, always returns true.
        /// </summary>
        public bool SetUpForDeparture(FltPlan FP, bool updateFPL, string ReqRwyName = "", bool ForceDepRwy = false)
        {
            if (FP == null || FP.DepartureAirport == null || FP.DestinationAirport == null)
                return SetUpForVFRDeparture(FP, updateFPL, ReqRwyName, ForceDepRwy);

            if (string.IsNullOrEmpty(ReqRwyName))
            {
                // With no runway requested and forced selection on, the name comes from ATC's
                // assigned runway, else from the plan's departure runway. The IFR setup runs first
                // if the plan has none. If neither supplies a runway, any earlier
                // UserSelectedDepRwy is used.
                if (AppSettings.ForcePilotRunwaySelection || AppSettings.ForceDepRwy)
                {
                    if (ATCMgr.AssignedDepartureRunway != null)
                        UserSelectedDepRwy = ATCMgr.AssignedDepartureRunway;
                    else
                    {
                        if (FP.DepartureRwy == null)
                            SetUpForIFRDeparture(FP, true);
                        if (FP.DepartureRwy != null)
                            UserSelectedDepRwy = FP.DepartureRwy;
                    }

                    if (UserSelectedDepRwy != null)
                    {
                        ReqRwyName = UserSelectedDepRwy.Name;
                    }
                }
            }

            // The runway is looked up again only when something disagrees with the requested name:
            // the assigned SID's runway, a missing IFR runway, or the user selection. Names
            // without the prefix get "RW" added, so "27L" becomes "RW27L", and the prefixed name
            // is used by the steps that follow.
            if (ATCMgr.AssignedSID == null || ATCMgr.AssignedSID.ActiveRunwayName != ReqRwyName || _ifrDepartureRunway == null
                || UserSelectedDepRwy == null || UserSelectedDepRwy.Name != ReqRwyName)
            {
                if (!String.IsNullOrEmpty(ReqRwyName))
                {
                    if (!ReqRwyName.StartsWith("RW"))
                        ReqRwyName = $"{"RW"}{ReqRwyName}";
                    UserSelectedDepRwy = GetRunway(ReqRwyName);
                }
            }

            if (FP.Type == FltPlanType.IFR)
            {
                // A user-selected runway overrides everything only when forcing is on, by argument
                // or by setting. Otherwise the requested name, or the nearest long runway when no
                // name is given, goes through SetIFRDepartureRunway.
                if (UserSelectedDepRwy != null && (ForceDepRwy || AppSettings.ForceDepRwy))
                    _ifrDepartureRunway = UserSelectedDepRwy;
                else
                {
                    if (string.IsNullOrEmpty(ReqRwyName))
                    {
                        var wind = CurrentWeather?.WindSpeedKts;
                        Runway longestTypical = this.GetNearestLongRunway(null);
                        if (longestTypical != null)
                        {
                            ReqRwyName = longestTypical.Name;
                            SetIFRDepartureRunway(ReqRwyName);
                        }
                    }
                    else
                        SetIFRDepartureRunway(ReqRwyName);
                }

                SID recSID = null;
                // SID choice order: ATC recommendation (not while the plan is being cloned), then
                // the equivalent of the plan's SID on this runway if the plan's SID is for another
                // runway, else a full IFR setup whose planned SID is read back from ATCMgr.
                if (AppSettings.ATCAssignsSIDs && !FP.CloningFlightPlan)
                {
                    recSID = GetRecommendedSID(FP, ReqRwyName);
                }
                else if (FP.ActiveSID != null && FP.ActiveSID.ActiveRunwayName != ReqRwyName)
                {
                    recSID = IFRDepartureRunway.GetEquivalentSID(FP.ActiveSID.Name, FP.ActiveSID.ActiveTransitionName);
                    ATCMgr.PlannedSID = recSID;
                }
                else
                {
                    classLogger.Info("Not updating FP.ActiveSID");
                    SetUpForIFRDeparture(FP, updateFPL, ReqRwyName, ForceDepRwy || AppSettings.ForceDepRwy);
                    recSID = ATCMgr.PlannedSID;
                }
                // The planned SID and runway are always published to ATCMgr. Assigned values and
                // the plan's ActiveSID change only when updateFPL is true.
                ATCMgr.PlannedSID = recSID;
                ATCMgr.PlannedDepRunway = IFRDepartureRunway;
                if (updateFPL)
                {
                    ATCMgr.AssignedDepartureRunway = IFRDepartureRunway;
                    ATCMgr.AssignedSID = recSID;
                    FP.ActiveSID = recSID;
                }
                if (recSID == null)
                    return false;
                return true;
            }
            else
            {
                return SetUpForVFRDeparture(FP, updateFPL, ReqRwyName, ForceDepRwy);
            }
        }

        /// <summary>
        /// Returns true and marks setup complete regardless of input. The runway is replaced only
        /// when forcing is requested with a non-empty name.
        /// </summary>
        private bool SetUpForVFRDeparture(FltPlan flightPlan, bool updateFPL, string reqRwyName = "", bool forceDepRwy = false)
        {
            if (forceDepRwy)
            {
                //we force the user to specify a Runway
                if (!String.IsNullOrEmpty(reqRwyName))
                {
                    UserSelectedDepRwy = GetRunway(reqRwyName);
                    ATCMgr.ForceDepRwy = forceDepRwy;
                    _vfrDepartureRunway = UserSelectedDepRwy;
                }
            }

            // VFRDepartureRunway is handed to ATC as the assigned departure runway. It also
            // becomes the active assigned runway only while the user aircraft is on the ground.
            ATCMgr.AssignedDepartureRunway = VFRDepartureRunway;
            if (DataMgr.userAcft.OnGround)
            {
                ATCMgr.AssignedRunway = VFRDepartureRunway;
            }

            DepartureSetupComplete = true;
            return true;
        }

        /// <summary>
        /// Resolves the IFR runway (forced name, else the existing runway, else a lookup by name),
        /// then the SID. It always returns true, even when both remain null.
        /// </summary>
        private bool SetUpForIFRDeparture(FltPlan flightPlan, bool updateFPL, string reqRwyName = "", bool forceDepRwy = false)
        {
            if (forceDepRwy)
            {
                //we force the user to specify a Runway
                if (!String.IsNullOrEmpty(reqRwyName))
                {
                    UserSelectedDepRwy = GetRunway(reqRwyName);
                    ATCMgr.ForceDepRwy = forceDepRwy;
                    _ifrDepartureRunway = UserSelectedDepRwy;
                }
            }

            if (_ifrDepartureRunway == null)
            {
                if (!string.IsNullOrEmpty(reqRwyName))
                {
                    _ifrDepartureRunway = GetRunway(reqRwyName);
                }
            }

            SID recSID;
            // A plan SID on the same runway, compared by name, is kept as is. On a different
            // runway, the runway's equivalent by SID name and transition is used instead.
            if (flightPlan.ActiveSID != null && _ifrDepartureRunway != null)
            {
                classLogger.Info("Using FP-Selected SID");
                if (flightPlan.ActiveSID.ActiveRunway.Name == _ifrDepartureRunway.Name)
                    recSID = flightPlan.ActiveSID;
                else
                    recSID = _ifrDepartureRunway.GetEquivalentSID(flightPlan.ActiveSID.Name, flightPlan.ActiveSID.ActiveTransitionName);
            }
            else
            {
                if (AppSettings.ATCAssignsSIDs)
                {
                    // An empty runway name is passed when no IFR runway was resolved.
                    recSID = GetRecommendedSID(flightPlan, _ifrDepartureRunway != null ? _ifrDepartureRunway.RwyName : "");
                }
                else
                {
                    recSID = null;
                }
            }
            // With updateFPL, the plan's ActiveSID is overwritten, and set to null if no SID was
            // found.
            if (updateFPL)
            {
                flightPlan.ActiveSID = recSID;
            }
            ATCMgr.PlannedSID = recSID;
            ATCMgr.PlannedDepRunway = IFRDepartureRunway;
            classLogger.Info("Line: 355");
            // A runway missing from the departure list replaces the whole list, leaving it as the
            // only departure runway.
            if (_ifrDepartureRunway != null && !DepartureRunways.Contains(_ifrDepartureRunway))
            {
                _departureRunways.Clear();
                _departureRunways.Add(_ifrDepartureRunway);
            }
            DepartureSetupComplete = true;
            return true;
        }
        #endregion

    }
}
