/*
 * Searches one airport's runways, departure runways, taxi points and taxi paths for the element
 * that fits a position, name, heading or wind, and returns null or an empty sequence when nothing
 * fits. Distance tests go through Geo.DistanceNM in nautical miles, and heading tests go through
 * Geo.TurnToBearingDegrees with a 5 degree tolerance. Runway lookups by name fall back to
 * RunwayForWind, which filters by wind limits and then ranks by approach types, length and wind.
 * The file also widens a nearby-airport search until at least five airports are found, caches
 * them, and logs hold shorts and hold lines for debugging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml.XPath;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using LinqToDB.Mapping;
using NLog;

namespace P2ADataLinq.DataModel
{
    [Table("Airports")]
    public partial class Airport
    {
        #region Helper Functions

        /// <summary>
        /// Returns the first departure runway, in Departures order, whose edge lies under max_dist
        /// NM from position; the result is not sorted by distance. Returns null when none
        /// qualifies.
        /// </summary>
        public Runway ClosestNearDepartureRunway(GeoPoint position, int max_dist = 8)
        {
            foreach (Runway rwy in Departures.Where(x => x.DistanceFromRunwayEdgeNM(position) < max_dist))
                return rwy;
            return null;
        }

        /// <summary>
        /// With ignoreTaxiDir, a path matches when its first two points lie near p1 and p2 in
        /// either order; otherwise the first point must be near p1 and the second near p2. Near
        /// means under distance NM, which defaults to 0.01.
        /// </summary>
        public TaxiPath FindCloseTaxiEdge(GeoPoint p1, GeoPoint p2, float distance = 0.01f, bool ignoreTaxiDir = true)
        {
            return (ignoreTaxiDir ? TaxiPaths.Where(tp => (Geo.DistanceNM(tp.TaxiPoints.ElementAtOrDefault(0).Position, p1) < distance && Geo.DistanceNM(tp.TaxiPoints.ElementAtOrDefault(1).Position, p2) < distance) ||
                (Geo.DistanceNM(tp.TaxiPoints.ElementAtOrDefault(1).Position, p1) < distance && Geo.DistanceNM(tp.TaxiPoints.ElementAtOrDefault(0).Position, p2) < distance)) :
                  TaxiPaths.Where(tp => Geo.DistanceNM(tp.TaxiPoints.ElementAtOrDefault(0).Position, p1) < distance && Geo.DistanceNM(tp.TaxiPoints.ElementAtOrDefault(1).Position, p2) < distance)).FirstOrDefault();
        }

        public TaxiPath FindCloseTaxiEdge(GeoPoint p2, float distance = 0.01f)
        {
            // Matches the first path whose first or second point lies within distance NM of p2.
            return TaxiPaths.Where(tp => Geo.DistanceNM(tp.TaxiPoints.ElementAtOrDefault(0).Position, p2) < distance || Geo.DistanceNM(tp.TaxiPoints.ElementAtOrDefault(1).Position, p2) < distance).FirstOrDefault();
        }

        public TaxiPoint FindClosestTaxiPoint(GeoPoint p, float max_dist)
        {
            var ret = FindClosestTaxiPoint(p);
            // Returns null when there are no taxi points or the closest one is farther than
            // max_dist. Because the test is written as !(<=), a NaN distance also yields null.
            return ret == null || !(Geo.DistanceNM(ret.Position,p) <= max_dist) ? null : ret;
        }
        public TaxiPoint FindClosestTaxiPoint(GeoPoint p)
        {
            // Sorts every taxi point by its distance to p and takes the first, so the cost grows
            // with the number of points.
            return TaxiPoints.OrderBy(x => Geo.DistanceNM(x.Position, p)).FirstOrDefault();
        }
        public TaxiPoint FindNextClosestTaxiPoint(GeoPoint p, TaxiPoint omit)
        {
            // Excludes points matching omit and ranks the rest by their distance from omit's
            // position.
            return TaxiPoints.Where(x => !x.Matches(omit)).OrderBy(x => Geo.DistanceNM(x.Position,omit.Position)).FirstOrDefault();
        }
        public TaxiPath FindTaxiEdge(TaxiPoint start, TaxiPoint end)
        {
            // Direction matters here: start must match the path's first point and end must match
            // its second.
            return TaxiPaths.Where(tp => tp.TaxiPoints.ElementAtOrDefault(0).Matches(start) && tp.TaxiPoints.ElementAtOrDefault(1).Matches(end)).FirstOrDefault();
        }


        /// <summary>
        /// Finds first runway taxipath nearest to point.
        /// Does not use the full geometry, and should not be relied on for anything but finding Hold Shorts
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public Runway FindNearestRunwayPath(GeoPoint position)
        {
            // Keeps hold-short points whose label is an existing runway's name and that lie within
            // 0.15 NM of that runway's edge. It takes the point nearest to position and returns
            // the runway named by its label.
            return TaxiPoints.Where(tp => tp.PtType == TaxiPointType.Hold_Short && Runways.Any(r => r.Name == tp.Label) && Math.Abs(Runways.FirstOrDefault(r => r.Name == tp.Label).DistanceFromRunwayEdgeNM(tp.Position)) < .15f).OrderBy(tp => tp.Position.DistanceTo(position))
                .Select(rhs => Runways.Where(y => y.Name == rhs.Label).FirstOrDefault()).FirstOrDefault();
        }

        public IEnumerable<Runway> FindParallelRunways(Runway targetRwy)
        {
            // A heading of 0 on either runway excludes it. Otherwise, runways within 5 degrees of
            // targetRwy's heading, in either turn direction, count as parallel.
            return Runways.Where(rwy =>
                targetRwy.RwyHeading != 0 && rwy.RwyHeading != 0 &&
                Math.Abs(Geo.TurnToBearingDegrees(rwy.RwyHeading, targetRwy.RwyHeading)) <= 5);
        }

        public IEnumerable<TaxiPath> FindExitTaxipaths(Runway targetRwy)
        {
            // A path qualifies when its heading is within 5 degrees of the runway's heading. It
            // must also either contain the runway's name, or have a Runway field naming a runway
            // whose turn from targetRwy's heading is at most 5 degrees.
            return
                TaxiPaths.Where(
                    tp =>
                        Math.Abs(Geo.TurnToBearingDegrees((float) targetRwy.RwyHeading, tp.RwyHeading)) <= 5 &&
                        (tp.ContainsRunway(targetRwy.Name) ||
                         (Runways.Where(
                             rwy =>
                                 (Geo.TurnToBearingDegrees((float) targetRwy.RwyHeading, rwy.RwyHeading) <= 5) &&
                                 rwy.Name == tp.Runway).Any())));
        }

        public Runway FindAnyRunway(string runway)
        {
            // An exact name match wins. Otherwise the first runway whose name ends with the given
            // text is returned, so a shorter designator can still match.
            return Runways.Where(x => x.Name == runway).FirstOrDefault() ?? Runways.Where(r => r.Name.EndsWith(runway)).FirstOrDefault();
        }

        public Runway FindMatchingRunway(String runway)
        {
            float wind_dir;
            float wind_vel;
            // Reads the current primary wind. The exact name match is tried first, and the
            // wind-based choice is only the fallback, restricted to the same name.
            Sim.TryGetPrimaryWind(out wind_dir, out wind_vel);
            return Runways.Where(x => x.Name == runway).FirstOrDefault() ?? RunwayForWind(wind_dir,wind_vel,(x => x.Name == runway));
        }

        public Runway MatchingDepartureRunway(String runway)
        {
            float wind_dir;
            float wind_vel;
            Sim.TryGetPrimaryWind(out wind_dir, out wind_vel);
            // Works like FindMatchingRunway but searches Departures first. In the wind fallback it
            // requires a Length of at least 3000, and RunwayForWind drops that filter if no runway
            // passes it.
            return Departures.Where(x => x.Name == runway).FirstOrDefault() ?? RunwayForWind(wind_dir, wind_vel, (x => x.Name == runway), (x => x.Length >= 3000));
        }

        public Runway RunwayForWind(float wind_dir, float wind_vel, Func<Runway, bool> predicate = null, Func<Runway,bool> extraPredicate = null)
        {
            // Both limits scale with wind speed. For 20 kt the crosswind limit is 10 and the
            // tailwind limit is 24. At 0 kt both limits are 0, and a runway's factors of 0 are
            // within them.
            int MAX_CROSSWIND = (int)(wind_vel / 2.0f);
            int MAX_TAILWIND = (int)(wind_vel * 1.2f);
            // Runways over either wind limit are dropped. The rest are ranked by having an
            // approach of each ApprTypePrecedence entry in turn, then by a Length of at least
            // 5000, then by a heading within 90 degrees of the wind direction, then by smaller
            // tailwind and crosswind factors.
            var ret = (from r in Runways
                        where ((r.TailwindFactor <= MAX_TAILWIND && r.CrosswindFactor <= MAX_CROSSWIND)) &&
                              (predicate == null || predicate(r)) && (extraPredicate == null || extraPredicate(r))
                        let rdiff = Geo.TurnToBearingDegrees(r.RwyHeading, wind_dir)
                        orderby r.Approaches.Any(appr => appr.TypeStr == DataMgr.ApprTypePrecedence[0]) descending, r.Approaches.Any(appr => appr.TypeStr == DataMgr.ApprTypePrecedence[1]) descending, r.Approaches.Any(appr => appr.TypeStr == DataMgr.ApprTypePrecedence[2]) descending, r.Approaches.Any(appr => appr.TypeStr == DataMgr.ApprTypePrecedence[3]) descending, r.Approaches.Any(appr => appr.TypeStr == DataMgr.ApprTypePrecedence[4]) descending, r.Length >= 5000 descending, rdiff < 90 && rdiff > -90 descending, (decimal)wind_vel * r.TailwindFactor ascending, 3 * r.CrosswindFactor ascending
                        select r).FirstOrDefault();
            // Retries once without extraPredicate; the retry passes none, so the recursion stops
            // there. For example, a departure request whose only fitting runway has a Length of
            // 2500 fails the 3000 filter and is then found by the retry.
            if (extraPredicate != null)
            {
                return ret ?? RunwayForWind(wind_dir, wind_vel, predicate);
            }
            return ret;
        }


        /// <summary>
        /// Given aircraft parameters, return the minimum required length of the chosen runway.
        /// </summary>
        /// <param name="bearing"></param>
        /// <param name="mtow"></param>
        /// <param name="mlw"></param>
        /// <returns></returns>
        public int RunwayLengthRequired(int bearing, int mtow, int mlw)
        {
            // Delegates the calculation to a new SimConnectData instance on each call.
            return new SimConnectData().RunwayLengthRequired(bearing,mtow,mlw);
        }

        public bool AnyRunwayFeasibilityMatches(Func<Runway, bool> func)
        {
            // True when at least one runway allows full operations and also satisfies func; false
            // for an airport with no runways.
            return Runways.Any(rw => rw.FullOpsPossible() && func(rw));
        }
        #endregion
        #region Generators

        /// <summary>
        /// Provides a semi-permanent list of possible destination airports.
        /// Gathers airports that are within max_dist nm of position.
        /// </summary>
        public void EvaluateNearbyAirports(GeoPoint position, int max_dist = 150)
        {
            EDLogger.Log(string.Format("Looking for airports for a player at {0}",position.ToString()));
            // Starts with max_dist and, while fewer than five ICAOs come back, retries 50 NM wider
            // each time. For example, with the default of 150 the retries use 200, then 250, and
            // so on.
            var new_airports = DataMgr.GetICAOs(position, max_dist);
            if(new_airports.Count() < 5)
            {
                // indicate this is a sparsely populated area & raise the radius.
                int radius = max_dist + 50;
                do
                {
                    EDLogger.Log("Found too few airports, widening search to " + radius + "nm. Please wait.");
                    new_airports = DataMgr.GetICAOs(position, radius);
                    radius += 50;
                } while(new_airports.Count() < 5);
            }
            // Hands the found ICAOs to OBAirportPayloadHandler's cache; the logged count is read
            // back from its Airports array.
            OBAirportPayloadHandler.CacheAirport(new_airports.ToArray());
            EDLogger.Log("Found " + OBAirportPayloadHandler.Airports.Length + " airports");
        }
        #endregion

        #region Debugging helpers
        
        /// <summary>
        /// Prints to the debug window the closest hold shorts and hold lines.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="distance"></param>
        public TaxiPath DebugClosestPoints(GeoPoint position, int distance)
        {
            TaxiPath ret = null;
            // Considers only points that have a LabelEnd and lie within distance NM. A "|" after a
            // name marks a point that lies on a hold-line path.
            var points =
                TaxiPoints.Where(tp => tp.LabelEnd != null && Geo.DistanceNM(tp.Position, position) < distance);
            EDLogger.Log("HOLDSHORTS (| = hold line");
            foreach (var point in points)
            {
                EDLogger.Log(point.LabelOrAlt + (point.TaxiPaths.Any(tp => tp.isHoldLine)?"|":""));
            }
            var lines =
                TaxiPaths.Where(tp => tp.LabelEnd != null && tp.isHoldLine &&
                                      (Geo.DistanceNM(tp.TaxiPoints.ElementAtOrDefault(0).Position, position) < distance ||
                                       Geo.DistanceNM(tp.TaxiPoints.ElementAtOrDefault(1).Position, position) < distance));
            EDLogger.Log("HOLDLINES");
            foreach (var line in lines)
            {
                EDLogger.Log(line.LabelOrAlt);
                // The returned path is the last listed hold line whose points are all hold shorts,
                // or null if there is none.
                if (line.TaxiPoints.All(x => x.PtType == TaxiPointType.Hold_Short))
                    ret = line;
            }
            return ret;
        }
        #endregion
    }
}
