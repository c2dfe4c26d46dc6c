/*
 * Declares read-only static properties, each building a DataRefElement that describes one
 * simulator dataref under the sim/cockpit2 path tree. The entries cover heading, pitch, roll,
 * radio altimeter and wind indicators, plus suction, total energy, sideslip, prop sync, ground
 * track and speed-limit gauges. Further entries cover hydraulic pressure and fluid, anti-ice
 * switches and pressurization actuators. Every getter pairs a path string with a unit label, a
 * description text and the shared DefaultFrequency value. Each read constructs a new object, so no
 * call order is required and callers share no state apart from DefaultFrequency.
 */
using System.Linq;

namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        #region Cockpit2

        #region gauges/indicators

        /// <summary>
        /// Expression-bodied getter: every access runs the object initializer again, so each caller
        /// gets a separate DataRefElement. Changing Frequency or Units on a returned object does
        /// not affect the next read, which again yields the values written here.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsHeadingAHARSDegMagCopilot => 
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/heading_AHARS_deg_mag_copilot", Units = "degrees", Description =
"The current compass heading, in degrees magnetic, as output by the AHARS", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Pilot and copilot variants are separate entries whose DataRef strings differ only in the
        /// _pilot or _copilot suffix. The DataRef string alone identifies which simulator value is
        /// meant, so editing it points the element at a different dataref.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsHeadingElectricDegMagPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/heading_electric_deg_mag_pilot", Units = "degrees", Description =
"The current compass heading, in degrees magnetic, as sent to the main pilot's HSI. This might come from a wet compass or slaved gyro.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Copilot counterpart of the previous entry; its Description differs only in naming the
        /// copilot's HSI, and its Units label is the same.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsHeadingElectricDegMagCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/heading_electric_deg_mag_copilot", Units = "degrees", Description =
"The current compass heading, in degrees magnetic, as sent to the main copilot's HSI. This might come from a wet compass or slaved gyro.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// The vacuum heading pair below carries identical Description text for pilot and copilot,
        /// so only DataRef tells the two elements apart, for example when they are listed or
        /// logged.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsHeadingVacuumDegMagPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/heading_vacuum_deg_mag_pilot", Units = "degrees", Description =
"The current compass heading, in degrees magnetic, as read off a backup direct reading magnetic compass.", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2GaugesIndicatorsHeadingVacuumDegMagCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/heading_vacuum_deg_mag_copilot", Units = "degrees", Description =
"The current compass heading, in degrees magnetic, as read off a backup direct reading magnetic compass.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Units is a free-form label copied verbatim into the element; nothing in these properties
        /// converts the value or checks it against the label. Whatever reads the dataref gets the
        /// raw number the simulator reports.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsPitchAHARSDegPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/pitch_AHARS_deg_pilot", Units = "ratio", Description =
"The current pitch of the plane with respect to the Earths level horizon, as sent to the pilots instruments by the backup directional gyro & AHARS", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2GaugesIndicatorsPitchAHARSDegCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/pitch_AHARS_deg_copilot", Units = "ratio", Description =
"The current pitch of the plane with respect to the Earths level horizon, as sent to the copilots instruments by the backup directional gyro & AHARS", Frequency = DefaultFrequency};
        
        /// <summary>
        /// The electric pitch pair differs in Description: the pilot entry names the main vertical
        /// gyro and the copilot entry names the main horizon indicator, while the path pattern
        /// stays symmetric.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsPitchElectricDegPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/pitch_electric_deg_pilot", Units = "ratio", Description =
"The current pitch of the plane with respect to the Earths level horizon, as read by the main vertical gyro", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2GaugesIndicatorsPitchElectricDegCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/pitch_electric_deg_copilot", Units = "ratio", Description =
"The current pitch of the plane with respect to the Earths level horizon, as sent to the main horizon indicator.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// The vacuum pitch pilot and copilot entries share one Description, like the other vacuum
        /// pairs, and differ only in the DataRef suffix.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsPitchVacuumDegPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/pitch_vacuum_deg_pilot", Units = "ratio", Description =
"The current pitch of the plane with respect to the Earths level horizon, as read by the backup vertical gyro.", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2GaugesIndicatorsPitchVacuumDegCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/pitch_vacuum_deg_copilot", Units = "ratio", Description =
"The current pitch of the plane with respect to the Earths level horizon, as read by the backup vertical gyro.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Radio altimeter height is labelled "ft". The pilot and copilot entries read separate
        /// datarefs, so the two values can be compared when one indicator is treated differently
        /// from the other.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsRadioAltimeterHeightFtPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/radio_altimeter_height_ft_pilot", Units = "ft", Description =
