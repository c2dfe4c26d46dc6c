/*
 * Chooses the departure and arrival procedures for an airport inside a flight plan, and exposes
 * gate and airline lookups. GetRecommendedSID finds the waypoint where the en-route part starts
 * and picks a departure procedure that reaches it without too much extra distance. The two public
 * SetUpForArrival overloads pick an arrival runway, then a STAR and an approach. They write the
 * results into the flight plan and into ATCMgr's planned and assigned slots, and the first
 * overload can hand off to the private SetupForArrival. All of them share the _ifrArrivalRunway,
 * _vfrArrivalRunway, UserSelectedArrRwy and ArrivalSetupComplete state, so the order of calls
 * changes which runway wins.
 */
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace P2ADataLinq.DataModel
{
    public partial class Airport
    {
        /// <summary>
        /// Returns the SID to fly, or null when there is no flight plan, no preferred SID, or the
        /// candidate adds too much distance. A non-empty RwyName also replaces the stored IFR
        /// departure runway as a side effect. The active SID is kept when it already ends at the
        /// entry fix.
        /// </summary>
        public SID GetRecommendedSID(FltPlan FP, string RwyName = null)
        {
            if (FP == null)
                return null;

            // With no runway named, the current IFR departure runway is used and nothing is
            // reassigned.
            if (string.IsNullOrEmpty(RwyName))
                RwyName = IFRDepartureRunway.Name;

            else _ifrDepartureRunway = GetRunway(RwyName);
            classLogger.Info("GetRecommendedSID" + IFRDepartureRunway.Name);

            // The entry fix is the point the SID must lead to. It is the first route waypoint when
            // the route has more than one entry, then the first waypoint of the active STAR, then
            // of the active approach, and last the destination waypoint.
            Wpt StarEntryFix = null;

            if (FP.Route != null)
            {
                if(FP.Route.Count() > 1)
                {
                    StarEntryFix = FP.Route.First();
                }
            }


            if(StarEntryFix == null)
            {
                if (FP.ActiveSTAR != null)
                {
                    StarEntryFix = FP.ActiveSTAR.FullWpts.First();
                }
                else if (FP.ActiveApproach != null)
                {
                    StarEntryFix = FP.ActiveApproach.FullWpts.First();
                }
                else
                    StarEntryFix = FP.DestinationWpt;
            }
                

            // A new SID is only searched for when there is no active SID, or the active one's last
            // named waypoint differs from the entry fix by identifier.
            if (FP.ActiveSID == null || FP.ActiveSID.NamedWpts.Last().Identifier != StarEntryFix.Identifier)
            {
                var sid = this.IFRDepartureRunway.PreferredSID(StarEntryFix);
                if (sid != null)
                {
                    // This is the direct distance from the departure airport to the destination,
                    // the baseline for the bloat check further down.
                    var dirDist = FP.DistanceToDestination(FP.DepartureAirport.Position);

                    var fp = FP.Clone();
                    fp.ActiveSID = sid;
                    fp.BuildFullAndDisplayRoutes();

                    // The SID length is counted up to the entry fix. If the SID ends elsewhere,
                    // the straight gap from its last named waypoint to the fix is added. For
                    // example, a 40 nm SID ending 10 nm short of the fix counts as 50.
                    double sidDist = sid.Distance;

                    if (sid.NamedWpts.Last().Identifier != StarEntryFix.Identifier)
                    {
                        sidDist += sid.NamedWpts.Last().Position.DistanceTo(StarEntryFix.Position);
                    }

                    // This compares the candidate against the active SID, both measured to the
                    // entry fix. The active SID is kept only when the candidate is longer and also
                    // does not end at the fix.
                    if (FP.ActiveSID != null)
                    {
                        var currentSidDist = FP.ActiveSID.Distance
                        + FP.ActiveSID.NamedWpts.Last().Position.DistanceTo(StarEntryFix.Position);


                        if (sidDist / currentSidDist > 1)
                        {
                            if (sid.NamedWpts.Last().Identifier != StarEntryFix.Identifier)
                            {
                                return FP.ActiveSID;
                            }
                        }
                    }

                    // A direct distance of double.MaxValue is treated as unknown and skips the
                    // check. Otherwise the SID is rejected when its length divided by the direct
                    // distance exceeds 1 plus MaxProcedureBloat/100. For example, 130 over 100
                    // gives 1.3, which is rejected whenever the limit is below 1.3.
                    if (dirDist < double.MaxValue)
                    {
                        if (sidDist / dirDist > 1 + AppSettings.MaxProcedureBloat / 100)
                            return null;
                    }
                            
                    return sid;
                }
                else
                    return null;
            }
            else
                return FP.ActiveSID;
        }

        /// <summary>
        /// Determines a runway on which to arrive.
        /// Used when user has selected a destination airport but has not yet assigned a runway (after pressing File-New)
        /// </summary>


        public bool SetUpForArrival(P2ADataLinq.Data.FltPlan.FltPlan FP, bool updateFPL, string ReqRwyName, bool ForceArrRwy = false)
        {
            // A null or VFR plan goes to the VFR setup. That path never dereferences FP, so a null
            // plan does not throw there.
            if (FP == null || FP.Type == FltPlanType.VFR)
                return SetupForVFRArrival(FP, updateFPL, ReqRwyName, ForceArrRwy);

            if (string.IsNullOrEmpty(ReqRwyName))
            {
                // When the pilot must choose the runway, a runway already assigned by ATC takes
                // priority. Next comes any earlier user selection, and last the destination's
                // active arrival runway for this plan type.
                if (AppSettings.ForcePilotRunwaySelection || AppSettings.ForceArrRwy)
                {
                    if (ATCMgr.AssignedArrivalRunway != null)
                        UserSelectedArrRwy = ATCMgr.AssignedArrivalRunway;
                    else if (UserSelectedArrRwy == null)
                        UserSelectedArrRwy = FP.DestinationAirport.ActiveArrivalRunway(FP.Type);

                    if(UserSelectedArrRwy != null)
                        ReqRwyName = UserSelectedArrRwy.Name;
                }
            }

            // Assigned STAR and approach are cleared before the new choice, so stale assignments
            // from an earlier setup never survive.
            ATCMgr.AssignedSTAR = null;
            ATCMgr.AssignedApproach = null;

            if (!string.IsNullOrEmpty(ReqRwyName))
            {
                // Runway names are stored with an "RW" prefix, so "27L" becomes "RW27L" before the
                // lookup.
                if (!ReqRwyName.StartsWith("RW"))
                    ReqRwyName = "RW" + ReqRwyName;

                UserSelectedArrRwy = GetRunway(ReqRwyName);
            }


            if (FP.Type == FltPlanType.IFR)
            {
                if(UserSelectedArrRwy != null)
                {
                    // A forced selection writes the runway field directly and bypasses
                    // SetIFRArrivalRunway. Every other case goes through that setter with the
                    // requested name, which may be null or empty.
                    if(AppSettings.ForceArrRwy || AppSettings.ForcePilotRunwaySelection)
                    {
                        _ifrArrivalRunway = UserSelectedArrRwy;
                    }
                    else
                        SetIFRArrivalRunway(ReqRwyName);
                }
                else
                    SetIFRArrivalRunway(ReqRwyName);

                STAR star = null;

                // The pilot's STAR is kept when ATC does not assign STARs, or when the runway is
                // forced. It is mapped to the same-named STAR and transition on the new runway,
                // with a recommended STAR as the fallback.
                if (!AppSettings.ATCAssignsSTARs || AppSettings.ForceArrRwy)
                {
                    if (FP.ActiveSTAR != null)
                    {
                        star = IFRArrivalRunway.GetEquivalentSTAR(FP.ActiveSTAR.Name, FP.ActiveSTAR.ActiveTransitionName);
                        if (star == null)
                        {
                            star = GetRecommendedSTAR(FP, ReqRwyName);
                        }
                        if (star != null)
                        {
                            // The STAR is dropped when its leg total, as a share of the planned
                            // distance, reaches MaxProcedureBloat/100. For example, 30 nm of legs
                            // on a 200 nm plan is 0.15, which is dropped when the limit is 0.15 or
                            // less.
                            if (star.NamedLegs.Sum(leg => leg.Distance) / FP.PlanDist >= AppSettings.MaxProcedureBloat / 100)
                            {
                                star = null;
                                //Exceeded distance
                            }
                        }
                    }
                    else if (AppSettings.ATCAssignsSTARs)
                    {
                        // This is only reached with ATC assigning STARs and the runway forced. The
                        // private setup fills ATCMgr.PlannedSTAR, which is then read back.
                        SetupForArrival(FP, updateFPL, ReqRwyName, ForceArrRwy);
                        star = ATCMgr.PlannedSTAR;
                    }
                }
                else
                    star = GetRecommendedSTAR(FP, ReqRwyName);
                 
                // PlannedSTAR is overwritten even when no STAR was found, so a null here clears
                // any earlier plan.
                ATCMgr.PlannedSTAR = star;

                Approach approach = null;

                //Approaches are free (unless landing in a bush) so choose the best
                if (AppSettings.ATCAssignsApproaches && !AppSettings.ForceArrRwy && !AppSettings.ForcePilotRunwaySelection)
                    approach = GetRecommendedApproach(FP, "", FP.ApproachTransName);
                else
                {
                    // An active approach that belongs to a different runway is translated to the
                    // matching approach on the arrival runway. If none matches, a forced runway
                    // uses its preferred IFR approach, and otherwise a recommended one is chosen.
                    if (FP.ActiveApproach != null && FP.ActiveApproach._Runway.Name != IFRArrivalRunway.Name)
                    {
                        approach = IFRArrivalRunway.GetEquivalentApproach(FP.ActiveApproach);
                        if (approach == null)
                        {

                            if (AppSettings.ForceArrRwy || AppSettings.ForcePilotRunwaySelection)
                            {
                                approach = IFRArrivalRunway.PreferredIFRApproach;
                            }
                            else
                                approach = GetRecommendedApproach(FP, "", FP.ApproachTransName);
                        }
                    }
                    else
                    {
                        // In every other case the private setup runs, and the approach it leaves
                        // in ATCMgr.PlannedApproach is adopted.
                        if (!ArrivalSetupComplete || approach == null)
                            SetupForArrival(FP, updateFPL, ReqRwyName, ForceArrRwy);
                        approach = ATCMgr.PlannedApproach;
                    }

                }


                // The chosen approach, possibly null, is written both to ATC's plan and to the
                // flight plan, whatever updateFPL says.
                ATCMgr.PlannedApproach = approach;
                FP.ActiveApproach = approach;

                //Must be one of them
                return star != null || approach != null;
            }

            // Plan types other than IFR and VFR reach this line and report failure.
            return false;
        }

        /// <summary>
        /// Private arrival setup shared by the first overload. It settles the IFR arrival runway,
        /// then a STAR and an approach, and optionally writes them into the plan when updateFPL is
        /// true. It always ends by marking setup complete and returning true.
        /// </summary>
        bool SetupForArrival(P2ADataLinq.Data.FltPlan.FltPlan FP, bool updateFPL, string ReqRwyName = "", bool ForceArrRwy = false)
        {
            // Under forced selection with a name given, the named runway becomes both the user's
            // choice and the IFR arrival runway, and ATCMgr's ForceArrRwy mirrors the setting.
            if (AppSettings.ForceArrRwy || AppSettings.ForcePilotRunwaySelection)
            {
                if (!string.IsNullOrEmpty(ReqRwyName))
                {
                    UserSelectedArrRwy = GetRunway(ReqRwyName);
                    ATCMgr.ForceArrRwy = AppSettings.ForceArrRwy;
                    _ifrArrivalRunway = UserSelectedArrRwy;
                }
            }

            if (_ifrArrivalRunway == null && !string.IsNullOrEmpty(ReqRwyName))
                _ifrArrivalRunway = GetRunway(ReqRwyName);

            STAR star = null;

            // An active STAR for the same runway name is reused as is, and one for another runway
            // is swapped for its equivalent.
            if (FP.ActiveSTAR != null && _ifrArrivalRunway != null)
            {
                if(FP.ActiveSTAR.ActiveRunway.Name == _ifrArrivalRunway.Name)
                {
                    star = FP.ActiveSTAR;
                }
                else
                    star = IFRArrivalRunway.GetEquivalentSTAR(FP.ActiveSTAR.Name, FP.ActiveSTAR.ActiveTransitionName);
            }
            else if(FP.ActiveSTAR != null && _ifrArrivalRunway == null)
            {
                // With an active STAR but no runway yet, the STAR's own runway is adopted. The
                // STAR itself is not copied into star here.
                _ifrArrivalRunway = FP.ActiveSTAR.ActiveRunway;
            }
            else
            {
                // No recommendation is made while the plan is being cloned, so copying a plan does
                // not trigger procedure selection.
                if (AppSettings.ATCAssignsSTARs && FP.CloningFlightPlan == false)
                    star = GetRecommendedSTAR(FP, "");
                else
                    star = null;
            }

            if (star != null)
            {
                if (updateFPL)
                    FP.ActiveSTAR = star;

                ATCMgr.PlannedSTAR = star;
            }

            ATCMgr.PlannedArrivalRunway = IFRArrivalRunway;

            // The arrival runway list is reset to just the chosen runway when it is not already in
            // it. An existing list that contains the runway is left unchanged.
            if (_ifrArrivalRunway != null && !ArrivalRunways.Contains(_ifrArrivalRunway))
            {
                _arrivalRunways.Clear();
                _arrivalRunways.Add(_ifrArrivalRunway);
            }

            Approach approach;
            if (FP.ActiveApproach != null)
            {
                if(FP.ActiveApproach._Runway.Name == _ifrArrivalRunway.Name)
                {
                    approach = FP.ActiveApproach;
                }
                else
                    approach = IFRArrivalRunway.GetEquivalentApproach(FP.ActiveApproach);
            }
            else if (AppSettings.ATCAssignsApproaches)
            {
                // A recommended approach with no active transition is given the transition name
                // "BASE".
                approach = GetRecommendedApproach(FP, "", FP.ApproachTransName);

                if (approach != null)
                {
                    if (approach.ActiveTransition == null)
                    {
                        approach.ActiveTransitionName = "BASE";
                    }
                }
            }
            else
                approach = null;

                if (approach != null)
            {
                if (updateFPL)
                    FP.ActiveApproach = approach;

                ATCMgr.PlannedApproach = approach;

                // Under forced runway selection, the planned approach is also recorded as the
                // ATC-assigned one.
                if(AppSettings.ForcePilotRunwaySelection || AppSettings.ForceArrRwy)
                {
                    ATCMgr.AssignedApproach = approach;
                }
            }

            // The planned runway and the arrival runway list are refreshed again from the field,
            // after the approach step.
            ATCMgr.PlannedArrivalRunway = _ifrArrivalRunway;
            if (_ifrArrivalRunway != null && !ArrivalRunways.Contains(_ifrArrivalRunway))
            {
                _arrivalRunways.Clear();
                _arrivalRunways.Add(_ifrArrivalRunway);
            }
            ArrivalSetupComplete = true;

            return true;
        }
        

        /// <summary>
        /// Builds a new list of the runways flagged as preferred for arrival on every read, so
        /// callers never share or modify the stored collection.
        /// </summary>
        public List<Runway> PreferredArrivalRunways
        {
            get
            {
                return _Runways.FindAll(rwy => rwy.IsPreferredArrivalRunway).ToList();
            }
        }

        /// <summary>
        /// Main arrival setup. When no runway name is supplied it picks one, then chooses an
        /// approach before the STAR. It can replace the approach so the STAR flows into it, and
        /// records planned values in ATCMgr. It also records assigned values when UpdateATCFltPlan
        /// is true. Any non-null plan returns true.
        /// </summary>
        public bool SetUpForArrival(
            P2ADataLinq.Data.FltPlan.FltPlan FP,
            bool UpdateATCFltPlan = true,
            string ReqRwyName = "",
            string ApprType = "")
        {
            if (FP == null)
            {
                ArrivalSetupComplete = false;
                return false;
            }

            // Runway choice runs as a chain of fallbacks. Under forced selection, an IFR
            // destination runway is taken only when it has exactly one approach. Without forced
            // selection, the destination's active runway is used after clearing the IFR runway.
            // Next comes an ATC runway at this airport, matched by ICAO code, then the VFR setup,
            // then a ranked preferred runway.
            if (string.IsNullOrEmpty(ReqRwyName))
            {
                if (FP.DestinationAirport != null
                    && (FP.DestinationAirport.IFRArrivalRunway != null || FP.DestinationAirport.VFRArrivalRunway != null)
                    && (AppSettings.ForcePilotRunwaySelection || AppSettings.ForceArrRwy))
                {
                    if (FP.Type == FltPlanType.IFR && FP.DestinationAirport.ActiveArrivalRunway(FP.Type) != null
                        && FP.DestinationAirport.ActiveArrivalRunway(FP.Type).Approaches.Count == 1)
                    {
                        ReqRwyName = FP.DestinationAirport.ActiveArrivalRunway(FP.Type).Name;
                    }
                }
                else if (FP.DestinationAirport != null && !AppSettings.ForceArrRwy && !AppSettings.ForcePilotRunwaySelection)
                {
                    _ifrArrivalRunway = null;
                    ReqRwyName = FP.DestinationAirport.ActiveArrivalRunway(FP.Type)?.Name;
                }
                else if (ATCMgr.AssignedRunway != null && ATCMgr.AssignedRunway._Airport.IcaoCode == this.IcaoCode)
                {
                    ReqRwyName = ATCMgr.AssignedRunway.Name;
                }
                else if (FP.Type == FltPlanType.VFR)
                {
                    SetupForVFRArrival(FP, true);
                    if (VFRArrivalRunway != null)
                        ReqRwyName = VFRArrivalRunway.Name;
                    else if (PreferredArrivalRunways.Count > 0)
                    {
                        ReqRwyName = PreferredArrivalRunways.First().Name;
                    }
                }
                else if (PreferredArrivalRunways.Count > 0)
                {
                    // Preferred runways are ranked as follows: a heavy runway first, then an ILS,
                    // LPV, RNAV or RNP type, then VORDME or NDB, then VISUAL, and otherwise the
                    // first preferred runway.
                    var heavyRwy = PreferredArrivalRunways.Find(rwy => rwy.IsHeavyRwy == true);
                    if (heavyRwy == null)
                        heavyRwy = PreferredArrivalRunways.Find(rwy => rwy.ComNavApproachType == "ILS" || rwy.ComNavApproachType == "LPV" || rwy.ComNavApproachType == "RNAV" || rwy.ComNavApproachType == "RNP");
                    if (heavyRwy == null)
                        heavyRwy = PreferredArrivalRunways.Find(rwy => rwy.ComNavApproachType == "VORDME" || rwy.ComNavApproachType == "NDB");
                    if (heavyRwy == null)
                        heavyRwy = PreferredArrivalRunways.Find(rwy => rwy.ComNavApproachType == "VISUAL");

                    if (heavyRwy != null)
                    {
                        ReqRwyName = heavyRwy.Name;
                    }
                    else
                        ReqRwyName = PreferredArrivalRunways.First().Name;
                }
            }


            STAR star = null;
            Approach approach = null;

            if (!string.IsNullOrEmpty(ReqRwyName))
            {
                if (!ReqRwyName.StartsWith("RW"))
                    ReqRwyName = "RW" + ReqRwyName;

                UserSelectedArrRwy = GetRunway(ReqRwyName);
            }


            if (FP.Type == FltPlanType.IFR)
            {
                if (UserSelectedArrRwy != null)
                {
                    if (AppSettings.ForceArrRwy || AppSettings.ForcePilotRunwaySelection)
                    {
                        _ifrArrivalRunway = UserSelectedArrRwy;
                    }
                    else
                        SetIFRArrivalRunway(ReqRwyName);
                }
                else
                    SetIFRArrivalRunway(ReqRwyName);

                // An explicit approach type wins. Next comes ATC's recommendation, then the active
                // approach mapped to this runway. When the mapping fails, a recommendation is made
                // using the active approach's transition if it has one, and otherwise the plan's
                // transition name.
                if (!string.IsNullOrEmpty(ApprType))
                    approach = IFRArrivalRunway.GetApproach(ApprType, FP);
                else if (AppSettings.ATCAssignsApproaches)
                    approach = GetRecommendedApproach(FP, "", FP.ApproachTransName);
                else if (FP.ActiveApproach != null)
                {
                    approach = IFRArrivalRunway.GetEquivalentApproach(FP.ActiveApproach);
                    if (approach == null)
                    {
                        var appoachTrans = string.Empty;
                        if (FP.ActiveApproach != null)
                        {
                            if (FP.ActiveApproach.ActiveTransition != null)
                            {
                                appoachTrans = FP.ActiveApproach.ActiveTransitionName;
                            }
                            else
                                appoachTrans = FP.ApproachTransName;
                        }
                        else
                            appoachTrans = FP.ApproachTransName;

                        approach = GetRecommendedApproach(FP, "", appoachTrans);
                    }
                }

                // STAR selection is skipped while a "NavChange" trigger is among the long-handled
                // triggers. In that case star stays null.
                if (!DataMgr.FltStateMgr.LongHandledTriggers.Any(t => DataMgr.FltStateMgr.LongHandledTriggers.Contains("NavChange"))
                    && !DataMgr.FltStateMgr.LongHandledTriggers.Contains("NavChange"))
                {
                    // ATC picks a STAR matched to the approach only for non-visual approaches on
                    // flights whose destination differs from the departure airport. Otherwise the
                    // pilot's STAR is mapped to this runway, with a recommendation as the
                    // fallback.
                    if (AppSettings.ATCAssignsSTARs && approach != null && approach.Type != ApproachType.Visual
                        && FP.DestinationAirportICAO != FP.DepartureAirportICAO)
                    {
                        star = GetRecommendedSTAR(FP, IFRArrivalRunway.Name, approach);
                    }
                    else
                    {
                        if (FP.ActiveSTAR != null)
                        {
                            star = IFRArrivalRunway.GetEquivalentSTAR(FP.ActiveSTAR.Name, FP.ActiveSTAR.ActiveTransitionName);
                            if (star == null)
                            {
                                star = GetRecommendedSTAR(FP, ReqRwyName, approach);
                            }
                        }
                    }
                }
            }
            else
            {
                // For VFR, a user-selected runway becomes the VFR arrival runway and sets ATCMgr's
                // ForceArrRwy to true. The traffic pattern is then set up from the user aircraft's
                // current position.
                if (UserSelectedArrRwy != null)
                {
                    ATCMgr.ForceArrRwy = true;
                    _vfrArrivalRunway = UserSelectedArrRwy;
                }

                VFRArrivalRunway.SetVFRPattern(DataMgr.userAcft.Position);
            }

            //Deconfliction
            if (star != null)
            {
                if (!DataMgr.FltStateMgr.LongHandledTriggers.Any(t => DataMgr.FltStateMgr.LongHandledTriggers.Contains("NavChange"))
                    && !DataMgr.FltStateMgr.LongHandledTriggers.Contains("NavChange"))
                {
                    // This asks for an approach whose transition is the STAR's last named
                    // waypoint. It is adopted only if that name is really among its transitions,
                    // so the STAR ends where the approach begins. For example, a STAR ending at
                    // fix X switches to an approach with transition X.
                    var containingStar = GetRecommendedApproach(FP, "", star.NamedWpts.Last().Identifier);
                    if (containingStar != null)
                    {
                        if (containingStar.TransitionNames.Contains(star.NamedWpts.Last().Identifier))
                        {
                            approach = containingStar;
                        }
                    }
                }
            }

            if (UpdateATCFltPlan)
            {
                if (approach != null)
                {
                    // The plan's STAR is only rewritten when an approach was found and no
                    // "NavChange" trigger is pending.
                    FP.ActiveApproach = approach;
                    if (!DataMgr.FltStateMgr.LongHandledTriggers.Any(t => DataMgr.FltStateMgr.LongHandledTriggers.Contains("NavChange")))
                    {
                        if (approach != null)
                        {
                            if (AppSettings.ATCAssignsApproaches)
                            {
                                if (AppSettings.ATCAssignsSTARs)
                                {
                                    if (star != null)
                                    {
                                        // When ATC assigns both procedures and the STAR starts at
                                        // the same waypoint as the approach, the STAR is dropped
                                        // as redundant.
                                        if (star.NamedWpts.First().Identifier == approach.NamedWpts.First().Identifier)
                                        {
                                            star = null;
                                        }
                                    }
                                }
                            }
                        }
                        FP.ActiveSTAR = star;
                    }
                }
            }

            // VFR arrivals plan only a runway. Approach and STAR are cleared in ATC's plan.
            if (FP.Type == FltPlanType.IFR)
            {
                ATCMgr.PlannedApproach = approach;
                ATCMgr.PlannedArrivalRunway = IFRArrivalRunway;
                ATCMgr.PlannedSTAR = star;
            }
            else
            {
                ATCMgr.PlannedApproach = null;
                ATCMgr.PlannedArrivalRunway = VFRArrivalRunway;
                ATCMgr.PlannedSTAR = null;
            }



            // With UpdateATCFltPlan, the planned runway, approach and STAR are copied into ATC's
            // assigned values. For VFR, only the runway is assigned.
            if (UpdateATCFltPlan)
            {
                if (FP.Type == FltPlanType.IFR)
                {
                    ATCMgr.AssignedRunway = IFRArrivalRunway;
                    ATCMgr.AssignedApproach = ATCMgr.PlannedApproach;
                    ATCMgr.AssignedSTAR = ATCMgr.PlannedSTAR;
                }
                else
                {
                    ATCMgr.AssignedRunway = VFRArrivalRunway;
                    ATCMgr.AssignedApproach = null;
                    ATCMgr.AssignedSTAR = null;
                }
            }

            ArrivalSetupComplete = true;

            return true;
        }

        /// <summary>
        /// VFR setup only changes the runway when ForceArrRwy is set and a name is given. In every
        /// case it publishes the current VFR runway as planned, marks setup complete and returns
        /// true.
        /// </summary>
        bool SetupForVFRArrival(P2ADataLinq.Data.FltPlan.FltPlan FP, bool updateFPL,
            string ReqRwyName = "", bool ForceArrRwy = false)
        {
            if (ForceArrRwy)
            {
                if (!string.IsNullOrEmpty(ReqRwyName))
                {
                    UserSelectedArrRwy = GetRunway(ReqRwyName);
                    ATCMgr.ForceArrRwy = ForceArrRwy;
                    _vfrArrivalRunway = UserSelectedArrRwy;
                }
            }

            ATCMgr.PlannedArrivalRunway = VFRArrivalRunway;

            ArrivalSetupComplete = true;

            return true;
        }

        /// <summary>
        /// The view source is created on first read over the gate collection and reused afterwards,
        /// so every binding shares the same instance.
        /// </summary>
        public CollectionViewSource GatesViewSource
        {
            get
            {
                if (_gatesViewSource == null)
                {
                    _gatesViewSource = new CollectionViewSource();
                    _gatesViewSource.Source = this._Gates;
                }
                return _gatesViewSource;
            }
        }

        /// <summary>
        /// Returns a list of all distinct airlines assigned to this airport's gates
        /// </summary>
        public List<Airline> AssignedAirlines
        {
            get
            {
                // The gates' airline lists are flattened, and an "ANY" entry is put in front
                // before duplicates are removed. Distinct keeps first occurrences in order, so
                // "ANY" stays first. Whether repeats from different gates collapse depends on how
                // Airline compares for equality.
                List<Airline> airlines = new List<Airline>();
                foreach (IEnumerable<Airline> c in this._Gates.Select(g => g.AssignedAirlinesList))
                {
                    IEnumerable<Airline> alc = c;
                    airlines.AddRange(alc);
                }
                var airline = new Airline { Code = "ANY" };
                airlines.Insert(0, airline);

                return airlines.Distinct().ToList();
            }
        }

        public List<string> AssignedAirlineCodes
        {
            get
            {
                // This works like AssignedAirlines but on code strings, which compare by value. No
                // "ANY" entry is added.
                List<string> airlines = new List<string>();
                foreach (IEnumerable<string> c in this._Gates.Select(g => g.AssignedAirlines))
                {
                    IEnumerable<string> alc = c;
                    airlines.AddRange(alc);
                }

                return airlines.Distinct().ToList();
            }
        }

        /// <summary>
        /// Return first matching gate
        /// </summary>
        /// <param name="name"></param>
        public Gate GetGateByName(string name)
        {
            // The spoken gate form is converted first. A match on HashableName is preferred over a
            // match on Name, and null is returned when neither matches.
            var gateName = SpeechGenerator.SpokenGateToGateName(name);
            var retVal = GateList.Where(g => g.HashableName == gateName).FirstOrDefault();
            if (retVal == null)
                retVal = GateList.Where(g => g.Name == gateName).FirstOrDefault();
            return retVal;
        }

        /// <summary>
        /// Selects a random gate of the specified type
        /// </summary>
        /// <param name="GateType"></param>
        public Gate GetGateOfType(string GateType)
        {
            Gate gate = null;

            var gatesOfType = GetGatesOfType(GateType);

            if (gatesOfType != null)
            {
                if (gatesOfType.Count > 0)
                {
                    // Random.Next's upper bound is exclusive, so with 3 gates the index is 0, 1 or
                    // 2. A null or empty list yields null.
                    Random random = new Random();

                    var rindex = random.Next(0, gatesOfType.Count);

                    gate = gatesOfType[rindex];
                }
            }
            return gate;
        }
        /// <summary>
        /// Selects a random gate of the specified type
        /// </summary>
        /// <param name="AirlineCode"></param>
        /// <param name="GateType"></param>
        public Gate GetAirlineGateOfType(string AirlineCode, string GateType)
        {
            Gate gate = null;

            var AirlineGatesOfType = GetAirlineGatesOfType(AirlineCode, GateType);

            if (AirlineGatesOfType != null)
            {
                if (AirlineGatesOfType.Count > 0)
                {
                    // Picks uniformly from the gates that match both airline and type. A null or
                    // empty result yields null, as in GetGateOfType.
                    Random random = new Random();

                    var rindex = random.Next(0, AirlineGatesOfType.Count);

                    gate = AirlineGatesOfType[rindex];
                }
            }
            return gate;
        }
    }
}
