/*
 * Holds the lists built from phrase files: general, ATC and pilot interaction options, phrase
 * options and phrase variables. Each list starts empty, so callers can add to it without a null
 * check. Code outside the assembly can read and change the public lists, but only code in this
 * assembly can replace them.
 */
using P2ADataLinq.DataModel;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Speech
{
    /// <summary>
    /// Class which holds options that generated from phrase file(s), ready to use in model 
    /// data classes. 
    /// </summary>
    public class OptionsMgrData
    {
        private List<ATCInteractionOption> _interactionOptions = new List<ATCInteractionOption>();
        private List<PhraseOption> _phraseOptions = new List<PhraseOption>();
        private List<PhraseVariable> _phraseVariables = new List<PhraseVariable>();
        private List<ATCInteractionOption> _aTCInteractionOptions = new List<ATCInteractionOption>();
        private List<ATCInteractionOption> _pilotInteractionOptions = new List<ATCInteractionOption>();

        public OptionsMgrData()
        {
        }

        public List<ATCInteractionOption> InteractionOptions { get => _interactionOptions; internal set => _interactionOptions = value; }
        public List<PhraseOption> PhraseOptions { get => _phraseOptions; internal set => _phraseOptions = value; }
        public List<PhraseVariable> PhraseVariables { get => _phraseVariables; internal set => _phraseVariables = value; }
        /// <summary>
        /// The ATC and pilot lists use the same option type as InteractionOptions but are kept
        /// apart. They are reachable only from inside this assembly.
        /// </summary>
        internal List<ATCInteractionOption> ATCInteractionOptions { get => _aTCInteractionOptions; set => _aTCInteractionOptions = value; }
        internal List<ATCInteractionOption> PilotInteractionOptions { get => _pilotInteractionOptions; set => _pilotInteractionOptions = value; }
    }
}
