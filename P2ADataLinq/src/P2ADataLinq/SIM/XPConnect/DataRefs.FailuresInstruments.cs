/*
 * Exposes X-Plane failure datarefs as static properties on the partial DataRefs class. They cover
 * anti-ice, vacuum, pitot-static, outside-air and fuel gauges, standby and co-pilot instruments,
 * EFIS, warnings, radios, navigation receivers and engine indicators. Each property is
 * expression-bodied, so every read builds a new DataRefElement holding a dataref path, a units
 * string, a free-text description and the shared DefaultFrequency. The properties share no state
 * other than DefaultFrequency, and no call order is needed; a caller reads the property for the
 * failure it wants and gets a ready element.
 */
using System.Collections.Concurrent;
using System.Net.WebSockets;

namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        //Operational Failures
        public static DataRefElement OperationFailuresRelIceBrakeHeat => new DataRefElement() { DataRef = "sim/operation/failures/rel_ice_brakeheat", Units = "[0..1]", Description = "Brake anti-icing failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// Because these are expression-bodied getters and not fields, two reads give two separate
        /// objects. Changing Frequency or any other member on one leaves the next read at
        /// DefaultFrequency again. Two reads compare equal by reference only if DataRefElement
        /// defines its own equality.
        /// </summary>
        public static DataRefElement OperationFailuresRelIceAltAir1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_ice_alt_air1", Units = "[0..1]", Description = "Anti-icing failure, stbd alt air: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// The digit ending both the property name and the path tells the two alt-air entries
        /// apart. The Description text is never part of the path, so editing it changes only what a
        /// reader is shown.
        /// </summary>
        public static DataRefElement OperationFailuresRelIceAltAir2 => new DataRefElement() { DataRef = "sim/operation/failures/rel_ice_alt_air2", Units = "[0..1]", Description = "Anti-icing failure, stbd alt air: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// Vacuum pair: the first unit's path has no digit and the second ends in 2. The same
        /// pattern is used for pitot, static and GPS below, so a loop building names by index would
        /// need to special-case the first unit.
        /// </summary>
        public static DataRefElement OperationFailuresRelVacuum => new DataRefElement() { DataRef = "sim/operation/failures/rel_vacuum", Units = "[0..1]", Description = "Vacuum pump failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelVacuum2 => new DataRefElement() { DataRef = "sim/operation/failures/rel_vacuum2", Units = "[0..1]", Description = "Vacuum2 pump failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// Pitot entries follow the same no-digit/2 scheme as vacuum. Only the DataRef string is
        /// sent as the identifier, so a typo there breaks the binding silently, while a typo in the
        /// property name only affects callers.
        /// </summary>
        public static DataRefElement OperationFailuresRelPitot => new DataRefElement() { DataRef = "sim/operation/failures/rel_pitot", Units = "[0..1]", Description = "Pitot heat pump failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelPitot2 => new DataRefElement() { DataRef = "sim/operation/failures/rel_pitot2", Units = "[0..1]", Description = "Pitot2 heat pump failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// Static ports come in two kinds. The rel_static and rel_static2 entries cover port
        /// failure, while rel_static1_err and rel_static2_err cover the stuck-port error. Only the
        /// error kind puts a 1 in the first unit's path.
        /// </summary>
        public static DataRefElement OperationFailuresRelStatic => new DataRefElement() { DataRef = "sim/operation/failures/rel_static", Units = "[0..1]", Description = "Pressure port failure, no heat in exchange for possible ice failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// This description stops before the value legend its neighbours carry. It is descriptive
        /// text only; Units and Frequency are set the same way as on every other entry in the file.
        /// </summary>
        public static DataRefElement OperationFailuresRelStatic2 => new DataRefElement() { DataRef = "sim/operation/failures/rel_static2", Units = "[0..1]", Description = "Pressure port failure, no heat in exchange for possible ice failure for 2nd", Frequency = DefaultFrequency };
        /// <summary>
        /// The first unit's stuck-error entry, paired with rel_static2_err below. The digit sits
        /// before the _err suffix, not at the end of the path.
        /// </summary>
        public static DataRefElement OperationFailuresRelStatic1Err => new DataRefElement() { DataRef = "sim/operation/failures/rel_static1_err", Units = "[0..1]", Description = "Pressure port stuck error, no heat in exchange for possible ice failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelStatic2Err => new DataRefElement() { DataRef = "sim/operation/failures/rel_static2_err", Units = "[0..1]", Description = "Pressure port stuck error, no heat in exchange for possible ice failure for pilot2", Frequency = DefaultFrequency };

        /// <summary>
        /// Single-instance gauge failures with no unit suffix: outside air temperature here and
        /// fuel quantity next.
        /// </summary>
        public static DataRefElement OperationFailuresRelGOat => new DataRefElement() { DataRef = "sim/operation/failures/rel_g_oat", Units = "[0..1]", Description = "Outside air temperature gauge failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// The fuel quantity gauge path uses the same rel_g_ prefix as the outside air gauge, which
        /// marks the gauge group in the path.
        /// </summary>
        public static DataRefElement OperationFailuresRelGFuel => new DataRefElement() { DataRef = "sim/operation/failures/rel_g_fuel", Units = "[0..1]", Description = "Fuel quantity gauge failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };

        /// <summary>
        /// Paths with the ss_ prefix form a six-entry standby set (asi, ahz, alt, tsi, dgy, vvi).
        /// The cop_ block below uses the same six suffixes in the same order, so the two blocks
        /// match entry for entry.
        /// </summary>
        public static DataRefElement OperationFailuresRelSsAsi => new DataRefElement() { DataRef = "sim/operation/failures/rel_ss_asi", Units = "[0..1]", Description = "First standby airspeed gauge failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// The descriptions in this block say first or second, but the path is only ss_ plus the
        /// instrument code and carries no index. Any numbering lives in the text alone.
        /// </summary>
        public static DataRefElement OperationFailuresRelSsAhz => new DataRefElement() { DataRef = "sim/operation/failures/rel_ss_ahz", Units = "[0..1]", Description = "Second standby Attitude gauge failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelSsAlt => new DataRefElement() { DataRef = "sim/operation/failures/rel_ss_alt", Units = "[0..1]", Description = "Second standby altimeter gauge failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelSsTsi => new DataRefElement() { DataRef = "sim/operation/failures/rel_ss_tsi", Units = "[0..1]", Description = "Second standby TSI gauge failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelSsDgy => new DataRefElement() { DataRef = "sim/operation/failures/rel_ss_dgy", Units = "[0..1]", Description = "Second standby gauge directional gyro failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelSsVvi => new DataRefElement() { DataRef = "sim/operation/failures/rel_ss_vvi", Units = "[0..1]", Description = "Second standby gauge vertical velocity indicator failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };

        /// <summary>
        /// Co-pilot set: the cop_ prefix with the same six instrument codes as the ss_ block above.
        /// To add a seventh standby instrument, add it to both blocks so the two sets stay matched.
        /// </summary>
        public static DataRefElement OperationFailuresRelCopAsi => new DataRefElement() { DataRef = "sim/operation/failures/rel_cop_asi", Units = "[0..1]", Description = "First co-pilot standby airspeed gauge failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelCopAhz => new DataRefElement() { DataRef = "sim/operation/failures/rel_cop_ahz", Units = "[0..1]", Description = "First co-pilot standby attitude gauge failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelCopAlt => new DataRefElement() { DataRef = "sim/operation/failures/rel_cop_alt", Units = "[0..1]", Description = "First co-pilot standby altimeter gauge failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelCopTsi => new DataRefElement() { DataRef = "sim/operation/failures/rel_cop_tsi", Units = "[0..1]", Description = "First co-pilot standby TSI gauge failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelCopDgy => new DataRefElement() { DataRef = "sim/operation/failures/rel_cop_dgy", Units = "[0..1]", Description = "First co-pilot standby gauge directional gyro failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelCopVvi => new DataRefElement() { DataRef = "sim/operation/failures/rel_cop_vvi", Units = "[0..1]", Description = "First co-pilot standby gauge vertical velocity indicator failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };

        /// <summary>
        /// EFIS entries use a plain trailing digit, 1 and 2, for both units. Unlike vacuum or
        /// pitot, the first unit's path carries its digit.
        /// </summary>
        public static DataRefElement OperationFailuresRelEfis1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_efis1", Units = "[0..1]", Description = "EFIS 1 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelEfis2 => new DataRefElement() { DataRef = "sim/operation/failures/rel_efis2", Units = "[0..1]", Description = "EFIS 2 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// AOA keeps its upper-case form in the property name, but the path rel_aoa is all lower
        /// case. Only the path string identifies the dataref.
        /// </summary>
        public static DataRefElement OperationFailuresRelAOA => new DataRefElement() { DataRef = "sim/operation/failures/rel_aoa", Units = "[0..1]", Description = "Angle of attack failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// The property name spells StallWarn while the path is rel_stalwarn. Renaming the property
        /// leaves the dataref unchanged, but editing the string would point at a different path.
        /// </summary>
        public static DataRefElement OperationFailuresRelStallWarn => new DataRefElement() { DataRef = "sim/operation/failures/rel_stalwarn", Units = "[0..1]", Description = "Stall warning failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// Gear warning failure: a single entry with no unit digit, like the stall warning and AOA
        /// entries above it.
        /// </summary>
        public static DataRefElement OperationFailuresRelGearWarning => new DataRefElement() { DataRef = "sim/operation/failures/rel_gearwarning", Units = "[0..1]", Description = "Gear warning failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };

        /// <summary>
        /// Combined NAV-COM radios have their own paths, separate from the NAV-only and COM-only
        /// entries that follow. Each of the three kinds has two units numbered 1 and 2.
        /// </summary>
        public static DataRefElement OperationFailuresRelNavcom1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_navcom1", Units = "[0..1]", Description = "NAV-COM 1 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelNavcom2 => new DataRefElement() { DataRef = "sim/operation/failures/rel_navcom2", Units = "[0..1]", Description = "NAV-COM 2 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// NAV-only receivers, numbered from 1 like the combined radios.
        /// </summary>
        public static DataRefElement OperationFailuresRelNav1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_nav1", Units = "[0..1]", Description = "NAV 1 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelNav2 => new DataRefElement() { DataRef = "sim/operation/failures/rel_nav2", Units = "[0..1]", Description = "NAV 2 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// COM-only radios, again numbered 1 and 2.
        /// </summary>
        public static DataRefElement OperationFailuresRelCom1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_com1", Units = "[0..1]", Description = "COM 1 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelCom2 => new DataRefElement() { DataRef = "sim/operation/failures/rel_com2", Units = "[0..1]", Description = "COM 2 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };

        /// <summary>
        /// ADF entries number their units 1 and 2 in the path, matching the radios above.
        /// </summary>
        public static DataRefElement OperationFailuresRelAdf1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_adf1", Units = "[0..1]", Description = "ADF 1 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelAdf2 => new DataRefElement() { DataRef = "sim/operation/failures/rel_adf2", Units = "[0..1]", Description = "ADF 2 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// GPS uses the no-digit/2 scheme: rel_gps for the first unit and rel_gps2 for the second.
        /// The two descriptions read the same, so only the path or property name tells them apart.
        /// </summary>
        public static DataRefElement OperationFailuresRelGps => new DataRefElement() { DataRef = "sim/operation/failures/rel_gps", Units = "[0..1]", Description = "GPS failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelGps2 => new DataRefElement() { DataRef = "sim/operation/failures/rel_gps2", Units = "[0..1]", Description = "GPS failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// Single-instance receivers from here to the marker beacons, with no unit digit in any
        /// path.
        /// </summary>
        public static DataRefElement OperationFailuresRelDme => new DataRefElement() { DataRef = "sim/operation/failures/rel_dme", Units = "[0..1]", Description = "DME failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelLoc => new DataRefElement() { DataRef = "sim/operation/failures/rel_loc", Units = "[0..1]", Description = "LOC failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// The property suffix Gls matches the path segment rel_gls, while the description text
        /// uses a different abbreviation.
        /// </summary>
        public static DataRefElement OperationFailuresRelGls => new DataRefElement() { DataRef = "sim/operation/failures/rel_gls", Units = "[0..1]", Description = "LDGS failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelGp => new DataRefElement() { DataRef = "sim/operation/failures/rel_gp", Units = "[0..1]", Description = "GP failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelXpndr => new DataRefElement() { DataRef = "sim/operation/failures/rel_xpndr", Units = "[0..1]", Description = "Transponder/DME failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// Marker beacon failure, the last of the navigation-receiver block.
        /// </summary>
        public static DataRefElement OperationFailuresRelMarker => new DataRefElement() { DataRef = "sim/operation/failures/rel_marker", Units = "[0..1]", Description = "Marker Beacons failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };

        /// <summary>
        /// Engine indicators are numbered from zero: the ind0 suffix is engine 0 and ind1 is engine
        /// 1, as the descriptions state. The upper-case segments such as RPM, N1, N2, MP, TRQ and
        /// EPR are kept in the path exactly as written.
        /// </summary>
        public static DataRefElement OperationFailuresRelRPMInd0 => new DataRefElement() { DataRef = "sim/operation/failures/rel_RPM_ind0", Units = "[0..1]", Description = "RPM indicator for engine 0 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelRPMInd1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_RPM_ind1", Units = "[0..1]", Description = "RPM indicator for engine 1 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// N1 indicators for engines 0 and 1, using the same zero-based suffix as RPM.
        /// </summary>
        public static DataRefElement OperationFailuresRelN1Ind0 => new DataRefElement() { DataRef = "sim/operation/failures/rel_N1_ind0", Units = "[0..1]", Description = "N1 indicator for engine 0 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelN1Ind1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_N1_ind1", Units = "[0..1]", Description = "N1 indicator for engine 1 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// N2 indicators follow the N1 pair, again with suffixes 0 and 1.
        /// </summary>
        public static DataRefElement OperationFailuresRelN2Ind0 => new DataRefElement() { DataRef = "sim/operation/failures/rel_N2_ind0", Units = "[0..1]", Description = "N2 indicator for engine 0 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelN2Ind1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_N2_ind1", Units = "[0..1]", Description = "N2 indicator for engine 1 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// MP indicators for engines 0 and 1, using the upper-case MP segment in the path.
        /// </summary>
        public static DataRefElement OperationFailuresRelMPInd0 => new DataRefElement() { DataRef = "sim/operation/failures/rel_MP_ind0", Units = "[0..1]", Description = "MP indicator for engine 0 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelMPInd1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_MP_ind1", Units = "[0..1]", Description = "MP indicator for engine 1 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// TRQ indicators. The property names use a lower-case ind here while the path keeps
        /// _TRQ_ind, so any mapping between names and paths should go by the string.
        /// </summary>
        public static DataRefElement OperationFailuresRelTRQind0 => new DataRefElement() { DataRef = "sim/operation/failures/rel_TRQ_ind0", Units = "[0..1]", Description = "TRQ indicator for engine 0 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        public static DataRefElement OperationFailuresRelTRQind1 => new DataRefElement() { DataRef = "sim/operation/failures/rel_TRQ_ind1", Units = "[0..1]", Description = "TRQ indicator for engine 1 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };
        /// <summary>
        /// EPR indicator for engine 0. Its element is built the same way as the rest, with the
        /// [0..1] units string and DefaultFrequency.
        /// </summary>
        public static DataRefElement OperationFailuresRelEPRind0 => new DataRefElement() { DataRef = "sim/operation/failures/rel_EPR_ind0", Units = "[0..1]", Description = "EPR indicator for engine 0 failure: 0 = good, 6 = failed", Frequency = DefaultFrequency };

    }
}
