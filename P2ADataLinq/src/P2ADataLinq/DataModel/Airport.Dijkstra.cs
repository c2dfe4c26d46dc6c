/*
 * The Airport partial class prepares its taxi network for shortest-path searches and adds position
 * and equality helpers. The reset methods set RoutingScore to positive infinity on parking
 * positions, taxiway points and runway points in different combinations, so a search starts with
 * no node reached. The point and path properties are lazy LINQ queries that are rebuilt on each
 * read and take runway paths only from runways of type Land. Equality looks only at Icao.
 */
using LinqToDB;
using LinqToDB.Mapping;
using LinqToDB.Data;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using System;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    [LinqToDB.Mapping.TableAttribute("Airports")]
    public partial class Airport : IGeoPoint, IEquatable<Airport>
    {
        #region Calculated routing helpers
        /// <summary>
        /// Infinity marks every node as not yet reached. Without this reset, scores left by an
        /// earlier search would carry over into the next one.
        /// </summary>
        internal void ResetRoutingScores()
        {
            StartParkingPositions.ForEach((p) => p.RoutingScore = Double.PositiveInfinity);
            Taxiways.ForEach(
              (w) =>
              {
                  w.TaxiPoints.ForEach(p => p.RoutingScore = Double.PositiveInfinity);
              });
            this.Runways.ForEach(
              (rw) =>
              {
                  rw.TaxiPoints.ForEach(p => p.RoutingScore = Double.PositiveInfinity);
              });
        }

        /// <summary>
        /// Resets parking positions and taxiway points but leaves runway points untouched, which
        /// fits a graph built from TaxiPathsForDijkstraTFD.
        /// </summary>
        internal void ResetRoutingScoresTFD()
        {
            StartParkingPositions.ForEach((p) => p.RoutingScore = Double.PositiveInfinity);
            Taxiways.ForEach(
              (w) =>
              {
                  w.TaxiPoints.ForEach(p => p.RoutingScore = Double.PositiveInfinity);
              });
            
        }

        /// <summary>
        /// Only runway points are reset, pairing with RunwayPointsForDijkstra and
        /// TaxiPathsForDijkstraRwy.
        /// </summary>
        internal void ResetRoutingScoresRwy()
        {

            Runways.ForEach(
              (rw) =>
              {
                  rw.TaxiPoints.ForEach(p => p.RoutingScore = Double.PositiveInfinity);
              }
            );
        }

        /// <summary>
        /// Flattens each taxiway's points in taxiway order. A point listed by two taxiways appears
        /// twice, because SelectMany does not remove duplicates.
        /// </summary>
        public IEnumerable<TaxiPoint> TaxiwayPoints
        {
            get
            {
                return Taxiways.SelectMany(tw => tw.TaxiPoints);
            }
        }
        public IEnumerable<TaxiPoint> TaxiwayPointsForDijkstra => TaxiwayPoints.Where(p => p != null);

        public IEnumerable<TaxiPoint> TaxiAndRunwayPointsForDijkstra
        {
            get
            {
                // Taxiway points come first, then runway points, with nulls dropped from both.
                return TaxiwayPoints.Concat(RwPoints).Where(p => p != null);
            }
        }
        public IEnumerable<TaxiPoint> RunwayPointsForDijkstra =>
            RwPoints.Where(p => p != null);

        /// <summary>
        /// Each Land runway with both ends set contributes the outgoing path of each end. Taxi-type
        /// taxiways with at least two points add their network paths. Null paths and paths with
        /// fewer than two points are dropped, since one point forms no segment.
        /// </summary>
        public IEnumerable<TaxiPath> TaxiPathsForDijkstra
        {
            get
            {
                return Runways
                .Where(rw => rw != null && rw.RwyType == RunwayType.Land && rw.DepartureEnd != null && rw.ArrivalEnd != null)
                .SelectMany(rw => new List<TaxiPath>() { rw.DepartureEnd.TaxiPathOut, rw.ArrivalEnd.TaxiPathOut })
                .Concat(
                    Taxiways.Where(tw => tw != null && tw.PathType == TaxiPathType.Taxi && tw.TaxiPoints.Count > 1)
                    .SelectMany(tw => tw.TaxiNetworkPaths))
                .Where(pth => pth != null)
                .Where(pth => pth.Points != null && pth.Points.Count > 1);
            }
        }
        public IEnumerable<TaxiPath> TaxiPathsForDijkstraTFD
        {
            get
            {
                // Takes only the departure end's outgoing path. Unlike TaxiPathsForDijkstra, the
                // resulting paths are not filtered by point count.
                return Runways.Where(rw => rw.RwyType == RunwayType.Land && rw.DepartureEnd?.TaxiPathOut != null)
                .Select(rw => rw.DepartureEnd.TaxiPathOut)
                .Concat(

                Taxiways
                .Where(tw => tw.PathType == TaxiPathType.Taxi && tw.TaxiPoints.Any() && tw.TaxiPoints.Count > 1)
                .SelectMany(tw => tw.TaxiNetworkPaths)
                );
            }
        }

        public IEnumerable<TaxiPath> TaxiPathsForDijkstraRwy
        {
            get
            {
                // Uses the same runway filtering as TaxiPathsForDijkstra but adds no taxiway
                // paths.
                return Runways
                .Where(rw => rw != null && rw.RwyType == RunwayType.Land && rw.DepartureEnd != null && rw.ArrivalEnd != null)
                .SelectMany(rw => new List<TaxiPath>() { rw.DepartureEnd.TaxiPathOut, rw.ArrivalEnd.TaxiPathOut })
                .Where(pth => pth != null)
                .Where(pth => pth.Points != null && pth.Points.Count > 1);
            }
        }
        #endregion

        #region GeoPoint methods and accessors

        public double Distance(GeoPoint other)
        {
            return this.Position.Distance(other);
        }

        public double Distance(Airport other)
        {
            return this.Position.Distance(other.Position);
        }

        /// <summary>
        /// An empty Position gives null. Otherwise the result is a new GeoPoint constructed from
        /// Position.
        /// </summary>
        public GeoPoint? GeoPointCopy()
        {
            if (Position.IsEmpty) return null;

            return new GeoPoint(Position);
        }

        public double Lat
        {
            get
            {
                return Position.Latitude;
            }
        }

        public double Lon
        {
            get
            {
                return Position.Longitude;
            }
        }

        #endregion

        #region IEquatable

        /// <summary>
        /// A null argument gives false. Two airports with the same Icao are equal whatever their
        /// other fields.
        /// </summary>
        public bool Equals(Airport other)
        {
            return other != null && this.Icao == other.Icao;
        }

        /// <summary>
        /// The type pattern makes null or non-Airport arguments return false.
        /// </summary>
        public override bool Equals(object other)
        {
            return other is Airport airport && this.Icao == airport.Icao;
        }
    }
        #endregion
}
