using System;
using System.Collections.Generic;
using System.Linq;
using System.Speech.Recognition;
using System.Threading.Tasks;

namespace P2ADataLinq.Speech
{
    /// <summary>
    /// The program's speech recognizer: the pilot's speech (PTT) and typed or chosen phrases go
    /// through the pilot grammar to the active controller (ATCListener). For the speech trainer
    /// (Practicing) the results are only reported through P2ASpeechRecognized.
    /// </summary>
    public class P2ASpeechRecognizer : ATCListener
    {
        public enum RecognitionType
        {
            ContinuousStrict,
        }

        /// <summary>Set while the speech trainer uses the recognizer.</summary>
        public static bool Practicing { get; set; }

        public event EventHandler<P2ASpeechRecognizedEventArgs> P2ASpeechRecognized;
        public event EventHandler P2ASpeechRecognitionRejected;

        public SpeechRecognitionEngine Recognizer => RecoEng;

        /// <summary>The phrase came as text (typed or chosen), not as speech.</summary>
        public bool SpeechEmulated => SpeechRecognitionEmulated;
        /// <summary>The typed text was matched as text against the grammar.</summary>
        public bool RecoSpeechEmulated => EmulatedSpeechHandled;

        /// <summary>The grammar of names along the route, once loaded.</summary>
        public List<string> UserNames => RecoEng == null ? new List<string>()
            : RecoEng.Grammars.Where(g => g.Name == "UserNames").Select(g => g.Name).ToList();

        /// <summary>Reloads the pilot grammar with the names within PathWidthNM of the route.</summary>
        public Task LoadGrammar(int PathWidthNM) => AddUserNames(PathWidthNM);

        /// <summary>Sets up the recognition engine with the pilot grammar, reporting its results through the events.</summary>
        public void LoadGrammar(RecognitionType type)
        {
            if (!LoadPilotGrammar())
                return;
            RecoEng.SpeechRecognized += (s, e) =>
            {
                if (e.Result != null)
                    P2ASpeechRecognized?.Invoke(this, new P2ASpeechRecognizedEventArgs(new SpeechInteraction(e.Result)) { Audio = e.Result.Audio });
            };
            RecoEng.SpeechRecognitionRejected += (s, e) => P2ASpeechRecognitionRejected?.Invoke(this, EventArgs.Empty);
        }

        public void Start()
        {
            if (RecoEng != null && RecoEng.AudioState == AudioState.Stopped && SetRecoEngineInputDevice())
                RecoEng.RecognizeAsync(RecognizeMode.Multiple);
        }

        public void Stop() => RecoEng?.RecognizeAsyncStop();

        /// <summary>Drops what was heard and stops listening.</summary>
        public void Clear()
        {
            RecognizedSpeechInteractions.Clear();
            Listening = false;
            RecoEng?.RecognizeAsyncCancel();
        }

        public void Dispose()
        {
            RecoEng?.Dispose();
            RecoEng = null;
        }
    }
}
