/*
 * Plans flight routes between two airports over an airway network held in static state. A call to
 * FindRoutes or FindRoute first records the airports, runways and airway type.
 * LoadAirwaySegmentsAndFixes then fills procSegments with airway legs and RouteFixes with their
 * fixes, and adds departure and arrival connectors to SIDProcConns and STARProcConns.
 * FindShortestRoute runs a lowest-score-first search over procSegments, scoring legs by length and
 * by how far they stray from the line to the goal, and rebuilds the path from DicSegPrev and
 * DicParent. Every list and dictionary is static and reset per call, so calls must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using P2ADataLinq.DataModel;

namespace P2ADataLinq
{
    public class RouteFinder
    {
        static string routeDbPath;

        /// <summary>
        /// Chosen per call. It selects the airway layer that is loaded and widens the distance
        /// windows for Jet and Both.
        /// </summary>
        private static P2AEnums.AirwayType awyType;

        static bool assignSid = false;
        /// <summary>
        /// Read while loading. When true, LoadAirwaySegmentsAndFixes builds departure connectors
        /// from the runway's SIDs, and FindRoute adds those connectors to procSegments; AssignSTAR
        /// works the same way for STARs.
        /// </summary>
        public static bool AssignSID { get => assignSid; set => assignSid = value; }
        static bool assignStar = false;
        public static bool AssignSTAR { get => assignStar; set => assignStar = value; }
        static Approach appr = null;
        /// <summary>
        /// Approach used to end the route. LoadDestinationAirwayConnectors replaces it when it is
        /// null or belongs to another airport.
        /// </summary>
        public static Approach approach { get => appr; set => appr = value; }

        /// <summary>
        /// Set by FindRoutes and FindRoute. Every loading and search helper reads these fields, so
        /// one of those two methods must run before the helpers.
        /// </summary>
        static Airport depAirport = null;
        static Runway depRunway = null;
        static Airport destAirport = null;
        static Runway destRunway = null;

        static SIDSegment selSID = null;
        static Data.RouteSegment selSIDPC = null;
        public static SIDSegment selectedSID { get => selSID; set => selSID = value; }
        public static Data.RouteSegment selectedSIDPC {get => selSIDPC; set => selSIDPC = value; }

        static STARSegment selSTAR = null;
        static Data.RouteSegment selSTARPC = null;
        public static STARSegment selectedSTAR { get => selSTAR; set => selSTAR = value; }
        public static Data.RouteSegment selectedSTARPC { get => selSTARPC; set => selSTARPC = value; }

        static List<NavFix> activeLNavFixes = new List<NavFix>();
        /// <summary>
        /// Nodes of the search: the distinct fixes of the loaded airway legs, plus the approach or
        /// runway-extension point added by LoadDestinationAirwayConnectors.
        /// </summary>
        static List<Data.RouteFix> RouteFixes = new List<Data.RouteFix>();
        static List<Data.RouteFix> FilteredRouteFixes = new List<Data.RouteFix>();
        /// <summary>
        /// Edges of the search. Besides airway legs, it gains the connectors and direct legs added
        /// during loading and searching. These stay until the next FindRoutes or FindRoute call
        /// clears the list.
        /// </summary>
        static List<Data.RouteSegment> procSegments = new List<Data.RouteSegment>();

        /// <summary>
        /// Candidate legs that leave the departure runway and that join the arrival runway.
        /// FindRoutes pairs every start connector with every end connector.
        /// </summary>
        static List<Data.RouteSegment> SIDProcConns = new List<Data.RouteSegment>();
        static List<Data.RouteSegment> STARProcConns = new List<Data.RouteSegment>();
        /// <summary>
        /// Connectors whose Distance GetStartFix has already lengthened, so that repeated searches
        /// do not add the gap a second time.
        /// </summary>
        static HashSet<Data.RouteSegment> startFixGapAdded = new HashSet<Data.RouteSegment>();

        /// <summary>
        /// Back-pointers for rebuilding the path, keyed by RouteFix.Id: the fix each fix was
        /// reached from, and the leg used to get there. A null entry marks the search start.
        /// </summary>
        static Dictionary<uint, Data.RouteFix> DicParent = new Dictionary<uint, Data.RouteFix>();
        static Dictionary<uint, Data.RouteSegment> DicSegPrev = new Dictionary<uint, Data.RouteSegment>();

        /// <summary>
        /// Fixes already expanded. openFix holds the fixes waiting to be expanded, which are picked
        /// by lowest RoutingScore.
        /// </summary>
        static List<Data.RouteFix> closedFix = new List<Data.RouteFix>();

        static List<Data.RouteFix> openFix = new List<Data.RouteFix>();

        static List<RouteCandidate> rts = new List<RouteCandidate>();

        /// <summary>
        /// Each planning call clears this list before filling it.
        /// </summary>
        public static List<RouteCandidate> Routes { get => rts; set => rts = value; }

        /// <summary>
        /// Only stores the path. Route data is read through Data.DataMgr.
        /// </summary>
        public static void LoadRoutePlanningData(string dbPath)
        {
            routeDbPath = dbPath;
        }


        /// <summary>
        /// Returns candidates sorted lowest Score first, or an empty list when no departure
        /// connector could be joined to an arrival connector. Each start connector is paired with
        /// each end connector. A pair gives a candidate when the search finds a path between them,
        /// or when their facing fixes lie under 100 NM apart. The static AssignSID and AssignSTAR
        /// properties decide how the connectors are built.
        /// </summary>
        public static List<RouteCandidate> FindRoutes(string depICAO, string destICAO, string depRwyName,
            string destRwyName, P2AEnums.AirwayType AwyType, Approach appr = null,
            bool AddSID = false, bool AddSTAR = false)
        {
            // The helpers read these static fields, so they must be set before
            // LoadAirwaySegmentsAndFixes runs.
            awyType = AwyType;
            Routes.Clear();
            depAirport = Data.DataMgr.GetAirport(depICAO);
            destAirport = Data.DataMgr.GetAirport(destICAO);
            depRunway = depAirport.GetRunway(depRwyName);
            destRunway = destAirport.GetRunway(destRwyName);
            approach = appr;
            //load the airways near departure and destination
            procSegments.Clear();
            SIDProcConns.Clear();
            STARProcConns.Clear();
            // startFixGapAdded is reset as well, so each connector's distance is lengthened at
            // most once per call.
            startFixGapAdded.Clear();

            // Fills procSegments, RouteFixes and both connector lists, using the fields set above.
            LoadAirwaySegmentsAndFixes();

            // Only start connectors whose last fix is abeam the runway-to-runway line are used.
            // They join procSegments so the search can travel them.
            var startConns = SIDProcConns.Where(x => x.LastFix.Position.IsAbeamSegment(depRunway.Position, destRunway.Position)).ToList();
            procSegments.AddRange(startConns);

            // End connectors are kept by the same test, applied to their first fix.
            var endConns = STARProcConns.Where(x => x.FirstFix.Position.IsAbeamSegment(depRunway.Position, destRunway.Position)).ToList();
            procSegments.AddRange(endConns);

            foreach (var fromSeg in startConns)
            {
                foreach (var toSeg in endConns)
                {
                    // An empty result means either no path exists, or no network fix could stand
                    // for the start connector's last fix.
                    var newSegList = FindShortestRoute(fromSeg, toSeg);
                    if (newSegList.Count == 0)
                    {
                        // With no network path, the two connectors are joined by a direct leg if
                        // their facing fixes are under 100 NM apart. For example, fixes 80 NM
                        // apart give a three-leg route, and fixes 120 NM apart give none.
                        if (fromSeg.LastFix.Position.DistanceTo(toSeg.FirstFix.Position) < 100)
                        {
                            newSegList.Add(fromSeg);
                            var newject = new Data.RouteSegment(fromSeg.LastFix.Identifier + "->" + toSeg.FirstFix.Identifier,
                                null, fromSeg.LastFix, toSeg.FirstFix, fromSeg.LastFix.Position.DistanceTo(toSeg.FirstFix.Position),
                                P2AEnums.ProcSegmentType.Direct, P2AEnums.AirwayType.Both, P2AEnums.AirwaySegmentDirection.Both);
                            // The direct leg's routing score is just its length, with no off-track
                            // weighting.
                            newject.RoutingScore = newject.Distance;
                            newSegList.Add(newject);
                            newSegList.Add(toSeg);

                        }
                    }
                    else
                    {
                        // The search returns only the middle legs, so the connectors are placed at
                        // both ends.
                        newSegList.Insert(0, fromSeg);
                        newSegList.Add(toSeg);
                    }

                    if (newSegList.Count > 0)
                    {
                        RouteCandidate RC = new RouteCandidate { Segs = newSegList, DepICAO = depICAO, DestICAO = destICAO };
                        if (fromSeg != null)
                        {
                            if (fromSeg.Owner != null)
                            {

                                // An exact type test. The SID, or the STAR below, is recorded only
                                // when the connector's owner is exactly that class, not a derived
                                // class or an airport.
                                if (fromSeg.Owner.GetType() == typeof(Data.SID))
                                {
                                    RC.sid = (Data.SID)fromSeg.Owner;
                                }
                            }
                        }

                        if (toSeg != null)
                        {
                            if (toSeg.Owner != null)
                            {
                                if (toSeg.Owner.GetType() == typeof(Data.STAR))
                                {
                                    RC.star = (Data.STAR)toSeg.Owner;
                                }
                            }
                        }
                        Routes.Add(RC);
                    }
                }
            }

            // Pairs that produce the same route string collapse to the first one found.
            Routes = Routes.DistinctBy(x => x.RouteString).ToList();

            if (Routes.Count == 0)
            {
                return Routes;
            }
            // Scores are computed only after duplicates have been removed.
            foreach (var r in Routes)
            {
                r.CalcScore();
            }

            // Ascending order, so the best-scored candidate comes first. The returned list is a
            // new copy, not Routes itself.
            return Routes.OrderBy(x => x.Score).ToList();
        }


        /// <summary>
        /// Plans one route through the network, from the fix named by the departure ICAO code to
        /// the fix named by the destination code, and returns its route string. Unlike FindRoutes,
        /// it pairs no connectors.
        /// </summary>
        public static string FindRoute(string depICAO, string destICAO, string depRwyName,
        string destRwyName, P2AEnums.AirwayType AwyType)
        {
            awyType = AwyType;
            Routes.Clear();

            depAirport = Data.DataMgr.GetAirport(depICAO);
            destAirport = Data.DataMgr.GetAirport(destICAO);
            depRunway = depAirport.GetRunway(depRwyName);
            destRunway = destAirport.GetRunway(destRwyName);

            //load the airways near departure and destination
            procSegments.Clear();
            SIDProcConns.Clear();
            STARProcConns.Clear();

            LoadAirwaySegmentsAndFixes();

            // The connectors become searchable legs only when the matching flag is set.
            if (AssignSID)
            {
                procSegments.AddRange(SIDProcConns);
            }

            if (AssignSTAR)
            {
                procSegments.AddRange(STARProcConns);
            }

            //Now find the shortest of all these routes and add it to the Routes global variable
            var DepFix = RouteFixes.Where(x => x.Identifier == depICAO).FirstOrDefault();
            var DestFix = RouteFixes.Where(x => x.Identifier == destICAO).FirstOrDefault();
            List<Data.RouteSegment> newSegList = null;
            // Both airports must appear as network fixes under their ICAO codes. Otherwise the
            // candidate is built with null Segs.
            if (DepFix != null && DestFix != null)
            {
                newSegList = FindShortestRoute(DepFix, DestFix);
            }
            var newrt = new RouteCandidate { Segs = newSegList, DepICAO = depICAO, DestICAO = destICAO };
            Routes.Add(newrt);
            // The candidate is scored and added to Routes even when no path was found.
            newrt.CalcScore();

            return newrt.RouteString;
        }

        /// <summary>
        /// Removes, in place, legs that make too little progress toward the destination. Each leg
        /// from the second onward is compared with the leg before it, using the fix each lies
        /// furthest from the departure airport; the first leg is never removed. Marked legs are
        /// removed only at the end, so comparisons still use legs that will later be dropped.
        /// </summary>
        public static void CleanUpRoute(ref List<Data.RouteSegment> route)
        {
            var filteredRoutes = new List<Data.RouteSegment>();
            for (int i = 1; i < route.Count; i++)
            {
                Data.RouteSegment curSeg = route[i];
                Data.RouteSegment prev = route[i - 1];

                // depAirport and destAirport must have been set by an earlier planning call.
                Data.RouteFix curfix = curSeg.FurthestFix(depAirport.Position);
                Data.RouteFix prevfix = prev.FurthestFix(depAirport.Position);
                // A leg whose far fix repeats the previous leg's far fix adds nothing.
                if (curfix.Identifier == prevfix.Identifier)
                {
                    filteredRoutes.Add(curSeg);
                    continue; //remove duplicate
                }

                // The progress this leg makes toward the destination. For example, a previous fix
                // 200 NM out and this fix 150 NM out give 50. The leg is kept if it is 80 NM long,
                // since 50 is not under 40, and removed if it is 120 NM long, since 50 is under
                // 60.
                double diranglediff = prevfix.Position.DistanceTo(destAirport.Position) -
                                            curfix.Position.DistanceTo(destAirport.Position);
                if (diranglediff < 0 || diranglediff < curSeg.Distance / 2) //remove going in wrong direction or backtracking
                {
                    filteredRoutes.Add(curSeg);
                    continue;
                }
            }

            // RemoveAll drops every occurrence of a marked leg, including any earlier copy of the
            // same object.
            route.RemoveAll(x => filteredRoutes.Contains(x));
        }

        /// <summary>
        /// Builds the search graph for the current call. Airway legs are loaded within a radius of
        /// half the airport distance; for example, airports 345 NM apart give floor(172.5) = 172.
        /// Each leg becomes a two-fix RouteSegment, and RouteFixes is taken from those legs.
        /// Departure and arrival connectors are then built, either from procedures or from the
        /// network itself, according to AssignSID and AssignSTAR.
        /// </summary>
        public static void LoadAirwaySegmentsAndFixes()
        {
            List<P2ADataLinq.DataModel.AirwaySegment> airwaySegments = new List<P2ADataLinq.DataModel.AirwaySegment>();
            // Victor loads low airways, Jet loads high airways, and any other type loads both
            // layers.
            if (awyType == P2AEnums.AirwayType.Victor)
            {
                airwaySegments = Data.DataMgr.GetLoAirwaySegmentsAlongPath(depAirport.Position,
                            destAirport.Position,
                            Convert.ToInt32(Math.Floor(depAirport.Position.DistanceTo(destAirport.Position) / 2)));
            }
            else if (awyType == P2AEnums.AirwayType.Jet)
            {
                airwaySegments = Data.DataMgr.GetHiAirwaySegmentsAlongPath(depAirport.Position,
                            destAirport.Position,
                            Convert.ToInt32(Math.Floor(depAirport.Position.DistanceTo(destAirport.Position) / 2)));

            }
            else
            {
                airwaySegments = Data.DataMgr.GetAirwaySegmentsAlongPath(depAirport.Position,
                            destAirport.Position, Convert.ToInt32(Math.Floor(depAirport.Position.DistanceTo(destAirport.Position) / 2)));
            }

            // Legs are converted in parallel, so their order in procSegments can differ from run
            // to run.
            ParallelLoopResult rslt = Parallel.ForEach(airwaySegments, s =>
             {
                 // A leg whose conversion throws is left out, and the other legs continue.
                 try
                 {
                     var newSeg = new Data.RouteSegment
                     {
                         Identifier = s.Airway.Identifier,
                         Owner = s.Airway,
                         Fixes = new List<Data.RouteFix> { new Data.RouteFix (s.Fix1Identifier, s.NavFix1.Position),
                             new Data.RouteFix(s.Fix2Identifier, s.NavFix2.Position)  },

                         Distance = s.DistanceNM,
                         type = P2AEnums.ProcSegmentType.Airway,
                         AwyType = awyType,
                         Direction = s.Direction
                     };
                     // List is not thread-safe, so additions from the parallel workers are
                     // serialised by locking on the list itself.
                     lock (procSegments)
                     {
                         procSegments.Add(newSeg);
                     }
                 }
                 catch (Exception)
                 { }
             });

            // Taken here, before the connectors are built. Duplicates are removed using RouteFix's
            // own equality.
            RouteFixes = procSegments.Where(x => x != null).SelectMany(x => x.Fixes).Distinct().ToList();

            // The SID and STAR choices are independent, so procedure connectors and network
            // connectors can mix across the two ends.
            if (AssignSID)
            {
                AssignSIDtoRoute();
            }
            else
            {
                LoadDepartureAirwayConnectors(awyType);
            }
            // With AssignSTAR set, the approach connector from LoadDestinationAirwayConnectors is
            // not built.
            if (AssignSTAR)
            {
                AssignSTARtoRoute();
                return;
            }
            LoadDestinationAirwayConnectors(awyType);
        }

        /// <summary>
        /// Fills SIDProcConns with SID transitions from the departure runway, keeping at most five.
        /// Transitions whose identifier ends with an abeam network fix's identifier come first. If
        /// there are fewer than three, transitions with any fix abeam the airport line are added,
        /// furthest along track first. When no SID transition qualifies, a runway transition to a
        /// nearby network fix is made instead.
        /// </summary>
        private static void AssignSIDtoRoute()
        {
            var L_SIDs = new List<Data.SID>();

            L_SIDs = depRunway.SIDs;
            if (L_SIDs.Count > 0)
            {
                // A transition is kept when its identifier ends with the identifier of some
                // network fix that lies abeam the runway-to-runway line.
                var newSegs = L_SIDs
                    .SelectMany(c => c.ProcConnectors, (c, transSeg) => new { c, transSeg })
                    .Where(c => RouteFixes.Any(f => c.transSeg.Identifier.EndsWith(f.Identifier)
                        && f.Position.IsAbeamSegment(depRunway.Position, destRunway.Position)))
                    .Select(c => c.transSeg)
                    .ToList();

                // With fewer than three matches, the pool is widened with transitions that only
                // need one fix abeam the airport-to-airport line.
                if (newSegs.Count < 3)
                {
                    var altSID = L_SIDs
                        .SelectMany(c => c.ProcConnectors, (c, transSeg) => new { c, transSeg })
                        .Where(c => c.transSeg.Fixes.Any(f => f.Position.IsAbeamSegment(depAirport.Position, destAirport.Position)))
                        .Select(c => c.transSeg)
                        .DistinctBy(c => c.Identifier)
                        .OrderByDescending(c => Data.Geo.GetDistanceAlongTrackNM(depRunway.Position, destRunway.Position, c.LastFix.Position))
                        .ToList();

                    newSegs.AddRange(altSID);
                }

                // Removes the duplicates that the two passes can produce, keeping the first entry
                // for each identifier.
                newSegs = newSegs.DistinctBy(c => c.Identifier).ToList();

                // Transition fixes start unreached, because FindShortestRoute resets only the
                // fixes in RouteFixes.
                newSegs.SelectMany(x => x.Fixes).ToList().ForEach(x => x.RoutingScore = double.PositiveInfinity);
                // Ordered by how far along the runway-to-runway track each last fix lies, furthest
                // first.
                SIDProcConns.AddRange(newSegs.OrderByDescending(x => Data.Geo.GetDistanceAlongTrackNM(depRunway.Position,
                    destRunway.Position, x.LastFix.Position)));
                SIDProcConns.RemoveAll(x => x == null);

            }

            // Also reached when the runway has SIDs but none of them qualified.
            if (SIDProcConns.Count == 0)
            {
                // Picks the network fix nearest the departure runway, among fixes that are closer
                // to the destination runway than the departure runway is. Ties are broken by
                // off-track distance.
                Data.RouteFix firstfix = procSegments.Where(x => x != null)
                    .SelectMany(x => x.Fixes, (s, f) => new { s, f })
                    .Where(x => x.f.Position.DistanceTo(destRunway.Position) < depRunway.Position.DistanceTo(destRunway.Position))
                    .OrderBy(x => x.f.Position.DistanceTo(depRunway.Position))
                    .ThenBy(x => x.f.Position.DistanceOffTrackNM(depRunway.Position, destRunway.Position))
                    .Select(x => x.f)
                    .FirstOrDefault();
                // With no such fix there is no departure connector, and so no route.
                if (firstfix == null)
                {
                    return;
                }

                // A runway-to-fix leg owned by the departure airport. It starts at a fix named
                // from the ICAO code and the runway name.
                var newSeg = new Data.RouteSegment(depRunway.Name + "_" + firstfix.Identifier, depAirport,
                    new Data.RouteFix(depAirport.IcaoCode + "_" + depRunway.Name, depRunway.Position), firstfix,
                    depRunway.Position.DistanceTo(firstfix.Position),
                    P2AEnums.ProcSegmentType.RunwayTransition, P2AEnums.AirwayType.Terminal, P2AEnums.AirwaySegmentDirection.Both);

                newSeg.Fixes.ForEach(x => x.RoutingScore = double.PositiveInfinity);
                SIDProcConns.Add(newSeg);


            }
            // Above five connectors, only the five whose last fix lies closest to the
            // airport-to-airport course are kept, re-sorted by that off-course distance.
            if (SIDProcConns.Count > 5)
            {
                SIDProcConns = SIDProcConns.OrderBy(x => Math.Abs(Data.Geo.GetDistanceOffCourseNM(depAirport.Position,
                    destAirport.Position, x.LastFix.Position))).Take(5).ToList();
                SIDProcConns.RemoveAll(x => x == null);
            }
        }

        /// <summary>
        /// Fills STARProcConns with STAR transitions for the destination runway, keeping at most
        /// ten, and links each one to the network with a direct leg. A match needs an identifier
        /// that starts with the identifier of an abeam network fix lying within 75 NM of the
        /// course. With fewer than five matches, up to five transitions that start within 50 NM of
        /// the course are added.
        /// </summary>
        private static void AssignSTARtoRoute()
        {
            var L_STARs = new List<Data.STAR>();

            L_STARs = destRunway.STARs;
            if (L_STARs.Count > 0)
            {
                // The 75 NM limit is measured from the runway-to-runway course, while abeam is
                // tested against the airport-to-airport line.
                var newSegs = L_STARs.
                    SelectMany(c => c.ProcConnectors, (c, transSeg) => new { c, transSeg })
                    .Where(c => RouteFixes.Any(f => c.transSeg.Identifier.StartsWith(f.Identifier)
                        && f.Position.IsAbeamSegment(depAirport.Position, destAirport.Position)
                        && Math.Abs(Data.Geo.GetDistanceOffCourseNM(depRunway.Position, destRunway.Position, f.Position)) < 75))
                    .Select(c => c.transSeg)
                    .DistinctBy(c => c.Identifier).ToList();

                // The extra pool, like the main list, is ordered by how far each transition's
                // first fix lies off course, nearest first.
                if (newSegs.Count < 5)
                {
                    var altSTAR = L_STARs.
                        SelectMany(c => c.ProcConnectors, (c, transSeg) => new { c, transSeg })
                        .Where(c => Math.Abs(Data.Geo.GetDistanceOffCourseNM(depRunway.Position, destRunway.Position,
                            c.transSeg.FirstFix.Position)) < 50)
                        .Select(c => c.transSeg)
                        .DistinctBy(c => c.Identifier)
                        .OrderBy(c => Math.Abs(Data.Geo.GetDistanceOffCourseNM(destRunway.Position, depRunway.Position,
                            c.FirstFix.Position)))
                        .Take(5).ToList();

                    newSegs.AddRange(altSTAR);
                }

                newSegs = newSegs.DistinctBy(c => c.Identifier).ToList();

                // As for SIDs, procedure fixes start unreached, because the search resets only
                // RouteFixes.
                newSegs.SelectMany(x => x.Fixes).ToList().ForEach(x => x.RoutingScore = double.PositiveInfinity);
                STARProcConns.AddRange(newSegs.OrderBy(x => Math.Abs(Data.Geo.GetDistanceOffCourseNM(destRunway.Position,
                    depRunway.Position, x.FirstFix.Position))));

            }


            // Also reached when the runway has STARs but none of them qualified.
            if (STARProcConns.Count == 0)
            {
                // Picks the abeam network fix nearest the destination runway, with ties broken by
                // off-track distance.
                Data.RouteFix StarStartPoint = procSegments.Where(x => x != null)
                    .SelectMany(x => x.Fixes, (s, f) => new { s, f })
                    .Where(x => x.f.Position.IsAbeamSegment(depRunway.Position, destRunway.Position))
                    .OrderBy(x => x.f.Position.DistanceTo(destRunway.Position))
                    .ThenBy(x => x.f.Position.DistanceOffTrackNM(depRunway.Position, destRunway.Position))
                    .Select(x => x.f)
                    .FirstOrDefault();
                // With no such fix there is no arrival connector, and so no route.
                if (StarStartPoint == null)
                {
                    return;
                }

                // A fix-to-runway leg owned by the destination airport. It ends at a fix named
                // from the ICAO code and the runway name.
                var newSeg = new Data.RouteSegment(StarStartPoint.Identifier + "_" + destRunway.Name, destAirport,
                    StarStartPoint, new Data.RouteFix(destAirport.IcaoCode + "_" + destRunway.Name, destRunway.Position),
                    destRunway.Position.DistanceTo(StarStartPoint.Position),
                    P2AEnums.ProcSegmentType.RunwayTransition, P2AEnums.AirwayType.Terminal, P2AEnums.AirwaySegmentDirection.Both);

                newSeg.Fixes.ForEach(x => x.RoutingScore = double.PositiveInfinity);
                STARProcConns.Add(newSeg);
            }

            // Keeps the first ten, which in the sorted case are the ten nearest the course.
            if (STARProcConns.Count > 10)
            {
                STARProcConns = STARProcConns.Take(10).ToList();
            }

            // Each STAR entry is linked by a direct leg from the nearest abeam network fix with a
            // different identifier, so the search can enter the procedure; an entry with no such
            // fix gets no leg.
            foreach (var conn in STARProcConns.Where(x => RouteFixes.Any(f => !x.FirstFix.Identifier.StartsWith(f.Identifier))).ToList())
            {
                // Takes the nearest network fix whose identifier is not a prefix of the entry
                // fix's identifier, so the leg never joins a fix to itself.
                Data.RouteFix nearFix = RouteFixes
                    .Where(f => !conn.FirstFix.Identifier.StartsWith(f.Identifier)
                        && f.Position.IsAbeamSegment(depRunway.Position, destRunway.Position))
                    .OrderBy(f => f.Position.DistanceTo(conn.FirstFix.Position))
                    .ThenBy(f => f.Position.DistanceOffTrackNM(depRunway.Position, destRunway.Position))
                    .FirstOrDefault();
                if (nearFix == null)
                {
                    continue;
                }

                // The leg runs from the network fix to the STAR entry, carries the STAR's owner,
                // and goes into procSegments.
                var connSeg = new Data.RouteSegment(conn.FirstFix.Identifier + "_" + nearFix.Identifier, conn.Owner,
                    nearFix, conn.FirstFix, conn.FirstFix.Position.DistanceTo(nearFix.Position),
                    P2AEnums.ProcSegmentType.Direct, P2AEnums.AirwayType.Both, P2AEnums.AirwaySegmentDirection.Both);
                procSegments.Add(connSeg);
            }
        }

        /// <summary>
        /// Builds up to ten direct legs from the departure runway into the network and adds them to
        /// SIDProcConns. Candidate fixes must lie abeam the runway line and 10 to 50 NM from the
        /// runway, or 25 to 100 NM for Jet and Both. Their legs are ranked by off-course distance,
        /// then by along-track distance. Each leg is joined at the fix that NearestFix returns for
        /// the runway, which need not be the fix that met the window.
        /// </summary>
        public static void LoadDepartureAirwayConnectors(P2AEnums.AirwayType awyType)
        {
            int mindist = 10;
            int maxdist = 50;
            if ((awyType == P2AEnums.AirwayType.Jet) || (awyType == P2AEnums.AirwayType.Both))
            {
                mindist = 25;
                maxdist = 100;
            }

            var trns = procSegments.Where(x => x != null)
                .SelectMany(c => c.Fixes, (s, f) => new { s, f })
                .Where(c => Data.Geo.DistanceNM(c.f.Position, depRunway.Position) < maxdist
                    && Data.Geo.DistanceNM(c.f.Position, depRunway.Position) > mindist
                    && c.f.Position.IsAbeamSegment(depRunway.Position, destRunway.Position))
                .OrderBy(c => Math.Abs(Data.Geo.GetDistanceOffCourseNM(depRunway.Position, destRunway.Position, c.f.Position)))
                .ThenBy(c => Data.Geo.GetDistanceAlongTrackNM(depRunway.Position, destRunway.Position, c.f.Position))
                .Select(c => c.s)
                .DistinctBy(x => x.Identifier)
                .Take(10).ToList()
                .Select(x =>
                {
                    // The direct leg's Distance is the runway-to-fix distance. Owner is an empty
                    // string, so FindRoutes records no SID for this connector.
                    var nearest = x.NearestFix(depRunway.Position);
                    return new Data.RouteSegment()
                    {
                        Identifier = depRunway.Name + "_" + nearest.Identifier,
                        Owner = "",
                        Fixes = new List<Data.RouteFix> {
                            new Data.RouteFix(depAirport.IcaoCode + "_" + depRunway.Name, depRunway.Position),
                            new Data.RouteFix(nearest.Identifier, nearest.Position)
                        },
                        Distance = depRunway.Position.DistanceTo(nearest.Position),
                        type = P2AEnums.ProcSegmentType.Direct,
                        AwyType = P2AEnums.AirwayType.Direct,
                        Direction = P2AEnums.AirwaySegmentDirection.Both
                    };
                })
                .DistinctBy(x => x.Identifier)
                .OrderBy(x => Math.Abs(Data.Geo.GetDistanceOffCourseNM(depRunway.Position, destRunway.Position,
                    x.NearestFix(depRunway.Position).Position)))
                .ToList();

            // Runway-to-fix identifiers are deduplicated before this point, so two airways sharing
            // the same nearest fix give only one connector.
            SIDProcConns.AddRange(trns);
        }

        /// <summary>
        /// Builds the single arrival connector: a zero-length direct leg to the destination runway.
        /// It starts from the approach's first waypoint, or from a point 5 NM out on the runway's
        /// extended centreline. That start point is added to RouteFixes so the search can reach it
        /// as its goal.
        /// </summary>
        public static void LoadDestinationAirwayConnectors(P2AEnums.AirwayType awyType)
        {
            Data.RouteFix lastpoint = null;

            // Keeps the caller's approach only when it belongs to the destination airport.
            // Otherwise the runway's preferred IFR approach is used, which may be null. The choice
            // is written to the static approach property.
            if ((approach == null) || (approach._Airport.IcaoCode != destAirport.IcaoCode))
            {
                approach = destRunway.PreferredIFRApproach;
            }

            if (approach != null) //If we have an approach selected, we can connect the airway to it
            {
                if ((approach.FullWpts == null) || (approach.FullWpts.Count == 0))
                {
                    // Blocks the calling thread until the approach waypoints are built.
                    Task.WaitAll(new Task[] { approach.Build(false) }); //Build the approach if not already built
                }
                // The fix is named from the first waypoint and the procedure, with the active
                // transition appended when one is set.
                lastpoint = new Data.RouteFix(approach.FullWpts.First().Identifier+"_"+approach.ProcName, approach.FullWpts.First().Position);

                if (approach.ActiveTransition != null)
                {
                    lastpoint.Identifier += "_" + approach.ActiveTransitionName;
                }
            }
            else //If not create a fix extending the active runway
            {
                // The bearing is the reciprocal of the runway heading plus the magnetic variation,
                // wrapped to 0–360. For example, heading 270 and variation 10 give (270 + 180 +
                // 10) % 360 = 100.
                Data.GeoPoint pt = Data.Geo.GetLatLonOfRadialDistanceNM(destRunway.Position, ((destRunway.RwyHeading + 180 + destAirport.MagVariation) % 360), 5);
                lastpoint = new Data.RouteFix(destRunway.Name+"_Ext", pt);
            }

            // Added after RouteFixes was built, so the search resets its score like any network
            // fix.
            RouteFixes.Add(lastpoint);

            var rw = new Data.RouteFix(destAirport.IcaoCode+"_"+destRunway.Name, destRunway.Position);

            // The distance is 0, so this leg's length adds nothing to a candidate.
            var newSeg = new Data.RouteSegment(destAirport.IcaoCode + "_" + lastpoint.Identifier, null, lastpoint, rw, 0,
                P2AEnums.ProcSegmentType.Direct, P2AEnums.AirwayType.Both, P2AEnums.AirwaySegmentDirection.Both);

            STARProcConns.Add(newSeg);
        }

        /// <summary>
        /// Finds the network fix where a departure connector hands over. It first tries an exact
        /// identifier match with the connector's last fix, then the part before the first
        /// underscore. Failing both, it takes the nearest network fix within 50 NM (150 NM for Jet
        /// and Both) of the connector's second fix that is also closer to the destination. It
        /// returns null when all three fail. For example, a last fix "ABC_DEF" with no exact match
        /// is looked up as "ABC".
        /// </summary>
        static Data.RouteFix GetStartFix(Data.RouteSegment seg)
        {
            int maxdist = 50;
            if (awyType == P2AEnums.AirwayType.Jet || awyType == P2AEnums.AirwayType.Both)
            {
                maxdist = 150;
            }
            var startfix = RouteFixes.Where(x => x.Identifier == seg.LastFix.Identifier).FirstOrDefault();
            if (startfix == null)
            {
                if (seg.LastFix.Identifier.Contains("_"))
                {
                    startfix = RouteFixes.Where(x => x.Identifier == seg.LastFix.Identifier.Substring(0, seg.LastFix.Identifier.IndexOf("_"))).FirstOrDefault();
                }
            }
            if (startfix == null)
            {
                // Needs the connector to have at least two fixes, since Fixes[1] is read directly.
                var startfix1 = RouteFixes.Where(x => x.Position.DistanceTo(seg.Fixes[1].Position) < maxdist
                && x.Position.DistanceTo(destAirport.Position) < seg.Fixes[1].Position.DistanceTo(destAirport.Position))
                    .OrderBy(x => x.Position.DistanceTo(seg.Fixes[1].Position)).FirstOrDefault();
                if (startfix1 != null)
                {
                    // The gap to the substitute fix is added to this segment's distance, so the
                    // connector's length includes the jump, once however often it is searched.
                    if (startFixGapAdded.Add(seg))
                        seg.Distance += startfix1.Position.DistanceTo(seg.Fixes[1].Position);
                    // The substitute fix becomes the search start, while the connector still ends
                    // at its own last fix.
                    startfix = startfix1;
                }

            }
            return startfix;
        }

        /// <summary>
        /// Mirror of GetStartFix for an arrival connector. It matches the connector's first fix by
        /// identifier, or by the part before the first underscore. Failing that, it takes the
        /// nearest network fix within the same distance limit of Fixes[0] that is closer to the
        /// departure airport. When a substitute is found, a direct leg from it to the connector's
        /// first fix is added to procSegments. It returns null when nothing qualifies.
        /// </summary>
        static Data.RouteFix GetEndFix(Data.RouteSegment seg)
        {
            int maxdist = 50;
            if (awyType == P2AEnums.AirwayType.Jet || awyType == P2AEnums.AirwayType.Both)
            {
                maxdist = 150;
            }
            var endfix = RouteFixes.Where(x => x.Identifier == seg.FirstFix.Identifier
                || (seg.FirstFix.Identifier.Contains("_")
                    && x.Identifier == seg.FirstFix.Identifier.Substring(0, seg.FirstFix.Identifier.IndexOf("_")))).FirstOrDefault();
            if (endfix == null)
            {
                var startfix1 = RouteFixes.Where(x => x.Position.DistanceTo(seg.Fixes[0].Position) < maxdist
                && x.Position.DistanceTo(depAirport.Position) < seg.Fixes[0].Position.DistanceTo(depAirport.Position))
                    .OrderBy(x => x.Position.DistanceTo(seg.Fixes[0].Position)).FirstOrDefault();
                if (startfix1 != null)
                {
                    endfix = startfix1;
                    Data.RouteSegment ss = new Data.RouteSegment(endfix.Identifier + "_" + seg.FirstFix.Identifier, seg.Owner,
                        endfix, seg.FirstFix, endfix.Position.DistanceTo(seg.FirstFix.Position),
                        P2AEnums.ProcSegmentType.Direct, P2AEnums.AirwayType.Both, P2AEnums.AirwaySegmentDirection.Both);
                    procSegments.Add(ss);
                }

            }
            return endfix;
        }

        /// <summary>
        /// Searches from the network fix standing for startSeg's last fix to endSeg's first fix. It
        /// returns the legs between them, without the two connectors; an empty list means no path.
        /// Fixes are expanded lowest RoutingScore first, with leg costs set by FindCenterRoute. The
        /// goal also counts as reached at any fix whose identifier is a prefix of the end fix's
        /// identifier.
        /// </summary>
        public static List<Data.RouteSegment> FindShortestRoute(Data.RouteSegment startSeg, Data.RouteSegment endSeg)
        {
            // The back-pointers and the open set are shared statics, so each search starts from a
            // clean state.
            DicSegPrev.Clear();
            DicParent.Clear();
            openFix.Clear();
            closedFix.Clear();

            var finalRouteArr = new List<Data.RouteSegment>();

            // Every network fix starts unreached. Fixes outside RouteFixes keep the scores set
            // elsewhere.
            RouteFixes.ForEach(x => x.RoutingScore = double.PositiveInfinity);

            // This call can lengthen startSeg.Distance by the gap to a substitute fix.
            var beginRouteFix = GetStartFix(startSeg);

            var endRouteFix = endSeg.FirstFix;
            if (beginRouteFix == null || endRouteFix == null)
            {
                return finalRouteArr;
            }

            // Expanded fixes closer than this many NM to the goal get a direct leg to it.
            int mindist = 50;

            beginRouteFix.RoutingScore = 0;


            // The null entries mark the start, which ends the walk back through the pointers.
            DicSegPrev[beginRouteFix.Id] = null;
            DicParent[beginRouteFix.Id] = null;

            openFix.Add(beginRouteFix);

            while (openFix.Count > 0)
            {
                // Removes and returns the open fix with the lowest score.
                Data.RouteFix lastOfOpen = extractMinOpenFix(beginRouteFix, endRouteFix);

                if ((lastOfOpen == null) || (lastOfOpen.Identifier == endRouteFix.Identifier)
                    || (endRouteFix.Identifier.StartsWith(lastOfOpen.Identifier)))
                {
                    // A network fix reached in its place stands for the end fix, so the path is
                    // read back from the fix reached.
                    endRouteFix = lastOfOpen ?? endRouteFix;
                    break;
                }

                // The direct leg goes into procSegments. FindCenterRoute can follow it in this
                // round, and later searches in the same call can reuse it.
                if (lastOfOpen.Position.DistanceTo(endRouteFix.Position) < mindist)
                {
                    Data.RouteSegment newSeg = new Data.RouteSegment(lastOfOpen.Identifier + "_" +
                        endRouteFix.Identifier, endSeg.Owner, lastOfOpen,
                        endRouteFix, lastOfOpen.Position.DistanceTo(endRouteFix.Position),
                        P2AEnums.ProcSegmentType.Direct, P2AEnums.AirwayType.Both, P2AEnums.AirwaySegmentDirection.Both);
                    procSegments.Add(newSeg);
                }

                // Fixes are not checked against closedFix during relaxation, so a closed fix
                // reopens if a cheaper way to it is found.
                closedFix.Add(lastOfOpen);
                FindCenterRoute(lastOfOpen, endRouteFix, beginRouteFix);
            }


            //Let us reconstruct the answer by parent pointer stored 
            //  in the direction we reversed than will give the solution in
            //  correct direction 
            if (!DicSegPrev.ContainsKey(endRouteFix.Id))
            {
                // The goal was never reached, so there is no path.
                return finalRouteArr;
            }
            // Walks back from the goal, prepending each leg, until the start's null entries are
            // reached.
            Data.RouteSegment cur = DicSegPrev[endRouteFix.Id];
            Data.RouteFix parent = DicParent[endRouteFix.Id];

            while ((cur != null) && (parent != null))
            {
                finalRouteArr.Insert(0, cur);
                cur = DicSegPrev[parent.Id];
                var newparent = DicParent[parent.Id];
                parent = newparent;
            }

            return finalRouteArr;
        }

        /// <summary>
        /// The same search between two given fixes, but with no direct legs to the goal, and
        /// stopping only on an identifier equal to EndFix's. FindRoute uses it with fixes named by
        /// ICAO codes.
        /// </summary>
        public static List<Data.RouteSegment> FindShortestRoute(Data.RouteFix StartFix, Data.RouteFix EndFix)
        {
            DicSegPrev.Clear();
            DicParent.Clear();
            openFix.Clear();
            closedFix.Clear();

            var finalRouteArr = new List<Data.RouteSegment>();

            RouteFixes.ForEach(x => x.RoutingScore = double.PositiveInfinity);

            StartFix.RoutingScore = 0;


            DicSegPrev[StartFix.Id] = null;
            DicParent[StartFix.Id] = null;

            openFix.Add(StartFix);

            while (openFix.Count > 0)
            {
                Data.RouteFix lastOfOpen = extractMinOpenFix(StartFix, EndFix);

                // extractMinOpenFix returns non-null here, because the loop runs only while
                // openFix has entries.
                if (lastOfOpen.Identifier == EndFix.Identifier)
                {
                    // Another fix of the same identifier stands for the end fix.
                    EndFix = lastOfOpen;
                    break;
                }

                closedFix.Add(lastOfOpen);
                FindCenterRoute(lastOfOpen, EndFix, StartFix);
            }


            //Let us reconstruct the answer by parent pointer stored 
            //  in the direction we reversed than will give the solution in
            //  correct direction 
            if (!DicSegPrev.ContainsKey(EndFix.Id))
            {
                // The end fix was never reached, so there is no path.
                return finalRouteArr;
            }
            Data.RouteSegment cur = DicSegPrev[EndFix.Id];
            Data.RouteFix parent = DicParent[EndFix.Id];

            while ((cur != null) && (parent != null))
            {
                finalRouteArr.Insert(0, cur);
                cur = DicSegPrev[parent.Id];
                var newparent = DicParent[parent.Id];
                parent = newparent;
            }

            return finalRouteArr;
        }

        /// <summary>
        /// Relaxes the legs leaving lastOfOpen. A leg qualifies when one of its fixes lies within 1
        /// NM of lastOfOpen and matches it, either by the same identifier or by an identifier that
        /// lastOfOpen's starts with. Its other fix must also be abeam the line from lastOfOpen to
        /// EndFix. Each leg costs its length times its far fix's ratio of off-course to along-track
        /// distance. A cheaper total updates the far fix, its back-pointers and openFix.
        /// </summary>
        static void FindCenterRoute(Data.RouteFix lastOfOpen, Data.RouteFix EndFix, Data.RouteFix startFix)
        {
            // Forward legs are entered only at their first fix, and backward legs only at their
            // last fix. In both cases the exit fix must be the one NearestFix gives for the
            // destination runway.
            var nextSegs = procSegments.Where(x => x != null)
                .SelectMany(x => x.Fixes, (s, f) => new { s, f })
                .Where(x => (x.f.Identifier == lastOfOpen.Identifier || lastOfOpen.Identifier.StartsWith(x.f.Identifier))
                    && x.s.OtherFix(x.f).Position.IsAbeamSegment(lastOfOpen.Position, EndFix.Position)
                    && x.f.Position.DistanceTo(lastOfOpen.Position) < 1d
                    && (x.s.Direction == P2AEnums.AirwaySegmentDirection.Both
                        || (x.s.Direction == P2AEnums.AirwaySegmentDirection.Forward
                            && x.f.Identifier == x.s.FirstFix.Identifier
                            && x.s.LastFix.Identifier == x.s.NearestFix(destRunway.Position).Identifier)
                        || (x.s.Direction == P2AEnums.AirwaySegmentDirection.Backward
                            && x.f.Identifier == x.s.LastFix.Identifier
                            && x.s.FirstFix.Identifier == x.s.NearestFix(destRunway.Position).Identifier)))
                .Select(x => x.s)
                .ToList();

            // When the direction rules leave nothing, any leg that passes the match, abeam and 1
            // NM tests is allowed, whatever its direction.
            if (nextSegs.Count == 0)
            {
                nextSegs = procSegments.Where(x => x != null)
                    .Where(x => x.Fixes.Any(f => (f.Identifier == lastOfOpen.Identifier || lastOfOpen.Identifier.StartsWith(f.Identifier))
                        && x.OtherFix(f).Position.IsAbeamSegment(lastOfOpen.Position, EndFix.Position)
                        && f.Position.DistanceTo(lastOfOpen.Position) < 1d))
                    .ToList();
            }

            foreach (var param in nextSegs)
            {
                // The far end is the first fix whose identifier is not a prefix of lastOfOpen's
                // identifier, or the other way round. Failing that, it is any fix with a different
                // identifier.
                var endfix = param.Fixes
                    .Where(c => !c.Identifier.StartsWith(lastOfOpen.Identifier) && !lastOfOpen.Identifier.StartsWith(c.Identifier))
                    .FirstOrDefault();

                if (endfix == null)
                {
                    endfix = param.Fixes
                        .Where(c => c.Identifier != lastOfOpen.Identifier)
                                .FirstOrDefault();
                }

                // The score is written onto the leg object itself, overwriting the value from any
                // earlier expansion.
                param.RoutingScore = param.Distance;

                // Both distances are measured along the line from the fix being expanded to the
                // goal.
                var adt = Data.Geo.GetDistanceAlongTrackNM(lastOfOpen.Position, EndFix.Position, endfix.Position);
                var ofc = Math.Abs(Data.Geo.GetDistanceOffCourseNM(lastOfOpen.Position, EndFix.Position, endfix.Position));
                double adtdptratio;

                // A zero, negative or NaN along-track value fails this test and gives a ratio of
                // 2, doubling the leg's cost. For example, a 40 NM leg whose far fix is 30 NM
                // along and 6 NM off gives 6 / 30 = 0.2, so its cost is 8. A far fix lying on the
                // line costs 0.
                if (adt != double.NaN && adt > 0)
                {
                    adtdptratio = ofc / adt;
                }
                else
                {
                    adtdptratio = 2;
                }
                if (adtdptratio < 0)
                {
                    adtdptratio = 2;
                }
                if (adtdptratio != double.NaN)
                {
                    param.RoutingScore *= adtdptratio;
                }
                // Costs accumulate from lastOfOpen's score, which is 0 at the start.
                var newcost = param.RoutingScore + lastOfOpen.RoutingScore;

                // Ties keep the path found first.
                if (newcost < endfix.RoutingScore)
                {
                    endfix.RoutingScore = newcost;
                    DicSegPrev[endfix.Id] = param;
                    DicParent[endfix.Id] = lastOfOpen;
                    // Any open entry with the same identifier is replaced, so the open set holds
                    // one entry per identifier.
                    if (openFix.Any(x => x.Identifier == endfix.Identifier))
                    {
                        openFix.RemoveAll(c => c.Identifier == endfix.Identifier);
                    }

                    openFix.Add(endfix);
                }
            }
        }

        //
        // Summary:
        //     Removes and returns the open fix closest to the track between c1 and c2
        //     that is not further from c2 than c1 is.
        //
        static Data.RouteFix extractMinTrackOpenFix(Data.RouteFix c1, Data.RouteFix c2)
        {
            var Fix = openFix
                .OrderBy(x => Math.Abs(Data.Geo.GetDistanceOffCourseNM(c1.Position, c2.Position, x.Position)))
                .Where(x => x.Position.DistanceTo(c2.Position) <= c1.Position.DistanceTo(c2.Position))
                .FirstOrDefault();
            // When no open fix is close enough, Fix is null, nothing is removed, and null is
            // returned.
            openFix.Remove(Fix);
            return Fix;
        }

        //
        // Summary:
        //     Removes and returns the open fix with the lowest routing score.
        //
        static Data.RouteFix extractMinOpenFix(Data.RouteFix c1, Data.RouteFix c2)
        {
            if (openFix == null || openFix.Count == 0)
            {
                return null;
            }
            // Ties go to the fix added earliest, since OrderBy is stable. Each call sorts the
            // whole open set.
            var Fix = openFix.OrderBy(x => x.RoutingScore).First();
            openFix.Remove(Fix);
            return Fix;
        }
    }
}
