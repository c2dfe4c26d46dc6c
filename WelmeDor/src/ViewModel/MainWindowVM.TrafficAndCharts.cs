/*
 * Part of the main window view model that turns AI-traffic change events into map markers and
 * drives several toggle panels and windows. OnAITrafficPropertyChanged receives events from the
 * traffic manager, splits mixed batches into ground and airborne aircraft, and runs the add,
 * remove and clear methods on the UI dispatcher. Those methods keep GndTrafficMarkers and
 * AirTrafficMarkers in step with their overlays and with each aircraft's property-changed
 * subscription. The traffic visibility flags live on DataMgr.AITrafficMgr and are read back
 * through view-model properties. The chart, enroute and settings commands create their panel on
 * the first click and then treat a Height of zero as closed when choosing between fly-in and
 * fly-out.
 */
using GMap.NET.WindowsPresentation;
using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;
using P2ADataLinq.Data;
using P2ADataLinq.Licensing;
using WelmeDor.Map;
using WelmeDor.Panels;
using WelmeDor.Panels.Settings;
using WelmeDor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
namespace WelmeDor.ViewModel
{
    public partial class MainWindowVM : VMBase
    {

        /// <summary>
        /// Picks the ETE string for the display-type setting and returns a dash placeholder while
        /// there is no user aircraft. An unrecognised setting falls back to the destination ETE,
        /// the same as "DEST".
        /// </summary>
        public string ETEDisplayValueText
        {
            get
            {
                if (DataMgr.userAcft == null)
                    return "- - - -";

                switch (AppSettings.DistETEDisplayDisplayType)
                {
                    case "DEST":
                        return DataMgr.userAcft.GPSDestETEStr;
                    case "WPT":
                        // In "WPT" mode a vectored waypoint takes priority over the next
                        // flight-plan waypoint whenever one is set.
                        if (DataMgr.userAcft.NextVectoredWpt == null)
                            return DataMgr.userAcft.NextGPSWptETEStr;
                        return DataMgr.userAcft.NextVectoredWptETEStr;
                    case "TOD":
                        return DataMgr.userAcft.GPSTODETEStr;
                    default:
                        return DataMgr.userAcft.GPSDestETEStr;
                }
            }
        }

        public string RemainingDistETEStr
        {
            get { return DataMgr.userAcft.GPSDestDistETEStr; }
        }

        public Wpt NextWaypoint
        {
            get { return DataMgr.GPSFltPlan.NextWpt; }
        }

