/*
 * Generates the controller's spoken and displayed instructions when the user aircraft strays from
 * an approach leg, gets back onto it, exceeds a speed limit, or drifts off the enroute course.
 * Each handler reads the flight plan and aircraft state from DataMgr and sets the assigned heading
 * on ATCMgr. It appends its instruction and expected readback to the SpeechExchange it is given.
 * Several members keep state between calls: deltaYMagnitude, xtravel and plannedBearing for the
 * approach-course handlers, and lastIAS, lastLongIAS and speedsChecked for the speed handlers. The
 * off-approach handler sets FltStateMgr.IsOffApproachCourse, and the returned-to-course handlers
 * act only while that flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region Private Methods
        

        
        /// <summary>
        /// Steers the aircraft back toward the active approach leg with an escalating heading
        /// offset. The first call after deltaYMagnitude is zero only records the cross-track
        /// distance, so a correction needs at least one earlier sample.
        /// </summary>
        public void rOnOffApproachCourseOld(ref SpeechExchange exch)
        {
            logger.Info(Strings.TriggerApproachCourse);
            if (DataMgr.ATCFltPlan is null)
            {
                return;
            }
            
            if (DataMgr.ATCFltPlan.ActiveSequenceLeg is null)
            {
                return;
            }
            var offAtIndex = DataMgr.ATCFltPlan.ActiveSequenceLeg.EndWpt;
            var startWpt = DataMgr.ATCFltPlan.ActiveSequenceLeg.StartWpt;
            // offAngle is the disengage factor for this aircraft type and route phase. It is
            // compared with cross-track distances and is also the divisor when cosAngle is
            // computed.
            double offAngle = LegHelper.GetXtFactors(AircraftProfileMgr.CurrentAcftProfile.AcftType, LegHelper.GetRoutePhase(DataMgr.ATCFltPlan)).Disengage;

            // The intercept headings this leg accepts from the current position. If the assigned
            // heading is already one of them, no new heading is issued.
            var assignedHeadingRestrictions = LegHelper.GetLegInterceptHeadings(DataMgr.ATCFltPlan.ActiveSequenceLeg, DataMgr.userAcft.Position);

            if (IsNewWaypoint) { courseTimer = DateTime.Now.AddSeconds(15); IsNewWaypoint = false; }
            if (courseTimer == DateTime.MinValue) courseTimer = DateTime.Now;
            float turnToFix = 0;

            // The non-short-circuit | evaluates both sides; a zero track or zero distance on the
            // end fix causes both to be recomputed from the aircraft's current position. Within 1
            // of that fix, the next waypoint is used instead when there is one.
            if (offAtIndex.TrackDistance == 0 | offAtIndex.Track == 0)
            {
                if (DataMgr.userAcft.Position.DistanceTo(offAtIndex.Position) > 1)
                {
                    offAtIndex.Track = DataMgr.userAcft.Position.BearingToMag(offAtIndex.Position, offAtIndex.MagVar);
                    offAtIndex.TrackDistance = DataMgr.userAcft.Position.DistanceTo(offAtIndex.Position);
                }
                else if (offAtIndex.NextWaypoint is not null)
                {
                    offAtIndex = offAtIndex.NextWaypoint;
                    offAtIndex.Track = DataMgr.userAcft.Position.BearingToMag(offAtIndex.Position, offAtIndex.MagVar);
                    offAtIndex.TrackDistance = DataMgr.userAcft.Position.DistanceTo(offAtIndex.Position);
                }
            }
            //WobbleDetection buffer for heading straight over waypoint before resuming normal route operation.
            if (DataMgr.userAcft.Position.DistanceTo(offAtIndex.Position) > DataMgr.userAcft.acftProfile.VectorLegDistance * .25)
            {
                double cosAngle = 0;
                double vectorLegSafetyDistance = DataMgr.userAcft.acftProfile.VectorLegDistance;
                double distanceOffCourseNM = (Geo.GetDistanceOffCourseNM(startWpt.Position, offAtIndex.Position, DataMgr.userAcft.Position));
                // deltaY is how much the absolute cross-track distance changed since the previous
                // call, because deltaYMagnitude still holds the previous signed value at this
                // point.
                double deltaY = Math.Abs(Math.Abs(distanceOffCourseNM) - Math.Abs(deltaYMagnitude));

                // A correction needs three things: a previous sample, and either a change of more
                // than 0.01 or a distance beyond offAngle, and a distance beyond offAngle or
                // beyond a quarter of VectorLegDistance.
                if (deltaYMagnitude != 0 && (deltaY > 0.01 || Math.Abs(distanceOffCourseNM) > offAngle) && (Math.Abs(distanceOffCourseNM) > offAngle || Math.Abs(distanceOffCourseNM) > DataMgr.userAcft.acftProfile.VectorLegDistance * .25))
                {
                    // cosAngle is the change scaled by offAngle. It is raised to the cross-track
                    // distance divided by VectorLegDistance when that ratio exceeds offAngle.
                    // Example: offAngle 0.5, previous 1.0, now 1.2, VectorLegDistance 4 gives 0.2
                    // / 0.5 = 0.4, and 1.2 / 4 = 0.3 does not exceed 0.5, so cosAngle stays 0.4.
                    cosAngle = Math.Abs(deltaY / offAngle);
                    if (Math.Abs(distanceOffCourseNM / vectorLegSafetyDistance) > offAngle )
                    {
                        cosAngle = Math.Max(Math.Abs(distanceOffCourseNM) / vectorLegSafetyDistance, cosAngle);
                    }
                    

                    deltaYMagnitude = Conversions.ToSingle(distanceOffCourseNM);
                    plannedBearing = DataMgr.userAcft.WindAdjustedHeading(offAtIndex.Track);
                    // The step grows in three bands. Below 1 it is cosAngle capped at 5, or a flat
                    // 5 once beyond offAngle. Below 3 it is 3 × cosAngle capped at 10. Otherwise
                    // it is 5 × cosAngle capped at 20. In the example above, 0.4 is below 1 but
                    // 1.2 exceeds 0.5, so the step is 5.
                    if (cosAngle < 1)
                    {
                        rollingYAdjustment = (float)Math.Min(5, Math.Abs(cosAngle));
                        if (Math.Abs(distanceOffCourseNM) > offAngle)
                        { 
                            rollingYAdjustment = 5;
                        }
                    }
                    else if (cosAngle < 3)
                    { rollingYAdjustment = (float)Math.Min(10, Math.Abs(3 * cosAngle)); }
                    else
                    { rollingYAdjustment = (float)Math.Min(20, Math.Abs(5 * cosAngle)); }

                    // xtravel accumulates across calls, so each correction adds to the last one,
                    // up to 30 degrees. It is cleared only by the returned-to-course handlers.
                    // Continuing the example with xtravel at 0, the offset and xtravel both become
                    // 5.
                    float headingOffset = (float)Math.Min(rollingYAdjustment + xtravel, 30);
                    xtravel = headingOffset;
                    // A positive cross-track distance turns the offset negative, so the heading is
                    // reduced; a negative distance increases it.
                    if ( distanceOffCourseNM > 0)
                    {
                        headingOffset = (headingOffset * -1);
                    }

                    // Adding 360 keeps the sum positive before the modulo. Example: plannedBearing
                    // 90 with offset -5 gives 445 % 360 = 85, rounded to a multiple of 5 as 85.
                    turnToFix = Helper.RoundedHeading((int)(plannedBearing + headingOffset + 360) % 360, 5);

                }
                else
                {
                    // Keeps the current sample so the next call can measure the change in
                    // cross-track distance.
                    deltaYMagnitude = Conversions.ToSingle(distanceOffCourseNM);
                }

                if (assignedHeadingRestrictions.Contains(ATCMgr.AssignedHeading)) return; //if current assigned heading is acceptable, then do not assign a new heading before returning to course
                

                //Assign heading
                if (turnToFix > 0) // if course correction is needed
                {
                    // A new vector is issued only if it differs from the current assignment by at
                    // least 5 degrees.
                    if (Math.Abs(Geo.TurnToBearingDegrees(ATCMgr.AssignedHeading, turnToFix)) >= 5) 
                    {
                        courseTimer = DateTime.Now.AddSeconds(5);
                        turnToFix = Helper.RoundedHeading( Helper.NormalizedHeading(Conversions.ToInteger(turnToFix)), 5);
                        if (ATCMgr.AssignedHeading != turnToFix)
                        {
                            ATCMgr.NewAssignedHeading = Helper.RoundedHeading(Conversions.ToInteger(turnToFix), 5);
                            logger.Info(Strings.AssignedHeadingIs + ATCMgr.AssignedHeading.ToString() + Strings.NewAssignedHeadingIs + ATCMgr.NewAssignedHeading.ToString() + Strings.DistanceOffCourse + cosAngle.ToString());
                            ATCMgr.AssignedHeading = ATCMgr.NewAssignedHeading;
                            // rollingXtravel is set to the heading just assigned, not to an
                            // offset.
                            rollingXtravel = ATCMgr.AssignedHeading;
                            exch.InitialPhrase += SpeechGenerator.SpokenTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest);
                            exch.ResponsePhrase = Strings.TurnToHeading + SpeechGenerator.GenerateHeadingPhonetic(Helper.NormalizedHeading(ATCMgr.AssignedHeading)) + ".";
                            exch.DisplayPhrase += SpeechGenerator.DisplayTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest);
                            exch.DisplayResponsePhrase = Strings.TurnToHeading + SpeechGenerator.DisplayHeadingConversion(Helper.NormalizedHeading(ATCMgr.AssignedHeading)) + ".";
                            // This flag lets the returned-to-course handlers act on the next
                            // report that the aircraft is back on course.
                            DataMgr.FltStateMgr.IsOffApproachCourse = true;
                            exch.ATCInfos.Add(new ATCInfo(ATCMgr.AssignedHeading));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Once the aircraft is flagged off the approach course, this clears the flag and, when
        /// useful, turns it back onto the leg's track.
        /// </summary>
        public void rOnReturnedToApproachCourse(ref SpeechExchange exch)
        {
            if (DataMgr.ATCFltPlan is null)
            {
                return;
            }

            var leg = DataMgr.ATCFltPlan.ActiveSequenceLeg;
            if (leg is null)
            {
                return;
            }

            // The leg's raw end track is used here; the older variant below applies wind
            // adjustment instead.
            plannedBearing = leg.EndWpt.Track;
            // The projected S value is compared as a fraction of the leg's track distance.
            var legFramePoint = LegHelper.ProjectToLegFrame(leg, DataMgr.userAcft.Position);

            if ((DataMgr.FltStateMgr.IsOffApproachCourse)  & plannedBearing != 0)
            {
                // This only acts before 95% of the leg. Example: on a 20-mile leg, S of 18 gives
                // 0.9 and proceeds, while S of 19.5 gives 0.975 and leaves the flag set.
                if ((legFramePoint.S / leg.TrackDistance) < 0.95)
                {
                    logger.Info(Strings.ReportedBackOnCourse);
                    DataMgr.FltStateMgr.IsOffApproachCourse = false;
                    var approachheading = Helper.RoundedHeading((int)plannedBearing, 5);
                    if (approachheading > 0)
                    {
                        if (Math.Abs(Geo.TurnToBearingDegrees(ATCMgr.AssignedHeading, approachheading)) >= 5)  //assigned heading is at least 5 degrees off
                        {
                            if (DataMgr.userAcft.TimeToFlyMinutes(leg.TrackDistanceToEnd(DataMgr.userAcft.Position)) > 0.5) // greater than 30 seconds from end of leg
                            {
                                // Clearing xtravel means the next off-course correction builds its
                                // offset from zero again.
                                courseTimer = DateTime.Now.AddSeconds(15);
                                xtravel = 0;
                                ATCMgr.AssignedHeading = approachheading;
                                ATCMgr.NewAssignedHeading = ATCMgr.AssignedHeading;
                                exch.InitialPhrase += SpeechGenerator.SpokenTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest);
                                exch.ResponsePhrase = Strings.TurnToHeading + SpeechGenerator.GenerateHeadingPhonetic(Helper.NormalizedHeading(ATCMgr.AssignedHeading)) + ".";
                                exch.DisplayPhrase += SpeechGenerator.DisplayTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest);
                                exch.DisplayResponsePhrase = Strings.TurnToHeading + SpeechGenerator.DisplayHeadingConversion(Helper.NormalizedHeading(ATCMgr.AssignedHeading)) + ".";
                                // Setting TimeReportedOffCourse to the maximum DateTime clears the
                                // time at which the aircraft was reported off course.
                                DataMgr.FltStateMgr.TimeReportedOffCourse = DateTime.MaxValue;
                                return;
                            }
                        }
                    }
                    // Reached when no heading is issued: the assignment is already within 5
                    // degrees, or the end of the leg is within 30 seconds. The last-turn timing is
                    // then reset.
                    DataMgr.FltStateMgr.TimeOfLastTurn = DateTime.MinValue;
                    DataMgr.FltStateMgr.LastTurnSeconds = 0f;
                }
            }
        }
        
        
        /// <summary>
        /// Wind-adjusted version of the return handler. It has no along-track check and does not
        /// reset the last-turn timing when no heading is issued.
        /// </summary>
        public void rOnReturnedToApproachCourseOld(ref SpeechExchange exch)
        {
            if (DataMgr.ATCFltPlan is null)
            {
                return;
            }

            if (DataMgr.ATCFltPlan.ActiveSequenceLeg is null)
            {
                return;
            }
            var offAtIndex = DataMgr.ATCFltPlan.ActiveSequenceLeg.EndWpt;
            plannedBearing = DataMgr.userAcft.WindAdjustedHeading(offAtIndex.Track);

            if ((DataMgr.FltStateMgr.IsOffApproachCourse)  & plannedBearing != 0)
            {
                logger.Info(Strings.ReportedBackOnCourse);
                DataMgr.FltStateMgr.IsOffApproachCourse = false;
                var approachheading = Helper.RoundedHeading((int)plannedBearing, 5);
                if (approachheading > 0)
                {
                    if (Math.Abs(Geo.TurnToBearingDegrees(ATCMgr.AssignedHeading, approachheading)) >= 5)  //assigned heading is at least 5 degrees off
                    {
                        if (DataMgr.ATCFltPlan.ActiveSequenceLeg is object)
                        {
                            if (DataMgr.userAcft.TimeToFlyMinutes(DataMgr.ATCFltPlan.ActiveSequenceLeg.TrackDistanceToEnd(DataMgr.userAcft.Position)) > 0.5) // greater than 30 seconds from end of leg
                            {
                                courseTimer = DateTime.Now.AddSeconds(15);
                                xtravel = 0;
                                ATCMgr.AssignedHeading = approachheading;
                                ATCMgr.NewAssignedHeading = ATCMgr.AssignedHeading;
                                exch.InitialPhrase += SpeechGenerator.SpokenTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest);
                                exch.ResponsePhrase = Strings.TurnToHeading + SpeechGenerator.GenerateHeadingPhonetic(Helper.NormalizedHeading(ATCMgr.AssignedHeading)) + ".";
                                exch.DisplayPhrase += SpeechGenerator.DisplayTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest);
                                exch.DisplayResponsePhrase = Strings.TurnToHeading + SpeechGenerator.DisplayHeadingConversion(Helper.NormalizedHeading(ATCMgr.AssignedHeading)) + ".";
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Warns while indicated airspeed exceeds the active speed restriction. lastIAS equal to 0
        /// means no warning is pending, and the spoken target is always adjustedSpeedRestriction -
        /// 10.
        /// </summary>
        public void rOnOffRestrictedSpeed(ref SpeechExchange exch)
        {
            if (ATCMgr.ActiveSpeedRestriction > 0)
            {
                int adjustedSpeedRestriction = ATCMgr.ActiveSpeedRestriction + 10; //10 knot speed buffer to allow small deviations
                if (DataMgr.userAcft.acftProfile.IsHeavy)
                {
                    // Heavy aircraft get a floor of 290 instead of the 10-knot buffer. Example: a
                    // 250 restriction becomes 290, so the spoken target is 280; a non-heavy
                    // aircraft is told 250.
                    adjustedSpeedRestriction = Math.Max((ATCMgr.ActiveSpeedRestriction), 290);
                }
                // lastIAS is compared through the Visual Basic runtime's object operators rather
                // than a typed numeric comparison.
                if (Conversions.ToBoolean(Operators.ConditionalCompareObjectEqual(lastIAS, 0, false)))
                {
                    lastIAS = DataMgr.userAcft.IAS;
                    exch.InitialPhrase += "Please slow down to and maintain" + SpeechGenerator.SpeakASSpeed(adjustedSpeedRestriction - 10) + " knots";
                    exch.ResponsePhrase = Strings.UnableRoger;
                    exch.DisplayPhrase += "Please slow down to and maintain" + SpeechGenerator.DisplayASSpeed(adjustedSpeedRestriction - 10) + " knots";
                    exch.DisplayResponsePhrase = Strings.UnableRoger;
                }
                else if (adjustedSpeedRestriction - DataMgr.userAcft.IAS >= 10)
                {
                    lastIAS = 0;
                }
                else
                {
                    // The warning repeats if speed has dropped less than 20 knots since the last
                    // check, or when speedsChecked has passed 3. Example: lastIAS 270 and IAS 255
                    // differ by 15, so the warning repeats.
                    if (Conversions.ToBoolean(Operators.ConditionalCompareObjectLess(Operators.SubtractObject(lastIAS, DataMgr.userAcft.IAS), 20, false)) 
                        |speedsChecked > 3)
                    {
                        exch.InitialPhrase += "You are still above the assigned restriction, plese maintain" + SpeechGenerator.SpeakASSpeed(adjustedSpeedRestriction - 10) + " knots";
                        exch.ResponsePhrase = Strings.UnableRoger;
                        exch.DisplayPhrase += "You are still above the assigned restriction, plese maintain" + SpeechGenerator.DisplayASSpeed(adjustedSpeedRestriction - 10) + " knots";
                        exch.DisplayResponsePhrase = Strings.UnableRoger;
                        // speedsChecked counts 0 to 4 and then wraps. It is shared with
                        // rOnOffAltitudeSpeed.
                        if (speedsChecked > 3)
                        {
                            speedsChecked = 0;
                        }
                        else
                        {
                            speedsChecked += 1;
                        }
                    }
                    // Every call that is neither first nor clearing updates the reference speed
                    // for the next comparison.
                    lastIAS = DataMgr.userAcft.IAS;
                }
            }

            // Runs on every path, even with no active restriction, so the trigger can fire again.
            DataMgr.FltStateMgr.HandledTriggers.Remove("rOnOffRestrictedSpeed");
        }

        /// <summary>
        /// Same warn-and-repeat scheme as the restricted-speed handler, with a fixed ceiling of 260
        /// knots, or 290 for heavy aircraft. The spoken target is 10 knots lower, and state is
        /// tracked in lastLongIAS.
        /// </summary>
        public void rOnOffAltitudeSpeed(ref SpeechExchange exch)
        {
            int maxSpeed = 260;
            if (DataMgr.userAcft.acftProfile.IsHeavy) { 
            { maxSpeed = 290; }
            }
            if (Conversions.ToBoolean(Operators.ConditionalCompareObjectEqual(lastLongIAS, 0, false)))
            {
                lastLongIAS = DataMgr.userAcft.IAS;
                exch.InitialPhrase += "Please slow down to and maintain" + SpeechGenerator.SpeakASSpeed(maxSpeed - 10) + " knots";
                exch.ResponsePhrase = Strings.UnableRoger;
                exch.DisplayPhrase += "Please slow down to and maintain" + SpeechGenerator.DisplayASSpeed(maxSpeed - 10) + " knots";
                exch.DisplayResponsePhrase = Strings.UnableRoger;
            }
            else if (DataMgr.userAcft.IAS < maxSpeed)
            {
                lastLongIAS = 0;
            }
            else
            {
                // The repeat test here uses speedsChecked > 4, while the reset below happens at >
                // 3 on the counter shared with rOnOffRestrictedSpeed.
                if (Conversions.ToBoolean(Operators.ConditionalCompareObjectLess(Operators.SubtractObject(lastLongIAS, DataMgr.userAcft.IAS), 20, false))
                    |speedsChecked > 4)
                {
                    exch.InitialPhrase += "You are still above the required max speed, plase maintain" + SpeechGenerator.SpeakASSpeed(maxSpeed - 10) + " knots";
                    exch.ResponsePhrase = Strings.UnableRoger;
                    exch.DisplayPhrase += "You are still above the required max speed, plase maintain" + SpeechGenerator.DisplayASSpeed(maxSpeed - 10) + " knots";
                    exch.DisplayResponsePhrase = Strings.UnableRoger;
                    if (speedsChecked > 3)
                    {
                        speedsChecked = 0;
                    }
                    else
                    {
                        speedsChecked += 1;
                    }
                }
                lastLongIAS = DataMgr.userAcft.IAS;
            }

            // Removing the name lets this trigger be handled again on a later evaluation.
            DataMgr.FltStateMgr.HandledTriggers.Remove("rOnOffAltitudeSpeed");
        }

        /// <summary>
        /// Assigns a heading back toward the enroute course. It expects ATCFltPlan and its NextWpt
        /// to be set, since they are dereferenced without checks.
        /// </summary>
        public void rOnOffEnrouteCourse(ref SpeechExchange exch)
        {
            logger.Info(Strings.TriggerEnrouteCourse + DataMgr.ATCFltPlan.DistanceOffCourse().ToString() + Strings.PointDirection + DataMgr.ATCFltPlan.NextWpt.Identifier);  //xx nmoffcourse of wp yyyy
            int heading = DataMgr.userAcft.ATCBearingToOnCourse(DataMgr.ATCFltPlan.NextWpt, 20);  // main heading
            int turns = DataMgr.userAcft.WindAdjustedHeading(heading);                                 // drift adjust (tailwind or headwind)


            // If desired direction is more than 10 degrees away then advise turn reminder
            if (Math.Abs(Geo.TurnToBearingDegrees(DataMgr.userAcft.MagHeading, turns)) > 10)
            {
                // Only issued when bank is below 15 degrees, so no vector is given mid-turn.
                if (Math.Abs(DataMgr.userAcft.BankAngle) < 15)
                {
                    // Rounds to the nearest multiple of 5. Example: 247 / 5 = 49.4 rounds to 49,
                    // giving 245; 248 gives 49.6, which rounds to 50, giving 250.
                    ATCMgr.NewAssignedHeading = (int)Math.Round(Helper.NormalizedHeading(turns) / 5d, 0) * 5;
                    ATCMgr.AssignedHeading = ATCMgr.NewAssignedHeading;
                    exch.InitialPhrase += "Standby to turn " + SpeechGenerator.SpokenTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest) + " after turn completion ";
                    exch.ResponsePhrase = Strings.TurnToHeading + SpeechGenerator.GenerateHeadingPhonetic(ATCMgr.AssignedHeading) + ".";
                    exch.DisplayPhrase += "Standby to turn " + SpeechGenerator.DisplayTurnToFix(DataMgr.userAcft.MagHeading, ATCMgr.AssignedHeading, TurnDirection.Shortest) + " after turn completion ";
                    exch.DisplayResponsePhrase = Strings.TurnToHeading + SpeechGenerator.DisplayHeadingConversion(ATCMgr.AssignedHeading) + ".";
                    DataMgr.FltStateMgr.IsOffEnrouteCourse = true;
                    // Records the trigger as handled in LongHandledTriggers, unlike the speed
                    // handlers, which remove their names.
                    DataMgr.FltStateMgr.LongHandledTriggers.Add("rOnOffEnrouteCourse");
                }
            }
        }


        #endregion

    }
}
