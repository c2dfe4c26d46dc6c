/*
 * Draws airways onto GMap.NET map overlays and holds a few setup helpers for the main window view
 * model. ShowHiAirways is a toggle: it clears the high-airway overlay, then either fetches airways
 * near the map centre from DataMgr and draws them, or resets the tracking collections so the next
 * call draws again. The zoom level decides which drawer runs. DisplayAirwaySegments2 draws a flat
 * list of segments, and DisplayAirways draws whole airways cut to a range. Both write to the
 * shared DisplayedAirwaySegments and DisplayedNavFixIdentifiers collections, which record what is
 * already on the map between calls; DisplayAirwaySegments keeps its own per-call lists instead.
 * The remaining methods handle the licence check, window and weather settings, the autopilot
 * panel, aircraft centring and the connected-state display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using GMap.NET;
using GMap.NET.WindowsPresentation;
using NLog;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using WelmeDor.Map;
using WelmeDor.Panels;
using P2ADataLinq.P2AEnums;
using Colors = System.Windows.Media.Colors;

namespace WelmeDor.ViewModel
{
        public partial class MainWindowVM : VMBase
        {
                /// <summary>
                /// One NLog logger shared by every MainWindowVM instance, named after the class.
                /// </summary>
                private static readonly Logger Log = LogManager.GetCurrentClassLogger();

                /// <summary>
                /// Show or hide is decided by whether DisplayedAirwaySegments is empty, not by
                /// IsShowHiAirwaysChecked. Both branches depend on the ClearOverlay call above:
                /// hiding removes nothing further from the map, and showing starts from an empty
                /// overlay.
                /// </summary>
                private void ShowHiAirways()
                {
                        overlayHiAirways.ClearOverlay();
                        if (DisplayedAirwaySegments.Count == 0)
                        {
                                // Raises the zoom to at least 8 before the centre and view area
                                // are read, so the range below is computed from the zoomed-in
                                // view.
                                if (mainMap.Zoom < 8)
                                        mainMap.Zoom = 8;
                                // The current map centre becomes the query centre, and
                                // DisplayCtrPos keeps it for later use.
                                DisplayCtrPos = new GeoPoint(mainMap.Position.Lat, mainMap.Position.Lng);
                                // Takes the smaller side of the visible area in degrees, counts
                                // one degree as 60 NM, and adds 25% margin, then truncates to
                                // whole NM. Example: a view 1.6° high and 2.4° wide gives 1.6 × 60
                                // × 1.25 = 120 NM.
                                AirwayDisplayRange = (int)(Math.Min(mainMap.ViewArea.HeightLat, mainMap.ViewArea.WidthLng) * 60 * 1.25);
                                // At zoom above 7 every segment in range is drawn with labels and
                                // fix markers. At zoom 7 or below, whole airways are drawn with
                                // lighter lines, and only the later half of each airway's segments
                                // get labels.
                                if (mainMap.Zoom > 7)
                                {
                                        // When low airways are showing they are switched off, and
                                        // both tracking collections are emptied so that
                                        // high-airway segments and fixes are not skipped as
                                        // already drawn.
                                        if (IsShowLoAirwaysChecked)
                                        {
                                                IsShowLoAirwaysChecked = false;
                                                DisplayedAirwaySegments.Clear();
                                                DisplayedNavFixIdentifiers.Clear();
                                        }
                                        // DataMgr returns the segments within AirwayDisplayRange
                                        // NM of the centre. DisplayAirwaySegments2 fills
                                        // DisplayedAirwaySegments, so the next call to
                                        // ShowHiAirways takes the hide branch.
                                        List<AirwaySegment> hiAirwaySegs = DataMgr.GetHiAirwaySegmentsInRange(DisplayCtrPos, AirwayDisplayRange);
                                        DisplayAirwaySegments2(hiAirwaySegs, overlayHiAirways);
                                }
                                else
                                {
                                        // This path passes the centre and range on, because
                                        // DisplayAirways trims each airway's segments to that
                                        // range itself.
                                        List<Airway> hiAirways = DataMgr.GetHiAirwaysInRange(DisplayCtrPos, AirwayDisplayRange);
                                        DisplayAirways(hiAirways, DisplayCtrPos, AirwayDisplayRange, overlayHiAirways);
                                }
                                // The check state and tooltip follow the action just taken, so the
                                // button offers the opposite action next.
                                IsShowHiAirwaysChecked = true;
                                ShowHiAirwaysToolTip = "Hide Airways";
                        }
                        else
                        {
                                // Emptying both collections is what makes the next call show
                                // airways again. The overlay itself was already cleared at the top
                                // of the method.
                                DisplayedAirwaySegments.Clear();
                                DisplayedNavFixIdentifiers.Clear();
                                IsShowHiAirwaysChecked = false;
                                ShowHiAirwaysToolTip = "Show Airways";
                        }
                }

                /// <summary>
                /// Draws each segment once across calls, with DisplayedAirwaySegments as the
                /// record. Segments with a non-empty airway identifier get a 2-pixel black line and
                /// a rotated label at the midpoint. Each endpoint fix gets one marker, keyed by
                /// identifier in DisplayedNavFixIdentifiers, so a fix shared by several segments or
                /// airways is drawn a single time until the collections are cleared.
                /// </summary>
                private void DisplayAirwaySegments2(List<AirwaySegment> Segments, MapOverlay overlay)
                {
                        foreach (AirwaySegment s in Segments)
                        {
                                // Skips segments already drawn, so calling this again with
                                // overlapping results adds no duplicate lines or labels.
                                if (!DisplayedAirwaySegments.Contains(s))
                                {
                                        DisplayedAirwaySegments.Add(s);
                                        PointLatLng p1 = s.NavFix1.Position.GMapPos;
                                        PointLatLng p2 = s.NavFix2.Position.GMapPos;
                                        // Segments whose airway has an empty identifier get no
                                        // line and no label, but their fixes are still marked
                                        // below.
                                        if (s.Airway.Identifier.Length > 0)
                                        {
                                                List<PointLatLng> route = new List<PointLatLng>();
                                                route.Add(p1);
                                                route.Add(p2);
                                                // The airway identifier goes into Path.Name and the
                                                // segment into Tag, so the mouse handler can tell
                                                // which airway the pointer is over.
                                                GMapRoute HiAirwaysRoute = new GMapRoute(route);
                                                Path routePath = new Path { Stroke = new SolidColorBrush(Colors.Black), StrokeThickness = 2 };
                                                routePath.Name = s.Airway.Identifier;
                                                routePath.Tag = s;
                                                routePath.MouseEnter += new MouseEventHandler(onRouteMouseEnter);
                                                HiAirwaysRoute.Shape = routePath;
                                                overlay.AddRoute(HiAirwaysRoute, false);
                                                // The label anchor is the plain average of the two
                                                // endpoints' latitude and longitude.
                                                var p = new PointLatLng((p1.Lat + p2.Lat) / 2, (p1.Lng + p2.Lng) / 2);
                                                int bearing = Geo.GetTrueCourseDegrees(new GeoPoint(p1.Lat, p1.Lng), new GeoPoint(p2.Lat, p2.Lng));
                                                // Folds courses above 180 back by half a turn, then
                                                // subtracts 90, so the rotation stays between -90
                                                // and 90 and the text never reads upside down.
                                                // Example: course 270 becomes 450 % 360 = 90, then
                                                // 0, which is horizontal. Course 0 gives -90,
                                                // vertical text along a north-south segment.
                                                if (bearing > 180) bearing = (bearing + 180) % 360;
                                                bearing = bearing - 90;
                                                // ZIndex 30 keeps the label above the route line.
                                                // Tag carries the segment for code that later
                                                // inspects the marker.
                                                GMapMarker segLabelMarker = new GMapMarker(p) { ZIndex = 30, Tag = s };
                                                TextBlock airwayName = new TextBlock()
                                                {
                                                        Text = s.Airway.Identifier,
                                                        FontSize = 10,
                                                        Background = Brushes.Black,
                                                        Foreground = Brushes.AliceBlue,
                                                        VerticalAlignment = VerticalAlignment.Center,
                                                        Height = 12
                                                };
                                                TextBlock btmLimText = new TextBlock()
                                                {
                                                        Text = s.BottomAltitudeFt.ToString(),
                                                        FontSize = 10,
                                                        Background = Brushes.Transparent,
                                                        Foreground = Brushes.Black,
                                                        Height = 12,
                                                        VerticalAlignment = VerticalAlignment.Top
                                                };
                                                // The "###.#" format prints one decimal and drops
                                                // leading zeros: 12.34 becomes "12.3", and a zero
                                                // distance prints as an empty string.
                                                TextBlock distText = new TextBlock()
                                                {
                                                        Text = Geo.Distance(p1.Lat, p1.Lng, p2.Lat, p2.Lng, 'n').ToString("###.#"),
                                                        FontSize = 10,
                                                        Background = Brushes.Transparent,
                                                        Foreground = Brushes.Black,
                                                        Height = 12,
                                                        VerticalAlignment = VerticalAlignment.Bottom
                                                };
                                                // The grid has no row definitions, so its three text
                                                // blocks share one cell and are spread by vertical
                                                // alignment within 40 pixels: altitude at the top,
                                                // airway name in the middle, distance at the bottom.
                                                // The rotation turns around the grid's centre, which
                                                // keeps the label centred on the segment midpoint.
                                                Grid gridLabel = new Grid()
                                                {
                                                        Background = Brushes.Transparent,
                                                        Height = 40,
                                                        RenderTransformOrigin = new Point(0.5, 0.5),
                                                        RenderTransform = new RotateTransform(bearing)
                                                };
                                                gridLabel.Children.Add(airwayName);
                                                gridLabel.Children.Add(btmLimText);
                                                gridLabel.Children.Add(distText);
                                                segLabelMarker.Shape = gridLabel;
                                                overlay.AddMarker(segLabelMarker);
                                        }
                                        // The identifier is recorded before the marker is built,
                                        // so later segments ending at the same fix skip it.
                                        if (!DisplayedNavFixIdentifiers.Contains(s.Fix1Identifier) && s.NavFix1 != null)
                                        {
                                                DisplayedNavFixIdentifiers.Add(s.Fix1Identifier);
                                                GMapMarker markerFix1 = new GMapMarker(p1);
                                                // The negative margin pulls the grid up and to the
                                                // left, so the icon sits over the fix position
                                                // instead of hanging below and to the right of it.
                                                Grid grid1 = new Grid()
                                                {
                                                        Background = Brushes.Transparent,
                                                        Margin = new Thickness(-8, -8, 0, 0),
                                                        Height = 28,
                                                        Width = 24,
                                                        HorizontalAlignment = HorizontalAlignment.Center,
                                                        VerticalAlignment = VerticalAlignment.Center
                                                };
                                                Image icon1 = new Image { VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Visible };
                                                TextBlock name1 = new TextBlock()
                                                {
                                                        Text = s.Fix1Identifier,
                                                        FontSize = 8,
                                                        Background = Brushes.Transparent,
                                                        Foreground = Brushes.Black,
                                                        VerticalAlignment = VerticalAlignment.Bottom,
                                                        HorizontalAlignment = HorizontalAlignment.Center
                                                };
                                                // VOR fixes get the 48-pixel compass-rose image, a
                                                // larger grid, a bigger negative margin to re-centre
                                                // it, and a bold name. Other fixes keep the small
                                                // arrow and the default grid.
                                                if (s.NavFix1.Type == NavFixType.VOR)
                                                {
                                                        icon1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/VORwithCompassRose64.png"));
                                                        icon1.Height = 48;
                                                        icon1.Width = 48;
                                                        grid1.Height = 60;
                                                        grid1.Width = 48;
                                                        grid1.Margin = new Thickness(-32, -32, 0, 0);
                                                        name1.FontWeight = System.Windows.FontWeights.Bold;
                                                }
                                                else
                                                {
                                                        icon1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UpArrow16Trans1.gif"));
                                                        icon1.Height = 16;
                                                        icon1.Width = 16;
                                                }
                                                grid1.Children.Add(icon1);
                                                grid1.Children.Add(name1);
                                                markerFix1.Shape = grid1;
                                                overlay.AddMarker(markerFix1);
                                        }
                                        // The same per-identifier rule applies to the segment's
                                        // second fix. Here a non-VOR fix's arrow is sized 26
                                        // pixels rather than 16.
                                        if (!DisplayedNavFixIdentifiers.Contains(s.Fix2Identifier) && s.NavFix2 != null)
                                        {
                                                DisplayedNavFixIdentifiers.Add(s.Fix2Identifier);
                                                GMapMarker markerFix2 = new GMapMarker(p2);
                                                Grid grid2 = new Grid()
                                                {
                                                        Background = Brushes.Transparent,
                                                        Margin = new Thickness(-8, -8, 0, 0),
                                                        Height = 28,
                                                        Width = 24,
                                                        HorizontalAlignment = HorizontalAlignment.Center,
                                                        VerticalAlignment = VerticalAlignment.Center
                                                };
                                                Image icon2 = new Image { VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Visible };
                                                TextBlock name2 = new TextBlock()
                                                {
                                                        Text = s.Fix2Identifier,
                                                        FontSize = 8,
                                                        Background = Brushes.Transparent,
                                                        Foreground = Brushes.Black,
                                                        VerticalAlignment = VerticalAlignment.Bottom,
                                                        HorizontalAlignment = HorizontalAlignment.Center
                                                };
                                                if (s.NavFix2.Type == NavFixType.VOR)
                                                {
                                                        icon2.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/VORwithCompassRose64.png"));
                                                        icon2.Height = 48;
                                                        icon2.Width = 48;
                                                        grid2.Height = 60;
                                                        grid2.Width = 48;
                                                        grid2.Margin = new Thickness(-32, -32, 0, 0);
                                                        name2.FontWeight = System.Windows.FontWeights.Bold;
                                                }
                                                else
                                                {
                                                        icon2.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UpArrow16Trans1.gif"));
                                                        icon2.Height = 26;
                                                        icon2.Width = 26;
                                                }
                                                grid2.Children.Add(icon2);
                                                grid2.Children.Add(name2);
                                                markerFix2.Shape = grid2;
                                                overlay.AddMarker(markerFix2);
                                        }
                                }
                        }

                }

                /// <summary>
                /// Draws one fix marker in the same style as DisplayAirwaySegments2, using the
                /// shared DisplayedNavFixIdentifiers set. A fix already drawn by either method is
                /// not drawn again.
                /// </summary>
                private void DisplayRouteMarker(NavFix fix, MapOverlay overlay)
                {
                        if (DisplayedNavFixIdentifiers.Contains(fix.Identifier)) return;
                        DisplayedNavFixIdentifiers.Add(fix.Identifier);
                        GMapMarker marker1 = new GMapMarker(fix.Position.GMapPos);
                        // A 24×28 grid offset by -8 pixels fits the small arrow. The VOR branch
                        // below enlarges the grid and the offset to fit the 48-pixel image.
                        Grid gridFix1 = new Grid() { Background = Brushes.Transparent, Margin = new Thickness(-8, -8, 0, 0),
                                Height = 28, Width = 24, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                        Image imgVOR1 = new Image { VerticalAlignment = VerticalAlignment.Top, HorizontalAlignment = HorizontalAlignment.Center, Visibility = Visibility.Visible };
                        TextBlock txtVOR1 = new TextBlock()
                        {
                                Text = fix.Identifier,
                                FontSize = 8,
                                Background = Brushes.Transparent,
                                Foreground = Brushes.Black,
                                VerticalAlignment = VerticalAlignment.Bottom,
                                HorizontalAlignment = HorizontalAlignment.Center
                        };
                        if (fix.Type == NavFixType.VOR)
                        {
                                imgVOR1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/VORwithCompassRose64.png"));
                                imgVOR1.Height = 48; imgVOR1.Width = 48;
                                gridFix1.Height = 60; gridFix1.Width = 48;
                                gridFix1.Margin = new Thickness(-32, -32, 0, 0);
                                txtVOR1.FontWeight = System.Windows.FontWeights.Bold;
                        }
                        else
                        {
                                imgVOR1.Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/UpArrow16Trans1.gif"));
                                imgVOR1.Height = 16; imgVOR1.Width = 16;
                        }
                        gridFix1.Children.Add(imgVOR1);
                        gridFix1.Children.Add(txtVOR1);
                        marker1.Shape = gridFix1;
                        overlay.AddMarker(marker1);
                }

                /// <summary>
                /// Draws whole airways, but only the segments with at least one end within range NM
                /// of Pos. Lines are 1 pixel and carry no name, tag or mouse handler. Only VOR
                /// endpoints get markers, and labels go on the later half of each airway's kept
                /// segments.
                /// </summary>
                private void DisplayAirways(List<Airway> Awys, GeoPoint Pos, int range, MapOverlay overlay)
                {
                        foreach (Airway a in Awys)
                        {
                                // A segment is kept if either end is inside the range, so segments
                                // that cross the edge of the range are still drawn in full.
                                List<AirwaySegment> segs = a.Segments.Where(s => Geo.DistanceNM(s.NavFix1.Position, Pos) < range
                                        || Geo.DistanceNM(s.NavFix2.Position, Pos) < range).ToList();
                                for (int i = 0; i < segs.Count; i++)
                                {
                                        AirwaySegment s = segs[i];
                                        // Segments are added without a membership check. This is
                                        // what makes ShowHiAirways see a non-empty collection and
                                        // take the hide branch next time.
                                        DisplayedAirwaySegments.Add(s);
                                        PointLatLng p1 = s.NavFix1.Position.GMapPos;
                                        PointLatLng p2 = s.NavFix2.Position.GMapPos;
                                        List<PointLatLng> route = new List<PointLatLng>();
                                        route.Add(p1);
                                        route.Add(p2);
                                        GMapRoute routeMarker = new GMapRoute(route);
                                        Path routePath = new Path { Stroke = new SolidColorBrush(Colors.Black), StrokeThickness = 1 };
                                        routeMarker.Shape = routePath;
                                        overlay.AddRoute(routeMarker, false);

                                        // Non-VOR fixes are not marked in this view. VOR markers
                                        // go through DisplayRouteMarker, which skips identifiers
                                        // already drawn.
                                        if (s.NavFix1.Type == NavFixType.VOR)
                                        {
                                                DisplayRouteMarker(s.NavFix1, overlay);
                                        }
                                        if (s.NavFix2.Type == NavFixType.VOR)
                                        {
                                                DisplayRouteMarker(s.NavFix2, overlay);
                                        }
                                        // Integer division picks the index where labelling starts.
                                        // With 5 kept segments, 5 / 2 = 2, so indexes 2, 3 and 4
                                        // are labelled. A single segment gives 0, so it is
                                        // labelled.
                                        if (i >= segs.Count / 2)
                                        {
                                                var p = new PointLatLng((p1.Lat + p2.Lat) / 2, (p1.Lng + p2.Lng) / 2);
                                                int bearing = Geo.GetTrueCourseDegrees(new GeoPoint(p1.Lat, p1.Lng), new GeoPoint(p2.Lat, p2.Lng));
                                                // Uses the same upright-text folding as
                                                // DisplayAirwaySegments2: courses above 180 are
                                                // turned half a turn, then 90 is subtracted.
                                                if (bearing > 180) bearing = (bearing + 180) % 360;
                                                bearing = bearing - 90;
                                                GMapMarker segLabelMarker = new GMapMarker(p) { ZIndex = 30, Tag = s };
                                                // The name block is nudged up 4 pixels; otherwise
                                                // this label is built like the one in
                                                // DisplayAirwaySegments2.
                                                TextBlock airwayName = new TextBlock()
                                                {
                                                        Text = s.Airway.Identifier,
                                                        FontSize = 10,
                                                        Background = Brushes.Black,
                                                        Foreground = Brushes.AliceBlue,
                                                        Margin = new Thickness(0, -4, 0, 0),
                                                        VerticalAlignment = VerticalAlignment.Center,
                                                        Height = 12
                                                };
                                                TextBlock btmLimText = new TextBlock()
                                                {
                                                        Text = s.BottomAltitudeFt.ToString(),
                                                        FontSize = 10,
                                                        Background = Brushes.Transparent,
                                                        Foreground = Brushes.Black,
                                                        Height = 12,
                                                        VerticalAlignment = VerticalAlignment.Top
                                                };
                                                TextBlock distText = new TextBlock()
                                                {
                                                        Text = Geo.Distance(p1.Lat, p1.Lng, p2.Lat, p2.Lng, 'n').ToString("###.#"),
                                                        FontSize = 10,
                                                        Background = Brushes.Transparent,
                                                        Foreground = Brushes.Black,
                                                        Height = 12,
                                                        VerticalAlignment = VerticalAlignment.Bottom
                                                };
                                                Grid gridLabel = new Grid()
                                                {
                                                        Background = Brushes.Transparent,
                                                        Height = 40,
                                                        RenderTransformOrigin = new Point(0.5, 0.5),
                                                        RenderTransform = new RotateTransform(bearing)
                                                };
                                                gridLabel.Children.Add(airwayName);
                                                gridLabel.Children.Add(btmLimText);
                                                gridLabel.Children.Add(distText);
                                                segLabelMarker.Shape = gridLabel;
                                                overlay.AddMarker(segLabelMarker);
                                        }
                                }
                        }
                }

                private void onRouteMouseEnter(object sender, RoutedEventArgs e)
                {
                        // Path.Name holds the airway identifier that DisplayAirwaySegments2 set
                        // when it drew the route.
                        var wpName = (sender as Path).Name;
                }

                private void onRouteMouseLeave(object sender, RoutedEventArgs e)
                {
                }

                /// <summary>
                /// Uses per-call lists instead of the shared tracking collections, so repeated
                /// calls draw everything again. With ShowDetail false it only collects coordinates.
                /// With detail on, it draws fix markers with icons and tooltips, plus a two-line
                /// segment label whose text depends on the fix types and the airway identifier
                /// prefix.
                /// </summary>
                private void DisplayAirwaySegments(List<AirwaySegment> Segments, bool ShowDetail, MapOverlay overlay)
                {
                        // Receives the two endpoints of every segment handled, in segment order,
                        // in both branches.
                        List<PointLatLng> route = new List<PointLatLng>();

                        if (!ShowDetail)
                        {
                                foreach (AirwaySegment s in Segments)
                                {
                                        PointLatLng p1 = s.NavFix1.Position.GMapPos;
                                        PointLatLng p2 = s.NavFix2.Position.GMapPos;
                                        route.Add(p1);
                                        route.Add(p2);
                                }
                        }
                        else
                        {
                                // Fix identifiers already marked in this call, so a fix shared by
                                // consecutive segments gets one marker.
                                List<string> fixes = new List<string>();
                                // Segments compared against the current one to build a combined
                                // label when other airways share it.
                                List<AirwaySegment> displayedAwSegs = new List<AirwaySegment>();
                                foreach (AirwaySegment seg in Segments)
                                {
                                        PointLatLng p1 = seg.NavFix1.Position.GMapPos;
                                        PointLatLng p2 = seg.NavFix2.Position.GMapPos;
                                        if (!fixes.Contains(seg.Fix1Identifier) && seg.NavFix1 != null)
                                        {
                                                fixes.Add(seg.Fix1Identifier);
                                                string lbltxt, icon;
                                                // The icon file and tooltip depend on the fix type:
                                                // VOR and NDB fixes get their own image and a second
                                                // tooltip line naming the type, and other fixes get
                                                // the arrow and just the identifier.
                                                if (seg.NavFix1.Type == NavFixType.VOR)
                                                {
                                                        icon = "VORwithCompassRose64.png";
                                                        lbltxt = seg.Fix1Identifier + "\nVOR";
                                                }
                                                else if (seg.NavFix1.Type == NavFixType.NDB)
                                                {
                                                        icon = "NDBBlue32New.png";
                                                        lbltxt = seg.Fix1Identifier + "\nNDB";
                                                }
                                                else
                                                {
                                                        icon = "UpArrow16Trans1.gif";
                                                        lbltxt = seg.Fix1Identifier;
                                                }
                                                GMapMarker fixMarker1; ImageLabelMarker imgLbl1;
                                                fixMarker1 = new GMapMarker(p1) { ZIndex = 30 };
                                                // ImageLabelMarker receives the owning marker and
                                                // the icon file name. The marker's Tag holds the
                                                // NavFix and the label shows the identifier in
                                                // 8-point text.
                                                imgLbl1 = new ImageLabelMarker(fixMarker1, icon);
                                                fixMarker1.Tag = seg.NavFix1;
                                                fixMarker1.Shape = imgLbl1;
                                                imgLbl1.Text = seg.Fix1Identifier;
                                                imgLbl1.TextFontSize = 8;
                                                imgLbl1.ToolTip = lbltxt;
                                                overlay.AddMarker(fixMarker1);
                                        }

                                        if (!fixes.Contains(seg.Fix2Identifier) && seg.NavFix2 != null)
                                        {
                                                fixes.Add(seg.Fix2Identifier);
                                                string lbltxt, icon;
                                                if (seg.NavFix2.Type == NavFixType.VOR)
                                                {
                                                        icon = "VORwithCompassRose64.png";
                                                        lbltxt = seg.Fix2Identifier + "\nVOR";
                                                }
                                                else if (seg.NavFix2.Type == NavFixType.NDB)
                                                {
                                                        icon = "NDBBlue32New.png";
                                                        lbltxt = seg.Fix2Identifier + "\nNDB";
                                                }
                                                else
                                                {
                                                        icon = "UpArrow16Trans1.gif";
                                                        lbltxt = seg.Fix2Identifier;
                                                }
                                                GMapMarker fixMarker2; ImageLabelMarker imgLbl2;
                                                fixMarker2 = new GMapMarker(p2) { ZIndex = 30 };
                                                imgLbl2 = new ImageLabelMarker(fixMarker2, icon);
                                                fixMarker2.Tag = seg.NavFix2;
                                                fixMarker2.Shape = imgLbl2;
                                                imgLbl2.Text = seg.Fix2Identifier;
                                                imgLbl2.TextFontSize = 8;
                                                imgLbl2.ToolTip = lbltxt;
                                                overlay.AddMarker(fixMarker2);
                                        }

                                        // Segments touching a VOR, or on airways whose identifier
                                        // starts with "Q" or "T", get a label naming the airway.
                                        // All other segments get only altitude and distance
                                        // numbers.
                                        if (seg.NavFix1.Type == NavFixType.VOR
                                                || seg.NavFix2.Type == NavFixType.VOR
                                                || seg.Airway.Identifier.StartsWith("Q")
                                                || seg.Airway.Identifier.StartsWith("T"))
                                        {
                                                // Looks for listed segments that Match this one but
                                                // belong to a different airway, which are segments
                                                // shared between airways.
                                                List<AirwaySegment> matchingSegments = displayedAwSegs.Where(a =>
                                                a.Matches(seg) && a.Airway.Identifier != seg.Airway.Identifier).ToList();
                                                string awyName = "", bottomText = "";
                                                // With no match, the bottom line is the airway name
                                                // followed by the distance rounded to whole NM: a
                                                // DistanceNM of 123.6 gives "J5 124" for airway J5.
                                                // Altitude is shown only when above zero; a zero
                                                // distance leaves just the name.
                                                if (matchingSegments.Count() == 0)
                                                {
                                                        awyName = seg.Airway.Identifier;
                                                        if (seg.BottomAltitudeFt > 0)
                                                                bottomText = seg.BottomAltitudeFt.ToString();
                                                        if (seg.DistanceNM > 0)
                                                                awyName += " " + Math.Round(seg.DistanceNM, 0).ToString("###.#");
                                                }
                                                else
                                                {
                                                        // With matches, their identifiers and this segment's
                                                        // are joined with " - ", in list order and with this
                                                        // segment's last. Example: matches J1 and J2 on
                                                        // segment V3 give "J1 - J2 - V3". The altitude line
                                                        // is left blank.
                                                        awyName = matchingSegments.First().Airway.Identifier;
                                                        for (int cnt = 1; cnt < matchingSegments.Count(); cnt++)
                                                        {
                                                                awyName += " - " + matchingSegments[cnt].Airway.Identifier;
                                                        }
                                                        awyName += " - " + seg.Airway.Identifier;
                                                        bottomText = "";
                                                }
                                                route.Add(p1);
                                                route.Add(p2);
                                                var p = new PointLatLng((p1.Lat + p2.Lat) / 2, (p1.Lng + p2.Lng) / 2);
                                                int bearing = Geo.GetTrueCourseDegrees(new GeoPoint(p1.Lat, p1.Lng), new GeoPoint(p2.Lat, p2.Lng));
                                                // Courses above 180 are reduced by 180 so the
                                                // bearing handed to DualLabelMarker stays between 0
                                                // and 180. Example: 270 becomes 90.
                                                if (bearing > 180) bearing = bearing - 180;
                                                DualLabelMarker dlMarker;
                                                GMapMarker segLabelMarker = new GMapMarker(p) { ZIndex = 30 };
                                                // DualLabelMarker takes its owning GMapMarker, which
                                                // is then given the label as its Shape and the
                                                // segment as its Tag.
                                                dlMarker = new DualLabelMarker(segLabelMarker);
                                                segLabelMarker.Tag = seg;
                                                segLabelMarker.Shape = dlMarker;
                                                dlMarker.TextTop = bottomText;
                                                dlMarker.TextFontSizeTop = 8;
                                                dlMarker.ToolTip = bottomText;
                                                // The airway name, with the distance when it is known,
                                                // goes on the bottom line.
                                                dlMarker.TextBtm = awyName;
                                                dlMarker.TextFontSizeBtm = 8;
                                                dlMarker.Bearing = bearing;
                                                overlay.AddMarker(segLabelMarker);
                                        }
                                        else
                                        {
                                                route.Add(p1);
                                                route.Add(p2);
                                                var p = new PointLatLng((p1.Lat + p2.Lat) / 2, (p1.Lng + p2.Lng) / 2);
                                                int bearing = Geo.GetTrueCourseDegrees(new GeoPoint(p1.Lat, p1.Lng), new GeoPoint(p2.Lat, p2.Lng));
                                                // (bearing + 180) % 360 gives the same result as
                                                // subtracting 180 for courses 181 to 360. Example:
                                                // 300 becomes 120.
                                                if (bearing > 180) bearing = (bearing + 180) % 360;
                                                DualLabelMarker dlMarker;
                                                GMapMarker segLabelMarker = new GMapMarker(p) { ZIndex = 30 };
                                                dlMarker = new DualLabelMarker(segLabelMarker);
                                                segLabelMarker.Tag = seg;
                                                segLabelMarker.Shape = dlMarker;

                                                dlMarker.Bearing = bearing;
                                                // Each line is filled only when its value is
                                                // positive. A segment with no altitude or distance
                                                // data gets empty lines, not "0".
                                                if (seg.BottomAltitudeFt > 0)
                                                        dlMarker.TextTop = seg.BottomAltitudeFt.ToString();
                                                // The distance keeps one decimal: 42.37 NM shows as
                                                // "42.4".
                                                if (seg.DistanceNM > 0)
                                                        dlMarker.TextBtm = seg.DistanceNM.ToString("###.#");
                                                dlMarker.TextFontSizeTop = 8;
                                                dlMarker.TextFontSizeBtm = 8;
                                                overlay.AddMarker(segLabelMarker);
                                        }
                                }
                        }
                }

                /// <summary>
                /// Runs the provider's Init only when no licence key is held yet, then validates in
                /// every case, so ValidateLicense sees a key loaded by Init when one is available.
                /// </summary>
                public void CheckLicense()
                {
                        if (string.IsNullOrEmpty(p2ALicenseProvider.licKey))
                        {
                                p2ALicenseProvider.Init();
                        }
                        p2ALicenseProvider.ValidateLicense();
                }

                /// <summary>
                /// Sets up the weather overlays, applies the always-on-top setting to the main
                /// window, and passes DisplayStaticATCInfos an empty list.
                /// </summary>
                private void InitDisplaySettings()
                {
                        InitWxOverlays();

                        // Topmost is set in both branches, so a setting changed back to false also
                        // takes effect on a later call.
                        if (AppSettings.MainWindowOnTop)
                        {
                                mnWindow.Topmost = true;
                        }
                        else
                        {
                                mnWindow.Topmost = false;
                        }

                        // An empty ATC list is passed at start-up, before any ATC data has been
                        // loaded.
                        DisplayStaticATCInfos(new List<ATCInfo>());
                }

                /// <summary>
                /// Creates a new autopilot form and stores it in frmAutoPilot, replacing any
                /// earlier reference.
                /// </summary>
                private void CreateAutoPilotPanel()
                {
                        frmAutoPilot = new FrmAutoPilot();
                }

                private void CenterOnUserAircraft()
                {
                        // CenterOnAcftAsync is not awaited, so AddUserAcftMarker runs straight
                        // after the call returns.
                        CenterOnAcftAsync();
                        AddUserAcftMarker();
                }

                /// <summary>
                /// Shows the current flight state text, refreshes the pilot interaction options,
                /// and makes sure the connect button shows as checked.
                /// </summary>
                private void ShowConnectedState()
                {
                        mnWindow.lblFltState.Content = CurrentFltStateStr;
                        DisplayPilotInteractionOptions();
                        // IsChecked is a nullable bool, so comparing with true catches both false
                        // and the indeterminate null state.
                        if (mnWindow.btnConnect.IsChecked != true)
                        {
                                mnWindow.btnConnect.IsChecked = true;
                        }
                }

                /// <summary>
                /// Settings applied once a simulator connection exists.
                /// </summary>
                private void ApplySimConnectedSettings()
                {
                        // Satellite-visible weather display moves the map to zoom 12.
                        if (wxDisplayType == WxDisplayType.SatelliteVis)
                        {
                                mainMap.Zoom = 12;
                        }
                        // The starting radio frequencies are set only when the
                        // copilot-changes-frequency setting is on and the simulator version string
                        // is not "XP".
                        if (AppSettings.CopilotChangesFreq && P2ASIM.SIMVersion != "XP")
                        {
                                radioStack.SetInitialRadioFrequencies();
                        }
                }
        }
}
