/*
 * Builds the approach's route ahead of the final segment, so an aircraft can be brought from its
 * last known fix, or from a fix picked off an arrival route, onto the final approach waypoints.
 * Each GenerateRoutePoints variant first derives a starting altitude from the final or full
 * waypoint list and the ATC-assigned altitude. It then fills in missing tracks and leg distances,
 * chooses an entry fix and lets an inbound-leg builder refill NamedWpts. When the first resulting
 * waypoint is "IF" and the turn onto the final course exceeds 35 degrees, a "ZZZZ" vector waypoint
 * is placed in front of it. fromSTAR supplies the entry fix, reading FinalWpts[0] and FinalCourse
 * and possibly writing tracks into the arrival's waypoints.
 */
using System;
using System.Linq;
using P2ADataLinq.Data;
using System.Windows;
using P2ADataLinq.P2AEnums;
using NLog;
using System.Diagnostics.CodeAnalysis;
using LinqToDB.Mapping;

namespace P2ADataLinq.DataModel
{
    public partial class Approach
    {
        /// <summary>
        /// Starts 1000 ft above the first final waypoint's target altitude, lowered to the
        /// ATC-assigned altitude when one is set, and builds legs either from a fix chosen on the
        /// arrival route or directly from LastFixPos toward the final. FinalWpts needs at least two
        /// entries, and NamedWpts needs at least one once the leg builder has run, since both are
        /// indexed directly. "IF" and "DR" entries are dropped at the end, after serving as markers
        /// for the vector insertion.
        /// </summary>
        internal void GenerateRoutePoints(GeoPoint LastFixPos, int customStart, STAR star)
        {
            int alt = 0;
            int vectorlen = (int)AircraftProfileMgr.CurrentAcftProfile.VectorLegDistance;
            double intercept = AircraftProfileMgr.CurrentAcftProfile.ExtFinalDistance;
            // Example: a first final waypoint at 2000 ft gives 3000; with 2500 assigned the result
            // is 2500; an assigned value of 0 or less leaves 3000.
            alt = FinalWpts.First().TargetAltitude + 1000;
            if (ATCMgr.AssignedAltitude > 0)
            {
                alt = Math.Min(alt, ATCMgr.AssignedAltitude);
            }
            // A zero track on the second final waypoint is taken to mean tracks were never filled
            // in; each entry from index 1 then gets the magnetic course and distance from its
            // predecessor, while entry 0 keeps its own values.
            if (FinalWpts[1].Track == 0)
            {
                for (int i = 1; i < FinalWpts.Count; i++)
                {
                    FinalWpts[i].Track = (int)Geo.GetMagneticCourseDegrees(FinalWpts[i - 1].Position, FinalWpts[i].Position, _Airport.MagVariation);
                    FinalWpts[i].TrackDistance = FinalWpts[i - 1].Position.DistanceTo(FinalWpts[i].Position);
                }
            }

            if (star != null)
            {
                // An arrival fix is searched only when no usable last-fix position was passed in;
                // a given non-empty LastFixPos always takes priority over the STAR.
                if (LastFixPos == null || LastFixPos.IsEmpty)
                {
                    // The STAR qualifies only if at least one of its named waypoints has a target
                    // altitude that was not calculated.
                    bool ok = (star.NamedWpts != null && star.NamedWpts.Count > 0 && star.NamedWpts.Any(x => x.TargetAltitudeCalculated == false));
                    if (ok)
                    { 
                        var fix = fromSTAR(star);
                        if (fix != null)
                        {
                            // LastFixPos is replaced here so that the later "IF" check and the
                            // vector distance below both use the chosen arrival fix.
                            LastFixPos = fix.Position;
                            // The last argument is true when the fix's track and the runway
                            // heading differ by more than 110 degrees in either direction, e.g.
                            // track 010 against runway heading 180.
                            GenerateInboundInitialAproachLegs(LastFixPos, alt, customStart, Math.Abs(Geo.TurnToBearingDegrees(fix.Track, _Runway.RwyHeading)) > 110);
                            Wpt fg = NamedWpts[0];
                            // NamedWpts[0] is read after the leg builder has refilled the list, so
                            // this checks the first leg it produced.
                            if (fg.Identifier == "IF" && Math.Abs(Geo.TurnToBearingDegrees(fix.Track, (float)this.FinalCourse)) > 35)
                            {
                                Wpt iaca = new Wpt()
                                {
                                    Identifier = "ZZZZ",
                                    ViaType = RouteVia.viaVector,
                                    Name = null,
                                    TargetAltitudeCalculated = false,
                                    TargetAltitude = fg.TargetAltitude,
                                    AltitudeConstraint = fg.AltitudeConstraint,
                                    TopAltitude = fg.TopAltitude,
                                    BottomAltitude = fg.BottomAltitude,
                                    MagVar = _Airport.MagVariation,
                                    OwnerType = WptOwnerType.APPR,
                                    Owner = this
                                };
                                // The vector point sits vectorlen short of the fix when the leg is
                                // long enough, else halfway. Example with vectorlen 8: a 20 NM leg
                                // places it 12 NM out from LastFixPos; a 6 NM leg places it 3 NM
                                // out.
                                double iacadist = LastFixPos.DistanceTo(fg.Position);
                                if (iacadist > vectorlen)
                                    iacadist -= vectorlen;
                                else
                                    iacadist /= 2;
                                iaca.Position = Geo.GetLatLonOfRadialDistanceNM(LastFixPos, Geo.GetTrueCourseDegrees(LastFixPos, fg.Position), iacadist);
                                // Unlike the vector point added further below, this one gets a
                                // track: the true course from LastFixPos to the fix.
                                iaca.Track = Geo.GetTrueCourseDegrees(LastFixPos, fg.Position);
                                // Inserted at index 0 so the vector point comes before the "IF"
                                // entry; the "IF" entry itself is removed at the end.
                                NamedWpts.Insert(0, iaca);
                                fg = iaca;
                            }
                        }
                        else
                        {
                            // Without an arrival fix, legs are built directly from LastFixPos,
                            // which on this path is null or empty.
                            GenerateInboundLegsToFinal(LastFixPos, alt, customStart, false);
                        }
                    }
                    else
                    {
                        GenerateInboundLegsToFinal(LastFixPos, alt, customStart, false);
                    }
                }
                else
                {
                    GenerateInboundLegsToFinal(LastFixPos, alt, customStart, false);
                }
            }
            else
            {
                GenerateInboundLegsToFinal(LastFixPos, alt, customStart, false);
            }

            // This second check runs on every path; if the arrival branch already inserted a
            // vector point, NamedWpts[0] is "ZZZZ" and nothing more is added.
            Wpt f = NamedWpts[0];
            // The bearing from LastFixPos to the first waypoint is compared against FinalCourse;
            // the turn value is compared without Math.Abs here, so only results above +35 add a
            // vector point.
            if (f.Identifier == "IF" && LastFixPos != null && !LastFixPos.IsEmpty)
            {
                // LastFixPos is known here, either given or taken from the arrival route.
                if (Geo.TurnToBearingDegrees((float)LastFixPos.BearingToTrue(f.Position), (float)FinalCourse) > 35f)
                {
                    Wpt iaca = new Wpt()
                    {
                        Identifier = "ZZZZ",
                        ViaType = RouteVia.viaVector,
                        Name = null,
                        TargetAltitudeCalculated = false,
                        TargetAltitude = f.TargetAltitude,
                        AltitudeConstraint = f.AltitudeConstraint,
                        TopAltitude = f.TopAltitude,
                        BottomAltitude = f.BottomAltitude,
                        MagVar = _Airport.MagVariation,
                        OwnerType = WptOwnerType.APPR,
                        Owner = this
                    };
                    // Same placement rule as above: vectorlen short of the first waypoint, or
                    // halfway when the leg is no longer than vectorlen.
                    double iacadist = LastFixPos.DistanceTo(f.Position);
                    if (iacadist > vectorlen)
                        iacadist -= vectorlen;
                    else
                        iacadist /= 2;
                    iaca.Position = Geo.GetLatLonOfRadialDistanceNM(LastFixPos, Geo.GetTrueCourseDegrees(LastFixPos, f.Position), iacadist);
                    NamedWpts.Insert(0, iaca);
                    f = iaca;
                }
            }

            // Runs after both insertion checks, since those depend on the "IF" identifier still
            // being present.
            int dr = NamedWpts.RemoveAll(x => x.Identifier == "IF" || x.Identifier == "DR");
            // Every remaining waypoint, including any inserted vector point, starts out as not
            // passed.
            foreach (var li in NamedWpts)
                li.Passed = false;
        }

