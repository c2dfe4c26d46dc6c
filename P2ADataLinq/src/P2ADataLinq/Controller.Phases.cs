using System;
using System.Collections.Generic;
using System.IO;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// Names the flight-phase handlers (runway crossing, takeoff,
    /// touchdown and taxi-in, the approach) use but the other
    /// parts declare nowhere.
    /// </summary>
    public partial class Controller
    {
        /// <summary>Set at a touchdown answered with a clearance to depart again: off the runway no taxi clearance is asked.</summary>
        private bool _clearedToDepartOnTouchdown;

        /// <summary>The runway the aircraft landed on when it was not the assigned one.</summary>
        private Runway _wrongLandingRunway;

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

        /// <summary>Holds the aircraft short of the runway; the crossing is cleared when runway and final are clear.</summary>
        private void HoldShortOfRunway(Runway rwy, ref SpeechExchange exch)
        {
            AircraftReachedHoldShortSpeech(rwy, ref exch);
            DataMgr.FltStateMgr.RunwayToCross = rwy;
            DataMgr.FltStateMgr.State = FlightState.WaitingToCrossRunway;
        }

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

        /// <summary>The headings last given on the approach (vector, intercept, course).</summary>
        private int cad3b720fbb2d07570fc69c9a53142002, c1061635439e1435d4f207d2ab2450e64, c289cc466e2c1a10d5e8d2feca25bd1ef;

        /// <summary>The size of each step down to the vectored approach altitude (0 until one is picked).</summary>
        private int _descentStepSize;

        /// <summary>When the approach clearance was given on the intercept leg.</summary>
        private DateTime _approachClearanceTime;

        /// <summary>Backs IsNewWaypoint: set when the aircraft moved on to a new approach waypoint.</summary>
        private bool _isNewWaypoint;

        /// <summary>After a go-around the pilot goes back to the approach controller for another approach.</summary>
        private void ReturnToApproachController(ref SpeechExchange exch)
        {
            Airport apt = Airport ?? DataMgr.ATCFltPlan?.DestinationAirport;
            if (apt != null && ATCMgr.AssignApproachController(apt))
                SetATCController(ATCMgr.AssignedController, ref exch, false, true);
        }

        /// <summary>The alert sound of a refusal.</summary>
        private void PowerSound() => SoundMgr.PlaySystemSound(Path.Combine(SoundMgr.SoundDirectory, "sound", SoundMgr.AlertMsgFileName), 1f);
    }

    /// <summary>Names of the flight-state markers the approach handlers keep in LongHandledTriggers.</summary>
    internal static class FltStateString
    {
        public const string CallFltFollowing = "CallFltFollowing";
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

        /// <summary>Tells the pilot the field has no tower.</summary>
        internal static void AddPhraseFltStatusToNoTower(ref SpeechExchange exch, Airport apt)
        {
            exch.InitialPhrase += " No tower at " + SpeechGenerator.SpokenAirportName(apt) + ".";
            exch.DisplayPhrase += " No tower at " + apt?.IcaoCode + ".";
        }

        /// <summary>The winds at the field the aircraft is nearest.</summary>
        internal static void AddPhraseWindsToNoTower(ref SpeechExchange exch, bool pastTense)
        {
            Airport apt = DataMgr.userAcft.NearestAirport;
            exch.InitialPhrase += " " + SpeechGenerator.SpokenWinds(apt) + ".";
            exch.DisplayPhrase += " " + SpeechGenerator.DisplayWinds(apt) + ".";
        }

        /// <summary>Asks the pilot to report the position from the airport.</summary>
        internal static void AddPositionReport(ref SpeechExchange exch, Airport apt)
        {
            exch.InitialPhrase += " Report position from " + SpeechGenerator.SpokenAirportName(apt) + ".";
            exch.DisplayPhrase += " Report position from " + apt?.IcaoCode + ".";
        }
    }
}
