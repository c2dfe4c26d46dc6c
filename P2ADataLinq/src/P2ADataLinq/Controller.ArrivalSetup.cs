/*
 * Sets up arrivals for the controller: it picks the waypoint to fly to next, builds VFR
 * pattern-entry clearance text, and prepares IFR arrival airports. It reads flight plans from
 * DataMgr and the assigned approach from ATCMgr. It writes the assigned runway, approach, altitude
 * and flight state back to ATCMgr and FltStateMgr. IFR setup first runs Airport.SetUpForArrival,
 * then blocks while the speech grammar reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using System.Windows;
using P2ADataLinq.Speech;
using System.Web;
using AudioSwitcher.AudioApi.CoreAudio;
using System.Runtime;
using System.Net.Http;
using P2ADataLinq.Data.FltPlan;

namespace P2ADataLinq
{
    public partial class Controller:NotifyPropertyChangedBase
    {
        /// <summary>
        /// Returns the flight plan's next waypoint, else the second named waypoint of the assigned
        /// approach, stepping past a "TOD" entry to the waypoint after it; the result is null when
        /// neither source yields one.
        /// </summary>
        private Wpt NextNextWpt()
        {
            Wpt _nextWpt = DataMgr.ATCFltPlan.NextWpt;
            if (_nextWpt == null)
            {
                _nextWpt = DataMgr.ATCFltPlan.GetNearestActiveWpt(DataMgr.userAcft.Position);
                _nextWpt = DataMgr.ATCFltPlan.NextWpt;
            }

            if (_nextWpt == null)
            {
                if (ATCMgr.AssignedApproach != null) 
                {
                    // Index 1 is the approach's second named waypoint, so this needs the list to
                    // hold at least two entries.
                    _nextWpt = ATCMgr.AssignedApproach.NamedWpts[1];
                }
            }

            //check if we've passed this fix and need to go to the next one  
            if (_nextWpt != null)
            {
                if (_nextWpt.Identifier == "TOD")
                {
                    // The "TOD" entry is skipped in favour of the waypoint after it, whether
                    // _nextWpt came from the flight plan or the approach list.
                    _nextWpt = _nextWpt.NextWaypoint;
                }
            }

            return _nextWpt;
        }

        /// <summary>
        /// Sets up a VFR pattern entry. Pass null if you don't have a pilot defined RW name. 
        /// </summary>
        private void SetUpVFRPatternEntry(Runway Runway, ref SpeechExchange exchange)
        {
            // With no pilot-named runway, the airport is resolved in this order: ATC plan
            // destination (or GPS plan destination if there is no ATC plan), then this
            // controller's Airport, then the user aircraft's nearest airport; its VFRArrivalRunway
            // is used.
            if (Runway == null)
            {
                //Assign patern
                FltPlan fp = DataMgr.ATCFltPlan;
                if (fp == null)
                {
                    fp = DataMgr.GPSFltPlan;
                }
                Airport arr = fp.DestinationAirport;
                if (arr == null && Airport != null)
                {
                    arr = Airport;
                }

                if (arr == null)
                {
                    if (DataMgr.userAcft != null)
                    {
                        arr = DataMgr.userAcft.NearestAirport;
                    }
                }

                Runway = arr.VFRArrivalRunway;
                
            }

            // AssignedRunway is stored first because the VFR approach is then built from it,
            // starting at the aircraft's current position.
            ATCMgr.AssignedRunway = Runway;
            ATCMgr.AssignedApproach = ATCMgr.AssignedRunway.CreateVFRApproach(DataMgr.userAcft.Position, P2AEnums.ApproachType.VFRPattern);



            string VFRPatDir = ATCMgr.AssignedRunway.PatternDir;
            // A runway without a pattern direction defaults to a left pattern, "L".
            if (String.IsNullOrEmpty(VFRPatDir))
            {
                VFRPatDir = "L";
            }

            
            // A default response is supplied only when the caller left none; the $atcAssignedRNAV
            // token is left in the text unchanged here.
            if (String.IsNullOrEmpty(exchange.ResponsePhrase))
            {
                exchange.ResponsePhrase = "leave $atcAssignedRNAV altitude and heading and remain VFR.";
                exchange.DisplayResponsePhrase = "leave $atcAssignedRNAV altitude and heading and remain VFR.";
            }

            // The four strings are kept parallel: InitialPhrase and ResponsePhrase are the spoken
            // forms, and the Display variants are the on-screen forms.
            exchange.InitialPhrase += " VFR entry.";
            exchange.ResponsePhrase += " VFR entry."; ;
            exchange.DisplayPhrase += " VFR entry.";
            exchange.DisplayResponsePhrase += " VFR entry.";

            // The identifier of the approach's first named waypoint chooses the entry wording
            // below; First() throws if the approach has no named waypoints, and a null identifier
            // falls to the default case.
            string wptName = ATCMgr.AssignedApproach.NamedWpts.First().Identifier ;

            if(wptName == null)
                wptName = "";

            switch (wptName)
            {
                case "Fibonacci":
                    {
                        exchange.InitialPhrase += " Overfly Fibonacci.";
                        exchange.ResponsePhrase += " Overfly Fibonacci.";
                        exchange.DisplayPhrase += " Overfly Fibonacci.";
                        exchange.DisplayResponsePhrase += " Overfly Fibonacci.";
                        break;
                    }
                case "Right Fork":
                    {
                        exchange.InitialPhrase += " Leave " + VFRPatDir + " over Right Fork.";
                        exchange.ResponsePhrase += " Leave " + VFRPatDir + " over Right Fork.";
                        exchange.DisplayPhrase += " Leave " + VFRPatDir + " over Right Fork.";
                        exchange.DisplayResponsePhrase += " Leave " + VFRPatDir + " over Right Fork.";
                        break;
                    }
                case "Lazy Eight":
                    {
                        exchange.InitialPhrase += " Leave " + VFRPatDir + " over Lazy Eight.";
                        exchange.ResponsePhrase += " Leave " + VFRPatDir + " over Lazy Eight.";
                        exchange.DisplayPhrase += " Leave " + VFRPatDir + " over Lazy Eight.";
                        exchange.DisplayResponsePhrase += " Leave " + VFRPatDir + " over Lazy Eight.";
                        break;
                    }
                case "Flyblind":
                    {
                        // The distance from the first named waypoint to the runway is floored, so
                        // 4.7 becomes 4. It is spoken through GenerateNumberPhonetic and displayed
                        // as "4".
                        double dist = Math.Floor(ATCMgr.AssignedApproach.NamedWpts.First().Position.DistanceTo(ATCMgr.AssignedRunway.Position) );
                        exchange.InitialPhrase += " Leave " + SpeechGenerator.GenerateNumberPhonetic((int)dist) + " miles to Flyblind.";
                        exchange.ResponsePhrase += " Leave " + SpeechGenerator.GenerateNumberPhonetic((int)dist) + " miles to Flyblind.";
                        exchange.DisplayPhrase += " Leave " + dist.ToString() + " miles to Flyblind.";
                        exchange.DisplayResponsePhrase += " Leave " + dist.ToString() + " miles to Flyblind.";
                        break;
                    }
                // "The Parallel Entry" and any unrecognised identifier share the "over the field"
                // wording.
                case "The Parallel Entry":
                default:
                    {   
                        exchange.InitialPhrase += " Leave " + VFRPatDir + " over the field.";
                        exchange.ResponsePhrase += " Leave " + VFRPatDir + " over the field.";
                        exchange.DisplayPhrase += " Leave " + VFRPatDir + " over the field.";
                        exchange.DisplayResponsePhrase += " Leave " + VFRPatDir + " over the field.";
                        break;
                    }
            }

            // Spoken text uses the runway's SpokenName and displayed text uses RwyName; all four
            // then get the pattern altitude string.
            exchange.InitialPhrase += " " + ATCMgr.AssignedRunway.SpokenName;
            exchange.ResponsePhrase += " " + ATCMgr.AssignedRunway.SpokenName;
            exchange.DisplayPhrase += " " + ATCMgr.AssignedRunway.RwyName;
            exchange.DisplayResponsePhrase += " " + ATCMgr.AssignedRunway.RwyName;
            exchange.InitialPhrase += " maintain " + ATCMgr.AssignedRunway.PatternAltStr;
            exchange.ResponsePhrase += " maintain " + ATCMgr.AssignedRunway.PatternAltStr;
            exchange.DisplayPhrase += " maintain " + ATCMgr.AssignedRunway.PatternAltStr;
            exchange.DisplayResponsePhrase += " maintain " + ATCMgr.AssignedRunway.PatternAltStr;
            
            
            // The flight state and the assigned altitude (pattern altitude in feet) are updated
            // only after the phrases are complete.
            DataMgr.FltStateMgr.State = FlightState.VFRArrival;

            //we want to fly the downwind leg, so we need the assigned alt and the alt effective. 
            ATCMgr.AssignedAltitude = ATCMgr.AssignedRunway.PatternAltFt;
            // Removing "arrivevfr" from HandledTriggers means that trigger is no longer recorded
            // as handled; the removal result is not used.
            bool suc = DataMgr.FltStateMgr.HandledTriggers.Remove("arrivevfr");
        }

        /// <summary>
        /// Returns the recognised runway name with every case-sensitive "visual" removed, so "27
        /// visual" becomes "27 " with the space kept; an empty string is returned when speech is
        /// null.
        /// </summary>
        private string AssignRunway(SpeechInteraction speech)
        {
            string rwy = "";
            if (speech != null)
            {
                rwy = speech.GetRunwayName().Replace("visual", ""); 
            }

            return rwy;
        }

        /// <summary>
        /// Returns the value of the "patternrequest" subject, or an empty string when speech or the
        /// subject is null or the value is empty.
        /// </summary>
        private string GetVFRPatternDir(SpeechInteraction speech)
        {
            string rwy = "";
            if (speech != null)
            {
                PhraseSubject subj = speech.GetSubject("patternrequest");
                if (subj != null)
                {
                    if (!string.IsNullOrEmpty(subj.Value))
                    {
                        rwy = subj.Value;
                    }
                }
            }

            return rwy;
        }

        /// <summary>
        /// Sets up ILS approach with lookup of airport from userAcft context. 
        /// </summary>
        public void SetUpIFRArrival(bool STARIsOptional, bool UpdateATCFPL, string ReqRWName="")
        {
            // Without an ATC plan destination, nothing is set up and IFRArrivalSetupComplete keeps
            // its previous value.
            if (DataMgr.ATCFltPlan == null || DataMgr.ATCFltPlan.DestinationAirport == null)
            {
                return; 
            }

            Airport apt = DataMgr.ATCFltPlan.DestinationAirport;

            logger.Info("Setting up approach for " + apt.IcaoCode);
            // The completion flag stays false across both the airport setup and the grammar
            // reload.
            ATCMgr.IFRArrivalSetupComplete = false;
            // Pilot runway selection is forced when either ForcePilotRunwaySelection or
            // ForceArrRwy is set.
            bool suc = apt.SetUpForArrival(DataMgr.ATCFltPlan, UpdateATCFPL, ReqRWName, AppSettings.ForcePilotRunwaySelection || AppSettings.ForceArrRwy);

            //init grammar with new stuff.
            ComChannelMgr.speechRecognizer.LoadGrammar(30).GetAwaiter().GetResult();

            // This is reached only after GetResult has blocked until LoadGrammar's task finished,
            // so the flag marks both steps as done.
            ATCMgr.IFRArrivalSetupComplete = true;

        }

        /// <summary>
        /// Prepares a given arrival airport at most once, using its ArrivalSetupComplete flag, then
        /// assigns its VFR arrival runway; a null airport leaves everything unchanged.
        /// </summary>
        private void SetUpArrivalAirport(Airport Airport, string ReqSTARName, GeoPoint Position )
        {
            if(Airport == null)
            {
                return; 
            }

            if (Airport != null)
            {
                if (!Airport.ArrivalSetupComplete)
                {
                    // The ATC plan is passed with update set to true, and ReqSTARName fills the
                    // third argument.
                    Airport.SetUpForArrival(DataMgr.ATCFltPlan, true, ReqSTARName, AppSettings.ForcePilotRunwaySelection || AppSettings.ForceArrRwy);
                }
            }
            
            // The grammar reloads only when an ATC plan exists, and it blocks the caller like the
            // IFR path.
            if (DataMgr.ATCFltPlan != null)
            {
                //init grammar with new stuff. 
                ComChannelMgr.speechRecognizer.LoadGrammar(30).GetAwaiter().GetResult();
            }

            // The VFR arrival runway is assigned whether or not setup ran in this call.
            ATCMgr.AssignedRunway = Airport.VFRArrivalRunway;
        }
    }



}
