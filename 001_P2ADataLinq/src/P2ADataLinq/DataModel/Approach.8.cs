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

        private NavFreq c96d6dfeddbf827f0998bd7caa56de059;
        private string c715acc9038e408a3ce230232a1338cf4;
        private Wpt c6c05b4debb00fedcfc81bdd8009a2936, c370b1bf6c8defaebf9c8005626362eb8, c0dc6b3903323ab308da123dd29756f81,
            c9d304ecbe9fb5c817ea5d494bd5e9224, c685150413d9dbf3ee296e7c4e9d9d9d3, c47ac7da964220b2fb9cfe96c011dba61;
        private string cbbda89feb46b835d8862cea7e251e3e2, c8c61e3b5a7fd43be9b25cb6928e74e45, c2a5091b0dd0b0baeda6c80587d185138,
            cbb00896e0574b4515b6d2d75c8ab21e8, cb21a12c987cb4d93038755b77eaa1806, cd0994b99c03848a8a1d98c26033ba6e1, cc9b842581817ada2380ea8ab4faf6c2d;
        private List<Wpt> c5700a81e9bba644565f8b0344e178e04, c584fc149d41d5d8e61379945dafb880e, cc74d6c0263025922b8c2e64b45388c99,
            c941a035e3eed56d62783bd8a0b3f2edb, c83f14afe2d7e788c8e0672f54f6ac2de;
        private List<FPLeg> ce4aff963b0543e412a42ac93d0b7797a, cf691e580cb379de3b377c5e4d4128144, c8877f11ceb1d95211fcb089a8d39ea64;
        private int cf6ca8c42c0795e4b6a71b7540c498d8d, cd6688096c5c8bde3ed12c4ac502b2454, cdf48230e58b11b4040bfd959453bec1d;
        private ApproachTransition cca471c7b44d4e3d424c216c5fcaa65a4;
        private List<TERPLeg> cbeadb7bd58864accfdf662cf460ac74e, cb8fa274843d01ebec8ac0ae8aa2b34ba;
        private List<string> c535de41d0213dd69164bdc57dc211b45;
        private double c9a6457370a98f3d0f693f4054362923a;
        private bool c29bbc8ab6d331c3a5196b33864e0d476;
        private long c34a5afbb78af9f2401d8d813fdcaacdb, cb22edc399f1359e0df4c8b1edac90b24, c1f3220d0b8a0c382750a26caff2f330d;
        private long? cf3f0e376c9a6d3ada3a7511e7d5c9324, cb835f9d5232eeb3a69cfbd6a54388dff;
        private Airport cf6b828f7b867d38ad2a8077ccf13e0af;
        private List<ApproachTransition> c18c8f0ab3523fa174427efa9edfab6d0;
        private Runway c2dee95e4b11d7fab1a9e17a684d1fb67;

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
