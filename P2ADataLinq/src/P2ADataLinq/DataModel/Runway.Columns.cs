using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>
    /// One runway end of the Runways table ("09L"): its threshold, true heading, size and use.
    /// The opposite end is another row of the same airport. Wind figures use the airport's
    /// current surface wind (Airport.WindDirection/WindSpeedKts).
    /// </summary>
    [Table("Runways")]
    public partial class Runway
    {
        private Airport _apt;

        #region Columns

        [Column, PrimaryKey, Identity]
        public long Id { get; set; }

        [Column, Nullable]
        public string Name { get; set; }

        [Column("Airport_Id"), NotNull]
        public long AirportId { get; set; }

        [Column("Airport_ICAO"), Nullable]
        public string AptIcao { get; set; }

        /// <summary>True heading of the runway end.</summary>
        [Column, Nullable]
        public double? Heading { get; set; }

        /// <summary>Length and width in feet.</summary>
        [Column, Nullable]
        public double? Length { get; set; }

        [Column, Nullable]
        public double? Width { get; set; }

        [Column, Nullable]
        public double? Elevation { get; set; }

        [Column("Position_Latitude"), Nullable]
        public double? PositionLatitude { get; set; }

        [Column("Position_Longitude"), Nullable]
        public double? PositionLongitude { get; set; }

        [Column("Surface"), Nullable]
        public long? surfaceType { get; set; }

        /// <summary>RunwayUsage flags (takeoff, landing).</summary>
        [Column, Nullable]
        public long? AllowedUsage { get; set; }

        [Column, Nullable]
        public bool? IsClosed { get; set; }

        /// <summary>Traffic pattern altitude, feet MSL.</summary>
        [Column, Nullable]
        public double? PatternAltitude { get; set; }

        /// <summary>Right-hand traffic pattern when true.</summary>
        [Column, Nullable]
        public bool? RightPattern { get; set; }

        /// <summary>The end to use when there is no wind.</summary>
        [Column, Nullable]
        public bool? PreferredNoWind { get; set; }

        /// <summary>Names of the two ends of the strip ("09L", "27R").</summary>
        [Column, Nullable]
        public string End1 { get; set; }

        [Column, Nullable]
        public string End2 { get; set; }

        [Column, Nullable]
        public bool? UserModified { get; set; }

        #endregion

        [Flags]
        public enum RunwayUsage
        {
            NONE = 0,
            TAKEOFF = 1,
            LANDING = 2,
        }

        #region Names

        public string RwyName => Name;

        public string RunwayName => Name;

        public string _Name => Name;

        public string AirportIcao { get => AptIcao; set => AptIcao = value; }

        public string arpt_Icao { get => AptIcao; set => AptIcao = value; }

        /// <summary>The number part of the name ("09" of "09L").</summary>
        public string RunwayNumber => Regex.Match(Name ?? "", @"\d+").Value;

        /// <summary>The number without a leading zero ("9" of "09L").</summary>
        public string RunwayNumber_ => RunwayNumber.TrimStart('0');

        public string RwyNumber => RunwayNumber;

        private int RwyNum => int.TryParse(RunwayNumber, out int n) ? n : 0;

        /// <summary>The designator letter ("L", "R", "C" or "").</summary>
        public string RwyDesignator => Regex.Match(Name ?? "", @"[LRC]$").Value;

        public RunwayDesignation Designation
        {
            get
            {
                if (string.IsNullOrEmpty(Name)) return RunwayDesignation.None;
                switch (RwyDesignator)
                {
                    case "L": return RunwayDesignation.Left;
                    case "R": return RunwayDesignation.Right;
                    case "C": return RunwayDesignation.Center;
                    default: return RunwayDesignation.Normal;
                }
            }
        }

        /// <summary>A name to speak instead of the usual one (e.g. a water lane); empty when none.</summary>
        public string PhraseName { get; set; } = "";

        /// <summary>The name as ATC says it: "two seven left", "one niner".</summary>
        public string SpokenName
        {
            get
            {
                if (!string.IsNullOrEmpty(PhraseName)) return PhraseName;
                string[] digits = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "niner" };
                var words = RunwayNumber.Select(c => digits[c - '0']).ToList();
                switch (RwyDesignator)
                {
                    case "L": words.Add("left"); break;
                    case "R": words.Add("right"); break;
                    case "C": words.Add("center"); break;
                }
                return string.Join(" ", words);
            }
        }

        /// <summary>The name of the other end of the strip, with this name's "RW" prefix ("RW27R" for "RW09L", "27R" for "09L").</summary>
        public string OppositeName
        {
            get
            {
                if (RwyNum == 0) return "";
                int n = (RwyNum + 17) % 36 + 1;
                string d = RwyDesignator == "L" ? "R" : RwyDesignator == "R" ? "L" : RwyDesignator;
                return (Name.StartsWith("RW") ? "RW" : "") + n.ToString("00") + d;
            }
        }

        public ATCInfo ToATCInfo() => new ATCInfo("Runway", Name, ATCInfoType.Runway);

        public override string ToString() => Name;

        #endregion

        #region Airport, place and size

        /// <summary>The airport (an association, so queries can load it with the runways).</summary>
        [Association(ThisKey = nameof(AirportId), OtherKey = nameof(DataModel.Airport.Id), CanBeNull = true)]
        public Airport Airport { get => _Airport; set => _apt = value; }

        public Airport airport => _Airport;

        public Airport _Airport
        {
            get => _apt ?? (_apt = AirportId > 0 ? DataMgr.GetAirport(AirportId) : (!string.IsNullOrEmpty(AptIcao) ? DataMgr.GetAirport(AptIcao) : null));
            set => _apt = value;
        }

        /// <summary>Read from the base (not the state) database.</summary>
        public bool IsFromBaseDB { get; set; }

        public double TrueHeading => Heading ?? 0;

        /// <summary>Magnetic heading of the runway end.</summary>
        public int RwyHeading => (int)Math.Round(Geo.Normalize360(TrueHeading - (_Airport?.MagVariation ?? 0))) % 360;

        /// <summary>The threshold.</summary>
        public GeoPoint Position
        {
            get => new GeoPoint(PositionLatitude ?? 0, PositionLongitude ?? 0);
            set
            {
                PositionLatitude = value?.Latitude;
                PositionLongitude = value?.Longitude;
            }
        }

        public Runway OppositeRunway => _Airport?._Runways?.FirstOrDefault(r => r != this && r.Name == OppositeName);

        /// <summary>The far end (the opposite threshold, or the length along the heading).</summary>
        public GeoPoint EndPosition => OppositeRunway?.Position ?? Geo.GetLatLonOfRadialDistanceNM(Position, TrueHeading, LengthNM);

        public GeoPoint MidPosition => Geo.GetMidPoint(Position, EndPosition);

        /// <summary>Where a departure lines up: the threshold.</summary>
        public GeoPoint TakeoffPosition => Position;

        public double LengthNM => (Length ?? 0) / 6076.12;

        /// <summary>Length available for takeoff, feet.</summary>
        public double DistAvailTO => Length ?? 0;

        public double GetUsableLength() => DistAvailTO;

        public double PathWidth => Width ?? 0;

        public surfaceType RwySurfaceType
        {
            get => (surfaceType)(surfaceType ?? (long)P2AEnums.surfaceType.Unknown);
            set => surfaceType = (long)value;
        }

        public bool IsLandplaneRunway => RwySurfaceType != P2AEnums.surfaceType.Water;

        public bool IsHeavyRwy => DistAvailTO >= 8000;

        public bool Takeoff
        {
            get => ((AllowedUsage ?? (long)(RunwayUsage.TAKEOFF | RunwayUsage.LANDING)) & (long)RunwayUsage.TAKEOFF) != 0;
            set => AllowedUsage = value ? (AllowedUsage ?? 3) | (long)RunwayUsage.TAKEOFF : (AllowedUsage ?? 3) & ~(long)RunwayUsage.TAKEOFF;
        }

        public bool Landing
        {
            get => ((AllowedUsage ?? (long)(RunwayUsage.TAKEOFF | RunwayUsage.LANDING)) & (long)RunwayUsage.LANDING) != 0;
            set => AllowedUsage = value ? (AllowedUsage ?? 3) | (long)RunwayUsage.LANDING : (AllowedUsage ?? 3) & ~(long)RunwayUsage.LANDING;
        }

        public bool IsActive => IsClosed != true;

        /// <summary>An open end used for landings.</summary>
        public bool IsPrimary => IsActive && Landing;

        /// <summary>Traffic pattern: "left" or "right".</summary>
        public string PatternDir
        {
            get => RightPattern == true ? "right" : "left";
            set => RightPattern = (value ?? "").Trim().StartsWith("r", StringComparison.OrdinalIgnoreCase);
        }

        public string PatternDirection => PatternDir;

        /// <summary>Pattern altitude, feet MSL (field elevation + 1000 when not set).</summary>
        public int PatternAltFt => (int)(PatternAltitude ?? ((Elevation ?? _Airport?.Elevation ?? 0) + 1000));

        public string PatternAltStr => PatternAltFt.ToString("#,##0", CultureInfo.InvariantCulture);

        #endregion

        #region Wind

        private double WindAngle => Geo.Deg2Rad((_Airport?.WindDirection ?? 0) - TrueHeading);

        private double WindSpeed => _Airport?.WindSpeedKts ?? 0;

        /// <summary>Wind along the runway from behind, knots (negative is a headwind).</summary>
        public double TailwindFactor => -WindSpeed * Math.Cos(WindAngle);

        public double AbsTailwindFactor => Math.Abs(TailwindFactor);

        /// <summary>Crosswind from the left, knots (negative is from the right).</summary>
        public double LeftCrosswindFactor => -WindSpeed * Math.Sin(WindAngle);

        public double AbsCrosswindFactor => Math.Abs(LeftCrosswindFactor);

        /// <summary>Tailwind component (0 with a headwind).</summary>
        public double MaxTailwind => Math.Max(0, TailwindFactor);

        /// <summary>Tailwind component, signed: the most negative is the best runway for the wind.</summary>
        public double MaxWind => TailwindFactor;

        public double Crosswind(object windSource) => AbsCrosswindFactor;

        public bool IsTailwind => TailwindFactor > (AircraftProfileMgr.CurrentAcftProfile?.MaxTailWind ?? 5);

        public bool IsCrosswind => AbsCrosswindFactor > (AircraftProfileMgr.CurrentAcftProfile?.MaxCrossWind ?? 15);

        /// <summary>Open, long enough for the aircraft profile's takeoffs, and within its wind limits.</summary>
        public bool IsGood() => IsActive && DistAvailTO >= (AircraftProfileMgr.CurrentAcftProfile?.MinTakeoffRunwayLength ?? 0) && !IsTailwind && !IsCrosswind;

        public RunwayState RwyState => !IsActive ? RunwayState.Closed : (IsTailwind || IsCrosswind) ? RunwayState.Limited : RunwayState.Open;

        /// <summary>Aircraft performance rating: every runway serves all aircraft.</summary>
        public ACFTPRF PrfProfile => ACFTPRF.All;

        /// <summary>Length class in thousands of feet, and the rank it gives (longest first).</summary>
        public int PerformanceGroup => (int)(DistAvailTO / 1000);

        public int PerformanceRanking => -PerformanceGroup;

        #endregion

        #region Geometry

        /// <summary>Signed distance (NM) of a position from the extended centerline (positive right).</summary>
        public double DistanceOffCenterlineNM(GeoPoint p) => Geo.GetDistanceOffCourseNM(Position, EndPosition, p);

        public double DistanceOffCenterlineFeet(GeoPoint p) => Math.Abs(DistanceOffCenterlineNM(p)) * 6076.12;

        /// <summary>Distance (NM) from the nearer long edge of the runway (negative inside it).</summary>
        public double DistanceFromRunwayEdgeNM(GeoPoint p) => Math.Abs(DistanceOffCenterlineNM(p)) - PathWidth / 2 / 6076.12;

        /// <summary>On the paved strip: between the thresholds and within half its width of the centerline.</summary>
        public bool PositionOverRunway(GeoPoint p)
        {
            double along = NavMath.AlongTrackDistance(Position, EndPosition, p);
            return along >= 0 && along <= LengthNM && DistanceFromRunwayEdgeNM(p) <= 0;
        }

        /// <summary>Within 0.1 NM of the strip.</summary>
        public bool PositionNearRunway(GeoPoint p) => LegHelperDistance(p) <= 0.1;

        /// <summary>Within 0.2 NM of either threshold.</summary>
        public bool PositionNearRunwayEnd(GeoPoint p) => Geo.DistanceNM(Position, p) <= 0.2 || Geo.DistanceNM(EndPosition, p) <= 0.2;

        private double LegHelperDistance(GeoPoint p) => Data.FltPlan.LegHelper.DistanceToSegmentNm(Position, EndPosition, p);

        #endregion

        #region User-defined runways file

        /// <summary>One line of the user runways file: ICAO|Name|Heading|Length|Width|Elevation|Lat|Lon|Surface|Usage|PatternAltitude|RightPattern|PreferredNoWind|Closed.</summary>
        public string Write() => string.Join("|", new object[] { AptIcao, Name, Heading, Length, Width, Elevation, PositionLatitude, PositionLongitude,
            surfaceType, AllowedUsage, PatternAltitude, RightPattern, PreferredNoWind, IsClosed }.Select(o => Convert.ToString(o, CultureInfo.InvariantCulture))) + Environment.NewLine;

        public static Runway Parse(string line)
        {
            var f = (line ?? "").Split('|');
            string F(int i) => i < f.Length ? f[i].Trim() : "";
            double? D(int i) => double.TryParse(F(i), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : (double?)null;
            long? L(int i) => long.TryParse(F(i), out long l) ? l : (long?)null;
            bool? B(int i) => bool.TryParse(F(i), out bool b) ? b : (bool?)null;
            var r = new Runway
            {
                AptIcao = F(0), Name = F(1), Heading = D(2), Length = D(3), Width = D(4), Elevation = D(5),
                PositionLatitude = D(6), PositionLongitude = D(7), surfaceType = L(8), AllowedUsage = L(9),
                PatternAltitude = D(10), RightPattern = B(11), PreferredNoWind = B(12), IsClosed = B(13), UserModified = true,
            };
            r.End1 = r.Name;
            r.End2 = r.OppositeName;
            return r;
        }

        #endregion
    }
}
