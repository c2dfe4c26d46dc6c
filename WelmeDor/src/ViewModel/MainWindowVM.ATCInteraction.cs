/*
 * Drives the pilot side of the radio panel in the main window view model. Pilot options come from
 * OptionsMgr and become buttons; in VFR they are first filtered by the active controller type. A
 * click either opens the advanced phrase panel or decodes the first phrase, logs it and rebuilds
 * the buttons. Speech-exchange events add coloured rows to the ATCInteractions grid and lines to
 * an optional conversation file, where the brush passed also picks the speaker label. ATC
 * exchanges also refresh a static assignments row and append a row of info buttons. UI changes go
 * through Application.Current.Dispatcher.Invoke, which runs inline when already on the UI thread.
 */
using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Speech.Recognition;
using System.Windows.Media;
using System.Windows.Controls;
using System.Threading.Tasks;
using P2ADataLinq.Speech;
using WelmeDor.Panels.Controls;
using WelmeDor.Utilities;
using WelmeDor.UIControls;
using WelmeDor.Panels;
using P2ADataLinq.Data;
using System.Printing;
using System.Xml.Serialization;
using System.IO;
using System.Net.Http;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using P2ADataLinq.Licensing;
using P2ADataLinq.Utilities;
using System.Security.Cryptography.X509Certificates;
using System.Speech.Synthesis;
using WelmeDor.Map;

namespace WelmeDor.ViewModel
{
    public partial class MainWindowVM : VMBase
    {
        #region "External Pilot Interactions" 

        /// <summary>
        /// Hides the advanced options panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onpilotPhraseOptionsPanelBackBtn_Clicked(object sender, EventArgs e)
        {
            // Back button of the advanced phrase panel; slides the fly-in out without changing any
            // option state.
            pilotPhraseOptionsFlyIn.FlyOut();
        }

