using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;
using System.ComponentModel.Design;
using TerminalAreaEngine;

namespace P2ADataLinq
{
    internal static partial class TerminalAreaEngine
    {
        internal static List<Wpt> VectorWptPattern { get; set; }
        private static ESPResult BuildPrefixifESPLeg(FltPlan fltPlan, AircraftProfile acft, ESPContext espContext, bool usingOnLinks, bool forRemote = false)
        {
            if ((fltPlan == null) || (acft == null) || (espContext == null)) return null;
            if (fltPlan.ActiveApproach == null) return null; // Must have an approach

            // Initialize designed final course and '5nm vector leg towards final'
            double designedFinalCourse = espContext.FinalCourseTrue;  // set to the current navigation target as default in case no actual leg is found to target in steps below
            FPLeg vectorToFinalLeg = espContext.DirectLeg;
            FPLeg lastPatternLeg = espContext.LastLeg;
            FPLeg vectorLeg5nmStart = null;
            GeoPoint acftPositionREA = DataMgr.userAcft.Position;
            // Either of these long-handled triggers forces the pattern and the ESP to start at the
            // aircraft position, not at a leg.
            bool espWptRequired = DataMgr.FltStateMgr.LongHandledTriggers.Any(tr => tr == "IsDirectVectorLeg" || tr == "IsDownwind");
            if ((vectorToFinalLeg == null) || (lastPatternLeg == null)) { return null; }
            if (espWptRequired)
            {
                VectorWptPattern = GetEspVectorWptPattern(fltPlan, acftPositionREA, espContext);
            }
            else if (usingOnLinks)
            {
                VectorWptPattern = GetEspVectorWptPattern(fltPlan, vectorToFinalLeg.CenterPos, espContext); // start from REA
                vectorLeg5nmStart = vectorToFinalLeg;
            }
            else
            {
                VectorWptPattern = GetEspVectorWptPattern(fltPlan, lastPatternLeg.CenterPos, espContext);
                vectorLeg5nmStart = lastPatternLeg;
            } // start pattern from direct final leg
            // P1 to P3 may come back null when the pattern lacks them. Callers such as
            // BuildVectorESPWpt2 receive them as they are.
            if ((VectorWptPattern == null) || (VectorWptPattern.Count == 0)) return null;
            GeoPoint p1 = VectorWptPattern.Find(x => x.Identifier == "P1")?.Position;
            GeoPoint p2 = VectorWptPattern.Find(x => x.Identifier == "P2")?.Position;
            GeoPoint p3 = VectorWptPattern.Find(x => x.Identifier == "P3")?.Position;
            Wpt espWpt = null;
            if (espWptRequired || espContext.StartAtAcft)
            {
                espWpt = new Wpt() { Position = acftPositionREA, Identifier = "ESPWpt", Name = "ESPWpt" };
            }
            else
            {
                // An on-links leg already within 20 degrees of the final course is used as the ESP
                // leg itself. The ESP is placed back along the line through P3, at the lesser of
                // the leg start distance and the vector leg length, and the result returns at once
                // without the later repositioning.
                if (usingOnLinks)
                    if (Math.Abs(Geo.TurnToBearingDegrees(vectorToFinalLeg.TrackTrue, espContext.FinalCourseTrue)) < 20)
                    {
                        int espLegBrg = vectorToFinalLeg.StartPos.BearingToTrue(p3);
                        GeoPoint espPositionOnExtToDC = Geo.GetLatLonOfRadialDistanceNM(p3, NavMath.Normalize360(espLegBrg + 180),
                            Math.Min(vectorToFinalLeg.StartPos.DistanceTo(p3), espContext.VectorLegDistanceNm));
                        if (espPositionOnExtToDC == null) return null;
                        espWpt = new Wpt() { Position = espPositionOnExtToDC, Identifier = "ESPWpt", Name = "ESPWpt" };
                        return new ESPResult()
                        {
                            EspWpt = espWpt,
                            EspLeg = vectorToFinalLeg,
                            PatternWpts = VectorWptPattern.Where(w => !w.IsApproachWpt).ToList()

                        };
                    }

                espWpt = BuildVectorESPWpt2(p3, p1, p2, espContext, forRemote);
                if (espWpt == null) return null;
            }
            // When the pattern starts with the reversed vector point and the ESP lies more than
            // twice the vector leg length from it, the ESP is pulled along the ESP leg track so
            // that it ends up twice the vector leg length from that point. Example: a 5 nm vector
            // leg and an ESP 16 nm away gives a 6 nm move.
            if (VectorWptPattern.First().Identifier == "5nmVectorRev" && espWpt.Position.DistanceTo(VectorWptPattern.First().Position) > 2 * espContext.VectorLegDistanceNm)
            {
                double extendLegDist = espWpt.Position.DistanceTo(VectorWptPattern.First().Position);
                // Reposition ESP WPt

                int espLegTrue = usingOnLinks ? vectorToFinalLeg.TrackTrue : lastPatternLeg.TrackTrue;

                double maxInterceptAngle = GetMaxInterceptAngleFromApproachType(espContext.Approach.Type);

                // -1 marks "no transition bearing found". BearingToTrue returns 0..359, so any
                // real bearing tests greater than -1.
                double angleCompAtIAF = -1f;
                bool conditionsMet = false;

                if (espContext.Approach.ActiveTransition != null) // Not currently an option being display to user so default or only transition present
                {
                    if (espContext.Approach.ActiveTransition.NamedWpts.Count == 1)
                    {
                        angleCompAtIAF = espContext.Approach.ActiveTransition.NamedWpts[0].Position.BearingToTrue(espContext.Approach.FinalWpts.First().Position);
                    }
                    else if (espContext.Approach.ActiveTransition.NamedWpts.Count > 1)
                    {
                        angleCompAtIAF = espContext.Approach.ActiveTransition.NamedWpts[0].Position.BearingToTrue(espContext.Approach.ActiveTransition.NamedWpts[1].Position);
                    }
                    // With no transition bearing, the intercept is judged against the final
                    // course. Otherwise it is judged against the first transition track, or the
                    // track to the first final waypoint when the transition has a single named
                    // waypoint. The angle must stay below the approach type's maximum intercept
                    // angle.
                    if ((angleCompAtIAF == -1f && Math.Abs(Geo.TurnToBearingDegrees(espLegTrue, espContext.FinalCourseTrue)) < maxInterceptAngle) ||
                        (angleCompAtIAF > -1f && Math.Abs(Geo.TurnToBearingDegrees(espLegTrue, angleCompAtIAF)) < maxInterceptAngle)) conditionsMet = true;
                }
                else
                    conditionsMet = true;

                if (conditionsMet)
                {
                    var p2XtoESPWptOnNewLeg = Geo.GetLatLonOfRadialDistanceNM(espWpt.Position, espLegTrue, extendLegDist - 2 * espContext.VectorLegDistanceNm);
                    espWpt.Position = p2XtoESPWptOnNewLeg;
                }
            }
            else if (espWpt.Position.DistanceTo(VectorWptPattern.First().Position) < espContext.VectorLegDistanceNm / 3f)
            {
                // Constrain new ESPWpt to be within 30 degrees of last pattern leg direction
                if (Math.Abs(Geo.TurnToBearingDegrees(lastPatternLeg.TrackTrue, espWpt.Position.BearingToTrue(VectorWptPattern.First().Position))) > 30)
                {
                    // Reposition ESP WPt
                    int brgTo5nmVect = VectorWptPattern.First().Position.BearingToTrue(espWpt.Position);
                    // The sign of the turn toward the reciprocal of the last leg decides which
                    // side the 30 degree offset ray swings to. The new ESP is where that ray
                    // crosses the last pattern leg. If the ray misses the leg, the ESP keeps its
                    // position.
                    int highestDirectLegAngDegInt = Geo.TurnToBearingTurnDirectionInteger(brgTo5nmVect, NavMath.Normalize360(espContext.LastLeg.TrackTrue + 180));
                    var normalEspWpt = NavMath.InfiniteLineIntersectsSegment(VectorWptPattern.First().Position, brgTo5nmVect + 30 * highestDirectLegAngDegInt, lastPatternLeg.StartPos, lastPatternLeg.EndPos);
                    if (normalEspWpt != null)
                    {
                        espWpt.Position = normalEspWpt;
                    }
                }
            }
            // When starting at the aircraft, a fresh leg from the ESP to the first pattern point
            // becomes the ESP leg. Otherwise the leg the pattern was started from is used, which
            // is null when espWptRequired was set.
            if (espWptRequired || espContext.StartAtAcft)
            {
                FPLeg acftToFinalLeg = new FPLeg(espWpt, VectorWptPattern[0]);
                return new ESPResult()
                {
                    EspLeg = acftToFinalLeg,
                    EspWpt = espWpt,
                    PatternWpts = VectorWptPattern.ToList()
                };
            }
            else
            {
                return new ESPResult()
                {
                    EspLeg = vectorLeg5nmStart,
                    EspWpt = espWpt,
                    PatternWpts = VectorWptPattern.ToList()
                };
            }
        }

