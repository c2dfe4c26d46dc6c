/*
 * Reads a Microsoft Flight Simulator .PLN XML flight plan into this FltPlan, replacing what it
 * held before. Header values come first: cruise altitude, title, IFR/VFR type, and the departure
 * and destination airports. The same ATCWaypoint list, in document order, is then used to choose
 * the active SID, STAR and approach from the resolved airports, and is walked once more to build
 * the route. Each waypoint is matched against the navigation database through DataMgr, and when no
 * suitable match exists a fix is built from the position in the file. At the end the user is
 * warned about unresolved waypoints and BuildFullAndDisplayRoutes is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.P2AEnums;
using System.Collections;
using System.Xml;
using System.IO;

namespace P2ADataLinq.Data.FltPlan
{
    /// <summary>
    /// Represents a Flight Plan
    /// </summary>
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        #region "Instance functions"

        /// <summary>
        /// Load a Microsoft Flight Simulator flight plan
        /// </summary>
        /// <param name="filePath">An absolute path to a .PLN flight plan file</param>
        public void ImportFromMSFSFile(string filePath)
        {
            // The active STAR and SID found in the procedure sections below are kept here and also
            // assigned to ActiveSTAR and ActiveSID.
            STAR activestar = null;
            SID activesid = null;
            string departurerunway = null;

            // Clear() runs before the path is checked, so it is called even when the file is
            // rejected by the early return below.
            Clear();

            string MSFS_FLIGHT_PLAN_FILE_EXT = "PLN"; // Microsoft Flight Simulator Flight Plan File Extension
            // The check compares the last three characters, upper-cased, with "PLN", so
            // "route.pln" passes and "route.xml" does not. Because || short-circuits, Substring is
            // evaluated only for a path that exists.
            if (!File.Exists(filePath) || (filePath.Substring(filePath.Length - 3).ToUpper() != MSFS_FLIGHT_PLAN_FILE_EXT))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();

            try
            {
                doc.Load(filePath);
            }
            catch (Exception ex)
            {
                // The exception is logged and shown, and execution goes on. The document is then
                // left without content, so every tag lookup below finds nothing and the header
                // fields take their not-found values.
                classLogger.Error("File import failed: " + ex.ToString());
                _ = Microsoft.VisualBasic.Interaction.MsgBox("File import failed: " + ex.Message, Microsoft.VisualBasic.MsgBoxStyle.MsgBoxSetForeground);
            }

            XmlNodeList routeatcitems;
            string airway = "";
            // Every later section reads this single list of ATCWaypoint elements in document
            // order. The SID, STAR, approach and route steps all depend on that order, for example
            // first versus last element and the count used in index arithmetic.
            XmlNodeList wptattris = doc.GetElementsByTagName("ATCWaypoint");            // Get waypoint attribute list 

            try
            {
                // Indexing an empty node list with [0] gives null, and ?. turns that into a null
                // string, so a missing CruisingAlt tag sets the altitude to 0 instead of throwing.
                string? s = doc.GetElementsByTagName("CruisingAlt")[0]?.InnerText;                      //Expected Cruising Altitude
                if (s != null)
                {
                    // The text is parsed as a double with the invariant culture, so "." is always
                    // the decimal separator. The cast then truncates it: "35000.7" becomes 35000.
                    cruiseAltitude = (int)double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    cruiseAltitude = 0;
                }
            }
            catch (Exception ex)
            {
                classLogger.Error("unable to read cruising altitude: " + ex.ToString());
            }

            try
            {
                _ = doc.GetElementsByTagName("RouteType")[0]?.InnerText;
            }
            catch (Exception ex)
            {
                classLogger.Error("unable to read Route Type: " + ex.ToString());
            }

            try
            {
                Name = doc.GetElementsByTagName("Title")[0]?.InnerText;                      //Flight Name
            }
            catch (Exception ex)
            {
                classLogger.Error("unable to read Title: " + ex.ToString());
            }

            try
            {
                // Only the exact text "IFR" gives an IFR plan. A missing tag, or any other value
                // including "ifr", gives VFR.
                if (doc.GetElementsByTagName("FPType")[0]?.InnerText == "IFR")              //Flight Type (VFR | IFR)
                {
                    Type = FltPlanType.IFR;
                }
                else
                {
                    Type = FltPlanType.VFR;
                }
            }
            catch (Exception ex)
            {
                classLogger.Error("unable to read FPType: " + ex.ToString());
            }

            try
            {
                routeatcitems = doc.GetElementsByTagName("RouteATCAirway");
                if (routeatcitems.Count > 0)
                {
                    // The first RouteATCAirway text is kept and used later as the SID transition
                    // suffix in the fallback departure path.
                    airway = routeatcitems[0]?.InnerText;
                }

                string departuretext = doc.GetElementsByTagName("DepartureID")[0]?.InnerText;      // Departure Airport text

                if (!string.IsNullOrEmpty(departuretext))
                {
                    // A three-character airport ident is given a "K" prefix before lookup, so
                    // "SEA" is looked up as "KSEA". Idents of any other length are used as they
                    // are.
                    if (departuretext.Length == 3)
                    {
                        departuretext = "K" + departuretext;
                    }
                    // Departure and destination are resolved in the same try block, so an
                    // exception from the departure lookup also skips the destination lookup.
                    DepartureAirport = DataMgr.GetAirport(departuretext);
                }

                string destinationtext = doc.GetElementsByTagName("DestinationID")[0]?.InnerText;  // Destination Airport text

                if (!string.IsNullOrEmpty(destinationtext))
                {
                    if (destinationtext.Length == 3)
                    {
                        destinationtext = "K" + destinationtext;
                    }
                    DestinationAirport = DataMgr.GetAirport(destinationtext);
                }
            }
            catch (Exception ex)
            {
                classLogger.Error("unable to read departure or destination airports: " + ex.ToString());
            }

            // ************************** STANDARD INSTRUMENT DEPARTURE ***********************

            var sid_depwpts = wptattris.Cast<XmlNode>()
                                                 .Where(waypointfefinition => waypointfefinition["ADRWaypoint.DepartureSID"] is not null)
                                                 .ToList();                                     // Extract departure waypoints

            // This is the SID path used when waypoints carry ADRWaypoint.DepartureSID elements.
            // The runway and transition come from the first such waypoint, and the SID name from
            // the id attribute of the last one.
            if (sid_depwpts.Count > 0)
            {
                departurerunway = sid_depwpts.First()["ADRWaypoint.DepartureRunwayNumberFP"]?.InnerText;   //Departure Runway
                string? sidname = sid_depwpts.Last().Attributes["id"]?.Value;                            //SID name
                // The transition number is left-padded to two digits after a "T", so "3" becomes
                // "T03". If the element is missing, ?. yields null and the result is just "T".
                string sidtransno = "T" + sid_depwpts.First()["ADRWaypoint.DepartureSIDTransitionNumberFP"]?.InnerText.PadLeft(2, '0');
                if (sid_depwpts.First()["ADRWaypoint.DepartureSIDTransitionLetterFP"] is not null)
                {
                    string? suffix = sid_depwpts.First()["ADRWaypoint.DepartureSIDTransitionLetterFP"]?.InnerText;
                    // Only the first character of the transition letter is appended, so "T03" with
                    // letter "B" becomes "T03B".
                    sidtransno = sidtransno + suffix.First().ToString();
                }
                // When DepartureAirport was not resolved above, no SID is looked up and the
                // active SID is left null.
                activesid = DepartureAirport?.GetSID(sidname, departurerunway, sidtransno);
                ActiveSID = activesid;
            }
            else                                                                                // No SWIM format SID transition
            {
                // This is the fallback when no DepartureSID elements exist. Waypoints that carry
                // an ADRWaypoint.Departure element are selected instead.
                sid_depwpts = wptattris.Cast<XmlNode>()
                                                     .Where(waypointfefinition => waypointfefinition["ADRWaypoint.Departure"] is not null)
                                                     .ToList();                                 // Extract departure waypoints

                if (sid_depwpts.Count > 0)
                {
                    // In this format the departure runway is read from the first departure
                    // waypoint's InRouteAirway text, not from a runway element.
                    departurerunway = sid_depwpts[0]["InRouteAirway"]?.InnerText; //Departure Runway
                    // Waypoints whose ATCWaypoint.ATCWaypointType/Text is "destination" are
                    // dropped, so Last() on the next line gives the final true departure waypoint.
                    int howmanydep = sid_depwpts.RemoveAll(item => item["ATCWaypoint.ATCWaypointType"]?["Text"]?.InnerText == "destination");            // Exclude other destination waypoints            
                    // This indexer chain has no null check after ["ICAO"], and the section is not
                    // inside a try block. A departure waypoint without an ICAO element therefore
                    // throws out of the whole import.
                    string? sidname = sid_depwpts.Last()["ICAO"]["ICAOIdent"]?.InnerText;      //SID name
                    // Here the transition passed to GetSID is "T" plus the RouteATCAirway text
                    // read in the header, for example "T" + "ABC" gives "TABC". An absent airway
                    // gives just "T".
                    string suffix = "T" + airway;
                    activesid = DepartureAirport?.GetSID(sidname, departurerunway, suffix);
                    ActiveSID = activesid;
                }
            }

            // *************************STANDARD INSTRUMENT ARRIVALS***********************

            var sid_wpts = wptattris.Cast<XmlNode>()
                                          .Where(waypointfefinition => waypointfefinition["ADRWaypoint.ApproachSTAR"] is not null)
                                          .ToList();                                        // Extract STAR and Transitions

            string destrunway;
            string startransuffix;
            string starname;
            // The STAR path used when ADRWaypoint.ApproachSTAR elements exist. The runway,
            // transition and STAR name all come from the first such waypoint.
            if (sid_wpts.Count > 0)
            {
                string? suffix = sid_wpts.First()["ADRWaypoint.ApproachRunwayNumberFP"]?.InnerText; //Get STAR runway 
                destrunway = suffix;
                // The STAR transition suffix is built from the DepartureSIDTransition number and
                // letter elements, with the same padding as the SID: "2" with letter "A" gives
                // "T02A".
                startransuffix = "T" + sid_wpts.First()["ADRWaypoint.DepartureSIDTransitionNumberFP"]?.InnerText.PadLeft(2, '0');
                if (sid_wpts.First()["ADRWaypoint.DepartureSIDTransitionLetterFP"] is not null)
                {
                    suffix = sid_wpts.First()["ADRWaypoint.DepartureSIDTransitionLetterFP"]?.InnerText;
                    startransuffix = startransuffix + suffix.First().ToString();
                }

                starname = sid_wpts.First().Attributes["id"]?.Value;                            //STAR name
                // When DestinationAirport was not resolved, no STAR is looked up and the active
                // STAR is left null. The same applies to the approach lookup.
                activestar = DestinationAirport?.GetSTAR(starname, destrunway, startransuffix);
                ActiveSTAR = activestar;
            }
            else                                                                                // No SWIM format STAR transition
            {
                // This is the fallback when no ApproachSTAR elements exist. Waypoints that carry
                // an ADRWaypoint.Approach element are selected instead.
                sid_wpts = wptattris.Cast<XmlNode>()
                                               .Where(waypointfefinition => waypointfefinition["ADRWaypoint.Approach"] is not null)
                                               .ToList();                                        // Extract STAR and Transitions

                if (sid_wpts.Count > 0)
                {
                    // In this format the arrival runway is taken from the InRouteAirway text of
                    // the last approach waypoint.
                    destrunway = sid_wpts.Last()["InRouteAirway"]?.InnerText;                                      //Get STAR runway 
                    IEnumerable<XmlNode> enroute = sid_wpts.Where(XML => XML["ATCWaypoint.ATCWaypointType"]?["Text"]?.InnerText == "enroute"); // Locate enroute waypoints
                    // The STAR identifier is counted back from the end of the full waypoint list,
                    // past the enroute-typed approach waypoints. With 10 waypoints and 2 enroute
                    // ones the index is 10 - 3 = 7. That ident is passed as the STAR name with an
                    // empty transition.
                    startransuffix = wptattris[wptattris.Count - (enroute.Count() + 1)]["ICAO"]["ICAOIdent"].InnerText;                               // transition identifier
                    activestar = DestinationAirport?.GetSTAR(startransuffix, destrunway, "");
                    ActiveSTAR = activestar;
                }
            }

            // *********** Get Destination Airport Approach ***********

            var appr_wpts = wptattris.Cast<XmlNode>()
                                          .Where(waypointfefinition => waypointfefinition["ApproachList"] is not null)
                                          .ToList();                                        // Extract approach waypoints

            if (appr_wpts.Count > 0)
            {
                // The approach name comes from the ApproachList text and the transition from the
                // id attribute of the first waypoint that has an ApproachList.
                string approach = appr_wpts.First()["ApproachList"]?.InnerText;
                string apprtrans = appr_wpts.First().Attributes["id"]?.Value;
                // An id equal to the destination ICAO means no transition, so an empty string is
                // passed to GetApproach.
                if (apprtrans == DestinationAirportICAO)
                {
                    apprtrans = "";
                }
                // Unlike the SID and STAR suffixes, the number here is not padded, so "3" gives
                // "T3", and letter "C" makes it "T3C".
                string approachsuffix = "T" + appr_wpts.First()["ADRWaypoint.DepartureSIDTransitionNumberFP"]?.InnerText;
                if (appr_wpts.First()["ADRWaypoint.DepartureSIDTransitionLetterFP"] is not null)
                {
                    string apprletter = appr_wpts.First()["ADRWaypoint.DepartureSIDTransitionLetterFP"]?.InnerText;
                    approachsuffix = approachsuffix + apprletter.First().ToString();
                }
                ActiveApproach = DestinationAirport?.GetApproach(approach, approachsuffix, apprtrans);
            }

            // ***************************** DIRECT/MANUAL ROUTE **************************

            List<XmlNode> routewpts = wptattris.Cast<XmlNode>()
                                          .ToList();                                            // All waypoints; the airports at either end are skipped below

            // One try block covers the whole loop. An exception on any waypoint is logged by the
            // catch below and ends the loop, leaving the waypoints already added in Route.
            try
            {
                for (int i = 0, loopTo = routewpts.Count - 1; i <= loopTo; i++)
                {
                    var wptItem = routewpts[i];
                    string nb = "";                                                             //Country Code
                    string wpticao = "";                                                        //Waypoint ident
                    // The ident starts from ICAO/ICAOIdent and the region from ICAO/ICAORegion.
                    // Either stays empty when its element is absent.
                    if (wptItem["ICAO"] is not null)
                    {
                        if (wptItem["ICAO"].SelectSingleNode("ICAORegion") is { } node)
                        {                                                                           //Country Code
                            nb = node.InnerText;
                        }

                        if (wptItem["ICAO"].SelectSingleNode("ICAOIdent") is { } node1)
                        {                                                                           //Waypoint ident
                            wpticao = node1.InnerText;
                        }
                    }

                    if (wptItem.Attributes["id"] is not null)
                    {
                        // A non-empty id attribute overrides ICAOIdent as the waypoint ident.
                        if (!string.IsNullOrEmpty(wptItem.Attributes["id"].Value))
                        {
                            wpticao = wptItem.Attributes["id"].Value;
                        }
                    }

                    Wpt w = null;                                                               // Waypoint instance

                    // Indexing ["ATCWaypointType"] has no null check, so a waypoint without that
                    // element throws, and the catch ends the loop. Types not listed fall to
                    // default, leaving w null, and the waypoint is skipped.
                    switch (wptItem["ATCWaypointType"].InnerText)
                    {
                        case "Airport":
                            {
                                // The first and last waypoints, which are the departure and
                                // destination airports, are skipped. With 5 waypoints only indices
                                // 1 to 3 are added. An airport is added straight to Route, so the
                                // airway handling after the switch never applies to it.
                                if (i > 0 && i < wptattris.Count - 1)
                                {
                                    DataModel.Airport ap = DataMgr.GetAirport(wpticao);
                                    if (ap is not null)
                                    {
                                        Route.Add(new Wpt(ap));
                                    }
                                }
                                break;
                            }
                        case "NDB":
                            {
                                // WorldPosition is split on commas into latitude, longitude and a
                                // third field. Only the NDB-not-found branch reads the third
                                // field, as magnetic variation.
                                string[] ndblatlon = wptItem["WorldPosition"]?.InnerText.Split(',');
                                if (ndblatlon is not null)
                                {
                                    double ndblat = Geo.DegLatToDecimal(ndblatlon[0]);
                                    double ndblon = Geo.DegLonToDecimal(ndblatlon[1]);
                                    var ndbpos = new GeoPoint(ndblat, ndblon);
                                    var ndb = DataMgr.GetNearestNDB(wpticao, ndbpos);
                                    double varNDB;
                                    if (ndb is not null)
                                    {
                                        // A database NDB with the same ident is replaced when it
                                        // lies more than 10.0 from the file position, in
                                        // DistanceTo units, or when its country code differs from
                                        // the file's region. The replacement keeps its frequency
                                        // and MagVar but takes the file's position and region.
                                        if (ndbpos.DistanceTo(ndb.Position) > 10.0D
                                            || ndb.CountryCode != nb)           // Country or distance criteria failed
                                        {
                                            ndb = new DataModel.NDB
                                            {
                                                Identifier = wpticao,
                                                Name = wpticao,
                                                Frequency = ndb.Frequency,
                                                Position = ndbpos,
                                                CountryCode = nb,
                                                MagVar = ndb.MagVar
                                            };
                                        }
                                    }
                                    if (ndb is null)
                                    {
                                        // With no database NDB at all, the frequency is 0 and the
                                        // magnetic variation is parsed from the third
                                        // WorldPosition field. Conversion.Val returns 0 when that
                                        // field has no leading number.
                                        varNDB = Microsoft.VisualBasic.Conversion.Val(ndblatlon[2]);  // Load Magnetic Variance
                                        ndb = new DataModel.NDB
                                        {
                                            Identifier = wpticao,
                                            Name = wpticao,
                                            Frequency = 0D,
                                            Position = ndbpos,
                                            CountryCode = nb,
                                            MagVar = (float)varNDB
                                        };
                                    }
                                    w = new Wpt(ndb);
                                }
                                else                                            // Does the record exist without position data
                                {
                                    // A waypoint without WorldPosition can only come from an exact
                                    // ident and region lookup. If that also fails, w stays null.
                                    var ndb = DataMgr.GetNDB(wpticao, nb);
                                    if (ndb is not null)
                                    {
                                        w = new Wpt(ndb);
                                    }
                                }

                                XmlNode inroutendb;
                                inroutendb = wptItem["InRouteAirway"];

                                // When there was no position and no database match, w is still
                                // null at this point, and the waypoint is skipped.
                                if (w is not null && inroutendb is not null)
                                {
                                    // This marks the NDB as reached by airway whenever an
                                    // InRouteAirway element exists, even if that airway is not
                                    // later found in the database.
                                    w.ViaType = RouteVia.viaAirway;
                                }

                                break;
                            }
                        case "VOR":
                            {
                                string[] vorlatlon = wptItem["WorldPosition"]?.InnerText.Split(',');  // VOR lat lon
                                if (vorlatlon is not null)
                                {
                                    double vorlat = Geo.DegLatToDecimal(vorlatlon[0]);  // Convert lat to decimal
                                    double vorlon = Geo.DegLonToDecimal(vorlatlon[1]);  // Convert lon to decimal
                                    var vorpos = new GeoPoint(vorlat, vorlon);  // Build GeoPoint
                                    DataModel.VOR vor = DataMgr.GetNearestVOR(wpticao, vorpos);
                                    double varVOR;
                                    // This is the same distance and country test as for NDBs. The
                                    // replacement VOR also keeps the database VOR's Type.
                                    if (vor is not null && (vorpos.DistanceTo(vor.Position) > 10.0D
                                        || vor.CountryCode != nb))                                       // Check if distance/countrycode of nearest VOR match data
                                    {
                                        vor = new DataModel.VOR
                                        {
                                            Identifier = wpticao,
                                            Name = wpticao,
                                            Frequency = vor.Frequency,
                                            Type = vor.Type,
                                            Position = vorpos,
                                            CountryCode = nb,
                                            MagVar = vor.MagVar
                                        };
                                    }
                                    else if (vor is null)
                                    {
                                        // An unmatched VOR is built with frequency 0, type VOR_Low
                                        // and magnetic variation from the third WorldPosition
                                        // field.
                                        varVOR = Microsoft.VisualBasic.Conversion.Val(vorlatlon[2]);  // Extract Magnetic Variance
                                        vor = new DataModel.VOR
                                        {
                                            Identifier = wpticao,
                                            Name = wpticao,
                                            Frequency = 0D,
                                            Type = VORType.VOR_Low,
                                            Position = vorpos,
                                            CountryCode = nb,
                                            MagVar = (float)varVOR
                                        };
                                    }
                                    w = new Wpt(vor);
                                }
                                else
                                {
                                    // Without a position, the VOR must be found by ident and
                                    // region, or w stays null and the waypoint is skipped.
                                    var vor = DataMgr.GetVOR(wpticao, nb);
                                    if (vor is not null)
                                    {
                                        w = new Wpt(vor);
                                    }
                                }

                                XmlNode airwaynode_wpt;
                                airwaynode_wpt = wptItem["InRouteAirway"];

                                if (w is not null && airwaynode_wpt is not null)
                                {
                                    w.ViaType = RouteVia.viaAirway;
                                }

                                break;
                            }
                        case "User":
                        case "UserDefined":
                            {
                                string[] wpti = wptItem["WorldPosition"]?.InnerText.Split(',');
                                // A user waypoint is never looked up. It becomes a UserDefined
                                // NavFix at the file position with no magnetic variation set, and
                                // it is dropped when WorldPosition is missing.
                                if (wpti is not null)
                                {
                                    double wptilat = Geo.DegLatToDecimal(wpti[0]);
                                    double wptilon = Geo.DegLonToDecimal(wpti[1]);
                                    //Adding new direct waypoint
                                    var wptipos = new GeoPoint(wptilat, wptilon);
                                    w = new Wpt(new DataModel.NavFix
                                    {
                                        Identifier = wpticao,
                                        CountryCode = nb,
                                        Position = wptipos,
                                        Type = NavFixType.UserDefined
                                    });
                                }

                                break;
                            }
                        case "Intersection":
                        case "enroute":
                        case "departure":
                        case "arrival":
                            {
                                string[] wptuty = wptItem["WorldPosition"]?.InnerText.Split(',');
                                if (wptuty is not null)
                                {
                                    double wptulat = Geo.DegLatToDecimal(wptuty[0]);
                                    double wptulon = Geo.DegLonToDecimal(wptuty[1]);
                                    var wptupos = new GeoPoint(wptulat, wptulon);
                                    // A 7-character ident is replaced by a name generated from the
                                    // integer parts of the coordinates. The casts truncate toward
                                    // zero, so 47.6 and -122.3 pass 47 and -122 to
                                    // wptdefaultType_LatLon.
                                    if (wpticao.Length == 7)
                                    {
                                        wpticao = wptdefaultType_LatLon((int)wptulat, (int)wptulon);
                                    }
                                    else if (wpticao.Length == 5)
                                    {
                                        // A 5-character ident is renamed the same way only when it
                                        // is numeric once the letters N, S, E and W are removed.
                                        if (Microsoft.VisualBasic.Information.IsNumeric(wpticao.Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "")))
                                        {
                                            wpticao = wptdefaultType_LatLon((int)wptulat, (int)wptulon);
                                        }
                                    }
                                    DataModel.NavFix wptu = DataMgr.GetNearestNavFix(wpticao, wptupos);
                                    float varWPTU;
                                    // Unlike VORs and NDBs, there is no distance test here. A fix
                                    // is rebuilt only when none is found or when its country code
                                    // differs from the region.
                                    if (wptu is null || wptu.CountryCode != nb)
                                    {
                                        varWPTU = (float)Microsoft.VisualBasic.Conversion.Val(wptuty[2]);  // Extract Magnetic Variance
                                        wptu = new DataModel.NavFix
                                        {
                                            Identifier = wpticao + "<",
                                            Position = wptupos,
                                            CountryCode = nb,
                                            MagVar = varWPTU
                                        };
                                        string? aa = wptItem["ATCWaypointType"].InnerText;
                                        // The fix type follows the ATCWaypointType. An
                                        // "Intersection" waypoint matches no case here, so its
                                        // Type keeps whatever default NavFix gives it.
                                        switch (aa)
                                        {
                                            case "enroute":
                                                {
                                                    wptu.Type = NavFixType.Named;
                                                    break;
                                                }
                                            case "departure":
                                                {
                                                    wptu.Type = NavFixType.Waypoint;
                                                    break;
                                                }
                                            case "arrival":
                                                {
                                                    wptu.Type = NavFixType.Terminal_Waypoint;
                                                    break;
                                                }
                                        }
                                    }

                                    w = new Wpt(wptu);
                                }
                                else
                                {
                                    // With no position, the fix must be found in the database by
                                    // ident and region, or w stays null.
                                    var wptu = DataMgr.GetNavFix(wpticao, nb);
                                    if (wptu is not null)
                                    {
                                        w = new Wpt(wptu);
                                    }
                                }
                                break;
                            }

                        default:
                            {
                                break;
                            }
                    }

                    if (w is not null)
                    {
                        XmlNode inroute = wptItem["InRouteAirway"];
                        if (inroute is not null)
                        {
                            string aw = inroute.InnerText;
                            // viaName first takes the raw InRouteAirway text. When that text is
                            // non-empty and DataMgr finds the airway for this fix's identifier,
                            // viaName is replaced with the database identifier and ViaType is set
                            // to viaAirway.
                            w.viaName = aw;
                            if (!string.IsNullOrEmpty(aw))
                            {
                                var airway_instance = DataMgr.GetAirway(inroute.InnerText, w.Fix.Identifier);
                                if (airway_instance is not null)
                                {
                                    w.viaName = airway_instance.Identifier;
                                    w.ViaType = RouteVia.viaAirway;
                                }
                            }
                        }
                    }


                    if (w is not null)
                    {
                        Route.Add(w);
                    }
                }
            }
            catch (Exception ex)
            {
                classLogger.Error("File import failed: " + ex.ToString());
            }

            // ****************** Check for unresolved Waypoints *****************
            if (Route.Wpts.FindAll(o => o.Name == "UNKNOWN").Count() > 0)
            {
                _ = Microsoft.VisualBasic.Interaction.MsgBox("Warning - One or more waypoints cannot be resolved! It will show up as 'UNKNOWN' on the route display.", Microsoft.VisualBasic.MsgBoxStyle.OkOnly, "WARNING");
            }

            // Called after all waypoints have been added to Route, so it works from the finished
            // imported route.
            BuildFullAndDisplayRoutes(false);
        }

        #endregion
    }
}
