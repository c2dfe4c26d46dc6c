/*
 * Reads a flight plan stored as XML and fills this FltPlan from it: cruise altitude, title, flight
 * rules, departure and destination airports, the active SID, STAR and approach with their
 * transitions, and the route. Procedure identifiers come from ATCAirway elements whose type is
 * "Procedure", and their endings are compared with runway names to choose those procedures. The
 * names of the chosen SID and STAR go into a list, and waypoints flown along them are kept out of
 * the route. Each ATCWaypoint is then turned into a Wpt according to its Type text, either from
 * DataMgr's navaid data or from the file's own coordinates, and appended to route. Each section
 * has its own try block, so a failure is logged and the next section still runs.
 */
using Microsoft.VisualBasic;
using P2ADataLinq.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Fields are assigned as each section succeeds, so a partly readable file leaves a partly
        /// filled plan. The method ends by warning the user when any airway-leg waypoint in route
        /// has IsAirwayNavaild set.
        /// </summary>
        public void ImportFromP3DFile(string filePath)
        {
            // Holds the names of the active SID and STAR. A waypoint whose via equals one of these
            // names is not marked as an airway leg and is not added to route.
            List<string> AirwaysList = new List<string>();

            XmlDocument xmlDocument = new XmlDocument();
            // A load failure is logged and shown in a message box, but the method carries on. Each
            // later section catches its own exception when elements are missing.
            try
            {
                xmlDocument.Load(filePath);
            }
            catch (Exception ex)
            {
                logger.Error(ClassName + @": ImportFromP3DFile: Exception: " + @ex.ToString());
                MsgBoxResult result = Interaction.MsgBox(@"XML files exist but cannot be read: Exception: " + ex.Message, MsgBoxStyle.MsgBoxSetForeground);
            }


            // These receive the procedure identifiers and transition names found below. RNWY
            // starts empty, so the SID search is skipped when the file has no DepartureRunway
            // element.
            string DepInbndTrans = null;
            string ArrObndTrans = null;
            string SID = null;
            string STAR = null;
            string ApproachName = null;
            string RNWY = "";

            // These are document-wide lists. The route loop uses the same index i for
            // ATCWaypoints, Lats and Types, so it relies on each waypoint carrying exactly one Lat
            // and one Type element, in document order.
            XmlNodeList ATCWaypoints = xmlDocument.GetElementsByTagName("ATCWaypoint");
            XmlNodeList ICAOs = xmlDocument.GetElementsByTagName("ICAO");
            XmlNodeList Lats = xmlDocument.GetElementsByTagName("Lat");
            XmlNodeList Types = xmlDocument.GetElementsByTagName("Type");
            XmlNodeList ATCAirways = xmlDocument.GetElementsByTagName("ATCAirway");

            // Gives the distinct id values of ATCAirway elements typed "Procedure", in first-seen
            // order. If two such elements share the id "X", the list holds "X" once.
            List<string> ProcedureIDs = ATCAirways.Cast<XmlNode>().Where(x => x.Attributes["type"] != null && x.Attributes["type"].Value == "Procedure").Select(y => y.Attributes["id"].Value).Distinct().ToList();

            //
            // Cruise Altitude
            //
            try
            {
                // A missing element makes [0] null, so reading InnerText throws. The catch logs it
                // and leaves _CruiseAltitude unchanged.
                string tmp = xmlDocument.GetElementsByTagName("CruisingAlt")[0].InnerText;
                // Parses as double and truncates toward zero, so "12500.9" becomes 12500.
                // Double.Parse follows the current culture's number format.
                if (tmp != null) _CruiseAltitude = (int)Double.Parse(tmp);
                else _CruiseAltitude = 0;
            }
            catch (Exception ex)
            {
                logger.Error(ClassName + @": Exception CruisingAlt: " + ex.ToString());
            }


            //
            // Total Dist
            //
            try
            {
                string value = xmlDocument.GetElementsByTagName("TotalDistance")[0].InnerText;
            }
            catch (Exception ex)
            {
                logger.Error(ClassName + @": Exception TotalDistance: " + ex.ToString());
            }


            //
            // NAME OF FLIGHT
            //
            try
            {
                // If there is no Title element, the exception is logged and Name keeps its
                // previous value.
                Name = xmlDocument.GetElementsByTagName("Title")[0].InnerText;
            }
            catch (Exception ex)
            {
                logger.Error(ClassName + @": Exception FlightNumber: " + ex.ToString());
            }


            //
            // VFR/IFR
            //
            try
            {
                // The comparison is exact and case-sensitive. Only "IFR" gives IFR; any other
                // text, such as "ifr" or an empty string, gives VFR. A missing element leaves Type
                // unchanged.
                if (xmlDocument.GetElementsByTagName("FlightRules")[0].InnerText == "IFR")
                    Type = P2AEnums.FltPlanType.IFR;
                else Type = P2AEnums.FltPlanType.VFR;
            }
            catch (Exception ex)
            {
                logger.Error(ClassName + @": Exception FlightRules: " + ex.ToString());
            }


            //
            // DEPARTURE
            //
            try
            {

                // The departure runway is optional. The airport is still set without it; only the
                // SID lookup needs it.
                XmlNodeList XmlDepartureRNWY = xmlDocument.GetElementsByTagName("DepartureRunway");
                if (XmlDepartureRNWY.Count > 0)
                {
                    RNWY = XmlDepartureRNWY[0].InnerText;
                }

                // This try block covers both departure and arrival. A missing DepartureID element
                // throws here, and the destination is then not read either.
                string DepicaoID = xmlDocument.GetElementsByTagName("DepartureID")[0].InnerText;

                if (!String.IsNullOrEmpty(DepicaoID))
                {

                    // A three-character id gets a "K" prefix, so "SEA" is looked up as "KSEA".
                    if (DepicaoID.Length == 3)
                        DepicaoID = "K" + DepicaoID;  //3 Char usa Fix as origin

                    DepartureAirport = DataMgr.GetAirport(DepicaoID);

                    if (!String.IsNullOrEmpty(RNWY))
                    {
                        if (DepartureAirport != null)
                        {
                            AirportRunway DepartureRunway = DepartureAirport.GetRunway(RNWY);

                            if (DepartureRunway != null)
                            {

                                // Picks the first procedure id longer than three characters whose
                                // last three characters equal the runway's ShortName. For
                                // ShortName "16L", an id ending in "16L" matches. A ShortName that
                                // is not three characters long can never match.
                                DepInbndTrans = ProcedureIDs.Where(x => x.Length > 3 && x.Substring(x.Length - 3, 3) == DepartureRunway.ShortName).FirstOrDefault();

                                if (!String.IsNullOrEmpty(DepInbndTrans))
                                {
                                    // Picks the first SID of this runway whose ATCIDs include the
                                    // matched procedure id.
                                    ActiveSID = DepartureRunway.SIDs.Where(x => x.ATCIDs.Contains(DepInbndTrans)).FirstOrDefault();

                                    if (ActiveSID != null)
                                    {
                                        AirwaysList.Add(ActiveSID.Name);
                                    }


                                    // The parent of an ATCAirway element is its ATCWaypoint.
                                    // LastOrDefault takes the last waypoint in document order that
                                    // is tagged with the departure procedure id.
                                    XmlNode xmlDepartNode = ATCAirways.Cast<XmlNode>().Where(x => x.Attributes["id"] != null && x.Attributes["id"].Value == DepInbndTrans).Select(x => x.ParentNode).LastOrDefault();

                                    if (xmlDepartNode != null && ActiveSID != null)
                                    {
                                        string FltBuilderFix = xmlDepartNode.Attributes.GetNamedItem("id").Value;

                                        // That waypoint's id is compared with
                                        // TransitionFix.TransitionIdentifier of the SID's enroute
                                        // segments. On a match, the segment's TransitionName
                                        // becomes the SID's active transition.
                                        SIDSegment sid = ActiveSID.EnrouteSegs.Where(x => x.TransitionFix.TransitionIdentifier == FltBuilderFix).FirstOrDefault();
                                        if (sid != null)
                                        {
                                            SID = sid.TransitionName;
                                            ActiveSID.ActiveTransitionName = SID;
                                        }
                                    }

                                }
                            }
                        }
                    }




                }



                //
                // ARRIVAL
                //
                string DestinationICAOID = xmlDocument.GetElementsByTagName("DestinationID")[0].InnerText;

                // The arrival side runs even when no departure procedure was found.
                if (!String.IsNullOrEmpty(DestinationICAOID))
                {
                    AirportRunway DestinationRwy = null;

                    string DestinationRNWY = "";

                    if (DestinationICAOID.Length == 3)
                        DestinationICAOID = "K" + DestinationICAOID;  //3 Char usa Fix as origin

                    DestinationAirport = DataMgr.GetAirport(DestinationICAOID);

                    // Looks for an ATCWaypoint whose id equals the destination id, after any "K"
                    // prefix was added.
                    XmlNode xmlDestinationRNWY = ATCWaypoints.Cast<XmlNode>().Where(x => x.Name == "ATCWaypoint" && x.Attributes["id"].Value == DestinationICAOID).FirstOrDefault();
                    if (xmlDestinationRNWY != null)
                    {
                        // By the match above, this id equals DestinationICAOID. That same string
                        // is passed to GetRunway and SetIFRArrivalRunway. With no matching
                        // waypoint, DestinationRNWY stays empty and DestinationRwy stays null.
                        DestinationRNWY = xmlDestinationRNWY.Attributes[@"id"].Value;
                        DestinationRwy = DestinationAirport.GetRunway(DestinationRNWY);

                        DestinationAirport.SetIFRArrivalRunway(DestinationRNWY);
                    }

                    if (DestinationRwy != null)
                    {
                        // Suffix match whose length is that of DestinationRNWY. The id must be
                        // strictly longer than the suffix.
                        ArrObndTrans = ProcedureIDs.Where(x => x.Length > DestinationRNWY.Length && x.Substring(x.Length - DestinationRNWY.Length, DestinationRNWY.Length) == DestinationRNWY).FirstOrDefault();
                    }
                    else
                    {
                        // When no runway was resolved, the fallback compares the last three
                        // characters of each id with the airport's ILSRunway.
                        ArrObndTrans = ProcedureIDs.Where(x => x.Length > 3 && x.Substring(x.Length - 3, 3) == DestinationAirport.ILSRunway).FirstOrDefault();
                    }


                    if (!String.IsNullOrEmpty(ArrObndTrans))
                    {

                        if (DestinationRwy != null)
                        {
                            // Uses the runway's own STAR list when a runway was resolved, and the
                            // airport-wide list otherwise.
                            ActiveSTAR = DestinationRwy.STARs.Where(x => x.ATCIDs.Contains(ArrObndTrans)).FirstOrDefault();
                        }
                        else
                        {
                            ActiveSTAR = DestinationAirport.STARs.Where(x => x.ATCIDs.Contains(ArrObndTrans)).FirstOrDefault();
                        }

                    }


                    // ActiveSTAR is assigned above only when ArrObndTrans was found. Otherwise the
                    // value it already held is used here.
                    if (ActiveSTAR != null)
                    {
                        AirwaysList.Add(ActiveSTAR.Name);
                    }


                    // Unlike the departure lookup, FirstOrDefault takes the first waypoint tagged
                    // with the arrival id. When ArrObndTrans is null, no id value equals it, so
                    // the result is null.
                    XmlNode xmlArrivalNode = ATCAirways.Cast<XmlNode>().Where(x => x.Attributes["id"] != null && x.Attributes["id"].Value == ArrObndTrans).Select(x => x.ParentNode).FirstOrDefault();

                    if (xmlArrivalNode != null && ActiveSTAR != null)
                    {
                        string FltBuilderFix = xmlArrivalNode.Attributes.GetNamedItem("id").Value;

                        STARSegment star = ActiveSTAR.EnrouteSegs.Where(x => x.TransitionFix.TransitionIdentifier == FltBuilderFix).FirstOrDefault();
                        if (star != null)
                        {
                            STAR = star.TransitionName;
                            ActiveSTAR.ActiveTransitionName = STAR;
                        }
                    }

                    // Approach

                    ApproachName = "";

                    // Uses the same suffix test as the runway-based STAR lookup. When
                    // DestinationRwy is not null, ApproachName therefore equals ArrObndTrans.
                    if (!String.IsNullOrEmpty(DestinationRNWY))
                    {
                        ApproachName = ProcedureIDs.Where(x => x.Length > DestinationRNWY.Length && x.Substring(x.Length - DestinationRNWY.Length, DestinationRNWY.Length) == DestinationRNWY).FirstOrDefault();
                    }


                    if (!String.IsNullOrEmpty(ApproachName))
                    {

                        // Takes the first approach of the runway whose Name starts with the
                        // matched procedure id.
                        ActiveApproach = DestinationRwy.Approaches.Where(x => x.Name.StartsWith(ApproachName)).FirstOrDefault();

                        XmlNode xmlApproachNode = ATCAirways.Cast<XmlNode>().Where(x => x.Attributes["id"] != null && x.Attributes["id"].Value == ApproachName).Select(x => x.ParentNode).FirstOrDefault();

                        if (xmlApproachNode != null)
                        {
                            string FltBuilderFix = xmlApproachNode.Attributes.GetNamedItem("id").Value;

                            // The tagged waypoint's id is matched with each transition's
                            // Fix.TransitionIdentifier. The first match's Name becomes the
                            // approach's active transition.
                            ApproachTransition tmp = ActiveApproach.Transitions.Where(x => x.Fix.TransitionIdentifier == FltBuilderFix).FirstOrDefault();
                            if (tmp != null)
                            {
                                string app = tmp.Name;
                                ActiveApproach.ActiveTransitionName = app;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // The route is still read after a departure or arrival failure, and the airports
                // set before the failure stay set.
                logger.Error(ClassName + @": Exception Dep/Dest Info: " + ex.ToString());
            }


            //
            // GET ROUTE
            //
            try
            {
                // Builds route in file order. Each waypoint is resolved into wpt, then filtered by
                // its via name, and added only if it survives.
                for (int i = 0; i <= ATCWaypoints.Count - 1; i++)
                {
                    XmlNode ATCWaypoint = ATCWaypoints[i];

                    string CountryCode = "";



                    // CountryCode stays empty when the waypoint has no ICAO/ICAORegion child. A
                    // navaid found in the database with a different code is then replaced by one
                    // built from the file.
                    if (ATCWaypoint["ICAO"] != null)
                    {
                        XmlNode xmlICAORegion = ATCWaypoint["ICAO"].SelectSingleNode("ICAORegion");

                        if (xmlICAORegion != null)
                        {
                            CountryCode = xmlICAORegion.InnerText;
                        }


                    }

                    string ID = ATCWaypoint.Attributes["id"].Value; //Id as string
                    Wpt wpt = null;

                    // Types is document-wide, so Types[i] is taken to belong to ATCWaypoints[i].
                    string waypointType = Types[i].InnerText;

                    switch (waypointType)
                    {
                        case "Airport":
                            {

                                // The first and last waypoints are skipped here. Intermediate
                                // airports are added straight to route, so wpt stays null and the
                                // via filtering below does not apply to them.
                                if (i > 0 && i < (ATCWaypoints.Count - 1))
                                {
                                    Airport arpt = DataMgr.GetAirport(ID);
                                    if (arpt != null)
                                    {
                                        route.Add(new Wpt(arpt));
                                    }
                                }
                            }
                            break;

                        case "VOR":
                            {
                                // The Lat text is split on commas: field 0 is latitude and field 1
                                // is longitude. Field 2 is read as magnetic variation only when a
                                // navaid has to be built from the file.
                                string[] dat = Lats[i].InnerText.Split(new char[] { ',' });
                                double lat = Geo.DegLatToDecimal(dat[0]);
                                double lon = Geo.DegLonToDecimal(dat[1]);
                                GeoPoint P = new GeoPoint(lat, lon);

                                VOR vor = DataMgr.GetNearestVOR(ID, P);
                                if (vor != null)
                                {
                                    // The database VOR is kept only if it is within 10.0
                                    // DistanceTo units of the file position and has the same
                                    // country code. Otherwise a VOR is built at the file position
                                    // under the file's id, copying the database frequency, type
                                    // and magnetic variation.
                                    if (P.DistanceTo(vor.Position) > 10.0 || vor.CountryCode != CountryCode)
                                    {
                                        vor = new VOR
                                        {
                                            Identifier = ID,
                                            Name = ID,
                                            Frequency = vor.Frequency,
                                            Type = vor.Type,
                                            Position = P,
                                            CountryCode = CountryCode,
                                            MagVar = vor.MagVar,
                                        };
                                    }
                                }
                                else
                                {
                                    if (vor == null)
                                    {
                                        // Conversion.Val reads the leading number of the text and
                                        // gives 0 when there is none. The built VOR has no
                                        // frequency and is typed VOR_Low.
                                        double MagVarFloat = Conversion.Val(dat[2]);

                                        vor = new VOR
                                        {
                                            Identifier = ID,
                                            Name = ID,
                                            Frequency = 0.0,
                                            Type = P2AEnums.VORType.VOR_Low,
                                            Position = P,
                                            CountryCode = CountryCode,
                                            MagVar = (float)MagVarFloat
                                        };
                                    }

                                }

                                wpt = new Wpt(vor);

                                XmlNode xmlVia = ATCWaypoint[@"ATCAirway"];
                                // A via that is not an active SID or STAR name marks this waypoint
                                // as an airway leg.
                                if (xmlVia != null && !AirwaysList.Contains(xmlVia.InnerText))
                                {
                                    Airway airway = DataMgr.GetAirway(xmlVia.InnerText, wpt.Fix.Identifier);
                                    wpt.ViaType = P2AEnums.RouteVia.viaAirway;
                                    wpt.viaName = xmlVia.InnerText;
                                }

                            }
                            break;

                        case "NDB":
                            {
                                string[] aa = Lats[i].InnerText.Split(new char[] { ',' });
                                double lat = Geo.DegLatToDecimal(aa[0]);
                                double lon = Geo.DegLonToDecimal(aa[1]);
                                GeoPoint P = new GeoPoint(lat, lon);

                                NDB ndb = DataMgr.GetNearestNDB(ID, P);
                                if (ndb != null)
                                {
                                    // Same 10.0-unit and country-code test as for VORs. A
                                    // replacement NDB keeps the database frequency and magnetic
                                    // variation.
                                    if (P.DistanceTo(ndb.Position) > 10.0 || ndb.CountryCode != CountryCode)
                                    {
                                        ndb = new NDB
                                        {
                                            Identifier = ID,
                                            Name = ID,
                                            Frequency = ndb.Frequency,
                                            Position = P,
                                            CountryCode = CountryCode,
                                            MagVar = ndb.MagVar
                                        };
                                    }
                                }
                                else
                                {
                                    if (ndb == null)
                                    {
                                        // No NDB was found, so magnetic variation comes from the
                                        // third Lat field and the frequency is 0.
                                        double MagVarFloat = Conversion.Val(aa[2]);

                                        ndb = new NDB
                                        {
                                            Identifier = ID,
                                            Name = ID,
                                            Frequency = 0.0,
                                            Position = P,
                                            CountryCode = CountryCode,
                                            MagVar = (float)MagVarFloat
                                        };
                                    }
                                }


                                wpt = new Wpt(ndb);

                                XmlNode xmlVia = ATCWaypoint["ATCAirway"];


                                if (xmlVia != null && !AirwaysList.Contains(xmlVia.InnerText))
                                {
                                    wpt.ViaType = P2AEnums.RouteVia.viaAirway;
                                    Airway airway = DataMgr.GetAirway(xmlVia.InnerText, wpt.Fix.Identifier);
                                    wpt.viaName = xmlVia.InnerText;
                                }

                            }
                            break;

                        case "User":
                            {
                                string[] aa = Lats[i].InnerText.Split(new char[] { ',' });
                                double lat = Geo.DegLatToDecimal(aa[0]);
                                double lon = Geo.DegLonToDecimal(aa[1]);
                                GeoPoint P = new GeoPoint(lat, lon);

                                // User waypoints skip the database lookup entirely. They take the
                                // file position and a magnetic variation of 0.
                                wpt = new Wpt(new NavFix
                                {
                                    Identifier = ID,
                                    Position = P,
                                    CountryCode = CountryCode,
                                    Type = P2AEnums.NavFixType.UserDefined,
                                    MagVar = 0.0
                                });

                            }
                            break;

                        case "Intersection":
                        case "Waypoint":
                        case "TerminalWaypoint":
                            {
                                string[] aa = Lats[i].InnerText.Split(new char[] { ',' });
                                double lat = Geo.DegLatToDecimal(aa[0]);
                                double lon = Geo.DegLonToDecimal(aa[1]);
                                GeoPoint P = new GeoPoint(lat, lon);


                                // Seven-character ids are replaced by GetUniqueNamedWpt with the
                                // latitude and longitude truncated toward zero: 47.9 gives 47 and
                                // -122.3 gives -122.
                                if (ID.Length == 7)
                                {

                                    ID = GetUniqueNamedWpt((int)lat, (int)lon);

                                }
                                else if (ID.Length == 5)
                                {
                                    // A five-character id is replaced the same way only if it is
                                    // numeric once N, S, W and E are removed. "4712N" becomes
                                    // "4712", so it is replaced.
                                    if (Information.IsNumeric(ID.Replace("N", "").Replace("S", "").Replace("W", "").Replace("E", "")))
                                    {
                                        ID = GetUniqueNamedWpt((int)lat, (int)lon);
                                    }
                                }





                                NavFix fix = DataMgr.GetNearestNavFix(ID, P);
                                // There is no distance test here, unlike for VORs and NDBs. A
                                // NavFix from the database is kept when its country code matches.
                                if (fix == null || fix.CountryCode != CountryCode)
                                {
                                    double MagVarFloat = Conversion.Val(aa[2]);

                                    // The built NavFix gets "A" appended to its id, so "ABCDE"
                                    // becomes "ABCDEA". Its Type follows the waypoint's Type text.
                                    fix = new NavFix
                                    {
                                        Identifier = ID + "A",
                                        Position = P,
                                        CountryCode = CountryCode,
                                        MagVar = (float)MagVarFloat
                                    };
                                    switch (Types[i].InnerText)
                                    {
                                        case "Intersection":
                                            fix.Type = P2AEnums.NavFixType.Named;
                                            break;
                                        case "Waypoint":
                                            fix.Type = P2AEnums.NavFixType.Waypoint;
                                            break;
                                        case "TerminalWaypoint":
                                            fix.Type = P2AEnums.NavFixType.Terminal_Waypoint;
                                            break;
                                    }
                                }


                                wpt = new Wpt(fix);

                                XmlNode SecVia = ATCWaypoint["ATCAirway"];
                                if (SecVia != null && !AirwaysList.Contains(SecVia.InnerText))
                                {
                                    wpt.ViaType = P2AEnums.RouteVia.viaAirway;
                                    Airway airway = DataMgr.GetAirway(SecVia.InnerText, wpt.Fix.Identifier);
                                    wpt.viaName = SecVia.InnerText;
                                }


                            }
                            break;

                        // Empty or unrecognised types leave wpt null, so nothing is added for that
                        // waypoint.
                        case "":
                        default:
                            string tempEmpty = Types[i].InnerText;
                            break;

                    }




                    //
                    //Via names
                    //
                    if (wpt != null)
                    {
                        // For every resolved waypoint with an ATCAirway child, viaName is
                        // overwritten here, including when the via is a SID or STAR name.
                        XmlNode xmlVia = ATCWaypoint["ATCAirway"];
                        if (xmlVia != null)
                        {
                            string Via = xmlVia.InnerText; //Via as string
                            wpt.viaName = Via;

                            if (!String.IsNullOrEmpty(Via))
                            {

                                // This runs only when no airway of that name passes through this
                                // waypoint. The waypoint is dropped if the via names a SID at the
                                // departure airport, or a STAR or approach at the destination
                                // airport.
                                if (DataMgr.GetAirway(xmlVia.InnerText, wpt.Fix.Identifier) is null)
                                {
                                    //Check if we are using SID, STAR etc
                                    if (DepartureAirport != null && DepartureAirport.SIDExists(Via))
                                    {
                                        wpt = null;
                                    }

                                    if (DestinationAirport.STARExists(Via))
                                    {
                                        wpt = null;
                                    }


                                    if (DestinationAirport.GetApproach(Via,"") != null)
                                    {
                                        wpt = null;
                                    }


                                    if (wpt != null)
                                    {

                                        // Otherwise the waypoint is kept only if the previous
                                        // route entry is less than 250 DistanceTo units away, so a
                                        // first waypoint with an unknown via is dropped. A kept
                                        // waypoint gets "A" appended to its identifier when no
                                        // airway of that name exists anywhere and it is not an
                                        // active SID or STAR name.
                                        if (route.Count() > 0 && route.Last().Position.DistanceTo(wpt.Position) < 250)
                                        {
                                            if (DataMgr.GetAirway(xmlVia.InnerText) == null && !AirwaysList.Contains(xmlVia.InnerText))
                                                wpt.Identifier += "A";
                                        }
                                        else wpt = null;

                                    }


                                }
                            }

                        }




                    }


                    if (wpt != null)
                    {

                        // Final filter: a waypoint whose via is the active SID or STAR name is
                        // left out, because that procedure already covers it.
                        if (!AirwaysList.Contains(wpt.viaName))
                        {
                            this.route.Add(wpt);
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop. Waypoints added before it stay in route.
                logger.Error(ClassName + @": ImportFromP3DFile: Exception: " + @ex.ToString());
            }

            // After import, the user is warned if any airway-leg waypoint in the route has
            // IsAirwayNavaild set.
            if (route.Wpts.FindAll(x => x.ViaType == P2AEnums.RouteVia.viaAirway && x.IsAirwayNavaild).Count() > 0)
            {
                MsgBoxResult result = Interaction.MsgBox(@"One or more route segments were not found as valid." + Environment.NewLine +
                    "Changes to the route may be required", MsgBoxStyle.OkOnly, "System warning");
            }
        }
    }
}
