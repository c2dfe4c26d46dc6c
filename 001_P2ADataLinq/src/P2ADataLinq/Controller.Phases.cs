using System.Collections.Generic;
using System.IO;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// Names the flight-phase handlers (Controller.6 runway crossing, Controller.7 takeoff,
    /// touchdown and taxi-in) use but the other parts declare nowhere.
    /// </summary>
    public partial class Controller
    {
        /// <summary>Set at a touchdown answered with a clearance to depart again: no taxi-in clearance is asked at parking.</summary>
        private bool c4f56f2b0130294ffde119a90a5d5a302;

        /// <summary>The runway the aircraft landed on when it was not the assigned one.</summary>
        private Runway c57c6b134197af23e726a0b14e9756c5d;

        /// <summary>The runway phrase for the state just set: line up and wait, or the takeoff clearance.</summary>
        private void SayIt(Runway rwy, ref SpeechExchange xa)
        {
            rwy = rwy ?? ATCMgr.AssignedRunway;
            if (xa == null || rwy == null)
                return;
            if (DataMgr.FltStateMgr.State == FlightState.ClearedToLineUpAndWait)
                ClearedToLineUpAndWaitSpeech(rwy, null, ref xa);
            else if (DataMgr.FltStateMgr.State == FlightState.ClearedForTakeoff)
                ClearedForTakeoff_0(null, ref xa);
        }

        /// <summary>SayIt after the controller's usual pause between calls.</summary>
        private void SayItWithDelay(Runway rwy, ref SpeechExchange xa)
        {
            System.Threading.Thread.Sleep(AppSettings.MinChatterPause * 1000);
            SayIt(rwy, ref xa);
        }

        /// <summary>Off the runway the pilot is sent to the airport's ground controller for the taxi clearance.</summary>
        private void GetClearanceFromController(SpeechInteraction si, ref SpeechExchange xa)
        {
            Airport apt = Airport ?? DataMgr.userAcft.NearestAirport;
            if (!ControllerIsGround() && ATCMgr.AssignGroundController(apt))
                SetATCController(ATCMgr.AssignedController, ref xa, false, true);
        }

        private void UpdateSpeechToController(ATCController ctlr, ref SpeechExchange exch, bool includeGreeting, bool lastIsCallSign) =>
            SetATCController(ctlr, ref exch, includeGreeting, lastIsCallSign);

        private void DecideNextStep(ATCController ctlr, ref SpeechExchange exch, bool includeGreeting) =>
            SetATCController(ctlr, ref exch, includeGreeting, true);

        /// <summary>Holds the aircraft short of the runway; the crossing is cleared when runway and final are clear.</summary>
        private void HoldShortOfRunway(Runway rwy, ref SpeechExchange exch)
        {
            AircraftReachedHoldShortSpeech(rwy, ref exch);
            DataMgr.FltStateMgr.RunwayToCross = rwy;
            DataMgr.FltStateMgr.State = FlightState.WaitingToCrossRunway;
        }

        /// <summary>The sequence number of the nearest inbound among the traffic near the runway.</summary>
        private int GetFlightNumberOfNearestInbound(List<AIAcft> traffic) => TrafficNearNumber(traffic);

        /// <summary>Shows the pilot what was crossed (e.g. "Runway", "two seven").</summary>
        private void SayCrossed(string what, string name) => SetAssignmentsForUser("Crossed " + what, name);

        private string _ClearedToCross => "Cleared to cross runway " + ATCMgr.AssignedRunway?.SpokenName + ".";

        /// <summary>Adds the clearance to the controller's call with the recognised tone.</summary>
        private void SuccessSound(string phrase, ref SpeechExchange exch)
        {
            exch.InitialPhrase += phrase;
            exch.DisplayPhrase += phrase;
            SoundMgr.PlaySpeechRecognizedTone();
        }

        /// <summary>The alert sound of a refusal.</summary>
        private void PowerSound() => SoundMgr.PlaySystemSound(Path.Combine(SoundMgr.SoundDirectory, "sound", SoundMgr.AlertMsgFileName), 1f);
    }

}

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
        /// <summary>Tells the pilot to contact the assigned controller, with a greeting when asked.</summary>
        internal static void AddContactCtlr(ref SpeechExchange exch, bool includeGreeting)
        {
            ATCController ctlr = ATCMgr.AssignedController;
            if (ctlr == null)
                return;
            exch.InitialPhrase += " Contact " + ctlr.SpokenName + " on " + ctlr.SpokenFreq + ". " + (includeGreeting ? SpeechGenerator.SpokenRandomGreeting() : "");
            exch.DisplayPhrase += " Contact " + ctlr.SpokenName + " on " + ctlr.FrequencyStr + ". " + (includeGreeting ? SpeechGenerator.SpokenRandomGreeting() : "");
        }

        /// <summary>Asks the pilot to report the position from the airport.</summary>
        internal static void AddPositionReport(ref SpeechExchange exch, Airport apt)
        {
            exch.InitialPhrase += " Report position from " + SpeechGenerator.SpokenAirportName(apt) + ".";
            exch.DisplayPhrase += " Report position from " + apt?.IcaoCode + ".";
        }
    }
}
