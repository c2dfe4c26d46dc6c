/*
 * Finds anchor fixes for an estimated-position vector pattern and keeps the static
 * VectorWptPattern list consistent with the fix that is chosen. FindAnchorFixWpt picks the active
 * leg, then either builds a "VectorStart" fix back from the missed-approach fix or walks the
 * display legs from last to first, calling FindAnchorFixWptOnLeg on each. FindAnchorFixWptOnLeg
 * tries the IAF, WAF and FAF anchor types through FindEspFix, then prunes VectorWptPattern by
 * which side of the leg its entries lie on, retrying FindEspFix when the pattern no longer fits.
 * The two FindEstPos helpers scan display legs forward, or route legs backward, for the first leg
 * where CreateFinalVectorWpt yields a waypoint.
 */
using System;
using System.Linq;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.DataModel;
namespace A
{
    static partial class EspStrategies
    {
        public static P2ADataLinq.Data.Wpt FindAnchorFixWptOnLeg(P2ADataLinq.Data.FPLeg leg, P2ADataLinq.Data.GeoPoint iafPoint,
    P2ADataLinq.Data.GeoPoint fafPoint, P2ADataLinq.Data.GeoPoint wafPoint, P2ADataLinq.Data.FltPlan.ESPContext espContext,
    bool isStartPoint = false)
        {
            // A missing leg, anchor point, context or approach yields null before VectorWptPattern
            // is touched.
            if (leg == null || iafPoint == null || fafPoint == null ||
                wafPoint == null || espContext == null || espContext.Approach == null)
            {
                return null;
            }
            if (isStartPoint)
            {
                // Only a start-point request with StartAtAcft set short-cuts to the aircraft
                // position; any other start-point request still goes through the anchor search
                // below.
                if (espContext.StartAtAcft)
                {
                    return
                        new P2ADataLinq.Data.Wpt("START_POINT", espContext.UserAcft.Position,
                            P2ADataLinq.P2AEnums.WptType.Waypoint, "");
                }
            }
            // The array sets the try order and count: index 0 is IAF, 1 is WAF, 2 is FAF, matching
            // the anchorType chosen from k.
            P2ADataLinq.Data.GeoPoint[] anchorPoints = new P2ADataLinq.Data.GeoPoint[] { iafPoint, wafPoint, fafPoint };
            for (int k = 0; k < anchorPoints.Length; k++)
            {
                P2ADataLinq.P2AEnums.ESPAnchorType anchorType = (k == 0 ? ESPAnchorType.IAF : (k == 1 ? ESPAnchorType.WAF : ESPAnchorType.FAF));
                P2ADataLinq.Data.Wpt ewp = null;
                double latSpace = 10;
                ewp = FindEspFix(espContext, anchorType, leg, latSpace, VectorWptPattern, 5);

                // For a normal request the first anchor type that yields a fix ends the loop, so
                // later anchor types are never tried once pruning starts.
                if (ewp != null && !isStartPoint)
                {
                    //Calculates the turn direction in Estimated Position to base and discard the POSs on the wrong turn
                    if (P2ADataLinq.Data.NavMath.SideOfLeg(leg, VectorWptPattern.Where(wpt => wpt.Type == WptType.Waypoint).FirstOrDefault().Position) !=
                    P2ADataLinq.Data.NavMath.SideOfLeg(leg, VectorWptPattern.Where(wpt => wpt.Type == WptType.Turnpoint).FirstOrDefault().Position))
                    {
                        // If the fix-to-turnpoint bearing turns more than 60° away from the leg's
                        // true track, candidate-route and anchor entries are dropped; a smaller
                        // turn instead retries the search as TurnToBase.
                        if (P2ADataLinq.Data.Geo.TurnToBearingDegrees(leg.TrackTrue, ewp.Position.BearingToTrue((VectorWptPattern.Where(wpt =>
                        wpt.Type == WptType.Turnpoint)).FirstOrDefault().Position)) > 60)
                        {
                            VectorWptPattern.RemoveAll(wpt => wpt.RouteSide == LegRouteSide.CandidateRte);
                            VectorWptPattern.RemoveAll(wpt => wpt.Type == WptType.Anchor);
                        }
                        else
                        {
                            ewp = FindEspFix(espContext, ESPAnchorType.TurnToBase, leg, latSpace,
                                                VectorWptPattern, 5);
                        }
                    }
                    else if (P2ADataLinq.Data.NavMath.SideOfLeg(leg, VectorWptPattern.Where(wpt => wpt.Type == WptType.Anchor).FirstOrDefault().Position) !=
                             P2ADataLinq.Data.NavMath.SideOfLeg(leg, VectorWptPattern.Where(wpt => wpt.Type == WptType.Candidate).FirstOrDefault().Position))
                    {
                        VectorWptPattern.RemoveAll(wpt => wpt.RouteSide == LegRouteSide.CandidateRte);
                        // VectorWptPattern[1] is read after the candidate-route entries were
                        // removed; with VectorLegDistanceNm = 12 the waypoint entries go when the
                        // fix is under 4 nm from it.
                        if (ewp.Position.DistanceTo(VectorWptPattern[1].Position) < (espContext.VectorLegDistanceNm / 3))
                        {
                            VectorWptPattern.RemoveAll(wpt => wpt.Type == WptType.Waypoint);
                        }
                    }
                    else
                    {
                        ewp = FindEspFix(espContext, ESPAnchorType.TurnToBase, leg, latSpace,
                                                VectorWptPattern, 5);
                    }

                    // Pruning can leave a short pattern: exactly 2 entries retries as WAF, 0 or 1
                    // as IAF. That result replaces ewp even when it is null.
                    if (VectorWptPattern.Count < 3)
                    {
                        ewp = FindEspFix(espContext, VectorWptPattern.Count == 2 ?
                        ESPAnchorType.WAF : ESPAnchorType.IAF, leg, latSpace, VectorWptPattern, 5);

                    }
                    return ewp;
                }
                // Start-point requests reach here without any pruning, so the fix is returned as
                // FindEspFix gave it.
                if (ewp != null)
                {
                    return ewp;
                }
            }
            return null;
        }


