/*
 * Locates the data folder, opens SQLite connections to a base database and a state database, and
 * holds the shared static instances of the flight-plan, flight-state, weather, user aircraft, AI
 * traffic, event and GPS managers, together with the loaded navigation, airport, controller,
 * airspace and airline lists. Init must run first: it fixes DataPath, prepares or restores the
 * database files, builds the managers and empty plans, and then starts the data loads.
 * CreateDBConnection and ExecuteNonQuery open a fresh connection for each call. SyncV2Data reads
 * AIRAC cycle data from JSON files that sit beside the configured conversion databases.
 */
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using FuzzySharp;
using NLog;
using static System.IO.File;

namespace P2ADataLinq.Data
{
    public partial class DataMgr
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Folder prefix for both database files, set by Init. It must end with a directory
        /// separator, because CreateDBConnection appends the file name to it with no separator of
        /// its own.
        /// </summary>
        public static string DataPath;

        /// <summary>The program's trace log, in the data folder Init takes when it is given no path (NLog makes the folder).</summary>
        public static string LogFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "P2ADataLinq", "P2A_3_Trace_File.log");

        /// <summary>
        /// These hold bare relative file names. Connections made through CreateDBConnection use the
        /// same file names placed under DataPath instead.
        /// </summary>
        public static string P2ABaseDBConnString = "Data Source=P2ABaseDB2016R5.S3DB;Version=3;";
        public static string P2ADynamicDBConnString = "Data Source=P2AStateDB.S3DB;Version=3;";

        /// <summary>
        /// These stay empty until SyncV2Data finds the matching conversion file, and they keep
        /// their last value when a later call does not find it.
        /// </summary>
        private static string navDataJsonV2File = "";
        private static string navDataJsonV3File = "";

        private static string _currentP2AVersion;

        public static bool AirwaysLoaded = false;

        public static string P2AVersion
        {
            get => _currentP2AVersion;
            set => _currentP2AVersion = value;
        }

        public static void Close()
        {
            // Before Init has created a UserAcft this does nothing.
            userAcft?.Disconnect();
        }

        /// <summary>
        /// For example, with DataPath "X\P2ADataLinq\" the state connection becomes "Data
        /// Source=X\P2ADataLinq\P2AStateDB.S3DB;Version=3;". The connection is returned unopened,
        /// and the caller opens and disposes it.
        /// </summary>
        internal static SQLiteConnection CreateDBConnection(bool BaseDB = false)
        {
            if (BaseDB)
                return new SQLiteConnection("Data Source=" + DataPath + "P2ABaseDB2016R5.S3DB;Version=3;");

            return new SQLiteConnection("Data Source=" + DataPath + "P2AStateDB.S3DB;Version=3;");
        }

        /// <summary>
        /// Execute one of the basicc SQL lite commands - Data Source is the read-write SQLLite file
        /// </summary>
        /// <param name="Command"></param>
        /// <returns></returns>
        public static int ExecuteNonQuery(string Command, bool BaseDB = false)
        {
            // Any failure, whether opening the file or running the SQL, is caught here. The method
            // then returns 0, the same value as a statement that matched no rows.
            try
            {
                // NOTE!! This next statement NEEDS to be in a USING since we want to open and toss it after each operation
                using (var conn = CreateDBConnection(BaseDB))
                {
                    conn.Open();

                    var command = conn.CreateCommand();

                    command.CommandText = Command;

                    var rowsUpdated = command.ExecuteNonQuery();

                    command.Dispose();
                    conn.Close();
                    conn.Dispose();

                    return rowsUpdated;
                }
            }
            catch (Exception e)
            {
                e.ToString();
                return 0;
            }
        }

        #region MANAGERS

        // The following variables are "singleton class instances" that manage various interaction and data access

        private static FltPlanMgr _fltPlanMgr = new FltPlanMgr();
        /// <summary>
        /// These stay null until Init builds them, so code that runs before Init must allow for
        /// null.
        /// </summary>
        private static UserAcft _userAcft = null;
        private static FlightStateMgr _fltStateMgr = null;
        private static WxMgr _wxMgr = null;
        private static AITrafficMgr _aiTrafMgr = null;
        /// <summary>
        /// Only Init assigns these, because the setters are private. Each Init call replaces them
        /// with new instances.
        /// </summary>
        private static GlobalEvents _globalEvents;
        private static GPS _gps;

        public static FltPlanMgr fltPlanMgr
        {
            get => _fltPlanMgr;
            set => _fltPlanMgr = value;
        }

        public static UserAcft userAcft
        {
            get => _userAcft;
            set => _userAcft = value;
        }

        /// <summary>
        /// Both plans read through fltPlanMgr, which holds an empty plan of each from the start,
        /// before Init.
        /// Setting null starts a fresh default ATC plan (as Init leaves it).
        /// </summary>
        public static FltPlan.FltPlan ATCFltPlan
        {
            get => fltPlanMgr?.CurrentATCPlan;
            set { if (value == null) fltPlanMgr?.CreateNewATCFltPlan(); else fltPlanMgr?.SetATCFltPlan(value); }
        }
        public static FltPlan.FltPlan GPSFltPlan => fltPlanMgr?.CurrentGPSPlan;

        public static FlightStateMgr FltStateMgr
        {
            get => _fltStateMgr;
            set => _fltStateMgr = value;
        }

        public static WxMgr WxMgr
        {
            get => _wxMgr;
            set => _wxMgr = value;
        }

        public static AITrafficMgr AITrafficMgr
        {
            get => _aiTrafMgr;
            set => _aiTrafMgr = value;
        }

        public static GlobalEvents globalEvents
        {
            get => _globalEvents;
            private set => _globalEvents = value;
        }

        public static GPS gps
        {
            get => _gps;
            private set => _gps = value;
        }

        #endregion MANAGERS

        #region LOAD DATA - COMPLETE
        /// <summary>
        /// These lists stay null until the load methods inside DataMgr assign them. Callers outside
        /// the class can only read them.
        /// </summary>
        public static List<NavFix> NavFixes { get; private set; }
        public static List<NavFix> baseNavFixes { get; private set; }

        public static List<AirwaySegment> AirwaySegments { get; private set; }

        public static List<Airway> Airways { get; private set; }

        public static List<Airport> Airports { get; private set; }
        public static List<Airport> BaseAirports { get; private set; }
        public static List<ATCController> ATCControllers { get; private set; }
        public static List<ATCController> CenterControllers { get; private set; }
        public static List<BoundaryPoint> BoundaryPoints { get; private set; }
        public static List<Airspace> Airspaces { get; private set; }
        public static List<BoundaryPoint> CtrBoundaryPoints { get; private set; }
        public static List<Airspace> CtrAirspaces { get; private set; }

        public static List<Airline> _Airlines;

        public static List<Airline> Airlines
        {
            get
            {
                // Any list shorter than 6000 entries counts as incomplete, so every read triggers
                // RefreshAirlines again until the list reaches that size.
                if (_Airlines == null || _Airlines.Count < 6000)
                    RefreshAirlines();

                return _Airlines;
            }
        }

        /// <summary>
        /// This reads through the Airlines getter, so it may trigger a refresh. It builds a new
        /// list on every access.
        /// </summary>
        public static List<Airline> FavoriteAirlines => Airlines.Where(a => a.IsFavorite).ToList();

        private static List<double> _distanceCache;
        private static Gate _currentGate;

        #region Dynamic Data Collections

        private static List<ATCController> _activeControllers = new List<ATCController>();

        #endregion Dynamic Data Collections

        #region Variables to manage requests and filtering of results

        private static List<Airspace> _currentAirspaces = null;

        private static List<float> _polyX = new List<float>();
        private static int _intersectAsFloats = 0, _intersectAsDoubles = 0;

        private static List<decimal> _navFreqDecimals = new List<decimal>();
        private static List<NavFreq> _navFreqs = new List<NavFreq>();

        private static List<Runway> _runways = new List<Runway>();

        #endregion Variables to manage requests and filtering of results

        #endregion LOAD DATA - COMPLETE

        #region APPROACH TYPES

        public static List<string> ApprTypePrecedence = new[]
        {
            "ILS",
            "IGS",
            "MLS",
            "LPV",
            "RNAV",
            "LNAV/VNAV",
            "VOR",
            "LOC",
            "GLS",
            "VOR-DME",
            "GPS",
            "NDB-DME",
            "LOC/DME",
            "TACAN",
            "LDA",
            "SDF",
            "VICNAV"
        }.ToList();

        public static List<string> PrecisionApproachTypes = new[]
        {
            "ILS",
            "IGS",
            "MLS"
        }.ToList();

        /// <summary>
        /// The lists are independent classifications rather than a partition. For example, "LPV"
        /// appears in ApprTypePrecedence, RNAVApproachTypes, RNAV_VerticalGuidanceTypes and
        /// LocalizerApproachTypes, while "NDB" appears only in NonPrecisionApproachTypes.
        /// </summary>
        public static List<string> NonPrecisionApproachTypes = new[]
        {
            "VOR",
            "NDB",
            "RNAV",
            "LOC",
            "LNAV/VNAV",
            "GLS",
            "VOR-DME",
            "GPS",
            "NDB-DME",
            "LOC/DME",
            "TACAN",
            "LDA",
            "SDF"
        }.ToList();

        public static List<string> RNAVApproachTypes = new[]
        {
            "GPS",
            "RNAV",
            "LPV",
            "LNAV/VNAV"
        }.ToList();

        public static List<string> RNAV_VerticalGuidanceTypes = new[]
        {
            "GPS",
            "LPV"
        }.ToList();

        public static List<string> LocalizerApproachTypes = new[]
        {
            "LOC",
            "LPV",
            "GLS",
            "MLS"
        }.ToList();

        public static List<string> VisualApproachTypes = new[]
        {
            "VISUAL",
            "VICNAV",
            "RNAV (CONVENTIONAL)"
        }.ToList();
        #endregion APPROACH TYPES

        /// <summary>
        /// This is set to true only as the last step of an Init that did not throw. After a failed
        /// first Init it stays false.
        /// </summary>
        public static bool DataMgrInitialized { get; set; }

        public static void Init(string appPath = "")
        {
            try
            {
                // With no path given, the data folder is the application base folder plus
                // "P2ADataLinq\". The value already ends with a separator, as CreateDBConnection
                // needs.
                if (string.IsNullOrEmpty(appPath))
                {
                    AppDomain.CurrentDomain.SetData("DataDirectory",
                        Path.Combine(_currentAppPath, @"P2ADataLinq\"));
                    DataPath = Path.Combine(_currentAppPath, @"P2ADataLinq\");
                }
                else
                {
                    // The subfolder is appended only when the path does not already end with it,
                    // compared without case. For example, "D:\Sim\" becomes "D:\Sim\P2ADataLinq\",
                    // while "D:\Sim\p2adatalinq/" is kept and then normalised to
                    // "D:\Sim\p2adatalinq\".
                    if (!appPath.TrimEnd('\\', '/').EndsWith(@"P2ADataLinq\".TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                        appPath = Path.Combine(appPath, @"P2ADataLinq\");

                    // Trailing separators of either kind are stripped and exactly one platform
                    // separator is added, so DataPath always ends in a separator.
                    appPath = appPath.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;

                    AppDomain.CurrentDomain.SetData("DataDirectory", appPath);
                    DataPath = appPath;
                }

                // On a clean machine the empty databases are made from the shipped schema first.
                CreateDatabasesIfMissing();

                // Reload all dynamic data only when the dynamic DB file could not be verified or restored
                if (!CheckAndRestoreDynamicDBFile())
                    ReloadDynamicDataOnUIThread();

                // The flight-plan manager and flight-state manager are kept across repeated Init
                // calls when they already exist. The other managers are replaced each time.
                if (fltPlanMgr == null)
                    fltPlanMgr = new FltPlanMgr();

                if (FltStateMgr == null)
                    FltStateMgr = new FlightStateMgr(FlightState.Initialized);

                WxMgr = new WxMgr();

                userAcft = new UserAcft();

                AITrafficMgr = new AITrafficMgr();

                globalEvents = new GlobalEvents();

                gps = new GPS();

                // Create an empty FltPlan
                CreateNewATCFltPlan();
                CreateNewGPSFltPlan();

                // The data loads start only after the managers and the empty ATC and GPS plans
                // exist.
                var airwaysTask = LoadAirways();
                LoadAirports();
                LoadATCControllers();
                LoadAirlines();
                var airspaceTask = LoadAirspaces();

                DataMgrInitialized = true;
            }
            catch (Exception e)
            {
                // Any exception is shown in a message box and logged. Init then returns without
                // setting DataMgrInitialized.
                MessageBox.Show(e.ToString(), "P2A DataLinq Error");
                logger.Error("DataMgr.Init DataLinq Exception: " + e.ToString());
            }
        }

        public static bool CheckAndRestoreDynamicDBFile()
        {
            var dynDBPath = Path.Combine(DataPath, "P2AStateDB.S3DB");
            var dynFileExists = new FileInfo(dynDBPath);

            // A file under 1000 bytes counts as invalid. The File.Exists test comes first, so
            // Length is never read on a missing file, which would throw.
            if (!File.Exists(dynDBPath) || dynFileExists.Length < 1000)
            {
                logger.Info(
                "DataMgr.Init - clearing out Dynamic DB file");
                File.Delete(dynDBPath);

                var bkDBPath = Path.Combine(DataPath, "P2AStateDB.bk");
                var bkFileExists = new FileInfo(bkDBPath);

                // For example, if the state file is 0 bytes and the backup is larger than 1000
                // bytes, the state file is deleted, the backup is copied in, and the method
                // returns true, so Init skips the dynamic-data reload.
                if (File.Exists(bkDBPath) && bkFileExists.Length > 1000)
                {
                    File.Copy(bkDBPath, dynDBPath);

                    dynFileExists = new FileInfo(dynDBPath);
                    if (!File.Exists(dynDBPath) || dynFileExists.Length < 1000)
                    {
                        logger.Info(
                            $"DataMgr.Init - restored backup Dynamic DB file but is still invalid - override with startup");
                        // A false result tells Init to rebuild the dynamic data through
                        // ReloadDynamicDataOnUIThread.
                        return false;
                    }

                    logger.Info(
                        "DataMgr.Init - restored backup Dynamic DB file.");
                    return true;
                }

                logger.Info(
                    $"DataMgr.Init - no backup Dynamic DB file exists to recover from - override with startup.");
                return false;
            }

            logger.Info(
                "DataMgr.Init - Dynamic DB file appears properly there, no further action");
            return true;

        }

        /// <summary>
        /// This is a static initializer, so it is set before any static method runs. Init's default
        /// branch depends on it.
        /// </summary>
        private static string _currentAppPath = AppDomain.CurrentDomain.BaseDirectory;

        public static void SyncV2Data()
        {
            if (File.Exists(AppSettings.DataConversionSQLLocalDBFilePath))
            {
                // The JSON path is built with a literal backslash, so it assumes a Windows-style
                // directory.
                navDataJsonV2File = Path.GetDirectoryName(AppSettings.DataConversionSQLLocalDBFilePath)+ "\\cycle_info_V2.10.json";
            }

            if (File.Exists(AppSettings.DataConversionSQLLiteFilePath))
            {
                navDataJsonV3File = Path.GetDirectoryName(AppSettings.DataConversionSQLLiteFilePath) + "\\cycle_info.json";
            }

            string v2AiracCycle = "";
            string v3AiracCycle = "";

            // When no cycle has been stored yet, the cycle read from cycle_info.json beside the
            // SQLite conversion file becomes LastAIRACCycle. Without that file, LastAIRACCycle is
            // set to the empty string.
            if (string.IsNullOrEmpty(AppSettings.LastAIRACCycle))
            {
                if (!string.IsNullOrEmpty(navDataJsonV3File))
                    v2AiracCycle = Helper.GetAIRACCycleFromJSONFile(navDataJsonV3File);

                AppSettings.LastAIRACCycle = v2AiracCycle;
            }
            else
            {
                if (!string.IsNullOrEmpty(navDataJsonV3File))
                    v2AiracCycle = Helper.GetAIRACCycleFromJSONFile(navDataJsonV3File);

                if (!string.IsNullOrEmpty(navDataJsonV2File))
                    v3AiracCycle = Helper.GetAIRACCycleFromJSONFile(navDataJsonV2File);
            }
        }
    }
}
