/*
 * Appends altitude instructions to a shared SpeechExchange when the aircraft is off its assigned,
 * enroute or SID altitude, and finishes cancelling a heading command. Each reaction builds the
 * spoken and display text side by side through SpeechGenerator and updates the icon with the
 * assigned altitude. When the initial phrase fails the call sign check, each reaction also adds an
 * affirm and a readback to the response phrases. Reactions coordinate through string flags in the
 * flight state manager: SIDClimbRestriction links the two SID reactions, and ProcessingAssignedAlt
 * silences the above and below assigned altitude reactions. The changeAltTo1800 field flips after
 * every generated instruction, so successive calls pass alternating values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Schema;
using P2ADataLinq.Data;
using NLog;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region System Reactions

        /// <summary>
        /// Acts only in the IFR takeoff, departure or enroute states, and only while
        /// ProcessingAssignedAlt is absent. Otherwise the exchange is left untouched. The deviation
        /// is measured from MSL altitude.
        /// </summary>
        public void rOnAboveAssignedAltitude(ref SpeechExchange exch)
        {
            mylog.Info("Going to maintain assigned ALtitude");
            if (new P2AEnums.FlightState[] {P2AEnums.FlightState.TakeoffIFR, P2AEnums.FlightState.DepartureIFR, P2AEnums.FlightState.EnRouteIFR}.Contains(DataMgr.FltStateMgr.State) 
                && !DataMgr.FltStateMgr.LongHandledTriggers.Contains("ProcessingAssignedAlt"))
            {
                // Threshold passed to SpeechGenerator is 18000 by default. It is replaced by
                // TransitionFlightLevelAltitude only when TransitionAltitude differs from 18000,
                // so a transition altitude of exactly 18000 keeps 18000.
                int alt = 18000;
                if (TransitionAltitude != 18000)
                {
                    alt = TransitionFlightLevelAltitude;
                }
                // The tolerance is half the allowed variance, for example 300 gives 150.
                exch.InitialPhrase += SpeechGenerator.SpokenAltitudeChange(DataMgr.userAcft.AltMSL, ATCMgr.AssignedAltitude,
                                          ATCMgr.AllowedAltVariance / 2, alt, changeAltTo1800) + ". ";
                exch.DisplayPhrase += SpeechGenerator.DisplayAltitudeChange(DataMgr.userAcft.AltMSL, ATCMgr.AssignedAltitude,
                                          ATCMgr.AllowedAltVariance / 2, alt, changeAltTo1800) + ". ";
                SendUpdate("UpdateIcon",ATCMgr.AssignedAltitude.ToString());
                // When the call sign check fails, the response gets an affirm prefix and then the
                // same instruction as a readback. The prefix is added only if the response is
                // empty, so existing response text is kept.
                if (!CallSignMgr.CallSignIsValid(exch.InitialPhrase))
                {
                    if (string.IsNullOrEmpty(exch.ResponsePhrase))
                    {
                        exch.ResponsePhrase = ControllerResponse.Affirm + ". ";
                        exch.DisplayResponsePhrase = ControllerResponse.Affirm + ". ";
                    }

                    exch.ResponsePhrase += SpeechGenerator.SpokenAltitudeChange(DataMgr.userAcft.AltMSL,
                                               ATCMgr.AssignedAltitude,
                                               ATCMgr.AllowedAltVariance/2, alt, this.changeAltTo1800) + ". ";
                    exch.DisplayResponsePhrase += SpeechGenerator.DisplayAltitudeChange(DataMgr.userAcft.AltMSL,
                                               ATCMgr.AssignedAltitude,
                                               ATCMgr.AllowedAltVariance/2, alt, this.changeAltTo1800) + ". ";
                }

                // Flipped after every instruction, even when the readback branch was skipped, so
                // the next reaction passes the opposite value.
                changeAltTo1800 = !changeAltTo1800;
            }
        }

        /// <summary>
        /// Arrival counterpart of the reaction above. It fires only in the vectored VFR, visual or
        /// IFR arrival states with ProcessingAssignedAlt absent, and it measures from indicated
        /// altitude rather than MSL.
        /// </summary>
        public void rOnBelowAssignedAltitude(ref SpeechExchange exch)
        {
            mylog.Info("Going to maintain assigned ALtitude");
            if (new P2AEnums.FlightState[] {P2AEnums.FlightState.VFRVectoredArrival, P2AEnums.FlightState.VectoredVisualApproach, P2AEnums.FlightState.IFRVectoredArrival}
                .Contains(DataMgr.FltStateMgr.State) && !DataMgr.FltStateMgr.LongHandledTriggers.Contains("ProcessingAssignedAlt"))
            {
                int alt = 18000;
                if (TransitionAltitude != 18000)
                {
                    alt = TransitionFlightLevelAltitude;
                }
                exch.InitialPhrase += SpeechGenerator.SpokenAltitudeChange(DataMgr.userAcft.IndicatedAltitude, ATCMgr.AssignedAltitude,
                                          ATCMgr.AllowedAltVariance / 2, alt, changeAltTo1800) + ". ";
                exch.DisplayPhrase += SpeechGenerator.DisplayAltitudeChange(DataMgr.userAcft.IndicatedAltitude, ATCMgr.AssignedAltitude,
                                          ATCMgr.AllowedAltVariance / 2, alt, changeAltTo1800) + ". ";
                SendUpdate("UpdateIcon",ATCMgr.AssignedAltitude.ToString());
                if (!CallSignMgr.CallSignIsValid(exch.InitialPhrase))
                {
                    if (string.IsNullOrEmpty(exch.ResponsePhrase))
                    {
                        exch.ResponsePhrase = ControllerResponse.Affirm + ". ";
                        exch.DisplayResponsePhrase = ControllerResponse.Affirm + ". ";
                    }

                    exch.ResponsePhrase += SpeechGenerator.SpokenAltitudeChange(DataMgr.userAcft.IndicatedAltitude,
                                               ATCMgr.AssignedAltitude,
                                               ATCMgr.AllowedAltVariance/2, alt, this.changeAltTo1800) + ". ";
                    exch.DisplayResponsePhrase += SpeechGenerator.DisplayAltitudeChange(DataMgr.userAcft.IndicatedAltitude,
                                               ATCMgr.AssignedAltitude,
                                               ATCMgr.AllowedAltVariance/2, alt, this.changeAltTo1800) + ". ";
                }

                changeAltTo1800 = !changeAltTo1800;
            }
        }

        /// <summary>
        /// Consumes the SIDClimbRestriction flag that rOnAboveSIDAltitudeRestriction adds; without
        /// that flag nothing happens.
        /// </summary>
        public void rOnPastLastSIDAltitudeRestriction(ref SpeechExchange exch)
        {
            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("SIDClimbRestriction"))
            {
                // The leading ". " separates this text from earlier text. The spoken form passes
                // CurrentTransitionAltitude to SpokenAssignedAltitude, while the display form
                // formats AssignedAltitude directly.
                exch.InitialPhrase += ". Maintain " + ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude) + ". ";
                // The response is overwritten, not appended, so any earlier response text is
                // discarded.
                exch.ResponsePhrase = "Maintain " + ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude) + ". ";
                exch.DisplayPhrase += ". Maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, 0, true) + ". ";
                exch.DisplayResponsePhrase = "Maintain " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, 0, true) + ". ";
                // Zeroing the restriction altitude releases rOnOffEnrouteAltitude, which returns
                // early while this value is above zero. Removing the flag makes this reaction fire
                // once per restriction.
                DataMgr.FltStateMgr.SIDClimbRestrictionAltitude = 0;
                DataMgr.FltStateMgr.LongHandledTriggers.Remove("SIDClimbRestriction");
            }
        }

        /// <summary>
        /// Targets the TopAltitude of the first at-or-below constrained SID waypoint from the
        /// flight plan's next waypoint. With no SID or no such waypoint it returns early, which
        /// also skips the trigger bookkeeping at the end.
        /// </summary>
        public void rOnAboveSIDAltitudeRestriction(ref SpeechExchange exch)
        {
            mylog.Info("Going to maintain below altitude");
            int alt = 18000;
            if (TransitionAltitude != 18000)
            {
                alt = TransitionFlightLevelAltitude;
            }
            SID localsd = ATCMgr.AssignedSID;
            if (localsd == null) return;
            Wpt nextCistWpt = localsd.GetNextAtOrBelowAltConstrainedWpt(DataMgr.ATCFltPlan.NextWpt);
            if (nextCistWpt == null) return;
            // An instruction is issued when the aircraft is not descending at least
            // MinVerticalSpeedFPM, or is more than the full variance above the top. With a minimum
            // of 500, -300 fpm exceeds -500 and triggers it. At -800 fpm and 7200 ft against a
            // 7000 top with variance 300, neither condition holds.
            if (DataMgr.userAcft.VerticalSpeed > ATCMgr.MinVerticalSpeedFPM * -1 
                || DataMgr.userAcft.AltMSL > (nextCistWpt.TopAltitude + ATCMgr.AllowedAltVariance) )
            {
                exch.InitialPhrase += SpeechGenerator.SpokenAltitudeChange(DataMgr.userAcft.AltMSL, nextCistWpt.TopAltitude,ATCMgr.AllowedAltVariance/2, alt, changeAltTo1800);
                exch.DisplayPhrase += SpeechGenerator.DisplayAltitudeChange(DataMgr.userAcft.AltMSL, nextCistWpt.TopAltitude,ATCMgr.AllowedAltVariance/2, alt, changeAltTo1800);
                // The icon shows the assigned altitude, not the waypoint's top altitude.
                SendUpdate("UpdateIcon",ATCMgr.AssignedAltitude.ToString());
                if (!CallSignMgr.CallSignIsValid(exch.InitialPhrase))
                {
                    // The altitude text above has no trailing period, so ". Cross" supplies the
                    // separator. The spoken form spells the identifier phonetically, while the
                    // display form shows it as is.
                    exch.InitialPhrase += ". Cross " + SpeechGenerator.GeneratePhonetic(nextCistWpt.Identifier);
                    exch.DisplayPhrase += ". Cross " + nextCistWpt.Identifier;
                    if (string.IsNullOrEmpty(exch.ResponsePhrase))
                    {
                        exch.ResponsePhrase = ControllerResponse.Affirm + ". ";
                        exch.DisplayResponsePhrase = ControllerResponse.Affirm + ". ";
                    }

                    exch.ResponsePhrase += SpeechGenerator.SpokenAltitudeChange(DataMgr.userAcft.AltMSL, nextCistWpt.TopAltitude,(int)(ATCMgr.AllowedAltVariance/2.0),alt, changeAltTo1800) + ". ";
                    exch.DisplayResponsePhrase += SpeechGenerator.DisplayAltitudeChange(DataMgr.userAcft.AltMSL, nextCistWpt.TopAltitude,(int)(ATCMgr.AllowedAltVariance/2.0),alt, changeAltTo1800) + ". ";
                }

                changeAltTo1800 = !changeAltTo1800;
            }
            // Runs whether or not an instruction was spoken, once a SID and a constrained waypoint
            // exist. It clears the handled AltitudeAtNextDeparturePoint entry and sets
            // SIDClimbRestriction for rOnPastLastSIDAltitudeRestriction.
            DataMgr.FltStateMgr.HandledTriggers.Remove("AltitudeAtNextDeparturePoint");
            // The Contains check keeps a single SIDClimbRestriction entry across repeated calls.
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("SIDClimbRestriction"))
            {
                DataMgr.FltStateMgr.LongHandledTriggers.Add("SIDClimbRestriction");
            }
        }

        public void rOnOffEnrouteAltitude(ref SpeechExchange exch)
        {
            // While VFR flight following is active, nothing is logged, flagged or spoken.
            if (DataMgr.userAcft.VFRFlightFollowingActivated)
            {
                return;
            }
            mylog.Info("Off Enroute Altitude" + DataMgr.userAcft.IndicatedAltitude.ToString() + " Assigned altitude: " +
                       ATCMgr.AssignedAltitudeStr);
            // ProcessingAssignedAlt is added once indicated altitude reaches the flight plan
            // cruise altitude. This is checked when the flag is absent or myTrIsClimb is set, and
            // the flag then blocks the above and below assigned altitude reactions.
            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("ProcessingAssignedAlt") || this.myTrIsClimb)
            {
                if (DataMgr.userAcft.IndicatedAltitude >= DataMgr.ATCFltPlan.CruiseAltitude)
                {
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("ProcessingAssignedAlt");
                }

            }

            // While a SID restriction altitude is pending, this records MoreAssigningAltitudes and
            // returns without speaking. The value returns to 0 in
            // rOnPastLastSIDAltitudeRestriction.
            if (DataMgr.FltStateMgr.SIDClimbRestrictionAltitude > 0)
            {
                if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("MoreAssigningAltitudes"))
                {
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("MoreAssigningAltitudes"); //wait for restriction to be handled.
                }

                return;
            }
            int alt = 18000;
            if (TransitionAltitude != 18000)
            {
                alt = TransitionFlightLevelAltitude;
            }
            // Unlike the other reactions, this one uses the full allowed variance as the
            // tolerance. The initial phrase gets no trailing period.
            exch.InitialPhrase += SpeechGenerator.SpokenAltitudeChange(DataMgr.userAcft.IndicatedAltitude, ATCMgr.AssignedAltitude,
                                                      ATCMgr.AllowedAltVariance, alt, changeAltTo1800);
            exch.DisplayPhrase += SpeechGenerator.DisplayAltitudeChange(DataMgr.userAcft.IndicatedAltitude, ATCMgr.AssignedAltitude,
                                                      ATCMgr.AllowedAltVariance, alt, changeAltTo1800);
            SendUpdate("UpdateIcon",ATCMgr.AssignedAltitude.ToString());
            if (!CallSignMgr.CallSignIsValid(exch.InitialPhrase))
            {
                if (string.IsNullOrEmpty(exch.ResponsePhrase))
                {
                    exch.ResponsePhrase = ControllerResponse.Affirm + ". ";
                    exch.DisplayResponsePhrase = ControllerResponse.Affirm + ". ";
                }

                exch.ResponsePhrase += SpeechGenerator.SpokenAltitudeChange(DataMgr.userAcft.IndicatedAltitude,
                                                           ATCMgr.AssignedAltitude,
                                                           ATCMgr.AllowedAltVariance, alt, changeAltTo1800) + ". ";
                exch.DisplayResponsePhrase += SpeechGenerator.DisplayAltitudeChange(DataMgr.userAcft.IndicatedAltitude,
                                                           ATCMgr.AssignedAltitude,
                                                           ATCMgr.AllowedAltVariance, alt, changeAltTo1800) + ". ";
            }

            // Toggled on every path that reaches phrase generation, as in the other reactions.
            changeAltTo1800 = !changeAltTo1800;
        }
        #endregion

        #region Private Routines

        /// <summary>
        /// Cancels any remaining reactions awaiting complete cancellation
        /// </summary>
        private void CompleteCancelReactions(ref SpeechExchange exch)
        {
            //Check Heading reactions, that was the only one activating the AwaitCancelReaction
            if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("ProcessingHardHeadingCommand"))
            {
                // Reached only while a hard heading command is in progress. It announces the
                // cancellation, overwrites the response, and zeroes both the assigned and the new
                // assigned heading.
                mylog.Info("Complete canceling heading");
                exch.InitialPhrase += CallSignMgr.CallSign + ", we're cancelling heading. ";
                exch.ResponsePhrase = CallSignMgr.CallSign + ", cancel heading assigned. ";
                exch.DisplayPhrase += CallSignMgr.CallSign + ", we're cancelling heading. ";
                exch.DisplayResponsePhrase = CallSignMgr.CallSign + ", cancel heading assigned. ";
                ATCMgr.AssignedHeading = 0;
                ATCMgr.NewAssignedHeading = 0;
            }

            // These resets run whether or not a heading command was pending. They clear the rejoin
            // trigger, the off-course flag and the heading command flag, so later heading
            // reactions start fresh.
            DataMgr.FltStateMgr.HandledTriggers.Remove("FlightPlanRejoinAloftArrives");
            DataMgr.FltStateMgr.IsOffEnrouteCourse = false;
            DataMgr.FltStateMgr.LongHandledTriggers.Remove("ProcessingHardHeadingCommand");
        }
        #endregion



    }
}
