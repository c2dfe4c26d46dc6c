/*
 * Handles a pilot's spoken request for IFR release by building the controller's reply and the
 * pilot's readback into the speech exchange, each in a spoken form and a display form. On the
 * ground, a request made to a center, radar, approach or departure controller is first handed off
 * to a tower, departure or center controller of a different type. Otherwise the flight plan, its
 * state and the call sign are checked. For tower, departure, approach, center and radar types, the
 * code then resolves the runway, activates the plan, sets the climb altitude, heading and times,
 * and queues follow-up flight-state handling. Any other controller type only directs the pilot to
 * a departure-side controller.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using LinqToDB;
using LinqToDB.Data;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using GMap.NET.MapProviders;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using System.Media;
using System.Web;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Speech.Synthesis;
using NLog;
using Newtonsoft.Json;
using System.Drawing.Imaging;
using Newtonsoft.Json.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The result is written into speechExchange, which is passed by ref. InitialPhrase and
        /// DisplayPhrase are appended to, so text already placed there by the caller is kept. Each
        /// early return leaves the flight plan, flight state and controller assignments as they
        /// were.
        /// </summary>
        private void ProcessSpeechRequest_IFRRelease(SpeechInteraction speechInteraction, ref P2ADataLinq.Speech.SpeechExchange speechExchange)
        {
            logger.Info("ProcessSpeechRequest_IFRRelease");
            // When the current ATC has no airport, the nearest airport to the user aircraft is
            // used and also stored in _airport.
            Airport departureAirport = ATC.Airport;
            if (departureAirport == null)
            {
                departureAirport = DataMgr.userAcft.NearestAirport;
                _airport = departureAirport;
            }
            // A ground request to an en-route or radar-type controller is redirected before any
            // flight plan checks run.
            if (DataMgr.userAcft.OnGround)
            {
                if (new P2AEnums.ATCCtlrType[] { P2AEnums.ATCCtlrType.Center, P2AEnums.ATCCtlrType.RadarControl, P2AEnums.ATCCtlrType.RadarDirector, P2AEnums.ATCCtlrType.Approach, P2AEnums.ATCCtlrType.App_Dep, P2AEnums.ATCCtlrType.Departure,}.Contains(ATC._Type))
                {
                    // Tries tower, then departure, then center for Airport. The first assignment
                    // that succeeds wins, and its controller is read back from
                    // ATCMgr.AssignedController.
                    ATCController c = null;
                    if (ATCMgr.AssignTowerController(Airport))
                    {
                        c = ATCMgr.AssignedController;
                    }
                    else if (ATCMgr.AssignDepartureController(Airport))
                    {
                        c = ATCMgr.AssignedController;
                    }
                    else if (ATCMgr.AssignCenterController(Airport))
                    {
                        c = ATCMgr.AssignedController;
                    }
                    if (c != null)
                    {
                        // The handoff happens only if the new controller's type differs from the
                        // current one. If it is the same type, or no controller was found,
                        // processing falls through to the normal release logic below.
                        if (c._Type != ATC._Type)
                        {
                            // The spoken phrase uses the spoken frequency, while the display
                            // phrase uses the controller's FrequencyStr. Both are appended after a
                            // "_" separator.
                            speechExchange.InitialPhrase += "_" +
                                StringUtils.Replace(StringUtils.Replace(Properties.Resources.atcAssignATC, "{ATC}", ATCMgr.SpokenAssignedController, StringComparison.CurrentCultureIgnoreCase), "{FREQ}", ATCMgr.SpokenAssignedFreq, StringComparison.CurrentCultureIgnoreCase)
                                + Properties.Resources.clrForIFRRelease;
                            speechExchange.DisplayPhrase += "_" +
                                StringUtils.Replace(StringUtils.Replace(Properties.Resources.atcAssignATC, "{ATC}", ATCMgr.SpokenAssignedController, StringComparison.CurrentCultureIgnoreCase), "{FREQ}", ATCMgr.AssignedController.FrequencyStr, StringComparison.CurrentCultureIgnoreCase)
                                + Properties.Resources.clrForIFRRelease;
                            // Sends the assigned frequency out as a P2A command so the handoff is
                            // reflected outside the speech text.
                            SetP2ACommand("AFP-TFC_ID", ATCMgr.AssignedFreq.ToString());
                            speechExchange.ResponsePhrase = "Understood. " +
                                StringUtils.Replace(StringUtils.Replace(Properties.Resources.atcAssignATCReadback, "{ATCTYPE}", ATCMgr.AssignedController.SpokenTypeName, StringComparison.CurrentCultureIgnoreCase), "{FREQ}", ATCMgr.SpokenAssignedFreq, StringComparison.CurrentCultureIgnoreCase)
                                + " ";
                            speechExchange.DisplayResponsePhrase = "Understood. " +
                                StringUtils.Replace(StringUtils.Replace(Properties.Resources.atcAssignATCReadback, "{ATCTYPE}", ATCMgr.AssignedController.SpokenTypeName, StringComparison.CurrentCultureIgnoreCase), "{FREQ}", ATCMgr.AssignedController.FrequencyStr, StringComparison.CurrentCultureIgnoreCase)
                                + " ";
                            // Returns before the flight plan is examined, so a handoff never
                            // activates the plan.
                            return;
                        }
                    }
                }
            }
            // Without a flight plan, every controller type answers that the aircraft is outside
            // its airspace.
            if (DataMgr.ATCFltPlan == null)
            {
                speechExchange.InitialPhrase += "You are not in my airspace.";
                speechExchange.DisplayPhrase += "You are not in my airspace.";
                return;
            }
            // Every controller type not in this list goes to the final else branch, which only
            // assigns a departure-side controller.
            if (new P2AEnums.ATCCtlrType[] { P2AEnums.ATCCtlrType.Tower, P2AEnums.ATCCtlrType.Info_Twr, P2AEnums.ATCCtlrType.Twr_Dep, P2AEnums.ATCCtlrType.Twr_Apr, P2AEnums.ATCCtlrType.Twr_Uni, P2AEnums.ATCCtlrType.Departure, P2AEnums.ATCCtlrType.Center, P2AEnums.ATCCtlrType.Approach, P2AEnums.ATCCtlrType.App_Dep, P2AEnums.ATCCtlrType.RadarControl, P2AEnums.ATCCtlrType.RadarDirector, P2AEnums.ATCCtlrType.Gnd_Twr, P2AEnums.ATCCtlrType.Clr_Gnd_Twr, P2AEnums.ATCCtlrType.Clr_Twr }.Contains(ATC._Type))
            {
                // A plan not yet filed, or an invalid call sign, are both rejected as outside this
                // airspace before any state is changed.
                if ((!new P2AEnums.FltPlanState[] { P2AEnums.FltPlanState.Filed, P2AEnums.FltPlanState.Delivered, P2AEnums.FltPlanState.Activated }.Contains(DataMgr.ATCFltPlan.State) || !CallSignMgr.CallSignIsValid(speechInteraction.CallSign)))
                {
                    speechExchange.InitialPhrase += "You are not in my airspace.";
                    speechExchange.DisplayPhrase += "You are not in my airspace.";
                    return;
                }
                else if (!new P2AEnums.FltPlanState[] { P2AEnums.FltPlanState.Delivered, P2AEnums.FltPlanState.Activated }.Contains(DataMgr.ATCFltPlan.State))
                {
                    speechExchange.InitialPhrase += "Please ensure you are in VFR ATC state before asking for to be cleared for respective IFR route.";
                    speechExchange.DisplayPhrase += "Please ensure you are in VFR ATC state before asking for to be cleared for respective IFR route.";
                    return;
                }
                else
                {
                    // The ExpectedDepartureRunway subject must be present in the interaction,
                    // although its value may be empty.
                    PhraseSubject departureRunways = speechInteraction.GetSubject("ExpectedDepartureRunway");
                    if (departureRunways == null)
                    {
                        speechExchange.InitialPhrase += "Before requesting clearance, you must tell me the departure runway.";
                        speechExchange.DisplayPhrase += "Before requesting clearance, you must tell me the departure runway.";
                        return;
                    }
                    else
                    {
                        string runwayName = departureRunways.Value;
                        // An empty runway value falls back to the runway ATC has already assigned.
                        // If there is none, runwayName stays empty, the runway lookup below is
                        // skipped and _departureRunway keeps its earlier value.
                        if (string.IsNullOrEmpty(runwayName))
                        {
                            if (ATCMgr.AssignedRunway != null)
                            {
                                runwayName = ATCMgr.AssignedRunway.SpokenName;
                            }
                        }
                        // The runway name is converted from its spoken form with the true flag
                        // before the lookup.
                        string runwayValue = SpeechGenerator.SpokenRunwayToRunwayName(runwayName, true);
                        if (!string.IsNullOrEmpty(runwayName))
                        {
                            // The runway is looked up at the flight plan's departure airport, not
                            // at the current ATC airport.
                            _departureRunway = DataMgr.ATCFltPlan.DepartureAirport.GetRunway(runwayValue);
                            if (_departureRunway == null)
                            {
                                speechExchange.InitialPhrase += "Before requesting clearance, you must tell me the departure runway.";
                                speechExchange.DisplayPhrase += "Before requesting clearance, you must tell me the departure runway.";
                                return;
                            }
                        }
                        // State changes start here; every rejection above returns before this
                        // point.
                        ClearReadbacks();
                        DataMgr.ATCFltPlan.State = P2AEnums.FltPlanState.Activated;
                        DataMgr.FltStateMgr.State = P2AEnums.FlightState.TakeoffIFR;
                        // The step climb is calculated only when no increment has been set yet.
                        if (DataMgr.ATCFltPlan.StepClimbIncrement == 0)
                        {
                            DataMgr.ATCFltPlan.CalcStepClimb();
                        }
                        // An assigned altitude of 1000 or less is treated as not yet set. Example:
                        // AltMSL 350 and increment 4000 give a next altitude of 4350. That is cut
                        // down to 4000 by removing the remainder of 1000, then capped at cruise.
                        // With cruise 3000, the assigned altitude becomes 3000 while
                        // NextAssignedAltitude stays 4350.
                        if (ATCMgr.AssignedAltitude <= 1000)
                        {
                            if (DataMgr.ATCFltPlan.StepClimbIncrement > 0)
                            {
                                ATCMgr.NextAssignedAltitude = DataMgr.userAcft.AltMSL + DataMgr.ATCFltPlan.StepClimbIncrement;
                            }
                            else
                            {
                                ATCMgr.NextAssignedAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
                            }
                            ATCMgr.AssignedAltitude = (ATCMgr.NextAssignedAltitude - (ATCMgr.NextAssignedAltitude % 1000));
                            ATCMgr.AssignedAltitude = Math.Min(DataMgr.ATCFltPlan.CruiseAltitude, ATCMgr.AssignedAltitude);
                        }
                        else
                        {
                            // An assigned altitude already above 1000 is kept and also becomes the
                            // next target.
                            ATCMgr.NextAssignedAltitude = ATCMgr.AssignedAltitude;
                        }
                        speechExchange.Type = P2ADataLinq.Speech.SpeechExchangeType.IFRRelease;
                        speechExchange.InitialPhrase += "You are cleared for requested departure,";
                        speechExchange.ResponsePhrase = "Understood. " + speechInteraction.CallSign + ",";
                        speechExchange.DisplayPhrase += "You are cleared for requested departure,";
                        speechExchange.DisplayResponsePhrase = "Understood. " + speechInteraction.CallSign + ",";
                        // The spoken texts use the runway name as given. The display texts use the
                        // form converted with the false flag. The runway is also pushed out as a
                        // P2A command.
                        if (!string.IsNullOrEmpty(runwayName))
                        {
                            speechExchange.InitialPhrase += " runway" + runwayName + ",";
                            speechExchange.ResponsePhrase += " runway" + runwayName + ",";
                            speechExchange.DisplayPhrase += " runway" + SpeechGenerator.SpokenRunwayToRunwayName(runwayName, false);
                            speechExchange.DisplayResponsePhrase += " runway" + SpeechGenerator.SpokenRunwayToRunwayName(runwayName, false);
                            SetP2ACommand("ExpectedDepartureRunway", runwayName);
                        }
                        // A squawk is added only when the interaction carries a non-empty ATCID.
                        // The display texts and the command use the value converted by
                        // SpokenICAOToLetters.
                        PhraseSubject atcID = speechInteraction.GetSubject("ATCID");
                        if (atcID != null)
                        {
                            if (!string.IsNullOrEmpty(atcID.Value))
                            {
                                speechExchange.InitialPhrase += " squawk " + atcID.Value + " ";
                                speechExchange.ResponsePhrase += " squawk " + atcID.Value + " ";
                                speechExchange.DisplayPhrase += " squawk " + SpeechGenerator.SpokenICAOToLetters(atcID.Value) + " ";
                                speechExchange.DisplayResponsePhrase += " squawk " + SpeechGenerator.SpokenICAOToLetters(atcID.Value) + " ";
                                SetP2ACommand("AFP-ATC ID", SpeechGenerator.SpokenICAOToLetters(atcID.Value) + " ");
                            }
                        }
                        // The heading target is the second route entry, or the third when the
                        // second is a "DRCT" marker, so the route needs at least that many
                        // entries.
                        Wpt turnToWpt = DataMgr.ATCFltPlan.DisplayRoute[1];
                        if (turnToWpt.Identifier == "DRCT")
                        {
                            turnToWpt = DataMgr.ATCFltPlan.DisplayRoute[2];
                        }
                        // The magnetic course from the departure airport to that waypoint uses the
                        // airport's magnetic variation and is passed to Helper.RoundedHeading with
                        // 5.
                        _departureHeading = Helper.RoundedHeading(
                            Geo.GetMagneticCourseDegrees(
                                DataMgr.ATCFltPlan.DepartureAirport.Position,
                                turnToWpt.Position,
                                (double)DataMgr.ATCFltPlan.DepartureAirport.MagVariation), 5);
                        int clearedHeading = _departureHeading;
                        // These give the headings 30 degrees right and left of the course, wrapped
                        // into 0–359. Example: a course of 350 gives 20 on the right and 320 on
                        // the left.
                        int rightOffsetHeading = (_departureHeading + 30) % 360;
                        int leftOffsetHeading = (_departureHeading + 330) % 360;
                        TimeSpan readyTime;
                        TimeSpan clearedTime;
                        string readyTimePhonetic;
                        string clearedTimePhonetic;
                        string clearedDepTimePhonetic;
                        // Heading instructions are given only when no SID is assigned. With a SID,
                        // clearedHeading stays equal to the computed course and no heading is
                        // spoken.
                        if (ATCMgr.AssignedSID == null)
                        {
                            bool turnToHeading = false;
                            if (_departureRunway != null)
                            {
                                // A turn is ordered when the course differs from the runway
                                // heading by more than 10 degrees. Example: course 090 and runway
                                // 040 differ by 50, so a turn is given.
                                if (Math.Abs(_departureHeading - _departureRunway.RwyHeading) > 10)
                                {
                                    turnToHeading = true;
                                    // A negative result from TurnToBearingDegrees selects a left
                                    // turn; otherwise the right turn stays. The cleared heading is
                                    // the course offset by 30 degrees toward the turn, so a course
                                    // of 090 turning right gives 120. _departureHeading is then
                                    // overwritten with that value.
                                    int turnToHdgDir = Geo.TurnToBearingDegrees(_departureRunway.RwyHeading, clearedHeading);
                                    P2AEnums.TurnDirection direction = P2AEnums.TurnDirection.Right;
                                    clearedHeading = rightOffsetHeading;
                                    if (turnToHdgDir < 0)
                                    {
                                        direction = P2AEnums.TurnDirection.Left;
                                        clearedHeading = leftOffsetHeading;
                                    }
                                    string turnDir = (direction == P2AEnums.TurnDirection.Right) ? "right" : "left";
                                    string shortWptPhonetic;
                                    _departureHeading = clearedHeading;
                                    // Only the part of the waypoint identifier before the first
                                    // underscore is spoken.
                                    if (turnToWpt.Identifier.Contains("_"))
                                    {
                                        shortWptPhonetic = SpeechGenerator.GeneratePhonetic(turnToWpt.Identifier.Substring(0, turnToWpt.Identifier.IndexOf("_")));
                                    }
                                    else
                                    {
                                        shortWptPhonetic = SpeechGenerator.GeneratePhonetic(turnToWpt.Identifier);
                                    }
                                    // The spoken texts use GenerateHeadingPhonetic, while the
                                    // display texts use HeadingToSpokenHeading23.
                                    speechExchange.InitialPhrase += "and then make a climbing " + turnDir + " turn to heading " + SpeechGenerator.GenerateHeadingPhonetic(clearedHeading) + " toward " + shortWptPhonetic + " ";
                                    speechExchange.ResponsePhrase += "and then make a climbing " + turnDir + " turn to heading " + SpeechGenerator.GenerateHeadingPhonetic(clearedHeading) + " toward " + shortWptPhonetic + " ";
                                    speechExchange.DisplayPhrase += "and then make a climbing " + turnDir + " turn to heading " + SpeechGenerator.HeadingToSpokenHeading23(clearedHeading) + " toward " + shortWptPhonetic + " ";
                                    speechExchange.DisplayResponsePhrase += "and then make a climbing " + turnDir + " turn to heading " + SpeechGenerator.HeadingToSpokenHeading23(clearedHeading) + " toward " + shortWptPhonetic + " ";
                                }
                            }
                            // With no turn, including when no departure runway is known, the
                            // aircraft is told to climb on runway heading to an initial altitude.
                            if (!turnToHeading)
                            {
                                // The initial altitude is the assigned runway's pattern altitude
                                // plus 500. Failing that, it is the active departure runway's
                                // pattern altitude plus 500, and failing that, the airport
                                // elevation plus 1500. Each value is rounded by
                                // Helper.RoundAltitude with 100 and the airport's transition
                                // altitude. Example: elevation 400 with no runway gives 1900
                                // before rounding.
                                int HdgClimbInitAlt;
                                if (ATCMgr.AssignedRunway != null)
                                {
                                    HdgClimbInitAlt = (int)Helper.RoundAltitude((int)(ATCMgr.AssignedRunway.PatternAltitude.Value + 500.0), 100, (int)ATCMgr.AssignedRunway._Airport.TransitionAltitude.Value);
                                }
                                else if (DataMgr.ATCFltPlan.DepartureAirport.ActiveDepartureRunway(FPType) != null)
                                {
                                    HdgClimbInitAlt = (int)Helper.RoundAltitude((int)(DataMgr.ATCFltPlan.DepartureAirport.ActiveDepartureRunway(FPType).PatternAltitude.Value + 500.0), 100, (int)DataMgr.ATCFltPlan.DepartureAirport.TransitionAltitude.Value);
                                }
                                else
                                {
                                    HdgClimbInitAlt = (int)Helper.RoundAltitude((int)(DataMgr.ATCFltPlan.DepartureAirport.Elevation.Value + 1500.0), 100, (int)DataMgr.ATCFltPlan.DepartureAirport.TransitionAltitude.Value);
                                }
                                speechExchange.InitialPhrase += "and climb runway heading, until " + SpeechGenerator.AltitudeSpoken(HdgClimbInitAlt, 0) + ", ";
                                speechExchange.ResponsePhrase += "and climb runway heading, until " + SpeechGenerator.AltitudeSpoken(HdgClimbInitAlt, 0) + ", ";
                                speechExchange.DisplayPhrase += "and climb runway heading, until " + SpeechGenerator.AltitudeDisplay(HdgClimbInitAlt, 0, true) + ", ";
                                speechExchange.DisplayResponsePhrase += "and climb runway heading, until " + SpeechGenerator.AltitudeDisplay(HdgClimbInitAlt, 0, true) + ", ";
                            }
                        }
                        // The command carries the course itself, or the 30-degree offset heading
                        // when a turn was ordered.
                        SetP2ACommand("FlightPlan-Departure_Heading", clearedHeading.ToString());
                        // The spoken altitude comes from ATCMgr using the aircraft's current
                        // transition altitude. The display form formats AssignedAltitude directly.
                        speechExchange.InitialPhrase += "proceed as filed, maintain " + ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude) + " ";
                        speechExchange.ResponsePhrase += "proceed as filed, maintain " + ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude) + " ";
                        speechExchange.DisplayPhrase += "proceed as filed, maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true) + " ";
                        speechExchange.DisplayResponsePhrase += "proceed as filed, maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true) + " ";
                        SetP2ACommand("FlightPlan-Departure_Altitude", ATCMgr.AssignedAltitude.ToString());
                        {
                            // withBlock is simply this; the block only groups the time handling.
                            var withBlock = this;
                            // All times are UTC time of day. ReadyDepartTime records the moment
                            // the release was given.
                            DateTime nowDtTm = DateTime.Now.ToUniversalTime();
                            withBlock.ReadyDepartTime = nowDtTm.TimeOfDay;
                            // The ready time is now plus 7 minutes, and the cleared time is 5
                            // minutes after that. Example: 14:00 gives 14:07 and 14:12.
                            readyTime = nowDtTm.TimeOfDay.Add(new TimeSpan(0, 7, 0));
                            clearedTime = readyTime.Add(new TimeSpan(0, 5, 0));
                            readyTimePhonetic = SpeechGenerator.GenerateTimePhonetic(readyTime.ToString(), true);
                            clearedTimePhonetic = SpeechGenerator.GenerateTimePhonetic(nowDtTm.TimeOfDay.ToString(), true);
                            clearedDepTimePhonetic = SpeechGenerator.GenerateTimePhonetic(clearedTime.ToString(), true);
                            // The readback texts get only the ready time. The "Cleared as filed"
                            // and time lines are added to the controller texts alone.
                            speechExchange.InitialPhrase += " Expect final approval in flight at " + readyTimePhonetic + ",";
                            speechExchange.DisplayPhrase += " Expect final approval in flight at " + SpeechGenerator.DisplayTime(readyTime, true) + ",";
                            speechExchange.ResponsePhrase += " Expect final approval in flight at " + readyTimePhonetic + " ";
                            speechExchange.DisplayResponsePhrase += " Expect final approval in flight at " + SpeechGenerator.DisplayTime(readyTime, true) + " ";
                            // The first "Time is now" carries the cleared time; the second carries
                            // the actual current time.
                            speechExchange.InitialPhrase += " Cleared as filed. Time is now " + clearedDepTimePhonetic + ",";
                            speechExchange.DisplayPhrase += " Cleared as filed. Time is now " + SpeechGenerator.DisplayTime(clearedTime, true) + ",";
                            speechExchange.InitialPhrase += " Time is now " + clearedTimePhonetic;
                            speechExchange.DisplayPhrase += " Time is now " + SpeechGenerator.DisplayTime(nowDtTm.TimeOfDay, true);
                            // A positive assigned altitude becomes the new assigned altitude.
                            // Otherwise the target altitude of route entry 1 is used.
                            if (ATCMgr.AssignedAltitude > 0)
                            {
                                ATCMgr.NewAssignedAltitude = ATCMgr.AssignedAltitude;
                            }
                            else
                            {
                                ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.DisplayRoute[1].TargetAltitude;
                            }
                            // The trigger is added on every release without a check, while the
                            // IFRRelease flag is added only when it is absent.
                            DataMgr.FltStateMgr.LongHandledTriggers.Add("HandleLongClearedIFR");
                            if (!DataMgr.FltStateMgr.ConditionFlags.Contains("IFRRelease"))
                            {
                                DataMgr.FltStateMgr.ConditionFlags.Add("IFRRelease");
                            }
                        }
                    }
                }
            }
            else
            {
                // For the remaining controller types, a tower, departure, approach or center
                // controller is tried in that order at the flight plan's departure airport.
                ATCController departureController = null;
                if (ATCMgr.AssignTowerController(DataMgr.ATCFltPlan.DepartureAirport))
                {
                    departureController = ATCMgr.AssignedController;
                }
                else if (ATCMgr.AssignDepartureController(DataMgr.ATCFltPlan.DepartureAirport))
                {
                    departureController = ATCMgr.AssignedController;
                }
                else if (ATCMgr.AssignApproachController(DataMgr.ATCFltPlan.DepartureAirport))
                {
                    departureController = ATCMgr.AssignedController;
                }
                else if (ATCMgr.AssignController(P2AEnums.ATCCtlrType.Center, DataMgr.ATCFltPlan.DepartureAirport))
                {
                    departureController = ATCMgr.AssignedController;
                }
                if (departureController != null)
                {
                    // ContactController receives the newly assigned controller, which is the same
                    // one stored in departureController. "Once airborne." is then appended to all
                    // four texts.
                    ContactController(ATCMgr.AssignedController, ref speechExchange, false, true);
                    speechExchange.InitialPhrase += " Once airborne.";
                    speechExchange.ResponsePhrase += " Once airborne.";
                    speechExchange.DisplayPhrase += " Once airborne.";
                    speechExchange.DisplayResponsePhrase += " Once airborne.";
                }
                else
                {
                    // With no controller available, both readback texts are replaced rather than
                    // appended to.
                    speechExchange.InitialPhrase += " Before requesting clearance, you must logon with a controller.";
                    speechExchange.ResponsePhrase = "You must logon first.";
                    speechExchange.DisplayPhrase += " Before requesting clearance, you must logon with a controller.";
                    speechExchange.DisplayResponsePhrase = "You must logon first.";
                }
            }
        }
    }
}
