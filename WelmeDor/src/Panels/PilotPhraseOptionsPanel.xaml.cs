/*
 * Lets the pilot pick one of the current interaction option's phrases, then fill in any "<...>"
 * placeholders it still holds before sending it as the active channel's pilot phrase. Setting
 * PilotOption builds one button per distinct phrase. A click either sends a finished phrase at
 * once or clones the chosen phrase and shows group boxes of choices for its placeholders. Each
 * variable choice rewrites the phrase and repeats until no "<" is left. Altitudes go through a
 * lazily built numeric keypad instead. Every finished path sets the pilot phrase, logs it through
 * DisplaySelectedInteractionPhrase and asks the view model to hide the advanced options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Media;
using System.Windows;
using System.Windows.Threading;
using WelmeDor.ViewModel;
using P2ADataLinq;
using P2ADataLinq.Speech;
using WelmeDor.Utilities;
using P2ADataLinq.Data;
using WelmeDor.UIControls;
using WelmeDor.Panels.Keyboards;
using P2ADataLinq.DataModel;

namespace WelmeDor.Panels
{
    /// <summary>
    /// Interaction logic for PilotPhraseOptionsPanel.xaml
    /// </summary>
    public partial class PilotPhraseOptionsPanel : UserControl
    {
        MainWindowVM mainWindowVM;
        /// <summary>
        /// Backing field for PilotOption; the click handlers assign it directly so that the phrase
        /// list is not rebuilt by the setter.
        /// </summary>
        ATCInteractionOption _PilotOption;
        NumericEntryPanel numKeyPad;
        /// <summary>
        /// Button that last opened the keypad; the accept handler does nothing while it is null.
        /// </summary>
        ImageButton activeAltButton;
        /// <summary>
        /// Last value accepted from the keypad, after the hundreds scaling in the accept handler.
        /// </summary>
        decimal activeNumericValue;
        PhraseVariable activePhraseVariable;
        /// <summary>
        /// Rebuilt by each DisplayPhraseOptions call; entry k holds the ValidPhraseOptions index of
        /// the k-th button in the phrase list.
        /// </summary>
        List<int> phraseIndexes = new List<int>();

        public PilotPhraseOptionsPanel(MainWindowVM mnWindowVM)
        {
            InitializeComponent();
            mainWindowVM = mnWindowVM;
        }

        /// <summary>
        /// Assigning an option clears the variable boxes and rebuilds the phrase button list
        /// straight away.
        /// </summary>
        public ATCInteractionOption PilotOption
        {
            get
            {
                return _PilotOption;
            }
            set
            {
                _PilotOption = value;
                DisplayPhraseOptions();
            }
        }

        /// <summary>
        /// Relies on each GroupBox in panelOptions wrapping a ScrollViewer; a null ScrollViewer
        /// content casts to a null StackPanel and is skipped. Boxes are Hidden, so they keep their
        /// layout space.
        /// </summary>
        void ClearPhraseVariableOptions()
        {
            foreach (UIElement child in panelOptions.Children)
            {
                if (child is GroupBox)
                {
                    StackPanel sp = (StackPanel)((ScrollViewer)((GroupBox)child).Content).Content;
                    if (sp != null) sp.Children.Clear();
                    child.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Builds the phrase button list. Phrases that match once spaces are removed are shown
        /// once, so "cleared to land" and "cleared  to land" give one button, for the first index.
        /// On a null option or an empty list it returns before replacing the list, leaving the
        /// previous buttons.
        /// </summary>
        void DisplayPhraseOptions()
        {
            ClearPhraseVariableOptions();
            List<string> existing = new List<string>();
            if (PilotOption == null || PilotOption.ValidPhraseOptions.Count == 0) return;
            StackPanel sp = new StackPanel();
            phraseIndexes.Clear();
            for (int i = 0; i < PilotOption.ValidPhraseOptions.Count; i++)
            {
                string phrase = PilotOption.ValidPhraseOptions.Count == 0 ? "" : PilotOption.ValidPhraseOptions[i].Phrase;
                if (!existing.Any(x => x.Replace(" ", "") == phrase.Replace(" ", "")))
                {
                    // Every button is tagged with the same option object, so the clicked option
                    // index is recovered from phraseIndexes, not from the tag.
                    ImageButton imgButton = new ImageButton { ImageSource = "Radio-A24E_Trans64.png", Foreground = "Aqua", Tag = PilotOption, Text=phrase };
                    imgButton.Click += onOptionBtnClicked;
                    sp.Children.Add(imgButton);
                    phraseIndexes.Add(i);
                    existing.Add(phrase);
                }
            }
            scrollPilotPhraseOptions.Content = sp;
        }

        void RefreshPhraseOption(ATCInteractionOption option)
        {
            // All phrase buttons share the option as Tag, so this always picks the first button,
            // and the cast assumes the list holds only ImageButtons.
            ImageButton optionBtn = ((StackPanel)scrollPilotPhraseOptions.Content).Children.Cast<ImageButton>().Where(b => b.Tag.Equals(option)).FirstOrDefault();
            if (optionBtn != null)
                optionBtn.Content = option.ActiveDecodedPhrase;
        }

        /// <summary>
        /// Child 0 of panelOptions is not used as a slot; titles fill the group boxes from child 1
        /// on, so with 4 children at most 3 titles are shown and any extra are ignored.
        /// </summary>
        void DisplayPhraseVariableOptions(List<string> varTitles, ATCInteractionOption option)
        {
            UIElementCollection children = panelOptions.Children;
            for (int i = 0; i < varTitles.Count && i < children.Count -1; i++)
            {
                // Strips spaces, then trailing or leading commas and periods, so " <Runway>,"
                // becomes "<Runway>".
                string varTitle = varTitles[i].Trim().Trim(',', '.');
                GroupBox gb = (GroupBox)children[i+1];
                gb.Header = varTitle;
                gb.Visibility = Visibility.Visible;
                // An altitude gets a single keypad button tagged with a new PhraseVariable, which
                // is also added to the active phrase's variables.
                if (varTitle == "<Altitude>")
                {
                    StackPanel sp = new StackPanel { Orientation = Orientation.Vertical };
                    PhraseVariable var = new PhraseVariable(varTitle, null);
                    option.ActivePhraseOption.phraseVariables.Add(var);
                    ImageButton imgButton = new ImageButton { ImageSource = "Radio-A24E_Trans64.png", Foreground = "Aqua", Text = "Click to Enter Altitude", Tag = var };
                    imgButton.Tag = var;
                    imgButton.Click += onVarOptionBtnClicked;
                    sp.Children.Add(imgButton);
                    ((ScrollViewer)gb.Content).Content = sp;
                }
                else if (!option.ActivePhraseOption.resolvedPhraseVariables.Any(x => x.Title.Trim().Trim(',', '.') == varTitle))
                {
                    List<PhraseVariableOption> varOptions = SpeechHelper.GetPilotPhraseVariableOptions(varTitle, option.ActivePhraseOption);
                    if (varOptions.Count > 0)
                    {
                        // Sizes the box to the longest non-empty value, measured in 12 pt
                        // SansSerif, with a minimum width of 120; if no value has text, the
                        // measured string is "".
                        int maxLeng = varOptions.Where(o => !String.IsNullOrEmpty(o.Value)).Select(x => x.Value.Length).DefaultIfEmpty(0).Max();
                        string longest = varOptions.Where(x => x.Value != null && x.Value.Length == maxLeng).Select(x => x.Value).FirstOrDefault() ?? "";
                        System.Drawing.Font font = new System.Drawing.Font("SansSerif", 12.0F);
                        System.Drawing.Size size = System.Windows.Forms.TextRenderer.MeasureText(longest, font);
                        gb.Width = Math.Max(120, size.Width);
                        StackPanel sp = new StackPanel();
                        foreach (PhraseVariableOption value in varOptions)
                        {
                            ImageButton imgButton = new ImageButton { ImageSource = "Radio-A24E_Trans64.png", Foreground = "Aqua", Text = value.DisplayValue, Tag = value };
                            imgButton.Click += onVarOptionBtnClicked;
                            sp.Children.Add(imgButton);
                        }
                        ((ScrollViewer)gb.Content).Content = sp;
                    }
                    else
                    {
                        // Collapsed, unlike the Hidden used on clearing, so a title with no
                        // choices takes no space.
                        gb.Visibility = Visibility.Collapsed;
                    }
                }
            }            
        }

        /// <summary>
        /// Makes sure the option has a decoded phrase, decoding ActivePhraseOption if needed. It
        /// returns if there is nothing to decode or decoding yields an empty phrase. It then
        /// collects the placeholder titles and shows their choices.
        /// </summary>
        void DisplayPhraseOptions(ATCInteractionOption option)
        {
            if (String.IsNullOrEmpty(option.ActiveDecodedPhrase))
            {
                if (option.ActivePhraseOption != null)
                {
                    PhraseOption dphrase = SpeechHelper.DecodePhrase(option.ActivePhraseOption);
                    if (dphrase != null)
                    { option.ActiveDecodedPhrase = dphrase.Phrase; option.ActiveDisplayPhrase = dphrase.DisplayPhrase; }
                }
                else return;
                if (String.IsNullOrEmpty(option.ActiveDecodedPhrase)) return;
            }
            //
            //  Seek Phrase Variables
            List<string> varTitles = SpeechHelper.GetPhraseVariableTitles(option.ActiveDecodedPhrase);
            // A decoded phrase with no titles falls back to the raw phrase when it still has an
            // altitude placeholder, so the keypad slot can be offered.
            if (varTitles == null || varTitles.Count == 0)
            {
                if (option.ActivePhraseOption.Phrase.Contains("<Altitude"))
                {
                    varTitles = SpeechHelper.GetPhraseVariableTitles(option.ActivePhraseOption.Phrase);
                }
            }
            //
            //  We found Variables, present them for selection
            ClearPhraseVariableOptions();
            // Airport titles take priority: only the first title containing "Airport" is shown,
            // and the rest wait for the next round once it is resolved.
            string airportVar = varTitles.Find(x => x.Contains("Airport"));
            if (!String.IsNullOrEmpty(airportVar))
            {
                List <string> airport = new List<string> { airportVar };
                DisplayPhraseVariableOptions(airport, option);
            }
            else
            {
                DisplayPhraseVariableOptions(varTitles, option);
            }
        }

        #region On Button Clicked
        /// <summary>
        /// Handles choices in the variable boxes. A PhraseVariableOption tag is a listed value. A
        /// bare PhraseVariable tag is the altitude keypad button built in
        /// DisplayPhraseVariableOptions.
        /// </summary>
        void onVarOptionBtnClicked(object sender, EventArgs e)
        {
            ImageButton btn = (ImageButton)sender;
            //
            //  Regular Phrase Variable Options (airline, runway, etc.)
            if (btn.Tag is PhraseVariableOption)
            {
                PhraseVariable pVar = ((PhraseVariableOption)btn.Tag).phraseVariable;
                string strChoice = btn.Text;
                // Matches the clicked value by display text; if none matches, SelectedValue
                // becomes null.
                pVar.SelectedValue = pVar.PossibleValueOptions.Where(v => v.DisplayValue == strChoice).FirstOrDefault();
                if (pVar.Title.Contains("<Altitude"))
                {
                    activePhraseVariable = pVar;
                    ShowAltitudeKeyPad(btn);
                }
                else
                {
                    GroupBox gbParent = btn.FindVisualParent<GroupBox>();
                    string origPlaceholder = "";
                    if (gbParent != null) origPlaceholder = (string)gbParent.Header;

                    // The variable is recorded as resolved unless a resolved variable already has
                    // the same display value.
                    if (!PilotOption.ActivePhraseOption.resolvedPhraseVariables.Any(x => x.SelectedValue.DisplayValue == strChoice))
                        PilotOption.ActivePhraseOption.resolvedPhraseVariables.Add(pVar);
                    if (pVar != null)
                    {
                        // The switch key is the title without commas. If the selected value is
                        // itself a "<...>" placeholder, such as "<AssignedAltitude>", that
                        // placeholder becomes the key.
                        string title = pVar.Title.Replace(",", "").Trim();
                        if (pVar.SelectedValue != null && !String.IsNullOrEmpty(pVar.SelectedValue.Value) && pVar.SelectedValue.Value.StartsWith("<"))
                            title = pVar.SelectedValue.Value;
                        switch (title)
                        {
                            // Each substitution starts from the option's last decoded and display
                            // phrases, not the phrase option's current text, and writes the result
                            // back into the phrase option.
                            case "<Runway>":
                                PilotOption.ActivePhraseOption.DisplayPhrase = PilotOption.ActiveDisplayPhrase.Replace(pVar.Title, pVar.SelectedValue.DisplayValue);
                                PilotOption.ActivePhraseOption.Phrase = PilotOption.ActiveDecodedPhrase.Replace(pVar.Title, pVar.SelectedValue.Value);
                                break;
                            case "<Airport>":
                            case "<AirportICAO>":
                                {
                                    PilotOption.ActivePhraseOption.Phrase = PilotOption.ActiveDecodedPhrase.Replace(pVar.Title, pVar.SelectedValue.Value);
                                    PilotOption.ActivePhraseOption.DisplayPhrase = PilotOption.ActiveDisplayPhrase.Replace(pVar.Title, pVar.SelectedValue.DisplayValue);
                                }
                                break;
                            case "<AirportName>":
                                PilotOption.ActivePhraseOption.Phrase = PilotOption.ActiveDecodedPhrase.Replace(pVar.Title, pVar.SelectedValue.Value);
                                PilotOption.ActivePhraseOption.DisplayPhrase = PilotOption.ActiveDisplayPhrase.Replace(pVar.Title, pVar.SelectedValue.DisplayValue);
                                break;
                            // Both altitude cases only overwrite the selected value's spoken and
                            // display text, and leave the phrase strings unchanged before the
                            // decode below. A zero altitude leaves the value as it was.
                            case "<AssignedAltitude>":
                                if (ATCMgr.AssignedAltitude > 0)
                                {
                                    pVar.SelectedValue.Value = SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude, 0);
                                    pVar.SelectedValue.DisplayValue = SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, 0, true);
                                }
                                break;
                            case "<CurrentAltitude>":
                                if (DataMgr.userAcft != null && DataMgr.userAcft.AltMSL > 0)
                                {
                                    pVar.SelectedValue.Value = SpeechGenerator.AltitudeSpoken(DataMgr.userAcft.AltMSL, 0);
                                    pVar.SelectedValue.DisplayValue = SpeechGenerator.AltitudeDisplay(DataMgr.userAcft.AltMSL, 0, true);
                                }
                                break;
                            default:
                                {
                                    // Besides the title, the group box header (the trimmed
                                    // placeholder) is replaced with the clicked text, covering a
                                    // title whose punctuation differs from the header.
                                    PilotOption.ActivePhraseOption.Phrase = PilotOption.ActiveDecodedPhrase.Replace(pVar.Title, pVar.SelectedValue.Value).Replace(origPlaceholder, strChoice);
                                    PilotOption.ActivePhraseOption.DisplayPhrase = PilotOption.ActiveDisplayPhrase.Replace(origPlaceholder, strChoice).Replace(pVar.Title, pVar.SelectedValue.DisplayValue);
                                }
                                break;
                        }
                        // The return value is not used; the result is read back from
                        // ActivePhraseOption just below.
                        SpeechHelper.DecodePhrase(PilotOption.ActivePhraseOption);
                        if (PilotOption.ActivePhraseOption != null)
                        {
                            //  Expand PilotOption with Decoded Phrase
                            PilotOption.ActiveDecodedPhrase = PilotOption.ActivePhraseOption.Phrase;
                            PilotOption.ActiveDisplayPhrase = PilotOption.ActivePhraseOption.DisplayPhrase;
                        }
                    }
                    //
                    //  If there are more variables awaiting resolution, keep going...
                    if (PilotOption.ActiveDecodedPhrase.Contains("<"))
                    {
                        RefreshPhraseOption(PilotOption);
                        DisplayPhraseOptions(PilotOption);
                    }
                    else
                    {
                        // PilotPhrase has to be set first, since DisplaySelectedInteractionPhrase
                        // reads it for the spoken and conversation text.
                        ComChannelMgr.ActiveChannel.speechMgr.PilotPhrase = PilotOption.ActiveDecodedPhrase;
                        DisplaySelectedInteractionPhrase();
                        mainWindowVM.HideAdvancedPilotOptions();
                    }
                }
            }
            //
            //  Altitude
            else if (btn.Tag is PhraseVariable)
            {
                PhraseVariable pv = (PhraseVariable)btn.Tag;
                if (pv.Title.Contains("<Altitude"))
                {
                    activePhraseVariable = pv;
                    ShowAltitudeKeyPad(btn);
                }
            }
        }

        /// <summary>
        /// Handles a click in the phrase list. Text without "&lt;" is sent as it stands. Otherwise
        /// the chosen phrase is cloned, decoded and either completed or handed to the variable
        /// boxes.
        /// </summary>
        void onOptionBtnClicked(object sender, EventArgs e)
        {
            ImageButton btn = (ImageButton)sender;
            if (btn == null) return;
            // The list skips duplicate phrases, so the button's position is mapped to its ValidPhraseOptions index.
            if (btn.Tag is ATCInteractionOption)
                ((ATCInteractionOption)btn.Tag).ActivePhraseIndex = phraseIndexes[((StackPanel)btn.Parent).Children.IndexOf(btn)];
            // A phrase with no placeholder is complete; the option is stored without going through
            // the setter, so the list stays as it is.
            if (!btn.Text.Contains("<"))
            {
                if (btn.Tag is ATCInteractionOption)
                    _PilotOption = (ATCInteractionOption)btn.Tag;
                ComChannelMgr.ActiveChannel.speechMgr.PilotPhrase = btn.Text;
                DisplaySelectedInteractionPhrase();
                mainWindowVM.HideAdvancedPilotOptions();
            }
            else
            {
                if (btn.Tag is ATCInteractionOption)
                {
                    ATCInteractionOption option = (ATCInteractionOption)btn.Tag;
                    // Works on a clone so that resolving variables never changes the entry in
                    // ValidPhraseOptions, and clears any resolved variables left from an earlier
                    // attempt.
                    option.ActivePhraseOption = option.ValidPhraseOptions[option.ActivePhraseIndex].Clone();
                    if (option.ActivePhraseOption == null) return;
                    option.ActivePhraseOption.resolvedPhraseVariables.Clear();
                    _PilotOption = option;
                    PhraseOption dphrase = SpeechHelper.DecodePhrase(option.ActivePhraseOption);
                    if (dphrase != null)
                    {
                        option.ActiveDecodedPhrase = dphrase.Phrase;
                        option.ActiveDisplayPhrase = dphrase.DisplayPhrase;
                    }
                    if (option.ActiveDecodedPhrase.Contains("<"))
                    {
                        //
                        //  Present Remaining Options
                        DisplayPhraseOptions(option);
                    }
                    else
                    {
                        // Decoding can remove every "<" while the raw phrase still has an altitude
                        // placeholder; that case still goes to the variable boxes for the keypad.
                        if(option.ActivePhraseOption.Phrase.Contains("<Altitude"))
                        {
                            DisplayPhraseOptions(option);
                        }
                        else
                        {
                            ComChannelMgr.ActiveChannel.speechMgr.PilotPhrase = option.ActiveDecodedPhrase;
                            DisplaySelectedInteractionPhrase();
                            mainWindowVM.HideAdvancedPilotOptions();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the phrase option's display text onto the option, then works on the UI thread. It
        /// adds a pilot entry to the interaction list, selects it and scrolls the grid to it.
        /// UpdateLayout runs first so the new row exists before ScrollIntoView. It also appends the
        /// spoken phrase to the conversation in gold.
        /// </summary>
        void DisplaySelectedInteractionPhrase()
        {
            _PilotOption.ActiveDisplayPhrase = PilotOption.ActivePhraseOption.DisplayPhrase;
            Application.Current.Dispatcher.Invoke(() =>
            {
                ATCInteraction atcInt = new ATCInteraction { DisplayIconName = "../Resources/PilotFacingLeft.png", DisplayPhrase = PilotOption.ActiveDisplayPhrase, SpokenPhrase = ComChannelMgr.ActiveChannel.speechMgr.PilotPhrase, DisplayForecolor = "DarkOrange" };
                mainWindowVM.ATCInteractions.Add(atcInt);
                mainWindowVM.CurrentATCInteraction = mainWindowVM.ATCInteractions.Last();
                MainWindowVM.mnWindow.dataGridATCInteractions.UpdateLayout();
                MainWindowVM.mnWindow.dataGridATCInteractions.ScrollIntoView(atcInt);
                mainWindowVM.AddConversationText(ComChannelMgr.ActiveChannel.speechMgr.PilotPhrase, Brushes.Gold);
            });
        }
        #endregion

        void DisplayValueOptions(string Phrase)
        {
            List<string> values = Phrase.Split(' ').Where(w => w.Trim().Length > 0 && w.Trim().First() == '<').ToList();
        }

        /// <summary>
        /// Toggles the keypad, using a Height of 0 as hidden. Opening sets the caller id to
        /// "Altitude", a height of 250 and clears the entry. A second click while open closes it.
        /// </summary>
        void ShowAltitudeKeyPad(ImageButton AltButton)
        {
            if (AltButton == null) return;
            activeAltButton = AltButton;
            if (numKeyPad == null) CreateNumKeypad();
            if (numKeyPad.Height == 0)
            {
                numKeyPad.callerId = "Altitude";
                numKeyPad.Height = 250;
                numKeyPad.Clear();
            }
            else
            {
                numKeyPad.Height = 0;
            }
        }

        /// <summary>
        /// Created once and added to mainGrid hidden at zero height, so its Back and Accept
        /// handlers are wired only once.
        /// </summary>
        void CreateNumKeypad()
        {
            numKeyPad = new NumericEntryPanel();
            numKeyPad.Clear();
            numKeyPad.Height = 0;
            numKeyPad.Background = Brushes.Black;
            numKeyPad.BorderBrush = Brushes.Aqua;
            numKeyPad.BorderThickness = new Thickness(3);
            numKeyPad.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            numKeyPad.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            numKeyPad.btnBack.Click += onNumKeyPadBackBtn_Clicked;
            numKeyPad.btnAccept.Click += onNumKeyPadAcceptBtn_Clicked;
            mainGrid.Children.Add(numKeyPad);
        }

        void onNumKeyPadBackBtn_Clicked(object sender, RoutedEventArgs e)
        {
            numKeyPad.Height = 0;
        }

        /// <summary>
        /// Values from 1 to 599 are read as hundreds of feet: 350 becomes 35000 and 45 becomes
        /// 4500, while 5000 stays 5000 and 0 stays 0.
        /// </summary>
        void onNumKeyPadAcceptBtn_Clicked(object sender, RoutedEventArgs e)
        {
            activeNumericValue = (decimal)numKeyPad.value;
            if (numKeyPad.callerId == "Altitude" && activeAltButton != null)
            {
                if (activeNumericValue > 0 && activeNumericValue < 600) activeNumericValue = activeNumericValue * 100;
                // The entered altitude replaces "<Altitude>" in both the spoken and the displayed
                // phrase, with the aircraft's transition altitude (18000 when no aircraft is loaded)
                // passed to both formatters.
                int transitionAltitude = DataMgr.userAcft?.CurrentTransitionAltitude ?? 18000;
                // Only the exact "<Altitude>" token is replaced, with phonetic text in the spoken
                // phrase and an altitude string in the display phrase, and the result is decoded
                // again.
                PhraseOption dphrase = SpeechHelper.DecodePhrase(new PhraseOption { Phrase = PilotOption.ActivePhraseOption.Phrase.Replace("<Altitude>", SpeechGenerator.GenerateAltitudePhonetic((int)activeNumericValue, transitionAltitude, null, false)), DisplayPhrase = PilotOption.ActivePhraseOption.DisplayPhrase.Replace("<Altitude>", Helper.CreateAltitudeString((int)activeNumericValue, transitionAltitude)) }, false);
                if (dphrase != null)
                {
                    PilotOption.ActivePhraseOption.Phrase = dphrase.Phrase;
                    PilotOption.ActivePhraseOption.DisplayPhrase = dphrase.DisplayPhrase;
                }

                // The keypad button then shows the whole-number altitude that was used.
                activeAltButton.Text = ((int)activeNumericValue).ToString();
                ComChannelMgr.ActiveChannel.speechMgr.PilotPhrase = PilotOption.ActivePhraseOption.Phrase;
                DisplaySelectedInteractionPhrase();
                mainWindowVM.HideAdvancedPilotOptions();
            }
        }
    }
}
