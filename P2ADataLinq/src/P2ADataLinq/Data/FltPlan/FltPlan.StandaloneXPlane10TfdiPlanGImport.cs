/*
 * Fills a flight plan's name, departure and destination airports, Route waypoints and cruise
 * altitude from three plan formats: a space-delimited X-Plane FMS text file, a TFDi XML file and a
 * PlanG XML file. Each importer reads its file in order and resolves each point through DataMgr
 * lookups, either by name or by name plus nearest position. Each importer then appends the
 * resulting Wpt objects to Route in file order. The TFDi and PlanG importers start with Clear and
 * report a missing file or wrong extension through ImportErrorMsgs; the FMS importer does neither.
 * Exceptions inside the FMS and TFDi parsing steps are logged through the shared logger, while the
 * PlanG importer lets them reach its caller.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        private int cruiseAltitude_;
        /// <summary>
        /// Collects messages for callers when an import is refused; the TFDi and PlanG importers
        /// add to it when the file is missing or has the wrong extension.
        /// </summary>
        public List<string> ImportErrorMsgs;
        /// <summary>
        /// One static logger for the class; every catch block here writes the exception text to it
        /// at Error level.
        /// </summary>
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public string Identifier { get; set; }

        public string Name { get; set; }
        public FltPlanType Type { get; set; }
        /// <summary>
        /// Set by the FMS importer from the route's last waypoint and by the TFDi importer from its
        /// CruiseAlt tag; the PlanG importer does not set it.
        /// </summary>
        public int CruiseAltitude { get; set; }
        public Airport DepartureAirport { get; set; }
        /// <summary>
        /// Importers append through Route.Add, except two FMS branches that add straight to
        /// Route.Wpts; the FMS type-0 step also reads and removes the last entry.
        /// </summary>
        public Route Route { get; set; }
        public Airport DestinationAirport { get; set; }

        /// <summary>
        /// Reads an X-Plane FMS file line by line. Field 0 is a type code, 1 the name, 2 the
        /// altitude, and 3 and 4 latitude and longitude. There is no Clear call, so points are
        /// appended to the current Route and any airports already set stay in place, which also
        /// changes how the first type-1 line is handled.
        /// </summary>
        public void ImportFromXPlane10FMSFile(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);

            // Drops the last four characters of the file name, so "ROUTE1.fms" gives "ROUTE1"; a
            // name under four characters makes Substring throw here, before the try.
            Name = fileInfo.Name.Substring(0, fileInfo.Name.Length - 4);

            var textFieldParser = new Microsoft.VisualBasic.FileIO.TextFieldParser(filePath);
            textFieldParser.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
            textFieldParser.Delimiters = new string[] { " " };
            // Any parse or lookup exception in the loop ends the import at that line. Points
            // already added stay in Route, and the finally block still runs.
            try
            {
                while (!textFieldParser.EndOfData)
                {
                    IEnumerable<string> fields = textFieldParser.ReadFields().Where(s => s != null);
                    // Lines with four or fewer fields are skipped without any message.
                    if (fields.Count() > 4)
                    {

                        #region identifier

                        string wptName = fields.ElementAtOrDefault(1);
                        string wptType = fields.ElementAtOrDefault(0);

                        switch (wptType)
                        {
                            // Type 0 ends the import. If DepartureAirportICAO is set, the last
                            // route point is an airport and no destination is set yet, that point
                            // leaves Route and becomes DestinationAirport. The return still runs
                            // finally, so CruiseAltitude reflects the route after the removal.
                            // With DepartureAirportICAO empty this case only breaks and reading
                            // goes on.
                            case "0":
                                {
                                    if (String.IsNullOrEmpty(DepartureAirportICAO)) break;
                                    Wpt lastWpt = null;
                                    if (Route.Wpts.Count > 0)
                                    {
                                        lastWpt = Route.Wpts[Route.Wpts.Count - 1];
                                        if (lastWpt.Type == WptType.Airport)
                                        {
                                            if (DestinationAirport == null)
                                            {
                                                DestinationAirport = DataMgr.GetAirport(lastWpt.Identifier);
                                                Route.Remove(lastWpt);
                                            }
                                        }
                                    }
                                    return;
                                }
                            // While DepartureAirportICAO is empty the airport becomes the
                            // departure; after that, airports become route points or, on the last
                            // line, the destination, and names GetAirport can't resolve are
                            // dropped.
                            case "1":
                                {
                                    if (String.IsNullOrEmpty(DepartureAirportICAO))
                                    {
                                        DepartureAirport = DataMgr.GetAirport(wptName);
                                    }
                                    else
                                    {
                                        // EndOfData is already true after ReadFields has returned
                                        // the file's final line, so only an airport on that line
                                        // becomes the destination.
                                        if (textFieldParser.EndOfData)
                                        {
                                            Airport ap = DataMgr.GetAirport(wptName);
                                            if (ap != null)
                                            {
                                                DestinationAirport = ap;
                                            }
                                        }
                                        else
                                        {
                                            Airport ap = DataMgr.GetAirport(wptName);
                                            if (ap != null)
                                            {
                                                Route.Wpts.Add(new Wpt(ap));
                                            }
                                        }
                                    }
                                    break;
                                }
                            case "11":
                                {
                                    // Double.Parse reads with the current culture; a value it
                                    // can't read throws to the outer catch.
                                    GeoPoint wptLatLon = new GeoPoint(Double.Parse(fields.ElementAtOrDefault(3)), Double.Parse(fields.ElementAtOrDefault(4)));

                                    // Seven-character names go to GetWptFromXPlaneFMSWaypointV10
                                    // instead of a database search and are appended straight to
                                    // Route.Wpts; a null result drops the line.
                                    if (wptName.Length == 7)
                                    {
                                        Wpt wpt = GetWptFromXPlaneFMSWaypointV10(wptName);
                                        if (wpt != null)
                                        {
                                            wpt.TargetAltitude = Int32.Parse(fields.ElementAtOrDefault(2));
                                            // Altitudes under 1000 are multiplied by 100: 350
                                            // becomes 35000, while 5000 stays 5000 and 0 stays 0.
                                            if (wpt.TargetAltitude < 1000)
                                            {
                                                wpt.TargetAltitude *= 100;
                                            }
                                            Route.Wpts.Add(wpt);
                                        }
                                    }
                                    else
                                    {
                                        // The nearest fix with that name is used only when it lies
                                        // within 0.5 of the file position, in DistanceTo's units.
                                        // Otherwise, or if none is found, a named fix is built
                                        // from the file's name and position with MagVar 0.
                                        NavFix navFix = DataMgr.GetNearestNavFix(wptName, wptLatLon);
                                        if (navFix == null || (navFix != null && wptLatLon.DistanceTo(navFix.Position) > 0.5))
                                        {
                                            navFix = new NavFix()
                                            {
                                                Identifier = fields.ElementAtOrDefault(1),
                                                Type = NavFixType.Named,
                                                Position = wptLatLon,
                                                MagVar = 0d
                                            };
                                        }

                                        Wpt wpt = new Wpt(navFix);

                                        if (wpt != null)
                                        {
                                            wpt.TargetAltitude = Int32.Parse(fields.ElementAtOrDefault(2));
                                            if (wpt.TargetAltitude < 1000)
                                            {
                                                wpt.TargetAltitude *= 100;
                                            }
                                            // Unlike the seven-character branch, this point goes
                                            // through Route.Add.
                                            Route.Add(wpt);
                                        }
                                    }
                                    break;
                                }
                            case "28":
                                {
                                    GeoPoint wptLatLon = new GeoPoint(Double.Parse(fields.ElementAtOrDefault(3)), Double.Parse(fields.ElementAtOrDefault(4)));

                                    // A point given only by coordinates becomes a bare Wpt with no
                                    // database lookup, and its altitude is used as written,
                                    // without the ×100 scaling.
                                    Wpt wpt = new Wpt()
                                    {
                                        Identifier = fields.ElementAtOrDefault(1),
                                        TargetAltitude = Int32.Parse(fields.ElementAtOrDefault(2)),
                                        Position = wptLatLon
                                    };

                                    Route.Add(wpt);

                                    break;
                                }
                            case "3":
                                {
                                    GeoPoint wptLatLon = new GeoPoint(Double.Parse(fields.ElementAtOrDefault(3)), Double.Parse(fields.ElementAtOrDefault(4)));

                                    VOR vOR = DataMgr.GetNearestVOR(wptName, wptLatLon);

                                    // With no VOR of that name near the position the line is
                                    // dropped; no VOR is built, unlike unmatched fixes. The
                                    // altitude is taken unscaled.
                                    if (vOR != null)
                                    {
                                        Wpt wpt = new Wpt(vOR);

                                        if (wpt != null)
                                        {
                                            wpt.TargetAltitude = Int32.Parse(fields.ElementAtOrDefault(2));
                                            Route.Add(wpt);
                                        }
                                    }
                                    break;
                                }
                            case "2":
                                {
                                    GeoPoint wptLatLon = new GeoPoint(Double.Parse(fields.ElementAtOrDefault(3)), Double.Parse(fields.ElementAtOrDefault(4)));

                                    // Same handling as the VOR case, through the NDB search.
                                    NDB nDB = DataMgr.GetNearestNDB(wptName, wptLatLon);

                                    if (nDB != null)
                                    {
                                        Wpt wpt = new Wpt(nDB);

                                        if (wpt != null)
                                        {
                                            wpt.TargetAltitude = Int32.Parse(fields.ElementAtOrDefault(2));
                                            Route.Add(wpt);
                                        }
                                    }
                                    break;
                                }
                            case "4":
                                {
                                    GeoPoint wptLatLon = new GeoPoint(Double.Parse(fields.ElementAtOrDefault(3)), Double.Parse(fields.ElementAtOrDefault(4)));

                                    // Only the first four characters of the name are looked up,
                                    // and a shorter name throws and ends the import. The first
                                    // resolved airport becomes the departure if none is set; each
                                    // later one overwrites the destination.
                                    Airport airport = DataMgr.GetAirport(fields.ElementAtOrDefault(1).Substring(0, 4));
                                    if (airport != null)
                                    {
                                        if (DepartureAirport == null)
                                        {
                                            DepartureAirport = airport;
                                        }
                                        else
                                        {
                                            DestinationAirport = airport;
                                        }
                                    }
                                    break;
                                }
                            // Other type codes are ignored.
                            default:
                                {
                                    string unknownWptType = fields.ElementAtOrDefault(0);
                                    break;
                                }
                        }

                        #endregion identifier
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged; nothing is added to ImportErrorMsgs.
                logger.Error("ImportFromXPlane10FMSFile true -> " + ex.ToString());
            }
            finally
            {
                // The point with the highest Sequence gives CruiseAltitude; with an empty Route
                // the value is left as it was.
                Wpt wpt = Route.Wpts.OrderBy(w => w.Sequence).LastOrDefault();
                if (wpt != null)
                {
                    CruiseAltitude = wpt.TargetAltitude;
                }
                // Closing here releases the file whether the loop ended normally, by the type-0
                // return or by an exception.
                textFieldParser.Close();
            }
        }

        /// <summary>
        /// Import from a flight plan file generated by the TFDi software
        /// </summary>
        public void ImportFromTFDiFile(string filePath)
        {
            // Clear runs before the file check, so a refused file still leaves the plan cleared.
            Clear();

            // The last three characters are compared after ToUpper, so "plan.tfd" passes; a
            // missing file and a wrong extension both produce the same message.
            if (!File.Exists(filePath) || filePath.Substring(filePath.Length - 3).ToUpper() != "TFD")
            {
                ImportErrorMsgs.Add("Plan file " + filePath + " doesn't exist");
                return;
            }
            //
            // First Step : Load and Parse correctly the XML File
            //
            XmlDocument domDoc = new XmlDocument();
            XmlNodeList myNodeList;
            // A load failure is logged and shown in a message box, and the import then goes on
            // with the empty document. CruiseAltitude becomes 0 and no airports or waypoints are
            // found.
            try
            {
                domDoc.Load(filePath);
            }
            catch (Exception ex)
            {
                logger.Error("ImportFromTFDiFile true -> " + ex.ToString());
                Microsoft.VisualBasic.MsgBoxResult messageBoxResult = Microsoft.VisualBasic.Interaction.MsgBox("Error to deserialize the plan file " + filePath + " " + ex.Message, Microsoft.VisualBasic.MsgBoxStyle.MsgBoxSetForeground);
            }
           


            // Cruise Altitude
            try
            {
                // A missing CruiseAlt tag gives 0, while text that isn't a number is only logged.
                // The value goes into CruiseAltitude.
                string CruiseAlt = domDoc.GetElementsByTagName("CruiseAlt")[0]?.InnerText;
                if (CruiseAlt != null)
                {
                    CruiseAltitude = int.Parse(CruiseAlt);

                }
                else
                {
                    CruiseAltitude = 0;
                }
            }
            catch (Exception ex)
            {
                logger.Error("CruiseAlt true -> " + ex.ToString());
            }


            // Airports
            try
            {
                // Only the first matching tag is read; an empty or missing tag leaves that airport
                // unchanged.
                string departAirportName = domDoc.GetElementsByTagName("RoutingDestinationOrigin")[0]?.InnerText;
                if (!String.IsNullOrEmpty(departAirportName))
                {
                    DepartureAirport = DataMgr.GetAirport(departAirportName);
                }

                string destAirportName = domDoc.GetElementsByTagName("RoutingDestinationDestination")[0]?.InnerText;
                if (!String.IsNullOrEmpty(destAirportName))
                {
                    DestinationAirport = DataMgr.GetAirport(destAirportName);
                }

            }
            catch (Exception ex)
            {
                logger.Error("RoutingDestinationOrigin or RoutingDestinationDestination true -> " + ex.ToString());
            }

            // Waypoints
            // in TFDi file, there is no concept of SIDs or STARs beyond the common WpType "PROCEDE", so we need to filter the first / last items by type
            myNodeList = domDoc.GetElementsByTagName("RouteEnrouteWaypoints");
            // A node missing any attribute read below, or with coordinates Double.Parse can't
            // read, throws and ends the loop; points already added stay in Route.
            try
            {
                foreach (XmlNode node in myNodeList)
                {
                    string WptType = node.Attributes["Type"].Value;
                    // Airway points are named by LinkedNavaidIdent rather than Name and keep their
                    // airway name in viaName. A point with no matching fix is dropped, and no
                    // distance limit is applied to the match.
                    if (WptType == "AIRWAY")
                    {
                        string wptName = node.Attributes["LinkedNavaidIdent"].Value;
                        string wptLat = node.Attributes["Latitude"].Value;
                        string wptLon = node.Attributes["Longitude"].Value;
                        GeoPoint wptLatLon = new GeoPoint(Double.Parse(wptLat), Double.Parse(wptLon));

                        NavFix navFix = DataMgr.GetNearestNavFix(wptName, wptLatLon);
                        if (navFix != null)
                        {
                            Wpt wpt = new Wpt(navFix)
                            {
                                viaName = node.Attributes["AirwayName"].Value,
                                ViaType = RouteVia.viaAirway
                            };
                            Route.Add(wpt);
                        }

                    }
                    else if (WptType != "PROCEDURE")
                    {
                        string wptName = node.Attributes["Name"].Value;
                        string wptLat = node.Attributes["Latitude"].Value;
                        string wptLon = node.Attributes["Longitude"].Value;
                        GeoPoint wptLatLon = new GeoPoint(Double.Parse(wptLat), Double.Parse(wptLon));

                        // Every point kept from here is marked viaDirect; types other than
                        // AIRPORT, VOR, NDB and REGULAR are skipped.
                        if (WptType == "AIRPORT")
                        {
                            Airport airport = DataMgr.GetAirport(wptName);
                            if (airport != null)
                            {
                                Wpt wpt = new Wpt(airport)
                                {
                                    ViaType = RouteVia.viaDirect
                                };
                                Route.Add(wpt);
                            }
                        }
                        else if (WptType == "VOR" || WptType == "NDB")
                        {
                            // VOR and NDB points are both searched as nav fixes by name and
                            // nearest position, and dropped when nothing is found.
                            NavFix navFix = DataMgr.GetNearestNavFix(wptName, wptLatLon);
                            if (navFix != null)
                            {
                                Wpt wpt = new Wpt(navFix)
                                {
                                    ViaType = RouteVia.viaDirect
                                };
                                Route.Add(wpt);
                            }
                        }
                        else if (WptType == "REGULAR")
                        {
                            // Regular points keep the file's name and position with no lookup, and
                            // Name is set to "Reg".
                            Wpt wpt = new Wpt()
                            {
                                Identifier = wptName,
                                Name = "Reg",
                                Position = wptLatLon
                            };

                            wpt.ViaType = RouteVia.viaDirect;
                            Route.Add(wpt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("RouteEnrouteWaypoints true -> " + ex.ToString());
            }
        }

        /// <summary>
        /// Reads a PlanG .PLN XML file by walking the ATCWaypointType entries in order and matching
        /// each one by index with ATCWaypoint and WorldPosition. An Airport first entry becomes the
        /// departure and an Airport last entry the destination; every other resolved point goes
        /// into Route with its altitude. Loading and parsing are outside any try, so unreadable XML
        /// or a malformed entry throws to the caller after Clear has already run.
        /// </summary>
        public void ImportFromPlanGFile(string filePath)
        {

            Clear();

            // Same checks and message as the TFDi importer, with the PLN extension.
            if (!File.Exists(filePath) || filePath.Substring(filePath.Length - 3).ToUpper() != "PLN")
            {
                ImportErrorMsgs.Add("Plan file " + filePath + " doesn't exist");
                return;
            }

            XmlDocument domDoc = new XmlDocument();

            domDoc.Load(filePath);

            XmlNodeList types = domDoc.GetElementsByTagName("ATCWaypointType");
            // The lists are matched by position index, so every waypoint must have one entry in
            // each list. Waypoints holds the ATCWaypoint elements, whose id attribute names the
            // point; Lat and Long read the first and second parts of WorldPosition.
            XmlNodeList Waypoints = domDoc.GetElementsByTagName("ATCWaypoint");
            XmlNodeList Altitudes = domDoc.GetElementsByTagName("WorldPosition");
            XmlNodeList Lat = domDoc.GetElementsByTagName("WorldPosition");
            XmlNodeList Long = domDoc.GetElementsByTagName("WorldPosition");
            XmlNodeList WorldPosition = domDoc.GetElementsByTagName("WorldPosition");


            double Alt = 0;
            // ORIGIN
            int i = 0;
            // K and loopTo both hold the last index, so i runs from 0 to Count - 1 and an empty
            // types list skips the loop. If Waypoints or WorldPosition has fewer entries, Item
            // returns null and the dereference throws.
            for (int K = types.Count - 1, loopTo = K; i <= loopTo; i++)
            {
                string wptName = Waypoints.Item(i).Attributes["id"].Value;
                // Val reads the leading number of the last comma-separated part of the
                // WorldPosition text, and gives 0 when that part doesn't start with one.
                double wptAlt = Microsoft.VisualBasic.Conversion.Val(Altitudes.Item(i).InnerText.Split(',').Last());
                // The switch compares exact strings, so a type not listed below, or one in
                // different letter case, adds nothing.
                string wptType = types.Item(i).InnerText;
                switch (wptType)
                {
                    case "Airport":
                        {
                            switch (i)
                            {
                                case 0:
                                    {
                                        DepartureAirport = DataMgr.GetAirport(wptName);
                                        break;
                                    }
                                default:
                                    {
                                        if (i == types.Count - 1)
                                        {
                                            DestinationAirport = DataMgr.GetAirport(wptName);
                                        }
                                        else
                                        {
                                            // An airport between the ends is kept as a route
                                            // point; one GetAirport can't find is dropped.
                                            Airport airport = DataMgr.GetAirport(wptName);
                                            if (airport != null)
                                            {
                                                Wpt wpt = new Wpt(airport);
                                                if (wpt != null)
                                                {
                                                    // The cast truncates, so an altitude of 433.9 gives
                                                    // 433.
                                                    wpt.TargetAltitude = (int)wptAlt;
                                                }
                                                Route.Add(wpt);
                                            }
                                        }

                                        break;
                                    }
                            }

                            break;
                        }
                    case "VOR":
                        {
                            // Latitude comes from the first and longitude from the second
                            // comma-separated part of WorldPosition, converted by
                            // Geo.DegLatToDecimal and Geo.DegLonToDecimal.
                            GeoPoint wptLatLon = new GeoPoint(Geo.DegLatToDecimal(Lat[i].InnerText.Split(',')[0]), Geo.DegLonToDecimal(Long[i].InnerText.Split(',')[1]));
                            VOR vOR = DataMgr.GetNearestVOR(wptName, wptLatLon);

                            string tmp = WorldPosition[i].InnerText;
                            bool success;
                            double frequency;
                            // frequency gets the TryParse result for the whole WorldPosition text,
                            // which is 0 when that text is not a single number.
                            success = Double.TryParse(tmp, out frequency);
                            // tmp is cut to the text after the first space up to the next comma;
                            // Substring throws when no comma follows, and nothing here catches it.
                            tmp = tmp.Substring(tmp.IndexOf(" ") + 1);
                            tmp = tmp.Substring(0, tmp.IndexOf(","));

                            string sName = WorldPosition[i].InnerText;
                            // sName keeps the text before the first space minus its last
                            // character, so "ABC DEF" gives "AB". With no space, or a space at the
                            // start, the length goes negative and Substring throws.
                            sName = sName.Substring(0, sName.IndexOf(" ") - 1);

                            // A VOR found farther than 0.5 away still lends its MagVar to the new
                            // one; with no match at all MagVar is 0.
                            if (vOR == null || (vOR != null && wptLatLon.DistanceTo(vOR.Position) > 0.5))
                            {
                                // create new instance
                                vOR = new VOR()
                                {
                                    Identifier = wptName,
                                    Name = sName,
                                    Frequency = frequency,
                                    Type = VORType.VOR_Low,
                                    Position = wptLatLon,
                                    MagVar = vOR == null ? 0d : vOR.MagVar
                                };
                            }

                            Wpt wpt = new Wpt(vOR);

                            if (wpt != null)
                            {
                                wpt.TargetAltitude = (int)wptAlt;
                            }
                            Route.Add(wpt);
                            break;
                        }
                    case "NDB":
                        {
                            GeoPoint wptLatLon = new GeoPoint(Geo.DegLatToDecimal(Lat[i].InnerText.Split(',')[0]), Geo.DegLonToDecimal(Long[i].InnerText.Split(',')[1]));
                            NDB nDB = DataMgr.GetNearestNDB(wptName, wptLatLon);
                            // An NDB with no match is dropped rather than built.
                            if (nDB != null)
                            {
                                Wpt wpt = new Wpt(nDB);
                                if (wpt != null)
                                {
                                    wpt.TargetAltitude = (int)wptAlt;
                                }
                                Route.Add(wpt);
                            }
                            break;
                        }
                    // These three types share one path: the nearest named fix within 0.5 is used,
                    // otherwise a new named fix is built at the file position, again taking MagVar
                    // from a distant match.
                    case "Intersection":
                    case "User":
                    case "Waypoint":
                        {
                            GeoPoint wptLatLon = new GeoPoint(Geo.DegLatToDecimal(Lat[i].InnerText.Split(',')[0]), Geo.DegLonToDecimal(Long[i].InnerText.Split(',')[1]));
                            NavFix navFix = DataMgr.GetNearestNavFix(wptName, wptLatLon);
                            if (navFix == null || (navFix != null && wptLatLon.DistanceTo(navFix.Position) > 0.5))
                            {
                                navFix = new NavFix()
                                {
                                    // create new instance
                                    Identifier = wptName,
                                    Type = NavFixType.Named,
                                    Position = wptLatLon,
                                    MagVar = navFix == null ? 0d : navFix.MagVar
                                };
                            }

                            Wpt wpt = new Wpt(navFix);

                            if (wpt != null)
                            {
                                wpt.TargetAltitude = (int)wptAlt;

                            }
                            Route.Add(wpt);



                            break;
                        }
                }
            }



        }

    }

}
