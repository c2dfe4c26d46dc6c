/*
 * Handles a correct IFR clearance readback. It activates the ATC flight plan and builds the
 * controller's spoken and displayed reply inside the passed SpeechExchange. Depending on whether
 * the aircraft is on the ground, where it sits relative to the assigned departure runway and which
 * controller type is tuned, it may hand the aircraft to a tower, departure, center or ground
 * controller through ATCMgr and SetATCController. The flight state is first set to
 * readback-correct and is overwritten on some paths, such as at the takeoff point, en route or on
 * departure. Any exception is logged and an empty string is returned.
 */
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Linq;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Returns exch.InitialPhrase, or "" when there is no ATC flight plan or an exception is
        /// caught. exch is passed by ref and is also handed by ref to SetATCController and the
        /// avionics frequency check, so callers see every phrase added along the way.
        /// </summary>
        public string IFRReadbackSuccess(ref SpeechExchange exch)
        {
            try
            {
                // Cleared at the start of every readback, including the early return when there is
                // no flight plan.
                _messageAlreadySent = false;
                logger.Info(F("95778"));
                // Set before the flight-plan null check, so the state changes even when nothing
                // else is done. Several branches below overwrite it again.
                DataMgr.FltStateMgr.State = FlightState.FlightPlanReadbackCorrect;
                // Without a flight plan, exch is left untouched and the caller gets an empty
                // string.
                if (DataMgr.ATCFltPlan == null)
                    return "";

                Airport fromAirport = ATC.Airport;
                // The controller's own airport is replaced when it is missing, or when the
                // aircraft is on the ground but tuned to an airborne-type controller. The flight
                // plan's departure airport is preferred, and the nearest airport is the fallback.
                if (fromAirport == null || (DataMgr.userAcft.OnGround && new[] { ATCCtlrType.Center, ATCCtlrType.Twr_Dep, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.Approach, ATCCtlrType.Departure }.Contains(ATC._Type)))
                {
                    if (DataMgr.ATCFltPlan.DepartureAirport != null)
                        fromAirport = DataMgr.ATCFltPlan.DepartureAirport;
                    else
                        fromAirport = DataMgr.userAcft.NearestAirport;
                    // _fromAirport is only updated in this replacement case; otherwise it keeps
                    // its earlier value.
                    _fromAirport = fromAirport;
                }

                // The response starts as F("11"). The trimmed comparison further down checks
                // whether anything has been appended since then.
                exch.ResponsePhrase = F("11");
                exch.DisplayResponsePhrase = F("11");

                // The spoken phrase starts with the spoken call sign and the display phrase with
                // the written one. Every later piece is appended to both.
                exch.InitialPhrase = CallSignMgr.SpokenCallSign;
                exch.DisplayPhrase = CallSignMgr.CallSign;

                // Both pending clearance collections are emptied on every path that gets past the
                // flight-plan check.
                pendingClearanceMessageCommonGroundKeyed.Clear();
                pendingClearanceMessageCommonTowerKeyed.Clear();

                // Activated before any branch, so all later paths and callees see the plan as
                // active.
                DataMgr.ATCFltPlan.State = FltPlanState.Activated;

                // The ground branch needs ground or tower controllers at the airport. It is
                // skipped when tuned to center or radar control, but departure or approach on the
                // ground still enter it.
                if (DataMgr.userAcft.OnGround == true && (fromAirport.GroundControllers.Count > 0 || fromAirport.TowerControllers.Count > 0)
                    && !new[] { ATCCtlrType.Center, ATCCtlrType.RadarControl }.Contains(ATC._Type))
                {
                    string salutation = SpeechGenerator.SpokenRandomSalutation(false);

                    exch.InitialPhrase += F("24493");
                    exch.DisplayPhrase += F("24493");

                    // Runs before the runway test, so any text it appends comes before the handoff
                    // wording. It may also extend the response phrase.
                    ControllerContributesIfRequiredAvionicsFreqCheck(ref exch, true, fromAirport, false, false);

                    // The aircraft counts as ready to depart when it is near the takeoff position,
                    // on the overrun, or on the runway within 0.2 of the runway's Position. For
                    // example, an aircraft on the runway at 0.15 qualifies, while one at 0.3 that
                    // meets neither other test falls through to the ground or tower branches.
                    if (DataMgr.userAcft.NearTakeoffPosition(ATCMgr.AssignedDepartureRunway) ||
                        DataMgr.userAcft.IsOnOverrun(ATCMgr.AssignedDepartureRunway) ||
                        (DataMgr.userAcft.OnRunway(ATCMgr.AssignedDepartureRunway) && DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedDepartureRunway.Position) < 0.2))
                    {
                        //assign tower controller
                        if (ControllerIsTower() == false)
                        {
                            // Tower, then departure, then center are tried in turn, and the first
                            // successful assignment returns at once. Only the tower handoff passes
                            // true as SetATCController's third argument and skips F("22293"). If
                            // all three fail, control falls through to the final return with the
                            // state still readback-correct.
                            if (ATCMgr.AssignTowerController(fromAirport))
                            {
                                SetATCController(ATCMgr.AssignedController, ref exch, true, true);
                                DataMgr.FltStateMgr.State = FlightState.AtTakeoffPoint;
                                return exch.InitialPhrase;
                            }
                            else if (ATCMgr.AssignDepartureController(fromAirport))
                            {
                                SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                                DataMgr.FltStateMgr.State = FlightState.AtTakeoffPoint;
                                exch.InitialPhrase += F("22293");
                                exch.DisplayPhrase += F("22293");
                                return exch.InitialPhrase;
                            }
                            else if (ATCMgr.AssignCenterController(fromAirport))
                            {
                                SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                                DataMgr.FltStateMgr.State = FlightState.AtTakeoffPoint;
                                exch.InitialPhrase += F("22293");
                                exch.DisplayPhrase += F("22293");
                                return exch.InitialPhrase;
                            }
                        }
                        else
                        {
                            // Already on tower, so there is no handoff, only the takeoff-point
                            // state and wording.
                            DataMgr.FltStateMgr.State = FlightState.AtTakeoffPoint;
                            exch.InitialPhrase += F("22830");
                            exch.DisplayPhrase += F("22830");

                            // Chooses F("22935") when the response is still just F("11"), meaning
                            // the frequency check added nothing. Otherwise it chooses F("22950").
                            if (exch.ResponsePhrase.Trim() == F("11"))
                            {
                                exch.ResponsePhrase += F("22935");
                                exch.DisplayResponsePhrase += F("22935");
                            }
                            else
                            {
                                exch.ResponsePhrase += F("22950");
                                exch.DisplayResponsePhrase += F("22950");
                            }
                        }
                    }

                    else if (fromAirport.GroundControllers.Count > 0)
                    {
                        // On an information-type frequency, the tower is assigned first when the
                        // airport has one. The ground assignment below still runs, because that
                        // controller is not ground.
                        if (new[] { ATCCtlrType.Information, ATCCtlrType.Info_FIS }.Contains(ATC._Type))
                        {
                            if (fromAirport.TowerControllers.Count > 0)
                                ATCMgr.AssignTowerController(fromAirport);
                        }

                        // When not already on ground, hands off to ground. The wording depends on
                        // whether the call sign type is Airline, and both variants end with the
                        // salutation.
                        if (ATC.IsEquivalentType(ATCCtlrType.Ground, false) == false)
                        {
                            ATCMgr.AssignGroundController(fromAirport);
                            SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                            if (DataMgr.userAcft.acftProfile.callSignType == CallSignType.Airline)
                            {
                                exch.InitialPhrase += F("24635") + salutation;
                                exch.DisplayPhrase += F("24635") + salutation;
                            }
                            else
                            {
                                exch.InitialPhrase += F("24686") + salutation;
                                exch.DisplayPhrase += F("24686") + salutation;
                            }
                        }
                        else
                        {
                            // Already on ground, so there is no handoff and the salutation is not
                            // used.
                            if (DataMgr.userAcft.acftProfile.callSignType == CallSignType.Airline)
                            {
                                exch.InitialPhrase += F("24729");
                                exch.DisplayPhrase += F("24729");
                            }
                            else
                            {
                                exch.InitialPhrase += F("24820");
                                exch.DisplayPhrase += F("24820");
                            }
                        }
                    }

                    else if (fromAirport.TowerControllers.Count > 0)
                    {
                        // Airport with tower but no ground controllers: same pattern as the ground
                        // case, using the tower.
                        if (ControllerIsTower() == false)
                        {
                            ATCMgr.AssignTowerController(fromAirport);
                            SetATCController(ATCMgr.AssignedController, ref exch, false, true);

                            if (DataMgr.userAcft.acftProfile.callSignType == CallSignType.Airline)
                            {
                                exch.InitialPhrase += F("24635") + salutation;
                                exch.DisplayPhrase += F("24635") + salutation;
                            }
                            else
                            {
                                exch.InitialPhrase += F("24686") + salutation;
                                exch.DisplayPhrase += F("24686") + salutation;
                            }
                        }
                        else
                        {
                            if (DataMgr.userAcft.acftProfile.callSignType == CallSignType.Airline)
                            {
                                exch.InitialPhrase += F("24729");
                                exch.DisplayPhrase += F("24729");
                            }
                            else
                            {
                                exch.InitialPhrase += F("24820");
                                exch.DisplayPhrase += F("24820");
                            }
                        }
                    }
                }


                else if (DataMgr.userAcft.OnGround == true && fromAirport.DepartureControllers.Count > 0)
                {
                    // Reached on the ground when the airport has neither ground nor tower
                    // controllers, or when tuned to center or radar control. Departure controllers
                    // are preferred here.
                    exch.InitialPhrase += F("24912");
                    exch.DisplayPhrase += F("24912");

                    // Non-IFR plans get only the common piece above and no handoff.
                    if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                    {
                        // Hands off to departure unless the current controller is already
                        // equivalent. Each variant extends both the initial and the response
                        // phrases.
                        if (ATC.IsEquivalentType(ATCCtlrType.Departure, false) == false)
                        {
                            ATCMgr.AssignDepartureController(fromAirport);
                            SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                            exch.InitialPhrase += F("24951");
                            exch.ResponsePhrase += F("22293");

                            exch.DisplayPhrase += F("24951");
                            exch.DisplayResponsePhrase += F("22293");
                        }
                        else
                        {
                            exch.InitialPhrase += F("25048");
                            exch.ResponsePhrase += F("25167");

                            exch.DisplayPhrase += F("25048");
                            exch.DisplayResponsePhrase += F("25167");
                        }
                    }
                }

                else if (DataMgr.userAcft.OnGround == true && fromAirport.NearestCenterController != null)
                {
                    // Same structure as the departure case, but using the airport's nearest center
                    // controller.
                    exch.InitialPhrase += F("24912");
                    exch.DisplayPhrase += F("24912");

                    if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                    {
                        if (ATC.IsEquivalentType(ATCCtlrType.Center, false) == false)
                        {
                            ATCMgr.AssignCenterController(fromAirport);
                            SetATCController(ATCMgr.AssignedController, ref exch, false, true);

                            exch.InitialPhrase += F("24951");
                            exch.ResponsePhrase += F("22293");

                            exch.DisplayPhrase += F("24951");
                            exch.DisplayResponsePhrase += F("22293");
                        }
                        else
                        {
                            exch.InitialPhrase += F("25048");
                            exch.ResponsePhrase += F("25167");

                            exch.DisplayPhrase += F("25048");
                            exch.DisplayResponsePhrase += F("25167");
                        }
                    }
                }
                else if (DataMgr.userAcft.OnGround == true)
                {
                    // On the ground with no usable controller at all, there is no handoff; IFR
                    // plans just get fixed wording.
                    exch.InitialPhrase += F("24912");
                    exch.DisplayPhrase += F("24912");

                    if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                    {
                        exch.InitialPhrase += F("25183");
                        exch.ResponsePhrase += F("25290");

                        exch.DisplayPhrase += F("25183");
                        exch.DisplayResponsePhrase += F("25290");
                    }
                }

                else if (DataMgr.userAcft.OnGround == false && new[] { ATCCtlrType.Center, ATCCtlrType.Departure, ATCCtlrType.Approach, ATCCtlrType.RadarDirector, ATCCtlrType.RadarControl }.Contains(ATC._Type))
                {
                    // Airborne and on a radar-type frequency: center sets EnRouteIFR, and the
                    // other listed types set DepartureIFR.
                    switch (ATC._Type)
                    {
                        case ATCCtlrType.Center:
                            DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
                            break;
                        case ATCCtlrType.Approach:
                        case ATCCtlrType.Departure:
                        case ATCCtlrType.App_Dep:
                        case ATCCtlrType.RadarDirector:
                        case ATCCtlrType.RadarControl:
                            DataMgr.FltStateMgr.State = FlightState.DepartureIFR;
                            break;
                    }

                    exch.InitialPhrase += F("24912");
                    exch.DisplayPhrase += F("24912");

                    // The flag is added only once, so repeated readbacks do not duplicate it.
                    if (!DataMgr.FltStateMgr.ConditionFlags.Contains(F("893")))
                        DataMgr.FltStateMgr.ConditionFlags.Add(F("893"));

                    // Records altitude, heading and position at clearance time as reference values
                    // in ATCMgr.
                    ATCMgr.LastReportedAltitude = DataMgr.userAcft.AltMSL;
                    ATCMgr.LastReportedHeading = DataMgr.userAcft.MagHeading;
                    ATCMgr.PositionWhenAssignedLastATCCenter = DataMgr.userAcft.Position;

                    // The frequency check is only added below the transition flight level
                    // altitude.
                    if (DataMgr.userAcft.AltMSL < TransitionFlightLevelAltitude)
                    {

                        ControllerContributesIfRequiredAvionicsFreqCheck(ref exch, true, fromAirport, false, false);
                    }
                }
                else
                {
                    // Every other case, such as airborne on tower, ground or information, gets one
                    // fixed piece with no handoff and no further state change.
                    exch.InitialPhrase += F("25383");
                    exch.DisplayPhrase += F("25383");
                }
                // Only the spoken initial phrase is returned; display and response text stay in
                // exch.
                return exch.InitialPhrase;
            }
            catch (Exception ec)
            {
                // exch may be partly filled when this runs, since phrases are appended step by
                // step before the failure.
                logger.Error(F("25557") + ec.ToString());
                return "";
            }

        }
    }
}
