/*
 * Draws a single image as a GMap.NET marker, loaded either from an application resource or from a
 * System.Drawing.Image, with adjustable scale, rotation and opacity. The marker offset is either
 * the fixed point given to the constructor or, when none is given, half the control's rendered
 * size, so the image centres on its map position. The resource-name constructor also wires mouse
 * handlers. A right-button press selects the marker, and moving with the right button held drags
 * it to the pointer's map location. A release within the system drag distance raises
 * marker_MouseClick. The debug converters pass binding values through unchanged after breaking
 * into the debugger.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;
using GMap.NET.WindowsPresentation;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelmeDor.Map
{
  public partial class ImageMarker : UserControl
  {
    /// <summary>
    /// Hosting marker; the constructors and mouse handlers write its Offset and Position.
    /// </summary>
    public GMapMarker mapMarker = null;
    /// <summary>
    /// Map control used to turn pointer positions into latitude and longitude while dragging.
    /// </summary>
    public Map gMap;
        /// <summary>
        /// Fixed offset from the constructor; when null, marker_SizeChanged centres the control
        /// instead.
        /// </summary>
        public Point? Offset;
        double _Scale;
        /// <summary>
        /// Scales the image uniformly in both axes; the getter reads the transform back, so _Scale
        /// is only ever written.
        /// </summary>
        public double Scale
        {
            get
            {
                return imageScale.ScaleX;
            }
            set
            {
                _Scale = value;
                imageScale.ScaleX = value;
                imageScale.ScaleY = value;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        double _Heading;
        /// <summary>
        /// Rotation of the image in degrees. Each set builds a new RotateTransform, reading the
        /// getter after the field has been updated, so the new value is used; no centre point is
        /// passed to the transform.
        /// </summary>
        public double heading
        {
            get
            {
                return _Heading;
            }
            set
            {
                _Heading = value;
                RotateTransform rotateTransform1 = new RotateTransform(heading);
                image.RenderTransform = rotateTransform1;
            }
        }

        internal P2ADataLinq.AIAcft AIacft { get; set; }

        private string _ImageResourceName;
        /// <summary>
        /// Last bitmap made by either image setter, which is also given to the Image element.
        /// </summary>
        BitmapImage imageSource { get; set; }
        /// <summary>
        /// An empty name is ignored; any other name is appended to the Resources folder pack URI
        /// and loaded.
        /// </summary>
        public string ImageResourceName
        {
            get
            {
                return _ImageResourceName;
            }
            set
            {
                if (value != "")
                {
                    _ImageResourceName = value;
                    imageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/" + _ImageResourceName));
                    image.Source = imageSource;
                }
            }
        }

        System.Drawing.Image _DrawingImage;
        /// <summary>
        /// A null value clears the stored drawing but leaves the displayed image as it was.
        /// </summary>
        public System.Drawing.Image DrawingImage
        {
            get
            {
                return _DrawingImage;
            }
            set
            {
                _DrawingImage = value;
                if (value != null)
                {
                    MemoryStream ms = new MemoryStream();
                    // The drawing goes through BMP in memory so WPF can decode it, and OnLoad
                    // makes the decoder read the whole stream at EndInit.
                    value.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                    ms.Position = 0;
                    imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.CacheOption = BitmapCacheOption.OnLoad;
                    imageSource.StreamSource = ms;
                    imageSource.EndInit();
                    image.Source = imageSource;
                    NotifyPropertyChanged("imageSource");
                }
            }
        }
        /// <summary>
        /// Sets opacity on both the control and its Image, and WPF multiplies nested opacity, so
        /// 0.5 shows the image at 0.25.
        /// </summary>
        public double ImageOpacity
        {
            get
            {
                return this.Opacity;
            }
            set
            {
                this.Opacity = value;
                image.Opacity = value;
            }
        }
      #region Ctor
      /// <summary>
      /// Resource-name constructor. A given offset is applied at once and stored so that later size
      /// changes keep it.
      /// </summary>
      internal ImageMarker(Map gMapCtl, GMapMarker Marker, string imageResourceName, System.Windows.Point? offset = null)
      {
        InitializeComponent();

        mapMarker = Marker;
        gMap = gMapCtl;
        ImageResourceName = imageResourceName;

        // set handlers
        this.MouseEnter += new System.Windows.Input.MouseEventHandler(marker_MouseEnter);
        this.MouseLeave += new System.Windows.Input.MouseEventHandler(marker_MouseLeave);
        this.MouseDown += new MouseButtonEventHandler(marker_MouseDown);
        this.MouseUp += new MouseButtonEventHandler(marker_MouseUp);
        this.MouseMove += new MouseEventHandler(marker_MouseMove);
        this.SizeChanged += new SizeChangedEventHandler(marker_SizeChanged);
        this.Unloaded += new RoutedEventHandler(marker_Unloaded);
        Offset = offset;
        if (offset.HasValue)
        {
          mapMarker.Offset = offset.Value;
        }
      }

      /// <summary>
      /// Drawing-image constructor; it attaches only the size and unload handlers, so this marker
      /// raises no click and cannot be dragged.
      /// </summary>
      internal ImageMarker(Map gMapCtl, GMapMarker Marker, System.Drawing.Image image, System.Windows.Point? offset = null)
      {
        InitializeComponent();

        mapMarker = Marker;
        gMap = gMapCtl;
        DrawingImage = image;
        {// set handlers
          this.SizeChanged += new SizeChangedEventHandler(marker_SizeChanged);
          this.Unloaded += new RoutedEventHandler(marker_Unloaded);
          Offset = offset;
          if (offset.HasValue)
          {
            mapMarker.Offset = offset.Value;
          }
      }
      }
     #endregion

      /// <summary>
      /// Example without a fixed offset: a 40x20 control gets Offset (-20, -10), placing its centre
      /// on the map point.
      /// </summary>
      private void marker_SizeChanged(object sender, SizeChangedEventArgs e)
      {
        // adjust positiion
          if (!Offset.HasValue)
          {
              mapMarker.Offset = new Point(-e.NewSize.Width / 2, -e.NewSize.Height / 2);
          }
          else
          {
              mapMarker.Offset = Offset.Value;
          }
      }

    #region Marker Event Handlers
    Point downPt;
    public event MouseButtonEventHandler marker_MouseClick;

    /// <summary>
    /// Records the press point for any button; only a right-button press starts a drag selection.
    /// </summary>
    private void marker_MouseDown(object sender, MouseButtonEventArgs e)
      {
      if (e.RightButton == MouseButtonState.Pressed)
        {
              markerSelected = true;
        }
      downPt = e.GetPosition(this);
    }

    /// <summary>
    /// True from a right-button press on this marker until the right button is released over it.
    /// </summary>
    bool markerSelected = false;
    private void marker_MouseUp(object sender, MouseButtonEventArgs e)
        {
      // Releasing the right button ends dragging, while the click test below runs for a release of
      // any button.
      if (e.ChangedButton == MouseButton.Right)
        markerSelected = false;
      if (Math.Abs(downPt.X - e.GetPosition(this).X) < SystemParameters.MinimumHorizontalDragDistance)
            {
        if (Math.Abs(downPt.Y - e.GetPosition(this).Y) < SystemParameters.MinimumVerticalDragDistance)
                {
          if (marker_MouseClick != null)
            marker_MouseClick(sender, e); 
                }
            }
    }

    /// <summary>
    /// While dragging, the pointer position relative to the map is truncated to whole pixels and
    /// turned into the marker's latitude and longitude.
    /// </summary>
    private void marker_MouseMove(object sender, MouseEventArgs e)
    {
      if (markerSelected && e.RightButton == MouseButtonState.Pressed)
        {
        Point p = e.GetPosition(gMap);
        mapMarker.Position = gMap.FromLocalToLatLng((int)p.X, (int)p.Y);
              gMap.UpdateLayout();
          }
      }

    private void marker_MouseLeave(object sender, MouseEventArgs e)
        {
        }

    private void marker_MouseEnter(object sender, MouseEventArgs e)
        {
        }

    /// <summary>
    /// Detaches the enter, leave, size and unload handlers.
    /// </summary>
    private void marker_Unloaded(object sender, RoutedEventArgs e)
    {
        // remove events
        this.MouseEnter -= new System.Windows.Input.MouseEventHandler(marker_MouseEnter);
        this.MouseLeave -= new System.Windows.Input.MouseEventHandler(marker_MouseLeave);
        this.SizeChanged -= new SizeChangedEventHandler(marker_SizeChanged);
        this.Unloaded -= new RoutedEventHandler(marker_Unloaded);
    }
    #endregion

      }

    #region ControlsMods
    /// <summary>
    /// Binding converter that stops in the debugger on every conversion in either direction and
    /// returns the value unchanged.
    /// </summary>
    public class DebugConvertor : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Diagnostics.Debugger.Break();
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Diagnostics.Debugger.Break();
            return value;
        }
    }

    /// <summary>
    /// Markup extension that supplies a new DebugConvertor wherever it is used in XAML.
    /// </summary>
    public class DebugBindingExtension : System.Windows.Markup.MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new DebugConvertor();
        }
    }

    /// <summary>
    /// Same break-then-pass-through behaviour as DebugConvertor, under another name.
    /// </summary>
    public class DebugDataBindingConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Diagnostics.Debugger.Break();
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Diagnostics.Debugger.Break();
            return value;
        }
    }
    #endregion
}
