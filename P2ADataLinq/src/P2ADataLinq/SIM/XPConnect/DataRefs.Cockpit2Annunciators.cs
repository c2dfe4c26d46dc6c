/*
 * Builds a static catalogue of simulator data references. Each entry is a read-only property that
 * returns a newly initialised DataRefElement holding a path string, a units label, a readable
 * description and a frequency. The entries cover rain on the aircraft, carrier and frigate deck
 * geometry, winch launch settings, engine idle and power limits, and a long run of cockpit
 * annunciators. Entries keep no state of their own. The one shared input is DefaultFrequency,
 * which is read on every property access, so each element gets the value in effect when its getter
 * runs.
 */
using System.Linq;

namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {

        /// <summary>
        /// Each getter builds a new DataRefElement on every read, so changing a returned element
        /// never alters the catalogue, and two reads of the same property are never the same
        /// reference. Compare entries by their DataRef string, not by reference. Every entry uses
        /// the shared DefaultFrequency value, so changing it changes the subscription rate of the whole
        /// catalogue at once.
        /// </summary>
        public static DataRefElement WeatherPrecipitationOnAircraftRatio { get => new DataRefElement
        {
            DataRef = "sim/weather/rain_percent", 
            Units = "Ratio", 
            Description = "0-1 scale of how much rain is 'on' the plane, affects ambient precip.", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The frigate and carrier entries below come in matching pairs with word-for-word
        /// identical Description texts. Only the DataRef path tells the ship type apart, so any
        /// lookup or dictionary should be keyed on that path.
        /// </summary>
        public static DataRefElement WorldBoatFrigateDeckHeightMtr { get => new DataRefElement
        {
            DataRef = "sim/world/boat/frigate_deck_height_mtr", 
            Units = "Meters", 
            Description = "Height of deck, used for rendering in flight model, setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Going by the description, positive X is to the right of the ILS reference. The Z entry
        /// below takes forward as positive, so a point 10 m right and 5 m ahead gives X = 10 and Z
        /// = 5.
        /// </summary>
        public static DataRefElement WorldBoatFrigateILSOffsetXMtr { get => new DataRefElement
        {
            DataRef = "sim/world/boat/frigate_ILS_offset_x_mtr", 
            Units = "Meters", 
            Description = "Offset from ILS units, right is positive, units setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Its Description matches the carrier Z offset further down exactly. Only the "frigate"
        /// segment of the path separates the two.
        /// </summary>
        public static DataRefElement WorldBoatFrigateILSOffsetZMtr { get => new DataRefElement
        {
            DataRef = "sim/world/boat/frigate_ILS_offset_z_mtr", 
            Units = "Meters", 
            Description = "Offset from ILS units, forward is positive, units setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Carries the same deck-height meaning as the frigate entry above, but for the carrier.
        /// The Units label is "Meters" with a capital M, while later entries use lower-case labels
        /// such as "degrees" and "integer". Any code that branches on Units should compare
        /// case-insensitively.
        /// </summary>
        public static DataRefElement WorldBoatCarrierDeckHeightMtr { get => new DataRefElement
        {
            DataRef = "sim/world/boat/carrier_deck_height_mtr", 
            Units = "Meters", 
            Description = "Height of deck, used for rendering in flight model, setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Carrier counterpart of the frigate X offset, with the same sign convention: right is
        /// positive.
        /// </summary>
        public static DataRefElement WorldBoatCarrierILSOffsetXMtr { get => new DataRefElement
        {
            DataRef = "sim/world/boat/carrier_ILS_offset_x_mtr", 
            Units = "Meters", 
            Description = "Offset from ILS units, right is positive, units setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Forward-positive Z offset for the carrier ILS. Each offset entry holds one axis only, so
        /// read it together with the X entry above.
        /// </summary>
        public static DataRefElement WorldBoatCarrierILSOffsetZMtr { get => new DataRefElement
        {
            DataRef = "sim/world/boat/carrier_ILS_offset_z_mtr", 
            Units = "Meters", 
            Description = "Offset from ILS units, forward is positive, units setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Units here are degrees, not meters. The description ties this value to drawing the tower
        /// inset, not to the flight model.
        /// </summary>
        public static DataRefElement WorldBoatCarrierApproachHeading { get => new DataRefElement
        {
            DataRef = "sim/world/boat/carrier_approach_heading", 
            Units = "degrees", 
            Description = "Direction that boat expects approaching airplanes to land, for drawing tower inset, setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Departure counterpart of the approach heading above. Both descriptions mark them as
        /// setting only.
        /// </summary>
        public static DataRefElement WorldBoatCarrierCatshotHeading { get => new DataRefElement
        {
            DataRef = "sim/world/boat/carrier_catshot_heading", 
            Units = "degrees", 
            Description = "Direction that departing catshot airplanes will point, for drawing catshot inset, setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The catshot start and end positions are each split into an X entry and a Z entry. The
        /// two axes share identical Description text, so the axis is known only from the path
        /// suffix _x_mtr or _z_mtr.
        /// </summary>
        public static DataRefElement WorldBoatCarrierCatshotStartXMtr { get => new DataRefElement
        {
            DataRef = "sim/world/boat/carrier_catshot_start_x_mtr", 
            Units = "Meters", 
            Description = "Departing catshot airplane's offset when on catshot before launch, units setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Z component of the pre-launch position. Reading this entry without the X entry above
        /// gives only half of the point.
        /// </summary>
        public static DataRefElement WorldBoatCarrierCatshotStartZMtr { get => new DataRefElement
        {
            DataRef = "sim/world/boat/carrier_catshot_start_z_mtr", 
            Units = "Meters", 
            Description = "Departing catshot airplane's offset when on catshot before launch, units setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Combined with the start entries, the launch runs from (start X, start Z) to (end X, end
        /// Z). For example, start (0, -50) and end (0, 40) is a 90 m run along Z.
        /// </summary>
        public static DataRefElement WorldBoatCarrierCatshotEndXMtr { get => new DataRefElement
        {
            DataRef = "sim/world/boat/carrier_catshot_end_x_mtr", 
            Units = "Meters", 
            Description = "Departing catshot airplane's offset after launch, units setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Z component after launch. It carries the same "Meters" label and "units setting only"
        /// note as its start counterpart.
        /// </summary>
        public static DataRefElement WorldBoatCarrierCatshotEndZMtr { get => new DataRefElement
        {
            DataRef = "sim/world/boat/carrier_catshot_end_z_mtr", 
            Units = "Meters", 
            Description = "Departing catshot airplane's offset after launch, units setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The only entry in this file with Units "integer". Its Description doubles as the value
        /// map: a read of 2 means retracted and 3 means extended. No meaning is listed for values
        /// outside 0 to 3.
        /// </summary>
        public static DataRefElement WorldBoatCarrierCatshotStatus { get => new DataRefElement
        {
            DataRef = "sim/world/boat/carrier_catshot_status", 
            Units = "integer", 
            Description = "0 = wing, 1 = tow, 2 = retracted, 3 = extended", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Works with the speed entry below: per the description, this is the number of seconds
        /// taken to reach that full speed.
        /// </summary>
        public static DataRefElement WorldWinchWinchRampUpTimeSec { get => new DataRefElement
        {
            DataRef = "sim/world/winch/winch_ramp_up_time_sec", 
            Units = "Seconds", 
            Description = "Time to reach full speed", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Speed is labelled in knots, while the cable length below is in meters. Convert one of
        /// them before combining the two, since 1 knot is 1852 m per hour.
        /// </summary>
        public static DataRefElement WorldWinchWinchSpeedKnots { get => new DataRefElement
        {
            DataRef = "sim/world/winch/winch_speed_knots", 
            Units = "Knots", 
            Description = "Normal extend/retract speed", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Per the description, this is the cable length when fully retracted. The anchor portion
        /// does not extend or retract.
        /// </summary>
        public static DataRefElement WorldWinchWinchInitialLength { get => new DataRefElement
        {
            DataRef = "sim/world/winch/winch_initial_length", 
            Units = "Meters", 
            Description = "Length of cable when retracted, the anchor portion of cable doesn't extend/retract, units setting only", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The Units label is "Ratio" even though the name ends in Bhp. Code that formats values by
        /// their Units label will show this as a ratio, not as horsepower.
        /// </summary>
        public static DataRefElement WorldWinchWinchMaxBhp { get => new DataRefElement
        {
            DataRef = "sim/world/winch/winch_max_bhp", 
            Units = "Ratio", 
            Description = "Power allowed in air, used to simulate OEI", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Low idle here and high idle below both carry the "Ratio" label, not an RPM figure. Each
        /// matches its own half of the idle starting sequence.
        /// </summary>
        public static DataRefElement Aircraft2EngineLowIdleRatio { get => new DataRefElement
        {
            DataRef = "sim/aircraft2/engine/low_idle_ratio", 
            Units = "Ratio", 
            Description = "Low in the 'low-high' idle starting sequence.", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Per its description, setting 1.0 skips ground idle and starts the engine straight at
        /// high idle.
        /// </summary>
        public static DataRefElement Aircraft2EngineHighIdleRatio { get => new DataRefElement
        {
            DataRef = "sim/aircraft2/engine/high_idle_ratio", 
            Units = "Ratio", 
            Description = "High in the 'high-low' idle starting sequence.  Setting to 1.0, then, will result in immediately starting at high idle instead of ground idle.", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The Units label is "Watts". To compare with a horsepower figure, convert at about 745.7
        /// W per hp, so a 200 hp limit reads as roughly 149,140 W.
        /// </summary>
        public static DataRefElement Aircraft2EngineMaxPowerLimitedWatts { get => new DataRefElement
        {
            DataRef = "sim/aircraft2/engine/max_power_limited_watts", 
            Units = "Watts", 
            Description = "Max HP available (before it enters 'failed state' - the idea being that when a combat action tries to draw fuel, the fuel back-pressure doesn't allow it).", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Every entry from here to the end uses Units "boolean" and a path under
        /// sim/cockpit2/annunciators/. Consumers can group these entries by that prefix.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsMasterCaution { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/master_caution", 
            Units = "boolean", 
            Description = "master caution annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Master warning has its own path, separate from master caution above. A display that
        /// shows both must request both.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsMasterWarning { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/master_warning", 
            Units = "boolean", 
            Description = "master warning annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Master accept completes the master_ trio with caution and warning. All three paths share
        /// that prefix.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsMasterAccept { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/master_accept", 
            Units = "boolean", 
            Description = "master accept annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Not the same entry as the autopilot master annunciator further down. The two paths
        /// differ only by the _disconnect suffix.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsAutopilotDisconnect { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/autopilot_disconnect", 
            Units = "boolean", 
            Description = "autopilot disconnect annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Each annunciator property name is the last path segment written in PascalCase. For
        /// example, low_vacuum becomes LowVacuum, which makes it easy to find the property for a
        /// given path.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsLowVacuum { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/low_vacuum", 
            Units = "boolean", 
            Description = "low vacuum annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsLowVoltage { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/low_voltage", 
            Units = "boolean", 
            Description = "low voltage annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The element carries no threshold or quantity, only the path to the fuel quantity
        /// annunciator itself.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsFuelQuantity { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/fuel_quantity", 
            Units = "boolean", 
            Description = "fuel quantity annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsHydraulicPressure { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/hydraulic_pressure", 
            Units = "boolean", 
            Description = "hydraulic pressure annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsSpeedbrake { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/speedbrake", 
            Units = "boolean", 
            Description = "speedbrake annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The GPWS path segment is upper case, unlike the other annunciator paths. Build or
        /// compare it exactly as written.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsGPWS { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/GPWS", 
            Units = "boolean", 
            Description = "GPWS annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsIce { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/ice", 
            Units = "boolean", 
            Description = "ice annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Low rotor and high rotor below are separate boolean paths. Each can be read on its own.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsLowRotor { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/low_rotor", 
            Units = "boolean", 
            Description = "low rotor annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsHighRotor { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/high_rotor", 
            Units = "boolean", 
            Description = "high rotor annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsPitotHeat { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/pitot_heat", 
            Units = "boolean", 
            Description = "pitot heat annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsTransonic { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/transonic", 
            Units = "boolean", 
            Description = "transonic annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The path keeps a capital S in "Slats" while its Description is lower case. Look this
        /// entry up by the exact DataRef string.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsSlats { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/Slats", 
            Units = "boolean", 
            Description = "slats annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Per their descriptions, flight director and autopilot below are the master annunciators.
        /// They are distinct from the specific autopilot entries such as trim fail or bank limit.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsFlightDirector { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/flight_director", 
            Units = "boolean", 
            Description = "flight director master annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsAutopilot { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/autopilot", 
            Units = "boolean", 
            Description = "autopilot master annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsYawDamper { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/yaw_damper", 
            Units = "boolean", 
            Description = "yaw damper annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The property and the path use "hvac" while the Description writes "HVAC". Match on the
        /// path, not on the description text.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsHvac { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/hvac", 
            Units = "boolean", 
            Description = "HVAC annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsBatteryChargeHi { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/battery_charge_hi", 
            Units = "boolean", 
            Description = "battery charge hi annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The 12500 ft threshold appears only in the name, path and description. The element has
        /// no numeric field for it.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsCabinAltitude12500 { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/cabin_altitude_12500", 
            Units = "boolean", 
            Description = "cabin altitude (12500 ft) annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Trim fail here and trim down and trim up further on are three separate paths. Reading
        /// one tells nothing about the others.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsAutopilotTrimFail { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/autopilot_trim_fail", 
            Units = "boolean", 
            Description = "autopilot trim fail annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsElectricTrimOff { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/electric_trim_off", 
            Units = "boolean", 
            Description = "electric trim off annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsCrossfeedOn { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/crossfeed_on", 
            Units = "boolean", 
            Description = "crossfeed on annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// The path spells "lite", as does the property name. Queries must use that spelling to
        /// match.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsLandingTaxiLite { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/landing_taxi_lite", 
            Units = "boolean", 
            Description = "landing-taxi lite annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsCabinDoorOpen { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/cabin_door_open", 
            Units = "boolean", 
            Description = "cabin door open annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsExternalPowerOn { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/external_power_on", 
            Units = "boolean", 
            Description = "external power on annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsPassengerOxyOn { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/passenger_oxy_on", 
            Units = "boolean", 
            Description = "passenger oxygen on annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsGearUnsafe { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/gear_unsafe", 
            Units = "boolean", 
            Description = "gear unsafe annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Trim down and trim up are two separate booleans, not one signed value. A display must
        /// read both to know the trim direction.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsAutopilotTrimDown { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/autopilot_trim_down", 
            Units = "boolean", 
            Description = "autopilot trim down annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsAutopilotTrimUp { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/autopilot_trim_up", 
            Units = "boolean", 
            Description = "autopilot trim up annunciator", 
            Frequency = DefaultFrequency
        }; }

        /// <summary>
        /// Bank limit and soft ride close the annunciator run. Like every entry here, each read
        /// builds a new element whose Frequency is taken from DefaultFrequency at that moment.
        /// </summary>
        public static DataRefElement Cockpit2AnnunciatorsAutopilotBankLimit { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/autopilot_bank_limit", 
            Units = "boolean", 
            Description = "autopilot bank limit annunciator", 
            Frequency = DefaultFrequency
        }; }

        public static DataRefElement Cockpit2AnnunciatorsAutopilotSoftRide { get => new DataRefElement
        {
            DataRef = "sim/cockpit2/annunciators/autopilot_soft_ride", 
            Units = "boolean", 
            Description = "autopilot soft ride annunciator", 
            Frequency = DefaultFrequency
        }; }


    }
}
