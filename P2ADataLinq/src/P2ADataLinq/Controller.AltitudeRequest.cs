/*
 * Answers a pilot's spoken altitude request to ATC by deciding what altitude to assign and writing
 * the controller's reply into the speech exchange. Spoken, display and response text goes into the
 * exchange, and new altitudes are staged in ATCMgr.NewAssignedAltitude before
 * CheckAssignedAltitude handles them. In vectored-arrival states the target comes from the next
 * flight-plan waypoint. For the listed controller types, the requested altitude is read from the
 * speech result and checked against a floor built from the plan and nearby SID, STAR, approach or
 * route waypoints. It then branches on IFR, SID-climb, flight-following and plain VFR cases, and
 * can rewrite the plan's cruise altitude. Any other controller type just asks the pilot to repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Returns early and adds nothing when the interaction carries neither AltSubject nor
        /// AltSubject2. InitialPhrase and DisplayPhrase are appended to, so earlier text in the
        /// exchange is kept. ResponsePhrase and DisplayResponsePhrase are replaced outright.
        /// </summary>
        private void CheckAltitudeRequest(SpeechInteraction interaction, ref SpeechExchange exchange)
        {
            classLogger.Info("CheckAltitudeRequest: action=" + interaction.GetElementValue("action"));
            if (interaction.GetSubject("AltSubject") == null)
            {
                if (interaction.GetSubject("AltSubject2") == null)
                {
                    return;
                }
            }
            // During IFR vectored arrivals and vectored visual approaches, the requested value is
            // ignored and the next waypoint's target altitude drives the answer.
            if (new FlightState[]
            {
                FlightState.IFRVectoredArrival,
                FlightState.VectoredVisualApproach
            }.Contains(DataMgr.FltStateMgr.State))
            {
                // An aircraft already at or below the next waypoint's target altitude is told its
                // current clearance and nothing is reassigned.
                if (DataMgr.userAcft.AltMSL <= DataMgr.ATCFltPlan.NextWpt.TargetAltitude)
                {
                    exchange.InitialPhrase += "Assigned altitude is " + ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude) + " sir";
                    exchange.ResponsePhrase = "You are already cleared to " + ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude) + " sir";
                    exchange.DisplayPhrase += "Assigned altitude is " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, 0, true) + " sir";
                    exchange.DisplayResponsePhrase = "You are already cleared to " + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, 0, true) + " sir";
                    return;
                }
                // When the current assignment is already below the aircraft, the method returns
                // without adding any reply.
                if (ATCMgr.AssignedAltitude < DataMgr.userAcft.AltMSL)
                {
                    return;
                }
                // Stages the waypoint target and lets CheckAssignedAltitude issue it. The time is
                // recorded afterwards as the moment the aircraft was reported off altitude.
                ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.NextWpt.TargetAltitude;
                CheckAssignedAltitude(ref exchange, true, true, false, false);
                DataMgr.FltStateMgr.TimeReportedOffAltitude = DateTime.Now;
                return;
            }
            else if (new ATCCtlrType[]
            {
                ATCCtlrType.Tower,
                ATCCtlrType.Info_Twr,
                ATCCtlrType.Twr_Dep,
                ATCCtlrType.Twr_Apr,
                ATCCtlrType.Twr_Uni,
                ATCCtlrType.Departure,
                ATCCtlrType.ClearanceDelivery,
                ATCCtlrType.Approach,
                ATCCtlrType.Center,
                ATCCtlrType.RadarControl,
                ATCCtlrType.RadarDirector,
                ATCCtlrType.App_Dep,
                ATCCtlrType.Gnd_Twr,
                ATCCtlrType.Clr_Gnd_Twr,
                ATCCtlrType.Clr_Twr
            }.Contains(this.ATC._Type))
            {
                // Every later step reads the flight plan, so without one the controller asks for
                // the request and stops.
                if (DataMgr.ATCFltPlan == null)
                {
                    exchange.InitialPhrase += "I don't have a filed flight plan. What is your request?";
                    exchange.DisplayPhrase += "I don't have a filed flight plan. What is your request?";
                    return;
                }

                // The requested altitude text comes from the first source that differs from the
                // comparison value: the AltSubject element, then a second element, then the
                // "action" element, then the AltSubject2 subject value. If all four match, the
                // controller asks again.
                string requestedText = interaction.GetElementValue("AltSubject");
                if (requestedText == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(22573))
                {
                    requestedText = interaction.GetElementValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41713));
                }
                if (requestedText == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(22573))
                {
                    requestedText = interaction.GetElementValue("action");
                }
                if (requestedText == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(22573))
                {
                    requestedText = interaction.GetSubjectValue("AltSubject2");
                }
                if (requestedText == A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(22573))
                {
                    exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68096);
                    exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68096);
                    return;
                }

                // Small results are read as hundreds of feet. A result of 350 becomes 35000, while
                // 5000 stays 5000. A result of 0 skips the whole assignment block below.
                int requestedAltitude = SpeechGenerator.SpokenAltitudeToInteger(requestedText);
                // Both earlier values are kept so the final check can tell whether the assignment
                // really changed.
                int previousAssignedAltitude = ATCMgr.AssignedAltitude;
                int previousCruiseAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
                if (requestedAltitude <= 500)
                {
                    requestedAltitude *= 100;
                }

                // True course stays 0 when the plan has no destination. Otherwise it runs from the
                // departure airport, or from the aircraft's current position when the departure
                // position is missing. It feeds every bearing-based altitude calculation below.
                int trueCourse = 0;
                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                {
                    if (DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DepartureAirport.Position != null)
                    {
                        trueCourse = Geo.GetTrueCourseDegrees(DataMgr.ATCFltPlan.DepartureAirport.Position, DataMgr.ATCFltPlan.DestinationAirport.Position);
                    }
                    else
                    {
                        trueCourse = Geo.GetTrueCourseDegrees(DataMgr.userAcft.Position, DataMgr.ATCFltPlan.DestinationAirport.Position);
                    }
                }

                if (requestedAltitude > 0)
                {
                    // minAltitude starts as the plan's flight minimum and may be raised or
                    // replaced by nearby waypoint restrictions.
                    int minAltitude = DataMgr.ATCFltPlan.FlightMinAltitude;
                    int sidConstraintAltitude = 0;
                    Wpt nextWpt = DataMgr.ATCFltPlan.NextWpt;

                    // Procedure waypoints (anything other than Route or Temporary) count only when
                    // closer than 30 in DistanceTo's units.
                    if (nextWpt != null
                        && !new WptOwnerType[] { WptOwnerType.Route, WptOwnerType.Temporary }.Contains(nextWpt.OwnerType)
                        && nextWpt.Position.DistanceTo(DataMgr.userAcft.Position) < 30d)
                    {
                        switch (nextWpt.OwnerType)
                        {
                            // On a SID, the next at-or-below restriction does not raise the floor.
                            // It is kept in sidConstraintAltitude, and any value above 0 sends the
                            // request into the SID-climb branch.
                            case WptOwnerType.SID:
                                if (ATCMgr.AssignedSID != null)
                                {
                                    Wpt sidWpt = ATCMgr.AssignedSID.GetNextAtOrBelowAltConstrainedWpt(nextWpt);
                                    if (sidWpt != null)
                                    {
                                        sidConstraintAltitude = sidWpt.TopAltitude;
                                    }
                                }
                                break;
                            case WptOwnerType.STAR:
                                // STAR restrictions are skipped when the setting says ATC ignores
                                // them. Otherwise, as for approaches, the next at-or-above
                                // restriction can only raise the floor.
                                if (ATCMgr.AssignedSTAR != null && !AppSettings.ATCIgnoresSTARAltitudeRestrictions)
                                {
                                    Wpt starWpt = ATCMgr.AssignedSTAR.NextAtOrAboveAltConstrainedWpt(nextWpt);
                                    if (starWpt != null)
                                    {
                                        minAltitude = Math.Max(minAltitude, starWpt.TopAltitude);
                                    }
                                }
                                break;
                            case WptOwnerType.APPR:
                                if (ATCMgr.AssignedApproach != null)
                                {
                                    Wpt approachWpt = ATCMgr.AssignedApproach.NextAtOrAboveAltConstrainedWpt(nextWpt);
                                    if (approachWpt != null)
                                    {
                                        minAltitude = Math.Max(minAltitude, approachWpt.TopAltitude);
                                    }
                                }
                                break;
                        }
                    }
                    else if (nextWpt != null
                        && nextWpt.OwnerType == WptOwnerType.Route
                        && nextWpt.Via.ToUpper() != A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68185))
                    {
                        if (AppSettings.ATCIgnoresBearingBasedAltitudes)
                        {
                            minAltitude = nextWpt.TopAltitude;
                        }
                        else
                        {
                            minAltitude = Helper.CalculateBearingBasedAltitude(nextWpt.TopAltitude, trueCourse, DataMgr.ATCFltPlan.Type == FltPlanType.VFR, true);
                        }
                    }

                    int constraintAltitude = 0;
                    // A waypoint altitude constraint is applied only when the next ATC waypoint is
                    // less than 5 minutes away. Otherwise constraintAltitude stays 0 and has no
                    // effect.
                    if (nextWpt != null && DataMgr.userAcft.MinutesToNextATCWpt < 5d)
                    {
                        switch (nextWpt.AltitudeConstraint)
                        {
                            case AltitudeConstraint.AtAltitude:
                            case AltitudeConstraint.BelowAltitude:
                            case AltitudeConstraint.ATC_AtAltitude:
                            case AltitudeConstraint.ATC_BelowAltitude:
                            case AltitudeConstraint.UserSet_AtAlt:
                            case AltitudeConstraint.UserSet_BelowAlt:
                                if (AppSettings.ATCIgnoresBearingBasedAltitudes)
                                {
                                    constraintAltitude = nextWpt.TopAltitude;
                                }
                                else
                                {
                                    constraintAltitude = Helper.CalculateBearingBasedAltitude(nextWpt.TopAltitude, trueCourse, DataMgr.ATCFltPlan.Type == FltPlanType.VFR, false);
                                }
                                break;
                            // Between-type constraints count only when a bottom altitude is set,
                            // and even then the top altitude is what gets used.
                            case AltitudeConstraint.BetweenAlt1AndAlt2:
                            case AltitudeConstraint.ATC_BetweenAlt1AndAlt2:
                            case AltitudeConstraint.UserSet_BetweenAlt1AndAlt2:
                                if (nextWpt.BottomAltitude > 0)
                                {
                                    if (AppSettings.ATCIgnoresBearingBasedAltitudes)
                                    {
                                        constraintAltitude = nextWpt.TopAltitude;
                                    }
                                    else
                                    {
                                        constraintAltitude = Helper.CalculateBearingBasedAltitude(nextWpt.TopAltitude, trueCourse, DataMgr.ATCFltPlan.Type == FltPlanType.VFR, false);
                                    }
                                }
                                break;
                        }
                    }

                    // A request below the floor is answered with the floor instead. With a floor
                    // of 6000 and a request of 4000, 6000 is staged. In the IFR case the plan's
                    // cruise altitude and the next waypoint's target are also set to it.
                    if (requestedAltitude < minAltitude)
                    {
                        if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR && DataMgr.ATCFltPlan.NextWpt != null)
                        {
                            // _issuingNewAltitude stays raised only for the duration of the
                            // CheckAssignedAltitude call.
                            _issuingNewAltitude = true;
                            ATCMgr.NewAssignedAltitude = minAltitude;
                            DataMgr.ATCFltPlan.CruiseAltitude = minAltitude;
                            DataMgr.ATCFltPlan.NextWpt.TargetAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
                            exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68198);
                            exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68198);
                            CheckAssignedAltitude(ref exchange, false, false, true, false);
                            _issuingNewAltitude = false;
                        }
                        else
                        {
                            _issuingNewAltitude = true;
                            ATCMgr.NewAssignedAltitude = minAltitude;
                            exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68344);
                            exchange.ResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(62342);
                            exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68344);
                            exchange.DisplayResponsePhrase = A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(62342);
                            CheckAssignedAltitude(ref exchange, false, false, true, false);
                            _issuingNewAltitude = false;
                        }
                    }
                    else if (DataMgr.FltStateMgr.ConditionFlags.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59543)) || sidConstraintAltitude > 0)
                    {
                        if (DataMgr.ATCFltPlan.NextWpt.OwnerType == WptOwnerType.SID)
                        {
                            if (requestedAltitude > ATCMgr.CruiseAltitude)
                            {
                                // Raises ATC's cruise altitude to the request, capped at 60000. A
                                // request for 70000 yields 60000.
                                ATCMgr.CruiseAltitude = Math.Min(60000, requestedAltitude);
                            }
                            // For a cruise of 10000, a request for 8000 stages 8000, and a request
                            // for 12000 first lifts cruise and then stages 12000.
                            ATCMgr.NewAssignedAltitude = Math.Min(requestedAltitude, ATCMgr.CruiseAltitude);
                            // Setting the previous value to the staged one keeps the final check
                            // from copying this SID climb into the plan's cruise altitude, as long
                            // as the assignment ends up equal to it.
                            previousAssignedAltitude = ATCMgr.NewAssignedAltitude;
                            DataMgr.FltStateMgr.ConditionFlags.Remove(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(59543));
                            // The SID's altitude-constrained waypoint list is cleared, and the
                            // trigger is added only if not already present, so repeat requests do
                            // not duplicate it.
                            DataMgr.ATCFltPlan.ActiveSID.AltitudeConstrainedWpts.Clear();
                            _issuingNewAltitude = false;
                            if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6466)))
                            {
                                DataMgr.FltStateMgr.LongHandledTriggers.Add(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(6466));
                            }
                            CheckAssignedAltitude(ref exchange, false, false, true, false);
                        }
                        else
                        {
                            _issuingNewAltitude = false;
                            rOnReachedNextClimbAltitude(ref exchange);
                            return;
                        }
                    }
                    else if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                    {
                        _issuingNewAltitude = true;
                        // A request at or above a near waypoint's constraint is granted on a SID.
                        // There it also turns on the app-wide setting to ignore SID restrictions,
                        // which stays on for later requests. Off a SID, the constraint altitude is
                        // assigned instead.
                        if (constraintAltitude > 0 && requestedAltitude >= constraintAltitude)
                        {
                            if (nextWpt != null && nextWpt.OwnerType == WptOwnerType.SID)
                            {
                                if (AppSettings.ATCIgnoresBearingBasedAltitudes)
                                {
                                    ATCMgr.NewAssignedAltitude = requestedAltitude;
                                }
                                else
                                {
                                    ATCMgr.NewAssignedAltitude = Helper.CalculateBearingBasedAltitude(requestedAltitude, trueCourse, false, true);
                                }
                                AppSettings.ATCIgnoresSIDAltitudeRestrictions = true;
                            }
                            else if (AppSettings.ATCIgnoresBearingBasedAltitudes)
                            {
                                ATCMgr.NewAssignedAltitude = constraintAltitude;
                            }
                            else
                            {
                                ATCMgr.NewAssignedAltitude = Helper.CalculateBearingBasedAltitude(constraintAltitude, trueCourse, false, false);
                            }
                        }
                        else if (AppSettings.ATCIgnoresBearingBasedAltitudes)
                        {
                            ATCMgr.NewAssignedAltitude = requestedAltitude;
                        }
                        else
                        {
                            ATCMgr.NewAssignedAltitude = Helper.CalculateBearingBasedAltitude(requestedAltitude, trueCourse, false, true);
                        }

                        // When adjustment or a constraint changed the altitude from what was
                        // asked, an extra phrase tells the pilot.
                        if (ATCMgr.NewAssignedAltitude != requestedAltitude)
                        {
                            exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68496);
                            exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68496);
                        }
                        // If the staged value equals the current assignment while the aircraft is
                        // elsewhere, the stored assignment is set to the aircraft's altitude. The
                        // two then differ when CheckAssignedAltitude runs.
                        if (ATCMgr.NewAssignedAltitude == ATCMgr.AssignedAltitude && DataMgr.userAcft.AltMSL != ATCMgr.AssignedAltitude)
                        {
                            ATCMgr.AssignedAltitude = DataMgr.userAcft.AltMSL;
                        }
                        CheckAssignedAltitude(ref exchange, false, false, true, false);
                        DataMgr.FltStateMgr.TimeReportedOffAltitude = DateTime.Now;
                        _issuingNewAltitude = false;
                        // The plan's cruise altitude takes whatever assignment stands after
                        // CheckAssignedAltitude, and the plan is revalidated.
                        DataMgr.ATCFltPlan.CruiseAltitude = ATCMgr.AssignedAltitude;
                        DataMgr.ATCFltPlan.Validate();
                    }
                    else if (DataMgr.userAcft.VFRFlightFollowingActivated)
                    {
                        exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68519);
                        exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68519);
                    }
                    else
                    {
                        exchange.InitialPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(50073);
                        exchange.DisplayPhrase += A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(50073);
                    }

                    // The staged altitude is saved as text under the same element name read as the
                    // second fallback source above.
                    KeepAssignedValue(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41713), ATCMgr.NewAssignedAltitude.ToString());
                }

                // When the assignment ends up different from both the assignment and the cruise
                // altitude seen before the request, the plan's cruise altitude follows it.
                if (ATCMgr.AssignedAltitude != previousAssignedAltitude && ATCMgr.AssignedAltitude != previousCruiseAltitude)
                {
                    DataMgr.ATCFltPlan.CruiseAltitude = ATCMgr.AssignedAltitude;
                }
                return;
            }
            else
            {
                // Any controller type not listed above only asks the pilot to repeat the altitude.
                exchange.InitialPhrase += "I'm sorry " + this.ATC.Name + "! What altitude did you want again?";
                exchange.DisplayPhrase += "I'm sorry " + this.ATC.Name + "! What altitude did you want again?";
                return;
            }
        }
    }
}
