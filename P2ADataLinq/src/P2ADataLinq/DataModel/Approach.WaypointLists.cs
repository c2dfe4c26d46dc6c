/*
 * Partial class Approach that lazily builds and caches the approach's waypoint and leg lists and
 * derives values from them: an estimated minimum safe altitude, altitude and speed constraint
 * lookups, total distance, and turn angles onto the first transition fix and onto final. The
 * waypoint getters block on Build (true for the named list, false for the full, final and
 * missed-approach lists) whenever their backing list is null or empty. Changing
 * ActiveTransitionName rebuilds the named waypoints and remembers the previous name, so
 * RestoreTransition can switch back. Several getters cache their first result, so later edits to
 * the source lists are not reflected.
 */
using FuzzySharp;
using GMap.NET.WindowsPresentation;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using SharpDX.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Schema;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    public partial class Approach
    {
        public int EstimatedMSA
        {
            get
            {
                // Zero marks "not yet computed", so a result of zero would be recomputed on every
                // read.
                if (_estimatedMSA == 0)
                {
                    int curMax = Data.Geo.GetMaxElevationAroundPos(_Runway.Position, 30, 0.5f);
                    // Max throws on an empty list, so NamedWpts must hold at least one waypoint
                    // here. The waypoints' charted altitudes are taken: the plan's target
                    // altitudes are set to cruise while its altitudes are recalculated, which is
                    // when this is first read.
                    int maxWpt = NamedWpts.Max(Wpt => Wpt.TopAltitude);
                    // The last named waypoint's altitude plus twice the IFR pattern height, capped
                    // by the highest IF altitude; Max throws unless at least one waypoint is
                    // flagged IsIf.
                    int maxAdj = Math.Min(NamedWpts.Last().TopAltitude + (2 * AppSettings.IFRPatternAGLFt), NamedWpts.Where(Wpt => Wpt.IsIf).Max(Wpt => Wpt.TopAltitude));

                    // Takes the highest of three figures: the adjusted IF value, the top waypoint
                    // plus 1,000, and the terrain peak within the search around the runway plus
                    // twice the pattern height. The result is rounded by RoundAltitude with a 500
                    // step and the airport transition altitude. Example with a 1,000 ft pattern:
                    // maxWpt 3,000 gives 4,000; a terrain peak of 1,200 gives 3,200; a last
                    // waypoint at 500 against an IF at 3,000 gives 2,500. That makes 4,000 before
                    // rounding.
                    _estimatedMSA = (int)Helper.RoundAltitude(Math.Max(maxAdj, Math.Max(maxWpt + 1_000, curMax + (AppSettings.IFRPatternAGLFt * 2))), 500, (int)this._Airport.TransitionAltitude);
                }

                return _estimatedMSA;
            }
        }

        public bool isPrecisionApproach
        {
            get
            {
                // True only when the approach's TypeStr appears in DataMgr.PrecisionApproachTypes.
                if (Data.DataMgr.PrecisionApproachTypes.Contains(TypeStr))
                {
                    return true;
                }
                return false;
            }
        }

        public bool SettingUpVectoredApproach { get => _settingUpVectoredApproach; set => _settingUpVectoredApproach = value; }

        /// <summary>
        /// Walks the named waypoints backwards, from the second-to-last to the first. Each
        /// waypoint's TargetAltitude is raised to at least the terrain peak between it and the next
        /// waypoint, and to at least the next waypoint's target. Going backwards lets a high later
        /// altitude carry forward. For targets 2000, 1500, 3000 with low terrain, index 1 becomes
        /// 3000 and then index 0 becomes 3000.
        /// </summary>
        private void SetMinSegmentAlts(ref Approach approach)
        {
            List<Wpt> NWpts = NamedWpts.ToList();

            for (int i = NWpts.Count - 2; i >= 0; i--)
            {
                Wpt curWpt = NWpts[i];
                int max = Math.Max(Data.Geo.GetMaxElevation(NWpts[i + 1].Position, curWpt.Position, 0.25f), curWpt.TargetAltitude);
                max = Math.Max(max, NWpts[i + 1].TargetAltitude);

                if (max != curWpt.TargetAltitude)
                {
                    curWpt.TargetAltitude = max;
                    // The same raise is copied to the FullWpts entry with a matching Identifier
                    // and ParentOrIndex, so both lists agree.
                    Wpt withIndex = this.FullWpts.Find(Wpt => Wpt.Identifier == curWpt.Identifier && Wpt.ParentOrIndex == curWpt.ParentOrIndex);
                    if (withIndex != null)
                    {
                        withIndex.TargetAltitude = max;
                    }
                }
            }
        }


        /// <summary>
        /// A null or empty list triggers a synchronous Build(false), which blocks the calling
        /// thread until it completes.
        /// </summary>
        public List<Wpt> FullWpts { get { if (_fullWpts == null || _fullWpts.Count == 0) { Task.WaitAll(Build(false)); } return _fullWpts; } set => _fullWpts = value; }
        /// <summary>
        /// Legs are rebuilt when missing or when their count is not one less than the waypoint
        /// count. With fewer than two waypoints the previous value, possibly null, is returned.
        /// </summary>
        public List<FPLeg> FullLegs { get {  if (_fullLegs == null || _fullLegs.Count != FullWpts.Count - 1) { if (FullWpts.Count > 1) { _fullLegs = Data.FltPlan.LegHelper.BuildLegs(_fullWpts); } }; return _fullLegs; } }

        public List<Wpt> NamedWpts { get { if (_namedWpts == null || _namedWpts.Count == 0) { Task.WaitAll(Build(true)); } return _namedWpts; } set => _namedWpts = value; }
        public List<FPLeg> NamedLegs { get { if (_namedLegs == null || _namedLegs.Count != NamedWpts.Count - 1) { if (NamedWpts.Count > 1) { _namedLegs = Data.FltPlan.LegHelper.BuildLegs(_namedWpts); } }; return _namedLegs; } internal set => _namedLegs = value; }


        public List<Wpt> FinalWpts { get { if (_finalWpts == null || _finalWpts.Count == 0) { Task.WaitAll(Build(false)); } return _finalWpts; } set => _finalWpts = value; }
        public List<FPLeg> FinalLegs { get { if (_finalLegs == null || _finalLegs.Count != FinalWpts.Count - 1) { if (FinalWpts.Count > 1) { _finalLegs = Data.FltPlan.LegHelper.BuildLegs(_finalWpts); } }; return _finalLegs; } }

        /// <summary>
        /// Visual approaches never trigger a build here, so they get whatever the field holds,
        /// possibly null.
        /// </summary>
        public List<Wpt> MAWpts { get { if (Type != P2AEnums.ApproachType.Visual && (_maWpts == null || _maWpts.Count == 0)) { Task.WaitAll(Build(false)); } return _maWpts; } set => _maWpts = value; }

        /// <summary>
        /// Caches the TERP legs, cast to waypoints, that come before MissedApproachStartIndex.
        /// </summary>
        public List<Wpt> BaseWpts { get => _baseWpts ??= Legs.Select(x => (Wpt)x).Take((int)MissedApproachStartIndex.Value).ToList(); }

        /// <summary>
        /// Loaded once from DataMgr by approach Id and cached.
        /// </summary>
        public List<TERPLeg> Legs { get => _legs ??= DataMgr.GetApproachTERPLegs(this.Id); }

        public void RestoreTransition()
        {
            if (!string.IsNullOrEmpty(_OldTransitionName))
            {
                // Goes through the setter, so the transition is looked up and rebuilt. The current
                // name becomes the old one, so a second call switches back again.
                this.ActiveTransitionName = this._OldTransitionName;
            }
        }

        private string _OldTransitionName { get => oldTransitionName; set => oldTransitionName = value; }
        public string ActiveTransitionName
        {
            get
            {
                // A live ActiveTransition's name wins over the stored string.
                if (ActiveTransition != null)
                {
                    return ActiveTransition.Name;
                }
                return _activeTransitionName;
            }
            set
            {
                // The previous name is recorded before the lookup, so even a name that is not
                // found replaces it.
                if (!string.IsNullOrEmpty(_activeTransitionName))
                {
                    if (_activeTransitionName != value)
                    {
                        _OldTransitionName = _activeTransitionName;
                    }
                }

                _activeTransitionName = value;

                // "Vectors" or an empty name clears the transition without rebuilding.
                if (_activeTransitionName != "Vectors" && !string.IsNullOrEmpty(_activeTransitionName))
                {
                    _activeTransition = FindTransition(value);

                    if (_activeTransition != null)
                    {
                        Task.WaitAll(Build(true));
                    }
                    else
                    {
                        // An unknown name is dropped; _activeTransition is already null from the
                        // failed lookup.
                        _activeTransitionName = null;
                    }
                }
                else
                {
                    _activeTransition = null;
                }

            }
        }

        private ApproachTransition FindTransition(string name)
        {
            // Exact, case-sensitive match; returns the first hit or null.
            return Transitions.Where(x => x.Name == name).FirstOrDefault();
        }

        public ApproachTransition ActiveTransition { get => _activeTransition; set => _activeTransition = value; }
        /// <summary>
        /// Built once. Names containing "VECTORS-" in any letter case are left out.
        /// </summary>
        public List<string> TransitionNames { get => _transitionNames ?? (_transitionNames = Transitions.Where(x => !x.Name.ToUpper().Contains("VECTORS-")).Select(x => x.Name).ToList()); }
        /// <summary>
        /// Leaves out waypoints whose constraint is unknown, computed or none. A null or empty
        /// NamedWpts is returned as it is.
        /// </summary>
        public List<Wpt> AltitudeConstrainedWpts { get => NamedWpts?.Count > 0 ? NamedWpts.Where(x => x.Constraint != AltitudeConstraint.unknown && x.Constraint != AltitudeConstraint.computed && x.Constraint != AltitudeConstraint.none).ToList() : NamedWpts; }

        /// <summary>
        /// Waypoints constrained "at" appear both here and in the at-or-below list.
        /// </summary>
        public List<Wpt> AtOrAboveAltitudeConstrainedWpts { get => AltitudeConstrainedWpts.Where(x => x.Constraint == AltitudeConstraint.at || x.Constraint == AltitudeConstraint.atOrAbove).ToList(); }
        public List<Wpt> AtOrBelowAltitudeConstrainedWpts { get => AltitudeConstrainedWpts.Where(x => x.Constraint == AltitudeConstraint.at || x.Constraint == AltitudeConstraint.atOrBelow).ToList(); }
        public List<Wpt> BetweenAltitudeConstrainedWpts { get => AltitudeConstrainedWpts.Where(x => x.Constraint == AltitudeConstraint.between).ToList(); }

        /// <summary>
        /// Returns the first at or at-or-above constrained named waypoint whose position in
        /// FullWpts is at or after NextWpt's. A named waypoint absent from FullWpts has index -1
        /// and never matches. The method returns null when NextWpt is not in FullWpts or no such
        /// waypoint follows it.
        /// </summary>
        public Wpt NextAtOrAboveAltConstrainedWpt(Wpt NextWpt)
        {
            List<Wpt> constrWpts = AtOrAboveAltitudeConstrainedWpts;
            int nextWptIndex = FullWpts.IndexOf(NextWpt);

            if (nextWptIndex > -1)
            {
                foreach (Wpt fix in constrWpts)
                {
                    if (FullWpts.IndexOf(fix) >= nextWptIndex)
                    {
                        return fix;
                    }
                }
                return null;
            }

            return null;
        }


        /// <summary>
        /// Returns FirstSpeed of the first waypoint in FullWpts order that has a nonzero
        /// TargetSpeed and comes before NextWpt. With speeds at indices 1 and 4 and NextWpt at 6,
        /// index 1 is chosen. If there is none, or NextWpt is not found, it returns 0.
        /// </summary>
        public float GetSpeedConstraintToNextWpt(Wpt NextWpt)
        {
            List<Wpt> _WptsWithSpeed = FullWpts.Where(x => x.TargetSpeed != 0).ToList();
            int nextWptIndex = FullWpts.IndexOf(NextWpt);

            if (nextWptIndex > -1)
            {
                int nxtWptWs = -1;

                foreach (Wpt wsFix in _WptsWithSpeed)
                {
                    nxtWptWs = FullWpts.IndexOf(wsFix);

                    if (nxtWptWs > -1 && nxtWptWs < nextWptIndex)
                    {
                        return wsFix.FirstSpeed;
                    }
                }

                return 0F;
            }
            else
            {
                return 0F;
            }
        }



        /// <summary>
        /// Sums TrackDistance over FullWpts and caches the sum; a zero sum is recomputed on each
        /// read.
        /// </summary>
        public double TotalDistance { get => _totalDistance == 0 ? (_totalDistance = FullWpts.Sum(x => x.TrackDistance)) : _totalDistance; }


        /// <summary>
        /// int.MaxValue stands for "no turn value" when the inputs are too thin, there is no active
        /// transition, or the first transition fix has no preceding route waypoint.
        /// </summary>
        public int TurnToIAFDegrees(FltPlan FP, GeoPoint StartPos = null)
        {
            if (FullWpts == null || (FullWpts.Count < 2 && FP.DisplayRoute.Count < 2 && StartPos == null) || FP == null || ActiveTransition == null)
            {
                return int.MaxValue;
            }

            // Waits on Build(true) so the transition's named waypoints are current before they are
            // read.
            Build(true).GetAwaiter().GetResult();

            Wpt iaf = ActiveTransition.NamedWpts.FirstOrDefault();

            // The first transition fix is located in the flight plan route by identifier; index 0
            // is refused because a preceding waypoint is needed.
            int wptIndex = FP.DisplayRoute.FindIndex((Wpt wpt) => { return wpt.Identifier == iaf.Identifier; });
            if (wptIndex < 1)
            {
                return int.MaxValue;
            }

            Wpt prevWpt = FP.DisplayRoute[wptIndex - 1];
            // Compares the course from the preceding route waypoint to the first fix with the
            // Track of the transition's second named waypoint, so that list needs at least two
            // entries.
            return prevWpt == null ? int.MaxValue : (int)Geo.TurnToBearingDegrees((float)Geo.GetMagneticCourseDegrees(prevWpt.Position, iaf.Position, _Airport.MagVariation), (float)this.ActiveTransition.NamedWpts[1].Track);
        }


        /// <summary>
        /// Works out the inbound track to the first final waypoint, stores it on that waypoint, and
        /// returns the turn from it to the final course. The method returns 0 when inputs are
        /// missing or the track is fixed.
        /// </summary>
        public int TurnToFinalDegrees(FltPlan FP, GeoPoint StartPos = null)
        {
            if (FullWpts == null || (FullWpts.Count < 2 && FP.DisplayRoute.Count < 2 && StartPos == null) || FP == null)
            {
                return 0;
            }

            Build(true).GetAwaiter().GetResult();

            Wpt fafWpt = FinalWpts.FirstOrDefault();
            if (fafWpt != null)
            {
                if (!fafWpt.IsTrackFixed)
                {
                    // When the transition ends at this fix, its track, distance and ETE are copied
                    // from the transition's last waypoint.
                    if (ActiveTransition != null && (ActiveTransition.NamedWpts.Last().Identifier == fafWpt.Identifier))
                    {
                        fafWpt.Track = ActiveTransition.NamedWpts.Last().Track;
                        fafWpt.TrackDistance = ActiveTransition.NamedWpts.Last().TrackDistance;
                        fafWpt.TrackETE = ActiveTransition.NamedWpts.Last().TrackETE;
                    }
                    else if (fafWpt.PreviousWaypoint != null && (fafWpt.PreviousWaypoint.Identifier == fafWpt.Identifier) && fafWpt.PreviousWaypoint.PreviousWaypoint != null)
                    {
                        fafWpt.Track = fafWpt.PreviousWaypoint.PreviousWaypoint.Position.BearingToMag(fafWpt.Position, _Airport.MagVariation);
                    }
                    else if (fafWpt.PreviousWaypoint != null && (fafWpt.PreviousWaypoint.Identifier != fafWpt.Identifier))
                    {
                        fafWpt.Track = fafWpt.PreviousWaypoint.Position.BearingToMag(fafWpt.Position, _Airport.MagVariation);
                    }
                    else
                    {
                        int wptIndex = FullWpts.IndexOf(fafWpt);

                        // Otherwise the course comes from the preceding entry in FullWpts, when
                        // there is one.
                        if (wptIndex > 0)
                        {
                            fafWpt.Track = Geo.GetMagneticCourseDegrees(FullWpts[wptIndex - 1].Position, fafWpt.Position, _Airport.MagVariation);
                        }
                        else if (ActiveTransition == null)
                        {
                            if (FP.DisplayRoute.Count >= 2)
                            {
                                // Reference match in the route; if it is not found, the search
                                // starts at index 0.
                                wptIndex = FP.DisplayRoute.FindIndex(d => d == fafWpt);

                                if (wptIndex < 0)
                                {
                                    wptIndex = 0;
                                }

                                // Steps back while the route point lies farther from the route
                                // start than the first approach waypoint does. This keeps the
                                // chosen point on the near side of the approach.
                                while (wptIndex > 0 && FP.DisplayRoute[0].GetDistanceTo(FP.DisplayRoute[wptIndex].Position) > FP.DisplayRoute[0].GetDistanceTo(FullWpts[0].Position))
                                {
                                    wptIndex--;
                                }

                                if (wptIndex > 0)
                                {
                                    // Skips the route entry that is this fix itself, then a "tc"
                                    // entry in any letter case.
                                    if (FP.DisplayRoute[wptIndex].Identifier == fafWpt.Identifier)
                                    {
                                        wptIndex--;
                                    }
                                }

                                if (wptIndex > 0)
                                {
                                    if (FP.DisplayRoute[wptIndex].Identifier.ToLower() == "tc")
                                    {
                                        wptIndex--;
                                    }
                                }

                                // If the route end is closer to the start than the chosen point,
                                // step back one more.
                                if (FP.DisplayRoute[0].Position.DistanceTo(FP.DisplayRoute.Last().Position) < FP.DisplayRoute[0].Position.DistanceTo(FP.DisplayRoute[wptIndex].Position))
                                {
                                    wptIndex--;
                                }

                                GeoPoint pos = FP.DisplayRoute[wptIndex].Position;

                                // When airborne and nearer the fix than the chosen route point,
                                // the aircraft's own position is used instead.
                                if (!DataMgr.userAcft.OnGround)
                                {
                                    if ((DataMgr.userAcft.Position.DistanceTo(fafWpt.Position)) < (pos.DistanceTo(fafWpt.Position)))
                                    {
                                        pos = DataMgr.userAcft.Position;
                                    }
                                }

                                fafWpt.Track = Geo.GetMagneticCourseDegrees(pos, fafWpt.Position, _Airport.MagVariation);
                            }
                            else
                            {
                                fafWpt.Track = Geo.GetMagneticCourseDegrees(StartPos, fafWpt.Position, _Airport.MagVariation);
                            }
                        }
                        else
                        {
                            if (FP.DisplayRoute.Count >= 2)
                            {
                                wptIndex = FP.DisplayRoute.IndexOf(fafWpt);

                                if (wptIndex > 0)
                                {
                                    fafWpt.Track = Geo.GetMagneticCourseDegrees(FP.DisplayRoute[wptIndex - 1].Position, fafWpt.Position, _Airport.MagVariation);
                                }
                                else
                                {
                                    // "tc" is matched exactly here; if it is absent, the
                                    // second-to-last route waypoint is used.
                                    wptIndex = FP.DisplayRoute.FindIndex((Wpt wpt) => { return wpt.Identifier == "tc"; });

                                    if (wptIndex < 0)
                                    {
                                        wptIndex = FP.DisplayRoute.Count - 2;
                                    }

                                    fafWpt.Track = Geo.GetMagneticCourseDegrees(FP.DisplayRoute[wptIndex].Position, fafWpt.Position, _Airport.MagVariation);
                                }
                            }
                            else
                            {
                                fafWpt.Track = Geo.GetMagneticCourseDegrees(StartPos, fafWpt.Position, _Airport.MagVariation);
                            }
                        }
                    }

                    int endCourse;
                    // The final course runs from the first to the second final waypoint, or
                    // follows the runway heading when there is only one.
                    if (FinalWpts.Count > 1)
                    {
                        endCourse = Geo.GetMagneticCourseDegrees(FinalWpts[0].Position, FinalWpts[1].Position, _Airport.MagVariation);
                    }
                    else
                    {
                        endCourse = runway.RwyHeading;
                    }

                    float trackValue = fafWpt.Track;

                    // A non-empty StartPos overrides the stored track for the turn, but
                    // fafWpt.Track keeps the value computed above.
                    if (StartPos != null)
                    {
                        if (!StartPos.IsEmpty)
                        {
                            trackValue = StartPos.BearingToMag(fafWpt.Position, _Airport.MagVariation);
                        }
                    }


                    return (int)Geo.TurnToBearingDegrees(trackValue, endCourse);
                }
            }

            return 0;
        }

        /// <summary>
        /// Turn from the course Pos-to-first-final-waypoint onto the second final waypoint's Track,
        /// as an absolute value. FinalWpts needs at least two entries.
        /// </summary>
        public int TurnToFinalDegrees(GeoPoint Pos)
        {
            Wpt firstFinalWpt = FinalWpts.First();
            return (int)(Math.Abs(Geo.TurnToBearingDegrees((float)Geo.GetMagneticCourseDegrees(Pos, firstFinalWpt.Position, _Airport.MagVariation), FinalWpts[1].Track)));
        }
    }
}
