/*
 * Reads three flight-plan file formats into the current FltPlan: a space-delimited text file with
 * numeric record codes, and two XML formats (.DFT and .PLN). Each importer resolves identifiers
 * through DataMgr lookups (airport by ICAO, or the nearest nav fix, VOR or NDB to the position
 * given in the file), wraps the results in Wpt objects added to route, and sets DepartureAirport
 * and DestinationAirport. When the database has no match within 0.5 of the file's position, the
 * text and PLN importers build a NavFix or VOR from the file's own data instead. The DFT and PLN
 * importers call Clear() first; the text importer does not, so its departure and destination logic
 * depends on what the plan already holds.
 */
using FuzzySharp;
using Microsoft.VisualBasic;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Xml;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan: NotifyPropertyChangedBase
    {
        /// <summary>
        /// Reads the file line by line, dispatching on each record's leading code; the first
        /// airport record becomes the departure, and a "0" record or the end of the file stops the
        /// import. The finally block runs on every exit path, including the early return and
        /// exceptions.
        /// </summary>
        public void ImportFromXPlane10FMSFile(string filePath)
        {
            FileInfo fileInfo = new FileInfo(filePath);
            // Drops the last four characters, which assumes a dot plus a three-letter extension,
            // e.g. "KSEA.fms" gives the name "KSEA".
            this.Name = fileInfo.Name.Substring(0, fileInfo.Name.Length - 4);
            // Splitting on a single space turns runs of spaces into empty fields, which the filter
            // on the next lines removes.
            Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(filePath)
            {
                TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited,
                Delimiters = new string[] { " " }
            };
            try
            {
                string[] currentLine;
                while (!parser.EndOfData)
                {
                    currentLine = parser.ReadFields();
                    // E.g. "11  ABC  350  47.5  -122.3" becomes the five fields 11, ABC, 350,
                    // 47.5, -122.3.
                    string[] parsedFields = currentLine.Where(s => !String.IsNullOrEmpty(s)).ToArray<string>();
                    // Lines with four or fewer fields are skipped; a processed record needs code,
                    // identifier, altitude, latitude and longitude at indexes 0 to 4.
                    if (parsedFields.Count() > 4)
                    {
                        string iden = parsedFields.ElementAtOrDefault(1);
                        switch (parsedFields.ElementAtOrDefault(0))
                        {
                            // A "0" record seen before a departure is set is skipped; after that
                            // it ends the import, first moving a trailing airport waypoint into
                            // DestinationAirport if none is set yet.
                            case "0":
                                if(String.IsNullOrEmpty(this.DepartureAirportICAO) == true)
                                {
                                    // The switch sits inside the while loop, so continue moves on
                                    // to the next line of the file.
                                    continue;
                                }
                                if (this.route.Wpts.Count() > 0)
                                {
                                    Wpt lastWpt = route.Wpts[route.Wpts.Count - 1];
                                    if (lastWpt.Type == WptType.Airport && this.DestinationAirport == null)
                                    {
                                        string apICAO = lastWpt.Identifier;
                                        this.DestinationAirport = DataMgr.GetAirport(apICAO);
                                        route.Remove(lastWpt);
                                    }
                                }
                                // Returning here ends the import, but the finally block still sets
                                // the cruise altitude and closes the parser.
                                return;
                            case "1":
                                // The first airport record fills the departure; if the lookup
                                // returns null, this check holds and a later airport record takes
                                // its place.
                                if (String.IsNullOrEmpty(this.DepartureAirportICAO) == true)
                                {
                                    this.DepartureAirport = DataMgr.GetAirport(iden);
                                    continue;
                                }
                                // An airport on the file's last line becomes the destination, but
                                // only when the lookup succeeds; airports on earlier lines become
                                // intermediate route waypoints.
                                if (parser.EndOfData == true)
                                {
                                    Airport tempAirport = DataMgr.GetAirport(iden);
                                    if (tempAirport != null)
                                    {
                                        this.DestinationAirport = tempAirport;
                                    }
                                    continue;
                                }
                                else
                                {
                                    Airport tempAirport = DataMgr.GetAirport(iden);
                                    if (tempAirport != null)
                                    {
                                        this.route.Wpts.Add(new Wpt(tempAirport));
                                    }

                                }
                                break;
                            case "11":
                                // InvariantCulture makes "47.5" parse as 47.5 whatever the
                                // machine's locale.
                                GeoPoint tempGPT = new GeoPoint(Double.Parse(parsedFields.ElementAtOrDefault(3), CultureInfo.InvariantCulture), Double.Parse(parsedFields.ElementAtOrDefault(4), CultureInfo.InvariantCulture));
                                Wpt tempROUTEWPT;
                                // Seven-character identifiers are handed to ParseLatLonWpt; when
                                // it returns null the record is dropped.
                                if(iden.Length ==7)
                                {
                                    tempROUTEWPT = ParseLatLonWpt(iden);
                                    if (tempROUTEWPT != null)
                                    {
                                        tempROUTEWPT.TargetAltitude = int.Parse(parsedFields.ElementAtOrDefault(2));
                                        // Altitudes under 1000 are read as hundreds, so 350
                                        // becomes 35000 while 4500 stays 4500.
                                        if (tempROUTEWPT.TargetAltitude < 1000)
                                        {
                                            tempROUTEWPT.TargetAltitude *= 100;
                                        }
                                        this.route.Wpts.Add(tempROUTEWPT);
                                    }
                                    continue;
                                }
                                // Takes the database fix with this identifier nearest the file
                                // position; if there is none, or it lies more than 0.5 away in
                                // DistanceTo's units, a named fix with MagVar 0 is created from
                                // the file data.
                                P2ADataLinq.DataModel.NavFix tempNAVFIX = DataMgr.GetNearestNavFix(iden, tempGPT);
                                if (tempNAVFIX == null || (tempNAVFIX != null && tempGPT.DistanceTo(tempNAVFIX.Position) > 0.5))
                                {
                                    tempNAVFIX = new P2ADataLinq.DataModel.NavFix()
                                    {
                                        Identifier = parsedFields.ElementAtOrDefault(1),
                                        Type = NavFixType.Named,
                                        Position = tempGPT,
                                        MagVar = 0
                                    };
                                }
                                tempROUTEWPT = new Wpt(tempNAVFIX);
                                if (tempROUTEWPT != null)
                                {
                                    tempROUTEWPT.TargetAltitude = int.Parse(parsedFields.ElementAtOrDefault(2));
                                    if (tempROUTEWPT.TargetAltitude < 1000)
                                    {
                                        tempROUTEWPT.TargetAltitude *= 100;
                                    }
                                    this.route.Add(tempROUTEWPT);
                                }
                                break;
                            // Builds the waypoint straight from the file fields with no database
                            // lookup, and unlike "11" its altitude is not scaled by 100.
                            case "28":
                                GeoPoint _ap = new GeoPoint(Double.Parse(parsedFields.ElementAtOrDefault(3), CultureInfo.InvariantCulture),Double.Parse(parsedFields.ElementAtOrDefault(4), CultureInfo.InvariantCulture));
                                Wpt _routewpt = new Wpt {
                                    Identifier = parsedFields.ElementAtOrDefault(1),
                                    TargetAltitude = int.Parse(parsedFields.ElementAtOrDefault(2)),
                                    Position = _ap
                                };
                                this.route.Add(_routewpt);

                                break;
                            // VOR records are dropped when no VOR matches; the altitude is taken
                            // as written, without the under-1000 scaling.
                            case "3":
                                GeoPoint vorPos = new GeoPoint(Double.Parse(parsedFields.ElementAtOrDefault(3), CultureInfo.InvariantCulture), Double.Parse(parsedFields.ElementAtOrDefault(4), CultureInfo.InvariantCulture));
                                VOR vor = DataMgr.GetNearestVOR(iden, vorPos);
                                if (vor == null)
                                {
                                    continue;
                                }
                                Wpt vorWpt = new Wpt(vor);
                                if (vorWpt == null)
                                {
                                    continue;
                                }
                                vorWpt.TargetAltitude = int.Parse(parsedFields.ElementAtOrDefault(2));
                                this.route.Add(vorWpt);
                                break;
                            // NDB records follow the same pattern: dropped when no NDB matches,
                            // altitude taken unscaled.
                            case "2":
                                GeoPoint ndbPos = new GeoPoint(Double.Parse(parsedFields.ElementAtOrDefault(3), CultureInfo.InvariantCulture), Double.Parse(parsedFields.ElementAtOrDefault(4), CultureInfo.InvariantCulture));
                                NDB ndb = DataMgr.GetNearestNDB(iden, ndbPos);
                                if (ndb == null)
                                {
                                    continue;
                                }
                                Wpt ndbWpt = new Wpt(ndb);
                                if (ndbWpt == null)
                                {
                                    continue;
                                }
                                ndbWpt.TargetAltitude = int.Parse(parsedFields.ElementAtOrDefault(2));
                                this.route.Add(ndbWpt);
                                break;
                            case "25":
                                GeoPoint airportPos = new GeoPoint(Double.Parse(parsedFields.ElementAtOrDefault(3), CultureInfo.InvariantCulture), Double.Parse(parsedFields.ElementAtOrDefault(4), CultureInfo.InvariantCulture));
                                // Only the first four characters of the identifier are used as the
                                // ICAO code; a shorter identifier makes Substring throw, which
                                // ends the whole import through the catch below.
                                Airport airport = DataMgr.GetAirport(parsedFields.ElementAtOrDefault(1).Substring(0,4));
                                if(airport == null)
                                {
                                    continue;
                                }
                                // The first resolved "25" airport fills an empty departure; each
                                // later one overwrites the destination, so the last one read wins.
                                if (this.DepartureAirport == null)
                                {
                                    this.DepartureAirport = airport;
                                    continue;
                                }
                                else
                                {
                                    this.DestinationAirport = airport;
                                }
 
                                break;
                            default:
                                break;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any parse failure, such as a non-numeric altitude, stops reading the rest of the
                // file; waypoints already added stay in the route.
                classLogger.Error("Exception in ImportFromXPlane10FMSFile(). " + ex.ToString());
            }
            finally
            {
                // The cruise altitude becomes the target altitude of the waypoint with the highest
                // Route_Index; an empty route leaves CruiseAltitude unchanged.
                Wpt RouteEndWpt = this.route.Wpts.OrderBy(o => o.Route_Index).LastOrDefault();
                if (RouteEndWpt != null)
                {
                    this.CruiseAltitude = RouteEndWpt.TargetAltitude;
                }
                parser.Close();
            }
        }

        /// <summary>
        /// Imports a .DFT XML plan: cruise altitude, departure and destination come from single
        /// elements, and the route from every Item element. Each stage has its own try block, so a
        /// failure in one is logged and the later stages still run.
        /// </summary>
        public void ImportFromTFDiFile(string filePath)
        {
            // Runs before the path check, so it happens even when the file is then rejected.
            Clear();
            // Compares the last three characters in upper case, so "plan.dft" passes; problems are
            // reported through ImportErrorMsgs rather than thrown.
            if (System.IO.File.Exists(filePath) == false || filePath.Substring(filePath.Length - 3).ToUpper() != "DFT")
            {
                ImportErrorMsgs.Add("ERROR could not find file: " + filePath + " or it is not a .DFT file in Helpers:FltPlanImportFromTFDi()");
                return;
            }
            XmlDocument dftDoc = new XmlDocument();
            XmlNodeList waypoints;
            try
            {
                dftDoc.Load(filePath);
            }
            catch (Exception ex)
            {
                // Execution continues after a load failure; on the empty document the [0] lookups
                // below return null and their InnerText access throws into their own catch blocks,
                // while the Item loop runs zero times.
                classLogger.Error("Exception loading DFT file: " + ex.ToString());
                MsgBoxResult result = Microsoft.VisualBasic.Interaction.MsgBox("ERROR could not load file: " + filePath + "\nMake sure file exists and it is a .DFT type file\n\n" + ex.Message, MsgBoxStyle.MsgBoxSetForeground);
            }
            try
            {
                // Uses only the first LevelFlight element and writes the cruiseAltitude field
                // directly; empty text reaches int.Parse, whose exception is logged, leaving the
                // value unchanged.
                string cruiseAltitude = dftDoc.GetElementsByTagName("LevelFlight")[0].InnerText;
                if (cruiseAltitude != null)
                {
                    this.cruiseAltitude = int.Parse(cruiseAltitude);
                }
                else
                {
                    this.cruiseAltitude = 0;
                }
            }
            catch(Exception ex)
            {
                classLogger.Error("Exception converting DFT cruiseAltitude to Int: " + ex.ToString());
            }
            try
            {
                // A missing ADEP element throws before ADES is read, so neither airport is set.
                string depAirport = dftDoc.GetElementsByTagName("ADEP")[0].InnerText;
                if(!String.IsNullOrEmpty(depAirport))
                {
                    DepartureAirport = DataMgr.GetAirport(depAirport);
                }
                string destAirport = dftDoc.GetElementsByTagName("ADES")[0].InnerText;
                if (!String.IsNullOrEmpty(destAirport))
                {
                    DestinationAirport = DataMgr.GetAirport(destAirport);
                }
            }
            catch (Exception ex)
            {
                classLogger.Error("Exception getting DFT depart/dest airports: " + ex.ToString());
            }
            // Collects Item elements from anywhere in the document, in document order, which
            // becomes the route order.
            waypoints = dftDoc.GetElementsByTagName("Item");

            try
            {
                // Missing attributes make .Value throw on null; the single catch then stops
                // processing every remaining item, keeping those already added.
                foreach (XmlNode _waypoint in waypoints)
                {
                    // EnRoute items use the Ident, Latitude and Longitude attributes; other types
                    // use Code, Lat and Lon, and SID items are skipped entirely.
                    string wptType = _waypoint.Attributes["Type"].Value;

                    if (wptType == "EnRoute")
                    {
                        string Identifier = _waypoint.Attributes["Ident"].Value;
                        string lat = _waypoint.Attributes["Latitude"].Value;
                        string lon = _waypoint.Attributes["Longitude"].Value;
                        GeoPoint gPT = new GeoPoint(Double.Parse(lat), Double.Parse(lon));
                        // EnRoute fixes take the nearest database match with no distance limit and
                        // carry the airway name from viaName; unmatched identifiers are dropped.
                        NavFix ap = DataMgr.GetNearestNavFix(Identifier, gPT);
                        if (ap != null)
                        {
                            Wpt airport = new Wpt(ap)
                            {
                                viaName = _waypoint.Attributes["viaName"].Value,
                                ViaType = RouteVia.viaAirway
                            };

                            this.route.Add(airport);
                        }
                    }
                    else if (wptType != "SID")
                    {
                        string Identifier = _waypoint.Attributes["Code"].Value;
                        string lat = _waypoint.Attributes["Lat"].Value;
                        string lon = _waypoint.Attributes["Lon"].Value;
                        GeoPoint gPT = new GeoPoint(Double.Parse(lat), Double.Parse(lon));
                        

                        if (wptType == "Airport")
                        {
                            // Airport items are added as direct-leg waypoints; unknown codes are
                            // skipped.
                            Airport ap = DataMgr.GetAirport(Identifier);
                            if(ap == null)
                            {
                                continue;
                            }
                            Wpt airport = new Wpt(ap)
                            {
                                ViaType = RouteVia.viaDirect
                            };

                            this.route.Add(airport);
                        }
                        else if (wptType == "VOR" || wptType == "NDB")
                        {
                            // VOR and NDB items are both looked up as nav fixes nearest the given
                            // position, with no distance limit.
                            NavFix ap = DataMgr.GetNearestNavFix(Identifier, gPT);
                            if (ap == null)
                            {
                                continue;
                            }
                            Wpt navfix = new Wpt(ap)
                            {
                                ViaType = RouteVia.viaDirect
                            };

                            this.route.Add(navfix);
                        }
                        else if (wptType == "Other")
                        {
                            // "Other" items are user waypoints built from the file coordinates
                            // with no database lookup.
                            Wpt navfix = new Wpt
                            {
                                Identifier = Identifier,
                                Name = "DFT Created",
                                Position = gPT
                            };
                            navfix.ViaType = RouteVia.viaDirect;

                            this.route.Add(navfix);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                classLogger.Error("Exception processing DFT ROUTE waypoints: " + ex.ToString());
            }

        }


        /// <summary>
        /// Imports a .PLN XML plan by walking parallel element lists, using the waypoint's index to
        /// choose departure, destination or route entry. The load and parsing steps are not wrapped
        /// in try blocks, so their exceptions reach the caller.
        /// </summary>
        public void ImportFromPlanGFile(string filePath)
        {
            Clear();
            if (System.IO.File.Exists(filePath) == false || filePath.Substring(filePath.Length - 3).ToUpper() != "PLN")
            {
                ImportErrorMsgs.Add("ERROR could not find file: " + filePath + " or it is not a .DFT file in Helpers:FltPlanImportFromTFDi()");
                return;
            }
            XmlDocument dftDoc = new XmlDocument();
            dftDoc.Load(filePath);
            // The lists are paired by index, so every waypoint needs exactly one of each element;
            // a waypoint missing, say, its ATCAirway element shifts later values onto the wrong
            // waypoints.
            XmlNodeList typeList = dftDoc.GetElementsByTagName("ATCWaypointType");
            XmlNodeList idList = dftDoc.GetElementsByTagName("ATCWaypoint");
            XmlNodeList deltaHeightList = dftDoc.GetElementsByTagName("DeltaHeight");
            XmlNodeList latList = dftDoc.GetElementsByTagName("Lat");
            XmlNodeList lonList = dftDoc.GetElementsByTagName("Lon");
            XmlNodeList airwayNameList = dftDoc.GetElementsByTagName("ATCAirway");
            for (int i = 0; i <= typeList.Count - 1; i++)
            {
                string wptID = idList.Item(i).Attributes["id"].Value;
                // Val reads the leading number and yields 0 for text without one, so a bad
                // DeltaHeight does not throw; the cast below truncates, e.g. 3500.7 becomes 3500.
                double targetHeight = Conversion.Val(deltaHeightList.Item(i).InnerText);
                string waypointType = typeList.Item(i).InnerText;
                // Waypoint types with no case here are ignored.
                switch (waypointType)
                {
                    case "Airport":
                        // The first waypoint fills the departure and the last the destination,
                        // either staying null if the lookup fails; airports between them become
                        // route waypoints.
                        if (i == 0)
                        {
                            DepartureAirport = DataMgr.GetAirport(wptID);
                        }
                        else if (i == typeList.Count - 1)
                        {
                            DestinationAirport = DataMgr.GetAirport(wptID);
                        }
                        else
                        {
                            Airport ap = DataMgr.GetAirport(wptID);
                            if (ap == null)
                            {
                                continue;
                            }
                            Wpt airportWpt = new Wpt(ap);
                            if (airportWpt != null)
                            {
                                airportWpt.TargetAltitude = (int)targetHeight;
                            }
                            this.route.Add(airportWpt);
                        }
                        break;
                    case "VOR":
                        // The VOR's ATCAirway text must hold a parenthesised frequency followed by
                        // a space, e.g. "XYZ (113.40 MHz)": the text after "(" is cut at the first
                        // space to give "113.40", and the text before " (" gives the name "XYZ";
                        // text without these throws.
                        GeoPoint vorPos = new GeoPoint(Double.Parse(latList[i].InnerText), Double.Parse(lonList[i].InnerText));
                        VOR vor = DataMgr.GetNearestVOR(wptID, vorPos);
                        string freqData = airwayNameList[i].InnerText;
                        double freq;
                        freqData = freqData.Substring(freqData.IndexOf("(") + 1);
                        freqData = freqData.Substring(0, freqData.IndexOf(" "));
                        // When the frequency does not parse, freq stays 0.
                        bool gotFreq = Double.TryParse(freqData, out freq);

                        string vorName = airwayNameList[i].InnerText;
                        vorName = vorName.Substring(0, vorName.IndexOf("(") - 1);
                        // With no VOR within 0.5, a low VOR is built from the file data, keeping
                        // the MagVar of a farther match if one was found and null otherwise.
                        if (vor == null || (vor != null && vorPos.DistanceTo(vor.Position) > .5))
                        {
                            vor = new VOR()
                            {
                                Identifier = wptID,
                                Name = vorName,
                                Frequency = freq,
                                Type = VORType.VOR_Low,
                                Position = vorPos,
                                MagVar = vor?.MagVar
                            };
                        }
                        Wpt vorWpt = new Wpt(vor);
                        if (vorWpt != null)
                        {
                            vorWpt.TargetAltitude = (int)targetHeight;
                        }
                        this.route.Add(vorWpt);
                        break;
                    case "NDB":
                        GeoPoint ndbPos = new GeoPoint(Double.Parse(latList[i].InnerText), Double.Parse(lonList[i].InnerText));
                        // Unmatched NDBs are skipped; unlike VORs and intersections, a match at
                        // any distance is accepted.
                        NDB ndb = DataMgr.GetNearestNDB(wptID, ndbPos);
                        if (ndb == null)
                        {
                            continue;
                        }
                        Wpt ndbWpt = new Wpt(ndb);
                        if (ndbWpt != null)
                        {
                            ndbWpt.TargetAltitude = (int)targetHeight;
                        }
                        this.route.Add(ndbWpt);
                        break;
                    case "Intersection":
                        GeoPoint fixPos = new GeoPoint(Double.Parse(latList[i].InnerText), Double.Parse(lonList[i].InnerText));
                        NavFix navFix = DataMgr.GetNearestNavFix(wptID, fixPos);
                        // Same rule as for VORs: a fix more than 0.5 away is replaced by a named
                        // fix at the file position, keeping the distant match's MagVar.
                        if (navFix == null || (navFix != null && fixPos.DistanceTo(navFix.Position) > .5))
                        {
                            navFix = new NavFix()
                            {
                                Identifier = wptID,
                                Type = NavFixType.Named,
                                Position = fixPos,
                                MagVar = navFix?.MagVar
                            };
                        }

                        Wpt fixWpt = new Wpt(navFix);
                        if (fixWpt != null)
                        {
                            fixWpt.TargetAltitude = (int)targetHeight;
                        }
                        this.route.Add(fixWpt);
                        break;
                }
            }
        }

    }
}