        // For APPROACHWAYPOINT TERMINATION MODE
        private static ESPResult BuildPrefixifESPWaypoint(FltPlan fltPlan, AircraftProfile acft, ESPContext espContext, ApprTransitionMode mode)
        {
            // The STAR result wins. The SID search runs only when no STAR, no display legs, or no
            // end waypoint is available. The mode argument does not influence the choice.
            var starResult = BuildPrefixifESPLeg_STAR(fltPlan, acft, espContext);
            if (starResult != null) return starResult;
            var sidResult = BuildPrefixifESPLeg_SID(fltPlan, acft, espContext);
            if (sidResult != null) return sidResult;
            return null;
        }

        private static ESPResult BuildPrefixifESPLeg_STAR(FltPlan fltPlan, AircraftProfile acft, ESPContext espContext)
        {
            if ((fltPlan == null) || (fltPlan.ActiveSTAR == null) || (acft == null) || (espContext == null)) return null; // Must have a loaded STAR
            if (fltPlan.ActiveApproach == null) return null; // Must then have an approach

            if (espContext.FPDisplayLegs == null || espContext.FPDisplayLegs.Count == 0) return null;

            FPLeg vectorLeg1 = espContext.FPDisplayLegs.LastOrDefault();

            if (vectorLeg1 == null) return null;

            Wpt espPredictedWpt = vectorLeg1.EndWpt;
            if (espPredictedWpt == null) return null;

            // The reversed point lies half a vector leg back along the reciprocal of the last
            // display leg from its end waypoint, for example 2.5 nm for a 5 nm leg.
            double capToTurnto = Geo.NormalizeBearing(vectorLeg1.TrackTrue + 180);
            var pos5nmAfterEspPredWpt = Geo.GetLatLonOfRadialDistanceNM(espPredictedWpt.Position, capToTurnto, espContext.VectorLegDistanceNm / 2);
            var sidStarWpt = new Wpt() { Identifier = "5nmVectorRev", Position = pos5nmAfterEspPredWpt, OwnerType = WptOwnerType.Vector, Track = vectorLeg1.TrackMagnetic };
            return new ESPResult()
            {
                EspLeg = vectorLeg1,
                EspWpt = sidStarWpt,
                PatternWpts = new List<Wpt>()
            };
        }

