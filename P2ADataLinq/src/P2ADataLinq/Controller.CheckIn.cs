using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using System.Runtime.CompilerServices;
using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.DataModel;
using System.Windows.Media;
using System.Windows.Threading;
using NLog;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Builds the controller's reply (InitialPhrase/DisplayPhrase) and the pilot's expected
        /// read-back (ResponsePhrase/DisplayResponsePhrase) for a check-in, then records the
        /// contact. The spoken and display strings are always extended together so they stay in
        /// step; spoken forms use SpokenName, display forms use RwyName.
        /// </summary>
        private void BuildPositiveCheck(SpeechInteraction rcvdInteraction, ref SpeechExchange xchg)
        {
            try
            {
                classLogger.Info("Inside positive check");
                //if airport is known, pass it to the ATC manager
                if (Airport != null)
                {
                    ATCMgr.SetAirport(Airport);
                }
                //complete the opening phrase
                if (string.IsNullOrEmpty(xchg.ResponsePhrase))
                {
                    xchg.ResponsePhrase = "if unable";
                    xchg.DisplayResponsePhrase = "if unable";
                }
                if (ATC == null)
                {
                    xchg.InitialPhrase += " last known ATC";
                    xchg.DisplayPhrase += " last known ATC";
                    return;
                }
                //catch all for not tower or app or Center
                else if (ATC.IsTower == false && ATC.IsApproach == false && ATC.IsCenter == false)
                {
                    // Info or FSS controllers go on only when the matching setting lets them act
                    // as tower. Any other non-tower, non-approach, non-center controller gets the
                    // backup phrase and no further handling.
                    if ((AppSettings.InfoActsAsTower == false || ATC.IsInfo == false) && (AppSettings.FSSActsAsTower == false || ATC.IsFSS == false))
                    {
                        classLogger.Info("ATC is not tower or approach and info as atc settings are done say the backup phrase");
                        xchg.InitialPhrase += ", Airport is " + ATC.FullName + " contact ATC, ";
                        xchg.DisplayPhrase += ", Airport is " + ATC.FullName + " contact ATC, ";
                        return;
                    }
                }
                // it is possible that due to order of setting the atc that the airport is null at this point and the current controller is the tower so if the airport is null
                // try to get the airport
                if (Airport == null)
                {
                    // The airport can still be unknown if the controller was set before the
                    // airport. In that case the lookup falls back to the destination in the ATC
                    // flight plan, then the one in the GPS plan.
                    ca81daeb0ccf5c9e2253aee0f4b3deb04 = GetAirport(null, null);
                    if (ca81daeb0ccf5c9e2253aee0f4b3deb04 == null)
                    {
                        if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                        {
                            ca81daeb0ccf5c9e2253aee0f4b3deb04 = DataMgr.ATCFltPlan.DestinationAirport;
                        }
                        else if (DataMgr.GPSFltPlan != null)
                        {
                            if (DataMgr.GPSFltPlan.DestinationAirport != null)
                            {
                                ca81daeb0ccf5c9e2253aee0f4b3deb04 = DataMgr.GPSFltPlan.DestinationAirport;
                            }
                        }
                    }
                }

                //lets add a default response to the pre check just in case the processing doesnt. has to come after the pre check
                if (string.IsNullOrEmpty(xchg.ResponsePhrase))
                {
                    xchg.ResponsePhrase = "if unable";
                    xchg.DisplayResponsePhrase = "if unable";
                    SetDefaultTowerFacility(ref xchg, true, false);
                }

                //now build the positive phrase
                if (ATC.IsTower == false)
                {
                    if (DataMgr.FltStateMgr.State == FlightState.ClearedForApproach)
                    {
                        if (ATC.IsApproach)
                        {
                            //lets check to confirm turn to final is still less than 90 degs away or the next waypoint is on the active transition
                            if ((Math.Abs(ATCMgr.AssignedApproach.TurnToFinalDegrees(DataMgr.ATCFltPlan, null)) < 90) ||
                                ((ATCMgr.AssignedApproach.ActiveTransition != null) && (ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.Contains(DataMgr.ATCFltPlan.NextWpt))))
                            {
                                xchg.InitialPhrase += ", cleared for " + ATCMgr.AssignedApproach.SpokenName;
                                xchg.ResponsePhrase += ", cleared for " + ATCMgr.AssignedApproach.SpokenName;
                                xchg.DisplayPhrase += ", cleared for " + ATCMgr.AssignedApproach.TypeStr + " Runway " + ATCMgr.AssignedRunway.RwyName;
                                xchg.DisplayResponsePhrase += ", cleared for " + ATCMgr.AssignedApproach.TypeStr + " Approach Runway " + ATCMgr.AssignedRunway.RwyName;
                                return;
                            }
                        }

                        // Cleared for the approach and not re-clearing it, a non-tower controller
                        // passes the pilot to the airport's tower controller. The assignment result
                        // decides whether a handoff or an error phrase is produced.
                        if (ATCMgr.AssignTowerController(Airport))
                        {
                            SetATCController(ATCMgr.AssignedController, ref xchg, false, true);
                        }
                        else
                        {
                            // This assigns instead of appending, so the error replaces the whole
                            // opening phrase.
                            xchg.InitialPhrase = ", ATC assignment Error";
                            xchg.DisplayPhrase = ", ATC assignment Error";
                        }
                        return;
                    }
                }

                // Set only when the cleared-for-approach tower reply was built, so the general
                // opening below is not added on top of it.
                bool openingHandled = false;

                //it is a tower
                if (ControllerIsTower())
                {
                    //if the controller is the tower, we are cleared for approach and
                    //  this is the first time this check has been made then provide the approach details
                    if (DataMgr.FltStateMgr.State == FlightState.ClearedForApproach)
                    {
                        // The approach details are given only on the first contact. After the
                        // trigger is recorded, later check-ins skip this block.
                        if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("CommfreqContactTriggered"))
                        {
                            //say this only once.  note that this may not apply to tower only situations (i.e. an fbo with a tower too)
                            if (InitialContactComplete == false)
                            {
                                xchg.InitialPhrase += SpeechGenerator.SpokenRandomGreeting();
                                xchg.DisplayPhrase += SpeechGenerator.SpokenRandomGreeting();
                                InitialContactComplete = true;
                            }
                            // Without an assigned approach there is nothing to clear. Returning
                            // here skips recording the trigger, so the next check-in tries again.
                            if (ATCMgr.AssignedApproach == null) { return; }

                            if (ATCMgr.AssignedApproach != null)
                            {
                                //get the number of aircraft on final
                                int acftOnFinalCount = DataMgr.AITrafficMgr.AITrafficOnFinal.Count();
                                // When there is traffic on final the pilot is sequenced instead of
                                // cleared. With zero aircraft the approach clearance is given
                                // directly.
                                if (acftOnFinalCount > 0)
                                {
                                    xchg.InitialPhrase += ", traffic on final : " + acftOnFinalCount.ToString() + ", number in sequence : " + ATCMgr.AssignedApproach.TypeStr + " Runway " + ATCMgr.AssignedRunway.SpokenName;
                                    xchg.ResponsePhrase += ", traffic on final : " + acftOnFinalCount.ToString() + ", number in sequence : " + ATCMgr.AssignedApproach.TypeStr + " Approach Runway " + ATCMgr.AssignedRunway.SpokenName;
                                    xchg.DisplayPhrase += ", traffic on final : " + acftOnFinalCount.ToString() + ", number in sequence : " + ATCMgr.AssignedApproach.TypeStr + " Runway " + ATCMgr.AssignedRunway.RwyName;
                                    xchg.DisplayResponsePhrase += ", traffic on final : " + acftOnFinalCount.ToString() + ", number in sequence : " + ATCMgr.AssignedApproach.TypeStr + " Approach Runway " + ATCMgr.AssignedRunway.RwyName;
                                }
                                else
                                {
                                    xchg.InitialPhrase += ", cleared for " + ATCMgr.AssignedApproach.TypeStr + " Runway " + ATCMgr.AssignedRunway.SpokenName;
                                    xchg.ResponsePhrase += ", cleared for " + ATCMgr.AssignedApproach.TypeStr + " Approach Runway " + ATCMgr.AssignedRunway.SpokenName;
                                    xchg.DisplayPhrase += ", cleared for " + ATCMgr.AssignedApproach.TypeStr + " Runway " + ATCMgr.AssignedRunway.RwyName;
                                    xchg.DisplayResponsePhrase += ", cleared for " + ATCMgr.AssignedApproach.TypeStr + " Approach Runway " + ATCMgr.AssignedRunway.RwyName;
                                }
                                //details for approach runway selection
                                if (ATCMgr.AssignedApproach.Type != ApproachType.Visual)
                                {
                                    xchg.InitialPhrase += ", on request if specified upon check in";
                                    xchg.ResponsePhrase += ", requesting approach type and runway";
                                    xchg.DisplayPhrase += ", on request if specified upon check in";
                                    xchg.DisplayResponsePhrase += ", requesting approach type and runway";
                                    DataMgr.FltStateMgr.LongHandledTriggers.Add("LearningApproachRunway");
                                }
                                else
                                {
                                    SpeechHelper.SetVFRArrivalRunway(ref xchg, Airport);
                                }
                            }
                            openingHandled = true;
                        }
                    }
                }

                // Runs only when the tower approach block above did not handle the opening and
                // this is the first contact. It covers tower contacts that are not cleared for
                // approach, and non-tower controllers that reach this point (info or FSS acting as
                // tower).
                if (!openingHandled && !DataMgr.FltStateMgr.LongHandledTriggers.Contains("CommfreqContactTriggered"))
                {
                    if (ControllerIsTower())
                    {
                        if (DataMgr.ATCFltPlan != null)
                        {
                            if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR && DataMgr.ATCFltPlan.ActiveApproach != null)
                            {
                                // With no assigned approach yet, the pilot is asked for the
                                // approach type and runway, as for a non-visual approach.
                                if (ATCMgr.AssignedApproach == null || ATCMgr.AssignedApproach.Type != ApproachType.Visual)
                                {
                                    xchg.InitialPhrase += ". Aircraft acquired. on request if specified upon check in";
                                    xchg.DisplayPhrase += ". Aircraft acquired. on request if specified upon check in";
                                    xchg.ResponsePhrase += ", direct to your IAF requesting approach type and runway";
                                    xchg.DisplayResponsePhrase += ", direct to your IAF requesting approach type and runway";
                                }
                                else
                                {
                                    // The single random index picks the same wording for the
                                    // controller's line and for the read-back, so the pilot is
                                    // expected to repeat exactly what was said.
                                    var rnd = Helper.RandomNumber(0, 2);
                                    string[] strExtra = new string[] { "visual approach", "visual pattern", "visual pattern approach" };
                                    xchg.InitialPhrase += ". Aircraft acquired, as scheduled expect " + strExtra[rnd] + " on arrival";
                                    xchg.DisplayPhrase += ". Aircraft acquired, as scheduled expect " + strExtra[rnd] + " on arrival";
                                    xchg.ResponsePhrase += ", roger. direct to your IAF, expecting " + strExtra[rnd] + " on arrival";
                                    xchg.DisplayResponsePhrase += ", roger. direct to your IAF, expecting " + strExtra[rnd] + " on arrival";
                                }
                            }
                            else
                            {
                                // A null flight plan cannot reach this line, because the enclosing
                                // check already required ATCFltPlan to be set. So this branch runs
                                // for a VFR plan, or when the pilot said "vfr" in any case.
                                if ((DataMgr.ATCFltPlan == null) || (DataMgr.ATCFltPlan.Type == FltPlanType.VFR ||
                                    rcvdInteraction.FullText.ToLower().Contains("vfr")))
                                {
                                    //add the runway we are using....
                                    if (ATCMgr.AssignedRunway == null)
                                    {
                                        //get the VFR arrival runway at this airport
                                        ATCMgr.AssignedRunway = Airport.VFRArrivalRunway;
                                    }
                                    xchg.InitialPhrase += ". Aircraft acquired. Be aware of Runway " + ATCMgr.AssignedRunway.SpokenName + " in use, standard VFR pattern procedure";
                                    // This assigns instead of appending, so it replaces the
                                    // default "if unable" read-back, whereas the controller's
                                    // phrases keep their opening.
                                    xchg.ResponsePhrase = ", roger. direct to your IAF. aware of Runway " + ATCMgr.AssignedRunway.SpokenName + " in use, standard VFR pattern procedure";
                                    xchg.DisplayPhrase += ". Aircraft acquired. Be aware of Runway " + ATCMgr.AssignedRunway.RwyName + " in use, standard VFR pattern procedure";
                                    xchg.DisplayResponsePhrase = ", roger. direct to your IAF. aware of Runway " + ATCMgr.AssignedRunway.RwyName + " in use, standard VFR pattern procedure";
                                }
                            }
                        }
                    }
                    else
                    {
                        // For non-tower controllers, "Aircraft acquired" is added only when the
                        // phrase so far holds a valid call sign.
                        if (CallSignMgr.CallSignIsValid(xchg.InitialPhrase))
                        {
                            xchg.InitialPhrase += ". Aircraft acquired";
                            xchg.DisplayPhrase += ". Aircraft acquired";
                            xchg.ResponsePhrase += ", direct to your IAF.";
                            xchg.DisplayResponsePhrase += ", direct to your IAF.";
                        }
                    }
                }


                // lets see if we are using the same frequency as the current pilot ATC - we need to know that we got here and what we are supposed to do
                if (ATCMgr.AssignedFreq == 0.000)
                {
                    //if we don't have any controller defined then set it to the active com controller
                    if (P2ASIM.radioStack.ActiveComCtlr != null)
                    {
                        ATCMgr.AssignedController = P2ASIM.radioStack.ActiveComCtlr;
                    }
                }
                if (P2ASIM.radioStack.ActiveComCtlr != null && ATCMgr.AssignedFreqInt == P2ASIM.radioStack.ActiveComCtlr.FreqInt)
                {
                    //meaning we are already talking to this controller defined in the opening phrase above
                    xchg.Type = SpeechExchangeType.InitialContact;
                }

                // trigger was being hit too often in some cases
                DataMgr.FltStateMgr.LongHandledTriggers.Add("CommfreqContactTriggered");
                return;
            }
            catch (Exception exc)
            {
                classLogger.Error("***Failed to build the positive check: " + exc.ToString());
            }
        }
    }
}
