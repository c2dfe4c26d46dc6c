/*
 * Builds the list of choices a pilot can pick for one placeholder in a spoken phrase, such as an
 * approach, airport, runway, gate, heading or altitude. GetPilotPhraseVariableOptions finds the
 * phrase variable by title in the PhraseOption, clears its PossibleValueOptions and refills them
 * from a branch chosen by the requested title. The dynamic branches read shared state: DataMgr
 * supplies the user aircraft, the ATC and GPS flight plans and the flight state, and ATCMgr
 * supplies the assigned approach and altitude. They also read variables the phrase has already
 * resolved, so earlier selections narrow later ones. Other branches fill in fixed word lists. The
 * method returns the variable's own option list, and the altitude branch can also write
 * ATCMgr.AssignedAltitude and the variable's SelectedValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
        

        /// <summary>
        /// Returns an empty list when option is null, when the title is null or empty, or when the
        /// phrase has no variables even after a refresh. Otherwise the result is the
        /// PossibleValueOptions of the matched or substitute variable, after the branch for
        /// variableTitle has rebuilt it. A title that matches no case leaves that list empty.
        /// </summary>
        public static List<PhraseVariableOption> GetPilotPhraseVariableOptions(string variableTitle, PhraseOption option)
        {
            PhraseVariable variable = null;
             
            // Returned only by the early exits; every later path returns the variable's list
            // instead.
            List<PhraseVariableOption> ret = new List<PhraseVariableOption>(); 

            if (option == null || string.IsNullOrEmpty(variableTitle))
                return ret;
            // Variables are loaded on demand: a null or empty collection triggers
            // RefreshPhraseVariables, and the count is checked again after it.
            if (option.phraseVariables == null || option.phraseVariables.Count() == 0)
                option.RefreshPhraseVariables();

            if (option.phraseVariables.Count() == 0)
                return ret;

            // Exact, case-sensitive match on Title; when titles repeat, the first match wins.
            variable = option.phraseVariables.Where(v => v.Title == variableTitle).FirstOrDefault();
            // When the requested title is not among the phrase's variables, a substitute variable
            // is built from the selected value of the first variable whose title starts with
            // "VAL". The switch below still branches on variableTitle, not on the substitute's
            // title. With no such selected value there is no variable and the list is empty.
            if (variable == null)
            {
                var title = option.phraseVariables.Where(p => p.Title.StartsWith("VAL")).Select(p => p.SelectedValue).FirstOrDefault()?.Value;
                variable = title == null ? null : new PhraseVariable(title);
            }
            if (variable == null)
                return ret; 
            // The ATC plan is preferred, but only when it has a destination airport. Otherwise the
            // GPS plan is used even if it is null or also lacks one, so flightPlan can still be
            // null below. Only the VAL1 airport branch and the altitude branch read it.
            var flightPlan = DataMgr.ATCFltPlan;
            if (flightPlan == null || flightPlan.DestinationAirport == null)
                flightPlan = DataMgr.GPSFltPlan;


            // Options are rebuilt from scratch on every call. Because variable is normally the
            // instance held in option.phraseVariables, its earlier options are discarded in place.
            variable.PossibleValueOptions.Clear();
            switch (variableTitle)
            {
                case "VAL1 > APPROACH <":


                    // Approaches come from the first available source, in this order: the runway
                    // chosen for "VAL1 > RUNWAY <", the airport chosen for "VAL1 > AIRPORT <", the
                    // runway of ATCMgr.AssignedApproach, the closest airports when a city variable
                    // is in the phrase but not yet resolved, and lastly the airport inferred from
                    // the flight plan.
                    List<Approach> approaches = new List<Approach>();
                    PhraseVariable variable1 = option.resolvedPhraseVariables.Any(v => v.Title == "VAL1 > RUNWAY <") ? option.resolvedPhraseVariables.Find(p => p.Title == "VAL1 > RUNWAY <") : null;
                    if (variable1 != null)
                    {
                        // If the resolved runway's tag is not a Runway, no approaches are added
                        // and the later sources are not tried, so only the UNKNOWN option remains.
                        Runway runway = variable1.SelectedValue.Tag as Runway;
                        if (runway != null)
                        {
                            approaches.AddRange(runway.Approaches.Select(a => a).DistinctBy(z => z.Value));
                        }
                    }
                    else
                    {
                        variable1 = option.resolvedPhraseVariables.Any(v => v.Title == "VAL1 > AIRPORT <") ? option.resolvedPhraseVariables.Find(p => p.Title == "VAL1 > AIRPORT <") : null;
                        if (variable1 != null)
                        {
                            // Same rule as the runway branch: a tag that is not an Airport ends
                            // the search with no approaches.
                            Airport tagAirport = variable1.SelectedValue.Tag as Airport;
                            if (tagAirport != null)
                            {
                                approaches.AddRange(tagAirport.Approaches.Select(a => a).DistinctBy(z => z.Value));
                            }
                        }
                        else
                        {
                            if (ATCMgr.AssignedApproach != null)
                            {
                                // Takes every approach to the assigned approach's runway, not only
                                // the assigned one, deduplicated by Value.
                                approaches.AddRange(ATCMgr.AssignedApproach._Runway.Approaches.Select(a => a).DistinctBy(z => z.Value).Select(p => p).ToList());
                            }
                            else if (!option.resolvedPhraseVariables.Any(v => v.Title == "VAL1 > CITY <") && option.phraseVariables.Any(p => p.Title == "VAL1 > CITY <"))
                            {
                                // DistinctBy runs per airport, so if two airports have approaches
                                // with the same Value, each contributes an entry.
                                foreach(var airport in DataMgr.userAcft.GetClosestAirports(50).ToList().Distinct())
                                {
                                    approaches.AddRange(airport.Approaches.Select(a => a).DistinctBy(z => z.Value));
                                }
                            }
                            else
                            {
                                // The flight-plan airport is the last resort; a null result leaves
                                // only the UNKNOWN option.
                                var dest = InferAirportFromFlightPlan(option);
                                if (dest != null)
                                {
                                    approaches.AddRange(dest.Approaches.Select(a => a).DistinctBy(z => z.Value));
                                }
                            }
                        }
                    }

                    foreach (var a in approaches)
                    {
                        // Every approach option gets "VAL2 > CITY <" as its third argument,
                        // whatever title is being filled.
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, a, "VAL2 > CITY <"));
                    }
                    // Only the first option whose Value is "NO PREFERENCE" is renamed UNKNOWN, in
                    // both value and display. The check below adds an UNKNOWN entry only when none
                    // exists, so the list holds at least one UNKNOWN option even when no
                    // approaches were found.
                    var plValue = variable.PossibleValueOptions.Where(p => p.Value == "NO PREFERENCE").FirstOrDefault();
                    if (plValue != null)
                    {
                        plValue.Value = "UNKNOWN";
                        plValue.DisplayValue = "UNKNOWN";
                    }

                    if (!variable.PossibleValueOptions.Where(po => po.Value == "UNKNOWN").Any())
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "UNKNOWN", "UNKNOWN", null));
                    break;
                case "VAL1 > AIRPORT <":
                    // The destination from the chosen plan is offered; the nearest airport is used
                    // when neither plan has a destination airport.
                    if (flightPlan != null && flightPlan.DestinationAirport != null)
                    {
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, flightPlan.DestinationAirport, "VAL1 > AIRPORT <"));
                    }
                    else if (DataMgr.userAcft != null)
                    {
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, DataMgr.userAcft.NearestAirport, "VAL1 > AIRPORT <"));
                    }
                    break;
                
                case "VAL2 > AIRPORT <":
                    // As in the VAL1 airport case, each plan is checked for a destination in
                    // turn, falling back to the GPS plan and then to the nearest airport.
                    if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DestinationAirport != null)
                    {
                        // Unlike the VAL1 airport branch, these options pass an empty string as
                        // the third argument.
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, DataMgr.ATCFltPlan.DestinationAirport, ""));
                    }
                    else if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DestinationAirport != null)
                    {
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, DataMgr.GPSFltPlan.DestinationAirport, ""));
                    }
                    else if (DataMgr.userAcft != null)
                    {
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, DataMgr.userAcft.NearestAirport, ""));
                    }
                    break;

                case "VAL2 > FRQ <":
                    // One option per entry in ATCController.selectionTypeNames, with the name as
                    // both value and display text and no tag.
                    foreach (string typeName in ATCController.selectionTypeNames)
                    {
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, typeName, typeName, null));
                    }
                    break;
                case "VAL2 > RUNWAY <":
                    // If no airport can be inferred, the branch breaks and leaves the list empty.
                    Airport arpt = InferAirportFromFlightPlan(option);
                    if (arpt == null)
                        break;
                    
                    List<Runway> runways = new List<Runway>();
                    // A resolved "VAL1 > LEFT RIGHT <" choice narrows the runways, unless its
                    // value contains "NO PREFERENCE". The kept runways are those of the airport's
                    // approaches whose runway heading, as a string, equals the string form of that
                    // choice's Tag, so runways with no approach drop out. Distinct collapses a
                    // runway served by several approaches. Without that choice, all of the
                    // airport's runways are offered.
                    PhraseVariable relatedVariable = option.resolvedPhraseVariables.Find(p => p.Title == "VAL1 > LEFT RIGHT <");
                    if (relatedVariable != null && !relatedVariable.SelectedValue.Value.Contains("NO PREFERENCE"))
                    {
                        runways = arpt.Approaches.Where(a => a.Runway.Heading.ToString() == relatedVariable.SelectedValue.Tag.ToString()).Select(x => x.Runway).Distinct().ToList();
                    }
                    else
                        runways.AddRange(arpt._Runways);


                    variable.PossibleValueOptions = variable.PossibleValueOptions ?? new List<PhraseVariableOption>();
                    foreach (var runway in runways)
                    {
                        // The third argument is variable.Title, which for a substitute variable is
                        // the title taken from the selected value rather than variableTitle.
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, runway, variable.Title));
                    }
                    break; 


                case "VAL1 > REASON <":
                    // Fixed reasons; one entry uses the text "VAL1 > GATE <", the same string as
                    // the gate case title. The VAL2 list below is the same list without HOLD
                    // SHORT.
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "TURN REASON", "TURN REASON", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "HOLD SHORT", "HOLD SHORT", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "TERRAIN", "TERRAIN", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "VAL1 > GATE <", "VAL1 > GATE <", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "TRAFFIC", "TRAFFIC", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "AIRSPACE ISSUES", "AIRSPACE ISSUES", null));
                    break;
                case "VAL2 > REASON <":
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "TURN REASON", "TURN REASON", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "TERRAIN", "TERRAIN", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "VAL1 > GATE <", "VAL1 > GATE <", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "TRAFFIC", "TRAFFIC", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "AIRSPACE ISSUES", "AIRSPACE ISSUES", null));
                    break;
                case "VAL1 > GATE <":
                    // Requires the user aircraft, its nearest airport and that airport's gate
                    // collection; if any is null, the list stays empty.
                    if (DataMgr.userAcft == null || DataMgr.userAcft.NearestAirport == null || DataMgr.userAcft.NearestAirport._Gates == null) break;

                    foreach (var gt in DataMgr.userAcft.NearestAirport._Gates)
                    {
                        Gate g = gt;
                        {
                            if (g != null)
                            {
                                // Gates without a spoken name are skipped. For a real gate, the
                                // spoken value gets a "GATE " prefix and loses every " -"
                                // sequence, ignoring case, while the display uses GateName. For
                                // example, spoken "A -12" becomes "GATE A12". Other entries keep
                                // their spoken and plain names unchanged, and the Gate itself is
                                // the tag.
                                if (!string.IsNullOrEmpty(g.SpokenGateName))
                                {
                                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, (g.IsGate ? "GATE " + g.SpokenGateName.Replace(" -", "", StringComparison.OrdinalIgnoreCase) : g.SpokenGateName), g.IsGate ? "GATE " + g.GateName : g.GateName, g));
                                }
                            }
                        }
                    }

                    break;
                case "VAL1 > FALSE <":
                    // No options are added, so this title always yields an empty list.
                    break;
                case "VAL1 > LEFT RIGHT <":
                    // Five pattern-direction choices, each with a null tag.
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "LEFT", "LEFT", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "RIGHT", "RIGHT", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "STRAIGHT IN", "STRAIGHT IN", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "LEFT BASE", "LEFT BASE", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "RIGHT BASE", "RIGHT BASE", null));
                    break; 
                case "VAL1 > HEADING <":
                    // Eleven headings from 000 to 300 in steps of 30, with value and display alike
                    // and a null tag.
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "000", "000", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "030", "030", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "060", "060", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "090", "090", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "120", "120", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "150", "150", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "180", "180", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "210", "210", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "240", "240", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "270", "270", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "300", "300", null));
                    break; 
                case "VAL1 > FLIGHT NUMBER <":
                    // Eleven fixed flight numbers, offered as given.
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "550", "550", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "775", "775", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "1252", "1252", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "2126", "2126", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "624", "624", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "182", "182", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "1948", "1948", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "2342", "2342", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "2779", "2779", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "345", "345", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "3526", "3526", null));
                    break;
                case "VAL1 > COUNTRY <":
                    // Fifteen fixed country names. A resolved choice here feeds the country
                    // filters of the city and destination branches, which match it as a
                    // case-insensitive substring of an airport's Country.
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "BENIN", "BENIN", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "COTE D'IVOIRE", "COTE D'IVOIRE", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "MALI", "MALI", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "BURKINA FASO", "BURKINA FASO", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "GABON", "GABON", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "MOZAMBIQUE", "MOZAMBIQUE", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "SWAZILAND", "SWAZILAND", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "INDIA", "INDIA", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "CAMEROON", "CAMEROON", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "GUINEA", "GUINEA", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "NEW ZEALAND", "NEW ZEALAND", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "SOUTH SUDAN", "SOUTH SUDAN", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "ZAMBIA", "ZAMBIA", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "CHAD", "CHAD", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "GEORGIA", "GEORGIA", null));
                    break;
                case "VAL1 > CITY <":
                case "VAL1 > DESTINATION AIRPORT <":
                case "VAL2 > CITY <":

                    // The three titles share one candidate list. It starts with the nearest
                    // airport when the aircraft is on the ground or in one of the listed landing
                    // phases, then adds the GPS plan's departure and destination.
                    List<Airport> cities = new List<Airport>();
                    if (DataMgr.userAcft.OnGround || new FlightState[] { FlightState.LandingPattern, FlightState.LandingRoll, FlightState.TouchAndGoLandingRoll, FlightState.ClearedTouchAndGo, FlightState.ClearedToLand, FlightState.ClearOfActive }.Contains(DataMgr.FltStateMgr.State))
                    {
                        cities.Add(DataMgr.userAcft.NearestAirport);
                    }
                    if (DataMgr.GPSFltPlan != null)
                    {
                        if (DataMgr.GPSFltPlan.DepartureAirport != null)
                            cities.Add(DataMgr.GPSFltPlan.DepartureAirport);
                    }

                    if (DataMgr.GPSFltPlan != null)
                    {
                        if (DataMgr.GPSFltPlan.DestinationAirport != null)
                            cities.Add(DataMgr.GPSFltPlan.DestinationAirport);
                    }

                    // With nothing resolved yet, every airport from GetClosestAirports(50) joins
                    // the candidates. Otherwise only closest airports matching an already chosen
                    // country or city are added. If neither is resolved, the candidates stay
                    // limited to the nearest, departure and destination airports.
                    if (option.resolvedPhraseVariables.Count() == 0)
                    {
                        cities.AddRange(DataMgr.userAcft.GetClosestAirports(50).Select(c=>c));
                    }
                    else
                    {
                        ret.Clear();
                        if (option.resolvedPhraseVariables.Any(p => p.Title == "VAL1 > COUNTRY <"))
                        {
                            var countryVariable = option.resolvedPhraseVariables.Where(p => p.Title == "VAL1 > COUNTRY <").Select(p => p.SelectedValue.Value.ToUpperInvariant()).FirstOrDefault();
                            cities.AddRange(DataMgr.userAcft.GetClosestAirports(50).Where(p => p.Country != null && p.Country.IndexOf(countryVariable, StringComparison.OrdinalIgnoreCase) >= 0));
                        }
                        if (option.resolvedPhraseVariables.Any(p => p.Title == "VAL1 > CITY <"))
                        {
                            var cityVariable = option.resolvedPhraseVariables.Where(p => p.Title == "VAL1 > CITY <").Select(p => p.SelectedValue.Value.ToUpperInvariant()).FirstOrDefault();
                            // The city test runs each airport's City through
                            // SpokenRunwayToRunwayName before a case-insensitive substring match
                            // against the chosen city value. An airport matching both country and
                            // city is added twice here; Distinct below drops repeats that compare
                            // equal.
                            cities.AddRange(DataMgr.userAcft.GetClosestAirports(50).Where(p => P2ADataLinq.Data.SpeechGenerator.SpokenRunwayToRunwayName(p.City, true).IndexOf(cityVariable, StringComparison.OrdinalIgnoreCase) >= 0));
                        }
                    }
                    cities = cities.Distinct().ToList();
                    cities.OrderBy(p => ComChannelMgr.ActiveChannel.controller.Airport != null ? P2ADataLinq.Data.DataMgr.userAcft.Position.DistanceTo(p.Position) : 0);
                    if (variable.PossibleValueOptions == null) variable.PossibleValueOptions = new List<PhraseVariableOption>();
                    foreach (var c in cities)
                    {
                        // Every candidate is tagged "VAL1 > CITY <", for all three titles.
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, c, "VAL1 > CITY <"));
                    }
                    break;
                case "VAL2 > COMMERCIAL / GENERAL <":
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "COMMERCIAL", "COMMERCIAL", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "GENERAL", "GENERAL", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "CORPORATE", "CORPORATE", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "MILITARY", "MILITARY", null));
                    variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, "CARGO", "CARGO", null));
                    break;
                case "VAL2 > DESTINATION AIRPORT <":
                    // Candidates are added straight to the options, in this order: the nearest
                    // airport in ground or landing phases, the GPS departure, the GPS destination,
                    // then the closest airports when the GPS plan has PlanGS above zero and an
                    // aircraft profile is loaded. The resolved-variable part below comes last.
                    if (DataMgr.userAcft.OnGround || new FlightState[] { FlightState.LandingPattern, FlightState.LandingRoll, FlightState.TouchAndGoLandingRoll, FlightState.ClearedTouchAndGo, FlightState.ClearedToLand, FlightState.ClearOfActive }.Contains(DataMgr.FltStateMgr.State))
                    {
                        variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, DataMgr.userAcft.NearestAirport, "VAL2 > DESTINATION AIRPORT <"));
                    }
                    if (DataMgr.GPSFltPlan != null)
                    {
                        if (DataMgr.GPSFltPlan.DepartureAirport != null)
                            variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, DataMgr.GPSFltPlan.DepartureAirport, "VAL2 > DESTINATION AIRPORT <"));
                    }
                    if (DataMgr.GPSFltPlan != null)
                    {
                        if (DataMgr.GPSFltPlan.DestinationAirport != null)
                            variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, DataMgr.GPSFltPlan.DestinationAirport, "VAL2 > DESTINATION AIRPORT <"));
                    }

                    if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.PlanGS > 0)
                    {
                        if (AircraftProfileMgr.CurrentAcftProfile != null)
                        {
                            DataMgr.userAcft.GetClosestAirports(50).Select(ap => ap).ToList().ForEach(airport =>
                            {
                                variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, airport, "VAL2 > DESTINATION AIRPORT <"));
                            });
                        }
                    }

                    // With nothing resolved, the active channel controller's airport is offered
                    // when set, and the closest airports otherwise. When variables are resolved,
                    // the country and city choices filter the closest airports instead.
                    if (option.resolvedPhraseVariables.Count() == 0)
                    {
                        if (ComChannelMgr.ActiveChannel.controller.Airport != null)
                        {
                            variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, ComChannelMgr.ActiveChannel.controller.Airport, "VAL2 > DESTINATION AIRPORT <"));
                        }
                        else
                        {
                            DataMgr.userAcft.GetClosestAirports(50).Select(ap => ap).ToList().ForEach(airport =>
                            {
                                variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, airport, "VAL2 > DESTINATION AIRPORT <"));
                            });
                        }
                    }
                    else
                    {
                        if (option.resolvedPhraseVariables.Any(p => p.Title == "VAL1 > COUNTRY <"))
                        {
                            var countryVariable = option.resolvedPhraseVariables.Where(p => p.Title == "VAL1 > COUNTRY <").Select(p => p.SelectedValue.Value.ToUpperInvariant()).FirstOrDefault();
                            DataMgr.userAcft.GetClosestAirports(50).Where(p => p.Country != null && p.Country.IndexOf(countryVariable, StringComparison.OrdinalIgnoreCase) >= 0).ToList().ForEach(airport =>
                            {
                                variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, airport, "VAL2 > DESTINATION AIRPORT <"));
                            });
                        }
                        if (option.resolvedPhraseVariables.Any(p => p.Title == "VAL1 > CITY <"))
                        {
                            // Here the chosen city value itself is passed through
                            // SpokenRunwayToRunwayName, and airports with a null City are skipped.
                            // This is the reverse of the conversion done in the city branch.
                            var cityVariable = P2ADataLinq.Data.SpeechGenerator.SpokenRunwayToRunwayName(option.resolvedPhraseVariables.Where(p => p.Title == "VAL1 > CITY <").Select(p => p.SelectedValue.Value.ToUpperInvariant()).FirstOrDefault(), true);
                            DataMgr.userAcft.GetClosestAirports(50).Where(p => p.City != null && p.City.IndexOf(cityVariable, StringComparison.OrdinalIgnoreCase) >= 0).ToList().ForEach(airport =>
                            {
                                variable.PossibleValueOptions.Add(new PhraseVariableOption(variable, airport, "VAL2 > DESTINATION AIRPORT <"));
                            });
                        }
                    }

                    // DistinctBy keeps the first option for each Value, so the add order above
                    // decides which duplicate survives. This also replaces the list object, so the
                    // returned list is a new one, not the list cleared at the start.
                    variable.PossibleValueOptions = variable.PossibleValueOptions.DistinctBy(o => o.Value).ToList();
                    // Every call through this branch appends the variable to
                    // option.narrowedPhraseVariables, with no check for an earlier entry.
                    option.narrowedPhraseVariables.Add(variable);
                    break;
                case "VAL1 > ALT <":
                    // A nonzero AssignedAltitude is kept; only zero is replaced. Without a flight
                    // plan, the current AltMSL is set first, and a descent state with an assigned
                    // approach can still overwrite it. Example: with a flight plan, on the ground
                    // and in a state outside both lists, no assignment runs and the value stays 0.
                    if (ATCMgr.AssignedAltitude == 0)
                    {
                        if (flightPlan == null)
                        {
                            ATCMgr.AssignedAltitude = DataMgr.userAcft.AltMSL;
                        }
                        // In departure and en-route phases the flight plan's cruise altitude is
                        // used; in descent phases with an assigned approach, the top altitude of
                        // its first constrained waypoint, or the current altitude when it has none.
                        if (flightPlan != null && new FlightState[] { FlightState.Initialized, FlightState.DepartureIFR, FlightState.EnRouteIFR, FlightState.EnRouteVFRFlightFollow, FlightState.DepartureVFRFlightFollowing }.Contains(DataMgr.FltStateMgr.State))
                        {
                            ATCMgr.AssignedAltitude = flightPlan.CruiseAltitude;
                        }
                        else if (new FlightState[] { FlightState.APPRDescent, FlightState.IFRDescent, FlightState.TODDescent }.Contains(DataMgr.FltStateMgr.State) && ATCMgr.AssignedApproach != null)
                        {
                            ATCMgr.AssignedAltitude = ATCMgr.AssignedApproach.AltitudeConstrainedWpts.FirstOrDefault()?.TopAltitude ?? DataMgr.userAcft.AltMSL;
                        }
                        else
                        {
                            if (!DataMgr.userAcft.OnGround)
                                ATCMgr.AssignedAltitude = P2ADataLinq.Data.DataMgr.userAcft.AltMSL;
                        }
                    }
                    // An option is produced only when the phrase has already resolved "VAL1 > ALT
                    // <". It is built with that resolved variable as its first argument and
                    // carries the spoken and display forms of AssignedAltitude. It also becomes
                    // this variable's SelectedValue. Otherwise the list stays empty, although
                    // AssignedAltitude may have been set above.
                    var altVariable = option.resolvedPhraseVariables.Find(r => (r.Title == "VAL1 > ALT <"));
                    if (altVariable != null)
                    {
                        var altValue = new PhraseVariableOption(altVariable, null, variableTitle, null);
                        altValue.Value = P2ADataLinq.Data.SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude);
                        altValue.DisplayValue = P2ADataLinq.Data.SpeechGenerator.AltitudeDisplay(ATCMgr.AssignedAltitude);
                        variable.SelectedValue = altValue;
                        if (variable.PossibleValueOptions.Any(y => y.Value == altValue.Value))
                            break;
                        variable.PossibleValueOptions.Add(altValue);
                    }
                    break;


            }

            // variable cannot be null here because of the earlier return, so both paths return the
            // variable's own list, not ret. A caller holding that list shares it with the
            // variable, and another call for the same variable clears it again, except where a
            // branch replaces the list.
            if (variable != null)
            {
                return variable.PossibleValueOptions;
            }
            return variable.PossibleValueOptions;
        }
    }
}
