/*
 * Turns pilot push-to-talk speech and injected text into radio calls for the ATC controller on the
 * active com channel. PTT press and release start and cancel continuous System.Speech recognition.
 * Each recognized phrase becomes a SpeechInteraction, and on completion these are merged and
 * passed to the controller's RespondToPilot. Injected text is synthesized to audio or run through
 * EmulateRecognize; when the grammar cannot match it, SpeechExchange objects are built directly.
 * The grammar is rebuilt from a resource SRGS document plus call sign, procedure and nearby-name
 * rules and loaded as "UserNames". Init must run first to wire the PTT handlers and create the
 * engine.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Text;
using System.Speech;
using System.Speech.Recognition;
using System.Speech.Recognition.SrgsGrammar;
using System.Speech.Synthesis;
using NLog;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Collections.ObjectModel;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using P2AEnums = P2ADataLinq.P2AEnums;
using P2ADataLinq.Helpers;

namespace P2ADataLinq

{
    /// <summary>
    /// One instance owns the current SpeechRecognitionEngine and the emulation state that its event
    /// handlers share. Those handlers run on the engine's event callbacks. The same handlers also
    /// run nested inside EmulateTextPhrase, because synchronous emulation raises recognition events
    /// before it returns.
    /// </summary>
    public class ATCListener : PropertyChangeMgr 
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public delegate void PilotInteractionStartedEventHandler(string Phrase, string SuggestedPhrase, bool PilotTalking);
        public event PilotInteractionStartedEventHandler PilotInteractionStarted;
        /// <summary>
        /// Set true by Listen once a press is accepted, and false by StopListening. StopListening
        /// does nothing unless this is true, so a release whose press was ignored (not connected,
        /// ATC busy, frequency change) leaves the engine and audio alone.
        /// </summary>
        private bool _Listening;
        public bool Listening
        {
            get { return _Listening; }
            set
            {
                _Listening = value;
            }
        }
        /// <summary>
        /// True while the current recognition pass comes from injected text rather than the
        /// microphone. InjectPilotSpeech and EmulateTextPhrase set it, and Listen and the rejection
        /// handler clear it. _RecoEng_RecognizeCompleted uses it to choose between the normal path
        /// and the emulation fallbacks.
        /// </summary>
        private bool _SpeechRecognitionEmulated;
        public bool SpeechRecognitionEmulated
        {
            get { return _SpeechRecognitionEmulated; }
            set { _SpeechRecognitionEmulated = value; }
        }
        /// <summary>
        /// Guard for EmulateSpeechHelper: once true, further calls return at once. In this class
        /// only _RecoEng_RecognizeCompleted resets it, just before calling the helper. A call
        /// arriving through the rejection handler therefore runs only if no earlier call has set
        /// it.
        /// </summary>
        private bool _EmulatedSpeechHandled;
        public bool EmulatedSpeechHandled
        {
            get { return _EmulatedSpeechHandled;  }
            set { _EmulatedSpeechHandled = value; }
        }
        public bool RecognitionInterrupted = false;

        /// <summary>
        /// Holds one entry per SpeechRecognized event. Listen and InjectPilotSpeech clear it, so it
        /// holds only the phrases of the current press or injection. HandleRecognizedSpeech merges
        /// every entry into one interaction.
        /// </summary>
        public List<SpeechInteraction> RecognizedSpeechInteractions = new List<SpeechInteraction>();
        private List<string> NameCache = new List<string>();
        /// <summary>
        /// The text being injected; it is empty when no emulation is pending. Each branch that
        /// consumes the phrase resets it to "", so a later completion or rejection event does not
        /// act on the same text twice.
        /// </summary>
        private string strSpeechEmulationPhrase = string.Empty;
        private string strEmulatedSpeech = string.Empty;
        /// <summary>
        /// Counts PTT presses made while ATC is speaking. Together with ldtlocallisteninterrupt it
        /// detects three presses within 1200 ms, which cuts off the controller's speech.
        /// </summary>
        private int bllocalisteninterrupt;
        /// <summary>
        /// Set when recognition was rejected or produced nothing usable. HandleGarbledSpeech treats
        /// it as one-shot and clears it. _RecoEng_RecognitionResult reads it to decide whether to
        /// fall back to an IFR readback.
        /// </summary>
        private bool NoConfidentSpeechRecognized;
        private bool blEmulatedSpeech;
        /// <summary>
        /// Re-entry guard for AddUserNames. AddUserNames has no await, so it runs to completion on
        /// the caller's thread; the flag blocks overlapping calls from another thread or from
        /// within that run.
        /// </summary>
        private bool inAddUserNames;

        /// <summary>
        /// Does no setup; Init must be called before PTT events or recognition can occur.
        /// </summary>
        public ATCListener()
        {
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling Init more than once leaves a
        /// single subscription instead of firing Listen or StopListening several times per press.
        /// LoadPilotGrammar then creates a fresh engine and loads the grammar.
        /// </summary>
        public void Init()
        {
            // add the PTT button callbacks
            SIMMgr.JoyStickMgr.PTTButtonPressed -= Listen;
            SIMMgr.JoyStickMgr.PTTButtonReleased -= StopListening;
            SIMMgr.JoyStickMgr.PTTButtonPressed += Listen;
            SIMMgr.JoyStickMgr.PTTButtonReleased += StopListening;
            SIMMgr.HotKeyMgr.PTTKeyPressed -= Listen;
            SIMMgr.HotKeyMgr.PTTKeyReleased -= StopListening;
            SIMMgr.HotKeyMgr.PTTKeyPressed += Listen;
            SIMMgr.HotKeyMgr.PTTKeyReleased += StopListening;

            LoadPilotGrammar();
        }

        private SpeechRecognitionEngine _RecoEng;
        /// <summary>
        /// Replacing the engine moves all five handlers from the old instance to the new one.
        /// LoadRecoEngine assigns a new engine on every call, so without the detach step an old
        /// engine could still raise events into this listener.
        /// </summary>
        public SpeechRecognitionEngine RecoEng
        {
            get => _RecoEng;
            set
            {
                if (_RecoEng != null)
                {
                    _RecoEng.SpeechRecognitionRejected -= _RecoEng_SpeechRecognitionRejected;
                    _RecoEng.SpeechRecognized -= _RecoEng_SpeechRecognized;
                    _RecoEng.RecognizeCompleted -= _RecoEng_RecognizeCompleted;
                    _RecoEng.EmulateRecognizeCompleted -= _RecoEng_EmulateRecognizeCompleted;
                    _RecoEng.SpeechHypothesized -= _RecoEng_SpeechHypothesized;
                }

                _RecoEng = value;
                if (_RecoEng != null)
                {
                    _RecoEng.SpeechRecognitionRejected += _RecoEng_SpeechRecognitionRejected;
                    _RecoEng.SpeechRecognized += _RecoEng_SpeechRecognized;
                    _RecoEng.RecognizeCompleted += _RecoEng_RecognizeCompleted;
                    _RecoEng.EmulateRecognizeCompleted += _RecoEng_EmulateRecognizeCompleted;
                    _RecoEng.SpeechHypothesized += _RecoEng_SpeechHypothesized;
                }
            }
        }

        /// <summary>
        /// PTT press handler. It ends in one of three cases. When an exchange is in progress and
        /// ATC is speaking, the press counts toward the triple-press interrupt. When an exchange is
        /// in progress and ATC is silent, ProcessingExchange is reset and nothing else happens.
        /// Otherwise, and only when the channel's AudioInterruptCount is zero, continuous
        /// recognition starts. A press during an exchange never starts recognition.
        /// </summary>
        public void Listen(object sender, JoystickButtonPressedEventArgs e)
        {
            // A real key press means any results that follow come from the microphone, so the
            // injected-text path must not apply to them.
            SpeechRecognitionEmulated = false;
            if (!P2ASIM.IsConnected) { return; }
            if (ComChannelMgr.ActiveChannel.speechExchangeMgr.ProcessingExchange)
            {
                if (ComChannelMgr.ActiveChannel.speechMgr.IsSpeaking)
                {
                    // Worked case: a press at t=0 sets the count to 1 and stamps the time, a press
                    // at 400 ms makes 2, and a press at 900 ms makes 3 with 900 ≤ 1200, so the
                    // count resets and ATC speech is interrupted. If the third press comes at 1500
                    // ms instead, the check below resets the count to 0.
                    bllocalisteninterrupt++;
                    if (bllocalisteninterrupt == 1) 
                    {
                        ldtlocallisteninterrupt = DateTime.Now;
                    }

                    if (bllocalisteninterrupt == 3) 
                    {
                        if (DateTime.Now.Subtract(ldtlocallisteninterrupt).TotalMilliseconds <= 1200)
                        {
                            bllocalisteninterrupt = 0;
                            // stop atc speaking
                            ComChannelMgr.ActiveChannel.speechExchangeMgr.CurrentSpeechExchange.InterruptAtcSpeech();
                            return;
                        }
                    }

                    // Any press more than 1200 ms after the first one in the window discards the
                    // count. A slow sequence therefore starts over rather than building up toward
                    // three.
                    if (DateTime.Now.Subtract(ldtlocallisteninterrupt).TotalMilliseconds > 1200)
                    {
                        ldtlocallisteninterrupt = DateTime.MinValue;
                        bllocalisteninterrupt=0;
                        return;
                    }
                }
                else 
                {
                    // Reached when an exchange is marked as processing but ATC is silent. Clearing
                    // the flag lets the next press start recognition, but this press itself is
                    // used up.
                    ComChannelMgr.ActiveChannel.speechExchangeMgr.ProcessingExchange = false;
                    // is likely atc mis-processed conditions and is stuck, so reset
                    return;
                }
            }
            else if (ComChannelMgr.ActiveChannel.speechMgr.AudioInterruptCount == 0)
            {
                if (RecoEng != null)
                {
                    // No recognition is started while a copilot frequency change is in progress,
                    // so the press is ignored.
                    if (!ComChannelMgr.CopilotFreqChangeInProgress)
                    {
                        // With no grammar loaded, LoadPilotGrammar builds a new engine and assigns
                        // it to RecoEng. All following lines then use that new instance.
                        if (RecoEng.Grammars.Count == 0)
                        {
                            LoadPilotGrammar();
                        }
                        // Clears earlier phrases so that the merge on completion contains only
                        // what is said during this press.
                        RecognizedSpeechInteractions.Clear();
                        Listening = true;
                        logger.Info("Device PTT Pressed : " + DateTime.Now.ToString());
                        if (ComChannelMgr.ActiveChannel != null)
                        {
                            ComChannelMgr.ActiveChannel.chatterMgr.AtcTineClicks();
                            // InterruptAudio is paired with UnInterruptAudio in StopListening. The
                            // two calls together frame the time the key is held.
                            ComChannelMgr.ActiveChannel.speechMgr.InterruptAudio();
                        }

                        if (ComChannelMgr.MonitorChannel != null)
                        {
                            if (ComChannelMgr.MonitorChannel.isActivated)
                            {
                                ComChannelMgr.MonitorChannel.chatterMgr.AtcTineClicks();
                            }
                        }
                        logger.Info("Device PTT Chatter");
                        // Recognition starts only from a stopped engine. SetRecoEngineInputDevice
                        // must come first because EmulateSpeech may have left the input pointed at
                        // an in-memory audio stream. RecognizeMode.Multiple keeps recognizing
                        // phrases until the release cancels it.
                        if (RecoEng.AudioState == AudioState.Stopped)
                        {
                            SetRecoEngineInputDevice();
                           
                            RecoEng.RecognizeAsync(RecognizeMode.Multiple);
                            logger.Info("Device PTT Trapping Voice");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// PTT release handler. It undoes what Listen did, in reverse: audio and tine clicks are
        /// released, the radio background is paused and the recognition session is cancelled.
        /// </summary>
        public void StopListening(object sender, JoystickButtonPressedEventArgs e)
        {
            if (Listening)
            {
                if (ComChannelMgr.ActiveChannel != null)
                {
                    ComChannelMgr.ActiveChannel.speechMgr.UnInterruptAudio();
                    ComChannelMgr.ActiveChannel.chatterMgr.AtcTineClicksRelease();
                }

                if (ComChannelMgr.MonitorChannel != null)
                {
                    if (ComChannelMgr.MonitorChannel.isActivated)
                    {
                        ComChannelMgr.MonitorChannel.chatterMgr.AtcTineClicksRelease();
                    }
                }
                logger.Info("Device PTT Released");
                SoundMgr.PauseRadioBackground();
                // Cancelling ends the Multiple-mode session. The engine then raises
                // RecognizeCompleted, and _RecoEng_RecognizeCompleted acts on the interactions
                // collected while the key was held.
                if (RecoEng.AudioState != AudioState.Stopped)
                {
                    RecoEng.RecognizeAsyncCancel();
                }
                Listening = false;
                logger.Info("Device PTT Stopped Trapping");
            }
        }

        /// <summary>
        /// Appends one SpeechInteraction per recognized phrase and does not respond to the pilot
        /// yet; the response waits for RecognizeCompleted. Exceptions are logged here so they do
        /// not propagate into the engine's event dispatch.
        /// </summary>
        private void _RecoEng_SpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {
            try
            {
                if (e.Result != null)
                {
                    RecognitionResult result = e.Result;
                    SpeechInteraction interaction = new SpeechInteraction(result);
                    RecognizedSpeechInteractions.Add(interaction);
                    logger.Info("Speech Recognize Event : " + result.Text);
                    blEmulatedSpeech = false;
                    if (AppSettings.EnableUtteranceLog) Speech.Recognition.UtteranceMgr.CaptureAppend(e);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception : " + ex.ToString());
            }
        }

        /// <summary>
        /// Subscribed by the RecoEng setter but does nothing, so partial hypotheses have no effect.
        /// </summary>
        private void _RecoEng_SpeechHypothesized(object sender, SpeechHypothesizedEventArgs e)
        {
        }

        /// <summary>
        /// Rejection handler. For injected text with a pending phrase, it skips grammar matching
        /// and lets EmulateSpeechHelper build the exchange from the raw text. Otherwise it logs the
        /// rejected text, or a no-phrase marker, and raises a property change when the channel has
        /// a last spoken phrase. It then clears the emulation flag and marks the result as not
        /// confident.
        /// </summary>
        private void _RecoEng_SpeechRecognitionRejected(object sender, SpeechRecognitionRejectedEventArgs e)
        {
            string logText;
            if (SpeechRecognitionEmulated)
            {
                if (!string.IsNullOrEmpty(strSpeechEmulationPhrase))
                {
                    SpeechInteraction phraseInteraction = null;
                    EmulateSpeechHelper(ref phraseInteraction);
                    return;
                }
            }
            logText = "Speech Rejected : ";
            if ((e != null) && (e.Result != null) && !string.IsNullOrEmpty(e.Result.Text))
            {
                logText = (logText + e.Result.Text);
            }
            else
            {
                logText = (logText + "(No Phrase Detected)");
            }
            logger.Info(logText);
            if (ComChannelMgr.ActiveChannel != null)
            {
                if (!string.IsNullOrEmpty(ComChannelMgr.ActiveChannel.speechMgr.LastSpokenPhrase))
                {

                    string item = ComChannelMgr.ActiveChannel.speechMgr.LastSpokenPhrase;
                    RaisePropertyChanged("PilotInteractionStarted");
                }
            }
            SpeechRecognitionEmulated = false;
            NoConfidentSpeechRecognized = true;
        }

        /// <summary>
        /// Raised when emulation finishes asynchronously. It routes into the same handler that
        /// EmulateTextPhrase calls directly after a synchronous EmulateRecognize.
        /// </summary>
        private void _RecoEng_EmulateRecognizeCompleted(object sender, EmulateRecognizeCompletedEventArgs e)
        {
            _RecoEng_RecognitionResult(e.Result);
        }

        /// <summary>
        /// Fallback for injected text that the completion handler did not accept as is. If the
        /// typed phrase differs from the recognized text and names a controller type, an exchange
        /// is built directly: a radio check becomes a ControllerChange readback, and anything else
        /// becomes an InitialContact report. Otherwise the phrase is normalized and re-emulated,
        /// then re-emulated raw. If every attempt fails, it is reported as garbled speech.
        /// </summary>
        private void HandleEmulatedSpeech(RecognitionResult result)
        {
            if (result == null) {  return; }
            if (!string.IsNullOrEmpty(strSpeechEmulationPhrase))
            {
                if (!strSpeechEmulationPhrase.Trim().Equals(result.Text.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    if (!string.IsNullOrEmpty(strSpeechEmulationPhrase))
                    {
                        if (Helper.StringContainsOneOf(strSpeechEmulationPhrase.Trim(), DataModel.ATCController.spokenTypeNames.ToList(), ""))
                        {
                            if (Helper.StringContainsOneOf(strSpeechEmulationPhrase.Trim(), DataModel.ATCController.spokenTypeNames.ToList(), "radio check"))
                            {
                                // The readback carries the assigned controller's frequency, type
                                // and name as subjects. HandlePilotReadback can then compare them
                                // with what the controller expects.
                                SpeechExchange se = new SpeechExchange(ATCMgr.AssignedController, SpeechExchangeType.ControllerChange, CallSignMgr.CallSign, CallSignMgr.SpokenCallSign, "", true);
                                SpeechInteraction si = new SpeechInteraction()
                                {
                                    CallSign = CallSignMgr.CallSign,
                                    FullText = strSpeechEmulationPhrase.Trim(),
                                    InteractionTypes = new List<P2AEnums.SpeechInteractionType> { P2AEnums.SpeechInteractionType.Readback },
                                    Subjects = new List<PhraseSubject> {
                                        new PhraseSubject { Name = "Frequency", Value = ATCMgr.AssignedController.FrequencyStr },
                                        new PhraseSubject { Name = "Controller Type", Value = ATCMgr.AssignedController.TypeName },
                                        new PhraseSubject { Name = "Controller", Value = ATCMgr.AssignedController.Name },
                                    }
                                };
                                ComChannelMgr.ActiveChannel.controller.HandlePilotReadback(si, ref se, false);
                                ComChannelMgr.ActiveChannel.controller.AddToSpeechExchange(ref se);
                                strSpeechEmulationPhrase = "";
                            }
                            else
                            {


                                SpeechExchange se = new SpeechExchange(ATCMgr.AssignedController, SpeechExchangeType.InitialContact, CallSignMgr.CallSign, CallSignMgr.SpokenCallSign, "", true);
                                SpeechInteraction si = new SpeechInteraction()
                                {
                                    CallSign = CallSignMgr.CallSign,
                                    FullText = strSpeechEmulationPhrase.Trim(),
                                    InteractionTypes = new List<P2AEnums.SpeechInteractionType> { P2AEnums.SpeechInteractionType.Report },
                                    Subjects = new List<PhraseSubject> { new PhraseSubject { Name = "Controller Type" } }
                                };
                                ComChannelMgr.ActiveChannel.controller.HandlePilotReport(si, ref se);
                                ComChannelMgr.ActiveChannel.controller.AddToSpeechExchange(ref se);
                                strSpeechEmulationPhrase = "";
                            }
                            return;
                        }
                    }

                    // Reached when the phrase differs from the recognized text but names no
                    // controller type. Normalizing gives EmulateRecognize a better chance of
                    // matching the grammar than the raw typed text.
                    string phrase = Helper.NormalizePhrase(strSpeechEmulationPhrase);
                    if (EmulateTextPhrase(phrase))
                    {
                        NoConfidentSpeechRecognized = false;
                        blEmulatedSpeech = false;
                        SpeechRecognitionEmulated = true;
                        strSpeechEmulationPhrase = "";
                        return;
                    }
                }
            }


            // Here the phrase is either still pending after a failed normalized attempt or was
            // never different from the result. The raw phrase is emulated only when it equals the
            // recognized text, ignoring case and surrounding spaces.
            if (!string.IsNullOrEmpty(strSpeechEmulationPhrase))
            {
                if (strSpeechEmulationPhrase.Trim().Equals(result.Text.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    if (EmulateTextPhrase(strSpeechEmulationPhrase))
                    {
                        NoConfidentSpeechRecognized = false;
                        blEmulatedSpeech = false;
                        SpeechRecognitionEmulated = true;
                        strSpeechEmulationPhrase = "";
                        return;
                    }
                }
            }
            // Last attempt. With an empty phrase, EmulateTextPhrase("") returns false, so the
            // recognized text is logged as garbled and NoConfidentSpeechRecognized is set and then
            // consumed by HandleGarbledSpeech.
            if (!EmulateTextPhrase(strSpeechEmulationPhrase))
            {
                NoConfidentSpeechRecognized = true;
                HandleGarbledSpeech(result.Text);
            }
        }

        /// <summary>
        /// Central decision point after each recognition pass. Results with text and enough
        /// confidence are normally handed to HandleRecognizedSpeech. Injected passes must also
        /// match the typed phrase in one of the listed ways, or they go to HandleEmulatedSpeech. A
        /// pass with no text goes to EmulateSpeechHelper when injected text is pending, or is
        /// reported as garbled for microphone input.
        /// </summary>
        private void _RecoEng_RecognizeCompleted(object sender, RecognizeCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                if (!string.IsNullOrEmpty(e.Result.Text))
                {
                    // MinSpeechConfidence is a percentage and engine confidence is 0 to 1, so a
                    // setting of 60 requires a confidence of at least 0.60.
                    if (e.Result.Confidence >= AppSettings.MinSpeechConfidence / 100d)
                    {
                        // Microphone results always pass. An injected result passes in these
                        // cases: the phrase has no controller type name and starts with the first
                        // ten characters of the recognized text (phrase "november one two three",
                        // result "november one two", prefix "november o"); the phrase is "say
                        // again"; both phrase and result are "roger"; both start with
                        // CustomPhrase08; or the phrase contains a type name together with the
                        // spoken call sign.
                        if (!SpeechRecognitionEmulated || (SpeechRecognitionEmulated && (!string.IsNullOrEmpty(strSpeechEmulationPhrase)
                            && (!Helper.StringContainsOneOf(strSpeechEmulationPhrase.Trim(), DataModel.ATCController.spokenTypeNames.ToList(), "")
                            && strSpeechEmulationPhrase.Trim().StartsWith(e.Result.Text.Trim().Substring(0, Math.Min(10, e.Result.Text.Trim().Length)))))
                            || (string.Equals(strSpeechEmulationPhrase, "say again", StringComparison.OrdinalIgnoreCase)
                            || (string.Equals(strSpeechEmulationPhrase, "roger", StringComparison.OrdinalIgnoreCase)
                            && string.Equals(e.Result.Text, "roger", StringComparison.OrdinalIgnoreCase))
                            || (strSpeechEmulationPhrase.ToLower().StartsWith(AppSettings.CustomRadioPhrasesPage1.CustomPhrase08.ToLower())
                            && e.Result.Text.ToLower().Trim().StartsWith(AppSettings.CustomRadioPhrasesPage1.CustomPhrase08.ToLower().Trim()))
                            || Helper.StringContainsOneOf(strSpeechEmulationPhrase.Trim(), DataModel.ATCController.spokenTypeNames.ToList(), CallSignMgr.SpokenCallSign))))
                        {
                            HandleRecognizedSpeech(SpeechRecognitionEmulated);
                            NoConfidentSpeechRecognized = false;
                            return;
                        }
                        else if (SpeechRecognitionEmulated)
                        {
                            HandleEmulatedSpeech(e.Result);
                        }

                    }
                    else if (SpeechRecognitionEmulated)
                    {
                        HandleEmulatedSpeech(e.Result);
                    }
                    // Also reached for a low-confidence microphone result. That result is dropped
                    // without a garbled-speech report, unlike the no-text case below.
                    strSpeechEmulationPhrase = "";
                    return;
                }
            }
            if (SpeechRecognitionEmulated)
            {
                if (!string.IsNullOrEmpty(strSpeechEmulationPhrase))
                {
                    SpeechInteraction si = null;
                    // Resets the helper's guard so that this completion can build an exchange from
                    // the pending phrase even if an earlier pass already used the helper.
                    EmulatedSpeechHandled = false;
                    EmulateSpeechHelper(ref si);
                    return;
                }
            }
            else
            {
                NoConfidentSpeechRecognized = true;
                HandleGarbledSpeech("");
            }
        }

        /// <summary>
        /// Always logs the text. The second log line is written only once per rejection, because
        /// the flag is cleared here, and only while the simulator is connected.
        /// </summary>
        public void HandleGarbledSpeech(string text)
        {
            logger.Info("Speech Rejected : " + text);
            if (NoConfidentSpeechRecognized)
            {
                NoConfidentSpeechRecognized = false;
                if (P2ASIM.IsConnected)
                {
                    logger.Info("Garbled Speech : " + text + " .. Reporting");
                }
            }
        }

        /// <summary>
        /// Builds a SpeechExchange straight from strSpeechEmulationPhrase when the grammar could
        /// not match it, choosing a branch by phrase content. On CTAF, UNICOM and MULTICOM channels
        /// it returns without doing anything. Each branch that builds an exchange publishes it,
        /// lets the controller handle it and clears the phrase. If none applies, the phrase is
        /// re-emulated in stages, first with controller type names removed, then when it contains a
        /// valid call sign, then as is.
        /// </summary>
        internal void EmulateSpeechHelper(ref SpeechInteraction phraseInteraction)
        {
            if (new List<P2AEnums.ATCCtlrType>
            {
                P2AEnums.ATCCtlrType.CTAF,
                P2AEnums.ATCCtlrType.UNICOM,
                P2AEnums.ATCCtlrType.MULTICOM
            }.Contains(ComChannelMgr.ActiveChannel.ATC.Type)) { return; }
            // If the engine rejects text during EmulateTextPhrase, the rejection handler calls
            // this method again. The guard makes that nested call return at once instead of
            // rebuilding the same exchange.
            if (EmulatedSpeechHandled) { return; }

            EmulatedSpeechHandled = true;
            if (phraseInteraction == null)
            {
                phraseInteraction = new SpeechInteraction();
            }
            // The parameter is passed by ref, so a caller that passed null receives the new
            // interaction object.
            phraseInteraction.FullText = strSpeechEmulationPhrase;
            phraseInteraction.CallSign = CallSignMgr.SpokenCallSign;
            SpeechExchange se = null;
            // A controller type plus a space is taken as an initial call. The controller name is
            // the text before the spoken call sign, or the whole phrase when the call sign does
            // not appear in it.
            if (Helper.StringContainsOneOf(strSpeechEmulationPhrase.Trim(), DataModel.ATCController.spokenTypeNames.ToList(), " "))
            {
                se = new SpeechExchange(ATCMgr.AssignedController, SpeechExchangeType.InitialContact, CallSignMgr.CallSign, CallSignMgr.SpokenCallSign, "", true);
                SpeechInteraction si = new SpeechInteraction()
                {
                    CallSign = CallSignMgr.CallSign,
                    FullText = strSpeechEmulationPhrase,
                    InteractionTypes = new List<P2AEnums.SpeechInteractionType> { P2AEnums.SpeechInteractionType.Report },
                    Subjects = new List<PhraseSubject> { new PhraseSubject { Name = "Controller Type" } }
                };
                int callSignIndex = strSpeechEmulationPhrase.IndexOf(CallSignMgr.SpokenCallSign);
                // Example: phrase "boston center november one two" with spoken call sign "november
                // one two" gives index 14, so the controller name becomes "boston center". Without
                // the call sign, the whole trimmed phrase is used.
                si.Subjects.Add(new PhraseSubject { Name = "Controller", Value = strSpeechEmulationPhrase.Substring(0, callSignIndex < 0 ? strSpeechEmulationPhrase.Length : callSignIndex).Trim() });
                SpeechExchangeMgr.PublishPhrase(se, SpeechExchangeEventType.PilotSpeaking);
                ComChannelMgr.ActiveChannel.controller.HandlePilotReport(si, ref se);
                ComChannelMgr.ActiveChannel.controller.AddToSpeechExchange(ref se);
                strSpeechEmulationPhrase = "";
            }
            else if (Helper.StringContainsOneOf(strSpeechEmulationPhrase.Trim(), DataModel.ATCController.spokenTypeNames.ToList(), "radio check"))
            {
                se = new SpeechExchange(ATCMgr.AssignedController, SpeechExchangeType.InitialContact, CallSignMgr.CallSign, CallSignMgr.SpokenCallSign, "", true);
                SpeechInteraction si = new SpeechInteraction()
                {
                    CallSign = CallSignMgr.CallSign,
                    FullText = strSpeechEmulationPhrase,
                    InteractionTypes = new List<P2AEnums.SpeechInteractionType> { P2AEnums.SpeechInteractionType.Readback }
                };
                // The frequency is the text after "radio check" with the call sign removed, so "
                // one two one point five november one two" becomes "one two one point five". If
                // that exact lowercase text is not found, IndexOf gives -1 and the cut starts at
                // index 10.
                si.Subjects.Add(new PhraseSubject { Name = "Frequency", Value = strSpeechEmulationPhrase.Substring(strSpeechEmulationPhrase.IndexOf("radio check") + "radio check".Length).Replace(CallSignMgr.SpokenCallSign, "").Trim() });
                SpeechExchangeMgr.PublishPhrase(se, SpeechExchangeEventType.PilotReadback);
                ComChannelMgr.ActiveChannel.controller.HandlePilotReadback(si, ref se, false);
                ComChannelMgr.ActiveChannel.controller.AddToSpeechExchange(ref se);
                strSpeechEmulationPhrase = "";
            }
            else
            {

                // Clearance phrases are checked only on the ground. CustomPhrase01 or 03 selects
                // the clearance group. Within it, 02 means an IFR clearance readback and 03 means
                // a VFR squawk request.
                if (DataMgr.userAcft.OnGround)
                {
                    if (strSpeechEmulationPhrase.ToLower().Contains(AppSettings.CustomRadioPhrasesPage1.CustomPhrase01.ToLower()) || strSpeechEmulationPhrase.ToLower().Contains(AppSettings.CustomRadioPhrasesPage1.CustomPhrase03.ToLower()))
                    {
                        if (SoundMgr.PlaySpeechTone)
                        {
                            SoundMgr.PlaySpeechRecognizedTone();
                        }

                        if (strSpeechEmulationPhrase.ToLower().Contains(AppSettings.CustomRadioPhrasesPage1.CustomPhrase02.ToLower()))
                        {
                            se = new SpeechExchange(ATCMgr.AssignedController, SpeechExchangeType.IFRClearance, CallSignMgr.CallSign, "", strSpeechEmulationPhrase, true);
                            SpeechExchangeMgr.PublishPhrase(se, SpeechExchangeEventType.PilotReadback);
                            // ProcessingExchange is cleared before IFRReadbackSuccess runs, so
                            // Listen does not treat the channel as busy while the readback is
                            // handled.
                            ComChannelMgr.ActiveChannel.speechExchangeMgr.ProcessingExchange = false;
                            strSpeechEmulationPhrase = "";
                            ComChannelMgr.ActiveChannel.controller.IFRReadbackSuccess(ref se);
                            ComChannelMgr.ActiveChannel.controller.AddToSpeechExchange(ref se);

                        }
                        else if (strSpeechEmulationPhrase.ToLower().Contains(AppSettings.CustomRadioPhrasesPage1.CustomPhrase03.ToLower()))
                        {
                            se = new SpeechExchange(ATCMgr.AssignedController, SpeechExchangeType.VFRClearance, CallSignMgr.CallSign, "", strSpeechEmulationPhrase, true);
                            SpeechExchangeMgr.PublishPhrase(se, SpeechExchangeEventType.PilotReadback);
                            strSpeechEmulationPhrase = "";
                            ComChannelMgr.ActiveChannel.controller.SquawkVFR(ref se);
                            ComChannelMgr.ActiveChannel.controller.AddToSpeechExchange(ref se);
                        }
                        if (DataMgr.userAcft.SquawkCode != ATCMgr.AssignedSquawkCode)
                        {
                            if (AppSettings.CopilotChangesXPDR)
                            {
                                if (Helper.StringContainsOneOf(strSpeechEmulationPhrase.ToLower(), new List<string> { "code", "squawk " }))
                                {
                                    ATCMgr.SetAssignedSquawkCode(false);
                                    DataMgr.userAcft.XPDRMode = P2AEnums.XPDRMode.Active;
                                    DataMgr.userAcft.SquawkCode = ATCMgr.AssignedSquawkCode;
                                    DataMgr.FltStateMgr.ConditionFlags.Add("Squawk Code changed by CoPilot");
                                }
                            }
                        }
                        // An exchange exists only when 02 or 03 matched. A phrase with
                        // CustomPhrase01 alone falls through to the general re-emulation steps
                        // below.
                        if (se != null)
                        {
                            return;
                        }
                    }
                    else if (strSpeechEmulationPhrase.ToLower().Contains(AppSettings.CustomRadioPhrasesPage1.CustomPhrase04.ToLower())
                            || strSpeechEmulationPhrase.ToLower().Contains(AppSettings.CustomRadioPhrasesPage1.CustomPhrase05.ToLower())
                            || strSpeechEmulationPhrase.ToLower().Contains(AppSettings.CustomRadioPhrasesPage1.CustomPhrase06.ToLower()))
                    {
                        if (AppSettings.PlaySpeechRecognizedTone)
                        {
                            SoundMgr.PlaySpeechRecognizedTone();
                        }
                        SpeechExchangeMgr.PublishPhrase("", strSpeechEmulationPhrase.Replace(AppSettings.CustomRadioPhrasesPage1.CustomPhrase08, ""), SpeechExchangeEventType.PilotSpeaking);
                        // The copilot sets the transponder only if all three hold: the current
                        // code differs from the assigned one, CopilotChangesXPDR is on, and the
                        // phrase mentions "code" or "squawk ". The assigned code is refreshed
                        // first and then copied to the aircraft with the transponder active.
                        if (DataMgr.userAcft.SquawkCode != ATCMgr.AssignedSquawkCode)
                        {
                            if (AppSettings.CopilotChangesXPDR)
                            {
                                if (Helper.StringContainsOneOf(strSpeechEmulationPhrase.ToLower(), new List<string> { "code", "squawk " }))
                                {
                                    ATCMgr.SetAssignedSquawkCode(false);
                                    DataMgr.userAcft.XPDRMode = P2AEnums.XPDRMode.Active;
                                    DataMgr.userAcft.SquawkCode = ATCMgr.AssignedSquawkCode;
                                    DataMgr.FltStateMgr.ConditionFlags.Add("Squawk Code changed by CoPilot");
                                }
                            }
                        }
                        return;
                    }
                    else if (strSpeechEmulationPhrase.ToLower().Contains(AppSettings.CustomRadioPhrasesPage1.CustomPhrase07.ToLower()))
                    {
                        // CustomPhrase07 is handled as cleared-as-filed: an IFR clearance exchange
                        // that ClearedAsFiled fills in before it is queued.
                        se = new SpeechExchange(ATCMgr.AssignedController, SpeechExchangeType.IFRClearance, CallSignMgr.CallSign, "", strSpeechEmulationPhrase, true);
                        SpeechExchangeMgr.PublishPhrase(se, SpeechExchangeEventType.PilotReadback);
                        ComChannelMgr.ActiveChannel.speechExchangeMgr.ProcessingExchange = false;
                        strSpeechEmulationPhrase = "";
                        ComChannelMgr.ActiveChannel.controller.ClearedAsFiled(null, ref se);

                        ComChannelMgr.ActiveChannel.controller.AddToSpeechExchange(ref se);
                        return;
                    }
                }
                if (!string.IsNullOrEmpty(strSpeechEmulationPhrase))
                {
                    // A phrase with controller type names is retried with those names removed. The
                    // method returns either way, so the call-sign step below is not tried for it.
                    if (Helper.StringContainsOneOf(strSpeechEmulationPhrase, DataModel.ATCController.spokenTypeNames.ToList(), ""))
                    {
                        strSpeechEmulationPhrase = Helper.RemoveStringsFromPhrase(strSpeechEmulationPhrase, DataModel.ATCController.spokenTypeNames.ToList());
                        if (EmulateTextPhrase(strSpeechEmulationPhrase))
                        {
                            NoConfidentSpeechRecognized = false;
                            blEmulatedSpeech = false;
                            SpeechRecognitionEmulated = true;
                            strSpeechEmulationPhrase = "";
                            return;
                        }
                        return;
                    }
                }
                if (!string.IsNullOrEmpty(strSpeechEmulationPhrase))
                {
                    // A phrase containing a valid call sign is retried as is. The method returns
                    // whether or not that succeeds.
                    if (Helper.StringContainsOneOf(strSpeechEmulationPhrase, CallSignMgr.ValidCallSigns, ""))
                    {
                        if (EmulateTextPhrase(strSpeechEmulationPhrase))
                        {
                            NoConfidentSpeechRecognized = false;
                            blEmulatedSpeech = false;
                            SpeechRecognitionEmulated = true;
                            strSpeechEmulationPhrase = "";
                            return;
                        }
                        return;
                    }
                }
                if (EmulateTextPhrase(strSpeechEmulationPhrase))
                {
                    NoConfidentSpeechRecognized = false;
                    blEmulatedSpeech = false;
                    SpeechRecognitionEmulated = true;
                    strSpeechEmulationPhrase = "";
                }
                else if (RecognizedSpeechInteractions.Count > 0)
                {
                    // When re-emulation fails, the types and subjects of earlier recognized
                    // interactions go into phraseInteraction instead. Interactions with the same
                    // FullText count once, with the first kept. If no types result, Readback is
                    // used.
                    foreach (SpeechInteraction intn in RecognizedSpeechInteractions.DistinctBy(x => x.FullText).ToList())
                    {
                        phraseInteraction.InteractionTypes.AddRange(intn.InteractionTypes);
                        phraseInteraction.Subjects.AddRange(intn.Subjects);
                    }
                    if (phraseInteraction.InteractionTypes.Count == 0) { phraseInteraction.InteractionTypes.Add(P2AEnums.SpeechInteractionType.Readback); }
                }
            }
        }

        /// <summary>
        /// Merges every interaction of the current pass into one and sends it to the active
        /// controller. It runs only when the simulator is connected, the radio stack is operative,
        /// there is at least one interaction and the channel has a controller. The reconnect check
        /// runs first, so a dropped connection may be restored before the test.
        /// </summary>
        public void HandleRecognizedSpeech(bool SpeechEmulated = false)
        {
            if (!P2ASIM.IsConnected)
            {
                P2ASIM.CheckConnected();
            }

            if (P2ASIM.IsConnected)
            {
                if (P2ASIM.radioStack.IsOperative)
                {
                    if (RecognizedSpeechInteractions.Count > 0)
                    {
                        if (ComChannelMgr.ActiveChannel.controller != null)
                        {
                            if (SoundMgr.PlaySpeechTone)
                            {
                                SoundMgr.PlaySpeechRecognizedTone();
                            }

                            ATCMgr.LastContactPosition = DataMgr.userAcft.Position;
                            SpeechInteraction o_interaction = new SpeechInteraction();
                            string sintntxt = "";
                            // The first non-empty call sign wins. Types and subjects are
                            // concatenated, and FullText collects each phrase padded with spaces.
                            // Example: phrases "a" and "b" give FullText " a  b " and published
                            // text "ab".
                            foreach (SpeechInteraction i_interaction in RecognizedSpeechInteractions)
                            {
                                if (string.IsNullOrEmpty(o_interaction.CallSign))
                                {
                                    o_interaction.CallSign = i_interaction.CallSign;
                                }
                                o_interaction.InteractionTypes.AddRange(i_interaction.InteractionTypes);
                                o_interaction.FullText += " " + i_interaction.FullText + " ";
                                o_interaction.Subjects.AddRange(i_interaction.Subjects);
                                sintntxt += i_interaction.FullText;
                            }
                            if (string.IsNullOrEmpty(o_interaction.CallSign))
                            {
                                o_interaction.CallSign = CallSignMgr.SpokenCallSign;
                            }
                            o_interaction.Subjects.ForEach(x =>
                            {
                                string SubjectString = x.Name.Trim();
                            });
                            o_interaction.Subjects.ForEach(x =>
                            {
                                string SubjectValue = x.Value.Trim();
                                
                            });
                            // For injected text, the typed phrase replaces the grammar text. What
                            // is published and passed to the controller is then what the user
                            // entered, not the matched form.
                            if (SpeechRecognitionEmulated)
                            {
                                o_interaction.FullText = strSpeechEmulationPhrase;
                                sintntxt = strSpeechEmulationPhrase;
                            }
                            SpeechExchangeMgr.PublishPhrase("", sintntxt, SpeechExchangeEventType.PilotSpeaking);
                            logger.Info("Publish Speech Phrase : " + sintntxt);
                            // Several phrases may share a type, so duplicates are removed before
                            // the type checks below.
                            o_interaction.InteractionTypes = o_interaction.InteractionTypes.Distinct().ToList();
                            // Requests and readbacks that carry a Frequency subject trigger a
                            // copilot frequency change. The spoken frequency is converted to a
                            // decimal value first. Text containing "Bravo" (case-sensitive) is
                            // skipped.
                            if (o_interaction.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Request) || o_interaction.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Readback))
                            {
                                if (o_interaction.Subjects.Any(x => x.Name == "Frequency"))
                                {
                                    if (!string.IsNullOrEmpty(o_interaction.FullText))
                                    {
                                        if (!o_interaction.FullText.Contains("Bravo"))
                                        {
                                            ComChannelMgr.HandleCopilotFreqChange(o_interaction.FullText, Convert.ToDouble(Data.SpeechGenerator.SpokenFreqToDecimal(o_interaction.GetSubjectValue("Frequency"), false)));
                                        }
                                    }
                                }
                            }
                            // Runs before the "hold" rule below. A Holding subject that this
                            // method adds itself therefore never triggers the transponder check.
                            if (o_interaction.InteractionTypes.Contains(P2AEnums.SpeechInteractionType.Readback))
                            {
                                if (o_interaction.Subjects.Any(x => x.Name == "Holding"))
                                {
                                    Helper.CheckCopilotChangeXPDR();
                                }
                            }
                            // Any text containing "hold" without a Holding subject has its Airport
                            // subjects dropped and a present-position hold added. The controller
                            // then treats it as a hold request rather than an airport reference.
                            if (o_interaction.FullText.ToLower().Contains("hold"))
                            {
                                if (o_interaction.GetSubject("Holding") == null)
                                {
                                    o_interaction.Subjects.RemoveAll(x => x.Name == "Airport");
                                    o_interaction.Subjects.Add(new PhraseSubject("Holding", "HOLD at Present Position"));
                                }
                            }
                            ComChannelMgr.ActiveChannel.controller.RespondToPilot(o_interaction);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Common completion step for emulated passes. It responds using the interactions already
        /// collected, then tries one fallback. If the pass was injected, nothing confident was
        /// recognized, and the first expected readback contains CustomPhrase01 and 02, the IFR
        /// readback is accepted anyway. NoConfidentSpeechRecognized is cleared at the end, so the
        /// fallback fires at most once per rejection.
        /// </summary>
        private void _RecoEng_RecognitionResult(RecognitionResult Result)
        {
            HandleRecognizedSpeech(true);
            if (ComChannelMgr.ActiveChannel != null)
            {
                if (ComChannelMgr.ActiveChannel.speechMgr.ReadbackPhrases.Count > 0)
                {
                    if (!string.IsNullOrEmpty(ComChannelMgr.ActiveChannel.speechMgr.ReadbackPhrases[0])
                        && (SpeechRecognitionEmulated && NoConfidentSpeechRecognized == true))
                    {
                        if (ComChannelMgr.ActiveChannel.speechMgr.ReadbackPhrases[0].ToLower().Contains(AppSettings.CustomRadioPhrasesPage1.CustomPhrase01.ToLower()))
                        {
                            if (ComChannelMgr.ActiveChannel.speechMgr.ReadbackPhrases[0].ToLower().Contains(AppSettings.CustomRadioPhrasesPage1.CustomPhrase02.ToLower()))
                            {
                                SpeechExchange se = new SpeechExchange(ComChannelMgr.ActiveChannel.ATC, SpeechExchangeType.None, DataMgr.userAcft.CallSign, DataMgr.userAcft.SpokenCallSign, null, true);
                                ComChannelMgr.ActiveChannel.controller.IFRReadbackSuccess(ref se);
                                ComChannelMgr.ActiveChannel.AddToSpeechExchange(se, false);
                            }
                        }
                    }
                }
            }
            NoConfidentSpeechRecognized = false;
        }

        /// <summary>
        /// Speaks the phrase with the synthesizer into a memory stream as 16 kHz, 16-bit mono PCM.
        /// It rewinds the stream and feeds it to the recognizer as input. A true result means only
        /// that recognition started; the outcome arrives through the engine events. Single-mode
        /// RecognizeAsync ends after one phrase, which raises RecognizeCompleted. Any exception
        /// returns false.
        /// </summary>
        public bool EmulateSpeech(string phrase)
        {
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                SpeechSynthesizer ss = new SpeechSynthesizer();
                System.Speech.AudioFormat.SpeechAudioFormatInfo sInfo = new System.Speech.AudioFormat.SpeechAudioFormatInfo(16000, System.Speech.AudioFormat.AudioBitsPerSample.Sixteen, System.Speech.AudioFormat.AudioChannel.Mono);
                ss.SetOutputToAudioStream(memoryStream, sInfo);
                ss.Speak(phrase);
                memoryStream.Position = 0;
                if (RecoEng.Grammars.Count == 0)
                {
                    LoadGrammarIntoRecoEngine(RecoEng);
                }
                // The engine input now points at this stream. Listen switches it back to the
                // default audio device before the next microphone session.
                RecoEng.SetInputToAudioStream(memoryStream, sInfo);
                RecoEng.RecognizeAsync();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Entry point for typed pilot calls. CustomPhrase08 is stripped and the COM receive
        /// markers become spaces. Injection happens only when the engine is stopped and has
        /// grammars, otherwise false is returned and the phrase is dropped. The phrase and the
        /// emulation flag are stored before synthesis, so the completion handlers can compare the
        /// result with the typed text.
        /// </summary>
        public bool InjectPilotSpeech(string phrase)
        {
            if (RecoEng == null) { return false; }
            if (RecoEng.Grammars.Count == 0)
            {
                LoadGrammarIntoRecoEngine(RecoEng);
            }
            blEmulatedSpeech = false;
            RecognizedSpeechInteractions.Clear();
            phrase = phrase.Replace(AppSettings.CustomRadioPhrasesPage1.CustomPhrase08, "").Replace(Constants.COM1_Receive, " ").Replace(Constants.COM2_Receive, " ");
            if (!string.IsNullOrEmpty(phrase))
            {
                if (RecoEng.AudioState == AudioState.Stopped)
                {
                    if (RecoEng.Grammars.Count > 0)
                    {
                        strSpeechEmulationPhrase = phrase;
                        SpeechRecognitionEmulated = true;
                        return EmulateSpeech(phrase);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs text recognition synchronously against the loaded grammar and processes the result
        /// at once. It returns true only when the engine was stopped, had grammars, and
        /// EmulateRecognize returned a result containing words. When no result comes back, the
        /// pending phrase is still published as pilot readback text, then cleared.
        /// </summary>
        public bool EmulateTextPhrase(string phrase)
        {
            
            if (string.IsNullOrEmpty(phrase)) { return false; }
            if (RecoEng.AudioState == AudioState.Stopped)
            {

                if (RecoEng.Grammars.Count > 0)
                {
                    SpeechRecognitionEmulated = true;
                    RecoEng.RecognizeAsyncCancel();
                    // Blocks the calling thread in 50 ms steps until the engine reports Stopped,
                    // so the emulation below does not overlap a running recognition.
                    while (RecoEng.AudioState != AudioState.Stopped)
                    {
                        System.Threading.Thread.Sleep(50);
                    }

                    RecognitionResult result;
                    // EmulateRecognize raises SpeechRecognized as it runs, which appends new
                    // interactions. Taking a snapshot first lets the stale entries be removed
                    // afterwards, so only this phrase's interactions reach HandleRecognizedSpeech.
                    List<SpeechInteraction> staleInteractions = RecognizedSpeechInteractions.ToList();
                    result = RecoEng.EmulateRecognize(phrase, CompareOptions.IgnoreCase);
                    if (result != null)
                    {
                        RecognizedSpeechInteractions.RemoveAll(x => staleInteractions.Contains(x));
                        strEmulatedSpeech = phrase;
                        blEmulatedSpeech = true;
                        _RecoEng_RecognitionResult(result);
                        return result.Words.Count > 0;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(strSpeechEmulationPhrase))
                        {
                            SpeechExchangeMgr.PublishPhrase("", strSpeechEmulationPhrase, SpeechExchangeEventType.PilotReadback);
                        }
                        strSpeechEmulationPhrase = "";
                        blEmulatedSpeech = false;
                        return false;
                    }
                }
            }
            return false;
        }

        private bool _SettingResponderType;
        public bool SettingResponderType
        {
            get { return _SettingResponderType; }
            set { _SettingResponderType = value; }
        }

        #region Recognition Engine

        /// <summary>
        /// Unloads every grammar and rebuilds the "UserNames" grammar from current flight data, for
        /// example after the flight plan or call sign changes.
        /// </summary>
        public void ReloadGrammars(bool bSetResponder)
        {
            if (RecoEng != null)
            {
                if (RecoEng.Grammars.Count > 0)
                {
                    RecoEng.UnloadAllGrammars();
                }
                LoadGrammarIntoRecoEngine(RecoEng);
            }
        }
        /// <summary>
        /// True only when at least one grammar is present and each one reports Loaded. An empty
        /// collection counts as not loaded.
        /// </summary>
        public bool GrammarsLoaded()
        {
            if (RecoEng.Grammars == null || RecoEng.Grammars.Count == 0)
            {
                return false;
            }

            foreach (Grammar g in RecoEng.Grammars)
            {
                if (!g.Loaded)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Uses a 30-unit path width for names along the route. The returned task is not awaited,
        /// but AddUserNames has no await inside, so the work and its error logging finish before
        /// this returns.
        /// </summary>
        private void LoadGrammarIntoRecoEngine(SpeechRecognitionEngine reco)
        {
            reco.UnloadAllGrammars();
            Task t = AddUserNames(30);
        }

        /// <summary>
        /// For departure, arrival and approach, an active procedure in the ATC flight plan takes
        /// precedence. Otherwise the ATC-assigned one is used, but only when ATC assigns that kind
        /// of procedure. Names left empty become placeholder words in the Set* methods. For
        /// approaches only the transition name is set.
        /// </summary>
        private void AddAutofilledDocValues(ref SrgsDocument GramDoc)
        {
            try
            {
                string depname = "", transname = "";
                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.ActiveSID != null)
                {
                    depname = DataMgr.ATCFltPlan.ActiveSID.Name;
                    transname = DataMgr.ATCFltPlan.ActiveSID.ActiveTransitionName;
                }
                else
                {
                    if (ATCMgr.ATCAssignsSIDs)
                    {
                        if (ATCMgr.AssignedSID != null)
                        {
                            depname = ATCMgr.AssignedSID.Name;
                            transname = ATCMgr.AssignedSID.ActiveTransitionName;
                        }
                    }
                }
                SetDepartureName(ref GramDoc, depname, transname);

                string arrname = "";
                transname = "";
                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.ActiveSTAR != null)
                {
                    arrname = DataMgr.ATCFltPlan.ActiveSTAR.Name;
                    transname = DataMgr.ATCFltPlan.ActiveSTAR.ActiveTransitionName;
                }
                else if (ATCMgr.ATCAssignsSTARs)
                {
                    if (ATCMgr.AssignedSTAR != null)
                    {
                        arrname = ATCMgr.AssignedSTAR.Name;
                        transname = ATCMgr.AssignedSTAR.ActiveTransitionName;
                    }
                }

                SetArrivalName(ref GramDoc, arrname, transname);

                transname = "";
                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.ActiveApproach != null)
                {
                    transname = DataMgr.ATCFltPlan.ActiveApproach.ActiveTransitionName;
                }
                else if (ATCMgr.ATCAssignsApproaches)
                {
                    if (ATCMgr.AssignedApproach != null)
                    {
                        transname = ATCMgr.AssignedApproach.ActiveTransitionName;
                    }
                }

                SetAPPRTransName(ref GramDoc, transname);
            }
            catch (Exception ex)
            {
                logger.Error("Exception : " + ex.ToString());
            }
        }

        /// <summary>
        /// Replaces the document's "CallSign" rule with the phonetic forms of the user's call sign.
        /// Airline call signs get four alternatives: full and short, each in both variants of the
        /// getters' flag. Other call signs get eight, adding the full and tail forms. With no
        /// aircraft profile, only the default call sign is accepted.
        /// </summary>
        public void AddCallSignToGrammarDoc(ref SrgsDocument GrammarDoc)
        {
            if (GrammarDoc == null) { return; }

            // SrgsRulesCollection is keyed by rule id and rejects duplicate ids, so the old rule
            // must be removed before the new one is added.
            if (GrammarDoc.Rules.Contains("CallSign"))
            {
                GrammarDoc.Rules.Remove("CallSign");
            }
            SrgsOneOf cslst;
            if (DataMgr.userAcft.acftProfile != null)
            {
                string CS = CallSignMgr.InitCallSign(DataMgr.userAcft.acftProfile);
                if (DataMgr.userAcft.acftProfile.callSignType == P2AEnums.CallSignType.Airline)
                {
                    cslst = new SrgsOneOf
                    (
                        new SrgsItem(CallSignMgr.getPhoneticCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticShortCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticCallSign(true)),
                        new SrgsItem(CallSignMgr.getPhoneticShortCallSign(true))
                        );
                }
                else
                {
                    cslst = new SrgsOneOf
                    (
                        new SrgsItem(CallSignMgr.getPhoneticCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticShortCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticFullCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticTailCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticCallSign(true)),
                        new SrgsItem(CallSignMgr.getPhoneticShortCallSign(true)),
                        new SrgsItem(CallSignMgr.getPhoneticFullCallSign(true)),
                        new SrgsItem(CallSignMgr.getPhoneticTailCallSign(true))
                        );
                }
            }
            else
            {
                cslst = new SrgsOneOf
                (
                    new SrgsItem(CallSignMgr.DefaultCallSign)
                    );
            }
            SrgsRule CallSignRule = new SrgsRule("CallSign", cslst) { Scope = SrgsRuleScope.Public };
            GrammarDoc.Rules.Add(CallSignRule);
        }

        /// <summary>
        /// Builds a grammar from the resource document with only a replacement CallSign rule, then
        /// loads it under the name "UserNames" in place of the existing one. Each valid call sign
        /// becomes one alternative; with none, the profile's phonetic forms are used. Unlike
        /// AddUserNames, it adds no procedure or nearby-name rules.
        /// </summary>
        public void AddCallSignsToGrammarDoc()
        {
            if (RecoEng == null) { return; }
            SrgsDocument gdoc = Helper.GrammarDocFromRESX(AppSettings.SelectedLanguage);
            if (gdoc == null) { return; }

            if (gdoc.Rules.Contains("CallSign"))
            {
                gdoc.Rules.Remove("CallSign");
            }
            SrgsOneOf cslst = null;
            if (CallSignMgr.ValidCallSigns.Count > 0)
            {

                cslst = new SrgsOneOf();
                foreach (string cs in CallSignMgr.ValidCallSigns)
                {
                    cslst.Add(new SrgsItem(cs));
                }
            }
            else if (AircraftProfileMgr.CurrentAcftProfile != null)
            {
                string CS = CallSignMgr.InitCallSign(AircraftProfileMgr.CurrentAcftProfile);
                if (DataMgr.userAcft.acftProfile.callSignType == P2AEnums.CallSignType.Airline)
                {
                    cslst = new SrgsOneOf
                    (
                        new SrgsItem(CallSignMgr.getPhoneticCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticShortCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticCallSign(true)),
                        new SrgsItem(CallSignMgr.getPhoneticShortCallSign(true))
                        );
                }
                else
                {
                    cslst = new SrgsOneOf
                    (
                        new SrgsItem(CallSignMgr.getPhoneticCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticShortCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticFullCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticTailCallSign(false)),
                        new SrgsItem(CallSignMgr.getPhoneticCallSign(true)),
                        new SrgsItem(CallSignMgr.getPhoneticShortCallSign(true)),
                        new SrgsItem(CallSignMgr.getPhoneticFullCallSign(true)),
                        new SrgsItem(CallSignMgr.getPhoneticTailCallSign(true))
                        );
                }
            }
            SrgsRule CallSignRule = new SrgsRule("CallSign", cslst) { Scope = SrgsRuleScope.Public };
            gdoc.Rules.Add(CallSignRule);
            // The document is compiled to a binary grammar file in the temp folder, loaded from
            // there and then deleted. AddUserNames uses the same file name, so the two must not
            // run at the same time.
            FileStream fs = new FileStream(Path.GetTempPath() + "pad2a.cfg", FileMode.Create);
            SrgsGrammarCompiler.Compile(gdoc, fs);
            fs.Close();
            Grammar NextGrammar = new Grammar(Path.GetTempPath() + "pad2a.cfg");
            NextGrammar.Name = "UserNames";
            if (RecoEng.Grammars !=null)
            { 
                // Recognition is cancelled before the old grammar is unloaded. This also ends any
                // PTT session in progress.
                Grammar ExistingGrammar = RecoEng.Grammars.Where(x => x.Name == "UserNames").FirstOrDefault();
                if (ExistingGrammar != null)
                { 
                    if (RecoEng.Grammars.Contains(ExistingGrammar))
                    {
                        RecoEng.RecognizeAsyncCancel();
                        RecoEng.UnloadGrammar(ExistingGrammar);
                    }
                }
            }
            RecoEng.LoadGrammar(NextGrammar);
            File.Delete(Path.GetTempPath() + "pad2a.cfg");
        }

        /// <summary>
        /// Rebuilds the "UserNames" grammar from the flight data. It picks a flight plan, collects
        /// names of places the pilot may say, filters them, and adds them as an "InlineWords" rule.
        /// The call sign and procedure rules are added too, and the result is compiled and loaded.
        /// The flag is always cleared in finally, even when an exception is logged.
        /// </summary>
        public async Task AddUserNames(int PathWidthNM)
        {
            if (inAddUserNames || RecoEng == null) { return; }
            try
            {
                // While connected, it returns until the user aircraft exists, since its position
                // is needed below.
                if (P2ASIM.IsConnected && DataMgr.userAcft == null) { return; }
                inAddUserNames = true;
                FltPlan fltPlan = null;
                // The ATC plan is used only when its display route has more than one point. In
                // every other case the GPS plan is used, which may itself be null.
                if (DataMgr.ATCFltPlan != null)
                {
                    if (DataMgr.ATCFltPlan.DisplayRoute != null)
                    {
                        if (DataMgr.ATCFltPlan.DisplayRoute.Count > 1)
                        {
                            fltPlan = DataMgr.ATCFltPlan;
                        }
                        else
                        {
                            fltPlan = DataMgr.GPSFltPlan;
                        }
                    }
                    else
                    {
                        fltPlan = DataMgr.GPSFltPlan;
                    }
                }
                else
                {
                    fltPlan = DataMgr.GPSFltPlan;
                }

                if (RecoEng.Grammars !=null)
                { 
                    Grammar ExistingGrammar = RecoEng.Grammars.Where(x => x.Name == "UserNames").FirstOrDefault();
                    if (ExistingGrammar != null)
                    { 
                        if (RecoEng.Grammars.Contains(ExistingGrammar))
                        {
                            RecoEng.RecognizeAsyncCancel();
                            RecoEng.UnloadGrammar(ExistingGrammar);
                        }
                    }
                }

                List<string> NearbyNames;
                // Without a usable plan, names are taken from a radius of 250 around the aircraft.
                // With one, the list combines names along the route within PathWidthNM, the plan's
                // procedure fixes, a radius of 100, and names at the GPS plan's departure and
                // destination airports.
                if (fltPlan == null || fltPlan.DepartureAirport == null || fltPlan.DestinationAirport == null || fltPlan.DisplayRoute.Count == 0)
                {
                    NearbyNames = DataMgr.GetNamesInRadius(DataMgr.userAcft.Position, 250);
                }
                else
                {
                    NearbyNames = fltPlan.GetNamesAlongPath(PathWidthNM);
                    NearbyNames.AddRange(fltPlan.GetProcedureFixNames());
                    NearbyNames.AddRange(DataMgr.GetNamesInRadius(DataMgr.userAcft.Position, 100));
                    NearbyNames.AddRange(DataMgr.GetAptNamesAndLocs(DataMgr.GPSFltPlan.DepartureAirport));
                    NearbyNames.AddRange(DataMgr.GetAptNamesAndLocs(DataMgr.GPSFltPlan.DestinationAirport));
                }
                if (NearbyNames.Count > 0)
                {
                    // Drops listed entries and names equal to an Alphas word (ContainsAlpha also
                    // trims). It also drops any name containing a back-spoken controller word,
                    // which keeps such words from competing with the fixed grammar phrases.
                    NearbyNames.RemoveAll(x => new[] { "", "Piaggio P-180 Avanti", "CTAF", "AI", "CU", "TMO", "AD", "QNI", "CPI", "QHA", "QMO" }.Contains(x));
                    NearbyNames.RemoveAll(ContainsSuffixes);
                    NearbyNames.RemoveAll(ContainsAlpha);
                    List<string> BackSpokenNames = new List<string>() { "ctrl", "Holding", "radio", "unicom", "tower", "ground", "clearance", "ready", "goodbye", "approach", "center", "departure" };
                    NearbyNames.RemoveAll(x => Helper.StringContainsOneOf(x, BackSpokenNames));
                }
                // Trimming runs after filtering, so an entry of only spaces becomes "". The loop
                // below skips empty strings for that reason.
                NearbyNames = NearbyNames
                    .Select(x => x.Trim())
                    .Distinct()
                    .ToList();
                logger.Info("NAPField Speech Recognition Grammar names : " + NearbyNames.Count.ToString());
                SrgsDocument DocOut = Helper.GrammarDocFromRESX(AppSettings.SelectedLanguage);
                if (DocOut != null)
                {
                    AddCallSignToGrammarDoc(ref DocOut);
                    if (fltPlan != null)
                    {
                        if (fltPlan.DepartureAirport != null && fltPlan.DestinationAirport != null)
                        {
                            AddAutofilledDocValues(ref DocOut);
                        }
                    }
                    if (NearbyNames != null)
                    {
                        if (NearbyNames.Count > 0)
                        {
                            if (DocOut.Rules.Contains("InlineWords"))
                            {
                                DocOut.Rules.Remove("InlineWords");
                            }
                            SrgsRule rule = new SrgsRule("InlineWords");
                            SrgsOneOf OneOfList = new SrgsOneOf();
                            foreach (string s in NearbyNames)
                            {
                                if (!string.IsNullOrEmpty(s))
                                {
                                    SrgsItem itm = new SrgsItem(s);
                                    OneOfList.Add(itm);
                                }

                            }
                            // The rule is added only if it has at least one item. With no names,
                            // the document keeps whatever "InlineWords" rule came from the
                            // resource, if it was not removed above.
                            if (OneOfList.Items.Count > 0)
                            {
                                rule.Add(OneOfList);
                                rule.Scope = SrgsRuleScope.Public;
                                DocOut.Rules.Add(rule);
                            }
                        }
                    }
                    FileStream fs = new FileStream(Path.GetTempPath() + "pad2a.cfg", FileMode.Create);
                    SrgsGrammarCompiler.Compile(DocOut, fs);
                    fs.Close();
                    Grammar NextGrammar = new Grammar(Path.GetTempPath() + "pad2a.cfg");
                    NextGrammar.Name = "UserNames";
                    RecoEng.LoadGrammar(NextGrammar);
                    File.Delete(Path.GetTempPath() + "pad2a.cfg");
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception : " + ex.ToString());
            }
            finally
            {
                logger.Info("Speech Recognition Grammar names update finished");
                inAddUserNames = false;
            }
        }

        /// <summary>
        /// Collects approach, SID and STAR names and their waypoint names for one airport.
        /// Procedures without waypoints are built or loaded synchronously first. Approaches
        /// contribute all waypoints but the last and SIDs all but the first: waypoints [A,B,C] give
        /// A,B for an approach and B,C for a SID. STARs contribute all waypoints. Null waypoints
        /// become "" and are removed. Any exception yields an empty list.
        /// </summary>
        public List<string> GetProcedureFixNames(Airport apt)
        {
            List<string> rlst = new List<string>();
            if (apt == null) { return rlst; }
            try
            {
                foreach (Approach a in apt.Approaches)
                {
                    if (a != null)
                    {
                        if (!string.IsNullOrEmpty(a.Name))
                        {
                            rlst.Add(a.Name);
                        }
                    }
                    if (a.NamedWpts.Count == 0)
                    {
                        a.Build(false).GetAwaiter().GetResult();
                    }
                    if (a.NamedWpts.Count > 0)
                    {
                        a.NamedWpts.Take(a.NamedWpts.Count - 1).ToList()
                            .ForEach(x => rlst.Add((x != null) ? x.FullName : ""));
                    }
                }
                foreach (SID s in apt.SIDs)
                {
                    rlst.Add(s.Name);
                    if (s.NamedWpts.Count == 0)
                    {
                        s.Load(true).GetAwaiter().GetResult();
                    }
                    if (s.NamedWpts.Count > 0)
                    {
                        s.NamedWpts.Skip(1).ToList()
                            .ForEach(x => rlst.Add((x != null) ? x.FullName : ""));
                    }
                }
                foreach (STAR s in apt.STARs)
                {
                    rlst.Add(s.Name);
                    if (s.NamedWpts.Count == 0)
                    {
                        s.Load(true).GetAwaiter().GetResult();
                    }
                    if (s.NamedWpts.Count > 0)
                    {
                        s.NamedWpts
                            .ForEach(x => rlst.Add((x != null) ? x.FullName : ""));
                    }
                }
                if (rlst.Count > 0)
                {
                    // Drops listed entries, names equal to an Alphas word (as is or trimmed),
                    // names containing ">", and empty strings.
                    rlst.RemoveAll(x => new[] { "", "Piaggio P-180 Avanti", "CTAF", "AI", "CU", "TMO", "AD", "QNI", "CPI", "QHA", "QMO" }.Contains(x));
                    rlst.RemoveAll(x => Alphas.Contains(x.ToLower()));
                    rlst.RemoveAll(x => Alphas.Contains(x.ToLower().Trim()));
                    rlst.RemoveAll(x => x.Contains(">"));
                    rlst.RemoveAll(x => string.IsNullOrEmpty(x));
                }
               
                return rlst;
            }
            catch (Exception ex)
            {
                logger.Error("GetProcedureFixNames Error : " + ex.ToString());
                return new List<string>();
            }
        }

        /// <summary>
        /// Replaces the "DepartureName" and "Transition" rules with single-item rules. An empty
        /// departure becomes the word "PREVIOUS" and an empty transition "ALL", so the rules always
        /// exist for the grammar text that refers to them. The flag blocks re-entry and is reset in
        /// finally, including after the early return when no engine exists.
        /// </summary>
        public void SetDepartureName(ref SrgsDocument GramDoc, string DepName, string TransName)
        {
            if (settingdepartuename) { return; }
            try
            {
                settingdepartuename = true;
                if (RecoEng == null) { return; }

                if (GramDoc.Rules.Contains("DepartureName"))
                {
                    GramDoc.Rules.Remove("DepartureName");
                }
                if (GramDoc.Rules.Contains("Transition"))
                {
                    GramDoc.Rules.Remove("Transition");
                }
                SrgsItem itmdn;
                if (!string.IsNullOrEmpty(DepName))
                {
                    itmdn = new SrgsItem(DepName);
                }
                else
                {
                    itmdn = new SrgsItem("PREVIOUS");
                }
                SrgsRule rule = new SrgsRule("DepartureName", itmdn) { Scope = SrgsRuleScope.Public };
                GramDoc.Rules.Add(rule);
                SrgsItem itmt;
                if (!string.IsNullOrEmpty(TransName))
                {
                    itmt = new SrgsItem(TransName);
                }
                else
                {
                    itmt = new SrgsItem("ALL");
                }
                SrgsRule rule1 = new SrgsRule("Transition", itmt) { Scope = SrgsRuleScope.Public };
                GramDoc.Rules.Add(rule1);

                return;
            }
            catch (Exception ex)
            {
                logger.Error("SetDepartureName Error : " + ex.ToString());
                return;
            }
            finally
            {
                settingdepartuename = false;
            }
        }

        /// <summary>
        /// Same pattern for arrivals: "ArrivalName" falls back to "NEXT" and "ArrTransition" to
        /// "ALL". Each rule is removed before being re-added because rule ids must be unique in the
        /// document.
        /// </summary>
        public void SetArrivalName(ref SrgsDocument GramDoc, string ArrName, string TransName)
        {
            if (settingarrivemname) { return; }
            try
            {
                settingarrivemname = true;
                if (RecoEng == null) { return; }

                if (GramDoc.Rules.Contains("ArrivalName"))
                {
                    GramDoc.Rules.Remove("ArrivalName");
                }
                SrgsItem itma;
                if (!string.IsNullOrEmpty(ArrName))
                {
                    itma = new SrgsItem(ArrName);
                }
                else
                {
                    itma = new SrgsItem("NEXT");
                }
                SrgsRule rule = new SrgsRule("ArrivalName", itma) { Scope = SrgsRuleScope.Public };
                GramDoc.Rules.Add(rule);
                if (GramDoc.Rules.Contains("ArrTransition"))
                {
                    GramDoc.Rules.Remove("ArrTransition");
                }
                SrgsItem itmt;
                if (!string.IsNullOrEmpty(TransName))
                {
                    itmt = new SrgsItem(TransName);
                }
                else
                {
                    itmt = new SrgsItem("ALL");
                }
                SrgsRule rule1 = new SrgsRule("ArrTransition", itmt) { Scope = SrgsRuleScope.Public };
                GramDoc.Rules.Add(rule1);

                return;
            }
            catch (Exception ex)
            {
                logger.Error("SetArrivalName Error : " + ex.ToString());
                return;
            }
            finally
            {
                settingarrivemname = false;
            }
        }

        /// <summary>
        /// Replaces "ApprTransition" with the approach transition name, or the word "NORMAL" when
        /// none is set.
        /// </summary>
        public void SetAPPRTransName(ref SrgsDocument GramDoc, string TransName)
        {
            if (settingapprtransname) { return; }
            try
            {
                settingapprtransname = true;
                if (RecoEng == null) { return; }

                if (GramDoc.Rules.Contains("ApprTransition"))
                {
                    GramDoc.Rules.Remove("ApprTransition");
                }
                SrgsItem itmt;
                if (!string.IsNullOrEmpty(TransName))
                {
                    itmt = new SrgsItem(TransName);
                }
                else
                {
                    itmt = new SrgsItem("NORMAL");
                }
                SrgsRule rule1 = new SrgsRule("ApprTransition", itmt) { Scope = SrgsRuleScope.Public };
                GramDoc.Rules.Add(rule1);
                return;
            }
            catch (Exception ex)
            {
                logger.Error("SetAPPRTransName Error : " + ex.ToString());
                return;
            }
            finally
            {
                settingapprtransname = false;
            }
        }

        /// <summary>
        /// Creates a new engine for the installed recognizer whose culture matches
        /// SelectedLanguage, which defaults to "en-US" when unset. If no culture matches, it lists
        /// the installed cultures to the user and returns false, leaving RecoEng as it was. If
        /// creation throws, the default recognizer is used. It returns true only when the input
        /// device could be set and the timeouts applied.
        /// </summary>
        public bool LoadRecoEngine()
        {
            try
            {
                ReadOnlyCollection<RecognizerInfo> rli = SpeechRecognitionEngine.InstalledRecognizers();
                RecognizerInfo rif = null;
                if(AppSettings.SelectedLanguage==null)
                {
                    AppSettings.SelectedLanguage = "en-US";
                }
                rif = rli.Where(x => x.Culture.Name == AppSettings.SelectedLanguage).FirstOrDefault();
                if (rif != null)
                {
                    // Assigning through the property moves the event handlers onto the new engine.
                    RecoEng = new SpeechRecognitionEngine(rif);
                    logger.Info("Speech Recognition Culture : " + rif.Culture.Name);
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("Below is a list of currently installed Recognition culture locales.");
                    foreach (RecognizerInfo i in rli)
                    {
                        sb.AppendLine(i.Culture.Name);
                    }
                    MessageBox.Show("NAPField requires a Speech Recognition engine defined with the selected culture locale.\n" +
                        "However, none is currently defined on your system. " + sb.ToString() +
                        "\nPlease choose a Voice locale from one of the above, install that locale voice on your system and\n" +
                        "then customize NAPField.cfg to that locale using Windows Notepad to edit NAPField.cfg " +
                        "in a text editor. (See Help file for further instructions on customizing NAPField.cfg.)" +
                        "\n\nFor now, NAPField has loaded the default Windows Recognition engine which has no installed PTT commands nor " +
                        "the highly improved phonetic vocabulary specially developed for NAPField.",
                        "No voice recognition currently defined", MessageBoxButton.OK);
                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.Error("Exception : " + ex.ToString());
                MessageBox.Show("Failed to load speech recognition engine, please see logs..." + ex.Message +
                    "\nNAPField will now load the default Windows Recognition engine.", "No voice recognition available", MessageBoxButton.OK);
                RecoEng = new SpeechRecognitionEngine();
            }
            if (RecoEng == null)
            {
                MessageBoxResult result = MessageBox.Show("P2A is not able to put a Recognition Engine onto your system.\n" +
                    "This could be due to a failed OS install, rights issue, or unknown runtime error.\n" +
                    "Please submit a bug report to https://support.example", "No voice recognition engine installed!", MessageBoxButton.OK);
                throw new Exception("No Recognition Engine!", new Exception("Please add these to code!"));
            }
            if (SetRecoEngineInputDevice())
            {
                LoadRecoEngineSettings();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Points the engine at the default microphone, but only while it is stopped. A running
        /// engine returns false without change. A failure, typically when no input device exists,
        /// is logged and shown to the user.
        /// </summary>
        public bool SetRecoEngineInputDevice()
        {
            try
            {
                
                if(RecoEng == null) { return  false; }
                if(RecoEng.AudioState == AudioState.Stopped) 
                {
                    RecoEng.SetInputToDefaultAudioDevice();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                logger.Error("Exception : " + ex.ToString());
                MessageBox.Show("NAPField is unable to find any input devices. Please make sure you have a headset or microphone connected.", "No voice recognition engine installed!", MessageBoxButton.OK);
                return false;
            }
        }

        /// <summary>
        /// Always creates a new engine before loading the grammar. Listen relies on this when it
        /// finds no grammar loaded.
        /// </summary>
        public bool LoadPilotGrammar()
        {
            if (LoadRecoEngine())
            {
                LoadGrammarIntoRecoEngine(RecoEng);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the silence timeouts in milliseconds, and only while the engine is stopped.
        /// Settings of 0 or less use defaults of 300, 200 and 500 ms; a setting of 750 gives a 0.75
        /// s end-silence timeout. RecognitionEngineInstalled is set only when the settings were
        /// applied.
        /// </summary>
        public void LoadRecoEngineSettings()
        {
            if(RecoEng != null)            
            {
                if (RecoEng.AudioState == AudioState.Stopped)
                {

                    if (AppSettings.EndSilenceTimeout > 0)
                    {
                        int i_TO = AppSettings.EndSilenceTimeout;
                        RecoEng.EndSilenceTimeout = new TimeSpan(0, 0, 0, 0, i_TO);
                    }
                    else
                    {
                        RecoEng.EndSilenceTimeout = new TimeSpan(0, 0, 0, 0, 300);
                    }

                    if (AppSettings.EndSilenceTimeoutAmbiguous > 0)
                    {
                        int i_TO1 = AppSettings.EndSilenceTimeoutAmbiguous;
                        RecoEng.EndSilenceTimeoutAmbiguous = new TimeSpan(0, 0, 0, 0, i_TO1);
                    }
                    else
                    {
                        RecoEng.EndSilenceTimeoutAmbiguous = new TimeSpan(0, 0, 0, 0, 200);
                    }

                    if (AppSettings.InitialSilenceTimeout > 0)
                    {
                        int i_TO2 = AppSettings.InitialSilenceTimeout;
                        RecoEng.InitialSilenceTimeout = new TimeSpan(0, 0, 0, 0, i_TO2);
                    }
                    else
                    {
                        RecoEng.InitialSilenceTimeout = new TimeSpan(0, 0, 0, 0, 500);
                    }

                    RecognitionEngineInstalled = true;
                }
            }
        }

        public bool RecognitionEngineInstalled = false;

        private void _recoEng_LoadGrammarCompleted(object sender, LoadGrammarCompletedEventArgs e)
        {
            if (e.Grammar.Name == "UserNames")
            {
                SpeechExchangeMgr.PublishPhrase("Please Activate COM Frequency as Named", "", SpeechExchangeEventType.PublishInfo);
            }
        }

        #endregion
        #region Languages

        /// <summary>
        /// Returns true when the lowercased key exactly equals an Alphas entry; it does no
        /// substring or suffix test.
        /// </summary>
        private bool ContainsSuffixes(string key)
        {
            return Alphas.Contains(key.ToLower());
        }

        /// <summary>
        /// Words removed from candidate grammar names. Candidates are lowercased before comparison.
        /// </summary>
        public List<string> Alphas = new List<string>()
		{ "one",     "two",    "three", "four"
		, "five",    "six",    "seven", "eight"
		, "night",   "nine",   "fife" , "niper"
		, "zero",    "aerr",   "aleph", "Bish"
		, "top",     "bop",    "esh"  , "half"
		, "quid",    "r",      "s"    , "t"
		, "dash",    "alpha",  "bravo", "charlie"
		, "delta",   "echo",   "foxtrot", "golf" };
        
        #endregion
        #region Utilities

        /// <summary>
        /// Like ContainsSuffixes but also trims the key, so " alpha " matches here and not there.
        /// </summary>
        private Boolean ContainsAlpha(String key)
        {
            return Alphas.Contains(key.ToLower().Trim());
        }

        #endregion

        /// <summary>
        /// Re-entry guards for SetDepartureName, SetArrivalName and SetAPPRTransName. Each is reset
        /// in that method's finally block.
        /// </summary>
        private bool settingdepartuename = false;
        private bool settingarrivemname = false;
        private bool settingapprtransname = false;
        System.Speech.AudioFormat.SpeechAudioFormatInfo speechaudioformat = new System.Speech.AudioFormat.SpeechAudioFormatInfo(8000, System.Speech.AudioFormat.AudioBitsPerSample.Sixteen, System.Speech.AudioFormat.AudioChannel.Mono);
        NAudio.Wave.WaveFormat audioformat = new NAudio.Wave.WaveFormat(16000, 8, 1);
        MemoryStream ms = new MemoryStream();
        /// <summary>
        /// Time of the first press in the current ATC-interrupt window. It is DateTime.MinValue
        /// when no window is open.
        /// </summary>
        private DateTime ldtlocallisteninterrupt = DateTime.MinValue;
    }

}
