using System;
using System.Collections.Generic;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>Controller: the traffic alert state HandleTCASAlerts and HandleNoJoySquawks keep, and the alert phrase.</summary>
    public partial class Controller
    {
        /// <summary>An alert is being built.</summary>
        private bool cfa08d933e8526add806d451998995770;

        /// <summary>Distance (NM) of each alerted aircraft at its last alert, by ATC identifier.</summary>
        private readonly Dictionary<string, double> c7cbaa70966d48fd609f01f49cdc8eb45 = new Dictionary<string, double>();

        /// <summary>Time of the last alert about each aircraft.</summary>
        private readonly Dictionary<string, DateTime> c546422cd6c785190e82ed58145315db3 = new Dictionary<string, DateTime>();

        /// <summary>Aircraft called as traffic and not reported in sight; aircraft the pilot has in sight.</summary>
        private readonly List<AIAcft> c9a29939a39227e90b36037bf4acf1900 = new List<AIAcft>(), cf400f967f833bd143dcd3c6b0d428430 = new List<AIAcft>();

        /// <summary>Adds the traffic call about the aircraft being alerted: clock position, distance and altitude.</summary>
        private void BuildTrafficAlert(ref SpeechExchange speechExchange)
        {
            var ai = ceea63caf8ddc84b3243fd1df9db43c24;
            if (ai == null)
                return;
            string clock = ai.ClockBearingFromUserAcft().Replace(":00", "");
            string miles = Math.Max(1, (int)Math.Round(ai.Distance)).ToString();
            speechExchange.InitialPhrase += ", traffic " + SpeechGenerator.GenerateSmallNumberPhonetic(clock) + " o'clock, " +
                SpeechGenerator.GenerateSmallNumberPhonetic(miles) + " miles, " + SpeechGenerator.GenerateAltitudePhonetic(ai.Altitude, TransitionAltitude) + ".";
            speechExchange.DisplayPhrase += ", traffic " + clock + " o'clock, " + miles + " miles, " + SpeechGenerator.AltitudeDisplay(ai.Altitude, TransitionAltitude) + ".";
        }
    }
}
