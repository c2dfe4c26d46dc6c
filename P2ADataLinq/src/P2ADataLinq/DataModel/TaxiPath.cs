/*
 * Represents one taxi path row, mapped by LinqToDB to the TaxiPaths table, together with its owner
 * airport and its taxi points. It also derives values such as length, midpoint, spoken name and
 * runway name. Constructors build a path from another path plus a point list, or from two
 * serializable forms, and resolve the owner airport through DataMgr. Derived values are cached in
 * private fields, computed on first read, and InsertTaxiPoint resets the length, midpoint and
 * runway caches after it changes the points. Geometry methods treat the first two taxi points as
 * the path's ends and use Geo for distances and courses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    [LinqToDB.Mapping.Table("TaxiPaths")]
    public partial class TaxiPath
    {
        /// <summary>
        /// Only stored and returned through Score; nothing in this class computes it.
        /// </summary>
        private double _score;
        private Airport _airport;
        /// <summary>
        /// The TaxiPoints getter fills this from the link rows whenever it is null or empty, so an
        /// empty list is looked up again on every read.
        /// </summary>
        private List<TaxiPoint> _taxiPoints;
        private string _spokenName;
        
        /// <summary>
        /// Null or empty means not yet resolved; InsertTaxiPoint resets it to null so RwyName runs
        /// again.
        /// </summary>
        private string _rwyName;
        /// <summary>
        /// Zero means not computed, so a path whose two points share one position is measured again
        /// on every read.
        /// </summary>
        private double _lengthNM = 0;
        private GeoPoint _midPoint = null;

        public TaxiPath()
        {
            
        }

        /// <summary>
        /// Copies the attributes of Pth but sets Id to 0 and takes the given points. The points go
        /// into a new list, so later changes to taxiPts do not alter this path, though the
        /// TaxiPoint objects are shared.
        /// </summary>
        public TaxiPath(TaxiPath Pth, List<TaxiPoint> taxiPts)
        {
            Id = 0;
            AirportId = Pth.AirportId;
            // Reading OwnerAirport already tries DataMgr.GetBaseAirport; DataMgr.GetAirport is
            // tried only when that yields null and AirportId is positive.
            if (OwnerAirport == null && AirportId > 0)
            {
                _airport = DataMgr.GetAirport(AirportId);
            }
            type = Pth.type;
            SurfaceType = Pth.SurfaceType;
            Width = Pth.Width;
            WeightLimit = Pth.WeightLimit;
            Name = Pth.Name;
            UserModified = Pth.UserModified;
            _taxiPoints = new List<TaxiPoint>();
            _taxiPoints.AddRange(taxiPts);
        }

        /// <summary>
        /// Keeps the serialized Id and turns each serialized point into a new TaxiPoint.
        /// </summary>
        public TaxiPath(SerializableTaxiPath Pth)
        {
            Id = Pth.Id;
            AirportId = Pth.Airport_Id;
            if (OwnerAirport == null && AirportId > 0)
            {
                _airport = DataMgr.GetAirport(AirportId);
            }
            type = (int) Pth.Type;
            SurfaceType = (int) Pth.SurfaceType;
            Width = Pth.Width;
            WeightLimit = Pth.WeightLimit;
            Name = Pth.Name;
            UserModified = Pth.UserModified;
            _taxiPoints = new List<TaxiPoint>();
            foreach (SerializableTaxiPt pt in Pth.TaxiPts)
            {
                TaxiPoint npt = new TaxiPoint(pt);
                _taxiPoints.Add(npt);
            }
        }
        /// <summary>
        /// Builds a path with Id 0, using 254 for a missing surface type, 50 for width and 50000
        /// for weight limit. Pth.Type must have a value, because .Value on an empty nullable
        /// throws.
        /// </summary>
        public TaxiPath(SerializablePath Pth)
        {
            Id = 0;
            AirportId = Pth.Airport_Id;
            if (OwnerAirport == null && AirportId > 0)
            {
                _airport = DataMgr.GetAirport(AirportId);
            }
            type = (int) Pth.Type.Value;
            SurfaceType = !Pth.SurfaceType.HasValue ? 254 : (int) Pth.SurfaceType.GetValueOrDefault();
            Width = !Pth.Width.HasValue ? 50 : Pth.Width;
            WeightLimit = !Pth.WeightLimit.HasValue ? 50000 : Pth.WeightLimit;
            Name = Pth.Name;
            UserModified = Pth.UserModified;
            // Points are added through the TaxiPoints getter because _taxiPoints is not set here,
            // so the getter first creates the list through its empty-cache lookup.
            foreach (SerializableTaxiPt pt in Pth.TaxiPts)
            {
                TaxiPoint npt = new TaxiPoint(pt);
                TaxiPoints.Add(npt);
            }
        }

        public double Score
        {
            get => _score;
            set => _score = value;
        }

        /// <summary>
        /// A null type reads as Taxi; the setter stores the enum's numeric value.
        /// </summary>
        public P2AEnums.TaxiPathType PathType
        {
            get => type.HasValue ? (P2AEnums.TaxiPathType) type.Value : P2AEnums.TaxiPathType.Taxi;
            set => type = (long) value;
        }

        /// <summary>
        /// Lists every other path that shares one of this path's points. No duplicates are removed,
        /// so a path touching both ends appears twice.
        /// </summary>
        public List<TaxiPath> AdjacentPaths
        {
            get { return TaxiPoints.SelectMany(x => x.TaxiPaths, (x, pth) => new {x, pth}).Where(A => A.pth != null && !A.pth.Equals(this)).Select(A => A.pth).ToList(); }
        }

        /// <summary>
        /// Reading this while SurfaceType is null writes 4 into the mapped SurfaceType column
        /// value.
        /// </summary>
        public P2AEnums.surfaceType SurfaceTyp
        {
            get
            {
                if (!SurfaceType.HasValue)
                {
                    SurfaceType = 4;
                }

                return (P2AEnums.surfaceType) SurfaceType.GetValueOrDefault();
            }
            set => SurfaceType = (long) value;
        }

        public long? SurfaceTypeLong => SurfaceType;

        /// <summary>
        /// If GetBaseAirport returns null, nothing is cached and the lookup repeats on the next
        /// read.
        /// </summary>
        public Airport OwnerAirport
        {
            get
            {
                if (_airport == null)
                {
                    _airport = DataMgr.GetBaseAirport(AirportId);
                }

                return _airport;
            }
        }

        /// <summary>
        /// Checks the first point, then the second, against the four hold-short kinds and returns
        /// null if neither matches. The path needs at least two points, or the index throws.
        /// </summary>
        public TaxiPoint HoldPoint
        {
            get
            {
                if (new[] {P2AEnums.TaxiPointType.Hold_Short, P2AEnums.TaxiPointType.ILS_Hold_Short, P2AEnums.TaxiPointType.Hold_Short_No_Draw, P2AEnums.TaxiPointType.ILS_Hold_Short_No_Draw}.Contains(TaxiPoints[0].PtType))
                {
                    return TaxiPoints[0];
                }

                if (new[] {P2AEnums.TaxiPointType.Hold_Short, P2AEnums.TaxiPointType.ILS_Hold_Short, P2AEnums.TaxiPointType.Hold_Short_No_Draw, P2AEnums.TaxiPointType.ILS_Hold_Short_No_Draw}.Contains(TaxiPoints[1].PtType))
                {
                    return TaxiPoints[1];
                }

                return null;
            }
        }

        /// <summary>
        /// The returned path copies the airport, name, type, runway name, surface, weight limit and
        /// width. It does not copy Id, Score, NameIndex or UserModified.
        /// </summary>
        public TaxiPath InsertTaxiPoint(TaxiPoint point)
        {
            TaxiPath newPth = new TaxiPath();
            newPth.AirportId = AirportId;
            newPth._airport = _airport;
            newPth.Name = Name;
            newPth.PathType = PathType;
            newPth.airport = _airport;
            newPth.RwyName = RwyName;
            newPth.SurfaceType = SurfaceType;
            newPth.WeightLimit = WeightLimit;
            newPth.Width = Width;
            // Splits this path at point. The new path runs from point to the old second point, and
            // this path now runs from its first point to point. TaxiPoints[1] has to be read
            // before RemoveAt(1) removes it.
            TaxiPoint oldPt = TaxiPoints[1];
            newPth.TaxiPoints.Add(point);
            newPth.TaxiPoints.Add(oldPt);
            TaxiPoints.RemoveAt(1);
            TaxiPoints.Add(point);
            // Clears the caches so length, midpoint and runway name are worked out again for the
            // shortened path.
            _lengthNM = 0;
            _midPoint = null;
            _rwyName = null;
            // Fixes back links so that the old second point lists the new path instead of this
            // one, and the inserted point lists both. The first point still lists only this path,
            // which still ends there.
            oldPt.TaxiPaths.Remove(this);
            oldPt.TaxiPaths.Add(newPth);
            point.TaxiPaths.Add(newPth);
            point.TaxiPaths.Add(this);
            return newPth;
        }

        public TaxiPoint NearestTaxiPoint(GeoPoint Pos)
        {
            // The comparison is strict, so an equal distance returns the second point.
            if (TaxiPoints[0].Position.DistanceTo(Pos) < TaxiPoints[1].Position.DistanceTo(Pos))
            {
                return TaxiPoints[0];
            }

            return TaxiPoints[1];
        }

        public List<TaxiPoint> TaxiPoints
        {
            get
            {
                // Reads the link rows for Id and keeps the owner airport's points whose Id appears
                // among them. The result follows the airport's order, not the link order. Without
                // an owner airport the list stays empty and is looked up again next time.
                if (_taxiPoints == null || _taxiPoints.Count == 0)
                {
                    List<TaxiPathTaxiPoint> n = DataMgr.TaxiPathTaxiPointss(Id);
                    if (OwnerAirport != null)
                    {
                        _taxiPoints = OwnerAirport.TaxiPts.Where(x => n.Any(A => A.TaxiPointsId == x.Id)).Distinct().ToList();
                    }
                    else
                    {
                        _taxiPoints = new List<TaxiPoint>();
                    }
                }

                return _taxiPoints;
            }
        }

        /// <summary>
        /// Replaces every L and R in Name, not only a suffix, so "27L" becomes "27Left".
        /// </summary>
        [XmlIgnore]
        public string SpokenName
        {
            get
            {
                if (string.IsNullOrEmpty(_spokenName))
                {
                    _spokenName = Name.Replace("L", "Left").Replace("R", "Right");
                }

                return _spokenName;
            }
        }
        
        [XmlIgnore]
        public string RwyName
        {
            get
            {
                if (string.IsNullOrEmpty(_rwyName))
                {
                    _rwyName = "";
                    // This case-sensitive test splits on "(RP)" and "Rwy " and keeps the first
                    // piece, upper-cased with "(RP)" and "RW " removed. For example, "Rwy 09"
                    // gives "09".
                    if (Name.Contains("(RP)") || Name.Contains("Rwy "))
                    {
                        string[] rn = Name.Split(new[] {"(RP)", "Rwy "}, StringSplitOptions.RemoveEmptyEntries);
                        _rwyName = rn.First().ToUpper().Replace("(RP)", "", StringComparison.OrdinalIgnoreCase).Replace("RW ", "", StringComparison.OrdinalIgnoreCase).Trim();
                    }
                    else if (Name.ToUpper().Contains(@"(RP)") || Name.ToUpper().Contains(@"RW "))
                    {
                        _rwyName = Name.ToUpper().Replace("(RP)", "", StringComparison.OrdinalIgnoreCase).Replace("RW ", "", StringComparison.OrdinalIgnoreCase).Trim();
                    }
                    else
                    {
                        // The name is kept as is and is not upper-cased.
                        _rwyName = Name;
                    }

                    // When the airport knows this runway and its opposite end, the name switches
                    // to the opposite end if the path's midpoint lies closer to that end's
                    // Position. For example, a path named "09" lying near the 27 end becomes "27".
                    if (!string.IsNullOrEmpty(_rwyName))
                    {
                        if (OwnerAirport != null)
                        {
                            Runway rw = OwnerAirport.GetRunway(_rwyName);
                            if (rw != null)
                            {
                                Runway orw = rw.OppositeRunway;
                                if (orw != null)
                                {
                                    if (MidPoint != null)
                                    {
                                        if (MidPoint.DistanceTo(rw.Position) > MidPoint.DistanceTo(orw.Position))
                                        {
                                            _rwyName = orw.Name.ToUpper().Replace("(RP)", "", StringComparison.OrdinalIgnoreCase).Replace("RW ", "", StringComparison.OrdinalIgnoreCase).Trim();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return _rwyName;
            }
            // A set value is kept until it is null or empty, which makes the next read resolve it
            // again.
            set => _rwyName = value;
        }

        /// <summary>
        /// Measures only from the first point to the second. It stays 0 with fewer than two points
        /// or a missing position, and is tried again on the next read.
        /// </summary>
        public double LengthNM
        {
            get
            {
                if (_lengthNM == 0)
                {
                    if (TaxiPoints.Count > 1)
                    {
                        if (TaxiPoints[0].Position != null)
                        {
                            if (TaxiPoints[1].Position != null)
                            {
                                _lengthNM = TaxiPoints[0].Position.DistanceTo(TaxiPoints[1].Position);
                            }
                        }
                    }
                }

                return _lengthNM;
            }
        }

        public GeoPoint MidPoint
        {
            get
            {
                if (_midPoint == null)
                {
                    // Removes points without latitude or longitude from the path's own point list,
                    // not from a copy. The remaining points are averaged as floats, and an empty
                    // list gives NaN coordinates.
                    TaxiPoints.RemoveAll(x => !x.PositionLatitude.HasValue || !x.PositionLongitude.HasValue);
                    float midLat = TaxiPoints.Sum(x => (float) x.PositionLatitude.Value) / TaxiPoints.Count;
                    float midLon = TaxiPoints.Sum(x => (float) x.PositionLongitude.Value) / TaxiPoints.Count;
                    _midPoint = new GeoPoint(midLat, midLon);
                }

                return _midPoint;
            }
        }

        /// <summary>
        /// Returns the distance to the nearest point of the path, not to the nearest spot on the
        /// segment. Min throws on an empty list.
        /// </summary>
        public double DistanceNM(GeoPoint Pos)
        {
            return TaxiPoints.Min(x => x.Position.DistanceTo(Pos));
        }

        public bool PositionAbeamPath(TaxiPoint Pt1, TaxiPoint Pt2, GeoPoint Pos)
        {
            // Null checks come before the Position reads, so a missing point returns false without
            // throwing.
            if (Pt1 == null || Pt1.Position.IsEmpty || Pt2 == null || Pt2.Position.IsEmpty)
            {
                return false;
            }

            float mv = 0;

            // Uses the airport association, not OwnerAirport, so magnetic variation is 0 when that
            // association is not loaded.
            if (airport != null)
            {
                mv = airport.MagVariation;
            }

            // pathCourse is the course along the path from Pt1 to Pt2. Pos counts as abeam only if the
            // course to Pt1 differs from pathCourse by at least 90 degrees and the course to Pt2 differs
            // from the reverse course by at least 90 degrees. This means Pos lies between the
            // perpendiculars through the two ends.
            double pathCourse = Geo.GetMagneticCourseDegrees(Pt1.Position, Pt2.Position, mv);
            double courseToPt1 = Geo.GetMagneticCourseDegrees(Pos, Pt1.Position, mv);
            double courseToPt2 = Geo.GetMagneticCourseDegrees(Pos, Pt2.Position, mv);
            double turn = Geo.TurnToBearingDegrees((float)courseToPt1, (float) pathCourse);
            if (Math.Abs(turn) < 90)
            {
                return false;
            }

            // Compares against the reverse course; for example, a path course of 270 gives (270 +
            // 180) % 360 = 90.
            turn = Geo.TurnToBearingDegrees((float)courseToPt2, (float) ((pathCourse + 180) % 360));
            return !(Math.Abs(turn) < 90);
        }

        /// <summary>
        /// With fewer than two points this returns float.MaxValue. When Pos is abeam the first two
        /// points, it returns the absolute distance off their centerline. Otherwise it returns the
        /// distance to the nearer of the points.
        /// </summary>
        public double DistanceFromEdge(GeoPoint Pos)
        {
            if (TaxiPoints.Count < 2)
            {
                return float.MaxValue;
            }
            
            if (!PositionAbeamPath(TaxiPoints.ElementAtOrDefault(0), TaxiPoints.ElementAtOrDefault(1), Pos))
            {
                return TaxiPoints.ToList().Select(x => x.Position.DistanceTo(Pos)).Min();
            }

            return Math.Abs(DistanceOffCenterlineNM(TaxiPoints.ElementAtOrDefault(0), TaxiPoints.ElementAtOrDefault(1), Pos));
        }

        public double DistanceOffCenterlineNM(TaxiPoint Pt1, TaxiPoint Pt2, GeoPoint Pos)
        {
            // Only Pos is checked; Pt1 and Pt2 are used unchecked, and the caller takes the
            // absolute value of the result.
            if (Pos == null || Pos.IsEmpty)
            {
                return float.MaxValue;
            }

            return Geo.GetDistanceOffCourseNM(Pt1.Position, Pt2.Position, Pos);
        }

        /// <summary>
        /// Maps Id as the primary key and an identity column.
        /// </summary>
        [LinqToDB.Mapping.PrimaryKeyAttribute, LinqToDB.Mapping.IdentityAttribute, LinqToDB.Mapping.Column]
        public long Id { get; set; }

        [LinqToDB.Mapping.Nullable, LinqToDB.Mapping.Column]
        public long? type { get; set; }

        [LinqToDB.Mapping.Nullable, LinqToDB.Mapping.Column]
        public long? SurfaceType { get; set; }

        [LinqToDB.Mapping.Nullable, LinqToDB.Mapping.Column]
        public double? Width { get; set; }

        [LinqToDB.Mapping.Nullable, LinqToDB.Mapping.Column]
        public double? WeightLimit { get; set; }

        [LinqToDB.Mapping.Nullable, LinqToDB.Mapping.Column]
        public string Name { get; set; }

        [LinqToDB.Mapping.Nullable, LinqToDB.Mapping.Column]
        public short? NameIndex { get; set; }

        [LinqToDB.Mapping.Nullable, LinqToDB.Mapping.Column]
        public bool? UserModified { get; set; }

        [LinqToDB.Mapping.NotNull, LinqToDB.Mapping.Column("Airport_Id")]
        public long AirportId { get; set; }

        /// <summary>
        /// This association is separate from the _airport cache; InsertTaxiPoint sets both on the
        /// new path.
        /// </summary>
        [LinqToDB.Mapping.Association(ThisKey = "AirportId", OtherKey = "Id", CanBeNull = false)]
        public Airport airport { get; set; }

        /// <summary>
        /// The TaxiPoints getter loads link rows through DataMgr and does not read this
        /// association.
        /// </summary>
        [LinqToDB.Mapping.Association(ThisKey = "Id", OtherKey = "TaxiPathsId", CanBeNull = true)]
        public List<TaxiPathTaxiPoint> taxiPathTaxiPoints { get; set; }
    }
}
