/*
 * Three data-only classes describe a flight plan and its departure and arrival procedures as
 * settable properties, with no logic, validation or links between them. Each has a public
 * parameterless constructor, so callers can create an empty instance and fill its properties one
 * by one, in any order. The full plan names its procedures by string, while the SID and STAR
 * classes also carry integer ids for each segment and a list of active waypoints.
 */
using System.Collections.Generic;

namespace P2ADataLinq.Data
{
    public class SerializedFltPlan
    {
        public SerializedFltPlan() { }
        public string Name { get; set; }
        public string Identifier { get; set; }
        public string Description { get; set; }
        public P2AEnums.FltPlanType Type { get; set; }
        public string DepICAO { get; set; }
        public string DepRwyName { get; set; }
        public string UserSelDepRwyName { get; set; }
        public GeoPoint DepPos { get; set; }
        public string DestICAO { get; set; }
        public GeoPoint DestPos { get; set; }
        public string DestRwyName { get; set; }
        public string UserSelArrRwyName { get; set; }

        public string SIDName { get; set; }
        public string SIDRwyTransName { get; set; }
        public string SIDTransName { get; set; }
        
        /// <summary>
        /// The list has no initializer, so it stays null until assigned, and readers must handle
        /// null as well as empty.
        /// </summary>
        public List<Wpt> RouteWpts { get; set; }
        public string STARName { get; set; }
        public string STAREnrouteTransName { get; set; }
        public string STARRwyTransName { get; set; }
        public string ApproachName { get; set; }
        public string ApproachTransName { get; set; }
        public GeoPoint ApproachStartPosition { get; set; }
       
        /// <summary>
        /// Unset numeric fields read as zero, the default for int and double.
        /// </summary>
        public int CruiseAlt { get; set; }
        public int PlanGS { get; set; }
        public double PlanDist { get; set; }
        public double TODDist { get; set; }
        public string AcftProfileName { get; set; }
    }

    public class SerializedSIDPlan
    {
        public SerializedSIDPlan() { }
        public string AirportIdentifier { get; set; }
        public string Name { get; set; }
        public string RunwayName { get; set; }
        public string EnrouteTransitionName { get; set; }

        /// <summary>
        /// An id that was never set reads as 0, and the same holds for the other two ids.
        /// </summary>
        public int RunwayTransitionSIDId { get; set; }
        public int CommonRouteSIDId { get; set; }
        public int EnrouteTransitionSIDId { get; set; }
        public List<FPWpt> ActiveWaypoints { get; set; }
    }

    public class SerializedSTARPlan
    {
        public SerializedSTARPlan() { }
        public string AirportIdentifier { get; set; }
        public string Name { get; set; }
        public string RunwayName { get; set; }
        public string EnrouteTransitionName { get; set; }

        public int RunwayTransitionSTARId { get; set; }
        public int CommonRouteSTARId { get; set; }
        public int EnrouteTransitionSTARId { get; set; }
        /// <summary>
        /// Like the SID waypoint list, this list is null until set.
        /// </summary>
        public List<FPWpt> ActiveWaypoints { get; set; }
    }
}
