/*
 * Wraps a SpeechRecognitionEngine with its own flag that marks whether a recognition started
 * through the wrapper is still running. RecognizeAsync sets the flag and the engine's
 * RecognizeCompleted event clears it, so a second start while one is running is ignored. Before
 * emulating a phrase or switching to a stream input, the wrapper cancels and stops recognition,
 * pauses, and polls until the flag is clear and the audio state is Stopped. Other members forward
 * straight to the engine, and an implicit conversion hands back the engine itself.
 * P2ASpeechRecognizedEventArgs carries a recognized interaction to event handlers.
 */
using P2ADataLinq.DataModel;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net.Http.Headers;
using System.Speech.AudioFormat;
using System.Speech.Recognition;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace P2ADataLinq.Speech
{
    public class P2ASpeechRecognizedEventArgs : EventArgs
    {
        public SpeechInteraction RecognizedSpeechInteraction;
        /// <summary>
        /// The constructor leaves Audio null; callers must assign it separately.
        /// </summary>
        public RecognizedAudio Audio;

        public P2ASpeechRecognizedEventArgs(SpeechInteraction recognizedSpeechInteraction)
        {
            RecognizedSpeechInteraction = recognizedSpeechInteraction;
        }

    }

    public class SafeSpeechRecognizer
    {
        private readonly SpeechRecognitionEngine _engine;
        /// <summary>
        /// Calls made directly on Engine, or through the implicit conversion, bypass this flag.
        /// </summary>
        private bool _isRecognizing;

        public SafeSpeechRecognizer(SpeechRecognitionEngine engine)
        {
            _engine = engine;
            // Subscribing here, in the constructor, means the flag clears however recognition
            // ends, including after a cancel or stop.
            _engine.RecognizeCompleted += OnRecognizeCompleted;
        }

        private void OnRecognizeCompleted(object sender, RecognizeCompletedEventArgs e)
        {
            _isRecognizing = false;
        }

        public bool IsRecognizing => _isRecognizing;

        public void RecognizeAsync(RecognizeMode mode)
        {
            if (!_isRecognizing)
            {
                _isRecognizing = true;
                _engine.RecognizeAsync(mode);
            }
        }

        public void RecognizeAsyncStop()
        {
            // Stop is forwarded only for a recognition started through this wrapper. The flag
            // stays set until the completed event arrives.
            if (_isRecognizing)
            {
                _engine.RecognizeAsyncStop();
            }
        }

        // ✅ Async-aware method to wait for engine idle
        public async Task WaitForIdleAsync(int pollMs = 50, int timeoutMs = 2000)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            // With the defaults, this polls every 50 ms and gives up after about 2000 ms. It then
            // returns normally, even if the engine is still busy.
            while (_isRecognizing || _engine.AudioState != AudioState.Stopped)
            {
                if (sw.ElapsedMilliseconds > timeoutMs)
                    break;
                // ConfigureAwait(false) lets the continuation run without the caller's context.
                // The Safe methods block on this task with GetResult, so resuming on a captured UI
                // context could deadlock.
                await Task.Delay(pollMs).ConfigureAwait(false);
            }
        }


        /// <summary>
        /// Blocks the calling thread for at least 100 ms, and up to about 2.1 s, before emulating.
        /// The phrase is matched ignoring case.
        /// </summary>
        public RecognitionResult EmulateRecognizeSafe(string phrase)
        {
            // Stop any in-progress recognition
            RecognizeAsyncCancel();
            RecognizeAsyncStop();

            Task.Delay(100).GetAwaiter().GetResult();

            // Wait until the recognizer is fully idle
            WaitForIdleAsync().GetAwaiter().GetResult(); 

            // Now safe to emulate
            return _engine.EmulateRecognize(phrase, CompareOptions.IgnoreCase);
        }

        // Expose other commonly used members via delegation
        public void Dispose() => _engine.Dispose();

        public void LoadGrammar(Grammar grammar) => _engine.LoadGrammar(grammar);

        public void RecognizeAsyncCancel() => _engine.RecognizeAsyncCancel();

        public void SetInputToDefaultAudioDevice() => _engine.SetInputToDefaultAudioDevice();

        public void SetInputToAudioStreamSafe(Stream AudioSource, SpeechAudioFormatInfo audioFormat)
        {
            // Stop any in-progress recognition
            RecognizeAsyncCancel();
            RecognizeAsyncStop();

            Task.Delay(100).GetAwaiter().GetResult();

            // Wait until the recognizer is fully idle
            WaitForIdleAsync().GetAwaiter().GetResult();

            // Unlike WaitForIdleAsync, this loop has no timeout, so the call blocks until
            // AudioState reaches Stopped.
            while (_engine.AudioState != AudioState.Stopped)
            {
                Thread.Sleep(50);
            }

            // Asks the engine to pause at a safe point and raise RecognizerUpdateReached. The code
            // does not wait for that event; it only sleeps 50 ms.
            _engine.RequestRecognizerUpdate();

            Thread.Sleep(50);

            // The current input is detached before the new stream and format are attached.
            _engine.SetInputToNull();
            _engine.SetInputToAudioStream(AudioSource, audioFormat);
        }

        public void UnloadAllGrammars() => _engine.UnloadAllGrammars();

        public void UnloadGrammar(Grammar grammar) => _engine.UnloadGrammar(grammar);

        // Forward properties
        public RecognizerInfo RecognizerInfo => _engine.RecognizerInfo;
        public AudioState AudioState => _engine.AudioState;
        public ReadOnlyCollection<Grammar> Grammars => _engine.Grammars;
                          
        // Forward events
        public event EventHandler<SpeechRecognizedEventArgs> SpeechRecognized
        {
            // Handlers attach directly to the engine's event, so removing them through the wrapper
            // detaches them from the engine.
            add => _engine.SpeechRecognized += value;
            remove => _engine.SpeechRecognized -= value;
        }

        public event EventHandler<RecognizeCompletedEventArgs> RecognizeCompleted
        {
            add => _engine.RecognizeCompleted += value;
            remove => _engine.RecognizeCompleted -= value;
        }

        public event EventHandler<SpeechDetectedEventArgs> SpeechDetected
        {
            add => _engine.SpeechDetected += value;
            remove => _engine.SpeechDetected -= value;
        }

        public event EventHandler<SpeechRecognitionRejectedEventArgs> SpeechRecognitionRejected
        {
            add => _engine.SpeechRecognitionRejected += value;
            remove => _engine.SpeechRecognitionRejected -= value;
        }

        public event EventHandler<EmulateRecognizeCompletedEventArgs> EmulateRecognizeCompleted
        {
            add => _engine.EmulateRecognizeCompleted += value;
            remove => _engine.EmulateRecognizeCompleted -= value;
        }

        public event EventHandler<AudioSignalProblemOccurredEventArgs> AudioSignalProblemOccurred
        {
            add => _engine.AudioSignalProblemOccurred += value;
            remove => _engine.AudioSignalProblemOccurred -= value;
        }

        public event EventHandler<AudioStateChangedEventArgs> AudioStateChanged
        {
            add => _engine.AudioStateChanged += value;
            remove => _engine.AudioStateChanged -= value;
        }

        public event EventHandler<LoadGrammarCompletedEventArgs> LoadGrammarCompleted
        {
            add => _engine.LoadGrammarCompleted += value;
            remove => _engine.LoadGrammarCompleted -= value;
        }

        public event EventHandler<RecognizerUpdateReachedEventArgs> RecognizerUpdateReached
        {
            add => _engine.RecognizerUpdateReached += value;
            remove => _engine.RecognizerUpdateReached -= value;
        }
                
        public SpeechRecognitionEngine Engine => _engine;

        // ✅ Implicit conversion to original type
        public static implicit operator SpeechRecognitionEngine(SafeSpeechRecognizer safe)
        {
            // A null wrapper throws a NullReferenceException here. The returned engine bypasses
            // the wrapper's recognizing flag.
            return safe._engine;
        }
    }
}
