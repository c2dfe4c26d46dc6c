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
                airports = db.Airports.Where(x => x.UserModified == true).ToList();
                // Adds every airport paired with any user-modified taxi path; the pairing is a
                // cross join with no key match, so an airport can appear more than once and also
                // repeat one from the query above.
                airports.AddRange(db.Airports.SelectMany(a => db.TaxiPaths, (a, t) => new { a, t }).Where(x => x.t.UserModified == true).Select(x => x.a).ToList());
            }
            return airports;
        }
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
            c40d300a2732eba6ea18815533575c052 = new List<TaxiPath>();
            ca1547c5ef170af2ca282b1bfcdd6a0bb = new List<TaxiPoint>();
            c7bb0af4f04592750d024e817592d7493 = new List<TaxiPoint>();
            c3a10f77f7cf0dfb5bed5d5c62f0f3851 = new List<TaxiPathTaxiPoint>();
            Airport currentRunway = null;
            taxiwaysDone = 0;
            //Get Gates
            var gates = File.ReadAllLines(gatesFile);
            int airportCount = 0;
            int count = gates.Count();
            // Step is about 1% of the line count, falling back to 10% and then the whole count so
            // it is never zero for a non-empty file; it is not read afterwards.
            var step = count / 100;
            if (step == 0) { step = count / 10; }
            if (step == 0) { step = count; }
            string currentAirportICAO = "";
            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                if (c70db24c76e1d23df6135d2a5a96acff1 == 0)
                {
                    // Seeds the highest existing path and point ids once per process; the field
                    // stays non-zero afterwards, so later imports reuse the cached values.
                    c70db24c76e1d23df6135d2a5a96acff1 = db.TaxiPaths.ToList().OrderBy(t => t.TaxiPathId).Select(t => t.TaxiPathId).LastOrDefault();
                    ce26949d8de5d0dbac0af214ea6837b9f = db.TaxiPoints.ToList().OrderBy(d => d.TaxiPointId).Select(d => d.TaxiPointId).LastOrDefault();
                    worker.ReportProgress(2);
                }
                if (AppSettings.OverwriteModifiedAirports)
                {
                    var resultClean = DataMgr.RemoveAllGatesFromDB();
                }
                // KeepIdentity keeps the ids assigned during import instead of letting the
                // database generate new ones.
                BulkCopyOptions options = new BulkCopyOptions() { KeepIdentity = true, KeepNulls = true };
                // Stops one short of the end because the file's last line is expected to be blank;
                // a file without that blank line loses its last gate.
                for (int i = 0; i < (gates.Count() - 1); i++) //last line is blank
                {
                    taxiwaysDone = i;
                    // Lines that are empty or hold only commas make the [0] index throw.
                    var icao = gates[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
                    if (currentAirportICAO != icao) //only get another from database when it changes
                    {
                        currentAirportICAO = icao;
                        var overwriteModBaseAirports = AppSettings.OverwriteModifiedAirports;
                        currentRunway = DataMgr.GetBaseAirport(icao); //this is made so we don't set used Airports
                        airportCount++;
                        // Skips whole blocks of consecutive lines for airports that are unknown,
                        // or user-modified when Overwrite is false, until a usable airport or the
                        // last data line is reached.
                        while (i < gates.Count() - 1 && (currentRunway == null || !Overwrite && currentRunway.UserModified.GetValueOrDefault()))
                        {
                            while (i < gates.Count() - 1 && gates[i].StartsWith(icao))
                            {
                                i++;
                            } //get past rwys we are skipping
                            // After the inner loop i points at the first line of the next airport,
                            // or at the final line when the file runs out.
                            icao = gates[i].Split(',')[0].Trim();
                            currentAirportICAO = icao;

                            currentRunway = DataMgr.GetBaseAirport(icao); //this is made so we don't set used Airports
                            airportCount++;
                        }
                        // This list only holds the current airport's points, so it is emptied
                        // whenever the airport changes.
                        c7bb0af4f04592750d024e817592d7493.Clear();

                        // Every 400th airport flushes the pending points, paths and join rows in
                        // one transaction to keep memory bounded; points go before paths and join
                        // rows.
                        if (airportCount % 400 == 0)
                        {
                            //Write the rest
                            using (var transaction = db.BeginTransaction())
                            {
                                // perform transaction and save changes
                                var pointsBC = db.BulkCopy(options, ca1547c5ef170af2ca282b1bfcdd6a0bb);
                                var pathsBC = db.BulkCopy(options, c40d300a2732eba6ea18815533575c052);
                                var taxiPathTaxiPointBC = db.BulkCopy(options, c3a10f77f7cf0dfb5bed5d5c62f0f3851);
                                db.CommitTransaction();
                                ca1547c5ef170af2ca282b1bfcdd6a0bb.Clear();
                                c40d300a2732eba6ea18815533575c052.Clear();
                                c3a10f77f7cf0dfb5bed5d5c62f0f3851.Clear();
                            }
                        }
                        // Progress is reported as a running airport count, not a percentage.
                        worker.ReportProgress(airportCount);
                    }
                    ImportGateLine(currentRunway, gates[i]);
                }

                // Flushes whatever the batch loop left behind; it is keyed on join rows, so points
                // or paths with no join rows stay unwritten.
                if (c3a10f77f7cf0dfb5bed5d5c62f0f3851.Count > 0)
                {
                    // copy data source using transaction
                    using (var transaction = db.BeginTransaction())
                    {
                        // perform transaction and save changes
                        var pointsBC = db.BulkCopy(options, ca1547c5ef170af2ca282b1bfcdd6a0bb);
                        var pathsBC = db.BulkCopy(options, c40d300a2732eba6ea18815533575c052);
                        var taxiPathTaxiPointBC = db.BulkCopy(options, c3a10f77f7cf0dfb5bed5d5c62f0f3851);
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
