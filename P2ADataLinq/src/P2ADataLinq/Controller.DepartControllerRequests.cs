/*
 * Handles two spoken departure exchanges for the controller: a pilot asking to be handed to
 * departure, and a pilot checking in with the departure station. Both read named subjects from the
 * recognized SpeechInteraction and append spoken and display text to the SpeechExchange passed by
 * reference. They also update shared state in DataMgr (flight state, ATC flight plan) and ATCMgr
 * (assigned altitudes, last reported values). Either may refresh the plan's next waypoint by
 * handing a re-targeted clone to the plan manager before issuing altitudes through
 * CheckAssignedAltitude and SpeakAssignment.
 */
#region Using Directives

using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Linq;

#endregion

namespace P2ADataLinq {
	public partial class Controller : NotifyPropertyChangedBase {

		#region Constants (None)
		#endregion

		#region Delegates (None)
		#endregion

		#region Fields (None)
		#endregion

		#region Properties (None)
		#endregion

		#region Constructors (None)
		#endregion

		#region Destructors (None)
		#endregion

		#region Methods

		/// <summary>
		/// Handles a pilot's request to go to departure. It either redirects to this station or
		/// checks the flight state, refreshes the plan, possibly issues a new altitude or STAR
		/// clearance, and reads back the assignment.
		/// </summary>
		private void HandleControllerDepartRequested(SpeechInteraction request, ref Speech.SpeechExchange speechExch) {
			classLogger.Info("Entering.");

			var speechSubject = request.GetSubject("Departure");
			if (speechSubject != null) {
				if (!string.IsNullOrEmpty(speechSubject.Value)) {
					// Enum.Parse throws ArgumentException when the spoken value is not a defined
					// ATCCtlrType name.
					var expectedCtlrType = (ATCCtlrType)Enum.Parse(typeof(ATCCtlrType), speechSubject.Value);
					// When this station is not Center-equivalent, the pilot is only told it is
					// being contacted and nothing else changes.
					if(this.ATC.IsEquivalentType(ATCCtlrType.Center, false) == false) {
						classLogger.Info("Handling a request to departure control.");
						speechExch.InitialPhrase += " Contacting " + this.ATC.FullName + ".";
						speechExch.DisplayPhrase += " Contacting " + this.ATC.FullName + ".";
						return;
					}
				}
			}

			// Everything below reads the user aircraft, so the handler does nothing without it.
			if (DataMgr.userAcft == null) {
				return;
			}

			if (!DataMgr.userAcft.VFRFlightFollowingActivated) {

				// Without flight following an ATC plan is required, and the exchange ends with an
				// apology if there is none.
				if (DataMgr.ATCFltPlan == null) {
					speechExch.InitialPhrase += " Sorry, unable to find any active flight plans for you at this time.";
					speechExch.DisplayPhrase += " Sorry, unable to find any active flight plans for you at this time.";
					return;
				}

				// Handle situation where the radio station has already been changed
				// but we haven't updated the flight plan yet so it still thinks
				// its already active even tho it's not.
				if (P2ASIM.IsConnected) {
					// A plan with no next waypoint, or a state still Initialized or EnRouteVFR, is
					// re-targeted to the waypoint nearest the aircraft's current position.
					if (DataMgr.ATCFltPlan.NextWpt == null || new[] {
						FlightState.Initialized, FlightState.EnRouteVFR
					}.Contains(DataMgr.FltStateMgr.State)) {
						// The nearest waypoint is recomputed on a clone, which is handed back to
						// the plan manager.
						var newFlightPlan = DataMgr.ATCFltPlan.Clone();
						newFlightPlan.SetNearestActiveWpt(DataMgr.userAcft.Position);
						DataMgr.fltPlanMgr.SetATCFltPlan(newFlightPlan);
					}
				}

				if (DataMgr.ATCFltPlan.Type == FltPlanType.IFR) {
					// States before or at IFR departure can be promoted to en route, while states
					// outside both lists are refused a station change.
					if (new[] {
						FlightState.Initialized, FlightState.TakeoffIFR, FlightState.DepartureIFR,
						FlightState.FlightPlanDelivered
					}.Contains(DataMgr.FltStateMgr.State)) {
						// This is just a fail-safe because the ConnectedHandler should
						// update the flight state from its current evaluation of Initialized
						// to EnRouteIFR once its able to evaluate using it aircraft positon-based
						// criteria.
						if (DataMgr.userAcft.RadarContact == true) {
							// Promotion needs radar contact and a plan that is filed, activated or
							// delivered; the flight state and plan state are set together.
							if (DataMgr.ATCFltPlan.IsFiled || DataMgr.ATCFltPlan.IsActivated || DataMgr.ATCFltPlan.IsDelivered) {
								DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
								DataMgr.ATCFltPlan.State = FltPlanState.Activated;
							}
						}
					}
					else if (!new[] {
						FlightState.EnRouteIFR, FlightState.VectoredVisualApproach, FlightState.IFRVectoredArrival,
						FlightState.STARArrival, FlightState.STARDescent, FlightState.IFRDescent,
						FlightState.ClearedForApproach, FlightState.APPRDescent, FlightState.TODDescent
					}.Contains(DataMgr.FltStateMgr.State)) {
						speechExch.InitialPhrase += " you haven't been cleared to change stations yet.";
						speechExch.DisplayPhrase += " you haven't been cleared to change stations yet.";
						return;
					}
				}

				// These values are stored as the pilot's last report for later comparisons by
				// ATCMgr.
				ATCMgr.LastReportedAltitude = DataMgr.userAcft.AltMSL;
				ATCMgr.LastReportedHeading = DataMgr.userAcft.MagHeading;
				ATCMgr.PositionWhenAssignedLastATCCenter = DataMgr.userAcft.Position;
			}
			else {
				// This accommodates the scenario where where the aircraft
				// was already airborne and tuned to this frequency yet still
				// hasn't been simulated to the runway because the SIM has detected the
				// aircraft to be not close to the runway. Therefore the actual short-flight
				// leg to departure won't be simulated and, therefore, flight of state will
				// not update to reflect this. Once the simulator is actuall simulatinf the aircraft
				// on the ground, the state will flip from IFR to VFR probably on the next SIM cycle,
				// there's no point in changing all this here.
				DataMgr.FltStateMgr.State = FlightState.EnRouteVFRFlightFollow;

				// Under flight following, the state is forced to EnRouteVFRFlightFollow, and only
				// a filed plan is activated here; without one the pilot gets just a greeting.
				var flightPlanActivated = false;
				if (DataMgr.ATCFltPlan != null) {
					if (DataMgr.ATCFltPlan.IsFiled) {
						DataMgr.ATCFltPlan.State = FltPlanState.Activated;
						flightPlanActivated = true;
					}
				}

				// A greeting is added only when the initial phrase holds a valid call sign.
				if (!flightPlanActivated) {
					if (CallSignMgr.CallSignIsValid(speechExch.InitialPhrase)) {
						speechExch.InitialPhrase += P2ADataLinq.Data.SpeechGenerator.SpokenRandomGreeting();
						speechExch.DisplayPhrase += P2ADataLinq.Data.SpeechGenerator.SpokenRandomGreeting();
					}

					return;
				}
			}

			// Handle situation where the radio station has already been changed
			// but we haven't updated the the flight plan yet so it still thinks
			// its already active even tho it's not.
			if (P2ASIM.IsConnected) {
				// Both earlier branches guarantee ATCFltPlan is non-null by this point, so it can
				// be dereferenced directly.
				if (DataMgr.ATCFltPlan.NextWpt == null) {
					var newFlightPlan = DataMgr.ATCFltPlan.Clone();
					newFlightPlan.SetNearestActiveWpt(DataMgr.userAcft.Position);
					DataMgr.fltPlanMgr.SetATCFltPlan(newFlightPlan);
				}
			}

			// Altitude handling runs only toward a non-airport waypoint and outside STAR or
			// top-of-descent states; otherwise a requested descent may be handled.
			if (DataMgr.ATCFltPlan.NextWpt != null
				&& DataMgr.ATCFltPlan.NextWpt.Type != WptType.Airport
				&& !new[] {
					FlightState.STARDescent, FlightState.STARArrival, FlightState.TODDescent
				}.Contains(DataMgr.FltStateMgr.State)) {

				// A new altitude is issued only en route under IFR, when the pilot did not request
				// one and a pending NewAssignedAltitude differs from AssignedAltitude.
				if (DataMgr.FltStateMgr.State == FlightState.EnRouteIFR && request.GetSubject("RequestedAltitude") == null &&
					ATCMgr.NewAssignedAltitude != ATCMgr.AssignedAltitude) {
					this._issuingNewAltitude = true;
					var altSubj = request.GetSubject("NewAltitude");
					var metreAltSubj = request.GetSubject("NewAltitude_Meters");

					// Zero means the subject was missing or empty; a non-zero metric value takes
					// precedence over the imperial one below.
					var altitudeImperial = 0;
					var altitudeMetric = 0;
					if (metreAltSubj != null) {
						if (!string.IsNullOrEmpty(metreAltSubj.Value)) {
							altitudeMetric = Data.SpeechGenerator.SpokenAltitudeToInteger(metreAltSubj.Value);
						}
					}
					if (altSubj != null) {
						if (!string.IsNullOrEmpty(altSubj.Value)) {
							altitudeImperial = Data.SpeechGenerator.SpokenAltitudeToInteger(altSubj.Value);
						}
					}

					// An unset assignment is seeded from the plan's cruise altitude, or else from
					// the spoken metric or imperial value.
					if (ATCMgr.AssignedAltitude == 0) {
						if (DataMgr.ATCFltPlan != null) {
							if (DataMgr.ATCFltPlan.CruiseAltitude > 0) {
								ATCMgr.AssignedAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
							}
							else {
								if (altitudeMetric > 0) {
									ATCMgr.AssignedAltitude = altitudeMetric;
								}
								else {
									ATCMgr.AssignedAltitude = altitudeImperial;
								}
							}
						}
					}
					// Example: NewAssigned 10000, Assigned 0, cruise 10000 seeds Assigned to
					// 10000; a spoken 6000 with no metric differs, NewAssigned equals Assigned,
					// and with no SID constraint Assigned drops to 9000.
					if ((altitudeImperial != ATCMgr.AssignedAltitude && altitudeMetric == 0) ||
						(altitudeMetric > 0 && altitudeMetric != ATCMgr.AssignedAltitude)) {

						if (ATCMgr.NewAssignedAltitude == ATCMgr.AssignedAltitude) {
							if (ATCMgr.AssignedSID == null
								|| ATCMgr.AssignedSID.GetNextAtOrBelowAltConstrainedWpt(DataMgr.ATCFltPlan.NextWpt) == null) {
								// The step down is skipped when the assigned SID still has an
								// at-or-below altitude constraint ahead of the next waypoint.
								ATCMgr.AssignedAltitude -= 1000;
							}
						}
					}
					// The flag stays set only for the duration of this call.
					this.CheckAssignedAltitude(ref speechExch, true, false, false, false);
					this._issuingNewAltitude = false;
				}
			}
			else if (request.GetSubject("RequestedDescent") != null || request.GetSubject("ExpectedWaypoint") != null) {
				// Descent was requested.
				var arrSubj = request.GetSubject("RequestedDescent");
				// RequestedDescent wins over ExpectedWaypoint when both are present.
				if (arrSubj == null) {
					arrSubj = request.GetSubject("ExpectedWaypoint");
				}
				if (arrSubj != null) {
					if (!string.IsNullOrEmpty(arrSubj.Value)) {
						if (DataMgr.ATCFltPlan.ActiveSTAR != null) {
							// UnspokenText markers are stripped from both names so that only
							// spoken text is compared.
							var starTranName = DataMgr.ATCFltPlan.ActiveSTAR.SpokenName.Replace(Data.ApplicationConstants.UnspokenText, "");
							if (starTranName == null) {
								starTranName = "";
							}
							var requestedName = arrSubj.Value.Replace(Data.ApplicationConstants.UnspokenText, "");
							if (requestedName == null) {
								requestedName = "";
							}
							// Contains is a substring match, so a request that is empty after
							// stripping always matches and adds nothing.
							if (!starTranName.Contains(requestedName)) {

								var starName = DataMgr.ATCFltPlan.ActiveSTAR.FullName.Replace(Data.ApplicationConstants.UnspokenText, "");
								if (starName == null) {
									starName = "";
								}
								var requestedSTARName = arrSubj.Value.Replace(Data.ApplicationConstants.UnspokenText, "");
								if (requestedSTARName == null) {
									requestedSTARName = "";
								}
								// The clearance is added only when the request matches neither the
								// STAR's spoken name nor its full name.
								if (!starName.Contains(requestedSTARName)) {
									speechExch.InitialPhrase += " Request cleared for the " + DataMgr.ATCFltPlan.ActiveSTAR.FullName + ".";
									speechExch.DisplayPhrase += " Request cleared for the " + DataMgr.ATCFltPlan.ActiveSTAR.FullName + ".";
									// An empty response gets the clearance as its opening
									// sentence; otherwise a descend-via sentence is appended.
									if (speechExch.ResponsePhrase.Length == 0) {
										speechExch.ResponsePhrase = "Cleared for the " + DataMgr.ATCFltPlan.ActiveSTAR.FullName + ".";
										speechExch.DisplayResponsePhrase = "Cleared for the " + DataMgr.ATCFltPlan.ActiveSTAR.FullName + ".";
									}
									else {
										speechExch.ResponsePhrase += " descend via the " + DataMgr.ATCFltPlan.ActiveSTAR.FullName + ".";
										speechExch.DisplayResponsePhrase += " descend via the " + DataMgr.ATCFltPlan.ActiveSTAR.FullName + ".";
									}
								}
							}
						}
					}
				}

			}

			// Because && binds tighter than ||, an aircraft below the transition level always gets
			// the readback; the phrase checks apply only when the assigned altitude alone is below
			// it.
			if (DataMgr.userAcft.AltMSL < this.TransitionFlightLevelAltitude
				|| ATCMgr.AssignedAltitude < this.TransitionFlightLevelAltitude && !speechExch.InitialPhrase.Contains("flight level") && !speechExch.InitialPhrase.ToLower().Contains("descent to")) {
				if (string.IsNullOrEmpty(speechExch.ResponsePhrase)) {
					speechExch.ResponsePhrase = "Roger.";
					speechExch.DisplayResponsePhrase = "Roger.";
				}
				this.SpeakAssignment(ref speechExch, false, null, false, false);
			}

			if (CallSignMgr.CallSignIsValid(speechExch.InitialPhrase)) {
				speechExch.InitialPhrase += P2ADataLinq.Data.SpeechGenerator.SpokenRandomGreeting();
				speechExch.DisplayPhrase += P2ADataLinq.Data.SpeechGenerator.SpokenRandomGreeting();
			}
		}

