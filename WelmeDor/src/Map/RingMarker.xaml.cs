/*
 * A user control draws two concentric rings, shape1 and shape2, around a map marker. The rings
 * show fixed distances in nautical miles at the map's current scale. Their pixel size is
 * recomputed whenever the map zoom changes or a distance is set. A size change re-centres the
 * marker's offset on the rings. Position updates for the user's aircraft move the marker on the UI
 * thread.
 */
using GMap.NET;
using GMap.NET.WindowsPresentation;
using P2ADataLinq;
using P2ADataLinq.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WelmeDor.Map
{
    /// <summary>
    /// Interaction logic for RingMarker.xaml
    /// </summary>
    public partial class RingMarker : UserControl
    {
        public GMapMarker mapMarker;

        public GMapControl gMap;

        private decimal _DistNM1;
        private decimal _DistNM2;
        private System.Windows.Media.Color _RingColor1;
        private System.Windows.Media.Color _RingColor2;

        /// <summary>
        /// InitializeComponent must run first, because the setters below touch shape1 and shape2.
        /// gMap must be assigned before the distances, because their setters read the map to size
        /// the rings.
        /// </summary>
        internal RingMarker(GMapControl gMapCtl, GMapMarker Marker, Color Color1, Color Color2, decimal Dist1 =5, decimal Dist2=10)
        {
            InitializeComponent();

            mapMarker = Marker;
            gMap = gMapCtl;
            DistNM1 = Dist1;
            DistNM2 = Dist2;
            RingColor1 = Color1;
            RingColor2 = Color2;

            SizeChanged += marker_SizeChanged;

            Unloaded += marker_Unloaded;


            // The map holds this handler until marker_Unloaded removes it.
            gMap.OnMapZoomChanged += onMapZoomChanged;
        }

        private void onMapZoomChanged()
        {

            // HeightLat is the visible height in degrees of latitude; when it is 0 or less, the
            // rings keep their current size.
            double heightLat = gMap.ViewArea.HeightLat;
            if (heightLat > 0)
            {
                double actualHeight = gMap.ActualHeight;
                // One degree of latitude is 60 nautical miles. A view 2 degrees tall is 120 NM, so
                // on a 600 px high control a 5 NM ring gets a radius of 5/120·600 = 25 px and a
                // width and height of 50 px.
                double mapHeightNM = heightLat * 60;
                double pixPerNM = ((double)DistNM1 / mapHeightNM) * actualHeight;
                double pixPerNM2 = ((double)DistNM2 / mapHeightNM) * actualHeight;
                shape1.Width = pixPerNM * 2;
                shape1.Height = pixPerNM * 2;
                shape2.Width = pixPerNM2 * 2;
                shape2.Height = pixPerNM2 * 2;
            }
            
        }

        public decimal DistNM1
        {
            get { return _DistNM1; }
            set
                {
                // Resizing happens only on a real change, so setting 0 on a new control, whose
                // field already holds 0, skips it.
                if (_DistNM1 != value)
                {
                    _DistNM1 = value;
                    onMapZoomChanged();
                }
             }
        }
        public decimal DistNM2
        {
            get { return _DistNM2; }
            set
            {
                if (_DistNM2 != value)
                {
                    _DistNM2 = value;
                    onMapZoomChanged();
                }
            }
        }

        public Color RingColor1
        {
            get { return _RingColor1; }
            set
            {
                // A new brush is created on every assignment, even if the colour is unchanged.
                _RingColor1 = value;
                shape1.Stroke = new SolidColorBrush(value);
            }
        }

        public Color RingColor2
        {
            get { return _RingColor2; }
            set
            {
                _RingColor2 = value;
                shape2.Stroke = new SolidColorBrush(value);
            }
        }


        /// <summary>
        /// Event handler for when map position of user acft changes
        /// </summary>
        public void onUserAcft_PropertyChanged(object sender, P2A_PropertyChangedEventArgs e)
        {
            // Only "Position" changes are handled; NewValue is cast to GeoPoint.
            if (e.PropertyName == "Position")
            {

                GeoPoint pos = (GeoPoint)e.NewValue;
                // Skipped when the position is null or there is no current Application. Otherwise
                // the marker is moved synchronously on the UI thread.
                if (pos != null && Application.Current != null)
                {
                    Application.Current.Dispatcher.Invoke((() =>
                    {
                        return mapMarker.Position = pos.GMapPos;
                    }));
                }



            }
        }

        private void marker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The offset is half of each new dimension, negated, so a 50×50 control gets (-25,
            // -25) and the marker's position is at the centre of the rings.
            mapMarker.Offset = new Point(-e.NewSize.Width / 2, -e.NewSize.Height / 2);
        }
        /// <summary>
        /// Detaches all three handlers, so the map no longer holds a reference to this control
        /// through its zoom event.
        /// </summary>
        private void marker_Unloaded(object sender, RoutedEventArgs e)
        {
            this.SizeChanged -= marker_SizeChanged;
            gMap.OnMapZoomChanged -= onMapZoomChanged;

            this.Unloaded -= marker_Unloaded;
        }

    }
}
