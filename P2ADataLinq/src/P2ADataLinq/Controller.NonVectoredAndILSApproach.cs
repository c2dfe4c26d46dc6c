/*
 * Issues approach clearances for the Controller. One method builds the spoken and displayed text
 * for an approach flown by procedure rather than by vectors. The other selects and installs an
 * ILS-family approach for a runway. Both work on a SpeechExchange passed by reference, appending
 * to its initial, display and response phrases, and both read and change shared state in ATCMgr,
 * FltStateMgr and the ATC flight plan. SetUpILSApproach calls StartNonVectoredApproach, after
 * SetUpNonVectoredApproach, when neither the assigned approach nor the caller asks for vectors;
 * flight plan changes are made on a clone that is then installed through fltPlanMgr.
 */
using System;
using System.Linq;
using System.Windows;
using BeatlesBlog.SimConnect;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using P2ADataLinq.User;
using static P2ADataLinq.Data.DataMgr;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region approach

        /// <summary>
        /// Builds the non-vectored approach clearance. The main branch runs when this controller is
        /// the tower or the aircraft is already in or at the approach. There it gives the distance
        /// and bearing to the field, a crossing altitude and, when the geometry fits, a direct-to
        /// fix, then moves the flight state to cleared for approach. Otherwise only the approach
        /// authorization is added; if the aircraft is already cleared, ParrotDestroyer runs
        /// instead, unless CLEARED_FOR_APPROACH is a long-handled trigger.
        /// </summary>
        public void StartNonVectoredApproach(ref SpeechExchange exch)
        {
            // Without named approach waypoints there is nothing to clear to, so the exchange is
            // left unchanged.
            if (ATCMgr.AssignedApproach == null || ATCMgr.AssignedApproach.NamedWpts == null || ATCMgr.AssignedApproach.NamedWpts.Count == 0)
                return;

            Airport arpt = ATCMgr.AssignedApproach._Airport;
            Runway rwy = ATCMgr.AssignedApproach._Runway;
            if (ControllerIsTower() || FltStateMgr.LongHandledTriggers.Contains(ProcType.APPR.ToString()) || ATCFltPlan.NextWpt.OwnerType == WptOwnerType.APPR || ATCFltPlan.NextWpt.Identifier == ProcType.APPR.ToString())
            {
                string bearing = userAcft.GetCompassBearingFromGeoPoint(arpt.Position);
                float dist = (float)Math.Round(userAcft.DistanceToAirport(arpt), 0);

                // A blank response is filled with Roger and the initial and display phrases are
                // emptied, so the text appended below starts from an empty string with a leading
                // period.
                if (string.IsNullOrEmpty(exch.ResponsePhrase))
                {
                    exch.ResponsePhrase = "Roger";
                    exch.DisplayResponsePhrase = "Roger";
                    exch.InitialPhrase = "";
                    exch.DisplayPhrase = "";
                }

                // Distance, altitude and direct-to text are only added while the aircraft is
                // neither cleared to land nor cleared for the approach; in those two states only
                // the authorization further down may be added.
                if (!new FlightState[] { FlightState.ClearedToLand, FlightState.ClearedForApproach }.Contains(FltStateMgr.State))
                {
                    exch.InitialPhrase += ". " + SpeechGenerator.SpokenDistance(dist) + " to the " + bearing + ".";
                    exch.DisplayPhrase += ". " + SpeechGenerator.DisplayDistance(dist) + " to the " + bearing + ".";

                    // The airport controller is set only when the phrase mentions neither overhead
                    // nor report.
                    if (!exch.InitialPhrase.Contains("overhead"))
                    {
                        if (!exch.InitialPhrase.ToLower().Contains("report", StringComparison.OrdinalIgnoreCase))
                        {
                            SetAirportController(ref exch);
                        }
                    }

                    exch.ATCInfos.Add(new ATCInfo(ATCFltPlan.DestinationAirport.IcaoCode));

                    // passAlt is the altitude to cross before the approach: the first at-or-above
                    // constrained waypoint's target, else the assigned altitude capped at the
                    // higher of the IF's target and top altitudes. For example, assigned 8000 with
                    // an IF target of 2500 and a top of 4000 gives min(8000, max(2500, 4000)) =
                    // 4000.
                    int passAlt = 0;
                    if (ATCMgr.AssignedApproach.AtOrAboveAltitudeConstrainedWpts.Count > 0)
                    {
                        passAlt = ATCMgr.AssignedApproach.AtOrAboveAltitudeConstrainedWpts.First().TargetAltitude;
                    }
                    else
                    {
                        passAlt = Math.Min(ATCMgr.AssignedAltitude, Math.Max(ATCMgr.AssignedApproach.IF.TargetAltitude, ATCMgr.AssignedApproach.IF.TopAltitude));
                    }

                    // Direct-to and descent instructions are only given when no approach
                    // transition is active.
                    if (ATCMgr.AssignedApproach.ActiveTransition == null)
                    {
                        if (ATCFltPlan.ActiveSTAR != null)
                        {
                            // A descent is issued only when the assigned altitude is more than
                            // 1000 ft above passAlt: with passAlt 3000, an assigned 5000 becomes
                            // 3000, while an assigned 4000 is left alone.
                            if (ATCMgr.AssignedAltitude > passAlt + 1000)
                            {
                                ATCMgr.NewAssignedAltitude = passAlt;
                                CheckAssignedAltitude(ref exch, false, true, false, false);
                            }

                            // The STAR's next-to-last named waypoint is the direct-to candidate;
                            // LFBR is the magnetic bearing from it to the first final approach
                            // waypoint.
                            var LFB = ATCFltPlan.ActiveSTAR.NamedWpts.NextToLast();
                            int LFBR = LFB.Position.BearingToMag(ATCMgr.AssignedApproach.FinalWpts.First().Position, ATCMgr.AssignedApproach._Airport.MagVariation);
                            int lfbIndex = ATCFltPlan.DisplayRoute.FindIndex(a => a is Wpt && a.OwnerType == WptOwnerType.STAR);
                            int currIdx = ATCFltPlan.DisplayRoute.FindIndex(a => a == LFB);
                            int finalIdx = ATCFltPlan.DisplayRoute.FindIndex(a => a is Wpt && a.OwnerType == WptOwnerType.ApprTransition);
                            // The candidate must lie in the display route at or after the first
                            // STAR waypoint; an index of -1 means it is not in the route at all.
                            if (currIdx > -1 && currIdx >= lfbIndex)
                            {
                                // The candidate qualifies when the bearing from it to the final is
                                // within 20 degrees of the final course. It must also either have
                                // its own track within 100 degrees of that course or lie within
                                // 0.5 NM of the line through the final waypoints.
                                if (Math.Abs(Geo.TurnToBearingDegrees((float)LFBR, (float)ATCMgr.AssignedApproach.FinalCourse)) < 20)
                                {
                                    if (Math.Abs(Geo.TurnToBearingDegrees((float)LFB.Track, (float)ATCMgr.AssignedApproach.FinalCourse)) < 100
                                    || Geo.GetDistanceOffCourseNM(ATCMgr.AssignedApproach.FinalWpts.Last().Position, ATCMgr.AssignedApproach.FinalWpts.First().Position, LFB.Position) < 0.5)
                                    {
                                        if (!new string[] { "DCT" }.Contains(LFB.Identifier))
                                        {
                                            if (!LFB.Passed)
                                            {
                                                // No direct-to is given when the candidate is the
                                                // approach's first named waypoint.
                                                if (!LFB.Matches(ATCMgr.AssignedApproach.NamedWpts.First()))
                                                {
                                                    exch.InitialPhrase += ". Direct " + LFB.Identifier + ".";
                                                    exch.DisplayPhrase += ". Direct " + LFB.Identifier + ".";
                                                    exch.ResponsePhrase += ". Direct " + LFB.Identifier + ".";
                                                    exch.DisplayResponsePhrase += ". Direct " + LFB.Identifier + ".";
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (passAlt > 0)
                        {
                            if (passAlt < ATCMgr.AssignedAltitude)
                            {
                                // Without a STAR, the crossing fix defaults to the next waypoint.
                                // If the next leg's altitude constraint is found in the display
                                // route, that entry is used instead, stepping past DCT entries but
                                // never beyond the last entry.
                                Wpt passWpt = ATCFltPlan.NextWpt;
                                int passWptIdx = ATCFltPlan.DisplayRoute.FindIndex(a => a == ATCFltPlan.NextLeg.ToAltitudeConstraint);
                                if (passWptIdx > -1)
                                {
                                    while (passWptIdx < ATCFltPlan.DisplayRoute.Count - 1 && new[] { "DCT" }.Contains(ATCFltPlan.DisplayRoute[passWptIdx].Identifier)) passWptIdx++;
                                    passWpt = (Wpt)ATCFltPlan.DisplayRoute[passWptIdx];
                                }

                                if (!passWpt.Passed)
                                {
                                    // The direct-to is skipped for approach, transition and DCT
                                    // entries, for the approach's first named waypoint, and for
                                    // any identifier containing the airport's ICAO code.
                                    if (passWpt.OwnerType != WptOwnerType.APPR && !new string[] { "DCT" }.Contains(passWpt.Identifier) && passWpt.OwnerType != WptOwnerType.ApprTransition
                                    && !passWpt.Matches(ATCMgr.AssignedApproach.NamedWpts.First()) && !passWpt.Identifier.Contains(ATCMgr.AssignedApproach._Airport.IcaoCode))
                                    {
                                        exch.InitialPhrase += ". Direct " + passWpt.Identifier + ".";
                                        exch.DisplayPhrase += ". Direct " + passWpt.Identifier + ".";
                                        exch.ResponsePhrase += ". Direct " + passWpt.Identifier + ".";
                                        exch.DisplayResponsePhrase += ". Direct " + passWpt.Identifier + ".";
                                    }
                                }

                                // A visual approach gets a turn toward the IF and the
                                // vectored-approach state, which also keeps the authorization
                                // block below from running for it.
                                if (ATCMgr.AssignedApproach.Type == ApproachType.Visual)
                                {
                                    SpeechHelper.FixTurnToBearing(ref exch, ATCMgr.AssignedApproach.IF);
                                    FltStateMgr.State = FlightState.ClearedForVectoredApproach;
                                }

                                ATCMgr.NewAssignedAltitude = passAlt;
                                CheckAssignedAltitude(ref exch, false, true, false, false);
                            }
                        }
                    }

                    // Visual approaches stay in their vectored state; other types receive the
                    // authorization with its first flag set and are marked cleared for approach.
                    if (FltStateMgr.State != FlightState.ClearedForApproach && ATCMgr.AssignedApproach.Type != ApproachType.Visual)
                    {
                        SpeechHelper.CheckApproachAuthorization(ref exch, true, false);
                        FltStateMgr.State = FlightState.ClearedForApproach;
                    }
                }
                else
                {
                    // Reached when the aircraft is already cleared to land or for the approach;
                    // only the cleared-to-land case gets the authorization, with the second flag
                    // set.
                    if (FltStateMgr.State != FlightState.ClearedForApproach)
                    {
                        SpeechHelper.CheckApproachAuthorization(ref exch, false, true);
                        FltStateMgr.State = FlightState.ClearedForApproach;
                    }
                }
            }
            else
            {
                if (FltStateMgr.State != FlightState.ClearedForApproach)
                {
                    SpeechHelper.CheckApproachAuthorization(ref exch, false, true);
                    FltStateMgr.State = FlightState.ClearedForApproach;
                }
                else if (!FltStateMgr.LongHandledTriggers.Contains("CLEARED_FOR_APPROACH"))
                    SpeechHelper.ParrotDestroyer(ref exch, true);
            }

            // When the current controller is of neither approach nor tower type and the next
            // waypoint belongs to the approach, an approach controller for the airport is assigned
            // and, if that succeeds, made the active controller.
            if (!ATC.IsEquivalentType(ATCCtlrType.Approach))
            {
                if (!ATC.IsEquivalentType(ATCCtlrType.Tower))
                {
                    if (ATCFltPlan.NextWpt.OwnerType == WptOwnerType.APPR)
                    {
                        if (!ATC.IsEquivalentType(ATCCtlrType.Approach))
                        {
                            if (ATCMgr.AssignApproachController(ATCMgr.AssignedApproach._Airport))
                            {
                                SetATCController(ATCMgr.AssignedController, ref exch, false, true);
                            }
                        }
                    }
                }
            }
        }

        #endregion approach
        /// <summary>
        /// Routine to set up an ILS approach to the specified Runway given
        /// </summary>
        /// <param name="exch"></param>
        /// <param name="Rwy"></param>
        /// <param name="StartApproachNow"></param>
        /// <param name="StartAtAcftPos"></param>
        public void SetUpILSApproach(ref SpeechExchange exch, Runway Rwy, bool Vectors, bool StartApproachNow, bool StartAtAcftPos = false)
        {
            // Vectors is combined with ATCMgr.ApproachIsVectored to choose between the vectored
            // and procedure paths. Any exception is logged and not rethrown, so any state changed
            // before the failure stays as it was set.
            try
            {
                Runway approachingRunway = null;
                _logger.Info("Controller setting up ILS Approach.");

                // A null runway ends the call with the exchange unchanged; otherwise the
                // controller's airport is taken from the runway when it has none yet.
                if (Rwy == null)
                {
                    return;
                }
                else if (_airport == null)
                {
                    if (Rwy._Airport != null)
                        _airport = Rwy._Airport;
                }

                // A new approach is looked up unless one is already assigned that is of an
                // ILS-family type and on the same runway name, with null names compared as empty
                // strings.
                if (ATCMgr.AssignedApproach == null || (!(new ApproachType[] { ApproachType.LDA, ApproachType.GLS, ApproachType.IGS, ApproachType.ILS, ApproachType.LocalizerOnly, ApproachType.Localizer_Backcourse }.Contains(ATCMgr.AssignedApproach.Type) && (ATCMgr.AssignedApproach.RwyName ?? String.Empty) == (Rwy.RwyName ?? String.Empty))))
                {
                    // A runway with none of the six ILS-family approach types gets an
                    // unavailability phrase and an Understand response, and nothing is assigned.
                    if (Rwy.Approaches.Where(a => new ApproachType[] { ApproachType.ILS, ApproachType.Localizer_Backcourse, ApproachType.LocalizerOnly, ApproachType.LDA, ApproachType.GLS, ApproachType.IGS }.Contains(a.Type)).ToList().Count() == 0)
                    {
                        exch.InitialPhrase += ". ILS is not available to " + Rwy.SpokenName + " at this airport at this time.";
                        exch.ResponsePhrase = "Understand";
                        exch.DisplayPhrase += ". ILS is not available to " + Rwy.RwyName + " at this airport at this time.";
                        exch.DisplayResponsePhrase = "Understand";
                        return;
                    }
                    else
                    {
                        // The lookup tries only ILS and then backcourse, so a runway offering only
                        // LDA, GLS, IGS or localizer-only approaches passes the check above but
                        // leaves the assigned approach as it was.
                        approachingRunway = Rwy;
                        Approach ils = Rwy.GetApproach(ProcType.ILS.ToString(), ATCFltPlan);
                        if (ils == null)
                        {
                            // With no ILS the backcourse approach is looked up; the assigned
                            // approach stays as it was only when neither exists.
                            ils = Rwy.GetApproach(ApproachType.Localizer_Backcourse.ToString(), ATCFltPlan);
                        }
                        if (ils != null)
                        {
                            ATCMgr.AssignedApproach = ils;
                        }
                    }
                }
                else
                {
                    // An assigned ILS-family approach for this runway is kept, and its own runway
                    // is used.
                    approachingRunway = ATCMgr.AssignedApproach._Runway;
                }

                if (approachingRunway != null)
                {
                    // Still null when Rwy had no ILS or backcourse approach and none was assigned
                    // before.
                    if (ATCMgr.AssignedApproach == null)
                        return;
                    // The assigned runway follows the approach's own runway, which can differ from
                    // Rwy when an earlier approach was kept because no ILS or backcourse approach
                    // was found.
                    ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
                    if (ATCFltPlan != null)
                    {
                        if (ATCFltPlan.ActiveApproach != null)
                        {
                            // The flight plan is rebuilt only when its active approach has a
                            // different name; a plan with no active approach is left as it is.
                            if (ATCFltPlan.ActiveApproach.Name != ATCMgr.AssignedApproach.Name)
                            {
                                var rQ = ATCFltPlan.Clone();
                                rQ.ActiveApproach = ATCMgr.AssignedApproach.Clone();
                                rQ.BuildFullAndDisplayRoutes(false);
                                fltPlanMgr.SetATCFltPlan(rQ);
                            }
                        }
                    }
                    // The type is recorded as ILS whatever the selected approach's actual type.
                    ATCMgr.AssignedApproachType = ApproachType.ILS;
                }
                else
                {
                    // Reached only when a kept approach has no runway.
                    exch.InitialPhrase += ". Cleared for approach.";
                    exch.ResponsePhrase = "Roger.";
                    exch.DisplayPhrase += ". Cleared for approach.";
                    exch.DisplayResponsePhrase = "Roger.";
                    return;
                }

                // Without StartApproachNow the approach is only assigned and the plan updated;
                // nothing is activated or spoken.
                if (StartApproachNow)
                {
                    ATCFltPlan.ApproachStartPosition = userAcft.Position;
                    ATCMgr.AssignedApproach.IsActivated = true;

                    // The procedure path is taken only when neither the assigned approach nor the
                    // caller calls for vectors.
                    if (!ATCMgr.ApproachIsVectored && !Vectors)
                    {
                        SetUpNonVectoredApproach();
                        StartNonVectoredApproach(ref exch);                        
                    }
                    else
                    {
                        var fp = ATCFltPlan.Clone();

                        // SetUpApproach runs on a clone, and the clone is installed whether it
                        // succeeds or not; the outcome only decides which phrases are used.
                        if (fp.SetUpApproach((Vectors || ATCMgr.ApproachIsVectored), StartApproachNow, StartAtAcftPos))
                        {
                            fltPlanMgr.SetATCFltPlan(fp);

                            // The leg after the one named like the approach runway is made the
                            // active sequence leg.
                            int fdrIdx = ATCFltPlan.DisplayLegs.ToList().FindIndex(a => a.Name == DataMgr.ATCFltPlan.ActiveApproach._Runway.RwyName);
                            if (fdrIdx > -1)
                            {
                                bool sqrc = ATCFltPlan.LegSequencer.SetActiveSequenceLeg(ATCFltPlan.DisplayLegs[fdrIdx + 1]);
                            }
                            // Vectors is set to 1 only when vectors, an immediate start and a
                            // start at the aircraft position are all requested.
                            if (Vectors && StartApproachNow && StartAtAcftPos)
                            {
                                FltStateMgr.Vectors = 1;
                            }

                            this.TowerCaptured(ref exch);
                        }
                        else
                        {
                            // On failure all four phrases are replaced rather than appended to.
                            exch.InitialPhrase = "We cannot expect an approach from your present position.";
                            exch.ResponsePhrase = "Roger. Proceed by flight plan.";
                            exch.DisplayPhrase = "We cannot expect an approach from your present position.";
                            exch.DisplayResponsePhrase = "Roger. Proceed by flight plan.";
                            fltPlanMgr.SetATCFltPlan(fp);
                        }
                    }
                    // The approach is marked started on both paths, including a failed vectored
                    // setup.
                    ATCMgr.AssignedApproach.isStarted = true;
                }

            }
            catch (Exception ex)
            {
                _logger.Error("SetUpILSApproach Failed: " + ex.ToString());
            }
        }
    }
}
