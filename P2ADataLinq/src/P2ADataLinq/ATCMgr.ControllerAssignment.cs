/*
 * Chooses which air traffic controller the user's aircraft is assigned to, then exposes that
 * choice as frequency values, text and spoken phrases. AssignController is the core: it returns
 * false early when the current controller already matches the requested role and airport, and
 * otherwise picks one controller from the airport's list for that role. With several candidates it
 * prefers one whose frequency no other nearby controller shares. The Assign*Controller wrappers
 * and the CTAF fallback chain all route through it, and every later read goes through the shared
 * static AssignedController. GetStandardControllerType maps combined or variant controller types
 * onto one base role, using the aircraft's ground state and the GPS flight plan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class ATCMgr : NotifyPropertyChangedBase
    {
        #region Controller Assignment
        /// <summary>
        /// Sets AssignedController for the requested role at the given airport and returns true
        /// only when a controller was written. A true result does not guarantee a different
        /// controller: a single listed controller is written again when the current one failed the
        /// frequency check. False means either that no controller exists for the role, or that the
        /// current assignment was kept.
        /// </summary>
        public static bool AssignController(P2AEnums.ATCCtlrType CtlrType, Airport Apt)
        {
            // Center is handled before the airport is checked, so Apt is neither tested nor used
            // for this role.
            if (CtlrType == P2AEnums.ATCCtlrType.Center)
                return SetATCCenter();

            if (Apt == null)
                return false;

            var comsType = DataMgr.userAcft.acftProfile.ComsType;
            // Keeps the current controller only when three things hold: its frequency suits the
            // aircraft's comms profile, its type equals the request exactly, and its airport
            // equals Apt. A combined type such as Clr_Gnd therefore never satisfies a Ground
            // request here, and a controller with no airport never blocks a reassignment.
            if (AssignedController != null && FreqValidForAcftProfile(AssignedController, comsType))
            {
                if (AssignedController._Type == CtlrType)
                {
                    if (AssignedController.Airport != null)
                    {
                        if (AssignedController.Airport.Equals(Apt))
                            return false;
                    }
                }
            }

            // Each case reads a different controller list on the airport. Where several candidates
            // exist, DataMgr.GetNearbyControllers is called with the candidate's frequency, its
            // position and 50 to look for other controllers on the same frequency nearby.
            switch (CtlrType)
            {
                case P2AEnums.ATCCtlrType.ClearanceDelivery:
                    // Clearance delivery has no tie-break, so the first listed controller is
                    // always taken.
                    if (Apt.ClearanceDeliveryControllers.Count > 0)
                    {
                        AssignedController = Apt.ClearanceDeliveryControllers[0];
                        return true;
                    }
                    return false;
                case P2AEnums.ATCCtlrType.Ground:
                    if (Apt.GroundControllers.Count == 1)
                    {
                        AssignedController = Apt.GroundControllers[0];
                        return true;
                    }
                    else if (Apt.GroundControllers.Count > 1)
                    {
                        // With several ground controllers, a new pick is made only when nothing is
                        // assigned, or when the current controller is not ground-equivalent or
                        // belongs to another ICAO code. Otherwise the case returns false and the
                        // current controller stays.
                        if (AssignedController == null ||
                            !AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Ground) || AssignedController.Airport.IcaoCode != Apt.IcaoCode)
                        {
                            ATCController PrimaryGroundController = null;
                            // Combined clearance-and-ground positions are left out of the
                            // uniqueness search when a plain ground controller exists. When every
                            // entry is Clr_Gnd, the full list is searched instead.
                            var CheckGrounders = Apt.GroundControllers.Where(c => c._Type != ATCCtlrType.Clr_Gnd).ToList();
                            if (CheckGrounders.Count == 0)
                                CheckGrounders = Apt.GroundControllers;
                            foreach (var gndCtlr in CheckGrounders)
                            {
                                // Unlike the other cases, the candidate is not removed from the
                                // result. A count of exactly one whose Id matches therefore means
                                // that no other controller within range shares this frequency.
                                var ctrsInRange = DataMgr.GetNearbyControllers((double) gndCtlr.Frequency, gndCtlr.Position, 50);
                                if (ctrsInRange.Count() == 1)
                                {
                                    if (ctrsInRange[0].Id == gndCtlr.Id)
                                    {
                                        AssignedController = gndCtlr;
                                        return true;
                                    }
                                }
                            }

                            // The preferred non-Clr_Gnd controller is looked up only when
                            // something was already assigned. With nothing assigned, the fallback
                            // is the first listed ground controller even if it is Clr_Gnd.
                            if (AssignedController != null)
                            {
                                PrimaryGroundController = Apt.GroundControllers.Where(c => c._Type != ATCCtlrType.Clr_Gnd).FirstOrDefault();
                            }

                            if (PrimaryGroundController == null)
                            {
                                AssignedController = Apt.GroundControllers[0];
                            }
                            else
                            {
                                AssignedController = PrimaryGroundController;
                            }

                            return true;
                        }
                    }
                    // Reached when there are no ground controllers, or when the current one is
                    // already an equivalent ground controller at this airport.
                    return false;
                case P2AEnums.ATCCtlrType.Tower:
                // Info_Twr requests share the tower list and its selection rules.
                case ATCCtlrType.Info_Twr:
                    if (Apt.TowerControllers.Count == 1)
                    {
                        AssignedController = Apt.TowerControllers[0];
                        return true;
                    }
                    if (Apt.TowerControllers.Count > 1)
                    {
                        if (AssignedController == null ||
                            (!AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Tower) || AssignedController.Airport.IcaoCode != Apt.IcaoCode))
                        {
                            ATCController primaryTower = null;
                            // A controller whose type is exactly Tower wins straight away.
                            // Combined types such as Gnd_Twr only go through the
                            // frequency-uniqueness search when no plain Tower exists.
                            var primaryCtlr = Apt.TowerControllers.Where(c => c._Type == ATCCtlrType.Tower).FirstOrDefault();

                            if(primaryCtlr != null)
                            {
                                AssignedController = primaryCtlr;
                                return true;
                            }

                            foreach (var twrCtlr in Apt.TowerControllers)
                            {
                                var ctrsInRange = DataMgr.GetNearbyControllers((double) twrCtlr.Frequency, twrCtlr.Position, 50);
                                // The candidate is removed from its own search result, so an empty
                                // list means nothing else within range uses its frequency.
                                ctrsInRange.Remove(twrCtlr);
                                if (ctrsInRange.Count == 0)
                                {
                                    AssignedController = twrCtlr;
                                    return true;
                                }
                            }

                            // This point is reached only when no entry has type Tower, so the same
                            // Tower filter finds nothing and the choice falls to the first listed
                            // tower controller.
                            if(AssignedController != null)
                            {
                                primaryTower = Apt.TowerControllers.Where(c => c._Type == ATCCtlrType.Tower).FirstOrDefault();
                            }

                            if(primaryTower == null)
                            {
                                AssignedController = Apt.TowerControllers[0];
                            }
                            else
                            {
                                AssignedController = primaryTower;
                            }

                            return true;
                        }
                    }
                    return false;
                case P2AEnums.ATCCtlrType.Departure:
                    if (Apt.DepartureControllers.Count == 1)
                    {
                        AssignedController = Apt.DepartureControllers[0];
                        return true;
                    }
                    else if (Apt.DepartureControllers.Count > 1)
                    {
                        // The guard matches the ground case. When it fails with several departure
                        // controllers, control skips this block and drops to the radar director
                        // and radar controller checks below instead of returning.
                        if (AssignedController == null ||
                            (!AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Departure) || AssignedController.Airport.IcaoCode != Apt.IcaoCode))
                        {
                            ATCController primaryDepCtlr = null;

                            // The overlying center is found from the user aircraft's position, not
                            // from the airport's. When there is none, the frequency search is
                            // skipped and only the list fallback applies.
                            var centerCtlr = DataMgr.GetCenterController(DataMgr.userAcft.Position);
                            if (centerCtlr != null)
                            {
                                // Get departure controllers and preferentially choose those whose
                                // frequency is not the same at the overlying center as controlled aircraft in this case are often handed
                                // off to approach controllers for RNAV handoffs or expedited instructions
                                foreach (var depCtlr in Apt.DepartureControllers)
                                {
                                    var ctrsInRange = DataMgr.GetNearbyControllers((double) depCtlr.Frequency, depCtlr.Position, 50);
                                    ctrsInRange.Remove(depCtlr);

                                    // A candidate qualifies when no other controller shares its
                                    // frequency nearby, or when every one that does is a single
                                    // (non-group) radar approach or departure position. It must
                                    // also not use the center's frequency.
                                    if (ctrsInRange.Count == 0 ||
                                        ctrsInRange.All(c => c.IsGroup == false && (c._Type == ATCCtlrType.Radar_App || c._Type == ATCCtlrType.Departure)))
                                    {
                                        if (centerCtlr.Freq != depCtlr.Frequency)
                                        {
                                            AssignedController = depCtlr;
                                            return true;
                                        }
                                    }
                                }
                            }

                            // primaryDepCtlr is never set in this block, so this branch always
                            // runs. Index 1 is reachable because this block needs at least two
                            // departure controllers; for example, if the first shares the center's
                            // frequency, the second is taken.
                            if (primaryDepCtlr == null)
                            {
                                AssignedController = Apt.DepartureControllers[0];
                                if (centerCtlr != null)
                                {
                                    if (AssignedController.Frequency == centerCtlr.Freq)
                                    {
                                        AssignedController = Apt.DepartureControllers[1];
                                    }
                                }
                            }
                            else
                            {
                                AssignedController = primaryDepCtlr;
                            }

                            return true;
                        }
                    }

                    // Radar directors serve as departure controllers when the airport lists no
                    // departure controllers, or when several exist and the current one was kept by
                    // the guard above.
                    if (Apt.RadarDirectors.Count == 1)
                    {
                        AssignedController = Apt.RadarDirectors[0];
                        return true;
                    }
                    else if (Apt.RadarDirectors.Count > 1)
                    {
                        ATCController primaryDepCtlr = null;
                        // Only an exact frequency match counts for radar directors: any other
                        // nearby controller on the same frequency disqualifies the candidate,
                        // whatever its type.
                        foreach (var radarDirector in Apt.RadarDirectors)
                        {
                            var ctrsInRange = DataMgr.GetNearbyControllers((double) radarDirector.Frequency, radarDirector.Position, 50);
                            ctrsInRange.Remove(radarDirector);
                            if (ctrsInRange.Count == 0)
                            {
                                AssignedController = radarDirector;
                                return true;
                            }
                        }

                        // When something was already assigned, the first Radar_App entry is
                        // preferred. When nothing was, the first listed radar director is used.
                        if (AssignedController != null)
                        {
                            primaryDepCtlr = Apt.RadarDirectors.Where(c => c._Type == ATCCtlrType.Radar_App).FirstOrDefault();
                        }

                        if (primaryDepCtlr == null)
                        {
                            AssignedController = Apt.RadarDirectors[0];
                        }
                        else
                        {
                            AssignedController = primaryDepCtlr;
                        }

                        return true;
                    }
                    else if (Apt.RadarControllers.Count == 1)
                    {
                        // Radar controllers are the last departure fallback, tried only when the
                        // airport lists no radar directors, and they use the same selection as
                        // radar directors.
                        AssignedController = Apt.RadarControllers[0];
                        return true;
                    }
                    else if (Apt.RadarControllers.Count > 1)
                    {
                        ATCController primaryDepCtlr = null;
                        foreach (var radarCtlr in Apt.RadarControllers)
                        {
                            var ctrsInRange = DataMgr.GetNearbyControllers((double) radarCtlr.Frequency, radarCtlr.Position, 50);
                            ctrsInRange.Remove(radarCtlr);
                            if (ctrsInRange.Count == 0)
                            {
                                AssignedController = radarCtlr;
                                return true;
                            }
                        }

                        if (AssignedController != null)
                        {
                            primaryDepCtlr = Apt.RadarControllers.Where(c => c._Type == ATCCtlrType.Radar_App).FirstOrDefault();
                        }

                        if (primaryDepCtlr == null)
                        {
                            AssignedController = Apt.RadarControllers[0];
                        }
                        else
                        {
                            AssignedController = primaryDepCtlr;
                        }
                        return true;
                    }
                    // False when no departure, radar director or radar controller applies, and
                    // also when several departure controllers exist, the current one was kept, and
                    // neither radar list has entries.
                    return false;
                // Unlike the ground, tower and departure cases, approach has no equivalent-type
                // guard. With several approach controllers, a fresh pick is made on every call
                // that passes the top-level check.
                case P2AEnums.ATCCtlrType.Approach:
                    if (Apt.ApproachControllers.Count == 1)
                    {
                        AssignedController = Apt.ApproachControllers[0];
                        return true;
                    }
                    if (Apt.ApproachControllers.Count > 1)
                    {
                        ATCController NextCtlr = null;
                        foreach (var apprCtlr in Apt.ApproachControllers)
                        {
                            var ctrsInRange = DataMgr.GetNearbyControllers((double) apprCtlr.Frequency, apprCtlr.Position, 50);
                            ctrsInRange.Remove(apprCtlr);
                            // Uses the same sharing rule as departure, but there is no
                            // center-frequency test, so the first qualifying approach controller
                            // in list order wins.
                            if (ctrsInRange.Count == 0 
                                || ctrsInRange.All(c => c.IsGroup == false && (c._Type == ATCCtlrType.Radar_App || c._Type == ATCCtlrType.Departure)))
                            {
                                AssignedController = apprCtlr;
                                return true;
                            }
                        }

                        if (AssignedController != null)
                        {
                            // With nothing assigned beforehand, the result is the first listed
                            // approach controller. Otherwise it is the first entry whose type is
                            // exactly Approach, and the first listed one only when there is no
                            // such entry.
                            NextCtlr = Apt.ApproachControllers.Where(c => c._Type == ATCCtlrType.Approach).FirstOrDefault();
                        }
                        if (NextCtlr == null)
                        {
                            AssignedController = Apt.ApproachControllers[0];
                        }
                        else
                        {
                            AssignedController = NextCtlr;
                        }
                        return true;
                    }
                    else if (Apt.RadarDirectors.Count == 1)
                    {
                        // Radar directors, then radar controllers, are consulted only when the
                        // airport lists no approach controllers. They follow the same
                        // exact-uniqueness rule and Radar_App preference as in the departure case.
                        AssignedController = Apt.RadarDirectors[0];
                        return true;
                    }
                    else if (Apt.RadarDirectors.Count > 1)
                    {
                        ATCController NextCtlr = null;
                        foreach (var apprCtlr in Apt.RadarDirectors)
                        {
                            var ctrsInRange = DataMgr.GetNearbyControllers((double) apprCtlr.Frequency, apprCtlr.Position, 50);
                            ctrsInRange.Remove(apprCtlr);
                            if (ctrsInRange.Count == 0)
                            {
                                AssignedController = apprCtlr;
                                return true;
                            }
                        }

                        if (AssignedController != null)
                        {
                            NextCtlr = Apt.RadarDirectors.Where(c => c._Type == ATCCtlrType.Radar_App).FirstOrDefault();
                        }
                        if(NextCtlr == null)
                        {
                            AssignedController = Apt.RadarDirectors[0];
                        }
                        else
                        {
                            AssignedController = NextCtlr;
                        }
                        return true;
                    }
                    else if (Apt.RadarControllers.Count == 1)
                    {
                        AssignedController = Apt.RadarControllers[0];
                        return true;
                    }
                    else if (Apt.RadarControllers.Count > 1)
                    {
                        ATCController NextCtlr = null;
                        foreach (var apprCtlr in Apt.RadarControllers)
                        {
                            var ctrsInRange = DataMgr.GetNearbyControllers((double) apprCtlr.Frequency, apprCtlr.Position, 50);
                            ctrsInRange.Remove(apprCtlr);
                            if (ctrsInRange.Count == 0)
                            {
                                AssignedController = apprCtlr;
                                return true;
                            }
                        }

                        if (AssignedController != null)
                        {
                            NextCtlr = Apt.RadarControllers.Where(c => c._Type == ATCCtlrType.Radar_App).FirstOrDefault();
                        }
                        if (NextCtlr == null)
                        {
                            AssignedController = Apt.RadarControllers[0];
                        }
                        else
                        {
                            AssignedController = NextCtlr;
                        }
                        return true;
                    }
                    return false;
                case P2AEnums.ATCCtlrType.CTAF:
                    // CTAF, flight service, UNICOM, MULTICOM and ATIS have no tie-break and take
                    // the first listed controller.
                    if (Apt.CTAFControllers.Count > 0)
                    {
                        AssignedController = Apt.CTAFControllers[0];
                        return true;
                    }
                    return false;
                case P2AEnums.ATCCtlrType.FSS:
                // An Info_FIS request is served from the FSS controller list.
                case ATCCtlrType.Info_FIS:
                    if (Apt.FSSControllers.Count > 0)
                    {
                        AssignedController = Apt.FSSControllers[0];
                        return true;
                    }
                    return false;
                case P2AEnums.ATCCtlrType.UNICOM:
                    if (Apt.UnicomControllers.Count > 0)
                    {
                        AssignedController = Apt.UnicomControllers[0];
                        return true;
                    }
                    return false;
                case P2AEnums.ATCCtlrType.MULTICOM:
                    if (Apt.MulticomControllers.Count > 0)
                    {
                        AssignedController = Apt.MulticomControllers[0];
                        return true;
                    }
                    return false;
                case P2AEnums.ATCCtlrType.ATIS:
                    if (Apt.ATISControllers.Count > 0)
                    {
                        AssignedController = Apt.ATISControllers[0];
                        return true;
                    }
                    return false;
                // Covers every other type, including combined types such as Clr_Gnd and App_Dep,
                // which cannot be requested directly.
                default:
                    return false;
            }
        }


        /// <summary>
        /// The null check runs before the call, so a null airport returns false even though
        /// AssignController selects a center without using the airport.
        /// </summary>
        public static bool AssignCenterController(Airport Apt)
        {
            if (Apt == null)
                return false;

            return AssignController(P2AEnums.ATCCtlrType.Center, Apt);
        }
        public static bool AssignClearanceDeliveryController(Airport Apt)
        {
            if (Apt == null)
                return false;

            return AssignController(P2AEnums.ATCCtlrType.ClearanceDelivery, Apt);
        }
        public static bool AssignGroundController(Airport Apt)
        {
            if (Apt == null)
                return false;

            return AssignController(P2AEnums.ATCCtlrType.Ground, Apt);
        }

        public static bool AssignCTAFController(Airport Apt)
        {
            if (Apt == null)
                return false;

            // The fallback order is CTAF, then UNICOM, then flight service, then MULTICOM; the
            // first role with any controller at the airport wins. A step that returns false
            // although its role has controllers here found that role already assigned, so the
            // current controller is kept and no later role replaces it.
            if (AssignController(P2AEnums.ATCCtlrType.CTAF, Apt))
                return true;
            if (Apt.CTAFControllers.Count > 0)
                return false;
            if (AssignController(P2AEnums.ATCCtlrType.UNICOM, Apt))
                return true;
            if (Apt.UnicomControllers.Count > 0)
                return false;
            // Unlike the two steps above, a false result here is not checked against the FSS list,
            // so MULTICOM is always tried next. Its result is returned even when a flight service
            // controller was kept.
            if (AssignController(P2AEnums.ATCCtlrType.Info_FIS, Apt))
                return true;

            return AssignController(P2AEnums.ATCCtlrType.MULTICOM, Apt);
        }

        public static bool AssignTowerController(Airport Apt)
        {
            if (Apt == null)
                return false;

            return AssignController(P2AEnums.ATCCtlrType.Tower, Apt);
        }
        public static bool AssignApproachController(Airport Apt)
        {
            if (Apt == null)
                return false;

            return AssignController(P2AEnums.ATCCtlrType.Approach, Apt);
        }
        public static bool AssignDepartureController(Airport Apt)
        {
            if (Apt == null)
                return false;

            return AssignController(P2AEnums.ATCCtlrType.Departure, Apt);
        }
        #endregion


        #region Assigned Frequency
        /// <summary>
        /// The assigned frequency is passed through FreqHelper.ValidGA25kHzFreq, rounded to three
        /// decimals and scaled by 1000. For example, 118.525 becomes about 118525 before the int
        /// cast, which truncates rather than rounds. Returns 0 when no controller is assigned.
        /// </summary>
        public static int AssignedFreqInt
        {
            get
            {
                if (AssignedController != null)
                    return (int) ((Math.Round(FreqHelper.ValidGA25kHzFreq((double) AssignedController.Frequency), 3)) * 1000);
                else
                    return 0;
            }
        }

        /// <summary>
        /// Applies the same helper as AssignedFreqInt but keeps the double without rounding or
        /// scaling, so the two can be compared only after that conversion. Returns 0 when no
        /// controller is assigned.
        /// </summary>
        public static double AssignedFreq
        {
            get
            {
                if (AssignedController != null)
                    return FreqHelper.ValidGA25kHzFreq((double) AssignedController.Frequency);
                else
                    return 0;
            }
        }

        /// <summary>
        /// Returns the controller's raw Frequency cast to float, skipping the helper that the two
        /// properties above use.
        /// </summary>
        public static float AssignedFrequency
        {
            get
            {
                if (AssignedController != null)
                    return (float) AssignedController.Frequency;

                else
                    return 0f;
            }
        }

        /// <summary>
        /// Gives the controller's own FrequencyStr text unchanged, or an empty string when nothing
        /// is assigned.
        /// </summary>
        public static string AssignedFreqStr
        {
            get
            {
                if (AssignedController != null)
                    return AssignedController.FrequencyStr;
                else
                    return "";
            }
        }
        #endregion


        #region Spoken Values
        /// <summary>
        /// Builds the phonetic text from the controller's Frequency member. SpokenAssignedFreq
        /// below reads the separate Freq member instead.
        /// </summary>
        public static string SpokenAssignedFrequency
        {
            get
            {
                if (AssignedController != null)
                    return SpeechGenerator.GenerateFrequecyPhonetic((double) AssignedController.Frequency);
                else
                    return "";
            }
        }

        /// <summary>
        /// Reads Freq, the same member that the departure case compares with the center
        /// controller's frequency.
        /// </summary>
        public static string SpokenAssignedFreq
        {
            get
            {
                if (AssignedController != null)
                    return SpeechGenerator.GenerateFrequecyPhonetic(AssignedController.Freq);
                else
                    return "";
            }
        }

        /// <summary>
        /// Falls back to an empty string, so callers that join phrases get no text rather than a
        /// null.
        /// </summary>
        public static string SpokenAssignedController
        {
            get
            {
                if (AssignedController != null)
                    return AssignedController.SpokenName;

                else
                    return "";
            }
        }

        #endregion


        #region Position Reference Values

        /// <summary>
        /// Plain static storage with no change notification, despite the class's
        /// NotifyPropertyChangedBase base type.
        /// </summary>
        public static GeoPoint PositionWhenAssignedLastATCCenter
        {
            get
            {
                return _PositionWhenAssignedLastATCCenter;
            }
            set
            {
                _PositionWhenAssignedLastATCCenter = value;
            }
        }

        /// <summary>
        /// Also plain static storage with no change notification; assigning null is accepted as is.
        /// </summary>
        public static GeoPoint LastContactPosition
        {
            get
            {
                return _LastContactPosition;
            }
            set
            {
                _LastContactPosition = value;
            }
        }
        #endregion

        /// <summary>
        /// Collapses variant and combined controller types onto one base role. For example, Clr_Gnd
        /// maps to Ground, Twr_Uni maps to Tower, and UNICOM and MULTICOM both map to CTAF. Types
        /// that are not listed map to None.
        /// </summary>
        public static P2ADataLinq.P2AEnums.ATCCtlrType GetStandardControllerType(ATCController ctlr)
        {
            switch (ctlr._Type)
            {
                case ATCCtlrType.ClearanceDelivery:
                case P2AEnums.ATCCtlrType.Clr_PreTaxi:
                case P2AEnums.ATCCtlrType.Remote_ClrDel:
                    return P2AEnums.ATCCtlrType.ClearanceDelivery;
                case P2AEnums.ATCCtlrType.Ground:
                case P2AEnums.ATCCtlrType.Clr_Gnd:
                    return P2AEnums.ATCCtlrType.Ground;
                case P2AEnums.ATCCtlrType.Tower:
                case P2AEnums.ATCCtlrType.Clr_Gnd_Twr:
                case P2AEnums.ATCCtlrType.Gnd_Twr:
                case P2AEnums.ATCCtlrType.Twr_Uni:
                case P2AEnums.ATCCtlrType.Clr_Twr:
                case P2AEnums.ATCCtlrType.Info_Twr:
                    return P2AEnums.ATCCtlrType.Tower;
                case P2AEnums.ATCCtlrType.Information:
                case P2AEnums.ATCCtlrType.Info_FIS:
                    return P2AEnums.ATCCtlrType.Information;
                case P2AEnums.ATCCtlrType.Approach:
                    return P2AEnums.ATCCtlrType.Approach;
                case P2AEnums.ATCCtlrType.Twr_Apr:
                    // Combined tower-approach and tower-departure positions count as Tower only
                    // while the user aircraft is on the ground. With no user aircraft they count
                    // as the airborne role.
                    if (DataMgr.userAcft != null)
                    {
                        if (DataMgr.userAcft.OnGround)
                            return P2AEnums.ATCCtlrType.Tower;
                    }
                    return P2AEnums.ATCCtlrType.Approach;
                case P2AEnums.ATCCtlrType.Twr_Dep:
                    if (DataMgr.userAcft != null)
                    {
                        if (DataMgr.userAcft.OnGround)
                            return P2AEnums.ATCCtlrType.Tower;
                    }
                    return P2AEnums.ATCCtlrType.Departure;
                case P2AEnums.ATCCtlrType.Departure:
                    return P2AEnums.ATCCtlrType.Departure;
                case P2AEnums.ATCCtlrType.RadarDirector:
                case P2AEnums.ATCCtlrType.RadarControl:
                    // With a GPS flight plan, a radar position at the plan's departure airport
                    // counts as Departure and one at any other airport counts as Approach. The
                    // controller's Airport is read here, so it must be set.
                    if (DataMgr.GPSFltPlan != null)
                    {
                        if (ctlr.Airport.IcaoCode == DataMgr.GPSFltPlan.DepartureAirportICAO)
                            return P2AEnums.ATCCtlrType.Departure;
                        else
                            return P2AEnums.ATCCtlrType.Approach;
                    }
                    // Without a flight plan the role cannot be decided, so the combined App_Dep
                    // type is returned.
                    return P2AEnums.ATCCtlrType.App_Dep;
                case P2AEnums.ATCCtlrType.Center:
                    return P2AEnums.ATCCtlrType.Center;
                case P2AEnums.ATCCtlrType.MULTICOM:
                case P2AEnums.ATCCtlrType.UNICOM:
                case P2AEnums.ATCCtlrType.CTAF:
                    return P2AEnums.ATCCtlrType.CTAF;
                case P2AEnums.ATCCtlrType.FSS:
                    return P2AEnums.ATCCtlrType.FSS;
                case P2AEnums.ATCCtlrType.ATIS:
                case P2AEnums.ATCCtlrType.AWOS:
                case P2AEnums.ATCCtlrType.ASOS:
                    return P2AEnums.ATCCtlrType.ATIS;
                default:
                    return P2AEnums.ATCCtlrType.None;
            }
        }

        /// <summary>
        /// Concatenates the equivalent types of each input type in input order. Duplicates are
        /// kept, and an empty input gives an empty list.
        /// </summary>
        public static List<P2AEnums.ATCCtlrType> GetMultipleControllerEquivalentTypes(IEnumerable<P2AEnums.ATCCtlrType> CtlrTypes)
        {
            var equivalentTypes = new List<P2AEnums.ATCCtlrType>();

            foreach (var t in CtlrTypes)
            {
                equivalentTypes.AddRange(GetControllerEquivalentTypes(t));
            }
            return equivalentTypes;
        }
    }
}
