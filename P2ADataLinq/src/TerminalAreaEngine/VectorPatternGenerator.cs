using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;

namespace TerminalAreaEngine
{
    /// <summary>
    /// Defines the geometric pattern of the pre existent transition or FAF for vectoring
    /// the traffic to final approach.
    /// </summary>
    public sealed class VectorPattern
    {
        public bool UsePattern { get; set; }
        public double DownwindLengthNm { get; set; }
        public double BaseTurnDistanceFromThresholdNm { get; set; }
        public double InterceptDistanceOutsideFafNm { get; set; }
        public double InterceptAngleDegrees { get; set; }
        public string Notes { get; set; }
    }

    /// <summary>
    /// Generates geometric patterns for vectoring arrival traffic on final approach.
    /// </summary>
    public static class VectorPatternGenerator
    {
        /// <summary>
        /// Construct a rectangular (or straight-in) pattern shape that can be used to
        /// guide the final-approach placement. The pattern geometry is derived from the
        /// approach type, the altitude still to lose above the FAF and the aircraft profile.
        /// </summary>
        public static VectorPattern GeneratePattern(ArrivalContext ctx, VectorDecision decision)
        {
            var pattern = new VectorPattern();

            // Only a vectors-to-final decision with vectors warranted produces a pattern; a null
            // decision is treated as no pattern rather than an error.
            if (decision == null || !decision.VectorsWarranted || decision.Mode != P2AEnums.VectoringMode.VectorsToFinal)
            {
                pattern.UsePattern = false;
                pattern.Notes = "No vectoring pattern requested";
                return pattern;
            }
            else
            {
                pattern.UsePattern = true;

                // Extend downwind if we are high so that the aircraft can be placed
                // for the final approach course interception
                double altDiff = ctx.CurrentAltitudeFeet - ctx.RequiredAltitudeAtFafFeet;
                // Example: 4000 ft above the FAF with a cruise TAS of 200 gives 8 + 4 + 2 = 14 NM;
                // a TAS of exactly 120 or 180 gets no speed adjustment.
                double downwind = 8.0; // NM:: reasonable initial length
                if (altDiff > 0)
                    downwind += altDiff / 1000.0; // approx 1 NM per 1000 ft extra

                // Slow airplane patterns tighten up; faster ones need more room
                if (ctx.AcftProfile != null)
                {
                    if (ctx.AcftProfile.CruiseTAS > 180)
                        downwind += 2.0;
                    else if (ctx.AcftProfile.CruiseTAS < 120)
                        downwind -= 1.0;
                }

                // sanity bounds
                if (downwind < 6.0) downwind = 6.0;
                // The 6 to 15 NM bounds are applied after the speed adjustment, so a slow aircraft
                // at or below the FAF altitude gets 8 - 1 = 7 NM and never drops below 6.
                if (downwind > 15.0) downwind = 15.0;

                pattern.DownwindLengthNm = downwind;
				pattern.BaseTurnDistanceFromThresholdNm = 6.0;
				// Values already suggested in the decision take precedence; the approach-type
				// helpers are used only when the decision leaves them null.
				pattern.InterceptDistanceOutsideFafNm =
					decision.SuggestedMinimumInterceptDistanceOutsideFafNm
					?? ApproachTypeHelpers.SuggestMinInterceptDistanceOutsideFaf(ctx.ApproachType);
				pattern.InterceptAngleDegrees =
					decision.SuggestedInterceptAngleDegrees
					?? ApproachTypeHelpers.SuggestInterceptAngle(ctx.ApproachType);
				pattern.Notes = "Pattern constructed from ctx.ApproachType and aircraft profile";
				return pattern;
            }
            
        }
    }
}
