/*
 * Maps a row of the SIDs table to one departure procedure segment and turns its stored legs into
 * waypoints. Airport and Legs load lazily through DataMgr and are cached. Distance, ConnectWpt,
 * FullWpts and NamedWpts call BuildSegmentAsync and block on it when their backing field is still
 * empty. BuildSegmentAsync picks a departure runway and adds runway legs to a copy of Legs. It
 * then passes that copy to ProcedureRoute and tags each waypoint it returns, refilling the cached
 * lists and the distance. Each build swaps in new list instances, so lists read before a rebuild
 * keep their old contents.
 */
using P2ADataLinq.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace P2ADataLinq.DataModel
{
    [LinqToDB.Mapping.Table("SIDs")]
    public class SIDSegment
    {
        #region Public Properties
        /// <summary>
        /// Reading this while SidSegmentType is null throws InvalidOperationException from .Value.
        /// </summary>
        public P2AEnums.SIDSegmentType SegmentType => (P2AEnums.SIDSegmentType)SidSegmentType.Value;
        #endregion

        #region Public Properties
        Airport _Airport;
        /// <summary>
        /// Looked up once by AirportId and cached. While AirportId is not positive, or the lookup
        /// returns null, this stays null and the lookup is retried on the next read.
        /// </summary>
        public Airport Airport
        {
            get
            {
                if (_Airport == null && AirportId > 0)
                {
                    _Airport = Data.DataMgr.GetAirport(AirportId);
                }
                return _Airport;
            }
        }

        List<TERPLeg> _Legs;
        /// <summary>
        /// Fetched once by Id and cached. InsertRwyTERPLeg edits this same list; BuildSegmentAsync
        /// copies it before changing it.
        /// </summary>
        public List<TERPLeg> Legs
        {
            get
            {
                if (_Legs == null)
                {
                    _Legs = DataMgr.GetSIDSegTERPLegs(Id);
                }
                return _Legs;
            }
        }

        /// <summary>
        /// Changes the cached Legs list itself, so later builds start from the added leg. A null
        /// runway inserts a null entry at index 0.
        /// </summary>
        public void InsertRwyTERPLeg(Runway rwy)
        {
            Legs.Insert(0,RwyTERPLeg(rwy));
        }
        /// <summary>
        /// Places an initial-fix leg at the opposite runway's position when there is one, else at
        /// the runway midpoint. Its course is the runway heading and its altitude the field
        /// elevation. The identifier joins the ICAO code, "00" and the runway name: "KABC" and "27"
        /// give "KABC0027". Returns null when no runway is given.
        /// </summary>
        TERPLeg RwyTERPLeg(Runway departureRunway)
        {
            TERPLeg lastLeg = null;
            if (departureRunway != null)
            {
                lastLeg = new TERPLeg(P2AEnums.ARINC424LegType.IF_InitialFix, departureRunway.OppositeRunway != null ? departureRunway.OppositeRunway.Position : departureRunway.MidPosition)
                {
                    Identifier = Airport.IcaoCode  + "00" + departureRunway.Name,
                    FirstAltitude = (long)Airport.Elevation,
                    Owner = null,
                    MagCourse = departureRunway.RwyHeading,


                };
            }

            return lastLeg;
        }

        /// <summary>
        /// Total of the waypoint TrackDistance values, written by BuildSegmentAsync. Zero also
        /// marks Distance as not yet built.
        /// </summary>
        double _SegmentDistance;

        /// <summary>
        /// A zero total triggers a build, which sets the total. Otherwise the total is summed again
        /// from FullWpts on each read, so a segment whose distances sum to zero rebuilds on every
        /// read.
        /// </summary>
        public double Distance
        {
            get
            {
                if (_SegmentDistance == 0)
                {
                    BuildSegmentAsync().GetAwaiter().GetResult();

                }
                else
                {
                    _SegmentDistance = FullWpts.Sum(p => p.TrackDistance);
                }
                return _SegmentDistance;
            }
        }

        Wpt _ConnectWpt;

        /// <summary>
        /// The last named waypoint from the build. If a build yields no named waypoints it stays
        /// null, and each read builds again.
        /// </summary>
        public Wpt ConnectWpt
        {
            get
            {
                if (_ConnectWpt == null)
                {
                    BuildSegmentAsync().GetAwaiter().GetResult();
                }

                return _ConnectWpt;
            }
        }

        List<Wpt> _FullWpts;
        /// <summary>
        /// The setter replaces the list without starting a build; the getter blocks on a build
        /// while the field is null.
        /// </summary>
        public List<Wpt> FullWpts
        {
            get
            {
                if (_FullWpts == null)
                {
                    BuildSegmentAsync().GetAwaiter().GetResult();
                }

                return _FullWpts;
            }
            set
            {
                _FullWpts = value;
            }
        }
        List<Wpt> _NamedWpts;

        /// <summary>
        /// The part of FullWpts with an identifier, no arc segment and a non-empty position.
        /// </summary>
        public List<Wpt> NamedWpts
        {
            get
            {
                if (_NamedWpts == null)
                {

                    BuildSegmentAsync().GetAwaiter().GetResult();
                }
                return _NamedWpts;
            }
            set
            {
                _NamedWpts = value;
            }
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Nothing is awaited, so this runs to the end synchronously; the getters depend on that
        /// when they call GetResult. Exceptions are caught and not rethrown, so lists and totals
        /// keep whatever was filled before the failure.
        /// </summary>
        public async Task BuildSegmentAsync()
        {

            try
            {

                // Set through the setters so the getters do not start another build while these
                // lists fill.
                FullWpts = new List<Wpt>();
                NamedWpts = new List<Wpt>();
                Runway depRwy = null;
                // A transition name that names a runway picks that runway. Otherwise the fallbacks
                // run in order: the airport's IFR departure runway, its active IFR runway, the ATC
                // flight plan's choices, then the GPS flight plan's.
                depRwy = Airport.GetRunway(TransitionName);
                if (depRwy == null)
                {
                    if (Airport != null && Airport.IFRDepartureRunway != null)
                    {
                        depRwy = Airport.IFRDepartureRunway;
                    }
                    else if (Airport != null && Airport.ActiveDepartureRunway(P2AEnums.FltPlanType.IFR) != null)
                    {
                        depRwy = Airport.ActiveDepartureRunway(P2AEnums.FltPlanType.IFR);
                    }
                    else if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DepartureAirport.IFRDepartureRunway != null)
                    {
                        depRwy = DataMgr.ATCFltPlan.DepartureAirport.IFRDepartureRunway;
                    }
                    else if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DepartureRwy != null)
                    {
                        depRwy = DataMgr.ATCFltPlan.DepartureRwy;
                    }
                    else if (DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DepartureAirport.IFRDepartureRunway != null)
                    {
                        depRwy = DataMgr.GPSFltPlan.DepartureAirport.IFRDepartureRunway;
                    }
                    else if (DataMgr.GPSFltPlan.DepartureRwy != null)
                    {
                        depRwy = DataMgr.GPSFltPlan.DepartureRwy;
                    }
                }
                // Removals and insertions on this copy leave the list Legs unchanged, but the leg
                // objects themselves are shared.
                var terpLegs = new List<TERPLeg>();
                terpLegs.AddRange(Legs);
                // Because && binds tighter than ||, this matches two cases. One is runway
                // transitions whose first leg does not name this transition. The other is common
                // routes whose transition is "ALL".
                if (new[] { P2AEnums.SIDSegmentType.RNAVRunwayTransition, P2AEnums.SIDSegmentType.RunwayTransition }.Contains(SegmentType)
                    && (terpLegs.First().Identifier == null || !terpLegs.First().Identifier.Contains(TransitionName))
                    || new[] { P2AEnums.SIDSegmentType.CommonRoute, P2AEnums.SIDSegmentType.RNAVCommonRoute }.Contains(SegmentType)
                    && TransitionName == "ALL")
                {
                    if (terpLegs.Count > 0)
                    {
                        if (!String.IsNullOrEmpty(terpLegs.First().Identifier))
                        {

                            // A first leg whose identifier contains any of the airport's runway
                            // names counts as a runway leg and is dropped, so the leg for depRwy
                            // can take its place.
                            if (Airport._Runways.Any(rwy => terpLegs.First().Identifier.Contains(rwy.Name)))
                            {
                                terpLegs.RemoveAt(0);
                            }
                        }
                    }

                    if (depRwy != null)
                    {
                        // The runway's initial-fix leg is added at the front only when no leg
                        // already mentions that runway's name.
                        if (terpLegs.Find(p =>
                        {
                            if (!String.IsNullOrEmpty(p.Identifier))
                            {
                                return p.Identifier.Contains(depRwy.Name);
                            }
                            else
                            {
                                return false;
                            }
                        }) == null)
                        {
                            terpLegs.Insert(0, RwyTERPLeg(depRwy));
                        }
                    }
                }
                if (new[] { P2AEnums.SIDSegmentType.CommonRoute, P2AEnums.SIDSegmentType.RNAVCommonRoute }.Contains(SegmentType))
                {
                    if (TransitionName == "ALL")
                    {
                        // Covers a common route for all runways whose only stored leg is of type
                        // F_CA.
                        if (Legs.Count == 1)
                        {
                            if (Legs.First().Type == P2AEnums.ARINC424LegType.F_CA)
                            {
                                // Applies when that leg lies more than 2 DistanceTo units from the
                                // runway leg at index 0, which therefore must exist.
                                if (depRwy != null && Legs.First().Position != null && Legs.First().Position.DistanceTo(terpLegs[0].Position) > 2)
                                {
                                    // Heading plus magnetic variation gives a true bearing, and
                                    // +360 then %360 keeps it in 0–359. A heading of 355 with
                                    // variation 10 gives (355+10+360)%360 = 5; the point lies 1 NM
                                    // out on that bearing.
                                    var way1Position = Geo.GetLatLonOfRadialDistanceNM(terpLegs[0].Position, (depRwy.RwyHeading + Airport.MagVariation + 360) % 360, 1);
                                    // The altitude is field elevation plus 500, rounded to
                                    // hundreds: elevation 1200 gives 1700.
                                    var tl = new TERPLeg(P2AEnums.ARINC424LegType.VA_HeadingToAltitude, way1Position)
                                    {

                                        Identifier = "ONRWY",
                                        FirstAltitude = (long)(Math.Round((Airport.Elevation.Value + 500) / 100, 0) * 100),
                                        AltitudeConstraint = 2,

                                        MagCourse = depRwy.RwyHeading,
                                        SidId = Id,
                                        OverFlyWaypoint = false
                                    };
                                    // Goes right after the runway leg at index 0.
                                    terpLegs.Insert(1, tl);
                                }
                                else if (terpLegs.Count > 1)
                                {
                                    // terpLegs holds the same objects as Legs, so this type change
                                    // also shows in the cached leg.
                                    terpLegs[1].type = (long)P2AEnums.ARINC424LegType.FA_HeadingToAltitude;
                                }
                            }
                        }
                    }
                }

                List<Wpt> way1List = new List<Wpt>();

                using (ProcedureRoute pr = new ProcedureRoute())
                {
                    // ProcedureRoute is disposed when the using block ends.
                    way1List = pr.BuildProcedureRoute(terpLegs, Airport, P2AEnums.WptOwnerType.SID, null);

                    if (way1List.Count > 0)
                    {
                        // A first waypoint whose identifier contains the airport's ICAO code, as
                        // the runway leg's does, takes field elevation as its target altitude.
                        if (way1List.First().Identifier.Contains(Airport.IcaoCode))
                        {
                            way1List.First().TargetAltitude = (int)Airport.Elevation;
                        }
                    }


                    // Reset so the sum below counts only this build.
                    _SegmentDistance = 0;
                    foreach (var way1 in way1List)
                    {
                        way1.zIndex = 42;
                        way1.Owner = this;
                        way1.OwnerType = P2AEnums.WptOwnerType.SID;
                        if (!String.IsNullOrEmpty(way1.Identifier))
                        {
                            if (!way1.isArcSeg && way1.Position != null)
                            {
                                if (!way1.Position.IsEmpty)
                                {
                                    way1.ViaType = P2AEnums.RouteVia.viaSID;
                                    way1.viaName = Name;
                                    NamedWpts.Add(way1);
                                    // A missing track distance on a named waypoint is filled from
                                    // the straight distance to the previous waypoint, so the total
                                    // includes it.
                                    if (way1.TrackDistance == 0)
                                    {
                                        if (way1.PreviousWaypoint != null)
                                        {
                                            way1.TrackDistance = way1.PreviousWaypoint.Position.DistanceTo(way1.Position);
                                        }
                                    }
                                }
                            }
                        }
                        // Every waypoint, named or not, goes into FullWpts and adds its
                        // TrackDistance to the total.
                        FullWpts.Add(way1);
                        _SegmentDistance += way1.TrackDistance;
                    }


                    // Null when no waypoint qualified as named.
                    _ConnectWpt = NamedWpts.LastOrDefault();

                }






            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }



        #endregion

        #region Public Fields

    
        /// <summary>
        /// The identity key, assigned by the database on insert.
        /// </summary>
        [LinqToDB.Mapping.PrimaryKey]
        [LinqToDB.Mapping.Column, LinqToDB.Mapping.Identity] public long Id { get; set; }
        [LinqToDB.Mapping.Column, LinqToDB.Mapping.Nullable] public string Name { get; set; }
        [LinqToDB.Mapping.Column, LinqToDB.Mapping.Nullable] public bool? UserModified { get; set; }
        [LinqToDB.Mapping.Column, LinqToDB.Mapping.Nullable] public string TransitionName { get; set; }
        /// <summary>The transition's name, else the SID's; and the fix an en-route transition ends at.</summary>
        public string SegName => string.IsNullOrEmpty(TransitionName) ? Name : TransitionName;
        public string FixName => TransitionName;
        /// <summary>
        /// Raw enum value behind SegmentType.
        /// </summary>
        [LinqToDB.Mapping.Column, LinqToDB.Mapping.Nullable] public long? SidSegmentType { get; set; }
        /// <summary>
        /// The key the cached Airport getter looks up. The mapped association airport below is a
        /// separate property from that cached Airport.
        /// </summary>
        [LinqToDB.Mapping.Column("Airport_Id"), LinqToDB.Mapping.NotNull] public long AirportId { get; set; }

        #endregion
        #region Associations

        /// <summary>
        /// FK_SIDs_0_0
        /// </summary>
        [LinqToDB.Mapping.Association(ThisKey = "AirportId", OtherKey = "Id", CanBeNull = false)]
        public Airport airport { get; set; }

        /// <summary>
        /// Back reference to:<see cref="P2ADataLinq.DataModel.TERPLeg.sids"/>
        /// </summary>
        [LinqToDB.Mapping.Association(ThisKey = "Id", OtherKey = "SidId", CanBeNull = true)]
        public List<TERPLeg> TerpLegs { get; set; }
        #endregion

    }
}
