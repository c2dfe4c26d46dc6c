/*
 * Handles flight-state trigger events for the user aircraft around departure and arrival. These
 * cover takeoff and line-up clearance, sorting a liftoff into VFR or IFR, touchdown, taxi to
 * parking, and the tower hand-off at a hold-short point. Each handler takes the current
 * SpeechExchange by reference. It either appends phrases to it or passes it on to SayIt,
 * SayItWithDelay, GetClearanceFromController or SetATCController. Handlers read and set
 * FltStateMgr.State and use FltStateMgr.LongHandledTriggers as a list of name entries. The landing
 * handler sets _clearedToDepartOnTouchdown, and the later parking handler reads it.
 */
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Utilities;
using static P2ADataLinq.Data.DataMgr;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region Approach State Handling

        /// <summary>
        /// Acts only in one of the three waiting-for-clearance states; in any other state the event
        /// does nothing.
        /// </summary>
        private void txFltStateMgr_AwaitingTakeOffClearanceEvent(ref SpeechExchange spkXch)
        {
            if (new[] { FlightState.WaitingForFinalToClearForTakeoff,
                        FlightState.WaitingForTakeoffClearance,
                        FlightState.WaitingForLineUpPositionClear }.Contains(FltStateMgr.State))
            {
                // The handler's name is listed as long-handled while the clearance is decided and
                // taken off again at the end of the block.
                FltStateMgr.LongHandledTriggers.Add(nameof(txFltStateMgr_AwaitingTakeOffClearanceEvent));
                classLogger.Info(
                    $"{nameof(txFltStateMgr_AwaitingTakeOffClearanceEvent)}: Assigned Runway status Reported...");
                // Final must be clear in both branches. For example, a clear runway with traffic
                // on final fails this test and also the line-up test, so the state drops back to
                // WaitingForLineUpPositionClear.
                if (ATCMgr.AssignedRunway.IsRunwayClear() && ATCMgr.AssignedRunway.IsFinalClear())
                {
                    FltStateMgr.State = FlightState.ClearedForTakeoff;
                    SayIt(_holdShortRunway, ref spkXch);
                }
                else if (ATCMgr.AssignedRunway.IsLineUpPositionClear() && ATCMgr.AssignedRunway.IsFinalClear())
                {
                    FltStateMgr.State = FlightState.ClearedToLineUpAndWait;
                    // The line-up-and-wait reply goes through SayItWithDelay, while the takeoff
                    // clearance above uses SayIt.
                    SayItWithDelay(_holdShortRunway, ref spkXch);
                }
                else
                {
                    FltStateMgr.LongHandledTriggers.Remove(nameof(txFltStateMgr_AwaitingTakeOffClearanceEvent));
                    FltStateMgr.State = FlightState.WaitingForLineUpPositionClear;
                }

                FltStateMgr.LongHandledTriggers.Remove(nameof(txFltStateMgr_AwaitingTakeOffClearanceEvent));
            }
        }

        /// <summary>
        /// Runs in any state and replies with the hold-short phrase.
        /// </summary>
        private void txFltStateMgr_HoldingInPositionEvent(ref SpeechExchange spkXch)
        {
            classLogger.Info($"{nameof(txFltStateMgr_HoldingInPositionEvent)}");
            FltStateMgr.LongHandledTriggers.Add(nameof(txFltStateMgr_HoldingInPositionEvent));
            // Drops every entry whose text contains the awaiting-takeoff handler's name, not only
            // exact matches.
            FltStateMgr.LongHandledTriggers.RemoveAll(m => m.Contains(nameof(txFltStateMgr_AwaitingTakeOffClearanceEvent)));
            SayIt(_holdShortRunway, ref spkXch);
        }


        /// <summary>
        /// Moves to AtTakeoffPoint only from ClearedToLineUpAndWait with a clear runway. Otherwise
        /// the state is unchanged and nothing is said.
        /// </summary>
        private void txFltStateMgr_TakingOff(ref SpeechExchange spkXch)
        {
            classLogger.Info($"{nameof(txFltStateMgr_TakingOff)}");
            if (FltStateMgr.State == FlightState.ClearedToLineUpAndWait)
            {
                if (ATCMgr.AssignedRunway.IsRunwayClear())
                {
                    FltStateMgr.State = FlightState.AtTakeoffPoint;
                    SayIt(null, ref spkXch);
                }
            }
        }

        /// <summary>
        /// Sorts the liftoff only below 300 ft AGL. Without a plan, with a VFR plan, or when
        /// departure, destination or a towered nearest airport is missing, the result is
        /// TakeoffVFR. An IFR plan that passes those checks gives TakeoffIFR, and a plan of any
        /// other type leaves the state as it was.
        /// </summary>
        private void txFltStateMgr_AircraftLiftoffEvent(ref SpeechExchange spkXch)
        {
            if (Data.DataMgr.userAcft.AGLAltitude < 300)
            {
                if (Data.DataMgr.ATCFltPlan == null ||
                    Data.DataMgr.ATCFltPlan.Type == FltPlanType.VFR ||
                    !(Data.DataMgr.ATCFltPlan.DepartureAirport != null &&
                      Data.DataMgr.ATCFltPlan.DestinationAirport != null &&
                      Data.DataMgr.userAcft.NearestAirport.TowerControllers.Count > 0))
                {
                    FltStateMgr.State = FlightState.TakeoffVFR;
                    // A VFR takeoff on a plan with no departure airport gets the nearest airport
                    // filled in as its departure.
                    if (Data.DataMgr.ATCFltPlan != null && Data.DataMgr.ATCFltPlan.DepartureAirport == null)
                        Data.DataMgr.ATCFltPlan.DepartureAirport = Data.DataMgr.userAcft.NearestAirport;
                }
                else if (Data.DataMgr.ATCFltPlan != null)
                    if (Data.DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                        FltStateMgr.State = FlightState.TakeoffIFR;
            }

            // The liftoff trigger is removed at any altitude, even when the state was not changed.
            FltStateMgr.ActiveTriggers.Remove(FlightTrigger.AircraftLiftoff);
        }

        private void txFltStateMgr_LandingEvent(ref SpeechExchange spkXch)
        {
            classLogger.Info($"{nameof(txFltStateMgr_LandingEvent)}");

            // Only a tower-type controller handles landings; with any other controller the handler
            // returns at once.
            if (!ATC.IsEquivalentType(ATCCtlrType.Tower)) return;

            // Picks the airport whose tower status decides the branch below. It is the nearest
            // airport by default, the GPS destination if it is within 15, else the ATC plan
            // destination if that is within 15. For example, with the GPS destination 20 away and
            // the ATC destination 10 away, the ATC destination is used.
            var towerAirport = Data.DataMgr.userAcft.NearestAirport;
            var gpsDestinationNear = false;
            if (Data.DataMgr.GPSFltPlan != null)
            {
                if (Data.DataMgr.GPSFltPlan.DestinationAirport != null)
                {
                    if (Data.DataMgr.userAcft.DistanceTo(Data.DataMgr.GPSFltPlan.DestinationAirport.Position, true) < 15)
                    {
                        towerAirport = Data.DataMgr.GPSFltPlan.DestinationAirport;
                        gpsDestinationNear = true;
                    }
                }
            }

            if (!gpsDestinationNear && Data.DataMgr.ATCFltPlan != null)
            {
                if (Data.DataMgr.ATCFltPlan.DestinationAirport != null)
                {
                    if (Data.DataMgr.userAcft.DistanceTo(Data.DataMgr.ATCFltPlan.DestinationAirport.Position, true) < 15)
                        towerAirport = Data.DataMgr.ATCFltPlan.DestinationAirport;
                }
            }


            // Branch order matters. ClearedToLand is tested first, then an untowered airport or a
            // VFR or pattern state. Touch-and-go returns to the pattern, and a touchdown straight
            // after takeoff ends early.
            if (new[] { FlightState.ClearedToLand }.Contains(FltStateMgr.State))
            {
                FltStateMgr.State = FlightState.LandingRoll;

                // Next(1, 10) draws 1..9, so an even value (2, 4, 6, 8) comes up 4 times in 9;
                // this branch runs on roughly 44% of landings. Each landing draws anew.
                _clearedToDepartOnTouchdown = false;
                if (new Random().Next(1, 10) % 2 == 0)
                {
                    spkXch.InitialPhrase += "Touching down.";
                    // The reply prefixes "N" to the spoken call sign. The flag set below makes the
                    // parking handler skip its taxi clearance request.
                    spkXch.ResponsePhrase = $"N{Data.DataMgr.userAcft.SpokenCallSign}, Cleared to depart, report airborne.";
                    spkXch.DisplayPhrase += "Touching down.";
                    spkXch.DisplayResponsePhrase = $"N{Data.DataMgr.userAcft.SpokenCallSign}, Cleared to depart, report airborne.";
                    _clearedToDepartOnTouchdown = true;
                }
            }
            else if (towerAirport.TowerControllers.Count == 0 || new[] { FlightState.EnRouteVFR, FlightState.TakeoffVFR, FlightState.DepartureVFR, FlightState.VFRArrival, FlightState.LandingPattern }.Contains(FltStateMgr.State))
                FltStateMgr.State = FlightState.LandingRoll;

            else if (FltStateMgr.State == FlightState.ClearedTouchAndGo)
                FltStateMgr.State = FlightState.LandingPattern;

            else if (FltStateMgr.State == FlightState.TakeoffIFR || FltStateMgr.State == FlightState.TakeoffVFR)
            {
                // Returning here skips the wrong-runway check, the runway assignment and the
                // traffic-alert reset below.
                FltStateMgr.State = FlightState.LandingRoll;
                LandingIntention = "";
                return;
            }

            if (ATCMgr.AssignedRunway != null)
            {
                // Counts as a wrong landing only when the position is neither over nor near the
                // assigned runway. The runway actually used is taken as the nearest one at the
                // assigned runway's airport.
                if (!ATCMgr.AssignedRunway.PositionOverRunway(Data.DataMgr.userAcft.Position))
                {
                    if (!ATCMgr.AssignedRunway.PositionNearRunway(Data.DataMgr.userAcft.Position))
                    {
                        _wrongLandingRunway = Data.DataMgr.userAcft.NearestRunway(ATCMgr.AssignedRunway._Airport);
                        spkXch.InitialPhrase += "  You landed on the wrong runway.";
                        spkXch.DisplayPhrase += "  You landed on the wrong runway.";
                    }
                }
            }

            // When no runway was assigned, the wrong-runway check above was skipped, and the
            // nearest runway is assigned afterwards.
            if (ATCMgr.AssignedRunway == null) ATCMgr.AssignedRunway = Data.DataMgr.userAcft.NearestRunway(null);
            ATCMgr.KillTrafficAlerts = false;
            LandingIntention = "";
        }


        /// <summary>
        /// Clears every AircraftOnGroundArrivalAirport trigger first, then chooses the airport with
        /// the same 15-distance rules as the landing handler.
        /// </summary>
        private void txFltStateMgr_ArrivingAtParkingEvent(ref SpeechExchange spkXch)
        {
            FltStateMgr.ActiveTriggers.RemoveAll(m => m == FlightTrigger.AircraftOnGroundArrivalAirport);


            var towerAirport = Data.DataMgr.userAcft.NearestAirport;
            var gpsDestinationNear = false;
            if (Data.DataMgr.GPSFltPlan != null)
            {
                if (Data.DataMgr.GPSFltPlan.DestinationAirport != null)
                {
                    if (Data.DataMgr.userAcft.DistanceTo(Data.DataMgr.GPSFltPlan.DestinationAirport.Position, true) < 15)
                    {
                        towerAirport = Data.DataMgr.GPSFltPlan.DestinationAirport;
                        gpsDestinationNear = true;
                    }
                }
            }

            if (!gpsDestinationNear && Data.DataMgr.ATCFltPlan != null)
            {
                if (Data.DataMgr.ATCFltPlan.DestinationAirport != null)
                {
                    if (Data.DataMgr.userAcft.DistanceTo(Data.DataMgr.ATCFltPlan.DestinationAirport.Position, true) < 15)
                        towerAirport = Data.DataMgr.ATCFltPlan.DestinationAirport;
                }
            }

            if (towerAirport == null) return;

            // At an untowered airport, taxi goes on unmonitored and no clearance is asked for.
            if (towerAirport.TowerControllers.Count == 0)
            {
                FltStateMgr.State = FlightState.TaxiUnmonitored;
                return;
            }

            const string skipTaxiKey = "Skip Taxi";

            // Asks the controller for a clearance only when no depart-on-touchdown clearance was
            // given at landing; otherwise nothing is added to the exchange.
            if (!_clearedToDepartOnTouchdown)
            {
                FltStateMgr.LongHandledTriggers.Add(skipTaxiKey);
                GetClearanceFromController(null, ref spkXch);
            }
        }


        #endregion

        #region "Local Controller Functions"

        /// <summary>
        /// Acts only on a VOR approach, using the approach's airport. At a towered airport with a
        /// non-tower controller, it assigns the tower and switches to it; if that assignment fails,
        /// nothing is said. Without tower controllers, contact and position-report phrases are
        /// appended to the exchange.
        /// </summary>
        private void txFltStateMgr_ArrivedAtHoldShortEvent(ref SpeechExchange spkXch)
        {
            if (!ATCMgr.AssignedApproach.isEquivalentType(ApproachType.VOR)) return;
            var towerAirport = ATCMgr.AssignedApproach._Airport;

            if (towerAirport.TowerControllers.Count > 0)
            {
                if (!ATCMgr.AssignedController.IsTower)
                    if (ATCMgr.AssignTowerController(towerAirport))
                    {
                        SetATCController(ATCMgr.AssignedController, ref spkXch, false,  true);
                        return;
                    }
            }
            else
            {
                // there are no tower controllers for this airport
                SpeechHelper.AddContactCtlr(ref spkXch, false);
                SpeechHelper.AddPositionReport(ref spkXch, towerAirport);
            } 
        }


        #endregion
    }
}
