/*
 * Handles the controller's speech and state changes as the aircraft reaches waypoints of an
 * assigned approach, building up a SpeechExchange passed by reference. Each handler returns at
 * once when no approach is assigned, and takes the airport from the controller's Airport or, if
 * that is null, from the approach itself. Where the next waypoint's target altitude is lower, a
 * handler may step the assigned altitude down through CheckAssignedAltitude, with
 * _issuingNewAltitude set only around that call. A handler may also hand off to a tower controller
 * through ATCMgr.AssignTowerController and SetATCController, and may advance FltStateMgr.State or
 * add CallFltFollowing to LongHandledTriggers. Spoken and display phrases are appended to, while
 * the response phrases are overwritten.
 */
using System;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Ensures the flight is ClearedForApproach, issues a descent when the next waypoint calls
        /// for one, and at the intermediate fix hands off to a tower controller.
        /// </summary>
        private void OnPerformWpt(ref SpeechExchange exch)
        {
			logger.Info("OnPerformWpt()");

            if (ATCMgr.AssignedApproach == null)
                return;

            // A ClearedToLand state is left as it is, so reaching a waypoint never moves the
            // flight back to approach clearance.
            if (DataMgr.FltStateMgr.State != FlightState.ClearedToLand)
                DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;

            // The controller's own Airport wins; the approach's airport is used only when Airport
            // is null, and apt is read here only for its tower list.
            var apt = Airport == null ? ATCMgr.AssignedApproach._Airport : Airport;

            // A descent is issued only when the next waypoint's target is below the assigned
            // altitude and the waypoint is not the approach's last named waypoint. For example,
            // assigned 5000 with a next target of 3000 gives a new assigned altitude of 3000.
            if (DataMgr.ATCFltPlan.NextWpt.TargetAltitude < ATCMgr.AssignedAltitude &&
                DataMgr.ATCFltPlan.NextWpt != ATCMgr.AssignedApproach.NamedWpts.Last())
            {
                // The flag is true only while CheckAssignedAltitude runs for this new altitude and
                // is reset right after it.
                _issuingNewAltitude = true;
                ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.TargetAltitude;
                // Above the controller's TransitionAltitude, the value is put into flight-level
                // form using the nearest airport's transition altitude, which must have a value
                // because .Value is read.
                if (ATCMgr.NewAssignedAltitude > TransitionAltitude)
                    ATCMgr.NewAssignedAltitude = Helper.ConvertToFlightLevelAltitude(ATCMgr.NewAssignedAltitude, DataMgr.userAcft.NearestAirport.TransitionAltitude.Value);
                CheckAssignedAltitude(ref exch, false, true);
                _issuingNewAltitude = false;
            }

            // The handoff is only attempted at the approach's IF, when the airport has tower
            // controllers and the current controller is not already tower; SetATCController runs
            // only if AssignTowerController returns true.
            if (ATCMgr.AssignedApproach.IF == DataMgr.ATCFltPlan.NextWpt)
            {
                if (apt.TowerControllers.Count > 0 && !ControllerIsTower())
                {
                    if (ATCMgr.AssignTowerController(apt))
                        SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                }
            }
        }

        /// <summary>
        /// Acts only when the next waypoint is the approach's first named waypoint: sets
        /// LandingPattern, adds a turn instruction, may descend, then either hands off with a
        /// pattern-entry instruction or adds the flight-following phrase used for untowered
        /// airports.
        /// </summary>
        private void OnApproachToFinal(ref SpeechExchange exch)
        {
			logger.Info("OnApproachToFinal()");

			if (ATCMgr.AssignedApproach == null)
                return;

            if (DataMgr.ATCFltPlan.NextWpt == ATCMgr.AssignedApproach.NamedWpts.First())
            {
                DataMgr.FltStateMgr.State = FlightState.LandingPattern;

                var apt = Airport == null ? ATCMgr.AssignedApproach._Airport : Airport;

                // The turn phrase is built from the aircraft's current magnetic heading and the
                // assigned heading.
                exch.InitialPhrase += SpeechGenerator.SpokenTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading);
                exch.DisplayPhrase += SpeechGenerator.DisplayTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading);

                // Unlike the other descent steps, this one neither excludes the last named
                // waypoint nor converts to a flight level.
                if (DataMgr.ATCFltPlan.NextWpt.TargetAltitude < ATCMgr.AssignedAltitude)
                {
                    _issuingNewAltitude = true;
                    ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.TargetAltitude;
                    CheckAssignedAltitude(ref exch, false, true);
                    _issuingNewAltitude = false;
                }

                // An airport with tower controllers gets a pattern-entry instruction; one without
                // them gets only the untowered flight-following phrase, passed the controller's
                // Airport rather than apt.
                if (apt.TowerControllers.Count > 0)
                {
                    if (!ControllerIsTower())
                    {
                        if (ATCMgr.AssignTowerController(apt))
                            SetATCController(ATCMgr.AssignedController, ref exch, false, true);

                        // The instruction is appended after any handoff phrases, and it is added
                        // even when AssignTowerController returns false; the response phrases are
                        // replaced so they hold only this instruction.
                        exch.InitialPhrase += P2AConstants.SpeechSpace + "report the three-mile final for" + P2AConstants.SpeechSpace + ATCMgr.AssignedApproach._Runway.PatternDir + "pattern entry.";
                        exch.ResponsePhrase = "Report the three-mile final for" + P2AConstants.SpeechSpace + ATCMgr.AssignedApproach._Runway.PatternDir + "pattern entry.";
                        exch.DisplayPhrase += P2AConstants.SpeechSpace + "report the three-mile final for" + P2AConstants.SpeechSpace + ATCMgr.AssignedApproach._Runway.PatternDir + "pattern entry.";
                        exch.DisplayResponsePhrase = "Report the three-mile final for" + P2AConstants.SpeechSpace + ATCMgr.AssignedApproach._Runway.PatternDir + "pattern entry.";
                    }
                    else
                    {
                        // When the current controller is already tower, a traffic-report
                        // instruction is given instead, with no handoff.
                        exch.InitialPhrase += P2AConstants.SpeechSpace + "report right traffic" + P2AConstants.SpeechSpace + ATCMgr.AssignedApproach._Runway.PatternDir + "pattern entry.";
                        exch.ResponsePhrase = "Report right traffic" + P2AConstants.SpeechSpace + ATCMgr.AssignedApproach._Runway.PatternDir + "pattern entry.";
                        exch.DisplayPhrase += P2AConstants.SpeechSpace + "report right traffic" + P2AConstants.SpeechSpace + ATCMgr.AssignedApproach._Runway.PatternDir + "pattern entry.";
                        exch.DisplayResponsePhrase = "Report right traffic" + P2AConstants.SpeechSpace + ATCMgr.AssignedApproach._Runway.PatternDir + "pattern entry.";
                    }
                }
                else
                    SpeechHelper.AddPhraseFltFollowingToNoTower(Airport, ref exch);
            }
        }

        /// <summary>
        /// Does nothing once the flight is ClearedToLand or the next waypoint is not the approach's
        /// first named waypoint; otherwise gives the approach clearance once and, at the first
        /// final waypoint, hands off to tower or adds the untowered advisories.
        /// </summary>
        private void OnFinalFix(ref SpeechExchange exch)
        {
			logger.Info("OnFinalFix()");

			if (ATCMgr.AssignedApproach == null)
                return;

            // NamedWpts.First() throws on an empty list, so an assigned approach must have at
            // least one named waypoint.
            if (DataMgr.FltStateMgr.State != FlightState.ClearedToLand)
                if (DataMgr.ATCFltPlan.NextWpt == ATCMgr.AssignedApproach.NamedWpts.First())
                {
                    var apt = Airport == null ? ATCMgr.AssignedApproach._Airport : Airport;

                    // The clearance is given only on the first call that finds the flight not yet
                    // ClearedForApproach; the state is set first, so later calls skip it.
                    if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach)
                    {
                        DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;
                        // Spoken forms use the runway's SpokenName and display forms its RwyName,
                        // a split kept in every runway phrase in these handlers.
                        exch.InitialPhrase += P2AConstants.SpeechSpace + "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.SpokenName + P2AConstants.SpeechPeriod;
                        exch.ResponsePhrase = "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.SpokenName + P2AConstants.SpeechPeriod;
                        exch.DisplayPhrase += P2AConstants.SpeechSpace + "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.RwyName + P2AConstants.SpeechPeriod;
                        exch.DisplayResponsePhrase = "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.RwyName + P2AConstants.SpeechPeriod;
                    }

                    // FinalWpts must not be empty, since First() throws otherwise.
                    if (ATCMgr.AssignedApproach.FinalWpts.First() == DataMgr.ATCFltPlan.NextWpt)
                    {
                        // If the airport has towers but the current controller is already tower,
                        // nothing more is added at this waypoint.
                        if (apt.TowerControllers.Count > 0)
                        {
                            if (!ControllerIsTower())
                            {
                                if (ATCMgr.AssignTowerController(apt))
                                    SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                                // The contact instruction is appended whether or not the tower
                                // assignment succeeded.
                                exch.InitialPhrase += " Contact tower on the ground.";
                                exch.DisplayPhrase += " Contact tower on the ground.";
                                return;
                            }
                        }
                        else
                        {
                            // For an untowered airport the status, winds and flight-following
                            // phrases are appended in that order.
                            SpeechHelper.AddPhraseFltStatusToNoTower(ref exch, apt);
                            SpeechHelper.AddPhraseWindsToNoTower(ref exch, false);
                            SpeechHelper.AddPhraseFltFollowingToNoTower(apt, ref exch);
                        }
                    }
                }
        }

        /// <summary>
        /// Gives a descent when the state is neither STARArrival nor ClearedForApproach, then the
        /// approach clearance with its transition, then at the IF a tower handoff or a promise to
        /// call the final approach course.
        /// </summary>
        private void OnFinalApproachCourse(ref SpeechExchange exch)
        {
			logger.Info("OnFinalApproachCourse()");

			if (ATCMgr.AssignedApproach == null)
                return;

            var apt = Airport == null ? ATCMgr.AssignedApproach._Airport : Airport;

            // The descent step below is skipped entirely while the flight is in STARArrival or
            // already ClearedForApproach.
            if (!new[] { FlightState.STARArrival, FlightState.ClearedForApproach }.Contains(DataMgr.FltStateMgr.State))
            {
                // These nested checks apply the same conditions as the combined test in
                // OnPerformWpt, including the flight-level conversion.
                if (ATCMgr.AssignedApproach != null)
                    if (DataMgr.ATCFltPlan.NextWpt.TargetAltitude < ATCMgr.AssignedAltitude)
                        if (DataMgr.ATCFltPlan.NextWpt != ATCMgr.AssignedApproach.NamedWpts.Last())
                        {
                            _issuingNewAltitude = true;
                            ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.TargetAltitude;
                            if (ATCMgr.NewAssignedAltitude > TransitionAltitude)
                                ATCMgr.NewAssignedAltitude = Helper.ConvertToFlightLevelAltitude(ATCMgr.NewAssignedAltitude, DataMgr.userAcft.NearestAirport.TransitionAltitude.Value);
                            CheckAssignedAltitude(ref exch, false, true);
                            _issuingNewAltitude = false;
                        }
            }

            // This runs after the descent step, so a descent phrase and the clearance can go out
            // in one exchange.
            if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach)
            {
                exch.InitialPhrase += P2AConstants.SpeechSpace + "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.SpokenName + P2AConstants.SpeechPeriod;
                exch.ResponsePhrase = "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.SpokenName + P2AConstants.SpeechPeriod;
                exch.DisplayPhrase += P2AConstants.SpeechSpace + "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.RwyName + P2AConstants.SpeechPeriod;
                exch.DisplayResponsePhrase = "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.RwyName + P2AConstants.SpeechPeriod;
                // The state is set after the clearance phrases are built, so a later call in
                // ClearedForApproach skips this whole block.
                DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;
                // Each phrase gets a comma plus the transition name when the approach has an
                // active transition, and a period otherwise.
                exch.InitialPhrase += ATCMgr.AssignedApproach.ActiveTransition == null ? P2AConstants.SpeechPeriod : "," + ATCMgr.AssignedApproach.ActiveTransitionName + P2AConstants.SpeechPeriod;
                exch.ResponsePhrase += ATCMgr.AssignedApproach.ActiveTransition == null ? P2AConstants.SpeechPeriod : "," + ATCMgr.AssignedApproach.ActiveTransitionName + P2AConstants.SpeechPeriod;
                exch.DisplayPhrase += ATCMgr.AssignedApproach.ActiveTransition == null ? P2AConstants.SpeechPeriod : "," + ATCMgr.AssignedApproach.ActiveTransitionName + P2AConstants.SpeechPeriod;
                exch.DisplayResponsePhrase += ATCMgr.AssignedApproach.ActiveTransition == null ? P2AConstants.SpeechPeriod : "," + ATCMgr.AssignedApproach.ActiveTransitionName + P2AConstants.SpeechPeriod;

                // Only a tower controller promises traffic here, and registers CallFltFollowing as
                // a long-handled trigger.
                if (ControllerIsTower())
                {
                    exch.InitialPhrase += P2AConstants.SpeechSpace + "I'll call your traffic to follow.";
                    exch.DisplayPhrase += P2AConstants.SpeechSpace + "I'll call your traffic to follow.";
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(FltStateString.CallFltFollowing);
                }
            }

            // At the IF the tower check is made twice: the second one sees the controller after
            // any handoff, so the notify phrase is spoken only when the aircraft stays with a
            // non-tower controller.
            if (ATCMgr.AssignedApproach.IF == DataMgr.ATCFltPlan.NextWpt)
            {
                if (!ControllerIsTower())
                {
                    if (apt.TowerControllers.Count > 0)
                    {
                        if (ATCMgr.AssignTowerController(apt))
                            SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                    }
                }

                if (!ControllerIsTower())
                {
                    // The spoken and display phrases gain the notify promise, while the response
                    // phrases are replaced with the plain approach clearance.
                    exch.InitialPhrase += " I'll notify you when you're on the final approach course for runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.SpokenName + P2AConstants.SpeechPeriod;
                    exch.ResponsePhrase = "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.SpokenName + P2AConstants.SpeechPeriod;
                    exch.DisplayPhrase += " I'll notify you when you're on the final approach course for runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.RwyName + P2AConstants.SpeechPeriod;
                    exch.DisplayResponsePhrase = "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.RwyName + P2AConstants.SpeechPeriod;
                    DataMgr.FltStateMgr.LongHandledTriggers.Add(FltStateString.CallFltFollowing);
                }
            }
        }

        /// <summary>
        /// Uses the same descent step and first-clearance test as OnFinalApproachCourse, then at
        /// the first final waypoint either hands off to tower or speaks the landing clearance.
        /// </summary>
        private void OnFinalApproachFix(ref SpeechExchange exch)
        {
			logger.Info("OnFinalApproachFix()");

			if (ATCMgr.AssignedApproach == null)
                return;

            var apt = Airport == null ? ATCMgr.AssignedApproach._Airport : Airport;

            // As in OnFinalApproachCourse, no descent is given while in STARArrival or
            // ClearedForApproach.
            if (!new[] { FlightState.STARArrival, FlightState.ClearedForApproach }.Contains(DataMgr.FltStateMgr.State))
            {
                if (ATCMgr.AssignedApproach != null)
                    if (DataMgr.ATCFltPlan.NextWpt.TargetAltitude < ATCMgr.AssignedAltitude)
                        if (DataMgr.ATCFltPlan.NextWpt != ATCMgr.AssignedApproach.NamedWpts.Last())
                        {
                            _issuingNewAltitude = true;
                            ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.TargetAltitude;
                            if (ATCMgr.NewAssignedAltitude > TransitionAltitude)
                                ATCMgr.NewAssignedAltitude = Helper.ConvertToFlightLevelAltitude(ATCMgr.NewAssignedAltitude, DataMgr.userAcft.NearestAirport.TransitionAltitude.Value);
                            CheckAssignedAltitude(ref exch, false, true);
                            _issuingNewAltitude = false;
                        }
            }

            if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach)
            {
                // A tower controller ends the spoken and display clearance with "It's mine to
                // follow." instead of a period, while both response phrases always end with a
                // period.
                exch.InitialPhrase += P2AConstants.SpeechSpace + "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.SpokenName + (ControllerIsTower() ? P2AConstants.SpeechSpace + "It's mine to follow." : P2AConstants.SpeechPeriod);
                exch.ResponsePhrase = "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.SpokenName + P2AConstants.SpeechPeriod;
                exch.DisplayPhrase += P2AConstants.SpeechSpace + "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.RwyName + (ControllerIsTower() ? P2AConstants.SpeechSpace + "It's mine to follow." : P2AConstants.SpeechPeriod);
                exch.DisplayResponsePhrase = "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.RwyName + P2AConstants.SpeechPeriod;
                DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;
                // Here CallFltFollowing is added on every first clearance, whatever the controller
                // type.
                DataMgr.FltStateMgr.LongHandledTriggers.Add(FltStateString.CallFltFollowing);
            }

            // FinalWpts must hold at least one waypoint for First() to succeed.
            if (ATCMgr.AssignedApproach.FinalWpts.First() == DataMgr.ATCFltPlan.NextWpt)
            {
                // An airport with no tower controllers gets nothing further at this fix.
                if (apt.TowerControllers.Count > 0)
                {
                    if (ATCMgr.AssignTowerController(apt))
                        SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                    else
                    {
                        // The landing clearance is spoken only when AssignTowerController returns
                        // false; the flight state stays ClearedForApproach and only the
                        // CallFltFollowing trigger is added.
                        exch.InitialPhrase += P2AConstants.SpeechSpace + "Cleared to land, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.SpokenName + P2AConstants.SpeechPeriod;
                        exch.ResponsePhrase = "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.SpokenName + P2AConstants.SpeechPeriod;
                        exch.DisplayPhrase += P2AConstants.SpeechSpace + "Cleared to land, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.RwyName + P2AConstants.SpeechPeriod;
                        exch.DisplayResponsePhrase = "Cleared for approach, runway" + P2AConstants.SpeechSpace + ATCMgr.AssignedRunway.RwyName + P2AConstants.SpeechPeriod;
                        DataMgr.FltStateMgr.LongHandledTriggers.Add(FltStateString.CallFltFollowing);
                    }
                }
            }
        }
    }
}
