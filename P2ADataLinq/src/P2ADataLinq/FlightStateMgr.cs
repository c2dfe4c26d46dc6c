using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class FlightStateMgr
    {
        #region Properties
        #region Outer-ring properties

        // Events we are watching for. These contain criteria necessary befor activating the state and will remain so until the state changes.
        // Unlike FinishedEvents, these are checked every cycle.

        public List<string> ConditionFlags = new List<string>();
        /// <summary>
        /// Both handled lists hold trigger names as plain strings, so a name differing only in case
        /// or spelling counts as a separate trigger.
        /// </summary>
        public List<string> HandledTriggers = new List<string>();
        public List<string> LongHandledTriggers = new List<string>();

        public List<string> DynamicFlightTriggers = new List<string>();
        /// <summary>
        /// A trigger name stays here after it fires, so a name also present in
        /// DynamicFlightTriggers is skipped on later cycles until it is removed from this list.
        /// </summary>
        public List<string> FiredDynamicFlightTriggers = new List<string>();  // So we don't fire these more than once (fire, receive a value change, then flag it so we don't fire it again)
        #endregion

        /// <summary>
        /// Holds an altitude limit from the SID that stays in force until the waypoint that lifts
        /// it is reached.
        /// </summary>
        public int SIDClimbRestrictionAltitude; // A restriction to be removed when we hit a certain waypoint.
        public int ActiveSpeedRestriction;

        public event StateChangedEventHandler StateChanged;
        /// <summary>
        /// MinValue stands for "arrival info not yet delivered"; code comparing against this field
        /// should treat MinValue as unset rather than as a real time.
        /// </summary>
        private System.DateTime dTimeArrivalInfoDelivered = DateTime.MinValue;
        private System.DateTime dTimeCenterCtlrAssigned;

        public System.DateTime TimeArrivalInfoDelivered
        {
            get { return dTimeArrivalInfoDelivered; }
            set { dTimeArrivalInfoDelivered = value; }
        }

        public System.DateTime TimeCenterCtlrAssigned
        {
            get { return dTimeCenterCtlrAssigned; }
            set { dTimeCenterCtlrAssigned = value; }
        }

        public Data.Wpt FirstSTARWpt;
        public Data.Wpt WaypointBeforeFirstAPPRWpt;

        bool bPastHalfwayOnOutAndBack = false;
        public bool PastHalfWayOnOutAndBack
        {
            get { return bPastHalfwayOnOutAndBack; }
            set { bPastHalfwayOnOutAndBack = value; }
        }

        /// <summary>
        /// Maps a trigger to a float rate; a trigger can have only one entry, so adding an existing
        /// key throws rather than replacing it.
        /// </summary>
        internal Dictionary<P2ADataLinq.P2AEnums.FlightTrigger, float> dictHighCommRateTriggers = new Dictionary<P2ADataLinq.P2AEnums.FlightTrigger, float>();

        #endregion

        #region Other var declarations
        private System.Timers.Timer tmrConditionUpdateSpeed;
        /// <summary>
        /// While false, work that depends on the background thread having caught up is held back;
        /// it starts false for every new manager.
        /// </summary>
        internal bool bLongMonitorProcessingEnabled = false; // Most goes into BkgdThread, but it takes time to catch up, especially loading orbx and a flt - so we don't end up doing certain things if this hasn't been enabled.

        private Data.FltPlan.XtFactors thisXtFactors;
        private AircraftType AircraftType;

        // These for future use, when AI and student user are flying together. This code will see if we need to process a state.
        FlightState PriorState { get; set; }
        /// <summary>
        /// The entry FlightState.AtDepartureRunway appears twice in this list, so a membership test
        /// still works but a count or a loop over it sees that state twice.
        /// </summary>
        List<FlightState> CommanderStates { get; set; } = new List<FlightState>()
        {
            FlightState.All,
            FlightState.Any,
            FlightState.AtDepartureRunway,
            FlightState.AtTakeoffPoint,
            FlightState.None,
            FlightState.AtDepartureRunway,
            FlightState.ClearedForTakeoff,
            FlightState.ClearedToLand,
            FlightState.ClearedToLineUpAndWait,
            FlightState.ClearedTouchAndGo,
            FlightState.ClearOfActive,
            FlightState.FlightPlanDelivered,
            FlightState.FlightPlanFiled,
            FlightState.FlightPlanReadbackCorrect,
            FlightState.Initialized,
            FlightState.NumberOneToCross,
            FlightState.Stopped,
            FlightState.TaxiIn,
            FlightState.TaxiOut,
            FlightState.TaxiUnmonitored,
            FlightState.WaitingForFinalToClearForTakeoff,
            FlightState.WaitingForFinalToClearToCross,
            FlightState.WaitingForLineUpPositionClear,
            FlightState.WaitingForNumberOneToCross,
            FlightState.WaitingForTakeoffClearance,
            FlightState.WaitingToCrossRunway,
            FlightState.WaitingToTaxiOnRunway,
            FlightState.WaitingForFinalToClearForTaxi,
            FlightState.LandingRoll,
            FlightState.NumberOneForDeparture
        }.ToList();
        List<FlightState> AIStates { get; set; } = new List<FlightState>()
        {
            FlightState.ClearedTouchAndGo,
            FlightState.DepartureVFR,
            FlightState.DepartureVFRFlightFollowing,
            FlightState.EnRouteVFR,
            FlightState.EnRouteVFRFlightFollow,
            FlightState.LandingPattern,
            FlightState.TakeoffVFR,
            FlightState.TouchAndGoLandingRoll,
            FlightState.VFRArrival,
            FlightState.VFRFlightFollowArrival,
            FlightState.VFRVectoredArrival
        }.ToList();

        // For a particular trigger, present value.
        private FlightState fltstateTriggerState { get; set; }

        // My triggers - i.e., conditions that we are detecting
        private List<FlightTrigger> FlightTriggers = new List<FlightTrigger>();

        int iatTaxiOutFailed = 0;
        string sTimeExpected;
        float fgsAngleSignCheck;
        private bool bRouteIsVFR;
        DateTime dtChangeState;
        public DataModel.Runway RunwayToCross = null;
        /// <summary>
        /// Starts at 2 and is public, so other code can change how many clear-runway checks are
        /// made before crossing.
        /// </summary>
        public int CheckCrossRunwayClearCnt = 2;
        double dTaxiOutDistNM;
        double dTaxiOutAltDiff;
        int cnt;
        int iPrevSecs;
        bool HotBoxCrossingPtReached;
        int iScanCounter = 0;
        bool bNotOnGround;
        FlightState PrevState;
        DateTime dTimeChangedState;
        int iTimeInState;
        System.DateTime dTimeMinAirborneCalc;
        bool bOffCourse;
        bool bPrevFrameOnGround;
        public bool CheckingRunwayClearForTaxi;
        public bool CheckingRunwayClearToCross = false;
        bool bInVisualPattern;
        bool bPatternArrival = false;
        /// <summary>
        /// MaxValue stands for "takeoff point not yet reached", so any elapsed-time check against
        /// it stays negative until a real arrival time is stored.
        /// </summary>
        public DateTime TimeArrivedAtTakeoffPt = DateTime.MaxValue; // Arrived at point where we turn and go to takeoff hotspot
        private bool bPatternEntryLeft = false;
        public P2ADataLinq.Data.TaxiHoldPoint LastRunwayHoldPt;
        bool bRelPatterCheckDone;
        bool bAircraftAligned;
        bool bRelPatternExecuted;
        DataModel.Airport ArrAirport;
        Data.Wpt prevWaypoint;
        bool bInDownwind;
        int iPattern;
        DateTime dTCrossedCenterish;
        bool bTakeoffPtMessageDisplayed;
        bool bLowAltAdvised = false;
        bool bDestroyed;
        bool bSequenceNumberOutOfOrder;
        bool bShortAxisAdvisoryReleased;
        double dOffCourseStartedHdg;
        public bool ControllerSetAltitude = false;
        internal DateTime dTimeOfLastTransmission;
        bool bGearInTransitionMsgRead;
        DateTime dTAirborne;
        int iCntCorrectionConfSay; // We give the correction instruction Xn.m seconds after giving it. Each successive tiem we drop off course, we wait Xn.m seconds longer before saying it again.
        bool bOffCourseCorrected;
        double dDistToDestNM;
        int iPreviousSideOfCenter;
        public DateTime TimeReportedOffCourse;
        /// <summary>
        /// MinValue marks that no off-course report has been made yet; TimeReportedOffCourse has no
        /// such initial value and starts at default(DateTime).
        /// </summary>
        public DateTime TimeFirstReportedOffCourse = DateTime.MinValue;
        float dirWhenOffCourse;
        /// <summary>
        /// Starts at MinValue so that a go-around reset is not treated as having happened.
        /// </summary>
        DateTime dTimeResetGoAround = DateTime.MinValue;
        DateTime dTGoAroundExecuted;
        DateTime dTimeRelAnnounced;
        Data.Wpt GoAroundProceedDirectToRejoinWpt;
        Data.Wpt RelPatEntryWpt;
        bool bMissedApproachEnsured;
        double dGreatestDistToFinalPtCleared;
        float fPatternEntryDist;
        bool bOpenRelPattLeftTurn;
        P2ADataLinq.Data.Wpt VectorToFinalIAWpt;
        P2ADataLinq.Data.Wpt FirstAPPRWpt;
        P2ADataLinq.Data.Wpt WptCircleTwoMilesOutorAtCenter;

        P2AEnums.VectorGuidanceMode TypeVectoringMode;

        Data.FPLeg CurrentFPLeg;
        /// <summary>
        /// -1 means no push-to-talk button index has been recorded yet; valid indices start at 0.
        /// </summary>
        internal int iLastPTTButtonIdx = -1;
        public Data.GeoPoint ApproachDescentCalcPos;
        public float ApproachDescentDelayNM;
        public int ApproachInitialDescentAltitude;
        Data.Wpt prevClosestRTEWp;
        int iXtOnADirectToRouteCounter;
        double RemainingToFlyDist;
        bool bAdjustHoldStateActive;
        private int iTimingDepFreqAssignment;

        #endregion Misc

        /// <summary>
        /// InitialState is stored as PriorState before the triggers are built, so
        /// SetUpFlightStateTriggers can already read it.
        /// </summary>
        public FlightStateMgr(P2ADataLinq.P2AEnums.FlightState InitialState)
        {
            PriorState = InitialState;

            // Builds the trigger tables for this instance; the lists it fills are created by their
            // field initializers, which run before this constructor body.
            SetUpFlightStateTriggers();
        }
    }
}