        /// <summary>
        /// Safe to call from any thread because the check and the fly-out both run on the
        /// dispatcher.
        /// </summary>
        public void HideAdvancedPilotOptions()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A panel height of 0 is treated as already hidden, so FlyOut is only asked for
                // while the panel is showing.
                if ((pilotPhraseOptionsFlyIn != null) && (pilotPhraseOptionsPanel.Height != 0))
                {
                    pilotPhraseOptionsFlyIn.FlyOut();
                }
            });
        }

        /// <summary>
        /// Decodes the option's active phrase. If the result still holds a '&lt;', the option goes
        /// to the advanced panel. Otherwise the phrase is logged as an orange pilot row and as
        /// "Suggested:" conversation text. The option buttons are rebuilt in every case, even when
        /// ActivePhraseOption is null.
        /// </summary>
        private void ProcessSelectedPilotOption(ATCInteractionOption option)
        {
            if (option.ActivePhraseOption != null)
            {
                PhraseOption decodedPhrase = SpeechHelper.DecodePhrase(option.ActivePhraseOption, true);
                // When DecodePhrase returns null, ActiveDecodedPhrase and ActiveDisplayPhrase keep
                // whatever values they held before, and those values drive the check below.
                if (decodedPhrase != null)
                {
                    option.ActiveDecodedPhrase = decodedPhrase.Phrase;
                    option.ActiveDisplayPhrase = decodedPhrase.DisplayPhrase;
                }
                // A '<' anywhere in the decoded text sends the option to the advanced panel
                // instead of logging it, so nothing is added to the grid or the file on that path.
                if (!string.IsNullOrEmpty(option.ActiveDecodedPhrase) && option.ActiveDecodedPhrase.Contains("<"))
                {
                    DisplayAdvancedPilotOptions(option);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ATCInteraction atcinteraction = new ATCInteraction()
                        {
                            DisplayIconName = "../Resources/PilotFacingLeft.png",
                            DisplayPhrase = option.ActiveDisplayPhrase,
                            SpokenPhrase = option.ActiveDecodedPhrase,
                            DisplayForecolor = "DarkOrange"
                        };
                        ATCInteractions.Add(atcinteraction); // Textual pilot interaction

                        // UpdateLayout forces a layout pass so the grid has processed the new row
                        // before ScrollIntoView is asked to reach it; the same three steps follow
                        // every Add in this class.
                        CurrentATCInteraction = ATCInteractions.Last();
                        mnWindow.dataGridATCInteractions.UpdateLayout();
                        mnWindow.dataGridATCInteractions.ScrollIntoView(atcinteraction);

                    });

                    // Gold maps to the "Suggested:" label in AddConversationText.
                    AddConversationText(option.ActiveDecodedPhrase, Brushes.Gold);   
                }
            }
            // DisplayPilotInteractionOptions has no await, so it finishes inside this Invoke; its
            // bool result and task are not used here.
            Application.Current.Dispatcher.Invoke(() =>
            {
                DisplayPilotInteractionOptions();
            });
        }

        /// <summary>
        /// Click handler for every option button built below. The button's Tag carries the option,
        /// and its Name is used to fetch OptionsMgr's own instance. An unknown name or a
        /// non-ImageButton sender does nothing.
        /// </summary>
        private void onATCInteractionOptionBtnClicked(object sender, EventArgs e)
        {
            if (sender is ImageButton)
            {
                ImageButton btn = (ImageButton)sender;
                if (btn.Tag is ATCInteractionOption)
                {
                    ATCInteractionOption option = (ATCInteractionOption)btn.Tag;
                    ATCInteractionOption selectedOption = OptionsMgr.GetPilotInteractionOption(option.Name);   // Another copy of the clicked ATCInteractionOption (This one is the dupe from the static OptionsMgr

                    if (selectedOption != null)
                    {
                        // if Advanced Message Options are enabled (in the Case of Pilot messages only), then we need to offer those first
                        if (AppSettings.UseAdvancedPilotInteractions)
                        {
                            // With advanced interactions on, every click opens the advanced panel,
                            // whether or not the option has valid phrases.
                            DisplayAdvancedPilotOptions(selectedOption);
                        }
                        else // Not Advanced Pilot Options 
                        {
                            // The phrase count and the index reset are read from and written to
                            // the Tag instance, while selectedOption from OptionsMgr is the one
                            // processed. An option with no valid phrases does nothing.
                            if (option.ValidPhraseOptions.Count > 0)
                            {
                                option.ActivePhraseIndex = 0;
                                ProcessSelectedPilotOption(selectedOption); // So all pilot options default to first one available
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the option buttons from OptionsMgr's active list. It returns false when there
        /// is nothing to show and true once the panel has been replaced.
        /// </summary>
        internal async Task<bool> DisplayPilotInteractionOptions()
        {
            List<ATCInteractionOption> Options;
            Options = OptionsMgr.GetActivePilotOptions();
            if (Options == null || Options.Count == 0)
            {
                // An empty or null list clears the panel, so no stale buttons stay clickable.
                ClearPilotOptions();
                return false;
            }
            // Filtering only applies when the active channel has a controller and the flight state
            // is VFR; in IFR or with no controller, every active option is shown.
            if (ComChannelMgr.ActiveChannel.controller.ATC != null && DataMgr.FltStateMgr.CurrentStateIsVFR)
            {
                if (ComChannelMgr.ActiveChannel.controller.ATC.IsEquivalentType(P2AEnums.ATCCtlrType.APP, false))
                {
                    // For controllers that IsEquivalentType matches to APP, an option is kept if
                    // its trimmed name starts with "Report" or it lists Departed among its valid
                    // flight states.
                    Options = Options.Where(o => o.Name.Trim().StartsWith("Report") || (o.ValidFltStates.Contains(P2AEnums.FlightState.Departed))).ToList();
                }
                else if (ComChannelMgr.ActiveChannel.controller.ATC.Type == P2AEnums.ATCCtlrType.TWR)
                {
                    // At tower only "Report…" options survive. On the ground, the airborne reports
                    // are then removed, for example "Report VFR Departure", while "Report Taxi"
                    // stays. In the air, the ground reports are removed instead. Names are
                    // compared after Trim.
                    Options = Options.Where(o => o.Name.Trim().StartsWith("Report")).ToList();
                    if (DataMgr.userAcft.OnGround)
                    {
                        Options.RemoveAll((p) => new string[] { "Report VFR Patrn Location", "Report VFR Departure", "Report Approach Inbound" }.Contains(p.Name.Trim()));
                    }
                    else
                    {
                        Options.RemoveAll((p) => new string[] { "Report Clear of Active", "Report Taxi", "Report Takeoff" }.Contains(p.Name.Trim()));
                    }
                    Options.RemoveAll((p) => new string[] { "Frequency Change", "Leave Frequency", "Wx-Information" }.Contains(p.Name.Trim()));
                }
                // When VFR filtering leaves nothing, this returns false but leaves the buttons
                // from the previous call in place, unlike the empty case above, which clears them.
                if ((Options == null) || (Options.Count == 0))
                {
                    return false;
                }
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A fresh StackPanel replaces the whole scroll content each time, so old buttons
                // and their Click handlers are dropped together.
                StackPanel pnl = new StackPanel();
                foreach (ATCInteractionOption option in Options)
                {
                    ImageButton btn = new ImageButton() { ImageSource = "Radio-A24E_Trans64.png", Foreground = "Aqua", Tag = option, Text = option.Name };
                    btn.Click += onATCInteractionOptionBtnClicked;
                    pnl.Children.Add(btn);
                }
                mnWindow.scrollOptions.Content = pnl;
            });
            return true;
        }

        private void ClearPilotOptions()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                StackPanel pnl = new StackPanel();
                mnWindow.scrollOptions.Content = pnl;
            });
        }

        /// <summary>
        /// Builds the same button as DisplayPilotInteractionOptions, but inserts it at a given
        /// position. An unknown option name adds nothing; an index beyond the panel's child count
        /// makes Insert throw.
        /// </summary>
        private void InsertPilotInteractionOption(StackPanel pnl, string optionName, int index)
        {
            ATCInteractionOption option = OptionsMgr.GetPilotInteractionOption(optionName);
            if (option != null)
            {
                ImageButton btn = new ImageButton() { ImageSource = "Radio-A24E_Trans64.png", Foreground = "Aqua", Tag = option, Text = option.Name };
                btn.Click += onATCInteractionOptionBtnClicked;
                pnl.Children.Insert(index, btn);
            }
        }

      #endregion
        /// <summary>
        /// Toggles the flight-state chooser. It creates the panel and fly-in once and adds the
        /// panel to gridMain with height 0. After that, a height of 0 means hidden and triggers a
        /// 250 by 250 fly-in from the left; any other height flies it out.
        /// </summary>
        internal void DisplayFltStateChoice()
        {
            if (enumList == null)
            {
                enumList = new EnumListChoicePanel(this);
                enumList.Width = 250;
                enumList.Height = 0;
                enumListFlyIn = new ControlFlyIn();
                gridMain.Children.Add(enumList);

            }
            if (enumList.Height == 0)
            {
                // displayEnum is set to FlightState.Unknown before every fly-in.
                enumList.displayEnum = P2AEnums.FlightState.Unknown;
                enumListFlyIn.FlyIn(mainMap, enumList, P2AEnums.FlyInFromLocation.Left, 250, 250, false, false);
            }
            else
            {
                enumListFlyIn.FlyOut();
            }
        }

        /// <summary>
        /// Closes the chooser if it was ever created, then raises CurrentFltState so bindings
        /// re-read the state and clears the FltStateSelectionChanging flag. The notification and
        /// the flag reset happen even when no chooser exists.
        /// </summary>
        public void enumFltStateHide()
        {
            if (enumListFlyIn != null)
            {
                enumListFlyIn.FlyOut();
            }
            RaisePropertyChanged("CurrentFltState");
            FltStateSelectionChanging = false;
        }

        #region "ATC Messaging"
        /// <summary>
        /// Gets the list of textural ATC broadcasts that have occurred
        /// </summary>
        public ObservableCollection<ATCInteraction> ATCInteractions
        {
            get
            {
                return _ATCInteractions;
            }
            set
            {
                // object.Equals on a collection compares references, so assigning the same
                // collection raises no notification, while a different collection with equal
                // contents does.
                if (object.Equals(this.ATCInteractions, value))
                {
                    return;
                }

                _ATCInteractions = value;
                this.RaisePropertyChanged("ATCInteractions");
            }
        }
        
        #region "Atc Interactions" 

        /// <summary>
        /// Handler for speech-exchange events. Each case adds a grid row with its own icon and
        /// colour, then writes conversation text whose brush selects the file label. A null
        /// exchange is ignored and unknown event types only write a debug line.
        /// </summary>
        private void onSpeechExchangeEventFired(SpeechExchangeEventType type, SpeechExchange speechExchange)
        {
            if (speechExchange == null) return;
            switch (type)
            {
                case SpeechExchangeEventType.AtcExchangeStarted:
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ATCInteraction atcinteraction = new ATCInteraction()
                        {
                            DisplayIconName = "../Resources/TowerWhite256.png",
                            DisplayPhrase = speechExchange.DisplayPhrase,
                            SpokenPhrase = speechExchange.InitialPhrase,
                            DisplayForecolor = "AliceBlue"
                        };
                        ATCInteractions.Add(atcinteraction);

                        CurrentATCInteraction = ATCInteractions.Last();
                        mnWindow.dataGridATCInteractions.UpdateLayout();
                        mnWindow.dataGridATCInteractions.ScrollIntoView(atcinteraction);

                        // Only AtcExchangeStarted refreshes the info buttons. This call is already
                        // on the dispatcher, so the nested Invoke inside runs inline.
                        DisplayATCInteractionInfo(type, speechExchange);

                    });
                    AddConversationText(speechExchange.DisplayPhrase, Brushes.AliceBlue);
                    // The copilot suggestion row needs DisplayPilotResponses plus a ResponsePhrase
                    // longer than two characters that contains '~'. For example, "~" alone (length
                    // 1) adds no row.
                    if (AppSettings.DisplayPilotResponses && !string.IsNullOrEmpty(speechExchange.ResponsePhrase) && speechExchange.ResponsePhrase.Length > 2 &&speechExchange.ResponsePhrase.Contains("~"))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ATCInteraction atcinteraction = new ATCInteraction()
                            {
                                DisplayIconName = "../Resources/Copilot.png",
                                DisplayPhrase = speechExchange.DisplayResponsePhrase,
                                SpokenPhrase = speechExchange.ResponsePhrase,
                                DisplayForecolor = "Gold"
                            };
                            ATCInteractions.Add(atcinteraction);
                            CurrentATCInteraction = ATCInteractions.Last();
                            mnWindow.dataGridATCInteractions.UpdateLayout();
                            mnWindow.dataGridATCInteractions.ScrollIntoView(atcinteraction);

                        });
                    }
                    // The suggested-response file line depends only on DisplayResponsePhrase being
                    // longer than one character, not on DisplayPilotResponses, so it can be
                    // written even when no copilot row was shown.
                    if (!String.IsNullOrEmpty(speechExchange.DisplayResponsePhrase) && speechExchange.DisplayResponsePhrase.Length > 1)
                    {
                        AddConversationText(speechExchange.DisplayResponsePhrase, Brushes.Gold);
                    }
                    break;
                case SpeechExchangeEventType.PilotExchangeStarted:
                case SpeechExchangeEventType.PilotInfoExchangeStarted:
                    // DisplayPilotSpeech only controls the grid row; the "Pilot:" line in the
                    // conversation file is written either way.
                    if (AppSettings.DisplayPilotSpeech)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ATCInteraction atcinteraction = new ATCInteraction()
                            {
                                DisplayIconName = "../Resources/PilotSpeakingLeft64.png",
                                DisplayPhrase = speechExchange.DisplayResponsePhrase,
                                SpokenPhrase = speechExchange.ResponsePhrase,
                                DisplayForecolor = "Lime"
                            };
                            ATCInteractions.Add(atcinteraction); // Textual pilot interaction

                            CurrentATCInteraction = ATCInteractions.Last();
                            mnWindow.dataGridATCInteractions.UpdateLayout();
                            mnWindow.dataGridATCInteractions.ScrollIntoView(atcinteraction);

                        });
                    }
                    AddConversationText(speechExchange.DisplayResponsePhrase, Brushes.Lime);
                    break;
                case SpeechExchangeEventType.NextControllerMessage:
                    // Next-controller rows carry no SpokenPhrase, and Red maps to the "Next Wpt:"
                    // file label.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ATCInteraction atcinteraction = new ATCInteraction()
                        {
                            DisplayIconName = "../Resources/Cancel.png",
                            DisplayPhrase = speechExchange.InitialPhrase,
                            DisplayForecolor = "Red"
                        };
                        ATCInteractions.Add(atcinteraction);
                        CurrentATCInteraction = ATCInteractions.Last();
                        mnWindow.dataGridATCInteractions.UpdateLayout();
                        mnWindow.dataGridATCInteractions.ScrollIntoView(atcinteraction);

                    });
                    AddConversationText(speechExchange.InitialPhrase, Brushes.Red);
                    break;
                case SpeechExchangeEventType.PhraseRejected:
                    // Rejected phrases show DisplayPhrase in the grid but log InitialPhrase to the
                    // file under the "Info:" label.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ATCInteraction atcinteraction = new ATCInteraction()
                        {
                            DisplayIconName = "../Resources/delete1.png",
                            DisplayPhrase = speechExchange.DisplayPhrase,
                            DisplayForecolor = "Aqua"
                        };
                        ATCInteractions.Add(atcinteraction);

                        CurrentATCInteraction = ATCInteractions.Last();
                        mnWindow.dataGridATCInteractions.UpdateLayout();
                        mnWindow.dataGridATCInteractions.ScrollIntoView(atcinteraction);

                    });
                    AddConversationText(speechExchange.InitialPhrase, Brushes.Aqua);
                    break;
                default:
                    Debug.WriteLine("Unexpected SpeechExchange event fired");
                    break;
            }
        }
        #endregion

        #region "Conversation/Atc Interactions"

        /// <summary>
        /// Writes text to the Conversation Log file, if enabled.
        /// </summary>
        /// <param name="txt">Text to add</param>
        /// <param name="txtColor">Color that selects the speaker label</param>
        internal void AddConversationText(string txt, Brush txtColor)
        {
            // The whole write runs on the UI thread. When the file option is off, the name is
            // empty or its directory does not exist, nothing is written and no error is raised;
            // the return below only leaves the lambda.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (AppSettings.ConversationTextFileEnabled)
                {
                    if (string.IsNullOrEmpty(AppSettings.ConversationTextFileName)) return;
                    var filepath = AppSettings.ConversationTextFileName;
                    if (Directory.Exists(Path.GetDirectoryName(filepath)))
                    {
                        StringBuilder sb = new StringBuilder();
                        // The label is chosen by reference comparison with the shared Brushes
                        // instances. Any other brush, even one of the same colour, gets no label.
                        if (txtColor == Brushes.Aqua)
                        { 
                            sb.Append("     Info: ");
                        } 
                        else if (txtColor == Brushes.AliceBlue)
                        { 
                            sb.Append("     ATC: ");
                        }
                        else if (txtColor == Brushes.Lime)
                        {
                            sb.Append("     Pilot: ");
                        }
                        else if (txtColor == Brushes.Gold)
                        {
                            sb.Append("     Suggested: ");
                        }
                        else if (txtColor == Brushes.Red)
                        {
                            sb.Append("     Next Wpt: ");
                        }

                        // A null txt becomes an empty string, so a label-only line is still
                        // written.
                        sb.Append((txt ?? string.Empty).Trim());

                        try
                        {
                            // A new file is created with the line untrimmed, keeping the
                            // five-space indent. Later lines are appended after Trim, which
                            // removes that indent.
                            if (!File.Exists(filepath))
                            {
                                using (StreamWriter sw = File.CreateText(filepath))
                                {
                                    sw.WriteLine(sb.ToString());
                                    sw.Close();
                                    sw.Dispose();
                                }
                            }
                            else
                            {
                                using (StreamWriter sw = File.AppendText(filepath))
                                {
                                    sw.WriteLine(sb.ToString().Trim());
                                    sw.Close();
                                    sw.Dispose();
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Write failures are logged with the current time and swallowed, so a
                            // locked or read-only file never interrupts the speech flow.
                            Log.Error("Unable to write Conversation Text. " + DateTime.Now.ToString() + "\nError: " + ex.ToString());
                        }
                    }
                }                 
            });
        }
        
        /// <summary>
        /// Empties the grid, clears the selection and removes both info-button panels. The
        /// conversation file is left untouched.
        /// </summary>
        private void ClearConversationText()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ATCInteractions.Clear();
                CurrentATCInteraction = null;
                mnWindow.dataGridATCInteractions.UpdateLayout();

                mnWindow.panelInfoBtns.Children.Clear();
                mnWindow.panelStaticInfoBtns.Children.Clear();
            });
        }
        /// <summary>
        /// Gets or sets the Current ATCInteraction 
        /// </summary>
        public ATCInteraction CurrentATCInteraction
        {
            get
            {
                return _CurrentATCInteraction;
            }
            set
            {
                // Event handlers set this to the row just added, so setting the same row again
                // raises no change notification.
                if (object.Equals(_CurrentATCInteraction, value))
                {
                    return;
                }
                _CurrentATCInteraction = value;
                this.RaisePropertyChanged("CurrentATCInteraction");
            }
        }
        private ATCInteraction _CurrentATCInteraction;
        #endregion

        /// <summary>
        /// Gets or sets the Current Pilot ATCInteractionOption 
        /// </summary>
        public ATCInteractionOption SelectedPilotInteractionOption
        {
            get
            {
                return _SelectedPilotInteractionOption;
            }
            set
            {
                // Reassigning the same option raises no change notification.
                if (object.Equals(_SelectedPilotInteractionOption, value))
                {
                    return;
                }
                _SelectedPilotInteractionOption = value;
                this.RaisePropertyChanged("SelectedPilotInteractionOption");
            }
        }
        #endregion


        #region "ATC Info"

        /// <summary>
        /// Per-exchange info buttons get a margin of 3; the static buttons in DisplayStaticATCInfos
        /// are created without one.
        /// </summary>
        private ATCInfoButton GetNewInfoBtn()
        {
            ATCInfoButton btn = new ATCInfoButton()
            {
                Margin = new Thickness(3)
            };
            return btn;
        }

        private void DisplayATCInteractionInfo(SpeechExchangeEventType type, SpeechExchange speechExchange)
        {
            // Only AtcExchangeStarted events with an exchange show info buttons; every other type
            // returns at once.
            if ((speechExchange == null) || (type != SpeechExchangeEventType.AtcExchangeStarted)) return;
            Application.Current.Dispatcher.Invoke(() =>
            {
                DisplayATCInfos(speechExchange.ATCInfos);
            });
        }

        /// <summary>
        /// Rebuilds the static assignments row in the order of staticInfoTitles. The panel is
        /// cleared before the setting check, so with ShowATCAssignments off the row ends up empty.
        /// </summary>
        internal void DisplayStaticATCInfos(List<ATCInfo> ATCInfos)
        {
            mnWindow.panelStaticInfoBtns.Children.Clear();
            if (AppSettings.ShowATCAssignments)
            {
                ATCInfo info;
                foreach (string staticInfoTitle in staticInfoTitles)
                {
                    switch (staticInfoTitle)
                    {
                        case "CallSign":
                            // Find returns the entry object from the caller's list. Its Info (and,
                            // for the altimeter, its Title) is changed in place, so
                            // DisplayATCInfos later shows the changed values in the exchange row
                            // too.
                            info = ATCInfos.Find(i => i.Title == "CallSign");
                            if (info == null) info = new ATCInfo("CallSign", "", ATCInfoType.CallSign);
                            // The call sign always comes from the current aircraft profile,
                            // replacing any value the exchange supplied, or "- - - -" when no
                            // profile is loaded.
                            if (AircraftProfileMgr.CurrentAcftProfile != null) info.Info = AircraftProfileMgr.CurrentAcftProfile.CallSign;
                            else info.Info = "- - - -";
                            break;
                        case "Altimeter":
                            info = ATCInfos.Find(i => i.Title == "Altimeter");
                            if (info == null) info = new ATCInfo("Altimeter", "", ATCInfoType.Altimeter);
                            // English units label the entry "Altimeter" and any other units "QNH".
                            // The exchange's own value is kept when present; otherwise the
                            // aircraft's current altimeter is used only when it is above zero.
                            if (AppSettings.UnitsOfMeasure == P2AEnums.InternationalUnitValue.English)
                                info.Title = "Altimeter";
                            else info.Title = "QNH";
                            if (string.IsNullOrWhiteSpace(info.Info))
                            {
                                if (DataMgr.userAcft.CurrentAltimeter > 0) info.Info = DataMgr.userAcft.CurrentAltimeterUnitsStr;
                                else info.Info = "- - - -";
                            }
                            break;
                        case "Squawk":
                            // Squawk, controller and altitude entries are always created fresh
                            // from ATCMgr, ignoring what the exchange sent. A missing or zero
                            // value shows "- - - -".
                            info = new ATCInfo("Squawk Code", "", ATCInfoType.Squawk);
                            if (!string.IsNullOrEmpty(ATCMgr.AssignedSquawkCode))
                            {
                                info.Info = ATCMgr.AssignedSquawkCode;
                            }
                            else info.Info = "- - - -";
                            break;
                        case "AssignedController":
                            info = new ATCInfo("Assigned Ctlr", "", ATCInfoType.Controller);
                            if (ATCMgr.AssignedController != null)
                            {
                                info.Title = "Assigned Ctlr";
                                info.Info = ATCMgr.AssignedController.FullName + " " + ATCMgr.AssignedController.FrequencyStr;
                            }
                            else
                            {
                                info.Info = "- - - -";
                            }
                            break;
                        case "AssignedAltitude":
                            var name = "Assigned Alt";
                            // The label switches to "VFR Altitude" while VFR flight following is
                            // active.
                            if (DataMgr.userAcft.VFRFlightFollowingActivated) name = "VFR Altitude";
                            info = new ATCInfo(name, "", ATCInfoType.Altitude);
                            if (ATCMgr.AssignedAltitude > 0)
                            {
                                info.Info = ATCMgr.AssignedAltitude.ToString();
                            }
                            else info.Info = "- - - -";
                            break;
                        default:
                            info = null;
                            break;
                    }
                    ATCInfoButton btn = new ATCInfoButton();

                    btn.Title = info.Title;
                    btn.Info = info.Info;
                    // The entry's own colours win; otherwise the per-type defaults are indexed by
                    // the integer value of its ATCInfoType.
                    if (string.IsNullOrEmpty(info.BackgroundColor)) btn.Background = ATCInfoColors.Background[(int)info.Type];
                    else btn.Background = info.BackgroundColor;
                    if (string.IsNullOrEmpty(info.ForegroundColor)) btn.ForegroundColor = ATCInfoColors.Foreground[(int)info.Type];
                    else btn.ForegroundColor = info.ForegroundColor;
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        mnWindow.panelStaticInfoBtns.Children.Add(btn);         // Add directly to the [main}Panel
                    });
                }
            }
        }

        /// <summary>
        /// An empty list returns before anything changes, leaving both panels as they were.
        /// Otherwise the static row is refreshed, and one new horizontal row of buttons is appended
        /// per call; rows accumulate until ClearConversationText.
        /// </summary>
        internal void DisplayATCInfos(List<ATCInfo> ATCInfos)
        {
            if (ATCInfos.Count == 0) return;
            Application.Current.Dispatcher.Invoke(() =>
            {
                // DisplayStaticATCInfos runs before the loop below, so its in-place edits to
                // matching entries show in this exchange's row.
                DisplayStaticATCInfos(ATCInfos);

                if (ATCInfos.Count > 0)
                {
                    StackPanel sp = new StackPanel()
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal
                    };
                    foreach (var atcInfo in ATCInfos)
                    {
                        ATCInfoButton btn = GetNewInfoBtn();

                        btn.Title = atcInfo.Title;
                        btn.Info = atcInfo.Info;
                        if (string.IsNullOrEmpty(atcInfo.BackgroundColor)) btn.Background = ATCInfoColors.Background[(int)atcInfo.Type];
                        else btn.Background = atcInfo.BackgroundColor;
                        if (string.IsNullOrEmpty(atcInfo.ForegroundColor)) btn.ForegroundColor = ATCInfoColors.Foreground[(int)atcInfo.Type];
                        else btn.ForegroundColor = atcInfo.ForegroundColor;

                        sp.Children.Add(btn);
                    }
                    mnWindow.panelInfoBtns.Children.Add(sp);

                    
                    // The horizontal scrollbar is set to Disabled and then back to Auto before
                    // BringIntoView scrolls to the new row.
                    mnWindow.scrollInfoBtnScroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    mnWindow.scrollInfoBtnScroller.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    sp.BringIntoView();
                }
            });
        }

        /// <summary>
        /// Reacts to controller property changes by name; names other than these four are ignored.
        /// </summary>
        private void onControllerPropertyChanged(object sender, P2A_PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            switch (propertyName)
            {
                case "TaxiPath":
                    // NewValue is cast directly to string for the info display. The map update
                    // instead reads the aircraft's current TaxiRoute, not the event value.
                    DisplayTaxiPathInfo((string)e.NewValue);
                    OnTaxiPathChanged(DataMgr.userAcft.TaxiRoute);
                    break;
                case "IFR Clearance":
                    DisplayIFRClearanceInfo();
                    break;
                case "VFR Clearance":
                // VFR clearance and flight-following changes both refresh the same VFR clearance
                // display.
                case "VFR Flight Following":
                    DisplayVFRClearanceInfo();
                    break;
            }
        }
        #endregion
    }
}
