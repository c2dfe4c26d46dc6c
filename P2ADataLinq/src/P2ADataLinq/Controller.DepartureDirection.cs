/*
 * Builds the controller's spoken and displayed replies for a departure-direction request and for
 * the tower's runway checks. Each reply is a SpeechExchange with four phrase strings: the spoken
 * and displayed controller phrase and the spoken and displayed pilot response. DepartureDirection
 * creates a new exchange and stores it in a field. The tower methods take the caller's exchange by
 * ref and append to it, or overwrite its response phrases. All of them read shared state:
 * ATCMgr.AssignedRunway, DataMgr.userAcft and the flight state manager's current state and
 * LongHandledTriggers set.
 */
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region Interactions 

        #region General

        /// <summary>
        /// Returns the assigned runway's pattern altitude minus a random number of hundreds of
        /// feet, with the range chosen by the user aircraft's class. For example, with PatternAltFt
        /// 1000 and a GA_Single where RandomNumber returns 6, the result is 1000 - 600 = 400.
        /// </summary>
        private int GetAltitudeForAClassOfAircraft()
        {
            // The class ranges apply only when a user aircraft with a profile and a type other
            // than None exists; otherwise the code falls through to the widest range, 0 to 7.
            if (P2ADataLinq.Data.DataMgr.userAcft != null && P2ADataLinq.Data.DataMgr.userAcft.acftProfile != null && P2ADataLinq.Data.DataMgr.userAcft.acftProfile.AcftType != AircraftType.None)
            {
                switch (P2ADataLinq.Data.DataMgr.userAcft.acftProfile.AcftType)
                {
                    case AircraftType.GA_Single:
                        return (ATCMgr.AssignedRunway.PatternAltFt - (Helper.RandomNumber(5, 7) * 100));
                    case AircraftType.GA_Twin:
                        return (ATCMgr.AssignedRunway.PatternAltFt - (Helper.RandomNumber(4, 7) * 100));
                    case AircraftType.GA_TurboProp:
                        return (ATCMgr.AssignedRunway.PatternAltFt - (Helper.RandomNumber(3, 6) * 100));
                    case AircraftType.BizJet:
                        return (ATCMgr.AssignedRunway.PatternAltFt - (Helper.RandomNumber(2, 5) * 100));
                    case AircraftType.Airliner:
                        return (ATCMgr.AssignedRunway.PatternAltFt - (Helper.RandomNumber(0, 5) * 100));
                    // Any class not listed above gets the 3 to 7 range.
                    default:
                        return (ATCMgr.AssignedRunway.PatternAltFt - (Helper.RandomNumber(3, 7) * 100));
                }
            }

            return (ATCMgr.AssignedRunway.PatternAltFt - (Helper.RandomNumber(0, 7) * 100));
        }

        private void DepartureDirection(SpeechInteraction si)
        {
            // A fresh exchange is built on every call, so nothing from an earlier departure reply
            // carries over.
            SpeechExchange se = new SpeechExchange();
            string dirNum = si.GetSubjectValue("directionOfTraffic");
            // When the subject is missing, the empty exchange is still stored below, so the
            // previous reply is replaced by a blank one.
            if (dirNum != null)
            {
                switch (dirNum ?? "")
                {
                    // A spoken "0" or an empty value is answered with "Unable" and gets no closing
                    // phrase.
                    case "0":
                    case "":
                        se.InitialPhrase += " Unable";
                        se.DisplayPhrase += " Unable";
                        break;
                    default:
                        {
                            // The runway is taken as the one nearest the user aircraft, not
                            // ATCMgr.AssignedRunway, so headings and pattern altitude come from
                            // it.
                            Runway r = P2ADataLinq.Data.DataMgr.userAcft.NearestRunway(null);

                            if (dirNum.ToLower().InList(new List<string> { "left", "right", "north", "south" }, true))
                            {
                                string dStr = dirNum.Substring(dirNum, new List<string> { "left", "right", "north", "south" });
                                // dStr is picked out of dirNum using the same four words, then
                                // turned into a heading.
                                int dHeading = Geo.HeadingFromSpokenCompassDirection(dStr);

                                // A heading of 0, or a turn of more than 120 degrees away from the
                                // runway heading, is answered with closed traffic instead of a
                                // straight climb-out. For example, with runway heading 360 and
                                // "south" mapping to 180, the turn exceeds 120 and closed traffic
                                // is issued.
                                if (dHeading == 0 || Math.Abs(Geo.TurnToBearingDegrees(r.RwyHeading, dHeading)) > 120)
                                {
                                    // The side (tdir) is computed from r.Heading, while the
                                    // 120-degree test above uses r.RwyHeading.
                                    string tdir = Geo.TurnToBearingDirection((int)r.Heading, dHeading);

                                    // The climb limit is pattern altitude plus 500 ft; for
                                    // example, a 1000 ft pattern gives 1500.
                                    se.InitialPhrase += " make right closed traffic until " + P2ADataLinq.Data.SpeechGenerator.GenerateAltitudePhonetic(r.PatternAltFt + 500) + " " + tdir + " of runway " + dStr;
                                    se.DisplayPhrase += " make right closed traffic until " + P2ADataLinq.Data.SpeechGenerator.GenerateAltitudePhonetic(r.PatternAltFt + 500) + " " + tdir + " of runway " + dStr;
                                    se.ResponsePhrase += " make right closed traffic until " + P2ADataLinq.Data.SpeechGenerator.GenerateAltitudePhonetic(r.PatternAltFt + 500) + " " + tdir + " of " + dStr;
                                    se.DisplayResponsePhrase += " make right closed traffic until " + P2ADataLinq.Data.SpeechGenerator.GenerateAltitudePhonetic(r.PatternAltFt + 500) + " " + tdir + " of " + dStr;
                                    // The same limit, converted to system units, is passed on in
                                    // ATCInfos alongside the phrases.
                                    se.ATCInfos.Add(Converter.ToSystemUnit((Double)(r.PatternAltFt + 500)));
                                }
                                else
                                {
                                    se.InitialPhrase += " fly runway heading until " + dirNum + ", then as filed";
                                    se.DisplayPhrase += " fly runway heading until " + dirNum + ", then as filed";
                                    se.ResponsePhrase += " fly runway heading until " + dirNum + ", then as filed";
                                    se.DisplayResponsePhrase += " fly runway heading until " + dirNum + ", then as filed";
                                }
                            }
                            else if (dirNum.ToLower().InList(new List<string> { "1", "one" }, true))
                            {
                                se.InitialPhrase += " fly runway heading until " + dirNum + ", then straight out departure";
                                se.DisplayPhrase += " fly runway heading until " + dirNum + ", then straight out departure";
                                se.ResponsePhrase += " fly runway heading until " + dirNum + ", straight out departure";
                                se.DisplayResponsePhrase += " fly runway heading until " + dirNum + ", straight out departure";
                            }
                            else if (dirNum.ToLower().InList(new List<string> { "left turn", "right turn" }, true))
                            {
                                se.InitialPhrase += " fly runway heading until " + dirNum + ", then turn as requested";
                                se.DisplayPhrase += " fly runway heading until " + dirNum + ", then turn as requested";
                                se.ResponsePhrase += " fly runway heading until " + dirNum + ", then as filed";
                                se.DisplayResponsePhrase += " fly runway heading until " + dirNum + ", then as filed";
                            }
                            else if (dirNum.ToLower().InList(new List<string> { "straight out" }, true))
                            {
                                se.InitialPhrase += " fly runway heading until " + dirNum + ", then straight out";
                                se.DisplayPhrase += " fly runway heading until " + dirNum + ", then straight out";
                                se.ResponsePhrase += " fly runway heading until " + dirNum + ", straight out";
                                se.DisplayResponsePhrase += " fly runway heading until " + dirNum + ", straight out";
                            }
                            // Every value other than "0" or empty gets this closing, even one that
                            // matched none of the branches above. It goes only on the controller
                            // phrases; the pilot response phrases never include it.
                            se.InitialPhrase += ", radar service terminated, frequency change approved";
                            se.DisplayPhrase += ", radar service terminated, frequency change approved";
                        }
                        break;
                }
            }

            // The reply is handed over through this field, not returned.
            caa844601f3c61219ccf2d323b4fecd0d = se;

        }

        #endregion

        #region Tower


        /// <summary>
        /// Appends a "say again" with the active runway when the pilot names a runway other than
        /// the assigned one. Nothing is added when no runway name was recognised.
        /// </summary>
        void ConfirmActiveRunway(SpeechInteraction si, ref SpeechExchange se)
        {
            NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

            logger.Info("{0}: ConfirmActiveRunway", "State");

            string rname = si.GetRunwayName();

            if (!string.IsNullOrEmpty(rname))
            {

                // The check is skipped only when both the assigned runway's spoken name and the
                // pilot's full text mention "closed". The null check on AssignedRunway guards the
                // accesses that follow.
                if (ATCMgr.AssignedRunway != null && (!ATCMgr.AssignedRunway.SpokenName.ToLower().Contains("closed") || !si.FullText.Contains("closed")))
                {
                    // Names are compared as exact strings, with null treated as empty.
                    if ((ATCMgr.AssignedRunway.Name ?? "") != (rname ?? ""))
                    {
                        // The spoken phrase uses SpokenName and the display phrase uses RwyName,
                        // so the two can differ in wording.
                        se.InitialPhrase += ", say again, active runway " + ATCMgr.AssignedRunway.SpokenName;
                        se.DisplayPhrase += ", say again, active runway " + ATCMgr.AssignedRunway.RwyName;
                    }
                }
            }
        }

        /// <summary>
        /// Outside the ClearedToLineUpAndWait state, any call only appends ", say again". In that
        /// state, a runway name that differs from the assigned one draws a correction.
        /// </summary>
        void CheckForLTUW(SpeechInteraction si, ref SpeechExchange se)
        {
            if (P2ADataLinq.Data.DataMgr.FltStateMgr.State != FlightState.ClearedToLineUpAndWait)
            {
                se.InitialPhrase += ", say again";
                se.DisplayPhrase += ", say again";
                return;
            }
            else
            {
                string rname = si.GetRunwayName();

                // AssignedRunway is read here without a null check, so it must be set whenever the
                // state is ClearedToLineUpAndWait.
                if (!string.IsNullOrEmpty(rname))
                {
                    if ((ATCMgr.AssignedRunway.Name ?? "") != (rname ?? ""))
                    {
                        if (!ATCMgr.AssignedRunway.RwyName.Contains("closed"))
                        {
                            se.InitialPhrase += ", Negative, you are cleared to lineup and wait runway " + ATCMgr.AssignedRunway.SpokenName + ", say again";
                            // The response phrases are assigned, not appended, so any response
                            // text already in the exchange is replaced by the correction.
                            se.ResponsePhrase = "Corrected: LTUW " + ATCMgr.AssignedRunway.SpokenName + ", say again";
                            se.DisplayPhrase += ", Negative, you are cleared to lineup and wait runway " + ATCMgr.AssignedRunway.RwyName + ", say again";
                            se.DisplayResponsePhrase = "Corrected: LTUW " + ATCMgr.AssignedRunway.RwyName + ", say again";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the listed takeoff and pattern states are accepted; any other state appends ", say
        /// again" and returns.
        /// </summary>
        void ConfirmRunwayForTakeoff(SpeechInteraction si, ref SpeechExchange se)
        {
            NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

            logger.Info("{0}: ConfirmRunwayForTakeoff", "State");

            if (!P2ADataLinq.Data.DataMgr.FltStateMgr.State.InList(new List<FlightState> { FlightState.ClearedForTakeoff, FlightState.TakeoffIFR, FlightState.TakeoffVFR, FlightState.LandingPattern, FlightState.TakeoffIFR }))
            {
                se.InitialPhrase += ", say again";
                se.DisplayPhrase += ", say again";
                return;
            }

            // The trigger name is added before any work, so later calls do nothing until something
            // removes "ConfirmRunwayForTakeoff" from LongHandledTriggers.
            if (!P2ADataLinq.Data.DataMgr.FltStateMgr.LongHandledTriggers.Contains("ConfirmRunwayForTakeoff"))
            {
                P2ADataLinq.Data.DataMgr.FltStateMgr.LongHandledTriggers.Add("ConfirmRunwayForTakeoff");

                string rname = si.GetRunwayName();

                if (!string.IsNullOrEmpty(rname))
                {
                    if ((ATCMgr.AssignedRunway.Name ?? "") != (rname ?? ""))
                    {
                        if (!ATCMgr.AssignedRunway.RwyName.Contains("closed"))
                        {
                            se.InitialPhrase += ", Negative, you are cleared for takeoff runway" + ATCMgr.AssignedRunway.SpokenName + ", say again";
                            // As in CheckForLTUW, the response phrases are overwritten rather than
                            // appended.
                            se.ResponsePhrase = "Corrected: Cleared for Takeoff " + ATCMgr.AssignedRunway.SpokenName + ", say again";
                            se.DisplayPhrase += ", Negative, you are cleared for takeoff runway" + ATCMgr.AssignedRunway.RwyName + ", say again";
                            se.DisplayResponsePhrase = "Corrected: Cleared for Takeoff " + ATCMgr.AssignedRunway.RwyName + ", say again";
                        }
                    }
                }

                // DenyTakeoffClearance runs on every first pass, whether or not the runway names
                // matched.
                DenyTakeoffClearance(si, ref se, false);

                // The HoldShortCancel trigger is cleared after the takeoff confirmation has been
                // handled.
                DataMgr.FltStateMgr.LongHandledTriggers.Remove("HoldShortCancel");
            }
        }

        #endregion
        #endregion
    }


}
