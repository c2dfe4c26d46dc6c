/*
 * Maps rows of the Runways table through LinqToDB. It rates a runway against the primary
 * aircraft's estimated takeoff and landing runs, and reports which flight rules the runway
 * supports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    [Table("Runways")]
    public partial class Runway
    {
        [Column("id")][PrimaryKey]
        public int Id { get; set; }
        public ApproachList TaxiwayApproaches { get; private set; }
        public IList<Approach> Approaches { get; set; }
        
        public RunwayFeasibility Feasibility()
        {
            double takeoff_roll = Global.SimConnect.EstimateTakeoffRunRequired();
            double landing_roll = Global.SimConnect.EstimateLandingRunRequired();
            // The combined rolls are compared against Length, with a null Length treated as 99999.
            // For example, a takeoff of 2500 plus a landing of 3000 against a Length of 6000 gives
            // Ideal. Viable adds 20 seconds each of deceleration and acceleration to Length.
            // Challenging doubles Length and halves only the acceleration term.
            if ((takeoff_roll + landing_roll) < (Length ?? 99999))
                return RunwayFeasibility.Ideal;
            if ((takeoff_roll + landing_roll) < ((Length ?? 99999) + Sim.PrimaryAircraft.PlaneDecelPerSecond * 20 + Sim.PrimaryAircraft.PlaneAccelPerSec * 20))
                return RunwayFeasibility.Viable;
            return takeoff_roll + landing_roll < ((Length ?? (2.0 / 3 * 99999)) * 2 + Sim.PrimaryAircraft.PlaneDecelPerSecond * 20 + Sim.PrimaryAircraft.PlaneAccelPerSec * 20 / 2) ? RunwayFeasibility.Challenging : RunwayFeasibility.Infeasible;
        }

        public FlightRules ValidRules
        {
            get
            {
                // IFR becomes available only when Global.CheckSpecialArrivalRunway accepts this
                // runway and it has an ILS, LPV or RNAVLPV approach; otherwise only VFR is
                // allowed.
                return (Global.CheckSpecialArrivalRunway(this.Parent, this.Name) && Approaches.Any(a => 
                    a.Type == ApproachType.ILS
                    || a.Type == ApproachType.LPV
                    || a.Type == ApproachType.RNAVLPV)) ? FlightRules.IFR | FlightRules.VFR : FlightRules.VFR;
            }
        }
    }
}
