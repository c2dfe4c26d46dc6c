/*
 * Reacts to flight-plan events during the arrival by turning them into ATC instructions inside a
 * SpeechExchange that the caller passes by reference. Each handler changes ATCMgr's assigned
 * heading and altitude, the flight state and sometimes the controller, then writes or extends the
 * spoken and displayed phrases. Altitude changes pass through CheckAssignedAltitude and heading
 * changes through HandleHeadings. The field _descentStepSize keeps its value between
 * StepDownToVectoredAltitude calls, and _issuingNewAltitude is raised only around some
 * CheckAssignedAltitude calls.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Speech.Synthesis;
using System.Windows.Controls;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Handles the active leg changing: clears the aircraft for the approach, steers it along
        /// the new leg's track, or for an "APPIF" leg only updates the flags.
        /// </summary>
        private void OnWaypointTransition(ref SpeechExchange exchange)
        {
            // With no ATC flight plan there is no active leg to read, so the trigger is not logged
            // or recorded.
            if (DataMgr.ATCFltPlan == null)
            {
                return;
            }
            classLogger.Info("Received waypoint transition indication - "+DataMgr.ATCFltPlan.ActiveSequenceLeg.Identifier);
            // The trigger name goes into LongHandledTriggers, the same collection that is checked
            // below for "descend for approach".
            DataMgr.FltStateMgr.LongHandledTriggers.Add("waypoint transition");
            IsNewWaypoint = true;
            DataMgr.FltStateMgr.IsOffApproachCourse = false;
            // Because && binds tighter than ||, this reads as "APPIL" or (a vector leg whose next
            // leg is an approach leg); a null NextLeg makes the second part false.
            if (DataMgr.ATCFltPlan.ActiveSequenceLeg.Identifier == "APPIL" || DataMgr.ATCFltPlan.ActiveSequenceLeg.IsVectorLeg && DataMgr.ATCFltPlan.NextLeg?.IsApprLeg == true)
            {
                if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.IFRVectoredArrival)
                {
                    // The clearance time is stamped here, and the off-course report time is reset
                    // just below, matching the IsOffApproachCourse reset above.
                    _approachClearanceTime = DateTime.Now;
                    // The heading is snapped again to a multiple of 5: a value of 183 gives 36.6,
                    // which rounds to 37, times 5 is 185.
                    ATCMgr.NewAssignedHeading = (int)Math.Round(Helper.RoundedHeading(DataMgr.userAcft.WindAdjustedHeading(DataMgr.ATCFltPlan.ActiveSequenceLeg.TrackMagnetic), 5) / 5.0, 0) * 5;
                    ATCMgr.AssignedHeading = ATCMgr.NewAssignedHeading;
                    c1061635439e1435d4f207d2ab2450e64 = ATCMgr.NewAssignedHeading;
                    c289cc466e2c1a10d5e8d2feca25bd1ef = ATCMgr.NewAssignedHeading;
                    DataMgr.FltStateMgr.TimeReportedOffCourse = DateTime.Now;
                    // Only a descent is issued here. Since the target is already below the
                    // assigned altitude, the Math.Min call gives the leg's target altitude.
                    if (DataMgr.ATCFltPlan.ActiveSequenceLeg.EndWpt.TargetAltitude < ATCMgr.AssignedAltitude)
                    {
                        ATCMgr.NewAssignedAltitude = Math.Min(ATCMgr.AssignedAltitude, DataMgr.ATCFltPlan.ActiveSequenceLeg.EndWpt.TargetAltitude);
                        ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude;
                        // Once the "descend for approach" trigger has been handled, the next
                        // assigned altitude is kept equal to this lowered value.
                        if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("descend for approach"))
                        {
                            ATCMgr.NextAssignedAltitude = ATCMgr.AssignedAltitude;
                        }
                    }
                    // The controller's phrase is appended to what is already in the exchange,
                    // while the pilot's response is replaced outright. Spoken and display forms
                    // are built in parallel with different name and heading formatters.
                    exchange.InitialPhrase = exchange.InitialPhrase + ", cleared " + ATCMgr.AssignedApproach.SpokenName + ", maintain " + SpeechGenerator.GenerateHeadingPhonetic(ATCMgr.NewAssignedHeading) + " until established";
                    exchange.ResponsePhrase = "Cleared " + ATCMgr.AssignedApproach.SpokenName + ", maintain " + SpeechGenerator.GenerateHeadingPhonetic(ATCMgr.NewAssignedHeading) + ".";
                    exchange.DisplayPhrase = exchange.DisplayPhrase + ", cleared " + ATCMgr.AssignedApproach.DisplayName + ", maintain " + SpeechGenerator.ConvertHeading2String(ATCMgr.NewAssignedHeading) + " until established";
                    exchange.DisplayResponsePhrase = "Cleared " + ATCMgr.AssignedApproach.SpokenDisplayName + ", maintain " + SpeechGenerator.ConvertHeading2String(ATCMgr.NewAssignedHeading) + ".";
                    // Moving out of IFRVectoredArrival means a later transition cannot issue this
                    // clearance again.
                    DataMgr.FltStateMgr.State = P2AEnums.FlightState.ClearedForApproach;
                    // Hands off to the approach airport's tower only when the current controller
                    // is not tower-equivalent and a tower controller could be assigned; the same
                    // exchange is passed so the handoff joins this message.
                    if (!ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Tower) && ATCMgr.AssignTowerController(ATCMgr.AssignedApproach._Airport))
                        SetATCController(ATCMgr.AssignedController, ref exchange, false, true);
                }
                else if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.VectoredVisualApproach)
                {
                    ATCMgr.NewAssignedHeading = Helper.RoundedHeading(DataMgr.userAcft.WindAdjustedHeading(DataMgr.ATCFltPlan.ActiveSequenceLeg.TrackMagnetic), 5);
                    cad3b720fbb2d07570fc69c9a53142002 = ATCMgr.NewAssignedHeading;
                    c1061635439e1435d4f207d2ab2450e64 = ATCMgr.NewAssignedHeading;
                    c289cc466e2c1a10d5e8d2feca25bd1ef = ATCMgr.NewAssignedHeading;
                    // A non-negative turn value picks a right turn, so a zero turn is announced as
                    // right.
                    int turn = DataMgr.userAcft.TurnToHeading(ATCMgr.NewAssignedHeading);
                    P2AEnums.TurnDirection direction = P2AEnums.TurnDirection.Left;
                    if (turn >= 0)
                    {
                        direction = P2AEnums.TurnDirection.Right;
                    }
                    HandleHeadings(ref exchange, false, true, false, direction);
                    if (DataMgr.ATCFltPlan.ActiveSequenceLeg.EndWpt.TargetAltitude < ATCMgr.AssignedAltitude)
                    {
                        // The flag is true only during the CheckAssignedAltitude call and is
                        // lowered straight after it.
                        _issuingNewAltitude = true;
                        ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.ActiveSequenceLeg.EndWpt.TargetAltitude;
                        // Above the controller's transition altitude, the target is converted to a
                        // flight-level altitude using the nearest airport's transition altitude.
                        if (ATCMgr.NewAssignedAltitude > this.TransitionAltitude)
                        {
                            ATCMgr.NewAssignedAltitude = Helper.ConvertToFlightLevelAltitude((float)ATCMgr.NewAssignedAltitude, DataMgr.userAcft.NearestAirport.TransitionAltitude.Value, false);
                        }
                        CheckAssignedAltitude(ref exchange, true, true, false, false);
                        _issuingNewAltitude = false;
                    }
                    exchange.InitialPhrase = exchange.InitialPhrase + " maintain visual separation, cleared runway " + ATCMgr.AssignedApproach._Runway.SpokenName + ".";
                    exchange.DisplayPhrase = exchange.DisplayPhrase + " maintain visual separation, cleared runway " + ATCMgr.AssignedApproach._Runway.RwyName + ".";
                    // HandleHeadings or CheckAssignedAltitude may already have written a response.
                    // If not, a new sentence is started; otherwise the clearance is appended after
                    // a comma.
                    if (string.IsNullOrEmpty(exchange.ResponsePhrase))
                    {
                        exchange.ResponsePhrase = "Cleared for the visual runway " + ATCMgr.AssignedApproach._Runway.SpokenName + ".";
                        exchange.DisplayResponsePhrase = "Cleared for the visual runway " + ATCMgr.AssignedApproach._Runway.RwyName + ".";
                    }
                    else
                    {
                        exchange.ResponsePhrase = exchange.ResponsePhrase + ", cleared for the visual runway " + ATCMgr.AssignedApproach._Runway.SpokenName + ".";
                        exchange.DisplayResponsePhrase = exchange.DisplayResponsePhrase + ", cleared for the visual runway " + ATCMgr.AssignedApproach._Runway.RwyName + ".";
                    }
                    // A missing controller, or one whose type is not in this tower-like list,
                    // leads to a tower assignment. The null check comes first, so _Type is never
                    // read from a null controller.
                    if (ATCMgr.AssignedController == null || !new P2AEnums.ATCCtlrType[]
                    {
                        P2AEnums.ATCCtlrType.Tower,
                        P2AEnums.ATCCtlrType.Info_Twr,
                        P2AEnums.ATCCtlrType.Twr_Apr,
                        P2AEnums.ATCCtlrType.Twr_Uni,
                        P2AEnums.ATCCtlrType.Clr_Gnd_Twr,
                        P2AEnums.ATCCtlrType.Gnd_Twr,
                        P2AEnums.ATCCtlrType.Clr_Twr
                    }.Contains(ATCMgr.AssignedController._Type))
                    {
                        if (ATCMgr.AssignTowerController(ATCMgr.AssignedApproach._Airport))
                        {
                            SetATCController(ATCMgr.AssignedController, ref exchange, false, true);
                        }
                    }
                }
            }
            else if (DataMgr.ATCFltPlan.ActiveSequenceLeg.Identifier != "APPIF")
            {
                ATCMgr.NewAssignedHeading = Helper.RoundedHeading(DataMgr.userAcft.WindAdjustedHeading(DataMgr.ATCFltPlan.ActiveSequenceLeg.TrackMagnetic), 5);
                cad3b720fbb2d07570fc69c9a53142002 = ATCMgr.NewAssignedHeading;
                c1061635439e1435d4f207d2ab2450e64 = ATCMgr.NewAssignedHeading;
                c289cc466e2c1a10d5e8d2feca25bd1ef = ATCMgr.NewAssignedHeading;
                int turn = DataMgr.userAcft.TurnToHeading(ATCMgr.NewAssignedHeading);
                P2AEnums.TurnDirection direction = P2AEnums.TurnDirection.Left;
                if (turn >= 0)
                {
                    direction = P2AEnums.TurnDirection.Right;
                }
                HandleHeadings(ref exchange, false, true, false, direction);
                if (DataMgr.ATCFltPlan.ActiveSequenceLeg.EndWpt.TargetAltitude < ATCMgr.AssignedAltitude)
                {
                    _issuingNewAltitude = true;
                    ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.ActiveSequenceLeg.EndWpt.TargetAltitude;
                    if (ATCMgr.NewAssignedAltitude > this.TransitionAltitude)
                    {
                        ATCMgr.NewAssignedAltitude = Helper.ConvertToFlightLevelAltitude((float)ATCMgr.NewAssignedAltitude, DataMgr.userAcft.NearestAirport.TransitionAltitude.Value, false);
                    }
                    CheckAssignedAltitude(ref exchange, true, true, false, false);
                    _issuingNewAltitude = false;
                }
            }
        }

        /// <summary>
        /// Called once the pilot is established. It lowers the assigned altitude toward the initial
        /// approach descent, but never below terrain plus margins along the current heading.
        /// </summary>
        private void OnApproachEstablished(ref SpeechExchange exchange)
        {
            classLogger.Info("Pilot established the approach - " + DateTime.Now.ToLongTimeString());
            int descentAltitude = DataMgr.FltStateMgr.ApproachInitialDescentAltitude;
            // Terrain is searched along the assigned heading plus the destination's magnetic
            // variation, out to the distance to the next waypoint, then the IFR pattern height and
            // 500 more are added.
            int terrainAltitude = Geo.GetMaxElevationAlongPath(DataMgr.userAcft.Position, (float)(ATCMgr.AssignedHeading + DataMgr.ATCFltPlan.DestinationAirport.MagVariation), (double)DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.NextWpt.Position), 0.5, 2f) + ATCMgr.IFRPatternAGL + 500;
            // Example: descent 3000 and terrain result 3640 give max 3640, /100 = 36.4, which
            // rounds to 36, so 3600; with 5000 assigned, Math.Min gives 3600. Because of the
            // Math.Min, this never raises the altitude.
            ATCMgr.NewAssignedAltitude = Math.Min((int)(Math.Round(Math.Max(descentAltitude, terrainAltitude) / 100.0, 0) * 100.0), ATCMgr.AssignedAltitude);
            // When the assigned altitude is already at or below the computed value, nothing is
            // issued.
            if (ATCMgr.NewAssignedAltitude != ATCMgr.AssignedAltitude)
            {
                if (ATCMgr.NewAssignedAltitude > this.TransitionAltitude)
                {
                    ATCMgr.NewAssignedAltitude = Helper.ConvertToFlightLevelAltitude((float)ATCMgr.NewAssignedAltitude, DataMgr.userAcft.NearestAirport.TransitionAltitude.Value, false);
                }
                CheckAssignedAltitude(ref exchange, false, true, false, false);
            }
        }

        /// <summary>
        /// Issues one step of the descent from the assigned altitude toward VectoredTargetAltitude
        /// each time it is called.
        /// </summary>
        private void StepDownToVectoredAltitude(ref SpeechExchange exchange)
        {
            // A target of zero, or one already assigned, ends the descent without any instruction.
            if (ATCMgr.VectoredTargetAltitude == 0 || ATCMgr.VectoredTargetAltitude == ATCMgr.AssignedAltitude)
            {
                return;
            }
            // Zero means no step has been chosen yet. Once set, the step size is reused on later
            // calls, and nothing in this method resets it.
            if (_descentStepSize == 0)
            {
                if (ATCMgr.AssignedAltitude - ATCMgr.VectoredTargetAltitude < 5000)
                {
                    // Gaps under 5000 are rounded by Helper.RoundAltitude in 1000 increments into
                    // a single step size.
                    _descentStepSize = (int)Helper.RoundAltitude(ATCMgr.AssignedAltitude - ATCMgr.VectoredTargetAltitude, 1000, DataMgr.userAcft.CurrentTransitionAltitude);
                    // A gap that rounds to zero is taken whole in one step.
                    if (_descentStepSize == 0)
                    {
                        _descentStepSize = ATCMgr.AssignedAltitude - ATCMgr.VectoredTargetAltitude;
                    }
                }
                else
                {
                    // Example: assigned 10000, target 4000 gives a 6000 gap, so the step is 4000
                    // and this call assigns 6000.
                    _descentStepSize = 4000;
                }
            }
            ATCMgr.NewAssignedAltitude = ATCMgr.AssignedAltitude - _descentStepSize;
            // The step is clamped so the target is never passed: continuing the example, a later
            // call at 6000 would compute 2000 and assign 4000 instead.
            if (ATCMgr.NewAssignedAltitude < ATCMgr.VectoredTargetAltitude)
            {
                ATCMgr.NewAssignedAltitude = ATCMgr.VectoredTargetAltitude;
            }
            classLogger.Info("Lowering assigned altitude to approach final altitude vectoredTargetAltitude=" + ATCMgr.VectoredTargetAltitude.ToString() + " assignedAltitude=" + ATCMgr.AssignedAltitude.ToString() + " newAssignedAltitude=" + ATCMgr.NewAssignedAltitude.ToString());
            CheckAssignedAltitude(ref exchange, true, true, false, false);
        }
    }
}
