/*
 * Loads a flight plan into this FltPlan from either a P2A flightplan file or an X-Plane FMS text
 * file. The public entry points call Clear, check that the file exists and has the expected
 * three-letter extension, and report a bad path through ImportErrorMsgs instead of throwing. For
 * FMS files, the second line decides the parser: "1100 version" goes to the X-Plane 11 parser and
 * anything else goes to the X-Plane 10 one. The X-Plane 11 parser reads the file line by line,
 * adding waypoints to route either directly or through AddAirway and collecting procedure names as
 * it goes. After the last line it resolves the SID, STAR and approach, then sets cruiseAltitude
 * from the highest waypoint altitude.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Linq;
using System.Xml.Linq;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        #region METHODS

        /// <summary>
        /// Reads the whole file into one string and hands it to RestoreFromP2Av2XMLString. Only
        /// after that succeeds does it raise change notifications for Type and route, passing its
        /// own name as the second argument.
        /// </summary>
        public void ImportFromP2AvbfFile(string filePath)
        {
            // Clear runs before the path is checked, so whatever it resets is reset even when the
            // import is then rejected.
            Clear();
            // first try to open the file
            if (!System.IO.File.Exists(filePath) || filePath.Substring(filePath.Length - 3).ToUpper() != "P2A")
            {
                // The extension test upper-cases the last three characters, so "route.p2a" and
                // "ROUTE.P2A" both pass. A failure here only adds a message and does not throw.
                ImportErrorMsgs.Add("Failed to import " + filePath + " as a P2A FMC Flightplan File");
            }
            else
            {
                // FileShare.ReadWrite lets the file be read while another process has it open for
                // writing. The reader is created outside the try, so an error while opening the
                // file reaches the caller.
                System.IO.StreamReader strmReader = new System.IO.StreamReader(new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite));
                try
                {
                    // If the restore throws, the notifications below are skipped and the catch
                    // shows the error instead.
                    RestoreFromP2Av2XMLString(strmReader.ReadToEnd());

                    P2A_NotifyPropertyChanged(nameof(Type), nameof(ImportFromP2AvbfFile));
                    P2A_NotifyPropertyChanged(nameof(route), nameof(ImportFromP2AvbfFile));
                }
                catch (Exception ex)
                {
                    // Errors while reading or restoring appear to the user in a modal WinForms
                    // message box holding the full exception text; they are neither rethrown nor
                    // added to ImportErrorMsgs.
                    var dr = System.Windows.Forms.MessageBox.Show("Failed to import P2A FMC Flightplan File: " + ex.ToString(), "Load file", System.Windows.Forms.MessageBoxButtons.OK);
                }
                finally
                {
                    // Closing the StreamReader also closes the FileStream it wraps, so no separate
                    // handle is left open; Dispose after Close does nothing more.
                    strmReader.Close();
                    strmReader.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads in a X-Plane "FMS" type file (space delimited) and passes it off to
        /// ImportFromXPlane11FMSFile or ImportFromXPlane10FMSFile depending on its version line
        /// </summary>
        /// <param name="filePath">file path</param>
        public void ImportFromXPlaneFMSFile(string filePath)
        {
            // This is the only call to Clear on the FMS path; the X-Plane 11 importer below does
            // not clear the plan itself.
            Clear();
            // first try to open the file
            if (!System.IO.File.Exists(filePath) || filePath.Substring(filePath.Length - 3).ToUpper() != "FMS")
            {
                // Same check as the P2A import, with FMS as the required extension in any letter
                // case.
                ImportErrorMsgs.Add("Failed to import " + filePath + " as a P2A FMC Flightplan File");
            }
            else
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                // Drops the last four characters, which are the dot and the extension:
                // "EGLLLFPG.fms" gives the name "EGLLLFPG".
                Name = fi.Name.Substring(0, fi.Name.Length - 4);

                // declare TextFieldParser
                Microsoft.VisualBasic.FileIO.TextFieldParser csv_file;

                // create TextFieldParser for input file
                csv_file = new Microsoft.VisualBasic.FileIO.TextFieldParser(filePath);

                // set delimited parser type
                csv_file.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;

                // set parser sepeartor to spaces
                csv_file.Delimiters = new string[] { " " };

                // skip the first line
                csv_file.ReadFields();

                // check if X-Plane 11
                var csv_file_fields = csv_file.ReadFields();
                // With a single-space delimiter, TextFieldParser returns an empty field for each
                // extra space, so removing empty strings makes "1100 Version" and "1100   Version"
                // both give the same two fields.
                var actual_fields = csv_file_fields.Where(x => x != string.Empty);
                // Only a second line with exactly two real fields can mark X-Plane 11; the first
                // line was already consumed by the ReadFields call above.
                if (actual_fields.Count() == 2)
                {
                    // "1100" must match exactly, while "version" is compared in lower case, so
                    // "1100 Version" and "1100 VERSION" both qualify.
                    if (actual_fields.ElementAtOrDefault(0) == "1100" &&
                        actual_fields.ElementAtOrDefault(1).ToLower() == "version")
                    {
                        // close this file as going to open it again
                        csv_file.Close();
                        // This parser is released before the version-specific importer opens the
                        // same path with a parser of its own.
                        csv_file.Dispose();

                        // The return stops the fall-through, so an X-Plane 11 file is never parsed
                        // a second time as X-Plane 10.
                        ImportFromXPlane11FMSFile(filePath);
                        return;
                    }
                }

                // close this file as going to open it again
                csv_file.Close();
                csv_file.Dispose();

                // Any other second line, for example "3 version", sends the file to the X-Plane 10
                // importer.
                ImportFromXPlane10FMSFile(filePath);
            }
        }

        /// <summary>
        /// Reads in a X-Plane 11 "FMS" type file (space delimited)
        /// </summary>
        /// <param name="filePath">file path</param>
        public void ImportFromXPlane11FMSFile(string filePath)
        {
            // Name is set again here so the method gives the same name when it is called directly
            // instead of through ImportFromXPlaneFMSFile.
            System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
            Name = fi.Name.Substring(0, fi.Name.Length - 4);

            // declare TextFieldParser
            Microsoft.VisualBasic.FileIO.TextFieldParser csv_file;

            // create TextFieldParser for input file
            csv_file = new Microsoft.VisualBasic.FileIO.TextFieldParser(filePath);

            // set delimited parser type
            csv_file.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;

            // set parser sepeartor to spaces
            csv_file.Delimiters = new string[] { " " };

            // This try covers both the line loop and the procedure lookups. If something fails,
            // the error is logged and the waypoints already added to route are kept.
            try
            {
                // Runway, procedure and transition names are only collected during the loop and
                // resolved after it, so their lookups do not depend on where the ADEP and ADES
                // lines appear in the file.
                string departure_runway = "";
                string arrival_runway = "";
                string departure_sid = "";
                string departure_sid_transition = "";
                string arrival_star = "";
                string arrival_star_transition = "";
                string arrival_approach = "";
                string arrival_approach_transition = "";

                // go through lines
                while (!csv_file.EndOfData)
                {
                    // read in the fields
                    var fields_array = csv_file.ReadFields();
                    // Lines with fewer than two real fields, such as blank or single-word header
                    // lines, are skipped.
                    var fields = fields_array.Where(x => x != string.Empty);
                    if (fields.Count() > 1)
                    {
                        // Field 1 is the identifier on every waypoint line; field 0 is the line
                        // type, field 2 the via, field 3 the altitude, and fields 4 and 5 the
                        // latitude and longitude.
                        string routeID = fields.ElementAtOrDefault(1);
                        // The via defaults to direct and is replaced by field 2 unless that field
                        // is "SIMDATA". For example, "11 DETOL UL620 35000.000000 51.0 -1.2" gives
                        // routeID "DETOL" and routeAirway "UL620".
                        string routeAirway = "DCT";
                        if (fields.Count() > 2)
                        {
                            if (fields.ElementAtOrDefault(2) != "SIMDATA") { routeAirway = fields.ElementAtOrDefault(2); }
                        }

                        // check line type
                        switch (fields.ElementAtOrDefault(0))
                        {
                            // Both end airports come from DataMgr by their identifier and are not
                            // added to route as waypoints.
                            case "ADEP":
                                {
                                    DepartureAirport = DataMgr.GetAirport(fields.ElementAtOrDefault(1));
                                    break;
                                }

                            case "ADES":
                                {
                                    DestinationAirport = DataMgr.GetAirport(fields.ElementAtOrDefault(1));
                                    break;
                                }

                            // This case and the next seven only store a name for the lookups after
                            // the loop.
                            case "DEPRWY":
                                {
                                    departure_runway = fields.ElementAtOrDefault(1);
                                    break;
                                }
                            case "DESRWY":
                                {
                                    arrival_runway = fields.ElementAtOrDefault(1);
                                    break;
                                }
                            case "SID":
                                {
                                    departure_sid = fields.ElementAtOrDefault(1);
                                    break;
                                }
                            case "SIDTRANS":
                                {
                                    departure_sid_transition = fields.ElementAtOrDefault(1);
                                    break;
                                }
                            case "STAR":
                                {
                                    arrival_star = fields.ElementAtOrDefault(1);
                                    break;
                                }
                            case "STARTRANS":
                                {
                                    arrival_star_transition = fields.ElementAtOrDefault(1);
                                    break;
                                }
                            case "APP":
                                {
                                    arrival_approach = fields.ElementAtOrDefault(1);
                                    break;
                                }
                            case "APPTRANS":
                                {
                                    arrival_approach_transition = fields.ElementAtOrDefault(1);
                                    break;
                                }
                            // Type 1 is an airport on the route. When the identifier matches the
                            // departure or destination airport already set, the line is skipped; a
                            // continue inside the switch moves straight to the next line.
                            case "1":
                                {
                                    if (fields.ElementAtOrDefault(1) == DepartureAirportICAO) { continue; }
                                    if (fields.ElementAtOrDefault(1) == DestinationAirportICAO) { continue; }
                                    var routeAirport = DataMgr.GetAirport(fields.ElementAtOrDefault(1));
                                    // An airport that DataMgr cannot find is dropped without any
                                    // message.
                                    if (routeAirport == null) { continue; }
                                    var newWpt = new Wpt(routeAirport)
                                    {
                                        TargetAltitude = int.Parse(fields.ElementAtOrDefault(3))
                                    };
                                    // DCT and DIR are compared without regard to case, and in
                                    // either case the waypoint is appended as a direct leg.
                                    if (routeAirway.ToUpper() == "DCT" || routeAirway.ToUpper() == "DIR")
                                    {
                                        newWpt.ViaType = RouteVia.viaDirect;
                                        route.Add(newWpt);
                                    }
                                    else
                                    {
                                        // The airway runs from the last waypoint already in route
                                        // to this one, so its identifier and the new one are the
                                        // two endpoints used in the lookup.
                                        var lastWpt = route.Last();
                                        try
                                        {
                                            // When the airway is found, AddAirway adds the segment
                                            // ending at this fix. When it is not found, the
                                            // waypoint is still added, marked viaAirway with a
                                            // viaName such as "UL620 UNK", and the gap is reported
                                            // in ImportErrorMsgs.
                                            var airway = DataMgr.GetAirway(routeAirway, lastWpt.Identifier, newWpt.Identifier);
                                            if (airway != null) { this.AddAirway(lastWpt.Fix, newWpt.Fix, airway); }
                                            else
                                            {
                                                newWpt.ViaType = RouteVia.viaAirway;
                                                newWpt.viaName = routeAirway + " UNK";
                                                route.Add(newWpt);
                                                ImportErrorMsgs.Add("Unknown Airway [" + routeAirway + "] for [" + lastWpt.Identifier + " - " + newWpt.Identifier);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed airway lookup or AddAirway is only logged,
                                            // and the loop goes on with the next line.
                                            classLogger.Error("Failed to add airway: " + ex.ToString());
                                        }
                                    }
                                    break;
                                }
                            // Type 11 is a named fix. A 7-character identifier is turned into a
                            // latitude/longitude waypoint by NavigraphLatLongWpt. Any other
                            // identifier is matched to the nearest fix with that name.
                            case "11":
                                {
                                    GeoPoint position = new GeoPoint(double.Parse(fields.ElementAtOrDefault(4)), double.Parse(fields.ElementAtOrDefault(5)));
                                    if (routeID.Length == 7)
                                    {
                                        Wpt latLongWpt = NavigraphLatLongWpt(routeID);
                                        // When no waypoint can be built from the 7-character
                                        // identifier, the line is dropped without a message.
                                        if (latLongWpt == null) { continue; }
                                        if (routeAirway.ToUpper() == "DIR" || routeAirway.ToUpper() == "DCT")
                                        {
                                            latLongWpt.ViaType = RouteVia.viaDirect;
                                            route.Add(latLongWpt);
                                        }
                                        else
                                        {
                                            Wpt lastWpt = route.Last();
                                            try
                                            {
                                                var airway = DataMgr.GetAirway(routeAirway, lastWpt.Identifier, latLongWpt.Identifier);
                                                if (airway != null) { AddAirway(lastWpt.Fix, latLongWpt.Fix, airway); }
                                                else
                                                {
                                                    latLongWpt.ViaType = RouteVia.viaAirway;
                                                    latLongWpt.viaName = routeAirway + " UNK";
                                                    route.Add(latLongWpt);
                                                    ImportErrorMsgs.Add("Unknown Airway [" + routeAirway + "] for [" + lastWpt.Identifier + " - " + latLongWpt.Identifier);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                classLogger.Error("Failed to add airway: " + ex.ToString());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The file position is passed along so that, among fixes
                                        // sharing this identifier, the one nearest the file's
                                        // coordinates is chosen.
                                        var nearestFix = DataMgr.GetNearestNavFix(routeID, position);
                                        // A fix is accepted only if it lies within 0.5 (in
                                        // DistanceTo's units) of the file position; one at 0.3 is
                                        // kept, while one at 2.0 is replaced by a new Named fix at
                                        // the file position, so each such line yields a waypoint.
                                        if (nearestFix == null || (nearestFix != null && position.DistanceTo(nearestFix.Position) > 0.5))
                                        {
                                            nearestFix = new NavFix() { Identifier = fields.ElementAtOrDefault(1), Type = NavFixType.Named, Position = position, MagVar = 0.0 };
                                        }

                                        Wpt newWpt = new Wpt(nearestFix);
                                        // The altitude is parsed as a double and truncated, so
                                        // "35000.000000" gives 35000.
                                        newWpt.TargetAltitude = (int)double.Parse(fields.ElementAtOrDefault(3));
                                        // Values under 1000 are read as flight levels: 350 becomes
                                        // 35000, while 0 stays 0.
                                        if (newWpt.TargetAltitude < 1000) { newWpt.TargetAltitude *= 100; }
                                        if (routeAirway.ToUpper() == "DIR" || routeAirway.ToUpper() == "DCT")
                                        {
                                            newWpt.ViaType = RouteVia.viaDirect;
                                            route.Add(newWpt);
                                        }
                                        else
                                        {
                                            Wpt lastWpt = route.Last();
                                            try
                                            {
                                                var airway = DataMgr.GetAirway(routeAirway, lastWpt.Identifier, newWpt.Identifier);
                                                if (airway != null) { AddAirway(lastWpt.Fix, newWpt.Fix, airway); }
                                                else
                                                {
                                                    newWpt.ViaType = RouteVia.viaAirway;
                                                    newWpt.viaName = routeAirway + " UNK";
                                                    route.Add(newWpt);
                                                    ImportErrorMsgs.Add("Unknown Airway [" + routeAirway + "] for [" + lastWpt.Identifier + " - " + newWpt.Identifier);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                classLogger.Error("Failed to add airway: " + ex.ToString());
                                            }
                                        }
                                    }
                                    break;
                                }
                            // Type 28 is a latitude/longitude waypoint built only from the file's
                            // identifier, altitude and position, with no database lookup.
                            case "28":
                                {
                                    // Unlike the other waypoint types, the altitude here is read
                                    // with int.Parse, so it must be a whole number.
                                    GeoPoint position = new GeoPoint(double.Parse(fields.ElementAtOrDefault(4)), double.Parse(fields.ElementAtOrDefault(5)));
                                    Wpt newWpt = new Wpt()
                                    {
                                        Identifier = fields.ElementAtOrDefault(1),
                                        TargetAltitude = int.Parse(fields.ElementAtOrDefault(3)),
                                        Position = position
                                    };
                                    if (newWpt.TargetAltitude < 1000) { newWpt.TargetAltitude *= 100; }
                                    if (routeAirway.ToUpper() == "DIR" || routeAirway.ToUpper() == "DCT")
                                    {
                                        newWpt.ViaType = RouteVia.viaDirect;
                                        route.Add(newWpt);
                                    }
                                    else
                                    {
                                        Wpt lastWpt = route.Last();
                                        try
                                        {
                                            var airway = DataMgr.GetAirway(routeAirway, lastWpt.Identifier, newWpt.Identifier);
                                            if (airway != null) { AddAirway(lastWpt.Fix, newWpt.Fix, airway); }
                                            else
                                            {
                                                newWpt.ViaType = RouteVia.viaAirway;
                                                newWpt.viaName = routeAirway + " UNK";
                                                route.Add(newWpt);
                                                ImportErrorMsgs.Add("Unknown Airway [" + routeAirway + "] for [" + lastWpt.Identifier + " - " + newWpt.Identifier);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            classLogger.Error("Failed to add airway: " + ex.ToString());
                                        }
                                    }
                                    break;
                                }
                            // Type 3 is a VOR, chosen as the nearest VOR with this identifier to
                            // the file position; when none is found, the line is dropped.
                            case "3":
                                {
                                    GeoPoint position = new GeoPoint(double.Parse(fields.ElementAtOrDefault(4)), double.Parse(fields.ElementAtOrDefault(5)));
                                    var foundVOR = DataMgr.GetNearestVOR(routeID, position);
                                    if (foundVOR == null) { continue; }
                                    Wpt newWpt = new Wpt(foundVOR);
                                    if (newWpt == null) { continue; }
                                    newWpt.TargetAltitude = (int)double.Parse(fields.ElementAtOrDefault(3));
                                    if (newWpt.TargetAltitude < 1000) { newWpt.TargetAltitude *= 100; }
                                    // When the database entry has no position, the coordinates
                                    // from the file are used, so the waypoint can still be placed.
                                    if (newWpt.Position.IsEmpty) { newWpt.Position = position; }
                                    if (routeAirway.ToUpper() == "DIR" || routeAirway.ToUpper() == "DCT")
                                    {
                                        newWpt.ViaType = RouteVia.viaDirect;
                                        route.Add(newWpt);
                                    }
                                    else
                                    {
                                        Wpt lastWpt = route.Last();

                                        try
                                        {
                                            var airway = DataMgr.GetAirway(routeAirway, lastWpt.Identifier, newWpt.Identifier);
                                            if (airway != null) { AddAirway(lastWpt.Fix, newWpt.Fix, airway); }
                                            else
                                            {
                                                newWpt.ViaType = RouteVia.viaAirway;
                                                newWpt.viaName = routeAirway + " UNK";
                                                route.Add(newWpt);
                                                ImportErrorMsgs.Add("Unknown Airway [" + routeAirway + "] for [" + lastWpt.Identifier + " - " + newWpt.Identifier);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            classLogger.Error("Failed to add airway: " + ex.ToString());
                                        }
                                    }
                                    break;
                                }
                            // Type 2 is an NDB and is handled like the VOR case, but with nested
                            // checks instead of continue.
                            case "2":
                                {
                                    GeoPoint position = new GeoPoint(double.Parse(fields.ElementAtOrDefault(4)), double.Parse(fields.ElementAtOrDefault(5)));
                                    var foundNDB = DataMgr.GetNearestNDB(routeID, position);
                                    if (foundNDB != null)
                                    {
                                        Wpt newWpt = new Wpt(foundNDB);
                                        if (newWpt != null)
                                        {
                                            newWpt.TargetAltitude = (int)double.Parse(fields.ElementAtOrDefault(3));
                                            if (newWpt.TargetAltitude < 1000) { newWpt.TargetAltitude *= 100; }
                                            // As with VORs, a missing database position is filled
                                            // in from the file's coordinates.
                                            if (newWpt.Position.IsEmpty) { newWpt.Position = position; }
                                            if (routeAirway.ToUpper() == "DIR" || routeAirway.ToUpper() == "DCT")
                                            {
                                                newWpt.ViaType = RouteVia.viaDirect;
                                                route.Add(newWpt);
                                            }
                                            else
                                            {
                                                Wpt lastWpt = route.Last();

                                                try
                                                {
                                                    var airway = DataMgr.GetAirway(routeAirway, lastWpt.Identifier, newWpt.Identifier);
                                                    if (airway != null) { AddAirway(lastWpt.Fix, newWpt.Fix, airway); }
                                                    else
                                                    {
                                                        newWpt.ViaType = RouteVia.viaAirway;
                                                        newWpt.viaName = routeAirway + " UNK";
                                                        route.Add(newWpt);
                                                        ImportErrorMsgs.Add("Unknown Airway [" + routeAirway + "] for [" + lastWpt.Identifier + " - " + newWpt.Identifier);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    classLogger.Error("Failed to add airway: " + ex.ToString());
                                                }
                                            }
                                            // As with the other line types, an NDB waypoint is
                                            // added only when AddAirway has not already
                                            // inserted the airway segment ending at it.
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                }

                if (!string.IsNullOrEmpty(departure_sid))
                {
                    // The SID is looked up on the departure airport by name, runway and
                    // transition, so empty DEPRWY or SIDTRANS values are passed as empty strings.
                    ActiveSID = DepartureAirport.GetSID(departure_sid, departure_runway, departure_sid_transition);
                    if (ActiveSID == null)
                    {
                        ImportErrorMsgs.Add("Failed to find DepartureSID(" + departure_sid + ")");
                    }
                }
                // The STAR lookup is done on the destination airport with the arrival runway and
                // the STAR transition.
                if (!string.IsNullOrEmpty(arrival_star))
                {
                    ActiveSTAR = DestinationAirport.GetSTAR(arrival_star, arrival_runway, arrival_star_transition);
                    if (ActiveSTAR == null)
                    {
                        ImportErrorMsgs.Add("Failed to find ArrivalSTAR(" + arrival_star + ")");
                    }
                }
                if (!string.IsNullOrEmpty(arrival_approach))
                {
                    // The approach lookup uses only its name and transition; the arrival runway is
                    // not passed.
                    ActiveApproach = DestinationAirport.GetApproach(arrival_approach, arrival_approach_transition);
                    if (ActiveApproach == null)
                    {
                        ImportErrorMsgs.Add("Failed to find Approach(" + arrival_approach + ")");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged and are not added to ImportErrorMsgs, so the user
                // sees no message for them.
                classLogger.Error("Failed to import X-Plane 11 FMS file:" + ex.ToString());
            }
            // This runs outside the try, so it still happens after a failed parse, using whatever
            // waypoints were added.
            if (route.Count() > 0)
            {
                int max_altitude = route.Wpts.Select(x => x.TargetAltitude).Max();
                // For altitudes 5000, 35000 and 0 the result is 35000. If every altitude is 0,
                // cruiseAltitude keeps its earlier value.
                if (max_altitude > 0) { cruiseAltitude = max_altitude; }
            }
        }

        #endregion
    }
}
