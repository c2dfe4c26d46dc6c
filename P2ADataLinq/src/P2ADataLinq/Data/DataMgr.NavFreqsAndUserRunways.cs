/*
 * Builds and queries a cache of radio navigation aids (VOR, NDB and ILS) read from the dynamic
 * database, and keeps a list of user-defined runways that is saved to and read from a text file
 * under the application data folder. The NavFreqs getter fills the cache whenever it finds it
 * empty, so every lookup below triggers the database read on demand. User runways flow from the
 * file through ReadUserRunways into UserDefinedRunways. ReplaceRunwaysWithUserDefinedRunways then
 * puts them onto airports from GetAirport or GetBaseAirport. SaveUserRunways rewrites the whole
 * file from the in-memory list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        /// <summary>
        /// A null NavFixes is treated as empty, giving an empty list. Matches are ordered nearest
        /// first, so five fixes starting with "AB" yield the three closest to Pos by default.
        /// </summary>
        public static List<NavFix> GetNavFixesStartingWith(string Ident, GeoPoint Pos, int MaxFixes = 3)
        {
            return (NavFixes ?? Enumerable.Empty<NavFix>()).Where(nf => nf.Identifier.StartsWith(Ident)).OrderBy(nf => Pos.DistanceTo(nf.Position)).Take(MaxFixes).ToList();
        }

        public static List<NavFreq> NavFreqs
        {
            get
            {
                // An empty load leaves the cache empty, so the next access queries the database
                // again.
                if (navFreqsCache.Count == 0)
                    GetNavFreqsFromDB();

                return navFreqsCache;
            }
            private set
            {
                navFreqsCache = value;
            }
        }

        private static void GetNavFreqsFromDB()
        {
            // Ids run in one sequence across all three loops, in the order VOR, NDB, ILS. With 10
            // VORs and 5 NDBs, the NDBs get ids 11 to 15. A VOR whose entry throws still uses up
            // its id.
            long id = 0;
            // Cleared first so a reload does not duplicate entries.
            navFreqsCache.Clear();

            using (P2ADataDB DB = new P2ADataDB(P2ADynamicDBConnString))
            {
                // Rows without a latitude or longitude are skipped. ToList reads all rows before
                // the loop builds entries.
                foreach (VOR vor in DB.VORs.Where(v => v.PositionLatitude != null && v.PositionLongitude != null).ToList())
                {
                    id += 1;
                    // Only the VOR loop catches errors: a VOR whose entry fails to build is
                    // skipped. An exception in the NDB or ILS loops propagates out of
                    // GetNavFreqsFromDB.
                    try
                    {
                        // A missing Elevation becomes 0 and a missing Range becomes 35. The same
                        // defaults apply to NDB and ILS.
                        var nf = new NavFreq {
                            Id = id,
                            Name = vor.Name,
                            Position = vor.Position,
                            MagVar = (double)vor.MagVar,
                            Identifier = vor.Identifier,
                            CountryCode = vor.CountryCode,
                            type = NavFreqType.VOR,
                            Elevation = vor.Elevation == null ? 0 : (int)vor.Elevation,
                            Range = vor.Range == null ? 35 : (float)vor.Range,
                            Frequency = (double)vor.Frequency
                        };
                        if (vor.AirportIcao != null) nf.IcaoCode = vor.AirportIcao;
                        if (vor.UserModified.HasValue) nf.UserModified = vor.UserModified.Value;
                        navFreqsCache.Add(nf);
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }
                }

                foreach (NDB ndb in DB.NDBs.Where(n => n.PositionLatitude != null && n.PositionLongitude != null).ToList())
                {
                    id += 1;
                    var nf = new NavFreq {
                        Id = id,
                        Name = ndb.Name,
                        Position = ndb.Position,
                        MagVar = (double)ndb.MagVar,
                        Identifier = ndb.Identifier,
                        CountryCode = ndb.CountryCode,
                        type = NavFreqType.NDB,
                        Elevation = ndb.Elevation == null ? 0 : (int)ndb.Elevation,
                        Range = ndb.Range == null ? 35 : (float)ndb.Range,
                        Frequency = (double)ndb.Frequency
                    };
                    if (ndb.AirportIcao != null) nf.IcaoCode = ndb.AirportIcao;
                    if (ndb.UserModified.HasValue) nf.UserModified = ndb.UserModified.Value;
                    navFreqsCache.Add(nf);
                }

                foreach (ILS ils in DB.ILSs.Where(i => i.PositionLatitude != null && i.PositionLongitude != null).ToList())
                {
                    id += 1;
                    // The ILS position is taken from its runway, although the filter tested the
                    // ILS's own coordinates. RunwayId is set only for ILS entries.
                    var nf = new NavFreq {
                        Id = id,
                        Name = ils.Name,
                        Position = ils.Runway.Position,
                        MagVar = (double)ils.MagVar,
                        Identifier = ils.Identifier,
                        CountryCode = ils.CountryCode,
                        type = NavFreqType.ILS,
                        Elevation = ils.Elevation == null ? 0 : (int)ils.Elevation,
                        Range = ils.Range == null ? 35 : (float)ils.Range,
                        RunwayId = (long)ils.RunwayId,
                        Frequency = (double)ils.Frequency
                    };
                    if (ils.AirportIcao != null) nf.IcaoCode = ils.AirportIcao;
                    if (ils.UserModified.HasValue) nf.UserModified = ils.UserModified.Value;
                    navFreqsCache.Add(nf);
                }
                DB.Close();
                DB.Dispose();
            }
        }

        /// <summary>
        /// An empty name or a non-positive runway id returns null without touching the cache.
        /// </summary>
        public static NavFreq GetILSNavFreq(string Name, long Rwy_Id)
        {
            if (!string.IsNullOrEmpty(Name) && Rwy_Id > 0)
            {
                return NavFreqs.Where(n => n.Name == Name && n.RunwayId == Rwy_Id).FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Frequencies must be exactly equal. A station qualifies when it is closer than its own
        /// Range or closer than the fallback, which is 200 in the air and 25 on the ground. For
        /// example, a station with Range 35 that is 100 away is included in the air (100 &lt; 200)
        /// but excluded on the ground.
        /// </summary>
        public static List<NavFreq> GetNearbyNavFreqs(double Freq, GeoPoint Pos)
        {
            var _Range = 200;
            if (userAcft.OnGround) _Range = 25;
            return NavFreqs.Where(n => (double)n.Frequency == Freq && (n.Position.DistanceTo(Pos) < (double)n.Range || n.Position.DistanceTo(Pos) < _Range)).OrderBy(n => Pos.DistanceTo(n.Position)).ToList();
        }

        /// <summary>
        /// Uses a strict less-than on Range and ignores frequency, returning the nearest first.
        /// </summary>
        public static List<NavFreq> GetNearbyNavFreqs(GeoPoint Pos, long Range)
        {
            return NavFreqs.Where(n => n.Position.DistanceTo(Pos) < Range).OrderBy(n => Pos.DistanceTo(n.Position)).ToList();
        }

        /// <summary>
        /// Uses the same filter as GetNearbyNavFreqs. When nothing matches, it returns a new
        /// NavFreq carrying only the frequency, so callers never receive null.
        /// </summary>
        public static NavFreq GetNearestNavFreq(double Freq, GeoPoint Pos)
        {
            var _Range = 200;
            if (userAcft.OnGround) _Range = 25;
            var nF = NavFreqs.Where(n => (double)n.Frequency == Freq && (n.Position.DistanceTo(Pos) < (double)n.Range || n.Position.DistanceTo(Pos) < _Range)).OrderBy(n => Pos.DistanceTo(n.Position)).FirstOrDefault();
            if (nF == null) nF = new NavFreq { Frequency = Freq };
            return nF;
        }

        public static List<Runway> UserDefinedRunways
        {
            get
            {
                return _userDefinedRunways;
            }

            set
            {
                _userDefinedRunways = value;
            }
        }

        /// <summary>
        /// The whole text is built before the old file is deleted, and the append to a missing file
        /// then acts as a full overwrite. ReadUserRunways parses the file back one runway per line.
        /// </summary>
        public static void SaveUserRunways()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var rwy in UserDefinedRunways)
            {
                sb.Append(rwy.Write());
            }

            if (File.Exists(UserRunwayFilePath))
            {
                System.IO.File.Delete(UserRunwayFilePath);
            }

            File.AppendAllText(UserRunwayFilePath, sb.ToString());
        }

        /// <summary>
        /// An empty ICAO returns an empty list rather than the entries without an airport.
        /// </summary>
        internal static List<Runway> GetUserDefinedRunways(string icao)
        {
            if (string.IsNullOrEmpty(icao))
            {
                return new List<Runway>();
            }

            return UserDefinedRunways.Where(ur => ur.arpt_Icao == icao).ToList();
        }

        internal static bool HasUserDefinedRunways(string icao)
        {
            if ((UserDefinedRunways != null))
            {
                // If any entry lacks an airport ICAO, the result is false even when other entries
                // match.
                if ((!UserDefinedRunways.Any(ur => string.IsNullOrEmpty(ur.arpt_Icao))))
                {
                    return UserDefinedRunways.Any(ur => ur.arpt_Icao == icao);
                }
            }

            return false;
        }

        static string UserRunwayFilePath
        {
            get
            {
                // The path is built by concatenation with a backslash separator under the roaming
                // application data folder.
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\smp\UserDefinedRunways.txt";
            }
        }

        public static void ReadUserRunways()
        {
            // If the file is missing, the current list is left unchanged. Otherwise the list is
            // replaced, not appended to.
            if (File.Exists(UserRunwayFilePath))
            {
                UserDefinedRunways = new List<Runway>();
                foreach (string line in File.ReadAllLines(UserRunwayFilePath))
                {
                    UserDefinedRunways.Add(DataModel.Runway.Parse(line));
                }
            }
        }

        public static void ReplaceRunwaysWithUserDefinedRunways(string Icao = "", bool isBaseApt = false)
        {
            // The list is reloaded from file when it is empty or holds entries without an airport
            // ICAO, before the ICAO list below is built from it.
            if (UserDefinedRunways.Count == 0 || UserDefinedRunways.Any(ur => string.IsNullOrEmpty(ur.arpt_Icao)))
            {
                ReadUserRunways();
            }

            var icaoList = new List<string>();
            // An empty Icao processes every distinct airport in the list; a given Icao processes
            // only that airport.
            if (string.IsNullOrEmpty(Icao))
                icaoList = UserDefinedRunways.Select(ur => ur.arpt_Icao).Distinct().ToList();
            else
                icaoList = new List<string> { Icao };

            foreach (var airportICAO in icaoList)
            {
                try
                {
                    var userRwys = UserDefinedRunways.Where(ur => ur.arpt_Icao == airportICAO).ToList();
                    if (userRwys != null)
                    {
                        if (userRwys.Count > 0)
                        {
                            Airport realApt = null;
                            // isBaseApt chooses whether the airport comes from GetBaseAirport or
                            // GetAirport.
                            if (isBaseApt)
                                realApt = GetBaseAirport(airportICAO);
                            else
                                realApt = GetAirport(airportICAO);

                            if (realApt != null)
                            {
                                foreach (var userRwy in userRwys)
                                {
                                    // A match needs both End1 and End2 equal and non-empty. The
                                    // user runway then takes the real runway's Id.
                                    var realRwy = realApt.Runways.Find(x => x.End1 == userRwy.End1 && x.End2 == userRwy.End2 && !string.IsNullOrEmpty(x.End1) && !string.IsNullOrEmpty(x.End2));
                                    if (realRwy != null) userRwy.Id = realRwy.Id;
                                }
                                // The airport's runways are replaced entirely, so real runways
                                // with no user counterpart are dropped.
                                realApt.Runways.Clear();
                                realApt.Runways.AddRange(userRwys);
                            }
                        }
                    }
                }
                catch { }
            }
        }

        public static void RemoveUserDefinedRunways(string ICAO)
        {
            // Removes every entry for that ICAO, in memory only, until SaveUserRunways writes the
            // file.
            var totalReomved = UserDefinedRunways.RemoveAll(ur => ur.arpt_Icao == ICAO);
        }

        public static void AddUserDefinedRunways(List<DataModel.Runway> rwys)
        {
            // Entries are appended without checking for existing runways of the same airport.
            UserDefinedRunways.AddRange(rwys);
        }

        internal static Runway GetRunwayById(long runwayId, bool fromBaseDB)
        {
            var connString = P2ADynamicDBConnString;
            // fromBaseDB switches the query to the base database connection.
            if (fromBaseDB)
                connString = P2ABaseDBConnString;

            using (P2ADataDB DB = new P2ADataDB(connString))
            {

                var result =
                                        DB.Runways.Where(rwy => rwy.Id == runwayId).FirstOrDefault();
                // Only base-database results are marked. A missing id returns null.
                if (fromBaseDB && result != null)
                    result.IsFromBaseDB = true;
                DB.Close();
                DB.Dispose();
                return result;
            }
        }
    }
}
