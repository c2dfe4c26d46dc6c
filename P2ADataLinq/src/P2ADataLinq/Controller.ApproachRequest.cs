using System;
using System.Linq;
using System.Media;
using System.Speech.Recognition;
using System.Speech.Synthesis;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.Speech;
using NLog;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {

        #region Approach Msgs

        /// <summary>
        /// Handles a pilot's approach request. An approach is assigned only when none is set yet,
        /// and the assignment is never changed here; a differing request gets the assigned approach
        /// offered back. Phrases are appended to apRequest, so text already present is kept.
        /// </summary>
        private void Controller_ApproachRequest(SpeechInteraction subjPhrase, ref SpeechExchange apRequest)
        {

            _log.Info("Controller_ApproachRequest");

            if (ATCMgr.AssignedApproach == null)
            {
                // Nav to Gate App request, but not assigned yet
                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.ActiveApproach != null)
                {
                    // The flight plan's active approach becomes the assignment only while
                    // AssignedApproach is null, so a later flight plan change does not replace it.
                    ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;  // We should already have one in the flight plan. We only get here is assigned is null
                }
                else if (subjPhrase.GetSubject("gate") == null && subjPhrase.GetSubject("approachtype") != null &&   // alternate way to assign approach
                    subjPhrase.GetSubject("requestofficial") != null && subjPhrase.GetSubject("bybearcross") != null)
                {
                    // A request naming an approach type, an official request and a bearing cross,
                    // with no gate, is passed on as a gate request, and nothing further runs here.
                    Controller_ApproachGateRequest(subjPhrase, ref apRequest);
                    return;
                }
                else
                {
                    apRequest.InitialPhrase += "SorryButI'veBeenYetToAssignYouAnApproachToTheDestinationAirportPleaseWaitForImmediateAssignmentWhenConvenient";  //app req when assigned null
                    apRequest.DisplayPhrase += "SorryButI'veBeenYetToAssignYouAnApproachToTheDestinationAirportPleaseWaitForImmediateAssignmentWhenConvenient"; //app req when assigned null
                    return;
                }
            }

            PhraseSubject subj = subjPhrase.GetSubject("approachtype");
            if (subj == null)
                subj = subjPhrase.GetSubject("intersection");


            if (subj != null && !string.IsNullOrEmpty(subj.Value))
            {
                if (subj.Value.Equals("ILSonly", StringComparison.OrdinalIgnoreCase))
                    subj.Value = "ILS";

                // Enum.TryParse is case-sensitive and fails on a value that names no ApproachType
                // member, so recognized values must match the enum names exactly, as "ILSonly" is
                // mapped to "ILS" above.
                ApproachType apType;
                if (!Enum.TryParse(subj.Value, out apType))
                {
                    // An intersection name is no approach type, so the assigned approach is read back.
                    apRequest.InitialPhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                    apRequest.DisplayPhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                    apRequest.ResponsePhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                    apRequest.DisplayResponsePhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                    return;
                }

                string rwyName = subjPhrase.GetRunwayName();

                // With no runway name, nothing is appended and no trigger is recorded, even when
                // an approach type was heard.
                if (!string.IsNullOrEmpty(rwyName))
                {
                    if (rwyName.Trim().EndsWith("R"))  // Remove R for Right
                    {
                        // this is not conclusive. Say a airport has runway 2,11,15, and 24. "2 4" (for 24) would be matched, by "4" would not.
                        if (subjPhrase.GetSubject("altitude") != null && subjPhrase.FullText.ToLower().Contains(" fix "))  // not conclusive  .. think direct to point  at "LEVER 2400 INTERSECTION"  
                        {
                            // The trailing R is stripped only when "fix" occurs exactly once in
                            // the phrase, which keeps real right-hand runway names from losing
                            // their R.
                            if (StringMgr.CountStringOccurrences(subjPhrase.FullText, "fix", false) == 1)  // The second clause above is NOT conclusive in many cases. ie there should ONLY be one "fix" or we ignore removing R.  This is huge with runways of form "4 L"  
                                rwyName = StringMgr.RemoveString(rwyName,"R", "",StringComparison.OrdinalIgnoreCase);
                        }
                    }

                    // A mismatch in either approach type or runway name counts as a change
                    // request. Null runway names compare as empty strings, and names compare
                    // without their RW prefix (GetRunwayName gives it, a runway's name may lack it).
                    if (ATCMgr.AssignedApproach != null && (!ATCMgr.AssignedApproach.isEquivalentType(apType) || (ATCMgr.AssignedApproach._Runway.Name ?? "").Replace("RW", "") != (rwyName ?? "").Replace("RW", "")))
                    {                       
                        // can't change with P3D since always "norw" and "local"
                        if (string.IsNullOrEmpty(apRequest.ResponsePhrase))  // if not a second comm request (ie: Add'l Comm Request) where they call and is assigned correct app
                        {
                            apRequest.ResponsePhrase = " I can't change your approach assignment.";
                            apRequest.DisplayResponsePhrase = " I can't change your approach assignment.";
                        }

                        if (ATCMgr.AssignedApproach.Type == ApproachType.LocalizerOnly || ATCMgr.AssignedApproach.Type == ApproachType.Localizer_Backcourse)
                        {
                            // Localizer approaches are offered only when the runway differs; a
                            // type-only mismatch on the same runway appends no offer.
                            if ((ATCMgr.AssignedApproach.RwyName ?? "").Replace("RW", "") != (rwyName ?? "").Replace("RW", ""))
                            {
                                apRequest.InitialPhrase += " But I can assign you the " + ATCMgr.AssignedApproach.SpokenName;
                                apRequest.DisplayPhrase += " But I can assign you the " + ATCMgr.AssignedApproach.SpokenName;
                                apRequest.ResponsePhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                                apRequest.DisplayResponsePhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                            }
                        }
                        else  // this applies to any ils/rnav, etc and not localizer only
                        {
                            apRequest.InitialPhrase += " But I can assign you the " + ATCMgr.AssignedApproach.SpokenName;
                            apRequest.DisplayPhrase += " But I can assign you the " + ATCMgr.AssignedApproach.SpokenName;
                            apRequest.ResponsePhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                            apRequest.DisplayResponsePhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                        }
                    }
                    else  // else we request an approach that matches our assigned approach.
                    {
                        // The check keeps "ApproachRequest" from being added twice when the pilot
                        // repeats a matching request.
                        if (!DataMgr.FltStateMgr.LongHandledTriggers.Contains("ApproachRequest"))
                        {
                            DataMgr.FltStateMgr.LongHandledTriggers.Add("ApproachRequest");
                        }                       
                    }
                }
            }
            else
            {
                // With no approach type or intersection heard, the assigned approach is read back
                // to the pilot.
                apRequest.InitialPhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                apRequest.DisplayPhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                apRequest.ResponsePhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;
                apRequest.DisplayResponsePhrase += ".Because it's  " + ATCMgr.AssignedApproach.SpokenName;

            }

        }
        #endregion


    }
}
