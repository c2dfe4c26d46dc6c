// Generated code, do not modify directly!

using System;

namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        #region " Public Properties "
        public static DataRefElement Cockpit2AutopilotVnavStatus
        {
            // The getter has no backing field, so every read runs the initializer again. Two reads
            // give two distinct objects, and changing a property on one of them touches neither
            // the other nor any later read.
            get
            {
                // Frequency takes whatever DefaultFrequency gives at the moment of this call, so
                // elements fetched before and after a change to it can carry different rates. Per
                // the description, the enum value 1 means available and 2 means active/control.
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/autopilot/vnav_status",
                    Units = @"enum",
                    Description = @"Vertical navigation available = 1, active/control = 2",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Units here is the text "boolean", while the clock and control flags further down use
        /// "bool". Code that branches on the Units string has to accept both spellings. Per the
        /// description, 0 means VNAV follow is off and 1 means it is in use.
        /// </summary>
        public static DataRefElement Cockpit2AutopilotFmsVnav
        {
            get
            {
                // Like every member of this region, it only builds metadata: nothing here reads or
                // writes the simulator or checks a value against the Units label.
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/autopilot/fms_vnav",
                    Units = @"boolean",
                    Description = @"0/1: VNAV follow in use",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Per the description, 0 is off, 1 is pitch and 2 is lat. A reading of 2 names the lateral
        /// state and is not a count of active modes.
        /// </summary>
        public static DataRefElement Cockpit2AutopilotTOGAStatus
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/autopilot/TOGA_status",
                    Units = @"enum",
                    Description = @"take off/go around status, 0=off, 1=pitch, 2=lat",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// The description covers only the value 0, previously armed but lost. This metadata gives
        /// no meaning for other values, so a consumer mapping this enum must take them from
        /// elsewhere.
        /// </summary>
        public static DataRefElement Cockpit2AutopilotApproachStatus
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/autopilot/approach_status",
                    Units = @"enum",
                    Description = @"0: previously armed but lost the ILS or whatever...",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// The camera offsets come as three separate paths, pitch, heading and roll, each labelled
        /// in degrees. A consumer that needs the full camera orientation has to request all three
        /// elements.
        /// </summary>
        public static DataRefElement Cockpit2CameraCameraOffsetPitch
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/camera/camera_offset_pitch",
                    Units = @"degrees",
                    Description = @"This is the current pitch offset of the unchained camera",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Same shape as the pitch offset above; only the last path segment and the axis named in
        /// the description differ.
        /// </summary>
        public static DataRefElement Cockpit2CameraCameraOffsetHeading
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/camera/camera_offset_heading",
                    Units = @"degrees",
                    Description = @"This is the current heading offset of the unchained camera",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Third of the three camera offset axes. Like the other two, its value is described as an
        /// offset of the unchained camera, not an absolute attitude.
        /// </summary>
        public static DataRefElement Cockpit2CameraCameraOffsetRoll
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/camera/camera_offset_roll",
                    Units = @"degrees",
                    Description = @"This is the current roll offset of the unchained camera",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// The description is split over a verbatim literal and a regular literal joined with +.
        /// Both are constants, so the compiler joins them into one string that reads as a single
        /// sentence.
        /// </summary>
        public static DataRefElement Cockpit2CameraCameraFieldOfView
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/camera/camera_field_of_view",
                    Units = @"degrees",
                    Description = @"This is the vertical field of view of the 3-d cockpit (in degrees" + 
                        "), when the view type is set to 3-d",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Elapsed, zulu, local and Hobbs time each appear as three elements whose paths end in
        /// _hours, _minutes and _seconds. The three elements of a group share one Description, so
        /// only DataRef or Units tells them apart.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerElapsedTimeHours
        {
            get
            {
                // Units is "hours" here, matching the path suffix. The minutes and seconds
                // siblings below follow the same pairing of suffix and label.
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/elapsed_time_hours",
                    Units = @"hours",
                    Description = @"Elapsed time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Elapsed-time minutes element. Its description is identical to the hours and seconds
        /// ones, so logging by Description alone would merge the three.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerElapsedTimeMinutes
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/elapsed_time_minutes",
                    Units = @"minutes",
                    Description = @"Elapsed time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Elapsed-time seconds element, the last of the elapsed group.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerElapsedTimeSeconds
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/elapsed_time_seconds",
                    Units = @"seconds",
                    Description = @"Elapsed time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Zulu group: the same three-way hours/minutes/seconds split as the elapsed group, with
        /// its own shared description.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerZuluTimeHours
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/zulu_time_hours",
                    Units = @"hours",
                    Description = @"Zulu time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Zulu minutes; path and Units differ from the hours element only in the last word.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerZuluTimeMinutes
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/zulu_time_minutes",
                    Units = @"minutes",
                    Description = @"Zulu time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Zulu seconds, closing the zulu group.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerZuluTimeSeconds
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/zulu_time_seconds",
                    Units = @"seconds",
                    Description = @"Zulu time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Local-time group, built the same way. Per the descriptions, it and the zulu group are
        /// separate readings on the dash, so a consumer chooses one or the other.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerLocalTimeHours
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/local_time_hours",
                    Units = @"hours",
                    Description = @"Local time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Local minutes, paired with the local hours and seconds elements around it.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerLocalTimeMinutes
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/local_time_minutes",
                    Units = @"minutes",
                    Description = @"Local time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Local seconds, closing the local-time group.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerLocalTimeSeconds
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/local_time_seconds",
                    Units = @"seconds",
                    Description = @"Local time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Hobbs-time group, the fourth hours/minutes/seconds triple in this region.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerHobbsTimeHours
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/hobbs_time_hours",
                    Units = @"hours",
                    Description = @"Hobbs time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Hobbs minutes; it shares its description with the other two Hobbs elements.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerHobbsTimeMinutes
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/hobbs_time_minutes",
                    Units = @"minutes",
                    Description = @"Hobbs time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Hobbs seconds, closing the Hobbs group.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerHobbsTimeSeconds
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/hobbs_time_seconds",
                    Units = @"seconds",
                    Description = @"Hobbs time on the dash.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Flag labelled "bool", the spelling used by the clock flags. The autopilot and EFIS flags
        /// use "boolean" instead.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerTimerRunning
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/timer_running",
                    Units = @"bool",
                    Description = @"timer running flag",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Flag for GMT, with the same "bool" label as the timer-running flag.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerTimerIsGMT
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/timer_is_GMT",
                    Units = @"bool",
                    Description = @"is GMT flag",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Flag for whether the date is shown; together with the day and month elements below it
        /// covers the clock's date display.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerDateIsShowing
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/date_is_showing",
                    Units = @"bool",
                    Description = @"date is showing flag",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Units "day_of_month" is a label, not a numeric range. The description ties it to local
        /// time, so it follows the local clock rather than zulu.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerCurrentDay
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/current_day",
                    Units = @"day_of_month",
                    Description = @"Local day on the clock.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Month companion to the day element above, also described as local, with Units
        /// "month_of_year".
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerCurrentMonth
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/current_month",
                    Units = @"month_of_year",
                    Description = @"Local month on the clock.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Per the description, 0 is stopped, 1 is counting and 2 is flight recording. Code
        /// switching on this value should handle those three cases by number.
        /// </summary>
        public static DataRefElement Cockpit2ClockTimerTimerMode
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/clock_timer/timer_mode",
                    Units = @"enum",
                    Description = @"0 is stopped, 1 is counting, 2 is flight recording",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Units "-1..1" is a range label centred on zero, so both directions of travel are
        /// covered. The description asks that the value be treated as read-only, since it reports
        /// the physical position.
        /// </summary>
        public static DataRefElement Cockpit2ControlsYokePitchRatio
        {
            get
            {
                // The three-part description is joined at compile time into one constant string.
                // The roll and heading elements below carry the identical text.
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/yoke_pitch_ratio",
                    Units = @"-1..1",
                    Description = @"This is the physical location of the control, which may differ due" + 
                        " to model overrides or by the fact that we know pitch has no load. Treat " +
                        "this as read-only.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Roll counterpart of the pitch ratio, with the same range label and the same description
        /// string.
        /// </summary>
        public static DataRefElement Cockpit2ControlsYokeRollRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/yoke_roll_ratio",
                    Units = @"-1..1",
                    Description = @"This is the physical location of the control, which may differ due" + 
                        " to model overrides or by the fact that we know pitch has no load. Treat " +
                        "this as read-only.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Heading counterpart, the third yoke axis. Range and description match the pitch and roll
        /// elements.
        /// </summary>
        public static DataRefElement Cockpit2ControlsYokeHeadingRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/yoke_heading_ratio",
                    Units = @"-1..1",
                    Description = @"This is the physical location of the control, which may differ due" + 
                        " to model overrides or by the fact that we know pitch has no load. Treat " +
                        "this as read-only.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// From here a run of controls uses the one-sided label "0..1" with one shared two-part
        /// description. Nothing in this code clamps a value to that range; it only records the
        /// label.
        /// </summary>
        public static DataRefElement Cockpit2ControlsSpeedbrakeRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/speedbrake_ratio",
                    Units = @"0..1",
                    Description = @"This is the physical location of the control, which may differ du" + 
                        "e to model overrides.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Wing sweep ratio, same range and description as speedbrake.
        /// </summary>
        public static DataRefElement Cockpit2ControlsWingsweepRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/wingsweep_ratio",
                    Units = @"0..1",
                    Description = @"This is the physical location of the control, which may differ du" + 
                        "e to model overrides.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Thrust vector ratio, same range and description.
        /// </summary>
        public static DataRefElement Cockpit2ControlsThrustVectorRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/thrust_vector_ratio",
                    Units = @"0..1",
                    Description = @"This is the physical location of the control, which may differ du" + 
                        "e to model overrides.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Dihedral ratio, same range and description.
        /// </summary>
        public static DataRefElement Cockpit2ControlsDihedralRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/dihedral_ratio",
                    Units = @"0..1",
                    Description = @"This is the physical location of the control, which may differ du" + 
                        "e to model overrides.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Incidence ratio, same range and description.
        /// </summary>
        public static DataRefElement Cockpit2ControlsIncidenceRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/incidence_ratio",
                    Units = @"0..1",
                    Description = @"This is the physical location of the control, which may differ du" + 
                        "e to model overrides.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Wing retraction ratio, same range and description.
        /// </summary>
        public static DataRefElement Cockpit2ControlsWingRetractionRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/wing_retraction_ratio",
                    Units = @"0..1",
                    Description = @"This is the physical location of the control, which may differ du" + 
                        "e to model overrides.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Flap ratio reports the control's position. The flap handle deploy ratio further down is
        /// a separate path.
        /// </summary>
        public static DataRefElement Cockpit2ControlsFlapRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/flap_ratio",
                    Units = @"0..1",
                    Description = @"This is the physical location of the control, which may differ du" + 
                        "e to model overrides.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Parking brake ratio, using the same 0..1 label as the two wheel brakes that follow.
        /// </summary>
        public static DataRefElement Cockpit2ControlsParkingBrakeRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/parking_brake_ratio",
                    Units = @"0..1",
                    Description = @"This is the physical location of the control, which may differ du" + 
                        "e to model overrides.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// The left and right brakes are separate elements, so a consumer showing both has to
        /// request two paths.
        /// </summary>
        public static DataRefElement Cockpit2ControlsLeftBrakeRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/left_brake_ratio",
                    Units = @"0..1",
                    Description = @"This is the physical location of the control, which may differ du" + 
                        "e to model overrides.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Right brake, the pair to the left brake above.
        /// </summary>
        public static DataRefElement Cockpit2ControlsRightBrakeRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/right_brake_ratio",
                    Units = @"0..1",
                    Description = @"This is the physical location of the control, which may differ du" + 
                        "e to model overrides.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Flag labelled "bool". Its description text is separate from the path name, so a consumer
        /// should take the meaning of true and false from the description.
        /// </summary>
        public static DataRefElement Cockpit2ControlsGearHandleDown
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/gear_handle_down",
                    Units = @"bool",
                    Description = @"true if gear up, false if gear down.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// The description is three literals joined at compile time into one constant string. Per
        /// that text, its effect depends on how complex the aircraft is.
        /// </summary>
        public static DataRefElement Cockpit2ControlsNosewheelSteerOn
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/nosewheel_steer_on",
                    Units = @"bool",
                    Description = @"false means that NWS is disconnected by the rudder pedals.  In a s" + 
                        "imple aircraft this is equivalent to parking brake.  In a sophisticated ai" + 
                        "rcraft, this might have no effect.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Per the description, 0 is directionally free and 1 is locked to wheel direction, with
        /// the range label allowing values between.
        /// </summary>
        public static DataRefElement Cockpit2ControlsTailwheelLockRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/tailwheel_lock_ratio",
                    Units = @"0..1",
                    Description = @"Tailwheel lock - 0=directionally free, 1=locked to wheel direction" + 
                        ".",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// The four trim elements share the "-1..1" label and one identical description, so only
        /// DataRef separates aileron, elevator, rudder and rotor.
        /// </summary>
        public static DataRefElement Cockpit2ControlsAileronTrim
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/aileron_trim",
                    Units = @"-1..1",
                    Description = @"Trims. Currently Not Supported!",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Elevator trim, same label and description as aileron trim.
        /// </summary>
        public static DataRefElement Cockpit2ControlsElevatorTrim
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/elevator_trim",
                    Units = @"-1..1",
                    Description = @"Trims. Currently Not Supported!",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Rudder trim, same label and description.
        /// </summary>
        public static DataRefElement Cockpit2ControlsRudderTrim
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/rudder_trim",
                    Units = @"-1..1",
                    Description = @"Trims. Currently Not Supported!",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Rotor trim, the last of the four trim elements.
        /// </summary>
        public static DataRefElement Cockpit2ControlsRotorTrim
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/rotor_trim",
                    Units = @"-1..1",
                    Description = @"Trims. Currently Not Supported!",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Water rudder knob, labelled "0..1" like the other control ratios but with its own
        /// description.
        /// </summary>
        public static DataRefElement Cockpit2ControlsWaterRudderHandleRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/water_rudder_handle_ratio",
                    Units = @"0..1",
                    Description = @"This is the rotation knob for the water rudder.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// The description treats 1.0 "or close" as the full-deploy point. A consumer testing for
        /// that state should compare against a threshold near 1.0 rather than use exact float
        /// equality.
        /// </summary>
        public static DataRefElement Cockpit2ControlsFlapHandleDeployRatio
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/controls/flap_handle_deploy_ratio",
                    Units = @"0..1",
                    Description = @"When this value equals 1.0 (or close) we are white-knuckling it.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Units is "enum", and the description names MAP as the value that shows the map. The
        /// numeric mapping of the modes is not given in this metadata.
        /// </summary>
        public static DataRefElement Cockpit2EFISMapMode
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/EFIS/map_mode",
                    Units = @"enum",
                    Description = @"Set to MAP to show the map.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Labelled "boolean", like the other EFIS flags. The description is two literals joined at
        /// compile time.
        /// </summary>
        public static DataRefElement Cockpit2EFISMapModeIsHSI
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/EFIS/map_mode_is_HSI",
                    Units = @"boolean",
                    Description = @"Where is the multi-function display?  Override cockpit or pilot pl" + 
                        "ane?",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Per the description, the value is an index into the range menu, not a distance.
        /// Converting it to nautical miles means looking it up in the menu the description points
        /// to.
        /// </summary>
        public static DataRefElement Cockpit2EFISMapRange
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/EFIS/map_range",
                    Units = @"enum",
                    Description = @"Index into menus.  Follow map_range_modes for menu in original nauti" + 
                        "cal miles.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// An enum like map_mode; the description names ARGUS as the value that shows it.
        /// </summary>
        public static DataRefElement Cockpit2EFISArgusMode
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/EFIS/ARGUS_mode",
                    Units = @"enum",
                    Description = @"Set to ARGUS to show argus.",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// The value is an index into the ECAM modes, per the description. The list of modes is not
        /// part of this element.
        /// </summary>
        public static DataRefElement Cockpit2EFISEcamMode
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/EFIS/ecam_mode",
                    Units = @"enum",
                    Description = @"index into ECAM modes",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Weather display flag, labelled "boolean". The next two EFIS flags use the same label.
        /// </summary>
        public static DataRefElement Cockpit2EFISEFISWeatherOn
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/EFIS/EFIS_weather_on",
                    Units = @"boolean",
                    Description = @"is weather turned on?",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// TCAS display flag, same label and shape as the weather flag.
        /// </summary>
        public static DataRefElement Cockpit2EFISEFISTcasOn
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/EFIS/EFIS_tcas_on",
                    Units = @"boolean",
                    Description = @"is TCAS turned on?",
                    Frequency = DefaultFrequency
                };
            }
        }
        /// <summary>
        /// Airport display flag, the last element in this region, built exactly like the other EFIS
        /// flags.
        /// </summary>
        public static DataRefElement Cockpit2EFISEFISAirportOn
        {
            get
            {
                return new DataRefElement()
                {
                    DataRef = @"sim/cockpit2/EFIS/EFIS_airport_on",
                    Units = @"boolean",
                    Description = @"is airport mode turned on?",
                    Frequency = DefaultFrequency
                };
            }
        }
        #endregion
    }
}
