/*
 * Checks a pilot's spoken readback of altitude, speed, altimeter setting or heading against what
 * the controller expects and, on a mismatch, adds a corrective instruction to the outgoing
 * transmission. Each method looks up a phrase subject on the recognized request, compares its
 * spoken value with an entry in _expectedReadback or with ATCMgr state, and writes the correction
 * into the transmission passed by ref. Corrections are recorded through updatedControllerData and
 * addRequestATC. Entries that have been checked are dropped through cleanupControllerData and
 * cleanupFMSWatcher, so the next readback starts without them.
 */
using System;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
	public partial class Controller : NotifyPropertyChangedBase
	{
		/// <summary>
		/// Acts only for the listed controller types. The first subject found, in the order
		/// cleared_alt, maintain_alt, descend_alt, climb_alt, flight_level, supplies the readback,
		/// and the method returns quietly when none is present.
		/// </summary>
		private void AdviseAltitudeMethod(SpeechInteraction request, ref Speech.SpeechExchange transmission, bool lenientCategoryMatch)
		{
			classLogger.Info("AdviseAltitudeMethod");
			if (new P2AEnums.ATCCtlrType[] {P2AEnums.ATCCtlrType.Tower, P2AEnums.ATCCtlrType.Ground, P2AEnums.ATCCtlrType.Info_Twr, P2AEnums.ATCCtlrType.Twr_Dep, P2AEnums.ATCCtlrType.Twr_Apr, P2AEnums.ATCCtlrType.Twr_Uni, P2AEnums.ATCCtlrType.Departure, P2AEnums.ATCCtlrType.ClearanceDelivery, P2AEnums.ATCCtlrType.Approach, P2AEnums.ATCCtlrType.Center, P2AEnums.ATCCtlrType.RadarControl, P2AEnums.ATCCtlrType.RadarDirector, P2AEnums.ATCCtlrType.App_Dep, P2AEnums.ATCCtlrType.Clr_Gnd_Twr, P2AEnums.ATCCtlrType.Clr_Twr, P2AEnums.ATCCtlrType.Gnd_Twr, P2AEnums.ATCCtlrType.Operations, P2AEnums.ATCCtlrType.Clr_Gnd}.Contains(ATC._Type))
			{
				PhraseSubject subject = request.GetSubject("cleared_alt");
				if (subject == null)
				{
					subject = request.GetSubject("maintain_alt");
				}
				if (subject == null)
				{
					subject = request.GetSubject("descend_alt");
				}
				if (subject == null)
				{
					subject = request.GetSubject("climb_alt");
				}
				if (subject == null)
				{
					subject = request.GetSubject("flight_level");
				}
				if (subject == null)
				{
					return;
				}
				// Falls back to ATCMgr.AssignedAltitude, but an expected cleared_alt entry wins
				// over descend_alt. The chosen entry is removed before it is converted, so it is
				// consumed even when the method returns early below.
				int assignedAlt = ATCMgr.AssignedAltitude;
				if (this._expectedReadback.ContainsKey("cleared_alt"))
				{
					string value = this._expectedReadback["cleared_alt"];
					this.cleanupControllerData("cleared_alt");
					assignedAlt = Conversions.ToInteger(value);
					this.cleanupFMSWatcher("cleared_alt");
				}
				else if (this._expectedReadback.ContainsKey("descend_alt"))
				{
					string descendAlt = this._expectedReadback["descend_alt"];
					this.cleanupControllerData("descend_alt");
					assignedAlt = Conversions.ToInteger(descendAlt);
					this.cleanupFMSWatcher("descend_alt");
				}
				// Zero means there is no altitude to correct against.
				if (assignedAlt == 0)
				{
					return;
				}
				// A readback that equals the top altitude of the next at-or-below constrained SID
				// waypoint is accepted. This check applies only while the next flight plan
				// waypoint belongs to the SID.
				int sidConstraintAlt = 0;
				if (DataMgr.ATCFltPlan.NextWpt != null)
				{
					if (DataMgr.ATCFltPlan.NextWpt.OwnerType == P2AEnums.WptOwnerType.SID)
					{
						if (ATCMgr.AssignedSID != null)
						{
							Wpt nextAtOrBelowAltConstrainedWpt = ATCMgr.AssignedSID.GetNextAtOrBelowAltConstrainedWpt(DataMgr.ATCFltPlan.NextWpt);
							if (nextAtOrBelowAltConstrainedWpt != null)
							{
								sidConstraintAlt = nextAtOrBelowAltConstrainedWpt.TopAltitude;
							}
						}
					}
				}
				if (subject != null)
				{
					if (!string.IsNullOrEmpty(subject.Value))
					{
						int readbackAlt = SpeechGenerator.SpokenAltitudeToInteger(subject.Value);
						// Small values are read as hundreds of feet. For example, 80 becomes 8000
						// and 350 becomes 35000, while 5000 is left unchanged.
						if (readbackAlt < 600)
						{
							readbackAlt *= 100;
						}
						// For example, with 7000 assigned and no SID constraint, a readback of
						// 6000 produces "Maintain" plus the phonetic form of 7000. A readback of
						// zero is never corrected.
						if (readbackAlt > 0 && readbackAlt != sidConstraintAlt && readbackAlt != assignedAlt)
						{
							string item = "Maintain " + SpeechGenerator.GenerateAltitudePhonetic(assignedAlt, this.TransitionAltitude, null, false);
							this.updatedControllerData("cleared_alt", assignedAlt.ToString());
							this.addRequestATC("cleared_alt", item);
							// During a readback correction the data is still recorded, but nothing
							// is spoken. Otherwise InitialPhrase is appended to, while
							// DisplayPhrase is replaced.
							if (!this._correctingReadback)
							{
								transmission.InitialPhrase += item;
								transmission.DisplayPhrase = "Maintain " + SpeechGenerator.AltitudeDisplay(assignedAlt, this.TransitionAltitude, true);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Works for the listed controller types, or once the flight plan has been delivered and a
		/// cleared_alt readback error is pending. Any other case gets the "unable to assist" text
		/// instead.
		/// </summary>
		private void AdviseClimbDescentMethod(SpeechInteraction request, ref Speech.SpeechExchange transmission)
		{
			classLogger.Info("AdviseClimbDescentMethod");
			if (new P2AEnums.ATCCtlrType[] {P2AEnums.ATCCtlrType.Center, P2AEnums.ATCCtlrType.RadarControl, P2AEnums.ATCCtlrType.RadarDirector, P2AEnums.ATCCtlrType.Tower, P2AEnums.ATCCtlrType.Info_Twr, P2AEnums.ATCCtlrType.Twr_Apr, P2AEnums.ATCCtlrType.Twr_Uni, P2AEnums.ATCCtlrType.Twr_Dep, P2AEnums.ATCCtlrType.Departure, P2AEnums.ATCCtlrType.ClearanceDelivery, P2AEnums.ATCCtlrType.Approach, P2AEnums.ATCCtlrType.App_Dep, P2AEnums.ATCCtlrType.Operations, P2AEnums.ATCCtlrType.Clr_Gnd, P2AEnums.ATCCtlrType.Clr_Gnd_Twr, P2AEnums.ATCCtlrType.Clr_Twr, P2AEnums.ATCCtlrType.Gnd_Twr}.Contains(ATC._Type) || (DataMgr.FltStateMgr.State == P2AEnums.FlightState.FlightPlanDelivered && this._readbackErrors.ContainsKey("cleared_alt")))
			{
				PhraseSubject subject = request.GetSubject("cleared_alt");
				if (subject == null)
				{
					subject = request.GetSubject("climb_alt");
				}
				if (subject == null)
				{
					subject = request.GetSubject("flight_level");
				}
				if (subject != null)
				{
					if (!string.IsNullOrEmpty(subject.Value))
					{
						// The FMS watcher is cleared as soon as any altitude value is heard,
						// whether or not an expected entry exists.
						this.cleanupFMSWatcher("cleared_alt");
						if (this._expectedReadback.ContainsKey("cleared_alt"))
						{
							// Unlike AdviseAltitudeMethod, small values are not scaled up here, so
							// the readback is compared exactly as it is returned.
							int readbackAlt = SpeechGenerator.SpokenAltitudeToInteger(subject.Value);
							int sidConstraintAlt = 0;
							// The SID constraint counts only after a takeoff trigger has been
							// handled and the setting does not ignore SID restrictions. It uses
							// the TargetAltitude of the first constrained waypoint in the list.
							if (DataMgr.FltStateMgr.LongHandledTriggers.Contains("TakeoffRunway") || DataMgr.FltStateMgr.LongHandledTriggers.Contains("DepartureBeginTakeoff"))
							{
								if (!AppSettings.ATCIgnoresSIDAltitudeRestrictions)
								{
									if (ATCMgr.AssignedSID != null)
									{
										if (ATCMgr.AssignedSID.AtBelowOrBetweenAltitudeConstrainedWaypoints.Count > 0)
										{
											sidConstraintAlt = ATCMgr.AssignedSID.AtBelowOrBetweenAltitudeConstrainedWaypoints[0].TargetAltitude;
										}
									}
								}
							}
							int clearedAlt;
							// A non-numeric expected value skips the correction and leaves the
							// entry in place.
							if (int.TryParse(this._expectedReadback["cleared_alt"], out clearedAlt))
							{
								// The phrase is built with TransitionFlightLevelAltitude.
								// ResponsePhrase and both display phrases are replaced, while
								// InitialPhrase is appended to.
								if (clearedAlt != 0 && readbackAlt != clearedAlt && sidConstraintAlt != readbackAlt)
								{
									string item = "Cross " + SpeechGenerator.GenerateAltitudePhonetic(clearedAlt, this.TransitionFlightLevelAltitude, null, false) + ".";
									transmission.ResponsePhrase = "Cross " + SpeechGenerator.GenerateAltitudePhonetic(clearedAlt, this.TransitionFlightLevelAltitude, null, false) + ".";
									this.addRequestATC("cleared_alt", item);
									transmission.InitialPhrase += item;
									transmission.DisplayPhrase = "Cross " + SpeechGenerator.AltitudeDisplay(clearedAlt, this.TransitionFlightLevelAltitude, true) + ".";
									transmission.DisplayResponsePhrase = "Cross " + SpeechGenerator.AltitudeDisplay(clearedAlt, this.TransitionFlightLevelAltitude, true) + ".";
								}
								// The entry is consumed after a successful parse, whether or not a
								// correction was issued.
								this.cleanupControllerData("cleared_alt");
							}
						}
					}
				}
			}
			else
			{
				transmission.InitialPhrase = transmission.InitialPhrase + " I am unable to assist you at this time with altitude advisories, but check with " + this.ATC.FullName + ".";
				transmission.DisplayPhrase = transmission.DisplayPhrase + " I am unable to assist you at this time with altitude advisories, but check with " + this.ATC.FullName + ".";
			}
		}
		/// <summary>
		/// Does nothing unless a speed restriction is active.
		/// </summary>
		private void AdviseSpeedMethod(SpeechInteraction request, ref Speech.SpeechExchange transmission, bool lenientCategory)
		{
			if (ATCMgr.ActiveSpeedRestriction == 0)
			{
				return;
			}
			PhraseSubject subject = request.GetSubject("speed");
			// A pending speed readback error clears the speed FMS watcher.
			if (this._readbackErrors.ContainsKey("speed"))
			{
				this.cleanupFMSWatcher("speed");
			}
			// The expected entry is removed either way. An expected speed of zero ends the check,
			// but any other value is not compared; the readback is checked against
			// ATCMgr.ActiveSpeedRestriction instead.
			if (this._expectedReadback.ContainsKey("speed"))
			{
				string expectedSpeed = this._expectedReadback["speed"];
				this.cleanupControllerData("speed");
				if (Conversions.ToDouble(expectedSpeed) == 0.0)
				{
					return;
				}
			}
			if (subject != null)
			{
				if (!string.IsNullOrEmpty(subject.Value))
				{
					string readbackSpeed = subject.Value;
					// For example, with a restriction of 180, a spoken "one seven zero" gives 170
					// and appends "Maintain 180 knots until 10 miles Final." to both phrases.
					if (SpeechGenerator.SpokenNumberToInteger(readbackSpeed) != ATCMgr.ActiveSpeedRestriction)
					{
						string instruction = "Maintain " + ATCMgr.ActiveSpeedRestriction.ToString() + " knots until 10 miles Final.";
						this.updatedControllerData("speed", ATCMgr.ActiveSpeedRestriction.ToString());
						this.addRequestATC("speed", instruction);
						transmission.InitialPhrase += instruction;
						transmission.DisplayPhrase += instruction;
					}
				}
			}
		}
		/// <summary>
		/// Handles the altimeter readback under the inhg subject. A mismatch keeps the expected
		/// entry so it can be checked again later.
		/// </summary>
		private void AdviseAltimeterMethod(SpeechInteraction request, ref Speech.SpeechExchange transmission)
		{
			classLogger.Info("AdviseAltimeterMethod");
			PhraseSubject subject = request.GetSubject("inhg");
			if (subject != null)
			{
				if (!string.IsNullOrEmpty(subject.Value))
				{
					if (this._expectedReadback.ContainsKey("inhg"))
					{
						decimal readbackAltimeter = SpeechGenerator.SpokenAltimeterToDecimal(subject.Value);
						// Conversion.Val reads only the leading numeric part and yields 0 for
						// non-numeric text. Such a value fails the positive check and falls
						// through to cleanup.
						float expectedAltimeter = Conversions.ToSingle(Conversion.Val(this._expectedReadback["inhg"]));
						if (expectedAltimeter > 0f)
						{
							// The decimal readback is converted to float before it is compared
							// with the expected setting.
							if (Conversions.ToSingle(readbackAltimeter) != expectedAltimeter)
							{
								// Seeds the response with "Altimeter " so the "set" text that
								// follows reads as "Altimeter set ...".
								if (string.IsNullOrEmpty(transmission.ResponsePhrase))
								{
									transmission.ResponsePhrase = "Altimeter ";
									transmission.DisplayResponsePhrase = "Altimeter ";
								}
								if (expectedAltimeter < 60f)
								{
									string item = "Altimeter " + SpeechGenerator.GenerateAltimeterPhonetic(expectedAltimeter) + ".";
									// InitialPhrase is replaced rather than appended to. Starting
									// from an empty response, ResponsePhrase ends as "Altimeter
									// set X.Altimeter X.", with X in phonetic form.
									transmission.InitialPhrase = item;
									transmission.DisplayPhrase = transmission.DisplayPhrase + "Altimeter " + expectedAltimeter.ToString() + ".";
									transmission.ResponsePhrase = transmission.ResponsePhrase + "set " + SpeechGenerator.GenerateAltimeterPhonetic(expectedAltimeter) + ".";
									transmission.DisplayResponsePhrase = transmission.DisplayResponsePhrase + "set " + expectedAltimeter.ToString() + ".";
									// Stores the value in invariant culture, while the display
									// text uses the current culture's formatting.
									this.updatedControllerData("inhg", expectedAltimeter.ToString(System.Globalization.CultureInfo.InvariantCulture));
									transmission.ResponsePhrase += item;
								}
								else
								{
									string item2 = "Altimeter " + SpeechGenerator.GenerateAltimeterPhonetic(expectedAltimeter) + ".";
									transmission.InitialPhrase = item2;
									transmission.DisplayPhrase = transmission.DisplayPhrase + "Altimeter " + expectedAltimeter.ToString() + ".";
									transmission.ResponsePhrase = transmission.ResponsePhrase + "set " + SpeechGenerator.GenerateAltimeterPhonetic(expectedAltimeter) + ".";
									transmission.DisplayResponsePhrase = transmission.DisplayResponsePhrase + "set " + expectedAltimeter.ToString() + ".";
									this.updatedControllerData("inhg", expectedAltimeter.ToString(System.Globalization.CultureInfo.InvariantCulture));
									transmission.ResponsePhrase += item2;
								}
								transmission.ATCInfos.Add(expectedAltimeter.ToString().ToATCInfo());
								// Returning here skips the cleanup below, so the watcher and
								// expected entry remain for the pilot's next attempt.
								return;
							}
						}
						// Reached when the readback matches or the expected setting is not
						// positive.
						this.cleanupFMSWatcher("inhg");
						this.cleanupControllerData("inhg");
					}
					else
					{
						// With no expected setting, there is nothing left to verify, so any
						// leftovers are cleared.
						this.cleanupFMSWatcher("inhg");
						this.cleanupControllerData("inhg");
					}
				}
			}
		}
		private void AdviseHeadingMethod(SpeechInteraction request, ref Speech.SpeechExchange transmission)
		{
			classLogger.Info("AdviseHeadingMethod " + ATCMgr.AssignedHeading.ToString());
			// Zero means no heading is assigned.
			if (ATCMgr.AssignedHeading == 0)
			{
				return;
			}
			PhraseSubject subject = request.GetSubject("heading");
			if (subject != null)
			{
				if (!string.IsNullOrEmpty(subject.Value))
				{
					// A mismatch appends to InitialPhrase and ResponsePhrase only. The display
					// phrases are left untouched and no controller data is recorded.
					if (SpeechGenerator.SpokenHeadingToInteger(subject.Value) != ATCMgr.AssignedHeading)
					{
						transmission.InitialPhrase = transmission.InitialPhrase + "Fly heading " + ATCMgr.SpokenAssignedHeading + ".";
						transmission.ResponsePhrase = transmission.ResponsePhrase + "Fly heading " + ATCMgr.SpokenAssignedHeading + ".";
					}
				}
			}
		}
	}
}
