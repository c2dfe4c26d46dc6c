/*
 * Turns recognized speech subjects into controller replies: an airport subject ("laa") yields an
 * airport voice report, and a runway subject ("lrwy" for the local departure side, "connrwy" for
 * the arrival side) can change runways or hand the pilot to another controller. Both methods take
 * the parsed SpeechInteraction and a SpeechExchange by ref. They append to InitialPhrase (spoken)
 * and DisplayPhrase (shown), and may set ResponsePhrase and DisplayResponsePhrase. The runway path
 * reads and writes shared state in ATCMgr (assigned controller and runways,
 * ForceDepRwy/ForceArrRwy), the ATC and GPS flight plans in Data.DataMgr, and the
 * _arrivalRunwayRecalculated flag.
 */
using System;
using System.Linq;
using System.Xml.Schema;
using NLog;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Resolves the "laa" subject to an airport and sends that airport's voice report to the
        /// client. With no subject or an empty value it falls back to the Airport property, and if
        /// that is also null nothing is added to the exchange.
        /// </summary>
        private void LoadSubjectAirport(SpeechInteraction si, ref Speech.SpeechExchange se)
        {
            classLogger.Info("LoadSubjectAirport: Enter");

            DataModel.Airport ap = null;
            PhraseSubject sub = si.GetSubject("laa");
            if (sub == null || string.IsNullOrEmpty(sub.Value))
            {
                ap = Airport;
            }
            else
            {
                // Strips a leading "IN THE " only when the value has exactly five space-separated
                // words. For example, "in the alfa bravo charlie" splits into 5 words and becomes
                // "alfa bravo charlie". The replace ignores case and removes every occurrence, and
                // it overwrites sub.Value on the subject object itself.
                if (sub.Value.Split(' ').Count() == 5)
                {
                    if (sub.Value.ToUpper().StartsWith("IN THE "))
                    {
                        sub.Value = sub.Value.Replace("IN THE ", "", StringComparison.OrdinalIgnoreCase);
                    }
                }

                ap = Data.DataMgr.GetAirport(Data.SpeechGenerator.SpokenICAOToLetters(sub.Value));
                // For an unknown airport, the spoken line echoes the heard value in phonetic form
                // and the display line echoes it raw. The method returns without setting any
                // response phrase.
                if (ap == null)
                {
                    se.InitialPhrase += $" I HEARD {Data.SpeechGenerator.GeneratePhonetic(sub.Value)}";
                    se.DisplayPhrase += $" I HEARD {sub.Value}";
                    return;
                }
            }

            if (ap != null)
            {
                // Passes se by ref so the helper can fill in the exchange from the airport and the
                // current ATCInfos. The fixed response that follows asks the pilot to repeat the
                // request.
                var xp = Speech.SpeechHelper.SendAWSvoiceToClient(ref se, ap, se.ATCInfos);
                se.ResponsePhrase = "Say again your request.";
                se.DisplayResponsePhrase = "Say again your request.";
            }
        }

        /// <summary>
        /// Prefers "lrwy" and falls back to "connrwy". The new PhraseSubject holds only a Name and
        /// serves to pick the switch branch. The runway text itself stays in tmp_sub, which is
        /// reassigned to the "connrwy" subject on fallback.
        /// </summary>
        private void LoadSubjectRwy(SpeechInteraction si, ref Speech.SpeechExchange se)
        {
            PhraseSubject sub = null;
            string rwyName = string.Empty;

            var tmp_sub = si.GetSubject("lrwy");
            if ((tmp_sub == null || string.IsNullOrEmpty(tmp_sub.Value)) == true)
            {
                tmp_sub = si.GetSubject("connrwy");
                if (tmp_sub != null && string.IsNullOrEmpty(tmp_sub.Value) == false)
                {
                    sub = new PhraseSubject { Name = "connrwy" };
                    // rwyName is the converted runway name used for lookups and the display text,
                    // while the spoken phrases reuse the raw heard text in tmp_sub.Value.
                    rwyName = Data.SpeechGenerator.SpokenRunwayToRunwayName(tmp_sub.Value, true);
                }
            }
            else if (tmp_sub != null && string.IsNullOrEmpty(tmp_sub.Value) == false)
            {
                sub = new PhraseSubject { Name = "lrwy" };
                rwyName = Data.SpeechGenerator.SpokenRunwayToRunwayName(tmp_sub.Value, true);
            }
            else
            {
                se.InitialPhrase += " I HEARD NOTHING MEANINGFUL";
                se.ResponsePhrase = "PAN PAN, PAN PAN, UNIDENTIFIABLE TRANSMISION; SAY AGAIN";
                se.DisplayPhrase += " I HEARD NOTHING MEANINGFUL";
                se.DisplayResponsePhrase = "PAN PAN, PAN PAN, UNIDENTIFIABLE TRANSMISION; SAY AGAIN";
                return;
            }

            // Reached with sub still null when "lrwy" is empty and "connrwy" is missing or empty.
            // The exchange is then left unchanged.
            if (sub == null)
            {
                return;
            }

            switch (sub.Name ?? "")
            {                
                case "lrwy":
                    classLogger.Info("loading... ROI: runway " + rwyName);
                    // Departure-side runways are looked up at the aircraft's nearest airport, and
                    // without one nothing is said.
                    var ap = Data.DataMgr.userAcft.NearestAirport;
                    if (ap == null)
                    {
                        return;
                    }

                    var rwy = ap.GetRunway(rwyName);

                    // Enters the Ground path only when an ATC plan exists, is not VFR, is either
                    // non-IFR or IFR with an active SID, and the aircraft is neither on the runway
                    // nor near its takeoff position. Every other case falls through to the direct
                    // selection further down.
                    if (Data.DataMgr.ATCFltPlan != null &&
                        Data.DataMgr.ATCFltPlan.Type != P2AEnums.FltPlanType.VFR &&
                        (Data.DataMgr.ATCFltPlan.Type != P2AEnums.FltPlanType.IFR || 
                         Data.DataMgr.ATCFltPlan.ActiveSID != null) && 
                        !Data.DataMgr.userAcft.OnRunway(rwy) && 
                        !Data.DataMgr.userAcft.NearTakeoffPosition(rwy))
                    {
                        // If no Ground controller can be assigned, the break leaves the exchange
                        // as it was.
                        if (!ATCMgr.AssignControllerFor(ap, "Ground", null))
                        {
                            break;
                        }

                        // When the assigned controller's type differs from the current ATC, the
                        // reply is only a handoff that invites the request again. No runway is
                        // changed in that case.
                        if ((ATC.TypeName ?? "") != (ATCMgr.AssignedController.TypeName ?? ""))
                        {
                            LoadSpeechWithControllerInfo(ATCMgr.AssignedController, ref se, false, true);
                            se.ATCInfos.Add(ATCMgr.AssignedController.ToATCInfo());
                            se.InitialPhrase += " GO AHEAD WITH YOUR REQUEST.";
                            se.DisplayPhrase += " GO AHEAD WITH YOUR REQUEST.";
                        }
                        else if (ATCMgr.AssignedRunway == null || (rwyName ?? "") != (ATCMgr.AssignedRunway.Name ?? ""))
                        {
                            if (!Data.DataMgr.userAcft.OnGround)
                            {
                                return;
                            }

                            // The order matters here: the force flag is set, the GPS plan's
                            // departure runway is changed, and a clone of that plan replaces the
                            // ATC plan. The clone is then renamed "ATC" and validated, the change
                            // event is raised, the active waypoint is set from the current
                            // position, and the plan is marked Filed.
                            ATCMgr.ForceDepRwy = true;
                            ap.ChangeDepartureRunway(Data.DataMgr.GPSFltPlan, rwyName, true);
                            Data.DataMgr.fltPlanMgr.SetATCFltPlan(Data.DataMgr.GPSFltPlan.Clone());
                            Data.DataMgr.ATCFltPlan.Identifier = "ATC";
                            Data.DataMgr.ATCFltPlan.Validate();
                            classLogger.Info("Departure Runway has been re-calculated.");
                            Data.DataMgr.globalEvents.gOnATCFlightPlanChanged(Data.DataMgr.ATCFltPlan);
                            Data.DataMgr.ATCFltPlan.SetNearestActiveWpt(Data.DataMgr.userAcft.Position);
                            Data.DataMgr.ATCFltPlan.State = P2AEnums.FltPlanState.Filed;

                            // The new runway is announced only when the re-planned ATC plan has an
                            // active SID. Otherwise the change happens without any added phrase.
                            if (Data.DataMgr.ATCFltPlan.ActiveSID != null)
                            {
                                se.ATCInfos.Add(ATCMgr.AssignedDepartureRunway.ToATCInfo());
                                se.InitialPhrase += $" THE {tmp_sub.Value} IS NOW THE DEPARTURE RUNWAY.";
                                se.ResponsePhrase = "Flight plan amended with the new departure runway.";
                                se.DisplayPhrase += $" THE {rwyName} IS NOW THE DEPARTURE RUNWAY.";
                                se.DisplayResponsePhrase = "Flight plan amended with the new departure runway.";
                            }
                        }
                        else if (!se.InitialPhrase.Contains(" IN USE"))
                        {
                            se.ATCInfos.Add(ATCMgr.AssignedDepartureRunway.ToATCInfo());
                            se.InitialPhrase += $" THE {tmp_sub.Value} IS IN USE.";
                            se.DisplayPhrase += $" THE {rwyName} IS IN USE.";
                        }

                        break;
                    }

                    // Direct path: the heard runway becomes the user-selected departure runway and
                    // is also written to both assigned runways and the ATC plan, if one exists.
                    ATCMgr.ForceDepRwy = true;
                    ap.UserSelectedDepRwy = ap.GetRunway(rwyName);
                    if (ap.UserSelectedDepRwy != null)
                    {
                        ATCMgr.AssignedDepartureRunway = ap.UserSelectedDepRwy;
                        ATCMgr.AssignedRunway = ap.UserSelectedDepRwy;
                        if (Data.DataMgr.ATCFltPlan != null)
                        {
                            Data.DataMgr.ATCFltPlan.DepartureRwy = ATCMgr.AssignedRunway;
                        }

                        se.ATCInfos.Add(ATCMgr.AssignedRunway.ToATCInfo());
                        se.InitialPhrase += $" THE {tmp_sub.Value} IS AVAILABLE";
                        se.DisplayPhrase += $" THE {rwyName} IS AVAILABLE";
                    }
                    else
                    {
                        // On a failed lookup, ATCMgr keeps its earlier assignments. The previous
                        // departure runway, if any, is reported as unchanged.
                        se.InitialPhrase += $" I WAS NOT ABLE TO FIND RUNWAY {tmp_sub.Value}.";
                        se.DisplayPhrase += $" I WAS NOT ABLE TO FIND RUNWAY {rwyName}.";

                        if (ATCMgr.AssignedDepartureRunway != null)
                        {
                            se.ATCInfos.Add(ATCMgr.AssignedDepartureRunway.ToATCInfo());
                            se.InitialPhrase += $" DEPARTURE RUNWAY REMAINS {ATCMgr.AssignedDepartureRunway.SpokenName}See/Or.";
                            se.DisplayPhrase += $" DEPARTURE RUNWAY REMAINS {ATCMgr.AssignedDepartureRunway.RwyName}See/Or.";
                        }
                    }

                    // This test uses ATCMgr.AssignedRunway, which after a failed lookup is still
                    // the earlier assignment or null. Away from the takeoff position and off the
                    // overrun, the Departure controller is chosen, otherwise the Tower.
                    if (!Data.DataMgr.userAcft.NearTakeoffPosition(ATCMgr.AssignedRunway) && 
                        !Data.DataMgr.userAcft.IsOnOverrun(ATCMgr.AssignedRunway))
                    {
                        if (ATCMgr.AssignControllerFor(ap, "Departure", null))
                        {
                            if ((ATC.TypeName ?? "") != (ATCMgr.AssignedController.TypeName ?? ""))
                            {
                                // For a handoff, a random salutation is appended and the pilot is
                                // told to report established. The spoken text uses SpokenFreq and
                                // the display text uses FrequencyStr.
                                var sal = Data.SpeechGenerator.SpokenRandomSalutation(false);
                                LoadSpeechWithControllerInfo(ATCMgr.AssignedController, ref se, false, true);
                                se.ATCInfos.Add(ATCMgr.AssignedController.ToATCInfo());
                                se.InitialPhrase += $" THIS IS CHICAGO APPROACH{sal}";
                                se.ResponsePhrase = $"This is {ATCMgr.AssignedController.SpokenTypeName}. Report established at {ATCMgr.AssignedController.SpokenFreq}.";
                                se.DisplayPhrase += $" THIS IS CHICAGO APPROACH{sal}";
                                se.DisplayResponsePhrase = $"This is {ATCMgr.AssignedController.SpokenTypeName}. Report established at {ATCMgr.AssignedController.FrequencyStr}.";
                            }
                            else
                            {
                                // The controller is unchanged, so the reply is a radar-contact
                                // climb instruction instead of a handoff.
                                se.InitialPhrase += $" THIS IS CHICAGO APPROACH";
                                se.ResponsePhrase =
                                    "Radar contact. Climb and maintain as filed.";
                                se.DisplayPhrase += $" THIS IS CHICAGO APPROACH";
                                se.DisplayResponsePhrase =
                                    "Radar contact. Climb and maintain as filed.";
                            }
                        }
                    }
                    else if (ATCMgr.AssignTowerController(ap))
                    {
                        // The Tower only adds a "go ahead" prompt when the controller actually
                        // changes.
                        if ((ATC.TypeName ?? "") != (ATCMgr.AssignedController.TypeName ?? ""))
                        {
                            LoadSpeechWithControllerInfo(ATCMgr.AssignedController, ref se, false, true);
                            se.ATCInfos.Add(ATCMgr.AssignedController.ToATCInfo());
                            se.InitialPhrase += $" GO AHEAD.";
                            se.DisplayPhrase += $" GO AHEAD.";
                        }
                    }

                    break;

                // Arrival-side runway: the destination of the ATC plan is used when known, else
                // the nearest airport, and without either nothing is said.
                case "connrwy":
                    classLogger.Info("loading... MOI: runway " + tmp_sub.Value);
                    DataModel.Airport connAirport;
                    if (Data.DataMgr.ATCFltPlan != null && Data.DataMgr.ATCFltPlan.DestinationAirport != null)
                    {
                        connAirport = Data.DataMgr.ATCFltPlan.DestinationAirport;
                    }
                    else
                    {
                        connAirport = Data.DataMgr.userAcft.NearestAirport;
                    }

                    if (connAirport == null)
                    {
                        return;
                    }

                    // With no plan or a VFR plan, the heard runway becomes the user-selected
                    // arrival runway and is announced as in use. Only after that is the Approach
                    // controller requested, here with the current ATC passed in where the other
                    // calls pass null.
                    if (Data.DataMgr.ATCFltPlan == null || Data.DataMgr.ATCFltPlan.Type == P2AEnums.FltPlanType.VFR)
                    {
                        ATCMgr.ForceArrRwy = true;
                        connAirport.UserSelectedArrRwy = connAirport.GetRunway(rwyName);
                        if (connAirport.UserSelectedArrRwy != null)
                        {
                            ATCMgr.AssignedRunway = connAirport.UserSelectedArrRwy;
                            se.ATCInfos.Add(ATCMgr.AssignedRunway.ToATCInfo());
                            se.InitialPhrase += $" THE {tmp_sub.Value} IS IN USE.";
                            se.DisplayPhrase += $" THE {rwyName} IS IN USE.";
                            if (ATCMgr.AssignControllerFor(connAirport, "Approach", ATC))
                            {
                                // On a handoff, only a salutation is given. When the controller
                                // stays the same, the pattern direction and runway are added to
                                // ATCInfos and spoken, and the pilot is asked to report the
                                // airport.
                                if ((ATC.TypeName ?? "") != (ATCMgr.AssignedController.TypeName ?? ""))
                                {
                                    var sal = Data.SpeechGenerator.SpokenRandomSalutation(false);
                                    LoadSpeechWithControllerInfo(ATCMgr.AssignedController, ref se, false, true);
                                    se.ATCInfos.Add(ATCMgr.AssignedController.ToATCInfo());
                                    se.InitialPhrase += $" THIS IS MOI APPROACH{sal}.";
                                    se.DisplayPhrase += $" THIS IS MOI APPROACH{sal}.";
                                }
                                else
                                {
                                    se.ATCInfos.Add(ATCMgr.AssignedRunway.ToATCInfo());
                                    se.ATCInfos.Add(ATCMgr.AssignedRunway.PatternDirection.ToATCInfo());
                                    se.InitialPhrase += $" THIS IS MOI APPROACH, {ATCMgr.AssignedRunway.PatternDir} PATTERN RUNWAY {ATCMgr.AssignedRunway.SpokenName}" +
                                                        ".";
                                    se.ResponsePhrase = "Continue present heading and report the airport.";
                                    se.DisplayPhrase += $" THIS IS MOI APPROACH, {ATCMgr.AssignedRunway.PatternDir} PATTERN RUNWAY {ATCMgr.AssignedRunway.RwyName}" +
                                                        ".";
                                    se.DisplayResponsePhrase = "Continue present heading and report the airport.";
                                }
                            }
                        }
                        else
                        {
                            // The runway was not found at the chosen airport, so the pilot is
                            // asked to restate intentions and no controller is assigned.
                            se.InitialPhrase += $" I WAS NOT ABLE TO FIND THE {tmp_sub.Value}.";
                            se.ResponsePhrase = "Please, say again intentions";
                            se.DisplayPhrase += $" I WAS NOT ABLE TO FIND THE {rwyName}.";
                            se.DisplayResponsePhrase = "Please, say again intentions";
                        }
                    }
                    else if (Data.DataMgr.FltStateMgr.LongHandledTriggers.Contains(
                                 "What is your route of flight") &&
                             connAirport.ActiveArrivalRunway(
                                 P2AEnums.FltPlanType.IFR) != null)
                    {
                        ATCMgr.ForceArrRwy = true;
                        connAirport.ChangeArrivalRunway(Data.DataMgr.ATCFltPlan, rwyName, true);
                        Data.DataMgr.ATCFltPlan.Validate();
                        Data.DataMgr.ATCFltPlan.CloningFlightPlan = false;
                        // Setting this flag records that the arrival runway was recomputed from a
                        // pilot request.
                        _arrivalRunwayRecalculated = true;

                        classLogger.Info($"Arrival Runway has been re-calculated.");
                        LoadSpeechWithControllerInfo(ref se);
                    }
                    else if (ATCMgr.AssignControllerFor(connAirport, "Approach", null))
                    {
                        if ((ATC.TypeName ?? "") != (ATCMgr.AssignedController.TypeName ?? ""))
                        {
                            LoadSpeechWithControllerInfo(ATCMgr.AssignedController, ref se, false, true);
                            se.InitialPhrase += " THIS IS MOI APPROACH";
                            se.DisplayPhrase += " THIS IS MOI APPROACH";
                            se.ATCInfos.Add(ATCMgr.AssignedController.ToATCInfo());
                        }
                        else if (ATCMgr.AssignedRunway == null || (rwyName ?? "") != (ATCMgr.AssignedRunway.Name ?? ""))
                        {
                            // The null check on userAcft here guards the OnGround read, and a
                            // grounded aircraft gets no change and no added phrase.
                            if (Data.DataMgr.userAcft != null && !Data.DataMgr.userAcft.OnGround)
                            {
                                if (Data.DataMgr.ATCFltPlan != null)
                                {
                                    ATCMgr.ForceArrRwy = true;
                                    connAirport.ChangeArrivalRunway(Data.DataMgr.ATCFltPlan, rwyName, true);
                                    Data.DataMgr.ATCFltPlan.CloningFlightPlan = false;
                                    _arrivalRunwayRecalculated = true;
                                    classLogger.Info($"Arrival Runway has been re-calculated.");
                                    LoadSpeechWithControllerInfo(ref se);
                                }
                            }
                        }
                    }

                    break;
            }
        }
    }
}
