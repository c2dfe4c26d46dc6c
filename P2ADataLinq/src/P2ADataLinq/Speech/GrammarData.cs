/*
 * Holds one speech grammar phrase: its name, text, interaction type and last change time, plus the
 * controller types and flight states in which it is allowed.
 */
using System;
using System.Collections.Generic; 

namespace P2ADataLinq.Speech
{
    public class GrammarData
    {
        public GrammarData()
        { }

        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them directly.
        /// </summary>
        public List<P2AEnums.ATCCtlrType> AllowedControllerTypes { get; set; } = new List<P2AEnums.ATCCtlrType>();
        public P2AEnums.SpeechInteractionType Type { get; set; }
        public string PhraseName { get; set; }
        public DateTime LastChanged { get; set; }
        public string Phrase { get; set; } 
        public List<P2AEnums.FlightState> AllowedFlightStates { get; set; } = new List<P2AEnums.FlightState>();
    }
}
