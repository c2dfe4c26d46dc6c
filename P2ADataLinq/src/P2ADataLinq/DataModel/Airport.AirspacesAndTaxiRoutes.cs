/*
 * Lazily loads an airport's airspaces and runways through DataMgr and plans taxi routes over its
 * taxi network. The runway-level FindTaxiRoute tries a chain of fallbacks, and each step calls the
 * point-level FindTaxiRoute. That method filters the usable paths, starts at the network point
 * nearest the aircraft, widens a radius around the destination and runs FindShortestRoute from
 * each candidate end back to the aircraft. FindShortestRoute scores fTaxiPtsList and shares
 * routing maps with it, so the point-level method must have filled that list first. The shortest
 * result is reversed, given a stub to the exact destination and renamed, and CalculatingTaxiRoutes
 * stays raised while the search runs.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    public partial class Airport
    {
        #region " Variables "

        #region Serializable Variables
        /// <summary>
        /// The lowest AirspaceTypeId among the loaded airspaces, cast to the enum, or Unknown when
        /// there are none; it is recomputed on each read, e.g. ids 3 and 1 give type 1.
        /// </summary>
        public AirspaceType AirspaceType
        {
            get
            {
                if (Airspaces.Count > 0)
                {
                    fAirspaceType = (AirspaceType)(Airspaces.Min(a => a.AirspaceTypeId));
                }
                else
                {
                    fAirspaceType = AirspaceType.Unknown;
                }
                return fAirspaceType;
            }
        }

        public List<Airspace> Airspaces
        {
            get
            {
                // Loaded from DataMgr on first read; if the load gives null it is tried again on
                // the next read.
                if (fAirspaces == null)
                {
                    fAirspaces = DataMgr.GetAirportAirspaces(IcaoCode, IsFromBaseDB);
                }
                return fAirspaces;
            }

        }



        #endregion
        #endregion

        public List<string> RunwayNames
        {
            get
            {
                // Built once from the runway list and then kept, so it does not follow later
                // reloads of _Runways.
                if (_runwayNames == null)
                {
                    _runwayNames = _Runways.Select(a => a.Name).ToList();
                }
                return _runwayNames;
            }
        }

        public List<Runway> RunwayList { get { return _Runways; } }
        public List<Runway> _Runways
        {
            get
            {
                //NB - If we read it before and there were no runways, we might have read it when it was not completely loaded  - so we retry in that case
                if ((fRunways == null) || DataMgr.AirportRunwayListEmpty(IcaoCode))
                {
                    // Reloads when the list was never read or DataMgr still reports it empty, and
                    // InitRunways runs after every reload.
                    fRunways = DataMgr.GetRunways(IcaoCode, IsFromBaseDB);
                    InitRunways();
                }
                return fRunways;
            }
            set
            {
                // Stores the list without calling InitRunways and without clearing RunwayNames or
                // LandRunways.
                fRunways = value;
            }
        }

        public List<Runway> LandRunways
        {
            get
            {
                // Cached on first read as the runways with Length above 1, or as an empty list; it
                // is not refreshed when _Runways reloads.
                if (landRwys == null)
                {
                    if (_Runways != null)
                    {
                        landRwys = _Runways.Where(a => a.Length > 1).ToList();
                    }
                    else
                        landRwys = new List<Runway>();
                }
                return landRwys;
            }
        }

        /// <summary>
        /// Returns null for a null runway and an empty list when there are no taxi points;
        /// otherwise tries a taxi-only route, then a route to a nearby runway point, then runway
        /// paths allowed, then the opposite end. Exceptions are logged and give null.
        /// </summary>
        public List<TaxiPath> FindTaxiRoute(Runway Rwy, GeoPoint CurAcftPosition, bool allowRunwayUsage)
        {
            try
            {
                if (Rwy == null)
                {
                    return null;
                }
                if (TaxiPts.Count == 0)
                {
                    return new List<TaxiPath>();
                }
                List<TaxiPath> tPaths = FindTaxiRoute(Rwy.TakeoffPosition, CurAcftPosition, allowRunwayUsage);
                if ((tPaths == null) || (tPaths.Count == 0)) //If we cant find a route then pick ANY starting taxipoint (they are sorted in order, nearest first)
                {
                    List<TaxiPoint> tPts;
                    // Candidates are sorted nearest the aircraft first: centerline-named points
                    // when off the centerline, runway-exit holding points when exactly on it, each
                    // matched by its RunwayName with '/' turned to '_'.
                    if (Rwy.DistanceOffCenterlineNM(CurAcftPosition) > 0) //If our position is not perfectly on centerlin, then  go to nearest centerline point
                    {
                        tPts = Rwy._Airport.TaxiPts.Where(a => (a.Name.EndsWith("Centerline")) && (a.RunwayName.Replace("/", "_").StartsWith(Rwy.Name) || (!Rwy.Name.StartsWith(a.RunwayName.Replace("/", "_"))))).OrderBy(a => a.Position.DistanceTo(CurAcftPosition)).ToList();
                    }
                    else //If we are on PERFECT centerline (possibly from last update), then find nearest EXIT Runway Holding point
                    {
                        tPts = Rwy._Airport.TaxiPts.Where(a => (a.PtType == TaxiPointType.RunwayHoldingExit) && (a.RunwayName.Replace("/", "_").StartsWith(Rwy.Name) || (!Rwy.Name.StartsWith(a.RunwayName.Replace("/", "_"))))).OrderBy(a => a.Position.DistanceTo(CurAcftPosition)).ToList();
                    }
                    // If neither kind matched, any intersection is a candidate.
                    if (tPts.Count == 0)
                    {
                        tPts = Rwy._Airport.TaxiPts.Where(a => (a.PtType == TaxiPointType.Intersection)).OrderBy(a => a.Position.DistanceTo(CurAcftPosition)).ToList();
                    }
                    // Candidates are tried nearest first without runway paths, and the first
                    // non-null route is kept; that route ends at the candidate point, not at the
                    // takeoff position.
                    int i = 0;
                    while ((tPaths == null) && (i < tPts.Count))
                    {
                        tPaths = FindTaxiRoute(tPts[i].Position, CurAcftPosition, false);
                        i++;
                    }
                }

                if ((tPaths == null) && (!allowRunwayUsage))
                {
                    tPaths = FindTaxiRoute(Rwy.TakeoffPosition, CurAcftPosition, allowRunwayUsage: true);
                }
                if (tPaths == null) // as last ditch check try to find the other runway direction and see if we route to the runway opposite end and drive that way
                {
                    // On a route to the opposite end's takeoff position, the first path holding a
                    // RunwayHoldingShortOpen point is appended, then the first holding a
                    // HoldingShort point; the second is added only when the first was found.
                    Runway opposite = Rwy.OppositeRunway;
                    if (opposite != null)
                    {
                        tPaths = FindTaxiRoute(opposite.TakeoffPosition, CurAcftPosition, false);
                        if (tPaths != null)
                        {
                            TaxiPath FmPath = _TaxiPaths.Where(a => a.TaxiPoints.Select(t => t.PtType).Contains(TaxiPointType.RunwayHoldingShortOpen)).FirstOrDefault();
                            if (FmPath != null)
                            {
                                tPaths.Add(FmPath);
                                FmPath = _TaxiPaths.Where(a => a.TaxiPoints.Select(t => t.PtType).Contains(TaxiPointType.HoldingShort)).FirstOrDefault();
                                tPaths.Add(FmPath);
                            }
                        }
                    }
                }
                return tPaths;
            }
            catch (Exception ex)
            {
                log.Error("taxi route error: " + ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Builds a new list on each read with only the taxi and runway paths of _TaxiPaths.
        /// </summary>
        [XmlIgnore]
        public List<TaxiPath> AllTaxiPaths { get { return _TaxiPaths.Where(a => a.PathType == TaxiPathType.Taxi || (a.PathType == TaxiPathType.Runway)).ToList(); } }

        /// <summary>
        /// Returns an empty list when there are no taxi points, null when no network or route is
        /// found, and otherwise the paths ordered from the aircraft to the destination.
        /// </summary>
        public List<TaxiPath> FindTaxiRoute(GeoPoint DestinationPos, GeoPoint CurAcftPosition, bool allowRunwayUsage)
        {
            if (TaxiPts.Count == 0)
            {
                return new List<TaxiPath>();
            }
            CalculatingTaxiRoutes = true;
            ovride = allowRunwayUsage;
            startPointsWithGate.Clear();
            // With runway usage, taxi and runway paths are allowed except on ice, packed snow or
            // trees; without it only taxi paths are. Duplicate Ids are dropped, and fTaxiPtsList
            // built from these paths is the graph FindShortestRoute scores.
            if (ovride)
            {
                fTaxiPathsList = AllTaxiPaths.Where(a => (a.SurfaceTyp != surfaceType.Ice) && (a.SurfaceTyp != surfaceType.PackedSnow) && (a.SurfaceTyp != surfaceType.Trees)).DistinctBy(a => a.Id).ToList();
            }
            else
            {
                fTaxiPathsList = AllTaxiPaths.Where(a => a.PathType == TaxiPathType.Taxi).DistinctBy(a => a.Id).ToList();
            }
            fTaxiPtsList = fTaxiPathsList.SelectMany(a => a.TaxiPoints).DistinctBy(t => t.Id).ToList();
            if ((fTaxiPathsList.Count == 0) || (fTaxiPtsList.Count == 0))
            {
                CalculatingTaxiRoutes = false;
                return null;
            }

            // The route starts at the network point nearest the aircraft, however far away that
            // point is.
            TaxiPoint startPt = fTaxiPtsList.OrderBy(a => (a.Position.DistanceTo(CurAcftPosition))).FirstOrDefault();
            TaxiPath rwyStart = fTaxiPathsList.Where(a => ((a.TaxiPoints.Contains(startPt))) && a.PathType == TaxiPathType.Runway).FirstOrDefault();

            List<List<TaxiPath>> results = new List<List<TaxiPath>>();

            //Find taxiroutes that are within X mile of destination - retry and expand search until we find SOME possibilities
            float res = 0.05f;
            // Candidate end paths are those whose nearest point lies within res of the
            // destination, nearest first; res grows by 0.05 up to 0.5 until one qualifies. E.g. a
            // path 0.12 away first qualifies at about 0.15.
            List<TaxiPath> possibleEnds = fTaxiPathsList.OrderBy(a => a.TaxiPoints.Min(p => p.Position.DistanceTo(DestinationPos))).Where(a => a.TaxiPoints.Min(p => p.Position.DistanceTo(DestinationPos)) < res).ToList();
            while ((possibleEnds.Count == 0) && (res < 0.5f))
            {
                res = res + 0.05f;
                possibleEnds = fTaxiPathsList.OrderBy(a => a.TaxiPoints.Min(p => p.Position.DistanceTo(DestinationPos))).Where(a => a.TaxiPoints.Min(p => p.Position.DistanceTo(DestinationPos)) < res).ToList();
            }

            if (possibleEnds.Count == 0)
            {
                CalculatingTaxiRoutes = false;
                return null;
            }


            List<TaxiPoint> seenPts = new List<TaxiPoint>();
            // Each pass searches from every candidate's end point back to startPt, and keeps a
            // result only if it has more than one path and its last path contains startPt. seenPts
            // stops an end point from being searched twice across passes, and each failed pass
            // widens res. With 50 or more candidates the loop does not run and null follows.
            while ((results.Count == 0) && ((possibleEnds.Count < 50) && (res < 0.5)))
            {
                foreach (TaxiPath pt in possibleEnds)
                {
                    TaxiPoint endPt = pt.TaxiPoints.OrderBy(a => a.Position.DistanceTo(DestinationPos)).FirstOrDefault();
                    if (endPt != null)
                    {
                        if (!seenPts.Contains(endPt))
                        {
                            seenPts.Add(endPt);
                            TaxiPointType endType = endPt.PtType;
                            List<TaxiPath> paths = FindShortestRoute(endPt, startPt);

                            if (paths != null)
                            {
                                if (paths.Count > 1)
                                {
                                    if (paths.Last().TaxiPoints.Contains(startPt))
                                    {
                                        results.Add(paths);
                                    }
                                }
                            }
                        }
                    }
                }
                if ((results.Count == 0) && (res < 0.5))
                {
                    res = res + 0.05f;
                    possibleEnds = fTaxiPathsList.OrderBy(a => a.TaxiPoints.Min(p => p.Position.DistanceTo(DestinationPos))).Where(a => a.TaxiPoints.Min(p => p.Position.DistanceTo(DestinationPos)) < res).ToList();
                }
            }

            int bestIndex = 0;
            //pick the shortest
            if (results.Count > 0)
            {
                // Keeps the result with the smallest total LengthNM, and a tie keeps the earlier
                // result; e.g. totals 1.2, 0.8, 0.8 pick index 1.
                double dist = results[0].Sum(a => a.LengthNM);
                for (int i = 1; i <= (results.Count - 1); i++)
                {
                    var tDist = results[i].Sum(a => a.LengthNM);
                    if (tDist < dist)
                    {
                        dist = tDist;
                        bestIndex = i;
                    }
                }

                var taxipaths = results[bestIndex];
                taxipaths.Reverse();   // searched from the destination; the route runs from the aircraft
                TaxiPathType prefRouteType = taxipaths.First().PathType;

                if (taxipaths.Last().TaxiPoints.Where(a => a.Position == DestinationPos).FirstOrDefault() == null) // check if end is NOT parking stand
                {
                    // A two-point taxi path is appended from the last path's nearest point to a
                    // new Normal point at the destination. It takes the last path's surface, and
                    // also its name when the gap is under 0.05.
                    TaxiPoint nearEnd = taxipaths.Last().TaxiPoints.OrderBy(a => a.Position.DistanceTo(DestinationPos)).FirstOrDefault();
                    TaxiPoint nearStart = nearEnd;
                    TaxiPoint destStart = new TaxiPoint() { Position = DestinationPos, PtType = TaxiPointType.Normal };
                    TaxiPath lastPath = new TaxiPath() { PathType = TaxiPathType.Taxi, SurfaceTyp = taxipaths.Last().SurfaceTyp };
                    lastPath.TaxiPoints.Add(nearStart);
                    lastPath.TaxiPoints.Add(destStart);
                    if (nearStart.Position.DistanceTo(DestinationPos) < 0.05)
                    {
                        lastPath.Name = taxipaths.Last().Name;
                    }

                    taxipaths.Add(lastPath);
                }

                // Empty paths are dropped. A route starting on a runway path loses its leading
                // runway paths until no runway path is at the front; if no runway path is left,
                // FindIndex gives -1 and the renaming is skipped.
                taxipaths.RemoveAll(a => a.TaxiPoints.Count == 0);
                int firstInRouteI = taxipaths.FindIndex(a => a.PathType == prefRouteType);
                while (firstInRouteI == 0 && prefRouteType == TaxiPathType.Runway)
                {
                    taxipaths.RemoveAt(0);
                    firstInRouteI = taxipaths.FindIndex(a => a.PathType == prefRouteType);
                }
                // Each step gives the indexed path the name of the path before it, then moves to
                // the first path sharing that earlier type, which lies strictly before it, so the
                // loop ends. E.g. for Taxi, Runway the runway path takes the taxi name. A route
                // starting on a taxi path is left unrenamed.
                while (firstInRouteI > 0) //set the names all to same  as the first taxipath
                {
                    taxipaths[firstInRouteI].Name = taxipaths[firstInRouteI - 1].Name;
                    firstInRouteI = taxipaths.FindIndex(a => a.PathType == taxipaths[firstInRouteI - 1].PathType);
                }

                CalculatingTaxiRoutes = false;
                return taxipaths;
            }
            CalculatingTaxiRoutes = false;
            return null;
        }

        /// <summary>
        /// Set only by the point-level FindTaxiRoute.
        /// </summary>
        [XmlIgnore]
        public bool CalculatingTaxiRoutes
        {
            get
            {
                return fCalculatingTaxiRoutes;
            }
            set
            {
                fCalculatingTaxiRoutes = value;

            }
        }

        /// <summary>
        /// An A*-style search over fTaxiPtsList returns the paths from StartPt to EndPoint in
        /// order, or an empty list on null points, no taxi points or an unreached end. It first
        /// clears the shared predecessor maps, the open list tpts and the closed list
        /// alreadyScored, so calls must not overlap.
        /// </summary>
        public List<TaxiPath> FindShortestRoute(TaxiPoint StartPt, TaxiPoint EndPoint)
        {
            if (TaxiPts.Count == 0 || StartPt == null || EndPoint == null)
            {
                return new List<TaxiPath>();
            }

            previousTaxiRoutes.Clear();
            previouTaxiPtRoutes.Clear();
            tpts.Clear();
            alreadyScored.Clear();

            //A* Based code
            List<TaxiPath> endList = new List<TaxiPath>();
            // Initialize Graph
            foreach (var start in fTaxiPtsList)
            {
                // Every point of the current network and each of its paths start unreached, and
                // only StartPt starts at zero with no predecessor.
                start.RoutingScore = Double.PositiveInfinity;
                start.TaxiPaths.ForEach(p => p.Score = Double.PositiveInfinity);
            }
            StartPt.RoutingScore = 0;
            previousTaxiRoutes[StartPt.Id] = null;
            previouTaxiPtRoutes[StartPt.Id] = null;

            tpts.Add(StartPt);

            while (tpts.Count > 0)
            {
                // Expansion stops when FindMinF gives null or EndPoint; any other point is marked
                // scored before FindNextRoute expands it.
                TaxiPoint node = FindMinF();
                if ((node == null) || (node == EndPoint))
                    break;
                alreadyScored.Add(node);
                FindNextRoute(node, EndPoint);
            }
            // Backtrace Path
            if (!previousTaxiRoutes.ContainsKey((int)EndPoint.Id))
            {
                // EndPoint was never reached when it has no recorded predecessor.
                return endList;
            }
            TaxiPath pathNode = previousTaxiRoutes[EndPoint.Id];
            TaxiPoint ptNode = previouTaxiPtRoutes[EndPoint.Id];
            // Walks back from EndPoint through both maps, inserting each path at the front, until
            // reaching StartPt's null predecessor or a step that gives the path already at the
            // front.
            while ((pathNode != null) && ((endList.Count == 0) || (endList.First().Id != pathNode.Id)))
            {
                if (pathNode.PathType == TaxiPathType.Runway)
                {
                    // Each path on the returned route gets its length as a score, or sixteen times
                    // its length on a runway; e.g. 0.3 NM scores 4.8 on a runway and 0.3 on a
                    // taxiway.
                    pathNode.Score = 16 * ((double)pathNode.LengthNM); // give runway a upgraded score in case we can use it 
                }
                else
                {
                    pathNode.Score = (double)pathNode.LengthNM;
                }
                endList.Insert(0, pathNode);
                pathNode = previousTaxiRoutes[ptNode.Id];
                ptNode = previouTaxiPtRoutes[ptNode.Id];
            }

            return endList;

        }
    }
}
