/*
 * Handles two pilot requests on the partial Controller: asking for takeoff and asking for
 * destination information. RequestTakeoff picks a new FltStateMgr.State. For VFR or
 * flight-following plans it also chooses the next controller: a departure controller, then an
 * approach controller, then a center controller. It may refresh the ATC plan's active waypoint and
 * hands off through SwitchToNewController. RequestDestInfo, used in flight-following states when
 * not on a tower, assigns the destination tower, reports position and ends flight following. Both
 * methods build on the caller's SpeechExchange phrases and record their trigger name in
 * LongHandledTriggers.
 */
using Microsoft.VisualBasic.CompilerServices;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using static P2ADataLinq.Data.DataMgr;
namespace P2ADataLinq
{
	public partial class Controller : NotifyPropertyChangedBase
	{
		private void RequestTakeoff(ref SpeechExchange speechExchange)
		{
			logger.Info("RequestTakeoff");
			// The trigger is recorded before any branch, so it is kept even when the method
			// returns early.
			FltStateMgr.LongHandledTriggers.Add("RequestTakeoff");
			// When not talking to a tower, only the state changes and speechExchange is left
			// untouched. For example, an IFR plan while talking to Departure gives DepartureIFR,
			// and the same plan while talking to Center gives EnRouteIFR.
			if (!ATC.IsEquivalentType(ATCCtlrType.Tower, false))
			{
				if (userAcft.VFRFlightFollowingActivated)
				{
					if (ATC.IsEquivalentType(ATCCtlrType.Center, false))
					{
						FltStateMgr.State = FlightState.EnRouteVFRFlightFollow;
					}
					else
					{
						FltStateMgr.State = FlightState.DepartureVFRFlightFollowing;
					}
				}
				else if (ATCFltPlan == null || ATCFltPlan.Type == FltPlanType.VFR)
				{
					FltStateMgr.State = FlightState.EnRouteVFR;
				}
				else if (ATC.IsEquivalentType(ATCCtlrType.Center, false))
				{
					FltStateMgr.State = FlightState.EnRouteIFR;
				}
				else
				{
					FltStateMgr.State = FlightState.DepartureIFR;
				}
				return;
			}

			// The salutation is only used in the phrases built when no next controller is found.
			string arg = SpeechGenerator.SpokenRandomSalutation(false);
			if (ATCFltPlan == null)
			{
				logger.Info("Requesting takeoff with no flight plan");
			}
			else
			{
				logger.Info("Flight plan type is " + Enum.GetName(typeof(FltPlanType), ATCFltPlan.Type));
			}

			// This branch needs both airports set and always ends in a return, so the block
			// further down runs only when this condition fails.
			if (ATCFltPlan != null && ATCFltPlan.DepartureAirport != null && ATCFltPlan.DestinationAirport != null && (ATCFltPlan.Type == FltPlanType.VFR || userAcft.VFRFlightFollowingActivated))
			{
				logger.Info("VFR flight");
                var nextCtlr = ATCMgr.AssignedController;
				// The ICAO codes are compared with nulls treated as empty strings. The 1.2 factor
				// widens the approach radius: with ApproachRadius 30, the aircraft must be under
				// 36 from the destination.
				if ((FltStateMgr.PastHalfWayOnOutAndBack || (ATCFltPlan.DepartureAirportICAO ?? "") != (ATCFltPlan.DestinationAirportICAO ?? "")) && userAcft.Position.DistanceTo(ATCFltPlan.DestinationAirport.Position) < ATCMgr.ApproachRadius * 1.2)
				{
					if (userAcft.VFRFlightFollowingActivated)
					{
						FltStateMgr.State = FlightState.EnRouteVFRFlightFollow;
					}
					else
					{
						// Without flight following, the near-destination case moves straight to
						// EnRouteIFR.
						FltStateMgr.State = FlightState.EnRouteIFR;
					}

					ATCFltPlan.State = FltPlanState.Activated;
					FltStateMgr.LongHandledTriggers.Add("PastMidpointIFR");
					// The remaining exchange is built by RequestNextWptOrMilestone, so none of the
					// handoff logic below runs.
					RequestNextWptOrMilestone(ref speechExchange);
					return;
				}
				else
				{
					// A departure controller assigned during TakeoffIFR after either handoff
					// trigger moves the flight to DepartureIFR. Both triggers are removed so they
					// are not matched again.
					if (ATCMgr.AssignedController != null && ATCMgr.AssignedController.IsEquivalentType(ATCCtlrType.Departure, false) && FltStateMgr.State == FlightState.TakeoffIFR && (FltStateMgr.LongHandledTriggers.Contains("SwitchToDepartureCtlr") || FltStateMgr.LongHandledTriggers.Contains("TakeoffClearedAssignDepartureCtlr")))
					{
						FltStateMgr.State = FlightState.DepartureIFR;
						FltStateMgr.LongHandledTriggers.Remove("SwitchToDepartureCtlr");
						FltStateMgr.LongHandledTriggers.Remove("TakeoffClearedAssignDepartureCtlr");
						nextCtlr = ATCMgr.AssignedController;
					}
					else
					{
						// A combined tower-approach or tower-departure controller is kept as the
						// next controller unchanged.
						if (ATCMgr.AssignedController != null && new ATCCtlrType[]
						{
							ATCCtlrType.Twr_Apr,
							ATCCtlrType.Twr_Dep
						}.Contains(ATCMgr.AssignedController._Type))
						{
							nextCtlr = ATCMgr.AssignedController;
						}
						else
						{
							bool seekDepartureCtlr;
							// The aircraft seeks a departure controller only within TowerRadius
							// plus 2 of the departure airport or while talking to a tower, and
							// never when ATC is already Departure.
							if (userAcft.DistanceTo(ATCFltPlan.DepartureAirport.Position, true) < ATCMgr.TowerRadius + 2.0 || ATC.IsEquivalentType(ATCCtlrType.Tower, false))
							{
								seekDepartureCtlr = !ATC.IsEquivalentType(ATCCtlrType.Departure, false);
							}
							else
							{
								seekDepartureCtlr = false;
							}
							if (seekDepartureCtlr)
							{
								// Each Assign call's result decides the fallback order, and on
								// success the new controller is read back from AssignedController.
								if (ATCMgr.AssignDepartureController(ATCFltPlan.DepartureAirport))
								{
									nextCtlr = ATCMgr.AssignedController;
								}
								else
								{
									// The approach fallback uses the aircraft profile's
									// ApproachRadiusNM times 1.2, not ATCMgr.ApproachRadius.
									if (userAcft.Position.DistanceTo(ATCFltPlan.DestinationAirport.Position) <= userAcft.acftProfile.ApproachRadiusNM * 1.2 && ATCMgr.AssignApproachController(ATCFltPlan.DestinationAirport))
									{
										nextCtlr = ATCMgr.AssignedController;
									}
									else if (ATCMgr.AssignCenterController(ATCFltPlan.DepartureAirport))
									{
										nextCtlr = ATCMgr.AssignedController;
									}
								}
								// If every assignment fails, nextCtlr keeps the AssignedController
								// value read before these branches.
								if (nextCtlr != null)
								{
									if (userAcft.VFRFlightFollowingActivated)
									{
										// The same text goes to both the spoken and the displayed
										// phrase so the two stay in step.
										speechExchange.InitialPhrase += ". I have information ";
										speechExchange.DisplayPhrase += ". I have information ";
									}
									FltStateMgr.State = FlightState.DepartureIFR;
								}
							}
						}
					}
					if (P2ASIM.IsConnected && ATCFltPlan.NextWpt == null)
					{
						// The clone is taken after SetNearestActiveWpt runs, so the plan passed
						// to SetATCFltPlan holds the active waypoint.
						ATCFltPlan.SetNearestActiveWpt(userAcft.Position);
						var editedCopy = ATCFltPlan.Clone();
						fltPlanMgr.SetATCFltPlan(editedCopy);
					}
					// A manually terminated SID waypoint less than 45 seconds ahead triggers a
					// request for the next assigned altitude before any handoff.
					if (ATCFltPlan.NextWpt != null && ATCFltPlan.NextWpt.OwnerType == WptOwnerType.SID && ATCFltPlan.NextWpt.ManualTermination && userAcft.SecondsToPosition(ATCFltPlan.NextWpt.Position) < 45.0)
					{
						RequestNextAssignedAltitude(ref speechExchange);
					}
					if (nextCtlr != null)
					{
						// A handoff happens only when the controller differs from the active
						// channel's ATC and is on a different frequency.
						if (nextCtlr != ComChannelMgr.ActiveChannel.ATC)
						{
							if (ATC.Freq != nextCtlr.Freq)
							{
								// Before switching, the aircraft may report reaching the next
								// climb altitude. This needs RogerNextAlt not yet handled and a
								// non-empty phrase without "MAINTAIN". The climb altitude must
								// also be due within both lead times combined. Both assigned
								// altitudes must be within half the step-climb increment, so an
								// increment of 2000 allows 1000 feet.
								if (!FltStateMgr.LongHandledTriggers.Contains("RogerNextAlt") && !string.IsNullOrEmpty(speechExchange.InitialPhrase) && !speechExchange.InitialPhrase.ToUpper().Contains("MAINTAIN"))
								{
									if (FltStateMgr.SecondsTo(FlightTrigger.ReachedNextClimbAltitude) < ATCMgr.AltitudeChangeLeadTimeSec + AppSettings.FreqChangeLeadTimeSec)
									{
										if (ATCMgr.AssignedAltitude - userAcft.AltMSL < ATCFltPlan.StepClimbIncrement / 2)
										{
											if (ATCMgr.NextAssignedAltitude - userAcft.AltMSL < ATCFltPlan.StepClimbIncrement / 2)
											{
												rOnReachedNextClimbAltitude(ref speechExchange);
											}
										}
									}
								}
								// If the active SID names any of these fixes (case-insensitive), a
								// transition clearance request is added before the switch.
								if (ATCFltPlan.ActiveSID != null && ATCFltPlan.ActiveSID.NamedWpts.Any((Wpt wpt) => wpt.Fix.EqualsAny(new string[]
								{
									"RONNY",
									"HOBYY",
									"TRUTH"
								}, StringComparison.OrdinalIgnoreCase)))
								{
									RequestDivNavTransitionClearance(ref speechExchange);
								}
								// AssignedController is set before SwitchToNewController, which
								// receives it as the new controller.
								ATCMgr.AssignedController = nextCtlr;
								SwitchToNewController(ATCMgr.AssignedController, ref speechExchange, false, true);
							}
						}
					}
					else
					{
						// With no controller found and ATC not Departure, the request is closed
						// with a canned greeting and the flight stays VFR.
						if (!ATC.IsEquivalentType(ATCCtlrType.Departure, false))
						{
							speechExchange.InitialPhrase = speechExchange.InitialPhrase + " please. " + arg;
							speechExchange.ResponsePhrase = "Hello. Pleasure to have you on frequency. " + SpeechGenerator.SpokenRandomGreeting();
							speechExchange.DisplayPhrase = speechExchange.DisplayPhrase + " please. " + arg;
							speechExchange.DisplayResponsePhrase = "Hello. Pleasure to have you on frequency. " + SpeechGenerator.SpokenRandomGreeting();
							FltStateMgr.State = FlightState.DepartureVFR;
							return;
						}
					}
				}
				// The final state is set from the chosen controller. Flight following keeps its
				// own VFR states; otherwise a center controller means en-route IFR, and anything
				// else means departure IFR (with no controller, a non-departure tower keeps VFR).
				if (nextCtlr != null)
				{
					if (userAcft.VFRFlightFollowingActivated)
					{
						if (nextCtlr.IsEquivalentType(ATCCtlrType.Center, false))
						{
							FltStateMgr.State = FlightState.EnRouteVFRFlightFollow;
							return;
						}
						FltStateMgr.State = FlightState.DepartureVFRFlightFollowing;
						return;
					}
				}
				// This checks for an exact Center type, while the flight-following check above
				// uses IsEquivalentType.
				if (nextCtlr != null && new ATCCtlrType[]
				{
					ATCCtlrType.Center
				}.Contains(nextCtlr._Type))
				{
					FltStateMgr.State = FlightState.EnRouteIFR;
					return;
				}
				else
				{
					FltStateMgr.State = FlightState.DepartureIFR;
					return;
				}
			}
			// This is reached only when the VFR branch did not apply, for example with no plan, a
			// missing airport, a non-VFR plan or a state that is already VFR.
			if (ATCFltPlan == null || ATCFltPlan.Type == FltPlanType.VFR || new FlightState[]
			{
				FlightState.TakeoffVFR,
				FlightState.DepartureVFR,
				FlightState.EnRouteVFR
			}.Contains(FltStateMgr.State) || ATCFltPlan.DepartureAirport == null || ATCFltPlan.DestinationAirport == null)
			{
				logger.Info("ATC center type = " + Enum.GetName(typeof(ATCCtlrType), ATC._Type));
				logger.Info("Destination airport ICAO = " + ATCMgr.AssignedController?.Airport?.IcaoCode);
				// Talking to a tower at the assigned controller's airport, or at the plan's
				// departure airport, turns the request into a switch to flight following and
				// clears AssignedController.
				if (ATC != null && ATC.IsEquivalentType(ATCCtlrType.Tower, false) && ATCMgr.AssignedController != null && (ATCMgr.AssignedController.Airport.IcaoCode == ATC.Airport.IcaoCode || (ATC.Airport != null && ATC.Airport.IcaoCode == ATCFltPlan?.DepartureAirportICAO)))
				{
					speechExchange.InitialPhrase = speechExchange.InitialPhrase + arg + " switching to VFR flight following, request clearance to a practice area.";
					// "{code}" is placed in the response text as written.
					speechExchange.ResponsePhrase = "Squawk {code}. Use flight following frequency for VFR flight " + SpeechGenerator.SpokenRandomSalutation(true);
					speechExchange.DisplayPhrase = speechExchange.DisplayPhrase + arg + " switching to VFR flight following, request clearance to a practice area.";
					speechExchange.DisplayResponsePhrase = "Squawk {code}. Use flight following frequency for VFR flight " + SpeechGenerator.SpokenRandomSalutation(true);
					ATCMgr.AssignedController = null;
				}
				// EnRouteVFR is set whether or not the tower phrases were added.
				FltStateMgr.State = FlightState.EnRouteVFR;
			}
		}

