/*
 * Maps approach rows to database columns and associations through LinqToDB attributes, and builds
 * vector waypoints that lead an aircraft from its current position onto the approach.
 * ComputeVectorWpts works on FullWpts and NamedWpts and adds each new point with InsertAfter(null,
 * ...), which puts it at the front of both lists. Points added later therefore come earlier in the
 * sequence, so the final order is the outermost vector point, then any inner one, then the
 * extended-final point, then the original fixes. The spoken and display names and the suffix are
 * built once, cached in backing fields, and returned from those fields afterwards.
 */
namespace P2ADataLinq.DataModel;

using LinqToDB.Mapping;

using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

using System;
using System.Collections.Generic;
using System.Linq;

public partial class Approach
{
    /// <summary>
    /// Identity key, so the database assigns the value on insert.
    /// </summary>
    [Column, PrimaryKey, Identity]
    public long Id { get => _id; set => _id = value; }

    [Column, Nullable]
    public string ApprName { get => _apprName; set => _apprName = value; }

    [Column, Nullable]
    public string RunwayName { get => _runwayName; set => _runwayName = value; }

    [Column, Nullable]
    public long? apprType { get => _apprType; set => _apprType = value; }

    [Column("Runway_Id"), NotNull]
    public long RunwayId { get => _runwayId; set => _runwayId = value; }

    [Column("Airport_Id"), NotNull]
    public long AirportId { get => _airportId; set => _airportId = value; }

    [Column, Nullable]
    public long? MissedApproachStartIndex { get => _missedApproachStartIndex; set => _missedApproachStartIndex = value; }

