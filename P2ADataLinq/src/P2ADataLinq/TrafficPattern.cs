/*
 * Builds a runway traffic pattern (a VFR rectangular circuit, an overhead pattern or a straight-in
 * approach) as named geographic points with minimum altitudes, and turns those points into a
 * linked chain of waypoints. The constructor picks a builder from the pattern-type string. Each
 * builder fills the shared PatternPoints dictionary, whose insertion order is the flying order,
 * and appends matching entries to ActiveWaypoints. While flying, a caller gets an entry point
 * through SetNextPatternPt or SetVFRPatternEntryPoint, queries altitude, bearing and turn-lead
 * distance to NextPatternPt, and calls SetNextPatternPt again to advance. Static helpers convert
 * between descent angle, height drop, distance, ground speed and descent rate.
 */
using FSUIPC;
using GMap.NET;
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public class TrafficPattern
    {
        /// <summary>
        /// The runway the pattern is built around. The airport is taken from it in the constructor,
        /// so it must not be null there.
        /// </summary>
        DataModel.Runway Rwy;
        DataModel.Airport Apt;
        string ptrnDirection;
        string ptrnType;
        DataModel.Approach appr;

        /// <summary>
        /// Stays at int.MinValue until DefinePattern finishes its altitude pass. After that it
        /// holds the highest minimum altitude of any pattern point.
        /// </summary>
        int maxMinimumAltitude = int.MinValue;

        /// <summary>
        /// One named pattern corner. MinAltitude can be changed after creation: DefinePattern,
        /// get_AltitudeToNextPatternPt and SetNextPatternPt all raise it in place.
        /// </summary>
        public class PatternGeoPoint
        {
            public string Name { get; set; }
            public Data.GeoPoint GeoPt { get; set; }
            public int MinAltitude { get; set; }
        }

        /// <summary>
        /// Keyed by point name. Every method that uses ElementAt or foreach relies on these entries
        /// enumerating in insertion order. DefinePattern may replace this instance with a reordered
        /// copy.
        /// </summary>
        Dictionary<string, PatternGeoPoint> patternPoints = new Dictionary<string, PatternGeoPoint>();
        /// <summary>
        /// Waypoints are only appended, never cleared, so calling a builder twice adds a second
        /// chain after the first.
        /// </summary>
        List<Data.Wpt> activeWaypoints = new List<Data.Wpt>();
        Dictionary<string, DataModel.TERPLeg> patternLegs = new Dictionary<string, DataModel.TERPLeg>();

        /// <summary>
        /// A null Pos is replaced by the runway position. A type string that matches no case
        /// defines no points at all.
        /// </summary>
        public TrafficPattern(DataModel.Runway Rwy, string PatternType, string PatternDirection, Data.GeoPoint Pos)
        {
            this.Rwy = Rwy;
            this.Apt = this.Rwy._Airport;

            // PatternType must be set before DefinePattern runs. DefinePattern adds the Upwind
            // point only for VFR types, and without Upwind its later PatternPoints["Upwind"]
            // lookup throws KeyNotFoundException.
            this.PatternDirection = PatternDirection;
            this.PatternType = PatternType;

            if (Pos == null)
                Pos = Rwy.Position;

            switch (PatternType)
            {
                case "VFRLeftTraffic":
                case "VFRRightTraffic":
                    // The same value is passed for downwind width and final distance:
                    // VFRPatterWidthNM scaled by a percentage. For example, a width of 1.0 NM and
                    // an adjustment of 80 give 0.8 NM for both.
                    DefinePattern(AppSettings.VFRPatterWidthNM * AppSettings.VFRPatternSizeAdjustment / 100f,
                                    AppSettings.VFRPatterWidthNM * AppSettings.VFRPatternSizeAdjustment / 100f, this.PatternDirection, Pos, null);
                    // Both VFR spellings collapse to the single value VFRLeftTraffic. Left or
                    // right is carried only by PatternDirection.
                    this.PatternType = "VFRLeftTraffic";
                    break;
                case "OverheadPattern":
                case "OverHeadPattern":
                    DefineOverheadPattern(this.PatternDirection, Pos);
                    this.PatternType = "OverHeadPattern";
                    break;
                case "StraightInPattern":
                case "StraightIn":
                    DefineStraightInPattern();
                    this.PatternType = "StraightIn";
                    break;
            }
        }

        public string PatternDirection { get => ptrnDirection; set => ptrnDirection = value; }
        public string PatternType { get => ptrnType; set => ptrnType = value; }
        DataModel.Approach approach { get => appr; set => appr = value; }

        /// <summary>
        /// Returns the height lost over a distance on a fixed glide angle: tan(angle) × distance in
        /// feet. For example, 3° over 4 NM gives 0.05241 × 24304 ≈ 1274 ft. A non-positive angle or
        /// distance returns 0.
        /// </summary>
        public static double CalculateDescentDropFt(double descentAngleDeg, double distanceNm)
        {
            if (distanceNm <= 0 || descentAngleDeg <= 0)
                return 0;

            double angleRad = Data.Geo.Deg2Rad(descentAngleDeg);
            double feetPerNm = 6076.12;

            return Math.Tan(angleRad) * (distanceNm * feetPerNm);
        }
        /// <summary>
        /// Divides the drop by the flight time in minutes. For example, 1000 ft over 5 NM at 120 kt
        /// takes 2.5 min, so the result is 400 fpm. Any non-positive input returns 0.
        /// </summary>
        public static double CalculateRequiredDescentFpm(double dropFt, double distanceNm, double groundSpeedKts)
        {
            if (dropFt <= 0.0 || distanceNm <= 0.0 || groundSpeedKts <= 0.0)
                return 0.0;
            double timeMin = (distanceNm / groundSpeedKts) * 60.0;
            return dropFt / timeMin;
        }
        /// <summary>
        /// The time to descend is drop / rate in minutes, and ground speed × hours gives the
        /// distance. The returned value is therefore in nautical miles. For example, 1000 ft at 500
        /// fpm takes 2 min, and at 120 kt that is 4 NM.
        /// </summary>
        public static double CalculateDistanceForDescent(double dropFt, double groundSpeedKts, double descentFpm)
        {
            if (dropFt <= 0.0 || groundSpeedKts <= 0.0 || descentFpm <= 0.0)
                return 0;
            double timeMin = dropFt / descentFpm;
            double distanceFt = groundSpeedKts * (timeMin / 60.0);
            return distanceFt;
        }

        /// <summary>
        /// Lays out FAF, FinalPoint, IAF and Rwy along the extended centerline on the approach
        /// side, and links them into waypoints in that order. It uses Dictionary.Add, so a second
        /// call, or a call after DefinePattern, throws on the duplicate FinalPoint or Rwy key.
        /// </summary>
        public void DefineStraightInPattern()
        {
            // The outermost point is at least 4 NM out. Beyond that it is 1.5 times the user
            // aircraft profile's vector leg distance, so a profile with a 4 NM leg gives 6 NM.
            double patternFinalDistanceNm = Math.Max(4, P2ADataLinq.Data.DataMgr.userAcft.acftProfile.VectorLegDistance * 1.5);
            double totalDrop = CalculateDescentDropFt(3, patternFinalDistanceNm);

            // The inner points are at two-thirds and one-third of the outer distance, rounded to
            // 0.1 NM. A 4 NM outer distance gives 2.7 NM and 1.3 NM.
            double finalDistance = Math.Round(patternFinalDistanceNm * 0.67, 1);
            double iafDistanceNm = Math.Round(patternFinalDistanceNm * 0.33, 1);

            float magVar = Apt.MagVariation;

            PatternGeoPoint pgp = null;

            // The reciprocal of the runway heading points away from the threshold toward arriving
            // traffic. Adding the magnetic variation turns it into the true radial used for
            // placing the points.
            int finalCourse = (Rwy.RwyHeading + 180) % 360;
            Data.GeoPoint newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(Rwy.Position, finalCourse + magVar, patternFinalDistanceNm);

            // Each point's minimum altitude is field elevation plus the 3° drop, rounded to the
            // nearest 100 ft. For example, at 500 ft elevation, 4 NM gives 500 + 1273 = 1773,
            // stored as 1800; 2.7 NM gives 1360, stored as 1400; 1.3 NM gives 914, stored as 900.
            int minAltitude = (int)Math.Round(Rwy.Elevation.Value + (int)totalDrop, 0);

            pgp = new PatternGeoPoint { GeoPt = newPatternPnt, MinAltitude = (int)(Math.Round(minAltitude / 100.0, 0) * 100), Name = "FAF" };
            PatternPoints.Add("FAF", pgp);

            newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(Rwy.Position, finalCourse + magVar, finalDistance);
            minAltitude = (int)Math.Round(Rwy.Elevation.Value + CalculateDescentDropFt(3, finalDistance), 0);
            pgp = new PatternGeoPoint { GeoPt = newPatternPnt, MinAltitude = (int)(Math.Round(minAltitude / 100.0, 0) * 100), Name = "FinalPoint" };
            PatternPoints.Add("FinalPoint", pgp);

            newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(Rwy.Position, finalCourse + magVar, iafDistanceNm);
            minAltitude = (int)Math.Round(Rwy.Elevation.Value + CalculateDescentDropFt(3, iafDistanceNm), 0);
            pgp = new PatternGeoPoint { GeoPt = newPatternPnt, MinAltitude = (int)(Math.Round(minAltitude / 100.0, 0) * 100), Name = "IAF" };
            PatternPoints.Add("IAF", pgp);

            // The runway point sits at the threshold, at field elevation, and is named from the
            // airport ICAO code and the runway name.
            pgp = new PatternGeoPoint
            {
                GeoPt = Rwy.Position,
                MinAltitude = (int)Rwy.Elevation.Value,
                Name = Airport.IcaoCode + " " + Rwy.Name
            };
            PatternPoints.Add("Rwy", pgp);

            foreach (var p in PatternPoints.Values)
            {
                Data.Wpt newWpt = new Data.Wpt
                {
                    Name = p.Name,
                    Identifier = p.Name,
                    Position = p.GeoPt,
                    TargetAltitude = p.MinAltitude,
                    OwnerType = WptOwnerType.APPR,
                    AltitudeConstraint = AltitudeConstraint.AtAltitude,
                    TopAltitude = p.MinAltitude
                };
                // Every waypoint after the first gets its magnetic track and distance from the
                // previous one, and both are linked forward and backward. This gives a walkable
                // chain from FAF down to the runway.
                if (ActiveWaypoints.Count > 0)
                {
                    newWpt.Track = ActiveWaypoints.Last().Position.BearingToMag(newWpt.Position, Apt.MagVariation);
                    newWpt.TrackDistance = ActiveWaypoints.Last().Position.DistanceTo(newWpt.Position);
                    newWpt.PreviousWaypoint = ActiveWaypoints.Last();
                    ActiveWaypoints.Last().NextWaypoint = newWpt;
                }
                ActiveWaypoints.Add(newWpt);
            }
        }

        public DataModel.Runway Runway { get => Rwy; }
        public DataModel.Airport Airport { get => Apt; }
        public int GetRwyAngleDelta(int Bearing)
        {
            return Data.Geo.GetTurnToCourseDegrees(Bearing, this.Runway.RwyHeading);
        }

        public Dictionary<string, PatternGeoPoint> PatternPoints { get => patternPoints; }
        public List<Data.Wpt> ActiveWaypoints { get => activeWaypoints; }
        public Dictionary<string, DataModel.TERPLeg> PatternLegs { get => patternLegs; }

        /// <summary>
        /// Chooses where a VFR aircraft joins the pattern from two geometric tests on its position:
        /// which side of the runway centerline it is on, and which side of a line perpendicular to
        /// the runway. The choice is also stored in PatternEntryPoint, which
        /// get_AltitudeToNextPatternPt compares against by reference.
        /// </summary>
        public PatternGeoPoint GetVFRPatternEntryPoint(Data.GeoPoint Pos)
        {
            float distFromPatternCenter = (float)Pos.DistanceTo(Runway.Position);
            string aircraftPosition = PositionFromCenterLine(Pos);
            float radial;
            // The aircraft is already on the pattern side. The perpendicular from the runway
            // midpoint points toward the pattern: RwyHeading+270 for Left, +90 for Right.
            if (aircraftPosition == PatternDirection)
            {
                if (PatternDirection == "Left")
                    radial = (Runway.RwyHeading + 270) % 360;
                else
                    radial = (Runway.RwyHeading + 90) % 360;

                // The perpendicular segment is drawn 10 NM longer than the aircraft's distance
                // from the runway. The sign of the cross-track distance from it tells which half
                // of the runway axis the aircraft lies beside.
                Data.GeoPoint offsetPoint = Data.Geo.GetLatLonOfRadialDistanceNM(Runway.MidPosition, radial, distFromPatternCenter + 10);
                double distToCenterLineNM = Data.Geo.GetDistanceOffCourseNM(Runway.MidPosition, offsetPoint, Pos);
                if ((distToCenterLineNM < 0 && PatternDirection == "Left") ||
                    (distToCenterLineNM > 0 && PatternDirection == "Right"))
                {
                    double distanceToPatternCL = Data.Geo.GetDistanceOffCourseNM(PatternPoints["Downwind"].GeoPt,
                                                                    PatternPoints["DownwindPoint"].GeoPt, Pos);
                    if ((distanceToPatternCL > 0 && PatternDirection == "Left") ||
                        (distanceToPatternCL < 0 && PatternDirection == "Right"))
                    {
                        radial = Data.Geo.GetTrueCourseDegrees(Pos, PatternPoints["DownwindPoint"].GeoPt);
                        // From the downwind-side region, a course to DownwindPoint within 55° of
                        // the runway heading joins there. A larger angle joins at BaseLeg instead.
                        if (Math.Abs(Data.Geo.TurnToBearingDegrees(radial, Runway.RwyHeading)) < 55)
                            PatternEntryPoint = PatternPoints["DownwindPoint"];
                        else
                            PatternEntryPoint = PatternPoints["BaseLeg"];
                    }
                    else
                        PatternEntryPoint = PatternPoints["Downwind"];
                }
                else
                    PatternEntryPoint = PatternPoints["Upwind"];
            }
            else
            {
                // The aircraft is on the non-pattern side, so the perpendicular is drawn toward
                // that side instead. Most outcomes here cross over the runway midpoint rather than
                // joining a leg directly.
                if (PatternDirection == "Right")
                    radial = (Runway.RwyHeading + 270) % 360;
                else
                    radial = (Runway.RwyHeading + 90) % 360;

                Data.GeoPoint offsetPoint = Data.Geo.GetLatLonOfRadialDistanceNM(Runway.MidPosition, radial, distFromPatternCenter + 10);
                double distToCenterLineNM = Data.Geo.GetDistanceOffCourseNM(Runway.MidPosition, offsetPoint, Pos);
                if ((distToCenterLineNM > 0 && PatternDirection == "Left") ||
                   (distToCenterLineNM < 0 && PatternDirection == "Right"))
                {
                    double distanceToPatternCL = Data.Geo.GetDistanceOffCourseNM(PatternPoints["Downwind"].GeoPt,
                                                                    PatternPoints["DownwindPoint"].GeoPt, Pos);
                    if ((distanceToPatternCL > 0 && PatternDirection == "Left") ||
                       (distanceToPatternCL < 0 && PatternDirection == "Right"))
                    {
                        radial = Data.Geo.GetTrueCourseDegrees(Pos, PatternPoints["DownwindPoint"].GeoPt);
                        // This branch allows up to 95° of difference before falling back to the
                        // runway midpoint.
                        if (Math.Abs(Data.Geo.TurnToBearingDegrees(radial, Runway.Heading.Value)) < 95)
                            PatternEntryPoint = PatternPoints["DownwindPoint"];
                        else
                            PatternEntryPoint = GetRwyMidPoint();
                    }
                    else
                        PatternEntryPoint = GetRwyMidPoint();
                }
                else
                    PatternEntryPoint = GetRwyMidPoint();
            }
            return PatternEntryPoint;
        }

        /// <summary>
        /// Prefers the RwyMid point stored by DefinePattern's upwind-turn rebuild. Otherwise it
        /// builds a new one, which is not stored.
        /// </summary>
        private PatternGeoPoint GetRwyMidPoint()
        {
            if (PatternPoints.TryGetValue("RwyMid", out PatternGeoPoint rwyMid))
                return rwyMid;
            return NewRwyMidPoint();
        }

        /// <summary>
        /// The runway midpoint as a pattern point, 500 ft above Upwind's minimum altitude.
        /// </summary>
        private PatternGeoPoint NewRwyMidPoint()
        {
            // Each call returns a new instance, so two calls never compare equal by reference. It
            // also needs an Upwind entry, or the lookup throws KeyNotFoundException.
            return new PatternGeoPoint
            {
                Name = "RwyMid",
                GeoPt = Runway.MidPosition,
                MinAltitude = PatternPoints["Upwind"].MinAltitude + 500
            };
        }

        /// <summary>
        /// Measures the cross-track sign against a line through the runway midpoint, running from
        /// behind the runway (opposite heading) to ahead of it. A positive value means Right. Zero
        /// or negative means Left.
        /// </summary>
        private string PositionFromCenterLine(Data.GeoPoint pos)
        {
            float distFromPatternCenter = (float)pos.DistanceTo(Runway.Position);
            Data.GeoPoint patternCenterLL = Data.Geo.GetLatLonOfRadialDistanceNM(Runway.MidPosition, Runway.OppositeRunway.RwyHeading, distFromPatternCenter + 10);
            Data.GeoPoint patternCenterUL = Data.Geo.GetLatLonOfRadialDistanceNM(Runway.MidPosition, Runway.RwyHeading, distFromPatternCenter + 10);
            double distToCenterLineNM = Data.Geo.GetDistanceOffCourseNM(patternCenterLL, patternCenterUL, pos);
            string patternLeftOrRight = "Left";
            if (distToCenterLineNM > 0)
                patternLeftOrRight = "Right";
            return patternLeftOrRight;
        }

        /// <summary>
        /// Only the five leg names in the array are candidates, and names that were never added
        /// simply match nothing. Returns null when the dictionary is empty or no candidate exists.
        /// </summary>
        public PatternGeoPoint GetNearestPatternPoint(Data.GeoPoint Pt)
        {
            if (PatternPoints.Count == 0)
                return null;
            return patternPoints.Values.Where(x => new[] { "Upwind", "Downwind", "CrosswindStart", "Crosswind", "BaseLeg" }.Contains(x.Name))
                                        .OrderBy(y => Pt.DistanceTo(y.GeoPt)).FirstOrDefault();
        }

        /// <summary>
        /// Sets the point's minimum altitude to the pattern height above the higher of the terrain
        /// along the segment and the airport elevation. With a pattern height of 1000 ft, terrain
        /// at 1200 ft and the field at 800 ft, the result is 2200 ft; with terrain at 600 ft it is
        /// 1800 ft.
        /// </summary>
        void CalculateMinAlt(Data.GeoPoint fromPoint, PatternGeoPoint toPoint)
        {
            int minAlt = Data.Geo.GetMaxElevation(fromPoint, toPoint.GeoPt, 1, minAlt: 100, potentialErrorNM: 1);
            if (minAlt > Airport.Elevation)
            {
                toPoint.MinAltitude = minAlt + AppSettings.VFRPatternAGL;
                return;
            }
            toPoint.MinAltitude = (int)Airport.Elevation.Value + AppSettings.VFRPatternAGL;
        }

        public int MaxMinimumAltitude { get => maxMinimumAltitude; }

        /// <summary>
        /// Builds the rectangular VFR circuit around the runway, assigns terrain-based minimum
        /// altitudes and optionally prepends a crossover turn. It then emits waypoints. The Upwind
        /// point is required later, so the method only completes when PatternType is a VFR value.
        /// </summary>
        public void DefinePattern(float DownwindDistanceNM, float FinalDistanceNM, string PtrnDirection, Data.GeoPoint CurPos, DataModel.Approach Appr)
        {
            if (Rwy != null)
            {
                float magVar = Airport.MagVariation;

                PatternGeoPoint pgp = null;
                Data.GeoPoint rwyMidPnt = Rwy.MidPosition;
                Data.GeoPoint newPatternPnt = rwyMidPnt;

                // A downwind heading that lands at or below 0 after adding the variation is
                // wrapped into the 1..360 range.
                float dwHeading = GetDownwindHeading() + magVar;
                if (dwHeading <= 0)
                    dwHeading += 360;
                // The base leg is two-thirds of the downwind offset. The upwind-to-downwind run is
                // the larger of half the runway length/6000 and one-third of the offset, plus the
                // final distance and another third of the offset. For example, a 6000-unit runway
                // with a 1.0 NM offset and 1.0 NM final gives 0.5 + 1 + 0.333 = 1.83 NM.
                float baseDistanceNM = DownwindDistanceNM / 3 * 2;
                double upwindDistanceNM = Math.Max((double)Runway.Length / 6000 / 2, DownwindDistanceNM / 3) + FinalDistanceNM + DownwindDistanceNM / 3;
                if (PtrnDirection == null)
                    PatternDirection = "Left";
                else
                    PatternDirection = PtrnDirection;

                int leftBaseHdg;
                // leftBaseHdg holds the perpendicular pointing toward the pattern side:
                // RwyHeading+270 for Right and RwyHeading+90 otherwise, each with the variation
                // added. The later UpwindTurn point reuses this value.
                if (PatternDirection.ToUpper() == "RIGHT")
                {
                    leftBaseHdg = (int)((GetRightBaseHeading() + magVar) % 360);
                    if (PatternType == "VFRLeftTraffic" || PatternType == "VFRRightTraffic")
                    {
                        // Upwind lies 1.5 offsets out to the side, then half an offset further
                        // along the runway heading.
                        newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(newPatternPnt, leftBaseHdg, DownwindDistanceNM * 1.5);
                        newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(newPatternPnt, Runway.RwyHeading, DownwindDistanceNM * 0.5);
                        pgp = new PatternGeoPoint { Name = "Upwind", GeoPt = newPatternPnt };
                        patternPoints.Add("Upwind", pgp);
                    }
                    // CrosswindStart is one offset abeam the runway midpoint. Downwind runs from
                    // it along the downwind heading, and BaseLeg steps back toward the runway by
                    // two-thirds of an offset.
                    newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(rwyMidPnt, leftBaseHdg, DownwindDistanceNM);
                    var cwStart = new PatternGeoPoint { Name = "CrosswindStart", GeoPt = newPatternPnt };
                    patternPoints.Add("CrosswindStart", cwStart);

                    newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(cwStart.GeoPt, dwHeading, upwindDistanceNM);
                    pgp = new PatternGeoPoint { Name = "Downwind", GeoPt = newPatternPnt };
                    patternPoints.Add("Downwind", pgp);

                    var rightBaseHdg = (int)(GetLeftBaseHeading() + magVar);
                    newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(pgp.GeoPt, rightBaseHdg, baseDistanceNM);
                    pgp = new PatternGeoPoint { Name = "BaseLeg", GeoPt = newPatternPnt };
                    patternPoints.Add("BaseLeg", pgp);
                }
                else
                {
                    leftBaseHdg = (int)((GetLeftBaseHeading() + magVar) % 360);
                    if (leftBaseHdg <= 0)
                        leftBaseHdg += 360;
                    if (PatternType == "VFRLeftTraffic" || PatternType == "VFRRightTraffic")
                    {
                        newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(newPatternPnt, leftBaseHdg, DownwindDistanceNM * 1.5);
                        newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(newPatternPnt, Runway.RwyHeading, DownwindDistanceNM * 0.5);
                        pgp = new PatternGeoPoint { Name = "Upwind", GeoPt = newPatternPnt };
                        patternPoints.Add("Upwind", pgp);
                    }

                    newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(rwyMidPnt, leftBaseHdg, DownwindDistanceNM);
                    var cwStart = new PatternGeoPoint { Name = "CrosswindStart", GeoPt = newPatternPnt };
                    patternPoints.Add("CrosswindStart", cwStart);

                    newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(cwStart.GeoPt, dwHeading, upwindDistanceNM);
                    pgp = new PatternGeoPoint { Name = "Downwind", GeoPt = newPatternPnt };
                    patternPoints.Add("Downwind", pgp);

                    var rightBaseHdg = (int)(GetRightBaseHeading() + magVar);
                    if (rightBaseHdg <= 0)
                        rightBaseHdg += 360;
                    newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(pgp.GeoPt, rightBaseHdg, baseDistanceNM);
                    pgp = new PatternGeoPoint { Name = "BaseLeg", GeoPt = newPatternPnt };
                    patternPoints.Add("BaseLeg", pgp);
                }

                float finalLegHeading = GetDownwindHeading() + magVar;
                // FinalPoint lies on the extended centerline, FinalDistanceNM out from the
                // threshold. The Rwy point is the threshold itself.
                newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(Rwy.Position, finalLegHeading, FinalDistanceNM);
                pgp = new PatternGeoPoint { Name = "FinalPoint", GeoPt = newPatternPnt };
                patternPoints.Add("FinalPoint", pgp);

                pgp = new PatternGeoPoint { Name = "Rwy", GeoPt = Rwy.Position };
                patternPoints.Add("Rwy", pgp);

                int patternHeight = AppSettings.VFRPatternAGL;
                // The first point gets its altitude from the highest terrain between it and the
                // second point, plus the pattern height. The loop below then sets every following
                // point from the segment that leads to it.
                patternPoints.Values.ElementAt(0).MinAltitude = Data.Geo.GetMaxElevation(patternPoints.Values.ElementAt(0).GeoPt,
                                                patternPoints.Values.ElementAt(1).GeoPt, 0.75f, 100) + patternHeight;

                int maxPatternAlt = patternPoints.Values.ElementAt(0).MinAltitude;
                int maxPatternPtIndex = 0;
                for (int i = 0; i <= patternPoints.Count - 2; i++)
                {
                    int tempAlt = Data.Geo.GetMaxElevation(patternPoints.Values.ElementAt(i).GeoPt,
                                                         patternPoints.Values.ElementAt(i + 1).GeoPt, 0.5f, 100);
                    // The point just before the runway gets 500 ft above the terrain on its
                    // segment. The runway point is fixed at field elevation + 30 ft. Every other
                    // point gets the full pattern height above its segment's terrain.
                    switch (patternPoints.Values.ElementAt(i + 1).Name)
                    {
                        case "FinalPoint":
                            tempAlt += 500;
                            break;
                        case "Rwy":
                            tempAlt = (int)(Runway.Elevation + 30);
                            break;
                        default:
                            tempAlt += patternHeight;
                            break;
                    }

                    patternPoints.Values.ElementAt(i + 1).MinAltitude = tempAlt;
                    if (tempAlt > maxPatternAlt)
                    {
                        maxPatternAlt = tempAlt;
                        maxPatternPtIndex = i + 1;
                    }
                }

                maxMinimumAltitude = maxPatternAlt;

                // Every point up to the highest one is raised to the highest value. Then, walking
                // back from the end, each point is raised to its successor's value. The result
                // never climbs along the flying order. For example, [1500,1800,1600,1700,1200,530]
                // becomes [1800,1800,1700,1700,1200,530].
                for (int i = 0; i <= maxPatternPtIndex; i++)
                    patternPoints.Values.ElementAt(i).MinAltitude = patternPoints.Values.ElementAt(maxPatternPtIndex).MinAltitude;
                for (int i = patternPoints.Count - 1; i >= maxPatternPtIndex + 1; i--)
                {
                    if (patternPoints.Values.ElementAt(i).MinAltitude > patternPoints.Values.ElementAt(i - 1).MinAltitude)
                    {
                        patternPoints.Values.ElementAt(i - 1).MinAltitude = patternPoints.Values.ElementAt(i).MinAltitude;
                    }
                }

                // The crossover is considered only when the aircraft is nearer the runway midpoint
                // than CrosswindStart. It is added only when the course from the aircraft to
                // Upwind differs by more than 100° from the Upwind→CrosswindStart course.
                var prev = PatternPoints["Upwind"];
                var current = PatternPoints["CrosswindStart"];
                var rwyPt = NewRwyMidPoint();
                int CrosswindStartHeading = Data.Geo.GetMagneticCourseDegrees(prev.GeoPt, current.GeoPt, Airport.MagVariation);
                int downwindStartHeading = Data.Geo.GetMagneticCourseDegrees(CurPos, prev.GeoPt, Airport.MagVariation);
                if (CurPos.DistanceTo(current.GeoPt) > CurPos.DistanceTo(rwyPt.GeoPt))
                {
                    if (Math.Abs(Data.Geo.TurnToBearingDegrees((float)downwindStartHeading, (float)CrosswindStartHeading)) > 100)
                    {
                        // A new dictionary is built so that RwyMid and UpwindTurn come first in
                        // enumeration order, ahead of the original points. UpwindTurn lies 2.5
                        // offsets out to the pattern side, at RwyMid's altitude.
                        Dictionary<string, PatternGeoPoint> tempDict = new Dictionary<string, PatternGeoPoint>();
                        tempDict.Add("RwyMid", rwyPt);
                        newPatternPnt = Data.Geo.GetLatLonOfRadialDistanceNM(rwyMidPnt, leftBaseHdg, DownwindDistanceNM * 2.5);
                        pgp = new PatternGeoPoint { Name = "UpwindTurn", GeoPt = newPatternPnt, MinAltitude = rwyPt.MinAltitude };
                        tempDict.Add("UpwindTurn", pgp);
                        foreach (var p in PatternPoints.Values)
                        {
                            if (p.Name != "RwyMid")
                                tempDict.Add(p.Name, p);
                        }
                        patternPoints = tempDict;
                    }
                }
                // Each waypoint gets its magnetic track from the preceding pattern point. Only
                // backward links are set here. PreviousWaypoint is whatever was last appended,
                // which after an UpwindTurn is the final waypoint of its arc.
                for (int i = 0; i < PatternPoints.Values.Count; i++)
                {
                    PatternGeoPoint p = PatternPoints.Values.ElementAt(i);
                    Data.Wpt newWpt = new Data.Wpt { Name = p.Name, Position = p.GeoPt, TargetAltitude = p.MinAltitude };
                    if (i > 0)
                    {
                        newWpt.Track = Data.Geo.GetMagneticCourseDegrees(PatternPoints.Values.ElementAt(i - 1).GeoPt, PatternPoints.Values.ElementAt(i).GeoPt, magVar);
                        newWpt.PreviousWaypoint = ActiveWaypoints.Last();
                    }
                    ActiveWaypoints.Add(newWpt);
                    if (p.Name == "UpwindTurn")
                    {
                        TurnDirection turnDirection;
                        // The arc turns opposite to the pattern direction: a Left pattern gives a
                        // right turn and vice versa. The ProcedureRoute is disposed as soon as its
                        // arc waypoints have been appended.
                        if (PatternDirection.ToLower() == "left")
                            turnDirection = TurnDirection.Right;
                        else
                            turnDirection = TurnDirection.Left;
                        using (Data.ProcedureRoute pr = new Data.ProcedureRoute())
                        {
                            var turnList = pr.GetTurnArc(null, leftBaseHdg, p.GeoPt,
                                Data.Geo.GetTrueCourseDegrees(PatternPoints["Upwind"].GeoPt, PatternPoints["CrosswindStart"].GeoPt),
                                turnDirection, 150, magVar, 35f);
                            ActiveWaypoints.AddRange(turnList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds an overhead pattern from points along the reciprocal of the runway heading, all
        /// at the runway's pattern altitude. It uses the keys DW_Hdg_End_Corner, DownwindStart,
        /// DownwindEnd and RWY, none of which SetNextPatternPt or findPatternPoint recognise.
        /// </summary>
        public void DefineOverheadPattern(string PtrnDirection, Data.GeoPoint CurPos)
        {
            if (Rwy != null)
            {
                PatternDirection = PtrnDirection;
                float magVar = Apt.MagVariation;

                PatternGeoPoint pgp = null;

                float pattern_DW_Hdg = GetDownwindHeading() + magVar;
                // DownwindStart is 5 NM and DownwindEnd is 2 NM from the threshold, both along the
                // downwind true heading.
                Data.GeoPoint downwindStartPt = Data.Geo.GetLatLonOfRadialDistanceNM(Rwy.Position, pattern_DW_Hdg, 5);
                Data.GeoPoint oppCornerPt = Data.Geo.GetLatLonOfRadialDistanceNM(Rwy.Position, pattern_DW_Hdg, 2);

                int course2Rwy = Data.Geo.GetMagneticCourseDegrees(CurPos, downwindStartPt, Apt.MagVariation);
                // The aircraft's course to DownwindStart is compared with the
                // DownwindStart→DownwindEnd course. The sign of the difference gives the turn
                // side.
                float deltaHdg = Data.Geo.TurnToBearingDegrees((float)course2Rwy, (float)Data.Geo.GetMagneticCourseDegrees(downwindStartPt, oppCornerPt, Apt.MagVariation));

                string turnDir = deltaHdg < 0 ? "Left" : "Right";

                // When joining needs a turn of more than 90°, a corner point 2 NM to that side of
                // DownwindStart is added first. Being inserted first, it is flown before the
                // downwind.
                if (Math.Abs(deltaHdg) > 90)
                {
                    if (turnDir == "Left")
                        course2Rwy = (Rwy.RwyHeading + 270) % 360;
                    else
                        course2Rwy = (Rwy.RwyHeading + 90) % 360;
                    var dwCorner45 = Data.Geo.GetLatLonOfRadialDistanceNM(downwindStartPt, course2Rwy, 2);
                    pgp = new PatternGeoPoint { Name = "DW_Hdg_End_Corner", GeoPt = dwCorner45 };
                    patternPoints.Add("DW_Hdg_End_Corner", pgp);
                }
                pgp = new PatternGeoPoint { Name = "DownwindStart", GeoPt = downwindStartPt };
                patternPoints.Add("DownwindStart", pgp);
                pgp = new PatternGeoPoint { Name = "DownwindEnd", GeoPt = oppCornerPt };
                patternPoints.Add("DownwindEnd", pgp);
                patternPoints.Add("RWY", new PatternGeoPoint { Name = "RWY", GeoPt = Rwy.MidPosition });

                // Every point, including the runway midpoint, gets the same altitude: the runway's
                // pattern altitude truncated to int.
                int minAlt = (int)Rwy.PatternAltitude;
                for (int i = 0; i <= patternPoints.Count - 1; i++)
                    patternPoints.Values.ElementAt(i).MinAltitude = minAlt;

                foreach (var p in PatternPoints.Values)
                {
                    Data.Wpt newWpt = new Data.Wpt { Name = p.Name, Position = p.GeoPt, TargetAltitude = p.MinAltitude };
                    ActiveWaypoints.Add(newWpt);
                }
            }
        }

        /// <summary>
        /// For a runway heading of 350, these give downwind 170, left base (350+450)%360 = 80 and
        /// right base 260. Each returns 0 when there is no runway.
        /// </summary>
        public int GetDownwindHeading() => Rwy != null ? (Rwy.RwyHeading + 180) % 360 : 0;
        public int GetLeftBaseHeading() => Rwy != null ? (Rwy.RwyHeading + 450) % 360 : 0; //90 to runway center line
        public int GetRightBaseHeading() => Rwy != null ? (Rwy.RwyHeading + 270) % 360 : 0;

        public PatternGeoPoint NextPatternPt { get => nextPattenPt; set => nextPattenPt = value; }
        public PatternGeoPoint SubsequentPatternPt { get => subsequentPatternPt; set => subsequentPatternPt = value; }
        public PatternGeoPoint PatternEntryPoint { get => patternEntryPoint; set => patternEntryPoint = value; }

        /// <summary>
        /// Cached approach minimum altitude. int.MinValue means it has not been computed yet. Once
        /// set, it is never reset, and it keeps raising every later NextPatternPt it exceeds.
        /// </summary>
        int finalAppravhMinAlt = int.MinValue;

        private PatternGeoPoint nextPattenPt { get; set; }
        private PatternGeoPoint subsequentPatternPt { get; set; }
        private PatternGeoPoint patternEntryPoint { get; set; }

        /// <summary>
        /// Returns the minimum altitude for the leg to NextPatternPt. On the way to the entry
        /// point, it first computes, caches and applies a terrain-based floor along the direct path
        /// from the current position.
        /// </summary>
        public int get_AltitudeToNextPatternPt(Data.GeoPoint CurPosition)
        {
            if (NextPatternPt != null)
            {
                if (finalAppravhMinAlt == int.MinValue)
                {
                    if (NextPatternPt == PatternEntryPoint)
                    {
                        int radial = Data.Geo.GetMagneticCourseDegrees(CurPosition, NextPatternPt.GeoPt, Apt.MagVariation);
                        float distance = (float)CurPosition.DistanceTo(NextPatternPt.GeoPt);
                        // The highest terrain on the path is rounded to the nearest 100 ft before
                        // the approach margin is added. For example, terrain at 2340 ft becomes
                        // 2300, and with a MinApproachAGL of 1000 the floor is 3300 ft.
                        finalAppravhMinAlt = (int)(Math.Round(Data.Geo.GetMaxElevationAlongPath(CurPosition, radial, distance, 1) / 100.0, 0) * 100) +
                            AppSettings.MinApproachAGL;
                    }
                }
                if (finalAppravhMinAlt > NextPatternPt.MinAltitude)
                    NextPatternPt.MinAltitude = finalAppravhMinAlt;

                return NextPatternPt.MinAltitude;
            }
            else
            {
                // With no next point, the result is the pattern height above the higher of the
                // field elevation and the rounded terrain toward the airport. Once the cache is
                // set, minElev stays 0 and only the field-based value applies.
                int minElev = 0;
                if (finalAppravhMinAlt == int.MinValue)
                {
                    int radial = Data.Geo.GetMagneticCourseDegrees(CurPosition, Apt.Position, Apt.MagVariation);
                    float distance = (float)CurPosition.DistanceTo(Apt.Position);
                    minElev = (int)(Math.Round(Data.Geo.GetMaxElevationAlongPath(CurPosition, radial, distance, 1) / 100.0, 0) * 100);
                }
                return (int)Math.Max((int)Apt.Elevation.Value + AppSettings.VFRPatternAGL, minElev + AppSettings.VFRPatternAGL);
            }
        }

        /// <summary>
        /// towards NextPatternPt
        /// </summary>
        public int get_BearingToNextPatternPt(Data.GeoPoint CurPosition, int Heading, int Speed)
        {
            // The first call picks an entry point through SetNextPatternPt, so NextPatternPt is
            // set before it is used below.
            if (NextPatternPt == null)
                SetNextPatternPt(CurPosition);
            int trueBearing = Data.Geo.GetMagneticCourseDegrees(CurPosition, NextPatternPt.GeoPt, Apt.MagVariation);
            float deltaHeading = Data.Geo.TurnToBearingDegrees((float)Heading, (float)trueBearing);
            // The bearing is recomputed from a point projected ahead on the current heading. The
            // turn takes deltaHeading/3 seconds at 3° per second, covering Speed/3600 NM each
            // second. For example, a 90° turn at 120 kt projects 30 s × 0.0333 = 1.0 NM.
            trueBearing = Data.Geo.GetMagneticCourseDegrees(Data.Geo.GetLatLonOfRadialDistanceNM(CurPosition.Latitude, CurPosition.Longitude,
                                    Heading, (deltaHeading / 3 * Speed / 3600)), NextPatternPt.GeoPt, Apt.MagVariation);

            return trueBearing;
        }

        /// <summary>
        /// Returns how far before NextPatternPt to start turning onto the following leg, using the
        /// same 3° per second lead rule. For example, turning 90° at 90 kt needs 30 s × 0.025 =
        /// 0.75 NM. It returns 0 unless both points are set.
        /// </summary>
        public float get_DistanceForNextTurn(int Heading, int Speed)
        {
            if (SubsequentPatternPt != null && NextPatternPt != null)
            {
                int m_course = Data.Geo.GetMagneticCourseDegrees(NextPatternPt.GeoPt, SubsequentPatternPt.GeoPt, Apt.MagVariation);
                var dff = Math.Abs(Data.Geo.TurnToBearingDegrees(Heading, m_course));
                return (float)Math.Abs(dff / 3 * Speed / 3600);
            }
            return 0;
        }

        /// <summary>
        /// float.MaxValue stands for "no target", so a check for being within some distance of the
        /// next point never passes.
        /// </summary>
        public float DistanceToNextPatternPt(Data.GeoPoint CurPosition)
        {
            if (NextPatternPt != null)
                return (float)CurPosition.DistanceTo(NextPatternPt.GeoPt);
            else
                return float.MaxValue;
        }

        /// <summary>
        /// The first call chooses the VFR entry point. Later calls advance along Upwind,
        /// CrosswindStart, Downwind, BaseLeg, FinalPoint and Rwy. Rwy and any unlisted name leave
        /// NextPatternPt unchanged.
        /// </summary>
        public void SetNextPatternPt(Data.GeoPoint Pos)
        {
            if (NextPatternPt == null)
                NextPatternPt = GetVFRPatternEntryPoint(Pos);
            else
            {
                switch (NextPatternPt.Name)
                {
                    case "Upwind":
                        NextPatternPt = PatternPoints["CrosswindStart"];
                        break;
                    case "CrosswindStart":
                    case "Crosswind":
                        NextPatternPt = PatternPoints["Downwind"];
                        break;
                    case "Downwind":
                        NextPatternPt = PatternPoints["BaseLeg"];
                        break;
                    case "BaseLeg":
                        NextPatternPt = PatternPoints["FinalPoint"];
                        break;
                    case "FinalPoint":
                        NextPatternPt = PatternPoints["Rwy"];
                        break;
                    case "RwyMid":
                        // Leaving the runway midpoint carries its altitude onto CrosswindStart,
                        // overwriting that point's own terrain-based value.
                        PatternPoints["CrosswindStart"].MinAltitude = NextPatternPt.MinAltitude;
                        NextPatternPt = PatternPoints["CrosswindStart"];
                        break;
                }
            }
            SetSubsequentPatternPt();
        }

        /// <summary>
        /// Forces the join at Upwind regardless of position. It throws KeyNotFoundException if no
        /// Upwind point was built.
        /// </summary>
        public void SetVFRPatternEntryPoint()
        {
            NextPatternPt = PatternPoints["Upwind"];
            SetSubsequentPatternPt();
        }

        /// <summary>
        /// Uses the same successor table as SetNextPatternPt but changes nothing. Returns null
        /// after Rwy or for any other name, which leaves SubsequentPatternPt null and makes
        /// get_DistanceForNextTurn return 0.
        /// </summary>
        private PatternGeoPoint findPatternPoint(PatternGeoPoint p)
        {
            switch (p.Name)
            {
                case "Upwind":
                    return PatternPoints["CrosswindStart"];
                case "CrosswindStart":
                case "Crosswind":
                    return PatternPoints["Downwind"];
                case "Downwind":
                    return PatternPoints["BaseLeg"];
                case "BaseLeg":
                    return PatternPoints["FinalPoint"];
                case "FinalPoint":
                    return PatternPoints["Rwy"];
                case "RwyMid":
                    return PatternPoints["CrosswindStart"];
            }
            return null;
        }

        private void SetSubsequentPatternPt()
        {
            SubsequentPatternPt = findPatternPoint(NextPatternPt);
        }
    }
}
