/*
 * Moves an airport's taxiway network between the database and XML files, and parses
 * comma-separated taxiway lines into path and point records. LoadAptTaxiways picks one of two
 * deserializers from the file's root element. Each deserializer clears the airport's stored
 * taxiways and runways, rebuilds TaxiPath and TaxiPoint objects on the Airport, and passes them to
 * DataMgr.AddAptTaxiwaysToDB. SaveAptTaxiways and BackupTaxiways write the database's current
 * paths in the SerializableTaxiPath format, so their files are read back through
 * DeserializeTaxiPaths. LoadTaxiways instead appends to shared static lists and id counters for
 * storing later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LinqToDB;

using System.Xml;
using System.Xml.Serialization;
using System.Windows.Media.Animation;
using Microsoft.VisualBasic;

using P2ADataLinq.P2AEnums;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using System.Security.Policy;
using System.Data.SQLite;

namespace P2ADataLinq.Helpers {
    public partial class TaxiwayDataMgr {
        /// <summary>
        /// Deletes the airport's runway-type paths, their link rows and their linked points, and
        /// returns true if any row was removed. Both id lists are materialised with ToList before
        /// the first delete. That way the later deletes still know which rows belonged to runway
        /// paths after the points are gone.
        /// </summary>
        public static bool ClearAptRunways(string ICAO) {
            if (string.IsNullOrEmpty(ICAO)) { return false; }
            long id = Data.DataMgr.GetBaseAirport(ICAO).Id;
            using (var dbConn = new P2ADataDB(DataMgr.P2ABaseDBConnString)) {
                int affected = 0;

                List<long> Paths = dbConn.TaxiPaths
                    .Where(path => path.AirportId == id && path.type== (long)TaxiPathType.Runway)
                    .Select( path=>path.Id)
                    .ToList();

                // Get TaxiPathTaxiPoint entries where TaxiPathsId is in taxiPathIds
                List<long> pathAssociations = dbConn.TaxiPathTaxiPoints
                    .Where(pathAssoc => Paths.Contains(pathAssoc.TaxiPathsId))
                    .Select(pathAssoc => pathAssoc.TaxiPointsId )
                    .ToList();

                // A point linked to a runway path is deleted even if a taxiway path also links it.
                affected += dbConn.TaxiPoints.Where(pt=>pathAssociations.Contains(pt.Id)).Delete();
                affected += dbConn.TaxiPathTaxiPoints.Where(pathAssoc => Paths.Contains(pathAssoc.TaxiPathsId)).Delete();
                affected += dbConn.TaxiPaths.Where(path => path.AirportId == id && path.type == (long)TaxiPathType.Runway).Delete();
                dbConn.Close();
                dbConn.Dispose();
                return affected > 0;

            }

        }
        /// <summary>
        /// Chooses the reader from the root element name, which XmlSerializer writes as ArrayOf
        /// plus the element type name. V2 files hold SerializablePath and older files hold
        /// SerializableTaxiPath. Any other root, a missing file or an empty code returns false
        /// without touching the database.
        /// </summary>
        public static bool LoadAptTaxiways(string Icao, string filePath) {
            bool loaded = false;
            if (string.IsNullOrEmpty(Icao)) { return false; }
            if (!File.Exists(filePath)) { return false; }
            using (XmlReader reader = XmlReader.Create(filePath)) {
                reader.MoveToContent();
                string taxiTag = reader.Name;
                switch (taxiTag) {
                    case "ArrayOfSerializablePath":
                        loaded =  DeserializeV2TaxiPaths(Icao, filePath);
                        break;
                    case "ArrayOfSerializableTaxiPath":
                        loaded =  DeserializeTaxiPaths(Icao, filePath);
                        break;
                    default:
                        break;
                }
            }
            return loaded;

        }
        /// <summary>
        /// Flags the airport as user-modified before writing. The file content comes from the
        /// database through SerializeTaxiPaths, not from apt's in-memory paths.
        /// </summary>
        public static bool SaveAptTaxiways(Airport apt, string filePath) {
            apt.UserModified = true;
            return SerializeTaxiPaths(apt.IcaoCode, filePath);
        }

        /// <summary>
        /// Reads a SerializablePath list, replaces the airport's stored taxiways and runways with
        /// its taxi paths, and stores the result.
        /// </summary>
        public static bool DeserializeV2TaxiPaths(string Icao, string filePath) {
            if ( !string.IsNullOrEmpty(filePath) && !string.IsNullOrEmpty(Icao)) {
                try {
                    Airport apt = DataMgr.GetBaseAirport(Icao);
                    if (!File.Exists(filePath)) { return false; }
                    XmlSerializer serializer = new XmlSerializer(typeof(List<SerializablePath>));
                    List<SerializablePath> taxiways = new List<SerializablePath>();
                    List<TaxiPath> runwayTaxiPaths = new List<TaxiPath>();
                    string fData = "";
                    long aptID;
                    using (FileStream fs = File.OpenRead(filePath)) {
                        taxiways = (List<SerializablePath>)serializer.Deserialize(fs);
                        fs.Close();
                        // Entries without points or without a name are dropped before anything is
                        // cleared.
                        int removed = taxiways.RemoveAll(f => f.TaxiPts == null || f.TaxiPts.Count == 0 || String.IsNullOrEmpty(f.Name));

                    }
                    // Unlike DeserializeTaxiPaths there is no empty-list check here, so a file
                    // with no usable entries still clears the airport's stored taxiways and
                    // runways.
                    ClearAptTaxiways(Icao);
                    ClearAptRunways(Icao);
                    apt._TaxiPaths.Clear();
                    apt.TaxiPts.Clear();
                    aptID = apt.Id;

                    // Runway entries in the file are discarded, so runway paths are not rebuilt
                    // from a V2 file.
                    taxiways.RemoveAll(f => f.type == (int)TaxiPathType.Runway);

                    foreach (var path in taxiways) {
                        TaxiPath newTaxiPath = new TaxiPath(path);
                        newTaxiPath.AirportId = aptID;
                        // Points are taken as each path built them; no sharing of points between
                        // paths is worked out here, unlike in DeserializeTaxiPaths.
                        apt.TaxiPts.AddRange(newTaxiPath.TaxiPoints);
                        apt._TaxiPaths.Add(newTaxiPath);
                    }
                    bool added = DataMgr.AddAptTaxiwaysToDB(apt);
                    // Returns true whatever AddAptTaxiwaysToDB reports; only an exception yields
                    // false.
                    return true;
                } catch (Exception ex) {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a SerializableTaxiPath list and rebuilds the airport's paths, merging points with
        /// identical coordinates so that connected paths share one TaxiPoint.
        /// </summary>
        public static bool DeserializeTaxiPaths(string Icao, string filePath) {
            if (!string.IsNullOrEmpty(filePath) && !string.IsNullOrEmpty(Icao)) {
                try {
                    Airport apt = DataMgr.GetBaseAirport(Icao);
                    if (!File.Exists(filePath)) { return false; }
                    XmlSerializer serializer = new XmlSerializer(typeof(List<SerializableTaxiPath>));
                    List<SerializableTaxiPath> taxiways = new List<SerializableTaxiPath>();
                    List<TaxiPath> runwayTaxiPaths = new List<TaxiPath>();
                    string fData = "";
                    long aptID;
                    using (FileStream fs = File.OpenRead(filePath)) {
                        taxiways = (List<SerializableTaxiPath>)serializer.Deserialize(fs);
                        fs.Close();
                        int removed = taxiways.RemoveAll(f => f.TaxiPts == null || f.TaxiPts.Count == 0 || String.IsNullOrEmpty(f.Name));

                    }
                    // An empty result returns before clearing, which leaves the stored network
                    // untouched.
                    if (taxiways.Count() == 0) {
                        return false;
                    }
                    ClearAptRunways(Icao);


                    ClearAptTaxiways(Icao);
                    apt._TaxiPaths.Clear();
                    apt.TaxiPts.Clear();
                    aptID = apt.Id;
                    foreach (var path in taxiways) {
                        TaxiPath newTaxiPath = new TaxiPath(path);
                        // Points are rebuilt below from the serialized ones so that coordinates
                        // shared with earlier paths map to a single TaxiPoint.
                        newTaxiPath.TaxiPoints.Clear();
                        newTaxiPath.AirportId = aptID;
                        List<TaxiPoint> dupPts = new List<TaxiPoint>();
                        List<TaxiPoint> ptsToAdd = new List<TaxiPoint>();
                        foreach (var serializedTaxiPt in path.TaxiPts) {
                            TaxiPoint ptSer= new TaxiPoint(serializedTaxiPt);
                            // Matching is exact equality of latitude and longitude. It checks
                            // points from paths already processed in this file plus earlier points
                            // of this path, since apt.TaxiPts was cleared above.
                            TaxiPoint pt = apt.TaxiPts.Find(a=> a.GeoPoint.Latitude == ptSer.GeoPoint.Latitude && a.GeoPoint.Longitude == ptSer.GeoPoint.Longitude);
                            if (pt !=null) {
                                ptsToAdd.Add(pt);
                                dupPts.Add(ptSer);
                            }else {
                                // A new point with an empty position is dropped from both the
                                // airport and the path.
                                if (!ptSer.Position.IsEmpty) {
                                    apt.TaxiPts.Add(ptSer);
                                    newTaxiPath.TaxiPoints.Add(ptSer);
                                }
                            }
                        }
                        // With one or two duplicate ends the serialized copies are removed and the
                        // shared points are added from ptsToAdd below.
                        if (dupPts.Count == 1 || dupPts.Count == 2) {
                            foreach (var dup in dupPts) { newTaxiPath.TaxiPoints.Remove(dup); }
                        }
                        // Reused points go after the new ones, so the point order can change. For
                        // serialized A, B, C where only A matches an earlier path, the path ends
                        // up holding B, C, then the existing A.
                        newTaxiPath.TaxiPoints.AddRange(ptsToAdd);
                        apt._TaxiPaths.Add(newTaxiPath);
                    }
                    bool added = DataMgr.AddAptTaxiwaysToDB(apt);
                    return true;
                } catch (Exception ex) {
                    return false;
                }
            }
            return false;
        }



        /// <summary>
        /// Reads the airport's paths from the database and writes them as a SerializableTaxiPath
        /// list, overwriting any existing file. Any exception, including an unwritable path,
        /// returns false.
        /// </summary>
        public static bool SerializeTaxiPaths(string ICAO, string filePath) {
            try {
                List<TaxiPath> taxiPaths = DataMgr.GetTaxiPaths(ICAO);
                StreamWriter writer = new StreamWriter(filePath, false);
                XmlSerializer serializer = new XmlSerializer(typeof(List<SerializableTaxiPath>));
                List<SerializableTaxiPath> pathsToSave = new List<SerializableTaxiPath>();
                foreach (TaxiPath path in taxiPaths) {
                    pathsToSave.Add(new SerializableTaxiPath(path));
                }
                serializer.Serialize(writer, pathsToSave);
                writer.Flush();
                writer.Close();
                return true;
            } catch (Exception ex) {
                return false;
            }
        }
        /// <summary>
        /// For code X and DataPath D this writes D\Taxiways\X\taxiways.xml, creating the folder
        /// first if needed. Each call overwrites the previous backup.
        /// </summary>
        public static bool BackupTaxiways(string IcaoCode) {
            if (string.IsNullOrEmpty(IcaoCode)) { return false; }
            string taxiwayFile = DataMgr.DataPath + "\\Taxiways\\" + IcaoCode + "\\taxiways.xml";
            if (!Directory.Exists(Path.GetDirectoryName(taxiwayFile))) {
                DirectoryInfo dInfo = Directory.CreateDirectory(Path.GetDirectoryName(taxiwayFile));
            }
            return SerializeTaxiPaths(IcaoCode, taxiwayFile);
        }

        /// <summary>
        /// The flag is static, so one value is shared by every caller in the process.
        /// </summary>
        public static bool CancelImport {
            get => _cancelImport;
            set => _cancelImport = value;
        }
        /// <summary>
        /// Parses one comma-separated line: three leading fields (type, name and width), then four
        /// fields per point, of which latitude, longitude and point type are read. Each loop pass
        /// makes a new taxi path from one point to the next, so N points give N - 1 paths and fewer
        /// than two points give none.
        /// </summary>
        private static void LoadTaxiways(Airport apt, string taxiwayLine) {
            if (apt == null) { return; }
            int idx = 3;
            // RemoveEmptyEntries drops blank fields, which shifts every later field to a lower
            // index.
            string[] taxiData = taxiwayLine.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            string pathType = taxiData[0].Trim();
            // The bound idx < Length - 7 keeps idx + 6 in range. Two points give 11 fields and a
            // bound of 4, so idx 3 runs once, reading fields 3-5 and 7-9. Three points give 15
            // fields and passes at idx 3 and 7.
            for (; idx < (taxiData.Length - 7); idx += 4) {
                lastTaxiPathId++;
                // Each id is one past the last one handed out by the shared counter. Width falls
                // back to 50 when field 2 is not numeric, and every path is typed Taxi.
                TaxiPath path = new TaxiPath() { Id = lastTaxiPathId, AirportId = apt.Id, Name = taxiData[1], PathType = TaxiPathType.Taxi, Width = (double?)((Information.IsNumeric(taxiData[2])) ? float.Parse(taxiData[2]) : 50F) };

                pathsToStore.Add(path);

                // grab the points and create the db entry
                double lat = 0D;
                double lon = 0D;
                // A failed parse leaves 0, so a bad coordinate becomes 0,0 and a bad type becomes
                // 0.
                double.TryParse(taxiData[idx], out lat);
                double.TryParse(taxiData[idx + 1], out lon);
                int type = 0;
                int.TryParse(taxiData[idx + 2], out type);
                GeoPoint pConvertL = new GeoPoint(lat, lon);
                // Any point already seen within 1.5 of this position, in GetDistance's units, is
                // reused, so segments that share an end join at one point.
                TaxiPoint pt = currentAptPoints.Where(a => a.Position.GetDistance(pConvertL) < 1.5).FirstOrDefault();
                if (pt ==null) {
                    lastTaxiPointId++;
                    pt = new TaxiPoint() { Id=lastTaxiPointId,  AirportId = apt.Id, Position = new GeoPoint(lat, lon), PositionLatitude = lat,  PositionLongitude = lon, Name = path.Name, PtType = (TaxiPointType)type };
                    pointsToStore.Add(pt);
                    currentAptPoints.Add(pt);
                }
                pathPointsToStore.Add(new TaxiPathTaxiPoint() { TaxiPath = path,TaxiPathsId = path.Id, TaxiPoint = pt , TaxiPointsId = pt.Id});

                // These parses overwrite lat, lon and type. A failure sets them to 0 rather than
                // keeping the first point's values.
                double.TryParse(taxiData[idx + 4], out lat);
                double.TryParse(taxiData[idx + 5], out lon);
                int.TryParse(taxiData[idx + 6], out type);

                GeoPoint pConvert = new GeoPoint(lat, lon);
                TaxiPoint pt2 = currentAptPoints.Where(a => a.Position.GetDistance(pConvert) < 1.5).FirstOrDefault();
                if (pt2 == null) {
                    lastTaxiPointId++;
                    pt2 = new TaxiPoint() { Id=lastTaxiPointId,AirportId = apt.Id, Position = pConvert, PositionLatitude = lat, PositionLongitude= lon, Name = path.Name, PtType = (TaxiPointType)type };
                    currentAptPoints.Add(pt2);

                    pointsToStore.Add(pt2);
                }
                // When both ends resolve to the same point, only one link row is added for this
                // path.
                if (pt2.Id != pt.Id) {
                    pathPointsToStore.Add(new TaxiPathTaxiPoint() { TaxiPath = path, TaxiPathsId = path.Id, TaxiPoint = pt2,TaxiPointsId = pt2.Id });
                }
            }
        }
    }
}
