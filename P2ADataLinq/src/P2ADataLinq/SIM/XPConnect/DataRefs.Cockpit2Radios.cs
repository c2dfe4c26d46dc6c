/*
 * Lists simulator radio datarefs from the cockpit2/radios path as static, read-only properties of
 * the partial DataRefs class. Each getter builds a new DataRefElement on every read and fills in
 * four things: the dataref path string, a units label, a readable description and the shared
 * DefaultFrequency. Nothing is cached between reads, so a caller can keep or change the element it
 * gets back without affecting any other caller. The actuator entries report which radio the
 * copilot (right) side has selected. The indicator entries report bearings, TO/FROM and glideslope
 * flags, needle deviations, DME availability and DME distance.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// Property names follow the dataref path: the "sim/" prefix is dropped and each remaining
        /// segment or underscore word is Pascal-cased. For example,
        /// "sim/cockpit2/radios/indicators/nav1_bearing_deg_mag" becomes
        /// Cockpit2RadiosIndicatorsNav1BearingDegMag. The DataRef string, not the property name, is
        /// what identifies the simulator value, so a new entry only works if its path text is
        /// exact. A mismatch between name and path goes unnoticed here because nothing compares the
        /// two.
        /// </summary>
        public static DataRefElement Cockpit2RadiosActuatorsAdf2RightFrequencyHz
        {
            // The expression-bodied getter runs the object initializer on every access, so two
            // reads return separate elements with equal contents. A change a caller makes to one
            // element, such as a different Frequency, stays with that element, and the next read
            // of this property returns the listed values again.
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/actuators/adf2_right_frequency_hz",
                Units = "MHz",
                Description = "ADF2 active frequency, right-side display driven by first officer/copilot",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The path keeps the upper-case "DME" segment exactly as written, while the property name
        /// uses "Dme". Only the DataRef text carries the value's identity, so the path's casing has
        /// to stay as it is even though the C# name differs.
        /// </summary>
        public static DataRefElement Cockpit2RadiosActuatorsDmeRightFrequencyHz
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/actuators/DME_right_frequency_hz",
                Units = "MHz",
                Description = "DME right (copilot's) frequency setting, 0=NAV1 2=NAV3",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The right-is-selected entries come one per radio: NAV1, NAV2, COM1, COM2, ADF1, ADF2 and
        /// DME. Each one differs only in its path and description. Their Units value "enum" is a
        /// text label stored with the element, and nothing in these properties reads or converts
        /// the value it describes.
        /// </summary>
        public static DataRefElement Cockpit2RadiosActuatorsNav1RightIsSelected
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/actuators/nav1_right_is_selected",
                Units = "enum",
                Description = "NAV1 is active on the right (copilot)'s instruments ",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosActuatorsNav2RightIsSelected
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/actuators/nav2_right_is_selected",
                Units = "enum",
                Description = "NAV2 is active on the right (copilot)'s instruments",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The COM entries follow the NAV pattern. The path segment changes from nav to com, and
        /// the description names the radio active on the copilot's instruments.
        /// </summary>
        public static DataRefElement Cockpit2RadiosActuatorsCom1RightIsSelected
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/actuators/com1_right_is_selected",
                Units = "enum",
                Description = "COM1 is active on the right (copilot)'s instruments",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosActuatorsCom2RightIsSelected
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/actuators/com2_right_is_selected",
                Units = "enum",
                Description = "COM2 is active on the right (copilot)'s instruments",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosActuatorsAdf1RightIsSelected
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/actuators/adf1_right_is_selected",
                Units = "enum",
                Description = "ADF1 is active on the right (copilot)'s instruments",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosActuatorsAdf2RightIsSelected
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/actuators/adf2_right_is_selected",
                Units = "enum",
                Description = "ADF2 is active on the right (copilot)'s instruments",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// This is the last actuator entry. The properties after it read from the indicators branch
        /// of the same radios path, so their names switch from Actuators to Indicators to match.
        /// </summary>
        public static DataRefElement Cockpit2RadiosActuatorsDmeRightIsSelected
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/actuators/DME_right_is_selected",
                Units = "enum",
                Description = "DME right (copilot's) is selected",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The bearing entries are labelled in degrees and named "deg_mag", so each reports a
        /// bearing to the tuned station. There is one entry per source: NAV1, NAV2, ADF1, ADF2, GPS
        /// and GPS2. Each source has a matching relative-bearing entry further down that is
        /// measured off the aircraft nose instead.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1BearingDegMag
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_bearing_deg_mag",
                Units = "degrees",
                Description = "Actual bearing to NAV1's station",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsNav2BearingDegMag
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_bearing_deg_mag",
                Units = "degrees",
                Description = "Actual bearing to NAV2's station",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsAdf1BearingDegMag
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/adf1_bearing_deg_mag",
                Units = "degrees",
                Description = "Actual bearing to ADF1's station",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsAdf2BearingDegMag
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/adf2_bearing_deg_mag",
                Units = "degrees",
                Description = "Actual bearing to ADF2's station",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The comma after DefaultFrequency is allowed in a C# object initializer and has no
        /// effect. This entry builds the same shape of element as its neighbours.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsGpsBearingDegMag
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/gps_bearing_deg_mag",
                Units = "degrees",
                Description = "GPS bearing",
                Frequency = DefaultFrequency,
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsGps2BearingDegMag
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/gps2_bearing_deg_mag",
                Units = "degrees",
                Description = "GPS 2 bearing",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// Per its description, this value runs 0 to 360 clockwise from the nose. A reading of 90
        /// puts the station off the right wing, 180 puts it behind, 270 puts it off the left wing,
        /// and 359 puts it just left of the nose rather than far to one side. Code that compares
        /// two such readings has to allow for the wrap between 359 and 0.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1RelativeBearingDeg
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_relative_bearing_deg",
                Units = "degrees",
                Description = "nav 1 angle off the aircraft nose, 0-360, clockwise",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsNav2RelativeBearingDeg
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_relative_bearing_deg",
                Units = "degrees",
                Description = "nav 2 angle off the aircraft nose, 0-360, clockwise",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsAdf1RelativeBearingDeg
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/adf1_relative_bearing_deg",
                Units = "degrees",
                Description = "adf 1 angle off the aircraft nose, 0-360, clockwise",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsAdf2RelativeBearingDeg
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/adf2_relative_bearing_deg",
                Units = "degrees",
                Description = "adf 2 angle off the aircraft nose, 0-360, clockwise",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The GPS and GPS2 relative-bearing descriptions state no range or direction, unlike the
        /// NAV and ADF ones. Nothing here fixes a convention for them.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsGpsRelativeBearingDeg
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/gps_relative_bearing_deg",
                Units = "degrees",
                Description = "GPS relative bearing",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsGps2RelativeBearingDeg
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/gps2_relative_bearing_deg",
                Units = "degrees",
                Description = "GPS 2 relative bearing",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The TO/FROM flags come as four entries: NAV1 and NAV2, each for the pilot's and the
        /// copilot's HSI. The NAV1 and NAV2 entries for the same seat carry identical description
        /// text, so only the DataRef path tells them apart, for example when elements are listed or
        /// logged by description.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1FlagFromToPilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_flag_from_to_pilot",
                Units = "flag",
                Description = "TRUE if the nav flag is showing 'TO' on the pilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsNav2FlagFromToPilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_flag_from_to_pilot",
                Units = "flag",
                Description = "TRUE if the nav flag is showing 'TO' on the pilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The copilot versions repeat the pilot entries with "copilot" in the path. A reading of
        /// TRUE means the copilot's HSI shows TO, per the description.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1FlagFromToCopilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_flag_from_to_copilot",
                Units = "flag",
                Description = "TRUE if the nav flag is showing 'TO' on the copilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsNav2FlagFromToCopilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_flag_from_to_copilot",
                Units = "flag",
                Description = "TRUE if the nav flag is showing 'TO' on the copilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// By its description, TRUE means the glideslope indication is off scale and FALSE means it
        /// is not. The "enum" units label is only text, and nothing in this property changes how
        /// the value is read.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1FlagGlideslope
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_flag_glideslope",
                Units = "enum",
                Description = "TRUE if the nav flag is showing off scale on the glideslope, FALSE if it's not",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsNav2FlagGlideslope
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_flag_glideslope",
                Units = "enum",
                Description = "TRUE if the nav flag is showing off scale on the glideslope, FALSE if it's not",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The description lists the codes for this value. A reading of 0 means the horizontal
        /// display is off, 1 means NAV1 drives it and 2 means ILS1 drives it. The NAV2 entry below
        /// uses the same codes, with NAV2 and ILS2 in place of NAV1 and ILS1.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1DisplayHorizontal
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_display_horizontal",
                Units = "enum",
                Description = "0 = off, 1 = NAV1, 2 = ILS1",
                Frequency = DefaultFrequency
            };
        }
        
        public static DataRefElement Cockpit2RadiosIndicatorsNav2DisplayHorizontal
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_display_horizontal",
                Units = "enum",
                Description = "0 = off, 1 = NAV2, 2 = ILS2",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The + operators join the string literals into one Description value, and no spaces or
        /// line breaks are added between the pieces. To change the text for one option, edit its
        /// literal in place. The value this entry describes is an integer code chosen from the
        /// options listed.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1DisplayVertical
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_display_vertical",
                Units = "enum",
                Description = "What do we use to drive the vertical display in the pilot's pilots's HSI?" +
                              "1 = use nav 2 for glideslope" +
                              "0 = off" +
                              "1 = use nav 1 for glideslope" +
                              "2 = use ILS 1 for glideslope" +
                              "3 = use ILS 2 for glideslope" +
                              "4 = use MLS for glideslope",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// This entry repeats NAV1's description word for word. Code that shows or matches on
        /// Description cannot tell the two vertical-display entries apart, and the DataRef path is
        /// the only field that does.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav2DisplayVertical
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_display_vertical",
                Units = "enum",
                Description = "What do we use to drive the vertical display in the pilot's pilots's HSI?" +
                              "1 = use nav 2 for glideslope" +
                              "0 = off" +
                              "1 = use nav 1 for glideslope" +
                              "2 = use ILS 1 for glideslope" +
                              "3 = use ILS 2 for glideslope" +
                              "4 = use MLS for glideslope",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The deviation entries use "dots" as their unit label, the needle scale on the display.
        /// Pilot and copilot each have four horizontal entries (NAV1, NAV2, GPS, GPS2), and each
        /// seat-and-source pair is a separate path.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1HdefDotsPilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_hdef_dots_pilot",
                Units = "dots",
                Description = "Horizontal deviation needle on pilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsNav2HdefDotsPilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_hdef_dots_pilot",
                Units = "dots",
                Description = "Horizontal deviation needle on pilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The GPS horizontal-deviation entries describe the needle on the pilot's EFIS, not the
        /// HSI named for NAV1 and NAV2. The path naming stays the same either way, with gps or gps2
        /// in place of nav1 or nav2.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsGpsHdefDotsPilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/gps_hdef_dots_pilot",
                Units = "dots",
                Description = "Horizontal deviation needle on pilot's EFIS",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsGps2HdefDotsPilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/gps2_hdef_dots_pilot",
                Units = "dots",
                Description = "Horizontal deviation needle on pilot's EFIS",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The copilot horizontal-deviation entries mirror the pilot ones. The only changes are
        /// "copilot" in the path and the seat named in the description.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1HdefDotsCopilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_hdef_dots_copilot",
                Units = "dots",
                Description = "Horizontal deviation needle on copilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsNav2HdefDotsCopilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_hdef_dots_copilot",
                Units = "dots",
                Description = "Horizontal deviation needle on copilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsGpsHdefDotsCopilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/gps_hdef_dots_copilot",
                Units = "dots",
                Description = "Horizontal deviation needle on copilot's EFIS",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsGps2HdefDotsCopilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/gps2_hdef_dots_copilot",
                Units = "dots",
                Description = "Horizontal deviation needle on copilot's EFIS",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// Vertical deviation is listed only for NAV1 and NAV2, on each seat's HSI. There are no
        /// GPS vertical-deviation entries, so code that loops over sources cannot expect one
        /// vertical entry for each horizontal one.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1VdefDotsPilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_vdef_dots_pilot",
                Units = "dots",
                Description = "Vertical deivation on the pilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsNav2VdefDotsPilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_vdef_dots_pilot",
                Units = "dots",
                Description = "Vertical deivation on the pilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The copilot vertical-deviation entries pair with the pilot ones above. There is one per
        /// NAV radio, labelled in dots like the horizontal needles.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1VdefDotsCopilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_vdef_dots_copilot",
                Units = "dots",
                Description = "Vertical deivation on the copilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsNav2VdefDotsCopilot
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_vdef_dots_copilot",
                Units = "dots",
                Description = "Vertical deivation on the copilot's HSI",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// Each has-DME entry, for NAV1, NAV2, ADF1, ADF2, GPS, GPS2 and DME, carries the same
        /// description text. Only the path names the source. Per the description, TRUE means a DME
        /// sits at that source's transmitter, and the "enum" label is only text.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1HasDme
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_has_dme",
                Units = "enum",
                Description = "TRUE if nav has a DME at its transmitter",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsNav2HasDme
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_has_dme",
                Units = "enum",
                Description = "TRUE if nav has a DME at its transmitter",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsAdf1HasDme
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/adf1_has_dme",
                Units = "enum",
                Description = "TRUE if nav has a DME at its transmitter",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsAdf2HasDme
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/adf2_has_dme",
                Units = "enum",
                Description = "TRUE if nav has a DME at its transmitter",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsGpsHasDme
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/gps_has_dme",
                Units = "enum",
                Description = "TRUE if nav has a DME at its transmitter",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsGps2HasDme
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/gps2_has_dme",
                Units = "enum",
                Description = "TRUE if nav has a DME at its transmitter",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// This entry follows the same has-DME pattern with the dme source. Its path segment is
        /// lower-case "dme_has_dme", unlike the upper-case "DME" used in the actuator paths above.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsDmeHasDme
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/dme_has_dme",
                Units = "enum",
                Description = "TRUE if nav has a DME at its transmitter",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// The distance entries are labelled in nautical miles ("nm"), one each for NAV1, NAV2,
        /// ADF1 and ADF2. Each describes the distance to that radio's station as measured by DME.
        /// The label is text only, so any conversion to other units happens outside these
        /// properties.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsNav1DmeDistanceNm
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav1_dme_distance_nm",
                Units = "nm",
                Description = "Distance to NAV1's station via localized DME",
                Frequency = DefaultFrequency
            };
        }
        
        public static DataRefElement Cockpit2RadiosIndicatorsNav2DmeDistanceNm
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/nav2_dme_distance_nm",
                Units = "nm",
                Description = "Distance to NAV2's station via localized DME",
                Frequency = DefaultFrequency
            };
        }

        public static DataRefElement Cockpit2RadiosIndicatorsAdf1DmeDistanceNm
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/adf1_dme_distance_nm",
                Units = "nm",
                Description = "Distance to ADF1's station via localized DME",
                Frequency = DefaultFrequency
            };
        }

        /// <summary>
        /// This is the last radio entry in this part of the class. A new one copies this block,
        /// sets the exact path, units and description, and keeps DefaultFrequency unless that entry
        /// needs its own rate, since every entry here reads the same shared value.
        /// </summary>
        public static DataRefElement Cockpit2RadiosIndicatorsAdf2DmeDistanceNm
        {
            get => new DataRefElement
            {
                DataRef = "sim/cockpit2/radios/indicators/adf2_dme_distance_nm",
                Units = "nm",
                Description = "Distance to ADF2's station via localized DME",
                Frequency = DefaultFrequency
            };
        }
    }
}
