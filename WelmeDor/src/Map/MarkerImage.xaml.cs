/*
 * WPF user control that shows a marker's picture in the userImage element declared in XAML, with a
 * Heading dependency property kept within 0–360. The picture can come from a file name under the
 * application's Resources folder or from a bitmap assigned directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace WelmeDor.Map
{
    public partial class MarkerImage : UserControl
    {
        private BitmapImage img;
        /// <summary>
        /// Registered as a double that defaults to 0.0, so bindings and styles can target Heading.
        /// </summary>
        public static readonly DependencyProperty HeadingProperty = DependencyProperty.Register("Heading",
                                                                    typeof(double), typeof(MarkerImage), new PropertyMetadata(0.0));
        public MarkerImage()
        {
            InitializeComponent();
        }


        public double Heading
        {
            get
            {
                return (double)this.GetValue(HeadingProperty);
            }
            set
            {
                // Calls from other threads re-enter this setter synchronously through the
                // control's own dispatcher.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Func<double>(() => this.Heading = value));
                    return;
                }
                if (value < 0)
                {
                    value = 360;
                }
                try
                {
                    // Stored modulo 360; for example, 450.0 becomes 90.0.
                    this.SetValue(HeadingProperty, value % 360);
                }
                catch(Exception)
                {
                }
            }

        }
        private string _ImageResourceName;
        public string ImageResourceName
        {
            get { return _ImageResourceName; }
            set
            {
                if (value != "")
                {
                    _ImageResourceName = value;
                    img = new BitmapImage(new Uri("pack://application:,,,/Resources/" + _ImageResourceName));
                    userImage.Source = img;
                }
            }
        }

        private BitmapImage _ImageSource;
        /// <summary>
        /// Assigns a bitmap straight to userImage, bypassing ImageResourceName.
        /// </summary>
        public BitmapImage ImageSource
        {
            get { return _ImageSource; }
            set
            {
                _ImageSource = value;
                userImage.Source = value;
            }
        }

        private Size _size;
        public Size size
        {
            get { return _size; }
            set
            {
                _size = value;
                // The control is one unit larger than the image each way; for example, 20×30 gives
                // a 21×31 control around a 20×30 image.
                this.Height = value.Height + 1;
                this.Width = value.Width + 1;
                userImage.Height = value.Height;
                userImage.Width = value.Width;
            }
        }
    }
}
