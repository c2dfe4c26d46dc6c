/*
 * Fills in derived facts about an instrument approach: its navaid frequency, runway name, key
 * fixes (IF, IAF, FAF, runway fix), its display name, a copy of itself, its initial approach
 * altitude and an estimated minimum descent altitude. Most getters cache their result in a backing
 * field and treat null, or 0 for the altitude, as "not yet computed", so an empty result is looked
 * up again on every read. The leg getters (IFLeg, IAFLeg, FAFLeg) read the cached fix fields
 * directly, so they return null until the matching fix getter has been read or set. The navaid
 * lookups go through DataMgr, and the MDA estimate samples terrain through Geo and rounds through
 * Helper.
 */
using P2ADataLinq.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    public partial class Approach
    {
        /// <summary>
        /// Built lazily by CreateNavFreq; a null result is not cached, so later reads repeat the
        /// lookup.
        /// </summary>
        public NavFreq navFreq
        {
            get
            {
                if (_navFreq == null)
                {
                    _navFreq = CreateNavFreq();
                }
                return _navFreq;
            }
        }

        /// <summary>
        /// Picks the navaid from the approach type. Backcourse uses the opposite runway's ILS,
        /// localizer-family types use this runway's ILS, VOR types and NDB types resolve the navaid
        /// of the first final waypoint's leg, and any other type yields null.
        /// </summary>
        private NavFreq CreateNavFreq()
        {
            switch (this.Type)
            {
                // A back-course localizer flies the front-course localizer from the other runway
                // end. The opposite runway's ILS is used only when that runway publishes an ILS,
                // LOC, LDA, IGS or GLS approach.
                case ApproachType.Localizer_Backcourse:
                    {
                        var oppRwy = this._Runway.OppositeRunway;
                        if (oppRwy != null)
                        {
                            if (oppRwy.Approaches.Any(x => x.Type == ApproachType.ILS ||
                                                 x.Type == ApproachType.LocalizerOnly ||
                                                 x.Type == ApproachType.LDA ||
                                                 x.Type == ApproachType.IGS ||
                                                 x.Type == ApproachType.GLS))
                            {
                                var ils = oppRwy.ILSs.FirstOrDefault();
                                if (ils != null)
                                {
                                    // Position comes from the ILS's runway, not from the ILS
                                    // record. IcaoCode and UserModified are copied only when
                                    // present and otherwise keep NavFreq's defaults.
                                    var navFreq1 = new NavFreq()
                                    {
                                        Name = ils.Name,
                                        Position = ils.Runway.Position,
                                        MagVar = (double)ils.MagVar,
                                        Identifier = ils.Identifier,
                                        CountryCode = ils.CountryCode,
                                        type = NavFreqType.ILS,
                                        Elevation = (int)ils.Elevation,
                                        Range = (float)ils.Range,
                                        RunwayId = (long)ils.RunwayId,
                                        Frequency = (double)ils.Frequency
                                    };
                                    if (ils.AirportIcao != null)
                                    {
                                        navFreq1.IcaoCode = ils.AirportIcao;
                                    }
                                    if (ils.UserModified != null)
                                    {
                                        navFreq1.UserModified = (bool)ils.UserModified;
                                    }
                                    return navFreq1;
                                }
                                return null;
                            }
                            return null;
                        }
                        return null;
                    }

                case ApproachType.ILS:
                case ApproachType.IGS:
                case ApproachType.LocalizerOnly:
                case ApproachType.LDA:
                case ApproachType.GLS:
                    {
                        // Only the first ILS listed for the runway is used, even if the runway has
                        // several.
                        var ils = this._Runway.ILSs.FirstOrDefault();
                        if (ils != null)
                        {
                            var navFreq1 = new NavFreq()
                            {
                                Name = ils.Name,
                                Position = ils.Runway.Position,
                                MagVar = (double)ils.MagVar,
                                Identifier = ils.Identifier,
                                CountryCode = ils.CountryCode,
                                type = NavFreqType.ILS,
                                Elevation = (int)ils.Elevation,
                                Range = (float)ils.Range,
                                RunwayId = (long)ils.RunwayId,
                                Frequency = (double)ils.Frequency
                            };
                            if (ils.AirportIcao != null)
                            {
                                navFreq1.IcaoCode = ils.AirportIcao;
                            }
                            if (ils.UserModified != null)
                            {
                                navFreq1.UserModified = (bool)ils.UserModified;
                            }
                            return navFreq1;
                        }
                        return null;
                    }
                case ApproachType.VOR_DME:
                case ApproachType.VORTAC:
                case ApproachType.VOR:
                    // Precondition: FinalWpts must be non-empty and its first Tag must be a
                    // TERPLeg, since First() and the cast throw otherwise. A null or non-positive
                    // navaid id yields null.
                    if (((TERPLeg)this.FinalWpts.First().Tag).NavaidNavFixId != null)
                    {
                        if ((int)((TERPLeg)this.FinalWpts.First().Tag).NavaidNavFixId.Value > 0)
                        {
                            var navFix = P2ADataLinq.Data.DataMgr.GetNavFix((long)(int)((TERPLeg)this.FinalWpts.First().Tag).NavaidNavFixId.Value);
                            if (navFix != null)
                            {
                                // The VOR is matched by the fix's position and country code, and
                                // only for fixes typed VOR. The result sets no IcaoCode, RunwayId
                                // or UserModified.
                                if (navFix.Type == P2AEnums.NavFixType.VOR)
                                {
                                    var vor = P2ADataLinq.Data.DataMgr.GetVOR(navFix.Position, navFix.CountryCode);
                                    if (vor != null)
                                    {
                                        var navFreq1 = new NavFreq()
                                        {
                                            Name = vor.Name,
                                            Position = vor.Position,
                                            MagVar = (double)vor.MagVar,
                                            Identifier = vor.Identifier,
                                            CountryCode = vor.CountryCode,
                                            type = NavFreqType.VOR,
                                            Elevation = (int)vor.Elevation,
                                            Range = (float)vor.Range,
                                            Frequency = (double)vor.Frequency
                                        };
                                        return navFreq1;
                                    }
                                }
                            }
                        }
                    }
                    return null;

                case ApproachType.NDB:
                case ApproachType.NDB_DME:
                    {
                        // A null navaid id becomes 0 and so fails the id > 0 test, giving null.
                        // Unlike the VOR branch, the fix type is not checked, and the NDB nearest
                        // the fix's position is taken.
                        var id = ((TERPLeg)this.FinalWpts.First().Tag).NavaidNavFixId ?? 0;
                        if (id > 0)
                        {
                            var navFix = P2ADataLinq.Data.DataMgr.GetNavFix(id);
                            if (navFix != null)
                            {
                                var ndb = P2ADataLinq.Data.DataMgr.GetNearestNDB(navFix.Position, navFix.CountryCode);
                                if (ndb != null)
                                {
                                    // A missing NDB elevation or range becomes 0 instead of
                                    // failing the cast.
                                    var navFreq1 = new NavFreq()
                                    {
                                        Name = ndb.Name,
                                        Position = ndb.Position,
                                        MagVar = (double)ndb.MagVar,
                                        Identifier = ndb.Identifier,
                                        CountryCode = ndb.CountryCode,
                                        type = NavFreqType.NDB,
                                        Elevation = (int)(ndb.Elevation != null ? (int)ndb.Elevation : 0),
                                        Range = (float)(ndb.Range != null ? (float)ndb.Range : 0),
                                        Frequency = (double)ndb.Frequency
                                    };
                                    if (ndb.AirportIcao != null)
                                    {
                                        navFreq1.IcaoCode = ndb.AirportIcao;
                                    }
                                    if (ndb.UserModified != null)
                                    {
                                        navFreq1.UserModified = (bool)ndb.UserModified;
                                    }
                                    return navFreq1;
                                }
                            }
                        }

                        return null;
                    }
            }
            return null;
        }

        /// <summary>
        /// Defaults to the runway's own name on first read.
        /// </summary>
        public string RwyName
        {
            get
            {
                if (_rwyName == null)
                {
                    _rwyName = _Runway.RwyName;
                }
                return _rwyName;
            }
            set
            {
                // A name the airport cannot resolve to a runway is ignored silently. Setting a
                // name changes only the stored string, not _Runway.
                if (this._Airport.GetRunway(value) != null)
                {
                    _rwyName = value;
                }
            }
        }

        public Wpt FirstPublishedWpt
        {
            get
            {
                if (_firstPublishedWpt == null)
                {
                    // First named waypoint whose name is shown; recomputed while none exists.
                    _firstPublishedWpt = this.NamedWpts.Where(w => w.NameVisible).FirstOrDefault();
                }
                return _firstPublishedWpt;
            }
        }

        /// <summary>
        /// Intermediate fix: the first final waypoint. Only Visual approaches with no final
        /// waypoints fall back to the first named waypoint flagged IsIf. The setter overrides the
        /// cached value.
        /// </summary>
        public Wpt IF
        {
            get
            {
                if (_ifWpt == null)
                {
                    _ifWpt = this.FinalWpts.FirstOrDefault();

                    if (_ifWpt == null)
                    {
                        if (this.Type == ApproachType.Visual)
                        {
                            _ifWpt = this.NamedWpts.Where(w => w.IsIf).FirstOrDefault();
                        }
                    }
                }

                return _ifWpt;
            }
            set { _ifWpt = value; }
        }

        public FPLeg IFLeg
        {
            get
            {
                if (this._ifWpt != null)
                {
                    // Matches by reference against the cached fix, so it depends on IF having been
                    // read or set first.
                    return NamedLegs.Where(l => l.Fix == _ifWpt).FirstOrDefault();
                }
                return null;
            }
        }

        /// <summary>
        /// Prefers a named waypoint flagged IsIaf. Failing that, it searches the active
        /// transition's named waypoints, or takes the first final waypoint when no transition is
        /// active. Because the fallback runs after the first lookup on the same call, a null from
        /// the transition search is retried on each read.
        /// </summary>
        public Wpt IAF
        {
            get
            {
                if (_iafWpt == null)
                {
                    _iafWpt = this.NamedWpts.Where(w => w.IsIaf).FirstOrDefault();
                }

                if (_iafWpt == null)
                {
                    if (ActiveTransition != null)
                    {
                        _iafWpt = ActiveTransition.NamedWpts.Find(o => o.IsIaf);
                    }
                    else
                        _iafWpt = this.FinalWpts.FirstOrDefault();
                }
                return _iafWpt;
            }
        }

        public FPLeg IAFLeg
        {
            get
            {
                // Null until IAF has been read, because only that getter fills _iafWpt.
                if (this._iafWpt != null)
                    return NamedLegs.Where(l => l.Fix == _iafWpt).FirstOrDefault();
                return null;
            }
        }

        public Wpt FAF
        {
            get
            {
                if (_fafWpt == null)
                {
                    // Falls back to the first final waypoint when no named waypoint is flagged
                    // IsFaf. With FinalWpts null or empty, the result stays null.
                    _fafWpt = this.NamedWpts.Where(w => w.IsFaf).FirstOrDefault();
                }

                if (_fafWpt == null && FinalWpts != null)
                {
                    if (FinalWpts.Count > 0)
                    {
                        _fafWpt = FinalWpts.First();
                    }
                }
                return _fafWpt;
            }
        }

        public FPLeg FAFLeg
        {
            get
            {
                // Null until FAF has been read, because only that getter fills _fafWpt.
                if (this._fafWpt != null)
                    return NamedLegs.Where(l => l.Fix == _fafWpt).FirstOrDefault();
                return null;
            }
        }

        public Wpt RwyFix
        {
            get
            {
                if (this._rwyFix == null)
                {
                    // Takes the first named waypoint flagged either IsInitialApproachFix or
                    // IsMapt, whichever comes first in list order.
                    this._rwyFix = this.NamedWpts.Where(o => o.IsInitialApproachFix || o.IsMapt).FirstOrDefault();
                }
                return this._rwyFix;
            }
        }

        /// <summary>
        /// Returns the first leg of the coded procedure: the transition's first leg when transition
        /// legs exist, otherwise the first final leg, otherwise null.
        /// </summary>
        internal FPLeg GetFirstCIFLeg()
        {
            if (TransitionLegs != null)
            {
                if (TransitionLegs.Count > 0)
                    return TransitionLegs[0];
            }
            if (FinalLegs != null)
            {
                if (FinalLegs.Count > 0)
                    return FinalLegs[0];
            }
            return null;
        }

        public Wpt NextWaypoint
        {
            get { return this._nextWaypoint; }
            set { _nextWaypoint = value; }
        }

        public string DisplayName
        {
            get
            {
                // Example: TypeStr "ILS", Suffix "Z", runway "27L" and transition "ABC" give "ILS
                // Z RW27L ABC". An empty suffix or transition drops that part and its leading
                // space.
                return TypeStr + (string.IsNullOrEmpty(Suffix) ? "" : " " + Suffix) + " RW" + _Runway.Name + (!string.IsNullOrEmpty(ActiveTransitionName) ? " " + ActiveTransitionName : "");
            }
        }

        /// <summary>
        /// The copy shares the airport and runway references. Its waypoint lists are new List
        /// instances holding the same Wpt references, so adding or removing entries does not affect
        /// the source, but editing a Wpt does. FullWpts, FinalWpts, NamedWpts, MAWpts and BaseWpts
        /// must be non-null, because the List constructor throws on null.
        /// </summary>
        public Approach Clone()
        {
            var appr = new Approach()
            {
                Id = Id,
                _Airport = this._Airport,
                Type = Type,
                _Runway = _Runway,
                Name = Name,
                ApprName = ApprName,
                MissedApproachStartIndex = MissedApproachStartIndex,
                Distance = Distance,
                RunwayId = this.RunwayId
            };

            // The copy resolves its transition by name through its own GetTransition, so it gets
            // its own transition object rather than sharing this one's.
            appr.ActivateTransition(_activeTransitionName);
            appr.FullWpts = new List<Wpt>(FullWpts);
            appr.FinalWpts = new List<Wpt>(FinalWpts);
            appr.NamedWpts = new List<Wpt>(NamedWpts);
            appr.MAWpts = new List<Wpt>(MAWpts);
            appr._baseWpts = new List<Wpt>(BaseWpts);
            appr.IsActivated = this.IsActivated;
            appr.MinVectorApprStartAltitude = MinVectorApprStartAltitude;
            return appr;
        }

        /// <summary>
        /// Uses the top altitude of whichever comes earlier in NamedWpts: the first at-or-below
        /// constrained waypoint or the first between-constrained one. Example: at-or-below at index
        /// 3 and between at index 1 selects index 1. When neither is in NamedWpts, the first
        /// altitude-constrained waypoint is used. A result of 0 is not cached, so it is recomputed
        /// on each read.
        /// </summary>
        public int InitialApproachAltitude
        {
            get
            {
                if (this._initialApproachAltitude == 0)
                {
                    if (NamedWpts == null || NamedWpts.Count == 0) return 0;
                    var wpt = AtOrBelowAltitudeConstrainedWpts?.Count > 0 ? AtOrBelowAltitudeConstrainedWpts.FirstOrDefault() : null;
                    var wptBet = BetweenAltitudeConstrainedWpts?.Count > 0 ? BetweenAltitudeConstrainedWpts.FirstOrDefault() : null;
                    var indx1 = (wpt != null) ? NamedWpts.FindIndex(o => o == wpt) : -1;
                    var indx2 = (wptBet != null) ? NamedWpts.FindIndex(o => o == wptBet) : -1;

                    if (indx1 >= 0 && (indx2 == -1 || indx1 < indx2))
                    {
                        _initialApproachAltitude = NamedWpts[indx1]?.TopAltitude ?? 0;
                    }
                    else if (indx2 >= 0 && (indx1 == -1 || indx2 < indx1))
                    {
                        _initialApproachAltitude = NamedWpts[indx2]?.TopAltitude ?? 0;
                    }
                    else if (AltitudeConstrainedWpts?.Count > 0)
                        _initialApproachAltitude = AltitudeConstrainedWpts.FirstOrDefault()?.TopAltitude ?? 0;
                }

                return _initialApproachAltitude;
            }
        }

        /// <summary>
        /// Records the name both as the old and the active transition name. The active transition
        /// becomes a clone of the named transition, or null when GetTransition finds none.
        /// </summary>
        internal void ActivateTransition(string name)
        {
            this._OldTransitionName = name;

            _activeTransitionName = name;
            _activeTransition = GetTransition(name)?.Clone();
        }

        public int MinVectorApprStartAltitude
        {
            get { return _minVectorApprStartAltitude; }
            set { _minVectorApprStartAltitude = value; }
        }

        public int MDA => EstimatdeMDA;
        /// <summary>
        /// Estimates the MDA as field elevation plus the larger of a per-type height floor and the
        /// terrain-derived clearance, plus a small buffer. Example: field 500, terrain maxima 900
        /// and 1100, type "VOR" and not precision: clearance = max(1200, 1400) - 500 = 900. That
        /// beats the floor of 500, so 900 + 50 = 950, and 500 + 950 = 1450 is passed to
        /// RoundAltitude.
        /// </summary>
        public int EstimatdeMDA
        {
            get
            {
                var approachType = TypeStr;
                var fieldElevation = (int)this._Airport.Elevation;
                // Both terrain samples run from the runway along the reciprocal of its heading.
                // For example, heading 270 gives (270 + 180) % 360 = 90. The two calls differ only
                // in their numeric arguments.
                var maxElevationAlongCenterline5nmFrom5nmAbove = Geo.GetMaxElevationAlongPath(_Runway.Position, ((float)_Runway.Heading + 180) % 360, 4, 0.5, 1);
                var maxElevationAlongCenterline3nmFrom15nmAbove = Geo.GetMaxElevationAlongPath(_Runway.Position, ((float)_Runway.Heading + 180) % 360, 10, 0.5, 3);

                if (string.IsNullOrEmpty(approachType))
                {
                    // With no type string, the result is a flat 800 above the field, unrounded,
                    // and the terrain samples are not used.
                    return fieldElevation + 800;
                }

                var normalizedType = approachType.Trim().ToUpperInvariant();
                // The precision flag takes priority, so "ILS" only receives 400 when
                // isPrecisionApproach is false. Unlisted types get 800.
                int typeMinimum = isPrecisionApproach ? 200 :
                    (normalizedType == "ILS" || normalizedType == "LOC" || normalizedType == "LOCBC") ? 400 :
                    (normalizedType == "VOR" || normalizedType == "VOR/DME" || normalizedType.StartsWith("VOR-A") || normalizedType.StartsWith("VOR/DME-A")) ? 500 :
                    (normalizedType == "ASR" || normalizedType == "LPV" || normalizedType == "RNAV" || normalizedType == "GPS") ? 700 :
                    (normalizedType == "RNP" || normalizedType == "RNP RWY") ? 900 :
                    (normalizedType == "NDB") ? 800 :
                    (normalizedType == "LDA") ? 700 :
                    (normalizedType == "VDP") ? 350 :
                    (normalizedType == "DVOR" || normalizedType == "MLS") ? 300 :
                    800;

                double relativeHigh1 = maxElevationAlongCenterline5nmFrom5nmAbove + 300;
                double relativeHigh2 = maxElevationAlongCenterline3nmFrom15nmAbove + 300;
                // Each terrain maximum gets 300 of clearance. The higher of the two is then made
                // relative to the field, so it can be compared with the type floor.
                var relativeHigh3 = (relativeHigh1 > relativeHigh2 ? relativeHigh1 : relativeHigh2) - fieldElevation;

                // RNP, ASR, LPV and NDB approaches get a 75 buffer; all other types get 50.
                double otherBuffer =
                    (normalizedType == "RNP" || normalizedType == "RNP RWY" ||
                    normalizedType == "ASR" || normalizedType == "LPV" ||
                     normalizedType == "NDB")
                     ? 75 : 50;

                double mda = typeMinimum > relativeHigh3 ? typeMinimum + otherBuffer : relativeHigh3 + otherBuffer;

                // The sum is truncated to int before rounding. RoundAltitude is given 25 and the
                // airport's magnetic variation.
                return (int)Helper.RoundAltitude((int)fieldElevation + (int)(mda), 25, (int)this._Airport.MagVariation);
            }
        }

        /// <summary>
        /// Alias for the MSA estimate, in the same way that MDA aliases EstimatdeMDA.
        /// </summary>
        public int MSA => EstimatedMSA;

    }
}
