using LinqToDB;
using LinqToDB.Data;
using Microsoft.VisualBasic.FileIO;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace P2ADataLinq.Helpers
{
    // Helperfunctions to read Taxi Data from 3rd Party gamedata
    public partial class TaxiwayDataMgr
    {

        /// <summary>
        /// Used for Batch Imports, where a single Instance of the DB is used in the Method calling this
        /// </summary>
        /// <param name="apt">Airpot object for gate storage</param>
        /// <param name="gateLine">Array of Strings with Gatedata in this order: AirportIcao;GateOperation name;sub name of gate;Latitude;Longitude;Type:0-RampSmall;1-RampMedium;2-RampLarge;3-RampGA;4-Hangar</param>
        private static void AddGate(Airport apt, string gateLine)
        {
            if (apt == null)
                return;

            //Convert Gate Data in Airportcode;OperationName;Subname;Latitude;Longitude;RampType.... into Gateelement
            var gates = gateLine.Split(new char[] { ',' }, StringSplitOptions.None);

            // Fields are split on commas with empty entries kept, so every field stays at its
            // index.
            var icaoCode = gates[0].Trim();

            // Gate Ids come from a running counter so they are unique within the batch.
            lastGateId = lastGateId + 1;

            Gate gate = new Gate() { Id = lastGateId, AirportId = apt.Id, GateName = gates[1] + " " + gates[2] };

            int intVal = 0;
            double dblVal = 0;

            //Determine Type of Gate
            if (int.TryParse(gates[5], out intVal))
            {
                gate.Type = (P2AEnums.ParkingAreaType)intVal;
            }
            else
            {
                if (double.TryParse(gates[5], out dblVal))
                {
                    gate.Type = (P2AEnums.ParkingAreaType)(int)dblVal;
                }
                else
                {
                    gate.Type = P2AEnums.ParkingAreaType.Ramp_Small;
                }
            }

            double lat = 0;
            double lon = 0;
            //Parse Coords for TaxiPoints
            var isPosLatParsed = double.TryParse(gates[3], out lat);
            var isPosLonParsed = double.TryParse(gates[4], out lon);

            // An unparsable coordinate stays 0.
            gate.Position = new GeoPoint(lat, lon);
            // The gate is only queued here; it is not written to the database in this method.
            gatesToStore.Add(gate);
        }

        /// <summary>
        /// Completly deletes all Unmodified gates
        /// </summary>
        /// <returns></returns>
        public static bool ClearUnmodifiedGates()
        {
            using (P2ADataDB db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                // Gates of airports flagged UserModified are kept; all other gates, including
                // those of airports with no flag, are deleted.
                var airportIds = db.Airports.Where(a => (bool)a.UserModified == true).Select(a => a.Id).ToList();
                var count = db.Gates.Where(b => !airportIds.Any(aapt => aapt == (long)b.AirportId)).Delete();

                // False means nothing was deleted, not that the delete failed.
                return (count > 0);
            }
        }

        /// <summary>
        /// Helper to add a TaxiWay 
        /// </summary>
        /// <param name="apt">Airpot object for taxiway storage</param>
        /// <param name="taxiwayLine">single taxiway line with coordinates and names.
        /// 0: Airport ICAO Code, not needed here
        /// 1: TaxiPath name
        /// 2: Taxiway width
        /// 3-4: Start Lat, Lon
        /// 5: Bool if Starting Point is a intersection     
        /// 6-7: End Lat, Lon
        /// 8: Bool if Ending Point is a intersection     
        /// 9: Repeating element for the next taxiPoint
        /// </param>
        private static void AddTaxiWay(Airport apt, string taxiwayLine)
        {
            if (apt == null)
                return;

            var startIdx = 3;

            //Split taxiway line into its elements
            var taxiwayData = taxiwayLine.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var icaoCode = taxiwayData[0].Trim();

            //Process each taxiway line with defineded width
            while (startIdx < taxiwayData.Length - 7)
            {
                lastTaxiPathId = lastTaxiPathId + 1;
                var taxiPath = new TaxiPath() { Id = lastTaxiPathId };
                taxiPath.AirportId = apt.Id;
                taxiPath.Name = taxiwayData[1];
                taxiPath.PathType = P2AEnums.TaxiPathType.Taxi;
                // A width that is not numeric falls back to 50.
                taxiPath.Width = Microsoft.VisualBasic.Information.IsNumeric(taxiwayData[2]) ? float.Parse(taxiwayData[2]) : 50f;
                pathsToStore.Add(taxiPath);

                double lat = 0;
                double lon = 0;
                var pointType = 0;
                //Parse Coords for TaxiPoints
                bool isStartLatParsed = double.TryParse(taxiwayData[startIdx], out lat);
                bool isStartLonParsed = double.TryParse(taxiwayData[startIdx + 1], out lon);
                bool isStartisTaxiPointParsed = int.TryParse(taxiwayData[startIdx + 2], out pointType);

                // Coordinates closer than 1e-8 degrees on both axes count as the same point and
                // reuse its Id, which joins paths at shared nodes.
                TaxiPoint startTP = currentAptPoints.Where(t => Math.Abs(t.Position.Latitude - lat) < 0.00000001 && Math.Abs(t.Position.Longitude - lon) < 0.00000001).FirstOrDefault();
                if (startTP == null)
                {
                    lastTaxiPointId = lastTaxiPointId + 1;
                    startTP = new TaxiPoint()
                    {
                        Id = lastTaxiPointId,
                        AirportId = apt.Id,
                        Position = new GeoPoint(lat, lon),
                        PositionLatitude = lat,
                        PositionLongitude = lon,
                        Name = taxiPath.Name,
                        PtType = (P2AEnums.TaxiPointType)pointType
                    };


                    pointsToStore.Add(startTP);
                    currentAptPoints.Add(startTP);

                }
                pathPointsToStore.Add(new TaxiPathTaxiPoint()
                {
                    TaxiPath = taxiPath,
                    TaxiPathsId = taxiPath.Id,
                    TaxiPoint = startTP,
                    TaxiPointsId = startTP.Id
                });

                //Parse Coords for TaxiPoints
                bool isEndLatParsed = double.TryParse(taxiwayData[startIdx + 4], out lat);
                bool isEndLonParsed = double.TryParse(taxiwayData[startIdx + 5], out lon);
                bool isEndTaxiPointParsed = int.TryParse(taxiwayData[startIdx + 6], out pointType);

                TaxiPoint endTP = currentAptPoints.Where(t => Math.Abs(t.Position.Latitude - lat) < 0.00000001 && Math.Abs(t.Position.Longitude - lon) < 0.00000001).FirstOrDefault();
                if (endTP == null)
                {
                    lastTaxiPointId = lastTaxiPointId + 1;
                    endTP = new TaxiPoint()
                    {
                        Id = lastTaxiPointId,
                        AirportId = apt.Id,
                        Position = new GeoPoint(lat, lon),
                        PositionLatitude = lat,
                        PositionLongitude = lon,
                        Name = taxiPath.Name,
                        PtType = (P2AEnums.TaxiPointType)pointType
                    };
                    pointsToStore.Add(endTP);
                    currentAptPoints.Add(endTP);
                }

                // A segment whose end merged into its start point gets only one join row, so a
                // path never links the same point twice.
                if (endTP.Id != startTP.Id)
                {
                    pathPointsToStore.Add(new TaxiPathTaxiPoint()
                    {
                        TaxiPath = taxiPath,
                        TaxiPathsId = taxiPath.Id,
                        TaxiPoint = endTP,
                        TaxiPointsId = endTP.Id
                    });

                }

                //add 4 times to get the next coordinates for the next taxiPath
                startIdx = startIdx + 4;
            }
        }

        /// <summary>
        /// Imports all X-Plane taxiways if a folder containing taxiway files is given.
        /// TaxiwayFiles have to be named type_apt_icaoCode.txt (eg.: taxiway_apt_GLA.txt, taxiway_apt_EDDK.txt)
        /// (a load of all taxiway files can be downloaded here: https://forums.x-plane.org/index.php?/files/category/33-taxi-route-downloads/)
        /// </summary>
        /// <param name="folderPath">Path to folder containing files starting with taxiway_apt</param>
        /// <param name="worker">Worker to report progress of import</param>
        /// <param name="OverwriteModifiedAirports">Set to true to remove all existing taxiways and runways and import also airports modified by the user</param>
        /// <returns>Returns false if this failed for critical reasons</returns>
        public static bool ImportAllXPlaneTaxiways(string folderPath, BackgroundWorker worker, bool OverwriteModifiedAirports)
        {
            if (worker == null || string.IsNullOrEmpty(folderPath) || !System.IO.Directory.Exists(folderPath))
                return false;

            List<string> airportsDone = new List<string>();

            taxiPaths = new List<TaxiPath>();
            taxiPoints = new List<TaxiPoint>();
            currentAptPoints = new List<TaxiPoint>();
            taxiPathPoints = new List<TaxiPathTaxiPoint>();
            Airport apt = null;

            taxiwaysDone = 0;

            var options = new BulkCopyOptions
            {
                KeepIdentity = true,
                KeepNulls = true
            };

            var cDone = 0;
            var dirInfo = FindAptDatFiles(folderPath);

            //Open connection to Database
            using (P2ADataDB db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                // Without overwrite, ids continue from the highest stored Id; TaxiPoint Ids are
                // read only in that case. ImportXPAptTaxiways numbers its rows from these counters.
                if (OverwriteModifiedAirports == false)
                {
                    // Query the id's already in the database.
                    maxTaxiPathId = (db.TaxiPaths.ToList()).OrderBy(x => x.Id).Select(x => x.Id).LastOrDefault();
                    maxTaxiPointId = (db.TaxiPoints.ToList()).OrderBy(x => x.Id).Select(x => x.Id).LastOrDefault();
                }
                else
                {
                    // On overwrite the TaxiPath counter restarts at zero because all taxi data is
                    // removed below; the TaxiPoint counter is left as it was.
                    maxTaxiPathId = 0;
                }

                //Delete existing taxiways
                if (OverwriteModifiedAirports)
                {
                    var result = DataMgr.RemoveAllTaxiAndRunwaysFromDB();
                }

                //Process found taxiway files
                foreach (var TWFile in dirInfo)
                {
                    aptFileAirports = ReadAptDatAirports(TWFile);

                    if (aptFileAirports.Count == 0)
                        continue;
                    string icaoCode = aptFileAirports.First().Key;

                    if (string.IsNullOrEmpty(icaoCode))
                        continue;

                    // A file is skipped entirely when its first airport code has no base airport
                    // and no airport record for the position fallback below, even if later
                    // entries would match.
                    if (DataMgr.GetBaseAirport(icaoCode) == null && DataMgr.GetAirport(icaoCode) == null)
                        continue;

                    // importCnt is not a fixed batch of 100 airports: it is the entry count
                    // divided by 100 plus one, so a file with 250 airports gives 3 and the lists
                    // are flushed every third airport, about 100 flushes per file.
                    int importCnt = aptFileAirports.Count / 100 + 1;

                    foreach (var airport in aptFileAirports)
                    {
                        icaoCode = airport.Key;

                        // Already been loaded, skip it.
                        if (airportsDone.Contains(icaoCode))
                            continue;

                        cDone++;
                        // The lookup list used to merge points at equal coordinates is cleared per
                        // airport, so points are shared only within one airport.
                        currentAptPoints.Clear();

                        // Break out every 100 airports
                        if (cDone % importCnt == 00)
                        {
                            // The flush runs before the current airport is processed, so it writes
                            // only what earlier airports queued; this airport's rows wait for the
                            // next flush or the end-of-file save.
                            db.BeginTransaction();//Bulkcopy uses transaction if possible. But these transactions with datareaders are unsupported
                            // TaxiPoints are copied first and the join rows last, so every
                            // TaxiPathTaxiPoint refers to a point and path already written in this
                            // transaction.
                            db.BulkCopy<TaxiPoint>(options, taxiPoints);

                            db.BulkCopy<TaxiPath>(options, taxiPaths);

                            db.BulkCopy<TaxiPathTaxiPoint>(options, taxiPathPoints);

                            db.CommitTransaction();
                            taxiPoints.Clear();
                            taxiPaths.Clear();
                            taxiPathPoints.Clear();
                            // The reported value is cDone divided by importCnt, so it counts
                            // flushes across all files and is not a percentage of the current
                            // file.
                            worker.ReportProgress((int)Math.Round((decimal)cDone / (decimal)importCnt));
                        }

                        airportsDone.Add(icaoCode);

                        apt = DataMgr.GetBaseAirport(icaoCode);

                        // Check if this base airport already exists.
                        if (apt == null)
                        {
                            var aptDB = DataMgr.GetAirport(icaoCode);
                            if (aptDB != null)
                            {
                                // Falls back to a base airport found by the position of the
                                // airport record, taking over that record's ICAO code.
                                apt = DataMgr.GetBaseAirport(aptDB.Position);
                                if (apt != null)
                                    apt.IcaoCode = aptDB.IcaoCode;//#Should always be Taxiroute Data
                            }
                        }


                        if (apt == null)
                        {
                            // As a last attempt, three-letter codes are retried with a K prefix;
                            // other codes without a match are skipped.
                            if (icaoCode.Length != 3)
                                continue;
                            apt = DataMgr.GetBaseAirport("K" + icaoCode);
                            if (apt == null)
                                continue;
                        }

                        //Add new runways and taxiways only if runways or taxiways aren`t modified by user
                        if (((apt.UserModified ?? false) == false) && OverwriteModifiedAirports == false)
                        {
                            ClearAptRunways(icaoCode);

                            var result = ClearAptTaxiways(icaoCode);
                        }
                        // The non-short-circuit | evaluates both sides; the result is the same as
                        // || here.
                        if (((apt.UserModified ?? false) == false) | OverwriteModifiedAirports)
                        {
                            var result = ImportXPAptTaxiways(apt, airport.Value);//Lines for apt file 
                        }
                    }

                    //Save data to DB in big chunks
                    if (taxiPoints.Count > 0)
                    {
                        db.BeginTransaction();
                        db.BulkCopy<TaxiPoint>(options, taxiPoints);

                        db.BulkCopy<TaxiPath>(options, taxiPaths);

                        db.BulkCopy<TaxiPathTaxiPoint>(options, taxiPathPoints);

                        db.CommitTransaction();
                        taxiPoints.Clear();
                        taxiPaths.Clear();
                        taxiPathPoints.Clear();
                    }
                }

                db.Close();
                db.Dispose();

            }
            return true;
        }


    }

}
