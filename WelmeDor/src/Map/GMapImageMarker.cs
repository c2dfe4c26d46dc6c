/*
 * A GMap.NET marker that draws a MarkerImage control and copies its own state into that control,
 * while raising change notifications for bindings. The setters for position, image name, size and
 * bearing each store the value, raise PropertyChanged, and then write to the shared mkrImage.
 * Because of this, mkrImage must exist before any setter runs, and both constructors create it
 * first. onPropertyChanged lets another object feed heading and position updates in through
 * P2A_PropertyChangedEventArgs. GeoPosition changes are moved onto the WPF dispatcher thread
 * before they touch base.Position or the map.
 */
using System;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using WelmeDor.Map;
using P2ADataLinq.Data;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using P2ADataLinq;
using System.Windows;

namespace WelmeDor.Map
{
    public class GMapImageMarker : GMapMarker, INotifyPropertyChanged
    {
/// <summary>
/// Shared image control that the setters write into; the GeoPoint constructor also installs it as
/// the marker's Shape.
/// </summary>
public MarkerImage mkrImage;
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Unlike NotifyPropertyChanged, sends the new value along with the property name, packed
        /// in a P2A_PropertyChangedEventArgs.
        /// </summary>
        private void P2A_NotifyPropertyChanged(Object NewValue, [CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new P2A_PropertyChangedEventArgs(propertyName, NewValue));
            }
        }
        private uint _Bearing;
        /// <summary>
        /// Heading in whole degrees, kept in 0–359 by the modulo. For example, setting 370 stores
        /// 10, raises PropertyChanged and sets mkrImage.Heading to 10.
        /// </summary>
        public uint Bearing
        {
            get
            {
                return _Bearing;
            }
            set
            {
                if (_Bearing != value)
                {
                    // Fix for negative bearings
                    if (value < 0)
                    {
                        value = 360;
                    }
                    _Bearing = value % 360;
                    NotifyPropertyChanged();
                    mkrImage.Heading = _Bearing;
                }
            }

        }
        /// <summary>
        /// NewValue must be a boxed uint for "TrueHeading" and a GeoPoint for "Position", or the
        /// cast throws. Any other property name is ignored.
        /// </summary>
        public void onPropertyChanged(object sender, P2A_PropertyChangedEventArgs e)
        {
            // Watch for changes to the properties
            switch (e.PropertyName)
            {
                case "TrueHeading":
                    Bearing = (uint)e.NewValue;
                    break;
                case "Position":
                    GeoPosition = (GeoPoint)e.NewValue;
                    break;
            }
        }
        private GeoPoint _GeoPosition;
        /// <summary>
        /// Setting null or a value equal to the current one does nothing.
        /// </summary>
        public GeoPoint GeoPosition
        {
            get
            {
                return _GeoPosition;
            }
            set
            {
                if (!object.Equals(_GeoPosition, value))
                {
                    if (value is null)
                    {
                        // We must have a valid position
                        return;
                    }
                    // We must be running on the Main UI thread, dispatch
                    if (!Application.Current.Dispatcher.CheckAccess())
                    {
                        // Off the UI thread, re-runs this same setter synchronously on the
                        // dispatcher and returns, so the code below only runs on the UI thread.
                        Application.Current.Dispatcher.Invoke(new Func<GeoPoint>(() => GeoPosition = value));
                        return;
                    }
                    try
                    {
                        // Stores the value and notifies first. Then converts value.GMapPos into
                        // the marker's base Position, and asks the hosting map control, if any, to
                        // update its layout.
                        _GeoPosition = value;
                        NotifyPropertyChanged();
                        base.Position = Application.Current.Dispatcher.Invoke(new Func<PointLatLng>(() => value.GMapPos));
                        if (base.Map is object)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() => base.Map.UpdateLayout()));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        private string _ImageResourceName;
        public string ImageResourceName
        {
            get
            {
                return _ImageResourceName;
            }
            set
            {
                // The comparison is ordinal, so names that differ only in case count as a change
                // and are passed to mkrImage, which loads the image.
                if (!string.Equals(_ImageResourceName, value, StringComparison.Ordinal))
                {
                    _ImageResourceName = value;
                    NotifyPropertyChanged();
                    mkrImage.ImageResourceName = value;
                }
            }
        }
        private System.Drawing.SizeF _ImageSize;

        /// <summary>
        /// System.Drawing size whose float Height and Width are copied onto the image control's
        /// Height and Width.
        /// </summary>
        public System.Drawing.SizeF ImageSize
        {
            get { return _ImageSize; }
            set
            {
                if (!Object.Equals(_ImageSize, value))
                {
                    _ImageSize = value;
                    NotifyPropertyChanged();
                    mkrImage.Height = value.Height;
                    mkrImage.Width = value.Width;
                }
            }
        }
        /// <summary>
        /// Add a text description (i.e. label) for this marker
        /// </summary>
        private string _Text;
        /// <summary>
        /// Text, font and brush only store their value and notify; nothing here passes them to
        /// mkrImage.
        /// </summary>
        public string Text
        {
            get { return _Text; }
            set
            {
                // Raise the event only if the value has changed
                if (!string.Equals(_Text, value, StringComparison.Ordinal))
                {
                    _Text = value;
                    NotifyPropertyChanged();
                }
            }
        }

        private System.Drawing.Font _font;
        public System.Drawing.Font font
        {
            get { return _font; }
            set
            {
                if (!Object.Equals(_font, value))
                {
                    _font = value;
                    NotifyPropertyChanged();
                }
            }
        }
        private System.Drawing.Brush _brush;
        public System.Drawing.Brush brush
        {
            get { return _brush; }
            set
            {
                if (!Object.Equals(_brush, value))
                {
                    _brush = value;
                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Creates the image control without attaching it as Shape, and leaves GeoPosition, image
        /// and bearing unset.
        /// </summary>
        public GMapImageMarker(PointLatLng pos) : base(pos)
        {
            mkrImage = new MarkerImage();

        }
        /// <summary>
        /// The base position comes from geoPos.GMapPos, so geoPos must not be null. The setters
        /// then fill mkrImage, and only after that is it attached as Shape. GeoPosition starts
        /// null, so its setter runs and sets base.Position again.
        /// </summary>
        public GMapImageMarker(GeoPoint geoPos, string imageResourceName, uint bearing) : base(geoPos.GMapPos)
        {
            mkrImage = new MarkerImage();
            GeoPosition = geoPos;
            ImageResourceName = imageResourceName;
            Bearing = bearing;

            this.Shape = mkrImage;
        }
    }
}
