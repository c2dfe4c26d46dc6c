/*
 * Holds the ATC manager's shared static state and builds its controller rules.
 * SetUpControllerRules calls initializePreferredInteractionControllers. It then turns that table
 * into per-controller-type interaction subjects and gives each controller type its flight states
 * from fixed state sets, matched partly by enum member name. Initialize runs Init and builds the
 * rules only while the interaction table is still empty. The non-constant settings read
 * AppSettings on every access instead of caching a value. ATCEvent wraps a private delegate that
 * InvokeATCEvent raises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    /// <summary>
    /// The ATC state the other ATCMgr parts use but declare nowhere: the backing fields of their
    /// properties, the ATC event, the controller rules (which controller types answer which calls
    /// and handle which flight states), and the ATC settings, most of them kept in AppSettings.
    /// </summary>
    public partial class ATCMgr
    {
        private static readonly Logger classLogger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Another name for the class logger, so both names write under this class's logger name.
        /// </summary>
        private static Logger ev_logger => classLogger;

        #region ATC event
        public delegate void ATCEventHandler(ATCEventType type, object o);
        private static ATCEventHandler _ATCEvent;
        /// <summary>
        /// The custom accessors add and remove handlers on the private field, so
        /// ev_UpdateDisplaysEventHandler and InvokeATCEvent both see the same subscriber list.
        /// </summary>
        public static event ATCEventHandler ATCEvent
        {
            add => _ATCEvent += value;
            remove => _ATCEvent -= value;
        }
        /// <summary>
        /// Returns the same delegate the event holds, so invoking it reaches every current
        /// subscriber; it is null while no handler is attached.
        /// </summary>
        private static ATCEventHandler ev_UpdateDisplaysEventHandler => _ATCEvent;
        /// <summary>
        /// With no subscribers the field is null and the ?. makes this call do nothing; the field
        /// is read once, so the null check and the call use the same delegate.
        /// </summary>
        public static void InvokeATCEvent(ATCEventType type, object o) => _ATCEvent?.Invoke(type, o);
        #endregion

        #region Backing fields of the other parts
        /// <summary>
        /// Static fields start at 0, false or null, so these altitudes and headings read 0 until
        /// another part of the class sets them.
        /// </summary>
        private static int _LastReportedAltitude, _LastReportedHeading, _AssignedAltitude,
            _EnrouteDescentAltitude, _TargetAltitude, _InitialAltitude,
            _NextAssignedAltitude, _VectoredTargetAltitude, _NewAssignedAltitude;
        private static bool _IFRArrivalSetupComplete;
        private static string _ApprovedDepartureDirection, _ApprovedTurnoutDirection, _CrossRunwayName;
        private static Runway _RequestedRunway, _AssignedDepartureRunway, _AssignedRunway,
            _AssignedArrivalRunway;
        private static ATCController _TunedController, _AssignedController;
        private static GeoPoint _LastContactPosition, _PositionWhenAssignedLastATCCenter;
        /// <summary>Center frequencies already given to the pilot.</summary>
        private static List<double> _assignedCenterFrequencies = new List<double>();

        private static Approach _AssignedApproach, _PlannedApproach;
        private static STAR _AssignedSTAR, _PlannedSTAR;
        private static SID _AssignedSID, _PlannedSID;
        private static Runway _PlannedDepRunway, _PlannedArrivalRunway;
        private static ApproachType _AssignedApproachType;
        private static VFRDepartureType _VFRDepartureType;
        private static int _CruiseAltitude, _AssignedHeading, _NewAssignedHeading;
        #endregion

        public static string AssignedSquawkCode { get; set; } = "";
        /// <summary>When the assigned controller last changed (the pilot has some time to change frequency).</summary>
        public static DateTime AssignFreqTime { get; set; } = DateTime.MinValue;
        public static int ActiveSpeedRestriction { get; set; }
        /// <summary>The approach of the ATC plan is flown with vectors (set up so by the plan or the arrival call).</summary>
        public static bool ApproachIsVectored => DataMgr.ATCFltPlan?.isVectoredApproach == true;
        public static bool KillTrafficAlerts { get; set; }
        public static Wpt DirectToWpt { get; set; }
        /// <summary>SID fixes where the controller tells the pilot to turn.</summary>
        public static List<string> InstructToTurnTo { get; } = new List<string>();
        public static Airport CurrentAirport { get; private set; }
        /// <summary>
        /// The absence of an ATC flight plan counts as VFR, so this is true while DataMgr has no
        /// ATC plan.
        /// </summary>
        public static bool IsVFR => DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == FltPlanType.VFR;

        #region Settings
        public static bool InfoActsAsTower => AppSettings.InfoActsAsTower;
        public static bool FSSActsAsTower => AppSettings.FSSActsAsTower;
        public static bool ATCAssignsSIDs => AppSettings.ATCAssignsSIDs;
        public static bool ATCAssignsSTARs => AppSettings.ATCAssignsSTARs;
        public static bool ATCAssignsApproaches => AppSettings.ATCAssignsApproaches;
        public static bool AutoLoadRecommendedProcedures => AppSettings.AutoLoadRecommendedProcedures;
        /// <summary>
        /// The setter writes AppSettings.ForceDepRwy itself, so every reader of the setting sees
        /// the change; ForceArrRwy below works the same way.
        /// </summary>
        public static bool ForceDepRwy { get => AppSettings.ForceDepRwy; set => AppSettings.ForceDepRwy = value; }
        public static bool ForceArrRwy { get => AppSettings.ForceArrRwy; set => AppSettings.ForceArrRwy = value; }
        public static bool ForcePilotRunwaySelect => AppSettings.ForcePilotRunwaySelection;
        public static string VFRSquawkCode => AppSettings.VFRSquawkCode;
        public static int VFRPatternAGL => AppSettings.VFRPatternAGL;
        public static int IFRPatternAGL => AppSettings.IFRPatternAGLFt;
        public static int MinEnrouteAGL => AppSettings.MinEnrouteAGL;
        public static int MinApproachAGL => AppSettings.MinApproachAGL;
        public static int AllowedAltVariance => AppSettings.AllowedAltVarianceFt;
        public static int OffAltitudewarningsSec => AppSettings.OffAltitudeWarningsSec;
        public static double TowerRadius => AppSettings.TowerRadiusNM;
        public static double DepartureRadius => AppSettings.DepartureRadiusNM;
        public static double ApproachRadius => AppSettings.ApproachRadiusNM;
        public static double TowerAltitude => AppSettings.TowerAltitudeFt;
        public static double AppDepAltitude => AppSettings.AppDepAltitudeFt;
        /// <summary>
        /// The AppSettings value is narrowed to float here.
        /// </summary>
        public static float AltitudeChangeLeadTimeSec => (float)AppSettings.AltitudeChangeLeadTimeSec;
        /// <summary>Degrees off the assigned heading that the controller lets pass.</summary>
        public const int AllowedHdgVariance = 15;
        public const int OffHeadingWarningsSec = 60;
        public const int OffCourseWarningInterval = 60;
        /// <summary>Climb or descent slower than this (ft/min) counts as level.</summary>
        public const int MinVerticalSpeedFPM = 300;
        /// <summary>Seconds the controller waits after a direct-to before checking the course.</summary>
        public const int DirectToPauseSeconds = 10;
        /// <summary>Shortest runway (ft) the arrival is given.</summary>
        public const int DESCENTtoLANDING_DIST = 3000;
        #endregion

        #region Controller rules
        private static List<ValidControllerInteraction> preferredInteractionControllers = new List<ValidControllerInteraction>();
        public static List<ControllerInteractionSubject> ControllerInteractionSubjects { get; } = new List<ControllerInteractionSubject>();
        public static List<ControllerFlightState> ControllerFlightStates { get; } = new List<ControllerFlightState>();
        /// <summary>
        /// A read-only view of the same list: callers cannot add to it, but they see whatever
        /// entries SetUpControllerRules leaves there.
        /// </summary>
        public static IReadOnlyList<ValidControllerInteraction> PreferredInteractionControllers => preferredInteractionControllers;

        private static readonly FlightState[] clearanceStates = { FlightState.Initialized, FlightState.FlightPlanFiled, FlightState.FlightPlanDelivered, FlightState.FlightPlanReadbackCorrect };
        /// <summary>
        /// Covers taxi out as well as taxi in, parked and gate states, so ground handles the flight
        /// both before departure and after landing.
        /// </summary>
        private static readonly FlightState[] groundStates = { FlightState.TaxiOut, FlightState.TaxiUnmonitored, FlightState.AtDepartureRunway,
            FlightState.NumberOneToCross, FlightState.WaitingToCrossRunway, FlightState.WaitingForNumberOneToCross, FlightState.WaitingToTaxiOnRunway,
            FlightState.ClearOfActive, FlightState.TaxiIn, FlightState.Stopped, FlightState.Taxi, FlightState.Parked, FlightState.AtGate, FlightState.GroundParked };
        /// <summary>
        /// Runs from the runway hold through takeoff, and again from approach clearance through the
        /// landing roll.
        /// </summary>
        private static readonly FlightState[] towerStates = { FlightState.AtDepartureRunway, FlightState.NumberOneForDeparture, FlightState.WaitingForFinalToClearForTakeoff,
            FlightState.WaitingForFinalToClearForTaxi, FlightState.WaitingForNumberOneToDepart, FlightState.WaitingForFinalToClearToCross,
            FlightState.WaitingForLineUpPositionClear, FlightState.ClearedToLineUpAndWait, FlightState.AtTakeoffPoint, FlightState.WaitingForTakeoffClearance,
            FlightState.ClearedForTakeoff, FlightState.TakeoffIFR, FlightState.TakeoffVFR, FlightState.DepartureVFR, FlightState.VFRArrival,
            FlightState.EnRouteIFR, FlightState.ClearedForApproach, FlightState.ClearedToLand, FlightState.ClearedTouchAndGo, FlightState.MissedApproach,
            FlightState.LandingPattern, FlightState.LandingRoll, FlightState.TouchAndGoLandingRoll, FlightState.ClearOfActive };
        private static readonly FlightState[] departureStates = { FlightState.TakeoffIFR, FlightState.TakeoffVFR, FlightState.DepartureIFR,
            FlightState.DepartureVFR, FlightState.DepartureVFRFlightFollowing, FlightState.Departed };
        private static readonly FlightState[] centerStates = { FlightState.DepartureIFR, FlightState.EnRouteIFR, FlightState.EnRouteVFR,
            FlightState.EnRouteVFRFlightFollow, FlightState.Cruise, FlightState.Enroute, FlightState.IFRDescent, FlightState.TODDescent, FlightState.STARDescent };
        private static readonly FlightState[] approachStates = { FlightState.EnRouteIFR, FlightState.IFRDescent, FlightState.APPRDescent, FlightState.STARDescent,
            FlightState.TODDescent, FlightState.IFRVectoredArrival, FlightState.STARArrival, FlightState.VFRArrival, FlightState.VFRFlightFollowArrival,
            FlightState.VectoredVisualApproach, FlightState.VFRVectoredArrival, FlightState.ClearedForApproach, FlightState.ClearedForVectoredApproach,
            FlightState.MissedApproach };

        /// <summary>
        /// Sets up which controller types answer which calls (the preferred interaction table and
        /// the subjects it gives each type) and which flight states each type handles; the
        /// combined and uncontrolled types take the states of all their parts.
        /// </summary>
        public static void SetUpControllerRules()
        {
            initializePreferredInteractionControllers();
            // Both rule lists are cleared before rebuilding, so a repeat call starts from empty
            // lists.
            ControllerInteractionSubjects.Clear();
            // Entries with AllCtlrs apply to every ATCCtlrType value, and the others apply only to
            // their own CtlrTypes. Each type and entry pair makes one call with a one-subject
            // array, so an entry naming three types makes three calls.
            foreach (var vci in preferredInteractionControllers)
                foreach (var t in vci.AllCtlrs ? (IEnumerable<ATCCtlrType>)Enum.GetValues(typeof(ATCCtlrType)) : vci.CtlrTypes)
                    SetupControllerInteractionSubjects(t, vci.InteractionType, new[] { vci.Subject });
            ControllerFlightStates.Clear();
            // SetupControllerFlightStates is called once for every ATCCtlrType value, whether or
            // not the type matched any of the tests below.
            foreach (ATCCtlrType t in Enum.GetValues(typeof(ATCCtlrType)))
            {
                var states = new List<FlightState>();
                // Types are matched partly by enum name, so renaming a member changes its states.
                // A name starting with "Clr_" gets the clearance states, a name containing "Gnd"
                // gets the ground ones, and a name containing "Twr" gets the tower ones.
                if (t == ATCCtlrType.ClearanceDelivery || t == ATCCtlrType.Clr_PreTaxi || t.ToString().StartsWith("Clr_"))
                    states.AddRange(clearanceStates);
                // Ground types get the clearance states as well as the ground states.
                if (t == ATCCtlrType.Ground || t.ToString().Contains("Gnd"))
                    states.AddRange(clearanceStates.Concat(groundStates));
                if (t == ATCCtlrType.Tower || t.ToString().Contains("Twr"))
                    states.AddRange(towerStates);
                // Combined types collect several sets. App_Dep gets departure and approach states,
                // Twr_Dep gets tower states through its name plus departure states, and Twr_Apr
                // gets tower and approach states.
                if (t == ATCCtlrType.Departure || t == ATCCtlrType.App_Dep || t == ATCCtlrType.Twr_Dep || t == ATCCtlrType.RadarControl
                    || t == ATCCtlrType.RadarDirector || t == ATCCtlrType.Radar_App || t == ATCCtlrType.AirportRadarControl)
                    states.AddRange(departureStates);
                if (t == ATCCtlrType.Approach || t == ATCCtlrType.App_Dep || t == ATCCtlrType.Twr_Apr || t == ATCCtlrType.RadarControl
                    || t == ATCCtlrType.RadarDirector || t == ATCCtlrType.Radar_App || t == ATCCtlrType.AirportRadarControl)
                    states.AddRange(approachStates);
                if (t == ATCCtlrType.Center)
                    states.AddRange(centerStates);
                // A type that matches none of the tests gets FlightState.All instead of an empty
                // list.
                if (states.Count == 0)
                    states.Add(FlightState.All);
                // Distinct drops states added by more than one set. For Twr_Apr, EnRouteIFR,
                // VFRArrival, ClearedForApproach and MissedApproach come from both the tower and
                // the approach sets but are passed only once.
                SetupControllerFlightStates(t, states.Distinct());
            }
        }

        /// <summary>Readies the ATC manager when the program connects to the simulator.</summary>
        public static void Initialize()
        {
            // Init runs on every call, before the rule check.
            Init();
            // Rules are built only while the interaction table is empty, so a later Initialize
            // keeps the rules already built.
            if (preferredInteractionControllers.Count == 0)
                SetUpControllerRules();
        }
        #endregion

        /// <summary>The airport whose controllers the pilot is working with.</summary>
        public static bool SetAirport(Airport apt)
        {
            // A null airport is stored too, which clears the current airport; the result tells
            // whether an airport is now set.
            CurrentAirport = apt;
            return apt != null;
        }
    }
}
