/*
 * Turns one recognised pilot transmission into the controller's reply by filling the
 * SpeechExchange that the caller passes by reference. An ICAO-code subject counts as a first call:
 * on the ground it picks a controller position and may hand the pilot to another frequency, and
 * otherwise it routes on that subject's value. Without one, every subject is matched by name to a
 * handler that adds readback text. HandledCalls is shared state holding string keys, so that each
 * kind of call is answered at most once while a single interaction is being interpreted.
 * ClearReadbacks runs before most handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using P2ADataModel = P2ADataLinq.DataModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Speech.Recognition;
using System.Speech.Synthesis;
using System.Windows.Threading;
using NLog;
using System.Net.Sockets;
using P2ADataLinq.Properties;
using System.Windows;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System.Security.Authentication;
using System.Management;
using Brushes = System.Windows.Media.Brushes;
using P2APolygon = System.Windows.Shapes.Polygon;
using System.Net.Http.Headers;
using System.Xml.Linq;

namespace P2ADataLinq
{
	public partial class Controller : NotifyPropertyChangedBase
	{
		// <summary>
		// Interprets the interaction.
		// </summary>
		// <param name="inter">The interaction.</param>
		// <param name="exch">The speech exchange being built.</param>
		private void InterpretInteraction(SpeechInteraction inter, ref SpeechExchange exch)
		{
			// Subjects named squawk whose value is standby are removed before any routing. The
			// match ignores case and surrounding spaces, and a null Value never matches because
			// the null-conditional yields null.
			List<PhraseSubject> rbSubjs = inter.Subjects;
			rbSubjs.RemoveAll(s => s.Name.ToLower().Trim() == "squawk" && s.Value?.ToLower().Trim() == "standby");


			// With no subjects nothing is written to the exchange, and HandledCalls is left as it
			// was because the final Clear sits inside this block.
			if (inter.Subjects.Count > 0)
			{
				// Find returns the first subject named icaocode (ignoring case and trim) or null,
				// which picks between the first-contact path and the per-subject loop.
				PhraseSubject subj = inter.Subjects.Find(s => s.Name.ToLower().Trim() == "icaocode");
				DataModel.Airport DepAirport;
				if (subj != null)
				{
					// This guard keeps the first-contact reply to once per pass; HandledCalls
					// is cleared before each return on this path.
					if (!HandledCalls.Contains("IcaoCode"))
					{

						ClearReadbacks();
						HandledCalls.Add("IcaoCode");

						// Only a call made on the ground picks a controller and may hand off; an
						// airborne first call goes straight to the routing switch further down.
						if (DataMgr.userAcft.OnGround)
						{
							DepAirport = DataMgr.userAcft.NearestAirport;
							// Null ICAO codes compare as empty strings. Airport is replaced when
							// ATC has no airport or the nearest airport differs, so the
							// assignments below work against the departure field.
							if (ATC.Airport == null || (DepAirport.IcaoCode ?? "") != (ATC.Airport.IcaoCode ?? ""))
							{
								Airport = DepAirport;
							}

							// clearance delivery 
							ATCController ctrlr = null;
							// The positions are tried in order: clearance delivery, ground, tower,
							// departure, then center. At each step, if the current ATC already is
							// that type it is kept; otherwise ATCMgr is asked to assign one, and
							// AssignedController is taken only when that call returns true. For
							// example, if ATC is ground and no clearance delivery can be assigned,
							// the ground step keeps ATC.
							if (!ATC.IsEquivalentType(ATCCtlrType.ClearanceDelivery))
							{
								if (ATCMgr.AssignClearanceDeliveryController(Airport)) ctrlr = ATCMgr.AssignedController;
							}
							else ctrlr = ATC;

							if (ctrlr == null)
							{
								if (!ATC.IsEquivalentType(ATCCtlrType.Ground))
								{
									if (ATCMgr.AssignGroundController(Airport)) ctrlr = ATCMgr.AssignedController;
								}
								else ctrlr = ATC;
							}

							if (ctrlr == null)
							{
								if (!ATC.IsEquivalentType(ATCCtlrType.Tower))
								{
									if (ATCMgr.AssignTowerController(Airport)) ctrlr = ATCMgr.AssignedController;
								}
								else ctrlr = ATC;
							}

							if (ctrlr == null)
							{
								if (!ATC.IsEquivalentType(ATCCtlrType.Departure))
								{
									if (ATCMgr.AssignDepartureController(Airport)) ctrlr = ATCMgr.AssignedController;
								}
								else ctrlr = ATC;
							}

							// Center is the last step. A failed center assignment, or a current
							// ATC that already is center, falls back to ATC itself.
							if (ctrlr == null && !ATC.IsEquivalentType(ATCCtlrType.Center))
							{
								if (ATCMgr.AssignCenterController(Airport)) ctrlr = ATCMgr.AssignedController;
								else ctrlr = ATC;
							}
							else if (ctrlr == null) ctrlr = ATC;

							// The chosen controller is written back so that the hand-off test and
							// the phrases below read it through ATCMgr.AssignedController.
							ATCMgr.AssignedController = ctrlr;

							string salutation = SpeechGenerator.SpokenRandomSalutation();

							// SetATCCenter is called when no controller was chosen. This branch
							// returns only when it leaves an assigned controller and a flight plan
							// exists; otherwise control falls through to the routing switch.
							if (ctrlr == null)
							{
								var res = ATCMgr.SetATCCenter();
								if (ATCMgr.AssignedController != null && DataMgr.ATCFltPlan != null)
								{
									// Within 25 units of the assigned controller (as DistanceTo
									// measures them) the reply omits "Contact" and the exchange
									// type is left unchanged. Farther out it says "Contact" and
									// marks a controller change. The IFR or VFR wording follows
									// the flight plan type.
									if (DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedController.Position) < 25.0)
									{
										if (DataMgr.ATCFltPlan.Type == FlightPlanType.IFR)
										{
											// The spoken strings use SpokenFreq and the display
											// strings use FrequencyStr. Initial and display
											// phrases are appended to, while both response phrases
											// are replaced.
											exch.InitialPhrase += " you will remain on tower, where do you want to go. " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.SpokenFreq + ". " + salutation;
											exch.ResponsePhrase = "You will remain on " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.SpokenFreq + " until otherwise instructed.";
											exch.DisplayPhrase += " you will remain on tower, where do you want to go. " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.FrequencyStr + ". " + salutation;
											exch.DisplayResponsePhrase = "You will remain on " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.FrequencyStr + " until otherwise instructed.";
										}
										else
										{
											exch.InitialPhrase += " you will depart VFR, proceed to the training area. " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.SpokenFreq + ". " + salutation;
											exch.ResponsePhrase = "You will remain on " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.SpokenFreq + " until otherwise instructed.";
											exch.DisplayPhrase += " you will depart VFR, proceed to the training area. " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.FrequencyStr + ". " + salutation;
											exch.DisplayResponsePhrase = "You will remain on " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.FrequencyStr + " until otherwise instructed.";
										}
									}
									else
									{
										if (DataMgr.ATCFltPlan.Type == FlightPlanType.IFR)
										{
											exch.InitialPhrase += " you will remain on tower, where do you want to go. Contact " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.SpokenFreq + ". " + salutation;
											exch.ResponsePhrase = "You will remain on " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.SpokenFreq + " until otherwise instructed.";
											exch.DisplayPhrase += " you will remain on tower, where do you want to go. Contact " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.FrequencyStr + ". " + salutation;
											exch.DisplayResponsePhrase = "You will remain on " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.FrequencyStr + " until otherwise instructed.";
										}
										else
										{
											exch.InitialPhrase += " you will depart VFR, proceed to the training area. Contact " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.SpokenFreq + ". " + salutation;
											exch.ResponsePhrase = "You will remain on " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.SpokenFreq + " until otherwise instructed.";
											exch.DisplayPhrase += " you will depart VFR, proceed to the training area. Contact " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.FrequencyStr + ". " + salutation;
											exch.DisplayResponsePhrase = "You will remain on " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.FrequencyStr + " until otherwise instructed.";
										}
										exch.Type = SpeechExchangeType.ControllerChange;
									}
									HandledCalls.Clear();
									return;
								}
							}

							else if (ATCMgr.AssignedController._Type != ATC._Type || (ATCMgr.AssignedController._Type == ATCCtlrType.App_Dep && !new ATCCtlrType[] { ATCCtlrType.Approach, ATCCtlrType.Departure, ATCCtlrType.App_Dep }.Contains(ATC._Type)))
							{
								exch.InitialPhrase += " we are tranferring communcations contact " +
								ATCMgr.AssignedController.SpokenTypeName + " frequency "
								+ ATCMgr.AssignedController.SpokenFreq + ".";
								exch.ResponsePhrase = "You will remain on " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.SpokenFreq + ".";


								exch.DisplayPhrase += " we are tranferring communcations contact " +
								ATCMgr.AssignedController.SpokenTypeName + " frequency "
								+ ATCMgr.AssignedController.FrequencyStr + ".";
								exch.DisplayResponsePhrase = "You will remain on " + ATCMgr.AssignedController.SpokenTypeName + " frequency " + ATCMgr.AssignedController.FrequencyStr + ".";

								// Only the exact lower-case value "social" gets the
								// congratulation; any other ICAO-code value gets the update
								// thanks.
								if (subj.Value == "social")
								{
									exch.InitialPhrase += " congratulations on your flight.";
									exch.DisplayPhrase += " congratulations on your flight.";
								}
								else
								{
									exch.InitialPhrase += " thank you for the update.";
									exch.DisplayPhrase += " thank you for the update.";
								}

								exch.InitialPhrase += "." + salutation;
								exch.DisplayPhrase += "." + salutation;
								exch.Type = SpeechExchangeType.ControllerChange;
								// The new frequency and controller name are persisted through
								// SaveSetting right after the hand-off text is built.
								SaveSetting("ATCFreqStr", ATCMgr.AssignedFreq.ToString());
								SaveSetting("ATCCtrlrName", ATCMgr.AssignedController.SpokenTypeName);
								HandledCalls.Clear();
								return;
							}
						}

						// This is reached when airborne, when no hand-off was needed, or when the
						// center fallback did not return. The pending phrases are closed with a
						// period before the routed handler adds more.
						exch.InitialPhrase += ".";
						exch.DisplayPhrase += ".";

						// A null value is treated as empty and goes to the default case.
						switch (subj.Value ?? "")
						{
							case "city pattern":
								if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.Type == FlightPlanType.IFR)
								{
									InterpretInteraction_IFRRequest(inter, ref exch);
								}
								else
								{
									GenericGreeting(inter, ref exch);
								}
								break;

							case "social":
								GenericGreeting(inter, ref exch);
								break;

							case "ATISLetter":
								// An ATIS letter is only handled here when no information subject
								// is present. The key added here is cleared again before the
								// return below.
								if (inter.GetSubject("information") == null)
								{
									HandledCalls.Add("ATISLetter");
									InterpretInteraction_ATISLetter(inter, ref exch);
								}
								break;

							case "landing":
								InterpretInteraction_Landing(inter, ref exch);
								break;

							default:
								// In the default case an IFR plan, or no plan at all, goes to the
								// IFR request handler; a VFR plan gets the generic greeting.
								if (DataMgr.ATCFltPlan != null)
								{
									if (DataMgr.ATCFltPlan.Type == FlightPlanType.IFR)
									{
										InterpretInteraction_IFRRequest(inter, ref exch);
									}
									else
									{
										GenericGreeting(inter, ref exch);
									}
								}
								else
								{
									InterpretInteraction_IFRRequest(inter, ref exch);
								}
								break;
						}
					}
					HandledCalls.Clear();
					return;
				}
				else
				{
					// Each subject is handled in list order. Since HandledCalls keys are shared
					// across iterations, a later synonym subject, such as exit after exit&land,
					// skips a handler that already ran.
					foreach (PhraseSubject p in inter.Subjects)
					{
						// Names are trimmed and matched case-sensitively, unlike the lower-cased
						// matches above. A null name becomes empty and hits the default case.
						switch ((p.Name ?? "").Trim())
						{
							case "taxi&stop":
								// The controller's full name is appended only when no ATIS subject
								// is present, fewer than four subjects were heard, and an
								// ATCCtrlrName subject exists.
								if (inter.GetSubject("ATIS") == null && inter.Subjects.Count < 4 && inter.GetSubject("ATCCtrlrName") != null)
								{
									exch.InitialPhrase += " at" + ATC.FullName + ".";
									exch.DisplayPhrase += " at" + ATC.FullName + ".";
									Logger.Info("A! - 99999 hrd 999999");
								}
								break;

							case "touch&stop":
							case "touch&go":
								// Touch calls are handled only in the air. The handler also
								// records the STI and touch&stop keys.
								if (!HandledCalls.Contains("STI") && !DataMgr.userAcft.OnGround)
								{
									ClearReadbacks();
									HandledCalls.Add("STI");
									HandledCalls.Add("touch&stop");
									InterpretInteraction_StopandTouch(inter, ref exch);
								}
								break;

							case "pattern entry":
							case "circuit entry":
							case "circuit":
								// The circuit key is removed once the handler returns, so it does
								// not stop a later circuit-type subject in this same loop.
								if (!HandledCalls.Contains("circuit"))
								{
									ClearReadbacks();
									HandledCalls.Add("circuit");
									InterpretInteraction_Circuit(inter, ref exch);
									HandledCalls.Remove("circuit");
								}
								break;

							case "stop&land":
								if (!HandledCalls.Contains("stop&land"))
								{
									ClearReadbacks();
									HandledCalls.Add("stop&land");
									InterpretInteraction_StopandLand(inter, ref exch);
									HandledCalls.Remove("stop&land");
								}
								break;

							case "stop&taxi":
								if (!HandledCalls.Contains("stop&taxi"))
								{
									ClearReadbacks();
									HandledCalls.Add("stop&taxi");
									InterpretInteraction_StopandTaxi(inter, ref exch);
									HandledCalls.Remove("stop&taxi");
								}
								break;

							case "traffic_advisory":
							case "departure":
							case "taxi&land":
							case "ATCFreqStr":
							case "landing&stop":
							case "VFR":
							case "land_before":
								// All seven names share one trafficadv key, so only the first of
								// them is handled. The whole group is skipped when a taxi subject
								// is also present.
								if (!HandledCalls.Contains("trafficadv") && inter.GetSubject("taxi") == null)
								{
									ClearReadbacks();
									HandledCalls.Add("trafficadv");
									InterpretInteraction_TrafficAdvisory(inter, ref exch);
								}
								break;

							case "extend downwind":
								// This case checks the extendbase and taxi keys but adds no key of
								// its own.
								if (!HandledCalls.Contains("extendbase") && !HandledCalls.Contains("taxi"))
								{
									ClearReadbacks();
									InterpretInteraction_ExtendBase(inter, ref exch);
								}
								break;

							case "LAHSO":
								if (!HandledCalls.Contains("lahso"))
								{
									ClearReadbacks();
									HandledCalls.Add("lahso");
									InterpretInteraction_LAHSO(inter, ref exch);
								}
								break;

							case "squawk":
								if (HandledCalls.Contains("squawk"))
									break;

								// A squawk is ignored on the ground when a line-up subject was
								// also heard.
								if (DataMgr.userAcft.OnGround && (inter.GetSubject("line up") != null || inter.GetSubject("line up and wait") != null))
									break;

								ClearReadbacks();
								// The squawk key is recorded before the phrase check, so a reply
								// that already says "squawking" still marks the squawk as handled
								// without calling its handler.
								HandledCalls.Add("squawk");
								if (!exch.InitialPhrase.Contains("squawking"))
								{
									InterpretInteraction_Squawk(inter, ref exch);
								}
								break;

							case "alt_ch":
								if (!HandledCalls.Contains("alt_ch"))
								{
									ClearReadbacks();
									HandledCalls.Add("alt_ch");
									InterpretInteraction_AltitudeChange(inter, ref exch);
								}
								break;

							case "abort_request":
								if (!HandledCalls.Contains("abort_request"))
								{
									ClearReadbacks();
									HandledCalls.Add("abort_request");
									InterpretInteraction_AbortRequest(inter, ref exch);
								}
								break;

							case "request_request":
								if (!HandledCalls.Contains("request_request"))
								{
									ClearReadbacks();
									HandledCalls.Add("request_request");
									InterpretInteraction_RequestRequest(inter, ref exch);
								}
								break;

							case "cut crosswind":
								if (!HandledCalls.Contains("cut crosswind"))
								{
									ClearReadbacks();
									HandledCalls.Add("cut crosswind");
									// The full text, lower-cased, is searched for "entering left
									// upwind". When found, a fixed continue-left-traffic reply
									// replaces the cut-crosswind handler.
									if (inter.FullText.ToLower().Contains("entering left upwind"))
									{
										exch.InitialPhrase += " Yes sir, continue left traffic.";
										exch.DisplayPhrase += " Yes sir, continue left traffic.";
									}
									else
									{
										InterpretInteraction_CutCrossWind(inter, ref exch);
									}
								}
								break;

							case "cut upwind":
							case "cut downwind":
								// Cutting upwind or downwind is answered only in the air, and not
								// after an ATIS letter has been handled in this pass.
								if (!HandledCalls.Contains("ATISLetter") && !HandledCalls.Contains("cutwind") && !DataMgr.userAcft.OnGround)
								{
									ClearReadbacks();
									HandledCalls.Add("cutwind");
									InterpretInteraction_CutDownWind(inter, ref exch);
								}
								break;

							case "exit":
							case "exit&land":
								if (!HandledCalls.Contains("exit&land") && DataMgr.userAcft.OnGround)
								{
									// A plain exit subject is always read back, while exit&land
									// needs a non-empty value. Both share the exit&land key and
									// apply only on the ground.
									if ((p.Name == "exit") || !string.IsNullOrEmpty(p.Value))
									{
										ClearReadbacks();
										HandledCalls.Add("exit&land");
										ReadBack_Exit(inter, ref exch);
									}
								}
								break;

							case "exit&stop":
								if (!HandledCalls.Contains("exit&stop") && !HandledCalls.Contains("exit&land") && DataMgr.userAcft.OnGround)
								{
									// The exit-and-stop readback is skipped when the reply already
									// mentions a ramp, matched case-insensitively. The exit&stop
									// key is then not recorded either.
									if (exch.InitialPhrase.IndexOf("ramp", StringComparison.OrdinalIgnoreCase) < 0)
									{
										ClearReadbacks();
										HandledCalls.Add("exit&stop");
										ReadBack_ExitandStop(inter, ref exch);
									}
								}
								break;

							case "depart":
							case "request_departure":
								if (!HandledCalls.Contains("depart"))
								{
									// A departure request made in the air is ignored and leaves
									// the depart key unset.
									if (DataMgr.userAcft.OnGround)
									{
										ClearReadbacks();
										HandledCalls.Add("depart");
										InterpretInteraction_Takeoff(inter, ref exch);
									}
								}
								break;

							case "request_to_cross_runway":
								if (!HandledCalls.Contains("request_to_cross_runway") && DataMgr.userAcft.OnGround)
								{
									ClearReadbacks();
									HandledCalls.Add("request_to_cross_runway");
									ReadBack_CrossingRunway(inter, ref exch);
								}
								break;

							case "cross runway":
								if (!HandledCalls.Contains("holdpos") && DataMgr.userAcft.OnGround)
								{
									ClearReadbacks();
									HandledCalls.Add("holdpos");
									InterpretInteraction_HoldingPosition(inter, ref exch);
								}
								break;

							case "line up":
							case "line up and wait":
								if (!HandledCalls.Contains("line up") && DataMgr.userAcft.OnGround && inter.GetSubject("landing") == null)
								{
									ClearReadbacks();
									HandledCalls.Add("line up");
									InterpretInteraction_LineUp(inter, ref exch);
								}
								break;

							case "holding position":
								// Holding position is skipped when a crossing or landing subject
								// is present, and it needs a runway subject. This case does not
								// call ClearReadbacks and does not check HandledCalls first.
								if (inter.GetSubject("cross sign") != null || inter.GetSubject("cross runway") != null || inter.GetSubject("landing") != null)
									break;

								if (inter.GetSubject("runway") == null)
									break;

								// The runway is looked up on Airport by the name found in the
								// interaction. A different runway, or none found, leads to
								// holding-position handling.
								DataModel.Runway runway = Airport.GetRunway(inter.GetRunwayName());
								if (runway != null && runway.Name == ATCMgr.AssignedRunway.Name)
								{
									// On the assigned runway, an aircraft near the departure
									// takeoff position is treated as lining up. Farther than 0.4
									// from the runway's takeoff position, as DistanceTo measures
									// it, it holds position. In between, nothing is added.
									if (DataMgr.userAcft.NearTakeoffPosition(ATCMgr.AssignedDepartureRunway))
									{
										HandledCalls.Add("line up");
										InterpretInteraction_LineUp(inter, ref exch);
									}
									else if (DataMgr.userAcft.DistanceTo(runway.TakeoffPosition, true) > 0.4)
									{
										HandledCalls.Add("holdpos");
										InterpretInteraction_HoldingPosition(inter, ref exch);
									}
								}
								else
								{
									HandledCalls.Add("holdpos");
									InterpretInteraction_HoldingPosition(inter, ref exch);
								}
								break;

							case "landing":
								if (!HandledCalls.Contains("landing"))
								{
									ClearReadbacks();
									HandledCalls.Add("landing");
									InterpretInteraction_Landing(inter, ref exch);
								}
								break;

							case "events":
								if (!HandledCalls.Contains("events"))
								{
									ClearReadbacks();
									HandledCalls.Add("events");
									InterpretInteraction_Events(inter, ref exch);
								}
								break;

							case "ATIS":
								if (!HandledCalls.Contains("atisrequest"))
								{
									ClearReadbacks();
									HandledCalls.Add("atisrequest");
									InterpretInteraction_ATIS(inter, ref exch);
								}
								break;

							case "information":
								if (!HandledCalls.Contains("information"))
								{
									ClearReadbacks();
									HandledCalls.Add("information");
									// The request value picks the ATIS readback or the
									// city-pattern handler.
									PhraseSubject request = inter.GetSubject("request");
									PhraseSubject atisLetter = inter.GetSubject("ATISLetter");
									if (request != null && !string.IsNullOrEmpty(request.Value))
									{
										switch (request.Value ?? "")
										{
											case "ATISLetter":
												InterpretInteraction_ATISReadback(inter, ref exch);
												break;

											case "city pattern":
												InterpretInteraction_CityPattern(inter, ref exch);
												break;
										}
									}

									// The atisreadback key stops the ATISLetter case from
									// answering the same letter later in this loop.
									if (atisLetter != null)
									{
										HandledCalls.Add("atisreadback");
										InterpretInteraction_ATISReadback(inter, ref exch);
									}
								}
								break;

							case "ATISLetter":
								// An ATIS letter is left to the information case whenever an
								// information subject was heard.
								if (!HandledCalls.Contains("ATISLetter") && !HandledCalls.Contains("atisreadback") && inter.GetSubject("information") == null)
								{
									ClearReadbacks();
									HandledCalls.Add("ATISLetter");
									InterpretInteraction_ATISLetter(inter, ref exch);
								}
								break;

							case "Proceed To":
							case "proceed direct":
								// Proceed-to calls are ignored when the same transmission carries
								// a landing, line-up, hold, depart or touch-and-go subject. They
								// are handled only in the air, under the Freqchange key.
								if (!inter.Subjects.Any(s => s.Name == "landing")
									&& !inter.Subjects.Any(s => s.Name == "line up")
									&& !inter.Subjects.Any(s => s.Name == "holding position")
									&& !inter.Subjects.Any(s => s.Name == "depart")
									&& !inter.Subjects.Any(s => s.Name == "touch&go"))
								{
									if (!HandledCalls.Contains("Freqchange") && !DataMgr.userAcft.OnGround)
									{
										HandledCalls.Add("Freqchange");
										this.InterpretInteraction_ProceedTo(inter, ref exch);
									}
								}
								break;

							default:
								break;
						}
					}
				}
				// HandledCalls is emptied after the per-subject loop; the IcaoCode path
				// empties it before each of its returns.
				HandledCalls.Clear();
			}
		}
	}
}
