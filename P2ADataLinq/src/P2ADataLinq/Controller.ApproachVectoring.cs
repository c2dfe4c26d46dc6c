/*
 * Drives the controller side of an approach for the user's aircraft, turning flight-plan progress
 * and runway traffic into state changes and phrases on a shared SpeechExchange. The handlers read
 * and write the flight state manager's State, its HandledTriggers and LongHandledTriggers sets
 * (string keys that stop a step from repeating) and its ConditionFlags, along with ATCMgr's
 * assignments. CheckApproachWaypointProgress watches the next waypoint, hands off to the tower
 * once and marks the final step. IssueFinalApproachClearance adds that same key, which also ends
 * the watching, and moves the state to ClearedToLand. HandleTowerHandoffOrLandingClearance either
 * switches to a tower or clears the landing itself, then, unless it returned early, runs
 * CheckRunwayTrafficOnFinal, which sends the aircraft to the pattern or a missed approach when the
 * runway is occupied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;
using NLog;
using System.Net.Http;
using GMap.NET;
using System.Runtime.Serialization.Json;
using Microsoft.Win32;
using P2ADataLinq;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
	public partial class Controller : NotifyPropertyChangedBase
	{
        /// <summary>
        /// Points the aircraft at its next vectored waypoint, taking the heading from that
        /// waypoint's Track and the altitude from its TargetAltitude, then adds a landing clearance
        /// unless one is already held. Every step appends to the same sx, so the order of the calls
        /// sets the order of the phrases.
        /// </summary>
        private void IssueVectorToNextWaypoint(ref SpeechExchange sx)
        {
            classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(63938));
            DataMgr.FltStateMgr.IsOffApproachCourse = false;
            // The rounded track becomes ATCMgr.NewAssignedHeading, and the same value is copied
            // into the three fields below before TurnToHeading and HandleHeadings are called.
            ATCMgr.NewAssignedHeading = Helper.RoundedHeading(DataMgr.userAcft.NextATCVectoredWpt.Track, 5);
            this.cad3b720fbb2d07570fc69c9a53142002 = ATCMgr.NewAssignedHeading;
            this.c1061635439e1435d4f207d2ab2450e64 = ATCMgr.NewAssignedHeading;
            this.c289cc466e2c1a10d5e8d2feca25bd1ef = ATCMgr.NewAssignedHeading;
            // Only the sign of TurnToHeading's result picks the side: zero or positive gives Right
            // and negative gives Left, so a change of 0 is reported as a right turn.
            int headingChange = DataMgr.userAcft.TurnToHeading(ATCMgr.NewAssignedHeading);
            P2AEnums.TurnDirection turnDir = P2AEnums.TurnDirection.Left;
            if (headingChange >= 0)
            {
                turnDir = P2AEnums.TurnDirection.Right;
            }
            this.HandleHeadings(ref sx, false, true, false, turnDir);
            // _issuingNewAltitude is raised just around CheckAssignedAltitude, which runs after
            // NewAssignedAltitude is set so it works with the waypoint's target altitude.
            this._issuingNewAltitude = true;
            ATCMgr.NewAssignedAltitude = DataMgr.userAcft.NextATCVectoredWpt.TargetAltitude;
            this.CheckAssignedAltitude(ref sx, true, true, false, false);
            this._issuingNewAltitude = false;
            // A touch-and-go clearance also counts as already cleared, so no second landing
            // clearance is added in that state.
            if ((DataMgr.FltStateMgr.State != P2AEnums.FlightState.ClearedToLand) && (DataMgr.FltStateMgr.State != P2AEnums.FlightState.ClearedTouchAndGo))
            {
                SpeechHelper.InitiateClearToLand(ref sx, this.Airport);
            }
        }

        /// <summary>
        /// Plain accessor over _isNewWaypoint with no checks or side effects.
        /// </summary>
        public bool IsNewWaypoint
        {
            get { return this._isNewWaypoint; }
            set { this._isNewWaypoint = value; }
        }


        /// <summary>
        /// Works only while the approach is flown along its named waypoints. The outer test skips
        /// everything once the final-step key is in LongHandledTriggers, once the next waypoint is
        /// a missed approach waypoint, or once the state is ClearedToLand.
        /// </summary>
        private void CheckApproachWaypointProgress(ref SpeechExchange sx)
        {
            if (!(DataMgr.FltStateMgr.LongHandledTriggers.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(8333)) || (ATCMgr.AssignedApproach.MAWpts.Contains(DataMgr.ATCFltPlan.NextWpt) || (DataMgr.FltStateMgr.State == P2AEnums.FlightState.ClearedToLand))))
            {
                // When connected to the simulator and the plan has no next waypoint, one is chosen
                // from the aircraft's current position before the identifier is logged and
                // compared below.
                if (P2ASIM.IsConnected && (DataMgr.ATCFltPlan.NextWpt == null))
                {
                    // SetNearestActiveWpt runs on a clone of the plan, and that clone is handed
                    // back to the flight plan manager.
                    FltPlan flt = DataMgr.ATCFltPlan.Clone();
                    flt.SetNearestActiveWpt(DataMgr.userAcft.Position);
                    DataMgr.fltPlanMgr.SetATCFltPlan(flt);
                }
                classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64015) + DataMgr.ATCFltPlan.NextWpt.Identifier);
                // The tower handoff happens at most once: its key must be absent, the controller
                // must not be a tower, and the next waypoint must be one of two fixed identifiers,
                // the IAF or IF, or the first final waypoint, or the IF must already be passed.
                if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(7882)) && !ATCMgr.AssignedController.IsTower && ((DataMgr.ATCFltPlan.NextWpt.Identifier == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(3554)) || (DataMgr.ATCFltPlan.NextWpt.Identifier == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1801)) || DataMgr.ATCFltPlan.NextWpt.Matches(ATCMgr.AssignedApproach.IAF) || DataMgr.ATCFltPlan.NextWpt.Matches(ATCMgr.AssignedApproach.IF) || ATCMgr.AssignedApproach.IF.Passed || ReferenceEquals(ATCMgr.AssignedApproach.IF, DataMgr.ATCFltPlan.NextWpt) || ATCMgr.AssignedApproach.FinalWpts.First<Wpt>().Matches(DataMgr.ATCFltPlan.NextWpt)))
                {
                    // The key is added before AssignTowerController, so a failed assignment is not
                    // tried again on later calls.
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(7882));
                    if (ATCMgr.AssignTowerController(DataMgr.ATCFltPlan.DestinationAirport))
                    {
                        this.SetATCController(ATCMgr.AssignedController, ref sx, false, true);
                    }
                }
                // Compares by reference with the second-to-last named waypoint; with named
                // waypoints A, B, C, D the index is 4 - 2 = 2, which is C. Reaching it adds the
                // final-step key, which makes the outer test false on every later call. The list
                // needs at least two entries.
                if (ReferenceEquals(ATCMgr.AssignedApproach.NamedWpts[ATCMgr.AssignedApproach.NamedWpts.Count - 2], DataMgr.ATCFltPlan.NextWpt))
                {
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(8333));
                }
                else
                {
                    // Until that waypoint is reached, a short-lived key is removed from
                    // HandledTriggers on each pass, which lets the step it guards fire again.
                    DataMgr.FltStateMgr.HandledTriggers.Remove(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(8388));
                }
            }
        }


        /// <summary>
        /// The final-step key is added whatever the state, which also stops
        /// CheckApproachWaypointProgress; the clearance itself is issued only from
        /// ClearedForApproach.
        /// </summary>
        private void IssueFinalApproachClearance(ref SpeechExchange sx)
        {
            classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64080));
            DataMgr.FltStateMgr.LongHandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(8333));
            if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.ClearedForApproach)
            {
                if (this.ControllerIsTower())
                {
                    // The tower clears the landing, as the other controllers' clearance does.
                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedToLand;
                    // The runway traffic list is refreshed here so the count below is for the
                    // assigned runway.
                    DataMgr.AITrafficMgr.UpdateAITrafficOnRunway(ATCMgr.AssignedRunway);
                    // With an empty runway and the aircraft closer than 2.0, in DistanceTo's
                    // units, to the runway position, the standard clear-to-land call replaces the
                    // winds phrase and the method returns. The state is already ClearedToLand
                    // either way.
                    if (((DataMgr.AITrafficMgr.AITrafficOnRunway.Count == 0) && (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position) < 2.0)))
                    {
                        SpeechHelper.InitiateClearToLand(ref sx, this.Airport);
                        return;
                    }
                    // Spoken strings use SpokenName and displayed strings use RwyName; initial
                    // phrases are appended to, while response phrases are replaced.
                    sx.InitialPhrase += SpeechGenerator.SpokenWinds(this.Airport) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64135) + ATCMgr.AssignedRunway.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64198);
                    sx.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64239) + ATCMgr.AssignedRunway.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                    sx.DisplayPhrase += SpeechGenerator.DisplayWinds(this.Airport) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64135) + ATCMgr.AssignedRunway.RwyName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64198);
                    sx.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64239) + ATCMgr.AssignedRunway.RwyName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                }
                else
                {
                    // Away from the tower the assigned altitude is recomputed and checked first,
                    // so its phrase comes before the winds and landing text appended below.
                    this._issuingNewAltitude = true;
                    ATCMgr.SetAssignedAltitude();
                    this.CheckAssignedAltitude(ref sx, false, true, false, false);
                    this._issuingNewAltitude = false;
                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedToLand;
                    sx.InitialPhrase += SpeechGenerator.SpokenWinds(this.Airport) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64298);
                    sx.DisplayPhrase += SpeechGenerator.DisplayWinds(this.Airport) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64298);
                }
            }
        }


        /// <summary>
        /// Acts only for a tower controller after a landing or touch-and-go clearance, though the
        /// trigger key is added before those checks and so is set on every call. A clear runway
        /// sets ATCMgr.KillTrafficAlerts; an occupied one replaces the clearance with pattern entry
        /// or a missed approach.
        /// </summary>
        private void CheckRunwayTrafficOnFinal(ref SpeechExchange sx)
        {
            classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64428));
            DataMgr.FltStateMgr.HandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9330));
            if (this.ControllerIsTower() && ((DataMgr.FltStateMgr.State == P2AEnums.FlightState.ClearedTouchAndGo) || (DataMgr.FltStateMgr.State == P2AEnums.FlightState.ClearedToLand)))
            {
                DataMgr.AITrafficMgr.UpdateAITrafficOnRunway(ATCMgr.AssignedRunway);
                if (DataMgr.AITrafficMgr.AITrafficOnRunway.Count > 0)
                {
                    float patternAlt;
                    string aPDirectionStr;
                    // Pattern entry is used for visual and VFR pattern approaches or when the
                    // state is VectoredVisualApproach; every other approach type is sent around.
                    if (new P2AEnums.ApproachType[] { P2AEnums.ApproachType.Visual, P2AEnums.ApproachType.VFROverheadPattern, P2AEnums.ApproachType.VFRPattern }.Contains(ATCMgr.AssignedApproachType) || (DataMgr.FltStateMgr.State == P2AEnums.FlightState.VectoredVisualApproach))
                    {
                        // Rounds to the nearest 100 ft with Math.Round's default to-even midpoint
                        // rule: 1049 gives 10.49, then 10, then 1000; 1150 gives 11.5, then 12,
                        // then 1200; 1050 gives 10.5, then 10, then 1000.
                        patternAlt = (float) (Math.Round((ATCMgr.AssignedRunway.PatternAltFt / 100.0), 0) * 100.0);
                        aPDirectionStr = ATCMgr.AssignedRunway.PatternDir;
                        // A null or empty PatternDir falls back to a fixed direction string.
                        if (string.IsNullOrEmpty(aPDirectionStr))
                        {
                            aPDirectionStr = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64471);
                        }
                        // The flag is added only when absent, so ConditionFlags keeps a single
                        // copy.
                        if (!DataMgr.FltStateMgr.ConditionFlags.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64480)))
                        {
                            DataMgr.FltStateMgr.ConditionFlags.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64480));
                        }
                        sx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64501) + aPDirectionStr + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64580) + SpeechGenerator.GenerateAltitudePhonetic(Conversions.ToInteger(patternAlt), this.TransitionAltitude, null, false) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                        sx.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64643) + aPDirectionStr + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64696);
                        sx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64501) + aPDirectionStr + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64580) + SpeechGenerator.AltitudeDisplay((int) patternAlt, this.TransitionAltitude, true) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                        sx.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64643) + aPDirectionStr + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64696);
                        DataMgr.FltStateMgr.State = P2AEnums.FlightState.LandingPattern;
                    }
                    else
                    {
                        // State and a long-handled key are set before the phrases are built, and
                        // ReturnToApproachController runs last with the same sx, after the
                        // go-around text is in place.
                        DataMgr.FltStateMgr.State = P2AEnums.FlightState.MissedApproach;
                        DataMgr.FltStateMgr.LongHandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64717));
                        if (!DataMgr.FltStateMgr.ConditionFlags.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64480)))
                        {
                            DataMgr.FltStateMgr.ConditionFlags.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64480));
                        }
                        sx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64764) + ATCMgr.AssignedApproach.TypeStr + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64889) + ATCMgr.AssignedApproach._Runway.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                        sx.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64912) + ATCMgr.AssignedApproach.TypeStr + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64889) + ATCMgr.AssignedApproach._Runway.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                        sx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64764) + ATCMgr.AssignedApproach.TypeStr + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64889) + ATCMgr.AssignedApproach._Runway.RwyName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                        sx.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64912) + ATCMgr.AssignedApproach.TypeStr + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64889) + ATCMgr.AssignedApproach._Runway.RwyName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                        this.ReturnToApproachController(ref sx);
                    }
                }
                else
                {
                    // No traffic on the runway, so the clearance stands and traffic alerts are
                    // switched off.
                    ATCMgr.KillTrafficAlerts = true;
                }
            }
        }


        /// <summary>
        /// A non-tower controller either hands off to a tower or, for approach or center
        /// controllers, clears the landing itself. After that, runway traffic is checked on every
        /// path that does not return early.
        /// </summary>
        private void HandleTowerHandoffOrLandingClearance(ref SpeechExchange sx)
        {
            classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(64975));
            DataMgr.FltStateMgr.HandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9295));
            if (!this.ControllerIsTower() && (DataMgr.FltStateMgr.State != P2AEnums.FlightState.ClearedToLand))
            {
                // The controller's airport is preferred and the plan's destination is the
                // fallback; if both are null the method returns before any runway check.
                Airport airport = this.Airport ?? DataMgr.ATCFltPlan?.DestinationAirport;
                if (airport == null)
                {
                    return;
                }
                // A successful tower assignment returns at once, so neither the landing clearance
                // nor the traffic check below runs on this call.
                if (ATCMgr.AssignTowerController(airport))
                {
                    this.SetATCController(ATCMgr.AssignedController, ref sx, false, true);
                    return;
                }
                // A center controller clears the landing only once, guarded by the long-handled
                // key added below; an approach controller has no such guard.
                if ((ATCMgr.AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Approach, false) || (ATCMgr.AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Center, false) && !DataMgr.FltStateMgr.LongHandledTriggers.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(63827)))) && (DataMgr.FltStateMgr.State != P2AEnums.FlightState.ClearedToLand))
                {
                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedToLand;
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(63827));
                    // With no tower controllers at the airport, a phrase naming the destination is
                    // added first.
                    if (airport.TowerControllers.Count == 0)
                    {
                        sx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(62217) + DataMgr.ATCFltPlan.DestinationAirport.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                        sx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(62217) + DataMgr.ATCFltPlan.DestinationAirport.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                    }
                    // The departure airport position call is skipped when InitialPhrase already
                    // contains a certain fixed text, so it is not repeated.
                    if (!sx.InitialPhrase.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(62264)))
                    {
                        SpeechHelper.AirportPositionCall(ref sx, DataMgr.ATCFltPlan.DepartureAirport, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(36654));
                    }
                    SpeechHelper.AddPhraseWindsToNoTower(ref sx, false);
                    sx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(62289);
                    sx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(62289);
                    // An empty response is started with a fixed phrase and a salutation; otherwise
                    // a salutation and a closing string are appended to what earlier steps wrote.
                    if (string.IsNullOrEmpty(sx.ResponsePhrase))
                    {
                        sx.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(62342) + SpeechGenerator.SpokenRandomSalutation(true);
                        sx.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(62342) + SpeechGenerator.SpokenRandomSalutation(true);
                    }
                    else
                    {
                        sx.ResponsePhrase += SpeechGenerator.SpokenRandomSalutation(true) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                        sx.DisplayResponsePhrase += SpeechGenerator.SpokenRandomSalutation(true) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                    }
                }
            }
            // Refreshed here because CheckRunwayTrafficOnFinal refreshes only for a tower
            // controller, while the count below is read in every case.
            DataMgr.AITrafficMgr.UpdateAITrafficOnRunway(ATCMgr.AssignedRunway);
            this.CheckRunwayTrafficOnFinal(ref sx);
            // When traffic remains on the runway, the same string is appended to all four phrases,
            // after whatever CheckRunwayTrafficOnFinal added.
            if (DataMgr.AITrafficMgr.AITrafficOnRunway.Count > 0)
            {
                sx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(65018);
                sx.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(65018);
                sx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(65018);
                sx.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(65018);
            }
        }

    }
}
