using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Helpers
{
    /// <summary>
    /// TaxiwayDataMgr: the working lists and id counters of the importers, and the X-Plane
    /// apt.dat reading (1201 taxi nodes, 1202 edges, 1204 runway active zones).
    /// </summary>
    public partial class TaxiwayDataMgr
    {
        #region Import state (MakeRwys and X-Plane importers)
        private static bool _cancelImport;                 // import cancelled
        private static long lastTaxiPathId;                 // highest taxi path id
        private static long lastTaxiPointId;                 // highest taxi point id
        private static long lastGateId;                 // highest gate id
        private static List<TaxiPath> pathsToStore = new List<TaxiPath>();              // paths to store
        private static List<TaxiPoint> pointsToStore = new List<TaxiPoint>();            // points to store
        private static List<TaxiPoint> currentAptPoints = new List<TaxiPoint>();            // points of the current airport
        private static List<TaxiPathTaxiPoint> pathPointsToStore = new List<TaxiPathTaxiPoint>(); // links to store
        private static List<Gate> gatesToStore = new List<Gate>();                      // gates to store
        private static Dictionary<string, List<string>> aptFileAirports = new Dictionary<string, List<string>>(); // airports of a file

        private static List<TaxiPoint> taxiPoints = new List<TaxiPoint>();
        private static List<TaxiPoint> AptPoints = new List<TaxiPoint>();
        private static List<TaxiPath> taxiPaths = new List<TaxiPath>();
        private static List<TaxiPathTaxiPoint> taxiPathPoints = new List<TaxiPathTaxiPoint>();
        private static long maxTaxiPathId;
        private static long maxTaxiPointId;
        #endregion

        /// <summary>A MakeRwys line: a taxiway (its first field is the path type) or a gate (it starts with the ICAO code).</summary>
        private static void ImportGateLine(Airport apt, string line)
        {
            if (string.IsNullOrWhiteSpace(line)) return;
            if (int.TryParse(line.Split(',')[0].Trim(), out _)) AddTaxiWay(apt, line);
            else AddGate(apt, line);
        }

        /// <summary>Every apt.dat under the folder (the scenery packs and the default scenery).</summary>
        private static List<string> FindAptDatFiles(string folderPath) =>
            Directory.Exists(folderPath) ? Directory.GetFiles(folderPath, "apt.dat", SearchOption.AllDirectories).ToList() : new List<string>();

        /// <summary>The airports of an apt.dat file: ICAO code to the lines of its block.</summary>
        private static Dictionary<string, List<string>> ReadAptDatAirports(string aptFile)
        {
            var airports = new Dictionary<string, List<string>>();
            List<string> current = null;
            foreach (var line in File.ReadLines(aptFile))
            {
                var f = Regex.Split(line.Trim(), @"\s+");
                if (f.Length > 4 && (f[0] == "1" || f[0] == "16" || f[0] == "17"))
                {
                    current = new List<string>();
                    airports[f[4]] = current;
                }
                else if (f[0] == "99")
                {
                    current = null;
                    continue;
                }
                current?.Add(line);
            }
            return airports;
        }

        /// <summary>The lines of one airport's block in an apt.dat file (empty when it is not there).</summary>
        private static List<string> GetXPAptLines(string aptFile, string icaoCode)
        {
            if (string.IsNullOrEmpty(aptFile) || !File.Exists(aptFile)) return new List<string>();
            return ReadAptDatAirports(aptFile).TryGetValue(icaoCode, out var lines) ? lines : new List<string>();
        }

        /// <summary>A file named after the airport ("KSEA.dat") in the folder, or "".</summary>
        private static string FindIcaoAptFile(string folderPath, string icaoCode)
        {
            string file = Path.Combine(folderPath ?? "", icaoCode + ".dat");
            return File.Exists(file) ? file : "";
        }

        /// <summary>
        /// Adds the user's extra scenery lines for the airport (Taxiways\ICAO\scenery.dat in the
        /// data folder) to its block; returns how many were added.
        /// </summary>
        private static int InjectSceneryItems(ref List<string> aptLines)
        {
            var header = aptLines.Select(l => Regex.Split(l.Trim(), @"\s+")).FirstOrDefault(f => f.Length > 4 && (f[0] == "1" || f[0] == "16" || f[0] == "17"));
            if (header == null || string.IsNullOrEmpty(DataMgr.DataPath)) return 0;
            string file = Path.Combine(DataMgr.DataPath, "Taxiways", header[4], "scenery.dat");
            if (!File.Exists(file)) return 0;
            var extra = File.ReadAllLines(file).Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
            aptLines.AddRange(extra);
            return extra.Count;
        }

        /// <summary>The taxi network nodes (1201 lines) of an airport as taxi points with new ids.</summary>
        private static List<TaxiPoint> GetApttaxiPoints(Airport apt, List<string> aptLines)
        {
            var points = new List<TaxiPoint>();
            foreach (var f in aptLines.Select(l => Regex.Split(l.Trim(), @"\s+")).Where(f => f.Length >= 5 && f[0] == "1201"))
            {
                if (!double.TryParse(f[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat) ||
                    !double.TryParse(f[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon)) continue;
                points.Add(new TaxiPoint
                {
                    Id = ++maxTaxiPointId,
                    AirportId = apt.Id,
                    PositionLatitude = lat,
                    PositionLongitude = lon,
                    PointId = f[4],
                    Name = f.Length > 5 ? string.Join(" ", f.Skip(5)) : "",
                    type = (long)(f[3] == "dest" ? TaxiPointType.Parking : TaxiPointType.Normal),
                });
            }
            return points;
        }

        /// <summary>
        /// The taxi edges and active zones of an airport, in file order. An edge (1202) gives
        /// 1202, start, end, direction, kind ("taxiway_X" or "runway"), name, then the start node
        /// id, latitude and longitude and the end node's (fields 6 to 11); an active zone (1204)
        /// gives 1204, kind ("departure", "arrival" or "ils") and its runways.
        /// </summary>
        private static List<List<string>> GetAptTaxiWayPaths(List<string> aptLines)
        {
            var lines = aptLines.Select(l => Regex.Split(l.Trim(), @"\s+").ToList()).ToList();
            var nodes = lines.Where(f => f.Count >= 5 && f[0] == "1201").GroupBy(f => f[4]).ToDictionary(g => g.Key, g => g.First());
            var result = new List<List<string>>();
            foreach (var f in lines)
            {
                if (f.Count >= 3 && f[0] == Constants.A151_TAXINODE)
                    result.Add(new List<string> { f[0], f[1], f[2] });
                else if (f.Count >= 5 && f[0] == "1202" && nodes.ContainsKey(f[1]) && nodes.ContainsKey(f[2]))
                {
                    var edge = f.Take(5).ToList();
                    edge.Add(f.Count > 5 ? string.Join(" ", f.Skip(5)) : "");
                    edge.AddRange(new[] { f[1], nodes[f[1]][1], nodes[f[1]][2], f[2], nodes[f[2]][1], nodes[f[2]][2] });
                    result.Add(edge);
                }
            }
            return result;
        }

        /// <summary>The runway class a point allows: 0 parking, 2 runway and hold-short points, 1 the rest.</summary>
        private static int CalcPathClassification(TaxiPointType type)
        {
            switch (type)
            {
                case TaxiPointType.Parking:
                    return 0;
                case TaxiPointType.Hold_Short:
                case TaxiPointType.ILS_Hold_Short:
                case TaxiPointType.HoldShort:
                case TaxiPointType.Runway:
                    return 2;
                default:
                    return 1;
            }
        }
    }
}
