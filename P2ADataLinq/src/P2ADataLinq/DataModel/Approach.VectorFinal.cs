/*
 * Builds the vectored lead-in to an approach's final segment. Both methods first assign magnetic
 * tracks along the final waypoints, settle the first fix's altitude and rebuild the full waypoint
 * list. They then place a vector point behind that fix on the extended final, add one or two more
 * vector points between the entry point and it, and pass each one to InjectWaypoint. The layout
 * depends on the turn from the entry course onto final (more than 40 degrees), on how far the
 * route heading is off the final track (more than 60 degrees) and on terrain sampled along
 * candidate legs. BuildVectorFinal anchors on FAF and also trims _fullWpts and _namedWpts, while
 * BuildFinalAndVectors anchors on the first final waypoint and leaves the named list alone.
 */
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Speech.Synthesis;

namespace P2ADataLinq.DataModel
{
    public partial class Approach
    {
        /// <summary>
        /// Builds the vector legs that lead from entryPt onto the final course through FAF.
        /// routeHdg decides the layout only when the entry turn is 40 degrees or less. force adds
        /// the extra right-hand point even when the turn onto the vector leg is 90 degrees or less.
        /// </summary>
        private void BuildVectorFinal(GeoPoint entryPt, int entryHdg, int routeHdg, bool force = false)
        {
            // At least two final waypoints are needed because the final track is read from the
            // second entry and a fallback altitude from FinalWpts[1].
            if (entryPt == null || FinalWpts == null || FinalWpts.Count < 2) return;

            // Each waypoint from index 1 gets the magnetic bearing from its predecessor, so
            // FinalWpts[0].Track is left unchanged here.
            for (int i = 1; i < FinalWpts.Count; i++)
            {
                FinalWpts[i].Track = FinalWpts[i - 1].Position.BearingToMag(FinalWpts[i].Position, _Airport.MagVariation);
            }
            // A zero target altitude counts as unset. It falls back to TopAltitude, or else to the
            // higher of the next waypoint plus 500 and runway elevation plus pattern height.
            // Example: with the next waypoint at 2000, elevation 500 and pattern 1500, that is
            // max(2500, 2000) = 2500.
            if (FAF.TargetAltitude == 0)
            {
                if (FAF.TopAltitude > 0) FAF.TargetAltitude = FAF.TopAltitude;
                else FAF.TargetAltitude = (int)Math.Max(FinalWpts[1].TargetAltitude + 500, _Runway.Elevation.Value + AppSettings.IFRPatternAGLFt);
            }

            // The full list is rebuilt from the final waypoints on every call, so earlier vector
            // points are not carried over by this step.
            _fullWpts.Clear();
            _fullWpts.AddRange(FinalWpts);
            var fafix = _fullWpts.FindIndex(q => q.Identifier == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(273028));
            // Entries before the matched identifier are dropped so the list starts at it. A match
            // at index 0, or no match (-1), leaves the list as built.
            if (fafix > 0) _fullWpts.RemoveRange(0, fafix);

            // Removing matching entries before appending keeps repeated calls from stacking copies
            // in the named list.
            _namedWpts.RemoveAll(q => q.Identifier == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(216280));
            _namedWpts.AddRange(FinalWpts);
            fafix = _namedWpts.FindIndex(q => q.Identifier == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(216281));
            if (fafix > 0) _namedWpts.RemoveRange(0, fafix);

            // fafTrk is the magnetic track of the leg into the second full-list entry. fafTrkRev
            // is its reciprocal, for example 90 gives 270 and 270 gives 90.
            var fafTrk = FullWpts[1].Track;
            var fafTrkRev = (fafTrk + 180) % 360;
            var fafAlt = FullWpts[0].TargetAltitude;

            // This point sits on the reciprocal of the final track, at least 0.25 NM behind FAF,
            // with its target altitude 500 ft above FAF's top altitude. The magnetic variation is
            // added to the magnetic bearing before the point is projected.
            var faf180 = new Wpt()
            {
                Identifier = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1801),
                viaName = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(63456),
                ViaType = RouteVia.viaVector,
                Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1801),
                AltitudeConstraint = FAF.AltitudeConstraint,
                TopAltitude = FAF.TopAltitude,
                TargetAltitude = FAF.TopAltitude + 500,
                TargetAltitudeCalculated = false,
                MagVar = _Airport.MagVariation,
                Position = FAF.Position.GetLatLonOfRadialDistanceNM(fafTrkRev + _Airport.MagVariation, Math.Max(0.25f, (float)AircraftProfileMgr.CurrentAcftProfile.ExtFinalDistance)),
                OwnerType = WptOwnerType.APPR, Owner = this
            };
            // This point is injected first; its Track is assigned right after, as the course from
            // entryPt to it, and may be replaced by the branches below.
            InjectWaypoint(null, faf180);
            faf180.Track = entryPt.BearingToMag(faf180.Position, _Airport.MagVariation);

