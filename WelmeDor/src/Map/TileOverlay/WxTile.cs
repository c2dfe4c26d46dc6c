/*
 * A map marker that holds the weather image for one tile position, zoom and timestamp, and turns
 * it into a WPF Image used as the marker's shape. LoadImage asks the owning overlay's provider for
 * the image for this tile and records when it was loaded. LoadShapeFromPureImage decodes those
 * bytes into a BitmapImage and wraps it in an Image at the tile's opacity. Every property setter
 * raises PropertyChanged only when the value actually changes. Equality and hashing use only
 * position and zoom, so tiles at the same place and zoom compare equal even when their timestamps
 * or types differ.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using Spire.Pdf;
using Spire.Pdf.Graphics;

namespace WelmeDor.Map.TileOverlay
{
    public class WxTile : GMapMarker
    {
        private string _wxType;
        private WxTileOverlay _overlay;         
        private DateTime _loadTime; 
        private string _timestamp;
        private GPoint _xyPos;        
        private long _zoom;
        private PureImage _pureImage;
        private Image _image;    
        /// <summary>
        /// Starts at 0.3 until DisplayWxTile copies the overlay's opacity onto the tile.
        /// </summary>
        private double _Opacity = 0.3;
            
        internal WxTile(string wxType, WxTileOverlay overlay, PointLatLng Pos, GPoint XYPos, long zoom, string timestamp) : base(Pos)
        {
            this.wxType = wxType;
            Overlay = overlay;
            // A null pureImage marks the tile as not yet fetched. LoadTileImage in the tile list
            // and LoadShapeFromPureImage both fetch it in that state.
            this.pureImage = null;
            Position = Pos;
            Zoom = zoom;
            this.XYPos = XYPos;
            this.timestamp = timestamp;
        }

        private string wxType
        {
            get { return _wxType; }
            set
            {
                // Ordinal comparison, so a value that differs only in case still counts as a
                // change.
                if (string.Equals(_wxType, value, StringComparison.Ordinal))
                    return;

                _wxType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(wxType)));
            }
        }

        private WxTileOverlay Overlay
        {
            get { return _overlay; }
            set
            {
                // The static object.Equals accepts nulls on either side, so clearing or first
                // setting the overlay does not throw.
                if (Equals(_overlay, value))
                    return;

                _overlay = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Overlay)));
            }
        }

        public DateTime loadTime
        {
            get { return _loadTime; }
            set
            {
                if (DateTime.Equals(_loadTime, value))
                    return;

                _loadTime = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(loadTime)));
            }
        }

        public string timestamp
        {
            get { return _timestamp; }
            set
            {
                if (string.Equals(_timestamp, value, StringComparison.Ordinal))
                    return;

                _timestamp = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(timestamp)));
            }
        }

        public GPoint XYPos
        {
            get { return _xyPos; }
            set
            {
                if (_xyPos == value)
                    return;

                _xyPos = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(XYPos)));
            }
        }

        public long Zoom
        {
            get { return _zoom; }
            set
            {
                if (_zoom == value)
                    return;

                _zoom = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Zoom)));
            }
        }

        public double Opacity
        {
            get { return _Opacity; }
            set
            {
                // The shape is given the new value only after an image has been built, because
                // only then has Shape been set to that image.
                if (_Opacity != value)
                {
                    _Opacity = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Opacity)));

                    if (image != null)
                    {
                        image.Opacity = _Opacity;
                        Shape.Opacity = _Opacity;
                    }
                }
            }
        }

        public PureImage pureImage
        {
            get { return _pureImage; }
            set
            {
                if (_pureImage != value)
                {
                    _pureImage = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(pureImage)));
                }
            }
        }

        /// <summary>
        /// Disposes any previous image before replacing it. It then takes the provider's image for
        /// this tile's type, tile XY, zoom and timestamp, waiting for the result. loadTime is
        /// stamped afterwards, and LoadTileImage compares it with the overlay's last update to
        /// decide on a reload.
        /// </summary>
        internal async Task LoadImage()
        {
            if (_pureImage != null)
                pureImage.Dispose();

            pureImage = Overlay.Provider.GetWxTileImage(wxType, XYPos, (int)Zoom, timestamp).GetAwaiter().GetResult();
            
            loadTime = DateTime.Now;
        }

        [STAThread]
        internal async Task LoadShapeFromPureImage()
        {
            try
            {
                // LoadImage contains no await, so it runs to completion before the null check
                // below.
                if (pureImage == null)
                    LoadImage();

                if (pureImage != null)
                {
                    // A provider result without data leaves the existing shape untouched.
                    if (pureImage.Data != null)
                    {
                        // The BitmapImage reads the stream between BeginInit and EndInit. Its
                        // decoded Width and Height then size the Image control.
                        var stream = new BitmapImage();
                        stream.BeginInit();
                        stream.StreamSource = pureImage.Data;
                       
                        stream.EndInit();
                       
                        image = new Image();
                        image.BeginInit();
                        image.Width = stream.Width;
                        image.Height = stream.Height;
                        image.Source = stream;
                        image.EndInit();
                        image.Opacity = Opacity;
                        // Assigning the Image as Shape is what makes the tile draw on the map. The
                        // Opacity setter also relies on this link.
                        Shape = image;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        public Image image
        {
            get { return _image; }
            set
            {              
                if (Equals(_image, value))
                    return;

                _image = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(image)));
            }
        }

        /// <summary>
        /// Drops the WPF image reference and disposes the raw image data.
        /// </summary>
        internal void Dispose()
        {
            image = null;
            pureImage.Dispose();
        }
              
        /// <summary>
        /// The object casts test for null without calling this operator again. Non-null tiles are
        /// equal when Position and Zoom match, whatever their timestamp or wxType.
        /// </summary>
        public static bool operator ==(WxTile m1, WxTile m2)
        {
            if ((object)m1 == null && (object)m2 == null)
                return true;
            if ((object)m1 == null || (object)m2 == null)
                return false;

            return m1.Position == m2.Position && m1.Zoom == m2.Zoom;
        }

        public static bool operator !=(WxTile m1, WxTile m2)
        {
            return !(m1 == m2);
        }

        /// <summary>
        /// Uses the same position-and-zoom rule as the == operator, so List.Contains and RemoveAll
        /// treat such tiles as the same.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is WxTile))
                return false;

            var m1 = (WxTile)obj;
            return m1.Zoom == Zoom && m1.Position == Position;
        }

        public override int GetHashCode()
        {
            // Mixes the zoom into the position hash with XOR, so tiles that are equal by Equals
            // share a hash code.
            return (int)Zoom ^ Position.GetHashCode();
        }
    }
}
