/*
 * Part of the airport model. It searches the taxi network using per-point RoutingScore values, an
 * open list (_openTaxiPoints), and two maps keyed by point Id that record the path and predecessor
 * for each reached point. The two EvaluateNeighbours methods score the points reachable over a
 * point's paths and push improved ones onto the open list. GetLowestScorePoint then pops the
 * cheapest entry, so points are expanded cheapest-first. The rest of the file answers runway
 * queries and keeps lazily built runway lists and VFR runway picks in fields that stay cached
 * until cleared.
 */
using LinqToDB.Mapping;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.DataModel
{
    public partial class Airport
    {
        #region Private Functions


        #region Pathfinding
        /// <summary>
        /// Contains functionality to build a linked list of TaxiPoints
        /// </summary>
        private void EvaluateNeighbours(TaxiPoint EvaluatedPoint, TaxiPoint EvaluatedPointParent)
        {
            // Two path filters are used. With pushback allowed, Runway and Path types are dropped
            // but PushBack paths are kept. Otherwise PushBack and Path are dropped and Runway
            // paths stay, so the runway weighting below only applies in that case.
            List<TaxiPath> paths;

			if (_allowPushbackPaths)
			{
				paths = EvaluatedPoint.TaxiPaths.Where(obj => obj.PathType != TaxiPathType.Runway && obj.PathType != TaxiPathType.Path)
				.ToList();
			} else
			{
				paths = EvaluatedPoint.TaxiPaths
				.Where(obj => obj.PathType != TaxiPathType.PushBack && obj.PathType != TaxiPathType.Path)
				.ToList();
			}

            //get all "Roads" leading away from this point
            foreach (TaxiPath path in paths)
            {
                // A path with fewer than two points leads nowhere, so it is marked with an
                // infinite score. The candidate on a usable path is the first point, ordered by
                // Distance3D, whose RoutingScore is still 0 (not yet reached).
                if (path.TaxiPoints.Count > 1)
                {
                    //this works with separate open and closed lists
                    TaxiPoint point = path.TaxiPoints
                    .OrderBy(obj => Distance3D(obj))
                    .Where(obj => obj.RoutingScore == 0)
                    .FirstOrDefault();
                    //then we build the list of visitable/visited nodes
                    if (point != null)
                    {
                        if (path.PathType == TaxiPathType.Runway)
                        {
                            // Runway travel costs six times its length, so a 0.5 NM runway segment
                            // scores 3.0 while a 0.5 NM taxiway scores 0.5. This steers routes off
                            // runways. The score is written onto the shared path object and is
                            // overwritten on every evaluation.
                            path.Score = path.LengthNM * 6;
                        }
                        else
                        {
                            path.Score = path.LengthNM;
                        }
                        // RoutingScore 0 means unvisited, so a new candidate with a positive score
                        // would never be below it. An unscored point (score 0) is therefore
                        // always taken on first visit.
                        if (path.Score + EvaluatedPoint.RoutingScore < point.RoutingScore
                            || point.RoutingScore == 0)
                        {
                            // The score accumulates along the route: a parent at 1.2 plus a 0.3
                            // path gives 1.5. The path and predecessor are stored under the
                            // point's Id so the chain can be followed back from any reached point.
                            point.RoutingScore = path.Score + EvaluatedPoint.RoutingScore; //basically we need this.
                            this._pathToTaxiPoint[point.Id] = path;
                            this._taxiPointBefore[point.Id] = EvaluatedPoint;
                            // A point can be added more than once; GetLowestScorePoint removes one
                            // occurrence per call.
                            this._openTaxiPoints.Add(point);
                        }
                    }
                    else
                    {
                        // Every point on this path has already been scored, so the path is made
                        // unusable for this evaluation.
                        path.Score = double.PositiveInfinity;
                    }
                }
                else
                {
                    path.Score = double.PositiveInfinity;
                }
            }
        }


        /// <summary>
        /// Contains functionality to build a linked list of TaxiPoints
        /// </summary>
        private void EvaluateNeighboursToTarget(TaxiPoint EvaluatedPoint, TaxiPoint TargetPoint)
        {
            // Unlike EvaluateNeighbours, this only follows two-point paths and takes the end that
            // is not EvaluatedPoint. It penalises steps that move away from TargetPoint and allows
            // a first visit only over a named path. Both filters exclude Runway paths here.
            List<TaxiPath> paths;
            if (_allowPushbackPaths)
            {
                //Note this list excludes Runway Pathtypes. A departure will ALREADY have a departure Roll set to it
                paths = EvaluatedPoint.TaxiPaths
				  .Where(obj => obj.PathType != TaxiPathType.Runway
				  && obj.PathType != TaxiPathType.Path)
				  .ToList();
			} else
            {
				//Note this list excludes Runway Pathtypes. A departure will ALREADY have a departure Roll set to it
				paths = EvaluatedPoint.TaxiPaths
			  .Where(obj => obj.PathType != TaxiPathType.Runway
			  && obj.PathType != TaxiPathType.PushBack
              && obj.PathType != TaxiPathType.Path)
			  .ToList();

            }
            //get all "Roads" leading away from this point
            foreach (TaxiPath path in paths)
            {
                if (path.TaxiPoints.Count == 2)
                {
                    //this works with separate open and closed lists
                    TaxiPoint point;
                    // If the first end does not match the evaluated point, the second end is taken
                    // to be it, so the first end is the neighbour. The neighbour is not required
                    // to be unscored, so an already reached point can be lowered and re-queued.
                    if (path.TaxiPoints.ElementAtOrDefault(0).Matches(EvaluatedPoint))
                    {
                        point = path.TaxiPoints.ElementAtOrDefault(1);
                    }
                    else // we need the TaxiPath to be correct
                    {
                        point = path.TaxiPoints.ElementAtOrDefault(0);
                    }
                    //then we build the list of visitable/visited nodes
                    if (path.PathType == TaxiPathType.Runway)
                    {
                        path.Score = path.LengthNM * 6;
                    }
                    else
                    {
                        path.Score = path.LengthNM;
                    }

                    // A step that ends farther from the target costs 1.5 times as much. For
                    // example, a 0.4 NM path from a point 0.6 NM from the target to one 0.8 NM
                    // away scores 0.6.
                    if (point.Position.DistanceTo(TargetPoint.Position) > EvaluatedPoint.Position.DistanceTo(TargetPoint.Position))
                    {
                        path.Score = path.Score * 1.5;
                    }


                    // A point is updated when the new cumulative score beats its current one. A
                    // point still at 0 is taken only if the path has a name, so unnamed paths
                    // never give a first visit.
                    if (path.Score + EvaluatedPoint.RoutingScore < point.RoutingScore
                        || (point.RoutingScore == 0 && !string.IsNullOrEmpty(path.Name))
                        )
                    {
                        point.RoutingScore = path.Score + EvaluatedPoint.RoutingScore; //basically we need this.

                        this._pathToTaxiPoint[point.Id] = path;
                        this._taxiPointBefore[point.Id] = EvaluatedPoint;
                        this._openTaxiPoints.Add(point);

                    }
                }
                else
                {
                    path.Score = double.PositiveInfinity;
                }
            }
        }
        /// <summary>
        /// extract the TaxiPoint that has the lowest score
        /// </summary>
        private TaxiPoint GetLowestScorePoint()
        {
            // Any exception during selection is swallowed and reported as null, the same as an
            // empty open list.
            try
            {
                if (_openTaxiPoints == null) { return null; }
                if (_openTaxiPoints.Count == 0) { return null; }
                //remove from our "todo" list of nodes to evaulate routing score
                var removeCount = _openTaxiPoints.RemoveAll(obj => obj.RoutingScore <= 0);
                //Find the nodes that are in the "open list" (the todo list)
                if (_openTaxiPoints.Count > 0)
                {
                    // Entries with RoutingScore at or below zero were purged above, so only scored
                    // points compete. The lowest score wins, and ties go to the earliest entry
                    // because OrderBy is stable.
                    TaxiPoint point = _openTaxiPoints
                    .OrderBy(obj => obj.RoutingScore)
                    .FirstOrDefault();
                    if (point == null) { return null; }
                    // Remove drops only the first occurrence, so duplicates of the same point stay
                    // queued.
                    bool s = _openTaxiPoints.Remove(point);
                    return point;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #endregion




        #region Public Methods

        #region Taxi Points


        /// <summary>
        /// Builds one TaxiHoldPoint per hold-short point whose Helper.DistanceBetweenHeading result
        /// against Rwy.TrueHeading is under 90. TaxiPathName comes from the first attached path
        /// that touches a Runway-type point and is left unset if there is none. No taxi points
        /// gives an empty list.
        /// </summary>
        public List<TaxiHoldPoint> GetHoldPts(Runway Rwy)
        {
            var holdPoints = new List<TaxiHoldPoint>();
            if (TaxiPts.Count == 0) { return holdPoints; }

            var holdShortPoints = TaxiPts
               .Where(obj => obj.PointType == TaxiPointType.HoldShort
                && Helper.DistanceBetweenHeading(obj.RunwayHeadingTrue, obj.RunwayName, Rwy.TrueHeading) < 90);
            foreach (var point in holdShortPoints)
            {
                var holdPoint = new TaxiHoldPoint
                {
                    TaxiPt = point,
                    Position = point.Position,
                    Runway = Rwy
                };
                var runwayPath = point.TaxiPaths
                .Where(obj => obj.TaxiPoints.Any(pt => pt.PointType == TaxiPointType.Runway))
                .FirstOrDefault();
                if (runwayPath != null)
                {
                    holdPoint.TaxiPathName = runwayPath.Name;
                }
                holdPoints.Add(holdPoint);
            }

            return holdPoints;
        }
        #endregion

        #region Runways
        /// <summary>
        /// An unknown or empty name yields a fresh empty list. A found runway yields its own
        /// Approaches list, so changes made by the caller affect the runway.
        /// </summary>
        public List<Approach> GetApproaches(string RwyName)
        {
            Runway runway = GetRunway(RwyName);
            if (runway != null)
            {
                return runway.Approaches;
            }
            return new List<Approach>();
        }

        /// <summary>
        /// Built once from _Runways, excluding Designation None. ClearRunwaySelections does not
        /// reset this cache.
        /// </summary>
        public List<Runway> TakeoffRunways
        {
            get
            {
                if (_takeoffRunways == null)
                {
                    _takeoffRunways = _Runways
                    .Where(obj => obj.Designation != RunwayDesignation.None)
                    .ToList();
                }
                return _takeoffRunways;
            }
        }

        /// <summary>
        /// Cached list of primary runways only. It is also not reset by ClearRunwaySelections.
        /// </summary>
        public List<Runway> LandingRunways
        {
            get
            {
                if (_landingRunways == null)
                {
                    _landingRunways = _Runways
                    .Where(obj => obj.IsPrimary)
                    .ToList();
                }
                return _landingRunways;
            }

        }

        public bool UseILSActiveRunway { get { return _useILSActiveRunway; } set { _useILSActiveRunway = value; } }
        public Runway UserSelectedDepRwy
        {
            get { return _userSelectedDepRwy; }
            set
            {
                _userSelectedDepRwy = value;
            }

        }

        /// <summary>
        /// The value is recomputed when nothing is cached or the user's arrival pick differs from
        /// it. Priority is the user pick (when ForceDepRwy or ForcePilotRunwaySelection is set),
        /// then the simulator's first arrival runway name, then the first active arrival runway.
        /// </summary>
        public Runway VFRArrivalRunway
        {
            get
            {
                if (_vfrArrivalRunway == null
                    || (UserSelectedArrRwy != null && UserSelectedArrRwy != _vfrArrivalRunway))
                {
                    if (UserSelectedArrRwy != null && (ATCMgr.ForceDepRwy || AppSettings.ForcePilotRunwaySelection))
                    {
                        _vfrArrivalRunway = UserSelectedArrRwy;
                    }
                    else if (P2ASIM.IsConnected && AppSettings.MatchSIMRwy)
                    {
                        var simRunwayName = DataMgr.AITrafficMgr.SIMArrivalRunwayNames(IcaoCode).FirstOrDefault();
                        if (!String.IsNullOrEmpty(simRunwayName))
                        {
                            // This takes the first primary runway whose name contains the
                            // simulator name. If none matches, the field stays null and is
                            // recomputed on the next read.
                            _vfrArrivalRunway = _Runways.Where(obj => obj.IsPrimary && obj.Name.Contains(simRunwayName)).FirstOrDefault();
                        }
                        else
                        {
                            _vfrArrivalRunway = GetActiveArrivalRunways().FirstOrDefault();
                        }
                    }
                    else
                    {
                        _vfrArrivalRunway = GetActiveArrivalRunways().FirstOrDefault();
                    }
                }
                return _vfrArrivalRunway;
            }
        }

        /// <summary>
        /// Same selection order as VFRArrivalRunway, driven by UserSelectedDepRwy and the
        /// simulator's departure names.
        /// </summary>
        public Runway VFRDepartureRunway
        {
            get
            {
                if (_vfrDepartureRunway == null
                    || (UserSelectedDepRwy != null && UserSelectedDepRwy != _vfrDepartureRunway))
                {
                    if (UserSelectedDepRwy != null && (ATCMgr.ForceDepRwy || AppSettings.ForcePilotRunwaySelection))
                    {
                        _vfrDepartureRunway = UserSelectedDepRwy;
                    }
                    else if (P2ASIM.IsConnected && AppSettings.MatchSIMRwy)
                    {
                        var simRunwayName = DataMgr.AITrafficMgr.SIMDepartureRunwayNames(IcaoCode).FirstOrDefault();
                        if (!String.IsNullOrEmpty(simRunwayName))
                        {
                            // The simulator match here is not limited to primary runways, unlike
                            // the arrival lookup.
                            _vfrDepartureRunway = _Runways.Where(obj => obj.Name.Contains(simRunwayName)).FirstOrDefault();
                        }
                        else
                        {
                            _vfrDepartureRunway = GetActiveDepartureRunways().FirstOrDefault();
                        }
                    }
                    else
                    {
                        _vfrDepartureRunway = GetActiveDepartureRunways().FirstOrDefault();
                    }

                }
                return _vfrDepartureRunway;
            }
        }
        /// <summary>
        /// Gets the runway by name
        /// </summary>
        public Runway GetRunway(string RWName)
        {
            // A null or empty name returns null. Otherwise the first runway with an exactly equal
            // name is returned, or null.
            if (String.IsNullOrEmpty(RWName)) { return null; }
            return _Runways.Where(obj => obj.Name == RWName).FirstOrDefault();
        }
        /// <summary>
        /// Gets the INITIAL runway assigned for a given position (will still have to test!)
        /// </summary>
        public Runway GetNearestRunway(GeoPoint Pos)
        {
            // Only primary runways are considered, nearest to Pos first. The result is null if
            // there are none.
            return _Runways
                .Where(obj => obj.IsPrimary)
                .OrderBy(obj => obj.Position.DistanceTo(Pos)).FirstOrDefault();
        }
        /// <summary>
        /// Gets the nearest "Longest" Runway to a given point, or the user position - can also check if user is AT an airport
        /// </summary>
        public Runway GetNearestLongRunway(GeoPoint Pos)
        {
            // Without a position, this uses the user aircraft when it is located at this airport,
            // else the centre of all gate positions. With no gates Pos stays null.
            if (Pos == null)
            {
                if (DataMgr.userAcft != null
                    && !DataMgr.userAcft.Position.IsEmpty
                    && DataMgr.userAcft.NearestAirport.IcaoCode == IcaoCode)
                {
                    Pos = DataMgr.userAcft.Position;
                }
                else if (_Gates.Count > 0)
                {
                    var gatePositions = _Gates.Select(obj => obj.Position).ToList();
                    Pos = Helper.FindCenter(gatePositions);
                }
            }
            // The second sort replaces the first as the main key, so the longest runway wins.
            // Distance only breaks ties between runways of equal length.
            return _Runways.OrderBy(obj => obj.Position.DistanceTo(Pos))
                .OrderByDescending(obj => obj.Length)
                .FirstOrDefault();

        }

        public List<Runway> GetNearbyRunways(GeoPoint Pos)
        {
            // Unlike GetNearestLongRunway, the aircraft position is used whenever an aircraft
            // exists, without checking which airport it is near.
            if (Pos == null)
            {
                if (Data.DataMgr.userAcft != null)
                {
                    Pos = Data.DataMgr.userAcft.Position;
                }
                else if (_Gates.Count > 0)
                {
                    var gatePositions = _Gates.Select(obj => obj.Position).ToList();
                    Pos = Helper.FindCenter(gatePositions);
                }
            }
            return _Runways.Where(obj => obj.Designation != RunwayDesignation.None).OrderBy(obj => obj.Position.DistanceTo(Pos)).ToList();

        }

        /// <summary>
        /// Gets the nearest runway EDGE for things like EnRoute spawns
        /// </summary>
        public Runway GetNearestRunwayEdge(GeoPoint Pos)
        {
            // Only the narrowest runway that has an opposite end is examined. Whichever of its two
            // ends is closer to Pos is returned, with ties going to the opposite end. The result
            // is null if no runway has an opposite.
            var runways = _Runways.OrderBy(obj => obj.PathWidth).ToList();
            foreach (var runway in runways)
            {
                if (runway.OppositeRunway != null)
                {
                    if (runway.Position.DistanceTo(Pos) < runway.OppositeRunway.Position.DistanceTo(Pos))
                    {
                        return runway;
                    }
                    else
                    {
                        return runway.OppositeRunway;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Gets the nearest taxi path for a given position
        /// </summary>
        public TaxiPath GetNearestRunwayTaxiPath(GeoPoint Pos)
        {
            // Returns the runway-type taxi path whose Position is closest, or null if there are
            // none.
            return _TaxiPaths.Where(obj => obj.PathType == TaxiPathType.Runway).ToList().OrderBy(obj => obj.Position.DistanceTo(Pos)).FirstOrDefault();
        }

        /// <summary>
        /// Clears the cached IFR/VFR picks and arrival/departure lists so their next reads
        /// recompute them. The takeoff and landing caches are kept.
        /// </summary>
        public void ClearRunwaySelections()
        {
            _ifrArrivalRunway = null;
            _ifrDepartureRunway = null;
            _vfrDepartureRunway = null;
            _vfrArrivalRunway = null;
            _arrivalRunways = null;
            _departureRunways = null;
            _ifrDepartureRunways = null;
            _ifrArrivalRunways = null;
        }

        /// <summary>
        /// gets suitable departure/arrival runways for the current wind
        /// </summary>
        internal List<Runway> MatchRunwaysForCurrentWind(List<Runway> Rwys, Runway Dep)
        {
            // Candidates are ordered by descending Helper.DistanceTrue from Dep and kept only if
            // IsAWorkableWind accepts them against Dep.
            var matchedRunways = Rwys
             .OrderByDescending(obj => Helper.DistanceTrue(Dep, obj))
             .Where(obj => P2ASoaring.P2ASoaring.IsAWorkableWind(obj, Dep))
             .ToList();
            // With no workable candidate the result falls back to a one-element list holding Dep,
            // so callers never get an empty list.
            if (matchedRunways.Count == 0)
            {
                //if there are none at all, then we just assume we can takeoff from our already decided path
                matchedRunways = new List<Runway>();
                matchedRunways.Add(Dep);

            }

            return matchedRunways;
        }

        internal List<Runway> GetMatchedDepartureRwysForCurrentWind(Runway Dep)
        {
            // The candidates are the primary runways from LandingRunways.
            return MatchRunwaysForCurrentWind(LandingRunways, Dep);
        }
        /// <summary>
        /// for current wind
        /// </summary>
        internal List<Runway> GetMatchedDepartureRwysForCurrentWind()
        {
            // Each runway is checked against the wind at the current position, and there is no
            // fallback, so the list can be empty.
            return LandingRunways
                .OrderByDescending(obj => Helper.DistanceTrue(obj, P2ASoaring.P2ASoaring.WindAtPosition()))
                .Where(obj => P2ASoaring.P2ASoaring.IsAWorkableWind(obj))
                .ToList();
        }

        internal List<Runway> GetMatchedTakeoffRwysForCurrentWind(Runway Dep)
        {
            // The candidates are all runways with a designation, not just primary ones.
            return MatchRunwaysForCurrentWind(TakeoffRunways, Dep);
        }
        #endregion



        #endregion
    }

}
