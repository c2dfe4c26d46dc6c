/*
 * Imports taxiway networks for airports from apt.dat-style line data into shared in-memory lists
 * and, for a full import, into the database. For each airport the lines get scenery items injected
 * and are parsed into taxi points and path rows. A path row is either a runway marker that sets
 * Takeoff or Landing on the airport's runways, or it becomes a TaxiPath joined to its two end
 * points through TaxiPathTaxiPoint rows. The static fields of the partial class (taxiPoints,
 * taxiPaths, taxiPathPoints, maxTaxiPathId, taxiwaysDone) carry state across calls.
 * ImportAptXPlaneTaxiways resets them, seeds the id counters from the database and bulk-copies the
 * results, while the other two methods only append to them and write nothing.
 */
using LinqToDB;
using LinqToDB.Data;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace P2ADataLinq.Helpers
{
    public partial class TaxiwayDataMgr
    {
        /// <summary>
        /// Appends one airport's points, paths and join rows to the shared lists without using the
        /// database. Returns false when the airport is user-modified and overwriting is off, or
        /// when there are no lines, no points or no path rows. Path ids continue from
        /// maxTaxiPathId, so the caller must seed that counter first.
        /// </summary>
        private static bool ProcessAptTaxiways(Airport apt, KeyValuePair<string, List<string>> aptkv, BackgroundWorker worker)
        {
            // This code added to check for previously recorded attributes of a same named file
            if (!AppSettings.OverwriteModifiedAirports)
            {
                // Only an explicit true skips the airport, so a null or false UserModified lets
                // the import continue.
                if (apt.UserModified == true)
                    return false;
            }

            List<string> aptLines = aptkv.Value;
            if (aptLines.Count == 0)
                return false;

            // The list is passed by ref, so aptLines may refer to a different list afterwards; the
            // return value is discarded.
            _ = InjectSceneryItems(ref aptLines);

            // The position is filled from the file only when none is stored, so an existing
            // position is kept.
            if (apt.Position == null || apt.Position.IsEmpty)
                GetXPAptInfo(ref apt, aptLines);

            var taxWayPts = GetApttaxiPoints(apt, aptLines);
            if (taxWayPts.Count == 0)
                return false;
            // Each point's classification is derived from its own Type before the points join the
            // shared list.
            taxWayPts.ForEach(x => x.MaxRwyClassification = CalcPathClassification(x.Type));

            var taxiPathNodes = GetAptTaxiWayPaths(aptLines);
            if (taxiPathNodes.Count == 0)
                return false;

            // The points are added before the loop so the endpoint lookups below can find them.
            taxiPoints.AddRange(taxWayPts);

            foreach (var aptline in taxiPathNodes)
            {
                taxiwaysDone++;
                // Mark any runways needed for constructing
                // takeoff and landing checklists
                if (aptline[0] == Constants.A151_TAXINODE)
                {
                    var rwynames = aptline[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                    foreach (var rwyname in rwynames)
                    {
                        Runway rlsrwy = apt.GetRunway(rwyname);
                        var rwypwrposttype = aptline[1];
                        switch (rwypwrposttype)
                        {
                            case Constants.A151_TAXIWAYDEPARTUREREQUESTPOST:
                                if (rlsrwy != null)
                                    rlsrwy.Takeoff = true;
                                break;
                            case Constants.A151_TAXIWAYAPPROACHTWRRELEASE:
                                if (rlsrwy != null)
                                    rlsrwy.Landing = true;
                                break;
                        }
                    }
                    continue;
                }

                // The id is assigned in memory, not by the database, so it must stay above every
                // stored id; the bulk copy keeps it as given.
                maxTaxiPathId++;
                var atxPath = new TaxiPath()
                {
                    Id = maxTaxiPathId,
                    AirportId = apt.Id
                };

                // The match is case-insensitive because of ToLower. If field 5 is absent or blank,
                // the name is field 4 minus its first 8 characters: a 12-character field gives its
                // last 4, and 8 or fewer characters gives "". Otherwise field 5 is used as it
                // stands.
                if (aptline[4].ToLower().StartsWith(Constants.A151_TAXIWAYSTARTSWITH))
                {
                    atxPath.PathType = TaxiPathType.Taxi;
                    atxPath.Name = (aptline.Count < 6 || string.IsNullOrEmpty(aptline[5].Trim()))
                        ? atxPath.Name = aptline[4].Length > 8
                            ? aptline[4].Substring(8)
                            : ""
                        : aptline[5];
                }
                else
                {
                    atxPath.PathType = TaxiPathType.Runway;
                    atxPath.Name = aptline[5];
                }

                // Fields 6 and 9 hold the point ids of the path's two ends. The AirportId filter
                // keeps points of other airports in the shared list from matching the same
                // PointId. A missing point leaves the path with fewer linked points, but the path
                // is still added.
                TaxiPoint taxiPt = taxiPoints
                    .Where(x => x.AirportId == apt.Id
                        && x.PointId == aptline[6])
                    .FirstOrDefault();
                if (taxiPt != null)
                {
                    // A point shared by several paths ends up with the name of the last path
                    // processed.
                    taxiPt.Name = atxPath.Name;
                    atxPath.TaxiPoints.Add(taxiPt);
                    taxiPathPoints.Add(new TaxiPathTaxiPoint()
                    {
                        TaxiPathsId = atxPath.Id,
                        TaxiPointsId = taxiPt.Id
                    });
                }

                taxiPt = taxiPoints
                    .Where(x => x.AirportId == apt.Id
                        && x.PointId == aptline[9])
                    .FirstOrDefault();
                if (taxiPt != null)
                {
                    taxiPt.Name = atxPath.Name;
                    atxPath.TaxiPoints.Add(taxiPt);
                    taxiPathPoints.Add(new TaxiPathTaxiPoint()
                    {
                        TaxiPathsId = atxPath.Id,
                        TaxiPointsId = taxiPt.Id
                    });
                }

                taxiPaths.Add(atxPath);
            }

            return true;
        }

        /// <summary>
        /// Runs a full import for one ICAO code. It validates the input, resolves or creates the
        /// airport record, clears its runway and taxiway data, then bulk-copies new points, paths
        /// and join rows. Every early exit returns false; true is returned only after the write and
        /// the final progress report.
        /// </summary>
        public static bool ImportAptXPlaneTaxiways(string folderPath, BackgroundWorker worker, string IcaoCode)
        {
            if (worker == null)
                return false;
            if (string.IsNullOrEmpty(folderPath))
                return false;
            if (!System.IO.Directory.Exists(folderPath))
                return false;
            if (string.IsNullOrEmpty(IcaoCode))
                return false;

            Airport baseApt = DataMgr.GetBaseAirport(IcaoCode);
            // The same check is repeated once the fallback airport has been resolved, because
            // baseApt can still be null here.
            if (!AppSettings.OverwriteModifiedAirports)
            {
                if (baseApt?.UserModified == true)
                    return false;
            }

            string apt = GetXPAptFilePath(folderPath, IcaoCode);
            // GetXPAptFilePath returns null when no file is found, and File.Exists returns false
            // for null, so that case also ends here with the error box.
            if (!System.IO.File.Exists(apt))
            {
                var rs = MessageBox.Show($"Airport File doesn't exist in {folderPath}.",
                    "Import Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            Airport tmpAirport = null;
            // When no base airport exists, the general airport record is used, and setting Id to 0
            // marks it for insertion below.
            if (baseApt == null)
            {
                tmpAirport = DataMgr.GetAirport(IcaoCode);
                if (tmpAirport == null)
                    return false;
                baseApt = tmpAirport;
                baseApt.Id = 0;
            }

            if (!AppSettings.OverwriteModifiedAirports)
            {
                if (baseApt.UserModified == true)
                    return false;
            }

            // These lists are emptied for this import; taxiPoints is not cleared here but is
            // replaced further down.
            taxiPaths = [];
            AptPoints = [];
            taxiPathPoints = [];

            taxiwaysDone = 0;

            using (P2ADataDB dbc = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                // InsertWithOutput returns the inserted row, which gives baseApt the database id
                // that AirportId on the new points and paths depends on.
                if (baseApt.Id == 0)
                    baseApt = dbc.Airports.InsertWithOutput(baseApt);

                // Loads every path row, then takes the highest id, or 0 for an empty table, so the
                // first new path gets id 1.
                maxTaxiPathId = dbc.TaxiPaths
                    .ToList()
                    .OrderBy(x => x.Id)
                    .Select(x => x.Id)
                    .LastOrDefault();
                worker.ReportProgress(10);

                // maxTaxiPointId is seeded here, before GetApttaxiPoints runs.
                maxTaxiPointId = dbc.TaxiPoints
                    .ToList()
                    .OrderBy(x => x.Id)
                    .Select(x => x.Id)
                    .LastOrDefault();
                worker.ReportProgress(15);

                // This opens the airport file and gets all records
                // for this airport which contains entyries of lat,lon type etc
                var aptLines = GetXPAptLines(apt, IcaoCode);

                // If nothing matched, the lookup is retried without the code's first character,
                // for example "KABC" becomes "ABC".
                if (aptLines.Count == 0)
                    aptLines = GetXPAptLines(apt, IcaoCode.Substring(1));
                _ = InjectSceneryItems(ref aptLines);
                if (aptLines.Count == 0)
                    return false;

                if (baseApt.Position == null || baseApt.Position.IsEmpty)
                    GetXPAptInfo(ref baseApt, aptLines);

                taxiPoints = GetApttaxiPoints(baseApt, aptLines);
                taxiPoints.ForEach(x => x.MaxRwyClassification = CalcPathClassification(x.Type));

                var taxiPathNodes = GetAptTaxiWayPaths(aptLines);
                // bc is the number of path rows per progress step. With 250 rows, bc = 3, so a
                // report is sent at counts 3, 6, 9 and so on, reaching at most about 83.
                var bc = taxiPathNodes.Count / 100 + 1;
                worker.ReportProgress(5);
                if (taxiPoints.Count == 0 || taxiPathNodes.Count == 0)
                    return false;

                // Existing runway and taxiway data for the code are removed before the new rows
                // are written; the returned runway result is not used.
                if (AppSettings.OverwriteModifiedAirports
                    || baseApt.UserModified != true)
                {
                    var clearedRwys = ClearAptRunways(IcaoCode);
                    ClearAptTaxiways(IcaoCode);
                }

                foreach (var aptline in taxiPathNodes)
                {
                    taxiwaysDone++;
                    // Mark any runways needed for constructing
                    // takeoff and landing checklists
                    if (aptline[0] == Constants.A151_TAXINODE)
                    {
                        var rwynames = aptline[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        foreach (var rwyname in rwynames)
                        {
                            Runway rlsrwy = baseApt.GetRunway(rwyname);
                            var rwypwrposttype = aptline[1];
                            switch (rwypwrposttype)
                            {
                                case Constants.A151_TAXIWAYDEPARTUREREQUESTPOST:
                                    if (rlsrwy != null)
                                        rlsrwy.Takeoff = true;
                                    break;
                                case Constants.A151_TAXIWAYAPPROACHTWRRELEASE:
                                    if (rlsrwy != null)
                                        rlsrwy.Landing = true;
                                    break;
                            }
                        }
                        continue;
                    }

                    maxTaxiPathId++;
                    // taxiwaysDone also counts marker rows, but this report is reached only on
                    // path rows, so a multiple of bc that falls on a marker row sends no report.
                    if (bc > 0 && taxiwaysDone % bc == 0)
                        worker.ReportProgress((int)Math.Round((decimal)taxiwaysDone / bc));

                    var atxPath = new TaxiPath()
                    {
                        Id = maxTaxiPathId,
                        AirportId = baseApt.Id
                    };

                    if (aptline[4].ToLower().StartsWith(Constants.A151_TAXIWAYSTARTSWITH))
                    {
                        atxPath.PathType = TaxiPathType.Taxi;
                        atxPath.Name = (aptline.Count < 6 || string.IsNullOrEmpty(aptline[5].Trim()))
                            ? atxPath.Name = aptline[4].Length > 8
                                ? aptline[4].Substring(8)
                                : ""
                            : aptline[5];
                    }
                    else
                    {
                        atxPath.PathType = TaxiPathType.Runway;
                        atxPath.Name = aptline[5];
                    }

                    TaxiPoint taxiPt = taxiPoints
                        .Where(x => x.AirportId == baseApt.Id
                            && x.PointId == aptline[6])
                        .FirstOrDefault();
                    if (taxiPt != null)
                    {
                        taxiPt.Name = atxPath.Name;
                        atxPath.TaxiPoints.Add(taxiPt);
                        taxiPathPoints.Add(new TaxiPathTaxiPoint()
                        {
                            TaxiPathsId = atxPath.Id,
                            TaxiPointsId = taxiPt.Id
                        });
                    }

                    taxiPt = taxiPoints
                        .Where(x => x.AirportId == baseApt.Id
                            && x.PointId == aptline[9])
                        .FirstOrDefault();
                    if (taxiPt != null)
                    {
                        taxiPt.Name = atxPath.Name;
                        atxPath.TaxiPoints.Add(taxiPt);
                        taxiPathPoints.Add(new TaxiPathTaxiPoint()
                        {
                            TaxiPathsId = atxPath.Id,
                            TaxiPointsId = taxiPt.Id
                        });
                    }

                    taxiPaths.Add(atxPath);
                }

                // Points go first, then paths, then the join rows that reference both.
                // KeepIdentity stores the ids assigned in memory, which the join rows already use.
                DataContextExtensions.BulkCopy(dbc,new BulkCopyOptions()
                {
                    KeepIdentity = true,
                    KeepNulls = true
                }, taxiPoints);

                var rowsCopied = DataContextExtensions.BulkCopy(dbc, new BulkCopyOptions()
                {
                    KeepIdentity = true,
                    KeepNulls = true
                }, taxiPaths);

                rowsCopied = DataContextExtensions.BulkCopy(dbc, new BulkCopyOptions()
                {
                    KeepIdentity = true,
                    KeepNulls = true
                }, taxiPathPoints);

                dbc.CommitTransaction();
                dbc.Close();
                dbc.Dispose();
            }

            // Progress is reported as 100 only after the connection block has finished.
            worker.ReportProgress(100);
            return true;
        }

        /// <summary>
        /// Parses lines that are already loaded for a given airport and appends the results to the
        /// shared lists, without resetting them or writing to the database. Unlike
        /// ProcessAptTaxiways, it skips the UserModified check and the position fill, and each path
        /// gets join rows only, not entries in its TaxiPoints collection.
        /// </summary>
        public static bool ImportXPAptTaxiways(Airport apt,
            List<string> aptLines)
        {
            if (aptLines == null)
                return false;
            if (aptLines.Count == 0)
                return false;
            if (apt == null)
                return false;

            List<TaxiPoint> aptPoints = [];
            using (P2ADataDB dbc = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                // The list is passed by ref and may be replaced, so it is rechecked for emptiness
                // after the call.
                InjectSceneryItems(ref aptLines);
                if (aptLines.Count == 0)
                    return false;

                aptPoints = GetApttaxiPoints(apt, aptLines);
                aptPoints.ForEach(x => x.MaxRwyClassification = CalcPathClassification(x.Type));

                var taxiPathNodes = GetAptTaxiWayPaths(aptLines);
                if (aptPoints.Count == 0 || taxiPathNodes.Count == 0)
                    return false;

                foreach (var aptline in taxiPathNodes)
                {
                    // The counter continues from whatever value earlier calls left in it, because
                    // nothing here resets it.
                    taxiwaysDone++;
                    // Mark any runways needed for constructing
                    // takeoff and landing checklists
                    if (aptline[0] == Constants.A151_TAXINODE)
                    {
                        var rwynames = aptline[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        foreach (var rwyname in rwynames)
                        {
                            Runway rlsrwy = apt.GetRunway(rwyname);
                            var rwypwrposttype = aptline[1];
                            switch (rwypwrposttype)
                            {
                                case Constants.A151_TAXIWAYDEPARTUREREQUESTPOST:
                                    if (rlsrwy != null)
                                        rlsrwy.Takeoff = true;
                                    break;
                                case Constants.A151_TAXIWAYAPPROACHTWRRELEASE:
                                    if (rlsrwy != null)
                                        rlsrwy.Landing = true;
                                    break;
                            }
                        }
                        continue;
                    }

                    // Ids continue from the shared counter, so it must already be seeded above the
                    // stored ids.
                    maxTaxiPathId++;
                    var atxPath = new TaxiPath()
                    {
                        Id = maxTaxiPathId,
                        AirportId = apt.Id
                    };

                    if (aptline[4].ToLower().StartsWith(Constants.A151_TAXIWAYSTARTSWITH))
                    {
                        atxPath.PathType = TaxiPathType.Taxi;
                        atxPath.Name = (aptline.Count < 6 || string.IsNullOrEmpty(aptline[5].Trim()))
                            ? atxPath.Name = aptline[4].Length > 8
                                ? aptline[4].Substring(8)
                                : ""
                            : aptline[5];
                    }
                    else
                    {
                        atxPath.PathType = TaxiPathType.Runway;
                        atxPath.Name = aptline[5];
                    }

                    // Endpoints are looked up in this airport's local list, because these points
                    // have not yet been added to the shared list.
                    TaxiPoint taxiPt = aptPoints
                        .Where(x => x.AirportId == apt.Id
                            && x.PointId == aptline[6])
                        .FirstOrDefault();
                    if (taxiPt != null)
                    {
                        taxiPt.Name = atxPath.Name;
                        taxiPathPoints.Add(new TaxiPathTaxiPoint()
                        {
                            TaxiPathsId = atxPath.Id,
                            TaxiPointsId = taxiPt.Id
                        });
                    }

                    taxiPt = aptPoints
                        .Where(x => x.AirportId == apt.Id
                            && x.PointId == aptline[9])
                        .FirstOrDefault();
                    if (taxiPt != null)
                    {
                        taxiPt.Name = atxPath.Name;
                        taxiPathPoints.Add(new TaxiPathTaxiPoint()
                        {
                            TaxiPathsId = atxPath.Id,
                            TaxiPointsId = taxiPt.Id
                        });
                    }

                    taxiPaths.Add(atxPath);
                }

                dbc.Close();
                dbc.Dispose();
            }

            // Points join the shared list only when the method reaches its success path.
            taxiPoints.AddRange(aptPoints);
            return true;
        }

        /// <summary>
        /// Returns the first existing candidate path, or null. The airport-specific file comes
        /// first, then apt.dat, apt.dat.disabled and apt.dat.bak. folderPath is concatenated as
        /// given, so it must end with a path separator. If FindIcaoAptFile returns a path that does
        /// not exist, the next check moves straight to apt.dat.disabled without trying plain
        /// apt.dat.
        /// </summary>
        private static string GetXPAptFilePath(string folderPath, string icaoCode)
        {
            var apt = FindIcaoAptFile(folderPath, icaoCode);
            if (string.IsNullOrEmpty(apt))
                apt = $"{folderPath}apt.dat";
            if (!System.IO.File.Exists(apt))
                apt = $"{folderPath}apt.dat.disabled";
            if (!System.IO.File.Exists(apt))
                apt = $"{folderPath}apt.dat.bak";
            if (!System.IO.File.Exists(apt))
                apt = null;
            return apt;
        }
    }
}
