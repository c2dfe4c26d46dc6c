using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.SIM.XPConnect;

namespace P2ADataLinq
{
    /// <summary>
    /// The simulator's AI traffic. While connected to X-Plane it follows the multiplayer slots
    /// (sim/multiplayer/position/planeN_lat/_lon/_el/_psi/_v_x/_v_z, N = 1..19) once a second; a
    /// slot at latitude and longitude 0 is empty. Listeners hear "AITrafficLoaded" once, then
    /// "AITrafficAdded"/"AITrafficRemoved" with the aircraft that came or went. The runway lists
    /// (on final, on the runway, departing...) are refreshed by their Update* calls.
    /// </summary>
    public class AITrafficMgr : NotifyPropertyChangedBase
    {
        private const string drPlane = "sim/multiplayer/position/plane";
        private static readonly string[] fields = { "lat", "lon", "el", "psi", "v_x", "v_z" };
        private const int Planes = 19;
        private const double MetersToFeet = 3.28084, MpsToKnots = 1.943844;
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly Dictionary<int, AIAcft> traffic = new Dictionary<int, AIAcft>();
        private XPlaneConnector xp;
        private Timer timer;
        private bool loaded;

        public List<AIAcft> AITraffic { get { lock (traffic) return traffic.Values.ToList(); } }

        public List<AIAcft> AirborneTraffic => AITraffic.Where(a => a.Airborne).ToList();

        public List<AIAcft> GroundTraffic => AITraffic.Where(a => a.OnGround).ToList();

        private bool _airborneVisible, _groundVisible;

        public bool AirborneTrafficVisible
        {
            get => _airborneVisible;
            set { _airborneVisible = value; P2A_NotifyPropertyChanged(value); }
        }

        public bool GroundTrafficVisible
        {
            get => _groundVisible;
            set { _groundVisible = value; P2A_NotifyPropertyChanged(value); }
        }

        public List<AIAcft> AITrafficOnFinal { get; private set; } = new List<AIAcft>();

        public List<AIAcft> AITrafficOnRunway { get; private set; } = new List<AIAcft>();

        public List<AIAcft> AITrafficOnOrOverRunway { get; private set; } = new List<AIAcft>();

        public List<AIAcft> AITrafficOnTakeoff { get; private set; } = new List<AIAcft>();

        /// <summary>Starts following the traffic when connected to X-Plane.</summary>
        public void Open()
        {
            Close();
            if (!P2ASIM.IsConnected || P2ASIM.SIMVersion != "XP" || P2ASIM.xpConnect == null) return;
            xp = P2ASIM.xpConnect;
            for (int i = 1; i <= Planes; i++)
            {
                foreach (var f in fields)
                {
                    xp.Subscribe(new DataRefElement { DataRef = drPlane + i + "_" + f, Frequency = 1 }, 1);
                }
            }
            timer = new Timer(_ =>
            {
                try { Refresh(); }
                catch (Exception e) { logger.Error("AI traffic not refreshed: " + e); }
            }, null, 1000, 1000);
        }

        /// <summary>Stops following the traffic and lets the listeners remove it.</summary>
        public void Close()
        {
            timer?.Dispose();
            timer = null;
            for (int i = 1; xp != null && i <= Planes; i++)
            {
                foreach (var f in fields) xp.Unsubscribe(drPlane + i + "_" + f);
            }
            xp = null;
            loaded = false;
            List<AIAcft> gone;
            lock (traffic)
            {
                gone = traffic.Values.ToList();
                traffic.Clear();
            }
            if (gone.Count > 0) P2A_NotifyPropertyChanged(gone, "AITrafficRemoved");
        }

        private void Refresh()
        {
            var conn = xp;
            if (conn == null) return;
            float V(int i, string f)
            {
                float v = conn.GetDataRef(drPlane + i + "_" + f)?.Value ?? float.MinValue;
                return v == float.MinValue ? 0 : v;
            }
            // X-Plane gives no on-ground flag for these aircraft: on the ground means within 50 ft
            // of the ground under the user aircraft, right for traffic at the user's airport.
            int ground = DataMgr.userAcft?.GroundElevation ?? 0;
            var added = new List<AIAcft>();
            var removed = new List<AIAcft>();
            for (int i = 1; i <= Planes; i++)
            {
                float lat = V(i, "lat"), lon = V(i, "lon");
                AIAcft a;
                lock (traffic)
                {
                    traffic.TryGetValue(i, out a);
                    if (lat == 0 && lon == 0)
                    {
                        if (a != null) { traffic.Remove(i); removed.Add(a); }
                        continue;
                    }
                    if (a == null) { traffic[i] = a = new AIAcft(i); added.Add(a); }
                }
                int alt = (int)Math.Round(V(i, "el") * MetersToFeet);
                float vx = V(i, "v_x"), vz = V(i, "v_z");
                a.Update(new GeoPoint(lat, lon), alt, V(i, "psi"), (float)(Math.Sqrt(vx * vx + vz * vz) * MpsToKnots), alt - ground < 50);
            }
            if (!loaded)
            {
                loaded = true;
                P2A_NotifyPropertyChanged(null, "AITrafficLoaded");
            }
            else if (added.Count > 0)
            {
                P2A_NotifyPropertyChanged(added, "AITrafficAdded");
            }
            if (removed.Count > 0) P2A_NotifyPropertyChanged(removed, "AITrafficRemoved");
        }

