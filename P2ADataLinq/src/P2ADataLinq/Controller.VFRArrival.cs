/*
 * Sets up a VFR pattern arrival for the user aircraft and writes the matching controller
 * instruction and pilot readback. It picks a runway, builds a VFR approach to it from the
 * aircraft's current position, makes sure an ATC flight plan exists and points that plan at the
 * approach's waypoints. It then sets the flight state and builds the wording from the name of the
 * plan's next waypoint. State is shared through ATCMgr (assigned runway, approach and approach
 * type) and DataMgr (flight plan, flight state, user aircraft). The order matters: the runway must
 * exist before the approach is built, and the active leg must be set before its waypoint name
 * picks the wording. The text goes into four parallel strings on the SpeechExchange passed by ref:
 * spoken and displayed instruction, and spoken and displayed readback.
 */
using System;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using Microsoft.VisualBasic.CompilerServices;
using NLog;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Gives spEx a VFR arrival, or returns early with spEx untouched when no runway can be
        /// found. When reportNearTraffic is true the arrival is a vectored one; otherwise it is a
        /// normal or flight-following arrival. Spoken strings use the runway's SpokenName and
        /// displayed strings use its RwyName.
        /// </summary>
        private void AssignVFRArrival(
          ref SpeechExchange spEx,
          DataModel.Runway assignedRunway1,
          bool reportNearTraffic)
        {
            // If given a specific runway and the pilot's runway selection is forced, ensure it is applied
            classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108392));
            // The caller's runway is used directly only when runway selection is forced. Otherwise
            // the airport's own VFR arrival runway wins, even if a runway was passed in.
            if (assignedRunway1 != null && ATCMgr.ForcePilotRunwaySelect)
            {
                ATCMgr.AssignedRunway = assignedRunway1;
                // Keeps the airport of the chosen runway in ca81daeb0ccf5c9e2253aee0f4b3deb04
                // along with the runway.
                ca81daeb0ccf5c9e2253aee0f4b3deb04 = assignedRunway1._Airport;
            }
            else
            {
                // The runway's airport is used only when no airport is set. An airport that is
                // already set is kept, even if it differs from the passed runway's airport.
                if (this.Airport == null && assignedRunway1 != null)
                    ca81daeb0ccf5c9e2253aee0f4b3deb04 = assignedRunway1._Airport;    
                // This can still leave AssignedRunway null when no airport is known or the airport
                // has no VFR arrival runway; the check below covers that case.
                ATCMgr.AssignedRunway = this.Airport != null ? this.Airport.VFRArrivalRunway : null;
            }

            // This may occur if the forcePilotRunwaySelect is true but we don't have a suggested lanidng runway
            // eg when user requests a (VFR) vector before reaching and IFR approach & it's not possible to predict a runwway
            if (ATCMgr.AssignedRunway == null)
            {
                // By this point ATCMgr.AssignedRunway has already been written as null. The
                // approach, flight plan, flight state and spEx are all left as they were, so the
                // caller gets no instruction text.
                return;
            }

            // The approach type is set before the approach is built so that both describe a VFR
            // pattern. The approach starts from the aircraft's current position, so its next
            // waypoint depends on where the aircraft is now.
            ATCMgr.AssignedApproachType = ApproachType.VFRPattern;
            ATCMgr.AssignedApproach = ATCMgr.AssignedRunway.CreateVFRApproach(DataMgr.userAcft.Position, ApproachType.VFRPattern);

            // Ensure there is a flight plan to follow
            if (DataMgr.ATCFltPlan == null)
            {
                // A plan is created only when none exists. An existing plan keeps its name and
                // type.
                DataMgr.CreateNewATCFltPlan();
                DataMgr.ATCFltPlan.Name = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108443);
                DataMgr.ATCFltPlan.Type = FltPlanType.VFR;//n.b this will overwrite any IFR flavour
            }

            // Assign the appriate series of waypoints to the Flightplan
            classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(57807));
            // The active approach is set first, and the active leg is then moved to that
            // approach's next waypoint. NextWpt is read afterwards for logging and for choosing
            // the wording.
            DataMgr.ATCFltPlan.ActiveApproach = ATCMgr.AssignedApproach;
            DataMgr.ATCFltPlan.SetActiveLegTo(ATCMgr.AssignedApproach.NextWaypoint, false);

            // Logs the next waypoint's identifier and the local time, but only when a next
            // waypoint exists.
            if (DataMgr.ATCFltPlan.NextWpt != null) classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108466) + DataMgr.ATCFltPlan.NextWpt.Identifier + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5202) + DateTime.Now.ToLongTimeString());

            // Create the verbal instruction to the pilot
            string patternDir = ATCMgr.AssignedApproach._Runway.PatternDir;
            
            // In this branch the readback strings are replaced, while the instruction strings are
            // added to. So any readback text already in spEx is dropped, but earlier instruction
            // text is kept.
            if (reportNearTraffic)
            {
                // Vectored arrivals use their own flight state, separate from the two states
                // chosen in the other branch.
                DataMgr.FltStateMgr.State = FlightState.VFRVectoredArrival;
                spEx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108491);
                spEx.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108530);
                spEx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108491);
                spEx.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108530);
                // A null waypoint name is compared as an empty string. If the name matches none of
                // the listed values, no pattern-leg wording is added, and only the runway text at
                // the end follows.
                string nextWp = DataMgr.ATCFltPlan.NextWpt.Name ?? "";
                if (nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(3712)
                    || nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(3621)
                    || nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(3646))
                {
                        // The first three names share one wording: a lead-in, the runway's pattern
                        // direction, then a closing part. The same text goes into all four strings
                        // so that spoken and displayed versions stay in step.
                        spEx.InitialPhrase = spEx.InitialPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(102180);
                        spEx.ResponsePhrase = spEx.ResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(102180);
                        spEx.DisplayPhrase = spEx.DisplayPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(102180);
                        spEx.DisplayResponsePhrase = spEx.DisplayResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(102180);
                }
                else if (nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757))
                {
                        // Same lead-in and pattern direction as above, with a different closing
                        // part for this waypoint name.
                        spEx.InitialPhrase = spEx.InitialPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105496);
                        spEx.ResponsePhrase = spEx.ResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105496);
                        spEx.DisplayPhrase = spEx.DisplayPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105496);
                        spEx.DisplayResponsePhrase = spEx.DisplayResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105496);
                }
                else if (nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778))
                {
                        // Same lead-in and pattern direction again, with the closing part used for
                        // this waypoint name.
                        spEx.InitialPhrase = spEx.InitialPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105509);
                        spEx.ResponsePhrase = spEx.ResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105509);
                        spEx.DisplayPhrase = spEx.DisplayPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105509);
                        spEx.DisplayResponsePhrase = spEx.DisplayResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105509);
                }
                else if (nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(3729))
                {
                        if (reportNearTraffic)
                        {
                            spEx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108586);
                            spEx.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108586);
                            spEx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108586);
                            spEx.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108586);
                        }
                        else
                        {
                            spEx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105540);
                            spEx.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105540);
                            spEx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105540);
                            spEx.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105540);
                        }
                }
                // In the traffic branch the runway is always appended last, whichever waypoint
                // case ran.
                spEx.InitialPhrase = spEx.InitialPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105592) + ATCMgr.AssignedRunway.SpokenName;
                spEx.ResponsePhrase = spEx.ResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105592) + ATCMgr.AssignedRunway.SpokenName;
                spEx.DisplayPhrase = spEx.DisplayPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105592) + ATCMgr.AssignedRunway.RwyName;
                spEx.DisplayResponsePhrase = spEx.DisplayResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105592) + ATCMgr.AssignedRunway.RwyName;
            }
            else
            {
                // Flight following on the user aircraft selects the flight-following arrival
                // state; otherwise the plain VFR arrival state is used.
                if (DataMgr.userAcft.VFRFlightFollowingActivated)
                    DataMgr.FltStateMgr.State = FlightState.VFRFlightFollowArrival; else
                    DataMgr.FltStateMgr.State = FlightState.VFRArrival;

                // This replaces the leg set just after the approach was built, so the check that
                // picks the wording below sees the first final waypoint instead. First() needs
                // FinalWpts to hold at least one waypoint; on an empty list it throws.
                DataMgr.ATCFltPlan.SetActiveLegTo(ATCMgr.AssignedApproach.FinalWpts.First(), false);

                // Logs again because the active leg has just changed.
                if (DataMgr.ATCFltPlan.NextWpt != null) classLogger.Info(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108466) + DataMgr.ATCFltPlan.NextWpt.Identifier + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(5202) + DateTime.Now.ToLongTimeString());
                // Far from the airport or not talking to a tower: ask for a report on entry;
                // otherwise go straight to the runway assignment message
                if (DataMgr.userAcft.DistanceToAirport(this.Airport) > 10 || !ControllerIsTower())
                {
                    // Example: at a distance of 12 this branch runs even under a tower. At a
                    // distance of 8 it runs only when the controller is not a tower; with a tower
                    // at 8 the wording below is used instead.
                    spEx.InitialPhrase = spEx.InitialPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108601);
                    spEx.DisplayPhrase = spEx.DisplayPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108601);
                    // An empty readback gets a full reply, while an existing readback gets a
                    // shorter suffix appended. So a readback started by an earlier step is kept
                    // and extended.
                    if (string.IsNullOrEmpty(spEx.ResponsePhrase))
                    {
                        spEx.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108682);
                        spEx.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108682);
                    }
                    else
                    {
                        spEx.ResponsePhrase = spEx.ResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108725);
                        spEx.DisplayResponsePhrase = spEx.DisplayResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108725);
                    }
                }
                else
                {
                    // Close in and talking to a tower, the runway-assignment wording is used
                    // instead of a request to report entry.
                    spEx.InitialPhrase = spEx.InitialPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108766);
                    spEx.DisplayPhrase = spEx.DisplayPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108766);
                    // Here too an empty readback gets its own reply. A non-empty one is extended
                    // with the same text that was added to the instruction.
                    if (string.IsNullOrEmpty(spEx.ResponsePhrase))
                    {
                        spEx.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108803);
                        spEx.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108803);
                    }
                    else
                    {
                        spEx.ResponsePhrase = spEx.ResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108766);
                        spEx.DisplayResponsePhrase = spEx.DisplayResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108766);
                    }
                }

                // The name read here is the first final waypoint's, set at the leg change above.
                // Unlike the traffic branch, the runway is added inside each case, so a name that
                // matches nothing adds no runway text.
                string nextWp = DataMgr.ATCFltPlan.NextWpt.Name ?? "";
                if (nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(3712)
                    || nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(3621)
                    || nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(3646))
                {
                        // The wording differs from the traffic branch's matching case, and the
                        // runway name is added right after the pattern direction.
                        spEx.InitialPhrase = spEx.InitialPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108840) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108845) + ATCMgr.AssignedRunway.SpokenName;
                        spEx.ResponsePhrase = spEx.ResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108840) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108845) + ATCMgr.AssignedRunway.SpokenName;
                        spEx.DisplayPhrase = spEx.DisplayPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108840) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108845) + ATCMgr.AssignedRunway.RwyName;
                        spEx.DisplayResponsePhrase = spEx.DisplayResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108840) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108845) + ATCMgr.AssignedRunway.RwyName;
                        // The extra tower text goes only into the instruction strings, so the
                        // pilot's readback is not extended.
                        if (ControllerIsTower())
                        {
                            spEx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108888);
                            spEx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108888);
                        }
                }
                else if (nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1757))
                {
                        // Uses the traffic branch's lead-in with its own closing part and the
                        // runway name for this waypoint name.
                        spEx.InitialPhrase = spEx.InitialPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108921) + ATCMgr.AssignedRunway.SpokenName;
                        spEx.ResponsePhrase = spEx.ResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108921) + ATCMgr.AssignedRunway.SpokenName;
                        spEx.DisplayPhrase = spEx.DisplayPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108921) + ATCMgr.AssignedRunway.RwyName;
                        spEx.DisplayResponsePhrase = spEx.DisplayResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108921) + ATCMgr.AssignedRunway.RwyName;
                        // As in the case above, only the instruction strings get the tower-only
                        // addition.
                        if (ControllerIsTower())
                        {
                            spEx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108956);
                            spEx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108956);
                        }
                }
                else if (nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(1778))
                {
                        // The last named pattern case follows the same shape, with its own closing
                        // part before the runway.
                        spEx.InitialPhrase = spEx.InitialPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108981) + ATCMgr.AssignedRunway.SpokenName;
                        spEx.ResponsePhrase = spEx.ResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108981) + ATCMgr.AssignedRunway.SpokenName;
                        spEx.DisplayPhrase = spEx.DisplayPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108981) + ATCMgr.AssignedRunway.RwyName;
                        spEx.DisplayResponsePhrase = spEx.DisplayResponsePhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108579) + patternDir + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108981) + ATCMgr.AssignedRunway.RwyName;
                        // The tower-only text for this case again leaves both readback strings
                        // unchanged.
                        if (ControllerIsTower())
                        {
                            spEx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(109034);
                            spEx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(109034);
                        }
                }
                else if (nextWp == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(3729))
                {
                        if (reportNearTraffic)
                        {
                            spEx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108586);
                            spEx.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108586);
                            spEx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108586);
                            spEx.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(108586);
                        }
                        else
                        {
                            spEx.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105540);
                            spEx.ResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105540);
                            spEx.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105540);
                            spEx.DisplayResponsePhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105540);
                        }
                }
            }
            
            // Non-tower controllers also give the airport and the pattern altitude
            if (!ControllerIsTower())
            {
                // Runs after either branch, so vectored and plain arrivals both get the airport
                // name and the pattern altitude when the controller is not a tower.
                // Conversions.ToInteger follows Visual Basic conversion rules: a fractional
                // altitude is rounded half to even, so 1000.5 becomes 1000 and 1001.5 becomes
                // 1002. Only the instruction strings are extended; the readbacks stay as built
                // above.
                spEx.InitialPhrase = spEx.InitialPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(43395) + Airport.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105617) + SpeechGenerator.GenerateAltitudePhonetic(Conversions.ToInteger(ATCMgr.AssignedApproach._Runway.PatternAltitude), this.TransitionAltitude, null, false);
                // The displayed version formats the same rounded altitude through AltitudeDisplay,
                // so it matches the spoken one.
                spEx.DisplayPhrase = spEx.DisplayPhrase + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(43395) + Airport.SpokenName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(105617) + SpeechGenerator.AltitudeDisplay(Conversions.ToInteger(ATCMgr.AssignedApproach._Runway.PatternAltitude), this.TransitionAltitude, true);
            }
        }
    }
}