    /// <summary>
    /// Inserts vector waypoints ahead of the approach fixes, leading the aircraft from its current position onto the final approach course.
    /// The named waypoints are rebuilt from the full waypoint list before the vectors are added.
    /// </summary>
    private void ComputeVectorWpts(GeoPoint currPos, int iafAlt, int iafTrueTrack, bool lFixOrderMatters = false)
    {
        // Needs a position and at least two fixes, because the final course is taken from the leg
        // into the second fix.
        if ((currPos == null) || (FullWpts == null || FullWpts.Count < 2)) { return; }

        // Gives each fix the magnetic bearing from the fix before it; the first fix gets no track
        // here.
        for (int i = 1; i < FullWpts.Count; i++)
        {
            FullWpts[i].Track = FullWpts[i - 1].Position.BearingToMag(FullWpts[i].Position, _Airport.MagVariation);
        }
        // A first fix with no target altitude takes its top altitude, or else 500 ft above the
        // second fix, but never less than runway elevation plus the IFR pattern height.
        if (FullWpts[0].TargetAltitude == 0)
        {
            if (FullWpts[0].TopAltitude > 0) { FullWpts[0].TargetAltitude = FullWpts[0].TopAltitude; }
            else { FullWpts[0].TargetAltitude = (int)Math.Max(FullWpts[1].TargetAltitude + 500, _Runway.Elevation.Value + AppSettings.IFRPatternAGLFt); }
        }

        _fullWpts.Clear();
        _fullWpts.AddRange(FullWpts);

        // tkl is the magnetic final course into the second fix and tkb is its reciprocal; for
        // example tkl 90 gives tkb 270, and tkl 270 gives tkb 90.
        int tkl = FullWpts[1].Track;
        int tkb = (tkl + 180) % 360;

        // Extended-final point on the reciprocal of the final course, behind the first fix, at the
        // profile's extended-final distance but at least 0.25 NM; the magnetic bearing plus the
        // variation is passed to the radial function.
        Wpt currPosWpt = new Wpt()
        {
            Identifier = "",
            viaName = "DCT",
            ViaType = RouteVia.viaVector,
            Name = "",
            AltitudeConstraint = FullWpts[0].AltitudeConstraint,
            TopAltitude = FullWpts[0].TopAltitude,
            TargetAltitude = FullWpts[0].TopAltitude + 500,
            TargetAltitudeCalculated = false,
            MagVar = _Airport.MagVariation,
            Position = Geo.GetLatLonOfRadialDistanceNM(FullWpts[0].Position, tkb + _Airport.MagVariation, Math.Max(0.25, (float)AircraftProfileMgr.CurrentAcftProfile.ExtFinalDistance)),
            OwnerType = WptOwnerType.APPR,
            Owner = this
        };

        // With a null anchor, InsertAfter puts this point at index 0 of both lists, ahead of the
        // first fix.
        InsertAfter(null, currPosWpt);
        currPosWpt.Track = currPos.BearingToMag(currPosWpt.Position, _Airport.MagVariation);

        Wpt ldc = null;
        Wpt ldcNextWpt = null;

        float vectorLegDist = (float)AircraftProfileMgr.CurrentAcftProfile.VectorLegDistance;
        // dltb is the signed turn from the direct course to the extended-final point onto the
        // final course.
        float dltb = Geo.TurnToBearingDegrees((float)Geo.GetMagneticCourseDegrees(currPos, currPosWpt.Position, _Airport.MagVariation), tkl);

        if (Math.Abs(dltb) > 30f)
        {
            // If the direct course to the first fix (now behind the point just placed at index 0)
            // is already within 45° of final, that point is dropped from both lists, the first fix
            // again has no predecessor, and no vectors are added.
            if (Math.Abs(Geo.TurnToBearingDegrees((float)Geo.GetMagneticCourseDegrees(currPos, FullWpts[1].Position, _Airport.MagVariation), tkl)) < 45f)
            {
                FullWpts.RemoveAt(0);
                NamedWpts.RemoveAt(0);
                FullWpts[0].PreviousWaypoint = NamedWpts[0].PreviousWaypoint = null;
                return;
            }
            // Between 30° and 40° no vector points are added and the extended-final point stays as
            // the only lead-in.
            if (Math.Abs(dltb) > 40f)
            {
                ldc = new Wpt { Identifier = "emldc0", viaName = "DCT", ViaType = RouteVia.viaVector, Name = "emldc0", TargetAltitudeCalculated = false, TargetAltitude = currPosWpt.TargetAltitude, AltitudeConstraint = currPosWpt.AltitudeConstraint, TopAltitude = currPosWpt.TopAltitude, MagVar = _Airport.MagVariation, OwnerType = WptOwnerType.APPR, Owner = this };
                int adj = 30;
                // A positive turn is a right turn; adj then swings the vector bearing 30° the
                // other way, so tkb 270 gives a bearing of 240.
                if (dltb > 0)
                {
                    VectorDirection = TurnDirection.Right;
                    adj = -30;
                }
                else
                {
                    VectorDirection = TurnDirection.Left;
                }
                int ldcToIfTrack = (tkb + adj + 360) % 360;
                // The vector point sits one vector-leg distance from the extended-final point; the
                // track into that point is then recomputed from it, and the bearing for a second
                // point is turned twice as far (2 * adj).
                ldc.Position = Geo.GetLatLonOfRadialDistanceNM(currPosWpt.Position, ldcToIfTrack + _Airport.MagVariation, vectorLegDist);
                currPosWpt.Track = Geo.GetMagneticCourseDegrees(ldc.Position, currPosWpt.Position, _Airport.MagVariation);
                tkb = (currPosWpt.Track + 180) % 360;
                ldcToIfTrack = (tkb + (2 * adj) + 360) % 360;

                // Raises the altitude to clear the highest terrain along the leg plus pattern
                // height.
                currPosWpt.TargetAltitude = Math.Max(currPosWpt.TargetAltitude, Geo.GetMaxElevationAlongPath(ldc.Position, currPosWpt.Track, vectorLegDist, 0.5) + ATCMgr.IFRPatternAGL);
                // Rounds up to the next 500 ft, and an exact multiple still goes up one step: 2300
                // becomes 2500, and 2500 becomes 3000.
                currPosWpt.TargetAltitude = (int)(Math.Truncate((double)currPosWpt.TargetAltitude / 500d) * 500d + 500d);
                currPosWpt.TopAltitude = currPosWpt.TargetAltitude;

                dltb = Geo.TurnToBearingDegrees((float)Geo.GetMagneticCourseDegrees(currPos, ldc.Position, _Airport.MagVariation), currPosWpt.Track);
                // A second vector point is added when the aircraft would have to turn more than
                // 90° at the first one, or when the caller requires the fix order to be kept.
                if (Math.Abs(dltb) > 90f || lFixOrderMatters)
                {
                    GeoPoint ldcr = Geo.GetLatLonOfRadialDistanceNM(ldc.Position, ldcToIfTrack + _Airport.MagVariation, vectorLegDist);
                    ldc.Track = Geo.GetMagneticCourseDegrees(ldcr, ldc.Position, _Airport.MagVariation);
                    ldc.TargetAltitude = Math.Max(currPosWpt.TargetAltitude, Geo.GetMaxElevationAlongPath(ldcr, ldc.Track, vectorLegDist, 0.5) + ATCMgr.IFRPatternAGL);
                    ldcNextWpt = new Wpt
                    {
                        Position = ldcr,
                        Identifier = "emldc1",
                        ViaType = RouteVia.viaVector,
                        Name = "emldc1",
                        TargetAltitudeCalculated = false,
                        TargetAltitude = ldc.TargetAltitude + 500,
                        TopAltitude = ldc.TargetAltitude + 500,
                        AltitudeConstraint = AltitudeConstraint.AtAltitude,
                        MagVar = _Airport.MagVariation,
                        OwnerType = WptOwnerType.APPR,
                        Owner = this
                    };
                    // This track is the direct course from the aircraft, since this point becomes
                    // the first in the sequence.
                    ldcNextWpt.Track = Geo.GetMagneticCourseDegrees(currPos, ldcNextWpt.Position, _Airport.MagVariation);

                    ldc.TargetAltitude = (int)(Math.Truncate((double)ldc.TargetAltitude / 500d) * 500d + 500d);
                    ldc.TopAltitude = ldc.TargetAltitude;
                }

                // Inserted at the front, ahead of the extended-final point; a second point
                // inserted after this goes ahead of it.
                InsertAfter(null, ldc);
                if (ldcNextWpt == null)
                {
                    ldc.Track = Geo.GetMagneticCourseDegrees(currPos, ldc.Position, _Airport.MagVariation);
                }
                else
                {
                    ldc.Track = Geo.GetMagneticCourseDegrees(ldcNextWpt.Position, ldc.Position, _Airport.MagVariation);
                    // The outer point is set 1000 ft above the inner one, replacing the 500 ft set
                    // when it was created.
                    ldcNextWpt.TargetAltitude = ldc.TargetAltitude + 1000;
                    ldcNextWpt.TopAltitude = ldcNextWpt.TargetAltitude;
                    InsertAfter(null, ldcNextWpt);
                }
            }
            return;
        }

        // Small turns onto final (up to 30°) reach here; the IAF's track then decides whether a
        // side entry is needed.
        int iafTurnToFinal = Geo.TurnToBearingDegrees(iafTrueTrack, tkl);
        ldc = new Wpt { Identifier = "emldc0", viaName = "DCT", ViaType = RouteVia.viaVector, Name = "emldc0", TargetAltitudeCalculated = false, TargetAltitude = currPosWpt.TargetAltitude, AltitudeConstraint = currPosWpt.AltitudeConstraint, TopAltitude = currPosWpt.TopAltitude, MagVar = _Airport.MagVariation, OwnerType = WptOwnerType.APPR, Owner = this };
        if (Math.Abs(iafTurnToFinal) > 60)
        {
            //determine which side of the approach course the aircraft is on

            double distFromFinalCourse = Geo.GetDistanceOffCourseNM(NamedWpts[1].Position, NamedWpts[2].Position, currPos);

            // With tkl 90 and a non-positive offset, the crossing entry is 180 and the IF entry is
            // 135; a positive offset gives 0 and 315.
            int pltCrEntry = (tkl + 90) % 360;  //approach direction if we need to cross the final course
            int pltEntry = (tkl + 45) % 360;    //approach direction to the IF
            if (distFromFinalCourse > 0)
            {
                pltCrEntry = (tkl + 270) % 360;
                pltEntry = (tkl + 225) % 360;
            }
            int pltCrExit = (pltCrEntry + 180) % 360;
            int pltExit = (pltEntry + 180) % 360;

            GeoPoint pos = null;

            // True when the aircraft is more than one vector leg farther from the last named fix
            // than the extended-final point is.
            if (currPos.DistanceTo(NamedWpts.Last().Position) - vectorLegDist > currPosWpt.Position.DistanceTo(NamedWpts.Last().Position))
            {
                //the LDC is closer to the airport than the aircraft, i.e., on the same side of the airport. Get
                //the LDC and work from that point

                //get a position estimate for the hold pattern LDC
                pos = Geo.GetLatLonOfRadialDistanceNM(currPosWpt.Position, tkb, vectorLegDist);

                // Side offsets are capped at half the cross-track distance so the points do not
                // overshoot the final course.
                ldc.Position = Geo.GetLatLonOfRadialDistanceNM(pos, pltExit, Math.Min(vectorLegDist, Math.Abs(distFromFinalCourse) / 2));
                ldc.TargetAltitude = currPosWpt.TargetAltitude;
                InsertAfter(null, ldc);

                ldcNextWpt = new Wpt
                {
                    Identifier = "emldc1",
                    ViaType = RouteVia.viaVector,
                    Name = "emldc1",
                    TargetAltitudeCalculated = false,
                    TargetAltitude = ldc.TargetAltitude + 500,
                    TopAltitude = ldc.TargetAltitude + 500,
                    AltitudeConstraint = AltitudeConstraint.AtAltitude,
                    MagVar = _Airport.MagVariation,
                    OwnerType = WptOwnerType.APPR,
                    Owner = this
                };
                ldcNextWpt.Position = Geo.GetLatLonOfRadialDistanceNM(ldc.Position, pltCrExit, Math.Min(vectorLegDist, Math.Abs(distFromFinalCourse) / 2));
                ldcNextWpt.Track = Geo.GetMagneticCourseDegrees(currPos, ldcNextWpt.Position, _Airport.MagVariation);
                ldcNextWpt.TargetAltitude = Math.Max(ldc.TargetAltitude, Geo.GetMaxElevationAlongPath(currPos, ldcNextWpt.Track, currPos.DistanceTo(ldcNextWpt.Position), 0.5) + AppSettings.IFRPatternAGLFt);
                // Rounds up to the next 1000 ft: 3200 becomes 4000, and 4000 becomes 5000.
                ldcNextWpt.TargetAltitude = (int)Math.Truncate((double)ldcNextWpt.TargetAltitude / 1000d) * 1000 + 1000;
                ldcNextWpt.TopAltitude = ldcNextWpt.TargetAltitude;
                InsertAfter(null, ldcNextWpt);
                return;
            }

            //the LDC is on the opposite side of the airport from the aircraft.
            pos = Geo.GetIntersectionOfRadialsDeg(currPos, pltCrEntry, NamedWpts[0].Position, tkb);
            // The base point is where a crossing course from the aircraft meets the reciprocal of
            // final from the extended-final point, shifted toward the IF side.
            ldc.Position = Geo.GetLatLonOfRadialDistanceNM(pos, pltExit, Math.Min(vectorLegDist, Math.Abs(distFromFinalCourse) / 2));
            pos = Geo.GetLatLonOfRadialDistanceNM(ldc.Position, pltCrExit, Math.Min(vectorLegDist, Math.Abs(distFromFinalCourse) / 2));
            ldc.Track = Geo.GetMagneticCourseDegrees(pos, ldc.Position, _Airport.MagVariation);
            currPosWpt.Track = Geo.GetMagneticCourseDegrees(ldc.Position, currPosWpt.Position, _Airport.MagVariation);

            ldc.TargetAltitude = currPosWpt.TargetAltitude;
            InsertAfter(null, ldc);
            return;
        }

        _ = _Runway.RwyHeading;

        // Nearly aligned case: one vector point half a leg behind the extended-final point, on the
        // same course the aircraft is already flying.
        currPosWpt.Track = Geo.GetMagneticCourseDegrees(currPos, currPosWpt.Position, _Airport.MagVariation);
        int ifToLdcCourse = (currPosWpt.Track + 180) % 360;

        ldc.Position = Geo.GetLatLonOfRadialDistanceNM(currPosWpt.Position, ifToLdcCourse + _Airport.MagVariation, vectorLegDist / 2f);
        ldc.Track = currPosWpt.Track;
        ldc.TargetAltitude = currPosWpt.TargetAltitude;
        InsertAfter(null, ldc);
    }

