/*
 * Handles a pilot's spoken request for VFR flight following or a flight plan. It resolves the
 * departure and destination airports from the recognised phrase subjects, falling back to the ATC
 * flight plan. It then picks a flight state from the type of controller being addressed, assigns a
 * squawk and an altitude, and appends the controller's reply to the exchange's spoken and display
 * phrases. Everything it assigns lives in shared objects (Data.DataMgr's ATC flight plan, flight
 * state manager and user aircraft, plus ATCMgr's assigned controller, squawk and altitude), so the
 * changes persist after the call. There are three early returns: one when no destination is known,
 * and one in each branch for an aircraft already in a flight-following state. Only the full path
 * reaches the squawk, altitude and activation steps.
 */
using System;
using System.Linq;
using System.Speech.Recognition;
using System.Windows;
using P2ADataLinq.DataModel;
using static P2ADataLinq.Data.SpeechGenerator;
using static P2ADataLinq.Helper;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// The exchange is taken by ref and passed on by ref to SetATCController,
        /// ReportNoFlightPlanOnFile and startToHoldShort, so every helper builds its text onto the
        /// same exchange this method appends to.
        /// </summary>
        private void CheckoutFlightPlan(SpeechInteraction interaction, ref Speech.SpeechExchange exchange)
        {
            logger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 85806));
            // Cleared at the very start, before any early return, so no preferred frequencies from
            // an earlier exchange survive even when the request is refused.
            PreferredATCFrequencies.Clear();

            // Ensures a flight plan object exists, because every later access to
            // Data.DataMgr.ATCFltPlan is made without a null check; a plan created here is given
            // the VFR type.
            if (Data.DataMgr.ATCFltPlan == null)
            {
                Data.DataMgr.CreateNewATCFltPlan();
                Data.DataMgr.ATCFltPlan.Type = P2AEnums.FltPlanType.VFR;// set default type to VFR
            }

            // The two type values decide how the spoken airport names are turned into codes. An
            // empty type means the pilot named no airport on that side, and the plan's stored
            // airport is used instead.
            var depAwyTypeName = interaction.GetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 70418)); // This should be the "airway type" of the following departure airway (see normal elements below)
            var destAwyTypeName = interaction.GetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 70358)); // This should be the "airway type" of the following destination airway (see normal elements below)
            string depAirportName = null;
            string destAirportName = null;
            Airport DepartureAirport = null;
            Airport DestinationAirport = null;

            if (!string.IsNullOrEmpty(depAwyTypeName))
            {
                var spokenDepAirportName =      // The name of the departure airport expressed in the manner indicated by the "airway type"
                    interaction.GetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 70387));

                if (!string.IsNullOrEmpty(spokenDepAirportName))
                {
                    // Three readings are supported. A spelled code goes through
                    // SpokenICAOToLetters, a numeric value is kept as spoken, and a spoken name is
                    // looked up directly as an Airport. Any other type value leaves depAirportName
                    // null, so the plan's departure is neither read nor replaced.
                    if (depAwyTypeName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 81842)) // Letter-by-letter
                    {
                        depAirportName = SpokenICAOToLetters(spokenDepAirportName);
                    }
                    else if (depAwyTypeName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 70468)) // Numeric
                    {
                        depAirportName = spokenDepAirportName;
                    }
                    else if (depAwyTypeName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 23672)
                             || depAwyTypeName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 70485)) // B-Spoken
                    {
                        // When the name lookup fails, the plan's stored departure code is used
                        // instead, and the lookup after this block tries to resolve it again.
                        DepartureAirport = Data.DataMgr.GetAirport(spokenDepAirportName);

                        if (DepartureAirport != null) depAirportName = DepartureAirport.IcaoCode;
                        else depAirportName = Data.DataMgr.ATCFltPlan.DepartureAirportICAO;
                    }
                }
            }
            else if (Data.DataMgr.ATCFltPlan != null)
            {
                if (Data.DataMgr.ATCFltPlan.DepartureAirport != null)
                    depAirportName = Data.DataMgr.ATCFltPlan.DepartureAirportICAO;
            }

            // For the spelled and numeric cases the code is resolved to an Airport here. An
            // unknown code leaves DepartureAirport null, so the plan's departure is left untouched
            // further down.
            if (DepartureAirport == null)
            {
                if (!string.IsNullOrEmpty(depAirportName)) DepartureAirport = Data.DataMgr.GetAirport(depAirportName);
            }

            // Mirrors the departure resolution, but accepts one extra letter-by-letter type value.
            // That value is tested again later to choose whether the reply reads the destination
            // back by its spoken ICAO code or by its spoken name.
            if (!string.IsNullOrEmpty(destAwyTypeName))
            {
                var spokenDestAirportName =     // The name of the destination airport expressed in the manner indicated by the "airway type"
                    interaction.GetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 50674));

                if (!string.IsNullOrEmpty(spokenDestAirportName))
                {
                    if (destAwyTypeName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 81842)
                        || destAwyTypeName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 52032)) // Letter-by-letter
                    {
                        destAirportName = SpokenICAOToLetters(spokenDestAirportName);
                    }
                    else if (destAwyTypeName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 70468)) // Numeric
                    {
                        destAirportName = spokenDestAirportName;
                    }
                    else if (destAwyTypeName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 23672)
                             || destAwyTypeName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 70485)) // B-Spoken
                    {
                        // When the name lookup fails, the plan's stored destination code is used,
                        // and it is resolved again just below.
                        DestinationAirport = Data.DataMgr.GetAirport(spokenDestAirportName);

                        if (DestinationAirport != null) destAirportName = DestinationAirport.IcaoCode;
                        else destAirportName = Data.DataMgr.ATCFltPlan.DestinationAirportICAO;
                    }
                }
            }
            else if (Data.DataMgr.ATCFltPlan != null)
            {
                if (Data.DataMgr.ATCFltPlan.DestinationAirport != null)
                    destAirportName = Data.DataMgr.ATCFltPlan.DestinationAirportICAO;
            }

            if (DestinationAirport == null)
            {
                if (!string.IsNullOrEmpty(destAirportName)) DestinationAirport = Data.DataMgr.GetAirport(destAirportName);
            }

            // Only a resolved airport overwrites the plan's destination; otherwise whatever
            // destination the plan already held stays in use.
            if (DestinationAirport != null)     // i.e., if Dispatch was usable, then
            {
                Data.DataMgr.ATCFltPlan.DestinationAirport = DestinationAirport;
            }

            // With neither a resolved nor a stored destination, the request is refused. A phrase
            // is appended and the method returns before the departure is saved, before any flight
            // state, squawk or altitude change, and before the default response phrase is set.
            if (Data.DataMgr.ATCFltPlan.DestinationAirport == null)
            {
                exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 85869);
                exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 85869);
                
                return;
            }
            else DestinationAirport = Data.DataMgr.ATCFltPlan.DestinationAirport;


            // The departure is saved only after the destination check has passed. An unresolved
            // departure keeps the plan's previous one.
            if (DepartureAirport != null)     // i.e., if Dispatch was usable, then
            {
                Data.DataMgr.ATCFltPlan.DepartureAirport = DepartureAirport;
            }
            
            // A default reply is set only when the caller left none. The on-ground delivery below
            // replaces it outright, while the other paths append to it.
            if (string.IsNullOrEmpty(exchange.ResponsePhrase))
            {
                exchange.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 9743);
                exchange.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 9743);
            }

            // An aircraft already in one of these three flight-following states is told its
            // current assigned squawk again rather than being given a new one. Both branches
            // inside return, so the squawk assignment, the altitude work and the activation flags
            // at the end are not reached. Spoken phrases use SpokenAssignedSquawkCode and display
            // phrases use the plain AssignedSquawkCode.
            if (new[]
            {
                    P2AEnums.FlightState.VFRFlightFollowArrival,
                    P2AEnums.FlightState.DepartureVFRFlightFollowing,
                    P2AEnums.FlightState.EnRouteVFRFlightFollow,
                }.Contains(Data.DataMgr.FltStateMgr.State))
            {
                exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 85988);
                exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 69945) + ATCMgr.SpokenAssignedSquawkCode + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984);
                exchange.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 69945) + ATCMgr.SpokenAssignedSquawkCode + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984);

                exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 85988);
                exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 69945) + ATCMgr.AssignedSquawkCode + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984);
                exchange.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 69945) + ATCMgr.AssignedSquawkCode + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984);

                // Only Departure, Tower or Center types are adopted as the assigned controller.
                // Any other type leaves AssignedController null here, and the pilot is then kept
                // on this frequency as for a matching controller.
                if (ATCMgr.AssignedController == null)
                {           // i.e., should not have been transmitting to the WRONG service: only the UNICOM, CTAF, or DEP frequency is acceptable for VFR Flight Following Initiation
                    if (ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Departure) ||
                        ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Tower) ||
                        ATC.IsEquivalentType(P2AEnums.ATCCtlrType.Center))
                    {
                        ATCMgr.AssignedController = ATC;
                    }
                }

                if (ATCMgr.AssignedController == null || ATCMgr.AssignedController.Matches(ATC))
                {
                    exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86065);
                    // stay on this freq for flight following; tx ID after 10 mins probably a good idea. tx when change from FL180 or FL230 up. tx when you vary more than 2 minutes from projected time over destination
                    exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86065);

                    // Returns with the flight state unchanged, so the state that qualified the
                    // request is kept.
                    return;
                }
                else
                {
                    // The pilot is on a different controller, so the hand-off phrasing is left to
                    // SetATCController.
                    SetATCController(ATCMgr.AssignedController, ref exchange, true, false);

                    // The hand-off text produced by SetATCController is the whole remaining reply;
                    // nothing further is appended here.
                    return;
                }
            }
            else // set the State to something, so that flight following starts after takeoff. Also, the request is denied
            {
                // Chooses a flight state from the type of controller addressed, so that flight
                // following can begin after takeoff. Types with an empty case leave the state as
                // it was, but the request still continues to the squawk and altitude assignment
                // below.
                switch (ATC._Type)
                {
                    case P2AEnums.ATCCtlrType.MULTICOM:
                    case P2AEnums.ATCCtlrType.UNICOM:
                    case P2AEnums.ATCCtlrType.Tower:
                    case P2AEnums.ATCCtlrType.Departure:
                    case P2AEnums.ATCCtlrType.Twr_Uni:
                    case P2AEnums.ATCCtlrType.Information:
                    case P2AEnums.ATCCtlrType.Twr_Dep:
                    case P2AEnums.ATCCtlrType.Info_Twr:
                    case P2AEnums.ATCCtlrType.Info_FIS:

                        // These tower, advisory and departure types always select departure flight
                        // following, whether the aircraft is on the ground or airborne.
                        Data.DataMgr.FltStateMgr.State = P2AEnums.FlightState.DepartureVFRFlightFollowing;
                        break;

                    // For a Center, the aircraft's ground state decides between departure and
                    // en-route flight following.
                    case P2AEnums.ATCCtlrType.Center:
                        if (Data.DataMgr.userAcft.OnGround)
                        {
                            Data.DataMgr.FltStateMgr.State = P2AEnums.FlightState.DepartureVFRFlightFollowing;
                        }
                        else
                        {
                            Data.DataMgr.FltStateMgr.State = P2AEnums.FlightState.EnRouteVFRFlightFollow;
                        }

                        // The aircraft's position is stored in both cases, marking where this
                        // Center assignment began.
                        ATCMgr.PositionWhenAssignedLastATCCenter = Data.DataMgr.userAcft.Position;
                        break;

                    case P2AEnums.ATCCtlrType.App_Dep:
                    case P2AEnums.ATCCtlrType.RadarDirector:
                    case P2AEnums.ATCCtlrType.RadarControl:
                        // Departure flight following is chosen either on the ground or when the
                        // controller's airport is the GPS plan's departure airport. For example,
                        // an aircraft airborne at the GPS departure airport still gets departure,
                        // while one airborne elsewhere gets arrival. A null Airport or GPS plan
                        // only disables the first test.
                        if ((Airport != null && Data.DataMgr.GPSFltPlan != null && Airport.IcaoCode == Data.DataMgr.GPSFltPlan.DepartureAirportICAO)
                            || Data.DataMgr.userAcft.OnGround)
                        {
                            Data.DataMgr.FltStateMgr.State = P2AEnums.FlightState.DepartureVFRFlightFollowing;
                        }
                        else
                        {
                            Data.DataMgr.FltStateMgr.State = P2AEnums.FlightState.VFRFlightFollowArrival;
                        }

                        break;

                    // For approach types, only the ground state separates departure from arrival
                    // flight following.
                    case P2AEnums.ATCCtlrType.Approach:
                    case P2AEnums.ATCCtlrType.Twr_Apr:
                        if (Data.DataMgr.userAcft.OnGround)
                        {
                            Data.DataMgr.FltStateMgr.State = P2AEnums.FlightState.DepartureVFRFlightFollowing;
                        }
                        else
                        {
                            Data.DataMgr.FltStateMgr.State = P2AEnums.FlightState.VFRFlightFollowArrival;
                        }
                        break;

                    case P2AEnums.ATCCtlrType.CTAF:

                        break;

                    case P2AEnums.ATCCtlrType.Ground:
                        break;

                    case P2AEnums.ATCCtlrType.ClearanceDelivery:
                        break;

                    case P2AEnums.ATCCtlrType.Emergency:
                        break;

                    case P2AEnums.ATCCtlrType.GateControl:
                        break;

                    case P2AEnums.ATCCtlrType.HelicopterControl:
                        break;

                    case P2AEnums.ATCCtlrType.AirportRadarControl:
                        break;

                    case P2AEnums.ATCCtlrType.TerminalControlArea:
                        break;
                    case P2AEnums.ATCCtlrType.Clr_Twr:
                        break;
                }
            }
            

            // A new code is drawn in three cases: none is assigned, the transponder shows anything
            // other than the assigned code, or it still shows the VFR code. For example, an
            // assigned 4521 with the aircraft squawking something else yields a fresh code.
            if (string.IsNullOrEmpty(ATCMgr.AssignedSquawkCode) ||
                Data.DataMgr.userAcft.SquawkCode != ATCMgr.AssignedSquawkCode ||
                Data.DataMgr.userAcft.SquawkCode == AppSettings.VFRSquawkCode)
            {
                string newcode = ATCMgr.SetAssignedSquawkCode(true);
            }

            // This check runs after any new code is drawn, so an aircraft not yet dialled to the
            // current assigned code gets the condition flag. The Contains test keeps the flag from
            // being added twice across repeated requests.
            if (Data.DataMgr.userAcft.SquawkCode == null
                || Data.DataMgr.userAcft.SquawkCode == ATCMgr.VFRSquawkCode
                || Data.DataMgr.userAcft.SquawkCode != ATCMgr.AssignedSquawkCode)
            {
                if (!Data.DataMgr.FltStateMgr.ConditionFlags.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 23273)))
                {
                    Data.DataMgr.FltStateMgr.ConditionFlags.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 23273));
                }
            }


            // The altitude subject is searched under three keys in turn, and the first one found
            // is used. Null from all three means the pilot named no altitude. Any value written
            // back later goes under the second key.
            PhraseSubject altitudeSubject = interaction.GetSubject(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 41967));

            if (altitudeSubject == null)
                altitudeSubject = interaction.GetSubject(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 41713));
            if (altitudeSubject == null)
            {   // if we still haven't found it.
                altitudeSubject = interaction.GetSubject(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 41218));
            }

            var BearingToDestination = Data.DataMgr.userAcft.GetBearingToGeoPoint(Data.DataMgr.ATCFltPlan.DestinationAirport.Position);

            int depMagVar = 0;

            // The magnetic variation of the controller's airport is cut to whole degrees by the
            // cast and added to the bearing used for the terrain search. With no Airport, no
            // correction is applied.
            if (Airport != null)
            {
                depMagVar = (int) Airport.MagVariation;
            }

            // Minimum safe altitude along the direct route: the highest terrain between the
            // aircraft and the destination, plus ATCMgr.MinEnrouteAGL, then adjusted by
            // CalculateBearingBasedAltitude for the bearing. For example, highest terrain of 4200
            // with a MinEnrouteAGL of 1000 passes 5200 into the adjustment. Conversions.ToInteger
            // rounds the bearing, while the (int) casts below truncate it, so 271.6 becomes 272
            // here and 271 below.
            var bearingMinSafeAltitude = CalculateBearingBasedAltitude(
                Data.Geo.GetMaxElevationAlongPath(
                    Data.DataMgr.userAcft.Position,
                    BearingToDestination + depMagVar, Data.DataMgr.userAcft.DistanceToAirport(Data.DataMgr.ATCFltPlan.DestinationAirport), 1d) + ATCMgr.MinEnrouteAGL
                    , Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(BearingToDestination)
                    , true, true);

            // A spoken altitude is raised to the safe floor. With enforcement on, a request for
            // 4500 over a 5200 floor yields 5200. With enforcement off the floor is zeroed first,
            // so the 4500 stands.
            if (altitudeSubject != null && !string.IsNullOrEmpty(altitudeSubject.Value))
            {
                if (!AppSettings.EnforceMinimumSafeAltitude) bearingMinSafeAltitude = 0;

                ATCMgr.AssignedAltitude = Math.Max(Data.SpeechGenerator.SpokenAltitudeToInteger(altitudeSubject.Value), bearingMinSafeAltitude);

                // An altitude more than 3500 above the ground elevation is adjusted again for the
                // true bearing to the destination, unless the settings say ATC ignores
                // bearing-based altitudes. For example, with the ground at 800 this applies to
                // anything above 4300.
                if (!AppSettings.ATCIgnoresBearingBasedAltitudes && ATCMgr.AssignedAltitude > Data.DataMgr.userAcft.GroundElevation + 3500
                    && DestinationAirport != null)
                {
                    ATCMgr.AssignedAltitude = CalculateBearingBasedAltitude(ATCMgr.AssignedAltitude,
                        (int) Data.DataMgr.userAcft.Position.BearingToTrue(DestinationAirport.Position), true, true);
                }
            }
            else
            {
                // Without a spoken altitude, the plan's cruise altitude is used, raised to the
                // floor and then capped at 17500. A cruise of 19000 gives 17500, and a cruise of
                // 3000 over a 5200 floor gives 5200. A cruise of zero or less uses the floor
                // alone. In this branch the floor applies even when enforcement is off.
                if (Data.DataMgr.ATCFltPlan != null)
                {
                    if (Data.DataMgr.ATCFltPlan.CruiseAltitude > 0) ATCMgr.AssignedAltitude = Math.Min(17500, Math.Max(Data.DataMgr.ATCFltPlan.CruiseAltitude, bearingMinSafeAltitude));
                    else ATCMgr.AssignedAltitude = bearingMinSafeAltitude;
                }
                else ATCMgr.AssignedAltitude = bearingMinSafeAltitude;
            }

            // With enforcement on, the final altitude passes through the bearing adjustment once
            // more, using the bearing to the destination cut to whole degrees.
            if (AppSettings.EnforceMinimumSafeAltitude) ATCMgr.AssignedAltitude = CalculateBearingBasedAltitude(ATCMgr.AssignedAltitude, (int) BearingToDestination, true, true);

            // Only when the pilot named an altitude is the assigned value written back into the
            // subject and reported as an ATCInfo. Otherwise the altitude is assigned silently, and
            // the replies below leave out the altitude clause.
            if (altitudeSubject != null)
            {
                GetAndSetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 41713), ATCMgr.AssignedAltitude.ToString());
                exchange.ATCInfos.Add(new ATCInfo(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 72169), ATCMgr.AssignedAltitude.ToString(), ATCInfoType.Altitude));
            }

            var airportNameStrPhonetic = "";
            var airportNameStr = "";

            // Exactly one of the two strings is filled. The extra letter-by-letter type value
            // selects the spoken ICAO code; every other case, including an empty type, uses the
            // spoken airport name.
            if (destAwyTypeName == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 52032)) // B-letter-by-letter ICAO
            {
                airportNameStrPhonetic = DestinationAirport.SpokenIcaoCode;
            }
            else
            {
                airportNameStr = DestinationAirport.SpokenName;
            }

            // Picks the airport whose departure controllers may be offered below. It starts from
            // the nearest airport with weather within 150 of the aircraft; if there is none and
            // the aircraft is on the ground, it takes the nearest airport. A non-null Airport
            // replaces the result in every case except the one where no weather airport was found
            // while on the ground.
            Airport depAirport = Data.DataMgr.GetNearestAirportWithWeather(Data.DataMgr.userAcft.Position, 150);
            if (depAirport == null && Data.DataMgr.userAcft.OnGround)
            {
                depAirport = Data.DataMgr.userAcft.NearestAirport;
            }
            else if (Airport != null)
            {
                depAirport = Airport;
            }

            // On the ground the request becomes a flight plan delivery, read back with the
            // destination, the optional altitude and the squawk. Airborne, the reply gives the
            // squawk and goes through ReportNoFlightPlanOnFile.
            if (Data.DataMgr.userAcft.OnGround)
            {
                // If both name strings are empty, no phrase is added and no delivery state is set,
                // but flight following is still activated at the end of the method.
                if (!string.IsNullOrEmpty(airportNameStrPhonetic) || !string.IsNullOrEmpty(airportNameStr))
                {
                    // Spoken phrases use the phonetic forms (SpokenAssignedAltitude with the
                    // transition altitude, and SpokenAssignedSquawkCode). Display phrases use the
                    // formatted forms (AltitudeDisplay and AssignedSquawkCode). The altitude
                    // clause appears only when an altitude subject was found.
                    exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86156);
                    exchange.InitialPhrase += (!string.IsNullOrEmpty(airportNameStrPhonetic) ? airportNameStrPhonetic : !string.IsNullOrEmpty(airportNameStr) ? airportNameStr : "") + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86189);
                    exchange.InitialPhrase += (altitudeSubject == null ? A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984) : (A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86252) + ATCMgr.SpokenAssignedAltitude(Data.DataMgr.userAcft.CurrentTransitionAltitude) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984)));
                    exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 69945) + ATCMgr.SpokenAssignedSquawkCode + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86259);

                    exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86156);
                    exchange.DisplayPhrase += (!string.IsNullOrEmpty(airportNameStrPhonetic) ? airportNameStrPhonetic : !string.IsNullOrEmpty(airportNameStr) ? airportNameStr : "") + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86189);
                    exchange.DisplayPhrase +=
                        (altitudeSubject == null ? A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984) : (A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86252) + Data.SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, Data.DataMgr.userAcft.CurrentTransitionAltitude, true)) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984));
                    exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 69945) + ATCMgr.AssignedSquawkCode + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86259);

                    // Assigning with = discards the default or any earlier response, so the
                    // expected readback consists of this clearance alone.
                    exchange.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86336);
                    exchange.ResponsePhrase +=
                        (!string.IsNullOrEmpty(airportNameStrPhonetic)
                            ? airportNameStrPhonetic
                            : !string.IsNullOrEmpty(airportNameStr)
                                ? airportNameStr
                                : "") + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86369);
                    exchange.ResponsePhrase +=
                        (altitudeSubject == null
                            ? A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984)
                            : (A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86252) + ATCMgr.SpokenAssignedAltitude(Data.DataMgr.userAcft.CurrentTransitionAltitude))) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86420) + ATCMgr.SpokenAssignedSquawkCode;

                    exchange.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86336);
                    exchange.DisplayResponsePhrase += (!string.IsNullOrEmpty(airportNameStrPhonetic) ? airportNameStrPhonetic : !string.IsNullOrEmpty(airportNameStr) ? airportNameStr : "") + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86369);
                    exchange.DisplayResponsePhrase +=
                        (altitudeSubject == null ? A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984) : (A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86252) + Data.SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, Data.DataMgr.userAcft.CurrentTransitionAltitude, true))) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86420) + ATCMgr.AssignedSquawkCode;

                    // The destination subject gets the ICAO code when the phonetic code was read
                    // back, and the spoken name otherwise, so it matches the form used in the
                    // reply.
                    if (!string.IsNullOrEmpty(airportNameStrPhonetic))
                    {
                        GetAndSetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 83828), DestinationAirport.IcaoCode);
                    }
                    else
                    {
                        GetAndSetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 83828), airportNameStr);
                    }

                    GetAndSetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 41510), ATCMgr.AssignedSquawkCode);

                    // FlightPlanDelivered replaces whatever flight state the switch above chose.
                    // The plan's Delivered state is overwritten with Activated at the end of the
                    // method.
                    Data.DataMgr.ATCFltPlan.State = P2AEnums.FltPlanState.Delivered;
                    Data.DataMgr.FltStateMgr.State = P2AEnums.FlightState.FlightPlanDelivered;

                    // Only the first departure controller of the chosen airport is considered. If
                    // the pilot is not already on a departure-type frequency, that controller's
                    // type is set to Departure and the reply names it with its frequency, spoken
                    // phonetically in the spoken phrases and as FrequencyStr in the display
                    // phrases.
                    if (depAirport != null && depAirport.DepartureControllers.Count > 0)
                    {
                        var depCtlr = depAirport.DepartureControllers[0];

                        if (depCtlr != null && !P2ASIM.radioStack.ActiveComCtlr.IsEquivalentType(P2AEnums.ATCCtlrType.Departure))
                        {
                            if (depCtlr._Type != P2AEnums.ATCCtlrType.Departure) depCtlr._Type = P2AEnums.ATCCtlrType.Departure;

                            exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 5270) + depCtlr.SpokenTypeName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 46723) + Data.SpeechGenerator.GenerateFrequecyPhonetic(depCtlr.Freq); // changeover to departure frequency
                            exchange.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984) + depCtlr.SpokenTypeName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 46723) + Data.SpeechGenerator.GenerateFrequecyPhonetic(depCtlr.Freq) + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984); // Changeover to departure frequency

                            exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 5270) + depCtlr.SpokenTypeName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 46723) + depCtlr.FrequencyStr;        // changeover to departure frequency
                            exchange.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984) + depCtlr.SpokenTypeName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 46723) + depCtlr.FrequencyStr + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 42984);     // Changeover to departure frequency

                            GetAndSetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 41423), depCtlr.Freq.ToString()); // this boosts that freq in priority, if needed.
                        }
                        else if (P2ASIM.radioStack.ActiveComCtlr.IsEquivalentType(P2AEnums.ATCCtlrType.Departure))
                        {
                            exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86439);
                            exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86439);
                        }
                    }
                    else
                    {
                        // When the airport has no departure controllers, the same phrase is added
                        // only for a Center frequency on the ground; otherwise nothing more is
                        // appended.
                        if (P2ASIM.radioStack.ActiveComCtlr.IsEquivalentType(P2AEnums.ATCCtlrType.Center) && Data.DataMgr.userAcft.OnGround)
                        {
                            exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86439);
                            exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86439);
                        }
                    }
                }
            }
            else
            {
                // The airborne reply has no destination or altitude readback. After the squawk,
                // ReportNoFlightPlanOnFile appends its own text to the same exchange, and the
                // closing phrase follows it. The response is appended to, so any default set
                // earlier stays in front.
                exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86512);
                exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 69945) + ATCMgr.SpokenAssignedSquawkCode;

                exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86512);
                exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 69945) + ATCMgr.AssignedSquawkCode;
                ReportNoFlightPlanOnFile(ref exchange, false, depAirport, false, false);

                exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86587);
                exchange.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86420) + ATCMgr.SpokenAssignedSquawkCode;

                exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86587);
                exchange.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 86420) + ATCMgr.AssignedSquawkCode;

                GetAndSetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 41510), ATCMgr.AssignedSquawkCode);
                // The current altimeter setting is stored as a subject together with the squawk,
                // both taken from the aircraft and ATCMgr at this moment.
                GetAndSetSubjectValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0( 10492), Data.DataMgr.userAcft.CurrentAltimeter.ToString());

                var nextFPWpt
                    = Data.DataMgr.ATCFltPlan.GetNearestActiveWpt(Data.DataMgr.userAcft.Position);

                // If a Tower was already assigned, startToHoldShort continues the exchange.
                // Otherwise the controller being spoken to becomes the assigned controller.
                if (ATCMgr.AssignedController != null &&
                    ATCMgr.AssignedController.IsEquivalentType(P2AEnums.ATCCtlrType.Tower))
                {
                    startToHoldShort(ref exchange);
                }
                else
                {
                    ATCMgr.AssignedController = ATC;
                }
            }
            // Reached by the on-ground delivery, by an on-ground request whose destination name
            // was empty, and by the airborne path. Each of them activates flight following and
            // marks the plan Activated.
            Data.DataMgr.userAcft.VFRFlightFollowingActivated = true;
            Data.DataMgr.ATCFltPlan.State = P2AEnums.FltPlanState.Activated;

            // Raised last, after all shared state has been updated, with the key looked up here as
            // the property name and null as the sender.
            Data_NotifyPropertyChanged(null, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(85559));
        }
    }
}
