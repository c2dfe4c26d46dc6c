/*
 * Handles runway crossings and arrival at the departure runway within a spoken exchange between
 * the pilot and the simulated controller. Each method adds spoken and displayed phrases to the
 * SpeechExchange passed by reference and moves the shared flight state in FltStateMgr.
 * RequestRunwayCrossing picks which end of the held runway to use and checks AI traffic near it,
 * on it and on final. It then clears the crossing, sends the aircraft onto the runway, or issues a
 * hold-short, and records the runway in FltStateMgr.RunwayToCross. CheckRunwayCross acts on that
 * stored runway, and ClearToCross sets it back to null and drops the passed hold point.
 */
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using System;
using System.Linq;
using System.Speech.Recognition;
using System.Speech.Synthesis;
using System.Windows;
using System.Windows.Forms;
using P2ADataLinq.DataModel;
using static P2ADataLinq.Data.DataMgr;
using P2ADataLinq.Data;


namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Re-checks a pending crossing held in FltStateMgr.RunwayToCross; with no pending runway
        /// it returns without touching the exchange.
        /// </summary>
        private void CheckRunwayCross(ref SpeechExchange exch)
        {
            if (FltStateMgr.RunwayToCross == null)
            {
                return;
            }
            var nextHoldPt = userAcft.NextHoldPoint;
            if (nextHoldPt != null)
            {
                // When the next hold point is on either end of the runway being crossed and it is
                // the only hold point left, nothing is said and the state is kept.
                if (nextHoldPt.RunwayName == FltStateMgr.RunwayToCross.Name || nextHoldPt.RunwayName == FltStateMgr.RunwayToCross.OppositeRunway.Name)
                {
                    if (userAcft.ComingHoldPoints.Count == 1) return;
                }
            }
            // Traffic on final is checked first: the pilot is told to hold, the "TRUCK" trigger is
            // recorded, and the state becomes NumberOneToCross before any clearance is considered.
            if (!(FltStateMgr.RunwayToCross.IsFinalClear()))
            {
                FltStateMgr.LongHandledTriggers.Add("TRUCK");
                exch.InitialPhrase += " Plane on final. Cannot cross " + FltStateMgr.RunwayToCross.SpokenName + ".";
                exch.ResponsePhrase = "Not clear to cross " + FltStateMgr.RunwayToCross.SpokenName + ".";
                exch.DisplayPhrase += " Plane on final. Cannot cross " + FltStateMgr.RunwayToCross.RwyName;
                exch.DisplayResponsePhrase = "Not clear to cross " + FltStateMgr.RunwayToCross.RwyName;
                PowerSound();
                DataMgr.FltStateMgr.State = P2AEnums.FlightState.NumberOneToCross;
                return;
            }

            // With a hold point ahead and any route path ending at a hold point, the crossing is
            // granted only if the runway is clear; otherwise the state becomes
            // WaitingToTaxiOnRunway with no phrase. Without them, a runway that passes
            // IsRunwayClearToCross gets a taxi-onto instruction, and if neither branch applies
            // nothing changes.
            if ((nextHoldPt != null) && userAcft.TaxiRoute.Paths.Any(x => x.EndPoint.HoldPoint != null))
            {
                if (FltStateMgr.RunwayToCross.IsRunwayClear())
                {
                    ClearToCross(FltStateMgr.RunwayToCross, ref exch);
                }
                else
                {
                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.WaitingToTaxiOnRunway;
                }
            }
            else if (FltStateMgr.RunwayToCross.IsRunwayClearToCross())
            {
                TaxiedOnToRunway(FltStateMgr.RunwayToCross, ref exch);
            }
        }

        /// <summary>
        /// Tells the pilot that final traffic blocks the crossing and moves to
        /// WaitingForFinalToClearForTaxi.
        /// </summary>
        private void CantCrossRunway(DataModel.Runway runwayHolding, SpeechInteraction interaction, ref SpeechExchange exch)
        {
            exch.InitialPhrase += " Traffic on final for " + runwayHolding.SpokenName + "; cannot cross.";
            exch.ResponsePhrase = "Not clear to cross " + runwayHolding.SpokenName + ".";
            exch.DisplayPhrase += " Traffic on final for " + runwayHolding.RwyName + "; cannot cross.";
            exch.DisplayResponsePhrase = "Not clear to cross " + runwayHolding.RwyName;
            // The Contains check keeps "RunwayNotClear" recorded once. AskIfRunwayCleared reads
            // the same trigger to stay silent instead of repeating its not-clear phrase.
            if (!FltStateMgr.LongHandledTriggers.Contains("RunwayNotClear"))
            {
                FltStateMgr.LongHandledTriggers.Add("RunwayNotClear");
            }
            DataMgr.FltStateMgr.State = P2AEnums.FlightState.WaitingForFinalToClearForTaxi;
        }

        /// <summary>
        /// Grants the crossing, announces it through SayCrossed, and empties RunwayToCross so
        /// CheckRunwayCross has nothing left to act on.
        /// </summary>
        private void ClearToCross(DataModel.Runway runwayHolding, ref SpeechExchange exch)
        {
            exch.InitialPhrase += " Yes, cross " + runwayHolding.SpokenName + ".";
            exch.ResponsePhrase = "Cross " + runwayHolding.SpokenName + ".";
            exch.DisplayPhrase += " Yes, cross " + runwayHolding.RwyName;
            exch.DisplayResponsePhrase = "Cross " + runwayHolding.RwyName;
            SayCrossed("Runway", runwayHolding.SpokenName);
            FltStateMgr.RunwayToCross = null;

            // NextHoldPoint is read without a null check. The calls in this document reach this
            // method only after confirming a non-null next hold point.
            if (runwayHolding.Name == userAcft.NextHoldPoint.RunwayName || (runwayHolding.OppositeRunway != null && runwayHolding.OppositeRunway.Name == userAcft.NextHoldPoint.RunwayName))
            {
                // The hold point is removed when it names either end of this runway.
                userAcft.RemoveNextHoldPoint();
            }
            if (userAcft.TaxiRoute != null)
            {
                // The route destination type is compared in two casings. A route ending at a
                // runway gives TaxiOut; any other destination, or no route at all, gives TaxiIn.
                if (userAcft.TaxiRoute.ToLocationType == "RUNWAY" || userAcft.TaxiRoute.ToLocationType == "Runway")
                {
                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.TaxiOut;
                }
                else
                {
                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.TaxiIn;
                }
            }
            else
            {
                DataMgr.FltStateMgr.State = P2AEnums.FlightState.TaxiIn;
            }
        }

        /// <summary>
        /// Gives a taxi-onto-runway instruction rather than a crossing clearance. It keeps the
        /// runway in RunwayToCross and sets WaitingToCrossRunway, leaving the runway pending for
        /// CheckRunwayCross.
        /// </summary>
        private void TaxiedOnToRunway(DataModel.Runway runwayHolding, ref SpeechExchange exch)
        {
            exch.InitialPhrase += " Taxi " + runwayHolding.SpokenName + ".";
            exch.ResponsePhrase = "Taxi " + runwayHolding.SpokenName + ".";
            exch.DisplayPhrase += " Taxi " + runwayHolding.RwyName;
            exch.DisplayResponsePhrase = "Taxi " + runwayHolding.RwyName;
            FltStateMgr.RunwayToCross = runwayHolding;
            DataMgr.FltStateMgr.State = P2AEnums.FlightState.WaitingToCrossRunway;
        }

        private void RequestRunwayCrossing(ref SpeechExchange exch)
        {
            // Earlier readbacks are cleared before any branch adds phrases to this exchange.
            ClearReadbacks();
            logger.Info("Running RequestRunwayCrossing.");
            var nextHoldPt = userAcft.NextHoldPoint;
            if (nextHoldPt != null)
            {
                logger.Info("userAcft.NextHoldPoint is " + nextHoldPt.RunwayName);
               
                // When the next hold point is on either end of the assigned runway and is the last
                // one, the request is ignored.
                if (ATCMgr.AssignedRunway != null)
                {
                    if ((nextHoldPt.RunwayName == ATCMgr.AssignedRunway.Name || nextHoldPt.RunwayName == ATCMgr.AssignedRunway.OppositeRunway.Name) && userAcft.ComingHoldPoints.Count == 1)
                    {
                        return;
                    }
                }
                // The aircraft must be within 0.08 of the hold point or of the runway edge. For
                // example, 0.2 from the hold point and 0.1 from the edge returns here. If the hold
                // point has no runway, the lifted comparison is false and the method does not
                // return.
                if (userAcft.DistanceToNextHoldPoint > 0.08)
                {
                    if(userAcft.NextHoldPoint.Runway?.DistanceFromRunwayEdgeNM(userAcft.Position) > 0.08)
                    {
                        return;
                    }
                }

                // Near the hold (say 0.05 away), a route with any path ending at a hold point gets
                // a hold-short instruction and stops here.
                if (userAcft.DistanceToNextHoldPoint < 0.08 || userAcft.NextHoldPoint.Runway?.DistanceFromRunwayEdgeNM(userAcft.Position) < 0.08)
                {
                    if (userAcft.TaxiRoute.Paths.Any(x => x.EndPoint.HoldPoint != null))
                    {
                        HoldShortOfRunway(nextHoldPt.Runway, ref exch);
                        return;
                    }
                }
                var hldRwy = nextHoldPt.Runway;
                
                // A hold point with no runway is removed silently so the next request looks at the
                // following one.
                if (hldRwy == null)
                {
                    userAcft.RemoveNextHoldPoint();
                    return;
                }
                else
                {
                    if (ATCMgr.AssignedRunway != null)
                    {
                        // Switches to the opposite end when that end is among the active runway
                        // pairs of the assigned runway.
                        if (Airport.GetActiveRunwayPairs(Airport._Runways, ATCMgr.AssignedRunway).Contains(hldRwy.OppositeRunway))
                        {
                            hldRwy = hldRwy.OppositeRunway;
                        }
                    }
                    // The end whose Position is nearer the aircraft wins, even over the previous
                    // step. For example, ends 0.9 and 0.3 away select the 0.3 one.
                    if (hldRwy.Position.DistanceTo(userAcft.Position) > hldRwy.OppositeRunway.Position.DistanceTo(userAcft.Position))
                    {
                        hldRwy = hldRwy.OppositeRunway;
                    }
                    if (hldRwy != null)
                    {
                        // Any traffic near the runway stops a clearance; only the hold-short
                        // phrase below may follow.
                        var traffic = DataMgr.AITrafficMgr.TrafficNearRunway(hldRwy);
                        if (traffic.Count > 0)
                        {
                            // Only a nearest inbound numbered above 1 produces a hold-short
                            // instruction. With a number of 1 or less, no phrase is set and the state
                            // does not change.
                            int trafficNumber = TrafficNearNumber(traffic);
                            if (trafficNumber > 1)
                            {
                                exch.InitialPhrase += " Hold short of number " + trafficNumber.ToString() + " traffic, " + hldRwy.SpokenName + ".";
                                exch.ResponsePhrase = "Holding short of number " + trafficNumber.ToString() + " traffic, " + hldRwy.SpokenName + ".";
                                exch.DisplayPhrase += " Hold short of number " + trafficNumber.ToString() + " traffic, " + hldRwy.RwyName;
                                exch.DisplayResponsePhrase = "Holding short of number " + trafficNumber.ToString() + " traffic, " + hldRwy.RwyName;
                                FltStateMgr.RunwayToCross = hldRwy;
                                DataMgr.FltStateMgr.State = P2AEnums.FlightState.WaitingForNumberOneToCross;
                            }
                        }
                        else
                        {
                            if (hldRwy.OppositeRunway != null)
                            {
                                // The nearer end is chosen again here, this time with the
                                // aircraft's own DistanceTo call.
                                if (userAcft.DistanceTo(hldRwy.Position, true) > userAcft.DistanceTo(hldRwy.OppositeRunway.Position, true))
                                {
                                    hldRwy = hldRwy.OppositeRunway;
                                }
                            }
                            // RunwayToCross is stored before traffic is checked. ClearToCross
                            // clears it again, while TaxiedOnToRunway leaves it pending.
                            FltStateMgr.RunwayToCross = hldRwy;

                            DataMgr.AITrafficMgr.UpdateAITrafficOnRunway(hldRwy);
                            // The runway counts as clear when nothing is on it or every aircraft
                            // on it is of type "Sailplane".
                            if (DataMgr.AITrafficMgr.AITrafficOnRunway.Count == 0 || DataMgr.AITrafficMgr.AITrafficOnRunway.All(acft => acft.AircraftType.Equals("Sailplane")))
                            {
                                DataMgr.AITrafficMgr.UpdateAITrafficOnFinal(hldRwy);
                                // The crossing is cleared when final is empty or its first listed
                                // aircraft is beyond 2.0. First at 2.5 gives a clearance; first at
                                // 1.5 sends the aircraft onto the runway to wait instead.
                                if (DataMgr.AITrafficMgr.AITrafficOnFinal.Count == 0 || DataMgr.AITrafficMgr.AITrafficOnFinal.First().Distance > 2.0)
                                {
                                    ClearToCross(hldRwy, ref exch);
                                }
                                else
                                {
                                    TaxiedOnToRunway(hldRwy, ref exch);
                                }
                            }
                            else
                            {
                                TaxiedOnToRunway(hldRwy, ref exch);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Ignored once takeoff clearance is given, so a late arrival report cannot reset the
        /// state.
        /// </summary>
        private void NotifyArrived(ref SpeechExchange exch)
        {
            logger.Info("Running NotifyArrived.");
            if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.ClearedForTakeoff)
            {
                return;
            }
            // The departure airport defaults to the nearest one. A GPS plan's departure airport
            // within 15 takes precedence. The ATC plan's airport is tried only when that GPS test
            // fails.
            var depApt = userAcft.NearestAirport;
            if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && userAcft.DistanceTo(DataMgr.GPSFltPlan.DepartureAirport.Position, true) < 15)
            {
                depApt = DataMgr.GPSFltPlan.DepartureAirport;
            }
            else if (DataMgr.ATCFltPlan != null)
            {
                if (DataMgr.ATCFltPlan.DepartureAirport != null)
                {
                    if (userAcft.DistanceTo(DataMgr.ATCFltPlan.DepartureAirport.Position, true) < 15)
                    {
                        depApt = DataMgr.ATCFltPlan.DepartureAirport;
                    }
                }
            }
            // AtDepartureRunway is set before any handoff. The VFR branch below may overwrite it
            // with TakeoffVFR.
            DataMgr.FltStateMgr.State = P2AEnums.FlightState.AtDepartureRunway;
            if (!ControllerIsTower())
            {
                // One salutation is drawn so the spoken and displayed contact phrases match.
                string saludo = SpeechGenerator.SpokenRandomSalutation();
                // If a tower controller can be assigned for the departure airport, the handoff
                // goes there first.
                if (ATCMgr.AssignTowerController(depApt))
                {
                    SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                }
                else if (ControllerIsGround())
                {
                    // With an IFR GPS plan, a departure controller is tried, then a center
                    // controller. A handoff is made only when the assigned controller's type
                    // differs from the current one.
                    if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.Type == P2AEnums.FltPlanType.IFR)
                    {
                        var ctrAssigned = ATCMgr.AssignDepartureController(depApt);
                        if (!ctrAssigned)
                        {
                            ctrAssigned = ATCMgr.AssignCenterController(depApt);
                        }

                        if (ATCMgr.AssignedController != null)
                        {
                            if (ATC._Type != ATCMgr.AssignedController._Type)
                            {
                                SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                                exch.InitialPhrase += " Contact " + saludo;
                                exch.DisplayPhrase += " Contact " + saludo;
                            }
                        }
                    }
                    else
                    {
                        // Without an IFR GPS plan, the pilot is told to contact tower, the
                        // assigned controller is cleared, and the state becomes TakeoffVFR.
                        exch.InitialPhrase += " " + saludo + "  Contact Tower.";
                        exch.ResponsePhrase = "Contacting Tower.  " + SpeechGenerator.SpokenRandomSalutation(true);
                        exch.DisplayPhrase += " " + saludo + "  Contact Tower.";
                        exch.DisplayResponsePhrase = "Contacting Tower.  " + SpeechGenerator.SpokenRandomSalutation(true);
                        ATCMgr.AssignedController = null;
                        DataMgr.FltStateMgr.State = P2AEnums.FlightState.TakeoffVFR;
                    }
                }
            }
            else
            {
                // When already talking to tower, the reply is line up and wait, and the state
                // stays AtDepartureRunway.
                exch.InitialPhrase += " Ready to Depart.";
                exch.ResponsePhrase = "Line up and Wait.";
                exch.DisplayPhrase += " Ready to Depart.";
                exch.DisplayResponsePhrase = "Line up and Wait.";
            }
        }

        /// <summary>
        /// Answers the pilot asking whether the runway is clear. Once the aircraft is cleared to
        /// line up or take off, or while no runway is assigned, the question is ignored.
        /// </summary>
        private void AskIfRunwayCleared(ref SpeechExchange exch)
        {
            var prev = new[]
            {
                P2AEnums.FlightState.ClearedForTakeoff, P2AEnums.FlightState.TakeoffIFR, P2AEnums.FlightState.TakeoffVFR, P2AEnums.FlightState.ClearedToLineUpAndWait
            };
            if (prev.Contains(DataMgr.FltStateMgr.State) || ATCMgr.AssignedRunway == null)
            {
                return;
            }
            // "IsRwyClear" is added on every accepted question, with no duplicate check.
            DataMgr.FltStateMgr.LongHandledTriggers.Add("IsRwyClear");
            // A clear final gives ClearedToLineUpAndWait, so a later question is ignored by the
            // state list above.
            if (ATCMgr.AssignedRunway.IsFinalClear(1))
            {
                DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedToLineUpAndWait;
                SuccessSound(_ClearedToCross, ref exch);
            }
            else if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("RunwayNotClear"))
            {
                // Spoken only while "RunwayNotClear" is unrecorded. The trigger is recorded here,
                // and the state becomes NumberOneForDeparture, so repeated questions get no reply.
                exch.InitialPhrase += " Plane on final. Cannot cross " + ATCMgr.AssignedRunway.SpokenName + ".";
                exch.ResponsePhrase = "Not clear to cross " + ATCMgr.AssignedRunway.SpokenName + ".";
                exch.DisplayPhrase += " Plane on final. Cannot cross " + ATCMgr.AssignedRunway.RwyName;
                exch.DisplayResponsePhrase = "Not clear to cross " + ATCMgr.AssignedRunway.RwyName;
                PowerSound();
                DataMgr.FltStateMgr.LongHandledTriggers.Add("RunwayNotClear");
                DataMgr.FltStateMgr.State = P2AEnums.FlightState.NumberOneForDeparture;
            }
        }
    }
}
