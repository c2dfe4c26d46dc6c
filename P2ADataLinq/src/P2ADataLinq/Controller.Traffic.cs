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
        private bool _buildingTrafficAlert;

        /// <summary>Distance (NM) of each alerted aircraft at its last alert, by ATC identifier.</summary>
        private readonly Dictionary<string, double> _alertedTrafficDistance = new Dictionary<string, double>();

        /// <summary>Time of the last alert about each aircraft.</summary>
        private readonly Dictionary<string, DateTime> _alertedTrafficTime = new Dictionary<string, DateTime>();

        /// <summary>Aircraft called as traffic and not reported in sight; aircraft the pilot has in sight.</summary>
        private readonly List<AIAcft> _trafficNotInSight = new List<AIAcft>(), _trafficInSight = new List<AIAcft>();

        /// <summary>Adds the traffic call about the aircraft being alerted: clock position, distance and altitude.</summary>
        private void BuildTrafficAlert(ref SpeechExchange speechExchange)
        {
            var ai = _trafficAcft;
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
