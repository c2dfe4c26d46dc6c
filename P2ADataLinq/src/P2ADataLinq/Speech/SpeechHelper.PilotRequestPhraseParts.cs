/*
 * Builds clauses of ATC exchanges by appending text to a SpeechExchange passed by ref. Each clause
 * is written to four parallel strings: InitialPhrase and ResponsePhrase in spoken form, and
 * DisplayPhrase and DisplayResponsePhrase in shown form, sometimes with ATCInfo entries for the
 * info list. Most values come from shared static state in DataMgr, ATCMgr, ComChannelMgr and
 * P2ASIM rather than from parameters, and several methods write flight state back through
 * FltStateMgr. Since most steps use +=, the order of calls sets the order of clauses; the
 * climb-via-SID and arrival methods instead assign the response fields, discarding any response
 * text built before them.
 */
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
        /// <summary>
        /// Sets the exchange type, then builds a clearance of the form "cleared to destination,
        /// climb via SID, except altitude, squawk code". It also puts destination and squawk in the
        /// active controller's list box and adds info entries, then appends either a departure
        /// frequency handoff or "and return to tower".
        /// </summary>
        internal static void AddClimbViaSidSpeech(ref SpeechExchange SpeechExchange, Airport DepartureAirport)
        {
            // The active channel's controller only receives the list box entries below.
            Controller CTC = ComChannelMgr.ActiveChannel.controller;

            SpeechExchange.Type = SpeechExchangeType.VFRClearance;

            // The except altitude is the departure airport's transition altitude when an airport
            // is given, else the aircraft's current one; the int cast drops any fraction.
            int exceptAltitude = DepartureAirport != null ? (int)DepartureAirport.TransitionAltitude.Value : DataMgr.userAcft.CurrentTransitionAltitude;
            SpeechExchange.InitialPhrase += "cleared to " + DataMgr.ATCFltPlan.DestinationAirport.SpokenIcaoCode +
                ", climb via SID, except " + ATCMgr.SpokenAssignedAltitude(exceptAltitude) + ".";

            SpeechExchange.InitialPhrase += " squawk " + ATCMgr.SpokenAssignedSquawkCode + ".";

            SpeechExchange.DisplayPhrase += "cleared to " + DataMgr.ATCFltPlan.DestinationAirport.IcaoCode +
                ", climb via SID, except " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, exceptAltitude, true) + ".";

            SpeechExchange.DisplayPhrase += " squawk " + ATCMgr.AssignedSquawkCode + ".";

            // Both response fields are assigned, not appended, so any earlier response text is
            // replaced here.
            SpeechExchange.ResponsePhrase = "Cleared to " + DataMgr.ATCFltPlan.DestinationAirport.SpokenIcaoCode +
                ", climb via SID, except " + ATCMgr.SpokenAssignedAltitude(exceptAltitude) + ", squawk " + ATCMgr.SpokenAssignedSquawkCode;

            SpeechExchange.DisplayResponsePhrase = "Cleared to " + DataMgr.ATCFltPlan.DestinationAirport.SpokenIcaoCode +
                ", climb via SID, except " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, exceptAltitude, true) + ", squawk " + ATCMgr.AssignedSquawkCode;

            CTC.AddToListBox("Destination: ", SpeechGenerator.SpokenICAOToLetters(DataMgr.ATCFltPlan.DestinationAirport.SpokenIcaoCode));
            CTC.AddToListBox("Squawk: ", ATCMgr.AssignedSquawkCode);

            SpeechExchange.ATCInfos.Add(new ATCInfo("Filed From:", DataMgr.ATCFltPlan.DepartureAirport.IcaoCode, ATCInfoType.Airport));
            SpeechExchange.ATCInfos.Add(new ATCInfo("Squawk:", ATCMgr.AssignedSquawkCode, ATCInfoType.Squawkcode));

            // Only the first departure controller is considered. Whether a handoff is appended
            // depends on that controller and on the type of the active COM controller. "And return
            // to tower" goes only into the initial and display phrases, never the responses.
            if (DepartureAirport != null)
            {
                if (DepartureAirport.DepartureControllers.Count > 0)
                {
                    ATCController Departure = DepartureAirport.DepartureControllers[0];
                    if (Departure != null)
                    {
                        // A handoff is given only when the pilot is not already talking to a
                        // Departure-type controller.
                        if (!P2ASIM.radioStack.ActiveComCtlr.IsEquivalentType(ATCCtlrType.Departure, false))
                        {
                            SpeechExchange.InitialPhrase += " contact " + Departure.SpokenTypeName + " on " + SpeechGenerator.GenerateFrequecyPhonetic(Departure.Freq);
                            // The response had no trailing period, so one is inserted before the
                            // controller name, giving "...squawk 1234.Departure on ...".
                            SpeechExchange.ResponsePhrase += "." + Departure.SpokenTypeName + " on " + SpeechGenerator.GenerateFrequecyPhonetic(Departure.Freq) + ".";

                            SpeechExchange.DisplayPhrase += " contact " + Departure.SpokenTypeName + " on " + Departure.FrequencyStr;
                            SpeechExchange.DisplayResponsePhrase += "." + Departure.SpokenTypeName + " on " + Departure.FrequencyStr + ".";

                            CTC.AddToListBox("Contact: ", Departure.Freq.ToString());

                            SpeechExchange.ATCInfos.Add(new ATCInfo(Departure.DisplayName, Departure.FrequencyStr, ATCInfoType.Controller));
                        }
                        else if (P2ASIM.radioStack.ActiveComCtlr.IsEquivalentType(ATCCtlrType.Departure, false))
                        {
                            if (DataMgr.userAcft.OnGround)
                            {
                                SpeechExchange.InitialPhrase += ", and return to tower";
                                SpeechExchange.DisplayPhrase += ", and return to tower";
                            }
                        }
                    }
                    else
                    {
                        if (P2ASIM.radioStack.ActiveComCtlr.IsEquivalentType(ATCCtlrType.Departure, false))
                        {
                            if (DataMgr.userAcft.OnGround)
                            {
                                SpeechExchange.InitialPhrase += ", and return to tower";
                                SpeechExchange.DisplayPhrase += ", and return to tower";
                            }
                        }
                    }
                }
                else
                {
                    // With no departure controllers, or no departure airport below, the
                    // return-to-tower clause needs a Center-type active controller instead.
                    if (P2ASIM.radioStack.ActiveComCtlr.IsEquivalentType(ATCCtlrType.Center, false))
                    {
                        if (DataMgr.userAcft.OnGround)
                        {
                            SpeechExchange.InitialPhrase += ", and return to tower";
                            SpeechExchange.DisplayPhrase += ", and return to tower";
                        }
                    }
                }
            }
            else
            {
                if (P2ASIM.radioStack.ActiveComCtlr.IsEquivalentType(ATCCtlrType.Center, false))
                {
                    if (DataMgr.userAcft.OnGround)
                    {
                        SpeechExchange.InitialPhrase += ", and return to tower";
                        SpeechExchange.DisplayPhrase += ", and return to tower";
                    }
                }
            }
        }

        /// <summary>
        /// Appends a DME fix description: the compass bearing from the aircraft to the airport
        /// position and the distance rounded to a whole number, e.g. 12.6 becomes 13. The distance
        /// is formatted separately for speech and display; both forms use the airport's SpokenName.
        /// </summary>
        internal static void AddSpeedToFixSpeech(ref SpeechExchange SpeechExchange, Airport Wpt)
        {
            string Direction = DataMgr.userAcft.GetCompassBearingFromGeoPoint(Wpt.Position);
            float DistanceFromUser = (float)Math.Round(DataMgr.userAcft.Position.DistanceTo(Wpt.Position), 0);

            SpeechExchange.InitialPhrase += $" the {SpeechGenerator.SpokenDistance(DistanceFromUser)} dme fix of {Direction} radial {Wpt.SpokenName}.";
            SpeechExchange.DisplayPhrase += $" the {SpeechGenerator.DisplayDistance(DistanceFromUser)} dme fix of {Direction} radial {Wpt.SpokenName}.";
        }
        /// <summary>
        /// Builds an approach clearance. It picks a reference waypoint, seeds the response, and may
        /// add a "you are" or "proceed to intercept and cross" clause. It then appends "cleared"
        /// with the approach name, optionally the airport and an outer marker call, and finally
        /// sets the flight state.
        /// </summary>
        internal static void AddFromDistanceSpeech(ref SpeechExchange SpeechExchange, bool InitialToo = false, bool inReply = false)
        {
            Wpt WptToDistanceFrom = DataMgr.ATCFltPlan.NextWpt;
            List<Wpt> dispRte = DataMgr.ATCFltPlan.DisplayRoute;
            // FindIndex gives -1 when NextWpt is not on the display route, and NextWpt is then
            // kept. For route [A,B,C] with NextWpt B (index 1), C is used; with NextWpt C (index
            // 2), 3 is not less than 3, so C is kept.
            int currWptDispRteIndx = dispRte.FindIndex(wpt => wpt.Matches(DataMgr.ATCFltPlan.NextWpt));
            if (currWptDispRteIndx > -1 && currWptDispRteIndx + 1 < dispRte.Count)
            {
                // When NextWpt is on the display route and not its last entry, the waypoint after it is used instead.
                WptToDistanceFrom = DataMgr.ATCFltPlan.DisplayRoute[currWptDispRteIndx + 1];
            }

            // An empty response is seeded with "ok" so that the appended clauses follow an
            // acknowledgement; existing response text is kept and extended.
            if(string.IsNullOrEmpty(SpeechExchange.ResponsePhrase))
            {
                SpeechExchange.ResponsePhrase = "ok";
                SpeechExchange.DisplayResponsePhrase = "ok";
            }

            // A "?Current?" placeholder is replaced by its following waypoint when there is one;
            // otherwise its Name is set to its Identifier and the placeholder itself stays the
            // reference.
            if (WptToDistanceFrom.SpokenName == "?Current?")
            {
                if (WptToDistanceFrom.NextWaypoint != null)
                {
                    WptToDistanceFrom = WptToDistanceFrom.NextWaypoint;
                }
                else { WptToDistanceFrom.Name = WptToDistanceFrom.Identifier; }
            }

            if (DataMgr.userAcft.acftProfile.RNavCapable)
            {
                // The approach must not be visual, and either the waypoint is neither the IAF nor
                // the destination, or the aircraft is more than 10 from the IAF.
                if (ATCMgr.AssignedApproach.Type != ApproachType.Visual && ((!WptToDistanceFrom.Matches(ATCMgr.AssignedApproach.IAF) && !WptToDistanceFrom.Matches(DataMgr.ATCFltPlan.DestinationWpt)) || DataMgr.userAcft.DistanceTo(ATCMgr.AssignedApproach.IAF.Position, true) > 10))
                {//It is more than 10 miles to the IAF
                    SpeechExchange.InitialPhrase += " you are" + WptToDistanceFrom.SpokenName + ",";
                    SpeechExchange.DisplayPhrase += " you are" + WptToDistanceFrom.SpokenName + ",";

                    SpeechExchange.ResponsePhrase += " you are" + WptToDistanceFrom.SpokenName + ",";
                    SpeechExchange.DisplayResponsePhrase += " you are" + WptToDistanceFrom.SpokenName + ",";
                }
            }
            // This clause applies only to non-RNAV aircraft whose reference waypoint is neither
            // the IAF nor the destination, on a non-visual approach.
            if (!WptToDistanceFrom.Matches(ATCMgr.AssignedApproach.IAF))
            { //You are not to the IAF...you should hvae gone over it when intercepting the procedure
                if (ATCMgr.AssignedApproach.Type != ApproachType.Visual && !WptToDistanceFrom.Matches(DataMgr.ATCFltPlan.DestinationWpt))
                {
                    if (!DataMgr.userAcft.acftProfile.RNavCapable)
                    {//If you are RNAV capable you will already have gotten this in the previous lien.
                        SpeechExchange.InitialPhrase += " proceed to intercept and cross" + WptToDistanceFrom.SpokenName + ",";
                        SpeechExchange.DisplayPhrase += " proceed to intercept and cross" + WptToDistanceFrom.SpokenName + ",";

                        SpeechExchange.ResponsePhrase += " proceed to intercept and cross" + WptToDistanceFrom.SpokenName + ",";
                        SpeechExchange.DisplayResponsePhrase += " proceed to intercept and cross" + WptToDistanceFrom.SpokenName + ",";
                    }
                }
            }
            // The spoken fields use SpokenName, the display fields SpokenDisplayName, and the info
            // entry DisplayName.
            SpeechExchange.InitialPhrase += " cleared " + ATCMgr.AssignedApproach.SpokenName;
            SpeechExchange.DisplayPhrase += " cleared " + ATCMgr.AssignedApproach.SpokenDisplayName;

            SpeechExchange.ResponsePhrase += " cleared " + ATCMgr.AssignedApproach.SpokenName;
            SpeechExchange.DisplayResponsePhrase += " cleared " + ATCMgr.AssignedApproach.SpokenDisplayName;
            SpeechExchange.ATCInfos.Add(new ATCInfo("Cleared:", ATCMgr.AssignedApproach.DisplayName, ATCInfoType.Procedure));

            // InitialToo appends the approach airport's name to all four fields.
            if (InitialToo)
            {
                SpeechExchange.InitialPhrase += " to the " + ATCMgr.AssignedApproach._Airport.SpokenName;
                SpeechExchange.DisplayPhrase += " to the " + ATCMgr.AssignedApproach._Airport.SpokenName;

                SpeechExchange.ResponsePhrase += " to the " + ATCMgr.AssignedApproach._Airport.SpokenName;
                SpeechExchange.DisplayResponsePhrase += " to the " + ATCMgr.AssignedApproach._Airport.SpokenName;
            }

            // The outer marker call is added only in a reply to a controller that is tower and not
            // approach, and only on a non-visual approach. It also registers the "#CallOutMarker"
            // trigger.
            if (ATCMgr.AssignedController.IsTower && !ATCMgr.AssignedController.IsApproach && inReply)
            {
                if (ATCMgr.AssignedApproach.Type != ApproachType.Visual)
                {
                    SpeechExchange.InitialPhrase += "...call outer marker";
                    SpeechExchange.DisplayPhrase += "...call outer marker";

                    SpeechExchange.ResponsePhrase += "...call outer marker";
                    SpeechExchange.DisplayResponsePhrase += "...call outer marker";
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("#CallOutMarker");
                }
            }

            // The state is set on every call, whatever clauses were added.
            DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;
        }
        /// <summary>
        /// Returns without changes when there is no assigned approach or no runway on it. Otherwise
        /// it always says "ILS" whatever the approach type, using the runway's SpokenName for
        /// speech and RwyName for display, and sets the cleared-for-approach state.
        /// </summary>
        internal static void AddItsMySpokenApproachSpeech(ref SpeechExchange SpeechExchange)
        {
            if (ATCMgr.AssignedApproach == null || ATCMgr.AssignedApproach._Runway == null) { return; }
            if (string.IsNullOrEmpty(SpeechExchange.ResponsePhrase))
            {
                SpeechExchange.ResponsePhrase = "ok";
                SpeechExchange.DisplayResponsePhrase = "ok";
            }
            SpeechExchange.InitialPhrase += $" cleared ILS approach runway {ATCMgr.AssignedApproach._Runway.SpokenName}.";
            SpeechExchange.ResponsePhrase += $" cleared ILS approach runway {ATCMgr.AssignedApproach._Runway.SpokenName}.";
            SpeechExchange.DisplayPhrase += $" cleared ILS approach runway {ATCMgr.AssignedApproach._Runway.RwyName}.";
            SpeechExchange.DisplayResponsePhrase += $" cleared ILS approach runway {ATCMgr.AssignedApproach._Runway.RwyName}.";
            DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;
        }

        internal static void AddMyArrivalSpeech(ref SpeechExchange SpeechExchange, bool InitialToo = true)
        {
            // The arrival info is marked as delivered, with trigger and timestamp, before any text
            // is built.
            DataMgr.FltStateMgr.LongHandledTriggers.Add("#ATCArrInfoOut");
            DataMgr.FltStateMgr.TimeArrivalInfoDelivered = DateTime.Now;
            // There is no null check here, so AssignedApproach and its _Runway must be set before
            // calling; the airport name is taken from the runway.
            Runway IAFRwy = ATCMgr.AssignedApproach._Runway;

            SpeechExchange.InitialPhrase += " the " + ATCMgr.AssignedApproach.SpokenName + " to the " + IAFRwy._Airport.SpokenName;
            // The response fields are assigned, replacing earlier response text, and begin with a
            // space.
            SpeechExchange.ResponsePhrase = $" I'll plan the " + ATCMgr.AssignedApproach.SpokenName + " to the " + IAFRwy._Airport.SpokenName;

            SpeechExchange.DisplayPhrase += " the " + ATCMgr.AssignedApproach.SpokenDisplayName + " to the " + IAFRwy._Airport.SpokenName;
            SpeechExchange.DisplayResponsePhrase = $" I'll plan the " + ATCMgr.AssignedApproach.SpokenDisplayName + " to the " + IAFRwy._Airport.SpokenName;

            SpeechExchange.ATCInfos.Add(new ATCInfo("Cleared:", ATCMgr.AssignedApproach.DisplayName, ATCInfoType.Procedure));
            // The transition clause and its info entry are added only when the approach has an
            // active transition.
            if (ATCMgr.AssignedApproach.ActiveTransition != null)
            {
                SpeechExchange.InitialPhrase += " via " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition";
                SpeechExchange.ResponsePhrase += " via " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition";

                SpeechExchange.DisplayPhrase += " via " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition";
                SpeechExchange.DisplayResponsePhrase += " via " + ATCMgr.AssignedApproach.ActiveTransitionName + " transition";
                SpeechExchange.ATCInfos.Add(new ATCInfo("Arriving via:", ATCMgr.AssignedApproach.ActiveTransitionName, ATCInfoType.Procedure));
            }
        }
        /// <summary>
        /// Returns "Good evening" by default, including when there is no assigned controller. "Buon
        /// giorno" is returned when the controller's ChatterRegion equals "I.E" exactly, or its
        /// Name matches "AOR_603_M1" ignoring case.
        /// </summary>
        internal static string GetGreetingFromAcars()
        {
            string Greeting = "Good evening";
            if (ATCMgr.AssignedController != null)
            {
                if (new string[] { "I.E" }.Contains(ATCMgr.AssignedController.ChatterRegion) || string.Equals(ATCMgr.AssignedController.Name, "AOR_603_M1", StringComparison.OrdinalIgnoreCase))
                {
                    Greeting = "Buon giorno";
                }
            }
            return Greeting;
        }

        /// <summary>
        /// Appends a salutation on about half the calls. Each field gets its own
        /// SpokenRandomSalutation call: false for the initial and display phrases, true for the two
        /// response fields.
        /// </summary>
        internal static void AddSalutation(ref SpeechExchange SpeechExchange)
        {
            if (Helper.RandomTrueFalse())
            {
                SpeechExchange.InitialPhrase += SpeechGenerator.SpokenRandomSalutation(false);
                SpeechExchange.ResponsePhrase += SpeechGenerator.SpokenRandomSalutation(true);
                SpeechExchange.DisplayPhrase += SpeechGenerator.SpokenRandomSalutation(false);
                SpeechExchange.DisplayResponsePhrase += SpeechGenerator.SpokenRandomSalutation(true);
            }
        }
    }
}
