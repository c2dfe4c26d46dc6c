/*
 * Keeps each base-database airport's gates in step with outside sources. X-Plane apt.dat files and
 * a MakeRwys Gates.txt are parsed into per-airport field arrays and turned into Gate rows. Store
 * then replaces all of the airport's gates in one transaction and clears the airport's cached gate
 * list. Write serializes the gates currently in the database to XML for backups and saves, and
 * LoadAptGates feeds such a file back through Store. The bulk imports skip airports whose
 * UserModified flag is true unless told to overwrite; SaveAptGates sets that flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using LinqToDB;
using LinqToDB.Data;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Helpers
{
    /// <summary>
    /// The gates (parking spots) of the base database: imported from X-Plane's apt.dat files (1300
    /// startup locations, 15 in older files) or from MakeRwys' Gates.txt (ICAO,name,sub name,lat,lon,type),
    /// saved to and loaded from an xml file, backed up per airport, cleared.
    /// </summary>
    public static class GateDataMgr
    {
        /// <summary>
        /// Removes the gates of every airport at once; the airports' UserModified flags are not
        /// touched here.
        /// </summary>
        public static bool ClearAllGates() => DataMgr.RemoveAllGatesFromDB();

        /// <summary>Writes the airport's gates to DataPath\Gates\ICAO\gates.xml (each backup replaces the last).</summary>
        public static bool BackupGates(string IcaoCode)
        {
            // An empty ICAO code, or an airport unknown to the base database, gives false before
            // any folder or file is made.
            Airport apt = string.IsNullOrEmpty(IcaoCode) ? null : DataMgr.GetBaseAirport(IcaoCode);
            if (apt == null) return false;
            string file = Path.Combine(DataMgr.DataPath, "Gates", IcaoCode, "gates.xml");
            // The StreamWriter in Write does not create folders, so the per-airport folder is made
            // first; this does nothing when it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return Write(apt, file);
        }

        /// <summary>Saves the airport's gates to the file and marks the airport as edited by the user.</summary>
        public static bool SaveAptGates(Airport apt, string fileName)
        {
            if (apt == null) return false;
            // The flag is set before writing and stays set even when Write fails; it makes the
            // bulk imports leave this airport alone unless they are told to overwrite.
            apt.UserModified = true;
            return Write(apt, fileName);
        }

        /// <summary>Replaces the airport's gates by those of the file.</summary>
        public static bool LoadAptGates(Airport apt, string fileName)
        {
            // A missing file gives false without touching the stored gates.
            if (apt == null || !File.Exists(fileName)) return false;
            List<SerializableGate> saved;
            // XmlSerializer reports malformed XML as InvalidOperationException, which becomes
            // false; other read errors pass to the caller.
            try
            {
                using (var fs = File.OpenRead(fileName))
                    saved = (List<SerializableGate>)new XmlSerializer(typeof(List<SerializableGate>)).Deserialize(fs);
            }
            catch (InvalidOperationException) { return false; }
            // The file carries no heading, so every loaded gate gets heading 0, and a gate without
            // a Position lands at 0,0. Store deletes the current gates first, so an empty list
            // clears the airport.
            return Store(apt, saved.Select(g => NewGate(apt, g.Name, g.Position?.Lat ?? 0, g.Position?.Lon ?? 0, 0, g.Type)).ToList());
        }

        public static bool ImportAptXPlaneGates(string folderPath, BackgroundWorker worker, string IcaoCode)
        {
            Airport apt = string.IsNullOrEmpty(IcaoCode) ? null : DataMgr.GetBaseAirport(IcaoCode);
            if (apt == null || !Directory.Exists(folderPath)) return false;
            // The first apt.dat in GetFiles order that has a block for the airport wins, and the
            // search stops there.
            foreach (string aptFile in Directory.GetFiles(folderPath, "apt.dat", SearchOption.AllDirectories))
            {
                var gates = ReadXPlaneGates(aptFile, IcaoCode);
                // A block with no 1300 or 15 lines still gives an empty list, which Store turns
                // into an airport with no gates.
                if (gates.TryGetValue(IcaoCode, out var lines))
                {
                    worker?.ReportProgress(50);
                    // Lines whose latitude or longitude do not parse come back null and are
                    // dropped.
                    return Store(apt, lines.Select(l => XPlaneGate(apt, l)).Where(g => g != null).ToList());
                }
            }
            return false;
        }

        public static bool ImportAllXPlaneGates(string folderPath, BackgroundWorker worker, bool OverwriteModifiedAirports)
        {
            if (!Directory.Exists(folderPath)) return false;
            var files = Directory.GetFiles(folderPath, "apt.dat", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                // Every airport block of each file is stored, so an airport found in several files
                // ends with the gates of the last file that has it.
                foreach (var entry in ReadXPlaneGates(files[i], null))
                {
                    Airport apt = DataMgr.GetBaseAirport(entry.Key);
                    // Only a flag that is exactly true protects an airport; false and null are
                    // both replaced.
                    if (apt != null && (OverwriteModifiedAirports || apt.UserModified != true))
                        Store(apt, entry.Value.Select(l => XPlaneGate(apt, l)).Where(g => g != null).ToList());
                }
                // Progress counts files, not airports: with 3 files it reports 33, 66 and 100
                // (integer division).
                worker?.ReportProgress((i + 1) * 100 / files.Length);
            }
            // True whenever the folder exists, even if no airport matched.
            return true;
        }

        public static bool ImportAptMakeRwysGates(string folderPath, BackgroundWorker worker, string IcaoCode)
        {
            Airport apt = string.IsNullOrEmpty(IcaoCode) ? null : DataMgr.GetBaseAirport(IcaoCode);
            // Null when the folder has no Gates.txt.
            var lines = ReadMakeRwysGates(folderPath);
            if (apt == null || lines == null || !lines.TryGetValue(IcaoCode, out var aptLines)) return false;
            worker?.ReportProgress(50);
            // Unlike the X-Plane import, every line becomes a gate; coordinates that do not parse
            // become 0.
            return Store(apt, aptLines.Select(f => MakeRwysGate(apt, f)).ToList());
        }

        public static bool ImportAllMakeRwysGates(string folderPath, BackgroundWorker worker, bool OverwriteModifiedAirports)
        {
            var lines = ReadMakeRwysGates(folderPath);
            if (lines == null) return false;
            int done = 0;
            foreach (var entry in lines)
            {
                Airport apt = DataMgr.GetBaseAirport(entry.Key);
                if (apt != null && (OverwriteModifiedAirports || apt.UserModified != true))
                    Store(apt, entry.Value.Select(f => MakeRwysGate(apt, f)).ToList());
                // Progress counts airport groups: with 4 airports it reports 25, 50, 75 and 100.
                // An empty file never enters the loop, so the division never sees a zero count.
                worker?.ReportProgress(++done * 100 / lines.Count);
            }
            // True whenever Gates.txt exists, even if no airport matched.
            return true;
        }

        private static bool Write(Airport apt, string fileName)
        {
            // Only IOException and UnauthorizedAccessException become false; other exceptions
            // reach the caller.
            try
            {
                // The false argument overwrites any existing file. The gates are read from the
                // database by ICAO code, not from the airport object, and ids are narrowed to int
                // for the XML.
                using (var writer = new StreamWriter(fileName, false))
                    new XmlSerializer(typeof(List<SerializableGate>)).Serialize(writer, DataMgr.GetGates(apt.IcaoCode).Select(g => new SerializableGate
                    { Id = (int)g.Id, Name = g.Name, Type = g.Type, Airport_Id = (int)apt.Id, Airport_ICAO = apt.IcaoCode, Position = g.Position }).ToList());
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        /// <summary>Deletes the airport's stored gates and inserts these (one transaction); the airport reads them again.</summary>
        private static bool Store(Airport apt, List<Gate> gates)
        {
            // The delete and the inserts share one transaction: if an insert throws, the
            // transaction is disposed without Commit and the old gates stay.
            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
            using (var tx = db.BeginTransaction())
            {
                db.Gates.Delete(g => g.AirportId == apt.Id);
                // Each insert returns the new identity, which is written back so the Gate objects
                // carry their database ids.
                foreach (Gate gate in gates)
                    gate.Id = db.InsertWithInt64Identity(gate);
                tx.Commit();
            }
            // Clearing the cached list makes the airport read its gates again instead of keeping
            // the old ones.
            apt._Gates = null;
            // Failures throw rather than return false, so true is the only result.
            return true;
        }

        /// <summary>
        /// The enum is kept as its long value in the type column.
        /// </summary>
        private static Gate NewGate(Airport apt, string name, double lat, double lon, double heading, ParkingAreaType type) =>
            new Gate { AirportId = apt.Id, Name = name, PositionLatitude = lat, PositionLongitude = lon, Heading = heading, type = (long)type };

        /// <summary>The startup-location lines of each airport of an apt.dat (only of icao when given).</summary>
        private static Dictionary<string, List<string[]>> ReadXPlaneGates(string aptFile, string icao)
        {
            var result = new Dictionary<string, List<string[]>>();
            List<string[]> current = null;
            foreach (string line in File.ReadLines(aptFile))
            {
                // Splitting on runs of whitespace lets codes be compared field by field; a blank
                // line gives a single empty field and matches nothing.
                string[] f = Regex.Split(line.Trim(), @"\s+");
                // Codes 1, 16 and 17 open an airport block, with its ICAO code in the fifth field.
                // With an icao filter, other airports set current to null, so their gate lines are
                // skipped. An airport seen twice in one file keeps only its last block.
                if (f.Length > 4 && (f[0] == "1" || f[0] == "16" || f[0] == "17"))
                    current = icao == null || f[4] == icao ? (result[f[4]] = new List<string[]>()) : null;
                else if (current != null && (f[0] == "1300" || f[0] == "15") && f.Length > 4)
                    current.Add(f);
            }
            return result;
        }

        /// <summary>"1300 lat lon heading gate|hangar|tie_down|misc heavy|jets|turboprops|props|helos name" or the older "15 lat lon heading name".</summary>
        private static Gate XPlaneGate(Airport apt, string[] f)
        {
            // Any line that is not 1300 reaching here is the older 15 form.
            bool isNew = f[0] == "1300";
            // Both coordinates must parse or the line gives null; a bad heading just leaves 0.
            if (!double.TryParse(f[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat) ||
                !double.TryParse(f[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon)) return null;
            double.TryParse(f[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double heading);
            string kind = isNew ? f[4] : "misc", planes = isNew && f.Length > 5 ? f[5] : "";
            // For example, "1300 47.44 -122.30 90 gate heavy|jets A1" gives Gate_Heavy, and "jets"
            // without "heavy" gives Gate_Medium. Tie_down and hangar give Ramp_GA. Other kinds,
            // and every 15 line (kind misc, empty plane list), fall to Ramp_Large, Ramp_Medium or
            // Ramp_Small by the same substring checks.
            ParkingAreaType type = kind == "gate" ? (planes.Contains("heavy") ? ParkingAreaType.Gate_Heavy : planes.Contains("jets") ? ParkingAreaType.Gate_Medium : ParkingAreaType.Gate_Small)
                : kind == "tie_down" || kind == "hangar" ? ParkingAreaType.Ramp_GA
                : planes.Contains("heavy") ? ParkingAreaType.Ramp_Large : planes.Contains("jets") ? ParkingAreaType.Ramp_Medium : ParkingAreaType.Ramp_Small;
            // The name is the rest of the line joined with single spaces, from the seventh field
            // for 1300 and the fifth for 15; it may be empty.
            return NewGate(apt, string.Join(" ", f.Skip(isNew ? 6 : 4)), lat, lon, heading, type);
        }

        /// <summary>Gates.txt of the folder, by airport (null without the file).</summary>
        private static Dictionary<string, List<string[]>> ReadMakeRwysGates(string folderPath)
        {
            // A null folder makes this a bare Gates.txt, looked for in the current directory.
            string file = Path.Combine(folderPath ?? "", "Gates.txt");
            if (!File.Exists(file)) return null;
            // Empty fields are dropped by the split, so a line needs six non-empty fields or it is
            // ignored; lines are grouped by the trimmed ICAO code.
            return File.ReadLines(file).Select(l => l.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length > 5).GroupBy(f => f[0].Trim()).ToDictionary(g => g.Key, g => g.ToList());
        }

        private static Gate MakeRwysGate(Airport apt, string[] f)
        {
            // Coordinates that do not parse stay 0; NumberStyles.Float also accepts the spaces
            // left around the fields.
            double.TryParse(f[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat);
            double.TryParse(f[4], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon);
            // The type is parsed as a number and cast to the enum, so "3" and "3.0" both give
            // value 3; text that is not a number gives Ramp_Small.
            ParkingAreaType type = double.TryParse(f[5], NumberStyles.Float, CultureInfo.InvariantCulture, out double t) ? (ParkingAreaType)(int)t : ParkingAreaType.Ramp_Small;
            // Name and sub name are joined with a space and trimmed, so a blank sub name leaves
            // just the name.
            return NewGate(apt, (f[1].Trim() + " " + f[2].Trim()).Trim(), lat, lon, 0, type);
        }
    }
}
