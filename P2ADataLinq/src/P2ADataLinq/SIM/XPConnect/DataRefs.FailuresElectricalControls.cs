/*
 * Exposes a fixed catalogue of simulator paths under "operation/failures/" as static read-only
 * properties on the partial DataRefs class. Each getter constructs and returns a new
 * DataRefElement holding the path string, the unit string "float", an empty description and
 * DefaultFrequency, so reads share no state and may happen in any order. Callers choose an entry
 * by property name and get a filled-in descriptor. The property name only labels the entry; the
 * DataRef string is the path the element carries.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
		/// <summary>
		/// Every property below has the same shape: its name is OperationFailures plus the last
		/// path segment, split on underscores and capitalised, so "rel_smoke_cpit" becomes
		/// OperationFailuresRelSmokeCpit. A new element is built on every get, so a caller that
		/// changes one element's fields leaves later reads unchanged. Frequency is read from
		/// DefaultFrequency at the moment of each call, not captured once.
		/// </summary>
		public static DataRefElement OperationFailuresRelSmokeCpit { get { return new DataRefElement { DataRef = "operation/failures/rel_smoke_cpit", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelBrownOut { get { return new DataRefElement { DataRef = "operation/failures/rel_brown_out", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// This series has no "1" suffix: it runs rel_esys, then rel_esys2 through rel_esys6, six
		/// entries with no Esys1. The property names keep that gap, and renaming this one to Esys1
		/// would not change the path string it carries.
		/// </summary>
		public static DataRefElement OperationFailuresRelEsys { get { return new DataRefElement { DataRef = "operation/failures/rel_esys", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelEsys2 { get { return new DataRefElement { DataRef = "operation/failures/rel_esys2", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelEsys3 { get { return new DataRefElement { DataRef = "operation/failures/rel_esys3", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelEsys4 { get { return new DataRefElement { DataRef = "operation/failures/rel_esys4", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelEsys5 { get { return new DataRefElement { DataRef = "operation/failures/rel_esys5", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelEsys6 { get { return new DataRefElement { DataRef = "operation/failures/rel_esys6", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// Indices here start at zero, so rel_invert0 and rel_invert1 give two entries; the gen and
		/// bat groups that follow also count from zero.
		/// </summary>
		public static DataRefElement OperationFailuresRelInvert0 { get { return new DataRefElement { DataRef = "operation/failures/rel_invert0", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelInvert1 { get { return new DataRefElement { DataRef = "operation/failures/rel_invert1", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// Each gen index has a Lo and a Hi entry, and the _lo/_hi path suffixes become Lo/Hi in
		/// the names. Indices 0 and 1 therefore yield four properties.
		/// </summary>
		public static DataRefElement OperationFailuresRelGen0Lo { get { return new DataRefElement { DataRef = "operation/failures/rel_gen0_lo", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelGen0Hi { get { return new DataRefElement { DataRef = "operation/failures/rel_gen0_hi", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelGen1Lo { get { return new DataRefElement { DataRef = "operation/failures/rel_gen1_lo", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelGen1Hi { get { return new DataRefElement { DataRef = "operation/failures/rel_gen1_hi", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// Uses the same Lo/Hi pairing as the gen entries, over bat0 and bat1, giving four
		/// properties in total.
		/// </summary>
		public static DataRefElement OperationFailuresRelBat0Lo { get { return new DataRefElement { DataRef = "operation/failures/rel_bat0_lo", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelBat0Hi { get { return new DataRefElement { DataRef = "operation/failures/rel_bat0_hi", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelBat1Lo { get { return new DataRefElement { DataRef = "operation/failures/rel_bat1_lo", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelBat1Hi { get { return new DataRefElement { DataRef = "operation/failures/rel_bat1_hi", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// Most entries in this run share the rel_lites_ prefix, but rel_clights below does not, so
		/// a search on that prefix alone misses it.
		/// </summary>
		public static DataRefElement OperationFailuresRelLitesNav { get { return new DataRefElement { DataRef = "operation/failures/rel_lites_nav", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelLitesStrobe { get { return new DataRefElement { DataRef = "operation/failures/rel_lites_strobe", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelLitesBeac { get { return new DataRefElement { DataRef = "operation/failures/rel_lites_beac", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelLitesTaxi { get { return new DataRefElement { DataRef = "operation/failures/rel_lites_taxi", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelLitesLand { get { return new DataRefElement { DataRef = "operation/failures/rel_lites_land", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelLitesIns { get { return new DataRefElement { DataRef = "operation/failures/rel_lites_ins", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelClights { get { return new DataRefElement { DataRef = "operation/failures/rel_clights", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// After rel_clights the run returns to the rel_lites_ prefix, so entries with that prefix
		/// are not contiguous.
		/// </summary>
		public static DataRefElement OperationFailuresRelLitesHud { get { return new DataRefElement { DataRef = "operation/failures/rel_lites_hud", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelStbaug { get { return new DataRefElement { DataRef = "operation/failures/rel_stbaug", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// The servo paths come in two forms. Four use rel_servo_ plus a fragment (rudd, ailn,
		/// elev, thro), while rel_auto_servos puts its fragment first and is plural. Each property
		/// name mirrors its own path exactly.
		/// </summary>
		public static DataRefElement OperationFailuresRelServoRudd { get { return new DataRefElement { DataRef = "operation/failures/rel_servo_rudd", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelOtto { get { return new DataRefElement { DataRef = "operation/failures/rel_otto", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelAutoRunaway { get { return new DataRefElement { DataRef = "operation/failures/rel_auto_runaway", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelAutoServos { get { return new DataRefElement { DataRef = "operation/failures/rel_auto_servos", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelServoAiln { get { return new DataRefElement { DataRef = "operation/failures/rel_servo_ailn", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelServoElev { get { return new DataRefElement { DataRef = "operation/failures/rel_servo_elev", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelServoThro { get { return new DataRefElement { DataRef = "operation/failures/rel_servo_thro", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// The paired fc_ entries end in a single letter, _l/_r or _u/_d. That letter appears in
		/// capitals at the end of the property name; for example, rel_fc_elv_u gives
		/// OperationFailuresRelFcElvU.
		/// </summary>
		public static DataRefElement OperationFailuresRelFcRudL { get { return new DataRefElement { DataRef = "operation/failures/rel_fc_rud_l", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelFcRudR { get { return new DataRefElement { DataRef = "operation/failures/rel_fc_rud_r", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelFcAilL { get { return new DataRefElement { DataRef = "operation/failures/rel_fc_ail_l", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelFcAilR { get { return new DataRefElement { DataRef = "operation/failures/rel_fc_ail_r", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelFcElvU { get { return new DataRefElement { DataRef = "operation/failures/rel_fc_elv_u", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelFcElvD { get { return new DataRefElement { DataRef = "operation/failures/rel_fc_elv_d", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// Word order differs between the two trim groups: this one is rel_trim_rud, but the next
		/// group uses rel_rud_trim_run. The property names keep that order too, as RelTrimRud
		/// versus RelRudTrimRun.
		/// </summary>
		public static DataRefElement OperationFailuresRelTrimRud { get { return new DataRefElement { DataRef = "operation/failures/rel_trim_rud", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelTrimAil { get { return new DataRefElement { DataRef = "operation/failures/rel_trim_ail", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelTrimElv { get { return new DataRefElement { DataRef = "operation/failures/rel_trim_elv", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelRudTrimRun { get { return new DataRefElement { DataRef = "operation/failures/rel_rud_trim_run", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelAilTrimRun { get { return new DataRefElement { DataRef = "operation/failures/rel_ail_trim_run", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelElvTrimRun { get { return new DataRefElement { DataRef = "operation/failures/rel_elv_trim_run", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// The flp paths mix two forms: rel_fc_l_flp puts the side letter after fc, while
		/// rel_l_flp_off puts it first. Each name follows its own path, not a common pattern.
		/// </summary>
		public static DataRefElement OperationFailuresRelFcSlt { get { return new DataRefElement { DataRef = "operation/failures/rel_fc_slt", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelFlapAct { get { return new DataRefElement { DataRef = "operation/failures/rel_flap_act", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelFcLFlp { get { return new DataRefElement { DataRef = "operation/failures/rel_fc_l_flp", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelFcRFlp { get { return new DataRefElement { DataRef = "operation/failures/rel_fc_r_flp", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelLFlpOff { get { return new DataRefElement { DataRef = "operation/failures/rel_l_flp_off", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelRFlpOff { get { return new DataRefElement { DataRef = "operation/failures/rel_r_flp_off", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelGearAct { get { return new DataRefElement { DataRef = "operation/failures/rel_gear_act", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelGearInd { get { return new DataRefElement { DataRef = "operation/failures/rel_gear_ind", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// In rel_lbrakes and rel_rbrakes the side letter is joined to the word without an
		/// underscore. Their names are therefore RelLbrakes and RelRbrakes, not RelLBrakes.
		/// </summary>
		public static DataRefElement OperationFailuresRelLbrakes { get { return new DataRefElement { DataRef = "operation/failures/rel_lbrakes", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		public static DataRefElement OperationFailuresRelRbrakes { get { return new DataRefElement { DataRef = "operation/failures/rel_rbrakes", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
		/// <summary>
		/// This is the only path in the gear and brake run that ends in a digit, and the 1 stays
		/// attached, giving OperationFailuresRelLagear1.
		/// </summary>
		public static DataRefElement OperationFailuresRelLagear1 { get { return new DataRefElement { DataRef = "operation/failures/rel_lagear1", Units = "float", Description = "", Frequency = DefaultFrequency}; } }
	}
}
