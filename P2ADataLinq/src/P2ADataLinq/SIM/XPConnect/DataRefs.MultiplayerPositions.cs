/*
 * Defines read-only static descriptors for the multiplayer position datarefs of aircraft slots 14,
 * 15 and 16, as part of the partial DataRefs class. Each descriptor pairs a simulator dataref path
 * with a units label and a description, and takes its update rate from the shared DefaultFrequency
 * member of DataRefs. Every property is expression-bodied and builds a new DataRefElement on each
 * access, so no state is shared between callers, and changing a returned element leaves later
 * reads untouched. The entries follow one pattern: position, attitude angles, control-surface
 * ratios, yoke ratios, geographic position and velocity, repeated for each slot with only the
 * plane number in the path changed.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// The slot 14 group starts here. A property's name and its path must carry the same slot
        /// number, because the path is the only value that picks which aircraft is read. Reading
        /// this property twice gives two separate instances, so object.ReferenceEquals on them is
        /// false.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane14Z => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_z", Units = "meters", Description = "Local OpenGL coordinates 14Z", Frequency = DefaultFrequency };
        /// <summary>
        /// Theta, phi and psi follow in that order for each slot, all in degrees. Only psi has a
        /// description that names its meaning (true heading). The other two keep the bare angle
        /// names, which callers see as they stand.
        /// </summary>
        public static DataRefElement MultiplayerPositionPlane14The => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_the", Units = "degrees", Description = "Theta", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14Phi => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_phi", Units = "degrees", Description = "Phi", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14Psi => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_psi", Units = "degrees", Description = "True heading degrees", Frequency = DefaultFrequency };
		/// <summary>
		/// Two flap entries exist per slot: this one and FlapRatio2. They share the same units and
		/// description text, so only the path suffix ("flap_ratio" versus "flap_ratio2") tells them
		/// apart. Code that shows the Description alone cannot distinguish them and should show the
		/// path as well.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane14FlapRatio => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_flap_ratio", Units = "ratio", Description = "Flap deployment ratio.", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14FlapRatio2 => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_flap_ratio2", Units = "ratio", Description = "Flap deployment ratio.", Frequency = DefaultFrequency };
		/// <summary>
		/// The missing space before the arrow here and on the next line makes no difference to the
		/// compiler. Both properties behave the same as their neighbours and still return a fresh
		/// element on each access.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane14SpoilerRatio=> new DataRefElement { DataRef = "sim/multiplayer/position/plane14_spoiler_ratio", Units = "ratio", Description = "Spoiler deployment ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14SpeedbrakeRatio=> new DataRefElement { DataRef = "sim/multiplayer/position/plane14_speedbrake_ratio", Units = "ratio", Description = "Speedbrake deployment ratio", Frequency = DefaultFrequency };
		/// <summary>
		/// The member name and the path both use "Sla1", while the description says slat. Any
		/// lookup by name must match this spelling exactly.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane14Sla1Ratio => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_sla1_ratio", Units = "ratio", Description = "Slat deployment ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14WingSweep => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_wing_sweep", Units = "ratio", Description = "Wing Sweep deployment ratio", Frequency = DefaultFrequency };
		/// <summary>
		/// The three yoke entries of a slot are spelled "Yolk" in both the property name and the
		/// path, and "Yoke" only in the description. Code matching against the path string must use
		/// the "yolk" spelling, or the lookup will not find the dataref.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane14YolkPitch => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_yolk_pitch", Units = "ratio", Description = "Yoke Pitch ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14YolkRoll => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_yolk_roll", Units = "ratio", Description = "Yoke Roll ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14YolkYaw => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_yolk_yaw", Units = "ratio", Description = "Yoke Yaw ratio", Frequency = DefaultFrequency };
		/// <summary>
		/// Lat and Lon are labelled in degrees and El in meters. A consumer that converts by the
		/// Units string therefore treats El as a distance and the other two as angles, whatever the
		/// description text says.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane14Lat => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_lat", Units = "degrees", Description = "Local OpenGL Latitude", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14Lon => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_lon", Units = "degrees", Description = "Local OpenGL Longitude", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14El => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_el", Units = "meters", Description = "Local OpenGL Elevation", Frequency = DefaultFrequency };
		/// <summary>
		/// The three velocity components use "meters/s", which is the only units label of its kind
		/// in this file. As a worked check, a VX of 50 meters/s held for 2 seconds means 100 meters
		/// of travel along X, which matches the meters used by the X position entries.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane14VX => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_v_x", Units = "meters/s", Description = "X speed in OpenGL global coordinate system in m/s", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14VY => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_v_y", Units = "meters/s", Description = "Y speed in OpenGL global coordinate system in m/s", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane14VZ => new DataRefElement { DataRef = "sim/multiplayer/position/plane14_v_z", Units = "meters/s", Description = "Z speed in OpenGL global coordinate system in m/s", Frequency = DefaultFrequency };
		/// <summary>
		/// The slot 15 group begins with X and Y positions, and the full set is laid out the same
		/// way as slot 14. A change to any field for one slot has to be repeated for each slot,
		/// because no shared template builds these entries.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane15X => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_x", Units = "meters", Description = "X position in OpenGL global coordinate system in meters", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15Y => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_y", Units = "meters", Description = "Y position in OpenGL global coordinate system in meters", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15Z => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_z", Units = "meters", Description = "Local OpenGL coordinates Z", Frequency = DefaultFrequency };
		/// <summary>
		/// The slot 15 attitude angles use degrees and the same descriptions as slot 14. Callers
		/// that group entries by Description get matching names across slots and must use the path
		/// or the property name to tell the slots apart.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane15The => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_the", Units = "degrees", Description = "Theta", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15Phi => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_phi", Units = "degrees", Description = "Phi", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15Psi => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_psi", Units = "degrees", Description = "True heading degrees", Frequency = DefaultFrequency };
		/// <summary>
		/// The slot 15 surface ratios, from flaps through wing sweep, all carry the units label
		/// "ratio". Any range check a consumer applies has to come from outside this file, since
		/// nothing here limits the values.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane15FlapRatio => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_flap_ratio", Units = "ratio", Description = "Flap deployment ratio.", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15FlapRatio2 => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_flap_ratio2", Units = "ratio", Description = "Flap deployment ratio.", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15SpoilerRatio => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_spoiler_ratio", Units = "ratio", Description = "Spoiler deployment ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15SpeedbrakeRatio => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_speedbrake_ratio", Units = "ratio", Description = "Speedbrake deployment ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15Sla1Ratio => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_sla1_ratio", Units = "ratio", Description = "Slat deployment ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15WingSweep => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_wing_sweep", Units = "ratio", Description = "Wing Sweep deployment ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15YolkPitch => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_yolk_pitch", Units = "ratio", Description = "Yoke Pitch ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15YolkRoll => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_yolk_roll", Units = "ratio", Description = "Yoke Roll ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15YolkYaw => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_yolk_yaw", Units = "ratio", Description = "Yoke Yaw ratio", Frequency = DefaultFrequency };
		/// <summary>
		/// The slot 15 geographic entries repeat the slot 14 units, with Lat and Lon in degrees and
		/// El in meters. Each property still takes its frequency from DefaultFrequency, so changing
		/// that member changes the rate for every entry in this file at once.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane15Lat => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_lat", Units = "degrees", Description = "Local OpenGL Latitude", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15Lon => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_lon", Units = "degrees", Description = "Local OpenGL Longitude", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15El => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_el", Units = "meters", Description = "Local OpenGL Elevation", Frequency = DefaultFrequency };
		/// <summary>
		/// The slot 15 velocity components. Each builds its element with object initializer syntax,
		/// so the properties not named in the initializer keep whatever defaults DataRefElement
		/// gives them.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane15VX => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_v_x", Units = "meters/s", Description = "X speed in OpenGL global coordinate system in m/s", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15VY => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_v_y", Units = "meters/s", Description = "Y speed in OpenGL global coordinate system in m/s", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane15VZ => new DataRefElement { DataRef = "sim/multiplayer/position/plane15_v_z", Units = "meters/s", Description = "Z speed in OpenGL global coordinate system in m/s", Frequency = DefaultFrequency };
		/// <summary>
		/// The slot 16 group starts with the X and Y positions, again in meters, using the same
		/// description text as the other slots.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane16X => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_x", Units = "meters", Description = "X position in OpenGL global coordinate system in meters", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16Y => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_y", Units = "meters", Description = "Y position in OpenGL global coordinate system in meters", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16Z => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_z", Units = "meters", Description = "Local OpenGL coordinates Z", Frequency = DefaultFrequency };
		/// <summary>
		/// The slot 16 attitude angles are theta, phi and psi, in degrees, in the same order as the
		/// other slots.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane16The => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_the", Units = "degrees", Description = "Theta", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16Phi => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_phi", Units = "degrees", Description = "Phi", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16Psi => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_psi", Units = "degrees", Description = "True heading degrees", Frequency = DefaultFrequency };
		/// <summary>
		/// The slot 16 flap pair has matching descriptions, just as in slots 14 and 15, and only
		/// the path tells them apart.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane16FlapRatio => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_flap_ratio", Units = "ratio", Description = "Flap deployment ratio.", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16FlapRatio2 => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_flap_ratio2", Units = "ratio", Description = "Flap deployment ratio.", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16SpoilerRatio => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_spoiler_ratio", Units = "ratio", Description = "Spoiler deployment ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16SpeedbrakeRatio => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_speedbrake_ratio", Units = "ratio", Description = "Speedbrake deployment ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16Sla1Ratio => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_sla1_ratio", Units = "ratio", Description = "Slat deployment ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16WingSweep => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_wing_sweep", Units = "ratio", Description = "Wing Sweep deployment ratio", Frequency = DefaultFrequency };
		/// <summary>
		/// The slot 16 yoke ratios keep the "yolk" spelling in their paths, so any search by path
		/// must use that spelling here too.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane16YolkPitch => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_yolk_pitch", Units = "ratio", Description = "Yoke Pitch ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16YolkRoll => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_yolk_roll", Units = "ratio", Description = "Yoke Roll ratio", Frequency = DefaultFrequency };
		public static DataRefElement MultiplayerPositionPlane16YolkYaw => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_yolk_yaw", Units = "ratio", Description = "Yoke Yaw ratio", Frequency = DefaultFrequency };
		/// <summary>
		/// This is the last entry declared in this part of the class. It follows the same pattern
		/// as Plane14Lat and Plane15Lat, with units of degrees and the default frequency.
		/// </summary>
		public static DataRefElement MultiplayerPositionPlane16Lat => new DataRefElement { DataRef = "sim/multiplayer/position/plane16_lat", Units = "degrees", Description = "Local OpenGL Latitude", Frequency = DefaultFrequency };
	}
}
