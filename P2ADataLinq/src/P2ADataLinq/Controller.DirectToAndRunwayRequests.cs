/*
 * Turns parsed pilot speech into flight plan and runway changes for the ATC controller.
 * ProcessDirectToRequest resolves a spoken fix, airport or the plan destination to a nav fix. It
 * then asks the ATC flight plan to build a direct-to route starting just past the aircraft's turn.
 * On approval it updates the assigned procedures, altitude and plan state, and it appends spoken
 * and displayed phrases to the SpeechExchange passed by ref. ProcessRunwayRequest maps a spoken
 * runway to one at the controller's Airport and passes it to SetApproachRunway, while
 * GetFixIdentifier and GetPilotRequestedRunway only read from the interaction.
 */
using Microsoft.VisualBasic.CompilerServices;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Linq;
using D = A.ccfbe070562bdecd7818395637032dc40;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region Private Functions

        /// <summary>
        /// Handles a spoken direct-to request: resolves the target from the spoken waypoint type
        /// and name, falling back to the flight plan destination when no type is given. A route
        /// waypoint ahead of the aircraft is the target, with the plan trimmed in front of it; anything else
        /// is treated as an airport. Phrases are always appended to se, never replaced, except the
        /// default response set when it is blank.
        /// </summary>
        private void ProcessDirectToRequest(SpeechInteraction si, ref SpeechExchange se)
        {
            classLogger.Info(D.cc97828ee225aff5703698cdaf12b4cb0(88671));
            // Trim is called on ResponsePhrase before the emptiness test, so ResponsePhrase must
            // not be null here. A whitespace-only reply counts as blank and gets the default text.
            if (string.IsNullOrEmpty(se.ResponsePhrase.Trim()))
            {
                se.ResponsePhrase = D.cc97828ee225aff5703698cdaf12b4cb0(9743);
                se.DisplayResponsePhrase = D.cc97828ee225aff5703698cdaf12b4cb0(9743);
            }
            // Either value may be null or empty. An empty type takes the else branch and uses the
            // plan destination. A type with an empty name leaves icao null, which ends in the
            // not-found phrase further down.
            string waypointType = si.GetSubjectValue(D.cc97828ee225aff5703698cdaf12b4cb0(88591));
            string waypointName = si.GetSubjectValue(D.cc97828ee225aff5703698cdaf12b4cb0(88632));
            string icao = null;
            Airport destinationAirport = null;
            if (!string.IsNullOrEmpty(waypointType))
            {
                if (!string.IsNullOrEmpty(waypointName))
                {
                    // One type value means the name was spelled as ICAO letters, and two others
                    // mean a route fix. Any other type value leaves icao null.
                    if (waypointType == D.cc97828ee225aff5703698cdaf12b4cb0(52032))
                    {
                        icao = SpeechGenerator.SpokenICAOToLetters(waypointName);
                    }
                    else if (waypointType == D.cc97828ee225aff5703698cdaf12b4cb0(23672) || waypointType == D.cc97828ee225aff5703698cdaf12b4cb0(70485))
                    {
                        // Chooses between the route-trimming path and the airport lookup below. It
                        // stays false when the name is not a known nav fix.
                        bool onRouteAhead = false;
                        if (DataMgr.GetNavFix(waypointName) != null)
                        {
                            // The fix must appear in DisplayRoute and also be ahead of the
                            // aircraft's current position. A fix that has already been passed
                            // falls through to the airport lookup.
                            onRouteAhead = DataMgr.ATCFltPlan.DisplayRoute.Any(w => w.Identifier == waypointName &&
                                                                                  DataMgr.ATCFltPlan.onAheadOfthem(DataMgr.userAcft.Position, w));

                            if (onRouteAhead)
                            {
                                icao = waypointName;
                                // Find returns the first match, so if identifiers repeat, the
                                // first occurrence in DisplayRoute is the target.
                                var waypoint = DataMgr.ATCFltPlan.DisplayRoute.Find(w => w.Identifier == waypointName);
                                if (waypoint != null)
                                {
                                    var distanceTo = DataMgr.ATCFltPlan.DistanceToWpt(DataMgr.userAcft.Position, waypoint, true, null, false);
                                    // A distance of double.MaxValue is treated as no usable
                                    // distance, and no trimming is done.
                                    if (distanceTo < double.MaxValue)
                                    {
                                        //calculate waypoints from waypoint up to distance to
                                        var wpts = DataMgr.ATCFltPlan.GetWptsInDistance(waypoint, distanceTo);
                                        // The target is removed from the list so that it stays in
                                        // the plan. Every other returned waypoint is deleted from
                                        // both DisplayRoute and FullRoute, and the legs are
                                        // rebuilt to match. For example, [A, B, TGT] removes A and
                                        // B. A list holding only the target trims nothing.
                                        if (wpts.Count > 1)
                                        {
                                            var removedcur = wpts.Remove(waypoint);
                                            foreach (Wpt w in wpts)
                                            {
                                                var dr = DataMgr.ATCFltPlan.DisplayRoute.Remove(w);
                                                var fr = DataMgr.ATCFltPlan.FullRoute.Remove(w);
                                            }
                                           DataMgr.ATCFltPlan.BuildDisplayLegs();
                                        }
                                    }
                                }
                            }
                        }

                        // If the name is not found as an airport, icao falls back to the plan
                        // destination. An unmatched name therefore still yields a target whenever
                        // the plan has a destination.
                        if (!onRouteAhead)
                        {
                            destinationAirport = DataMgr.GetAirport(waypointName, 0d);
                            if (destinationAirport != null)
                            {
                                icao = destinationAirport.IcaoCode;
                            }
                            else
                            {
                                icao = DataMgr.ATCFltPlan.DestinationAirportICAO;
                            }
                        }
                    }
                }
            }
            else
            {
                icao = DataMgr.ATCFltPlan?.DestinationAirportICAO;
            }
            if (destinationAirport == null)
            {
                if (!string.IsNullOrEmpty(icao))
                {
                    destinationAirport = DataMgr.GetAirport(icao);
                }
            }
            // Without an identifier, only the failure text is appended, and the plan is left
            // untouched.
            if (string.IsNullOrEmpty(icao))
            {
                se.InitialPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88714);
                se.DisplayPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88714);
                return;
            }
            NavFix destinationNavFix = null;
            if (icao != null)
            {
                // An identifier can match several fixes, so the one nearest the aircraft is used.
                // If no fix matches, the failure text quoting icao is appended and the method
                // returns before any plan change.
                destinationNavFix = DataMgr.GetNearestNavFix(icao, DataMgr.userAcft.Position);
                if (destinationNavFix == null)
                {
                    se.InitialPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88763) + icao + D.cc97828ee225aff5703698cdaf12b4cb0(88880);
                    se.DisplayPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88763) + icao + D.cc97828ee225aff5703698cdaf12b4cb0(88880);
                    return;
                }
            }
            // Ensures there is an IFR plan named after the fix, so that CreateDirectToFPL below
            // has a plan to work on.
            if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.DestinationAirport == null)
            {
                DataMgr.CreateNewATCFltPlan();
                DataMgr.ATCFltPlan.Type = FltPlanType.IFR;
                DataMgr.ATCFltPlan.Name = D.cc97828ee225aff5703698cdaf12b4cb0(88935) + destinationNavFix.Identifier;
            }
            // TAS/1200 NM is always three seconds of flight. For example, at 240 kt it adds 0.2 NM
            // on top of the turn distance for the heading change to the fix.
            double turnRadiusNM = Geo.GetTurnDistance(DataMgr.userAcft.MagHeading,
                Conversions.ToInteger(DataMgr.userAcft.GetBearingToGeoPoint(destinationNavFix.Position)),
                DataMgr.userAcft.TAS)
                + DataMgr.userAcft.TAS / 1200d; // just a few secs ahead of time to avoid diret reject
            // dp lies that distance ahead along the current magnetic heading. It is the start
            // point for the new route, passed together with the current NextWpt and a new Wpt
            // built from the fix.
            GeoPoint dp = Geo.GetLatLonOfRadialDistanceNM(DataMgr.userAcft.Position, Conversions.ToSingle(DataMgr.userAcft.MagHeading), Conversions.ToSingle(turnRadiusNM));
            DirectToResult dtr = DataMgr.ATCFltPlan.CreateDirectToFPL(dp, DataMgr.ATCFltPlan.NextWpt, new Wpt(destinationNavFix), false);
            // Only these two results count as approval. Any other result falls through to the
            // rejection phrases at the end.
            if (new DirectToResult[] { DirectToResult.Approved, DirectToResult.NewTODAndDescentRate }.Contains<DirectToResult>(dtr))
            {
                // Copies the rebuilt plan's procedures into ATCMgr so the assigned SID, STAR and
                // approach match the new route.
                ATCMgr.AssignedSID = DataMgr.ATCFltPlan.ActiveSID;
                ATCMgr.AssignedSTAR = DataMgr.ATCFltPlan.ActiveSTAR;
                ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;
                se.ATCInfos.Add(Senders.Controller(ATCMgr.AssignedController)); // want controller to go first
                se.ATCInfos.Add(Senders.Approved(destinationNavFix.Identifier));
                se.InitialPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88950) + SpeechGenerator.GeneratePhonetic(destinationNavFix.Identifier) + D.cc97828ee225aff5703698cdaf12b4cb0(5270);
                se.ResponsePhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88950) + SpeechGenerator.GeneratePhonetic(destinationNavFix.Identifier) + D.cc97828ee225aff5703698cdaf12b4cb0(5270);
                se.DisplayPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88950) + destinationNavFix.Identifier + D.cc97828ee225aff5703698cdaf12b4cb0(5270);
                se.DisplayResponsePhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88950) + destinationNavFix.Identifier + D.cc97828ee225aff5703698cdaf12b4cb0(5270);
                // avoid the DCT don't do it repeatedly
                if (DataMgr.ATCFltPlan.DisplayRoute.Count > 2)
                {
                    se.InitialPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88989);
                    se.ResponsePhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88989);
                    se.DisplayPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88989);
                    se.DisplayResponsePhrase += D.cc97828ee225aff5703698cdaf12b4cb0(88989);
                }
                // avoid the unsafe decent don't do it repeatedly to a safe altitude.
                if (dtr == DirectToResult.NewTODAndDescentRate)
                {
                    // For a new descent result, the next waypoint's target altitude is spoken only
                    // when it is below the assigned altitude. Transition altitude comes from the
                    // controller's Airport, or else from the nearest airport.
                    Wpt next = DataMgr.ATCFltPlan.FindNextWaypoint(DataMgr.userAcft.Position);
                    if (next.TargetAltitude < ATCMgr.AssignedAltitude)
                    {
                        Airport airport = Airport ?? DataMgr.userAcft.NearestAirport;
                        se.ATCInfos.Add(Senders.ClearedToAltitude(next)); // want itf to go last
                        se.InitialPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(89020) + next.SpokenName + D.cc97828ee225aff5703698cdaf12b4cb0(43395) + SpeechGenerator.GenerateAltitudePhonetic(next.TargetAltitude, (int)airport.TransitionAltitude.Value, null, false) + D.cc97828ee225aff5703698cdaf12b4cb0(42984);
                        se.DisplayPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(89020) + next.SpokenName + D.cc97828ee225aff5703698cdaf12b4cb0(43395) + SpeechGenerator.AltitudeDisplay(next.TargetAltitude, (int)airport.TransitionAltitude.Value, true) + D.cc97828ee225aff5703698cdaf12b4cb0(42984);
                    }
                }
                // _issuingNewAltitude is true only for the CheckAssignedAltitude call below and is
                // reset right after it.
                DataMgr.FltStateMgr.StartDirectToWait(ATCMgr.DirectToPauseSeconds);
                _issuingNewAltitude = true;
                // limit descent to a safe altitude after this waypoint
                if (DataMgr.ATCFltPlan.NextWpt != null)
                {
                    // Raises the assignment when the next waypoint's minimum safe altitude is
                    // above the aircraft. For example, a safe altitude of 5000 with 4000 assigned
                    // gives 5000. Values above TransitionAltitude are converted with the nearest
                    // airport's transition altitude.
                    if (DataMgr.ATCFltPlan.NextWpt.MinSafeAltitude > DataMgr.userAcft.AltMSL)
                    {
                        ATCMgr.NewAssignedAltitude = Math.Max(DataMgr.ATCFltPlan.NextWpt.MinSafeAltitude, ATCMgr.AssignedAltitude);
                        if (ATCMgr.NewAssignedAltitude > TransitionAltitude)
                        {
                            ATCMgr.NewAssignedAltitude = Helper.ConvertToFlightLevelAltitude(ATCMgr.NewAssignedAltitude, DataMgr.userAcft.NearestAirport.TransitionAltitude.Value, false);
                        }
                    }
                }
                CheckAssignedAltitude(ref se, true, false, false, false);
                _issuingNewAltitude = false;
                // The plan is marked Activated only on this approved path.
                DataMgr.ATCFltPlan.State = FltPlanState.Activated;
                return;
            }
            // On rejection, the initial and display phrases name the fix, while both response
            // phrases use fixed text without it.
            se.InitialPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(89093) + SpeechGenerator.GeneratePhonetic(destinationNavFix.Identifier) + D.cc97828ee225aff5703698cdaf12b4cb0(89176);
            se.ResponsePhrase += D.cc97828ee225aff5703698cdaf12b4cb0(89215);
            se.DisplayPhrase += D.cc97828ee225aff5703698cdaf12b4cb0(89093) + destinationNavFix.Identifier + D.cc97828ee225aff5703698cdaf12b4cb0(89176);
            se.DisplayResponsePhrase += D.cc97828ee225aff5703698cdaf12b4cb0(89215);
        }


        /// <summary>
        /// Returns the fix subject's value cut before the first occurrence of a marker text, or the
        /// whole value when the marker is absent. If there is no fix subject, a default text is
        /// returned.
        /// </summary>
        private string GetFixIdentifier(SpeechInteraction si)
        {
            PhraseSubject fixSubject = si.GetSubject(D.cc97828ee225aff5703698cdaf12b4cb0(41998));
            string fixid = D.cc97828ee225aff5703698cdaf12b4cb0(41844);
            if (fixSubject != null)
            {
                if (fixSubject.Value.Contains(D.cc97828ee225aff5703698cdaf12b4cb0(25244)))
                {
                    fixid = fixSubject.Value.Substring(0, fixSubject.Value.IndexOf(D.cc97828ee225aff5703698cdaf12b4cb0(25244)));
                }
                else
                {
                    fixid = fixSubject.Value;
                }
            }

            return fixid;
        }

        /// <summary>
        /// Returns null when ForcePilotRunwaySelect is off, when no name was spoken, or when the
        /// controller's Airport has no such runway. All three cases look the same to the caller.
        /// </summary>
        private Runway GetPilotRequestedRunway(SpeechInteraction si)
        {
            string runwayName = si.GetRunwayName();
            if (ATCMgr.ForcePilotRunwaySelect && !string.IsNullOrEmpty(runwayName))
            {
                Runway accepted = Airport.GetRunway(runwayName);
                if (accepted != null)
                {
                    return accepted;
                }
            }
            return null;
        }

        /// <summary>
        /// The second subject is tried only when the first is null, not when it is empty. If the
        /// name cannot be converted or no runway matches, the method returns without adding
        /// anything to se.
        /// </summary>
        private void ProcessRunwayRequest(SpeechInteraction si, ref SpeechExchange se)
        {
            string spokenRunwayName = si.GetSubjectValue(D.cc97828ee225aff5703698cdaf12b4cb0(25454));
            if (spokenRunwayName == null)
            {
                spokenRunwayName = si.GetSubjectValue(D.cc97828ee225aff5703698cdaf12b4cb0(40762));
            }
            if (spokenRunwayName != null)
            {
                string runwayName = SpeechGenerator.SpokenRunwayToRunwayName(spokenRunwayName, true);
                if (!string.IsNullOrEmpty(runwayName))
                {
                    Runway runway = Airport.GetRunway(runwayName);
                    if (runway != null)
                    {
                        SetApproachRunway(runway, ref se);
                    }
                }
            }
        }


        /// <summary>
        /// Handles requests that need no action and leaves se unchanged.
        /// </summary>
        private void ProcessNoActionRequest(SpeechInteraction si, ref SpeechExchange se)
        {
        }
        #endregion
    }
}
