/*
 * Builds the controller's reply to a pilot's IFR clearance request and updates the shared ATC and
 * flight-plan state that later exchanges rely on. ApprovedClrncReq first settles which controller
 * handles the call. It may hand an aircraft on the ground off to a more local controller, and it
 * refuses requests that lack a usable filed plan. It then fills four parallel phrases on the
 * response (spoken and displayed, initial and readback) piece by piece: destination, SID and
 * route, departure runway, altitude and expected climb, departure frequency and squawk, adding an
 * ATCInfos entry alongside most pieces. Runway, SID, altitude and squawk choices are written into
 * ATCMgr and into the ATC and GPS flight plans, and the flight and plan states advance at the end.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using clr = AtcPhraseology.PhraseologyResources;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using static P2ADataLinq.Data.DataMgr;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {

        /// <summary>
        /// Takes the recognised request and the exchange being built, which is passed by ref. Every
        /// branch writes its text into response, and an early return leaves it holding only the
        /// phrases built so far. The order of the blocks matters: controller selection and the plan
        /// checks come before any runway, SID or altitude is assigned, and the SID is settled
        /// before the runway and altitude steps that read it.
        /// </summary>
        private void ApprovedClrncReq(SpeechInteraction request, ref SpeechExchange response)
        {
            log.Info("P2ATCMgr.Controller.ApprovedClrncReq");
            // OK, it comes from me
            if (ATCMgr.AssignedController == null || ATCMgr.AssignedController.IsEquivalentType(ATCCtlrType.ClearanceDelivery))
            {
                if (ATC.IsEquivalentType(ATCCtlrType.ClearanceDelivery) && ATC.Airport != null && ATC.Airport.GroundControllers.Count == 0 && ATC.Airport.TowerControllers.Count == 0)
                {
                    ATCMgr.AssignedController = null;
                }
                else
                {
                    ATCMgr.AssignedController = ATC;
                }
            }
            // Every phrase starts from the callsign, and both readbacks also open with the fixed
            // 'Cleared as filed.' text. Each later fragment is appended after the literal ' Clear
            // Prop. ' text.
            response.InitialPhrase = CallSignMgr.SpokenCallSign;
            response.ResponsePhrase = "Cleared as filed. " + CallSignMgr.SpokenCallSign;
            response.DisplayPhrase = CallSignMgr.SpokenCallSign;
            response.DisplayResponsePhrase = "Cleared as filed. " + CallSignMgr.SpokenCallSign;
            Airport ap = ATC.Airport;
            // An aircraft on the ground talking to a center, radar, approach or departure station,
            // or any station without an airport, has no local airport to clear from. In that case
            // the ATC plan's departure airport is used, falling back to the aircraft's nearest
            // airport, and a missing ATC plan refuses the request here.
            if (ap == null || (DataMgr.userAcft.OnGround && new[] { ATCCtlrType.Center, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.Approach, ATCCtlrType.Departure }.Contains(ATC._Type)))
            {
                if (DataMgr.ATCFltPlan == null)
                {
                    // Refusal path: the spoken and displayed lines report that no plan is on file,
                    // and the readbacks ask the pilot to file and try again. All four are appended
                    // after the callsign text already present.
                    response.InitialPhrase += " Clear Prop. " + clr.clrNoFlightPlanOnFile;
                    response.ResponsePhrase += " Clear Prop. " + clr.clrFileAndTryAgain;
                    response.DisplayPhrase += " Clear Prop. " + clr.clrNoFlightPlanOnFile;
                    response.DisplayResponsePhrase += " Clear Prop. " + clr.clrFileAndTryAgain;
                    return;
                }
                else if (ATCFltPlan.DepartureAirport != null) { ap = ATCFltPlan.DepartureAirport; }
                else { ap = DataMgr.userAcft.NearestAirport; }
                // The chosen airport is stored in the _airport field as well as in the local ap
                // used further down.
                _airport = ap;
            }
            if (DataMgr.userAcft.OnGround)
            {
                // On the ground, a departure, approach or center station looks for a more local
                // controller at the airport. It tries clearance delivery, then ground, then tower,
                // and for a center only, departure. Each Assign call reports success and leaves
                // its choice in ATCMgr.AssignedController, which ctlr then picks up.
                if (ATC.IsEquivalentType(ATCCtlrType.Departure) || ATC.IsEquivalentType(ATCCtlrType.Approach) || ATC.IsEquivalentType(ATCCtlrType.Center))
                {
                    DataModel.ATCController ctlr = null;
                    if (ATCMgr.AssignClearanceDeliveryController(Airport)) { ctlr = ATCMgr.AssignedController; }
                    else if (ATCMgr.AssignGroundController(Airport)) { ctlr = ATCMgr.AssignedController; }
                    else if (ATCMgr.AssignTowerController(Airport)) { ctlr = ATCMgr.AssignedController; }
                    else if (ATC._Type == ATCCtlrType.Center) { if (ATCMgr.AssignDepartureController(Airport)) { ctlr = ATCMgr.AssignedController; } }
                    // A null ctlr means no local controller could be assigned, so this station
                    // issues the clearance below. A found controller of the same type as this
                    // station also falls through to the clearance.
                    if (ctlr != null)
                    {
                        if (ctlr._Type != ATC._Type)
                        {
                            // Handoff reply: the atcAssignATC template has its ATCType and
                            // Frequency placeholders filled, with spoken forms for speech and the
                            // frequency string for display, followed by clrForIFRClearance. The
                            // readbacks use atcAssignATCReadback, and the method returns before
                            // any clearance text is added or any state changes.
                            response.ATCInfos.Add(Requests.atcNextController(ATCMgr.AssignedController));
                            response.InitialPhrase += " Clear Prop. " + clr.atcAssignATC.Replace("ATCType", ATCMgr.SpokenAssignedController, StringComparison.CurrentCultureIgnoreCase).Replace("Frequency", ATCMgr.SpokenAssignedFreq, StringComparison.CurrentCultureIgnoreCase) + " Clear Prop. " + clr.clrForIFRClearance;
                            response.DisplayPhrase += " Clear Prop. " + clr.atcAssignATC.Replace("ATCType", ATCMgr.SpokenAssignedController, StringComparison.CurrentCultureIgnoreCase).Replace("Frequency", ATCMgr.AssignedFreqStr, StringComparison.CurrentCultureIgnoreCase) + " Clear Prop. " + clr.clrForIFRClearance;
                            // The newly assigned frequency is handed to SetOtherControllerCom1
                            // with an empty first argument, the same way each later clearance item
                            // is handed over.
                            SetOtherControllerCom1("", ATCMgr.AssignedFreq.ToString());
                            response.ResponsePhrase += " Clear Prop. " + clr.atcAssignATCReadback.Replace("ATCType", ATCMgr.AssignedController.SpokenTypeName, StringComparison.CurrentCultureIgnoreCase).Replace("Frequency", ATCMgr.SpokenAssignedFreq, StringComparison.CurrentCultureIgnoreCase);
                            response.DisplayResponsePhrase += " Clear Prop. " + clr.atcAssignATCReadback.Replace("ATCType", ATCMgr.AssignedController.SpokenTypeName, StringComparison.CurrentCultureIgnoreCase).Replace("Frequency", ATCMgr.AssignedFreqStr, StringComparison.CurrentCultureIgnoreCase);
                            return;
                        }
                    }
                }
            }
            // From here the clearance is being issued. VFR flight following is switched off, and
            // its condition flags and watch objects are cleared before the response is marked as
            // an IFR clearance.
            DataMgr.userAcft.VFRFlightFollowingActivated = false;
            ConditionFlags.Clear();
            FlightFollowingWatchObjs.Clear();
            SetOtherControllerCom1("", "");
            response.Type = SpeechExchangeType.IFRClearance;
            // A plan must exist, the request's callsign must be valid, and the plan state must not
            // be below Filed in enum order and must not be Unfiled. The readbacks are replaced
            // rather than appended, so the 'Cleared as filed' text set above is dropped while the
            // initial phrases keep the callsign.
            if (DataMgr.ATCFltPlan == null || CallSignMgr.CallSignIsValid(request.CallSign) == false || ATCFltPlan.State < FltPlanState.Filed || ATCFltPlan.State == FltPlanState.Unfiled)
            {
                response.InitialPhrase += " Clear Prop. " + clr.clrNoFlightPlanOnFile;
                response.ResponsePhrase = " Clear Prop. " + clr.clrFileAndTryAgain;
                response.DisplayPhrase += " Clear Prop. " + clr.clrNoFlightPlanOnFile;
                response.DisplayResponsePhrase = " Clear Prop. " + clr.clrFileAndTryAgain;
                return;
            }
            // A departure code shorter than four characters gets a 'K' prefix, so 'ABC' becomes
            // 'KABC'. The result is used only in the two airport-code comparisons below.
            string depIcao = ATCFltPlan.DepartureAirportICAO;
            if (depIcao.Length < 4) { depIcao = "K" + depIcao; }
            bool skipPlanCheck = false;
            if (ATCFltPlan != null)
            {
                // The plan comparison is relaxed only when the aircraft is on the ground, more
                // than 5 DistanceTo units from the plan's departure airport, and the prefixed
                // departure code differs from the nearest airport's code.
                if (ATCFltPlan.DepartureAirport != null && DataMgr.userAcft.Position.DistanceTo(ATCFltPlan.DepartureAirport.Position) > 5)
                {
                    if (DataMgr.userAcft.OnGround)
                    {
                        if ((depIcao ?? "") != (DataMgr.userAcft.NearestAirport.IcaoCode ?? ""))
                        {
                            // If this station's Airport is set and carries a different code, the
                            // plan is refused as not from this airport and the flight state
                            // returns to Initialized. Otherwise skipPlanCheck lets the clearance
                            // go on without the CloneID comparison.
                            if (Airport != null && Airport.IcaoCode != depIcao)
                            {
                                response.InitialPhrase += " Clear Prop. " + clr.clrFlightPlanNotFromThisAirport;
                                response.ResponsePhrase = " Clear Prop. " + clr.clrFileAndTryAgain;
                                response.DisplayPhrase += " Clear Prop. " + clr.clrFlightPlanNotFromThisAirport;
                                response.DisplayResponsePhrase = " Clear Prop. " + clr.clrFileAndTryAgain;
                                DataMgr.FltStateMgr.State = FlightState.Initialized;
                                return;
                            }
                            skipPlanCheck = true;
                        }
                    }
                }
            }
            if (!skipPlanCheck)
            {
                // The ATC and GPS plans must share a CloneID. When they do and the ATC plan is
                // already Activated or Delivered, it is filed again and validated, so a repeated
                // request starts from a filed plan. A differing CloneID refuses the request as out
                // of date.
                if (ATCFltPlan.CloneID == GPSFltPlan.CloneID)
                {
                    if (ATCFltPlan.State == FltPlanState.Activated || ATCFltPlan.State == FltPlanState.Delivered)
                    {
                        ATCFltPlan.FileFltPlan();
                        ATCFltPlan.Validate();
                    }
                }
                else
                {
                    response.InitialPhrase += " Clear Prop. " + clr.clrFlightPlanOutOfDate;
                    // The readbacks are replaced, and start without the leading space so that
                    // they do not start blank.
                    response.ResponsePhrase = "Clear Prop. " + clr.clrFileAndTryAgain;
                    response.DisplayPhrase += " Clear Prop. " + clr.clrFlightPlanOutOfDate;
                    response.DisplayResponsePhrase = "Clear Prop. " + clr.clrFileAndTryAgain;
                    return;
                }
            }
            // If aircraft is not at the departure airport, set it up
            if (DataMgr.userAcft.OnGround && ATCMgr.AssignedRunway == null)
            {
                // Runway setup applies only to an aircraft on the ground with no runway assigned
                // yet. If the aircraft is on its nearest runway and neither setting forces a
                // runway choice, that runway becomes the planned departure runway, the assigned
                // departure runway and the assigned runway.
                if ((DataMgr.userAcft.OnRunway(DataMgr.userAcft.NearestRunway()) && !AppSettings.ForcePilotRunwaySelection && !AppSettings.ForceDepRwy))
                {
                    ATCMgr.PlannedDepRunway = DataMgr.userAcft.NearestRunway();
                    ATCMgr.AssignedDepartureRunway = ATCMgr.PlannedDepRunway;
                    ATCMgr.AssignedRunway = ATCMgr.PlannedDepRunway;
                    if (ATCMgr.PlannedSID != null)
                    {
                        // A planned SID is swapped for that runway's equivalent, which may differ
                        // from the SID that was planned for another runway.
                        ATCMgr.AssignedSID = ATCMgr.PlannedDepRunway.GetEquivalentSID(ATCMgr.PlannedSID);
                    }
                    else if (AppSettings.ATCAssignsSIDs)
                    {
                        // With no planned SID and AppSettings.ATCAssignsSIDs on, the nearest
                        // airport sets the ATC plan up for departure from this runway. If that
                        // puts a SID on the plan and recommended procedures auto-load, the SID is
                        // copied to the GPS plan, both plans are validated, and the GPS plan
                        // raises an AssignedSID change.
                        DataMgr.userAcft.NearestAirport.SetUpForDeparture(ATCFltPlan, true, ATCMgr.AssignedRunway.Name, true);
                        if (ATCFltPlan.ActiveSID != null)
                        {
                            if (AppSettings.AutoLoadRecommendedProcedures)
                            {
                                GPSFltPlan.ActiveSID = ATCFltPlan.ActiveSID;
                                GPSFltPlan.Validate();
                                ATCFltPlan.Validate();
                                GPSFltPlan.Data_NotifyPropertyChanged(ATCMgr.AssignedSID, "AssignedSID");
                            }
                        }
                    }
                }
                else
                {
                    // When the aircraft is not on a usable runway, a planned departure runway is
                    // adopted together with the planned SID as the assigned ones. Otherwise the
                    // departure airport ap sets the plan up with an empty runway name.
                    if (ATCMgr.PlannedDepRunway != null)
                    {
                        ATCMgr.AssignedDepartureRunway = ATCMgr.PlannedDepRunway;
                        ATCMgr.AssignedRunway = ATCMgr.PlannedDepRunway;
                        ATCMgr.AssignedSID = ATCMgr.PlannedSID;
                    }
                    else
                    {
                        ap.SetUpForDeparture(ATCFltPlan, true, "", false);
                    }
                }
            }
            // The cleared-to destination is recorded in ATCInfos by its ICAO code whichever
            // wording is used below.
            response.ATCInfos.Add(Requests.atcClrCleared(ATCFltPlan.DestinationAirportICAO));
            // If the request has no 'clearance' subject, the spoken ICAO code goes into the speech
            // phrases and the plain code into the display phrases. If the request names the
            // destination by airport or airport name, its spoken name goes into all four phrases.
            // Otherwise the code wording is used.
            if (request.GetSubject("clearance") == null)
            {
                response.InitialPhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase);
                response.ResponsePhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase);
                response.DisplayPhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.IcaoCode, StringComparison.OrdinalIgnoreCase);
                response.DisplayResponsePhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.IcaoCode, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                if (request.GetSubjectValue("destType") == "airport" || request.GetElementValue("destType") == "airportName")
                {
                    response.InitialPhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.SpokenName, StringComparison.OrdinalIgnoreCase);
                    response.ResponsePhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.SpokenName, StringComparison.OrdinalIgnoreCase);
                    response.DisplayPhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.SpokenName, StringComparison.OrdinalIgnoreCase);
                    response.DisplayResponsePhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.SpokenName, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    response.InitialPhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase);
                    response.ResponsePhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.SpokenIcaoCode, StringComparison.OrdinalIgnoreCase);
                    response.DisplayPhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.IcaoCode, StringComparison.OrdinalIgnoreCase);
                    response.DisplayResponsePhrase += " Clear Prop. " + clr.clrClearedTo.Replace("Airport", ATCFltPlan.DestinationAirport.IcaoCode, StringComparison.OrdinalIgnoreCase);
                }
            }
            // The destination value handed to SetOtherControllerCom1 depends on whether the
            // request carried an 'airportName' subject: the ICAO code when it did not, the spoken
            // name when it did.
            if (request.GetSubject("airportName") == null)
            {
                SetOtherControllerCom1("", ATCFltPlan.DestinationAirport.IcaoCode);
            }
            else
            {
                SetOtherControllerCom1("", ATCFltPlan.DestinationAirport.SpokenName);
            }
            // The runway, SID, route and climb wording applies on the ground only. An airborne
            // request goes to the else branch further down and gets just the as-filed text.
            if (DataMgr.userAcft.OnGround)
            {
                // With the departure runway forced, the assigned SID follows the GPS plan's SID,
                // or is cleared when that plan has none, so the SID steps below start from the GPS
                // plan.
                if (AppSettings.ForceDepRwy)
                {
                    if (GPSFltPlan.ActiveSID != null)
                    {
                        ATCMgr.AssignedSID = GPSFltPlan.ActiveSID;
                    }
                    else
                    {
                        ATCMgr.AssignedSID = null;
                    }
                }

                // When ATCMgr assigns SIDs and the ATC plan has no SID, the planned SID is
                // assigned and written to the plan. This happens if it is not yet assigned, or if
                // it differs by name from the one that is.
                if (ATCMgr.ATCAssignsSIDs)
                {
                    log.Info("ATCAssignsSIDs is True");
                    if (ATCFltPlan.ActiveSID == null)
                    {
                        if (((ATCMgr.AssignedSID == null && ATCMgr.PlannedSID != null) || (ATCMgr.AssignedSID != null && ATCMgr.PlannedSID != null && ATCMgr.AssignedSID.Name != ATCMgr.PlannedSID.Name)))
                        {
                            ATCMgr.AssignedSID = ATCMgr.PlannedSID;
                            ATCFltPlan.ActiveSID = ATCMgr.AssignedSID;
                        }
                    }
                    // If the plan still has no SID and the airport has SIDs, departure setup runs
                    // when nothing is assigned. With auto-loading on, the GPS plan then takes the
                    // assigned SID, which may still be null.
                    if (ATCFltPlan.ActiveSID == null)
                    {
                        if (ap.HasSIDs)
                        {
                            if (ATCMgr.AssignedSID == null) { ap.SetUpForDeparture(ATCFltPlan, true, "", false); }
                            if (AppSettings.AutoLoadRecommendedProcedures)
                            {
                                GPSFltPlan.ActiveSID = ATCMgr.AssignedSID;
                                GPSFltPlan.Data_NotifyPropertyChanged(ATCMgr.AssignedSID, "AssignedSID");
                            }
                        }
                    }
                }
                // Nothing is assigned but the plan has a SID. That SID is kept when its runway
                // name matches the assigned runway and no runway is forced. A different assigned
                // runway gets its equivalent of the same SID and transition, which is also written
                // back to the plan.
                if (ATCMgr.AssignedSID == null)
                {
                    if (ATCFltPlan.ActiveSID != null)
                    {
                        if ((ATCMgr.AssignedRunway != null && (ATCMgr.AssignedRunway.Name ?? "") == (ATCFltPlan.ActiveSID.ActiveRunwayName ?? "") && !AppSettings.ForceDepRwy))
                        {
                            ATCMgr.AssignedSID = ATCFltPlan.ActiveSID;
                        }
                        else
                        if ((ATCMgr.AssignedRunway != null && !AppSettings.ForceDepRwy))
                        {
                            ATCMgr.AssignedSID = ATCMgr.AssignedRunway.GetEquivalentSID(ATCFltPlan.ActiveSID.Name, ATCFltPlan.ActiveSID.ActiveTransitionName);
                            ATCFltPlan.ActiveSID = ATCMgr.AssignedSID;
                        }
                        else
                        if ((!AppSettings.ForceDepRwy))
                        {
                            // With no assigned runway, the plan's SID is taken as it is, and its
                            // runway is looked up at ap. A forced departure runway instead leaves
                            // the SID unassigned.
                            ATCMgr.AssignedSID = ATCFltPlan.ActiveSID;
                            ATCMgr.AssignedRunway = ap.GetRunway(ATCMgr.AssignedSID.ActiveRunwayName);
                        }
                        else
                        {
                            ATCMgr.AssignedSID = null;
                        }
                    }
                }
                if (ATCMgr.AssignedSID != null)
                {
                    // An assigned SID becomes the planned SID before any comparison with the
                    // departure runway, so the planned value follows whichever SID ends up
                    // assigned.
                    ATCMgr.PlannedSID = ATCMgr.AssignedSID;
                    if (ATCMgr.AssignedDepartureRunway != null)
                    {
                        // When the assigned departure runway differs from the SID's runway, the
                        // runway wins and the SID is swapped for its equivalent, or dropped if none.
                        if (ATCMgr.AssignedDepartureRunway.Name != ATCMgr.AssignedSID.ActiveRunway.Name)
                        {
                            ATCMgr.AssignedSID = ATCMgr.AssignedDepartureRunway.GetEquivalentSID(ATCMgr.AssignedSID);
                            ATCMgr.PlannedSID = ATCMgr.AssignedSID;
                            // After the swap, and only with auto-loading on, both plans take the
                            // new SID and its runway and are validated. A null equivalent leaves
                            // both plans untouched.
                            if (AppSettings.AutoLoadRecommendedProcedures)
                            {
                                if (ATCMgr.AssignedSID != null)
                                {
                                    GPSFltPlan.DepartureRwy = ATCMgr.AssignedSID.ActiveRunway;
                                    ATCFltPlan.DepartureRwy = ATCMgr.AssignedSID.ActiveRunway;
                                    GPSFltPlan.ActiveSID = ATCMgr.AssignedSID;
                                    ATCFltPlan.ActiveSID = ATCMgr.AssignedSID;
                                    GPSFltPlan.Validate();
                                    ATCFltPlan.Validate();
                                }
                            }
                        }
                    }
                }
                if (ATCMgr.AssignedSID != null)
                {
                    // The departure runway is then taken from the final SID, replacing any runway
                    // assigned earlier.
                    ATCMgr.AssignedDepartureRunway = ATCMgr.AssignedSID.ActiveRunway;
                    // Fly-SID wording is used when the SID has no altitude-constrained waypoints,
                    // or has exactly one whose top altitude is below the plan's first climb
                    // altitude, or when the setting ignores SID altitude restrictions. Any other
                    // SID gets climb-via-SID wording. Speech uses the spoken name and display uses
                    // the spoken display name.
                    if (ATCMgr.AssignedSID.AltitudeConstrainedWpts.Count == 0 || (ATCMgr.AssignedSID.AltitudeConstrainedWpts.Count == 1 && ATCMgr.AssignedSID.AltitudeConstrainedWpts.First().TopAltitude < ATCFltPlan.FirstClimbAltitude) || AppSettings.ATCIgnoresSIDAltitudeRestrictions)
                    {
                        // no anomalies in the SID
                        response.ATCInfos.Add(Requests.atcClrViaSID(ATCMgr.AssignedSID));
                        response.InitialPhrase += " Clear Prop. " + clr.clrFlySID.Replace("SID", ATCMgr.AssignedSID.SpokenName, StringComparison.OrdinalIgnoreCase);
                        response.ResponsePhrase += " Clear Prop. " + clr.clrFlySID.Replace("SID", ATCMgr.AssignedSID.SpokenName, StringComparison.OrdinalIgnoreCase);
                        response.DisplayResponsePhrase += " Clear Prop. " + clr.clrFlySID.Replace("SID", ATCMgr.AssignedSID.SpokenDisplayName, StringComparison.OrdinalIgnoreCase);
                        response.DisplayPhrase += " Clear Prop. " + clr.clrFlySID.Replace("SID", ATCMgr.AssignedSID.SpokenDisplayName, StringComparison.OrdinalIgnoreCase);
                    }
                    else
                    {
                        response.ATCInfos.Add(Requests.atcClrViaSID(ATCMgr.AssignedSID));
                        response.InitialPhrase += " Clear Prop. " + clr.clrClimbViaSID.Replace("SID", ATCMgr.AssignedSID.SpokenName, StringComparison.OrdinalIgnoreCase);
                        response.DisplayPhrase += " Clear Prop. " + clr.clrClimbViaSID.Replace("SID", ATCMgr.AssignedSID.SpokenDisplayName, StringComparison.OrdinalIgnoreCase);
                        response.ResponsePhrase += " Clear Prop. " + clr.clrClimbViaSID.Replace("SID", ATCMgr.AssignedSID.SpokenName, StringComparison.OrdinalIgnoreCase);
                        response.DisplayResponsePhrase += " Clear Prop. " + clr.clrClimbViaSID.Replace("SID", ATCMgr.AssignedSID.SpokenDisplayName, StringComparison.OrdinalIgnoreCase);
                    }
                    // When the GPS plan is not already flying a SID of this name, LoadGrammar is
                    // called with 30 and the call blocks on its result. SetOtherControllerCom1
                    // then receives the SID name.
                    if (GPSFltPlan.ActiveSID == null || GPSFltPlan.ActiveSID.Name != ATCMgr.AssignedSID.Name)
                    {
                        ComChannelMgr.speechRecognizer.LoadGrammar(30).GetAwaiter().GetResult();
                    }
                    SetOtherControllerCom1("", ATCMgr.AssignedSID.Name);
                    // When the route has more than one displayed entry, the SID part simply ends
                    // with then-as-filed.
                    if (ATCFltPlan.DisplayRoute.Count > 1)
                    {
                        response.InitialPhrase += " Clear Prop. " + clr.clrThenAsFiled;
                        response.DisplayPhrase += " Clear Prop. " + clr.clrThenAsFiled;
                        response.ResponsePhrase += " Clear Prop. " + clr.clrThenAsFiled;
                        response.DisplayResponsePhrase += " Clear Prop. " + clr.clrThenAsFiled;
                    }
                    else
                    {
                        // Otherwise the SID's last waypoint is looked up in the displayed route.
                        // The entry after it, skipping one 'DCT' entry, becomes the direct-to fix.
                        // That fix is phonetic in the initial and display phrases and a plain
                        // identifier in both readbacks.
                        var lastWptIndex = ATCFltPlan.DisplayRoute.IndexOf(ATCMgr.AssignedSID.FullWpts.Last());
                        if (lastWptIndex > -1)
                        {
                            if (lastWptIndex < ATCFltPlan.DisplayRoute.Count - 1)
                            {
                                if (ATCFltPlan.DisplayRoute[lastWptIndex + 1].Identifier == "DCT")
                                {
                                    lastWptIndex += 1;
                                }
                                if (lastWptIndex < ATCFltPlan.DisplayRoute.Count - 1)
                                {
                                    response.ATCInfos.Add(Requests.atcFlyDirect(ATCFltPlan.DisplayRoute[lastWptIndex + 1].Identifier));
                                    response.InitialPhrase += " Clear Prop. " + clr.clrThenDirectTo.Replace("Fix", SpeechGenerator.GeneratePhonetic(ATCFltPlan.DisplayRoute[lastWptIndex + 1].Identifier), StringComparison.OrdinalIgnoreCase) + ". ";
                                    response.DisplayPhrase += " Clear Prop. " + clr.clrThenDirectTo.Replace("Fix", SpeechGenerator.GeneratePhonetic(ATCFltPlan.DisplayRoute[lastWptIndex + 1].Identifier), StringComparison.OrdinalIgnoreCase) + ". ";
                                    response.ResponsePhrase += " Clear Prop. " + clr.clrThenDirectTo.Replace("Fix", ATCFltPlan.DisplayRoute[lastWptIndex + 1].Identifier, StringComparison.OrdinalIgnoreCase) + ". ";
                                    response.DisplayResponsePhrase += " Clear Prop. " + clr.clrThenDirectTo.Replace("Fix", ATCFltPlan.DisplayRoute[lastWptIndex + 1].Identifier, StringComparison.OrdinalIgnoreCase) + ". ";
                                }
                                else
                                {
                                    // Only a DCT entry follows the SID's last waypoint, so there
                                    // is no fix to name and then-as-filed is used instead.
                                    response.InitialPhrase += " Clear Prop. " + clr.clrThenAsFiled;
                                    response.DisplayPhrase += " Clear Prop. " + clr.clrThenAsFiled;
                                    response.ResponsePhrase += " Clear Prop. " + clr.clrThenAsFiled;
                                    response.DisplayResponsePhrase += " Clear Prop. " + clr.clrThenAsFiled;
                                }
                            }
                            // Then-as-filed is also appended when two or more entries follow the
                            // index reached, including after a direct-to fix has been named.
                            if (lastWptIndex < ATCFltPlan.DisplayRoute.Count - 2)
                            {
                                response.InitialPhrase += " Clear Prop. " + clr.clrThenAsFiled;
                                response.DisplayPhrase += " Clear Prop. " + clr.clrThenAsFiled;
                                response.ResponsePhrase += " Clear Prop. " + clr.clrThenAsFiled;
                                response.DisplayResponsePhrase += " Clear Prop. " + clr.clrThenAsFiled;

                            }
                        }
                    }
                }
                else
                {
                    // With no SID at all, the route is given simply as filed.
                    response.InitialPhrase += " Clear Prop. " + clr.clrAsFiled;
                    response.DisplayPhrase += " Clear Prop. " + clr.clrAsFiled;
                    response.ResponsePhrase += " Clear Prop. " + clr.clrAsFiled;
                    response.DisplayResponsePhrase += " Clear Prop. " + clr.clrAsFiled;
                }
                // If no runway is assigned yet, the airport sets the plan up for departure when no
                // planned runway exists. The planned runway, which may still be null, then becomes
                // the assigned one.
                if (ATCMgr.AssignedRunway == null)
                {
                    if (DataMgr.ATCFltPlan != null)
                    {
                        if (ATCMgr.PlannedDepRunway == null)
                        {
                            ap.SetUpForDeparture(ATCFltPlan, true, "", false);
                        }
                        ATCMgr.AssignedRunway = ATCMgr.PlannedDepRunway;
                    }
                }
                // The expect-runway line goes only into the initial and display phrases; the
                // readbacks leave it out.
                if (ATCMgr.AssignedRunway != null)
                {
                    ATCMgr.AssignedDepartureRunway = ATCMgr.AssignedRunway;
                    response.ATCInfos.Add(Requests.atcClrDepRwy(ATCMgr.AssignedDepartureRunway));
                    response.InitialPhrase += " Clear Prop. " + clr.clrExpectDepRunway.Replace("Rwy", ATCMgr.AssignedDepartureRunway.SpokenName, StringComparison.OrdinalIgnoreCase) + ". ";
                    response.DisplayPhrase += " Clear Prop. " + clr.clrExpectDepRunway.Replace("Rwy", ATCMgr.AssignedDepartureRunway.RwyName, StringComparison.OrdinalIgnoreCase) + ". ";
                }
            }
            else
            {
                // Airborne request: after the as-filed text, both readbacks are rebuilt as the
                // AckTerm template followed by the whole InitialPhrase. Anything they held before
                // is dropped.
                response.InitialPhrase += " Clear Prop. " + clr.clrAsFiled;
                response.ResponsePhrase = "{{AckTerm|Cleared|LookingFor|GoAhead}}, " + response.InitialPhrase;
                response.DisplayPhrase += " Clear Prop. " + clr.clrAsFiled;
                response.DisplayResponsePhrase = "{{AckTerm|Cleared|LookingFor|GoAhead}}, " + response.InitialPhrase;
            }
            // Step-climb planning runs only for routes with more than two displayed entries, and
            // the first climb altitude is the starting assignment.
            if (ATCFltPlan.DisplayRoute.Count > 2) //7.23.20 Set step climb for high flyers
            {
                DataMgr.ATCFltPlan.CalcStepClimb();
                ATCMgr.AssignedAltitude = DataMgr.ATCFltPlan.FirstClimbAltitude;
                // Aircraft more than 2000 below the first climb altitude: the next assignment
                // equals the assignment when it is below cruise. Otherwise the next assignment is
                // 0 and the high-altitude trigger is recorded, and the assignment is then capped
                // at cruise.
                if (DataMgr.userAcft.AltMSL < ATCMgr.AssignedAltitude - 2000) // 9.18.18
                {
                    if (ATCMgr.AssignedAltitude < DataMgr.ATCFltPlan.CruiseAltitude)
                    {
                        ATCMgr.NextAssignedAltitude = ATCMgr.AssignedAltitude;
                    }
                    else
                    {
                        ATCMgr.NextAssignedAltitude = 0;
                        FltStateMgr.LongHandledTriggers.Add("HIGH ALTITUDE CLEARANCE");
                    }
                    if (ATCMgr.AssignedAltitude > DataMgr.ATCFltPlan.CruiseAltitude)
                    {
                        ATCMgr.AssignedAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
                    }
                    // A non-positive assignment is replaced by a bearing-based altitude worked out
                    // from half the cruise altitude along the route bearing.
                    if (ATCMgr.AssignedAltitude <= 0) { ATCMgr.AssignedAltitude = Helper.CalculateBearingBasedAltitude((DataMgr.ATCFltPlan.CruiseAltitude / 2), DataMgr.ATCFltPlan.RouteBearing, false, true); }
                    // An assignment below departure elevation plus MinEnrouteAGL is set to that
                    // sum rounded to thousands. For example, 1200 plus 3000 is 4200, which gives
                    // 4000.
                    if (ATCMgr.AssignedAltitude < (DataMgr.ATCFltPlan.DepartureAirport.Elevation + ATCMgr.MinEnrouteAGL))
                    {
                        // If we're still under the Min enroute altitude, use that to calc the assignment, 10.24.18
                        ATCMgr.AssignedAltitude = (int)(Math.Round(Conversions.ToSingle((DataMgr.ATCFltPlan.DepartureAirport.Elevation + ATCMgr.MinEnrouteAGL) / 1000), 0) * 1000);
                    }
                }
                else
                {
                    // Aircraft within 2000 of the first climb altitude, or above it: a zero
                    // step-climb increment triggers one more CalcStepClimb. If it is still zero,
                    // the next assignment starts as the current one, and that value stands only
                    // when the assignment equals cruise.
                    if (DataMgr.ATCFltPlan.StepClimbIncrement == 0)
                    {
                        DataMgr.ATCFltPlan.CalcStepClimb();
                    }
                    if (DataMgr.ATCFltPlan.StepClimbIncrement == 0)
                    {
                        ATCMgr.NextAssignedAltitude = ATCMgr.AssignedAltitude;
                    }
                    // An assignment already at cruise records the high-altitude trigger. Otherwise
                    // the next assignment is the current MSL altitude plus the increment.
                    if (ATCMgr.AssignedAltitude == DataMgr.ATCFltPlan.CruiseAltitude) // 10.30.18
                    {
                        FltStateMgr.LongHandledTriggers.Add("HIGH ALTITUDE CLEARANCE");
                    }
                    else
                    {
                        ATCMgr.NextAssignedAltitude = DataMgr.userAcft.AltMSL + DataMgr.ATCFltPlan.StepClimbIncrement;
                    }
                    // The next assignment is capped at cruise and rounded to the nearest thousand
                    // to give the assignment. For example, 8300 plus 4000 is 12300, which becomes
                    // 12000.
                    ATCMgr.NextAssignedAltitude = Math.Min(ATCMgr.NextAssignedAltitude, DataMgr.ATCFltPlan.CruiseAltitude);
                    ATCMgr.AssignedAltitude = (int)(Math.Round(ATCMgr.NextAssignedAltitude / 1000d, 0) * 1000);
                }
            }
            // With a positive assignment, the next assignment mirrors it below cruise and is 0 at
            // or above cruise. SetOtherControllerCom1 then receives the altitude.
            if (ATCMgr.AssignedAltitude > 0)
            {
                if (ATCMgr.AssignedAltitude < DataMgr.ATCFltPlan.CruiseAltitude)
                {
                    ATCMgr.NextAssignedAltitude = ATCMgr.AssignedAltitude;
                }
                else
                {
                    ATCMgr.NextAssignedAltitude = 0;
                }
                SetOtherControllerCom1("", ATCMgr.AssignedAltitude.ToString());
                // At cruise, an airborne aircraft whose RoundAltitude result is under
                // AllowedAltVarianceFt plus 100 gets a maintain-altitude line in all four phrases.
                // It then jumps to Climb_done, skipping the climb and expect-higher wording.
                if (ATCMgr.AssignedAltitude == DataMgr.ATCFltPlan.CruiseAltitude)
                {
                    if (!DataMgr.userAcft.OnGround)
                    {
                        if (Helper.RoundAltitude(DataMgr.userAcft.AltMSL, AppSettings.AllowedAltVarianceFt, TransitionAltitude) < (AppSettings.AllowedAltVarianceFt + 100))
                        {
                            response.ATCInfos.Add(Requests.atcClrHoldAlt());
                            response.InitialPhrase += " Clear Prop. " + clr.altMaintainAltitude.Replace("Alt", ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                            response.ResponsePhrase += " Clear Prop. " + clr.altMaintainAltitude.Replace("Alt", ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                            response.DisplayPhrase += " Clear Prop. " + clr.altMaintainAltitude.Replace("Alt", Helper.CreateAltitudeString(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                            response.DisplayResponsePhrase += " Clear Prop. " + clr.altMaintainAltitude.Replace("Alt", Helper.CreateAltitudeString(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                            goto Climb_done;
                        }
                    }
                }
                // altVar is the number placed in the Time placeholders. It is the climb from
                // departure elevation to the assignment divided by the profile's climb rate,
                // truncated, rounded to a multiple of 5, and at least 2. For example, 5000
                // assigned, 1000 elevation and a rate of 500 give 8, which becomes 10; a result of
                // 2 rounds to 0 and is raised to 2.
                var altVar = Math.Truncate(Conversions.ToDouble((ATCMgr.AssignedAltitude - DataMgr.ATCFltPlan.DepartureAirport.Elevation) / DataMgr.userAcft.acftProfile.ClimbRate));
                altVar = Math.Max(2, (Math.Round(altVar / 5d, 0)) * 5d);
                string spokenAltvar = SpeechGenerator.GenerateNumberPhonetic((int)altVar);
                // With a SID, the altitude goes into the Climb placeholder of
                // clrClimbViaTheDeparture, otherwise into altClimbAndMaintain. Speech uses the
                // spoken altitude and display uses an altitude string.
                if (ATCMgr.AssignedSID != null)
                {
                    response.ATCInfos.Add(Requests.atcClrHoldAlt());
                    response.InitialPhrase += " Clear Prop. " + clr.clrClimbViaTheDeparture.Replace("Climb", ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                    response.ResponsePhrase += " Clear Prop. " + clr.clrClimbViaTheDeparture.Replace("Climb", ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                    response.DisplayPhrase += " Clear Prop. " + clr.clrClimbViaTheDeparture.Replace("Climb", Helper.CreateAltitudeString(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                    response.DisplayResponsePhrase += " Clear Prop. " + clr.clrClimbViaTheDeparture.Replace("Climb", Helper.CreateAltitudeString(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                }
                else
                {
                    response.ATCInfos.Add(Requests.atcClrHoldAlt());
                    response.InitialPhrase += " Clear Prop. " + clr.altClimbAndMaintain.Replace("Climb", ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                    response.ResponsePhrase += " Clear Prop. " + clr.altClimbAndMaintain.Replace("Climb", ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                    response.DisplayPhrase += " Clear Prop. " + clr.altClimbAndMaintain.Replace("Climb", Helper.CreateAltitudeString(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                    response.DisplayResponsePhrase += " Clear Prop. " + clr.altClimbAndMaintain.Replace("Climb", Helper.CreateAltitudeString(ATCMgr.AssignedAltitude, DataMgr.userAcft.CurrentTransitionAltitude, true), StringComparison.OrdinalIgnoreCase) + " Clear Prop. ";
                }
                // On the ground below cruise, the expect-higher-after-departure line goes into all
                // four phrases, and the jump skips the variant that follows.
                if (DataMgr.userAcft.OnGround)
                {
                    if ((ATCMgr.AssignedAltitude < DataMgr.ATCFltPlan.CruiseAltitude))
                    {
                        response.ATCInfos.Add(Requests.atcClrClimbExpect((double?)altVar, 0, "StdClr", ATCInfoType.Altitude));
                        response.InitialPhrase += " Clear Prop. " + clr.clrExpectHigherAfterDeparture.Replace("Time", spokenAltvar, StringComparison.OrdinalIgnoreCase);
                        response.ResponsePhrase += " Clear Prop. " + clr.clrExpectHigherAfterDeparture.Replace("Time", spokenAltvar, StringComparison.OrdinalIgnoreCase);
                        response.DisplayPhrase += " Clear Prop. " + clr.clrExpectHigherAfterDeparture.Replace("Time", altVar.ToString(), StringComparison.OrdinalIgnoreCase);
                        response.DisplayResponsePhrase += " Clear Prop. " + clr.clrExpectHigherAfterDeparture.Replace("Time", altVar.ToString(), StringComparison.OrdinalIgnoreCase);
                        goto Climb_done;
                    }
                }
                // Airborne below cruise, clrExpectHigherClearance is added only to the initial and
                // display phrases.
                if ((ATCMgr.AssignedAltitude < DataMgr.ATCFltPlan.CruiseAltitude))
                {
                    response.ATCInfos.Add(Requests.atcClrClimbExpect((double?)altVar, 0, "StdClr", ATCInfoType.Altitude));
                    response.InitialPhrase += " Clear Prop. " + clr.clrExpectHigherClearance.Replace("Time", spokenAltvar, StringComparison.OrdinalIgnoreCase);
                    response.DisplayPhrase += " Clear Prop. " + clr.clrExpectHigherClearance.Replace("Time", altVar.ToString(), StringComparison.OrdinalIgnoreCase);
                }
            }
        // Both goto jumps land here, so the departure frequency, flight state and squawk steps run
        // on every path that gets this far.
        Climb_done:;
            if (DataMgr.userAcft.OnGround)
            {
                // On the ground, unless this station is a departure station, the pilot is advised
                // of the airport's first departure controller. If the airport has none, the
                // nearest center is used, but not when this station is itself a center. Its name
                // and frequency fill atcAdviseATCFreq, and SetOtherControllerCom1 receives the
                // frequency string and then the type name.
                if (ap != null)
                {
                    if (!ATC.IsEquivalentType(ATCCtlrType.Departure))
                    {
                        ATCController ctlr = null;
                        if (ap.DepartureControllers.Count > 0) { ctlr = ap.DepartureControllers[0]; }
                        else { if (!ATC.IsEquivalentType(ATCCtlrType.Center)) { ctlr = ap.NearestCenterController; } }
                        if (ctlr != null)
                        {
                            response.ATCInfos.Add(Requests.atcClrDepFreq_Controller(ctlr));
                            response.InitialPhrase += " Clear Prop. " + clr.atcAdviseATCFreq.Replace("ATCType", ctlr.SpokenName).Replace("Frequency", SpeechGenerator.GenerateFrequecyPhonetic(ctlr.Freq), StringComparison.OrdinalIgnoreCase) + ". ";
                            response.ResponsePhrase += " Clear Prop. " + clr.atcAdviseATCFreq.Replace("ATCType", ctlr.SpokenName).Replace("Frequency", SpeechGenerator.GenerateFrequecyPhonetic(ctlr.Freq), StringComparison.OrdinalIgnoreCase) + ". ";
                            response.DisplayPhrase += " Clear Prop. " + clr.atcAdviseATCFreq.Replace("ATCType", ctlr.SpokenName).Replace("Frequency", ctlr.FrequencyStr, StringComparison.OrdinalIgnoreCase) + ". ";
                            response.DisplayResponsePhrase += " Clear Prop. " + clr.atcAdviseATCFreq.Replace("ATCType", ctlr.SpokenName).Replace("Frequency", ctlr.FrequencyStr, StringComparison.OrdinalIgnoreCase) + ". ";
                            SetOtherControllerCom1("", ctlr.FrequencyStr);
                            SetOtherControllerCom1("", ctlr.SpokenTypeName);
                        }
                    }
                }
                // A clearance given on the ground moves the flight to FlightPlanDelivered, whether
                // or not a departure controller was found.
                FltStateMgr.State = FlightState.FlightPlanDelivered;
            }
            else
            {
                // Airborne, the flight state follows the station type. Tower, departure and the
                // listed local or combined types give DepartureIFR, while center and radar types
                // give EnRouteIFR. Any other type leaves the state unchanged.
                switch (ATC._Type)
                {
                    case ATCCtlrType.MULTICOM:
                    case ATCCtlrType.UNICOM:
                    case ATCCtlrType.Tower:
                    case ATCCtlrType.Departure:
                    case ATCCtlrType.App_Dep:
                    case ATCCtlrType.Twr_Uni:
                    case ATCCtlrType.Twr_Dep:
                    case ATCCtlrType.Info_Twr:
                    case ATCCtlrType.Info_FIS:
                        {
                            DataMgr.FltStateMgr.State = FlightState.DepartureIFR;
                            break;
                        }

                    case ATCCtlrType.Center:
                    case ATCCtlrType.RadarDirector:
                    case ATCCtlrType.RadarControl:
                        {
                            DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
                            break;
                        }
                }
            }
            // A missing squawk, or one equal to the VFR code, is replaced by a new assignment. The
            // code used from here on is read from ATCMgr.AssignedSquawkCode.
            if (string.IsNullOrEmpty(ATCMgr.AssignedSquawkCode) || ATCMgr.AssignedSquawkCode == ATCMgr.VFRSquawkCode)
            {
                string squawk = ATCMgr.SetAssignedSquawkCode(true);
            }
            // An airborne aircraft not yet showing the assigned code gets the
            // AssignedNewSquawkCode condition flag, which is added only once. On the ground no
            // flag is set.
            if (ATCMgr.AssignedSquawkCode != userAcft.SquawkCode)
            {
                if (!userAcft.OnGround)
                {
                    if (!DataMgr.FltStateMgr.ConditionFlags.Contains("AssignedNewSquawkCode"))
                    {
                        DataMgr.FltStateMgr.ConditionFlags.Add("AssignedNewSquawkCode");
                    }
                }
            }
            // The squawk line closes every clearance that reaches this point. It is spoken with
            // the phonetic code and displayed with the raw code.
            response.ATCInfos.Add(Requests.atcClrSquawkChange(ATCMgr.AssignedSquawkCode));
            response.InitialPhrase += " Clear Prop. " + clr.sqwkSquawk.Replace("Squawk", ATCMgr.SpokenAssignedSquawkCode, StringComparison.OrdinalIgnoreCase) + ". ";
            response.ResponsePhrase += " Clear Prop. " + clr.sqwkSquawk.Replace("Squawk", ATCMgr.SpokenAssignedSquawkCode, StringComparison.OrdinalIgnoreCase) + ". ";
            response.DisplayPhrase += " Clear Prop. " + clr.sqwkSquawk.Replace("Squawk", ATCMgr.AssignedSquawkCode, StringComparison.OrdinalIgnoreCase) + ". ";
            response.DisplayResponsePhrase += " Clear Prop. " + clr.sqwkSquawk.Replace("Squawk", ATCMgr.AssignedSquawkCode, StringComparison.OrdinalIgnoreCase) + ". ";
            SetOtherControllerCom1("", ATCMgr.AssignedSquawkCode);
            // The ATC plan is marked Delivered, which the CloneID branch above refiles if the
            // clearance is requested again. The plan is exported only when the setting asks for
            // it, and a change notification is raised for ATCTimeoutsAllowed.
            DataMgr.ATCFltPlan.State = FltPlanState.Delivered;
            if (AppSettings.ExportClearedFlightPlans) { ExportCurrentFlightPlan(); }
            Data_NotifyPropertyChanged(null, "ATCTimeoutsAllowed");
        }
    }
}
