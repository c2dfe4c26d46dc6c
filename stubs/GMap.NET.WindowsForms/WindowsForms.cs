// Stand-in for GMap.NET.WindowsForms (not served by any registry here): a plain WinForms map
// control. It keeps position and zoom, projects lat/lng to control pixels (Web-Mercator, centred
// on Position), pans with the drag button, zooms with the wheel and draws its overlays' routes and
// markers. It loads no tiles: the background is left empty.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GMap.NET.MapProviders;

namespace GMap.NET.WindowsForms
{
    public delegate void MarkerClick(GMapMarker item, MouseEventArgs e);
    public delegate void MarkerEnter(GMapMarker item);
    public delegate void MarkerLeave(GMapMarker item);
    public delegate void RouteClick(GMapRoute item, MouseEventArgs e);
    public delegate void RouteEnter(GMapRoute item);
    public delegate void RouteLeave(GMapRoute item);

    public class GMapControl : UserControl
    {
        public bool HoldInvalidation;
        public event MarkerClick OnMarkerClick;
        public event MarkerEnter OnMarkerEnter;
        public event MarkerLeave OnMarkerLeave;
        public event RouteClick OnRouteClick;
        public event RouteEnter OnRouteEnter;
        public event RouteLeave OnRouteLeave;

        public readonly ObservableCollection<GMapOverlay> Overlays = new ObservableCollection<GMapOverlay>();
        public MouseButtons DragButton = MouseButtons.Right;
        private const int MinZoom = 2, MaxZoom = 20;

        // Drag state (names kept: callers reset them by reflection).
        private bool isMouseDown, isDragging;
        private Point dragStart;
        private PointLatLng dragStartPosition;
        private GMapMarker overMarker;
        private GMapRoute overRoute;
        private PointLatLng position;
        private double zoom = 12;
        private GMapProvider mapProvider = GMapProviders.OpenStreetMap;

        public GMapControl()
        {
            DoubleBuffered = true;
            Overlays.CollectionChanged += (s, e) =>
            {
                foreach (GMapOverlay o in e.NewItems ?? new GMapOverlay[0]) o.Control = this;
                Invalidate();
            };
        }

