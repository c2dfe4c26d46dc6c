/*
 * Extends the partial DataRefs class with static read-only properties that each describe one
 * simulator dataref: its path, a units label, a description and an update frequency. Every getter
 * builds a new DataRefElement on each access, so nothing is cached or shared between calls, and
 * changing a returned element affects only that instance. All properties here use the same Hz50
 * frequency member of the class. The regions only group the properties for reading and have no
 * effect on the compiled code.
 */
using System.Linq;

namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {

        #region /------------------ flightmodel2/controls ------------------\
        /// <summary>
        /// Each access runs the object initializer again and returns a separate instance. Code that
        /// stores an element and edits it later will not change what the next read of this property
        /// returns.
        /// </summary>
        public static DataRefElement Flightmodel2ControlsWingsweepRatio
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/wingsweep_ratio", Units = "ratio", Description = "The wing sweep, 0 =forward, 1=aft.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsThrustVectorRatio
        {
            // Units is a free-text label rather than a type. A value called "ratio" here says
            // nothing about range or sign, so range limits can only be read from the Description
            // text.
            get { return new DataRefElement { DataRef = "flightmodel2/controls/thrust_vector_ratio", Units = "ratio", Description = "Down defaults to 1 if not supplied", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsDihedralRatio
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/dihedral_ratio", Units = "ratio", Description = "Positive pulls the wings down", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsIncidenceRatio
        {
            // Only the DataRef string names the simulator value. Units, Description and Frequency
            // are metadata carried alongside it.
            get { return new DataRefElement { DataRef = "flightmodel2/controls/incidence_ratio", Units = "ratio", Description = "Default is 2 for all surfaces", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsWingRetractionRatio
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/wing_retraction_ratio", Units = "ratio", Description = "Full is x-wings/wingtip extended, or swept wings.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsFlapHandleDeployRatio
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/flap_handle_deploy_ratio", Units = "ratio", Description = "The handle is part of the left side panel", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsSlat1DeployRatio
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/slat1_deploy_ratio", Units = "ratio", Description = "Leading edge device for wing roll control", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsSlat2DeployRatio
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/slat2_deploy_ratio", Units = "ratio", Description = "Leading edge device for wing roll control", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsFlap1DeployRatio
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/flap1_deploy_ratio", Units = "ratio", Description = "The angle of flaps", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsFlap2DeployRatio
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/flap2_deploy_ratio", Units = "ratio", Description = "The angle of flaps", Frequency = Hz50 }; }
        }

        /// <summary>
        /// Unlike the neighbouring control properties, this one reports degrees. Code that treats
        /// every flightmodel2/controls entry as a ratio would misread it.
        /// </summary>
        public static DataRefElement Flightmodel2ControlsStabilizerDeflectionDegrees
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/stabilizer_deflection_degrees", Units = "degrees", Description = "Horizontal stabilator.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsAileronTrim
        {
            // This trim value is signed. Per its description, -1 is full left and 1 is full right,
            // so 0 is the neutral midpoint rather than the minimum.
            get { return new DataRefElement { DataRef = "flightmodel2/controls/aileron_trim", Units = "ratio", Description = "Aileron trim ranges from -1 (left) to 1 (right)", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsElevatorTrim
        {
            // The description points to companion .max and .min values for the real limits. Code
            // that clamps this value to -1..1 may cut off a valid trim setting.
            get { return new DataRefElement { DataRef = "flightmodel2/controls/elevator_trim", Units = "ratio", Description = "command pitch trim - scale is nominally - 1 to 1, but see .max and .min.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsRudderTrim
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/rudder_trim", Units = "ratio", Description = "command yaw trim", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsRotorTrim
        {
            get { return new DataRefElement { DataRef = "flightmodel2/controls/rotor_trim", Units = "ratio", Description = "command pitch trim - scale is nominally - 1 to 1, but see .max and .min.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2ControlsWaterRudderDeployRatio
        {
            // The description is built with + and embedded "\n", so it forms one string that shows
            // as two lines. The concatenation only keeps the source lines short.
            get { return new DataRefElement { DataRef = "flightmodel2/controls/water_rudder_deploy_ratio", Units = "ratio", Description = "0 = water rudders completely retracted into the sponsons,\n" +
                "1 = completely deployed", Frequency = Hz50 }; }
        }
        #endregion

        #region /------------------ flightmodel2/lights ------------------\
        public static DataRefElement Flightmodel2LightsStrobeFlashNow
        {
            // The units label marks an array, with one element per strobe set according to the
            // description. A consumer writes 1 to fire a flash, and the simulator resets it to 0,
            // so nothing needs to clear it after writing.
            get { return new DataRefElement { DataRef = "flightmodel2/lights/strobe_flash_now", Units = "bool array", Description = "enumerates each strobe light set.\n" +
                "Rather than detecting flashes and trying to stay synced,\n" +
                "simply set this to 1 each time you want to strobe to pop.\n" +
                "XPlane will auto-clear it.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2LightsOverrideBeaconsAndStrobes
        {
            // Like the strobe entry, this is labelled a bool array. The frequency is the same Hz50
            // used for continuous ratios, even though the value holds flags.
            get { return new DataRefElement { DataRef = "flightmodel2/lights/override_beacons_and_strobes", Units = "bool array", Description = "Allows manual control over the lights.", Frequency = Hz50 }; }
        }

        #endregion

        #region /------------------ flightmodel2/misc ------------------\
        public static DataRefElement Flightmodel2MiscCanopyOpenRatio
        {
            // Per the description, a value of 1 means the canopy is fully open, which implies 0 is
            // closed.
            get { return new DataRefElement { DataRef = "flightmodel2/misc/canopy_open_ratio", Units = "ratio", Description = "canopy fully open.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscTailhookDeployRatio
        {
            get { return new DataRefElement { DataRef = "flightmodel2/misc/tailhook_deploy_ratio", Units = "ratio", Description = "note that .commanded is rarely, if ever used.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscWaterScoopDeployRatio
        {
            // The endpoints are given in the description: 0 is fully retracted and 1 is full
            // scooping. Values in between are partial deployment.
            get { return new DataRefElement { DataRef = "flightmodel2/misc/water_scoop_deploy_ratio", Units = "ratio", Description = "0 = fully retracted,\n" +
                "1 = full scooping", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscWaterDropDeployRatio
        {
            get { return new DataRefElement { DataRef = "flightmodel2/misc/water_drop_deploy_ratio", Units = "ratio", Description = "0 = drop doors are closed,\n" +
                "1 = drop doors are completely open", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscPressureOutflowRatio
        {
            // Units still says "ratio", but the description gives a 0 to 10 scale. Normalising to
            // 0..1 needs a division by 10, so a reading of 5 means half of maximum outflow.
            get { return new DataRefElement { DataRef = "flightmodel2/misc/pressure_outflow_ratio", Units = "ratio", Description = "What ratio of our maximum outflow are we outgassing at this\n" +
                "moment?\n" +
                "IMPORTANT: this is a goberment regulatory scale ranging from\n" +
                "0 to 10, NOT what you'd think of for a 0-1 scale.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscAoAAngleDegrees
        {
            // The multi-line description marks this dataref as deprecated in favour of another
            // path. This property still points at the flightmodel2/misc path.
            get { return new DataRefElement { DataRef = "flightmodel2/misc/AoA_angle_degrees", Units = "degrees", Description = "The angle of attack, in degrees, Averaged, filtered value.\n" +
                "\n" +
                "DEPRECATED - use sim/aircraft/forces/axp_alpha instead, which\n" +
                "is more accurate.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscYawStringAngle
        {
            get { return new DataRefElement { DataRef = "flightmodel2/misc/yaw_string_angle", Units = "degrees", Description = "The yaw string's angle in degrees, 0 is centered.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscYawStringAirspeed
        {
            // The DataRef path sits under flightmodel2/position and the units are m/s, even though
            // the property is in the misc region. Go by the path and units, not the grouping or
            // the description, when deciding what value this is.
            get { return new DataRefElement { DataRef = "flightmodel2/position/indicated_airspeed2", Units = "m/s", Description = "The yaw string's angle in degrees, 0 is centered.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscGforceNormal
        {
            // This path comes from the sim/flightmodel/forces tree and reports Gs. The misc region
            // here is only where the property was placed, not part of the path.
            get { return new DataRefElement { DataRef = "sim/flightmodel/forces/g_nrml", Units = "Gs", Description = "The yaw string's angle in degrees, 0 is centered.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscGforceAxil
        {
            // This is the same pattern as the normal-load property: a force-tree path with units
            // of Gs. Only the path suffix differs between the three load properties.
            get { return new DataRefElement { DataRef = "sim/flightmodel/forces/g_axil", Units = "Gs", Description = "The yaw string's angle in degrees, 0 is centered.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscGforceSide
        {
            // This is the third load axis. Normal, axial and side properties differ only in the
            // last path segment and otherwise build identical metadata.
            get { return new DataRefElement { DataRef = "sim/flightmodel/forces/g_side", Units = "Gs", Description = "The yaw string's angle in degrees, 0 is centered.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscAutoStartInProgress
        {
            // The path is under sim/cockpit2/engine/actuators, despite the Flightmodel2Misc prefix
            // on the property name. Per the description, writing 1 shows the auto start dialog
            // until one of the listed events happens or 0 is written back.
            get { return new DataRefElement { DataRef = "sim/cockpit2/engine/actuators/auto_start_in_progress", Units = "bool array", Description = "Makes the auto start menu item act like it was\n" +
                "selected via a menu or button.  Set to 1 to display\n" +
                "the auto start dialog until the player ‘flies away’,\n" +
                "transfers to 3-d cockpit view, the plane crashes, the\n" +
                "dialog is dismissed or this value is set to 0.", Frequency = Hz50 }; }
        }

        public static DataRefElement Flightmodel2MiscAutoBoardInProgress
        {
            // This property shares its units and its full description text with the auto start
            // entry. Only the DataRef path, under flightmodel2/misc, tells the two apart.
            get { return new DataRefElement { DataRef = "flightmodel2/misc/auto_board_in_progress", Units = "bool array", Description = "Makes the auto start menu item act like it was\n" +
                "selected via a menu or button.  Set to 1 to display\n" +
                "the auto start dialog until the player ‘flies away’,\n" +
                "transfers to 3-d cockpit view, the plane crashes, the\n" +
                "dialog is dismissed or this value is set to 0.", Frequency = Hz50 }; }
        }
        #endregion

    }
}
