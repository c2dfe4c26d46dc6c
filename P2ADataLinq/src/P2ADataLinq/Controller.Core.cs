using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// The controller's own state and the glue the other Controller parts call but declare
    /// nowhere: the channel it answers on, the calls already handled, the dispatch of a pilot's
    /// call to the handlers by interaction type and subject, the reactions to flight triggers, and
    /// the hand-off to another controller (with the copilot retuning the radio).
    /// </summary>
    public partial class Controller
    {
        public Controller(ComChannel channel)
        {
            Channel = channel;
        }

        /// <summary>The COM channel this controller answers on.</summary>
        public ComChannel Channel { get; }

        #region Loggers
        private static readonly Logger classLogger = LogManager.GetCurrentClassLogger();
        private static Logger MyLogger => classLogger;
        private static Logger mylog => classLogger;
        private static Logger Logger => classLogger;
        #endregion

        #region State
        /// <summary>Calls (subject keys) handled in the current exchange, so no handler runs twice.</summary>
        internal List<string> HandledCalls { get; } = new List<string>();
        /// <summary>Phrases the controller said that still wait for the pilot's readback.</summary>
        private readonly List<string> lastPhraseSpoken = new List<string>();
        /// <summary>What the controller told the pilot (key: runway, heading...) and what the pilot answered.</summary>
        private readonly Dictionary<string, string> assignedInstructions = new Dictionary<string, string>();
        private readonly Dictionary<string, string> responsiveInstructions = new Dictionary<string, string>();
        private readonly Dictionary<string, string> userAssignments = new Dictionary<string, string>();

        public string TakeoffIntention { get; set; }
        /// <summary>Calls on a wrong frequency the controller still answers before telling the pilot.</summary>
        public int OffFreqChancesLeft { get; set; } = 2;
        internal bool InitialContactComplete { get; set; }
        private Airport activeAirport;
        private Airport _fromAirport;
        private Airport ca81daeb0ccf5c9e2253aee0f4b3deb04;
        internal string FullReadback { get; set; } = "";
        private string HoldShortRunways = "";
        private string SpokenRoute = "";
        private bool hasIssuedFirstTaxiCommand;
        private readonly List<SpeechExchange> queuedAtcCalls = new List<SpeechExchange>();
        private readonly List<SpeechExchange> queuedAtcResponses = new List<SpeechExchange>();
        private readonly Dictionary<string, SpeechExchange> pendingClearanceMessageCommonGroundKeyed = new Dictionary<string, SpeechExchange>();
        private readonly Dictionary<string, SpeechExchange> pendingClearanceMessageCommonTowerKeyed = new Dictionary<string, SpeechExchange>();
        private bool _messageAlreadySent, _GPWSSpoken, _identingXPDR, _oscillateSplitPhrase, _checkingAssignedAltitude,
            _issuingNewAltitude;
        internal bool changeAltTo1800, myTrIsClimb;
        private bool _oscillateApproachHeading;
        private int _squawkSetForIdent, _lastAssignedHdg, speedsChecked, _lastCheckedXPDRCode,
            _followMessagesBuilt, _copilotFreqChanges;
        private DateTime _nextApproachHeadingWarning, _nextAssignedAltitudeWarning, _onInterceptSetup, courseTimer;
        private double _prevDistOffCourse, lastIAS, lastLongIAS;
        private float deltaYMagnitude, plannedBearing, rollingXtravel, rollingYAdjustment, xtravel;
        /// <summary>The traffic the controller reports to the pilot.</summary>
        private AIAcft _trafficAcft;
        /// <summary>The runway the aircraft holds short of.</summary>
        private Runway _holdShortRunway;
        #endregion

        #region Controller type
        internal bool ControllerIsTower() => ATC != null && ATC.IsEquivalentType(ATCCtlrType.Tower, AppSettings.InfoActsAsTower);
        internal bool ControllerIsGround() => ATC != null && ATC.IsEquivalentType(ATCCtlrType.Ground, false);
        internal bool ControllerIsATIS() => ATC != null && ATC.IsEquivalentType(ATCCtlrType.ATIS);

        /// <summary>The flight states in which this controller type reacts to flight triggers.</summary>
        private List<FlightState> GetFlightStates_ByControllerType(ATCCtlrType type)
        {
            var states = ATCMgr.ControllerFlightStates.Where(c => c.CtlrType == type).Select(c => c.FltState).ToList();
            return states.Count > 0 ? states : new List<FlightState> { FlightState.All };
        }
        #endregion

        #region Readbacks and records
        /// <summary>The altitude check of the descent calls that name the destination; the destination adds nothing to the check itself.</summary>
        public void CheckAssignedAltitude(ref SpeechExchange exch, bool EnforceMinAltitude, Airport destination) => CheckAssignedAltitude(ref exch, EnforceMinAltitude);

        /// <summary>The pilot read back: nothing more is waited for.</summary>
        internal void ClearReadbacks()
        {
            lastPhraseSpoken.Clear();
            Channel?.speechMgr.ReadbackPhrases.Clear();
            Channel?.speechExchangeMgr.ClearReadbackPending();
        }

        private void RecordAssignedInstruction(string key, string phrase) => assignedInstructions[key] = phrase;

        private void RecordResponsiveInstruction(string key, string phrase) => responsiveInstructions[key] = phrase;

        /// <summary>Shows the user an assignment (frequency, altimeter, voice...) in the ATC panels.</summary>
        private void SetAssignmentsForUser(string name, string value)
        {
            userAssignments[name] = value;
            NotifyGlobalPropertyChanged(name);
        }

        private void SendUpdate(string name, string value) => SetAssignmentsForUser(name, value);

        /// <summary>Records a step the controller took on its own (gate chosen, frequency changed...).</summary>
        internal void IntegrateSpeechExchange(string action, string value)
        {
            classLogger.Info(action + ": " + value);
            SetAssignmentsForUser(action, value);
        }

        /// <summary>The controller's state a panel or the speech queue asks for; "" when unknown.</summary>
        public string GetCurrentState(string name)
        {
            if (name == "AIrcraftControllerState")
                return ControllerIsTower() ? "AcftCtrlState_TowerControl" : ATC == null ? "" : "AcftCtrlState_" + ATC._Type;
            return userAssignments.TryGetValue(name, out string v) ? v : "";
        }

        /// <summary>A property of the controller tuned, by name (e.g. FacilityFrequency); "" when unknown.</summary>
        public string GetPropertyValue(string name)
        {
            if (ATC == null)
                return "";
            if (name == "FacilityFrequency")
                return ATC.SpokenFreq;
            return GetType().GetProperty(name)?.GetValue(this)?.ToString() ?? GetCurrentState(name);
        }

        /// <summary>A phrase kept in the hidden strings, by number.</summary>
        private static string F(string id) => A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(int.Parse(id));
        #endregion

        #region Hand-off
        /// <summary>
        /// Hands the pilot to a controller: the exchange tells the pilot to contact it (and the
        /// reply to switch), it becomes the assigned controller, and the copilot retunes the radio
        /// when the settings let it.
        /// </summary>
        private void SetATCController(ATCController ctlr, ref SpeechExchange exch, bool includeGreeting, bool lastIsCallSign)
        {
            if (ctlr == null || ATC == null || ctlr.Freq == ATC.Freq)
                return;
            SpeakControllerAssignment(ctlr, ref exch, includeGreeting, lastIsCallSign);
            if (Channel != null)
                Channel.ControllerChanging = true;
            if (AppSettings.CopilotChangesFreq)
                ComChannelMgr.CopilotChangeFrequencies();
        }

        /// <summary>The airport the flight is going to.</summary>
        private Airport GetTargetAirport() => DataMgr.ATCFltPlan?.DestinationAirport ?? DataMgr.GPSFltPlan?.DestinationAirport;

        /// <summary>Hands the arriving pilot to the destination's approach controller (the tower where there is none).</summary>
        private void SetAirportController(ref SpeechExchange exch)
        {
            Airport dest = GetTargetAirport();
            if (dest == null)
                return;
            if (ATCMgr.AssignApproachController(dest) || ATCMgr.AssignTowerController(dest) || ATCMgr.AssignCTAFController(dest))
                SetATCController(ATCMgr.AssignedController, ref exch, false, true);
            DataMgr.FltStateMgr.LongHandledTriggers.Add(AppSettings.GiveSuggestedApproachATCsTrigger);
        }

        private void SetApproachReportingAndConnect(ref SpeechExchange exch) => SetAirportController(ref exch);
        #endregion

        #region Flight triggers
        // Reactions to the flight triggers RespondToFlightTrigger passes on. Leaving the airport
        // area hands the pilot on (OutboundATC), approaching the destination hands the pilot to
        // its controllers (InboundATC), top of descent starts the descent. The ground, runway and
        // approach triggers go to the handlers of the other parts (runway crossing, takeoff and
        // landing events, approach waypoints and final); the triggers left empty have no handler in this version: the controller says nothing.
        private void OnReachedDepartureRadius(ref SpeechExchange xa) => OutboundATC(ref xa);
        private void OnReachedTowerRadius(ref SpeechExchange xa) => OutboundATC(ref xa);
        private void OnReachedCenterRadius(ref SpeechExchange xa) => OutboundATC(ref xa);
        private void OnReachedDepartureManualTermination(ref SpeechExchange xa) => OutboundATC(ref xa);
        private void OnReachedApproachRadius(ref SpeechExchange xa) => InboundATC(ref xa);
        /// <summary>At the destination's tower radius approach hands a VFR arrival to the tower, once; other flights are handled as approaching the destination.</summary>
        private void OnReachedDestinationTowerRadius(ref SpeechExchange xa)
        {
            if (!new[] { FlightState.VFRArrival, FlightState.VFRFlightFollowArrival }.Contains(DataMgr.FltStateMgr.State) || ControllerIsTower())
            {
                InboundATC(ref xa);
                return;
            }
            DataMgr.FltStateMgr.LongHandledTriggers.Add(FlightTrigger.ReachedDestinationTowerRadius.ToString());
            if (ATCMgr.AssignTowerController(GetTargetAirport()))
                SetATCController(ATCMgr.AssignedController, ref xa, false, true);
        }
        private void OnReachedArrivalSetup(ref SpeechExchange xa) => InboundATC(ref xa);
        private void OnReachedTOD(ref SpeechExchange xa) => OnTODAsync(ref xa);
        private void OnReachedTODNextAltitude(ref SpeechExchange xa) => OnTODNextAltitudeAsync(ref xa);
        private void OnTODAsync(ref SpeechExchange xa) => ControllerDescend(ref xa);
        private void OnTODNextAltitudeAsync(ref SpeechExchange xa) => ControllerDescend(ref xa);
        private void OnReachedNextFltPlanWaypoint(ref SpeechExchange xa) => InboundATC(ref xa);
        private void OnAircraftLiftoff(ref SpeechExchange xa) => txFltStateMgr_AircraftLiftoffEvent(ref xa);
        private void OnClearOfActiveRunway(ref SpeechExchange xa) => txFltStateMgr_ArrivingAtParkingEvent(ref xa);
        private void OnOffAssignedFrequency(ref SpeechExchange xa) { }
        private void OnLineUpPositionClear(ref SpeechExchange xa) => txFltStateMgr_AwaitingTakeOffClearanceEvent(ref xa);
        private void OnNumberOneForDeparture(ref SpeechExchange xa) { }
        private void OnNumberOneToCross(ref SpeechExchange xa) => CheckRunwayCross(ref xa);
        private void OnRunwayClearForTaxi(ref SpeechExchange xa) => CheckRunwayCross(ref xa);
        private void OnRunwayClearToCross(ref SpeechExchange xa) => CheckRunwayCross(ref xa);
        private void OnTaxiOntoRunway(ref SpeechExchange xa) => CheckRunwayCross(ref xa);
        private void OnFinalClearForTakeoff(ref SpeechExchange xa) => txFltStateMgr_AwaitingTakeOffClearanceEvent(ref xa);
        /// <summary>Holding in position on the runway (lined up and waiting, or at the takeoff point), the runway clear: the takeoff is cleared.</summary>
        private void OnRunwayClearForTakeoff(ref SpeechExchange xa)
        {
            DataMgr.FltStateMgr.State = FlightState.ClearedForTakeoff;
            txFltStateMgr_HoldingInPositionEvent(ref xa);
        }
        private void OnReachedApproachDelayedDescent(ref SpeechExchange xa) => StepDownToVectoredAltitude(ref xa);
        /// <summary>Runway and final are clear: the waiting crossing is cleared (while a hold point remains to pass).</summary>
        private void OnClearedToCrossRunway(ref SpeechExchange xa)
        {
            if (DataMgr.FltStateMgr.RunwayToCross != null && DataMgr.userAcft.NextHoldPoint != null)
                ClearToCross(DataMgr.FltStateMgr.RunwayToCross, ref xa);
            else
                CheckRunwayCross(ref xa);
        }
        private void OnReachedApproachInitialFix(ref SpeechExchange xa) => OnFinalFix(ref xa);
        private void OnReachedInboundToFAF(ref SpeechExchange xa) => OnFinalApproachCourse(ref xa);
        private void OnDynamicFlightTrigger(ref SpeechExchange xa) => MakeSpeechExchange__FollowRunwayProcOut(ref xa);
        private void OnDirectToWaitOver(ref SpeechExchange xa) => ResetDirectToWaitAcknowledged(ref xa);
        private void OnReachedApproachStartPoint(ref SpeechExchange xa) => HandleReachedApproachStartPoint(ref xa);
        private void OnReachedVectorStartPoint(ref SpeechExchange xa) => ProcessApproach(ref xa);
        private void OnReachedVectoredApproachTODDistance(ref SpeechExchange xa) { }
        private void OnReachedFirstVectoredApproachWaypoint(ref SpeechExchange xa) => OnWaypointTransition(ref xa);
        private void OnReachedNextVectoredApproachWaypoint(ref SpeechExchange xa) => OnWaypointTransition(ref xa);
        private void OnReachedLastVectoredApproachWaypoint(ref SpeechExchange xa) => OnWaypointTransition(ref xa);
        private void OnReachedNextVectoredApproachAltitude(ref SpeechExchange xa) => StepDownToVectoredAltitude(ref xa);
        private void OnArrivedAtCrossRunwayHoldPt(ref SpeechExchange xa) => RequestRunwayCrossing(ref xa);
        /// <summary>At the departure runway ground hands the pilot to the airport's tower.</summary>
        private void OnArrivedAtDepartureRunway(ref SpeechExchange xa) => NotifyArrived(ref xa);
        private void OnArrivedAtTakeoffPoint(ref SpeechExchange xa) => txFltStateMgr_TakingOff(ref xa);
        private void OnLandingTouchdown(ref SpeechExchange xa) => txFltStateMgr_LandingEvent(ref xa);
        private void OnReachedFirstSTARWaypoint(ref SpeechExchange xa) { }
        private void OnReachedLastSTARWaypoint(ref SpeechExchange xa) { }
        private void OnReachedNextApproachWaypoint(ref SpeechExchange xa) => OnPerformWpt(ref xa);
        private void OnReachedLastApproachWaypoint(ref SpeechExchange xa) => OnFinalApproachFix(ref xa);
        private void OnReturnedToCourse(ref SpeechExchange xa) { }
        /// <summary>At two miles the approach controller hands the pilot to the tower (or clears the landing where there is none); the tower clears the landing.</summary>
        private void OnReached2MileFinal(ref SpeechExchange xa)
        {
            if (ControllerIsTower())
                IssueFinalApproachClearance(ref xa);
            else
                HandleTowerHandoffOrLandingClearance(ref xa);
        }
        private void OnReached1MileFinal(ref SpeechExchange xa) => CheckRunwayTrafficOnFinal(ref xa);

        /// <summary>Once a trigger's call is built, the exchange is said (when it holds more than the call sign).</summary>
        private void CorrectCallsigns(ref SpeechExchange xa, bool checkCallSign)
        {
            if (xa != null && !string.IsNullOrWhiteSpace(xa.InitialPhrase))
                AddToSpeechExchange(ref xa, checkCallSign);
        }
        #endregion
    }
}
