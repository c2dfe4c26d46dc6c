/*
 * Adds to the partial DataRefs class a flat catalogue of static properties, one per
 * control-surface deflection path under flightmodel/controls. They cover wing flaps, yaw ailerons,
 * horizontal and vertical stabiliser surfaces, and the mwing01 to mwing03 surfaces. Each property
 * is expression-bodied, so every read builds a new DataRefElement from four values: the path
 * string, the Units literal "string", a readable Description and the class's DefaultFrequency.
 * DefaultFrequency is the only shared input and is read at the moment of each access. No property
 * depends on another, and none has to be read in any order.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// Property names are the path in PascalCase with the slashes and underscore dropped:
        /// flightmodel/controls/wing2r_fla1def becomes Flightmodel + Controls + Wing2r + Fla1def,
        /// and a new entry should follow the same spelling to stay findable. Because of the =&gt;
        /// body, two reads of this property return two separate elements, and setting Frequency or
        /// Description on one never reaches the next read.
        /// </summary>
        public static DataRefElement FlightmodelControlsWing2rFla1def => new DataRefElement() { DataRef = "flightmodel/controls/wing2r_fla1def", Units = "string", Description = "Wing 2 Flap 1", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing2rFla2def => new DataRefElement() { DataRef = "flightmodel/controls/wing2r_fla2def", Units = "string", Description = "Wing 2 Flap 2", Frequency = DefaultFrequency };
        /// <summary>
        /// Left and right sides share a Description here: wing3l_fla1def and wing3r_fla1def are
        /// both "Wing 3 Flap 1". Any lookup that must tell entries apart has to key on DataRef,
        /// which is distinct for every entry in this file.
        /// </summary>
        public static DataRefElement FlightmodelControlsWing3lFla1def => new DataRefElement() { DataRef = "flightmodel/controls/wing3l_fla1def", Units = "string", Description = "Wing 3 Flap 1", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing3lFla2def => new DataRefElement() { DataRef = "flightmodel/controls/wing3l_fla2def", Units = "string", Description = "Wing 3 Flap 2", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing3rFla1def => new DataRefElement() { DataRef = "flightmodel/controls/wing3r_fla1def", Units = "string", Description = "Wing 3 Flap 1", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing3rFla2def => new DataRefElement() { DataRef = "flightmodel/controls/wing3r_fla2def", Units = "string", Description = "Wing 3 Flap 2", Frequency = DefaultFrequency };
        /// <summary>
        /// The wing number and the l or r side sit in the path segment before the underscore, and
        /// the flap index 1 or 2 follows fla. The wing 4 entries repeat the wing 3 layout with only
        /// the number changed.
        /// </summary>
        public static DataRefElement FlightmodelControlsWing4lFla1def => new DataRefElement() { DataRef = "flightmodel/controls/wing4l_fla1def", Units = "string", Description = "Wing 4 Flap 1", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing4lFla2def => new DataRefElement() { DataRef = "flightmodel/controls/wing4l_fla2def", Units = "string", Description = "Wing 4 Flap 2", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing4rFla1def => new DataRefElement() { DataRef = "flightmodel/controls/wing4r_fla1def", Units = "string", Description = "Wing 4 Flap 1", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing4rFla2def => new DataRefElement() { DataRef = "flightmodel/controls/wing4r_fla2def", Units = "string", Description = "Wing 4 Flap 2", Frequency = DefaultFrequency };
        /// <summary>
        /// Yaw aileron paths carry no 1 or 2 index, so each wing side has a single yawbdef entry
        /// rather than a pair.
        /// </summary>
        public static DataRefElement FlightmodelControlsWing1lYawbdef => new DataRefElement() { DataRef = "flightmodel/controls/wing1l_yawbdef", Units = "string", Description = "Wing 1 Yaw aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing1rYawbdef => new DataRefElement() { DataRef = "flightmodel/controls/wing1r_yawbdef", Units = "string", Description = "Wing 1 Right Yaw aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing2lYawbdef => new DataRefElement() { DataRef = "flightmodel/controls/wing2l_yawbdef", Units = "string", Description = "Wing 2 Left Yaw aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing2rYawbdef => new DataRefElement() { DataRef = "flightmodel/controls/wing2r_yawbdef", Units = "string", Description = "Wing 2 Right Yaw aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing3lYawbdef => new DataRefElement() { DataRef = "flightmodel/controls/wing3l_yawbdef", Units = "string", Description = "Wing 3 Left Yaw aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing3rYawbdef => new DataRefElement() { DataRef = "flightmodel/controls/wing3r_yawbdef", Units = "string", Description = "Wing 3 Right Yaw aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing4lYawbdef => new DataRefElement() { DataRef = "flightmodel/controls/wing4l_yawbdef", Units = "string", Description = "Wing 4 Left Yaw aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsWing4rYawbdef => new DataRefElement() { DataRef = "flightmodel/controls/wing4r_yawbdef", Units = "string", Description = "Wing 4 Right Yaw aileron", Frequency = DefaultFrequency };
        /// <summary>
        /// Elevator entries come in index pairs per horizontal stabiliser, elv1def and elv2def.
        /// Both members of a pair share the Description "Hstab1 Elevator" or "Hstab2 Elevator", so
        /// only the path separates them.
        /// </summary>
        public static DataRefElement FlightmodelControlsHstab1Elv1def => new DataRefElement() { DataRef = "flightmodel/controls/hstab1_elv1def", Units = "string", Description = "Hstab1 Elevator", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsHstab1Elv2def => new DataRefElement() { DataRef = "flightmodel/controls/hstab1_elv2def", Units = "string", Description = "Hstab1 Elevator", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsHstab2Elv1def => new DataRefElement() { DataRef = "flightmodel/controls/hstab2_elv1def", Units = "string", Description = "Hstab2 Elevator", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsHstab2Elv2def => new DataRefElement() { DataRef = "flightmodel/controls/hstab2_elv2def", Units = "string", Description = "Hstab2 Elevator", Frequency = DefaultFrequency };
        /// <summary>
        /// The vertical stabiliser rudders follow the same pairing as the elevators above, with
        /// rud1def and rud2def under vstab1 and vstab2, and again one Description per pair.
        /// </summary>
        public static DataRefElement FlightmodelControlsVstab1Rud1def => new DataRefElement() { DataRef = "flightmodel/controls/vstab1_rud1def", Units = "string", Description = "Vstab1 Rudder", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsVstab1Rud2def => new DataRefElement() { DataRef = "flightmodel/controls/vstab1_rud2def", Units = "string", Description = "Vstab1 Rudder", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsVstab2Rud1def => new DataRefElement() { DataRef = "flightmodel/controls/vstab2_rud1def", Units = "string", Description = "Vstab2 Rudder", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsVstab2Rud2def => new DataRefElement() { DataRef = "flightmodel/controls/vstab2_rud2def", Units = "string", Description = "Vstab2 Rudder", Frequency = DefaultFrequency };
        /// <summary>
        /// Each mwing block lists aileron, spoiler and flap pairs, then a single yaw aileron, then
        /// elevator and rudder pairs, all under the same mwingNN prefix. The two-digit number keeps
        /// its leading zero in both the path and the property name, so mwing01 maps to Mwing01.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing01Ail1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_ail1def", Units = "string", Description = "MWing01 Aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing01Ail2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_ail2def", Units = "string", Description = "MWing01 Aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing01Spo1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_spo1def", Units = "string", Description = "MWing01 Spoiler", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing01Spo2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_spo2def", Units = "string", Description = "MWing01 Spoiler", Frequency = DefaultFrequency };
        /// <summary>
        /// Unlike the other pairs in the block, the flap entries put the index into the
        /// Description, as Flap1 deflection and Flap2 deflection. That makes these two the only
        /// mwing01 pair a caller can tell apart by Description alone.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing01Fla1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_fla1def", Units = "string", Description = "MWing01 Flap1 deflection", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing01Fla2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_fla2def", Units = "string", Description = "MWing01 Flap2 deflection", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing01Yawbdef => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_yawbdef", Units = "string", Description = "MWing01 Yaw aileron", Frequency = DefaultFrequency };
        /// <summary>
        /// Elevator and rudder entries in the mwing blocks reuse one Description per pair, as the
        /// aileron and spoiler pairs do.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing01Elv1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_elv1def", Units = "string", Description = "MWing01 Elevator", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing01Elv2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_elv2def", Units = "string", Description = "MWing01 Elevator", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing01Rud1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_rud1def", Units = "string", Description = "MWing01 Rudder", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing01Rud2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing01_rud2def", Units = "string", Description = "MWing01 Rudder", Frequency = DefaultFrequency };
        /// <summary>
        /// The mwing02 block repeats the mwing01 layout entry for entry, changing only 01 to 02 in
        /// the path, the property name and the Description prefix.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing02Ail1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_ail1def", Units = "string", Description = "MWing02 Aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing02Ail2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_ail2def", Units = "string", Description = "MWing02 Aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing02Spo1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_spo1def", Units = "string", Description = "MWing02 Spoiler", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing02Spo2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_spo2def", Units = "string", Description = "MWing02 Spoiler", Frequency = DefaultFrequency };
        /// <summary>
        /// Flap Descriptions again carry the index, matching the mwing01 flap pair, so this is the
        /// one mwing02 pair whose Descriptions differ.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing02Fla1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_fla1def", Units = "string", Description = "MWing02 Flap1 deflection", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing02Fla2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_fla2def", Units = "string", Description = "MWing02 Flap2 deflection", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing02Yawbdef => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_yawbdef", Units = "string", Description = "MWing02 Yaw aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing02Elv1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_elv1def", Units = "string", Description = "MWing02 Elevator", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing02Elv2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_elv2def", Units = "string", Description = "MWing02 Elevator", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing02Rud1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_rud1def", Units = "string", Description = "MWing02 Rudder", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing02Rud2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing02_rud2def", Units = "string", Description = "MWing02 Rudder", Frequency = DefaultFrequency };
        /// <summary>
        /// The mwing03 block begins with the same aileron, spoiler, flap and yaw aileron sequence
        /// as the two blocks before it.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing03Ail1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing03_ail1def", Units = "string", Description = "MWing03 Aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing03Ail2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing03_ail2def", Units = "string", Description = "MWing03 Aileron", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing03Spo1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing03_spo1def", Units = "string", Description = "MWing03 Spoiler", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing03Spo2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing03_spo2def", Units = "string", Description = "MWing03 Spoiler", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing03Fla1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing03_fla1def", Units = "string", Description = "MWing03 Flap1 deflection", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing03Fla2def => new DataRefElement() { DataRef = "flightmodel/controls/mwing03_fla2def", Units = "string", Description = "MWing03 Flap2 deflection", Frequency = DefaultFrequency };
        public static DataRefElement FlightmodelControlsMwing03Yawbdef => new DataRefElement() { DataRef = "flightmodel/controls/mwing03_yawbdef", Units = "string", Description = "MWing03 Yaw aileron", Frequency = DefaultFrequency };
        /// <summary>
        /// Every entry in this file, this last one included, uses the same Units literal "string"
        /// and the same DefaultFrequency. Changing either for one surface means editing that single
        /// initializer, while a change to DefaultFrequency itself reaches every entry on its next
        /// read.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing03Elv1def => new DataRefElement() { DataRef = "flightmodel/controls/mwing03_elv1def", Units = "string", Description = "MWing03 Elevator", Frequency = DefaultFrequency };
    }
}
