/*
 * Handles arrival-phase flight triggers and a SID waypoint report for the partial Controller
 * class. Each handler receives a SpeechExchange by ref and appends ATC phrases to it. The handlers
 * keep string keys in FltStateMgr's LongHandledTriggers so that their main work runs once. The
 * vector-start and approach-start handlers resolve ATCMgr.AssignedApproach, call a setup method
 * for the approach type and may hand the aircraft to an approach or tower controller. The SID
 * handler adds a turn-arc waypoint to the route, and the arrival-setup handler moves the flight
 * state forward and assigns an approach or center controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Moves from a vectored arrival to the assigned approach and sets the flight state to a
        /// vectored approach state.
        /// </summary>
        private void HandleReachedVectorStartPoint(ref SpeechExchange se)
        {
            _pmcLog.Info("========> HandleReachedVectorStartPoint");
            // If either set holds the key, this handling has already run or is in progress, so
            // nothing is repeated.
            if (P2ADataLinq.Data.DataMgr.FltStateMgr.LongHandledTriggers.Contains("ReachedVectorStartPointTakeDirectApproach") ||
                P2ADataLinq.Data.DataMgr.FltStateMgr.HandledTriggers.Contains("ReachedVectorStartPointTakeDirectApproach"))
                return;
            // When the active leg is not one of the listed identifiers, the sequencer is moved to
            // the display leg after the "ChartedVFR" leg. If the active leg is still not listed,
            // the method returns without recording the key, so a later call can try again.
            if (!new[] { "LAVEN5", "SMARZ3", "EMJAY4", "EYRES6" }.Contains(DataMgr.ATCFltPlan.ActiveSequenceLeg.Identifier))
            {
                int idx = DataMgr.ATCFltPlan.DisplayLegs.ToList().FindIndex(x => x.Identifier.Contains("ChartedVFR"));
                // The check guards against a missing match and against the "ChartedVFR" leg
                // being the last display leg, where idx + 1 would be past the end of the list.
                if (idx > -1 && idx + 1 < DataMgr.ATCFltPlan.DisplayLegs.Count())
                    DataMgr.ATCFltPlan.LegSequencer.SetActiveSequenceLeg(DataMgr.ATCFltPlan.DisplayLegs[idx + 1], false, "========> HandleReachedVectorStartPoint", "VectorMgr");
                if (!new[] { "LAVEN5", "SMARZ3", "EMJAY4", "EYRES6" }.Contains(DataMgr.ATCFltPlan.ActiveSequenceLeg.Identifier))
                    return;
            }
            // The keys are recorded before the approach setup, so a call made during the setup
            // returns at the first check. Because the keys stay set on the null-approach returns
            // below, the trigger is not handled again.
            DataMgr.FltStateMgr.HandledTriggers.Add("ReachedVectorStartPointTakeDirectApproach");
            DataMgr.FltStateMgr.LongHandledTriggers.Add("ReachedVectorStartPointTakeDirectApproach");
            DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.ReachedVectorStartPoint);
            // Approach fallback order: the ATC plan's active approach, then the GPS plan's active
            // approach (which is also copied into the ATC plan), then a visual approach setup. If
            // none of these gives an approach, the method returns.
            if (ATCMgr.AssignedApproach == null)
            {
                _pmcLog.Error("ATCMgr AssignedApproach is null");
                ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;
                if (ATCMgr.AssignedApproach == null)
                {
                    _pmcLog.Info("ATCMgr AssignedApproach is null, try getting from GPSMgr ...");
                    if (DataMgr.GPSFltPlan != null)
                    {
                        if (DataMgr.GPSFltPlan.ActiveApproach != null)
                        {
                            DataMgr.ATCFltPlan.ActiveApproach =
                                DataMgr.GPSFltPlan.ActiveApproach;
                            ATCMgr.AssignedApproach = DataMgr.ATCFltPlan
                                .ActiveApproach;
                        }
                    }
                }

                if (ATCMgr.AssignedApproach == null)
                {
                    SetUpVisualApproach(ref se);
                    if (ATCMgr.AssignedApproach == null)
                        return;
                }
            }

            // The runway is passed to the ILS, GPS and visual setups, but not to the VOR and NDB
            // setups.
            Runway approachRunway = ATCMgr.AssignedApproach._Runway;
            // A null or empty response is seeded with a line break in both its spoken and its
            // display form.
            if (String.IsNullOrEmpty(se.ResponsePhrase))
            {
                se.ResponsePhrase= "\r\n";
                se.DisplayResponsePhrase = "\r\n";
            }
            bool expectVectors = true;
            // An approach type with no case here gets no setup phrases, but the call sign,
            // controller and state steps below still run.
            switch (ATCMgr.AssignedApproach.Type)
            {
                case ApproachType.Localizer_Backcourse:
                case ApproachType.IGS:
                case ApproachType.ILS:
                case ApproachType.GLS:
                case ApproachType.LocalizerOnly:
                case ApproachType.LDA:
                    SetUpILSApproach(ref se, approachRunway, expectVectors, true);
                    break;
                case ApproachType.VOR_DME:
                case ApproachType.VORTAC:
                case ApproachType.VOR:
                    SetUpVORApproach(ref se, expectVectors, true);
                    break;
                case ApproachType.NDB:
                case ApproachType.NDB_DME:
                    SetUpNDBApproach(ref se, expectVectors, true);
                    break;

                case ApproachType.GPS:
                case ApproachType.RNAV:
                    SetUpGPSApproach(ref se, approachRunway, expectVectors, true);
                    break;

                case ApproachType.Visual:
                    SetUpVisualApproach(ref se, approachRunway,  expectVectors, true);
                    break;
            }

            // A call sign is added only when the initial phrase is non-empty, fails
            // CallSignIsValid and does not already contain the aircraft's ATC call sign, compared
            // case-insensitively. The last argument is true only when the phrase lacks the
            // departure airport's spoken name.
            if (!string.IsNullOrEmpty(se.InitialPhrase))
            {
                if (!CallSignMgr.CallSignIsValid(se.InitialPhrase))
                {
                    if (!se.InitialPhrase.Contains(nameof(DataMgr.userAcft.CallSign)))
                    {
                        if (!se.InitialPhrase.ToLower()
                            .Contains(DataMgr.userAcft.AtcCallSign.ToLower()))
                        {
                            AddCallSignToExchange(ref se, true, DataMgr.ATCFltPlan.DestinationAirport,
                                !se.InitialPhrase.Contains(DataMgr.ATCFltPlan.DepartureAirport.SpokenName));
                        }
                    }
                }
            }

            // If the current controller is not one of the approach-type controllers, an approach
            // controller at the approach airport is assigned. When that fails,
            // "HandLandingConversation" is recorded instead.
            if(!new[] {ATCCtlrType.Twr_Apr, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, }.Contains(ATC._Type)) 
            {
                if (ATCMgr.AssignApproachController(ATCMgr.AssignedApproach._Airport))
                    SetATCController(ATCMgr.AssignedController, ref se, false, true);
                else
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("HandLandingConversation");
            }

            // A visual approach leads to VectoredVisualApproach; every other type leads to
            // IFRVectoredArrival.
            if (ATCMgr.AssignedApproach.Type == ApproachType.Visual)
                DataMgr.FltStateMgr.State = FlightState.VectoredVisualApproach;
            else
                DataMgr.FltStateMgr.State = FlightState.IFRVectoredArrival;
            DataMgr.FltStateMgr.TimeReportedOffCourse = DateTime.Now;
            // Only the short-lived key is cleared here; the long key still blocks later calls.
            DataMgr.FltStateMgr.HandledTriggers.Remove("ReachedVectorStartPointTakeDirectApproach");
        }
        /// <summary>
        /// Starts a non-vectored approach once. The long key is recorded before the null-approach
        /// return, so a failed attempt is not retried.
        /// </summary>
        private void HandleReachedApproachStartPoint(ref SpeechExchange se)
        {
            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("ReachedApproachStartPoint"))
                return;
            _pmcLog.Info("========> HandleReachedApproachStartPoint");
            DataMgr.FltStateMgr.LongHandledTriggers.Add("ReachedApproachStartPoint");
            DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.ReachedApproachStartPoint);
            Airport ap = DataMgr.ATCFltPlan.DestinationAirport;

            if (ATCMgr.AssignedApproach == null)
                ATCMgr.AssignedApproach = ATCMgr.PlannedApproach;
            if (ATCMgr.AssignedApproach == null)
            {
                _pmcLog.Error("ATCMgr AssignedApproach is null");
                return;
            }
            // The approach is set up first and then started, so the start works from the setup's
            // state.
            SetUpNonVectoredApproach();
            StartNonVectoredApproach(ref se);

            // Hands off to the destination tower unless the controller is already
            // tower-equivalent. If no tower can be assigned, the phrase is configured for a change
            // instead.
            if (!ATC.IsEquivalentType(ATCCtlrType.Tower))
            {
                if (ATCMgr.AssignTowerController(ap))
                    SetATCController(ATCMgr.AssignedController, ref se, false, true);
                else
                    SpeechHelper.ConfigPhraseForChange(ref se);
            }
        }
        /// <summary>
        /// Issues a turn toward the next fix and a direct clearance when the aircraft nears a
        /// published SID fix named in ATCMgr.InstructToTurnTo.
        /// </summary>
        private void HandleReportedOnPublishedSIDWpt(ref SpeechExchange se)
        {
            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("HandleReportedOnPublishedSIDWpt"))
                return;
            // The last matching fix is used. The key is recorded only once a fix is found within 3
            // distance units, so calls made farther away keep retrying.
            Wpt publishedWpt = DataMgr.ATCFltPlan.ActiveSID.NamedWpts.FindLast(x => x.PublishFix && ATCMgr.InstructToTurnTo.Contains(x.Name));
            if (publishedWpt == null || DataMgr.userAcft.DistanceTo(publishedWpt.Position) > 3)
                return;
            DataMgr.FltStateMgr.LongHandledTriggers.Add("HandleReportedOnPublishedSIDWpt");
            float magVar;
            // The controller's airport variation is used when there is one; otherwise the nearest
            // land airport's variation is used.
            if (this.Airport != null)
                magVar = this.Airport.MagVariation;
            else
                magVar = DataMgr.userAcft.NearestLandAirport.MagVariation;
            // The target skips a "HOLD" waypoint that has a successor and then any arc segments,
            // so the turn aims at a real fix.
            Wpt wpt = publishedWpt.NextWaypoint;
            if (wpt.Identifier.ToUpper() == "HOLD" && wpt.NextWaypoint != null)
                wpt = wpt.NextWaypoint;
            while (wpt.Type == WptType.ArcSegment)
                wpt = wpt.NextWaypoint;
            if (string.IsNullOrEmpty(se.ResponsePhrase))
            {
                se.ResponsePhrase= "\r\n";
                se.DisplayResponsePhrase = "\r\n";
            }
            // A ground speed below 20, for example 0 on the ground, is replaced by 250 for the
            // turn-arc calculation.
            int userSpeed = (int)DataMgr.userAcft.GS;
            if (userSpeed < 20)
                userSpeed = 250;
            // A published track of 0 is treated as unset, and the magnetic heading is used
            // instead.
            int curCourseTrackAtHotWpt = publishedWpt.Track;
            if (curCourseTrackAtHotWpt == 0)
                curCourseTrackAtHotWpt = DataMgr.userAcft.MagHeading;
            // A positive result means a right turn; zero or a negative value leaves the turn to
            // the left.
            int deltaTrack = Geo.GetTurnToCourseDegrees(curCourseTrackAtHotWpt, wpt.Track);
            TurnDirection turnDirection = TurnDirection.Left;
            if (deltaTrack > 0)
                turnDirection = TurnDirection.Right;
            // The rounded track, with a step of 5, is used only for the phrases; the arc uses the
            // exact track.
            float roundedTrack = Helper.RoundedHeading(wpt.Track, 5);
            List<Wpt> turnArc =
                Helper.GetTurnArc(DataMgr.userAcft.MagHeading, DataMgr.userAcft.Position, wpt.Track,
                    turnDirection,
                    userSpeed, DataMgr.userAcft.MagVar);
            // The waypoint ends the turn at the last arc point and holds the current indicated
            // altitude.
            Wpt turnArcWpt = new Wpt()
            {
                Position = turnArc.Last().Position,
                Name = "SID-Named-Fix-ArcEnd",
                Identifier = "TurnFromSIDNamedWpt",
                TargetAltitude = DataMgr.userAcft.IndicatedAltitude,
                Type = WptType.Named,
                OwnerType = WptOwnerType.SID,

            };
            // The arc end is inserted right after the published fix. The legs from the fix to the
            // arc end and from the arc end to the target are then recalculated. If the fix is not
            // in the route, nothing is inserted and the tracks are left unchanged.
            int idx = DataMgr.ATCFltPlan.Route.Wpts.FindIndex(x => x == publishedWpt);
            if (idx >= 0)
            {
                DataMgr.ATCFltPlan.Route.Wpts.Insert(idx + 1, turnArcWpt);
                wpt.Track = turnArcWpt.Position.BearingToMag(wpt.Position, magVar);
                wpt.TrackDistance = turnArcWpt.Position.DistanceTo(wpt.Position);
                turnArcWpt.Track = publishedWpt.Position.BearingToMag(turnArcWpt.Position, magVar);
                turnArcWpt.TrackDistance = publishedWpt.Position.DistanceTo(turnArcWpt.Position);
            }

            // The same turn text goes to the initial and response phrases; the display versions
            // below add a leading line break.
            se.InitialPhrase +=
                SpeechGenerator.SpokenTurnToFix(curCourseTrackAtHotWpt, roundedTrack, turnDirection);
            se.ResponsePhrase +=
                SpeechGenerator.SpokenTurnToFix(curCourseTrackAtHotWpt, roundedTrack, turnDirection);
            // The direct clearance names the target waypoint chosen above.
            se.InitialPhrase += "\r\n" + $"{AP.ClrThenComma(PhraseKeys.clrThenDirectTo, "Direct.", wpt.SpokenName)}" + "\r\n";
            se.ResponsePhrase += "\r\n" + $"{AP.ClrThenComma(PhraseKeys.clrThenDirectTo, "Direct.", wpt.SpokenName)}" + "\r\n";
            se.DisplayPhrase +=
                "\r\n" + SpeechGenerator.DisplayTurnToFix(curCourseTrackAtHotWpt, roundedTrack, turnDirection);
            se.DisplayResponsePhrase +=
                  "\r\n" + SpeechGenerator.DisplayTurnToFix(curCourseTrackAtHotWpt, roundedTrack, turnDirection);
            se.DisplayPhrase += "\r\n" + $"{AP.ClrThenComma(PhraseKeys.clrThenDirectTo, "Direct.", wpt.SpokenName)}" + "\r\n";
            se.DisplayResponsePhrase += "\r\n" + $"{AP.ClrThenComma(PhraseKeys.clrThenDirectTo, "Direct.", wpt.SpokenName)}" + "\r\n";
        }
        /// <summary>
        /// Moves the flight into its en-route state once, then on each call works toward handing
        /// off to an approach or center controller for the destination.
        /// </summary>
        private void HandleReachedArrivalSetup(ref SpeechExchange se)
        {
            _pmcLog.Info("========> HandleReachedArrivalSetup");
            
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("HandleReachedArrivalSetup"))
            {
                DataMgr.FltStateMgr.LongHandledTriggers.Add("HandleReachedArrivalSetup");
                // IFR departure with radar contact, or an IFR takeoff, becomes EnRouteIFR. With
                // VFR flight following active, a takeoff or departure VFR state becomes
                // EnRouteVFRFlightFollow.
                if ((DataMgr.userAcft.RadarContact && DataMgr.FltStateMgr.State == FlightState.DepartureIFR) ||
                    DataMgr.FltStateMgr.State == FlightState.TakeoffIFR)
                    DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
                else if (DataMgr.userAcft.VFRFlightFollowingActivated)
                {
                    if (new[]
                        {
                            FlightState.TakeoffVFR, FlightState.DepartureVFR, FlightState.DepartureVFRFlightFollowing
                        }.Contains(
                            DataMgr.FltStateMgr.State))
                        DataMgr.FltStateMgr.State = FlightState.EnRouteVFRFlightFollow;
                }
            }
            // Everything from here runs on every call, not only the first.
            if (DataMgr.ATCFltPlan == null)
                return;
            // Plain VFR arrival, departure and en-route states get no controller change.
            if (new[] { FlightState.VFRArrival, FlightState.DepartureVFR, FlightState.EnRouteVFR }.ToList().Contains(DataMgr.FltStateMgr.State))
                return;
            // A handoff is needed when there is no controller, when the controller is not
            // approach-equivalent, or when its airport is not the destination.
            if (ATCMgr.AssignedController == null || !ATC.IsEquivalentType(ATCCtlrType.Approach) ||
                (this.Airport == null || this.Airport.IcaoCode != DataMgr.ATCFltPlan.DestinationAirportICAO))
            {
                // Airport choice: the controller's airport if it is the destination, otherwise the
                // plan's destination, then the "KLAX" chart model.
                Airport ap = Airport;
                if (ap == null || ap.IcaoCode != DataMgr.ATCFltPlan.DestinationAirportICAO)
                    ap = DataMgr.ATCFltPlan.DestinationAirport;
                if (ap == null) ap = GetChartModel(null, "KLAX");
                if (ap != null)
                {
                    // A tower at this airport already covers the arrival, so no change is made.
                    if (ATC.IsEquivalentType(ATCCtlrType.Tower) && ATC.Airport?.IcaoCode == ap.IcaoCode)
                        return;
                    if (ATCMgr.AssignApproachController(ap))
                    {
                        if (DataMgr.userAcft.VFRFlightFollowingActivated)
                        {
                            se.InitialPhrase += "\r\n" + "VFR flight following";
                            se.DisplayPhrase += "\r\n" + "VFR flight following";
                        }
                        else if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("ReachedInitialCenterRadius"))
                        {
                            // A visual approach is set up only when the stored trigger distance is
                            // under 300 and "ReachedInitialCenterRadius" has not been recorded.
                            if (DataMgr.FltStateMgr.TriggerDistances.ContainsKey(FlightTrigger.ReachedArrivalSetup))
                            {
                                if (DataMgr.FltStateMgr.TriggerDistances[FlightTrigger.ReachedArrivalSetup] < 300)
                                {
                                    SetUpVisualApproach(ref se);
                                }
                            }
                        }
                        // Skipped when the approach handoff phrase is already present, which keeps
                        // it from being spoken twice.
                        if (!se.InitialPhrase.Contains(AtcController.NewControllerHandoffPhrase("Approach", "Ap/Dep")))
                            SetATCController(ATCMgr.AssignedController, ref se, false, true);
                        DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.ReachedCenterRadius);

                    }
                    else if (!ATC.IsEquivalentType(ATCCtlrType.Center))
                    {
                        // Center is the fallback when no approach controller exists and the
                        // aircraft is not already with center. In that branch the visual setup
                        // threshold drops to a distance under 60.
                        if (ATCMgr.AssignCenterController(ap))
                        {
                            if (DataMgr.userAcft.VFRFlightFollowingActivated)
                            {
                                se.InitialPhrase += "\r\n" + "VFR flight following";
                                se.DisplayPhrase += "\r\n" + "VFR flight following";
                            }
                            else
                            {
                                if (DataMgr.FltStateMgr.TriggerDistances.ContainsKey(FlightTrigger.ReachedArrivalSetup))
                                {
                                    if (DataMgr.FltStateMgr.TriggerDistances[FlightTrigger.ReachedArrivalSetup] < 60)
                                    {
                                        SetUpVisualApproach(ref se);
                                    }
                                }
                            }
                            SetATCController(ATCMgr.AssignedController, ref se, false, true);
                            DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.ReachedCenterRadius);

                        }
                    }
                }
            }
        }
        
    }
}
