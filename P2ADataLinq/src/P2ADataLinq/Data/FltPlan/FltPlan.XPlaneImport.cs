/*
 * Loads a flight plan into this FltPlan from a file on disk, either a P2A file whose whole text is
 * restored from XML or an X-Plane FMS text file. For FMS files, ImportFromXPlaneFMSFile clears the
 * plan, reads the second line to choose a format, and hands the path to the X-Plane 11 reader
 * below or to the X-Plane 10 reader. The X-Plane 11 reader reads space-delimited lines keyed by
 * their first token. Header keywords collect the airports, runways and procedure names into
 * locals. Numeric record codes build Wpt objects that are appended to Route, either as direct legs
 * or by expanding a named airway through AddAirway. After the last line, the SID, STAR and
 * approach are resolved against the airports and cruiseAltitude is taken from the highest waypoint
 * altitude; problems become ImportErrorMsgs entries or classLogger errors rather than exceptions.
 */
using System;
using System.Globalization;
using System.Linq;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using Newtonsoft.Json;
using System.Windows;
using HtmlAgilityPack;
using System.Windows.Forms;
using NLog;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase

    {
        /// <summary>
        /// Replaces the plan with one read from a P2A file. The path is accepted when the file
        /// exists and its last three characters are "P2A" in any case, so "route.p2a" passes.
        /// Nothing is thrown to the caller: a rejected path is reported through ImportErrorMsgs,
        /// and a failed restore is reported in a message box.
        /// </summary>
        public void ImportFromP2AvbfFile(string filePath)
        {
            // Clear runs before the path check, so a rejected path still leaves the plan in the
            // state Clear produces rather than holding the previous plan.
            Clear();

            // Make sure the file exists.
            if (!File.Exists(filePath) || filePath.Substring(filePath.Length - 3).ToUpper() != "P2A")
            {
                // The method just returns after this, so a caller must look at ImportErrorMsgs to
                // learn that nothing was loaded.
                ImportErrorMsgs.Add("File: " +  filePath + " is not a valid P2A av6 flight plan file.");
                return;
            }

            // FileShare.ReadWrite lets the file be opened even while another process has it open
            // for writing.
            StreamReader fltReader = new StreamReader(new FileStream(filePath,
                                  FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

            try
            {
                // The whole file is read into one string and handed to the XML restore in a single
                // call.
                RestoreFromP2Av2XMLString(fltReader.ReadToEnd());
                // Change notifications for the two ICAO properties are raised after the restore so
                // anything bound to them picks up the new airports.
                Data_NotifyPropertyChanged("DepartureAirportICAO", "");
                Data_NotifyPropertyChanged("DestinationAirportICAO", "");
                return;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown from the restore, is shown in a modal
                // WinForms message box with its full text, and the method returns normally.
                System.Windows.Forms.MessageBox.Show("FltPlan Import: Error: " + ex.ToString(), "FltPlan Import", System.Windows.Forms.MessageBoxButtons.OK);
                return;
            }
            finally
            {
                // The finally block closes the reader on the success path and on the error path
                // alike.
                fltReader.Close();
                fltReader.Dispose();
            }

        }

        /// <summary>
        /// Entry point for X-Plane FMS files: clears the plan, checks the extension, sets Name,
        /// peeks at the version line and delegates to the matching reader, which then reopens the
        /// file from the start.
        /// </summary>
        public void ImportFromXPlaneFMSFile(string filePath)
        {
            // This is the only Clear on the FMS path, because ImportFromXPlane11FMSFile appends to
            // Route without clearing it first.
            Clear();

            // Make sure the file exists.
            if (!File.Exists(filePath) || filePath.Substring(filePath.Length - 3).ToUpper() != "FMS")
            {
                // Same rejection as the P2A import: only a message is added and no reader runs.
                ImportErrorMsgs.Add("File: " +  filePath + " is not a valid P2A av6 flight plan file.");
                return;
            }
            FileInfo fi = new FileInfo(filePath);
            // Name is the file name with its last four characters removed, so "KSEA-KPDX.fms"
            // gives "KSEA-KPDX".
            Name = fi.Name.Substring(0, fi.Name.Length - 4);

            
            // With a single space as the delimiter, runs of spaces produce empty fields, and the
            // Where filters below drop them.
            TextFieldParser parser = new TextFieldParser(filePath) { TextFieldType = FieldType.Delimited, Delimiters = new string[] { " " } };
            // The first line is read only to skip past it; its content is not checked.
            parser.ReadFields();
            // These are the tokens of the second line, with empty and whitespace fields removed,
            // and they decide which reader gets the file.
            var strLine = parser.ReadFields().Where(s => !String.IsNullOrWhiteSpace(s));
            // A second line of "1100 Version" (as X-Plane 11 writes it, after "I" or "A") or "I 1100"
            // selects the X-Plane 11 reader; every other file goes to the X-Plane 10 reader.
            if(strLine.Count() == 2)
            {
                // The first token is compared case-sensitively and the second in lower case, so
                // "1100 Version", "I 1100" and "I VERSION" all match, while "1000 Version" or a
                // line with three tokens does not.
                if(strLine.ElementAtOrDefault(0) ==  "I" || strLine.ElementAtOrDefault(0) == "1100")
                {
                    if( strLine.ElementAtOrDefault(1).ToLower() == "1100" || strLine.ElementAtOrDefault(1).ToLower() == "version")
                    {
                        // The parser is closed before delegating because the chosen reader opens
                        // its own parser on the same file.
                        parser.Close();
                        parser.Dispose();
                        ImportFromXPlane11FMSFile(filePath);
                        return;
                    }


                }
            }

            parser.Close();
            parser.Dispose();

            // Every file that fails the version test above ends up here.
            ImportFromXPlane10FMSFile(filePath);
        }

        /// <summary>
        /// Reads an X-Plane 11 FMS file line by line into Route and the procedure properties. It
        /// does not call Clear, so when it is called directly the waypoints are appended to
        /// whatever Route already holds.
        /// </summary>
        public void ImportFromXPlane11FMSFile(string filePath)
        {

            FileInfo fi = new FileInfo(filePath);
            Name = fi.Name.Substring(0, fi.Name.Length - 4);

            // This parser starts from the first line, so the header lines also go through the
            // switch and fall to its default branch unless their first token matches a case.
            TextFieldParser parser = new TextFieldParser(filePath) { TextFieldType = FieldType.Delimited, Delimiters = new string[] { " " } };
            try
            {
                // These locals only gather the procedure parts while lines are read. They are
                // resolved after the loop, so a SID line can come before or after its DEP_RWY
                // line.
                string SidTrans = "";
                string DestTrans = "";
                string SidStr = "";
                string DepRunway = "";
                string StarStr = "";
                string ApprStr = "";
                string DestRunway = "";
                string ApprVars = "";
                while (!parser.EndOfData)
                {

                    // Empty tokens are removed first, so the index positions used below count only
                    // non-blank fields, however many spaces separate them.
                    var strLine = parser.ReadFields().Where(s => !String.IsNullOrWhiteSpace(s));
                    // A line with only one token carries no identifier and is skipped.
                    if (strLine.Count() > 1)
                    {
                        string loc = strLine.ElementAtOrDefault(1);
                        string via = "";
                        if (strLine.Count() > 2)
                        { 
                            // "DCT" and "DRCT" leave via empty, and the record cases treat an
                            // empty via the same way as "DIRECT", giving a direct leg.
                            if (strLine.ElementAtOrDefault(2) != "DCT" && strLine.ElementAtOrDefault(2) != "DRCT")
                            {
                                // For a line like "11 ABCDE UL607 35000 ...", via becomes "UL607"
                                // and the fix is later joined to the previous waypoint along that
                                // airway.
                                via = strLine.ElementAtOrDefault(2);
                            }
                        }
                        // The first token chooses the case, and the match is case-sensitive.
                        string typ = strLine.ElementAtOrDefault(0);
                        switch (typ)
                        {

                            // The airport is looked up by its ICAO code; the departure and
                            // destination airports are needed for the procedure lookups after the
                            // loop.
                            case "ADEP": { if (!string.IsNullOrEmpty(loc)) { DepartureAirport = DataMgr.GetAirport(strLine.ElementAtOrDefault(1)); }; break; } // have a departure airport
                            case "ADES": { if (!string.IsNullOrEmpty(loc)) { DestinationAirport = DataMgr.GetAirport(strLine.ElementAtOrDefault(1)); } ; break; } // have a destination airport
                            // Both spellings fill the same local; if the keyword appears more than
                            // once, the last line wins.
                            case "SID_TRANS": case "SIDTRANS": { SidTrans = strLine.ElementAtOrDefault(1); break; } // SID Entry Transition 
                            case "SID": { SidStr = strLine.ElementAtOrDefault(1); break; } // SID
                            case "DEP_RWY": case "DEPRWY": { DepRunway = strLine.ElementAtOrDefault(1); break; } // Departure runway
                            case "DEST_RWY": case "DESRWY": { DestRunway = strLine.ElementAtOrDefault(1); break; } // Destination runway 
                            case "STAR_TRANS": case "STARTRANS": { DestTrans = strLine.ElementAtOrDefault(1); break; } // STAR Exit Transition
                            case "STAR": { StarStr = strLine.ElementAtOrDefault(1); break; } // STAR
                            // "APP_RWY" and "APP" both set the approach name that is resolved
                            // after the loop.
                            case "APP_RWY": case "APP": { ApprStr = strLine.ElementAtOrDefault(1); break; } // Approach
                            case "APP_TRANS": case "APPTRANS": {ApprVars = strLine.ElementAtOrDefault(1); break; } // Approach transition 

                            // Airport record: Identifier, Via, Altitude.
                            case "1": 
                                {
                                    // origin airport ... ignore. We do this with ICAO from the Nav
                                    string st1 = strLine.ElementAtOrDefault(1) ?? "";
                                    // An airport equal to the departure or destination ICAO is not
                                    // added as a waypoint. This only works when the ADEP or ADES
                                    // line came before this record in the file, because those
                                    // properties are set as lines are read.
                                    string st2 = DepartureAirportICAO ?? "";
                                    if (st1 == st2) { break;}

                                    string st3 = strLine.ElementAtOrDefault(1) ?? "";
                                    string st4 = DestinationAirportICAO ?? "";
                                    if (st3 == st4) { break;}

                                    // Any other airport on the route becomes a waypoint built from
                                    // its database entry.
                                    P2ADataLinq.DataModel.Airport ndb = DataMgr.GetAirport(strLine.ElementAtOrDefault(1));
                                    if (ndb != null)
                                    {
                                        Wpt newWpt = null;
                                        // Unlike the other record types, this altitude goes
                                        // through int.Parse in the current culture and is not
                                        // multiplied by 100, so "35000" stays 35000 and a value
                                        // such as "1500.0" throws, which ends the whole import
                                        // through the outer catch.
                                        newWpt = new Wpt(ndb) { TargetAltitude = int.Parse(strLine.ElementAtOrDefault(3)) };
                                        // An empty via or "DIRECT" in any case gives a direct leg
                                        // appended straight to Route.
                                        if (via.ToUpper() == "" || via.ToUpper() == "DIRECT")
                                        {
                                            newWpt.ViaType = RouteVia.viaDirect;
                                            this.Route.Add(newWpt);

                                        }
                                        else
                                        {
                                            // The airway leg runs from the waypoint currently last
                                            // in Route to the new one.
                                            Wpt last = this.Route.Last();
                                            // We have a name for the airway that we are using
                                            try
                                            {
                                                // The airway is found by its name and the
                                                // identifiers of both ends. On success only the two
                                                // Fix values go to AddAirway, and that call extends
                                                // the route instead of the Route.Add used elsewhere.
                                                P2ADataLinq.DataModel.Airway awys = DataMgr.GetAirway(via, last.Identifier, newWpt.Identifier);
                                                if (awys != null)
                                                {
                                                    // Worked, add it as will all the other proper Wpts
                                                    AddAirway(last.Fix, newWpt.Fix, awys);
                                                }
                                                else
                                                {
                                                    // Go direct ... But we have the data ready
                                                    newWpt.ViaType = RouteVia.viaAirway;
                                                    // When no such airway is known, the waypoint is
                                                    // still added and marked as an airway leg, with via
                                                    // "J80" stored as "J80 (N/A)", and a warning records
                                                    // the missing segment.
                                                    newWpt.viaName = via + " (N/A)";
                                                    this.Route.Add(newWpt);

                                                    ImportErrorMsgs.Add("Import Warning: Airway " + via + " is not found between " + last.Identifier + "-" + newWpt.Identifier);
                                                }
                                            } catch (Exception ex)  
                                            {
                                                // An exception during the airway step is only logged
                                                // and this waypoint is dropped, but the loop goes on
                                                // with the next line. The log text names the X-Plane
                                                // 10 reader even though it comes from this one.
                                                classLogger.Error("FltPlan Import ImportFromXPlane10FMSFile: Error: " + ex.ToString());
                                            }

                                        }
                                    }
                                    break;
                                }
                            // NDB record; fields 4 and 5 are latitude and longitude, parsed with
                            // the invariant culture so a decimal point works under any locale.
                            case "2":
                                {
                                    // NDB ... Identifier, Via, Altitude, Lat, Lon
                                    GeoPoint ndbPos = new GeoPoint(double.Parse(strLine.ElementAtOrDefault(4), CultureInfo.InvariantCulture), double.Parse(strLine.ElementAtOrDefault(5), CultureInfo.InvariantCulture));
                                    // The beacon is chosen by identifier together with the
                                    // position from the file, so the lookup depends on both.
                                    P2ADataLinq.DataModel.NDB ndb = DataMgr.GetNearestNDB(loc, ndbPos);

                                    if (ndb != null)
                                    {
                                        // The altitude is parsed as a double and then truncated,
                                        // so "3500.7" becomes 3500.
                                        Wpt newWpt = new Wpt(ndb) { TargetAltitude = (int)double.Parse(strLine.ElementAtOrDefault(3), CultureInfo.InvariantCulture) };
                                        if (newWpt != null)
                                        {
                                            // Altitudes below 1000 are taken as hundreds of feet:
                                            // 350 becomes 35000, and 0 stays 0.
                                            if (newWpt.TargetAltitude < 1000) { newWpt.TargetAltitude *= 100; }
                                            // When the database entry has no position, the
                                            // position from the file is used so the waypoint can
                                            // still be placed.
                                            if (newWpt.Position.IsEmpty) { newWpt.Position = ndbPos; }
                                            if (via.ToUpper() == "DIRECT" || via.ToUpper() == "")
                                            {
                                                newWpt.ViaType = RouteVia.viaDirect;
                                                // add a NDB on to the route
                                                this.Route.Add(newWpt);
                                            }
                                            else
                                            {
                                                // The airway handling is the same as in the airport
                                                // case: expand through AddAirway, or add the point
                                                // marked "(N/A)" with a warning, or log and skip it
                                                // on an exception.
                                                Wpt last = this.Route.Last();
                                                try
                                                {
                                                    P2ADataLinq.DataModel.Airway awys = DataMgr.GetAirway(via, last.Identifier, newWpt.Identifier);
                                                    if (awys != null)
                                                    {
                                                        // Worked, add it as will all the other proper Wpts
                                                        AddAirway(last.Fix, newWpt.Fix, awys);
                                                    }
                                                    else
                                                    {
                                                        // Go direct ... But we have the data ready
                                                        newWpt.ViaType = RouteVia.viaAirway;
                                                        newWpt.viaName = via + " (N/A)";
                                                        this.Route.Add(newWpt);

                                                        ImportErrorMsgs.Add("Import Warning: Airway " + via + " is not found between " + last.Identifier + "-" + newWpt.Identifier);
                                                    }
                                                } catch (Exception ex)
                                                {
                                                    classLogger.Error("FltPlan Import ImportFromXPlane10FMSFile: Error: " + ex.ToString());
                                                }
                                            }

                                        }
                                    }
                                    break;
                                }
                            case "3":
                                {
                                    // VOR ... Identifier, Via, Altitude, Lat, Lon
                                    GeoPoint vorPos = new GeoPoint(double.Parse(strLine.ElementAtOrDefault(4), CultureInfo.InvariantCulture), double.Parse(strLine.ElementAtOrDefault(5), CultureInfo.InvariantCulture));
                                    // VOR record, handled like the NDB case: look up by identifier
                                    // and file position, truncate the altitude, scale values below
                                    // 1000 by 100, then add it as a direct or airway leg.
                                    P2ADataLinq.DataModel.VOR vor = DataMgr.GetNearestVOR(loc, vorPos);

                                    if (vor != null)
                                    {
                                        Wpt newWpt = new Wpt(vor);
                                        if (newWpt != null)
                                        {
                                            // Here the altitude is set after construction, but it
                                            // is parsed and truncated the same way as in the NDB
                                            // case.
                                            newWpt.TargetAltitude = (int)double.Parse(strLine.ElementAtOrDefault(3), CultureInfo.InvariantCulture);
                                            if (newWpt.TargetAltitude < 1000) { newWpt.TargetAltitude *= 100; }
                                            if (newWpt.Position.IsEmpty) { newWpt.Position = vorPos; }
                                            if (via.ToUpper() == "DIRECT" || via.ToUpper() == "")
                                            {
                                                newWpt.ViaType = RouteVia.viaDirect;
                                                this.Route.Add(newWpt);
                                            }
                                            else
                                            {
                                                Wpt last = this.Route.Last();
                                                try
                                                {
                                                    P2ADataLinq.DataModel.Airway awys = DataMgr.GetAirway(via, last.Identifier, newWpt.Identifier);
                                                    if (awys != null)
                                                    {
                                                        // Worked, add it as will all the other proper Wpts
                                                        AddAirway(last.Fix, newWpt.Fix, awys);
                                                    }
                                                    else
                                                    {
                                                        // Go direct ... But we have the data ready
                                                        newWpt.ViaType = RouteVia.viaAirway;
                                                        newWpt.viaName = via + " (N/A)";
                                                        this.Route.Add(newWpt);

                                                        ImportErrorMsgs.Add("Import Warning: Airway " + via + " is not found between " + last.Identifier + "-" + newWpt.Identifier);
                                                    }
                                                } catch (Exception ex)
                                                {
                                                    classLogger.Error("FltPlan Import ImportFromXPlane10FMSFile: Error: " + ex.ToString());
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }
                            case "11":
                                {
                                    // Fix ... Identifier, Via, Altitude, Lat, Lon; a 7 character identifier is a LOC
                                    GeoPoint locPos = new GeoPoint(double.Parse(strLine.ElementAtOrDefault(4), CultureInfo.InvariantCulture), double.Parse(strLine.ElementAtOrDefault(5), CultureInfo.InvariantCulture));

                                    // A seven-character identifier goes to
                                    // GetWptFromLOCIdentifier. This path reads no altitude from
                                    // the file and does not use the file position.
                                    if (loc.Length == 7)
                                    {
                                        // When the identifier does not resolve, the record is
                                        // dropped without a warning.
                                        Wpt locWpt = GetWptFromLOCIdentifier(loc);
                                        if (locWpt != null)
                                        {
                                            if (via.ToUpper() == "DIRECT" || via.ToUpper() == "")
                                            {
                                                locWpt.ViaType = RouteVia.viaDirect;
                                                this.Route.Add(locWpt);
                                            }
                                            else
                                            {
                                                Wpt last = this.Route.Last();
                                                try
                                                {
                                                    P2ADataLinq.DataModel.Airway awys = DataMgr.GetAirway(via, last.Identifier, locWpt.Identifier);
                                                    if (awys != null)
                                                    {
                                                        // Worked, add it as will all the other proper Wpts
                                                        AddAirway(last.Fix, locWpt.Fix, awys);
                                                    }
                                                    else
                                                    {
                                                        // Go direct ... But we have the data ready
                                                        locWpt.ViaType = RouteVia.viaAirway;
                                                        locWpt.viaName = via + " (N/A)";
                                                        this.Route.Add(locWpt);

                                                        ImportErrorMsgs.Add("Import Warning: Airway " + via + " is not found between " + last.Identifier + "-" + locWpt.Identifier);
                                                    }
                                                } catch (Exception ex)  
                                                {
                                                    classLogger.Error("FltPlan Import ImportFromXPlane10FMSFile: Error: " + ex.ToString());
                                                }
                                            }
                                        }
                                    }
                                    else  
                                    {
                                        // Use the known fix when it is close enough, otherwise a named one at the given position
                                        P2ADataLinq.DataModel.NavFix fix = DataMgr.GetNearestNavFix(loc, locPos);
                                        // A database fix is used only when it lies within 0.5 of
                                        // the file position, in DistanceTo's units. If the nearest
                                        // match is 0.8 away, or there is none, a Named fix is made
                                        // at the file position with MagVar 0, so the route still
                                        // follows the file's coordinates.
                                        if (fix == null || locPos.DistanceTo(fix.Position) > 0.5)
                                        {
                                            fix = new P2ADataLinq.DataModel.NavFix()
                                            {
                                                Identifier = strLine.ElementAtOrDefault(1),
                                                Type = NavFixType.Named,
                                                Position = locPos,
                                                MagVar = 0
                                            };
                                        }

                                        // The fix altitude is parsed and truncated like those of
                                        // the NDB and VOR records.
                                        Wpt locWpt = new Wpt(fix)
                                        { TargetAltitude = (int)double.Parse(strLine.ElementAtOrDefault(3), CultureInfo.InvariantCulture) };
                                        // The same hundreds-of-feet rule applies: 180 becomes
                                        // 18000.
                                        if (locWpt.TargetAltitude < 1000) { locWpt.TargetAltitude *= 100; }
                                        if (via.ToUpper() == "DIRECT" || via.ToUpper() == "")
                                        {
                                            locWpt.ViaType = RouteVia.viaDirect;
                                            this.Route.Add(locWpt);
                                        }
                                        else
                                        {
                                            Wpt last = this.Route.Last();
                                            try
                                            {
                                                P2ADataLinq.DataModel.Airway awys = DataMgr.GetAirway(via, last.Identifier, locWpt.Identifier);
                                                if (awys != null)
                                                {
                                                    // Worked, add it as will all the other proper Wpts
                                                    AddAirway(last.Fix, locWpt.Fix, awys);
                                                }
                                                else
                                                {
                                                    // Go direct ... But we have the data ready
                                                    locWpt.ViaType = RouteVia.viaAirway;
                                                    locWpt.viaName = via + " (N/A)";
                                                    this.Route.Add(locWpt);

                                                    ImportErrorMsgs.Add("Import Warning: Airway " + via + " is not found between " + last.Identifier + "-" + locWpt.Identifier);
                                                }
                                            } catch (Exception ex)  
                                            {
                                                classLogger.Error("FltPlan Import ImportFromXPlane10FMSFile: Error: " + ex.ToString());
                                            }
                                        }
                                    }

                                    break;
                                }
                            // Lat/lon waypoint record: no database lookup is made, and the Wpt
                            // takes its identifier and position straight from the file.
                            case "28":
                                {
                                    // Waypoint given by position ... Identifier, Via, Altitude, Lat, Lon
                                    GeoPoint fixPosition = new GeoPoint(double.Parse(strLine.ElementAtOrDefault(4), CultureInfo.InvariantCulture), double.Parse(strLine.ElementAtOrDefault(5), CultureInfo.InvariantCulture));
                                    // As in the airport case, the altitude here uses int.Parse in
                                    // the current culture, so a value with a decimal point throws
                                    // and the outer catch ends the import.
                                    Wpt newWpt = new Wpt()
                                    {
                                        Identifier = strLine.ElementAtOrDefault(1),
                                        TargetAltitude = int.Parse(strLine.ElementAtOrDefault(3)),
                                        Position = fixPosition
                                    };

                                    // After parsing, the altitude gets the same below-1000 scaling
                                    // as the other records.
                                    if (newWpt.TargetAltitude < 1000) { newWpt.TargetAltitude *= 100; }
                                    if (via.ToUpper() == "DIRECT" || via.ToUpper() == "")
                                    {
                                        newWpt.ViaType = RouteVia.viaDirect;
                                        this.Route.Add(newWpt);
                                    }
                                    else
                                    {
                                        Wpt last = this.Route.Last();
                                        try
                                        {
                                            P2ADataLinq.DataModel.Airway awys = DataMgr.GetAirway(via, last.Identifier, newWpt.Identifier);
                                            if (awys != null)
                                            {
                                                // Worked, add it as will all the other proper Wpts
                                                AddAirway(last.Fix, newWpt.Fix, awys);
                                            }
                                            else
                                            {
                                                // Go direct ... But we have the data ready
                                                newWpt.ViaType = RouteVia.viaAirway;
                                                newWpt.viaName = via + " (N/A)";
                                                this.Route.Add(newWpt);

                                                ImportErrorMsgs.Add("Import Warning: Airway " + via + " is not found between " + last.Identifier + "-" + newWpt.Identifier);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            classLogger.Error("FltPlan Import ImportFromXPlane10FMSFile: Error: " + ex.ToString());
                                        }
                                    }
                                    break;
                                }
       
                            // Header lines and any record codes not listed above are ignored.
                            default: { break; }
                        }
                    }
                }
                // Look up the SID 
                if (!string.IsNullOrEmpty(SidStr))
                {
                    // The SID is resolved against the departure airport with the collected runway
                    // and entry transition. A lookup that returns null only adds a warning and
                    // leaves the route as it is.
                    ActiveSID = DepartureAirport.GetSID(SidStr, DepRunway, SidTrans);
                    if (ActiveSID == null)
                    {
                        ImportErrorMsgs.Add("Warning: SID " + SidStr + " not found .. ignoring");
                    }
                }
                // And STARs 
                if(!string.IsNullOrEmpty(StarStr))
                {
                    // The STAR is resolved against the destination airport using the destination
                    // runway and the STAR transition collected from the file.
                    ActiveSTAR = DestinationAirport.GetSTAR(StarStr, DestRunway, DestTrans);
                    if (ActiveSTAR == null)
                    {
                        ImportErrorMsgs.Add("Warning: STAR " + StarStr + " not found .. ignoring");
                    }
                }
                // And Approach 
                if(!string.IsNullOrEmpty(ApprStr))
                {
                    // The approach uses only its name and the APP_TRANS value; the destination
                    // runway does not enter this lookup.
                    ActiveApproach = DestinationAirport.GetApproach(ApprStr, ApprVars);
                    if (ActiveApproach == null)
                    {
                        ImportErrorMsgs.Add("Warning: Approach " + ApprStr + " not found .. ignoring");
                    }
                }
            }
            catch (Exception ex) 
            {
                // A parse error or other exception stops reading at that line and is only logged.
                // Waypoints and procedures set before it stay in the plan, and ImportErrorMsgs
                // gets no entry for it.
                classLogger.Error("FltPlan Import ImportFromXPlane11FMSFile: Error: " + ex.ToString()); 
            }
            finally
            {
                // The parser is closed whether the loop finished or was stopped by an exception.
                parser.Close();
                parser.Dispose();
            }
            // The cruise altitude step runs even after a failed read, using whatever waypoints
            // were added.
            if (this.Route.Count() > 0)
            {
                // The cruise altitude is the highest TargetAltitude in the route, so waypoints at
                // 5000, 35000 and 12000 give 35000.
                int maxAlt = this.Route.Wpts.Select(s => s.TargetAltitude).Max();
                // When every waypoint has altitude 0 or less, cruiseAltitude is left as it was.
                if (maxAlt > 0)
                {
                    cruiseAltitude = maxAlt;
                }
            }
        }
    }
}
