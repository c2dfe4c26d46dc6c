/*
 * Shows an airport's gates as clickable labels on a satellite map, alongside bindable lists of
 * gates and airlines for the XAML. Setting `airport` loads both lists, centres the map and draws
 * one marker per gate. It then selects the gate currently held in DataMgr, or otherwise the
 * airport's first gate. Choosing an airline refilters Gates and redraws the markers, and clicking
 * a marker sets SelectedGate. The button pushes the selected gate to DataMgr and raises the global
 * selected-gate event. The button text switches between "Activate" and "Activated" so it tracks
 * whether the shown gate is the one pushed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using WelmeDor.Map;

namespace WelmeDor.Panels.AptInfo
{
    /// <summary>
    /// Interaction logic for GateInfoPanel.xaml
    /// </summary>
    public partial class GateInfoPanel : UserControl, INotifyPropertyChanged
    {
        private MapOverlay overlayGates;
        internal GateInfoPanel()
        {
            InitializeComponent();

            // Map Setup
            map.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleSatelliteMap;
            map.Zoom = 12;

            map.CanDragMap = true;
            map.DragButton = System.Windows.Input.MouseButton.Left;
            map.MouseWheelZoomEnabled = true;
            map.MouseWheelZoomType = GMap.NET.MouseWheelZoomType.MousePositionAndCenter;
            map.MaxZoom = 20;

            // The single overlay is shared by every redraw; callers clear it before calling
            // DrawGateLabels.
            overlayGates = new MapOverlay(map, "overlayGates");
        }



        private List<Gate> _Gates = new List<Gate>();
        public List<Gate> Gates
        {
            get { return _Gates; }
            set {
                // object.Equals on a List compares references, so any newly built list (every
                // ToList here) raises the change.
                if (object.Equals(Gates, value))
                    return;
                _Gates = value;
                NotifyPropertyChanged();
            }
        }

        private List<Airline> _Airlines = new List<Airline>();
        public List<Airline> Airlines
        {
            get { return _Airlines; }
            set
            {
                if (object.Equals(Airlines, value))
                    return;
                _Airlines = value;
                NotifyPropertyChanged();
            }
        }

        private Airline _SelectedAirline;
        public Airline SelectedAirline
        {
            get { return _SelectedAirline; }
            set
            {
                if (value != _SelectedAirline)
                {
                    _SelectedAirline = value;
                    NotifyPropertyChanged();

                    // Both branches read `airport`, so an airline must not be selected before an
                    // airport is set. A null value or the "All Airlines" entry shows every gate.
                    // Any other airline shows only its gates. Both results are sorted by Name.
                    if (value == null || value.Code == "All Airlines")
                    {
                        Gates = airport.Gates.OrderBy(x => x.Name).ToList();
                    }
                    else
                    {
                        Gates = airport.GetAirlineGates(_SelectedAirline.Code).OrderBy(x => x.Name).ToList();
                    }
                    NotifyPropertyChanged("Gates");

                    // Markers are rebuilt from the filtered Gates list, so the map shows only the
                    // gates currently listed.
                    overlayGates.ClearOverlay();
                    DrawGateLabels(overlayGates);
                }
            }
        }

        Gate _SelectedGate;
        public Gate SelectedGate
        {
            get { return _SelectedGate; }
            set
            {
                if (value != _SelectedGate)
                {
                    // The button goes back to "Activate" whenever a different gate is chosen. This
                    // undoes the "Activated" state set by btnGate_Click.
                    Application.Current.Dispatcher.Invoke(() => { btnGate.Content = "Activate"; });
                }

                // Assignment and notifications happen even when the value is unchanged, so
                // GateName is refreshed every time.
                _SelectedGate = value;
                NotifyPropertyChanged("GateName");
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        Airport _airport;
        internal Airport airport
        {
            get { return _airport; }
            set
            {
                if (_airport != value)
                {
                    _airport = value;

                    NotifyPropertyChanged("airport");
                    // Reads the new airport's Position, so the value is expected to be non-null.
                    map.Position = _airport.Position.GMapPos;
                    map.Zoom = 12;

                    LoadGatesAndAirlines(value);

                    overlayGates.ClearOverlay();
                    DrawGateLabels(overlayGates);

                    // A gate held in DataMgr wins when it belongs to this airport. Otherwise the
                    // first gate in airport.Gates is taken, which follows that list's order rather
                    // than the sorted one. An airport with no gates leaves the previous selection
                    // in place.
                    if (airport.Gates.Contains(DataMgr.SelectedGate))
                        SelectedGate = DataMgr.SelectedGate;
                    else if (airport.Gates.Count > 0)
                        SelectedGate = airport.Gates[0];
                }
            }
        }

        private void LoadGatesAndAirlines(Airport apt)
        {
            // Takes the airport's list object itself rather than a copy.
            Airlines = apt.AssignedAirlines;

            // Assigns a new list instance; the Gates setter raises the change.
            Gates = airport.Gates.OrderBy(x => x.Name).ToList();
        }

        List<GMap.NET.WindowsPresentation.GMapMarker> GateMarkers = new List<GMap.NET.WindowsPresentation.GMapMarker>();

        private void DrawGateLabels(MapOverlay overlay)
        {
            if (airport != null)
            {
                // Iterates the filtered Gates list, not airport.Gates.
                foreach (Gate gate in Gates)
                {
                    GMap.NET.WindowsPresentation.GMapMarker marker = new GMap.NET.WindowsPresentation.GMapMarker(gate.Position.GMapPos);

                    TextBlock txt = new TextBlock()
                    {
                        Text = gate.GateName,
                        FontSize = 10, Foreground = Brushes.Black, Padding = new Thickness(4, 0, 4, 2),
                        VerticalAlignment = VerticalAlignment.Center,
                        Height = 12
                    };

                    Border bdr = new Border
                    {
                        Background = Brushes.AliceBlue,
                        Height = 16,
                        CornerRadius = new CornerRadius(2),
                        BorderThickness = new Thickness(1),
                        BorderBrush = Brushes.Navy
                    };

                    Grid grd = new Grid();
                    // The gate is stored in Tag so onGateClicked can recover it from the clicked
                    // Grid.
                    grd.Tag = gate;
                    grd.Height = 16;
                    grd.Children.Add(bdr);
                    grd.Children.Add(txt);
                    marker.Shape = grd;

                    grd.MouseUp += onGateClicked;

                    overlay.AddMarker(marker);
                    // Zoom is reset to 12 once per gate, so drawing any markers also undoes the
                    // user's zoom.
                    map.Zoom = 12;
                }
            }
        }

        private void onGateClicked(object sender, RoutedEventArgs e)
        {
            Grid grd = (Grid)sender;
            SelectedGate = (Gate)grd.Tag;
            // The SelectedGate setter already raises GateName, so this is a second notification.
            NotifyPropertyChanged("GateName");
        }

        public string GateName
        {
            get
            {
                // The check is on Name, but the displayed text is GateName.
                if (SelectedGate == null || string.IsNullOrEmpty(SelectedGate.Name))
                {
                    return "- - - -";
                }
                else
                {
                    return SelectedGate.GateName;
                }
            }
        }
        

        private void btnGate_Click(object sender, RoutedEventArgs e)
        {
            if( SelectedGate != null)
            {
                // The shared selection is updated before the global event fires, so handlers that
                // read DataMgr.SelectedGate see the new gate.
                DataMgr.SelectedGate = SelectedGate;
                DataMgr.globalEvents.gOnSelectedGateChanged(SelectedGate);
                Application.Current.Dispatcher.Invoke(() => { btnGate.Content = "Activated"; });
            }
        }

        private void btnZoomPlus_Click(object sender, RoutedEventArgs e)
        {
            // The zoom steps by one and is stepped back if it passes MaxZoom (20 from the
            // constructor). The minus button does the same against MinZoom.
            map.Zoom += 1;
            if (map.Zoom > map.MaxZoom)
            {
                map.Zoom -= 1;
            }
        }

        private void btnZoomMinus_Click(object sender, RoutedEventArgs e)
        {
            map.Zoom -= 1;
            if (map.Zoom < map.MinZoom)
            {
                map.Zoom += 1;
            }
        }
    }
}
