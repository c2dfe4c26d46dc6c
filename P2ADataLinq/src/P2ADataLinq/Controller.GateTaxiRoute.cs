/*
 * Handles two gate and radio tasks for the controller. First, it picks a random gate of a
 * requested type, builds the spoken gate phrase, raises the gate-selected event, and finds a taxi
 * route between that gate and the user's aircraft. Second, it compares a recognized pilot
 * transmission against the values stored in speechRecognitionResults under "runway" and
 * "taxipath". Where the pilot left something out or got it wrong, it appends the missing read-back
 * text to the SpeechExchange phrases and sets a response. The runway step runs first and leaves
 * aiSpeechRecognitionResult set, which the taxi-path step reads afterwards, so the two steps must
 * stay in this order.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using P2ADataLinq.Data;
using Newtonsoft.Json.Linq;
using P2ADataLinq.Speech;
using System.Windows;
using NLog;
using System.Speech.Recognition;
using static P2ADataLinq.Data.SpeechGenerator;
using FuzzySharp;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using static P2ADataLinq.Data.DataMgr;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
        #region Methods


        /// <summary>
        /// Returns an empty list and leaves all three ref arguments untouched when
        /// Airport.GetGatesOfType yields null or no gates. Otherwise it sets gate, gateName_ (to
        /// gateType, not to the gate's own name) and exchangePhrase1, and returns whatever the
        /// route search produced, which can be null if both searches fail.
        /// </summary>
        private List<DataModel.TaxiPath> GetPlannedRouteFromGateList(String gateType, ref object gate, ref string gateName_, ref string exchangePhrase1) //gateType=P2AEnums.GateType.GATE
        {
            DataModel.Gate foundGate;
            List<DataModel.TaxiPath> taxiRoute = new List<DataModel.TaxiPath>();

            // Null and empty results are checked separately below, and both fall through to
            // returning the empty taxiRoute.
            List<DataModel.Gate> gates = Airport.GetGatesOfType(gateType);
            if (gates != null)

            {

                if (gates.Count > 0)
                {

                    Random rnd = new Random();
                    // A new Random is created on every call, and Next(Count) gives an index from 0
                    // to Count-1, so any gate of the type can be chosen.
                    foundGate = gates[rnd.Next(gates.Count)];

                    //fix the invalid reference to PK (you cannot have a spoken gate name  beginning with PK
                    if (foundGate.GateName.ToLower().Contains("pk"))
                    {
                        // The match is case-insensitive, so "PK12", "pk12" and "Pk12" all become
                        // "12". The phrase becomes the gate type followed by the phonetic form of
                        // "12".
                        string popArmsGateId = foundGate.GateName.Replace("pk", "", StringComparison.OrdinalIgnoreCase);
                        exchangePhrase1 = $" {gateType} {SpeechGenerator.AlphaNumToPhonetic(popArmsGateId)}";

                    }
                    //can't take the originallly found gate name due to it being a virtual gate for spoken communication purposes.
                    else if (foundGate.GateName.ToLower().Contains("ramp") || foundGate.GateName.ToLower().Contains("hangar"))
                    {
                        // This branch drops the gate type and spells out nothing. For example,
                        // "Ramp West" is upper-cased to "RAMP WEST", and stripping "RAMP" leaves "
                        // WEST", so the phrase is the remaining words in capitals. The Replace
                        // calls are case-sensitive and match only because of the ToUpper before
                        // them.
                        exchangePhrase1 = $" {foundGate.GateName.ToUpper().Replace("RAMP", "").Replace("HANGAR", "")}";

                    }
                    else
                    {
                        // Names containing "pk", "ramp" or "hangar" never reach this branch, so
                        // here the whole gate name is converted to phonetics.
                        exchangePhrase1 = $" {gateType} {SpeechGenerator.AlphaNumToPhonetic(foundGate.GateName)}";

                    }
                    // This works on the finished phrase rather than the raw gate name, so it
                    // replaces any "pk" still present after the branch above, in any case.
                    if (Airport.IcaoCode.StartsWith("PHNL"))
                    {
                        exchangePhrase1 = exchangePhrase1.Replace("pk", "Papa-Kilo", StringComparison.OrdinalIgnoreCase);
                    }


                    //give the app an event to know the user has selected a gate
                    DataMgr.globalEvents.gOnSelectedGateChanged(foundGate);
                    // The gate position is passed first and the aircraft position second.
                    taxiRoute = Airport.FindTaxiRoute(foundGate.Position, DataMgr.userAcft.Position);

                    if (taxiRoute == null)
                    {
                        // The retry runs only when the first search returns null, passing true as
                        // the extra argument. If the retry also returns null, null is what the
                        // caller receives.
                        taxiRoute = Airport.FindTaxiRoute(foundGate.Position, DataMgr.userAcft.Position, true);
                    }
                    gate = foundGate;
                    HandleTrigger("gate", exchangePhrase1);
                    // gateName_ receives the requested type string, for example the GATE value,
                    // rather than foundGate.GateName.
                    gateName_ = gateType;
                    gate = foundGate;
                }

            }

            // An empty list here means no gate of the type was available, while null means a gate
            // was chosen but no route was found.
            return taxiRoute;
        }
        /// <summary>
        /// Works only by mutating speechExchange and the shared recognition dictionaries. The
        /// finally block runs on every exit, including the early returns, and any exception is
        /// logged and swallowed.
        /// </summary>
        private void UpdateSpeechObject(SpeechInteraction speechInteraction, ref SpeechExchange speechExchange)
        {
            try
            {
                logger.Info("Update speech object chaneg in values");
                // The finally block still runs on this early return, so "cleared to land" is
                // removed even when there is nothing to compare.
                if (speechRecognitionResults == null || speechRecognitionResults.Count == 0) { return; }
                string speechRecognitionResult = "";

                //1. Is copilot responding to radio?
                if (AppSettings.CopilotRespondsToRadio)
                {

                    //Play a global beep that speech recognition is complete.
                    if (AppSettings.PlaySpeechRecognizedTone)
                    {
                        SoundMgr.PlaySpeechRecognizedTone();
                    }

                    // When the copilot answers the radio, none of the runway or taxi checks below
                    // run; the last spoken phrase of the active channel is published as pilot
                    // speech, and the method returns.
                    SpeechExchangeMgr.PublishPhrase(ComChannelMgr.ActiveChannel.speechMgr.LastSayItPhrase, "", SpeechExchangeEventType.PilotSpeaking);
                    return;
                }

                //RADIO WORK - UNICOM, MULTICOM are specials that don't need a runway assignment
                if (new P2AEnums.ATCCtlrType[] { P2AEnums.ATCCtlrType.UNICOM, P2AEnums.ATCCtlrType.MULTICOM }.Contains(ATC._Type))
                {
                    // UNICOM and MULTICOM skip the expected-value dictionaries and compare only
                    // against ATCMgr.AssignedRunway, then return before the ATC work.
                    var runway = speechInteraction.GetSubject("runway");
                    if (runway == null)
                    {
                        // The spoken name goes into InitialPhrase and the runway name into
                        // DisplayPhrase, so the audio and the text each get their own form.
                        if (ATCMgr.AssignedRunway != null)
                        {
                            // no runway was said, so add the assigned runway to the phrase
                            speechExchange.InitialPhrase += " " + ATCMgr.AssignedRunway.SpokenName;
                            speechExchange.DisplayPhrase += " " + ATCMgr.AssignedRunway.RwyName;

                        }
                    }
                    else if (!String.IsNullOrEmpty(runway.Value))
                    {
                        if (ATCMgr.AssignedRunway != null)
                        {
                            // The comparison is skipped only when the assigned spoken name
                            // contains "alpha" and the full text also contains "runway". The
                            // "runway" check is case-sensitive, while "alpha" is tested on the
                            // lowered name.
                            if (!ATCMgr.AssignedRunway.SpokenName.ToLower().Contains("alpha") || !speechInteraction.FullText.Contains("runway"))
                            {
                                //We should never have a situation where we get a mismatch between spoken runway and displaying a different one
                                string speechRecognizedRunway = Data.SpeechGenerator.SpokenRunwayToRunwayName(runway.Value, true) ?? "";
                                string assignedRunway = ATCMgr.AssignedRunway.Name ?? "";
                                // An unparseable spoken runway becomes "" through the ?? fallback,
                                // so it counts as a mismatch against any named assigned runway.
                                if (speechRecognizedRunway != assignedRunway)
                                {
                                    // The "not " test includes the trailing space, whereas the ATC
                                    // branch below tests "not" without it.
                                    if (!ATCMgr.AssignedRunway.RwyName.Contains("not "))//no need to read back if it says not a runway assignment (hold short, crossing etc)
                                    {
                                        speechExchange.InitialPhrase += " " + ATCMgr.AssignedRunway.SpokenName;
                                        speechExchange.DisplayPhrase += " " + ATCMgr.AssignedRunway.RwyName;
                                    }
                                }
                            }
                        }
                    }
                    if (ATCMgr.AssignedRunway != null)
                    {

                        // The "cleared" response is set only when the assigned runway exists and
                        // the phrase has no valid call sign. Otherwise the response is left
                        // unchanged.
                        if (!CallSignMgr.CallSignIsValid(speechExchange.InitialPhrase))
                        {
                            speechExchange.ResponsePhrase = "Runway " + ATCMgr.AssignedRunway.SpokenName + " cleared";
                            speechExchange.DisplayResponsePhrase = "Runway " + ATCMgr.AssignedRunway.SpokenName + " cleared";
                        }

                    }
                    return;
                }

                //ATC WORK - Handle and correct errors made by the user on their speech announcements
                logger.Info("Starting ATC work...");
                string aiSpeechRecognitionResult = string.Empty;
                // A request_status that is missing, empty or exactly "runway" is replaced by the
                // runway subject, so decleration may still end up null.
                var decleration = speechInteraction.GetSubject("request_status");
                if ((decleration == null || string.IsNullOrEmpty(decleration.Value ) || decleration.Value == "runway" ))
                    {
                    decleration = speechInteraction.GetSubject("runway");
                }
                // The trigger fires whenever the other dictionary has a "runway" key, even if the
                // checks below find nothing to add.
                if (aiSpeechRecognitionResults.ContainsKey("runway")) HandleTrigger("runway");

                if (decleration != null)
                {
                    if (!string.IsNullOrEmpty(decleration.Value))
                    {
                        // This value is reused by the taxi-path step further down, unless the
                        // takeoff branch overwrites it.
                        aiSpeechRecognitionResult = decleration.Value;
                        if (speechRecognitionResults.ContainsKey("runway"))
                        {
                            speechRecognitionResult = speechRecognitionResults["runway"];
                            string readBack = "";

                            // user has said the wrong runway - add the assigned runway to the announcement
                            if (speechRecognitionResult == "runway")
                            {
                                // Only in this case does the code parse the spoken runway into a
                                // name. Each of the other cases compares raw text.
                                if (ATCMgr.AssignedRunway != null)
                                {
                                        var speechRecognizedRunway = SpokenRunwayToRunwayName(aiSpeechRecognitionResult, true) ?? "";
                                        var assignedRunway = ATCMgr.AssignedRunway.Name ?? "";
                                        if (speechRecognizedRunway != assignedRunway)
                                        {
                                            if (!ATCMgr.AssignedRunway.RwyName.Contains("not"))//no need to read back if it says not a runway assignment (hold short, crossing etc)
                                            {
                                                // readBack is appended to InitialPhrase as is, while
                                                // DisplayPhrase gets a leading space and the runway
                                                // name instead of the spoken name. The dictionary
                                                // entry is overwritten with the full "runway X"
                                                // text.
                                                readBack = $"runway {ATCMgr.AssignedRunway.SpokenName}";
                                                SetSpeechRecognitionResult("runway", readBack);
                                                speechExchange.InitialPhrase += readBack;
                                                speechExchange.DisplayPhrase += $" runway {ATCMgr.AssignedRunway.RwyName}";

                                            }
                                        }
                                }
                            }
                            // requested takeoff but did not read back the same runway
                            else if (speechRecognitionResult.Trim().StartsWith("takeoff"))
                            {
                                // The value that was said is replaced by the "takeoff" subject's
                                // value, which can be null or empty. In that case nothing is
                                // appended here, and the taxi step skips its runway addition.
                                aiSpeechRecognitionResult = speechInteraction.GetSubjectValue("takeoff");
                                if (!string.IsNullOrEmpty(aiSpeechRecognitionResult) && !string.IsNullOrEmpty(speechRecognitionResult))
                                {
                                    // Both sides are lowered and then stripped of "pk", "runway"
                                    // and spaces before comparing. For example, "Runway 8 Left"
                                    // becomes "8left", so differences in spacing or in the word
                                    // "runway" alone do not trigger a read-back.
                                    if ((aiSpeechRecognitionResult.ToLower().Replace("pk", "", StringComparison.OrdinalIgnoreCase).Replace("runway", "").Replace(" ", "").Trim() ?? "") != (speechRecognitionResult.ToLower().Replace("pk", "", StringComparison.OrdinalIgnoreCase).Replace("runway", "").Replace(" ", "").Trim() ?? ""))
                                    {
                                        readBack = $"runway {speechRecognitionResult}";
                                        SetSpeechRecognitionResult("runway", readBack);
                                        speechExchange.InitialPhrase += readBack;
                                        speechExchange.DisplayPhrase += readBack;
                                    }
                                }

                            }
                            // holding short - only add when the user did not say it
                            else if (speechRecognitionResult.Trim() == "hold short")
                            {
                                // The read-back is added only when "hold short" is absent from
                                // what was said, in any letter case.
                                if (!aiSpeechRecognitionResult.ToLower().Trim().Contains("hold short"))
                                {
                                    readBack = $"runway {speechRecognitionResult}";
                                    SetSpeechRecognitionResult("runway", readBack);
                                    speechExchange.InitialPhrase += readBack;
                                    speechExchange.DisplayPhrase += readBack;
                                }
                            }
                            else
                            {
                                // This compares the value that was said, lowered but untrimmed,
                                // with the stored value, trimmed and lowered. Any difference sets
                                // readBack to at least "runway ".
                                if ((aiSpeechRecognitionResult.ToLower() ?? "") != (speechRecognitionResult.Trim().ToLower() ?? ""))
                                {
                                    readBack = "runway ";
                                    // Stored values other than these four leave readBack as
                                    // "runway " alone. The "hold short" and "land and hold" cases
                                    // differ in spacing from the other two.
                                    switch (speechRecognitionResult.ToLower() ?? "")
                                    {
                                        case "hold short": readBack += $" hold short"; break;
                                        case "cross": readBack += $" cross"; break;
                                        case "land and hold": readBack += $"land and hold"; break;
                                        case "line up wait": readBack += $"lining up and waiting"; break;
                                    }
                                    SetSpeechRecognitionResult("runway", readBack);
                                    speechExchange.InitialPhrase += readBack;
                                    speechExchange.DisplayPhrase += readBack;

                                }
                                // The "but ..." response is set only in this fallback case. The
                                // three cases above never set ResponsePhrase.
                                if (!string.IsNullOrEmpty(readBack))
                                {
                                    speechExchange.ResponsePhrase = $"but {readBack}";
                                    speechExchange.DisplayResponsePhrase = $"but {readBack}";
                                }


                            }
                        }
                    }

                }


                // The taxi-path step runs whether or not the runway step added anything.
                var taxiPathSubject = speechInteraction.GetSubject("taxipath");
                string speechRecognitionResultTaxiPath = string.Empty;
                if (taxiPathSubject == null)
                {
                    //We do only a simple text scan as this is rarely used and only used to announce taxiways to destination
                    if (speechInteraction.FullText.Contains("destination"))
                    {
                        // The offset skips the whole word "destination". For
                        // "destination KILO", the substring starts at " KILO".
                        speechRecognitionResultTaxiPath = speechInteraction.FullText.Substring(speechInteraction.FullText.IndexOf("destination") + "destination".Length);
                        // The call-sign extraction is invoked on the remainder, but the remainder
                        // itself is not changed by this line.
                        if (CallSignMgr.PhraseContainsValidCallSign(speechRecognitionResultTaxiPath)) CallSignMgr.ExtractCallSignFromPhrase(speechRecognitionResultTaxiPath, "");
                        // The Contains test is case-sensitive, but the cut index comes from the
                        // lowered text. The remainder is truncated at the first "takeoff", so
                        // "destination kilo takeoff" keeps " kilo ".
                        if (speechRecognitionResultTaxiPath.Contains("takeoff")) speechRecognitionResultTaxiPath = speechRecognitionResultTaxiPath.Substring(0, speechRecognitionResultTaxiPath.ToLower().IndexOf("takeoff"));
                        // The synthesized subject is lowered and stripped of "use " and "taxi ",
                        // so later comparisons see only the route words.
                        taxiPathSubject = new PhraseSubject("taxipath", speechRecognitionResultTaxiPath.ToLower().Replace("use ", "").Replace("taxi ", ""));
                    }
                }
                if (taxiPathSubject != null)
                {
                    if (!string.IsNullOrEmpty(taxiPathSubject.Value))
                    {
                        // From here on, this holds the route the pilot said, whether it came from
                        // the recognizer subject or from the text scan above.
                        speechRecognitionResultTaxiPath = taxiPathSubject.Value;

                        if (aiSpeechRecognitionResults.ContainsKey("taxipath"))
                        {
                            HandleTrigger("taxipath");
                        }

                        if (speechRecognitionResults.ContainsKey("taxipath"))
                        {
                                // With destination-only read-backs enabled, the taxi check is
                                // skipped entirely after the trigger has fired.
                                if (!AppSettings.DestinationOnlyTaxiReadbacks)
                                {
                                    // Despite its name, this holds the stored expected route from
                                    // speechRecognitionResults, and it is what gets read back on a
                                    // mismatch.
                                    string aiSpeechRecognitionResultTaxiPath = speechRecognitionResults["taxipath"];
                                    if (!string.IsNullOrEmpty(aiSpeechRecognitionResultTaxiPath))
                                    {

                                        // If "destination" is missing, the whole text is kept.
                                        string aiSpeechRecognitionResultTaxiPathSpokenTargetName =
                                            aiSpeechRecognitionResultTaxiPath.IndexOf("destination") < 0 ? aiSpeechRecognitionResultTaxiPath : aiSpeechRecognitionResultTaxiPath.Substring(aiSpeechRecognitionResultTaxiPath.IndexOf("destination") + "destination".Length);
                                        // The "target" and "use " removals apply only when the
                                        // trimmed, lowered text begins with "target". They match
                                        // any letter case.
                                        if (aiSpeechRecognitionResultTaxiPathSpokenTargetName.Trim().ToLower().StartsWith("target"))
                                            aiSpeechRecognitionResultTaxiPathSpokenTargetName = aiSpeechRecognitionResultTaxiPathSpokenTargetName.Replace("use ", "", StringComparison.OrdinalIgnoreCase).Replace("target", "", StringComparison.OrdinalIgnoreCase).Trim();

                                        string aiSpokenTargetTaxiRoute = "";
                                        if (aiSpeechRecognitionResultTaxiPathSpokenTargetName.ToLower().Contains("runway"))
                                        {
                                            // The words after "runway" and its designator are kept.
                                            // For "runway 22 alpha bravo" or "runway 4 alpha bravo",
                                            // that gives "alpha bravo".
                                            aiSpokenTargetTaxiRoute = string.Join(" ", aiSpeechRecognitionResultTaxiPathSpokenTargetName.ToLower().Substring(aiSpeechRecognitionResultTaxiPathSpokenTargetName.ToLower().IndexOf("runway") + "runway".Length).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1)).Replace("cleared to", "").Replace("runway", "");
                                        }
                                        // The target name keeps its other words with "runway" and
                                        // "cleared to" removed, and is the reference passed to
                                        // CompareSpokenTaxiRoutes.
                                        aiSpeechRecognitionResultTaxiPathSpokenTargetName = aiSpeechRecognitionResultTaxiPathSpokenTargetName.Replace("runway", "", StringComparison.OrdinalIgnoreCase).Replace("cleared to", "", StringComparison.OrdinalIgnoreCase).Replace("runway", "", StringComparison.OrdinalIgnoreCase);

                                        // This indexer throws if there is no "runway" entry; such
                                        // an exception ends the method in the catch block below.
                                        speechRecognitionResult = speechRecognitionResults["runway"];
                                        if (speechRecognitionResult == "runway" && !string.IsNullOrEmpty(aiSpeechRecognitionResult))
                                        {


                                            //We want to add any additional read-back needed
                                            string CheckSpokenTaxiRoute = aiSpeechRecognitionResult.ToLower().Replace("runway 22", "").Replace("runway", "").Replace("use", "").Trim();
                                            // The spoken remainder is appended only if it is not
                                            // already part of the route. For example, "runway 22
                                            // use kilo" becomes "kilo" and is added to an empty
                                            // route. An empty remainder is always contained, so
                                            // nothing is appended.
                                            if (!aiSpokenTargetTaxiRoute.Contains(CheckSpokenTaxiRoute, StringComparison.OrdinalIgnoreCase))
                                            {
                                                aiSpokenTargetTaxiRoute += CheckSpokenTaxiRoute;
                                            }
                                        }
                                            // The pilot's route plus any runway-derived words is
                                            // compared with the stored target name. Only a
                                            // mismatch produces a read-back.
                                            if (!Helper.CompareSpokenTaxiRoutes(speechRecognitionResultTaxiPath + " " + aiSpokenTargetTaxiRoute , aiSpeechRecognitionResultTaxiPathSpokenTargetName))
                                            {

                                                string readBack;
                                                // The runway is prefixed only when the other
                                                // dictionary has no "runway" key. A stored value
                                                // other than exactly "runway", such as "hold short",
                                                // is prefixed as is.
                                                if (!aiSpeechRecognitionResults.ContainsKey("runway"))
                                                {
                                                    //user did not announce the runway, so add runway to copilot announcement
                                                    string runway = speechRecognitionResults["runway"];
                                                    if(runway == "runway")  //don't send short or cross etc
                                                    {
                                                        // This reads ATCMgr.AssignedRunway without a null
                                                        // check, so a missing assignment throws and is
                                                        // logged by the catch.
                                                        runway = $"runway {ATCMgr.AssignedRunway.SpokenName}";
                                                    }
                                                    aiSpeechRecognitionResultTaxiPath = runway + " " + aiSpeechRecognitionResultTaxiPath;

                                                }
                                                readBack = aiSpeechRecognitionResultTaxiPath;

                                                SetSpeechRecognitionResult("taxipath", readBack);
                                                speechExchange.InitialPhrase += readBack;
                                                speechExchange.DisplayPhrase += readBack;
                                                // "Roger" is used only when the runway step left no
                                                // response. Otherwise the taxi read-back follows the
                                                // existing "but ..." text.
                                                if (speechExchange.ResponsePhrase.Length == 0)
                                                {
                                                    speechExchange.ResponsePhrase = $"Roger";
                                                    speechExchange.DisplayResponsePhrase = $"Roger";
                                                }
                                                // The same readBack goes to the spoken and display
                                                // responses, with a leading space after "Roger" or
                                                // the earlier text.
                                                speechExchange.ResponsePhrase += " " + readBack;
                                                speechExchange.DisplayResponsePhrase += " " + readBack;
                                            }
                                    }

                                }
                        }
                    }
                }

            }
            catch(Exception G)
            {
                // Exceptions are logged with the full exception text and not rethrown, so the
                // caller sees a normal return with speechExchange partly updated.
                logger.Error(G, "Error in assignment decorator when handling a complex filter- see error for details! When this filter goes wrong, it can be generated by a chang ein the file structure or the sim version.  " + G.ToString());
                
            }
            finally
            {
                // This runs after every path, including each early return, so the "cleared to
                // land" trigger is always removed.
                DataMgr.FltStateMgr.HandledTriggers.Remove("cleared to land");
            }
        }
        #endregion

    }
}
