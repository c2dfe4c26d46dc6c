/*
 * Builds the catalogue of simulator data references that the rest of the program asks for by name,
 * as static read-only properties of the sealed partial DataRefs class. The entries cover
 * miscellaneous flight-model values, landing gear, world and local position, attitude, velocities,
 * accelerations and airspeeds. Each getter creates a new DataRefElement, sets its path string,
 * units label and description label, stamps it with the class-wide DefaultFrequency, and returns
 * it. DefaultFrequency is the only state the getters share. The getters need no call order: any
 * property can be read at any time, and every read yields a separate object.
 */
namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {

        /// <summary>
        /// A computed property with no backing field. Each get runs the body below, so two reads
        /// give two distinct objects, and a caller may change one without affecting the other or
        /// any later read. Every property in this class follows this pattern, so the notes here
        /// apply to all of them.
        /// </summary>
        public static DataRefElement FlightmodelMiscLiftFanTotalPower
        {
            get
            {
                // The local variable has the same name as the property, so inside the getter the
                // name refers to the local. If this declaration were removed, the assignments
                // below would resolve to the property itself and call the getter again without
                // end.
                DataRefElement FlightmodelMiscLiftFanTotalPower = new DataRefElement();

                // The path is stored exactly as typed, and nothing here checks or rewrites it.
                // This string is the only value that tells one element apart from another, so
                // editing it changes which simulator value the element stands for.
                FlightmodelMiscLiftFanTotalPower.DataRef = "flight_model/misc/lift_fan_total_power";
                FlightmodelMiscLiftFanTotalPower.Units = "Dmls";
                // Here the Description holds the same text as Units instead of a sentence.
                // Descriptions in this class are short labels, either a unit echo like this one or
                // a value-type word such as "float" or "double".
                FlightmodelMiscLiftFanTotalPower.Description = "Dmls";
                // Every property in this class takes DefaultFrequency rather than its own value.
                // Changing that shared member therefore changes the frequency of all these
                // elements at once, while setting a different value for a single element means
                // replacing this line in its getter.
                FlightmodelMiscLiftFanTotalPower.Frequency = DefaultFrequency;
                // All four fields are set before the object is returned, so callers never see a
                // partly filled element.
                return FlightmodelMiscLiftFanTotalPower;
            }
        }

        /// <summary>
        /// One of two sibling test entries. This one and the heading version below differ only in
        /// the path segment "ptch" versus "hdng".
        /// </summary>
        public static DataRefElement FlightmodelMiscStabPtchTest
        {
            get
            {
                DataRefElement FlightmodelMiscStabPtchTest = new DataRefElement();

                FlightmodelMiscStabPtchTest.DataRef = "flight_model/misc/stab_ptch_test";
                FlightmodelMiscStabPtchTest.Units = "Dmls";
                // "boolean" is stored only as a text label. The element itself carries no typed
                // flag, so nothing in this getter limits the value to true or false.
                FlightmodelMiscStabPtchTest.Description = "boolean";
                FlightmodelMiscStabPtchTest.Frequency = DefaultFrequency;
                return FlightmodelMiscStabPtchTest;
            }
        }

        /// <summary>
        /// This is the heading counterpart of the pitch test entry above, with identical units,
        /// description and frequency.
        /// </summary>
        public static DataRefElement FlightmodelMiscStabHdngTest
        {
            get
            {
                DataRefElement FlightmodelMiscStabHdngTest = new DataRefElement();

                FlightmodelMiscStabHdngTest.DataRef = "flight_model/misc/stab_hdng_test";
                FlightmodelMiscStabHdngTest.Units = "Dmls";
                FlightmodelMiscStabHdngTest.Description = "boolean";
                FlightmodelMiscStabHdngTest.Frequency = DefaultFrequency;
                return FlightmodelMiscStabHdngTest;
            }
        }

        /// <summary>
        /// This is the first entry here whose Units label is a length in feet. Its Description
        /// names the value type "float" rather than echoing the units.
        /// </summary>
        public static DataRefElement FlightmodelMiscCgzRefToDefault
        {
            get
            {
                DataRefElement FlightmodelMiscCgzRefToDefault = new DataRefElement();

                // The path uses the lower-case segment "cgz_ref_to_default" verbatim. A unit label
                // of "ft" means a reading of 1 is one foot, or 0.3048 m.
                FlightmodelMiscCgzRefToDefault.DataRef = "flight_model/misc/cgz_ref_to_default";
                FlightmodelMiscCgzRefToDefault.Units = "ft";
                FlightmodelMiscCgzRefToDefault.Description = "float";
                FlightmodelMiscCgzRefToDefault.Frequency = DefaultFrequency;
                return FlightmodelMiscCgzRefToDefault;
            }
        }

        /// <summary>
        /// The property name spells the segment in upper case, "CM", while the path keeps "Cm".
        /// Only the path string identifies the value, so the property name can differ in case
        /// without effect.
        /// </summary>
        public static DataRefElement FlightmodelMiscCM
        {
            get
            {
                DataRefElement FlightmodelMiscCM = new DataRefElement();

                // The path is case-sensitive text as written. Changing "Cm" to "CM" here would
                // produce a different string and so a different element.
                FlightmodelMiscCM.DataRef = "flight_model/misc/Cm";
                FlightmodelMiscCM.Units = "Dmls";
                FlightmodelMiscCM.Description = "Dmls";
                FlightmodelMiscCM.Frequency = DefaultFrequency;
                return FlightmodelMiscCM;
            }
        }

        /// <summary>
        /// This entry follows the same pattern as the one above: the name is "CN" and the path is
        /// "Cn". Both are dimensionless, labelled "Dmls" in Units and Description alike.
        /// </summary>
        public static DataRefElement FlightmodelMiscCN
        {
            get
            {
                DataRefElement FlightmodelMiscCN = new DataRefElement();

                FlightmodelMiscCN.DataRef = "flight_model/misc/Cn";
                FlightmodelMiscCN.Units = "Dmls";
                FlightmodelMiscCN.Description = "Dmls";
                FlightmodelMiscCN.Frequency = DefaultFrequency;
                return FlightmodelMiscCN;
            }
        }

        /// <summary>
        /// This entry and the next are paired dimensionless overall coefficients that differ only
        /// in the letter before "_overall".
        /// </summary>
        public static DataRefElement FlightmodelMiscClOverall
        {
            get
            {
                DataRefElement FlightmodelMiscClOverall = new DataRefElement();

                FlightmodelMiscClOverall.DataRef = "flight_model/misc/Cl_overall";
                FlightmodelMiscClOverall.Units = "Dmls";
                FlightmodelMiscClOverall.Description = "Dmls";
                FlightmodelMiscClOverall.Frequency = DefaultFrequency;
                return FlightmodelMiscClOverall;
            }
        }

        /// <summary>
        /// The drag-side counterpart of the entry above, with the same Units, Description and
        /// frequency.
        /// </summary>
        public static DataRefElement FlightmodelMiscCdOverall
        {
            get
            {
                DataRefElement FlightmodelMiscCdOverall = new DataRefElement();

                FlightmodelMiscCdOverall.DataRef = "flight_model/misc/Cd_overall";
                FlightmodelMiscCdOverall.Units = "Dmls";
                FlightmodelMiscCdOverall.Description = "Dmls";
                FlightmodelMiscCdOverall.Frequency = DefaultFrequency;
                return FlightmodelMiscCdOverall;
            }
        }

        /// <summary>
        /// The property name drops the slash that the path keeps inside its last segment, "L/D".
        /// The slash is part of the stored string.
        /// </summary>
        public static DataRefElement FlightmodelMiscLOD
        {
            get
            {
                DataRefElement FlightmodelMiscLOD = new DataRefElement();

                // The embedded "/" is copied into DataRef along with the rest of the text. Any
                // code that splits these paths on "/" would see "L" and "D" as two segments.
                FlightmodelMiscLOD.DataRef = "flight_model/misc/L/D";
                FlightmodelMiscLOD.Units = "Dmls";
                FlightmodelMiscLOD.Description = "Dmls";
                FlightmodelMiscLOD.Frequency = DefaultFrequency;
                return FlightmodelMiscLOD;
            }
        }

        /// <summary>
        /// This is the first of five actuator-force entries, all labelled in pound-force. As a
        /// worked number, a reading of 10 under this label equals about 44.5 newtons (10 × 4.448).
        /// </summary>
        public static DataRefElement FlightmodelMiscActFrcPtchLb
        {
            get
            {
                DataRefElement FlightmodelMiscActFrcPtchLb = new DataRefElement();

                FlightmodelMiscActFrcPtchLb.DataRef = "flight_model/misc/act_frc_ptch_lb";
                // Units and Description both carry the full "Pound-force (lbf)" text. The five
                // force entries use this exact string, so they compare equal by Units.
                FlightmodelMiscActFrcPtchLb.Units = "Pound-force (lbf)";
                FlightmodelMiscActFrcPtchLb.Description = "Pound-force (lbf)";
                FlightmodelMiscActFrcPtchLb.Frequency = DefaultFrequency;
                return FlightmodelMiscActFrcPtchLb;
            }
        }

        /// <summary>
        /// This entry is identical to the pitch-force entry above except for the "roll" path
        /// segment.
        /// </summary>
        public static DataRefElement FlightmodelMiscActFrcRollLb
        {
            get
            {
                DataRefElement FlightmodelMiscActFrcRollLb = new DataRefElement();

                FlightmodelMiscActFrcRollLb.DataRef = "flight_model/misc/act_frc_roll_lb";
                FlightmodelMiscActFrcRollLb.Units = "Pound-force (lbf)";
                FlightmodelMiscActFrcRollLb.Description = "Pound-force (lbf)";
                FlightmodelMiscActFrcRollLb.Frequency = DefaultFrequency;
                return FlightmodelMiscActFrcRollLb;
            }
        }

        /// <summary>
        /// This entry is identical to the other force entries except for the "hdng" path segment.
        /// </summary>
        public static DataRefElement FlightmodelMiscActFrcHdngLb
        {
            get
            {
                DataRefElement FlightmodelMiscActFrcHdngLb = new DataRefElement();

                FlightmodelMiscActFrcHdngLb.DataRef = "flight_model/misc/act_frc_hdng_lb";
                FlightmodelMiscActFrcHdngLb.Units = "Pound-force (lbf)";
                FlightmodelMiscActFrcHdngLb.Description = "Pound-force (lbf)";
                FlightmodelMiscActFrcHdngLb.Frequency = DefaultFrequency;
                return FlightmodelMiscActFrcHdngLb;
            }
        }

        /// <summary>
        /// This is one of a left/right pair that differs only in "lbrk" versus "rbrk" in the path.
        /// </summary>
        public static DataRefElement FlightmodelMiscActFrcLbrkLb
        {
            get
            {
                DataRefElement FlightmodelMiscActFrcLbrkLb = new DataRefElement();

                FlightmodelMiscActFrcLbrkLb.DataRef = "flight_model/misc/act_frc_lbrk_lb";
                FlightmodelMiscActFrcLbrkLb.Units = "Pound-force (lbf)";
                FlightmodelMiscActFrcLbrkLb.Description = "Pound-force (lbf)";
                FlightmodelMiscActFrcLbrkLb.Frequency = DefaultFrequency;
                return FlightmodelMiscActFrcLbrkLb;
            }
        }

        /// <summary>
        /// The right-hand partner of the entry above. Every field other than DataRef matches it.
        /// </summary>
        public static DataRefElement FlightmodelMiscActFrcRbrkLb
        {
            get
            {
                DataRefElement FlightmodelMiscActFrcRbrkLb = new DataRefElement();

                FlightmodelMiscActFrcRbrkLb.DataRef = "flight_model/misc/act_frc_rbrk_lb";
                FlightmodelMiscActFrcRbrkLb.Units = "Pound-force (lbf)";
                FlightmodelMiscActFrcRbrkLb.Description = "Pound-force (lbf)";
                FlightmodelMiscActFrcRbrkLb.Frequency = DefaultFrequency;
                return FlightmodelMiscActFrcRbrkLb;
            }
        }

        /// <summary>
        /// This is the first of three slung-load components that differ only in the final axis
        /// letter. All three are labelled in feet with a "float" description.
        /// </summary>
        public static DataRefElement FlightmodelMiscSlungLoadX
        {
            get
            {
                DataRefElement FlightmodelMiscSlungLoadX = new DataRefElement();

                FlightmodelMiscSlungLoadX.DataRef = "flight_model/misc/slung_load_x";
                FlightmodelMiscSlungLoadX.Units = "ft";
                FlightmodelMiscSlungLoadX.Description = "float";
                FlightmodelMiscSlungLoadX.Frequency = DefaultFrequency;
                return FlightmodelMiscSlungLoadX;
            }
        }

        /// <summary>
        /// The Y component of the three-entry group, built the same way as X and Z.
        /// </summary>
        public static DataRefElement FlightmodelMiscSlungLoadY
        {
            get
            {
                DataRefElement FlightmodelMiscSlungLoadY = new DataRefElement();

                FlightmodelMiscSlungLoadY.DataRef = "flight_model/misc/slung_load_y";
                FlightmodelMiscSlungLoadY.Units = "ft";
                FlightmodelMiscSlungLoadY.Description = "float";
                FlightmodelMiscSlungLoadY.Frequency = DefaultFrequency;
                return FlightmodelMiscSlungLoadY;
            }
        }

        /// <summary>
        /// The Z component, which closes the slung-load group.
        /// </summary>
        public static DataRefElement FlightmodelMiscSlungLoadZ
        {
            get
            {
                DataRefElement FlightmodelMiscSlungLoadZ = new DataRefElement();

                FlightmodelMiscSlungLoadZ.DataRef = "flight_model/misc/slung_load_z";
                FlightmodelMiscSlungLoadZ.Units = "ft";
                FlightmodelMiscSlungLoadZ.Description = "float";
                FlightmodelMiscSlungLoadZ.Frequency = DefaultFrequency;
                return FlightmodelMiscSlungLoadZ;
            }
        }

        /// <summary>
        /// This is the first of five gear entries numbered 1 to 5 in both name and path. Any
        /// further gear entry would follow the same pattern with the next digit.
        /// </summary>
        public static DataRefElement FlightmodelMovingpartsGear1def
        {
            get
            {
                DataRefElement FlightmodelMovingpartsGear1def = new DataRefElement();

                FlightmodelMovingpartsGear1def.DataRef = "flight_model/movingparts/gear1def";
                FlightmodelMovingpartsGear1def.Units = "Dmls";
                FlightmodelMovingpartsGear1def.Description = "Dmls";
                FlightmodelMovingpartsGear1def.Frequency = DefaultFrequency;
                return FlightmodelMovingpartsGear1def;
            }
        }

        /// <summary>
        /// The second gear entry. It is identical to the first apart from the digit 2.
        /// </summary>
        public static DataRefElement FlightmodelMovingpartsGear2def
        {
            get
            {
                DataRefElement FlightmodelMovingpartsGear2def = new DataRefElement();

                FlightmodelMovingpartsGear2def.DataRef = "flight_model/movingparts/gear2def";
                FlightmodelMovingpartsGear2def.Units = "Dmls";
                FlightmodelMovingpartsGear2def.Description = "Dmls";
                FlightmodelMovingpartsGear2def.Frequency = DefaultFrequency;
                return FlightmodelMovingpartsGear2def;
            }
        }

        /// <summary>
        /// The third gear entry, which differs from its neighbours only by the digit 3.
        /// </summary>
        public static DataRefElement FlightmodelMovingpartsGear3def
        {
            get
            {
                DataRefElement FlightmodelMovingpartsGear3def = new DataRefElement();

                FlightmodelMovingpartsGear3def.DataRef = "flight_model/movingparts/gear3def";
                FlightmodelMovingpartsGear3def.Units = "Dmls";
                FlightmodelMovingpartsGear3def.Description = "Dmls";
                FlightmodelMovingpartsGear3def.Frequency = DefaultFrequency;
                return FlightmodelMovingpartsGear3def;
            }
        }

        /// <summary>
        /// The fourth gear entry, built like the others.
        /// </summary>
        public static DataRefElement FlightmodelMovingpartsGear4def
        {
            get
            {
                DataRefElement FlightmodelMovingpartsGear4def = new DataRefElement();

                FlightmodelMovingpartsGear4def.DataRef = "flight_model/movingparts/gear4def";
                FlightmodelMovingpartsGear4def.Units = "Dmls";
                FlightmodelMovingpartsGear4def.Description = "Dmls";
                FlightmodelMovingpartsGear4def.Frequency = DefaultFrequency;
                return FlightmodelMovingpartsGear4def;
            }
        }

        /// <summary>
        /// The fifth and last numbered gear entry in this class.
        /// </summary>
        public static DataRefElement FlightmodelMovingpartsGear5def
        {
            get
            {
                DataRefElement FlightmodelMovingpartsGear5def = new DataRefElement();

                FlightmodelMovingpartsGear5def.DataRef = "flight_model/movingparts/gear5def";
                FlightmodelMovingpartsGear5def.Units = "Dmls";
                FlightmodelMovingpartsGear5def.Description = "Dmls";
                FlightmodelMovingpartsGear5def.Frequency = DefaultFrequency;
                return FlightmodelMovingpartsGear5def;
            }
        }

        /// <summary>
        /// This is the first of three local position axes in feet. Their Description is "double"
        /// rather than the "float" used for attitude entries, which records the wider value type as
        /// text only.
        /// </summary>
        public static DataRefElement FlightmodelPositionLocalX
        {
            get
            {
                DataRefElement FlightmodelPositionLocalX = new DataRefElement();

                // The path text uses the segment "local_x". A reading of 1000 under an "ft" label
                // is 304.8 metres.
                FlightmodelPositionLocalX.DataRef = "flight_model/position/local_x";
                FlightmodelPositionLocalX.Units = "ft";
                FlightmodelPositionLocalX.Description = "double";
                FlightmodelPositionLocalX.Frequency = DefaultFrequency;
                return FlightmodelPositionLocalX;
            }
        }

        /// <summary>
        /// The Y axis of the local position group, with the same Units and Description as X.
        /// </summary>
        public static DataRefElement FlightmodelPositionLocalY
        {
            get
            {
                DataRefElement FlightmodelPositionLocalY = new DataRefElement();

                FlightmodelPositionLocalY.DataRef = "flight_model/position/local_y";
                FlightmodelPositionLocalY.Units = "ft";
                FlightmodelPositionLocalY.Description = "double";
                FlightmodelPositionLocalY.Frequency = DefaultFrequency;
                return FlightmodelPositionLocalY;
            }
        }

        /// <summary>
        /// The Z axis, which completes the local position triple.
        /// </summary>
        public static DataRefElement FlightmodelPositionLocalZ
        {
            get
            {
                DataRefElement FlightmodelPositionLocalZ = new DataRefElement();

                FlightmodelPositionLocalZ.DataRef = "flight_model/position/local_z";
                FlightmodelPositionLocalZ.Units = "ft";
                FlightmodelPositionLocalZ.Description = "double";
                FlightmodelPositionLocalZ.Frequency = DefaultFrequency;
                return FlightmodelPositionLocalZ;
            }
        }

        /// <summary>
        /// This is one of two reference-point coordinates in decimal degrees, stored with the
        /// "double" type label.
        /// </summary>
        public static DataRefElement FlightmodelPositionLatRef
        {
            get
            {
                DataRefElement FlightmodelPositionLatRef = new DataRefElement();

                FlightmodelPositionLatRef.DataRef = "flight_model/position/lat_ref";
                FlightmodelPositionLatRef.Units = "Decimal Degrees";
                FlightmodelPositionLatRef.Description = "double";
                FlightmodelPositionLatRef.Frequency = DefaultFrequency;
                return FlightmodelPositionLatRef;
            }
        }

        /// <summary>
        /// The longitude partner of the reference latitude above, identical except for "lon_ref".
        /// </summary>
        public static DataRefElement FlightmodelPositionLonRef
        {
            get
            {
                DataRefElement FlightmodelPositionLonRef = new DataRefElement();

                FlightmodelPositionLonRef.DataRef = "flight_model/position/lon_ref";
                FlightmodelPositionLonRef.Units = "Decimal Degrees";
                FlightmodelPositionLonRef.Description = "double";
                FlightmodelPositionLonRef.Frequency = DefaultFrequency;
                return FlightmodelPositionLonRef;
            }
        }

        /// <summary>
        /// Latitude in decimal degrees with the "double" label. Under this unit, 0.5 means half a
        /// degree, not 30 minutes written as a decimal.
        /// </summary>
        public static DataRefElement FlightmodelPositionLatitude
        {
            get
            {
                DataRefElement FlightmodelPositionLatitude = new DataRefElement();

                FlightmodelPositionLatitude.DataRef = "flightmodel/position/latitude";
                FlightmodelPositionLatitude.Units = "Decimal Degrees";
                FlightmodelPositionLatitude.Description = "double";
                FlightmodelPositionLatitude.Frequency = DefaultFrequency;
                return FlightmodelPositionLatitude;
            }
        }

        /// <summary>
        /// Longitude with the same labels as latitude. The two differ only in the last path
        /// segment.
        /// </summary>
        public static DataRefElement FlightmodelPositionLongitude
        {
            get
            {
                DataRefElement FlightmodelPositionLongitude = new DataRefElement();

                FlightmodelPositionLongitude.DataRef = "flightmodel/position/longitude";
                FlightmodelPositionLongitude.Units = "Decimal Degrees";
                FlightmodelPositionLongitude.Description = "double";
                FlightmodelPositionLongitude.Frequency = DefaultFrequency;
                return FlightmodelPositionLongitude;
            }
        }

        /// <summary>
        /// The Units label is "ft" while the latitude and longitude entries use degrees, so the
        /// three position entries do not share one unit.
        /// </summary>
        public static DataRefElement FlightmodelPositionElevation
        {
            get
            {
                DataRefElement FlightmodelPositionElevation = new DataRefElement();

                FlightmodelPositionElevation.DataRef = "flightmodel/position/elevation";
                FlightmodelPositionElevation.Units = "ft";
                FlightmodelPositionElevation.Description = "double";
                FlightmodelPositionElevation.Frequency = DefaultFrequency;
                return FlightmodelPositionElevation;
            }
        }

        /// <summary>
        /// This begins a run of angle entries that all use "Decimal Degrees" with a "float"
        /// description. Nothing here converts them.
        /// </summary>
        public static DataRefElement FlightmodelPositionTheta
        {
            get
            {
                DataRefElement FlightmodelPositionTheta = new DataRefElement();

                FlightmodelPositionTheta.DataRef = "flightmodel/position/theta";
                FlightmodelPositionTheta.Units = "Decimal Degrees";
                FlightmodelPositionTheta.Description = "float";
                FlightmodelPositionTheta.Frequency = DefaultFrequency;
                return FlightmodelPositionTheta;
            }
        }

        /// <summary>
        /// This entry follows the same pattern as theta, with only the final path segment changed
        /// to "phi".
        /// </summary>
        public static DataRefElement FlightmodelPositionPhi
        {
            get
            {
                DataRefElement FlightmodelPositionPhi = new DataRefElement();

                FlightmodelPositionPhi.DataRef = "flightmodel/position/phi";
                FlightmodelPositionPhi.Units = "Decimal Degrees";
                FlightmodelPositionPhi.Description = "float";
                FlightmodelPositionPhi.Frequency = DefaultFrequency;
                return FlightmodelPositionPhi;
            }
        }

        /// <summary>
        /// This entry follows the same pattern again, with the final segment "psi".
        /// </summary>
        public static DataRefElement FlightmodelPositionPsi
        {
            get
            {
                DataRefElement FlightmodelPositionPsi = new DataRefElement();

                FlightmodelPositionPsi.DataRef = "flightmodel/position/psi";
                FlightmodelPositionPsi.Units = "Decimal Degrees";
                FlightmodelPositionPsi.Description = "float";
                FlightmodelPositionPsi.Frequency = DefaultFrequency;
                return FlightmodelPositionPsi;
            }
        }

        /// <summary>
        /// This property and FlightmodelPositionMagPsi further down differ only in letter case. C#
        /// names are case-sensitive, so both exist, and their paths ("magpsi" and "mag_psi") are
        /// different strings.
        /// </summary>
        public static DataRefElement FlightmodelPositionMagpsi
        {
            get
            {
                DataRefElement FlightmodelPositionMagpsi = new DataRefElement();

                FlightmodelPositionMagpsi.DataRef = "flightmodel/position/magpsi";
                FlightmodelPositionMagpsi.Units = "Decimal Degrees";
                FlightmodelPositionMagpsi.Description = "float";
                FlightmodelPositionMagpsi.Frequency = DefaultFrequency;
                return FlightmodelPositionMagpsi;
            }
        }

        /// <summary>
        /// This is one of three "true_" angle entries that mirror theta, phi and psi above with a
        /// prefixed segment.
        /// </summary>
        public static DataRefElement FlightmodelPositionTrueTheta
        {
            get
            {
                DataRefElement FlightmodelPositionTrueTheta = new DataRefElement();

                FlightmodelPositionTrueTheta.DataRef = "flightmodel/position/true_theta";
                FlightmodelPositionTrueTheta.Units = "Decimal Degrees";
                FlightmodelPositionTrueTheta.Description = "float";
                FlightmodelPositionTrueTheta.Frequency = DefaultFrequency;
                return FlightmodelPositionTrueTheta;
            }
        }

        /// <summary>
        /// The "true_phi" path, with the same degree and float labels as its group.
        /// </summary>
        public static DataRefElement FlightmodelPositionTruePhi
        {
            get
            {
                DataRefElement FlightmodelPositionTruePhi = new DataRefElement();

                FlightmodelPositionTruePhi.DataRef = "flightmodel/position/true_phi";
                FlightmodelPositionTruePhi.Units = "Decimal Degrees";
                FlightmodelPositionTruePhi.Description = "float";
                FlightmodelPositionTruePhi.Frequency = DefaultFrequency;
                return FlightmodelPositionTruePhi;
            }
        }

        /// <summary>
        /// The "true_psi" path, which closes the "true_" group.
        /// </summary>
        public static DataRefElement FlightmodelPositionTruePsi
        {
            get
            {
                DataRefElement FlightmodelPositionTruePsi = new DataRefElement();

                FlightmodelPositionTruePsi.DataRef = "flightmodel/position/true_psi";
                FlightmodelPositionTruePsi.Units = "Decimal Degrees";
                FlightmodelPositionTruePsi.Description = "float";
                FlightmodelPositionTruePsi.Frequency = DefaultFrequency;
                return FlightmodelPositionTruePsi;
            }
        }

        /// <summary>
        /// The underscore form "mag_psi" makes this a separate element from
        /// FlightmodelPositionMagpsi, even though both carry identical labels.
        /// </summary>
        public static DataRefElement FlightmodelPositionMagPsi
        {
            get
            {
                DataRefElement FlightmodelPositionMagPsi = new DataRefElement();

                FlightmodelPositionMagPsi.DataRef = "flightmodel/position/mag_psi";
                FlightmodelPositionMagPsi.Units = "Decimal Degrees";
                FlightmodelPositionMagPsi.Description = "float";
                FlightmodelPositionMagPsi.Frequency = DefaultFrequency;
                return FlightmodelPositionMagPsi;
            }
        }

        /// <summary>
        /// This is the first of three local velocity axes, labelled "meters/sec" with the "double"
        /// type. As a worked number, a reading of 100 is about 194 knots.
        /// </summary>
        public static DataRefElement FlightmodelPositionLocalVx
        {
            get
            {
                DataRefElement FlightmodelPositionLocalVx = new DataRefElement();

                FlightmodelPositionLocalVx.DataRef = "flight_model/position/local_vx";
                FlightmodelPositionLocalVx.Units = "meters/sec";
                FlightmodelPositionLocalVx.Description = "double";
                FlightmodelPositionLocalVx.Frequency = DefaultFrequency;
                return FlightmodelPositionLocalVx;
            }
        }

        /// <summary>
        /// The Y velocity axis, with the same labels as Vx.
        /// </summary>
        public static DataRefElement FlightmodelPositionLocalVy
        {
            get
            {
                DataRefElement FlightmodelPositionLocalVy = new DataRefElement();

                FlightmodelPositionLocalVy.DataRef = "flight_model/position/local_vy";
                FlightmodelPositionLocalVy.Units = "meters/sec";
                FlightmodelPositionLocalVy.Description = "double";
                FlightmodelPositionLocalVy.Frequency = DefaultFrequency;
                return FlightmodelPositionLocalVy;
            }
        }

        /// <summary>
        /// The Z velocity axis, which completes the local velocity triple.
        /// </summary>
        public static DataRefElement FlightmodelPositionLocalVz
        {
            get
            {
                DataRefElement FlightmodelPositionLocalVz = new DataRefElement();

                FlightmodelPositionLocalVz.DataRef = "flight_model/position/local_vz";
                FlightmodelPositionLocalVz.Units = "meters/sec";
                FlightmodelPositionLocalVz.Description = "double";
                FlightmodelPositionLocalVz.Frequency = DefaultFrequency;
                return FlightmodelPositionLocalVz;
            }
        }

        /// <summary>
        /// This is the first of three local acceleration axes. Units are "m/s^2" and the type label
        /// is "float", unlike the "double" used for the velocities.
        /// </summary>
        public static DataRefElement FlightmodelPositionLocalAx
        {
            get
            {
                DataRefElement FlightmodelPositionLocalAx = new DataRefElement();

                FlightmodelPositionLocalAx.DataRef = "flight_model/position/local_ax";
                FlightmodelPositionLocalAx.Units = "m/s^2";
                FlightmodelPositionLocalAx.Description = "float";
                FlightmodelPositionLocalAx.Frequency = DefaultFrequency;
                return FlightmodelPositionLocalAx;
            }
        }

        /// <summary>
        /// The Y acceleration axis, built the same way as Ax.
        /// </summary>
        public static DataRefElement FlightmodelPositionLocalAy
        {
            get
            {
                DataRefElement FlightmodelPositionLocalAy = new DataRefElement();

                FlightmodelPositionLocalAy.DataRef = "flight_model/position/local_ay";
                FlightmodelPositionLocalAy.Units = "m/s^2";
                FlightmodelPositionLocalAy.Description = "float";
                FlightmodelPositionLocalAy.Frequency = DefaultFrequency;
                return FlightmodelPositionLocalAy;
            }
        }

        /// <summary>
        /// The Z acceleration axis, which closes the acceleration group.
        /// </summary>
        public static DataRefElement FlightmodelPositionLocalAz
        {
            get
            {
                DataRefElement FlightmodelPositionLocalAz = new DataRefElement();

                FlightmodelPositionLocalAz.DataRef = "flight_model/position/local_az";
                FlightmodelPositionLocalAz.Units = "m/s^2";
                FlightmodelPositionLocalAz.Description = "float";
                FlightmodelPositionLocalAz.Frequency = DefaultFrequency;
                return FlightmodelPositionLocalAz;
            }
        }

        /// <summary>
        /// This is one of a pair of flow-angle entries in decimal degrees, which differ only in the
        /// last segment ("alpha" versus "beta").
        /// </summary>
        public static DataRefElement FlightmodelPositionAlpha
        {
            get
            {
                DataRefElement FlightmodelPositionAlpha = new DataRefElement();

                FlightmodelPositionAlpha.DataRef = "flightmodel/position/alpha";
                FlightmodelPositionAlpha.Units = "Decimal Degrees";
                FlightmodelPositionAlpha.Description = "float";
                FlightmodelPositionAlpha.Frequency = DefaultFrequency;
                return FlightmodelPositionAlpha;
            }
        }

        /// <summary>
        /// The partner of the entry above, with identical Units, Description and frequency.
        /// </summary>
        public static DataRefElement FlightmodelPositionBeta
        {
            get
            {
                DataRefElement FlightmodelPositionBeta = new DataRefElement();

                FlightmodelPositionBeta.DataRef = "flightmodel/position/beta";
                FlightmodelPositionBeta.Units = "Decimal Degrees";
                FlightmodelPositionBeta.Description = "float";
                FlightmodelPositionBeta.Frequency = DefaultFrequency;
                return FlightmodelPositionBeta;
            }
        }

        /// <summary>
        /// This is one of a pair of path-angle entries, "vpath" and "hpath", both in decimal
        /// degrees with the "float" label.
        /// </summary>
        public static DataRefElement FlightmodelPositionVpath
        {
            get
            {
                DataRefElement FlightmodelPositionVpath = new DataRefElement();

                FlightmodelPositionVpath.DataRef = "flightmodel/position/vpath";
                FlightmodelPositionVpath.Units = "Decimal Degrees";
                FlightmodelPositionVpath.Description = "float";
                FlightmodelPositionVpath.Frequency = DefaultFrequency;
                return FlightmodelPositionVpath;
            }
        }

        /// <summary>
        /// The horizontal partner of the entry above, differing only in its first path letter.
        /// </summary>
        public static DataRefElement FlightmodelPositionHpath
        {
            get
            {
                DataRefElement FlightmodelPositionHpath = new DataRefElement();

                FlightmodelPositionHpath.DataRef = "flightmodel/position/hpath";
                FlightmodelPositionHpath.Units = "Decimal Degrees";
                FlightmodelPositionHpath.Description = "float";
                FlightmodelPositionHpath.Frequency = DefaultFrequency;
                return FlightmodelPositionHpath;
            }
        }

        /// <summary>
        /// Units here read "meters/sec", while the two indicated-airspeed entries below use "m/s".
        /// As plain strings these are not equal, so anything comparing Units text treats them as
        /// different labels.
        /// </summary>
        public static DataRefElement FlightmodelPositionGroundspeed
        {
            get
            {
                DataRefElement FlightmodelPositionGroundspeed = new DataRefElement();

                FlightmodelPositionGroundspeed.DataRef = "flightmodel/position/groundspeed";
                FlightmodelPositionGroundspeed.Units = "meters/sec";
                FlightmodelPositionGroundspeed.Description = "float";
                FlightmodelPositionGroundspeed.Frequency = DefaultFrequency;
                return FlightmodelPositionGroundspeed;
            }
        }

        /// <summary>
        /// This entry uses the "m/s" spelling. A reading of 50 under it is 180 km/h (50 × 3.6).
        /// </summary>
        public static DataRefElement FlightmodelPositionIndicatedAirspeed
        {
            get
            {
                DataRefElement FlightmodelPositionIndicatedAirspeed = new DataRefElement();

                FlightmodelPositionIndicatedAirspeed.DataRef = "flightmodel/position/indicated_airspeed";
                FlightmodelPositionIndicatedAirspeed.Units = "m/s";
                FlightmodelPositionIndicatedAirspeed.Description = "float";
                FlightmodelPositionIndicatedAirspeed.Frequency = DefaultFrequency;
                return FlightmodelPositionIndicatedAirspeed;
            }
        }

        /// <summary>
        /// This entry is identical to the one above except for the trailing "2" in both the name
        /// and the path.
        /// </summary>
        public static DataRefElement FlightmodelPositionIndicatedAirspeed2
        {
            get
            {
                DataRefElement FlightmodelPositionIndicatedAirspeed2 = new DataRefElement();

                FlightmodelPositionIndicatedAirspeed2.DataRef = "flightmodel/position/indicated_airspeed2";
                FlightmodelPositionIndicatedAirspeed2.Units = "m/s";
                FlightmodelPositionIndicatedAirspeed2.Description = "float";
                FlightmodelPositionIndicatedAirspeed2.Frequency = DefaultFrequency;
                return FlightmodelPositionIndicatedAirspeed2;
            }
        }

        /// <summary>
        /// Returns to the "meters/sec" spelling used by groundspeed and the local velocities.
        /// </summary>
        public static DataRefElement FlightmodelPositionTrueAirspeed
        {
            get
            {
                DataRefElement FlightmodelPositionTrueAirspeed = new DataRefElement();

                FlightmodelPositionTrueAirspeed.DataRef = "flightmodel/position/true_airspeed";
                FlightmodelPositionTrueAirspeed.Units = "meters/sec";
                FlightmodelPositionTrueAirspeed.Description = "float";
                FlightmodelPositionTrueAirspeed.Frequency = DefaultFrequency;
                return FlightmodelPositionTrueAirspeed;
            }
        }

        /// <summary>
        /// This is an angle in decimal degrees with the "float" label, like the attitude entries
        /// above it.
        /// </summary>
        public static DataRefElement FlightmodelPositionMagneticVariation
        {
            get
            {
                DataRefElement FlightmodelPositionMagneticVariation = new DataRefElement();

                FlightmodelPositionMagneticVariation.DataRef = "flightmodel/position/magnetic_variation";
                FlightmodelPositionMagneticVariation.Units = "Decimal Degrees";
                FlightmodelPositionMagneticVariation.Description = "float";
                FlightmodelPositionMagneticVariation.Frequency = DefaultFrequency;
                return FlightmodelPositionMagneticVariation;
            }
        }

        /// <summary>
        /// This is one of a group of four single-letter entries (M, N, L, P) whose paths share a
        /// "sim/flightmodel/position/" prefix. The three named M, N and L are labelled in metres.
        /// </summary>
        public static DataRefElement FlightmodelPositionM
        {
            get
            {
                DataRefElement FlightmodelPositionM = new DataRefElement();

                FlightmodelPositionM.DataRef = "sim/flightmodel/position/M";
                FlightmodelPositionM.Units = "meters";
                FlightmodelPositionM.Description = "float";
                FlightmodelPositionM.Frequency = DefaultFrequency;
                return FlightmodelPositionM;
            }
        }

        /// <summary>
        /// This entry follows the same pattern as M, with only the final path letter changed to
        /// "N".
        /// </summary>
        public static DataRefElement FlightmodelPositionN
        {
            get
            {
                DataRefElement FlightmodelPositionN = new DataRefElement();

                FlightmodelPositionN.DataRef = "sim/flightmodel/position/N";
                FlightmodelPositionN.Units = "meters";
                FlightmodelPositionN.Description = "float";
                FlightmodelPositionN.Frequency = DefaultFrequency;
                return FlightmodelPositionN;
            }
        }

        /// <summary>
        /// This entry follows the same pattern again, with the final path letter "L" and "meters"
        /// units.
        /// </summary>
        public static DataRefElement FlightmodelPositionL
        {
            get
            {
                DataRefElement FlightmodelPositionL = new DataRefElement();

                FlightmodelPositionL.DataRef = "sim/flightmodel/position/L";
                FlightmodelPositionL.Units = "meters";
                FlightmodelPositionL.Description = "float";
                FlightmodelPositionL.Frequency = DefaultFrequency;
                return FlightmodelPositionL;
            }
        }

        /// <summary>
        /// This is the only entry in this class whose Units label is in radians. As a worked
        /// number, a reading of 0.5 under it is about 28.6 degrees per second (0.5 × 57.2958).
        /// </summary>
        public static DataRefElement FlightmodelPositionP
        {
            get
            {
                DataRefElement FlightmodelPositionP = new DataRefElement();

                FlightmodelPositionP.DataRef = "sim/flightmodel/position/P";
                // Units switch from "meters" to "radians/second" for this last entry, although its
                // path prefix matches the three entries above.
                FlightmodelPositionP.Units = "radians/second";
                FlightmodelPositionP.Description = "float";
                FlightmodelPositionP.Frequency = DefaultFrequency;
                return FlightmodelPositionP;
            }
        }
    }
}
