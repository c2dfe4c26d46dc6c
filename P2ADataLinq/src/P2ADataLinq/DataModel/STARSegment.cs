using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>
    /// One segment of a STAR (STARSegments table): an enroute transition, the common route or a
    /// runway transition. Its waypoints are built from its TERP legs like a SID segment's.
    /// </summary>
    [Table("STARSegments")]
    public class STARSegment
    {
        private Airport _Airport;
        private List<TERPLeg> _Legs;
        private List<Wpt> _FullWpts;
        private List<Wpt> _NamedWpts;
        private Wpt _ConnectWpt;
        private double _SegmentDistance;

        [Column, PrimaryKey, Identity]
        public long Id { get; set; }

        [Column, Nullable]
        public string Name { get; set; }

        [Column, Nullable]
        public string TransitionName { get; set; }

        /// <summary>The transition's name, else the STAR's; and the fix an en-route transition starts at.</summary>
        public string SegName => string.IsNullOrEmpty(TransitionName) ? Name : TransitionName;

        public string FixName => TransitionName;

        [Column, Nullable]
        public long? StarSegmentType { get; set; }

        [Column("Airport_Id"), NotNull]
        public long AirportId { get; set; }

        [Column, Nullable]
        public bool? UserModified { get; set; }

        public STARSegmentType SegmentType => (STARSegmentType)(StarSegmentType ?? 0);

        public Airport Airport => _Airport ?? (_Airport = AirportId > 0 ? DataMgr.GetAirport(AirportId) : null);

        /// <summary>The STAR the segment was loaded for.</summary>
        public STAR parentSTAR { get; set; }

        public List<TERPLeg> Legs => _Legs ?? (_Legs = DataMgr.GetSTARSegTERPLegs(Id));

        public List<Wpt> FullWpts
        {
            get { if (_FullWpts == null) BuildSegmentAsync().GetAwaiter().GetResult(); return _FullWpts; }
            set => _FullWpts = value;
        }

        public List<Wpt> NamedWpts
        {
            get { if (_NamedWpts == null) BuildSegmentAsync().GetAwaiter().GetResult(); return _NamedWpts; }
            set => _NamedWpts = value;
        }

        /// <summary>The last named waypoint: where the next segment joins.</summary>
        public Wpt ConnectWpt
        {
            get { if (_ConnectWpt == null) BuildSegmentAsync().GetAwaiter().GetResult(); return _ConnectWpt; }
        }

        public double Distance
        {
            get { if (_FullWpts == null) BuildSegmentAsync().GetAwaiter().GetResult(); return _SegmentDistance; }
        }

        /// <summary>Ends the segment at the runway threshold (for a STAR without runway transitions).</summary>
        public void AddRwyTERPLeg(Runway rwy)
        {
            if (rwy == null || Legs.Any(l => l.Identifier != null && l.Identifier.Contains(rwy.Name))) return;
            Legs.Add(new TERPLeg(ARINC424LegType.TF_TrackToFix, rwy.Position)
            {
                Identifier = P2AConstants.RUNWAY_NAME_PREFIX + rwy.Name,
                FirstAltitude = (long)(rwy.Elevation ?? Airport?.Elevation ?? 0),
                MagCourse = rwy.RwyHeading,
                StarId = Id,
            });
            _FullWpts = null;
        }

        /// <summary>Builds the waypoints of the segment from its legs.</summary>
        public async Task BuildSegmentAsync()
        {
            _FullWpts = new List<Wpt>();
            _NamedWpts = new List<Wpt>();
            _SegmentDistance = 0;
            try
            {
                List<Wpt> wpts;
                // A copy: disposing the ProcedureRoute clears the list it returns.
                using (var pr = new ProcedureRoute())
                    wpts = pr.BuildProcedureRoute(Legs.ToList(), Airport, WptOwnerType.STAR, null).ToList();
                foreach (var wpt in wpts)
                {
                    wpt.Owner = this;
                    wpt.OwnerType = WptOwnerType.STAR;
                    if (!string.IsNullOrEmpty(wpt.Identifier) && !wpt.isArcSeg && wpt.Position != null && !wpt.Position.IsEmpty)
                    {
                        wpt.ViaType = RouteVia.viaSTAR;
                        wpt.viaName = Name;
                        if (wpt.TrackDistance == 0 && wpt.PreviousWaypoint != null)
                            wpt.TrackDistance = wpt.PreviousWaypoint.Position.DistanceTo(wpt.Position);
                        _NamedWpts.Add(wpt);
                    }
                    _FullWpts.Add(wpt);
                    _SegmentDistance += wpt.TrackDistance;
                }
                _ConnectWpt = _NamedWpts.LastOrDefault();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
            await Task.CompletedTask;
        }
    }
}
