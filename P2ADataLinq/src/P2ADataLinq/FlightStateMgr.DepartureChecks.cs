/*
 * Decides, on each call, whether the user aircraft has reached a departure milestone, and if so
 * sends the matching flight trigger to the active channel's controller through
 * RespondToFlightTrigger. The milestones run from the ground to the climb: a crossing-runway hold
 * point, the departure runway, the tower radius, a SID manual termination, the departure radius,
 * the hand-off to a center controller and the next climb altitude. The checks share the
 * HandledTriggers and LongHandledTriggers string sets, which are keyed by trigger name. Some of
 * them also fill SecondsToTrigger with a countdown to their trigger. Private flags such as
 * _checkingDepartureRunway stop a check from running again while it is already running, and each
 * check clears its flag on exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;

namespace P2ADataLinq
{
    public partial class FlightStateMgr
    {
        /// <summary>
        /// Fires ArrivedAtCrossRunwayHoldPt when the aircraft is within 0.075 of its next hold
        /// point and that hold point has not already been reported. Every outcome returns, and any
        /// exception is swallowed without a trigger.
        /// </summary>
        public void CheckArrivedAtCrossRunwayHoldPt()
        {
            try
            {
                // With no next hold point there is nothing to measure against. A handled-trigger
                // entry for this name also blocks the check.
                if (Data.DataMgr.userAcft.NextHoldPoint == null ||
                    DataMgr.FltStateMgr.HandledTriggers.Contains("ArrivedAtCrossRunwayHoldPt"))
                    return;

                // The guard flag stops a second call from running the check while one is in
                // progress, and the finally block always clears it.
                if (_checkingCrossRunwayHoldPt)
                    return;

                _checkingCrossRunwayHoldPt = true;

                if (Data.DataMgr.userAcft.DistanceToNextHoldPoint < 0.075)
                {
                    // LastRunwayHoldPt remembers the hold point already announced, so staying near
                    // the same point over many calls triggers the controller only once.
                    if (LastRunwayHoldPt != Data.DataMgr.userAcft.NextHoldPoint)
                    {
                        // The point counts as a runway crossing in three cases. The first is when
                        // more hold points follow it. The second is when taxiing in with one hold
                        // point left. The third is when its runway differs from the assigned
                        // runway, with null names compared as empty strings. For example, while
                        // taxiing out with a single remaining hold point on the assigned runway,
                        // none of the cases hold, and CheckArriveAtDepartureRunway handles that
                        // point instead.
                        if(Data.DataMgr.userAcft.ComingHoldPoints.Count > 1 || 
                            (State == P2AEnums.FlightState.TaxiIn && 
                            Data.DataMgr.userAcft.ComingHoldPoints.Count == 1) ||
                            (ATCMgr.AssignedRunway != null &&
                            (Data.DataMgr.userAcft.NextHoldPoint.Runway.Name ?? "") != 
                            (ATCMgr.AssignedRunway.Name ?? "")))
                        {
                            // The point is recorded before the controller is called, so a response
                            // that raises an exception still leaves the point marked as announced.
                            LastRunwayHoldPt = Data.DataMgr.userAcft.NextHoldPoint;
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(
                                P2AEnums.FlightTrigger.ArrivedAtCrossRunwayHoldPt);

                            _checkingCrossRunwayHoldPt = false;
                        }
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                _checkingCrossRunwayHoldPt = false;
            }
        }

        #region Departure Runway Reached

        /// <summary>
        /// Once set, this stops CheckArriveAtDepartureRunway from testing again. It is set together
        /// with the AtDepartureRunway state.
        /// </summary>
        public bool DepartureRunwayReached { get; set; }

        /// <summary>
        /// Only during TaxiOut, and only until the runway has been reached, it tries three ways to
        /// detect arrival at the assigned runway. In each, success sets DepartureRunwayReached,
        /// moves State to AtDepartureRunway and raises ArriveAtDepartureRunway.
        /// </summary>
        public void CheckArriveAtDepartureRunway()
        {
            try
            {
                // A pending crossing-runway hold point takes priority, so arrival at the departure
                // runway is not judged while that name is in HandledTriggers.
                if (DataMgr.FltStateMgr.HandledTriggers.Contains("ArrivedAtCrossRunwayHoldPt"))
                    return;

                if (State == P2AEnums.FlightState.TaxiOut)
                {
                    if (!this.DepartureRunwayReached)
                    {
                        if (_checkingDepartureRunway)
                            return;

                        _checkingDepartureRunway = true;

                        // First way: exactly one hold point remains, it is the next one, and the
                        // aircraft is within 0.15 of the assigned runway.
                        if (Data.DataMgr.userAcft.ComingHoldPoints.Count == 1)
                        {
                            if (Data.DataMgr.userAcft.ComingHoldPoints.Last() == Data.DataMgr.userAcft.NextHoldPoint)
                            {
                                if (DataMgr.userAcft.NearRunway(ATCMgr.AssignedRunway, 0.15))
                                {
                                    // Any one of three distance tests counts as arrival. The first
                                    // is being under 0.05 from the hold point. The second is being
                                    // under 0.1 from it and under 0.25 from the takeoff position.
                                    // The third is being within 0.06 of the runway, more than 0.15
                                    // from the takeoff position, and under 0.1 from the last hold
                                    // point. For example, a hold-point distance of 0.08 with a
                                    // takeoff-position distance of 0.2 passes the second test.
                                    if (Data.DataMgr.userAcft.DistanceToNextHoldPoint < 0.05 ||
                                        (Data.DataMgr.userAcft.DistanceToNextHoldPoint < 0.1 &&
                                        Data.DataMgr.userAcft.NearRunway(ATCMgr.AssignedRunway, 0.15) &&
                                        Data.DataMgr.userAcft.Position.DistanceTo(
                                        ATCMgr.AssignedRunway.TakeoffPosition) < 0.25) || 
                                        (Data.DataMgr.userAcft.NearRunway(ATCMgr.AssignedRunway, 0.06) &&
                                        Data.DataMgr.userAcft.Position.DistanceTo(
                                        ATCMgr.AssignedRunway.TakeoffPosition) > 0.15 &&
                                        Data.DataMgr.userAcft.DistanceToLastHoldPoint < 0.1))
                                    {
                                        DepartureRunwayReached = true;
                                        State = P2AEnums.FlightState.AtDepartureRunway;

                                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(
                                            P2AEnums.FlightTrigger.ArriveAtDepartureRunway);

                                        _checkingDepartureRunway = false;
                                    }

                                    // Reached whenever the aircraft is at the final hold point
                                    // near the runway, even if the distance tests fail. This
                                    // return keeps the later, looser tests from firing before the
                                    // hold point itself is reached.
                                    return;
                                }
                            }
                        }

                        // Second way, used when there is no taxi route: being near the takeoff
                        // position, or within 0.06 of the runway and under 0.15 from the takeoff
                        // position.
                        if (Data.DataMgr.userAcft.TaxiRoute == null)
                        {
                            if(Data.DataMgr.userAcft.NearTakeoffPosition(ATCMgr.AssignedRunway) ||
                                (Data.DataMgr.userAcft.NearRunway(ATCMgr.AssignedRunway, 0.06) &&
                                Data.DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.TakeoffPosition) < 0.15))
                            {
                                DepartureRunwayReached = true;
                                State = P2AEnums.FlightState.AtDepartureRunway;

                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(
                                    P2AEnums.FlightTrigger.ArriveAtDepartureRunway);

                                _checkingDepartureRunway = false;
                                return;
                            }
                        }

                        // Third way, which needs a taxi route. If the route has no hold points,
                        // being near the takeoff position is enough. If it has hold points, fewer
                        // than two must remain, and the aircraft must be near the takeoff position
                        // or within 0.15 of the runway and near the last taxi point.
                        if ((Data.DataMgr.userAcft.NearTakeoffPosition(ATCMgr.AssignedRunway) &&
                            (Data.DataMgr.userAcft.TaxiRoute != null && 
                            Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Count == 0)) ||
                            (Data.DataMgr.userAcft.TaxiRoute != null &&
                            Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Count > 0 &&
                            Data.DataMgr.userAcft.ComingHoldPoints.Count < 2 &&
                            (Data.DataMgr.userAcft.NearTakeoffPosition(ATCMgr.AssignedRunway) ||
                            (Data.DataMgr.userAcft.NearRunway(ATCMgr.AssignedRunway, 0.15) &&
                            Data.DataMgr.userAcft.NearLastTaxiPoint))))
                        {
                            DepartureRunwayReached = true;
                            State = P2AEnums.FlightState.AtDepartureRunway;

                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(
                                P2AEnums.FlightTrigger.ArriveAtDepartureRunway);

                            _checkingDepartureRunway = false;
                        }
                    }
                }

                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                _checkingDepartureRunway = false;
            }
        }

        #endregion

        #region Tower Radius

        /// <summary>
        /// Fires ReachedTowerRadius once the airborne aircraft has left the tower's area around the
        /// reference airport. While the aircraft is still inside, it stores a countdown in
        /// SecondsToTrigger. It does nothing once the trigger is in LongHandledTriggers.
        /// </summary>
        public void CheckReachedTowerRadius()
        {
            if(LongHandledTriggers.Contains(P2AEnums.FlightTrigger.ReachedTowerRadius.ToString()))
            {
                return;
            }

            try
            {
                // The HandledTriggers entry added below acts as a per-call marker. The finally
                // block removes it whether the method returns or throws, so the entry lasts only
                // for the current check.
                if (!HandledTriggers.Contains(P2AEnums.FlightTrigger.ReachedTowerRadius.ToString()))
                {
                    // On the ground the countdown is parked at float.MaxValue, so no tower-radius
                    // event looks imminent.
                    if (!Data.DataMgr.userAcft.OnGround)
                    {
                        HandledTriggers.Add(P2AEnums.FlightTrigger.ReachedTowerRadius.ToString());

                        // The reference airport is chosen once a flight and kept, in priority order: the
                        // assigned tower's airport, the ATC plan's departure, the GPS plan's
                        // departure, then the nearest airport.
                        if (_changePublishedAirport == null)
                        {
                            if (ATCMgr.AssignedController != null &&
                                ATCMgr.GetControllerEquivalentTypes(
                                P2AEnums.ATCCtlrType.Tower).Contains(ATCMgr.AssignedController._Type))
                            {
                                _changePublishedAirport = ATCMgr.AssignedController.Airport;
                            }
                            else if (Data.DataMgr.ATCFltPlan != null &&
                                Data.DataMgr.ATCFltPlan.DepartureAirport != null)
                            {
                                _changePublishedAirport = Data.DataMgr.ATCFltPlan.DepartureAirport;
                            }
                            else if (Data.DataMgr.GPSFltPlan != null &&
                                Data.DataMgr.GPSFltPlan.DepartureAirport != null)
                            {
                                _changePublishedAirport = Data.DataMgr.GPSFltPlan.DepartureAirport;
                            }
                            else
                            {
                                _changePublishedAirport = Data.DataMgr.userAcft.NearestAirport;
                            }
                        }

                        double distFromAirport =
                            Data.DataMgr.userAcft.DistanceToAirport(_changePublishedAirport);

                        // Inside means within TowerRadius of the airport and below the airport
                        // elevation plus TowerAltitude. The aircraft leaves the area when either
                        // limit is crossed.
                        if (ATCMgr.TowerRadius > distFromAirport &&
                            (float)Data.DataMgr.userAcft.IndicatedAltitude <
                            _changePublishedAirport.Elevation + ATCMgr.TowerAltitude)
                        {
                            // The two estimates are the seconds to cover the remaining radius and
                            // the seconds to reach the ceiling altitude. The smaller one wins
                            // because crossing either limit ends the tower area. For example, with
                            // a radius of 5 and a distance of 3, the distance estimate is
                            // SecondsToDistanceNM(2). If that gives 90 s and the altitude estimate
                            // gives 60 s, the countdown is 60.
                            double towerDistSec = Data.DataMgr.userAcft.SecondsToDistanceNM(
                                (float)(ATCMgr.TowerRadius - distFromAirport));

                            double towerAltSec =
                                Data.DataMgr.userAcft.SecondsToAltitude((int)
                                (_changePublishedAirport.Elevation + ATCMgr.TowerAltitude));

                            SecondsToTrigger[P2AEnums.FlightTrigger.ReachedTowerRadius] =
                                (float)Math.Min(towerAltSec, towerDistSec);
                        }
                        else
                        {
                            // Outside the area, the countdown is cleared and the controller is
                            // told at once.
                            SecondsToTrigger[P2AEnums.FlightTrigger.ReachedTowerRadius] = float.MaxValue;
                            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(
                                P2AEnums.FlightTrigger.ReachedTowerRadius);
                        }
                    }
                    else
                    {
                        SecondsToTrigger[P2AEnums.FlightTrigger.ReachedTowerRadius] = float.MaxValue;
                    }
                }
                else
                {
                    SecondsToTrigger[P2AEnums.FlightTrigger.ReachedTowerRadius] = float.MaxValue;
                }

                return;
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                bool removed =
                    HandledTriggers.Remove(P2AEnums.FlightTrigger.ReachedTowerRadius.ToString());
            }
        }

        #endregion

        #region Manual Termination

        /// <summary>
        /// Fires ReachedDepartureManualTermination when the aircraft, airborne, reaches the last
        /// manual-termination waypoint of the active SID. It finds this point either by altitude or
        /// by position.
        /// </summary>
        public void CheckReachedDepartureManualTermination()
        {
            if (LongHandledTriggers.Contains(P2AEnums.FlightTrigger.ReachedDepartureManualTermination.ToString()) ||
                Data.DataMgr.userAcft.OnGround)
            {
                return;
            }

            // The target waypoint is cached in _manualTerminationWpt. It is looked up again while
            // the cache is empty or holds a blank identifier. When the SID has no such waypoint,
            // an empty Wpt is stored, whose ManualTermination flag then ends the check below.
            if (_manualTerminationWpt == null ||
                _manualTerminationWpt.Identifier ==
                P2AEnums.ProgramDefaults.BlankProp)
            {
                if(Data.DataMgr.ATCFltPlan != null && 
                    Data.DataMgr.ATCFltPlan.ActiveSID != null &&
                    Data.DataMgr.ATCFltPlan.ActiveSID.NamedWpts.Any(x=> x.ManualTermination ==true))
                {
                    // FindLast picks the latest manual-termination waypoint when the SID has more
                    // than one.
                    _manualTerminationWpt = Data.DataMgr.ATCFltPlan.ActiveSID.NamedWpts.FindLast(
                        x => x.ManualTermination == true);
                }
                else
                {
                    _manualTerminationWpt = new Wpt();
                }
            }

            if (!_manualTerminationWpt.ManualTermination)
            {
                return;
            }

            // A waypoint with an altitude constraint terminates by altitude: reaching
            // TargetAltitude fires the trigger.
            if (_manualTerminationWpt.AltitudeConstraint !=
                P2AEnums.AltitudeConstraint.None)
            {
                if (Data.DataMgr.userAcft.IndicatedAltitude >=
                    _manualTerminationWpt.TargetAltitude)
                {
                    SecondsToTrigger[P2AEnums.FlightTrigger.ReachedDepartureManualTermination] =
                        0f;
                    // Replacing the cache with an empty Wpt stops later calls from firing again
                    // for this waypoint, until a lookup finds a manual-termination waypoint again.
                    _manualTerminationWpt = new Wpt();

                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(
                        P2AEnums.FlightTrigger.ReachedDepartureManualTermination);
                }
                else
                {
                    // Seconds to climb are the altitude still to go divided by the vertical speed
                    // per minute, times 60. For example, a target of 5000 with 3000 indicated and
                    // a vertical speed of 1000 gives 2000 / 1000 * 60 = 120 s.
                    double secToTrigger =
                        (double)(_manualTerminationWpt.TargetAltitude -
                        Data.DataMgr.userAcft.IndicatedAltitude) /
                        Data.DataMgr.userAcft.VerticalSpeed * 60;

                    SecondsToTrigger[P2AEnums.FlightTrigger.ReachedDepartureManualTermination] =
                        (float)secToTrigger;
                }
            }
            else
            {
                // Without an altitude constraint, the time to the waypoint is the distance divided
                // by ground speed times 3600, with ground speed floored at 75. For example, a
                // distance of 2 at a ground speed of 120 gives 60 s. At a ground speed of 50 it
                // uses 75 and gives 96 s.
                double secHoriz = Data.DataMgr.userAcft.Position.DistanceTo(
                    _manualTerminationWpt.Position) / Math.Max(75, Data.DataMgr.userAcft.GS) * 3600;

                // Only a heading-to-manual-termination (VM) leg publishes this horizontal
                // countdown in SecondsToTrigger.
                if(_manualTerminationWpt.Tag is DataModel.TERPLeg && 
                    ((TERPLeg)_manualTerminationWpt.Tag).Type ==
                    P2AEnums.ARINC424LegType.VM_HeadingToManualTransition)
                {
                    SecondsToTrigger[P2AEnums.FlightTrigger.ReachedDepartureManualTermination] =
                        (float)secHoriz;
                }

                // The waypoint counts as reached in three cases. The first is being under 10
                // seconds away. The second is that it is already marked passed. The third is that
                // it is the next ATC waypoint and lies more than 90 degrees off, meaning the
                // aircraft has flown beyond it.
                if (secHoriz < 10 || _manualTerminationWpt.Passed ||
                    (Data.DataMgr.userAcft.NextATCWpt.Matches(
                    _manualTerminationWpt) &&
                    Math.Abs(Data.DataMgr.userAcft.TurnToPosition(
                    _manualTerminationWpt.Position)) > 90))
                {
                    SecondsToTrigger[P2AEnums.FlightTrigger.ReachedDepartureManualTermination] =
                        0f;
                    _manualTerminationWpt = new Wpt();

                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(
                        P2AEnums.FlightTrigger.ReachedDepartureManualTermination);
                }
            }
        }

        #endregion

        #region Departure Radius

        /// <summary>
        /// Fires ReachedDepartureRadius whenever an ATC flight plan exists and the aircraft is
        /// farther than DepartureRadius from the departure airport or higher than AppDepAltitude.
        /// It stops only once the trigger name is in LongHandledTriggers. Exceptions are swallowed.
        /// </summary>
        public void CheckReachedDepartureRadius()
        {
            try
            {
                if (LongHandledTriggers.Contains(P2AEnums.FlightTrigger.ReachedDepartureRadius.ToString()))
                {
                    return;
                }

                if (Data.DataMgr.ATCFltPlan == null)
                {
                    return;
                }

                if(Data.DataMgr.userAcft.DistanceToAirport(Data.DataMgr.ATCFltPlan.DepartureAirport) > ATCMgr.DepartureRadius ||
                    Data.DataMgr.userAcft.IndicatedAltitude > ATCMgr.AppDepAltitude)
                {
                    ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(
                        P2AEnums.FlightTrigger.ReachedDepartureRadius);
                }

                return;
            }
            catch (Exception ex)
            {

            }
            finally { }

        }

        #endregion

        #region Center Radius

        /// <summary>
        /// Hands the flight to a center controller when it has climbed out of the departure area.
        /// It requires a complete ATC plan, and it does not run when an approach-radius event at
        /// the destination is due within 120 seconds.
        /// </summary>
        public void CheckReachedCenterRadius()
        {
            if(LongHandledTriggers.Contains(P2AEnums.FlightTrigger.ReachedCenterRadius.ToString()))
            {
                return;
            }

            if (Data.DataMgr.ATCFltPlan == null)
            {
                return;
            }

            if (Data.DataMgr.ATCFltPlan.DepartureAirport == null)
            {
                return;
            }

            if (Data.DataMgr.ATCFltPlan.DestinationAirport == null)
            {
                return;
            }

            if (Data.DataMgr.ATCFltPlan.DestinationAirport != null)
            {
                // If the destination has approach controllers and the approach radius is due
                // within 120 s, the center hand-off is skipped so it does not clash with that
                // upcoming approach event.
                if (Data.DataMgr.ATCFltPlan.DestinationAirport.ApproachControllers.Count > 0)
                {
                    if (SecondsToTrigger[P2AEnums.FlightTrigger.ReachedApproachRadius] <= 120)
                    {
                        return;
                    }
                }
            }

            // Until the departure radius is recorded, it is recorded here in one of two ways. The
            // first is when the aircraft is beyond DepartureRadiusNM or above AppDepAltitudeFt.
            // The second is when a center controller is already assigned and the aircraft has left
            // the tower radius or tower altitude; this also records the tower radius. In every
            // other case the method returns.
            if (!LongHandledTriggers.Contains(P2AEnums.FlightTrigger.ReachedDepartureRadius.ToString()))
            {
                if (Data.DataMgr.userAcft.DistanceTo(
                    Data.DataMgr.ATCFltPlan.DepartureAirport.Position, true) >
                    AppSettings.DepartureRadiusNM ||
                    Data.DataMgr.userAcft.AGLAltitude > AppSettings.AppDepAltitudeFt)
                {
                    LongHandledTriggers.Add(P2AEnums.FlightTrigger.ReachedDepartureRadius.ToString());
                }
                else
                {
                    if (ATCMgr.AssignedController == null ||
                        !ATCMgr.AssignedController.IsEquivalentType(
                        P2AEnums.ATCCtlrType.Center, false) ||
                        !(Data.DataMgr.userAcft.DistanceTo(
                        Data.DataMgr.ATCFltPlan.DepartureAirport.Position, true) >
                        AppSettings.TowerRadiusNM ||
                        Data.DataMgr.userAcft.AGLAltitude > AppSettings.TowerAltitudeFt))
                    {
                        return;
                    }

                    LongHandledTriggers.Add(P2AEnums.FlightTrigger.ReachedTowerRadius.ToString());
                    LongHandledTriggers.Add(P2AEnums.FlightTrigger.ReachedDepartureRadius.ToString());
                }
            }

            // After the arrival radius has been reached, a destination with approach controllers,
            // or none at all, takes over, so no center hand-off is made.
            if (LongHandledTriggers.Contains(P2AEnums.FlightTrigger.ReachedArrivalRadius.ToString()))
            {
                if (Data.DataMgr.ATCFltPlan.DestinationAirport == null ||
                    (Data.DataMgr.ATCFltPlan.DestinationAirport != null &&
                    Data.DataMgr.ATCFltPlan.DestinationAirport.ApproachControllers.Count > 0))
                {
                    return;
                }
            }

            if (Data.DataMgr.userAcft.OnGround)
            {
                return;
            }

            if(ATCMgr.AssignedController == null)
            {
                return;
            }

            // The counter lets nine out of each ten qualifying calls pass without the costly
            // check. It is reset only when a hand-off condition matches.
            if (_atcCircling < 10)
            {
                _atcCircling++;
                return;
            }

            if (!_checkingCenterRadius)
            {
                // A center hand-off is considered in three cases. The first is under a center
                // controller. The second is under a departure controller beyond the departure
                // radius. The third is under an approach controller in DepartureIFR, also beyond
                // the departure radius.
                if (ATCMgr.AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Center, false) ||
                    (ATCMgr.AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Departure, false) &&
                    Data.DataMgr.userAcft.DistanceToAirport(
                    Data.DataMgr.ATCFltPlan.DepartureAirport) > AppSettings.DepartureRadiusNM) ||
                    (ATCMgr.AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Approach, false) &&
                    State == P2AEnums.FlightState.DepartureIFR &&
                    Data.DataMgr.userAcft.DistanceToAirport(
                    Data.DataMgr.ATCFltPlan.DepartureAirport) > AppSettings.DepartureRadiusNM))
                {
                    _atcCircling = 0;

                    try
                    {
                        _checkingCenterRadius = true;
                        DateTime lastTimeCircle = TimeCenterCtlrAssigned;

                        // SetATCCenter is tried at most once every 120 seconds after the last
                        // center assignment. On success the time is stamped and the controller is
                        // told.
                        if (DateTime.Now.Subtract(TimeCenterCtlrAssigned).TotalSeconds > 120)
                        {
                            if (ATCMgr.SetATCCenter())
                            {
                                TimeCenterCtlrAssigned = DateTime.Now;

                                ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(
                                    P2AEnums.FlightTrigger.ReachedCenterRadius);

                                return;
                            }
                        }

                        return;
                    }
                    finally
                    {
                        _checkingCenterRadius = false;
                    }
                }
            }
        }

        #endregion

        #region Reached Next Climb Altitude

        /// <summary>
        /// Raises ReachedNextClimbAltitude shortly before the aircraft reaches its next assigned
        /// altitude, so the climb can go on without a level-off. It stops, by adding
        /// ReachedLastClimbAltitude to LongHandledTriggers, once the assigned altitude reaches
        /// cruise.
        /// </summary>
        public void CheckReachedNextClimbAltitude()
        {
            // It skips the check in several cases. These are VFR takeoff, a response already under
            // way, a controller change in progress, or a SID with altitude-constrained waypoints
            // before the last climb altitude is reached. It also skips once the next-climb trigger
            // is long handled.
            if(new P2AEnums.FlightState[] { P2AEnums.FlightState.TakeoffVFR }.Contains(
                DataMgr.FltStateMgr.State) ||
                _respondingNextClimbAltitude ||
                ComChannelMgr.ActiveChannel.speechExchangeMgr.ControllerChangeInProgress ||
                (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.ActiveSID != null &&
                DataMgr.ATCFltPlan.ActiveSID.AtBelowOrBetweenAltitudeConstrainedWaypoints.Count > 0 &&
                !DataMgr.FltStateMgr.LongHandledTriggers.Contains(
                P2AEnums.FlightTrigger.ReachedLastClimbAltitude.ToString())) ||
                DataMgr.FltStateMgr.LongHandledTriggers.Contains(
                P2AEnums.FlightTrigger.ReachedNextClimbAltitude.ToString()))
            {
                return;
            }

            try
            {
                if (!_checkingNextClimbAltitude)
                {
                    _checkingNextClimbAltitude = true;

                    if (!LongHandledTriggers.Contains(
                        P2AEnums.FlightTrigger.ReachedLastClimbAltitude.ToString()))
                    {
                        if (!HandledTriggers.Contains(P2AEnums.FlightTrigger.ReachedNextClimbAltitude.ToString()))
                        {
                            if (DataMgr.ATCFltPlan != null)
                            {
                                if (ATCMgr.NextAssignedAltitude != 0)
                                {
                                    if (!AppSettings.ATCIgnoresSIDAltitudeRestrictions)
                                    {
                                        if (LongHandledTriggers.Contains(
                                            P2AEnums.FlightTrigger.ReachedLastClimbAltitude.ToString()))
                                        {
                                            if (!DataMgr.ATCFltPlan.PastLastClimbAltRestriction)
                                            {
                                                _checkingNextClimbAltitude = false;
                                                return;
                                            }
                                        }
                                    }

                                    // When the assigned altitude is already at or above cruise
                                    // there are no more climb steps. The last climb altitude is
                                    // recorded and the countdown is parked at float.MaxValue.
                                    if(ATCMgr.AssignedAltitude >= Data.DataMgr.ATCFltPlan.CruiseAltitude)
                                    {
                                        _checkingNextClimbAltitude = false;
                                        LongHandledTriggers.Add(P2AEnums.FlightTrigger.ReachedLastClimbAltitude.ToString());
                                        SecondsToTrigger[P2AEnums.FlightTrigger.ReachedNextClimbAltitude] =
                                            float.MaxValue;

                                        return;
                                    }

                                    // The countdown subtracts the controller's lead time and is
                                    // floored at 0. For example, with 45 s to the altitude and a
                                    // lead time of 30, the stored countdown is 15 and nothing
                                    // fires yet. With 25 s left, it is stored as 0 and the trigger
                                    // fires.
                                    float secToTrigger =
                                        (float)DataMgr.userAcft.SecondsToAltitude(ATCMgr.NextAssignedAltitude);
                                    SecondsToTrigger[P2AEnums.FlightTrigger.ReachedNextClimbAltitude] =
                                        Math.Max(0, secToTrigger - ATCMgr.AltitudeChangeLeadTimeSec);

                                    // Firing also needs under 300 s to the altitude, so a long
                                    // lead time cannot fire the trigger far away from the
                                    // altitude.
                                    if(secToTrigger < 300 && secToTrigger <= ATCMgr.AltitudeChangeLeadTimeSec)
                                    {
                                        _respondingNextClimbAltitude = true;
                                        // The HandledTriggers entry and _allowExcessFunc_timer
                                        // stop a second firing for the same step while the
                                        // controller responds.
                                        HandledTriggers.Add(P2AEnums.FlightTrigger.ReachedNextClimbAltitude.ToString());
                                        _allowExcessFunc_timer = DateTime.Now;

                                        ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(
                                            P2AEnums.FlightTrigger.ReachedNextClimbAltitude);

                                        _lastChangedAssignedAltitude = DateTime.Now;
                                        _respondingNextClimbAltitude = false;
                                        return;
                                    }
                                }
                            }
                        }
                    }

                    // The handled marker is cleared once its timer is unset or more than 30
                    // seconds old. This re-arms the check for the next assigned altitude.
                    if (HandledTriggers.Contains(P2AEnums.FlightTrigger.ReachedNextClimbAltitude.ToString()))
                    {
                        if (_allowExcessFunc_timer == DateTime.MinValue)
                        {
                            bool removed = HandledTriggers.Remove(
                                P2AEnums.FlightTrigger.ReachedNextClimbAltitude.ToString());

                            return;
                        }

                        if (DateTime.Now.Subtract(_allowExcessFunc_timer).TotalSeconds > 30)
                        {
                            bool removed = HandledTriggers.Remove(
                                P2AEnums.FlightTrigger.ReachedNextClimbAltitude.ToString());
                        }
                    }
                }
            }
            finally
            {
                // Both flags are cleared on every exit, including early returns and exceptions, so
                // the next call can run the check again.
                _checkingNextClimbAltitude = false;
                _respondingNextClimbAltitude = false;
            }
        }

        #endregion
    }
}