        private static ESPResult BuildPrefixifESPLeg_SID(FltPlan fltPlan, AircraftProfile acft, ESPContext espContext)
        {
            // BuildPrefixifESPLeg_SID does not check acft, so a null aircraft still yields a
            // result here.
            if ((fltPlan == null) || (fltPlan.ActiveApproach == null) || (fltPlan.ActiveApproach.ActiveTransition == null) || (espContext == null)) return null;  // Must have an approach and transition  

            Approach aprch = fltPlan.ActiveApproach;
            if (aprch == null || aprch.ActiveTransition == null) return null;

            FPLeg vectorLeg1 = null;
            Wpt espPredictedWpt = GetSidStarEspPredictedWpt(fltPlan, out vectorLeg1);   // Get 'ESP predicted WPt' and the leg it was found on
            if (espPredictedWpt == null) return null;

            List<FPLeg> displayLegs = espContext.FPDisplayLegs;

            // The ESP leg comes from the display legs flagged IsESP. It is not the leg found by
            // the predicted waypoint search, and it may be null.
            FPLeg espLeg = displayLegs?.FirstOrDefault(item => item.IsESP);

            return new ESPResult()
            {
                EspWpt = espPredictedWpt,
                EspLeg = espLeg,
                PatternWpts = new List<Wpt>(),
                ApproachRequiresRadarVectors = false,
                IsDownwind = false,
                IsManualTermination = false
            };
        }


