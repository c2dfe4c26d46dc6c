using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq
{
    /// <summary>
    /// Names the arrival handlers use but the other parts declare nowhere: the pilot's arrival call
    /// (OnArrival), the approach start point and arrival set-up (HandleReachedApproachStartPoint...),
    /// the non-vectored approach and the ILS set-up (StartNonVectoredApproach, SetUpILSApproach) and the instrument approach
    /// set-up (SetUpInstrumentApproach).
    /// </summary>
    public partial class Controller
    {
        private static Logger _pmcLog => classLogger;
        private static Logger _logger => classLogger;

        #region The arrival call
        /// <summary>
        /// The pilot's call is the arrival call (in the air on a flight plan): a check-in with the
        /// destination's approach, or a request for an approach to approach or center.
        /// </summary>
        private bool IsArrivalCall(bool checkIn)
        {
            Airport dest = DataMgr.ATCFltPlan?.DestinationAirport;
            if (ATC == null || dest == null || DataMgr.userAcft.OnGround || ControllerIsTower())
                return false;
            return checkIn ? ATC.IsApproach && ATC.Airport?.IcaoCode == dest.IcaoCode : ATC.IsApproach || ATC.IsCenter;
        }

        /// <summary>Names of the flight's marks in LongHandledTriggers and of the clearance phrases the arrival call looks for.</summary>
        private static class St
        {
            public const string IFR = "IFR";
            public const string IFRArrivalGranted = "IFRArrivalGranted";
            public const string VectoredApproach = "VectoredApproach";
            public const string DestSvcs = "DestSvcs";
            public const string ClearedToLand2 = "ClearedToLand";
            public const string ClearedToStop = "ClearedToStop";
            public const string LandingApchDataSet = "LandingApchDataSet";
            public const string TowerClrAhead = "TowerClrAhead";
            /// <summary>The approach clearance given (StartNonVectoredApproach checks it too).</summary>
            public const string ClrForAPCH = "CLEARED_FOR_APPROACH";
            public const string ClearedToApchApalm = "cleared approach";
            public const string ClrApchAlso = "also cleared";
            public const string ClrForThe = "Cleared for the";
            public const string CLRDForThe = "Cleared for";
        }

        private static string FromStr(FlightState state) => state.ToString();

        /// <summary>The pilot's call (its subjects) and what the arrival call shows the pilot.</summary>
        private static class DataContract
        {
            /// <summary>Subjects of the pilot's call; the ...STR values are approach types the runway subject can start with.</summary>
            public static class Subject
            {
                public const string RUNWAY = "RWY";
                public const string SQUAWK = "squawk";
                public const string ARRIVAL = "arrival";
                public const string VISUAL = "visual";
                public const string VLNDG = "visual";
                public const string ILSSTR = "ILS";
                public const string ILSRWYSTR = "ILS-RWY";
                public const string INSTTR = "INST";
                public const string INSTRWYSTR = "INST-RWY";
                public const string LOCSTR = "LOC";
                public const string GLSSTR = "GLS";
                public const string VFRRWYSTR = "VFR-RWY";
                public const string GPSSTR = "GPS";
                public const string IFRSTR = "IFR";
                public const string VORSTR = "VOR";
                public const string VORDMESTR = "VOR/DME";
                public const string VFRSTR = "VFR";
                public const string NDBSTR = "NDB";
                public const string NDBDMESTR = "NDB/DME";
                public const string ARRIVALSTR = "ARRIVAL";
            }

            public static class Facility
            {
                /// <summary>The ATIS of the controller's airport (the controller where it has none).</summary>
                public static ATCInfo ATIS(ATCController ctlr) =>
                    (ctlr?.Airport?.ATISControllers.FirstOrDefault() ?? ctlr)?.ToATCInfo() ?? new ATCInfo("");

                public static ATCInfo APCH(string approach) => new ATCInfo("Approach", approach, ATCInfoType.Procedure);
            }
        }

        private static class TextMgr
        {
            public static bool Contains(string text, List<string> phrases, bool ignoreCase) => text != null && text.ContainsAny(phrases, ignoreCase);
        }

        /// <summary>The airport of the arrival: the one the pilot named, else the destination (FindAirport).</summary>
        private Airport GetArrivalAirport(SpeechInteraction si, string rules) => FindAirport(si, ATCPhrase.ASSIGNED_ARRIVAL);

        /// <summary>The runway the pilot named at the airport, else the flight plan's arrival runway there, else its IFR (or VFR) arrival runway.</summary>
        private Runway GetArrivalRunway(SpeechInteraction si, string rules, Airport apt)
        {
            string name = si.GetRunwayName();
            Runway rwy = string.IsNullOrEmpty(name) ? null : apt?.GetRunway(name);
            if (rwy == null && apt != null && DataMgr.ATCFltPlan?.DestinationAirportICAO == apt.IcaoCode)
                rwy = DataMgr.ATCFltPlan.ArrivalRwy;
            return rwy ?? (rules == St.IFR ? apt?.IFRArrivalRunway : apt?.VFRArrivalRunway);
        }

        /// <summary>The arrival's approach: the instrument approach to the destination (SetUpInstrumentApproach), else the visual approach to the arrival runway.</summary>
        private void SetUpLandingApproach(ref SpeechExchange se, bool instrument, bool vectors)
        {
            if (instrument)
                SetUpInstrumentApproach(ref se, vectors, true);
            else
                SetUpVisualApproach(ref se, DataMgr.ATCFltPlan?.ArrivalRwy, vectors);
        }
        #endregion

        #region Approach set-up
        private void SetUpVisualApproach(ref SpeechExchange se, Runway rwy = null, bool vectors = false, bool startNow = false, bool startAtAcftPos = false) =>
            SetUpApproachOfType(ref se, rwy, vectors, startNow, startAtAcftPos, new[] { ApproachType.Visual, ApproachType.VisualStraightIn }, r =>
            {
                Approach visual = r.StraightInApproach();
                Task.WaitAll(visual.Build(false));
                return visual;
            });

        private void SetUpVORApproach(ref SpeechExchange se, bool vectors, bool startNow) =>
            SetUpApproachOfType(ref se, null, vectors, startNow, false, new[] { ApproachType.VOR, ApproachType.VOR_DME, ApproachType.VORTAC });

        private void SetUpNDBApproach(ref SpeechExchange se, bool vectors, bool startNow) =>
            SetUpApproachOfType(ref se, null, vectors, startNow, false, new[] { ApproachType.NDB, ApproachType.NDB_DME });

        private void SetUpGPSApproach(ref SpeechExchange se, Runway rwy, bool vectors, bool startNow) =>
            SetUpApproachOfType(ref se, rwy, vectors, startNow, false, new[] { ApproachType.GPS, ApproachType.RNAV, ApproachType.LPV, ApproachType.RNAVLPV });

        /// <summary>
        /// Sets up an approach of one of the types to the runway (else the assigned approach's, else
        /// the destination's IFR arrival runway) as SetUpILSApproach does for the ILS: the runway's
        /// approach of that type (made where the runway has none) becomes the assigned one; started
        /// now, it is cleared at once without vectors, or put in the ATC plan with vectors. Without
        /// one the pilot is told it is not available.
        /// </summary>
        private void SetUpApproachOfType(ref SpeechExchange exch, Runway rwy, bool vectors, bool startNow, bool startAtAcftPos, ApproachType[] types, Func<Runway, Approach> make = null)
        {
            rwy = rwy ?? ATCMgr.AssignedApproach?._Runway ?? DataMgr.ATCFltPlan?.DestinationAirport?.IFRArrivalRunway;
            if (rwy == null)
                return;
            Approach appr = rwy.Approaches.FirstOrDefault(a => types.Contains(a.Type)) ?? make?.Invoke(rwy);
            if (appr == null)
            {
                exch.InitialPhrase += ". " + types[0] + " approach is not available to runway " + rwy.SpokenName + ".";
                exch.DisplayPhrase += ". " + types[0] + " approach is not available to runway " + rwy.RwyName + ".";
                exch.ResponsePhrase = exch.DisplayResponsePhrase = "Understand";
                return;
            }
            ATCMgr.AssignedApproach = appr;
            ATCMgr.AssignedRunway = rwy;
            ATCMgr.AssignedApproachType = appr.Type;
            if (!startNow || DataMgr.ATCFltPlan == null)
                return;

            appr.IsActivated = true;
            if (!ATCMgr.ApproachIsVectored && !vectors)
            {
                SetUpNonVectoredApproach();
                StartNonVectoredApproach(ref exch);
            }
            else
            {
                var fp = DataMgr.ATCFltPlan.Clone();
                fp.ActiveApproach = appr;
                if (!fp.SetUpApproach(true, true, startAtAcftPos))
                {
                    exch.InitialPhrase = exch.DisplayPhrase = "We cannot expect an approach from your present position.";
                    exch.ResponsePhrase = exch.DisplayResponsePhrase = "Roger. Proceed by flight plan.";
                }
                DataMgr.fltPlanMgr.SetATCFltPlan(fp);
            }
            appr.isStarted = true;
        }

        /// <summary>The approach set up with vectors from here ends with the destination's tower: the pilot is told to contact it when established.</summary>
        private void TowerCaptured(ref SpeechExchange exch)
        {
            ATCController twr = ATCMgr.AssignedApproach?._Airport?.TowerControllers.FirstOrDefault();
            if (twr == null || ControllerIsTower())
                return;
            exch.InitialPhrase += " Contact " + twr.SpokenName + " on " + twr.SpokenFreq + " when established.";
            exch.DisplayPhrase += " Contact " + twr.SpokenName + " on " + twr.FrequencyStr + " when established.";
        }

        /// <summary>The vectored approach now in the ATC plan (the one selected) is the assigned one; the pilot is told to expect vectors for it.</summary>
        private void UpdateApproachUsingDataFromSelA(ref SpeechExchange exch)
        {
            Approach appr = DataMgr.ATCFltPlan?.ActiveApproach;
            if (appr == null)
                return;
            ATCMgr.AssignedApproach = appr;
            ATCMgr.AssignedRunway = appr._Runway;
            exch.InitialPhrase += $" Expect vectors for {appr.TypeStr} approach runway {appr._Runway.SpokenName} to {appr._Airport.SpokenName}.";
            exch.ResponsePhrase += $" Expect vectors for {appr.TypeStr} approach runway {appr._Runway.SpokenName}.";
            exch.DisplayPhrase += $" Expect vectors for {appr.TypeStr} approach runway {appr._Runway.RwyName} to {appr._Airport.SpokenName}.";
            exch.DisplayResponsePhrase += $" Expect vectors for {appr.TypeStr} approach runway {appr._Runway.RwyName}.";
        }

        /// <summary>Leg types the vectored instrument approach starts after: a course to an altitude (CA) or a hold to a manual termination (HM).</summary>
        private static class FPLegType
        {
            public const ARINC424LegType AC = ARINC424LegType.CA_CourseToAlt;
            public const ARINC424LegType HM = ARINC424LegType.HM_HoldATFixToManualTermination;
        }
        #endregion

        #region Arrival set-up and vector start point
        /// <summary>Puts the pilot's call sign at the head of the controller's call.</summary>
        private void AddCallSignToExchange(ref SpeechExchange se, bool spoken, Airport airport, bool namesAirport)
        {
            se.InitialPhrase = DataMgr.userAcft.SpokenCallSign + ", " + se.InitialPhrase;
            se.DisplayPhrase = DataMgr.userAcft.SpokenCallSign + ", " + se.DisplayPhrase;
        }

        /// <summary>The airport's chart (its data), the one of that ICAO code where none is given.</summary>
        private Airport GetChartModel(Airport apt, string icao) => apt ?? DataMgr.GetAirport(icao);

        private static class AtcController
        {
            /// <summary>What a hand-off to a controller of the type says ("... Approach on ...").</summary>
            public static string NewControllerHandoffPhrase(string type, string otherType) => " " + type + " on ";
        }

        private static class PhraseKeys
        {
            public static string clrThenDirectTo => AtcPhraseology.PhraseologyResources.clrThenDirectTo;
        }

        private static class AP
        {
            /// <summary>The phrase after a comma with its fix put in (", then direct TOLIX"); without the phrase, the fallback and the fix.</summary>
            public static string ClrThenComma(string phrase, string fallback, string fix) =>
                ", " + (string.IsNullOrEmpty(phrase) ? fallback + " " + fix : phrase.Replace("Fix", fix));
        }
        #endregion
    }

    public partial class FlightStateMgr
    {
        /// <summary>Set to 1 when vectors onto an approach start at the aircraft's position.</summary>
        public int Vectors { get; set; }

        /// <summary>How often the approach's distance condition was met; a resent approach starts it again.</summary>
        public int cDistConditionMet { get; set; }

        /// <summary>How far the aircraft is from each trigger, in seconds at its speed.</summary>
        public TriggerSeconds TriggerDistances => FlightTriggerSecondsTo;
    }
}

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
        /// <summary>
        /// The approach clearance for the assigned approach ("Cleared for RNAV approach runway 09"),
        /// with the airport named when asked; with readback the pilot's reply repeats it.
        /// </summary>
        internal static void CheckApproachAuthorization(ref SpeechExchange exch, bool namesAirport, bool readback)
        {
            Approach appr = ATCMgr.AssignedApproach;
            if (appr?._Runway == null)
                return;
            string to = namesAirport ? " to " + appr._Airport.SpokenName : "";
            exch.InitialPhrase += $" Cleared for {appr.TypeStr} approach runway {appr._Runway.SpokenName}{to}";
            exch.DisplayPhrase += $" Cleared for {appr.TypeStr} approach runway {appr._Runway.RwyName}{to}";
            if (readback)
            {
                exch.ResponsePhrase += $" Cleared for {appr.TypeStr} approach runway {appr._Runway.SpokenName}";
                exch.DisplayResponsePhrase += $" Cleared for {appr.TypeStr} approach runway {appr._Runway.RwyName}";
            }
        }

        /// <summary>The clearance was given already: the pilot acknowledges (with roger) instead of repeating it.</summary>
        internal static void ParrotDestroyer(ref SpeechExchange exch, bool roger)
        {
            exch.ResponsePhrase = exch.DisplayResponsePhrase = roger ? "Roger." : "";
        }

        /// <summary>No tower to hand the pilot to: the frequency change is approved.</summary>
        internal static void ConfigPhraseForChange(ref SpeechExchange exch)
        {
            exch.InitialPhrase += ", " + strings.NON_FREQ_CHANGE_TO + ".";
            exch.DisplayPhrase += ", " + strings.NON_FREQ_CHANGE_TO + ".";
        }
    }
}
