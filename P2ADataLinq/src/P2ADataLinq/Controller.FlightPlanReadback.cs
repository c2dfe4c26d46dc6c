/*
 * Checks a pilot's spoken flight plan readback against the values ATC assigned and builds the
 * controller's reply. ProcessFlightPlanReadback works out which airport the clearance belongs to
 * and stores it in ca81daeb0ccf5c9e2253aee0f4b3deb04. It then checks the destination through
 * ReadbackDestinationIsCorrect and compares altitude, frequency and squawk with GetAssignedValue,
 * collecting mismatches in _readbackErrors. With any mismatch the plan moves to ReadbackErrors and
 * each correction is appended to the exchange. With none, the plan is activated and
 * CompleteFlightPlanReadback adds the acknowledgement and, on the ground, runway and controller
 * handoff instructions. CompleteFlightPlanReadback reads the airport from the shared field, so
 * that field must be set before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NLog;
using Microsoft.VisualBasic.CompilerServices;

using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Decides whether the spoken destination matches DataMgr.ATCFltPlan rather than the
        /// destinationAirport argument. The qualifier subject selects how the spoken value is read:
        /// converted from phonetic letters, taken as literal text, or looked up as an airport.
        /// Returns false when no destination value was heard or the qualifier matches none of the
        /// branches.
        /// </summary>
        private bool ReadbackDestinationIsCorrect(SpeechInteraction interaction, Airport destinationAirport)
        {
            // Two subject keys are tried in turn, and the fallback is read only when the first
            // gives null or empty. The qualifier is read the same way below.
            string destinationValue = interaction.GetSubjectValue(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("D", 0x2926c2a1479b660cL));
            bool isCorrect = false;
            if (string.IsNullOrEmpty(destinationValue))
            {
                destinationValue = interaction.GetSubjectValue(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("\u0007", 0x2926c2a1479b660cL));
            }

            string qualifier = interaction.GetSubjectValue(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("\u0006", 0x2926c2a1479b660cL));
            if (string.IsNullOrEmpty(qualifier))
            {
                qualifier = interaction.GetSubjectValue(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("\t", 0x2926c2a1479b660cL));
            }

            // With no destination spoken there is nothing to compare, so the readback counts as
            // incorrect.
            if (string.IsNullOrEmpty(destinationValue))
            {
                return isCorrect;
            }

            // A destination counts as read back correctly if it was spelled phonetically and its
            // letters match the plan's destination ICAO. The second clause instead compares the
            // raw spoken text with the destination ICAO.
            if (qualifier == E.c60fbdbb56e063fbc60f0148e1d6aa6c4("\u0011", 0x2926c2a1479b660cL) && (SpeechGenerator.SpokenPhoneticAlphaToLetterString(destinationValue.Trim()) ?? "") == DataMgr.ATCFltPlan.DestinationAirportICAO.Trim().ToUpper()
    || (qualifier == E.c60fbdbb56e063fbc60f0148e1d6aa6c4("\u0010", 0x2926c2a1479b660cL) && destinationValue == DataMgr.ATCFltPlan.DestinationAirportICAO.Trim().ToUpper()))
            {
                isCorrect = true;
            }
            else if (qualifier == E.c60fbdbb56e063fbc60f0148e1d6aa6c4("\v", 0x2926c2a1479b660cL))
            {
                // A null result from the phonetic conversion is compared as an empty string, so it
                // fails against any non-empty plan ICAO.
                if ((SpeechGenerator.SpokenPhoneticAlphaToLetterString(destinationValue.Trim()) ?? "") == DataMgr.ATCFltPlan.DestinationAirportICAO.Trim().ToUpper())
                {
                    isCorrect = true;
                }
            }
            else if (qualifier == E.c60fbdbb56e063fbc60f0148e1d6aa6c4("*", 0x2926c2a1479b660cL) || qualifier == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(70485))
            {
                // Resolves the spoken value to an airport. The match is on the exact IcaoCode,
                // with no trimming or case change on either side, and a failed lookup (null)
                // counts as incorrect.
                Airport airport = DataMgr.GetAirport(destinationValue, 0.0);
                if (airport != null && DataMgr.ATCFltPlan.DestinationAirportICAO == airport.IcaoCode)
                {
                    isCorrect = true;
                }
            }

            return isCorrect;
        }

        /// <summary>
        /// walk about each subj/val supplied by user - determine what to do w/ it.
        /// correct values are no-ops - these aren't noted as rdbk errors
        /// only values supplied by user are considered
        /// </summary>
        internal void ProcessFlightPlanReadback(SpeechInteraction interaction, ref SpeechExchange exchange)
        {
            // Errors from any previous readback attempt are cleared below, so only this
            // interaction's mismatches decide the outcome.
            classLogger.Info(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("W", 0x2926c2a1479b660cL));

            //reset error list
            _readbackErrors.Clear();

            //map to airport
            Airport airport = ATC.Airport;
            // The controller's own airport is replaced when there is none, or when the aircraft is
            // on the ground but talking to an en-route or radar controller type. In that case the
            // plan's departure airport is used, or the nearest airport if the plan has none.
            if (airport == null ||
                (DataMgr.userAcft.OnGround &&
                new ATCCtlrType[] {
                    ATCCtlrType.Center,
                    ATCCtlrType.RadarControl,
                    ATCCtlrType.RadarDirector,
                    ATCCtlrType.Approach,
                    ATCCtlrType.Departure
                }.Contains(ATC._Type)))
            {

                if (DataMgr.ATCFltPlan != null &&
                    DataMgr.ATCFltPlan.DepartureAirport != null)
                    airport = DataMgr.ATCFltPlan.DepartureAirport;
                else
                    airport = DataMgr.userAcft.NearestAirport;

            }

            // Saved so that CompleteFlightPlanReadback, which takes no airport argument, uses the
            // same airport chosen here.
            ca81daeb0ccf5c9e2253aee0f4b3deb04 = airport;

            //is there a delivered flight plan for a valid call sign?
            if (!(
                DataMgr.ATCFltPlan != null &&
                new FltPlanState[] {
                    FltPlanState.Delivered,
                    FltPlanState.Activated,
                    FltPlanState.ReadbackErrors
                }.Contains(DataMgr.ATCFltPlan.State) &&
                CallSignMgr.CallSignIsValid(interaction.CallSign)))
            {
                // The guard fails when there is no plan, the plan is not Delivered, Activated or
                // ReadbackErrors, or the call sign is invalid. The reply is then appended and the
                // method returns before the readback flags change or any value is checked.
                exchange.InitialPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("d", 0x2926c2a1479b660cL);
                exchange.DisplayPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("d", 0x2926c2a1479b660cL);
                return;
            }

            // Marks a readback in progress. It stays true on the error path and is cleared only by
            // CompleteFlightPlanReadback.
            _readingBackFlightPlan = true;
            _correctingReadback = false;

            //verify destination airport
            if (!ReadbackDestinationIsCorrect(interaction, DataMgr.ATCFltPlan.DestinationAirport))
            {
                // The error is keyed by the destination subject, and its text carries the plan's
                // ICAO spelled phonetically for the correction.
                AddReadbackError(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("D", 0x2926c2a1479b660cL), E.c60fbdbb56e063fbc60f0148e1d6aa6c4("v", 0x2926c2a1479b660cL) + SpeechGenerator.GeneratePhonetic(DataMgr.ATCFltPlan.DestinationAirportICAO).Trim());
            }

            //verify departure altitude
            PhraseSubject altitudeSubject = interaction.GetSubject(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("2", 0x2926c2a1479b660cL));
            // Up to four subject keys are tried in order, and the first subject found is used even
            // if a later key also holds a value.
            if (altitudeSubject == null)
            {
                altitudeSubject = interaction.GetSubject(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("1", 0x2926c2a1479b660cL));
            }

            if (altitudeSubject == null)
            {
                altitudeSubject = interaction.GetSubject(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("6", 0x2926c2a1479b660cL));
            }

            if (altitudeSubject == null)
            {
                altitudeSubject = interaction.GetSubject(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("/", 0x2926c2a1479b660cL));
            }

            // A subject that exists but has an empty value is skipped entirely, so an altitude the
            // pilot did not say is never flagged as wrong.
            if (altitudeSubject != null && !string.IsNullOrEmpty(altitudeSubject.Value))
            {
                string expectedAltitude = GetAssignedValue(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("1", 0x2926c2a1479b660cL));
                // Checks run only when an assigned value was recorded. int.Parse throws if the
                // stored value is not an integer string. The correction is spoken from
                // ATCMgr.AssignedAltitude, formatted against TransitionFlightLevelAltitude.
                if (!string.IsNullOrEmpty(expectedAltitude) && SpeechGenerator.SpokenAltitudeToInteger(altitudeSubject.Value) != int.Parse(expectedAltitude))
                {
                    AddReadbackError(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("1", 0x2926c2a1479b660cL), E.c60fbdbb56e063fbc60f0148e1d6aa6c4("c", 0x2926c2a1479b660cL) + SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedAltitude, TransitionFlightLevelAltitude, null, false));
                }
            }

            //verify initial frequency
            PhraseSubject freqSubject = interaction.GetSubject(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("N", 0x2926c2a1479b660cL));
            // The frequency is checked only on the ground and only when the resolved airport has a
            // non-null first departure controller. In the air, or at an airport without departure
            // controllers, a wrong frequency is not flagged.
            if (freqSubject != null && !string.IsNullOrEmpty(freqSubject.Value) && DataMgr.userAcft.OnGround && airport != null && airport.DepartureControllers.Count > 0 && airport.DepartureControllers[0] != null)
            {
                string expectedFreq = GetAssignedValue(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("N", 0x2926c2a1479b660cL));
                // Comparison is decimal to decimal, so a spoken value and a stored string that
                // denote the same number match regardless of trailing zeros.
                if (!string.IsNullOrEmpty(expectedFreq) && SpeechGenerator.SpokenFreqToDecimal(freqSubject.Value, false) != decimal.Parse(expectedFreq))
                {
                    // The correction's opening words come from another subject. A default is used
                    // when it is empty, and one specific value is replaced by a fixed alternative.
                    string subjectValue = interaction.GetSubjectValue(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("p", 0x2926c2a1479b660cL));
                    if (string.IsNullOrEmpty(subjectValue))
                    {
                        subjectValue = E.c60fbdbb56e063fbc60f0148e1d6aa6c4("R", 0x2926c2a1479b660cL);
                    }
                    else if (subjectValue == E.c60fbdbb56e063fbc60f0148e1d6aa6c4("\\", 0x2926c2a1479b660cL))
                    {
                        subjectValue = E.c60fbdbb56e063fbc60f0148e1d6aa6c4("W", 0x2926c2a1479b660cL);
                    }
                    AddReadbackError(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("N", 0x2926c2a1479b660cL), subjectValue + E.c60fbdbb56e063fbc60f0148e1d6aa6c4(")", 0x2926c2a1479b660cL) + SpeechGenerator.GenerateFrequecyPhonetic(double.Parse(expectedFreq)));
                }
            }

            //verify assigned squawk
            PhraseSubject squawkSubject = interaction.GetSubject(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("O", 0x2926c2a1479b660cL));
            // Unlike the altitude and frequency checks, whitespace-only squawk values are also
            // skipped here.
            if (squawkSubject != null && !string.IsNullOrWhiteSpace(squawkSubject.Value))
            {
                string expectedSquawk = GetAssignedValue(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("O", 0x2926c2a1479b660cL));
                // The spoken squawk is converted as a small number and compared with the integer
                // parse of the stored code.
                if (!string.IsNullOrEmpty(expectedSquawk) && SpeechGenerator.SpokenSmallNumberToDecimal(squawkSubject.Value) != int.Parse(expectedSquawk))
                {
                    AddReadbackError(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("O", 0x2926c2a1479b660cL), E.c60fbdbb56e063fbc60f0148e1d6aa6c4(",", 0x2926c2a1479b660cL) + SpeechGenerator.GenerateSmallNumberPhonetic(Conversions.ToDouble(expectedSquawk)));
                }
            }

            //parse errors
            if (_readbackErrors.Count > 0)
            {
                // The plan is left in ReadbackErrors, which the guard above still accepts, so a
                // further readback of the same plan is processed.
                DataMgr.ATCFltPlan.State = FltPlanState.ReadbackErrors;
                exchange.InitialPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("!", 0x2926c2a1479b660cL);
                // The response phrases are assigned rather than appended, which discards any
                // earlier response text, while the initial and display phrases keep what was
                // already there.
                exchange.ResponsePhrase = E.c60fbdbb56e063fbc60f0148e1d6aa6c4("6", 0x2926c2a1479b660cL);
                exchange.DisplayPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("!", 0x2926c2a1479b660cL);
                exchange.DisplayResponsePhrase = E.c60fbdbb56e063fbc60f0148e1d6aa6c4("6", 0x2926c2a1479b660cL);
                // Each recorded correction is appended to all four phrases, spoken and display
                // alike, in the collection's enumeration order.
                foreach (KeyValuePair<string, string> keyValuePair in _readbackErrors)
                {
                    exchange.InitialPhrase += keyValuePair.Value;
                    exchange.ResponsePhrase += keyValuePair.Value;
                    exchange.DisplayPhrase += keyValuePair.Value;
                    exchange.DisplayResponsePhrase += keyValuePair.Value;
                }
                return;
            }

            // Reached only with no mismatches. The plan is activated before
            // CompleteFlightPlanReadback, which can override the flight state set here.
            DataMgr.ATCFltPlan.State = FltPlanState.Activated;
            // An airborne aircraft in a VFR departure, takeoff or en-route state moves to flight
            // following. Every other case records a correct readback.
            if (!DataMgr.userAcft.OnGround && new FlightState[] {
                    FlightState.DepartureVFR,
                    FlightState.TakeoffVFR,
                    FlightState.EnRouteVFR
                }.Contains(DataMgr.FltStateMgr.State))
            {
                DataMgr.FltStateMgr.State = FlightState.DepartureVFRFlightFollowing;
            }
            else
            {
                DataMgr.FltStateMgr.State = FlightState.FlightPlanReadbackCorrect;
            }
            CompleteFlightPlanReadback(ref exchange);
        }
        internal void CompleteFlightPlanReadback(ref SpeechExchange exchange)
        {
            // Clears the in-progress flag set by ProcessFlightPlanReadback.
            _readingBackFlightPlan = false;
            Airport airport = ca81daeb0ccf5c9e2253aee0f4b3deb04;

            // The call sign opening is added only when nothing has been written yet. The spoken
            // phrase uses SpokenCallSign and the display phrase uses CallSign.
            if (string.IsNullOrEmpty(exchange.InitialPhrase))
            {
                exchange.InitialPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("(", 0x2926c2a1479b660cL) + DataMgr.userAcft.SpokenCallSign;
                exchange.DisplayPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("(", 0x2926c2a1479b660cL) + DataMgr.userAcft.CallSign;
            }

            exchange.InitialPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("r", 0x2926c2a1479b660cL);
            exchange.DisplayPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("r", 0x2926c2a1479b660cL);
            exchange.ResponsePhrase = E.c60fbdbb56e063fbc60f0148e1d6aa6c4("6", 0x2926c2a1479b660cL);
            exchange.DisplayResponsePhrase = E.c60fbdbb56e063fbc60f0148e1d6aa6c4("6", 0x2926c2a1479b660cL);
            // Receives the airport saved by ProcessFlightPlanReadback, not the current
            // controller's airport.
            cedfc3fac6a80441c3143aaf8e94a913f(ref exchange, true, airport, false, false);
            // Airborne aircraft get no runway or handoff instructions and end in flight following.
            if (!DataMgr.userAcft.OnGround)
            {
                DataMgr.FltStateMgr.State = FlightState.DepartureVFRFlightFollowing;
                return;
            }
            // An airport with ground or tower controllers gets the runway and handoff sequence.
            // Otherwise the aircraft is handed to a tower controller if not already talking to
            // one.
            if (airport.GroundControllers.Count > 0 || airport.TowerControllers.Count > 0)
            {
                if (ATCMgr.AssignedRunway == null)
                {
                    // A runway is assigned only when none is held yet, so a runway chosen earlier
                    // is kept.
                    airport.SetUpForDeparture(DataMgr.ATCFltPlan, true, "", false);
                }

                // The runway instruction is added only when the aircraft is neither on the
                // assigned runway nor within 0.2 of its takeoff position, as measured by
                // DistanceTo. Spoken phrases use SpokenName and display phrases use RwyName.
                if (ATCMgr.AssignedRunway != null &&
                    !DataMgr.userAcft.OnRunway(ATCMgr.AssignedRunway) &&
                    DataMgr.userAcft.DistanceTo(ATCMgr.AssignedRunway.TakeoffPosition, true) > 0.2)
                {
                    exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(73823) + ATCMgr.AssignedRunway.SpokenName + E.c60fbdbb56e063fbc60f0148e1d6aa6c4("8", 0x2926c2a1479b660cL);
                    exchange.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(73823) + ATCMgr.AssignedRunway.SpokenName + E.c60fbdbb56e063fbc60f0148e1d6aa6c4("8", 0x2926c2a1479b660cL);
                    exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(73823) + ATCMgr.AssignedRunway.RwyName + E.c60fbdbb56e063fbc60f0148e1d6aa6c4("8", 0x2926c2a1479b660cL);
                    exchange.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(73823) + ATCMgr.AssignedRunway.RwyName + E.c60fbdbb56e063fbc60f0148e1d6aa6c4("8", 0x2926c2a1479b660cL);
                }

                //already talking to the local controller
                if (ControllerIsGround() || ControllerIsTower())
                {
                    // When the user is already on the ground or tower controller, no handoff is
                    // needed and only a closing phrase is added.
                    exchange.InitialPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("&", 0x2926c2a1479b660cL);
                    exchange.DisplayPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("&", 0x2926c2a1479b660cL);
                }
                else
                {
                    //if no ground controller, contact the tower instead
                    var goundSalutation = SpeechGenerator.SpokenRandomSalutation(false);
                    // A ground controller is preferred. The tower is used only when the airport
                    // has none, and nothing is added if the assignment call returns false.
                    if (airport.GroundControllers.Count > 0)
                    {
                        if (ATCMgr.AssignGroundController(airport))
                        {
                            SetATCController(ATCMgr.AssignedController, ref exchange, false, false);
                            exchange.InitialPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("$", 0x2926c2a1479b660cL) + goundSalutation + E.c60fbdbb56e063fbc60f0148e1d6aa6c4("8", 0x2926c2a1479b660cL);
                            exchange.ResponsePhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("(", 0x2926c2a1479b660cL);
                            exchange.DisplayPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("$", 0x2926c2a1479b660cL) + goundSalutation + E.c60fbdbb56e063fbc60f0148e1d6aa6c4("8", 0x2926c2a1479b660cL);
                            exchange.DisplayResponsePhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("(", 0x2926c2a1479b660cL);
                        }
                    }
                    else if (airport.TowerControllers.Count > 0)
                    {
                        if (ATCMgr.AssignTowerController(airport))
                        {
                            SetATCController(ATCMgr.AssignedController, ref exchange, false, true);
                            exchange.InitialPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("h", 0x2926c2a1479b660cL) + ATCMgr.SpokenAssignedFreq + E.c60fbdbb56e063fbc60f0148e1d6aa6c4("$", 0x2926c2a1479b660cL) + goundSalutation;
                            exchange.ResponsePhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("i", 0x2926c2a1479b660cL) + ATCMgr.SpokenAssignedFreq + E.c60fbdbb56e063fbc60f0148e1d6aa6c4("(", 0x2926c2a1479b660cL);
                            exchange.DisplayPhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("h", 0x2926c2a1479b660cL) + ATCMgr.AssignedController.FrequencyStr + E.c60fbdbb56e063fbc60f0148e1d6aa6c4("$", 0x2926c2a1479b660cL) + goundSalutation;
                            exchange.DisplayResponsePhrase += E.c60fbdbb56e063fbc60f0148e1d6aa6c4("i", 0x2926c2a1479b660cL) + ATCMgr.AssignedController.FrequencyStr + E.c60fbdbb56e063fbc60f0148e1d6aa6c4("(", 0x2926c2a1479b660cL);
                            // Stores the tower frequency under the same key the frequency check
                            // reads, so a later readback is compared against this frequency.
                            KeepAssignedValue(E.c60fbdbb56e063fbc60f0148e1d6aa6c4("N", 0x2926c2a1479b660cL), ATCMgr.AssignedFreq.ToString());
                        }
                    }
                }
            }
            else if (!ControllerIsTower())
            {
                if (ATCMgr.AssignTowerController(airport))
                {
                    SetATCController(ATCMgr.AssignedController, ref exchange, true, true);
                    DataMgr.FltStateMgr.State = FlightState.AtTakeoffPoint;
                }
            }
            // Reached on every on-ground path, so the flight state ends as
            // FlightPlanReadbackCorrect whichever branch ran above.
            DataMgr.FltStateMgr.State = FlightState.FlightPlanReadbackCorrect;
        }
    }
}
