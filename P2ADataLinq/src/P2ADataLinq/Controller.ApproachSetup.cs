/*
 * Picks an approach for the arrival airport, installs it in the ATC flight plan and writes the
 * matching pilot and controller radio exchange into the caller's SpeechExchange. SetUpApproach
 * gets an approach through ATCMgr and activates it on a clone of DataMgr.ATCFltPlan. It then
 * installs that clone with DataMgr.fltPlanMgr.SetATCFltPlan. When forceNew is false it appends
 * runway, transition and direct-to requests, and when activateApproach is true it starts either a
 * non-vectored approach or the flight plan's own vectored setup. Spoken and display phrases are
 * built side by side: spoken text uses SpokenName and phonetic identifiers, and display text uses
 * RwyName and raw identifiers.
 */
using FSUIPC;
using Microsoft.VisualBasic.Devices;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using SharpDX.Multimedia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Timers;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// forceNew skips all the request phrases and sends activation down the vectored path, and
        /// forceActivate is passed on to the flight plan's SetUpApproach. Any exception is caught
        /// and logged, so the caller gets back whatever phrases were appended before the failure.
        /// </summary>
        private void SetUpApproach(ref SpeechExchange speechExchange, bool forceNew, bool activateApproach, bool forceActivate = false)
        {
            try
            {
                logger.Info("REQUEST: Set up approach");
                // With no airport set yet, the ATC flight plan's destination is used, written
                // through the _Airport backing field; if neither exists, nothing is set up.
                if (Airport == null)
                {
                    if (DataMgr.ATCFltPlan != null)
                    {
                        _Airport = DataMgr.ATCFltPlan.DestinationAirport;
                    }
                }

                if (Airport == null) { return; }
                // The runway is read before a new approach is assigned, so it still holds the
                // earlier runway for the change test and for the phrases below.
                var userRwy = Airport.IFRArrivalRunway;
                if (ATCMgr.ForcePilotRunwaySelect)
                {
                    // When the pilot picks the runway, an active NDB or NDB_DME approach is kept
                    // as it is; any other type, or no active approach, is replaced by the
                    // airport's recommendation.
                    if (DataMgr.ATCFltPlan.ActiveApproach != null && new List<ApproachType> { ApproachType.NDB, ApproachType.NDB_DME }.Contains(DataMgr.ATCFltPlan.ActiveApproach.Type))
                    {
                        ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;
                    }
                    else
                    {
                        ATCMgr.AssignedApproach = Airport.GetRecommendedApproach(DataMgr.ATCFltPlan, "SetUpApproach", DataMgr.ATCFltPlan.ApproachTransName);
                    }
                }
                else
                {
                    ATCMgr.AssignedApproach = Airport.GetRecommendedApproach(DataMgr.ATCFltPlan, "SetUpApproach", DataMgr.ATCFltPlan.ApproachTransName);
                }

                // A null recommendation adds the "no approach available" phrase and returns.
                if (ATCMgr.AssignedApproach == null)
                {
                    speechExchange.InitialPhrase += ". Request approach to " + Airport.SpokenName + ", no approach available.";
                    speechExchange.DisplayPhrase += ". Request approach to " + Airport.SpokenName + ", no approach available.";
                    return;
                }
                ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;

                // Compares the earlier runway with the newly assigned runway.
                bool runwayChanged = userRwy.Name != ATCMgr.AssignedRunway.Name;

                logger.Info("Cleared for approach");

                // Changes are made on a clone and only reach DataMgr when SetATCFltPlan installs
                // it.
                var fltPlan = DataMgr.ATCFltPlan.Clone();
                fltPlan.ActiveApproach = ATCMgr.AssignedApproach;
                fltPlan.BuildFullAndDisplayRoutes(false);
                fltPlan.ActivateApproach(forceNew, false, false);
                DataMgr.fltPlanMgr.SetATCFltPlan(fltPlan);
                if (ATCMgr.AssignedApproach != null)
                {
                    ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
                }
                var wpt = new Data.Wpt();
                wpt.Position = DataMgr.userAcft.Position;
                wpt.TargetAltitude = DataMgr.userAcft.AltMSL;
                wpt.Name = "User";
                wpt.OwnerType = WptOwnerType.Temporary;
                wpt.Type = WptType.UserDefined;
                if (ATCMgr.AssignedApproach != null)
                {
                    if (ATCMgr.AssignedApproach.NamedWpts != null)
                    {
                        // An empty or null NamedWpts list drops through to the "no approach
                        // available" phrase at the end, and this check also keeps the later
                        // First() calls from throwing.
                        if (ATCMgr.AssignedApproach.NamedWpts.Count > 0)
                        {
                            // With forceNew true, the request phrases, the direct-to and the
                            // STARDescent to STARArrival change are all skipped.
                            if (!forceNew)
                            {
                                if (runwayChanged)
                                {
                                    speechExchange.InitialPhrase += ". Request new runway " + ATCMgr.AssignedApproach._Runway.SpokenName;
                                    // ResponsePhrase and DisplayResponsePhrase are assigned rather
                                    // than appended, so any earlier controller reply is replaced,
                                    // while the pilot's InitialPhrase and DisplayPhrase keep
                                    // growing.
                                    speechExchange.ResponsePhrase = "Cleared for approach runway " + ATCMgr.AssignedRunway.SpokenName;
                                    speechExchange.DisplayPhrase += ". Request new runway " + ATCMgr.AssignedApproach._Runway.RwyName;
                                    speechExchange.DisplayResponsePhrase = "Cleared for approach runway " + ATCMgr.AssignedRunway.RwyName;
                                    if (ATCMgr.AssignedApproach.ActiveTransition != null)
                                    {
                                        speechExchange.InitialPhrase += ". Request " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition.";
                                        speechExchange.ResponsePhrase += ". Request " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition.";
                                        speechExchange.DisplayPhrase += ". Request " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition.";
                                        speechExchange.DisplayResponsePhrase += ". Request " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition.";
                                    }
                                    // Here userRwy is the runway held before the change, so the
                                    // pilot asks for clearance naming the old runway after
                                    // requesting the new one.
                                    speechExchange.InitialPhrase += ". Need clearance to " + userRwy.SpokenName;
                                    speechExchange.ResponsePhrase += ". Cleared for " + userRwy.SpokenName;
                                    speechExchange.DisplayPhrase += ". Need clearance to " + userRwy.RwyName;
                                    speechExchange.DisplayResponsePhrase += ". Cleared for " + userRwy.RwyName;
                                }
                                else
                                {
                                    // If the runway is unchanged, the pilot requests the current
                                    // runway, and the controller clears the assigned runway, which
                                    // has the same name.
                                    speechExchange.InitialPhrase += ". Request new runway " + userRwy.SpokenName + " approach to " + userRwy._Airport.SpokenName;
                                    speechExchange.ResponsePhrase = "Cleared for approach runway " + ATCMgr.AssignedRunway.SpokenName + ".";
                                    speechExchange.DisplayPhrase += ". Request new runway " + userRwy.RwyName + " approach to " + userRwy._Airport.SpokenName;
                                    speechExchange.DisplayResponsePhrase = "Cleared for approach runway " + ATCMgr.AssignedRunway.RwyName + ".";
                                    if (ATCMgr.AssignedApproach.ActiveTransition != null)
                                    {
                                        speechExchange.InitialPhrase += ". Request " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition.";
                                        speechExchange.ResponsePhrase += ". Request " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition.";
                                        speechExchange.DisplayPhrase += ". Request " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition.";
                                        speechExchange.DisplayResponsePhrase += ". Request " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition.";
                                    }
                                }
                                // A direct-to is issued only when there is no active STAR and the
                                // approach's first named fix is not already a route waypoint.
                                if (DataMgr.ATCFltPlan.ActiveSTAR == null)
                                {
                                    if (!DataMgr.ATCFltPlan.Route.Wpts.Contains(ATCMgr.AssignedApproach.NamedWpts.First()))
                                    {
                                        // Builds a direct route from the aircraft's position, past
                                        // the plan's next waypoint, to the approach's first fix.
                                        // StartDirectToWait then starts a pause of
                                        // ATCMgr.DirectToPauseSeconds.
                                        var dirResult = ATCMgr.CreateDirectToFPL(DataMgr.ATCFltPlan, DataMgr.userAcft.Position, DataMgr.ATCFltPlan.NextWpt, ATCMgr.AssignedApproach.NamedWpts.First(), false);
                                        speechExchange.InitialPhrase += ". Request direct to " + SpeechGenerator.GeneratePhonetic(ATCMgr.AssignedApproach.NamedWpts.First().Identifier) + ".";
                                        speechExchange.ResponsePhrase += ". Request direct to " + SpeechGenerator.GeneratePhonetic(ATCMgr.AssignedApproach.NamedWpts.First().Identifier) + ".";
                                        speechExchange.DisplayPhrase += ". Request direct to " + ATCMgr.AssignedApproach.NamedWpts.First().Identifier + ".";
                                        speechExchange.DisplayResponsePhrase += ". Request direct to " + ATCMgr.AssignedApproach.NamedWpts.First().Identifier + ".";
                                        DataMgr.FltStateMgr.StartDirectToWait(ATCMgr.DirectToPauseSeconds);
                                    }
                                }

                            // Moves the flight state from STAR descent to STAR arrival. Because
                            // this sits inside the !forceNew block, it never happens on a forced
                            // setup.
                            if (DataMgr.FltStateMgr.State == FlightState.STARDescent)
                            {
                                DataMgr.FltStateMgr.State = FlightState.STARArrival;
                            }

                            }
                            if (activateApproach)
                            {
                                // Example: with forceNew true and activateApproach true, the
                                // non-vectored branch is skipped even when ApproachIsVectored is
                                // false, and the flight plan's SetUpApproach runs instead.
                                if (!ATCMgr.ApproachIsVectored && !forceNew)
                                {
                                    SetUpNonVectoredApproach();
                                    StartNonVectoredApproach(ref speechExchange);
                                }
                                else
                                {
                                    // A fresh clone is taken because DataMgr.ATCFltPlan now holds
                                    // the plan installed above.
                                    fltPlan = DataMgr.ATCFltPlan.Clone();
                                    // When this returns false, nothing is installed and the
                                    // phrases are left as they are.
                                    if (fltPlan.SetUpApproach(forceNew, activateApproach, forceActivate))
                                    {
                                        DataMgr.fltPlanMgr.SetATCFltPlan(fltPlan);
                                        if (DataMgr.ATCFltPlan.isVectoredApproach)
                                        {
                                            DataMgr.fltPlanMgr.SetATCFltPlan(fltPlan);
                                            // Finds the display leg whose fix is the destination
                                            // airport, then makes the leg after it the active
                                            // sequence leg.
                                            var airportIndex = DataMgr.ATCFltPlan.DisplayLegs.ToList().FindIndex(l => l.FPWpt.NamedFix == DataMgr.ATCFltPlan.DestinationAirport);
                                            if (airportIndex > -1)
                                            {
                                                DataMgr.ATCFltPlan.LegSequencer.SetActiveSequenceLeg(DataMgr.ATCFltPlan.DisplayLegs[airportIndex + 1], false, "REQUEST: Set up approach", "Setting to airport leg.", 21240);
                                            }
                                            // The single & evaluates all three flags, so the
                                            // revision number is reset to zero only when forceNew,
                                            // activateApproach and forceActivate are all true.
                                            if (forceNew & activateApproach & forceActivate)
                                            {
                                                DataMgr.FltStateMgr.FlightPlanRevNbr = 0;
                                            }
                                            AnnounceArrivalInformationAndApproach(ref speechExchange);
                                        }
                                        else
                                        {
                                            // The flight plan accepted the setup but did not come
                                            // out vectored, so the phrases are replaced outright
                                            // with these fixed texts and the clone is installed
                                            // again.
                                            speechExchange.InitialPhrase = "Negative speech exchange; Controller.SetUpApproach; ATCFltPlan not set with approach";
                                            speechExchange.ResponsePhrase = "Expect random vectors to ";
                                            speechExchange.DisplayPhrase = "Negative speech exchange; Controller.SetUpApproach; ATCFltPlan not set with approach";
                                            speechExchange.DisplayResponsePhrase = "Expect random vectors to ";
                                            DataMgr.fltPlanMgr.SetATCFltPlan(fltPlan);
                                        }
                                    }
                                }

                                // The approach is marked started whenever activation was
                                // requested, whichever branch ran and whether or not the flight
                                // plan setup succeeded.
                                ATCMgr.AssignedApproach.isStarted = true;
                            }

                            // Returning here keeps the "no approach available" phrase below from
                            // being appended once an approach with named fixes has been handled.
                            return;
                        }
                    }
                }
                // Reached only when the assigned approach has no named waypoints. The flight plan
                // has already been updated with it above.
                speechExchange.InitialPhrase += ". Request approach to " + Airport.SpokenName + ", no approach available.";
                speechExchange.DisplayPhrase += ". Request approach to " + Airport.SpokenName + ", no approach available.";
            }
            catch (Exception ex)
            {
                // Only the log records the failure; the SpeechExchange is not marked, so the
                // caller sees only the phrases built so far.
                logger.Error("SetUpApproach; SpeechExchange: " + ex.ToString());
            }
        }
    }
}
