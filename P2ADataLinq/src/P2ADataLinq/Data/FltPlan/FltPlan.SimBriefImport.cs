/*
 * Parses a SimBrief-style route string into this flight plan: departure airport and runway, SID,
 * destination, STAR, approach, and the ordered route waypoints joined by airways or direct legs.
 * The text is split into space-separated tokens. The first token gives the departure and the last
 * gives the destination. Tokens next to each end are tried as procedures, and the tokens in
 * between are walked in order against DataMgr lookups. A pending airway name is carried from one
 * token to the next and is used by the following waypoint. Problems are shown in a dialog or added
 * to ImportErrorMsgs and logged through classLogger, and Information.IsNumeric from the Visual
 * Basic library classifies coordinate tokens.
 */
using Microsoft.VisualBasic;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        #region Flightplan Loading

        /// <summary>
        /// Returns true when the token list was parsed to the end, even if some procedures or
        /// airways were not found. A null or empty string returns false before Clear runs, so the
        /// existing plan is untouched in that case.
        /// </summary>
        public bool ImportSimBriefFltPlan(string Text)
        {
            if (string.IsNullOrEmpty(Text))
                return false;

            // Nothing in this method saves the earlier contents, so any later false return leaves
            // the plan as far as parsing got. For example, a failed destination lookup leaves a
            // departure with no destination.
            Clear();
            try
            {
                // Every "ADEP " is stripped, so a label before the departure does not become token
                // 0, which is where the departure is read from.
                Text = Text.Replace("ADEP ", "");
                StringReader strReader = new StringReader(Text);
                string strFlightPlan = strReader.ReadToEnd();
                // This is reached when the text held nothing but "ADEP " labels. Input of only
                // spaces passes this check, splits into no tokens and returns true with an empty
                // plan.
                if (string.IsNullOrEmpty(strFlightPlan))
                {
                    DialogResult result = MessageBox.Show("");
                    classLogger.Error("");
                    return false;
                }

                // Splitting on spaces with empty entries removed collapses runs of spaces, so
                // "KJFK  DCT" gives two tokens. All later reads are by position in this list, and
                // an index past its end throws into the outer catch, which returns false.
                List<string> vstrFlightPlan = strFlightPlan.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
                string strLine = strReader.ReadLine();

                // X marks the last token consumed at the departure end, and the route loop starts
                // from it.
                int X = 0;
                if (vstrFlightPlan.Count > 0)
                {
                    if (string.IsNullOrEmpty(strLine) || string.IsNullOrEmpty(strLine.Trim()))
                    {
                        // A slash token carries the runway after it: "KJFK/31L" gives KJFK and
                        // Rwy31L. A token shorter than four characters makes Substring throw, and
                        // the import ends with false.
                        if (vstrFlightPlan[X].Contains("/"))
                        {
                            // Only the first four characters are kept as the ICAO code; a
                            // three-letter code written as "ABC/..." leaves a trailing slash, and
                            // that is replaced by a "K" prefix. The runway below is read from
                            // the characters after the slash.
                            _DepartureAirportICAO = vstrFlightPlan[X].Substring(0, 4).ToUpper();
                            if (DepartureAirportICAO.EndsWith("/"))
                                _DepartureAirportICAO = "K" + DepartureAirportICAO.Substring(0, 3);

                            departureAirport = DataMgr.GetAirport(DepartureAirportICAO);
                            if (DepartureAirport != null)
                            {
                                try
                                {
                                    // Only the runway is set on this path, and SetUpForDeparture
                                    // is not called. A failure here is logged and parsing
                                    // continues without a runway, which also skips the SID search
                                    // below.
                                    DepartureAirport.SetIFRDepartureRunway("Rwy" + vstrFlightPlan[X].Substring(vstrFlightPlan[X].IndexOf("/") + 1));
                                }
                                catch (Exception exc)
                                {
                                    classLogger.Error("" + exc.ToString());
                                }
                            }
                        }
                        else
                        {
                            // Without a slash the token is the whole airport code, and a
                            // three-letter code gets a K prefix: "JFK" becomes "KJFK".
                            _DepartureAirportICAO = vstrFlightPlan[X].Trim().ToUpper();
                            if (DepartureAirportICAO.Length == 3)
                                _DepartureAirportICAO = "K" + DepartureAirportICAO;

                            departureAirport = DataMgr.GetAirport(DepartureAirportICAO);
                            if (DepartureAirport != null)
                            {
                                try
                                {
                                    DepartureAirport.SetUpForDeparture(this, true);
                                }
                                catch (Exception exc)
                                {
                                    classLogger.Error("" + exc.ToString());
                                }
                            }
                        }

                        if (DepartureAirport == null)
                        {
                            MessageBox.Show("");
                            classLogger.Error("");

                            return false;
                        }
                        // The SID search runs only when a departure runway is known. The token
                        // after the departure is the SID candidate, but if it is longer than six
                        // characters the next token is used instead. With "KJFK/31L ABCDE1 FIX",
                        // ABCDE1 at index 1 is tried.
                        if (DepartureAirport.IFRDepartureRunway != null)
                        {
                            X += 1;
                            if (vstrFlightPlan[X].Trim().Length > 6)
                                X += 1;
                            string strSID = vstrFlightPlan[X].Trim().ToUpper();
                            // For a known SID, the next token is taken as its transition and X
                            // moves onto it. For an unknown name X stays on the candidate, so the
                            // route loop also reads that token.
                            if (DepartureAirport.SIDExists(strSID))
                            {
                                X += 1;
                                string strSIDTrans = vstrFlightPlan[X].Trim().ToUpper();
                                SID objSID = departureAirport.GetSID(strSID, DepartureAirport.IFRDepartureRunway.Name, strSIDTrans);
                                if (objSID != null)
                                {
                                    // The transition is made active only if the SID lists it. The
                                    // SID itself becomes active whenever GetSID returns one.
                                    if (objSID.EnrouteTransitionNames.Contains(strSIDTrans))
                                    {
                                        objSID.ActiveTransitionName = strSIDTrans;
                                    }
                                    ActiveSID = objSID;
                                }
                            }
                        }

                        // The last token is always the destination and is parsed like the
                        // departure: "KBOS/04R" gives KBOS with Rwy04R, and "BOS" gives KBOS. On
                        // the slash path the code is not upper-cased.
                        string strDestLine = vstrFlightPlan.Last();
                        if (strDestLine.Contains("/"))
                        {
                            _DestinationAirportICAO = strDestLine.Substring(0, 4);
                            if (_DestinationAirportICAO.EndsWith("/"))
                                _DestinationAirportICAO = "K" + _DestinationAirportICAO.Substring(0, 3);
                            destinationAirport = DataMgr.GetAirport(DestinationAirportICAO);
                            if (destinationAirport != null)
                            {
                                // A four-character token such as "BOS/" has nothing after the
                                // slash, so no arrival runway is set.
                                if (strDestLine.Length > 4)
                                {
                                    try
                                    {
                                        destinationAirport.SetIFRArrivalRunway("Rwy" + strDestLine.Substring(strDestLine.IndexOf("/") + 1));
                                    }
                                    catch (Exception exc)
                                    {
                                        classLogger.Error("" + exc.ToString());
                                    }
                                }
                            }
                        }
                        else
                        {
                            _DestinationAirportICAO = strDestLine.Trim().ToUpper();
                            if (_DestinationAirportICAO.Length == 3)
                                _DestinationAirportICAO = "K" + _DestinationAirportICAO;
                            destinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);
                            if (destinationAirport != null)
                            {
                                try
                                {
                                    destinationAirport.SetUpForArrival(this, true);
                                }
                                catch (Exception exc)
                                {
                                    classLogger.Error("" + exc.ToString());
                                }
                            }
                        }

                        // Without a destination the import stops with false, and the departure and
                        // SID set above stay in place.
                        if (DestinationAirport == null)
                        {
                            DialogResult result = MessageBox.Show("");
                            classLogger.Error("");
                            return false;
                        }

                        // The STAR and the approach are read only when an arrival runway is known.
                        if (DestinationAirport.IFRArrivalRunway != null)
                        {
                            // With more than three tokens, the token before the destination is
                            // tried as a STAR and the one before that as its transition. For [...,
                            // FIX, STAR1, KBOS/04R], STAR1 is tried with transition FIX.
                            if (vstrFlightPlan.Count > 3)
                            {
                                string strArrivalType = vstrFlightPlan[vstrFlightPlan.Count - 2].Trim().ToUpper();
                                if (DestinationAirport != null)
                                {
                                    if (DestinationAirport.STARExists(strArrivalType))
                                    {
                                        string strEnrouteTransition = vstrFlightPlan[vstrFlightPlan.Count - 3].Trim().ToUpper();
                                        // The STAR name is removed so the route loop, which stops
                                        // before the last token, does not read it as a waypoint or
                                        // airway. The transition token stays and becomes the final
                                        // route fix.
                                        vstrFlightPlan.RemoveAt(vstrFlightPlan.Count - 2);
                                        STAR aobjstar = DestinationAirport.GetSTAR(strArrivalType, DestinationAirport.IFRArrivalRunway.Name, strEnrouteTransition);
                                        ActiveSTAR = aobjstar;
                                    }
                                }
                            }

                            string strApproach;
                            string strApprType;

                            if (strDestLine.Contains("/"))
                            {
                                // Both values are the text after the slash, so "KBOS/04R" looks up
                                // the approach by "04R".
                                strApprType = strDestLine.Substring(strDestLine.IndexOf("/") + 1, strDestLine.Length - strDestLine.IndexOf("/") - 1);
                                strApproach = strDestLine.Substring(strDestLine.IndexOf("/") + 1, strDestLine.Length - strDestLine.IndexOf("/") - 1);
                            }
                            else
                            {
                                // With no slash, the approach is the whole destination token and
                                // is looked up only if it differs from the stored ICAO. A bare
                                // "KBOS" matches, so no approach is set.
                                strApproach = strDestLine;
                                strApprType = "";
                            }

                            if (!string.IsNullOrEmpty(strApproach)) // make sure It is not just the ICAO
                            {
                                if (strApproach != DestinationAirportICAO)
                                {
                                    ActiveApproach = DestinationAirport.GetApproach(strApproach, strApprType);
                                }
                            }
                        }

                        // strAirway holds an airway or DCT name that waits for the next resolved
                        // waypoint.
                        string strAirway = null;
                        // The loop starts at X, so the last token used at the departure end is
                        // checked again. It stops before the last token, the destination.
                        for (int i = X; i < vstrFlightPlan.Count - 1; i++)
                        //' step through the flight plan lines. Note: each "LINE" is actually an element of the array.
                        {
                            Wpt aobjWpt = null;
                            // Single-character tokens are never route elements, but the acceptance
                            // test below still checks whether the previous token was one.
                            if (vstrFlightPlan[i].Length > 1)
                            {
                                GeoPoint prevPoint;
                                // Fixes are searched nearest to the last route waypoint, or to the
                                // departure while the route is empty, so a shared identifier
                                // resolves to the one along the route.
                                if (Route.Count() > 0)
                                {
                                    prevPoint = Route.Last().Position;
                                }
                                else
                                {
                                    prevPoint = DepartureAirport.Position;
                                }
                                var strWpt = vstrFlightPlan[i].Trim().ToUpper();
                                // Anything after a slash is dropped before the lookup, so
                                // "ABCDE/XYZ" is looked up as "ABCDE".
                                if (strWpt.Contains("/"))
                                {
                                    strWpt = strWpt.Substring(0, strWpt.IndexOf("/"));
                                }
                                var objFix = DataMgr.GetNearestNavFix(strWpt, prevPoint);

                                if (objFix != null)
                                {
                                    // A found fix becomes a waypoint in any of these cases: it is
                                    // under 1000 from the previous point in DistanceTo's units;
                                    // the previous token is one character; it is under 2000 with
                                    // an airway pending; or an airway is pending and the route is
                                    // not empty. Otherwise the name is kept as the pending airway
                                    // if it is one, and if it is not, the token adds nothing.
                                    if (prevPoint.DistanceTo(objFix.Position) < 1000
                                        || vstrFlightPlan[i - 1].Length == 1 || (prevPoint.DistanceTo(objFix.Position) < 2000 && !string.IsNullOrEmpty(strAirway)) || (strAirway != null && Route.Count() > 0))
                                    {
                                        aobjWpt = new Wpt(objFix);
                                    }
                                    else if (DataMgr.GetAirway(strWpt) != null) // fix exists and is too far away, see if it is an airway and treat like so
                                    {
                                        strAirway = strWpt;
                                    }
                                }
                                else if (vstrFlightPlan[i].Length >= 7 && Information.IsNumeric(vstrFlightPlan[i].Substring(0, 1)))
                                {
                                    aobjWpt = GetLatLonWptFromLatLon(vstrFlightPlan[i].Trim().ToUpper());
                                }
                                else if (vstrFlightPlan[i].Length == 5 && Information.IsNumeric(vstrFlightPlan[i].Replace("N", "").Replace("S", "").Replace("W", "").Replace("E", "")))  //check if NAT Waypoint
                                {
                                    var strWPT = vstrFlightPlan[i];
                                    var natPos = CreatePositionFromNATIdentifier(strWPT);
                                    if (natPos is null)
                                    {
                                        continue;
                                    }
                                    aobjWpt = CreateNATWptFromLatLon((int)Math.Round(natPos.Latitude), (int)Math.Round(natPos.Longitude));
                                    if (DataMgr.GetNavFix(aobjWpt.Identifier) == null)
                                        aobjWpt.Identifier += "a";
                                }
                                else if (vstrFlightPlan[i].Trim().ToUpper() != "SID" && vstrFlightPlan[i].Trim().ToUpper() != "CAN")
                                {
                                    strAirway = vstrFlightPlan[i].Trim().ToUpper();
                                }
                                else if (vstrFlightPlan[i].Length == 5 && Information.IsNumeric(vstrFlightPlan[i].Replace("N", "").Replace("S", "").Replace("W", "").Replace("E", "")))  //check if NAT Waypoint
                                {
                                    var strWPT = vstrFlightPlan[i];
                                    var objPos = CreatePositionFromNATIdentifier(strWPT);
                                    if (objPos != null)
                                    {
                                        aobjWpt = CreateNATWptFromLatLon((int)objPos.Latitude, (int)objPos.Longitude);
                                        // see if it is a new unique waypoint
                                        if (DataMgr.GetNavFix(aobjWpt.Identifier) is null)
                                        {
                                            aobjWpt.Identifier += "a";
                                        }
                                    }
                                }
                                if (aobjWpt is object)
                                {
                                    if (strAirway is object)
                                    {
                                        // DCT or DIRECT marks a direct leg and builds no airway
                                        // segment.
                                        if (strAirway.ToUpper() == "DCT" || strAirway.ToUpper() == "DIRECT")
                                        {
                                            aobjWpt.ViaType = RouteVia.viaDirect;
                                        }
                                        else
                                        {
                                            // Normally the airway runs from the last route
                                            // waypoint to this one, and AddAirway receives both
                                            // fixes and the airway found between them.
                                            if (Route.Count() > 0)
                                            {
                                                //' other other leg, use the last waypoint as the ENDING waypoint for the airway:
                                                var prevWpt = Route.Last();
                                                try
                                                {
                                                    var objAirway = DataMgr.GetAirway(strAirway, prevWpt.Identifier, aobjWpt.Identifier);
                                                    if (objAirway != null)
                                                    {
                                                        AddAirway(prevWpt.Fix, aobjWpt.Fix, objAirway);
                                                        aobjWpt.ViaType = RouteVia.viaAirway;
                                                        aobjWpt.viaName = strAirway;
                                                    }
                                                    else
                                                    {
                                                        // If no airway links the two identifiers, the
                                                        // waypoint is still added, flagged in viaName and
                                                        // reported in ImportErrorMsgs. Because it is then
                                                        // the last route entry, the identifier check below
                                                        // does not add it again.
                                                        aobjWpt.ViaType = RouteVia.viaAirway;
                                                        aobjWpt.viaName = strAirway + "(something went wrong)";
                                                        Route.Add(aobjWpt);
                                                        ImportErrorMsgs.Add("Invalid Airway " + strAirway + " from " + prevWpt.Identifier + " to " + aobjWpt.Identifier);
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    // The exception is only logged. The waypoint still
                                                    // reaches the duplicate check below, so it is
                                                    // normally added without an airway link.
                                                    classLogger.Error("" + exc.ToString());
                                                }
                                            }
                                            else if (i == 2) // from departure airport
                                            {
                                                // With an empty route, only the token at index 2
                                                // enters an airway from the airway waypoint nearest
                                                // this plan's Position. In "KJFK/31L AIRWAY FIX",
                                                // AIRWAY is pending at index 1 and FIX at index 2
                                                // uses it.
                                                try
                                                {
                                                    var wptClosest = DataMgr.GetAirwayWpts(strAirway).Where(x => x.Position is object).OrderBy(x => x.Position.DistanceTo(Position)).FirstOrDefault();
                                                    if (wptClosest != null)
                                                    {
                                                        var objAirway = DataMgr.GetAirway(strAirway, wptClosest.Identifier, aobjWpt.Identifier);
                                                        if (objAirway != null)
                                                        {
                                                            AddAirway(wptClosest.Fix, aobjWpt.Fix, objAirway);
                                                            aobjWpt.ViaType = RouteVia.viaAirway;
                                                            aobjWpt.viaName = strAirway;
                                                        }
                                                        else
                                                        {
                                                            aobjWpt.ViaType = RouteVia.viaAirway;
                                                            aobjWpt.viaName = strAirway + "(something went wrong)";
                                                            Route.Add(aobjWpt);
                                                            ImportErrorMsgs.Add("Invalid Airway " + strAirway + " from " + wptClosest.Identifier + " to " + aobjWpt.Identifier);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The airway has no positioned waypoints, so the
                                                        // name is dropped and the waypoint is added as a
                                                        // plain fix.
                                                        strAirway = null;
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    classLogger.Error("" + exc.ToString());
                                                }
                                            }
                                        }
                                        // The pending airway is cleared after every waypoint, so
                                        // an airway name covers one leg only. With an empty route
                                        // and an index other than 2, it is dropped without effect.
                                        strAirway = null;
                                    }

                                    // Consecutive waypoints with the same identifier are added
                                    // once, and null identifiers compare as empty. "FIX FIX"
                                    // yields one entry.
                                    if (this.Route.Count() == 0 || Route.Count() > 0 && (aobjWpt.Identifier ?? "") != (Route.Last().Identifier ?? ""))
                                    {
                                        Route.Add(aobjWpt);
                                    }
                                }
                            }

                        }
                    }
                }
                // True means the token list was walked to the end; unresolved tokens and invalid
                // airways do not make it false.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as indexing past the end of a short token list, is logged
                // and added to ImportErrorMsgs. The plan keeps whatever was set before the
                // failure.
                classLogger.Error("" + ex.ToString());
                ImportErrorMsgs.Add("" + ex.ToString());
                return false;
            }
        }
        #endregion
    }
}
