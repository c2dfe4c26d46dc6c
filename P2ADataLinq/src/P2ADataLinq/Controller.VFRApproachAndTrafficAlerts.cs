/*
 * Handles two pilot-driven ATC paths and one response path. A VFR arrival request picks a runway,
 * builds an overhead-pattern approach, sets flight state and altitudes, appends clearance text to
 * the speech exchange and adds an entry waypoint to the ATC flight plan. A periodic traffic check
 * filters AI aircraft by radar contact, range, relative altitude and path geometry, and raises an
 * alert when one has closed in. It then re-alerts unsighted traffic that keeps closing, and drops
 * aircraft whose alert flag is clear. Pilot "joy" and "no joy" replies move the alerted aircraft
 * between the in-sight and not-in-sight lists that the traffic check reads.
 */
using BeatlesBlog.SimConnect;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq
{
	public partial class Controller : NotifyPropertyChangedBase
	{
		#region class methods

		/// <summary>
		/// Used when the pilot has requested a VFR approach
		/// </summary>
		/// <param name="speechExchange">Current instance of the speech exchange class</param>
		/// <param name="runway">The selected VFR arrival runway that the pilot requested</param>
		/// <param name="vectored">Which VFR Approach is being used - vectored VFR arrival or VFR overhead traffic pattern</param>
		private void HandleVFRApproach(ref SpeechExchange speechExchange,
			Runway? runway, bool vectored
		)
		{
			classLogger.Info($"Handling VFR ({(vectored ? "Vectored" : "Overhead")}) Arrival. Event Marker: {Environment.NewLine}09B41BA3-62A8-4EE7-A9E1-B272BBF07DF3");


			//get a selected VFR Arrival runway
			ATCMgr.AssignedApproachType = P2AEnums.ApproachType.VFROverheadPattern;

			// When Airport is null, ca81daeb0ccf5c9e2253aee0f4b3deb04 takes the requested runway's
			// airport, and the next check reads Airport again.
			if (Airport == null)
				ca81daeb0ccf5c9e2253aee0f4b3deb04 = runway?._Airport;

			// Without an airport, the method continues only when a runway was given and pilot
			// runway selection is forced.
			if (Airport == null && (runway == null || !ATCMgr.ForcePilotRunwaySelect))
				return;

			// A pilot-chosen runway is honoured only when ForcePilotRunwaySelect is set; otherwise
			// the airport's VFR arrival runway is used.
			if (runway != null && ATCMgr.ForcePilotRunwaySelect)
				ATCMgr.AssignedRunway = runway;
			else
				ATCMgr.AssignedRunway = Airport.VFRArrivalRunway;

			// The approach is built from the aircraft's current position, and its own runway then
			// replaces the assigned one. If no approach can be built, the method returns with the
			// runway and approach type already set.
			ATCMgr.AssignedApproach = ATCMgr.AssignedRunway.CreateVFRApproach(
				DataMgr.userAcft.Position, P2AEnums.ApproachType.VFROverheadPattern);

			if (ATCMgr.AssignedApproach != null)
				ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;
			else
				return;

			// Both the new and the current assigned altitude take the pattern altitude, so the
			// pattern altitude is the target from here on.
			ATCMgr.NewAssignedAltitude = ATCMgr.AssignedRunway.PatternAltFt;
			ATCMgr.AssignedAltitude = ATCMgr.AssignedRunway.PatternAltFt;

			if (!vectored)
			{
				DataMgr.FltStateMgr.State = P2AEnums.FlightState.VFRArrival;

				// The spoken altitude depends on the airport's transition altitude, which must
				// have a value here.
				string altitude = SpeechGenerator.GenerateAltitudePhonetic(
					ATCMgr.AssignedRunway.PatternAltFt,
					(int)ATCMgr.AssignedRunway._Airport.TransitionAltitude!.Value);

				// At five or more units from the runway, the aircraft is sent to the first named
				// approach waypoint. When closer, it is told to join downwind and gets
				// NamedWpts[1], so the approach needs at least two named waypoints.
				if (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position) >= 5)
				{
					speechExchange.InitialPhrase +=
						"to enter the VFR traffic pattern at " + altitude +
						" with landing option.";

					speechExchange.ResponsePhrase +=
						"to enter the VFR traffic pattern at " + altitude +
						", cleared to VFR Overhead Arrival.";

					speechExchange.DisplayPhrase +=
						"to enter the VFR traffic pattern at " + altitude +
						" with landing option.";

					speechExchange.DisplayResponsePhrase +=
						"to enter the VFR traffic pattern at " + altitude +
						", cleared to VFR Overhead Arrival.";

					DataMgr.ATCFltPlan.AddToFlightPlan(ATCMgr.AssignedApproach.NamedWpts.First());

					classLogger.Info("Approach Next Wpt: " +
					            DataMgr.ATCFltPlan.NextWpt.Identifier +
					            ", Assign at : " + DateTime.Now.ToLongTimeString());

					return;
				}

				speechExchange.InitialPhrase +=
					"to enter the VFR traffic pattern at " + altitude +
					" on downwind leg, with landing option.";

				speechExchange.ResponsePhrase +=
					"to enter the VFR traffic pattern at " + altitude +
					" on downwind leg, cleared to VFR Overhead Arrival.";

				speechExchange.DisplayPhrase +=
					"to enter the VFR traffic pattern at " + altitude +
					" on downwind leg, with landing option.";

				speechExchange.DisplayResponsePhrase +=
					"to enter the VFR traffic pattern at " + altitude +
					" on downwind leg, cleared to VFR Overhead Arrival.";

				DataMgr.ATCFltPlan.AddToFlightPlan(ATCMgr.AssignedApproach.NamedWpts[1]);

				classLogger.Info("Approach Next Wpt: " + DataMgr.ATCFltPlan.NextWpt.Identifier +
				            ", Assign at : " + DateTime.Now.ToLongTimeString());
			}
			else
			{
				// In the vectored variant, the response phrases are assigned rather than appended,
				// which replaces anything already in them, while the initial and display phrases
				// are appended.
				DataMgr.FltStateMgr.State = P2AEnums.FlightState.VFRVectoredArrival;

				if (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position) >= 5)
				{
					speechExchange.InitialPhrase +=
						"to proceed to a VFR Overhead Arrival on " + ATCMgr.AssignedRunway.SpokenName +
						" at " + ATCMgr.AssignedRunway._Airport.SpokenName;

					speechExchange.ResponsePhrase =
						"Cleared to proceed to a VFR Overhead Arrival on " +
						ATCMgr.AssignedRunway.SpokenName + " at " + ATCMgr.AssignedRunway._Airport.SpokenName;

					speechExchange.DisplayPhrase +=
						"to proceed to a VFR Overhead Arrival on " +
						ATCMgr.AssignedRunway.RwyName + " at " + ATCMgr.AssignedRunway._Airport.SpokenName;

					speechExchange.DisplayResponsePhrase =
						"Cleared to proceed to a VFR Overhead Arrival on " +
						ATCMgr.AssignedRunway.RwyName + " at " + ATCMgr.AssignedRunway._Airport.SpokenName;

					DataMgr.ATCFltPlan.AddToFlightPlan(ATCMgr.AssignedApproach.NamedWpts.First());

					classLogger.Info("Approach Next Wpt: " +
					            DataMgr.ATCFltPlan.NextWpt.Identifier +
					            ", Assign at : " + DateTime.Now.ToLongTimeString());

					return;
				}

				speechExchange.InitialPhrase +=
					"to proceed to a VFR Overhead Arrival on " + ATCMgr.AssignedRunway.SpokenName +
					" at " + ATCMgr.AssignedRunway._Airport.SpokenName;

				speechExchange.ResponsePhrase =
					"Cleared to proceed to a VFR Overhead Arrival on " +
					ATCMgr.AssignedRunway.SpokenName + " at " + ATCMgr.AssignedRunway._Airport.SpokenName;

				speechExchange.DisplayPhrase +=
					"to proceed to a VFR Overhead Arrival on " +
					ATCMgr.AssignedRunway.RwyName + " at " + ATCMgr.AssignedRunway._Airport.SpokenName;

				speechExchange.DisplayResponsePhrase =
					"Cleared to proceed to a VFR Overhead Arrival on " +
					ATCMgr.AssignedRunway.RwyName + " at " + ATCMgr.AssignedRunway._Airport.SpokenName;

				DataMgr.ATCFltPlan.AddToFlightPlan(ATCMgr.AssignedApproach.NamedWpts[1]);

				classLogger.Info("Approach Next Wpt: " + DataMgr.ATCFltPlan.NextWpt.Identifier +
				            ", Assign at : " + DateTime.Now.ToLongTimeString());
			}
		}

		/// <summary>
		/// Runs the traffic check: raises at most one alert per call, and the method returns as
		/// soon as an alert or re-alert is built.
		/// </summary>
		public void HandleTCASAlerts()
		{
			// The check is skipped on CTAF, UNICOM and MULTICOM frequencies, during approach or
			// landing clearances, on the ground, when alerts are disabled or killed, and without
			// radar contact.
			if (
				// ReSharper disable once ConditionIsAlwaysTrueOrFalse
				ATC is null ||
				new[]
				{
					P2AEnums.ATCCtlrType.CTAF,
					P2AEnums.ATCCtlrType.UNICOM,
					P2AEnums.ATCCtlrType.MULTICOM
				}.Contains(ATC._Type) //don't print TCAS traffic alerts on non-ATC freqs
				|| new[]
				{
					P2AEnums.FlightState.ClearedForApproach,
					P2AEnums.FlightState.ClearedToLand,
					P2AEnums.FlightState.ClearedTouchAndGo
				}.Contains(DataMgr.FltStateMgr.State)
				|| (DataMgr.userAcft != null && DataMgr.userAcft.OnGround)
				|| !AppSettings.TrafficAlertsEnabled
				|| ATCMgr.KillTrafficAlerts
				|| DataMgr.FltStateMgr.State == P2AEnums.FlightState.LandingPattern
				|| DataMgr.FltStateMgr.State == P2AEnums.FlightState.ClearedToLand
				|| !DataMgr.userAcft.RadarContact //use this for fail safe
			)
				return;

			SpeechExchange? speechExchange = null;

			// The candidates are aircraft in radar contact within the alert range and no higher
			// than the stacking altitude relative to the user.
			var aiTrafficWithinTCASAlertRange = DataMgr.AITrafficMgr.AITraffic.Where(
					ai => ai._RadarContact
					      && ai.Distance <= AppSettings.TCASAlertRange
					      && ai.RelativeAltitude <= AppSettings.TrafficAlertStackingAltitude)
				.DefaultIfEmpty()
				.Distinct();

			// DefaultIfEmpty yields a single null when nothing matches, so this count passes on an
			// empty match, and the null check on the first element is what skips that case.
			if (aiTrafficWithinTCASAlertRange.Count() > 0)
			{
				if (aiTrafficWithinTCASAlertRange.ElementAtOrDefault(0) is { })
				{
					List<AIAcft> AITrafficAsList;

					// Under P3D the in-path test uses both aircraft's coordinates. Otherwise it
					// uses the user's heading and the bearing from the AI to a point one unit
					// ahead along the user's true heading. Both pass half the collision bearing
					// offset, and the results are ordered slowest groundspeed first.
					if (P2ASIM.SIMVersion == "P3D")
					{
						AITrafficAsList = aiTrafficWithinTCASAlertRange

							.Where(ai => TCASMgr
								.CalculateIfInPath(
									DataMgr.userAcft.Coordinates,
									ai.Coordinates,
									(double)DataMgr.AITrafficMgr.GetBearingOffsetOfCollision(DataMgr.userAcft, ai) / 2))
							.OrderBy(x => x.Groundspeed).ToList();
					}
					else
					{
						AITrafficAsList = aiTrafficWithinTCASAlertRange
							.Where(ai =>
							TCASMgr.CalculateIfInPathFSX(DataMgr.userAcft.Heading, DataMgr.AITrafficMgr.GetBearingOffsetOfCollision(DataMgr.userAcft, ai) / 2, ai.Coordinates.BearingTo(DataMgr.userAcft.Coordinates.ProjectPointForward(DataMgr.userAcft.TrueHeading, 1))))
							.OrderBy(x => x.Groundspeed).ToList();
					}

					// _buildingTrafficAlert blocks a second build while one is in progress, and
					// the finally block clears it.
					if (!_buildingTrafficAlert && AITrafficAsList is { })
					{
						if (AITrafficAsList.Count() > 0)
						{
							if (AITrafficAsList[0] is { })
							{
								try
								{
									speechExchange = new SpeechExchange(
										ATC,
										SpeechExchangeType.None,
										DataMgr.userAcft.CallSign,
										DataMgr.userAcft.SpokenCallSign,
										"",
										true);

									_buildingTrafficAlert = true;

									foreach (var ai in AITrafficAsList)
									{
										if (!string.IsNullOrEmpty(ai.ATCIdentifier))
										{
											if (ai.TrafficAlert)
											{
												// On first sight, the current distance is stored, so
												// no alert fires on that call. An alert needs a
												// later call with a smaller distance: stored 3.0,
												// now 2.6 at four o'clock, gives an alert, and 2.6
												// becomes the new reference.
												if (!_alertedTrafficDistance.ContainsKey(ai.ATCIdentifier))
													_alertedTrafficDistance.Add(ai.ATCIdentifier, ai.Distance);

												if (_alertedTrafficDistance.ContainsKey(ai.ATCIdentifier))
												{
													// Traffic that is closing counts if it is not
													// roughly ahead, outside the 11 to 1 o'clock set, or
													// if it is faster than the user.
													if (ai.Distance < _alertedTrafficDistance[ai.ATCIdentifier]
													    && (!new[]
													    {
														    "12:00", "11:00", "1:00", "01:00", "11"
													    }
														    .Contains(
															    ai.ClockBearingFromUserAcft().Trim())
													    || ai.Groundspeed > DataMgr.userAcft.GS)
													)
													{
														classLogger.Info("Too close - contacting " +
														            ai.Name);

														_trafficAcft = ai;

														_alertedTrafficDistance[ai.ATCIdentifier] = ai.Distance;

														if (_alertedTrafficTime.ContainsKey(ai.ATCIdentifier))
															_alertedTrafficTime[ai.ATCIdentifier] = DateTime.Now;
														else
															_alertedTrafficTime.Add(ai.ATCIdentifier, DateTime.Now);

														// The alerted aircraft joins the not-in-sight list,
														// which the stacking pass below and the joy handling
														// work on.
														_trafficNotInSight.Add(ai);

														BuildTrafficAlert(ref speechExchange);

														if (!CallSignMgr.CallSignIsValid(speechExchange.InitialPhrase))
														{
															Channel.AddToSpeechExchange(speechExchange);
														}

														_buildingTrafficAlert = false;

														return;
													}
												}
											}
										}
									}
								}
								catch (Exception ex)
								{
									classLogger.Info(ex, ex.StackTrace);
								}
								finally
								{
									_buildingTrafficAlert = false;
								}
							}
						}
					}
				}
			}


			//remove irrelevant traffic

			for (var indx = _trafficNotInSight.Count - 1; indx >= 0; indx--)
			{
				try
				{
					var ai = _trafficNotInSight[indx];
					// An aircraft with no recorded alert time keeps zero seconds elapsed.
					var tcasSecondsSinceLast = 0;

					if (_alertedTrafficTime.ContainsKey(ai.ATCIdentifier))
					{
						tcasSecondsSinceLast =
							Conversions.ToInteger(DateTime.Now
								.Subtract(_alertedTrafficTime[ai.ATCIdentifier])
								.TotalSeconds);
					}

					if (ai.TrafficAlert)
					{
						// A re-alert needs more time than the no-joy interval, a further closing
						// beyond the distance interval, and a position not ahead. For example, a
						// stored 3.0 and a current 1.8 with an interval of 1 gives 1.2, which
						// qualifies.
						if (tcasSecondsSinceLast > AppSettings.TrafficNoJoyAlertIntervalSeconds
						    && _alertedTrafficDistance.ContainsKey(ai.ATCIdentifier)
						    && _alertedTrafficDistance[ai.ATCIdentifier] - ai.Distance >
						    AppSettings.TrafficNoJoyAlertDistanceInterval
						    && !new[] { "12:00", "11:00", "1:00", "01:00", "11" }
							    .Contains(ai.ClockBearingFromUserAcft()
								    .Trim()))
						{
							classLogger.Info("Stacking - re-contacting " + ai.Name);

							_trafficAcft = ai;

							_alertedTrafficDistance[ai.ATCIdentifier] = ai.Distance;

							if (_alertedTrafficTime.ContainsKey(ai.ATCIdentifier))
								_alertedTrafficTime[ai.ATCIdentifier] = DateTime.Now;
							else
								_alertedTrafficTime.Add(ai.ATCIdentifier, DateTime.Now);

							// speechExchange is only created in the alert block above. When that
							// block did not run, the re-alert still updates the distance and time
							// but is not spoken.
							if (speechExchange is null)
								return;

							BuildTrafficAlert(ref speechExchange);

							if (!CallSignMgr.CallSignIsValid(speechExchange.InitialPhrase))
								Channel.AddToSpeechExchange(speechExchange);

							return;
						}
					}
					else
					{
						// An aircraft whose TrafficAlert flag is clear no longer counts as
						// unsighted traffic.
						_trafficNotInSight.Remove(ai);
					}
				}
				catch (Exception ex)
				{
					classLogger.Info(ex, ex.StackTrace);
				}
			}

			// Prunes the alert distance and time maps once more than five aircraft are tracked,
			// removing keys from the front of their key sequence.
			if (_alertedTrafficDistance.Count > 5)
				for (int idx = 0; idx < _alertedTrafficDistance.Count - 5; idx++)
					_alertedTrafficDistance.Remove(_alertedTrafficDistance.Keys.First());

			if (_alertedTrafficTime.Count > 5)
				for (int idx = 0; idx < _alertedTrafficTime.Count - 5; idx++)
					_alertedTrafficTime.Remove(_alertedTrafficTime.Keys.First());
		}

		/// <summary>
		/// Applies the pilot's reply to the last alerted aircraft, matching it by Name in the
		/// lists, and keeps the NoJoy flag consistent with the list that holds it.
		/// </summary>
		private void HandleNoJoySquawks(SpeechInteraction speechInteraction)
		{
			classLogger.Info($"Evaluating No Joy Responses. Event Marker: {Environment.NewLine}53C2E29B-6C6A-465F-B466-5BD6EA5A7DD0");

			PhraseSubject? joySubject = speechInteraction.GetSubject("Joy");

			// Nothing happens without a Joy value or without a current traffic aircraft.
			if (joySubject == null || string.IsNullOrEmpty(joySubject.Value) ||
			    _trafficAcft == null)
				return;

			switch (joySubject.Value)
			{
				// A sighting moves the aircraft from not-in-sight to in-sight and stamps its time
				// under its Name. That stops the stacking pass above from re-alerting it.
				case "I've got him":
					var aiGotHim = _trafficNotInSight.Find(
						ai => ai.Name == _trafficAcft.Name);

					if (aiGotHim != null)
					{
						_trafficNotInSight.Remove(aiGotHim);

						if (_alertedTrafficTime.ContainsKey(aiGotHim.Name))
							_alertedTrafficTime[aiGotHim.Name] = DateTime.Now;
						else
							_alertedTrafficTime.Add(aiGotHim.Name, DateTime.Now);

						aiGotHim.NoJoy = false;

						_trafficInSight.Add(aiGotHim);

						_trafficAcft = aiGotHim;
					}

					break;

				// Both phrasings of a negative reply move the aircraft back to not-in-sight with
				// NoJoy set, so the stacking pass can alert it again.
				case "I don't have him":
				case "No joy":
					var aiNoJoy = _trafficInSight.Find(
						ai => ai.Name == _trafficAcft.Name);

					if (aiNoJoy != null)
					{
						_trafficInSight.Remove(aiNoJoy);
						aiNoJoy.NoJoy = true;

						_trafficNotInSight.Add(aiNoJoy);

						_trafficAcft = aiNoJoy;
					}

					break;
			}

			// Caps both sighting lists by removing entries from the front once more than five are
			// held.
			if (_trafficInSight.Count > 5)
				for (int idx = 0; idx < _trafficInSight.Count - 5; idx++)
					_trafficInSight.RemoveAt(idx);

			if (_trafficNotInSight.Count > 5)
				for (int idx = 0; idx < _trafficNotInSight.Count - 5; idx++)
					_trafficNotInSight.RemoveAt(idx);
		}
		#endregion
	}
}
