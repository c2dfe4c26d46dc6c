/*
 * Finds airports that carry user edits, and bulk-imports gate and taxi data from a Gates.txt file
 * into the base database. The import reads the file line by line and groups consecutive lines by
 * the ICAO code in their first comma field. It looks up the base airport once per group and passes
 * each line, with that airport, to ImportGateLine. Class-level lists of taxi points, paths and
 * path-point links, plus the last used path and point ids, are shared across the run. The lists
 * are reset at the start, and bulk-copied to the database every 400 airports and once more at the
 * end.
 */
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using LinqToDB;
using LinqToDB.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.IO;

namespace P2ADataLinq.Helpers
{
    public partial class TaxiwayDataMgr
    {
        public List<Airport> GetAirportsWithTaxiRunwayMods()
        {
            List<Airport> airports = new List<Airport>();
            using (P2ADataDB db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                // Airports flagged as user-modified come first in the returned list.
                airports = db.Airports.Where(x => x.UserModified == true).ToList();
                // Adds, once each, the other airports that own a user-modified taxi path.
                airports.AddRange(db.Airports.Where(a => a.UserModified != true && db.TaxiPaths.Any(t => t.AirportId == a.Id && t.UserModified == true)).ToList());
            }
            return airports;
        }
        /// <summary>
        /// Returns false without importing when the worker is null, the folder is missing, or
        /// Gates.txt is absent. Overwrite lets airports already flagged as user-modified be
        /// imported instead of skipped.
        /// </summary>
        public static bool ImportAllMakeRwysTaxiways(string folderPath, BackgroundWorker worker, bool Overwrite = false)
        {
            if (worker == null || string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                return false;
            }
            var gatesFile = folderPath + @"\Gates.txt";
            if (!File.Exists(gatesFile))
            {
                MessageBox.Show(@"Can't find Gates.txt file in " + folderPath + "!", "File Missing", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // The class-level buffers are reset so that rows left from an earlier run are not
            // written again.
            pathsToStore = new List<TaxiPath>();
            pointsToStore = new List<TaxiPoint>();
            currentAptPoints = new List<TaxiPoint>();
            pathPointsToStore = new List<TaxiPathTaxiPoint>();
            Airport currentRunway = null;
            taxiwaysDone = 0;
            //Get Gates
            var gates = File.ReadAllLines(gatesFile);
            int airportCount = 0;
            int count = gates.Count();
            var step = count / 100;
            if (step == 0) { step = count / 10; }
            if (step == 0) { step = count; }
            string currentAirportICAO = "";
            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                // Ids are seeded from the database only while lastTaxiPathId is still 0.
                // LastOrDefault gives 0 on an empty table, so the next import queries again.
                if (lastTaxiPathId == 0)
                {
                    lastTaxiPathId = db.TaxiPaths.ToList().OrderBy(t => t.TaxiPathId).Select(t => t.TaxiPathId).LastOrDefault();
                    lastTaxiPointId = db.TaxiPoints.ToList().OrderBy(d => d.TaxiPointId).Select(d => d.TaxiPointId).LastOrDefault();
                    worker.ReportProgress(2);
                }
                // With the overwrite setting on, all existing gates are removed before any line is
                // read.
                if (AppSettings.OverwriteModifiedAirports)
                {
                    var resultClean = DataMgr.RemoveAllGatesFromDB();
                }
                // KeepIdentity makes bulk copy insert the id values already set on each object
                // rather than letting the database assign them.
                BulkCopyOptions options = new BulkCopyOptions() { KeepIdentity = true, KeepNulls = true };
                for (int i = 0; i < (gates.Count() - 1); i++) //last line is blank
                {
                    taxiwaysDone = i;
                    // The ICAO is the first non-empty comma field, so "KAAA, ..." gives KAAA.
                    var icao = gates[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
                    if (currentAirportICAO != icao) //only get another from database when it changes
                    {
                        currentAirportICAO = icao;
                        var overwriteModBaseAirports = AppSettings.OverwriteModifiedAirports;
                        currentRunway = DataMgr.GetBaseAirport(icao); //this is made so we don't set used Airports
                        airportCount++;
                        // Skips each airport that has no base record, or that is user-modified
                        // while Overwrite is false (&& binds before ||). For example, with lines
                        // KAAA, KAAA, KBBB and KAAA missing, the inner loop moves i from 0 to 2
                        // and KBBB is looked up. Each skipped airport still adds to airportCount.
                        while (i < gates.Count() - 1 && (currentRunway == null || !Overwrite && currentRunway.UserModified.GetValueOrDefault()))
                        {
                            while (i < gates.Count() - 1 && gates[i].StartsWith(icao))
                            {
                                i++;
                            } //get past rwys we are skipping
                            icao = gates[i].Split(',')[0].Trim();
                            currentAirportICAO = icao;

                            currentRunway = DataMgr.GetBaseAirport(icao); //this is made so we don't set used Airports
                            airportCount++;
                        }
                        currentAptPoints.Clear();

                        // Buffers are flushed every 400 airports, skipped ones included, so the
                        // lists do not grow over the whole file. Points and paths are copied
                        // before the link rows that pair them.
                        if (airportCount % 400 == 0)
                        {
                            //Write the rest
                            using (var transaction = db.BeginTransaction())
                            {
                                // perform transaction and save changes
                                var pointsBC = db.BulkCopy(options, pointsToStore);
                                var pathsBC = db.BulkCopy(options, pathsToStore);
                                var taxiPathTaxiPointBC = db.BulkCopy(options, pathPointsToStore);
                                db.CommitTransaction();
                                pointsToStore.Clear();
                                pathsToStore.Clear();
                                pathPointsToStore.Clear();
                            }
                        }
                        // Progress is the running airport count, not a percentage.
                        worker.ReportProgress(airportCount);
                    }
                    // Each line goes to ImportGateLine with the airport found for its ICAO.
                    ImportGateLine(currentRunway, gates[i]);
                }

                // Rows buffered since the last 400-airport flush are written here. The check looks
                // only at the link list.
                if (pathPointsToStore.Count > 0)
                {
                    // copy data source using transaction
                    using (var transaction = db.BeginTransaction())
                    {
                        // perform transaction and save changes
                        var pointsBC = db.BulkCopy(options, pointsToStore);
                        var pathsBC = db.BulkCopy(options, pathsToStore);
                        var taxiPathTaxiPointBC = db.BulkCopy(options, pathPointsToStore);
                        db.CommitTransaction();
                    }
                }
                db.Close();
                db.Dispose();
            }
            return true;
        }
    }
}
