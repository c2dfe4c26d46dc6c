/*
 * Turns one airspace record, mapped by LinqToDB to the Airspaces table, into shapes for map
 * display, drawing and hit testing. Its controllers and boundary points are loaded lazily through
 * DataMgr using Id and IsFromBaseDB and then cached, so both should be set before either is first
 * read. Each boundary point's BoundaryVia code chooses a plain vertex, an arc sampled by
 * Geo.GetDMEArcRoute to the next or first point, or a whole circle. localPath, DisplayBoundary and
 * drawingPolygon each walk the list this way, producing WPF points, GMap coordinates and PointF
 * lists. Polygon, GraphicsPath and HitPath build on drawingPolygon, and IncludesPt tests a point
 * against HitPath.
 */
using GMap.NET;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using P2ADataLinq.P2AEnums;
using System.Windows.Media;
using System.Windows;
using PointF = System.Drawing.PointF;
using Point = System.Windows.Point;
using Brushes = System.Windows.Media.Brushes;

namespace P2ADataLinq.DataModel
{
    [Table(Name = "Airspaces")]
    public partial class Airspace
    {
        /// <summary>
        /// The constructor sets nothing beyond the field initializers; all geometry is built on the
        /// first read of the matching property.
        /// </summary>
        public Airspace()
        {

        }
        /// <summary>
        /// Tells DataMgr which store to read controllers and boundary points from. Both loaders
        /// receive it, and their results are cached, so changing it after the first read of
        /// Controllers or BoundingPoints does not reload either list.
        /// </summary>
        private bool _isFromBaseDB = false;
        public bool IsFromBaseDB
        {
            get
            {
                return _isFromBaseDB;
            }
            set
            {
                _isFromBaseDB = value;
            }
        }

        /// <summary>
        /// Null means not loaded yet; the getter fills it once and keeps that list, including any
        /// frequency it overwrote.
        /// </summary>
        private List<ATCController> _controllers = null;
        public List<ATCController> Controllers
        {
            get
            {
                // Loaded only on the first read; later reads return the same list even if DataMgr
                // or the user aircraft changes afterwards.
                if(_controllers==null)
                {
                    _controllers = DataMgr.GetAirspaceControllers(Id, IsFromBaseDB);
                    // The nested checks let the frequency override run only when a user aircraft
                    // with a profile exists and that profile has MilitaryComs set.
                    if(DataMgr.userAcft!=null)
                    {
                        if(DataMgr.userAcft.acftProfile!=null)
                        {
                            if(DataMgr.userAcft.acftProfile.MilitaryComs)
                            {
                                if(_controllers.Count > 0)
                                {
                                    // Among all DataMgr.ATCControllers with FreqType Military and
                                    // type 10, picks the one whose Position is nearest to the
                                    // first controller of this airspace; FirstOrDefault gives null
                                    // when none match, and then nothing changes.
                                    var controller = DataMgr.ATCControllers.Where(c => c.FreqType == ComFreqType.Military &&
                                    c.type == 10).OrderBy(c => c.Position.DistanceTo(_controllers.First().Position)).FirstOrDefault();
                                    if (controller != null)
                                    {
                                        // Only the first controller's Frequency is replaced; the
                                        // other controllers keep what the loader returned.
                                        _controllers.First().Frequency = controller.Frequency;
                                    }
                                }
                            }
                        }
                    }
                }
                return _controllers;
            }
        }
        /// <summary>
        /// Cached result of DataMgr.GetAirspaceBounds. localPath, DisplayBoundary, drawingPolygon
        /// and CenterPoint all read it, so their output follows the order of this list.
        /// </summary>
        private List<BoundaryPoint> _boundingPoints;
        public List<BoundaryPoint> BoundingPoints
        {
            get
            {
                // A null result from the loader is not cached, so the next read calls the loader
                // again.
                if(_boundingPoints==null)
                {
                    _boundingPoints = DataMgr.GetAirspaceBounds(Id, IsFromBaseDB);
                }
                return _boundingPoints;
            }
        }
        /// <summary>
        /// Shared cache for Polygon and drawingPolygon. It starts as an empty list rather than
        /// null, and an empty list counts as not built, so an airspace with no usable points
        /// rebuilds it on every read.
        /// </summary>
        private List<PointF> _polygon = new List<PointF>();
        
