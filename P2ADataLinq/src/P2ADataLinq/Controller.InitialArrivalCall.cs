/*
 * Builds the controller's reply to a pilot's first call on a STAR arrival and picks the altitude
 * to assign. It runs only when a flight plan with an active STAR exists, and it records the string
 * triggers "STAR" and "Initial1" so that later calls skip these steps. The altitude comes from the
 * STAR's waypoints, then vectored or regular approach data, and may be raised by the active
 * approach's first named waypoint; gotos jump past stages once a value is set. Phrases are
 * appended in place to the exchange, then passed to ProcessATCManualReqType1, and InitialCallType1
 * may add a second call.
 */
using System;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// CurrentExchange is passed by ref and only appended to or filled when empty. The order of
        /// the appends below sets the order of the clauses in the spoken and displayed sentences.
        /// </summary>
        private void OnInitialRequestType1(ref SpeechExchange CurrentExchange)
        {
            logger.Info("OnInitialRequestType1");
            // With no flight plan or no active STAR the method returns after logging and changes
            // no state or phrase.
            if (Data.DataMgr.ATCFltPlan == null) { return; }
            if (Data.DataMgr.ATCFltPlan.ActiveSTAR == null) { return; }
            // "STAR" is added further down once these guards pass, so every later call returns
            // here unless something clears the trigger.
            if (Data.DataMgr.FltStateMgr.LongHandledTriggers.Contains("STAR"))
            {
                return;
            }

            // An already assigned STAR is kept; the flight plan's active STAR only fills an empty
            // slot, so STAR below is never null.
            if (ATCMgr.AssignedSTAR == null)
            {
                ATCMgr.AssignedSTAR = Data.DataMgr.ATCFltPlan.ActiveSTAR;
            }
            // The trigger is recorded before any phrasing, so the guard above stops reentry even
            // if the rest of this call ends early.
            Data.DataMgr.FltStateMgr.LongHandledTriggers.Add("STAR");
            DataModel.Airport Arpt = Airport;
            // Only a Center controller falls back to the destination airport; for other controller
            // types Arpt stays null when Airport is null. Arpt is later handed to
            // ProcessATCManualReqType1.
            if (Arpt == null && new P2AEnums.ATCCtlrType[] { P2AEnums.ATCCtlrType.Center }.Contains(ATC._Type))
            {
                Arpt = Data.DataMgr.ATCFltPlan.DestinationAirport;
            }
            Data.STAR STAR = ATCMgr.AssignedSTAR;
            DataModel.Approach Approach = ATCMgr.AssignedApproach;

            if (!Data.DataMgr.FltStateMgr.LongHandledTriggers.Contains("Initial1"))
            {
                Data.DataMgr.FltStateMgr.LongHandledTriggers.Add("Initial1");
                // An aircraft already in TOD or IFR descent, or one with "Fltplan" handled, gets a
                // plain acknowledgement and no new altitude.
                if (new P2AEnums.FlightState[] { P2AEnums.FlightState.TODDescent, P2AEnums.FlightState.IFRDescent }.Contains(Data.DataMgr.FltStateMgr.State)
                    || Data.DataMgr.FltStateMgr.LongHandledTriggers.Contains("Fltplan"))
                {
                    CurrentExchange.InitialPhrase += " and I have you.";
                    CurrentExchange.DisplayPhrase += " and I have you.";
                    if (String.IsNullOrEmpty(CurrentExchange.ResponsePhrase))
                    {
                        CurrentExchange.ResponsePhrase = "Roger.";
                        CurrentExchange.DisplayResponsePhrase = "Roger.";
                    }
                    CurrentExchange.ResponsePhrase += " and I have you.";
                }
                else
                {
                    // vectoredAlt holds the candidate altitude for a vectored approach; it stays 0 on the
                    // other paths.
                    int vectoredAlt = 0;
                    // A manually terminated next-to-last waypoint with one of these six
                    // constraints decides the altitude by itself. Example: MSA 3000, target 4000
                    // gives 4000, and the vectored and regular branches are skipped.
                    if (STAR.NamedWpts.NextToLast().ManualTermination)
                    {
                        if (new P2AEnums.AltitudeConstraint[] { P2AEnums.AltitudeConstraint.AboveAltitude, P2AEnums.AltitudeConstraint.AtAltitude, P2AEnums.AltitudeConstraint.BetweenAlt1AndAlt2, P2AEnums.AltitudeConstraint.ATC_AtAltitude, P2AEnums.AltitudeConstraint.ATC_AboveAltitude, P2AEnums.AltitudeConstraint.ATC_BetweenAlt1AndAlt2 }.Contains(STAR.NamedWpts.NextToLast().AltitudeConstraint)) //AT 010 Radial Terminate
                        {
                            ATCMgr.NewAssignedAltitude = Math.Max(Data.DataMgr.ATCFltPlan.DestinationAirport.MSA, STAR.NamedWpts.NextToLast().TargetAltitude);
                            goto AltAssigned;
                        }
                    }
                    if (ATCMgr.ApproachIsVectored || Data.DataMgr.ATCFltPlan.isVectoredApproach)
                    {
                        // Example: MSA 3000 and a first final waypoint top of 2500 give 3000; a
                        // constrained last STAR waypoint topped at 6000 then replaces it with
                        // 6000.
                        vectoredAlt = Math.Max(Data.DataMgr.ATCFltPlan.DestinationAirport.MSA, Data.DataMgr.ATCFltPlan.ActiveApproach.FinalWpts.First().TopAltitude);
                        //the above does not take into account that some approaches will have efficient approach paths from downwind to final descending, 
                        //This may not be feasible to get into STAR if STAR ends to far from decending conditions.
                        if (STAR.LastWpt.AltitudeConstraint != P2AEnums.AltitudeConstraint.None)
                        {
                            if (STAR.LastWpt.TopAltitude > 0)
                            {
                                vectoredAlt = STAR.LastWpt.TopAltitude;
                            }
                        }
                        // The candidate is only used when it sits at least 2000 ft below cruise.
                        // Example: cruise 10000, vectoredAlt 7000 is assigned; vectoredAlt 9000 is not.
                        if (vectoredAlt < Data.DataMgr.ATCFltPlan.CruiseAltitude - 2000)
                        {
                            ATCMgr.NewAssignedAltitude = vectoredAlt;
                        }
                        else
                        {
                            // When the candidate is too high and no approach is assigned,
                            // NewAssignedAltitude keeps its prior value, which can be 0 and then
                            // falls to the TOD target below.
                            if (ATCMgr.AssignedApproach != null)//this occurs of the chance IRL of approach being assigned before STAR
                            {
                                ATCMgr.NewAssignedAltitude = ATCMgr.AssignedApproach.FinalWpts.First().TargetAltitude;
                            }
                        }
                    }
                    else
                    {
                        //regular approach
                        if (STAR.LastWpt.AltitudeConstraint != P2AEnums.AltitudeConstraint.None)
                        {
                            // A constrained top altitude on the STAR's last waypoint wins at once,
                            // without the cruise margin check that the target altitude gets next.
                            if (STAR.LastWpt.TopAltitude > 0)
                            {
                                ATCMgr.NewAssignedAltitude = STAR.LastWpt.TopAltitude;
                                goto AltAssigned;
                            }
                        }
                        if (STAR.LastWpt.TargetAltitude > 0)
                        {
                            // Example: cruise 12000 and target 9000 assign 9000, since 9000 <
                            // 10000; a target of 11000 falls through to the fallback.
                            if (STAR.LastWpt.TargetAltitude < Data.DataMgr.ATCFltPlan.CruiseAltitude - 2000)
                            {
                                ATCMgr.NewAssignedAltitude = STAR.LastWpt.TargetAltitude;
                                goto AltAssigned;
                            }
                        }
                        //fallback
                        if (ATCMgr.AssignedApproach != null)
                        {
                            // Example: first named target 3000 and first final target 2500 give
                            // max(3000, 3500) = 3500. Without an approach, the STAR airport's
                            // estimated MSA is used.
                            ATCMgr.NewAssignedAltitude = Math.Max(ATCMgr.AssignedApproach.NamedWpts.First().TargetAltitude, ATCMgr.AssignedApproach.FinalWpts.First().TargetAltitude + 1000);
                        }
                        else { ATCMgr.NewAssignedAltitude = STAR._Airport.EstimatdeMSA; }
                    }
                // Every STAR-based path meets here; the approach checks below can only raise the
                // altitude, never lower it.
                AltAssigned:

                    if (Data.DataMgr.ATCFltPlan.ActiveApproach != null)//check for any approach that may have been assigned later than NewAssignedAltitude
                    {
                        if (Data.DataMgr.ATCFltPlan.ActiveApproach.NamedWpts != null)
                        {
                            // This branch runs for non-vectored approaches only and always ends at
                            // ApproachAltAssigned, so the "(0)TODClimb" check below is then
                            // skipped.
                            if (!ATCMgr.ApproachIsVectored)
                            { //ensures merge wpt is assigned even if approach is not actively assigned but merge waypoint is provided in scenario. Handler is only for NON vectored approaches, vectored default to 2000ft above iaf
                                if (Data.DataMgr.ATCFltPlan.ActiveApproach.NamedWpts.First().TargetAltitude == 0)//check needed to support provided MergeWaypoint for which a target altitude has not been provided.
                                {
                                    if (Data.DataMgr.ATCFltPlan.ActiveApproach.ActiveTransition != null) //will create a null reference when vectored approach.
                                    {
                                        // The filled value is written into the approach's own
                                        // waypoint, so later reads of that waypoint see it.
                                        Data.DataMgr.ATCFltPlan.ActiveApproach.NamedWpts.First().TargetAltitude = Data.DataMgr.ATCFltPlan.ActiveApproach.IF.TargetAltitude + 1000;
                                    }
                                    else
                                    {
                                        Data.DataMgr.ATCFltPlan.ActiveApproach.NamedWpts.First().TargetAltitude = Data.DataMgr.ATCFltPlan.DestinationWpt.TargetAltitude + 2000;  //for an RNAV approach 2000 ft would be 1x LPV Linear Glidepath Descent.
                                    }
                                }
                                ATCMgr.NewAssignedAltitude = Math.Max(ATCMgr.NewAssignedAltitude, Data.DataMgr.ATCFltPlan.ActiveApproach.NamedWpts.First().TargetAltitude);
                                goto ApproachAltAssigned;
                            }
                        }
                    }
                    // Reached when the approach is vectored or this approach has no named
                    // waypoints. A first waypoint named "(0)TODClimb" is not used as an altitude
                    // source.
                    if (Data.DataMgr.ATCFltPlan.ActiveApproach != null)
                    {
                        if (Data.DataMgr.ATCFltPlan.ActiveApproach.NamedWpts != null) //if no NamedWpts then it is only a visual approach.
                        {
                            if (Data.DataMgr.ATCFltPlan.ActiveApproach.NamedWpts.First().Identifier != "(0)TODClimb")
                            {
                                ATCMgr.NewAssignedAltitude = Math.Max(ATCMgr.NewAssignedAltitude, Data.DataMgr.ATCFltPlan.ActiveApproach.NamedWpts.First().TargetAltitude);
                                goto ApproachAltAssigned;
                            }
                        }
                    }
                    //Needed for cruse altitude assignment prior to handoff from center. In these cases TOD has not yet passed as trigger so this would still be zero even if STAR was assigned, 
                    if (ATCMgr.NewAssignedAltitude == 0)
                    {
                        ATCMgr.NewAssignedAltitude = Data.DataMgr.ATCFltPlan.TODTargetAltitude;
                    }
                ApproachAltAssigned:

                    if (String.IsNullOrEmpty(CurrentExchange.ResponsePhrase))
                    {
                        CurrentExchange.ResponsePhrase = "Roger.";
                        CurrentExchange.DisplayResponsePhrase = "Roger.";
                    }
                    // A zero assignment is seeded 1000 ft above the new value so the test below
                    // passes. Example: new 6000, assigned 0 becomes 7000; 6000 ≤ 8000 and is below
                    // cruise, so 6000 is assigned.
                    if (ATCMgr.AssignedAltitude == 0)
                    {
                        ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude + 1000;//set to higher altitude so that first assignment of an assignment is made during Initial Call in case we passed the merge wpt in a higher sim AC (moving map)
                    }
                    //if plane is descending assign directly.
                    if (ATCMgr.NewAssignedAltitude <= ATCMgr.AssignedAltitude + 1000 && ATCMgr.NewAssignedAltitude < Data.DataMgr.ATCFltPlan.CruiseAltitude)
                    {
                        ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude;
                        CurrentExchange.InitialPhrase += " and I can descend.";
                        CurrentExchange.DisplayPhrase += " and I can descend.";
                        CurrentExchange.ResponsePhrase += " descend and cross.";
                        CurrentExchange.DisplayResponsePhrase += " descend and cross.";
                        // Switching to STARDescent also makes the TOD/IFR descent test above
                        // choose the plain acknowledgement if this branch is reached again.
                        Data.DataMgr.FltStateMgr.State = P2AEnums.FlightState.STARDescent;
                    }
                    else
                    {
                        // The pending value is dropped by copying the current assignment back.
                        // Example: assigned 5000, new 8000 is above 6000, so 5000 stays.
                        ATCMgr.NewAssignedAltitude = ATCMgr.AssignedAltitude;
                        CurrentExchange.InitialPhrase += " and I have you.";
                        CurrentExchange.ResponsePhrase += " and I have you.";    //roger to mean ATC has your position.
                        CurrentExchange.DisplayPhrase += " and I have you.";
                        CurrentExchange.DisplayResponsePhrase += " and I have you.";
                    }
                }
                {
                    // The STAR name, transition and maintain clauses are added only on the first
                    // pass through "Initial1", whichever branch ran above.
                    CurrentExchange.InitialPhrase += STAR.Name + " arrival.";
                    CurrentExchange.ResponsePhrase += STAR.Name + " arrival.";
                    CurrentExchange.DisplayPhrase += STAR.Name + " arrival.";
                    CurrentExchange.DisplayResponsePhrase += STAR.Name + " arrival.";
                }
                if (!String.IsNullOrEmpty(STAR.ActiveTransitionName))
                {

                    CurrentExchange.InitialPhrase += " Via the " + STAR.ActiveTransitionName + " transition.";
                    CurrentExchange.ResponsePhrase += " Via the " + STAR.ActiveTransitionName + " transition.";
                    CurrentExchange.DisplayPhrase += " Via the " + STAR.ActiveTransitionName + " transition.";
                    CurrentExchange.DisplayResponsePhrase += " Via the " + STAR.ActiveTransitionName + " transition.";
                }
                // A lowercase "maintain" continues a sentence that already holds "descend to";
                // otherwise a new sentence starts with "Maintain".
                if (CurrentExchange.InitialPhrase.Contains("descend to"))
                {
                    // Spoken forms use AltitudeSpoken and display forms use AltitudeDisplay, each
                    // given TransitionAltitude.
                    CurrentExchange.InitialPhrase += " maintain " + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude, TransitionAltitude) + ".";
                    CurrentExchange.ResponsePhrase += " maintain " + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude, TransitionAltitude) + ".";
                    CurrentExchange.DisplayPhrase += " maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ".";
                    CurrentExchange.DisplayResponsePhrase += " maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ".";
                }
                else
                {
                    CurrentExchange.InitialPhrase += " Maintain " + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude, TransitionAltitude) + ".";
                    CurrentExchange.ResponsePhrase += " Maintain " + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude, TransitionAltitude) + ".";
                    CurrentExchange.DisplayPhrase += " Maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ".";
                    CurrentExchange.DisplayResponsePhrase += " Maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, TransitionAltitude, true) + ".";
                }

                // The "lower" test is case-sensitive and the "declare emergency" test is not;
                // either match skips the follow-up processing.
                if (!CurrentExchange.InitialPhrase.Contains("lower"))
                {
                    if (!CurrentExchange.InitialPhrase.ToLower().Contains("declare emergency"))
                    {
                        ProcessATCManualReqType1(ref CurrentExchange, true, Arpt, true, false);
                    }
                }
            }


            // These two triggers are added on every call that passes the STAR guard, whether or
            // not "Initial1" was already handled.
            Data.DataMgr.FltStateMgr.ActiveTriggers.Add(P2AEnums.FlightTrigger.ReachedCenterRadius);
            Data.DataMgr.FltStateMgr.ActiveTriggers.Add(P2AEnums.FlightTrigger.ReachedApproachRadius);
            // The second call runs only while "Initial1d1" is absent and "TOD" has not been
            // handled.
            if (!Data.DataMgr.FltStateMgr.LongHandledTriggers.Contains("Initial1d1"))
            {
                if (!Data.DataMgr.FltStateMgr.HandledTriggers.Contains("TOD"))
                {
                    logger.Info("Second call L3 - InitialRequestType1...evaluated inside OnInitialRequestType1");

                    InitialCallType1(ref CurrentExchange);

                    if (!CurrentExchange.InitialPhrase.Contains("lower"))
                    {
                        if (!CurrentExchange.InitialPhrase.ToLower().Contains("declare emergency"))
                        {
                            // Any response that is still empty after InitialCallType1 is filled
                            // with "Roger." before processing.
                            if (String.IsNullOrEmpty(CurrentExchange.ResponsePhrase))
                            {
                                CurrentExchange.ResponsePhrase = "Roger.";
                                CurrentExchange.DisplayResponsePhrase = "Roger.";
                            }
                            // Same call as in the first pass except that the fourth argument is
                            // false.
                            ProcessATCManualReqType1(ref CurrentExchange, true, Arpt, false, false);
                        }
                    }
                }
            }
        }
    }
}
