/*
 * Fills the current plan (departure and destination airports, SID, STAR, approach and Route) from
 * text that holds one entry per line, with the first entry as the departure airport and the last
 * as the destination. ImportNavigraphFltPlan and ImportFPDBFltPlan both clear the plan, split the
 * text into entries and resolve the airports through DataMgr, then deal with procedure names near
 * each end before walking the middle entries. A middle entry becomes a waypoint when a nav fix of
 * that name lies close enough to the last route point, or when it reads as a lat/lon code.
 * Otherwise it is kept as a pending airway that joins the previous waypoint to the next one found.
 * Problems along the way are logged or collected in ImportErrorMsgs, and both methods return false
 * when an exception escapes; the Navigraph variant also returns false on empty text or an unknown
 * airport.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using NLog;
using System.Windows.Forms;
using P2ADataLinq.DataModel;
using System.Windows.Controls;
using System.ComponentModel.Design;
using System.Security.Policy;
using Microsoft.VisualBasic;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        #region METODY_IMPORT_FLIGHTPLAN

        /// <summary>
        /// Null or empty text returns false before Clear runs, so the existing plan stays untouched
        /// in that case only.
        /// </summary>
        public bool ImportNavigraphFltPlan(string Text)
        {
            if (String.IsNullOrEmpty(Text))
            {
                return false;
            }
            // Clear comes first, so every later false return leaves the plan cleared or partly
            // filled, for example with the departure set but no destination.
            this.Clear();
            try
            {
                // Stripping "\r" lets CRLF text split on "\n" alone, e.g. "KLAX\r\nDCT" gives
                // "KLAX" and "DCT"; otherwise entries would keep a trailing "\r" and fail the
                // length tests below.
                Text = Text.Replace(string.Format("{0}",
                        "\r"),
                        "");
                StringReader sr = new StringReader(Text);
                string str = sr.ReadToEnd();
                // Text made only of "\r" characters passes the first check but is empty here, so a
                // message box is shown and false is returned.
                if (String.IsNullOrEmpty(str))
                {
                    DialogResult result = System.Windows.Forms.MessageBox.Show("Err: FilePlan is empty");
                    classLogger.Error("Err: FilePlan is empty");
                    return false;
                }

                // RemoveEmptyEntries drops blank lines, so every index below counts only non-empty
                // lines; lines holding only spaces are kept.
                List<string> wptNames = str.Split(new string[] { "\n" },
                        StringSplitOptions.RemoveEmptyEntries).ToList();

                // ReadToEnd has already consumed the reader, so ReadLine returns null here and the
                // test below holds whenever there are entries.
                str = sr.ReadLine();

                // Index of the first entry the route loop reads; it moves past the runway, SID and
                // transition entries when those are recognised.
                int iOffset = 0;

                // Text made only of line breaks yields no entries, skips all parsing and still
                // returns true with the cleared plan.
                if (wptNames.Count > 0)
                {

                    if (str == null || string.IsNullOrEmpty(str.Trim()))
                    {
                        string strRW;
                        // With a slash, the airport is taken as the first four characters and the
                        // runway as everything after the slash, e.g. "EDDF/25C" gives "EDDF" and
                        // "RW25C".
                        if (wptNames[iOffset].Contains("/"))
                        {
                            _DepartureAirportICAO = wptNames[iOffset].Substring(0, 4).ToUpper();
                            // A three-letter code with a slash, e.g. "LAX/25R", gives the prefix
                            // "LAX/", which is turned into "KLAX".
                            if (DepartureAirportICAO.EndsWith("/"))
                            {
                                _DepartureAirportICAO = "K" + DepartureAirportICAO.Substring(0, 3);
                            }
                            departureAirport = DataMgr.GetAirport(DepartureAirportICAO);
                            if (DepartureAirport != null)
                            {
                                try
                                {
                                    // A failure to set the runway is only logged; when no
                                    // departure runway results, iOffset stays 0 and the route loop
                                    // starts at the departure entry.
                                    strRW = "RW" + wptNames[iOffset].Substring(wptNames[iOffset].IndexOf("/") + 1);
                                    DepartureAirport.SetIFRDepartureRunway(strRW);
                                }
                                catch (Exception ex)
                                {
                                    classLogger.Error("Err: IFRDepartureRunway is null:" + ex.ToString());
                                }
                            }
                        }
                        else
                        {
                            // KLAX or just LAX -> K + LAX
                            _DepartureAirportICAO = wptNames[iOffset].Trim().ToUpper();
                            if (DepartureAirportICAO.Length == 3)
                            {
                                _DepartureAirportICAO = "K" + DepartureAirportICAO;
                            }
                            departureAirport = DataMgr.GetAirport(DepartureAirportICAO);
                            if (DepartureAirport != null)
                            {
                                try
                                {
                                    // Search for runway
                                    DepartureAirport.SetUpForDeparture(this, true, "", false);
                                }
                                catch (Exception ex)
                                {
                                    classLogger.Error("Err: SetUpForDeparture is null:" + ex.ToString());
                                }
                            }
                        }
                        // An unresolved departure code stops the import with a message box and
                        // false.
                        if (DepartureAirport == null)
                        {
                            DialogResult result = System.Windows.Forms.MessageBox.Show("Err: DepartureAirport cannot not be empty");
                            classLogger.Error("Err: DepartureAirport cannot not be empty");
                            return false;
                        }
                        // Entries after the departure are read as a SID only when a departure
                        // runway is known; a second entry longer than six characters after
                        // trimming is skipped, so the SID name is then read from index 2.
                        if (DepartureAirport.IFRDepartureRunway != null)
                        {
                            iOffset++;
                            if (wptNames[iOffset].Trim().Length > 6)
                            {
                                iOffset++;
                            }
                            string SIDName = wptNames[iOffset].Trim().ToUpper();
                            // When the SID exists, iOffset moves to the following entry, read as
                            // its transition, and the route loop starts at that entry, so it is
                            // looked up as a fix too; otherwise the loop starts at the SID entry
                            // itself.
                            if (DepartureAirport.SIDExists(SIDName))
                            {
                                iOffset++;
                                string strTrans = wptNames[iOffset].Trim().ToUpper();
                                // The transition is passed to GetSID, but it is made active only
                                // when the SID lists it among its enroute transitions.
                                SID SID = departureAirport.GetSID(SIDName, DepartureAirport.IFRDepartureRunway.Name, strTrans);
                                if (SID != null)
                                {
                                    if (SID.EnrouteTransitionNames.Contains(strTrans))
                                        SID.ActiveTransitionName = strTrans;
                                    ActiveSID = SID;
                                }
                            }
                        }

                        // The destination follows the same slash and three-letter rules as the
                        // departure, but here the four-character prefix is not uppercased.
                        string last = wptNames.Last();
                        if (last.Contains("/"))
                        {
                            _DestinationAirportICAO = last.Substring(0, 4);
                            if (_DestinationAirportICAO.EndsWith("/"))
                            {
                                _DestinationAirportICAO = "K" + _DestinationAirportICAO.Substring(0, 3);
                            }
                            destinationAirport = DataMgr.GetAirport(DestinationAirportICAO);
                            if (destinationAirport != null)
                            {
                                // A bare "LAX/" (four characters) sets no runway, while "EGLL/27R"
                                // sets "RW27R".
                                if (last.Length > 4)
                                {
                                    try
                                    {
                                        strRW = "RW" + last.Substring(last.IndexOf("/") + 1);
                                        destinationAirport.SetIFRArrivalRunway(strRW);
                                    }
                                    catch (Exception ex)
                                    {
                                        classLogger.Error("Err: IFRArrivalRunway is null:" + ex.ToString());
                                    }
                                }
                            }
                        }
                        else
                        {
                            // KLAX or just LAX -> K + LAX
                            _DestinationAirportICAO = last.Trim().ToUpper();
                            if (_DestinationAirportICAO.Length == 3)
                            {
                                _DestinationAirportICAO = "K" + _DestinationAirportICAO;
                            }
                            destinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);
                            if (destinationAirport != null)
                            {
                                try
                                {
                                    // Search for runway
                                    destinationAirport.SetUpForArrival(this, true,
                                        "", "");
                                }
                                catch (Exception ex)
                                {
                                    classLogger.Error("Err: SetUpForArrival is null:" + ex.ToString());
                                }
                            }
                        }
                        // An unresolved destination code stops the import with a message box and
                        // false.
                        if (DestinationAirport == null)
                        {
                            DialogResult result = System.Windows.Forms.MessageBox.Show("Err: Destination airport cannot not be empty");
                            classLogger.Error("Err: Destination Airport cannot not be empty");
                            return false;
                        }
                        if (DestinationAirport.IFRArrivalRunway != null)
                        {
                            // With more than three entries, the entry before the destination is
                            // checked as a STAR name; if it exists, that entry is removed so the
                            // route loop never treats it as a fix, and the entry before it goes to
                            // GetSTAR as the third argument.
                            if (wptNames.Count > 3)
                            {
                                string strTran = wptNames[wptNames.Count - 2].Trim().ToUpper();
                                string strStarName = wptNames[wptNames.Count - 3].Trim().ToUpper();
                                if (DestinationAirport != null)
                                {
                                    if (DestinationAirport.STARExists(strTran))
                                    {
                                        wptNames.RemoveAt(wptNames.Count - 2);
                                        STAR STAR = DestinationAirport.GetSTAR(strTran, DestinationAirport.IFRArrivalRunway.Name, strStarName);
                                        ActiveSTAR = STAR;
                                    }
                                }
                            }
                            string arr;
                            string legs;
                            // With a slash both values take the text after it, e.g. "EGLL/27R"
                            // gives "27R" for arr and for legs.
                            if (last.Contains("/"))
                            {
                                legs = last.Substring(last.IndexOf("/") + 1, last.Length - last.IndexOf("/") - 1);
                                arr = last.Substring(last.IndexOf("/") + 1, last.Length - last.IndexOf("/") - 1);
                            }
                            else
                            {
                                // Without a slash IndexOf returns -1, so the Substring starts at 0
                                // and takes the whole entry, e.g. "EGLL" gives arr "EGLL" and legs
                                // "".
                                arr = last.Substring(last.IndexOf("/") + 1, last.Length - last.IndexOf("/") - 1);
                                legs = "";
                            }

                            // Search for runway
                            if (!String.IsNullOrEmpty(arr))
                            {
                                // Skipped when arr is empty, as for "EGLL/", where nothing follows
                                // the slash.
                                ActiveApproach = DestinationAirport.GetApproach(arr, legs);
                            }
                        }

                        // Build route
                        string prevAirway = null;
                        Wpt wpt;
                        // The last entry is excluded because it is the destination airport, not a
                        // route point.
                        for (int i = iOffset; i < wptNames.Count - 1; i++)
                        {
                            wpt = null;

                            // One-character entries give no waypoint, but the next entry's fix is
                            // then accepted whatever its distance.
                            if (wptNames[i].Length > 1)
                            {
                                // The fix is searched nearest to the last route waypoint, or to
                                // the departure airport while the route is empty, which picks
                                // between fixes that share a name.
                                var position = Route.Count() > 0 ? this.Route.Last().Position : DepartureAirport.Position;
                                var nearestFix = DataMgr.GetNearestNavFix(wptNames[i].Trim().ToUpper(), position);
                                if (nearestFix != null)
                                {
                                    // A found fix is accepted when closer than 1000, when the
                                    // previous entry is one character long, when closer than 2000
                                    // with a pending airway, when closer than 3000 with a pending
                                    // airway, at least two route points and a turn under 90
                                    // degrees from the last leg, or when the pending airway is one
                                    // of the four listed; e.g. a fix at 1500 with no pending
                                    // airway is rejected.
                                    if ((position.DistanceTo(nearestFix.Position) < 1000) || wptNames[i - 1].Length == 1
                                        || ((position.DistanceTo(nearestFix.Position) < 2000) && !String.IsNullOrEmpty(prevAirway))
                                        || ((position.DistanceTo(nearestFix.Position) < 3000) && prevAirway != null && Route.Count() > 1
                                            && Geo.GetTurnToCourseDegrees(Geo.GetTrueCourseDegrees(this.Route.Wpts[this.Route.Count() - 2].Position, this.Route.Last().Position),
                                                                          Geo.GetTrueCourseDegrees(this.Route.Last().Position, nearestFix.Position)) < 90)
                                        || new String[] { "J120", "G93", "A614", "A615" }.Contains(prevAirway)
                                       )
                                        wpt = new Wpt(nearestFix);
                                    else if (DataMgr.GetAirway(wptNames[i].Trim().ToUpper()) != null)
                                        prevAirway = wptNames[i].Trim().ToUpper();
                                }
                                else
                                {
                                    // Entries of seven or more characters that start with a digit
                                    // are read as coordinates by GetNATWptFromLatLon.
                                    if (wptNames[i].Length >= 7 && Microsoft.VisualBasic.Information.IsNumeric(wptNames[i].Substring(0, 1)))
                                    {
                                        wpt = this.GetNATWptFromLatLon(wptNames[i].Trim().ToUpper());
                                    }
                                    else if (wptNames[i].Length == 5 && Information.IsNumeric(wptNames[i].Replace(":", "").Replace(".", "")
                                            .Replace("°", "").Replace("’", "").Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "")))
                                    {
                                        string orgName = wptNames[i];
                                        GeoPoint position1 = CreatePositionFromNATIdentifier(orgName);
                                        if (position1 == null) continue;
                                        wpt = this.CreateNATWptFromLatLon((int)Math.Round(position1.Latitude),
                                            (int)Math.Round(position1.Longitude));
                                        if (DataMgr.GetNavFix(wpt.Identifier) != null) // Wpt already exists at DB to close position!
                                        {
                                            wpt.Identifier += "N";
                                        }
                                    }
                                    else if (wptNames[i].Trim().ToUpper() != "DCT" && wptNames[i].Trim().ToUpper() != "DIRECT")
                                        prevAirway = wptNames[i].Trim().ToUpper();
                                }

                                // Build airwayroute
                                if (wpt != null)
                                {
                                    // The pending airway applies only to this one leg, because it
                                    // is reset to null afterwards whatever the lookup gives.
                                    if (prevAirway != null)
                                    {
                                        if (prevAirway.ToUpper() == "DCT" || prevAirway.ToUpper() == "DIRECT")
                                            wpt.ViaType = P2AEnums.RouteVia.viaDirect;
                                        else if (this.Route.Count() > 0)
                                        {
                                            var prevWpt = this.Route.Last();
                                            try
                                            {
                                                // The airway is looked up between the previous and
                                                // current identifiers; when found, AddAirway links
                                                // the two fixes, and when not, the waypoint is added
                                                // directly with the airway name plus "N" and an
                                                // error message is queued.
                                                var airway = DataMgr.GetAirway(prevAirway, prevWpt.Identifier, wpt.Identifier);
                                                if (airway != null)
                                                {
                                                    this.AddAirway(prevWpt.Fix, wpt.Fix, airway);
                                                    wpt.ViaType = P2AEnums.RouteVia.viaAirway;
                                                    wpt.viaName = prevAirway;
                                                }
                                                else
                                                {
                                                    wpt.ViaType = P2AEnums.RouteVia.viaAirway;
                                                    wpt.viaName = prevAirway + "N"; // PseudoNFix
                                                    // Because the waypoint is already appended here, the
                                                    // identifier check below stops it from being added a
                                                    // second time.
                                                    this.Route.Add(wpt);
                                                    ImportErrorMsgs.Add("Err: Airway " + prevAirway + " for direct from " + prevWpt.Identifier + " to " + wpt.Identifier);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                classLogger.Error("Err: DataMgr.GetAirway:" + ex.ToString());
                                            }
                                        }
                                        prevAirway = null;
                                    }

                                    // Add wpt seamlessly to route
                                    if (
                                     Route.Count() == 0 || (Route.Count() > 0 &&
                                       (wpt.Identifier ?? "") != (Route.Last().Identifier ?? ""))
                                       )
                                    {
                                        // A waypoint is appended only when its identifier differs
                                        // from the last route entry's, with null counted as "", so
                                        // repeated consecutive names collapse into one point.
                                        Route.Add(wpt);
                                    }
                                }
                            }
                        }
                    }
                }
                var test = this.Route.Count();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception escaping the parse is logged and queued in ImportErrorMsgs, and
                // false is returned with the plan left as far as it got.
                classLogger.Error("Err: DataMgr.GetAirway:" + ex.ToString());
                ImportErrorMsgs.Add("Err: ImportNavigraphFltPlan:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Unlike the Navigraph import there is no empty check; null text throws in Replace inside
        /// the try and so returns false through the catch. Airport codes are taken as they are,
        /// with no "K" prefix and no runway or approach setup, and SID and STAR names are only
        /// removed from the entries, never made active.
        /// </summary>
        public bool ImportFPDBFltPlan(string Text)
        {
            this.Clear();
            try
            {
                Text = Text.Replace(string.Format("{0}",
                        "\r"),
                        "");
                StringReader sr = new StringReader(Text);
                string str = sr.ReadToEnd();
                List<string> wptNames = str.Split(new string[] { "\n" },
                StringSplitOptions.RemoveEmptyEntries).ToList();
                // ReadToEnd has consumed the reader, so ReadLine returns null and the block below
                // always runs.
                str = sr.ReadLine();
                if (str == null || string.IsNullOrEmpty(str.Trim()))
                {
                    _DepartureAirportICAO = wptNames[0].Trim().ToUpper();
                    DepartureAirport = DataMgr.GetAirport(_DepartureAirportICAO);

                    _DestinationAirportICAO = wptNames.Last().Trim().ToUpper();
                    DestinationAirport = DataMgr.GetAirport(_DestinationAirportICAO);

                    
                    // Remove runways from names
                    if (wptNames[1].Contains("/"))
                        wptNames[1] = wptNames[1].Substring(0, wptNames[1].IndexOf("/"));
                    // The entry at index 1 has already been cut at its slash, and it is removed
                    // when it names a SID at the departure, so the loop starting at 1 begins with
                    // the next entry.
                    if (DepartureAirport.SIDExists(wptNames[1].Trim().ToUpper()) )
                        wptNames.RemoveAt(1);

                    if (wptNames[wptNames.Count - 2].Contains("/"))
                        wptNames[wptNames.Count - 2] = wptNames[wptNames.Count - 2].Substring(0, wptNames[wptNames.Count - 2].IndexOf("/"));
                    // The entry before the destination is cut at its slash and removed only when
                    // it names a STAR and no nav fix of that name is found near the destination,
                    // so a name that is both stays as a waypoint.
                    if (DestinationAirport.STARExists(wptNames[wptNames.Count - 2].Trim().ToUpper()))
                        if (DataMgr.GetNearestNavFix(wptNames[wptNames.Count - 2].Trim().ToUpper(), DestinationAirport.Position) == null)
                            wptNames.RemoveAt(wptNames.Count - 2);

                    // Build route
                    Wpt wpt;
                    string prevAirway = null;
                    // Index 0 is the departure and the last index the destination, so only the
                    // entries between them are walked.
                    for (int i = 1; i < wptNames.Count - 1; i++)
                    {
                        wpt = null;

                        if (wptNames[i].Length > 1)
                        {
                            var position = Route.Count() > 0 ? this.Route.Last().Position : DepartureAirport.Position;
                            var nearestFix = DataMgr.GetNearestNavFix(wptNames[i].Trim().ToUpper(), position);
                            if (nearestFix != null)
                            {
                                if ((position.DistanceTo(nearestFix.Position) < 1000) || wptNames[i - 1].Length == 1
                                    || ((position.DistanceTo(nearestFix.Position) < 2000) && !String.IsNullOrEmpty(prevAirway))
                                    || ((position.DistanceTo(nearestFix.Position) < 3000) && prevAirway != null && Route.Count() > 1
                                        && Geo.GetTurnToCourseDegrees(Geo.GetTrueCourseDegrees(this.Route.Wpts[this.Route.Count() - 2].Position, this.Route.Last().Position),
                                                                      Geo.GetTrueCourseDegrees(this.Route.Last().Position, nearestFix.Position)) < 90)
                                    || new String[] { "J120", "G93", "A614", "A615" }.Contains(prevAirway))
                                    wpt = new Wpt(nearestFix);
                                else if (DataMgr.GetAirway(wptNames[i].Trim().ToUpper()) != null)
                                    prevAirway = wptNames[i].Trim().ToUpper();
                            }
                            else
                            {
                                // Coordinate entries of seven or more characters starting with a
                                // digit go through the FPDB lat/lon parser.
                                if (wptNames[i].Length >= 7 && Microsoft.VisualBasic.Information.IsNumeric(wptNames[i].Substring(0, 1)))
                                    wpt = this.GetNATWptFromFPDBLatLon(wptNames[i].Trim().ToUpper());
                                else if (wptNames[i].Trim().ToUpper() != "DCT" && wptNames[i].Trim().ToUpper() != "DIRECT"
                                        && !(wptNames[i].Length == 5 && Information.IsNumeric(wptNames[i].Replace(":", "").Replace(".", "")
                                            .Replace("°", "").Replace("’", "").Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", ""))))
                                    prevAirway = wptNames[i].Trim().ToUpper();
                                else if (wptNames[i].Length == 5)
                                {
                                    if (Information.IsNumeric(wptNames[i].Replace(":", "").Replace(".", "")
                                            .Replace("°", "").Replace("’", "").Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "")))
                                    {
                                        string orgName = wptNames[i];
                                        GeoPoint position1 = CreatePositionFromNATIdentifier(orgName);
                                        if (position1 != null)
                                        {
                                            // Coordinates are truncated by the int cast, not
                                            // rounded as in the Navigraph import, e.g. 50.7 gives
                                            // 50 here and 51 there; the "N" suffix is added when
                                            // no nav fix already has that identifier.
                                            wpt = this.CreateNATWptFromLatLon((int)position1.Latitude,
                                                (int)position1.Longitude);
                                            if (DataMgr.GetNavFix(wpt.Identifier) == null)
                                            {
                                                wpt.Identifier += "N";
                                            }
                                        }
                                    }
                                }
                            }

                            // Build airwayroute
                            if (wpt != null)
                            {

                                // A pending airway is resolved the same way as in the Navigraph
                                // import and cleared after this one leg.
                                if (prevAirway != null)
                                {
                                    if (prevAirway.ToUpper() == "DCT" || prevAirway.ToUpper() == "DIRECT")
                                        wpt.ViaType = P2AEnums.RouteVia.viaDirect;
                                    else if (this.Route.Count() > 0)
                                    {
                                        var prevWpt = this.Route.Last();
                                        try
                                        {
                                            var airway = DataMgr.GetAirway(prevAirway, prevWpt.Identifier, wpt.Identifier);
                                            if (airway != null)
                                            {
                                                this.AddAirway(prevWpt.Fix, wpt.Fix, airway);
                                                wpt.ViaType = P2AEnums.RouteVia.viaAirway;
                                                wpt.viaName = prevAirway;
                                            }
                                            else
                                            {
                                                wpt.ViaType = P2AEnums.RouteVia.viaAirway;
                                                wpt.viaName = prevAirway + "N"; // PseudoNFix
                                                // The waypoint is appended here already, so the
                                                // identifier check below keeps it from being added
                                                // twice.
                                                this.Route.Add(wpt);
                                                ImportErrorMsgs.Add("Err: Airway " + prevAirway + " for direct from " + prevWpt.Identifier + " to " + wpt.Identifier);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            classLogger.Error("Err: DataMgr.GetAirway:" + ex.ToString());
                                        }
                                    }
                                    prevAirway = null;
                                }

                                // Add wpt seamlessly to route
                                if (
                                   Route.Count() == 0 || (Route.Count() > 0
                                  && (wpt.Identifier ?? "") != (Route.Last().Identifier ?? ""))
                                   )
                                    Route.Add(wpt);
                            }
                        }
                    }
                }
                int test = this.Route.Count();
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and queued as in the Navigraph import, and false is returned
                // with the plan partly filled.
                classLogger.Error("Err: DataMgr.GetAirway:" + ex.ToString());
                ImportErrorMsgs.Add("Err: ImportNavigraphFltPlan:" + ex.ToString());
                return false;
            }
        }

        #endregion
    }
}
