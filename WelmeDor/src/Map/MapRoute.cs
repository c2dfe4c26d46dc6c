/*
 * Polyline route for GMap.NET with a configurable stroke width, brush, opacity and hit testing.
 * CreatePath builds the WPF Path once the points are in screen coordinates and keeps it in myPath.
 * Later Tag, Color and Width changes are pushed onto that Path and raise property-change
 * notifications. When hit testing is requested, the constructor builds a Shape at once from the
 * raw latitude and longitude values.
 */
using GMap.NET;
using GMap.NET.WindowsPresentation;
using P2ADataLinq.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace WelmeDor.Map
{
    /// <summary>
    /// A map polyline
    /// </summary>
    public class MapRoute : GMapRoute
    {
        /// <summary>
        /// When true, the drawn Path takes part in hit testing.
        /// </summary>
        public bool isHitVisible = false;

        private Path myPath;
        public int strokeWidth = 3;
        public Brush strokeBrush = Brushes.Navy;
        public double opacity = 1;

        public MapRoute(IEnumerable<PointLatLng> points) : base(points)
        {
        }

        public MapRoute(IEnumerable<PointLatLng> points, int strokeWidth, System.Windows.Media.Brush strokeBrush, double opacity = 1.0, bool IsHitVisible = false) : base(points)
        {
            this.strokeWidth = strokeWidth;
            this.strokeBrush = strokeBrush;
            this.opacity = opacity;
            this.isHitVisible = IsHitVisible;

            List<System.Windows.Point> localPoints = new List<System.Windows.Point>();
            // Each point becomes a Point with latitude as X and longitude as Y, used as is without
            // conversion to screen pixels.
            points.ToList().ForEach(p => localPoints.Add(new System.Windows.Point(p.Lat, p.Lng)));
            if (isHitVisible)
            {
                Shape = CreatePath(localPoints, false);
            }

        }

        /// <summary>
        /// Hides the base Tag, so this logic runs only through a MapRoute-typed reference. Setting
        /// an equal value does nothing. Otherwise the tag is also copied to the current Path, so
        /// hit-tested elements carry it.
        /// </summary>
        new public object Tag
        {
            get { return base.Tag; }
            set
            {
                if (object.Equals(Tag,value))
                {
                    return;
                }
                base.Tag = value;
                if (myPath != null)
                {
                    myPath.Tag = value;
                }
                OnPropertyChanged(P2ADataLinq.Data.MapRoutePropertyNames.Tag);
            }
        }

        public Color Color
        {
            // The getter casts strokeBrush to SolidColorBrush, so a route built with another brush
            // type throws on read.
            get { return ((SolidColorBrush)strokeBrush).Color; }
            set
            {
                if (Color.Equals(Color, value))
                {
                    return;
                }
                // A new brush replaces the old one and is applied to the existing Path, if there
                // is one, without rebuilding it.
                strokeBrush= new SolidColorBrush(value);
                if (myPath != null) myPath.Stroke = strokeBrush;
                OnPropertyChanged(P2ADataLinq.Data.MapRoutePropertyNames.Color); 

            }
        }
        /// <summary>
        /// An unchanged value returns early. Otherwise the notification is raised before the new
        /// thickness reaches the current Path.
        /// </summary>
        public int Width
        {
            get { return strokeWidth; }
            set
            {
                if (strokeWidth == value)
                {
                    return;
                }
                strokeWidth = value;
                OnPropertyChanged(P2ADataLinq.Data.MapRoutePropertyNames.Width);
                if (myPath != null) myPath.StrokeThickness = strokeWidth;
         
            }
        }


        /// <summary>
        /// Create the map polyline
        /// </summary>
        public override Path CreatePath(List<System.Windows.Point> localPath, bool addBlurEffect)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                // A null or empty list leaves the geometry empty. Otherwise one figure starts at
                // the first point, unfilled and open, and a polyline runs through every point.
                if (localPath != null && localPath.Count > 0)
                {
                    ctx.BeginFigure(localPath[0], false, false);
                    ctx.PolyLineTo(localPath, true, true);
                }
            }

            // Freezing makes the geometry immutable, which lets WPF share it without change
            // tracking.
            geometry.Freeze();

            {
                // Each call replaces myPath, so the Tag, Color and Width setters affect only the
                // most recently created Path.
                myPath = new Path();
                myPath.Data = geometry;
                if (addBlurEffect)
                {
                    System.Windows.Media.Effects.BlurEffect be = new System.Windows.Media.Effects.BlurEffect();
                    be.KernelType = KernelType.Gaussian;
                    be.Radius = 3;
                    be.RenderingBias = RenderingBias.Performance;
                    myPath.Effect = be;
                }
                myPath.Stroke = strokeBrush;
                myPath.StrokeThickness = strokeWidth;

                myPath.StrokeLineJoin = PenLineJoin.Round;
                // Square caps extend each end of the line by half the stroke width.
                myPath.StrokeStartLineCap = PenLineCap.Square;
                myPath.StrokeEndLineCap = PenLineCap.Square;
                myPath.Opacity = opacity;
                myPath.IsHitTestVisible = isHitVisible;
            }
            return myPath;
        }


    }
}
