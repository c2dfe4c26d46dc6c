using System;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>ATCController: the names the lookups use, and whether it can be heard from a position.</summary>
    public partial class ATCController
    {
        public ATCCtlrType Type
        {
            get => _Type;
            set => _Type = value;
        }

        public GeoPoint Pos => Position;

        public long AirportId => Airport_Id ?? 0;

        private string _airportICAO;

        /// <summary>ICAO code of the controller's airport (as given for a user-defined controller, else its airport's).</summary>
        public string AirportICAO { get => _airportICAO ?? IcaoCode; set => _airportICAO = value; }

        public GeoPoint CenterPoint => Position;

        /// <summary>The radio the controller is heard on.</summary>
        public ComType ComType { get; set; } = ComType.Any;

        public ATCType ATCType
        {
            get
            {
                switch (_Type)
                {
                    case ATCCtlrType.ATIS: return ATCType.ATIS;
                    case ATCCtlrType.Approach: return ATCType.APP;
                    case ATCCtlrType.Departure: return ATCType.DEP;
                    case ATCCtlrType.Tower: return ATCType.TWR;
                    case ATCCtlrType.CTAF: return ATCType.CTAF;
                    case ATCCtlrType.FSS: return ATCType.FSS;
                    case ATCCtlrType.UNICOM: return ATCType.UNICOM;
                    default: return ATCType.None;
                }
            }
        }

        /// <summary>Stands for a group of controllers sharing a frequency.</summary>
        public bool IsGroup { get; set; }

        /// <summary>Read from the base database for the airspace voice alerts.</summary>
        public bool IsUsedForVoiceAlerts { get; set; }

        public ATCInfo ToATCInfo() => new ATCInfo(TypeName, FrequencyStr, ATCInfoType.Controller);

        public bool IsInRange(GeoPoint pos, double rangeNM) => pos != null && Position != null && Geo.DistanceNM(Position, pos) <= rangeNM;

        /// <summary>
        /// Within range and within radio line of sight of an aircraft (1.23 x the square root of
        /// its height in feet, at least 20 NM); distanceNM is the distance to the controller.
        /// </summary>
        public bool InConnectRange(AircraftProfile profile, UserAcft acft, GeoPoint pos, double rangeNM, string simName, out int distanceNM)
        {
            distanceNM = pos == null || Position == null ? int.MaxValue : (int)Geo.DistanceNM(Position, pos);
            double horizon = Math.Max(20, 1.23 * Math.Sqrt(Math.Max(0, acft?.AGLAltitude ?? 0)));
            return distanceNM <= Math.Min(rangeNM, horizon) || (Airspaces?.Any(a => a.Contains(pos)) ?? false);
        }

        /// <summary>Within offNM of the path from p1 to p2, between its ends.</summary>
        public bool IsAlongPath(GeoPoint p1, GeoPoint p2, double offNM) =>
            Position != null && Geo.PositionAbeamTrack(Position, p1, p2, 0) && Math.Abs(Geo.GetDistanceOffCourseNM(p1, p2, Position)) <= offNM;

        /// <summary>The first airspace the controller serves (its area of coverage).</summary>
        public Airspace Coverage => Airspaces?.FirstOrDefault();
    }
}
