/*
 * Describes cockpit switch, selector, warning-light and annunciator values, giving each a
 * simulator path, a unit label and a readable meaning as a static property of the shared DataRefs
 * partial class. Every property is expression-bodied, so each read builds a new DataRefElement
 * instead of returning a cached one. A caller that changes fields on a returned element affects
 * only that instance, and the next read starts fresh. Each element takes its Frequency from the
 * class-wide DefaultFrequency. The Description texts carry the value-to-position tables that
 * consumers need to turn raw numbers into switch positions.
 */
namespace P2ADataLinq.SIM.XPConnect;

public sealed partial class DataRefs
{
	/// <summary>
	/// The unit label is "number" here, while most switch entries use "ENUM". The description still
	/// limits the value to 0 for Off and 1 for On.
	/// </summary>
	public static DataRefElement CockpitSwitchesIceDetect => new DataRefElement
	{
		DataRef = "0xthranda/airliners/anti_ice_automatic", 
		Units = "number", 
		Description = "Position of the Automatic Ice Detect switch:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// The raw value is a position index, not a brake level. Indexes 3 through 6 stand for settings
	/// 1 through 4, so a reading of 5 means setting 3 (5 minus 2). Index 1 is RTO, 2 is Disarm and
	/// 7 is Max.
	/// </summary>
	public static DataRefElement CockpitSwitchesAutoBrakeSettings => new DataRefElement
	{
		DataRef = "0xthranda/airliners/autobrake_switch_0", 
		Units = "ENUM", 
		Description = "Position of the Autobrake switch:\n0=Off, 1=RTO, 2=Disarm, 3=1, 4=2, 5=3, 6=4, 7=Max", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Values 1 and 2 each select a single engine and only 3 means On, so a non-zero reading alone
	/// does not mean the switch is fully on.
	/// </summary>
	public static DataRefElement CockpitSwitchesAutoFeatherMode => new DataRefElement
	{
		DataRef = "0xthranda/airliners/auto_feather_mode", 
		Units = "ENUM", 
		Description = "Position of the Auto Feather switch:\n0=Off, 1=Left engine, 2=Right engine, 3=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesYawDamperOn => new DataRefElement
	{
		DataRef = "0xthranda/airliners/autopilot_yaw_damper", 
		Units = "ENUM", 
		Description = "Position of the Yaw Damper switch:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesArtStabOn => new DataRefElement
	{
		DataRef = "0xthranda/airliners/ART_STAB_position", 
		Units = "ENUM", 
		Description = "Position of the FBW Auto Relax switch:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesPreRotateLevel => new DataRefElement
	{
		DataRef = "0xthranda/airliners/PRE_ROTATE_position", 
		Units = "ENUM", 
		Description = "ENUM", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesParachuteOn => new DataRefElement
	{
		DataRef = "0xthranda/airliners/parachute", 
		Units = "ENUM", 
		Description = "Position of the Parachute switch\n0=off, 1=on", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesJatoOn => new DataRefElement
	{
		DataRef = "0xthranda/airliners/jato", 
		Units = "ENUM", 
		Description = "Position of the JATO switch\n0=off, 1=on", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesPropSyncOn => new DataRefElement
	{
		DataRef = "0xthranda/airliners/prop_sync_on", 
		Units = "ENUM", 
		Description = "Position of the Propeller Sync switch\n0=off, 1=on", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesPuffersOn => new DataRefElement
	{
		DataRef = "0xthranda/airliners/puffers", 
		Units = "ENUM", 
		Description = "Position of the Puffers switch\n0=off, 1=on", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Here 0 does not mean Off. It means Cooling, and 1 means Take-off mode, so the 0=off reading
	/// used by the neighbouring entries does not apply.
	/// </summary>
	public static DataRefElement CockpitSwitchesWaterScoop => new DataRefElement
	{
		DataRef = "0xthranda/airliners/water_scoop_position", 
		Units = "ENUM", 
		Description = "Position of the Water Scoop switch\n0=Cooling, 1=Take-off mode", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// The four positions run 0=Off, 1=Climb, 2=Armed, 3=Arrested, so Armed sits above Climb in
	/// value.
	/// </summary>
	public static DataRefElement CockpitSwitchesArrestingGear => new DataRefElement
	{
		DataRef = "0xthranda/airliners/Arresting_position", 
		Units = "ENUM", 
		Description = "Position of the Arresting Gear switch\n0=Off, 1=Climb, 2=Armed, 3=Arrested", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Neutral is the middle value 1, with Close at 0 and Open at 2. A reading of 0 is therefore a
	/// close request, not an idle state.
	/// </summary>
	public static DataRefElement CockpitSwitchesCanopyReq => new DataRefElement
	{
		DataRef = "0xthranda/airliners/canopy_request", 
		Units = "ENUM", 
		Description = "Position of the Canopy Request switch\n0=Close, 1=Neutral, 2=Open", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Both non-zero values are active modes, Jettison at 1 and Transfer at 2, so a test for
	/// dumping must tell them apart rather than check for any non-zero value.
	/// </summary>
	public static DataRefElement CockpitSwitchesDumpingFuel => new DataRefElement
	{
		DataRef = "0xthranda/airliners/fuel_dump_position", 
		Units = "ENUM", 
		Description = "Position of the Fuel Dump switch\n0=Off, 1=Jettison, 2=Transfer", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesTotEnerAudio => new DataRefElement
	{
		DataRef = "0xthranda/airliners/tot_ener_audio_position", 
		Units = "ENUM", 
		Description = "ENUM", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Seven selector positions run from 0 (CTR) to 6 (TAKEOFF).
	/// </summary>
	public static DataRefElement CockpitSwitchesEFISMapMode => new DataRefElement
	{
		DataRef = "0xthranda/airliners/ND_mode", 
		Units = "ENUM", 
		Description = "Position of the EFIS Map Mode selector:\n0=CTR, 1=ARC, 2=RGE, 3=PLAN, 4=APP, 5=VOR, 6=TAKEOFF", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// A value can only be read together with the submode table that applies, and the unit label is
	/// "number" rather than "ENUM". Under IRS-&gt;VOR only 6 (ILS) and 7 (VAR) are used. Under
	/// VOR-&gt;ADF only 1 to 3 are used. So a reading of 6 means ILS in one table and is unused in
	/// the other.
	/// </summary>
	public static DataRefElement CockpitSwitchesEFISMapSubmode => new DataRefElement
	{
		DataRef = "0xthranda/airliners/ND_submode", 
		Units = "number", 
		Description = "Position of the EFIS Map Submode selector:\nIRS->VOR: 0-5 Unused, 6=ILS, 7=VAR\nVOR->ADF: 0=Unused, 1=VOR, 2=ILS, 3=ADF, 4-7=Unused ", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// From index 1 on, each step halves the range: the range is 640 divided by 2 to the power of
	/// (index minus 1). Index 4 gives 640 / 8 = 80, and index 7 gives 640 / 64 = 10. Index 0 is
	/// FULL and falls outside this rule.
	/// </summary>
	public static DataRefElement CockpitSwitchesEFISMapRangeSelector => new DataRefElement
	{
		DataRef = "0xthranda/airliners/ND_range", 
		Units = "ENUM", 
		Description = "Position of the EFIS Map Range selector:\n0=FULL, 1=640, 2=320, 3=160, 4=80, 5=40, 6=20, 7=10", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesECAMMode => new DataRefElement
	{
		DataRef = "0xthranda/airliners/ECAM_mode", 
		Units = "ENUM", 
		Description = "Position of the ECAM Mode selector:\n0=TO, 1=ENG, 2=BLEED...", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Unit is boolean: 0 means the handle is up and 1 means it is down.
	/// </summary>
	public static DataRefElement CockpitSwitchesGearHandleStatus => new DataRefElement
	{
		DataRef = "0xthranda/airliners/gear_deploy", 
		Units = "boolean", 
		Description = "Position of the Landing Gear handle:\n0=Up, 1=Down", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Pairs with CockpitSwitchesEFISShowsWeather below. This entry reads the show_weather path and
	/// its description is for the first officer's display, while the next one reads
	/// show_weather_copt for the captain's.
	/// </summary>
	public static DataRefElement CockpitSwitchesEFIFSShowsWeather => new DataRefElement
	{
		DataRef = "0xthranda/airliners/show_weather", 
		Units = "boolean", 
		Description = "Position of the pb to show vor/ils/weather in FO's EFIS:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesEFISShowsWeather => new DataRefElement
	{
		DataRef = "0xthranda/airliners/show_weather_copt", 
		Units = "boolean", 
		Description = "Position of the pb to show vor/ils/weather in CPT's EFIS:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Unlike the on/off flags around it, this is a continuous value labelled in degrees rather
	/// than a switch position.
	/// </summary>
	public static DataRefElement CockpitSwitchesEFISWeatherAlpha => new DataRefElement
	{
		DataRef = "0xthranda/airliners/ND_show_alpha", 
		Units = "degrees", 
		Description = "EFIS weather alpha", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// This and the next four show_* entries each describe a first officer's display push-button,
	/// with unit boolean and 0=Off, 1=On.
	/// </summary>
	public static DataRefElement CockpitSwitchesEFISShowsTcas => new DataRefElement
	{
		DataRef = "0xthranda/airliners/show_tcas", 
		Units = "boolean", 
		Description = "Position of the pb to show TCAS of FO's EFIS:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesEFISShowsAirports => new DataRefElement
	{
		DataRef = "0xthranda/airliners/show_arpts", 
		Units = "boolean", 
		Description = "Position of the pb to show airports of FO's EFIS:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesEFISShowsWaypoints => new DataRefElement
	{
		DataRef = "0xthranda/airliners/show_waypoints", 
		Units = "boolean", 
		Description = "Position of the pb to show fix/wpt of FO's EFIS:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesEFISShowsVORs => new DataRefElement
	{
		DataRef = "0xthranda/airliners/show_nav_aids", 
		Units = "boolean", 
		Description = "Position of the pb to show VOR of FO's EFIS:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitSwitchesEFISShowsNDBs => new DataRefElement
	{
		DataRef = "0xthranda/airliners/show_ndbs", 
		Units = "boolean", 
		Description = "Position of the pb to show NDB of FO's EFIS:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Unit is "number" with three positions: 0=Mixed, 1=Left, 2=Right.
	/// </summary>
	public static DataRefElement CockpitSwitchesArgusMode => new DataRefElement
	{
		DataRef = "0xthranda/airliners/armu_source", 
		Units = "number", 
		Description = "Position of the ARGUS source selector:\n0=Mixed, 1=Left, 2=Right", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// The described range runs from -1 (AUTO) through 1 (ON), so a negative reading is a valid
	/// switch position.
	/// </summary>
	public static DataRefElement CockpitSwitchesNoSmoking => new DataRefElement
	{
		DataRef = "0xthranda/airliners/no_smoking_sign", 
		Units = "boolean", 
		Description = "Position of the No Smoking switch (-1=AUTO, 0=OFF, 1=ON)", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Uses the same three-position scheme as the No Smoking entry, where -1 is AUTO.
	/// </summary>
	public static DataRefElement CockpitSwitchesFastenSeatBelts => new DataRefElement
	{
		DataRef = "0xthranda/airliners/fasten_seatbelts_sign", 
		Units = "boolean", 
		Description = "Position of the Fasten Seatbelt switch (-1=AUTO, 0=OFF, 1=ON)", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// The warning entries start here and stay in this partial file. This value is a countdown
	/// measured in seconds, not an on/off state.
	/// </summary>
	public static DataRefElement CockpitWarningsMasterCautionTimeout => new DataRefElement
	{
		DataRef = "0xthranda/airliners/master_caution_timer", 
		Units = "seconds", 
		Description = "Countdown timer of the Master Caution Light", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Has the same Description text as CockpitWarningsAnnunciatorsMasterCaution further down. The
	/// two differ only in the path suffix (_l versus _anun), so anything that shows Description
	/// alone cannot tell them apart.
	/// </summary>
	public static DataRefElement CockpitWarningsMasterCautionOn => new DataRefElement
	{
		DataRef = "0xthranda/airliners/master_caution_l", 
		Units = "boolean", 
		Description = "Illumination of the Master Caution Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Matches CockpitWarningsAnnunciatorsMasterWarning in Description, with the _l path suffix in
	/// place of _anun.
	/// </summary>
	public static DataRefElement CockpitWarningsMasterWarningOn => new DataRefElement
	{
		DataRef = "0xthranda/airliners/master_warning_l", 
		Units = "boolean", 
		Description = "Illumination of the Master Warning Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Matches CockpitWarningsAnnunciatorsMasterAccept in Description, with the _l path suffix in
	/// place of _anun.
	/// </summary>
	public static DataRefElement CockpitWarningsMasterAcceptOn => new DataRefElement
	{
		DataRef = "0xthranda/airliners/master_accept_l", 
		Units = "boolean", 
		Description = "Illumination of the Master Accept Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// A countdown in seconds for the annunciator lights. It sits next to the boolean pressed flag
	/// that follows.
	/// </summary>
	public static DataRefElement CockpitWarningsAnnunciatorTestTimeout => new DataRefElement
	{
		DataRef = "0xthranda/airliners/annunciator_test_timer", 
		Units = "seconds", 
		Description = "Countdown timer of the Annunciator lights", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// A boolean flag for the test of the Master Warning and Accept button lights, as opposed to
	/// the seconds countdown above it.
	/// </summary>
	public static DataRefElement CockpitWarningsAnnunciatorTestPressed => new DataRefElement
	{
		DataRef = "0xthranda/airliners/annunciator_test_pressed", 
		Units = "boolean", 
		Description = "Test of all the Master Warning and Accept buttons Anun lights", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// This and the next three entries are boolean autopilot test flags, each for a single test:
	/// the tone, the mode lights, the trim light and the low battery light.
	/// </summary>
	public static DataRefElement CockpitWarningsAutopilotTestBeeping => new DataRefElement
	{
		DataRef = "0xthranda/airliners/autopilot_light_test_beeping", 
		Units = "boolean", 
		Description = "Test of the Ap beeping tone", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAutopilotTestModesLit => new DataRefElement
	{
		DataRef = "0xthranda/airliners/autopilot_light_test_modes_lit", 
		Units = "boolean", 
		Description = "Test of the Ap mode lights", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAutopilotTestTrimLit => new DataRefElement
	{
		DataRef = "0xthranda/airliners/autopilot_light_test_trim_ail_lit", 
		Units = "boolean", 
		Description = "Test of the Ap Electric Trim light", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// The path and description both point to the low battery light test.
	/// </summary>
	public static DataRefElement CockpitWarningsAutopilotTestApLit => new DataRefElement
	{
		DataRef = "0xthranda/airliners/autopilot_battery_light_test", 
		Units = "boolean", 
		Description = "Test of the Ap Low Battery light", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// From here to the end, each entry follows one pattern: a path ending in _anun, the unit
	/// boolean, and a 0=Off, 1=On description.
	/// </summary>
	public static DataRefElement CockpitWarningsAnnunciatorsMasterCaution => new DataRefElement
	{
		DataRef = "0xthranda/airliners/master_caution_anun", 
		Units = "boolean", 
		Description = "Illumination of the Master Caution Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsMasterWarning => new DataRefElement
	{
		DataRef = "0xthranda/airliners/master_warning_anun", 
		Units = "boolean", 
		Description = "Illumination of the Master Warning Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsMasterAccept => new DataRefElement
	{
		DataRef = "0xthranda/airliners/master_accept_anun", 
		Units = "boolean", 
		Description = "Illumination of the Master Accept Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Boolean annunciator for the autopilot disconnect light, using the same _anun path pattern.
	/// </summary>
	public static DataRefElement CockpitWarningsAnnunciatorsAutopilotDisconnect => new DataRefElement
	{
		DataRef = "0xthranda/airliners/autopilot_disconnect_anun", 
		Units = "boolean", 
		Description = "Illumination of the Ap Disconnect Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsLowVacuum => new DataRefElement
	{
		DataRef = "0xthranda/airliners/low_vacuum_anun", 
		Units = "boolean", 
		Description = "Illumination of the Low Vacuum Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsLowVoltage => new DataRefElement
	{
		DataRef = "0xthranda/airliners/low_voltage_anun", 
		Units = "boolean", 
		Description = "Illumination of the Low Voltage Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsFuelQuantity => new DataRefElement
	{
		DataRef = "0xthranda/airliners/fuel_quantity_anun", 
		Units = "boolean", 
		Description = "Illumination of the Fuel Quantity Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsHydraulicPressure => new DataRefElement
	{
		DataRef = "0xthranda/airliners/hydraulic_pressure_anun", 
		Units = "boolean", 
		Description = "Illumination of the Hydraulic Press Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsSpeedbrake => new DataRefElement
	{
		DataRef = "0xthranda/airliners/speedbrake_anun", 
		Units = "boolean", 
		Description = "Illumination of the Speedbrake Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsGPWS => new DataRefElement
	{
		DataRef = "0xthranda/airliners/gpws_anun", 
		Units = "boolean", 
		Description = "Illumination of the GPWS Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsIce => new DataRefElement
	{
		DataRef = "0xthranda/airliners/ice_anun", 
		Units = "boolean", 
		Description = "Illumination of the Ice Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// Lo Rotor and Hi Rotor are separate paths, so each light is read on its own flag rather than
	/// from one shared value.
	/// </summary>
	public static DataRefElement CockpitWarningsAnnunciatorsLoRotor => new DataRefElement
	{
		DataRef = "0xthranda/airliners/lo_rotor_anun", 
		Units = "boolean", 
		Description = "Illumination of the Lo Rotor Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsHiRotor => new DataRefElement
	{
		DataRef = "0xthranda/airliners/hi_rotor_anun", 
		Units = "boolean", 
		Description = "Illumination of the Hi Rotor Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	public static DataRefElement CockpitWarningsAnnunciatorsPitotHeatOff => new DataRefElement
	{
		DataRef = "0xthranda/airliners/pitot_heat_off_anun", 
		Units = "boolean", 
		Description = "Illumination of the Pitot Heat Off Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
	
	/// <summary>
	/// The last annunciator entry follows the same boolean _anun pattern as those before it.
	/// </summary>
	public static DataRefElement CockpitWarningsAnnunciatorsTransonic => new DataRefElement
	{
		DataRef = "0xthranda/airliners/transonic_anun", 
		Units = "boolean", 
		Description = "Illumination of the Transonic Light:\n0=Off, 1=On", 
		Frequency = DefaultFrequency
	};
}
