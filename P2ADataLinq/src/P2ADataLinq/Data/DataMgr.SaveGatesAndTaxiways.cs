/*
 * Writes an airport's gates and taxi network to the database through short-lived P2ADataDB
 * connections, and clears those tables in bulk. SaveGates and AddAptTaxiwaysToDB each run inside a
 * transaction. They insert rows with InsertWithInt64Identity and copy the generated ids back onto
 * the in-memory objects, so later steps and callers can refer to the stored rows. The removal
 * methods issue set-based deletes without a transaction and report any exception as false instead
 * of throwing.
 */
using System;
using System.Linq;
using P2ADataLinq.DataModel;
using LinqToDB;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        /// <summary>
        /// Inserts gates whose Id is 0 and updates the rest. All of them commit or roll back
        /// together, and a failure is rethrown to the caller.
        /// </summary>
        public static void SaveGates(Airport airport)
        {
            if (airport == null)
            {
                return;
            }
            using (P2ADataDB context = new P2ADataDB(P2ABaseDBConnString))
            {
                LinqToDB.Data.DataConnectionTransaction dataConnTransaction = context.BeginTransaction();
                // Undo actions that set newly inserted gates back to Id 0 on failure, so a later
                // save inserts them again instead of updating rows that were rolled back.
                var resetIds = new System.Collections.Generic.List<Action>();
                try
                {
                    // Loaded once before the loop. Null when no airport row has this id.
                    var theAirport = context.Airports.Where(item => item.Id == airport.Id).FirstOrDefault();

                    //Update/insert Gates
                    foreach (var gateObj in airport._Gates.Select(item => item).ToList())
                    {
                        if (gateObj.Id == 0)
                        {
                            if (gateObj.AirportId == 0)
                            {
                                // A gate without an airport id takes the stored airport's id. If
                                // no airport row matches, theAirport is null, the exception rolls
                                // back every gate, and it is passed on to the caller.
                                gateObj.AirportId = theAirport.Id;
                            }
                            // The generated identity becomes the gate's Id, which turns the next
                            // SaveGates call for this gate into an update.
                            gateObj.Id = context.InsertWithInt64Identity(gateObj);
                            resetIds.Add(() => gateObj.Id = 0);
                        }
                        else
                        {
                            //update
                            int recs = context.Update(gateObj);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The ids are reset before rolling back, so the in-memory gates match the
                    // database again.
                    foreach (var resetId in resetIds)
                        resetId();
                    context.RollbackTransaction();
                    context.Close();
                    context.Dispose();
                    throw;
                }
                context.CommitTransaction();
                context.Close();
                context.Dispose();
            }


        }

        /// <summary>
        /// Returns false without touching the database when the airport is null or has no taxi
        /// paths or no taxi points. It also returns false on any database error after rolling back.
        /// </summary>
        public static bool AddAptTaxiwaysToDB(Airport apt)
        {
            if (apt == null || apt._TaxiPaths.Count == 0 || apt.TaxiPts.Count == 0)
                return false;
            using (P2ADataDB context = new P2ADataDB(P2ABaseDBConnString))
            {
                LinqToDB.Data.DataConnectionTransaction dataConnTransaction = context.BeginTransaction();
                try
                {
                    foreach (var tp in apt._TaxiPaths)
                    {
                        var taxiPath = tp;
                        var id = context.InsertWithInt64Identity(taxiPath);
                        taxiPath.Id = id;
                    }
                    // Every path and point gets its generated Id here. The link rows below depend
                    // on those ids, so this order must be kept.
                    foreach (var tp in apt.TaxiPts)
                    {
                        var taxiPoint = tp;
                        var id = context.InsertWithInt64Identity(taxiPoint);
                        taxiPoint.Id = id;
                    }
                    foreach (var path in apt._TaxiPaths)
                    {
                        var thePath = path;
                        foreach (var pt in thePath.TaxiPoints)
                        {
                            var thePt = pt;
                            // The existence check skips a link row that is already present. For
                            // example, if a path lists the same point twice, only one
                            // TaxiPathTaxiPoints row is written.
                            var exists = context.TaxiPathTaxiPoints.Where(tp => tp.TaxiPathsId == thePath.Id && tp.TaxiPointsId == thePt.Id).FirstOrDefault();
                            if (exists == null)
                                context.TaxiPathTaxiPoints.Value(tp => tp.TaxiPathsId, thePath.Id).Value(tp => tp.TaxiPointsId, thePt.Id).Insert();
                        }
                    }

                }
                catch (Exception ex)
                {
                    context.RollbackTransaction();
                    context.Close();
                    context.Dispose();
                    return false;
                }
                context.CommitTransaction();
                context.Close();
                context.Dispose();
                return true;
            }


        }

        /// <summary>
        /// Deletes every gate row for all airports. The deleted count is not used.
        /// </summary>
        public static bool RemoveAllGatesFromDB()
        {
            try
            {
                using (P2ADataDB context = new P2ADataDB(P2ABaseDBConnString))
                {
                    var gates = context.Gates.Delete();
                    context.Close();
                    context.Dispose();
                    return true;
                }
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Deletes the link rows first, then the points, then the paths, across all airports.
        /// </summary>
        public static bool RemoveAllTaxiAndRunwaysFromDB()
        {
            try
            {
                using (P2ADataDB context = new P2ADataDB(P2ABaseDBConnString))
                {
                    var taxiPathTaxiPts = context.TaxiPathTaxiPoints.Delete();
                    var taxiPts = context.TaxiPoints.Delete();
                    var taxiPaths = context.TaxiPaths.Delete();
                    context.Close();
                    context.Dispose();
                    return true;
                }
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Removes one airport's non-parking taxi data. Parking paths and points stay.
        /// </summary>
        public static bool RemoveAptTaxiwaysFromDB(long aptId)
        {
            try
            {
                using (P2ADataDB context = new P2ADataDB(P2ABaseDBConnString))
                {
                    // The path ids are collected first because link rows are matched by path id.
                    // For example, take airport 5 with taxi path 10 and parking path 11. tpIds is
                    // [10], so only path 10's link rows go and path 11 keeps its links.
                    var tpIds = context.TaxiPaths.Where(p => p.AirportId == aptId && p.type != (long)P2AEnums.TaxiPathType.Parking).Select(p => p.Id).Distinct().ToList();
                    // Delete TaxiPathTaxiPoints and TaxiPoints, TaxiPaths where the Airport ID or FromAirport ID match.
                    var tptps = context.TaxiPathTaxiPoints.Where(tp => tpIds.Contains(tp.TaxiPathsId)).Delete();
                    // The filter is the airport id plus the point type, so parking points survive
                    // even when they belong to deleted paths.
                    var tps = context.TaxiPoints.Where(p => p.AirportId == aptId && p.type != (long)P2AEnums.TaxiPointType.Parking).Delete();
                    var tp = context.TaxiPaths.Where(p => p.AirportId == aptId && p.type != (long)P2AEnums.TaxiPathType.Parking).Delete();
                    context.Close();
                    context.Dispose();
                    return true;
                }
            }
            catch
            {
                return false;
            }


        }

    }
}