    /// <summary>
    /// Inserts newWpt at the index of point, so it comes ahead of point, or at index 0 when point
    /// is null, and relinks PreviousWaypoint on the neighbours. If point is missing from FullWpts
    /// nothing changes; if it is missing only from NamedWpts, just FullWpts is updated.
    /// </summary>
    private void InsertAfter(Wpt point, Wpt newWpt)
    {
        int index = 0;
        if (point != null) { index = FullWpts.IndexOf(point); }
        if (index < 0) { return; } //point not found, this shouldn't happen. 
        // The guard keeps an empty list from being indexed when inserting at 0.
        if (index < FullWpts.Count) { FullWpts[index].PreviousWaypoint = newWpt; }
        if (index > 0) { newWpt.PreviousWaypoint = FullWpts[index - 1]; }
        else { newWpt.PreviousWaypoint = null; }
        FullWpts.Insert(index, newWpt);

        index = 0;
        if (point != null) { index = NamedWpts.IndexOf(point); }
        if (index < 0) { return; } //point not found, this shouldn't happen. 
        // Runs after the FullWpts step, so newWpt's PreviousWaypoint ends up as its neighbour in
        // NamedWpts.
        if (index < NamedWpts.Count) { NamedWpts[index].PreviousWaypoint = newWpt; }
        if (index > 0) { newWpt.PreviousWaypoint = NamedWpts[index - 1]; }
        else { newWpt.PreviousWaypoint = null; }
        NamedWpts.Insert(index, newWpt);
    }