"The true distance between the ground and the plane, as measured by the main radio altimeter indicator.", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2GaugesIndicatorsRadioAltimeterHeightFtCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/radio_altimeter_height_ft_copilot", Units = "ft", Description =
"The true distance between the ground and the plane, as measured by the main radio altimeter indicator.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// The decision-height light uses the "bool" label, so it is an on/off indicator. It shares
        /// the radio_altimeter prefix with the ft height entries above but is a distinct dataref
        /// with its own pilot and copilot paths.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsRadioAltimeterDhLitPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/radio_altimeter_DH_lit_pilot", Units = "bool", Description =
"The true distance between the ground and the plane, as measured by the main radio altimeter indicator.", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2GaugesIndicatorsRadioAltimeterDhLitCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/radio_altimeter_DH_lit_copilot", Units = "bool", Description =
"The true distance between the ground and the plane, as measured by the main radio altimeter indicator.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Sign convention from the Description: a reading of -10 means ten degrees of left bank
        /// and +10 means ten degrees right. The same convention is stated for every roll entry that
        /// follows.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsRollAHARSDegPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/roll_AHARS_deg_pilot", Units = "ratio", Description =
"The current roll of the plane, in degrees, with negative numbers indicating left bank, as sent to the pilots instruments by the backup directional gyro & AHARS", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2GaugesIndicatorsRollAHARSDegCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/roll_AHARS_deg_copilot", Units = "ratio", Description =
"The current roll of the plane, in degrees, with negative numbers indicating left bank, as sent to the copilots instruments by the backup directional gyro & AHARS", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Electric roll entries name the main directional gyro as the source, whereas the AHARS
        /// entries above name the backup gyro and AHARS. Which one a consumer picks decides which
        /// instrument chain it follows.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsRollElectricDegPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/roll_electric_deg_pilot", Units = "ratio", Description =
"The current roll of the plane, in degrees, with negative numbers indicating left bank, as sent to the pilots instruments by the main directional gyro", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2GaugesIndicatorsRollElectricDegCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/roll_electric_deg_copilot", Units = "ratio", Description =
"The current roll of the plane, in degrees, with negative numbers indicating left bank, as sent to the copilots instruments by the main directional gyro", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Vacuum roll pair, identical Description for pilot and copilot; only the DataRef suffix
        /// separates them.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsRollVacuumDegPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/roll_vacuum_deg_pilot", Units = "ratio", Description =
"The current roll of the plane, in degrees, with negative numbers indicating left bank, as read by the backup vertical gyro.", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2GaugesIndicatorsRollVacuumDegCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/roll_vacuum_deg_copilot", Units = "ratio", Description =
"The current roll of the plane, in degrees, with negative numbers indicating left bank, as read by the backup vertical gyro.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Magnetic wind direction uses the "from" convention stated in the Description: a value of
        /// 270 means wind arriving from magnetic west, not travelling toward it.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsWindHeadingDegMag =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/wind_heading_deg_mag", Units = "degrees", Description =
"The current wind direction, in magnetic degrees that the wind is blowing FROM. (vector notation)", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Wind speed carries the "kts" label and has no pilot or copilot variant, unlike the
        /// heading, pitch and roll entries.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsWindSpeedKts =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/wind_speed_kts", Units = "kts", Description =
"The current wind speed, in knots", Frequency = DefaultFrequency};
        #endregion
        
        #region GAUGES/actuators
        /// <summary>
        /// The region is titled actuators, but these DataRef paths still sit under
        /// gauges/indicators. The path string, not the region, decides which dataref the element
        /// addresses.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsSuction1Ratio =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/suction_1_ratio", Units = "ratio", Description =
"The engine driven pressure of pump 1, driving backup gyros.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// The numeric suffix in the path (_1, _2) selects the pump; the two suction entries
        /// otherwise share the same unit label and Description text.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsSuction2Ratio =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/suction_2_ratio", Units = "ratio", Description =
"The engine driven pressure of pump 1, driving backup gyros.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Total energy rate carries the "feet/min" label, the only vertical-rate unit in this
        /// file. Per its Description it combines climb with the exchange of airspeed.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsTotalEnergyFpm =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/total_energy_fpm", Units = "feet/min", Description =
"This is the aircraft's Total Energy Rate, that is, climb + airspeed exchange.", Frequency = DefaultFrequency};

        /// <summary>
        /// Water ratio uses the "ratio" label, like the suction entries, and has no numbered
        /// variant.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsWaterRatio =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/water_ratio", Units = "ratio", Description =
"The pressure of pump driving the suction bottles.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Sideslip sign from the Description: -3 means the heading sits three units left of the
        /// ground track, and +3 means three to the right.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsSideslipDegrees =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/sideslip_degrees", Units = "ratio", Description =
"The angle of the heading with respect to the ground track (drift). Negative numbers to the left; positive to the right.", Frequency = DefaultFrequency};

        /// <summary>
        /// Prop sync sign from the Description: a positive reading means the props' RPM should be
        /// reduced to bring them into sync, while zero means no deviation.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsPropSyncDegrees =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/prop_sync_degrees", Units = "ratio", Description =
