/*
 * Parses a SimBrief route string into this flight plan, working on the space-separated tokens of
 * the text. The first token gives the departure airport and optional runway, which may be followed
 * by a SID and its transition. The last token gives the destination airport, runway and approach,
 * and the token before it may name a STAR. The tokens in between are resolved into waypoints and
 * airway or direct legs and appended to route. The plan is cleared first, and the STAR token is
 * removed from the token list before the waypoint loop reads that list. A separate method trims
 * trailing waypoints near the destination from route, DisplayRoute and FullRoute together.
 */
using Microsoft.VisualBasic;
using P2ADataLinq.DataModel;
using P2ADataLinq.Helpers;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Walks route.Wpts backward from the last entry and stops at the first waypoint that
        /// should stay. Because the loop stops before index 0, the first waypoint is never removed.
        /// A waypoint is removed if it is nearer the destination than p_Wpt and its own true
        /// bearing to the destination is within 40 degrees of p_Wpt's bearing. It is also removed
        /// if it matches the destination waypoint.
        /// </summary>
        private void RemoveWaypointsFromFlightPlanAfter(Wpt p_Wpt)
        {
            //
            // Get rid of waypoints that are past the point the destination.
            //

            if (route.Count() < 2)
            {
                return;
            }

            double lDist;
            int bearingToRunway;
            // These reference values come from p_Wpt and are computed once. Every candidate
            // waypoint is compared against them.
            lDist = p_Wpt.GetDistanceTo(this.DestinationAirport.Position);
            bearingToRunway = p_Wpt.Position.BearingToTrue(this.DestinationAirport.Position);


            //
            // Work through the fix's from the destination point to make sure we didn't overshoot.
            for (int I = route.Wpts.Count() - 1; I > 0; I--)
            {
                // The angle test passes when the absolute value of Geo.TurnToBearingDegrees, taken
                // between the candidate's bearing and bearingToRunway, is below 40.
                if (route.Wpts[I].GetDistanceTo(this.DestinationAirport.Position) < lDist)
                {
                    //
                    // We are closer to the waypoint, on the defined route than we are to the destination airport, so lets
                    // see if the current fix is more than 40 degrees off a direct track to the destination airport.
                    if (System.Math.Abs(Geo.TurnToBearingDegrees(route.Wpts[I].Position.BearingToTrue(this.DestinationAirport.Position), bearingToRunway)) < 40)
                    {
                        //
                        // The waypoint is close to a direct track, to the destination airport, so remove the waypoint
                        DisplayRoute.Remove(route.Wpts[I]);
                        // The DisplayRoute and FullRoute removals must come before RemoveAt. They
                        // are handed route.Wpts[I], and after RemoveAt that index names a
                        // different waypoint or is out of range. Walking backward keeps the lower
                        // indices valid after each removal.
                        FullRoute.Remove(route.Wpts[I]);
                        route.Wpts.RemoveAt(I);
                        // The continue skips the match test below, which would otherwise read
                        // route.Wpts[I] again after that entry was removed.
                        continue;
                    }
                }

                // This is the second removal test: the waypoint equals DestinationWpt, or the
                // destination is a runway whose identifier contains this waypoint's identifier. A
                // waypoint that fails both tests ends the trim through break, so earlier waypoints
                // are kept even if they would qualify.
                if (
                    route.Wpts[I].Matches(DestinationWpt)
                    || (DestinationWpt.Type == WptType.Runway && DestinationWpt.Identifier.Contains(route.Wpts[I].Identifier))
                )
                {
                    //
                    // Also remove the waypoint if the fix (airport) and the waypoint are the same (i.e. direct).
                    //
                    DisplayRoute.Remove(route.Wpts[I]);
                    FullRoute.Remove(route.Wpts[I]);
                    route.Wpts.RemoveAt(I);
                    //
                    // We've overshot, remove the last waypoint.
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns false for null or empty input, text that is empty after NUL removal, an unknown
        /// departure or destination airport, or any exception during parsing. Otherwise it returns
        /// true, including when some airway legs failed and were only recorded in ImportErrorMsgs.
        /// </summary>
        public bool ImportSimBriefFltPlan(string Text)
        {

            if (string.IsNullOrEmpty(Text))
            {
                return false;
            }
            // Clear runs before the content is checked. Every false return after this point
            // therefore leaves the plan cleared, plus whatever fields were set before the failure,
            // rather than unchanged.
            this.Clear();

            try
            {
                // NUL characters are stripped first. Input made only of NULs becomes empty and is
                // rejected below.
                Text = Text.Replace("\0", "");

                StringReader Srdr = new StringReader(Text);
                string fpRin = Srdr.ReadToEnd();

                if (string.IsNullOrEmpty(fpRin))
                {
                    MessageBox.Show("No Filed Route found");
                    classLogger.Error("No Filed Route found");

                    return false;
                }


                // The text is split on single spaces, and RemoveEmptyEntries collapses runs of
                // spaces. For example, "KAAA/10L ABCD1 WXYZ J1 FIXB KBBB/28R" gives six tokens.
                List<string> fpRtAry = fpRin.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();

                // ReadToEnd has already consumed the reader, so ReadLine returns null here. The
                // check below therefore passes whenever there is at least one token.
                fpRin = Srdr.ReadLine();
                int I = 0;
                // Text made only of spaces yields no tokens. All parsing is then skipped and the
                // method returns true with an empty plan.
                if (fpRtAry.Count > 0)
                {
                    if (fpRin == null || string.IsNullOrEmpty(fpRin.Trim()))
                    {
                        Wpt wpt;

                        // Slash form example: "KAAA/10L" gives ICAO "KAAA" and runway "RW10L". For
                        // "AAA/10L", the first four characters are "AAA/", which ends with a slash
                        // and becomes "KAAA". A token shorter than four characters throws in
                        // Substring and reaches the outer catch.
                        if (fpRtAry[I].Contains("/"))
                        {
                            _DepartureAirportICAO = fpRtAry[I].Substring(0, 4).ToUpper();
                            if (DepartureAirportICAO.EndsWith("/"))
                            {
                                _DepartureAirportICAO = "K" + DepartureAirportICAO.Substring(0, 3);
                            }
                            departureAirport = DataMgr.GetAirport(DepartureAirportICAO);
                            if (DepartureAirport != null)
                            {
                                try
                                {
                                    // A runway failure is only logged, so the import continues.
                                    // IFRDepartureRunway may then stay null, which decides below
                                    // whether a SID is looked for.
                                    DepartureAirport.SetIFRDepartureRunway("RW" + fpRtAry[I].Substring(5));
                                }
                                catch (Exception ex)
                                {
                                    classLogger.Error("Error selecting departure Runway: " + ex.ToString());
                                }
                            }

                        }
                        else
                        {
                            // A bare three-letter code is prefixed with K, so "AAA" becomes
                            // "KAAA". The result of SetUpForDeparture is not used, and its
                            // exceptions are only logged.
                            _DepartureAirportICAO = fpRtAry[I].Trim().ToUpper();
                            if (DepartureAirportICAO.Length == 3)
                                _DepartureAirportICAO = "K" + DepartureAirportICAO;
                            departureAirport = DataMgr.GetAirport(DepartureAirportICAO);
                            if (DepartureAirport != null)
                            {
                                try
                                {
                                    bool SetupForDeparture = DepartureAirport.SetUpForDeparture(this, true);
                                }
                                catch (Exception ex)
                                {
                                    classLogger.Error("Error assigning Departure Airport: " + ex.ToString());
                                }
                            }
                        }
                        // An unknown departure airport aborts the import. Later steps read
                        // DepartureAirport.Position and its runway.
                        if (DepartureAirport == null)
                        {
                            DialogResult R;
                            R = MessageBox.Show("Flight plan departure airport error, import of VFR flight plan abandoned");

                            classLogger.Error("Flight plan departure airport error, import of VFR flight plan abandoned");

                            return false;
              
                        }


                        if (DepartureAirport.IFRDepartureRunway != null)
                        {
                            //
                            // Adjust up the index from which waypoint loading begins.
                            I++;
                            //
                            // If the next entry contains the departure runway, it's often proceeded by a "." and then the departuer method
                            // i.e. .07L.LAS8L or .25C.ASHTN8, for now just increment then next record pointer.
                            if (fpRtAry[I].Trim().Length > 6)
                            {
                                I++;
                            }

                            string fpSID;
                            fpSID = fpRtAry[I].Trim().ToUpper();

                            if (this.DepartureAirport.SIDExists(fpSID))
                            {
                                //
                                // Since there was a SID, adjust the from index and read in
                                // the ENR if there is one.
                                //
                                I++;
                                string fpSIDENRTransition;
                                fpSIDENRTransition = (fpRtAry[I].Trim()).ToUpper();

                                // ActiveTransitionName is set only when the transition is one of
                                // the SID's enroute transitions. ActiveSID is set whenever GetSID
                                // returns an object.
                                SID active_sid = departureAirport.GetSID(fpSID, DepartureAirport.IFRDepartureRunway.Name, fpSIDENRTransition);
                                if (active_sid != null)
                                {
                                    if (active_sid.EnrouteTransitionNames.Contains(fpSIDENRTransition))
                                    {
                                        active_sid.ActiveTransitionName = fpSIDENRTransition;
                                    }

                                    this.ActiveSID = active_sid;
                                }
                            }

                        }
                        // The destination is always the last token. The waypoint loop stops before
                        // it, so it is never resolved as a fix.
                        string lastFixId = fpRtAry.Last();
                        //
                        // Handle the destination airport
                        //
                        if (lastFixId.Contains("/"))
                        {

                            // The slash rules are the same as for the departure, but these four
                            // characters are not upper-cased. The runway is "RW" plus everything
                            // after the fifth character, so "KBBB/28R" gives "RW28R". It is set
                            // only when the token is longer than four characters.
                            this._DestinationAirportICAO = lastFixId.Substring(0, 4);
                            if (_DestinationAirportICAO.EndsWith("/"))
                            {
                                _DestinationAirportICAO = "K" + _DestinationAirportICAO.Substring(0, 3);
                            }
                            destinationAirport = DataMgr.GetAirport(DestinationAirportICAO);
                            if (destinationAirport != null)
                            {
                                if (lastFixId.Length > 4)
                                {
                                    try
                                    {
                                        destinationAirport.SetIFRArrivalRunway("RW" + lastFixId.Substring(5));
                                    }
                                    catch (Exception ex)
                                    {
                                        classLogger.Error("Error selecting Arrival Runway: " + ex.ToString());
                                    }
                                }
                            }

                        }
                        else
                        {
                            // In the bare form, the result of SetUpForArrival is not used, and its
                            // exceptions are only logged.
                            this._DestinationAirportICAO = lastFixId.Trim().ToUpper();
                            if (_DestinationAirportICAO.Length == 3)
                                _DestinationAirportICAO = "K" + _DestinationAirportICAO;
                            destinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);
                            if (destinationAirport != null)
                            {
                                try
                                {
                                    bool _SetupSparse = destinationAirport.SetUpForArrival(this, true);
                                }
                                catch (Exception ex)
                                {
                                    classLogger.Error("Error selecting Arrival Airport: " + ex.ToString());
                                }
                            }

                        }

                        // An unknown destination airport aborts the import, just as an unknown
                        // departure does.
                        if (DestinationAirport == null)
                        {
                            DialogResult R;
                            R = MessageBox.Show("Invalid Destination Airport received from SimBrief");
                            classLogger.Error("Invalid Destination Airport received from SimBrief");

                            return false;
                        }


                        // The STAR and the approach are examined only when an arrival runway was
                        // set.
                        if (DestinationAirport.IFRArrivalRunway != null)
                        {
                            //
                            // Handle the transition fix
                            //
                            if (fpRtAry.Count > 3)
                            {
                                string toName;
                                // With more than three tokens, the second-to-last token is tested
                                // as a STAR name. For "... WXYZ STAR1 KBBB/28R", toName is "STAR1"
                                // and the transition is "WXYZ".
                                toName = fpRtAry[fpRtAry.Count - 2].Trim().ToUpper();

                                if (DestinationAirport != null)
                                {
                                    if (DestinationAirport.STARExists(toName))
                                    {
                                        string fpTransition;

                                        fpTransition = (fpRtAry[fpRtAry.Count - 3].Trim()).ToUpper();

                                        // The STAR token is removed from the list before the loop
                                        // so it is not looked up as a fix or an airway. The
                                        // transition token stays in the list and is loaded as a
                                        // waypoint.
                                        fpRtAry.RemoveAt(fpRtAry.Count - 2);


                                        STAR active_star = DestinationAirport.GetSTAR(toName, DestinationAirport.IFRArrivalRunway.Name, fpTransition);

                                        // ActiveSTAR takes whatever GetSTAR returns, including
                                        // null.
                                        ActiveSTAR = active_star;
                                    }
                                }

                            }


                            //
                            // Handle the approach.
                            //

                            string ILSId;
                            string ILSICAO;

                            if (lastFixId.Contains("."))
                            {
                                // The approach comes from the text after "." in a token like
                                // "KSFO/28R.I28R". ILSId is the runway text between the slash
                                // and the dot.
                                ILSId = lastFixId.Substring(lastFixId.IndexOf("/") + 1, lastFixId.IndexOf(".") - lastFixId.IndexOf("/") - 1);
                                ILSICAO = lastFixId.Substring(lastFixId.IndexOf(".") + 1, lastFixId.Length - lastFixId.IndexOf(".") - 1);
                            }
                            else
                            {
                                // Without a dot, the whole last token, such as "KBBB/28R", is
                                // passed as the approach identifier with empty runway text.
                                ILSICAO = lastFixId;
                                ILSId = "";
                            }

                            // ILSICAO can be empty only when the dot is the token's last
                            // character. In that case no approach is requested.
                            if (!string.IsNullOrEmpty(ILSICAO))
                            {
                                ActiveApproach = DestinationAirport.GetApproach(ILSICAO, ILSId);
                            }
                        }
                        //
                        // End handling of transition fix and approach
                        //

                        string lastViaName = null;
                        for (int J = I; J < fpRtAry.Count-1; J += 1)
                        {

                            wpt = null;
                            if (fpRtAry[J].Length > 1)
                            {
                                GeoPoint LastPos;

                                // The search origin is the last waypoint added, or the departure
                                // airport while route is empty. GetNearestNavFix receives this
                                // position along with the identifier.
                                if (route.Count() > 0)
                                {
                                    LastPos = route.Last().Position;
                                }
                                else
                                {
                                    LastPos = this.DepartureAirport.Position;
                                }

                                string idToFind = fpRtAry[J].Trim().ToUpper();

                                // Any text after a slash is dropped, so "ABCDE/N0450F350" is
                                // looked up as "ABCDE".
                                if (idToFind.Contains("/"))
                                    idToFind = idToFind.Substring(0, idToFind.IndexOf("/"));

                                NavFix NearestFix = DataMgr.GetNearestNavFix(idToFind, LastPos);
                                if (NearestFix != null)
                                {
                                    // A found fix becomes a waypoint under any of these
                                    // conditions: it is under 1000 from LastPos in DistanceTo's
                                    // units; the previous token is a single character; it is under
                                    // 2000 while an airway name is pending; or any via name is
                                    // pending and route is non-empty. Otherwise, if the identifier
                                    // names an airway, it becomes the pending via. If neither
                                    // applies, the token is dropped.
                                    if (LastPos.DistanceTo(NearestFix.Position) < 1000.0d || (fpRtAry[J-1].Length == 1 ||  (LastPos.DistanceTo(NearestFix.Position) < 2000.0d && !string.IsNullOrEmpty(lastViaName)) || (lastViaName != null && route.Count() > 0)))
                                    {

                                        wpt = new Wpt(NearestFix);
                                    }
                                    else if (DataMgr.GetAirway(idToFind) != null)
                                    {
                                        lastViaName = idToFind;
                                    }

                                }
                                else
                                {
                                    // Unresolved tokens are classified by shape. Seven or more
                                    // characters starting with a digit are parsed as a
                                    // latitude/longitude. Five characters that are numeric once N,
                                    // S, E and W are removed are treated as a NAT point. Any other
                                    // token except DCT becomes the pending via name.
                                    if (fpRtAry[J].Length >= 7 && Microsoft.VisualBasic.Information.IsNumeric(fpRtAry[J].Substring(0, 1)))
                                    {
                                        wpt = GetLatLonWptFromLatLon(fpRtAry[J].Trim().ToUpper());
                                    }
                                    else if (fpRtAry[J].Length == 5 && Microsoft.VisualBasic.Information.IsNumeric(fpRtAry[J].Replace("N", "").Replace("W", "").Replace("E", "").Replace("S", "")))
                                    {
                                        //
                                        // Assume NAT Lat/lon format
                                        //
                                        string NATFix = fpRtAry[J];
                                        GeoPoint gp = CreatePositionFromNATIdentifier(NATFix);
                                        if (gp != null)
                                        {
                                            // The NAT position is rounded to whole degrees before
                                            // the waypoint is built.
                                            wpt = CreateNATWptFromLatLon((int)Math.Round(gp.Latitude), (int)Math.Round(gp.Longitude));
                                            if (DataMgr.GetNavFix(wpt.Identifier) == null)
                                            {
                                                //
                                                //  Waypoint identifiers tagged with "_" at the end designate a fake nat waypoint
                                                //  that is really just a location on the route, and should be removed when generating
                                                //  the fpl.
                                                wpt.Identifier = wpt.Identifier + "_";
                                            }
                                        }
                                    }
                                    else if (fpRtAry[J].Trim().ToUpper() != "DCT" 
                                        && fpRtAry[J].Trim().ToUpper() != "DCT")
                                    {
                                        lastViaName = fpRtAry[J].Trim().ToUpper();
                                    }

                                }

                                // A pending via name applies to this waypoint only, because it is
                                // reset to null after use. If route is empty and the via is not
                                // direct, the via is dropped without effect.
                                if ((wpt != null))
                                {
                                    //
                                    // Handle the via type, for up to two via types, ethier DCT or an airway
                                    //
                                    if (lastViaName != null)
                                    {
                                        if (lastViaName.ToUpper() == "DCT" || lastViaName.ToUpper() == "DIRECT")
                                        {
                                            wpt.ViaType = RouteVia.viaDirect;
                                        }
                                        else if (route.Count() > 0)
                                        {
                                            Wpt lastFix = route.Last();
                                            try
                                            {
                                                Airway airWay;
                                                // GetAirway is called with the airway name and both
                                                // end identifiers. On success, AddAirway gets both
                                                // fixes and the leg is marked with the airway name.
                                                airWay = DataMgr.GetAirway(lastViaName, lastFix.Identifier, wpt.Identifier);
                                                if (airWay != null)
                                                {

                                                    AddAirway(lastFix.Fix, wpt.Fix, airWay);
                                                    wpt.ViaType = RouteVia.viaAirway;
                                                    wpt.viaName = lastViaName;
                                                }
                                                else
                                                {
                                                    // On failure, the via name gets a "_" suffix, the
                                                    // waypoint is added here, and the leg is reported in
                                                    // ImportErrorMsgs. The duplicate test below then
                                                    // sees this same identifier as route.Last() and does
                                                    // not add the waypoint again.
                                                    wpt.ViaType = RouteVia.viaAirway;
                                                    wpt.viaName = lastViaName + "_";
                                                    route.Add(wpt);
                                                    ImportErrorMsgs.Add("Error in the filed route, airway" + lastViaName + " between fixes " + lastFix.Identifier + " and " + wpt.Identifier);
                                                }
                                            }
                                            catch (System.Exception ex)
                                            {
                                                // An exception during the airway lookup is logged
                                                // and the loop goes on. The pending via is still
                                                // cleared, and the waypoint is still offered to
                                                // route below.
                                                classLogger.Error("Failed to load: " + ex.ToString());
                                            }

                                        }

                                        lastViaName = null;
                                    }


                                    //
                                    // In some cases, for NAT handling there may be a duplicate entry, so we will check and
                                    // make sure we don't add duplicates that occur sequentially.
                                    //
                                    if ((route.Count() == 0) || ((route.Count() > 0 && (wpt.Identifier ?? "") != (route.Last().Identifier ?? ""))))
                                    {

                                        // Only consecutive repeats are suppressed. Null
                                        // identifiers compare as "", so two waypoints with null
                                        // identifiers in a row count as duplicates.
                                        route.Add(wpt);
                                    }

                                }
                            } //Len(fpRtAry(J)) > 1 Then
                        } //For J = I To UBound(fpRtAry)
                    }
                } //from If There is a Valid Flightplan
                int r2 = route.Count();
                // True is returned even when ImportErrorMsgs received airway errors during the
                // loop.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception thrown during parsing lands here, for example from a short token
                // in Substring or an index past the end of the token list. It is logged, added to
                // ImportErrorMsgs, and the method returns false, while fields set earlier keep
                // their values.
                classLogger.Error("Failed to load: " + ex.ToString());
                ImportErrorMsgs.Add("Error Loading FlightPlan: " + ex.ToString());
                return false;
            }
        }


    }
}
