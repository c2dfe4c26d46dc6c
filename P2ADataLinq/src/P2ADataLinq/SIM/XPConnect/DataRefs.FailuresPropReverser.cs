/*
 * Describes simulator failure datarefs as read-only static properties on the partial DataRefs
 * class. Each property's getter builds a new DataRefElement on every read, filled with the dataref
 * path, the unit "ratio", a short description and the shared DefaultFrequency value. Properties
 * come in indexed runs: lube oil pressure pumps 6 and 7, then chip detectors, fine pitch, coarse
 * pitch, propeller shaft, seized engine and reverser for indexes 0 to 7, and reverser deploy for 0
 * to 5. No property keeps any state between reads, so each caller gets its own element to use or
 * change.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
		/// <summary>
		/// The property name is made from the path by capitalising each segment and dropping the
		/// slashes, underscores and brackets, so "operation/failures/rel_oilp[mp6]" becomes
		/// OperationFailuresRelOilpmp6. The name is only the C# handle and the DataRef string is
		/// what the element carries, so renaming one does not change the other.
		/// </summary>
		public static DataRefElement OperationFailuresRelOilpmp6 {
		    get {
			    // The object initializer runs on every get, so two reads return two separate
			    // objects, and setting a member on one read leaves the next read unchanged.
			    return new DataRefElement {DataRef = "operation/failures/rel_oilp[mp6]", Units = "ratio", Description = "total lube oil pressure pump 6", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// Same shape as the pump 6 entry. Only the bracket text and the trailing number in
		/// Description differ.
		/// </summary>
		public static DataRefElement OperationFailuresRelOilpmp7 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_oilp[mp7]", Units = "ratio", Description = "total lube oil pressure pump 7", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// Chip detector paths put "de" before the index inside the brackets, as in
		/// "rel_chip[de0]". The pitch, shaft, seize and reverser runs below use a bare number, so
		/// copy the bracket text exactly when adding an entry to either kind of run.
		/// </summary>
		public static DataRefElement OperationFailuresRelChipde0 {
		    get {
			    // Every property in this file uses the unit "ratio". Changing it here affects only
			    // this one dataref, so the other entries would need matching edits to stay
			    // consistent.
			    return new DataRefElement {DataRef = "operation/failures/rel_chip[de0]", Units = "ratio", Description = "engine 0 chip detector", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// Index 1 of the chip detector run. The engine number appears in the path, the property
		/// name and the Description, and all three must be kept in step by hand.
		/// </summary>
		public static DataRefElement OperationFailuresRelChipde1 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_chip[de1]", Units = "ratio", Description = "engine 1 chip detector", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelChipde2 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_chip[de2]", Units = "ratio", Description = "engine 2 chip detector", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelChipde3 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_chip[de3]", Units = "ratio", Description = "engine 3 chip detector", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// In the chip detector run, Description carries the engine number, for example "engine 4
		/// chip detector". The pitch, shaft, seize and reverser runs repeat one text for every
		/// index.
		/// </summary>
		public static DataRefElement OperationFailuresRelChipde4 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_chip[de4]", Units = "ratio", Description = "engine 4 chip detector", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelChipde5 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_chip[de5]", Units = "ratio", Description = "engine 5 chip detector", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelChipde6 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_chip[de6]", Units = "ratio", Description = "engine 6 chip detector", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// Index 7 closes the chip detector run. The next run switches from the "de" bracket form
		/// to plain numeric indexes.
		/// </summary>
		public static DataRefElement OperationFailuresRelChipde7 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_chip[de7]", Units = "ratio", Description = "engine 7 chip detector", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// All eight fine pitch entries share the Description "fine pitch". The index lives only in
		/// the path and the property name, so anything that shows descriptions cannot tell these
		/// entries apart.
		/// </summary>
		public static DataRefElement OperationFailuresRelPrpfin0 {
		    get {
			    // Worked example of the naming rule: "operation/failures/rel_prpfin[0]" gives the
			    // segments Operation, Failures, RelPrpfin and 0, which join into
			    // OperationFailuresRelPrpfin0.
			    return new DataRefElement {DataRef = "operation/failures/rel_prpfin[0]", Units = "ratio", Description = "fine pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpfin1 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpfin[1]", Units = "ratio", Description = "fine pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpfin2 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpfin[2]", Units = "ratio", Description = "fine pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpfin3 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpfin[3]", Units = "ratio", Description = "fine pitch", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// Index 4 of the fine pitch run. It is identical to its neighbours except for the digit,
		/// which appears twice: once in the path and once in the name.
		/// </summary>
		public static DataRefElement OperationFailuresRelPrpfin4 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpfin[4]", Units = "ratio", Description = "fine pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpfin5 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpfin[5]", Units = "ratio", Description = "fine pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpfin6 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpfin[6]", Units = "ratio", Description = "fine pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpfin7 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpfin[7]", Units = "ratio", Description = "fine pitch", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// The coarse pitch run mirrors the fine pitch run, with indexes 0 to 7, the repeated
		/// Description "coarse pitch" and the same unit and frequency.
		/// </summary>
		public static DataRefElement OperationFailuresRelPrpcrs0 {
		    get {
			    // Frequency reads DefaultFrequency from elsewhere in DataRefs when the getter
			    // runs, so each element gets whatever value that member holds at the moment of the
			    // read.
			    return new DataRefElement {DataRef = "operation/failures/rel_prpcrs[0]", Units = "ratio", Description = "coarse pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpcrs1 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpcrs[1]", Units = "ratio", Description = "coarse pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpcrs2 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpcrs[2]", Units = "ratio", Description = "coarse pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpcrs3 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpcrs[3]", Units = "ratio", Description = "coarse pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpcrs4 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpcrs[4]", Units = "ratio", Description = "coarse pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpcrs5 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpcrs[5]", Units = "ratio", Description = "coarse pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpcrs6 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpcrs[6]", Units = "ratio", Description = "coarse pitch", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPrpcrs7 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_prpcrs[7]", Units = "ratio", Description = "coarse pitch", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// The propeller shaft run covers indexes 0 to 7, and every entry carries the Description
		/// "propeller shaft".
		/// </summary>
		public static DataRefElement OperationFailuresRelPshaft0 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_pshaft[0]", Units = "ratio", Description = "propeller shaft", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPshaft1 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_pshaft[1]", Units = "ratio", Description = "propeller shaft", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// Index 2 of the propeller shaft run. The bracketed number in the path is the only part of
		/// the DataRef string that changes within the run.
		/// </summary>
		public static DataRefElement OperationFailuresRelPshaft2 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_pshaft[2]", Units = "ratio", Description = "propeller shaft", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPshaft3 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_pshaft[3]", Units = "ratio", Description = "propeller shaft", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPshaft4 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_pshaft[4]", Units = "ratio", Description = "propeller shaft", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPshaft5 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_pshaft[5]", Units = "ratio", Description = "propeller shaft", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPshaft6 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_pshaft[6]", Units = "ratio", Description = "propeller shaft", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelPshaft7 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_pshaft[7]", Units = "ratio", Description = "propeller shaft", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// The seized engine run covers indexes 0 to 7 under the path stem
		/// "operation/failures/rel_seize", all with the Description "seized engine".
		/// </summary>
		public static DataRefElement OperationFailuresRelSeize0 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_seize[0]", Units = "ratio", Description = "seized engine", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelSeize1 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_seize[1]", Units = "ratio", Description = "seized engine", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelSeize2 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_seize[2]", Units = "ratio", Description = "seized engine", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelSeize3 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_seize[3]", Units = "ratio", Description = "seized engine", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// Index 4 of the seized engine run. Like the others, it is built from scratch on every
		/// read rather than cached.
		/// </summary>
		public static DataRefElement OperationFailuresRelSeize4 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_seize[4]", Units = "ratio", Description = "seized engine", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelSeize5 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_seize[5]", Units = "ratio", Description = "seized engine", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelSeize6 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_seize[6]", Units = "ratio", Description = "seized engine", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelSeize7 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_seize[7]", Units = "ratio", Description = "seized engine", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// The reverser run covers indexes 0 to 7 under "rel_revers". It is a separate set of paths
		/// from the "rel_revdep" run that follows, so the two must not be swapped when picking an
		/// entry.
		/// </summary>
		public static DataRefElement OperationFailuresRelRevers0 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revers[0]", Units = "ratio", Description = "reverser", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelRevers1 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revers[1]", Units = "ratio", Description = "reverser", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelRevers2 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revers[2]", Units = "ratio", Description = "reverser", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// Index 3 of the reverser run, following the same naming rule: "rel_revers[3]" becomes
		/// RelRevers3 in the property name.
		/// </summary>
		public static DataRefElement OperationFailuresRelRevers3 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revers[3]", Units = "ratio", Description = "reverser", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelRevers4 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revers[4]", Units = "ratio", Description = "reverser", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelRevers5 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revers[5]", Units = "ratio", Description = "reverser", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelRevers6 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revers[6]", Units = "ratio", Description = "reverser", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelRevers7 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revers[7]", Units = "ratio", Description = "reverser", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// The reverser deploy run in this file covers indexes 0 to 5 under "rel_revdep", and every
		/// entry carries the Description "reverser deploy".
		/// </summary>
		public static DataRefElement OperationFailuresRelRevdep0 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revdep[0]", Units = "ratio", Description = "reverser deploy", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelRevdep1 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revdep[1]", Units = "ratio", Description = "reverser deploy", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelRevdep2 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revdep[2]", Units = "ratio", Description = "reverser deploy", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// Index 3 of the reverser deploy run. Its path differs from the reverser entry with the
		/// same number only by the stem, "rel_revdep" against "rel_revers".
		/// </summary>
		public static DataRefElement OperationFailuresRelRevdep3 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revdep[3]", Units = "ratio", Description = "reverser deploy", Frequency = DefaultFrequency};
            }
        }
		public static DataRefElement OperationFailuresRelRevdep4 {
		    get {
			    return new DataRefElement {DataRef = "operation/failures/rel_revdep[4]", Units = "ratio", Description = "reverser deploy", Frequency = DefaultFrequency};
            }
        }
		/// <summary>
		/// Index 5 is the last property in the file. Any new entry added after it should follow the
		/// same pattern: the path with its bracket index, the unit "ratio", a Description and
		/// Frequency set from DefaultFrequency.
		/// </summary>
		public static DataRefElement OperationFailuresRelRevdep5 {
		    get {
			    // As with every other getter in the file, a new DataRefElement is returned on each
			    // read, so changes a caller makes to it stay with that caller.
			    return new DataRefElement {DataRef = "operation/failures/rel_revdep[5]", Units = "ratio", Description = "reverser deploy", Frequency = DefaultFrequency};
            }
        }
	}
}
