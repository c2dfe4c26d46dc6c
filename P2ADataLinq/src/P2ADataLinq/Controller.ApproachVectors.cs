/*
 * Handles a vectors-to-final clearance by checking the assigned approach, restarting waypoint
 * tracking, working out an intercept heading, adding spoken and displayed phrases to the exchange,
 * and choosing an altitude from the approach, transition, terrain and cruise limits.
 * ProcessApproach either clears the aircraft for the approach when the IF is under a minute away
 * or sets the vectored-arrival state. Every path past its opening guard ends in
 * FinishApproachVectors, which caps the assigned altitude and resets the long-handled triggers.
 * SetUpNonVectoredApproach sets the approach on the ATC plan, activates it on a clone and hands
 * that clone to SetATCFltPlan.
 */
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;
using System;
using System.Linq;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The exchange is passed by ref because its four phrase strings are appended to here and
        /// by HandleHeadings and CheckAssignedAltitude, so the order of those calls sets the word
        /// order of the reply.
        /// </summary>
        private void ProcessApproach(ref SpeechExchange exchange)
        {
            // Both NamedWpts and FullWpts must have entries; otherwise the method only logs and
            // returns, leaving the exchange and flight state untouched.
            if (ATCMgr.AssignedApproach == null || ATCMgr.AssignedApproach.NamedWpts.Count == 0 || ATCMgr.AssignedApproach.FullWpts.Count == 0)
            {
                classLogger.Error("Approach not yet defined");
                return;
            }

            DataMgr.ATCFltPlan.RestartWptTracker();

            // The check keeps "Vectors" from being added twice when vectors are given again.
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("Vectors"))
            {
                DataMgr.FltStateMgr.LongHandledTriggers.Add("Vectors");
            }

            classLogger.Info($"Received vectors to Final Approach Course for runway {ATCMgr.AssignedApproach._Airport.IcaoCode}-{ATCMgr.AssignedApproach.DisplayName}");

            DataMgr.FltStateMgr.HandledTriggers.Clear();

            if (ATCMgr.AssignedApproach.NamedWpts.Count > 1)
            {
                // When more than one named waypoint exists, the FAF and glideslope entries are
                // removed so the tracker sequences only real fixes.
                ATCMgr.AssignedApproach.NamedWpts.RemoveAll(w => w.Identifier == "FAF");
                ATCMgr.AssignedApproach.NamedWpts.RemoveAll(w => w.NavaidRole == Wpt.NavaidRoles.GlideSlope);
            }

            // NextATCWpt and ActiveSequenceLeg are read only after this assignment, so later
            // heading and distance work follows the new approach.
            DataMgr.ATCFltPlan.ActiveApproach = ATCMgr.AssignedApproach;
            if (DataMgr.userAcft.NextATCWpt != null)
            {
                classLogger.Info("New waypoint is waypoint " + DataMgr.userAcft.NextATCWpt.Identifier);
            }

            DataMgr.FltStateMgr.SetWaypointSpeedRestriction(DataMgr.userAcft.NextATCWpt);

            // Starts from the wind-adjusted magnetic track of the active leg, rounded to 5
            // degrees.
            int hdg = Helper.RoundedHeading(DataMgr.userAcft.WindAdjustedHeading(DataMgr.ATCFltPlan.ActiveSequenceLeg.TrackMagnetic), 5);
            int toTurn = DataMgr.userAcft.TurnToHeading(hdg);

            // For turns over 70 degrees the heading is pushed 30 more degrees toward the turn.
            // Example: hdg 350 with a right turn gives 380, and (380 + 360) % 360 gives 20; hdg 10
            // with a left turn gives -20, which becomes 340.
            if (Math.Abs(toTurn) > 70)
            {
                if (toTurn < 0)
                {
                    hdg -= 30;
                }
                else
                {
                    hdg += 30;
                }

                hdg = (hdg + 360) % 360;
            }

            ATCMgr.NewAssignedHeading = Helper.RoundedHeading(DataMgr.userAcft.WindAdjustedHeading(hdg), 5);
            c1061635439e1435d4f207d2ab2450e64 = ATCMgr.NewAssignedHeading;
            c289cc466e2c1a10d5e8d2feca25bd1ef = ATCMgr.NewAssignedHeading;

            // "Roger." is put in front only for a valid call sign; the heading and altitude text
            // is then appended after it.
            if (CallSignMgr.CallSignIsValid(exchange.InitialPhrase))
            {
                exchange.ResponsePhrase = "Roger. ";
                exchange.DisplayResponsePhrase = "Roger. ";
            }

            if (ATCMgr.AssignedSquawkCode == ATCMgr.VFRSquawkCode)
            {
                DoEventOnChange(ref exchange, true, true);
            }

            // A zero result counts as a right turn, because only negative values keep Left.
            int toHdgTurn = Geo.TurnToBearingDegrees(DataMgr.userAcft.MagHeading, ATCMgr.NewAssignedHeading);
            var vectorTurn = P2AEnums.TurnDirection.Left;
            if (toHdgTurn >= 0)
            {
                vectorTurn = P2AEnums.TurnDirection.Right;
            }

            // Zero is treated as no assigned altitude, so the current MSL altitude rounded to 100
            // ft is taken instead: 4549 ft becomes 4500.
            if (ATCMgr.AssignedAltitude == 0)
            {
                ATCMgr.AssignedAltitude = (int)Math.Round(DataMgr.userAcft.AltMSL / 100d, 0) * 100;
            }

            // Waits the longer of DirectToPauseSeconds and one second per 3 degrees of turn; a
            // 90-degree turn gives 30 s, and the cast drops any fraction.
            DataMgr.FltStateMgr.StartDirectToWait((int)Math.Max(ATCMgr.DirectToPauseSeconds, Math.Abs(toHdgTurn / 3d)));

            HandleHeadings(ref exchange, false, true, true, vectorTurn);

            if (CallSignMgr.CallSignIsValid(exchange.InitialPhrase))
            {
                exchange.InitialPhrase += ".";
                exchange.ResponsePhrase += ".";
                exchange.DisplayPhrase += ".";
                exchange.DisplayResponsePhrase += ".";
            }

            // First() requires FinalWpts to have an entry. transitionAlt is the higher of the
            // first final waypoint's target and, when a transition is active, its first named
            // waypoint's target.
            int transitionAlt = ATCMgr.AssignedApproach.FinalWpts.First().TargetAltitude;
            if (ATCMgr.AssignedApproach.ActiveTransition != null)
            {
                if (ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.First().TargetAltitude > transitionAlt)
                {
                    transitionAlt = ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.First().TargetAltitude;
                }
            }

            // Clearance is given only when the next waypoint is the approach IF and is under 60
            // seconds away; the altitude is then the lower of transitionAlt and the current
            // assignment.
            if (DataMgr.userAcft.NextATCWpt != null)
            {
                if (DataMgr.userAcft.NextATCWpt.Identifier == ATCMgr.AssignedApproach.IF.Identifier)
                {
                    if (DataMgr.userAcft.SecondsToATCWpt(DataMgr.userAcft.NextATCWpt) < 60)
                    {
                        ATCMgr.NewAssignedAltitude = Math.Min(transitionAlt, ATCMgr.AssignedAltitude);
                        CheckAssignedAltitude(ref exchange, false, true, true, true);
                        exchange.InitialPhrase += $" Cleared for {ATCMgr.AssignedApproach.TypeStr} approach runway {ATCMgr.AssignedApproach._Runway.SpokenName} to {ATCMgr.AssignedApproach._Airport.SpokenName}";
                        exchange.ResponsePhrase += $" Cleared for {ATCMgr.AssignedApproach.TypeStr} approach runway {ATCMgr.AssignedApproach._Runway.SpokenName}";
                        exchange.DisplayPhrase += $" Cleared for {ATCMgr.AssignedApproach.TypeStr} approach runway {ATCMgr.AssignedApproach._Runway.RwyName} to {ATCMgr.AssignedApproach._Airport.SpokenName}";
                        exchange.DisplayResponsePhrase += $" Cleared for {ATCMgr.AssignedApproach.TypeStr} approach runway {ATCMgr.AssignedApproach._Runway.RwyName}";
                        DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedForApproach;
                        FinishApproachVectors();
                        return;
                    }
                }
            }

            // Any other case leaves the aircraft in the vectored arrival and tells it to expect
            // vectors.
            DataMgr.FltStateMgr.State = P2AEnums.FlightState.IFRVectoredArrival;
            exchange.InitialPhrase += $" Expect vectors for {ATCMgr.AssignedApproach.TypeStr} approach runway {ATCMgr.AssignedApproach._Runway.SpokenName} to {ATCMgr.AssignedApproach._Airport.SpokenName}.";
            exchange.ResponsePhrase += $" Expect vectors for {ATCMgr.AssignedApproach.TypeStr} approach runway {ATCMgr.AssignedApproach._Runway.SpokenName}.";
            exchange.DisplayPhrase += $" Expect vectors for {ATCMgr.AssignedApproach.TypeStr} approach runway {ATCMgr.AssignedApproach._Runway.RwyName} to {ATCMgr.AssignedApproach._Airport.SpokenName}.";
            exchange.DisplayResponsePhrase += $" Expect vectors for {ATCMgr.AssignedApproach.TypeStr} approach runway {ATCMgr.AssignedApproach._Runway.RwyName}.";

            // Floor above the field: elevation + IFRPatternAGLFt + 1000, rounded to 100. With
            // elevation 620 and 1500 ft pattern height that is 3120, rounded to 3100, then raised
            // to transitionAlt if that is higher.
            int minAlt = Math.Max(transitionAlt, (int)Math.Round(((double)ATCMgr.AssignedApproach._Airport.Elevation.Value + AppSettings.IFRPatternAGLFt + 1000d) / 100d, 0) * 100);

            if (ATCMgr.AssignedApproach.ActiveTransition != null)
            {
                // With a transition the floor is also at least 1000 ft above the transition's
                // first named waypoint.
                minAlt = Math.Max(transitionAlt, Math.Max(minAlt, ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.First().TargetAltitude + 1000));
            }
            else if (ATCMgr.AssignedApproach.FinalWpts.Count > 0)
            {
                // Without a transition, a constrained first final waypoint sets minAlt directly
                // from its TopAltitude, which can lower it; an unconstrained one can only raise
                // it.
                if (ATCMgr.AssignedApproach.FinalWpts.First().TargetAltitude > 0)
                {
                    if (ATCMgr.AssignedApproach.FinalWpts.First().AltitudeConstraint != Data.Wpt.AltitudeConstraints.NotSet)
                    {
                        minAlt = (int)Helper.RoundAltitude(ATCMgr.AssignedApproach.FinalWpts.First().TopAltitude, 100, TransitionAltitude);
                    }
                    else
                    {
                        minAlt = Math.Max(minAlt, (int)Helper.RoundAltitude(ATCMgr.AssignedApproach.FinalWpts.First().TargetAltitude, 100, TransitionAltitude));
                    }

                    // Example: assigned 3000 and minAlt 3400 keeps 3000, while minAlt 3600 is kept
                    // as is.
                    if (minAlt > ATCMgr.AssignedAltitude)
                    {
                        if (minAlt < ATCMgr.AssignedAltitude + 500)
                        {
                            minAlt = ATCMgr.AssignedAltitude; // Don't climb for less than 500 feet difference
                        }
                    }
                }
            }

            // After a go-around the next waypoint's own target altitude replaces the figure built
            // above, if it has one.
            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("GoAround"))
            {
                if (DataMgr.userAcft.NextATCWpt != null)
                {
                    if (DataMgr.userAcft.NextATCWpt.TargetAltitude > 0)
                    {
                        minAlt = DataMgr.userAcft.NextATCWpt.TargetAltitude;
                    }
                }
            }

            // Whatever was chosen above, the result never goes below the first final waypoint's
            // target.
            minAlt = Math.Max(minAlt, ATCMgr.AssignedApproach.FinalWpts.First().TargetAltitude);

            double nextWptNm = 0;
            if (DataMgr.userAcft.NextATCWpt != null)
            {
                nextWptNm = DataMgr.userAcft.Position.DistanceTo(DataMgr.userAcft.NextATCWpt.Position);
            }

            // Terrain floor along the new heading, made true by adding the airport's magnetic
            // variation, out to the next waypoint, plus IFRPatternAGL. With no next waypoint the
            // distance is 0.
            int pathEleMSL = Geo.GetMaxElevationAlongPath(DataMgr.userAcft.Position, ATCMgr.NewAssignedHeading + ATCMgr.AssignedApproach._Airport.MagVariation, nextWptNm, 0.2, 5f) + ATCMgr.IFRPatternAGL;

            // altDiff is taken before minAlt is changed below, so the climb branch checks minAlt
            // against the current altitude again.
            int altDiff = (int)Math.Round((minAlt - DataMgr.userAcft.AltMSL) / 100d, 0) * 100;

            // When the aircraft is already above the target, minAlt becomes the higher of the
            // missed approach altitude and the current altitude, rounded to 100 ft, so no descent
            // is asked for here.
            if (altDiff < 0)
            {
                minAlt = (int)Math.Round(Math.Max(ATCMgr.AssignedApproach.MissedApproachAltitude, DataMgr.userAcft.AltMSL) / 100d, 0) * 100;
            }

            // A positive cruise altitude may lower minAlt, but only if it is at or above the
            // terrain floor.
            if (DataMgr.ATCFltPlan != null)
            {
                if (DataMgr.ATCFltPlan.CruiseAltitude > 0)
                {
                    if (DataMgr.ATCFltPlan.CruiseAltitude < minAlt)
                    {
                        if (DataMgr.ATCFltPlan.CruiseAltitude >= pathEleMSL)
                        {
                            minAlt = DataMgr.ATCFltPlan.CruiseAltitude;
                        }
                    }
                }
            }

            // Level flight, meaning under 100 ft/min, within 200 ft of minAlt only gets a
            // "Maintain" instruction, with no climb or descent.
            if (Math.Abs(DataMgr.userAcft.VerticalSpeed) < 100)
            {
                if (Math.Abs(DataMgr.userAcft.AltMSL - minAlt) < 200)
                {
                    ATCMgr.AssignedAltitude = Math.Max(ATCMgr.AssignedAltitude, minAlt);
                    ATCMgr.NewAssignedAltitude = Math.Max(ATCMgr.AssignedAltitude, minAlt);
                    exchange.InitialPhrase += $" Maintain {ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude)}";
                    exchange.ResponsePhrase += $" Maintain {ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude)}";
                    exchange.DisplayPhrase += $" Maintain {SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true)}";
                    exchange.DisplayResponsePhrase += $" Maintain {SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true)}";
                    FinishApproachVectors();
                    return;
                }
            }

            if (altDiff > 0)
            {
                if (minAlt > DataMgr.userAcft.AltMSL)
                {
                    // The terrain floor is rounded to the nearest 1000 and then raised by 1000:
                    // 2340 becomes 3000 and 2600 becomes 4000.
                    pathEleMSL = (int)((Math.Round(pathEleMSL / 1000d, 0) + 1) * 1000);

                    ATCMgr.VectoredTargetAltitude = minAlt;
                    // The climb goes to the higher of the terrain floor and the target, while the
                    // full target is kept in VectoredTargetAltitude.
                    ATCMgr.NewAssignedAltitude = Math.Max(pathEleMSL, minAlt);
                    // The current assignment is held at or below the present altitude;
                    // FinishApproachVectors then takes the lower of it and NewAssignedAltitude.
                    ATCMgr.AssignedAltitude = Math.Min(ATCMgr.AssignedAltitude, DataMgr.userAcft.AltMSL);
                    CheckAssignedAltitude(ref exchange, false, true, true, false);
                    _descentStepSize = altDiff;
                    FinishApproachVectors();
                    return;
                }
            }

            // Fallback when no branch above returned: after a go-around, or when below the terrain
            // floor or below minAlt, a climb to the higher of the rounded floor and minAlt is
            // issued.
            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("GoAround") || DataMgr.userAcft.AltMSL < pathEleMSL || DataMgr.userAcft.AltMSL < minAlt)
            {
                pathEleMSL = (int)((Math.Round(pathEleMSL / 1000d, 0) + 1) * 1000);
                ATCMgr.NewAssignedAltitude = Math.Max(pathEleMSL, minAlt);
                CheckAssignedAltitude(ref exchange, false, true, false, false);
            }

            FinishApproachVectors();
        }

        private void FinishApproachVectors()
        {
            // The assigned altitude only ever moves down here, never above NewAssignedAltitude.
            ATCMgr.AssignedAltitude = Math.Min(ATCMgr.AssignedAltitude, ATCMgr.NewAssignedAltitude);

            DataMgr.ATCFltPlan.Type = P2AEnums.FltPlanType.IFR;
            // The list is rebuilt with exactly three entries, which also drops "GoAround", so a
            // later call no longer takes the go-around branches.
            DataMgr.FltStateMgr.LongHandledTriggers.Clear();
            DataMgr.FltStateMgr.LongHandledTriggers.Add("Vectors");
            DataMgr.FltStateMgr.LongHandledTriggers.Add("OffCourse");
            DataMgr.FltStateMgr.LongHandledTriggers.Add("AltCheck");
            DataMgr.FltStateMgr.TimeReportedOffCourse = DateTime.Now;
        }

        /// <summary>
        /// Does nothing but log when the approach is missing or has no named waypoints.
        /// </summary>
        public void SetUpNonVectoredApproach()
        {
            classLogger.Info($"Setting up nonvectored approach...");

            if (ATCMgr.AssignedApproach == null || ATCMgr.AssignedApproach.NamedWpts == null || ATCMgr.AssignedApproach.NamedWpts.Count == 0)
            {
                classLogger.Error("Specified approach not found");
                return;
            }

            IsNewWaypoint = true;

            if (DataMgr.ATCFltPlan == null)
            {
                DataMgr.CreateNewATCFltPlan();
            }

            DataMgr.ATCFltPlan.Type = P2AEnums.FltPlanType.IFR;
            DataMgr.ATCFltPlan.ActiveApproach = ATCMgr.AssignedApproach;

            // The approach is activated, validated and given its active leg on a clone, which is
            // then passed to SetATCFltPlan.
            P2ADataLinq.Data.FltPlan.FltPlan tempPlan = DataMgr.ATCFltPlan.Clone();

            tempPlan.ActivateApproach(false, false, false);
            tempPlan.Validate();
            // The first named waypoint becomes the active leg, so NamedWpts[0] relies on the count
            // check above.
            tempPlan.SetActiveLeg(ATCMgr.AssignedApproach.NamedWpts[0], false);
            DataMgr.fltPlanMgr.SetATCFltPlan(tempPlan);
            ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
        }
    }
}
