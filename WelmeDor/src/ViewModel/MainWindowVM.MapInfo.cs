/*
 * Part of the main window view model that runs the airport and waypoint info fly-in panels, the
 * approach load and unload buttons, the map buttons and the status-bar readouts. The info panels
 * are built on first use, wired to their handlers once, and then reused. A zero width means a
 * panel is out of view. Approach and flight-plan handlers write into DataMgr.GPSFltPlan and
 * ATCMgr, then rebuild the route through the flight plan panel's view model. Each readout toggle
 * cycles a string in AppSettings and raises PropertyChanged, so the bound label and value getters
 * read the new setting again.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using P2ADataLinq.Data;
using P2ADataLinq.Utilities;
using NLog;
using WelmeDor.Map;
using P2ADataLinq.DataModel;
using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;
using P2ADataLinq.Licensing;
using P2ADataLinq.P2AEnums;

namespace WelmeDor.ViewModel
{
    public partial class MainWindowVM : VMBase 
    {
        #region user interface

        /// <summary>
        /// Shows, hides or retargets the airport info panel, and does nothing when apt is null. The
        /// first call builds the panel with zero width, so the first call always flies it in. When
        /// the panel is open, the same ICAO code flies it out, and a different airport swaps the
        /// panel's content with no animation.
        /// </summary>
        internal void ShowHideAptInfo(Airport apt)
        {
           if (apt != null)
            {
                // The back button and the approach and flight-plan events are subscribed only
                // here, so each handler is attached once for the panel's lifetime.
                if (aptInfoPanel == null)
                {
                    aptInfoPanel = new Panels.AptInfo.AptInfoPanel(mnWindow, mainMap, apt);
                    aptInfoPanelFlyIn = new Utilities.ControlFlyIn();
                    aptInfoPanel.btnBack.Click += onAptInfoBackBtn_Clicked;
                    aptInfoPanel.OnApprLoadBtn_Clicked += onApprLoadBtn_Clicked;
                    aptInfoPanel.OnApprUnLoadBtn_Clicked += onApprUnLoadBtn_Clicked;
                    aptInfoPanel.onFltPlan_Modified += onFltPlan_Modified;
                    aptInfoPanel.Width = 0;
                    aptInfoPanel.Margin = new Thickness(80, 140, 0, 0);
                    aptInfoPanel.HorizontalAlignment = HorizontalAlignment.Left;
                    aptInfoPanel.VerticalAlignment = VerticalAlignment.Top;
                    gridMain.Children.Add(aptInfoPanel);

                }

                // A zero width is taken to mean the panel is closed.
                if (aptInfoPanel.Width == 0)
                {
                    // Visibility is reset because the back and close handlers hide the panel after
                    // flying it out.
                    aptInfoPanel.Airport = apt;
                    aptInfoPanel.Visibility = Visibility.Visible;
                  aptInfoPanelFlyIn.FlyIn(mnWindow, aptInfoPanel, P2ADataLinq.P2AEnums.FlyInFromLocation.LEFT, 475, 250);

                  mnWindow.btnInfo.IsChecked = true;
                }
                else
                {
                    // Matching is by ICAO code, not by object reference, so a fresh Airport
                    // instance for the same field still toggles the panel closed.
                    if(aptInfoPanel.Airport.IcaoCode == apt.IcaoCode)
                    {
                        aptInfoPanelFlyIn.FlyOut();

                        mnWindow.btnInfo.IsChecked = false;
                    } else
                    {
                        aptInfoPanel.Airport = apt;
                    }
                }          
            }
        }

      /// <summary>
      /// Works like ShowHideAptInfo for waypoints, with one difference: a null waypoint flies the
      /// panel out (if it exists) and clears the info button.
      /// </summary>
      internal void ShowHideWptInfo(P2ADataLinq.Data.Wpt wpt)
        {
            // VOR and NDB entries are looked up again by identifier and country code, and nav
            // fixes by identifier and position. The panel then shows the record from DataMgr
            // rather than the instance passed in.
            if(wpt != null)
            {
                // need to make sure it's the real Navaid
                if (wpt.Type == P2ADataLinq.P2AEnums.WptType.VOR)
                {
                    wpt = new P2ADataLinq.Data.Wpt(P2ADataLinq.Data.DataMgr.GetVOR(wpt.Identifier, wpt.CountryCode));
                }
                else if (wpt.Type == P2ADataLinq.P2AEnums.WptType.NDB)
                {
                    wpt = new P2ADataLinq.Data.Wpt(P2ADataLinq.Data.DataMgr.GetNDB(wpt.Identifier, wpt.CountryCode));
                }
                else if (wpt.Type == P2ADataLinq.P2AEnums.WptType.NavFix)
                {
                    wpt = new P2ADataLinq.Data.Wpt(P2ADataLinq.Data.DataMgr.GetNavFix(wpt.Identifier, wpt.Position));
                }
            }
            
            if (wpt != null)
            {
                if (wptInfoPanel == null)
                {
                    // The panel creates its own WptInfoVM as DataContext. That instance is kept in
                    // wptInfoVM so later calls can read and change the shown waypoint.
                    wptInfoPanel = new Panels.FltPlanPanels.WptInfoPanel(wpt, this);
                    wptInfoVM = wptInfoPanel.DataContext as WptInfoVM;
                    wptInfoPanelFlyIn = new Utilities.ControlFlyIn();
                    wptInfoPanel.btnBack.Click += onWptInfoBackBtn_Clicked;
                    wptInfoPanel.btnAddToFltPlan.Click += onWptAddToFltPlanBtn_Clicked;
                    
                    wptInfoPanel.Width = 0;
                    wptInfoPanel.Margin = new Thickness(80, 140, 0, 0);
                    wptInfoPanel.HorizontalAlignment = HorizontalAlignment.Left;
                    wptInfoPanel.VerticalAlignment = VerticalAlignment.Top;
                    gridMain.Children.Add(wptInfoPanel);
                }

                // Both the view model and the panel get the waypoint before the fly-in starts.
                if (wptInfoPanel.Width == 0)
                {
                    wptInfoVM.wpt = wpt;
                    wptInfoPanel.wpt = wpt;
                    wptInfoPanelFlyIn.FlyIn(mnWindow, wptInfoPanel, P2ADataLinq.P2AEnums.FlyInFromLocation.LEFT, 400, 280);

                    mnWindow.btnInfo.IsChecked = true;
                }
                else
                {
                    // While the panel is open, matching is by Identifier alone. If the view model
                    // has no waypoint, the call changes nothing.
                    if (wptInfoVM.wpt != null)
                    {
                        if (wptInfoVM.wpt.Identifier == wpt.Identifier)
                        {
                            wptInfoPanelFlyIn.FlyOut();

                            mnWindow.btnInfo.IsChecked = false;
                        }
                        else
                        {
                            wptInfoVM.wpt = wpt;
                        }
                    }
                }

            } else
            {
                // The null-conditional covers the case where no waypoint panel has been built yet.
                wptInfoPanelFlyIn?.FlyOut();
                mnWindow.btnInfo.IsChecked = false;
            }
            
        }

        /// <summary>
        /// Flies the airport panel out and hides it. ShowHideAptInfo sets it visible again before
        /// the next fly-in.
        /// </summary>
        private void onAptInfoCloseBtn_Clicked(object sender, RoutedEventArgs e)
        {
            aptInfoPanelFlyIn.FlyOut();
            aptInfoPanel.Visibility = Visibility.Hidden;
            mnWindow.btnInfo.IsChecked = false;
        }

        /// <summary>
        /// Same steps as the close handler: fly out, hide, and clear the info button so the toggle
        /// matches the panel.
        /// </summary>
        private void onAptInfoBackBtn_Clicked(object sender, RoutedEventArgs e)
        {
            aptInfoPanelFlyIn.FlyOut();
            aptInfoPanel.Visibility = Visibility.Hidden;
            mnWindow.btnInfo.IsChecked = false;
        }

        /// <summary>
        /// The waypoint panel is only flown out, not hidden. Its Visibility is left unchanged.
        /// </summary>
        private void onWptInfoBackBtn_Clicked(object sender, RoutedEventArgs e)
        {
            wptInfoPanelFlyIn.FlyOut();
            mnWindow.btnInfo.IsChecked = false;
        }

        /// <summary>
        /// Only the fly-out happens here. The info button's checked state is left as it is.
        /// </summary>
        private void onWptAddToFltPlanBtn_Clicked(object sender, RoutedEventArgs e)
        {
            wptInfoPanelFlyIn.FlyOut();
        }
     
        /// <summary>
        /// Clears the ATC-assigned approach, but only while the GPS plan has an active approach and
        /// the flight plan panel exists. If the approach overlay is switched on, the overlay is
        /// cleared and DisplayApproach is called again with the now-null assigned approach. It uses
        /// gold on satellite imagery and crimson on other map modes.
        /// </summary>
        private void onApprUnLoadBtn_Clicked(object sender, RoutedEventArgs e)
        {
            if (DataMgr.GPSFltPlan.ActiveApproach != null && mnWindow.fltPlanPanel != null)
            {
                ATCMgr.AssignedApproach = null;

                if (ApprBtnIsChecked)
                {  
                    overlayApproach.ClearOverlay();

                    if (MapModeSatelliteIsChecked)
                    {
                        mainMap.DisplayApproach(ATCMgr.AssignedApproach, Colors.Gold, overlayApproach, false);
                    } 
                    else
                    { 
                        mainMap.DisplayApproach(ATCMgr.AssignedApproach, Colors.Crimson, overlayApproach, false);
                    }
                }
            }

            // The approach text and colour notifications are raised whenever the flight plan panel
            // exists, even if no approach was active.
            if (mnWindow.fltPlanPanel != null)
            {
                mnWindow.fltPlanPanel.fltPlanVM.RaisePropertyChanged("AssignedApproachStr");
                mnWindow.fltPlanPanel.fltPlanVM.RaisePropertyChanged("AssignedApproachColor");
            }
        }

        /// <summary>
        /// Loads the GPS plan's active approach as the ATC-assigned approach. The route is rebuilt
        /// first, then the assignment is made. The overlay is redrawn in the same colour scheme as
        /// the unload handler, and the approach's runway becomes the assigned arrival runway.
        /// </summary>
        private void onApprLoadBtn_Clicked(object sender, RoutedEventArgs e)
        {
            if(DataMgr.GPSFltPlan.ActiveApproach != null && mnWindow.fltPlanPanel != null)
            {
                mnWindow.fltPlanPanel.fltPlanVM.BuildAndDisplayRoute(false, false, false, false);
                ATCMgr.AssignedApproach = DataMgr.GPSFltPlan.ActiveApproach;

                if (ApprBtnIsChecked)
                {
                    overlayApproach.ClearOverlay();

                    if (MapModeSatelliteIsChecked)
                    {
                        mainMap.DisplayApproach(ATCMgr.AssignedApproach, Colors.Gold, overlayApproach, false);
                    }
                    else
                    {
                        mainMap.DisplayApproach(ATCMgr.AssignedApproach, Colors.Crimson, overlayApproach, false);
                    }
                }

                if (ATCMgr.AssignedApproach != null)
                {
                    // The arrival runway comes from the approach, so loading an approach also
                    // replaces any earlier runway assignment.
                    ATCMgr.AssignedArrivalRunway = ATCMgr.AssignedApproach.Runway;
                    mnWindow.fltPlanPanel.fltPlanVM.RaisePropertyChanged("AssignedArrRwyStr");
                }

            }

            if (mnWindow.fltPlanPanel != null)
            {
                mnWindow.fltPlanPanel.fltPlanVM.RaisePropertyChanged("AssignedApproachStr");
                mnWindow.fltPlanPanel.fltPlanVM.RaisePropertyChanged("AssignedApproachColor");
            }
        }


        /// <summary>
        /// Relays a change made in the airport panel into DataMgr.GPSFltPlan and then rebuilds the
        /// route. Property names that are not handled return at once, so no rebuild happens for
        /// them.
        /// </summary>
        private void onFltPlan_Modified(object sender, P2A_PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DepartureAirport":
                     // The airport is assigned only when none is set or the ICAO code differs.
                     // Passing the same airport again leaves the plan's value untouched but still
                     // leads to the rebuild below.
                     if (e.NewValue is Airport && (DataMgr.GPSFltPlan.DepartureAirport == null || DataMgr.GPSFltPlan.DepartureAirport.IcaoCode != ((Airport)e.NewValue).IcaoCode))
                    {
                         DataMgr.GPSFltPlan.DepartureAirport = (Airport)e.NewValue;
                    }

                    break;

                case "DestinationAirport":
                    if (e.NewValue is Airport && (DataMgr.GPSFltPlan.DestinationAirport == null || DataMgr.GPSFltPlan.DestinationAirport.IcaoCode != ((Airport)e.NewValue).IcaoCode))
                        {
                            DataMgr.GPSFltPlan.DestinationAirport = (Airport)e.NewValue;
                        }
                    break;

                case "Approach":
                    // Assigned with no type test: a null value clears the active approach, and any
                    // other non-Approach value throws InvalidCastException.
                    DataMgr.GPSFltPlan.ActiveApproach = (Approach)e.NewValue;
                    break;

                default:
                    return;
            }

            // Reached only for the three handled property names.
            mnWindow.fltPlanPanel.fltPlanVM.BuildAndDisplayRoute(false, false, false, false);
        }

     #endregion

        #region map
    
        internal void onMapPositionChanged(PointLatLng pos)
        {
        }

        private void onMapTileLoadComplete(long miliSecs)
        {
            
        }

        #endregion
 
        #region Commands
        #region Map Button Commands

        /// <summary>
        /// Each command property here, like the ones below, skips the notification when the same
        /// instance is assigned again.
        /// </summary>
        public VMCommand CenterOnRouteCommand
        {
            get
            {
                return _CenterOnRouteCommand;
            }
            set
            {
                if (Equals(_CenterOnRouteCommand, value)) return;
                _CenterOnRouteCommand = value;
                RaisePropertyChanged("CenterOnRouteCommand");
            }
        }

        /// <summary>
        /// Zooms and centres the map on the markers in the flight plan route overlay.
        /// </summary>
        private void CenterOnRoute()
        {
            overlayFltPlanRoute.ZoomAndCenterOnMarkers();
        }

        /// <summary>
        /// Returns false when there is no GPS flight plan, or when its display route is null or
        /// empty.
        /// </summary>
        private bool CanCenterOnRoute()
        {
            if(DataMgr.GPSFltPlan == null) { return false; }
            return (DataMgr.GPSFltPlan.DisplayRoute != null && DataMgr.GPSFltPlan.DisplayRoute.Count() > 0);
        }

        public VMCommand CenterOnAcftCommand
        {
            get
            {
                return _CenterOnAcftCommand;
            }
            set
            {
                if (Equals(_CenterOnAcftCommand, value)) return;
                _CenterOnAcftCommand = value;
                RaisePropertyChanged("CenterOnAcftCommand");
            }
        }

        /// <summary>
        /// The getter reads AppSettings.MapCenterOnAcft, which CenterOnAcft toggles and then
        /// announces through this property name.
        /// </summary>
        public bool CenterOnAcftIsChecked
        {
            get
            {
                return P2ADataLinq.AppSettings.MapCenterOnAcft;
            }
            set
            {
                if (_CenterOnAcftIsChecked == value)
                    return;

                RaisePropertyChanged("CenterOnAcftIsChecked");
            }
        }

        /// <summary>
        /// Toggles aircraft-following. Turning it on also moves the map to the aircraft's position
        /// straight away. Turning it off leaves the map where it is.
        /// </summary>
        private void CenterOnAcft()
        {
            if (!P2ADataLinq.AppSettings.MapCenterOnAcft)
            {
                // DataMgr.userAcft is not null-checked here. The command relies on CanCenterOnAcft
                // having required an aircraft with a non-empty position.
                mainMap.Position = DataMgr.userAcft.Position.GMapPos;
                P2ADataLinq.AppSettings.MapCenterOnAcft = true;
                
            }
            else
            {
                P2ADataLinq.AppSettings.MapCenterOnAcft = false;
            }

            RaisePropertyChanged("CenterOnAcftIsChecked");
        }

        private bool CanCenterOnAcft()
        {
           return ( DataMgr.userAcft != null && ! DataMgr.userAcft.Position.IsEmpty );
        }
        
        public VMCommand MapTrackUpCommand
        {
            get
            {
                return _MapTrackUpCommand;
            }
            set
            {
                if (Equals(_MapTrackUpCommand, value)) return;
                _MapTrackUpCommand = value;
                RaisePropertyChanged("MapTrackUpCommand");
            }
        }

        /// <summary>
        /// Toggles track-up orientation. Turning it on subtracts the true heading from the current
        /// bearing. For example, bearing 0 with heading 90 gives bearing -90. Turning it off resets
        /// the bearing to 0, giving north-up.
        /// </summary>
        private void MapTrackUp()
        {
            if (!P2ADataLinq.AppSettings.MapTrackUp)
            {
                mainMap.Bearing -= DataMgr.userAcft.TrueHeading;
                P2ADataLinq.AppSettings.MapTrackUp = true;
                // Refresh runs only when switching to track-up. Returning to north-up relies on
                // the bearing assignment alone.
                mainMap.Refresh();
            }
            else
            {
                mainMap.Bearing = 0;
                P2ADataLinq.AppSettings.MapTrackUp = false;              
            }
        }

        /// <summary>
        /// Uses the same test as CanCenterOnAcft, because MapTrackUp reads the aircraft's true
        /// heading.
        /// </summary>
        private bool CanMapTrackUp()
        {
            return (DataMgr.userAcft != null && !DataMgr.userAcft.Position.IsEmpty);
        }

        /// <summary>
        /// A read-only view of AppSettings.MapTrackUp for the track-up toggle's checked state.
        /// </summary>
        public bool btnTrackUpIsChecked
        {
            get
            {
                return P2ADataLinq.AppSettings.MapTrackUp;
            }
        }

        /// <summary>
        /// The comparison is by reference, so assigning a different Brush with the same colour
        /// still raises the notification.
        /// </summary>
        public Brush MapInfoTitleColor
        {
            get
            {
                return _MapInfoTitleColor;
            }

            set
            {
                if (value != _MapInfoTitleColor)
                {
                    _MapInfoTitleColor = value;
                    RaisePropertyChanged("MapInfoTitleColor");
                }
            }
        }

        public Brush MapInfoValueColor
        {
            get
            {
                return _MapInfoValueColor;
            }

            set
            {
                if (value != _MapInfoValueColor)
                {
                    _MapInfoValueColor = value;
                    RaisePropertyChanged("MapInfoValueColor");
                }
            }
        }

       /// <summary>
       /// Sets the map provider by name, turns mouse-wheel zoom back on, and then applies the
       /// provider settings. This order means the settings are applied to the newly set provider.
       /// </summary>
       internal void SetMapProvider(String ProviderName)
        {
            mainMap.SetMapProvider(ProviderName);

            mainMap.MouseWheelZoomEnabled = true;
            SetMapProviderSettings();

        }

        private void SetOverlayMapProvider(String ProviderName)
        {
        }


        #endregion

        #region Airspeed Display Button Commands

        public VMCommand AirSpdLabelClickedCommand
        {
            get
            {
                return _AirSpdLabelClickedCommand;
            }
            set
            {
                if (Equals(_AirSpdLabelClickedCommand, value)) return;
                _AirSpdLabelClickedCommand = value;
                RaisePropertyChanged("AirSpdLabelClickedCommand");
            }
        }

        /// <summary>
        /// Cycles the airspeed readout IAS, TAS, GS and back to IAS. A null or unknown setting
        /// falls to the default and becomes TAS.
        /// </summary>
        private void AirSpdLabelClicked()
        {
            switch ( P2ADataLinq.AppSettings.AirspeedDisplayType )
            {
                 case "IAS":
                    P2ADataLinq.AppSettings.AirspeedDisplayType = "TAS";
                    break;
                case "TAS":
                    P2ADataLinq.AppSettings.AirspeedDisplayType = "GS";
                    break;
                case "GS":
                    P2ADataLinq.AppSettings.AirspeedDisplayType = "IAS";
                    break;
                default:                   
                    P2ADataLinq.AppSettings.AirspeedDisplayType = "TAS";
                    break;
            }

            // Both the label and the value depend on AirspeedDisplayType, so both are raised.
            RaisePropertyChanged("AirspeedLabelText");
            RaisePropertyChanged("AirspeedValueText");
        }

        private bool CanAirSpdLabelBeClicked()
        {
             return true;
        }
        
        /// <summary>
        /// Unknown or null settings show IAS. One click from that state moves to TAS, which matches
        /// the IAS-to-TAS step of the cycle.
        /// </summary>
        public String AirspeedLabelText
        {
            get
            {
                switch (P2ADataLinq.AppSettings.AirspeedDisplayType)
                {
                    case "IAS":
                        return "IAS";
                    case "TAS":
                        return "TAS";
                    case "GS":
                        return "GS";
                    default:
                        return "IAS";
                }
            }
        }

        /// <summary>
        /// Returns the aircraft's preformatted string for the selected speed type, or "--- Kts"
        /// when there is no aircraft or the type is unknown. So an unknown type shows the IAS label
        /// beside a placeholder value.
        /// </summary>
        public String AirspeedValueText
        {
            get
            {
                if (DataMgr.userAcft == null)
                {
                    return "--- Kts";
                }
                else
                {
                    switch (P2ADataLinq.AppSettings.AirspeedDisplayType)
                    {
                        case "IAS":
                            return DataMgr.userAcft.IASStr;
                        case "TAS":
                            return DataMgr.userAcft.TASStr;
                        case "GS":
                            return DataMgr.userAcft.GSStr;
                        default:
                            return "--- Kts";
                    }
                }
            }
        }
        #endregion

        #region Altitude Display Button Commands

        public VMCommand AltLabelClickedCommand
        {
            get
            {
                return _AltLabelClickedCommand;
            }
            set
            {
                if (Equals(_AltLabelClickedCommand, value)) return;
                _AltLabelClickedCommand = value;
                RaisePropertyChanged("AltLabelClickedCommand");
            }
        }

        /// <summary>
        /// Toggles the altitude readout between MSL and AGL. Any other value, null included, resets
        /// to MSL.
        /// </summary>
        private void AltLabelClicked()
        {
            switch (P2ADataLinq.AppSettings.AltitudeDisplayType)
            {
                case "MSL":
                    P2ADataLinq.AppSettings.AltitudeDisplayType = "AGL";
                    break;
                case "AGL":
                    P2ADataLinq.AppSettings.AltitudeDisplayType = "MSL";
                    break;
                default:
                    P2ADataLinq.AppSettings.AltitudeDisplayType = "MSL";
                    break;
            }

            RaisePropertyChanged("AltitudeValueText");
            RaisePropertyChanged("AltitudeLabelText");
        }

        private bool CanAltLabelBeClicked()
        {
            return true;
        }

        /// <summary>
        /// Null or empty falls back to MSL. Any other value is shown as stored.
        /// </summary>
        public String AltitudeLabelText
        {
            get
            {
               if ( string.IsNullOrEmpty(P2ADataLinq.AppSettings.AltitudeDisplayType))
                {
                    return "MSL";
                }

                return P2ADataLinq.AppSettings.AltitudeDisplayType;
            }
        }

        /// <summary>
        /// MSL shows the indicated altitude string and AGL the height above ground. An empty
        /// setting shows the MSL label from AltitudeLabelText but the placeholder value here.
        /// </summary>
        public String AltitudeValueText
        {
            get
            {
                if (DataMgr.userAcft == null)
                {
                    return "- - - Ft";
                }
                else
                {
                    switch(P2ADataLinq.AppSettings.AltitudeDisplayType)
                    {
                        case "AGL":
                            return DataMgr.userAcft.AltAGLStr;

                        case "MSL":
                            return DataMgr.userAcft.AltIndicatedStr;
                        default:
                            return "- - - Ft";
                    }
                }

            }
        }

        #endregion

        #region Time Display Button Commands

        public VMCommand TimeLabelClickedCommand
        {
            get
            {
                return _TimeLabelClickedCommand;
            }
            set
            {
                if (Equals(_TimeLabelClickedCommand, value)) return;
                _TimeLabelClickedCommand = value;
                RaisePropertyChanged("TimeLabelClickedCommand");
            }
        }

        /// <summary>
        /// Toggles the clock readout between Local and Zulu, with any other value reset to Local.
        /// Only the label is notified here, so the value text updates the next time TimeValueText
        /// is read.
        /// </summary>
        private void TimeLabelClicked()
        {
            switch (P2ADataLinq.AppSettings.TimeDisplayType)
            {
                case "Local":
                    P2ADataLinq.AppSettings.TimeDisplayType = "Zulu";
                    break;
                case "Zulu":
                    P2ADataLinq.AppSettings.TimeDisplayType = "Local";
                    break;
                default:
                    P2ADataLinq.AppSettings.TimeDisplayType = "Local";
                    break;
            }

            RaisePropertyChanged("TimeLabelText");
        }

        private bool CanTimeLabelBeClicked()
        {
            return true;
        }

        public String TimeLabelText
        {
            get
            {
                if(string.IsNullOrEmpty(P2ADataLinq.AppSettings.TimeDisplayType))
                {
                    return "Local";
                }

                return P2ADataLinq.AppSettings.TimeDisplayType;
            }
        }

        /// <summary>
        /// Needs both an aircraft and a connected simulator; otherwise it returns "- - - ". Both
        /// times come from P2ASIM as preformatted strings. An unknown setting returns the longer
        /// placeholder "- - - -".
        /// </summary>
        public String TimeValueText
        {
            get
            {
                if (DataMgr.userAcft == null || P2ADataLinq.P2ASIM.IsConnected == false)
                {
                    return "- - - ";
                }
                else
                {
                    switch(P2ADataLinq.AppSettings.TimeDisplayType)
                    {
                        case "Local":
                            return P2ADataLinq.P2ASIM.LocalTime;

                        case "Zulu":
                            return P2ADataLinq.P2ASIM.ZuluTime;

                        default:
                            return "- - - -";
                    }
                }

            }
        }
        #endregion

        #region Altimeter Display Button Commands

        public VMCommand AltimeterLeftClickCommand
        {
            get
            {
                return _AltimeterLeftClickCommand;
            }
            set
            {
                if (Equals(_AltimeterLeftClickCommand, value)) return;
                _AltimeterLeftClickCommand = value;
                RaisePropertyChanged("AltimeterLeftClickCommand");
            }
        }

        /// <summary>
        /// Switches the altimeter readout between the altimeter setting and QNH. Any other value
        /// resets to Altimeter.
        /// </summary>
        public void AltimeterLeftClick()
        {
            switch (P2ADataLinq.AppSettings.AltimeterDisplayType)
            {
                case "Altimeter":
                    P2ADataLinq.AppSettings.AltimeterDisplayType = "QNH";
                    break;
                case "QNH":
                    P2ADataLinq.AppSettings.AltimeterDisplayType = "Altimeter";
                    break;
                default:
                    P2ADataLinq.AppSettings.AltimeterDisplayType = "Altimeter";
                    break;
            }

            RaisePropertyChanged("AltimeterValueText");
            RaisePropertyChanged("AltimeterLabelText");
        }

        /// <summary>
        /// The altimeter buttons are enabled only while the simulator is connected.
        /// </summary>
        public bool CanAltimeterLeftClick()
        {
            return P2ADataLinq.P2ASIM.IsConnected;
        } 

        public VMCommand AltimeterRightClickCommand
        {
            get
            {
                return _AltimeterRightClickCommand;
            }
            set
            {
                if (Equals(_AltimeterRightClickCommand, value)) return;
                _AltimeterRightClickCommand = value;
                RaisePropertyChanged("AltimeterRightClickCommand");
            }
        }

        /// <summary>
        /// Opens the numeric entry dialog modally. The aircraft's altimeter setting changes only
        /// when the dialog returns true. Cancelling still raises both notifications, which changes
        /// nothing visible.
        /// </summary>
        public void AltimeterRightClick()
        {
            CreateNumEntryPanel();

            if (frmNumEntryPanel.ShowDialog().Value)
            {
                // The entered value is narrowed to float before it is stored.
                DataMgr.userAcft.AltimeterSetting = (float)frmNumEntryPanel.value;
            }

            RaisePropertyChanged("AltimeterValueText");
            RaisePropertyChanged("AltimeterLabelText");
        }

        public bool CanAltimeterRightClick()
        {
            return P2ADataLinq.P2ASIM.IsConnected;
        }

        /// <summary>
        /// Returned as stored, with no fallback, so a null setting gives a null label.
        /// </summary>
        public String AltimeterLabelText
        {
            get
            {
                return P2ADataLinq.AppSettings.AltimeterDisplayType;
            }
        }

        public String AltimeterValueText
        {
            get
            {
                if (DataMgr.userAcft == null)
                {
                    return "- - - -";
                }
                else
                {
                    switch (P2ADataLinq.AppSettings.AltimeterDisplayType)
                    {
                        case "Altimeter":
                            // The format "##.00" keeps two decimals and drops a leading zero. For
                            // example, 29.92 gives "29.92" and 0.5 gives ".50".
                            return DataMgr.userAcft.AltimeterSetting.ToString("##.00");
                        case "QNH":
                            return DataMgr.userAcft.QNHString;
                        default:
                            return "- - - -";
                    }
                }
            }
        }
        #endregion

        #region Distance/Time Button Commands

        public VMCommand DistETEDisplayBtnClickedCommand
        {
            get
            {
                return _DistETEDisplayBtnClickedCommand;
            }
            set
            {
                if (Equals(_DistETEDisplayBtnClickedCommand, value)) return;
                _DistETEDisplayBtnClickedCommand = value;
                RaisePropertyChanged("DistETEDisplayBtnClickedCommand");
            }
        }

        /// <summary>
        /// Called after the flight plan changes. It refreshes every distance, time and track
        /// readout, moves the flight state between Parked and Taxi, and can add the first pilot
        /// option. It then clears the approach overlay unless ClearAppr is false, and finishes the
        /// UI work on the dispatcher thread.
        /// </summary>
        public void FlightPlanChanged(bool DisplayMap = true, bool ClearAppr = true, bool SuppressRedraw = false)
        {
            RaisePropertyChanged("DistETEDisplayValueText");
            RaisePropertyChanged("DistETEDisplayLabelText");
            RaisePropertyChanged("DistDisplayValueText");
            RaisePropertyChanged("ETEDisplayValueText");
            RaisePropertyChanged("TrackDisplayStr");

            // On the ground, an active plan puts the flight in Taxi. A plan that is not active
            // moves a taxiing flight back to Parked. Any other ground state is left alone.
            if (DataMgr.userAcft != null)
            {
                if (DataMgr.userAcft.OnGround == true)
                {
                    if (DataMgr.GPSFltPlan.State == FltPlanState.Active)
                    {
                        DataMgr.FltStateMgr.State = FlightState.Taxi;
                    }
                    else if (DataMgr.FltStateMgr.State == FlightState.Taxi)
                    {
                        DataMgr.FltStateMgr.State = FlightState.Parked;
                    }
                }
                else if (DataMgr.GPSFltPlan.State == FltPlanState.Active && DataMgr.FltStateMgr.State == FlightState.Parked)
                {
                    // The cast throws if the scroll viewer holds something other than a
                    // StackPanel. A null content skips the insert.
                    var pilotProcedures = (StackPanel)mnWindow.scrollOptions.Content;
                    if (pilotProcedures != null)
                    {
                        InsertPilotInteractionOption(pilotProcedures, "Initial Contact", 0);
                    }
                }
            }


            if (ClearAppr == true)
            {
                ClearApprOverlay();
            }

            // Dispatcher.Invoke runs the block synchronously on the UI thread, so the button,
            // option list and map redraw are done before this method returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The approach route toggle is always cleared, whatever ClearAppr is.
                mnWindow.btnApprRte.IsChecked = false;

                if (!P2ADataLinq.P2ASIM.IsConnected)
                {
                    ClearPilotOptions();
                }

                // The map is redrawn only when DisplayMap is true and SuppressRedraw is false. The
                // defaults redraw.
                if (DisplayMap && !SuppressRedraw)
                {
                    mnWindow.fltPlanPanel.fltPlanVM.DisplayMap(false);
                }
            });

        }

        /// <summary>
        /// Cycles the distance and time readout DEST, WPT, TOD and back to DEST, with any other
        /// value reset to DEST. All five readouts depend on this setting, so all are raised.
        /// </summary>
        private void DistETEDisplayrBtnClicked()
        {
            switch (P2ADataLinq.AppSettings.DistETEDisplayDisplayType)
            {
                case "DEST":
                    P2ADataLinq.AppSettings.DistETEDisplayDisplayType = "WPT";
                    break;
                case "WPT":
                    P2ADataLinq.AppSettings.DistETEDisplayDisplayType = "TOD";
                    break;
                case "TOD":
                    P2ADataLinq.AppSettings.DistETEDisplayDisplayType = "DEST";
                    break;
                default:
                    P2ADataLinq.AppSettings.DistETEDisplayDisplayType = "DEST";
                    break;
            }

            RaisePropertyChanged("DistETEDisplayValueText");
            RaisePropertyChanged("TrackDisplayStr");
            RaisePropertyChanged("DistETEDisplayLabelText");
            RaisePropertyChanged("DistDisplayValueText");
            RaisePropertyChanged("ETEDisplayValueText");
        }
           
        /// <summary>
        /// Enabled only while the simulator is connected.
        /// </summary>
        private bool CanDistETEDisplayBtnBeClicked()
        {
            return P2ADataLinq.P2ASIM.IsConnected;
        }

        /// <summary>
        /// Null or empty falls back to DEST. Other values are shown as stored.
        /// </summary>
        public String DistETEDisplayLabelText
        {
            get
            {
                if (string.IsNullOrEmpty(P2ADataLinq.AppSettings.DistETEDisplayDisplayType))
                {
                    return "DEST";
                }

                return P2ADataLinq.AppSettings.DistETEDisplayDisplayType;
            }
        }

        /// <summary>
        /// Picks the name of the point the distance and track readouts refer to. For DEST, the ATC
        /// flight plan's destination ICAO takes priority over the GPS plan's. For TOD, the literal
        /// text TOD is returned.
        /// </summary>
        public String DistETEDisplayValueText
        {
            get
            {
                if (DataMgr.userAcft == null)
                {
                    return "- - - -";
                }
                else
                {
                    switch (P2ADataLinq.AppSettings.DistETEDisplayDisplayType)
                    {
                        case "DEST":
                            if (DataMgr.ATCFltPlan != null && !string.IsNullOrEmpty(DataMgr.ATCFltPlan.DestinationAirportICAO))
                                return DataMgr.ATCFltPlan.DestinationAirportICAO;
                            else if (DataMgr.GPSFltPlan != null && !string.IsNullOrEmpty(DataMgr.GPSFltPlan.DestinationAirportICAO))
                                return DataMgr.GPSFltPlan.DestinationAirportICAO;
                            else
                                return "- - - -";
                        case "WPT":
                            // The vectored waypoint is named only when the ATC plan has a vector
                            // start waypoint. Otherwise the next GPS waypoint string is used.
                            if (DataMgr.userAcft.NextVectoredWpt != null && DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.VectorStartWpt != null)
                                return DataMgr.userAcft.NextVectoredWpt.Identifier;
                            else 
                                return DataMgr.userAcft.NextGPSWptStr;

                        case "TOD":
                            return "TOD";
                        default:
                            // The default covers null and unknown settings. Unlike DEST, it checks
                            // only the ATC plan, so a destination set only in the GPS plan shows
                            // the placeholder here while the label reads DEST.
                            if (DataMgr.ATCFltPlan != null && !string.IsNullOrEmpty(DataMgr.ATCFltPlan.DestinationAirportICAO))
                                return DataMgr.ATCFltPlan.DestinationAirportICAO;
                            else
                                return "- - - -";
                    }
                }
            }
        }

        /// <summary>
        /// Returns the track string for the point chosen by DistETEDisplayDisplayType. An unknown
        /// setting uses the next GPS waypoint track.
        /// </summary>
        public String TrackDisplayStr
        {
            get
            {
                if (DataMgr.userAcft == null)
                {
                    return "- - -°";
                }
                else
                {
                    switch (P2ADataLinq.AppSettings.DistETEDisplayDisplayType)
                    {
                        case "DEST":
                            return DataMgr.userAcft.GPSDestWptTrackStr;
                        case "WPT":

                            // Unlike the name readout, this uses the vectored waypoint whenever
                            // one exists, without checking the ATC vector start waypoint. Its
                            // Track value is converted with plain ToString, with no format.
                            if(DataMgr.userAcft.NextVectoredWpt != null)
                                return DataMgr.userAcft.NextVectoredWpt.Track.ToString();
                            else
                                return DataMgr.userAcft.NextGPSWptTrackStr;

                        case "TOD":
                                return DataMgr.userAcft.GPSTODWptTrackStr;

                        default:
                            return DataMgr.userAcft.NextGPSWptTrackStr;
                   }
                }
            }
        }

        /// <summary>
        /// Returns the distance for the selected point, taking preformatted strings from the
        /// aircraft for DEST, TOD and GPS waypoints. An unknown setting falls back to the
        /// destination distance.
        /// </summary>
        public String DistDisplayValueText
        {
            get
            {
                if (DataMgr.userAcft == null)
                {
                    return "- - - NM";
                }
                else
                {
                    switch (P2ADataLinq.AppSettings.DistETEDisplayDisplayType)
                    {
                        case "DEST":
                            return DataMgr.userAcft.GPSDestDistStr;
                        case "WPT":

                                // The vectored waypoint distance is worked out here from the
                                // aircraft's position. The format "###.#" gives one decimal with
                                // no leading zero, so 12.34 gives "12.3 NM" and 0.5 gives ".5 NM".
                                if (DataMgr.userAcft.NextVectoredWpt != null)
                                    return (DataMgr.userAcft.Position.DistanceTo(DataMgr.userAcft.NextVectoredWpt.Position)).ToString("###.#") + " NM";
                                else 
                                    return DataMgr.userAcft.NextGPSWptDistStr;

                        case "TOD":

                            return DataMgr.userAcft.GPSTODDistStr;

                        default:
                            return DataMgr.userAcft.GPSDestDistStr;
           
                    }
                }
            }
        }
        #endregion

        #endregion

    }
}