        /// <summary>
        /// Follows GenerateRoutePoints with three differences: the STAR qualifies when any named
        /// waypoint has a track below 540, every fallback path uses
        /// GenerateInboundInitialAproachLegs with a false last argument, and the final filter
        /// removes waypoints by track value rather than by identifier.
        /// </summary>
        internal void GenerateRoutePoints2(GeoPoint LastFixPos, int customStart, STAR star)
        {
            // Logs the approach name with the local time of generation.
            classLogger.Info("DRAWING APCH LEGS." + Name + "generated at " + DateTime.Now.ToLongTimeString());
            int alt = 0;
            int vectorlen = (int)AircraftProfileMgr.CurrentAcftProfile.VectorLegDistance;
            double intercept = AircraftProfileMgr.CurrentAcftProfile.ExtFinalDistance;
            alt = FinalWpts.First().TargetAltitude + 1000;
            if (ATCMgr.AssignedAltitude > 0)
            {
                alt = Math.Min(alt, ATCMgr.AssignedAltitude);
            }
            if (FinalWpts[1].Track == 0)
            {
                for (int i = 1; i < FinalWpts.Count; i++)
                {
                    FinalWpts[i].Track = (int)Geo.GetMagneticCourseDegrees(FinalWpts[i - 1].Position, FinalWpts[i].Position, _Airport.MagVariation);
                    FinalWpts[i].TrackDistance = FinalWpts[i - 1].Position.DistanceTo(FinalWpts[i].Position);
                }
            }

            if (star != null)
            {
                if (LastFixPos == null || LastFixPos.IsEmpty)
                {
                    // Tracks of 540 or more are kept apart from ordinary bearings here and in the
                    // removal at the end; qualifying needs at least one waypoint below that value.
                    bool ok = (star.NamedWpts != null && star.NamedWpts.Count > 0 && star.NamedWpts.Any(x => x.Track < 540));
                    if (ok)
                    {
                        var fix = fromSTAR(star);
                        if (fix != null)
                        {
                            LastFixPos = fix.Position;
                            GenerateInboundInitialAproachLegs(LastFixPos, alt, customStart, Math.Abs(Geo.TurnToBearingDegrees(fix.Track, _Runway.RwyHeading)) > 110);
                            Wpt fg = NamedWpts[0];
                            if (fg.Identifier == "IF" && Math.Abs(Geo.TurnToBearingDegrees((float)fix.Track, (float)this.FinalCourse)) > 35)
                            {
                                Wpt iaca = new Wpt()
                                {
                                    Identifier = "ZZZZ",
                                    ViaType = RouteVia.viaVector,
                                    Name = null,
                                    TargetAltitudeCalculated = false,
                                    TargetAltitude = fg.TargetAltitude,
                                    AltitudeConstraint = fg.AltitudeConstraint,
                                    TopAltitude = fg.TopAltitude,
                                    BottomAltitude = fg.BottomAltitude,
                                    MagVar = _Airport.MagVariation,
                                    OwnerType = WptOwnerType.APPR,
                                    Owner = this
                                };
                                double iacadist = LastFixPos.DistanceTo(fg.Position);
                                if (iacadist > vectorlen)
                                    iacadist -= vectorlen;
                                else
                                    iacadist /= 2;
                                iaca.Position = Geo.GetLatLonOfRadialDistanceNM(LastFixPos, Geo.GetTrueCourseDegrees(LastFixPos, fg.Position), iacadist);
                                iaca.Track = Geo.GetTrueCourseDegrees(LastFixPos, fg.Position);
                                NamedWpts.Insert(0, iaca);
                                fg = iaca;
                            }
                        }
                        else
                        {
                            GenerateInboundInitialAproachLegs(LastFixPos, alt, customStart, false);
                        }
                    }
                    else
                    {
                        GenerateInboundInitialAproachLegs(LastFixPos, alt, customStart, false);
                    }
                }
                else
                {
                    GenerateInboundInitialAproachLegs(LastFixPos, alt, customStart, false);
                }
            }
            else
            {
                GenerateInboundInitialAproachLegs(LastFixPos, alt, customStart, false);
            }

            Wpt f = NamedWpts[0];
            if (f.Identifier == "IF" && LastFixPos != null && !LastFixPos.IsEmpty)
            {
                if (Geo.TurnToBearingDegrees((float)LastFixPos.BearingToTrue(f.Position), (float)FinalCourse) > 35f)
                {
                    Wpt iaca = new Wpt()
                    {
                        Identifier = "ZZZZ",
                        ViaType = RouteVia.viaVector,
                        Name = null,
                        TargetAltitudeCalculated = false,
                        TargetAltitude = f.TargetAltitude,
                        AltitudeConstraint = f.AltitudeConstraint,
                        TopAltitude = f.TopAltitude,
                        BottomAltitude = f.BottomAltitude,
                        MagVar = _Airport.MagVariation,
                        OwnerType = WptOwnerType.APPR,
                        Owner = this
                    };
                    double iacadist = LastFixPos.DistanceTo(f.Position);
                    if (iacadist > vectorlen)
                        iacadist -= vectorlen;
                    else
                        iacadist /= 2;
                    iaca.Position = Geo.GetLatLonOfRadialDistanceNM(LastFixPos, Geo.GetTrueCourseDegrees(LastFixPos, f.Position), iacadist);
                    NamedWpts.Insert(0, iaca);
                    f = iaca;
                }
            }

            // Any track of 540 or more is removed, which also covers the over-900 test; "IF" and
            // "DR" entries stay unless their track falls in that range.
            NamedWpts.RemoveAll(x => x.Track > 900 || x.Track >= 540);
            foreach (var li in NamedWpts)
                li.Passed = false;
        }

