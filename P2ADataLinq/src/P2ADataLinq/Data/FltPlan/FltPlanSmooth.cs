/*
 * Computes where a vectored aircraft should join the final leg of an approach, returning a Vector
 * waypoint on that leg or null when no point qualifies. It reads and edits the shared
 * VectorWptPattern list: it finds entries by identifier (TF, FINAL, TURN, and ones containing TB
 * or FINAL), and on some success paths it removes FINAL or Vector entries, so callers see a
 * changed list afterwards. It also reads CurrentAcftProfile.VectorLegDistance and the MinEspDistNm
 * and MaxEspDistNm bounds. The work runs in stages: guards first, then a reference point chosen by
 * anchor type (with a bank-angle search for TurnToBase), then a single ray intersection, and
 * finally a stepped scan along the leg on both sides of the reference.
 */
#region Using Directives

using System;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;

using P2ADataLinq.DataModel;
using P2ADataLinq;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Data.FltPlan;
using GMap.NET;

#endregion

namespace P2ADataLinq.Data.Fltplan {
    internal static partial class FltPlan {

    #region Methods

    /// <summary>
    /// finalLeg is the leg the result lies on, and its EndWpt may be rewritten. refGeoPoint, when
    /// given, is the point the reference bearing is measured from. bankAngleOverride is also
    /// stepped up inside the TurnToBase search, and the raised value carries into the later ray
    /// intersection.
    /// </summary>
    public
    static Wpt CreateFinalVectorWpt( P2ADataLinq.Data.FltPlan.FltPlan fltplan, FPLeg finalLeg, Approach approach, GeoPoint refGeoPoint, ESPAnchorType anchortype, double bankAngleOverride = 0.0 ) {

        // No valid final leg for this procedure, bail out

        if( finalLeg == null || VectorWptPattern.Count < 2 ) {

            // Fewer than two pattern waypoints gives the same result as a missing leg: there is
            // nothing to anchor to.
            return
                null;

        }

        // Zero is the sentinel for no override, so a caller cannot request a bank of exactly 0
        // degrees; it is replaced by the value for this anchor type and approach type.
        if( bankAngleOverride == 0.0 ) {

            bankAngleOverride =
                GetBankAngleOverrideForESP( anchortype, approach.Type );

        }

        // Captured here, so a later change to finalLeg.EndWpt in the TurnToBase branch does not
        // affect finalEndWpt or the leg length used by the scan.
        Wpt finalWpt = finalLeg.StartWpt;
        Wpt finalEndWpt = finalLeg.EndWpt;
        // The approach's IF is the fallback reference and the bearing target in the forward scan;
        // it is null-checked below, after the pattern lookups.
        Wpt finalApproachWpt = approach.IF;
        // Used only by the TurnToBase check in the forward half of the scan.
        double maxInterceptAngle = FinalMaxInterceptAngle( approach.Type );

        // These lookups can each return null, so each is checked before it is dereferenced.
        Wpt finalTurnWpt = VectorWptPattern.Find( x => x.Identifier == "TF" );
        Wpt finalFixWpt = VectorWptPattern.Find( x => x.Identifier == "FINAL" );
        Wpt turnFixWpt = VectorWptPattern.Find( x => x.Identifier == "TURN" );

        // This is the runway direction
        double runwayMagneticNormalized =
            Geo.NormalizeBearing(
                approach.FinalLegs.First().TrackTrue + 180.00 );

        if( finalApproachWpt == null ) {

            return
                null;

        }

        GeoPoint finalApproachWptPos = finalApproachWpt.Position;

        // Gives the side of the last final leg that finalLeg's centre lies on: +1, -1, or 0 when
        // it is on the line. It sets the sign of the bank offset in the point-of-Luna ray.
        int insideLastFinalDir = Math.Sign(
            NavMath.CrossTrackDistanceNm(
                approach.FinalLegs.Last(),
                finalLeg.CenterPos ) );

        // refGeoPointFrom is the point that distances and bearings are measured to; which waypoint
        // it is depends on anchortype, and it falls back to the IF.
        GeoPoint refGeoPointFrom;

        double refGeoBearing;
        if( refGeoPoint != null ) {

            if( anchortype == ESPAnchorType.TurnToFinal ) {

                if( finalFixWpt != null ) {

                    refGeoPointFrom = finalFixWpt.Position;

                }
                else {

                    refGeoPointFrom = finalApproachWptPos;

                }

            }
            else if( anchortype == ESPAnchorType.TurnToBase ) {

                // The bank-angle search needs all three pattern points; if any is missing, control
                // falls through and TF or the IF becomes the reference.
                if( turnFixWpt != null && finalTurnWpt != null && finalFixWpt != null ) {

                    // The turn direction is taken from the TURN-to-TF course onto the TF-to-FINAL
                    // course.
                    TurnDirection turnDirection = Geo.TurnToBearingTurnDirection(
                            turnFixWpt.Position.BearingToTrue( finalTurnWpt.Position ),
                            finalTurnWpt.Position.BearingToTrue(
                                finalFixWpt.Position ) );

                    if( finalLeg.Identifier == P2ACSEnums.Initial
                        && finalLeg.NextLeg != null ) {

                        // This changes the caller's leg object: an Initial leg is made to end
                        // where its next leg ends. finalEndWpt, captured earlier, keeps the old
                        // end.
                        finalLeg.EndWpt = finalLeg.NextLeg.EndWpt;

                    }

                    // +1 for a left turn (or any value other than Right), -1 for a right turn;
                    // this sets which way the bank rotates the ray.
                    int turnDirectionIntValue = 1;
                    if( turnDirection == TurnDirection.Right ) {

                        turnDirectionIntValue = -1;

                    }

                    // The ray bearing from TURN is the TF-to-TURN bearing rotated by the bank. For
                    // example, 090 with a 25 degree bank gives 115 for a left turn and 065 for a
                    // right turn.
                    double finalTurnBput =
                        Geo.NormalizeBearing(
                            finalTurnWpt.Position.BearingToTrue( turnFixWpt.Position )
                            + bankAngleOverride * turnDirectionIntValue );

                    // This is where that ray, cast from TURN, crosses the final leg segment; it is
                    // null when the ray misses.
                    GeoPoint turnEndPos =
                        NavMath.SegmentIntersectionWithInfiniteDirectional(
                            finalLeg.StartPos,
                            finalLeg.EndPos,
                            turnFixWpt.Position,
                            finalTurnBput );

                    // A miss is tolerated only when the leg is at least VectorLegDistance long; a
                    // shorter leg ends the search with null.
                    if( turnEndPos == null ) {

                        if( finalLeg.TrackDistance
                            < CurrentAcftProfile.VectorLegDistance ) {

                            return
                                null;

                        }

                    }

                    FPLeg t0 = finalLeg;
                    double previousDistance =
                        turnEndPos == null
                        ? 0
                        : finalApproachWptPos.DistanceTo( turnEndPos );

                    // Steps the bank up 5 degrees per pass, capped below 90, while there is still
                    // no hit and previousDistance exceeds MaxEspDistNm.
                    while( previousDistance > MaxEspDistNm
                        && bankAngleOverride < 90
                        && turnEndPos == null ) {

                        bankAngleOverride += 5;
                        finalTurnBput =
                            Geo.NormalizeBearing(
                                finalTurnWpt.Position.BearingToTrue( turnFixWpt.Position )
                                + bankAngleOverride * turnDirectionIntValue );

                        turnEndPos = NavMath.SegmentIntersectionWithInfiniteDirectional(
                            t0.StartPos, t0.EndPos, turnFixWpt.Position,
                            Geo.NormalizeBearing( finalTurnBput ) );

                        previousDistance =
                            finalApproachWptPos.DistanceTo( turnEndPos );

                    }

                    // With a hit, the bank is raised in 5 degree steps until the join point's
                    // distance from the IF is within MaxEspDistNm, the bank reaches 90, or the ray
                    // no longer crosses the leg.
                    if( turnEndPos != null ) {

                        previousDistance = finalApproachWptPos.DistanceTo( turnEndPos );

                        // This works on a new GeoPoint built from GMapPos, so turnEndPos keeps the
                        // first hit.
                        GeoPoint turnEndPos0 =
                            new GeoPoint( turnEndPos.GMapPos );

                        while( previousDistance > MaxEspDistNm
                            && bankAngleOverride < 90
                            && turnEndPos0 != null ) {

                            bankAngleOverride += 5;

                            finalTurnBput =
                                Geo.NormalizeBearing(
                                    finalTurnWpt.Position.BearingToTrue(
                                        turnFixWpt.Position )
                                    + bankAngleOverride * turnDirectionIntValue );

                            turnEndPos0 =
                                NavMath.SegmentIntersectionWithInfiniteDirectional(
                                    finalLeg.StartPos,
                                    finalLeg.EndPos,
                                    turnFixWpt.Position,
                                    Geo.NormalizeBearing( finalTurnBput ) );

                            // A miss keeps the last distance, so the loop ends on the null check.
                            previousDistance =
                                turnEndPos0 == null
                                ? previousDistance
                                : finalApproachWptPos.DistanceTo( turnEndPos0 );

                        }

                        // If the last step missed, the bank backs off 5 degrees to the last angle
                        // that hit, and the point is recomputed. Example: hits at 25 and 30 and a
                        // miss at 35 mean the result uses 30.
                        if( turnEndPos0 == null ) {

                            bankAngleOverride -= 5;

                            finalTurnBput =
                                Geo.NormalizeBearing(
                                    finalTurnWpt.Position.BearingToTrue(
                                        turnFixWpt.Position )
                                    + bankAngleOverride * turnDirectionIntValue );

                            turnEndPos0 =
                                NavMath.SegmentIntersectionWithInfiniteDirectional(
                                    finalLeg.StartPos,
                                    finalLeg.EndPos,
                                    turnFixWpt.Position,
                                    Geo.NormalizeBearing( finalTurnBput ) );

                        }

                        // A success returns here without touching VectorWptPattern. Otherwise
                        // control falls through to the TF or IF reference below, with
                        // bankAngleOverride left at its raised value.
                        if( turnEndPos0 != null ) {

                            return
                                new Wpt {
                                    Identifier = P2ACSEnums.Vector,
                                    Position = turnEndPos0,
                                    Track = finalLeg.TrackMagnetic
                                };

                        }

                    }

                }

                // Reached when the bank search did not return: TF becomes the reference, otherwise
                // the IF.
                if( finalTurnWpt != null ) {

                    refGeoPointFrom = finalTurnWpt.Position;

                }
                else {

                    refGeoPointFrom = finalApproachWptPos;

                }

            }
            else {

                refGeoPointFrom = finalApproachWptPos;

            }

            // This is the bearing from the caller's point to the chosen reference. Its reciprocal
            // is the base of the point-of-Luna ray, and the scan's angle tests measure against it.
            refGeoBearing = refGeoPoint.BearingToTrue( refGeoPointFrom );

        }
        else {

            // Without refGeoPoint, both ends of this bearing are the IF position.
            refGeoPointFrom = finalApproachWptPos;
            refGeoBearing = finalApproachWptPos.BearingToTrue( refGeoPointFrom );

        }

        // This is the accepted band of distance from the reference; a visual approach uses a
        // quarter of each bound.
        double thresholdDistance = MinEspDistNm;
        double extendThresholdDistance = MaxEspDistNm;
        if( approach.Type == ApproachType.Visual ) {

            thresholdDistance *= 0.25;
            extendThresholdDistance *= 0.25;

        }

        GeoPoint computedWpt = null;

        // Casts a ray from the reference along the reciprocal of refGeoBearing, offset by the bank
        // on the side given by insideLastFinalDir, and intersects it with finalLeg. Example:
        // refGeoBearing 270, bank 20 and side +1 give 270 + 180 - 20, normalized to 070.
        GeoPoint pointOfLuna =
            NavMath.SegmentIntersectionWithInfiniteDirectional(
                finalLeg, refGeoPointFrom,
                NavMath.Normalize360(
                    refGeoBearing + 180
                        - insideLastFinalDir * bankAngleOverride ) );

        if( pointOfLuna != null ) {

            // The hit is ignored when it is within 1.0 of the approach's last named waypoint; it
            // must also lie closer to the reference than extendThresholdDistance.
            if( pointOfLuna.DistanceTo(
                    approach.NamedWpts.Last().Position ) > 1.0 ) {

                // CROSS DISTANCE FROM REFGEO < MIN_LUNA_GEO_SIZE
                if( pointOfLuna.DistanceTo( refGeoPointFrom )
                    < extendThresholdDistance ) {

                    FPLeg lunaLeg = finalLeg;

                    GeoPoint finalDestPoint;
                    // The point that must stand off the leg depends on the anchor: TURN for
                    // TurnToBase, TF for TurnToFinal, FINAL otherwise. A missing waypoint makes it
                    // null and skips this shortcut.
                    switch( anchortype ) {

                        case ESPAnchorType.TurnToBase:

                            finalDestPoint = turnFixWpt?.Position;

                            break;

                        case ESPAnchorType.TurnToFinal:

                            finalDestPoint = finalTurnWpt?.Position;

                            break;

                        default:

                            finalDestPoint = finalFixWpt?.Position;

                            break;

                    }

                    // The point must lie more than thresholdDistance off finalLeg by cross-track
                    // distance. That value is signed (its sign is used above), so a point on the
                    // negative side never passes.
                    if( finalDestPoint != null
                        && NavMath.CrossTrackDistanceNm(
                        lunaLeg, finalDestPoint ) > thresholdDistance ) {

                        Wpt t1 = new Wpt();
                        t1.Identifier = P2ACSEnums.Vector;
                        t1.Position = pointOfLuna;
                        t1.Track = finalLeg.TrackMagnetic;

                        // Remove FINAL wpt, but only in FINAL & EXTFINAL
                        // In INITIAL it's needed for the distances graph
                        if( anchortype == ESPAnchorType.TurnToFinal
                            || anchortype == ESPAnchorType.ExtFinal ) {

                            VectorWptPattern.RemoveAll(
                                x => x.Identifier == P2ACSEnums.Final );

                        }

                        // On this path, TurnToFinal and ExtFinal strip FINAL entries from the
                        // shared pattern, and ExtFinal also strips every Vector entry; TurnToBase
                        // and other anchors leave the list as it is.
                        if( anchortype == ESPAnchorType.ExtFinal ) {

                            int removeVectors =
                                VectorWptPattern.RemoveAll(
                                    x => x.Identifier == P2ACSEnums.Vector );

                        }

                        return
                            t1;

                    }

                }

            }

        }

        // In the fallback scan, a leg of 0.1 or less returns null, which also keeps the divisions
        // below away from zero.
        double legDistanceNM = finalWpt.Position.DistanceTo( finalEndWpt.Position );

        if( legDistanceNM <= 0.1 ) {

            return
                null;

        }

        // alfa is the largest absolute intercept angle the scan accepts between a candidate's
        // bearing and refGeoBearing.
        double alfa = IsNeededStepDown( anchortype, approach.Type );

        // Scan for centerLeg
        double startLegDelta = finalWpt.Position.DistanceTo( refGeoPoint ?? refGeoPointFrom ) / legDistanceNM;

        // startLegDelta is the reference's distance from the leg start divided by the leg length,
        // so a reference 4 away on a 10 leg gives 0.4. It is clamped into 0..1 so the scan starts
        // on the leg.
        if( startLegDelta < 0 ) {

            startLegDelta = 0;

        }

        if( startLegDelta > 1 ) {

            startLegDelta = 1;

        }

        // i is a distance stepped by 1 from thresholdDistance to extendThresholdDistance. Each
        // step tries a point i back toward the leg start, then one i forward toward the leg end,
        // and the first accepted candidate is returned.
        for( double i = thresholdDistance; i <= extendThresholdDistance; i++ ) {

            // Example: startLegDelta 0.4, i 3 and a leg of 10 give 0.1, a point 1 from the leg
            // start. A negative value is off the leg, and control skips to the forward candidate.
            double scanFromCenter = startLegDelta - i / legDistanceNM;

            if( scanFromCenter >= 0 ) {

                computedWpt =
                    LegHelper.InterpolateAlongLeg(
                        finalWpt.Position, finalEndWpt.Position, scanFromCenter );

                if( anchortype == ESPAnchorType.TurnToBase ) {

                    // For TurnToBase, a pattern point whose identifier contains TB is tried first:
                    // a line through it along the runway reciprocal is intersected with finalLeg.
                    Wpt stepLoopTarget =
                        VectorWptPattern.Find( x => x.Identifier.Contains( "TB" ) );

                    if( stepLoopTarget != null ) {

                        GeoPoint stablePos = stepLoopTarget.Position;

                        GeoPoint seeIfIsPointOfLuna =
                            NavMath.InfiniteLineIntersectsSegment(
                                stablePos,
                                runwayMagneticNormalized,
                                finalLeg.StartPos,
                                finalLeg.EndPos );

                        if( seeIfIsPointOfLuna != null ) {

                            // The intersection replaces the interpolated point even when the
                            // distance test below fails, so the checks that follow then apply to
                            // it.
                            computedWpt = seeIfIsPointOfLuna;

                            double distFromFap =
                                computedWpt.DistanceTo( stablePos );

                            // The point is returned at once if its distance from the TB point lies
                            // in the band.
                            if( thresholdDistance <= distFromFap
                                && distFromFap <= extendThresholdDistance ) {

                                return new Wpt {
                                    Identifier = P2ACSEnums.Vector,
                                    Position = computedWpt,
                                    Track = finalLeg.TrackMagnetic
                                };

                            }

                        }

                    }

                }

                double distFapLunaStart =
                    computedWpt.DistanceTo( refGeoPointFrom );

                double distInterceptRwyTargetBearingInitial =
                    Geo.NormalizeInterceptAngle(
                        computedWpt.BearingToTrue( refGeoPointFrom ) - refGeoBearing );

                // The backward candidate is kept only if its distance to the reference lies in the
                // band and its intercept angle against refGeoBearing is within alfa.
                bool isValidDistFapLunaStart =
                    ( thresholdDistance <= distFapLunaStart
                        && distFapLunaStart <= extendThresholdDistance );

                // This continue also skips the forward candidate for the same i, as does the one
                // below.
                if( !isValidDistFapLunaStart ) {

                    continue;

                }

                double distanceInterceptRwyTargetBearingClampInitial =
                    Math.Abs( distInterceptRwyTargetBearingInitial );

                if( distanceInterceptRwyTargetBearingClampInitial
                    > alfa ) {

                    continue;

                }

                // A point too close to the leg end is pulled back to exactly VectorLegDistance
                // from the end, along the reciprocal of the leg's true track.
                if( computedWpt.DistanceTo( finalEndWpt.Position )
                    < CurrentAcftProfile.VectorLegDistance ) {

                    computedWpt =
                        Geo.GetLatLonOfRadialDistanceNM(
                            finalEndWpt.Position,
                            ( finalLeg.TrackTrue + 180 ) % 360,
                            CurrentAcftProfile.VectorLegDistance );

                }
                else if(
                    distanceInterceptRwyTargetBearingClampInitial
                    < IsNormalApproach( approach.Type )
                    && turnFixWpt != null ) {

                    double finalLegTurnFixPos =
                        turnFixWpt != null
                        ? finalTurnWpt.Position.BearingToTrue(
                            turnFixWpt.Position )
                        : 0;

                    // Otherwise, with an intercept below IsNormalApproach and a TURN point, the
                    // result becomes the crossing of the radial back from the leg end with a
                    // radial from the reference along the TF-to-TURN bearing.
                    computedWpt =
                        Geo.GetIntersectionOfRadialsDeg(
                            finalEndWpt.Position,
                            NavMath.Normalize360( finalLeg.TrackTrue + 180 ),
                            refGeoPointFrom,
                            finalLegTurnFixPos );

                }

                // A failed radial intersection leaves computedWpt null, so control falls through
                // to the forward candidate instead of returning.
                if( computedWpt != null ) {

                    Wpt singleResultWpt = new Wpt {
                        Identifier = P2ACSEnums.Vector,
                        Position = computedWpt,
                        Track = finalLeg.TrackMagnetic
                    };

                    // Every existing Vector entry is removed from the shared pattern before
                    // returning; the forward path below does not do this.
                    int removeVectors =
                        VectorWptPattern.RemoveAll(
                            x => x.Identifier == P2ACSEnums.Vector );

                    return
                        singleResultWpt;

                }

            }

            // The forward candidate lies i further toward the leg end and is kept only while it is
            // still on the leg (fraction at most 1).
            double scanToCenter = startLegDelta + i / legDistanceNM;

            if( scanToCenter <= 1.0 ) {

                computedWpt =
                    LegHelper.InterpolateAlongLeg(
                        finalWpt.Position,
                        finalEndWpt.Position,
                        scanToCenter );

                // For TurnToBase, a candidate is skipped when its bearing to the pattern point
                // containing FINAL differs from the runway reciprocal by more than
                // maxInterceptAngle.
                if( anchortype == ESPAnchorType.TurnToBase ) {

                    Wpt tempLoopFinal =
                        VectorWptPattern.Find( x => x.Identifier.Contains( "FINAL" ) );

                    if( tempLoopFinal != null ) {

                        double tracknixinbounds =
                            Geo.NormalizeInterceptAngle(
                                computedWpt.BearingToTrue(
                                    tempLoopFinal.Position ) - runwayMagneticNormalized );

                        if( Math.Abs( tracknixinbounds ) > maxInterceptAngle ) {

                            continue;

                        }

                    }

                }

                double distFapLunaEnd =
                    computedWpt.DistanceTo( refGeoPointFrom );

                // Unlike the backward test, this angle uses the bearing to the IF rather than to
                // refGeoPointFrom.
                double distInterceptRwyTargetBearingEnd =
                    Geo.NormalizeInterceptAngle(
                        computedWpt.BearingToTrue( finalApproachWptPos ) - refGeoBearing );

                bool isValidDistFapLunaEnd =
                    ( thresholdDistance <= distFapLunaEnd
                        && distFapLunaEnd <= extendThresholdDistance );

                if( isValidDistFapLunaEnd ) {

                    double distAll =
                        Math.Abs( distInterceptRwyTargetBearingEnd );

                    if( distAll <= alfa ) {

                        // Only this path sets MagVar, taken from the flight plan's destination
                        // airport.
                        Wpt singleResultWpt = new Wpt {
                            Identifier = P2ACSEnums.Vector,
                            Position = computedWpt,
                            MagVar = fltplan.DestinationAirport.MagVariation,
                            Track = finalLeg.TrackMagnetic
                        };

                        return
                            singleResultWpt;

                    }
                }

            }

        }

        // Reached when no stage produced an acceptable point.
        return
            null;

    }

    #endregion

    }

}
