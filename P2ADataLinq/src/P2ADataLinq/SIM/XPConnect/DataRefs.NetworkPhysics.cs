/*
 * Builds a catalogue of simulator data references as static read-only properties, each getter
 * returning a DataRefElement filled from a path string, a units label, a description and
 * DataRefs.DefaultFrequency. The entries group by path prefix: plane19 multiplayer positions and
 * control surfaces, network data-out and miscellaneous values, earth and atmosphere physics
 * values, and operation failure switches. No property keeps state between calls; every access
 * constructs its element again, so callers may read the properties in any order and as often as
 * they like. The path string is the only field that tells entries apart, since several entries
 * share a description or a units label.
 */
using System.Runtime.CompilerServices;

namespace P2ADataLinq.SIM.XPConnect
{
	public sealed partial class DataRefs
	{
		/// <summary>
		/// First of the plane19 control-surface entries; like the slat, wing-sweep and yoke entries
		/// after it, it carries the units label "back", and only its last path segment,
		/// speedbrake_ratio, selects which value is meant.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19SpeedbrakeRatio
		{
			get
			{
				// The object initializer runs on every read, so two reads of this property give
				// separately built elements, and Frequency takes whatever
				// DataRefs.DefaultFrequency holds when the getter runs rather than a value
				// captured once.
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/speedbrake_ratio",
					Units = "back",
					Description = "Speed Brakes",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Shares the multiplayer/position/plane19/ prefix with its neighbours; the final segment
		/// sla1_ratio is the only part of the path that changes from the speedbrake entry.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19Sla1Ratio
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/sla1_ratio",
					Units = "back",
					Description = "Slats",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Same "back" units label as the other plane19 surface entries, so the label alone cannot
		/// distinguish wing sweep from slats or speedbrakes; the wing_sweep path segment does.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19WingSweep
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/wing_sweep",
					Units = "back",
					Description = "Backward Wing Sweep",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The three yoke entries differ only in the final path segment, pitch, roll and yaw in
		/// turn, and keep the rest of the plane19 prefix unchanged.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19YolkPitch
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/yolk_pitch",
					Units = "back",
					Description = "Aft Yoke Position",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The roll entry uses the same units label and the same construction as the pitch entry;
		/// only the path segment yolk_roll and its description set it apart.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19YolkRoll
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/yolk_roll",
					Units = "back",
					Description = "Right Yoke Position",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Its description text matches the roll entry's word for word, so code that picks an entry
		/// by description cannot tell the two apart; compare the DataRef path instead.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19YolkYaw
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/yolk_yaw",
					Units = "back",
					Description = "Right Yoke Position",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Latitude, longitude and elevation together give the plane19 position; latitude and
		/// longitude use the label "degrees" while elevation uses "meter", so the three cannot be
		/// mixed in one formula without a conversion.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19Lat
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/lat",
					Units = "degrees",
					Description = "Position Latitude degrees plane19",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Same degrees label as the latitude entry, so a latitude and longitude pair read from
		/// these two properties needs no unit conversion between them.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19Lon
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/lon",
					Units = "degrees",
					Description = "Position Longitude degrees",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Elevation is labelled in meters above mean sea level, which matches the earth radius
		/// entry further down that also uses "meter".
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19El
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/el",
					Units = "meter",
					Description = "position elevation above MSL",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The three velocity entries all use "meters/sec" and the components local X, Y and Z, so
		/// they can be combined component by component; for example components 3, 4 and 0 give a
		/// speed of 5 meters per second.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19VX
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/v_x",
					Units = "meters/sec",
					Description = "Velocity Local X",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Y component of the same local velocity vector; built the same way as the X entry with
		/// only the v_y segment and description changed.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19VY
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/v_y",
					Units = "meters/sec",
					Description = "Velocity Local Y",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Z component that completes the plane19 velocity vector together with the X and Y entries
		/// above.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane19VZ
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "multiplayer/position/plane19/v_z",
					Units = "meters/sec",
					Description = "Velocity Local Z",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Start of the sim/network/dataout/ group; this is the only entry in the group whose units
		/// label is "Hz", the rest use "none".
		/// </summary>
		public static DataRefElement NetworkDataoutNetworkDataRate
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/network/dataout/network_data_rate",
					Units = "Hz",
					Description = "network_data_rate",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The three dump_parts entries share the description "down frequency" and the units
		/// "none", so only their path endings props, wings and vstabs identify them.
		/// </summary>
		public static DataRefElement NetworkDataoutDumpPartsProps
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/network/dataout/dump_parts_props",
					Units = "none",
					Description = "down frequency",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Identical to the props entry apart from the path segment dump_parts_wings.
		/// </summary>
		public static DataRefElement NetworkDataoutDumpPartsWings
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/network/dataout/dump_parts_wings",
					Units = "none",
					Description = "down frequency",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Last of the dump_parts entries, ending in dump_parts_vstabs; same description and units
		/// as the two before it.
		/// </summary>
		public static DataRefElement NetworkDataoutDumpPartsVstabs
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/network/dataout/dump_parts_vstabs",
					Units = "none",
					Description = "down frequency",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The three is_ entries use descriptions equal to the last segment of their own path and
		/// the units label "none".
		/// </summary>
		public static DataRefElement NetworkDataoutIsExternalVisual
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/network/dataout/is_external_visual",
					Units = "none",
					Description = "is_external_visual",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Reads under the same sim/network/dataout/ prefix as the external-visual entry and is
		/// built the same way.
		/// </summary>
		public static DataRefElement NetworkDataoutIsMultiplayerSession
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/network/dataout/is_multiplayer_session",
					Units = "none",
					Description = "is_multiplayer_session",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Final entry of the dataout group before the sim/network/misc/ prefix begins.
		/// </summary>
		public static DataRefElement NetworkDataoutIsInstructorStation
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/network/dataout/is_instructor_station",
					Units = "none",
					Description = "is_instructor_station",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// First of two entries under sim/network/misc/; its description repeats the path segment
		/// opentransport_inited.
		/// </summary>
		public static DataRefElement NetworkMiscOpentransportInited
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/network/misc/opentransport_inited",
					Units = "none",
					Description = "opentransport_inited",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Only network entry labelled in seconds; the description again repeats its path segment.
		/// </summary>
		public static DataRefElement NetworkMiscNetworkTimeSec
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/network/misc/network_time_sec",
					Units = "sec",
					Description = "network_time_sec",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Start of the sim/physics/ group, where each entry carries its own units label: "lbs/m²"
		/// here, then "meter", "Pa", "kg/m³" and "m/s²" on the entries that follow.
		/// </summary>
		public static DataRefElement PhysicsEarthMu
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/physics/earth_mu",
					Units = "lbs/m²",
					Description = "Air viscosity sea level",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Labelled in meters, the same unit as the plane19 elevation entry above.
		/// </summary>
		public static DataRefElement PhysicsEarthRadiusM
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/physics/earth_radius_m",
					Units = "meter",
					Description = "earth radius",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement PhysicsEarthTempC
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/physics/earth_temperature_percent",
					Units = "tslabs/tslab_std",
					Description = "sea level temp",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Pressure is labelled in pascals, which is "Pa" as written in the Units field.
		/// </summary>
		public static DataRefElement PhysicsEarthPressureP
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/physics/earth_pressure_p",
					Units = "Pa",
					Description = "Standard pressure sea level",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Both the sea-level air density and the water density entries use "kg/m³", so dividing
		/// one by the other gives a unit-free ratio.
		/// </summary>
		public static DataRefElement PhysicsRhoSeaLevel
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/physics/rho_sealevel",
					Units = "kg/m³",
					Description = "Standard air density sea level",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Gravity at sea level in "m/s²"; like every physics entry it uses the shared default
		/// frequency.
		/// </summary>
		public static DataRefElement PhysicsGSealevel
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/physics/g_sealevel",
					Units = "m/s²",
					Description = "gravity",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement PhysicsRhoWater
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/physics/rho_water",
					Units = "kg/m³",
					Description = "Var density",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The metric temperature and pressure entries carry the units label "none" even though
		/// their descriptions name a temperature and a pressure, so the label cannot be used to
		/// learn the unit of these two values.
		/// </summary>
		public static DataRefElement PhysicsMetricTemp
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/physics/metric_temp",
					Units = "none",
					Description = "temperature outside kelvin",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement PhysicsMetricPress
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/physics/metric_press",
					Units = "none",
					Description = "pressure outside",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Start of the operation/failures/ entries; this one and the entry after it use the units
		/// label "frac", which the other failure entries do not.
		/// </summary>
		public static DataRefElement OperationFailuresHydraulicPressureRatio
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_hydpmp_cap",
					Units = "frac",
					Description = "hydraulic pressure ratio",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresHydraulicPressureRatio2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_hydpmp_cap",
					Units = "frac",
					Description = "hydraulic pressure ratio",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresEnableRandomFalures
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_rand_fail",
					Units = "none",
					Description = "Enable random failures",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresEnableRandomFailures
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_rand_fail",
					Units = "none",
					Description = "Enable random failures",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresMeanTimeBetweenFailureHrs
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/mtbf_rand",
					Units = "irish_wolfhounds",
					Description = "Mean time between failures",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The ram air turbine entry uses units "none", unlike the rel_ entries from rel_conlock
		/// onward that use "fail".
		/// </summary>
		public static DataRefElement OperationFailuresRamAirTurbineOn
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_ram",
					Units = "none",
					Description = "Ram air turbine failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// First entry labelled with units "fail"; every failure entry from here to the end of the
		/// class uses that same label.
		/// </summary>
		public static DataRefElement OperationFailuresRelConlock
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_conlock",
					Units = "fail",
					Description = "stop()",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// This property resolves to its own reference path, distinct from OperationFailuresRelConlock,
		/// so reading or writing through it acts on the failure its description names.
		/// The same holds for every failure entry from here to the end of the class.
		/// </summary>
		public static DataRefElement OperationFailuresRelDoorOpen
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_door_open",
					Units = "fail",
					Description = "Door open failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// External power failure switch, reached through the rel_ex_power_on path segment.
		/// </summary>
		public static DataRefElement OperationFailuresRelExPowerOn
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_ex_power_on",
					Units = "fail",
					Description = "External power failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelPassO2On
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_pass_o2_on",
					Units = "fail",
					Description = "Passenger oxyagen failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The three fuel entries before the tank entries end in fuelcap, fuel_water and fuel_type,
		/// and all share the "fail" label.
		/// </summary>
		public static DataRefElement OperationFailuresRelFuelcap
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuelcap",
					Units = "fail",
					Description = "Fuel capacity failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelFuelWater
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_water",
					Units = "fail",
					Description = "Fuel water failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelFuelType
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_type",
					Units = "fail",
					Description = "Fuel type failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The tank entries 0 to 8 differ in their description and in the tank index at the end
		/// of their path, so each entry reaches its own tank in the simulator.
		/// </summary>
		public static DataRefElement OperationFailuresRelFuelBlock0
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_block0",
					Units = "fail",
					Description = "Fuel tank 0 failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelFuelBlock1
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_block1",
					Units = "fail",
					Description = "Fuel tank 1 failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelFuelBlock2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_block2",
					Units = "fail",
					Description = "Fuel tank 2 failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelFuelBlock3
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_block3",
					Units = "fail",
					Description = "Fuel tank 3 failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelFuelBlock4
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_block4",
					Units = "fail",
					Description = "Fuel tank 4 failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelFuelBlock5
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_block5",
					Units = "fail",
					Description = "Fuel tank 5 failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelFuelBlock6
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_block6",
					Units = "fail",
					Description = "Fuel tank 6 failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelFuelBlock7
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_block7",
					Units = "fail",
					Description = "Fuel tank 7 failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelFuelBlock8
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_fuel_block8",
					Units = "fail",
					Description = "Fuel tank 8 failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// After the tank entries come two entries whose path segments are rel_vasi and
		/// rel_rwy_lites.
		/// </summary>
		public static DataRefElement OperationFailuresRelVasi
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_vasi",
					Units = "fail",
					Description = "VASI failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelRwyLites
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_rwy_lites",
					Units = "fail",
					Description = "Runway lites failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Bird strike and wind shear close the class; both keep the operation/failures/ prefix,
		/// the "fail" units label and the default frequency.
		/// </summary>
		public static DataRefElement OperationFailuresRelBirdStrike
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_bird_strike",
					Units = "fail",
					Description = "Bird strike failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelWindShear
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "operation/failures/rel_wind_shear",
					Units = "fail",
					Description = "Wind shear failure",
					Frequency = DataRefs.DefaultFrequency
				};
			}
		}
	}
}
