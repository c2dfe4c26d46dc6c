/*
 * Fills ATC-related placeholders in spoken phrase templates, returning the text for one variable
 * name at a time. GetATCPhraseVariableValue first works out an airport through ResolveAirport,
 * then switches on the variable and reads the radio stack, the assigned controller, the user
 * aircraft or the assigned altitude. Any missing data or unknown variable yields an empty string,
 * so the phrase can still be assembled.
 */
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
        #region SpeechExchange Phrases
        /// <summary>
        /// Picks an airport by fixed priority: a FromAirports value already resolved on the option,
        /// then the active channel controller's airport, then the nearest airport when on the
        /// ground or in a landing state, then the ATC flight plan, then the GPS flight plan. It
        /// returns null when there is no user aircraft or no source applies.
        /// </summary>
        private static Airport ResolveAirport(PhraseOption option)
        {
            Airport airport = null;

            if (DataMgr.userAcft != null)
            {
                // The tag of the first matching resolved value wins; later matches are ignored.
                var atcs = option.resolvedPhraseVariables.Where(x => x.VariableName == P2ADataLinq.Enums.PhraseVariable.FromAirports);
                if (atcs.Count() > 0)
                {
                    airport = atcs.First().SelectedValue.Tag as Airport;
                }
                else if (ComChannelMgr.ActiveChannel.controller.Airport != null)
                {
                    airport = ComChannelMgr.ActiveChannel.controller.Airport;
                }
                else if (DataMgr.userAcft.OnGround || (new FlightState[] { FlightState.LandingPattern, FlightState.LandingRoll, FlightState.TouchAndGoLandingRoll, FlightState.ClearedTouchAndGo, FlightState.ClearedToLand, FlightState.ClearOfActive }.Contains(DataMgr.FltStateMgr.State)))
                {
                    airport = DataMgr.userAcft.NearestAirport;
                }
                else if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                {
                    airport = DataMgr.ATCFltPlan.DepartureAirport;
                    // Destination replaces departure when the unresolved phrase variables include
                    // FromAirports, or when the aircraft is farther from departure than from
                    // destination. With departure 12 away and destination 30 away, departure is
                    // kept.
                    if (option.phraseVariables.Any(x => x.VariableName == P2ADataLinq.Enums.PhraseVariable.FromAirports) || DataMgr.userAcft.DistanceToAirport(DataMgr.ATCFltPlan.DepartureAirport) > DataMgr.userAcft.DistanceToAirport(DataMgr.ATCFltPlan.DestinationAirport))
                    {
                        airport = DataMgr.ATCFltPlan.DestinationAirport;
                    }
                }
                else if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null && DataMgr.GPSFltPlan.DestinationAirport != null)
                {
                    // Same selection as the ATC flight plan branch, used only when no complete ATC
                    // plan exists.
                    airport = DataMgr.GPSFltPlan.DepartureAirport;
                    if (option.phraseVariables.Any(x => x.VariableName == P2ADataLinq.Enums.PhraseVariable.FromAirports) || DataMgr.userAcft.DistanceToAirport(DataMgr.GPSFltPlan.DepartureAirport) > DataMgr.userAcft.DistanceToAirport(DataMgr.GPSFltPlan.DestinationAirport))
                    {
                        airport = DataMgr.GPSFltPlan.DestinationAirport;
                    }
                }
            }
            return airport;
        }
        public static string GetATCPhraseVariableValue(string variable, PhraseOption option)
        {
            // The airport is resolved for every variable, though only the CancelIFR case below
            // uses it.
            var airport = ResolveAirport(option);

            switch (variable)
            {
                case P2ADataLinq.Enums.PhraseVariable.ATCFrequency:
                    if (P2ASIM.radioStack.ActiveComCtlr != null)
                    {
                        return P2ASIM.radioStack.ActiveComCtlr.SpokenFrequency;
                    }
                    return "";

                case P2ADataLinq.Enums.PhraseVariable.ATCFacility:
                    if (ATCMgr.AssignedController != null)
                    {
                        return ATCMgr.AssignedController.SpokenName;
                    }
                    return "";

                case P2ADataLinq.Enums.PhraseVariable.ATCFacilityType:
                    if (ATCMgr.AssignedController != null)
                    {
                        return ATCMgr.AssignedController.SpokenTypeName;
                    }
                    return "";

                case P2ADataLinq.Enums.PhraseVariable.ATCFirstName:
                    if (ATCMgr.AssignedController != null)
                    {
                        return ATCMgr.AssignedController.SpokenName;
                    }
                    return "";

                case P2ADataLinq.Enums.PhraseVariable.FullCallsign:
                    if (DataMgr.userAcft != null)
                    {
                        return DataMgr.userAcft.SpokenCallSign + "";
                    }
                    return "";

                case P2ADataLinq.Enums.PhraseVariable.AssignedAltitude:
                    // Zero or less means no altitude is assigned, so no verb phrase is spoken.
                    if (ATCMgr.AssignedAltitude > 0)
                    {
                        // The returned verb fragments carry leading and trailing spaces so they
                        // splice between words of the template. If the rounded altitude is 6000
                        // and the assignment is 5000, the descend wording is chosen.
                        if (DataMgr.userAcft.AltMSLRoundedToNearest(100) == ATCMgr.AssignedAltitude)
                        {
                            return " and maintain ";
                        }
                        else if (DataMgr.userAcft.AltMSLRoundedToNearest(100) > ATCMgr.AssignedAltitude)
                        {
                            return " and descend to maintain ";
                        }
                        else if (DataMgr.userAcft.AltMSLRoundedToNearest(100) < ATCMgr.AssignedAltitude)
                        {
                            return " and climb to maintain ";
                        }
                        return "";
                    }
                    return "";

                case P2ADataLinq.Enums.PhraseVariable.AssignedAlt:
                    if (ATCMgr.AssignedAltitude > 0)
                    {
                        // Passing the aircraft's current transition altitude lets the spoken form
                        // depend on it.
                        return ATCMgr.SpokenAssignedAltitude(DataMgr.userAcft.CurrentTransitionAltitude);
                    }
                    return "";

                case P2ADataLinq.Enums.PhraseVariable.CancelIFR:
                    // A fresh exchange and an empty info list are passed, so any updates CancelIFR
                    // writes into them are dropped; only its returned text is used.
                    List<ATCInfo> infos = new List<ATCInfo>();
                    SpeechExchange updateSE = new SpeechExchange();
                    return CancelIFR(ref updateSE, airport, infos);
            }
            return "";
        }
        #endregion SpeechExchange Phrases
    }
}