    /// <summary>
    /// A text name that is spoken when referring to this approach by voice.
    /// </summary>
    public string SpokenName
    {

        get
        {
            // Built only while the cache is empty; later changes to the transition or suffix are
            // not reflected until _spokenName is cleared.
            if (string.IsNullOrEmpty(_spokenName))
            {
                _spokenName = TypeStr;
                if (!string.IsNullOrEmpty(Suffix))
                {
                    // The suffix is spoken in its phonetic form.
                    _spokenName += "" + SpeechGenerator.GeneratePhonetic(Suffix);
                }

                _spokenName += "Runway " + SpeechGenerator.SpokenRunwayFromRunwayName(RwyName);

                if (!string.IsNullOrEmpty(ActiveTransitionName))
                {
                    // A transition named DCT in any letter case is left out of the name.
                    if (ActiveTransitionName.ToLower() != "dct")
                    {
                        _spokenName += $" via  {ActiveTransitionName}";
                    }
                }
            }
            return _spokenName;
        }
    }

    /// <summary>
    /// A text read on maps that describes this approach
    /// </summary>
    public string SpokenDisplayName
    {
        get
        {
            // Same layout as SpokenName but with the raw suffix and runway name, cached in its own
            // field.
            if (string.IsNullOrEmpty(_spokenDisplayName))
            {
                _spokenDisplayName = TypeStr;
                if (!string.IsNullOrEmpty(Suffix))
                {
                    _spokenDisplayName += "" + Suffix;
                }

                _spokenDisplayName += "Runway " + RwyName;

                if (!string.IsNullOrEmpty(ActiveTransitionName))
                {
                    if (ActiveTransitionName.ToLower() != "dct")
                    {
                        _spokenDisplayName += $" via  {ActiveTransitionName}";
                    }
                }
            }
            return _spokenDisplayName;
        }
    }

