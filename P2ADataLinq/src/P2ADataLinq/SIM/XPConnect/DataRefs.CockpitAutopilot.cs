/*
 * Builds a catalogue of simulator data references as static read-only properties on DataRefs. The
 * entries cover aircraft overflow values, autopilot settings and modes, Avidyne display switches,
 * and electrical state. Each getter creates a new DataRefElement on every read and fills in four
 * fields: the path string, a units label, a description and the class-wide DefaultFrequency.
 * Nothing is cached, so the properties can be read in any order and need no setup call first. A
 * caller may change a returned element without affecting any later read. The path string is what
 * tells one entry from another; units and description are free text carried alongside it.
 */
namespace P2ADataLinq.SIM.XPConnect
{
	public sealed partial class DataRefs
	{
		/// <summary>
		/// Every property in this catalogue has a getter and no setter, so callers can read an
		/// entry but cannot replace it. Each getter follows the same four-assignment pattern, which
		/// a new entry should copy.
		/// </summary>
		public static DataRefElement AircraftOverflowHasYawdampBut
		{
			get
			{
				// A new element is made per read rather than kept in a static field. Two reads of
				// this property give separate instances with equal contents, so a change a caller
				// makes to one is not seen in the other.
				DataRefElement dataRefElement = new DataRefElement();
				// The path is written without a leading slash and uses slash-separated lower
				// segments. Every path in this catalogue has that form, so keep it when adding an
				// entry.
				dataRefElement.DataRef = "aircraft/overflow/hasYawdampBut";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				// Frequency is taken from DefaultFrequency at the moment of the read, so the
				// element reflects whatever that value holds then. No entry in this catalogue sets
				// its own frequency instead.
				dataRefElement.Frequency = DefaultFrequency;
				// The element is handed back without being stored anywhere. Each read costs one
				// construction and four assignments, and a caller reading inside a loop gets a
				// fresh element on every pass.
				return dataRefElement;
			}
		}

