/*
 * Groups markers and routes that share one GMapControl into a named layer. It keeps its own lists
 * in step with the map's Markers collection, which holds the items of every overlay. Each overlay
 * takes two consecutive z-indexes from a shared counter, one for routes and one for markers.
 * Everything added is stamped with one of these, and the clear and zoom methods select items by
 * that value. Tagged removal matches tags by reference, with an Id-based fallback for TaxiPoint
 * and TaxiPath tags.
 */
using GMap.NET;
using GMap.NET.WindowsPresentation;
using P2ADataLinq.DataModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using WelmeDor.Map;



namespace WelmeDor.Map
{
    public class MapOverlay
    {
        /// <summary>
        /// Counter shared by all overlays; each constructor takes the next two values.
        /// </summary>
        static int zIndex = 0;
        
        internal GMapControl Map;

        internal int zMarker = 0;
        internal int zRoute = 0;

        public MapOverlay(GMapControl map, string name)
        {
            Map = map;
            Name = name;
            // The first overlay gets route index 1 and marker index 2, and the second gets 3 and
            // 4, so within an overlay routes sit below markers.
            zIndex += 1;
            zRoute = zIndex;
            zIndex += 1;
            zMarker = zIndex;

        }

        /// <summary>
        /// Mirrors this overlay's entries in the map's Markers collection; removals must update
        /// both, as the methods below do.
        /// </summary>
        public ObservableCollection<GMapMarker> Markers = new ObservableCollection<GMapMarker>();
        public List<GMapRoute> Routes = new List<GMapRoute>();

        public string Name { get; set; }

        public void ClearOverlay()
        {
            ClearMarkers();
            ClearRoutes();
        }

        public void Refresh()
        {
            Map.InvalidateVisual(true);
        }

        /// <summary>
        /// GMap.NET fits the view to the markers carrying this overlay's marker index, and the
        /// result is clamped to zoom 1 to 12, so a single marker does not zoom in past 12.
        /// </summary>
        public void ZoomAndCenterOnMarkers()
        {
            Map.ZoomAndCenterMarkers(zMarker);
            if (Map.Zoom > 12)
            {
                Map.Zoom = 12;
            }
            if (Map.Zoom < 1)
            {
                Map.Zoom = 1;
            }
        }

        public void ZoomAndCenterOnRoutes()
        {
            Map.ZoomAndCenterMarkers(zRoute);
        }
        /// <summary>
        /// Tags are compared by reference, so an equal but distinct object does not match; null is
        /// returned when nothing matches.
        /// </summary>
        public GMapMarker GetMarker(object tag)
        {
            return Markers.Where(m => m.Tag == tag).FirstOrDefault();
        }

        public void AddMarker(GMapMarker marker)
        {
            marker.ZIndex = zMarker;
            Map.Markers.Add(marker);
            Markers.Add(marker);
        }
        public void RemoveMarker(GMapMarker marker)
        {
            Map.Markers.Remove(marker);
            Markers.Remove(marker);
        }
        public void RemoveMarkerRange(IEnumerable<GMapMarker> markers)
        {
            foreach (var item in markers)
            {
                Map.Markers.Remove(item);
                Markers.Remove(item);
            }
        }

        /// <summary>
        /// If no marker holds this exact tag object and the tag is exactly a TaxiPoint, markers
        /// whose TaxiPoint tag has the same Id are removed instead. This lets a fresh copy of a
        /// point remove markers created for an earlier copy.
        /// </summary>
        public void RemoveTaggedMarkers(object tag)
        {
            List<GMapMarker> markers = Markers.Where(m => m.Tag == tag).ToList();
            if (markers.Count == 0 && tag.GetType() == typeof(TaxiPoint))
            {
                markers = Markers.Where(m => m.Tag != null && m.Tag.GetType() == typeof(TaxiPoint) && ((TaxiPoint)m.Tag).Id == ((TaxiPoint)tag).Id).ToList();
            }

            if (markers.Count > 0)
            {
                RemoveMarkerRange(markers);
            }
        }

        public void RemoveTaggedMarker(object tag)
        {
            GMapMarker marker = Markers.Where(m => m.Tag == tag).FirstOrDefault();

            if (marker != null)
            {
                RemoveMarker(marker);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread through Dispatcher.Invoke, so the work is done by
        /// the time the method returns.
        /// </summary>
        public async Task ClearMarkers()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (zMarker > 0)
                {
                    // Only markers whose ZIndex still equals this overlay's marker index are
                    // removed. The ToList copy lets Markers be changed during the loop.
                    foreach (GMapMarker m in Markers.Where(m => m.ZIndex == zMarker).ToList())
                    {
                        Map.Markers.Remove(m);
                        Markers.Remove(m);
                    }
                }
                else
                {
                    foreach (GMapMarker m in Markers)
                    {
                        Map.Markers.Remove(m);
                    }
                    Markers.Clear();
                }

            });
        }

        /// <summary>
        /// Searches the map's whole Markers collection, across all overlays, for an item of exactly
        /// type MapRoute whose TaxiPath tag has the same Id; it returns null if none is found.
        /// </summary>
        public MapRoute GetTaxiPathRoute(TaxiPath tag)
        {
            return (MapRoute)Map.Markers.Where(r => (r.GetType() == typeof(MapRoute) && r.Tag != null && r.Tag.GetType() == typeof(TaxiPath) && ((TaxiPath)r.Tag).Id == tag.Id)).FirstOrDefault();
        }

        /// <summary>
        /// With ignoreMarkers set, the route is only recorded in Routes and not added to the map,
        /// so it is not drawn.
        /// </summary>
        public void AddRoute(GMapRoute rte, bool ignoreMarkers=false)
        {
            rte.ZIndex = zRoute;
            if (!ignoreMarkers)
            {
                Map.Markers.Add(rte);
            }
            Routes.Add(rte);
        }

        public void RemoveRoute(GMapRoute rte, bool ignoreMarkers = false)
        {
            // Unless ignoreMarkers is set, removing a route tagged with a TaxiPath also removes
            // the markers of each of its TaxiPoints, matched by reference or Id.
            if (!ignoreMarkers && rte.Tag != null && rte.Tag.GetType()==typeof(TaxiPath))
            {
                foreach (TaxiPoint pt in ((TaxiPath)rte.Tag).TaxiPoints)
                {
                    RemoveTaggedMarkers(pt);
                }
            }

            Map.Markers.Remove(rte);
            Routes.Remove(rte);
        }

        /// <summary>
        /// RemoveRoute edits Routes, so passing this overlay's own Routes list would change it
        /// during the loop; pass a separate collection.
        /// </summary>
        public void RemoveRouteRange(IEnumerable<GMapRoute> routes, bool ignoreTaxiPts = false)
        {
            foreach (var item in routes)
            {
                RemoveRoute(item, ignoreTaxiPts);
            }
        }

        public void RemoveTaggedRoute(object tag)
        {
            GMapRoute route = Routes.Where(r => r.Tag == tag).FirstOrDefault();

            if (route != null)
            {
                // Removed with ignoreMarkers set, so the taxi-point markers stay on the map.
                RemoveRoute(route, true);
            }
        }

        public void ClearRoutes()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (zRoute > 0)
                {

                    foreach (GMapRoute m in Routes.Where(m => m.ZIndex == zRoute).ToList())
                    {
                        Map.Markers.Remove(m);
                        Routes.Remove(m);
                    }
                }
                else
                {
                    foreach (GMapRoute m in Routes)
                    {
                        Map.Markers.Remove(m);
                    }
                    Routes.Clear();
                }

            });

        }



    }
}
