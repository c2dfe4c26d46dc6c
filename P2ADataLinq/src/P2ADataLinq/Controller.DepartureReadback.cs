/*
 * Two speech-driven readback handlers for the controller. The IFR handler compares the runway and
 * heading the pilot read back against the stored departure runway and heading. It keeps the items
 * still wrong in _readbackErrors and either repeats the corrections or confirms and sets the
 * flight state to TakeoffIFR. The VFR handler may hand an aircraft on the ground to another
 * controller and stop there. Otherwise it builds or refreshes a VFR ATC flight plan, sets the
 * runway, altitude and squawk, and marks the plan delivered. Both handlers build their reply by
 * appending to or replacing the phrases of the SpeechExchange passed by ref.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualBasic.CompilerServices;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using ATCCtlrType = P2ADataLinq.P2AEnums.ATCCtlrType;
using FlightState = P2ADataLinq.P2AEnums.FlightState;
using FltPlanType = P2ADataLinq.P2AEnums.FltPlanType;
using FltPlanState = P2ADataLinq.P2AEnums.FltPlanState;

namespace P2ADataLinq
{
	public partial class Controller : NotifyPropertyChangedBase
	{
		/// <summary>
		/// A null MatchedPhrase skips the comparison, and the corrections stored by the previous
		/// call are spoken again.
		/// </summary>
		internal void DepartureIFRReadback(SpeechInteraction MatchedPhrase, ref SpeechExchange RTCExchange)
		{
			classLogger.Info("Departure IFR Readback");
			if (MatchedPhrase != null)
			{
				// With no departure runway there is nothing to compare, so the exchange is
				// returned unchanged.
				if (_departureRunway == null)
				{
					return;
				}
				// This runs for every non-null phrase, before it is known whether the readback is
				// correct.
				DataMgr.FltStateMgr.LongHandledTriggers.Remove("TowerFollowingRunway");
				// The new dictionary replaces _readbackErrors at the end. An item stays only if it
				// was misread now, or was omitted now after being wrong before.
				Dictionary<string, string> corrections = new Dictionary<string, string>();
				PhraseSubject runwaySubject = MatchedPhrase.GetSubject("Runway");
				if (runwaySubject != null && !string.IsNullOrEmpty(runwaySubject.Value))
				{
					// The spoken runway is turned into a runway name and compared with the
					// upper-cased stored name. A null result becomes empty, so it counts as a
					// mismatch.
					string readbackRunwayName = SpeechGenerator.SpokenRunwayToRunwayName(runwaySubject.Value, true);
					if (readbackRunwayName == null)
					{
						readbackRunwayName = "";
					}
					string runwayName = _departureRunway.Name.ToUpper();
					if (runwayName == null)
					{
						runwayName = "";
					}
					if (readbackRunwayName != runwayName)
					{
						corrections.Add("Runway", "Departure " + _departureRunway.SpokenName);
						UpdateReadback("Runway", _departureRunway.SpokenName);
					}
				}
				else if (_readbackErrors.ContainsKey("Runway"))
				{
					corrections.Add("Runway", "Departure " + _departureRunway.SpokenName);
					UpdateReadback("Runway", _departureRunway.SpokenName);
				}
				// A heading of zero means no heading was assigned, so the heading is not checked.
				if (_departureHeading != 0)
				{
					// NextHeading takes priority, and Heading is the fallback.
					PhraseSubject headingSubject = MatchedPhrase.GetSubject("NextHeading");
					if (headingSubject == null)
					{
						headingSubject = MatchedPhrase.GetSubject("Heading");
					}
					if (headingSubject != null && !string.IsNullOrEmpty(headingSubject.Value))
					{
						if (SpeechGenerator.SpokenHeadingToInteger(headingSubject.Value) != _departureHeading)
						{
							// The turn direction is only spoken when the assigned heading is more
							// than 5 degrees from the runway heading. For example, runway 270 and
							// heading 300 differ by 30, so the direction from GetTurnDirection is
							// included. Heading 273 differs by 3, so it is left out.
							if (Math.Abs(_departureHeading - _departureRunway.RwyHeading) > 5)
							{
								string turnDirection = Helper.GetTurnDirection(_departureRunway.RwyHeading, _departureHeading);
								corrections.Add("Heading", "fly heading " + turnDirection + " " + SpeechGenerator.GenerateHeadingPhonetic(_departureHeading) + ".");
							}
							else
							{
								corrections.Add("Heading", "fly heading" + SpeechGenerator.GenerateHeadingPhonetic(_departureHeading) + ".");
							}
							UpdateReadback("Heading", _departureHeading.ToString());
						}
					}
					else if (_readbackErrors.ContainsKey("Heading"))
					{
						if (Math.Abs(_departureHeading - _departureRunway.RwyHeading) > 5)
						{
							string turnDirection2 = Helper.GetTurnDirection(_departureRunway.RwyHeading, _departureHeading);
							corrections.Add("Heading", "fly heading " + turnDirection2 + " " + SpeechGenerator.GenerateHeadingPhonetic(_departureHeading) + ".");
						}
						else
						{
							corrections.Add("Heading", "fly heading" + SpeechGenerator.GenerateHeadingPhonetic(_departureHeading) + ".");
						}
						UpdateReadback("Heading", _departureHeading.ToString());
					}
				}
				_readbackErrors = corrections;
			}
			// The response phrases are replaced while the initial and display phrases are appended
			// to. Corrections follow insertion order, so the runway comes before the heading.
			if (_readbackErrors.Count > 0)
			{
				RTCExchange.InitialPhrase += "Rodger, ";
				RTCExchange.ResponsePhrase = "Readback Incorrect.";
				RTCExchange.DisplayPhrase += "Rodger, ";
				RTCExchange.DisplayResponsePhrase = "Readback Incorrect.";
				foreach (KeyValuePair<string, string> current in _readbackErrors)
				{
					RTCExchange.InitialPhrase += " " + current.Value;
					RTCExchange.ResponsePhrase += " " + current.Value;
					RTCExchange.DisplayPhrase += " " + current.Value;
					RTCExchange.DisplayResponsePhrase += " " + current.Value;
				}
			}
			else
			{
				// A correct readback clears the stored readbacks before the handoff text is built.
				ClearReadbacks();
				string spokenCallsign = SpeechGenerator.SpokenRandomSalutation(false);
				// A tower hands off to a departure controller if the departure airport has one.
				// Otherwise Center is assigned, its readbacks are added to the exchange, and the
				// pilot is told to contact Center.
				if (ControllerIsTower())
				{
					if (DataMgr.ATCFltPlan.DepartureAirport.DepartureControllers.Count > 0)
					{
						RTCExchange.InitialPhrase = RTCExchange.InitialPhrase + "readback correct, contact Departure Controller, " + spokenCallsign + ".";
						RTCExchange.DisplayPhrase = RTCExchange.DisplayPhrase + "readback correct, contact Departure Controller, " + spokenCallsign + ".";
					}
					else
					{
						ATCMgr.AssignController(ATCCtlrType.Center, Airport);
						RTCExchange.InitialPhrase += "readback correct, no Departure Controllers are active.";
						RTCExchange.DisplayPhrase += "readback correct, no Departure Controllers are active.";
						UpdateRTCReadbacks(ATCMgr.AssignedController, ref RTCExchange, false, true);
						RTCExchange.InitialPhrase = RTCExchange.InitialPhrase + " You may contact Center, " + spokenCallsign + ".";
						RTCExchange.DisplayPhrase = RTCExchange.DisplayPhrase + " You may contact Center, " + spokenCallsign + ".";
					}
				}
				else if (new ATCCtlrType[]
				{
					ATCCtlrType.Center,
					ATCCtlrType.RadarControl,
					ATCCtlrType.RadarDirector,
					ATCCtlrType.Departure,
					ATCCtlrType.App_Dep,
					ATCCtlrType.Approach
				}.Contains(ATC._Type))
				{
					// Radar-type controllers only confirm. Any other type adds nothing to the
					// initial phrase but still gets the correct response and the state change
					// below.
					RTCExchange.InitialPhrase += "readback correct.";
					RTCExchange.DisplayPhrase += "readback correct.";
				}
				RTCExchange.ResponsePhrase = "Readback Correct.";
				RTCExchange.DisplayResponsePhrase = "Readback Correct.";
				// Every correct readback reaches this point, whichever branch built the text
				// above.
				DataMgr.FltStateMgr.LongHandledTriggers.Add("TowerDidntFollowRunway");
				DataMgr.FltStateMgr.State = FlightState.TakeoffIFR;
			}
		}

		/// <summary>
		/// The flight plan is used after this point without null checks, so the steps that create
		/// or fill it must run first.
		/// </summary>
		private void DepartureVFRReadback(SpeechInteraction MatchedPhrase, ref SpeechExchange RTCExchange)
		{
			classLogger.Info("Departure VFR Readback");
			// If no controller is assigned yet, the current controller becomes the assigned one.
			if (ATCMgr.AssignedController == null)
			{
				ATCMgr.AssignedController = ATC;
			}
			Airport airport = ATC.Airport;
			// If the controller has no airport, the user aircraft's nearest airport is used.
			if (airport == null)
			{
				airport = DataMgr.userAcft.NearestAirport;
				ca81daeb0ccf5c9e2253aee0f4b3deb04 = airport;
			}
			if (DataMgr.userAcft.OnGround)
			{
				// A radar-type controller talking to an aircraft on the ground tries clearance
				// delivery, ground, tower, departure and center in that order. The first
				// successful assignment wins.
				if (new ATCCtlrType[]
				{
					ATCCtlrType.Center,
					ATCCtlrType.RadarControl,
					ATCCtlrType.RadarDirector,
					ATCCtlrType.Approach,
					ATCCtlrType.Departure
				}.Contains(ATC._Type))
				{
					ATCController atc = null;
					if (ATCMgr.AssignClearanceDeliveryController(Airport))
					{
						atc = ATCMgr.AssignedController;
					}
					else if (ATCMgr.AssignGroundController(Airport))
					{
						atc = ATCMgr.AssignedController;
					}
					else if (ATCMgr.AssignTowerController(Airport))
					{
						atc = ATCMgr.AssignedController;
					}
					else if (ATCMgr.AssignDepartureController(Airport))
					{
						atc = ATCMgr.AssignedController;
					}
					else if (ATCMgr.AssignCenterController(Airport))
					{
						atc = ATCMgr.AssignedController;
					}
					// A handoff is only spoken when the found controller's type differs from the
					// current one. Otherwise, or when none was found, processing goes on to the
					// flight plan.
					if (atc != null && atc._Type != ATC._Type)
					{
						// The spoken phrase uses the spoken frequency, and the display phrase uses
						// FrequencyStr.
						RTCExchange.InitialPhrase = RTCExchange.InitialPhrase + " " + StringExtensions.Replace(
							StringExtensions.Replace(Resources.atcAssignATC, "{controller}", ATCMgr.SpokenAssignedController, StringComparison.CurrentCultureIgnoreCase),
							"{frequency}", ATCMgr.SpokenAssignedFreq, StringComparison.CurrentCultureIgnoreCase) + Resources.clrForIFRClearance + ".";
						RTCExchange.DisplayPhrase = RTCExchange.DisplayPhrase + " " + StringExtensions.Replace(
							StringExtensions.Replace(Resources.atcAssignATC, "{controller}", ATCMgr.SpokenAssignedController, StringComparison.CurrentCultureIgnoreCase),
							"{frequency}", ATCMgr.AssignedController.FrequencyStr, StringComparison.CurrentCultureIgnoreCase) + Resources.clrForIFRClearance + ".";
						UpdateReadback("ContactController", ATCMgr.AssignedFreq.ToString());
						RTCExchange.ResponsePhrase = "Clearance." + " " + StringExtensions.Replace(
							StringExtensions.Replace(Resources.atcAssignATCReadback, "{controllertype}", ATCMgr.AssignedController.SpokenTypeName, StringComparison.CurrentCultureIgnoreCase),
							"{frequency}", ATCMgr.SpokenAssignedFreq, StringComparison.CurrentCultureIgnoreCase) + ".";
						RTCExchange.DisplayResponsePhrase = "Clearance." + " " + StringExtensions.Replace(
							StringExtensions.Replace(Resources.atcAssignATCReadback, "{controllertype}", ATCMgr.AssignedController.SpokenTypeName, StringComparison.CurrentCultureIgnoreCase),
							"{frequency}", ATCMgr.AssignedController.FrequencyStr, StringComparison.CurrentCultureIgnoreCase) + ".";
						return;
					}
				}
			}
			// Departure is read first and Destination is the fallback. Both supply the spoken
			// destination airport.
			PhraseSubject subject = MatchedPhrase.GetSubject("Departure");
			if (subject == null)
			{
				subject = MatchedPhrase.GetSubject("Destination");
			}
			// This return ensures that, whenever the ATC plan is missing, the subject below holds
			// a non-empty value.
			if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.DestinationAirport == null)
			{
				if (subject == null || string.IsNullOrEmpty(subject.Value))
				{
					RTCExchange.InitialPhrase += " " + "Destination airport missing";
					RTCExchange.DisplayPhrase += " " + "Destination airport missing";
					return;
				}
			}
			// The plan is rebuilt when none exists, or when its destination ICAO differs from the
			// GPS destination, with null codes compared as empty. If an ATC plan exists, the outer
			// test has already guaranteed a GPS destination.
			if (DataMgr.userAcft != null && ((DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DestinationAirport != null) || DataMgr.ATCFltPlan == null))
			{
				if (DataMgr.ATCFltPlan == null || (DataMgr.ATCFltPlan.DestinationAirportICAO ?? "") != (DataMgr.GPSFltPlan.DestinationAirport.IcaoCode ?? ""))
				{
					DataMgr.CreateNewATCFltPlan();
					DataMgr.ATCFltPlan.Type = FltPlanType.VFR;
					DataMgr.ATCFltPlan.DepartureAirport = airport;
					if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DestinationAirport != null)
					{
						DataMgr.ATCFltPlan.DestinationAirport = DataMgr.GPSFltPlan.DestinationAirport;
					}
					else
					{
						// If the spoken ICAO matches no airport, the destination stays unset.
						Airport destinationAirport = DataMgr.GetAirport(SpeechGenerator.SpokenICAOToLetters(subject.Value));
						if (destinationAirport != null)
						{
							DataMgr.ATCFltPlan.DestinationAirport = destinationAirport;
						}
					}
				}
				DataMgr.ATCFltPlan.Type = FltPlanType.VFR;
				if (DataMgr.ATCFltPlan.CruiseAltitude == 0)
				{
					// The altitude floor is the highest terrain between the aircraft and the
					// destination plus MinEnrouteAGLFt. That floor and the bearing to the
					// destination are passed to CalculateBearingBasedAltitude.
					DataMgr.ATCFltPlan.CruiseAltitude = Helper.CalculateBearingBasedAltitude(Geo.GetMaxElevation(DataMgr.userAcft.Position, DataMgr.ATCFltPlan.DestinationAirport.Position, 3f, 1000) + AppSettings.MinEnrouteAGLFt, (int)DataMgr.userAcft.GetBearingToGeoPoint(DataMgr.ATCFltPlan.DestinationAirport.Position), true, true);
				}
			}
			if (ATCMgr.AssignedRunway == null)
			{
				// The airport is set up for departure only when no runway is assigned. Its VFR
				// departure runway is then assigned in every case.
				airport.SetUpForDeparture(DataMgr.ATCFltPlan, true, "", false);
			}
			ATCMgr.AssignedRunway = airport.VFRDepartureRunway;
			subject = MatchedPhrase.GetSubject("Altitude");
			if (subject != null && !string.IsNullOrEmpty(subject.Value))
			{
				// A spoken altitude overrides any computed one.
				DataMgr.ATCFltPlan.CruiseAltitude = SpeechGenerator.SpokenAltitudeToInteger(subject.Value);
			}
			else if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.CruiseAltitude == 0)
			{
				// This needs both airports and at least two route points. The course from the
				// first to the last point uses the destination's magnetic variation.
				if (DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DestinationAirport != null && DataMgr.ATCFltPlan.DisplayRoute.Count > 1)
				{
					DataMgr.ATCFltPlan.CruiseAltitude = Helper.CalculateBearingBasedAltitude(DataMgr.ATCFltPlan.MinimumSafeAltitude + 1000, Geo.GetMagneticCourseDegrees(DataMgr.ATCFltPlan.DisplayRoute.First<Wpt>().Position, DataMgr.ATCFltPlan.DisplayRoute.Last<Wpt>().Position, (double)DataMgr.ATCFltPlan.DestinationAirport.MagVariation), true, true);
				}
			}
			else if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.CruiseAltitude % 1000 == 0)
			{
				// A whole-thousand altitude such as 4000 becomes 4500. This applies only when no
				// altitude was spoken and the stored one is non-zero.
				DataMgr.ATCFltPlan.CruiseAltitude += 500;
			}
			ATCMgr.AssignedAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
			if (!DataMgr.userAcft.OnGround)
			{
				Wpt nearestActiveWpt = DataMgr.ATCFltPlan.GetNearestActiveWpt(DataMgr.userAcft.Position);
			}
			// A new squawk is assigned when none is set or the VFR code is still in use.
			if (string.IsNullOrEmpty(ATCMgr.AssignedSquawkCode) || ATCMgr.AssignedSquawkCode == ATCMgr.VFRSquawkCode)
			{
				ATCMgr.SetAssignedSquawkCode(true);
			}
			// The flag is added at most once while the transponder differs from the assigned code.
			if (DataMgr.userAcft.SquawkCode != ATCMgr.AssignedSquawkCode && !DataMgr.FltStateMgr.ConditionFlags.Contains("MisTunedTransponder"))
			{
				DataMgr.FltStateMgr.ConditionFlags.Add("MisTunedTransponder");
			}
			SpeechHelper.AddContactToResponse(ref RTCExchange, DataMgr.ATCFltPlan.DepartureAirport);
			// The flight state, flight following and plan state are all set only after the squawk
			// and runway are in place.
			DataMgr.FltStateMgr.State = FlightState.FlightPlanDelivered;
			DataMgr.userAcft.VFRFlightFollowingActivated = true;
			DataMgr.ATCFltPlan.State = FltPlanState.Delivered;
			if (AppSettings.ExportClearedFltPln)
			{
				ExportClearedFlightPlan();
			}
			// The notification is raised with a null sender.
			Data_NotifyPropertyChanged(null, "ClearedToProceed");
		}
	}
}
