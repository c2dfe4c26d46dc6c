/*
 * Handles the main window's toggle buttons and hotkeys that open or close side panels and resize
 * parts of the window: the airport/waypoint info panel, the aircraft profile panel, the frequency
 * panel, the separate frequency window, the map area, the comm interaction strip and the
 * comm/performance column. Each fly-in panel is created on its first click, added to gridMain and
 * then slid in or out through its own ControlFlyIn, with a Width or Height of 0 read as "closed".
 * The show/hide pairs for window regions store the size they remove in shared fields
 * (MainWindowHeight, gridCommAreaHeight, ComAreaWidth), so a show call only restores a sensible
 * size after the matching hide has run. Button captions double as state, and the command
 * properties raise change notifications only when the value really changes.
 */
#region

using HtmlAgilityPack;
using MoonPdfLib;
using Newtonsoft.Json.Linq;
using NLog;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Licensing;
using P2ADataLinq.P2AEnums;
using WelmeDor.Map;
using WelmeDor.Panels;
using WelmeDor.Panels.AptInfo;
using WelmeDor.Panels.FltPlanPanels;
using WelmeDor.Utilities;
using Spire.Pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Speech.Synthesis;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace WelmeDor.ViewModel
{
    public partial class MainWindowVM : VMBase
    {
        #region Public Methods


        /// <summary>
        /// Chooses what the Info button should show, first an airport, otherwise a waypoint, and
        /// then opens, switches or closes the info panel. Sources are tried in order: the connected
        /// sim's aircraft, the active info item on the map, the visible procedure panel's ICAO, the
        /// flight plan procedure panel's airport, and finally the airport nearest the map centre.
        /// </summary>
        private void InfoBtnClicked()
        {
            Airport infoAir = null;
            Wpt infoWpt = null;

            if (DataMgr.userAcft != null && P2ASIM.IsConnected)
            {
                // On the ground, or with no ATC plan destination, the nearest airport is used.
                // Airborne with a filed destination, the destination is used.
                if (DataMgr.userAcft.OnGround || DataMgr.ATCFltPlan == null ||
                  DataMgr.ATCFltPlan.DestinationAirport == null)
                    infoAir = DataMgr.userAcft.NearestAirport;
                else
                    infoAir = DataMgr.ATCFltPlan.DestinationAirport;
            }
            else if (AppVars.ActiveInfoItem != null && AppVars.ActiveInfoItem.GetType().Equals(typeof(Wpt)))
            {
                // The Tag holds the nav object behind the waypoint, and its runtime type picks the
                // target. GetType().Equals is an exact type match, so a subclass of Airport,
                // Runway and so on falls through to the next test.
                if (((Wpt)AppVars.ActiveInfoItem).Tag != null)
                {
                    if (((Wpt)AppVars.ActiveInfoItem).Tag.GetType().Equals(typeof(Airport)))
                        infoAir = (Airport)((Wpt)AppVars.ActiveInfoItem).Tag;

                    else if (((Wpt)AppVars.ActiveInfoItem).Tag.GetType().Equals(typeof(Runway)))
                        infoAir = ((Runway)((Wpt)AppVars.ActiveInfoItem).Tag).Airport;

                    else if (((Wpt)AppVars.ActiveInfoItem).Tag.GetType().Equals(typeof(TERPLeg)))
                    {
                        // A procedure leg resolves to an airport through its owning approach, STAR
                        // or SID. Without an owner it resolves through its final approach, or
                        // through a runway found at its FAPt fix. If none of these apply, the leg
                        // itself becomes the waypoint, and an owner of any other type does the
                        // same.
                        TERPLeg plg = (TERPLeg)((Wpt)AppVars.ActiveInfoItem).Tag;
                        if (plg.Owner != null)
                        {
                            if (plg.Owner.GetType().Equals(typeof(Approach)))
                            {
                                infoAir = ((Approach)plg.Owner).Airport;
                            }
                            else if (plg.Owner.GetType().Equals(typeof(STARSegment)))
                                infoAir = ((STARSegment)plg.Owner).Airport;
                            else if (plg.Owner.GetType().Equals(typeof(SIDSegment)))
                                infoAir = ((SIDSegment)plg.Owner).Airport;
                            else
                                infoWpt = new Wpt((TERPLeg)((Wpt)AppVars.ActiveInfoItem).Tag);
                        }
                        else if (plg.FinalApproach != null)
                        {
                            infoAir = plg.FinalApproach.Airport;
                        }
                        else if (plg.NavFix != null && plg.NavFix.Type == NavFixType.FAPt)
                        {
                            // For a final approach point fix, the runway at the fix's position is
                            // looked up. If no runway is found, neither infoAir nor infoWpt is
                            // set, and the click does nothing.
                            Runway navRwy = DataMgr.GetRunway(plg.NavFix.Position);
                            if (navRwy != null)
                            {
                                // A runway from the base database is resolved again through
                                // GetAirport by ICAO code. Other runways use their own Airport
                                // reference.
                                if (navRwy.IsFromBaseDB)
                                {
                                    infoAir = DataMgr.GetAirport(navRwy.airport.IcaoCode);
                                }
                                else
                                {
                                    infoAir = navRwy.Airport;
                                }
                            }
                        }
                        else
                            infoWpt = new Wpt((TERPLeg)((Wpt)AppVars.ActiveInfoItem).Tag);
                    }
                    else if (((Wpt)AppVars.ActiveInfoItem).Tag.GetType().Equals(typeof(VOR)))
                        infoWpt = new Wpt((VOR)((Wpt)AppVars.ActiveInfoItem).Tag);

                    else if (((Wpt)AppVars.ActiveInfoItem).Tag.GetType().Equals(typeof(NDB)))
                        infoWpt = new Wpt((NDB)((Wpt)AppVars.ActiveInfoItem).Tag);

                    else if (((Wpt)AppVars.ActiveInfoItem).Tag.GetType().Equals(typeof(NavFix)))
                        infoWpt = new Wpt((NavFix)((Wpt)AppVars.ActiveInfoItem).Tag);

                }
                else
                {
                    // A waypoint without a Tag is shown as itself.
                    infoWpt = (Wpt)AppVars.ActiveInfoItem;
                    // The "TOD Pt" waypoint is redirected to the ATC destination when one exists.
                    // infoWpt stays set, but the airport check below takes priority, so the
                    // waypoint is only shown when there is no destination.
                    if (infoWpt == null || infoWpt.Identifier == "TOD Pt")
                    {
                        if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                            infoAir = DataMgr.ATCFltPlan.DestinationAirport;
                    }
                }
            }
            else if (DataMgr.userAcft != null && P2ASIM.IsConnected)
                infoAir = DataMgr.GetNearestAirport(DataMgr.userAcft.Position);

            else if (aptProcPanel != null && aptProcPanel.IsVisible && !string.IsNullOrEmpty(aptProcPanel.ICAO))
            {
                // Used only when no map item is active and no sim aircraft applies. The visible
                // airport procedure panel wins over the flight plan's procedure panel, and the
                // nearest airport to the map centre is the last resort.
                infoAir = DataMgr.GetAirport(aptProcPanel.ICAO);
            }
            else if (FltPlanVM.aptProcPanel != null && FltPlanVM.aptProcPanel.airport != null)
            {
                infoAir = FltPlanVM.aptProcPanel.airport;
            }
            else
                infoAir = DataMgr.GetNearestAirport(new GeoPoint(mainMap.Position));

            // An airport takes priority over a waypoint when both were found.
            if (infoAir != null)
            {
                // Built once on first use. Event handlers are attached only here, so they are
                // never attached twice, and Width starts at 0 so the panel counts as closed.
                if (aptInfoPanel == null)
                {
                    aptInfoPanel = new AptInfoPanel(mnWindow, mainMap, infoAir);
                    aptInfoPanelFlyIn = new ControlFlyIn();

                    aptInfoPanel.btnBack.Click += onAptInfoBackBtn_Clicked;
                    aptInfoPanel.OnApprLoadBtn_Clicked += new AptInfoPanel.ApprLoadBtn_Clicked(onApprLoadBtn_Clicked);
                    aptInfoPanel.OnApprUnLoadBtn_Clicked += new AptInfoPanel.ApprUnLoadBtn_Clicked(onApprUnLoadBtn_Clicked);
                    aptInfoPanel.onFltPlan_Modified += new AptInfoPanel.FlightPlanModified(onFltPlan_Modified);
                    aptInfoPanel.Width = 0;
                    aptInfoPanel.Margin = new Thickness(80, 140, 0, 0);
                    aptInfoPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    aptInfoPanel.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                    gridMain.Children.Add(aptInfoPanel);
                }

                // Width 0 means closed: load the airport, fly in from the right and check the Info
                // button. When it is open, the same ICAO closes it and a different ICAO only swaps
                // the airport. For example, with KSEA open, Info on KPDX switches to KPDX, and a
                // second Info on KPDX closes it.
                if (aptInfoPanel.Width == 0)
                {
                    aptInfoPanel.Airport = infoAir;

                    aptInfoPanel.Visibility = Visibility.Visible;
                    aptInfoPanelFlyIn.FlyIn(mnWindow, aptInfoPanel, FlyInFromLocation.RIGHT, 475, 250, false);

                    mnWindow.btnInfo.IsChecked = true;
                }
                else
                {
                    if (aptInfoPanel.Airport.IcaoCode == infoAir.IcaoCode)
                    {
                        aptInfoPanelFlyIn.FlyOut();
                        mnWindow.btnInfo.IsChecked = false;
                    }
                    else
                        aptInfoPanel.Airport = infoAir;
                }
            }
            else if (infoWpt != null)
            {
                // Waypoints are shown or hidden by ShowHideWptInfo, not by the airport panel.
                ShowHideWptInfo(infoWpt);
            }
        }

        /// <summary>
        /// Always enabled; the same applies to the other Can...BeClicked methods here.
        /// </summary>
        private bool CanInfoBtnBeClicked() => true;

        #endregion

        # region clearReadbackBtnClickedCommand

        //================================================================================================
        //============================== clearReadbackBtnClickedCommand ===============================
        //================================================================================================

        public VMCommand ClearReadbackBtnClickedCommand
        {
            get => _ClearReadbackBtnClickedCommand;

            set
            {
                // The Equals guard skips the assignment and notification when the same command is
                // set again. Each command property below uses the same pattern.
                if (Equals(_ClearReadbackBtnClickedCommand, value))
                    return;

                _ClearReadbackBtnClickedCommand = value;
                RaisePropertyChanged(nameof(ClearReadbackBtnClickedCommand));
            }
        }

        /// <summary>
        /// Resets the active channel's readback if a channel exists. The conversation text is
        /// cleared even when there is no active channel.
        /// </summary>
        private void ClearReadbackBtnClicked()
        {
            if (ComChannelMgr.ActiveChannel != null)
                ComChannelMgr.ActiveChannel.ResetSayItReadback();

            ClearConversationText();
        }

        private bool CanClearReadbackBtnBeClicked() => true;
        #endregion
        #region AircraftProfileBtnClickCommand

        //================================================================================================
        //============================== AircraftProfileBtnClickCommand ===============================
        //================================================================================================

        public VMCommand AircraftProfileBtnClickCommand
        {
            get => _AircraftProfileBtnClickCommand;

            set
            {
                if (Equals(_AircraftProfileBtnClickCommand, value))
                    return;

                _AircraftProfileBtnClickCommand = value;
                RaisePropertyChanged(nameof(AircraftProfileBtnClickCommand));
            }
        }

        private void AircraftProfileBtnClicked()
        {
            Log.Info("AircraftProfileBtnClicked in MainWindowVM");
            // Built on first use, with Height 0 so the panel starts closed. The profile list is
            // preselected with the current profile before the panel is first shown.
            if (acftProfilePanel == null)
            {
                acftProfilePanel = new AircraftProfilePanel();
                acftProfilePanel.Height = 0;
                acftProfilePanel.Width = 500;
                acftProfilePanel.Margin = new Thickness(70, 0, 0, 60);
                acftProfilePanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                acftProfilePanel.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                acftProfilePanel.btnBack.Click += new System.Windows.RoutedEventHandler(this.onAcftProfilePanelBackBtnClicked);
                acftProfilePanel.lbProfiles.SelectedItem = CurrentAcftProfile;
                gridMain.Children.Add(acftProfilePanel);

                acftProfileFlyIn = new ControlFlyIn();
            }

            // This panel slides up from the bottom, so Height rather than Width marks it as
            // closed.
            if (acftProfilePanel.Height == 0)
            {
                Log.Info("LoadProfiles in MainWindowVM");
                
                acftProfileFlyIn.FlyIn(mnWindow, acftProfilePanel, FlyInFromLocation.BOTTOM, 380, 250, false);
            }
            else
                acftProfileFlyIn.FlyOut();
        }
        
        private bool CanAircraftProfileBtnBeClicked() => true;

        /// <summary>
        /// Closing the panel applies a changed profile. The GPS plan's state is set to Unknown.
        /// When an ATC plan exists, the speech grammar is reloaded, and GetAwaiter().GetResult()
        /// blocks this handler until the load finishes.
        /// </summary>
        private void onAcftProfilePanelBackBtnClicked(object sender, EventArgs e)
        {
            acftProfileFlyIn.FlyOut();
            if (CurrentAcftProfile != acftProfilePanel.acftProfileVM.CurrentProfile)
            {
                CurrentAcftProfile = acftProfilePanel.acftProfileVM.CurrentProfile;
                if (DataMgr.GPSFltPlan != null)
                    DataMgr.GPSFltPlan.State = FltPlanState.Unknown;
                if (DataMgr.ATCFltPlan != null)
                    ComChannelMgr.speechRecognizer.LoadGrammar(30).GetAwaiter().GetResult();
            }

            // These notifications are raised by name even when the profile did not change, so
            // bindings always refresh after the panel closes.
            RaisePropertyChanged("UserAcftImageName");
            RaisePropertyChanged("CurrentAcftProfile");

            // Called with an empty list every time the panel closes.
            DisplayStaticATCInfos(new List<ATCInfo>());
        }


        #endregion

        #region ShowHideMapCommand

        //================================================================================================
        //============================== ShowHideMapCommand ===============================
        //================================================================================================

        public VMCommand ShowHideMapCommand
        {
            get => _ShowHideMapCommand;

            set
            {
                if (Equals(_ShowHideMapCommand, value))
                    return;

                _ShowHideMapCommand = value;
                RaisePropertyChanged(nameof(ShowHideMapCommand));
            }
        }

        private void ShowHideMapBtnClicked()
        {
            // The caption is the only state read here. Any caller of ShowMapArea or HideMapArea
            // keeps it in sync because both set it.
            if (ShowHideMapBtnText == "Hide Map")
                HideMapArea();
            else
                ShowMapArea();
        }

        internal void ShowMapArea()
        {
            mnWindow.gridMapFPLArea.Visibility = Visibility.Visible;
            mnWindow.gridBottom.Visibility = Visibility.Visible;
            // Restores the height saved by HideMapArea. Math.Max keeps it from going below 0.
            mnWindow.Height = Math.Max(0, MainWindowHeight);
            ShowHideMapBtnText = "Hide Map";
            AppSettings.MapAreaVisible = true;
            AppSettings.SaveWindowSettings(true);
        }

        internal void HideMapArea()
        {
            // The current height must be stored before shrinking, or ShowMapArea would have
            // nothing to restore.
            MainWindowHeight = Math.Max(0, mnWindow.Height);
            // With the map hidden, the window shrinks to the comm area plus 40. For example, a
            // comm area of 300 gives a 340-high window.
            double gridHeight = mnWindow.gridCommArea.Height + 40;

            mnWindow.gridMapFPLArea.Visibility = Visibility.Collapsed;
            mnWindow.gridBottom.Visibility = Visibility.Collapsed;

            mnWindow.Height = Math.Max(0, gridHeight);

            ShowHideMapBtnText = "Show Map";

            // The frequency panel is flown out when the map area is hidden.
            if (freqPanel != null)
            {
                if (freqPanel.IsVisible)                        // turn off freq panel if we showing
                {
                    if (freqPanelFlyIn != null)
                        freqPanelFlyIn.FlyOut();
                }
            }

            // Both show and hide persist the flag and window settings right away.
            AppSettings.MapAreaVisible = false;
            AppSettings.SaveWindowSettings(true);
        }

        private bool CanShowHideMap() => true;

        public string ShowHideMapBtnText
        {
            get => _ShowHideMapText;

            set
            {
                if (string.Equals(_ShowHideMapText, value, StringComparison.Ordinal))
                    return;

                _ShowHideMapText = value;
                RaisePropertyChanged(nameof(ShowHideMapBtnText));
            }
        }
        #endregion

        #region showHideCommInteractionAreaBtnClickedCommand

        //================================================================================================
        //============================== showHideCommInteractionAreaBtnClickedCommand ===============================
        //================================================================================================

        public VMCommand VMShowHideCommInteractionAreaCommand
        {
            get => _VMShowHideCommInteractionAreaCommand;

            set
            {
                if (Equals(_VMShowHideCommInteractionAreaCommand, value))
                    return;

                _VMShowHideCommInteractionAreaCommand = value;
                RaisePropertyChanged(nameof(VMShowHideCommInteractionAreaCommand));
            }
        }

        /// <summary>
        /// Collapses or restores the comm interaction strip at the top while the bottom edge stays
        /// fixed. Top moves by the strip height and Height changes by the same amount. For example,
        /// Top 100, Height 800 and a strip of 200 become Top 300 and Height 600; showing again
        /// reverses this using the stored gridCommAreaHeight.
        /// </summary>
        private void ShowHideCommInteractionArea()
        {
            if (mnWindow.gridCommArea.Visibility == Visibility.Visible)
            {
                gridCommAreaHeight = Math.Max(0, mnWindow.gridCommArea.Height);

                mnWindow.gridCommArea.Visibility = Visibility.Collapsed;

                mnWindow.Top = mnWindow.Top + gridCommAreaHeight;
                mnWindow.Height = mnWindow.Height - gridCommAreaHeight;

                ShowHideCommInteractionBtnText = "Show";
                // The map area's top margin follows the strip: 0 when the strip is hidden and the
                // strip height when it is shown.
                mnWindow.gridMapFPLArea.Margin = new Thickness(0, 0, 0, 70);
            }
            else
            {
                mnWindow.gridCommArea.Visibility = Visibility.Visible;
                mnWindow.Top = mnWindow.Top - gridCommAreaHeight;
                mnWindow.Height = mnWindow.Height + gridCommAreaHeight;
                ShowHideCommInteractionBtnText = "Hide";

                mnWindow.gridMapFPLArea.Margin = new Thickness(0, gridCommAreaHeight, 0, 70);
            }
        }

        private bool CanShowHideCommInteractionArea() => true;

        public string ShowHideCommInteractionBtnText
        {
            get => _ShowHideCommInteractionText;

            set
            {
                if (string.Equals(_ShowHideCommInteractionText, value, StringComparison.Ordinal))
                    return;

                _ShowHideCommInteractionText = value;
                RaisePropertyChanged(nameof(ShowHideCommInteractionBtnText));
            }
        }

        #endregion

        # region ShowHideCommAreaCommand

        //================================================================================================
        //============================== ShowHideCommAreaCommand ===============================
        //================================================================================================

        public VMCommand ShowHideCommAreaCommand
        {
            get => _ShowHideCommAreaCommand;

            set
            {
                if (Equals(_ShowHideCommAreaCommand, value))
                    return;

                _ShowHideCommAreaCommand = value;
                RaisePropertyChanged(nameof(ShowHideCommAreaCommand));
            }
        }

        private void ShowHideCommArea()
        {
            if (mnWindow.stackCommPerfArea.Visibility == Visibility.Visible)
                HideCommArea();
            else
                ShowCommArea();
        }

        /// <summary>
        /// ActualWidth is read before collapsing because a collapsed element measures 0.
        /// ShowCommArea reuses this stored width.
        /// </summary>
        internal void HideCommArea()
        {
            ComAreaWidth = Math.Max(0, mnWindow.stackCommPerfArea.ActualWidth);
            mnWindow.stackCommPerfArea.Visibility = Visibility.Collapsed;
            ShowHideComsBtnText = "Show Comms";

            // The interaction border's left margin moves between 0 here and 340 in ShowCommArea to
            // fill or leave the column's space.
            mnWindow.brdrATCInteractionArea.Margin = new Thickness(0, -4, 0, 0);

            // The window is resized only when the map area is hidden. The left edge moves by the
            // column width so the right edge stays put. For example, Left 500 and Width 900 with a
            // 340 column become Left 840 and Width 560.
            if (mnWindow.gridMapFPLArea.Visibility != Visibility.Visible)
            {
                mnWindow.Left += ComAreaWidth;
                mnWindow.Width -= ComAreaWidth;
            }

            // Only the flag is updated; unlike the map toggle, SaveWindowSettings is not called
            // here.
            AppSettings.CommAreaVisible = false;
        }

        internal void ShowCommArea()
        {
            // Reverses HideCommArea with the width stored there. If HideCommArea has not run yet,
            // ComAreaWidth holds whatever it was set to elsewhere.
            mnWindow.stackCommPerfArea.Visibility = Visibility.Visible;
            ShowHideComsBtnText = "Hide Comms";

            mnWindow.brdrATCInteractionArea.Margin = new Thickness(340, -4, 0, 0);

            if (mnWindow.gridMapFPLArea.Visibility != Visibility.Visible)
            {
                mnWindow.Left -= ComAreaWidth;
                mnWindow.Width += ComAreaWidth;
            }

            AppSettings.CommAreaVisible = true;
        }

        private bool CanShowHideCommArea() => true;

        public string ShowHideComsBtnText
        {
            get => _ShowHideCommAreaText;

            set
            {
                if (string.Equals(_ShowHideCommAreaText, value, StringComparison.Ordinal))
                    return;

                _ShowHideCommAreaText = value;
                RaisePropertyChanged(nameof(ShowHideComsBtnText));
            }
        }

        #endregion

        #region FreqBtnClickedCommand

        //================================================================================================
        //============================== FreqBtnClickedCommand ===============================
        //================================================================================================

        public VMCommand FreqBtnClickedCommand
        {
            get => _FreqBtnClickedCommand;

            set
            {
                if (Equals(_FreqBtnClickedCommand, value))
                    return;

                _FreqBtnClickedCommand = value;
                RaisePropertyChanged(nameof(FreqBtnClickedCommand));
            }
        }

        #endregion

        #region freqBtn2ClickedCommand

        //================================================================================================
        //============================== freqBtn2ClickedCommand ===============================
        //================================================================================================

        public VMCommand FreqBtn2ClickedCommand
        {
            get => _FreqBtn2ClickedCommand;

            set
            {
                if (Equals(_FreqBtn2ClickedCommand, value))
                    return;

                _FreqBtn2ClickedCommand = value;
                RaisePropertyChanged(nameof(FreqBtn2ClickedCommand));
            }
        }

        #endregion

        /// <summary>
        /// Toggles the docked frequency panel. Any exception is logged and swallowed, so the click
        /// never propagates an error.
        /// </summary>
        private void FreqsBtnClicked()
        {
            try
            {
                // Created once with a range of 25, targeting COM1, and with Width 0 so the first
                // click opens it.
                if (freqPanel == null)
                {
                    freqPanel = new FreqPanel();
                    freqPanel.Range = 25;
                    freqPanel.Height = 450;
                    freqPanel.Width = 0;
                    freqPanel.Margin = new Thickness(70, 0, 0, 80);
                    freqPanel.TargetCom1 = true;
                    freqPanelFlyIn = new ControlFlyIn();
                    freqPanel.HorizontalAlignment = HorizontalAlignment.Left;
                    freqPanel.VerticalAlignment = VerticalAlignment.Bottom;

                    gridMain.Children.Add(freqPanel);
                }

                if (freqPanel.Width == 0)
                {
                    // Frequencies are centred on the aircraft's position when it is known.
                    // Otherwise they use the GPS plan's departure airport, and otherwise the map
                    // centre.
                    if (DataMgr.userAcft != null && !DataMgr.userAcft.Position.IsEmpty)
                        freqPanel.Position = DataMgr.userAcft.Position;
                    else if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null)
                        freqPanel.Position = DataMgr.GPSFltPlan.DepartureAirport.Position;
                    else
                        freqPanel.Position = new GeoPoint(mainMap.Position);

                    // When neither list type is enabled, the com list is turned on instead of
                    // calling LoadFreqs. Otherwise the frequencies for the current position are
                    // loaded with the panel's Range.
                    if (!freqPanel.ShowComFreq && !freqPanel.ShowNavFreq)
                        freqPanel.ShowComFreq = true;
                    else
                        freqPanel.LoadFreqs(freqPanel.Range);

                    freqPanelFlyIn.FlyIn(mnWindow, freqPanel, FlyInFromLocation.RIGHT, 200, 150, false);
                }
                else
                    freqPanelFlyIn.FlyOut();
            }
            catch (Exception ex)
            {
                Log.Error("Frequency Btn Clicked: " + ex.ToString());
            }
        }

        private bool CanFreqsBtnBeClicked() => true;

        /// <summary>
        /// Runs whenever the frequency window closes, including when the user closes it directly,
        /// so the button and the winFreqs reference never point to a closed window.
        /// </summary>
        private void onFreqWinClosed(object sender, EventArgs e)
        {
            mnWindow.btnFreqs2.IsChecked = false;
            winFreqs = null;
        }

        /// <summary>
        /// Toggles a separate topmost frequency window; a null winFreqs means no window is open.
        /// The position and list choice follow the same rules as the docked panel.
        /// </summary>
        private void FreqsBtn2Clicked()
        {
            if (winFreqs == null)
            {
                winFreqs = new WinFreqs();

                winFreqs.Topmost = true;
                winFreqs.Closed += onFreqWinClosed;
                mnWindow.btnFreqs2.IsChecked = true;
                if (DataMgr.userAcft != null && !DataMgr.userAcft.Position.IsEmpty)
                    winFreqs.freqPanel.Position = DataMgr.userAcft.Position;
                else if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null)
                    winFreqs.freqPanel.Position = DataMgr.GPSFltPlan.DepartureAirport.Position;
                else
                    winFreqs.freqPanel.Position = new GeoPoint(mainMap.Position);

                if (!winFreqs.freqPanel.ShowComFreq && !winFreqs.freqPanel.ShowNavFreq)
                    winFreqs.freqPanel.ShowComFreq = true;
                else
                    winFreqs.freqPanel.LoadFreqs(winFreqs.freqPanel.Range);

                winFreqs.Show();
            }
            else
            {
                // Close raises Closed, so onFreqWinClosed also runs. Both paths leave winFreqs
                // null and the button unchecked.
                winFreqs.Close();
                winFreqs = null;
                mnWindow.btnFreqs2.IsChecked = false;
            }
        }

        private bool CanFreqsBtn2BeClicked() => true;

        /// <summary>
        /// The hotkey takes the same path as clicking the transponder mode button, identified by
        /// its name.
        /// </summary>
        private void OnXPDRModeKeyPressed(object sender, EventArgs e)
        {
            ComNavXPDRBtnsClicked("btnXPDRMode");
        }

        /// <summary>
        /// Flips the bound checkbox property, so the chatter toggle goes through that property's
        /// setter.
        /// </summary>
        private void OnPlayChatterKeyPressed(object sender, EventArgs e)
        {
            PlayChatterIsChecked = !PlayChatterIsChecked;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the action on the UI thread and waits for it, so this handler
        /// works whichever thread raises the key event.
        /// </summary>
        private void OnCopilotSpeakKeyPressed(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                PilotSpeak_BtnClicked();
            });
        }

        /// <summary>
        /// Toggles between minimized and normal. The null-conditional call skips the toggle when
        /// there is no dispatcher.
        /// </summary>
        private void OnMinimizeKeyPressed(object sender, EventArgs e)
        {
            Application.Current.Dispatcher?.Invoke(() =>
            {
                if (mnWindow.WindowState == WindowState.Minimized)
                    mnWindow.WindowState = WindowState.Normal;
                else
                    mnWindow.WindowState = WindowState.Minimized;

                return;
            });
        }

        #region comboBtnsClickedCommand

        //================================================================================================
        //============================== comboBtnsClickedCommand ===============================
        //================================================================================================

        public VMCommandT ComNavXPDRBtnsClickedCommand
        {
            // Unlike the other commands here, this one is a VMCommandT, so the button passes a
            // parameter such as "btnXPDRMode" to ComNavXPDRBtnsClicked.
            get => _ComNavXPDRBtnsClickedCommand;

            set
            {
                if (Equals(_ComNavXPDRBtnsClickedCommand, value))
                    return;

                _ComNavXPDRBtnsClickedCommand = value;
                RaisePropertyChanged(nameof(ComNavXPDRBtnsClickedCommand));
            }
        }

        #endregion
    }
}
