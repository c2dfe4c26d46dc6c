/*
 * Exposes simulator aircraft settings as static read-only properties on the partial DataRefs
 * class. Each getter returns a DataRefElement that pairs a slash-separated simulator path with a
 * unit label, a readable description and DefaultFrequency. No state is kept here: every read
 * builds a new element, so two reads of one property give separate elements with equal contents.
 * The DataRef string, not the instance, is what identifies the simulator value. The properties do
 * not depend on each other and can be read in any order. DefaultFrequency is read at each access,
 * so each element carries whatever value it holds at that moment.
 */
using System;
using System.Linq;

namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        /// <summary>
        /// The time is requested under the path below, and the unit label records only the value
        /// type, "Float", not seconds or any other physical unit.
        /// </summary>
        public static DataRefElement AircraftControlsAcfAilnDefTime
        {
            // Each read runs this body again, so a caller that needs the same element twice should
            // keep the returned value rather than expect one shared instance.
            get
            {
                // The object initializer sets all four members in one expression, and the order
                // they are listed in has no effect on the result.
                return new DataRefElement { DataRef = "sim/aircraft/controls/acf_ailn_def_time", Units = "Float", Description = "How long it takes your aircraft to get from 0 % to 100 % maximum aileron deflection", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This element differs from the aileron one above only in its DataRef path, which selects
        /// the rudder value, so only the path tells the two apart.
        /// </summary>
        public static DataRefElement AircraftControlsAcfRuddDefTime
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/controls/acf_rudd_def_time", Units = "Float", Description = "How long it takes your aircraft to get from 0 % to 100 % maximum aileron deflection", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The path ends in elev_trim_time, and the description speaks of stabilizer deflection, so
        /// the value covers the full 0 to 100 % travel in one figure.
        /// </summary>
        public static DataRefElement AircraftControlsAcfElevTrimTime
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/controls/acf_elev_trim_time", Units = "Float", Description = "How long it takes your aircraft to get from 0 % to 100 % horizontal stabilizer deflection", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This has the same shape as the elevator trim element, with the path switched to the
        /// aileron trim value.
        /// </summary>
        public static DataRefElement AircraftControlsAcfAilnTrimTime
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/controls/acf_ailn_trim_time", Units = "Float", Description = "How long it takes your aircraft to get from 0 % to 100 % maximum aileron trim tab deflection", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This completes the set of three trim-time elements, covering elevator, aileron and
        /// rudder, which all use the "Float" unit label and the default frequency.
        /// </summary>
        public static DataRefElement AircraftControlsAcfRuddTrimTime
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/controls/acf_rudd_trim_time", Units = "Float", Description = "How long it takes your aircraft to get from 0 % to 100 % maximum rudder trim tab deflection", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// Extension and retraction are separate simulator values, so this element and the next one
        /// must both be read to know the speedbrake timing in each direction.
        /// </summary>
        public static DataRefElement AircraftControlsAcfSpeedbrakeExtTime
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/controls/acf_speedbrake_ext_time", Units = "Float", Description = "How long it takes your first speedbrakes to extend.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This is the retraction counterpart of the element above and uses the same unit label and
        /// frequency.
        /// </summary>
        public static DataRefElement AircraftControlsAcfSpeedbrakeRetTime
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/controls/acf_speedbrake_ret_time", Units = "Float", Description = "How long it takes your first speedbrakes to retract.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The unit label is "Boolean" and the description gives 1 as the retracting case, so a
        /// reader should compare the numeric value with 1 rather than parse text.
        /// </summary>
        public static DataRefElement AircraftGearAcfGearRetract
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/gear/acf_gear_retract", Units = "Boolean", Description = "if 1, the landing gear retracts (manually)", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This value is in meters, with positive values backward. For example, 0.25 means a CG a
        /// quarter meter behind the reference, and -0.1 means 0.1 m forward.
        /// </summary>
        public static DataRefElement AircraftWeightAcfCgYOriginal
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/weight/acf_cg_y_original", Units = "Meters", Description = "original Y CG of the aircraft (+ backward, - forward)", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The unit label matches the Y element above, and only the final path segment,
        /// acf_cg_z_original, tells the two apart.
        /// </summary>
        public static DataRefElement AircraftWeightAcfCgZOriginal
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/weight/acf_cg_z_original", Units = "Meters", Description = "original Y CG of the aircraft (+ backward, - forward)", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The unit label is "Kilogram", so a display in pounds must convert. For example, 1000 kg
        /// × 2.20462 is about 2204.6 lb.
        /// </summary>
        public static DataRefElement AircraftWeightAcfMFuelTot
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/weight/acf_m_fuel_tot", Units = "Kilogram", Description = "Total Capacity of all fuel tanks - in kilos!!!! (American planes must compensate), set this and the plane calculates tank max capbacity.  This is maximum.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The unit label is degrees. It pairs with the aft limit below, and the two together bound
        /// the trim range.
        /// </summary>
        public static DataRefElement AircraftVtolcontrolsAcfRotorTrimMaxFwd
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/vtolcontrols/acf_rotor_trim_max_fwd", Units = "Degrees", Description = "Maximum forward lat trim", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This gives the aft end of the rotor trim range. The forward element above gives the
        /// other end, and both use the "Degrees" label.
        /// </summary>
        public static DataRefElement AircraftVtolcontrolsAcfRotorTrimMaxAft
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/vtolcontrols/acf_rotor_trim_max_aft", Units = "Degrees", Description = "Maximum aft lat trim", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The unit label here is "Number" rather than "Boolean" or "Float", so consumers that
        /// switch on Units see a separate label for this entry.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfStabDelincToVne
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_stab_delinc_to_vne", Units = "Number", Description = "Does our stab deincidence to Vne?", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The unit label records "Float" only, so the description is the only hint of what the
        /// value means.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfVyse
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_vyse", Units = "Float", Description = "This is the rate of climb for One Engine Inoperative", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The description states meters, but Units says "Float", so code that reads units from the
        /// label alone will not find the length unit here.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfFlapArm
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_flap_arm", Units = "Float", Description = "This is the arm by which flaps deflect, in meters.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This is the aft CG limit on the z axis. It can be compared with the original z CG
        /// element above when checking the balance against that limit.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfCgZAft
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_cg_z_aft", Units = "Float", Description = "CG z of airliner's rearward cg limit", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The description gives a formula. For example, with this z at 2.0 and acf_len at 20.0,
        /// the back of the refueling system sits at 2.0 + 20.0 / 2 + 1.5 = 13.5.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfRefuelZ
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_refuel_z", Units = "Float", Description = "This is the z coordinate of the center of the boom of this plane, from the plane's origin.  The refueling system is toward the REAR from the boom, then coming forward into the aircraft. So to calculate how far the back of the refueling system should be placed, calculate this z coordinate, plus acf_len / 2, plus 1.5.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The description warns the value may not always be valid, so anything reading it should
        /// tolerate values that do not match the aircraft.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfPuffZ
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_puff_z", Units = "Float", Description = "This is a MAGICAL value used to position the landing smoke for all jets!  As such you can't rely on it to always be valid.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The path uses the uppercase segment acf_VLE, and DataRef strings are passed as written,
        /// so the casing must stay as it is.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfVle
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_VLE", Units = "Float", Description = "Velocity Landing Extended: The Max Velocity for Landing Gear Extended.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This element is requested under the path acf_a_sh_hi_rate with the default frequency.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfAShHiRate
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_a_sh_hi_rate", Units = "Float", Description = "Vertical S/P Hi Rate. Used by ILS", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The description defines the value as a deflection between flap settings 0 and 1 at zero
        /// airspeed. The unit label records only "Float".
        /// </summary>
        public static DataRefElement AircraftOverflowAcfElevflaps
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_elevflaps", Units = "Float", Description = "How much does elevator deflect between flap setting 0 and flap setting 1 at 0 airspeed?  This is used to cover for non-moving horizontal stabilizers.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The alpha value for stall warning comes from this path, and the unit label gives no
        /// angle unit.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfStallWarnAlpha
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_stall_warn_alpha", Units = "Float", Description = "alpha for stall warning. Originally it was the same as acf stall alpha", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This property, the Dx and Dz properties below, share the same description text, so a
        /// list built from descriptions shows three identical lines. Only the DataRef path names
        /// the component.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfMassShift
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_mass_shift", Units = "Float", Description = "This is set by the aircraft for X-17s that actually move their center of gravity.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The path here is the X component of AircraftOverflowAcfMassShift, so each property
        /// requests its own simulator value.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfMassShiftDx
        {
            // As with every property here, a new element is built on each read.
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_mass_shift_dx", Units = "Float", Description = "This is set by the aircraft for X-17s that actually move their center of gravity.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The path differs from the two properties above, so a subscription keyed by path
        /// sees all three as separate entries.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfMassShiftDz
        {
            // The getter follows the same pattern as the other properties.
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_mass_shift_dz", Units = "Float", Description = "This is set by the aircraft for X-17s that actually move their center of gravity.", Frequency = DefaultFrequency };
            }
        }

        public static DataRefElement AircraftOverflowAcfFeatheredPitch
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_feathered_pitch", Units = "Float", Description = "Pitch of props when feathered.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This element and the next one carry identical description text, so the DataRef path and
        /// the property name are what distinguish them.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfASmaxgHi
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_a_smaxg_hi", Units = "Float", Description = "s max G rate at max weight", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This element requests the path acf_a_sh_hi_rate with the "Float" unit label.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfASgHiRate
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_a_sh_hi_rate", Units = "Float", Description = "s max G rate at max weight", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The wing tilt pitch and roll elements share one description, so only the final path
        /// segment, ptch or roll, tells them apart.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfWingTiltPtch
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_wing_tilt_ptch", Units = "Float", Description = "pitch of AC determinting wing tilt", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This is the roll counterpart of the pitch element above, with the same unit label and
        /// frequency.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfWingTiltRoll
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_wing_tilt_roll", Units = "Float", Description = "pitch of AC determinting wing tilt", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The unit label records only the value type, so the pressure unit of this differential is
        /// not stated here.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfMaxPressDiff
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_max_press_diff", Units = "Float", Description = "Max press diff", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The property name uses Overflow, but the path sits under sim/aircraft/vtolcontrols.
        /// Grouping elements by path prefix puts this entry with the vtolcontrols entries.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfDiffCollWithPtch
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/vtolcontrols/acf_diff_coll_with_ptch", Units = "Float", Description = "Collective controls the differential AoA of the rotors, useful for slowered VTOLs", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The path is under sim/aircraft/vtolcontrols. The description treats the value as a flag
        /// set to 1, although the unit label is "Float".
        /// </summary>
        public static DataRefElement AircraftOverflowAcfFlapPtch
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/vtolcontrols/acf_flap_ptch", Units = "Float", Description = "If 1, we support enough pitch controls to be VTOL ship effected by flaps", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This is another vtolcontrols path reached through an Overflow-named property, and it has
        /// the "Float" unit label.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfDiffCyclWithHdngLat
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/vtolcontrols/acf_diff_cycl_with_hdng_lat", Units = "Float", Description = "Cyclic in forward flight creates differential collective", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The path ends in at_90, and the at_00 element further down covers the other end of the
        /// tilt.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfPhaseTvectOutAt90
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/vtolcontrols/acf_phase_tvect_out_at_90", Units = "Float", Description = "probably obsolete, phase to use for tilt rotor calcs", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The description gives a percentage of the commanded pressure, stored under the "Float"
        /// label.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfBrakeCo
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_brake_co", Units = "Float", Description = "crack open pressure as % of commanded", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The path begins with sim/cockpit rather than sim/aircraft. Matching elements by the
        /// sim/aircraft prefix will not include this one.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfDriveByWire
        {
            get
            {
                return new DataRefElement { DataRef = "sim/cockpit/overflow/acf_drive_by_wire", Units = "Float", Description = "if 1, drive entirly with a motor, the direct mechanical control wheel position is simulated.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The description treats 1 as the glossy case. Units is "Float", so the flag arrives as a
        /// number.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfIsGlossy
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_is_glossy", Units = "Float", Description = "This is set to 1 for aircraft that should reflect the world like a polished piece of metal if viewed in the darkness or at night.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The unit label is "Count", which is used by this entry only. The value is the number of
        /// tanks counted in the CG calculation, not the tank capacity.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfNumTanks
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_num_tanks", Units = "Count", Description = "the number of tanks to use in calculation of center of gravity", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This is a flag-like value kept under the "Float" label, and the refuel z position above
        /// goes with it.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfHasRefuel
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_has_refuel", Units = "Float", Description = "has refueling system", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The description frames this as a yes or no question, and the answer is delivered under
        /// the "Float" unit label.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfJettIsSlung
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_jett_is_slung", Units = "Float", Description = "is jettison underneath? (at bottom of acf)", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This is the at_00 counterpart of the at_90 phase element above, also under vtolcontrols.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfPhaseTvectOutAt00
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/vtolcontrols/acf_phase_tvect_out_at_00", Units = "Float", Description = "phase to use for tilt rotor calcs", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// Unlike most flag-like entries here, this one is labelled "Boolean".
        /// </summary>
        public static DataRefElement AircraftOverflowAcfAutoTrimEQ
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_auto_trim_EQ", Units = "Boolean", Description = "Auto Trim EQ", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The value is read under the path acf_has_DCFd, whose uppercase letters are part of the
        /// string.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfHasDCFd
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_has_DCFd", Units = "Float", Description = "DCF damper", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This is one of several EQ-suffixed entries. Each keeps the uppercase EQ in its path.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfFlapsWithGearEQ
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_flaps_with_gear_EQ", Units = "Float", Description = "Flaps With Gear EQ", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The flag for reversers deploying on touchdown is delivered under the "Float" label.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfRevOnTouchdown
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_rev_on_touchdown", Units = "Float", Description = "Reverers deploy on Touchdown", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The path string is used exactly as written.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfFlapsWithVecEQ
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_flaps_with_vtolcontrols/acf_EQ", Units = "Float", Description = "Flaps With VTOL EQ", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This is an EQ-suffixed entry with the "Float" label, read at the default frequency.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfWarn2EQ
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_warn_2_EQ", Units = "Float", Description = "Critical Alert", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The count can exceed the engine count. For example, two engines could report four thrust
        /// points to model per-point efficiency, although Units says "Float".
        /// </summary>
        public static DataRefElement AircraftOverflowAcfNumThrustpoints
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_num_thrustpoints", Units = "Float", Description = "This is the number of points of thrust emitted by the engines, mostly used for efficiency calcs.  This can be higher than the # of engines to model differential efficiencies between engines.", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This steering constant for the nose wheel is kept under the "Float" label with no
        /// physical unit.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfNosewheelK
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_nosewheel_K", Units = "Float", Description = "Constant on front wheel for steering angle", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The path sits under vtolcontrols and ends in vectarm_y, so this is the arm along the y
        /// axis for thrust vectoring.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfVectarmY
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/vtolcontrols/acf_vectarm_y", Units = "Float", Description = "The arm for vectoring the engine, earlier flight model code will use the linear position, not the arm, this is probably a bug....", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The value works as a flag for hiding the prop at 90 degrees vectoring, under a
        /// vtolcontrols path.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfHidePropAt90Vect
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/vtolcontrols/acf_hide_prop_at_90_vect", Units = "Float", Description = "This hides the prop at 90 degree vectored thrust", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// This element and the next one share a description, but this one is labelled "Float" and
        /// the next "Boolean". Only the Units and path differ.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfHasFuelAll
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_has_fuel_all", Units = "Float", Description = "Fuel Indicator (exposes difference between models and real)", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// Paired with the element above, this one carries the "Boolean" label for the "any" case.
        /// </summary>
        public static DataRefElement AircraftOverflowAcfHasFuelAny
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_has_fuel_any", Units = "Boolean", Description = "Fuel Indicator (exposes difference between models and real)", Frequency = DefaultFrequency };
            }
        }

        /// <summary>
        /// The path uses the uppercase segment acf_has_HSI, and the element follows the same build
        /// pattern as every other property here.
        /// </summary>
        public static DataRefElement AircraftOverflowHasHsi
        {
            get
            {
                return new DataRefElement { DataRef = "sim/aircraft/overflow/acf_has_HSI", Units = "Float", Description = "Float", Frequency = DefaultFrequency };
            }
        }
    }
}
