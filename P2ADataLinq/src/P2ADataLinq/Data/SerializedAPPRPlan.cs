/*
 * Holds one approach for serialization: its airport, name and type, runway, approach transition
 * and active waypoints, each as a plain get/set property over a private field. The public
 * parameterless constructor lets XmlSerializer create it when reading a plan.
 */
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;

namespace P2ADataLinq.Data
{
    public class SerializedAPPRPlan
    {
        string airportIdentifier_;
        string name_;
        ApproachType type_;
        string rwyName_;
        List<FPWpt> activeWpts_;
        string approachTransitionName_;
        public SerializedAPPRPlan() { }

        public string AirportIdentifier
        {
            get { return airportIdentifier_; }
            set { airportIdentifier_ = value; }
        }

        public string Name
        {
            get { return name_; }
            set { name_ = value; }
        }

        public ApproachType Type
        {
            get { return type_; }
            set { type_ = value; }
        }

        public string RunwayName
        {
            get { return rwyName_; }
            set { rwyName_ = value; }
        }

        /// <summary>
        /// XmlSerializer names the element after this property, so renaming it changes the stored
        /// format.
        /// </summary>
        public List<FPWpt> ActiveWayponts
        {
            get { return activeWpts_; }
            set { activeWpts_ = value; }
        }

        public string ApproachTransitionName
        {
            get { return approachTransitionName_; }
            set { approachTransitionName_ = value; }
        }
    }
}
