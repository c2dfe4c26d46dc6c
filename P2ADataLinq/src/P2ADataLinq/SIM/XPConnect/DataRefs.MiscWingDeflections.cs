/*
 * Declares, as part of the DataRefs class, static read-only properties that each describe one
 * wing-surface deflection value. Each property carries the value's DataRef path, a Units string, a
 * readable Description and a polling Frequency. Every getter builds a new DataRefElement with an
 * object initializer, so nothing is cached here and no state is shared between entries except the
 * DefaultFrequency value they all read. Entries are grouped by two-digit wing number and, within a
 * wing, by surface: aileron, spoiler, flaps, yaw balancer, elevator and rudder, numbered 1 or 2
 * except the yaw balancer. A caller reads a property and passes the returned element to whatever
 * subscribes to or reads DataRefs.
 */
namespace P2ADataLinq.SIM.XPConnect
{ 
      public sealed partial class DataRefs
        {

        /// <summary>
        /// Property names mirror the DataRef path. After the Flightmodel and Controls prefixes come
        /// Mwing, the two-digit wing number, a three-letter surface code with its index, and then
        /// def. Here mwing + 08 + rud1 + def gives the path tail mwing08rud1def.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing08Rud1def
        {
            // The getter constructs a fresh element on every read, so two reads of this property
            // return two distinct objects. A caller may change fields on one without affecting the
            // next read. Because each read allocates, code that polls in a loop should read the
            // property once and keep the result.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing08rud1def", Units = "1", Description = "wing 08 rudder 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing08Rud2def
        {
            // Only the DataRef string identifies the simulator value. Description is a separate
            // hand-written label, not derived from the path, so editing one does not update the
            // other and the two must be kept in step by hand.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing08rud2def", Units = "1", Description = "wing 08 rudder 2 deflection", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// Starts the wing 09 group, which runs in a fixed order: aileron 1 and 2, spoiler 1 and 2,
        /// flaps 1 and 2, yaw balancer, elevator 1 and 2, rudder 1 and 2. Wings 10, 11 and 12
        /// repeat that same order.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing09Ail1def
        {
            // Every entry shares the Frequency constant DefaultFrequency.
            // Changing that constant changes the polling frequency of all of them together. To
            // poll one surface at a different rate, give it its own value here instead of editing
            // the constant.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09ail1def", Units = "1", Description = "wing 09 aileron 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing09Ail2def
        {
            // Units is the literal text "1" in every entry here, not a number. It is passed along
            // as a string, so any code that parses or compares units sees the character '1'.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09ail2def", Units = "1", Description = "wing 09 aileron 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing09Spo1def
        {
            // Spoiler entries differ from the aileron entries only in the surface code, spo
            // instead of ail, which appears in both the property name and the path.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09spo1def", Units = "1", Description = "wing 09 spoiler 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing09Spo2def
        {
            // Index 2 differs from index 1 only in the digit before def, in the name, the path and
            // the Description alike. For example, mwing09spo1def becomes mwing09spo2def.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09spo2def", Units = "1", Description = "wing 09 spoiler 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing09Fla1def
        {
            // The path code is fla while the Description spells out flaps. A text search for fla
            // in Descriptions will still match, but a search for flaps in DataRef strings will
            // not.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09fla1def", Units = "1", Description = "wing 09 flaps 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing09Fla2def
        {
            // Setting Frequency on an element returned here changes only that object. The next
            // read of FlightmodelControlsMwing09Fla2def builds a new element with DefaultFrequency
            // again.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09fla2def", Units = "1", Description = "wing 09 flaps 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing09Yawbdef
        {
            // The yaw balancer has one entry per wing and no index: yawb sits directly before def,
            // giving mwing09yawbdef rather than a numbered form such as yawb1.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09yawbdef", Units = "1", Description = "wing 09 yaw balancer deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing09Elv1def
        {
            // Elevator entries use the code elv. As with the other surfaces, the index is a single
            // digit placed directly before def.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09elv1def", Units = "1", Description = "wing 09 elevator 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing09Elv2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09elv2def", Units = "1", Description = "wing 09 elevator 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing09Rud1def
        {
            // Rudder entries use the code rud and close each complete wing group in the order
            // listed above.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09rud1def", Units = "1", Description = "wing 09 rudder 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing09Rud2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing09rud2def", Units = "1", Description = "wing 09 rudder 2 deflection", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// Wing 10 begins here with the same sequence as wing 09. The wing number is always written
        /// with two digits, so the path uses mwing10 and wing 9 is written 09 rather than 9.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing10Ail1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10ail1def", Units = "1", Description = "wing 10 aileron 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing10Ail2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10ail2def", Units = "1", Description = "wing 10 aileron 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing10Spo1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10spo1def", Units = "1", Description = "wing 10 spoiler 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing10Spo2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10spo2def", Units = "1", Description = "wing 10 spoiler 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing10Fla1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10fla1def", Units = "1", Description = "wing 10 flaps 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing10Fla2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10fla2def", Units = "1", Description = "wing 10 flaps 2 deflection", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The yaw balancer sits between flaps 2 and elevator 1 in every wing group. Keeping that
        /// order makes a missing or duplicated surface easy to spot when scanning a group.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing10Yawbdef
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10yawbdef", Units = "1", Description = "wing 10 yaw balancer deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing10Elv1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10elv1def", Units = "1", Description = "wing 10 elevator 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing10Elv2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10elv2def", Units = "1", Description = "wing 10 elevator 2 deflection", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// Each rudder path follows the same pattern. For wing 10, rudder 1, mwing + 10 + rud1 +
        /// def gives mwing10rud1def.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing10Rud1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10rud1def", Units = "1", Description = "wing 10 rudder 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing10Rud2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing10rud2def", Units = "1", Description = "wing 10 rudder 2 deflection", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// Wing 11 begins here, again with the same sequence. The property name uses
        /// Mwing11Ail1def, and only the capitalisation of Mwing and Ail differs from the lowercase
        /// path tail mwing11ail1def.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing11Ail1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11ail1def", Units = "1", Description = "wing 11 aileron 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing11Ail2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11ail2def", Units = "1", Description = "wing 11 aileron 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing11Spo1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11spo1def", Units = "1", Description = "wing 11 spoiler 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing11Spo2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11spo2def", Units = "1", Description = "wing 11 spoiler 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing11Fla1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11fla1def", Units = "1", Description = "wing 11 flaps 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing11Fla2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11fla2def", Units = "1", Description = "wing 11 flaps 2 deflection", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// The path for this entry is mwing11yawbdef, and the Description reads wing 11 yaw
        /// balancer deflection. Both are written out literally rather than composed from the wing
        /// number, so copying an entry to make a new one means editing the number in three places.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing11Yawbdef
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11yawbdef", Units = "1", Description = "wing 11 yaw balancer deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing11Elv1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11elv1def", Units = "1", Description = "wing 11 elevator 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing11Elv2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11elv2def", Units = "1", Description = "wing 11 elevator 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing11Rud1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11rud1def", Units = "1", Description = "wing 11 rudder 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing11Rud2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing11rud2def", Units = "1", Description = "wing 11 rudder 2 deflection", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// Wing 12 begins here, repeating the same surface order as wings 09 to 11.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing12Ail1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12ail1def", Units = "1", Description = "wing 12 aileron 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing12Ail2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12ail2def", Units = "1", Description = "wing 12 aileron 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing12Spo1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12spo1def", Units = "1", Description = "wing 12 spoiler 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing12Spo2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12spo2def", Units = "1", Description = "wing 12 spoiler 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing12Fla1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12fla1def", Units = "1", Description = "wing 12 flaps 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing12Fla2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12fla2def", Units = "1", Description = "wing 12 flaps 2 deflection", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// This property follows the same unnumbered yaw balancer form as the other wings, giving
        /// the path mwing12yawbdef.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing12Yawbdef
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12yawbdef", Units = "1", Description = "wing 12 yaw balancer deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing12Elv1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12elv1def", Units = "1", Description = "wing 12 elevator 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing12Elv2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12elv2def", Units = "1", Description = "wing 12 elevator 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing12Rud1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12rud1def", Units = "1", Description = "wing 12 rudder 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing12Rud2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing12rud2def", Units = "1", Description = "wing 12 rudder 2 deflection", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// Wing 13 begins here and uses the same pattern for its aileron, spoiler, flaps, yaw
        /// balancer and elevator entries.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing13Ail1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing13ail1def", Units = "1", Description = "wing 13 aileron 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing13Ail2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing13ail2def", Units = "1", Description = "wing 13 aileron 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing13Spo1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing13spo1def", Units = "1", Description = "wing 13 spoiler 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing13Spo2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing13spo2def", Units = "1", Description = "wing 13 spoiler 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing13Fla1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing13fla1def", Units = "1", Description = "wing 13 flaps 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing13Fla2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing13fla2def", Units = "1", Description = "wing 13 flaps 2 deflection", Frequency = DefaultFrequency}; }
        }
        /// <summary>
        /// Each read of this property allocates a new element, as for every entry. Holding on to
        /// the returned object is how a caller keeps a single shared instance for wing 13's yaw
        /// balancer.
        /// </summary>
        public static DataRefElement FlightmodelControlsMwing13Yawbdef
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing13yawbdef", Units = "1", Description = "wing 13 yaw balancer deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing13Elv1def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing13elv1def", Units = "1", Description = "wing 13 elevator 1 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing13Elv2def
        {
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing13elv2def", Units = "1", Description = "wing 13 elevator 2 deflection", Frequency = DefaultFrequency}; }
        }
        public static DataRefElement FlightmodelControlsMwing13Rud1def
        {
            // As with every entry, a misspelled DataRef string here still compiles and still
            // yields an element. The mismatch only shows up when whatever consumes the element
            // looks the path up.
            get { return new DataRefElement(){ DataRef = "1-sim/flightmodel/controls/mwing13rud1def", Units = "1", Description = "wing 13 rudder 1 deflection", Frequency = DefaultFrequency}; }
        }
    }
}
