using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// How the controller answers a pilot's call once RespondToPilot has classified it: the call
    /// is passed to the handler of its interaction type and subject, and the reply is queued on
    /// the channel. Also the phrases and names the handlers use but the other parts declare
    /// nowhere.
    /// </summary>
    public partial class Controller
    {
        #region Pilot calls
        private static bool Has(SpeechInteraction si, params string[] subjects) =>
            subjects.Any(s => si.Subjects.Any(x => string.Equals(x.Name.Trim(), s, StringComparison.OrdinalIgnoreCase)));

        /// <summary>The entries of the interaction rules (ATCMgr) that the call's types and subjects match.</summary>
        private List<ValidControllerInteraction> GetValidControllerInteractions(ATCCtlrType type, List<SpeechInteractionType> types, List<PhraseSubject> subjects)
        {
            if (ATCMgr.PreferredInteractionControllers.Count == 0)
                ATCMgr.SetUpControllerRules();
            return ATCMgr.PreferredInteractionControllers
                .Where(v => types.Contains(v.InteractionType)
                    && subjects.Any(s => string.Equals(s.Name.Trim(), v.Subject, StringComparison.OrdinalIgnoreCase)))
                .ToList();
        }

        /// <summary>Whether this controller is one that answers the interaction.</summary>
        private bool InteractionMatchesController(ValidControllerInteraction v) =>
            v.AllCtlrs || (ATC != null && v.CtlrTypes.Contains(ATC._Type));

        /// <summary>A request: taxi, takeoff, landing (on an IFR plan the assigned arrival runway, else the VFR pattern), runway crossing, clearance (to cross, land or take off when it states the intent, else the IFR clearance), approach, VFR flight following, direct-to, altitude, ground (and a check-in on a ground or clearance frequency), each to its handler; anything else is "say again".</summary>
        private void PilotRequestResponse(SpeechInteraction SI, ref SpeechExchange speech)
        {
            if (Has(SI, "taxi", "TaxiToRunway", "TaxiToGate"))
                HandleTaxiRequest(SI, ref speech);
            else if (Has(SI, "takeoff clearance", "line up and wait"))
                HandleIfTakeOffClearanceGiven(SI, ref speech);
            else if (Has(SI, "full stop", "touch and go", "stop and go", "low approach", "short landing") && !ATCMgr.IsVFR)
                GiveAssignedArrivalRunway(SI, ref speech);
            else if (Has(SI, "full stop", "touch and go", "stop and go", "low approach", "short landing"))
                HandleLandingRequest(SI, ref speech);
            else if (Has(SI, "runway crossing"))
                RequestRunwayCrossing(ref speech);
            else if (Has(SI, "clearance") && Has(SI, Resources.PhraseSubj_Intent))
                HandleRequestForClearance(SI, ref speech);
            else if (Has(SI, "clearance"))
                ApprovedClrncReq(SI, ref speech);
            else if (Has(SI, "approach clearance") && IsArrivalCall(false))
                OnArrival(SI, ref speech);
            else if (Has(SI, "approach clearance", "ILS approach", "NDB approach", "practice approach"))
                Controller_ApproachRequest(SI, ref speech);
            else if (Has(SI, "VFR advisories", "radar services"))
                CheckoutFlightPlan(SI, ref speech);
            else if (Has(SI, "direct to"))
                ProcessDirectToRequest(SI, ref speech);
            else if (Has(SI, "Request altitude"))
                CheckAltitudeRequest(SI, ref speech);
            else if (Has(SI, "ground"))
                RequestGroundControl(SI, ref speech);
            else if (Has(SI, "contact"))
                CheckInResponse(SI, ref speech);
            else if (Has(SI, "radio check", "tower"))
                BuildPositiveCheck(SI, ref speech);
            else
            {
                speech.InitialPhrase += "say again.";
                speech.DisplayPhrase += "say again.";
            }
        }

        /// <summary>A report: holding short of a runway is a position report; otherwise the pilot checks in on the frequency.</summary>
        private void PilotReportResponse(SpeechInteraction SI, ref SpeechExchange speech)
        {
            if (Has(SI, "holdshort"))
                ProcessPosReport(SI, ref speech);
            else
                CheckInResponse(SI, ref speech);
        }

        /// <summary>The pilot checks in: a ground or clearance controller answers as for a ground request, departure with its check-in, the destination's approach with the arrival call on an IFR plan, the others with the positive check (a VFR flight checking in with the destination's approach arrives VFR, with flight following when it has it).</summary>
        private void CheckInResponse(SpeechInteraction SI, ref SpeechExchange speech)
        {
            if (ATC != null && (ATC.IsGround || ATC.IsClrDel) && !ATC.IsTower)
                RequestGroundControl(SI, ref speech);
            else if (ATC != null && ATC.IsDeparture && !ATC.IsTower && !ATC.IsApproach)
                HandleDepartControllerReqReceived(SI, ref speech);
            else if (IsArrivalCall(true) && !ATCMgr.IsVFR)
                OnArrival(SI, ref speech);
            else if (IsArrivalCall(true))
            {
                DataMgr.FltStateMgr.State = DataMgr.userAcft.VFRFlightFollowingActivated ? FlightState.VFRFlightFollowArrival : FlightState.VFRArrival;
                BuildPositiveCheck(SI, ref speech);
                // As after the IFR arrival call, the destination's tower still gives its opening on first contact.
                DataMgr.FltStateMgr.LongHandledTriggers.Remove("CommfreqContactTriggered");
            }
            else
                BuildPositiveCheck(SI, ref speech);
        }

        /// <summary>A readback: nothing more to wait for; a readback of the squawk code is checked against the transponder.</summary>
        private void PilotReadbackResponse(SpeechInteraction SI, ref SpeechExchange speech)
        {
            ClearReadbacks();
            if (SI.FullText != null && SI.FullText.IndexOf("squawk", StringComparison.OrdinalIgnoreCase) >= 0)
                HandleXPDRIdent(ref speech);
        }

        /// <summary>A request for information about the controller's airport (weather, runway).</summary>
        private void DoInformationResponses(SpeechInteraction SI, ref SpeechExchange speech) =>
            GetInformationResponse(ref speech, ATC, SI.GetSubjectValue("informationRequested") ?? "", SI.GetSubjectValue(Subjects.ICAO) ?? "");

        /// <summary>The pilot asks to leave the frequency: the assigned controller is given.</summary>
        private void RespondToControllerChangeRequest(SpeechInteraction SI, ref SpeechExchange speech) =>
            SetATCController(ATCMgr.AssignedController, ref speech, true, true);

        /// <summary>The pilot's report (typed call naming the controller): the check-in is answered and the reply queued.</summary>
        public void HandlePilotReport(SpeechInteraction si, ref SpeechExchange se)
        {
            if (se == null || ATC == null)
                return;
            se.Ctlr = ATC;
            se.InitialPhrase = CallSignMgr.SpokenCallSign + ", ";
            se.DisplayPhrase = se.InitialPhrase;
            CheckInResponse(si, ref se);
        }

        /// <summary>The pilot's readback (typed): taken as correct; a frequency readback completes a hand-off.</summary>
        public void HandlePilotReadback(SpeechInteraction si, ref SpeechExchange se, bool correct)
        {
            ClearReadbacks();
            if (Channel != null && Channel.ControllerChanging)
            {
                Channel.ControllerChanged = true;
                Channel.ControllerChanging = false;
            }
            if (se != null)
            {
                se.InitialPhrase = "";
                se.DisplayPhrase = "";
            }
        }

        /// <summary>A VFR flight: the VFR code is assigned.</summary>
        public void SquawkVFR(ref SpeechExchange se)
        {
            ATCMgr.AssignedSquawkCode = ATCMgr.VFRSquawkCode;
            se.InitialPhrase += ", squawk VFR.";
            se.DisplayPhrase += ", squawk VFR.";
        }

        /// <summary>The pilot read back an IFR clearance "as filed": it is confirmed.</summary>
        public void ClearedAsFiled(SpeechInteraction si, ref SpeechExchange se) => IFRReadbackSuccess(ref se);

        /// <summary>Queues the reply; with replace it becomes the phrase the controller waits a readback of.</summary>
        private void ReplaceLastPhrase(ref SpeechExchange speech, bool replace)
        {
            if (replace)
            {
                lastPhraseSpoken.Clear();
                lastPhraseSpoken.Add(speech.InitialPhrase);
            }
            AddToSpeechExchange(ref speech);
        }

        /// <summary>Readies the voice the controller speaks with.</summary>
        private void InitSpeechSynth()
        {
            if (ATC != null && ATC.Voice == null)
                VoiceMgr.SetATCVoice(ATC);
        }
        #endregion

        #region Handler helpers
        private Airport GetAirport(SpeechInteraction si, string initialPhraseKey) => FindAirport(si, initialPhraseKey);

        private void SendCallToCOMM(string message, string value) => classLogger.Info(message + value);

        private void AddControllerLog(string key, string value) => classLogger.Info(key + ": " + value);

        /// <summary>Topics of information the controller gave.</summary>
        private readonly List<string> items = new List<string>();

        private int descentStepAltitude;
        /// <summary>The step of a controller's further descent (AssignControllerRequestedAltitude): the descent step worked out at top of descent.</summary>
        private int ctrlAltitudeUpdate_ => descentStepAltitude;
        /// <summary>Set while a controller's further-descent request is being worked out.</summary>
        private bool request_confirmed_;
        private bool AssignedAltitudeNewALT;

        /// <summary>An interim descent clearance is given once.</summary>
        private void ControllerInterimCleared(ref SpeechExchange se) => DataMgr.FltStateMgr.LongHandledTriggers.Add("interim_cleared");

        /// <summary>Calls the pilot (with the call sign put in) and waits for the readback of the call.</summary>
        private void ContactReadbackRequest(ref SpeechExchange se, bool addCallSign)
        {
            if (addCallSign)
                CallSignMgr.AddCallSignToPhrases(ref se);
            ReplaceLastPhrase(ref se, true);
        }

        private void AskNewClearance(ref SpeechExchange se)
        {
            se.InitialPhrase += " say request.";
            se.DisplayPhrase += " say request.";
        }

        private void NavStatusResponse(SpeechInteraction si, ref SpeechExchange se)
        {
            se.InitialPhrase += " radar contact.";
            se.DisplayPhrase += " radar contact.";
        }

        private void Set_Winds(ref SpeechExchange se, bool spoken, Airport airport, bool gusts, bool pastTense)
        {
            Airport apt = airport ?? Airport;
            if (apt == null)
                return;
            se.InitialPhrase += SpeechGenerator.SpokenWinds(apt);
            se.DisplayPhrase += SpeechGenerator.DisplayWinds(apt);
        }

        /// <summary>The tower answers a radio call: winds (when asked) and the runway in use.</summary>
        private void GenerateTowerControllerResponseToRadioCall(ATCController ctlr, ref SpeechExchange se, bool prependWinds = true, bool overridePastTense = false)
        {
            if (prependWinds)
                Set_Winds(ref se, true, ctlr?.Airport, false, overridePastTense);
            if (ATCMgr.AssignedRunway != null)
            {
                se.InitialPhrase += " runway " + ATCMgr.AssignedRunway.SpokenName + ".";
                se.DisplayPhrase += " runway " + ATCMgr.AssignedRunway.RwyName + ".";
            }
        }

        /// <summary>Adds the departure frequency when the departing pilot will need it.</summary>
        private void ControllerContributesIfRequiredAvionicsFreqCheck(ref SpeechExchange se, bool required, Airport airport, bool b1, bool b2)
        {
            var dep = airport?.DepartureControllers.FirstOrDefault();
            if (required && dep != null)
            {
                se.InitialPhrase += " departure frequency " + dep.SpokenFreq + ".";
                se.DisplayPhrase += " departure frequency " + dep.FrequencyStr + ".";
            }
        }

        /// <summary>The controller's airport has a tower: the pilot is told to contact it.</summary>
        private void SetDefaultTowerFacility(ref SpeechExchange se, bool includeGreeting, bool lastIsCallSign)
        {
            if (Airport != null && ATCMgr.AssignTowerController(Airport))
                SetATCController(ATCMgr.AssignedController, ref se, includeGreeting, lastIsCallSign);
        }

        /// <summary>A taxi route to a parking of the type asked (runwayDesig), else to the assigned runway, when the taxi request named no known place.</summary>
        private List<TaxiPath> FindFallbackTaxiRoute(string runwayDesig, ref object gateItem, ref string locationType, ref string taxiDestination)
        {
            Gate gate = activeAirport?.GetGateOfType(runwayDesig);
            if (gate != null)
            {
                DataMgr.globalEvents.gOnSelectedGateChanged(gate);
                gateItem = gate;
                locationType = "Gate";
                taxiDestination = gate.SpokenGateName;
                return activeAirport.FindTaxiRoute(gate.Position, DataMgr.userAcft.Position, true);
            }
            if (activeAirport == null || ATCMgr.AssignedRunway == null)
                return null;
            locationType = "Runway";
            taxiDestination = "runway " + ATCMgr.AssignedRunway.SpokenName;
            return activeAirport.FindTaxiRoute(ATCMgr.AssignedRunway.Position, DataMgr.userAcft.Position, true);
        }

        /// <summary>Shows the pilot an item of the clearance (destination, squawk...).</summary>
        internal void AddToListBox(string title, string value) => SetAssignmentsForUser(title.Trim().TrimEnd(':'), value);

        private int TrafficNearNumber(List<AIAcft> aircraft) => aircraft?.Count ?? 0;

        private void AircraftCanTaxiSpeech(Runway rwy, ref SpeechExchange se)
        {
            se.InitialPhrase += " runway " + rwy.SpokenName + " is clear, continue taxi.";
            se.DisplayPhrase += " runway " + rwy.RwyName + " is clear, continue taxi.";
        }

        private void ClearedToLineUpAndWaitSpeech(Runway rwy, SpeechInteraction si, ref SpeechExchange se)
        {
            se.InitialPhrase += " runway " + rwy.SpokenName + ", line up and wait.";
            se.DisplayPhrase += " runway " + rwy.RwyName + ", line up and wait.";
            se.ResponsePhrase = "line up and wait runway " + rwy.SpokenName;
            se.DisplayResponsePhrase = "line up and wait runway " + rwy.RwyName;
        }

        private void ClearedWhenFinalClearSpeech(Runway rwy, ref SpeechExchange se)
        {
            se.InitialPhrase += " after the landing traffic, runway " + rwy.SpokenName + ", line up and wait.";
            se.DisplayPhrase += " after the landing traffic, runway " + rwy.RwyName + ", line up and wait.";
        }

        private void AircraftReachedHoldShortSpeech(Runway rwy, ref SpeechExchange se)
        {
            if (rwy == null)
                return;
            se.InitialPhrase += " hold short of runway " + rwy.SpokenName + ".";
            se.DisplayPhrase += " hold short of runway " + rwy.RwyName + ".";
        }

        private bool IsAltitudeRestrictedWpt(Wpt w) => w != null && (w.TopAltitude > 0 || w.BottomAltitude > 0);

        /// <summary>Checks the SID's altitude restrictions as the aircraft climbs out.</summary>
        private void CheckSIDAltitudeRestrictions(ref SpeechExchange exch) => rOnAboveSIDAltitudeRestriction(ref exch);

        /// <summary>Tells the pilot to turn to the assigned heading (the flags the one caller alternates change nothing here).</summary>
        private void FormatPhraseForClearance(ref SpeechExchange exch, bool oscillate, bool b1, bool b2, TurnDirection direction)
        {
            exch.InitialPhrase += " " + SpeechGenerator.SpokenTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, direction) + ".";
            exch.DisplayPhrase += " " + SpeechGenerator.DisplayTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, direction) + ".";
        }
        #endregion

        #region Phrases and names the handlers use
        /// <summary>Names of the subjects of a pilot's call (as the pilot grammar gives them).</summary>
        private static class Subjects
        {
            public const string ICAO = "ICAO";
            public const string LOCATION = "Location";
            public const string CITY_LOCATION = "CityLocation";
            public const string GEO_LOCATION = "GeoLocation";
            public const string POSITION = "Position";
            public const string POSITION_TYPE = "PositionType";
            public const string FIX_ALONE = "Fix";
            public const string APPROACH_TYPE = "ApproachType";
            public const string CTLR_TYPE = "Controller Type";
        }

        private static class ATCPhrase
        {
            public const string ASSIGNED_SQUAWK = "squawk ";
            public const string ASSIGNED_ARRIVAL = "assigned arrival";
            public const string ASSIGNED_DEPARTURE = "assigned departure";
        }

        private static class ControllerResponse
        {
            public const string Affirm = "affirmative";
        }

        private static class ATCInfoSpeech
        {
            public static ATCInfo Altitude(double? altitude) => new ATCInfo("Altitude", altitude?.ToString("0") ?? "", ATCInfoType.Altitude);
            public static ATCInfo Squawk(string code) => new ATCInfo("Squawk", code, ATCInfoType.Squawkcode);
        }

        /// <summary>Pieces of the controller's phrases and log lines.</summary>
        private static class Strings
        {
            public const string AssignedHeadingIs = "Assigned heading is ";
            public const string NewAssignedHeadingIs = ", new assigned heading is ";
            public const string DistanceOffCourse = ", distance off course ";
            public const string PointDirection = " point ";
            public const string ReportedBackOnCourse = "Reported back on course";
            public const string TriggerApproachCourse = "Trigger: off approach course";
            public const string TriggerEnrouteCourse = "Trigger: off en-route course";
            public const string TurnToHeading = " turn to heading ";
            public const string UnableRoger = "Roger, unable";
        }

        /// <summary>The controller's phrases for landing, takeoff and clearance requests.</summary>
        private static class Resources
        {
            public const string LogMsg_SpeechPhraseRecognized = "Speech phrase recognized: ";
            public const string LogMsg_LandingRequested = "landing requested";
            public const string LogMsg_ClearanceRequested = "Clearance requested";
            public const string LogMsg_TakeOffClearanceRequested = "Takeoff clearance requested";
            public const string LogMsg_NoATCDetected = "no controller on this frequency.";
            public const string SpeechResponse_ATC_Heading = "";
            public const string P2A_SpeechResponse_UseCTAF = " does not control that, use the common traffic frequency.";
            public const string SpeechResponse_RwyAlreadyIncluded = "runway";
            public const string SpeechResponse_RwyAlreadyIncluded_Phrase = "runway";
            public const string SpeechResponse_Landing_AssignedRwy = " expect runway ";
            public const string SpeechResponse_Landing_Altimeter = " altimeter ";
            public const string P2A_SpeechResponse_ATCtoInformACFT = "Landing runway ";
            public const string P2A_SpeechResponse_AndRemainInPattern = ", enter ";
            public const string P2A_SpeechResponse_InPattern = "altimeter ";
            public const string P2A_SpeechResponse_Use_Altimeter = ", entering ";
            public const string P2A_SpeechResponse_Altitude = " traffic at pattern altitude";
            public const string P2A_SpeechResponse_UseRwy = ", runway ";
            public const string P2A_SpeechResponse_Rwy = ", make ";
            public const string P2A_SpeechResponse_Rwy_WindsAreToward = " traffic, runway ";
            public const string P2A_SpeechResponse_ReadbackRwy = "make ";
            public const string PhraseSubj_Intent = "Intent";
            public const string PhraseSubj_ArrivalAlt = "ArrivalAltitude";
            public const string Clearance_Type_Cross = "cross";
            public const string Clearance_Type_Land = "land";
            public const string Clearance_Type_TO = "takeoff";
            public const string SpeechResponse_ClearReqst_AsRequested = " as requested, ";
            public const string SpeechResponse_ClearReqst_ChrtLgcyFlt = " runway in use is ";
            public const string SpeechResponse_ClearReqst_ChrtVFRFlt = " expect runway ";
            public const string SpeechResponse_ATC_TakeOffConditions = " cleared for takeoff runway ";
            public const string P2A_SpeechResponse_ATC_TakeOffConditions = "cleared for takeoff runway ";
            public const string SpeechResponse_ATC_TakeOffConditions_UknRwy = " cleared for takeoff.";
            public const string P2A_SpeechResponse_ATC_TakeOffConditions_UknRwy = "cleared for takeoff.";
            public const string Symbol_Period = ".";
            public const string Symbol_EndOfPhrase = ".";
            public static string atcAssignATC => AtcPhraseology.PhraseologyResources.atcAssignATC;
            public static string atcAssignATCReadback => AtcPhraseology.PhraseologyResources.atcAssignATCReadback;
            public static string clrForIFRClearance => AtcPhraseology.PhraseologyResources.clrForIFRClearance;
        }
        #endregion
    }
}
