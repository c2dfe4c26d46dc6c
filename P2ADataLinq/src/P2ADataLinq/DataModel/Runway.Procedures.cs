using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>Runway: its instrument approaches, ILS, procedures, VFR patterns and hold-short points.</summary>
    public partial class Runway
    {
        private List<Approach> _approaches;
        private List<ILS> _ils;

        public List<Approach> Approaches
        {
            get => _approaches ?? (_approaches = DataMgr.GetApproaches(AirportId, IsFromBaseDB).Where(a => a.RunwayId == Id).ToList());
            set => _approaches = value;
        }

        public bool HasApproaches => Approaches.Count > 0;

        public List<ILS> ILSs => _ils ?? (_ils = DataMgr.GetRunwayILSs(Id, IsFromBaseDB));

        public bool HasILS => ILSs.Count > 0 || Approaches.Any(a => a.Type == ApproachType.ILS);

        public bool HasArrivalFacilities => HasILS || HasApproaches;

        /// <summary>The runway end the pilot marked as preferred.</summary>
        public bool IsPreferredArrivalRunway => PreferredNoWind == true;

        /// <summary>The approach of the highest precedence (DataMgr.ApprTypePrecedence) the runway has.</summary>
        public Approach PreferredIFRApproach =>
            Approaches.Where(a => DataMgr.ApprTypePrecedence.Contains(a.TypeStr))
                .OrderBy(a => DataMgr.ApprTypePrecedence.IndexOf(a.TypeStr)).FirstOrDefault() ?? Approaches.FirstOrDefault();

        /// <summary>Type name of the preferred approach ("ILS", "RNAV"...), "" when none.</summary>
        public string ComNavApproachType => PreferredIFRApproach?.TypeStr ?? "";

        public Approach GetApproach(string typeStr, Data.FltPlan.FltPlan fltPlan = null) =>
            Approaches.FirstOrDefault(a => string.Equals(a.TypeStr, typeStr, System.StringComparison.OrdinalIgnoreCase) || a.Type.ToString() == typeStr);

        /// <summary>An approach of the same type as the given one, else the preferred one.</summary>
        public Approach GetEquivalentApproach(Approach approach) =>
            (approach == null ? null : Approaches.FirstOrDefault(a => a.Type == approach.Type)) ?? PreferredIFRApproach;

        public Approach GetDefaultApproach() => PreferredIFRApproach ?? StraightInApproach();

        /// <summary>A VFR or visual approach to this runway.</summary>
        public Approach CreateVFRApproach(GeoPoint position, ApproachType type)
        {
            SetVFRPattern(position);
            return new Approach(_Airport) { Type = type, RunwayId = Id, AssignedApproachRWY = this };
        }

        public Approach StraightInApproach() => CreateVFRApproach(null, ApproachType.Visual);

        public Approach ResetVisualApproach() => StraightInApproach();

        /// <summary>A straight-in visual approach to the runway.</summary>
        public Approach ToApproach() => StraightInApproach();

        /// <summary>The straight-in pattern to this runway.</summary>
        public TrafficPattern StraightInPattern => new TrafficPattern(this, "StraightInPattern", PatternDir, null);

        /// <summary>The runway's full VFR traffic pattern.</summary>
        public TrafficPattern VFRPattern => new TrafficPattern(this, "VFRPattern", PatternDir, null);

        /// <summary>Sets the pattern on the side of the runway the aircraft is on.</summary>
        public void SetVFRPattern(GeoPoint position)
        {
            if (position != null && !position.IsEmpty)
                PatternDir = DistanceOffCenterlineNM(position) >= 0 ? "right" : "left";
        }

        #region SIDs and STARs

        /// <summary>The airport's SIDs that can be flown from this runway.</summary>
        public List<SID> SIDs
        {
            get
            {
                var sids = _Airport?.SIDs ?? new List<SID>();
                sids.ForEach(s => s.ActiveRunway = this);
                return sids.Where(s => s.RunwayNames.Count == 0 || s.ActiveRunwayTransition != null).ToList();
            }
        }

        public List<STAR> STARs => (_Airport?.STARSegments ?? new List<STARSegment>()).Select(s => s.Name).Distinct().Select(n => new STAR(n, _Airport, this, "")).ToList();

        /// <summary>The SID of the name (with its enroute transition) for this runway, or null.</summary>
        public SID GetEquivalentSID(string name, string transitionName)
        {
            var sid = SIDs.FirstOrDefault(s => s.Name == name);
            sid?.Init(Name, transitionName);
            return sid;
        }

        /// <summary>The SID of the same name and transition for this runway.</summary>
        public SID GetEquivalentSID(SID sid) => sid == null ? null : GetEquivalentSID(sid.Name, sid.ActiveTransitionName);

        /// <summary>The STAR of the same name and transition for this runway.</summary>
        public STAR GetEquivalentSTAR(STAR star) => star == null ? null : GetEquivalentSTAR(star.Name, star.ActiveTransitionName);

        public STAR GetEquivalentSTAR(string name, string transitionName) =>
            STARs.Any(s => s.Name == name) ? new STAR(name, _Airport, this, transitionName) : null;

        /// <summary>"NAME" or "NAME.TRANSITION".</summary>
        public SID GetSID(string fullName)
        {
            var parts = (fullName ?? "").Split('.');
            return GetEquivalentSID(parts[0], parts.Length > 1 ? parts[1] : "");
        }

        public STAR GetSTAR(string fullName)
        {
            var parts = (fullName ?? "").Split('.');
            return GetEquivalentSTAR(parts.Length > 1 ? parts[1] : parts[0], parts.Length > 1 ? parts[0] : "");
        }

        /// <summary>A SID whose route passes the given fix, else the first SID.</summary>
        public SID PreferredSID(Wpt entryFix) => PreferredSID(entryFix?.Identifier);

        public SID PreferredSID(string entryFix) =>
            SIDs.FirstOrDefault(s => s.EnrouteTransitionNames.Contains(entryFix) || s.NamedWpts.Any(w => w.Identifier == entryFix)) ?? SIDs.FirstOrDefault();

        /// <summary>A STAR that ends where the approach starts, else one through the plan's last enroute fix, else the first.</summary>
        public STAR PreferredSTAR(Data.FltPlan.FltPlan fltPlan, Approach approach)
        {
            var stars = STARs;
            string iaf = approach?.NamedWpts?.FirstOrDefault()?.Identifier;
            return stars.FirstOrDefault(s => iaf != null && s.NamedWpts.Any(w => w.Identifier == iaf)) ?? stars.FirstOrDefault();
        }

        #endregion

        /// <summary>The hold-short points of this runway.</summary>
        public List<TaxiPoint> HoldPoints => (_Airport?.TaxiPts ?? new List<TaxiPoint>())
            .Where(p => (p.PtType == TaxiPointType.Hold_Short || p.PtType == TaxiPointType.ILS_Hold_Short || p.PtType == TaxiPointType.HoldShort)
                        && !string.IsNullOrEmpty(p.RunwayName) && (p.RunwayName.Contains(Name) || (OppositeName.Length > 0 && p.RunwayName.Contains(OppositeName)))).ToList();

        public List<TaxiPoint> TaxiPoints => (_Airport?.TaxiPts ?? new List<TaxiPoint>()).Where(p => !string.IsNullOrEmpty(p.RunwayName) && p.RunwayName.Contains(Name)).ToList();
    }
}
