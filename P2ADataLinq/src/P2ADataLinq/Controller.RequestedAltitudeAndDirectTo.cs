/*
 * Partial Controller methods that turn controller descent requests and direct-to clearances into
 * new assigned altitudes and flight-state trigger changes. AssignControllerRequestedAltitude steps
 * NextAssignedAltitude down toward TargetAltitude by ctrlAltitudeUpdate_. It bounds the result by
 * the next waypoint's MinSafeAltitude, the plan's FlightMinAltitude and the old assignment, then
 * passes it to CheckAssignedAltitude. Trigger strings in HandledTriggers and LongHandledTriggers
 * act as shared state: RequestFurtherDescent and InvalidateDescendToWpt are added as in-progress
 * markers and removed again on every exit that follows their addition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region Private Methods
        /// <summary>
        /// Runs only when a flight plan exists, the initial descent fix crossing is already
        /// handled, no further-descent request is in progress, and no descent-cleared altitude is
        /// recorded.
        /// </summary>
        private void AssignControllerRequestedAltitude(ref Speech.SpeechExchange se_)
        {
     
            if (DataMgr.ATCFltPlan == null)
                return;
            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains(P2AEnums.LongFlightTriggerName.AtcDescentClearedAltitude.ToString()) ||
                DataMgr.FltStateMgr.HandledTriggers.Contains(P2AEnums.FlightTriggerName.RequestFurtherDescent.ToString()) ||
                !DataMgr.FltStateMgr.LongHandledTriggers.Contains(P2AEnums.LongFlightTriggerName.ApproachInitialDescentFixCrossing.ToString()))
                return;
            Log.Info("--Processing Controller Request for Further Descent..");
            // Used as a ceiling through Math.Min further down, so the new assignment never rises
            // above the current one.
            int OldAssignedAltitude = ATCMgr.AssignedAltitude;   //The pilot may assign this altitude or more or less based on the pilot response to controller instruction..
            DataMgr.FltStateMgr.HandledTriggers.Add(P2AEnums.FlightTriggerName.RequestFurtherDescent.ToString());
            // In vectored arrival or visual approach states the target is raised to at least
            // ApproachInitialDescentAltitude, so stepping never goes below it.
            if (new P2AEnums.FlightState[] { P2AEnums.FlightState.IFRVectoredArrival,P2AEnums.FlightState.VectoredVisualApproach}.Contains(DataMgr.FltStateMgr.State))
                ATCMgr.TargetAltitude = Math.Max(ATCMgr.TargetAltitude, DataMgr.FltStateMgr.ApproachInitialDescentAltitude);

            request_confirmed_ = true; ///Flag variable..set to false after response settled down...
            // Clamping here leaves NextAssignedAltitude at or below AssignedAltitude, so the
            // following test holds only when they are equal, that is, when no lower step is
            // already pending.
            if (ATCMgr.NextAssignedAltitude > ATCMgr.AssignedAltitude)
                ATCMgr.NextAssignedAltitude = ATCMgr.AssignedAltitude;

            if (ATCMgr.AssignedAltitude <= ATCMgr.NextAssignedAltitude)
            {
                if (ATCMgr.NextAssignedAltitude > ATCMgr.TargetAltitude)
                {
                    ATCMgr.NextAssignedAltitude -= ctrlAltitudeUpdate_;
                    // Snaps to the target once within max(2000, DescentRate) of it; with target
                    // 10000 and DescentRate 1500, a stepped value of 11500 becomes 10000, while
                    // 12000 is kept.
                    if (ATCMgr.NextAssignedAltitude < ATCMgr.TargetAltitude + Math.Max(2000, DataMgr.ATCFltPlan.DescentRate))
                        ATCMgr.NextAssignedAltitude = ATCMgr.TargetAltitude;
                }
            }

            if(DataMgr.ATCFltPlan.NextWpt != null)
            {
                // A step below the next waypoint's minimum safe altitude is recorded as the
                // desired altitude and flagged with a dynamic trigger, and the step is held at
                // that minimum instead.
                if (ATCMgr.NextAssignedAltitude < DataMgr.ATCFltPlan.NextWpt.MinSafeAltitude)
                {
                    DataMgr.FltStateMgr.DesiredDescendToAltitude= ATCMgr.NextAssignedAltitude;
                    DataMgr.FltStateMgr.DynamicFlightTriggers.Add(P2AEnums.DynamicsFlightTriggerName.ControllerAltitudeClampDown.ToString());
                    ATCMgr.NextAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.MinSafeAltitude;

                    // The clamped altitude is issued only if it is more than 500 below the current
                    // assignment; with assigned 8000 and minimum 7000, 7000 < 7500, so 7000 is
                    // issued.
                    if (ATCMgr.NextAssignedAltitude < ATCMgr.AssignedAltitude-500)
                    {
                        ATCMgr.NewAssignedAltitude = Math.Min(OldAssignedAltitude, ATCMgr.NextAssignedAltitude);
                        CheckAssignedAltitude(ref se_,true);
                    }
                    request_confirmed_ = false;
                    DataMgr.FltStateMgr.HandledTriggers.Remove(P2AEnums.FlightTriggerName.RequestFurtherDescent.ToString());
                    return;
                }
            }
            if (ATCMgr.NextAssignedAltitude < ATCMgr.AssignedAltitude+1000 )
            {
                if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.IFRDescent)
                {
                    // During IFR descent, a lower crossing altitude at the next waypoint takes
                    // precedence over the stepped value.
                    if (DataMgr.ATCFltPlan.NextWpt != null && DataMgr.ATCFltPlan.NextWpt.TargetAltitude < ATCMgr.NextAssignedAltitude)
                        ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.TargetAltitude;
                    else
                        ATCMgr.NewAssignedAltitude = ATCMgr.NextAssignedAltitude;
                }
                else
                    ATCMgr.NewAssignedAltitude = ATCMgr.NextAssignedAltitude;
                // Floors the assignment at the flight's minimum altitude, without letting it rise
                // above the old assignment.
                if (ATCMgr.NewAssignedAltitude < DataMgr.ATCFltPlan.FlightMinAltitude)
                {
                    ATCMgr.NewAssignedAltitude = Math.Min(OldAssignedAltitude, DataMgr.ATCFltPlan.FlightMinAltitude);
                    ATCMgr.NextAssignedAltitude = ATCMgr.NewAssignedAltitude;
                }
                // Reaching the target marks the initial descent fix crossing as handled, and moves
                // the state to IFR descent unless the flight is on a vectored arrival or visual
                // approach.
                if (ATCMgr.NewAssignedAltitude <= ATCMgr.TargetAltitude)
                {
                    ATCMgr.NewAssignedAltitude = ATCMgr.TargetAltitude;
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(P2AEnums.LongFlightTriggerName.ApproachInitialDescentFixCrossing.ToString());
                    if (!new P2AEnums.FlightState[] { P2AEnums.FlightState.VectoredVisualApproach,P2AEnums.FlightState.IFRVectoredArrival}.Contains(DataMgr.FltStateMgr.State))
                        DataMgr.FltStateMgr.State = P2AEnums.FlightState.IFRDescent;

                }

                // On the first descent from at or above TransitionAltitude to below it, the
                // airport controller is set, unless the phrase already announces a frequency
                // switch. A default response is supplied first if none exists.
                if (OldAssignedAltitude >= TransitionAltitude)
                {
                    if (ATCMgr.NewAssignedAltitude < TransitionAltitude)
                    {
                        if (!se_.InitialPhrase.Contains("SWITCH TO"))
                        {
                            if (!se_.InitialPhrase.ToLower().Contains("switching to"))
                            {
                                if (string.IsNullOrEmpty(se_.ResponsePhrase))
                                {
                                    se_.ResponsePhrase = " Descend...";
                                    se_.DisplayResponsePhrase = " Descend...";
                                }
                                SetAirportController(ref se_);
                            }
                        }
                    }
                }
                // The final ceiling, reapplied after the target and transition adjustments.
                ATCMgr.NewAssignedAltitude = Math.Min(OldAssignedAltitude, ATCMgr.NewAssignedAltitude);
                ATCMgr.NextAssignedAltitude = ATCMgr.NewAssignedAltitude;

                CheckAssignedAltitude(ref se_,true);
            }
            request_confirmed_ = false;
            DataMgr.FltStateMgr.HandledTriggers.Remove(P2AEnums.FlightTriggerName.RequestFurtherDescent.ToString());
        }


        /// <summary>
        /// Appends the descend-before-waypoint clause to both phrases. The spoken version uses the
        /// phonetic identifier and the displayed version uses the raw identifier; the existing
        /// response phrases are replaced.
        /// </summary>
        private void AssignATCTODAltitude(ref Speech.SpeechExchange se_)
        {
            Log.Info("--Processing Controller Request for ATC TOD Altitude Assignment..");

            se_.InitialPhrase +="..Descend to " + SpeechGenerator.AltitudeSpoken(DataMgr.ATCFltPlan.TODDescendToWpt.TargetAltitude, 0) +
                " Before Reaching Waypoint " + SpeechGenerator.GeneratePhonetic(DataMgr.ATCFltPlan.TODDescendToWpt.Identifier);
            se_.ResponsePhrase = "Descending...";
            se_.DisplayPhrase += "..Descend to " + SpeechGenerator.AltitudeDisplay(DataMgr.ATCFltPlan.TODDescendToWpt.TargetAltitude, 0, true) +
                " Before Reaching Waypoint " + DataMgr.ATCFltPlan.TODDescendToWpt.Identifier;
            se_.DisplayResponsePhrase = "Descending...";
        }
        private void AssignDirectToNextWaypoint(ref Speech.SpeechExchange se_)
        {
            Log.Info("Assigned Next Waypoint - " + DataMgr.ATCFltPlan.NextWpt.Identifier + " @ " + DateTime.Now.ToLongTimeString());

            // The InvalidateDescendToWpt marker blocks reentry while this check runs, and the
            // finally block always clears it.
            if (!DataMgr.FltStateMgr.HandledTriggers.Contains(P2AEnums.FlightTriggerName.InvalidateDescendToWpt.ToString()))
            {
                try
                {
                    DataMgr.FltStateMgr.HandledTriggers.Add(P2AEnums.FlightTriggerName.InvalidateDescendToWpt.ToString());
                    if (!AppSettings.ATCIgnoresSIDAltitudeRestrictions)
                    {
                        if (DataMgr.FltStateMgr.LongHandledTriggers.Contains(P2AEnums.LongFlightTriggerName.ProcedureSIDCleared.ToString()))
                        {
                            if (ATCMgr.AssignedSID != null)
                            {
                                if (ATCMgr.AssignedSID.AtBelowOrBetweenAltitudeConstrainedWaypoints.Count > 0)
                                {
                                    // The last at, below or between constrained SID waypoint lies
                                    // before the next waypoint in DisplayRoute, so the SID
                                    // altitude restrictions are behind the aircraft. Altitude
                                    // control passes to the controller, and the SID-cleared
                                    // trigger is dropped.
                                    if (DataMgr.ATCFltPlan.DisplayRoute.IndexOf(ATCMgr.AssignedSID.AtBelowOrBetweenAltitudeConstrainedWaypoints.Last()) <
                                        DataMgr.ATCFltPlan.DisplayRoute.IndexOf(DataMgr.ATCFltPlan.NextWpt))
                                    {
                                        DataMgr.FltStateMgr.ControllerSetAltitude = true;
                                        DataMgr.FltStateMgr.LongHandledTriggers.Remove(P2AEnums.LongFlightTriggerName.ProcedureSIDCleared.ToString());
                                        return;
                                    }
                                }
                            }
                            // With no SID or no constrained waypoints, altitude control is
                            // released in the same way; this path has no early return.
                            if (ATCMgr.AssignedSID == null || ATCMgr.AssignedSID.AtBelowOrBetweenAltitudeConstrainedWaypoints.Count == 0)
                            {
                                DataMgr.FltStateMgr.LongHandledTriggers.Remove(P2AEnums.LongFlightTriggerName.ProcedureSIDCleared.ToString());
                                DataMgr.FltStateMgr.ControllerSetAltitude = true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are logged and not rethrown, so a failure here does not interrupt
                    // the caller.
                    Log.Error("Error in AssignDirectToNextWaypoint() - " + e.ToString());

                }
                finally
                {
                    DataMgr.FltStateMgr.HandledTriggers.Remove(P2AEnums.FlightTriggerName.InvalidateDescendToWpt.ToString());
                }
            }
           
        }
        /// <summary>
        /// The speech exchange is not used; only the direct-to wait is stopped.
        /// </summary>
        private void ResetDirectToWaitAcknowledged(ref Speech.SpeechExchange se_)
        {
            DataMgr.FltStateMgr.StopDirectToWait();
        }
        #endregion
    }
}
