/*
 * Turns a runway picked by speech into an assigned approach on ATCMgr and the ATC flight plan, and
 * writes the spoken and displayed replies into the speech exchange. SetRunwayFromSpeech handles
 * instrument approaches. It activates the runway's first non-visual approach on the flight plan,
 * then either starts a non-vectored approach or sets up a vectored one on a clone of the plan.
 * SetArrivalRunwayFromSpeech does the same for visual approaches and works out the airport and
 * runway when they are not given. GetIFRApproach returns a runway's preferred IFR approach, or a
 * built visual one in its place. The speech exchange is passed by ref, and both setters catch
 * every exception and only log it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataMgr = P2ADataLinq.Data.DataMgr;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;
using NLog;
using P2ADataLinq.Utilities;

namespace P2ADataLinq
{
    #region Controller

    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Written by both setters when the Airport property reads null, from the runway's airport
        /// or the flight plan's destination.
        /// </summary>
        Airport _Airport;
        #region Logger

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        #endregion


        Approach GetIFRApproach(Airport ap, Runway arrRwy = null)
        {
            _logger.Info("Getting the assigned airport's best IFR approach");

            // A given runway wins, and ap is read only when arrRwy is null.
            Runway rwy = arrRwy != null ? arrRwy : ap.IFRArrivalRunway;
            var approach = rwy.PreferredIFRApproach;
            if (approach == null)
            {
                // The fallback is a visual approach on rwy, the runway asked for. Build is waited on
                // synchronously, which blocks the caller until it finishes.
                approach = new Approach() { Name = "GPS Approach", Type = ApproachType.Visual, ActiveTransitionName = "", RwyName = rwy.Name }; //Just use a Visual.  No changes to plans.
                Task.WaitAll(approach.Build(false));
            }
            return approach;
        }

        /// <summary>
        /// Assigns an instrument approach to specifiedRunway, and builds and announces it when
        /// AllowAutoProfileAdjust is set.
        /// </summary>
        private void SetRunwayFromSpeech(ref SpeechExchange speechExchange, Runway specifiedRunway, bool isManual, bool AllowAutoProfileAdjust, bool IgnoreRotation = false)
        {
            try
            {

                _logger.Info("Building vectored approach to selected runway.");

                // Holds only if the assigned approach's trimmed TypeStr is exactly "vor", "loc" or
                // "ils" (case-sensitive) and its runway name equals the requested one, with null
                // names compared as empty. In that case the approach is kept and not rebuilt.
                bool approachAlreadyAssigned = ATCMgr.AssignedApproach != null && new string[] { "vor", "loc", "ils" }.Contains(ATCMgr.AssignedApproach.TypeStr.Trim()) && (ATCMgr.AssignedApproach.RunwayName ?? "") == (specifiedRunway.Name ?? "");

                if (!approachAlreadyAssigned)
                {
                    if (specifiedRunway == null)
                    {
                        return;
                    }
                    if (this.Airport == null)
                    {
                        _Airport = specifiedRunway._Airport;
                    }

                    // Visual approaches are filtered out, and the first one left is taken below,
                    // so the order of Approaches decides which instrument approach is assigned.
                    List<Approach> newApp = specifiedRunway.Approaches.Where((a) => a.Type != ApproachType.Visual).ToList();
                    if (newApp == null || newApp.Count == 0)
                    {
                        // The initial phrases are appended to, while the responses are replaced.
                        // Speech uses SpokenName and the display uses RwyName.
                        speechExchange.InitialPhrase += "There are no Instrument Approaches for the " + specifiedRunway.SpokenName + " runway at this airport.";
                        speechExchange.ResponsePhrase = "Say again?";

                        speechExchange.DisplayPhrase += "There are no Instrument Approaches for the " + specifiedRunway.RwyName + " runway at this airport.";
                        speechExchange.DisplayResponsePhrase = "Say again?";
                        return;
                    }

                    ATCMgr.AssignedApproach = newApp[0];
                    FltPlan loadedFltPlan = DataMgr.ATCFltPlan;

                    // The approach must be set as active before the routes are rebuilt and it is
                    // activated. The plan is then stored back through the flight plan manager.
                    loadedFltPlan.ActiveApproach = ATCMgr.AssignedApproach;
                    loadedFltPlan.BuildFullAndDisplayRoutes(false);
                    bool success = loadedFltPlan.ActivateApproach(isManual, false, false);
                    DataMgr.fltPlanMgr.SetATCFltPlan(loadedFltPlan);

                    ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
                    ATCMgr.AssignedApproachType = ApproachType.GPS;
                }

                //Now Setup the Approach
                if (ATCMgr.AssignedApproach == null)
                    return;
                // Both the new-assignment and the already-assigned paths reach this point, so
                // runway and type are always taken from the approach itself. This replaces the GPS
                // type set just above.
                ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
                ATCMgr.AssignedApproachType = ATCMgr.AssignedApproach.Type;

                // Without AllowAutoProfileAdjust only the assignment is made: no clearance is
                // spoken and isStarted is not set.
                if (AllowAutoProfileAdjust)
                {
                    // The non-vectored path runs only when ATC is not vectoring and the request is
                    // not manual.
                    if (!ATCMgr.ApproachIsVectored && !isManual)
                    {                        
                        SetUpNonVectoredApproach();
                        StartNonVectoredApproach(ref speechExchange);
                    }
                    else 
                    {
                        // The clone is set up and stored only when SetUpApproach succeeds. On
                        // failure the current ATC plan is left as it was.
                        FltPlan approachPlan = DataMgr.ATCFltPlan.Clone();
                        if (approachPlan.SetUpApproach(true, AllowAutoProfileAdjust, IgnoreRotation))
                        {
                            if (approachPlan.isVectoredApproach)
                            {
                                DataMgr.fltPlanMgr.SetATCFltPlan(approachPlan);
                                // Finds the leg named after the FAR approach transition and makes
                                // the leg after it active. For example, a transition at index 3
                                // activates DisplayLegs[4]. If no leg matches, the index is -1 and
                                // sequencing is left alone.
                                int aduIndex = DataMgr.ATCFltPlan.DisplayLegs.ToList().FindIndex((f) => f.LegName == DataMgr.FltStateMgr.FARApproachTransition);
                                if (aduIndex > -1)
                                {
                                    DataMgr.ATCFltPlan.LegSequencer.SetActiveSequenceLeg(DataMgr.ATCFltPlan.DisplayLegs[aduIndex + 1], false, "ATCController", "SetRunwayFromSpeech");
                                }

                                if (isManual && IgnoreRotation && AllowAutoProfileAdjust)
                                {
                                    // The previous crossing altitude is cleared only for manual
                                    // requests that ignore rotation.
                                    DataMgr.FltStateMgr.PrevApproachPlanXptAlt = 0;
                                }

                                DisplayVectoredApproachClearance(ref speechExchange);
                            }
                            else
                            {
                                // These phrases replace any earlier text instead of appending to
                                // it.
                                speechExchange.InitialPhrase = "Attempting to advise:";
                                speechExchange.ResponsePhrase = "Your approach won't be ready for some time";
                                speechExchange.DisplayPhrase = "Attempting to advise:";
                                speechExchange.DisplayResponsePhrase = "Your approach won't be ready for some time";
                                DataMgr.fltPlanMgr.SetATCFltPlan(approachPlan);
                            }
                        }
                    }
                    //Begin listening for the inevitable crossing of FAF and Runway Heading
                    ATCMgr.AssignedApproach.isStarted = true;
                }
            }
            catch (Exception e)
            {
                // The caller gets the speech exchange as far as it was filled before the error.
                _logger.Error("Error in Controller.SetRunwayFromSpeech " + e.ToString());
            }
        }

        /// <summary>
        /// Assigns a visual approach. The runway comes from specifiedRunway or, when that is null,
        /// the airport's IFR arrival runway.
        /// </summary>
        private void SetArrivalRunwayFromSpeech(ref SpeechExchange speechExchange, Runway specifiedRunway, bool isManual, bool AllowAutoProfileAdjust, bool IgnoreRotation = false)
        {
            try
            {
                // The rebuild is skipped only when a visual approach is already assigned and the
                // assigned runway has the same name as the requested one.
                bool visualApproachAssigned = ATCMgr.AssignedApproach != null && ATCMgr.AssignedApproach.Type == ApproachType.Visual && ATCMgr.AssignedRunway != null && specifiedRunway != null && ATCMgr.AssignedRunway.Name == specifiedRunway.Name;

                if (!visualApproachAssigned)
                {
                    _logger.Info("Building vectored approach to selected runway.");
                    if (Airport == null)
                    {
                        if (DataMgr.ATCFltPlan == null && specifiedRunway == null)
                        {
                            return;
                        }
                    }
                    // The airport is resolved from the given runway first, otherwise from the
                    // flight plan's destination. If it is still null, nothing is assigned.
                    if (Airport == null) 
                    {
                        if (specifiedRunway == null)
                        {
                            if (DataMgr.ATCFltPlan.DestinationAirport != null)
                            {
                                _Airport = DataMgr.ATCFltPlan.DestinationAirport;
                            }
                        }
                        else
                        {
                            _Airport = specifiedRunway._Airport;
                        }
                    }
                    
                    if (Airport == null)
                    {
                        return;
                    }
                    if (specifiedRunway != null)
                    {
                        ATCMgr.AssignedRunway = specifiedRunway;
                    }
                    else
                    {
                        specifiedRunway = Airport.IFRArrivalRunway;
                        ATCMgr.AssignedRunway = specifiedRunway;                    
                    }
                    ATCMgr.AssignedApproachType = ApproachType.Visual;
                    // Records the approach clearance as a handled trigger and stamps the time the
                    // arrival info was delivered.
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("ClearedApproach");
                    DataMgr.FltStateMgr.TimeArrivalInfoDelivered = System.DateTime.Now;

                    // An existing visual approach is kept even if it belongs to another runway. In
                    // that case the non-manual branch below makes its runway the assigned one.
                    if (ATCMgr.AssignedApproach == null || ATCMgr.AssignedApproach.Type != ApproachType.Visual)
                    {
                        ATCMgr.AssignedApproach = ATCMgr.AssignedRunway.GetPreferredVisualApproach();
                    }

                    if (!isManual)
                    {
                        ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
                    }
                    else if (!ATCMgr.IFRArrivalSetupComplete)
                    {
                        // A manual request runs the airport's arrival setup once, until
                        // IFRArrivalSetupComplete is set. The setup is forced by either setting,
                        // and the visual approach is then picked again from the assigned runway.
                        bool success = Airport.SetUpForArrival(DataMgr.ATCFltPlan, true, specifiedRunway.Name, AppSettings.ForcePilotRunwaySelection || AppSettings.ForceArrRwy);
                        ATCMgr.AssignedApproach = ATCMgr.AssignedRunway.GetPreferredVisualApproach();
                    }
                    DataMgr.ATCFltPlan.ActiveApproach = ATCMgr.AssignedApproach;
                }

                // A non-manual request only announces the visual approach, with a ".." separator
                // appended to the existing phrases, and moves to ClearedForApproach without
                // building a profile.
                if (!isManual)
                {
                    speechExchange.InitialPhrase += "..  " + "Expect visual approach " + ATCMgr.AssignedRunway.SpokenName;
                    speechExchange.ResponsePhrase = "Expect visual approach " + ATCMgr.AssignedRunway.SpokenName + ", say again?";

                    speechExchange.DisplayPhrase += "..  " + "Expect visual approach " + ATCMgr.AssignedRunway.RwyName;
                    speechExchange.DisplayResponsePhrase = "Expect visual approach " + ATCMgr.AssignedRunway.RwyName + ", say again?";
                    DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;
                }
                else if (AllowAutoProfileAdjust)
                {
                    if (DataMgr.ATCFltPlan.isVectoredApproach | isManual)
                    {
                        // Unlike SetRunwayFromSpeech, the clone is stored even when SetUpApproach
                        // fails.
                        FltPlan approachPlan = DataMgr.ATCFltPlan.Clone();
                        if (approachPlan.SetUpApproach(isManual, AllowAutoProfileAdjust,IgnoreRotation))
                        {
                            DataMgr.fltPlanMgr.SetATCFltPlan(approachPlan);

                            // Activates the leg after the FAR approach transition, in the same way
                            // as in SetRunwayFromSpeech.
                            int aduIndex = DataMgr.ATCFltPlan.DisplayLegs.ToList().FindIndex((f) => f.LegName == DataMgr.FltStateMgr.FARApproachTransition);
                            if (aduIndex > -1)
                            {
                                DataMgr.ATCFltPlan.LegSequencer.SetActiveSequenceLeg(DataMgr.ATCFltPlan.DisplayLegs[aduIndex + 1], false, "ATCController", "SetArrivalRunwayFromSpeech");
                            }
                            // Marks the newly stored plan as vectored, since the announced
                            // clearance and the VectoredVisualApproach state depend on it.
                            DataMgr.ATCFltPlan.isVectoredApproach = true;

                            if (isManual && IgnoreRotation && AllowAutoProfileAdjust)
                            {
                                DataMgr.FltStateMgr.PrevApproachPlanXptAlt = 0;
                            }
                            DisplayVectoredApproachClearance(ref speechExchange);
                            DataMgr.FltStateMgr.State = FlightState.VectoredVisualApproach;
                            
                        }
                        else
                        {
                            DataMgr.fltPlanMgr.SetATCFltPlan(approachPlan);
                        }
                    }
                    else
                    {
                        speechExchange.InitialPhrase = "Attempting to advise:";
                        speechExchange.ResponsePhrase = "Your approach won't be ready for some time";
                        speechExchange.DisplayPhrase = "Attempting to advise:";
                        speechExchange.DisplayResponsePhrase = "Your approach won't be ready for some time";

                    }
                    // Set after either branch, so the approach counts as started even when setup
                    // failed.
                    ATCMgr.AssignedApproach.isStarted = true;
                }
            }
            catch (Exception e)
            {
                _logger.Error("Error in Controller.SetRunwayFromSpeech " + e.ToString());
            }
        }


    }
    #endregion
}
