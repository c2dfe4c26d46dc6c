/*
 * Builds simulator data-reference descriptors on demand, one static read-only property for each
 * failure flag, miscellaneous operation value and override switch. Each getter creates and returns
 * a new DataRefElement on every read. It fills the path, unit label and description from literals
 * and takes Frequency from the class's shared DefaultFrequency. Nothing is kept between reads, so
 * the properties can be read in any order, and a change a caller makes to one returned element
 * cannot reach any other read. The CS1591 suppression around the class silences
 * missing-XML-documentation warnings for these public members.
 */
namespace P2ADataLinq.SIM.XPConnect
{
#pragma warning disable CS1591
    public sealed partial class DataRefs
    {
        /// <summary>
        /// Failure flag for the rel_pyl3a path. Like every getter here, it creates a new element on
        /// each read, so keep the result in a local when you need it more than once instead of
        /// reading the property again.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl3a
        {
            // This is a computed getter, not a cached static field. Nothing is stored, so two
            // reads never give the same object, and ReferenceEquals between them is always false.
            // Compare elements by their DataRef text instead.
            get
            {
                // The object initializer sets four members after construction. Frequency is read
                // from DefaultFrequency at each access, not once, so the element reflects that
                // member's value at the moment of the read.
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl3a",
                    Units = "0/1",
                    Description = "resource",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// From here through 8a, the entries share one shape and differ only in the digit inside
        /// the path. The unit label and description are literal text and are not derived from the
        /// path.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl4a
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl4a",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// The path literal is the only thing that tells this element apart from its neighbours.
        /// Nothing in this getter checks the text, so a wrong digit or suffix would simply name a
        /// different path.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl5a
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl5a",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Uses the same template as 4a and 5a. No construction code is shared, so if
        /// DataRefElement gains a member that must be set, each of these initializers has to be
        /// updated by hand.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl6a
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl6a",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// The digit and suffix in the property name match those in the path. Keep that convention
        /// when adding entries, because callers reach the path only through the property name.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl7a
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl7a",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// This is the last of the a-suffix entries in this run. The b-suffix run that follows
        /// starts its digit again at 1.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl8a
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl8a",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Starts the b-suffix run, which covers digits 1 to 8. Each one is a separate element with
        /// its own path, so reading one tells you nothing about any other.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl1b
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl1b",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Second b-suffix entry. Its unit label and description text are the same as its
        /// neighbours'; only the path digit changes.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl2b
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl2b",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Third b-suffix entry. As with the rest of the run, the path string is the element's sole
        /// identity.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl3b
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl3b",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Fourth b-suffix entry, built the same way as the others. A caller that mutates the
        /// returned element changes only its own copy of the descriptor.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl4b
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl4b",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Fifth b-suffix entry. Its path differs from 5a only in the final letter, so keep the
        /// suffix exact when editing.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl5b
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl5b",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Sixth b-suffix entry. Its path differs from 6a only in the final letter.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl6b
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl6b",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Seventh b-suffix entry, the same template as the rest of the run.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl7b
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl7b",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Last of the b-suffix entries. Together with the a-suffix run above, it closes the
        /// numbered failure flags in this file.
        /// </summary>
        public static DataRefElement OperationFailuresRelPyl8b
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_pyl8b",
                    Units = "0/1",
                    Description = "not_installed",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Another '0/1' failure flag. This getter attaches no conversion, so turning a read value
        /// into a boolean is left to the caller.
        /// </summary>
        public static DataRefElement OperationFailuresRelGenEsys
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_geneleng",
                    Units = "0/1",
                    Description = "generator_electrical_engine system",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Failure flag with the same unit label. Its path text, not the property name, is what
        /// identifies the value.
        /// </summary>
        public static DataRefElement OperationFailuresRelGenAvio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/failures/rel_genavion",
                    Units = "0/1",
                    Description = "generator_avionics",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// The unit label changes to 'enum' here. That label lists no allowed values, so callers
        /// need to know the codes themselves before they interpret a reading.
        /// </summary>
        public static DataRefElement OperationMiscDebugNetwork
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/misc/debug_network",
                    Units = "enum",
                    Description = "special",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// The 's' label marks a time in seconds. For example, a period of 0.02 s matches 1 / 0.02
        /// = 50 frames per second, a conversion that callers must do themselves.
        /// </summary>
        public static DataRefElement OperationMiscFrameRatePeriod
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/misc/frame_rate_period",
                    Units = "s",
                    Description = "time since last frame period",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Shares the 's' unit label with the frame period entry. Both getters build their element
        /// the same way apart from path and description.
        /// </summary>
        public static DataRefElement OperationMiscTimeRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/misc/time_ratio",
                    Units = "s",
                    Description = "time_ratio",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// First of the override switches under the override path prefix. Nothing in this class
        /// ties it to the joystick heading, pitch and roll entries further down; each is read
        /// separately.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideJoystick
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_joystick",
                    Units = "enum",
                    Description = "bool dude!",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch with an 'enum' unit label. Like the other switches, it carries only
        /// descriptive text and holds no state of its own.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideArtstab
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_artstab",
                    Units = "enum",
                    Description = "override artificial stability?",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Its description says it turns off all flight control surface motions. This element only
        /// names the path; reading the property sets nothing.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideFlightcontrol
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_flightcontrol",
                    Units = "enum",
                    Description = "turn off all flight control surface motions.",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch for gear brakes. The toe-brakes entry further down is a separate path,
        /// and nothing here links the two.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideGearbrake
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_gearbrake",
                    Units = "enum",
                    Description = "bool override_gearbrake",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// General nav-needle override. The nav1 and nav2 needle entries that follow are
        /// independent elements with their own paths.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideNavneedles
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_navneedles",
                    Units = "enum",
                    Description = "bool override_navneedles",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Nav1 needle override. Its path differs from the general needle entry by the added digit
        /// and underscore, so both must stay exact.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideNav1Needles
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_nav1_needles",
                    Units = "enum",
                    Description = "bool override_nav1_needles",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Nav2 needle override, the counterpart of the nav1 entry. It is built by the same
        /// template, and only the digit in the path differs.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideNav2Needles
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_nav2_needles",
                    Units = "enum",
                    Description = "bool override_nav2_needles",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch at the override_adf path, labelled 'enum' like the rest.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideAdf
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_adf",
                    Units = "enum",
                    Description = "bool override_adf",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch at the override_dme path. It creates a new element on each read, as all
        /// of these do.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideDme
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_dme",
                    Units = "enum",
                    Description = "bool override_dme",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch at the override_gps path, which is independent of the nav needle entries
        /// above.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideGps
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_gps",
                    Units = "enum",
                    Description = "bool override_gps",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Nav heading override. It is a separate path from the joystick heading override further
        /// down.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideNavHeading
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_nav_heading",
                    Units = "enum",
                    Description = "bool override_nav_heading",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// General flight director override. The pitch and roll entries that follow are independent
        /// paths, not parts of this element.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideFlightdir
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_flightdir",
                    Units = "enum",
                    Description = "boolean override flight director values",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Flight director pitch override. Note the short 'ptch' spelling in the path, which must
        /// stay exactly as written to match.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideFlightdirPtch
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_flightdir_ptch",
                    Units = "enum",
                    Description = "bool override_flightdir_ptch",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Flight director roll override, the partner of the pitch entry just above.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideFlightdirRoll
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_flightdir_roll",
                    Units = "enum",
                    Description = "bool override_flightdir_roll",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Camera controls override. Its description is phrased as a question, but like the others
        /// it is plain text carried on the element.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideCamera
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_camera",
                    Units = "enum",
                    Description = "override camera controls?",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch at the override_annunciators path.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideAnnunciators
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_annunciators",
                    Units = "enum",
                    Description = "bool override_annunciators",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Autopilot override switch. Reading this property only yields a descriptor; it does not
        /// change anything in the simulator.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideAutopilot
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_autopilot",
                    Units = "enum",
                    Description = "bool override_autopilot",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Joystick heading override, one of three per-axis joystick paths alongside the general
        /// joystick override near the top of this group.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideJoystickHeading
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_joystick_heading",
                    Units = "enum",
                    Description = "bool override_joystick_heading",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Joystick pitch override, the second of the three per-axis entries.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideJoystickPitch
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_joystick_pitch",
                    Units = "enum",
                    Description = "bool override_joystick_pitch",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Joystick roll override, the last of the per-axis joystick entries.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideJoystickRoll
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_joystick_roll",
                    Units = "enum",
                    Description = "bool override_joystick_roll",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch at the override_throttles path. Its unit label is 'enum', not '0/1',
        /// even though its description begins with 'bool'.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideThrottles
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_throttles",
                    Units = "enum",
                    Description = "bool override_throttles",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Prop pitch override. It is separate from the prop mode entry that follows.
        /// </summary>
        public static DataRefElement OperationOverrideOverridePropPitch
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_prop_pitch",
                    Units = "enum",
                    Description = "bool override_prop_pitch",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Prop mode override, built by the same template as prop pitch.
        /// </summary>
        public static DataRefElement OperationOverrideOverridePropMode
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_prop_mode",
                    Units = "enum",
                    Description = "bool override_prop_mode",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch at the override_mixture path.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideMixture
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_mixture",
                    Units = "enum",
                    Description = "bool override_mixture",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch at the override_fms_advance path.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideFmsAdvance
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_fms_advance",
                    Units = "enum",
                    Description = "bool override_fms_advance",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Fuel flow override. It is distinct from the fuel system override further down, with its
        /// own path.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideFuelFlow
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_fuel_flow",
                    Units = "enum",
                    Description = "bool override_fuel_flow",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch at the override_itt_egt path. Its description text differs in wording
        /// from the 'bool' pattern, but the element is built the same way.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideIttEgt
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_itt_egt",
                    Units = "enum",
                    Description = "does int override_itt_egt",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Control surfaces override. It is a separate path from the flight control override near
        /// the top of this group.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideControlSurfaces
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_control_surfaces",
                    Units = "enum",
                    Description = "bool override_control_surfaces",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Engines override, an independent switch with its own element.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideEngines
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_engines",
                    Units = "enum",
                    Description = "bool override_engines",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Forces override, built by the same template as the other switches.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideForces
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_forces",
                    Units = "enum",
                    Description = "bool override_forces",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch at the override_clouds path.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideClouds
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_clouds",
                    Units = "enum",
                    Description = "bool override_clouds",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Wheel steering override switch.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideWheelSteer
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_wheel_steer",
                    Units = "enum",
                    Description = "bool override_wheel_steer",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Override switch at the override_airport_lites path. Keep the short 'lites' spelling
        /// exactly, since the path must match character for character.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideAirportLites
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_airport_lites",
                    Units = "enum",
                    Description = "bool override_airport_lites",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Fuel system override, the counterpart of the fuel flow entry above.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideFuelSystem
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_fuel_system",
                    Units = "enum",
                    Description = "does override_fuel_system",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// The upper-case TCAS segment is part of the path text. Keep it as written, because
        /// changing its case would produce a different string.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideTCAS
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_TCAS",
                    Units = "enum",
                    Description = "bool override_TCAS",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Toe brakes override, separate from the gear brake override earlier in the group.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideToeBrakes
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_toe_brakes",
                    Units = "enum",
                    Description = "bool override_toe_brakes",
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Ground trucks override, the last entry in this part of the class. It follows the same
        /// fresh-element-per-read pattern as every property above.
        /// </summary>
        public static DataRefElement OperationOverrideOverrideGroundTrucks
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/operation/override/override_ground_trucks",
                    Units = "enum",
                    Description = "bool override_ground_trucks",
                    Frequency = DefaultFrequency
                };
            }
        }

    }
#pragma warning restore
}
