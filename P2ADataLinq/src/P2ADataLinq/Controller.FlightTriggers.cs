/*
 * Routes flight-trigger events from a live simulator session to the matching controller handler.
 * It also builds read-back responses from a parsed speech interaction and adds heading
 * instructions to an outgoing speech exchange. RespondToFlightTrigger is the entry point: liftoff
 * is handled at once with no prepared exchange. Every other trigger gets a fresh SpeechExchange
 * for the current ATC and the user's callsign, and it is dispatched only when the current flight
 * state is one the active controller type accepts. GenerateReadBacks and HandleHeadings both
 * extend a SpeechExchange passed by reference and read and write shared controller state:
 * HandledCalls, ATCMgr's assigned heading and the flight state manager's turn timing.
 */
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using System;
using System.Linq;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Handles one trigger. Each handler takes the exchange by ref, so it can fill in or
        /// replace the exchange before the callsign check at the end reads its InitialPhrase.
        /// </summary>
        public void RespondToFlightTrigger(P2AEnums.FlightTrigger Trigger)
        {
            // With no simulator connection the trigger is dropped completely: nothing is logged,
            // no handler runs and no exchange is built.
            if (!P2ASIM.IsConnected)
                return;

            // This entry is written before any flight-state filtering, so every trigger received
            // while connected is logged, even one the state filter later rejects.
            classLogger.Info("TriggerEvent: " + Enum.GetName(Trigger.GetType(), Trigger));

            // Liftoff skips both the flight-state filter and the callsign correction below. Its
            // handler starts from a null reference, so any exchange it produces must be created
            // inside that handler.
            if (Trigger == P2AEnums.FlightTrigger.AircraftLiftoff)
            {
                SpeechExchange exch = null;
                OnAircraftLiftoff(ref exch);
            }
            else
            {
                // These are the flight states in which the current controller type acts on
                // triggers. The list may contain the All value, which the check below treats as a
                // wildcard matching any current state.
                var flightStates = GetFlightStates_ByControllerType(ATC._Type);
                // The exchange goes from the current ATC to the user aircraft, with both the
                // written and the spoken callsign and type None. It is built before the state
                // check, so the callsign check at the end always has an exchange to inspect.
                var exch = new SpeechExchange(ATC, SpeechExchangeType.None, DataMgr.userAcft.CallSign, DataMgr.userAcft.SpokenCallSign, null, true);
                // Example: if the current flight state is missing from the list and All is absent
                // too, no handler runs. The fresh, unchanged exchange still goes through the
                // callsign check below.
                if (flightStates.Contains(DataMgr.FltStateMgr.State) || flightStates.Contains(P2AEnums.FlightState.All))
                {
                    // This second entry is written only after the state filter passes, so a
                    // dispatched trigger appears twice in the log and a filtered one appears once.
                    classLogger.Info("TriggerEvent:" + Enum.GetName(Trigger.GetType(), Trigger));

                    // There is no default case: a trigger value not listed here falls through, and
                    // the exchange is left exactly as constructed above.
                    switch (Trigger)
                    {
                        case P2AEnums.FlightTrigger.AircraftLiftoff:
                        OnAircraftLiftoff(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ClearOfActiveRunway:
                        OnClearOfActiveRunway(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.OffAssignedFrequency:
                        OnOffAssignedFrequency(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.LineUpPositionClear:
                        OnLineUpPositionClear(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.NumberOneForDeparture:
                        OnNumberOneForDeparture(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.NumberOneToCross:
                        OnNumberOneToCross(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.RunwayClearForTaxi:
                        OnRunwayClearForTaxi(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.RunwayClearToCross:
                        OnRunwayClearToCross(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.FinalClearForTaxiOnRunway:
                        OnTaxiOntoRunway(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.FinalClearForTakeoff:
                        OnFinalClearForTakeoff(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.RunwayClearForTakeoff:
                        OnRunwayClearForTakeoff(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.AboveSIDAltitudeRestriction:
                        rOnAboveSIDAltitudeRestriction(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.PastLastSIDAltitudeRestriction:
                        rOnPastLastSIDAltitudeRestriction(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.AboveAssignedAltitude:
                        rOnAboveAssignedAltitude(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.BelowAssignedAltitude:
                        rOnBelowAssignedAltitude(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedApproachDelayedDescent:
                        OnReachedApproachDelayedDescent(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ClearedToCrossRunway:
                        OnClearedToCrossRunway(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedApproachInitialFix:
                        OnReachedApproachInitialFix(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedInboundToFAF:
                        OnReachedInboundToFAF(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.DynamicFlightTrigger:
                        OnDynamicFlightTrigger(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.DirectToWaitOver:
                        OnDirectToWaitOver(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedArrivalSetup:
                        OnReachedArrivalSetup(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedDepartureManualTermination:
                        OnReachedDepartureManualTermination(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedApproachStartPoint:
                        OnReachedApproachStartPoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedVectorStartPoint:
                        OnReachedVectorStartPoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedVectoredApproachTODDistance:
                        OnReachedVectoredApproachTODDistance(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedFirstVectoredApproachWaypoint:
                        OnReachedFirstVectoredApproachWaypoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedNextVectoredApproachWaypoint:
                        OnReachedNextVectoredApproachWaypoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedLastVectoredApproachWaypoint:
                        OnReachedLastVectoredApproachWaypoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedNextVectoredApproachAltitude:
                        OnReachedNextVectoredApproachAltitude(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedNextFltPlanWaypoint:
                        OnReachedNextFltPlanWaypoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedNextClimbAltitude:
                        rOnReachedNextClimbAltitude(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ArrivedAtCrossRunwayHoldPt:
                        OnArrivedAtCrossRunwayHoldPt(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ArriveAtDepartureRunway:
                        OnArrivedAtDepartureRunway(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ArrivedAtTakeoffPoint:
                        OnArrivedAtTakeoffPoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.LandingTouchdown:
                        OnLandingTouchdown(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedTowerRadius:
                        OnReachedTowerRadius(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedDestinationTowerRadius:
                        OnReachedDestinationTowerRadius(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedApproachRadius:
                        OnReachedApproachRadius(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedDepartureRadius:
                        OnReachedDepartureRadius(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedFirstSTARWaypoint:
                        OnReachedFirstSTARWaypoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedLastSTARWaypoint:
                        OnReachedLastSTARWaypoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedNextApproachWaypoint:
                        OnReachedNextApproachWaypoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedLastApproachWaypoint:
                        OnReachedLastApproachWaypoint(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.OffEnRouteCourse:
                        rOnOffEnrouteCourse(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.OffAssignedHeading:
                        rOnOffAssignedHeading(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.OffEnRouteAltitude:
                        rOnOffEnrouteAltitude(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.OffApproachCourse:
                        rOnOffApproachCourse(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.OffRestrictedSpeed:
                        rOnOffRestrictedSpeed(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.OffAltitudeSpeed:
                        rOnOffAltitudeSpeed(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReturnedToApproachCourse:
                        rOnReturnedToApproachCourse(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.OffApproachHeading:
                        rOnOffApproachHeading(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.OffApproachAltitude:
                        rOnOffApproachAltitude(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReturnedToCourse:
                        OnReturnedToCourse(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedTOD:
                        OnReachedTOD(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedTODNextAltitude:
                        OnReachedTODNextAltitude(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.ReachedCenterRadius:
                        OnReachedCenterRadius(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.Reached2MileFinal:
                        OnReached2MileFinal(ref exch);
                        break;

                    case P2AEnums.FlightTrigger.Reached1MileFinal:
                        OnReached1MileFinal(ref exch);
                        break;


                    }
                }

                // This check runs after dispatch whether or not any handler ran. When CallSignMgr
                // rejects the exchange's initial phrase, the exchange is passed by ref to
                // CorrectCallsigns with true.
                if (!CallSignMgr.CallSignIsValid(exch.InitialPhrase))
                    CorrectCallsigns(ref exch, true);
            }
        }

        /// <summary>
        /// Walks every subject of a parsed interaction and, for each subject name it recognises,
        /// adds the matching information response to the same exchange. Before the loop it derives
        /// an airport code from the interaction, so that airport-specific responses can be tied to
        /// a particular airport.
        /// </summary>
        private void GenerateReadBacks(SpeechInteraction aiPhrase, ref SpeechExchange _speechExchange)
        {
            // The code stays empty unless both a subject type and an airport subject are found.
            // Responses that pass airportCode then receive the empty string.
            string airportCode = "";

            string airportSubjectType = aiPhrase.GetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(51984));

            // The airport subject is read under one subject name first. If that value is null or
            // empty, a second subject name is tried as a fallback.
            string airportSubject = aiPhrase.GetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(52009));
            if (string.IsNullOrEmpty(airportSubject))
                airportSubject = aiPhrase.GetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(50674));

            // Both the subject type and the airport subject must be non-empty, otherwise
            // airportCode stays empty and no airport lookup is attempted.
            if (!string.IsNullOrEmpty(airportSubjectType))
            {
                if (!string.IsNullOrEmpty(airportSubject))
                {
                    // When the subject type equals this value, the subject text is used directly
                    // as the code. For any other type it is passed to DataMgr.GetAirport instead.
                    if (airportSubjectType == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(52032))
                        airportCode = airportSubject;
                    else
                    {
                        // A null result from the lookup leaves airportCode empty rather than
                        // failing. Otherwise the found airport's IcaoCode is used.
                        var airport = DataMgr.GetAirport(airportSubject, 0d);
                        if (airport != null)
                            airportCode = airport.IcaoCode;
                    }
                }
            }

            // This is called once, before any subject is handled, so nothing produced for this
            // interaction is cleared by it.
            ClearReadbacks();

            // Subjects are handled in the interaction's own order. Several recognised subjects
            // each append their own response to the same exchange, so one interaction can yield
            // several responses.
            foreach (P2ADataLinq.PhraseSubject subj in aiPhrase.Subjects)
            {
                // A null name becomes an empty string, so none of the comparisons below has to
                // deal with null.
                string subjectName = subj.Name ?? "";

                if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41802))
                {
                    // HandledCalls acts as a once-only guard: if two subjects in one interaction
                    // both match this branch, NavStatusResponse runs only for the first. The set
                    // is cleared when the method ends.
                    if (HandledCalls.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(49933)))
                        continue;

                    HandledCalls.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(49933));

                    NavStatusResponse(aiPhrase, ref _speechExchange);
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(10492))
                {
                    // Branches that pass airportCode answer for the airport derived above. The
                    // rest pass an empty string and so are not tied to a specific airport.
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(10492), airportCode);
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41562)
                    || subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41713))
                {
                    // Either of the two subject names produces the response keyed by the second
                    // name, so both ask for the same information.
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41713), "");
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41595))
                {
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41595), "");
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41833))
                {
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41833), airportCode);
                    // When the full text also contains a certain phrase, the exchange is rewritten
                    // right after the response is added. The initial and display phrases go
                    // through GenerateSpeechFriendlyCallSign and both response phrases are
                    // blanked. This affects the whole exchange, including text appended by
                    // subjects handled earlier.
                    if (aiPhrase.FullText.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(48922)))
                    {
                        _speechExchange.InitialPhrase = _speechExchange.InitialPhrase = CallSignMgr.GenerateSpeechFriendlyCallSign(_speechExchange.InitialPhrase, "");
                        _speechExchange.DisplayPhrase = _speechExchange.DisplayPhrase = CallSignMgr.GenerateSpeechFriendlyCallSign(_speechExchange.DisplayPhrase, "");
                        _speechExchange.ResponsePhrase = "";
                        _speechExchange.DisplayResponsePhrase = "";
                    }
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41787))
                {
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41787), airportCode);
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41844))
                {
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41844), airportCode);
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41510))
                {
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41510), "");
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41890))
                {
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41890), "");
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41869))
                {
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41869), "");
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41423)
                    || subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41442))
                {
                    // These two names defer to one other subject: if the interaction also carries
                    // it, this branch adds nothing and that subject's own branch answers when the
                    // loop reaches it. Otherwise the subject's Value, not its name, selects the
                    // response.
                    if (aiPhrase.GetSubject(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41766)) is null)
                        GetInformationResponse(ref _speechExchange, ATC, subj.Value, airportCode);
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41766))
                {
                    // This is the subject the branch above checks for, so interactions containing
                    // it get this response and not the value-keyed one.
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41766), "");
                }
                else if (subjectName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(52041))
                {
                    GetInformationResponse(ref _speechExchange, ATC, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(52041), "");
                }
            }

            // Clearing here limits the once-only guard above to a single interaction, so the next
            // call to GenerateReadBacks can add the nav status response again.
            HandledCalls.Clear();
        }

        /// <summary>
        /// Turns ATCMgr.NewAssignedHeading into a heading instruction appended to the exchange,
        /// records it, and starts turn timing. force re-issues a heading even when it is unchanged.
        /// direction requests a turn side, and using_kias is passed through to TurnPhrases.
        /// </summary>
        private void HandleHeadings(ref SpeechExchange _speechExchange, bool using_kias, bool using_mach = false, bool force = false, P2AEnums.TurnDirection direction = P2AEnums.TurnDirection.Shortest)
        {
            // The current magnetic heading is captured once here for the phrasing and the 3-degree
            // test below. The turn timing at the end reads the aircraft's heading again.
            int curHeading = DataMgr.userAcft.MagHeading;
            // The log line shows the new assigned heading next to the current heading before any
            // decision is made.
            classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(52076) + ATCMgr.NewAssignedHeading + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(52119) + curHeading);

            // If heading assignment hasn't changed, leave
            if ((ATCMgr.NewAssignedHeading == 0) || ((ATCMgr.NewAssignedHeading == ATCMgr.AssignedHeading) && !force)) return;

            // Capture change
            ATCMgr.AssignedHeading = Helper.NormalizedHeading(ATCMgr.NewAssignedHeading);

            // Process assigned heading based on deviation from current heading
            if (Math.Abs(Geo.TurnToBearingDegrees(curHeading, ATCMgr.AssignedHeading)) > 3)
            {
                // A phrase is added only when the turn exceeds 3 degrees. Math.Abs makes the test
                // the same for left and right turns. Example: current 090, assigned 095 gives 5,
                // so it is phrased; assigned 092 gives 2, so it is not unless forced. The spoken
                // text puts the phonetic heading into the turn phrase.
                _speechExchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270) + StringTools.Replace(TurnPhrases.TurnToHeading(ATCMgr.AssignedHeading, curHeading, using_kias, direction), A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(52138), A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270) + SpeechGenerator.GenerateHeadingPhonetic(ATCMgr.AssignedHeading) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984), StringComparison.OrdinalIgnoreCase);
                // The display text uses the same turn phrase and case-insensitive replacement, but
                // inserts AssignedHeadingStr in place of the phonetic heading, so what is shown
                // and what is spoken can differ.
                _speechExchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270) + StringTools.Replace(TurnPhrases.TurnToHeading(ATCMgr.AssignedHeading, curHeading, using_kias, direction), A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(52138), A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270) + ATCMgr.AssignedHeadingStr, StringComparison.OrdinalIgnoreCase) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);

                // The instruction is recorded with the assigned heading, the captured current
                // heading and the requested direction, the same values used to phrase it.
                ATCManager.AddCurrentInstruction(ref _speechExchange, ATCMgr.AssignedHeading, curHeading, direction);
            }
            else if (force)
            {
                // A forced heading within 3 degrees that also falls inside AllowedHdgVariance
                // drops any requested turn side and uses Shortest. Example: with a variance of 5,
                // current 090 and assigned 092, the phrase is built for the shortest turn.
                if (Math.Abs(Geo.TurnToBearingDegrees(curHeading, ATCMgr.AssignedHeading)) <= ATCMgr.AllowedHdgVariance)
                    direction = P2AEnums.TurnDirection.Shortest;

                _speechExchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270) + StringTools.Replace(TurnPhrases.TurnToHeading(ATCMgr.AssignedHeading, curHeading, using_kias, direction), A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(52138), A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270) + SpeechGenerator.GenerateHeadingPhonetic(ATCMgr.AssignedHeading) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984), StringComparison.OrdinalIgnoreCase);
                _speechExchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270) + StringTools.Replace(TurnPhrases.TurnToHeading(ATCMgr.AssignedHeading, curHeading, using_kias, direction), A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(52138), A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270) + ATCMgr.AssignedHeadingStr, StringComparison.OrdinalIgnoreCase) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42984);
                // In the forced branch the instruction is recorded with the possibly reset
                // direction, matching the phrase built just above.
                ATCManager.AddCurrentInstruction(ref _speechExchange, ATCMgr.AssignedHeading, curHeading, direction);
            }

            // Add heading to atcinfo list
            _speechExchange.ATCInfos.Add(new ATCInfo(ATCMgr.AssignedHeading));

            // begin turn
            float bearingChange = Math.Abs(Geo.TurnToBearingDegrees(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading));
            // bearingChange is computed from the live heading, and the ATCInfo above is added even
            // when neither branch phrased anything. Only a turn of more than 3 degrees resets the
            // turn timing; smaller changes leave the last turn's values in place.
            if (bearingChange > 3)
            {
                // TimeOfLastTurn and LastTurnSeconds are set together, so they always describe the
                // same turn.
                DataMgr.FltStateMgr.TimeOfLastTurn = DateTime.Now;
                // The turn time comes from NavMath.TimeToTurn for this bearing change and ground
                // speed, with 25 passed as its third argument, plus 5 seconds. Example: if
                // TimeToTurn returns 20, LastTurnSeconds becomes 25.
                DataMgr.FltStateMgr.LastTurnSeconds = (float)(Data.NavMath.TimeToTurn(bearingChange, DataMgr.userAcft.GS, 25) + 5);
            }
        }
    }
}
