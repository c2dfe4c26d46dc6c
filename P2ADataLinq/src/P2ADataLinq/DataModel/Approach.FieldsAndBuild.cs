using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    /// <summary>Approach: the fields behind its cached lists, the build that fills them, and its procedure-id reading.</summary>
    public partial class Approach
    {
        private static readonly Logger classLogger = LogManager.GetCurrentClassLogger();

        private NavFreq _navFreq;
        private string _rwyName;
        private Wpt _firstPublishedWpt, _ifWpt, _iafWpt,
            _fafWpt, _rwyFix, _nextWaypoint;
        private string _activeTransitionName, oldTransitionName, _spokenName,
            _spokenDisplayName, _suffix, _apprName, _runwayName;
        private List<Wpt> _baseWpts, _fullWpts, _namedWpts,
            _finalWpts, _maWpts;
        private List<FPLeg> _fullLegs, _namedLegs, _finalLegs;
        private int _initialApproachAltitude, _minVectorApprStartAltitude, _estimatedMSA;
        private ApproachTransition _activeTransition;
        private List<TERPLeg> _legs, _terpLegs;
        private List<string> _transitionNames;
        private double _totalDistance;
        private bool _settingUpVectoredApproach;
        private long _id, _runwayId, _airportId;
        private long? _apprType, _missedApproachStartIndex;
        private Airport _airport;
        private List<ApproachTransition> _apprTransitions;
        private Runway _runway;

        /// <summary>The approach codes the phrase keys name.</summary>
        public enum ApproachCodeKey { I, I07, I25L, V }

        /// <summary>Every point of the built approach, missed approach included (BuildPTAppr).</summary>
        public List<Wpt> RawWpts { get; set; }

        /// <summary>The named fixes of the built approach, to the runway.</summary>
        public List<Wpt> FixedWpts { get; set; }

        public List<Wpt> OrderedWpts { get; set; }

        public List<Wpt> StepDownFixes { get; set; }

        public List<Wpt> MissedApproachWpts { get; set; }

        /// <summary>The runway a visual or pattern approach is flown to.</summary>
        public Runway AssignedApproachRWY { get; set; }

        public Runway Runway => _Runway;

        public Airport Airport => _Airport;

        /// <summary>The final approach course (magnetic).</summary>
        public long FinalBearing => FinalCourse;

        /// <summary>The name of the active transition (the procedure name a flight plan keeps).</summary>
        public string TransProcName => ActiveTransition?.Name ?? ActiveTransitionName;

        /// <summary>The procedure leg at an index (null past the end).</summary>
        public TERPLeg Leg(int index) => Legs.ElementAtOrDefault(index);

        /// <summary>Sets the approach up to be flown on vectors from a start point on a track (a flight plan's vector start); the vector points added.</summary>
        public List<Wpt> SetUpVectoredApproach(GeoPoint startPoint, int track, Data.FltPlan.FltPlan fltPlan)
        {
            SettingUpVectoredApproach = true;
            try { BuildVectorFinal(startPoint, track, track); }
            finally { SettingUpVectoredApproach = false; }
            return NamedWpts.Where(w => w.ViaType == RouteVia.viaVector).ToList();
        }

        /// <summary>The approach's name, as the lists that tell approaches apart compare it.</summary>
        public string Value => Name;

        /// <summary>The runway name the procedure serves.</summary>
        public string Rwy => RunwayName;

        /// <summary>The initial approach fix (else the first named fix).</summary>
        public Wpt IAWPFix => IAF ?? NamedWpts?.FirstOrDefault();

        /// <summary>The approach type as DataMgr's precedence lists name it ("ILS", "LOC", "VOR-DME"…).</summary>
        public string TypeName
        {
            get
            {
                switch (Type)
                {
                    case ApproachType.LocalizerOnly:
                    case ApproachType.Localizer_Backcourse: return "LOC";
                    case ApproachType.VOR_DME: return "VOR-DME";
                    case ApproachType.VORTAC: return "VOR";
                    case ApproachType.NDB_DME: return "NDB-DME";
                    case ApproachType.RNAVLPV: return "LPV";
                    case ApproachType.Visual:
                    case ApproachType.VisualStraightIn: return "VISUAL";
                    default: return Type.ToString().ToUpperInvariant();
                }
            }
        }

        public bool IsVisualApproach => Type == ApproachType.Visual || Type == ApproachType.VFRPattern;

        private char ProcIdType => string.IsNullOrEmpty(ApprName) ? ' ' : char.ToUpperInvariant(ApprName[0]);

        public bool ProcIdUsesILS => ProcIdType == 'I';

        public bool ProcIdUsesGPS => ProcIdType == 'P';

        public bool ProcIdUsesRNAV => ProcIdType == 'R' || ProcIdType == 'H';

        public bool ProcIdUsesVOR => ProcIdType == 'V' || ProcIdType == 'D' || ProcIdType == 'S';

        public bool ProcIdUsesNDB => ProcIdType == 'N' || ProcIdType == 'Q';

        /// <summary>The letter telling procedures to one runway apart ("Y", "Z"), "" when none.</summary>
        public string ProcIdSuffix => Suffix;

        public string ProcIdType2 => Suffix;

        private ApproachTransition GetTransition(string name) => Transitions.FirstOrDefault(t => t.Name == name);

        /// <summary>
        /// Builds the approach (BuildPTAppr, again unless buildOnlyLeg keeps a build already made) and fills the lists the routes read: FullWpts with
        /// the points to the runway, NamedWpts with its fixes, FinalWpts with the approach's own
        /// fixes (not the transition's), MAWpts with the missed approach.
        /// </summary>
        public async Task Build(bool buildOnlyLeg)
        {
            await BuildPTAppr(!buildOnlyLeg);
            FullWpts = RawWpts.Where(w => !w.MissedApproach).ToList();
            NamedWpts = FixedWpts.ToList();
            FinalWpts = FixedWpts.Where(w => w.OwnerType == WptOwnerType.APPR).ToList();
            MAWpts = MissedApproachWpts.ToList();
        }

        /// <summary>Builds the approach with a transition (or none) and vectors onto its final from a start position.</summary>
        public void BuildFromStartPosition(GeoPoint startPos, int heading, ApproachTransition transition)
        {
            ActiveTransition = transition;
            Task.WaitAll(Build(true));
            BuildVectorFinal(startPos, heading, heading, true);
        }

        /// <summary>Drops the named fixes before index customStart (a start further down the approach).</summary>
        private void DropFixesBefore(int customStart)
        {
            if (customStart > 0 && customStart < NamedWpts.Count) NamedWpts.RemoveRange(0, customStart);
        }

        /// <summary>Vector points are flown no higher than the start altitude.</summary>
        private void CapVectorAltitudes(int alt)
        {
            if (alt <= 0) return;
            foreach (var w in NamedWpts.Concat(FinalWpts).Where(w => w.ViaType == RouteVia.viaVector))
                w.TargetAltitude = w.TopAltitude = Math.Min(w.TargetAltitude, alt);
        }

        private int CourseFrom(GeoPoint from, Wpt to) => Geo.GetMagneticCourseDegrees(from, to.Position, _Airport.MagVariation);

        /// <summary>Vectors from a position onto the final approach course.</summary>
        private void GenerateInboundLegsToFinal(GeoPoint from, int alt, int customStart, bool force)
        {
            DropFixesBefore(customStart);
            BuildVectorFinal(from, CourseFrom(from, FinalWpts[0]), (int)FinalCourse, force);
            CapVectorAltitudes(alt);
        }

        /// <summary>
        /// Joins the approach at its first named fix, flown direct from the position; a join that
        /// turns back against the runway (reverse) gets vectors onto the final instead.
        /// </summary>
        private void GenerateInboundInitialAproachLegs(GeoPoint from, int alt, int customStart, bool reverse)
        {
            DropFixesBefore(customStart);
            var first = NamedWpts.FirstOrDefault();
            if (first == null) return;
            first.Track = CourseFrom(from, first);
            first.TrackDistance = from.DistanceTo(first.Position);
            if (reverse) BuildVectorFinal(from, first.Track, (int)FinalCourse, true);
            CapVectorAltitudes(alt);
        }

        /// <summary>Vectors from a position onto the final, laid out from the full route's first point.</summary>
        private void GenerateInboundLegsFromFullWpts(GeoPoint from, int alt, int customStart, bool force)
        {
            DropFixesBefore(customStart);
            BuildFinalAndVectors(from, CourseFrom(from, FullWpts[0]), (int)FinalCourse, force);
            CapVectorAltitudes(alt);
        }

        /// <summary>Puts a vector point into the final (and the full and named lists) before a point, at the start when it is null.</summary>
        private void InjectWaypoint(Wpt before, Wpt newWpt)
        {
            int i = before == null ? 0 : FinalWpts.IndexOf(before);
            if (i >= 0) FinalWpts.Insert(i, newWpt);
            InsertAfter(before, newWpt);
        }
    }
}
