/*
 * Defines part of the partial DataRefs class: a catalogue of X-Plane dataref descriptors for radio
 * indicators, navigation source selectors, DME and RMI switches, audio and marker panels, and
 * anti-ice and pitot heat switches. Each static property is expression-bodied, so every read
 * builds a fresh DataRefElement holding a dataref path, a unit label, description text and a
 * Frequency copied from the shared seconds_too_fast field at that moment. No property keeps state
 * between reads, and that field, declared at the end, is the only state they share. Entries whose
 * names end in 2 repeat their sibling's description but point at another path, such as
 * sim/cockpit2 instead of sim/cockpit, or actuators instead of indicators.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        #region Generated File
        /// <summary>
        /// The four glideslope entries share units and description text, so only the DataRef path
        /// tells nav1, nav2, gps and gps2 apart. Code that looks an entry up by description alone
        /// would collapse all four into one.
        /// </summary>
        public static DataRefElement CockpitRadiosNav1SlopeDegt => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/nav1_slope_deg", Units = "radians", Description = "Glideslope indicator value in degrees", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosNav2SlopeDegt => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/nav2_slope_deg", Units = "radians", Description = "Glideslope indicator value in degrees", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosGpsSlopeDegt => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/gps_slope_deg", Units = "radians", Description = "Glideslope indicator value in degrees", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosGps2SlopeDegt => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/gps2_slope_deg", Units = "radians", Description = "Glideslope indicator value in degrees", Frequency = seconds_too_fast };
        /// <summary>
        /// Because this is an expression-bodied property, each access returns a new instance.
        /// Changing Units or Frequency on a returned element does not affect the next caller.
        /// </summary>
        public static DataRefElement CockpitRadiosTransponderCode => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/transponder_code", Units = "number", Description = "Current transponder code being transmitted", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosTransponderId => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/transponder_id", Units = "boolean", Description = "Squawk ident speical pulse currently being returned", Frequency = seconds_too_fast };
        /// <summary>
        /// The description gives the range 0 for off and 1 for on, while the units field reads
        /// float. Consumers should expect in-between values rather than a strict boolean.
        /// </summary>
        public static DataRefElement CockpitRadiosTransponderLight => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/transponder_light", Units = "float", Description = "Amount of backlighting of the transponder 0=off 1=on", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosTransponderBrightness => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/transponder_brightness", Units = "ratio", Description = "Brightness of transponder as percentage", Frequency = seconds_too_fast };
        /// <summary>
        /// The enum mapping lives only in the Description text. For example, a raw value of 2 is
        /// read as altitude reporting, and 0 as standby.
        /// </summary>
        public static DataRefElement CockpitRadiosTransponderMode => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/transponder_mode", Units = "enum", Description = "(0=standby, 1 = normal, 2 = altitude reporting)", Frequency = seconds_too_fast };
        /// <summary>
        /// The indicators path is used here. The sibling ending in 2 on the next line carries the
        /// same description but reads the actuators path.
        /// </summary>
        public static DataRefElement CockpitRadiosNav1CardinalDir => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/nav1_cardinal_dir", Units = "degrees_mag", Description = "Current cardinal heading on the nav1 radio", Frequency = seconds_too_fast };
        /// <summary>
        /// Same description as the entry above, but the path is under radios/actuators, so the two
        /// elements address different datarefs.
        /// </summary>
        public static DataRefElement CockpitRadiosNav1CardinalDir2 => new DataRefElement { DataRef = "sim/cockpit2/radios/actuators/nav1_cardinal_dir", Units = "degrees_mag", Description = "Current cardinal heading on the nav1 radio", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosNav2CardinalDir => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/nav2_cardinal_dir", Units = "degrees_mag", Description = "Current cardinal heading on the nav2 radio", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosNav2CardinalDir2 => new DataRefElement { DataRef = "sim/cockpit2/radios/actuators/nav2_cardinal_dir", Units = "degrees_mag", Description = "Current cardinal heading on the nav2 radio", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosAdf1CardinalDir => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/adf1_cardinal_dir", Units = "degrees_mag", Description = "Current cardinal heading on the adf1 radio", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosAdf1CardinalDir2 => new DataRefElement { DataRef = "sim/cockpit2/radios/actuators/adf1_cardinal_dir", Units = "degrees_mag", Description = "Current cardinal heading on the adf1 radio", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosAdf2CardinalDir => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/adf2_cardinal_dir", Units = "degrees_mag", Description = "Current cardinal heading on the adf2 radio", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosAdf2CardinalDir2 => new DataRefElement { DataRef = "sim/cockpit2/radios/actuators/adf2_cardinal_dir", Units = "degrees_mag", Description = "Current cardinal heading on the adf2 radio", Frequency = seconds_too_fast };
        /// <summary>
        /// The five HasDme entries cover nav1, nav2, adf1, adf2 and dme5. That is the same order as
        /// the DME radio selector indices further down, which run from 0 for nav1 to 4 for dme5.
        /// </summary>
        public static DataRefElement CockpitRadiosNav1HasDme => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/nav1_has_dme", Units = "boolean", Description = "has DME?", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosNav2HasDme => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/nav2_has_dme", Units = "boolean", Description = "has DME?", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosAdf1HasDme => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/adf1_has_dme", Units = "boolean", Description = "has DME?", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosAdf2HasDme => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/adf2_has_dme", Units = "boolean", Description = "has DME?", Frequency = seconds_too_fast };
        /// <summary>
        /// The dme5 source has only this HasDme entry in this part. It has no cardinal direction or
        /// slope entry here.
        /// </summary>
        public static DataRefElement CockpitRadiosDme5HasDme => new DataRefElement { DataRef = "sim/cockpit2/radios/indicators/dme5_has_dme", Units = "boolean", Description = "has DME?", Frequency = seconds_too_fast };
        /// <summary>
        /// The description says the value is packed as individual bits even though the units read
        /// degrees. This element only carries strings, so any bit handling has to happen wherever
        /// the value is consumed.
        /// </summary>
        public static DataRefElement CockpitRadiosObsMag => new DataRefElement { DataRef = "sim/cockpit/radios/obs_mag", Units = "degrees", Description = "Packed obs_mag - 12 individual bits indicating true/invalid", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosGearAudioWorking => new DataRefElement { DataRef = "sim/cockpit/radios/gear_audio_working", Units = "ratio", Description = "Marker Lights", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosMarkerAudioWorking => new DataRefElement { DataRef = "sim/cockpit/radios/marker_audio_working", Units = "ratio", Description = "Marker Lights", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosApSrc => new DataRefElement { DataRef = "sim/cockpit/radios/ap_src", Units = "ratio", Description = "Returns AP_SRC_SELECT_OFF if the autopilot is not operating00001_context3d_test.png", Frequency = seconds_too_fast };
        /// <summary>
        /// Selector values follow the Description text. For example, 2 means adf 1 on, 4 means com
        /// 1 on, and 5 means adf1 off, seven values in all from 0 to 6.
        /// </summary>
        public static DataRefElement CockpitRadiosNavComAdfMode => new DataRefElement { DataRef = "sim/cockpit/radios/com1_nav1_adf1_mode", Units = "enum", Description = "0 - nav 1 on, 1 - nav 2 on, 2 - adf 1 on, 3 - adf 2 on, 4 - com 1 on, 5 - adf1 off, 6 - adf2 off", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosGpsHasGlideslope => new DataRefElement { DataRef = "sim/cockpit/radios/gps_has_glideslope", Units = "boolean", Description = "True / false", Frequency = seconds_too_fast };
        public static DataRefElement CockpitRadiosGps2HasGlideslope => new DataRefElement { DataRef = "sim/cockpit/radios/gps2_has_glideslope", Units = "boolean", Description = "True / false", Frequency = seconds_too_fast };
        /// <summary>
        /// A value of 4 selects dme5, which pairs with the CockpitRadiosDme5HasDme entry. Likewise
        /// 0 pairs with nav1 and CockpitRadiosNav1HasDme.
        /// </summary>
        public static DataRefElement CockpitSwitchesDMERadioSelector => new DataRefElement { DataRef = "sim/cockpit/switches/dme_radio_selector", Units = "enum", Description = "Radios the DME on: 0=nav1,1=nav2,2=adf1,3=adf2,4=dme5", Frequency = seconds_too_fast };
        /// <summary>
        /// This is a two-state enum, with 0 for distance and 1 for time, rather than a boolean unit
        /// label.
        /// </summary>
        public static DataRefElement CockpitSwitchesDMEDistanceOrTime => new DataRefElement { DataRef = "sim/cockpit/switches/dme_distance_or_time", Units = "enum", Description = "0=distance,1=time", Frequency = seconds_too_fast };
        /// <summary>
        /// The HSI ordering interleaves sources: 1 is GPS and 2 is NAV2. It is not grouped by radio
        /// type, so code mapping indices to sources must follow this order exactly.
        /// </summary>
        public static DataRefElement CockpitSwitchesHSISelector => new DataRefElement { DataRef = "sim/cockpit/switches/HSI_selector", Units = "enum", Description = "Source for HSI: 0=NAV1,1=GPS,2=NAV2,3=GPS2", Frequency = seconds_too_fast };
        /// <summary>
        /// Same mapping as above, read from the sim/cockpit2 path instead of sim/cockpit.
        /// </summary>
        public static DataRefElement CockpitSwitchesHSISelector2 => new DataRefElement { DataRef = "sim/cockpit2/switches/HSI_selector", Units = "enum", Description = "Source for HSI: 0=NAV1,1=GPS,2=NAV2,3=GPS2", Frequency = seconds_too_fast };
        /// <summary>
        /// RMI selector numbering reserves 0 for none, so nav1 is 1 and adf2 is 4. This is offset
        /// by one from the needle selectors below, where vor1 is 0 and adf2 is 3.
        /// </summary>
        public static DataRefElement CockpitSwitchesRMISelector => new DataRefElement { DataRef = "sim/cockpit/switches/RMI_selector", Units = "enum", Description = "Radio tuned for RMI: 0=none,1=nav1,2=nav2,3=adf1,4=adf2", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesRMISelector2 => new DataRefElement { DataRef = "sim/cockpit2/switches/RMI_selector", Units = "enum", Description = "Radio tuned for RMI: 0=none,1=nav1,2=nav2,3=adf1,4=adf2", Frequency = seconds_too_fast };
        /// <summary>
        /// The left and right needle selectors share one mapping, from 0 for vor1 to 3 for adf2.
        /// Only the L or R in the path separates them.
        /// </summary>
        public static DataRefElement CockpitSwitchesRMILVorAdfSelector => new DataRefElement { DataRef = "sim/cockpit/switches/RMI_L_vor_adf_selector", Units = "enum", Description = "What the left RMI needle is set to: 0=vor1,1=vor2,2=adf1,3=adf2", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesRMILVorAdfSelector2 => new DataRefElement { DataRef = "sim/cockpit2/switches/RMI_L_vor_adf_selector", Units = "enum", Description = "What the left RMI needle is set to: 0=vor1,1=vor2,2=adf1,3=adf2", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesRMIRVorAdfSelector => new DataRefElement { DataRef = "sim/cockpit/switches/RMI_R_vor_adf_selector", Units = "enum", Description = "What the right RMI needle is set to: 0=vor1,1=vor2,2=adf1,3=adf2", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesRMIRVorAdfSelector2 => new DataRefElement { DataRef = "sim/cockpit2/switches/RMI_R_vor_adf_selector", Units = "enum", Description = "What the right RMI needle is set to: 0=vor1,1=vor2,2=adf1,3=adf2", Frequency = seconds_too_fast };
        /// <summary>
        /// The description gives a range of 0 to 3 but no mapping. Only the left and right EFIS
        /// paths distinguish this entry from the next one.
        /// </summary>
        public static DataRefElement CockpitSwitchesEFISDme1Selector => new DataRefElement { DataRef = "sim/cockpit/switches/EFIS_dme1_selector", Units = "enum", Description = "what the dme described at the left efis is tuned to (0-3)", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesEFISDme2Selector => new DataRefElement { DataRef = "sim/cockpit/switches/EFIS_dme2_selector", Units = "enum", Description = "what the dme described at the right efis is tuned to (0-3)", Frequency = seconds_too_fast };
        /// <summary>
        /// Although grouped under the Switches names, this path sits under sim/cockpit/electrical.
        /// The description gives a 0 to 1 range.
        /// </summary>
        public static DataRefElement CockpitSwitchesMarkerPanelOut => new DataRefElement { DataRef = "sim/cockpit/electrical/marker_panel_out", Units = "ratio", Description = "Marker panel, 0 to 1", Frequency = seconds_too_fast };
        /// <summary>
        /// This entry uses the sim/cockpit2/switches path and shares the 0 to 1 ratio range of the
        /// marker panel entry above.
        /// </summary>
        public static DataRefElement CockpitSwitchesAudioPanelOut => new DataRefElement { DataRef = "sim/cockpit2/switches/audio_panel_out", Units = "ratio", Description = "Audio panel, 0 to 1      Overhead support for all Rauscher Aero audio panels", Frequency = seconds_too_fast };
        /// <summary>
        /// The anti-ice and heat entries from here down all declare boolean units. Most read
        /// sim/cockpit/switches paths, and the variants ending in 2 read sim/cockpit2/switches
        /// paths.
        /// </summary>
        public static DataRefElement CockpitSwitchesAntiIceOn => new DataRefElement { DataRef = "sim/cockpit/switches/anti_ice_on", Units = "boolean", Description = "Master anti-icing switch", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesAntiIceInletHeat => new DataRefElement { DataRef = "sim/cockpit/switches/anti_ice_inlet_heat", Units = "boolean", Description = "Engine air inlet heat switches.  Important, path, pitot, etc.", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesAntiIcePropHeat => new DataRefElement { DataRef = "sim/cockpit/switches/anti_ice_prop_heat", Units = "boolean", Description = "Propeller heat switches by prop", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesAntiIceWindowHeat => new DataRefElement { DataRef = "sim/cockpit/switches/anti_ice_window_heat", Units = "boolean", Description = "Window heat switches", Frequency = seconds_too_fast };
        /// <summary>
        /// The description marks this dataref as writable. The element itself only holds the path,
        /// so writing depends on whatever consumes it.
        /// </summary>
        public static DataRefElement CockpitSwitchesPitotHeatOn => new DataRefElement { DataRef = "sim/cockpit/switches/pitot_heat_on", Units = "boolean", Description = "Pitot heat switch. Boolean. Writable.", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesPitotHeatOn2 => new DataRefElement { DataRef = "sim/cockpit2/switches/pitot_heat_on", Units = "boolean", Description = "Pitot heat switch. Boolean. Writable.", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesAntiIceAOAHeat => new DataRefElement { DataRef = "sim/cockpit/switches/anti_ice_AOA_heat", Units = "boolean", Description = "Boolean. angle of attach icing?", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesAntiIceAOAHeat2 => new DataRefElement { DataRef = "sim/cockpit2/switches/anti_ice_AOA_heat", Units = "boolean", Description = "Boolean. angle of attach icing?", Frequency = seconds_too_fast };
        /// <summary>
        /// The general surface heat switch has separate left and right entries on the next two
        /// lines, each with its own path.
        /// </summary>
        public static DataRefElement CockpitSwitchesAntiIceSurfHeat => new DataRefElement { DataRef = "sim/cockpit/switches/anti_ice_surf_heat", Units = "boolean", Description = "Boolean for whether surface heat is on. Dataref. Writable.", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesAntiIceSurfHeatLeft => new DataRefElement { DataRef = "sim/cockpit/switches/anti_ice_surf_heat_left", Units = "boolean", Description = "Boolean. Dataref. Writable.", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesAntiIceSurfHeatRight => new DataRefElement { DataRef = "sim/cockpit/switches/anti_ice_surf_heat_right", Units = "boolean", Description = "Boolean. Dataref. Writable.", Frequency = seconds_too_fast };
        public static DataRefElement CockpitSwitchesAntiIceSurfBoot => new DataRefElement { DataRef = "sim/cockpit/switches/anti_ice_surf_boot", Units = "boolean", Description = "Boolean. Not sure what this does, but it was in X-Plane 9 datarefs when it was elect only.", Frequency = seconds_too_fast };
        /// <summary>
        /// Like every entry above, Frequency is copied from seconds_too_fast when the property is
        /// read, not when the class loads.
        /// </summary>
        public static DataRefElement CockpitSwitchesAntiIceAutoIgnite => new DataRefElement { DataRef = "sim/cockpit/switches/anti_ice_auto_ignite", Units = "boolean", Description = "Bolean? Igition during auto anti-ice is commanded to operate during any in-flight icing condition", Frequency = seconds_too_fast };
        #endregion
        #region Helpers

        /// <summary>
        /// This field is static, not const or readonly, and starts at 0. Every property reads it at
        /// access time, so assigning it changes Frequency only on elements created afterwards.
        /// Elements already returned keep the int value they copied.
        /// </summary>
        static int seconds_too_fast = 0;
        #endregion
    }
}