		/// <summary>
		/// The four overflow entries whose paths begin with has use bool for both the units label
		/// and the description.
		/// </summary>
		public static DataRefElement AircraftOverflowHasLitemapTex2
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/hasLitemapTex2";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowHasTransonicAudio
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/hasTransonicAudio";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowHasPreRotate
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/hasPreRotate";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// In both the PRP and JET groups, the Lo and Hi altitude entries are labelled ft_msl. The
		/// Half and Full entries beside them are labelled bool.
		/// </summary>
		public static DataRefElement AircraftOverflowSFCAltLoPRP
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				// Units and Description are set independently, and this getter does not check one
				// against the other. Here the units read ft_msl while the description text reads
				// bool, exactly as written.
				dataRefElement.DataRef = "aircraft/overflow/SFCAltLoPRP";
				dataRefElement.Units = "ft_msl";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowSFCHalfLoPRP
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCHalfLoPRP";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowSFCFullLoPRP
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCFullLoPRP";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// This is the Hi counterpart of the AltLo entry above, with the same ft_msl units. It
		/// differs only in the Hi segment of its path.
		/// </summary>
		public static DataRefElement AircraftOverflowSFCAltHiPRP
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCAltHiPRP";
				dataRefElement.Units = "ft_msl";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowSFCHalfHiPRP
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCHalfHiPRP";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowSFCFullHiPRP
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCFullHiPRP";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The two FfRatIdle entries, this PRP one and the JET one further down, are the only
		/// overflow entries labelled pound_mass_per_hour. Each closes its own group.
		/// </summary>
		public static DataRefElement AircraftOverflowFfRatIdlePRP
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/FfRatIdlePRP";
				dataRefElement.Units = "pound_mass_per_hour";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The JET group repeats the PRP group entry for entry: AltLo, HalfLo, FullLo, AltHi,
		/// HalfHi, FullHi, then FfRatIdle. The units label is the same in each position, and the
		/// two groups differ only in the PRP or JET suffix of each path.
		/// </summary>
		public static DataRefElement AircraftOverflowSFCAltLoJET
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCAltLoJET";
				dataRefElement.Units = "ft_msl";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowSFCHalfLoJET
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCHalfLoJET";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowSFCFullLoJET
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCFullLoJET";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowSFCAltHiJET
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCAltHiJET";
				dataRefElement.Units = "ft_msl";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowSFCHalfHiJET
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCHalfHiJET";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement AircraftOverflowSFCFullHiJET
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/SFCFullHiJET";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// This JET counterpart of FfRatIdlePRP closes the overflow section. Every later path
		/// starts with aircraft/systems or cockpit instead of aircraft/overflow.
		/// </summary>
		public static DataRefElement AircraftOverflowFfRatIdleJET
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/overflow/FfRatIdleJET";
				dataRefElement.Units = "pound_mass_per_hour";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// Unlike the overflow entries, this path sits under aircraft/systems. Its units read
		/// frames, and its description is a full sentence rather than a one-word label.
		/// </summary>
		public static DataRefElement AircraftSystemsFdirNeededToEngageServos
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "aircraft/systems/fdir_needed_to_engage_servos";
				dataRefElement.Units = "frames";
				dataRefElement.Description = "Roll/pitch servos cannot be engaged when airplane is stationary (e.g. on ground) and has not moved since last frame";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The autopilot block starts here. Its mode entries carry enum as units, but the element
		/// names no code values, so the meaning of each number is left to whatever reads the data.
		/// </summary>
		public static DataRefElement CockpitAutopilotAutopilotMode
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/autopilot_mode";
				dataRefElement.Units = "enum";
				// Description is set to an empty string rather than left unassigned. The same
				// holds for every autopilot entry and for six of the electrical entries further
				// down.
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAutopilotAirspeedMode
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/airspeed_mode";
				dataRefElement.Units = "enum";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAutopilotHeadingMode
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/heading_mode";
				dataRefElement.Units = "enum";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAutopilotAltitudeMode
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/altitude_mode";
				dataRefElement.Units = "enum";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// Three entries in this catalogue are labelled frames: this one, airspeed_is_mach and the
		/// fdir_needed_to_engage_servos entry above.
		/// </summary>
		public static DataRefElement CockpitAutopilotBackcourseOn
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/backcourse_on";
				dataRefElement.Units = "frames";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// Two separate paths, altitude and current_altitude, share the ft_msl label. The getters
		/// build each one on its own and do not relate one to the other.
		/// </summary>
		public static DataRefElement CockpitAutopilotAltitude
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/altitude";
				dataRefElement.Units = "ft_msl";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAutopilotCurrentAltitude
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/current_altitude";
				dataRefElement.Units = "ft_msl";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// Units are kept as free text such as fpm and knots rather than as a typed value. The
		/// getter attaches no conversion of its own.
		/// </summary>
		public static DataRefElement CockpitAutopilotVerticalVelocity
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/vertical_velocity";
				dataRefElement.Units = "fpm";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAutopilotAirspeed
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/airspeed";
				dataRefElement.Units = "knots";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The heading entry is labelled degrees, while heading_mag and heading_mag2 below are
		/// labelled degrees_magnetic. Within each element, that label is the only field that tells
		/// which heading reference the value uses.
		/// </summary>
		public static DataRefElement CockpitAutopilotHeading
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/heading";
				dataRefElement.Units = "degrees";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAutopilotHeadingMag
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/heading_mag";
				dataRefElement.Units = "degrees_magnetic";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// This entry and heading_mag are separate paths differing only in the trailing 2. Both
		/// build elements with the same units and an empty description.
		/// </summary>
		public static DataRefElement CockpitAutopilotHeadingMag2
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/heading_mag2";
				dataRefElement.Units = "degrees_magnetic";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// This is the second frames entry in the autopilot block. Like backcourse_on, its name
		/// reads as an on or off setting, but the label it carries is frames, not bool.
		/// </summary>
		public static DataRefElement CockpitAutopilotAirspeedIsMach
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/airspeed_is_mach";
				dataRefElement.Units = "frames";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The flight director pitch and roll entries both use degrees. They are built
		/// independently, so reading one never reads or refreshes the other.
		/// </summary>
		public static DataRefElement CockpitAutopilotFlightDirectorPitch
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/flight_director_pitch";
				dataRefElement.Units = "degrees";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAutopilotFlightDirectorRoll
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/flight_director_roll";
				dataRefElement.Units = "degrees";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// This is the only entry in this catalogue whose units read flags. Every other autopilot
		/// setting or mode entry uses enum, frames or a measured unit.
		/// </summary>
		public static DataRefElement CockpitAutopilotAutopilotState
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/autopilot_state";
				dataRefElement.Units = "flags";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAutopilotHeadingRollMode
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/heading_roll_mode";
				dataRefElement.Units = "enum";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The mode_hnav and mode_gls entries follow the same enum pattern as the mode entries at
		/// the top of this block.
		/// </summary>
		public static DataRefElement CockpitAutopilotModeHnav
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/mode_hnav";
				dataRefElement.Units = "enum";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAutopilotModeGls
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/mode_gls";
				dataRefElement.Units = "enum";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAutopilotSynHoldDeg
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/syn_hold_deg";
				dataRefElement.Units = "degrees";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// This entry is labelled degrees, not the degrees_magnetic used by the heading_mag
		/// entries, even though its path ends in mag. The label is stored exactly as written.
		/// </summary>
		public static DataRefElement CockpitAutopilotNavSteerDegMag
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/autopilot/nav_steer_deg_mag";
				dataRefElement.Units = "degrees";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The five Avidyne entries use bool for both units and description, including hsi_mode and
		/// map_range_sel.
		/// </summary>
		public static DataRefElement CockpitAvidyneLftHil
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/avidyne/lft_hil";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAvidyneRgtHil
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/avidyne/rgt_hil";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAvidyneAltHil
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/avidyne/alt_hil";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAvidyneHsiMode
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/avidyne/hsi_mode";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitAvidyneMapRangeSel
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/avidyne/map_range_sel";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "bool";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The electrical block starts here. Entries with a sentence as description state that 1
		/// means the item is on or supplying power. The EQ entries and the amps and brightness
		/// entries carry an empty description.
		/// </summary>
		public static DataRefElement CockpitElectricalBatteryOn
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/battery_on";
				dataRefElement.Units = "bool";
				// The description text is passed through as written. The getter does not read or
				// check it, and it has no bearing on how the path or frequency are set.
				dataRefElement.Description = "1 if the batteries are providing 12V power";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The electrical EQ entries are battery, avionics and generator. Each is labelled bool
		/// with no description, placed beside the matching on entry where one exists.
		/// </summary>
		public static DataRefElement CockpitElectricalBatteryEQ
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/battery_EQ";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitElectricalAvionicsOn
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/avionics_on";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "1 if the avionics switch is on";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitElectricalAvionicsEQ
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/avionics_EQ";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitElectricalGeneratorEQ
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/generator_EQ";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// This entry and gpu_on below are two separate power-source flags labelled bool. Each has
		/// its own amps entry further down.
		/// </summary>
		public static DataRefElement CockpitElectricalGeneratorApuOn
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/generator_apu_on";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "1 if the APU is connected to the electrical bus";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitElectricalGpuOn
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/gpu_on";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "1 if the EGPU is proiding power";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The two entries labelled amps are this generator_apu one and the gpu one below.
		/// </summary>
		public static DataRefElement CockpitElectricalGeneratorApuAmps
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/generator_apu_amps";
				dataRefElement.Units = "amps";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		public static DataRefElement CockpitElectricalGpuAmps
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/gpu_amps";
				dataRefElement.Units = "amps";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// The HUD entries close the catalogue: an on flag labelled bool with a sentence as
		/// description, then a brightness value.
		/// </summary>
		public static DataRefElement CockpitElectricalHUDOn
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/HUD_on";
				dataRefElement.Units = "bool";
				dataRefElement.Description = "1 if the hud is on";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}

		/// <summary>
		/// HUD_brightness is the only entry in this catalogue labelled ratio. It is built the same
		/// way as every other entry, with an empty description.
		/// </summary>
		public static DataRefElement CockpitElectricalHUDBrightness
		{
			get
			{
				DataRefElement dataRefElement = new DataRefElement();
				dataRefElement.DataRef = "cockpit/electrical/HUD_brightness";
				dataRefElement.Units = "ratio";
				dataRefElement.Description = "";
				dataRefElement.Frequency = DefaultFrequency;
				return dataRefElement;
			}
		}
	}
}
