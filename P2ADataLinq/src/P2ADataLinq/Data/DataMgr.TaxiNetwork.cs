/*
 * Reads and changes an airport's taxi network (paths, points and the link rows joining them) in
 * the base database, and finds NDBs near a position in the dynamic database. Each method opens its
 * own connection and closes it before returning, so no state is shared between calls. Loaded paths
 * go through LinkTaxiNetwork, so the in-memory lists that the insert method updates are the same
 * shared objects.
 */
using LinqToDB;
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        public static List<NDB> GetNDBsInRange(GeoPoint pos, int range)
        {
            using (var db = new P2ADataDB(P2ADynamicDBConnString))
            {
                // Every NDB row is loaded into memory and filtered there with GetDistanceInNM, so
                // range is in nautical miles and a beacon exactly at the range limit is included.
                var ndbs = db.NDBs.ToList().Where(x => x.GPos.GetDistanceInNM(pos) <= range).ToList();
                db.Close();
                db.Dispose();
                return ndbs;
            }
        }

        public static void DeleteTaxiPathFromDB(TaxiPath path)
        {
            using (var db = new P2ADataDB(P2ABaseDBConnString))
            {
                // All three deletes share this transaction, so any exception rolls back all of
                // them and the method returns without reporting it.
                var trans = db.BeginTransaction();
                try
                {
                    //Removes any taxipoints that are ONLY associated with this TaxiPath
                    int numDeleted = db.TaxiPoints.Where(x => x.TaxiPaths.Count() == 1 && x.TaxiPaths.Any(t => t.Id == path.Id)).Delete();
                    //Now delete the link table entries
                    numDeleted = db.TaxiPathTaxiPoints.Where(x => x.TaxiPathsId == path.Id).Delete();
                    //Finally, delete the taxipath
                    numDeleted = db.TaxiPaths.Where(x => x.Id == path.Id).Delete();
                }
                catch (Exception ex)
                {
                    db.RollbackTransaction();
                    db.Close();
                    db.Dispose();
                    return;
                }
                db.CommitTransaction();
                db.Close();
                db.Dispose();
            }
        }

        /// <summary>
        /// Returns the paths that have a link row to point id v, by pairing each link row with the
        /// path whose Id matches it.
        /// </summary>
        internal static List<TaxiPath> GetTaxiPathsForPoint(long v)
        {
            using (var db = new P2ADataDB(P2ABaseDBConnString))
            {
                var test = db.TaxiPathTaxiPoints.Where(x => x.TaxiPointsId == v)
                    .SelectMany(x => db.TaxiPaths, (pp, p) => new { pp, p }).Where(x => x.p.Id == x.pp.TaxiPathsId)
                    .Select(x => x.p)
                    .ToList();
                db.Close();
                db.Dispose();
                return test;
            }
        }
        /// <summary>
        /// Returns the raw link rows for path id v rather than the TaxiPoint objects.
        /// </summary>
        internal static List<TaxiPathTaxiPoint> GetPointsForPath(long v)
        {
            using (var db = new P2ADataDB(P2ABaseDBConnString))
            {
                var taxiPath = db.TaxiPathTaxiPoints.Where(x => x.TaxiPathsId == v).ToList();
                db.Close();
                db.Dispose();
                return taxiPath;
            }
        }


        public static List<TaxiPath> GetTaxiPaths(string AptIcao)
        {
            using (var db = new P2ADataDB(P2ABaseDBConnString))
            {
                // The airport is looked up in BaseAirports by ICAO; an unknown code skips the
                // query and returns an empty list.
                var apt = BaseAirports.Where(x => x.Icao == AptIcao).FirstOrDefault();
                List<TaxiPath> paths = new List<TaxiPath>();
                if (apt != null)
                {
                    // Include loads each path's points with it, which LinkTaxiNetwork needs.
                    paths = db.TaxiPaths.Include(x => x.TaxiPoints).Where(x => x.AirportId == apt.Id).ToList();
                    LinkTaxiNetwork(paths);
                }
                db.Close();
                db.Dispose();
                return paths;
            }
        }
        /// <summary>
        /// The loaded paths each hold their own copy of a shared point; this keeps one TaxiPoint
        /// per point, held by every path through it and listing those paths, so the network can
        /// be walked (taxi routing) and a point edited once.
        /// </summary>
        private static void LinkTaxiNetwork(List<TaxiPath> paths)
        {
            // Maps point Id to the one object kept for it. For paths A with points 1,2 and B with
            // points 2,3, A's copy of point 2 is kept, B's copy is replaced by it, and point 2
            // ends with TaxiPaths A and B.
            var points = new Dictionary<long, TaxiPoint>();
            foreach (var path in paths)
                for (int i = 0; i < path.TaxiPoints.Count; i++)
                {
                    if (!points.TryGetValue(path.TaxiPoints[i].Id, out var pt))
                    {
                        // The first copy met for an Id becomes the kept one, and its path list
                        // starts empty so only paths from this load are listed.
                        points[path.TaxiPoints[i].Id] = pt = path.TaxiPoints[i];
                        pt.SetTaxiPaths(new List<TaxiPath>());
                    }
                    path.TaxiPoints[i] = pt;
                    pt.TaxiPaths.Add(path);
                }
        }

        /// <summary>
        /// Does nothing if either argument is null, or if the path's airport is not a base airport.
        /// </summary>
        public static void AddNewTaxiPointToExistingPath(TaxiPath path, TaxiPoint pt)
        {
            if (path != null && pt != null)
            {
                using (var db = new P2ADataDB(P2ABaseDBConnString))
                {
                    var trans = db.BeginTransaction();
                    try
                    {
                        if (DataMgr.GetBaseAirport(path.AirportId) != null)
                        {
                            // The point is inserted first so its generated id can be written into
                            // the link row.
                            var ptid = db.InsertWithInt64Identity<TaxiPoint>(pt);
                            pt.Id = ptid;
                            db.TaxiPathTaxiPoints
                                .Value(x => x.TaxiPathsId, path.Id)
                                .Value(x => x.TaxiPointsId, pt.Id).Insert();
                            // The in-memory lists are updated only after both inserts succeed.
                            path.TaxiPoints.Add(pt);
                            pt.TaxiPaths.Add(path);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Id is reset to 0 so the caller can tell the point was not saved.
                        pt.Id = 0;
                        db.RollbackTransaction();
                        db.Close();
                        db.Dispose();
                        return;
                    }
                    db.CommitTransaction();
                    db.Close();
                    db.Dispose();
                }
            }
        }
    }
}