        /// <summary>
        /// Works from FullWpts instead of FinalWpts and bounds the starting altitude by terrain:
        /// when an ATC altitude is assigned, the result is at least 1000 ft above the highest
        /// elevation found around the last fix. Unlike the other two variants it removes no
        /// waypoints at the end.
        /// </summary>
        private void GenerateRoutePoints3(GeoPoint LastFixPos, int customStart, STAR star)
        {
            classLogger.Info("DRAWING APCH LEGS." + Name + "generated at " + DateTime.Now.ToLongTimeString());
            int alt = 0;
            int vectorlen = (int)AircraftProfileMgr.CurrentAcftProfile.VectorLegDistance;
            double intercept = AircraftProfileMgr.CurrentAcftProfile.ExtFinalDistance;
            alt = FullWpts.First().TargetAltitude;
            // LastFixPos is used here before the null and empty checks below; when it is taken
            // from the arrival route, the terrain is looked up again around that fix.
            var maxelev = Geo.GetMaxElevationAroundPos(LastFixPos, 10, 1);
            if (ATCMgr.AssignedAltitude > 0)
            {
                // Example: full-route start 3000, assigned 5000, maximum elevation 2500 gives
                // Math.Max(3500, 3000) = 3500. Without an assigned altitude the terrain value is
                // not applied.
                alt = Math.Max(maxelev + 1000, Math.Min(alt, ATCMgr.AssignedAltitude));
            }
            // Same fill-in as in the other variants, applied to FullWpts, which therefore needs at
            // least two entries.
            if (FullWpts[1].Track == 0)
            {
                for (int i = 1; i < FullWpts.Count; i++)
                {
                    FullWpts[i].Track = (int)Geo.GetMagneticCourseDegrees(FullWpts[i - 1].Position, FullWpts[i].Position, _Airport.MagVariation);
                    FullWpts[i].TrackDistance = FullWpts[i - 1].Position.DistanceTo(FullWpts[i].Position);
                }
            }

            if (star != null)
            {
                if (LastFixPos == null || LastFixPos.IsEmpty)
                {
                    bool ok = (star.NamedWpts != null && star.NamedWpts.Count > 0 && star.NamedWpts.Any(x => x.TargetAltitudeCalculated == false));
                    if (ok)
                    {
                        var fix = fromSTAR(star);
                        if (fix != null)
                        {
                            LastFixPos = fix.Position;
                            // The terrain floor is recomputed around the arrival fix and can only
                            // raise alt, never lower it.
                            if (ATCMgr.AssignedAltitude > 0)
                                alt = Math.Max(Geo.GetMaxElevationAroundPos(LastFixPos, 10, 1) + 1000, alt);
                            GenerateInboundInitialAproachLegs(LastFixPos, alt, customStart, Math.Abs(Geo.TurnToBearingDegrees(fix.Track, _Runway.RwyHeading)) > 110);
                            Wpt fg = NamedWpts[0];
                            if (fg.Identifier == "IF" && Math.Abs(Geo.TurnToBearingDegrees((float)fix.Track, (float)this.FinalCourse)) > 35)
                            {
                                Wpt iaca = new Wpt()
                                {
                                    Identifier = "ZZZZ",
                                    ViaType = RouteVia.viaVector,
                                    Name = null,
                                    TargetAltitudeCalculated = false,
                                    TargetAltitude = fg.TargetAltitude,
                                    AltitudeConstraint = fg.AltitudeConstraint,
                                    TopAltitude = fg.TopAltitude,
                                    BottomAltitude = fg.BottomAltitude,
                                    MagVar = _Airport.MagVariation,
                                    OwnerType = WptOwnerType.APPR,
                                    Owner = this
                                };
                                double iacadist = LastFixPos.DistanceTo(fg.Position);
                                if (iacadist > vectorlen)
                                    iacadist -= vectorlen;
                                else
                                    iacadist /= 2;
                                iaca.Position = Geo.GetLatLonOfRadialDistanceNM(LastFixPos, Geo.GetTrueCourseDegrees(LastFixPos, fg.Position), iacadist);
                                iaca.Track = Geo.GetTrueCourseDegrees(LastFixPos, fg.Position);
                                NamedWpts.Insert(0, iaca);
                                fg = iaca;
                            }
                        }
                        else
                        {
                            // Falls back to legs built from the full waypoint list, starting at
                            // the given or empty LastFixPos.
                            GenerateInboundLegsFromFullWpts(LastFixPos, alt, customStart, false);
                        }
                    }
                    else
                    {
                        GenerateInboundLegsFromFullWpts(LastFixPos, alt, customStart, false);
                    }
                }
                else
                {
                    GenerateInboundLegsFromFullWpts(LastFixPos, alt, customStart, false);
                }
            }
            else
            {
                GenerateInboundLegsFromFullWpts(LastFixPos, alt, customStart, false);
            }

            Wpt f = NamedWpts[0];
            if (f.Identifier == "IF" && LastFixPos != null && !LastFixPos.IsEmpty)
            {
                if (Geo.TurnToBearingDegrees((float)LastFixPos.BearingToTrue(f.Position), (float)FinalCourse) > 35f)
                {
                    Wpt iaca = new Wpt()
                    {
                        Identifier = "ZZZZ",
                        ViaType = RouteVia.viaVector,
                        Name = null,
                        TargetAltitudeCalculated = false,
                        TargetAltitude = f.TargetAltitude,
                        AltitudeConstraint = f.AltitudeConstraint,
                        TopAltitude = f.TopAltitude,
                        BottomAltitude = f.BottomAltitude,
                        MagVar = _Airport.MagVariation,
                        OwnerType = WptOwnerType.APPR,
                        Owner = this
                    };
                    double iacadist = LastFixPos.DistanceTo(f.Position);
                    if (iacadist > vectorlen)
                        iacadist -= vectorlen;
                    else
                        iacadist /= 2;
                    iaca.Position = Geo.GetLatLonOfRadialDistanceNM(LastFixPos, Geo.GetTrueCourseDegrees(LastFixPos, f.Position), iacadist);
                    NamedWpts.Insert(0, iaca);
                    f = iaca;
                }
            }

            // No identifier or track filter runs here, so any "IF" entry stays in NamedWpts.
            foreach (var li in NamedWpts)
                li.Passed = false;
        }

