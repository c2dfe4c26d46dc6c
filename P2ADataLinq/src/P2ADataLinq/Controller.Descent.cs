/*
 * Builds the controller's descent clearance by appending clauses to the four phrase strings of the
 * SpeechExchange and updating ATCMgr's assigned, new, next and target altitudes and the flight
 * state in DataMgr.FltStateMgr. After a one-time interim clearance and a guard that skips flights
 * already in STAR descent, approach or vectoring, it takes one of three paths. The first is a
 * descent to an approach transition fix when no STAR is assigned. The second is a STAR crossing
 * restriction while en route IFR. The third is a stepped top-of-descent descent toward a target
 * altitude. String markers in LongHandledTriggers record which clearances were issued and gate
 * later calls, and any exception is logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using P2ADataLinq.Utilities;

namespace P2ADataLinq {
  public partial class Controller : NotifyPropertyChangedBase {
    /// <summary>
    /// Each clause is appended with a leading comma, so it follows whatever the phrase already
    /// holds, such as "Roger" or an interim clearance. The three paths end in their own returns or
    /// fall through, so only one descent clearance is built per call.
    /// </summary>
    private void ControllerDescend(ref SpeechExchange PilotPhrase) {
      try {
        logger.Info("descend");
        // The interim clearance is built first when its marker is absent, so its clauses come
        // before any descent clauses in the same exchange.
        if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("interim_cleared")) {
          logger.Info("Interim_cleared");
          ControllerInterimCleared(ref PilotPhrase);
        }

        // Returns without changes when there is no ATC plan or the flight is in STARDescent,
        // STARArrival or ClearedForApproach. It also returns when 'altitude_check' or
        // 'cleared_to_approach' is present, or when ReachedVectorStartPoint is under 60 seconds
        // away on either side (both -45 and 45 return). A 'vectored_check' marker with an assigned
        // altitude already below cruise returns as well. The null test comes first, so
        // CruiseAltitude is read only when a plan exists.
        if (DataMgr.ATCFltPlan == null ||
        ((new FlightState[] { FlightState.STARDescent, FlightState.STARArrival }.Contains(DataMgr.FltStateMgr.State) ||
        (DataMgr.FltStateMgr.LongHandledTriggers.Contains("altitude_check") ||
        Math.Abs(DataMgr.FltStateMgr.SecondsTo(FlightTrigger.ReachedVectorStartPoint)) < 60) ||
        ((DataMgr.FltStateMgr.LongHandledTriggers.Contains("vectored_check") &&
        ATCMgr.AssignedAltitude < DataMgr.ATCFltPlan.CruiseAltitude) ||
        (DataMgr.FltStateMgr.State == FlightState.ClearedForApproach ||
        DataMgr.FltStateMgr.LongHandledTriggers.Contains("cleared_to_approach")
        )))))
          return;


        // Kept for the duration of the call and taken off in the finally block. A reentrant call
        // made while this one runs returns at the guard above.
        DataMgr.FltStateMgr.LongHandledTriggers.Add("altitude_check");
        // Gives the readback an opening word so the appended clauses read as "Roger, cross ...". A
        // readback that is already set is left as it is.
        if (string.IsNullOrEmpty(PilotPhrase.ResponsePhrase)) {
          PilotPhrase.ResponsePhrase = "Roger";
          PilotPhrase.DisplayResponsePhrase = "Roger";
        }

        // Called before any waypoint TargetAltitude is read below.
        DataMgr.ATCFltPlan.CalcAltitudes();
        // The plan's active STAR becomes the assigned STAR only when ATC has none, and an existing
        // assignment is never replaced here.
        if (ATCMgr.AssignedSTAR == null) {
          if (DataMgr.ATCFltPlan.ActiveSTAR != null) {
            ATCMgr.AssignedSTAR = DataMgr.ATCFltPlan.ActiveSTAR;
          }
        }

        // Approach-transition path. It needs no STAR, an assigned approach whose active transition
        // has named waypoints, and a non-vectored plan. If any of these fail, control falls
        // through to the STAR and top-of-descent paths. Once all of them hold, the method returns
        // at the end of this block whether or not a clearance was built.
        if (ATCMgr.AssignedSTAR == null && ATCMgr.AssignedApproach != null) {
          if (ATCMgr.AssignedApproach?.ActiveTransition != null) {
            if (null != ATCMgr.AssignedApproach?.ActiveTransition?.NamedWpts) {
              if (DataMgr.ATCFltPlan.isVectoredApproach == false) {
                var appr = ATCMgr.AssignedApproach;
                // The clearance fix is the first transition waypoint whose FinalMinAltitude is 0.
                // When no such fix exists, nothing is appended, but the phrase check and the
                // return below still run.
                var wpt = appr.ActiveTransition.NamedWpts.Find(W => W.FinalMinAltitude == 0);
                if (wpt != null) {
                  // A clearance is built only when the fix's target altitude is below cruise.
                  // Otherwise the state and altitudes stay unchanged.
                  if (wpt.TargetAltitude < DataMgr.ATCFltPlan.CruiseAltitude) {                  

                    // Marks the initial approach altitude and the final check as handled. It also
                    // drops the pending ReachedTODNextAltitude trigger, so this clearance stands
                    // in place of a stepped descent.
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("approach_altitude_cleared_for_initial");
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("final_check");
                    DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.ReachedTODNextAltitude);
                    // Takes the higher of the approach's minimum vector start altitude and the fix
                    // target, so 3000 and 4000 give 4000.
                    var alt = Math.Max(appr.MinVectorApprStartAltitude, wpt.TargetAltitude);

                    // appralt starts as alt. A between-constraint replaces it with the fix's
                    // BottomAltitude, and an at or above constraint replaces it with TopAltitude.
                    // Below and NoRestriction constraints keep alt.
                    var appralt = alt;
                    if (new AltitudeConstraint[] {AltitudeConstraint.AtAltitude,AltitudeConstraint.AboveAltitude,
                      AltitudeConstraint.BetweenAlt1AndAlt2,AltitudeConstraint.ATC_AboveAltitude, AltitudeConstraint.ATC_AtAltitude,
                      AltitudeConstraint.ATC_BetweenAlt1AndAlt2}.Contains(wpt.AltitudeConstraint)) {
                      if (new AltitudeConstraint[] { AltitudeConstraint.BetweenAlt1AndAlt2,
                        AltitudeConstraint.ATC_BetweenAlt1AndAlt2}.Contains(wpt.AltitudeConstraint)) {
                        appralt = wpt.BottomAltitude;
                      } else if (new AltitudeConstraint[] { AltitudeConstraint.AtAltitude,
                        AltitudeConstraint.AboveAltitude, AltitudeConstraint.ATC_AboveAltitude,
                        AltitudeConstraint.ATC_AtAltitude }.Contains(wpt.AltitudeConstraint)) {
                        appralt = wpt.TopAltitude;
                      }
                    }
                    // The highest target among the approach's at-or-above constrained waypoints,
                    // or 0 when there are none. In that case the alt < lastApprAlt branch cannot
                    // be taken for a non-negative alt.
                    var lastApprAlt = appr.AtOrAboveAltitudeConstrainedWpts.Count > 0 ? appr.AtOrAboveAltitudeConstrainedWpts.Max(w => w.TargetAltitude) : 0;

                    // Skips forward past plan waypoints named INITA, ARRC or RNGRP to the first
                    // other fix. It stops on the last waypoint even when that waypoint is one of
                    // these names.
                    var PlanWpt = DataMgr.ATCFltPlan.NextWpt;
                    while (PlanWpt != null && 
                      new string[] { "INITA", "ARRC", "RNGRP" }.Contains(PlanWpt.Identifier) && 
                      PlanWpt.NextWaypoint != null) {
                      PlanWpt = PlanWpt.NextWaypoint;
                    }

                    if (appr.ActiveTransition == null) {
                      if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach) { 
                        // "proceed via" the plan fix is added only when that fix differs from the
                        // transition fix, no arrival clearance was given yet, and the route is not
                        // empty. The 'atc_cleared_to_arrival' marker then keeps the transition
                        // clause from being repeated.
                        if (PlanWpt.Identifier != wpt.Identifier) { 
                          if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("atc_cleared_to_arrival")) {
                            if (DataMgr.ATCFltPlan.Route.Count() > 0) {
                              PilotPhrase.InitialPhrase += ", proceed via " + PlanWpt.Identifier;
                              PilotPhrase.ResponsePhrase += ", proceed via " + PlanWpt.Identifier;
                              PilotPhrase.DisplayPhrase += ", proceed via " + PlanWpt.Identifier;
                              PilotPhrase.DisplayResponsePhrase += ", proceed via " + PlanWpt.Identifier;
                            }
                          }
                        }

                        PilotPhrase.InitialPhrase += ", cleared via " + wpt.SpokenName + " transition";
                        PilotPhrase.ResponsePhrase += ", cleared via " + wpt.SpokenName + " transition";
                        PilotPhrase.DisplayPhrase += ", cleared via " + wpt.SpokenName + " transition";
                        PilotPhrase.DisplayResponsePhrase += ", cleared via " + wpt.SpokenName + " transition";
                        DataMgr.FltStateMgr.LongHandledTriggers.Add("atc_cleared_to_arrival");
                      }
                    }

                    // Used when the chosen altitude is below the highest at-or-above approach
                    // constraint.
                    if (alt < lastApprAlt) {                    
                      if (ATCMgr.AssignedApproach.ActiveTransition != null) {
                        bool descentIssued = false;
                        // Tries the approach's first named waypoint target. A descent is issued
                        // only if that target is positive, below the current assignment and more
                        // than AllowedAltVarianceFt below indicated altitude. With assigned 8000,
                        // new 6000 and a variance of 200, indicated 7000 (above 6200) descends to
                        // 6000, while indicated 6100 keeps 8000.
                        ATCMgr.NewAssignedAltitude = ATCMgr.AssignedApproach.NamedWpts.First().TargetAltitude;
                        if (ATCMgr.NewAssignedAltitude> 0) {
                          if (ATCMgr.AssignedAltitude > ATCMgr.NewAssignedAltitude) {
                            if (DataMgr.userAcft.IndicatedAltitude > ATCMgr.NewAssignedAltitude + AppSettings.AllowedAltVarianceFt) {
                              ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude;
                              PilotPhrase.InitialPhrase += ", descending to and maintaining " + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                              PilotPhrase.ResponsePhrase += ", descending to and maintaining " + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                              PilotPhrase.DisplayPhrase += ", descending to and maintaining " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                              PilotPhrase.DisplayResponsePhrase += ", descending to and maintaining " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                              descentIssued = true;
                            }
                          }
                        }

                        // With no descent issued, the existing assignment is restated as
                        // "maintain".
                        if (!descentIssued) {
                          PilotPhrase.InitialPhrase += ", maintain " + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                          PilotPhrase.ResponsePhrase += ", maintain " + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                          PilotPhrase.DisplayPhrase += ", maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                          PilotPhrase.DisplayResponsePhrase += ", maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                        }
                      } else {
                        // Without an active transition, the fix target is assigned outright and
                        // given as an at-or-above crossing restriction at the fix identifier.
                        ATCMgr.NewAssignedAltitude = wpt.TargetAltitude;
                        ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude;
                        PilotPhrase.InitialPhrase += ", cross " + wpt.Identifier + " at or above " +
                          SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                        PilotPhrase.ResponsePhrase += ", descending to cross " + wpt.Identifier + " at or above " +
                          SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                        PilotPhrase.DisplayPhrase += ", cross " + wpt.Identifier + " at or above " +
                          SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                        PilotPhrase.DisplayResponsePhrase += ", descending to cross " + wpt.Identifier + " at or above " +
                          SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                      }
                    } else if (new AltitudeConstraint[] { AltitudeConstraint.AboveAltitude,
                    AltitudeConstraint.ATC_AboveAltitude, AltitudeConstraint.AboveAltitude, AltitudeConstraint.NoRestriction,
                    AltitudeConstraint.AtAltitude, AltitudeConstraint.ATC_AtAltitude, AltitudeConstraint.AtAltitude }.Contains(wpt.AltitudeConstraint)) {
                      // At, above and NoRestriction constraints assign appralt with "at or above"
                      // wording. For NoRestriction, appralt still equals alt.
                      ATCMgr.NewAssignedAltitude = appralt;
                      ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude;
                      PilotPhrase.InitialPhrase += ", cross " + wpt.SpokenName + " at or above " +
                        SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                      PilotPhrase.ResponsePhrase += ", descending to cross " + wpt.SpokenName + " at or above " +
                        SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                      PilotPhrase.DisplayPhrase += ", cross " + wpt.SpokenName + " at or above " +
                        SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                      PilotPhrase.DisplayResponsePhrase += ", descending to cross " + wpt.SpokenName + " at or above " +
                        SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                    } else if (new AltitudeConstraint[] { AltitudeConstraint.BelowAltitude, AltitudeConstraint.ATC_BelowAltitude,
                    AltitudeConstraint.BelowAltitude, AltitudeConstraint.BetweenAlt1AndAlt2,
                    AltitudeConstraint.ATC_BetweenAlt1AndAlt2 }.Contains(wpt.AltitudeConstraint)) {
                      // Below and between constraints assign appralt with "at or below" wording.
                      // For a between-constraint this is the BottomAltitude chosen above.
                      ATCMgr.NewAssignedAltitude = appralt;
                      ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude;
                      PilotPhrase.InitialPhrase += ", cross " + wpt.SpokenName + " at or below " +
                        SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                      PilotPhrase.ResponsePhrase += ", descending to cross " + wpt.SpokenName + " at or below " +
                        SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                      PilotPhrase.DisplayPhrase += ", cross " + wpt.SpokenName + " at or below " +
                        SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                      PilotPhrase.DisplayResponsePhrase += ", descending to cross " + wpt.SpokenName + " at or below " +
                        SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                    }

                    // Set whenever the fix target is below cruise, even when no constraint branch
                    // above matched.
                    DataMgr.FltStateMgr.State = FlightState.APPRDescent;
                  }
                }

                // CheckAssignedAltitude runs against the destination only when there is an initial
                // phrase for which CallSignIsValid returns false. The phrase must also not contain
                // "You" (case-sensitive) and not contain "traffic" (case-insensitive).
                if (!string.IsNullOrEmpty(PilotPhrase.InitialPhrase)) {
                  if (!CallSignMgr.CallSignIsValid(PilotPhrase.InitialPhrase)) {
                    if (!PilotPhrase.InitialPhrase.Contains("You")) {
                      if (!PilotPhrase.InitialPhrase.ToLower().Contains("traffic")) {
                        CheckAssignedAltitude(ref PilotPhrase, true, DataMgr.ATCFltPlan.DestinationAirport);
                      }
                    }
                  }
                }

                // Returning here keeps the STAR and top-of-descent paths from adding a second
                // clearance.
                return;
              }
            }
          }
        }

        // STAR path, taken only while en route IFR with a STAR that has at least one full
        // waypoint. It always returns once entered.
        if (ATCMgr.AssignedSTAR != null) {
          if (DataMgr.FltStateMgr.State == FlightState.EnRouteIFR) {
            if (ATCMgr.AssignedSTAR.FullWpts.Count > 0) {
              Wpt nextWpt = ATCMgr.AssignedSTAR.FullWpts[0];
              var star = ATCMgr.AssignedSTAR;
              // When the STAR's first fix carries no target altitude, the display route waypoint
              // with the same identifier takes its place. If that waypoint's target is also 0, the
              // STAR descent and descent calculations run first. The swap still happens when the
              // recalculated target stays 0.
              if (nextWpt != null && nextWpt.TargetAltitude == 0) {
                var routeWpt = DataMgr.ATCFltPlan.DisplayRoute.Find(w => w.Identifier == nextWpt.Identifier);
                if (routeWpt != null) {
                  if (routeWpt.TargetAltitude == 0) {
                    DataMgr.ATCFltPlan.CalcSTARDescent();
                    DataMgr.ATCFltPlan.CalcDescent();
                  }

                  nextWpt = routeWpt;
                }
              }

              var appr = ATCMgr.AssignedApproach;
              // Only fixes below cruise get a clearance. A fix below the destination MSA restarts
              // from the active STAR's first named waypoint after the altitudes are recomputed.
              if (nextWpt != null && nextWpt.TargetAltitude < DataMgr.ATCFltPlan.CruiseAltitude) {
                if (nextWpt.TargetAltitude < DataMgr.ATCFltPlan.DestinationAirport.MSA) {
                  DataMgr.ATCFltPlan.CalcAltitudes();
                  star = DataMgr.ATCFltPlan.ActiveSTAR;
                  ATCMgr.AssignedSTAR = DataMgr.ATCFltPlan.ActiveSTAR;
                  nextWpt = DataMgr.ATCFltPlan.ActiveSTAR.NamedWpts.First();
                }

                if (nextWpt.TargetAltitude < DataMgr.ATCFltPlan.DestinationAirport.MSA) {
                  // Writes the MSA into the waypoint object itself, so a 2500 target with a 3500
                  // MSA becomes 3500 for every holder of that waypoint.
                  nextWpt.TargetAltitude = DataMgr.ATCFltPlan.DestinationAirport.MSA;
                }

                // Added again on this path. The finally block removes 'altitude_check' at exit.
                DataMgr.FltStateMgr.LongHandledTriggers.Add("altitude_check");
                DataMgr.FltStateMgr.LongHandledTriggers.Add("final_check");
                DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.ReachedTODNextAltitude);
                var alt = nextWpt.TargetAltitude;

                var appralt = alt;
                // For between-constraints, a STAR-owned fix takes BottomAltitude and a SID-owned
                // fix takes TopAltitude, while other owners keep alt. At and above constraints
                // take TopAltitude.
                if (new AltitudeConstraint[] {AltitudeConstraint.AtAltitude,AltitudeConstraint.AboveAltitude,
                  AltitudeConstraint.BetweenAlt1AndAlt2,AltitudeConstraint.ATC_AboveAltitude, AltitudeConstraint.ATC_AtAltitude,
                  AltitudeConstraint.ATC_BetweenAlt1AndAlt2}.Contains(nextWpt.AltitudeConstraint)) {
                  if (new AltitudeConstraint[] { AltitudeConstraint.BetweenAlt1AndAlt2,
                    AltitudeConstraint.ATC_BetweenAlt1AndAlt2}.Contains(nextWpt.AltitudeConstraint)) {
                    if (nextWpt.OwnerType == WptOwnerType.STAR) {
                      appralt = nextWpt.BottomAltitude;
                    } else if (nextWpt.OwnerType == WptOwnerType.SID) {
                      appralt = nextWpt.TopAltitude;
                    }
                  } else if (new AltitudeConstraint[] { AltitudeConstraint.AtAltitude,
                    AltitudeConstraint.AboveAltitude, AltitudeConstraint.ATC_AboveAltitude,
                    AltitudeConstraint.ATC_AtAltitude }.Contains(nextWpt.AltitudeConstraint)) {
                    appralt = nextWpt.TopAltitude;
                  }
                }

                // The highest target among the STAR's at-or-above constrained waypoints, or 0 when
                // there are none.
                var lastApprAlt = star.AtOrAboveAltitudeConstrainedWpts.Count > 0 ? star.AtOrAboveAltitudeConstrainedWpts.Max(wpt => wpt.TargetAltitude) : 0;

                // Refuses when either altitude is under that constraint, for example a 10000
                // target against an 11000 at-or-above fix. Only the refusal is appended, and no
                // altitude or state changes, though the markers above stay set.
                if (alt < lastApprAlt || appralt < lastApprAlt) {
                  PilotPhrase.InitialPhrase += ", Unable due star procedure constrains";
                  PilotPhrase.ResponsePhrase += ", Unable due to star procedure constrains";
                  PilotPhrase.DisplayPhrase += ", Unable due star procedure constrains";
                  PilotPhrase.DisplayResponsePhrase += ", Unable due to star procedure constrains";
                } else {

                  if (nextWpt != null) {
                    // The distance divided by GS, times 60, times DescentRate is the altitude that
                    // can be lost before the fix. At 30 distance units, GS 300 and DescentRate
                    // 2000, this gives 0.1 × 60 × 2000 = 12000. At AltMSL 35000 that leaves 23000,
                    // which is above a 10000 target, so 23000 rounded by Helper.RoundAltitude with
                    // step 100 becomes the crossing altitude.
                    int targetAlt = nextWpt.TargetAltitude;
                    double approachDesRateRequired = DataMgr.userAcft.Position.DistanceTo(nextWpt.Position) / DataMgr.userAcft.GS * 60 * DataMgr.userAcft.acftProfile.DescentRate;
                    if (DataMgr.userAcft.AltMSL - approachDesRateRequired > targetAlt) {
                      targetAlt = (int)Helper.RoundAltitude(DataMgr.userAcft.AltMSL - approachDesRateRequired, 100, DataMgr.userAcft.CurrentTransitionAltitude);
                    }

                    // "at or above" is used when this fix is the aircraft's next ATC waypoint and
                    // the crossing altitude is more than 1000 below AltMSL, whatever the
                    // constraint, and also for above or NoRestriction constraints. Below and then
                    // at or between constraints are tested only after that. Each match sets
                    // STARDescent and 'star_initial_descent'.
                    if ((DataMgr.userAcft.NextATCWpt.Identifier == nextWpt.Identifier && targetAlt < DataMgr.userAcft.AltMSL - 1000) ||
                      (new[] { AltitudeConstraint.ATC_AboveAltitude, AltitudeConstraint.AboveAltitude, AltitudeConstraint.AboveAltitude, AltitudeConstraint.NoRestriction }).Contains(nextWpt.AltitudeConstraint)) {
                      PilotPhrase.InitialPhrase += ", cross " + nextWpt.SpokenName + " at or above " + SpeechGenerator.AltitudeSpoken(targetAlt, TransitionAltitude);
                      PilotPhrase.ResponsePhrase += ", descending to cross " + nextWpt.SpokenName + " at or above " + SpeechGenerator.AltitudeSpoken(targetAlt, TransitionAltitude);
                      PilotPhrase.DisplayPhrase += ", cross " + nextWpt.SpokenName + " at or above " + SpeechGenerator.AltitudeDisplay(targetAlt, TransitionAltitude);
                      PilotPhrase.DisplayResponsePhrase += ", descending to cross " + nextWpt.SpokenName + " at or above " + SpeechGenerator.AltitudeDisplay(targetAlt, TransitionAltitude);
                      DataMgr.FltStateMgr.State = FlightState.STARDescent;
                      DataMgr.FltStateMgr.LongHandledTriggers.Add("star_initial_descent");
                    } else if ((new[] { AltitudeConstraint.ATC_BelowAltitude, AltitudeConstraint.BelowAltitude, AltitudeConstraint.BelowAltitude }).Contains(nextWpt.AltitudeConstraint)) {
                      PilotPhrase.InitialPhrase += ", cross " + nextWpt.SpokenName + " at or below " + SpeechGenerator.AltitudeSpoken(targetAlt, TransitionAltitude);
                      PilotPhrase.ResponsePhrase += ", descending to cross " + nextWpt.SpokenName + " at or below " + SpeechGenerator.AltitudeSpoken(targetAlt, TransitionAltitude);
                      PilotPhrase.DisplayPhrase += ", cross " + nextWpt.SpokenName + " at or below " + SpeechGenerator.AltitudeDisplay(targetAlt, TransitionAltitude);
                      PilotPhrase.DisplayResponsePhrase += ", descending to cross " + nextWpt.SpokenName + " at or below " + SpeechGenerator.AltitudeDisplay(targetAlt, TransitionAltitude);

                      DataMgr.FltStateMgr.State = FlightState.STARDescent;
                      DataMgr.FltStateMgr.LongHandledTriggers.Add("star_initial_descent");
                    } else if (new[] { AltitudeConstraint.AtAltitude, AltitudeConstraint.AtAltitude, AltitudeConstraint.BetweenAlt1AndAlt2, AltitudeConstraint.ATC_BetweenAlt1AndAlt2,
                    AltitudeConstraint.ATC_AtAltitude}.Contains(nextWpt.AltitudeConstraint)) {
                      PilotPhrase.InitialPhrase += ", cross " + nextWpt.SpokenName + " at " + SpeechGenerator.AltitudeSpoken(targetAlt, TransitionAltitude);
                      PilotPhrase.ResponsePhrase += ", descending to cross " + nextWpt.SpokenName + " at " + SpeechGenerator.AltitudeSpoken(targetAlt, TransitionAltitude);
                      PilotPhrase.DisplayPhrase += ", cross " + nextWpt.SpokenName + " at " + SpeechGenerator.AltitudeDisplay(targetAlt, TransitionAltitude);
                      PilotPhrase.DisplayResponsePhrase += ", descending to cross " + nextWpt.SpokenName + " at " + SpeechGenerator.AltitudeDisplay(targetAlt, TransitionAltitude);
                      DataMgr.FltStateMgr.State = FlightState.STARDescent;
                      DataMgr.FltStateMgr.LongHandledTriggers.Add("star_initial_descent");
                    }
                  }
                }
              }

              // Runs on every STAR-path exit, including a refusal. 'vectored_check' then makes
              // later calls return at the guard once the assigned altitude is below cruise.
              CheckAssignedAltitude(ref PilotPhrase, true);
              DataMgr.FltStateMgr.LongHandledTriggers.Add("vectored_check");
              return;

            }

          }
        }

        // Stays true unless a new altitude is issued at the end of the stepped-descent path.
        AssignedAltitudeNewALT = true;
        // For vectored or visual approaches, the target is the higher of the approach's first fix
        // target and its minimum vector start altitude. The approach MSA is used when that minimum
        // is 0, so 2000 and 3000 give 3000. The result is kept as ApproachInitialDescentAltitude
        // for clamping later descents.
        if (ATCMgr.ApproachIsVectored || (ATCMgr.AssignedApproach != null && ATCMgr.AssignedApproach.Type == ApproachType.Visual)) {
          var appr = ATCMgr.AssignedApproach.Clone();
          if (appr.MinVectorApprStartAltitude == 0) {
            appr.MinVectorApprStartAltitude = appr.MSA;
          }

          DataMgr.ATCFltPlan.TODDescendToWpt = appr.FullWpts.First();
          ATCMgr.TargetAltitude = Math.Max(DataMgr.ATCFltPlan.TODDescendToWpt.TargetAltitude, appr.MinVectorApprStartAltitude);
          DataMgr.FltStateMgr.ApproachInitialDescentAltitude = ATCMgr.TargetAltitude;
        } else {
          // The plan's fix to descend to, as the vectored branch takes the approach's first fix:
          // the approach's first fix when it has no IAF (a transition is cleared above), else the
          // STAR's or the destination.
          DataMgr.ATCFltPlan.TODDescendToWpt = DataMgr.ATCFltPlan.GetDescendToWpt();
          if (DataMgr.ATCFltPlan.TODDescendToWpt != null) {
            // A fix named "((IAC))" is replaced by the next display route waypoint. With TOD
            // absent and IAC at index 4, index 5 is used. With IAC after TOD (TOD 3, IAC 6), it
            // becomes index 7. With TOD after IAC (TOD 8, IAC 6), the waypoint after TOD at index
            // 9 is used instead.
            if (DataMgr.ATCFltPlan.TODDescendToWpt.Identifier == "((IAC))") {
              int iacIdx = DataMgr.ATCFltPlan.DisplayRoute.IndexOf(DataMgr.ATCFltPlan.TODDescendToWpt);
              int TODIdx = DataMgr.ATCFltPlan.DisplayRoute.IndexOf(DataMgr.ATCFltPlan.TODWaypoint);
              if (TODIdx < 0 && iacIdx > -1 && iacIdx < DataMgr.ATCFltPlan.DisplayRoute.Count - 1) {
                DataMgr.ATCFltPlan.TODDescendToWpt = DataMgr.ATCFltPlan.DisplayRoute[iacIdx + 1];
              } else {
                if (iacIdx > 0 && iacIdx > TODIdx) {
                  DataMgr.ATCFltPlan.TODDescendToWpt = DataMgr.ATCFltPlan.DisplayRoute[iacIdx + 1];
                } else if (TODIdx > iacIdx) {
                  DataMgr.ATCFltPlan.TODDescendToWpt = DataMgr.ATCFltPlan.DisplayRoute[TODIdx + 1];
                }
              }
            }

            // An airport fix uses the active approach's first named waypoint target, or the
            // airport's target plus twice IFRPatternAGL (500 + 2 × 1500 = 3500). Other fixes use
            // their own target. With no fix, the target is cruise, so the check below fails and no
            // descent is issued.
            if (DataMgr.ATCFltPlan.TODDescendToWpt.Type == WptType.Airport) {
              if (DataMgr.ATCFltPlan.ActiveApproach != null && DataMgr.ATCFltPlan.ActiveApproach.NamedWpts.Count > 0) {
                ATCMgr.TargetAltitude = DataMgr.ATCFltPlan.ActiveApproach.NamedWpts.First().TargetAltitude;
              } else {
                ATCMgr.TargetAltitude = DataMgr.ATCFltPlan.TODDescendToWpt.TargetAltitude + (ATCMgr.IFRPatternAGL * 2);
              }
            } else {
              ATCMgr.TargetAltitude = DataMgr.ATCFltPlan.TODDescendToWpt.TargetAltitude;
            }
          } else {
            ATCMgr.TargetAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
          }
        }

        // A descent is issued only when the target is more than 500 ft below cruise.
        if (ATCMgr.TargetAltitude < DataMgr.ATCFltPlan.CruiseAltitude - 500) {
          if (ATCMgr.ApproachIsVectored || new[] { FlightState.IFRVectoredArrival, FlightState.VectoredVisualApproach }.Contains(DataMgr.FltStateMgr.State)) {
            // Vectored flights are never stepped below the approach's initial descent altitude.
            ATCMgr.TargetAltitude = Math.Max(ATCMgr.TargetAltitude, DataMgr.FltStateMgr.ApproachInitialDescentAltitude);

          }
          // Step size: a gap of 30000 rounds to 30000, which is over 20000, and 30000 / 4000 = 7.5
          // rounds to 8 under Math.Round's default to-even rule, giving 8000. A gap of 8000 gives
          // 4000, and 15000 gives 5000. A gap of 5400 rounds to 5000, which falls to the last case
          // and gives 1000. A gap of 5000 or less is taken in a single step.
          int todmin = DataMgr.ATCFltPlan.CruiseAltitude - ATCMgr.TargetAltitude;
          if (todmin > 5000) {
            descentStepAltitude = (int)(Math.Round((double)(DataMgr.ATCFltPlan.CruiseAltitude - ATCMgr.TargetAltitude) / 1000, 0) * 1000);
            if (descentStepAltitude > 5000 && descentStepAltitude <= 10000) {
              descentStepAltitude = (int)(Math.Round(descentStepAltitude / 2000d, 0) * 1000);
            } else if (descentStepAltitude > 10000 && descentStepAltitude <= 20000) {
              descentStepAltitude = (int)(Math.Round(descentStepAltitude / 3000d, 0) * 1000);
            } else {
              descentStepAltitude = (int)(Math.Round(descentStepAltitude / 4000d, 0) * 1000);
            }

          } else {
            descentStepAltitude = todmin;
          }

          // A new step is computed only while the aircraft is still above the assignment minus one
          // step. At 34000 with 35000 assigned and an 8000 step, 34000 > 27000, so the next
          // altitude is computed.
          if (DataMgr.userAcft.AltMSL > ATCMgr.AssignedAltitude - descentStepAltitude) {
            // Above the transition altitude the step is rounded to whole thousands, so 27400
            // becomes 27000.
            ATCMgr.NextAssignedAltitude = (int)Helper.RoundAltitude(ATCMgr.AssignedAltitude - descentStepAltitude, 100, DataMgr.userAcft.CurrentTransitionAltitude);
            if (ATCMgr.NextAssignedAltitude> DataMgr.userAcft.CurrentTransitionAltitude) {
              ATCMgr.NextAssignedAltitude = (int)(Math.Round(ATCMgr.NextAssignedAltitude / 1000d, 0) * 1000);
            }

            // When the step would land within 2000 ft of the target, the descent goes straight to
            // the lower of target and assignment, so target 5000 and step 6000 give 5000.
            // TODDescent then becomes IFRDescent.
            if (ATCMgr.TargetAltitude + 2000 > ATCMgr.NextAssignedAltitude) {
              ATCMgr.NextAssignedAltitude = Math.Min(ATCMgr.TargetAltitude, ATCMgr.AssignedAltitude);
              if (DataMgr.FltStateMgr.State == FlightState.TODDescent) {
                DataMgr.FltStateMgr.State = FlightState.IFRDescent;
              }
            }

            if (DataMgr.ATCFltPlan.NextWpt != null) {
              // Never goes below the next plan waypoint's MinSafeAltitude.
              ATCMgr.NextAssignedAltitude = Math.Max(ATCMgr.NextAssignedAltitude, DataMgr.ATCFltPlan.NextWpt.MinSafeAltitude);
            }

            // Only a lower altitude counts as new. Otherwise all three altitudes are made equal,
            // so no clearance is issued below.
            if (ATCMgr.NextAssignedAltitude < ATCMgr.AssignedAltitude) {
              ATCMgr.NewAssignedAltitude = ATCMgr.NextAssignedAltitude;
            } else {
              ATCMgr.NewAssignedAltitude = ATCMgr.AssignedAltitude;
              ATCMgr.NextAssignedAltitude = ATCMgr.AssignedAltitude;
            }

            if (!new[] { FlightState.IFRVectoredArrival, FlightState.VectoredVisualApproach, FlightState.IFRDescent }.Contains(DataMgr.FltStateMgr.State)) {
              DataMgr.FltStateMgr.State = FlightState.TODDescent;
            }

          } else {
            // When the aircraft is already below the next step, only the next altitude is updated,
            // and NewAssignedAltitude is not set here.
            ATCMgr.NextAssignedAltitude = Math.Max(ATCMgr.TargetAltitude, DataMgr.ATCFltPlan.NextWpt.MinSafeAltitude);
          }

          // CheckAssignedAltitude is called with true. When the phrase has no "You" and no
          // "traffic", it is called a second time with false and the destination airport.
          if (ATCMgr.NewAssignedAltitude != ATCMgr.AssignedAltitude) {
            CheckAssignedAltitude(ref PilotPhrase, true);
            AssignedAltitudeNewALT = false;
            if (!string.IsNullOrEmpty(PilotPhrase.InitialPhrase)) {
              if (!PilotPhrase.InitialPhrase.Contains("You")) {
                if (!PilotPhrase.InitialPhrase.ToLower().Contains("traffic")) {
                  CheckAssignedAltitude(ref PilotPhrase, false, DataMgr.ATCFltPlan.DestinationAirport);
                }
              }
            }
          }
        }

        // Moves the flight into TODDescent after the descent logic unless it is vectored or
        // already in IFRDescent.
        if (ATCMgr.TargetAltitude < DataMgr.ATCFltPlan.CruiseAltitude - 500) {
          if (!new[] { FlightState.IFRVectoredArrival, FlightState.VectoredVisualApproach, FlightState.IFRDescent }.Contains(DataMgr.FltStateMgr.State)) {
            DataMgr.FltStateMgr.State = FlightState.TODDescent;
          }
        }

        // Marks the descent as handled. Together with an assignment below cruise, this makes later
        // calls stop at the guard.
        DataMgr.FltStateMgr.LongHandledTriggers.Add("vectored_check");
      } catch (Exception err) {
        // Errors are logged and not rethrown, so the phrase may keep clauses appended before the
        // failure.
        logger.Error("ControllerDescend::  " + err.ToString());
      } finally {
        // Runs on every exit, including the guard's early return, so 'altitude_check' does not
        // remain after a call.
        DataMgr.FltStateMgr.LongHandledTriggers.Remove("altitude_check");
      }
    }
  }
}
