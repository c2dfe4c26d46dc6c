/*
 * Handles the transponder ident part of controller speech exchanges and works out which airport,
 * runway, approach type and controller a pilot's spoken request refers to. CheckIdent decides at
 * random whether to arm an ident request, recording it in _squawkSetForIdent and an "XPDRIdent"
 * condition flag. RespondToSquawkCodeOrIdent later consumes that flag, appends SQUAWK IDENT to the
 * exchange and adds "XPDRIdentDone". FindAirport walks a chain of fallbacks from the current
 * Airport down to the nearer end of a flight plan. RunwayForAirportFromSpeechResult and
 * RespondToQDM build on FindAirport, the latter to hand the pilot to a requested controller or
 * append a query back to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;
using System.Speech.Synthesis;

namespace P2ADataLinq {
    public partial class Controller : NotifyPropertyChangedBase {

        /// <summary>
        /// Returns true only when every nested guard passes: no ident pending, ident enabled in
        /// settings, a controller that is not ATIS-equivalent, the aircraft squawking the assigned
        /// code, that code not being the VFR code, the 5 percent roll succeeding and no ident
        /// already in progress. On success it arms the pending state and flag. Every other path
        /// falls through to the reset at the bottom, so a pending ident from one call is cancelled
        /// by the next call that does not re-arm it.
        /// </summary>
        internal bool CheckIdent() {
            if (_squawkSetForIdent == 0) {
                if (AppSettings.EnableXPDRIdent) {
                    if (!ATC.IsEquivalentType(ATCCtlrType.ATIS)) {
                        if (ATCMgr.AssignedSquawkCode == DataMgr.userAcft.SquawkCode &&
                                ATCMgr.AssignedSquawkCode != ATCMgr.VFRSquawkCode) {
                            if (Helper.RandomChoice(5)) {//randomly 5 percent of the time
                                if (!_identingXPDR) {
                                    _identingXPDR = true;
                                    _squawkSetForIdent = 1;
                                    DataMgr.FltStateMgr.ConditionFlags.Add("XPDRIdent");
                                    return true;
                                }
                            }
                            // Reached when the roll fails or an ident was already running;
                            // clearing _identingXPDR here lets a later successful roll arm a new
                            // ident.
                            _identingXPDR = false;
                        }
                    }
                }
            }
            // RemoveAll clears every copy of the flag, which matters because both this file's Add
            // calls can append it again without checking for an existing entry.
            _squawkSetForIdent = 0;
            int removed = DataMgr.FltStateMgr.ConditionFlags.RemoveAll(s => s == "XPDRIdent");
            return false;
        }

        /// <summary>
        /// Forces the "XPDRIdent" flag before responding, so the ident request does not depend on
        /// CheckIdent's random roll; RespondToSquawkCodeOrIdent still adds the phrase only when the
        /// squawk and setting guards hold. The flag added here stays in the list until CheckIdent
        /// removes it.
        /// </summary>
        public bool CallCheckIdent() {
            // If no response at all, then request an ident or a code
            SpeechExchange se = new SpeechExchange(ATC, SpeechExchangeType.InitialContact, CallSignMgr.CallSign, "", "", true);
            DataMgr.FltStateMgr.ConditionFlags.Add("XPDRIdent");
            bool ret = RespondToSquawkCodeOrIdent(ref se);

            // When the phrase built so far does not validate as a call sign but holds more than
            // two characters, the pilot is asked to read it back through ContactReadbackRequest.
            if (!CallSignMgr.CallSignIsValid(se.InitialPhrase.Trim())) { //there is no call sign
                if (se.InitialPhrase.Length > 2) { //lets do a readback
                    ContactReadbackRequest(ref se, true);
                }
            }
            return ret;
        }

        /// <summary>
        /// Applies the same controller, squawk and setting guards as CheckIdent, minus the random
        /// roll, and also requires the "XPDRIdent" flag. On success it clears the pending counter,
        /// appends SQUAWK IDENT to all four phrase fields and attaches an ATC info entry built from
        /// the assigned code plus "-IF", e.g. code 4521 gives "4521-IF". The "XPDRIdent" flag
        /// itself is left in place; only "XPDRIdentDone" is added.
        /// </summary>
        private bool RespondToSquawkCodeOrIdent(ref SpeechExchange se) {
            if (!ATC.IsEquivalentType(ATCCtlrType.ATIS)) {
                if (ATCMgr.AssignedSquawkCode == DataMgr.userAcft.SquawkCode) {
                    if (ATCMgr.AssignedSquawkCode != ATCMgr.VFRSquawkCode) {
                        if (AppSettings.EnableXPDRIdent) {
                            if (DataMgr.FltStateMgr.ConditionFlags.Contains("XPDRIdent")) {
                                _squawkSetForIdent = 0;
                                // A response that does not already begin with the ASSIGNED_SQUAWK
                                // key is replaced outright, dropping any earlier response text, so
                                // the appended ident text always follows that key.
                                if (!se.ResponsePhrase.StartsWith(ATCPhrase.ASSIGNED_SQUAWK)) {
                                    se.ResponsePhrase = ATCPhrase.ASSIGNED_SQUAWK;
                                    se.DisplayResponsePhrase = ATCPhrase.ASSIGNED_SQUAWK;
                                }
                                se.InitialPhrase += "SQUAWK IDENT.";
                                se.DisplayPhrase += "SQUAWK IDENT.";
                                se.ResponsePhrase += "SQUAWK IDENT.";
                                se.DisplayResponsePhrase += "SQUAWK IDENT.";
                                se.ATCInfos.Add(SpeechExchange.ATCInfo(ATCMgr.AssignedSquawkCode + "-IF"));
                                DataMgr.FltStateMgr.ConditionFlags.Add("XPDRIdentDone");
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Appends the not-understood phrase to what ATC says and replaces, rather than appends to,
        /// both expected responses with SAY AGAIN; it also sets _GPWSSpoken.
        /// </summary>
        private void SayFailedToLocateSpecificFacility(SpeechInteraction si, ref SpeechExchange se) {
            Logger.Info("Failed to find the right Facility by name.");
            _GPWSSpoken = true;
            se.InitialPhrase += "DONT_UNDERSTAND. ";
            se.ResponsePhrase = "SAY AGAIN";
            se.DisplayPhrase += "DONT_UNDERSTAND. ";
            se.DisplayResponsePhrase = "SAY AGAIN";
        }
        /// <summary>
        /// Clears both expected responses so the pilot is not required to read back a go-around
        /// instruction.
        /// </summary>
        private void SayGoAround(SpeechInteraction si, ref SpeechExchange se) {
            Logger.Info("  **GO AROUND**");
            se.InitialPhrase += "GO AROUND. ";
            se.ResponsePhrase = "";
            se.DisplayPhrase += "GO AROUND. ";
            se.DisplayResponsePhrase = "";
        }
        /// <summary>
        /// The current Airport is returned at once unless the controller is Center, so the lookups
        /// below run only for Center or when no airport is set.
        /// </summary>
        private Airport FindAirport(SpeechInteraction si = null, string initialPhraseKey = null) {
            if (Airport != null && ATC._Type != ATCCtlrType.Center) {
                return Airport;
            }
            // first check if the subject names an ICAO code
            Airport airport = null;
            if (si != null) {
                string icao = si.GetSubjectValue(Subjects.ICAO);
                if (!string.IsNullOrEmpty(icao)) {
                    // A spoken ICAO code is converted to letters before lookup; a failed lookup
                    // falls through to the other sources instead of returning null.
                    airport = DataMgr.GetAirport(SpeechGenerator.SpokenIcaoCodeToLetters(icao));
                }
                if (airport != null) {
                    return airport;
                }
            }
            //If user is on the ground, a nearby flight plan airport or else the nearest airport is assumed
            if (DataMgr.userAcft.OnGround) {
                // On the ground the order is GPS departure, ATC departure, GPS destination, ATC
                // destination, each taken only when within 15 of the aircraft by DistanceTo with
                // its true flag; otherwise the nearest airport is returned, and the airborne
                // checks below are never reached.
                Airport nearest = DataMgr.userAcft.NearestAirport;
                if (DataMgr.GPSFltPlan != null) {
                    if (DataMgr.GPSFltPlan.DepartureAirport != null) {
                        if (DataMgr.userAcft.DistanceTo(DataMgr.GPSFltPlan.DepartureAirport.Position, true) < 15) {
                            nearest = DataMgr.GPSFltPlan.DepartureAirport;
                            return nearest;
                        }
                    }
                }
                if (DataMgr.ATCFltPlan != null) { 
                    if (DataMgr.ATCFltPlan.DepartureAirport != null) {
                        if (DataMgr.userAcft.DistanceTo(DataMgr.ATCFltPlan.DepartureAirport.Position, true) < 15) {
                            nearest = DataMgr.ATCFltPlan.DepartureAirport;
                            return nearest;
                        }
                    }
                }
                if (DataMgr.GPSFltPlan != null) {
                    if (DataMgr.GPSFltPlan.DestinationAirport != null) {
                        if (DataMgr.userAcft.DistanceTo(DataMgr.GPSFltPlan.DestinationAirport.Position, true) < 15) {
                            nearest = DataMgr.GPSFltPlan.DestinationAirport;
                            return nearest;
                        }
                    }
                }
                if (DataMgr.ATCFltPlan != null) { 
                    if (DataMgr.ATCFltPlan.DestinationAirport != null) {
                        if (DataMgr.userAcft.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position, true) < 15) {
                            // This last match overwrites nearest instead of returning at once, but
                            // it reaches the same return just below.
                            nearest = DataMgr.ATCFltPlan.DestinationAirport;
                        }
                    }
                }
                return nearest;
            }
            // Airborne with a phrase key, ASSIGNED_ARRIVAL prefers the destination and any other
            // non-empty key prefers the departure, checking the ATC plan before the GPS plan; if
            // neither plan supplies one, control falls through to the runway search.
            if (!string.IsNullOrEmpty(initialPhraseKey)) {
                if (initialPhraseKey == ATCPhrase.ASSIGNED_ARRIVAL) {
                    if (DataMgr.ATCFltPlan != null) { 
                        if (DataMgr.ATCFltPlan.DestinationAirport != null) {
                            return DataMgr.ATCFltPlan.DestinationAirport;
                        }
                    }
                    if (DataMgr.GPSFltPlan != null) {
                        if (DataMgr.GPSFltPlan.DestinationAirport != null) {
                            return DataMgr.GPSFltPlan.DestinationAirport;
                        }
                    }
                } else {
                    if (DataMgr.ATCFltPlan != null) { 
                        if (DataMgr.ATCFltPlan.DepartureAirport != null) {
                            return DataMgr.ATCFltPlan.DepartureAirport;
                        }
                    }
                    if (DataMgr.GPSFltPlan != null) {
                        if (DataMgr.GPSFltPlan.DepartureAirport != null) {
                            return DataMgr.GPSFltPlan.DepartureAirport;
                        }
                    }
                }
            }
            // search airport by runway in range
            if (si != null) {
                string rname = si.GetRunwayName();
                if (!string.IsNullOrEmpty(rname)) {
                    // Ordering by distance before filtering makes FirstOrDefault pick the closest
                    // airport within 100 that has a matching runway; e.g. with runway 27 spoken
                    // and matching airports at 10 and 40, the one at 10 wins.
                    airport = DataMgr.GetAirportsInRange(DataMgr.userAcft.Position, 100).OrderBy(ap => ap.Position.DistanceTo(DataMgr.userAcft.Position)).Where(
                    ap => {
                        return ap.HasRunwayByCompareName(rname);
                    }).FirstOrDefault();
                }
            }
            if (airport == null) {
                // The ATC plan is used only when it has both ends, otherwise the GPS plan, which
                // also needs both. The nearer end is chosen except under an Approach-equivalent
                // controller, which always gets the destination; e.g. 30 from departure and 80
                // from destination gives the departure.
                P2ADataLinq.Data.FltPlan.FltPlan flightPlan = DataMgr.ATCFltPlan;
                if (flightPlan == null || flightPlan.DepartureAirport == null || flightPlan.DestinationAirport == null) { 
                    flightPlan = DataMgr.GPSFltPlan;
                }
                if (flightPlan != null && flightPlan.DepartureAirport != null && flightPlan.DestinationAirport != null) {
                    double distFromDep = DataMgr.userAcft.Position.DistanceTo(flightPlan.DepartureAirport.Position);
                    double distFromDest = DataMgr.userAcft.Position.DistanceTo(flightPlan.DestinationAirport.Position);
                    if (distFromDep > distFromDest || ATC.IsEquivalentType(ATCCtlrType.Approach)) {
                        airport = flightPlan.DestinationAirport;
                    } else {
                        airport = flightPlan.DepartureAirport;
                    }
                    return airport;
                }
            }
            // Null here means no source matched.
            return airport;
        }

        /// <summary>
        /// Only a subject value that parses as a positive integer is cast to ApproachType; missing,
        /// non-numeric, zero or negative values give Unknown, and a positive number with no defined
        /// enum member is still cast unchanged.
        /// </summary>
        private ApproachType ApproachTypeFromSpeechResult(SpeechInteraction si) {
            
            if (si != null) {
                if (si.GetSubjectValue(Subjects.APPROACH_TYPE) != null) {
                    int pint;
                    if (int.TryParse(si.GetSubjectValue(Subjects.APPROACH_TYPE), out pint)) {
                        if (pint > 0) {
                            return (ApproachType)(pint);
                        }
                    }
                }
            }
            return ApproachType.Unknown;
        }
        
        /// <summary>
        /// Returns null when si is null or no airport can be found. A spoken runway name is tried
        /// first; failing that, the arrival or departure key selects a VFR or IFR runway from the
        /// approach type, and any other key leaves the result null.
        /// </summary>
        private Runway RunwayForAirportFromSpeechResult(SpeechInteraction si, string initialPhraseKey, Airport airport = null) {
            Runway runway = null;
            if (si != null) {
                string rname = si.GetRunwayName();
                if (airport == null) {
                    airport = FindAirport(si, null);
                }
                if (airport != null) {
                    // First try to use the "Runway" value from the speech
                    if (!string.IsNullOrEmpty(rname)) {
                        runway = airport.GetRunway(rname);
                    }
                    // Then, try to use the approach or takeoff "type"
                    if (runway == null) {
                        if (initialPhraseKey == ATCPhrase.ASSIGNED_ARRIVAL) {
                            ApproachType at = ApproachTypeFromSpeechResult(si);
                            if (at != ApproachType.Unknown) {
                                // Any approach type whose enum name contains VISUAL selects the
                                // VFR runway; every other known type selects the IFR one. The
                                // departure branch below applies the same ApproachType test.
                                if (Enum.GetName(typeof(ApproachType), at).Contains("VISUAL")) {
                                    runway = airport.VFRArrivalRunway;
                                } else {
                                    runway = airport.IFRArrivalRunway;
                                }
                            }
                        } else if (initialPhraseKey == ATCPhrase.ASSIGNED_DEPARTURE) {
                            ApproachType tot = ApproachTypeFromSpeechResult(si);
                            if (tot != ApproachType.Unknown) {
                                if (Enum.GetName(typeof(ApproachType), tot).Contains("VISUAL")) {
                                    runway = airport.VFRDepartureRunway;
                                } else {
                                    runway = airport.IFRDepartureRunway;
                                }
                            }
                        }
                    }
                }
            }
            return runway;
        }

        /// <summary>
        /// The position subject is looked up in the order POSITION, FIX_ALONE, CITY_LOCATION, while
        /// the lookup kind always comes from the POSITION_TYPE subject. ICAO values are converted
        /// from spoken letters, geo and plain locations are looked up by name, and city locations
        /// go through the two-argument GetAirport with 250.
        /// </summary>
        private void RespondToQDM(SpeechInteraction si, ref SpeechExchange se) {
            Logger.Info("Lets tell direction.");
            Airport airport = null;
            PhraseSubject position = si.GetSubject(Subjects.POSITION);
            string ptype = si.GetSubjectValue(Subjects.POSITION_TYPE);
            if (position == null) {
                position = si.GetSubject(Subjects.FIX_ALONE);
                ptype = si.GetSubjectValue(Subjects.POSITION_TYPE);
            }
            if (position == null) {
                position = si.GetSubject(Subjects.CITY_LOCATION);
                ptype = si.GetSubjectValue(Subjects.POSITION_TYPE);
            }
            if (position != null) {
                string val = position.Value;
                if (!string.IsNullOrEmpty(val)) {
                    if (ptype == Subjects.ICAO) {
                        airport = DataMgr.GetAirport(SpeechGenerator.SpokenICAOToLetters(val));
                    } else
                    if (ptype == Subjects.GEO_LOCATION || ptype == Subjects.LOCATION) {
                        airport = DataMgr.GetAirport(val);
                    } else 
                    if (ptype == Subjects.CITY_LOCATION) {
                        airport = DataMgr.GetAirport(val, 250);
                    }
                }
            }
            // Without a spoken airport, non-Center controllers fall back to the current Airport
            // and Center to the aircraft's nearest airport.
            if (airport == null) {
                if (ATC._Type != ATCCtlrType.Center) {
                    airport = Airport;
                } else {
                    airport = DataMgr.userAcft.NearestAirport;
                }
            }

            // When several controller types were spoken, only the last one is used.
            List<PhraseSubject> subjs = si.GetSubjects(Subjects.CTLR_TYPE);
            PhraseSubject ps = null;
            if (subjs.Count > 0) {
                ps = subjs.Last();
            }

            if (ps != null) {
                if (!string.IsNullOrEmpty(ps.Value)) {
                    // The subject value must be a numeric string, since Int32.Parse throws on
                    // anything else.
                    ATCCtlrType type = (ATCCtlrType)Int32.Parse(ps.Value);
                    if (airport == null) {
                        airport = FindAirport(null, null);
                    }
                    // A null airport stops every type except Center, which carries on without an
                    // airport.
                    if (airport == null) {
                        if (!new[] { ATCCtlrType.Center }.Contains(type)) {
                            se.InitialPhrase += "TELL YOUR CURRENT POSITION.";
                            se.ResponsePhrase += "SAY AGAIN";
                            se.DisplayPhrase += "TELL YOUR CURRENT POSITION.";
                            se.DisplayResponsePhrase += "SAY AGAIN";
                            return;
                        }
                    }
                    if (ATCCtlrType.None == type) {
                        se.InitialPhrase += "TELL YOUR CONTROLLER TYPE.";
                        se.ResponsePhrase += "SAY AGAIN";
                        se.DisplayPhrase += "TELL YOUR CONTROLLER TYPE.";
                        se.DisplayResponsePhrase += "SAY AGAIN";
                        return;
                    } else if (type == ATCCtlrType.Center) {
                        // AssignedController is read only after the assign call reports success;
                        // on failure nothing is added to the exchange.
                        if (ATCMgr.AssignCenterController(airport)) {
                            SetATCController(ATCMgr.AssignedController, ref se, false, true);
                        }
                        return;
                    } else if (type == ATCCtlrType.Information && airport != null) {
                        // An Information request goes to Tower when the airport has a tower or
                        // ground controller, and to FSS otherwise.
                        if (airport.Controllers.ToList().Find(ctlr => {
                             return ctlr._Type == ATCCtlrType.Tower || ctlr._Type == ATCCtlrType.Ground;
                        }) == null) {
                            type = ATCCtlrType.FSS;
                        } else {
                            type = ATCCtlrType.Tower;
                        }
                        if (ATCMgr.AssignController(type, airport)) {
                            SetATCController(ATCMgr.AssignedController, ref se, false, true);
                        }
                        return;
                    } else {
                        // The airport is non-null here, because a null airport already returned
                        // for every non-Center type. When no controller of the type is assigned,
                        // only the ATC phrases are appended and the expected responses are left
                        // unchanged.
                        if (ATCMgr.AssignController(type, airport)) {
                            SetATCController(ATCMgr.AssignedController, ref se, false, true);
                            return;
                        } else {
                            // No controller of that type at the airport, so say so
                            se.InitialPhrase += "I AM NOT FOR " + Enum.GetName(type.GetType(), type) + " AT " + airport.SpokenName + ". ";
                            se.DisplayPhrase += "I AM NOT FOR " + Enum.GetName(type.GetType(), type) + " AT " + airport.SpokenName + ". ";
                            return;
                        }
                    }
                }
            }
            // Reached when no controller type was spoken or its value was empty, so the pilot is
            // asked to name a facility.
            se.InitialPhrase += "TELL A FACILITY YOU ARE CALLING.";
            se.ResponsePhrase = "SAY AGAIN";
            se.DisplayPhrase += "TELL A FACILITY YOU ARE CALLING.";
            se.DisplayResponsePhrase = "SAY AGAIN";
            return;
        }
    }
}
