/*
 * Detects arrival and landing events for the user's aircraft and passes each to the active
 * channel's controller through RespondToFlightTrigger: arrival setup, approach or vector start
 * point, 2-mile and 1-mile final, and touchdown. The checks keep state between calls in
 * HandledTriggers, which acts as a one-shot flag per trigger; the final-approach flags re-arm once
 * the aircraft is back beyond their distance. LongHandledTriggers is only read here, to skip
 * checks that no longer apply. Approach and top-of-descent rebuilds change a clone of the ATC
 * flight plan, hand it to SetATCFltPlan, and then read DataMgr.ATCFltPlan again to use the result.
 */
using Newtonsoft.Json.Linq;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class FlightStateMgr
    {
        /// <summary>
        /// Decides when the controller should begin arrival instructions. VFR flights and flights
        /// with flight following use a straight-line estimate to the destination. IFR flights take
        /// the nearest of top of descent, first STAR waypoint and approach start, and fire once the
        /// SecondsToDistanceNM value for that distance, less 240, reaches zero. Until it fires, the
        /// remaining estimate is kept in triggerTimeDict; after firing, float.MaxValue is stored
        /// there.
        /// </summary>
        public void CheckReachedArrivalSetup()
		{			
            try
			{
                if (DataMgr.ATCFltPlan == null) return;
                if (DataMgr.ATCFltPlan.DepartureAirport == null || DataMgr.ATCFltPlan.DestinationAirport == null) return;
                if (LongHandledTriggers.Contains(nameof(FlightTrigger.TakeOffEnRoute))) return;
                if (LongHandledTriggers.Contains(nameof(FlightTrigger.AircraftCrossedRunway))) return;
                // Marked handled when it fires, so the trigger fires once in each flight state.
                if (HandledTriggers.Contains(nameof(FlightTrigger.ReachedArrivalSetup))) return;

                if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.Type == FltPlanType.VFR || DataMgr.userAcft.VFRFlightFollowingActivated)
				{
					// Distance is divided by TAS, but never by less than 190, and then multiplied
					// by 60. With the 190 floor the value drops below 6 within 19 of the
					// destination, while a TAS of 300 moves that point out to 30. For example, 30
					// away at TAS 150 gives 30 / 190 * 60 ≈ 9.5, so nothing fires and about 568 is
					// stored.
					float distTimeSec = (float)DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.DestinationAirport.Position) / Math.Max(190, DataMgr.userAcft.TAS) * 60;
					if (distTimeSec < 6)
					{
						HandledTriggers.Add(nameof(FlightTrigger.ReachedArrivalSetup));
						ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.ReachedArrivalSetup);
						triggerTimeDict[FlightTrigger.ReachedArrivalSetup] = float.MaxValue;
					} else
					{
						triggerTimeDict[FlightTrigger.ReachedArrivalSetup] = distTimeSec * 60;
					}
					return;
				} else
				{
					// On a flight that departs and returns to the same airport, arrival logic
					// waits until the aircraft nears the planned STAR; with different airports it
					// goes ahead at once. A null ICAO code compares as an empty string, so two
					// null codes count as the same airport.
					if (!PastHalfWayOnOutAndBack)
					{
						if (DataMgr.ATCFltPlan != null)
                        {
							if ((DataMgr.ATCFltPlan.DestinationAirport.IcaoCode??"") != (DataMgr.ATCFltPlan.DepartureAirport.IcaoCode??"")) PastHalfWayOnOutAndBack = true;
							if (ATCMgr.PlannedSTAR != null)
                            {
								if (ATCMgr.PlannedSTAR.FullWpts.Count > 0)
                                {
									// The threshold scales with ground speed: at GS 240 the
									// aircraft must be within 12 of the first STAR waypoint. This
									// method never clears the flag once it is set.
									if (DataMgr.userAcft.DistanceToATCWaypoint(ATCMgr.PlannedSTAR.FullWpts.First()) < DataMgr.userAcft.GS / 20)
									{
										PastHalfWayOnOutAndBack = true;
									}
                                }
                            }
                        }

					}

					if (DataMgr.ATCFltPlan != null && PastHalfWayOnOutAndBack)
					{
						// Nothing is computed in TakeoffIFR. Each candidate distance starts at
						// double.MaxValue, so a missing point never wins the minimum below.
						if (!new FlightState[] { FlightState.TakeoffIFR }.Contains(State))
						{
							double distArrivalToTOD = double.MaxValue; 
							double distStarToTOD = double.MaxValue;
							double distApprStartToTOD = double.MaxValue;
							// When the ATC plan has no TOD waypoint, or its TOD lies more than 10
							// from the GPS plan's TOD, a validated clone replaces the plan, and
							// the TOD distance is then read from that replacement.
							if (DataMgr.ATCFltPlan.TODWaypoint == null || DataMgr.ATCFltPlan.TODWaypoint.Position.DistanceTo(DataMgr.GPSFltPlan.TODWaypoint.Position) > 10)
							{
								Data.FltPlan.FltPlan newFltPlan = DataMgr.ATCFltPlan.Clone(); newFltPlan.Validate();
								DataMgr.fltPlanMgr.SetATCFltPlan(newFltPlan);
							}
							if (DataMgr.ATCFltPlan.TODWaypoint != null) distArrivalToTOD = DataMgr.userAcft.DistanceToATCWaypoint(DataMgr.ATCFltPlan.TODWaypoint);
							if ((ATCMgr.PlannedSTAR != null) || (ATCMgr.AssignedSTAR != null) || DataMgr.ATCFltPlan.ActiveSTAR != null)
							{
								// FirstSTARWpt is a field, so the first choice made is kept across
								// calls. The planned STAR comes first and the assigned STAR
								// second, both only while en route IFR; the flight plan's active
								// STAR is taken in any state.
								if (FirstSTARWpt == null)
								{
									if (ATCMgr.PlannedSTAR != null)
									{
										if (ATCMgr.PlannedSTAR.FullWpts.Count > 0)
										{
											if (State == FlightState.EnRouteIFR) FirstSTARWpt = ATCMgr.PlannedSTAR.FullWpts.First();
										}
									}
								}

								if (FirstSTARWpt == null)
								{
									if (ATCMgr.AssignedSTAR != null)
									{
										if (ATCMgr.AssignedSTAR.FullWpts.Count > 0)
										{
											if (State == FlightState.EnRouteIFR)
												FirstSTARWpt = ATCMgr.AssignedSTAR.FullWpts.First();
										}
									}
								}

								if (FirstSTARWpt == null)
								{
									if (DataMgr.ATCFltPlan != null)
									{
										if (DataMgr.ATCFltPlan.ActiveSTAR != null)
										{
											FirstSTARWpt = DataMgr.ATCFltPlan.ActiveSTAR.FullWpts.First();
										}
									}
								}

								if (FirstSTARWpt != null)
								{
									if (FirstSTARWpt != null)
									{
										if (PastHalfWayOnOutAndBack)
										{
											if (!FirstSTARWpt.Passed)
											{
												// GS / 15 is subtracted as a lead distance, for
												// example 20 at GS 300. A result under 1 becomes
												// double.MaxValue, so a point that is reached or
												// nearly reached drops out of the minimum.
												distStarToTOD = DataMgr.userAcft.DistanceToATCWaypoint(FirstSTARWpt) - (DataMgr.userAcft.GS / 15f);
												if (distStarToTOD < 1) distStarToTOD = double.MaxValue;
											}
										}
									}
								}
							}

							// By C# precedence this reads as (an approach is present and not
							// activated) or (the start position is missing or empty). Either case
							// rebuilds the approach on a clone, first setting up the arrival if
							// the clone has no approach.
							if ((DataMgr.ATCFltPlan.ActiveApproach != null) && !DataMgr.ATCFltPlan.ActiveApproach.IsActivated || (DataMgr.ATCFltPlan.ApproachStartPosition == null || DataMgr.ATCFltPlan.ApproachStartPosition.IsEmpty))
                            {
								Data.FltPlan.FltPlan newFltPlan = DataMgr.ATCFltPlan.Clone();
								if (newFltPlan.ActiveApproach == null) newFltPlan.DestinationAirport.SetUpForArrival(newFltPlan, true);
								bool activated = newFltPlan.ActivateApproach(false);
								DataMgr.fltPlanMgr.SetATCFltPlan(newFltPlan);
							}
							// If the rebuild still left no start position, an IFR plan gets one
							// more activation attempt on a fresh clone.
							if (DataMgr.ATCFltPlan.ApproachStartPosition == null)
                            {
								if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
                                {
									Data.FltPlan.FltPlan newFltPlan = DataMgr.ATCFltPlan.Clone();
									newFltPlan.ActivateApproach(false);
									DataMgr.fltPlanMgr.SetATCFltPlan(newFltPlan);
								}
                            }
							
							if (DataMgr.ATCFltPlan.ApproachStartPosition != null)
							{
								if (DataMgr.ATCFltPlan.ApproachStartWpt != null)
                                {
									// With a start waypoint, the distance is measured along the
									// plan. Otherwise it is the smaller of the direct distance to
									// the approach start and the distance to the destination less
									// three vector leg lengths.
									distApprStartToTOD = DataMgr.ATCFltPlan.DistanceToWpt(DataMgr.userAcft.Position, DataMgr.ATCFltPlan.ApproachStartWpt);
								}
                                else
                                {
									distApprStartToTOD = Math.Min(DataMgr.ATCFltPlan.DistanceToApproachStart(DataMgr.userAcft.Position), DataMgr.ATCFltPlan.DistanceToDestination(DataMgr.userAcft.Position) - (DataMgr.userAcft.acftProfile.VectorLegDistance) * 3);
								}
								// A value under 1 drops out of the minimum, as the STAR distance
								// does.
								if (distApprStartToTOD < 1) distApprStartToTOD = float.MaxValue;
							}

							float distMin = (float)new double[] { distStarToTOD, distArrivalToTOD, distApprStartToTOD }.Min();
				
							// 240 is taken off the SecondsToDistanceNM value for the nearest
							// distance, so a value of 600 stores 360; the trigger fires once the
							// stored value is 0 or below.
							float distTimeSec = ((float)DataMgr.userAcft.SecondsToDistanceNM(distMin) - 240);

							// Counts calls up to 61 and then stops, because the increment runs
							// only while the count is 60 or less.
							if (vectorTurnCount <= 60) vectorTurnCount += 1;

							triggerTimeDict[FlightTrigger.ReachedArrivalSetup] = distTimeSec;
							
							if (distTimeSec <= 0)
							{
								// While a controller change is in progress the trigger is not
								// marked handled, so a later call fires it once the change ends.
								if (!ComChannelMgr.ActiveChannel.speechExchangeMgr.ControllerChangeInProgress)
								{
									HandledTriggers.Add(nameof(FlightTrigger.ReachedArrivalSetup));
									ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.ReachedArrivalSetup);
									triggerTimeDict[FlightTrigger.ReachedArrivalSetup] = float.MaxValue;
									logger.Info("Arrival Setup: " + distArrivalToTOD + ", Star Setup: " + distStarToTOD + ", Approach setup: " + distApprStartToTOD);
								}
							}
						}
					}
				}
			} catch (Exception)
			{
				// Any exception clears the handled flag, so the next call runs the whole check
				// again.
				HandledTriggers.Remove(nameof(FlightTrigger.ReachedArrivalSetup));
			}
		}

		/// <summary>
		/// Only a new ApproachStartWpt owned by an approach is kept: as the vector arrival waypoint
		/// for vectored approaches, otherwise as the approach IF waypoint. Other property names and
		/// non-Wpt values are ignored.
		/// </summary>
		private void DataMgr_ATCFltPlan_DataChange(object sender, Data_PropertyChangedEventArgs e)
		{
			if(e.PropertyName == "ApproachStartWpt")
            {
				if (e.NewValue is Wpt)
				{
					Wpt newWpt = (Wpt)e.NewValue;
					if (newWpt.OwnerType == WptOwnerType.APPR)
					{
						if (DataMgr.ATCFltPlan.isVectoredApproach) _assignedVectorWptArrival = newWpt;
						else _assignedApproachWptIF = newWpt;
					}
				}
			}
		}

		/// <summary>
		/// Fires ReachedVectorStartPoint or ReachedApproachStartPoint when the active sequence leg
		/// is the one right after the approach start leg. Before that test it makes sure the
		/// approach is activated, points the sequencer at the nearest leg and removes duplicated
		/// TOD legs.
		/// </summary>
		public void CheckReachedVectorStartPoint()
		{
			if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.DestinationAirport == null) return;
			if (DataMgr.ATCFltPlan.SettingVectorStartPoint) return;
			if (LongHandledTriggers.Contains(nameof(FlightTrigger.AircraftCrossedRunway))) return;
			if (LongHandledTriggers.Contains(nameof(FlightTrigger.HoldingShortOfRunway))) return;
			if (LongHandledTriggers.Contains(nameof(FlightTrigger.TouchAndGoEnRoute))) return;
			if (HandledTriggers.Contains(nameof(FlightTrigger.ReachedVectorStartPoint))) return;
			// This guard uses the plain string Vectors rather than a FlightTrigger name.
			if (LongHandledTriggers.Contains("Vectors")) return; 
			if (LongHandledTriggers.Contains(nameof(FlightTrigger.ReachedApproachStartPoint))) return; 

			// The first call rebuilds the approach once. It deactivates the approach, tries a
			// non-vectored activation and, only if that fails, one using
			// ATCMgr.ApproachIsVectored. This method never clears the flag.
			if (!pendingActiveApproachActivation)
			{
				pendingActiveApproachActivation = true;
				Data.FltPlan.FltPlan newFltPlan = DataMgr.ATCFltPlan.Clone();
				newFltPlan.DeactivateApproach();
				bool activated = newFltPlan.ActivateApproach(false) || newFltPlan.ActivateApproach(ATCMgr.ApproachIsVectored);
				DataMgr.fltPlanMgr.SetATCFltPlan(newFltPlan);					
			}

			// On any later call the same rebuild runs again whenever the plan has no approach or
			// vector legs, or has no usable start position.
			if (DataMgr.ATCFltPlan.DisplayLegs.Any(x => x.IsApprLeg || x.IsVectorLeg == true) == false || DataMgr.ATCFltPlan.ApproachStartPosition == null || DataMgr.ATCFltPlan.ApproachStartPosition.IsEmpty)
            {
				Data.FltPlan.FltPlan newFltPlan = DataMgr.ATCFltPlan.Clone();
				newFltPlan.DeactivateApproach();
				bool activated = newFltPlan.ActivateApproach(false) || newFltPlan.ActivateApproach(ATCMgr.ApproachIsVectored);
				DataMgr.fltPlanMgr.SetATCFltPlan(newFltPlan);
			}			
			// IFR plans stop here when there is no start position; VFR plans go on to leg
			// sequencing.
			if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR)
			{
				if(DataMgr.ATCFltPlan.ApproachStartPosition == null || DataMgr.ATCFltPlan.ApproachStartPosition.IsEmpty)
                {
					logger.Error("No Approach Start position setup");
					return;
                }
			}

			Data.FPLeg nearestLeg = DataMgr.ATCFltPlan.LegSequencer.GetNearestLeg(DataMgr.userAcft.Position);
			if (nearestLeg != null)
			{
				// When the active sequence leg is not the nearest leg, it is moved there, using
				// only legs in the flight plan, so the index test below reflects where the
				// aircraft actually is.
				if (!nearestLeg.Matches(DataMgr.ATCFltPlan.LegSequencer.ActiveSequenceLeg))
				{
					DataMgr.ATCFltPlan.LegSequencer.SetActiveSequenceLegToNearest(DataMgr.userAcft.Position, legMustBeInFlghtPlan: true);
				}
			}

			List<Data.FPLeg> foundDisplayLegs = DataMgr.ATCFltPlan.FindAllDisplayLegs(x => x.Identifier == "TOD");
			// More than one TOD leg means legs were duplicated, so all approach, vector and TOD
			// legs are removed and the GPS plan is updated. With the approach legs gone, the
			// rebuild above runs on the next call.
			if (foundDisplayLegs.Count > 1)
			{
				DataMgr.ATCFltPlan.RemoveAllDisplayLegs(x => x.IsApprLeg || x.IsVectorLeg == true || x.Identifier == "TOD");
				DataMgr.ATCFltPlan.UpdateGPSFltPlan();
			}

			int approachStartLegIndex = DataMgr.ATCFltPlan.ApproachStartLegIndex;
			// An index of -1 means there is no approach start leg. No handled flag is set here, so
			// the response repeats on each call while the active leg is the one after the start
			// leg.
			if (DataMgr.ATCFltPlan != null && approachStartLegIndex > -1)
			{
				if (DataMgr.ATCFltPlan.ActiveSequenceLegIndex == (approachStartLegIndex + 1))
				{
					logger.Info($"At Active Sequence Leg Index {DataMgr.ATCFltPlan.ActiveSequenceLegIndex}, crossing start wpt at index {approachStartLegIndex} within {DataMgr.userAcft.Position.DistanceTo(DataMgr.ATCFltPlan.ApproachStartWpt.Position)}");
					if (DataMgr.ATCFltPlan.isVectoredApproach)
					{
						// Records the leg index at which vectoring began.
						_vectorWptArrivalInitial = DataMgr.ATCFltPlan.ActiveSequenceLegIndex;
						ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.ReachedVectorStartPoint);
					} else
					{
						ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.ReachedApproachStartPoint);
					}
				}
			}
		}
		/// <summary>
		/// Fires once when a runway and an approach are assigned, the aircraft is under 3.1 from
		/// the runway position, and its heading is within 30 degrees of the runway heading. Any
		/// approach type qualifies. Exceptions end the check without any other action.
		/// </summary>
		public void CheckReached2MileFinal()
		{
			try
			{
				if (ATCMgr.AssignedRunway != null)
				{
					if (HandledTriggers.Contains(nameof(FlightTrigger.Reached2MileFinal)) == false)
					{
						if (ATCMgr.AssignedApproach != null)
						{
							if (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position) < 3.1)
							{
								// The absolute turn is tested, so a turn in either direction
								// counts: a heading of 110 against runway heading 090 gives 20 and
								// passes.
								if (Math.Abs(Data.Geo.GetTurnToCourseDegrees(DataMgr.userAcft.MagHeading, ATCMgr.AssignedRunway.RwyHeading)) < 30)
								{
									HandledTriggers.Add(nameof(FlightTrigger.Reached2MileFinal));
									ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.Reached2MileFinal);
								}
							}
						}
					}
					else
					{
						// The trigger re-arms once the aircraft is beyond 3.1 nm, for example
						// after a go-around.
						if (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position) > 3.1)
						{
							HandledTriggers.Remove(nameof(FlightTrigger.Reached2MileFinal));
						}

					}
				}
			}
			catch (Exception)
			{
				return;
			}

		}

		public void CheckReached1MileFinal()
		{
			try
			{
				if (ATCMgr.AssignedRunway != null)
				{
					if (HandledTriggers.Contains(nameof(FlightTrigger.Reached1MileFinal)) == false)
					{
						if (ATCMgr.AssignedApproach != null)
						{
							// Only VFR pattern and overhead pattern approaches get the 1-mile
							// call. Its limits are tighter than the 2-mile call: under 1 and
							// within 20 degrees.
							if (new[] { ApproachType.VFROverheadPattern, ApproachType.VFRPattern }.Contains(ATCMgr.AssignedApproach.Type))
							{
								if ((DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position)) < 1f && Math.Abs(Data.Geo.GetTurnToCourseDegrees(DataMgr.userAcft.MagHeading, ATCMgr.AssignedRunway.RwyHeading)) < 20)
								{
									HandledTriggers.Add(nameof(FlightTrigger.Reached1MileFinal));
									ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.Reached1MileFinal);
								}
							}

						}
					}
					else
					{
						// Re-arms beyond 1.0, as the 2-mile call does beyond 3.1.
						if (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position) > 1.0)
						{
							HandledTriggers.Remove(nameof(FlightTrigger.Reached1MileFinal));
						}
					}
				}
			}
			catch (Exception)
			{
				return;
			}
		}


		public void CheckLandingTouchdown()
		{
			{
				try
				{
					{
						//Trigger for landing
						if (HandledTriggers.Contains(nameof(FlightTrigger.LandingTouchdown)) == false)
						{
							if (DataMgr.userAcft.OnGround)
							{
								// The flag is set before the wait, so the touchdown is handled
								// only once, and this method never clears it. The 5000 ms delay
								// blocks the calling thread before the controller responds.
								HandledTriggers.Add(nameof(FlightTrigger.LandingTouchdown));
								Task.Delay(5000).GetAwaiter().GetResult();
								ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.LandingTouchdown);
							}

						}
					}
				}
				catch (Exception)
				{
					return;
				}
		}
		}

		/// <summary>
		/// True when AI aircraft x needs less than 90 of turn from the user aircraft and is either
		/// closer than the user to the takeoff position of RunwayToCross or nearer that runway's
		/// centerline. Any position needing a turn of 90 or more returns false.
		/// </summary>
		private bool EvaluateTaxiwayPosition(AIAcft x)
        {
			if (DataMgr.userAcft.TurnToPosition(x.Position) < 90)
			{
				if (x.Position.DistanceTo(RunwayToCross.TakeoffPosition) < DataMgr.userAcft.Position.DistanceTo(RunwayToCross.TakeoffPosition)) return true;
				return RunwayToCross.DistanceOffCenterlineFeet(x.Position) < RunwayToCross.DistanceOffCenterlineFeet(DataMgr.userAcft.Position);
			}
			return false;
		}
	}
}
