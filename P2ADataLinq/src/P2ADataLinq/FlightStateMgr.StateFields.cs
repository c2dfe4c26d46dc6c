using System;
using System.Collections.Generic;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    /// <summary>
    /// The flight-state manager's state the other parts use but declare nowhere: the seconds left
    /// to each trigger, the run flags of the trigger checks, the times of the last warnings, and
    /// the flight states that count as VFR.
    /// </summary>
    public partial class FlightStateMgr
    {
        private static readonly Logger classLogger = LogManager.GetCurrentClassLogger();
        private static Logger logger => classLogger;
        private static Logger AppLogMgr => classLogger;

        /// <summary>Seconds to each trigger at the current speed; float.MaxValue when not known.</summary>
        public class TriggerSeconds : Dictionary<FlightTrigger, float>
        {
            public new float this[FlightTrigger trigger]
            {
                get => TryGetValue(trigger, out float s) ? s : float.MaxValue;
                set => base[trigger] = value;
            }
        }

        private readonly TriggerSeconds FlightTriggerSecondsTo = new TriggerSeconds();
        public TriggerSeconds SecondsToTrigger => FlightTriggerSecondsTo;
        private TriggerSeconds ht => FlightTriggerSecondsTo;
        private TriggerSeconds triggerTimeDict => FlightTriggerSecondsTo;
        private TriggerSeconds triggerSecondsTo => FlightTriggerSecondsTo;
        public float SecondsTo(FlightTrigger trigger) => get_SecondsTo(trigger);

        public bool IsStarted => Started;
        /// <summary>Cues the pilot has accepted; ATCMgr clears them when the flight is reset.</summary>
        public readonly List<string> AcceptedCues = new List<string>();
        private bool Started;
        private bool PerformingStateChange, FlightStateTimer_Tick, BreakOutOfCheckActiveTriggers_ExceptionContext, DepartureRunwayIsAtCurrentLocation,
            ReachedTODNextAltitudeActive, reachedTODActive, checkBelowAssignedAltitude, checkAboveSIDAltitudeRestriction, isOffEnrouteCourse,
            pendingActiveApproachActivation, _ReachedCruiseAlt, _checkingCrossRunwayHoldPt, _checkingDepartureRunway, _checkingCenterRadius, _respondingNextClimbAltitude, _checkingNextClimbAltitude,
            Checking_NumberOneToCross, Checking_NumberOneForDeparture, Checking_FinalForTaxiOnRunway, Checking_FinalForTakeoff,
            isOffApproachCourse;
        private int FlightStateTimerStateDetainmentCnt, DirectToWaitSecs, AltTries, vectorTurnCount, _atcCircling, _vectorWptArrivalInitial,
            lastTurnDegrees;
        private float lastTurnSeconds, approachWptXTOffset, vectoredApproachTODDist, lastOffApproachHeadingError;
        private double lastLegXT, lastApproachLegXTAbs;
        private DateTime TimeLastPointInTime, TimeOfAltAssignment, LastAltTrigger, AltitudeDescentAssignedTime, DirectToWaitStartTime,
            timeOfLastTurn, _allowExcessFunc_timer, _lastChangedAssignedAltitude,
            TimeReportedOffAltitudeSpeed, TimeReportedOffRestrictedSpeed;
        /// <summary>When the pilot was last warned off the assigned altitude (a new assignment restarts the wait).</summary>
        internal DateTime TimeReportedOffAltitude;
        private DateTime? StateOverrideExpiration;
        private FlightState LastCheckedState;
        private string CurrentMethodRunningByFlightStateMgr;
        private Wpt FinalFix, _manualTerminationWpt, _assignedVectorWptArrival, _assignedApproachWptIF, lastNextFltPlanWpt,
            nextApproachWaypoint, lastReachedApproachWpt;
        private Airport _changePublishedAirport;
        /// <summary>A descent clearance waiting to be given.</summary>
        private Speech.SpeechExchange PendingDescentClearance;

        private static readonly List<FlightState> VFR_States = new List<FlightState>
        {
            FlightState.TakeoffVFR, FlightState.DepartureVFR, FlightState.DepartureVFRFlightFollowing, FlightState.EnRouteVFR,
            FlightState.EnRouteVFRFlightFollow, FlightState.VFRArrival, FlightState.VFRFlightFollowArrival, FlightState.VFRVectoredArrival,
            FlightState.VectoredVisualApproach, FlightState.LandingPattern, FlightState.ClearedTouchAndGo, FlightState.TouchAndGoLandingRoll,
        };

        /// <summary>States of a flight on the ground or just started, which may be flown either way.</summary>
        private static readonly List<FlightState> IndeterminateIFROrVFR_States = new List<FlightState>
        {
            FlightState.None, FlightState.Initialized, FlightState.TaxiOut, FlightState.TaxiUnmonitored, FlightState.TaxiIn, FlightState.Taxi,
            FlightState.AtDepartureRunway, FlightState.ClearOfActive, FlightState.Stopped, FlightState.Parked, FlightState.AtGate,
            FlightState.GroundParked, FlightState.LandingRoll,
        };

        private bool IsPastHalfWayOnOutAndBack() => PastHalfWayOnOutAndBack;

        /// <summary>Sets the starting state from the aircraft on connecting: at the gate when it is on the ground.</summary>
        public void Evaluate()
        {
            if (DataMgr.userAcft != null && DataMgr.userAcft.OnGround)
                State = FlightState.AtGate;
        }
    }
}

namespace P2ADataLinq.P2AEnums
{
    /// <summary>Values the program uses for "not set".</summary>
    public static class ProgramDefaults
    {
        public const string BlankProp = "";
    }
}
