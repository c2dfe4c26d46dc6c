/*
 * Shows an aircraft icon as the shape of a GMap marker, turned to a heading and swapped or hidden
 * by ground state. The constructor wires mouse, size and unload handlers and, for AI traffic,
 * subscribes to the aircraft's property-change event, then replays its current OnGround and
 * heading so the icon starts in the right state. "OnGround", "TrueHeading" and "Position" changes
 * flow through the two handlers into ImageResourceName, heading and the marker's Position, and
 * visual updates are pushed to the WPF dispatcher.
 */
namespace WelmeDor.Map
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using GMap.NET.WindowsPresentation;
    using P2ADataLinq;
    using P2ADataLinq.Data;

    /// <summary>
    /// Interaction logic for AcftMarker.xaml
    /// </summary>
    public partial class AcftMarker : UserControl
    {
        /// <summary>
        /// The marker this control is drawn for; its Position follows "Position" changes and its
        /// Offset follows this control's size.
        /// </summary>
        public GMapMarker mapMarker;

        public GMapControl gMap;
        private double _heading;
        private Point mScale = new Point(1.0, 1.0), mRotateOrigin = new Point(0.5, 0.5);
        private Size _size;
        private BitmapImage img;

        private string _ImageResourceName;

        /// <summary>
        /// ImageResourceName is set before the AI aircraft is handled, so when aiAcft is given, the
        /// OnGround replay below queues a second image load that runs after the first and decides
        /// the icon.
        /// </summary>
        internal AcftMarker(GMapControl gMapCtl, GMapMarker Marker, string imageResourceName, AIAcft aiAcft = null)
        {
            InitializeComponent();

            this.DataContext = this;
            this.mapMarker = Marker;
            this.gMap = gMapCtl;

            ImageResourceName = imageResourceName;
            this.MouseEnter += new System.Windows.Input.MouseEventHandler(this.marker_MouseEnter);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(this.marker_MouseLeave);
            this.SizeChanged += new SizeChangedEventHandler(this.marker_SizeChanged);
            this.Unloaded += new RoutedEventHandler(this.marker_Unloaded);

            AIacft = aiAcft;
            if (aiAcft != null)
            {
                aiAcft.P2A_PropertyChanged += onAIAcft_PropertyChanged;
                // Without this replay, the icon from imageResourceName would stay until the first
                // OnGround change arrives.
                onAIAcft_PropertyChanged(this, new P2A_PropertyChangedEventArgs("OnGround", aiAcft.OnGround));
                // Goes through the heading setter, so a TrueHeading of 0 or one outside 0 to below
                // 361 leaves the angle at its default of 0.
                heading = aiAcft.TrueHeading;
            }
        }

        internal AIAcft AIacft { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public double heading
        {
            get => _heading;
            set
            {
                // Only values from 0 up to below 361 are stored. Negative and larger values are
                // ignored and the previous angle is kept. An unchanged value skips the dispatcher
                // call.
                if (_heading != value && value < 361 && value >= 0)
                {
                    _heading = value;
                    RotateImageToBearing();
                }
            }
        }

        /// <summary>
        /// Applies heading to rotateTransform synchronously on the UI thread and creates the
        /// transform when none exists yet. With no WPF Application, the stored angle changes but
        /// nothing is redrawn.
        /// </summary>
        private void RotateImageToBearing()
        {
            if (Application.Current is null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (rotateTransform == null)
                {
                    rotateTransform = new RotateTransform(heading);
                }

                rotateTransform.Angle = heading;
            });
            return;
        }

        public Size size
        {
            get => _size;
            set
            {
                _size = value;

                // do something based on size
                Width = _size.Width;
                Height = _size.Height;
            }
        }

        public string ImageResourceName
        {
            get => _ImageResourceName;
            set
            {
                if (value != "" && value != _ImageResourceName)
                {
                    _ImageResourceName = value;

                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        img = new BitmapImage(new Uri("pack://application:,,,/Resources/" + _ImageResourceName));

                        // The Image is hidden while Source is cleared and given the new bitmap,
                        // then shown again; this also brings back an icon hidden earlier by an
                        // empty name.
                        image.Visibility = Visibility.Hidden;

                        image.Source = null;
                        image.Source = img;
                        image.Visibility = Visibility.Visible;
                    }));
                }
                else if (value == "")
                {
                    _ImageResourceName = value;

                    Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        image.Visibility = Visibility.Hidden;
                    }));
                }
            }
        }

        /// <summary>
        /// Handles the user's own aircraft. In track-up mode the icon stays at 0 degrees, otherwise
        /// it turns to the reported heading, and position changes move the marker.
        /// </summary>
        public void onUserAcft_PropertyChanged(object sender, P2A_PropertyChangedEventArgs e)
        {
            if (Application.Current is null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "TrueHeading":
                    if (AppSettings.MapTrackUp)
                    {
                        _ = Application.Current.Dispatcher.Invoke(() => heading = 0);
                    }
                    else
                    {
                        try
                        {
                            // Unboxing with (int) only succeeds when NewValue is a boxed int. Any
                            // other type, such as a boxed double, throws, the exception is
                            // swallowed and the heading stays as it was.
                            _ = Application.Current.Dispatcher.Invoke(() => heading = (int)e.NewValue);
                        }
                        catch (Exception ex)
                        {
                            _ = ex.ToString();
                        }
                    }
                    break;

                case "Position":
                    GeoPoint pos = (GeoPoint)e.NewValue;
                    _ = Application.Current.Dispatcher.Invoke(() => mapMarker.Position = pos.GMapPos);
                    break;
            }
        }

        /// <summary>
        /// For AI traffic, OnGround picks the airplaneBlue321 icon on the ground and airplaneRed321
        /// in the air, or an empty name that hides the icon when DataMgr.AITrafficMgr has that
        /// class of traffic switched off.
        /// </summary>
        public void onAIAcft_PropertyChanged(object sender, P2A_PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "OnGround":
                    if ((bool)e.NewValue)
                    {
                        if (DataMgr.AITrafficMgr.GroundTrafficVisible)
                        {
                            ImageResourceName = "airplaneBlue321.png";
                        }
                        else
                        {
                            ImageResourceName = "";
                        }
                    }
                    else
                    {
                        if (DataMgr.AITrafficMgr.AirborneTrafficVisible)
                        {
                            ImageResourceName = "airplaneRed321.png";
                        }
                        else
                        {
                            ImageResourceName = "";
                        };
                    }
                    break;

                case "TrueHeading":
                    // For "XP" the angle is rounded to whole degrees. In track-up mode the offset
                    // is added and wrapped: 350.6 with an offset of 30 gives 351 + 30 = 381, and
                    // 381 % 360 = 21. A negative sum keeps its sign under %, and the heading
                    // setter ignores it.
                    if (P2ASIM.SIMVersion == "XP")
                    {
                        if (AppSettings.MapTrackUp)
                        {
                            heading = (int)(Math.Round(Convert.ToSingle(e.NewValue), 0) + SIMHelpers.TrackUpMapOffset) % 360;
                        }
                        else
                        {
                            heading = (int)Math.Round(Convert.ToSingle(e.NewValue), 0);
                        }
                    }
                    else
                    {
                        // Other simulators use the raw value without rounding and skip the update
                        // when it already equals the stored angle; in track-up mode, 350 with an
                        // offset of 30 gives 380 % 360 = 20.
                        if (heading != Convert.ToDouble(e.NewValue))
                        {
                            if (AppSettings.MapTrackUp)
                            {
                                heading = (SIMHelpers.TrackUpMapOffset + Convert.ToDouble(e.NewValue)) % 360;
                            }
                            else
                            {
                                heading = Convert.ToDouble(e.NewValue);
                            }
                        }
                    }
                    break;

                case "Position":
                    GeoPoint pos = (GeoPoint)e.NewValue;
                    if (Application.Current != null)
                    {
                        _ = Application.Current.Dispatcher.Invoke(() => mapMarker.Position = pos.GMapPos);
                    }

                    break;
            }
        }

        /// <summary>
        /// Shifting the offset by half the new size centers the icon on its geographic position; a
        /// 40 by 30 control gets an offset of (-20, -15).
        /// </summary>
        private void marker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.mapMarker.Offset = new System.Windows.Point(-e.NewSize.Width / 2, -e.NewSize.Height / 2);
        }

        private void marker_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void marker_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The tooltip is re-read on each hover, and only when the Tag's exact runtime type is
            // AIAcft, so changed aircraft text shows the next time the pointer enters.
            if (this.mapMarker.Tag != null && this.mapMarker.Tag.GetType() == typeof(AIAcft))
            {
                AIAcft acft = (AIAcft)this.mapMarker.Tag;
                this.ToolTip = acft.ToolTipText;
            }
        }

        private void marker_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate removes the old one because delegates compare equal by target and
            // method. After this runs, hover and size handling stay off even if the control is
            // loaded again.
            this.MouseEnter -= new System.Windows.Input.MouseEventHandler(this.marker_MouseEnter);
            this.MouseLeave -= new System.Windows.Input.MouseEventHandler(this.marker_MouseLeave);
            this.SizeChanged -= new SizeChangedEventHandler(this.marker_SizeChanged);
            this.Unloaded -= new RoutedEventHandler(this.marker_Unloaded);
        }
    }
}
