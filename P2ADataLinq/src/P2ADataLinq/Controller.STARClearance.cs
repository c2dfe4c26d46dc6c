/*
 * Builds the controller's reply to a STAR clearance. It picks the assigned or active arrival and
 * appends clearance wording to the four phrase strings of the exchange passed in. It then moves
 * the flight state to STAR descent and works out a new cleared altitude from the arrival's last
 * waypoint, or from the approach when the approach is vectored. That altitude decides whether the
 * phrases restate an unchanged altitude, give a descend-via altitude or give a crossing
 * restriction. Finally it may append destination weather and adds cleared-altitude and procedure
 * entries to the exchange.
 */
using System;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The exchange is edited in place through ref. When seqComplete is true, the
        /// "{seqcomplete}" wording is used; otherwise the method adds a request plus a "Cleared
        /// for" response.
        /// </summary>
        private void HandleSTARClearance(ref SpeechExchange exchange, bool seqComplete)
        {
            STAR star = ATCMgr.AssignedSTAR;
            if (star == null)
            {
                star = DataMgr.ATCFltPlan.ActiveSTAR;
            }

            // With neither an assigned nor an active STAR, the method returns before touching the
            // exchange, the triggers or the flight state.
            if (star == null)
            {
                return;
            }

            // The "Roger, " default only survives when seqComplete is true, because the other
            // branch below overwrites both response strings.
            if (string.IsNullOrEmpty(exchange.ResponsePhrase))
            {
                exchange.ResponsePhrase = "Roger, ";
                exchange.DisplayResponsePhrase = "Roger, ";
            }

            if (seqComplete)
            {
                exchange.InitialPhrase += ", {seqcomplete}";
                exchange.ResponsePhrase += ", {seqcomplete}";
                exchange.DisplayPhrase += ", {seqcomplete}";
                exchange.DisplayResponsePhrase += ", {seqcomplete}";
            }
            else
            {
                // Initial and display phrases are appended to, while the two responses are
                // replaced outright. For example, a STAR spoken as "Alpha" gives the response
                // "Cleared for {descendvia} the Alpha arrival".
                exchange.InitialPhrase += ", request {descendvia}";
                exchange.ResponsePhrase = "Cleared for {descendvia}";
                exchange.DisplayPhrase += ", request {descendvia}";
                exchange.DisplayResponsePhrase = "Cleared for {descendvia}";
            }

            exchange.InitialPhrase += " the " + star.SpokenName + " arrival";
            exchange.ResponsePhrase += " the " + star.SpokenName + " arrival";
            exchange.DisplayPhrase += " the " + star.SpokenName + " arrival";
            exchange.DisplayResponsePhrase += " the " + star.SpokenName + " arrival";

            // Marks the clearance as handled and enters STARDescent before any altitude is
            // computed, so both happen even when no new altitude is found.
            DataMgr.FltStateMgr.LongHandledTriggers.Add("starclearance");
            DataMgr.FltStateMgr.State = P2AEnums.FlightState.STARDescent;

            //set the new cleared alt
            Wpt lastWpt = star.LastWpt;
            // These constraints take the waypoint's TopAltitude, and the between-type constraints
            // below take BottomAltitude.
            var compareLastWptAltConstraint = new P2AEnums.AltitudeConstraint[] {
                    P2AEnums.AltitudeConstraint.AboveAltitude,
                    P2AEnums.AltitudeConstraint.ATC_AboveAltitude,
                    P2AEnums.AltitudeConstraint.AtAltitude,
                    P2AEnums.AltitudeConstraint.AtAltitude,
                    P2AEnums.AltitudeConstraint.ATC_AtAltitude};
            var compareToBottomAlt = new P2AEnums.AltitudeConstraint[] {
                    P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2,
                    P2AEnums.AltitudeConstraint.ATC_BetweenAlt1AndAlt2 };

            // The first matching branch wins. If none match, this method does not set
            // NewAssignedAltitude, and the comparison further down uses whatever value it already
            // holds.
            if (compareLastWptAltConstraint.Contains(lastWpt.AltitudeConstraint))
            {
                ATCMgr.NewAssignedAltitude = lastWpt.TopAltitude;
            }
            else if (compareToBottomAlt.Contains(lastWpt.AltitudeConstraint))
            {
                ATCMgr.NewAssignedAltitude = lastWpt.BottomAltitude;
            }
            else if (lastWpt.TargetAltitude > 0)
            {
                ATCMgr.NewAssignedAltitude = lastWpt.TargetAltitude;
            }
            else if (DataMgr.ATCFltPlan.TODTargetAltitude < ATCMgr.AssignedAltitude - 2000)
            {
                // Reached only when the last waypoint gives no constraint or target. For example,
                // with an assigned 11000 and a TOD target of 8000, 8000 < 9000, so 8000 is taken;
                // a TOD target of 10000 would set nothing here.
                ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.TODTargetAltitude;
            }

            // For a vectored approach the altitude may be lowered again to suit the approach. An
            // approach is first chosen from the flight plan, or else from the arrival runway's
            // preferred IFR approach.
            if (ATCMgr.ApproachIsVectored)
            {
                //we go down to an appropriate level for the approach
                if (ATCMgr.AssignedApproach == null)
                {
                    if (DataMgr.ATCFltPlan.ActiveApproach != null)
                    {
                        ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;
                    }
                    else
                    {
                        ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.DestinationAirport.IFRArrivalRunway.PreferredIFRApproach;
                    }
                }

                // Working on a clone leaves ATCMgr.AssignedApproach itself unchanged.
                Approach approach = ATCMgr.AssignedApproach.Clone();
                // An approach with no named waypoints is set up inside a cloned flight plan, and
                // that clone then replaces the ATC flight plan.
                if (approach.NamedWpts.Count == 0)
                {
                    //probably only has a max altitude so we need to make it now
                    FltPlan cloneFltPlan = DataMgr.ATCFltPlan.Clone();
                    cloneFltPlan.ActiveApproach = approach;
                    cloneFltPlan.SetUpApproach(false, false, false);
                    DataMgr.fltPlanMgr.SetATCFltPlan(cloneFltPlan);
                }
                // The altitude is only raised toward the approach when the second named waypoint's
                // target lies above the new assigned altitude.
                if (approach.NamedWpts[1].TargetAltitude > ATCMgr.NewAssignedAltitude)
                {
                    int x = 0;
                    // Stops at the first waypoint whose identifier is neither "faf" nor "faf_rwy",
                    // compared case-insensitively. That waypoint's target is rounded to a 1000
                    // step, with the airport's transition flight level passed to the rounding.
                    for (x = 0; x < approach.NamedWpts.Count; x++)
                    {
                        if (!new string[] { "faf", "faf_rwy" }.Contains(approach.NamedWpts[x].Identifier.ToLower())) //not an IF
                            break;
                    }
                    ATCMgr.NewAssignedAltitude = (int)Helper.RoundAltitude(approach.NamedWpts[x].TargetAltitude, 1000, approach._Airport.TransitionFlightLevelAltitude);
                }
            }

            // No altitude change. Each phrase gets an altitude-change clause, and both responses
            // are prefixed with "Roger, ".
            if (ATCMgr.AssignedAltitude == ATCMgr.NewAssignedAltitude)
            {
                exchange.InitialPhrase += SpeechGenerator.SpokenAltitudeChange(ATCMgr.AssignedAltitude, ATCMgr.NewAssignedAltitude, 100, TransitionAltitude, false) + ". ";
                exchange.ResponsePhrase = "Roger, " + exchange.ResponsePhrase;
                exchange.ResponsePhrase += SpeechGenerator.SpokenAltitudeChange(ATCMgr.AssignedAltitude, ATCMgr.NewAssignedAltitude, 100, TransitionAltitude, false) + ". ";
                exchange.DisplayPhrase += SpeechGenerator.DisplayAltitudeChange(ATCMgr.AssignedAltitude, ATCMgr.NewAssignedAltitude, 100, TransitionAltitude, false) + ". ";
                exchange.DisplayResponsePhrase = "Roger, " + exchange.DisplayResponsePhrase;
                exchange.DisplayResponsePhrase += SpeechGenerator.DisplayAltitudeChange(ATCMgr.AssignedAltitude, ATCMgr.NewAssignedAltitude, 100, TransitionAltitude, false) + ". ";
            }
            else
            {
                // Commits the change, so every phrase below is built from the new assigned
                // altitude.
                ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude;
                // The plain descend-via phrase is used when the last waypoint has no target or
                // lies below the new altitude. For example, a target of 6000 under an assignment
                // of 8000 takes this branch, while a target of 9000 takes the crossing branch.
                if (lastWpt.TargetAltitude == 0 || lastWpt.TargetAltitude < ATCMgr.AssignedAltitude)
                {
                    exchange.InitialPhrase += " descend via " + SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedAltitude, TransitionAltitude) + ". ";
                    exchange.ResponsePhrase += " descend via " + SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedAltitude, TransitionAltitude) + ". ";
                    exchange.DisplayPhrase += " descend via " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ". ";
                    exchange.DisplayResponsePhrase += " descend via " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ". ";
                }
                else
                {
                    string msg = " descend via ";
                    // A crossing restriction replaces "descend via" only when the last waypoint is
                    // still on the GPS display route at or after the current waypoint index.
                    if (DataMgr.GPSFltPlan.DisplayRoute.Any(wpt => wpt.GPSIdent.ToLower().Trim() == lastWpt.Identifier.ToLower().Trim() && wpt.Index >= DataMgr.GPSFltPlan.CurrentWptIndex))
                    {
                        // "or below" is left out when the waypoint's constraint is already an
                        // at-altitude or below-altitude type.
                        msg = "Cross " + lastWpt.Identifier + " at " + (new P2AEnums.AltitudeConstraint[] { P2AEnums.AltitudeConstraint.AtAltitude, P2AEnums.AltitudeConstraint.ATC_AtAltitude, P2AEnums.AltitudeConstraint.BelowAltitude, P2AEnums.AltitudeConstraint.ATC_BelowAltitude }.Contains(lastWpt.AltitudeConstraint) ? "" : "or below ");
                    }

                    //descend via on an STAR with constraints.  Restate assigned altitude
                    exchange.InitialPhrase += msg + ATCMgr.SpokenAssignedAltitude(TransitionAltitude) + ". ";
                    exchange.ResponsePhrase += msg + ATCMgr.SpokenAssignedAltitude(TransitionAltitude) + ". ";
                    exchange.DisplayPhrase += msg + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ". ";
                    exchange.DisplayResponsePhrase += msg + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ". ";
                }
            }

            // Destination weather, with ATIS, is added once the assigned altitude is below the
            // airport's transition altitude, or whenever that transition altitude is 0.
            if (ATCMgr.AssignedAltitude < star.Airport.TransitionAltitude || star.Airport.TransitionAltitude == 0)
            {
                HandleDestinationWeatherRequest(ref exchange, true, star.Airport, showATIS: true);
            }
            // These entries are added whenever a STAR was found, whichever phrase branch ran.
            exchange.ATCInfos.Add(new ATCInfo("Cleared To", ATCMgr.AssignedAltitudeStr, ATCInfoType.Altitude));
            exchange.ATCInfos.Add(new ATCInfo("Via", star.DisplayName, ATCInfoType.Procedure));
        }
    }
}
