/*
 * Vectors the user aircraft onto its approach when the active flight-plan leg is DEP, CYPR, MINAL
 * or DF, and appends the spoken and displayed wording to the exchange as it goes. It sets the
 * flight state and assigned approach, then issues a wind-corrected heading. On the approach's IF
 * or MINAL leg (non-visual) it gives an approach clearance with an altitude. Otherwise it gives a
 * direct clearance whose altitude is bounded by a terrain-derived minimum. State is shared through
 * ATCMgr's assigned values and the FltStateMgr trigger lists, and LongHandledTriggers is rebuilt
 * at the end.
 */
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.Speech;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {


        #region Approach
        /// <summary>
        /// The exchange is passed by ref and its four phrase strings are appended to here and by
        /// the Check/Issue helpers, so the order of those calls sets the order of words in each
        /// phrase.
        /// </summary>
        private void VectorToApproach(ref SpeechExchange exchange)
        {
            // Returns early if "VECTOR" is already present, if there is no flight plan or active
            // leg, or if the leg identifier is none of DEP, CYPR, MINAL or DF.
            if (DataMgr.FltStateMgr.HandledTriggers.Contains("VECTOR") || DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.ActiveSequenceLeg == null
                || !(new string[] { "DEP", "CYPR" , "MINAL", "DF" }.Contains(DataMgr.ATCFltPlan.ActiveSequenceLeg.Identifier))) return;
            // "VECTOR" is removed again as the last step, so it only blocks a nested call while
            // this method runs.
            DataMgr.FltStateMgr.HandledTriggers.Add("VECTOR");

            var leg = DataMgr.ATCFltPlan.ActiveSequenceLeg;
            if (leg == null) return;

            // A DF leg hands over to the leg after it, so track, speed restriction and altitudes
            // come from that next leg; with no next leg the DF leg itself is used.
            if (leg.Identifier == "DF" && leg.NextLeg != null)
                leg = leg.NextLeg;

            DataMgr.FltStateMgr.State = P2AEnums.FlightState.IFRVectoredArrival;
            ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("VECTORINGARRIVAL"))
                DataMgr.FltStateMgr.LongHandledTriggers.Add("VECTORINGARRIVAL");
            leg.VectorStarted = true;
            DataMgr.FltStateMgr.SetWaypointSpeedRestriction(leg.EndWpt);

            // The leg's magnetic track is the course to join; it is wind-corrected, normalized and
            // rounded with a step of 5.
            int bearingToBeamLine = leg.TrackMagnetic;

            ATCMgr.NewAssignedHeading = Helper.RoundedHeading(Helper.NormalizedHeading(DataMgr.userAcft.WindAdjustedHeading(bearingToBeamLine)), 5);
            // Both fields receive the same newly assigned heading.
            c1061635439e1435d4f207d2ab2450e64 = ATCMgr.NewAssignedHeading;
            c289cc466e2c1a10d5e8d2feca25bd1ef = ATCMgr.NewAssignedHeading;

            // With a valid call sign the reply opens with REROUTED, and later steps append to it.
            if (CallSignMgr.CallSignIsValid(exchange.InitialPhrase))
            {
                exchange.ResponsePhrase = "REROUTED";
                exchange.DisplayResponsePhrase = "REROUTED";
            }
            // An aircraft still on the VFR squawk code is given a new code before the heading is
            // read.
            if (ATCMgr.AssignedSquawkCode == ATCMgr.VFRSquawkCode)
                IssueSquawkCode(ref exchange, true, true);

            // The signed turn is counted as right when zero or positive and left when negative;
            // the Left default is always overwritten.
            int bearingToTurn = Geo.TurnToBearingDegrees(DataMgr.userAcft.MagHeading, ATCMgr.NewAssignedHeading);
            var direction = P2ADataLinq.P2AEnums.TurnDirection.Left;
            if (bearingToTurn >= 0)
                direction = P2ADataLinq.P2AEnums.TurnDirection.Right;
            else
                direction = P2ADataLinq.P2AEnums.TurnDirection.Left;

            // With no altitude assigned yet, current MSL altitude is rounded to the nearest 100,
            // e.g. 4,649 gives 46.49, then 46, then 4,600.
            if (ATCMgr.AssignedAltitude == 0)
                ATCMgr.AssignedAltitude = (int)Math.Round((double)DataMgr.userAcft.AltMSL / 100, 0) * 100;

            // The wait is the larger of DirectToPauseSeconds and a third of a second per degree of
            // turn; a 90 degree turn gives 30 seconds.
            DataMgr.FltStateMgr.StartDirectToWait((int)Math.Max(ATCMgr.DirectToPauseSeconds, Math.Abs((int)bearingToTurn / 3d)));
            CheckAssignedHeading(ref exchange, false, true, true, direction);

            if (CallSignMgr.CallSignIsValid(exchange.InitialPhrase))
            {
                // RESUMENAV is added to all four phrases only when the call sign is valid.
                exchange.InitialPhrase += "RESUMENAV";
                exchange.ResponsePhrase += "RESUMENAV";
                exchange.DisplayPhrase += "RESUMENAV";
                exchange.DisplayResponsePhrase += "RESUMENAV";
            }

            // Final Approach Fix Altitude check --------------------------------
            double FAFTargetAltitude = leg.TargetAltitudeFt;
            // The FAF target becomes the higher of the leg target and the transition's first
            // waypoint target. It is then capped by the assigned altitude unless VECTORINGFINAL is
            // set.
            if (ATCMgr.AssignedApproach.ActiveTransition != null)
                if (ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.First().TargetAltitude > FAFTargetAltitude)
                    FAFTargetAltitude = ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.First().TargetAltitude;
                    
            // Do not consider ATCMgr.AssignedAltitude if vectoring to final
            if (!(DataMgr.FltStateMgr.LongHandledTriggers.Any(trigger => trigger ==
                                        "VECTORINGFINAL")))
                FAFTargetAltitude = Math.Min(ATCMgr.AssignedAltitude, FAFTargetAltitude);
            // -------------------------------------------------- 

            if (new[] { "MINAL", 
                        ATCMgr.AssignedApproach.IF.Identifier }.Contains(leg.Identifier)
                && ATCMgr.AssignedApproach.Type != P2AEnums.ApproachType.Visual)
            {
                // The approach clearance altitude is the lower of the FAF target and the assigned
                // altitude, rounded by RoundAltitude with a step of 100.
                ATCMgr.NewAssignedAltitude = (int)Helper.RoundAltitude(Math.Min(FAFTargetAltitude, (double)ATCMgr.AssignedAltitude), 100, 18000);
                CheckAssignedAltitude(ref exchange, false, true, true, clearResponse: true);

                // Spoken phrases use the runway's SpokenName and display phrases its RwyName; only
                // the initial and display phrases name the airport after DOT.
                exchange.InitialPhrase += "CLEARED" + ATCMgr.AssignedApproach.TypeStr + "RUNWAY" + ATCMgr.AssignedApproach._Runway.SpokenName + "DOT"
                    + ATCMgr.AssignedApproach._Airport.SpokenName;
                exchange.ResponsePhrase += "CLEARED" + ATCMgr.AssignedApproach.TypeStr + "RUNWAY" + ATCMgr.AssignedApproach._Runway.SpokenName;
                exchange.DisplayPhrase += "CLEARED" + ATCMgr.AssignedApproach.TypeStr + "RUNWAY" + ATCMgr.AssignedApproach._Runway.RwyName + "DOT"
                    + ATCMgr.AssignedApproach._Airport.SpokenName;
                exchange.DisplayResponsePhrase += "CLEARED" + ATCMgr.AssignedApproach.TypeStr + "RUNWAY" + ATCMgr.AssignedApproach._Runway.RwyName;
                // This state replaces the IFRVectoredArrival state set earlier in the method.
                DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedForApproach;
            }
            else
            {
                // Outside the IF/MINAL case the clearance is direct to the approach, ending in FOR
                // so that the altitude wording appended later completes it.
                exchange.InitialPhrase += "CLEARDIRECT" + ATCMgr.AssignedApproach.TypeStr + "RUNWAY" + ATCMgr.AssignedApproach._Runway.SpokenName + "DOT"
                        + ATCMgr.AssignedApproach._Airport.SpokenName + "FOR";

                exchange.ResponsePhrase += "CLEARDIRECT" + ATCMgr.AssignedApproach.TypeStr + "RUNWAY" + ATCMgr.AssignedApproach._Runway.SpokenName + "FOR";
                exchange.DisplayPhrase += "CLEARDIRECT" + ATCMgr.AssignedApproach.TypeStr + "RUNWAY" + ATCMgr.AssignedApproach._Runway.RwyName + "DOT"
                        + ATCMgr.AssignedApproach._Airport.SpokenName + "FOR";
                exchange.DisplayResponsePhrase += "CLEARDIRECT" + ATCMgr.AssignedApproach.TypeStr + "RUNWAY" + ATCMgr.AssignedApproach._Runway.RwyName + "FOR";

                // Minimum Vectoring Altitude Check
                double distanceToIF = DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedApproach.NamedWpts[1].Position);
                // Highest elevation along the path from the aircraft to NamedWpts[1] plus
                // IFRPatternAGL. The path heading is converted to true by adding the airport's
                // magnetic variation.
                int mvaMSL = Geo.GetMaxElevationAlongPath(DataMgr.userAcft.Position, ATCMgr.NewAssignedHeading + ATCMgr.AssignedApproach._Airport.MagVariation, distanceToIF, 0.2, 5f) + ATCMgr.IFRPatternAGL;

                int GSApproachTargetAltitudeUserAircraft = 0;

                // Target altitudes are computed only when NamedWpts[1] has none yet, using the
                // profile descent rate and TAS between bounds taken from the MSAs and current
                // altitude.
                if (ATCMgr.AssignedApproach.NamedWpts[1].TargetAltitude == 0)
                    AltitudeHelper.ComputeApproachTargetAltitudes(ATCMgr.AssignedApproach.NamedWpts, DataMgr.userAcft.acftProfile.ApprDescentRate, DataMgr.userAcft.acftProfile.ApprTAS, Math.Min(ATCMgr.AssignedApproach.MSA, DataMgr.userAcft.AltMSL), Math.Max(ATCMgr.AssignedApproach._Airport.MSA, DataMgr.userAcft.AltMSL));

                // NamedWpts[1]'s target is the altitude the aircraft is brought down to.
                GSApproachTargetAltitudeUserAircraft = ATCMgr.AssignedApproach.NamedWpts[1].TargetAltitude;

                // Compare CruiseAltitude to GSApproachTargetAltitude -------
                if (DataMgr.ATCFltPlan != null)
                {
                    if (DataMgr.ATCFltPlan.CruiseAltitude > 0)
                    {
                        // Cruise altitude replaces the target only when it is positive, lower than
                        // the target and not below mvaMSL.
                        if (DataMgr.ATCFltPlan.CruiseAltitude < GSApproachTargetAltitudeUserAircraft)
                        {
                            if (DataMgr.ATCFltPlan.CruiseAltitude >= mvaMSL)
                            {
                                GSApproachTargetAltitudeUserAircraft = DataMgr.ATCFltPlan.CruiseAltitude;
                            }
                        }
                    }

                }

                // -------------------------------------------------- 

                if (!DataMgr.FltStateMgr.LongHandledTriggers.Any(trigger => trigger == "CHANGEAPPROACH"))
                    GSApproachTargetAltitudeUserAircraft = Math.Min(ATCMgr.AssignedAltitude, GSApproachTargetAltitudeUserAircraft);
                else 
                    if  (DataMgr.FltStateMgr.LongHandledTriggers.Any(trigger => trigger ==
                                                "CHANGEAPPROACH"))
                GSApproachTargetAltitudeUserAircraft = Math.Max(GSApproachTargetAltitudeUserAircraft, DataMgr.ATCFltPlan.ActiveApproach.EstimatedMSA);

                // Just before this, the target is capped by the assigned altitude. If
                // CHANGEAPPROACH is set, it is instead raised to at least the active approach's
                // EstimatedMSA. A positive difference means the aircraft is above the target.
                var decentNeeded = DataMgr.userAcft.AltMSL - GSApproachTargetAltitudeUserAircraft;

                // A new altitude is issued when descent is needed and VECTORINGFINAL is not set,
                // or whenever the target differs from the assigned altitude.
                if ((decentNeeded > 0 &&
                       (GSApproachTargetAltitudeUserAircraft < DataMgr.userAcft.AltMSL) && !(DataMgr.FltStateMgr.LongHandledTriggers.Any(trigger => trigger ==
                                                                                              "VECTORINGFINAL")
                                                                                                     ))  ||
                        GSApproachTargetAltitudeUserAircraft != ATCMgr.AssignedAltitude)
                {
                    // mvaMSL is rounded to the nearest thousand plus one thousand, floored at the
                    // destination MSA. For example, 2,340 gives 2, then 3,000.
                    mvaMSL = (int)(Math.Max((Math.Round(mvaMSL / 1000d, 0) + 1) * 1000, DataMgr.ATCFltPlan.DestinationAirport.MSA));
                    // The raw target is kept separately, while the issued altitude is not below
                    // the rounded mvaMSL.
                    ATCMgr.VectoredTargetAltitude = GSApproachTargetAltitudeUserAircraft;
                    ATCMgr.NewAssignedAltitude = (int)Helper.RoundAltitude(Math.Max(mvaMSL, GSApproachTargetAltitudeUserAircraft), 100, 18000);
                    CheckAssignedAltitude(ref exchange, false, true, true, clearResponse: true);

                    // The full altitude difference is stored as the descent step size.
                    _descentStepSize = decentNeeded;
                }
                else if (DataMgr.FltStateMgr.LongHandledTriggers.Any(trigger => trigger == "DIRECTTO") || DataMgr.userAcft.AltMSL < mvaMSL || DataMgr.userAcft.AltMSL < GSApproachTargetAltitudeUserAircraft)
                {
                    // Same thousand rounding but with no MSA floor. The altitude is read as a
                    // climb, with no maintain wording, and never above the assigned altitude.
                    mvaMSL = (int)(Math.Round(mvaMSL / 1000d, 0) + 1) * 1000;
                    ATCMgr.NewAssignedAltitude = (int)Helper.RoundAltitude(Math.Min(ATCMgr.AssignedAltitude, Math.Max(mvaMSL, GSApproachTargetAltitudeUserAircraft)), 100, 18000);
                    CheckAssignedAltitude(ref exchange, announceChange: false, issueClimb: true, clearResponse: false, issueMaintain: false);
                }
            }

            // The assigned altitude can only be lowered here. When neither branch set
            // NewAssignedAltitude, it holds the value it had before this call.
            ATCMgr.AssignedAltitude = Math.Min(ATCMgr.AssignedAltitude, ATCMgr.NewAssignedAltitude);

            DataMgr.ATCFltPlan.Type = P2AEnums.FltPlanType.IFR;
            // VECTORINGFINAL and CHANGEAPPROACH are dropped, and the kept triggers are put back
            // before the arrival and descent triggers are added.
            var handledTriggers = DataMgr.FltStateMgr.LongHandledTriggers.Where(trigger => trigger !=
                                            "VECTORINGFINAL" &&
                                                trigger != "CHANGEAPPROACH").ToList();


            DataMgr.FltStateMgr.LongHandledTriggers.Clear();
            DataMgr.FltStateMgr.LongHandledTriggers.AddRange(handledTriggers);
            DataMgr.FltStateMgr.LongHandledTriggers.Add("VECTORINGARRIVAL");
            DataMgr.FltStateMgr.LongHandledTriggers.Add("CONTDESCENT");
            DataMgr.FltStateMgr.LongHandledTriggers.Add("CLEARDESCENT");

            // A turn of more than 3 degrees to the assigned heading records the turn start and an
            // estimated turn time from ground speed plus 5 seconds.
            float deltaHeading = Math.Abs(Geo.TurnToBearingDegrees((float)DataMgr.userAcft.MagHeading, (float)ATCMgr.AssignedHeading));
            if (deltaHeading > 3)
            {
                DataMgr.FltStateMgr.TimeOfLastTurn = DateTime.Now;
                DataMgr.FltStateMgr.LastTurnSeconds = (float)NavMath.TimeToTurn(deltaHeading, DataMgr.userAcft.GS, 25d) + 5f;
            }

            // Clearing "VECTOR" lets a later exchange run vectoring again.
            DataMgr.FltStateMgr.HandledTriggers.Remove("VECTOR");
        }
        #endregion
    }
}
