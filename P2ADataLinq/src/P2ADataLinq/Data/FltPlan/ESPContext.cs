/*
 * Gathers a flight plan, aircraft, leg lists and approach geometry into one object of settable
 * properties with no logic, so code that shares it passes state only through what it assigns.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System.Collections.Generic;

namespace P2ADataLinq.Data.FltPlan
{
	public class ESPContext
	{
		public ESPContext()
		{

		}
		public FltPlan FltPlan { get; set; }
		public UserAcft UserAcft { get; set; }
		public bool StartAtAcft { get; set; } = false;
		public bool ForceVectors { get; set; } = false;
		public FPLeg DirectLeg { get; set; } = null;
		public FPLeg LastLeg { get; set; } = null;

		/// <summary>
		/// Both leg lists start null, so they must be assigned before use.
		/// </summary>
		public List<FPLeg> FPDisplayLegs { get; set; }
		public List<FPLeg> FPRteLegs { get; set; }
		
		public Approach Approach { get; set; }
		public double MagVar { get; set; }
		public ApprTransitionMode ApprTransitionMode { get; set; }
		public GeoPoint IFPos { get; set; }
		public GeoPoint FAF { get; set; }
		public GeoPoint RunwayEnd { get; set; }
		public double FinalCourseTrue { get; set; } = 0;
		public double ExtFinalDistanceNm { get; set; }
		public double VectorLegDistanceNm { get; set; }
	}
}
