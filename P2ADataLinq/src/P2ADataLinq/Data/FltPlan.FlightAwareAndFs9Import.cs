/*
 * Builds this flight plan's route from three kinds of input: a space-separated route string in a
 * FlightAware style, a route string whose long tokens may carry a suffix after a slash, and a .PLN
 * file in either XML or FS9 key=value form. Each importer resolves airport, fix and airway names
 * through DataMgr. The search for a fix of a given name starts from the last route waypoint's
 * position, or from the departure airport's position while the route is empty, so that repeated
 * identifiers resolve to the nearby one. Airway segments between two resolved fixes are expanded
 * through GetAirway and AddAirway. Problems are written to the log and added to ImportErrorMsgs,
 * and a "C" suffix on an identifier marks a point or airway that was not matched in the navigation
 * data. ImportFromFS_P3D clears the plan and then picks the XML or FS9 reader.
 */
using NLog;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Expects the first line as DEP, then route tokens, then DEST, each separated by spaces.
        /// Returns true once the destination is appended. It returns false after any exception, and
        /// that includes null or empty Text and a line with too few tokens for the index lookups.
        /// </summary>
        public bool ImportFlightAwareFltPlan(string Text)
        {
            // The route and import state are reset before parsing, so a failed import leaves an
            // empty plan.
            Clear();

            try
            {
                var reader = new StringReader(Text);

                string line = reader.ReadLine();
                // RemoveEmptyEntries keeps runs of spaces from producing empty tokens. The list
                // form lets the SID and STAR tokens be removed in place.
                var parts = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // Only the first line is a route. A non-blank line after it means the full
                // format, whose first line is the same route, so the route is read from it all
                // the same.

                DepAptstr = parts[0].ToUpper();
                DepartureAirport = DataMgr.GetAirport(DepAptstr);
                Wpt? wpt = new Wpt(DepartureAirport);

                DestAptstr = parts.Last().ToUpper();
                DestinationAirport = DataMgr.GetAirport(DestAptstr);

                // When the departure airport has a SID named by the second token, that token is
                // dropped, so it is never looked up as a fix or an airway.
                if (DepartureAirport.SIDExists(parts[1]))
                {
                    parts.RemoveAt(1);

                }
                // The token before the destination is dropped only when it names a STAR and no nav
                // fix of that name lies near the destination. A token that is both a STAR and a
                // fix name stays in the list as a waypoint.
                if (DestinationAirport.STARExists(parts[parts.Count - 2]))
                {
                    if (DataMgr.GetNearestNavFix(parts[parts.Count - 2].Trim().ToUpper(), DestinationAirport.Position) is null)
                    {
                        parts.RemoveAt(parts.Count - 2);
                    }
                }
                // Holds a token read as an airway name until the next resolved waypoint uses it.
                // Null means no airway is pending.
                string Airway = null;

                // The first and last tokens are the airports, so only the middle ones are visited.
                // For [DEP, A, B, DEST], i runs over 1 and 2.
                for (int i = 1; i <= parts.Count - 2; i++)
                {
                    wpt = null;

                    GeoPoint position;
                    // The search anchor moves forward as waypoints are added, so each lookup
                    // favours fixes near the route built so far.
                    if (route.Count() > 0)
                    {
                        position = route.Last().Position;
                    }
                    else
                    {
                        position = DepartureAirport.Position;
                    }

                    NavFix fix = DataMgr.GetNearestNavFix(parts[i], position);
                    if (fix == null)
                    {
                        //                        wpt is still nothing, lets see if it's a lat/lon waypoint
                        if (parts[i].Length > 6)
                        {
                            bool islatlong = true;
                            // Only a token longer than six characters that splits on exactly one
                            // slash is tried as a coordinate pair.
                            string[] avals = parts[i].Split('/');
                            string a1 = null;
                            double alat = 0d;
                            double alon = 0d;
                            if (avals.Count() == 2)
                            {
                                a1 = avals[0];
                                string a2 = avals[1];
                                // Dividing by 100 and rounding to zero places keeps whole degrees.
                                // For example, "4530S" gives 4530/100 = 45.3, which rounds to 45,
                                // and the S then makes it -45.
                                alat = Math.Round(float.Parse(a1.TrimEnd('N', 'S')) / 100f, 0);
                                alon = Math.Round(float.Parse(a2.TrimEnd('E', 'W')) / 100f, 0);
                                if (a1.Last() == 'S')
                                {
                                    alat = alat * -1;
                                }
                                else
                                {
                                    islatlong = false;
                                }
                                if (a2.Last() == 'W')
                                {
                                    alon = alon * -1;
                                }
                                else
                                {
                                    islatlong = false;
                                }
                            }
                            else
                            {
                                islatlong = false;
                            }
                            if (islatlong)
                            {
                                // The coordinate waypoint is looked up by exact position and
                                // marked as direct. If no fix sits there, the token falls through
                                // to the airway handling below.
                                fix = DataMgr.GetNavFix(new GeoPoint(alat, alon));
                                if (fix != null)
                                {
                                    wpt = new Wpt(fix) { ViaType = RouteVia.viaDirect };
                                }
                            }
                        }
                    }

                    if (fix != null)
                    {
                        // && binds tighter than ||, so this reads: the fix is within 1000 of the
                        // anchor, or the pending Airway is one of the four listed identifiers, or
                        // the fix is within 3000 while any airway is pending. For example, a fix
                        // 2000 away with no airway pending fails every test.
                        if (position.DistanceTo(fix.Position) < 1000d || (new[] { "LSZH", "LSZS", "LSZB", "LSZC" }.Contains(Airway) || position.DistanceTo(fix.Position) < 3000d && Airway != null))
                        {
                            wpt = new Wpt(fix);
                        }
                        else
                        {
                            // A fix found too far away is not used. Its token becomes the pending
                            // airway name instead, and the next resolved waypoint closes that
                            // segment.
                            Airway = parts[i];
                        }
                    }
                    else
                    {
                        // An unresolved token that contains no "C" is kept as the pending airway.
                        // An unresolved token containing "C" is dropped without a message.
                        if (!parts[i].Contains("C"))
                        {
                            Airway = parts[i];
                        }
                    }

                    if (wpt != null)
                    {
                        if (Airway != null)
                        {
                            // "DCT" and "?" both mean a direct leg, so no airway lookup is made.
                            if (Airway.ToUpper() == "DCT" || Airway.ToUpper() == "?")
                            {
                                wpt.ViaType = RouteVia.viaDirect;
                            }
                            else
                            {
                                // With an empty route there is no starting fix for the airway, so
                                // the waypoint keeps its default ViaType.
                                if (route.Count() > 0)
                                {
                                    var lastwpt = route.Last();
                                    if (lastwpt is not null)
                                    {
                                        try
                                        {
                                            // The airway is requested by name together with the
                                            // identifiers of both endpoints. AddAirway is passed
                                            // the endpoint Fix objects.
                                            var A = DataMgr.GetAirway(Airway, lastwpt.Identifier, wpt.Identifier);
                                            if (A is not null)
                                            {
                                                AddAirway(lastwpt.Fix, wpt.Fix, A);
                                                wpt.ViaType = RouteVia.viaAirway;
                                                wpt.viaName = Airway;
                                            }
                                            else
                                            {
                                                // The waypoint is still added, with its via name
                                                // tagged "(invalid)", and the error is recorded. The
                                                // duplicate check below then finds this identifier
                                                // already at the end of the route and does not add
                                                // it again.
                                                wpt.ViaType = RouteVia.viaAirway;
                                                wpt.viaName = Airway + " (invalid)";
                                                route.Add(wpt);
                                                ImportErrorMsgs.Add("Invalid Airway: " + Airway + " between " + lastwpt.Identifier + " and " + wpt.Identifier);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failure in the airway lookup is only logged. The
                                            // waypoint still reaches the add below, and no import
                                            // message is recorded.
                                            logger.Error("Error occurred: " + ex.ToString());
                                        }
                                    }
                                }
                            }

                            // Clearing the pending airway after every resolved waypoint means one
                            // airway name applies to one segment only.
                            Airway = null;
                        }

                        // A waypoint whose identifier equals the route's last one is skipped. The
                        // ?? "" lets two null identifiers compare as equal.
                        if (route.Count() == 0 || (wpt.Identifier ?? "") != (route.Last().Identifier ?? ""))
                            route.Add(wpt);
                    }
                }

                // The destination airport closes the route after every middle token has been
                // processed.
                wpt = new Wpt(DestinationAirport);
                route.Add(wpt);

                return true;

            }
            catch (Exception ex)
            {
                logger.Error("Error occurred: " + ex.ToString());
                // The full exception text goes into ImportErrorMsgs, so the caller can show why
                // the route is incomplete.
                ImportErrorMsgs.Add("Exception occurred importing File: " + ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// Reads only the first line. Long tokens are cut at a slash, and a short token that
        /// follows a resolved waypoint is read as an airway name that applies to the token after
        /// it. Returns false after any exception.
        /// </summary>
        public bool ImportRealWorldFltPlan(string Text)
        {
            Clear();

            try
            {
                var reader = new StringReader(Text);

                string line = reader.ReadLine();
                String[] parts = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                // The route is emptied here so that the first pass of the loop below anchors on
                // the departure airport.
                route.Clear();

                // As in ImportFlightAwareFltPlan, in the full format too the route is read from
                // the first line.

                DepAptstr = parts[0];
                DepartureAirport = DataMgr.GetAirport(DepAptstr);
                DestAptstr = parts.Last();
                DestinationAirport = DataMgr.GetAirport(DestAptstr);

                Wpt? wpt;
                List<String> rwParts = new List<string>(); //realworld parts array - delete the airway altitude values

                // A token of eight or more characters keeps only the text before its first slash,
                // so "ABCDE/N0450F350" becomes "ABCDE". A token of eight or more characters with
                // no slash is dropped. Shorter tokens are kept whole.
                foreach (String part in parts)
                {
                    if (part.Length > 7)
                    {
                        if (part.Contains("/"))
                        {
                            String rTmp = part.Substring(0, part.IndexOf("/"));
                            rwParts.Add(rTmp);
                        }
                    }
                    else
                    {
                        rwParts.Add(part);
                    }
                }

                parts = rwParts.ToArray();
                // The SID and STAR removals change rwParts and then rebuild parts, so both keep
                // the same order and indices.
                if (DepartureAirport.SIDExists(parts[1]))
                {
                    rwParts.RemoveAt(1);
                    parts = rwParts.ToArray();
                }
                if (DestinationAirport.STARExists(parts[parts.Count() - 2]))
                {
                    if (DataMgr.GetNearestNavFix(parts[parts.Count() - 2].Trim().ToUpper(), DestinationAirport.Position) is null)
                    {
                        rwParts.RemoveAt(parts.Count() - 2);
                        parts = rwParts.ToArray();
                    }
                }

                for (var i = 1; i <= parts.Count() - 2; i++)
                {
                    wpt = null;

                    GeoPoint position = null;
                    // In this method "C" stands for no airway, and "DCT" is mapped to it.
                    String airway = "C";

                    if (route.Count() == 0)
                    {
                        position = DepartureAirport.Position;
                    }
                    else if (parts[i].Length < 7 && i < parts.Count() - 2)
                    {
                        //process airway first
                        position = route.Last().Position;
                        // This branch runs when the route is non-empty, the token is shorter than
                        // seven characters, and it is not the last middle token. The token is read
                        // as an airway, and i += 1 makes this pass resolve the next token as its
                        // end fix. For [DEP, A, UL9, B, DEST]: i=1 resolves A, and i=2 reads UL9,
                        // moves to 3 and resolves B.
                        airway = parts[i];
                        if (airway == "DCT")
                        {
                            airway = "C";
                        }
                        i += 1;
                    }
                    else
                    {
                        position = route.Last().Position;
                    }

                    // On the first pass, position is the departure airport's position. On later
                    // passes where the token is not consumed as an airway, position is the last
                    // waypoint's position.
                    NavFix fix = DataMgr.GetNearestNavFix(parts[i], position);
                    if (fix != null)
                    {
                        // As in the other importer, && binds before ||: the fix must be within
                        // 1000, or within 3000 with an airway pending, or the airway must be one
                        // of the four listed identifiers.
                        if (position.DistanceTo(fix.Position) < 1000d || (position.DistanceTo(fix.Position) < 3000d && airway != "C" || new[] { "LSZH", "LSZS", "LSZB", "LSZC" }.Contains(airway)))
                        {
                            if (airway != "C")
                            {
                                if (route.Count() > 0)
                                {
                                    var lastwpt = route.Last();
                                    // A null last entry skips this token entirely.
                                    if (lastwpt is null)
                                        continue;
                                    try
                                    {
                                        // Whether or not the airway is found, the loop continues.
                                        // On this path the fix is never added to the route
                                        // directly.
                                        Airway A = DataMgr.GetAirway(airway, lastwpt.Identifier, fix.Identifier);
                                        if (A != null)
                                        {
                                            AddAirway(lastwpt.Fix, fix, A);
                                        }

                                        continue;
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.Error("Error occurred: " + ex.ToString());
                                        continue;
                                    }
                                }
                            }

                            // The fix is added on its own when no airway is pending, or when an
                            // airway is pending but the route is still empty.
                            route.Add(new Wpt(fix));

                            continue;
                        }
                    }

                    // A seven-character token that starts with a digit is passed to
                    // GetNATWptFromLatLon and added without any further check.
                    if (parts[i].Length == 7 && Information.IsNumeric(parts[i][0]))
                    {
                        Wpt wptNAT = GetNATWptFromLatLon(parts[i]);
                        route.Add(wptNAT);
                        continue;
                    }

                    if (parts[i].Length == 5)
                    {
                        // A five-character token that is all digits once N, S, E and W are removed
                        // is treated as a NAT-style identifier. Tokens that match none of these
                        // forms are dropped silently.
                        if (Information.IsNumeric(parts[i].Replace("N", "").Replace("S", "").Replace("E", "").Replace("W", "")))
                        {
                            string tmp = parts[i];
                            GeoPoint posNAT = CreatePositionFromNATIdentifier(tmp);
                            if (posNAT is not null)
                            {
                                // The casts to int drop any fractional degrees from the parsed
                                // position.
                                wpt = CreateNATWptFromLatLon((int)posNAT.Latitude, (int)posNAT.Longitude);
                                if (DataMgr.GetNavFix(wpt.Identifier) is null)
                                {
                                    // The "C" suffix marks a waypoint that was not found in the
                                    // navigation data.
                                    wpt.Identifier += "C";
                                }
                                route.Add(wpt);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error("Error occurred: " + ex.ToString());
                ImportErrorMsgs.Add("Exception occurred importing File: " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Clears the plan and then hands the file to one of two readers. It returns nothing, so
        /// failures show up only as entries in ImportErrorMsgs or as exceptions from the readers.
        /// </summary>
        public void ImportFromFS_P3D(string filePath)
        {
            Clear();

            // Only the last three characters are compared after upper-casing, so "route.pln"
            // passes as well as "ROUTE.PLN".
            if (!File.Exists(filePath) || filePath.Substring(filePath.Length - 3).ToUpper() != "PLN")
            {
                ImportErrorMsgs.Add(filePath + " does not exist or is not a valid .PLN file");
                return;
            }

            var lines = File.ReadAllLines(filePath);
            // The P3D reader is chosen only when the first line begins with exactly this XML
            // declaration. Any other first line goes to the FS9 reader.
            if (lines[0].StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>"))
            {
                ImportFromP3DFile(filePath);
            }
            else
            {
                ImportFromFS9File(filePath);
            }
        }

        /// <summary>
        /// This method does not reset the plan, so waypoints are appended to whatever the route
        /// already holds. ImportFromFS_P3D calls Clear before calling it.
        /// </summary>
        public void ImportFromFS9File(string filePath)
        {
            TextFieldParser parser = new TextFieldParser(filePath);
            parser.TextFieldType = FieldType.Delimited;
            // Each line is split at "=". Lines without "=", such as section headers, give one
            // field, and lines with several "=" give more than two fields. Both kinds are skipped
            // by the count check below.
            parser.Delimiters = new string[] { "=" };

            while (!parser.EndOfData)
            {
                var Fields = parser.ReadFields();
                if (Fields.Count() == 2)
                {
                    Fields.Where(p => p != null);
                    switch (Fields[0])
                    {
                        case "title":
                            Name = Fields[1];
                            break;
                        case "description":
                            Description = Fields[1];
                            break;
                        case "type":
                            // Any type value other than exactly "IFR" yields VFR.
                            if (Fields[1] == "IFR")
                            {
                                Type = P2AEnums.FltPlanType.IFR;
                            }
                            else
                            {
                                Type = P2AEnums.FltPlanType.VFR;
                            }
                            break;
                        case "cruising_altitude":
                            // A value that is not an integer makes int.Parse throw, and nothing in
                            // this method catches it.
                            _Cruise_Alt = int.Parse(Fields[1]);
                            break;
                        case "departure_id":
                            {
                                if (string.IsNullOrEmpty(Fields[1]))
                                {
                                    break;
                                }
                                // Only the first comma-separated field, the airport identifier, is
                                // used.
                                var defFields = Strings.Split(Fields[1], ",");
                                DepartureAirport = DataMgr.GetAirport(defFields[0].Trim());
                                break;
                            }
                        case "destination_id":
                            {
                                if (string.IsNullOrEmpty(Fields[1]))
                                {
                                    break;
                                }
                                var defFields = Strings.Split(Fields[1], ",");
                                DestinationAirport = DataMgr.GetAirport(defFields[0].Trim());
                                break;
                            }

                        default:
                            {
                                if (Fields[0].StartsWith("waypoint"))
                                {
                                    // A waypoint value is comma-separated. Index 1 holds the
                                    // identifier, 4 the type letter, 5 and 6 the latitude and
                                    // longitude, 7 the elevation and 8 the airway. Every waypoint
                                    // line needs at least five fields, and types V, N and W need
                                    // at least nine.
                                    var defFields = Strings.Split(Fields[1], ",");
                                    string wStr = defFields[1].Trim();
                                    if (defFields[4] == "A")
                                    {
                                        if (Fields[0].EndsWith("0"))
                                        {
                                            DepartureAirport = DataMgr.GetAirport(wStr);
                                        }
                                        // EndOfData is already true after the last record has been
                                        // read, so the airport on the final line becomes the
                                        // destination.
                                        if (parser.EndOfData)
                                        {
                                            DestinationAirport = DataMgr.GetAirport(wStr);
                                        }
                                    }

                                    Wpt wpt;
                                    // Airport entries ("A") and unknown type letters reach the
                                    // default case. Their wpt stays null, so they are not added to
                                    // the route.
                                    switch (defFields[4].Trim())
                                    {
                                        case "V":
                                            {
                                                double lat = Geo.DegLatToDecimal(defFields[5].Trim());
                                                double lon = Geo.DegLonToDecimal(defFields[6].Trim());
                                                GeoPoint position = new GeoPoint(lat, lon);
                                                VOR fv = DataMgr.GetNearestVOR(wStr, position);
                                                if (fv is not null)
                                                {
                                                    // A VOR with this name that lies more than 10 from
                                                    // the file's position is replaced by a new VOR at
                                                    // the file's position. The new one copies frequency,
                                                    // type and MagVar and takes a "C" identifier.
                                                    if (position.DistanceTo(fv.Position) > 10d)
                                                    {
                                                        fv = new VOR { Identifier = wStr + "C", Name = wStr, Frequency = fv.Frequency, Type = fv.Type, Position = position, MagVar = fv.MagVar };
                                                    }
                                                }
                                                else
                                                {
                                                    // Conversion.Val reads the leading number of the
                                                    // text and gives 0 when there is none. The cast to
                                                    // int then truncates it.
                                                    double elv = Conversion.Val(defFields[7].Trim());
                                                    fv = new VOR { Identifier = wStr + "C", Name = wStr, Frequency = 0d, Type = P2AEnums.VORType.VOR_Low, Position = position, Elevation = (int)elv };
                                                }

                                                wpt = new Wpt(fv);
                                                break;
                                            }

                                        case "N":
                                            {
                                                double lat = Geo.DegLatToDecimal(defFields[5].Trim());
                                                double lon = Geo.DegLonToDecimal(defFields[6].Trim());
                                                GeoPoint position = new GeoPoint(lat, lon);
                                                NDB ndb = DataMgr.GetNearestNDB(wStr, position);
                                                if (ndb is not null)
                                                {
                                                    // The NDB case uses the same rule as the VOR case: a
                                                    // distant match is rebuilt at the file's position
                                                    // with a "C" identifier.
                                                    if (position.DistanceTo(ndb.Position) > 10d)
                                                    {
                                                        ndb = new NDB { Identifier = wStr + "C", Name = wStr, Frequency = ndb.Frequency, Position = position, MagVar = ndb.MagVar };
                                                    }
                                                }
                                                else
                                                {
                                                    double elv = Conversion.Val(defFields[7].Trim());
                                                    ndb = new NDB { Identifier = wStr + "C", Name = wStr, Frequency = 0d, Position = position, Elevation = (int)elv };
                                                }

                                                wpt = new Wpt(ndb);
                                                break;
                                            }

                                        case "W":
                                            {
                                                double lat = Geo.DegLatToDecimal(defFields[5].Trim());
                                                double lon = Geo.DegLonToDecimal(defFields[6].Trim());
                                                GeoPoint position = new GeoPoint(lat, lon);
                                                if (wStr.Length == 7)
                                                {
                                                    // A seven-character identifier is replaced by a NAT
                                                    // identifier built from the truncated integer
                                                    // latitude and longitude, so the fix search uses
                                                    // that name.
                                                    wStr = CreateNATIdentifierFromLatLong((int)lat, (int)lon);
                                                }
                                                NavFix fix = DataMgr.GetNearestNavFix(wStr, position);
                                                if (fix is null)
                                                {
                                                    fix = new NavFix { Identifier = wStr + "C", Position = position, Type = P2AEnums.NavFixType.Waypoint };
                                                }

                                                wpt = new Wpt(fix);
                                                break;
                                            }

                                        default:
                                            {
                                                wpt = null;
                                                break;
                                            }
                                    }

                                    if (wpt is not null)
                                    {
                                        if (!string.IsNullOrEmpty(defFields[8]))
                                        {
                                            string awy = defFields[8].Trim();
                                            Airway av;
                                            // A waypoint with a "C" identifier is not in the
                                            // navigation data, so its airway is looked up by name
                                            // alone. Any other waypoint is looked up by name and
                                            // identifier together.
                                            if (wpt.Identifier.EndsWith("C"))
                                            {
                                                av = DataMgr.GetAirway(awy);
                                            }
                                            else
                                            {
                                                av = DataMgr.GetAirway(awy, wpt.Identifier);
                                            }

                                            wpt.ViaType = RouteVia.viaAirway;
                                            if (av == null)
                                            {
                                                // An unresolved airway also marks the waypoint with
                                                // "C", even when the point itself was found. Its
                                                // ViaType stays viaAirway.
                                                wpt.Identifier += "C";
                                            }
                                        }
                                        else
                                        {
                                            wpt.ViaType = RouteVia.viaDirect;
                                        }

                                        route.Add(wpt);
                                    }

                                    break;
                                }

                                break;
                            }
                    }
                }
            }

            // Any identifier ending in "C" triggers a single modal warning. The imported route is
            // kept as it is.
            if (route.Wpts.FindAll(d => d.Identifier.EndsWith("C")).Count() > 0)
            {
                var temp_loc_var = Interaction.MsgBox("Invalid Waypoints are included in this flight plan.  You should review and make any necessary adjustments.", MsgBoxStyle.OkOnly, "Invalid Waypoints");
            }
        }
    }
}
