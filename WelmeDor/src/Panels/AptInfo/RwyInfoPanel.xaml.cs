/*
 * Shows one airport's runways as clickable labels on a satellite map and lets the user pick one.
 * The constructor sets up the map and overlay, then assigns the airport property; its setter
 * recentres the map, draws the labels, selects the first runway and subscribes to GPS flight plan
 * changes. Picking a runway, by label click or by a flight plan runway change, goes through
 * SelectedRwy, which refreshes the bound display strings. The activate button writes the chosen
 * runway into ATCMgr and into the departure or destination airport of both flight plans. Another
 * button swaps the map for a RwyInfoSubPanel with the runway's details and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using P2ADataLinq.DataModel;
using WelmeDor.Map;
using WelmeDor.ViewModel;
using System.ComponentModel;
using P2ADataLinq;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using P2ADataLinq.Data;


namespace WelmeDor.Panels.AptInfo
{
    /// <summary>
    /// Interaction logic for RwyInfoPanel.xaml
    /// </summary>
    public partial class RwyInfoPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for SelectedRwy.
        /// </summary>
        private Runway art;
        /// <summary>
        /// Created on the first btnRwy_Click and reused after that, so it persists across toggles.
        /// </summary>
        private RwyInfoSubPanel rwyInfoSubPanel;
        private List<GMapMarker> rwyMarkers = new List<GMapMarker>();
        /// <summary>
        /// Holds the runway label markers; DrawRwyLabels empties and refills it.
        /// </summary>
        private MapOverlay overlayRwy;

        /// <summary>
        /// The map and overlayRwy must be ready before the airport is assigned, since the airport
        /// setter moves the map and draws into the overlay.
        /// </summary>
        internal RwyInfoPanel(Airport apt)
        {
            this.InitializeComponent();

            map.MapProvider = GMapProviders.GoogleSatelliteMap;

            map.Position = apt.Position.GMapPos;
            map.Zoom = 12.0;
            map.CanDragMap = true;
            map.DragButton = MouseButton.Left;
            map.MouseWheelZoomEnabled = true;
            map.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionAndCenter;
            map.MaxZoom = 20;

            overlayRwy = new MapOverlay(map, "overlayRwy");

            // Assigning through the property rather than the field runs the setter, which draws
            // labels, selects a runway and hooks flight plan events.
            this.airport = apt;
        }

        public Runway SelectedRwy
        {
            get { return art; }
            set
            {
                // An unchanged runway returns early, so no change notifications are raised.
                if (Object.Equals(art, value))
                {
                    return;
                }
                art = value;

                NotifyPropertyChanged("RwyName");
                NotifyPropertyChanged("RwySizeStr");
                NotifyPropertyChanged("RwyPtrnDirStr");
                NotifyPropertyChanged("RwyPtrnAltStr");
                NotifyPropertyChanged("SelectedRwy");
            }
        }


        // Notify property changed
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every call in this class passes the property name explicitly, so the CallerMemberName
        /// default is not used here.
        /// </summary>
        protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        //
        // Handle flight plan changes...
        //
        private void onFltPlan_PropertyChanged(object sender, P2ADataLinq.P2A_PropertyChangedEventArgs e)
        {
            // An airport change in the plan re-evaluates whether the activate button applies here;
            // a runway change pulls the plan's runway into the selection.
            switch (e.PropertyName)
            {
                case "DepartureAirport":
                case "DestinationAirport":
                    //  If we're at the departure or destination airports, enable the 'SetRwy' button, else disable it.
                    if ((DataMgr.GPSFltPlan != null) && 
                        ((DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DepartureAirportICAO == airport.IcaoCode) ||
                         (DataMgr.GPSFltPlan.DestinationAirport != null && DataMgr.GPSFltPlan.DestinationAirport.IcaoCode == airport.IcaoCode)))
                    {
                        // Enabled when this airport's ICAO code matches either the plan's
                        // departure or its destination.
                        btnActivateRwy.IsEnabled = true;
                    }
                    else
                    {
                        btnActivateRwy.IsEnabled = false;
                    }
                    break;


                case "DepartureRwy":
                case "ArrivalRwy":
                    // Departure is tested first, so when this airport is both departure and
                    // destination, the selection follows DepartureRwy.
                    if (DataMgr.GPSFltPlan.DepartureAirportICAO == airport.IcaoCode) // IF this the departure airport.
                    {
                            // Goes through the SelectedRwy setter, so the display strings refresh
                            // only if the runway actually changed.
                            SelectedRwy = DataMgr.GPSFltPlan.DepartureRwy;
                    }
                    else if (DataMgr.GPSFltPlan.DestinationAirport != null && DataMgr.GPSFltPlan.DestinationAirport.IcaoCode == airport.IcaoCode) // IF this is the destination airport.
                    {
                            SelectedRwy = DataMgr.GPSFltPlan.ArrivalRwy;
                    }
                    break;
            }
        }


        private Airport _airport;
        /// <summary>
        /// Order matters: _airport must be stored before DrawRwyLabels, which reads the airport
        /// property.
        /// </summary>
        internal Airport airport
        {
            get { return _airport; }
            set
            {
                if (Object.Equals(_airport, value))
                {
                    return;
                }
                _airport = value;
                NotifyPropertyChanged("airport");

                // Each airport change recentres the map on the airport and resets the zoom to 12.
                map.Position = airport.Position.GMapPos;
                map.Zoom = 12.0;

                DrawRwyLabels();

                // An airport with no runways leaves the previous SelectedRwy in place.
                if (airport.Runways.Count > 0)
                {
                    SelectedRwy = airport.Runways[0];
                }

                // Setup flight plan event handlers...
                if (DataMgr.GPSFltPlan != null)
                {
                    // Detaching before attaching keeps repeated airport changes from subscribing
                    // the same handler more than once.
                    DataMgr.GPSFltPlan.P2A_PropertyChanged -= onFltPlan_PropertyChanged;
                    DataMgr.GPSFltPlan.P2A_PropertyChanged += onFltPlan_PropertyChanged;
                }

                //  If we're at the departure or destination airports, enable the 'SetRwy' button, else disable it.
                if (    (DataMgr.GPSFltPlan != null) && 
                        ((DataMgr.GPSFltPlan.DepartureAirport != null 
                          && DataMgr.GPSFltPlan.DepartureAirportICAO == airport.IcaoCode) 
                         || (DataMgr.GPSFltPlan.DestinationAirport != null 
                             && DataMgr.GPSFltPlan.DestinationAirport.IcaoCode == airport.IcaoCode)))
                {
                    btnActivateRwy.IsEnabled = true;
                }
                else
                {
                    btnActivateRwy.IsEnabled = false;
                }


                // Raised even when SelectedRwy did not change (for example, when the new airport's
                // first runway equals the old selection), since that setter then raises nothing.
                NotifyPropertyChanged("RwySizeStr");
                NotifyPropertyChanged("RwyPtrnDirStr");
                NotifyPropertyChanged("RwyPtrnAltStr");
                NotifyPropertyChanged("RwyName");
            }
        }


        /// <summary>
        /// Empties the overlay and adds one marker per runway at its position, drawn as a bordered
        /// text label.
        /// </summary>
        private void DrawRwyLabels()
        {
            overlayRwy.ClearOverlay();

            if (airport != null)
            {
                foreach (Runway rwy in airport.Runways)
                {
                    GMapMarker m = new GMapMarker(rwy.Position.GMapPos);

                    TextBlock tb = new TextBlock
                    {
                        Text = rwy.Name,
                        FontSize = 10,
                        Foreground = Brushes.Black,
                        Padding = new Thickness(4, 0, 4, 2),
                        VerticalAlignment = VerticalAlignment.Center,
                        Height = 12
                    };


                    Border b = new Border
                    {
                        Background = Brushes.AliceBlue,
                        Height = 16,
                        CornerRadius = new CornerRadius(2),
                        BorderThickness = new Thickness(1),
                        BorderBrush = Brushes.Navy
                    };

                    Grid g = new Grid();
                    // The Tag carries the Runway so onRwyClicked can recover it from the clicked
                    // Grid.
                    g.Tag = rwy;
                    g.Height = 16;
                    // The border is added before the text, so the text is drawn on top of it.
                    g.Children.Add(b);
                    g.Children.Add(tb);
                    m.Shape = g;

                    // Add the event handler for 'MouseUp'
                    g.MouseUp += onRwyClicked;



                    overlayRwy.AddMarker(m);
                    map.Zoom = 12;
                }
            }
        }


        /// <summary>
        /// Selects the runway stored in the label's Tag; the extra notifications refresh the
        /// strings even when the same runway is clicked again.
        /// </summary>
        private void onRwyClicked(object sender, RoutedEventArgs e)
        {
            Grid g = (Grid)sender;
            SelectedRwy = (Runway)g.Tag;

            NotifyPropertyChanged("RwySizeStr");
            NotifyPropertyChanged("RwyPtrnDirStr");
            NotifyPropertyChanged("RwyPtrnAltStr");
            NotifyPropertyChanged("RwyName");


        }


        public string RwyName
        {
            get
            {
                // A null runway or an empty name both show the placeholder dashes.
                if (SelectedRwy == null || string.IsNullOrEmpty(SelectedRwy.Name))
                {
                    return "- - - -";
                }
                else return SelectedRwy.Name;
            }
        }

        public string RwySizeStr
        {
            get
            {
                if (SelectedRwy != null)
                {
                    // The "#####" format rounds to a whole number and still prints every integer
                    // digit: a length of 5280.6 gives "5281", and 123456 gives "123456". A zero
                    // value prints nothing, so a width of 0 gives "Rwy Dim: 5281 X ".
                    return "Rwy Dim: " + ((double)SelectedRwy.Length).ToString("#####") + " X " + ((double)SelectedRwy.Width).ToString("###");
                }
                else return "Rwy Dim: - - - -.";
            }
        }

        public string RwyPtrnDirStr
        {
            get
            {
                if (SelectedRwy != null)
                {
                    return "Ptrn Dir: " + SelectedRwy.PatternDir;
                }
                else return "Ptrn Dir: - - - -";
            }
        }

        public string RwyPtrnAltStr
        {
            get
            {
                if (SelectedRwy != null)
                {
                    return "Ptrn Alt: " + SelectedRwy.PatternAltitude.ToString();
                }
                else return "Ptrn Alt: - - - -";
            }
        }


        /// <summary>
        /// Swaps the map area's content between the map and the sub panel; the map stays referenced
        /// by its field, so it can be re-added after Clear.
        /// </summary>
        private void btnRwy_Click(object sender, RoutedEventArgs e)
        {
            if (rwyInfoSubPanel == null)
            {
                rwyInfoSubPanel = new RwyInfoSubPanel();
            }

            if (gridMapArea.Children.Contains(map))
            {
                // The sub panel gets the current runway each time it is shown, not on every later
                // selection change.
                rwyInfoSubPanel.Rwy = SelectedRwy;
                gridMapArea.Children.Clear();
                gridMapArea.Children.Add(rwyInfoSubPanel);
            }
            else
            {
                gridMapArea.Children.Clear();
                gridMapArea.Children.Add(map);
            }


        }

        /// <summary>
        /// On the ground at the GPS plan's departure airport, the pick goes to each plan's departure
        /// airport. Otherwise it goes to the destination, but only when this airport is the GPS
        /// plan's destination. Otherwise nothing is set.
        /// </summary>
        private void btnActivateRwy_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection nothing is written and no flight plan events are raised.
            if (SelectedRwy == null) { return; }

            //  Test if 'userAcft' is on the ground...
            if ((DataMgr.userAcft != null) && (DataMgr.userAcft.OnGround) &&
                (DataMgr.GPSFltPlan == null || airport.IcaoCode == DataMgr.GPSFltPlan.DepartureAirportICAO))
            {
                //  Set Airport and ATC Runway...
                if (AppSettings.ForceDepRwy || AppSettings.ForcePilotRunwaySelection)
                {
                    // ATCMgr is updated only when one of these settings is on; the flight plan
                    // updates below happen regardless of them.
                    ATCMgr.AssignedDepartureRunway = SelectedRwy;
                    ATCMgr.AssignedRunway = SelectedRwy;
                    ATCMgr.PlannedDepRunway = SelectedRwy;
                }

                // The departure airport's departure and arrival runways are both set to the same
                // pick.
                if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null)
                {
                    DataMgr.GPSFltPlan.DepartureAirport.SetIFRDepartureRunway(SelectedRwy.Name);
                    DataMgr.GPSFltPlan.DepartureAirport.SetVFRDepartureRunway(SelectedRwy.Name);
                    DataMgr.GPSFltPlan.DepartureAirport.UserSelectedDepRwy = SelectedRwy;

                    DataMgr.GPSFltPlan.DepartureAirport.SetIFRArrivalRunway(SelectedRwy.Name);
                    DataMgr.GPSFltPlan.DepartureAirport.SetVFRArrivalRunway(SelectedRwy.Name);
                    DataMgr.GPSFltPlan.DepartureAirport.UserSelectedArrRwy = SelectedRwy;


                    DataMgr.GPSFltPlan.DepartureRwy = SelectedRwy;
                }
                // The ATC plan is updated on its own null checks, so it still gets the runway when
                // there is no GPS plan.
                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null)
                {
                    DataMgr.ATCFltPlan.DepartureAirport.SetIFRDepartureRunway(SelectedRwy.Name);
                    DataMgr.ATCFltPlan.DepartureAirport.SetVFRDepartureRunway(SelectedRwy.Name);
                    DataMgr.ATCFltPlan.DepartureAirport.UserSelectedDepRwy = SelectedRwy;

                    DataMgr.ATCFltPlan.DepartureAirport.SetIFRArrivalRunway(SelectedRwy.Name);
                    DataMgr.ATCFltPlan.DepartureAirport.SetVFRArrivalRunway(SelectedRwy.Name);
                    DataMgr.ATCFltPlan.DepartureAirport.UserSelectedArrRwy = SelectedRwy;

                    DataMgr.ATCFltPlan.DepartureRwy = SelectedRwy;
                }
            }
            else if (((DataMgr.GPSFltPlan != null) && (airport.IcaoCode == DataMgr.GPSFltPlan.DestinationAirportICAO)))
            {
                //  Set destination airport and atc runways.
                if (AppSettings.ForceArrRwy || AppSettings.ForcePilotRunwaySelection)
                {
                    // The arrival branch sets only the arrival runways in ATCMgr and leaves
                    // AssignedRunway alone.
                    ATCMgr.AssignedArrivalRunway = SelectedRwy;
                    ATCMgr.PlannedArrivalRunway = SelectedRwy;
                }
                // Always true here, because the branch condition already required a GPS plan.
                if (DataMgr.GPSFltPlan != null)
                {
                    DataMgr.GPSFltPlan.DestinationAirport.SetIFRArrivalRunway(SelectedRwy.Name);
                    DataMgr.GPSFltPlan.DestinationAirport.SetVFRArrivalRunway(SelectedRwy.Name);
                    DataMgr.GPSFltPlan.DestinationAirport.UserSelectedArrRwy = SelectedRwy;

                    DataMgr.GPSFltPlan.DestinationAirport.SetIFRDepartureRunway(SelectedRwy.Name);
                    DataMgr.GPSFltPlan.DestinationAirport.SetVFRDepartureRunway(SelectedRwy.Name);
                    DataMgr.GPSFltPlan.DestinationAirport.UserSelectedDepRwy = SelectedRwy;

                    DataMgr.GPSFltPlan.ArrivalRwy = SelectedRwy;
                }
                if (DataMgr.ATCFltPlan != null)
                {
                    DataMgr.ATCFltPlan.DestinationAirport.SetIFRArrivalRunway(SelectedRwy.Name);
                    DataMgr.ATCFltPlan.DestinationAirport.SetVFRArrivalRunway(SelectedRwy.Name);
                    DataMgr.ATCFltPlan.DestinationAirport.UserSelectedArrRwy = SelectedRwy;

                    DataMgr.ATCFltPlan.DestinationAirport.SetIFRDepartureRunway(SelectedRwy.Name);
                    DataMgr.ATCFltPlan.DestinationAirport.SetVFRDepartureRunway(SelectedRwy.Name);
                    DataMgr.ATCFltPlan.DestinationAirport.UserSelectedDepRwy = SelectedRwy;

                    DataMgr.ATCFltPlan.ArrivalRwy = SelectedRwy;
                }
            }

            // Runs whichever branch matched, including when neither did, as long as a runway is
            // selected.
            MainWindowVM.mnWindow.fltPlanPanel.fltPlanVM.RaiseNewFltPlanEvents(true, true, false);
        }


        /// <summary>
        /// Steps the zoom by one and undoes the step if it passes MaxZoom: at 20, 21 exceeds the
        /// limit and the zoom goes back to 20.
        /// </summary>
        private void btnZoomPlus_Click(object sender, RoutedEventArgs e)
        {
            map.Zoom += 1.0;
            if (map.Zoom > map.MaxZoom)
            {
                map.Zoom -= 1.0;
            }
        }

        /// <summary>
        /// Mirror of the zoom-in step: a step below MinZoom is undone.
        /// </summary>
        private void btnZoomMinus_Click(object sender, RoutedEventArgs e)
        {
            map.Zoom -= 1.0;
            if (map.Zoom < map.MinZoom)
            {
                map.Zoom += 1.0;
            }
        }
    }
}
