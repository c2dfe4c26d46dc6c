// Stand-in for GMap.NET.WindowsPresentation (not served by any registry here): a plain WPF map
// control. It keeps position and zoom, projects lat/lng to control pixels (Web-Mercator, centred
// on Position), pans with the drag button, zooms with the wheel and lays out its markers' shapes
// (routes as paths) on a canvas. It loads no tiles: the background is left empty.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GMap.NET.MapProviders;

namespace GMap.NET.WindowsPresentation
{
    public interface IShapable
    {
        List<PointLatLng> Points { get; }
        Path CreatePath(List<Point> localPath, bool addBlurEffect);
    }

    public class GMapImage : PureImage
    {
        public ImageSource Img;
        public override void Dispose() { Img = null; base.Dispose(); }
    }

    public class GMapMarker : INotifyPropertyChanged
    {
        private UIElement shape;
        private PointLatLng position;
        private Point offset;
        private int zIndex;

        public GMapMarker(PointLatLng pos) { position = pos; }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name) => OnPropertyChanged(new PropertyChangedEventArgs(name));
        protected void OnPropertyChanged(PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);

        public object Tag { get; set; }
        public GMapControl Map { get; internal set; }

        public UIElement Shape
        {
            get => shape;
            set { if (shape == value) return; var old = shape; shape = value; Map?.ShapeChanged(this, old); OnPropertyChanged(nameof(Shape)); }
        }
        public PointLatLng Position { get => position; set { position = value; Map?.Place(this); OnPropertyChanged(nameof(Position)); } }
        /// <summary>Pixels from the projected Position to the shape's top-left corner.</summary>
        public Point Offset { get => offset; set { offset = value; Map?.Place(this); OnPropertyChanged(nameof(Offset)); } }
        public int ZIndex { get => zIndex; set { zIndex = value; Map?.Place(this); OnPropertyChanged(nameof(ZIndex)); } }
    }

    /// <summary>A polyline marker: sits at its first point, its shape drawn relative to it.</summary>
    public class GMapRoute : GMapMarker, IShapable
    {
        public GMapRoute(IEnumerable<PointLatLng> points) : base(points.FirstOrDefault()) { Points = new List<PointLatLng>(points); }

        public List<PointLatLng> Points { get; }

        /// <summary>
        /// The addBlurEffect argument is ignored here, so the path never gets the blur effect that
        /// the real route adds when the argument is true.
        /// </summary>
        public virtual Path CreatePath(List<Point> localPath, bool addBlurEffect)
        {
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                ctx.BeginFigure(localPath[0], false, false);
                ctx.PolyLineTo(localPath, true, true);
            }
            geometry.Freeze();
            return new Path { Data = geometry, Stroke = Brushes.Navy, StrokeThickness = 2, IsHitTestVisible = false };
        }
    }

    public class GMapControl : UserControl
    {
        private readonly Canvas canvas = new Canvas { ClipToBounds = true, Background = Brushes.Transparent };
        private readonly HashSet<GMapMarker> attached = new HashSet<GMapMarker>();
        private PointLatLng position;
        private double zoom = 12;
        private GMapProvider mapProvider = GMapProviders.OpenStreetMap;
        private Point? dragStart;
        private PointLatLng dragStartPosition;

        public event PositionChanged OnPositionChanged;
        public event MapZoomChanged OnMapZoomChanged;
        public event MapDrag OnMapDrag;

        public readonly ObservableCollection<GMapMarker> Markers = new ObservableCollection<GMapMarker>();
        public int MinZoom { get; set; } = 2;
        public int MaxZoom { get; set; } = 20;
        /// <summary>
        /// Bearing is only stored here. The projection never reads it, so the map is not rotated
        /// the way the real control rotates it.
        /// </summary>
        public float Bearing { get; set; }
        public bool CanDragMap { get; set; } = true;
        public MouseButton DragButton { get; set; } = MouseButton.Right;
        public bool MouseWheelZoomEnabled { get; set; } = true;
        public MouseWheelZoomType MouseWheelZoomType { get; set; } = MouseWheelZoomType.MousePositionAndCenter;
        public bool IgnoreMarkerOnMouseWheel { get; set; }
        /// <summary>
        /// MultiTouchEnabled is only stored here. Nothing reads it or handles touch input, so the
        /// pinch zoom and touch panning that the real control offers when it is set do nothing.
        /// </summary>
        public bool MultiTouchEnabled { get; set; }
        /// <summary>
        /// ShowCenter and ShowTileGridLines are only stored here. Nothing reads them, so neither
        /// the centre cross nor the tile grid lines that the real control draws ever appear.
        /// </summary>
        public bool ShowCenter { get; set; }
        public bool ShowTileGridLines { get; set; }

        public GMapControl()
        {
            Content = canvas;
            Markers.CollectionChanged += (s, e) =>
            {
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
                {
                    foreach (var m in attached) m.Map = null;
                    attached.Clear();
                    canvas.Children.Clear();
                }
                foreach (GMapMarker m in e.OldItems ?? new GMapMarker[0])
                {
                    m.Map = null; attached.Remove(m);
                    if (m.Shape != null) canvas.Children.Remove(m.Shape);
                }
                foreach (GMapMarker m in e.NewItems ?? new GMapMarker[0])
                {
                    m.Map = this; attached.Add(m);
                    if (m is IShapable sh) RegenerateShape(sh);
                    Place(m);
                }
            };
        }

        public PointLatLng Position
        {
            get => position;
            set { position = value; ForceUpdate(); OnPositionChanged?.Invoke(value); }
        }
        public PointLatLng CenterPosition { get => Position; set => Position = value; }

        public double Zoom
        {
            get => zoom;
            set
            {
                value = Math.Max(MinZoom, Math.Min(MaxZoom, value));
                if (value == zoom) return;
                zoom = value; ForceUpdate(); OnMapZoomChanged?.Invoke();
            }
        }

        public GMapProvider MapProvider { get => mapProvider; set { mapProvider = value; ForceUpdate(); } }

        public RectLatLng ViewArea
        {
            get
            {
                var tl = FromLocalToLatLng(0, 0);
                var br = FromLocalToLatLng((int)ActualWidth, (int)ActualHeight);
                return new RectLatLng(tl.Lat, tl.Lng, br.Lng - tl.Lng, tl.Lat - br.Lat);
            }
        }

        // Local pixels: the projection at whole zoom z, scaled by 2^(Zoom-z), centred on Position.
        public GPoint FromLatLngToLocal(PointLatLng p)
        {
            int z = (int)Math.Floor(zoom); double s = Math.Pow(2, zoom - z);
            GPoint a = mapProvider.Projection.FromLatLngToPixel(p, z), c = mapProvider.Projection.FromLatLngToPixel(position, z);
            return new GPoint((long)Math.Round((a.X - c.X) * s + ActualWidth / 2), (long)Math.Round((a.Y - c.Y) * s + ActualHeight / 2));
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            int z = (int)Math.Floor(zoom); double s = Math.Pow(2, zoom - z);
            GPoint c = mapProvider.Projection.FromLatLngToPixel(position, z);
            return mapProvider.Projection.FromPixelToLatLng(new GPoint(c.X + (long)Math.Round((x - ActualWidth / 2) / s), c.Y + (long)Math.Round((y - ActualHeight / 2) / s)), z);
        }

        /// <summary>Rebuilds a multi-point shape in pixels relative to its first point.</summary>
        public virtual void RegenerateShape(IShapable s)
        {
            var m = (GMapMarker)s;
            if (s.Points == null || s.Points.Count < 2) { m.Shape = null; return; }
            m.Position = s.Points[0];
            GPoint o = FromLatLngToLocal(s.Points[0]);
            m.Shape = s.CreatePath(s.Points.Select(p => { var l = FromLatLngToLocal(p); return new Point(l.X - o.X, l.Y - o.Y); }).ToList(), false);
        }

        public void InvalidateVisual(bool forceUpdate)
        {
            if (forceUpdate) ForceUpdate();
            InvalidateVisual();
        }

        /// <summary>Centres on the markers of one ZIndex (all when null) at the deepest zoom that shows them all.</summary>
        public bool ZoomAndCenterMarkers(int? zIndex)
        {
            var pts = Markers.Where(m => !zIndex.HasValue || m.ZIndex == zIndex).SelectMany(m => m is IShapable s ? s.Points : new List<PointLatLng> { m.Position }).ToList();
            if (pts.Count == 0) return false;
            double n = pts.Max(p => p.Lat), so = pts.Min(p => p.Lat), w = pts.Min(p => p.Lng), e = pts.Max(p => p.Lng);
            int z = MaxZoom;
            for (; z > MinZoom; z--)
            {
                GPoint tl = mapProvider.Projection.FromLatLngToPixel(new PointLatLng(n, w), z), br = mapProvider.Projection.FromLatLngToPixel(new PointLatLng(so, e), z);
                if (br.X - tl.X <= ActualWidth && br.Y - tl.Y <= ActualHeight) break;
            }
            Zoom = z;
            Position = new PointLatLng((n + so) / 2, (w + e) / 2);
            return true;
        }

        /// <summary>
        /// Dispose only clears Markers here, which detaches every marker. The real control also
        /// shuts down its tile loading when disposed.
        /// </summary>
        public void Dispose() => Markers.Clear();

        internal void ShapeChanged(GMapMarker m, UIElement old)
        {
            if (old != null) canvas.Children.Remove(old);
            Place(m);
        }

        internal void Place(GMapMarker m)
        {
            if (m.Shape == null || !attached.Contains(m)) return;
            if (!canvas.Children.Contains(m.Shape)) canvas.Children.Add(m.Shape);
            GPoint p = FromLatLngToLocal(m.Position);
            Canvas.SetLeft(m.Shape, p.X + m.Offset.X);
            Canvas.SetTop(m.Shape, p.Y + m.Offset.Y);
            Panel.SetZIndex(m.Shape, m.ZIndex);
        }

        private void ForceUpdate()
        {
            foreach (var m in Markers.ToList())
            {
                if (m is IShapable s) RegenerateShape(s);
                Place(m);
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            ForceUpdate();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (CanDragMap && e.ChangedButton == DragButton) { dragStart = e.GetPosition(this); dragStartPosition = position; }
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.ChangedButton == DragButton) dragStart = null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragStart == null) return;
            if ((DragButton == MouseButton.Left ? e.LeftButton : DragButton == MouseButton.Right ? e.RightButton : e.MiddleButton) != MouseButtonState.Pressed) { dragStart = null; return; }
            Point now = e.GetPosition(this), start = dragStart.Value;
            position = dragStartPosition;
            PointLatLng a = FromLocalToLatLng((int)start.X, (int)start.Y), b = FromLocalToLatLng((int)now.X, (int)now.Y);
            Position = new PointLatLng(dragStartPosition.Lat + a.Lat - b.Lat, dragStartPosition.Lng + a.Lng - b.Lng);
            OnMapDrag?.Invoke();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!MouseWheelZoomEnabled || (!IgnoreMarkerOnMouseWheel && e.OriginalSource != canvas)) return;
            Point mouse = e.GetPosition(this);
            PointLatLng p = FromLocalToLatLng((int)mouse.X, (int)mouse.Y);
            if (MouseWheelZoomType == MouseWheelZoomType.MousePositionAndCenter) Position = p;
            Zoom = Math.Round(zoom) + Math.Sign(e.Delta);
            if (MouseWheelZoomType == MouseWheelZoomType.MousePositionWithoutCenter)
            {
                PointLatLng q = FromLocalToLatLng((int)mouse.X, (int)mouse.Y);
                Position = new PointLatLng(position.Lat + p.Lat - q.Lat, position.Lng + p.Lng - q.Lng);
            }
            e.Handled = true;
        }
    }
}
