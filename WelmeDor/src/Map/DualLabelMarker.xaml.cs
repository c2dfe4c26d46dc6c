/*
 * Draws two text labels, top and bottom, each in its own border, as the shape of a GMap marker.
 * Each text setter measures its label and widens the control to the wider of the two, and the size
 * handler keeps the control centered on the marker. Setting Bearing drives the Rotation dependency
 * property, whose coercion holds it between 0 and below 360, and hovering lifts the marker above
 * its neighbours.
 */
namespace WelmeDor.Map
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using GMap.NET.WindowsPresentation;
    using P2ADataLinq;
    using Size = System.Drawing.Size;

    /// <summary>
    /// Interaction logic for DualLabelMarker.xaml.
    /// </summary>
    public partial class DualLabelMarker : UserControl
    {
        public GMapMarker mapMarker;

        // Using a DependencyProperty as the backing store for Rotation.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(
            "Rotation",
            typeof(double),
            typeof(ImageLabelMarker),
            new FrameworkPropertyMetadata(OnRotationChanged, CoerceRotation),
            IsValidRotation);

        private double _Bearing;

        /// <summary>
        /// The last measured widths of the two labels; each text setter sets Width from the larger
        /// of them.
        /// </summary>
        private double TopWidth;

        private double BtmWidth;

        private string _TextTop;

        private string _TextBtm;

        private double _TextFontSizeTop;

        private double _TextFontSizeBtm;

        private FontStyle _TextFontStyleTop;

        private FontStyle _TextFontStyleBtm;

        public DualLabelMarker(GMapMarker Marker)
        {
            this.InitializeComponent();

            this.mapMarker = Marker;
            this.Loaded += new RoutedEventHandler(marker_Loaded);
            this.MouseEnter += new MouseEventHandler(this.marker_MouseEnter);
            this.MouseLeave += new MouseEventHandler(this.marker_MouseLeave);
            this.SizeChanged += new SizeChangedEventHandler(this.marker_SizeChanged);
            this.Unloaded += new RoutedEventHandler(this.marker_Unloaded);
        }

        private void marker_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.mapMarker.Offset = new Point(-e.NewSize.Width / 2, -e.NewSize.Height / 2);
        }

        private void marker_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Entering adds 10000 to ZIndex so the labels draw over nearby markers, and leaving
            // subtracts the same amount, so enter and leave must stay paired to restore the
            // original order.
            this.mapMarker.ZIndex -= 10000;
        }

        private void marker_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.mapMarker.ZIndex += 10000;
        }

        private void marker_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(marker_Loaded);
            this.MouseEnter -= new MouseEventHandler(this.marker_MouseEnter);
            this.MouseLeave -= new MouseEventHandler(this.marker_MouseLeave);
            this.SizeChanged -= new SizeChangedEventHandler(this.marker_SizeChanged);
            this.Unloaded -= new RoutedEventHandler(this.marker_Unloaded);
        }

        private void marker_Loaded(object sender, RoutedEventArgs e)
        {
            // The setters collapse an empty text block but never its border, and never make a
            // label visible again. Here both the text block and the border of each label are shown
            // or collapsed from the current text.
            if (this.txtBlkTop.Text.Length == 0)
            {
                this.txtBlkTop.Visibility = Visibility.Collapsed;
                this.txtBorderTop.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.txtBlkTop.Visibility = Visibility.Visible;
                this.txtBorderTop.Visibility = Visibility.Visible;
            }

            if (this.txtBlkBtm.Text.Length == 0)
            {
                this.txtBlkBtm.Visibility = Visibility.Collapsed;
                this.txtBorderBtm.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.txtBlkBtm.Visibility = Visibility.Visible;
                this.txtBorderBtm.Visibility = Visibility.Visible;
            }
        }

        public double Rotation
        {
            get => (double)this.GetValue(RotationProperty);
            // Writes through the dispatcher synchronously, so Rotation can be set from another
            // thread. The caller waits until the value is stored and coerced.
            set { Application.Current.Dispatcher.Invoke(() => this.SetValue(RotationProperty, value)); }
        }

        private static void OnRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(RotationProperty);
        }

        private static object CoerceRotation(DependencyObject d, object value)
        {
            double newValue = (double)value;

            // Zero and negative values become 360 before the modulo, so -30 and 360 both end up as
            // 0, while 450 gives 90.
            if (newValue <= 0)
            {
                newValue = 360;
            }

            return newValue % 360;
        }

        private static bool IsValidRotation(object value)
        {
            return true;
        }

        /// <summary>
        /// Negative bearings become 0 (360 % 360). Bearings above 180 are turned a further half
        /// circle, so 270 gives a Rotation of 90, 200 gives 20, and 120 stays 120; Rotation
        /// therefore stays between 0 and 180.
        /// </summary>
        public double Bearing
        {
            get => _Bearing;
            set
            {
                if (value < 0)
                {
                    value = 360;
                }
                _Bearing = value % 360;
                if (_Bearing > 180)
                {
                    Rotation = (_Bearing + 180) % 360;
                }
                else
                {
                    Rotation = _Bearing;
                }
            }
        }

        public string TextTop
        {
            get => _TextTop;
            set
            {
                this.txtBlkTop.Text = value;
                _TextTop = value;
                // An empty string collapses only the text block and returns before TopWidth is
                // updated, so the width of the last non-empty text still counts in the maximum.
                if (value.Length == 0)
                {
                    this.txtBlkTop.Visibility = Visibility.Collapsed;
                    return;
                }

                Size size = Helper.MeasureString(ref txtBlkTop);
                TopWidth = size.Width;
                // Width is the wider label plus 6 and both side borders: labels of 80 and 60 with
                // a border of 1 give 80 + 6 + 2 = 88.
                this.Width = Math.Max(this.TopWidth, this.BtmWidth) + 6 + (2 * this.txtBorderTop.BorderThickness.Left);
            }
        }

        public string TextBtm
        {
            get => _TextBtm;
            set
            {
                this.txtBlkBtm.Text = value;
                _TextBtm = value;
                if (value.Length == 0)
                {
                    this.txtBlkBtm.Visibility = Visibility.Collapsed;
                    return;
                }

                Size size = Helper.MeasureString(ref txtBlkBtm);
                BtmWidth = size.Width;
                // This is the same rule as in TextTop, but the border thickness comes from the
                // bottom label's border.
                this.Width = Math.Max(this.TopWidth, this.BtmWidth) + 6 + (2 * this.txtBorderBtm.BorderThickness.Left);
            }
        }

        public double TextFontSizeTop
        {
            get => _TextFontSizeTop;
            set
            {
                _TextFontSizeTop = value;
                txtBlkTop.FontSize = value;

                // Required for smooth text alignment at all font sizes
                Size size = Helper.MeasureString(ref txtBlkTop);
                // Height follows the font's line spacing rather than the measured text: size 12
                // with a LineSpacing of 1.2 gives 14.4 + 2.4 = 16.8, rounded up to 17. Width is
                // the measured text plus 4 and both side borders.
                txtBorderTop.Height = Math.Ceiling((value * txtBlkTop.FontFamily.LineSpacing) + (2.0 * txtBlkTop.FontFamily.LineSpacing));
                txtBorderTop.Width = size.Width + 4 + (2 * txtBorderTop.BorderThickness.Left);
            }
        }

        public double TextFontSizeBtm
        {
            get => _TextFontSizeBtm;
            set
            {
                _TextFontSizeBtm = value;
                txtBlkBtm.FontSize = value;

                // Required for smooth text alignment at all font sizes
                Size size = Helper.MeasureString(ref txtBlkBtm);
                txtBorderBtm.Height = Math.Ceiling((value * txtBlkBtm.FontFamily.LineSpacing) + (2.0 * txtBlkBtm.FontFamily.LineSpacing));
                txtBorderBtm.Width = size.Width + 4 + (2 * txtBorderBtm.BorderThickness.Left);
            }
        }

        public FontStyle TextFontStyleTop
        {
            get => _TextFontStyleTop;
            set
            {
                txtBlkTop.FontStyle = value;
                _TextFontStyleTop = value;

                // Required for smooth text alignment at all font sizes
                Size size = Helper.MeasureString(ref txtBlkTop);
                // Unlike the font size setters, this height comes from the measured text plus 4
                // and both top and bottom borders: text 16 high with a border of 1 gives 22.
                txtBorderTop.Height = Math.Ceiling(size.Height + 4 + (2 * txtBorderTop.BorderThickness.Top));
                txtBorderTop.Width = size.Width + 4 + (2 * txtBorderTop.BorderThickness.Left);
            }
        }

        public FontStyle TextFontStyleBtm
        {
            get => _TextFontStyleBtm;
            set
            {
                txtBlkBtm.FontStyle = value;
                _TextFontStyleBtm = value;

                // Required for smooth text alignment at all font sizes
                Size size = Helper.MeasureString(ref txtBlkBtm);
                txtBorderBtm.Height = Math.Ceiling(size.Height + 4 + (2 * txtBorderBtm.BorderThickness.Top));
                txtBorderBtm.Width = size.Width + 4 + (2 * txtBorderBtm.BorderThickness.Left);
            }
        }
    }
}