            Wpt left = null;
            Wpt right = null;

            // tgtDist, the vector-leg length from the aircraft profile, sets how far each vector
            // point is placed from its reference point.
            float tgtDist = (float)AircraftProfileMgr.CurrentAcftProfile.VectorLegDistance;

            // trn is the signed turn from the entry-to-point course onto the final track. A turn
            // of more than 40 degrees either way takes the base-leg layout below.
            var trn = Geo.TurnToBearingDegrees((float)entryPt.GetMagneticCourseDegrees(faf180.Position, _Airport.MagVariation), fafTrk);
            if (Math.Abs(trn) > 40)
            {
                left = new Wpt() { Identifier = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778), viaName = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(63456), ViaType = RouteVia.viaVector, Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778), TargetAltitudeCalculated = false, TargetAltitude = faf180.TargetAltitude, AltitudeConstraint = faf180.AltitudeConstraint, TopAltitude = faf180.TopAltitude, MagVar = _Airport.MagVariation, OwnerType = WptOwnerType.APPR, Owner = this };
                // diff offsets the vector leg 30 degrees from the reciprocal, against the turn
                // side. Example: with fafTrk 90 the reciprocal is 270, so a positive trn gives brg
                // 240 and a negative trn gives 300.
                var diff = 30;
                if (trn > 0) { VectorDirection = TurnDirection.Right; diff = -30; }
                else VectorDirection = TurnDirection.Left;
                var brg = (fafTrkRev + diff + 360) % 360;
                left.Position = faf180.Position.GetLatLonOfRadialDistanceNM(((brg + _Airport.MagVariation + 360f) % 360), tgtDist);
                // Terrain toward the chosen side is compared with terrain toward the mirror point.
                // brg is flipped when it is more than 500 ft higher, and left.Position is moved to
                // the mirror point.
                var l = Geo.GetMaxElevationAlongPath(entryPt, left.Position, 1);
                // The mirror point uses the same tgtDist along brg + 180. Adding 360 before the
                // modulo keeps the bearing non-negative.
                var revLPoint = faf180.Position.GetLatLonOfRadialDistanceNM(((brg + 180 + _Airport.MagVariation + 360f) % 360), tgtDist);
                var re = Geo.GetMaxElevationAlongPath(entryPt, revLPoint, 1);
                if (l - re > 500) { brg = (brg + 180) % 360; left.Position = revLPoint; }
                // After left is fixed, the leg from left into faf180 sets faf180's track, and
                // revBrg turns that leg's reciprocal by twice diff. Example: a track of 60 gives a
                // reciprocal of 240, and with diff -30 revBrg is 180.
                faf180.Track = Geo.GetMagneticCourseDegrees(left.Position, faf180.Position, _Airport.MagVariation);
                fafTrkRev = (faf180.Track + 180) % 360;
                var revBrg = (fafTrkRev + 2 * diff + 360) % 360;
                // The altitude is raised to clear the highest sampled terrain on the leg from left
                // plus the ATC pattern height. It is then stepped up to the next 500 ft above its
                // truncated value: 2300 becomes 2500, and an exact 2500 becomes 3000.
                faf180.TargetAltitude = Math.Max(faf180.TargetAltitude, (Geo.GetMaxElevationAlongPath(left.Position, (float)faf180.Track, tgtDist) + ATCMgr.IFRPatternAGL));
                faf180.TargetAltitude = (int)(Math.Truncate(faf180.TargetAltitude / 500d) * 500 + 500);
                faf180.TopAltitude = faf180.TargetAltitude;
                // trn is recomputed for the turn from the entry-to-left course onto the new faf180
                // track. More than 90 degrees, or force, adds a further point before left.
                trn = Geo.TurnToBearingDegrees((float)entryPt.GetMagneticCourseDegrees(left.Position, _Airport.MagVariation), (float)faf180.Track);
                if (Math.Abs(trn) > 90 || force)
                {
                    // shortLeft lies tgtDist from left along revBrg. left's track and altitude
                    // then come from the leg shortLeft to left, with terrain clearance on that
                    // leg.
                    var shortLeft = left.Position.GetLatLonOfRadialDistanceNM(revBrg + _Airport.MagVariation, tgtDist);
                    left.Track = (int)Geo.GetMagneticCourseDegrees(shortLeft, left.Position, _Airport.MagVariation);
                    left.TargetAltitude = Math.Max(faf180.TargetAltitude, Geo.GetMaxElevationAlongPath(shortLeft, left.Track, tgtDist) + ATCMgr.IFRPatternAGL);
                    // right's altitudes are first set 500 above left's altitude before rounding.
                    // They are overwritten after injection from left's rounded value.
                    right = new Wpt() { Position = shortLeft, Identifier = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757), ViaType = RouteVia.viaVector, Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757), TargetAltitudeCalculated = false, TargetAltitude = left.TargetAltitude + 500, TopAltitude = left.TargetAltitude + 500, AltitudeConstraint = AltitudeConstraint.AtAltitude, MagVar = _Airport.MagVariation, OwnerType = WptOwnerType.APPR, Owner = this };
                    right.Track = Geo.GetMagneticCourseDegrees(entryPt, right.Position, _Airport.MagVariation);
                    // Rounding left after right is created means right's initial 500 ft margin is
                    // taken from the unrounded value. Example: 2300 gives right 2800, then left
                    // becomes 2500.
                    left.TargetAltitude = (int)(Math.Truncate(left.TargetAltitude / 500d) * 500 + 500);
                    left.TopAltitude = left.TargetAltitude;
                }

                // left is injected after faf180 and before right, whatever the order the points
                // are built in.
                InjectWaypoint(null, left);

                // Without right, left is flown directly from the entry point; otherwise its track
                // is the course from right to left.
                if (right == null) left.Track = Geo.GetMagneticCourseDegrees(entryPt, left.Position, _Airport.MagVariation);
                else
                {
                    left.Track = Geo.GetMagneticCourseDegrees(right.Position, left.Position, _Airport.MagVariation);
                    var extPt = Geo.GetLatLonOfRadialDistanceNM(entryPt, right.Track, entryPt.DistanceTo(right.Position) / 1.5f);
                    // right is set 1000 ft above left's rounded altitude. Example: left at 2500
                    // puts right at 3500, replacing the earlier value.
                    right.TargetAltitude = left.TargetAltitude + 1000;
                    right.TopAltitude = right.TargetAltitude;
                    InjectWaypoint(null, right);
                }
            }
            else
            {
                // With a small entry turn, the layout depends on how far the route heading is off
                // the final track. More than 60 degrees uses a lateral offset based on the entry's
                // distance off course.
                var routeRadOff = Geo.TurnToBearingDegrees(routeHdg, fafTrk);
                left = new Wpt() { Identifier = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778), viaName = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(63456), ViaType = RouteVia.viaVector, Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778), TargetAltitudeCalculated = false, TargetAltitude = faf180.TargetAltitude, AltitudeConstraint = faf180.AltitudeConstraint, TopAltitude = faf180.TopAltitude, MagVar = _Airport.MagVariation, OwnerType = WptOwnerType.APPR, Owner = this };
                if (Math.Abs(routeRadOff) > 60)
                {
                    //figure out how off-course we are too see which direction to go.
                    var rads = Geo.GetDistanceOffCourseNM(NamedWpts[1].Position, NamedWpts[2].Position, entryPt);
                    var leftBrg = (fafTrk + 90) % 360;
                    var leftRev = (fafTrk + 45) % 360;

                    if (rads > 0)
                    {
                        leftBrg = (fafTrk + 270) % 360;
                        leftRev = (fafTrk + 225) % 360;
                    }
                    var rightBrg = (leftBrg + 180) % 360;
                    var rightRev = (leftRev + 180) % 360;

                    GeoPoint rightRefPoint = null;

                    // This branch is taken when the entry point is more than tgtDist farther from
                    // the last named waypoint than faf180 is.
                    if (entryPt.DistanceTo(NamedWpts.Last().Position) - tgtDist > faf180.Position.DistanceTo(NamedWpts.Last().Position))
                    {
                        rightRefPoint = faf180.Position.GetLatLonOfRadialDistanceNM(fafTrkRev, tgtDist);
                        // The offset distance is capped at tgtDist and otherwise halves the
                        // off-course distance. Example: tgtDist 5 and rads -4 give 2 NM.
                        left.Position = rightRefPoint.GetLatLonOfRadialDistanceNM(rightRev, Math.Min(tgtDist, Math.Abs(rads) / 2));
                        left.TargetAltitude = faf180.TargetAltitude;
                        InjectWaypoint(null, left);
                        right = new Wpt() { Identifier = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757), ViaType = RouteVia.viaVector, Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757), TargetAltitudeCalculated = false, TargetAltitude = left.TargetAltitude + 500, TopAltitude = left.TargetAltitude + 500, AltitudeConstraint = AltitudeConstraint.AtAltitude, MagVar = _Airport.MagVariation, OwnerType = WptOwnerType.APPR, Owner = this };
                        right.Position = left.Position.GetLatLonOfRadialDistanceNM(rightBrg, Math.Min(tgtDist, Math.Abs(rads) / 2));

                        right.Track = Geo.GetMagneticCourseDegrees(entryPt, right.Position, _Airport.MagVariation);
                        // right must clear terrain along entryPt to right by the pattern height,
                        // and it is then rounded up to the next 1000 ft: 3200 becomes 4000, and an
                        // exact 3000 also becomes 4000.
                        right.TargetAltitude = (int)Math.Max(left.TargetAltitude, Geo.GetMaxElevationAlongPath(entryPt, right.Track, entryPt.DistanceTo(right.Position)) + AppSettings.IFRPatternAGLFt);
                        right.TargetAltitude = (int)Math.Truncate(right.TargetAltitude / 1000d) * 1000 + 1000;
                        right.TopAltitude = right.TargetAltitude;
                        InjectWaypoint(null, right);

                    }
                    else
                    {
                        // The reference point is where the radial from the entry point on leftBrg
                        // meets the radial from the first named waypoint on fafTrkRev.
                        rightRefPoint = Geo.GetIntersectionOfRadialsDeg(entryPt, leftBrg, NamedWpts[0].Position, fafTrkRev);
                        left.Position = rightRefPoint.GetLatLonOfRadialDistanceNM(rightRev, Math.Min(tgtDist, Math.Abs(rads) / 2));
                        // entryPt is reassigned to a point offset from left along rightBrg. This
                        // affects only the local parameter and sets left's inbound track from that
                        // point.
                        entryPt = left.Position.GetLatLonOfRadialDistanceNM(rightBrg, Math.Min(tgtDist, Math.Abs(rads) / 2));
                        left.Track = entryPt.GetMagneticCourseDegrees(left.Position, _Airport.MagVariation);
                        faf180.Track = Geo.GetMagneticCourseDegrees(left.Position, faf180.Position, _Airport.MagVariation);
                        left.TargetAltitude = faf180.TargetAltitude;
                        InjectWaypoint(null, left);
                    }
                }
                else
                {
                    var rwyTrk = _Runway.RwyHeading;
                    // With a route heading within 60 degrees of final, a single point half a
                    // vector leg behind faf180 on the entry course's reciprocal is enough.
                    // Example: tgtDist 6 places it 3 NM back, flown on faf180's track.
                    faf180.Track = Geo.GetMagneticCourseDegrees(entryPt, faf180.Position, _Airport.MagVariation); ;
                    var hdgBack = (faf180.Track + 180) % 360;
                    left.Position = faf180.Position.GetLatLonOfRadialDistanceNM(hdgBack + _Airport.MagVariation, (tgtDist / 2));
                    left.Track = faf180.Track;
                    left.TargetAltitude = faf180.TargetAltitude;
                    InjectWaypoint(null, left);
                }
            }
        }

        /// <summary>
        /// Same build as BuildVectorFinal, but FinalWpts[0] takes FAF's role for altitude and
        /// position, and the full list is not trimmed to a named start. _namedWpts is not rebuilt
        /// either, though the offset branch still reads NamedWpts.
        /// </summary>
        private void BuildFinalAndVectors(GeoPoint entryPt, int entryHdg, int routeHdg, bool force = false)
        {
            if (entryPt == null || FinalWpts == null || FinalWpts.Count < 2) return;

            for (int i = 1; i < FinalWpts.Count; i++)
            {
                FinalWpts[i].Track = FinalWpts[i - 1].Position.BearingToMag(FinalWpts[i].Position, _Airport.MagVariation);
            }
            // The altitude default works as in BuildVectorFinal but is written to the first final
            // waypoint, so faf180's constraint and altitudes below come from that waypoint.
            if (FinalWpts[0].TargetAltitude == 0)
            {
                if (FinalWpts[0].TopAltitude > 0) FinalWpts[0].TargetAltitude = FinalWpts[0].TopAltitude;
                else FinalWpts[0].TargetAltitude = (int)Math.Max(FinalWpts[1].TargetAltitude + 500, _Runway.Elevation.Value + AppSettings.IFRPatternAGLFt);
            }

            // Every final waypoint is kept in the full list; no leading entries are removed by
            // identifier.
            _fullWpts.Clear();
            _fullWpts.AddRange(FinalWpts);


            // FullWpts[1] is the second final waypoint here, since the list holds exactly the
            // final waypoints at this point.
            var fafTrk = FullWpts[1].Track;
            var fafTrkRev = (fafTrk + 180) % 360;
            var fafAlt = FullWpts[0].TargetAltitude;

            var faf180 = new Wpt()
            {
                Identifier = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1801),
                viaName = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(63456),
                ViaType = RouteVia.viaVector,
                Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1801),
                AltitudeConstraint = FinalWpts[0].AltitudeConstraint,
                TopAltitude = FullWpts[0].TopAltitude,
                TargetAltitude = FullWpts[0].TopAltitude + 500,
                TargetAltitudeCalculated = false,
                MagVar = _Airport.MagVariation,
                Position = FullWpts[0].Position.GetLatLonOfRadialDistanceNM(fafTrkRev + _Airport.MagVariation, Math.Max(0.25f, (float)AircraftProfileMgr.CurrentAcftProfile.ExtFinalDistance)),
                OwnerType = WptOwnerType.APPR, Owner = this
            };
            // faf180 is projected from the first final waypoint, not FAF, at max(0.25,
            // ExtFinalDistance) NM on the reciprocal track.
            InjectWaypoint(null, faf180);
            faf180.Track = entryPt.BearingToMag(faf180.Position, _Airport.MagVariation);

            Wpt left = null;
            Wpt right = null;

            float tgtDist = (float)AircraftProfileMgr.CurrentAcftProfile.VectorLegDistance;

            var trn = Geo.TurnToBearingDegrees((float)entryPt.GetMagneticCourseDegrees(faf180.Position, _Airport.MagVariation), fafTrk);
            // The base-leg layout follows, with the same 40 degree threshold, 30 degree offset,
            // terrain flip and 500 ft rounding as the first method.
            if (Math.Abs(trn) > 40)
            {
                left = new Wpt() { Identifier = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778), viaName = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(63456), ViaType = RouteVia.viaVector, Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778), TargetAltitudeCalculated = false, TargetAltitude = faf180.TargetAltitude, AltitudeConstraint = faf180.AltitudeConstraint, TopAltitude = faf180.TopAltitude, MagVar = _Airport.MagVariation, OwnerType = WptOwnerType.APPR, Owner = this };
                var diff = 30;
                if (trn > 0) { VectorDirection = TurnDirection.Right; diff = -30; }
                else VectorDirection = TurnDirection.Left;
                var brg = (fafTrkRev + diff + 360) % 360;
                left.Position = faf180.Position.GetLatLonOfRadialDistanceNM(((brg + _Airport.MagVariation + 360f) % 360), tgtDist);
                var l = Geo.GetMaxElevationAlongPath(entryPt, left.Position, 1);
                var revLPoint = faf180.Position.GetLatLonOfRadialDistanceNM(((brg + 180 + _Airport.MagVariation + 360f) % 360), tgtDist);
                var re = Geo.GetMaxElevationAlongPath(entryPt, revLPoint, 1);
                // A flip to the mirror point changes only brg and left's position; diff keeps its
                // sign and still drives revBrg below.
                if (l - re > 500) { brg = (brg + 180) % 360; left.Position = revLPoint; }
                faf180.Track = Geo.GetMagneticCourseDegrees(left.Position, faf180.Position, _Airport.MagVariation);
                fafTrkRev = (faf180.Track + 180) % 360;
                var revBrg = (fafTrkRev + 2 * diff + 360) % 360;
                // Example of the clearance step: terrain max 1200 plus a 1000 ft pattern gives
                // 2200 if higher than the current target, which rounds to 2500.
                faf180.TargetAltitude = Math.Max(faf180.TargetAltitude, (Geo.GetMaxElevationAlongPath(left.Position, (float)faf180.Track, tgtDist) + ATCMgr.IFRPatternAGL));
                faf180.TargetAltitude = (int)(Math.Truncate(faf180.TargetAltitude / 500d) * 500 + 500);
                faf180.TopAltitude = faf180.TargetAltitude;
                trn = Geo.TurnToBearingDegrees((float)entryPt.GetMagneticCourseDegrees(left.Position, _Airport.MagVariation), (float)faf180.Track);
                // force skips the turn test and always adds right in this branch.
                if (Math.Abs(trn) > 90 || force)
                {
                    var shortLeft = left.Position.GetLatLonOfRadialDistanceNM(revBrg + _Airport.MagVariation, tgtDist);
                    left.Track = (int)Geo.GetMagneticCourseDegrees(shortLeft, left.Position, _Airport.MagVariation);
                    // left's altitude is taken before rounding, so right starts 500 above that raw
                    // value until it is reset after injection.
                    left.TargetAltitude = Math.Max(faf180.TargetAltitude, Geo.GetMaxElevationAlongPath(shortLeft, left.Track, tgtDist) + ATCMgr.IFRPatternAGL);
                    right = new Wpt() { Position = shortLeft, Identifier = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757), ViaType = RouteVia.viaVector, Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757), TargetAltitudeCalculated = false, TargetAltitude = left.TargetAltitude + 500, TopAltitude = left.TargetAltitude + 500, AltitudeConstraint = AltitudeConstraint.AtAltitude, MagVar = _Airport.MagVariation, OwnerType = WptOwnerType.APPR, Owner = this };
                    right.Track = Geo.GetMagneticCourseDegrees(entryPt, right.Position, _Airport.MagVariation);
                    left.TargetAltitude = (int)(Math.Truncate(left.TargetAltitude / 500d) * 500 + 500);
                    left.TopAltitude = left.TargetAltitude;
                }

                // Injection order stays faf180, left, then right when present.
                InjectWaypoint(null, left);

                if (right == null) left.Track = Geo.GetMagneticCourseDegrees(entryPt, left.Position, _Airport.MagVariation);
                else
                {
                    left.Track = Geo.GetMagneticCourseDegrees(right.Position, left.Position, _Airport.MagVariation);
                    var extPt = Geo.GetLatLonOfRadialDistanceNM(entryPt, right.Track, entryPt.DistanceTo(right.Position) / 1.5f);
                    // right ends 1000 ft above left's rounded altitude. The 500 ft value set at
                    // creation does not survive.
                    right.TargetAltitude = left.TargetAltitude + 1000;
                    right.TopAltitude = right.TargetAltitude;
                    InjectWaypoint(null, right);
                }
            }
            else
            {
                var routeRadOff = Geo.TurnToBearingDegrees(routeHdg, fafTrk);
                left = new Wpt() { Identifier = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778), viaName = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(63456), ViaType = RouteVia.viaVector, Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778), TargetAltitudeCalculated = false, TargetAltitude = faf180.TargetAltitude, AltitudeConstraint = faf180.AltitudeConstraint, TopAltitude = faf180.TopAltitude, MagVar = _Airport.MagVariation, OwnerType = WptOwnerType.APPR, Owner = this };
                // The offset layout reads NamedWpts[0], [1], [2] and the last entry, so it needs
                // at least three named waypoints as left by other calls.
                if (Math.Abs(routeRadOff) > 60)
                {
                    //figure out how off-course we are too see which direction to go.
                    var rads = Geo.GetDistanceOffCourseNM(NamedWpts[1].Position, NamedWpts[2].Position, entryPt);
                    var leftBrg = (fafTrk + 90) % 360;
                    var leftRev = (fafTrk + 45) % 360;

                    if (rads > 0)
                    {
                        leftBrg = (fafTrk + 270) % 360;
                        leftRev = (fafTrk + 225) % 360;
                    }
                    var rightBrg = (leftBrg + 180) % 360;
                    var rightRev = (leftRev + 180) % 360;

                    GeoPoint rightRefPoint = null;

                    // Comparison example: entry 15 NM from the last named waypoint, faf180 8 NM
                    // and tgtDist 5 gives 10 > 8, so the two-point offset is built.
                    if (entryPt.DistanceTo(NamedWpts.Last().Position) - tgtDist > faf180.Position.DistanceTo(NamedWpts.Last().Position))
                    {
                        rightRefPoint = faf180.Position.GetLatLonOfRadialDistanceNM(fafTrkRev, tgtDist);
                        left.Position = rightRefPoint.GetLatLonOfRadialDistanceNM(rightRev, Math.Min(tgtDist, Math.Abs(rads) / 2));
                        left.TargetAltitude = faf180.TargetAltitude;
                        InjectWaypoint(null, left);
                        right = new Wpt() { Identifier = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757), ViaType = RouteVia.viaVector, Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757), TargetAltitudeCalculated = false, TargetAltitude = left.TargetAltitude + 500, TopAltitude = left.TargetAltitude + 500, AltitudeConstraint = AltitudeConstraint.AtAltitude, MagVar = _Airport.MagVariation, OwnerType = WptOwnerType.APPR, Owner = this };
                        right.Position = left.Position.GetLatLonOfRadialDistanceNM(rightBrg, Math.Min(tgtDist, Math.Abs(rads) / 2));

                        right.Track = Geo.GetMagneticCourseDegrees(entryPt, right.Position, _Airport.MagVariation);
                        right.TargetAltitude = (int)Math.Max(left.TargetAltitude, Geo.GetMaxElevationAlongPath(entryPt, right.Track, entryPt.DistanceTo(right.Position)) + AppSettings.IFRPatternAGLFt);
                        // Integer truncation then adds 1000, so right always ends above its raw
                        // value, by up to 1000 ft.
                        right.TargetAltitude = (int)Math.Truncate(right.TargetAltitude / 1000d) * 1000 + 1000;
                        right.TopAltitude = right.TargetAltitude;
                        InjectWaypoint(null, right);

                    }
                    else
                    {
                        rightRefPoint = Geo.GetIntersectionOfRadialsDeg(entryPt, leftBrg, NamedWpts[0].Position, fafTrkRev);
                        left.Position = rightRefPoint.GetLatLonOfRadialDistanceNM(rightRev, Math.Min(tgtDist, Math.Abs(rads) / 2));
                        // Reassigning entryPt here changes only which point left's inbound track
                        // is measured from.
                        entryPt = left.Position.GetLatLonOfRadialDistanceNM(rightBrg, Math.Min(tgtDist, Math.Abs(rads) / 2));
                        left.Track = entryPt.GetMagneticCourseDegrees(left.Position, _Airport.MagVariation);
                        faf180.Track = Geo.GetMagneticCourseDegrees(left.Position, faf180.Position, _Airport.MagVariation);
                        left.TargetAltitude = faf180.TargetAltitude;
                        InjectWaypoint(null, left);
                    }
                }
                else
                {
                    var rwyTrk = _Runway.RwyHeading;
                    // left inherits faf180's track and altitude, so the two points form one
                    // straight leg toward the final.
                    faf180.Track = Geo.GetMagneticCourseDegrees(entryPt, faf180.Position, _Airport.MagVariation); ;
                    var hdgBack = (faf180.Track + 180) % 360;
                    left.Position = faf180.Position.GetLatLonOfRadialDistanceNM(hdgBack + _Airport.MagVariation, (tgtDist / 2));
                    left.Track = faf180.Track;
                    left.TargetAltitude = faf180.TargetAltitude;
                    InjectWaypoint(null, left);
                }
            }
        }
    }
}