        /// <summary>
        /// Setting Position or Zoom only repaints here, while GMap.NET's control also raises
        /// OnPositionChanged and OnMapZoomChanged, which this stub does not declare.
        /// </summary>
        public PointLatLng Position { get => position; set { position = value; Invalidate(); } }
        /// <summary>
        /// The zoom bounds are fixed constants in this stub, while the library exposes MinZoom and
        /// MaxZoom as settable properties.
        /// </summary>
        public double Zoom { get => zoom; set { zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value)); Invalidate(); } }
        public GMapProvider MapProvider { get => mapProvider; set { mapProvider = value; Invalidate(); } }

        public RectLatLng ViewArea
        {
            get
            {
                var tl = FromLocalToLatLng(0, 0);
                var br = FromLocalToLatLng(Width, Height);
                return new RectLatLng(tl.Lat, tl.Lng, br.Lng - tl.Lng, tl.Lat - br.Lat);
            }
        }

        // Local pixels: the projection at whole zoom z, scaled by 2^(Zoom-z), centred on Position.
        public GPoint FromLatLngToLocal(PointLatLng p)
        {
            int z = (int)Math.Floor(zoom); double s = Math.Pow(2, zoom - z);
            GPoint a = mapProvider.Projection.FromLatLngToPixel(p, z), c = mapProvider.Projection.FromLatLngToPixel(position, z);
            return new GPoint((long)Math.Round((a.X - c.X) * s + Width / 2.0), (long)Math.Round((a.Y - c.Y) * s + Height / 2.0));
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            int z = (int)Math.Floor(zoom); double s = Math.Pow(2, zoom - z);
            GPoint c = mapProvider.Projection.FromLatLngToPixel(position, z);
            return mapProvider.Projection.FromPixelToLatLng(new GPoint(c.X + (long)Math.Round((x - Width / 2.0) / s), c.Y + (long)Math.Round((y - Height / 2.0) / s)), z);
        }

        public void UpdateMarkerLocalPosition(GMapMarker m)
        {
            GPoint p = FromLatLngToLocal(m.Position);
            m.LocalPosition = new Point((int)p.X + m.Offset.X, (int)p.Y + m.Offset.Y);
        }

        private void UpdateRouteLocalPosition(GMapRoute r)
        {
            r.LocalPoints.Clear();
            r.LocalPoints.AddRange(r.Points.Select(FromLatLngToLocal));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (GMapOverlay o in Overlays.ToList())
            {
                foreach (GMapRoute r in o.Routes.ToList()) { UpdateRouteLocalPosition(r); r.OnRender(e.Graphics); }
                foreach (GMapMarker m in o.Markers.Where(m => m.IsVisible).ToList()) { UpdateMarkerLocalPosition(m); m.OnRender(e.Graphics); }
            }
        }

        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); Invalidate(); }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // This steps the zoom while the map stays centred on Position. With its default
            // MouseWheelZoomType, the library instead zooms toward the mouse position, and this
            // stub never reads that setting.
            Zoom = Math.Round(zoom) + Math.Sign(e.Delta);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != DragButton || overMarker != null) return;
            isMouseDown = true; dragStart = e.Location; dragStartPosition = position;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            bool wasDragging = isDragging;
            isMouseDown = isDragging = false;
            if (wasDragging) return;
            if (overMarker != null) OnMarkerClick?.Invoke(overMarker, e);
            else if (overRoute != null) OnRouteClick?.Invoke(overRoute, e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (isMouseDown && (isDragging || Math.Abs(e.X - dragStart.X) + Math.Abs(e.Y - dragStart.Y) > 3))
            {
                isDragging = true;
                position = dragStartPosition;
                var start = FromLocalToLatLng(dragStart.X, dragStart.Y); var now = FromLocalToLatLng(e.X, e.Y);
                Position = new PointLatLng(dragStartPosition.Lat + start.Lat - now.Lat, dragStartPosition.Lng + start.Lng - now.Lng);
                return;
            }
            var visible = Overlays.ToList();
            var m = visible.SelectMany(o => o.Markers).LastOrDefault(x => x.IsVisible && x.IsHitTestVisible && new Rectangle(x.LocalPosition, x.Size).Contains(e.Location));
            var r = m != null ? null : visible.SelectMany(o => o.Routes).LastOrDefault(x => x.IsHitTestVisible && x.IsInside(e.X, e.Y));
            if (m != overMarker) { if (overMarker != null) OnMarkerLeave?.Invoke(overMarker); overMarker = m; if (m != null) OnMarkerEnter?.Invoke(m); }
            if (r != overRoute) { if (overRoute != null) OnRouteLeave?.Invoke(overRoute); overRoute = r; if (r != null) OnRouteEnter?.Invoke(r); }
        }
    }

    public class GMapOverlay
    {
        public readonly string Id;
        public readonly ObservableCollection<GMapMarker> Markers = new ObservableCollection<GMapMarker>();
        public readonly ObservableCollection<GMapRoute> Routes = new ObservableCollection<GMapRoute>();
        public GMapControl Control { get; internal set; }

        public GMapOverlay(string id)
        {
            Id = id;
            Markers.CollectionChanged += (s, e) =>
            {
                foreach (GMapMarker m in e.NewItems ?? new GMapMarker[0]) m.Overlay = this;
                Redraw();
            };
            Routes.CollectionChanged += (s, e) => Redraw();
        }

        void Redraw() { if (Control != null && !Control.HoldInvalidation) Control.Invalidate(); }

        public void Clear() { Markers.Clear(); Routes.Clear(); }
    }

    public abstract class GMapMarker : IDisposable
    {
        public object Tag;
        public string ToolTipText;
        private PointLatLng position;

        protected GMapMarker(PointLatLng pos) { position = pos; }

        public GMapOverlay Overlay { get; internal set; }
        public PointLatLng Position
        {
            get => position;
            set { position = value; if (Overlay?.Control != null) { Overlay.Control.UpdateMarkerLocalPosition(this); if (!Overlay.Control.HoldInvalidation) Overlay.Control.Invalidate(); } }
        }
        /// <summary>Top-left of the marker in control pixels: the projected Position plus Offset.</summary>
        public Point LocalPosition { get; set; }
        public Size Size { get; set; }
        public Point Offset { get; set; }
        public bool IsHitTestVisible { get; set; } = true;
        public bool IsVisible { get; set; } = true;

        public virtual void OnRender(Graphics g) { }
        public virtual void Dispose() { }
    }

    public class GMapRoute : MapRoute
    {
        public Pen Stroke = new Pen(Color.FromArgb(144, Color.MidnightBlue), 5);
        public readonly List<GPoint> LocalPoints = new List<GPoint>();
        public bool IsHitTestVisible { get; set; }

        public GMapRoute(IEnumerable<PointLatLng> points, string name) : base(points, name) { }

        public virtual void OnRender(Graphics g)
        {
            if (LocalPoints.Count > 1) g.DrawLines(Stroke, LocalPoints.Select(p => new Point((int)p.X, (int)p.Y)).ToArray());
        }

        internal bool IsInside(int x, int y)
        {
            double tol = Stroke.Width / 2 + 2;
            for (int i = 1; i < LocalPoints.Count; i++)
            {
                GPoint a = LocalPoints[i - 1], b = LocalPoints[i];
                double dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
                double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((x - a.X) * dx + (y - a.Y) * dy) / len));
                double ex = a.X + t * dx - x, ey = a.Y + t * dy - y;
                if (ex * ex + ey * ey <= tol * tol) return true;
            }
            return false;
        }
    }
}

namespace GMap.NET.WindowsForms.Markers
{
    public enum GMarkerGoogleType { red_pushpin, yellow_dot, blue_dot, purple_pushpin, green_dot, orange_dot, pink_dot, lightblue_dot }

    /// <summary>A coloured dot (pushpins: a dot on a short pin) whose tip is at Position.</summary>
    public class GMarkerGoogle : GMapMarker
    {
        private readonly Color color;
        private readonly bool pin;

        public GMarkerGoogle(PointLatLng p, GMarkerGoogleType type) : base(p)
        {
            string[] parts = type.ToString().Split('_');
            color = Color.FromName(parts[0]);
            pin = parts[1] == "pushpin";
            Size = new Size(12, pin ? 20 : 12);
            Offset = new Point(-6, pin ? -20 : -6);
        }

        /// <summary>
        /// The library draws these marker types from bundled images. Here each is a drawn 11-px
        /// circle, and a pushpin adds a black line below the circle.
        /// </summary>
        public override void OnRender(Graphics g)
        {
            using (var b = new SolidBrush(color))
            {
                if (pin) g.DrawLine(Pens.Black, LocalPosition.X + 6, LocalPosition.Y + 10, LocalPosition.X + 6, LocalPosition.Y + 20);
                g.FillEllipse(b, LocalPosition.X, LocalPosition.Y, 11, 11);
                g.DrawEllipse(Pens.Black, LocalPosition.X, LocalPosition.Y, 11, 11);
            }
        }
    }
}
