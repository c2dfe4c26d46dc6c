/*
 * Forwards each method to one GMapControl member, covering overlays and their markers and routes,
 * repainting, the context menu, the drag button, pixel and lat/lng conversion, zoom and the view
 * area. DisplayTaxiRoute, for one, clears its overlay, adds its segments and repaints through
 * these methods.
 */
using GMap.NET;
using GMap.NET.WindowsForms;
using System.Windows.Forms;

namespace WinFormMap
{
    /// <summary>
    /// The map calls the rest of MapControl makes on itself, kept in one place.
    /// </summary>
    public partial class MapControl : GMapControl
    {
        /// <summary>An overlay already on the map is not added twice.</summary>
        public void GMapAddOverlay(GMapOverlay ov) { if (!Overlays.Contains(ov)) Overlays.Add(ov); }
        public void GMapAddMarkerToOverlay(GMapOverlay ov, GMapMarker m) => ov.Markers.Add(m);
        public void GMapRemoveMarkerFromOverlay(GMapOverlay ov, GMapMarker m) => ov.Markers.Remove(m);
        public void GMapAddRouteToOverlay(GMapOverlay ov, GMapRoute r) => ov.Routes.Add(r);
        /// <summary>
        /// Clears the whole overlay, routes included, whereas GMapClearOverlayMarkers leaves the
        /// routes in place.
        /// </summary>
        public void GMapClearOverlay(GMapOverlay ov) => ov.Clear();
        public void GMapClearOverlayMarkers(GMapOverlay ov) => ov.Markers.Clear();
        public void GMapRefresh() => Refresh();
        public void GMapSetContextMenuStrip(ContextMenuStrip cms) => ContextMenuStrip = cms;
        public void GMapSetDragButton(MouseButtons button) => DragButton = button;
        /// <summary>
        /// Maps a control pixel to lat/lng for the current position and zoom, and
        /// GMapFromPtLatLonToLocalXY maps the other way.
        /// </summary>
        public PointLatLng GMapFromLocalXYToPtLatLng(int x, int y) => FromLocalToLatLng(x, y);
        public GPoint GMapFromPtLatLonToLocalXY(PointLatLng p) => FromLatLngToLocal(p);
        public void GMapUpdateMarkerLocalPosition(GMapMarker m) => UpdateMarkerLocalPosition(m);
        public double GMapGetZoom() => Zoom;
        public RectLatLng GMapViewArea() => ViewArea;
    }
}
