/*
 * Declares, state by state, which flight triggers each flight state responds to, by calling
 * CheckTriggers once per state with that state and its trigger list. Each state named here gets a
 * single call. CheckTriggers takes a variable-length list: most calls write the triggers inline,
 * while the Cruise call passes a whole array. Order matters in one place: the Cruise call reads
 * back, from StateTriggers (a collection of State/Trigger pairs), whatever is held for EnRouteIFR
 * at that moment. That read depends on the EnRouteIFR call having run first.
 */
using NLog;
using P2ADataLinq;
using System.Collections.Concurrent;
using System.Linq;
using P2ADataLinq.Properties;
using P2ADataLinq.P2AEnums;
using HtmlAgilityPack;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using static P2ADataLinq.P2AEnums.FlightState;
using static P2ADataLinq.P2AEnums.FlightTrigger;
using System.Diagnostics.Contracts;
using System.Net.Http;

namespace P2ADataLinq
{
    public partial class FlightStateMgr
    {
        //Registers, for each flight state, the triggers that allow exit from that state.
        public void SetUpFlightStateTriggers()
        {
            // These first five states, None included, all list AircraftLiftoff. Only
            // FlightPlanReadbackCorrect adds a second trigger, OffAssignedFrequency.
            CheckTriggers(FlightState.Initialized, AircraftLiftoff);
            CheckTriggers(FlightState.FlightPlanFiled, AircraftLiftoff);
            CheckTriggers(FlightState.FlightPlanDelivered, AircraftLiftoff);
            CheckTriggers(FlightState.FlightPlanReadbackCorrect, AircraftLiftoff,
                OffAssignedFrequency);
            CheckTriggers(FlightState.None, AircraftLiftoff);

            //Ground out
            CheckTriggers(WaitingToCrossRunway, OffAssignedFrequency, DynamicFlightTrigger, ClearedToCrossRunway);
            // Like WaitingToCrossRunway above, each runway-holding state down to NumberOneToCross
            // lists the same three kinds of trigger: OffAssignedFrequency, DynamicFlightTrigger
            // and one clearance trigger specific to that wait.
            CheckTriggers(WaitingToTaxiOnRunway, OffAssignedFrequency, DynamicFlightTrigger, RunwayClearForTaxi);
            CheckTriggers(WaitingForFinalToClearForTaxi, OffAssignedFrequency, DynamicFlightTrigger, FinalClearForTaxiOnRunway);
            CheckTriggers(WaitingForFinalToClearToCross, OffAssignedFrequency, DynamicFlightTrigger, RunwayClearToCross);
		    // Both enums are imported statically, and NumberOneToCross exists in both, so the
		    // qualifier picks which is meant. Here the state WaitingForNumberOneToCross responds
		    // to the trigger NumberOneToCross, while the next line configures the state of the
		    // same name.
		    CheckTriggers(WaitingForNumberOneToCross, OffAssignedFrequency, DynamicFlightTrigger, FlightTrigger.NumberOneToCross);
		    CheckTriggers(FlightState.NumberOneToCross, OffAssignedFrequency, DynamicFlightTrigger, RunwayClearToCross);

            // TaxiOut and TaxiIn both list ArrivedAtCrossRunwayHoldPt, so reaching a crossing hold
            // point is a trigger for both taxi directions.
            CheckTriggers(TaxiOut, AircraftLiftoff, DynamicFlightTrigger, ArrivedAtCrossRunwayHoldPt,	//Crossed a runway
                OffAssignedFrequency,
                ArriveAtDepartureRunway);	//Not at the takeoff point, but ready to depart

            // NumberOneForDeparture is also both a trigger and a state. This line uses the
            // trigger, and the call two lines down configures the state.
            CheckTriggers(WaitingForNumberOneToDepart, OffAssignedFrequency, DynamicFlightTrigger, FlightTrigger.NumberOneForDeparture);
            CheckTriggers(AtDepartureRunway, AircraftLiftoff, OffAssignedFrequency, DynamicFlightTrigger);
            // This state and WaitingForFinalToClearForTakeoff below list the same four triggers,
            // so a change to one list usually needs the same change to the other.
            CheckTriggers(FlightState.NumberOneForDeparture, OffAssignedFrequency, DynamicFlightTrigger, FinalClearForTakeoff, LineUpPositionClear);
            CheckTriggers(WaitingForFinalToClearForTakeoff, OffAssignedFrequency, DynamicFlightTrigger, FinalClearForTakeoff, LineUpPositionClear);
            CheckTriggers(WaitingForLineUpPositionClear, OffAssignedFrequency, DynamicFlightTrigger, LineUpPositionClear);
            // Unlike the lines around it, this list has no OffAssignedFrequency. It does combine
            // ArrivedAtTakeoffPoint with both AircraftLiftoff and RunwayClearForTakeoff.
            CheckTriggers(FlightState.ClearedToLineUpAndWait, DynamicFlightTrigger, ArrivedAtTakeoffPoint, AircraftLiftoff, RunwayClearForTakeoff);
            CheckTriggers(AtTakeoffPoint, AircraftLiftoff, OffAssignedFrequency, RunwayClearForTakeoff);
            CheckTriggers(TaxiIn, OffAssignedFrequency, DynamicFlightTrigger, ArrivedAtCrossRunwayHoldPt);

            // This is one of the shortest lists, with only AircraftLiftoff and ReachedTowerRadius,
            // and it has no DynamicFlightTrigger.
            CheckTriggers(FlightState.ClearedForTakeoff, AircraftLiftoff, ReachedTowerRadius);

            // TakeoffIFR carries the climb-phase triggers: ReachedNextClimbAltitude,
            // AboveSIDAltitudeRestriction, AboveAssignedAltitude, and the speed and frequency
            // checks.
            CheckTriggers(TakeoffIFR, ReachedTowerRadius, ReachedNextClimbAltitude, ReachedDepartureManualTermination,
                AboveSIDAltitudeRestriction, AboveAssignedAltitude, ReachedNextFltPlanWaypoint, DynamicFlightTrigger,
                OffAltitudeSpeed, OffAssignedFrequency, OffRestrictedSpeed);

            // DepartureIFR keeps most of TakeoffIFR's climb triggers. It adds course, heading and
            // altitude checks and arrival-side triggers such as ReachedFirstSTARWaypoint,
            // ReachedApproachRadius and ReachedArrivalSetup.
            CheckTriggers(DepartureIFR, ReachedDepartureManualTermination, ReachedFirstSTARWaypoint, ReachedVectorStartPoint, AboveAssignedAltitude,
                DynamicFlightTrigger, ReachedNextClimbAltitude, AboveSIDAltitudeRestriction, OffRestrictedSpeed, OffEnRouteCourse,
                PendingReturnToCourse, OffAltitudeSpeed, ReachedDepartureRadius, ReachedApproachRadius, OffAssignedHeading,
                OffAssignedFrequency, OffEnRouteAltitude, ReachedNextFltPlanWaypoint, ReachedArrivalSetup);

            // The VFR states list LandingTouchdown directly here and in DepartureVFR, VFRArrival
            // and EnRouteVFR. The two flight-following lists further down do not.
            CheckTriggers(TakeoffVFR, LandingTouchdown, OffAssignedFrequency, DynamicFlightTrigger, ReachedTowerRadius, ReachedArrivalSetup);


            // LandingPattern has only two triggers and no DynamicFlightTrigger.
            CheckTriggers(LandingPattern, OffAssignedFrequency, LandingTouchdown);

            CheckTriggers(DepartureVFR, LandingTouchdown, DynamicFlightTrigger, ReachedTowerRadius, ReachedArrivalSetup);

            CheckTriggers(VFRFlightFollowArrival, DynamicFlightTrigger, ReachedTowerRadius, ReachedDestinationTowerRadius,
                OffAssignedFrequency, ReachedNextFltPlanWaypoint, ReachedArrivalSetup);

            CheckTriggers(VFRArrival, LandingTouchdown, OffAssignedFrequency, ReachedDestinationTowerRadius, DynamicFlightTrigger);

            CheckTriggers(EnRouteVFR, LandingTouchdown, OffAssignedFrequency, DynamicFlightTrigger, ReachedDestinationTowerRadius, ReachedArrivalSetup);
            
            CheckTriggers(DepartureVFRFlightFollowing, DynamicFlightTrigger, ReachedCenterRadius, ReachedTowerRadius, ReachedDepartureRadius,
                ReachedDestinationTowerRadius, OffAssignedFrequency, ReachedApproachRadius, ReachedNextFltPlanWaypoint, ReachedArrivalSetup);

            // EnRouteIFR is the only state listing ReachedTOD, which leads into the descent states
            // that follow. A flight still en route at the approach fix, on final or at touchdown
            // is handed on from here too.
            CheckTriggers(EnRouteIFR, ReachedDepartureManualTermination, DynamicFlightTrigger, DirectToWaitOver, OffRestrictedSpeed,
                OffAltitudeSpeed, ReachedNextClimbAltitude, ReachedTOD, AboveSIDAltitudeRestriction, ReachedNextFltPlanWaypoint, OffAssignedHeading,
                OffEnRouteCourse, PendingReturnToCourse, OffEnRouteAltitude, ReachedCenterRadius, OffAssignedFrequency,
                ReachedApproachRadius, ReachedArrivalSetup, ReachedFirstSTARWaypoint, ReachedLastSTARWaypoint, ReachedVectorStartPoint,
                ReachedApproachInitialFix, Reached2MileFinal, LandingTouchdown);
            // A plan filed in the air starts in Cruise, which leaves on the en-route triggers.
            CheckTriggers(Cruise, StateTriggers.Where(t => t.State == EnRouteIFR).Select(t => t.Trigger).ToArray());

            // The Cruise list above is built with ToArray, which copies EnRouteIFR's entries as
            // they stand when that line runs. Triggers added for EnRouteIFR after that point would
            // not reach Cruise, and moving that line above the EnRouteIFR call would change what
            // Cruise gets.
            CheckTriggers(EnRouteVFRFlightFollow, DynamicFlightTrigger, ReachedTowerRadius, ReachedDepartureRadius, ReachedArrivalSetup,
                ReachedApproachRadius, ReachedDestinationTowerRadius, OffAssignedFrequency, ReachedCenterRadius, ReachedNextFltPlanWaypoint);

            // The descent states down to APPRDescent all begin with ReachedVectorStartPoint,
            // ReachedArrivalManualTermination, DynamicFlightTrigger and DirectToWaitOver, then
            // differ in the STAR, approach and course triggers that follow.
            CheckTriggers(IFRDescent, ReachedVectorStartPoint, ReachedArrivalManualTermination, DynamicFlightTrigger, DirectToWaitOver, ReachedNextFltPlanWaypoint,
                OffAltitudeSpeed, ReachedApproachRadius, ReachedCenterRadius, OffRestrictedSpeed, ReachedApproachInitialFix, ReachedLastSTARWaypoint,
                ReachedFirstSTARWaypoint, ReachedDestinationTowerRadius, OffAssignedFrequency, OffAssignedHeading, OffEnRouteCourse, PendingReturnToCourse);

            // TODDescent is the only state listing ReachedTODNextAltitude.
            CheckTriggers(TODDescent, ReachedVectorStartPoint, ReachedArrivalManualTermination, DynamicFlightTrigger, DirectToWaitOver, ReachedTODNextAltitude,
                OffAltitudeSpeed, OffRestrictedSpeed, ReachedNextFltPlanWaypoint, ReachedFirstSTARWaypoint, ReachedCenterRadius, ReachedApproachRadius, ReachedLastSTARWaypoint,
                ReachedApproachInitialFix, ReachedDestinationTowerRadius, OffAssignedFrequency, OffAssignedHeading, OffEnRouteCourse, PendingReturnToCourse);

            CheckTriggers(STARDescent, ReachedVectorStartPoint, ReachedArrivalManualTermination, DynamicFlightTrigger, DirectToWaitOver, ReachedCenterRadius,
                OffAltitudeSpeed, ReachedApproachRadius, ReachedLastSTARWaypoint, ReachedDestinationTowerRadius, ReachedApproachInitialFix, OffRestrictedSpeed,
                OffAssignedFrequency, OffEnRouteCourse, PendingReturnToCourse);

            CheckTriggers(STARArrival, ReachedVectorStartPoint, ReachedArrivalManualTermination, DynamicFlightTrigger, DirectToWaitOver, ReachedApproachRadius,
                OffAltitudeSpeed, OffRestrictedSpeed, ReachedLastSTARWaypoint, OffAssignedFrequency, ReachedApproachInitialFix);

            CheckTriggers(APPRDescent, ReachedVectorStartPoint, ReachedVectorStartPoint, ReachedArrivalManualTermination, DynamicFlightTrigger,
                DirectToWaitOver, ReachedCenterRadius, OffAltitudeSpeed, ReachedApproachRadius, ReachedDestinationTowerRadius, ReachedApproachInitialFix, OffRestrictedSpeed,
                OffAssignedFrequency, OffApproachCourse, PendingReturnToCourse);

            // IFRVectoredArrival is the only state listing ReachedApproachDelayedDescent. It
            // shares the vectored-approach waypoint and course triggers with the two vectored
            // states below.
            CheckTriggers(IFRVectoredArrival, ReachedVectorStartPoint, ReachedNextVectoredApproachWaypoint, ReachedApproachDelayedDescent,
                ReachedLastVectoredApproachWaypoint, OffApproachHeading, OffApproachCourse, ReturnedToApproachCourse,
                ReachedApproachRadius, OffApproachAltitude, BelowAssignedAltitude, OffAltitudeSpeed, OffRestrictedSpeed,
                OffAssignedFrequency,DynamicFlightTrigger, DirectToWaitOver);

            // Unlike the IFR vectored arrival above, this list starts from
            // ReachedApproachInitialFix and has no ReachedVectorStartPoint.
            CheckTriggers(VectoredVisualApproach, ReachedApproachInitialFix, DynamicFlightTrigger, DirectToWaitOver, OffApproachCourse,
                ReturnedToApproachCourse, OffApproachAltitude, ReachedNextVectoredApproachWaypoint,
                BelowAssignedAltitude, OffAltitudeSpeed, OffRestrictedSpeed,
                OffAssignedFrequency, ReachedApproachRadius, ReachedLastVectoredApproachWaypoint);

            CheckTriggers(VFRVectoredArrival, ReachedNextVectoredApproachWaypoint, DynamicFlightTrigger, OffApproachHeading,
                OffApproachAltitude, OffApproachCourse, ReturnedToApproachCourse, DirectToWaitOver, ReachedDestinationTowerRadius, BelowAssignedAltitude,
                OffAssignedFrequency, ReachedLastVectoredApproachWaypoint, ReachedNextVectoredApproachWaypoint);


            // ClearedForApproach is the only state listing ReachedInboundToFAF. Along with
            // ClearedForVectoredApproach and EnRouteIFR, it responds to Reached2MileFinal.
            CheckTriggers(ClearedForApproach, LandingTouchdown, ReachedApproachRadius, ReachedArrivalManualTermination, DynamicFlightTrigger,
                DirectToWaitOver, Reached2MileFinal, ReachedApproachInitialFix, ReachedNextApproachWaypoint, OffAssignedFrequency, OffAltitudeSpeed, OffRestrictedSpeed,
                ReachedInboundToFAF);
            
            CheckTriggers(ClearedForVectoredApproach, LandingTouchdown, ReachedApproachRadius, DynamicFlightTrigger, DirectToWaitOver,
                Reached2MileFinal, BelowAssignedAltitude, ReachedApproachInitialFix, ReachedNextApproachWaypoint, OffAssignedFrequency,
                OffAltitudeSpeed, OffRestrictedSpeed);

            // Reached1MileFinal is listed only here and for ClearedToLand, whereas the approach
            // states above use Reached2MileFinal.
            CheckTriggers(ClearedTouchAndGo, OffAssignedFrequency, DynamicFlightTrigger, LandingTouchdown, Reached1MileFinal);

            CheckTriggers(MissedApproach, OffAssignedFrequency, DynamicFlightTrigger, LandingTouchdown);

            CheckTriggers(ClearedToLand, ReachedNextApproachWaypoint, OffAssignedFrequency, DynamicFlightTrigger, LandingTouchdown, Reached1MileFinal);

            // LandingRoll is the only state listing ClearOfActiveRunway, and it also lists
            // AircraftLiftoff alongside it.
            CheckTriggers(LandingRoll, AircraftLiftoff, ClearOfActiveRunway, OffAssignedFrequency, DynamicFlightTrigger);
        }
    }
}
