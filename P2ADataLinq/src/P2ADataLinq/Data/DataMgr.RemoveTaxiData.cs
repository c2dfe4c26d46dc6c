/*
 * Deletes taxi paths, taxi points and the TaxiPathTaxiPoints link rows that join them from the
 * base database through LinqToDB, opening a new connection in each method. Each method deletes
 * link rows before the points or paths they reference, so no link is left pointing at a removed
 * record. RemoveAptRunwaysFromDB targets runway-typed rows, while the airport and path deletions
 * skip them.
 */
using System;
using System.Linq;
using P2ADataLinq.DataModel;
using LinqToDB;
using LinqToDB.Mapping;
using SR = System.Reflection;
using System.ComponentModel.DataAnnotations;
using P2ADataLinq;
using P2ADataLinq.P2AEnums;



namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        public static bool RemoveAptRunwaysFromDB(long aptId)
        {
            try
            {
                using (DataModel.P2ADataDB db = new DataModel.P2ADataDB(P2ABaseDBConnString))
                {
                    var q = db.TaxiPaths.Where(rwy => rwy.AirportId == aptId && rwy.type == (long)SurfaceType.Runway);

                    // The runway path ids are read into a list first, so the same fixed set drives
                    // both the link deletion and the path deletion.
                    var pId = q.Select(rwy => rwy.Id).Distinct().ToList();


                    // A link goes if it belongs to a runway path or references one of the
                    // airport's runway points, even when that point sits on a non-runway path.
                    db.TaxiPathTaxiPoints.Where(tpath => pId.Contains(tpath.TaxiPathsId) || db.TaxiPoints.Any(tpt => tpt.Id == tpath.TaxiPointsId && tpt.AirportId == aptId && tpt.type == (long)SurfaceType.Runway)).Delete();

                    db.TaxiPoints.Where(tpt => tpt.AirportId == aptId && tpt.type == (long)SurfaceType.Runway).Delete();
                    db.TaxiPaths.Where(tpath => pId.Contains(tpath.Id)).Delete();
                }
                return true;
            }
            catch
            {
                // Any exception during the deletes is reported as false instead of being thrown.
                return false;
            }

        }

        /// <summary>
        /// Removes the non-runway TaxiPaths and TaxiPoints of the Airport from the Base DB.
        /// </summary>
        /// <param name="apt">
        /// The Airport whose TaxiPaths we are busy removing from the Base DB.
        /// </param>
        public static void DeleteTaxiPathsFromBaseDB(Airport apt)
        {
            using (DataModel.P2ADataDB db = new DataModel.P2ADataDB(P2ABaseDBConnString))
            {
                // Works from the airport's in-memory lists rather than querying the database, so
                // rows not loaded into apt are left alone.
                var ptsToRemove = apt.TaxiPts.Where(pt => pt.type != (long)SurfaceType.Runway).ToList();
                var tpathlist2Remove = apt.TaxiPathList.Where(tpath => tpath.type != (long)SurfaceType.Runway).ToList();

                var p2Remove = tpathlist2Remove.Select(pt => pt.Id).Distinct().ToList();


                db.TaxiPathTaxiPoints.Where(tpath => p2Remove.Contains(tpath.TaxiPathsId)).Delete();
                db.TaxiPoints.Where(pt => ptsToRemove.Any(tpt => tpt.Id == pt.Id)).Delete();
                db.TaxiPaths.Where(tpath => p2Remove.Contains(tpath.Id)).Delete();

            }

        }


        public static void RemoveTaxiPath(TaxiPath path)
        {
            using (DataModel.P2ADataDB db = new DataModel.P2ADataDB(P2ABaseDBConnString))
            {
                var ptsToRemove = path.TaxiPoints.Where(pt => pt.type!=(long)SurfaceType.Runway).ToList();
                db.TaxiPathTaxiPoints.Where(taxiPathPt => taxiPathPt.TaxiPathsId == path.Id).Delete();
                // A non-runway point of this path is deleted only when no remaining link, such as
                // one from another path, still references it.
                db.TaxiPoints.Where(pt => ptsToRemove.Any(tpt => tpt.Id == pt.Id) && !db.TaxiPathTaxiPoints.Any(link => link.TaxiPointsId == pt.Id)).Delete();
            }
        }

        public static void RemoveTaxiPoint(TaxiPoint Pt)
        {
            using (DataModel.P2ADataDB db = new DataModel.P2ADataDB(P2ABaseDBConnString))
            {
                db.TaxiPathTaxiPoints.Where(taxiPathPt => taxiPathPt.TaxiPointsId == Pt.Id).Delete();
                db.TaxiPoints.Where(pt => pt.Id == Pt.Id).Delete();
            }
        }

    }
}
