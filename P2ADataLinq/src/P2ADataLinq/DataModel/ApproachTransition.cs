/*
 * Maps a row of the APPRTransitions table and turns its stored procedure legs into waypoint lists.
 * The related airport, approach and legs are fetched through DataMgr on first access and cached in
 * private fields. Build converts the legs into waypoints through ProcedureRoute and splits them
 * into a full list and a list of named points. The waypoint getters call Build on demand, and the
 * leg and distance getters are derived from those lists. Clone copies the row values and
 * deep-copies the waypoint lists, building them first if they do not exist yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    [Table(Name = "APPRTransitions")]
    public partial class ApproachTransition
    {
        private Airport m_Airport;
        private Approach m_FinalAppr;
        private List<TERPLeg> m_Legs;
        private Approach m_Approach;
        /// <summary>
        /// Build fills both waypoint lists together. The full list holds every positioned route
        /// point; the named list keeps the first point plus the points that have an identifier and
        /// are not arc segments.
        /// </summary>
        private List<Wpt> m_FullWpts;
        private List<FPLeg> m_FullLegs;
        private List<Wpt> m_NamedWpts;
        private List<FPLeg> m_NamedLegs;

        public bool isFromBaseDB { get; set; } = false;

        public Airport Airport
        {
            get
            {
                if (m_Airport == null)
                {
                    // An Airport_Id of zero or less leaves the airport unloaded, so this getter
                    // returns null.
                    if (Airport_Id > 0)
                    {
                        m_Airport = DataMgr.GetAirport(Airport_Id);
                    }
                }

                return m_Airport;
            }

        }

        public Approach FinalApproach
        {
            get
            {
                if (m_FinalAppr == null)
                {
                    m_FinalAppr = DataMgr.GetApproach(this.FINALApproach_Id);
                }

                return m_FinalAppr;
            }
        }

        public List<TERPLeg> Legs
        {
            get
            {
                if (m_Legs == null)
                {
                    // Callers get the cached list itself. Build inserts and appends legs into it
                    // directly, so those changes stay on this object.
                    m_Legs = DataMgr.GetTERPLegs(this.Id);
                }
                return m_Legs;
            }
        }

        public Approach Approach
        {
            get
            {
                if (m_Approach == null)
                {
                    // This loads by the same FINALApproach_Id as FinalApproach but caches
                    // separately, so each property does its own lookup.
                    m_Approach = DataMgr.GetApproach(this.FINALApproach_Id);
                }
                return m_Approach;
            }
        }

        public List<Wpt> FullWpts
        {
            get
            {
                if (m_FullWpts == null)
                {
                    // If the leg list is empty, Build returns before creating the lists, and this
                    // getter then returns null.
                    Build(true);
                }
                return m_FullWpts;
            }

        }
        public List<FPLeg> FullLegs
        {
            get
            {
                // The legs are rebuilt whenever the cached count differs from the waypoint count
                // minus one, e.g. 5 waypoints need 4 legs. With fewer than two waypoints, the
                // previous value (possibly null) is kept.
                if (m_FullLegs == null || m_FullLegs.Count != FullWpts.Count - 1)
                {
                    if (FullWpts.Count > 1)
                    {
                        m_FullLegs = LegHelper.BuildLegs(m_FullWpts);
                    }
                }
                return m_FullLegs;
            }
        }

        public List<Wpt> NamedWpts
        {
            get
            {
                if (m_NamedWpts == null)
                {
                    Build(true);
                }
                return m_NamedWpts;
            }
        }

        public List<FPLeg> NamedLegs
        {
            get
            {
                if (m_NamedLegs == null || m_NamedLegs.Count != NamedWpts.Count - 1)
                {
                    if (NamedWpts.Count > 1)
                    {
                        m_NamedLegs = LegHelper.BuildLegs(m_NamedWpts);
                    }
                }
                return m_NamedLegs;
            }
        }

        public ApproachTransition Clone()
        {
            ApproachTransition ret = new ApproachTransition();
            ret.Id = this.Id;
            ret.m_Airport = this.m_Airport;
            ret.FINALApproach_Id = this.FINALApproach_Id;
            // Reading Distance here may sum FullWpts, which can run Build on this object.
            ret.m_Distance = this.Distance;
            ret.Name = this.Name;
            ret.isFromBaseDB = this.isFromBaseDB;
            ret.RunwayName = this.RunwayName;
            ret.TransitionFixICAO = this.TransitionFixICAO;
            // Reading NamedWpts may run Build first. Each waypoint is cloned individually, and the
            // leg cache is left null so the copy derives its legs from its own waypoints. The leg
            // list and approach caches are not copied and reload on demand.
            if (NamedWpts != null)
            {
                ret.m_NamedLegs = null;
                ret.m_NamedWpts = m_NamedWpts?.Select(c => c?.Clone())?.ToList();
            }
            else
            {
                ret.m_NamedWpts = null;
            }
            if (FullWpts != null)
            {
                ret.m_FullLegs = null;
                ret.m_FullWpts = m_FullWpts?.Select(c => c?.Clone())?.ToList();
            }
            else
            {
                ret.m_FullWpts = null;
            }
            return ret;
        }

        public void Build(bool force)
        {
            // This returns only when the leg list exists and is empty; a null leg list does not
            // stop here.
            if (!Legs?.Any() ?? false)
                return;
            // Without force, an existing non-empty full list is kept. With force, both lists are
            // rebuilt from scratch.
            if (m_FullWpts != null && (m_FullWpts.Any() && !force))
                return;

            m_FullWpts = new List<Wpt>();
            m_NamedWpts = new List<Wpt>();

            var rte = new List<Wpt>();
            
            using (var pr = new ProcedureRoute())
            {
                var legs = this.Legs;
                // When the first leg is a procedure turn on an NDB or VOR type approach, a copied
                // initial-fix leg is placed before it. The new leg has the same position,
                // identifiers and constraints, and is marked fly-over.
                if (legs.First().Type == ARINC424LegType.PI_ProcedureTurnFollowedByCourseToFix)
                {
                    if (this.Approach != null && new[] { ApproachType.NDB, ApproachType.VOR, ApproachType.VORTAC, ApproachType.VOR_DME, ApproachType.NDB_DME, }.Contains(this.Approach.Type))
                    {
                        var newLeg = new TERPLeg(ARINC424LegType.IF_InitialFix, legs.First().Position)
                        {
                            Identifier = legs.First().Identifier,
                            NavaidIdentifier = legs.First().NavaidIdentifier,
                            AltitudeConstraint = legs.First().AltitudeConstraint,
                            FirstAltitude = legs.First().FirstAltitude,
                            SecondAltitude = legs.First().SecondAltitude,
                            SpeedConstraint = legs.First().SpeedConstraint,
                            FirstSpeed = legs.First().FirstSpeed,
                            SecondSpeed = legs.First().SecondSpeed,
                            OverFlyWaypoint = true
                        };
                        legs.Insert(0, newLeg);
                    }
                }
                if (this.Approach != null)
                {
                    // A procedure turn as the last leg is followed by the final approach's first
                    // leg.
                    if (legs.Last().Type == ARINC424LegType.PI_ProcedureTurnFollowedByCourseToFix)
                    {
                        legs.Add(this.Approach.Legs.First());
                    }
                }

                rte.AddRange(pr.BuildProcedureRoute(legs, 
                        Airport, 
                        WptOwnerType.ApprTransition, 
                        this));
            }

            // Owner, drawing order and via type are set before the position check, so points
            // skipped for lacking a position are still tagged.
            foreach (var w in rte)
            {
                w.Owner = Approach;
                w.zIndex = 41;
                w.OwnerType = WptOwnerType.ApprTransition;
                if (!w.isArcSeg)
                {
                    w.ViaType = RouteVia.viaApproach;
                }
                if (w.Position == null)
                    continue;
                if (w.Position.IsEmpty)
                    continue;
                // The first positioned point goes into both lists, keeping the track and distance
                // the route builder gave it.
                if (FullWpts.Count == 0)
                {
                    FullWpts.Add(w);
                    NamedWpts.Add(w);
                    continue;
                }

                // This is recorded before the track is filled in, so the full-only branch below
                // can tell a track computed here from one the route builder supplied.
                bool trackUnset = w.Track == 0;
                if (!w.IsTrackFixed)
                {
                    if (w.Track == 0)
                    {
                        // This is the magnetic bearing from the previous named point, corrected by
                        // the airport's magnetic variation.
                        w.Track = NamedWpts.Last().Position.BearingToMag(w.Position, Airport.MagVariation);

                    }
                }
                w.TrackDistance = NamedWpts.Last().Position.DistanceTo(w.Position);
                // Points with an identifier that are not arc segments count as named and go into
                // both lists, keeping the values measured from the last named point.
                if (!string.IsNullOrEmpty(w.Identifier) && !w.isArcSeg)
                {
                    NamedWpts.Add(w);
                    FullWpts.Add(w);
                    continue;
                }
                // For full-only points, track (when it was unset before the step above) and
                // distance are measured again from the last full point. This overrides the values
                // measured from the last named point.
                if (!w.IsTrackFixed)
                {
                    if (trackUnset)
                    { 
                        w.Track = FullWpts.Last().Position.BearingToMag(w.Position, Airport.MagVariation);
                    }
                }
                w.TrackDistance = FullWpts.Last().Position.DistanceTo(w.Position);
                FullWpts.Add(w);
            }

        }

        /// <summary>
        /// Zero means not yet computed.
        /// </summary>
        double m_Distance = 0;

        public double Distance
        {
            get
            {
                // The total is summed once from the full list's track distances and then cached. A
                // route that really totals zero is summed again on every read.
                if (m_Distance == 0)
                    m_Distance = FullWpts.Sum(c => c.TrackDistance);
                return m_Distance;
            }
        }

        #region Model
        [PrimaryKey, Identity, Column()]
        public Int64 Id { get; set; }

        [Nullable, Column()]
        public string Name { get; set; }

        [Column()]
        [Nullable]
        public string TransitionFixICAO { get; set; }

        [Column()]
        [Nullable]
        public string RunwayName { get; set; }

        [Column()]
        public Int64 FINALApproach_Id { get; set; }

        [Column()]
        public Int64 Airport_Id { get; set; }

        [LinqToDB.Mapping.Association(ThisKey = "Airport_Id", OtherKey = "Id", CanBeNull = false)]
        public Airport airport { get; set; } // FK_APPRTransitions_0_0

        [LinqToDB.Mapping.Association(ThisKey = "FINALApproach_Id", OtherKey = "Id", CanBeNull = false)]
        public Approach FINALApproach { get; set; } // FK_APPRTransitions_1_0

        /// <summary>
        /// The Legs property does not use this association; it loads the legs through DataMgr by
        /// Id.
        /// </summary>
        [LinqToDB.Mapping.Association(ThisKey = "Id", OtherKey = "APPRTransitionId", CanBeNull = true)]
        public List<TERPLeg> TERPLegs { get; set; }

        #endregion
    }
}
