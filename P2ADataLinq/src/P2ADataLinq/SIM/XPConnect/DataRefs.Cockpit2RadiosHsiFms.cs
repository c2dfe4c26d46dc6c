/*
 * Builds a catalogue of simulator dataref descriptors for radio and HSI indicators, the
 * transponder, FMS guidance values and exterior switch states, each exposed as a static property
 * of DataRefs. Every property creates a new DataRefElement from four values: a dataref path
 * string, a units label, a readable description and the shared DefaultFrequency. Nothing here
 * talks to the simulator or reads a value; the properties only describe what a caller may request.
 * DefaultFrequency is the only value the entries share, so they can be read in any order and any
 * number of times with the same result.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// Each property is expression-bodied, so its object initializer runs again on every read.
        /// Two reads of the same property give two distinct DataRefElement objects with equal
        /// contents. Changing Frequency or Description on one returned element never alters what
        /// the next read returns, and code that matches entries by object reference will not see
        /// two reads as the same entry; the DataRef path string is the stable key. The initializer
        /// form needs DataRef, Units, Description and Frequency to be assignable when the object is
        /// built.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsHsiFlagGlideslopePilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_flag_glideslope_pilot", Units = "bool", Description = "Navigation source for HSI pilot side", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsHsiFlagGlideslopeCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_flag_glideslope_copilot", Units = "bool", Description = "Navigation source for HSI copilot side", Frequency = DefaultFrequency};
        /// <summary>
        /// Entries come in pilot and copilot pairs that differ only in the _pilot or _copilot
        /// suffix of the path and in the side named in the description. Code that picks a side at
        /// run time can choose between the two members of a pair; nothing here does that choice.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsHsiDisplayHorizontalPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_display_horizontal_pilot", Units = "bool", Description = "What is displayed on HSI pilot side", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsHsiDisplayHorizontalCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_display_horizontal_copilot", Units = "bool", Description = "What is displayed on HSI copilot side", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsHsiDisplayVerticalPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_display_vertical_pilot", Units = "bool", Description = "What is displayed on HSI pilot side", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsHsiDisplayVerticalCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_display_vertical_copilot", Units = "bool", Description = "What is displayed on HSI copilot side", Frequency = DefaultFrequency};
        /// <summary>
        /// Units is only a label string carried with the element; nothing in this class converts or
        /// checks values against it. The labels used here are bool, ratio, degrees, enum, int,
        /// nautical_miles and flightlevels, and any conversion for display must be done by whoever
        /// reads the values.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsTransponderId => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/transponder_id", Units = "bool", Description = "Transponder identification enabled - this turns off after 18 seconds", Frequency = DefaultFrequency};
        /// <summary>
        /// The value is a ratio between 0.0 and 1.0, so a reading of 0.25 means a quarter of full
        /// display intensity and 1.0 means full intensity. Nothing here clamps a value that falls
        /// outside that range.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsTransponderBrightness => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/transponder_brightness", Units = "ratio", Description = "This is a ratio 0.0 - 1.0 of the intensity the transponder display is set to.", Frequency = DefaultFrequency};
        /// <summary>
        /// The relative-heading entries from here through the HSI block form a grid of thirty
        /// members: five targets (NAV1, NAV2, GPS, GPS2, HSI), each with three heading sources
        /// (vacuum, electric, AHARS), each for both sides, in that nesting order. For example, the
        /// electric-powered copilot bearing to NAV2 is
        /// Cockpit2RadiosIndicatorsNav2RelativeHeadingElectricDegCopilot. Each description limits
        /// validity to when that radio is selected and its heading source is available, so a
        /// consumer should check both conditions before trusting the degrees value.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1RelativeHeadingVacuumDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav1_relative_heading_vacuum_deg_pilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and vacuum is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsNav1RelativeHeadingVacuumDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav1_relative_heading_vacuum_deg_copilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and vacuum is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsNav1RelativeHeadingElectricDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav1_relative_heading_electric_deg_pilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and electric is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsNav1RelativeHeadingElectricDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav1_relative_heading_electric_deg_copilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and electric is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsNav1RelativeHeadingAHARSDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav1_relative_heading_AHARS_deg_pilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and AHARS is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsNav1RelativeHeadingAHARSDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav1_relative_heading_AHARS_deg_copilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and AHARS is available)", Frequency = DefaultFrequency};
        /// <summary>
        /// The NAV2 block mirrors the NAV1 block member for member; only nav1 becomes nav2 in the
        /// path, property name and description.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav2RelativeHeadingVacuumDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav2_relative_heading_vacuum_deg_pilot", Units = "degrees", Description = "Bearing to NAV2 station (only valid when NAV2 is the selected radio nav and vacuum is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsNav2RelativeHeadingVacuumDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav2_relative_heading_vacuum_deg_copilot", Units = "degrees", Description = "Bearing to NAV2 station (only valid when NAV2 is the selected radio nav and vacuum is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsNav2RelativeHeadingElectricDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav2_relative_heading_electric_deg_pilot", Units = "degrees", Description = "Bearing to NAV2 station (only valid when NAV2 is the selected radio nav and electric is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsNav2RelativeHeadingElectricDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav2_relative_heading_electric_deg_copilot", Units = "degrees", Description = "Bearing to NAV2 station (only valid when NAV2 is the selected radio nav and electric is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsNav2RelativeHeadingAHARSDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav2_relative_heading_AHARS_deg_pilot", Units = "degrees", Description = "Bearing to NAV2 station (only valid when NAV2 is the selected radio nav and AHARS is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsNav2RelativeHeadingAHARSDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/nav2_relative_heading_AHARS_deg_copilot", Units = "degrees", Description = "Bearing to NAV2 station (only valid when NAV2 is the selected radio nav and AHARS is available)", Frequency = DefaultFrequency};
        /// <summary>
        /// The GPS block uses plain gps in its paths, while the following block uses gps2; both
        /// keep the same vacuum, electric, AHARS and pilot, copilot order.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsGpsRelativeHeadingVacuumDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps_relative_heading_vacuum_deg_pilot", Units = "degrees", Description = "Bearing to GPS1 station (only valid when GPS is the selected radio nav and vacuum is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsGpsRelativeHeadingVacuumDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps_relative_heading_vacuum_deg_copilot", Units = "degrees", Description = "Bearing to GPS1 station (only valid when GPS is the selected radio nav and vacuum is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsGpsRelativeHeadingElectricDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps_relative_heading_electric_deg_pilot", Units = "degrees", Description = "Bearing to GPS1 station (only valid when GPS is the selected radio nav and electric is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsGpsRelativeHeadingElectricDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps_relative_heading_electric_deg_copilot", Units = "degrees", Description = "Bearing to GPS1 station (only valid when GPS is the selected radio nav and electric is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsGpsRelativeHeadingAHARSDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps_relative_heading_AHARS_deg_pilot", Units = "degrees", Description = "Bearing to GPS1 station (only valid when GPS is the selected radio nav and AHARS is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsGpsRelativeHeadingAHARSDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps_relative_heading_AHARS_deg_copilot", Units = "degrees", Description = "Bearing to GPS1 station (only valid when GPS is the selected radio nav and AHARS is available)", Frequency = DefaultFrequency};
        /// <summary>
        /// GPS2 entries keep the same six-member layout, so adding a new heading source means
        /// adding a pilot and copilot pair to each of the five target blocks to keep the grid
        /// complete.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsGps2RelativeHeadingVacuumDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps2_relative_heading_vacuum_deg_pilot", Units = "degrees", Description = "Bearing to GPS2 station (only valid when GPS is the selected radio nav and vacuum is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsGps2RelativeHeadingVacuumDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps2_relative_heading_vacuum_deg_copilot", Units = "degrees", Description = "Bearing to GPS2 station (only valid when GPS is the selected radio nav and vacuum is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsGps2RelativeHeadingElectricDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps2_relative_heading_electric_deg_pilot", Units = "degrees", Description = "Bearing to GPS2 station (only valid when GPS is the selected radio nav and electric is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsGps2RelativeHeadingElectricDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps2_relative_heading_electric_deg_copilot", Units = "degrees", Description = "Bearing to GPS2 station (only valid when GPS is the selected radio nav and electric is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsGps2RelativeHeadingAHARSDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps2_relative_heading_AHARS_deg_pilot", Units = "degrees", Description = "Bearing to GPS2 station (only valid when GPS is the selected radio nav and AHARS is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsGps2RelativeHeadingAHARSDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/gps2_relative_heading_AHARS_deg_copilot", Units = "degrees", Description = "Bearing to GPS2 station (only valid when GPS is the selected radio nav and AHARS is available)", Frequency = DefaultFrequency};
        /// <summary>
        /// The HSI block completes the grid with hsi in the path and the same source and side order
        /// as the radio blocks above.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsHsiRelativeHeadingVacuumDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_relative_heading_vacuum_deg_pilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and vacuum is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsHsiRelativeHeadingVacuumDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_relative_heading_vacuum_deg_copilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and vacuum is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsHsiRelativeHeadingElectricDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_relative_heading_electric_deg_pilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and electric is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsHsiRelativeHeadingElectricDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_relative_heading_electric_deg_copilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and electric is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsHsiRelativeHeadingAHARSDegPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_relative_heading_AHARS_deg_pilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and AHARS is available)", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsHsiRelativeHeadingAHARSDegCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/hsi_relative_heading_AHARS_deg_copilot", Units = "degrees", Description = "Bearing to NAV1 station (only valid when NAV1 is the selected radio nav and AHARS is available)", Frequency = DefaultFrequency};
        /// <summary>
        /// Units is enum, and this class gives no mapping from its integer values to light states,
        /// so a consumer should not assume a plain on and off boolean.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsFmsExecLightPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/fms_exec_light_pilot", Units = "enum", Description = "When the active FMS entry has been entered, the EXEC light comes on. ", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2RadiosIndicatorsFmsExecLightCopilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/fms_exec_light_copilot", Units = "enum", Description = "When the active FMS entry has been entered, the EXEC light comes on. ", Frequency = DefaultFrequency};
        /// <summary>
        /// From here to the end of the FMS group only pilot-side entries are declared; no copilot
        /// counterparts appear here. The units label flightlevels carries no scale factor, so any
        /// conversion to feet is the reader's own.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsFmsFptaPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/fms_fpta_pilot", Units = "flightlevels", Description = "Flightlevels", Frequency = DefaultFrequency};
        /// <summary>
        /// Degrees are signed, with negative values meaning down: a reading of -3.0 is a
        /// three-degree descent path and 2.0 is two degrees up.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsFmsVpaPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/fms_vpa_pilot", Units = "degrees", Description = "Degrees up or down (negative being down) ", Frequency = DefaultFrequency};
        /// <summary>
        /// Shares units and sign convention with the entry above: negative values mean down,
        /// positive mean up.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsFmsVtkPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/fms_vtk_pilot", Units = "degrees", Description = "Degrees up or down (negative being down) ", Frequency = DefaultFrequency};
        /// <summary>
        /// Per its description, the value's meaning depends on its sign and on whether a flight
        /// plan is loaded, with -999 marking that nothing is loaded. Check for -999 before any
        /// arithmetic: adding 10 nautical miles to it gives -989, which looks like an ordinary
        /// negative reading and hides the nothing-loaded case.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsFmsDistanceToTodPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/fms_distance_to_tod_pilot", Units = "nautical_miles", Description = "Distance until top of descent, if <0 , otherwise, distance until end, if nothing loaded, -999 will result", Frequency = DefaultFrequency};
        /// <summary>
        /// Units is int and counts waypoints, so a reading of 3 means three waypoints remain before
        /// top of descent; it is a count, not a list index into any collection held here.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsFmsTodBeforeIndexPilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/fms_tod_before_index_pilot", Units = "int", Description = "Number of waypoints until TOD", Frequency = DefaultFrequency};
        /// <summary>
        /// Pairs with the waypoint count above: that entry gives how many waypoints remain, this
        /// one gives the same remaining leg as a distance in nautical miles.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsFmsTodBeforeDistancePilot => new DataRefElement {DataRef = "1-sim/cockpit2/radios/indicators/fms_tod_before_index_distance", Units = "nautical_miles", Description = "Distance until top of descent ", Frequency = DefaultFrequency};
        /// <summary>
        /// The switch entries from here to the end are seven booleans under the cockpit2/switches
        /// path rather than radios/indicators: avionics power and six exterior lights.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesAvionicsPowerOn => new DataRefElement {DataRef = "1-sim/cockpit2/switches/avionics_power_on", Units = "bool", Description = "Avionics Power On", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2SwitchesNavigationLightsOn => new DataRefElement {DataRef = "1-sim/cockpit2/switches/navigation_lights_on", Units = "bool", Description = "Avionics Power On", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2SwitchesBeaconOn => new DataRefElement {DataRef = "1-sim/cockpit2/switches/beacon_on", Units = "bool", Description = "Avionics Power On", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2SwitchesStrobeLightsOn => new DataRefElement {DataRef = "1-sim/cockpit2/switches/strobe_lights_on", Units = "bool", Description = "Avionics Power On", Frequency = DefaultFrequency};
        /// <summary>
        /// Like every switch entry, this uses units bool and DefaultFrequency, so all seven switch
        /// states are requested at the same rate as the radio and FMS entries above.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesLandingLightsOn => new DataRefElement {DataRef = "1-sim/cockpit2/switches/landing_lights_on", Units = "bool", Description = "Landing Lights On", Frequency = DefaultFrequency};
        public static DataRefElement Cockpit2SwitchesTaxiLightOn => new DataRefElement {DataRef = "1-sim/cockpit2/switches/taxi_light_on", Units = "bool", Description = "Avionics Power On", Frequency = DefaultFrequency};
        /// <summary>
        /// The last entry follows the same pattern as the switch entries above; a new switch needs
        /// only another static property with its own path, units and description.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesSpotLightOn => new DataRefElement {DataRef = "1-sim/cockpit2/switches/spot_light_on", Units = "bool", Description = "Avionics Power On", Frequency = DefaultFrequency};
    }
}
