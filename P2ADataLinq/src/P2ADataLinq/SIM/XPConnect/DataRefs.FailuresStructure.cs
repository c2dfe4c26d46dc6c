/*
 * Exposes a fixed set of failure-multiplier entries as static getters. Each getter builds a new
 * DataRefElement from an "operation/failures_rel_..." path, the unit "ratio", the shared
 * description "Failures mult" and DefaultFrequency. No state is shared between entries and no call
 * order is needed, so any getter can be read at any time. The path string is the only value that
 * differs from one entry to the next, so it alone tells entries apart.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// The getter is expression-bodied, so every read runs the object initializer again and
        /// returns a new instance. Two reads are never the same reference, and a caller that
        /// changes the returned object changes only its own copy. Frequency takes whatever
        /// DefaultFrequency gives at the moment of the read.
        /// </summary>
        public static DataRefElement OperationFailuresRelRevdep6 => new DataRefElement { DataRef = "operation/failures_rel_revdep6", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// Each path follows the pattern "operation/failures_rel_" plus the lower-cased suffix of
        /// the property name. For example, OperationFailuresRelRevdep7 gives
        /// "operation/failures_rel_revdep7". When adding an entry, the string must be typed
        /// exactly, because the element carries the path and not the property name.
        /// </summary>
        public static DataRefElement OperationFailuresRelRevdep7 => new DataRefElement { DataRef = "operation/failures_rel_revdep7", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// The revloc entries are numbered from zero. Indices 0 to 7 give eight getters, and the
        /// digit is the same in the property name and in the path.
        /// </summary>
        public static DataRefElement OperationFailuresRelRevloc0 => new DataRefElement { DataRef = "operation/failures_rel_revloc0", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelRevloc1 => new DataRefElement { DataRef = "operation/failures_rel_revloc1", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelRevloc2 => new DataRefElement { DataRef = "operation/failures_rel_revloc2", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelRevloc3 => new DataRefElement { DataRef = "operation/failures_rel_revloc3", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelRevloc4 => new DataRefElement { DataRef = "operation/failures_rel_revloc4", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// Entries in a numbered run are independent literals, not generated from a loop. Changing
        /// the digit in a name without changing it in the string, or the other way round, quietly
        /// makes the two disagree, and the code does nothing to detect it.
        /// </summary>
        public static DataRefElement OperationFailuresRelRevloc5 => new DataRefElement { DataRef = "operation/failures_rel_revloc5", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelRevloc6 => new DataRefElement { DataRef = "operation/failures_rel_revloc6", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelRevloc7 => new DataRefElement { DataRef = "operation/failures_rel_revloc7", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// The aftbur run also counts from zero to seven. Code that builds a path from an index can
        /// use the same zero-based index here as for revloc.
        /// </summary>
        public static DataRefElement OperationFailuresRelAftbur0 => new DataRefElement { DataRef = "operation/failures_rel_aftbur0", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAftbur1 => new DataRefElement { DataRef = "operation/failures_rel_aftbur1", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAftbur2 => new DataRefElement { DataRef = "operation/failures_rel_aftbur2", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAftbur3 => new DataRefElement { DataRef = "operation/failures_rel_aftbur3", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAftbur4 => new DataRefElement { DataRef = "operation/failures_rel_aftbur4", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAftbur5 => new DataRefElement { DataRef = "operation/failures_rel_aftbur5", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAftbur6 => new DataRefElement { DataRef = "operation/failures_rel_aftbur6", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAftbur7 => new DataRefElement { DataRef = "operation/failures_rel_aftbur7", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// The ice_inlet_heat run has an entry with no digit, followed by entries 2 to 8, which
        /// makes eight in total. A path built as "ice_inlet_heat1" would match none of these
        /// entries; index one corresponds to the unsuffixed form.
        /// </summary>
        public static DataRefElement OperationFailuresRelIceInletHeat => new DataRefElement { DataRef = "operation/failures_rel_ice_inlet_heat", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIceInletHeat2 => new DataRefElement { DataRef = "operation/failures_rel_ice_inlet_heat2", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIceInletHeat3 => new DataRefElement { DataRef = "operation/failures_rel_ice_inlet_heat3", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIceInletHeat4 => new DataRefElement { DataRef = "operation/failures_rel_ice_inlet_heat4", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIceInletHeat5 => new DataRefElement { DataRef = "operation/failures_rel_ice_inlet_heat5", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIceInletHeat6 => new DataRefElement { DataRef = "operation/failures_rel_ice_inlet_heat6", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIceInletHeat7 => new DataRefElement { DataRef = "operation/failures_rel_ice_inlet_heat7", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// The numbering tops out at 8 rather than 7 because it starts at the unsuffixed entry
        /// instead of at zero. A zero-based index has to be shifted by one before it is appended,
        /// and index zero has no suffix at all.
        /// </summary>
        public static DataRefElement OperationFailuresRelIceInletHeat8 => new DataRefElement { DataRef = "operation/failures_rel_ice_inlet_heat8", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// ice_prop_heat uses the same layout as ice_inlet_heat: one unsuffixed entry, then 2 to 8.
        /// The same index-to-suffix rule applies to both.
        /// </summary>
        public static DataRefElement OperationFailuresRelIcePropHeat => new DataRefElement { DataRef = "operation/failures_rel_ice_prop_heat", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIcePropHeat2 => new DataRefElement { DataRef = "operation/failures_rel_ice_prop_heat2", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIcePropHeat3 => new DataRefElement { DataRef = "operation/failures_rel_ice_prop_heat3", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIcePropHeat4 => new DataRefElement { DataRef = "operation/failures_rel_ice_prop_heat4", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIcePropHeat5 => new DataRefElement { DataRef = "operation/failures_rel_ice_prop_heat5", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIcePropHeat6 => new DataRefElement { DataRef = "operation/failures_rel_ice_prop_heat6", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIcePropHeat7 => new DataRefElement { DataRef = "operation/failures_rel_ice_prop_heat7", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelIcePropHeat8 => new DataRefElement { DataRef = "operation/failures_rel_ice_prop_heat8", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// Wing entries combine a number from 1 to 4 with a side letter. The letter is upper-case
        /// in the property name and lower-case in the path, so Wing1L maps to "wing1l", and the
        /// left and right entries of a pair differ by that final letter only.
        /// </summary>
        public static DataRefElement OperationFailuresRelWing1L => new DataRefElement { DataRef = "operation/failures_rel_wing1l", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelWing1R => new DataRefElement { DataRef = "operation/failures_rel_wing1r", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelWing2L => new DataRefElement { DataRef = "operation/failures_rel_wing2l", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelWing2R => new DataRefElement { DataRef = "operation/failures_rel_wing2r", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelWing3L => new DataRefElement { DataRef = "operation/failures_rel_wing3l", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelWing3R => new DataRefElement { DataRef = "operation/failures_rel_wing3r", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelWing4L => new DataRefElement { DataRef = "operation/failures_rel_wing4l", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// This is the last wing pair, so the wing set is four numbers times two sides, eight
        /// entries in all. A lookup keyed on the path has to supply the lower-case side letter to
        /// match.
        /// </summary>
        public static DataRefElement OperationFailuresRelWing4R => new DataRefElement { DataRef = "operation/failures_rel_wing4r", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// The hstb pair carries only a side letter and no number. It is lower-cased in the path
        /// the same way as the wing entries.
        /// </summary>
        public static DataRefElement OperationFailuresRelHstbL => new DataRefElement { DataRef = "operation/failures_rel_hstbl", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelHstbR => new DataRefElement { DataRef = "operation/failures_rel_hstbr", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// The vstb entries are numbered from 1 and have no side letter. A zero-based index needs
        /// one added before it forms a valid path here.
        /// </summary>
        public static DataRefElement OperationFailuresRelVstb1 => new DataRefElement { DataRef = "operation/failures_rel_vstb1", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelVstb2 => new DataRefElement { DataRef = "operation/failures_rel_vstb2", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// The mwing run counts from 1 to 8. This differs from revloc and aftbur, which start at 0,
        /// so the same index does not carry across the two runs unchanged.
        /// </summary>
        public static DataRefElement OperationFailuresRelMwing1 => new DataRefElement { DataRef = "operation/failures_rel_mwing1", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelMwing2 => new DataRefElement { DataRef = "operation/failures_rel_mwing2", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelMwing3 => new DataRefElement { DataRef = "operation/failures_rel_mwing3", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelMwing4 => new DataRefElement { DataRef = "operation/failures_rel_mwing4", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelMwing5 => new DataRefElement { DataRef = "operation/failures_rel_mwing5", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelMwing6 => new DataRefElement { DataRef = "operation/failures_rel_mwing6", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelMwing7 => new DataRefElement { DataRef = "operation/failures_rel_mwing7", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// This is the highest mwing entry. Units and Description stay the same as in every other
        /// getter, so neither one can tell a wing entry apart from an engine-related entry.
        /// </summary>
        public static DataRefElement OperationFailuresRelMwing8 => new DataRefElement { DataRef = "operation/failures_rel_mwing8", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// The pyl entries end in a digit followed by the letter "a". Both are kept as-is in the
        /// path, and only the leading "P" is lowered.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl1a => new DataRefElement { DataRef = "operation/failures_rel_pyl1a", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
        /// <summary>
        /// This is the last getter. Like the others it allocates a new DataRefElement on each read,
        /// so callers that poll often and want a single instance must keep the result themselves.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl2a => new DataRefElement { DataRef = "operation/failures_rel_pyl2a", Units = "ratio", Description = "Failures mult", Frequency = DefaultFrequency };
    }
}
