using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// Names the STAR clearance (HandleSTARClearance), the altitude-change and altitude-request
    /// replies (PreapareChangeAltitudePhraseInMotion, CheckAltitudeRequest) and the departure standby replies (AreYouReadyInSimulatorFor...) use but the
    /// other parts declare nowhere.
    /// </summary>
    public partial class Controller
    {
        /// <summary>The pilot's call the departure standby replies work on.</summary>
        private SpeechInteraction speechInteraction;

        /// <summary>Adds the airport's weather to the reply and, with showATIS, what its ATIS gives arrivals.</summary>
        private void HandleDestinationWeatherRequest(ref SpeechExchange exch, bool arrival, Airport airport, bool showATIS = false)
        {
            GetInformationResponse(ref exch, ATC, "METAR", airport?.IcaoCode);
            if (showATIS)
                GetInformationResponse(ref exch, ATC, "atis", airport?.IcaoCode);
        }

        /// <summary>Shows the pilot's status (e.g. "Descending to") with its value.</summary>
        private void setOutgoing(string status, string value) => SetAssignmentsForUser(status, value);

        /// <summary>Gives the arrival-setup call now, before its trigger is reached.</summary>
        private void PreapareReachedArrivalSetupInMotion(ref SpeechExchange sx) => OnReachedArrivalSetup(ref sx);

        /// <summary>Keeps a value the controller assigned under its key, for the later checks against it.</summary>
        private void KeepAssignedValue(string key, string value) => SetAssignmentsForUser(key, value);

        private bool AssignTowerController(Airport apt) => ATCMgr.AssignTowerController(apt);

        /// <summary>Clears the pilot for takeoff on the assigned runway (the state is already set).</summary>
        private void ClearedForTakeoff_0(SpeechInteraction si, ref SpeechExchange se)
        {
            var rwy = ATCMgr.AssignedRunway;
            se.InitialPhrase += rwy == null ? Resources.SpeechResponse_ATC_TakeOffConditions_UknRwy : Resources.SpeechResponse_ATC_TakeOffConditions + rwy.SpokenName + Resources.Symbol_Period;
            se.DisplayPhrase += rwy == null ? Resources.SpeechResponse_ATC_TakeOffConditions_UknRwy : Resources.SpeechResponse_ATC_TakeOffConditions + rwy.RwyName + Resources.Symbol_Period;
        }
    }
}