        public static P2ADataLinq.Data.Wpt FindAnchorFixWpt(P2ADataLinq.Data.GeoPoint iafPoint, P2ADataLinq.Data.GeoPoint fafPoint,
       P2ADataLinq.Data.GeoPoint wafPoint, P2ADataLinq.Data.FltPlan.ESPContext espContext, bool isStartPoint = false)
        {
            P2ADataLinq.Data.Wpt anchorFixWpt = null;

            if (iafPoint == null || fafPoint == null || wafPoint == null ||
    espContext == null)
            { return null; }
            Approach approachContext = espContext.Approach;
            if (approachContext == null)
            {
                return null;
            }
            // The direct leg is used only when UseDirectLeg allows it; otherwise the plan's last
            // leg is used. This choice also shifts startIndex below.
            bool providedDirectTo = UseDirectLeg(espContext, espContext.FltPlan.acftProfile);
            P2ADataLinq.Data.FPLeg leg = providedDirectTo ? espContext.DirectLeg : espContext.LastLeg;
            // Whenever this check passes the method returns from inside the branch, so the
            // display-leg search below is skipped even if no missed-approach fix is found.
            if (cabb901527e2881b7df5ac5fa5bcb9f91(leg, approachContext))
            {
                P2ADataLinq.Data.Wpt missedApproachWpt;
                missedApproachWpt = null;

                if (espContext.FPDisplayLegs != null)
                {
                    if (espContext.FPDisplayLegs.Count > 0)
                    {
                        // From the display legs the last missed-approach leg's fix is taken. The
                        // route-leg fallback below takes the first one instead.
                        missedApproachWpt = espContext.FPDisplayLegs.Where(x => x.BaseSegment == BaseInstructionSegment.MissedApproachSegment).Select(x => x.To_Wpt)
            .LastOrDefault();
                    }
                }
                if (missedApproachWpt == null)
                {
                    if (espContext.FPRteLegs != null)
                    {
                        if (espContext.FPRteLegs.Count > 0)
                        {
                            missedApproachWpt = espContext.FPRteLegs.Where(x => x.BaseSegment == BaseInstructionSegment.MissedApproachSegment).Select(x => x.To_Wpt)
                 .FirstOrDefault();
                        }
                    }
                }
                if (missedApproachWpt != null)
                {
                    //Add a new fix half a vector leg length back from the missed approach fix
                    P2ADataLinq.Data.GeoPoint vectorStartPos = P2ADataLinq.Data.Geo.GetLatLonOfRadialDistanceNM(missedApproachWpt.Position, P2ADataLinq.Data.Geo.NormalizeBearing(missedApproachWpt.TrackTrue + 180), 
                    espContext.VectorLegDistanceNm / 2);

                    // The position comes from the fix's true track, but Track is copied from the
                    // chosen leg's magnetic track. For example, VectorLegDistanceNm 10 and a fix
                    // track of 090 put the point 5 nm out on bearing 270.
                    return
                        new P2ADataLinq.Data.Wpt()
                        {
                            Identifier = "VectorStart",
                            Position = vectorStartPos,
                            OwnerType = P2ADataLinq.P2AEnums.WptOwnerType.Vector,
                            Track = leg.TrackMagnetic
                        };

                }
                return null;
            }
            else
            {
                // Without a direct-to, the last display leg is skipped and the search starts one
                // leg earlier. With a single display leg this makes startIndex negative, and the method
                // returns null.
                int startIndex = espContext.FPDisplayLegs == null ? -1 : espContext.FPDisplayLegs.Count - 1;
                if (!providedDirectTo)
                { startIndex -= 1; }

                // When FPDisplayLegs is null, startIndex is already negative, so the short-circuit
                // stops before Count is read.
                if (startIndex < 0 || espContext.FPDisplayLegs.Count == 0)
                { return null; }

                // The walk runs from the newest leg back to the first, and the first leg yielding
                // a fix wins.
                for (int j = startIndex; j > -1; j--)
                {
                    P2ADataLinq.Data.FPLeg displayLeg = espContext.FPDisplayLegs[j];
                    if (displayLeg == null)
                    {
                        continue;
                    }
                    anchorFixWpt = FindAnchorFixWptOnLeg(displayLeg, iafPoint, fafPoint, wafPoint,
                    espContext, isStartPoint);
                    if (anchorFixWpt != null)
                    {
                        return anchorFixWpt;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// This method assumes fltPlan and espContext are non-null and uses fltPlan.ActiveApproach
        /// rather than espContext.Approach.
        /// </summary>
        static P2ADataLinq.Data.Wpt FindEstPosInDisplayLegs(P2ADataLinq.Data.FltPlan.FltPlan fltPlan,
                                    P2ADataLinq.Data.GeoPoint position,
                                    P2ADataLinq.P2AEnums.ESPAnchorType anchorType,
                                    P2ADataLinq.Data.FltPlan.ESPContext espContext)
        {
            P2ADataLinq.DataModel.Approach approach = fltPlan.ActiveApproach;
            if (approach == null)
            {
                return null;
            }

            if (espContext.FPDisplayLegs == null || espContext.FPDisplayLegs.Count == 0)
            { return null; }

            // Display legs are scanned from first to last, the opposite direction to the route-leg
            // search.
            foreach (P2ADataLinq.Data.FPLeg  displayLeg in espContext.FPDisplayLegs)
            {
                if (displayLeg == null)
                {
                    continue;
                }
                // The trailing 0 is passed unchanged to every CreateFinalVectorWpt call in both
                // helpers.
                P2ADataLinq.Data.Wpt estPosWpt = CreateFinalVectorWpt(fltPlan,
                displayLeg, approach, position, anchorType, 0);
                if (estPosWpt != null)
                {
                    return estPosWpt;
                }
            }
            return null;
        }

        static P2ADataLinq.Data.Wpt FindEstPosInRouteLegs(P2ADataLinq.Data.FltPlan.FltPlan fltPlan,
                                    P2ADataLinq.Data.GeoPoint position,
                                    P2ADataLinq.P2AEnums.ESPAnchorType anchorType,
                                    P2ADataLinq.Data.FltPlan.ESPContext espContext)
        {
            P2ADataLinq.DataModel.Approach approach = fltPlan.ActiveApproach;
            if (approach == null)
            {
                return null;
            }
            // A null or empty route-leg list returns null before lastIndex could become -1.
            if (espContext.FPRteLegs == null || espContext.FPRteLegs.Count == 0)
            { return null; }
            int lastIndex = espContext.FPRteLegs.Count - 1;
            // Route legs are scanned from last to first, so the leg nearest the end of the route
            // that yields a waypoint is returned.
            for (int i = lastIndex; i > -1; i--)
            {
                P2ADataLinq.Data.FPLeg routeLeg = espContext.FPRteLegs[i];
                if (routeLeg == null)
                {
                    continue;
                }
                P2ADataLinq.Data.Wpt estPosWpt = CreateFinalVectorWpt(fltPlan,
                    routeLeg, approach, position, anchorType, 0);
                if (estPosWpt != null)
                {
                    return estPosWpt;
                }
            }
            return null;
        }
    }
}