    /// <summary>
    /// Extract the suffix from this approach ID. If there is no suffix, return an empty string
    /// </summary>
    public string Suffix
    {
        get
        {
            // null means not yet computed; an empty string is a cached result meaning there is no
            // suffix.
            if (_suffix == null)
            {
                if (ApprName != null)
                {
                    // Pattern and visual approaches never have a suffix.
                    if (!new ApproachType[] { ApproachType.VFRPattern, ApproachType.Visual }.Contains(Type))
                    {
                        var rwyOnly = RwyName.Replace("RWY", "");
                        // The last character counts as a suffix only if the name is at least two
                        // characters longer than the runway part; with RwyName "RWY27L" the runway
                        // part has 3 characters, so a 5-character name yields its last letter and
                        // a 4-character name yields none.
                        if (ApprName.Length > rwyOnly.Length + 1)
                        {
                            _suffix = ApprName.Last().ToString();
                        }
                        else
                        {
                            _suffix = "";
                        }
                    }
                    else
                    {
                        _suffix = "";
                    }
                }
                else
                {
                    _suffix = "";
                }
            }
            return _suffix;
        }
    }

    /// <summary>
    /// The transitional waypoint on this approach (and to the underlying FAF) that sets the aircraft on the correct inbound heading
    /// </summary>
    public Wpt TurnToFinalWpt => FullWpts.Find(x => x.Name == "TurnToFinal");

