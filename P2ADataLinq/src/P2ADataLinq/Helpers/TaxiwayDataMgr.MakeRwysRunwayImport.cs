/*
 * Reads a comma-separated runway file from the given folder and turns each line into a runway taxi
 * path with a start and end taxi point for a base-database airport. Lines are grouped by the
 * airport ident in their first field. New rows get IDs from static counters and collect in static
 * lists. The lists are bulk-copied to the base database every 400 airports and once more after the
 * last line. Runway flags on the matching airport runway are set from the line's trailing fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using LinqToDB;
using LinqToDB.Data;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using static P2ADataLinq.Data.DataMgr;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Helpers
{
    public partial class TaxiwayDataMgr
    {
        /// <summary>
        /// Static ID counters persist between calls and are seeded from the database only while the
        /// path counter is zero, so repeated imports keep numbering upward instead of re-reading
        /// the tables.
        /// </summary>
        static long _taxiPathIdCnt = 0;
        static long _taxiPointIdCnt = 0;

        /// <summary>
        /// Batch buffers for pending inserts; they are recreated at the start of each import and
        /// cleared after each mid-run bulk copy.
        /// </summary>
        static List<TaxiPath> _lstTaxiPathsAdd;
        static List<TaxiPoint> _lstTaxiPointsAdd;
        static List<TaxiPathTaxiPoint> _lstTaxiPathTaxiPointsAdd;
        /// <summary>
        /// Points already created for the current airport, used to reuse a point when two runway
        /// ends share a position; cleared whenever a new airport starts.
        /// </summary>
        static List<TaxiPoint> _lstTaxiPntForThisPath;

        public static bool ImportAllMakeRwysRunways(string folderPath, BackgroundWorker worker, bool Overwrite = false)
        {
            // Returns false without touching the database when there is no worker to report
            // progress to, or when the folder is empty or missing.
            if ((worker == null) || (string.IsNullOrEmpty(folderPath)) || !Directory.Exists(folderPath)) return false;

            var fileName = @"\Data\TaxiPoints.dat";
            var filePath = folderPath + fileName;
            if (!File.Exists(filePath))
            {
                // Tells the user the data file is missing and aborts the import with false.
                var meRes = MessageBox.Show($"TaxiPoints.dat file not found in \r\n{folderPath}\r\nPlease update the database with data for MakeRwys from the P2ABase folder.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            _lstTaxiPathsAdd = new List<TaxiPath>();
            _lstTaxiPointsAdd = new List<TaxiPoint>();
            _lstTaxiPntForThisPath = new List<TaxiPoint>();
            _lstTaxiPathTaxiPointsAdd = new List<TaxiPathTaxiPoint>();

            worker.ReportProgress(5);

            // The whole file is read into memory, so the loop can index lines directly and skip
            // ahead by advancing i.
            var lines = File.ReadAllLines(filePath);
            var airportLast = "";
            string sAirport = null;
            Airport currAirport = null;
            int iAirportCounter = 0;
            int iLineCount = Enumerable.Count(lines);
            int iLineWrite = (iLineCount / 100) + 1;
            if (iLineWrite == 0)
                iLineWrite = iLineCount / 10;
            if (iLineWrite == 0)
                iLineWrite = iLineCount;

            using (var conn = new P2ADataDB(P2ABaseDBConnString))
            {
                //ALWAYS work with only BASE database here!
                if (_taxiPathIdCnt == 0)
                {
                    // Seeds the counters from the largest existing Id in each table, or 0 for an
                    // empty table; if the highest TaxiPath Id is 1200, the first new path gets
                    // 1201.
                    _taxiPathIdCnt = conn.TaxiPaths.ToList().OrderBy(tp => tp.Id).Select(tp => tp.Id).LastOrDefault();
                    _taxiPointIdCnt = conn.TaxiPoints.ToList().OrderBy(tp => tp.Id).Select(tp => tp.Id).LastOrDefault();
                }

                // KeepIdentity makes the bulk copy write the Ids assigned here rather than letting
                // the database generate them, so link rows keep pointing at the right points and
                // paths.
                var bulkCopyOptions = new BulkCopyOptions()
                {
                    KeepIdentity = true,
                    KeepNulls = true
                };

                // The loop runs over every line of the file, including the last one.
                for (int i = 0; i < Enumerable.Count(lines); i++)
                {
                    // Field 0 is the airport ident; lines for one airport must be consecutive,
                    // because a new group starts whenever the ident changes.
                    var line = lines[i].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    sAirport = line[0].Trim();
                    if (airportLast != sAirport)
                    {
                        airportLast = sAirport;
                        currAirport = GetBaseAirport(sAirport);
                        iAirportCounter++;
                        // Skips airports that are not in the base database, and user-modified ones
                        // unless Overwrite is set, by advancing i past every following line that
                        // starts with that ident and then trying the next airport.
                        while (currAirport == null || (Overwrite == false && currAirport.UserModified == true))
                        {
                            while (i < Enumerable.Count(lines) && (lines[i].StartsWith(sAirport)))
                                i++;
                            // Leaves the skip loop when the file runs out; the check below then
                            // ends the main loop, and the final flush still runs.
                            if (i >= Enumerable.Count(lines))
                                break;
                            line = lines[i].Split(new[] { ',' });
                            sAirport = line[0].Trim();
                            airportLast = sAirport;
                            currAirport = GetBaseAirport(sAirport);
                            iAirportCounter++;
                        }
                        if (i >= Enumerable.Count(lines))
                            break;

                        _lstTaxiPntForThisPath.Clear();

                        // Flushes the buffers in a transaction once every 400 airports to bound
                        // memory, then reports the airport count as progress.
                        if ((iAirportCounter % 400) == 0)
                        {
                            var transact = conn.BeginTransaction();
                            var rowsCopied = conn.BulkCopy(bulkCopyOptions, _lstTaxiPointsAdd);
                            conn.BulkCopy(bulkCopyOptions, _lstTaxiPathsAdd);
                            conn.BulkCopy(bulkCopyOptions, _lstTaxiPathTaxiPointsAdd);
                            conn.CommitTransaction();

                            _lstTaxiPointsAdd.Clear();
                            _lstTaxiPathsAdd.Clear();
                            _lstTaxiPathTaxiPointsAdd.Clear();

                            worker.ReportProgress(iAirportCounter);
                        }
                    }

                    //12,27L,E,45.47833444,-73.76472889,27,45.48028139,-73.747575,,,,35.3,,DEPART,ARRIVE,N
                    //03,28,W,45.48138056,-73.77944083,09,45.48166667,-73.7637575,,,,H,1,DEPART,ARRIVE,N

                    string sPathIdName = line[1];
                    //Only existing runway name here, not the same as in MakeRwys!!! for linking runway...
                    if ((sPathIdName.Length == 4) && (Enumerable.First(sPathIdName) == '0'))
                        sPathIdName = sPathIdName.Substring(1);
                    // Runway codes 0 to 36 have their last digit turned into a side letter; for
                    // example "0271" loses its leading zero to "271", parses as 27, and its
                    // trailing '1' makes "27L". Values 37 to 52 become compass-point names
                    // instead, and unparsable names are kept as read.
                    if (int.TryParse(sPathIdName.Substring(0, 2), out int parsedRunwayName))
                    {
                        if (parsedRunwayName <= 36)
                        {
                            switch (Enumerable.Last(sPathIdName))
                            {
                                case '1':
                                    sPathIdName = sPathIdName.Substring(0, sPathIdName.Length - 1) + "L";
                                    break;
                                case '2':
                                    sPathIdName = sPathIdName.Substring(0, sPathIdName.Length - 1) + "C";
                                    break;
                                case '3':
                                    sPathIdName = sPathIdName.Substring(0, sPathIdName.Length - 1) + "R";
                                    break;
                                case '4':
                                    sPathIdName = sPathIdName.Substring(0, sPathIdName.Length - 1) + "W";
                                    break;
                                case '0':
                                    sPathIdName = sPathIdName.Substring(0, sPathIdName.Length - 1);
                                    break;
                            }
                        }
                        else
                        {
                            switch (parsedRunwayName)
                            {
                                case 37: sPathIdName = "NW"; break;
                                case 38: sPathIdName = "NNW"; break;
                                case 39: sPathIdName = "N"; break;
                                case 40: sPathIdName = "NNE"; break;
                                case 41: sPathIdName = "NE"; break;
                                case 42: sPathIdName = "ENE"; break;
                                case 43: sPathIdName = "E"; break;
                                case 44: sPathIdName = "ESE"; break;
                                case 45: sPathIdName = "SE"; break;
                                case 46: sPathIdName = "SW"; break;
                                case 47: sPathIdName = "SSW"; break;
                                case 48: sPathIdName = "S"; break;
                                case 49: sPathIdName = "SSE"; break;
                                case 50: sPathIdName = "SW"; break;
                                case 51: sPathIdName = "WNW"; break;
                                case 52: sPathIdName = "W"; break;
                            }
                        }
                    }

                    // Every line yields a new runway path, whether or not its name matched a known
                    // form.
                    _taxiPathIdCnt++;
                    var pFromAdd = new TaxiPath()
                    {
                        Id = _taxiPathIdCnt,
                        AirportId = currAirport.Id,
                        Name = sPathIdName,
                        PathType = TaxiPathType.Runway
                    };
                    // Width comes from field 8; a missing or unparsable value falls back to 50.
                    if (float.TryParse(line[8], out float width))
                        pFromAdd.Width = width;
                    else pFromAdd.Width = 50;
                    _lstTaxiPathsAdd.Add(pFromAdd);

                    Double dEndLat = 0.0;
                    Double dEndLon = 0.0;

                    // Failed parses leave the coordinate at 0.0, so a bad start field still
                    // produces a point at that position.
                    bool bFromLat = Double.TryParse(line[2], out double dFromLat);
                    bool bFromLon = Double.TryParse(line[3], out double dFromLon);
                    var gpFrom = new GeoPoint(dFromLat, dFromLon);
                    // Reuses a point already made for this airport at an equal position, so two
                    // paths meeting at the same end share one TaxiPoint.
                    var pntFind = Enumerable.FirstOrDefault(_lstTaxiPntForThisPath.Where(tp => (tp.Position == gpFrom)));
                    if (pntFind == null)
                    {
                        _taxiPointIdCnt++;

                        pntFind = new TaxiPoint()
                        {
                            Id = _taxiPointIdCnt,
                            AirportId = currAirport.Id,
                            Position = new GeoPoint(dFromLat, dFromLon),
                            PositionLatitude = dFromLat,
                            PositionLongitude = dFromLon,
                            Name = sPathIdName,
                            PtType = TaxiPointType.Normal
                        };
                        _lstTaxiPointsAdd.Add(pntFind);
                        _lstTaxiPntForThisPath.Add(pntFind);
                    }
                    // Links the path to its start point, whether that point is new or reused.
                    _lstTaxiPathTaxiPointsAdd.Add(new TaxiPathTaxiPoint() { TaxiPath = pFromAdd, TaxiPathsId = pFromAdd.Id, TaxiPoint = pntFind, TaxiPointsId = pntFind.Id });

                    // End coordinates come from fields 10 and 11 and, like the start, default to
                    // 0.0 when they cannot be parsed.
                    bool bEndLat = Double.TryParse(line[10], out dEndLat);
                    Double.TryParse(line[11], out dEndLon);
                    var gpEnd = new GeoPoint(dEndLat, dEndLon);
                    var pntFindEnd = Enumerable.FirstOrDefault(_lstTaxiPntForThisPath.Where(tp => (tp.Position == gpEnd)));
                    if (pntFindEnd == null)
                    {
                        _taxiPointIdCnt++;
                        pntFindEnd = new TaxiPoint()
                        {
                            Id = _taxiPointIdCnt,
                            AirportId = currAirport.Id,
                            Position = gpEnd,
                            PositionLatitude = dEndLat,
                            PositionLongitude = dEndLon,
                            Name = pFromAdd.Name,
                            PtType = TaxiPointType.Normal
                        };
                        _lstTaxiPntForThisPath.Add(pntFindEnd);
                        _lstTaxiPointsAdd.Add(pntFindEnd);
                    }
                    // A path whose end resolves to the same point as its start gets only one link
                    // row, so no pair is duplicated.
                    if ((pntFindEnd.Id != pntFind.Id))
                    {
                        _lstTaxiPathTaxiPointsAdd.Add(new TaxiPathTaxiPoint() { TaxiPath = pFromAdd, TaxiPathsId = pFromAdd.Id, TaxiPoint = pntFindEnd, TaxiPointsId = pntFindEnd.Id });
                    }

                    // Lines with more than 12 fields carry runway-usage flags that are applied to
                    // the airport's matching runway.
                    if (line.Count() > 12)
                    {
                        //S02, N, NONE, S47
                        //13,M,MARKER,ROW11

                        Runway rwyFind = currAirport.GetRunway(sPathIdName);
                        if (rwyFind != null)
                        {
                            // Any field exactly equal to "NONE" clears both Takeoff and Landing;
                            // otherwise both are set to true.
                            if (Enumerable.Contains(line, "NONE"))
                                rwyFind.Takeoff = false;
                            else rwyFind.Takeoff = true;

                            if (Enumerable.Contains(line, "NONE"))
                                rwyFind.Landing = false;
                            else rwyFind.Landing = true;
                        }
                    }
                }

                // Writes whatever remains after the last batch. Points are copied first, then
                // paths, then the link rows that refer to both.
                var rowsCopied2 = conn.BulkCopy(bulkCopyOptions, _lstTaxiPointsAdd);
                var rowsCopied3 = conn.BulkCopy(bulkCopyOptions, _lstTaxiPathsAdd);
                var rowsCopied4 = conn.BulkCopy(bulkCopyOptions, _lstTaxiPathTaxiPointsAdd);

                conn.CommitTransaction();
                conn.Close();
                conn.Dispose();
            }

            // Reaching here means the file was read and every buffered row was handed to the bulk
            // copy.
            return true;
        }
    }
}
