/*
 * Provides simulator dataref descriptors as static read-only properties on the partial DataRefs
 * class. They cover cockpit lights, fuel, clutch, APU, GPS and the gyro-driven attitude, heading,
 * roll and drift indicators. Each getter builds a new DataRefElement from a literal path, a unit
 * label and a description, and takes Frequency from the class's DefaultFrequency, so every entry
 * here shares one update rate. The getters hold no state and need no call order. Every read
 * returns the same field values in a freshly built element, so changing a returned element does
 * not alter later reads.
 */
using System;
using System.Windows;

namespace P2ADataLinq.SIM.XPConnect
{
	public sealed partial class DataRefs
	{
		/// <summary>
		/// Lighting entries start here. The first five report a single on/off light state with
		/// Boolean units. A new element is built on every read rather than cached, so callers that
		/// want one instance for repeated use must keep the returned value themselves.
		/// </summary>
		public static DataRefElement CockpitElectricalBeaconLightsOn
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/beacon_lights_on", Units = "Boolean", Description = "Beacon lights are currently on.", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitElectricalLandingLightsOn
		{
			// Unlike the neighbouring light states, this path sits under sim/cockpit2/switches
			// rather than sim/cockpit2/electrical. Any code that groups or filters elements by
			// path prefix will place it apart from the other lights.
			get { return new DataRefElement { DataRef = "sim/cockpit2/switches/landing_lights_on", Units = "Boolean", Description = "Landing lights are currently on.", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitElectricalNavLightsOn
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/nav_lights_on", Units = "Boolean", Description = "Nav lights are currently on.", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitElectricalStrobeLightsOn
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/strobe_lights_on", Units = "Boolean", Description = "Strobe Lights are currently on.", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitElectricalTaxiLightOn
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/taxi_light_on", Units = "Boolean", Description = "Taxi lights are currently on.", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitElectricalCockpitLightsOn
		{
			// One Boolean covering any cockpit light. The next two entries carry Array[1] units
			// instead, so a consumer reading them must take the single element of a one-item array
			// rather than a scalar.
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/cockpit_lights_on", Units = "Boolean", Description = "Any of the cockpit lights are on.", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitElectricalCockpitLights
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/cockpit_lights", Units = "Array[1]", Description = "cockpit lights adjusting", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitElectricalInstrumentBrightness
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/instrument_brightness", Units = "Array[1]", Description = "Brightness of panel instruments", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitElectricalSunglassesOn
		{
			// The path ends in cockpit_lights_sunglass_rheo, which does not match the property
			// name. Anything that looks elements up by path has to use the literal string, not a
			// form derived from the name.
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/cockpit_lights_sunglass_rheo", Units = "Boolean", Description = "How much are our sunglasses turned down.", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitElectricalNightVisionOn
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/night_vision_on", Units = "Boolean", Description = "Whether night vision goggles are being worn and turned on", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitElectricalAhBar
		{
			// Units of enum mark the value as a code rather than a measurement. Callers interpret
			// the number themselves, since nothing in this class maps codes to meanings.
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/AH_bar", Units = "enum", Description = "Attitude Indicator Bar", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitEngineInverterEq
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/engine/indicators/inverter_eq", Units = "Boolean", Description = "Sets the equation of the inverter", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitEngineFuelTankSelector
		{
			// Fuel, clutch and APU entries follow. Six of the seven from here down to the APU N1
			// entry use enum units. The exception is APU_running, which is typed as an array.
			get { return new DataRefElement { DataRef = "sim/cockpit2/fuel/fuel_tank_selector", Units = "enum", Description = "Fuel tank selector ", Frequency = DefaultFrequency }; }
		}
		public static DataRefElement CockpitEngineFuelTankTransfer
		{
			// This path and the clutch path below use the sim/cockpit prefix instead of
			// sim/cockpit2. Prefix-based grouping will therefore separate them from the other fuel
			// entries.
			get { return new DataRefElement { DataRef = "sim/cockpit/fuel/transfer_pump", Units = "enum", Description = "Fuel transfer pump ", Frequency = DefaultFrequency }; }
		}
		public static DataRefElement CockpitEngineFuelTankTransferFrom
		{
			// Shares its description text with the transfer pump entry above. Only the DataRef
			// path distinguishes the two when elements are listed by description.
			get { return new DataRefElement { DataRef = "sim/cockpit2/fuel/transfer_from_tank", Units = "enum", Description = "Fuel transfer pump", Frequency = DefaultFrequency }; }
		}
		public static DataRefElement CockpitEngineClutchEngage
		{
			get { return new DataRefElement { DataRef = "sim/cockpit/clutch/eng_1_clutch_engage", Units = "enum", Description = "Clutch controls", Frequency = DefaultFrequency }; }
		}
		public static DataRefElement CockpitEngineAPUSwitch
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/APU_switch", Units = "enum", Description = "APU ignition switch", Frequency = DefaultFrequency }; }
		}
		public static DataRefElement CockpitEngineAPURunning
		{
			// Array[11] units mean one read yields eleven values. A consumer that wants a single
			// running state must select an element rather than treat the result as one Boolean.
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/APU_running", Units = "Array[11]", Description = "APU Running State", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitEngineAPUN1
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/electrical/APU_N1_percent", Units = "enum", Description = "enum", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGpsCourse
		{
			// Three GPS entries follow, all labelled enum. The course entry reads the pilot-side
			// indicator, as its path suffix gps_course_deg_mag_pilot shows.
			get { return new DataRefElement { DataRef = "sim/cockpit2/gps/indicators/gps_course_deg_mag_pilot", Units = "enum", Description = "Magnetic desired heading.", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGpsDestinationType
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gps/destination_type", Units = "enum", Description = "type of destination a waypoint indicates.", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGpsDestinationIndex
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gps/destination_index", Units = "enum", Description = "index into the database of the nav receiver", Frequency = DefaultFrequency }; }
		}


		/// <summary>
		/// Pitch indicators start here: ten properties whose paths begin with "the", all in degrees
		/// and all sharing one description. Their order is vac, ele, 3, 4, then vac, elec and
		/// ahars, each split into pilot and copilot. Because the descriptions are identical, only
		/// the DataRef path tells these entries apart in any listing or lookup.
		/// </summary>
		public static DataRefElement CockpitGyrosTheVacIndDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/the_vac_ind_deg", Units = "degrees", Description = "Theta Attitude AVAILABLE FOR ANNUNCIATOR!", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosTheEleIndDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/the_ele_ind_deg", Units = "degrees", Description = "Theta Attitude AVAILABLE FOR ANNUNCIATOR!", Frequency = DefaultFrequency }; }
		}

		public  static DataRefElement CockpitGyrosTheIndDeg3
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/the_ind_deg3", Units = "degrees", Description = "Theta Attitude AVAILABLE FOR ANNUNCIATOR!", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosTheIndDeg4
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/the_ind_deg4", Units = "degrees", Description = "Theta Attitude AVAILABLE FOR ANNUNCIATOR!", Frequency = DefaultFrequency }; }
		}

		/// <summary>
		/// From here the suffixes name both an instrument source and a seat. The pilot and copilot
		/// variants of the same source are separate datarefs, so each must be requested on its own.
		/// </summary>
		public static DataRefElement CockpitGyrosTheIndVacPilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/the_ind_vac_pilot_deg", Units = "degrees", Description = "Theta Attitude AVAILABLE FOR ANNUNCIATOR!", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosTheIndVacCopilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/the_ind_vac_copilot_deg", Units = "degrees", Description = "Theta Attitude AVAILABLE FOR ANNUNCIATOR!", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosTheIndElecPilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/the_ind_elec_pilot_deg", Units = "degrees", Description = "Theta Attitude AVAILABLE FOR ANNUNCIATOR!", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosTheIndElecCopilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/the_ind_elec_copilot_deg", Units = "degrees", Description = "Theta Attitude AVAILABLE FOR ANNUNCIATOR!", Frequency = DefaultFrequency }; }
		}

		/// <summary>
		/// The ahars pair closes the pitch group. Any new pitch source should keep the
		/// pilot-then-copilot order used above, so the three indicator groups stay parallel.
		/// </summary>
		public static DataRefElement CockpitGyrosTheIndAharsPilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/the_ind_ahars_pilot_deg", Units = "degrees", Description = "Theta Attitude AVAILABLE FOR ANNUNCIATOR!", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosTheIndAharsCopilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/the_ind_ahars_copilot_deg", Units = "degrees", Description = "Theta Attitude AVAILABLE FOR ANNUNCIATOR!", Frequency = DefaultFrequency }; }
		}

		/// <summary>
		/// Heading indicators: ten entries whose paths begin with "psi". Their suffixes follow the
		/// same order as the pitch group, and their units are degrees_magnetic rather than degrees.
		/// For example, psi_ind_elec_copilot_degm pairs with the_ind_elec_copilot_deg in the group
		/// above.
		/// </summary>
		public static DataRefElement CockpitGyrosPsiVacIndDegm
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/psi_vac_ind_degm", Units = "degrees_magnetic", Description = "Heading Magnetic", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPsiEleIndDegm
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/psi_ele_ind_degm", Units = "degrees_magnetic", Description = "Heading Magnetic", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPsiIndDegm3
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/psi_ind_degm3", Units = "degrees_magnetic", Description = "Heading Magnetic", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPsiIndDegm4
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/psi_ind_degm4", Units = "degrees_magnetic", Description = "Heading Magnetic", Frequency = DefaultFrequency }; }
		}

		/// <summary>
		/// The seat-specific heading entries follow, in the same vac, elec, ahars order as the
		/// pitch and roll groups.
		/// </summary>
		public static DataRefElement CockpitGyrosPsiIndVacPilotDegm
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/psi_ind_vac_pilot_degm", Units = "degrees_magnetic", Description = "Heading Magnetic", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPsiIndVacCopilotDegm
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/psi_ind_vac_copilot_degm", Units = "degrees_magnetic", Description = "Heading Magnetic", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPsiIndElecPilotDegm
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/psi_ind_elec_pilot_degm", Units = "degrees_magnetic", Description = "Heading Magnetic", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPsiIndElecCopilotDegm
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/psi_ind_elec_copilot_degm", Units = "degrees_magnetic", Description = "Heading Magnetic", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPsiIndAharsPilotDegm
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/psi_ind_ahars_pilot_degm", Units = "degrees_magnetic", Description = "Heading Magnetic", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPsiIndAharsCopilotDegm
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/psi_ind_ahars_copilot_degm", Units = "degrees_magnetic", Description = "Heading Magnetic", Frequency = DefaultFrequency }; }
		}

		/// <summary>
		/// Roll indicators: ten entries whose paths begin with "phi", in degrees with one shared
		/// description. They use the same ten suffixes in the same order as the pitch and heading
		/// groups, so for any given source and seat there is one matching entry in each of the
		/// three groups.
		/// </summary>
		public static DataRefElement CockpitGyrosPhiVacIndDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/phi_vac_ind_deg", Units = "degrees", Description = "Roll Indicator", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPhiEleIndDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/phi_ele_ind_deg", Units = "degrees", Description = "Roll Indicator", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPhiIndDeg3
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/phi_ind_deg3", Units = "degrees", Description = "Roll Indicator", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPhiIndDeg4
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/phi_ind_deg4", Units = "degrees", Description = "Roll Indicator", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPhiIndVacPilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/phi_ind_vac_pilot_deg", Units = "degrees", Description = "Roll Indicator", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPhiIndVacCopilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/phi_ind_vac_copilot_deg", Units = "degrees", Description = "Roll Indicator", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPhiIndElecPilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/phi_ind_elec_pilot_deg", Units = "degrees", Description = "Roll Indicator", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPhiIndElecCopilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/phi_ind_elec_copilot_deg", Units = "degrees", Description = "Roll Indicator", Frequency = DefaultFrequency }; }
		}

		/// <summary>
		/// The last roll pair reads the ahars source for pilot and copilot, matching the final
		/// pairs of the pitch and heading groups.
		/// </summary>
		public static DataRefElement CockpitGyrosPhiIndAharsPilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/phi_ind_ahars_pilot_deg", Units = "degrees", Description = "Roll Indicator", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosPhiIndAharsCopilotDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/phi_ind_ahars_copilot_deg", Units = "degrees", Description = "Roll Indicator", Frequency = DefaultFrequency }; }
		}

		/// <summary>
		/// Drift entries: four paths, vac, vac2, ele and ele2, labelled in degrees. Unlike the
		/// three indicator groups above, they have no pilot or copilot split and instead number a
		/// second vacuum and a second electric source.
		/// </summary>
		public static DataRefElement CockpitGyrosDgDriftVacDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/dg_drift_vac_deg", Units = "degrees", Description = "Rate of drift currently seen on a DG", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosDgDriftVac2Deg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/dg_drift_vac2_deg", Units = "degrees", Description = "Rate of drift currently seen on a DG", Frequency = DefaultFrequency }; }
		}

		public static DataRefElement CockpitGyrosDgDriftEleDeg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/dg_drift_ele_deg", Units = "degrees", Description = "Rate of drift currently seen on a DG", Frequency = DefaultFrequency }; }
		}

		/// <summary>
		/// Final drift entry, and the last property in this part of the class. A new entry should
		/// follow the same shape: a getter returning a fresh DataRefElement with path, unit label,
		/// description and DefaultFrequency.
		/// </summary>
		public static DataRefElement CockpitGyrosDgDriftEle2Deg
		{
			get { return new DataRefElement { DataRef = "sim/cockpit2/gyros/indicators/dg_drift_ele2_deg", Units = "degrees", Description = "Rate of drift currently seen on a DG", Frequency = DefaultFrequency }; }
		}
	}
}
