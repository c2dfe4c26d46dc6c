using System;
using System.Windows.Threading;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{

    /// <summary>
    /// Every raiser invokes its handlers on the caller's thread, one after another, with no
    /// exception handling. If one handler throws, the handlers after it are skipped and the
    /// exception reaches whoever raised the event.
    /// </summary>
    public class GlobalEvents
    {
        /// <summary>
        /// One logger is shared by every instance, because it is a static field.
        /// </summary>
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>Occurs each time the Main's timer fires while connected to the SIM</summary>
        public event gSimSecondTimerFiredEventHandler gSimSecondTimerFired;
        /// <summary>Occurs each time the Push to Air's timer fires (1 sec)</summary>
        public delegate void gSimSecondTimerFiredEventHandler();
        /// <summary>Triggers the event above</summary>
        public void gOnSimSecondTimerFired()
        {
            // The null test and the call each read the event field separately. If the last handler
            // is removed on another thread in between, the call throws NullReferenceException.
            // Copying the field to a local first would close that gap.
            if (gSimSecondTimerFired != null) gSimSecondTimerFired();
        }

        /// <summary>Triggered when the ATC Controller volume changes</summary>
        public static event gControllerVolumeChangedEventHandler gControllerVolumeChanged;
        /// <summary>
        /// This volume event and the muted event below are static, unlike the rest. Their handlers
        /// stay subscribed across all GlobalEvents instances and are held for the life of the
        /// process unless they are removed.
        /// </summary>
        public delegate void gControllerVolumeChangedEventHandler();
        public static void gOnControllerVolumeChanged()
        {
            // This raiser is static, so callers can reach it without an instance. Handlers added
            // through any instance land in the one shared list.
            if (gControllerVolumeChanged != null) gControllerVolumeChanged();
        }

        /// <summary>Occurs when the sim is paused or resumed</summary>
        public event gSimPausedChangedEventHandler gSimPausedChanged;
        /// <summary>
        /// Handlers should treat Paused as the new state: true means paused, false means resumed.
        /// </summary>
        public delegate void gSimPausedChangedEventHandler(bool Paused);
        public void gOnSimPausedChanged(bool Paused)
        {
            // The state is passed through as given. Repeated values are not filtered, so handlers
            // may get the same state twice in a row.
            if (gSimPausedChanged != null) gSimPausedChanged(Paused);
        }

        /// <summary>Signals the main map to center on a new position</summary>
        public event gMapCenterRequestEventHandler gMapCenterRequest;
        /// <summary>
        /// GeoPoint is passed unchecked, so a null reaches every handler.
        /// </summary>
        public delegate void gMapCenterRequestEventHandler(GeoPoint Pos);
        public void gOnMapCenterRequest(GeoPoint Pos)
        {
            // The point is handed straight to subscribers; this method does not move the map
            // itself.
            if (gMapCenterRequest != null) gMapCenterRequest(Pos);
        }

        /// <summary>Occurs when the distance to the TOD changes by 5 so that map panels can be updated with new values</summary>
        public event gTODDistanceChangedEventHandler gTODDistanceChanged;
        /// <summary>Fires when the distance to the TOD changes</summary>
        public delegate void gTODDistanceChangedEventHandler(double NewDist);
        /// <summary>Occurs when the distance to the TOD changes by 5 so that map panels can be updated with new values</summary>
        public void gOnTODDistChanged(double newValue)
        {
            // Both gOnTODDistChanged and gOnTODDistanceChanged raise this same event. The int
            // overload converts its value to double, for example 12 becomes 12.0.
            if (gTODDistanceChanged == null) return;
            gTODDistanceChanged(newValue);
        }

        /// <summary>Fires when the position of the TOD changes based on GPS plan info</summary>
        public event gGPSTODPositionChangedEventHandler gGPSTODPositionChanged;
        /// <summary>Fires when the position of the TOD changes based on GPS flight plan info</summary>
        public delegate void gGPSTODPositionChangedEventHandler(GeoPoint Pos);

        /// <summary>Fires when a new flight plan is available for the GPS from Navigraph</summary>
        public event gGPSFlightPlanChangedEventHandler gGPSFlightPlanChanged;
        /// <summary>Fires when a new flight plan is available for the GPS</summary>
        public delegate void gGPSFlightPlanChangedEventHandler(P2ADataLinq.Data.FltPlan.FltPlan NewFltPlan);

        /// <summary>Fires when a FLT plan is obtained for the ATC</summary>
        public event gATCFlightPlanChangedEventHandler gATCFlightPlanChanged;
        /// <summary>Fires when a new FLT plan is obtained for the ATC</summary>
        public delegate void gATCFlightPlanChangedEventHandler(P2ADataLinq.Data.FltPlan.FltPlan NewFltPln);
        /// <summary>
        /// This method changes shared DataMgr state before raising the event, so calling it has
        /// side effects even when nobody is subscribed.
        /// </summary>
        public void gOnATCFlightPlanChanged(P2ADataLinq.Data.FltPlan.FltPlan NewFltPln)
        {
            // Make a clone, this makes sure that changes we make don't affect what's shown for GPS flight plan
            if (NewFltPln == null) return;
            // A null plan returns before anything is touched, so the ATC plan and its identifier
            // stay as they were and no subscriber is notified.
            DataMgr.fltPlanMgr.SetATCFltPlan(NewFltPln.Clone());
            // The clone goes to the ATC manager first, so the identifier set here and any changes
            // Validate makes land on the ATC copy, not on the plan object the caller passed in.
            DataMgr.ATCFltPlan.Identifier = DataMgr.CurrentADFltPlnNm;
            // The result of Validate is not acted on here. Subscribers get the plan after it has
            // been checked, but they are not told the outcome.
            var CheckResult = DataMgr.ATCFltPlan.Validate();
            logger.Info("ATC engine --> New flight plan fetched, fixed by A.D., and checked for errors...");
            // Raise the event...
            if (gATCFlightPlanChanged != null) gATCFlightPlanChanged(DataMgr.ATCFltPlan);
        }

        /// <summary>Fires when a GPS FLT plan is received (i.e. from internet Navigraph retrieval or loaded from MyFlight menu)</summary>
        public event gGPSFlightPlanFiledEventHandler gGPSFlightPlanFiled;
        /// <summary>Fires when a GPS FLT plan is received (i.e. from internet Navigraph retrieval)</summary>
        public delegate void gGPSFlightPlanFiledEventHandler(P2ADataLinq.Data.FltPlan.FltPlan NewFltPln);

        /// <summary>Fires when the distance to the TOD changes</summary>
        public void gOnTODDistanceChanged(int NewDist)
        {
            // This is the int overload of the same TOD distance event, so subscribers cannot tell
            // which raiser called them.
            if (gTODDistanceChanged == null) return;
            gTODDistanceChanged(NewDist);
        }

        /// <summary>Fires when the position of the TOD changes based on FS9 flight plan info</summary>
        public void gOnGPSTODPositionChanged(GeoPoint Pos)
        {
            // The position is forwarded as received, and a null is not filtered.
            if (gGPSTODPositionChanged == null) return;
            gGPSTODPositionChanged(Pos);
        }

        /// <summary>Fires when a new flight plan is available for the GPS</summary>
        public void gOnGPSFlightPlanChanged(P2ADataLinq.Data.FltPlan.FltPlan NewFltPln)
        {
            // The incoming plan becomes the GPS plan as it is, and subscribers receive it as
            // DataMgr.GPSFltPlan.
            DataMgr.fltPlanMgr.SetGPSFltPlan(NewFltPln);
            logger.Info("New Flt Plan received by GPS engine --> " + DateTime.Now.ToString());
            // Raise the event...
            if (gGPSFlightPlanChanged != null) gGPSFlightPlanChanged(DataMgr.GPSFltPlan);
        }

        /// <summary>Fires when a new flight plan is available for the GPS</summary>
        public void gOnGPSFlightPlanFiled(P2ADataLinq.Data.FltPlan.FltPlan NewFltPln)
        {
            // Raise the event...
            if (gGPSFlightPlanFiled != null) gGPSFlightPlanFiled(NewFltPln);
        }

        /// <summary>Fires when a new gate has been selected</summary>
        public event gSelectedGateChangedEventHandler gSelectedGateChanged;
        /// <summary>Fires when a new gate has been selected</summary>
        public delegate void gSelectedGateChangedEventHandler(P2ADataLinq.DataModel.Gate NewGate);
        /// <summary>Fires when one gate is selected from another</summary>
        public void gOnSelectedGateChanged(P2ADataLinq.DataModel.Gate NewGate)
        {
            // The shared selected gate is updated before subscribers run, so handlers that read
            // DataMgr.SelectedGate see the new gate. A null gate is stored and passed on
            // unchanged.
            DataMgr.SelectedGate = NewGate;

            // Pass this along to anyone who's subscribed
            if(gSelectedGateChanged != null) gSelectedGateChanged(NewGate);
        }

        /// <summary>Fires when new taxi route received and processed</summary>
        public event gTaxiRouteChangedEventHandler gTaxiRouteChanged;
        /// <summary>Fires when a taxi route changes</summary>
        public delegate void gTaxiRouteChangedEventHandler(TaxiRoute NewTaxiRoute);
        /// <summary>Handles the change of taxi route</summary>
        public void gOnTaxiRouteChanged(TaxiRoute NewTaxiRoute)
        {
            // The taxi route is forwarded unchecked, so a null reaches every handler.
            if (gTaxiRouteChanged != null) gTaxiRouteChanged(NewTaxiRoute);
        }

        /// <summary>Fires when aircraft arrives at the hold point</summary>
        public event gArrivedAtHoldPtEventHandler gArrivedAtHoldPt;
        /// <summary>Raised when an aircraft arrives at hold point</summary>
        public delegate void gArrivedAtHoldPtEventHandler(TaxiHoldPoint HoldPt);
        // Fires the above event if there are subscribers
        public void gOnArrivedAtHoldPt(TaxiHoldPoint HoldPt)
        {
            // The hold point goes through unchanged, and a null is not filtered.
            if (gArrivedAtHoldPt != null) gArrivedAtHoldPt(HoldPt);
        }

        /// <summary>Fires when aircraft arrives at a departure runway</summary>
        public event gArrivedAtDepartureRunwayEventHandler gArrivedAtDepartureRunway;
        /// <summary>Raised when an aircraft arrives at its departure runway</summary>
        public delegate void gArrivedAtDepartureRunwayEventHandler(TaxiHoldPoint HoldPt);
        /// <summary>Fires the above event</summary>
        /// <param name="HoldPt">HoldPt associated with the departure runway</param>
        public void gOnArrivedAtDepartureRunway(TaxiHoldPoint HoldPt)
        {
            // This event uses the same handler type as the hold point event, but it is a separate
            // list, so subscribing to one does not subscribe to the other.
            if (gArrivedAtDepartureRunway != null) gArrivedAtDepartureRunway(HoldPt);
        }

        /// <summary>Fires when aircraft arrives at the departure runway, right before takeoff</summary>
        public event gArrivedAtTakeoffPointEventHandler gArrivedAtTakeoffPoint;
        /// <summary>Fires when aircraft arrives at the departure runaway, right before takeoff</summary>
        public delegate void gArrivedAtTakeoffPointEventHandler();
        /// <summary>Raises the above event if there are subscribers</summary>
        public void gOnArrivedAtTakeoffPoint()
        {
            // This event has no arguments, so handlers must read any runway context from shared
            // state.
            if (gArrivedAtTakeoffPoint != null) gArrivedAtTakeoffPoint();
        }

        /// <summary>Fires when an aircraft reports it has lifted off</summary>
        public event gAircraftLiftoffEventHandler gAircraftLiftoff;
        /// <summary>Fires when an aircraft lifts off</summary>
        public delegate void gAircraftLiftoffEventHandler();

        /// <summary>Fires when an aircraft reports a touchdown</summary>
        public event gAircraftTouchdownEventHandler gAircraftTouchdown;
        /// <summary>Fires when an aircraft reports a touchdown</summary>
        public delegate void gAircraftTouchdownEventHandler();
        
        /// <summary>Fires when an aircraft reports it has exited the assigned runway after landing</summary>
        public event gAircraftExitRunwayAfterLandingEventHandler gAircraftExitRunwayAfterLanding;
        /// <summary>Fires when an aircraft exits an assigned landing runway</summary>
        public delegate void gAircraftExitRunwayAfterLandingEventHandler();
        /// <summary>Fires the above if there are any subscribers</summary>
        public void gOnAircraftExitRunwayAfterLanding()
        {
            // This event has no arguments; handlers must find the runway and aircraft details
            // elsewhere.
            if (gAircraftExitRunwayAfterLanding != null) gAircraftExitRunwayAfterLanding();
        }

        /// <summary>Fires when speaking is about to begin</summary>
        public event gSayItSpeakingEventHandler gSayItSpeaking;
        /// <summary>Fires when speaking is about to begin</summary>
        public delegate void gSayItSpeakingEventHandler();
        /// <summary>Fires the above if there are any subscribers</summary>
        public void gOnSayItSpeaking()
        {
            // Nothing here stops this from being raised twice before the stop event, so handlers
            // should cope with back-to-back calls.
            if (gSayItSpeaking != null) gSayItSpeaking();
        }

        /// <summary>Occurs when speaking has stopped</summary>
        public event gSayItStopSpeakingEventHandler gSayItStopSpeaking;
        /// <summary>Fires when speaking has stopped</summary>
        public delegate void gSayItStopSpeakingEventHandler();
        /// <summary>Raised once speaking has stopped</summary>
        public void gOnSayItStopSpeaking()
        {
            // This is the counterpart of gOnSayItSpeaking. Nothing here checks that speaking
            // actually started before this is raised.
            if (gSayItStopSpeaking != null) gSayItStopSpeaking();
        }

        /// <summary>Fires when an ATC controller's frequencies change</summary>
        public event gAptCtlrFrequenciesChangedEventHandler gAptCtlrFrequenciesChanged;
        /// <summary>Fires when an ATC controller's frequencies change</summary>
        public delegate void gAptCtlrFrequenciesChangedEventHandler(P2ADataLinq.DataModel.Airport Apt);
        /// <summary>Triggers the above</summary>
        public void gOnAptCtlrFrequenciesChanged(P2ADataLinq.DataModel.Airport Apt)
        {
            // The airport is forwarded unchecked, so a null reaches every handler.
            if (gAptCtlrFrequenciesChanged != null) gAptCtlrFrequenciesChanged(Apt);
        }

        /// <summary>Occurs each time the Main's timer fires (1 sec)</summary>
        public event gMainSecondTimerFiredEventHandler gMainSecondTimerFired;
        /// <summary>Occurs as the Main's timer fires every second</summary>
        public delegate void gMainSecondTimerFiredEventHandler();
        /// <summary>Triggers the event above</summary>
        public void gOnMainSecondTimerFired()
        {
            // This is the main timer, separate from gSimSecondTimerFired. Subscribers pick one
            // list or the other and are not called by both.
            if (gMainSecondTimerFired != null) gMainSecondTimerFired();
        }

        /// <summary>Fires when another callsign is chosen... i.e. from Push To Air where chosen callsign is used</summary>
        public event gCallSignChangedEventHandler gCallSignChanged;
        /// <summary>Fires when another callsign is chosen... i.e. from Push To Air where chosen callsign is used</summary>
        public delegate void gCallSignChangedEventHandler(P2ADataLinq.P2AEnums.CallSignType NewCallSign);
        /// <summary>Fires when a new callsign is chosen</summary>
        public void gOnCallSignChanged(P2ADataLinq.P2AEnums.CallSignType NewCallSign)
        {
            // Raise the event...
            if (gCallSignChanged != null) gCallSignChanged(NewCallSign);
        }

        /// <summary>When the A.D. is added to aptDatMgr</summary>
        public event gATCControllerAddedEventHandler gATCControllerAdded;
        /// <summary>When the A.D. is added to aptDatMgr</summary>
        public delegate void gATCControllerAddedEventHandler(P2ADataLinq.DataModel.ATCController Ctlr);
        /// <summary>Triggers the above event</summary>
        /// <param name="Ctlr">New A.D.</param>
        public void gOnATCControllerAdded(DataModel.ATCController Ctlr)
        {
            // The controller is forwarded as received, and a null is not filtered.
            if (gATCControllerAdded != null) gATCControllerAdded(Ctlr);
        }

        /// <summary>When the active ATC Flight Plan Changes for GPS</summary>
        public event gActiveATCWaypointChangedEventHandler gActiveATCWaypointChanged;
        /// <summary>Called when a new ATC way point is active</summary>
        public delegate void gActiveATCWaypointChangedEventHandler(Wpt wpt);
        /// <summary>Logs and raises the above</summary>
        public void gOnActiveATCWaypointChanged(Wpt wpt)
        {
            // A null waypoint is allowed here and means the active ATC waypoint was cleared.
            // Subscribers receive that null and must handle it.
            if (wpt != null)
                logger.Info("Active ATC waypoint --> " + wpt.Identifier);
            else
                logger.Info("Active ATC waypoint cleared");
            // This is raised for null too, so every handler must handle a cleared waypoint.
            if (gActiveATCWaypointChanged != null) gActiveATCWaypointChanged(wpt);
        }

        /// <summary>When the active GPS Flight Plan Changes for GPS</summary>
        public event gActiveGPSWaypointChangedEventHandler gActiveGPSWaypointChanged;
        /// <summary>Called when a new GPS way point is active</summary>
        public delegate void gActiveGPSWaypointChangedEventHandler(Wpt wpt);
        /// <summary>Raises the above unless the waypoint's via is excluded, then logs it</summary>
        public void gOnActiveGPSWaypointChanged(Wpt wpt)
        {
            // A null waypoint is dropped without logging. This differs from the ATC raiser, which
            // logs a cleared waypoint and passes null through to subscribers.
            if (wpt == null) return;
            // Only waypoints whose Via is set and does not start with "ignored" (in any case)
            // reach subscribers. A null Via is treated like an ignored one: the event is not
            // raised, but the waypoint is still logged below.
            if (wpt.Via != null && !wpt.Via.ToLower().StartsWith("ignored"))
            {
                if (gActiveGPSWaypointChanged != null) gActiveGPSWaypointChanged(wpt);
            }
            // The log line is written whether or not the event was raised, so it records every
            // waypoint that gets past the null check, including ignored ones.
            logger.Info("Active GPS waypoint --> " + wpt.Identifier);
        }

        /// <summary>Called when one of our waypoints is reached</summary>
        public event gNextWaypointReachedEventHandler gNextWaypointReached;
        /// <summary>Called when one of our waypoints is reached</summary>
        public delegate void gNextWaypointReachedEventHandler(Wpt wpt);
        /// <summary>
        /// The waypoint reaches subscribers without being logged or checked.
        /// </summary>
        public void gOnNextWaypointReached(Wpt wpt)
        {
            if (gNextWaypointReached != null) gNextWaypointReached(wpt);
        }

        /// <summary>Called when one of our LAST waypoints is reached</summary>
        public event gLastWaypointReachedEventHandler gLastWaypointReached;
        /// <summary>Called when one of our LAST waypoints is reached</summary>
        public delegate void gLastWaypointReachedEventHandler(Wpt wpt);
        /// <summary>
        /// The waypoint is passed through, and a null is not filtered.
        /// </summary>
        public void gOnLastWaypointReached(Wpt wpt)
        {
            if (gLastWaypointReached != null) gLastWaypointReached(wpt);
        }

        /// <summary>Called when within 80 NM of our next waypoint</summary>
        public event gNearNextWaypointEventHandler gNearNextWaypoint;
        /// <summary>Called when within 80 NM of our next waypoint</summary>
        public delegate void gNearNextWaypointEventHandler(Wpt wpt);
        /// <summary>
        /// The 80 NM distance is not checked here; the caller decides when to raise this.
        /// </summary>
        public void gOnNearNextWaypoint(Wpt wpt)
        {
            if (gNearNextWaypoint != null) gNearNextWaypoint(wpt);
        }

        /// <summary>Called when our first waypoint in the STAR is reached..i.e. TOD-1</summary>
        public event gFirstSTARWaypointReachedEventHandler gFirstSTARWaypointReached;
        /// <summary>Called when our first waypoint in the STAR is reached..i.e. TOD-1</summary>
        public delegate void gFirstSTARWaypointReachedEventHandler(Wpt wpt);
        /// <summary>
        /// The waypoint is forwarded as received.
        /// </summary>
        public void gOnFirstSTARWaypointReached(Wpt wpt)
        {
            if (gFirstSTARWaypointReached != null) gFirstSTARWaypointReached(wpt);
        }

        /// <summary>Called when our last waypoint in the STAR is reached..i.e. IAF</summary>
        public event gLastSTARWaypointReachedEventHandler gLastSTARWaypointReached;
        /// <summary>Called when our last waypoint in the STAR is reached..i.e. IAF</summary>
        public delegate void gLastSTARWaypointReachedEventHandler(Wpt wpt);
        /// <summary>
        /// The waypoint is forwarded as received.
        /// </summary>
        public void gOnLastSTARWaypointReached(Wpt wpt)
        {
            if (gLastSTARWaypointReached != null) gLastSTARWaypointReached(wpt);
        }

        /// <summary>Called when our first waypoint in the APPR are reached..i.e. transition waypoint</summary>
        public event gFirstAPPRWaypointReachedEventHandler gFirstAPPRWaypointReached;
        /// <summary>Called when our first waypoint in the APPR are reached..i.e. transition waypoint</summary>
        public delegate void gFirstAPPRWaypointReachedEventHandler(Wpt wpt);
        /// <summary>
        /// The waypoint is forwarded as received.
        /// </summary>
        public void gOnFirstAPPRWaypointReached(Wpt wpt)
        {
            if (gFirstAPPRWaypointReached != null) gFirstAPPRWaypointReached(wpt);
        }

        /// <summary>Called when our last waypoint in the APPR are reached..i.e. missed approach FAF</summary>
        public event gLastAPPRWaypointReachedEventHandler gLastAPPRWaypointReached;
        /// <summary>Called when our last waypoint in the APPR are reached..i.e. missed approach FAF</summary>
        public delegate void gLastAPPRWaypointReachedEventHandler(Wpt wpt);
        /// <summary>
        /// The waypoint is forwarded as received.
        /// </summary>
        public void gOnLastAPPRWaypointReached(Wpt wpt)
        {
            if (gLastAPPRWaypointReached != null) gLastAPPRWaypointReached(wpt);
        }

        /// <summary>Called for all enroute waypoints - helps us determine a few things at enroute waypoints</summary>
        public event gEnrouteCheckEventHandler gEnrouteCheck;
        /// <summary>Called for all enroute waypoints - helps us determine a few things at enroute waypoints</summary>
        public delegate void gEnrouteCheckEventHandler();

        /// <summary>Called when at the tower radius of origination airport</summary>
        public event gTowerRadiusReachedEventHandler gTowerRadiusReached;
        /// <summary>Called when at the tower radius of origination airport</summary>
        public delegate void gTowerRadiusReachedEventHandler();
        /// <summary>Called when the TOWER radius is reached of TOC departure airport</summary>
        public void gOnTowerRadiusReached()
        {
            // This is only a notification. The radius test is done by the caller.
            if (gTowerRadiusReached != null) gTowerRadiusReached();
        }

        /// <summary>Called when at the departure radius from SID trigger points</summary>
        public event gDepartureRadiusReachedEventHandler gDepartureRadiusReached;
        /// <summary>Called when at the departure radius from SID trigger points</summary>
        public delegate void gDepartureRadiusReachedEventHandler();
        /// <summary>Called when the DEPT radius is reached of TOC departure airport</summary>
        public void gOnDepartureRadiusReached()
        {
            // The radius test is done by the caller; this method only notifies subscribers.
            if (gDepartureRadiusReached != null) gDepartureRadiusReached();
        }

        /// <summary>Called when at the approach radius of TOD departure airport</summary>
        public event gApproachRadiusReachedEventHandler gApproachRadiusReached;
        /// <summary>Called when at the approach radius of TOD departure airport</summary>
        public delegate void gApproachRadiusReachedEventHandler();
        /// <summary>Called when the APP radius is reached of TOD departure airport</summary>
        public void gOnApproachRadiusReached()
        {
            // The radius test is done by the caller; this method only notifies subscribers.
            if (gApproachRadiusReached != null) gApproachRadiusReached();
        }

        /// <summary>Called when at the tower radius of destination airport</summary>
        public event gDestinationTowerRadiusReachedEventHandler gDestinationTowerRadiusReached;
        /// <summary>Called when at the tower radius of destination airport</summary>
        public delegate void gDestinationTowerRadiusReachedEventHandler();
        /// <summary>Called when the TOWER radius is reached of TOD arrival airport</summary>
        public void gOnDestinationTowerRadiusReached()
        {
            // The radius test is done by the caller; this method only notifies subscribers.
            if (gDestinationTowerRadiusReached != null) gDestinationTowerRadiusReached();
        }

        /// <summary>Called when at the center radius of the route (so about half-way)</summary>
        public event gCenterRadiusReachedEventHandler gCenterRadiusReached;
        /// <summary>Called when at the center radius of the route (so about half-way)</summary>
        public delegate void gCenterRadiusReachedEventHandler();
        /// <summary>Called when the Center radius point is reached</summary>
        public void gOnCenterRadiusReached()
        {
            // The radius test is done by the caller; this method only notifies subscribers.
            if (gCenterRadiusReached != null) gCenterRadiusReached();
        }

        /// <summary>Occurs when the simulated cockpit's assigned altitude changes</summary>
        public event gAssignedAltitudeChangedEventHandler gAssignedAltitudeChanged;
        /// <summary>Occurs when the simulated cockpit's assigned altitude changes</summary>
        public delegate void gAssignedAltitudeChangedEventHandler(int NewAlt);
        /// <summary>Triggers the event above</summary>
        public void gOnAssignedAltitudeChanged(int NewAlt)
        {
            // The value is passed through with no range check.
            if (gAssignedAltitudeChanged != null) gAssignedAltitudeChanged(NewAlt);
        }

        /// <summary>Occurs when the simulated cockpit's assigned heading changes</summary>
        public event gAssignedHeadingChangedEventHandler gAssignedHeadingChanged;
        /// <summary>Occurs when the simulated cockpit's assigned heading changes</summary>
        public delegate void gAssignedHeadingChangedEventHandler(int NewHdg);
        /// <summary>Triggers teh event above</summary>
        public void gOnAssignedHeadingChanged(int NewHdg)
        {
            // The heading is passed through unchanged. Values are not wrapped to a 0-359 range.
            if (gAssignedHeadingChanged != null) gAssignedHeadingChanged(NewHdg);
        }

        /// <summary>Occurs when an ATC controller should load supplemental sounds for background of selecte airport</summary>
        public event gLoadBackgroundAudioNeededEventHandler gLoadBackgroundAudioNeeded;
        /// <summary>Occurs when an ATC controller should load supplemental sounds for background of selecte airport</summary>
        public delegate void gLoadBackgroundAudioNeededEventHandler();
        /// <summary>Triggers the above</summary>
        public void gOnLoadBackgroundAudioNeeded()
        {
            // This only signals that audio should be loaded; subscribers do the actual loading.
            if (gLoadBackgroundAudioNeeded != null) gLoadBackgroundAudioNeeded();
        }

        /// <summary>Triggered when audio is muted</summary>
        public static event gAudioMutedEventHandler gAudioMuted;
        /// <summary>
        /// Muting is static while unmuting is an instance event. A subscriber that wants both has
        /// to attach once to the type and once to a particular instance.
        /// </summary>
        public delegate void gAudioMutedEventHandler();
        public static void gOnAudioMuted()
        {
            // This is raised on the static list. Subscribers to gAudioUnmuted on an instance get
            // nothing from here.
            if (gAudioMuted != null) gAudioMuted();
        }

        /// <summary>Triggered when audio is unmuted</summary>
        public event gAudioUnmutedEventHandler gAudioUnmuted;
        /// <summary>
        /// This is an instance event, unlike the static muted event.
        /// </summary>
        public delegate void gAudioUnmutedEventHandler();
        public void gOnAudioUnmuted()
        {
            // Only handlers attached to this instance are called.
            if (gAudioUnmuted != null) gAudioUnmuted();
        }

        /// <summary>Triggered on volume down</summary>
        public event gAudioVolumeDownEventHandler gAudioVolumeDown;
        /// <summary>
        /// The size of the volume step is left to the subscribers.
        /// </summary>
        public delegate void gAudioVolumeDownEventHandler();
        public void gOnAudioVolumeDown()
        {
            // No volume level is passed, so handlers must read the current level themselves.
            if (gAudioVolumeDown != null) gAudioVolumeDown();
        }

        /// <summary>Triggered on volume up</summary>
        public event gAudioVolumeUpEventHandler gAudioVolumeUp;
        /// <summary>
        /// The size of the volume step is left to the subscribers.
        /// </summary>
        public delegate void gAudioVolumeUpEventHandler();
        public void gOnAudioVolumeUp()
        {
            // No volume level is passed, so handlers must read the current level themselves.
            if (gAudioVolumeUp != null) gAudioVolumeUp();
        }

        /// <summary>Triggered on in-sim connection</summary>
        public event gSimConnectedEventHandler gSimConnected;
        /// <summary>
        /// No connection details are passed with this event.
        /// </summary>
        public delegate void gSimConnectedEventHandler();
        public void gOnSimConnected()
        {
            // Nothing here prevents a second connected notice without a disconnect in between.
            if (gSimConnected != null) gSimConnected();
        }

        /// <summary>Triggered on in-sim disconnection</summary>
        public event gSimDisconnectedEventHandler gSimDisconnected;
        /// <summary>
        /// No disconnection details are passed with this event.
        /// </summary>
        public delegate void gSimDisconnectedEventHandler();
        public void gOnSimDisconnected()
        {
            // Nothing here prevents a repeated disconnected notice.
            if (gSimDisconnected != null) gSimDisconnected();
        }

        /// <summary>Occurs when something changes with any information managed by InfoMgr</summary>
        public event gOnActiveInfoItemChangedEventHandler gActiveInfoItemChanged;
        /// <summary>
        /// This is a general-purpose notice, so handlers must re-read all the information they care
        /// about.
        /// </summary>
        public delegate void gOnActiveInfoItemChangedEventHandler();
        public void gOnActiveInfoItemChanged()
        {
            // No argument says which item changed.
            if (gActiveInfoItemChanged != null) gActiveInfoItemChanged();
        }

    }




}
