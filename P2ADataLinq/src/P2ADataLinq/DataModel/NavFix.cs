using System.Collections.Generic;
using System.Linq;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>One row of the NavFixes table: a named fix (waypoint, or a navaid used as a fix).</summary>
    [Table("NavFixes")]
    public class NavFix
    {
        private GeoPoint pos;

        public NavFix() { }

        /// <summary>An airport as a fix: its ICAO code, name and reference point.</summary>
        public NavFix(Airport apt)
        {
            Identifier = apt.IcaoCode;
            Name = apt.AirportName;
            Position = apt.Position;
            CountryCode = apt.CountryCode;
            IcaoCode = apt.IcaoCode;
            Type = NavFixType.Airport;
        }

        [Column, PrimaryKey, Identity]
        public long Id { get; set; }

        [Column, Nullable]
        public string Identifier { get; set; }

        [Column, Nullable]
        public string Name { get; set; }

        [Column("Position_Latitude"), Nullable]
        public double? PositionLatitude { get; set; }

        [Column("Position_Longitude"), Nullable]
        public double? PositionLongitude { get; set; }

        [Column, Nullable]
        public long? type { get; set; }

        [Column, Nullable]
        public string CountryCode { get; set; }

        [Column, Nullable]
        public double? MagVar { get; set; }

        [Column("Airport_ICAO"), Nullable]
        public string IcaoCode { get; set; }

        [Column, Nullable]
        public bool? UserModified { get; set; }

        public NavFixType Type
        {
            get => (NavFixType)(type ?? 0);
            set => type = (long)value;
        }

        /// <summary>Cached from the position columns; setting it sets them.</summary>
        public GeoPoint Position
        {
            get => pos ?? (pos = new GeoPoint(PositionLatitude ?? 0, PositionLongitude ?? 0));
            set
            {
                pos = value;
                PositionLatitude = value?.Latitude;
                PositionLongitude = value?.Longitude;
            }
        }

        public double Latitude => Position.Latitude;

        public double Longitude => Position.Longitude;

        public string Ident => Identifier;

        public string FixId => Identifier;

        public string FixIata => Identifier;

        public string Country => CountryCode;

        public GeoPoint Pos => Position;

        public string WaypointName => Name;

        /// <summary>Where the fix came from (the procedure or simulator data that added it), "" for the database's.</summary>
        public string Source { get; set; } = "";

        /// <summary>Within offNM of the path from p1 to p2 (and, with betweenEnds, abeam it).</summary>
        public bool onPath(GeoPoint p1, GeoPoint p2, double offNM, bool betweenEnds) =>
            (!betweenEnds || Geo.PositionAbeamTrack(Position, p1, p2, 0)) && System.Math.Abs(Geo.GetDistanceOffCourseNM(p1, p2, Position)) <= offNM;

        /// <summary>The airway segments that start or end at the fix.</summary>
        public List<AirwaySegment> AirwaySegments =>
            (DataMgr.AirwaySegments ?? new List<AirwaySegment>()).Where(s => s.NavFix1Id == Id || s.NavFix2Id == Id).ToList();

        public override string ToString() => Identifier;
    }
}
