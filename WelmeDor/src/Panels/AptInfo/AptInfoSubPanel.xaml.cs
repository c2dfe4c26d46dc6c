/*
 * Shows one airport's location and elevation text beside a satellite map centred on that airport.
 * The constructor configures the GMap.NET control and then assigns airport. The airport setter
 * raises change notifications for the two bound strings and re-centres the map at zoom 12. The
 * zoom buttons step by one level and undo the step when it passes the map's limits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using System.Windows.Input;
using GMap.NET;
using GMap.NET.MapProviders;

using P2ADataLinq.DataModel;

namespace WelmeDor.Panels.AptInfo
{
    /// <summary>
    /// Interaction logic for AptInfoSubPanel.xaml
    /// </summary>
    public partial class AptInfoSubPanel : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        Airport _airport = null;
        /// <summary>
        /// apt must not be null, because its position is read before the airport setter runs.
        /// </summary>
        internal AptInfoSubPanel(Airport apt)
        {
            InitializeComponent();
            // map settings

            map.MapProvider = GMapProviders.GoogleSatelliteMap;
            map.Position = apt.Position.GMapPos;
            map.Zoom = 12;
            map.CanDragMap = true;
            map.DragButton = MouseButton.Left;
            map.MouseWheelZoomEnabled = true;
            map.MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;
            // Together with the zoom buttons, this caps zooming in at level 20.
            map.MaxZoom = 20;

            airport = apt;
        }
        internal Airport airport
        {
            get { return this._airport; }
            set
            {
                // Reassigning the same airport returns here, so the repeated assignments from the
                // parent panel do not reset the user's pan and zoom.
                if (Object.Equals(this._airport, value)) return;
                this._airport = value;
                NotifyPropertyChanged("airport");
                NotifyPropertyChanged("AptLocationStr");
                NotifyPropertyChanged("AptElevationStr");

                // Only a different airport re-centres the map and restores zoom 12.
                map.Position = airport.Position.GMapPos;
                map.Zoom = 12;
            }
        }
        public string AptLocationStr
        {
            get
            {
                if (airport != null)
                {
                    // MagVar is appended as its own ToString output after a fixed run of spaces.
                    return "Location: " + airport.City + "        Mag Var: " + airport.MagVar.ToString();
                }
                else { return "Location: - - -"; }
                
            }
        }
        public string AptElevationStr
        {
            get
            {
                if (airport != null)
                {
                    // Elevation is rounded to a whole number by "#####", so 13.6 gives "14".
                    // Transition altitude is shown unformatted.
                    return "Elevation: " + ((double)airport.Elevation.Value).ToString("#####") + " Ft      Trans Alt: " + airport.TransitionAltitude.ToString();
                }
                else { return "Elevation: - - -"; }

            }
        }

        /// <summary>
        /// Example: at zoom 20, a click raises Zoom to 21, which exceeds MaxZoom, so it is set back
        /// to 20.
        /// </summary>
        private void btnZoomPlus_Click(object sender, RoutedEventArgs e)
        {
            map.Zoom += 1;
            if (map.Zoom > map.MaxZoom)
            {
                map.Zoom -= 1;
            }
        }

        /// <summary>
        /// Mirrors zooming in: a step below MinZoom is undone.
        /// </summary>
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
