/*
 * Builds the controller's and pilot's phrases for altimeter reports, frequency handoffs, approach
 * clearances and tower handoffs. Each method appends to four parallel strings of a SpeechExchange
 * passed by ref: the spoken InitialPhrase and ResponsePhrase, and their on-screen DisplayPhrase
 * and DisplayResponsePhrase. The methods also read and change shared state: the ATCMgr
 * assignments, the flight state in Data.DataMgr.FltStateMgr, and the user aircraft.
 * ClearForApproach and SpeakTowerHandoff pick the airport the same way, then call
 * SpeakControllerAssignment after ATCMgr.AssignTowerController succeeds, so the tower is already
 * the assigned controller when it is spoken.
 */
using System;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System.Timers;
using NLog;
using System.Windows;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region --- Speak Functions ---

        /// <summary>
        /// Adds an altimeter report, or a radar-contact line, to the exchange. The altimeter comes
        /// from ctlrAirport first and then from the user aircraft; a zero at either step counts as
        /// unavailable and moves on to the next source.
        /// </summary>
        private void SpeakAssignment(ref SpeechExchange speechExchange, bool isInitial, Airport ctlrAirport = null, bool isEastwest = false, bool isSway = false)
        {
            classLogger.Info("SpeakAssignment");

            float currentAlt = 0;
            string initPhrase = "";
            string dispPhrase = "";
            bool EWorSwayChange = false;

            #region --- Assignment ---

            if (ctlrAirport != null)
            {
                currentAlt = ctlrAirport.CurrentAltimeter;

            }

            // Fallback example: an airport value of 0 and an aircraft value of 1013 leave
            // currentAlt at 1013, while two zeros lead to the radar-contact branch.
            if (currentAlt == 0)
            {
                if (Data.DataMgr.userAcft != null)
                {
                    currentAlt = Data.DataMgr.userAcft.CurrentAltimeter;
                }
            }

            // With no altimeter from either source, only an initial call adds text; later calls
            // leave the exchange unchanged.
            if (currentAlt == 0)
            {
                if (isInitial)
                {
                    speechExchange.InitialPhrase += " radar contact. ";
                    speechExchange.DisplayPhrase += " radar contact. ";
                    speechExchange.DisplayPhrase += " radar contact. ";
                    speechExchange.DisplayResponsePhrase += " radar contact. ";
                }
            }
            else
            {
                // The formatted string is both the displayed value and the value stored in
                // LastReportedAltimeter for change detection.
                var fromFeelsLikeFlightLevel = SpeechGenerator.ConvertToFlightLevelStr(currentAlt);

                // Because && binds tighter than ||, an initial call always reports; a later call
                // reports only when the formatted value changed and the assigned altitude is below
                // TransitionAltitude.
                if (isInitial || (Data.DataMgr.userAcft.LastReportedAltimeter != fromFeelsLikeFlightLevel) && ATCMgr.AssignedAltitude < TransitionAltitude)
                {
                    if (Data.DataMgr.userAcft != null)
                    {
                        // The value is stored before it is spoken, so the next non-initial call
                        // stays silent unless the altimeter changes.
                        Data.DataMgr.userAcft.LastReportedAltimeter = fromFeelsLikeFlightLevel;
                    }

                    if (currentAlt > 0)
                    {
                        // Records the raw altimeter in the user's assignments as well as in the
                        // phrases.
                        SetAssignmentsForUser("AssignedAltimeterStr", currentAlt.ToString());

                        if (AppSettings.UnitsOfMeasure == SimUnit.Imperial)
                        {
                            initPhrase = "current altimeter. " + SpeechGenerator.GenerateAltimeterPhonetic(currentAlt) + ". ";
                            dispPhrase = "current altimeter. " + fromFeelsLikeFlightLevel + ". ";
                        }
                        else
                        {
                            initPhrase = "current altimeter. " + SpeechGenerator.GenerateAltimeterPhonetic(currentAlt) + ". ";
                            dispPhrase = "current altimeter. " + fromFeelsLikeFlightLevel + ". ";
                        }

                        // The controller's text and the pilot's readback receive identical
                        // altimeter wording.
                        speechExchange.InitialPhrase += initPhrase;
                        speechExchange.ResponsePhrase += initPhrase;
                        speechExchange.DisplayPhrase += dispPhrase;
                        speechExchange.DisplayResponsePhrase += dispPhrase;

                        // The controlling-airport line is added only when a controller airport is
                        // given with isEastwest set and CallSignMgr does not accept the spoken
                        // altimeter text as a valid call sign.
                        if (((ctlrAirport != null & isEastwest) | EWorSwayChange) && !CallSignMgr.CallSignIsValid(initPhrase))
                        {
                            speechExchange.InitialPhrase += ". Controlling the " + ctlrAirport.SpokenName + ". ";
                            speechExchange.DisplayPhrase += ". Controlling the " + ctlrAirport.SpokenName + ". ";
                        }

                        // Keeps the reported value as an ATCInfo entry alongside the phrases.
                        speechExchange.ATCInfos.Add(new ATCInfo(fromFeelsLikeFlightLevel));
                    }
                    else
                    {
                        if (isInitial)
                        {
                            speechExchange.InitialPhrase += " altimeter not available. ";
                            speechExchange.DisplayPhrase += " altimeter not available. ";
                        }
                    }
                }
                else
                {
                    // Repeat reports that are unchanged, or taken at or above the transition
                    // altitude, land here, and only an initial call adds text.
                    if (isInitial)
                    {
                        speechExchange.InitialPhrase += " radar contact. ";
                        speechExchange.DisplayPhrase += " radar contact. ";
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Hands the pilot to ctlr by adding a contact instruction and a switching readback. It
        /// then makes ctlr the shared assigned controller and copies its frequency and type name
        /// into the user's assignments.
        /// </summary>
        private void SpeakControllerAssignment(ATCController ctlr, ref SpeechExchange speechExchange, bool includeGreeting = false, bool lastIsCallSign = true)
        {
            // A missing controller, or one on the frequency already in use by ATC, leaves the
            // exchange and all assignments untouched.
            if (ctlr == null || ctlr.Freq == ATC.Freq)
            {
                return;
            }

            // The spoken form uses SpokenFreq and the displayed form uses FrequencyStr; the same
            // split applies to the response below.
            speechExchange.InitialPhrase += ". Contact " + ctlr.SpokenName + " on " + ctlr.SpokenFreq + (lastIsCallSign ? ". " : ". ") + (includeGreeting ? SpeechGenerator.SpokenRandomGreeting() : ". ");
            speechExchange.DisplayPhrase += ". Contact " + ctlr.SpokenName + " on " + ctlr.FrequencyStr + (lastIsCallSign ? ". " : ". ") + (includeGreeting ? SpeechGenerator.SpokenRandomGreeting() : ". ");
            speechExchange.ATCInfos.Add(ctlr.ToATCInfo());

            // An empty response first gets a farewell, so the switching readback is never the
            // whole reply.
            if (string.IsNullOrEmpty(speechExchange.ResponsePhrase))
            {
                speechExchange.ResponsePhrase = "good day. ";
                speechExchange.DisplayResponsePhrase = "good day. ";
            }
            else
            {
                CallSignMgr.TrimCallSign(speechExchange.ResponsePhrase, "");
                CallSignMgr.TrimCallSign(speechExchange.DisplayResponsePhrase, "");
            }

            speechExchange.ResponsePhrase += ". Switching to " + ctlr.SpokenTypeName + " on " + ctlr.SpokenFreq + (lastIsCallSign ? ". " : ". ");
            speechExchange.DisplayResponsePhrase += ". Switching to " + ctlr.SpokenTypeName + " on " + ctlr.FrequencyStr + (lastIsCallSign ? ". " : ". ");

            // Tags the exchange as a controller change.
            speechExchange.Type = SpeechExchangeType.ControllerChange;

            ATCMgr.AssignedController = ctlr;
            SetAssignmentsForUser("AssignedFrequencyStr", ctlr.FrequencyStr);
            SetAssignmentsForUser("AssignedVoiceName", ctlr.SpokenTypeName);

            // Marks initial contact as not done, since the pilot has not yet checked in with the
            // new controller.
            InitialContactComplete = false;
        }

        #region --- Clearance Functions ---

        /// <summary>
        /// Issues an approach clearance in up to three steps, in this order: a descent to the next
        /// waypoint's altitude, the clearance wording with any transition, and a tower handoff when
        /// the next waypoint is the approach's IF. Nothing happens without an assigned approach.
        /// </summary>
        private void ClearForApproach(ref SpeechExchange speechExchange)
        {
            classLogger.Info("ClearForApproach");

            if (ATCMgr.AssignedApproach == null)
            {
                return;
            }

            Airport airport;

            // The controller's own Airport wins; otherwise the airport of the assigned approach is
            // used.
            if (Airport == null)
            {
                airport = ATCMgr.AssignedApproach._Airport;
            }
            else
            {
                airport = Airport;
            }

            // The descent step runs only outside STARArrival and ClearedForApproach, so it runs
            // before this method sets the ClearedForApproach state below.
            if (!new[] { FlightState.STARArrival, FlightState.ClearedForApproach }.Contains(Data.DataMgr.FltStateMgr.State))
            {
                if (ATCMgr.AssignedApproach != null)
                {
                    // Example: an assigned altitude of 6000 and a next-waypoint target of 4000
                    // give a new assigned altitude of 4000, unless that waypoint is the last named
                    // waypoint of the approach.
                    if (Data.DataMgr.ATCFltPlan.NextWpt.TargetAltitude < ATCMgr.AssignedAltitude)
                    {
                        if (Data.DataMgr.ATCFltPlan.NextWpt != ATCMgr.AssignedApproach.NamedWpts.Last())
                        {
                            _issuingNewAltitude = true;

                            ATCMgr.NewAssignedAltitude = Data.DataMgr.ATCFltPlan.NextWpt.TargetAltitude;

                            // Targets above TransitionAltitude become flight-level altitudes,
                            // using the nearest airport's transition altitude.
                            if (ATCMgr.NewAssignedAltitude > TransitionAltitude)
                            {
                                ATCMgr.NewAssignedAltitude = Helper.ConvertToFlightLevelAltitude(ATCMgr.NewAssignedAltitude, Data.DataMgr.userAcft.NearestAirport.TransitionAltitude.Value);
                            }

                            // _issuingNewAltitude is true only for the span of this call, so
                            // CheckAssignedAltitude can tell that a new altitude is being issued.
                            CheckAssignedAltitude(ref speechExchange, false, true, false, false);

                            _issuingNewAltitude = false;
                        }
                    }
                }
            }

            // The clearance wording is skipped once the state is ClearedForApproach or
            // IFRVectoredArrival, so repeat calls do not clear the approach twice.
            if (!new[] { FlightState.ClearedForApproach, FlightState.IFRVectoredArrival }.Contains(Data.DataMgr.FltStateMgr.State))
            {
                var appText = ATCMgr.AssignedApproach.TypeStr;
                var rwy = ATCMgr.AssignedApproach._Runway;

                speechExchange.InitialPhrase += " cleared " + appText + " approach " + rwy.SpokenName;
                // Response strings are assigned rather than appended, so any earlier readback text
                // is replaced by the clearance.
                speechExchange.ResponsePhrase = "cleared " + appText + " approach " + rwy.SpokenName;
                speechExchange.DisplayPhrase += " cleared " + appText + " approach " + rwy.RwyName;
                speechExchange.DisplayResponsePhrase = "cleared " + appText + " approach " + rwy.RwyName;

                // The transition is named only when the approach has an active transition;
                // otherwise a plain sentence break follows.
                speechExchange.InitialPhrase += (ATCMgr.AssignedApproach.ActiveTransition == null
                                                                ? ". " : ". transition via " + ATCMgr.AssignedApproach.ActiveTransitionName + ". ");

                speechExchange.ResponsePhrase += (ATCMgr.AssignedApproach.ActiveTransition == null
                                                                ? ". " : ". transition via " + ATCMgr.AssignedApproach.ActiveTransitionName + ". ");

                speechExchange.DisplayPhrase += (ATCMgr.AssignedApproach.ActiveTransition == null
                                                                ? ". " : ". transition via " + ATCMgr.AssignedApproach.ActiveTransitionName + ". ");

                speechExchange.DisplayResponsePhrase += (ATCMgr.AssignedApproach.ActiveTransition == null
                                                                ? ". " : ". transition via " + ATCMgr.AssignedApproach.ActiveTransitionName + ". ");

                // After this, a second call skips both the descent step and the clearance wording.
                Data.DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;
            }


            // Reaching the IF as the next waypoint triggers the tower handoff, unless the current
            // controller is already a tower.
            if (ATCMgr.AssignedApproach.IF == Data.DataMgr.ATCFltPlan.NextWpt)
            {
                if (!ControllerIsTower())
                {
                    // Destinations with towers get a tower assignment; the rest get the no-tower
                    // wording for this airport.
                    if (Data.DataMgr.ATCFltPlan.DestinationAirport.TowerControllers.Count() > 0)
                    {
                        if (ATCMgr.AssignTowerController(Data.DataMgr.ATCFltPlan.DestinationAirport))
                        {
                            SpeakControllerAssignment(ATCMgr.AssignedController, ref speechExchange, false, true);
                        }
                    }
                    else
                    {
                        AddPhraseNoTower(ref speechExchange, airport, "");
                    }
                }
            }
        }

        /// <summary>
        /// Adds the airport name, then the nearest center frequency when the pilot must change to
        /// it, and always the purpose text.
        /// </summary>
        private void AddPhraseNoTower(ref SpeechExchange speechExchange, Airport airport, string purpose)
        {
            speechExchange.InitialPhrase += "" + airport.SpokenName + ". ";
            speechExchange.DisplayPhrase += "" + airport.SpokenName + ". ";

            // The center frequency is included when no controller is assigned, or when a center is
            // assigned whose frequency differs from the airport's nearest center; otherwise only
            // the purpose is added.
            if (ATCMgr.AssignedController == null || (ATCMgr.AssignedController.IsEquivalentType(ATCCtlrType.Center, false) && airport.NearestCenterController.Freq != ATCMgr.AssignedController.Freq))
            {
                string centerName = "";

                if (ATCMgr.AssignedController != null)
                {
                    if (new[] { "" }.Contains(ATCMgr.AssignedController.ChatterRegion) || string.Equals(ATCMgr.AssignedController.Name, "", StringComparison.OrdinalIgnoreCase))
                    {
                        centerName = "";
                    }
                }

                speechExchange.InitialPhrase += "" + centerName + "" + airport.NearestCenterController.SpokenFreq + "" + purpose + ". ";
                // Unlike the controller text, the readbacks put " on " before the frequency.
                speechExchange.ResponsePhrase += centerName + " on " + airport.NearestCenterController.SpokenFreq + "" + purpose + ". ";
                speechExchange.DisplayPhrase += "" + centerName + "" + airport.NearestCenterController.FrequencyStr + "" + purpose + ". ";
                speechExchange.DisplayResponsePhrase += centerName + " on " + airport.NearestCenterController.FrequencyStr + "" + purpose + ". ";
            }
            else
            {
                speechExchange.InitialPhrase += "" + purpose + ". ";
                speechExchange.ResponsePhrase += "" + purpose + ". ";
                speechExchange.DisplayPhrase += "" + purpose + ". ";
                speechExchange.DisplayResponsePhrase += "" + purpose + ". ";
            }

            speechExchange.InitialPhrase += "";
            speechExchange.DisplayPhrase += "";
        }

        #endregion

        #endregion

        #region --- Tower Functions ---

        /// <summary>
        /// Tells the pilot how to reach the tower for the approach's airport, choosing the airport
        /// the same way ClearForApproach does, and returns without change when no approach is
        /// assigned.
        /// </summary>
        private void SpeakTowerHandoff(ref SpeechExchange speechExchange)
        {
            classLogger.Info("SpeakTowerHandoff");

            if (ATCMgr.AssignedApproach == null)
            {
                return;
            }

            Airport airport;

            if (Airport == null)
            {
                airport = ATCMgr.AssignedApproach._Airport;
            }
            else
            {
                airport = Airport;
            }

            // Airports without tower controllers fall to the flight-following wording from
            // SpeechHelper.
            if (airport.TowerControllers.Count() > 0)
            {
                // Already on a tower controller, the pilot is told to stay on that frequency and
                // no new assignment is made.
                if (ControllerIsTower())
                {
                    speechExchange.InitialPhrase += " on the tower frequency. ";
                    speechExchange.DisplayPhrase += " on the tower frequency. ";
                }
                else
                {
                    // The handoff is spoken only if a tower controller could be assigned; if not,
                    // nothing is added.
                    if (ATCMgr.AssignTowerController(airport))
                    {
                        SpeakControllerAssignment(ATCMgr.AssignedController, ref speechExchange, false, true);
                    }
                }
            }
            else
            {
                SpeechHelper.AddPhraseFltFollowingToNoTower(airport, ref speechExchange);
            }
        }

        #endregion
    }
}
