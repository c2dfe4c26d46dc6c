/*
 * Supplies ready-made descriptors as static read-only properties on the partial DataRefs class.
 * They cover control deflections for Mwing19 and Mwing20, and retraction ratios for wings,
 * stabilisers and Mwing01 through Mwing20. Each getter builds a new DataRefElement on every read,
 * filling DataRef with a string identical to the property name, a Units code, a Description, and
 * Frequency from DefaultFrequency. No state is kept between reads except the shared
 * DefaultFrequency, so the properties can be read in any order and any number of times.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {

        /// <summary>
        /// Each read allocates a fresh DataRefElement, so two reads of this property give distinct
        /// objects. Changing a returned object's Frequency or Description does not affect the next
        /// read, which starts again from the values written here. The element carries the DataRef
        /// string, not the property name, as its key; the two are kept identical throughout, so
        /// renaming one without the other breaks that pairing.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing19Ail1def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Ail1def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// The second Ail entry differs from the first only by the digit in its name and DataRef
		/// string; Units, Description and Frequency are the same.
		/// </summary>
		public static DataRefElement FlightmodelControlsMwing19Ail2def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Ail2def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// The Spo, Fla, Yawb, Elv and Rud entries reuse the Ail Units code "flgt" and the exact
		/// Description text: range -1 to 1, negative meaning left. By that text, -1 is full
		/// deflection to the left end, 0 is centred and 1 is full to the other end.
		/// </summary>
		public static DataRefElement FlightmodelControlsMwing19Spo1def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Spo1def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing19Spo2def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Spo2def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing19Fla1def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Fla1def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing19Fla2def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Fla2def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// Yawbdef has no 1 or 2 suffix, unlike its neighbours. Each Mwing deflection group
		/// therefore holds eleven entries: two each for Ail, Spo, Fla, Elv and Rud, plus this
		/// single one.
		/// </summary>
		public static DataRefElement FlightmodelControlsMwing19Yawbdef { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Yawbdef", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// These getters set only metadata and do no range checking. The -1 to 1 bound exists only
		/// as Description text, so nothing here clamps or validates a value read under this
		/// DataRef.
		/// </summary>
		public static DataRefElement FlightmodelControlsMwing19Elv1def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Elv1def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing19Elv2def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Elv2def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing19Rud1def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Rud1def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing19Rud2def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Rud2def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// The Mwing20 group repeats the Mwing19 group entry for entry, differing only in the index
		/// inside the property name and the DataRef string. Adding a surface to one group without
		/// the other leaves the two groups uneven.
		/// </summary>
		public static DataRefElement FlightmodelControlsMwing20Ail1def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Ail1def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing20Ail2def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Ail2def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing20Spo1def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Spo1def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing20Spo2def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Spo2def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing20Fla1def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Fla1def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// As in the Mwing19 group, the Fla entries carry the same left/right Description as the
		/// Ail entries, so the Description does not distinguish surface kinds; only the name suffix
		/// does.
		/// </summary>
		public static DataRefElement FlightmodelControlsMwing20Fla2def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Fla2def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing20Yawbdef { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Yawbdef", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing20Elv1def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Elv1def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing20Elv2def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Elv2def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing20Rud1def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Rud1def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing20Rud2def { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Rud2def", Units = "flgt", Description = "nondim  -1 to 1  negative =left for flaperon math, mimics stick deflection", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// The retraction entries switch to Units "flgtrat" and describe a commanded ratio from 0.0
		/// to 1.0. By that text, 0.5 commands half retraction. Frequency is DefaultFrequency
		/// everywhere, so the Units code and the Description wording are the only metadata that set
		/// these apart from the deflection entries.
		/// </summary>
		public static DataRefElement FlightmodelControlsWing1lRetract { get { return new DataRefElement() { DataRef = "FlightmodelControlsWing1lRetract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsWing1rRetract { get { return new DataRefElement() { DataRef = "FlightmodelControlsWing1rRetract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// The Wing entries come in l and r pairs for indexes 1 to 4, eight in all. Each pair
		/// shares identical Units and Description, so only the DataRef string tells the two sides
		/// apart.
		/// </summary>
		public static DataRefElement FlightmodelControlsWing2lRetract { get { return new DataRefElement() { DataRef = "FlightmodelControlsWing2lRetract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsWing2rRetract { get { return new DataRefElement() { DataRef = "FlightmodelControlsWing2rRetract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsWing3lRetract { get { return new DataRefElement() { DataRef = "FlightmodelControlsWing3lRetract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsWing3rRetract { get { return new DataRefElement() { DataRef = "FlightmodelControlsWing3rRetract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsWing4lRetract { get { return new DataRefElement() { DataRef = "FlightmodelControlsWing4lRetract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsWing4rRetract { get { return new DataRefElement() { DataRef = "FlightmodelControlsWing4rRetract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// The Hstab and Vstab entries use indexes 1 and 2 with no side suffix. Otherwise they keep
		/// the same commanded-ratio Units and Description as the Wing entries above.
		/// </summary>
		public static DataRefElement FlightmodelControlsHstab1Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsHstab1Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsHstab2Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsHstab2Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsVstab1Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsVstab1Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsVstab2Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsVstab2Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// Mwing retraction names zero-pad the index to two digits, Mwing01 through Mwing20. A new
		/// entry for index 5 would need the Mwing05 form to match the existing strings. The
		/// deflection entries above only use 19 and 20, where padding makes no difference.
		/// </summary>
		public static DataRefElement FlightmodelControlsMwing01Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing01Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing02Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing02Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing03Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing03Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing04Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing04Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing05Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing05Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing06Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing06Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing07Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing07Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing08Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing08Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing09Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing09Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing10Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing10Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing11Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing11Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing12Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing12Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing13Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing13Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing14Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing14Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing15Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing15Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing16Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing16Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing17Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing17Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		public static DataRefElement FlightmodelControlsMwing18Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing18Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// Mwing19 and Mwing20 are the only indexes here with both deflection entries and a
		/// retraction entry. Their DataRef strings differ by suffix, Retract versus Ail1def and the
		/// rest, so the two kinds never share a key.
		/// </summary>
		public static DataRefElement FlightmodelControlsMwing19Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing19Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// This is the last commanded-ratio entry. The two entries that follow change both the
		/// Units code and the Description wording from commanded to reported.
		/// </summary>
		public static DataRefElement FlightmodelControlsMwing20Retract { get { return new DataRefElement() { DataRef = "FlightmodelControlsMwing20Retract", Units = "flgtrat", Description = "0.0-1.0 nondim    retraction ratio commanded - animates prop on ship", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// The RetractNow entries use Units "flgtratR" and describe a reported ratio from 0.0 to
		/// 1.0, a read-back counterpart to the Retract entry for the same wing. For example, after
		/// Wing1lRetract is commanded to 1.0, this entry is the one whose value, per its
		/// Description, reports the ratio the model shows.
		/// </summary>
		public static DataRefElement FlightmodelControlsWing1lRetractNow { get { return new DataRefElement() { DataRef = "FlightmodelControlsWing1lRetractNow", Units = "flgtratR", Description = "0.0-1.0 nondim    retraction ratio reported - animates prop on model", Frequency = DefaultFrequency }; } }
		/// <summary>
		/// Of all the Retract entries, only Wing1l and Wing1r are paired with a RetractNow property
		/// here. Like every other getter, this one returns a new element with Frequency set from
		/// DefaultFrequency.
		/// </summary>
		public static DataRefElement FlightmodelControlsWing1rRetractNow { get { return new DataRefElement() { DataRef = "FlightmodelControlsWing1rRetractNow", Units = "flgtratR", Description = "0.0-1.0 nondim    retraction ratio reported - animates prop on model", Frequency = DefaultFrequency }; } }
		
    }
}
