using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>One row of the Gates table: a parking spot (gate, ramp, tie-down) of an airport.</summary>
    [Table("Gates")]
    public partial class Gate
    {
        private GeoPoint pos;

        [Column, PrimaryKey, Identity]
        public long Id { get; set; }

        [Column, Nullable]
        public string Name { get; set; }

        [Column, Nullable]
        public long? type { get; set; }

        [Column("Airport_Id"), NotNull]
        public long AirportId { get; set; }

        [Column("Position_Latitude"), Nullable]
        public double? PositionLatitude { get; set; }

        [Column("Position_Longitude"), Nullable]
        public double? PositionLongitude { get; set; }

        [Column, Nullable]
        public double? Heading { get; set; }

        [Column, Nullable]
        public double? Radius { get; set; }

        /// <summary>Airline codes served at the gate, comma separated.</summary>
        [Column, Nullable]
        public string Airlines { get; set; }

        [Column, Nullable]
        public bool? UserModified { get; set; }

        public ParkingAreaType Type
        {
            get => (ParkingAreaType)(type ?? 0);
            set => type = (long)value;
        }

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

        public string GateName { get => Name ?? ""; set => Name = value; }

        /// <summary>The name as spoken ("RAMP_GA_3" is "Ramp Ga 3").</summary>
        public string SpokenGateName => (Name ?? "").Replace('_', ' ').ToCamelcase();

        /// <summary>Same name whatever its spacing and case.</summary>
        public string HashableName => (Name ?? "").Replace(" ", "").Replace("_", "").ToUpperInvariant();

        public bool IsGate => Type == ParkingAreaType.Gate_Heavy || Type == ParkingAreaType.Gate_Medium || Type == ParkingAreaType.Gate_Small;

        /// <summary>The number at the end of a ramp spot's name ("RAMP_GA_3" is 3), -1 when none.</summary>
        public int SplitRampNumber
        {
            get
            {
                var m = System.Text.RegularExpressions.Regex.Match(Name ?? "", @"(\d+)$");
                return m.Success && int.TryParse(m.Value, out int n) ? n : -1;
            }
        }

        /// <summary>How many aircraft have been given the spot (the least used is chosen first).</summary>
        public int Load { get; set; }

        public List<string> AirlineCodes => (Airlines ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();

        public IEnumerable<string> AssignedAirlines => AirlineCodes;

        public IEnumerable<Airline> AssignedAirlinesList => DataMgr.Airlines.Where(a => AirlineCodes.Contains(a.Code));

        public Airport OwnerAirport => DataMgr.GetAirport(AirportId);

        public override string ToString() => Name;
    }
}