    /// <summary>
    /// Gets the turn-to-base waypoint. If there is none, returns null
    /// </summary>
    public Wpt TurnToBaseWpt => FullWpts.Find(x => x.Name == "TurnToBase");

    /// <summary>
    /// Gets the highest target altitude in the missed approach path
    /// </summary>
    public int MissedApproachAltitude
    {
        get
        {
            if (MAWpts.Count > 0)
            {
                // Missed approach with no waypoints gives 0.
                return MAWpts.Max(x => x.TargetAltitude);
            }
            return 0;
        }
    }

    /// <summary>
    /// Gets a list of flight plan legs (if they exist) that connect the IAF to IF
    /// </summary>
    public List<FPLeg> TransitionLegs
    {
        get
        {
            List<FPLeg> legs = new List<FPLeg>();
            // An empty list is returned when there is no active transition or it has no full legs;
            // otherwise its named legs are returned.
            if (ActiveTransition == null || (ActiveTransition.FullLegs == null || ActiveTransition.FullLegs.Count == 0))
            {
                return legs;
            }
            return ActiveTransition.NamedLegs;
        }
    }

    /// <summary>
    /// Adds the airport variation, or 0 without an airport, then wraps: FinalCourse 355 with
    /// variation 10 gives 5.
    /// </summary>
    public double FinalCourseTrue => P2ADataLinq.Data.NavMath.Normalize360(FinalCourse + (_Airport?.MagVariation ?? 0f));

    internal int IfAltitude(int wptGeneratorHighestValue = 0, bool faceToFaceTraining = false)
    {
        // Takes the lower of the IF and IAF targets and lowers it further to a positive cap; IF
        // 3000, IAF 4000 and cap 2500 give 2500 + 1000 = 3500.
        int highest = Math.Min(IF.TargetAltitude, IAF.TargetAltitude);
        if (wptGeneratorHighestValue > 0)
        {
            highest = Math.Min(highest, wptGeneratorHighestValue);
        }

        return highest + (faceToFaceTraining ? 2000 : 1000); //add a buffer around the inbound waypoints
    }

    internal void ClearNamedWpts() => _namedWpts.Clear();
    internal void ClearFullWpts() => _fullWpts.Clear();

    /// <summary>
    /// Joins AirportId to Airport.Id; never null.
    /// </summary>
    [Association(ThisKey = "AirportId", OtherKey = "Id", CanBeNull = false)]
    public Airport airport { get => _airport; set => _airport = value; }

    /// <summary>
    /// Joins this approach's Id to FINALApproach_Id on the transitions.
    /// </summary>
    [Association(ThisKey = "Id", OtherKey = "FINALApproach_Id", CanBeNull = true)]
    public List<ApproachTransition> APPRTransitions { get => _apprTransitions; set => _apprTransitions = value; }

    [Association(ThisKey = "RunwayId", OtherKey = "Id", CanBeNull = false)]
    public Runway runway { get => _runway; set => _runway = value; }

    [Association(ThisKey = "Id", OtherKey = "FINALApproachId", CanBeNull = true)]
    public List<TERPLeg> TERPLegs { get => _terpLegs; set => _terpLegs = value; }

    /// <summary>
    /// Match predicate on the runway's Id, for use with list searches.
    /// </summary>
    private bool runwayFilterFind(Runway x)
    {
        return x.Id == RunwayId;
    }

    private bool approachTransitionFilterFind(ApproachTransition x)
    {
        return x.FINALApproach_Id == Id;
    }

    private bool TransitionLegsFilterFind(FPLeg x)
    {
        // A leg with no end waypoint never matches.
        return x.EndWpt?.Matches(_ifWpt) ?? false;
    }
}
