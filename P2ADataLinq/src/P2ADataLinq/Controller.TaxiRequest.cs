/*
 * Handles a pilot's spoken taxi request by working out where the aircraft should go and writing
 * the controller's spoken and on-screen instruction and readback into the speech exchange. It
 * first settles the active airport and whether the request is for a runway. It may then hand the
 * pilot to a ground or tower controller and stop there. Otherwise it turns the request into a
 * destination word, finds a matching gate, ramp, fuel point or runway, and asks the airport for a
 * taxi route. The route's hold-short points are pruned, and the route is turned into phrases.
 * Shared state read and written along the way includes ATCMgr's assigned runway and controller,
 * DataMgr's selected gate, the flight state, the aircraft's TaxiRoute and FullReadback.
 */
using BeatlesBlog.SimConnect;
using GMap.NET.MapProviders;
using HtmlAgilityPack;
using Newtonsoft.Json;
using NLog;
using NLog.Targets;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using P2ADataLinq.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Effects;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Timers.Timer;

namespace P2ADataLinq
{
	public partial class Controller : NotifyPropertyChangedBase
	{
		/// <summary>
		/// Builds its reply by appending to the InitialPhrase, ResponsePhrase, DisplayPhrase and
		/// DisplayResponsePhrase fields of exchange, which is passed by ref so SetATCController can
		/// also update it. Each early return leaves in place whatever has been appended up to that
		/// point.
		/// </summary>
		private void HandleTaxiRequest(SpeechInteraction interaction, ref SpeechExchange exchange)
		{
			logger.Info("Looks like we're asking for taxi...");
			// The request is marked as handled before any work is done; both catch blocks remove
			// the mark again, so a request that throws does not stay recorded as handled.
			Data.DataMgr.FltStateMgr.HandledTriggers.Add("RequestTaxi");
			exchange.Type = SpeechExchangeType.TaxiRequest;
			try
			{
				// locationType and gateItem end up on the new TaxiRoute as ToLocationType and
				// ToLocationObj, so each switch case below sets them together with the route.
				string locationType = "Unknown";
				object gateItem = null;
				// Holds the pilot-named runway in runway-name form; when it is non-empty and no
				// destination subject was found, the request is treated as a departure.
				string runway = "";

				// The runway name comes from the interaction's runway reading first, and only when
				// that is empty from the TaxiToRunway subject.
				string navCode = interaction.GetRunwayName();
				if (string.IsNullOrEmpty(navCode))
				{
					navCode = interaction.GetSubjectValue("TaxiToRunway");
				}

				// The tuned controller's airport takes precedence over the aircraft's nearest
				// airport; activeAirport is a shared field that the rest of the method reads.
				if (ATC.Airport != null)
				{
					activeAirport = ATC.Airport;
				}
				else
				{
					activeAirport = Data.DataMgr.userAcft.NearestAirport;
				}

				// Without an airport no route can be built, so the method logs and returns without
				// adding anything to the exchange.
				if (activeAirport == null)
				{
					logger.Error("No airport selected");
					return;
				}

				// The destination subject is taken from TaxiToGate first, then from
				// InitialRequest, then from Goodbye; only the InitialRequest fallback forces
				// gateCeleb to "New".
				PhraseSubject seg = interaction.GetSubject("TaxiToGate");
				string gateCeleb = interaction.GetSubjectValue("CelebrateGate");
				if (seg == null)
				{
					seg = interaction.GetSubject("InitialRequest");
					gateCeleb = "New";
				}
				if (seg == null)
				{
					seg = interaction.GetSubject("Goodbye");
				}

				// An empty CelebrateGate value counts as "New", so any other value such as
				// "Unassigned" marks the request as a runway request on the next line.
				if (string.IsNullOrEmpty(gateCeleb))
				{
					gateCeleb = "New";
				}

				// A request counts as runway-bound when no subject was found, when gateCeleb is
				// not "New", or when the subject mentions Depart or Runway. For example, seg.Value
				// "Gate 12" with gateCeleb "New" gives false and the runway logic below is
				// skipped.
				bool runwayRequest = seg == null || gateCeleb != "New" || seg.Value.ContainsText("Depart", StringComparison.OrdinalIgnoreCase) || seg.Value.ContainsText("Runway", StringComparison.OrdinalIgnoreCase);
				if (runwayRequest)
				{
					if (!string.IsNullOrEmpty(navCode))
					{
						// The spoken runway is converted to its runway name. It replaces the
						// assigned runway only when pilot selection is forced and the airport
						// actually has a runway by that name.
						runway = SpeechGenerator.SpokenRunwayToRunwayName(navCode, true);
						if (ATCMgr.ForcePilotRunwaySelect)
						{
							Runway rwy = activeAirport.GetRunway(runway);
							if (rwy != null)
							{
								ATCMgr.AssignedRunway = rwy;
							}
						}
					}
					else if (AppSettings.ForcePilotRunwaySelection || AppSettings.ForceDepRwy || AppSettings.ForceArrRwy)
					{
						// Reached when the pilot named no runway but a forced-runway setting is
						// on. On the ground and outside the arrival states (ClearOfActive,
						// LandingRoll, TaxiIn), the nearest airport is set up again for departure
						// with the ATC flight plan.
						if (Data.DataMgr.userAcft.OnGround && !new FlightState[] { FlightState.ClearOfActive, FlightState.LandingRoll, FlightState.TaxiIn }.Contains(Data.DataMgr.FltStateMgr.State))
						{
							logger.Info("User is asking for taxi back, but has landed at uncontrolled airport.  Reassigning departure.");
							bool success = Data.DataMgr.userAcft.NearestAirport.SetUpForDeparture(Data.DataMgr.ATCFltPlan, false, "", false);
						}
					}

					// An assigned runway that is missing or belongs to a different airport is
					// replaced. The order is: the assigned departure runway if it is at this
					// airport, then the VFR departure runway when there is no plan or a VFR plan,
					// otherwise the IFR departure runway.
					if (ATCMgr.AssignedRunway == null || activeAirport.IcaoCode != ATCMgr.AssignedRunway._Airport.IcaoCode)
					{
						if (ATCMgr.AssignedDepartureRunway != null && activeAirport.IcaoCode == ATCMgr.AssignedDepartureRunway._Airport.IcaoCode)
						{
							ATCMgr.AssignedRunway = ATCMgr.AssignedDepartureRunway;
						}
						else if (Data.DataMgr.ATCFltPlan == null || Data.DataMgr.ATCFltPlan.Type == FltPlanType.VFR)
						{
							ATCMgr.AssignedRunway = activeAirport.VFRDepartureRunway;
						}
						else
						{
							ATCMgr.AssignedRunway = activeAirport.IFRDepartureRunway;
						}
					}
				}

				//If we're at an UNICOM or MULTICOM frequency, do NOTHING but assign a runway
				if (new[] { ATCCtlrType.UNICOM, ATCCtlrType.MULTICOM }.Contains(ATC._Type))
				{
					// On UNICOM or MULTICOM no route is built. The reply only names the assigned
					// runway, and only when the pilot did not name one, and then the method
					// returns.
					if (string.IsNullOrEmpty(navCode) && ATCMgr.AssignedRunway != null)
					{
						exchange.InitialPhrase += " to runway " + ATCMgr.AssignedRunway.SpokenName;
						exchange.DisplayPhrase += " to runway " + ATCMgr.AssignedRunway.RwyName;
					}
					return;
				}

				// A pilot not talking to ground is first handed to the nearest airport's ground
				// controller. The reply ends with the handoff phrase and carries no route.
				if (!ATC.IsGround)
				{
					//Get the ground ATC if we're not set to it already.
					if (Data.DataMgr.userAcft.NearestAirport.GroundControllers.Count > 0)
					{
						if (ATCMgr.AssignGroundController(Data.DataMgr.userAcft.NearestAirport))
						{
							this.SetATCController(ATCMgr.AssignedController, ref exchange, false, true);
							exchange.InitialPhrase += ", and I'll switch you to";
							exchange.ResponsePhrase += "";
							exchange.DisplayPhrase += ", and I'll switch you to";
							exchange.DisplayResponsePhrase += "";
							return;
						}
					}
				}
				// If that did not happen, the aircraft is handed off again unless an Info or FSS
				// controller is set to act as tower. This time activeAirport's ground controller
				// is used, skipped when the assignment returns the controller already tuned. If
				// that airport has no ground controller, the tower is tried instead.
				if (!ATC.IsGround)
				{
					if (!ATCMgr.InfoActsAsTower || !ATC.IsInfo)
					{
						if (!ATC.IsFSS || !ATCMgr.FSSActsAsTower)
						{
							logger.Info("We're trying to assign someone switch back to ground at a towered airport...");
							if (activeAirport != null && activeAirport.GroundControllers.Count > 0)
							{
								if (ATCMgr.AssignGroundController(activeAirport) && ATCMgr.AssignedController != null && !ReferenceEquals(ATC, ATCMgr.AssignedController))
								{
									this.SetATCController(ATCMgr.AssignedController, ref exchange, false, true);
									exchange.InitialPhrase += ", and I'll switch you to";
									exchange.ResponsePhrase += "";
									exchange.DisplayPhrase += ", and I'll switch you to";
									exchange.DisplayResponsePhrase += "";
									return;
								}
							}
							else if (!ATC.IsTower && activeAirport != null)
							{
								if (activeAirport.TowerControllers.Count > 0)
								{
									if (ATCMgr.AssignTowerController(activeAirport))
									{
										this.SetATCController(ATCMgr.AssignedController, ref exchange, false, true);
										exchange.InitialPhrase += ", and I'll switch you to";
										exchange.ResponsePhrase += "";
										exchange.DisplayPhrase += ", and I'll switch you to";
										exchange.DisplayResponsePhrase += "";
										return;
									}
								}
							}
						}
					}
				}

				// Only ground and tower controllers build a route; any other controller reaching
				// here falls through with no taxi instruction added.
				if (ATC.IsGround || ATC.IsTower)
				{
					// Pending queued ATC calls and responses are dropped before the new taxi
					// instruction is composed.
					queuedAtcCalls.Clear();
					queuedAtcResponses.Clear();

					// A default acknowledgement is supplied only when no earlier step has already
					// written a response.
					if (string.IsNullOrEmpty(exchange.ResponsePhrase))
					{
						exchange.ResponsePhrase = "Understood";
						exchange.DisplayResponsePhrase = "Understood";
					}
					List<TaxiPath> taxiMap = null;
					string taxiDestination = "";
					string runwayDesig = "";
					if (ATCMgr.AssignedRunway != null)
					{
						// An aircraft already on its assigned runway while not tuned to tower is
						// sent to tower for a full stop landing. This happens only when the tower
						// assignment succeeds and the flight plan's destination is the nearest
						// airport; otherwise processing continues normally.
						if (Data.DataMgr.userAcft.OnRunway(ATCMgr.AssignedRunway))
						{
							if (!ControllerIsTower())
							{
								logger.Info("On a towered runway, but not tuned to tower: " + ATCMgr.AssignedRunway.Name);
								if (ATCMgr.AssignTowerController(activeAirport))
								{
									if (Data.DataMgr.ATCFltPlan != null)
									{
										if (Data.DataMgr.ATCFltPlan.DestinationAirportICAO == Data.DataMgr.userAcft.NearestAirport.IcaoCode)
										{
											exchange.InitialPhrase += " on departure runway, so please contact " + ATCMgr.SpokenAssignedController + " on " + ATCMgr.SpokenAssignedFreq + " and make a full stop landing.";
											exchange.ResponsePhrase += ATCMgr.AssignedController.SpokenTypeName + " on " + ATCMgr.SpokenAssignedFreq + ".";
											exchange.DisplayPhrase += " on departure runway, so please contact " + ATCMgr.SpokenAssignedController + " on " + ATCMgr.SpokenAssignedFreq + " and make a full stop landing.";
											exchange.DisplayResponsePhrase += ATCMgr.AssignedController.SpokenTypeName + " on " + ATCMgr.AssignedController.FrequencyStr + ".";

											// The frequency change is fed back through
											// IntegrateSpeechExchange under "AutoFreqChange" so
											// the same exchange pipeline handles the switch.
											this.FullReadback += "and contact " + ATCMgr.SpokenAssignedFreq + "";
											this.IntegrateSpeechExchange("AutoFreqChange", ATCMgr.AssignedFreq.ToString());
											return;
										}
									}
								}
							}
						}
					}

					// From here on the tuned controller is the one issuing the instruction, so it
					// becomes the assigned controller.
					ATCMgr.AssignedController = this.ATC;
					// The first taxi command of the session is answered at once; every later one
					// first goes through Helper.Wait(1, 3).
					if (!hasIssuedFirstTaxiCommand)
					{
						hasIssuedFirstTaxiCommand = true;
					}
					else
					{
						Helper.Wait(1, 3);
					}

					// includeHS is true when the aircraft sits on its nearest runway. Each route
					// search first passes this value, and a failed search without it is retried
					// with true.
					bool includeHS = Data.DataMgr.userAcft.OnRunway(Data.DataMgr.userAcft.NearestRunway(activeAirport));

					// When no subject was found, one is made up: a ctResponse or Gate subject
					// gives the placeholder value "usedTaxiRequest", and a RunwayNumber subject
					// gives "Parking".
					if (seg == null)
					{
						if (interaction.GetSubject("ctResponse") != null || interaction.GetSubject("Gate") != null)
						{
							seg = new PhraseSubject { Name = "TaxiToGate", Value = "usedTaxiRequest" };
						}
						else if (interaction.GetSubject("RunwayNumber") != null)
						{
							seg = new PhraseSubject { Name = "TaxiToGate", Value = "Parking" };
						}
					}

					// The gate choice starts from the globally selected gate and is only replaced
					// by the lookups below.
					Gate gateToUse = Data.DataMgr.SelectedGate;

					// Gate lookup is skipped for "Unassigned" requests and for a subject whose
					// value is exactly "Runway".
					if (gateCeleb != "Unassigned" && seg != null)
					{
						if (seg.Value != "Runway")
						{
							if (seg.Value.Contains("Gate"))
							{
								// The offset of 5 skips the word "Gate" and one separator. For
								// example, "Gate B12" gives nameStart 5 and the name "B12", while
								// a bare "Gate" (length 4) gives an empty name.
								int nameStart = seg.Value.IndexOf("Gate") + 5;
								string subjValName = nameStart < seg.Value.Length ? SpeechGenerator.SpokenGateToGateName(seg.Value.Substring(nameStart).Trim()) : "";
								if (!string.IsNullOrWhiteSpace(subjValName))
								{
									gateToUse = Airport.FindGate(subjValName);
								}
								else if (gateToUse == null || (Data.DataMgr.userAcft.acftProfile.IsAirline && !gateToUse.AirlineCodes.Contains(Data.DataMgr.userAcft.acftProfile.airline.Code)))
								{
									gateToUse = Airport.GetAirlineGate(Data.DataMgr.userAcft.acftProfile.airline.Code);
								}
							}
							else if (!string.IsNullOrEmpty(seg.Value))
							{
								// A value such as "Stand:12" is converted from speech, and then
								// only the text after the colon is kept as the name.
								string gateName = SpeechGenerator.SpokenGateToGateName(seg.Value);

								if (seg.Value.Contains(":"))
								{
									gateName = gateName.Substring(gateName.IndexOf(':') + 1).ToString();
								}

								// The name is searched among all gates, matched by
								// case-insensitive name or by spoken name. If nothing matches,
								// cargo, then GA, then military ramp parking is searched, and the
								// first hit wins.
								gateToUse = Airport._Gates.Where(pp => pp.Name.ToUpper() == gateName.ToUpper() || pp.SpokenGateName == gateName).FirstOrDefault();
								if (gateToUse == null)
								{
									gateToUse = Airport.FindCargoRampParking(gateName, false);
								}
								if (gateToUse == null)
								{
									gateToUse = Airport.FindGARampParking(gateName, false);
								}
								if (gateToUse == null)
								{
									gateToUse = Airport.FindMilitaryRampParking(gateName, false);
								}
							}
							else
							{
								// An empty subject value falls back to the CelebratePark,
								// TaxiToGate and InitialRequest subjects in that order, each used
								// only when its value contains "Gate".
								if (interaction.GetSubject("CelebratePark") != null && interaction.GetSubject("CelebratePark").Value.Contains("Gate"))
								{
									string gateValue = interaction.GetSubjectValue("CelebratePark");
									if (!string.IsNullOrWhiteSpace(gateValue) && gateValue.Contains("Gate"))
									{
										gateToUse = Airport.FindGate(gateValue);
									}
								}
								else if (interaction.GetSubject("TaxiToGate") != null && interaction.GetSubject("TaxiToGate").Value.Contains("Gate"))
								{
									string gateValue = interaction.GetSubjectValue("TaxiToGate");
									if (!string.IsNullOrWhiteSpace(gateValue) && gateValue.Contains("Gate"))
									{
										gateToUse = Airport.FindGate(gateValue);
									}
								}
								else if (interaction.GetSubject("InitialRequest") != null && interaction.GetSubject("InitialRequest").Value.Contains("Gate"))
								{
									// For InitialRequest the words Gate and Park are removed from
									// the value. The remaining text must equal a gate's Name
									// exactly, and "None" is ignored.
									string gateName = interaction.GetSubjectValue("InitialRequest").ReplaceText("Gate", "", StringComparison.OrdinalIgnoreCase).ReplaceText("Park", "", StringComparison.OrdinalIgnoreCase);
									if (!string.IsNullOrWhiteSpace(gateName) && gateName != "None")
									{
										if (gateToUse == null || gateToUse.Name != gateName)
										{
											gateToUse = Airport._Gates.Where(pp => pp.Name == gateName).FirstOrDefault();
										}
									}
								}
							}

							// When gateCeleb is "New" and seg.Value is exactly "Gate", the gate
							// name from ctResponse is looked up at activeAirport. A match also
							// becomes DataMgr.SelectedGate.
							if (seg != null && gateCeleb == "New")
							{
								if (seg.Value == "Gate")
								{
									string gateValue = interaction.GetSubjectValue("ctResponse");
									if (!string.IsNullOrEmpty(gateValue))
									{
										string gateName = SpeechGenerator.SpokenGateToGateName(gateValue);
										Gate namedGate = activeAirport.FindGate(gateName);
										if (namedGate != null)
										{
											gateToUse = namedGate;
											Data.DataMgr.SelectedGate = namedGate;
										}
									}
								}
							}
							// If every lookup failed, activeAirport's airline-gate lookup is
							// called with no airline code as a last resort.
							if (gateToUse == null)
							{
								gateToUse = activeAirport.GetAirlineGate(null);
							}
						}
					}

					// Without a destination, the request is inferred from flight state and flight
					// plan. TaxiOut, a pilot-named runway, or departing from the nearest airport
					// means "Departure". TaxiIn or arriving there means the selected gate's type
					// name, provided the gate belongs to activeAirport, and "Gate" otherwise. If
					// neither applies, runwayDesig stays empty.
					if (seg == null || string.IsNullOrEmpty(seg.Value))
					{
						logger.Info("No taxi destination given, working it out from the flight state.");
						if (Data.DataMgr.FltStateMgr.State == FlightState.TaxiOut || !string.IsNullOrEmpty(runway) || (Data.DataMgr.ATCFltPlan != null && Data.DataMgr.ATCFltPlan.DepartureAirportICAO == Data.DataMgr.userAcft.NearestAirport.IcaoCode))
						{
							runwayDesig = "Departure";
						}
						else if (Data.DataMgr.FltStateMgr.State == FlightState.TaxiIn || (Data.DataMgr.ATCFltPlan != null && (Data.DataMgr.ATCFltPlan.DestinationAirportICAO ?? "") == (Data.DataMgr.userAcft.NearestAirport.IcaoCode ?? "")))
						{
							if (Data.DataMgr.SelectedGate != null && activeAirport._Gates.Contains(Data.DataMgr.SelectedGate))
							{
								if (gateToUse == null)
								{
									gateToUse = Data.DataMgr.SelectedGate;
								}
								// Type.ToString() yields ParkingAreaType names such as
								// "Gate_Heavy" or "Ramp_GA_Small", which the switch below matches
								// directly.
								runwayDesig = gateToUse.Type.ToString();
							}
							else
							{
								runwayDesig = "Gate";
							}
						}
					}
					else if (gateCeleb != "Unassigned")
					{
						// Square brackets are stripped from the value, so "[Parking]" becomes
						// "Parking".
						seg.Value = seg.Value.Replace("[", "").Replace("]", "").Trim();
						// For airline call signs, "Parking" resolves to the selected gate, or else
						// the airline's gate. The subject is then rewritten to that gate's type
						// name. A value starting with "Gate" simply maps to "Gate".
						if (Data.DataMgr.userAcft.CallSignType == CallSignType.Airline)
						{
							if (seg.Value == "Parking")
							{
								logger.Info("Airline asking for parking, looking up an airline gate.");
								if (Data.DataMgr.SelectedGate == null)
								{
									gateToUse = activeAirport.GetAirlineGate(Data.DataMgr.userAcft.acftProfile.airline.Code);
								}
								else
								{
									gateToUse = Data.DataMgr.SelectedGate;
								}
								if (gateToUse != null)
								{
									seg = new PhraseSubject { Name = "TaxiToGate" };
									seg.Value = gateToUse.Type.ToString();
									runwayDesig = seg.Value;
								}
							}
							else if (seg.Value.StartsWith("Gate"))
							{
								logger.Info("Airline asking for a gate.");
								runwayDesig = "Gate";
							}
						}
						else if (Data.DataMgr.userAcft.CallSignType == CallSignType.Military && seg.Value == "Parking")
						{
							if (Data.DataMgr.SelectedGate != null && new[] { ParkingAreaType.Ramp_Mil_Cargo, ParkingAreaType.Ramp_Mil_Combat }.Contains(Data.DataMgr.SelectedGate.Type))
							{
								gateToUse = Data.DataMgr.SelectedGate;
							}
							runwayDesig = "MilitaryRamp";
						}
						else if (seg.Value == "Parking")
						{
							runwayDesig = "Parking";
						}
						else if (seg.Value.StartsWith("Gate"))
						{
							runwayDesig = "Gate";
						}
						else if (seg.Value.StartsWith("Park") || seg.Value.StartsWith("Stand"))
						{
							if (seg.Value.Contains(":"))
							{
								runwayDesig = seg.Value.Substring(0, seg.Value.IndexOf(":"));
								string parkingName = "Park" + SpeechGenerator.SpokenGateToGateName(seg.Value.Substring(seg.Value.IndexOf(":") + 1));
								if (!string.IsNullOrEmpty(parkingName))
								{
									Data.DataMgr.SelectedGate = activeAirport.FindGARampParking(parkingName, true);
								}
							}
							else
							{
								runwayDesig = "Gate";
							}
						}
						else if (seg.Value.StartsWith("Ramp"))
						{
							runwayDesig = "Ramp";
						}
						else if (seg.Value.Contains("Spot "))
						{
							runwayDesig = "Ramp";
						}

						// Values not matched above fall back to the text before a colon, or else
						// the whole value. The whole value is tried further only when it contains
						// none of the known place words and is not already the chosen gate's name.
						if (string.IsNullOrEmpty(runwayDesig))
						{
							if (seg.Value.Contains(":"))
							{
								runwayDesig = seg.Value.Substring(0, seg.Value.IndexOf(":"));
							}
							else
							{
								runwayDesig = seg.Value;
								if (!Helper.StringContainsOneOf(runwayDesig, new[] { "Fuel", "Gate", "Ramp", "Tiedown", "Runway" }.ToList()))
								{
									if (gateToUse == null || gateToUse.Name != runwayDesig)
									{
										logger.Info("Taxi destination isn't a known type, checking whether it names a runway or a gate.");
										// The value is first tried as a runway name; a match makes
										// this a departure, and it is assigned only when pilot or
										// departure runway selection is forced.
										string runwayName = SpeechGenerator.SpokenRunwayToRunwayName(runwayDesig, true);
										Runway namedRunway = activeAirport.GetRunway(runwayName);
										if (namedRunway != null)
										{
											locationType = "Runway";
											runwayDesig = "Departure";
											if (AppSettings.ForcePilotRunwaySelection || AppSettings.ForceDepRwy)
											{
												ATCMgr.AssignedRunway = namedRunway;
											}
										}
										else if (Data.DataMgr.FltStateMgr.State == FlightState.TaxiOut || (Data.DataMgr.ATCFltPlan != null && Data.DataMgr.ATCFltPlan.DepartureAirportICAO == Data.DataMgr.userAcft.NearestAirport.IcaoCode))
										{
											runwayDesig = "Departure";
										}
										else if ((Data.DataMgr.ATCFltPlan != null && Data.DataMgr.ATCFltPlan.DestinationAirportICAO == Data.DataMgr.userAcft.NearestAirport.IcaoCode) || Data.DataMgr.FltStateMgr.State == FlightState.TaxiIn)
										{
											// On arrival, the value is tried as a gate name.
											// Failing that, the selected gate at this airport is
											// used, and failing that, a plain "Gate" destination.
											Gate namedGate = Airport.GetGateByName(runwayDesig);
											if (namedGate != null)
											{
												gateToUse = namedGate;
												runwayDesig = gateToUse.Type.ToString();
											}
											else if (Data.DataMgr.SelectedGate != null && activeAirport._Gates.Contains(Data.DataMgr.SelectedGate))
											{
												gateToUse = Data.DataMgr.SelectedGate;
												runwayDesig = gateToUse.Type.ToString();
											}
											else
											{
												runwayDesig = "Gate";
											}
										}
									}
								}
							}
						}
					}

					// The final designation is stripped of brackets again because the branches
					// above can copy it from raw subject text.
					runwayDesig = runwayDesig.Replace("[", "").Replace("]", "").Trim();
					if (string.IsNullOrEmpty(runwayDesig.Trim()))
					{
						// An empty designation with a Hangar subject and a TaxiToGate value is
						// settled by the wording: Gate or Spot gives "Gate", anything else gives
						// "Parking".
						if (interaction.GetSubject("Hangar") != null && !string.IsNullOrEmpty(interaction.GetSubjectValue("TaxiToGate")) && gateCeleb != "Unassigned")
						{
							if (interaction.GetSubjectValue("TaxiToGate").ContainsAny(new[] { "Gate", "Spot" }.ToList(), true))
							{
								runwayDesig = "Gate";
							}
							else
							{
								runwayDesig = "Parking";
							}
						}
					}

					// Each case sets the flight state and then fills taxiMap, taxiDestination (the
					// spoken place), locationType and gateItem for the shared code after the
					// switch. On failure a case appends an apology and returns. Case labels mirror
					// ParkingAreaType names produced by Type.ToString() above, plus plain words.
					switch (runwayDesig ?? "")
					{
						case "FuelStation":
						{
							logger.Info("Controller has been asked to give a taxi route to fuel.");
							Data.DataMgr.FltStateMgr.State = FlightState.TaxiIn;
							// Returns early when the airport lists no fuel points; otherwise the
							// fuel point closest to the aircraft is chosen.
							if (DataMgr.GetFuelPoints(activeAirport.IcaoCode).Count == 0)
							{
								exchange.InitialPhrase += ", but there's no fuel available here.";
								exchange.DisplayPhrase += ", but there's no fuel available here.";
								return;
							}
							FuelPoint fuelPoint = DataMgr.GetFuelPoints(activeAirport.IcaoCode).OrderBy(fp => fp.Position.DistanceTo(Data.DataMgr.userAcft.Position)).FirstOrDefault();
							// FindTaxiRoute takes the destination first and the aircraft's
							// position second; the retry with hold shorts included happens only
							// when the first result is null.
							taxiMap = activeAirport.FindTaxiRoute(fuelPoint.Position, Data.DataMgr.userAcft.Position, includeHS);
							if (taxiMap == null && !includeHS)
							{
								taxiMap = activeAirport.FindTaxiRoute(fuelPoint.Position, Data.DataMgr.userAcft.Position, true);
							}
							taxiDestination = "the fuel station";
							this.IntegrateSpeechExchange("AutoSetSelectedGate", "FuelStation");
							locationType = "Fuel";
							gateItem = fuelPoint;
							break;
						}
						case "Ramp_GA_Small":
						case "Ramp_GA_Large":
						case "Ramp_GA_Medium":
						case "Park":
						case "Parking":
						case "Ramp_GA":
						{
							logger.Info("Controller has been asked to give a taxi route to general aviation parking.");
							Data.DataMgr.FltStateMgr.State = FlightState.TaxiIn;
							Gate gaParking = null;
							ParkingAreaType[] gaTypes = new[] { ParkingAreaType.Ramp_GA_Medium, ParkingAreaType.Ramp_GA_Large, ParkingAreaType.Ramp_GA_Small, ParkingAreaType.Ramp_GA };
							// An already chosen GA gate is kept only if the pilot said its name or
							// gave no TaxiToGate subject. The selected gate is then tried with the
							// same test.
							if (gateToUse != null && gaTypes.Contains(gateToUse.Type) && (interaction.FullText.Contains(gateToUse.Name) || interaction.GetSubject("TaxiToGate") == null))
							{
								gaParking = gateToUse;
							}
							else if (Data.DataMgr.SelectedGate != null && gaTypes.Contains(Data.DataMgr.SelectedGate.Type) && (interaction.FullText.Contains(Data.DataMgr.SelectedGate.Name) || interaction.GetSubject("TaxiToGate") == null))
							{
								gaParking = Data.DataMgr.SelectedGate;
							}
							else
							{
								// Otherwise GA gates are ranked by distance from the aircraft.
								List<Gate> gaGates = activeAirport._Gates.Where(gg => new[] { ParkingAreaType.Ramp_GA_Medium, ParkingAreaType.Ramp_GA_Large, ParkingAreaType.Ramp_GA_Small, ParkingAreaType.Ramp_GA }.Contains(gg.Type)).OrderBy(gg => gg.Position.DistanceTo(Data.DataMgr.userAcft.Position)).ToList();
								if (gaGates != null && gaGates.Count() > 0)
								{
									if (interaction.GetSubject("TaxiToGate") == null || interaction.GetSubjectValue("TaxiToGate") == "Parking")
									{
										// A generic parking request takes a random gate from the
										// six closest. For example, with ten GA gates, only the
										// nearest six are candidates, and the index comes from
										// Helper.RandomNumber(0, count - 1). A named request
										// instead looks the gate up by name.
										IEnumerable<Gate> nearestGates = gaGates.Take(6);
										int rndgt = Helper.RandomNumber(0, nearestGates.Count() - 1);
										gaParking = nearestGates.ElementAtOrDefault(rndgt);
									}
									else if (interaction.GetSubject("TaxiToGate") != null)
									{
										gaParking = Airport.GetGateByName(interaction.GetSubjectValue("TaxiToGate"));
									}
									Data.DataMgr.globalEvents.gOnSelectedGateChanged(gaParking);
								}
							}

							if (gaParking != null)
							{
								taxiMap = activeAirport.FindTaxiRoute(gaParking.Position, Data.DataMgr.userAcft.Position, includeHS);
								if (taxiMap == null && !includeHS)
								{
									taxiMap = activeAirport.FindTaxiRoute(gaParking.Position, Data.DataMgr.userAcft.Position, true);
								}
								// The generic phrase "general aviation parking" is used when the
								// gate has no spoken name, when the pilot said transient, parking
								// or tie down, or when a GA call sign said Ramp. Otherwise the
								// gate's spoken name is read out.
								if (string.IsNullOrWhiteSpace(gaParking.SpokenGateName) || interaction.FullText.ContainsAny(new[] { "transient", "parking", "tie down" }.ToList(), false) || (interaction.FullText.Contains("Ramp") && Data.DataMgr.userAcft.CallSignType == CallSignType.GA))
								{
									taxiDestination = "general aviation parking";
									this.IntegrateSpeechExchange("AutoSetSelectedGate", "GA Parking");
								}
								else
								{
									taxiDestination = gaParking.SpokenGateName;
									this.IntegrateSpeechExchange("AutoSetSelectedGate", gaParking.SpokenGateName);
								}
							}
							else
							{
								exchange.InitialPhrase += ", but we're still having trouble finding you parking.";
								exchange.DisplayPhrase += ", but we're still having trouble finding you parking.";
								locationType = "";
								gateItem = null;
								return;
							}
							locationType = "Ramp";
							gateItem = gaParking;
							break;
						}
						case "Cargo":
						case "Ramp_Cargo":
						{
							logger.Info("Controller has been asked to give a taxi route to cargo parking.");
							Data.DataMgr.FltStateMgr.State = FlightState.TaxiIn;

							// A gate named exactly like the subject wins. A bare "Cargo" request
							// also tries a gate called "Cargo 1".
							Gate tGate = seg != null ? Airport.GetGateByName(seg.Value) : null;
							if (tGate == null && seg != null && seg.Value == "Cargo")
							{
								tGate = Airport.GetGateByName("Cargo 1");
							}
							if (tGate != null)
							{
								gateToUse = tGate;
							}

							// An airline keeps its selected cargo ramp if the gate lists the
							// airline's code. Otherwise it gets an airline gate of the requested
							// type, which is "Cargo" or "Ramp_Cargo" here. Any selected cargo or
							// military cargo ramp is the last choice.
							if (gateToUse == null && Data.DataMgr.userAcft.CallSignType == CallSignType.Airline && !string.IsNullOrEmpty(Data.DataMgr.userAcft.acftProfile.airline.Code))
							{
								if (Data.DataMgr.SelectedGate != null && Data.DataMgr.SelectedGate.Type == ParkingAreaType.Ramp_Cargo && Data.DataMgr.SelectedGate.AirlineCodes.Contains(Data.DataMgr.userAcft.acftProfile.airline.Code))
								{
									gateToUse = Data.DataMgr.SelectedGate;
								}
								else
								{
									gateToUse = activeAirport.GetAirlineGateOfType(Data.DataMgr.userAcft.acftProfile.airline.Code, runwayDesig);
								}
							}
							if (gateToUse == null && Data.DataMgr.SelectedGate != null && new[] { ParkingAreaType.Ramp_Cargo, ParkingAreaType.Ramp_Mil_Cargo }.Contains(Data.DataMgr.SelectedGate.Type))
							{
								gateToUse = Data.DataMgr.SelectedGate;
							}

							if (gateToUse != null)
							{
								Data.DataMgr.globalEvents.gOnSelectedGateChanged(gateToUse);
								taxiMap = activeAirport.FindTaxiRoute(gateToUse.Position, Data.DataMgr.userAcft.Position, includeHS);
								if (taxiMap == null && !includeHS)
								{
									taxiMap = activeAirport.FindTaxiRoute(gateToUse.Position, Data.DataMgr.userAcft.Position, true);
								}
								// Names carrying a "gate:" or "taxi:" prefix are stripped and
								// spelled phonetically. Descriptive names containing Freight,
								// Ramp, Apron, Bay or Area are read as they are, and everything
								// else is read as "cargo ramp" plus the phonetic name.
								if (gateToUse.GateName.ToLower().Contains("gate:") || gateToUse.GateName.ToLower().Contains("taxi:"))
								{
									string remapGate = gateToUse.GateName.ReplaceText("gate:", "", StringComparison.OrdinalIgnoreCase).ReplaceText("taxi:", "", StringComparison.OrdinalIgnoreCase);
									taxiDestination = "cargo ramp " + SpeechGenerator.AlphaNumToPhonetic(remapGate);
								}
								else if (gateToUse.GateName.ContainsAny(new[] { "Freight", "Ramp", "Apron", "Bay", "Area" }.ToList(), true))
								{
									taxiDestination = gateToUse.GateName;
								}
								else
								{
									taxiDestination = "cargo ramp " + SpeechGenerator.AlphaNumToPhonetic(gateToUse.GateName);
								}
								locationType = "Cargo";
								gateItem = gateToUse;
								this.IntegrateSpeechExchange("AutoSetSelectedGate", taxiDestination);
								break;
							}

							// FindFallbackTaxiRoute fills gateItem, locationType and
							// taxiDestination by ref. Only a non-empty route it returns lets the
							// case continue to the shared route code.
							taxiMap = FindFallbackTaxiRoute(runwayDesig, ref gateItem, ref locationType, ref taxiDestination);
							if (taxiMap != null && taxiMap.Count != 0)
							{
								break;
							}
							exchange.InitialPhrase += " but can't find anything to park at";
							exchange.DisplayPhrase += " but can't find anything to park at";
							return;
						}
						case "Ramp_Mil_Cargo":
						case "MilitaryRamp":
						case "Ramp_Mil_Combat":
						{
							logger.Info("Controller has been asked to give a taxi route to military parking.");
							Data.DataMgr.FltStateMgr.State = FlightState.TaxiIn;
							// Military parking prefers the selected military ramp for military
							// call signs, then any gate of the requested type, then the selected
							// military ramp for other call signs.
							if (gateToUse == null && Data.DataMgr.userAcft.CallSignType == CallSignType.Military)
							{
								if (Data.DataMgr.SelectedGate != null && new[] { ParkingAreaType.Ramp_Mil_Cargo, ParkingAreaType.Ramp_Mil_Combat }.Contains(Data.DataMgr.SelectedGate.Type))
								{
									gateToUse = Data.DataMgr.SelectedGate;
								}
								else
								{
									gateToUse = activeAirport.GetGateOfType(runwayDesig);
								}
							}
							if (gateToUse == null && Data.DataMgr.SelectedGate != null && new[] { ParkingAreaType.Ramp_Mil_Cargo, ParkingAreaType.Ramp_Mil_Combat }.Contains(Data.DataMgr.SelectedGate.Type))
							{
								gateToUse = Data.DataMgr.SelectedGate;
							}

							if (gateToUse != null)
							{
								Data.DataMgr.globalEvents.gOnSelectedGateChanged(gateToUse);
								taxiMap = activeAirport.FindTaxiRoute(gateToUse.Position, Data.DataMgr.userAcft.Position, includeHS);
								if (taxiMap == null && !includeHS)
								{
									taxiMap = activeAirport.FindTaxiRoute(gateToUse.Position, Data.DataMgr.userAcft.Position, true);
								}
								if (gateToUse.GateName.ToLower().Contains("gate:") || gateToUse.GateName.ToLower().Contains("taxi:"))
								{
									string remapGate = gateToUse.GateName.ReplaceText("gate:", "", StringComparison.OrdinalIgnoreCase).ReplaceText("taxi:", "", StringComparison.OrdinalIgnoreCase);
									taxiDestination = "military ramp " + SpeechGenerator.AlphaNumToPhonetic(remapGate);
								}
								else
								{
									taxiDestination = "military ramp " + SpeechGenerator.AlphaNumToPhonetic(gateToUse.GateName);
								}
								locationType = "MilitaryRamp";
								gateItem = gateToUse;
								this.IntegrateSpeechExchange("AutoSetSelectedGate", taxiDestination);
								break;
							}

							taxiMap = FindFallbackTaxiRoute(runwayDesig, ref gateItem, ref locationType, ref taxiDestination);
							if (taxiMap != null && taxiMap.Count != 0)
							{
								break;
							}
							exchange.InitialPhrase += " but can't find any military parking";
							exchange.DisplayPhrase += " but can't find any military parking";
							return;
						}
						case "Gate_Medium":
						case "Gate":
						case "Ramp":
						case "Gate_Small":
						case "Gate_Heavy":
						{
							logger.Info("Controller has been asked to give a taxi to a gate or taxiway parking.");
							Data.DataMgr.FltStateMgr.State = FlightState.TaxiIn;
							// A subject value with a colon is reduced to its converted text after
							// the colon. Only when something other than "Gate", ":" and "Taxi"
							// remains is the gate looked up, with the designation reset to Gate or
							// Ramp. A bare "Gate" therefore does no lookup.
							if (seg != null)
							{
								if (seg.Value != null)
								{
									string subjValName = "";
									if (seg.Value.Contains(":"))
									{
										subjValName = SpeechGenerator.SpokenGateToGateName(seg.Value.Substring(seg.Value.IndexOf(":") + 1));
									}
									else
									{
										subjValName = seg.Value;
									}
									if (!string.IsNullOrEmpty(subjValName))
									{
										if (!string.IsNullOrEmpty(subjValName.ReplaceText("Gate", "", StringComparison.OrdinalIgnoreCase).Replace(":", "").ReplaceText("Taxi", "", StringComparison.OrdinalIgnoreCase)))
										{
											gateToUse = activeAirport.FindGate(subjValName);
											//If we have a gate, then this is a call to taxi TO a gate.
											runwayDesig = seg.Value.Contains("Gate") ? "Gate" : "Ramp";
										}
									}
								}
							}

							// The airline preference order is: the selected gate, if it is at this
							// airport, is a heavy, medium or small gate, and lists the airline;
							// then an airline gate of the requested type; then any selected
							// "gate_" type gate at this airport; then any airline gate.
							if (gateToUse == null && Data.DataMgr.userAcft.CallSignType == CallSignType.Airline && !string.IsNullOrEmpty(Data.DataMgr.userAcft.acftProfile.airline.Code))
							{
								if (Data.DataMgr.SelectedGate != null && (Data.DataMgr.SelectedGate.OwnerAirport.IcaoCode ?? "") == (Data.DataMgr.userAcft.NearestAirport.IcaoCode ?? "") && new[] { ParkingAreaType.Gate_Heavy, ParkingAreaType.Gate_Medium, ParkingAreaType.Gate_Small }.Contains(Data.DataMgr.SelectedGate.Type) && Data.DataMgr.SelectedGate.AirlineCodes.Contains(Data.DataMgr.userAcft.acftProfile.airline.Code))
								{
									gateToUse = Data.DataMgr.SelectedGate;
								}
								else
								{
									gateToUse = activeAirport.GetAirlineGateOfType(Data.DataMgr.userAcft.acftProfile.airline.Code, runwayDesig);
									//Giving an airline gate as an option instead
									if (gateToUse == null)
									{
										if (Data.DataMgr.SelectedGate != null && Data.DataMgr.SelectedGate.Type.ToString().ToLower().Contains("gate_") && (Data.DataMgr.SelectedGate.OwnerAirport.IcaoCode ?? "") == (Data.DataMgr.userAcft.NearestAirport.IcaoCode ?? ""))
										{
											gateToUse = Data.DataMgr.SelectedGate;
										}
										else
										{
											gateToUse = activeAirport.GetAirlineGate(Data.DataMgr.userAcft.acftProfile.airline.Code);
										}
									}
								}
							}
							// For other aircraft the selected gate is reused only if it is a gate
							// type at the nearest airport. A selected gate of gate type at a
							// different airport is cleared from DataMgr.
							if (gateToUse == null)
							{
								if (Data.DataMgr.SelectedGate != null)
								{
									if (new[] { ParkingAreaType.Gate_Heavy, ParkingAreaType.Gate_Medium, ParkingAreaType.Gate_Small }.Contains(Data.DataMgr.SelectedGate.Type))
									{
										if ((Data.DataMgr.SelectedGate.OwnerAirport.IcaoCode ?? "") == (Data.DataMgr.userAcft.NearestAirport.IcaoCode ?? ""))
										{
											gateToUse = Data.DataMgr.SelectedGate;
										}
										else
										{
											Data.DataMgr.SelectedGate = null;
										}
									}
								}
							}

							if (gateToUse != null)
							{
								Data.DataMgr.globalEvents.gOnSelectedGateChanged(gateToUse);

								taxiMap = activeAirport.FindTaxiRoute(gateToUse.Position, Data.DataMgr.userAcft.Position, includeHS);
								if (taxiMap == null && !includeHS)
								{
									taxiMap = activeAirport.FindTaxiRoute(gateToUse.Position, Data.DataMgr.userAcft.Position, true);
								}

								// Names carrying gate:, taxi:, spot: or Sp: prefixes are spoken
								// from SpokenGateName. Spot names become "Spot ..." in upper case,
								// hangar names and gate: names count as ramp, ramp-type gates
								// become "the ramp", and anything else becomes "your gate".
								if (gateToUse.GateName.ToLower().Contains("gate:") || gateToUse.GateName.ToLower().Contains("taxi:") || gateToUse.GateName.ToLower().Contains("spot:") || gateToUse.GateName.Contains("Sp:"))
								{
									string remapGate = gateToUse.SpokenGateName.ReplaceText("gate:", "", StringComparison.OrdinalIgnoreCase).ReplaceText("taxi:", "", StringComparison.OrdinalIgnoreCase);
									if (gateToUse.GateName.ToLower().Contains("spot:") || gateToUse.GateName.Contains("Sp:"))
									{
										remapGate = gateToUse.SpokenGateName.ToUpper().Replace("SPOT:", "Spot ").Replace("SP:", "Spot");
										taxiDestination = remapGate;
										locationType = "Gate";
									}
									else if (gateToUse.SpokenGateName.ToLower().Contains("gate_"))
									{
										taxiDestination = remapGate;
										locationType = "Gate";
									}
									else if (gateToUse.SpokenGateName.ToLower().Contains("hangar") || gateToUse.SpokenGateName.ToLower().Contains("gate:"))
									{
										taxiDestination = remapGate;
										locationType = "Ramp";
									}
									else if (gateToUse.Type.ToString().Contains("Ramp"))
									{
										taxiDestination = "the ramp";
										locationType = "Ramp";
									}
									else
									{
										taxiDestination = "your gate";
										locationType = "Gate";
									}
									if (string.IsNullOrEmpty(taxiDestination))
									{
										taxiDestination += SpeechGenerator.AlphaNumToPhonetic(remapGate);
									}
								}
								else if (gateToUse.GateName.Length > 7)
								{
									if (gateToUse.GateName.Contains("("))
									{
										taxiDestination = gateToUse.GateName.Substring(0, gateToUse.GateName.IndexOf("(")).Trim();
										if (gateToUse.GateName.IndexOf(" ") > -1)
										{
											taxiDestination += gateToUse.GateName.Substring(gateToUse.GateName.IndexOf(" ") + 1).Trim();
										}
									}
									else
									{
										taxiDestination = gateToUse.GateName;
										locationType = "NamedGate";
									}
								}
								else
								{
									taxiDestination = gateToUse.SpokenGateName;
									locationType = "Gate";
								}

								// At airports whose ICAO code starts with K, the word Gate in the
								// destination is spoken as Spot.
								if (activeAirport.IcaoCode.StartsWith("K"))
								{
									taxiDestination = taxiDestination.ReplaceText("Gate", "Spot", StringComparison.OrdinalIgnoreCase);
								}

								gateItem = gateToUse;
								this.IntegrateSpeechExchange("AutoSetSelectedGate", taxiDestination);
								break;
							}

							// When fallback yields a destination name but no route, the reply
							// becomes a plain "Taxi to" that destination with no route. With no
							// destination either, the pilot is told no gate could be found.
							taxiMap = FindFallbackTaxiRoute(runwayDesig, ref gateItem, ref locationType, ref taxiDestination);
							if (taxiMap != null && taxiMap.Count != 0)
							{
								break;
							}
							if (string.IsNullOrEmpty(taxiDestination))
							{
								exchange.InitialPhrase += ", but we're still having trouble finding you a gate.";
								exchange.DisplayPhrase += ", but we're still having trouble finding you a gate.";
								return;
							}
							if (activeAirport.IcaoCode.StartsWith("K"))
							{
								taxiDestination = taxiDestination.ReplaceText("Gate", "Spot", StringComparison.OrdinalIgnoreCase);
							}
							exchange.InitialPhrase += "Taxi to " + taxiDestination + ".";
							exchange.ResponsePhrase += "Taxi to " + taxiDestination + ".";
							exchange.DisplayPhrase += "Taxi to " + taxiDestination + ".";
							exchange.DisplayResponsePhrase += "Taxi to " + taxiDestination + ".";
							return;
						}
						// "Wherever" has no lookup of its own and relies entirely on the fallback
						// route search.
						case "Wherever":
						{
							logger.Info("Controller has been asked to give a taxi route, but can't figure out where.");
							Data.DataMgr.FltStateMgr.State = FlightState.TaxiIn;
							taxiMap = FindFallbackTaxiRoute(runwayDesig, ref gateItem, ref locationType, ref taxiDestination);
							if (taxiMap != null && taxiMap.Count != 0)
							{
								break;
							}
							exchange.InitialPhrase += " but can't find anywhere to go";
							exchange.DisplayPhrase += " but can't find anywhere to go";
							return;
						}
						default:
						{
							// The default case becomes a departure when the designation is empty
							// and the pilot never said "park", or when the designation mentions
							// Depart or Runway. It resets DepartureRunwayReached and routes to the
							// assigned runway.
							if ((string.IsNullOrEmpty(runwayDesig) && !interaction.FullText.Contains("park")) || (!string.IsNullOrEmpty(runwayDesig) && (runwayDesig.Contains("Depart") || runwayDesig.Contains("Runway"))))
							{
								logger.Info("Controller has been asked to give a taxi back to the runway.");
								Data.DataMgr.FltStateMgr.State = FlightState.TaxiOut;
								Data.DataMgr.FltStateMgr.DepartureRunwayReached = false;
								this.IntegrateSpeechExchange("AutoSetSelectedGate", "Departure");
								if (interaction.GetSubject("Runway") != null)
								{
									// A runway the pilot named replaces the assigned runway only
									// when pilot selection is forced or none is assigned yet.
									Runway remappedRunway = Airport.GetRunway(SpeechGenerator.SpokenRunwayToRunwayName(interaction.GetSubjectValue("Runway"), true));
									if (remappedRunway != null)
									{
										if (AppSettings.ForcePilotRunwaySelection || ATCMgr.AssignedRunway == null)
										{
											ATCMgr.AssignedRunway = remappedRunway;
										}
									}
								}
								if (ATCMgr.AssignedRunway != null)
								{
									// The runway overload of FindTaxiRoute is called once, with no
									// hold-short retry.
									taxiMap = activeAirport.FindTaxiRoute(ATCMgr.AssignedRunway, Data.DataMgr.userAcft.Position, includeHS);
									taxiDestination = "runway " + ATCMgr.AssignedRunway.SpokenName;
									locationType = "DepartureRunway";
									gateItem = ATCMgr.AssignedRunway;
								}
							}
							else if (gateToUse != null)
							{
								// Any other designation with a chosen gate routes to that gate.
								// The retry here flips includeHS and also runs when the first
								// route is empty; with no gate either, taxiMap stays null.
								logger.Info("Controller has been asked to give a taxi route to the selected gate.");
								Data.DataMgr.FltStateMgr.State = FlightState.TaxiIn;
								Data.DataMgr.FltStateMgr.DepartureRunwayReached = false;
								this.IntegrateSpeechExchange("AutoSetSelectedGate", gateToUse.Name);
								taxiMap = activeAirport.FindTaxiRoute(gateToUse.Position, Data.DataMgr.userAcft.Position, includeHS);
								if (taxiMap == null || taxiMap.Count == 0)
								{
									taxiMap = activeAirport.FindTaxiRoute(gateToUse.Position, Data.DataMgr.userAcft.Position, !includeHS);
								}
								taxiDestination = gateToUse.SpokenGateName;
								locationType = "Gate";
								gateItem = gateToUse;
							}
							break;
						}
					}

					// Phrase building has its own catch so a failure here also removes the
					// RequestTaxi mark.
					try
					{
						string displayDestination = taxiDestination;
						// Runway destinations are shown using the assigned runway's RwyName
						// instead of the spoken name.
						if (taxiDestination.ToLower().Contains("runway"))
						{
							displayDestination = "Runway " + ATCMgr.AssignedRunway.RwyName;
						}

						if (taxiMap != null && taxiMap.Count > 0)
						{
							// Dead-end path points with no connections are dropped when they are
							// runway points, points named EXIT, or closed points.
							taxiMap.RemoveAll(t => t.Connections.Count == 0 && (t.PtType == TaxiPointType.Runway || t.PtName == "EXIT" || t.PtType == TaxiPointType.Closed));

							// The new route replaces the aircraft's TaxiRoute; its HoldPoints list
							// is what the pruning below works on.
							Data.DataMgr.userAcft.TaxiRoute = new TaxiRoute(activeAirport) { Paths = taxiMap, ToLocationObj = gateItem, ToLocationType = locationType };

							// A takeoff hold point is added for runway destinations in two cases:
							// when the route has no hold points at all, or when its last hold
							// point is for another runway more than 0.1 from the assigned runway's
							// position. It is not added when that last point already belongs to
							// the opposite end of the assigned runway. HoldPoints and
							// ComingHoldPoints both get the new point, keeping the two lists in
							// step.
							if (Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Count == 0 || (ATCMgr.AssignedRunway != null && Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Count > 0 && Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Last().RunwayName != ATCMgr.AssignedRunway.Name && Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Last().Position.DistanceTo(ATCMgr.AssignedRunway.Position) > 0.100000))
							{
								if (taxiDestination.StartsWith("Runway", StringComparison.OrdinalIgnoreCase))
								{
									if (Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Count == 0 || !Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Last().Runway.Matches(ATCMgr.AssignedRunway.OppositeRunway))
									{
										var newPt = new TaxiHoldPoint { Position = ATCMgr.AssignedRunway.TakeoffPosition, Runway = ATCMgr.AssignedRunway };
										Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Add(newPt);
										Data.DataMgr.userAcft.ComingHoldPoints.Add(newPt);
									}
								}
							}
							// Hold points for a runway the aircraft already occupies are dropped.
							// When the aircraft is instead within 0.15 of its arrival runway,
							// every hold point farther than 0.15 from that runway is dropped.
							// ComingHoldPoints is trimmed the same way in both cases.
							if (Data.DataMgr.userAcft.OnRunway(Data.DataMgr.userAcft.NearestRunway(activeAirport)))
							{
								if (Data.DataMgr.userAcft.TaxiRoute.HoldPoints.RemoveAll(htcpp => htcpp.RunwayName.Matches(Data.DataMgr.userAcft.NearestRunway(activeAirport).Name)) > 0)
								{
									int rem = Data.DataMgr.userAcft.ComingHoldPoints.RemoveAll(htcpp => htcpp.RunwayName.Matches(Data.DataMgr.userAcft.NearestRunway(activeAirport).Name));
								}
							}
							else if (Data.DataMgr.userAcft.NearRunway(ATCMgr.AssignedArrivalRunway, 0.15))
							{
								if (Data.DataMgr.userAcft.TaxiRoute.HoldPoints.RemoveAll(htcpp => htcpp.Position.DistanceTo(ATCMgr.AssignedArrivalRunway.Position) > 0.15) > 0)
								{
									int rem = Data.DataMgr.userAcft.ComingHoldPoints.RemoveAll(htcpp => htcpp.Position.DistanceTo(ATCMgr.AssignedArrivalRunway.Position) > 0.15);
								}
							}
							// Hold points without a runway name are removed from HoldPoints only,
							// not from ComingHoldPoints.
							Data.DataMgr.userAcft.TaxiRoute.HoldPoints.RemoveAll(htcpp => string.IsNullOrEmpty(htcpp.RunwayName));

							//HANDLE INLINE CROSSINGS!!!
							if (Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Count > 1)
							{
								// Walking backwards keeps RemoveAt from shifting entries not yet
								// visited. Consecutive points for the same runway within 0.20
								// collapse to one. If the later point is an ILS hold short, the
								// earlier one is dropped; for example, 27 then 27-ILS only 0.05
								// apart leaves just the ILS point. Otherwise the later point is
								// dropped.
								for (int n = Data.DataMgr.userAcft.TaxiRoute.HoldPoints.Count - 1; n >= 1; n--)
								{
									if ((Data.DataMgr.userAcft.TaxiRoute.HoldPoints[n].RunwayName ?? "") == (Data.DataMgr.userAcft.TaxiRoute.HoldPoints[n - 1].RunwayName ?? ""))
									{
										if (Data.DataMgr.userAcft.TaxiRoute.HoldPoints[n].Position.DistanceTo(Data.DataMgr.userAcft.TaxiRoute.HoldPoints[n - 1].Position) < 0.20)
										{
											//Back of back to back hold shorts, remove the earlier one...
											if (Data.DataMgr.userAcft.TaxiRoute.HoldPoints[n].TaxiPt.PtType == TaxiPointType.ILS_Hold_Short || Data.DataMgr.userAcft.TaxiRoute.HoldPoints[n].TaxiPt.PtType == TaxiPointType.ILS_Hold_Short_No_Draw)
											{
												Data.DataMgr.userAcft.ComingHoldPoints.Remove(Data.DataMgr.userAcft.TaxiRoute.HoldPoints[n - 1]);
												Data.DataMgr.userAcft.TaxiRoute.HoldPoints.RemoveAt(n - 1);
											}
											else
											{
												//Front of back to back runway, remove the RWY one
												Data.DataMgr.userAcft.ComingHoldPoints.Remove(Data.DataMgr.userAcft.TaxiRoute.HoldPoints[n]);
												Data.DataMgr.userAcft.TaxiRoute.HoldPoints.RemoveAt(n);
											}
										}
									}
								}
							}
							// The phonetic form is spoken and the display form is shown; both come
							// from the same pruned route.
							string routePhonetic = SpeechGenerator.GenerateTaxiRoutePhonetic(Data.DataMgr.userAcft.TaxiRoute);
							string taxiRoute = SpeechGenerator.TaxiRouteDisplay(Data.DataMgr.userAcft.TaxiRoute);
							string speakRoute = routePhonetic;
							// The spoken route is cut at the first comma followed by two spaces
							// and trimmed of commas and spaces, so "Alpha, Bravo,  then hold short
							// ..." becomes "Alpha, Bravo".
							if (speakRoute.Contains(",  "))
							{
								speakRoute = speakRoute.Remove(speakRoute.IndexOf(",  "));
							}

							speakRoute = speakRoute.Trim(new[] { ',', ' ' });

							string holdShortSuffix = "";
							// Adding 10 skips "then hold " and keeps from "short" onward; "short",
							// "Runway" and "Run" are then removed. For example, "then hold short
							// Runway two seven" leaves "  two seven" for HoldShortRunways.
							if (routePhonetic.ContainsText("then hold short", StringComparison.OrdinalIgnoreCase))
							{
								holdShortSuffix = routePhonetic.Remove(0, routePhonetic.IndexOf("then hold short", StringComparison.OrdinalIgnoreCase) + 10);
								holdShortSuffix = holdShortSuffix.ReplaceText("short", "", StringComparison.OrdinalIgnoreCase);
								holdShortSuffix = holdShortSuffix.ReplaceText("Runway", "", StringComparison.OrdinalIgnoreCase);
								holdShortSuffix = holdShortSuffix.ReplaceText("Run", "", StringComparison.OrdinalIgnoreCase);
							}
							// SpokenRoute and HoldShortRunways are set before gOnTaxiRouteChanged
							// is raised, so listeners of that event see the new values.
							SpokenRoute = speakRoute;
							HoldShortRunways = holdShortSuffix;
							Data.DataMgr.globalEvents.gOnTaxiRouteChanged(Data.DataMgr.userAcft.TaxiRoute);

							string displayRT = "";

							// A route that is a single path named RUNWAY means the aircraft is
							// next to the runway. An aircraft already on the assigned runway is
							// moved to AtDepartureRunway. It is then handed to tower, or else to
							// CTAF (returning after the frequency change), or else greeted and
							// moved to TakeoffVFR.
							if (taxiMap.Count == 1 && taxiMap[0].Name.ToUpper() == "RUNWAY")
							{
								this.IntegrateSpeechExchange("InitialDisposition", "RUNWAY");
								this.FullReadback = "Taxi to the runway, via " + taxiDestination;
								displayRT = "Taxi to the runway, via " + displayDestination;

								if (Data.DataMgr.userAcft.OnRunway(ATCMgr.AssignedRunway))
								{
									Data.DataMgr.FltStateMgr.State = FlightState.AtDepartureRunway;

									if (!ControllerIsTower())
									{
										if (ATCMgr.AssignTowerController(activeAirport))
										{
											this.SetATCController(ATCMgr.AssignedController, ref exchange, false, true);
										}
										else if (ATCMgr.AssignController(ATCCtlrType.CTAF, activeAirport))
										{
											this.FullReadback += " and contact " + ATCMgr.AssignedController.SpokenTypeName + " on " + ATCMgr.SpokenAssignedFreq + "";
											displayRT += " and contact " + ATCMgr.AssignedController.SpokenTypeName + " on " + ATCMgr.AssignedController.FrequencyStr + "";
											this.IntegrateSpeechExchange("AutoFreqChange", ATCMgr.AssignedFreq.ToString());
											return;
										}
										else
										{
											string randomGreet = SpeechGenerator.SpokenRandomGreeting();
											this.FullReadback += randomGreet;
											displayRT += randomGreet;
											Data.DataMgr.FltStateMgr.State = FlightState.TakeoffVFR;
										}
									}
									else
									{
										if (Data.DataMgr.FltStateMgr.State == FlightState.TaxiOut)
										{
											this.FullReadback += " and hold position for further instructions.";
											displayRT += " and hold position for further instructions.";
										}
									}
								}
							}
							else if (taxiMap.Count == 0 || routePhonetic.Trim().Length < 3)
							{
								this.FullReadback = "Taxi to " + taxiDestination + " and expect your gate at takeoff.";
								displayRT = "Taxi to " + displayDestination + " and expect your gate at takeoff.";
							}
							else
							{
								// During taxi-out, a route that ends with a hold short gets the
								// assigned runway appended unless it already ends with that
								// runway's spoken name.
								if (routePhonetic.ContainsText("then hold short", StringComparison.OrdinalIgnoreCase))
								{
									if (Data.DataMgr.FltStateMgr.State == FlightState.TaxiOut)
									{
										if (!routePhonetic.EndsWith(ATCMgr.AssignedRunway.SpokenName, StringComparison.OrdinalIgnoreCase))
										{
											routePhonetic += ". Runway  " + ATCMgr.AssignedRunway.SpokenName;
											taxiRoute += ". Runway  " + ATCMgr.AssignedRunway.RwyName;
										}
									}
								}

								// Runway destinations in the US region are phrased "<destination>
								// via <route>"; every other case uses "Taxi to" followed by the
								// destination and route.
								if (taxiDestination.ContainsText("runway", StringComparison.OrdinalIgnoreCase))
								{
									if (Airport.Region == GeoRegion.US)
									{
										FullReadback = taxiDestination + " via " + routePhonetic;
										displayRT = displayDestination + " via " + taxiRoute;
										this.IntegrateSpeechExchange("InitialDisposition", routePhonetic);
									}
									else
									{
										FullReadback = "Taxi to " + taxiDestination + routePhonetic;
										displayRT = "Taxi to " + displayDestination + taxiRoute;
										this.IntegrateSpeechExchange("InitialDisposition", routePhonetic);
									}
								}
								else
								{
									FullReadback = "Taxi to " + taxiDestination + routePhonetic;
									displayRT = "Taxi to " + displayDestination + taxiRoute;
									this.IntegrateSpeechExchange("InitialDisposition", routePhonetic);
								}
							}

							// If the pilot's phrase already ends with the runway's spoken name and
							// the readback starts with the destination, the destination is removed
							// from the pilot side so it is not said twice. The response side still
							// gets the full readback.
							if (ATCMgr.AssignedRunway != null && exchange.InitialPhrase.ToLower().Trim().EndsWith(ATCMgr.AssignedRunway.SpokenName.ToLower()) && FullReadback.Trim().StartsWith(taxiDestination))
							{
								exchange.ResponsePhrase += FullReadback;
								exchange.DisplayResponsePhrase += displayRT;
								exchange.InitialPhrase += FullReadback.ReplaceText(taxiDestination, "", StringComparison.OrdinalIgnoreCase);
								exchange.DisplayPhrase += displayRT.ReplaceText(displayDestination, "", StringComparison.OrdinalIgnoreCase);
							}
							else
							{
								exchange.InitialPhrase += FullReadback;
								exchange.ResponsePhrase += FullReadback;
								exchange.DisplayPhrase += displayRT;
								exchange.DisplayResponsePhrase += displayRT;
							}
							// Property-change listeners are told about the hold points once the
							// route and phrases are in place.
							Data_NotifyPropertyChanged(taxiDestination, "TaxiRouteHoldPoints");
						}
						else
						{
							//For some reason, you asked for a taxi route while not moving.
							if (Data.DataMgr.userAcft.OnRunway(ATCMgr.AssignedRunway))
							{
								if (Data.DataMgr.FltStateMgr.State == FlightState.TaxiOut)
								{
									this.RespondToFlightTrigger(FlightTrigger.ArriveAtDepartureRunway);
									return;
								}
							}
							// Destinations of type Hangar, Maintenance or TieDownArea get an extra
							// sentence about expedited clearance; the response side omits it.
							this.FullReadback = "Taxi to " + taxiDestination;
							if (new[] { "Hangar", "Maintenance", "TieDownArea" }.Contains(runwayDesig))
							{
								FullReadback += ", we have expedited clearance and thus are permitted to go ahead and taxi.";
							}

							exchange.InitialPhrase += FullReadback;
							exchange.ResponsePhrase += "Taxi to " + taxiDestination;
							exchange.DisplayPhrase += FullReadback;
							exchange.DisplayResponsePhrase += "Taxi to " + taxiDestination;
						}
					}
					catch (Exception e09)
					{
						// Any failure after the switch unmarks the request and logs the exception,
						// leaving the exchange as far as it was built.
						bool success = Data.DataMgr.FltStateMgr.HandledTriggers.Remove("RequestTaxi");
						logger.Error("Error: " + e09.ToString());
					}
				}
			}
			catch (Exception e09)
			{
				// Failures anywhere before or around the route code end the same way: the
				// RequestTaxi mark is removed and the full exception is logged.
				bool success = Data.DataMgr.FltStateMgr.HandledTriggers.Remove("RequestTaxi");
				logger.Error("FullError: " + e09.ToString());
			}
		}
	}
}
