/*
 * A SpeechExchange built from a controller, an exchange type and a reason phrase, flagged as an AI
 * exchange, with two phrase lists that start empty for callers to fill.
 */
using System.Collections.Generic;
using NAudio.Wave;

namespace P2ADataLinq.Speech
{    
    internal class ATCSpeech : SpeechExchange
    {
        List<string> initialPhrases = new List<string>();
        internal List<string> IntialPhrases { get { return initialPhrases; } set { initialPhrases = value; } }

        List<string> responsePhrases = new List<string>();
        internal List<string> ResponsePhrases {get { return responsePhrases; } set { responsePhrases = value; }  }

        /// <summary>
        /// The base receives null for its two remaining references and false for its flag.
        /// </summary>
        public ATCSpeech(IATCController fromController, SpeechExchangeType exchangeType, string reasonPhrase) 
            : base(fromController, exchangeType, reasonPhrase, null, null, false) 
        {
            this.isAIExchange = true;
        }
    }
    
}
