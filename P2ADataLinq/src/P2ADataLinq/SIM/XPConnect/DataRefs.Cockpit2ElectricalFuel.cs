/*
 * Declares static catalog entries that pair a simulator path string with a unit label, a readable
 * description and a polling frequency, for cockpit EFIS, electrical, engine actuator, fuel and
 * gauge values. Every property here is expression-bodied, so each read builds a fresh
 * DataRefElement instead of handing back a shared one. A caller that edits Frequency or any other
 * field on the returned object changes only that copy, and the next read of the same property
 * starts again from the values written below. Every entry takes its Frequency from
 * DefaultFrequency, read at the moment the property is accessed.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// Each read creates a new object: reading this property twice yields two instances, and
        /// object.ReferenceEquals on them returns false. Code that caches or compares entries
        /// should therefore key on the DataRef string rather than on the instance.
        /// </summary>
        public static DataRefElement Cockpit2EFISEFISFixOn => new DataRefElement
        {
            DataRef = "sim/cockpit2/EFIS/EFIS_fix_on",
            Units = "Boolean",
            Description = "EFIS Fix Selected",
            Frequency = DefaultFrequency
        };
        
        /// <summary>
        /// Part of the same EFIS group as the fix entry above, which differs only in the path
        /// suffix and description. All such Boolean entries carry the label "Boolean" as plain
        /// text; this class does no conversion of the value.
        /// </summary>
        public static DataRefElement Cockpit2EFISEFISVorOn => new DataRefElement
        {
            DataRef = "sim/cockpit2/EFIS/EFIS_vor_on",
            Units = "Boolean",
            Description = "EFIS VOR Selected",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2EFISEFISNdbOn => new DataRefElement
        {
            DataRef = "sim/cockpit2/EFIS/EFIS_ndb_on",
            Units = "Boolean",
            Description = "EFIS NDB Selected",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The four EFIS selection entries split by side and by selector number: pilot is labelled
        /// L and copilot R, and the digit in the path matches the digit in the description, so
        /// EFIS_2_selection_copilot maps to "EFIS Selection R2".
        /// </summary>
        public static DataRefElement Cockpit2EFISEFIS1SelectionPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/EFIS/EFIS_1_selection_pilot",
            Units = "Enum",
            Description = "EFIS Selection L1",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The "Enum" label supplies no table of codes to meanings; this entry carries only the
        /// path, the label and the description, so any decoding of a selection value has to happen
        /// where the value is read.
        /// </summary>
        public static DataRefElement Cockpit2EFISEFIS1SelectionCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/EFIS/EFIS_1_selection_copilot",
            Units = "Enum",
            Description = "EFIS Selection R1",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2EFISEFIS2SelectionPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/EFIS/EFIS_2_selection_pilot",
            Units = "Enum",
            Description = "EFIS Selection L2",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2EFISEFIS2SelectionCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/EFIS/EFIS_2_selection_copilot",
            Units = "Enum",
            Description = "EFIS Selection R2",
            Frequency = DefaultFrequency
        };
        
        /// <summary>
        /// Start of the electrical group. The APU entries mix unit labels (Boolean, Amps,
        /// APUPercent), so code that formats values by Units needs a case for each label rather
        /// than one numeric format.
        /// </summary>
        public static DataRefElement Cockpit2ElectricalAPUGeneratorOn => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/APU_generator_on",
            Units = "Boolean",
            Description = "APU Generator On",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2ElectricalAPUGeneratorAmps => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/APU_generator_amps",
            Units = "Amps",
            Description = "APU Generator Amps",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2ElectricalAPUStarterSwitch => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/APU_starter_switch",
            Units = "Boolean",
            Description = "APU Start Switch",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Uses its own "APUPercent" label instead of "Ratio", so a formatter that only handles
        /// Ratio will not treat this value as a fraction.
        /// </summary>
        public static DataRefElement Cockpit2ElectricalAPUN1Percent => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/APU_N1_percent",
            Units = "APUPercent",
            Description = "APU N1",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2ElectricalAPURunning => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/APU_running",
            Units = "Boolean",
            Description = "APU Running",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2ElectricalCrossTie => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/cross_tie",
            Units = "Boolean",
            Description = "Cross-tie On",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The selection and value entries form a pair: the Enum entry names which source is
        /// selected and the Volts entry holds what is shown, so reading one without the other gives
        /// an incomplete picture of the voltmeter.
        /// </summary>
        public static DataRefElement Cockpit2ElectricalDcVoltmeterSelection => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/DC_voltmeter_selection",
            Units = "Enum",
            Description = "Selected DC Volts",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2ElectricalDcVoltmeterValue => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/DC_voltmeter_value",
            Units = "Volts",
            Description = "Displayed DC Volts",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The three HUD brightness entries share the same Description and Units and differ only in
        /// the path suffix (none, _auto, _manual). A list or lookup keyed on Description would
        /// therefore merge them into one; key on DataRef to keep them apart.
        /// </summary>
        public static DataRefElement Cockpit2ElectricalHUDBrightnessRatio => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/HUD_brightness_ratio",
            Units = "Ratio",
            Description = "HUD Brightness",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2ElectricalHUDBrightnessRatioAuto => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/HUD_brightness_ratio_auto",
            Units = "Ratio",
            Description = "HUD Brightness",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2ElectricalHUDBrightnessRatioManual => new DataRefElement
        {
            DataRef = "sim/cockpit2/electrical/HUD_brightness_ratio_manual",
            Units = "Ratio",
            Description = "HUD Brightness",
            Frequency = DefaultFrequency
        };

        /// <summary>
        /// Start of the engine actuator group. Every path in it ends in _all, and this group uses
        /// Ratio for lever positions, while prop speed and prop angle use their own labels.
        /// </summary>
        public static DataRefElement Cockpit2EngineActuatorsThrottleRatioAll => new DataRefElement
        {
            DataRef = "sim/cockpit2/engine/actuators/throttle_ratio_all",
            Units = "Ratio",
            Description = "Throttle Position",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2EngineActuatorsThrottleBetaRevRatioAll => new DataRefElement
        {
            DataRef = "sim/cockpit2/engine/actuators/throttle_beta_rev_ratio_all",
            Units = "Ratio",
            Description = "Throttle Beta/Reverse",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The unit label is radians per second, not revolutions per minute; to show rpm multiply
        /// by 60 / (2π). For example, 100 rad/s × 60 / 6.2832 ≈ 955 rpm.
        /// </summary>
        public static DataRefElement Cockpit2EngineActuatorsPropRotationSpeedRadSecAll => new DataRefElement
        {
            DataRef = "sim/cockpit2/engine/actuators/prop_rotation_speed_rad_sec_all",
            Units = "RadiansPerSec",
            Description = "Propeller Speed (RadsSec)",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Labelled Degrees, unlike the neighbouring prop ratio entry, so the two propeller entries
        /// cannot be shown with the same scale.
        /// </summary>
        public static DataRefElement Cockpit2EngineActuatorsPropAngleDegreesAll => new DataRefElement
        {
            DataRef = "sim/cockpit2/engine/actuators/prop_angle_degrees_all",
            Units = "Degrees",
            Description = "Propeller Angle",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2EngineActuatorsPropRatioAll => new DataRefElement
        {
            DataRef = "sim/cockpit2/engine/actuators/prop_ratio_all",
            Units = "Ratio",
            Description = "Propeller Position",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2EngineActuatorsMixtureRatioAll => new DataRefElement
        {
            DataRef = "sim/cockpit2/engine/actuators/mixture_ratio_all",
            Units = "Ratio",
            Description = "Mixture Position",
            Frequency = DefaultFrequency
        };

        /// <summary>
        /// Start of the fuel group. The selector entries come as a left, right and plain variant
        /// with distinct paths; a single-selector panel and a split one would read different
        /// entries.
        /// </summary>
        public static DataRefElement Cockpit2FuelFuelTankSelectorLeft => new DataRefElement
        {
            DataRef = "sim/cockpit2/fuel/fuel_tank_selector_left",
            Units = "Enum",
            Description = "Fuel Selector Left",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2FuelFuelTankSelectorRight => new DataRefElement
        {
            DataRef = "sim/cockpit2/fuel/fuel_tank_selector_right",
            Units = "Enum",
            Description = "Fuel Selector Right",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2FuelFuelTankSelector => new DataRefElement
        {
            DataRef = "sim/cockpit2/fuel/fuel_tank_selector",
            Units = "Enum",
            Description = "Fuel Selector",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The transfer pair is told apart only by its path suffix (_to and _from), since both
        /// carry the same Description; use DataRef when the direction matters.
        /// </summary>
        public static DataRefElement Cockpit2FuelFuelTankTransferTo => new DataRefElement
        {
            DataRef = "sim/cockpit2/fuel/fuel_tank_transfer_to",
            Units = "Enum",
            Description = "Fuel Transfer To",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2FuelFuelTankTransferFrom => new DataRefElement
        {
            DataRef = "sim/cockpit2/fuel/fuel_tank_transfer_from",
            Units = "Enum",
            Description = "Fuel Transfer To",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Boolean flag kept in the fuel group alongside the selectors, so it is polled at the same
        /// DefaultFrequency as the selector values it sits next to.
        /// </summary>
        public static DataRefElement Cockpit2FuelShowingAux => new DataRefElement
        {
            DataRef = "sim/cockpit2/fuel/showing_aux",
            Units = "Boolean",
            Description = "Is Aux Fuel Tank Selected",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Both totalizer entries are labelled Kilograms, so the starting and total values can be
        /// compared or subtracted directly without a unit conversion; for example 500 and 320
        /// differ by 180 kg.
        /// </summary>
        public static DataRefElement Cockpit2FuelFuelTotalizerInitKg => new DataRefElement
        {
            DataRef = "sim/cockpit2/fuel/fuel_totalizer_init_kg",
            Units = "Kilograms",
            Description = "Starting Fuel Load",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2FuelFuelTotalizerSumKg => new DataRefElement
        {
            DataRef = "sim/cockpit2/fuel/fuel_totalizer_sum_kg",
            Units = "Kilograms",
            Description = "Total Fuel Load",
            Frequency = DefaultFrequency
        };

        /// <summary>
        /// Start of the gauges group, where most values come as a pilot and a copilot path. Inches
        /// of mercury convert at about 33.8639 hPa per inHg, so the standard 29.92 inHg reads as
        /// roughly 1013.2 hPa.
        /// </summary>
        public static DataRefElement Cockpit2GaugesActuatorsBarometerSettingInHgPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/actuators/barometer_setting_in_hg_pilot",
            Units = "InchOfMercury",
            Description = "Captain's Altimeter",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesActuatorsBarometerSettingInHgCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/actuators/barometer_setting_in_hg_copilot",
            Units = "InchOfMercury",
            Description = "First Officer Altimeter",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Decision-height bugs are in feet for both sides; the pilot and copilot settings are
        /// separate paths, so changing one side's entry does not touch the other.
        /// </summary>
        public static DataRefElement Cockpit2GaugesActuatorsRadioAltimeterBugFtPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/actuators/radio_altimeter_bug_ft_pilot",
            Units = "Feet",
            Description = "Radio Altimeter DH Pilot",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesActuatorsRadioAltimeterBugFtCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/actuators/radio_altimeter_bug_ft_copilot",
            Units = "Feet",
            Description = "Radio Altimeter DH Copilot",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The attitude indicator adjustments are labelled Degrees like the slip and turn entries
        /// below, so Units alone does not tell an adjustment from an indication; the path segment
        /// actuators versus indicators does.
        /// </summary>
        public static DataRefElement Cockpit2GaugesActuatorsArtificialHorizonAdjustDegPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/actuators/artificial_horizon_adjust_deg_pilot",
            Units = "Degrees",
            Description = "Captain Attitude Indicator Setting",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesActuatorsArtificialHorizonAdjustDegCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/actuators/artificial_horizon_adjust_deg_copilot",
            Units = "Degrees",
            Description = "First Officer Att Indic Setting",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// A bug position given in Degrees rather than Knots, unlike the airspeed indicator entries
        /// further down, so it cannot be drawn on the same scale without a conversion.
        /// </summary>
        public static DataRefElement Cockpit2GaugesActuatorsAirspeedBugDeg => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/actuators/airspeed_bug_deg",
            Units = "Degrees",
            Description = "Airspeed Bug Deg",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesIndicatorsSlipDeg => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/slip_deg",
            Units = "Degrees",
            Description = "Sideslip (DEG)",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Uses the "DegreesMag" label, which is distinct from plain "Degrees"; a formatter
        /// switching on Units must treat it as its own case, as with the AHARS heading at the end
        /// of this group.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsCompassHeadingDegMag => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/compass_heading_deg_mag",
            Units = "DegreesMag",
            Description = "Mag Deg",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Rate of change in knots per second; a steady 2 kt/s held for 10 seconds changes the
        /// indicated airspeed by 20 kt.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsAirspeedAccelerationKtsSecPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/airspeed_acceleration_kts_sec_pilot",
            Units = "KnotsPerSec",
            Description = "Captain Airspeed Accel",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesIndicatorsAirspeedAccelerationKtsSecCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/airspeed_acceleration_kts_sec_copilot",
            Units = "KnotsPerSec",
            Description = "Captain Airspeed Accel",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Indicated airspeed per side in Knots; together with the acceleration pair above, each
        /// side has two entries that can be read side by side.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsAirspeedKtsPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/airspeed_kts_pilot",
            Units = "Knots",
            Description = "Captain Airspeed",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesIndicatorsAirspeedKtsCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/airspeed_kts_copilot",
            Units = "Knots",
            Description = "First Officer Airspeed",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Altitude per side in Feet; it shares the Feet label with the radio altimeter bugs, so
        /// the label does not separate the two kinds of value.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsAltitudeFtPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/altitude_ft_pilot",
            Units = "Feet",
            Description = "Captain Altitude",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesIndicatorsAltitudeFtCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/altitude_ft_copilot",
            Units = "Feet",
            Description = "First Officer Altitude",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Vertical speed in feet per minute; 1000 fpm × 0.3048 / 60 ≈ 5.08 m/s for a metric
        /// display.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsVviFpmPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/vvi_fpm_pilot",
            Units = "FeetPerMinute",
            Description = "Captain VVI",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesIndicatorsVviFpmCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/vvi_fpm_copilot",
            Units = "FeetPerMinute",
            Description = "First Officer VVI",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The turn-rate entries come in a roll and a heading form for each side, all labelled
        /// Degrees, so four paths share one unit and differ only in their path and Description.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsTurnRateRollDegPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/turn_rate_roll_deg_pilot",
            Units = "Degrees",
            Description = "Captain Turn Rate Roll",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesIndicatorsTurnRateRollDegCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/turn_rate_roll_deg_copilot",
            Units = "Degrees",
            Description = "First Officer Turn Rate Roll",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesIndicatorsTurnRateHeadingDegPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/turn_rate_heading_deg_pilot",
            Units = "Degrees",
            Description = "Captain Turn Rate Heading",
            Frequency = DefaultFrequency
        };
        public static DataRefElement Cockpit2GaugesIndicatorsTurnRateHeadingDegCopilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/turn_rate_heading_deg_copilot",
            Units = "Degrees",
            Description = "First Officer Turn Rate Heading",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Magnetic heading from the AHARS source for the pilot side, with the same DegreesMag
        /// label as the compass heading entry; like every entry here it is rebuilt on each read.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsHeadingAHARSDegMagPilot => new DataRefElement
        {
            DataRef = "sim/cockpit2/gauges/indicators/heading_AHARS_deg_mag_pilot",
            Units = "DegreesMag",
            Description = "Captain Mag Hdg",
            Frequency = DefaultFrequency
        };

    }
}
