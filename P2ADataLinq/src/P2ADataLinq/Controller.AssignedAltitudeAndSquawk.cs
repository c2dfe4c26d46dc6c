/*
 * Builds the altitude and transponder parts of an ATC speech exchange and tracks radar contact.
 * CheckAssignedAltitude copies ATCMgr.NewAssignedAltitude into AssignedAltitude and appends
 * "maintain" clauses to the exchange's spoken, display and response phrases. A requested descent
 * may first be raised to a terrain or route minimum, with the wanted altitude kept in the flight
 * state manager. DoEventOnChange asks ATCMgr for a squawk code, then either appends a "squawk"
 * clause and the "XPDR" condition flag, or calls TestForRC when the transponder already matches.
 * TestForRC and HandleXPDRIdent need that "XPDR" flag and a matching code before declaring radar
 * contact, so a squawk must have been issued first.
 */
using Newtonsoft.Json;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using SharpDX.DirectInput;
using System;
using System.Linq;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region Methods

        /// <summary>
        /// Validates the pending altitude in ATCMgr.NewAssignedAltitude, commits it to
        /// ATCMgr.AssignedAltitude and appends the matching clauses to exch. EnforceMinAltitude
        /// turns on the descent clamp, and IsAppr picks terrain along the path to the next waypoint
        /// over the flight plan minimum as the floor. MaintainAlt or Force make the clause be
        /// issued even when the altitude has not changed.
        /// </summary>
        public void CheckAssignedAltitude(ref SpeechExchange exch, bool EnforceMinAltitude, bool IsAppr = false, bool MaintainAlt = false, bool Force = false)
        {
            // The log line is written on every call, including calls that the re-entry guard or
            // the "nothing changed" test then end early.
            classLogger.Info("Aircraft Check: " + DataMgr.userAcft.AltIndicatedStr + ", Assigned:" + ATCMgr.AssignedAltitude.ToString() + ", New Assigned:" + ATCMgr.NewAssignedAltitude.ToString() + ", AllowedVarFt: " + AppSettings.AllowedAltVarianceFt.ToString() + ", EnforceMinAlt: " + EnforceMinAltitude.ToString());

            // Re-entry guard: the flag is set inside the try and cleared in the finally, so a
            // nested call made while a check is running returns without changing anything.
            if (_checkingAssignedAltitude == true)
                return;

            try
            {
                _checkingAssignedAltitude = true;

                bool nothingChanged = false;

                // Above the transition altitude both values are compared as flight levels, so two
                // altitudes that give the same flight level count as unchanged.
                if (ATCMgr.AssignedAltitude > TransitionAltitude)
                {
                    nothingChanged = (Helper.ConvertToFlightLevel(ATCMgr.AssignedAltitude, TransitionAltitude, false) == Helper.ConvertToFlightLevel(ATCMgr.NewAssignedAltitude, TransitionAltitude, false));
                }
                else
                {
                    nothingChanged = (ATCMgr.AssignedAltitude == ATCMgr.NewAssignedAltitude);
                }

                // An unchanged altitude ends the call unless MaintainAlt or Force asks for the
                // clause to be issued anyway.
                if (nothingChanged && !MaintainAlt && !Force)
                {
                    return;
                }

                // Upper limit handed to the phrase builders: 18000 unless the transition altitude
                // differs from 18000, in which case TransitionFlightLevelAltitude is used.
                int maxTransAlt = 18000;
                if (TransitionAltitude != 18000)
                {
                    maxTransAlt = TransitionFlightLevelAltitude;
                }

                // New assignments are capped at 60000, so a request of 65000 is issued as 60000.
                if (ATCMgr.NewAssignedAltitude > 60000)
                    ATCMgr.NewAssignedAltitude = 60000;

                // A new altitude of zero or less, or one equal to the current assignment, is
                // skipped here unless MaintainAlt or Force is set.
                if (!(ATCMgr.NewAssignedAltitude <= 0 || ATCMgr.NewAssignedAltitude == ATCMgr.AssignedAltitude) || MaintainAlt || Force)
                {
                    // The floor only applies to descents that were asked to enforce it; climbs and
                    // unenforced descents pass through unchanged.
                    if (ATCMgr.NewAssignedAltitude < ATCMgr.AssignedAltitude && EnforceMinAltitude)
                    {
                        int holdingAlt = 0;
                        // On approach the floor is the highest elevation along the line from the
                        // aircraft to the next ATC waypoint, with the bearing shifted by the
                        // airport's magnetic variation. With no next waypoint the floor stays 0,
                        // so no clamp happens.
                        if (IsAppr)
                        {
                            int magVar = 0;
                            if (Airport != null)
                                magVar = (int)Airport.MagVariation;
                            if (DataMgr.ATCFltPlan.NextWpt != null)
                                holdingAlt = Geo.GetMaxElevationAlongPath(DataMgr.userAcft.Position, DataMgr.userAcft.GetBearingToGeoPoint(DataMgr.ATCFltPlan.NextWpt.Position) + magVar, DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.NextWpt.Position), 0.5);
                        }
                        else
                            holdingAlt = DataMgr.ATCFltPlan.FlightMinAltitude;

                        // Only a requested altitude below the floor is changed.
                        if (holdingAlt > ATCMgr.NewAssignedAltitude)
                        {
                            // The first time, the requested altitude is saved and a holding
                            // altitude that suits the direction of flight is assigned instead. The
                            // ControllerAltitudeClampDown trigger is added only once.
                            if (DataMgr.FltStateMgr.DesiredDescendToAltitude == 0)
                            {
                                // The requested altitude is remembered as the real descent target,
                                // and a bearing-based altitude built from the floor is assigned in
                                // its place for now.
                                DataMgr.FltStateMgr.DesiredDescendToAltitude = ATCMgr.NewAssignedAltitude;
                                ATCMgr.NewAssignedAltitude = Helper.CalculateBearingBasedAltitude(holdingAlt, DataMgr.ATCFltPlan.RouteBearing, DataMgr.ATCFltPlan.Type == FltPlanType.VFR, true);

                                if (!DataMgr.FltStateMgr.DynamicFlightTriggers.Contains(DynamicsFlightTriggerName.ControllerAltitudeClampDown.ToString()))
                                    DataMgr.FltStateMgr.DynamicFlightTriggers.Add(DynamicsFlightTriggerName.ControllerAltitudeClampDown.ToString());
                            }
                            else if (DataMgr.FltStateMgr.DesiredDescendToAltitude > ATCMgr.NewAssignedAltitude)
                            {
                                // A later request lower than the saved one replaces the saved
                                // target, and the aircraft is held at the bearing-based floor
                                // altitude again.
                                DataMgr.FltStateMgr.DesiredDescendToAltitude = ATCMgr.NewAssignedAltitude;
                                ATCMgr.NewAssignedAltitude = Helper.CalculateBearingBasedAltitude(holdingAlt, DataMgr.ATCFltPlan.RouteBearing, DataMgr.ATCFltPlan.Type == FltPlanType.VFR, true);

                                if (!DataMgr.FltStateMgr.DynamicFlightTriggers.Contains(DynamicsFlightTriggerName.ControllerAltitudeClampDown.ToString()))
                                    DataMgr.FltStateMgr.DynamicFlightTriggers.Add(DynamicsFlightTriggerName.ControllerAltitudeClampDown.ToString());
                            }
                            else
                            {
                                // Otherwise a saved target already at or below this request
                                // exists, so the lower of the floor and the current assignment is
                                // kept. Example: floor 5000, current 4000, request 3000 and saved
                                // target 2000 gives 4000.
                                ATCMgr.NewAssignedAltitude = Math.Min(holdingAlt, ATCMgr.AssignedAltitude);
                            }
                        }
                    }

                    // The pending altitude, possibly clamped above, becomes the assigned altitude
                    // before any phrase is built from it.
                    ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude;

                    // Indicated altitude is rounded to 100 ft and handed to the phrase builder
                    // together with the new assignment.
                    int currAlt = (int)Helper.RoundAltitude(DataMgr.userAcft.IndicatedAltitude, 100, TransitionAltitude);

                    // The clause is joined on with " and " below, so it starts at "maintain"; the display gives the altitude alone, as the spoken one does.
                    var phrase = "maintain " + ATCMgr.NewAssignedAltitude.toAltitudePhrase(currAlt, maxTransAlt, MaintainAlt, false);

                    // The display text goes through SpeechGenerator.AltitudeDisplay, while the
                    // spoken text comes from toAltitudePhrase.
                    var displayPhrase = "maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.NewAssignedAltitude, maxTransAlt, false);

                    // A spoken clause ending in a comma gets " and" appended, so whatever clause
                    // is appended next reads as part of the same sentence.
                    exch.InitialPhrase += " and " + phrase + (phrase.EndsWith(",") ? " and" : "");
                    if (string.IsNullOrEmpty(displayPhrase.Trim()))
                    {
                        exch.DisplayPhrase += " and " + phrase + (phrase.EndsWith(",") ? " and" : "");
                    }
                    else
                    {
                        exch.DisplayPhrase += " and " + displayPhrase + (phrase.EndsWith(",") ? " and" : "");
                    }


                    // An empty readback is started with "Upon reaching" so that the appended " and
                    // maintain ..." clauses follow on from it.
                    if (string.IsNullOrEmpty(exch.ResponsePhrase))
                    {
                        exch.ResponsePhrase = "Upon reaching";
                        exch.DisplayResponsePhrase = "Upon reaching";
                    }


                    exch.ResponsePhrase += " and " + phrase.Trim() + (phrase.EndsWith(",") ? " and" : "");
                    if (string.IsNullOrEmpty(displayPhrase.Trim()))
                    {
                        exch.DisplayResponsePhrase += " and " + phrase.Trim() + (phrase.EndsWith(",") ? " and" : "");
                    }
                    else
                    {
                        exch.DisplayResponsePhrase += " and " + displayPhrase.Trim() + (phrase.EndsWith(",") ? " and" : "");
                    }

                    // The altitude info item is added only when VFR flight following is off and
                    // the flight state is none of the listed VFR states.
                    if (!DataMgr.userAcft.VFRFlightFollowingActivated)
                    {
                        if (!new FlightState[] { FlightState.VFRFlightFollowArrival, FlightState.EnRouteVFRFlightFollow, FlightState.DepartureVFRFlightFollowing, FlightState.VFRArrival, FlightState.DepartureVFR, FlightState.EnRouteVFR }.Contains(DataMgr.FltStateMgr.State))
                            exch.ATCInfos.Add(ATCInfoSpeech.Altitude((double?)ATCMgr.AssignedAltitude));
                    }

                    // Publishes the new assignment, as a string, through the property-change
                    // mechanism.
                    SetPropertyValue("AssignedAltitude", ATCMgr.AssignedAltitude.ToString());
                }

                // The finally block still runs after this return and clears the re-entry flag.
                return;
            }
            catch(Exception e)
            {
                // Exceptions are logged and not rethrown, so exch may be left with only some of
                // its clauses appended.
                classLogger.Error("CheckAssignedAltitude error: " + e.ToString());
            }
            finally
            {
                _checkingAssignedAltitude = false;
            }
        }

        /// <summary>
        /// Handles an ident while the transponder shows the assigned code and the "XPDR" flag is
        /// present. Startup flags are swapped for "RadarContact" and radar contact is reset, so
        /// TestForRC can declare it again. Every path returns false.
        /// </summary>
        public bool HandleXPDRIdent(ref SpeechExchange exch)
        {
            if (ATCMgr.AssignedSquawkCode == DataMgr.userAcft.SquawkCode)
            {
                if (DataMgr.FltStateMgr.ConditionFlags.Contains("XPDR"))
                {
                    DataMgr.FltStateMgr.ConditionFlags.RemoveAll(x => x == "CallOutProcsHaveBegun");
                    DataMgr.FltStateMgr.ConditionFlags.RemoveAll(x => x == "SimStarted");
                    DataMgr.FltStateMgr.ConditionFlags.Add("RadarContact");

                    // Clearing RadarContact is what lets TestForRC pass its first test and
                    // announce contact again.
                    DataMgr.userAcft.RadarContact = false;
                    
                    // With a null exchange a fresh InitialContact exchange is created; because
                    // exch is passed by ref, the caller receives it.
                    if (exch == null)
                        exch = new SpeechExchange(ATC, SpeechExchangeType.InitialContact, CallSignMgr.CallSign, "", "", true);

                    DataMgr.FltStateMgr.ConditionFlags.RemoveAll(x => x == "HaveAnnouncedTowerRC");

                    // DoEventOnChange is reached only after TestForRC has set radar contact.
                    if (TestForRC(ref exch))
                    {
                        DoEventOnChange(ref exch, true);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Declares radar contact when all of these hold: none is set yet, the aircraft is airborne
        /// or the transponder is in Ground mode, the squawk equals the assigned code, that code is
        /// not the VFR code, and the "XPDR" flag is set. Returns true exactly then, whether or not
        /// a phrase was added.
        /// </summary>
        private bool TestForRC(ref SpeechExchange exch, Airport targetAirport = null)
        {
            if (!DataMgr.userAcft.RadarContact)
            {
                if (!DataMgr.userAcft.OnGround || P2ASIM.radioStack.XPDRMode == XPDRMode.Ground)
                {
                    if (ATCMgr.AssignedSquawkCode == DataMgr.userAcft.SquawkCode)
                    {
                        if (DataMgr.userAcft.SquawkCode != ATCMgr.VFRSquawkCode)
                        {
                            if (DataMgr.FltStateMgr.ConditionFlags.Contains("XPDR"))
                            {
                                DataMgr.userAcft.RadarContact = true;
                                // Any earlier loss of contact is cleared now that contact is set
                                // again.
                                DataMgr.FltStateMgr.ConditionFlags.RemoveAll(x => x == "RadarContactLost");

                                // The "radar contact" clause and position report are added at most
                                // once: not if the phrase already says it, and not once
                                // "RadarContactAnnounced" is set.
                                if (!exch.InitialPhrase.ToLower().Contains("radar contact"))
                                {
                                    if (!DataMgr.FltStateMgr.ConditionFlags.Contains("RadarContactAnnounced"))
                                    {
                                        exch.InitialPhrase += ", radar contact";
                                        exch.DisplayPhrase += ", radar contact";

                                        // Reference airport order: the argument, then the
                                        // controller's Airport. After that comes the nearer of the
                                        // destination and departure airports of the ATC plan, or
                                        // of the GPS plan when there is no ATC plan. If that
                                        // airport is more than 100 away, the first nearby airport
                                        // is used instead. Without both plan airports no position
                                        // is given.
                                        if (targetAirport == null)
                                        {
                                            if (Airport != null)
                                            {
                                                targetAirport = Airport;
                                            }
                                            else
                                            {
                                                var fltPlan = DataMgr.ATCFltPlan;

                                                if (fltPlan == null)
                                                    fltPlan = DataMgr.GPSFltPlan;

                                                if (fltPlan != null)
                                                {
                                                    if (fltPlan.DepartureAirport != null)
                                                    {
                                                        if (fltPlan.DestinationAirport != null)
                                                        {
                                                            targetAirport = fltPlan.DestinationAirport.Position.DistanceTo(DataMgr.userAcft.Position) < fltPlan.DepartureAirport.Position.DistanceTo(DataMgr.userAcft.Position) ? fltPlan.DestinationAirport : fltPlan.DepartureAirport;

                                                            if (DataMgr.userAcft.DistanceTo(targetAirport.Position, true) > 100)
                                                            {
                                                                targetAirport = DataMgr.userAcft.NearbyAirports(0).FirstOrDefault();
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (targetAirport != null)
                                        {
                                            var dist = (float)DataMgr.userAcft.Position.DistanceTo(targetAirport.Position);

                                            // Under 2 the distance words are left out, so a
                                            // distance of 1.5 gives only the compass position and
                                            // airport name. Otherwise the distance text and "
                                            // miles" come straight before the position text.
                                            string distPhrase = (dist < 2f ? "" : "" + Data.SpeechGenerator.SpokenDistance(dist)) + (dist < 2f ? "" : " miles");
                                            string displayDist = (dist < 2f ? "" : "" + Data.SpeechGenerator.DisplayDistance(dist)) + (dist < 2f ? "" : " miles");
                                            var position = DataMgr.userAcft.GetCompassBearingFromGeoPoint(targetAirport.Position);

                                            // The trailing ", " lets the next clause appended by a
                                            // caller continue the sentence.
                                            exch.InitialPhrase += distPhrase + position + " of " + targetAirport.SpokenName + ", ";
                                            exch.DisplayPhrase += displayDist + position + " of " + targetAirport.SpokenName + ", ";
                                        }
                                    }
                                }

                                // Only Center, or an Approach controller that is not also a
                                // Departure one, moves an airborne IFR flight out of departure
                                // into its enroute state. The VFR flight-following states are left
                                // as they are.
                                if (ATC.IsEquivalentType(ATCCtlrType.Center) || (ATC.IsEquivalentType(ATCCtlrType.Approach) && !ATC.IsEquivalentType(ATCCtlrType.Departure)))
                                {
                                    if (!DataMgr.userAcft.OnGround)
                                    {
                                        if (!new FlightState[] { FlightState.EnRouteVFRFlightFollow, FlightState.DepartureVFRFlightFollowing, FlightState.VFRFlightFollowArrival }.Contains(DataMgr.FltStateMgr.State))
                                        {
                                            if (DataMgr.ATCFltPlan != null)
                                            {
                                                // Only the IFR case is handled. If the waypoint
                                                // before the next ATC waypoint was reached via a
                                                // STAR, the state becomes STARDescent and the break
                                                // leaves the switch, so the EnRouteIFR line is
                                                // skipped.
                                                switch (DataMgr.ATCFltPlan.Type)
                                                {
                                                    case FltPlanType.IFR:
                                                        {
                                                            if (DataMgr.userAcft.NextATCWpt != null)
                                                            {
                                                                if (DataMgr.userAcft.NextATCWpt.PreviousWaypoint != null)
                                                                {
                                                                    if (DataMgr.userAcft.NextATCWpt.PreviousWaypoint.ViaType == RouteVia.viaSTAR)
                                                                    {
                                                                        DataMgr.FltStateMgr.State = FlightState.STARDescent;
                                                                        break;
                                                                    }
                                                                }
                                                            }
                                                            DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
                                                            break;
                                                        }
                                                }
                                            }
                                        }
                                    }
                                }

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Makes sure a squawk has been handled. When the transponder already shows the assigned
        /// code, or ATC does not assign codes, and the mode fits, the result depends on radar
        /// contact. Otherwise a squawk clause is appended when needed. _lastCheckedXPDRCode is
        /// updated on the two paths past the mode test.
        /// </summary>
        private bool DoEventOnChange(ref SpeechExchange exch, bool AssignNewCodeOnDupOrInvalid = true, bool ignoreLastXPDRCode = false)
        {
            classLogger.Info("Entered DoEventOnChange");

            if (AssignNewCodeOnDupOrInvalid)
            {
                // ATCMgr picks or confirms the assigned code before the transponder is compared
                // with it; ignoreLastXPDRCode is passed through unchanged.
                var retVal = ATCMgr.SetAssignedSquawkCode(ignoreLastXPDRCode);
            }

            if (P2ASIM.radioStack.XPDRCodeStr == ATCMgr.AssignedSquawkCode || AppSettings.ATCAssignsSquawkCodes == false)
            {
                // The code counts only in Active or Alt mode, or in Ground mode while on the
                // ground. In any other mode the method falls through to the squawk-clause path
                // below.
                if ((new XPDRMode[] { XPDRMode.Active, XPDRMode.Alt }.Contains(P2ASIM.radioStack.XPDRMode)) || (DataMgr.userAcft.OnGround && P2ASIM.radioStack.XPDRMode == XPDRMode.Ground))
                {
                    if (!DataMgr.userAcft.RadarContact)
                    {
                        // With no radar contact yet and the "XPDR" flag set, this returns false
                        // without calling TestForRC.
                        if (DataMgr.FltStateMgr.ConditionFlags.Contains("XPDR"))
                        {
                            return false;
                        }
                    }
                    return TestForRC(ref exch);
                }
            }

            // A squawk is issued if nothing has been spoken yet, the last spoken phrase did not
            // mention a squawk, the transponder changed since the last check, or it still differs
            // from the assigned code.
            if (ComChannelMgr.ActiveChannel.speechMgr.LastSpokenPhrase == null
                || (!ComChannelMgr.ActiveChannel.speechMgr.LastSpokenPhrase.ToLower().Contains("squawk")
                || (P2ASIM.radioStack.XPDRCode != _lastCheckedXPDRCode
                || P2ASIM.radioStack.XPDRCodeStr != ATCMgr.AssignedSquawkCode)))
            {

                if (string.IsNullOrEmpty(exch.ResponsePhrase))
                {
                    exch.ResponsePhrase = "Upon reaching";
                    exch.DisplayResponsePhrase = "Upon reaching";
                }

                if (exch.InitialPhrase != null)
                {
                    // The clause itself is only added while the transponder differs from the
                    // assigned code and the phrase does not already hold the spoken code.
                    if (P2ASIM.radioStack.XPDRCodeStr != ATCMgr.AssignedSquawkCode)
                    {
                        if (!exch.InitialPhrase.ToLower().Contains(ATCMgr.SpokenAssignedSquawkCode.ToLower()))
                        {
                            if (exch.InitialPhrase.ToLower().Contains("squawk"))
                            {
                                if (!exch.InitialPhrase.ToLower().Contains(ATCMgr.SpokenAssignedSquawkCode))
                                {
                                    // An earlier squawk clause with a different code is cut from
                                    // all four phrases, from "squawk" onward, before the new one
                                    // is appended.
                                    exch.InitialPhrase = exch.InitialPhrase.Substring(0, exch.InitialPhrase.ToLower().IndexOf("squawk"));
                                    exch.DisplayPhrase = CutBefore(exch.DisplayPhrase, "squawk");
                                    exch.ResponsePhrase = CutBefore(exch.ResponsePhrase, "squawk");
                                    exch.DisplayResponsePhrase = CutBefore(exch.DisplayResponsePhrase, "squawk");
                                }
                            }

                            // "XPDR" is the flag that TestForRC and HandleXPDRIdent later require;
                            // it is never added for the VFR code.
                            if (ATCMgr.AssignedSquawkCode != ATCMgr.VFRSquawkCode)
                            {
                                DataMgr.FltStateMgr.ConditionFlags.Add("XPDR");
                            }

                            exch.InitialPhrase += " and squawk " + ATCMgr.SpokenAssignedSquawkCode + ", ";
                            exch.DisplayPhrase += " and squawk " + ATCMgr.AssignedSquawkCode + ", ";
                            exch.ResponsePhrase += " and squawk " + ATCMgr.SpokenAssignedSquawkCode + ", ";
                            exch.DisplayResponsePhrase += " and squawk " + ATCMgr.AssignedSquawkCode + ", ";

                            exch.ATCInfos.Add(ATCInfoSpeech.Squawk(ATCMgr.AssignedSquawkCode));
                        }
                    }
                }

                // Recording the transponder code here lets the next call tell whether the pilot
                // has changed it since this squawk was handled.
                _lastCheckedXPDRCode = P2ASIM.radioStack.XPDRCode;

                return true;
            }

            _lastCheckedXPDRCode = P2ASIM.radioStack.XPDRCode;

            return false;
        }

        /// <summary>
        /// Returns text up to, but not including, the first occurrence of marker, matched against
        /// the lower-cased text. Example: "Climb and Squawk 1234" with "squawk" gives "Climb and ".
        /// Null is returned as null, and text without the marker is returned unchanged.
        /// </summary>
        private static string CutBefore(string text, string marker)
        {
            if (text == null)
                return text;

            int idx = text.ToLower().IndexOf(marker);
            return idx >= 0 ? text.Substring(0, idx) : text;
        }

        #endregion
    }
}
