/*
 * Maps one row of the TERP_Legs table through LinqToDB and adds convenience members over the raw
 * nullable columns. The column properties hold the stored values as they are, while the wrapper
 * properties turn them into an enum, floats and a GeoPoint. The related SID, STAR, approach,
 * approach transition and fixes are fetched through DataMgr from the foreign key ids. Each is
 * fetched on first read and cached in a private field. Because a cache is only filled while it is
 * null, changing an id or Latitude after the first read does not change what the matching getter
 * returns.
 */
using System;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel {
    [Table("TERP_Legs")]
    public partial class TERPLeg
    {
        /// <summary>
        /// Set either by the positional constructor or lazily by Position, and after that it is
        /// never rebuilt from Latitude and Longitude.
        /// </summary>
        internal GeoPoint _Position;
        private IProcedure _Owner;
        /// <summary>
        /// The next six fields cache the DataMgr lookups made by the getters below; each stays null
        /// until its foreign key id has a value.
        /// </summary>
        private SIDSegment _Sid;
        private STARSegment _Star;
        private Approach _Approach;
        private ApproachTransition _ApproachTransition;
        private NavFix _navFix;
        private NavFix _navAid;

        /// <summary>
        /// Lets the mapper create the object before filling the column properties; nothing is set
        /// here, so Position and the lookups start from the stored columns.
        /// </summary>
        public TERPLeg()
        {
            
        }


        /// <summary>
        /// Builds a leg in memory, storing the enum as its long value in the type column. The point
        /// is kept in _Position, so Position returns it directly and Latitude and Longitude stay
        /// null unless set separately.
        /// </summary>
        public TERPLeg(ARINC424LegType LegType, GeoPoint position)
        {
            this.type = (long)LegType;
            this._Position = position;
        }


        /// <summary>
        /// Casts the stored long back to the enum, reading type.Value, so type must hold a value
        /// before this is read.
        /// </summary>
        public ARINC424LegType Type
        {
            get { return (ARINC424LegType)this.type.Value; }
        }

        /// <summary>
        /// A null column reads as 0, and the stored double is narrowed to float. For example, null
        /// gives 0f and 87.5 gives 87.5f. The setter widens the float back into WPtBearing.
        /// </summary>
        public float WptBearing
        {
            get { return (float) (this.WPtBearing ?? 0); }
            set { WPtBearing = value; }
        }

        /// <summary>
        /// Same pattern as WptBearing: a null WPDistance reads as 0f, and the setter writes back
        /// through WPDistance.
        /// </summary>
        public float WptDistance
        {
            get { return (float) (this.WPDistance ?? 0); }
            set { WPDistance = value; }
        }

        /// <summary>
        /// Built on first read from the stored coordinates. Latitude 51.5 with Longitude -0.1 gives
        /// GeoPoint(51.5, -0.1), and a null Latitude gives GeoPoint(0, 0). The result is then
        /// cached.
        /// </summary>
        public GeoPoint Position
        {
            get
            {
                if (_Position == null)
                {
                    if (this.Latitude != null)
                        this._Position = new GeoPoint(Latitude.Value, Longitude.Value);
                    else
                        _Position = new GeoPoint(0, 0);
                }

                return _Position;
            }
        }

        public IProcedure Owner { get => _Owner; set => _Owner = value; }

        /// <summary>
        /// Looks up the SID by SidId on first use. While SidId is null or DataMgr returns null, the
        /// cache stays empty, so the lookup is tried again on each read.
        /// </summary>
        public SIDSegment SIDSegment
        {
            get
            {
                if (_Sid == null)
                {
                    if (SidId != null)
                    {
                        _Sid = DataMgr.GetSID(SidId.Value);
                    }
                }
                return _Sid;
            }
        }

        /// <summary>
        /// Same lazy lookup as SIDSegment, keyed by StarId through DataMgr.GetSTAR.
        /// </summary>
        public STARSegment STARSegment
        {
            get
            {
                if (_Star == null)
                {
                    if (StarId != null)
                      _Star = DataMgr.GetSTAR(StarId.Value);
                }
                return _Star;
            }
        }

        /// <summary>
        /// Lazy lookup of the final approach by FINALApproachId. Unlike the FINALApproach
        /// association below, it goes through DataMgr rather than being filled by a query.
        /// </summary>
        public Approach FinalApproach
        {
            get
            {
                if (_Approach == null)
                {
                    if (FINALApproachId != null)
                    {
                        _Approach = DataMgr.GetApproach(FINALApproachId.Value);
                    }
                }
                return _Approach;
            }
        }

        /// <summary>
        /// Lazy lookup of the approach transition by APPRTransitionId through
        /// DataMgr.GetApproachTransition.
        /// </summary>
        public ApproachTransition ApproachTransition
        {
            get
            {
                if (_ApproachTransition == null)
                {
                    if (APPRTransitionId != null)
                    {
                        _ApproachTransition = DataMgr.GetApproachTransition(APPRTransitionId.Value);
                    }
                }
                return _ApproachTransition;
            }
        }

        /// <summary>
        /// Resolves the fix the leg is built on from NavFixId.
        /// </summary>
        public NavFix NavFix
        {
            get
            {
                if (_navFix == null)
                {
                    if (this.NavFixId != null)
                        _navFix = DataMgr.GetNavFix(this.NavFixId.Value);
                }
                return _navFix;
            }
        }

        /// <summary>
        /// Uses the same GetNavFix lookup as NavFix but keyed by NavaidNavFixId, so both fixes come
        /// from one source and are cached separately.
        /// </summary>
        public NavFix NavAid
        {
            get
            {
                if (_navAid == null)
                {
                    if (this.NavaidNavFixId != null)
                        _navAid = DataMgr.GetNavFix(this.NavaidNavFixId.Value);
                }
                return _navAid;
            }
        }

        /// <summary>
        /// Identity primary key, so the database assigns the value on insert.
        /// </summary>
        /// <summary>Where the leg came from (the procedure or simulator data), "" for the database's.</summary>
        public string Source { get; set; } = "";

        /// <summary>The fix the leg ends at.</summary>
        public string FixIdentifier => Identifier;

        /// <summary>The kind of procedure the leg belongs to: "SID", "STAR", "APPR" (transition or final) or "".</summary>
        public string Header => SidId != null ? "SID" : StarId != null ? "STAR" : FINALApproachId != null || APPRTransitionId != null ? "APPR" : "";

        /// <summary>
        /// The database assigns Id on insert because it is the identity column.
        /// </summary>
        [Column("Id", IsIdentity = true, IsPrimaryKey = true)]        public long Id { get; set; }
        /// <summary>
        /// Raw long form of ARINC424LegType, read and cast by Type.
        /// </summary>
        [Nullable, Column("type")]                                  public long? type { get; set; }
        [Nullable, Column("Identifier")]                            public string Identifier { get; set; }
        [Nullable, Column("Latitude")]                              public double? Latitude { get; set; }
        [Nullable, Column("Longitude")]                             public double? Longitude { get; set; }
        [Nullable, Column("NavaidIdentifier")]                      public string NavaidIdentifier { get; set; }
        /// <summary>
        /// Raw stored bearing; WptBearing, which differs only in letter case, is the float wrapper
        /// over it.
        /// </summary>
        [Nullable, Column("WPtBearing")]                            public double? WPtBearing { get; set; }
        [Nullable, Column("WPDistance")]                            public double? WPDistance { get; set; }
        [Nullable, Column("AltitudeConstraint")]                    public long? AltitudeConstraint { get; set; }
        [Nullable, Column("FirstAltitude")]                         public long? FirstAltitude { get; set; }
        [Nullable, Column("SecondAltitude")]                        public long? SecondAltitude { get; set; }
        [Nullable, Column("SpeedConstraint")]                       public long? SpeedConstraint { get; set; }
        [Nullable, Column("FirstSpeed")]                            public long? FirstSpeed { get; set; }
        [Nullable, Column("SecondSpeed")]                           public long? SecondSpeed { get; set; }
        [Nullable, Column("SpecialWaypoint")]                       public long? SpecialWaypoint { get; set; }
        [Nullable, Column("OverFlyWaypoint")]                       public bool? OverFlyWaypoint { get; set; }
        [Nullable, Column("MissedApprFix")]                         public bool? MissedApprFix { get; set; }
        /// <summary>
        /// Stored as the TurnDirection enum; null means no direction is recorded.
        /// </summary>
        [Nullable, Column("TurnDirection")]                         public TurnDirection? TurnDirection { get; set; }
        [Nullable, Column("MagCourse")]                             public double? MagCourse { get; set; }
        [Nullable, Column("DistanceNM")]                            public double? DistanceNM { get; set; }
        [Nullable, Column("SweepAngle")]                            public double? SweepAngle { get; set; }
        [Nullable, Column("DMEDistanceNM")]                         public double? DMEDistanceNM { get; set; }
        [Nullable, Column("StartRadial")]                           public long? StartRadial { get; set; }
        /// <summary>
        /// Id of the arc centre fix, kept as a plain value with no getter or association here.
        /// </summary>
        [Nullable, Column("ArcCenterFix_Id")]                       public long? ArcCenterFixId { get; set; }
        [Nullable, Column("Radius")]                                public double? Radius { get; set; }
        [Nullable, Column("LegDistanceType")]                       public long? LegDistanceType { get; set; }
        /// <summary>
        /// APPRTransitionId, StarId, FINALApproachId and SidId each link the leg to one kind of
        /// procedure. Header checks them in SID, STAR and then approach order.
        /// </summary>
        [Nullable, Column("APPRTransition_Id")]                     public long? APPRTransitionId { get; set; }
        [Nullable, Column("STAR_Id")]                               public long? StarId { get; set; }
        [Nullable, Column("FINALApproach_Id")]                      public long? FINALApproachId { get; set; }
        [Nullable, Column("SID_Id")]                                public long? SidId { get; set; }
        /// <summary>
        /// Key for the NavAid getter, alongside NavaidIdentifier and NavaidType.
        /// </summary>
        [Nullable, Column("NavaidNavFix_Id")]                       public long? NavaidNavFixId { get; set; }
        [Nullable, Column("NavaidType")]                            public long? NavaidType { get; set; }
        /// <summary>
        /// Key for the NavFix getter.
        /// </summary>
        [Nullable, Column("NavFix_Id")]                             public long? NavFixId { get; set; }

        #region Associations

        /// <summary>
        /// FK_TERP_Legs_3_0 (many-to-one)
        /// </summary>
        [Association(ThisKey="APPRTransitionId", OtherKey="Id", CanBeNull=true)]
        public ApproachTransition APPRTransition { get; set; }

        /// <summary>
        /// FK_TERP_Legs_1_0 (many-to-one)
        /// </summary>
        [Association(ThisKey="FINALApproachId", OtherKey="Id", CanBeNull=true)]
        public Approach FINALApproach { get; set; }

        /// <summary>
        /// FK_TERP_Legs_0_0 (many-to-one)
        /// </summary>
        [Association(ThisKey="SidId", OtherKey="Id", CanBeNull=true)]
        public SIDSegment SidSeg { get; set; }

        /// <summary>
        /// FK_TERP_Legs_2_0 (many-to-one)
        /// </summary>
        [Association(ThisKey="StarId", OtherKey="Id", CanBeNull=true)]
        public STARSegment StarSeg { get; set; }

        #endregion
    }
}
