/*
 * Maps an AirwaySegments row to an entity that joins two navigation fixes within an airway. The
 * airway and both fixes are found lazily in DataMgr by their foreign-key Ids and cached in private
 * fields. The center, the distance and the two-fix list are derived from those fixes on first use
 * and cached as well. Type and Direction expose the raw Int64 columns type and direction as enums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using LinqToDB.Mapping;
using P2ADataLinq.Data;

namespace P2ADataLinq.DataModel
{
    [Table("AirwaySegments")]
    public partial class AirwaySegment
    {
        private Airway _airway;
        private GeoPoint _center;
        private double _distanceNm;
        private NavFix _navFix1;
        private NavFix _navFix2;
        private List<NavFix> _fixes;

        public AirwaySegment()
        {
            
        }

        /// <summary>
        /// FirstOrDefault yields null when no airway matches. A null result is not cached, so each
        /// read queries again.
        /// </summary>
        public Airway Airway => _airway ?? (_airway = DataMgr.Airways.Where(a => a.Id == AirwayId).FirstOrDefault());

        public P2AEnums.AirwayType Type
        {
            // Reading requires the type column to be non-null, because casting a null Int64? to an
            // enum throws InvalidOperationException.
            get => (P2AEnums.AirwayType) type;
            set => type = (Int64) value;
        }

        public P2AEnums.AirwaySegmentDirection Direction
        {
            get => (P2AEnums.AirwaySegmentDirection) direction;
            set => direction = (Int64) value;
        }

        /// <summary>
        /// Both NavFix1 and NavFix2 must resolve before the first read.
        /// </summary>
        public GeoPoint Center =>
            _center ?? (_center = Geo.Center(NavFix1.Position, NavFix2.Position));

        public double DistanceNM
        {
            get
            {
                // 0.0 means "not yet computed", so a real zero-length segment, or a set to 0,
                // recomputes the distance on every read.
                if (_distanceNm == 0.0) _distanceNm = NavFix1.Position.DistanceTo(NavFix2.Position);
                return _distanceNm;
            }
            set => _distanceNm = value;
        }

        /// <summary>
        /// Both fixes are compared in order, so A→B does not match B→A. The result is always false
        /// until DataMgr.AirwaysLoaded is set.
        /// </summary>
        public bool Matches(AirwaySegment seg)
        {
            if (DataMgr.AirwaysLoaded)
            {
                return seg.NavFix1.Identifier == NavFix1.Identifier && seg.NavFix2.Identifier == NavFix2.Identifier;
            }

            return false;
        }

        public NavFix NavFix1 => _navFix1 ?? (_navFix1 = DataMgr.NavFixes.Where(nf => nf.Id == NavFix1Id).FirstOrDefault()); 

        public NavFix NavFix2 => _navFix2 ?? (_navFix2 = DataMgr.NavFixes.Where(nf => nf.Id == NavFix2Id).FirstOrDefault()); 

        /// <summary>
        /// The list is built once and holds NavFix1 then NavFix2. An entry is null if its lookup
        /// failed.
        /// </summary>
        public List<NavFix> NavFixes => _fixes ?? (_fixes =
            new List<NavFix>()
            {
                NavFix1, NavFix2
            });

        [PrimaryKey, Column, Identity]
        public Int64 Id { get; set; }

        [Column, Nullable]
        public Int64? TopAltitudeFt { get; set; }

        [Column, Nullable]
        public Int64? BottomAltitudeFt { get; set; }

        [Column, Nullable]
        public Int64? type { get; set; }

        [Column, Nullable]
        public Boolean? UserModified { get; set; }

        [Column, Nullable]
        public String Fix1Identifier { get; set; }

        [Column, Nullable]
        public String Fix2Identifier { get; set; }

        [Column("Airway_Id"), Nullable]
        public Int64? AirwayId { get; set; }

        [Column("NavFix1_Id"), Nullable]
        public Int64? NavFix1Id { get; set; }

        [Column("NavFix2_Id"), Nullable]
        public Int64? NavFix2Id { get; set; }

        /// <summary>
        /// Center and DistanceNM use the positions of the NavFix objects, not these stored
        /// coordinate columns.
        /// </summary>
        [Column("Fix1_Latitude"), Nullable]
        public Double? Fix1Latitude { get; set; }

        [Column("Fix1_Longitude"), Nullable]
        public Double? Fix1Longitude { get; set; }

        [Column("Fix2_Latitude"), Nullable]
        public Double? Fix2Latitude { get; set; }

        [Column("Fix2_Longitude"), Nullable]
        public Double? Fix2Longitude { get; set; }

        [Column, Nullable]
        public Int64? direction { get; set; }

        [Association(ThisKey = "AirwayId", OtherKey = "Id", CanBeNull = true)]
        public Airway airway { get; set; } 

        [Association(ThisKey = "NavFix1Id", OtherKey = "Id", CanBeNull = true)]
        public NavFix navFix1 { get; set; }

        [Association(ThisKey = "NavFix2Id", OtherKey = "Id", CanBeNull = true)]
        public NavFix navFix2 { get; set; }
    }

}