		/// <summary>
		/// Does nothing while the controller is a tower.
		/// </summary>
		private void RequestDestInfo(ref SpeechExchange speechExchange)
		{
			logger.Info("Request flight destination info");
			FltStateMgr.LongHandledTriggers.Add("RequestDestInfo");
			if (!ControllerIsTower())
			{
				bool varAssignedNewController = false;
				// The destination comes from the ATC plan first, then from the GPS plan. With
				// neither, the method returns with the state unchanged.
				if (new FlightState[]
				{
					FlightState.VFRFlightFollowArrival,
					FlightState.EnRouteVFRFlightFollow,
					FlightState.DepartureVFRFlightFollowing
				}.Contains(FltStateMgr.State))
				{
					Airport arptInfoActed = null;
					if (ATCFltPlan != null && ATCFltPlan.DestinationAirport != null)
					{
						arptInfoActed = ATCFltPlan.DestinationAirport;
						varAssignedNewController = ATCMgr.AssignTowerController(ATCFltPlan.DestinationAirport);
					}
					else
					{
						if (GPSFltPlan != null && GPSFltPlan.DestinationAirport != null)
						{
							arptInfoActed = GPSFltPlan.DestinationAirport;
							varAssignedNewController = ATCMgr.AssignTowerController(GPSFltPlan.DestinationAirport);
						}
					}
					if (arptInfoActed == null)
					{
						return;
					}
					// Flight following is turned off before the position report is built.
					userAcft.VFRFlightFollowingActivated = false;
					// The distance is rounded to whole miles, for example 12.6 becomes 13. It is
					// spoken digit by digit but displayed through ToString.
					speechExchange.InitialPhrase = speechExchange.InitialPhrase + ". My position is " + SpeechGenerator.GenerateNumberPhonetic((int)Math.Round((double)userAcft.Position.DistanceTo(arptInfoActed.Position), 0)) + " miles " + userAcft.GetCompassBearingFromGeoPoint(arptInfoActed.Position) + " of " + arptInfoActed.SpokenName + " and I have descended to ";
					speechExchange.DisplayPhrase = string.Concat(new string[]
					{
						speechExchange.DisplayPhrase,
						". My position is ",
						Math.Round((double)userAcft.Position.DistanceTo(arptInfoActed.Position), 0).ToString(),
						" miles ",
						userAcft.GetCompassBearingFromGeoPoint(arptInfoActed.Position),
						" of ",
						arptInfoActed.SpokenName,
						" and I have descended to "
					});
					// A transponder code other than 1200 is reported through SendXpdrCode.
					if (P2ASIM.radioStack.XPDRCode != 1200)
					{
						SendXpdrCode(ref speechExchange, true, false);
					}
					// A newly assigned tower gets a handoff. Otherwise airport information and
					// frequencies are appended, but only in states whose name does not start with
					// EnRoute.
					if (varAssignedNewController)
					{
						SwitchToNewController(ATCMgr.AssignedController, ref speechExchange, false, true);
					}
					else
					{
						if (!Enum.GetName(typeof(FlightState), FltStateMgr.State).StartsWith("EnRoute", StringComparison.OrdinalIgnoreCase))
						{
							SpeechHelper.AppendResponsePhrase(ref speechExchange, arptInfoActed);
							SpeechHelper.AppendNextCtlrFreq(ref speechExchange, false);
							SpeechHelper.AppendDisplayResponseWithArptInfo(ref speechExchange, arptInfoActed);
							SpeechHelper.AppendNextARTCCFreqDisplayPhrase(ref speechExchange);
						}
					}
				}
				// VFRArrival is set for a missing or VFR plan even when the flight-following block
				// did not run.
				if (ATCFltPlan == null || ATCFltPlan.Type == FltPlanType.VFR)
				{
					FltStateMgr.State = FlightState.VFRArrival;
				}
			}
		}
	}
}
