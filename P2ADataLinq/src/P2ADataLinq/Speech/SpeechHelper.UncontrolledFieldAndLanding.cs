using P2ADataLinq.Data;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Speech
{
    /// <summary>Phrases for uncontrolled fields and landings that the controllers call but the other parts declare nowhere.</summary>
    public partial class SpeechHelper
    {
        private static readonly NLog.Logger classLogger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>The check-in after a hand-off has been given.</summary>
        private static bool _handshakeDone;

        /// <summary>A bearing as spoken, digit by digit.</summary>
        internal static string GeneratePreciseHeadingPhonetic(double bearing) => SpeechGenerator.GenerateHeadingPhonetic((int)System.Math.Round(bearing));

        /// <summary>"contact center" or "contact approach", whichever the pilot is handed to next.</summary>
        private static string SpokenToOnly() =>
            " contact " + (ATCMgr.AssignedController != null ? ATCMgr.AssignedController.SpokenTypeName : "center");

        /// <summary>The flight plan's airport the option is about: the destination, or the departure while still nearer to it.</summary>
        internal static Airport InferAirportFromFlightPlan(PhraseOption option)
        {
            var plan = DataMgr.ATCFltPlan ?? DataMgr.GPSFltPlan;
            if (plan == null)
                return null;
            if (plan.DepartureAirport != null && plan.DestinationAirport != null && DataMgr.userAcft != null
                && DataMgr.userAcft.DistanceToAirport(plan.DepartureAirport) < DataMgr.userAcft.DistanceToAirport(plan.DestinationAirport))
                return plan.DepartureAirport;
            return plan.DestinationAirport ?? plan.DepartureAirport;
        }

        /// <summary>Pieces of the short calls of uncontrolled fields and hand-offs.</summary>
        private static class SharedStrings
        {
            public const string LeavingTowerCall = " leaving the airspace of ";
            public const string ADVISE = ", frequency change approved, ";
        }

        /// <summary>Pieces of the controller's phrases and the trigger names they record.</summary>
        private static class strings
        {
            public const string HANDSHAKEDONE = "handshake done";
            public const string TRANSPONDER_SET = " transponder set,";
            public const string SQUAWK = " squawk";
            public const string SQUAWK_LEAD = " radar contact,";
            public const string SQUAWK_TAIL = " good day.";
            public const string CONTACTLOW = "contact low";
            public const string CONTACTNEAR = "contact near";
            public const string LOWBY = " you are low by the field,";
            public const string CONTACT_LOW = " contact low altitude,";
            public const string IM_LOW = " low altitude alert,";
            public const string CONTACTLOWD = " check your altitude.";
            public const string TANK_YOU_SO_MUCH = " thank you very much.";
            public const string TANK_YOU = "thank you, runway ";
            public const string YES_TANKYOU = "yes thank you, cleared to land runway ";
            public const string INCOMING_NEAR = " you are near ";
            public const string NEARWITHPERIOD = ".";
            public const string SWITCH_FREQ = "switch frequency";
            public const string SWITCH_FREQ_CONTACT = "switch frequency contact";
            public const string NODOT = " ";
            public const string TO_FREQ = " on ";
            public const string NODOT_SIXUP = ", good day.";
            public const string NODOT_SIXUP_CONTACT = ", contact them now.";
            public const string ON_TO_YOU = ", good day.";
            public const string ON_TO_YOU_CONTACT = ", switching.";
            public const string I_ADVISE_LEAVING_TOWER = " leaving my airspace, frequency change approved.";
            public const string I_ADVISE_CONTACT = " radar service terminated, frequency change approved.";
            public const string NON_FREQ_CHANGE_TO = "frequency change approved";
            public const string NON_FREQ_CHANGE_CONTACT = "radar service terminated";
            public const string CLEARED_TO_LAND = " cleared to land runway ";
            public const string LAND_PERIOD = ".";
            public const string ON_THIS_FREQ = ", on this frequency.";
            public const string NOT_NECESSARY = "cleared to land runway ";
            public const string NODOTANDONFREQ = " on this frequency.";
        }
        /// <summary>The controller names itself ("Ground", "Tower"...).</summary>
        internal static void InitiateIntroductionOfOurselves(ref SpeechExchange exch, bool addGreeting)
        {
            var ctlr = ComChannelMgr.ActiveChannel?.ATC;
            if (ctlr == null)
                return;
            exch.InitialPhrase += " " + ctlr.SpokenName + (addGreeting ? ", " + SpeechGenerator.SpokenRandomGreeting() : ".");
            exch.DisplayPhrase += " " + ctlr.SpokenName + (addGreeting ? ", " + SpeechGenerator.SpokenRandomGreeting() : ".");
        }

        /// <summary>No tower: the pilot is told the runway favoured by the wind, or asked to pick one.</summary>
        internal static void GenerateUnicomAssignedArrivalRunwaySpecify(ref SpeechExchange exch, string runway)
        {
            exch.InitialPhrase += " runway " + runway + ", report entering the pattern.";
            exch.DisplayPhrase += " runway " + runway + ", report entering the pattern.";
        }

        internal static void GenerateUnicomAssignedArrivalRunway(ref SpeechExchange exch, Airport apt)
        {
            var rwy = ATCMgr.AssignedRunway ?? apt?.VFRArrivalRunway;
            exch.InitialPhrase += SpeechGenerator.SpokenWinds(apt) + ", runway " + (rwy?.SpokenName ?? "unknown") + " in use.";
            exch.DisplayPhrase += SpeechGenerator.DisplayWinds(apt) + ", runway " + (rwy?.RwyName ?? "unknown") + " in use.";
        }

        /// <summary>The landing clearance on the assigned runway.</summary>
        internal static void InitiateClearToLand(ref SpeechExchange exch, Airport apt)
        {
            exch.InitialPhrase += " runway " + ATCMgr.AssignedRunway.SpokenName + ", cleared to land.";
            exch.DisplayPhrase += " runway " + ATCMgr.AssignedRunway.RwyName + ", cleared to land.";
            exch.ResponsePhrase = "cleared to land runway " + ATCMgr.AssignedRunway.SpokenName;
            exch.DisplayResponsePhrase = "cleared to land runway " + ATCMgr.AssignedRunway.RwyName;
        }

        /// <summary>The VFR arrival runway of the airport becomes the assigned runway and the pilot is told to expect it.</summary>
        internal static void SetVFRArrivalRunway(ref SpeechExchange exch, Airport apt)
        {
            if (apt?.VFRArrivalRunway == null)
                return;
            ATCMgr.AssignedRunway = apt.VFRArrivalRunway;
            exch.InitialPhrase += ", expect runway " + apt.VFRArrivalRunway.SpokenName + ".";
            exch.DisplayPhrase += ", expect runway " + apt.VFRArrivalRunway.RwyName + ".";
        }
    }
}
