/*
 * Wraps a GMap.NET marker with a WPF Image loaded from the application's Resources folder by name.
 * The marker's Shape is set to that single Image. The marker's Offset is either a given fixed
 * offset or one computed to centre the image on the marker's position. Changing ImageResourceName
 * or ImageSize recomputes that offset.
 */
using GMap.NET.WindowsPresentation;
using P2ADataLinq.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace WelmeDor.Map
{
    class MapMarker : ImageMarker
    {
        private GMapMarker marker;
        private Point? offsetPt = null;
        ImageSource img;

        private string _ImageResourceName;
        private Size _ImageSize;

        /// <summary>
        /// The one Image element reused as the marker's shape; later image or size changes modify
        /// it in place.
        /// </summary>
        private Image image = new Image { Visibility = Visibility.Visible };



        /// <summary>
        /// The offset and marker must be stored before ImageResourceName is assigned, because its
        /// setter reads both.
        /// </summary>
        public MapMarker(Map gMapCtl, GMapMarker Marker, string imageResourceName, string toolTipStr = null, Point? offset = null)
            : base(gMapCtl, Marker, imageResourceName)
        {
            offsetPt = offset;
            marker = Marker;
            ToolTip = toolTipStr;
            ImageResourceName = imageResourceName;
        }


        public string ImageResourceName
        {
            get { return _ImageResourceName; }
            set
            {
                {
                    // An empty name is ignored, leaving the previous image and offset unchanged.
                    if (value != "")
                    {
                        _ImageResourceName = value;
                        img = new BitmapImage(new Uri(@"pack://application:,,,/Resources/" + _ImageResourceName));
                        image.Source = img;

                        if (!offsetPt.HasValue)
                        {

                            // The offset centres the image: a 32×20 image gives (-16, -10).
                            // Math.Round rounds halves to even, so a width of 25 gives -12.
                            marker.Offset = new Point(-Math.Round(img.Width / 2, 0), -Math.Round(img.Height / 2, 0));
                        }
                        else
                        {
                            marker.Offset = offsetPt.Value;
                        }

                        marker.Shape = image;
                    }
                }
            }
        }

        public Size ImageSize
        {
            get { return _ImageSize; }
            set
            {
                // Only an actual change resizes the Image and recomputes the centring offset; for
                // example, 24×24 gives (-12, -12).
                if (value != _ImageSize)
                {
                    _ImageSize = value;
                    image.Width = value.Width;
                    image.Height = value.Height;

                    if (!offsetPt.HasValue)
                    {
                        marker.Offset = new Point(-Math.Round(value.Width / 2, 0), -Math.Round(value.Height / 2, 0));
                    }
                    else
                    {
                        marker.Offset = offsetPt.Value;
                    }

                }
            }

        }

    }
}
