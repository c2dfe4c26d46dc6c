/*
 * Adds derived, mostly lazily cached details to the Approach row mapped to the FINALApproaches
 * table: its airport, runway, transitions, final course, vector turn direction and display names.
 * Most getters compute a value on first read, store it in a backing field, and return the stored
 * value afterwards. A sentinel or null marks "not computed" (long.MaxValue, null, Unknown or
 * zero), so a value that can't be resolved yet is tried again on the next read. The airport is
 * loaded by AirportId through DataMgr, and the runway, transitions, final course and names are all
 * derived from the airport, the runway and the final waypoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB.Common;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using SharpDX.DirectInput;
using System.Security.AccessControl;
using LinqToDB.Mapping;

namespace P2ADataLinq.DataModel
{
    [Table("FINALApproaches")]
    public partial class Approach
    {
        /// <summary>
        /// long.MaxValue is the "not yet computed" marker that FinalCourse checks; it stays there
        /// if no course can be derived.
        /// </summary>
        long _FinalCourse=long.MaxValue;
        string _Type = "";
        string _proc = "";
        public Approach(Airport apt)
        {
            // Stores the airport straight into the cache field, so AirportId is left unchanged
            // here, unlike with the _Airport setter.
            this._ap = apt;
        }
        public Approach()
        {
        }
        static private readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        TurnDirection _VectorDirection = TurnDirection.Unknown;
        public TurnDirection VectorDirection
        {
            get
            {
                // left turn to final check
                if (_VectorDirection == TurnDirection.Unknown)
                {
                    // The direction is taken from the first named leg whose name starts with "rv"
                    // or "vc", ignoring case. A negative turn from that leg's true track to
                    // FinalCourse means Left; zero or positive means Right. If there is no such
                    // leg, the value stays Unknown and is looked up again on the next read.
                    if (NamedLegs.Count > 0)
                    {
                        var rv = NamedLegs
                            .Where(l => l.Name.ToLower().StartsWith("rv") || l.Name.ToLower().StartsWith("vc"))
                            .FirstOrDefault();
                        if (rv != null)
                        {
                            if (this.FinalCourse > 0)
                            {
                                if (Geo.TurnToBearingDegrees(rv.TrackTrue, (int)this.FinalCourse) < 0)
                                {
                                    _VectorDirection = TurnDirection.Left;
                                }
                                else
                                {
                                    _VectorDirection = TurnDirection.Right;
                                }
                            }
                        }
                    }
                }
                return _VectorDirection;
            }
            set
            {
                // An assigned direction overrides the derived one, because the getter only derives
                // a direction while the value is Unknown.
                _VectorDirection = value;
            }
        }

        bool _isActive = false;
        public bool IsActivated
        {
            get { return this._isActive; }
            set
            {
                this._isActive = value;
            }
        }

        public bool isStarted
        {
            get;
            set;
        }

        public TimeSpan ETE
        {
            get;
            set;
        }

        public double Distance
        {
            get;
            set;
        }

        bool _isFromBaseDB = false;

        public bool IsFromBaseDB
        {
            get { return this._isFromBaseDB; }
            set { this._isFromBaseDB = value; }
        }


        Airport _ap = null;
        public Airport _Airport
        {
            get
            {
                // Loads the airport once and caches it. IsFromBaseDB picks the base or regular
                // lookup, so it must be set before the first read. If AirportId is zero or less,
                // the getter returns null and tries again on the next read.
                if (_ap == null)
                {
                    if (this.AirportId > 0)
                    {
                        if (this._isFromBaseDB)
                        {
                            this._ap = DataMgr.GetBaseAirport(this.AirportId);
                        }
                        else
                        {
                            this._ap = DataMgr.GetAirport(this.AirportId);
                        }
                    }
                }
                return _ap;
            }

            internal set
            {
                this._ap = value;
                // Keeps AirportId in step with the cached airport.
                this.AirportId = value.Id;
            }
        }

        Runway _rw = null;
        public Runway _Runway
        {
            get
            {
                if (this._rw == null)
                {
                    // First looks for the runway whose Id matches RunwayId among the airport's
                    // runways.
                    _rw = _Airport?._Runways.Where(rw => rw.Id == RunwayId).FirstOrDefault();

                    // hmm, no runway for us.. wtf??
                    if (this._rw == null)
                    {
                        // best guess then....
                        if (DataMgr.ATCFltPlan != null)
                        {
                            if (_Airport != null)
                            {
                                this._rw = _Airport.ActiveArrivalRunway(DataMgr.ATCFltPlan.Type);
                            }
                            else
                            {
                                if (DataMgr.ATCFltPlan.DestinationAirport != null)
                                {
                                    this._rw = DataMgr.ATCFltPlan.DestinationAirport.ActiveArrivalRunway(DataMgr.ATCFltPlan.Type);
                                }
                            }
                        }
                        else if (DataMgr.GPSFltPlan != null)
                        {
                            if (_Airport != null)
                            {
                                this._rw = _Airport.ActiveArrivalRunway(DataMgr.GPSFltPlan.Type);
                            }
                            else
                            {
                                if (DataMgr.GPSFltPlan.DestinationAirport != null)
                                {
                                    this._rw = DataMgr.GPSFltPlan.DestinationAirport.ActiveArrivalRunway(DataMgr.GPSFltPlan.Type);
                                }
                            }
                        }
                        else
                        {
                            if (_Airport != null)
                            {
                                this._rw = _Airport.ActiveArrivalRunway(FltPlanType.IFR);
                            }
                        }
                    }
                }
                return this._rw;
            }

            internal set
            {
                // Ignores null and any runway from a different airport, so RunwayName and RunwayId
                // always describe a runway of this approach's airport.
                if (value!=null)
                {
                    if (value.AirportId == this.AirportId)
                    {
                        this._rw = value;
                        this.RunwayName = value.Name;
                        this.RunwayId = value.Id;
                    }
                }
            }
        }


        List<ApproachTransition> _trans = null;
        public List<ApproachTransition> Transitions
        {
            get
            {
                if (this._trans == null)
                {
                    // Keeps the airport's transitions that share this approach's type and runway.
                    // It is built once, so transitions added to the airport later are not picked
                    // up, and it needs _Airport to be non-null.
                    this._trans = (from a in this._Airport.ApproachTransitions
                                   where a.apprType == this.Type && a.RunwayId == this.RunwayId
                                   select a).ToList();
                }
                return this._trans;
            }
        }

        long? _finalturntorwy = null;
        public long FinalTurnToRwy
        {
            get
            {
                if (_finalturntorwy == null)
                {
                    // The absolute turn from the last final waypoint's track to the runway
                    // heading, cached after the first read.
                    _finalturntorwy = (long)Math.Abs(Geo.TurnToBearingDegrees(this.FinalWpts.Last().Track, this.runway.RwyHeading));
                }
                return (long)_finalturntorwy;
            }
        }

        public bool isVectored
        {
            get
            {
                if (this.NamedLegs != null)
                {
                    // Only "vc" legs count here, while VectorDirection also accepts "rv" legs.
                    return this.NamedLegs.Any(l => l.Name.ToLower().StartsWith("vc"));
                }
                else
                {
                    return false;
                }
            }
        }

        bool? _iscircling = null;

        public bool isCircling
        {
            get
            {
                if (this._iscircling == null)
                {
                    // A final segment 30 or more degrees off the runway heading counts as
                    // circling. For example, a 40 degree turn is circling and a 20 degree turn is
                    // not.
                    this._iscircling = this.FinalTurnToRwy >= 30;
                }
                return (bool)this._iscircling;
            }
        }

        public ApproachType Type
        {
            get { return (ApproachType)this.apprType; }
            set
            {
                this.apprType = (long)value;
            }
        }

        public double FinalDistance
        {
            get
            {
                if (_finaldist == 0)
                {
                    // Adds up the track distances of all final waypoints except the first one. For
                    // example, legs of 3.0, 4.5 and 2.5 give 10.0 - 3.0 = 7.0. Zero means "not
                    // computed", so a true total of zero is worked out again on every read.
                    _finaldist = this.FinalWpts.Sum(w => w.TrackDistance) - this.FinalWpts.First().TrackDistance;
                }
                return _finaldist;
            }
        }
        double _finaldist=0;

        public long FinalCourse
        {
            get
            {
                if (_FinalCourse == long.MaxValue)
                {
                    if (this.FinalWpts != null)
                    {
                        if (this.FinalWpts.Count > 0)
                        {
                            // A last track of zero counts as missing. If the last track differs
                            // from the second waypoint's track, the second waypoint's track wins.
                            // For example, tracks of 090, 265 and 270 give 265.
                            if (this.FinalWpts.Last().Track != 0)
                            {
                                // This reads FinalWpts[1] only when there are at least two
                                // waypoints; a single waypoint uses its own track.
                                if (this.FinalWpts.Count == 1 || this.FinalWpts.Last().Track == this.FinalWpts[1].Track)
                                {
                                    _FinalCourse = this.FinalWpts.Last().Track;
                                }
                                else
                                {
                                    _FinalCourse = this.FinalWpts[1].Track;
                                }
                            }
                        }
                    }
                    // in case no course...= pretty rare
                    if (_FinalCourse == long.MaxValue && this.FinalWpts.Count>1)
                    {
                        // The fallback is the magnetic bearing from the second-to-last waypoint to
                        // the last one, using the airport's magnetic variation. It needs at least
                        // two waypoints.
                        _FinalCourse = this.FinalWpts[this.FinalWpts.Count-2].Position.BearingToMag(this.FinalWpts.Last().Position, (double)this._Airport.magVar);
                    }
                }
                return _FinalCourse;
            }
        }

        public string TypeStr
        {
            get
            {
                // Turns the enum name into display text. The order matters: GPS becomes RNAV
                // before GTN becomes GPS, so a GTN type ends up as "GPS" and is not changed again.
                // Underscores and hyphens become spaces, so VOR_DME shows as "VOR DME".
                return
                    Enum.GetName(typeof(P2AEnums.ApproachType), this.apprType)
                    .Replace("GPS", "RNAV", StringComparison.OrdinalIgnoreCase)
                    .Replace("GTN", "GPS", StringComparison.OrdinalIgnoreCase)
                    .Replace("_", " ", StringComparison.OrdinalIgnoreCase)
                    .Replace("-", " ");

            }
        }

        public bool isEquivalentType(P2AEnums.ApproachType type)
        {
            // Treats types in the same family as equal: ILS/IGS/LDA/GLS, RNAV/GPS,
            // VOR/VORTAC/VOR_DME and NDB/NDB_DME. For example, asking for ILS on an LDA approach
            // returns true. Any other type must match exactly.
            switch(type)
            {
                case P2AEnums.ApproachType.IGS:
                case P2AEnums.ApproachType.ILS:
                case P2AEnums.ApproachType.GLS:
                case P2AEnums.ApproachType.LDA:
                    return((new P2AEnums.ApproachType[] { P2AEnums.ApproachType.ILS, P2AEnums.ApproachType.IGS, P2AEnums.ApproachType.LDA, P2AEnums.ApproachType.GLS }).Contains(this.Type));
                case P2AEnums.ApproachType.GPS:
                case P2AEnums.ApproachType.RNAV:
                    return((new P2AEnums.ApproachType[] { P2AEnums.ApproachType.RNAV,  P2AEnums.ApproachType.GPS }).Contains(this.Type));
                case P2AEnums.ApproachType.VOR_DME:
                case P2AEnums.ApproachType.VORTAC:
                case P2AEnums.ApproachType.VOR:
                    return ((new P2AEnums.ApproachType[] { P2AEnums.ApproachType.VORTAC, P2AEnums.ApproachType.VOR_DME, P2AEnums.ApproachType.VOR }).Contains(this.Type));
                case P2AEnums.ApproachType.NDB:
                case P2AEnums.ApproachType.NDB_DME:
                    return ((new P2AEnums.ApproachType[] { P2AEnums.ApproachType.NDB_DME, P2AEnums.ApproachType.NDB }).Contains(this.Type));
                default:
                    return type == this.Type;
            }
        }

        public string TypeSimpleStr
        {
            get
            {
                // Localizer types count as "ILS" here, but not in isEquivalentType. RNAV, GPS and
                // any other type give an empty string.
                switch (Type)
                {
                    case P2AEnums.ApproachType.GLS:
                    case P2AEnums.ApproachType.Localizer_Backcourse:
                    case P2AEnums.ApproachType.IGS:
                    case P2AEnums.ApproachType.ILS:
                    case P2AEnums.ApproachType.LocalizerOnly:
                    case P2AEnums.ApproachType.LDA:
                        return "ILS";

                    case P2AEnums.ApproachType.VOR_DME:
                    case P2AEnums.ApproachType.VORTAC:
                    case P2AEnums.ApproachType.VOR:
                        return "VOR";
                    case P2AEnums.ApproachType.NDB:
                    case P2AEnums.ApproachType.NDB_DME:
                        return "NDB";
                    default:
                        return "";
                }
            }
        }

        string _Name = null;

        public string Name
        {
            get
            {
                // Built once from TypeStr and RunwayName. A non-empty Suffix is added after " (".
                // For example, an RNAV approach to runway 27 with suffix Z gives "RNAV Rwy 27 (Z".
                if (_Name == null)
                {
                    _Name = this.TypeStr + " Rwy " + this.RunwayName;
                    if (!string.IsNullOrEmpty(Suffix))
                    {
                        _Name += " (" + Suffix;
                    }
                }
                return _Name;
            }

            set
            {
                // An assigned name replaces the built one. Assigning null makes the getter build
                // it again.
                _Name = value;
            }
        }

        string _procName = null;

        public string ProcName
        {
            get
            {
                if (_procName == null)
                {
                    // Built once in the same way as Name, but with " to Rwy " and without the
                    // suffix. Assigning null makes it rebuild.
                    _procName = this.TypeStr + " to Rwy " + this.RunwayName;
                }
                return _procName;
            }

            set
            {
                _procName = value;
            }
        }

        public string Identifier
        {
            get
            {
                return this.ApprName;
            }
        }
    }
}
