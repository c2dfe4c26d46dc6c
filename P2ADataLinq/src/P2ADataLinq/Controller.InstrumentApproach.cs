/*
 * Chooses an instrument approach for the destination, installs it in the ATC flight plan and
 * writes the matching clearance text into a speech exchange passed by reference. Each pass works
 * on a clone of DataMgr.ATCFltPlan and hands the result to fltPlanMgr.SetATCFltPlan, so the live
 * plan is swapped whole rather than edited in place. ATCMgr.AssignedApproach and AssignedRunway
 * are shared with the rest of the controller and are set before any phrase is built.
 * ResultsIfAlreadyStarted and InitialCall pick between issuing a new clearance and re-running one
 * that has already started. Any exception is logged and swallowed.
 */
using NLog;
using System;

using System.Linq;
using GMap.NET;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using P2ADataLinq.Utilities;
using GMap.NET.MapProviders;
using System.Windows.Controls;
using System.Windows;
using System.Resources;
using System.Diagnostics.Eventing.Reader;
using System.Xml.Serialization;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {

        /// <summary>
        /// One logger per class, created once; used here for the entry trace and for the swallowed
        /// exception.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set to the flight plan's destination airport only when Airport is null and an ATC flight
        /// plan exists.
        /// </summary>
        private Airport currDepartAirport;
        /// <summary>
        /// With ResultsIfAlreadyStarted false, it appends the clearance text. With it true and
        /// InitialCall true, it re-activates the approach. With it true and InitialCall false, it
        /// only reassigns the approach and flight plan and adds no text. Because exchgAux is passed
        /// by ref, text appended before a failure stays visible to the caller.
        /// </summary>
        private void SetUpInstrumentApproach(ref SpeechExchange exchgAux, bool ResultsIfAlreadyStarted, bool InitialCall, bool ResendLastApproach = false)
        {
            // The catch below logs at Info level and returns, so the caller cannot tell a failed
            // setup from a completed one.
            try
            {
                
                Log.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108025));

                // Filling currDepartAirport does not set Airport, so the check that follows
                // returns whenever Airport was null on entry, leaving exchgAux and the flight plan
                // unchanged.
                if (Airport == null)
                {
                    if(DataMgr.ATCFltPlan != null)
                    {
                        currDepartAirport = DataMgr.ATCFltPlan.DestinationAirport;
                    }
                }

                if(Airport == null)
                {
                    return;
                }

                // Read before any approach is assigned; it is the runway the spoken text names as
                // the airport's IFR arrival runway.
                Runway IFRArivalRwy = Airport.IFRArrivalRunway;

                // A pilot's own VOR, VOR_DME or VORTAC approach is kept only when
                // ForcePilotRunwaySelect is set. Every other case, including no active approach,
                // takes the destination airport's recommended approach for the plan and its
                // approach transition name.
                if (ATCMgr.ForcePilotRunwaySelect && DataMgr.ATCFltPlan.ActiveApproach != null && DataMgr.ATCFltPlan.ActiveApproach.Type.In(P2AEnums.ApproachType.VOR, P2AEnums.ApproachType.VOR_DME, P2AEnums.ApproachType.VORTAC))
                {
                    ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;
                }
                                   
                else
                {
                    ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.DestinationAirport.GetRecommendedApproach(DataMgr.ATCFltPlan, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(23086), DataMgr.ATCFltPlan.ApproachTransName);
                }
               
                // The null-conditional leaves AssignedRunway null when no approach could be
                // recommended.
                ATCMgr.AssignedRunway = ATCMgr.AssignedApproach?._Runway;
                // True only when the pilot already has an active approach and its runway name
                // differs from IFRArivalRwy. For example, an active approach to one runway while
                // the arrival runway is another gives true and selects the two-runway wording
                // below.
                bool RwyIsDifferent = DataMgr.ATCFltPlan.ActiveApproach != null && IFRArivalRwy.Name != DataMgr.ATCFltPlan.ActiveApproach._Runway.Name;
                Log.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(57807));

                // The clone gets the assigned approach and rebuilt routes before activation, so
                // SetATCFltPlan below installs a plan that is already consistent.
                FltPlan newFltPlan = DataMgr.ATCFltPlan.Clone();
                newFltPlan.ActiveApproach = ATCMgr.AssignedApproach;
                newFltPlan.BuildFullAndDisplayRoutes(false);


                // The second ActivateApproach call, using the vectored flag, runs only if the
                // first returns false because of the short-circuit ||. The combined result is
                // discarded.
                _ = newFltPlan.ActivateApproach(ResultsIfAlreadyStarted, false) || newFltPlan.ActivateApproach(ATCMgr.ApproachIsVectored, false);
                DataMgr.fltPlanMgr.SetATCFltPlan(newFltPlan);
                // AssignedRunway was already read from AssignedApproach above. This re-read
                // picks up the runway after ActivateApproach
                // has run.
                if (ATCMgr.AssignedApproach != null)
                {
                    ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
                }

                Wpt ApprTempWP = new Wpt();
                ApprTempWP.Position = DataMgr.userAcft.Position;
                ApprTempWP.TargetAltitude = DataMgr.userAcft.AltMSL;
                ApprTempWP.Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(7724);
                ApprTempWP.OwnerType = WptOwnerType.Temporary;
                ApprTempWP.Type = WptType.UserDefined;
   
                // An approach with no named waypoints is treated like no approach at all and falls
                // through to the text that names only the airport.
                if (ATCMgr.AssignedApproach != null && ATCMgr.AssignedApproach.NamedWpts.Count > 0)
                {
                    // Initial and display phrases are appended to with +=, but each response
                    // phrase is first replaced with = and then extended, so any earlier response
                    // text is discarded.
                    if (ResultsIfAlreadyStarted == false)
                    {
                        // Spoken phrases use SpokenName and display phrases use RwyName, so each
                        // of the four strings is built in parallel. Here the assigned approach's
                        // runway comes first, then the transition if any, then the airport's IFR
                        // arrival runway.
                        if (RwyIsDifferent)
                        {
                            exchgAux.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108058) + ATCMgr.AssignedApproach._Runway.SpokenName;
                            exchgAux.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108107) + ATCMgr.AssignedRunway.SpokenName;
                            exchgAux.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108158) + ATCMgr.AssignedApproach._Runway.RwyName;
                            exchgAux.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108203) + ATCMgr.AssignedRunway.RwyName;
                            if(ATCMgr.AssignedApproach.ActiveTransition != null)
                            {
                                exchgAux.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47128);
                                exchgAux.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47128);
                                exchgAux.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47128);
                                exchgAux.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47128);
                            }

                            exchgAux.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(107740) + IFRArivalRwy.SpokenName;
                            exchgAux.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(107795) + IFRArivalRwy.SpokenName;
                            exchgAux.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(107740) + IFRArivalRwy.RwyName;
                            exchgAux.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(107795) + IFRArivalRwy.RwyName;
                        }
                        else
                        {
                            // Same runway case: the phrases name IFRArivalRwy with its airport.
                            // The display phrase also uses the airport's SpokenName, since no
                            // display name is read for the airport.
                            exchgAux.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108058) + IFRArivalRwy.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(43395) + IFRArivalRwy._Airport.SpokenName;
                            exchgAux.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108107) + ATCMgr.AssignedRunway.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270);
                            exchgAux.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108158) + IFRArivalRwy.RwyName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(43395) + IFRArivalRwy._Airport.SpokenName;
                            exchgAux.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108203) + ATCMgr.AssignedRunway.RwyName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5270);
                            // The transition name is wrapped by the same two fixed pieces in all
                            // four phrases.
                            if (ATCMgr.AssignedApproach.ActiveTransition != null)
                            {
                                exchgAux.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47128);
                                exchgAux.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47128);
                                exchgAux.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47128);
                                exchgAux.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(47128);
                            }
                        }

                        // Only a flight in STARDescent advances to STARArrival when the clearance
                        // is given; every other state is left as it is.
                        if(DataMgr.FltStateMgr.State == P2AEnums.FlightState.STARDescent)
                        {
                            DataMgr.FltStateMgr.State = P2AEnums.FlightState.STARArrival;
                        }
                    }
                    else if(InitialCall)
                    {
                        if(ATCMgr.ApproachIsVectored == false && ResultsIfAlreadyStarted == false)
                        {
                            SetUpNonVectoredApproach();
                            StartNonVectoredApproach(ref exchgAux);
                        }
                        else
                        {
                            // Cloned again from the plan installed above, so SetUpApproach starts
                            // from the freshly activated approach. If it returns false, nothing is
                            // installed, but isStarted below is still set.
                            newFltPlan = DataMgr.ATCFltPlan.Clone();

                            if (newFltPlan.SetUpApproach(ResultsIfAlreadyStarted, InitialCall, ResendLastApproach))
                            {

                                // The vectored test reads the currently installed plan, before the
                                // new clone replaces it.
                                if (DataMgr.ATCFltPlan.isVectoredApproach)
                                {
                                    DataMgr.fltPlanMgr.SetATCFltPlan(newFltPlan);

                                    // Finds the first display leg whose type is AC or HM and makes
                                    // the leg right after it the active sequence leg. If there is
                                    // no such leg, j is -1 and the sequencer is left alone.
                                    int j = DataMgr.ATCFltPlan.DisplayLegs.ToList().FindIndex(leg => leg.LegType.In(FPLegType.AC, FPLegType.HM));
                                    if (j > -1)
                                    {
                                        DataMgr.ATCFltPlan.LegSequencer.SetActiveSequenceLeg(DataMgr.ATCFltPlan.DisplayLegs[j + 1], false, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108025), A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(58406));
                                    }
                                    // ResultsIfAlreadyStarted and InitialCall always hold on this
                                    // path, so in effect the counter is reset to zero only when
                                    // ResendLastApproach is set.
                                    if (ResultsIfAlreadyStarted && ResendLastApproach && InitialCall)
                                    {
                                        DataMgr.FltStateMgr.cDistConditionMet = 0;
                                    }
                                    // Runs after the new plan and active leg are in place, so it
                                    // reads the updated plan.
                                    UpdateApproachUsingDataFromSelA(ref exchgAux);
                                }
                                else
                                {
                                    // For a non-vectored approach, all four phrases are replaced
                                    // outright rather than appended to, and the new plan is
                                    // installed afterwards.
                                    exchgAux.InitialPhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(106872);
                                    exchgAux.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(106955);
                                    exchgAux.DisplayPhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(106872);
                                    exchgAux.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(106955);

                                    DataMgr.fltPlanMgr.SetATCFltPlan(newFltPlan);
                                }
                            }
                        }
                        // Set on every pass through this branch, whether or not SetUpApproach
                        // succeeded.
                        ATCMgr.AssignedApproach.isStarted = true;
                    }
                }
                else
                {
                    // The fallback adds only the airport's spoken name between two fixed pieces,
                    // with no response phrase. The display phrase also uses SpokenName.
                    exchgAux.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108250) + Airport.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(107913);
                    exchgAux.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108250) + Airport.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(107913);
                }
            }
            catch(Exception ex)
            {
                // The exception goes into the log entry, but nothing is rethrown. An ATC flight
                // plan installed before the failure stays in place.
                Log.Info(ex, A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108319));
            }
        }
    }
}