        public List<PointF> Polygon
        {
            get
            {
                // drawingPolygon fills _polygon itself and returns it, so this assignment stores
                // the same list back.
                if (_polygon == null || _polygon.Count == 0)
                {
                    _polygon = drawingPolygon;


                }
                return _polygon;
            }
        }
        /// <summary>
        /// Holds the shape returned by Path. CreatePath also writes this field, so whichever
        /// CreatePath call ran last decides what Path returns.
        /// </summary>
        private Path _path = null;
        public Path Path
        {
            get
            {
                // Built from localPath on first read, without blur.
                if(_path==null)
                {
                    _path = CreatePath(localPath);
                }
                return _path;
            }
        }
        /// <summary>
        /// Creates a path from a localPath
        /// </summary>
        public Path CreatePath(List<Point> localPath, bool addBlurEffect = false)
        {
            // The geometry context has to be closed, here by the using block, before the
            // StreamGeometry is used.
            var streamGeometry = new StreamGeometry();
            using (StreamGeometryContext ctx = streamGeometry.Open())
            {
                // The figure start is the first collected point and PolyLineTo adds it again; an
                // empty list leaves the geometry empty; the figure is neither filled nor closed.
                if (localPath.Count > 0)
                {
                    ctx.BeginFigure(localPath[0], false, false);
                    // Every segment is stroked and joined smoothly.
                    ctx.PolyLineTo(localPath, true, true);
                }
            }
            // Freezing makes the geometry read-only, which lets WPF skip change tracking and share
            // it across threads.
            streamGeometry.Freeze();

            // A fresh shape is made on each call and replaces the cached _path.
            _path = new Path();
            _path.Data = streamGeometry;

            // Add blur effect if requested
            if (addBlurEffect)
            {
                _path.Effect = new BlurEffect()
                {
                    KernelType = KernelType.Gaussian,
                    Radius = 3.0,
                    RenderingBias = RenderingBias.Performance //less expensive, bit shorter rendering time
                };
            }

            // Fixed style: a black stroke 2 units wide with round joins and square caps. No Fill
            // is set and the figure is unfilled, so only the outline draws.
            _path.Stroke = Brushes.Black;
            _path.StrokeThickness = 2;
            _path.StrokeLineJoin = PenLineJoin.Round;
            _path.StrokeStartLineCap = PenLineCap.Square;
            _path.StrokeEndLineCap = PenLineCap.Square;
            // Hit testing stays on so the shape can receive mouse input.
            _path.IsHitTestVisible = true;
            return _path;
        }
        /// <summary>
        /// Builds the WPF point list for Path from BoundingPoints. The switch works on the code
        /// minus one: codes 1 and 2 are plain vertices, 3 and 4 are arcs to the next point turning
        /// Left and Right, 10 is a full circle, 12 is a closing vertex, and 13 and 14 are arcs back
        /// to the first point. Points with no code or any other code add nothing.
        /// </summary>
        private List<Point> localPath
        {
            get
            {
                var path = new List<Point>();
                // With no boundary points the list stays empty, and CreatePath then makes an empty
                // geometry.
                if (BoundingPoints == null || BoundingPoints.Count == 0) return path;


                var boundaryPoints = BoundingPoints;
                // Center and end of the current arc, shared by every arc case below.
                GeoPoint CenterPt;
                GeoPoint secondpt;

                for (int i = 0; i < boundaryPoints.Count; i++)
                {
                    var boundaryPoint = boundaryPoints[i];
                    // A null BoundaryVia skips the point entirely; in the comparisons below a null
                    // code also compares as false.
                    if (boundaryPoint.BoundaryVia.HasValue)
                    {
                        switch (boundaryPoint.BoundaryVia - 1)
                        {
                            case 0:
                            case 1:

                                // A straight point before an arc (code above 2) is skipped here,
                                // because the arc case emits its own start point; a straight point
                                // after an arc is added here, because the arc drops its end sample.
                                if ((i > 0) && (i < boundaryPoints.Count - 1) && (boundaryPoints[i + 1].BoundaryVia > 2))
                                {
                                    continue;
                                }
                                else if ((i > 0) && (boundaryPoints[i - 1].BoundaryVia > 2))
                                {
                                    path.Add(boundaryPoints[i].ToPoint);
                                }
                                else if ((i < boundaryPoints.Count - 1) && (boundaryPoints[i + 1].BoundaryVia > 2) &&
                                    (boundaryPoints[i + 1].BoundaryVia < 10))
                                {
                                    // Reached only at index 0, because the first test already
                                    // skipped inner points followed by a code above 2. It adds the
                                    // first point and the start of the following arc when that
                                    // arc's code is 3 to 9.
                                    path.Add(boundaryPoints[i].ToPoint);
                                    path.Add(boundaryPoints[i + 1].ToPoint);

                                }
                                else
                                {
                                    // Otherwise it collects a run of plain points, walking on
                                    // while the current code is below 3 and the next code is below
                                    // 10, then adds the point where it stopped. Example: codes
                                    // 1,1,1,4 from index 0 add points 0 to 3.
                                    var j = i;
                                    while ((j < boundaryPoints.Count-1) && (boundaryPoints[j].BoundaryVia < 3) &&
                                        (boundaryPoints[j+1].BoundaryVia<10))
                                    {
                                        path.Add(boundaryPoints[j].ToPoint);
                                        j++;
                                    }
                                    path.Add(boundaryPoints[j].ToPoint);
                                    // Setting i to j - 1 makes the loop's increment resume at j,
                                    // the point that ended the run, which is then handled by its
                                    // own case; in the example above i becomes 2 and the next pass
                                    // handles index 3.
                                    i = j - 1;
                                }
                             
                                break;
                            // Code 3: a Left-turn arc about the center position at ArcDistance,
                            // from this point to the next one, sampled by GetDMEArcRoute with the
                            // argument 5.
                            case 2:
                                CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                // IndexOf returns the first entry equal to this point, which is i
                                // unless the same entry appears earlier. A code-3 point at the end
                                // of the list adds nothing.
                                var nextIndex = boundaryPoints.IndexOf(boundaryPoint) + 1;
                                if (nextIndex >= boundaryPoints.Count) break;
                                secondpt = boundaryPoints[nextIndex].Position;
                                foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, boundaryPoint.Position, secondpt, (double)boundaryPoint.ArcDistance,
                                    TurnDirection.Left, 5))
                                {
                                    path.Add(radPt.ToWinPoint);
                                }
                                path.RemoveAt(path.Count - 1);
                                break;
                            // Code 4: the same arc as code 3 but turning Right.
                            case 3:
                                CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                nextIndex = boundaryPoints.IndexOf(boundaryPoint) + 1;
                                if (nextIndex >= boundaryPoints.Count) break;
                                secondpt = boundaryPoints[nextIndex].Position;
                                foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, boundaryPoint.Position, secondpt, (double)boundaryPoint.ArcDistance,
                                    TurnDirection.Right, 5))
                                {
                                    path.Add(radPt.ToWinPoint);
                                }
                                path.RemoveAt(path.Count - 1);
                                break; ;
                            // Code 10: a whole circle about the center. Start and end lie on
                            // radials 360 and 359 at ArcDistance, one degree apart, with a Right
                            // turn between them. Unlike the other arcs it keeps every sample.
                            case 9:
                                CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                var sPt = Geo.GetLatLonOfRadialDistanceNM(CenterPt, 360d, (double)boundaryPoint.ArcDistance);
                                var tPt = Geo.GetLatLonOfRadialDistanceNM(CenterPt, 359, (double)boundaryPoint.ArcDistance);
                                foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, sPt, tPt, (double)boundaryPoint.ArcDistance,
                                    TurnDirection.Right, 5))
                                {
                                    path.Add(radPt.ToWinPoint);
                                }
                                break; ;
                            // Code 12: adds this point and then the first point, closing the
                            // outline with a repeated vertex.
                            case 11:
                                path.Add(boundaryPoint.ToPoint);
                                path.Add(boundaryPoints[0].ToPoint);
                                break;
                            // Code 13: a Left-turn arc from this point back to the first point
                            // rather than to the next one.
                            case 12:
                                CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                secondpt = boundaryPoints[0].Position;
                                foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, boundaryPoint.Position, secondpt, (double)boundaryPoint.ArcDistance,
                                    TurnDirection.Left, 5))
                                {
                                    path.Add(radPt.ToWinPoint);
                                }
                                // Its last sample is the first point, so it is set to that point
                                // exactly; the figure is closed by this repeated vertex.
                                path[path.Count - 1] = boundaryPoints[0].ToPoint;
                                break; ;
                            // Code 14: as code 13 but turning Right, with the same exact snap of
                            // the last sample onto the first point.
                            case 13:
                                CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                secondpt = boundaryPoints[0].Position;
                                foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, boundaryPoint.Position, secondpt, (double)boundaryPoint.ArcDistance,
                                   TurnDirection.Right, 5))
                                {
                                    path.Add(radPt.ToWinPoint);
                                }
                                path[path.Count - 1] = boundaryPoints[0].ToPoint;
                                break; ;
                        }
                    }
                }

                var wpfPath = new Path();
                wpfPath.IsHitTestVisible = true;
                return path;

            }
        }

      
        /// <summary>
        /// GDI+ path over drawingPolygon, built once and then cached.
        /// </summary>
        private GraphicsPath _graphicsPath = null;
        public GraphicsPath GraphicsPath
        {
            get
            {
                if(_graphicsPath==null)
                {

                    // Point types follow GDI+ path point types: 0 starts the figure and each later
                    // 1 adds a line, so 4 points give {0,1,1,1}. No close flag is set, but
                    // drawingPolygon already repeats its first point.
                    List<byte> ptTypes = new List<byte>() { 0 };
                    for (var c = 1; c < drawingPolygon.Count; c++ ) ptTypes.Add(1);
                    // With no points the single type would not match the point count, so an empty
                    // GraphicsPath is used instead.
                    _graphicsPath = drawingPolygon.Count == 0 ? new GraphicsPath() : new GraphicsPath(drawingPolygon.ToArray(), ptTypes.ToArray());
                }
                return _graphicsPath;
            }
        }
        /// <summary>
        /// GMap coordinates for showing the boundary on a map. The list is built once and cached,
        /// even when it was only partly built.
        /// </summary>
        private List<GMap.NET.PointLatLng> _displayBoundary = null;
        public List<GMap.NET.PointLatLng> DisplayBoundary
        {
            get
            {
                if(_displayBoundary==null)
                {
                    var pts = new List<GMap.NET.PointLatLng>();
                    // With no boundary points an empty list is cached.
                    if (BoundingPoints == null || BoundingPoints.Count == 0)
                    {
                        _displayBoundary = pts;
                    }
                    else
                    {
                        try
                        {
                            var boundaryPoints = BoundingPoints;
                            for (int i = 0; i < boundaryPoints.Count; i++)
                            {
                                var boundaryPoint = boundaryPoints[i];
                                if (boundaryPoint.BoundaryVia.HasValue)
                                {
                                    // The codes here differ from localPath: codes 1, 2, 11 and 12
                                    // add only their own position, and arcs keep all their
                                    // samples. An arc runs from this point to the next point, or
                                    // to the first point when it is the last entry.
                                    switch (boundaryPoint.BoundaryVia - 1)
                                    {
                                        case 0:
                                        case 1:
                                        case 10:
                                        case 11:
                                            // An empty Position adds nothing for a plain vertex.
                                            if (boundaryPoint.Position.IsEmpty) continue;
                                            pts.Add(boundaryPoint.Position.GMapPos);
                                            break;
                                        // Codes 4 and 14 arc Right. Code 14 always ends at the
                                        // first point; code 4 ends at the next point, or at the
                                        // first when it is the last entry.
                                        case 3:
                                        case 13:
                                            GeoPoint CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                            GeoPoint sPt;
                                            if (boundaryPoint.BoundaryVia == 14)
                                            {
                                                sPt = boundaryPoints[0].Position;
                                            }
                                            else
                                            {
                                                int nextIndex = boundaryPoints.IndexOf(boundaryPoint) + 1;
                                                if (nextIndex < boundaryPoints.Count)
                                                {
                                                    sPt = boundaryPoints[nextIndex].Position;
                                                }
                                                else
                                                {
                                                    sPt = boundaryPoints[0].Position;
                                                }
                                            }

                                            var secondpt = boundaryPoint.Position;
                                            foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, secondpt, sPt, (double)boundaryPoint.ArcDistance,
                                                TurnDirection.Right, 5))
                                            {
                                                pts.Add(radPt.GMapPos);
                                            }
                                            break;
                                        // Codes 3 and 13 arc Left, choosing their end point the
                                        // same way as the Right arcs above.
                                        case 2:
                                        case 12:
                                            CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                            if (boundaryPoint.BoundaryVia == 13)
                                            {
                                                sPt = boundaryPoints[0].Position;
                                            }
                                            else
                                            {
                                                var nextIndex = boundaryPoints.IndexOf(boundaryPoint) + 1;
                                                if (nextIndex < boundaryPoints.Count)
                                                {
                                                    sPt = boundaryPoints[nextIndex].Position;
                                                }
                                                else
                                                {
                                                    sPt = boundaryPoints[0].Position;
                                                }
                                            }

                                            secondpt = boundaryPoint.Position;
                                            foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, secondpt, sPt, (double)boundaryPoint.ArcDistance,
                                                TurnDirection.Left, 5))
                                            {
                                                pts.Add(radPt.GMapPos);
                                            }
                                            break;
                                        // Code 10 is the same near-complete circle as in
                                        // localPath.
                                        case 9:
                                            CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                            var Pt1 = Geo.GetLatLonOfRadialDistanceNM(CenterPt, 360d, (double)boundaryPoint.ArcDistance);
                                            var Pt2 = Geo.GetLatLonOfRadialDistanceNM(CenterPt, 359, (double)boundaryPoint.ArcDistance);
                                            foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, Pt1, Pt2, (double)boundaryPoint.ArcDistance,
                                                TurnDirection.Right, 5))
                                            {
                                                pts.Add(radPt.GMapPos);
                                            }
                                            break;
                                        // Any other code adds its own position when that position
                                        // is not empty.
                                        default:
                                            if (!boundaryPoint.Position.IsEmpty) pts.Add(boundaryPoint.Position.GMapPos);
                                            break;
                                    }
                                    // Coded points are finished here; only points with no code
                                    // reach the plain add below.
                                    continue;
                                }

                                // A point with no code adds its position unless that position is
                                // empty.
                                if (boundaryPoint.Position.IsEmpty) continue;
                                pts.Add(boundaryPoint.Position.GMapPos);
                            }

                            // Drops every point, arc samples included, whose latitude or longitude
                            // is exactly 0; a point at (0, 12.5) is removed.
                            pts.RemoveAll(p => p.Lat == 0 || p.Lng == 0);
                            _displayBoundary = pts;
                        }
                        catch (Exception ex)
                        {
                            // On any exception the points collected so far are kept, without the
                            // zero filter, and cached, so the failure is not retried on later
                            // reads.
                            _displayBoundary = pts;

                        }
                    }
                }
                return _displayBoundary;
            }
        }
        /// <summary>
        /// Builds the PointF outline behind Polygon, GraphicsPath and HitPath. It uses the same
        /// code handling as DisplayBoundary, adding each position as its PtF, and closes the list
        /// by repeating the first point. The result lives in _polygon and is returned as is while
        /// it is non-empty.
        /// </summary>
        private List<PointF> drawingPolygon
        {
            get
            {

                if (_polygon == null || _polygon.Count == 0)
                {
                    _polygon = new List<PointF>();

                    for (var c = 0; c < BoundingPoints.Count; c++)
                    {
                        var boundaryPoint = BoundingPoints[c];
                        if (boundaryPoint.BoundaryVia.HasValue)
                        {
                            switch (boundaryPoint.BoundaryVia - 1)
                            {
                                case 0:
                                case 1:
                                    if (boundaryPoint.Position.IsEmpty) continue;
                                    _polygon.Add(boundaryPoint.Position.PtF);
                                    break;
                                case 10:
                                case 11:
                                    if (boundaryPoint.Position.IsEmpty) continue;
                                    _polygon.Add(boundaryPoint.Position.PtF);
                                    break;
                                // Codes 4 and 14 arc Right, choosing their end point as in
                                // DisplayBoundary.
                                case 3:
                                case 13:
                                    GeoPoint CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                    GeoPoint sPt;
                                    if (boundaryPoint.BoundaryVia == 14)
                                    {
                                        sPt = BoundingPoints[0].Position;
                                    }
                                    else
                                    {
                                        var nextIndex = BoundingPoints.IndexOf(boundaryPoint) + 1;
                                        if (nextIndex < BoundingPoints.Count)
                                        {
                                            sPt = BoundingPoints[nextIndex].Position;
                                        }
                                        else
                                        {
                                            sPt = BoundingPoints[0].Position;
                                        }
                                    }
                                    var secondpt = boundaryPoint.Position;
                                    foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, secondpt, sPt, (double)boundaryPoint.ArcDistance,
                                        TurnDirection.Right, 5))
                                    {
                                        _polygon.Add(radPt.PtF);
                                    }
                                    break;
                                // Codes 3 and 13 arc Left, with the same choice of end point.
                                case 2:
                                case 12:
                                    CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                    if (boundaryPoint.BoundaryVia == 13)
                                    {
                                        sPt = BoundingPoints[0].Position;
                                    }
                                    else
                                    {
                                        var nextIndex = BoundingPoints.IndexOf(boundaryPoint) + 1;
                                        if (nextIndex < BoundingPoints.Count)
                                        {
                                            sPt = BoundingPoints[nextIndex].Position;
                                        }
                                        else
                                        {
                                            sPt = BoundingPoints[0].Position;
                                        }
                                    }
                                    secondpt = boundaryPoint.Position;
                                    foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, secondpt, sPt, (double)boundaryPoint.ArcDistance,
                                        TurnDirection.Left, 5))
                                    {
                                        _polygon.Add(radPt.PtF);
                                    }
                                    break;
                                // Code 10 adds the near-complete circle about the center.
                                case 9:
                                    CenterPt = new GeoPoint((double)boundaryPoint.CenterPositionLatitude, (double)boundaryPoint.CenterPositionLongitude);
                                    var sPt1 = Geo.GetLatLonOfRadialDistanceNM(CenterPt, 360d, (double)boundaryPoint.ArcDistance);
                                    var sPt2 = Geo.GetLatLonOfRadialDistanceNM(CenterPt, 359, (double)boundaryPoint.ArcDistance);

                                    foreach (var radPt in Geo.GetDMEArcRoute(CenterPt, sPt1, sPt2, (double)boundaryPoint.ArcDistance,
                                        TurnDirection.Right, 5))
                                    {
                                        _polygon.Add(radPt.PtF);
                                    }
                                    break;
                                default:
                                    if (!boundaryPoint.Position.IsEmpty) _polygon.Add(boundaryPoint.Position.PtF);
                                    break;


                            }
                            // Coded points never reach the raw add below.
                            continue;
                        }
                        // Points with no code are added straight from PositionLatitude and
                        // PositionLongitude, with latitude as X and longitude as Y, and without an
                        // empty check.
                        _polygon.Add(new PointF((float)boundaryPoint.PositionLatitude, (float)boundaryPoint.PositionLongitude));
                    }
                    // Closes the outline by repeating the first entry; 3 vertices become 4
                    // entries, while a single point is left alone.
                    if (_polygon.Count > 1)
                    {
                        _polygon.Add(_polygon.First());
                    }
                }
                return _polygon;
            }
        }
        /// <summary>
        /// Cached centroid. It stays null until the first read or until the internal setter assigns
        /// a value.
        /// </summary>
        private GeoPoint _CenterPoint = null;
        public GeoPoint CenterPoint
        {
            get
            {
                if(_CenterPoint == null)
                {                    
                    var pts = new List<PointF>();
                    foreach (var c in BoundingPoints)
                    {
                        // Skips points whose latitude is null or exactly 0; longitude is not
                        // checked.
                        if (c.PositionLatitude == null) continue;
                        if (c.PositionLatitude == 0.0) continue;
                        // X holds latitude and Y holds longitude, so GeoPoint(Pt.X, Pt.Y) receives
                        // them back in the same order.
                        var pt = new PointF((float)c.PositionLatitude, (float)c.PositionLongitude);
                        pts.Add(pt);
                    }

                    var Pt = Helper.GetCentroid(pts);
                    _CenterPoint = new GeoPoint(Pt.X, Pt.Y);

                }
                return _CenterPoint;
            }
            // Lets code in the same assembly set the center directly. Setting null makes the next
            // read recompute it.
            internal set
            {
                _CenterPoint = value;
            }
        }
      

        /// <summary>
        /// Integer GDI+ polygon used for hit tests. It is rebuilt on every read while it has no
        /// points.
        /// </summary>
        private GraphicsPath _hitPath = null;
        public GraphicsPath HitPath
        {
            get
            {
                if(_hitPath==null || _hitPath.PointCount==0)
                {
                    _hitPath = new GraphicsPath();
                    if (Polygon != null)
                    {
                        // Needs more than 2 entries. Because drawingPolygon repeats its first
                        // point, one vertex gives 1 entry and two vertices give 3.
                        if (Polygon.Count > 2)
                        {
                            var pts = new List<System.Drawing.Point>();
                            // Coordinates are scaled by 1000 and truncated to int, so 51.4775
                            // becomes 51477, a grid of about a thousandth of a degree.
                            Polygon.ForEach(p => pts.Add(new System.Drawing.Point((int)(p.X * 1000), (int)(p.Y * 1000))));
                            _hitPath.AddPolygon(pts.ToArray());
                        }
                    }
                }
                return _hitPath;
            }
        }
        /// <summary>
        /// Takes latitude as X and longitude as Y, like Polygon, and scales and truncates in the
        /// same way so both share one grid. For example, (51.4775, -0.4614) becomes (51477, -461)
        /// because the int cast truncates toward zero. IsVisible uses the path's fill mode, which
        /// is Alternate unless it is changed.
        /// </summary>
        public bool IncludesPt(PointF Pt)
        {
            var pt = new System.Drawing.Point((int)(Pt.X * 1000), (int)(Pt.Y * 1000));
            return HitPath.IsVisible(pt);
        }

        #region Public Properties

        /// <summary>
        /// Starts at Int64.MinValue until it is assigned. Identity and PrimaryKey mark it as the
        /// database-generated key, and the lazy loaders pass it to DataMgr, so it must be set
        /// before those properties are first read.
        /// </summary>
        private System.Int64 _id = System.Int64.MinValue;
        [IdentityAttribute]
        [PrimaryKeyAttribute]
        [LinqToDB.Mapping.Column]
        public System.Int64 Id
        {
            get
            {
                return _id;
            }
            set
            {
                {
                    _id = value;
                }
            }
        }
        /// <summary>
        /// Radius and the altitude columns below are mapped by LinqToDB under their property names
        /// and may be null; none of the geometry members in this class read them.
        /// </summary>
        private System.Nullable<System.Double> _radius;
        [LinqToDB.Mapping.Column]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Double> Radius
        {
            get
            {
                return _radius;
            }
            set
            {
                _radius = value;
            }
        }
        private System.Nullable<System.Int64> _type;
        [LinqToDB.Mapping.Column]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Int64> Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        private System.Nullable<System.Double> _topAltitude;
        [LinqToDB.Mapping.Column]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Double> TopAltitude
        {
            get
            {
                return _topAltitude;
            }
            set
            {
                _topAltitude = value;
            }
        }
        private System.Nullable<System.Int64> _topAltitudeType;
        [LinqToDB.Mapping.Column]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Int64> TopAltitudeType
        {
            get
            {
                return _topAltitudeType;
            }
            set
            {
                _topAltitudeType = value;
            }
        }
        private System.Nullable<System.Double> _baseAltitude;
        [LinqToDB.Mapping.Column]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Double> BaseAltitude
        {
            get
            {
                return _baseAltitude;
            }
            set
            {
                _baseAltitude = value;
            }
        }
        private System.Nullable<System.Int64> _baseAltitudeType;
        [LinqToDB.Mapping.Column]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Int64> BaseAltitudeType
        {
            get
            {
                return _baseAltitudeType;
            }
            set
            {
                _baseAltitudeType = value;
            }
        }
        private System.String _name;
        [LinqToDB.Mapping.Column]
        [LinqToDB.Mapping.Nullable]
        public System.String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        /// <summary>
        /// The four bounding-box columns use explicit names with an underscore. Hit testing does
        /// not use them; it goes through HitPath instead.
        /// </summary>
        private System.Nullable<System.Double> _topLeftPositionLatitude;
        [LinqToDB.Mapping.Column("TopLeftPosition_Latitude")]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Double> TopLeftPositionLatitude
        {
            get
            {
                return _topLeftPositionLatitude;
            }
            set
            {
                _topLeftPositionLatitude = value;
            }
        }
        private System.Nullable<System.Double> _topLeftPositionLongitude;
        [LinqToDB.Mapping.Column("TopLeftPosition_Longitude")]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Double> TopLeftPositionLongitude
        {
            get
            {
                return _topLeftPositionLongitude;
            }
            set
            {
                _topLeftPositionLongitude = value;
            }
        }
        private System.Nullable<System.Double> _botRightPositionLatitude;
        [LinqToDB.Mapping.Column("BotRightPosition_Latitude")]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Double> BotRightPositionLatitude
        {
            get
            {
                return _botRightPositionLatitude;
            }
            set
            {
                _botRightPositionLatitude = value;
            }
        }
        private System.Nullable<System.Double> _botRightPositionLongitude;
        [LinqToDB.Mapping.Column("BotRightPosition_Longitude")]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Double> BotRightPositionLongitude
        {
            get
            {
                return _botRightPositionLongitude;
            }
            set
            {
                _botRightPositionLongitude = value;
            }
        }
        private System.Nullable<System.Boolean> _userModified;
        [LinqToDB.Mapping.Column]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Boolean> UserModified
        {
            get
            {
                return _userModified;
            }
            set
            {
                _userModified = value;
            }
        }
        /// <summary>
        /// Mapped to the Airport_Id column; null when the airspace has no linked airport.
        /// </summary>
        private System.Nullable<System.Int64> _airportId;
        [LinqToDB.Mapping.Column("Airport_Id")]
        [LinqToDB.Mapping.Nullable]
        public System.Nullable<System.Int64> AirportId
        {
            get
            {
                return _airportId;
            }
            set
            {
                _airportId = value;
            }
        }
       
        /// <summary>
        /// LinqToDB association joining Id to BoundaryPoint.AirspaceId, filled only when a query
        /// loads that association. The geometry members read BoundingPoints from DataMgr instead of
        /// this list.
        /// </summary>
        private System.Collections.Generic.List<BoundaryPoint> _boundaryPointsList;

        [LinqToDB.Mapping.Association(ThisKey = "Id", OtherKey = "AirspaceId", CanBeNull = true)]
        public System.Collections.Generic.List<BoundaryPoint> boundaryPoints
        {
            get
            {
                return _boundaryPointsList;
            }
            set
            {
                _boundaryPointsList = value;
            }
            
        }


            #endregion
        }
}
