/*
 * Provides ready-made simulator data reference descriptors for multiplayer aircraft: on/off light
 * states for slots 15 to 19, and position, attitude, control-surface, geographic and velocity
 * values for slots 10 and 11. Each static property is expression-bodied, so every read runs its
 * object initializer again and returns a freshly built DataRefElement. Each descriptor pairs a
 * simulator path string with a unit label, a readable description and DefaultFrequency, which this
 * partial DataRefs class shares with its other parts. The properties keep no state, so callers may
 * read them in any order and any number of times.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// Light descriptors come in groups of five per aircraft slot: beacon, landing, nav,
        /// strobe, taxi. The slot number appears in three places that must agree: the property
        /// name, the path segment and the Description. For example, slot 15 gives
        /// MultiplayerPositionPlane15BeaconLightsOn, the path
        /// "sim/multiplayer/position/plane15_beacon_lights_on" and "aircraft 15" in the text.
        /// Changing one of the three alone leaves a property whose name points at a different
        /// aircraft than its path.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane15BeaconLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane15_beacon_lights_on",
            Units = "unis",
            Description = "Position of aircraft 15 beacon lights on",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Slot 15 landing lights follow the beacon entry's pattern; only the light kind in the
        /// name, path and Description changes.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane15LandingLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane15_landing_lights_on",
            Units = "unis",
            Description = "Position of aircraft 15 landing lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane15NavLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane15_nav_lights_on",
            Units = "unis",
            Description = "Position of aircraft 15 nav lights on",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Strobe uses the plural "lights_on" form in its path, like beacon, landing and nav.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane15StrobeLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane15_strobe_lights_on",
            Units = "unis",
            Description = "Position of aircraft 15 strobe lights on",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Taxi is the only light kind whose path and property name both use the singular
        /// "light_on". An entry copied from one of the plural light kinds needs that word changed
        /// in both places.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane15TaxiLightOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane15_taxi_light_on",
            Units = "unis",
            Description = "Position of aircraft 15 taxi light on",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Slot 16 repeats slot 15's five light descriptors in the same order. Only the number 16
        /// differs in the name, the path and the Description.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane16BeaconLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane16_beacon_lights_on",
            Units = "unis",
            Description = "Position of aircraft 16 beacon lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane16LandingLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane16_landing_lights_on",
            Units = "unis",
            Description = "Position of aircraft 16 landing lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane16NavLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane16_nav_lights_on",
            Units = "unis",
            Description = "Position of aircraft 16 nav lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane16StrobeLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane16_strobe_lights_on",
            Units = "unis",
            Description = "Position of aircraft 16 strobe lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane16TaxiLightOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane16_taxi_light_on",
            Units = "unis",
            Description = "Position of aircraft 16 taxi light on",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Slot 17 uses the same five-entry layout. Its path segment "plane17_" is the only part a
        /// lookup by path would distinguish from the neighbouring slots.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane17BeaconLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane17_beacon_lights_on",
            Units = "unis",
            Description = "Position of aircraft 17 beacon lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane17LandingLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane17_landing_lights_on",
            Units = "unis",
            Description = "Position of aircraft 17 landing lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane17NavLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane17_nav_lights_on",
            Units = "unis",
            Description = "Position of aircraft 17 nav lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane17StrobeLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane17_strobe_lights_on",
            Units = "unis",
            Description = "Position of aircraft 17 strobe lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane17TaxiLightOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane17_taxi_light_on",
            Units = "unis",
            Description = "Position of aircraft 17 taxi light on",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Slot 18 light descriptors follow the same beacon, landing, nav, strobe, taxi order as
        /// the slots before them.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane18BeaconLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane18_beacon_lights_on",
            Units = "unis",
            Description = "Position of aircraft 18 beacon lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane18LandingLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane18_landing_lights_on",
            Units = "unis",
            Description = "Position of aircraft 18 landing lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane18NavLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane18_nav_lights_on",
            Units = "unis",
            Description = "Position of aircraft 18 nav lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane18StrobeLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane18_strobe_lights_on",
            Units = "unis",
            Description = "Position of aircraft 18 strobe lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane18TaxiLightOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane18_taxi_light_on",
            Units = "unis",
            Description = "Position of aircraft 18 taxi light on",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Slot 19 is the last slot with light descriptors in this part of the class. A new slot
        /// would add five entries after its taxi entry, using the same pattern.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane19BeaconLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane19_beacon_lights_on",
            Units = "unis",
            Description = "Position of aircraft 19 beacon lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane19LandingLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane19_landing_lights_on",
            Units = "unis",
            Description = "Position of aircraft 19 landing lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane19NavLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane19_nav_lights_on",
            Units = "unis",
            Description = "Position of aircraft 19 nav lights on",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane19StrobeLightsOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane19_strobe_lights_on",
            Units = "unis",
            Description = "Position of aircraft 19 strobe lights on",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// This taxi entry closes the light block. The descriptors after it switch to a different
        /// kind of data: a per-slot set of motion and surface values for slots 10 and 11.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane19TaxiLightOn => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane19_taxi_light_on",
            Units = "unis",
            Description = "Position of aircraft 19 taxi light on",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Slot 10's motion block opens with the X, Y and Z coordinates, which all carry the unit
        /// label "multi". The block then continues with three angles, control-surface values, yoke
        /// values, latitude and longitude, elevation and three velocity components. Slot 11 repeats
        /// the same layout further down.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10X => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_x",
            Units = "multi",
            Description = "Position of local aircraft 10 X",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Y shares the "multi" unit label with X and Z, so a consumer that groups values by Units
        /// keeps the three coordinates together.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10Y => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_y",
            Units = "multi",
            Description = "Position of local aircraft 10 Y",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane10Z => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_z",
            Units = "multi",
            Description = "Position of local aircraft 10 Z",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The, Phi and Psi are the three attitude values of slot 10. Each carries the unit label
        /// "radians", unlike the "multi" coordinates above. A caller that shows them in degrees
        /// must convert them, for example 1.5708 radians is about 90 degrees.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10The => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_the",
            Units = "radians",
            Description = "Position of local aircraft 10 The",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane10Phi => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_phi",
            Units = "radians",
            Description = "Position of local aircraft 10 Phi",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane10Psi => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_psi",
            Units = "radians",
            Description = "Position of local aircraft 10 Psi",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// FlapRatio and FlapRatio2 point at two separate paths, "plane10_flap_ratio" and
        /// "plane10_flap_ratio2". The trailing 2 in the path is what keeps the two values apart, so
        /// comparisons or dictionary keys should use DataRef.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10FlapRatio => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_flap_ratio",
            Units = "float",
            Description = "Position of local aircraft 10 Flap ratio 1",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane10FlapRatio2 => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_flap_ratio2",
            Units = "float",
            Description = "Position of local aircraft 10 Flap ratio 1",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The spoiler, speedbrake, slat and wing-sweep entries share the unit label "float" with
        /// the flap entries. Units alone therefore cannot tell these surfaces apart; only the path
        /// suffix does.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10SpoilerRatio => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_spoiler_ratio",
            Units = "float",
            Description = "Position of local aircraft 10 Spoiler ratio",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane10SpeedbrakeRatio => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_speedbrake_ratio",
            Units = "float",
            Description = "Position of local aircraft 10 Speed brake ratio",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// This property's name is Sla1Ratio, while its path segment reads "slat_ratio". Code that
        /// looks the entry up by path has to use the string from DataRef, not text derived from the
        /// property name.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10Sla1Ratio => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_slat_ratio",
            Units = "float",
            Description = "Position of local aircraft 10 Slat ratio",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Wing sweep closes the group of surface values for slot 10. The yoke entries after it
        /// also use the "float" label.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10WingSweep => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_wing_sweep",
            Units = "float",
            Description = "Position of local aircraft 10 Wing sweep",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// YolkPitch, YolkRoll and YolkYaw form one group of three, named and pathed with "yolk" as
        /// they stand. All three share the "float" unit label.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10YolkPitch => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_yolk_pitch",
            Units = "float",
            Description = "Position of local aircraft 10 Yolk Pitch",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane10YolkRoll => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_yolk_roll",
            Units = "float",
            Description = "Position of local aircraft 10 Yolk Roll",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane10YolkYaw => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_yolk_yaw",
            Units = "float",
            Description = "Position of local aircraft 10 Yolk Yaw",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Lat and Lon carry the unit label "deg", unlike the radian attitude angles. A caller
        /// mixing the two groups must convert units before combining them.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10Lat => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_lat",
            Units = "deg",
            Description = "Position of local aircraft 10 lat",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane10Lon => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_lon",
            Units = "deg",
            Description = "Position of local aircraft 10 lon",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// El uses the same "multi" label as the X, Y and Z coordinates, not the "deg" of the
        /// latitude and longitude just above it.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10El => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_el",
            Units = "multi",
            Description = "Position of local aircraft 10 el",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The three velocity components use the "v_" path prefix and the unit label "m/s". They
        /// pair with the X, Y and Z coordinates through the shared axis letter, for example v_x
        /// with x.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10VX => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_v_x",
            Units = "m/s",
            Description = "Position of local aircraft 10 x velocity",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane10VY => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_v_y",
            Units = "m/s",
            Description = "Position of local aircraft 10 y velocity",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// The Z velocity entry ends slot 10's block of 20 descriptors. That block is: 3
        /// coordinates, 3 angles, 6 surface values, 3 yoke values, latitude, longitude, elevation
        /// and 3 velocities.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane10VZ => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane10_v_z",
            Units = "m/s",
            Description = "Position of local aircraft 10 z velocity",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Slot 11 starts the same block again, in the same order, with 11 in each name, path and
        /// Description. Adding a further slot means copying this sequence and changing that number
        /// in all three places of every entry.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane11X => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane11_x",
            Units = "multi",
            Description = "Position of local aircraft 11 X",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane11Y => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane11_y",
            Units = "multi",
            Description = "Position of local aircraft 11 Y",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane11Z => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane11_z",
            Units = "multi",
            Description = "Position of local aircraft 11 Z",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Slot 11's The, Phi and Psi use the same "radians" unit label as slot 10's attitude
        /// values.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane11The => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane11_the",
            Units = "radians",
            Description = "Position of local aircraft 11 The",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane11Phi => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane11_phi",
            Units = "radians",
            Description = "Position of local aircraft 11 Phi",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane11Psi => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane11_psi",
            Units = "radians",
            Description = "Position of local aircraft 11 Psi",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// As in slot 10, slot 11's two flap entries differ only by the trailing 2 in their paths,
        /// "plane11_flap_ratio" and "plane11_flap_ratio2".
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane11FlapRatio => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane11_flap_ratio",
            Units = "float",
            Description = "Position of local aircraft 11 Flap ratio 1",
            Frequency = DefaultFrequency
        };
        public static DataRefElement MultiplayerPositionPlane11FlapRatio2 => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane11_flap_ratio2",
            Units = "float",
            Description = "Position of local aircraft 11 Flap ratio 1",
            Frequency = DefaultFrequency
        };
        /// <summary>
        /// Spoiler ratio is the last slot 11 entry in this part of the class. The rest of slot 11's
        /// block, from speedbrake through the velocities, is not defined here.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane11SpoilerRatio => new DataRefElement()
        {
            DataRef = "sim/multiplayer/position/plane11_spoiler_ratio",
            Units = "float",
            Description = "Position of local aircraft 11 Spoiler ratio",
            Frequency = DefaultFrequency
        };
    }
}
