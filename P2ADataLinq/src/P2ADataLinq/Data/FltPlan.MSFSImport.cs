/*
 * Fills this flight plan from an XML .PLN file in MSFS format. It first reads the plan's header
 * fields: cruise altitude, name, IFR/VFR type, and departure and destination airports. Next it
 * works out the SID, STAR and approach from the type attributes on the ATCWaypoint elements and
 * matches each one against the departure or destination airport. Then it turns each non-airport
 * waypoint into a Wpt, looking up navdata through DataMgr, and adds it to route. It warns the user
 * when runway fixes remain in the route, and it finishes with BuildFullAndDisplayRoutes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using NLog;
using Microsoft.VisualBasic;

using P2ADataLinq;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    // The FltPlan class represents a flight plan: departure, arrival, route, etc.
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        // Import the flight plan from a .PLN file (XML)
        public void ImportFromMSFSFile(string filePath)
        {
            // The plan is cleared before the path is checked, so a missing file or a wrong
            // extension leaves an empty plan rather than the previous one.
            Clear();
            // Only the last three characters are compared, without regard to case, so "trip.pln"
            // passes and so does "trip.xpln".
            if (File.Exists(filePath) == false || filePath.Substring(filePath.Length - 3).ToUpper() != "PLN")
                return;

            // Create a new XmlDocument
            XmlDocument doc = new XmlDocument();

            // Execution goes on after a failed load. The empty document then yields empty node
            // lists, so each later lookup either lands in its own catch or finds nothing.
            try
            {
                doc.Load(filePath);  // Load the document
            }
            catch (Exception ex)
            {
                // The log gets the full exception with its stack trace, while the message box
                // shows only the message text.
                classLogger.Error("Failed to import flight plan: " + ex.ToString());
                // In case the file is in use
                Microsoft.VisualBasic.Interaction.MsgBox("Failed to import flight plan: " + ex.Message, MsgBoxStyle.MsgBoxSetForeground);
            }

            string sSidAirport = null, sStarAirport = null;
            XmlNodeList aptIcaoNodeList = null;
            // Holds the first ICAOIdent in the document. The SID fallback below uses it to build
            // its "RW" transition string.
            string sAirport = "";

            XmlNodeList WptNodeList = doc.GetElementsByTagName("ATCWaypoint");
                                                             
            // Get the route's cruising altitude
            string sFL = null;
            try
            {
                // Indexing an empty XmlNodeList gives null, so a missing CruisingAltitude element
                // throws on InnerText and goes to the catch, leaving cruiseAltitude unchanged.
                sFL = doc.GetElementsByTagName("CruisingAltitude")[0].InnerText;
                if (sFL != null)
                {
                    // The value is parsed with the invariant culture and then truncated toward
                    // zero, so "35000.9" becomes 35000.
                    cruiseAltitude = (int)double.Parse(sFL, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                    cruiseAltitude = 0;
            }
            catch (Exception ex)
            {
                classLogger.Error("Failed to retrieve flight palne's cruising altitude: " + ex.ToString());
            }

            // Get Flight Plan IFR or VFR
            try
            {
                string sFlightRule = doc.GetElementsByTagName("FlightRule")[0].InnerText;

            }
            catch (Exception ex)
            {
                classLogger.Error("Failed to get flight plan IFR/VFR: " + ex.ToString());
            }

            // Get flight plan name
            try
            {
                Name = doc.GetElementsByTagName("Title")[0].InnerText; ;
            }
            catch (Exception ex)
            {
                classLogger.Error("Failed to get flight plan name: " + ex.ToString()); ;
            }

            // Get flight plan type IFR or VFR
            try
            {
                // Only the exact text "IFR" gives an IFR plan. Anything else, including "ifr",
                // gives VFR.
                if (doc.GetElementsByTagName("FlightRule")[0].InnerText == "IFR")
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
                classLogger.Error("Failed to get flight plan type: " + ex.ToString());
            }

            // Get Airports ICAO
            try
            {
                aptIcaoNodeList = doc.GetElementsByTagName("ICAOIdent");
                if (aptIcaoNodeList.Count > 0)
                {
                    sAirport = aptIcaoNodeList[0].InnerText;
                }

                // All of the airport reads share one try, so a missing DepartureID element also
                // skips the destination lookup.
                string depAirp = (doc.GetElementsByTagName("DepartureID")[0].InnerText);
                if (!string.IsNullOrEmpty(depAirp))
                {
                    // A three-character identifier gets a "K" prefix before the lookup, so "JFK"
                    // is looked up as "KJFK".
                    if (depAirp.Length == 3) { depAirp = "K" + depAirp; }
                    DepartureAirport = DataMgr.GetAirport(depAirp);
                }

                string DestAirp = doc.GetElementsByTagName("DestinationID")[0].InnerText;

                if (!string.IsNullOrEmpty(DestAirp))
                {
                    if (DestAirp.Length == 3) { DestAirp = "K" + DestAirp; }
                    DestinationAirport = DataMgr.GetAirport(DestAirp);
                }
            }
            catch (Exception ex)
            {
                classLogger.Error("Failed to get flight plan departure/destination airports: " + ex.ToString());
            }

            // Check if a SID was defined by the flight plan
            List<NavFix> navFixes = new List<NavFix>();
            // These lambdas read the "type" attribute, while the route filter and the switch below
            // read a child element named "type". A waypoint without the attribute matches none of
            // these lists.
            List<XmlNode> SidList = WptNodeList.Cast<XmlNode>().Where(x => x.Attributes["type"]?.Value == "dep_vor" || x.Attributes["type"]?.Value == "dep_ndb").ToList();
            if (SidList.Count > 0)
            {
                // The SID airport and runway come from the first SID waypoint, but the procedure
                // id comes from the last one.
                sSidAirport = SidList.First()["ICAOIdentifier"].InnerText;
                var ProcIdentifier = SidList.Last().Attributes["id"].Value;
                // The runway number is padded to two digits, and the first character of the runway
                // position is appended after it, so number "4" with position "LEFT" gives "RW04L".
                var Transition = "RW" + SidList.First()["ATCRunwayNumber"].InnerText.PadLeft(2, '0');
                if (SidList.First()["ATCRunwayPosition"] != null)
                {
                    string Pos = SidList.First()["ATCRunwayPosition"].InnerText;
                    Transition += (Pos[0]);
                }
                // ActiveSID ends up null when no departure airport was resolved.
                ActiveSID = DepartureAirport?.GetSID(sSidAirport, Transition, ProcIdentifier);
            }
            else
            {
                // Fallback when no dep_vor or dep_ndb waypoints exist. User and intersection
                // waypoints are used instead, with the first one's InFlightData text as the
                // airport argument.
                SidList = WptNodeList.Cast<XmlNode>().Where(x => x.Attributes["type"]?.Value == "user" || x.Attributes["type"]?.Value == "intersection").ToList();
                if (SidList.Count > 0)
                {
                    sSidAirport = SidList.First()["InFlightData"].InnerText;
                    // Waypoints whose id starts with "1" are dropped before the last remaining one
                    // supplies the ICAOIdent passed as the procedure.
                    SidList.RemoveAll(item => item.Attributes["id"].Value.StartsWith("1"));   // Remove SID aws/vors/intersections that start with "1"
                    string ICAO = SidList.Last()["ICAO"]["ICAOIdent"].InnerText;
                    var VorIcao = "RW" + sAirport;
                    ActiveSID = DepartureAirport?.GetSID(sSidAirport, VorIcao, ICAO);
                }
            }

            // Check if a STAR was defined by the flight plan
            List<XmlNode> StarList = WptNodeList.Cast<XmlNode>().Where(x => x.Attributes["type"]?.Value == "arr_vor" || x.Attributes["type"]?.Value == "arr_ndb").ToList();
            if (StarList.Count > 0)
            {
                sStarAirport = StarList.First()["ICAOIdentifier"].InnerText;
                // Unlike the SID, the STAR takes its procedure id from the first STAR waypoint.
                string ProcIdentifier = StarList.First().Attributes["id"].Value;
                string Transition = "RW" + StarList.First()["ATCRunwayNumber"].InnerText.PadLeft(2, '0');
                if (StarList.First()["ATCRunwayPosition"] != null)
                {
                    string Pos = StarList.First()["ATCRunwayPosition"].InnerText;
                    Transition += (Pos[0]);
                }
                ActiveSTAR = DestinationAirport?.GetSTAR(sStarAirport, Transition, ProcIdentifier);
            }
            else
            {
                StarList = WptNodeList.Cast<XmlNode>().Where(x => x.Attributes["type"]?.Value == "user" || x.Attributes["type"]?.Value == "intersection").ToList();
                if (StarList.Count > 0)
                {
                    // The fallback takes its airport argument from the InFlightData of the last
                    // user or intersection waypoint.
                    sStarAirport = StarList.Last()["InFlightData"].InnerText;
                    // This is a deferred query. Count() below runs it.
                    var toBeRemoved = StarList.Where(item => item.Attributes["id"].Value.StartsWith("D"));

                    // The index counts back from the end of all waypoints by the number of "D"
                    // ids. With 10 waypoints and 2 such ids, element 7 supplies the ICAOIdent.
                    string ICAOId = WptNodeList[WptNodeList.Count - toBeRemoved.Count() - 1]["ICAO"]["ICAOIdent"].InnerText;
                    // The fallback passes an empty transition to GetSTAR.
                    var VorIcao = "";
                    ActiveSTAR = DestinationAirport?.GetSTAR(sStarAirport, VorIcao, ICAOId);
                }
            }



            // Check if an Approach was defined by the flight plan
            List<XmlNode> ApprList = WptNodeList.Cast<XmlNode>().Where(x => x.Attributes["type"]?.Value == "iaf").ToList();
            if (ApprList.Count() > 0)
            {
                string sAprAirp = ApprList.First()["ICAOIdentifier"].InnerText;
                string ApprIdent = ApprList.First().Attributes["id"].Value;
                // When the approach waypoint's id equals the destination ICAO, the approach has no
                // name of its own, so an empty identifier is passed.
                if (ApprIdent == DestinationAirportICAO) ApprIdent = ""; // For approaches without an approach name
                // The runway number is not padded here, so "4" gives "RW4" and not "RW04".
                string ApprMc = "RW" + ApprList.First()["ATCRunwayNumber"].InnerText;
                if (ApprList.First()["ATCRunwayPosition"] != null)
                {
                    string Pos = ApprList.First()["ATCRunwayPosition"].InnerText;
                    ApprMc += (Pos[0]);
                }
                ActiveApproach = DestinationAirport?.GetApproach(sAprAirp, ApprMc, ApprIdent);
            }


            // Waypoints whose type child element is "airport" are left out. The departure and
            // destination are held in their own properties instead.
            List<XmlNode> RouteList = WptNodeList.Cast<XmlNode>().Where(x => x["type"].InnerText != "airport").ToList();
            // Get the waypoints from the flight plan						
            try
            {
                // The whole loop shares one try. An exception on one waypoint ends the import of
                // the remaining ones, while those already added stay in route.
                for (int i = 0; i <= RouteList.Count - 1; i++)
                {
                    XmlNode node = RouteList[i];
                    string ctry = "";
                    string wptI = "";

                    if (node["ICAO"] != null)
                    {
                        XmlNode oXMLicao = node["ICAO"].SelectSingleNode("ICAORegion");
                        if (oXMLicao != null) { ctry = oXMLicao.InnerText; }

                        XmlNode oXMLwpt = node["ICAO"].SelectSingleNode("ICAOIdent");
                        if (oXMLwpt != null) { wptI = oXMLwpt.InnerText; }
                    }

                    // A non-empty id attribute replaces the ICAOIdent as the waypoint identifier.
                    if (node.Attributes["id"] != null)
                    {
                        if (!string.IsNullOrEmpty(node.Attributes["id"].Value))
                        {
                            wptI = node.Attributes["id"].Value;         // MSFS Flight plans have full data in this node except for Int. 
                        }
                    }

                    Wpt wpt = null;
                    string type = node["type"].InnerText;

                    switch (type)
                    {
                        case "VOR":
                            // WorldPosition is split on commas. Fields 0 and 1 are converted to
                            // decimal latitude and longitude, and field 2 is read with
                            // Conversion.Val as the magnetic variation of a VOR the code has to
                            // create itself.
                            string[] Vor_lla = node["WorldPosition"].InnerText.Split(',');
                            double Vor_latitude = Geo.DegLatToDecimal(Vor_lla[0]);
                            double Vor_longitude = Geo.DegLonToDecimal(Vor_lla[1]);
                            GeoPoint Vor_p = new GeoPoint(Vor_latitude, Vor_longitude);
                            VOR vor = DataMgr.GetNearestVOR(wptI, Vor_p);
                            // A found VOR is replaced when it is more than 10 units away from the
                            // plan's position (in whatever units DistanceTo uses) or lies in
                            // another country. The replacement keeps the plan's identifier,
                            // position and country, and takes frequency, type and magnetic
                            // variation from the navdata match.
                            if (vor != null)
                                if (Vor_p.DistanceTo(vor.Position) > 10 || vor.CountryCode != ctry) { vor = new VOR { Identifier = wptI, Name = wptI, Frequency = vor.Frequency, Type = vor.Type, Position = Vor_p, CountryCode = ctry, MagVar = vor.MagVar }; }   // Convert MSFS default plans that use local nametags: EG42 -> EGTB or faulty NFD NavData (KEWR HXG MERIT)

                            if (vor == null) 
                            {
                                double _brg = Conversion.Val(Vor_lla[2]);
                                // With no match at all, a low VOR with frequency 0 is built from
                                // the plan data alone.
                                vor = new VOR { Identifier = wptI, Name = wptI, Frequency = 0, Type = VORType.VOR_Low, Position = Vor_p, CountryCode = ctry, MagVar = (float)_brg };
                            }  //  Workaround for data that may not be included in MSFS Nav Data (e.g. PICA Chile Vors -  might be included in latest OPENAIP dat update https://www.openaip.net/navaids?country=CL&navType=VOR )

                            wpt = new Wpt(vor);
                            XmlNode viaVor = node["InFlightData"];
                            // The waypoint is marked as reached by airway whenever InFlightData
                            // exists. The shared block after the switch sets the airway name.
                            if (viaVor != null)
                            {
                                Airway airway = DataMgr.GetAirway(viaVor.InnerText, wpt.Fix.Identifier);
                                wpt.ViaType = RouteVia.viaAirway;
                            }
                            break;
                        case "NDB":
                            string[] ndb_lla = node["WorldPosition"].InnerText.Split(',');
                            double ndb_latitude = Geo.DegLatToDecimal(ndb_lla[0]);
                            double ndb_longitude = Geo.DegLonToDecimal(ndb_lla[1]);
                            GeoPoint ndb_p = new GeoPoint(ndb_latitude, ndb_longitude);
                            NDB ndb = DataMgr.GetNearestNDB(wptI, ndb_p);
                            if (ndb != null)
                            {
                                // Same distance-or-country test as for VORs. The replacement NDB
                                // keeps the navdata frequency and magnetic variation.
                                if (ndb_p.DistanceTo(ndb.Position) > 10 ||ndb.CountryCode != ctry){ ndb = new NDB { Identifier = wptI, Name = wptI, Frequency = ndb.Frequency, Position = ndb_p, CountryCode = ctry, MagVar = ndb.MagVar }; }   // Convert MSFS default plans that use local nametags: EG42 -> EGTB or faulty NFD NavData (KEWR HXG MERIT)
                            }
                            if (ndb == null) { double _brg = Conversion.Val(ndb_lla[2]); ndb = new NDB { Identifier = wptI, Name = wptI, Frequency = 0, Position = ndb_p, CountryCode = ctry, MagVar = (float)_brg }; }  //  Workaround for data that may not be included in MSFS Nav Data (e.g. PICA Chile Vors -  might be included in latest OPENAIP dat update https://www.openaip.net/navaids?country=CL&navType=VOR )
                            wpt = new Wpt(ndb);
                            var viaNdb = node["InFlightData"];
                            if (viaNdb != null)
                            {
                                wpt.ViaType = RouteVia.viaAirway;
                                Airway airway = DataMgr.GetAirway(viaNdb.InnerText, wpt.Fix.Identifier);
                            }
                            break;
                        case "user":    //Way Point
                            string[] wpt_lla = node["WorldPosition"].InnerText.Split(',');
                            double wpt_latitude = Geo.DegLatToDecimal(wpt_lla[0]);
                            double wpt_longitude = Geo.DegLonToDecimal(wpt_lla[1]);
                            GeoPoint wpt_p = new GeoPoint(wpt_latitude, wpt_longitude);
                            // User waypoints are never looked up in navdata. They become
                            // user-defined fixes at the plan's position.
                            NavFix navfix = new NavFix();
                            navfix.Identifier = wptI;
                            navfix.CountryCode = ctry;
                            navfix.Position = wpt_p;
                            navfix.Type = NavFixType.UserDefined;
                            wpt = new Wpt(navfix);
                            break;
                        case "intersection":
                        case "LIFFT":
                        case "scratch":     // Intersection or Terminal Waypoint
                            string[] lla = node["WorldPosition"].InnerText.Split(',');
                            double latitude = Geo.DegLatToDecimal(lla[0]);
                            double longitude = Geo.DegLonToDecimal(lla[1]);
                            GeoPoint p = new GeoPoint(latitude, longitude);

                            // Identifiers seven characters long are rebuilt from the integer parts
                            // of the coordinates by convert7StandardWPTsintoDMS. For latitude
                            // 43.55 and longitude -94.3, it gets 43 and -94.
                            if (wptI.Length == 7)       // The MSFS Data appends Latitude Longitute as part of the Intersection ID (RANDM+4333-09418) and localized tags EG44,EG49,EG50 -> EGTB
                            {
                                wptI = convert7StandardWPTsintoDMS((int)latitude, (int)longitude);  // We do this as our Navdata lookup requires a Human Name (not Lat/Lon formatted).
                            }
                            else if (wptI.Length == 5)
                            {
                                // A five-character identifier that is numeric once "+", "-", "N"
                                // and "W" are removed gets the same coordinate-based name.
                                if (Information.IsNumeric(wptI.Replace("+", "").Replace("-", "").Replace("N", "").Replace("W", "")))   // e.g. LOSLS ->  EKTZ
                                {
                                    wptI = convert7StandardWPTsintoDMS((int)latitude, (int)longitude);
                                }
                            }

                            NavFix isect = DataMgr.GetNearestNavFix(wptI, p);
                            // A fix is created from the plan when the lookup finds nothing or the
                            // country differs. The "*UP" suffix on its identifier sets it apart
                            // from navdata fixes, and its NavFixType follows the node type.
                            if (isect == null || isect.CountryCode != ctry)
                            {
                                double MV = Conversion.Val(lla[2]);
                                isect = new NavFix { Identifier = wptI + "*UP", Position = p, CountryCode = ctry, MagVar = (float)MV };
                                switch (node["type"].InnerText) { case "intersection": isect.Type = NavFixType.Named; break; case "LIFFT": isect.Type = NavFixType.Waypoint; break; case "scratch": isect.Type = NavFixType.Terminal_Waypoint; break; };
                            }

                            wpt = new Wpt(isect);   // Handle intersections that are not defined in our database but they have an update in MSFS 2020
                            break;

                        case "airport":
                            if (i > 0 && i < WptNodeList.Count - 1)
                            {
                                Airport apt = DataMgr.GetAirport(wptI);
                                if (apt != null) { route.Add(new Wpt(apt)); }
                            }
                            break;

                        default:
                            String notDefined = node["type"].InnerText;

                            break;


                    }


                    if (wpt != null)
                    {

                        XmlNode airwayNode = node["InFlightData"];
                        if (airwayNode != null)
                        {
                            // viaName first takes the raw InFlightData text. It is replaced by the
                            // airway's identifier, and the via type is set, only when the airway
                            // lookup succeeds.
                            string strAirway = airwayNode.InnerText;   // Gets the airway stored in InFlightData Tag
                            wpt.viaName = strAirway;
                            if (!string.IsNullOrEmpty(strAirway))
                            {
                                Airway airway = DataMgr.GetAirway(airwayNode.InnerText, wpt.Fix.Identifier);
                                if (airway != null)
                                {
                                    wpt.viaName = airway.Identifier;
                                    wpt.ViaType = RouteVia.viaAirway;
                                }
                            }
                        }

                    }

                    if (wpt != null) { route.Add(wpt); }

                }
            }
            catch (Exception ex) { classLogger.Error("Failed to import flight plan: " + ex.ToString()); }






            // Any waypoint whose identifier starts with "RW" brings up an OK-only warning. Its
            // result is not acted on, and the import continues.
            if (route.Wpts.FindAll(w => w.Fix.Identifier.StartsWith("RW")).Count() > 0)
            {
                var result = Interaction.MsgBox("Navigation Data for this route is incomplete.\rP2A is not able to display the entire route in the map.\r This is because MSFS 2020 Flight Plans contain the aircraft's position in latitude,longitude and not a waypoint/navaid/vor/ndb name and \rMSFS 2020 Flight Plans do not indicate which SID,STAR or Airway was loaded.\rPlease use Little Navconnect or Little Navmap to convert .PLN files into XML's that P2A can read.", MsgBoxStyle.OkOnly, "MSFS Plan File Imported");
            }
            // Runs only after route holds every imported waypoint, so the full and display routes
            // are built from the finished list.
            BuildFullAndDisplayRoutes();
        }
    }
}