"Prop sync deviation: positive number indicates that the props need to be reduced the RPM.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// The ground track pilot and copilot entries share one Description text; the DataRef
        /// suffix is the only difference between them.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsGroundTrackMagPilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/ground_track_mag_pilot", Units = "ratio", Description =
"The ground track, a.k.a. the intended direction, as put into the pilots map and nav instruments...same convention, but dataref is accurate for any aircraft.", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2GaugesIndicatorsGroundTrackMagCopilot =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/ground_track_mag_copilot", Units = "ratio", Description =
"The ground track, a.k.a. the intended direction, as put into the pilots map and nav instruments...same convention, but dataref is accurate for any aircraft.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Max mach expressed as indicated airspeed at the current altitude, in knots. It changes
        /// with altitude even when the mach limit itself stays fixed.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsMaxMachNumberInKias =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/max_mach_number_in_kias", Units = "kts", Description =
"Max allowable mach number in indicated airspeed (at current altitude). Above this speed you risk damage to the airframe from the physical force of the air.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Per the Description, this reports the lower of the max-mach speed and the structural
        /// VNE, in IAS. For example, if max mach gives 300 kts and VNE is 280 kts, the dataref
        /// reads 280.
        /// </summary>
        public static DataRefElement Cockpit2GaugesIndicatorsMaxMachNumberOrSpeedKias =>
            new DataRefElement {DataRef =
"sim/cockpit2/gauges/indicators/max_mach_number_or_speed_kias", Units = "kts", Description =
"Max allowable speed: like the above, but limited by the actual physical structural VNE if less than max mach, in IAS", Frequency = DefaultFrequency};
        #endregion

        #region hydraulics/indicators
        /// <summary>
        /// Hydraulic pressure is labelled "hPa". Systems 1 and 2 are separate datarefs chosen by
        /// the trailing number in the path.
        /// </summary>
        public static DataRefElement Cockpit2HydraulicsIndicatorsHydraulicPressure1 =>
            new DataRefElement {DataRef =
"sim/cockpit2/hydraulics/indicators/hydraulic_pressure_1", Units = "hPa", Description = "The hydraulic presssure in system 1, in hPa", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Second hydraulic system; same unit label and pattern as system 1.
        /// </summary>
        public static DataRefElement Cockpit2HydraulicsIndicatorsHydraulicPressure2 =>
            new DataRefElement {DataRef =
"sim/cockpit2/hydraulics/indicators/hydraulic_pressure_2", Units = "hPa", Description = "The hydraulic presssure in system 2, in hPa", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Fluid quantity is a "ratio", unlike the hPa pressure entries above, so the pressure and
        /// quantity values are on different scales.
        /// </summary>
        public static DataRefElement Cockpit2HydraulicsIndicatorsHydraulicFluidRatio1 =>
            new DataRefElement {DataRef =
"sim/cockpit2/hydraulics/indicators/hydraulic_fluid_ratio_1", Units = "ratio", Description = "The hydraulic fluid quantity in system 1, in ratio", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Fluid ratio for system 2, matching the system 1 entry in every field but the path and
        /// Description number.
        /// </summary>
        public static DataRefElement Cockpit2HydraulicsIndicatorsHydraulicFluidRatio2 =>
            new DataRefElement {DataRef =
"sim/cockpit2/hydraulics/indicators/hydraulic_fluid_ratio_2", Units = "ratio", Description = "The hydraulic fluid quantity in system 2, in ratio", Frequency = DefaultFrequency};
        #endregion


        #region Ice
        /// <summary>
        /// Written on a single line, but it behaves exactly like the multi-line entries: a new
        /// element on each read. It addresses the whole-aircraft anti-ice switch.
        /// </summary>
        public static DataRefElement Cockpit2IceIceAllOn => new DataRefElement { DataRef = "sim/cockpit2/ice/ice_all_on", Units = "bool", Description = "This turns on or off the anti-ice protection of the entire aircraft.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// The anti-ice entries all carry the "bool" label: each dataref is an on/off switch for
        /// one heater or system.
        /// </summary>
        public static DataRefElement Cockpit2IceIceInletHeatOn =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_inlet_heat_on", Units = "bool", Description =
                "this turns on or off the engine inlet heat.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Prop heat switch; same bool pattern as the inlet heat entry above.
        /// </summary>
        public static DataRefElement Cockpit2IceIcePropHeatOn =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_prop_heat_on", Units = "bool", Description =
                "This turns on or off the prop heat.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Per the Description, a single window heat switch covers both the pilot and copilot
        /// windows, unlike pitot and AOA heat, which have separate pilot and copilot entries.
        /// </summary>
        public static DataRefElement Cockpit2IceIceWindowHeatOn =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_window_heat_on", Units = "bool", Description =
                "This turns on or off the pilot and copilot window anti-fog heating.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// The pitot heat pair is split by pilot or copilot suffix, so the two sides can be
        /// switched independently.
        /// </summary>
        public static DataRefElement Cockpit2IceIcePitotHeatOnPilot =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_pitot_heat_on_pilot", Units = "bool", Description =
                "This turns on or off the pilot's pitot heat.", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2IceIcePitotHeatOnCopilot =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_pitot_heat_on_copilot", Units = "bool", Description =
                "This turns on or off the copilot's pitot heat.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// The pilot AOA heat path has no _pilot suffix, while the copilot entry below adds
        /// _copilot. Code that builds paths from a side suffix cannot assume symmetry here.
        /// </summary>
        public static DataRefElement Cockpit2IceIceAOAHeatOn =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_AOA_heat_on", Units = "bool", Description =
                "This turns on or off the pilot's AOA probe heat.", Frequency = DefaultFrequency};
        
        public static DataRefElement Cockpit2IceIceAOAHeatOnCopilot =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_AOA_heat_on_copilot", Units = "bool", Description =
                "This turns on or off the copilot's AOA probe heat.", Frequency = DefaultFrequency};

        /// <summary>
        /// Surface heat comes in three switches: this overall one and the left-only and right-only
        /// ones below. They are separate datarefs, and nothing here links their states.
        /// </summary>
        public static DataRefElement Cockpit2IceIceSurfceHeatOn =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_surfce_heat_on", Units = "bool", Description =
                "This turns on or off the surface heat.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Left-wing-only surface heat, per its Description.
        /// </summary>
        public static DataRefElement Cockpit2IceIceSurfceHeatLeftOn =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_surfce_heat_left_on", Units = "bool", Description =
                "This turns on or off the surface heat on the left wing only.", Frequency = DefaultFrequency};

        /// <summary>
        /// Right-wing-only counterpart of the previous entry.
        /// </summary>
        public static DataRefElement Cockpit2IceIceSurfceHeatRightOn =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_surfce_heat_right_on", Units = "bool", Description =
                "This turns on or off the surface heat on the right wing only.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Pneumatic boots are a separate switch from the heated-surface entries above.
        /// </summary>
        public static DataRefElement Cockpit2IceIceSurfaceBootOn =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_surface_boot_on", Units = "bool", Description =
                "This turns on or off the pneumatic surface boots (inflate and deflate)", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Per its Description, this switch enables automatic heat control driven by air
        /// temperature and power output, despite the ignite wording in the path.
        /// </summary>
        public static DataRefElement Cockpit2IceIceAutoIgniteOn =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_auto_ignite_on", Units = "bool", Description =
                "This turns on or off the automatic heat control, that automatically adjusts the heat output based on air temp and power output.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Ice detector on/off; the last entry in the anti-ice group.
        /// </summary>
        public static DataRefElement Cockpit2IceIceDetectOn =>
            new DataRefElement {DataRef = "sim/cockpit2/ice/ice_detect_on", Units = "bool", Description =
                "This turns on or off the ice detector.", Frequency = DefaultFrequency};
        #endregion


        #region pressurization
        /// <summary>
        /// Although labelled "ratio", the Description defines discrete codes: writing 2 selects
        /// normal bleed air, and 0 turns the system off.
        /// </summary>
        public static DataRefElement Cockpit2PressurizationActuatorsBleedAirMode =>
            new DataRefElement {DataRef = "sim/cockpit2/pressurization/actuators/bleed_air_mode", Units = "ratio", Description =
                "This drives the engine bleed air system: 0 is off, 1 is low, 2 is normal, and 3 is high.", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Dump-all switch, "bool": on dumps the whole cabin pressure, per the Description.
        /// </summary>
        public static DataRefElement Cockpit2PressurizationActuatorsDumpAllOn =>
            new DataRefElement {DataRef = "sim/cockpit2/pressurization/actuators/dump_all_on", Units = "bool", Description =
                "This dumps the entire cabin air pressure. (You die from suffocation)", Frequency = DefaultFrequency};
        
        /// <summary>
        /// Despite the _on ending, the Units label is "ft" and the Description mentions MSL. The
        /// value is therefore read as an altitude in feet above mean sea level rather than as a
        /// switch state.
        /// </summary>
        public static DataRefElement Cockpit2PressurizationActuatorsDumpToAltitudeOn =>
            new DataRefElement {DataRef = "sim/cockpit2/pressurization/actuators/dump_to_altitude_on", Units = "ft", Description =
                "This is a fail safe to assure the cabin is always safe for humans inside the plane without pilot intervention, in MSL.", Frequency = DefaultFrequency};
        #endregion

        #endregion
    }
}
