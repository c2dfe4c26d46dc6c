/*
 * Backs a speech practice window with a chain of selections, a recognition session and an
 * audio-log review. Choosing a controller type fills the interaction categories and selects the
 * first. That fills the phrase types and selects the first, which loads the phrases and selects
 * the first. Each step's setter drives the next, and DecodePhrase finally turns the chosen phrase
 * into PhraseToSay. The Practice button creates a recognizer; the push-to-talk commands start and
 * stop it, and the recognition handlers set the label and keep the audio for Replay.
 * BtnPractice_Text doubles as the session state, since its "Practicing" value is what enables
 * push-to-talk. Review Log loads saved utterances, and the Prev, Play and Next commands step
 * through them with NAudio playback.
 */
using GMap.NET;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using NLog;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech.Recognition;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Speech.Recognition;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Media3D;
using DotNetKit.Windows.Controls;
using System.Runtime.Remoting.Messaging;
using P2ADataLinq.P2AEnums;
using static System.Collections.Specialized.BitVector32;
using System.IO.Compression;
using System.Speech.Synthesis;
using System.Windows.Media.Animation;


using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.ViewModel
{
    /// <summary>
    /// View model for the window: a selection cascade, a practice session whose state is the
    /// practice button's text, and an utterance-log player. All of these share one NAudio output.
    /// </summary>
    public class SpeechTrainerVM : VMBase
    {
        /// <summary>
        /// Created by the window's XAML: loads the phrase data (controllers and their interaction
        /// subjects, grammar phrases, profiles, the plan's airports) and creates the buttons' commands.
        /// </summary>
        public SpeechTrainerVM()
        {
            // Only the Listen command uses this manager, to speak PhraseToSay in the copilot
            // voice.
            speechMgr = new SpeechMgr(ComChannelMgr.ActiveChannel);
            // Supplies the phrase list for an interaction type and subject each time
            // SelectedPhraseType changes.
            grmrDataMgr = new GrmrDataMgr();
            // The controller rules are set up at connect; before one, they are set up here, as the
            // main window's connect does.
            if (ATCMgr.ControllerInteractionSubjects.Count == 0)
                ATCMgr.SetUpControllerRules();
            DefinedInteractionSubjects = ATCMgr.ControllerInteractionSubjects;
            // Distinct keeps the first-seen order, and ControllerNames is projected from this same
            // list. A type at position 1 therefore has its name at ControllerNames[1], which the
            // SelectedControllerType setter relies on.
            ControllerTypes = DefinedInteractionSubjects.Select(i => i.CtlrType).Distinct().ToList();
            ControllerNames = ControllerTypes.Select(t => Enum.GetName(typeof(ATCCtlrType), t)).ToList();
            // Created empty once because the SelectedControllerType setter clears and refills this
            // list in place instead of replacing it.
            SelectedInteractionCategoryNames = new List<string>();
            PhraseTypes = new ObservableCollection<string>();
            RecognizedSpeechInteractions = new List<SpeechInteraction>();
            AircraftProfiles = AircraftProfileMgr.Profiles;
            // Null when there is no GPS flight plan; DecodePhrase looks both codes up on every
            // call.
            DepICAO = DataMgr.GPSFltPlan?.DepartureAirportICAO;
            DestICAO = DataMgr.GPSFltPlan?.DestinationAirportICAO;
            // "Practice" is the idle state. The same literal is compared in onBtnPractice_Clicked,
            // btnPTT_Enabled and CanRelease_btnPTT, so all of them must stay in step.
            BtnPractice_Text = "Practice";
            PTTBtnClickMode = ClickMode.Press;

            // Each command pairs a handler with the method that decides whether its button is
            // enabled.
            btnListen_Clicked = new VMCommand(onbtnListen_Clicked, CanClick_btnListen);
            btnPractice_Clicked = new VMCommand(onBtnPractice_Clicked, CanClick_btnPractice);
            btnReplay_Clicked = new VMCommand(onBtnReplay_clicked, CanClick_btnReplay);
            btnGrmrInfo_Clicked = new VMCommand(onBtnGrmrInfo_Clicked, CanClick_btnGrmrInfo);
            // Both press commands end in PTTBtnPressed. This one always passes true;
            // PTTBtnPressedCommand passes its command parameter, which PTTBtnPressed casts to
            // bool.
            btnPTT_Pressed = new VMCommand(() => PTTBtnPressed(true), CanRelease_btnPTT);
            PTTBtnPressedCommand = new VMCommandT(PTTBtnPressed, CanRelease_btnPTT);
            btnPTT_Released = new VMCommand(onPTT_Released, CanRelease_btnPTT);
            btnTrain_Clicked = new VMCommand(onBtnTrain_Clicked, CanClick_btnTrain);
            vmBtnReviewLog_Click = new VMCommand(onBtnReviewLog_Click, CanClick_btnReviewLog);
            vmBtnPrevAudioLog_Click = new VMCommand(onBtnPrevAudioLog_Click, CanClick_BtnPrevAudioLog);
            vmBtnPlayAudioLog_Click = new VMCommand(onBtnPlayAudioLog_Click, CanClick_BtnPlayAudioLog);
            vmBtnNextAudioLog_Click = new VMCommand(onBtnNextAudioLog_Click, CanClick_BtnNextAudioLog);

            // The profile setter runs while _SelectedPhrase is still null, so DecodePhrase returns
            // "" and PhraseToSay starts empty. The setter also writes the profile into CallSignMgr
            // and the user aircraft.
            SelectedProfile = AircraftProfileMgr.CurrentAcftProfile;
            // Starts the cascade that ends with a phrase selected and decoded. With no controller
            // subjects the list is empty and every selection stays unset.
            if (ControllerTypes.Count > 0) SelectedControllerType = ControllerTypes[0];
        }

        #region Properties

        SpeechMgr speechMgr;
        public GrmrDataMgr grmrDataMgr;

        private string _DepICAO;

        public string DepICAO
        {
            get { return _DepICAO; }
            set
            {
                // The ordinal compare skips the notification when the value is unchanged, and
                // treats two nulls as equal.
                if (string.Equals(_DepICAO, value, StringComparison.Ordinal))
                    return;
                _DepICAO = value;
                RaisePropertyChanged("DepICAO");
            }
        }

        private string _DestICAO;

        public string DestICAO
        {
            get { return _DestICAO; }
            set
            {
                if (string.Equals(_DestICAO, value, StringComparison.Ordinal))
                    return;
                _DestICAO = value;
                RaisePropertyChanged("DestICAO");
            }
        }
        private List<AircraftProfile> _AircraftProfiles;

        public List<AircraftProfile> AircraftProfiles
        {
            get
            {
                return _AircraftProfiles;
            }
            set
            {
                // List does not override Equals, so this is a reference compare. Assigning a
                // different list with the same items still replaces the field and notifies.
                if (Object.Equals(AircraftProfiles, value))
                {
                    return;
                }
                _AircraftProfiles = value;
                RaisePropertyChanged("AircraftProfiles");
            }
        }
        private List<string> _SpeechInteractionCategoryNames;

        public List<string> SpeechInteractionCategoryNames
        {
            get
            {
                return _SpeechInteractionCategoryNames;
            }
            set
            {
                if (Object.Equals(SpeechInteractionCategoryNames, value))
                {
                    return;
                }
                _SpeechInteractionCategoryNames = value;
                RaisePropertyChanged("SpeechInteractionCategoryNames");
            }
        }

        private List<SpeechInteractionType> _SpeechInteractionCategories;

        public List<SpeechInteractionType> SpeechInteractionCategories
        {
            get
            {
                return _SpeechInteractionCategories;
            }
            set
            {
                if (Object.Equals(SpeechInteractionCategories, value))
                {
                    return;
                }
                _SpeechInteractionCategories = value;
                RaisePropertyChanged("SpeechInteractionCategories");
            }
        }

        private SpeechInteractionType _SelectedInteractionType;

        /// <summary>
        /// Set only by the SelectedInteractionCategoryName setter, by index into
        /// SpeechInteractionCategories.
        /// </summary>
        public SpeechInteractionType SelectedInteractionType
        {
            get
            {
                return _SelectedInteractionType;
            }
            set
            {
                if (_SelectedInteractionType == value)
                    return;
                _SelectedInteractionType = value;
                RaisePropertyChanged("SelectedInteractionType");
            }
        }

        private List<string> _SelectedInteractionCategoryNames;

        /// <summary>
        /// Kept parallel to SpeechInteractionCategories. Both are built from the same filtered
        /// subjects in the same order, one as enum values and one as their names.
        /// </summary>
        public List<string> SelectedInteractionCategoryNames
        {
            get
            {
                return _SelectedInteractionCategoryNames;
            }
            set
            {
                if (Object.Equals(SelectedInteractionCategoryNames, value))
                {
                    return;
                }
                _SelectedInteractionCategoryNames = value;
                RaisePropertyChanged("SelectedInteractionCategoryNames");
            }
        }

        private string _GrammarInfo;

        public string GrammarInfo
        {
            get
            {
                return _GrammarInfo;
            }
            set
            {
                if (string.Equals(_GrammarInfo, value, StringComparison.Ordinal))
                    return;
                _GrammarInfo = value;
                RaisePropertyChanged("GrammarInfo");
            }
        }

        private List<string> _ControllerNames;

        public List<string> ControllerNames
        {
            get
            {
                return _ControllerNames;
            }
            set
            {
                if (Object.Equals(ControllerNames, value))
                {
                    return;
                }
                _ControllerNames = value;
                RaisePropertyChanged("ControllerNames");
            }
        }

        private List<ATCCtlrType> _ControllerTypes;

        public List<ATCCtlrType> ControllerTypes
        {
            get
            {
                return _ControllerTypes;
            }
            set
            {
                if (Object.Equals(ControllerTypes, value))
                {
                    return;
                }
                _ControllerTypes = value;
                RaisePropertyChanged("ControllerTypes");
            }
        }

        private string _SelectedControllerName;

        public string SelectedControllerName
        {
            get
            {
                return _SelectedControllerName;
            }
            set
            {
                if (string.Equals(_SelectedControllerName, value, StringComparison.Ordinal))
                    return;
                _SelectedControllerName = value;
                RaisePropertyChanged("SelectedControllerName");
            }
        }

        private ObservableCollection<string> _PhraseTypes;

        public ObservableCollection<string> PhraseTypes
        {
            get
            {
                return _PhraseTypes;
            }
            set
            {
                if (Object.Equals(PhraseTypes, value))
                {
                    return;
                }
                _PhraseTypes = value;
                RaisePropertyChanged("PhraseTypes");
            }
        }

        private List<string> _Phrases;

        public List<string> Phrases
        {
            get
            {
                return _Phrases;
            }
            set
            {
                if (Object.Equals(Phrases, value))
                {
                    return;
                }
                _Phrases = value;
                RaisePropertyChanged("Phrases");
            }
        }


        #region DATA
        /// <summary>
        /// The single source every selection list is filtered from. Each entry carries a controller
        /// type, an interaction type and a subject.
        /// </summary>
        public List<ControllerInteractionSubject> DefinedInteractionSubjects;


        #endregion

        #region UI Selected property

        private AircraftProfile _SelectedProfile;

        public AircraftProfile SelectedProfile
        {
            get { return _SelectedProfile; }
            set
            {
                if (object.Equals(_SelectedProfile, value))
                    return;
                _SelectedProfile = value;
                RaisePropertyChanged("SelectedProfile");

                // reset recorded speech saying Practice
                CallSignMgr.currentProfile = value;
                DataMgr.userAcft.acftProfile = CallSignMgr.currentProfile;
                // Returning the text to "Practice" also disables the push-to-talk commands,
                // because btnPTT_Enabled and CanRelease_btnPTT test this text.
                BtnPractice_Text = "Practice";
                // The callsign in the phrase depends on the profile. DecodePhrase re-initialises
                // the callsign from SelectedProfile, so the current phrase is decoded again here.
                PhraseToSay = DecodePhrase(_SelectedPhrase, false);
                RaisePropertyChanged("SelectedPhrase");

            }
        }
        /// <summary>
        /// Has no backing field: the value lives in AppSettings, and the notification is raised
        /// only when the stored value actually changes.
        /// </summary>
        public int MinSpeechConfidence
        {
            get { return AppSettings.MinSpeechConfidence; }
            set
            {
                if (MinSpeechConfidence == value) return;
                AppSettings.MinSpeechConfidence = value;
                RaisePropertyChanged("MinSpeechConfidence");
            }
        }

        private P2AEnums.ATCCtlrType _SelectedControllerType;

        public P2AEnums.ATCCtlrType SelectedControllerType
        {
            get
            {
                return _SelectedControllerType;
            }
            set
            {
                if (_SelectedControllerType == value)
                    return;
                _SelectedControllerType = value;
                RaisePropertyChanged("SelectedControllerType");
                // The index in ControllerTypes is the same position in ControllerNames, as both
                // lists were built in one order in the constructor.
                var index = ControllerTypes.IndexOf(_SelectedControllerType);
                SelectedControllerName = ControllerNames[index];
                SpeechInteractionCategories = DefinedInteractionSubjects.Where(i => i.CtlrType == SelectedControllerType).Select(i => i.InteractionType).Distinct().ToList();
                // The list instance is reused, and List raises no change events itself. The
                // explicit notification below is what refreshes the bound category list.
                SelectedInteractionCategoryNames.Clear();
                SelectedInteractionCategoryNames.AddRange(DefinedInteractionSubjects.Where(i => i.CtlrType == SelectedControllerType).Select(i => Enum.GetName(typeof(SpeechInteractionType), i.InteractionType)).Distinct().ToList());
                RaisePropertyChanged("SelectedInteractionCategoryNames");
                // Passing through null ensures the next assignment is not skipped by the equality
                // check when the first category name matches the old one. Index 0 exists because
                // any type taken from ControllerTypes has at least one subject.
                SelectedInteractionCategoryName = null;
                SelectedInteractionCategoryName = SelectedInteractionCategoryNames[0];

            }
        }


        private string _SelectedInteractionCategoryName;

        public string SelectedInteractionCategoryName
        {
            get
            {
                return _SelectedInteractionCategoryName;
            }
            set
            {
                if (string.Equals(_SelectedInteractionCategoryName, value, StringComparison.Ordinal))
                    return;
                _SelectedInteractionCategoryName = value;
                RaisePropertyChanged("SelectedInteractionCategoryName");
                // Skips the null set just before and the NoController type, so only a real
                // category selects an interaction type and reloads the phrase types.
                if (SelectedControllerType != P2AEnums.ATCCtlrType.NoController && !string.IsNullOrEmpty(_SelectedInteractionCategoryName))
                {
                    var index = SelectedInteractionCategoryNames.IndexOf(_SelectedInteractionCategoryName);
                    // Relies on the two category lists being parallel: the name at position 2 maps
                    // to the interaction type at position 2.
                    SelectedInteractionType = SpeechInteractionCategories[index];
                    SetPhraseTypes();
                }
            }
        }
        /// <summary>
        /// Lists the distinct subjects for the selected controller and interaction type, then
        /// selects the first. Index 0 exists because the pair came from the same subjects.
        /// </summary>
        void SetPhraseTypes()
        {
            PhraseTypes.Clear();
            PhraseTypes.AddRange(DefinedInteractionSubjects.Where(i => i.CtlrType == SelectedControllerType && i.InteractionType == SelectedInteractionType).Select(i => i.Subject).Distinct().ToList());

            RaisePropertyChanged("PhraseTypes");
            // Clearing the backing field directly, without notification, forces the setter below
            // to run its body. Otherwise a subject with the same name under a new interaction type
            // would be skipped and the old phrases kept.
            _SelectedPhraseType = null;
            SelectedPhraseType = PhraseTypes[0];
        }



        private string _SelectedPhraseType;

        public string SelectedPhraseType
        {
            get
            {
                return _SelectedPhraseType;
            }
            set
            {
                if (string.Equals(_SelectedPhraseType, value, StringComparison.Ordinal))
                    return;
                _SelectedPhraseType = value;
                RaisePropertyChanged("SelectedPhraseType");

                // Loads the phrases for the current interaction type and subject. When the list is
                // empty, SelectedPhrase and PhraseToSay keep their previous values.
                Phrases = grmrDataMgr.GetPhrases(SelectedInteractionType, value);
                RaisePropertyChanged("Phrases");
                if (Phrases.Count > 0)
                {
                    SelectedPhrase = Phrases[0];
                }
            }
        }

        private string _SelectedPhrase;

        public string SelectedPhrase
        {
            get
            {
                return _SelectedPhrase;
            }
            set
            {
                if (string.Equals(_SelectedPhrase, value, StringComparison.Ordinal))
                    return;
                _SelectedPhrase = value;
                // PhraseToSay is computed before the notification, so a bound view sees both
                // values updated together.
                PhraseToSay = DecodePhrase(value, false);
                RaisePropertyChanged("SelectedPhrase");

            }
        }

        private string _PhraseToSay;

        public string PhraseToSay
        {
            get
            {
                return _PhraseToSay;
            }
            set
            {
                if (string.Equals(_PhraseToSay, value, StringComparison.Ordinal))
                    return;
                _PhraseToSay = value;
                RaisePropertyChanged("PhraseToSay");
            }
        }

        #endregion

        #region UI Buttons
        VMCommand _btnListen_Clicked;
        public VMCommand btnListen_Clicked
        {
            get { return _btnListen_Clicked; }
            set
            {
                if (Object.Equals(_btnListen_Clicked, value))
                {
                    return;
                }
                _btnListen_Clicked = value;
                RaisePropertyChanged("btnListen_Clicked");
            }
        }


        /// <summary>
        /// Speaks the decoded phrase, not the raw one, so the placeholders are heard as spoken
        /// values.
        /// </summary>
        public void onbtnListen_Clicked()
        {
            speechMgr.SayPhrase(PhraseToSay, AppSettings.CopilotVoice);
        }
        /// <summary>
        /// Enabled only when a phrase is selected; an empty PhraseToSay would otherwise be spoken.
        /// </summary>
        public bool CanClick_btnListen()
        {
            return !string.IsNullOrEmpty(SelectedPhrase);
        }


        VMCommand _btnPractice_Clicked;
        public VMCommand btnPractice_Clicked
        {
            get { return _btnPractice_Clicked; }
            set
            {
                if (Object.Equals(_btnPractice_Clicked, value))
                {
                    return;
                }
                _btnPractice_Clicked = value;
                RaisePropertyChanged("btnPractice_Clicked");
            }
        }

        private string _BtnPractice_Text;

        public string BtnPractice_Text
        {
            get
            {
                return _BtnPractice_Text;
            }
            set
            {
                if (string.Equals(_BtnPractice_Text, value, StringComparison.Ordinal))
                    return;
                _BtnPractice_Text = value;
                // btnPTT_Enabled is derived from this text, so it is notified too whenever the
                // text changes.
                RaisePropertyChanged("btnPTT_Enabled");
                RaisePropertyChanged("BtnPractice_Text");
            }
        }

        private string _lblRecognizedSpeech;

        public string lblRecognizedSpeech
        {
            get
            {
                return _lblRecognizedSpeech;
            }
            set
            {
                if (string.Equals(_lblRecognizedSpeech, value, StringComparison.Ordinal))
                    return;
                _lblRecognizedSpeech = value;
                RaisePropertyChanged("lblRecognizedSpeech");
            }
        }
        /// <summary>
        /// Toggles the session on the button text. Starting creates a recognizer with the
        /// ContinuousStrict grammar and attaches the handlers; stopping detaches them and drops the
        /// recognizer.
        /// </summary>
        public void onBtnPractice_Clicked()
        {
            if (BtnPractice_Text == "Practice")
            {
                P2ASpeechRecognizer.Practicing = true;
                speechRecognizer = new P2ADataLinq.Speech.P2ASpeechRecognizer();
                speechRecognizer.LoadGrammar(P2ADataLinq.Speech.P2ASpeechRecognizer.RecognitionType.ContinuousStrict);

                // When no grammar loaded, the handlers are not attached and the text stays
                // "Practice", so push-to-talk stays disabled.
                if (speechRecognizer.Recognizer.Grammars.Count > 0)
                {
                    lblRecognizedSpeech = "";
                    StringBuilder sb = new StringBuilder();
                    MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                    var epoints = enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active);
                    // Reports the default capture device for the Multimedia role, the device the
                    // setup text names as the active input.
                    MMDevice device = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Multimedia);
                    sb.AppendLine("Active Default Input Device: " + device.FriendlyName);
                    sb.AppendLine("Reco Engine Name: " + speechRecognizer.Recognizer.RecognizerInfo.Name);
                    sb.AppendLine("Reco Engine Description: " + speechRecognizer.Recognizer.RecognizerInfo.Description);
                    sb.AppendLine("Language: " + speechRecognizer.Recognizer.RecognizerInfo.Culture.DisplayName);
                    if (speechRecognizer.Recognizer.Grammars.Count > 0)
                    {
                        sb.AppendLine("Grammar: " + speechRecognizer.Recognizer.Grammars[0].Name);
                        sb.AppendLine("Grammar Loaded: " + speechRecognizer.Recognizer.Grammars[0].Loaded.ToString());
                    }
                    // A non-empty GrammarInfo is what enables the grammar-info button.
                    GrammarInfo = sb.ToString();

                    speechRecognizer.P2ASpeechRecognized += OnRecognitionCompleted;
                    speechRecognizer.P2ASpeechRecognitionRejected += OnSpeechRejected;
                    // The timestamp is appended after GrammarInfo was copied, so it appears only
                    // in the log entry.
                    sb.AppendLine(DateTime.Now.ToString());
                    Log.Info(sb.ToString());
                    BtnPractice_Text = "Practicing";
                }
            }
            else //stop practice
            {
                // The same handler instances must be removed that were added at start, or the
                // dropped recognizer would keep calling into this view model.
                P2ADataLinq.Speech.P2ASpeechRecognizer.Practicing = false;
                speechRecognizer.P2ASpeechRecognized -= OnRecognitionCompleted;
                speechRecognizer.P2ASpeechRecognitionRejected -= OnSpeechRejected;
                speechRecognizer = null;
                BtnPractice_Text = "Practice";
            }
        }
        public bool CanClick_btnPractice()
        {
            return true;
        }


        VMCommand _btnReplay_Clicked;
        public VMCommand btnReplay_Clicked
        {
            get { return _btnReplay_Clicked; }
            set
            {
                if (Object.Equals(_btnReplay_Clicked, value))
                {
                    return;
                }
                _btnReplay_Clicked = value;
                RaisePropertyChanged("btnReplay_Clicked");
            }
        }

        /// <summary>
        /// Writes the last recognized audio into memory as a wave stream, then plays it. The
        /// command is enabled only while RecoAudio is set; each press of push-to-talk clears it.
        /// </summary>
        public void onBtnReplay_clicked()
        {

            MemoryStream m = new MemoryStream();
            RecoAudio.WriteToWaveStream(m);
            PlayWaveStream(m);
        }
        public bool CanClick_btnReplay()
        {
            return RecoAudio != null;
        }


        VMCommand _btnGrmrInfo_Clicked;
        public VMCommand btnGrmrInfo_Clicked
        {
            get { return _btnGrmrInfo_Clicked; }
            set
            {
                if (Object.Equals(_btnGrmrInfo_Clicked, value))
                {
                    return;
                }
                _btnGrmrInfo_Clicked = value;
                RaisePropertyChanged("btnGrmrInfo_Clicked");
            }
        }
        public void onBtnGrmrInfo_Clicked()
        {
            MessageBox.Show(GrammarInfo, "Speech Setup Information", MessageBoxButton.OK);
        }
        public bool CanClick_btnGrmrInfo()
        {
            return !(string.IsNullOrEmpty(GrammarInfo));

        }

        /// <summary>
        /// Set by the recognition handlers and cleared on each push-to-talk press, so Replay always
        /// plays the latest recognized speech.
        /// </summary>
        System.Speech.Recognition.RecognizedAudio RecoAudio;

        /// <summary>
        /// Read-only, derived from the practice button text, and notified from the BtnPractice_Text
        /// setter.
        /// </summary>
        public bool btnPTT_Enabled
        {
            get { return BtnPractice_Text == "Practicing"; }
        }


        VMCommand _btnPTT_Pressed;
        public VMCommand btnPTT_Pressed
        {
            get { return _btnPTT_Pressed; }
            set
            {
                if (Object.Equals(_btnPTT_Pressed, value))
                {
                    return;
                }
                _btnPTT_Pressed = value;
                RaisePropertyChanged("btnPTT_Pressed");
            }
        }





        VMCommandT _PTTBtnPressedCommand;
        public VMCommandT PTTBtnPressedCommand
        {
            get { return _PTTBtnPressedCommand; }
            set
            {
                if (Object.Equals(_PTTBtnPressedCommand, value))
                {
                    return;
                }
                _PTTBtnPressedCommand = value;
                RaisePropertyChanged("PTTBtnPressedCommand");
            }
        }


        private ClickMode _PTTBtnClickMode;

        public ClickMode PTTBtnClickMode
        {
            get
            {
                return _PTTBtnClickMode;
            }
            set
            {
                if (_PTTBtnClickMode == value)
                    return;
                _PTTBtnClickMode = value;
                RaisePropertyChanged("PTTBtnClickMode");
            }
        }
        /// <summary>
        /// The parameter must be a bool, or the cast throws. True switches the button to WPF
        /// ClickMode.Release, so its next click comes when the button is let go; false stops
        /// listening and restores Press.
        /// </summary>
        void PTTBtnPressed(object param)
        {
            bool send = (bool)param;
            if (send)
            {
                PTTBtnClickMode = ClickMode.Release;
                // Clears the previous result before listening, so the label, the rejection flag
                // and Replay all refer to the new attempt.
                SpeechRejected = false;
                lblRecognizedSpeech = "";
                RecoAudio = null;
                Listen();
            }
            else //stop listening
            {
                StopListening();
                PTTBtnClickMode = ClickMode.Press;
            }
        }

        VMCommand _btnPTT_Released;
        public VMCommand btnPTT_Released
        {
            get { return _btnPTT_Released; }
            set
            {
                if (Object.Equals(_btnPTT_Released, value))
                {
                    return;
                }
                _btnPTT_Released = value;
                RaisePropertyChanged("btnPTT_Released");
            }
        }
        public void onPTT_Released()
        {
            StopListening();
        }
        /// <summary>
        /// Also gates both press commands. They are usable only during a session, when
        /// speechRecognizer exists.
        /// </summary>
        public bool CanRelease_btnPTT()
        {
            return (BtnPractice_Text == "Practicing");
        }

        internal P2ASpeechRecognizer speechRecognizer;
        /// <summary>
        /// Tracks whether Start was called, so Stop is sent to the recognizer only after a Start.
        /// </summary>
        bool Listening;
        bool SpeechRejected;
        List<SpeechInteraction> RecognizedSpeechInteractions;

        /// <summary>
        /// Called only from a press while practicing; in that state onBtnPractice_Clicked has
        /// created speechRecognizer.
        /// </summary>
        void Listen()
        {
            if (speechRecognizer.Recognizer != null)
            {
                Listening = true;
                speechRecognizer.Start();
            }
        }

        void StopListening()
        {
            if (Listening == true)
            {
                if (speechRecognizer.Recognizer != null)
                {
                    speechRecognizer.Stop();
                }
            }
            // Reset even when nothing was listening, so a release without a prior press leaves a
            // consistent state.
            Listening = false;

        }

        /// <summary>
        /// Sets SpeechRejected, which lets HandleGarbledSpeech replace this message with the heard
        /// text. The Replay hint is added only while audio from an earlier recognition is still
        /// held.
        /// </summary>
        internal void OnSpeechRejected(object sender, EventArgs e)
        {
            SpeechRejected = true;
            lblRecognizedSpeech = "Speech not Recognized.   You may need to delay speaking after pressing the PTT button.";
            if (RecoAudio != null)
                lblRecognizedSpeech += "Try pressing the Replay button to listen to your speech. ";
            Log.Info("SpeechTrainer Speech Not Recognized");
        }

        /// <summary>
        /// Appends to the list without clearing it and does not update the label; any exception in
        /// here is dropped.
        /// </summary>
        internal void OnSpeechRecognized(object sender, P2ADataLinq.Speech.P2ASpeechRecognizedEventArgs e)
        {
            try
            {
                RecoAudio = e.Audio;
                RecognizedSpeechInteractions.Add(e.RecognizedSpeechInteraction);
                Log.Info("Recognized Speech: " + e.RecognizedSpeechInteraction.FullText);
            }

            catch (Exception)
            {

            }
        }


        /// <summary>
        /// The handler attached to P2ASpeechRecognized when practice starts. The list is cleared
        /// first, so HandleRecognizedSpeech reads this result at index 0; failures are logged, not
        /// rethrown.
        /// </summary>
        internal void OnRecognitionCompleted(object sender, P2ADataLinq.Speech.P2ASpeechRecognizedEventArgs e)
        {
            try
            {
                RecoAudio = e.Audio;
                RecognizedSpeechInteractions.Clear();
                RecognizedSpeechInteractions.Add(e.RecognizedSpeechInteraction);
                Log.Info("Recognized Speech: " + e.RecognizedSpeechInteraction.FullText);
                HandleRecognizedSpeech();
            }
            catch (Exception ex)
            {
                Log.Error("Recognized Speech Error: " + ex.ToString());

            }

        }
        /// <summary>
        /// Acts only after a rejection and clears the flag. Only one call per rejected attempt
        /// replaces the label, with the text that was heard.
        /// </summary>
        public void HandleGarbledSpeech(string text)
        {

            Log.Info("Handle Garbled Speech Started in SpeechTrainer");
            if (SpeechRejected == true)
            {
                SpeechRejected = false;
                lblRecognizedSpeech = "Speech Heard but not Recognized. \n\n" + text + "\n\nTry pressing the Replay button to listen to your speech.\n You may need to delay speaking for a half second after pressing the PTT button.";
            }
        }
        /// <summary>
        /// Shows the first interaction's full text. AppendLine leaves a trailing newline in the
        /// label.
        /// </summary>
        public void HandleRecognizedSpeech()
        {
            SpeechInteraction RecognizedSpeechInteraction = RecognizedSpeechInteractions[0];
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(RecognizedSpeechInteraction.FullText);

            lblRecognizedSpeech = sb.ToString();
        }

        /// <summary>
        /// Holds the most recent player, so StopPlayWaveStream can stop and dispose it.
        /// </summary>
        WaveOutEvent SynthWaveOut;

        private void PlayWaveStream(MemoryStream WaveStrm)
        {
            // Rewinds because writing leaves the position at the end; WaveFileReader must read the
            // header from the start.
            WaveStrm.Seek(0, SeekOrigin.Begin);

            WaveFileReader wfr = new WaveFileReader(WaveStrm);
            SynthWaveOut = new WaveOutEvent();

            // Maps the sound setting to a wave-out device. Index 0 gives max(-1, -1) = -1, the
            // default device, and index 3 gives device 2. An index at or past the DirectSound
            // device count leaves DeviceNumber at its default.
            int DeviceCount = DirectSoundOut.Devices.Count();
            if (SoundMgr.SoundOutputDeviceIndex < DeviceCount)
            {
                SynthWaveOut.DeviceNumber = Math.Max(SoundMgr.SoundOutputDeviceIndex - 1, -1);
            }
            SynthWaveOut.Volume = 1f;
            SynthWaveOut.Init(wfr);
            SynthWaveOut.Play();

        }

        private void StopPlayWaveStream()
        {
            if (SynthWaveOut != null)
            {
                SynthWaveOut.Stop();
                SynthWaveOut.Dispose();
                SynthWaveOut = null;
            }
        }

        VMCommand _btnTrain_Clicked;
        public VMCommand btnTrain_Clicked
        {
            get { return _btnTrain_Clicked; }
            set
            {
                if (Object.Equals(_btnTrain_Clicked, value))
                {
                    return;
                }
                _btnTrain_Clicked = value;
                RaisePropertyChanged("btnTrain_Clicked");
            }
        }

        /// <summary>
        /// Ends any session state, releases the speech engine, then launches the external language
        /// trainer from the program folder.
        /// </summary>
        public void onBtnTrain_Clicked()
        {
            BtnPractice_Text = "Practice";
            if (speechRecognizer != null && speechRecognizer.Recognizer != null)
            {
                // The engine is disposed and RecoEng cleared before the external trainer starts.
                speechRecognizer.Recognizer.Dispose();
                speechRecognizer.RecoEng = null;
            }
            try
            {
                var p = System.Diagnostics.Process.Start(Helper.ExecutablePath + "\\P2ALanguageTrainer.exe");
                // Process.Start returns null when no new process was started, which is reported
                // here. A missing file throws instead and is shown by the catch below.
                if (p == null)
                {
                    MessageBox.Show("Unable to start P2ALanguageTrainer.exe.  Check the main P2A folder for a file named P2ALanguageTrainer.exe. \nIf missing, download and install a fresh copy of the full P2A program with Navigraph Data.  This should restore the file.", "P2A Language Trainer Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                else
                    p.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to start Windows Speech Trainer." + ex.ToString(), "Speech Trainer Error", MessageBoxButton.OK);
                Log.Error("Unable to start Windows Speech Trainer." + ex.ToString());
            }
        }


        public bool CanClick_btnTrain()
        {
            return true;

        }

        /// <summary>
        /// currentUtteranceIndex is derived from this list, so it is notified along with it.
        /// </summary>
        public ObservableCollection<Utterance> Utterances
        {
            get { return _Utterances; }
            set
            {
                if (Object.Equals(_Utterances, value))
                {
                    return;
                }
                _Utterances = value;
                RaisePropertyChanged("currentUtteranceIndex");
                RaisePropertyChanged("Utterances");
            }
        }

        Utterance _currentUtterance;
        public Utterance currentUtterance
        {
            get { return _currentUtterance; }
            set
            {
                if (_currentUtterance != value)
                {
                    _currentUtterance = value;
                    RaisePropertyChanged("currentUtteranceIndex");
                    RaisePropertyChanged("currentUtterance");
                    // Any playing audio is stopped before switching. A null utterance only stops
                    // playback and leaves the label as it was.
                    StopPlayWaveStream();

                    if (currentUtterance != null)
                    {
                        lblRecognizedSpeech = currentUtterance.Text;
                        // Selecting an utterance both shows its text and plays it; that is how
                        // Prev, Next and Review Log play audio.
                        PlayUtterance(currentUtterance);
                    }
                }
            }
        }

        /// <summary>
        /// -1 when currentUtterance is not in the list. Callers check Utterances for null first,
        /// since IndexOf on a null list would throw.
        /// </summary>
        int currentUtteranceIndex
        {
            get { return Utterances.IndexOf(currentUtterance); }
        }

        VMCommand _vmBtnReviewLog_Click;
        private ObservableCollection<Utterance> _Utterances;

        public VMCommand vmBtnReviewLog_Click
        {
            get { return _vmBtnReviewLog_Click; }
            set
            {
                if (Object.Equals(_vmBtnReviewLog_Click, value))
                {
                    return;
                }
                _vmBtnReviewLog_Click = value;
                RaisePropertyChanged("vmBtnReviewLog_Click");
            }
        }

        VMCommand _vmBtnPrevAudioLog_Click;
        public VMCommand vmBtnPrevAudioLog_Click
        {
            get { return _vmBtnPrevAudioLog_Click; }
            set
            {
                if (Object.Equals(_vmBtnPrevAudioLog_Click, value))
                {
                    return;
                }
                _vmBtnPrevAudioLog_Click = value;
                RaisePropertyChanged("vmBtnPrevAudioLog_Click");
            }
        }

        VMCommand _vmBtnPlayAudioLog_Click;
        public VMCommand vmBtnPlayAudioLog_Click
        {
            get { return _vmBtnPlayAudioLog_Click; }
            set
            {
                if (Object.Equals(_vmBtnPlayAudioLog_Click, value))
                {
                    return;
                }
                _vmBtnPlayAudioLog_Click = value;
                RaisePropertyChanged("vmBtnPlayAudioLog_Click");
            }
        }

        VMCommand _vmBtnNextAudioLog_Click;
        public VMCommand vmBtnNextAudioLog_Click
        {
            get { return _vmBtnNextAudioLog_Click; }
            set
            {
                if (Object.Equals(_vmBtnNextAudioLog_Click, value))
                {
                    return;
                }
                _vmBtnNextAudioLog_Click = value;
                RaisePropertyChanged("vmBtnNextAudioLog_Click");
            }
        }


        private bool CanClick_btnReviewLog()
        {
            return (true);
        }

        /// <summary>
        /// Opens a log file and loads its utterances, then selects the first one, which plays it.
        /// The filter and start folder are set only when a log file name is configured; otherwise
        /// the dialog lists all files.
        /// </summary>
        private void onBtnReviewLog_Click()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            if (!string.IsNullOrEmpty(AppSettings.UtterenceLogFileName))
            {
                ofd.Filter = "P2A Audio Log|*.audiolog";
                ofd.InitialDirectory = Path.GetDirectoryName(AppSettings.UtterenceLogFileName);
            }
            ofd.CheckFileExists = true;
            if (ofd.ShowDialog() == true)
            {
                Utterances = new ObservableCollection<Utterance>(UtteranceMgr.GetUtterancesJson(ofd.FileName));
                if (Utterances != null && Utterances.Count > 0)
                {
                    RaisePropertyChanged("Utterances");
                    this.LoadUtterance(Utterances.FirstOrDefault());
                }
            }
        }

        private bool CanClick_BtnPlayAudioLog()
        {
            return (currentUtterance != null);
        }

        private void onBtnPlayAudioLog_Click()
        {
            PlayUtterance(currentUtterance);
        }

        private bool CanClick_BtnPrevAudioLog()
        {
            // With 3 utterances and index 2, Prev is enabled (2 > 0). With index -1, no current
            // utterance, it is disabled.
            return Utterances == null ? false : (currentUtteranceIndex > 0);
        }

        private void onBtnPrevAudioLog_Click()
        {
            this.currentUtterance = Utterances[currentUtteranceIndex - 1];
        }

        private bool CanClick_BtnNextAudioLog()
        {
            // With 3 utterances, index 2 disables Next (3 > 3 is false). Index -1 enables it, and
            // Next then selects item 0.
            return Utterances == null ? false : (Utterances.Count > (currentUtteranceIndex + 1));
        }

        private void onBtnNextAudioLog_Click()
        {
            this.currentUtterance = Utterances[currentUtteranceIndex + 1];
        }

        /// <summary>
        /// Builds a wave stream from the utterance's stored audio and plays it through the shared
        /// player; null does nothing.
        /// </summary>
        private void PlayUtterance(Utterance utterance)
        {
            if (utterance == null)
                return;
            MemoryStream stm = utterance.GetAudioWavStream();
            PlayWaveStream(stm);
        }
        private void LoadUtterance(Utterance utterance)
        {
            this.currentUtterance = utterance;
        }

        /// <summary>
        /// Replaces each whole-word placeholder with spoken text, either live data or fixed sample
        /// values. It then turns punctuation into spaces, marks any phrase that still holds a
        /// placeholder, and makes sure the callsign is said.
        /// </summary>
        private string DecodePhrase(string tPhrase, bool ExplodeRunways = true)
        {
            if (string.IsNullOrEmpty(tPhrase))
                return "";
            // Only space-separated words starting with '<' are placeholders. A word with
            // punctuation attached, such as "<CallSign>,", matches no case below, stays in the
            // text and triggers the "You can say:" prefix.
            var PhraseWords = tPhrase.Split(' ').Where(w => w.Trim().Length > 0 && w.Trim().First() == '<');
            Airport DepAirport = DataMgr.GetAirport(DepICAO);
            Airport ArrAirport = DataMgr.GetAirport(DestICAO);

            // The callsign is initialised from SelectedProfile before it is read, so a new profile
            // shows in the decoded phrase.
            CallSignMgr.InitCallSign(SelectedProfile);
            var CallSign = CallSignMgr.SpokenCallSign;
            foreach (var Word in PhraseWords)
            {
                switch (Word ?? "")
                {
                    case "<CallSign>":
                        // Replace changes every occurrence at once, so a repeated placeholder is
                        // filled on its first word. Its later words find nothing left to replace.
                        tPhrase = tPhrase.Replace("<CallSign>", CallSign);
                        break;
                    case "<SquawkCode>":
                        tPhrase = tPhrase.Replace("<SquawkCode>", " Four four three three ");
                        break;
                    case "<ATCFrequency>":
                        tPhrase = tPhrase.Replace("<ATCFrequency>", " One Two Three Point Four Five ");
                        break;
                    case "<gATCController>":
                        tPhrase = tPhrase.Replace("<gATCController>", " Departure ");
                        break;
                    case "<ATCController>":
                        // Speaks the selected controller's type, and falls back to "Tower" when no
                        // controller is selected.
                        if (SelectedControllerType != P2AEnums.ATCCtlrType.NoController)
                        {
                            var spokenCtlrType = SpeechGenerator.SpokenATCControllerType(SelectedControllerType);
                            tPhrase = tPhrase.Replace("<ATCController>", spokenCtlrType);
                        }
                        else
                        {
                            tPhrase = tPhrase.Replace("<ATCController>", " Tower ");
                        }
                        break;
                    case "<TaxiRoute>":
                        tPhrase = tPhrase.Replace("<TaxiRoute>", " Alpha Golf Lima ");
                        break;
                    case "<HoldShortRunways>":
                        tPhrase = tPhrase.Replace("<HoldShortRunways>", " One Seven Left and Runway One Seven Right ");
                        break;

                    case "<AssignedHeading>":
                        tPhrase = tPhrase.Replace("<AssignedHeading>", " One Three Zero ");
                        break;
                    case "<DepartureICAO>":
                        tPhrase = tPhrase.Replace("<DepartureICAO>", DepAirport.SpokenIcaoCode);
                        break;
                    case "<DestinationICAO>":
                        tPhrase = tPhrase.Replace("<DestinationICAO>", ArrAirport.SpokenIcaoCode);
                        break;
                    case "<NearestAirportName>":
                        // Uses the airport nearest the aircraft's known position, and falls back
                        // to the destination airport's name otherwise.
                        if (DataMgr.userAcft != null && DataMgr.userAcft.Position != null && !DataMgr.userAcft.Position.IsEmpty)
                        {
                            Airport nearest = DataMgr.GetNearestAirport(DataMgr.userAcft.Position);
                            tPhrase = tPhrase.Replace("<NearestAirportName>", " " + nearest.Name + " ");
                        }
                        else
                        {
                            tPhrase = tPhrase.Replace("<NearestAirportName>", " " + ArrAirport.Name + " ");
                        }
                        break;

                    case "<CurrentZuluTime>":
                        // Local time is converted to UTC, and its TimeOfDay string, such as
                        // "14:05:30", is passed to the phonetic time generator.
                        var utcTime = DateTime.Now;
                        utcTime = utcTime.ToUniversalTime();
                        var timeOfDay = utcTime.TimeOfDay;
                        var phoneticTime = SpeechGenerator.GenerateTimePhonetic(timeOfDay.ToString(), true);
                        tPhrase = tPhrase.Replace("<CurrentZuluTime>", phoneticTime);
                        break;
                    case "<Runway>":
                        // Adds the word "Runway" only if the phrase does not already say it,
                        // ignoring case. "cleared to land <Runway>" gains " Runway " plus the
                        // name, while "runway <Runway>" gets just the name. Both use the
                        // destination's first runway.
                        if (!tPhrase.Replace("<Runway>", "").ToLower().Contains("runway"))
                            tPhrase = tPhrase.Replace("<Runway>", " Runway " + ArrAirport.Runways.First().SpokenName);
                        else
                            tPhrase = tPhrase.Replace("<Runway>", " " + ArrAirport.Runways.First().SpokenName);
                        break;
                    case "<ActiveCrossRunway>":
                        tPhrase = tPhrase.Replace("<ActiveCrossRunway>", " Two Five Right ");
                        break;
                    case "<ActiveDepartureRunway>":
                        if (DepAirport.Runways == null || DepAirport.Runways.Count == 0)
                            continue;
                        tPhrase = tPhrase.Replace("<ActiveDepartureRunway>", DepAirport.Runways.First().SpokenName);
                        break;
                    case "<ActiveDestinationRunway>":
                        if (ArrAirport.Runways == null || ArrAirport.Runways.Count == 0)
                            continue;
                        tPhrase = tPhrase.Replace("<ActiveDestinationRunway>", ArrAirport.Runways.First().SpokenName);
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
            // Done before the callsign is appended, so the ", " added at the end survives.
            tPhrase = tPhrase.Replace(",", " ").Replace(".", " ");
            string ExpandedPhrase = "";
            // A remaining '<' means a placeholder was not filled, and the phrase is shown as a
            // pattern to say.
            if (tPhrase.Contains("<"))
            {
                ExpandedPhrase = "You can say: " + tPhrase;
            }
            else
            {
                ExpandedPhrase = tPhrase;
            }

            // "<CallSign> ready to taxi" already contains the callsign and is returned as is;
            // "Roger" becomes "Roger, " followed by the callsign.
            if (ExpandedPhrase.Contains(CallSign))
                return ExpandedPhrase;
            return ExpandedPhrase + ", " + CallSign;
        }

        /// <summary>
        /// NLog logger named for this class; the session setup, the results and the errors are
        /// written here.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();



        #endregion
        #endregion
    }
}
