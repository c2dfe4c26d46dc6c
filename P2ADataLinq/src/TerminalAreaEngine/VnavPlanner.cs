using P2ADataLinq;
using System;


namespace TerminalAreaEngine
{
    /// <summary>
    /// Represents the VNAV plan or profile in-hand by a given aircraft from a given position
    /// on its flight path, with which it is able to alter or recalculate the vnav path speeds
    /// to enter the approach's profile for final descent.
    /// </summary>
	public sealed class VnavPlan
	{
		public double RequiredFpaDeg { get; set; }
		public double RequiredDescentRateFpm { get; set; }
		public double TopOfDescentDistanceNm { get; set; }
		public bool IsComfortable { get; set; }
		public string Notes { get; set; }
	}

	/// <summary>
	/// ATC’s question remains a similar "is this aircraft on a sensible descent to 
	/// the FAF and intercept geometry?" This is independent from whatever CL handling
	/// the aircraft requires, and works to understand whether speed reduction and rate
	/// micro management is needed for it to reach FAF at comfortable vertical profile.
	/// </summary>
	public static class VnavPlanner
	{
        /// <summary>
        /// Calculates the VNAV vpath of a given aircraft on the approach in hand, based
        /// on the alt difference to a given waypoint of the approach, and the distance
        /// between the aircraft and the same waypoint.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
		public static VnavPlan ComputeVnavPlan(
			double currentAltitudeFeet,
			double targetAltitudeFeet,
			double distanceToTargetNm,
			AircraftProfile perf)
		{
			// A null profile is rejected even on the early-return path that would not read it.
			if (perf == null) throw new ArgumentNullException("perf");

			var plan = new VnavPlan();

			double dAlt = currentAltitudeFeet - targetAltitudeFeet;
			// A zero or negative distance is reported as comfortable with zero FPA, so an aircraft
			// past the target point never fails the comfort check here.
			if (dAlt <= 0 || distanceToTargetNm <= 0)
			{
				// Already at/below target, or no range: no meaningful FPA
				plan.RequiredFpaDeg = 0;
				plan.RequiredDescentRateFpm = 0;
				plan.TopOfDescentDistanceNm = 0;
				plan.IsComfortable = true;
				plan.Notes = "Already at or below target altitude";
				return plan;
			}

			// NM to feet
			double distFt = distanceToTargetNm * 6076.0;

			// Required FPA: atan(dAlt / dist)
			double fpaRad = Math.Atan2(dAlt, distFt);
			// Example: 3000 ft to lose over 10 NM gives atan(3000 / 60760), about 2.8 degrees.
			double fpaDeg = fpaRad * 180.0 / Math.PI;

			// Rough ground speed: use appr TAS as proxy
			double groundSpeedKts = perf.ApprTAS;

			// Required descent rate: vs = gs * tan(FPA)
			double requiredVs = Math.Tan(fpaRad) * groundSpeedKts * 101.27; // ft/min

			// Comfortable check: not exceeding aircraft’s max practical descent
			bool comfortable =
				   requiredVs <= perf.MaxDescentRate &&
				   requiredVs <= perf.DescentRate * 1.3 && // 30 % over nominal
				   fpaDeg <= 4.0; // no crazy steep ( > 4° ) for final descent

			// "Top of Descent" like distance back from V_target at nominal descent rate
			double tnmPerK = 3.0; double plus = 2.0; // ~3 NM per 1000 ft +2 NM buffer
			// Uses the same 3 NM per 1000 ft plus 2 NM rule as SuggestStartVectorDistance but
			// without its bounds; 3000 ft to lose gives 11 NM.
			double topOfDescentNm = (dAlt / 1000.0) * tnmPerK + plus;

			plan.RequiredFpaDeg = fpaDeg;
			plan.RequiredDescentRateFpm = requiredVs;
			plan.TopOfDescentDistanceNm = topOfDescentNm;
			plan.IsComfortable = comfortable;
			// The note is set the same way whether or not the plan is comfortable, so callers
			// should read IsComfortable rather than Notes.
			plan.Notes = "Descent profile within aircraft capability";

			return plan;
		}
	}

}
