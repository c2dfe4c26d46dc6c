/*
 * Saves an airport's taxi paths, their taxi points and the link rows between paths and points to
 * the base database, and also inserts a new base airport. Each save method opens one connection
 * and one transaction and first deletes the existing link rows for the base airport's path ids. It
 * then walks each path: an Id of 0 means insert and take the generated identity, and any other Id
 * means update. Link rows are then rebuilt, one row per path and point pair. Generated ids are
 * written back onto the in-memory objects, and an undo action is queued for each one, so a failed
 * save sets them back to 0 before the transaction rolls back.
 */
using System;
using System.Linq;
using P2ADataLinq.DataModel;
using LinqToDB;
using LinqToDB.Common;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {

        /// <summary>
        /// Chooses which paths to write. It uses the passed airport's own paths when IsFromBaseDB
        /// is set, and otherwise the paths from GetBaseAirport for the same Id. Exceptions are
        /// caught and rolled back without being rethrown, so the caller gets no failure signal.
        /// </summary>
        public static void SaveTaxiPaths_New(Airport airport)
        {
            using (P2ADataDB dbContext = new P2ADataDB(P2ABaseDBConnString))
            {
                using (var dataContextTransaction = dbContext.BeginTransaction())
                {
                    // Undo actions for ids assigned during this call. A rollback removes the
                    // inserted rows, so these objects must return to Id 0 to be inserted again on
                    // a later save.
                    var resetIds = new System.Collections.Generic.List<Action>();
                    try
                    {
                        var baseAirport = GetBaseAirport(airport.Id);
                        var tIds = baseAirport._TaxiPaths
                            .Select(it => it.Id).ToList();

                        // Deletes every link row of the paths stored for this airport so the links
                        // can be rebuilt from the in-memory lists. New paths with Id 0 have no
                        // stored links, so nothing needs deleting for them.
                        dbContext.TaxiPathTaxiPoints.Where(it => tIds.Contains(it.TaxiPathsId))
                            .Delete();

                        // Distinct drops repeated entries, using the type's equality, so the same
                        // path is not inserted or updated twice.
                        var newTPs = (airport.IsFromBaseDB)
                            ? airport._TaxiPaths.Select(it => it)
                            .Distinct().ToList()
                            : baseAirport._TaxiPaths.Select(it => it)
                            .Distinct().ToList();

                        foreach (var tpath in newTPs)
                        {
                            if (tpath.Id.Equals((long)0))
                            {
                                // Example: a new path gets generated id 7, and its point links
                                // below use 7, so this assignment must happen before the point
                                // loop.
                                tpath.Id = dbContext.InsertWithInt64Identity(tpath);
                                resetIds.Add(() => tpath.Id = 0);
                            }
                            else
                                dbContext.Update(tpath);

                            foreach (var pt in tpath.TaxiPoints)
                            {
                                if (pt != null)
                                {
                                    if (pt.Id.Equals((long)0))
                                    {
                                        pt.Id = dbContext.InsertWithInt64Identity(pt);
                                        resetIds.Add(() => pt.Id = 0);
                                    }
                                    else
                                    {
                                        // For an existing point, the row written is the entry with
                                        // the same Id in airport.TaxiPts. Nothing is updated if no
                                        // entry matches.
                                        var tPts = airport.TaxiPts.Where(it => it.Id.Equals(pt.Id)).FirstOrDefault();
                                        if (tPts != null)
                                            dbContext.Update(tPts);
                                    }
                                    // Prevents a second link row when a path lists the same point
                                    // more than once. Example: points 8, 42 and 42 on path 7 give
                                    // only the links (7,8) and (7,42).
                                    var exists = dbContext.TaxiPathTaxiPoints.Where(it =>
                                        it.TaxiPathsId.Equals(tpath.Id) &&
                                        it.TaxiPointsId.Equals(pt.Id))
                                        .FirstOrDefault();
                                    if (exists == null)
                                    {
                                        dbContext.TaxiPathTaxiPoints
                                            .Value(it => it.TaxiPathsId, tpath.Id)
                                            .Value(it => it.TaxiPointsId, pt.Id)
                                            .Insert();
                                    }
                                }
                            }
                        }

                        airport._TaxiPaths.Where(it => it.TaxiPoints.Count.Equals(0)).ToList();

                        var aptPts = dbContext.TaxiPoints.Where(it => it.AirportId == airport.Id).ToList();
                    }
                    catch (Exception)
                    {
                        // Ids are reset together with the rollback so the objects again match the
                        // database.
                        foreach (var resetId in resetIds)
                            resetId();
                        dataContextTransaction.Rollback();
                        return;
                    }
                    // Reached only when every path and point was written without an exception.
                    dataContextTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// Does nothing for a null airport or one not marked IsFromBaseDB. Otherwise it follows
        /// SaveTaxiPaths_New, but it always saves the passed airport's paths and updates each
        /// existing point object directly.
        /// </summary>
        public static void SaveTaxiPaths(Airport airport)
        {
            if (airport == null || !airport.IsFromBaseDB)
                return;

            using (P2ADataDB dbContext = new P2ADataDB(P2ABaseDBConnString))
            {
                using (var dataContextTransaction = dbContext.BeginTransaction())
                {
                    var resetIds = new System.Collections.Generic.List<Action>();
                    try
                    {
                        // Path ids come from the stored base airport, not the passed one, so link
                        // rows of paths dropped from the in-memory list are deleted too.
                        var tIds = GetBaseAirport(airport.Id)._TaxiPaths.Select(it => it.Id).ToList();

                        dbContext.TaxiPathTaxiPoints.Where(it => tIds.Contains(it.TaxiPathsId)).Delete();

                        foreach (var taxiPath in airport._TaxiPaths.Select(it => it).Distinct().ToList())
                        {
                            if (taxiPath.Id.Equals((long)0))
                            {
                                taxiPath.Id = dbContext.InsertWithInt64Identity(taxiPath);
                                resetIds.Add(() => taxiPath.Id = 0);
                            }
                            else
                                dbContext.Update(taxiPath);

                            foreach (var pt in taxiPath.TaxiPoints)
                            {
                                if (pt != null)
                                {
                                    if (pt.Id.Equals((long)0))
                                    {
                                        pt.Id = dbContext.InsertWithInt64Identity(pt);
                                        resetIds.Add(() => pt.Id = 0);
                                    }
                                    else
                                        dbContext.Update(pt);

                                    var exists = dbContext.TaxiPathTaxiPoints.Where(it =>
                                        it.TaxiPathsId.Equals(taxiPath.Id) &&
                                        it.TaxiPointsId.Equals(pt.Id))
                                        .FirstOrDefault();
                                    if (exists == null)
                                    {
                                        dbContext.TaxiPathTaxiPoints
                                            .Value(it => it.TaxiPathsId, taxiPath.Id)
                                            .Value(it => it.TaxiPointsId, pt.Id)
                                            .Insert();
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception)
                    {
                        foreach (var resetId in resetIds)
                            resetId();
                        dataContextTransaction.Rollback();
                        return;
                    }
                    dataContextTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// Inserts the airport row in its own transaction and stores the generated 32-bit identity
        /// on the object, so the gate and taxiway helpers see the new Id. If the insert fails it
        /// rolls back and returns before those helpers run.
        /// </summary>
        public static void AddBaseAirport(Airport airport)
        {
            using (P2ADataDB dbContext = new P2ADataDB(P2ABaseDBConnString))
            {
                var dataContextTransaction = dbContext.BeginTransaction();
                try
                {
                    airport.Id = dbContext.InsertWithInt32Identity(airport);
                }
                catch (Exception)
                {
                    dbContext.RollbackTransaction();
                    dbContext.Close();
                    dbContext.Dispose();
                    return;
                }
                dbContext.CommitTransaction();
                dbContext.Close();
                dbContext.Dispose();
            }

            // These calls run after the connection above is closed, outside its transaction, so a
            // failure here does not undo the airport insert.
            var valid = AddAptGatesToDB(airport);
            valid = AddAptTaxiwaysToDB(airport);
        }
    }
}
