/*
 * Supplies a catalog of simulator data points as static read-only properties on the partial
 * DataRefs class, grouped into cockpit annunciators, cockpit weapons and flight-model controls.
 * Every getter builds a new DataRefElement and fills in its path string, unit label, readable
 * description and update rate before returning it. The update rate comes from the class-wide
 * DefaultFrequency, which is the only shared input. It is read at the moment each getter runs, so
 * reassigning it affects only elements built afterwards. No other state is kept between calls, so
 * the properties can be read in any order and any number of times.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// Each getter is a factory, not a cached value. Every read runs new DataRefElement(), so
        /// two reads of this property give two distinct objects. A caller that changes Frequency or
        /// Description on one of them leaves every other read untouched. The cost is one allocation
        /// per access, so code that polls a property in a loop builds a fresh element each time.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsSlats
        {
            get
            {
                // The element stays local until return, so all four assignments finish before any
                // caller sees it. Any member not set here keeps whatever default DataRefElement
                // gives it.
                DataRefElement d = new DataRefElement();
                // The path string is the only thing that ties this element to a simulator value.
                // It is a plain literal with no compile-time check, so a misspelt segment still
                // builds and returns an element, just for a path that differs by that one
                // character.
                d.DataRef = "sim/cockpit2/annunciators/slats";
                // Units is carried as a free-form label, and this getter performs no conversion or
                // validation on it.
                d.Units = "enum";
                // Description is display text only. Nothing in this file reads it back, so editing
                // it cannot change which data point the element addresses.
                d.Description = "Slats are extern - warning";
                // All elements in this class share the update rate held in
                // DefaultFrequency; changing that one value changes the rate for
                // every data point here at once.
                d.Frequency = DefaultFrequency;
                // From here on the caller owns the element; this class keeps no reference to it.
                return d;
            }
        }

        /// <summary>
        /// Follows the same four-step build as the slats property. Only the path, units and
        /// description strings differ, and that holds for every property down to the end of this
        /// part of the partial class.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsFlightDirector
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/flight_director";
                d.Units = "enum";
                d.Description = "flight director is on";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Autopilot, flight director and yaw damper are three separate paths built into three
        /// separate elements. Nothing here couples them, so a caller wanting all three reads three
        /// properties.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsAutopilot
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/autopilot";
                d.Units = "enum";
                d.Description = "Autopilot is on";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsYawDamper
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/yaw_damper";
                d.Units = "enum";
                d.Description = "Yaw damper is on";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsHvac
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/hvac";
                d.Units = "enum";
                d.Description = "HVAC is on";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsBatteryChargeHi
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/battery_charge_hi";
                d.Units = "enum";
                d.Description = "battery is charging";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// The 12500 is part of the path string itself, not a parameter. Watching a different cabin
        /// altitude threshold would need a different path and a new property, not a change to this
        /// one.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsCabinAltitude12500
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/cabin_altitude_12500";
                d.Units = "enum";
                d.Description = "Cabin altitude above 12,500 feet";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// The trim failure flag has its own path, apart from the trim up and trim down movement
        /// properties further on. A failure and a movement therefore reach the caller through
        /// different elements.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsAutopilotTrimFail
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/autopilot_trim_fail";
                d.Units = "enum";
                d.Description = "Autopilot trim is set incorrectly";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsElectricTrimOff
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/electric_trim_off";
                d.Units = "enum";
                d.Description = "Electric trim is off";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsCrossfeedOn
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/crossfeed_on";
                d.Units = "enum";
                d.Description = "Cross-feeding between tanks is on";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Per its Description, one path covers both landing and taxi lights, so this element alone
        /// cannot tell the caller which of the two is on.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsLandingTaxiLite
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/landing_taxi_lite";
                d.Units = "enum";
                d.Description = "Landing / Taxi lights are on";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsCabinDoorOpen
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/cabin_door_open";
                d.Units = "enum";
                d.Description = "Cabin door is not closed or locked";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsExternalPowerOn
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/external_power_on";
                d.Units = "enum";
                d.Description = "External power is on";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsPassengerOxyOn
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/passenger_oxy_on";
                d.Units = "enum";
                d.Description = "Passenger oxygen is flowing";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// The Description names two conditions under one path: gear not locked down, or lever not
        /// matching gear position. This element cannot say which of the two applies.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsGearUnsafe
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/gear_unsafe";
                d.Units = "enum";
                d.Description = "Gear is not locked down, or lever does not match gear position";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Trim down here and trim up in the next property come from two paths. Direction therefore
        /// reaches the caller as two independent elements rather than one signed value, and the two
        /// can be read in either order.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsAutopilotTrimDown
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/autopilot_trim_down";
                d.Units = "enum";
                d.Description = "Autopilot trim is moving down";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsAutopilotTrimUp
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/autopilot_trim_up";
                d.Units = "enum";
                d.Description = "Autopilot trim is moving up";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsAutopilotBankLimit
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/autopilot_bank_limit";
                d.Units = "enum";
                d.Description = "Autopilot bank limit has reached maximum";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsAutopilotSoftRide
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/autopilot_soft_ride";
                d.Units = "enum";
                d.Description = "Soft-ride mode is on";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsNoInverters
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/no_inverters";
                d.Units = "enum";
                d.Description = "Power problem!  Not enough inverters are on";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// From fuel pressure through inverter, Units is set to "text" instead of the "enum" used
        /// above. The string is passed through as given, so code that groups or compares elements
        /// by Units will put these ten in a group of their own.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsFuelPressure
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/fuel_pressure";
                d.Units = "text";
                d.Description = "Fuel pressure is low";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsOilPressure
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/oil_pressure";
                d.Units = "text";
                d.Description = "Oil pressure is low";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsOilTemperature
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/oil_temperature";
                d.Units = "text";
                d.Description = "Oil temperature is too high";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsGenerator
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/generator";
                d.Units = "text";
                d.Description = "The generators are off; problem in the electrical system";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsChipDetect
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/chip_detect";
                d.Units = "text";
                d.Description = "The chip detector is lit, indicating a dangerous particle is in the oil";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsEngineFire
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/engine_fire";
                d.Units = "text";
                d.Description = "An engine is on fire!!!";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsAutoIgnition
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/auto_ignition";
                d.Units = "text";
                d.Description = "The ignition system is automatically and repeatedly igniting.";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Per its Description, one path covers every engine, so a set value cannot show which
        /// engine or how many are in reverse.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsReverse
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/reverse";
                d.Units = "text";
                d.Description = "At least one engine is running in reverse.";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWarningsAnnunciatorsAfterburnersOn
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/afterburners_on";
                d.Units = "text";
                d.Description = "Afterburners are on!";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// This path is separate from the no_inverters path earlier in the class. The two inverter
        /// conditions are read through different elements and nothing here combines them.
        /// </summary>
        public static DataRefElement CockpitWarningsAnnunciatorsInverter
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/annunciators/inverter";
                d.Units = "text";
                d.Description = "The main inverters are on AND the backup inverters failed!  What an ugly combination!";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Property names switch to the CockpitWeapons prefix here, and the paths switch to
        /// sim/cockpit2/weapons. Frequency is still taken from DefaultFrequency, so these elements
        /// carry the same shared rate as the annunciators.
        /// </summary>
        public static DataRefElement CockpitWeaponsGunsArmed
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/weapons/guns_armed";
                d.Units = "boolean";
                d.Description = "Guns are switched to armed";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWeaponsRocketsArmed
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/weapons/rockets_armed";
                d.Units = "boolean";
                d.Description = "Rockets are switched to armed";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWeaponsMissilesArmed
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/weapons/missiles_armed";
                d.Units = "boolean";
                d.Description = "Missiles are switched to armed";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWeaponsBombsArmed
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/weapons/bombs_armed";
                d.Units = "boolean";
                d.Description = "Bombs are switched to armed";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Firing mode and the firing rate property below are separate paths that happen to share
        /// the "boolean" label.
        /// </summary>
        public static DataRefElement CockpitWeaponsFiringMode
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/weapons/firing_mode";
                d.Units = "boolean";
                d.Description = "The firing mode for guns";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// The Description text is word for word the same as CockpitWeaponsFiringMode's. Only the
        /// DataRef string tells the two elements apart, so any lookup or display keyed on
        /// Description would merge them.
        /// </summary>
        public static DataRefElement CockpitWeaponsFiringRate
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/weapons/firing_rate";
                d.Units = "boolean";
                d.Description = "The firing mode for guns";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// The path ends in the plural plane_target_indices while the property name is singular.
        /// When searching by path, use the literal string here rather than rebuilding it from the
        /// property name.
        /// </summary>
        public static DataRefElement CockpitWeaponsPlaneTargetIndex
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/weapons/plane_target_indices";
                d.Units = "boolean";
                d.Description = "Target index for a plane";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// This and the flare property are the only two in this file labelled "count/s", a
        /// per-second rate, unlike the on/off style labels around them.
        /// </summary>
        public static DataRefElement CockpitWeaponsChaffNow
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/weapons/chaff_now";
                d.Units = "count/s";
                d.Description = "Dropping chaff right now";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWeaponsFlareNow
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/weapons/flare_now";
                d.Units = "count/s";
                d.Description = "Dropping flares right now";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement CockpitWeaponsWpnSelConsole
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/cockpit2/weapons/wpn_sel_console";
                d.Units = "boolean";
                d.Description = "Weapons selection console; errors indicate onboard issues.";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// From here to the end, paths move under sim/flightmodel/controls and property names take
        /// the FlightmodelControls prefix. Each name keeps the path's final segment as written: for
        /// example, sbrkrat becomes Sbrkrat.
        /// </summary>
        public static DataRefElement FlightmodelControlsSbrkrat
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/sbrkrat";
                d.Units = "ratio";
                d.Description = "Airbrake ratio requested";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Pairs with FlightmodelControlsFlaprat further on. Per the Descriptions, this one is the
        /// requested flap ratio and that one is the achieved ratio, so a caller must read both to
        /// compare request and result.
        /// </summary>
        public static DataRefElement FlightmodelControlsFlaprqst
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/flaprqst";
                d.Units = "flap_ratio";
                d.Description = "Flap ratio requested";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement FlightmodelControlsTailLockRat
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/tail_lock_rat";
                d.Units = "param_ratio";
                d.Description = "Param Input 1 - tail hold down";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Aileron trim here and elevator trim further on share the "dimensionless" label. They are
        /// separate paths with no link between them in this code.
        /// </summary>
        public static DataRefElement FlightmodelControlsAilTrim
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/ail_trim";
                d.Units = "dimensionless";
                d.Description = "Trim ratio - aileron";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Per its Description, the value runs from -1 (worst) to 1 (best). The getter does not
        /// clamp or check that range; it only records the label "each" and the text.
        /// </summary>
        public static DataRefElement FlightmodelControlsDist
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/dist";
                d.Units = "each";
                d.Description = "Distance control input - -1 worst, 1 - best";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement FlightmodelControlsElvTrim
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/elv_trim";
                d.Units = "dimensionless";
                d.Description = "Trim ratio - elevator";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement FlightmodelControlsFlaprat
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/flaprat";
                d.Units = "flap_ratio";
                d.Description = "Flap ratio achieved";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Second flap achieved ratio, on its own path, separate from the first flap's flaprat
        /// element two properties above.
        /// </summary>
        public static DataRefElement FlightmodelControlsFlap2rat
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/flap2rat";
                d.Units = "flap_ratio";
                d.Description = "Flap 2 ratio achieved";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Left and right extra brake pressure are two paths, so a caller handling both wheels
        /// reads two elements, this one and the r_brake_add property next.
        /// </summary>
        public static DataRefElement FlightmodelControlsLBrakeAdd
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/l_brake_add";
                d.Units = "flap_ratio";
                d.Description = "Additional brake pressure applied to left wheel";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement FlightmodelControlsRBrakeAdd
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/r_brake_add";
                d.Units = "flap_ratio";
                d.Description = "Additional brake pressure applied to right wheel";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// The four aileron deflection properties split by side ("l" or "r" at the start of the
        /// path segment) and by surface number (1 or 2). Each combination has its own path: for
        /// example, left side, surface 2 is lail2def, and right side, surface 1 is rail1def.
        /// </summary>
        public static DataRefElement FlightmodelControlsLail1def
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/lail1def";
                d.Units = "deg";
                d.Description = "Additional on-runout deflection to add to left aileron";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement FlightmodelControlsLail2def
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/lail2def";
                d.Units = "deg";
                d.Description = "Additional on-runout deflection to add to left aileron 2";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement FlightmodelControlsRail1def
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/rail1def";
                d.Units = "deg";
                d.Description = "Additional on-runout deflection to add to right aileron";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        public static DataRefElement FlightmodelControlsRail2def
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/rail2def";
                d.Units = "deg";
                d.Description = "Additional on-runout deflection to add to right aileron 2";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

        /// <summary>
        /// Uses the same "deg" label as the four aileron entries above and closes this part of the
        /// partial class. Any property added here should also take Frequency from DefaultFrequency
        /// to stay on the shared rate.
        /// </summary>
        public static DataRefElement FlightmodelControlsLdruddef
        {
            get
            {
                DataRefElement d = new DataRefElement();
                d.DataRef = "sim/flightmodel/controls/ldruddef";
                d.Units = "deg";
                d.Description = "Additional on-runout deflection to add to left rudder";
                d.Frequency = DefaultFrequency;
                return d;
            }
        }

    }
}
