/*
 * Extends the GMap.NET WPF map control so it can draw navigation data as markers and polylines on
 * overlays passed in by the caller: airports, navaids, fixes, flight-plan routes, SIDs, STARs,
 * approaches, airspace boundaries and airport taxi networks. Most Display methods collect
 * positions, skip empty ones, add one image-and-label marker per named point, and pass the
 * coordinates to DisplayRouteSegment or a MapRoute to draw the line. DisplayRoute and the
 * list-returning DisplayApproach set the shared scrollVwr and scrollPanel fields, which
 * AddRouteWpt then fills and DisplayRouteSegment shows. Marker events are forwarded to public
 * events, and clicks are told apart from drags by comparing mouse-down and mouse-up positions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using GMap.NET;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.Map
{
    /// <summary>
    /// Map control that holds the drawing helpers and a small amount of state between calls: the
    /// side-list panel, the airport overlay, the boundary tooltip marker and lists of items already
    /// shown.
    /// </summary>
    public class Map : GMapControl
    {
        #region Member Variables

        /// <summary>
        /// Raised by OnMap_MouseUp only when the pointer moved less than the system drag distance
        /// on both axes, so panning the map does not count as a click.
        /// </summary>
        public event System.Windows.Input.MouseButtonEventHandler OnMap_MouseClick;

        private readonly System.Windows.FlowDirection fd;
        private readonly System.Windows.Media.Typeface tf = new Typeface("GenericSansSerif");

        /// <summary>
        /// Set on each DisplayRoute or list-returning DisplayApproach call, even to null.
        /// DisplayRouteSegment places scrollPanel into this viewer only when both fields are
        /// non-null.
        /// </summary>
        private ScrollViewer scrollVwr;
        /// <summary>
        /// Receives one row per waypoint from AddRouteWpt. A new panel is created only when a
        /// viewer is supplied, so a call without a viewer keeps and refills the earlier panel
        /// without showing it.
        /// </summary>
        private StackPanel scrollPanel;
        /// <summary>
        /// Pointer position saved on mouse-down and compared on mouse-up to decide whether the
        /// gesture was a click.
        /// </summary>
        private System.Windows.Point downPt;

        /// <summary>
        /// The one tooltip marker shown while the pointer is over a boundary line. Entering another
        /// line replaces the reference, and leaving a line removes whatever marker is stored here.
        /// </summary>
        private GMapMarker bdryTip = null;
        
        /// <summary>
        /// Set only by DisplayAirports. ClearDisplayedAirports and the boundary-line hover handler
        /// add to or clear this overlay, so DisplayAirports must be called before either of them.
        /// </summary>
        private MapOverlay overlayApt = null;
        
        private Brush _MapInfoTitleColor = Brushes.DarkBlue;
        
        private Brush _MapInfoValueColor = Brushes.Blue;

        private List<string> DisplayedNavFixIdentifiers = new List<string>();
        
        /// <summary>
        /// Filled by DisplayTaxiPoint and emptied at the start of DisplayTaxiPaths.
        /// DisplayTaxiPaths uses it to avoid placing a second pin for an Id that is already shown;
        /// removing a marker does not remove its entry.
        /// </summary>
        public List<TaxiPoint> DisplayedTaxiPoints = new List<TaxiPoint>();
        
        /// <summary>
        /// Each gate drawn by DisplayGate is appended here. Nothing in this class removes entries,
        /// so the list grows with every call.
        /// </summary>
        public List<Gate> DisplayedGates = new List<Gate>();
        
        // Colors used for multiple SID and STAR display
        private List<System.Windows.Media.Color> RouteColors = new List<System.Windows.Media.Color>(
            new System.Windows.Media.Color[] { Colors.DarkOrange, Colors.Blue, Colors.Crimson, Colors.DarkSlateBlue, Colors.Bisque,
                Colors.BlueViolet, Colors.DarkGreen, Colors.MediumTurquoise, Colors.DarkMagenta, Colors.DarkGoldenrod, Colors.DarkRed,
                Colors.DodgerBlue, Colors.Red, Colors.RosyBrown, Colors.LawnGreen, Colors.Violet, Colors.Coral, Colors.Tomato,
                Colors.SaddleBrown
            });
        
        private List <Airport> DisplayedAirports = new List<Airport>();
        
        private List<GMapMarker> DisplayedNDBMarkers = new List<GMapMarker>();
        
        private List<GMapMarker> DisplayedWptMarkers = new List<GMapMarker>();
        private List<GMapMarker> DisplayedNavFixMarkers = new List<GMapMarker>();

        #endregion

        #region Constructors
        /// <summary>
        /// Hooks the control's own mouse-down and mouse-up so click detection works without
        /// anything else being wired up.
        /// </summary>
        public Map()
        {
            MouseDown += OnMap_MouseDown;
            MouseUp += OnMap_MouseUp;
        }
        #endregion

        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the colour setters can call
        /// this with no argument.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Label colour for titles. The setter raises PropertyChanged only when the new brush is a
        /// different reference, so setting the same brush again does not notify bindings.
        /// </summary>
        public Brush MapInfoTitleColor
        {
            get => _MapInfoTitleColor;
            set
            {
                if (value != _MapInfoTitleColor)
                {
                    _MapInfoTitleColor = value;
                    RaisePropertyChanged();
                }
            }
        }
        public Brush MapInfoValueColor
        {
            get => _MapInfoValueColor;
            set
            {
                if (value != _MapInfoValueColor)
                {
                    _MapInfoValueColor = value;
                    RaisePropertyChanged();
                }
            }
        }


        #endregion

        #region MapProvider
        /// <summary>
        /// Picks the tile provider and the label colours that go with it. Satellite imagery gets
        /// light text (AliceBlue and LightCoral) and chart or street maps get dark blue. An
        /// unrecognised name leaves the provider and colours as they were, but mouse-wheel zoom is
        /// still turned on.
        /// </summary>
        internal void SetMapProvider(string ProviderName)
        {
            switch (ProviderName)
            {
                case "GoogleSatelliteMap":
                    MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleSatelliteMap;
                    MapInfoTitleColor = Brushes.AliceBlue;
                    MapInfoValueColor = Brushes.LightCoral;
                    break;

                case "BingSatelliteMap":
                    MapProvider = GMap.NET.MapProviders.GMapProviders.BingSatelliteMap;
                    MapInfoTitleColor = Brushes.AliceBlue;
                    MapInfoValueColor = Brushes.LightCoral;
                    break;

                case "HighIFREnrouteMapProvider":
                    // Raises the zoom to at least 3 before switching to the high enroute chart
                    // provider. A lower zoom is left unchanged for every other provider.
                    if (Zoom < 3)
                        Zoom = 3;
                    MapProvider = FAAIFREnrouteHiGMapProvider.Instance;
                    ((FAAIFREnrouteHiGMapProvider)MapProvider).MapName = "HighEnrouteUS";
                    MapInfoTitleColor = Brushes.DarkBlue;
                    MapInfoValueColor = Brushes.Blue;
                    break;

                case "LowIFREnrouteMapProvider":
                    MapProvider = FAAIFREnrouteLoGMapProvider.Instance;
                    ((FAAIFREnrouteLoGMapProvider)MapProvider).MapName = "LowEnrouteUS";
                    MapInfoTitleColor = Brushes.DarkBlue;
                    MapInfoValueColor = Brushes.Blue;
                    break;

                case "P2ASectionalMap":
                    MapProvider = FaaVfrSectionalProvider.Instance;
                    ((FaaVfrSectionalProvider)MapProvider).MapName = "LowEnrouteUS";
                    MapInfoTitleColor = Brushes.DarkBlue;
                    MapInfoValueColor = Brushes.Blue;
                    break;

                case "OpenStreetMap":
                    MapProvider = GMap.NET.MapProviders.GMapProviders.OpenStreetMap;
                    MapInfoTitleColor = Brushes.DarkBlue;
                    MapInfoValueColor = Brushes.Blue;
                    break;

                case "OpenTopoMap":
                    MapProvider = GMap.NET.MapProviders.GoogleTerrainMapProvider.Instance;
                    MapInfoTitleColor = Brushes.DarkBlue;
                    MapInfoValueColor = Brushes.Blue;
                    break;

                case "ReliefMap":
                    MapProvider = GMap.NET.MapProviders.OpenCycleLandscapeMapProvider.Instance;
                    MapInfoTitleColor = Brushes.DarkBlue;
                    MapInfoValueColor = Brushes.Blue;
                    break;
            }
            MouseWheelZoomEnabled = true;
        }

        #endregion
        #region RegenerateShape
        /// <summary>
        /// Rebuilds the WPF Path for a multi-point shape whenever the map needs it redrawn. The
        /// marker is anchored at the first point, and every later point is drawn relative to it in
        /// local pixels.
        /// </summary>
        public override void RegenerateShape (IShapable s)
        {
            GMapMarker gms = s as GMapMarker;
            // With one point or none there is no line to draw, so the marker's shape is cleared
            // instead of being built.
            if (s.Points != null && s.Points.Count > 1)
            {
                gms.Position = s.Points[0];
                List<System.Windows.Point> pts = new List<System.Windows.Point>(s.Points.Count);


                // Local pixel position of the first point, used as the origin. For example, points
                // at local (100,50) and (130,90) become (0,0) and (30,40), matching a marker whose
                // Position is the first point.
                var localPosOffset = FromLatLngToLocal(s.Points [0]);

                foreach (var p in s.Points)
                {
                    var localPt = FromLatLngToLocal(p);
                    pts.Add(new System.Windows.Point(localPt.X - localPosOffset.X, localPt.Y - localPosOffset.Y));
                }


                Path path = s.CreatePath(pts, false);

                // When the marker already has a Path, only its geometry is replaced. Handlers and
                // styling set on that Path stay in place, and the marker does not get a new visual
                // element.
                if (gms.Shape is Path)
                {
                    (gms.Shape as Path).Data = path.Data;
                }
                else
                {
                    gms.Shape = path;
                }
            }
            else
            {
                gms.Shape = null;
            }
        }
        #endregion

        #region DisplayARTCCAirspaces
        /// <summary>
        /// Draws each airspace in turn, then calls UpdateLayout once after all of them so the new
        /// markers are laid out together.
        /// </summary>
        public void DisplayARTCCAirspaces(List<Airspace> Airspaces, Color lineColor, MapOverlay overlay,
                        MouseButtonEventHandler ARTCCLabelClickedEvent = null)
        {
            foreach (Airspace airspace in Airspaces)
            {
                DisplayARTCCAirspace(airspace, lineColor, overlay, ARTCCLabelClickedEvent);
            }
            UpdateLayout();
        }

        /// <summary>
        /// Draws one ARTCC boundary as a 3-pixel line with a clickable label at the airspace
        /// centre. The label shows the first controller's name and frequency, so Controllers must
        /// have at least one entry.
        /// </summary>
        public void DisplayARTCCAirspace(Airspace airspace, Color lineColor, MapOverlay overlay,
                        MouseButtonEventHandler ARTCCLabelClickedEvent = null)
        {
            // Needs at least three boundary points. The count is checked before empty positions
            // are removed, so the line may end up with fewer points.
            if (airspace == null || airspace.BoundaryPoints == null || airspace.BoundaryPoints.Count < 3)
                return;

            // The work runs synchronously on the application dispatcher, which lets callers on
            // background threads add WPF markers safely.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Removes empty points from the airspace's own BoundaryPoints list, so the
                // caller's data changes as well as the drawing.
                airspace.BoundaryPoints.RemoveAll(p => p.Position == null || p.Position.IsEmpty);
                List<PointLatLng> bdryPts = airspace.BoundaryPoints.Select(p => p.Position.GMapPos).ToList();

                // Passes false for DisplayScrollPanel, so drawing a boundary never replaces the
                // contents of the side list.
                DisplayRouteSegment(bdryPts, lineColor, overlay, 3, false);

                GMapMarker mrkr = new GMapMarker(airspace.CenterPoint.GMapPos);
                ImageLabelMarker mrk = new ImageLabelMarker(mrkr, "");
                mrk.Text = airspace.Controllers.First().Name + "\n" + airspace.Controllers.First().FrequencyStr;
                mrk.TextFontSize = 8;
                // The shape is tagged with the airspace and the map marker with its first
                // controller, so handlers can get either one depending on which object they
                // receive.
                mrk.Tag = airspace;
                mrk.image.Visibility = Visibility.Collapsed;
                // The label image is hidden, so only the text shows. If ARTCCLabelClickedEvent is
                // null, subscribing it has no effect.
                mrk.marker_MouseClick += ARTCCLabelClickedEvent;
                mrkr.Shape = mrk;
                mrkr.Tag = airspace.Controllers.FirstOrDefault();
                overlay.AddMarker(mrkr);
            });
        }
        #endregion

        #region DisplayTaxiPath
        /// <summary>
        /// Draws a taxi path as a single MapRoute through every taxi point in order and tags it
        /// with the TaxiPath. Each of the optional handlers is attached to the route's shape only
        /// when it is supplied.
        /// </summary>
        public void DisplayTaxiPath(TaxiPath path, Brush lineBrush, MapOverlay overlay, 
                        MouseEventHandler MouseEnterEventHandler = null,
                        MouseEventHandler MouseLeaveEventHandler = null,
                        MouseButtonEventHandler MouseDownEventHandler = null)
        {
            List<PointLatLng> rtePts = new List<PointLatLng>();
            foreach (TaxiPoint pt in path.TaxiPoints)
            {
                rtePts.Add(pt.Position.GMapPos);
            }
            MapRoute rte = new MapRoute(rtePts, 3, lineBrush, 1, true);
            rte.Tag = path;
            if (MouseEnterEventHandler != null)
            {
                rte.Shape.MouseEnter += MouseEnterEventHandler;
            }
            if (MouseLeaveEventHandler != null)
            {
                rte.Shape.MouseLeave += MouseLeaveEventHandler;
            }
            if (MouseDownEventHandler != null)
            {
                rte.Shape.MouseDown += MouseDownEventHandler;
            }
            overlay.AddRoute(rte, false);
        }
        /// <summary>
        /// Adds a pin for a gate, tagged with the gate on both the shape and the map marker, and
        /// sends its mouse events through the shared forwarding handlers.
        /// </summary>
        public void DisplayGate(Gate gate, string pinImageName, MapOverlay overlay,
        Point? imageOffset = null)
        {
            ImageMarker mrk = null;
            
            if (imageOffset == null)
                imageOffset = new Point(0, 0);
            
            // The offset is applied in screen pixels as the marker's display offset, so the
            // stored marker position stays on the gate at every zoom.
            GMapMarker gMapMarker = new GMapMarker(gate.Position.GMapPos);

            mrk = new ImageMarker(this, gMapMarker, pinImageName, imageOffset);
            mrk.Tag = gate;
            mrk.ToolTip = gate.GateName;
            gMapMarker.Shape = mrk;
            gMapMarker.Tag = gate;
            overlay.AddMarker(gMapMarker);

            mrk.MouseEnter += this.onMarker_MouseEntered;
            mrk.MouseLeave += this.onMarker_MouseLeave;
            mrk.MouseUp += this.onMarker_MouseUp;
            mrk.MouseDown += this.onMarker_MouseDown;
            mrk.MouseMove += this.onMarker_MouseMove;
            mrk.marker_MouseClick += this.onMarker_MouseClicked;
            DisplayedGates.Add(gate);
        }

        /// <summary>
        /// Adds a pin for a taxi point. When no offset is given the default is (-6,-12) pixels. The
        /// marker and shape are tagged with the point, which RemoveTaxiPoint, RemoveTaxiPoints and
        /// RefreshTaxiPointMarker depend on to find it later.
        /// </summary>
        public void DisplayTaxiPoint(TaxiPoint pt, string pinImageName, MapOverlay overlay,
                        Point? imageOffset = null)
        {
            ImageMarker mrk = null;

            if (imageOffset == null)
                imageOffset = new Point(-6, -12);

            GMapMarker gMapMarker = new GMapMarker(pt.Position.GMapPos);

            mrk = new ImageMarker(this, gMapMarker, pinImageName, imageOffset);
            mrk.Tag = pt;
            mrk.ToolTip = pt.Id;
            gMapMarker.Shape = mrk;
            gMapMarker.Tag = pt;
            overlay.AddMarker(gMapMarker);

            mrk.MouseEnter += this.onMarker_MouseEntered;
            mrk.MouseLeave += this.onMarker_MouseLeave;
            mrk.MouseUp += this.onMarker_MouseUp;
            mrk.MouseDown += this.onMarker_MouseDown;
            mrk.MouseMove += this.onMarker_MouseMove;
            mrk.marker_MouseClick += this.onMarker_MouseClicked;
            DisplayedTaxiPoints.Add(pt);
        }

        public void RemoveTaxiPoint(TaxiPoint point, MapOverlay overlay)
        {
            // Finds the first marker whose Tag equals the point, using Equals on the Tag. Only
            // that one marker is removed even if several carry the same point.
            var mkr = overlay.Markers.Where(m => m.Tag.Equals(point)).FirstOrDefault();
            overlay.RemoveMarker(mkr);
        }
        public void RemoveTaxiPoints(List<TaxiPoint> points, MapOverlay overlay)
        {
            // Matches tags with default object equality. ToList takes a copy first so the
            // overlay's marker collection is not changed while the query is still reading it.
            var mkrs = overlay.Markers.Where(m => points.Cast<object>().Contains(m.Tag)).ToList();
            overlay.RemoveMarkerRange(mkrs);
        }
        public void RemoveTaxiPaths(List<TaxiPath> paths, MapOverlay overlay)
        {
            var rtes = overlay.Routes.Where(r => paths.Cast<object>().Contains(r.Tag)).ToList();
            overlay.RemoveMarkerRange(rtes);
        }
        /// <summary>
        /// Removes the markers of every point on each path first, then the path lines themselves.
        /// </summary>
        public void HideTaxiPaths(List<TaxiPath> paths, MapOverlay overlay)
        {
            foreach (var pth in paths)
            {
                RemoveTaxiPoints(pth.TaxiPoints, overlay);
            }

            RemoveTaxiPaths(paths, overlay);
        }
        /// <summary>
        /// Redraws a set of taxi paths. Each path with at least two points is drawn red when it is
        /// a Taxi path and green otherwise, and pins are placed on its first two points. lineBrush
        /// is not used for the colour.
        /// </summary>
        public void DisplayTaxiPaths(List<TaxiPath> Paths, Brush lineBrush, MapOverlay overlay,
                        Point? imageOffset = null,
                        MouseEventHandler MouseEnterEventHandler = null,
                        MouseEventHandler MouseLeaveEventHandler = null,
                        MouseButtonEventHandler MouseDownEventHandler = null,
                        System.Windows.Controls.ContextMenu PathContextMenu = null)
        {
            List<GeoPoint> rtePts = new List<GeoPoint>();

            // Only the bookkeeping list is reset here, not the overlay. Pins drawn by an earlier
            // call stay visible, but the Id checks below start again from empty.
            DisplayedTaxiPoints.Clear();
            foreach (var pth in Paths)
            {
                if (pth.TaxiPoints.Count > 1)
                {
                    if (pth.TaxiPoints[0] != null && pth.TaxiPoints[1] != null)
                    {
                        rtePts.Add(pth.TaxiPoints[0].Position);
                        rtePts.Add(pth.TaxiPoints[1].Position);

                        // One pin per Id in this call: when two paths share an endpoint, only the
                        // first path to reach it places the pin.
                        if (DisplayedTaxiPoints.Exists(m => m.Id == pth.TaxiPoints[0].Id) == false)
                        {
                            // Concealed-taxiway, hold, runway-exit and runway-holding points get
                            // an orange pin. A gate or ramp edge is red on Taxi paths and green on
                            // other paths. Any other point type gets no pin but stays on the line.
                            switch (pth.TaxiPoints[0].Type)
                            {
                                case P2AEnums.TaxiPointType.ConcealedTaxiway:
                                case P2AEnums.TaxiPointType.HoldPoint:
                                case P2AEnums.TaxiPointType.RunwayExit:
                                case P2AEnums.TaxiPointType.RunwayHoldingPosition:
                                    DisplayTaxiPoint(pth.TaxiPoints[0], "OrangePin64.png", overlay, imageOffset);
                                    break;

                                case P2AEnums.TaxiPointType.GateOrRampEdge:
                                    if (pth.Type == P2AEnums.TaxiPathType.Taxi)
                                    {
                                        DisplayTaxiPoint(pth.TaxiPoints[0], "RedPin64.png", overlay, imageOffset);
                                    }
                                    else
                                        DisplayTaxiPoint(pth.TaxiPoints[0], "GrnPin64.png", overlay, imageOffset);
                                    break;
                            }
                        }
                        if (DisplayedTaxiPoints.Exists(m => m.Id == pth.TaxiPoints[1].Id) == false)
                        {
                            switch (pth.TaxiPoints[1].Type)
                            {
                                case P2AEnums.TaxiPointType.ConcealedTaxiway:
                                case P2AEnums.TaxiPointType.HoldPoint:
                                case P2AEnums.TaxiPointType.RunwayExit:
                                case P2AEnums.TaxiPointType.RunwayHoldingPosition:
                                    DisplayTaxiPoint(pth.TaxiPoints[1], "OrangePin64.png", overlay, imageOffset);
                                    break;

                                case P2AEnums.TaxiPointType.GateOrRampEdge:
                                    if (pth.Type == P2AEnums.TaxiPathType.Taxi)
                                    {
                                        DisplayTaxiPoint(pth.TaxiPoints[1], "RedPin64.png", overlay, imageOffset);
                                    }
                                    else
                                        DisplayTaxiPoint(pth.TaxiPoints[1], "GrnPin64.png", overlay, imageOffset);
                                    break;
                            }
                        }
                    }

                    
                    SolidColorBrush pathBrush;
                    if (pth.Type == P2AEnums.TaxiPathType.Taxi)
                    {
                        pathBrush = new SolidColorBrush(Colors.Red);
                    }
                    else
                        pathBrush = new SolidColorBrush(Colors.Green);
                    // The path line is drawn whenever the path has two or more points, even if the
                    // null check above skipped its pins.
                    DisplayTaxiPath(pth, pathBrush,
                                    overlay, MouseEnterEventHandler, MouseLeaveEventHandler,
                                    MouseDownEventHandler);
                }
            }
        }

        public void ClearTaxiPoint(TaxiPoint point, MapOverlay overlay)
        {
            overlay.RemoveTaggedMarker(point);
        }

        public void ClearTaxiPath(TaxiPath path, MapOverlay overlay)
        {
            overlay.RemoveTaggedRoute(path);
        }

        /// <summary>
        /// Clears the whole overlay, so anything else drawn on it goes too.
        /// </summary>
        public void ClearTaxiPaths(MapOverlay overlay)
        {
            overlay.ClearOverlay();
        }
        #endregion

        /// <summary>
        /// Draws a taxi route as one blue line by default, with optional hold-point arrows and a
        /// large label on the selected gate. A null Route draws nothing, including the gate label.
        /// </summary>
        public void DisplayTaxiRoute(List<TaxiPath> Route, MapOverlay overlay,
                                    List<TaxiHoldPoint> HoldPoints = null,
                                    Gate selectedGate = null,
                                    System.Windows.Media.Color? lineColor = null)
        {
            if (lineColor == null)
            {
                lineColor = Colors.Blue;
            }
            if (Route == null)
                return;

            if (Route.Count > 0)
            {
                List<GeoPoint> rtePts = new List<GeoPoint>();
                // Takes only the first two points of each path, and only when both are non-null.
                foreach (TaxiPath pth in Route)
                {
                    if (pth.TaxiPoints.Count > 1)
                    {
                        if (pth.TaxiPoints[0] != null && pth.TaxiPoints[1] != null)
                        {
                            rtePts.Add(pth.TaxiPoints[0].Position);
                            rtePts.Add(pth.TaxiPoints[1].Position);
                        }
                    }
                }

                // Distinct keeps the first occurrence of each point in order. For paths A-B, B-C
                // and C-D the list A,B,B,C,C,D becomes A,B,C,D, giving one continuous line. A line
                // is drawn only if two or more points remain.
                rtePts = rtePts.Distinct().ToList();
                if (rtePts.Count > 1)
                {
                    var rtePoints = new List<PointLatLng>();
                    foreach (GeoPoint pt in rtePts)
                    {
                        rtePoints.Add(pt.GMapPos);
                    }

                    MapRoute rte = new MapRoute(rtePoints);
                    Path dispPath = new Path();
                    dispPath.Stroke = new SolidColorBrush(lineColor.Value);
                    dispPath.StrokeThickness = 2;
                    rte.Shape = dispPath;
                    overlay.AddRoute(rte, false);
                }
                if (HoldPoints != null)
                {
                    foreach (TaxiHoldPoint pt in HoldPoints)
                    {
                        GMapMarker marker = new GMapMarker(pt.Position.GMapPos);

                        // Hold points use a small 8x8 arrow and have no handlers attached.
                        ImageMarker MarkerShape = new ImageMarker(this, marker,
                                "UpArrow8Trans.png");
                        MarkerShape.Width = 8.0f;
                        MarkerShape.Height = 8.0f;
                        marker.Shape = MarkerShape;
                        overlay.AddMarker(marker);
                    }
                }
            }

            if (selectedGate != null)
            {
                // The marker is placed at the selectedGate parameter's position, but its text is
                // read from DataMgr.SelectedGate.
                GMapMarker Marker = new GMapMarker(selectedGate.Position.GMapPos);

                ImageLabelMarker mrk = new ImageLabelMarker(Marker, "");
                mrk.Text = DataMgr.SelectedGate.GateName;
                mrk.FontSize = 18;
                mrk.FontWeight = FontWeights.Bold;
                mrk.TextBorderBrush = Brushes.Black;
                mrk.BorderBrush = Brushes.Black;
                mrk.Foreground = Brushes.Black;

                Marker.Shape = mrk;
                overlay.AddMarker(Marker);
            }
        }

        #region DisplayApproach
        /// <summary>
        /// Draws an approach without its missed-approach part. When showOnlyTransitionLabels is
        /// true, only the final named fix gets a label (with its target altitude if requested) and
        /// that marker ignores hit tests.
        /// </summary>
        public void DisplayApproach(Approach appr, Color rteColor, MapOverlay overlay,
                                    bool showOnlyTransitionLabels = false,
                                    bool showTargetAltitudes = false,
                                    int lineWidth = 2)
        {
            if (appr == null)
                return;

            List<PointLatLng> RtePts = new List<PointLatLng>();

            var wpts = new List<Wpt>();
            wpts.AddRange(appr.FullWpts);
            //Remove MA waypoints for regular approach display
            wpts.RemoveAll(w => appr.MAWpts.Contains(w));

            // Until the approach has started, any waypoint named vtod (any letter case) is left
            // out of the line.
            if (appr.isStarted == false)
                wpts.RemoveAll(w => w.Identifier.ToLower() == "vtod");

            // Null waypoints and waypoints without a position are skipped, so gaps close up into a
            // straight segment between their neighbours.
            wpts.ForEach(w => { if (w != null && w.Position != null) RtePts.Add(w.Position.GMapPos); }); 

            DisplayRouteSegment(RtePts, rteColor, overlay, lineWidth);

            if (showOnlyTransitionLabels == false)
            {
                appr.NamedWpts.ForEach(w =>
                {
                    DisplayRouteMarker(w, overlay, rteColor, true, showTargetAltitudes);
                });
            }
            else
            {
                foreach (Wpt wpt in appr.NamedWpts)
                {
                    // Fixes are compared by Identifier, so any fix that shares the last fix's name
                    // is treated as the last one as well.
                    if (appr.NamedWpts.Last().Identifier == wpt.Identifier)
                        DisplayRouteMarker(wpt, overlay, rteColor, true, showTargetAltitudes, false);
                    else
                        DisplayRouteMarker(wpt, overlay, rteColor, false, false);
                }
            }
        }

        public void ClearApproachDisplay (MapOverlay overlay)
        {
            overlay.ClearOverlay();
        }
        #endregion

        #region DisplayFullRoute
        /// <summary>
        /// Draws the flight plan from DataMgr with the missed approach in red. The route is magenta
        /// when no provider is configured or the setting names a satellite or enroute chart, and
        /// navy otherwise.
        /// </summary>
        public void DisplayFullRoute(MapOverlay overlay)
        {
            DisplayFullRoute(DataMgr.GPSFltPlan, 
                            AppSettings.MapProvider == null || 
                            AppSettings.MapProvider.Contains("Satellite") || AppSettings.MapProvider.Contains("Enroute") ?  Colors.Magenta : Colors.Navy,
                            Colors.Red,
                            overlay);
        }
        /// <summary>
        /// Draws a flight plan as one or more polylines with markers, plus the departure and
        /// destination airports, and adds the missed approach once the active approach has been
        /// activated.
        /// </summary>
        public void DisplayFullRoute(FltPlan fltPlan, Color rteColor, Color missedApprColor, MapOverlay overlay)
        {
            if (fltPlan == null || fltPlan.FullRoute == null || fltPlan.FullRoute.Count == 0)
                return;
            
            List<Wpt> wpts = new List<Wpt>();
            List<Wpt> MAWpts = new List<Wpt>();

            wpts.AddRange(fltPlan.FullRoute);

            // With an approach loaded, DME legs are removed. So are zero-length legs that follow
            // another waypoint, unless that waypoint is TOD Pt or the leg's identifier contains
            // the departure ICAO.
            if (fltPlan.ActiveApproach != null)
            {
                wpts.RemoveAll(w => w.ViaType == P2AEnums.RouteVia.DME);
                wpts.RemoveAll(w => w.TrackDistance == 0 && w.PreviousWaypoint != null && w.PreviousWaypoint.Identifier != "TOD Pt" && w.Identifier.Contains(fltPlan.DepartureAirportICAO) == false);
            }

            List<GeoPoint> RtePts = new List<GeoPoint>();

            foreach (Wpt wpt in wpts)
            {
                if (wpt.isArcSeg == false)
                {
                    // Arc-segment waypoints stay in the line but get no marker. The label theme is
                    // light only when the current provider's name contains Satellite.
                    DisplayRouteMarker(wpt, overlay, MapProvider.Name.Contains("Satellite") ? "Light" : "Dark");
                }
                // A waypoint named Start begins a new polyline. For A,B,Start,C,D, the points A-B
                // are drawn first and then Start-C-D, with no line joining B to Start. A buffer
                // with one point is dropped without drawing.
                if (wpt.Identifier == "Start")
                {
                    if (RtePts.Count > 1)
                    {
                        DisplayRouteSegment(RtePts, rteColor, overlay, 2);
                    }
                    RtePts.Clear();
                }
                RtePts.Add (wpt.Position);
            }

            if (fltPlan.DestinationAirport != null)
                DisplayAirport(fltPlan.DestinationAirport, overlay);

            if (fltPlan.DepartureAirport != null)
                    DisplayAirport(fltPlan.DepartureAirport, overlay);

            // Draws whatever is left after the last Start, which is the whole route when no Start
            // is present.
            if (RtePts.Count > 1)
            {
                DisplayRouteSegment(RtePts, rteColor, overlay, 2);
            }

            if (fltPlan.ActiveApproach != null && fltPlan.ActiveApproach.IsActivated)
            {
                DisplayMissedApproach(fltPlan.ActiveApproach, missedApprColor, overlay);
            }
        }
        #endregion

        #region ClearMarkers
        /// <summary>
        /// Works on the control's own Markers collection rather than an overlay, and runs on the
        /// dispatcher so it can be called from any thread. The ToList copy allows removing items
        /// while looping over them.
        /// </summary>
        public void ClearMarkersWithZIndex (int zIndex)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var ZIndexMarkers = Markers.Where(m => m.ZIndex == zIndex).ToList();
                foreach (var mrk in ZIndexMarkers)
                {
                    Markers.Remove(mrk);
                }
            });
        }
        #endregion

        #region ClearRoute
        public void ClearRoute(MapOverlay overlay)
        {
            overlay.ClearOverlay();
        }
        #endregion

        #region AddRouteWpt
        /// <summary>
        /// Add route waypoint to Scroll Viewer.
        /// </summary>
        /// <param name="wpt"></param>
        private void AddRouteWpt (Wpt wpt)
        {
            if (wpt == null)
                return;

            Grid grd = new Grid();
            grd.Background = Brushes.Transparent;
            grd.Margin = new Thickness(4, 4, 4, 4); // 4 each direction
            grd.Height = 16;
            grd.HorizontalAlignment = HorizontalAlignment.Stretch;
            grd.VerticalAlignment = VerticalAlignment.Center;

            // Identifiers that contain a line break get a 24-pixel row instead of 16, so the
            // second line fits.
            if ((wpt.Identifier != null) && (wpt.Identifier.Contains("\n")))
                grd.Height = 24;

            Image img = new Image();
            img.VerticalAlignment = VerticalAlignment.Center;
            img.HorizontalAlignment = HorizontalAlignment.Left;
            img.Visibility = System.Windows.Visibility.Visible;

            TextBlock txtBlk = new TextBlock();
            txtBlk.Text = wpt.Identifier;
            txtBlk.FontSize = 10;
            txtBlk.Width = 75;
            txtBlk.Margin = new Thickness(20, 0, 0, 0);
            txtBlk.Background = Brushes.Transparent;
            txtBlk.Foreground = Brushes.AliceBlue;
            txtBlk.VerticalAlignment = VerticalAlignment.Center;
            txtBlk.HorizontalAlignment = HorizontalAlignment.Left;

            TextBlock txtBlk1 = new TextBlock();
            txtBlk1.Text = wpt.TrackStr;
            txtBlk1.FontSize = 10;
            // The track column starts at 98 pixels, which is the identifier's 20-pixel offset plus
            // 78. The distance column starts at 122 (98 + 22 track width + 2 gap), is 35 wide and
            // right-aligned.
            txtBlk1.Margin = new Thickness(78 + 20, 0, 0, 0);
            txtBlk1.Width = 22;
            txtBlk1.Background = Brushes.Transparent;
            txtBlk1.Foreground = Brushes.AliceBlue;
            txtBlk1.VerticalAlignment = VerticalAlignment.Center;
            txtBlk1.HorizontalAlignment = HorizontalAlignment.Left;

            TextBlock txtBlk2 = new TextBlock();
            txtBlk2.Text = wpt.TrackDistanceStr;
            txtBlk2.FontSize = 10;
            txtBlk2.Margin = new Thickness(78 + 20 + 22 + 2, 0, 0, 0);
            txtBlk2.Width = 35;
            txtBlk2.Background = Brushes.Transparent;
            txtBlk2.Foreground = Brushes.AliceBlue;
            txtBlk2.TextAlignment = TextAlignment.Right;
            txtBlk2.VerticalAlignment = VerticalAlignment.Center;
            txtBlk2.HorizontalAlignment = HorizontalAlignment.Left;

            switch (wpt.Type)
            {
                case P2AEnums.WptType.VOR:
                    img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/VORTACOutline321.png"));
                    img.Height = 16;
                    img.Width = 16;
                    break;

                case P2AEnums.WptType.NDB:
                    img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/NDBBlue32New1.png"));
                    img.Height = 16;
                    img.Width = 16;
                    break;

                default:
                    img.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/UpArrow16Trans.png"));
                    img.Height = 16;
                    img.Width = 16;
                    break;

            }

            grd.Children.Add(img);
            grd.Children.Add(txtBlk);
            grd.Children.Add(txtBlk1);
            grd.Children.Add(txtBlk2);
            grd.Tag = wpt;
            // Clicking a row raises OnMarker_MouseClicked with the Grid as sender. Its Tag is the
            // waypoint, just as on a map marker.
            grd.MouseLeftButtonUp += this.onMarker_MouseClicked;

            if (scrollPanel != null)
                scrollPanel.Children.Add(grd);
        }
        #endregion

        #region DisplayRouteMarker
        /// <summary>
        /// Adds a waypoint marker whose text colour comes from a theme name: Dark, Light, IFR or
        /// Gold. Any other name leaves the marker's default colour. A waypoint with an empty
        /// position is skipped.
        /// </summary>
        private void DisplayRouteMarker(Wpt wpt, MapOverlay overlay, string ColorTheme, 
                                        bool showLabel = true, bool showAlt = false,
                                        bool EnableHitTest = true)
        {
            if (wpt.Position.IsEmpty == true)
            {
                return;
            }

            string imageName;
            Size imageSize;

            // VOR, NDB and published-hold icons are 16x16. Every other type gets a 10x10 up arrow.
            switch (wpt.Type)
            {
                case P2AEnums.WptType.VOR:
                    imageName = "VORTACOutline321.png";
                    imageSize = new Size(16, 16);
                    break;

                case P2AEnums.WptType.NDB:
                    imageName = "NDBBlue32New1.png";
                    imageSize = new Size(16, 16);
                    break;

                case P2AEnums.WptType.PublishedHoldFix:
                    imageName = "DownArrow16TransGreen.gif";
                    imageSize = new Size(16, 16);
                    break;

                default:
                    imageName = "UpArrow16Trans.png";
                    imageSize = new Size(10, 10);
                    break;
            }

            GMapMarker mrkr = new GMapMarker(wpt.Position.GMapPos);
            ImageLabelMarker mrk = new ImageLabelMarker(mrkr, imageName)
            {
                Text = wpt.Identifier,
                TextBackGround = Brushes.Transparent,
                TextBorderBrush = Brushes.Transparent,
                TextFontSize = 12,
                ImageSize = imageSize,
                Tag = wpt,
                IsHitTestVisible = EnableHitTest,
            };
            // The altitude is added after a dash. Because showLabel is checked next, showLabel
            // false clears the text even when showAlt is true.
            if (showAlt) mrk.Text += "-" + wpt.TargetAltitude.ToString() + " ft";
            if (showLabel == false) mrk.Text = "";

            switch (ColorTheme)
            {
                case "Dark":
                    mrk.TextForeground = Brushes.Navy;
                    break;

                case "Light":
                    mrk.TextForeground = Brushes.AliceBlue;
                    break;

                case "IFR":
                    mrk.TextForeground = Brushes.DarkRed;
                    break;

                case "Gold":
                    mrk.TextForeground = Brushes.Gold;
                    break;
            }
            mrk.marker_MouseClick += this.onMarker_MouseClicked;
            mrkr.Shape = mrk;

            overlay.AddMarker(mrkr);
        }

        /// <summary>
        /// Same as the theme overload, but the text colour is any Color. The altitude goes on a
        /// second line and the marker is made 1.5 times taller to fit it.
        /// </summary>
        private void DisplayRouteMarker(Wpt wpt, MapOverlay overlay, Color textColor,
                        bool showLabel = true, bool showAlt = false,
                        bool EnableHitTest = true)
        {
            if (wpt.Position.IsEmpty == true)
            {
                return;
            }

            string imageName;
            Size imageSize;

            switch (wpt.Type)
            {
                case P2AEnums.WptType.VOR:
                    imageName = "VORTACOutline321.png";
                    imageSize = new Size(16, 16);
                    break;

                case P2AEnums.WptType.NDB:
                    imageName = "NDBBlue32New1.png";
                    imageSize = new Size(16, 16);
                    break;

                case P2AEnums.WptType.PublishedHoldFix:
                    imageName = "DownArrow16TransGreen.gif";
                    imageSize = new Size(16, 16);
                    break;

                default:
                    imageName = "UpArrow16Trans.png";
                    imageSize = new Size(10, 10);
                    break;
            }

            GMapMarker mrkr = new GMapMarker(wpt.Position.GMapPos);
            ImageLabelMarker mrk = new ImageLabelMarker(mrkr, imageName)
            {
                Text = wpt.Identifier,
                TextBackGround = Brushes.Transparent,
                TextBorderBrush = Brushes.Transparent,
                TextFontSize = 12,
                ImageSize = imageSize,
                Tag = wpt,
                IsHitTestVisible = EnableHitTest,
            };
            if (showAlt)
            {
                mrk.Text += "\n" + wpt.TargetAltitude.ToString() + " ft";
                mrk.Height = mrk.Height * 1.5;
            }
            if (showLabel == false) mrk.Text = "";
            mrk.TextForeground = new SolidColorBrush (textColor);

            mrk.marker_MouseClick += this.onMarker_MouseClicked;
            mrkr.Shape = mrk;

            overlay.AddMarker(mrkr);
        }
        #endregion

        #region DisplayRouteSegment
        /// <summary>
        /// Converts GeoPoints to map coordinates, skipping empty ones, and passes them to the
        /// PointLatLng overload. A null or empty list draws nothing.
        /// </summary>
        public void DisplayRouteSegment(List<GeoPoint> Points, Color lineColor, MapOverlay overlay, int brushThickness = 2)
        {
            if (Points == null || Points.Count < 1)
                return;

            var rtePts = new List<PointLatLng>();

            foreach (GeoPoint pt in Points)
            {
                if (!pt.IsEmpty)
                {
                    rtePts.Add(pt.GMapPos);
                }
            }

            DisplayRouteSegment(rtePts, lineColor, overlay, brushThickness);
        }

        /// <summary>
        /// Draws one polyline on the overlay. Empty points are removed from the caller's list
        /// itself. Unless DisplayScrollPanel is false, this also puts the side-list panel into its
        /// viewer when both exist.
        /// </summary>
        public void DisplayRouteSegment(List<PointLatLng> Points, Color lineColor, MapOverlay overlay,
                    int brushThickness = 2, bool DisplayScrollPanel = true)
        {
            Points.RemoveAll(p => p.IsEmpty);
            {
                MapRoute RouteSeg = new MapRoute(Points,
                            brushThickness,
                            new SolidColorBrush(lineColor),
                            1,
                            false);
                overlay.AddRoute(RouteSeg, false);

                // This is where rows built by AddRouteWpt first appear, so a route or approach
                // shows its side list only once a segment has been drawn.
                if (scrollPanel != null && scrollVwr != null)
                {
                    if (DisplayScrollPanel)
                        scrollVwr.Content = scrollPanel;
                }
            }
        }
        #endregion

        #region DisplayBoundarySegment
        /// <summary>
        /// Draws a boundary with the stroke, thickness and dash pattern of a template Path. A new
        /// Path is made for each call, because a WPF element can have only one visual parent.
        /// </summary>
        public void DisplayBoundarySegment(List<PointLatLng> Points, System.Windows.Shapes.Path path, MapOverlay overlay)
        {
            Points.RemoveAll(p => p.IsEmpty);

            MapRoute BoundarySeg = new MapRoute(Points);

            System.Windows.Shapes.Path dispPath = new System.Windows.Shapes.Path();
            dispPath.Stroke = path.Stroke;
            dispPath.StrokeThickness = path.StrokeThickness;
            dispPath.StrokeDashArray = path.StrokeDashArray;
            BoundarySeg.Shape = dispPath;

            overlay.AddRoute(BoundarySeg, false);
        }
        #endregion

        #region DisplaySIDs
        /// <summary>
        /// Display SIDs
        /// </summary>
        /// <param name="rwy"></param>
        public void DisplaySIDs (Runway rwy, MapOverlay overlay, string transName = "",
                                bool showOnlyTransitionLabels = false)
        {
            // Does nothing when the runway has no SIDs. After all SIDs are drawn, the overlay is
            // zoomed and centred on the markers that were added.
            if (rwy == null || rwy.SIDs.Count == 0)
                return;

            int i = -1;
            foreach (SID sid in rwy.SIDs)
            {
                i += 1;
                if (i > 18)
                    i = 0;

                DisplayFullSID(sid, RouteColors[i], overlay, showOnlyTransitionLabels);
            }
            overlay.ZoomAndCenterOnMarkers();
        }
        /// <summary>
        /// Draws a SID completely: the active runway transition, the common route and every enroute
        /// transition, all in one colour.
        /// </summary>
        public void DisplayFullSID (SID sid, Color lineColor, MapOverlay overlay,
                                    bool showOnlyTransitionLabels = false)
        {
            if (sid == null)
                return;

            List<GeoPoint> RtePts = new List<GeoPoint>();
            List<Wpt> wpts = new List<Wpt>();

            if (sid.ActiveRunwayTransition != null)
            {
                DisplaySIDSegment(sid.ActiveRunwayTransition, lineColor, overlay, showOnlyTransitionLabels);
            }

            if (sid.CommonRouteSeg != null)
            {
                DisplaySIDSegment(sid.CommonRouteSeg, lineColor, overlay, showOnlyTransitionLabels);
            }

            foreach (var sidSeg in sid.EnrouteSegs)
            {
                DisplaySIDSegment(sidSeg, lineColor, overlay, showOnlyTransitionLabels);
            }
        }
        /// <summary>
        /// Unlike DisplayFullSID, only the currently active enroute transition is drawn after the
        /// runway and common segments.
        /// </summary>
        public void DisplaySID(SID sid, Color lineColor, MapOverlay overlay, bool showOnlyTransitionLabels = false)
        {
            if (sid == null)
                return;

            List<GeoPoint> RtePts = new List<GeoPoint>();
            List<Wpt> wpts = new List<Wpt>();

            if (sid.ActiveRunwayTransition != null)
            {
                DisplaySIDSegment(sid.ActiveRunwayTransition, lineColor, overlay, showOnlyTransitionLabels);
            }

            if (sid.CommonRouteSeg != null)
            {
                DisplaySIDSegment(sid.CommonRouteSeg, lineColor, overlay, showOnlyTransitionLabels);
            }

            if (sid.ActiveTransition != null)
            {
                DisplaySIDSegment(sid.ActiveTransition, lineColor, overlay, showOnlyTransitionLabels);
            }
        }
        /// <summary>
        /// Draws one SID segment: markers on its named fixes and a line through all of its
        /// waypoints. The text theme is light on satellite providers and dark otherwise.
        /// </summary>
        public void DisplaySIDSegment(SIDSegment sid, Color lineColor, MapOverlay overlay, bool showOnlyTransitionLabels = false)
        {
            if (sid == null)
                return;

            List<GeoPoint> RtePts = new List<GeoPoint>();
            RtePts.AddRange(sid.FullWpts.Select(w => w.Position).ToList());
            string LtDk = MapProvider.Name.Contains("Satellite") ? "Light" : "Dark";
            if (showOnlyTransitionLabels == false)
            {
                sid.NamedWpts.ForEach(w =>
                {
                    DisplayRouteMarker(w, overlay, LtDk);
                });
            }
            else
            {
                // In transition-only mode the last fix gets a label. The first fix gets no label
                // and ignores hit tests, and fixes in between get no label. Positions come from
                // IndexOf, so a repeated fix takes the place of its first occurrence. A single fix
                // counts as last and is labelled.
                foreach (Wpt wpt in sid.NamedWpts)
                {
                    if ((sid.NamedWpts.IndexOf(wpt) == (sid.NamedWpts.Count - 1)))
                        DisplayRouteMarker(wpt, overlay, LtDk);
                    else if ((sid.NamedWpts.IndexOf(wpt) == 0))
                        DisplayRouteMarker(wpt, overlay,  LtDk,
                                                false, false, false);
                    else
                        DisplayRouteMarker(wpt, overlay, LtDk,
                                                false);
                }
            }

            DisplayRouteSegment(RtePts, lineColor, overlay, 2); 
        }
        #endregion
       
        #region DisplaySTARs
        /// <summary>
        /// Display all STARs
        /// </summary>
        /// <param name="rwy"></param>
        public void DisplaySTARs(Runway rwy, MapOverlay overlay, string transName = "",
                                bool showOnlyTransitionLabels = false)
        {
            // Unlike DisplaySIDs, an empty STAR list still reaches the zoom call at the end. The
            // colour chosen for each STAR is also saved on the STAR.
            if (rwy == null)
                return;

            int i = -1;
            foreach (STAR star in rwy.STARs)
            {
                i += 1;
                if (i > 18)
                    i = 0;

                star.lineColor = RouteColors[i];

                DisplayFullSTAR(star, star.lineColor, overlay, showOnlyTransitionLabels);
            }
            overlay.ZoomAndCenterOnMarkers();
        }
        /// <summary>
        /// Draws a STAR completely: active runway transition, common route and every enroute
        /// transition.
        /// </summary>
        public void DisplayFullSTAR(STAR star, Color lineColor, MapOverlay overlay, bool showOnlyTransitionLabels = false)
        {
            if (star == null)
                return;
            
            List<GeoPoint> RtePts = new List<GeoPoint>();
            List<Wpt> wpts = new List<Wpt>();

            if (star.ActiveRunwayTransition != null)
            {
                DisplaySTARSegment(star.ActiveRunwayTransition, lineColor, overlay, showOnlyTransitionLabels);
            }

            if (star.CommonRouteSeg != null)
            {
                DisplaySTARSegment(star.CommonRouteSeg, lineColor, overlay, showOnlyTransitionLabels);
            }
            
            foreach (var starSeg in star.EnrouteSegs)
            {
                DisplaySTARSegment(starSeg, lineColor, overlay, showOnlyTransitionLabels);
            }
        }
        /// <summary>
        /// Only the active enroute transition is drawn after the runway and common segments.
        /// </summary>
        public void DisplaySTAR(STAR star, Color lineColor, MapOverlay overlay, bool showOnlyTransitionLabels = false)
        {
            if (star == null)
                return;

            List<GeoPoint> RtePts = new List<GeoPoint>();
            List<Wpt> wpts = new List<Wpt>();

            if (star.ActiveRunwayTransition != null)
            {
                DisplaySTARSegment(star.ActiveRunwayTransition, lineColor, overlay, showOnlyTransitionLabels);
            }

            if (star.CommonRouteSeg != null)
            {
                DisplaySTARSegment(star.CommonRouteSeg, lineColor, overlay, showOnlyTransitionLabels);
            }
            
            if (star.ActiveTransition != null)
            {
                DisplaySTARSegment(star.ActiveTransition, lineColor, overlay, showOnlyTransitionLabels);
            }
        }
        /// <summary>
        /// Display a STAR
        /// </summary>
        /// <param name="star"></param>
        public void DisplaySTARSegment(STARSegment star, Color lineColor, 
                                       MapOverlay overlay, bool showOnlyTransitionLabels = false)
        {
            if (star == null)
                return;

            List<GeoPoint> RtePts = new List<GeoPoint>();
            RtePts.AddRange(star.FullWpts.Select(w => w.Position).ToList ());
            string LtDk = MapProvider.Name.Contains("Satellite") ? "Light" : "Dark";
            if (showOnlyTransitionLabels == false)
            {
                star.NamedWpts.ForEach(w => 
                { 
                    DisplayRouteMarker(w, overlay, LtDk);
                });
            }
            else
            {
                // The first-fix check and the last-fix check below are separate. So the first fix
                // gets a labelled marker and then also an unlabelled one from the else branch. The
                // last fix gets an unlabelled marker that ignores hit tests.
                foreach (var wpt in star.NamedWpts)
                {
                    if (star.NamedWpts.IndexOf(wpt) == 0)
                        DisplayRouteMarker(wpt, overlay, LtDk); 
                    if (star.NamedWpts.IndexOf(wpt) == star.NamedWpts.Count - 1)
                        DisplayRouteMarker(wpt, overlay, LtDk,
                                                        false, false, false);
                    else
                        DisplayRouteMarker(wpt, overlay, LtDk,
                                                        false);
                }
            }

            DisplayRouteSegment(RtePts, lineColor, overlay, 2); 
        }
        #endregion

        #region DisplayRoute
        /// <summary>
        /// Display full route
        /// </summary>
        /// <returns></returns>
        public List<Wpt> DisplayRoute(List<Wpt> Route, MapOverlay overlay, 
                    System.Windows.Media.Color routeColorLite, System.Windows.Media.Color routeColorDark, int lineWidth,
                    ScrollViewer scrollViewer = null)
        {
            List<Wpt> wpts = new List<Wpt>();

            scrollVwr = scrollViewer;
            if (Route == null)
                return wpts;

            if (scrollVwr != null)
                scrollPanel = new StackPanel();

            List<GeoPoint> RtePts = new List<GeoPoint>();
            List<GeoPoint> DirectPts = new List<GeoPoint>();

            if (scrollPanel != null)
                scrollPanel.Children.Clear();

            // Waypoints without a position are skipped entirely. Arc-segment and unnamed waypoints
            // still add a row and a line point but get no marker.
            foreach (Wpt wpt in Route)
            {
                if (wpt.Position != null && !wpt.Position.IsEmpty)
                {
                    if (!string.IsNullOrEmpty(wpt.Identifier) && (wpt.isArcSeg == false))
                    {
                        wpts.Add(wpt);
                        // Text theme: Light on satellite providers, IFR on providers whose name
                        // contains IFR, and Dark otherwise.
                        DisplayRouteMarker(wpt, overlay, MapProvider.Name.Contains("Satellite") ? "Light" : 
                                           MapProvider.Name.Contains("IFR") ? "IFR" : "Dark");
                    }
                    AddRouteWpt(wpt);
                    // DME legs are collected into a separate line, drawn red below. All other legs
                    // go into the main line.
                    if (wpt.ViaType == P2AEnums.RouteVia.DME)
                    {
                        DirectPts.Add(wpt.Position);
                    }
                    else
                        RtePts.Add(wpt.Position);
                }
            }

            // Uses the light route colour when the provider name matches Satellite or IFR, and the
            // dark colour otherwise.
            DisplayRouteSegment(RtePts, 
                    P2ADataLinq.Helper.StringContainsOneOf(MapProvider.Name, new List<string> { "Satellite", "IFR"}) ? routeColorLite : routeColorDark, overlay, 2);
            DisplayRouteSegment(DirectPts, Colors.Red, overlay, 2);

            return wpts;
        }
        #endregion

        #region
        /// <summary>
        /// Draws a SID for one runway. It first runs Init and DisplaySID with no enroute
        /// transition, then repeats Init and DisplaySID once for each enroute transition name.
        /// Nothing is drawn without a SID and a runway name.
        /// </summary>
        public void DisplayFullAppr (SID sid, string RwyName, System.Windows.Media.Color lineColor, MapOverlay overlay, 
                                     bool showOnlyTransitionLabels = false)
        {
            if (sid == null || string.IsNullOrEmpty(RwyName))
                return;

            List<GeoPoint> RtePts = new List<GeoPoint>();
            List<Wpt> wpts = new List<Wpt>();

            // The first draw uses the default label mode. Only the per-transition draws below pass
            // showOnlyTransitionLabels on.
            sid.Init(RwyName, "", false);
            DisplaySID(sid, lineColor, overlay);

            foreach (string trans in sid.EnrouteTransitionNames)
            {
                sid.Init(RwyName, trans, false);
                DisplaySID(sid, lineColor, overlay, showOnlyTransitionLabels);
            }
        }
        #endregion

        #region DisplayAppr
        /// <summary>
        /// Clears the overlay and then draws the approach through all its waypoints. Named fixes
        /// are drawn without hit testing in the full-label mode.
        /// </summary>
        public void DisplayAppr (Approach appr, System.Windows.Media.Color lineColor, MapOverlay overlay,
                                 bool showOnlyTransitionLabels = false)
        {
            if (appr == null)
                return;

            overlay.ClearOverlay();

            List<GeoPoint> RtePts = new List<GeoPoint>();

            foreach (Wpt wpt in appr.FullWpts)
            {
                RtePts.Add (wpt.Position);
            }
            

            string LtDk = MapProvider.Name.Contains("Satellite") ? "Light" : "Dark";
            if (showOnlyTransitionLabels == false)
            {
                appr.NamedWpts.ForEach(w => { DisplayRouteMarker(w, overlay, LtDk, true, false, false); });
            }
            else
            {
                // In transition-only mode the first fix gets a labelled marker. Every fix,
                // including the first, also gets an unlabelled marker that ignores hit tests.
                foreach (Wpt wpt in appr.NamedWpts)
                {
                    if (appr.NamedWpts.First().Identifier == wpt.Identifier)
                        DisplayRouteMarker(wpt, overlay, LtDk);

                    if (appr.NamedWpts.Last().Identifier == wpt.Identifier)
                        DisplayRouteMarker(wpt, overlay, LtDk, false, false, false);
                    else
                        DisplayRouteMarker(wpt, overlay, LtDk, false, false, false);
                }
            }

            DisplayRouteSegment(RtePts, lineColor, overlay, 2);
        }
        #endregion

        #region DisplayApprTransition
        /// <summary>
        /// Draws an approach transition with markers in the line colour. In transition-only mode
        /// only the fix matching the first identifier is labelled.
        /// </summary>
        public void DisplayApprTransition(ApproachTransition trans, Color lineColor,
                        MapOverlay overlay, bool showOnlyTransitionLabels = false, int lineWidth = 2)
        {
            if (trans == null)
                return;

            List<GeoPoint> RtePts = new List<GeoPoint>();
            RtePts.AddRange(trans.FullWpts.Select(w => w.Position).ToList());

            if (showOnlyTransitionLabels == false)
            {
                trans.NamedWpts.ForEach(w => { DisplayRouteMarker(w, overlay, lineColor); });
            }
            else
            {
                foreach (Wpt wpt in trans.NamedWpts)
                {
                    if (trans.NamedWpts.First().Identifier == wpt.Identifier)
                        DisplayRouteMarker(wpt, overlay, lineColor);
                    else
                        DisplayRouteMarker(wpt, overlay, lineColor,
                                                        false);
                }
            }

            DisplayRouteSegment(RtePts, lineColor, overlay, lineWidth);
        }
        #endregion
        #region
        /// <summary>
        /// Draws the missed-approach waypoints as a line, with markers and side-list rows for the
        /// named ones.
        /// </summary>
        public void DisplayMissedApproach (Approach Appr, Color MARteColor,
                        MapOverlay overlay)
        {
            // Needs the missed-approach start index to be at most two below the leg count. With 5
            // legs an index of 3 draws, while 4 returns without drawing.
            if (Appr == null || Appr.Legs.Count == 0 || Appr.MissedApproachStartIndex > Appr.Legs.Count - 2)
                return;

            List<GeoPoint> MissedRtePts = new List<GeoPoint>();

            for (int i = 0; i < Appr.MAWpts.Count; i++)
            {
                Wpt wpt = Appr.MAWpts [i];
                if (wpt.Position != null && !wpt.Position.IsEmpty)
                {
                    if (i >= 0 && !String.IsNullOrEmpty(wpt.Identifier))
                    {
                        DisplayRouteMarker(wpt, overlay, MapProvider.Name.Contains("Satellite") ? "Light" : "Dark");
                        AddRouteWpt(wpt);
                    }
                    MissedRtePts.Add(wpt.Position);
                }
            }

            DisplayRouteSegment(MissedRtePts, MARteColor, overlay, 2);
        }

        #endregion


        #region DisplayApproach
        /// <summary>
        /// Rebuilds the whole approach display on a cleared overlay: every transition, the final
        /// approach legs at width 4, the active transition on top, and optionally the missed
        /// approach. It returns the named waypoints of the approach and missed legs.
        /// </summary>
        public List<Wpt> DisplayApproach(Approach approach, Color activeColor, Color inactiveColor, Color missedApprColor,
                                         MapOverlay overlay, bool showTransitions = true, ScrollViewer scrollViewer = null,
                                         bool displayMA = true)
        {
            List<Wpt> wpts = new List<Wpt>();

            scrollVwr = scrollViewer;
            if (approach == null)
                return wpts;
            
            if (scrollVwr != null)
                scrollPanel = new StackPanel();

            Airport FaArpt = DataMgr.GetAirport(approach.AirportId);

            // The missed legs start one leg before the missed-approach index, so the last approach
            // leg is shared. With 10 legs and an index of 7, Legs holds 0-6 and MALegs holds 6-9.
            // When the index is not below the leg count, both lists are empty.
            List<TERPLeg> MALegs = (approach.MissedApproachStartIndex < approach.Legs.Count) ? approach.Legs.GetRange((int)approach.MissedApproachStartIndex - 1, approach.Legs.Count - (int)approach.MissedApproachStartIndex + 1) :
                new List<TERPLeg>();
            List<TERPLeg> Legs = (approach.MissedApproachStartIndex < approach.Legs.Count) ? approach.Legs.GetRange(0, (int)approach.MissedApproachStartIndex) :
                new List<TERPLeg>();

            List<Wpt> tempWpts = new List<Wpt>();
            List<GeoPoint> RtePts = new List<GeoPoint>();
            if (scrollPanel != null)
                scrollPanel.Children.Clear();

            overlay.ClearOverlay();

            if (approach.Transitions.Count > 0)
            {
                // The active transition is drawn in activeColor at width 4 and the others in
                // inactiveColor at width 2. It is drawn again after the approach line so it sits
                // on top.
                foreach (ApproachTransition trans in approach.Transitions)
                {
                    DisplayApprTransition(trans, approach.ActiveTransitionName == trans.Name ? activeColor : inactiveColor, overlay,
                                          showOnlyTransitionLabels:false, 
                                          lineWidth: approach.ActiveTransitionName == trans.Name ? 4 : 2);

                    if (trans.FullWpts.Count > 0)
                        tempWpts.AddRange(trans.FullWpts);
                }
                // Transition waypoints are only drawn here and are not passed on. This clear
                // leaves tempWpts holding only approach and missed-approach waypoints.
                tempWpts.Clear();
            }

            GeoPoint lastFixPos = null;
            if (RtePts.Count > 0)
            {
                lastFixPos = RtePts.Last();
            }
            RtePts.Clear();
            if (lastFixPos != null)
            {
                RtePts.Add(lastFixPos);
            }

            if (Legs.Count > 0)
            {
                // Builds waypoints from the approach legs for the airport found above. When there
                // are no legs to use (for example, the index is at or past the end), the
                // approach's stored FullWpts are used instead.
                using (ProcedureRoute procRoute = new ProcedureRoute())
                {
                    tempWpts.AddRange(procRoute.BuildProcedureRoute(Legs, FaArpt, P2AEnums.WptOwnerType.Approach));
                }
            }
            else if (approach.FullWpts != null)
            {
                tempWpts.AddRange(approach.FullWpts);
            }

            // Every waypoint is claimed by this approach. Non-arc legs are turned into direct
            // legs, while arc legs keep their via type.
            foreach (Wpt wpt in tempWpts)
            {
                wpt.Owner = approach;
                wpt.OwnerType = P2AEnums.WptOwnerType.Approach;
                if (wpt.isArcSeg == false)
                {
                    wpt.ViaType = P2AEnums.RouteVia.Direct;
                }
                if (wpt.Position != null && !wpt.Position.IsEmpty)
                {
                    if (!string.IsNullOrEmpty(wpt.Identifier))
                    {
                        wpts.Add(wpt);

                        // The final fix is found by identifier. It is labelled but ignores hit
                        // tests, so it does not take clicks meant for what lies beneath it.
                        if (tempWpts.Last().Identifier == wpt.Identifier)
                        {
                            DisplayRouteMarker(wpt, overlay, MapProvider.Name.Contains("Satellite") ? "Light" : "Dark",
                                showLabel:true, showAlt:false,
                                EnableHitTest:false);
                        }
                        else
                        {
                            DisplayRouteMarker(wpt, overlay, MapProvider.Name.Contains("Satellite") ? "Light" : "Dark");
                        }
                    }
                    // Every positioned waypoint gets a side-list row here. In the missed-approach
                    // loop below only named waypoints get one.
                    AddRouteWpt(wpt);
                    RtePts.Add(wpt.Position);
                }
            }

            DisplayRouteSegment(RtePts, activeColor, overlay, 4);

            if (approach.ActiveTransition != null)
            {
                DisplayApprTransition(approach.ActiveTransition, activeColor, overlay, 
                            showOnlyTransitionLabels:false, lineWidth:4);
            }

            // The missed approach is drawn only when there are missed legs and displayMA is true.
            // Its waypoints are forced to direct legs, arc segments included, and drawn at width 2
            // in missedApprColor.
            if (MALegs.Count > 0 && displayMA == true)
            {
                RtePts.Clear();
                tempWpts.Clear();

                using (ProcedureRoute procRoute = new ProcedureRoute())
                {
                    tempWpts.AddRange(procRoute.BuildProcedureRoute(MALegs, FaArpt, P2AEnums.WptOwnerType.Approach));
                }
                foreach (Wpt wpt in tempWpts)
                {
                    wpt.Owner = approach;
                    wpt.OwnerType = P2AEnums.WptOwnerType.Approach;
                    wpt.ViaType = P2AEnums.RouteVia.Direct;
                    if (wpt.Position != null && !wpt.Position.IsEmpty)
                    {
                        if (!String.IsNullOrEmpty(wpt.Identifier))
                        {
                            wpts.Add(wpt);
                            if (tempWpts.Last().Identifier == wpt.Identifier)
                            {
                                DisplayRouteMarker(wpt, overlay, MapProvider.Name.Contains("Satellite") ? "Light" : "Dark", 
                                            showLabel:true, showAlt:false, 
                                            EnableHitTest:false);
                            }
                            else
                            {
                                DisplayRouteMarker(wpt, overlay, MapProvider.Name.Contains("Satellite") ? "Light" : "Dark");
                            }
                            AddRouteWpt(wpt);
                        }
                        RtePts.Add(wpt.Position);
                    }
                }

                DisplayRouteSegment(RtePts, missedApprColor, overlay, 2);
            }
            return wpts;
        }
        #endregion

        #region Clear Map Procedure
        /// <summary>
        /// Clears SID, STAR or Approach, and their associated labels and icons displayed by the above functions
        /// </summary>
        public void ClearMapProcedure (MapOverlay overlay)
        {
            overlay.ClearOverlay();
        }
        #endregion

        #region Airspace
        /// <summary>
        /// Display airport airspace, which is generally limited vertically and laterally to a 5 nm radius 1500 foot height above airport
        /// </summary>
        /// <param name="apt"></param>
        public void ShowAirportAirspace (Airport apt, MapOverlay overlay, System.Windows.Shapes.Path path)
        {
            if (apt != null)
            {
                foreach (var airspace in apt.Airspaces)
                {
                    if (airspace.DisplayBoundary.Count > 0)
                    {
                        // DisplayBoundarySegment removes empty points from DisplayBoundary itself,
                        // so the airspace data is changed too.
                        DisplayBoundarySegment(airspace.DisplayBoundary, path, overlay);
                    }
                }

                if (apt.Airspaces.Any(x => x.Type == 4) == true)
                {
                    List<PointLatLng> rtePts = new List<PointLatLng>();
                    var pt = apt.Position;
                    // The ring is an arc around the airport at 30 NM, from the point on radial 360
                    // to the point on radial 359. It is drawn without hover events and tagged with
                    // a new, empty BoundaryPoint.
                    var ringCenterFix = Geo.GetLatLonOfRadialDistanceNM(pt, 360, 30);

                    var pt2 = Geo.GetLatLonOfRadialDistanceNM(pt, 359, 30);
                    var arcPts = Geo.GetDMEArcRoute(pt, ringCenterFix, pt2, 30, P2AEnums.TurnDirection.Left, 5);

                    BoundaryPoint bdryPt = new BoundaryPoint();

                    System.Windows.Shapes.Path boundPath = new System.Windows.Shapes.Path();
                    boundPath.Stroke = Brushes.Maroon;
                    boundPath.StrokeThickness = 4;

                    foreach (var arcPt in arcPts)
                    {
                        rtePts.Add(arcPt.GMapPos);
                    }

                    DisplayPath(bdryPt, rtePts, overlay, boundPath, false);
                }
            }
        }

        #endregion
        #region Boundary
        /// <summary>
        /// Display the boundary of an airspace
        /// </summary>
        /// <param name="airspace"></param>
        /// <param name="overlay"></param>
        /// <param name="path"></param>
        private void DisplayBoundary(Airspace airspace, MapOverlay overlay, System.Windows.Shapes.Path path, 
                                        bool addMouseEvents = true)
        {
            if (airspace.BoundaryPoints == null || airspace.BoundaryPoints.Count == 0)
                return;

            try
            {
                var BoundaryPts = airspace.BoundaryPoints;
                List<PointLatLng> rtePts = new List<PointLatLng>();

                for (int i = 0; i < BoundaryPts.Count; i++)
                {
                    BoundaryPoint bpt = BoundaryPts[i];
                    rtePts.Clear();

                    switch (bpt.BoundaryVia)
                    {
                        // Codes 1 and 2 draw a straight line to the next point, provided there is
                        // one and it is not empty. On the last point nothing is drawn.
                        case 1:
                        case 2:
                            if (i < BoundaryPts.Count - 1  && !BoundaryPts [i + 1].Position.IsEmpty)
                            {
                                rtePts.Add(bpt.Position.GMapPos);
                                rtePts.Add(BoundaryPts[i + 1].Position.GMapPos);
                                DisplayPath(bpt, rtePts, overlay, path, false);
                            }
                            break;

                        // Codes 11 and 12 close the shape with a straight line back to the first
                        // boundary point.
                        case 11:
                        case 12:
                            rtePts.Add(bpt.Position.GMapPos);
                            rtePts.Add(BoundaryPts[0].Position.GMapPos);
                            DisplayPath(bpt, rtePts, overlay, path, false);
                            break;

                        // Codes 14 and 4 draw a left-turning arc around the point's centre at
                        // ArcDistance. Code 14 ends at the first point. Code 4 ends at the next
                        // point, wrapping to the first after the last.
                        case 14:
                        case 4:
                            GeoPoint latLng = new GeoPoint((double)bpt.CenterPositionLatitude, (double)bpt.CenterPositionLongitude);
                            GeoPoint pos2;
                            if (bpt.BoundaryVia == 14)
                            {
                                pos2 = BoundaryPts[0].Position;
                            }
                            else
                            {
                                // The next index comes from IndexOf, so a BoundaryPoint that
                                // appears more than once is always followed by the point after its
                                // first occurrence.
                                int ipt2 = BoundaryPts.IndexOf (bpt) + 1;
                                if (ipt2 < BoundaryPts.Count)
                                {
                                    pos2 = BoundaryPts[ipt2].Position;
                                }
                                else
                                    pos2 = BoundaryPts[0].Position;
                            }
                            var pos1 = bpt.Position;

                            var arcPts = Geo.GetDMEArcRoute(latLng, pos1, pos2, (double)bpt.ArcDistance, P2AEnums.TurnDirection.Left, 5);
                            foreach (var arcPt in arcPts)
                            {
                                rtePts.Add(arcPt.GMapPos);
                            }
                            DisplayPath(bpt, rtePts, overlay, path, false);
                            break;

                        // Codes 13 and 3 work like 14 and 4 but turn right. Code 13 ends at the
                        // first point, and code 3 ends at the next point, wrapping to the first.
                        case 13:
                        case 3:
                            GeoPoint latLng2 = new GeoPoint((double)bpt.CenterPositionLatitude, (double)bpt.CenterPositionLongitude);
                            GeoPoint pos4;
                            if (bpt.BoundaryVia == 13)
                            {
                                pos4 = BoundaryPts[0].Position;
                            }
                            else
                            {
                                int ipt4 = BoundaryPts.IndexOf(bpt) + 1;
                                if (ipt4 < BoundaryPts.Count)
                                {
                                    pos4 = BoundaryPts[ipt4].Position;
                                }
                                else
                                    pos4 = BoundaryPts[0].Position;
                            }
                            var pos3 = bpt.Position;

                            var arcPts2 = Geo.GetDMEArcRoute(latLng2, pos3, pos4, (double)bpt.ArcDistance, P2AEnums.TurnDirection.Right, 5);
                            foreach (var arcPt in arcPts2)
                            {
                                rtePts.Add(arcPt.GMapPos);
                            }
                            DisplayPath(bpt, rtePts, overlay, path, false);
                            break;

                        // Code 10 draws a circle of radius ArcDistance around the centre, from
                        // radial 360 to radial 359, without referring to any other boundary point.
                        case 10:
                            GeoPoint latLng3 = new GeoPoint((double)bpt.CenterPositionLatitude, (double)bpt.CenterPositionLongitude);
                            var pos6 = Geo.GetLatLonOfRadialDistanceNM(latLng3, 360, (double)bpt.ArcDistance);
                            var pos7 = Geo.GetLatLonOfRadialDistanceNM(latLng3, 359, (double)bpt.ArcDistance);
                            var arcPts3 = Geo.GetDMEArcRoute(latLng3, pos6, pos7, (double)bpt.ArcDistance, P2AEnums.TurnDirection.Right, 5);
                            foreach (var arcPt in arcPts3)
                            {
                                rtePts.Add(arcPt.GMapPos);
                            }

                            DisplayPath(bpt, rtePts, overlay, path, false);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
        /// <summary>
        /// Adds one boundary route drawn with a copy of the template Path's stroke. The
        /// BoundaryPoint is set as the Tag on both the Path and the route, so the hover handler can
        /// read it from the sender.
        /// </summary>
        private void DisplayPath(BoundaryPoint pt, List<PointLatLng> rtePts, MapOverlay overlay, System.Windows.Shapes.Path path, bool addMouseEvents = true)
        {
            System.Windows.Shapes.Path dispPath = new System.Windows.Shapes.Path();
            dispPath.Stroke = path.Stroke;
            dispPath.StrokeThickness = path.StrokeThickness;
            dispPath.StrokeDashArray = path.StrokeDashArray;
            if (addMouseEvents == true)
            {
                dispPath.MouseEnter += onBoundaryLineEnter;
                dispPath.MouseLeave += onBoundaryLineLeave;
            }

            GMapRoute BoundarySeg = new GMapRoute(rtePts);
            BoundarySeg.Shape = dispPath;
            dispPath.Tag = pt;
            BoundarySeg.Tag = pt;
            overlay.AddRoute(BoundarySeg, false);
        }
        private void onBoundaryLineEnter(object sender, MouseEventArgs e)
        {
            System.Windows.Shapes.Path pth = (System.Windows.Shapes.Path)sender;

            // Only a Tag whose exact type is BoundaryPoint shows a tip. The marker is placed at
            // the pointer's map position and shows the point's Id, pushed right by leading spaces.
            // It goes on overlayApt, which DisplayAirports must already have set.
            if (pth.Tag.GetType() == typeof(BoundaryPoint))
            {
                Point p = e.GetPosition(this);
                PointLatLng latlng = FromLocalToLatLng((int)p.X, (int)p.Y);
                bdryTip = new GMapMarker(latlng);
                
                bdryTip.Tag = pth;

                ImageLabelMarker shape = new ImageLabelMarker(bdryTip, null);
                shape.Text = "             " + ((BoundaryPoint)pth.Tag).Id.ToString();
                shape.Foreground = Brushes.Black;
                shape.ImageSize = new Size(2, 2);
                
                bdryTip.Shape = shape;
                overlayApt.AddMarker(bdryTip);
            }
        }

        /// <summary>
        /// Removes the most recent tip stored in bdryTip. Nothing is removed if DisplayAirports has
        /// never set overlayApt.
        /// </summary>
        private void onBoundaryLineLeave(object sender, MouseEventArgs e)
        {
            if (overlayApt != null)
                overlayApt.RemoveMarker(bdryTip);
        }
        #endregion


        #region DisplayAirport
        /// <summary>
        /// Adds a single 24x24 airport marker with an ICAO label, a tooltip, and click and
        /// context-menu forwarding. Display types not listed get an empty image name.
        /// </summary>
        public void DisplayAirport(Airport apt, MapOverlay overlay, bool EnableHitTest = true)
        {
            if (apt == null)
                return;

            string imageName = "";
            switch (apt.DisplayType)
            {
                case P2AEnums.AptDisplayType.Class_B_C_or_D:
                    imageName = "AirportMultiLongRWBlueWhite2.png";
                    break;

                case P2AEnums.AptDisplayType.Class_E:
                    imageName = "AirportVFRMultiRWPinkWhite.png";
                    break;

                case P2AEnums.AptDisplayType.Class_G:
                    imageName = "AirportVFRMultiRWBlueWhite2.png";
                    break;

                case P2AEnums.AptDisplayType.Heliport:
                    imageName = "AirportVFRSingleRWMagenta2White.png";
                    break;
            }

            GMapMarker mrkr = new GMapMarker(apt.Position.GMapPos);
            ImageLabelMarker mrk = new ImageLabelMarker(mrkr, imageName);
            mrk.Text = apt.IcaoCode;
            mrk.TextFontSize = 10;
            mrk.ToolTip = apt.IcaoCode + ": " + apt.Name;
            mrk.Tag = apt;
            mrk.ImageSize = new Size(24, 24);
            mrk.marker_MouseClick += this.onMarker_MouseClicked;
            mrk.OnContextMenu_Clicked += this.onMarkerContextMenu_Clicked;
            mrk.IsHitTestVisible = EnableHitTest;
            mrkr.Tag = apt;
            mrkr.Shape = mrk;
            overlay.AddMarker(mrkr);
        }

        /// <summary>
        /// Needs overlayApt, so DisplayAirports must have run first. It clears every marker on that
        /// overlay, not only airport markers.
        /// </summary>
        public void ClearDisplayedAirports()
        {
            DisplayedAirports.Clear();
            overlayApt.ClearMarkers();
        }

        /// <summary>
        /// Every airport in one call uses the same image, chosen from aptDisplayType rather than
        /// from each airport's own type. The overlay is saved for ClearDisplayedAirports and the
        /// boundary tips.
        /// </summary>
        public void DisplayAirports(List<Airport> Airports, P2AEnums.AptDisplayType aptDisplayType, MapOverlay overlay)
        {
            overlayApt = overlay;

            string imageName = "";
            switch (aptDisplayType)
            {
                case P2AEnums.AptDisplayType.Class_B_C_or_D:
                    imageName = "AirportMultiLongRWBlueWhite2.png";
                    break;
                
                case P2AEnums.AptDisplayType.Class_E:
                    imageName = "AirportVFRMultiRWPinkWhite.png";
                    break;
                
                case P2AEnums.AptDisplayType.Class_G:
                    imageName = "AirportVFRMultiRWBlueWhite2.png";
                    break;
                
                case P2AEnums.AptDisplayType.Heliport:
                    imageName = "AirportVFRSingleRWMagenta2White.png";
                    break;
            }

            foreach (Airport apt in Airports)
            {
                GMapMarker mrkr = new GMapMarker(apt.Position.GMapPos);
                ImageLabelMarker mrk = new ImageLabelMarker(mrkr, imageName);
                mrk.Text = apt.IcaoCode;
                mrk.TextFontSize = 8;
                mrk.ToolTip = apt.IcaoCode + ": " + apt.Name;
                mrk.Tag = apt;
                mrk.ImageSize = new Size(16, 16);
                mrk.marker_MouseClick += this.onMarker_MouseClicked;
                mrk.OnContextMenu_Clicked += this.onMarkerContextMenu_Clicked;
                mrk.MouseDown += this.onMarker_MouseDown;
                mrkr.Shape = mrk;
                overlay.AddMarker(mrkr);
                DisplayedAirports.Add(apt);
            }
        }
        #endregion

        #region DisplayVORs
        /// <summary>
        /// Mode 1 draws a 24x24 VORTAC outline. Mode 2 draws a 64x64 compass rose rotated by the
        /// station's magnetic variation. Any other mode returns without drawing.
        /// </summary>
        public void DisplayVORs(List<VOR> VORs, int VORDisplayMode, MapOverlay overlay)
        {
            string imageName;
            if (VORDisplayMode == 1)
            {
                imageName = "VORTACOutline321.png";
            }
            else if (VORDisplayMode == 2)
            {
                imageName = "VORwithCompassRose64.png";
            }
            else
                return;

            foreach (VOR vor in VORs)
            {
                GMapMarker mrkr = new GMapMarker(vor.Position.GMapPos);
                ImageLabelMarker mrk = new ImageLabelMarker(mrkr, imageName);
                mrk.Tag = vor;
                mrkr.Shape = mrk;
                mrk.Text = vor.Identifier;
                mrk.TextFontSize = 8;
                mrk.ToolTip = vor.Identifier + ": " + vor.Name;
                mrk.marker_MouseClick += this.onMarker_MouseClicked;
                mrk.OnContextMenu_Clicked += this.onMarkerContextMenu_Clicked;
                mrk.MouseDown += this.onMarker_MouseDown;
                if (VORDisplayMode == 2)
                {
                    mrk.Heading = (uint)vor.MagVar;
                    mrk.ImageSize = new Size(64, 64);
                }
                else
                {
                    mrk.ImageSize = new Size(24, 24);
                }
                overlay.AddMarker(mrkr);
            }
        }
        #endregion

        #region DisplayNDBs
        /// <summary>
        /// Adds 32x32 NDB markers with identifier labels and click, context-menu and mouse-down
        /// forwarding.
        /// </summary>
        public void DisplayNDBs(List<NDB> NDBs, MapOverlay overlay)
        {
            string imageName = "NDBBlue32New.png";

            foreach (NDB ndb in NDBs)
            {
                GMapMarker mrkr = new GMapMarker(ndb.Position.GMapPos);
                ImageLabelMarker mrk = new ImageLabelMarker(mrkr, imageName);
                mrk.Tag = ndb;
                mrkr.Shape = mrk;
                mrk.Text = ndb.Identifier;
                mrk.TextFontSize = 8;
                mrk.ToolTip = ndb.Identifier + ": " + ndb.Name;
                mrk.marker_MouseClick += this.onMarker_MouseClicked;
                mrk.OnContextMenu_Clicked += this.onMarkerContextMenu_Clicked;
                mrk.MouseDown += this.onMarker_MouseDown;
                mrk.ImageSize = new Size(32, 32);
                overlay.AddMarker(mrkr);
            }
        }
        #endregion

        #region DisplayWpts
        /// <summary>
        /// Adds 16x16 waypoint markers with identifier labels. Only clicks are forwarded; there is
        /// no context-menu or mouse-down handler.
        /// </summary>
        public void DisplayWpts(List<Wpt> Wpts, MapOverlay overlay)
        {
            string imageName = "UpArrow16TransLtBlue1.gif";

            foreach (Wpt wpt in Wpts)
            {
                GMapMarker mrkr = new GMapMarker(wpt.Position.GMapPos);
                ImageLabelMarker mrk = new ImageLabelMarker(mrkr, imageName);
                mrk.Tag = wpt;
                mrkr.Shape = mrk;
                mrk.Text = wpt.Identifier;
                mrk.TextFontSize = 8;
                mrk.ToolTip = wpt.Identifier + ": " + wpt.Name;
                mrk.marker_MouseClick += this.onMarker_MouseClicked;
                mrk.ImageSize = new Size(16, 16);
                overlay.AddMarker(mrkr);
            }
        }
        #endregion

        #region DisplayNavFixes
        /// <summary>
        /// When showIdent is false a different arrow image is used and the label is blank, but the
        /// tooltip still shows the identifier.
        /// </summary>
        public void DisplayNavFixes(List<NavFix> NavFixes, MapOverlay overlay, bool showIdent = true)
        {
            string imageName = "UpArrow16TransLtBlue1.gif";
            if (showIdent == false)
                imageName = "UpArrow16Trans.gif";

            foreach (NavFix navFix in NavFixes)
            {
                GMapMarker mrkr = new GMapMarker(navFix.Position.GMapPos);
                ImageLabelMarker mrk = new ImageLabelMarker(mrkr, imageName);
                mrk.Tag = navFix;
                mrkr.Shape = mrk;
                if (showIdent == true)
                {
                    mrk.Text = navFix.Identifier;
                    mrk.TextFontSize = 8;
                }
                else
                {
                    mrk.Text = "";
                }
                mrk.ToolTip = navFix.Identifier;
                mrk.marker_MouseClick += this.onMarker_MouseClicked;
                mrk.OnContextMenu_Clicked += this.onMarkerContextMenu_Clicked;
                mrk.MouseDown += this.onMarker_MouseDown;
                mrk.ImageSize = new Size(16, 16);
                overlay.AddMarker(mrkr);
            }
        }
        #endregion

        #region Marker Events

        #region OnMarker Delegates
        // Mouse Down, Up and Click
        public delegate void MarkerMouseButtonHandler(object sender, MouseButtonEventArgs e);
        public event MarkerMouseButtonHandler OnMarker_MouseDown;
        public event MarkerMouseButtonHandler OnMarker_MouseUp;
        public event MarkerMouseButtonHandler OnMarker_MouseClicked;

        // Mouse Move, enter, leave
        public delegate void MarkerMouseEventHandler(object sender, MouseEventArgs e);
        public event MarkerMouseEventHandler OnMarker_MouseEntered;
        public event MarkerMouseEventHandler OnMarker_MouseLeave;
        public event MarkerMouseEventHandler OnMarker_MouseMove;

        // Context Menu
        public delegate void MarkerContextMenuEventHandler(object sender, RoutedEventArgs e);
        public event MarkerContextMenuEventHandler OnMarkerContextMenu_Clicked;
        #endregion

        /// <summary>
        /// Each private handler below passes the original sender and arguments straight to its
        /// public event, if anyone has subscribed. Subscribers therefore receive the marker shape
        /// or list row and can read its Tag.
        /// </summary>
        private void onMarkerContextMenu_Clicked(object sender, RoutedEventArgs e)
        {
            if (OnMarkerContextMenu_Clicked != null)
            {
                OnMarkerContextMenu_Clicked(sender, e);
            }
        }

        private void onMarker_MouseClicked (object sender, MouseButtonEventArgs e)
        {
            if (OnMarker_MouseClicked != null)
            {
                OnMarker_MouseClicked(sender, e);
            }
        }

        private void onMarker_MouseEntered(object sender, MouseEventArgs e)
        {
            if (OnMarker_MouseEntered != null)
            {
                OnMarker_MouseEntered(sender, e);
            }
        }
        private void onMarker_MouseLeave(object sender, MouseEventArgs e)
        {
            if (OnMarker_MouseLeave != null)
            {
                OnMarker_MouseLeave(sender, e);
            }
        }
        private void onMarker_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (OnMarker_MouseUp != null)
            {
                OnMarker_MouseUp(sender, e);
            }
        }
        private void onMarker_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void onMarker_MouseMove(object sender, MouseEventArgs e)
        {
            if (OnMarker_MouseMove != null)
            {
                OnMarker_MouseMove(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Moves the centre to (0,0), waits 100 ms, then moves it back so the control redraws its
        /// markers and routes. The wait blocks the calling thread.
        /// </summary>
        public void Refresh()
        {
            var cp = CenterPosition;
            CenterPosition = new PointLatLng(0, 0);
            Task.Delay(100).GetAwaiter().GetResult();
            CenterPosition = cp;
        }

        /// <summary>
        /// Moves a dragged taxi-point marker to pos and reshapes every route tagged with one of its
        /// TaxiPaths. Markers whose Tag is not exactly a TaxiPoint are ignored.
        /// </summary>
        public void RefreshTaxiPointMarker (ImageMarker mkr, PointLatLng pos, MapOverlay overlay)
        {
            if (mkr.Tag.GetType() != typeof(TaxiPoint))
                return;

            TaxiPoint pnt = mkr.Tag as TaxiPoint;

            var oldPos = mkr.mapMarker.Position;
            mkr.mapMarker.Position = pos;

            // Casts every route's Tag to TaxiPath, so this expects the overlay to hold only
            // taxi-path routes.
            var rtes = overlay.Routes.Where(r => pnt.TaxiPaths.Any(p => p.Id == ((TaxiPath)r.Tag).Id)).ToList();
            // Keep only the points that appear in every matched route, which is the dragged
            // point's old location where the paths meet. For paths A-X and X-B the shared point is
            // X, and after the loop below they become A,pos and B,pos. With a single matched route
            // only the marker's previous position is replaced.
            var pnts = rtes.SelectMany(r => r.Points, (r, p) => new { route = r, point = p }).Where(
                a => rtes.All(rte => rte.Points.Contains(a.point)
                ) && (rtes.Count > 1 || a.point == oldPos)).Select(a => a.point).Distinct().ToList();
            foreach(GMapRoute rte in rtes)
            {
                // The shared point is removed and the new position is added at the end of each
                // route, so the moved point always becomes the last point of every matched route.
                rte.Points.RemoveAll(p => pnts.Contains(p));
                rte.Points.Add(pos);
            }

            Refresh();
        }

        #region OnMap Click
        private void OnMap_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.downPt = e.GetPosition(this);
        }
        
        private void OnMap_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Point pt = e.GetPosition(this);
            // A click is reported only if the pointer moved strictly less than the system drag
            // distance on both axes. With a 4-pixel threshold, a 3-pixel move counts as a click
            // and a 4-pixel move does not.
            if (Math.Abs(this.downPt.X - pt.X) < SystemParameters.MinimumHorizontalDragDistance)
            {
                if (Math.Abs(this.downPt.Y - pt.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    if (OnMap_MouseClick != null)
                    {
                        this.OnMap_MouseClick(sender, e);
                    }
                }
            }
        }

        #endregion

    }
}