        /// <summary>
        /// Picks the arrival waypoint from which to leave the STAR toward the first final waypoint,
        /// or returns null. star.NamedWpts must not be empty, because Last() throws
        /// InvalidOperationException on an empty sequence; the callers shown check Count &gt; 0
        /// first.
        /// </summary>
        internal Wpt fromSTAR(STAR star)
        {
            Wpt lastfix = this.FinalWpts[0];
            Wpt bestfix = null;
            float curss = 0;
            // Tracks are filled in only if the last named waypoint has none, as magnetic courses
            // between consecutive waypoints; index 0 is left as is.
            if (star.NamedWpts.Last().Track == 0) // just in case
            {
                for (int i = 1; i < star.NamedWpts.Count; i++)
                {
                    star.NamedWpts[i].Track = (int)Geo.GetMagneticCourseDegrees(star.NamedWpts[i - 1].Position, star.NamedWpts[i].Position, _Airport.MagVariation);
                }
            }
            float minangle = 0;
            // minangle is 45 only when the arrival's last track and the course from its last
            // waypoint to the first final waypoint both lie within 90 degrees of the final course;
            // otherwise 100. Example: last track 100, course to the final 130, final course 120
            // gives turns of 20 and 10, so 45.
            if (Math.Abs(Geo.TurnToBearingDegrees((float)star.NamedWpts.Last().Track, (float)this.FinalCourse)) < 90) // STAR and APPR tracks almost same
            {
                if (Math.Abs(Geo.TurnToBearingDegrees((float)Geo.GetTrueCourseDegrees(star.NamedWpts.Last().Position, FinalWpts[0].Position), (float)this.FinalCourse)) < 90) // STAR outbound and APPR final same directions
                    minangle = 45;
                else
                    minangle = 100;
            }
            else
                minangle = 100;

            if (star.NamedWpts.Count > 1)
            {
                // The backward search runs only when no full-route waypoint carries a track of 540
                // or more.
                if (!star.FullWpts.Any(x => x.Track >= 540))
                {
                    // Walks from the last named waypoint back to index 1 and stops at the first
                    // one whose own track and the final course both lie within minangle of its
                    // course to the first final waypoint. Example with minangle 45: track 090,
                    // course 110, final course 130 gives turns of 20 and 20, so it is chosen. If
                    // none matches, bestfix ends as NamedWpts[1] and curss keeps that waypoint's
                    // turn.
                    for (int i = star.NamedWpts.Count - 1; i >= 1; i--)
                    {
                        bestfix = star.NamedWpts[i];
                        var par = Geo.GetMagneticCourseDegrees(bestfix.Position, lastfix.Position, _Airport.MagVariation);
                        curss = Geo.TurnToBearingDegrees(bestfix.Track, (float)par);
                        if (Math.Abs(curss) < minangle)
                        {
                            // Waypoints named "AIAA" are never accepted by the search, even when
                            // both angles pass.
                            if (bestfix.Identifier != "AIAA")
                            {
                                if (Math.Abs(Geo.TurnToBearingDegrees((float)par, (float)this.FinalCourse)) < minangle)
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // May yield null when every full-route waypoint has a calculated target
                    // altitude; curss stays 0 on this path, so only the null test below can apply.
                    bestfix = star.FullWpts.Where(x => x.TargetAltitudeCalculated == false).LastOrDefault();
                }
                // A result with a turn above 100 degrees, or none at all, is swapped for the
                // second-to-last named waypoint, but only if that one has not been passed;
                // otherwise the current value, possibly null, is returned.
                if (bestfix == null || Math.Abs(curss) > 100)
                {
                    if (star.NamedWpts[star.NamedWpts.Count - 2].Passed == false)
                        bestfix = star.NamedWpts[star.NamedWpts.Count - 2];
                }
            }
            else if (star.NamedWpts.Count > 0)
            {
                // A single named waypoint is returned as is, with no angle checks.
                bestfix = star.NamedWpts.Last();
            }
            return bestfix;
        }
    }
}
