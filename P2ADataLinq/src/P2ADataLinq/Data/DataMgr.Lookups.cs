using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using LinqToDB;
using NLog;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    /// <summary>
    /// DataMgr: the lookups, user-controller file, load steps and caches the other parts call,
    /// and the creation of the empty databases from the schema shipped with the library.
    /// </summary>
    public partial class DataMgr
    {
        private static readonly Logger Log = LogManager.GetLogger("DataMgr");
        private static readonly Logger classLogger = Log;

        /// <summary>Navaid frequencies cache (NavFreqs).</summary>
        private static List<NavFreq> navFreqsCache = new List<NavFreq>();

        /// <summary>User-defined runways (UserDefinedRunways).</summary>
        private static List<Runway> _userDefinedRunways = new List<Runway>();

        private static List<Airspace> _ARTCCAirspaces;

        /// <summary>The CTAF/COM frequencies a controller may be given (118.000 to 136.975).</summary>
        public static List<float> CTAFCOMFreq = new List<float>();

        /// <summary>The simulator the controllers' range rules are applied for.</summary>
        public static string SimName => P2ASIM.SIMVersion;

        /// <summary>The name of the active flight plan, given to the ATC copy of a new plan.</summary>
        public static string CurrentADFltPlnNm { get; set; } = "";

        #region Databases

        /// <summary>The schema both databases are made from, shipped in the library.</summary>
        internal static string SchemaSql
        {
            get
            {
                using (var s = typeof(DataMgr).Assembly.GetManifestResourceStream("P2ADataLinq.Schema.P2ADataLinq.sql"))
                using (var r = new StreamReader(s))
                    return r.ReadToEnd();
            }
        }

        /// <summary>Creates the base and state databases from the schema where they are missing.</summary>
        public static void CreateDatabasesIfMissing()
        {
            Directory.CreateDirectory(DataPath);
            foreach (var file in new[] { "P2ABaseDB2016R5.S3DB", "P2AStateDB.S3DB" })
            {
                var path = Path.Combine(DataPath, file);
                if (File.Exists(path) && new FileInfo(path).Length > 0) continue;
                Log.Info("DataMgr - creating empty database " + path);
                using (var conn = new SQLiteConnection("Data Source=" + path + ";Version=3;"))
                {
                    conn.Open();
                    Utils.LiteDBUtils.Execute(conn, SchemaSql);
                }
            }
        }

        /// <summary>Replaces the state database by a copy of the base database.</summary>
        public static void ReloadAllDynamicData()
        {
            CreateDatabasesIfMissing();
            var statePath = Path.Combine(DataPath, "P2AStateDB.S3DB");
            SQLiteConnection.ClearAllPools();
            File.Copy(Path.Combine(DataPath, "P2ABaseDB2016R5.S3DB"), statePath, true);
            Log.Info("DataMgr - state database reloaded from the base database");
        }

        /// <summary>Reloads the dynamic data on the WPF application's thread, or here when no application runs.</summary>
        private static void ReloadDynamicDataOnUIThread()
        {
            if (System.Windows.Application.Current != null) System.Windows.Application.Current.Dispatcher.Invoke(() => ReloadAllDynamicData());
            else ReloadAllDynamicData();
        }

        public static void RefreshAirlines() => LoadAirlines();

        public static Task LoadAirspaces() => LoadNavData();

        private static List<AirwaySegment> _baseAirwaySegments;

        /// <summary>The airways of the base database, read again on each call (LoadAirways reads it once); their segments are then read again too.</summary>
        public static List<Airway> BaseAirways
        {
            get
            {
                _baseAirwaySegments = null;
                using (var db = new P2ADataDB(P2ABaseDBConnString))
                    return db.Airways.ToList();
            }
        }

        /// <summary>The airway segments of the base database, read once after each BaseAirways read; the navigation fixes are read with them.</summary>
        public static List<AirwaySegment> BaseAirwaySegments
        {
            get
            {
                if (_baseAirwaySegments == null)
                    using (var db = new P2ADataDB(P2ABaseDBConnString))
                    {
                        _baseAirwaySegments = db.AirwaySegments.ToList();
                        NavFixes = db.NavFixes.ToList();
                        AirwaySegments = _baseAirwaySegments;
                        AirwaysLoaded = true;
                    }
                return _baseAirwaySegments;
            }
        }

        #endregion

        #region Flight plans

        public static void CreateNewATCFltPlan() => fltPlanMgr?.CreateNewATCFltPlan();

        public static void CreateNewGPSFltPlan() => fltPlanMgr?.CreateNewGPSFltPlan();

        /// <summary>Makes the plan (loaded or imported) the GPS plan.</summary>
        public static void SetGPSFltPlan(FltPlan.FltPlan plan) => fltPlanMgr?.SetGPSFltPlan(plan);

        #endregion

        #region Navaids and names

        public static NDB GetNDB(string Ident, string CntryCode)
        {
            if (Ident == null) return null;
            using (var db = new P2ADataDB(P2ADynamicDBConnString))
            {
                var ident = Ident.ToUpper();
                NDB ndb = null;
                if (!string.IsNullOrEmpty(CntryCode))
                    ndb = db.NDBs.Where(n => n.Identifier == ident && n.CountryCode == CntryCode.ToUpper()).FirstOrDefault();
                return ndb ?? db.NDBs.Where(n => n.Identifier == ident).FirstOrDefault();
            }
        }

        /// <summary>The NDB with this identifier nearest a position (the identifiers repeat around the world).</summary>
        public static NDB GetNearestNDB(string Ident, GeoPoint Pos)
        {
            if (Ident == null || Pos == null) return null;
            using (var db = new P2ADataDB(P2ADynamicDBConnString))
                return db.NDBs.Where(n => n.Identifier == Ident.ToUpper()).ToList().OrderBy(n => Pos.DistanceTo(n.Position)).FirstOrDefault();
        }

        /// <summary>The NDB nearest a position, of the country when one is given.</summary>
        public static NDB GetNearestNDB(GeoPoint Pos, string CntryCode)
        {
            if (Pos == null) return null;
            using (var db = new P2ADataDB(P2ADynamicDBConnString))
                return db.NDBs.Where(n => string.IsNullOrEmpty(CntryCode) || n.CountryCode == CntryCode).ToList().OrderBy(n => Pos.DistanceTo(n.Position)).FirstOrDefault();
        }

        public static VOR GetNearestVOR(string Ident, GeoPoint Pos)
        {
            if (Ident == null || Pos == null) return null;
            using (var db = new P2ADataDB(P2ADynamicDBConnString))
                return db.VORs.Where(v => v.Identifier == Ident.ToUpper()).ToList().OrderBy(v => Pos.DistanceTo(v.Position)).FirstOrDefault();
        }

        /// <summary>The VOR of a country at a position (within 0.1 NM), else null.</summary>
        public static VOR GetVOR(GeoPoint Pos, string CntryCode)
        {
            if (Pos == null) return null;
            using (var db = new P2ADataDB(P2ADynamicDBConnString))
                return db.VORs.Where(v => string.IsNullOrEmpty(CntryCode) || v.CountryCode == CntryCode).ToList()
                    .Where(v => v.PositionLatitude != null && Pos.DistanceTo(v.Position) < 0.1).OrderBy(v => Pos.DistanceTo(v.Position)).FirstOrDefault();
        }

        public static List<VOR> GetVORsInRange(GeoPoint Pos, int Range)
        {
            using (var db = new P2ADataDB(P2ADynamicDBConnString))
                return db.VORs.Where(v => v.PositionLatitude != null && v.PositionLongitude != null).ToList().Where(v => Pos.DistanceTo(v.Position) <= Range).ToList();
        }

        public static List<DME> GetDMEsFromVOR(long vorId) => GetDMEsForVor(vorId);

        public static List<Fuel> GetFuels(long fuelPointId) => GetFuel(fuelPointId);

        /// <summary>
        /// A place name as it is spoken: each word capitalised, the words the databases abbreviate
        /// ("INTL", "MUNI", "RGNL", "CO", "FLD") written out.
        /// </summary>
        public static string FixName(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return name ?? "";
            var words = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "INTL", "International" }, { "INT'L", "International" }, { "MUNI", "Municipal" }, { "RGNL", "Regional" },
                { "CO", "County" }, { "FLD", "Field" }, { "ARPT", "Airport" }, { "MEML", "Memorial" }, { "APT", "Airport" }
            };
            var text = CultureInfo.InvariantCulture.TextInfo;
            return string.Join(" ", name.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => words.TryGetValue(w.TrimEnd('.'), out var full) ? full : text.ToTitleCase(w.ToLowerInvariant())));
        }

        /// <summary>Spoken names of the airports, controllers and navigation fixes within a radius.</summary>
        public static List<string> GetNamesInRadius(GeoPoint Pos, int RangeNM)
        {
            var names = new List<string>();
            if (Pos == null) return names;
            names.AddRange((Airports ?? new List<Airport>()).Where(a => Pos.DistanceTo(a.Position) <= RangeNM).SelectMany(a => GetAptNamesAndLocs(a)));
            names.AddRange((ATCControllers ?? new List<ATCController>()).Where(c => c.Position != null && Pos.DistanceTo(c.Position) <= RangeNM).Select(c => c.Name));
            return names.Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().ToList();
        }

        /// <summary>The names an airport may be called by: its name, spoken name, city and ICAO code.</summary>
        public static List<string> GetAptNamesAndLocs(Airport apt)
        {
            if (apt == null) return new List<string>();
            return new[] { apt.AirportName, apt.SpokenName, apt.City, apt.IcaoCode }.Where(n => !string.IsNullOrWhiteSpace(n)).Distinct().ToList();
        }

        /// <summary>ICAO codes of the airports within a distance of a position, nearest first.</summary>
        public static List<string> GetICAOs(GeoPoint position, double distanceNM) =>
            (Airports ?? new List<Airport>()).Where(a => position.DistanceTo(a.Position) <= distanceNM).OrderBy(a => position.DistanceTo(a.Position)).Select(a => a.IcaoCode).ToList();

        /// <summary>The transition altitude of the nearest airport (18000 ft when none is known).</summary>
        public static int GetNearestTransitionAltitude(GeoPoint Pos) => GetNearestAirport(Pos)?.TransitionFlightLevelAltitude ?? 18000;

        #endregion

        #region Runways, procedures

        public static List<Runway> GetRunways(string Icao, bool IsFromBaseDB)
        {
            var apt = IsFromBaseDB ? GetBaseAirport(Icao) : GetAirport(Icao);
            if (apt == null) return new List<Runway>();
            var user = GetUserDefinedRunways(Icao);
            if (user.Count > 0) return user;
            using (var db = new P2ADataDB(IsFromBaseDB ? P2ABaseDBConnString : P2ADynamicDBConnString))
            {
                var rwys = db.Runways.Where(r => r.AirportId == apt.Id).ToList();
                rwys.ForEach(r => r.IsFromBaseDB = IsFromBaseDB);
                return rwys;
            }
        }

        public static bool AirportRunwayListEmpty(string Icao)
        {
            var apt = GetAirport(Icao);
            if (apt == null) return true;
            using (var db = new P2ADataDB(apt.IsFromBaseDB ? P2ABaseDBConnString : P2ADynamicDBConnString))
                return !db.Runways.Any(r => r.AirportId == apt.Id);
        }

        /// <summary>The runway whose threshold is nearest a position.</summary>
        public static Runway GetRunway(GeoPoint Pos) =>
            GetNearestAirport(Pos)?._Runways?.OrderBy(r => Pos.DistanceTo(r.Position)).FirstOrDefault();

        public static List<ILS> GetRunwayILSs(long runwayId, bool IsFromBaseDB) => Query(IsFromBaseDB, db => db.ILSs.Where(i => i.RunwayId == runwayId));

        public static Approach GetApproach(long approachId) => GetApproachById(approachId);

        private static List<T> Query<T>(bool baseDB, Func<P2ADataDB, IQueryable<T>> q)
        {
            using (var db = new P2ADataDB(baseDB ? P2ABaseDBConnString : P2ADynamicDBConnString))
                return q(db).ToList();
        }

        public static ApproachTransition GetApproachTransition(long id) => Query(false, db => db.APPRTransitions.Where(t => t.Id == id)).FirstOrDefault();

        public static List<ApproachTransition> GetApproachTransitions(long aptId, bool IsFromBaseDB) => Query(IsFromBaseDB, db => db.APPRTransitions.Where(t => t.Airport_Id == aptId));

        public static List<TERPLeg> GetTERPLegs(long apprTransitionId) => Query(false, db => db.TERPLegs.Where(l => l.APPRTransitionId == apprTransitionId).OrderBy(l => l.Id));

        public static List<TERPLeg> GetApproachTERPLegs(long approachId) => Query(false, db => db.TERPLegs.Where(l => l.FINALApproachId == approachId && l.APPRTransitionId == null).OrderBy(l => l.Id));

        public static SIDSegment GetSIDSegment(long id) => Query(false, db => db.SIDSegments.Where(s => s.Id == id)).FirstOrDefault();

        public static SIDSegment GetSID(long id) => GetSIDSegment(id);

        public static List<SIDSegment> GetSIDSegments(long aptId, bool IsFromBaseDB) => Query(IsFromBaseDB, db => db.SIDSegments.Where(s => s.AirportId == aptId));

        public static List<TERPLeg> GetSIDSegTERPLegs(long sidSegmentId) => Query(false, db => db.TERPLegs.Where(l => l.SidId == sidSegmentId).OrderBy(l => l.Id));

        public static STARSegment GetSTARSegment(long id) => Query(false, db => db.STARSegments.Where(s => s.Id == id)).FirstOrDefault();

        public static STARSegment GetSTAR(long id) => GetSTARSegment(id);

        public static List<STARSegment> GetSTARSegments(long aptId, bool IsFromBaseDB) => Query(IsFromBaseDB, db => db.STARSegments.Where(s => s.AirportId == aptId));

        public static List<TERPLeg> GetSTARSegTERPLegs(long starSegmentId) => Query(false, db => db.TERPLegs.Where(l => l.StarId == starSegmentId).OrderBy(l => l.Id));

        #endregion

        #region Airspaces

        public static Airspace GetAirspace(long id, bool IsFromBaseDB) =>
            (IsFromBaseDB ? CtrAirspaces : Airspaces)?.FirstOrDefault(a => a.Id == id) ?? Query(IsFromBaseDB, db => db.Airspaces.Where(a => a.Id == id)).FirstOrDefault();

        public static List<BoundaryPoint> GetAirspaceBounds(long airspaceId, bool IsFromBaseDB) => GetAirspaceBoundaryPoints(airspaceId, IsFromBaseDB);

        /// <summary>The airspaces of a controller, marked with the database they came from (their boundaries are read from it).</summary>
        public static List<Airspace> GetATCAirspaces(long ctlrId, bool IsFromBaseDB)
        {
            var airspaces = GetAirspacesForCtlr(ctlrId, IsFromBaseDB);
            airspaces.ForEach(a => a.IsFromBaseDB = IsFromBaseDB);
            return airspaces;
        }

        public static void LoadAirspaceCtlrs(ref Airspace airspace)
        {
            var one = new List<Airspace> { airspace };
            LoadAirspaceCtlrs(ref one);
        }

        #endregion

        #region Controllers

        /// <summary>Reads the controllers (the center ones apart), then puts the user-defined ones in their airports' place.</summary>
        public static void LoadATCControllers()
        {
            using (var db = new P2ADataDB(P2ABaseDBConnString))
                ATCControllers = db.ATCControllers.ToList();
            ATCControllers.ForEach(c => c.IsFromBaseDB = true);
            CenterControllers = ATCControllers.Where(c => c.type == (long)ATCCtlrType.Center).ToList();
            if (CTAFCOMFreq.Count == 0) LoadCommFreqList();
            ReadUserCtlrs();
            if (UserDefinedCtlrs.Count > 0)
            {
                SetACtlrForGateDB0();
                ReplaceATCCtlrsWithUserDefinedCtlrs("");
            }
        }

        /// <summary>The center controller whose airspace holds the position, else the nearest one.</summary>
        public static ATCController GetARTCCController(GeoPoint Pos)
        {
            if (Pos == null || CenterControllers == null) return null;
            return CenterControllers.FirstOrDefault(c => c.Coverage?.Contains(Pos) == true)   // a re-import leaves earlier centers without airspace
                ?? CenterControllers.Where(c => c.Position != null).OrderBy(c => Pos.DistanceTo(c.Position)).FirstOrDefault();
        }

        public static ATCController GetCenterController(GeoPoint Pos) => GetARTCCController(Pos);

        /// <summary>Center controllers within range, nearest first.</summary>
        public static List<ATCController> GetARTCCControllersInRange(GeoPoint Pos, double Range)
        {
            if (Pos == null || CenterControllers == null) return new List<ATCController>();
            return CenterControllers.Where(c => c.Position != null && Pos.DistanceTo(c.Position) <= Range).OrderBy(c => Pos.DistanceTo(c.Position)).ToList();
        }

        /// <summary>The distinct frequencies of the center controllers.</summary>
        public static List<double> AllCenterFrequencies => (CenterControllers ?? new List<ATCController>()).Where(c => c.Frequency > 0).Select(c => c.Frequency.Value).Distinct().ToList();

        /// <summary>
        /// Gives center controllers that share a frequency with a nearer one (within 300 NM) a
        /// frequency no other center controller uses, and saves them.
        /// </summary>
        public static int RationalizeARTCCFrequencies()
        {
            int changed = 0;
            var ctrs = CenterControllers.Where(c => c.Position != null).ToList();
            foreach (var c in ctrs)
            {
                if (ctrs.Any(o => o != c && o.Id < c.Id && o.Frequency == c.Frequency && o.Position.DistanceTo(c.Position) < 300))
                {
                    c.Frequency = UnusedCenterFrequency();
                    changed++;
                }
            }
            SaveControllers(ctrs);
            return changed;
        }

        /// <summary>Gives center controllers without a frequency one no other center controller uses, and saves them.</summary>
        public static int UpdateARTCCFrequencies()
        {
            var ctrs = CenterControllers.Where(c => !(c.Frequency > 0)).ToList();
            ctrs.ForEach(c => c.Frequency = UnusedCenterFrequency());
            SaveControllers(ctrs);
            return ctrs.Count;
        }

        private static double UnusedCenterFrequency()
        {
            if (CTAFCOMFreq.Count == 0) LoadCommFreqList();
            var used = AllCenterFrequencies;
            return CTAFCOMFreq.Select(f => Math.Round((double)f, 3)).Where(f => f >= 118.0 && !used.Any(u => Math.Abs(u - f) < 0.001)).DefaultIfEmpty(0).First();
        }

        private static void SaveControllers(List<ATCController> ctlrs)
        {
            using (var db = new P2ADataDB(P2ABaseDBConnString))
                foreach (var c in ctlrs)
                    db.ATCControllers.Where(x => x.Id == c.Id).Set(x => x.Frequency, c.Frequency).Update();
        }

        #endregion

        #region User-defined controllers

        public static List<ATCController> UserDefinedCtlrs { get; set; } = new List<ATCController>();

        static string UserCtlrFilePath => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\smp\UserDefinedCtlrs.txt";

        /// <summary>One controller a line: Id|Airport ICAO|Airport Id|Type|Name|Frequency|Latitude|Longitude.</summary>
        public static void ReadUserCtlrs()
        {
            if (!File.Exists(UserCtlrFilePath)) return;
            UserDefinedCtlrs = new List<ATCController>();
            foreach (var line in File.ReadAllLines(UserCtlrFilePath).Where(l => !string.IsNullOrWhiteSpace(l)))
            {
                var f = line.Split('|');
                if (f.Length < 8) continue;
                UserDefinedCtlrs.Add(new ATCController
                {
                    Id = long.TryParse(f[0], out var id) ? id : 0,
                    AirportICAO = f[1],
                    Airport_Id = long.TryParse(f[2], out var aptId) ? aptId : (long?)null,
                    type = long.TryParse(f[3], out var type) ? type : (long?)null,
                    Name = f[4],
                    Frequency = double.TryParse(f[5], NumberStyles.Float, CultureInfo.InvariantCulture, out var freq) ? freq : (double?)null,
                    PositionLatitude = double.TryParse(f[6], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat) ? lat : (double?)null,
                    PositionLongitude = double.TryParse(f[7], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon) ? lon : (double?)null,
                    UserModified = true
                });
            }
        }

        public static void SaveUserCtlrs()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(UserCtlrFilePath));
            File.WriteAllLines(UserCtlrFilePath, UserDefinedCtlrs.Select(c => string.Join("|", c.Id, c.AirportICAO, c.Airport_Id,
                c.type, c.Name, c.Frequency?.ToString(CultureInfo.InvariantCulture), c.PositionLatitude?.ToString(CultureInfo.InvariantCulture),
                c.PositionLongitude?.ToString(CultureInfo.InvariantCulture))));
        }

        public static void AddUserDefinedCtlrs(List<ATCController> ctlrs) => UserDefinedCtlrs.AddRange(ctlrs);

        public static void RemoveUserDefinedCtlrs(string Icao) => UserDefinedCtlrs.RemoveAll(c => c.AirportICAO == Icao);

        public static List<ATCController> GetUserControllersForAirport(string Icao) =>
            string.IsNullOrEmpty(Icao) ? new List<ATCController>() : UserDefinedCtlrs.Where(c => c.AirportICAO == Icao).ToList();

        /// <summary>Gives user-defined controllers not yet in the database (Id 0) ids after the highest one in use.</summary>
        public static void SetACtlrForGateDB0()
        {
            long next = Math.Max(ATCControllers?.Select(c => c.Id).DefaultIfEmpty(0).Max() ?? 0, UserDefinedCtlrs.Select(c => c.Id).DefaultIfEmpty(0).Max());
            foreach (var c in UserDefinedCtlrs.Where(c => c.Id == 0)) c.Id = ++next;
        }

        /// <summary>Puts the user-defined controllers of an airport (of every airport when Icao is empty) in place of its own.</summary>
        public static void ReplaceATCCtlrsWithUserDefinedCtlrs(string Icao)
        {
            if (ATCControllers == null) return;
            var icaos = string.IsNullOrEmpty(Icao) ? UserDefinedCtlrs.Select(c => c.AirportICAO).Distinct().ToList() : new List<string> { Icao };
            foreach (var icao in icaos)
            {
                var userCtlrs = GetUserControllersForAirport(icao);
                if (userCtlrs.Count == 0) continue;
                var apt = GetAirport(icao);
                ATCControllers.RemoveAll(c => c.Airport_Id != null && c.Airport_Id == apt?.Id);
                ATCControllers.AddRange(userCtlrs);
            }
        }

        #endregion

        #region Taxi paths (editor)

        public static List<TaxiPathTaxiPoint> TaxiPathTaxiPointss(long taxiPathId) => GetPointsForPath(taxiPathId);

        /// <summary>The paths a taxi point is on.</summary>
        public static List<TaxiPath> GetTaxiPaths(long taxiPointId) => GetTaxiPathsForPoint(taxiPointId);

        /// <summary>Saves the point when new, and links it to the path.</summary>
        public static void InsertTaxiPoint(TaxiPath path, ref TaxiPoint point) => AddTaxiPointToPath(path, point);

        /// <summary>Saves the point when new, and links it to the path.</summary>
        public static void AddTaxiPointToPath(TaxiPath path, TaxiPoint point)
        {
            if (path == null || point == null) return;
            using (var db = new P2ADataDB(P2ABaseDBConnString))
            {
                if (point.Id == 0) point.Id = db.InsertWithInt64Identity(point);
                db.TaxiPathTaxiPoints.Value(x => x.TaxiPathsId, path.Id).Value(x => x.TaxiPointsId, point.Id).Insert();
            }
        }

        public static void AddNewTaxiPathToExistingTaxiPt(ref TaxiPath path, ref TaxiPoint point)
        {
            using (var db = new P2ADataDB(P2ABaseDBConnString))
                path.Id = db.InsertWithInt64Identity(path);
            AddTaxiPointToPath(path, point);
        }

        public static void AddNewTaxiPathWithNewTaxiPt(ref TaxiPath path, ref TaxiPoint point)
        {
            point.Id = 0;
            AddNewTaxiPathToExistingTaxiPt(ref path, ref point);
        }

        public static void AddNewTaxiPathWithNewTaxiPts(ref TaxiPath path, List<TaxiPoint> points)
        {
            using (var db = new P2ADataDB(P2ABaseDBConnString))
                path.Id = db.InsertWithInt64Identity(path);
            foreach (var p in points)
            {
                p.Id = 0;
                AddTaxiPointToPath(path, p);
            }
        }

        #endregion
    }
}
