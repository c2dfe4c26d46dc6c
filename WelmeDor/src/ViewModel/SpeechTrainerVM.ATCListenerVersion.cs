/*
 * A WPF view model for practising ATC radio phrases with speech recognition. The user picks a
 * controller type, then an interaction category, then a phrase type, then a phrase. Each setter
 * fills and selects the next level, and the chain ends in DecodePhrase, which fills the phrase's
 * tags to produce PhraseToSay. Practice creates an ATCListener and hooks its recognition events.
 * The push-to-talk (PTT) button then starts and stops asynchronous recognition. Results are
 * gathered by OnSpeechRecognized and OnSpeechRejected and judged in OnRecognitionCompleted. These
 * steps share atcListener, SpeechRejected, RecoAudio and RecognizedSpeechInteractions, so Practice
 * must run before the PTT handlers, which dereference atcListener.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Speech.Recognition;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using NAudio.Wave;
using P2ADataLinq.Speech;
using P2ADataLinq;
using P2ADataLinq.DataModel;
using NAudio.CoreAudioApi;
using P2ADataLinq.Data;
using System.IO;
using Keys = System.Windows.Forms.Keys;
using P2ADataLinq.P2AEnums;
using System.Diagnostics;


namespace WelmeDor.ViewModel
{
    public class SpeechTrainerVM : VMBase
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Used by onbtnListen_Clicked to speak the decoded phrase aloud.
        /// </summary>
        SpeechMgr speechMgr;
        /// <summary>
        /// Supplies the phrase list for an interaction type and phrase type when SelectedPhraseType
        /// changes.
        /// </summary>
        public GrmrDataMgr grmrDataMgr;
        #region Properties
        private string _depIcao;
        public string DepICAO
        {
            get => _depIcao;
            set
            {
                // An ordinal comparison decides whether PropertyChanged is raised; the field is
                // assigned either way.
                var changed = !string.Equals(_depIcao, value, StringComparison.Ordinal);
                _depIcao = value;
                if (changed) RaisePropertyChanged(nameof(DepICAO));
            }
        }

        private string _destIcao;
        public string DestICAO
        {
            get => _destIcao;
            set
            {
                var changed = !string.Equals(_destIcao, value, StringComparison.Ordinal);
                _destIcao = value;
                if (changed) RaisePropertyChanged(nameof(DestICAO));
            }
        }

        private List<AircraftProfile> _aircraftProfiles;
        public List<AircraftProfile> AircraftProfiles
        {
            get => _aircraftProfiles;
            set
            {
                // List<T> does not override Equals, so this is reference equality. A list cleared
                // and refilled in place counts as unchanged, which is why the cascading setters
                // below raise their notifications explicitly after Clear and AddRange.
                var changed = !Equals(AircraftProfiles, value);
                _aircraftProfiles = value;
                if (changed) RaisePropertyChanged(nameof(AircraftProfiles));
            }
        }

        /// <summary>
        /// Each entry pairs a controller type with an interaction type and a subject. It is
        /// filtered to build both the category names for a controller and the phrase types for a
        /// category.
        /// </summary>
        public List<ControllerInteractionSubject> DefinedInteractionSubjects;

        private List<string> _interactionCategoryNames;
        public List<string> SpeechInteractionCategoryNames
        {
            get => _interactionCategoryNames;
            set
            {
                var changed = !Equals(SpeechInteractionCategoryNames, value);
                _interactionCategoryNames = value;
                if (changed) RaisePropertyChanged(nameof(SpeechInteractionCategoryNames));
            }
        }

        private List<SpeechInteractionType> _interactionCategories;
        /// <summary>
        /// Read at the position that the chosen name has in SelectedInteractionCategoryNames, so
        /// the two lists are matched by index rather than by value.
        /// </summary>
        public List<SpeechInteractionType> SpeechInteractionCategories
        {
            get => _interactionCategories;
            set
            {
                var changed = !Equals(SpeechInteractionCategories, value);
                _interactionCategories = value;
                if (changed) RaisePropertyChanged(nameof(SpeechInteractionCategories));
            }
        }

        private SpeechInteractionType _selectedInteractionType;

        public SpeechInteractionType SelectedInteractionType
        {
            get => _selectedInteractionType;
            set
            {
                // SpeechInteractionType is an enum, so == compares values.
                if (_selectedInteractionType == value) return;

                _selectedInteractionType = value;
                RaisePropertyChanged(nameof(SelectedInteractionType));
            }
        }

        /// <summary>
        /// Refilled in place by the SelectedControllerType setter, so it must already hold a list
        /// before the first controller type is chosen.
        /// </summary>
        public System.Collections.Generic.List<string> SelectedInteractionCategoryNames
        {
            get { return _selectedInteractionCategoryNames; }
            set
            {
                var changed = !Equals(SelectedInteractionCategoryNames, value);
                _selectedInteractionCategoryNames = value;
                if (changed) RaisePropertyChanged(nameof(SelectedInteractionCategoryNames));
            }
        }

        private List<string> _selectedInteractionCategoryNames;

        private string _grmrInfo;
        public string GrammarInfo
        {
            get { return _grmrInfo; }
            set
            {
                var changed = !string.Equals(_grmrInfo, value, StringComparison.Ordinal);
                _grmrInfo = value;
                if (changed) RaisePropertyChanged(nameof(GrammarInfo));
            }
        }
        List<string> _controllerNames;

        public List<string> ControllerNames
        {
            get { return _controllerNames; }
            set
            {
                var changed = !Equals(ControllerNames, value);
                _controllerNames = value;
                if (changed) RaisePropertyChanged(nameof(ControllerNames));
            }
        }

        List<ATCCtlrType> _controllerTypes;

        public List<ATCCtlrType> ControllerTypes
        {
            get { return _controllerTypes; }
            set
            {
                var changed = !Equals(ControllerTypes, value);
                _controllerTypes = value;
                if (changed) RaisePropertyChanged(nameof(ControllerTypes));
            }
        }

        private string _selectedControllerName;
        public string SelectedControllerName
        {
            get { return _selectedControllerName; }
            set
            {
                var changed = !string.Equals(_selectedControllerName, value, StringComparison.Ordinal);
                _selectedControllerName = value;
                if (changed) RaisePropertyChanged(nameof(SelectedControllerName));
            }
        }

        /// <summary>
        /// Refilled in place by SetPhraseTypes rather than replaced.
        /// </summary>
        public ObservableCollection<string> PhraseTypes
        {
            get { return _phraseTypes; }
            set
            {
                var changed = !Equals(PhraseTypes, value);
                _phraseTypes = value;
                if (changed) RaisePropertyChanged(nameof(PhraseTypes));
            }
        }

        public System.Collections.Generic.List<string> Phrases
        {
            get { return _phrases; }
            set
            {
                var changed = !Equals(Phrases, value);
                _phrases = value;
                if (changed) RaisePropertyChanged(nameof(Phrases));
            }
        }

        private List<string> _phrases;
        private ObservableCollection<string> _phraseTypes;

        AircraftProfile _SelectedProfile;
        public AircraftProfile SelectedProfile
        {
            get { return _SelectedProfile; }
            set
            {
                // Besides storing the profile, this setter pushes it into CallSignMgr and the user
                // aircraft, because DecodePhrase derives the spoken call sign from it.
                if (Equals(_SelectedProfile, value)) return;
                _SelectedProfile = value;
                RaisePropertyChanged(nameof(SelectedProfile));
                CallSignMgr.currentProfile = value;
                DataMgr.userAcft.acftProfile = CallSignMgr.currentProfile;
                // Setting the text to "Practice" first makes onBtnPractice_Clicked take its start
                // branch and build a fresh listener. The phrase is then decoded again so that it
                // carries the new call sign.
                BtnPractice_Text = "Practice";
                onBtnPractice_Clicked();
                PhraseToSay = DecodePhrase(SelectedPhrase, false);
                RaisePropertyChanged(nameof(SelectedPhrase));
            }
        }
        /// <summary>
        /// Stored in AppSettings as a whole-number percentage. OnRecognitionCompleted divides it by
        /// 100f, so a value of 60 requires a result confidence of at least 0.6.
        /// </summary>
        public int MinSpeechConfidence
        {
            get { return AppSettings.MinSpeechConfidence; }
            set
            {
                if (MinSpeechConfidence == value) return;
                AppSettings.MinSpeechConfidence = value;
                RaisePropertyChanged(nameof(MinSpeechConfidence));
            }
        }


        ATCCtlrType _SelectedControllerType;
        public ATCCtlrType SelectedControllerType
        {
            get { return _SelectedControllerType; }
            set
            {
                if (_SelectedControllerType == value) return;
                _SelectedControllerType = value;
                RaisePropertyChanged(nameof(SelectedControllerType));
                // ControllerTypes and ControllerNames are parallel lists: the name at the same
                // index as the chosen type becomes SelectedControllerName.
                var index = ControllerTypes.IndexOf(_SelectedControllerType);
                SelectedControllerName = ControllerNames[index];
                SelectedInteractionCategoryNames.Clear();
                // Enum.GetName turns each matching subject's interaction type into its name, and
                // Distinct leaves one entry per category.
                SelectedInteractionCategoryNames.AddRange((from k in DefinedInteractionSubjects.Where(i => i.CtlrType == SelectedControllerType)
                                                           select Enum.GetName(typeof(SpeechInteractionType), k.InteractionType)).Distinct());
                RaisePropertyChanged(nameof(SelectedInteractionCategoryNames));
                // Clearing to null first makes the next assignment register as a change even when
                // the first category equals the previous one, so SetPhraseTypes always runs. Index
                // 0 throws if the controller type has no defined subjects.
                SelectedInteractionCategoryName = null;
                SelectedInteractionCategoryName = SelectedInteractionCategoryNames[0];

            }
        }
        string _SelectedInteractionCategoryName;
        public string SelectedInteractionCategoryName
        {
            get { return _SelectedInteractionCategoryName; }
            set
            {
                if (string.Equals(_SelectedInteractionCategoryName, value, StringComparison.Ordinal)) return;
                _SelectedInteractionCategoryName = value;
                RaisePropertyChanged(nameof(SelectedInteractionCategoryName));
                // Skips the lookup while no controller type is set, and during the reset to null
                // above.
                if ((SelectedControllerType != ATCCtlrType.None) && (!string.IsNullOrEmpty(_SelectedInteractionCategoryName)))
                {
                    // The name must be present in SelectedInteractionCategoryNames; IndexOf
                    // returns -1 otherwise, and the indexer then throws.
                    var j = SelectedInteractionCategoryNames.IndexOf(_SelectedInteractionCategoryName);
                    SelectedInteractionType = SpeechInteractionCategories[j];
                    SetPhraseTypes();
                }
            }
        }

        /// <summary>
        /// Subjects are distinct per controller type and interaction type. Index 0 throws when none
        /// are defined. The stored phrase type is cleared first, so phrases are always reloaded.
        /// </summary>
        void SetPhraseTypes()
        {
            PhraseTypes.Clear();
            PhraseTypes.AddRange((from k in DefinedInteractionSubjects.Where(i => (i.CtlrType == SelectedControllerType) && (i.InteractionType == SelectedInteractionType)) select k.Subject).Distinct());
            RaisePropertyChanged(nameof(PhraseTypes));
            _SelectedPhraseType = null;
            SelectedPhraseType = PhraseTypes[0];
        }
        string _SelectedPhraseType;
        public string SelectedPhraseType
        {
            get { return _SelectedPhraseType; }
            set
            {
                if (string.Equals(_SelectedPhraseType, value, StringComparison.Ordinal)) return;
                _SelectedPhraseType = value;
                RaisePropertyChanged(nameof(SelectedPhraseType));
                // Phrases is replaced with the list returned for the current interaction type and
                // this phrase type. The extra notification covers the case where the same list
                // instance comes back.
                Phrases = grmrDataMgr.GetPhrases(SelectedInteractionType, value);
                RaisePropertyChanged(nameof(Phrases));
                // An empty phrase list leaves SelectedPhrase as it was, so PhraseToSay keeps the
                // previous phrase.
                if (Phrases.Count > 0) SelectedPhrase = Phrases[0];
            }
        }
        string _SelectedPhrase;
        public string SelectedPhrase
        {
            get { return _SelectedPhrase; }
            set
            {
                if (string.Equals(_SelectedPhrase, value, StringComparison.Ordinal)) return;
                _SelectedPhrase = value;
                // PhraseToSay is recomputed before the notification, so bindings read the decoded
                // text together with the new selection.
                PhraseToSay = DecodePhrase(value, false);
                RaisePropertyChanged(nameof(SelectedPhrase));
            }
        }
        string _PhraseToSay;
        public string PhraseToSay
        {
            get { return _PhraseToSay; }
            set
            {
                if (string.Equals(_PhraseToSay, value, StringComparison.Ordinal)) return;
                _PhraseToSay = value;
                RaisePropertyChanged(nameof(PhraseToSay));
            }
        }

        #endregion
        #region Commands
        #region btnListen_Clicked
        private VMCommand _btnListen_Clicked;

        public VMCommand btnListen_Clicked
        {
            get { return _btnListen_Clicked; }
            set
            {
                if (Equals(_btnListen_Clicked, value)) return;
                _btnListen_Clicked = value;
                RaisePropertyChanged(nameof(btnListen_Clicked));
            }
        }
        public void onbtnListen_Clicked()
        {
            // Speaks the decoded text, not the raw phrase with its tags, using the copilot voice
            // from settings.
            speechMgr.SayPhrase(PhraseToSay, AppSettings.CopilotVoice);
        }
        /// <summary>
        /// Listening needs a selected phrase; PhraseToSay is derived from it.
        /// </summary>
        public bool CanClick_btnListen() { return !string.IsNullOrEmpty(_SelectedPhrase); }
        #endregion
        #region btnPractice_Clicked
        private VMCommand _btnPractice_Clicked;

        public VMCommand btnPractice_Clicked
        {
            get { return _btnPractice_Clicked; }
            set
            {
                if (Equals(_btnPractice_Clicked, value)) return;
                _btnPractice_Clicked = value;
                RaisePropertyChanged(nameof(btnPractice_Clicked));
            }
        }


        string _btnPractice_Text;
        public string BtnPractice_Text
        {
            get { return _btnPractice_Text; }
            set
            {
                if (string.Equals(_btnPractice_Text, value, StringComparison.Ordinal)) return;
                _btnPractice_Text = value;
                // btnPTT_Enabled is computed from this text, so its notification is raised here to
                // keep the PTT button in step.
                RaisePropertyChanged(nameof(btnPTT_Enabled));
                RaisePropertyChanged(nameof(BtnPractice_Text));
            }
        }
        string _lblRecognizedSpeech;
        public string lblRecognizedSpeech
        {
            get { return _lblRecognizedSpeech; }
            set
            {
                if (string.Equals(_lblRecognizedSpeech, value, StringComparison.Ordinal)) return;
                _lblRecognizedSpeech = value;
                RaisePropertyChanged(nameof(lblRecognizedSpeech));
            }
        }

        /// <summary>
        /// The button text doubles as session state. "Practice" means idle, so a click builds a
        /// listener and subscribes to it. "Practicing" means active, so a click unsubscribes and
        /// drops the listener.
        /// </summary>
        public void onBtnPractice_Clicked()
        {

            if (BtnPractice_Text == "Practice")
            {
                atcListener = new ATCListener();
                atcListener.Init();
                // A session starts only when the listener loaded at least one grammar. Otherwise
                // nothing is hooked and the text stays "Practice", which keeps PTT disabled.
                if (atcListener.RecoEng.Grammars.Count > 0)
                {
                    lblRecognizedSpeech = "";
                    StringBuilder grmrInfo = new StringBuilder();
                    // The default multimedia capture device is looked up only to report its name
                    // in the setup information.
                    var devEnum = new MMDeviceEnumerator();
                    devEnum.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                    var device = devEnum.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia);
                    grmrInfo.AppendLine("Active Default Input Device: " + device.FriendlyName);
                    grmrInfo.AppendLine("Reco Engine Name: " + atcListener.RecoEng.RecognizerInfo.Name);
                    grmrInfo.AppendLine("Reco Engine Description: " + atcListener.RecoEng.RecognizerInfo.Description);
                    grmrInfo.AppendLine("Language: " + atcListener.RecoEng.RecognizerInfo.Culture.DisplayName);
                    if (atcListener.RecoEng.Grammars.Count > 0)
                    {
                        grmrInfo.AppendLine("Grammar: " + atcListener.RecoEng.Grammars[0].Name);
                        grmrInfo.AppendLine("Grammar Loaded: " + atcListener.RecoEng.Grammars[0].Loaded.ToString());
                    }
                    // GrammarInfo is assigned before the timestamp is appended, so only the log
                    // entry carries the time.
                    GrammarInfo = grmrInfo.ToString();
                    // These three handlers form the recognition pipeline. They are removed in the
                    // else branch before the listener reference is dropped.
                    atcListener.RecoEng.SpeechRecognized += OnSpeechRecognized;
                    atcListener.RecoEng.SpeechRecognitionRejected += OnSpeechRejected;
                    atcListener.RecoEng.RecognizeCompleted += OnRecognitionCompleted;
                    grmrInfo.AppendLine(DateTime.Now.ToString());
                    Log.Info(grmrInfo.ToString());
                    BtnPractice_Text = "Practicing";
                }

            }
            else
            {

                // Unsubscribing first stops events from the old engine reaching this view model
                // once a new listener is created.
                atcListener.RecoEng.SpeechRecognized -= OnSpeechRecognized;
                atcListener.RecoEng.SpeechRecognitionRejected -= OnSpeechRejected;
                atcListener.RecoEng.RecognizeCompleted -= OnRecognitionCompleted;
                atcListener = null;
                BtnPractice_Text = "Practice";
            }
        }

        public bool CanClick_btnPractice() { return true; }

        #endregion
        #region btnReplay_Clicked
        private VMCommand _btnReplay_Clicked;

        public VMCommand btnReplay_Clicked
        {
            get { return _btnReplay_Clicked; }
            set
            {
                if (Equals(_btnReplay_Clicked, value)) return;
                _btnReplay_Clicked = value;
                RaisePropertyChanged(nameof(btnReplay_Clicked));
            }
        }
        public void onBtnReplay_clicked()
        {
            // The last recognized or rejected audio is written as a WAV stream into memory and
            // played back; CanClick_btnReplay keeps this from running without audio.
            MemoryStream wavestream = new MemoryStream();
            RecoAudio.WriteToWaveStream(wavestream);
            PlayWaveStream(wavestream);

        }
        public bool CanClick_btnReplay() { return (RecoAudio != null); }
        #endregion
        #region btnGrmrInfo_Clicked
        private VMCommand _btnGrmrInfo_Clicked;

        public VMCommand btnGrmrInfo_Clicked
        {
            get { return _btnGrmrInfo_Clicked; }
            set
            {
                if (Equals(_btnGrmrInfo_Clicked, value)) return;
                _btnGrmrInfo_Clicked = value;
                RaisePropertyChanged(nameof(btnGrmrInfo_Clicked));
            }
        }
        public void onBtnGrmrInfo_Clicked()
        {
            MessageBox.Show(GrammarInfo, "Speech Setup Information", MessageBoxButton.OK);

        }
        public bool CanClick_btnGrmrInfo() { return (!string.IsNullOrEmpty(GrammarInfo)); }
        #endregion
        #region btnPTT_Pressed
        /// <summary>
        /// PTT is enabled only while a practice session is active.
        /// </summary>
        public bool btnPTT_Enabled
        {
            get { return (BtnPractice_Text == "Practicing"); }

        }

        private VMCommand _btnPTT_Pressed;

        public VMCommand btnPTT_Pressed
        {
            get { return _btnPTT_Pressed; }
            set
            {
                if (Equals(_btnPTT_Pressed, value)) return;
                _btnPTT_Pressed = value;
                RaisePropertyChanged(nameof(btnPTT_Pressed));
            }
        }
        VMCommandT _PTTBtnPressedCommand;
        public VMCommandT PTTBtnPressedCommand
        {
            get { return _PTTBtnPressedCommand; }
            set
            {
                if (Equals(_PTTBtnPressedCommand, value)) return;
                _PTTBtnPressedCommand = value;
                RaisePropertyChanged(nameof(PTTBtnPressedCommand));
            }
        }
        private ClickMode _PTTBtnClickMode;
        public ClickMode PTTBtnClickMode
        {
            get => _PTTBtnClickMode;
            set
            {
                if (_PTTBtnClickMode == value)
                {
                    return;
                }
                _PTTBtnClickMode = value;
                RaisePropertyChanged(nameof(PTTBtnClickMode));
            }
        }

        /// <summary>
        /// The command parameter is a bool: true on press, false on release. While the button is
        /// held, the click mode is Release, and it returns to Press afterwards, so one button
        /// drives both start and stop. A press clears the previous attempt's results, rejection
        /// flag, label and audio before listening.
        /// </summary>
        private void PTTBtnPressed(object param)
        {
            bool pressed = (bool)param;
            if (pressed)
            {
                PTTBtnClickMode = ClickMode.Release;
                atcListener.RecognizedSpeechInteractions.Clear();
                SpeechRejected = false;
                lblRecognizedSpeech = "";
                RecoAudio = null;
                Listen();
            }
            else
            {
                StopListening();
                PTTBtnClickMode = ClickMode.Press;
            }
        }

        #endregion
        #region btnPTT_Released
        private VMCommand _btnPTT_Released;

        public VMCommand btnPTT_Released
        {
            get { return _btnPTT_Released; }
            set
            {
                if (Equals(_btnPTT_Released, value)) return;
                _btnPTT_Released = value;
                RaisePropertyChanged(nameof(btnPTT_Released));
            }
        }
        public void onPTT_Released()
        {
            StopListening();
        }
        public bool CanRelease_btnPTT() { return (BtnPractice_Text == "Practicing"); }
        #endregion
        #endregion

        #region pTTToggled
        #region locals
        internal ATCListener atcListener;

        bool Listening = false;
        bool SpeechRejected = false;
        List<SpeechInteraction> RecognizedSpeechInteractions;
        RecognizedAudio RecoAudio;

        #endregion
        /// <summary>
        /// Recognition starts only when the engine's audio state is Stopped. A press while the
        /// engine is still running just sets Listening.
        /// </summary>
        private void Listen()
        {
            if (atcListener.RecoEng != null)
            {
                Listening = true;
                if (atcListener.RecoEng.AudioState == AudioState.Stopped)
                {
                    // This is the view model's own list, which OnSpeechRecognized fills and
                    // HandleRecognizedSpeech reads; it is separate from the listener's list
                    // cleared in PTTBtnPressed.
                    RecognizedSpeechInteractions.Clear();
                    if (atcListener.RecoEng.AudioState == AudioState.Stopped)
                    {
                        // The input device is applied before each start. RecognizeMode.Multiple
                        // keeps recognizing until RecognizeAsyncStop is called.
                        atcListener.SetRecoEngineInputDevice();
                        atcListener.RecoEng.RecognizeAsync(RecognizeMode.Multiple);

                    }
                    Log.Info("Speech Recognition Started in SpeechTrainer");
                }
            }
        }
        /// <summary>
        /// The stop request is sent only when a Listen call set the flag and the engine still
        /// exists. After stopping, the engine raises RecognizeCompleted, and OnRecognitionCompleted
        /// judges the attempt.
        /// </summary>
        private void StopListening()
        {
            if ((Listening == true) && (atcListener.RecoEng != null))
            {
                Task.Delay(200);
                atcListener.RecoEng.RecognizeAsyncStop();
            }
            Listening = false;
        }

        /// <summary>
        /// Keeps the rejected audio for Replay and sets SpeechRejected. OnRecognitionCompleted and
        /// the Handle methods then show a rejection message instead of the generic one.
        /// </summary>
        internal void OnSpeechRejected(object sender, SpeechRecognitionRejectedEventArgs e)
        {
            if (e.Result != null)
            {
                RecoAudio = e.Result.Audio;
            }

            SpeechRejected = true;
            lblRecognizedSpeech = "Speech not Recognized.   You may need to delay speaking after pressing the PTT button.";
            if (e.Result.Audio != null)
            {
                lblRecognizedSpeech += "Try pressing the Replay button to listen to your speech. ";
            }
            Log.Info("SpeechTrainer Speech Not Recognized:" + e.Result.Text);
        }

        /// <summary>
        /// Each recognized utterance in the session is captured as a SpeechInteraction and kept for
        /// merging. If its construction throws, the exception is discarded and that utterance is
        /// not added, but its audio is still kept for Replay.
        /// </summary>
        internal void OnSpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {
            var result = e.Result;
            RecoAudio = e.Result.Audio;
            try
            {
                SpeechInteraction speechInteraction = new SpeechInteraction(result);
                RecognizedSpeechInteractions.Add(speechInteraction);
                Log.Info("Recognized Speech: " + result.Text);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Three outcomes. With MinSpeechConfidence 70, a final result with text at confidence 0.8
        /// goes to HandleRecognizedSpeech, while one at 0.65 is treated as garbled. No result or no
        /// text shows a generic message, unless a rejection message is already on the label.
        /// </summary>
        internal void OnRecognitionCompleted(object sender, RecognizeCompletedEventArgs e)
        {
            if ((e.Result != null) && !string.IsNullOrEmpty(e.Result.Text) && (e.Result.Confidence >= AppSettings.MinSpeechConfidence / 100f))
            {
                HandleRecognizedSpeech();

            }
            else if ((e.Result != null) && !string.IsNullOrEmpty(e.Result.Text))
            {
                // The flag is set just before the call because HandleGarbledSpeech only writes its
                // message while the flag is true.
                this.SpeechRejected = true;
                HandleGarbledSpeech(e.Result.Text);

            }

            else
            {
                if (!this.SpeechRejected)
                {
                    this.lblRecognizedSpeech = "Speech not Recognized.";
                }
            }
        }
        /// <summary>
        /// Shows the heard text with replay advice and resets SpeechRejected for the next attempt.
        /// It does nothing when the flag is false.
        /// </summary>
        public void HandleGarbledSpeech(string text)
        {

            Log.Info("Handle Garbled Speech Started in SpeechTrainer");
            if (SpeechRejected)
            {
                SpeechRejected = false;
                lblRecognizedSpeech = "Speech Heard but not Recognized. \n\n" + text + "\n\nTry pressing the Replay button to listen to your speech.\n You may need to delay speaking for a half second after pressing the PTT button.";
                return;
            }

        }

        /// <summary>
        /// Merges every interaction gathered in the session into one pilotSpeech. It takes the
        /// first non-empty call sign and the union of interaction types, where Except prevents
        /// duplicates. Each text is appended as a space, the text and "; ", and all subjects are
        /// concatenated. An earlier rejection in the same session takes precedence: the flag is
        /// reset and only the replay advice is shown.
        /// </summary>
        public void HandleRecognizedSpeech()
        {
            Log.Info("Handle Recognized Speech Started in SpeechTrainer");
            SpeechInteraction pilotSpeech = new SpeechInteraction();
            StringBuilder recoSpeech = new StringBuilder();
            if (SpeechRejected)
            {
                SpeechRejected = false;
                lblRecognizedSpeech = "Speech not Recognized.  Try pressing the Replay button to listen to your speech.";
                return;
            }
            foreach (var i in RecognizedSpeechInteractions)
            {
                if (string.IsNullOrEmpty(pilotSpeech.CallSign)) pilotSpeech.CallSign = i.CallSign;
                pilotSpeech.InteractionTypes.AddRange(i.InteractionTypes.Except(pilotSpeech.InteractionTypes));
                pilotSpeech.FullText = pilotSpeech.FullText + " " + i.FullText + "; ";
                pilotSpeech.Subjects.AddRange(i.Subjects);
            }
            // When no interaction type was recognized, the subjects decide. FromAirLocation
            // together with ToAirLocation, CurrentAltitude or ZuluTime is classified as a VFR
            // position report. The label still shows only the merged text.
            if (pilotSpeech.InteractionTypes.Count == 0)
            {
                var subjectNames = pilotSpeech.GetSubjectNames().Distinct().ToList<string>();
                if (subjectNames.Contains("FromAirLocation") && (subjectNames.Contains("ToAirLocation") || subjectNames.Contains("CurrentAltitude") || subjectNames.Contains("ZuluTime")))
                {
                    pilotSpeech.Subjects.Add(new PhraseSubject("VFRPositionReport", ""));
                    pilotSpeech.InteractionTypes.Add(SpeechInteractionType.VFRPositionReport);
                }
            }
            recoSpeech.AppendLine(pilotSpeech.FullText);
            lblRecognizedSpeech = recoSpeech.ToString();
        }



        /// <summary>
        /// Rewinds first because writing the WAV leaves the stream position at its end. Playback
        /// starts asynchronously and the method returns immediately.
        /// </summary>
        private void PlayWaveStream(MemoryStream WaveStrm)
        {
            WaveStrm.Seek(0, System.IO.SeekOrigin.Begin);
            WaveFileReader wavReader = new WaveFileReader(WaveStrm);

            WaveOutEvent wo = new WaveOutEvent();
            // SoundMgr's index is one higher than WaveOutEvent's device numbering, in which -1 is
            // the default device. Index 0 maps to -1 and index 3 to 2. When the index is not below
            // the DirectSound device count, the player keeps its own default.
            if (SoundMgr.SoundOutputDeviceIndex < DirectSoundOut.Devices.Count())
            {
                wo.DeviceNumber = Math.Max(SoundMgr.SoundOutputDeviceIndex - 1, -1);
            }
            wo.Volume = 1.0f;
            wo.Init(wavReader);
            wo.Play();
        }
        private VMCommand _btnTrain_Clicked;

        public VMCommand btnTrain_Clicked
        {
            get { return _btnTrain_Clicked; }
            set
            {
                if (Equals(_btnTrain_Clicked, value)) return;
                _btnTrain_Clicked = value;
                RaisePropertyChanged(nameof(btnTrain_Clicked));
            }
        }
        /// <summary>
        /// Ends practice by resetting the button text and disposing and clearing the recognition
        /// engine before launching the external trainer from the executable's folder. With RecoEng
        /// null, Listen does nothing until Practice builds a new listener. A failure to start is
        /// shown to the user and logged.
        /// </summary>
        public void onBtnTrain_Clicked()
        {
            BtnPractice_Text = "Practice";
            if (atcListener != null && atcListener.RecoEng != null)
            {
                atcListener.RecoEng.Dispose();
                atcListener.RecoEng = null;
            }
            try
            {
                var process = Process.Start(Helper.ExecutablePath + "\\P2ALanguageTrainer.exe");
                process.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to start Windows Speech Trainer." + ex.ToString(), "Speech Trainer Error", MessageBoxButton.OK);
                Log.Error("Unable to start Windows Speech Trainer." + ex.ToString());
            }
        }
        public bool CanClick_btnTrain() { return true; }
        #endregion

        #region DecodePhrase
        /// <summary>
        /// Replaces each known tag token with a spoken value, turns commas and periods into spaces,
        /// and makes sure the call sign is said. With spoken call sign "November One Two",
        /// "&lt;CallSign&gt; ready for taxi" is returned as "November One Two ready for taxi".
        /// "Request taxi" becomes "Request taxi, November One Two". Empty or null input returns an
        /// empty string without touching the airports or the call sign.
        /// </summary>
        private string DecodePhrase(string tPhrase, bool ExplodeRunways = true)
        {
            if (string.IsNullOrEmpty(tPhrase))
            {
                return "";
            }
            // The source of the query, tPhrase.Split, is evaluated here, so the token list comes
            // from the original phrase even though tPhrase is reassigned in the loop. A token
            // matches a case only if it is exactly the tag, so a token such as "<CallSign>," falls
            // to default and stays unreplaced.
            var tags = from w in tPhrase.Split(' ')
                       where (w.Trim().Length > 0) && w.Trim().First<char>() == '<'
                       select w;
            // Both airports are looked up from the current ICAO properties on every call; the
            // airport, runway and nearest-airport tags read them.
            Airport depAirport = DataMgr.GetAirport(DepICAO);
            Airport destAirport = DataMgr.GetAirport(DestICAO);


            // The call sign is rebuilt from the selected profile before SpokenCallSign is read.
            CallSignMgr.InitCallSign(SelectedProfile);
            string sCallSign = CallSignMgr.SpokenCallSign;
            foreach (var t in tags)
            {
                switch (t ?? "") //?? used to handle possible nulls
                {
                    case "<CallSign>":
                        // Replace substitutes every occurrence, so a tag repeated in the phrase is
                        // filled on its first match and later matches change nothing.
                        tPhrase = tPhrase.Replace("<CallSign>", sCallSign);
                        break;
                    case "<SquawkCode>":
                        // Tags without live data get fixed sample values.
                        tPhrase = tPhrase.Replace("<SquawkCode>", " Four four three three ");
                        break;
                    case "<ATCFrequency>":
                        tPhrase = tPhrase.Replace("<ATCFrequency>", " One Two Three Point Four Five ");
                        break;
                    case "<gATCController>":
                        tPhrase = tPhrase.Replace("<gATCController>", " Departure ");
                        break;
                    case "<ATCController>":
                        // Uses the spoken form of the selected controller type, or " Tower " when
                        // none is selected.
                        if (SelectedControllerType != ATCCtlrType.None)
                        {
                            var ctlrType = SpeechGenerator.SpokenATCControllerType(SelectedControllerType);
                            tPhrase = tPhrase.Replace("<ATCController>", ctlrType);
                        }
                        else
                            tPhrase = tPhrase.Replace("<ATCController>", " Tower ");
                        break;

                    case "<TaxiRoute>":
                        tPhrase = tPhrase.Replace("<TaxiRoute>", " Alpha Golf Lima ");
                        break;
                    case "<HoldShortRunways>":
                        tPhrase = tPhrase.Replace("<HoldShortRunways>", " One Seven Left and Runway Onc Seven Right ");
                        break;
                    case "<AssignedHeading>":
                        tPhrase = tPhrase.Replace("<AssignedHeading>", " One Three Zero ");
                        break;
                    case "<DepartureICAO>":
                        tPhrase = tPhrase.Replace("<DepartureICAO>", depAirport.SpokenIcaoCode);
                        break;
                    case "<DestinationICAO>":
                        tPhrase = tPhrase.Replace("<DestinationICAO>", destAirport.SpokenIcaoCode);
                        break;
                    case "<NearestAirportName>":
                        // Uses the airport nearest the aircraft's position when one is known, and
                        // otherwise the destination's name.
                        if ((DataMgr.userAcft != null) && (DataMgr.userAcft.Position != null) && (!DataMgr.userAcft.Position.IsEmpty))
                        {
                            var nearestAirport = DataMgr.GetNearestAirport(DataMgr.userAcft.Position);
                            tPhrase = tPhrase.Replace("<NearestAirportName>", " " + nearestAirport.Name + " ");
                        }
                        else
                        {
                            tPhrase = tPhrase.Replace("<NearestAirportName>", " " + destAirport.Name + " ");
                        }
                        break;
                    case "<CurrentZuluTime>":
                        // The current UTC time of day is passed in TimeSpan string form, for
                        // example "14:05:09.1234567", to be rendered phonetically.
                        var utcTime = DateTime.Now;
                        utcTime = utcTime.ToUniversalTime();
                        var timeOfDay = utcTime.TimeOfDay;
                        var spokenCurrentTime = SpeechGenerator.GenerateTimePhonetic(timeOfDay.ToString(),true);
                        tPhrase = tPhrase.Replace("<CurrentZuluTime>",spokenCurrentTime);
                        break;
                    case "<Runway>":
                        // The check is case-insensitive across the phrase, apart from the tag itself, and avoids saying
                        // "Runway" twice. First() requires the destination to have at least one
                        // runway.
                        if (!tPhrase.Replace("<Runway>", "").ToLower().Contains("runway"))
                            tPhrase = tPhrase.Replace("<Runway>", " Runway " + destAirport.Runways.First().SpokenName);
                        else
                            tPhrase = tPhrase.Replace("<Runway>", " " + destAirport.Runways.First().SpokenName);
                        break;
                    case "<ActiveCrossRunway>":
                        tPhrase = tPhrase.Replace("<ActiveCrossRunway>", " Two Five Right ");
                        break;
                    case "<ActiveDepartureRunway>":
                        // When the airport has no runways this tag is left in the phrase, and the
                        // leftover '<' later triggers the "You can say:" prefix.
                        if ((depAirport.Runways != null) && (depAirport.Runways.Count > 0))
                        {
                            tPhrase = tPhrase.Replace("<ActiveDepartureRunway>", depAirport.Runways.First().SpokenName);
                        }
                        break;
                    case "<ActiveDestinationRunway>":
                        if ((destAirport.Runways != null) && (destAirport.Runways.Count > 0))
                        {
                            tPhrase = tPhrase.Replace("<ActiveDestinationRunway>", destAirport.Runways.First().SpokenName);
                        }
                        break;
                    case "<CruiseAltitude>":
                        tPhrase = tPhrase.Replace("<CruiseAltitude>", " Flight Level Two Three Zero ");
                        break;
                    case "<CurrentAltitude>":
                        tPhrase = tPhrase.Replace("<CurrentAltitude>", " One Three Thousand Feet ");
                        break;
                    case "<AssignedAltitude>":
                        tPhrase = tPhrase.Replace("<AssignedAltitude>", " Flight Level Three Two Zero ");
                        break;
                    default:
                        break;
                }

            }

            // Stripping punctuation after substitution also removes commas and periods from the
            // inserted values.
            tPhrase = tPhrase.Replace(",", " ").Replace(".", " ");


            string displayPhrase = "";
            // A remaining '<' means an unrecognized tag survived, so the phrase is offered as a
            // template rather than an exact line to say.
            if (tPhrase.Contains('<'))
            {
                displayPhrase = "You can say: " + tPhrase;
            }
            else
            {
                displayPhrase = tPhrase;
            }
            // The call sign is appended only when the phrase does not already contain it, so a
            // phrase that starts with <CallSign> does not say it twice.
            if (displayPhrase.Contains(sCallSign))
            {
                return displayPhrase;
            }
            return displayPhrase + ", " + sCallSign;
        }
        #endregion


    }

}
