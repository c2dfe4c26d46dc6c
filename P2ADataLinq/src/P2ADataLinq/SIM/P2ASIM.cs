using System;
using System.Threading.Tasks;
using FSUIPC;
using P2ADataLinq.Helpers;
using P2ADataLinq.SIM.XPConnect;

namespace P2ADataLinq
{
    /// <summary>
    /// The program's link to the simulator. X-Plane is reached over its UDP dataref interface
    /// (xpConnect); FSX/P3D/MSFS through FSUIPC and SimConnect.
    /// </summary>
    public static partial class P2ASIM
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>The user aircraft's datarefs followed while connected to X-Plane.</summary>
        public static readonly string[] AcftDataRefs =
        {
            "sim/flightmodel/position/latitude",
            "sim/flightmodel/position/longitude",
            "sim/flightmodel/position/elevation",
            "sim/flightmodel/position/y_agl",
            "sim/flightmodel/position/mag_psi",
            "sim/flightmodel/position/psi",
            "sim/flightmodel/position/indicated_airspeed",
            "sim/flightmodel/position/groundspeed",
            "sim/flightmodel/position/vh_ind_fpm",
            "sim/flightmodel/position/phi",
            "sim/flightmodel/failures/onground_any",
        };
        private const int AcftRate = 5;
        private const string drLocalTime = "sim/time/local_time_sec";
        private const string drZuluTime = "sim/time/zulu_time_sec";

        public static bool IsConnected { get; private set; }

        /// <summary>"XP" for X-Plane; otherwise the simulator found through FSUIPC.</summary>
        public static string SIMVersion { get; private set; } = "";

        /// <summary>The running X-Plane's version tag ("XP11", "XP12"), or "" when not known.</summary>
        public static string XPVersion { get; private set; } = "";

        public static XPlaneConnector xpConnect { get; private set; }

        public static RadioStack radioStack { get; } = new RadioStack();

        public static int mLocalTimeHr;
        public static int LocalTimeHr => mLocalTimeHr;
        public static string LocalTime { get; private set; } = "";
        public static string ZuluTime { get; private set; } = "";

        /// <summary>
        /// Connects to X-Plane when it answers within two seconds, else to a simulator through
        /// FSUIPC. False, and not connected, when no simulator answers.
        /// </summary>
        public static async Task<bool> Connect()
        {
            if (IsConnected) return true;
            xpConnect?.Dispose();
            try
            {
                var xp = new XPlaneConnector(AppSettings.XPlaneIPAddress, AppSettings.XPlaneUDPPort);
                xpConnect = xp;
                foreach (var dr in AcftDataRefs)
                {
                    xp.Subscribe(new DataRefElement { DataRef = dr, Frequency = AcftRate }, AcftRate, (d, v) => OnAcftDataChanged());
                }
                xp.Subscribe(new DataRefElement { DataRef = drLocalTime, Frequency = 1 }, 1, (d, v) => { mLocalTimeHr = (int)(v / 3600) % 24; LocalTime = TimeStr(v); });
                xp.Subscribe(new DataRefElement { DataRef = drZuluTime, Frequency = 1 }, 1, (d, v) => ZuluTime = TimeStr(v) + "Z");
                radioStack.Connect(xp);
                for (int i = 0; i < 20 && xp.LastReceived == DateTime.MinValue; i++)
                {
                    await Task.Delay(100).ConfigureAwait(false);
                }
                if (xp.LastReceived != DateTime.MinValue)
                {
                    SIMVersion = "XP";
                    XPVersion = XPVersionDetector.DetectFirstRunningXPlane().VersionString;
                    IsConnected = true;
                    return true;
                }
                logger.Info("X-Plane does not answer at " + AppSettings.XPlaneIPAddress + ":" + AppSettings.XPlaneUDPPort);
                Disconnect();

                FSUIPCConnection.Open();
                IsConnected = FSUIPCConnection.IsOpen;
                if (IsConnected) DetectFSUIPCSim();
            }
            catch (Exception e)
            {
                logger.Info("No simulator to connect to: " + e.Message);
            }
            return IsConnected;
        }

        public static void Disconnect()
        {
            IsConnected = false;
            radioStack.Disconnect();
            xpConnect?.Dispose();
            if (FSUIPCConnection.IsOpen) FSUIPCConnection.Close();
        }

        /// <summary>Connected while X-Plane answered within the last five seconds, or FSUIPC is open.</summary>
        public static bool CheckConnected()
        {
            IsConnected = xpConnect != null && DateTime.Now - xpConnect.LastReceived < TimeSpan.FromSeconds(5) || FSUIPCConnection.IsOpen;
            return IsConnected;
        }

        /// <summary>Loads a flight plan file into the simulator through SimConnect; false when none takes it.</summary>
        public static bool SetFltPlanPath(string path)
        {
            var simconnect = new BeatlesBlog.SimConnect.SimConnect();
            try
            {
                simconnect.Open("P2A");
                simconnect.FlightPlanLoad(path);
                return true;
            }
            catch (Exception e)
            {
                logger.Error("Flight plan " + path + " not loaded: " + e.Message);
                return false;
            }
            finally
            {
                simconnect.Close();
            }
        }

        /// <summary>A new value of one of the aircraft's datarefs has arrived.</summary>
        static partial void OnAcftDataChanged();

        /// <summary>FSUIPC has opened: tells which simulator it reaches.</summary>
        static partial void DetectFSUIPCSim();

        private static string TimeStr(float seconds) => TimeSpan.FromSeconds(seconds).ToString(@"hh\:mm");
    }
}
