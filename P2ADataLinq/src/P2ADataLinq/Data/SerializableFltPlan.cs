/*
 * Flat, XML-serializable snapshot of a flight plan: departure and destination codes, cruise and
 * descent values, planned totals, the active route waypoints and optional SID, STAR and approach
 * sub-plans. The XmlInclude attributes register the three sub-plan types with XmlSerializer, and
 * the public parameterless constructor lets it create instances.
 */
using P2ADataLinq.P2AEnums;

using System.Collections.Generic;
using System.Xml.Serialization;

namespace P2ADataLinq.Data
{
    [System.Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(SerializedSTARPlan))]
    [System.Xml.Serialization.XmlInclude(typeof(SerializedSIDPlan))]
    [System.Xml.Serialization.XmlInclude(typeof(SerializedAPPRPlan))]
    public class SerializableFltPlan
    {
        public SerializableFltPlan() { }

        public SerializedSIDPlan SerializedSIDPlan { get; set; }
        public SerializedSTARPlan SerializedSTARPlan { get; set; }
        public SerializedAPPRPlan SerializedAPPRPlan { get; set; }
        public string DepartureAirportICAOCode { get; set; }
        public string DestinationAirportICAOCode { get; set; }
        public int CruiseAltitude { get; set; }
        public int DescentRate { get; set; }
        public float TODDistance { get; set; }
        public List<FPWpt> ActiveRouteWpts { get; set; }
        /// <summary>
        /// Private, so XmlSerializer, which writes only public members, leaves this value out.
        /// </summary>
        private double PlanETESeconds { get; set; }
        public string AircraftCallSign { get; set; }
        public float PlanGS { get; set; }
        public float PlanDistance { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public FltPlanType Type { get; set; }
    }
}
