/*
 * Turns route text into the flight plan's route. Both importers take the first and last tokens as
 * the departure and destination airports, then walk the tokens between them. Each token becomes a
 * nav fix, a coordinate waypoint, or an airway name held in fixStr until the next resolved
 * waypoint, so that airway can be joined between the two waypoints. Coordinates come as
 * five-character NAT codes such as 5220N or 50N10, or as latitude/longitude strings such as
 * 52N020W, and the helper methods convert between these, GeoPoint positions and unnamed Wpt
 * objects. Both importers call Clear first, use DataMgr for all lookups, and on any exception log
 * it, add to ImportErrorMsgs and return false.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        #region Methods
        /// <summary>
        /// Parses a five-character NAT code into a position, or returns null when the length is not
        /// five or the code without its N, S, E and W letters is not numeric. The first two digits
        /// give latitude and the next two longitude, and the letter sets the signs: E keeps both
        /// positive, N makes longitude negative, S makes latitude negative, and W makes both
        /// negative. For example, 5220N gives 52 and -20, and 50N10 gives 50 and -110.
        /// </summary>
        public GeoPoint CreatePositionFromNATIdentifier(string Ident)
        {
            // All four letters are stripped so the digit test and the two-digit slices below work
            // whichever letter the code uses and wherever it sits.
            string TempIdent = Ident.Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "");

            if ((Ident.Length == 5) && (Microsoft.VisualBasic.Information.IsNumeric(TempIdent)))
            {
                double Lat;
                double Lon;

                Lat = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(TempIdent.Substring(0, 2)));
                Lon = Convert.ToDouble(Microsoft.VisualBasic.Conversion.Val(TempIdent.Substring(2, 2)));

                // Removing the character at index 2 leaves only digits when the letter sits in the
                // middle, as in 50N10; that form stands for a longitude of 100 or more, so 100 is
                // added to the two digits.
                if (Microsoft.VisualBasic.Information.IsNumeric(Ident.Remove(2, 1)))
                {
                    Lon += 100;
                }

                // The else chain applies the sign rule of the first letter found in the order W,
                // N, S; for E, no sign changes.
                if (Ident.Contains("W"))
                {
                    Lon *= -1;
                    Lat *= -1;
                }
                else if (Ident.Contains("N"))
                {
                    Lon *= -1;
                }
                else if (Ident.Contains("S"))
                {
                    Lat *= -1;
                }

                return new GeoPoint(Lat, Lon);

            }
            return null;
        }
        /// <summary>
        /// Builds the NAT code for a position, the reverse of CreatePositionFromNATIdentifier. The
        /// letter gives the quadrant (E north-east, N north-west, S south-east, W south-west), and
        /// the absolute degrees follow as two digits each. For example, 52 and -20 give 5220N, and
        /// 50 and -110 give 50N10. Values are written with ToString, so only whole degrees yield a
        /// five-character code.
        /// </summary>
        private string GetNATWptIdentifierLatLon(double Lat, double Lon)
        {
            string DirStr = "";

            // This test sets E for the north-east quadrant; the else chain below covers the other
            // three and leaves E in place when none of them match.
            if (Lat >= 0)
            {
                if (Lon >= 0)
                {
                    DirStr = "E";
                }
            }

            if (Lat >= 0 && Lon < 0)
            {
                DirStr = "N";
            }
            else if (Lat < 0 && Lon >= 0)
            {
                DirStr = "S";
            }
            else if (Lat < 0 && Lon < 0)
            {
                DirStr = "W";
            }

            // PadLeft keeps single-digit degrees two characters wide, so 5 becomes 05.
            string wptLatLonStr = Math.Abs(Lat).ToString().PadLeft(2, '0');

            // Below 100 the letter goes last, as in 5220N; from 100 on it goes in the middle,
            // which is the form CreatePositionFromNATIdentifier detects when it adds 100 back.
            if (Math.Abs(Lon) < 100)
            {
                wptLatLonStr += Math.Abs(Lon).ToString().PadLeft(2, '0');
                wptLatLonStr += DirStr;
            }
            else
            {
                wptLatLonStr += DirStr;
                // Longitudes of 100 or more print the value minus 100, such as "50N10" for 110,
                // which keeps the five-character code.
                wptLatLonStr += (Math.Abs(Lon) - 100).ToString().PadLeft(2, '0');
            }

            return wptLatLonStr;
        }


        /// <summary>
        /// Converts a whole-degree latitude/longitude string into its NAT code. It parses the
        /// degrees before the N or S letter and those between that letter and the final E or W
        /// letter. For example, 52N020W gives 52 and -20 and then 5220N. A failed parse leaves that
        /// value at zero.
        /// </summary>
        private string GetWptIdentifierLatLon(string LatLon)
        {
            // The latitude letter is searched as N first; when no N is found, or it sits before
            // index 2, the S is used instead, and that index splits the latitude digits from the
            // longitude text.
            int slashIndex = LatLon.IndexOf("N");
            if (slashIndex < 2)
                slashIndex = LatLon.IndexOf("S");

            int wptLat = 0;
            int wptLon = 0;

            // A north latitude is parsed as it is; a south one is negated only when the parse
            // succeeds, since a failed parse leaves zero anyway.
            if (LatLon[slashIndex] == 'N')
                Int32.TryParse(LatLon.Substring(0, slashIndex), out wptLat);
            else if (Int32.TryParse(LatLon.Substring(0, slashIndex), out wptLat))
                wptLat *= -1;

            //Lon
            string LonStr = LatLon.Substring(slashIndex + 1);
            // Dropping the last character removes the E or W letter, which is read again from the
            // end of the full string to set the longitude sign.
            LonStr = LonStr.Substring(0, LonStr.Length - 1);

            Int32.TryParse(LonStr, out wptLon);

            if (LatLon.Last() == 'W')
                wptLon *= -1;


            return GetNATWptIdentifierLatLon(wptLat, wptLon);
        }

        /// <summary>
        /// Makes an unnamed waypoint at the given position and uses its NAT code as both identifier
        /// and name.
        /// </summary>
        public Wpt CreateNATWptFromLatLon(double Lat, double Lon)
        {
            Wpt wpt = new Wpt();
            wpt.Type = WptType.UnNamed;

            wpt.Position = new GeoPoint(Lat, Lon);

            string identifier = GetNATWptIdentifierLatLon(Lat, Lon);
            wpt.Identifier = identifier;
            wpt.Name = identifier;
            return wpt;
        }

        /// <summary>
        /// Parses a whole-degree latitude/longitude string such as 52N020W into a waypoint. A nav
        /// fix stored at exactly that position is preferred; otherwise an unnamed NAT waypoint is
        /// made. Any waypoint returned is marked as a direct leg.
        /// </summary>
        private Wpt GetWptFromIdentLatLon(string LatLon)
        {
            int slashIndex = LatLon.IndexOf("N");
            if (slashIndex < 2)
                slashIndex = LatLon.IndexOf("S");

            int wptLat = 0;
            int wptLon = 0;

            Int32.TryParse(LatLon.Substring(0, slashIndex), out wptLat);

            if (LatLon[slashIndex] == 'S')
                wptLat *= -1;

            //Lon
            string LonStr = LatLon.Substring(slashIndex + 1);
            LonStr = LonStr.Substring(0, LonStr.Length - 1);

            Int32.TryParse(LonStr, out wptLon);

            if (LatLon.Last() == 'W')
                wptLon *= -1;

            // The lookup is by position rather than by name, so a database fix sitting on the
            // whole-degree point replaces the unnamed NAT waypoint.
            NavFix navFix = DataMgr.GetNavFix(new GeoPoint(wptLat, wptLon));
            Wpt wpt;
            if (navFix == null)
            {
                if ((wptLat == Math.Round((decimal)wptLat)) && (wptLon == Math.Round((decimal)wptLon)))
                {
                    wpt = CreateNATWptFromLatLon(wptLat, wptLon);
                }
                else
                {
                    return null;
                }
            }
            else
                wpt = new Wpt(navFix);

            wpt.ViaType = RouteVia.viaDirect;

            return wpt;
        }

        /// <summary>
        /// Parses a coordinate string that may carry minutes, such as 5230N02030W, into a waypoint.
        /// Four or more latitude digits, or four or more longitude characters once the letter is
        /// dropped, are read as degrees and minutes and turned into decimal degrees. A nav fix at
        /// the exact position is used when one is found. Otherwise only whole-degree positions
        /// become unnamed NAT waypoints, and other positions or unparsable text return null.
        /// </summary>
        public Wpt GetNATWptFromFPDBLatLon(string LatLon)
        {
            int slashIndex = LatLon.IndexOf("N");
            if (slashIndex < 2)
                slashIndex = LatLon.IndexOf("S");
            // When there is neither an N at index 2 or later nor any S, there is no latitude to
            // split off, so the string is rejected.
            if (slashIndex == -1)
                return null;

            double wptLat = 0;
            double wptLon = 0;

            if (double.TryParse(LatLon.Substring(0, slashIndex), out wptLat) == false)
                return null;

            // When minutes are present, dividing by 100 splits degrees from minutes, and rounding
            // to two decimals keeps the minutes whole.
            if (slashIndex >= 4)
                wptLat = Math.Round((double)(wptLat / 100), 2);

            // For 5230 the value is now 52.30; its fraction is read as 30 minutes, giving 52 +
            // 30/60 = 52.5. Whole-degree latitudes skip this step.
            if (Math.Truncate(wptLat) < wptLat)
            {
                double minutes = Math.Round(((wptLat - Math.Truncate((double)wptLat)) * 100), 0);
                wptLat = Math.Truncate((double)wptLat) + (minutes / 60);
            }

            if (LatLon[slashIndex] == 'S')
                wptLat *= -1;

            //Lon
            string LonStr = LatLon.Substring(slashIndex + 1);
            // Dropping the last character removes the E or W letter, which is read from the end of
            // the full string below.
            LonStr = LonStr.Substring(0, LonStr.Length - 1);

            if (double.TryParse(LonStr, out wptLon) == false)
                return null;

            // For 02030 this gives 20.30, then 20 + 30/60 = 20.5; shorter strings such as 020 are
            // taken as whole degrees.
            if (LonStr.Length >= 4)
            {
                wptLon = Math.Round((double)(wptLon / 100), 2);
                double lonMinutes = Math.Round(((wptLon - Math.Truncate(wptLon)) * 100), 0);
                wptLon = Math.Truncate(wptLon) + (lonMinutes / 60);
            }

            if (LatLon.Last() == 'W')
                wptLon *= -1;

            NavFix navFix = DataMgr.GetNavFix(new GeoPoint(wptLat, wptLon));
            Wpt wpt;
            if (navFix == null)
            {
                // Only whole-degree positions can be written as five-character NAT codes, so a
                // position with minutes that matches no nav fix yields null.
                if ((wptLat == Math.Round(wptLat, 0)) && (wptLon == Math.Round(wptLon, 0)))
                {
                    wpt = CreateNATWptFromLatLon(wptLat, wptLon);
                }
                else
                {
                    return null;
                }
            }
            else
                wpt = new Wpt(navFix);

            wpt.ViaType = RouteVia.viaDirect;

            return wpt;
        }

        /// <summary>
        /// Imports a route from the first line of PFPX-style text, with tokens separated by spaces
        /// or slashes. The first token is the departure airport, the last is the destination, and
        /// the tokens between are waypoints, airways and DCT. A SID or STAR name next to an airport
        /// is dropped rather than looked up as a fix. Returns true when the walk finishes and false
        /// after logging an exception.
        /// </summary>
        public bool ImportPFPXFltPlan(string Text)
        {
            // Clear runs before parsing, so the previous plan is gone even if this import fails;
            // waypoints added before a failure stay in the route.
            Clear();

            try
            {
                var reader = new System.IO.StringReader(Text);

                // Only the first line is read; slashes become spaces so slash-joined parts split
                // into separate tokens. An empty Text makes ReadLine return null, and the
                // resulting exception is handled by the catch below.
                List<string> Wpts = reader.ReadLine().Replace("/", " ").Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();

                _DepartureAirportICAO = Wpts[0].ToUpper();
                DepartureAirport = DataMgr.GetAirport(_DepartureAirportICAO);

                _DestinationAirportICAO = Wpts.Last().ToUpper();
                DestinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);

                // A second token naming a SID of the departure airport is removed so the loop does
                // not look it up as a fix.
                if (DepartureAirport.SIDExists(Wpts[1]) == true)
                    Wpts.RemoveAt(1);

                // The token before the destination is removed as a STAR name only when
                // GetNearestNavFix finds no fix of that name relative to the destination's
                // position.
                if (DestinationAirport.STARExists(Wpts[Wpts.Count - 2]) == true)
                {
                    if (DataMgr.GetNearestNavFix(Wpts[Wpts.Count - 2].Trim().ToUpper(), DestinationAirport.Position) == null)
                    {
                        Wpts.RemoveAt(Wpts.Count - 2);
                    }
                }

                Wpt wpt = null;

                // fixStr holds an airway name or keyword waiting for the next resolved waypoint
                // and is cleared once that waypoint uses it.
                string fixStr = null;
                // Indexes 1 to Count-2 cover the tokens between the two airports.
                for (int i = 1; i <= Wpts.Count - 2; i++)
                {
                    // Tokens longer than seven characters, and DCT tokens, are stepped over here;
                    // the index moves to the following token within the same pass.
                    if (Wpts[i].Length > 7)
                        i += 1;

                    if (Wpts[i].Trim().ToUpper() == "DCT")
                        i += 1;

                    wpt = null;

                    // The last added waypoint, or the departure airport for the first one, is the
                    // reference point passed to GetNearestNavFix and used for the distance limits
                    // below.
                    GeoPoint originPos = new GeoPoint(0, 0);
                    if (route.Count() > 0)
                        originPos = route.Last().Position;
                    else
                        originPos = DepartureAirport.Position;

                    NavFix navFix = DataMgr.GetNearestNavFix(Wpts[i], originPos);
                    if (navFix != null)
                    {
                        // A found fix is accepted when it is closer than 1000 to the reference
                        // point, when the pending fixStr is SAME, SLOWS, FAST or MNTN, or when it
                        // is closer than 3000 and any fixStr is pending. A farther match whose
                        // name is also an airway becomes the pending airway instead.
                        if ((originPos.DistanceTo(navFix.Position) < 1000) || ((new string[] { "SAME", "SLOWS", "FAST", "MNTN" }).Contains(fixStr)) ||
                            ((originPos.DistanceTo(navFix.Position) < 3000) && (fixStr != null)))
                        {
                            wpt = new Wpt(navFix);
                        }
                        else
                        {
                            if (DataMgr.GetAirway(Wpts[i].Trim().ToUpper()) != null)
                            {
                                fixStr = Wpts[i].Trim().ToUpper();
                            }
                        }
                    }
                    else
                    {
                        // When such a keyword token is followed by a seven-character token, that
                        // next token is consumed as a coordinate and converted by
                        // GetNATWptFromLatLon.
                        if (new string[] { "SAME", "SLOWS", "FAST", "MNTN" }.Contains(Wpts[i]))
                        {
                            if (Wpts[i + 1].Length == 7)
                            {
                                i += 1;
                                wpt = GetNATWptFromLatLon(Wpts[i]);
                                goto __Continue__;
                            }
                        }

                        // Other unmatched tokens of seven or more characters are read as
                        // whole-degree coordinates such as 52N020W, five-character NAT codes
                        // become waypoints, and anything else is held in fixStr as a possible
                        // airway name.
                        if (Wpts[i].Length >= 7)
                        {
                            wpt = GetWptFromIdentLatLon(Wpts[i]);
                        }
                        else if (Wpts[i].Length == 5 && Microsoft.VisualBasic.Information.IsNumeric(Wpts[i].Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "")))
                        {
                            string Ident = Wpts[i];

                            GeoPoint position = CreatePositionFromNATIdentifier(Ident);

                            if (position == null)
                                goto __Continue__;

                            // The NAT position is cast to whole degrees and a new waypoint is made
                            // from it. Its identifier gets a trailing * only when no nav fix
                            // already has that identifier, so 5220N becomes 5220N* when the
                            // database lacks it.
                            wpt = CreateNATWptFromLatLon((int)position.Latitude, (int)position.Longitude);

                            if (DataMgr.GetNavFix(wpt.Identifier) != null)
                                goto __Continue__;

                            wpt.Identifier += "*";
                        }
                        else
                        {
                            //lets see if its an airway
                            fixStr = Wpts[i];
                        }
                    }

                // Every path through the loop body ends here; a null wpt means the token only set
                // fixStr or could not be resolved, and nothing is added.
                __Continue__:
                    if (wpt != null)
                    {
                        if (fixStr != null)
                        {
                            // A pending DCT marks the new waypoint as a direct leg. Any other
                            // pending name is looked up as an airway from the previous waypoint to
                            // this one and passed to AddAirway. Errors there are logged and
                            // swallowed so one bad airway does not stop the import.
                            if (fixStr == "DCT")
                            {
                                wpt.ViaType = RouteVia.viaDirect;
                            }
                            else if (route.Count() > 0)
                            {
                                //there was a airway
                                Wpt lastWpt = route.Last();

                                if (lastWpt != null)
                                {
                                    try
                                    {
                                        Airway airway = DataMgr.GetAirway(fixStr, lastWpt.Identifier, wpt.Identifier);
                                        if (airway != null)
                                            AddAirway(lastWpt.Fix, wpt.Fix, airway);
                                    }
                                    catch (Exception ex)
                                    {

                                        classLogger.Error("ImportPFPXFltPlan: " + ex.ToString());
                                    }

                                }
                            }
                            fixStr = null;
                        }

                        // A waypoint whose identifier matches the last one added is skipped, with
                        // null identifiers compared as empty strings, so the same point is not
                        // listed twice in a row.
                        if (route.Wpts.Count > 0)
                        {
                            if (route.Wpts.Count() > 0)
                            {
                                if ((wpt.Identifier ?? "") == (route.Last().Identifier ?? ""))
                                    continue;
                            }
                        }

                        route.Add(wpt);

                    }
                }

                return true;

            }
            catch (Exception ex)
            {
                // Any exception during parsing ends the import here with false, after logging it
                // and adding the message to ImportErrorMsgs.
                classLogger.Error("ImportPFPXFltPlan: " + ex.ToString());
                ImportErrorMsgs.Add("Error: " + ex.ToString());
                return false;
            }
        }




        /// <summary>
        /// Imports a route written as space-separated tokens. The first and last tokens carry the
        /// airports, and may add runway, SID, transition, STAR and routing parts after a slash.
        /// Tokens between them are resolved as in the PFPX import, but with more acceptance rules
        /// for nav fixes, coordinates that may carry minutes, and single-character tokens. After
        /// the route is built, the first waypoint of the active STAR or approach is passed to
        /// SetArrivalRouteFromWpt.
        /// </summary>
        public bool ImportP2ARouteFltPlan(string Text)
        {
            Clear();

            System.IO.StringReader reader = new System.IO.StringReader(Text);
            // The whole text is read at once and split only on spaces, so line breaks stay inside
            // tokens.
            string s = reader.ReadToEnd();

            try
            {
                List<string> Wpts = s.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();

                s = reader.ReadLine();

                if (s == null || string.IsNullOrEmpty(s.Trim()))
                {
                    string Dep = Wpts[0].Trim().ToUpper();
                    string depRwyStr = "";
                    string SIDStr = "";
                    string TransitionStr = "";

                    // A slash separates the departure ICAO code from its suffix, and the suffix is
                    // kept in Dep for the runway and procedure parts.
                    if (Dep.Contains("/"))
                    {
                        _DepartureAirportICAO = Dep.Substring(0, Dep.IndexOf("/"));
                        Dep = Dep.Substring(Dep.IndexOf("/") + 1);
                    }

                    // With a tilde present the suffix is split on colons. The first part is the
                    // runway, prefixed with RW when missing, and with three or more parts the
                    // second is the SID and the third the transition. For 09:ABC:DEF~ this gives
                    // RW09, ABC and DEF~; the tilde stays on the last part.
                    if (Dep.Contains("~"))
                    {
                        string[] DePArray = Dep.Split(new char[] { ':' });
                        depRwyStr = DePArray[0];

                        if (!string.IsNullOrEmpty(depRwyStr))
                        {
                            if (!depRwyStr.StartsWith("RW"))
                            {
                                depRwyStr = "RW" + depRwyStr; ;
                            }
                        }

                        if (DePArray.Count() > 2)
                        {
                            SIDStr = DePArray[1];

                            TransitionStr = DePArray[2];
                        }
                    }
                    else if (!Wpts[0].Contains("/"))
                    {
                        // A first token without a slash is the ICAO code by itself; a token with a
                        // slash already set the code above.
                        _DepartureAirportICAO = Dep;
                    }

                    string Dest = Wpts.Last().Trim().ToUpper();
                    string arrRwyStr = "";
                    string STARStr = "";
                    string RoutingStr = "";

                    // The destination suffix after the slash is split on colons. The last part is
                    // the runway, cut at its first hyphen and prefixed with RW, and with exactly
                    // three parts the first is the routing and the second the STAR. For
                    // ABC:DEF:27L-X this gives routing ABC, STAR DEF and runway RW27L.
                    if (Dest.Contains("/"))
                    {
                        _DestinationAirportICAO = Dest.Substring(0, Dest.IndexOf("/"));
                        string[] DestArray = Dest.Substring(Dest.IndexOf("/") + 1).Split(new char[] { ':' });

                        arrRwyStr = DestArray.Last();

                        if (arrRwyStr.Contains("-"))
                        {
                            arrRwyStr = arrRwyStr.Substring(0, arrRwyStr.IndexOf("-"));
                        }

                        if (!string.IsNullOrEmpty(arrRwyStr))
                        {
                            if (!arrRwyStr.StartsWith("RW"))
                            {
                                arrRwyStr = "RW" + arrRwyStr; ;
                            }
                        }

                        if (DestArray.Count() == 3)
                        {
                            STARStr = DestArray[1];
                            RoutingStr = DestArray[0];
                        }
                    }
                    else
                    {
                        _DestinationAirportICAO = Dest;
                    }


                    // Airports are looked up only after both tokens are parsed; the runway strings
                    // passed to GetRunway are empty when the tokens had no runway part.
                    DepartureAirport = DataMgr.GetAirport(_DepartureAirportICAO);
                    DestinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);

                    Runway depRwy = DepartureAirport.GetRunway(depRwyStr);
 
                    // A SID found on the departure runway becomes ActiveSID and is set up with the
                    // runway and transition; a SID name the runway does not return is ignored.
                    if (!string.IsNullOrEmpty(SIDStr))
                    {
                        SID sid = depRwy.GetSID(SIDStr);
                        if (sid != null)
                        {
                            ActiveSID = sid; 
                            ActiveSID.Init(depRwyStr, TransitionStr, false);
                        }
                    }

                    Runway arrRwy = DestinationAirport.GetRunway(arrRwyStr);

                    // Likewise, a STAR found on the arrival runway becomes ActiveSTAR and is set
                    // up with the runway and routing.
                    if (!string.IsNullOrEmpty(STARStr))
                    {
                        STAR star = arrRwy.GetSTAR(STARStr);
                        if (star != null)
                        {
                            ActiveSTAR = star;
                            ActiveSTAR.Init(arrRwyStr, RoutingStr);
                        }
                    }    

                    string fixStr = null;

                    // The first route token is cut at its tilde so only the text before it is
                    // resolved.
                    if (Wpts[1].Contains("~"))
                    {
                        Wpts[1] = Wpts[1].Substring(0, Wpts[1].IndexOf("~"));
                    }

                    for (int i = 1; i <= Wpts.Count - 2; i++)
                    {
                        Wpt wpt = null;

                        // Single-character tokens are not resolved themselves, but the check on
                        // Wpts[i - 1] below lets the fix right after one bypass the distance
                        // limits.
                        if (Wpts[i].Length > 1)
                        {

                            // A slash suffix on a route token is dropped, leaving the fix name.
                            if (Wpts[i].Contains("/"))
                            {
                                Wpts[i] = Wpts[i].Substring(0, Wpts[i].IndexOf("/"));
                            }

                            GeoPoint originPos = new GeoPoint(0, 0);
                            if (route.Count() > 0)
                                originPos = route.Last().Position;
                            else
                                originPos = DepartureAirport.Position;

                            NavFix navFix = DataMgr.GetNearestNavFix(Wpts[i].Trim().ToUpper(), originPos);
                            if (navFix != null)
                            {
                                // A found fix is accepted in five cases: it is closer than 1000 to
                                // the reference point; the token before it is a single character;
                                // it is closer than 2000 with a non-empty pending airway; it is
                                // closer than 3000 with a pending airway, at least two route
                                // waypoints, and a turn of under 90 degrees from the last leg's
                                // course to the course toward it; or the pending name is SAME,
                                // SLOWS, FAST or MNTN.
                                if ((originPos.DistanceTo(navFix.Position) < 1000) || (Wpts[i - 1].Length == 1) ||
                                    ((originPos.DistanceTo(navFix.Position) < 2000) && (string.IsNullOrEmpty(fixStr) == false)) ||
                                    ((originPos.DistanceTo(navFix.Position) < 3000) && (fixStr != null) &&
                                    ((route.Count() > 1) && (Geo.GetTurnToCourseDegrees(Geo.GetTrueCourseDegrees(route.Wpts[route.Count() - 2].Position, route.Last().Position), Geo.GetTrueCourseDegrees(route.Last().Position, navFix.Position)) < 90))) || (new string[] { "SAME", "SLOWS", "FAST", "MNTN" }.Contains(fixStr)))
                                {
                                    wpt = new Wpt(navFix);
                                }
                                else
                                {
                                    if (DataMgr.GetAirway(Wpts[i].Trim().ToUpper()) != null)
                                    {
                                        fixStr = Wpts[i].Trim().ToUpper();
                                    }
                                }
                            }
                            else
                            {
                                // An unmatched token of seven or more characters that is numeric
                                // without its N, S, E and W letters goes to
                                // GetNATWptFromFPDBLatLon, which also accepts minutes, as in
                                // 5230N02030W.
                                if (Wpts[i].Length >= 7)
                                {
                                    if (Microsoft.VisualBasic.Information.IsNumeric(Wpts[i].Trim().ToUpper().Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "")) == true)
                                    {

                                        wpt = GetNATWptFromFPDBLatLon(Wpts[i].Trim().ToUpper());

                                        goto __Continue__;
                                    }
                                }

                                // Five-character NAT codes become whole-degree waypoints, with a
                                // trailing * when no nav fix has that identifier.
                                if (Wpts[i].Length == 5 && Microsoft.VisualBasic.Information.IsNumeric(Wpts[i].Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "")))
                                {
                                    string Ident = Wpts[i];

                                    GeoPoint position = CreatePositionFromNATIdentifier(Ident);

                                    if (position == null)
                                        goto __Continue__;

                                    wpt = CreateNATWptFromLatLon((int)position.Latitude, (int)position.Longitude);

                                    if (DataMgr.GetNavFix(wpt.Identifier) != null)
                                        goto __Continue__;

                                    wpt.Identifier += "*";
                                    goto __Continue__;
                                }
                                else if (Wpts[i].Trim().ToUpper() != "T" && Wpts[i].Trim().ToUpper() != "V")
                                {
                                    //lets see if its an airway
                                    fixStr = Wpts[i].Trim().ToUpper();
                                    // Any other unmatched token except T or V is held as the
                                    // pending airway name, to be tried against the next resolved
                                    // waypoint.
                                    goto __Continue__;
                                }

                                if (Wpts[i].Length == 5 && Microsoft.VisualBasic.Information.IsNumeric(Wpts[i].Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "")))
                                {
                                    string Ident = Wpts[i];

                                    GeoPoint position = CreatePositionFromNATIdentifier(Ident);

                                    if (position == null)
                                        goto __Continue__;

                                    wpt = CreateNATWptFromLatLon((int)position.Latitude, (int)position.Longitude);

                                    if (DataMgr.GetNavFix(wpt.Identifier) == null)
                                        wpt.Identifier += "*";
                                }
                            }
                        __Continue__:
                            if (wpt != null)
                            {
                                // A waypoint is processed only when no route entry with its
                                // identifier has a via type other than viaDct; the later check
                                // then skips any identifier the route already holds.
                                if (route.Wpts.Any(w => w.Identifier == wpt.Identifier && w.ViaType != RouteVia.viaDct) == false)
                                {

                                    // A pending DCT marks a direct leg; any other pending name is
                                    // looked up as an airway from the last route waypoint to this
                                    // one and passed to AddAirway, with errors logged and
                                    // swallowed.
                                    if (fixStr != null)
                                    {
                                        if (fixStr == "DCT")
                                        {
                                            wpt.ViaType = RouteVia.viaDirect;
                                        }
                                        else if (route.Wpts.Count() > 0)
                                        {
                                            //there was a airway
                                            Wpt lastWpt = route.Last();

                                            try
                                            {
                                                Airway airway = DataMgr.GetAirway(fixStr, lastWpt.Identifier, wpt.Identifier);
                                                if (airway != null)
                                                    AddAirway(lastWpt.Fix, wpt.Fix, airway);
                                            }
                                            catch (Exception ex)
                                            {

                                                classLogger.Error("ImportP2ARouteFltPlan airway: " + ex.ToString());
                                            }


                                        }
                                        fixStr = null;
                                    }

                                    // fixStr is cleared before this duplicate check, so a pending
                                    // airway is used up even when the waypoint is then skipped.
                                    if (route.Wpts.Count > 0)
                                    {
                                        if (route.Wpts.Count() > 0)
                                        {
                                            if (route.Wpts.Any(w => w.Identifier == wpt.Identifier))
                                                continue;
                                        }
                                    }

                                    route.Add(wpt);

                                }
                            }
                        }
                    }

                    // With neither an active STAR nor an active approach, no arrival waypoint is
                    // passed on.
                    if (ActiveSTAR != null)
                    {
                        SetArrivalRouteFromWpt((ActiveSTAR.FullWpts).First());
                    }
                    else if (ActiveApproach != null)
                    {
                        //it could be some other approach without a STAR
                        SetArrivalRouteFromWpt((ActiveApproach.FullWpts).First());
                    }

                }

                return true;

            }
            catch (Exception ex)
            {
                // Any exception ends the import with false, after logging it and adding the
                // message to ImportErrorMsgs.
                classLogger.Error("ImportP2ARouteFltPlan: " + ex.ToString());
                ImportErrorMsgs.Add("Error: " + ex.ToString());
                return false;
            }
        }
        #endregion Methods
    }
}