        /// <summary>
        /// e.NewValue carries a List&lt;AIAcft&gt; for the add and remove cases and a bool for the
        /// two visibility cases. Marker work goes through Application.Current.Dispatcher.Invoke
        /// because it touches map objects owned by the UI thread, and Invoke blocks the raising
        /// thread until that work finishes.
        /// </summary>
        private void OnAITrafficPropertyChanged(object sender, P2A_PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AITrafficLoaded":
                    ShowAirborneTraffic();
                    ShowGroundTraffic();
                    break;
                case "AITrafficAdded":
                    if (e.NewValue == null)
                        break;
                    // A batch can mix ground and airborne aircraft, so it is split on Airborne: a
                    // batch of three with one on the ground gives one ground and two air entries.
                    // Each half is added only while its layer is visible, so hidden layers get no
                    // markers here.
                    List<AIAcft> tfcBatch = (List<AIAcft>)e.NewValue;
                    List<AIAcft> GndTrfc = tfcBatch.Where(a => !a.Airborne).ToList();
                    List<AIAcft> AirTrfc = tfcBatch.Where(a => a.Airborne).ToList();
                    if (GndTrfc.Count() > 0 && AIGndTrafficIsVisible)
                        Application.Current.Dispatcher.Invoke(delegate { AddGndTraffic(GndTrfc); });
                    if (AirTrfc.Count > 0 && AIAirborneTrafficIsVisible)
                        Application.Current.Dispatcher.Invoke(delegate { AddAirTraffic(AirTrfc); });
                    break;
                // Ground and air removals arrive already separated, so these two cases pass the
                // list through without splitting.
                case "AIGndTrafficRemoved":
                    if (e.NewValue == null)
                        break;
                    List<AIAcft> removedTfc = (List<AIAcft>)e.NewValue;
                    if (removedTfc.Count() > 0 && AIGndTrafficIsVisible)
                        Application.Current.Dispatcher.Invoke(delegate { RemoveGndTraffic(removedTfc); });
                    break;
                case "AIAirTrafficRemoved":
                    if (e.NewValue == null)
                        break;
                    removedTfc = (List<AIAcft>)e.NewValue;
                    if (removedTfc.Count > 0 && AIAirborneTrafficIsVisible)
                        Application.Current.Dispatcher.Invoke(delegate { RemoveAirTraffic(removedTfc); });
                    break;
                // A mixed removal batch is split the same way as an added batch.
                case "AITrafficRemoved":
                    if (e.NewValue == null)
                        break;
                    tfcBatch = (List<AIAcft>)e.NewValue;
                    GndTrfc = tfcBatch.Where(a => !a.Airborne).ToList();
                    AirTrfc = tfcBatch.Where(a => a.Airborne).ToList();
                    if (GndTrfc.Count() > 0 && AIGndTrafficIsVisible)
                        Application.Current.Dispatcher.Invoke(delegate { RemoveGndTraffic(GndTrfc); });
                    if (AirTrfc.Count > 0 && AIAirborneTrafficIsVisible)
                        Application.Current.Dispatcher.Invoke(delegate { RemoveAirTraffic(AirTrfc); });
                    break;
                // ClearAirTraffic is called directly because it dispatches to the UI thread
                // itself, while ClearGndTraffic has to be wrapped in Dispatcher.Invoke here.
                case "AirborneTrafficVisible":
                    if (!(bool)e.NewValue)
                        ClearAirTraffic();
                    else if ((bool)e.NewValue)
                        ShowAirborneTraffic();
                    break;
                case "GroundTrafficVisible":
                    if (!(bool)e.NewValue)
                        Application.Current.Dispatcher.Invoke(delegate { ClearGndTraffic(); });
                    else
                        ShowGroundTraffic();
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// The setter returns early on an equal value, so no change notification is raised for a
        /// no-op assignment; the other command properties below follow the same pattern.
        /// </summary>
        public VMCommand AIAirTrafficVisibleCommand
        {
            get { return _AIAirTrafficVisibleCommand; }
            set
            {
                if (Equals(_AIAirTrafficVisibleCommand, value)) return;
                _AIAirTrafficVisibleCommand = value;
                RaisePropertyChanged("AIAirTrafficVisibleCommand");
            }
        }
        /// <summary>
        /// Copies the toggle's checked state into the traffic manager, which holds the only stored
        /// copy of the flag.
        /// </summary>
        private void AIAirTrafficVisible()
        {
            DataMgr.AITrafficMgr.AirborneTrafficVisible = ShowAirborneTrafficIsChecked;
        }
        /// <summary>
        /// The command is enabled only while the simulator connection is up.
        /// </summary>
        private bool CanAIAirTrafficBeVisible()
        {
            return P2ASIM.IsConnected;
        }

        /// <summary>
        /// There is no local field: the getter and setter go straight to the traffic manager's
        /// flag, so the view model cannot hold a different value from the manager.
        /// </summary>
        public bool AIAirborneTrafficIsVisible
        {
            get { return DataMgr.AITrafficMgr.AirborneTrafficVisible; }
            set
            {
                if (AIAirborneTrafficIsVisible == value) return;
                DataMgr.AITrafficMgr.AirborneTrafficVisible = value;
                RaisePropertyChanged("AIAirborneTrafficIsVisible");
            }
        }

        public VMCommand AIGndTrafficVisibleCommand
        {
            get { return _AIGndTrafficVisibleCommand; }
            set
            {
                if (Equals(_AIGndTrafficVisibleCommand, value)) return;
                _AIGndTrafficVisibleCommand = value;
                RaisePropertyChanged("AIGndTrafficVisibleCommand");
            }
        }
        /// <summary>
        /// Ground counterpart of AIAirTrafficVisible, copying ShowGroundTrafficIsChecked into the
        /// manager.
        /// </summary>
        private void AIGndTrafficVisible()
        {
            DataMgr.AITrafficMgr.GroundTrafficVisible = ShowGroundTrafficIsChecked;
        }
        private bool CanAIGndTrafficBeVisible()
        {
            return P2ASIM.IsConnected;
        }
        public bool AIGndTrafficIsVisible
        {
            get { return DataMgr.AITrafficMgr.GroundTrafficVisible; }
            set
            {
                if (AIGndTrafficIsVisible == value) return;
                DataMgr.AITrafficMgr.GroundTrafficVisible = value;
                RaisePropertyChanged("AIGndTrafficIsVisible");
            }
        }


        /// <summary>
        /// The method is async but contains no await, so it runs synchronously on the calling
        /// dispatcher thread and its Task is not observed. Each aircraft gets a marker whose Tag is
        /// the aircraft itself, which the remove methods match on, and whose Shape is an AcftMarker
        /// drawn with the blue icon.
        /// </summary>
        private async Task AddGndTraffic(List<AIAcft> newAIAcft)
        {
            if (newAIAcft == null || newAIAcft.Count == 0)
                return;

            foreach (AIAcft a in newAIAcft)
            {
                GMapMarker m = new GMapMarker(a.Position.GMapPos);
                m.ZIndex = 55;
                m.Tag = a;
                AcftMarker acftMarker = new AcftMarker(mainMap, m, "airplaneBlue321.png", a);
                acftMarker.heading = a.TrueHeading;
                m.Shape = acftMarker;
                GndTrafficMarkers.Add(m);
                overlayAIGround.AddMarker(m);
                a.P2A_PropertyChanged -= acftMarker.onAIAcft_PropertyChanged;
                a.P2A_PropertyChanged += acftMarker.onAIAcft_PropertyChanged;
            }
        }
        /// <summary>
        /// Matching uses AIAcft.Equals against each marker's Tag. Each matched marker is
        /// unsubscribed from its aircraft before it leaves the overlay and the list, so the
        /// aircraft stops updating a detached shape. An empty or non-matching input changes
        /// nothing.
        /// </summary>
        private async Task RemoveGndTraffic(List<AIAcft> oldAIAcft)
        {
            // ToList fixes the matching markers before GndTrafficMarkers is modified. RemoveAll
            // then tests against that fixed set.
            List<GMapMarker> markers = GndTrafficMarkers.Where(m => oldAIAcft.Any(a => a.Equals((AIAcft)m.Tag))).ToList();
            if (markers.Count() > 0)
            {
                markers.ForEach(DetachMarker);
                overlayAIGround.RemoveMarkerRange(markers);
                GndTrafficMarkers.RemoveAll(m => markers.Contains(m));
            }
        }
        /// <summary>
        /// Clears the markers from mainMap.Markers as well as from the overlay. The RemoveAll on
        /// the map reads GndTrafficMarkers, so it has to run before the list is cleared.
        /// </summary>
        private void ClearGndTraffic()
        {
            mainMap.Markers.RemoveAll(m => GndTrafficMarkers.Contains(m));
            GndTrafficMarkers.ForEach(DetachMarker);
            GndTrafficMarkers.Clear();
            overlayAIGround.ClearOverlay();
        }
        /// <summary>
        /// Assumes Tag is an AIAcft and Shape is an AcftMarker, as the add methods set them; any
        /// other marker passed in would throw InvalidCastException.
        /// </summary>
        private void DetachMarker(GMapMarker m)
        {
            ((AIAcft)m.Tag).P2A_PropertyChanged -= ((AcftMarker)m.Shape).onAIAcft_PropertyChanged;
        }

        /// <summary>
        /// Same construction as AddGndTraffic but with the red icon and the airborne overlay, and
        /// it ends with a map refresh that the ground version does not do.
        /// </summary>
        private async Task AddAirTraffic(List<AIAcft> newAIAcft)
        {
            if (newAIAcft == null || newAIAcft.Count == 0) return;
            // Aircraft with equal Position values, under whatever equality Position's type
            // defines, collapse to the first one, so two entries at the same position produce a
            // single marker.
            newAIAcft = newAIAcft.DistinctBy(a => a.Position).ToList();
            foreach (AIAcft a in newAIAcft)
            {
                GMapMarker m = new GMapMarker(a.Position.GMapPos);
                m.ZIndex = 55;
                m.Tag = a;
                AcftMarker acftMarker = new AcftMarker(mainMap, m, "airplaneRed321.png", a);
                acftMarker.heading = a.TrueHeading;
                m.Shape = acftMarker;
                AirTrafficMarkers.Add(m);
                overlayAIAirborne.AddMarker(m);
                a.P2A_PropertyChanged -= acftMarker.onAIAcft_PropertyChanged;
                a.P2A_PropertyChanged += acftMarker.onAIAcft_PropertyChanged;
            }
            mainMap.Refresh();
        }
        private async Task RemoveAirTraffic(List<AIAcft> oldAIAcft)
        {
            // Same matching, detach and removal sequence as RemoveGndTraffic, applied to the
            // airborne list and overlay.
            List<GMapMarker> markers = AirTrafficMarkers.Where(m => oldAIAcft.Any(a => a.Equals((AIAcft)m.Tag))).ToList();
            if (markers.Count() > 0)
            {
                markers.ForEach(DetachMarker);
                overlayAIAirborne.RemoveMarkerRange(markers);
                AirTrafficMarkers.RemoveAll(m => markers.Contains(m));
            }
        }
        /// <summary>
        /// Wraps the whole clear in Dispatcher.Invoke itself, so callers on any thread can use it
        /// without marshalling. The map removal again runs before the list is cleared.
        /// </summary>
        private void ClearAirTraffic()
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                mainMap.Markers.RemoveAll(m => AirTrafficMarkers.Contains(m));
                AirTrafficMarkers.ForEach(DetachMarker);
                AirTrafficMarkers.Clear();
                overlayAIAirborne.ClearOverlay();
            });
        }


        #region ChartsClickedBtnClick
        /// <summary>
        /// Command properties for the left and right clicks on the charts button.
        /// </summary>
        public VMCommand ChartsClickedCommand
        {
            get { return _ChartsClickedCommand; }
            set
            {
                if (Equals(_ChartsClickedCommand, value)) return;
                _ChartsClickedCommand = value;
                RaisePropertyChanged("ChartsClickedCommand");
            }
        }
        public VMCommand ChartsRightClickedCommand
        {
            get { return _ChartsRightClickedCommand; }
            set
            {
                if (Equals(_ChartsRightClickedCommand, value)) return;
                _ChartsRightClickedCommand = value;
                RaisePropertyChanged("ChartsRightClickedCommand");
            }
        }
        /// <summary>
        /// ChartsBtnChecked is set to the inverse of the button's current state and written back to
        /// the button at the end. On the first click the panel is built hidden with Height 0 and
        /// added to gridMain; after that a Height of 0 means the panel is closed.
        /// </summary>
        private void ChartsClicked()
        {
            ChartsBtnChecked = !mnWindow.btnCharts.IsChecked.Value;
            if (aptProcPanel == null)
            {
                aptProcPanel = new Panels.AptInfo.AptProcedures();
                aptProcPanel.mainWindow = mnWindow;
                aptProcPanel.Height = 0;
                aptProcPanel.Width = 700;
                aptProcPanel.Margin = new Thickness(80, 0, 0, 80);
                aptProceduresFlyIn = new ControlFlyIn();
                aptProcPanel.HorizontalAlignment = HorizontalAlignment.Left;
                aptProcPanel.VerticalAlignment = VerticalAlignment.Bottom;
                aptProcPanel.btnClose.Click += new RoutedEventHandler(onaptProceduresCloseBtnClicked);
                aptProcPanel.Visibility = Visibility.Hidden;
                gridMain.Children.Add(aptProcPanel);
            }
            if (aptProcPanel.Height == 0)
            {
                // The ICAO is filled only when it is empty, using the departure airport while the
                // aircraft is on the ground and the destination airport once it is airborne. Later
                // opens keep whatever ICAO the panel already holds.
                if (String.IsNullOrEmpty(aptProcPanel.ICAO))
                    if (DataMgr.GPSFltPlan != null && DataMgr.userAcft != null)
                        aptProcPanel.ICAO = DataMgr.userAcft.OnGround ? DataMgr.GPSFltPlan.DepartureAirportICAO : DataMgr.GPSFltPlan.DestinationAirportICAO;
                aptProcPanel.Visibility = Visibility.Visible;
                aptProceduresFlyIn.FlyIn(gridMain, aptProcPanel, P2AEnums.FlyInFromLocation.FromBottom, 600d, 250);
            }
            else
            {
                aptProceduresFlyIn.FlyOut();
                aptProcPanel.Visibility = Visibility.Hidden;
            }
            mnWindow.btnCharts.IsChecked = ChartsBtnChecked;
        }
        private bool CanClickCharts()
        {
            return true;
        }
        #endregion
        #region ChartsBtnRightClicked
        /// <summary>
        /// Toggles the approach chart marker on the main map and uses the button's checked state as
        /// the record of whether the marker is shown: unchecked adds the marker and checks the
        /// button, checked removes it and unchecks. Without a panel or marker, the button is
        /// restored to its state on entry. The panel's overlay button is then set to mirror the
        /// charts button.
        /// </summary>
        private void ChartsRightClicked()
        {
            ChartsBtnChecked = (bool)mnWindow.btnCharts.IsChecked;
            if (aptProcPanel != null && aptProcPanel.aptProceduresVM.ApprChartMarker != null)
            {
                GMapMarker gm = aptProcPanel.aptProceduresVM.ApprChartMarker;
                if (!mnWindow.btnCharts.IsChecked.Value)
                {
                    mnWindow.MainMap.Markers.Add(gm);
                    mnWindow.btnCharts.IsChecked = true;
                }
                else
                {
                    mnWindow.MainMap.Markers.Remove(gm);
                    mnWindow.btnCharts.IsChecked = false;
                }
            }
            else
            {
                mnWindow.btnCharts.IsChecked = ChartsBtnChecked;
            }
            if (aptProcPanel != null)
                aptProcPanel.btnMapOverlay.IsChecked = mnWindow.btnCharts.IsChecked;
        }
        private bool CanRightClickCharts()
        {
            return CanClickCharts();
        }
        #endregion

        /// <summary>
        /// Does the same as the fly-out branch of ChartsClicked but leaves btnCharts unchanged.
        /// </summary>
        private void onaptProceduresCloseBtnClicked(object sender, EventArgs e)
        {
            aptProceduresFlyIn.FlyOut();
            aptProcPanel.Visibility = Visibility.Hidden;
        }

        #region EnrouteChartsClickedBtnClick
        public VMCommand EnrouteChartsClickedCommand
        {
            get { return _EnrouteChartsClickedCommand; }
            set
            {
                if (Equals(_EnrouteChartsClickedCommand, value)) return;
                _EnrouteChartsClickedCommand = value;
                RaisePropertyChanged("EnrouteChartsClickedCommand");
            }
        }
        /// <summary>
        /// Follows the same lazy-create and Height-zero toggle as ChartsClicked, except the panel
        /// flies in relative to mnWindow rather than gridMain and no airport is preset.
        /// </summary>
        private void EnrouteChartsClicked()
        {
            if (enRouteCharts == null)
            {
                enRouteCharts = new Panels.EnRouteCharts();
                enRouteCharts.mainWindow = mnWindow;
                enRouteCharts.Height = 0;
                enRouteCharts.Width = 500;
                enRouteCharts.Margin = new Thickness(80, 0, 0, 80);
                enRouteChartsFlyIn = new ControlFlyIn();
                enRouteCharts.HorizontalAlignment = HorizontalAlignment.Left;
                enRouteCharts.VerticalAlignment = VerticalAlignment.Bottom;
                enRouteCharts.btnClose.Click += new RoutedEventHandler(onenrouteChartsCloseBtnClicked);
                enRouteCharts.webBrowser.Navigate((Uri)null);
                gridMain.Children.Add(enRouteCharts);
            }
            if (enRouteCharts.Height == 0)
            {
                enRouteCharts.Visibility = Visibility.Visible;
                enRouteChartsFlyIn.FlyIn(mnWindow, enRouteCharts, P2AEnums.FlyInFromLocation.FromBottom, 600d, 250);
            }
            else
            {
                enRouteChartsFlyIn.FlyOut();
                enRouteCharts.Visibility = Visibility.Hidden;
            }
        }
        private bool CanClickEnrouteCharts()
        {
            return true;
        }
        private void onenrouteChartsCloseBtnClicked(object sender, EventArgs e)
        {
            enRouteChartsFlyIn.FlyOut();
            enRouteCharts.Visibility = Visibility.Hidden;
        }
        #endregion

        #region AutoPilotClicked
        public VMCommand AutoPilotCommand
        {
            get { return _AutoPilotCommand; }
            set
            {
                if (Equals(_AutoPilotCommand, value)) return;
                _AutoPilotCommand = value;
                RaisePropertyChanged("AutoPilotCommand");
            }
        }
        /// <summary>
        /// A closed or hidden window is replaced with a new FrmAutoPilot, which is not yet visible,
        /// so the next branch connects its view model and shows it. A click while the window is
        /// visible closes it instead.
        /// </summary>
        private void AutoPilotBtnClick()
        {
            if (frmAutoPilot == null || !frmAutoPilot.IsVisible)
                frmAutoPilot = new FrmAutoPilot();
            if (!frmAutoPilot.IsVisible)
            {
                frmAutoPilot.autoPilotVM.Connect();
                frmAutoPilot.Show();
            }
            else
                frmAutoPilot.Close();
        }
        private bool CanAutoPilotBtnBeClicked()
        {
            return P2ASIM.IsConnected;
        }
        #endregion

        #region SettingsBtnClicked
        public VMCommand SettingsBtnClickCommand
        {
            get { return _SettingsBtnClickCommand; }
            set
            {
                if (Equals(_SettingsBtnClickCommand, value)) return;
                _SettingsBtnClickCommand = value;
                RaisePropertyChanged("SettingsBtnClickCommand");
            }
        }
        /// <summary>
        /// The settings panel is anchored at the top right and flies in from the top. Any exception
        /// is logged and swallowed, so a failed click leaves the window running.
        /// </summary>
        private void SettingsBtnClick()
        {
            try
            {
                if (settingsPanel == null)
                {
                    settingsPanel = new SettingsPanel(mnWindow);
                    settingsPanel.Height = 0;
                    settingsPanel.Width = 900;
                    settingsPanel.Margin = new Thickness(80, 0, 0, 80);
                    settingsPanelFlyIn = new ControlFlyIn();
                    settingsPanel.HorizontalAlignment = HorizontalAlignment.Right;
                    settingsPanel.VerticalAlignment = VerticalAlignment.Top;
                    settingsPanel.btnCloseSettings.Click += new RoutedEventHandler(onSettingsPanelCloseBtnClicked);
                    gridMain.Children.Add(settingsPanel);
                    // Hands the same panel instance to VoiceEditorVM.
                    VoiceEditorVM.settingsPanel = settingsPanel;
                }
                if (settingsPanel.Height == 0)
                    settingsPanelFlyIn.FlyIn(mnWindow, settingsPanel, P2AEnums.FlyInFromLocation.FromTop, 575d, 250);
                else
                {
                    settingsPanelFlyIn.FlyOut();
                    // Closing rebuilds the window title only when the panel reports an AIRAC
                    // update, and then clears the flag so the title is rebuilt once per update.
                    if (settingsPanel.AiracCycleUpdated)
                    {
                        mnWindow.Title = "   Pilot2ATC® v." + DataMgr.P2AVersion + "     AIRAC version: " + Helper.GetAIRACCycle();
                        settingsPanel.AiracCycleUpdated = false;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Settings Btn Clicked: " + e.ToString());
            }
        }
        /// <summary>
        /// The close button repeats the fly-out and title update from SettingsBtnClick, but without
        /// the try/catch around it.
        /// </summary>
        private void onSettingsPanelCloseBtnClicked(object sender, EventArgs e)
        {
            settingsPanelFlyIn.FlyOut();
            if (settingsPanel.AiracCycleUpdated)
            {
                mnWindow.Title = "   Pilot2ATC® v." + DataMgr.P2AVersion + "     AIRAC version: " + Helper.GetAIRACCycle();
                settingsPanel.AiracCycleUpdated = false;
            }
        }
        private bool CanSettingsBtnClick()
        {
            return true;
        }
        #endregion

        #region InfoBtnClicked
        /// <summary>
        /// Follows the same equality-guarded setter pattern as the other command properties.
        /// </summary>
        public VMCommand InfoBtnClickedCommand
        {
            get { return _InfoBtnClickedCommand; }
            set
            {
                if (Equals(_InfoBtnClickedCommand, value)) return;
                _InfoBtnClickedCommand = value;
                RaisePropertyChanged("InfoBtnClickedCommand");
            }
        }
        #endregion

    }
}
