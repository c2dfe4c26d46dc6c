/*
 * Decides what the controller says and assigns when the aircraft is flagged as off its approach
 * course, writing the result into the SpeechExchange passed by reference. HandleOffApproachCourse
 * first picks a leg from the ATC flight plan. It may step past that leg or replace it. It then
 * takes one of two paths. On a visual approach it may request a switch to an IFR approach, vector
 * the aircraft along the display route and add a short phrase. On any other approach it builds a
 * position report and clearance text, assigns heading and altitude, and may hand off to tower.
 * State is shared through DataMgr, ATCMgr and the trigger collections of the flight state manager,
 * which record what has already been said so it is not repeated.
 */
using Microsoft.VisualBasic.CompilerServices;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Linq;

namespace P2ADataLinq
{
    /// <summary>
    /// A class for the P2ADataLinq.Controller class with the changes for handling the off-approach course flight state
    /// </summary>
    public partial class Controller : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Returns nothing; all output goes into exchange's phrase fields, into ATCMgr assignments
        /// and into the flight state manager. Callees such as AssignHeading, CheckAssignedAltitude
        /// and HandOffToController receive the same exchange and add their own text to it.
        /// </summary>
        private void HandleOffApproachCourse(ref P2ADataLinq.Speech.SpeechExchange exchange)
		{
			// Needs both an ATC flight plan and an assigned approach. It also stops when the
			// trigger key checked here is already in HandledTriggers.
			if (DataMgr.ATCFltPlan == null || ATCMgr.AssignedApproach == null || DataMgr.FltStateMgr.HandledTriggers.Contains(EncodedStrings.Get(63330)))
			{
				return;
			}
			try
			{
				// The scope object carries the chosen leg so its MatchesLeg and
				// MatchesLegAfterRefresh methods can be passed as predicates to the DisplayRoute
				// searches further down.
				Controller.OffCourseLegScope scope = new Controller.OffCourseLegScope();
				// While the active leg is still the approach start leg there is nothing to
				// correct.
				if (DataMgr.ATCFltPlan.ApproachStartLegIndex == DataMgr.ATCFltPlan.ActiveSequenceLegIndex)
				{
					return;
				}
				scope.Leg = DataMgr.ATCFltPlan.ActiveSequenceLeg;
				if (scope.Leg == null || scope.Leg.Equals(this.lastOffCourseLeg))
				{
					return;
				}
				// A leg whose identifier equals this key is swapped for its successor when one
				// exists; with no next leg it is kept as it is.
				if (scope.Leg.Identifier == EncodedStrings.Get(1712))
				{
					if (scope.Leg.NextLeg != null)
					{
						scope.Leg = scope.Leg.NextLeg;
					}
				}
				// Stored after the possible step to NextLeg, so the recorded leg is the one
				// actually handled, not the raw active leg.
				this.lastOffCourseLeg = scope.Leg;
				this.logger.Info(EncodedStrings.Get(63375) + scope.Leg.Identifier);
				// This key stays in HandledTriggers only while the method runs. The finally block
				// removes it, and both clearance paths also remove it.
				DataMgr.FltStateMgr.HandledTriggers.Add(EncodedStrings.Get(8089));
				this.approachAirport = ATCMgr.AssignedApproach._Airport;
				DataMgr.FltStateMgr.IsOffApproachCourse = false;
				// When the response is null, empty or does not start with the expected prefix
				// after trimming, any earlier text is thrown away. The spoken and display
				// responses are both reset to that prefix alone.
				if (string.IsNullOrEmpty(exchange.ResponsePhrase) || !exchange.ResponsePhrase.Trim().StartsWith(EncodedStrings.Get(9743)))
				{
					exchange.ResponsePhrase = EncodedStrings.Get(9743);
					exchange.DisplayResponsePhrase = EncodedStrings.Get(9743);
				}
				bool usedDisplayLeg = false;
				if (scope.Leg.Identifier == EncodedStrings.Get(1778))
				{
					// A short leg is replaced by the display leg. For example, a VectorLegDistance
					// of 4 gives a limit of 2.0 NM. A 1.5 NM leg is replaced, while a 2.0 NM leg
					// is kept because the test is strictly less than.
					if (scope.Leg.TrackDistance < (double)DataMgr.userAcft.acftProfile.VectorLegDistance * 0.5)
					{
						// FindDisplayLeg may return null. Both the visual and the non-visual
						// branch check for that before using scope.Leg.
						scope.Leg = DataMgr.ATCFltPlan.FindDisplayLeg(IsDisplayLeg);
						usedDisplayLeg = true;
					}
				}
				// Visual approaches are vectored through the display route; every other approach
				// type goes to the clearance logic in the else branch.
				if (ATCMgr.AssignedApproach.Type == ApproachType.Visual)
				{
					// Key 61764 in LongHandledTriggers ends all visual-approach handling, and so
					// does a missing display leg.
					if (scope.Leg == null || DataMgr.FltStateMgr.LongHandledTriggers.Contains(EncodedStrings.Get(61764)))
					{
						return;
					}
					// When the leg ends at the approach's last named waypoint, the code offers an
					// IFR approach. Key 8860 is added before any other work, so this offer is made
					// at most once while that key remains in LongHandledTriggers.
					if (scope.Leg != null && scope.Leg.EndWpt.Matches(ATCMgr.AssignedApproach.NamedWpts.Last()))
					{
						if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(EncodedStrings.Get(8860)))
						{
							DataMgr.FltStateMgr.LongHandledTriggers.Add(EncodedStrings.Get(8860));
							Approach approach = ATCMgr.AssignedApproach._Runway.PreferredIFRApproach;
							// The runway's preferred IFR approach is rejected in four cases: it is
							// missing, it is visual, its MDA is at or above the assigned altitude
							// (for example MDA 3000 against 3000 assigned), or its next-to-last
							// final leg targets an altitude at or above the aircraft's current MSL
							// altitude. In those cases the airport-level preference is used
							// instead.
							if (approach == null || (approach.Type == ApproachType.Visual || (double)approach.MDA >= ATCMgr.AssignedAltitude || ListExtension.NextToLast<FPLeg>(approach.FinalLegs).TargetAltitudeFt >= DataMgr.userAcft.AltMSL))
							{
								approach = ATCMgr.AssignedApproach._Airport.PreferredIFRApproach(true);
							}
							if (approach != null)
							{
								// Builds a pilot-side request naming the chosen approach's type
								// string, its type enum as text and its runway's spoken name. It
								// then passes this to the normal speech-interaction handler.
								SpeechInteraction speechInteraction = new SpeechInteraction
								{
									CallSign = DataMgr.userAcft.SpokenCallSign
								};
								speechInteraction.InteractionTypes.Add(SpeechInteractionType.Request);
								speechInteraction.Subjects.Add(new PhraseSubject
								{
									Name = EncodedStrings.Get(63456)
								});
								speechInteraction.Subjects.Add(new PhraseSubject
								{
									Name = EncodedStrings.Get(41033),
									Value = approach.TypeStr
								});
								speechInteraction.Subjects.Add(new PhraseSubject
								{
									Name = EncodedStrings.Get(63471),
									Value = Conversions.ToString(approach.Type)
								});
								speechInteraction.Subjects.Add(new PhraseSubject
								{
									Name = EncodedStrings.Get(25454),
									Value = approach._Runway.SpokenName
								});
								// The flight state is reset and the ATC flight plan is cleared
								// before the request is dispatched. The method returns right after
								// because the rest of this branch reads DataMgr.ATCFltPlan.
								DataMgr.FltStateMgr.State = FlightState.Initialized;
								DataMgr.fltPlanMgr.SetATCFltPlan(null);
								this.HandleSpeechInteraction(speechInteraction, ref exchange);
								return;
							}
							// With no usable IFR approach, HandleNoIFRApproach adds its own text
							// and the method goes on to the vectoring below.
							this.HandleNoIFRApproach(ref exchange);
						}
					}
					if (DataMgr.FltStateMgr.State == FlightState.ClearedForApproach)
					{
						return;
					}
					int minApproachAglFt = AppSettings.MinApproachAGLFt;
					int mda = DataMgr.ATCFltPlan.ActiveApproach.MDA;
					// FindIndex returns -1 for any point type that is not on the display route.
					int entryIndex = DataMgr.ATCFltPlan.DisplayRoute.FindIndex(IsPrimaryEntryWpt);
					int altEntryIndex = DataMgr.ATCFltPlan.DisplayRoute.FindIndex(IsAlternateEntryWpt);
					int patternIndex = DataMgr.ATCFltPlan.DisplayRoute.FindIndex(IsPatternWpt);
					int vectorEndIndex = DataMgr.ATCFltPlan.DisplayRoute.FindIndex(IsVectorEndWpt);
					if (entryIndex == -1)
					{
						entryIndex = altEntryIndex;
					}
					// If the chosen leg is not found, the display route is rebuilt and searched
					// again with the post-refresh predicate.
					int activeIndex = DataMgr.ATCFltPlan.DisplayRoute.FindIndex(new Predicate<Wpt>(scope.MatchesLeg));
					if (activeIndex < 0)
					{
						DataMgr.FltStateMgr.RefreshDisplayRoute();
						activeIndex = DataMgr.ATCFltPlan.DisplayRoute.FindIndex(new Predicate<Wpt>(scope.MatchesLegAfterRefresh));
					}
					// Every index must be found, including altEntryIndex even when the primary
					// entry exists; otherwise no vector or phrase is given.
					if (entryIndex == -1 || activeIndex == -1 || altEntryIndex < 0 || patternIndex < 0 || vectorEndIndex < 0)
					{
						return;
					}
					// Vectors are issued only while the active point lies at or before the
					// vector-end point on the display route.
					if (vectorEndIndex >= activeIndex)
					{
						this.IsNewWaypoint = true;
						ATCMgr.NewAssignedHeading = (int)Geo.Normalize360((double)Helper.RoundedHeading((double)DataMgr.userAcft.WindAdjustedHeading(scope.Leg.TrackMagnetic), 5));
						// The non-short-circuit & evaluates both sides. Only a display-substituted
						// leg with this identifier gets a heading that points at the leg's end
						// position rather than along its track.
						if (scope.Leg.Identifier == EncodedStrings.Get(1801) & usedDisplayLeg)
						{
							ATCMgr.NewAssignedHeading = (int)Geo.Normalize360((double)Helper.RoundedHeading((double)DataMgr.userAcft.WindAdjustedHeading((int)DataMgr.userAcft.GetBearingToGeoPoint(scope.Leg.EndPos)), 5));
						}
						this.lastAssignedHeading = ATCMgr.NewAssignedHeading;
						this.vectorHeading = ATCMgr.NewAssignedHeading;
						// A negative turn means left and a positive turn means right. Turns of 5
						// degrees or less either way use the shortest direction; for example -30
						// gives Left, and 4 or -5 gives Shortest.
						int turnDegrees = Geo.TurnToBearingDegrees(ATCMgr.AssignedHeading, ATCMgr.NewAssignedHeading);
						TurnDirection directionRequired = (turnDegrees < 0) ? TurnDirection.Left : TurnDirection.Right;
						if (Math.Abs(turnDegrees) <= 5)
						{
							directionRequired = TurnDirection.Shortest;
						}
						this.AssignHeading(ref exchange, false, true, false, directionRequired);
						// Reading .Value on an empty nullable throws InvalidOperationException, so
						// the airport must have an elevation here.
						double? elevation = ATCMgr.AssignedApproach._Airport.Elevation;
						// For example, a MinApproachAGLFt of 1500 and an elevation of 430 give
						// 1930 ft before rounding to a 100-ft step.
						int minAltitude = (int)Helper.RoundAltitude(minApproachAglFt + (int)elevation.Value, 100, ATCMgr.AssignedApproach._Airport.TransitionFlightLevelAltitude);
						if (ATCMgr.AssignedController != null)
						{
							if (ATCMgr.AssignedController.IsEquivalentType(ATCCtlrType.Tower, false))
							{
								minAltitude = (int)Helper.RoundAltitude((double)mda, 100, ATCMgr.AssignedApproach._Airport.TransitionFlightLevelAltitude);
							}
						}
						// No descent is assigned when the leg is the approach's last named
						// waypoint; null identifiers compare as empty strings.
						if ((scope.Leg.Identifier ?? "") != (ATCMgr.AssignedApproach.NamedWpts.Last().Identifier ?? ""))
						{
							this.altitudeChangePending = true;
							// The new altitude never goes above the current assignment and never
							// below the floor. With 5000 assigned and a floor of 1900, a target of
							// 2000 gives 2000, a target of 1500 gives 1900, and a target of 6000
							// gives 5000.
							ATCMgr.NewAssignedAltitude = (int)Math.Min(ATCMgr.AssignedAltitude, Math.Max((double)scope.Leg.EndWpt.TargetAltitude, (double)minAltitude));
							// Only a drop of more than 200 ft is spoken, so 5000 to 4900 is not.
							// In that case altitudeChangePending stays true.
							if ((double)ATCMgr.NewAssignedAltitude < ATCMgr.AssignedAltitude - 200.0)
							{
								// Altitudes above TransitionAltitude are converted to flight-level
								// form using Airport.TransitionAltitude, which must have a value.
								if (ATCMgr.NewAssignedAltitude > TransitionAltitude)
								{
									double altitudeFt = (float)ATCMgr.NewAssignedAltitude;
									long? transitionAltitude = Airport.TransitionAltitude;
									ATCMgr.NewAssignedAltitude = Conversions.ToInteger(Helper.ConvertToFlightLevelAltitude(altitudeFt, (double)transitionAltitude.Value, false));
								}
								CheckAssignedAltitude(ref exchange, false, true, false, false);
								this.altitudeChangePending = false;
							}
						}
					}
					// A phrase is considered when the aircraft is at the entry point, or at the
					// vector-end point before key 61764 has been recorded.
					if (entryIndex == activeIndex || (vectorEndIndex == activeIndex && !DataMgr.FltStateMgr.LongHandledTriggers.Contains(EncodedStrings.Get(61764))))
					{
						// phraseIndex selects one of the three phrases below, so it must stay
						// within 0 to 2.
						int phraseIndex = Helper.RandomNumber(0, 2);
						string[] phrases = new string[]
						{
							EncodedStrings.Get(36654),
							EncodedStrings.Get(25454),
							EncodedStrings.Get(63496)
						};
						// Key 63507 records the vector-end phrase and key 61648 records any phrase
						// from this block, which stops the same call from being spoken again.
						if (DataMgr.userAcft.NextATCVectoredWpt != null && !DataMgr.FltStateMgr.LongHandledTriggers.Contains(EncodedStrings.Get(61648)) || (vectorEndIndex == activeIndex && !DataMgr.FltStateMgr.LongHandledTriggers.Contains(EncodedStrings.Get(61764)) && !DataMgr.FltStateMgr.LongHandledTriggers.Contains(EncodedStrings.Get(63507))))
						{
							if (activeIndex == vectorEndIndex)
							{
								DataMgr.FltStateMgr.LongHandledTriggers.Add(EncodedStrings.Get(63507));
							}
							SpeechHelper.AddPhrase(ref exchange, phrases[phraseIndex]);
							DataMgr.FltStateMgr.LongHandledTriggers.Add(EncodedStrings.Get(61648));
							return;
						}
					}
				}
				else
				{
					// Non-visual approaches do nothing once the aircraft is cleared for the
					// approach.
					if (scope.Leg == null || DataMgr.FltStateMgr.State == FlightState.ClearedForApproach)
					{
						return;
					}
					string identifier = scope.Leg.Identifier;
					// For a leg with this identifier on an approach that has a transition, the
					// code gives a position report, directs the aircraft to the transition's first
					// named waypoint, caps the altitude and issues the clearance.
					if (ATCMgr.AssignedApproach.ActiveTransition != null && identifier == EncodedStrings.Get(1778))
					{
						DataMgr.FltStateMgr.TimeReportedOffCourse = DateTime.Now;
						string bearingFromAirport = DataMgr.userAcft.GetCompassBearingFromGeoPoint(ATCMgr.AssignedApproach._Airport.Position);
						// Distance is rounded to whole nautical miles before it is spoken or
						// displayed.
						float distanceNm = (float)Math.Round(DataMgr.userAcft.DistanceToAirport(ATCMgr.AssignedApproach._Airport), 0);
						exchange.InitialPhrase = EncodedStrings.Get(55484) + SpeechGenerator.SpokenDistance(distanceNm) + EncodedStrings.Get(55503) + bearingFromAirport + EncodedStrings.Get(63556);
						exchange.DisplayPhrase = EncodedStrings.Get(55484) + SpeechGenerator.DisplayDistance(distanceNm) + EncodedStrings.Get(55503) + bearingFromAirport + EncodedStrings.Get(63556);
						// Each fragment goes into all four strings. The spoken strings and the
						// display strings differ only where the distance, altitude or name is
						// formatted for speech or for display.
						exchange.InitialPhrase = exchange.InitialPhrase + EncodedStrings.Get(63593) + ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.First().SpokenName + EncodedStrings.Get(42984);
						exchange.DisplayPhrase = exchange.DisplayPhrase + EncodedStrings.Get(63593) + ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.First().SpokenName + EncodedStrings.Get(42984);
						exchange.ResponsePhrase = exchange.ResponsePhrase + EncodedStrings.Get(63593) + ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.First().SpokenName + EncodedStrings.Get(42984);
						exchange.DisplayResponsePhrase = exchange.DisplayResponsePhrase + EncodedStrings.Get(63593) + ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.First().SpokenName + EncodedStrings.Get(42984);
						// Sets AssignedAltitude directly and only ever lowers it, to the
						// transition's first waypoint target when that is below the current value.
						ATCMgr.AssignedAltitude = Math.Min(ATCMgr.AssignedAltitude, (double)ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.First().TargetAltitude);
						exchange.InitialPhrase = exchange.InitialPhrase + EncodedStrings.Get(60211) + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude, 0) + EncodedStrings.Get(60146);
						exchange.ResponsePhrase = exchange.ResponsePhrase + EncodedStrings.Get(60211) + SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude, 0) + EncodedStrings.Get(60146);
						exchange.DisplayPhrase = exchange.DisplayPhrase + EncodedStrings.Get(60033) + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, 0, true) + EncodedStrings.Get(60146);
						exchange.DisplayResponsePhrase = exchange.DisplayResponsePhrase + EncodedStrings.Get(60211) + SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude, 0, true) + EncodedStrings.Get(60146);
						if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach)
						{
							exchange.InitialPhrase = exchange.InitialPhrase + EncodedStrings.Get(63626) + ATCMgr.AssignedApproach.SpokenName + EncodedStrings.Get(42984);
							exchange.ResponsePhrase = exchange.ResponsePhrase + EncodedStrings.Get(63626) + ATCMgr.AssignedApproach.SpokenName + EncodedStrings.Get(42984);
							exchange.DisplayPhrase = exchange.DisplayPhrase + EncodedStrings.Get(63626) + ATCMgr.AssignedApproach.DisplayName + EncodedStrings.Get(42984);
							exchange.DisplayResponsePhrase = exchange.DisplayResponsePhrase + EncodedStrings.Get(63626) + ATCMgr.AssignedApproach.SpokenDisplayName + EncodedStrings.Get(42984);
							DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;
						}
						// A tower that is not also approach adds its closing phrases once, guarded
						// by key 61648. A controller that is not tower hands off instead if a
						// tower controller can be assigned.
						if (ATC.IsTower && !ATC.IsApproach && !DataMgr.FltStateMgr.LongHandledTriggers.Contains(EncodedStrings.Get(61648)))
						{
							exchange.InitialPhrase += EncodedStrings.Get(61801);
							exchange.ResponsePhrase += EncodedStrings.Get(63653);
							exchange.DisplayPhrase += EncodedStrings.Get(61801);
							exchange.DisplayResponsePhrase += EncodedStrings.Get(63653);
							DataMgr.FltStateMgr.LongHandledTriggers.Add(EncodedStrings.Get(61648));
						}
						else if (!ATC.IsTower)
						{
							if (ATCMgr.AssignTowerController(ATCMgr.AssignedApproach._Airport))
							{
								this.HandOffToController(ATCMgr.AssignedController, ref exchange, false, true);
							}
						}
						// Removing both the trigger key and the active trigger marks the
						// off-course condition as dealt with.
						DataMgr.FltStateMgr.HandledTriggers.Remove(EncodedStrings.Get(8089));
						DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.OffApproachCourse);
					}
					else if (identifier == EncodedStrings.Get(1801) || (identifier ?? "") == (ATCMgr.AssignedApproach.IF.Identifier ?? ""))
					{
						// Reached when the identifier equals key 1801 or matches the approach IF's
						// identifier, with nulls compared as empty strings.
						if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach)
						{
							this.lastVectorTime = DateTime.Now;
							DataMgr.FltStateMgr.LongHandledTriggers.Add(EncodedStrings.Get(63730));
							if (scope.Leg.NextLeg != null)
							{
								// A descent is set only when the next leg ends below the current
								// assignment.
								if (scope.Leg.NextLeg.EndWpt.TargetAltitude < ATCMgr.AssignedAltitude)
								{
									ATCMgr.NewAssignedAltitude = scope.Leg.NextLeg.EndWpt.TargetAltitude;
									if (ATCMgr.NewAssignedAltitude > TransitionAltitude)
									{
										double altitudeFt = (float)ATCMgr.NewAssignedAltitude;
										long? transitionAltitude = ATCMgr.AssignedApproach._Airport.TransitionAltitude;
										ATCMgr.NewAssignedAltitude = Conversions.ToInteger(Helper.ConvertToFlightLevelAltitude(altitudeFt, (double)transitionAltitude.Value, false));
									}
								}
							}
							// The heading is rounded to the nearest 5 degrees with Math.Round's
							// default banker's rounding. For example 347 gives 345, 348 gives 350,
							// 347.5 gives 350 and 352.5 gives 350. A value of 358 yields 360 and
							// is not wrapped here.
							ATCMgr.NewAssignedHeading = (int)(Math.Round(Helper.NormalizedHeading((double)DataMgr.userAcft.WindAdjustedHeading(scope.Leg.TrackMagnetic)) / 5.0, 0) * 5.0);
							// Unlike the other paths, the heading is written straight into
							// AssignedHeading rather than being issued through AssignHeading.
							ATCMgr.AssignedHeading = ATCMgr.NewAssignedHeading;
							this.lastAssignedHeading = ATCMgr.NewAssignedHeading;
							this.vectorHeading = ATCMgr.NewAssignedHeading;
							DataMgr.FltStateMgr.TimeReportedOffCourse = DateTime.Now;
							string bearingFromAirport = DataMgr.userAcft.GetCompassBearingFromGeoPoint(ATCMgr.AssignedApproach._Airport.Position);
							float distanceNm = (float)Math.Round(DataMgr.userAcft.DistanceToAirport(ATCMgr.AssignedApproach._Airport), 0);
							exchange.InitialPhrase = EncodedStrings.Get(55484) + SpeechGenerator.SpokenDistance(distanceNm) + EncodedStrings.Get(55503) + bearingFromAirport + EncodedStrings.Get(63556);
							exchange.DisplayPhrase = EncodedStrings.Get(55484) + SpeechGenerator.DisplayDistance(distanceNm) + EncodedStrings.Get(55503) + bearingFromAirport + EncodedStrings.Get(63556);
							exchange.InitialPhrase = exchange.InitialPhrase + EncodedStrings.Get(63773) + SpeechGenerator.GenerateHeadingPhonetic(ATCMgr.NewAssignedHeading) + EncodedStrings.Get(5270);
							exchange.DisplayPhrase = exchange.DisplayPhrase + EncodedStrings.Get(63773) + SpeechGenerator.Heading3Dig(ATCMgr.NewAssignedHeading) + EncodedStrings.Get(5270);
							exchange.InitialPhrase += EncodedStrings.Get(62780);
							exchange.DisplayPhrase += EncodedStrings.Get(62780);
							exchange.ResponsePhrase = exchange.ResponsePhrase + EncodedStrings.Get(63800) + SpeechGenerator.GenerateHeadingPhonetic(ATCMgr.NewAssignedHeading) + EncodedStrings.Get(42984);
							exchange.DisplayResponsePhrase = exchange.DisplayResponsePhrase + EncodedStrings.Get(63800) + SpeechGenerator.Heading3Dig(ATCMgr.NewAssignedHeading) + EncodedStrings.Get(42984);
							exchange.ATCInfos.Add(ATCMgr.NewAssignedHeading.ToString());
							// The altitude check is skipped while the flight state is
							// VectoredVisualApproach.
							if (DataMgr.FltStateMgr.State != FlightState.VectoredVisualApproach)
							{
								CheckAssignedAltitude(ref exchange, false, true, false, false);
							}
							if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach)
							{
								exchange.InitialPhrase = exchange.InitialPhrase + EncodedStrings.Get(63626) + ATCMgr.AssignedApproach.SpokenName + EncodedStrings.Get(42984);
								exchange.ResponsePhrase = exchange.ResponsePhrase + EncodedStrings.Get(63626) + ATCMgr.AssignedApproach.SpokenName + EncodedStrings.Get(42984);
								exchange.DisplayPhrase = exchange.DisplayPhrase + EncodedStrings.Get(63626) + ATCMgr.AssignedApproach.DisplayName + EncodedStrings.Get(42984);
								exchange.DisplayResponsePhrase = exchange.DisplayResponsePhrase + EncodedStrings.Get(63626) + ATCMgr.AssignedApproach.SpokenDisplayName + EncodedStrings.Get(42984);
								DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;
							}
						}
						// AssignTowerController is called only when the current controller is not
						// tower, because && short-circuits.
						if (!this.ControllerIsTower() && ATCMgr.AssignTowerController(ATCMgr.AssignedApproach._Airport))
						{
							this.HandOffToController(ATCMgr.AssignedController, ref exchange, false, true);
						}
						else if (ATC.IsTower && !DataMgr.FltStateMgr.LongHandledTriggers.Contains(EncodedStrings.Get(61648)))
						{
							exchange.InitialPhrase += EncodedStrings.Get(61801);
							exchange.ResponsePhrase += EncodedStrings.Get(63653);
							exchange.DisplayPhrase += EncodedStrings.Get(61801);
							exchange.DisplayResponsePhrase += EncodedStrings.Get(63653);
							DataMgr.FltStateMgr.LongHandledTriggers.Add(EncodedStrings.Get(61648));
						}
						else if (!ATC.IsTower)
						{
							// A non-tower controller asks for a report unless key 63827 is already
							// recorded.
							if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains(EncodedStrings.Get(63827)))
							{
								SpeechHelper.AddReportPhrase(ref exchange, false);
							}
						}
						DataMgr.FltStateMgr.HandledTriggers.Remove(EncodedStrings.Get(8089));
						DataMgr.FltStateMgr.ActiveTriggers.Remove(FlightTrigger.OffApproachCourse);
					}
					else
					{
						// For an end waypoint whose identifier starts with this key and whose
						// target is not below the assignment, the plan's altitudes are
						// recalculated. The target read on the next line then reflects that
						// recalculation.
						if (scope.Leg.EndWpt.Identifier.StartsWith(EncodedStrings.Get(50866)) && scope.Leg.EndWpt.TargetAltitude >= ATCMgr.AssignedAltitude)
						{
							DataMgr.ATCFltPlan.CalcAltitudes();
						}
						if (scope.Leg.EndWpt.TargetAltitude < ATCMgr.AssignedAltitude)
						{
							ATCMgr.NewAssignedAltitude = (int)Math.Min(ATCMgr.AssignedAltitude, (double)scope.Leg.EndWpt.TargetAltitude);
							if (ATCMgr.NewAssignedAltitude > TransitionAltitude)
							{
								double altitudeFt = (float)ATCMgr.NewAssignedAltitude;
								// This path takes the transition altitude from the nearest airport
								// rather than the approach airport.
								long? transitionAltitude = DataMgr.userAcft.NearestAirport.TransitionAltitude;
								ATCMgr.NewAssignedAltitude = Helper.ConvertToFlightLevelAltitude(altitudeFt, (double)transitionAltitude.Value, false);
							}
						}
						ATCMgr.NewAssignedHeading = Helper.RoundedHeading((double)DataMgr.userAcft.WindAdjustedHeading(scope.Leg.TrackMagnetic), 5);
						// A heading is issued only when it differs from the current assignment. A
						// turn of exactly 0 degrees counts as a right turn.
						if (ATCMgr.NewAssignedHeading != ATCMgr.AssignedHeading)
						{
							this.lastVectorTime = DateTime.Now;
							this.lastAssignedHeading = ATCMgr.NewAssignedHeading;
							this.vectorHeading = ATCMgr.NewAssignedHeading;
							DataMgr.FltStateMgr.TimeReportedOffCourse = DateTime.Now;
							int turnDegrees = DataMgr.userAcft.TurnToHeading(ATCMgr.NewAssignedHeading);
							TurnDirection turnDirection = TurnDirection.Left;
							if (turnDegrees >= 0)
							{
								turnDirection = TurnDirection.Right;
							}
							this.AssignHeading(ref exchange, false, true, false, turnDirection);
						}
						if (DataMgr.FltStateMgr.State != FlightState.VectoredVisualApproach)
						{
							CheckAssignedAltitude(ref exchange, false, true, false, false);
						}
						// Airport information is added only when neither key appears in the
						// initial phrase; the second check ignores case. InitialPhrase must not be
						// null here.
						if (!exchange.InitialPhrase.Contains(EncodedStrings.Get(36415)))
						{
							if (!exchange.InitialPhrase.ToLower().Contains(EncodedStrings.Get(44674)))
							{
								this.AddAirportInfo(ref exchange, false, this.Airport, true, false);
							}
						}
						if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach)
						{
							// The clearance is given only when the next vectored waypoint belongs
							// to the approach's final waypoints or to its active transition.
							if (ATCMgr.AssignedApproach.FinalWpts.Contains(DataMgr.userAcft.NextATCVectoredWpt) || (ATCMgr.AssignedApproach.ActiveTransition != null && ATCMgr.AssignedApproach.ActiveTransition.NamedWpts.Contains(DataMgr.userAcft.NextATCVectoredWpt)))
							{
								exchange.InitialPhrase = exchange.InitialPhrase + EncodedStrings.Get(63876) + ATCMgr.AssignedApproach.SpokenName;
								exchange.ResponsePhrase = exchange.ResponsePhrase + EncodedStrings.Get(63876) + ATCMgr.AssignedApproach.SpokenName;
								exchange.DisplayPhrase = exchange.DisplayPhrase + EncodedStrings.Get(63876) + ATCMgr.AssignedApproach.DisplayName;
								exchange.DisplayResponsePhrase = exchange.DisplayResponsePhrase + EncodedStrings.Get(63876) + ATCMgr.AssignedApproach.SpokenDisplayName;
								// Without a transition the clearance ends with a plain suffix;
								// with one, the transition name is wrapped between two other
								// fragments.
								exchange.InitialPhrase += ((ATCMgr.AssignedApproach.ActiveTransition == null) ? EncodedStrings.Get(42984) : (EncodedStrings.Get(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + EncodedStrings.Get(63911)));
								exchange.ResponsePhrase += ((ATCMgr.AssignedApproach.ActiveTransition == null) ? EncodedStrings.Get(42984) : (EncodedStrings.Get(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + EncodedStrings.Get(63911)));
								exchange.DisplayPhrase += ((ATCMgr.AssignedApproach.ActiveTransition == null) ? EncodedStrings.Get(42984) : (EncodedStrings.Get(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + EncodedStrings.Get(63911)));
								exchange.DisplayResponsePhrase += ((ATCMgr.AssignedApproach.ActiveTransition == null) ? EncodedStrings.Get(42984) : (EncodedStrings.Get(47107) + ATCMgr.AssignedApproach.ActiveTransitionName + EncodedStrings.Get(63911)));
								DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;
								if (ATCMgr.AssignTowerController(ATCMgr.AssignedApproach._Airport))
								{
									this.HandOffToController(ATCMgr.AssignedController, ref exchange, false, true);
								}
							}
						}
					}
				}
			}
			finally
			{
				DataMgr.FltStateMgr.HandledTriggers.Remove(EncodedStrings.Get(8089));
			}
		}
    }
}