        /// Get 'ESP predicted WPt' and, in outLeg, the leg it was found on
        public static Wpt GetSidStarEspPredictedWpt(FltPlan fltPlan, out FPLeg outLeg)
        {
            // The search order is last STAR leg, last enroute leg, the single-waypoint route case,
            // the last SID end to the destination, and then the displayed approach IF leg. The
            // first intercept found returns along with its leg.
            outLeg = null;
            if ((fltPlan.ActiveApproach == null) || (fltPlan.ActiveApproach.ActiveTransition == null) || (fltPlan.ActiveApproach.ActiveTransition.NamedWpts.Count == 0)) return null; // Must have a fix/waypoint 

            double searchRadius = GetSearchRadiusFromApproachType(fltPlan.ActiveApproach.Type);
            FPLeg apprIFLeg = null;

            // Get first available leg  to search for intercept
            // - First check if no legs are present to the effect that the approach itself merely has named Wpts in which case create a Fix to Fix leg
            // - if no approach transition (assume order of steps below to use FAF => IF for first leg direction to order of FAF => IAF for reverse case i.e. destination merely point on approach)
            if (fltPlan.ActiveApproach.ActiveTransition.NamedLegs == null) // use approach transition
            {
                // This builds the transition legs only when it has at least two raw legs.
                // Otherwise the fallback below pairs the last approach named waypoint with the IF.
                if (fltPlan.ActiveApproach.ActiveTransition.Legs.Count > 1)
                { fltPlan.ActiveApproach.ActiveTransition.Build(true); }
            }

            if (fltPlan.ActiveApproach.ActiveTransition.NamedLegs == null) // use approach transition
            {
                // If still no legs present then assume destination merely a waypoint or possibly a fix on the approach (FAF, IAF etc)
                apprIFLeg = new FPLeg(
                                fltPlan.ActiveApproach.NamedWpts.Last(),
                                fltPlan.ActiveApproach.IF);
            }
            else
            {
                apprIFLeg = fltPlan.ActiveApproach?.ActiveTransition?.NamedLegs[0];
            }

            ApproachType approachType = fltPlan.ActiveApproach.Type;
            // Search Departure leg first -> enroute path (for ESP sequence order sake, most likely should have found an intersect during STAR search) ->
            // finally Arrival leg otherwise should have found one since fallback is the last Arrival leg 

            // Check Last STAR NamedWpt or last STAR (NamedWpt, Race Track, Vector, Arcs)
            // if no STAR or all checks fail then check 'To/From Destination' NamedWpt in Enroute path.  (But should not be in possible last STAR leg?)
            if (fltPlan.ActiveSTAR != null)
            {
                // Check 'last leg' first i.e. STAR NamedWpts
                if (fltPlan.ActiveSTAR.NamedLegs.Count > 0)
                {
                    // STAR Type = ASR or PAR, ignore last leg (xxLAND)
                    FPLeg starLeg = fltPlan.ActiveSTAR.NamedLegs[fltPlan.ActiveSTAR.NamedLegs.Count - 1];
                    // A last STAR leg that names the destination is a landing leg, so the leg
                    // before it is searched instead.
                    if (starLeg.Identifier.Contains(fltPlan.DestinationAirportICAO))
                    {
                        starLeg = fltPlan.ActiveSTAR.NamedLegs.NextToLast();
                    }

                    Wpt espWpt = GetEspPredictedWpt(starLeg, apprIFLeg, searchRadius);
                    if (espWpt != null)
                    {
                        outLeg = starLeg;
                        return espWpt;
                    }
                }
            }

            //  Check Enroute Path
            if (fltPlan.Route != null)
            {
                if (fltPlan.Route.Legs.Count > 0)
                {
                    FPLeg enrtLeg = fltPlan.Route.Legs[fltPlan.Route.Legs.Count - 1];
                    Wpt espWpt = GetEspPredictedWpt(enrtLeg, apprIFLeg, searchRadius);
                    if (espWpt != null)
                    {
                        outLeg = enrtLeg;
                        return espWpt;
                    }
                }
            }

            // Special 1-Wpt Enroute Path e.g. DEST
            if (fltPlan.Route != null && fltPlan.Route.Wpts.Count == 1)
            {
                // This changes the approach's own named waypoint list, so destination waypoints
                // stay removed for every later caller.
                fltPlan.ActiveApproach.NamedWpts.RemoveAll(x => x.IsDestinationWpt);    // Handle case: Approach that terminates on DEST e.g. KBED

                // Legs of 30 nm or less are swapped for the leg before them, since a short leg may
                // hold no intercept within the 30 unit limit.
                FPLeg eleg = fltPlan.DisplayLegs.Last().TrackDistance > 30 ? fltPlan.DisplayLegs.Last() : fltPlan.DisplayLegs.NextToLast();        // Last leg may be too short to find intersect
                FPLeg arrivalWptToApprFirstLeg = fltPlan.ActiveApproach.ActiveTransition.NamedLegs != null ? fltPlan.ActiveApproach.ActiveTransition.NamedLegs.First() :
                                                                  new FPLeg(fltPlan.ActiveApproach.ActiveTransition.NamedWpts.Last(),
                                                                            fltPlan.ActiveApproach.NamedWpts.First().Matches(fltPlan.ActiveApproach.ActiveTransition.NamedWpts.Last()) ?
                                                                            fltPlan.ActiveApproach.NamedWpts[1] : fltPlan.ActiveApproach.NamedWpts[0]);
                int distRemaining;
                Wpt interceptWpt = NavMath.ComputeInterceptStartWpt(eleg, arrivalWptToApprFirstLeg, 30, out distRemaining);
                if (interceptWpt != null) // Intersect validated?
                {
                    outLeg = eleg;
                    return interceptWpt;
                }
            }


            // Departure Leg Search (Last SID Leg)
            if (fltPlan.ActiveSID != null)
            {
                if (fltPlan.ActiveSID.NamedLegs.Count > 0)
                {
                    // The leg runs from the final SID fix straight to the destination, not along
                    // the SID leg itself.
                    FPLeg idepLeg = new FPLeg(fltPlan.ActiveSID.NamedLegs.Last().EndWpt, fltPlan.DestinationWpt);
                    Wpt espWpt = GetEspPredictedWpt(idepLeg, apprIFLeg, searchRadius);
                    if (espWpt != null)
                    {
                        outLeg = idepLeg;
                        return espWpt;
                    }
                }
            }

            // If above fails search for all departure and arrival legs (sequential order.  Should not be needed but as safety fallback with last resort IAF handling
            FPLeg arrivalWpt = GetArrivalWptFromIAF(fltPlan);

            // Find first displayed Approach leg that intercepts pattern IAF or IF; applies to fix/waypoint termination only 
            FPLeg apprDisplayLeg = fltPlan.FindDisplayLeg(apprLeg => apprLeg.Identifier == fltPlan.ActiveApproach.IF.Identifier);
            if (apprDisplayLeg != null)
            {
                Wpt espWpt = GetEspPredictedWpt(apprDisplayLeg, apprIFLeg, searchRadius);
                if (espWpt != null)
                {
                    outLeg = apprDisplayLeg;
                    return espWpt;
                }
            }

            // Approach not handled by plan legs i.e. plan terminates earlier may need to search nav db ..minimal impact
            outLeg = null;
            return null;
        }

        public static bool IsEspPredictedToOnExtL(GeoPoint p4, double final_course, GeoPoint pm4EXTfep)
        {
            // A zero cross-track distance counts as on the extended line here. The leg-based
            // overload below requires a strictly positive one.
            return NavMath.CrossTrackDistanceNm(p4, final_course, pm4EXTfep) >= 0;
        }
        /// <summary>
        /// Check E2F prior to 5 nm vector leg to determine if ESP is on extended line to end of 5 nm vector leg towards final
        /// </summary>
        public static bool IsEspPredictedToOnExtL(FPLeg legAtFinalLegP1, GeoPoint p4, GeoPoint pm4EXTfep)
        {
            // Without an extended-line end point, P4 itself is tested.
            GeoPoint pm4 = pm4EXTfep != null ? pm4EXTfep : p4;   // End of 5nm vector leg towards final 
            return NavMath.CrossTrackDistanceNm(legAtFinalLegP1, pm4) > 0;
        }


    }
}
