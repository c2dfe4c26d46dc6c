/*
 * Exports the current flight plan as a file for the running simulator, and checks a pilot's
 * corrected IFR clearance readback. LoadComputedFlightPlanForEnroute picks the ATC or GPS plan
 * from a setting and names it from its airport codes. It then writes the plan in the format that
 * P2ASIM.SIMVersion selects and, for two simulators, can ask the simulator to load it.
 * PreCannedMessage_IFRReadBackCorrection compares the recognized speech subjects against
 * _expectedReadback and reads back any entries left in _readbackErrors, or calls
 * IFRReadbackSuccess when there are none. Both methods share the DataMgr.ATCFltPlan plan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using AWSPolly = Amazon.Polly;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;
using AudioSwitcher.AudioApi.CoreAudio;
using AudioSwitcher.AudioApi;
using NAudio.Mixer;
using Microsoft.VisualBasic;
using Microsoft;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using WinForms = System.Windows.Forms;
using System.Net.NetworkInformation;
using System.Windows.Input;
using FSUIPC;
using System.Xml.Serialization;
using System.Xml.XPath;
using Microsoft.Win32;
using System.Security.AccessControl;
using NLog;

namespace P2ADataLinq
{
	public partial class Controller : NotifyPropertyChangedBase
	{
        /// <summary>
        /// Each simulator branch runs only when its export folder exists, so a missing folder
        /// writes nothing and shows no message. Example: departure "kjfk" and destination "egll"
        /// give the Name "KJFK-EGLL" and the base file name "KJFK-EGLL.pln".
        /// </summary>
        private void LoadComputedFlightPlanForEnroute()
        {
			FltPlan fp;
			// fp is used without a null check, so the plan this setting chooses must already
			// exist.
			if (AppSettings.AutoLoadRecommendedProcedures == true)
			{
				fp = DataMgr.ATCFltPlan;
			}
			else
			{
				fp = DataMgr.GPSFltPlan;
			}

			fp.Name = fp.DepartureAirportICAO.ToUpper() + "-" + fp.DestinationAirportICAO.ToUpper();
			// Each branch adds its own suffix to this base, so the names keep both parts, e.g.
			// "KJFK-EGLL.pln.FLT" or "KJFK-EGLL.pln_out.fms".
			string TargetFMSName = fp.Name + ".pln";
            // "P3D4" and "P3DV4" are separate branches, and only the "P3DV4" branch can also pass
            // the written file to the simulator.
            if (P2ASIM.SIMVersion == "P3D4")
            {
				if (Directory.Exists(AppSettings.P3DExportFolder))
				{
					string FMSFileName = TargetFMSName + ".FLT";
					// Export exceptions are swallowed here. Success is judged only by whether the
					// file exists afterwards, and if it doesn't, the permissions message box is
					// shown.
					try
					{
						string status = fp.ExportToP3DFile(AppSettings.P3DExportFolder + @"\" + FMSFileName);
					}
					catch
					{
					}
					if (File.Exists(AppSettings.P3DExportFolder + @"\" + FMSFileName) == false)
					{
						classLogger.Info("___XXXX Failed to export Flight Plan XXXX___");
						MsgBoxResult res = Interaction.MsgBox("Looks like FS Pilot Assistant is not permitted to write to the following folder.\n\n" + AppSettings.P3DExportFolder + "\n\nThe folder is either Read Only or permissions denied. Please change permissions.", MsgBoxStyle.OkOnly, "___Flight Plan Write Failure___");
					}
				}
			}
            else if (P2ASIM.SIMVersion == "XP11")
            {
				// X-Plane output gets the "_out.fms" suffix, and the setting below chooses the
				// XP11 exporter or the other one.
				TargetFMSName += "_out.fms";
				if (Directory.Exists(AppSettings.XPExportFolder))
				{
					if (AppSettings.ExportToXPlane11Format == true)
					{
						fp.ExportToXPlane11FMSFile(AppSettings.XPExportFolder + @"\" + TargetFMSName);
					}
					else
					{
						fp.ExportToXPlaneFMSFile(AppSettings.XPExportFolder + @"\" + TargetFMSName);
					}
				}
			}
			else if (P2ASIM.SIMVersion == "MSFS20" || P2ASIM.SIMVersion == "MSFS24")
			{
				TargetFMSName += ".FLT";

				if (Directory.Exists(AppSettings.MSFSExportFolder))
				{
					// Unlike the P3D branches, this one does no file-existence check and instead
					// shows the exception text itself, in both the log and the message box.
					try
					{
                        string status = fp.ExportToMSFSFile(AppSettings.MSFSExportFolder + @"\" + TargetFMSName);
					}
					catch (Exception ex)
					{
						classLogger.Info("___XXXX MSFS Failed to export Flight Plan XXXX___==>" + ex.ToString());
						MsgBoxResult e = Interaction.MsgBox("___XXXX MSFS Failed to export Flight Plan XXXX___==>" + ex.ToString(), MsgBoxStyle.OkOnly, "___MSFS Flight Plan Failure___");
					}
				}
			}
			else if (P2ASIM.SIMVersion == "P3DV4")
			{
				if (Directory.Exists(AppSettings.P3DExportFolder))
				{
					string FMSFileName = TargetFMSName + ".FLT";
					try
					{
						string status = fp.ExportToP3DFile(AppSettings.P3DExportFolder + @"\" + FMSFileName);
					}
					catch
					{
					}
					if (File.Exists(AppSettings.P3DExportFolder + @"\" + FMSFileName) == false)
					{
						classLogger.Info("___XXXX Failed to export Flight Plan XXXX___");
						MsgBoxResult res = Interaction.MsgBox("Looks like FS Pilot Assistant is not permitted to write to the following folder.\n\n" + AppSettings.P3DExportFolder + "\n\nThe folder is either Read Only or permissions denied. Please change permissions.", MsgBoxStyle.OkOnly, "___Flight Plan Write Failure___");
					}
					else
					{
						try
						{
							// This is reached only after the file was confirmed written, and only
							// when the setting is on. A failure here is logged and not shown to
							// the user.
							if (AppSettings.LoadClearedFlightPlansToP3DFSX == true)
							{
								P2ASIM.SetFltPlanPath(AppSettings.P3DExportFolder + @"\" + FMSFileName);
							}
						}
						catch (Exception ex)
						{
							classLogger.Error("Failed to Import FLT into P3DV4 with exception==>" + ex.ToString());
						}
					}
				}
			}
            else if (P2ASIM.SIMVersion == "FSX")
            {
				if (Directory.Exists(AppSettings.FSXExportFolder))
				{
					string FMSFileName = TargetFMSName + ".FLT";
					// This branch uses the P3D exporter and has no try block, so an exception from
					// the export reaches this method's caller.
					string status = fp.ExportToP3DFile(AppSettings.FSXExportFolder + @"\" + FMSFileName);
					if (File.Exists(AppSettings.FSXExportFolder + @"\" + FMSFileName) == false)
					{
						classLogger.Warn("___XXXX Failed to load Flight Plan XXXX___");
						MsgBoxResult res = Interaction.MsgBox("Looks like FS Pilot Assistant is not permitted to write to the following folder.\n\n" + AppSettings.FSXExportFolder + "\n\nThe folder is either Read Only or permissions denied. Please change permissions.", MsgBoxStyle.OkOnly, "___Flight Plan Write Failure___");
					}
					else
					{
						try
						{
							if (AppSettings.LoadClearedFlightPlansToP3DFSX == true)
							{
								// A new SimConnect session is opened for each load and closed
								// after the request.
								BeatlesBlog.SimConnect.SimConnect simconnect = new BeatlesBlog.SimConnect.SimConnect();

								simconnect.Open("Simple Client");
								// The full export path of the written file is passed.
								simconnect.FlightPlanLoad(AppSettings.FSXExportFolder + @"\" + FMSFileName);

								// Blocks the calling thread for two seconds while the connection
								// stays open after the load request.
								Thread.Sleep(2000);

								simconnect.Close();
							}
						}
						catch (Exception ex)
						{
							classLogger.Error("Failed to Import FLT into FSX with exception==>" + ex.ToString());
						}
					}
				}
			}
		}

        /// <summary>
        /// Only logs the refusal and changes no state.
        /// </summary>
        private void PreCannedMessage_IFRReadBackCorrectionRefused(SpeechInteraction interaction, ref P2ADataLinq.Speech.SpeechExchange speechExchange)
        {
			classLogger.Info($"ControllerVM.PreCannedMessage_IFRReadBackCorrectionRefused: Aircraft says 'unable'");
        }

		private void PreCannedMessage_IFRReadBackCorrection(SpeechInteraction interaction, ref P2ADataLinq.Speech.SpeechExchange speechExchange)
		{
			classLogger.Info($"ControllerVM.PreCannedMessage_IFRReadBackCorrection: Aircraft says 'negative' and indicates readback problems!!!");
			// The flag and the error list are reset before any guard, so even the early returns
			// below leave _correctingReadback true and _readbackErrors empty.
			_correctingReadback = true;
			_readbackErrors.Clear();

			// A correction is checked only when a plan exists, is Delivered, ReadbackErrors or
			// Activated, and the callsign is valid. Otherwise placeholder text is appended to the
			// initial and display phrases, replaces the response phrases, and the method returns.
			if (DataMgr.ATCFltPlan == null
				|| new FltPlanState[] { FltPlanState.Delivered, FltPlanState.ReadbackErrors, FltPlanState.Activated }.Contains(DataMgr.ATCFltPlan.State) == false
				|| CallSignMgr.CallSignIsValid(interaction.CallSign) == false)
			{
				speechExchange.InitialPhrase += "[readback correction not available]";
				speechExchange.ResponsePhrase = "[readback correction response]";
				speechExchange.DisplayPhrase += "[readback correction not available]";
				speechExchange.DisplayResponsePhrase = "[readback correction response]";
				return;
			}

			// In emulated speech mode the correction is accepted without comparing anything.
			if (ComChannelMgr.speechRecognizer.SpeechEmulated == true)
			{
				classLogger.Info("ControllerVM.PreCannedMessage_IFRReadBackCorrection (Emulated): By default readback corrections will be ACCEPTED in speech emulation mode.");
				_correctingReadback = false;
				_readingBackFlightPlan = false;
				string response = IFRReadbackSuccess(ref speechExchange);
				return;
			}

			// With nothing expected, the method returns without changing the phrases or the flags.
			if (_expectedReadback == null || _expectedReadback.Count == 0)
			{
				return;
			}

			// The subject name decides how the spoken value becomes an ICAO code. An empty value,
			// an unknown subject, or an airport name that isn't found falls back to the plan's own
			// destination.
			if (_expectedReadback.ContainsKey("FlightDestination") == true)
			{

				string subject = interaction.GetSubjectValue("FlightDestinationSubject");
				string callSignMsgLetters = interaction.GetSubjectValue("FlightDestination");

				string destinationICAO = null;
				Airport callsignAirport = null;

				_readbackErrors.Clear();
				if (string.IsNullOrEmpty(callSignMsgLetters) == false)
				{
					if (subject == "DestinationLetters" || subject == "Destination")
					{
						destinationICAO = SpeechGenerator.SpokenICAOToLetters(callSignMsgLetters);
					}
					else if (subject == "DestinationICAOPhonetic")
					{
						destinationICAO = callSignMsgLetters;
					}
					else if (subject == "DestinationName" || subject == "DestinationNameNoCategory")
					{
						callsignAirport = DataMgr.GetAirport(callSignMsgLetters, 0d);
						if (callsignAirport != null)
						{
							destinationICAO = callsignAirport.IcaoCode;
						}
						else
						{
							destinationICAO = DataMgr.ATCFltPlan.DestinationAirportICAO;
						}
					}
					else
					{
						destinationICAO = DataMgr.ATCFltPlan.DestinationAirportICAO;
					}
				}
				else
				{
					destinationICAO = DataMgr.ATCFltPlan.DestinationAirportICAO;
				}

				if (string.IsNullOrEmpty(destinationICAO) == false)
				{
					// The comparison is case-sensitive against the trimmed, uppercased plan
					// destination. Example: spoken letters resolving to "EGLL" match a plan
					// destination of "egll ".
					if (destinationICAO != DataMgr.ATCFltPlan.DestinationAirportICAO.Trim().ToUpper())
					{
						UpdateReadBackMismatch("FlightDestination", "the destination " + SpeechGenerator.GeneratePhonetic(DataMgr.ATCFltPlan.DestinationAirportICAO).Trim());
					}
				}

			}

			// The spoken phonetic alpha code is turned into uppercase letters and compared with
			// all spaces removed, so "A B C" equals "ABC". If the pilot did not say the code, the
			// subject is null or empty and no mismatch is recorded.
			if (_expectedReadback.ContainsKey("AlphaCode") == true)
			{
				string flightIDAlphaPhrase = _expectedReadback["AlphaCode"];

				if (string.IsNullOrEmpty(flightIDAlphaPhrase) == false)
				{
					PhraseSubject alphaCode = interaction.GetSubject("AlphaCode");
					if (alphaCode != null)
					{
						if (string.IsNullOrEmpty(alphaCode.Value) == false)
						{
							// Any earlier entry for this key is passed through UpdateReadBackMsg
							// and ClearReadBackMsg before the new comparison decides whether a
							// fresh mismatch is recorded.
							if (_readbackErrors.ContainsKey("AlphaCode") == true)
							{
								UpdateReadBackMsg("AlphaCode");
							}
							string speechCallSignAlpha = SpeechGenerator.SpokenPhoneticAlphaToLetterString(alphaCode.Value).ToUpper();
							ClearReadBackMsg("AlphaCode");
							if (speechCallSignAlpha.Replace(" ", "") != flightIDAlphaPhrase.Replace(" ", ""))
							{
								string phonetic = "MODIFY the alpha code to be " + flightIDAlphaPhrase + " to reflect flight number.";
								UpdateReadBackMismatch("AlphaCode", phonetic);
								speechExchange.InitialPhrase += phonetic;
								speechExchange.DisplayPhrase += phonetic;
							}
						}
					}
				}
				else
				{
					string phonetic = "MODIFY the alpha code to be " + flightIDAlphaPhrase + " to reflect flight number.";
					UpdateReadBackMismatch("AlphaCode", phonetic);
					speechExchange.InitialPhrase += phonetic;
					speechExchange.DisplayPhrase += phonetic;
				}

				// AlphaCodeInsert is checked only inside the AlphaCode block, so it is ignored
				// when no AlphaCode is expected.
				if (_expectedReadback.ContainsKey("AlphaCodeInsert") == true)
				{
					string flightIDAlphaPhraseInsert = _expectedReadback["AlphaCodeInsert"];
					if (string.IsNullOrEmpty(flightIDAlphaPhraseInsert) == false)
					{
						PhraseSubject alphaCodeInsert = interaction.GetSubject("AlphaCodeInsert");
						if (alphaCodeInsert != null)
						{
							if (string.IsNullOrEmpty(alphaCodeInsert.Value) == false)
							{
								if (_readbackErrors.ContainsKey("AlphaCodeInsert") == true)
								{
									UpdateReadBackMsg("AlphaCodeInsert");
								}
								ClearReadBackMsg("AlphaCodeInsert");
								string speechCallSignAlpha = SpeechGenerator.SpokenPhoneticAlphaToLetterString(alphaCodeInsert.Value).ToUpper();
								if (speechCallSignAlpha.Replace(" ", "") != flightIDAlphaPhraseInsert.Replace(" ", ""))
								{
									string phonetic = "MODIFY the following alpha code to be " + flightIDAlphaPhraseInsert + " to reflect flight number.";
									UpdateReadBackMismatch("AlphaCodeInsert", phonetic);
									speechExchange.InitialPhrase += phonetic;
									speechExchange.DisplayPhrase += phonetic;
								}
							}
						}
					}
					else
					{
						string phonetic = "MODIFY the following alpha code to be " + flightIDAlphaPhraseInsert + " to reflect flight number.";
						UpdateReadBackMismatch("AlphaCodeInsert", phonetic);
						speechExchange.InitialPhrase += phonetic;
						speechExchange.DisplayPhrase += phonetic;
					}
				}
			}

			// Flight-level numbers are checked through NewFlightLevelAssignmentMessage with false
			// as its last argument. An error text starting with "[numerics prefix]" then gets
			// "[numerics insert]" placed in front of it.
			if (_expectedReadback.ContainsKey("Numerics") == true || _expectedReadback.ContainsKey("NumericsAddSub") == true)
			{
				NewFlightLevelAssignmentMessage(interaction, ref speechExchange, false);
				if (_readbackErrors.ContainsKey("Numerics") == true)
				{
					if (_readbackErrors["Numerics"].StartsWith("[numerics prefix]"))
					{
						_readbackErrors["Numerics"] = _readbackErrors["Numerics"].Insert(0, "[numerics insert]");
					}
				}
			}

			if (_expectedReadback.ContainsKey("ReadBackItemA") == true)
			{
				ProcessReadBackItemA(interaction, ref speechExchange, false);
			}

			if (_expectedReadback.ContainsKey("ReadBackItemB") == true)
			{
				ProcessReadBackItemB(interaction, ref speechExchange, false);
			}

			// The initial and display phrases are replaced, not appended to, so alpha-code text
			// added above is overwritten. Each error is then appended to all four phrases in
			// dictionary order, and the plan moves to ReadbackErrors.
			if (_readbackErrors.Count > 0)
			{
				List<string> handled = new List<string>();
				DataMgr.ATCFltPlan.State = FltPlanState.ReadbackErrors;
				speechExchange.InitialPhrase = "You have the following readback errors. ";
				speechExchange.DisplayPhrase = "You have the following readback errors. ";
				if (_readbackErrors.Count > 0)
				{
					_correctingReadback = true;
					speechExchange.ResponsePhrase = "[readback errors response]";
					speechExchange.DisplayResponsePhrase = "[readback errors response]";
					foreach (KeyValuePair<string, string> fpMessage in _readbackErrors)
					{
						speechExchange.InitialPhrase += " " + fpMessage.Value;
                        speechExchange.DisplayPhrase += " " + fpMessage.Value;
						speechExchange.ResponsePhrase += " " + fpMessage.Value;
						speechExchange.DisplayResponsePhrase += " " + fpMessage.Value;
						handled.Add(fpMessage.Key);
					}

					// _expectedReadback is narrowed to the erroneous keys it already held, so the
					// next correction rechecks only those. Example: expected {FlightDestination,
					// AlphaCode, Numerics} with errors {AlphaCode} becomes {AlphaCode}. Error keys
					// that were never expected are dropped.
					Dictionary<string, string> remainingErrors = new Dictionary<string, string>();
					foreach (string key in handled)
					{
						if (_expectedReadback.ContainsKey(key))
						{
							remainingErrors.Add(key, _expectedReadback[key]);
						}
					}

					_expectedReadback.Clear();
					_expectedReadback = remainingErrors;
					return;
				}
			}
			else
			{
				// With no errors left, the readback is handled as successful through
				// IFRReadbackSuccess.
				string response = IFRReadbackSuccess(ref speechExchange);
			}
		}
    }

}
