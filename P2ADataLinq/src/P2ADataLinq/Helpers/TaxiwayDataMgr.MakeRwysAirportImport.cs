/*
 * Reads text files exported by AptMaker for one airport and turns them into TaxiPath, TaxiPoint
 * and TaxiPathTaxiPoint rows that are written by bulk copy. ImportAptMakeRwysRunways reads
 * TaxiPaths.rwys and makes one runway path per line with its two end points.
 * ImportAptMakeRwysTaxiways reads Taxiways.taxi and makes one taxi path per segment along each
 * line. Both rebuild the shared lists pathsToStore, pointsToStore, currentAptPoints and
 * pathPointsToStore, and reuse a point already made at the same position. Both assign Ids
 * themselves by counting up from lastTaxiPathId and lastTaxiPointId, which are seeded from the
 * database only while lastTaxiPathId is zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using LinqToDB;
using LinqToDB.Data;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Helpers
{
    public partial class TaxiwayDataMgr
    {
        #region Import AptMakers .rwys and .taxi Files to DB

        /// <summary>
        /// Import .rwys File from AptMaker."
        /// Airport needs to exist in the DB.
        /// </summary>
        /// <param name="folderPath">(String) Folder containing the .rwys files. This should be the parent of the Airport folders.</param>
        /// <param name="worker">(BackgroundWorker) Updates the progress bar. NOTE: Progress Bar needs to be visible!</param>
        /// <param name="IcaoCode">(string) IcaoCode of Airport for import of .rwys file data to DB.</param>
        public static bool ImportAptMakeRwysRunways(string folderPath, System.ComponentModel.BackgroundWorker worker,
            string IcaoCode)
        {
            string sICAO = IcaoCode;

            // A missing argument, or a folder that does not exist, ends the import with false
            // before the database is touched.
            if (worker == null || String.IsNullOrEmpty(folderPath) || !System.IO.Directory.Exists(folderPath) || String.IsNullOrEmpty(sICAO)) return false;

            var thisAirport = DataMgr.GetBaseAirport(sICAO);

            //if Airport is not in the DB, or was manually edited previously (ie user modified = true), return without updating Runways:
            if (thisAirport == null || (AppSettings.OverwriteModifiedAirports == false && thisAirport.UserModified == true)) return false;
            // The file name is fixed; only the folder comes from the caller, joined to the name
            // with a backslash.
            string fileDir = folderPath + "\\" + "TaxiPaths" + ".rwys";
            if (!System.IO.File.Exists(fileDir))
            {
                // The user is told the expected file name before the method gives up with false.
                System.Windows.MessageBox.Show("No Runway File Found in: " + folderPath + ". File Must be named \"TaxiPaths.rwys\"", "No File", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);

                return false;
            }
            //first delete existing Runway records for this Airport & then reinsert them.
            if (AppSettings.OverwriteExistingExportFiles || thisAirport.UserModified == false)
                ClearAptRunways(sICAO);

            // The working lists are replaced on each call so rows from an earlier import are not
            // written again; the Id counters are not reset here and carry on from any earlier
            // call.
            pathsToStore = new List<TaxiPath>();
            pointsToStore = new List<TaxiPoint>();
            currentAptPoints = new List<TaxiPoint>();
            pathPointsToStore = new List<TaxiPathTaxiPoint>();

            worker.ReportProgress(5);
            // file contents:
            var lineList = System.IO.File.ReadAllLines(fileDir).Where(arg => arg.StartsWith("#") == false).ToList();
            int progress = 0;
            int count = lineList.Count;
            // One progress report is made every increment lines: with 250 data lines, increment is
            // 250/100 + 1 = 3.
            int increment = (count / 100) + 1;
            if (increment == 0) increment = count / 10;
            if (increment == 0) increment = count;


            // The same connection seeds the Id counters and later receives the bulk copies.
            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                //If Taxipath or Taxipoint tables are empty after clearing this airports path and point records then
                //  get max Ids to avoid duplicates....
                if (lastTaxiPathId == 0)
                {
                    // Reads every Id into memory and takes the largest, or 0 for an empty table;
                    // new rows then get Ids counting up from there.
                    lastTaxiPathId = db.TaxiPaths.ToList().OrderBy(x => x.Id).Select(x => x.Id).LastOrDefault();
                    worker.ReportProgress(10);
                    lastTaxiPointId = db.TaxiPoints.ToList().OrderBy(x => x.Id).Select(x => x.Id).LastOrDefault();
                    worker.ReportProgress(15);
                }

                for (int i = 0; i < lineList.Count; i++)
                {
                    // Fields used: 1 is the runway name, 2 and 3 the first end's coordinates, 8
                    // the width, 10 and 11 the second end's coordinates, and fields past index 12
                    // carry takeoff and landing flags.
                    string[] thisline = lineList[i].Split(',');
                    if (i % increment == 0)
                    {
                        progress = (int)(((float)i / (float)count) * 95);
                        worker.ReportProgress(progress + 5);
                    }
                    // preprocess path names:
                    string name = thisline[1];
                    #region Preprocess Runway Name
                    // A four-character name loses a leading zero. Then, if its first two
                    // characters form a number below 37, a trailing 1, 2, 3 or 4 becomes L, R, C
                    // or W and a trailing 0 is dropped. Example: "0091" becomes "091", "09" parses
                    // to 9, and the final 1 gives "09L"; "0360" ends as "36".
                    if (name.Length == 4)
                        if (name.First() == '0')
                            name = name.Substring(1);
                    int startVal = 0;
                    if (int.TryParse(name.Substring(0, 2), out startVal))
                    {
                        if (startVal < 37)
                        {
                            switch (name.Last())
                            {
                                case '1':
                                    name = name.Substring(0, name.Length - 1) + "L"; break;
                                case '2':
                                    name = name.Substring(0, name.Length - 1) + "R"; break;
                                case '3':
                                    name = name.Substring(0, name.Length - 1) + "C"; break;
                                case '4':
                                    name = name.Substring(0, name.Length - 1) + "W"; break;
                                case '0':
                                    name = name.Substring(0, name.Length - 1); break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // A leading number from 37 to 52 replaces the whole name with just
                            // that number, so "0451" becomes "451" and then "45"; larger numbers,
                            // or a non-numeric start, leave the name as it is.
                            switch (startVal)
                            {
                                case 37:
                                    name = "37"; break;
                                case 38:
                                    name = "38"; break;
                                case 39:
                                    name = "39"; break;
                                case 40:
                                    name = "40"; break;
                                case 41:
                                    name = "41"; break;
                                case 42:
                                    name = "42"; break;
                                case 43:
                                    name = "43"; break;
                                case 44:
                                    name = "44"; break;
                                case 45:
                                    name = "45"; break;
                                case 46:
                                    name = "46"; break;
                                case 47:
                                    name = "47"; break;
                                case 48:
                                    name = "48"; break;
                                case 49:
                                    name = "49"; break;
                                case 50:
                                    name = "50"; break;
                                case 51:
                                    name = "51"; break;
                                case 52:
                                    name = "52"; break;
                                default:
                                    break;
                            }
                        }
                    }
                    #endregion  // Preprocess Runway Name
                    // Ids are assigned here rather than by the database, so the join rows below
                    // can refer to them before anything is written.
                    lastTaxiPathId++;
                    float width;
                    // Width falls back to 50 when field 8 does not parse as a float.
                    TaxiPath thisPath = new TaxiPath
                    {
                        Id = lastTaxiPathId,
                        AirportId = thisAirport.Id,
                        Name = name,
                        PathType = TaxiPathType.Runway,
                        Width = float.TryParse(thisline[8], out width) ? width : 50,
                    };
                    pathsToStore.Add(thisPath);
                    // Find existing TaxiPoint or make new one:
                    double lon = 0, lat = 0;
                    bool lon_parsed = double.TryParse(thisline[2], out lon);
                    bool lat_parsed = double.TryParse(thisline[3], out lat);
                    // TryParse leaves 0 for a coordinate that does not parse, so such an end is
                    // placed at 0 and can match other ends parsed the same way.
                    var thisGeoPosition = new GeoPoint(lon, lat);
                    //1st try to find existing taxiPoint at this location or make a new one
                    var thisPoint = currentAptPoints.Where(e => e.Position == thisGeoPosition).FirstOrDefault();
                    // Points are looked up by Position among those made in this import, so runways
                    // meeting at one location share a TaxiPoint; a new point takes the current
                    // runway's name.
                    if (thisPoint == null)
                    {
                        lastTaxiPointId++;
                        thisPoint = new TaxiPoint()
                        {
                            Id = lastTaxiPointId,
                            AirportId = thisAirport.Id,
                            Position = new GeoPoint(lon, lat),
                            PositionLatitude = lon,
                            PositionLongitude = lat,
                            Name = thisPath.Name,
                            PtType = TaxiPointType.Normal
                        };
                        pointsToStore.Add(thisPoint);
                        currentAptPoints.Add(thisPoint);
                    }
                    pathPointsToStore.Add(new TaxiPathTaxiPoint()
                    {
                        TaxiPath = thisPath,
                        TaxiPathsId = thisPath.Id,
                        TaxiPoint = thisPoint,
                        TaxiPointsId = thisPoint.Id
                    });
                    // The second end's coordinates are read into the same lon and lat variables; a
                    // failed parse sets them to 0.
                    double.TryParse(thisline[10], out lon);
                    double.TryParse(thisline[11], out lat);
                    thisGeoPosition = new GeoPoint(lon, lat);
                    //2nd try to find existing taxiPoint at this location or make a new one
                    var endPoint = currentAptPoints.Where(e => e.Position == thisGeoPosition).FirstOrDefault();
                    if (endPoint == null)
                    {
                        lastTaxiPointId++;
                        endPoint = new TaxiPoint()
                        {
                            Id = lastTaxiPointId,
                            AirportId = thisAirport.Id,
                            Position = thisGeoPosition,
                            PositionLatitude = lon,
                            PositionLongitude = lat,
                            Name = thisPath.Name,
                            PtType = TaxiPointType.Normal
                        };
                        pointsToStore.Add(endPoint);
                        currentAptPoints.Add(endPoint);
                    }
                    // When both ends resolve to one point, the path gets a single join row instead
                    // of two rows to the same point.
                    if (endPoint.Id != thisPoint.Id)
                    {
                        pathPointsToStore.Add(new TaxiPathTaxiPoint()
                        {
                            TaxiPath = thisPath,
                            TaxiPathsId = thisPath.Id,
                            TaxiPoint = endPoint,
                            TaxiPointsId = endPoint.Id
                        });
                    }
                    // Only lines with at least 13 fields change flags. Flags match whole fields
                    // anywhere in the line, and the airport's runway found by the converted name
                    // gets Takeoff and Landing set false when its flag is present and true
                    // otherwise; if no runway is found, nothing changes.
                    if (thisline.Count() > 12)
                    {
                        var thisRunway = thisAirport.GetRunway(name);
                        if (thisRunway != null)
                        {
                            if (thisline.Contains("NO_TAKEOFF_ALLOWED"))
                                thisRunway.Takeoff = false;
                            else
                                thisRunway.Takeoff = true;

                            if (thisline.Contains("NO_LANDING_ALLOWED"))
                                thisRunway.Landing = false;
                            else
                                thisRunway.Landing = true;
                        }
                    }
                }

                // KeepIdentity makes the bulk copy write the Ids assigned above; points and paths
                // are copied before the join rows that carry their Ids.
                var blkCopyOptions = new BulkCopyOptions() { KeepIdentity = true, KeepNulls = true };
                var BC1 = db.BulkCopy(blkCopyOptions, pointsToStore);
                var BC2 = db.BulkCopy(blkCopyOptions, pathsToStore);
                var BC3 = db.BulkCopy(blkCopyOptions, pathPointsToStore);
                db.CommitTransaction();
                db.Close();
                db.Dispose();
            }

            // An empty file still returns true here, after any existing runway records were
            // cleared.
            return true;

        }

        /// <summary>
        /// Import File Data from .taxi File from AptMaker.
        /// NOTE: Airport must exist in DB.
        /// </summary>
        /// <param name="folderPath">(String) Folder containing the .rwys/.taxi files. This should be the parent of the Airport folders.</param>
        /// <param name="worker">(BackgroundWorker)). Updates the progress bar. NOTE: Progress Bar needs to be visible!</param>
        /// <param name="IcaoCode">(string) IcaoCode of Airport for import of .taxi file data to DB.</param>
        public static bool ImportAptMakeRwysTaxiways(string folderPath, System.ComponentModel.BackgroundWorker worker,
            string IcaoCode)
        {
            string sICAO = IcaoCode;

            if (worker == null || String.IsNullOrEmpty(folderPath) || !System.IO.Directory.Exists(folderPath) || String.IsNullOrEmpty(sICAO)) return false;

            // thisAirport may be null; the null-conditional check below lets a missing airport
            // pass so it can be created from DataMgr.GetAirport further down.
            var thisAirport = DataMgr.GetBaseAirport(sICAO);

            //if Airport was manually edited previously (ie user modified = true), return without updating Taxiways:
            if (AppSettings.OverwriteModifiedAirports == false && thisAirport?.UserModified == true) return false;

            string fileDir = folderPath + "\\" + "Taxiways.taxi";
            if (!System.IO.File.Exists(fileDir))
            {
                System.Windows.MessageBox.Show("No Taxiway File Found in: " + folderPath + ". File Must be named \"Taxiways.taxi\"", "No File", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);

                return false;
            }

            //if Airport does not yet exist in DB, first import basic Airport data so that new records can be added to it...
            Airport newAirport = null;
            // Id 0 marks the airport as not yet stored; the database block inserts it and takes
            // the Id it is given.
            if (thisAirport == null)
            {
                newAirport = DataMgr.GetAirport(sICAO);
                if (newAirport == null) return false;
                thisAirport = newAirport;
                thisAirport.Id = 0;
            }
            pathsToStore = new List<TaxiPath>();
            pointsToStore = new List<TaxiPoint>();
            currentAptPoints = new List<TaxiPoint>();
            pathPointsToStore = new List<TaxiPathTaxiPoint>();

            worker.ReportProgress(5);
            // file contents:
            var lineList = System.IO.File.ReadAllLines(fileDir).Where(arg => arg.StartsWith("#") == false).ToList();

            // An empty file returns before anything is cleared or written.
            if (lineList.Count == 0) return false;

            //first delete existing Taxiway records for this Airport & then reinsert them.
            ClearAptTaxiways(sICAO);

            int progress = 0;
            int count = lineList.Count;
            // Same progress step as the runway import: count/100 + 1, so a report every third line
            // for 250 lines.
            int increment = (count / 100) + 1;
            if (increment == 0) increment = count / 10;
            if (increment == 0) increment = count;

            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            {
                //add airport here if airport is not yet in the database
                //...note this may create a problem if FS9 and FSX are both selected for export - because 
                //   ...the Airport will already be getting inserted while the FSX export continues ...
                //   ...should be OK, because the Airport and Scenery exports are done before the taxiway/taxipath exports are done...
                if (thisAirport.Id == 0)
                {
                    // InsertWithOutput returns the stored row, so thisAirport.Id holds the
                    // database Id before any path or point copies it into AirportId.
                    thisAirport = db.Airports.InsertWithOutput(thisAirport);
                }

                //If Taxipath or Taxipoint tables are empty after clearing this airports path and point records then
                //  get max Ids to avoid duplicates....
                if (lastTaxiPathId == 0)
                {
                    lastTaxiPathId = db.TaxiPaths.ToList().OrderBy(x => x.Id).Select(x => x.Id).LastOrDefault();
                    worker.ReportProgress(10);
                    lastTaxiPointId = db.TaxiPoints.ToList().OrderBy(x => x.Id).Select(x => x.Id).LastOrDefault();
                    worker.ReportProgress(15);
                }

                if (thisAirport == null)
                {
                    ClearAptTaxiways(sICAO);
                }


                // The transaction begins after the airport insert and Id seeding, and is committed
                // after the three bulk copies.
                var transaction = db.BeginTransaction();

                //remove airport's TaxiwayList:
                currentAptPoints.Clear();

                //File Processing begins:
                for (var lineIndex = 0; lineIndex < lineList.Count; lineIndex++)
                {
                    if (lineIndex % increment == 0)
                    {
                        progress = (int)(((float)lineIndex / (float)count) * 85) + 15;
                        worker.ReportProgress(progress);
                    }
                    // Field 1 is the name and field 2 the width. From field 3 on, nodes sit four
                    // fields apart as longitude, latitude, point type and one more field that is
                    // not read, so each segment starts at the node at taxiIndex and ends at the
                    // node four fields later.
                    string[] thisline = lineList[lineIndex].Split(',');
                    int taxiIndex = 3;
                    // Segments continue while taxiIndex is below Length - 7 and its field is not
                    // empty: with 18 fields, taxiIndex 3 and 7 pass and 11 stops, giving two
                    // segments, the first one's end node being the second one's start.
                    while (taxiIndex < (thisline.Length - 7) && !string.IsNullOrEmpty(thisline[taxiIndex]))
                    {
                        lastTaxiPathId++;
                        // Every segment becomes its own TaxiPath named from field 1; width is
                        // parsed only when IsNumeric accepts field 2, otherwise 50 is used.
                        var thisPath = new TaxiPath
                        {
                            Id = lastTaxiPathId,
                            AirportId = thisAirport.Id,
                            Name = thisline[1],
                            PathType = TaxiPathType.Taxi,
                            Width = (Microsoft.VisualBasic.Information.IsNumeric(thisline[2])) ? float.Parse(thisline[2]) : 50,
                        };
                        pathsToStore.Add(thisPath);
                        double lon = 0;
                        double lat = 0;
                        int linePar = 0;
                        double.TryParse(thisline[taxiIndex], out lon);
                        double.TryParse(thisline[taxiIndex + 1], out lat);
                        // The node's third field is cast straight to TaxiPointType; if it does not
                        // parse, linePar is 0.
                        bool intParsed = int.TryParse(thisline[taxiIndex + 2], out linePar);
                        var thisGeoPosition = new GeoPoint(lon, lat);
                        //first try to find existing taxiPoint at this location or make a new one
                        var thisPoint = currentAptPoints.Where(e => e.Position == thisGeoPosition).FirstOrDefault();
                        // Matching by Position lets adjacent segments and crossing taxiways share
                        // one TaxiPoint, which keeps the name and type of the path that created it
                        // first.
                        if (thisPoint == null)
                        {
                            lastTaxiPointId++;
                            thisPoint = new TaxiPoint()
                            {
                                Id = lastTaxiPointId,
                                AirportId = thisAirport.Id,
                                Position = new GeoPoint(lon, lat),
                                PositionLatitude = lon,
                                PositionLongitude = lat,
                                Name = thisPath.Name,
                                PtType = (TaxiPointType)linePar,
                            };
                            pointsToStore.Add(thisPoint);
                            currentAptPoints.Add(thisPoint);
                        }
                        pathPointsToStore.Add(new TaxiPathTaxiPoint()
                        {
                            TaxiPath = thisPath,
                            TaxiPathsId = thisPath.Id,
                            TaxiPoint = thisPoint,
                            TaxiPointsId = thisPoint.Id
                        });
                        // The end node is read four fields after the start node, reusing lon, lat
                        // and linePar; failed parses set them to 0.
                        bool lon_parsed = double.TryParse(thisline[taxiIndex + 4], out lon);
                        bool lat_parsed = double.TryParse(thisline[taxiIndex + 5], out lat);
                        bool intParsed2 = int.TryParse(thisline[taxiIndex + 6], out linePar);
                        thisGeoPosition = new GeoPoint(lon, lat);
                        //2nd try to find existing taxiPoint at this location or make a new one
                        var endPoint = currentAptPoints.Where(e => e.Position == thisGeoPosition).FirstOrDefault();
                        if (endPoint == null)
                        {
                            lastTaxiPointId++;
                            endPoint = new TaxiPoint()
                            {
                                Id = lastTaxiPointId,
                                AirportId = thisAirport.Id,
                                Position = thisGeoPosition,
                                PositionLatitude = lon,
                                PositionLongitude = lat,
                                Name = thisPath.Name,
                                PtType = (TaxiPointType)linePar,
                            };
                            currentAptPoints.Add(endPoint);
                            pointsToStore.Add(endPoint);
                        }
                        // A segment whose two nodes fall on one point gets only one join row.
                        if (endPoint.Id != thisPoint.Id)
                        {
                            pathPointsToStore.Add(new TaxiPathTaxiPoint()
                            {
                                TaxiPath = thisPath,
                                TaxiPathsId = thisPath.Id,
                                TaxiPoint = endPoint,
                                TaxiPointsId = endPoint.Id
                            });
                        }
                        // Moving four fields makes this segment's end node the start of the next
                        // segment.
                        taxiIndex += 4;
                    }
                }
                // Copy order and KeepIdentity match the runway import: points, then paths, then
                // join rows holding the assigned Ids.
                var blkCopyOptions = new BulkCopyOptions() { KeepIdentity = true, KeepNulls = true };
                var BC1 = db.BulkCopy(blkCopyOptions, pointsToStore);
                var BC2 = db.BulkCopy(blkCopyOptions, pathsToStore);
                var BC3 = db.BulkCopy(blkCopyOptions, pathPointsToStore);
                db.CommitTransaction();
                db.Close();
                db.Dispose();
            }

            // Returns true after the commit, whether or not any line produced a segment.
            return true;

        }

        #endregion // Import AptMakers .rwys and .taxi Files to DB
    }
}