        public void UpdateAITrafficOnFinal(Runway rwy) => AITrafficOnFinal = Assign(OnFinal(rwy), rwy);

        public void UpdateAITrafficOnRunway(Runway rwy) => AITrafficOnRunway = Assign(TrafficOnRunway(rwy), rwy);

        public void UpdateAITrafficOnOrOverRunway(Runway rwy) =>
            AITrafficOnOrOverRunway = Assign(Near(rwy, a => rwy.PositionOverRunway(a.Position) && Height(a, rwy) < 1000), rwy);

        public void UpdateAITrafficOnTakeoffLeg(Runway rwy) => AITrafficOnTakeoff = Assign(OnTakeoffLeg(rwy), rwy);

        /// <summary>Traffic within 1 NM of the runway and less than 1500 ft above it, nearest the user first.</summary>
        public List<AIAcft> TrafficNearRunway(Runway rwy) =>
            Near(rwy, a => Data.FltPlan.LegHelper.DistanceToSegmentNm(rwy.Position, rwy.EndPosition, a.Position) <= 1 && Height(a, rwy) < 1500);

        /// <summary>Traffic on the ground on the runway, nearest the user first.</summary>
        public List<AIAcft> TrafficOnRunway(Runway rwy) => Near(rwy, a => a.OnGround && rwy.PositionOverRunway(a.Position));

        /// <summary>The runways of the airport its AI traffic lands on (traffic on final for them).</summary>
        public List<string> SIMArrivalRunwayNames(string icao) => RunwayNames(icao, OnFinal);

        /// <summary>The runways of the airport its AI traffic takes off from.</summary>
        public List<string> SIMDepartureRunwayNames(string icao) => RunwayNames(icao, OnTakeoffLeg);

        /// <summary>
        /// Degrees of the user's view the AI aircraft's 1 NM wide protected zone fills at its
        /// distance (2·atan(0.5 NM / distance)): wide when close, narrow far away.
        /// </summary>
        public double GetBearingOffsetOfCollision(UserAcft user, AIAcft ai) =>
            2 * Geo.Rad2Deg(Math.Atan2(0.5, user.DistanceTo(ai.Position)));

        /// <summary>Airborne, up to 10 NM before the threshold within 1 NM of the extended centerline, below 4000 ft above it and heading along it; nearest the threshold first.</summary>
        private List<AIAcft> OnFinal(Runway rwy) =>
            Near(rwy, a => a.Airborne && Aligned(a, rwy) && Height(a, rwy) < 4000 && OffCenterline(a, rwy) <= 1 && Between(Along(a, rwy), -10, 0))
            .OrderByDescending(a => Along(a, rwy)).ToList();

        /// <summary>On its takeoff roll (over the runway, aligned, faster than 40 kt) or climbing out along the centerline up to 5 NM past the runway end, below 3000 ft above it.</summary>
        private List<AIAcft> OnTakeoffLeg(Runway rwy) => Near(rwy, a => Aligned(a, rwy) && (a.OnGround
            ? rwy.PositionOverRunway(a.Position) && a.Groundspeed > 40
            : Height(a, rwy) < 3000 && OffCenterline(a, rwy) <= 1 && Between(Along(a, rwy), 0, rwy.LengthNM + 5)));

        private List<AIAcft> Near(Runway rwy, Func<AIAcft, bool> where) =>
            rwy == null ? new List<AIAcft>() : AITraffic.Where(where).OrderBy(a => a.Distance).ToList();

        private static bool Aligned(AIAcft a, Runway rwy) => Geo.AngleDiff(a.TrueHeading, rwy.TrueHeading) < 30;

        private static double Height(AIAcft a, Runway rwy) => a.Altitude - (rwy.Elevation ?? 0);

        /// <summary>NM along the runway from its threshold (negative before it).</summary>
        private static double Along(AIAcft a, Runway rwy) => NavMath.AlongTrackDistance(rwy.Position, rwy.EndPosition, a.Position);

        private static double OffCenterline(AIAcft a, Runway rwy) => Math.Abs(rwy.DistanceOffCenterlineNM(a.Position));

        private static bool Between(double v, double min, double max) => v >= min && v <= max;

        private static List<AIAcft> Assign(List<AIAcft> found, Runway rwy)
        {
            found.ForEach(a => a._Runway = rwy);
            return found;
        }

        private List<string> RunwayNames(string icao, Func<Runway, List<AIAcft>> traffic)
        {
            if (AITraffic.Count == 0) return new List<string>();
            var rwys = DataMgr.GetAirport(icao)?._Runways ?? new List<Runway>();
            return rwys.Where(r => traffic(r).Count > 0).Select(r => r.Name).ToList();
        }
    }
}
