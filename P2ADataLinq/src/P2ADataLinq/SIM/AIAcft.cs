using System;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    /// <summary>
    /// An aircraft of the simulator's AI (or multiplayer) traffic, as AITrafficMgr reads it: its
    /// place, altitude, heading and speed, and what follows from them against the user aircraft
    /// (distance, relative altitude, clock bearing). The simulator gives no call sign, type or
    /// airline for it.
    /// </summary>
    public class AIAcft : NotifyPropertyChangedBase
    {
        public AIAcft(int slot)
        {
            Slot = slot;
            Name = ATCIdentifier = "Traffic " + slot;
        }

        /// <summary>The simulator's slot for the aircraft (X-Plane's multiplayer plane number).</summary>
        public int Slot { get; }

        public string Name { get; set; }

        public string ATCIdentifier { get; set; }

        public CallSignType Type { get; set; } = CallSignType.None;

        public string AircraftType { get; set; } = "";

        private GeoPoint _position = new GeoPoint();

        public GeoPoint Position
        {
            get => _position;
            private set { _position = value; P2A_NotifyPropertyChanged(value); }
        }

        public GeoPoint Coordinates => Position;

        /// <summary>Feet above sea level.</summary>
        public int Altitude { get; private set; }

        private float _trueHeading;

        public float TrueHeading
        {
            get => _trueHeading;
            private set { if (_trueHeading != value) { _trueHeading = value; P2A_NotifyPropertyChanged(value); } }
        }

        /// <summary>Knots.</summary>
        public float Groundspeed { get; private set; }

        private bool _onGround;

        public bool OnGround
        {
            get => _onGround;
            private set { if (_onGround != value) { _onGround = value; P2A_NotifyPropertyChanged(value); } }
        }

        public bool Airborne => !OnGround;

        /// <summary>Stopped on the ground, as an aircraft holding for the one ahead of it.</summary>
        public bool WaitingForOne => OnGround && Groundspeed < 1;

        /// <summary>The runway AITrafficMgr last found it on, over, on final for or departing from.</summary>
        public Runway _Runway { get; set; }

        public Runway rwyDesOut => _Runway;

        /// <summary>The pilot answered "no joy" (not in sight) to a traffic call about it.</summary>
        public bool NoJoy { get; set; }

        /// <summary>In the air, where ATC radar sees it.</summary>
        public bool _RadarContact => Airborne;

        /// <summary>NM from the user aircraft.</summary>
        public double Distance => DataMgr.userAcft?.DistanceTo(Position) ?? 0;

        /// <summary>Feet above or below the user aircraft.</summary>
        public int RelativeAltitude => Math.Abs(Altitude - (DataMgr.userAcft?.AltMSL ?? 0));

        /// <summary>Airborne within the traffic alert range and stacking altitude of the user aircraft.</summary>
        public bool TrafficAlert => Airborne && Distance <= AppSettings.TCASAlertRange && RelativeAltitude <= AppSettings.TrafficAlertStackingAltitude;

        public string ToolTipText => Name + ", " + Altitude.ToString("#,0") + " ft, " + Groundspeed.ToString("0") + " kt";

        /// <summary>Where it is seen from the user aircraft's nose, as a clock hour ("12:00" ahead, "3:00" right).</summary>
        public string ClockBearingFromUserAcft()
        {
            var user = DataMgr.userAcft;
            double relative = user == null ? 0 : Geo.Normalize360(Geo.Bearing(user.Position, Position) - user.TrueHeading);
            int hour = (int)Math.Round(relative / 30) % 12;
            return (hour == 0 ? 12 : hour) + ":00";
        }

        internal void Update(GeoPoint position, int altitude, float trueHeading, float groundspeed, bool onGround)
        {
            Position = position;
            Altitude = altitude;
            TrueHeading = trueHeading;
            Groundspeed = groundspeed;
            OnGround = onGround;
        }
    }
}