		/// <summary>
		/// Handles a pilot checking in with departure. It assigns this controller when none is set,
		/// acknowledges, and sets IFR or VFR flight-following departure state, issuing altitudes
		/// for an IFR plan.
		/// </summary>
		private void HandleDepartControllerReqReceived(SpeechInteraction request, ref Speech.SpeechExchange speechExch) {
			classLogger.Info("Entering.");

			var speechSubject = request.GetSubject("Departure");
			if (speechSubject != null) {
				if (!string.IsNullOrEmpty(speechSubject.Value)) {
					// Enum.Parse throws ArgumentException for a value that is not a defined
					// ATCCtlrType name.
					var expectedCtlrType = (ATCCtlrType)Enum.Parse(typeof(ATCCtlrType), speechSubject.Value);
					// A requested type outside the departure, approach and radar types is answered
					// only with a contacting phrase.
					if (new[] { ATCCtlrType.Departure, ATCCtlrType.Twr_Dep, ATCCtlrType.App_Dep, ATCCtlrType.RadarDirector, ATCCtlrType.RadarControl, ATCCtlrType.Approach }.Contains(expectedCtlrType) == false) {
						speechExch.InitialPhrase += " Contacting " + this.ATC.FullName + ".";
						speechExch.DisplayPhrase += " Contacting " + this.ATC.FullName + ".";
						classLogger.Info("Exiting.  Request forwarded to appropriate departure station.");
						return;
					}
				}
			}

			// The return value of AssignController is not used.
			if (ATCMgr.AssignedController == null) {
				var returnValue = ATCMgr.AssignController(this.ATC);
			}

			if (DataMgr.ATCFltPlan == null) {
				speechExch.InitialPhrase += " Sorry, unable to find any active flight plans for you at this time.";
				speechExch.DisplayPhrase += " Sorry, unable to find any active flight plans for you at this time.";
				return;
			}

			// Roger is the default response, and earlier or later steps may append to it.
			if (string.IsNullOrEmpty(speechExch.ResponsePhrase)) {
				speechExch.ResponsePhrase = "Roger.";
				speechExch.DisplayResponsePhrase = "Roger.";
			}

			ATCMgr.LastReportedAltitude = DataMgr.userAcft.AltMSL;
			ATCMgr.LastReportedHeading = DataMgr.userAcft.MagHeading;

			// This check uses TransitionAltitude rather than the TransitionFlightLevelAltitude
			// used when departure is requested.
			if (DataMgr.userAcft.AltMSL < this.TransitionAltitude) {
				if (!speechExch.InitialPhrase.Contains("flight level")) {
					if (!speechExch.InitialPhrase.ToLower().Contains("descent to")) {
						this.SpeakAssignment(ref speechExch, false, null, false, false);
					}
				}
			}

			// IFR altitude handling runs only for a plan that is delivered, filed or activated; a
			// VFR plan without flight following makes no change.
			if (new[] {
				FltPlanState.Delivered, FltPlanState.Filed, FltPlanState.Activated
			}.Contains(DataMgr.ATCFltPlan.State) && DataMgr.ATCFltPlan.Type == FltPlanType.IFR) {
				// Handle situation where the radio station has already been changed
				// but we haven't updated the the flight plan yet so it still thinks
				// its already active even tho it's not.
				if (P2ASIM.IsConnected) {
					if (DataMgr.ATCFltPlan.NextWpt == null || new[] {
						FlightState.Initialized, FlightState.EnRouteVFR
					}.Contains(DataMgr.FltStateMgr.State)) {
						var newFlightPlan = DataMgr.ATCFltPlan.Clone();
						newFlightPlan.SetNearestActiveWpt(DataMgr.userAcft.Position);
						DataMgr.fltPlanMgr.SetATCFltPlan(newFlightPlan);
					}
				}

				// When the next assignment is still the cruise altitude, an intermediate altitude
				// for the next waypoint replaces NewAssignedAltitude if it is positive.
				if (ATCMgr.NextAssignedAltitude == DataMgr.ATCFltPlan.CruiseAltitude) {
					var newAltiAssignment = ATCMgr.CalcNextAltitudeAssignment(DataMgr.ATCFltPlan.NextWpt);
					if (newAltiAssignment > 0) {
						ATCMgr.NewAssignedAltitude = newAltiAssignment;
					}
				}

				// The flag is cleared only inside the branch below, so it remains set when the
				// pilot requested an altitude.
				this._issuingNewAltitude = true;
				var newAlt = request.GetSubject("NewAltitude");
				var desiredAlt = request.GetSubject("DesiredAltitude");
				// DesiredAltitude feeds imperialAlt and NewAltitude feeds metricAlt; zero means
				// the subject was missing or empty.
				if (request.GetSubject("RequestedAltitude") == null) {
					var metricAlt = 0;
					var imperialAlt = 0;
					if (desiredAlt != null) {
						if (!string.IsNullOrEmpty(desiredAlt.Value)) {
							imperialAlt = Data.SpeechGenerator.SpokenAltitudeToInteger(desiredAlt.Value);
						}
					}
					if (newAlt != null) {
						if (!string.IsNullOrEmpty(newAlt.Value)) {
							metricAlt = Data.SpeechGenerator.SpokenAltitudeToInteger(newAlt.Value);
						}
					}

					if (DataMgr.ATCFltPlan != null) {
						// A NewAltitude equal to the cruise altitude becomes the assignment
						// directly.
						if (DataMgr.ATCFltPlan.CruiseAltitude == metricAlt) {
							ATCMgr.AssignedAltitude = metricAlt;
						}
						else {
							// Example: Assigned 8000 and NewAssigned 8000 with a spoken 6000 and
							// no desired altitude lowers Assigned to 7000.
							if ((metricAlt != ATCMgr.AssignedAltitude && imperialAlt == 0) ||
								(imperialAlt > 0 && imperialAlt != ATCMgr.AssignedAltitude)) {
								if (ATCMgr.NewAssignedAltitude == ATCMgr.AssignedAltitude) {
									ATCMgr.AssignedAltitude -= 1000;
								}
							}
						}
					}

					// An unset NewAssignedAltitude falls back to the current assignment, or both
					// fall back to the cruise altitude.
					if (ATCMgr.NewAssignedAltitude == 0) {
						if (ATCMgr.AssignedAltitude > 0) {
							ATCMgr.NewAssignedAltitude = ATCMgr.AssignedAltitude;
						}
						else {
							ATCMgr.NewAssignedAltitude = DataMgr.ATCFltPlan.CruiseAltitude;
							ATCMgr.AssignedAltitude = ATCMgr.NewAssignedAltitude;
						}
					}

					this.CheckAssignedAltitude(ref speechExch, false, false, false, false);
					this._issuingNewAltitude = false;
				}

				// The IFR departure state is set whether or not an altitude was issued.
				DataMgr.FltStateMgr.State = FlightState.DepartureIFR;
			}
			else if (DataMgr.ATCFltPlan.Type == FltPlanType.VFR) {
				// A VFR plan changes state only when flight following is active;
				// DepartureResponses runs first and its return value is ignored.
				if (DataMgr.userAcft.VFRFlightFollowingActivated) {
					DataMgr.FltStateMgr.State = FlightState.DepartureVFRFlightFollowing;
					var ignore = this.DepartureResponses(ref speechExch, null);
					speechExch.InitialPhrase += " VFR flight following, request has been noted.";
					speechExch.DisplayPhrase += " VFR flight following, request has been noted.";
				}
			}
		}
		#endregion

		#region Event Handling (None)
		#endregion

		#region Initialization (None)
		#endregion
	}
}
