/*
 * Parses a space-separated flight-plan route string into this FltPlan's airports, route waypoints
 * and airway legs, in two variants. Both variants call Clear first and split the text on spaces.
 * Each reads the first token as the departure airport and the last token as the destination. The
 * tokens in between go through one loop: each is resolved as a nearby nav fix, a
 * latitude/longitude point or a pending airway name, and a pending airway is joined to the next
 * fix through DataMgr and AddAirway. The Navigraph variant also sets the departure and arrival
 * runways, SID, STAR and approach, and shows message boxes when an airport is missing. Problems go
 * to classLogger and ImportErrorMsgs, and any exception makes the method return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using NLog;
using Microsoft.VisualBasic;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Returns true when parsing finishes, even if some tokens could not be resolved; those
        /// problems are recorded in ImportErrorMsgs. Returns false on empty input, on an unknown
        /// departure or destination airport, or on any exception.
        /// </summary>
        public bool ImportNavigraphFltPlan(string Text)
        {
            if (String.IsNullOrEmpty(Text)) return false;

            // Clear runs before the try block. If an exception occurs later, the airports and
            // route waypoints already set stay in place until the next import clears them.
            Clear();
            try
            {
                // Only carriage returns are removed. Line feeds stay inside the text, and the
                // split below uses spaces only.
                Text = Text.Replace("\r", "");

                StringReader reader = new StringReader(Text);
                string str = reader.ReadToEnd();
                if (String.IsNullOrEmpty(str))
                {
                    DialogResult result = MessageBox.Show("Cannot read data from ClipBoard!");
                    classLogger.Error("Cannot read data from ClipBoard!");
                    return false;
                }

                // Splitting with RemoveEmptyEntries collapses runs of spaces. If the text is only
                // spaces, the list is empty, the block below is skipped, and the method still
                // returns true with a cleared plan.
                List<string> strList = str.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
                // ReadToEnd has already consumed the reader, so ReadLine returns null here. The
                // block therefore runs whenever there is at least one token.
                string line = reader.ReadLine();
                int startIndex = 0;
                if ((strList.Count > 0) && ((line == null) || String.IsNullOrEmpty(line.Trim())))
                {
                    if (strList[startIndex].Contains("/"))
                    {
                        // For a "AIRPORT/RUNWAY" token, the first four characters are the airport
                        // and the part after the slash becomes the runway, so "KJFK/04L" gives
                        // "RW04L".
                        _DepartureAirportICAO = strList[startIndex].Substring(0, 4).ToUpper();
                        // A 3-letter code followed by a slash leaves a trailing slash in the first
                        // four characters, so "JFK/04L" first gives "JFK/" and then "KJFK". A
                        // token shorter than four characters makes Substring throw, and the outer
                        // catch then returns false.
                        if (DepartureAirportICAO.EndsWith("/"))
                        {
                            _DepartureAirportICAO = "K" + DepartureAirportICAO.Substring(0, 3);
                        }
                        departureAirport = DataMgr.GetAirport(DepartureAirportICAO);
                        if (DepartureAirport != null)
                        {
                            try
                            {
                                // The runway text is everything after the first slash, prefixed
                                // with "RW". A failure here is only logged, so the import
                                // continues with the airport but without a runway.
                                DepartureAirport.SetIFRDepartureRunway("RW" + strList[startIndex].Substring(strList[startIndex].IndexOf("/") + 1));
                            }
                            catch (Exception exception)
                            {
                                classLogger.Error("Error in setting departure runway: " + exception.ToString());
                            }
                        }
                    }
                    else
                    {
                        _DepartureAirportICAO = strList[startIndex].Trim().ToUpper();
                        // A bare 3-letter code gets a "K" prefix, so "JFK" becomes "KJFK".
                        // Four-letter codes are used as given.
                        if (DepartureAirportICAO.Length == 3)
                        {
                            _DepartureAirportICAO = "K" + DepartureAirportICAO;
                        }
                        departureAirport = DataMgr.GetAirport(DepartureAirportICAO);
                        if (DepartureAirport != null)
                        {
                            try
                            {
                                DepartureAirport.SetUpForDeparture(this, true, "", false);
                            }
                            catch (Exception exception2)
                            {
                                classLogger.Error("Exception in setting DepartureAirport.Setup: " + exception2.ToString());
                            }
                        }
                    }

                    // Both branches above assign the airport before this check. An unknown code
                    // therefore stops the import before any route token is read.
                    if (DepartureAirport == null)
                    {
                        DialogResult result = MessageBox.Show("Departure airport not found!");
                        classLogger.Error("Departure airport not found!");
                        return false;
                    }

                    // Without a departure runway, startIndex stays 0 and no SID is looked for, so
                    // the route loop starts from the departure token itself.
                    if (DepartureAirport.IFRDepartureRunway != null)
                    {
                        startIndex++;

                        // A token of 7 or more characters at index 1 is stepped over, and the SID
                        // name is read from the next token. A token of 6 or fewer characters is
                        // itself tried as the SID name.
                        if (strList[startIndex].Trim().Length > 6)  // departure runway is optional and undefined is 6 of length
                        {
                            startIndex++;
                        }

                        // If this token is not a SID of the departure airport, startIndex stays on
                        // it, and the route loop later resolves it as a fix or an airway. If the
                        // list has too few tokens, the index throws and the outer catch returns
                        // false.
                        string SIDName = strList[startIndex].Trim().ToUpper();
                        if (DepartureAirport.SIDExists(SIDName))
                        {
                            startIndex++;

                            // The transition token is read but startIndex is not moved past it.
                            // For "KJFK/04L DEEZZ5 CANDR …", startIndex ends at 2, so CANDR is
                            // also added as the first route fix.
                            string SIDTransition = strList[startIndex].Trim().ToUpper();
                            SID sID = departureAirport.GetSID(SIDName, DepartureAirport.IFRDepartureRunway.Name, SIDTransition);
                            if (sID != null)
                            {
                                // The transition is made active only when it is one of the SID's
                                // enroute transitions. Otherwise the SID is still used, without a
                                // transition.
                                if (sID.EnrouteTransitionNames.Contains(SIDTransition))
                                {
                                    sID.ActiveTransitionName = SIDTransition;
                                }
                                ActiveSID = sID;
                            }
                        }
                    }


                    // The last token always stands for the destination, and the route loop below
                    // stops before it.
                    string LastStr = strList.Last();
                    if (LastStr.Contains("/"))
                    {
                        // Unlike the departure code, this code is not upper-cased. The "K" prefix
                        // rule is the same: "LAX/25L" gives "LAX/" and then "KLAX".
                        _DestinationAirportICAO = LastStr.Substring(0, 4);
                        if (_DestinationAirportICAO.EndsWith("/"))
                        {
                            _DestinationAirportICAO = "K" + _DestinationAirportICAO.Substring(0, 3);
                        }
                        destinationAirport = DataMgr.GetAirport(DestinationAirportICAO);
                        if (destinationAirport != null)
                        {
                            // A token of exactly four characters, such as "KLAX", carries no
                            // runway and leaves the arrival runway unset here.
                            if (LastStr.Length > 4)
                            {
                                try
                                {
                                    destinationAirport.SetIFRArrivalRunway("RW" + LastStr.Substring(LastStr.IndexOf("/") + 1));
                                }
                                catch (Exception exception3)
                                {
                                    classLogger.Error("Exception  in setting DestAirport.IFRrunway: " + exception3.ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        // A bare destination code goes through the airport's own arrival setup
                        // instead of having a runway set directly.
                        _DestinationAirportICAO = LastStr.Trim().ToUpper();

                        if (_DestinationAirportICAO.Length == 3)
                        {
                            _DestinationAirportICAO = "K" + _DestinationAirportICAO;
                        }
                        destinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);
                        if (destinationAirport != null)
                        {
                            try
                            {
                                destinationAirport.SetUpForArrival(this, true, "", "");
                            }
                            catch (Exception exception4)
                            {
                                classLogger.Error("In DestinationAirport.Setup: " + exception4.ToString());
                            }
                        }
                    }

                    if (DestinationAirport == null)
                    {
                        MessageBox.Show("Destination airport not found!");
                        classLogger.Error("Destination airport not found!");
                        return false;
                    }

                    // The STAR and approach are looked up only once an arrival runway is known,
                    // because both lookups use that runway or the last token.
                    if (DestinationAirport.IFRArrivalRunway != null)
                    {
                        string approachName, approachTransition;
                        if (strList.Count > 3)
                        {
                            // With tokens "… SUNST3 ANJLL KLAX/25L", ANJLL is checked with
                            // STARExists and passed as the first argument of GetSTAR, and SUNST3
                            // is passed as the third argument.
                            string STARTransitionName = strList[strList.Count - 2].Trim().ToUpper();
                            string STARName = strList[strList.Count - 3].Trim().ToUpper();
                            if ((DestinationAirport != null) && DestinationAirport.STARExists(STARTransitionName))
                            {
                                // The matched STAR token is removed so that the route loop does
                                // not resolve it as a fix. The last token is unchanged, so LastStr
                                // is still valid.
                                strList.RemoveAt(strList.Count - 2);

                                STAR sTAR = DestinationAirport.GetSTAR(STARTransitionName, DestinationAirport.IFRArrivalRunway.Name, STARName);
                                ActiveSTAR = sTAR;
                            }
                        }

                        // With a slash, both the approach name and its transition are the text
                        // after the slash, so "KLAX/25L" gives "25L" for both.
                        if (LastStr.Contains("/"))
                        {
                            approachTransition = LastStr.Substring(LastStr.IndexOf("/") + 1, (LastStr.Length - LastStr.IndexOf("/")) - 1);
                            approachName = LastStr.Substring(LastStr.IndexOf("/") + 1, (LastStr.Length - LastStr.IndexOf("/")) - 1);
                        }
                        else
                        {
                            // Without a slash, IndexOf returns -1, so the start is 0 and the
                            // length is Length - (-1) - 1 = Length. The whole token, such as
                            // "KLAX", becomes the approach name.
                            approachName = LastStr.Substring(LastStr.IndexOf("/") + 1, (LastStr.Length - LastStr.IndexOf("/")) - 1);
                            approachTransition = "";
                        }
                        if (!String.IsNullOrEmpty(approachName))
                        {
                            this.ActiveApproach = DestinationAirport.GetApproach(approachName, approachTransition);
                        }
                    }

                    string strAirway = null;
                    // The loop starts at startIndex and stops before the last token. strAirway
                    // carries an airway name from one token to the next fix that follows it.
                    for (int j = startIndex; j < (strList.Count - 1); j++)
                    {
                        Wpt waypoint = null;

                        // Single-character tokens are skipped. The acceptance test below still
                        // reads them through strList[j - 1].
                        if (strList[j].Length > 1)
                        {

                            // The previous route waypoint, or the departure airport for the first
                            // point, is the reference for the nearest-fix lookup and the distance
                            // tests.
                            GeoPoint LastPosition;
                            if (route.Count() > 0)
                            {
                                LastPosition = route.Last().Position;
                            }
                            else
                            {
                                LastPosition = DepartureAirport.Position;
                            }

                            // Identifiers are not unique, so the fix chosen is the one with this
                            // name nearest to LastPosition.
                            NavFix navAid = DataMgr.GetNearestNavFix(strList[j].Trim().ToUpper(), LastPosition);
                            if (navAid != null)
                            {
                                // A fix is accepted if any of these holds: it is within 1000 of
                                // the last position; the previous token has one character; it is
                                // within 2000 while an airway is pending; it is within 3000 with
                                // an airway pending, at least two route points, and a turn under
                                // 90 degrees from the last leg; or the pending airway is one of
                                // the four listed names, which accepts it at any distance.
                                if (LastPosition.DistanceTo(navAid.Position) < 1000 || strList[j - 1].Length == 1
                                    || (LastPosition.DistanceTo(navAid.Position) < 2000 && !string.IsNullOrEmpty(strAirway))
                                    || (LastPosition.DistanceTo(navAid.Position) < 3000 && strAirway != null && route.Count() > 1
                                        && Geo.GetTurnToCourseDegrees(Geo.GetTrueCourseDegrees(route.Wpts[route.Count() - 2].Position, route.Last().Position), Geo.GetTrueCourseDegrees(route.Last().Position, navAid.Position)) < 90
                                    || new[] { "J16", "R11", "R209", "B465" }.Contains(strAirway)))
                                {
                                    waypoint = new Wpt(navAid);
                                }
                                else if (DataMgr.GetAirway(strList[j].Trim().ToUpper()) != null)
                                {
                                    strAirway = strList[j].Trim().ToUpper();
                                }
                            }
                            else
                            {
                                // Tokens of seven or more characters that start with a digit are
                                // read as a combined latitude/longitude point.
                                if ((strList[j].Length >= 7) && Information.IsNumeric(strList[j].Substring(0, 1)))
                                {
                                    // latitude/longitude 4907/5212
                                    waypoint = GetNATWptFromLatLon(strList[j].Trim().ToUpper());
                                }
                                else if (strList[j].Length == 5 && Information.IsNumeric(strList[j].Replace("N", "").Replace("S", "").Replace("W", "").Replace("E", "")))
                                {
                                    string NATId = strList[j];

                                    // This branch handles 5-character tokens whose characters
                                    // other than N, S, W and E are all numeric.
                                    // CreatePositionFromNATIdentifier may return null, and then no
                                    // waypoint is made. Math.Round rounds ties to even, so 52.5
                                    // becomes 52 and 53.5 becomes 54.
                                    GeoPoint pt = CreatePositionFromNATIdentifier(NATId);
                                    if (pt != null)
                                    {
                                        waypoint = CreateNATWptFromLatLon((int)Math.Round(pt.Latitude), (int)Math.Round(pt.Longitude));
                                        // If no nav fix exists with the generated identifier, "WY"
                                        // is added to the identifier.
                                        if (DataMgr.GetNavFix(waypoint.Identifier) == null)
                                            waypoint.Identifier += "WY";
                                    }
                                }
                                else if ((!(strList[j].Trim().ToUpper() == "DCT")) && (strList[j].Trim().ToUpper() != "DIR"))
                                {
                                    // Any other unknown token except DCT and DIR becomes the
                                    // pending airway for the next resolved fix.
                                    strAirway = strList[j].Trim().ToUpper();
                                }
                                else if (strList[j].Length == 5 && Information.IsNumeric(strList[j].Replace("N", "").Replace("S", "").Replace("W", "").Replace("E", "")))
                                {
                                    string NATId = strList[j];

                                    GeoPoint pt = CreatePositionFromNATIdentifier(NATId);
                                    if (pt != null)
                                    {
                                        waypoint = CreateNATWptFromLatLon((int)pt.Latitude, (int)pt.Longitude);
                                        if (DataMgr.GetNavFix(waypoint.Identifier) == null)
                                            waypoint.Identifier += "WY";
                                    }
                                }
                            }

                            if (waypoint != null)
                            {
                                if (strAirway != null)
                                {
                                    // A pending DIR or DCT marks the leg as direct and does no
                                    // airway lookup.
                                    if (strAirway.ToUpper() == "DIR" || strAirway.ToUpper() == "DCT") //(viaDirect)
                                    {
                                        waypoint.ViaType = RouteVia.viaDirect;
                                    }
                                    else
                                    {
                                        // A pending airway before the first route point has
                                        // nothing to start from. The waypoint is still added below
                                        // without an airway leg.
                                        if (route.Count() > 0)
                                        {
                                            Wpt LastWpt = route.Last();
                                            try
                                            {
                                                // The lookup needs the airway name and both end
                                                // identifiers. AddAirway then builds the leg between
                                                // the two fixes.
                                                Airway airway = DataMgr.GetAirway(strAirway, LastWpt.Identifier, waypoint.Identifier);
                                                if (airway != null)
                                                {
                                                    AddAirway(LastWpt.Fix, waypoint.Fix, airway);
                                                    waypoint.ViaType = RouteVia.viaAirway;
                                                    waypoint.viaName = strAirway;
                                                }
                                                else
                                                {
                                                    // If the airway is not found, the waypoint is added
                                                    // here with the airway name plus "WY". The
                                                    // identifier check below then matches this new last
                                                    // entry and skips a second add.
                                                    waypoint.ViaType = RouteVia.viaAirway;
                                                    waypoint.viaName = strAirway + "WY";
                                                    route.Add(waypoint);
                                                    ImportErrorMsgs.Add("Airway " + strAirway + " can't be found between " + LastWpt.Identifier + " and " + waypoint.Identifier);
                                                }
                                            }
                                            catch (Exception exception)
                                            {
                                                // An exception in the airway lookup is only logged,
                                                // and the waypoint is still added below.
                                                classLogger.Error("Exception in ImportFltPlan from ClipBoard: " + exception.ToString());
                                            }
                                        }
                                    }
                                    // Each airway name serves one leg, so the next fix needs a new
                                    // airway token to be joined the same way.
                                    strAirway = null;
                                }
                                // Consecutive waypoints with the same identifier are collapsed.
                                // Null identifiers compare as empty strings.
                                if ((route.Count() > 0) && (waypoint.Identifier ?? "") == (route.Last().Identifier ?? ""))
                                {
                                    continue;
                                }
                                route.Add(waypoint);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Errors from indexing or parsing anywhere above end here. The full exception text
                // is logged and also added to ImportErrorMsgs.
                classLogger.Error("Exception in  ImportFltPlan: " + ex.ToString());
                ImportErrorMsgs.Add("Exception: " + ex.ToString());
                return false;
            }
        }


        /// <summary>
        /// Uses the same route loop as the Navigraph import. It does not set runways, SIDs, STARs
        /// or approaches: SID and STAR tokens are only removed from the list. A null or empty Text
        /// throws inside the try block and returns false.
        /// </summary>
        public bool ImportFPDBFltPlan(string Text)
        {
            Clear();
            try
            {
                Text = Text.Replace("\r", "");

                StringReader reader = new StringReader(Text);
                string str = reader.ReadToEnd();

                List<string> strList = str.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList<string>();

                string line = reader.ReadLine();
                // As above, ReadLine follows ReadToEnd and returns null, so this block runs
                // whenever parsing gets this far.
                if ((line == null) || String.IsNullOrEmpty(line.Trim()))
                {
                    // Airports are assigned through the properties, with no 3-letter "K" prefix
                    // rule and no null check. An empty token list makes strList[0] throw, and the
                    // catch returns false.
                    _DepartureAirportICAO = strList[0].Trim().ToUpper();
                    DepartureAirport = DataMgr.GetAirport(_DepartureAirportICAO);

                    _DestinationAirportICAO = strList.Last().Trim().ToUpper();
                    DestinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);



                    // The second token loses any "/…" suffix, so "DEEZZ5/04L" becomes "DEEZZ5".
                    // The list entry is changed even when it is not a SID, so a fix written as
                    // "FIX/x" is kept as "FIX".
                    if (strList[1].Contains("/"))
                    {
                        strList[1] = strList[1].Substring(0, strList[1].IndexOf("/"));
                    }
                    // A recognised SID token is removed so that the loop, which starts at index 1,
                    // begins with the first route token.
                    if (DepartureAirport.SIDExists(strList[1].Trim().ToUpper()))
                    {
                        strList.RemoveAt(1);
                    }

                    // The second-last token gets the same suffix stripping before the STAR check.
                    if (strList[strList.Count - 2].Contains("/"))
                    {
                        strList[strList.Count - 2] = strList[strList.Count - 2].Substring(0, strList[strList.Count - 2].IndexOf("/"));
                    }
                    if (DestinationAirport.STARExists(strList[strList.Count - 2].Trim().ToUpper()))
                    {
                        // A STAR name that is also a nav fix near the destination stays in the
                        // list and is resolved as a route fix.
                        if (DataMgr.GetNearestNavFix(strList[strList.Count - 2].Trim().ToUpper(), DestinationAirport.Position) == null)
                        {
                            strList.RemoveAt(strList.Count - 2);
                        }
                    }


                    string strAirway = null;
                    // The loop starts at index 1, skipping the departure token, and stops before
                    // the destination token.
                    for (int j = 1; j < (strList.Count - 1); j++)
                    {
                        Wpt waypoint = null;

                        if (strList[j].Length > 1)
                        {

                            GeoPoint LastPosition;
                            if (route.Count() > 0)
                            {
                                LastPosition = route.Last().Position;
                            }
                            else
                            {
                                LastPosition = DepartureAirport.Position;
                            }

                            NavFix navAid = DataMgr.GetNearestNavFix(strList[j].Trim().ToUpper(), LastPosition);
                            if (navAid != null)
                            {
                                // Same acceptance rules as in the Navigraph import: distance
                                // limits of 1000, 2000 and 3000, the single-character
                                // previous-token case, the turn test, and the four listed airway
                                // names.
                                if (LastPosition.DistanceTo(navAid.Position) < 1000 || strList[j - 1].Length == 1
                                    || (LastPosition.DistanceTo(navAid.Position) < 2000 && !string.IsNullOrEmpty(strAirway))
                                    || (LastPosition.DistanceTo(navAid.Position) < 3000 && strAirway != null && route.Count() > 1
                                        && Geo.GetTurnToCourseDegrees(Geo.GetTrueCourseDegrees(route.Wpts[route.Count() - 2].Position, route.Last().Position), Geo.GetTrueCourseDegrees(route.Last().Position, navAid.Position)) < 90
                                    || new[] { "J16", "R11", "R209", "B465"}.Contains(strAirway)))
                                {
                                    waypoint = new Wpt(navAid);
                                }
                                else if (DataMgr.GetAirway(strList[j].Trim().ToUpper()) != null)
                                {
                                    strAirway = strList[j].Trim().ToUpper();
                                }
                            }
                            else
                            {
                                // Latitude/longitude tokens go through the FPDB-specific parser
                                // rather than GetNATWptFromLatLon.
                                if ((strList[j].Length >= 7) && Information.IsNumeric(strList[j].Substring(0, 1)))
                                {
                                    // latitude/longitude 4907/5212
                                    waypoint = GetNATWptFromFPDBLatLon(strList[j].Trim().ToUpper());
                                }
                                else if (strList[j].Length == 5 && Information.IsNumeric(strList[j].Replace("N", "").Replace("S", "").Replace("W", "").Replace("E", "")))
                                {
                                    string NATId = strList[j];
                                    GeoPoint pt = CreatePositionFromNATIdentifier(NATId);
                                    if (pt != null)
                                    {
                                        // Unlike the Navigraph import, the coordinates are
                                        // truncated toward zero, so 52.7 gives 52 and -52.7 gives
                                        // -52.
                                        waypoint = CreateNATWptFromLatLon((int)pt.Latitude, (int)pt.Longitude);
                                        if (DataMgr.GetNavFix(waypoint.Identifier) == null)
                                            waypoint.Identifier += "WY";
                                    }
                                }
                                else if ((!(strList[j].Trim().ToUpper() == "DCT")) && (strList[j].Trim().ToUpper() != "DIR"))
                                {
                                    strAirway = strList[j].Trim().ToUpper();
                                }
                            }

                            if (waypoint != null)
                            {
                                // A pending airway is resolved for the leg ending at this
                                // waypoint, as in the Navigraph import.
                                if (strAirway != null)
                                {
                                    if (strAirway.ToUpper() == "DIR" || strAirway.ToUpper() == "DCT") //(viaDirect)
                                    {
                                        waypoint.ViaType = RouteVia.viaDirect;
                                    }
                                    else
                                    {
                                        if (route.Count() > 0)
                                        {
                                            Wpt LastWpt = route.Last();
                                            try
                                            {
                                                Airway airway = DataMgr.GetAirway(strAirway, LastWpt.Identifier, waypoint.Identifier);
                                                if (airway != null)
                                                {
                                                    AddAirway(LastWpt.Fix, waypoint.Fix, airway);
                                                    waypoint.ViaType = RouteVia.viaAirway;
                                                    waypoint.viaName = strAirway;
                                                }
                                                else
                                                {
                                                    // The unmatched airway is marked with a "WY" suffix
                                                    // and recorded in ImportErrorMsgs. The identifier
                                                    // check below then skips adding this waypoint again.
                                                    waypoint.ViaType = RouteVia.viaAirway;
                                                    waypoint.viaName = strAirway + "WY";
                                                    route.Add(waypoint);
                                                    ImportErrorMsgs.Add("Airway " + strAirway + " can't be found between " + LastWpt.Identifier + " and " + waypoint.Identifier);
                                                }
                                            }
                                            catch (Exception exception)
                                            {
                                                classLogger.Error("Exception in ImportFltPlan from ClipBoard: " + exception.ToString());
                                            }
                                        }
                                    }
                                    // Clearing the pending airway means the next fix is joined as
                                    // a plain waypoint unless another airway token comes before
                                    // it.
                                    strAirway = null;
                                }
                                // Repeated identifiers in a row are kept only once.
                                if ((route.Count() > 0) && (waypoint.Identifier ?? "") == (route.Last().Identifier ?? ""))
                                {
                                    continue;
                                }
                                route.Add(waypoint);
                            }
                        }
                    }
                }
                // Returns true even if tokens were dropped or airways went unresolved. Only an
                // exception makes the result false.
                return true;
            }
            catch (Exception ex)
            {
                // The log text matches the Navigraph import, so the message alone does not show
                // which import failed.
                classLogger.Error("Exception in  ImportFltPlan: " + ex.ToString());
                ImportErrorMsgs.Add("Exception: " + ex.ToString());
                return false;
            }
        }
    }
}
