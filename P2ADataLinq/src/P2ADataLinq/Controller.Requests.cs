using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// Names the pilot-request handlers use but the other parts declare nowhere: the approach
    /// request, the VFR flight-following request, the direct-to
    /// and runway requests, the position report and ground request
    /// and the departure check-in.
    /// </summary>
    public partial class Controller
    {
        private static Logger _log => classLogger;
        private static Logger NLogLogger => classLogger;

        /// <summary>String helpers of the approach request.</summary>
        private static class StringMgr
        {
            /// <summary>How often value occurs in text.</summary>
            public static int CountStringOccurrences(string text, string value, bool caseSensitive)
            {
                if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(value))
                    return 0;
                var comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                int count = 0;
                for (int i = text.IndexOf(value, comparison); i >= 0; i = text.IndexOf(value, i + value.Length, comparison))
                    count++;
                return count;
            }

            /// <summary>text with each value replaced by replacement.</summary>
            public static string RemoveString(string text, string value, string replacement, StringComparison comparison) =>
                text?.Replace(value, replacement, comparison);
        }

        /// <summary>
        /// An approach asked for by type and runway while none is assigned: the destination
        /// runway's approach of that type becomes the assigned one and the request is answered as
        /// such; without one the pilot is told no approach is assigned yet.
        /// </summary>
        private void Controller_ApproachGateRequest(SpeechInteraction si, ref SpeechExchange se)
        {
            Runway rwy = GetTargetAirport()?.GetRunway(si.GetRunwayName());
            Approach approach = rwy?.GetApproach(si.GetSubjectValue("approachtype"));
            if (approach == null)
            {
                se.InitialPhrase += "SorryButI'veBeenYetToAssignYouAnApproachToTheDestinationAirportPleaseWaitForImmediateAssignmentWhenConvenient";
                se.DisplayPhrase += "SorryButI'veBeenYetToAssignYouAnApproachToTheDestinationAirportPleaseWaitForImmediateAssignmentWhenConvenient";
                return;
            }
            ATCMgr.AssignedApproach = approach;
            Controller_ApproachRequest(si, ref se);
        }

        #region Position report
        /// <summary>What the pilot last reported (key: runway...), for the later requests that compare against it.</summary>
        private readonly Dictionary<string, string> _lastInfoResponses = new Dictionary<string, string>();

        private void SetLastInfoResponse(string key, string value) => _lastInfoResponses[key] = value;

        private string GetLastInfoResponse(string key) => _lastInfoResponses.TryGetValue(key, out string v) ? v : null;

        private void ClearLastInfoResponse(string key) => _lastInfoResponses.Remove(key);

        /// <summary>The aircraft near the runway stopped to wait for the one ahead.</summary>
        private int CountAircraftWaitingForOne(List<AIAcft> traffic, Runway rwy) => traffic?.Count(a => a.WaitingForOne) ?? 0;

        #endregion

        #region VFR flight following
        /// <summary>Frequencies the pilot asked to be preferred in the current exchange.</summary>
        private List<double> PreferredATCFrequencies { get; } = new List<double>();

        private void GetAndSetSubjectValue(string key, string value) => KeepAssignedValue(key, value);

        /// <summary>Tells the pilot that no flight plan is on file.</summary>
        private void ReportNoFlightPlanOnFile(ref SpeechExchange exch, bool spoken, Airport airport, bool b1, bool b2)
        {
            exch.InitialPhrase += ", " + AtcPhraseology.PhraseologyResources.clrNoFlightPlanOnFile;
            exch.DisplayPhrase += ", " + AtcPhraseology.PhraseologyResources.clrNoFlightPlanOnFile;
        }

        /// <summary>The tower keeps the pilot: hold short of the assigned runway.</summary>
        private void startToHoldShort(ref SpeechExchange exch) => AircraftReachedHoldShortSpeech(ATCMgr.AssignedRunway, ref exch);
        #endregion

        #region Departure check-in
        /// <summary>The first call of the flight-following departure: radar contact and the altimeter; whether anything was added.</summary>
        private bool DepartureResponses(ref SpeechExchange se, Airport ctlrAirport)
        {
            int before = se.InitialPhrase.Length;
            SpeakAssignment(ref se, true, ctlrAirport);
            return se.InitialPhrase.Length > before;
        }
        #endregion

        #region Direct-to and runway requests
        /// <summary>What the controller gave, shown to the pilot with the reply.</summary>
        private static class Senders
        {
            public static ATCInfo Controller(ATCController ctlr) => new ATCInfo("Controller", ctlr?.FullName ?? "", ATCInfoType.Controller);
            public static ATCInfo Approved(string fix) => new ATCInfo("Direct", fix, ATCInfoType.Waypoint);
            public static ATCInfo ClearedToAltitude(Wpt wpt) => new ATCInfo("Altitude", wpt.TargetAltitude.ToString(), ATCInfoType.Altitude);
        }

        /// <summary>The runway the pilot asked for becomes the arrival runway, with its approach of the assigned type.</summary>
        private void SetApproachRunway(Runway rwy, ref SpeechExchange se)
        {
            ATCMgr.AssignedRunway = ATCMgr.AssignedArrivalRunway = rwy;
            ATCMgr.AssignedApproach = rwy.GetEquivalentApproach(ATCMgr.AssignedApproach) ?? rwy.StraightInApproach();
            se.InitialPhrase += Resources.SpeechResponse_Landing_AssignedRwy + rwy.SpokenName + Resources.Symbol_Period;
            se.DisplayPhrase += Resources.SpeechResponse_Landing_AssignedRwy + rwy.RwyName + Resources.Symbol_Period;
        }
        #endregion
    }
}

namespace P2ADataLinq.Data
{
    /// <summary>Fixed texts of the speech handling.</summary>
    internal static class ApplicationConstants
    {
        /// <summary>The words a STAR's spoken name adds after its name (STAR.SpokenName), which a pilot naming the arrival does not say.</summary>
        public const string UnspokenText = "  star procedure for ";
    }
}
