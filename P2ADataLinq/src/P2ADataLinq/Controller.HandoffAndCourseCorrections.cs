/*
 * Decides the controller handoffs and the heading and altitude corrections for the user's
 * aircraft, writing spoken and displayed phrases into a SpeechExchange passed by ref. OutboundATC
 * runs when the aircraft leaves the departure airport: it picks a departure, approach or center
 * controller, sets the flight state, and may chain into climb, arrival-setup or SID checks.
 * InboundATC walks the descent milestones and, near the approach radius, hands over to the
 * airport's controllers. The other four methods issue off-course, off-heading and off-altitude
 * calls, spaced by timestamps and flags kept in shared fields. State between calls lives in the
 * trigger sets of DataMgr.FltStateMgr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        private void OutboundATC(ref SpeechExchange exch)
        {
            // Re-entry guard. The trigger in LongHandledTriggers marks that the handoff has been
            // done (in DepartureIFR departure's switch to Center below is still to come), and the
            // one in HandledTriggers marks that a call is running now.
            if ((DataMgr.FltStateMgr.LongHandledTriggers.Contains(AppSettings.GiveUserATCTrigger) && DataMgr.FltStateMgr.State != FlightState.DepartureIFR) || DataMgr.FltStateMgr.HandledTriggers.Contains(AppSettings.GiveUserATCTrigger))
            {
                return;
            }

            // The finally block always clears the HandledTriggers entry, including after the early
            // returns, so the guard only blocks calls that overlap a running one.
            try
            {
                // Once added, this long-lived entry makes every later call stop at the guard
                // unless the state is still DepartureIFR.
                DataMgr.FltStateMgr.LongHandledTriggers.Add(AppSettings.GiveUserATCTrigger);
                DataMgr.FltStateMgr.HandledTriggers.Add(AppSettings.GiveUserATCTrigger);

                MyLogger.Info("GiveUserATC");

                // not at the departure airport: only the en-route state is set
                if (!ATC.IsEquivalentType(ATCCtlrType.Departure, false) && !ATC.IsEquivalentType(ATCCtlrType.Tower, false))
                {
                    if (DataMgr.userAcft.VFRFlightFollowingActivated)
                    {
                        DataMgr.FltStateMgr.State = FlightState.EnRouteVFRFlightFollow;
                    }
                    else if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                    {
                        DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
                    }
                    else
                    {
                        DataMgr.FltStateMgr.State = FlightState.EnRouteVFR;
                    }
                    // Returning here skips the IFR handoff and the center switch, but the finally
                    // block still runs.
                    return;
                }

                // Only an IFR plan gets a controller picked here; VFR flights go straight to the
                // center check below.
                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                {
                    // The tower hands on to departure, else to the destination's approach within 1.2
                    // times the approach radius, else to center.
                    if (!ATC.IsEquivalentType(ATCCtlrType.Departure, false) && !ATCMgr.AssignDepartureController(DataMgr.ATCFltPlan.DepartureAirport)
                        && !(DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position) <= DataMgr.userAcft.acftProfile.ApproachRadiusNM * 1.2 && ATCMgr.AssignApproachController(DataMgr.ATCFltPlan.DestinationAirport)))
                    {
                        ATCMgr.AssignCenterController(DataMgr.ATCFltPlan.DepartureAirport);
                    }
                    SetATCController(ATCMgr.AssignedController, ref exch, false, true);

                    // A climb call chains in only when the next climb altitude is reached in more
                    // than 0 but fewer than the two lead times combined, when no "report leaving"
                    // is already in the phrase, and when both the assigned and next assigned
                    // altitudes are less than half a step climb above the aircraft. With a 2000 ft
                    // step, both must be within 1000 ft.
                    if (DataMgr.FltStateMgr.get_SecondsTo(FlightTrigger.ReachedNextClimbAltitude) < ATCMgr.AltitudeChangeLeadTimeSec + AppSettings.FreqChangeLeadTimeSec
                        && !exch.InitialPhrase.ToUpper().Contains("REPORT LEAVING")
                        && DataMgr.FltStateMgr.get_SecondsTo(FlightTrigger.ReachedNextClimbAltitude) > 0
                        && ATCMgr.AssignedAltitude - DataMgr.userAcft.AltMSL < DataMgr.ATCFltPlan.StepClimbIncrement / 2
                        && ATCMgr.NextAssignedAltitude - DataMgr.userAcft.AltMSL < DataMgr.ATCFltPlan.StepClimbIncrement / 2)
                    {
                        rOnReachedNextClimbAltitude(ref exch);
                    }
                    else if (DataMgr.FltStateMgr.get_SecondsTo(FlightTrigger.ReachedArrivalSetup) < 30 && DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                    {
                        DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
                        MyLogger.Info("GiveUserATC - arrival setup");
                        SetApproachReportingAndConnect(ref exch);
                    }

                    // The SID check runs only if at least one named waypoint of the active SID has
                    // an altitude restriction.
                    if (DataMgr.ATCFltPlan.ActiveSID != null && DataMgr.ATCFltPlan.ActiveSID.NamedWpts.Any(IsAltitudeRestrictedWpt))
                    {
                        CheckSIDAltitudeRestrictions(ref exch);
                    }
                }

                // The switch to center runs at most once per flight, marked by
                // GiveCenterATCTrigger. It applies only in the four listed departure and en-route
                // states and only when the current controller is not already Center, so it also
                // covers VFR flight following.
                if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(AppSettings.GiveCenterATCTrigger)
                    && new FlightState[] { FlightState.DepartureIFR, FlightState.EnRouteIFR, FlightState.EnRouteVFRFlightFollow, FlightState.DepartureVFRFlightFollowing }.Contains(DataMgr.FltStateMgr.State)
                    && ATC._Type != ATCCtlrType.Center)
                {
                    // When SetATCCenter succeeds, the new controller is set, and flight following
                    // gets "Radar service continued." added to both the spoken and the displayed
                    // phrase.
                    if (ATCMgr.SetATCCenter())
                    {
                        SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                        DataMgr.FltStateMgr.LongHandledTriggers.Add(AppSettings.GiveCenterATCTrigger);

                        if (DataMgr.userAcft.VFRFlightFollowingActivated)
                        {
                            exch.InitialPhrase += " Radar service continued.";
                            exch.DisplayPhrase += " Radar service continued.";
                            DataMgr.FltStateMgr.State = FlightState.EnRouteVFRFlightFollow;
                        }
                        else
                        {
                            DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
                        }
                        return;
                    }

                    // If no center could be set, but the assigned controller shares its frequency
                    // with the ARTCC controller at the aircraft's position, it is relabelled
                    // Center in place and marked done, without calling SetATCController again.
                    if (DataMgr.GetARTCCController(DataMgr.userAcft.Position).Freq == ATCMgr.AssignedController.Freq)
                    {
                        ATCMgr.AssignedController._Type = ATCCtlrType.Center;
                        DataMgr.FltStateMgr.LongHandledTriggers.Add(AppSettings.GiveCenterATCTrigger);

                        if (DataMgr.userAcft.VFRFlightFollowingActivated)
                        {
                            DataMgr.FltStateMgr.State = FlightState.EnRouteVFRFlightFollow;
                        }
                        else
                        {
                            DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
                        }
                    }
                }
            }
            finally
            {
                // Clearing this in finally lets the next call past the re-entry guard even if a
                // step above throws.
                DataMgr.FltStateMgr.HandledTriggers.Remove(AppSettings.GiveUserATCTrigger);
            }
        }

        /// <summary>
        /// Inbound handling runs only under Center or after the outbound handoff. If the
        /// destination has approach controllers, it waits until the approach radius is at most
        /// 120 s away (the center radius check stops there) and ends once that handoff is done.
        /// </summary>
        private void InboundATC(ref SpeechExchange exch)
        {
            if (ATC._Type != ATCCtlrType.Center && !DataMgr.FltStateMgr.LongHandledTriggers.Contains(AppSettings.GiveUserATCTrigger))
            {
                return;
            }

            MyLogger.Info($"InboundATC");

            // With no target airport, both the approach gating and the final handoff block are
            // skipped.
            DataModel.Airport destAp = GetTargetAirport();
            if (destAp != null)
            {
                // Airports without approach controllers never hit this early return, so they
                // always reach the descent checks.
                if (destAp.ApproachControllers.Count > 0)
                {
                    if (DataMgr.FltStateMgr.LongHandledTriggers.Contains(AppSettings.GiveSuggestedApproachATCsTrigger) || DataMgr.FltStateMgr.SecondsToTrigger[FlightTrigger.ReachedApproachRadius] > 120)
                    {
                        return;
                    }
                }
            }

            // Top of descent is handled only when it is more than 0 and fewer than 20 s away, and
            // only in the en-route IFR or flight-following states.
            if (DataMgr.FltStateMgr.get_SecondsTo(FlightTrigger.ReachedTOD) > 0 && DataMgr.FltStateMgr.get_SecondsTo(FlightTrigger.ReachedTOD) < 20 && new FlightState[] { FlightState.EnRouteIFR, FlightState.EnRouteVFRFlightFollow }.Contains(DataMgr.FltStateMgr.State))
            {
                MyLogger.Info($"at TOD...");
                OnTODAsync(ref exch);
            }
            else if (DataMgr.FltStateMgr.State == FlightState.TODDescent && DataMgr.FltStateMgr.get_SecondsTo(FlightTrigger.ReachedTODNextAltitude) < 20)
            {
                // In TODDescent, any value under 20 s to the next descent altitude triggers the
                // call, including zero.
                OnTODNextAltitudeAsync(ref exch);
            }
            else if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(FlightTrigger.ReachedCenterRadius.ToString()) && ATCMgr.AssignedAltitude < ATCMgr.CruiseAltitude 
                    && !new FlightState[] { FlightState.IFRDescent, FlightState.TODDescent, FlightState.STARDescent }.Contains(DataMgr.FltStateMgr.State))
            {
                // aircraft is low and climbing to a new assigned alt
                if (!exch.InitialPhrase.ToUpper().Contains("REPORT LEAVING")
                    && ATCMgr.AssignedAltitude - DataMgr.userAcft.AltMSL < DataMgr.ATCFltPlan.StepClimbIncrement / 2
                    && ATCMgr.NextAssignedAltitude - DataMgr.userAcft.AltMSL < DataMgr.ATCFltPlan.StepClimbIncrement / 2)
                {
                    // This uses the same half-step altitude rule as the outbound climb check but
                    // has no timing window. It only applies before ReachedCenterRadius is
                    // long-handled, while assigned is below cruise and no descent state is active.
                    rOnReachedNextClimbAltitude(ref exch);
                }
            }

            // This check is independent of the branches above, so an arrival setup call can join a
            // TOD call in the same exchange. The window is more than 0 and fewer than 45 s.
            if (DataMgr.FltStateMgr.get_SecondsTo(FlightTrigger.ReachedArrivalSetup) > 0 && DataMgr.FltStateMgr.get_SecondsTo(FlightTrigger.ReachedArrivalSetup) < 45)
            {
                MyLogger.Info($"approaching arrival setup...");
                SetApproachReportingAndConnect(ref exch);
            }

            if (destAp != null)
            {
                if (new FlightState[] { FlightState.DepartureIFR, FlightState.DepartureVFRFlightFollowing, FlightState.EnRouteIFR, FlightState.EnRouteVFRFlightFollow, FlightState.STARDescent, FlightState.IFRDescent, FlightState.TODDescent }.Contains(DataMgr.FltStateMgr.State))
                {
                    // Any value under 60 s to the approach radius counts here. The first time, the
                    // center and approach radius triggers are removed from ActiveTriggers before
                    // SetAirportController takes over and the method returns.
                    if (DataMgr.FltStateMgr.get_SecondsTo(FlightTrigger.ReachedApproachRadius) < 60)
                    { 
                        if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(AppSettings.GiveSuggestedApproachATCsTrigger))
                        {
                            DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.ReachedCenterRadius);
                            DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.ReachedApproachRadius);
                            SetAirportController(ref exch);
                            return;
                        }
                    }

                    // If the tuned frequency differs from the assigned controller's, the switch is
                    // made; flight following adds a request for aircraft type and service type
                    // first.
                    if (ATC.Freq != ATCMgr.AssignedController.Freq)
                    {
                        if (DataMgr.userAcft.VFRFlightFollowingActivated)
                        {
                            exch.InitialPhrase += "\r\nSay aircraft type and type of flight service";
                            exch.DisplayPhrase += "\r\nSay aircraft type and type of flight service";
                        }

                        SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                    }

                    // This reset happens on every pass through this block, whether or not a
                    // controller switch was made.
                    InitialContactComplete = false;
                }
            }
        }

        public void rOnOffAssignedHeading(ref SpeechExchange exch)
        {
            MyLogger.Info($"rOnOffAssignedHeading");

            // The absolute cross-track distance is used, so the side of the course doesn't matter.
            double distOffCourse = Math.Abs(DataMgr.ATCFltPlan.DistanceOffCourse(DataMgr.userAcft.Position));
            // While already flagged off course, a shrinking distance means the aircraft is
            // correcting, so no call is made. For example, 2.0 NM last time and 1.5 NM now just
            // stores 1.5 and returns.
            if (DataMgr.FltStateMgr.IsOffEnrouteCourse && distOffCourse < _prevDistOffCourse)
            {
                _prevDistOffCourse = distOffCourse;
                return;
            }

            // This is stored for the next comparison whether or not a call follows.
            _prevDistOffCourse = distOffCourse;

            int currBrg = DataMgr.userAcft.ATCBearingToOnCourse(DataMgr.ATCFltPlan.NextWpt, 20);
            int currHdg = DataMgr.userAcft.WindAdjustedHeading(currBrg);

            // The signed turn from the magnetic heading to the wind-corrected heading is used. For
            // example, 090 to 105 gives 15, which is over 10, so a call is made.
            int turnToBrg = Geo.TurnToBearingDegrees(DataMgr.userAcft.MagHeading, currHdg);

            if (Math.Abs(turnToBrg) > 10)
            {
                if (Math.Abs(DataMgr.userAcft.BankAngle) < 5)
                {
                    // if turning, skip this time and examine next say heading call
                    ATCMgr.NewAssignedHeading = Helper.RoundedHeading(currHdg, 5);
                    ATCMgr.AssignedHeading = ATCMgr.NewAssignedHeading;

                    // The turn phrase is appended to the exchange, but the response phrases are
                    // replaced, not appended.
                    exch.InitialPhrase += Data.SpeechGenerator.SpokenTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest);
                    exch.ResponsePhrase = "fly heading " + Data.SpeechGenerator.GenerateHeadingPhonetic(ATCMgr.AssignedHeading) + ". miles off course.";

                    exch.DisplayPhrase += Data.SpeechGenerator.DisplayTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest);
                    exch.DisplayResponsePhrase = "fly heading " + Data.SpeechGenerator.DisplayHeading(ATCMgr.AssignedHeading) + ". miles off course.";
                    // Setting this flag turns on the "correcting" early return above for the next
                    // call.
                    DataMgr.FltStateMgr.IsOffEnrouteCourse = true;
                }
            }
        }

        public void rOnOffApproachHeading(ref SpeechExchange exch)
        {
            MyLogger.Info($"rOnOffApproachHeading");

            // rOnOffApproachCourse sets _onInterceptSetup 5 s ahead, so after a new intercept
            // heading this waits until about 15 s after that call.
            if (DateTime.Now.Subtract(_onInterceptSetup).TotalSeconds > 10)
            {
                if (DateTime.Now.Subtract(_nextApproachHeadingWarning).TotalSeconds > 15)
                {
                    // The alternating flag is passed through, so consecutive warnings go out with
                    // different formatting.
                    FormatPhraseForClearance(ref exch, _oscillateApproachHeading, false, false, TurnDirection.Shortest);

                    // Removing the handled entry lets WhileOffApproachHeading fire again on a
                    // later pass.
                    DataMgr.FltStateMgr.HandledTriggers.Remove(FlightTrigger.WhileOffApproachHeading.ToString());
                    _oscillateApproachHeading = !_oscillateApproachHeading;
                }
            }
        }

        public void rOnOffApproachAltitude(ref SpeechExchange exch)
        {
            if (DateTime.Now.Subtract(_nextAssignedAltitudeWarning).TotalSeconds > AppSettings.OffAltitudeWarningsSec)
            {
                // The timestamp is reset whenever the interval has passed, even if the condition
                // below then gives no warning.
                _nextAssignedAltitudeWarning = DateTime.Now;

                // A warning is only given while a lower altitude is pending (new assigned below
                // current assigned) and _oscillateSplitPhrase is false.
                if (ATCMgr.NewAssignedAltitude < ATCMgr.AssignedAltitude && !_oscillateSplitPhrase)
                {
                    MyLogger.Info($"rOnOffApproachAltitude");
                    CheckAssignedAltitude(ref exch, false, true, false, false);
                }
            }
        }

        public void rOnOffApproachCourse(ref SpeechExchange exch)
        {
            XtFactors _xtFactors = LegHelper.GetXtFactors(AircraftProfileMgr.CurrentAcftProfile.AcftType, LegHelper.GetRoutePhase(DataMgr.ATCFltPlan));

            var interceptHeadings = LegHelper.GetLegInterceptHeadings(DataMgr.ATCFltPlan.ActiveSequenceLeg, DataMgr.userAcft.Position);
            double adjInterceptHdg = LegHelper.GetInterceptHeadingToLeg(DataMgr.ATCFltPlan.ActiveSequenceLeg, 0.95, DataMgr.userAcft.Position, DataMgr.ATCFltPlan.DestinationAirport.MagVariation);
            double interceptAngle = LegHelper.GetInterceptAngle(DataMgr.userAcft.Position, DataMgr.ATCFltPlan.ActiveSequenceLeg, adjInterceptHdg);

            // Intercept angles above 80 degrees give no correction call.
            if (interceptAngle > 80)
            {
                return;
            }

            // An intercept heading of zero or less is treated as none.
            if (adjInterceptHdg > 0.0)
            {
                // A new heading is only issued if it differs from the assigned one by 10 degrees
                // or more. For example, assigned 270 and intercept 283 gives 13, so the call
                // proceeds.
                if (Math.Abs(Geo.TurnToBearingDegrees(ATCMgr.AssignedHeading, adjInterceptHdg)) >= 10)
                {
                    // don't issue another call for 5 seconds
                    _onInterceptSetup = DateTime.Now.AddSeconds(5);

                    // Conversions.ToInteger rounds the double to the nearest integer; it is then
                    // normalized and rounded with a step of 5. For example, 283.4 becomes 283,
                    // then 285.
                    int roundedHdg = Helper.RoundedHeading(Helper.NormalizedHeading(Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(adjInterceptHdg)), 5);

                    // If the rounded heading equals the current assignment, nothing is said, even
                    // though the 5 s delay above was already set.
                    if (ATCMgr.AssignedHeading != roundedHdg)
                    {
                        // The tower can't handle a request for a decimal heading, so round heading to nearest whole number - but this also gives an aircraft a fighting chance 
                        // of intercepting the radial. Otherwise, it could miss by a degree and do a circle to get back on course.
                        ATCMgr.NewAssignedHeading = Helper.RoundedHeading(Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(roundedHdg), 5);
                        MyLogger.Info($"Old assigned hdg is {ATCMgr.AssignedHeading}. New assigned hdg is {ATCMgr.NewAssignedHeading}. Intercept angle is {interceptAngle}. Leg is {DataMgr.ATCFltPlan.ActiveSequenceLeg.Identifier}");

                        // _lastAssignedHdg keeps a copy of the heading just issued.
                        ATCMgr.AssignedHeading = ATCMgr.NewAssignedHeading;
                        _lastAssignedHdg = ATCMgr.AssignedHeading;

                        exch.InitialPhrase += Data.SpeechGenerator.SpokenTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest);
                        exch.ResponsePhrase = "fly heading " + Data.SpeechGenerator.GenerateHeadingPhonetic(Helper.NormalizedHeading(ATCMgr.AssignedHeading)) + ". miles off course.";

                        exch.DisplayPhrase += Data.SpeechGenerator.DisplayTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest);
                        exch.DisplayResponsePhrase = "fly heading " + Data.SpeechGenerator.DisplayHeading(Helper.NormalizedHeading(ATCMgr.AssignedHeading)) + ". miles off course.";
                        // This flag marks the aircraft as off the approach course for other
                        // checks.
                        DataMgr.FltStateMgr.IsOffApproachCourse = true;

                        // The new heading is also recorded as ATC info on the exchange, apart from
                        // the phrases.
                        exch.ATCInfos.Add(new ATCInfo(ATCMgr.AssignedHeading));
                    }
                }
            }
        }

    }
}
