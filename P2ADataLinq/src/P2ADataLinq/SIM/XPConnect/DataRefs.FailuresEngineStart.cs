/*
 * Declares read-only static properties on the partial DataRefs class. Each property describes one
 * simulator failure value through four fields: its dataref path string, the unit "%", an empty
 * description and the shared DefaultFrequency. Every property is expression-bodied, so each read
 * builds a new DataRefElement instead of returning a cached one. Most entries come in families
 * that differ only by a trailing index in the path, 0 to 7 for most families and 0 to 5 for the
 * last. The properties share no state apart from DefaultFrequency, which each read takes from
 * elsewhere in the class, and they can be read in any order.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// Because the getter uses =&gt; with new, two reads of OperationFailuresRelEngLo6 give two
        /// distinct objects. Compare them by their DataRef string, not by reference. Changing a
        /// field on one returned element leaves the next read untouched. This path has no trailing
        /// index. The DataRef string, not the property name, is what identifies the value to
        /// anything that looks it up by path.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngLo6 => new DataRefElement { DataRef = "sim/operation/failures/rel_engn_lo", Units = "%", Description = "", Frequency = DefaultFrequency };
        /// <summary>
        /// Like the entry above, this path carries no index digit. It differs from the previous
        /// path only in "no" versus "lo". Code that matches on the DataRef field sees this exact
        /// string, whatever suffix the property name has.
        /// </summary>
        public static DataRefElement OperationFailuresRelEngLo7 => new DataRefElement { DataRef = "sim/operation/failures/rel_engn_no", Units = "%", Description = "", Frequency = DefaultFrequency };
        /// <summary>
        /// Start of an eight-entry family, indices 0 through 7, where the property suffix matches
        /// the path suffix one to one. For example, OperationFailuresRelAirres3 yields
        /// "sim/operation/failures/rel_airres3". Units is the literal "%" for every entry in this
        /// file, so any conversion that depends on the unit treats all of them alike.
        /// </summary>
        public static DataRefElement OperationFailuresRelAirres0 => new DataRefElement { DataRef = "sim/operation/failures/rel_airres0", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAirres1 => new DataRefElement { DataRef = "sim/operation/failures/rel_airres1", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAirres2 => new DataRefElement { DataRef = "sim/operation/failures/rel_airres2", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAirres3 => new DataRefElement { DataRef = "sim/operation/failures/rel_airres3", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAirres4 => new DataRefElement { DataRef = "sim/operation/failures/rel_airres4", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAirres5 => new DataRefElement { DataRef = "sim/operation/failures/rel_airres5", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAirres6 => new DataRefElement { DataRef = "sim/operation/failures/rel_airres6", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAirres7 => new DataRefElement { DataRef = "sim/operation/failures/rel_airres7", Units = "%", Description = "", Frequency = DefaultFrequency };
        /// <summary>
        /// Eight entries, rel_fuelfl0 to rel_fuelfl7. Frequency is read from DefaultFrequency each
        /// time a getter runs. If DefaultFrequency changes between two reads, the second element
        /// carries the new value, while an element already obtained keeps the old one.
        /// </summary>
        public static DataRefElement OperationFailuresRelFuelfl0 => new DataRefElement { DataRef = "sim/operation/failures/rel_fuelfl0", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelFuelfl1 => new DataRefElement { DataRef = "sim/operation/failures/rel_fuelfl1", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelFuelfl2 => new DataRefElement { DataRef = "sim/operation/failures/rel_fuelfl2", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelFuelfl3 => new DataRefElement { DataRef = "sim/operation/failures/rel_fuelfl3", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelFuelfl4 => new DataRefElement { DataRef = "sim/operation/failures/rel_fuelfl4", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelFuelfl5 => new DataRefElement { DataRef = "sim/operation/failures/rel_fuelfl5", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelFuelfl6 => new DataRefElement { DataRef = "sim/operation/failures/rel_fuelfl6", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelFuelfl7 => new DataRefElement { DataRef = "sim/operation/failures/rel_fuelfl7", Units = "%", Description = "", Frequency = DefaultFrequency };
        /// <summary>
        /// The rel_comsta family, again indexed 0 to 7. Description is an empty string for every
        /// entry here, so any listing of these elements has only the path and the unit to show.
        /// </summary>
        public static DataRefElement OperationFailuresRelComsta0 => new DataRefElement { DataRef = "sim/operation/failures/rel_comsta0", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelComsta1 => new DataRefElement { DataRef = "sim/operation/failures/rel_comsta1", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelComsta2 => new DataRefElement { DataRef = "sim/operation/failures/rel_comsta2", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelComsta3 => new DataRefElement { DataRef = "sim/operation/failures/rel_comsta3", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelComsta4 => new DataRefElement { DataRef = "sim/operation/failures/rel_comsta4", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelComsta5 => new DataRefElement { DataRef = "sim/operation/failures/rel_comsta5", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelComsta6 => new DataRefElement { DataRef = "sim/operation/failures/rel_comsta6", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelComsta7 => new DataRefElement { DataRef = "sim/operation/failures/rel_comsta7", Units = "%", Description = "", Frequency = DefaultFrequency };
        /// <summary>
        /// The rel_startr family, indices 0 to 7. Adding another index means writing a new property
        /// in which both the name suffix and the path suffix change. Only the path string reaches
        /// the DataRef field, so a mismatch between the two would go unnoticed by the code here.
        /// </summary>
        public static DataRefElement OperationFailuresRelStartr0 => new DataRefElement { DataRef = "sim/operation/failures/rel_startr0", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelStartr1 => new DataRefElement { DataRef = "sim/operation/failures/rel_startr1", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelStartr2 => new DataRefElement { DataRef = "sim/operation/failures/rel_startr2", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelStartr3 => new DataRefElement { DataRef = "sim/operation/failures/rel_startr3", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelStartr4 => new DataRefElement { DataRef = "sim/operation/failures/rel_startr4", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelStartr5 => new DataRefElement { DataRef = "sim/operation/failures/rel_startr5", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelStartr6 => new DataRefElement { DataRef = "sim/operation/failures/rel_startr6", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelStartr7 => new DataRefElement { DataRef = "sim/operation/failures/rel_startr7", Units = "%", Description = "", Frequency = DefaultFrequency };
        /// <summary>
        /// The rel_ignitr family, indices 0 to 7, built exactly like the families above: same unit,
        /// empty description and shared frequency.
        /// </summary>
        public static DataRefElement OperationFailuresRelIgnitr0 => new DataRefElement { DataRef = "sim/operation/failures/rel_ignitr0", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIgnitr1 => new DataRefElement { DataRef = "sim/operation/failures/rel_ignitr1", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIgnitr2 => new DataRefElement { DataRef = "sim/operation/failures/rel_ignitr2", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIgnitr3 => new DataRefElement { DataRef = "sim/operation/failures/rel_ignitr3", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIgnitr4 => new DataRefElement { DataRef = "sim/operation/failures/rel_ignitr4", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIgnitr5 => new DataRefElement { DataRef = "sim/operation/failures/rel_ignitr5", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIgnitr6 => new DataRefElement { DataRef = "sim/operation/failures/rel_ignitr6", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIgnitr7 => new DataRefElement { DataRef = "sim/operation/failures/rel_ignitr7", Units = "%", Description = "", Frequency = DefaultFrequency };
        /// <summary>
        /// The rel_hunsta family, indices 0 to 7. Each getter allocates a fresh element, so callers
        /// that read these values often in a loop create a new object on every pass.
        /// </summary>
        public static DataRefElement OperationFailuresRelHunsta0 => new DataRefElement { DataRef = "sim/operation/failures/rel_hunsta0", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelHunsta1 => new DataRefElement { DataRef = "sim/operation/failures/rel_hunsta1", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelHunsta2 => new DataRefElement { DataRef = "sim/operation/failures/rel_hunsta2", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelHunsta3 => new DataRefElement { DataRef = "sim/operation/failures/rel_hunsta3", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelHunsta4 => new DataRefElement { DataRef = "sim/operation/failures/rel_hunsta4", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelHunsta5 => new DataRefElement { DataRef = "sim/operation/failures/rel_hunsta5", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelHunsta6 => new DataRefElement { DataRef = "sim/operation/failures/rel_hunsta6", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelHunsta7 => new DataRefElement { DataRef = "sim/operation/failures/rel_hunsta7", Units = "%", Description = "", Frequency = DefaultFrequency };
        /// <summary>
        /// The rel_clonoz family stops at index 5, giving six entries instead of the eight in the
        /// other families. A caller that builds names or paths by looping over 0 to 7 will find no
        /// property for indices 6 and 7 of this family.
        /// </summary>
        public static DataRefElement OperationFailuresRelClonoz0 => new DataRefElement { DataRef = "sim/operation/failures/rel_clonoz0", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelClonoz1 => new DataRefElement { DataRef = "sim/operation/failures/rel_clonoz1", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelClonoz2 => new DataRefElement { DataRef = "sim/operation/failures/rel_clonoz2", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelClonoz3 => new DataRefElement { DataRef = "sim/operation/failures/rel_clonoz3", Units = "%", Description = "", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelClonoz4 => new DataRefElement { DataRef = "sim/operation/failures/rel_clonoz4", Units = "%", Description = "", Frequency = DefaultFrequency };
        /// <summary>
        /// Last entry of the class part. Its path, "sim/operation/failures/rel_clonoz5", follows
        /// the same pattern as the rest of its family.
        /// </summary>
        public static DataRefElement OperationFailuresRelClonoz5 => new DataRefElement { DataRef = "sim/operation/failures/rel_clonoz5", Units = "%", Description = "", Frequency = DefaultFrequency };
    }
}
