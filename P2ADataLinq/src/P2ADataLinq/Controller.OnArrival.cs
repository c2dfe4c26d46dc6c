/*
 * Handles a pilot's arrival request and builds the controller's reply into the passed
 * SpeechExchange. It resolves the arrival airport and runway and decides whether the arrival is
 * vectored. It then trims the flight state's long-lived triggers. When the current controller is
 * neither approach nor center and no squawk was spoken, it hands the pilot off and returns early.
 * Otherwise it fills in the flight plan, sets up the approach chosen by the spoken runway keyword,
 * assigns an altitude and moves the flight state to a vectored or descent arrival state.
 */
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static P2ADataLinq.Data.DataMgr;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Most reply text is appended with += to the phrases already in se, so anything a caller
        /// or earlier step put there stays at the front of the reply.
        /// </summary>
        void OnArrival(SpeechInteraction si, ref SpeechExchange se)
        {
            // A flight that was cleared to land and asks for an arrival again is reset first, so
            // later checks on State, such as the ClearedForApproach test in the default case, see
            // Initialized instead.
            if (FltStateMgr.State == FlightState.ClearedToLand)
                FltStateMgr.State = FlightState.Initialized;

            // The method name marks handling in progress. Each return after this point removes it
            // from HandledTriggers, but the HandledCalls entry is kept.
            FltStateMgr.HandledTriggers.Add(MethodBase.GetCurrentMethod().Name);
            HandledCalls.Add(MethodBase.GetCurrentMethod().Name);

            // When the spoken request names no airport the speech data can resolve, the Airport
            // property is used as a fallback.
            Airport ap = GetArrivalAirport(si, St.IFR);

            //  Am I at the current tower's airport?
            if (ap == null)
            {
                if (Airport != null)
                {
                    ap = Airport;
                }
            }

            // With no airport at all, the reply says so and the method returns without changing
            // flight state, controller or flight plan.
            if (ap == null)
            {
                classLogger.Info("No Arrival Airport");
                se.InitialPhrase = "I don't see that airport in my database.";
                se.ResponsePhrase = "";
                se.DisplayPhrase = "I don't see that airport in my database.";
                se.DisplayResponsePhrase = "";
                FltStateMgr.HandledTriggers.Remove(MethodBase.GetCurrentMethod().Name);
                return;
            }

            classLogger.Info("Arrival Airport: ");

            string icaoCode = ap.IcaoCode;
            // Readbacks are cleared before any new reply text is built.
            ClearReadbacks();

            // Any one of these makes the arrival vectored: an ARRIVAL or VISUAL subject was
            // spoken, an IFR arrival was already granted, the flight is in a missed approach, or
            // the flight plan or its active approach is marked vectored.
            bool isVectored = si.GetSubject(DataContract.Subject.ARRIVAL) != null ||
                si.GetSubject(DataContract.Subject.VISUAL) != null ||
                FltStateMgr.LongHandledTriggers.Any(xx => xx == St.IFRArrivalGranted) ||
                FltStateMgr.State == FlightState.MissedApproach ||
                (ATCFltPlan != null && (ATCFltPlan.isVectoredApproach || (ATCFltPlan.ActiveApproach != null && ATCFltPlan.ActiveApproach.isVectored)));

            if (!FltStateMgr.IsStarted)
            {
                FltStateMgr.Start();
            }
            // The vectored flag is also stored on the flight plan, so a later call sees it through
            // the ATCFltPlan check above.
            if (isVectored)
            {
                FltStateMgr.LongHandledTriggers.Add(St.VectoredApproach);
                if (ATCFltPlan != null)
                    ATCFltPlan.isVectoredApproach = true;
            }

            // Only the first word of the runway subject is kept when a space appears after index
            // 1, so a value "ABC DEF" becomes "ABC". A space at index 0 or 1 leaves the value
            // whole. The result is the keyword matched in the switch below.
            string arrRwy = si.GetSubjectValue(DataContract.Subject.RUNWAY) ?? "";
            if (arrRwy.IndexOf(' ') > 1)
            {
                arrRwy = arrRwy.Substring(0, arrRwy.IndexOf(' '));
            }

            //  Set the arrival runway.
            Runway rwy;
            // rwy may be null. It is logged only when found, but it is stored on the flight plan
            // and ATCMgr either way.
            rwy = GetArrivalRunway(si, St.IFR, ap);
            if(rwy != null)
            {
                classLogger.Info("OnArrival: " + icaoCode + " Arrival " + arrRwy + " " + (rwy?.ToString() == null ? "" : rwy.Name + " - " + isVectored.ToString()));
            }

            #region Assign arrival controller

            // When no controller is assigned yet, this controller becomes the assigned one, so the
            // checks on IsApproach and IsCenter below always have an object.
            if (ATCMgr.AssignedController == null)
                ATCMgr.AssignedController = this.ATC;
            // Whether destination services were used is read before the trigger list is cleared,
            // because clearing drops the DestSvcs entry.
            bool usedDS = FltStateMgr.LongHandledTriggers.Any(x => x == St.DestSvcs);

            // This is a stupid little hack to prevent the arrival atis from disappearing
            List<string> had = FltStateMgr.LongHandledTriggers.Where(x => x == St.ClearedToLand2 || 
            x == St.ClearedToStop || 
            x == FromStr(FlightState.ClearedToLand) || x == FromStr(FlightState.ClearedToStop)).ToList();

            // Only the cleared-to-land and cleared-to-stop entries gathered above survive. Every
            // other long-lived trigger is dropped here, including IFRArrivalGranted and any
            // VectoredApproach added above.
            FltStateMgr.LongHandledTriggers.Clear();
            FltStateMgr.LongHandledTriggers.AddRange(had);

            // Removes duplicates among the kept entries.
            FltStateMgr.LongHandledTriggers = FltStateMgr.LongHandledTriggers.Distinct().ToList();

            // The hand-off tries approach first and then center. If neither assignment succeeds,
            // SetATCController is not called, yet the ATIS info is still added for whatever
            // controller remains assigned.
            if (ATCMgr.AssignedController.IsApproach == false &&
                ATCMgr.AssignedController.IsCenter == false &&
                si.GetSubject(DataContract.Subject.SQUAWK) == null)
            {
                // The two branches differ only in the altimeter reminder that is added when
                // destination services were used.
                if (usedDS)
                {
                    string greet = SpeechGenerator.SpokenRandomSalutation(false);

                    if (ATCMgr.AssignApproachController(ap))
                    {
                        SetATCController(ATCMgr.AssignedController, ref se, false, true);
                    }
                    else if (ATCMgr.AssignCenterController(ap))
                    {
                        SetATCController(ATCMgr.AssignedController, ref se, false, true);
                    }

                    se.InitialPhrase += "  Roger.  Check your altimeter.  " + greet;
                    se.DisplayPhrase += "  Roger.  Check your altimeter.  " + greet;
                    se.ATCInfos.Add(DataContract.Facility.ATIS(ATCMgr.AssignedController));

                    // Setting MissedApproach makes isVectored true on the next arrival request,
                    // through the state test in the isVectored check.
                    FltStateMgr.State = FlightState.MissedApproach;
                    FltStateMgr.HandledTriggers.Remove(MethodBase.GetCurrentMethod().Name);
                    return;
                }
                else
                {
                    string greet = SpeechGenerator.SpokenRandomSalutation(false);

                    if (ATCMgr.AssignApproachController(ap))
                    {
                        SetATCController(ATCMgr.AssignedController, ref se, false, true);
                    }
                    else if (ATCMgr.AssignCenterController(ap))
                    {
                        SetATCController(ATCMgr.AssignedController, ref se, false, true);
                    }

                    se.InitialPhrase += "  Roger.  " + greet;
                    se.DisplayPhrase += "  Roger.  " + greet;
                    se.ATCInfos.Add(DataContract.Facility.ATIS(ATCMgr.AssignedController));

                    FltStateMgr.State = FlightState.MissedApproach;
                    FltStateMgr.HandledTriggers.Remove(MethodBase.GetCurrentMethod().Name);
                    return;
                }
            }
            #endregion Assign arrival controller

            // From here on the current controller is approach or center, or a squawk code was
            // spoken.
            FltStateMgr.LongHandledTriggers.Add(St.LandingApchDataSet);
            // Without a plan or destination, a new plan is created with the arrival airport as
            // both departure and destination.
            if (ATCFltPlan == null || ATCFltPlan.DestinationAirport == null)
            {
                CreateNewATCFltPlan();
                ATCFltPlan.DestinationAirport = ap;
                ATCFltPlan.DepartureAirport = ap;
                ATCFltPlan.DestinationWpt = new Wpt(ap);
            }

            ATCFltPlan.ArrivalRwy = rwy;
            ATCMgr.AssignedArrivalRunway = rwy;   // the landing roll ends off this runway

            // For a runway keyword containing VLNDG, a tower controller assigns the VFR squawk
            // code, and the landing approach is set up with its second argument false instead of
            // true.
            if (arrRwy.Contains(DataContract.Subject.VLNDG))
            {
                if (ATC.IsEquivalentType(ATCCtlrType.Tower))
                    ATCMgr.AssignedSquawkCode = AppSettings.VFRSquawkCode;

                SetUpLandingApproach(ref se, false, false);
            }
            else
            {
                SetUpLandingApproach(ref se, true, false);
            }

            // The keyword picks the approach setup. ILS-type keywords go to the ILS setup, VFR
            // runway and GPS keywords go to the visual setup, and IFR and VOR keywords go to the
            // instrument setup. VFR and NDB keywords get the VFR approach handling.
            switch (arrRwy)
            {
                case DataContract.Subject.ILSRWYSTR:
                case DataContract.Subject.ILSSTR:
                case DataContract.Subject.INSTTR:
                case DataContract.Subject.LOCSTR:
                case DataContract.Subject.GLSSTR:
                    SetUpILSApproach(ref se, rwy, isVectored, true, true);
                    break;
                case DataContract.Subject.VFRRWYSTR:
                case DataContract.Subject.GPSSTR:
                    SetUpVisualApproach(ref se, rwy, isVectored, true, true);
                    break;
                case DataContract.Subject.IFRSTR:
                case DataContract.Subject.VORSTR:
                case DataContract.Subject.VORDMESTR:
                    SetUpInstrumentApproach(ref se, isVectored, true, true);
                    break;
                case DataContract.Subject.VFRSTR:
                case DataContract.Subject.NDBSTR:
                case DataContract.Subject.NDBDMESTR:
                    HandleVFRApproach(ref se, rwy, isVectored);
                    break;
                case DataContract.Subject.INSTRWYSTR:
                    // Same instrument setup as the IFR group, but with the last argument false.
                    // This keyword also skips the altitude assignment after the switch.
                    SetUpInstrumentApproach(ref se, isVectored, true, false);
                    break;
                // A tower sets up pattern entry for the assigned arrival runway, while an approach
                // controller handles a VFR approach forced to vectored. The VFRArrival state set
                // here is replaced by the final state assignment at the end of the method.
                case DataContract.Subject.ARRIVALSTR:
                    if (ATC.IsEquivalentType(ATCCtlrType.Tower))
                    {
                        SetUpVFRPatternEntry(ATCMgr.AssignedArrivalRunway, ref se);
                    }
                    else if (ATC.IsEquivalentType(ATCCtlrType.Approach))
                    {
                        HandleVFRApproach(ref se, rwy, true);
                    }

                    FltStateMgr.State = FlightState.VFRArrival;
                    break;

                // Reached for an empty or unrecognised keyword.
                default:
                    // A clearance is only issued when the speaker is the tower or the airport has
                    // no tower controllers; otherwise nothing is added.
                    if (FltStateMgr.State == FlightState.ClearedForApproach)
                    {
                        if (ControllerIsTower() || ap.TowerControllers.Count == 0)
                        {
                            se.InitialPhrase += "  Cleared for the " + ATCMgr.AssignedApproach.TypeStr + " approach - runway " + ATCMgr.AssignedRunway.SpokenName;
                            se.DisplayPhrase += "  Cleared for the " + ATCMgr.AssignedApproach.TypeStr + " approach - runway " + ATCMgr.AssignedRunway.RwyName;
                            // "and ahead" is added only while the tower has not yet cleared the
                            // pilot ahead.
                            if (ControllerIsTower())
                            {
                                if (!FltStateMgr.LongHandledTriggers.Contains(St.TowerClrAhead))
                                {
                                    se.InitialPhrase += " and ahead";
                                    se.DisplayPhrase += " and ahead";
                                }
                            }
                            se.ATCInfos.Add(DataContract.Facility.APCH(ATCMgr.AssignedApproach.Name));
                            // The default pilot response is set only if nothing earlier set one.
                            // The clearance readback is then appended with a " - " separator in
                            // the tower-not-yet-ahead case, and with two spaces otherwise.
                            if (string.IsNullOrEmpty(se.ResponsePhrase))
                            {
                                se.ResponsePhrase = "Cleared for the Approach - see you in the pattern.";
                                se.DisplayResponsePhrase = "Cleared for the Approach - see you in the pattern.";
                            }
                            if (ControllerIsTower() && !FltStateMgr.LongHandledTriggers.Contains(St.TowerClrAhead))
                            {
                                se.ResponsePhrase += " - Cleared for the " + ATCMgr.AssignedApproach.TypeStr + " approach - runway " + ATCMgr.AssignedRunway.SpokenName;
                                se.DisplayResponsePhrase += " - Cleared for the " + ATCMgr.AssignedApproach.TypeStr + " approach - runway " + ATCMgr.AssignedRunway.RwyName;
                            }
                            else
                            {
                                se.ResponsePhrase += "  Cleared for the " + ATCMgr.AssignedApproach.TypeStr + " approach - runway " + ATCMgr.AssignedRunway.SpokenName;
                                se.DisplayResponsePhrase += "  Cleared for the " + ATCMgr.AssignedApproach.TypeStr + " approach - runway " + ATCMgr.AssignedRunway.RwyName;
                            }

                            // Records that the approach clearance was given.
                            FltStateMgr.LongHandledTriggers.Add(St.ClrForAPCH);
                        }
                    }
                    else
                    {
                        // For a flight in a VFR state, a non-tower controller hands off to the
                        // tower, then CTAF, then UNICOM, in that order of preference. If none
                        // exists, the phrases are replaced outright by the no-frequency message. A
                        // tower sets up pattern entry instead.
                        if (new[] { FlightState.VFRArrival, FlightState.EnRouteVFR, FlightState.DepartureVFR }.Contains(FltStateMgr.State))
                        {
                            if (!ATC.IsEquivalentType(ATCCtlrType.Tower))
                            {
                                if (ATCMgr.AssignTowerController(ap))
                                {
                                    SetATCController(ATCMgr.AssignedController, ref se, false, true);
                                    se.InitialPhrase += "  Roger.  ";
                                    se.DisplayPhrase += "  Roger.  ";
                                    se.ATCInfos.Add(DataContract.Facility.ATIS(ATCMgr.AssignedController));
                                }
                                else if (ATCMgr.AssignController(ATCCtlrType.CTAF, ap))
                                {
                                    se.InitialPhrase += "  " + ATCMgr.AssignedController.SpokenTypeName +
                                        " - Roger - " + ATCMgr.SpokenAssignedFreq + " - traffic.";
                                    se.DisplayPhrase += "  " + ATCMgr.AssignedController.SpokenTypeName +
                                        " - Roger - " + ATCMgr.AssignedController.FrequencyStr + " - traffic.";
                                    se.ATCInfos.Add(DataContract.Facility.ATIS(ATCMgr.AssignedController));
                                }
                                else if (ATCMgr.AssignController(ATCCtlrType.UNICOM, ap))
                                {
                                    se.InitialPhrase += "  " + ATCMgr.AssignedController.SpokenTypeName +
                                        " - Roger - " + ATCMgr.SpokenAssignedFreq + " - traffic.";
                                    se.DisplayPhrase += "  " + ATCMgr.AssignedController.SpokenTypeName +
                                        " - Roger - " + ATCMgr.AssignedController.FrequencyStr + " - traffic.";
                                    se.ATCInfos.Add(DataContract.Facility.ATIS(ATCMgr.AssignedController));
                                }
                                else
                                {
                                    se.InitialPhrase = "There is no local frequency.";
                                    se.DisplayPhrase = "There is no local frequency.";
                                }
                            }
                            else
                            {
                                SetUpVFRPatternEntry(rwy, ref se);
                            }
                        }
                    }
                    break;
            }

            // The altitude step is skipped when the reply already contains an approach clearance
            // phrase, which is matched by the true flag passed to TextMgr.Contains.
            if (arrRwy != DataContract.Subject.INSTRWYSTR)
            {
                if (!TextMgr.Contains(se.InitialPhrase,
                    new[]{
                        St.ClearedToApchApalm,
                        St.ClrApchAlso,
                        St.ClrForThe,
                        St.CLRDForThe
                    }.ToList(),
                    true))
                {
                    // The new altitude is the approach MSA, or else the destination MSA. If
                    // neither exists, NewAssignedAltitude keeps its earlier value before the check
                    // runs.
                    if (ATCMgr.AssignedApproach != null)
                    {
                        ATCMgr.NewAssignedAltitude = ATCMgr.AssignedApproach.MSA;
                    }
                    else if (ATCFltPlan != null)
                    {
                        if (ATCFltPlan.DestinationAirport != null)
                        {
                            ATCMgr.NewAssignedAltitude = ATCFltPlan.DestinationAirport.MSA;
                        }
                    }
                    CheckAssignedAltitude(ref se, true, true, true, false);
                }
            }

            FltStateMgr.HandledTriggers.Remove(MethodBase.GetCurrentMethod().Name);
            // The final state depends only on isVectored, whatever state the switch set. A
            // vectored arrival also records the granted IFR arrival, which makes the next call
            // vectored.
            if (isVectored)
            {
                FltStateMgr.LongHandledTriggers.Add(St.IFRArrivalGranted);
                FltStateMgr.State = FlightState.IFRVectoredArrival;
            }
            else
            {
                FltStateMgr.State = FlightState.APPRDescent;
            }

            // When the assigned frequency is already the active com frequency, the exchange is
            // marked as an initial contact.
            if (ATCMgr.AssignedFreqInt == P2ASIM.radioStack.ActiveComCtlr.FreqInt)
            {
                se.Type = SpeechExchangeType.InitialContact;
            }
        }
    }
}
