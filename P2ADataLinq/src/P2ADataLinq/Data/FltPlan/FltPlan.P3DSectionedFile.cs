/*
 * Writes a flight plan to a sectioned key=value text file and reads one back. ExportToP3DFile
 * builds the whole text in a StringBuilder: an [Options] header, then [CruisePoint] blocks
 * numbered departure first, route points next and destination last, then a fixed [Tuning] section.
 * It writes the text in ISO-8859-1 and announces the result through SpeechExchangeMgr.
 * ImportFromP3DSectionedFile reads the same encoding line by line, sets the plan's header
 * properties and appends a Wpt to Route for each cruise point other than the two airports. The
 * import depends on the export's line order: a numbered line gives the ident, its "-LLA" line
 * creates the waypoint, and a later "-ATC" line sets that waypoint's airway.
 */
using NLog;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// DepartureAirport and DestinationAirport are dereferenced with no null check, so both
        /// must be set before calling. The target file is replaced, not appended to.
        /// </summary>
        public void ExportToP3DFile(string FilePath)
        {
            // Nothing reaches the disk until every section has been built, so an exception outside
            // the per-waypoint try block leaves any existing file untouched.
            StringBuilder fplFile = new StringBuilder();
            fplFile.AppendLine("[CoordinatFmt]");
            fplFile.AppendLine("");
            fplFile.AppendLine("[Options]");
            fplFile.AppendLine("EN_VFRIDENT=0");
            fplFile.AppendLine("EN_MONITOR=0");
            fplFile.AppendLine("TITLE=" + Helper.ScrubString(Name));
            // Writes the enum member name, for example "IFR", which the import turns back into the
            // enum with Enum.Parse.
            fplFile.AppendLine("PLAN_TYPE=" + System.Enum.GetName(typeof(P2ADataLinq.P2AEnums.FltPlanType), Type));
            // RouteType is written only for IFR plans, and the import never reads it.
            if (Type == P2ADataLinq.P2AEnums.FltPlanType.IFR)
            {
                fplFile.AppendLine("RouteType=" + Enum.GetName(typeof(P2ADataLinq.P2AEnums.FltPlanRouteType), RouteType));
            }
            // A CruiseAltitude of 8500 gives "CruisingAlt=8500 ft". The import strips " ft" before
            // parsing the number.
            fplFile.AppendLine("CruisingAlt=" + CruiseAltitude.ToString() + " ft");
            // The header uses DepartureAirportICAO, while cruise point 1 below uses
            // DepartureAirport.IcaoCode.
            fplFile.AppendLine("DEP_ICAO=" + DepartureAirportICAO);
            // Each LLA value is latitude, longitude and elevation joined by commas; the latitude
            // and longitude carry their own hemisphere letters.
            fplFile.AppendLine("DEP_LLA=" + Geo.DecLatToDeg(DepartureAirport.Position.Latitude, true, true)
                + "," + Geo.DecLonToDeg(DepartureAirport.Position.Longitude, true, true)
                + "," + Helper.CreateExportAltitudeString((int)DepartureAirport.Elevation, 0, true));
            fplFile.AppendLine("ARR_ICAO=" + DestinationAirportICAO);
            fplFile.AppendLine("ARR_LLA=" + Geo.DecLatToDeg(DestinationAirport.Position.Latitude, true, true)
                + "," + Geo.DecLonToDeg(DestinationAirport.Position.Longitude, true, true)
                + "," + Helper.CreateExportAltitudeString((int)DestinationAirport.Elevation, 0, true));
            // The runway of the active SID takes precedence over the airport's active departure
            // runway. When neither exists, no DEP_RUNWAY line is written. The "RW" prefix is
            // removed, so "RW27L" becomes "27L".
            if (ActiveSID != null)
                fplFile.AppendLine("DEP_RUNWAY=" + ActiveSID.ActiveRunwayName.Replace("RW", ""));
            else if (DepartureAirport.ActiveDepartureRunway(Type) != null)
                fplFile.AppendLine("DEP_RUNWAY=" + DepartureAirport.ActiveDepartureRunway(Type).Name.Replace("RW", ""));
            fplFile.AppendLine("DEP_NAME=" + Helper.ScrubString(DepartureAirport.Name));
            fplFile.AppendLine("ARR_NAME=" + Helper.ScrubString(DestinationAirport.Name));
            fplFile.AppendLine("[Route]");
            // With SID and STAR use switched off, any procedure waypoints reach the file only as
            // ordinary cruise points.
            fplFile.AppendLine("USE_SID=0");
            fplFile.AppendLine("USE_STAR=0");
            fplFile.AppendLine("[CruisePoint]");
            // The points are numbered from 1 in route order.
            int pointNo = 1;
            // Every point block opens with "n=ident,0,2". The Ident line appends "0" to the ident,
            // so "KSEA" becomes "KSEA0".
            fplFile.AppendLine(pointNo + "=" + DepartureAirport.IcaoCode + ",0,2");
            fplFile.AppendLine(pointNo + "-From=");
            fplFile.AppendLine(pointNo + "-LLA=" + Geo.DecLatToDeg(DepartureAirport.Position.Latitude, true, true)
                + "," + Geo.DecLonToDeg(DepartureAirport.Position.Longitude, true, true)
                + "," + Helper.CreateExportAltitudeString((int)DepartureAirport.Elevation, 0, true));
            fplFile.AppendLine(pointNo + "-Via=");
            fplFile.AppendLine(pointNo + "-Ident=" + DepartureAirport.IcaoCode + "0");
            fplFile.AppendLine(pointNo + "-Type=0");
            // Postfix increment: this Flags line still carries the current number, and the next
            // block starts at the next number. Every block ends this way.
            fplFile.AppendLine(pointNo++ + "-Flags=");
            // The ExportProcedures setting decides the source of the waypoints. When it is off,
            // the plain route (Route.Wpts) is used. When it is on, DisplayRoute is used, without its
            // departure and destination points (written before and after the route). In both
            // cases only waypoints marked IsRouteElement are written.
            if (!AppSettings.ExportProcedures)
            {
                foreach (Wpt enrouteWpt in Route.Wpts.Where(w => w.IsRouteElement))
                {
                    // "SRW" and "DRW" are removed before "RW", so "DRW27" becomes "27" rather than
                    // "D27".
                    fplFile.AppendLine(pointNo + "=" + enrouteWpt.Identifier.Replace("SRW", "").Replace("DRW", "").Replace("RW", "") + ",0,2");
                    // The type code goes on a line of its own: "0" for these fix kinds, "2" for a
                    // terminal NDB, and otherwise "-1-" plus the enum name, such as "-1-VOR,".
                    // None of these lines contains '=', so the import skips them.
                    if (new WptType[] { WptType.Named, WptType.UnNamed, WptType.Unknown, WptType.ArcAnchor, WptType.Waypoint, WptType.TERPLeg, WptType.Terminal_Waypoint }.Contains(enrouteWpt.Type))
                    {
                        fplFile.AppendLine("0");
                    }
                    else if (enrouteWpt.Type == WptType.Terminal_NDB)
                    {
                        fplFile.AppendLine("2");
                    }
                    else
                    {
                        fplFile.AppendLine("-1-" + Enum.GetName(typeof(WptType), enrouteWpt.Type) + ",");
                    }
                    // Only airport waypoints get a real elevation, looked up through DataMgr. An
                    // unknown airport, like any other waypoint type, gets the fixed elevation
                    // "+000000".
                    if (enrouteWpt.Type == WptType.Airport)
                    {
                        P2ADataLinq.DataModel.Airport airport = DataMgr.GetAirport(enrouteWpt.Identifier);
                        if (airport != null)
                        {
                            fplFile.AppendLine(pointNo + "-LLA=" + Geo.DecLatToDeg(enrouteWpt.Position.Latitude, true, true) + "," + Geo.DecLonToDeg(enrouteWpt.Position.Longitude, true, true) + "," + Helper.CreateExportAltitudeString((int)airport.Elevation, 0, true));
                        }
                        else
                        {
                            fplFile.AppendLine(pointNo + "-LLA=" + Geo.DecLatToDeg(enrouteWpt.Position.Latitude, true, true) + "," + Geo.DecLonToDeg(enrouteWpt.Position.Longitude, true, true) + ",+000000");
                        }
                    }
                    else
                    {
                        fplFile.AppendLine(pointNo + "-LLA=" + Geo.DecLatToDeg(enrouteWpt.Position.Latitude, true, true) + "," + Geo.DecLonToDeg(enrouteWpt.Position.Longitude, true, true) + ",+000000");
                    }
                    // An "-ATC=" line is written only when Via is set, Via is not contained in
                    // NonExportedVias, and Via is shorter than 6 characters.
                    // When the waypoint is owned by an approach, the approach name is used instead
                    // of OwnerName. This cast assumes that an APPR owner is always an Approach.
                    if (!string.IsNullOrEmpty(enrouteWpt.Via))
                    {
                        if (!NonExportedVias.Contains(enrouteWpt.Via))
                        {
                            if (enrouteWpt.Via.Length < 6)
                            {
                                string via = enrouteWpt.OwnerName;
                                if (enrouteWpt.OwnerType == WptOwnerType.APPR)
                                    via = ((P2ADataLinq.DataModel.Approach)enrouteWpt.Owner).ApprName;
                                fplFile.AppendLine("-ATC=" + via + ",");
                            }
                        }
                    }
                    // The identifier is stripped, trimmed and given a trailing "0" for the Ident
                    // line, the same way the departure airport is.
                    string Ident = enrouteWpt.Identifier.Replace("SRW", "").Replace("RW", "").Replace("DRW", "").Trim();
                    fplFile.AppendLine(pointNo + "-Via=");
                    fplFile.AppendLine(pointNo + "-Ident=" + Ident + "0");
                    fplFile.AppendLine(pointNo + "-Type=0");
                    fplFile.AppendLine(pointNo++ + "-Flags=");
                }
            }
            else
            {
                // The airports are excluded by reference, because their blocks are written
                // separately before and after this loop.
                foreach (Wpt wpt in DisplayRoute.Where(w => w.IsRouteElement && w != DepartureWpt && w != DestinationWpt))
                {
                    // A failing waypoint is logged and the loop moves on. Lines already appended
                    // for it stay in the output, and if the failure comes before the Flags line,
                    // pointNo is not advanced, so the next point reuses the number.
                    try
                    {
                        // Waypoints of these types produce no block at all and take no number.
                        if (!new WptType[] { WptType.Unknown, WptType.VFRPatternPoint, WptType.TOD }.Contains(wpt.Type))
                        {
                            fplFile.AppendLine(pointNo + "=" + wpt.Identifier.Replace("SRW", "").Replace("DRW", "").Replace("RW", "") + ",0,2");
                            if (new WptType[] { WptType.Named, WptType.UnNamed, WptType.Unknown, WptType.Waypoint, WptType.ArcSegment, WptType.ArcAnchor, WptType.Terminal_Waypoint, WptType.TERPLeg }.Contains(wpt.Type))
                            {
                                fplFile.AppendLine("0");
                            }
                            else if (wpt.Type == WptType.UserDefined)
                            {
                                // Code lines for the other kinds: user-defined points get "3",
                                // VORs "1", and NDBs or terminal NDBs "2".
                                fplFile.AppendLine("3");
                            }
                            else if (wpt.Type == WptType.VOR)
                            {
                                fplFile.AppendLine("1");
                            }
                            else if (wpt.Type == WptType.Terminal_NDB || wpt.Type == WptType.NDB)
                            {
                                fplFile.AppendLine("2");
                            }
                            else if (wpt.Type == WptType.Runway)
                            {
                                // A runway gets a "-From=" line in place of a type code.
                                fplFile.AppendLine(pointNo + "-From=");
                            }
                            else
                            {
                                fplFile.AppendLine("-1-" + Enum.GetName(typeof(WptType), wpt.Type) + ",");
                            }
                            if (wpt.Type == WptType.Airport)
                            {
                                P2ADataLinq.DataModel.Airport airport = DataMgr.GetAirport(wpt.Identifier);
                                if (airport != null)
                                {
                                    fplFile.AppendLine(pointNo + "-LLA=" + Geo.DecLatToDeg(wpt.Position.Latitude, true, true) + "," + Geo.DecLonToDeg(wpt.Position.Longitude, true, true) + "," + Helper.CreateExportAltitudeString((int)airport.Elevation, 0, true));
                                }
                                else
                                {
                                    fplFile.AppendLine(pointNo + "-LLA=" + Geo.DecLatToDeg(wpt.Position.Latitude, true, true) + "," + Geo.DecLonToDeg(wpt.Position.Longitude, true, true) + ",+000000");
                                }
                            }
                            else
                            {
                                fplFile.AppendLine(pointNo + "-LLA=" + Geo.DecLatToDeg(wpt.Position.Latitude, true, true) + "," + Geo.DecLonToDeg(wpt.Position.Longitude, true, true) + ",+000000");
                            }
                            // Unlike the plain-route branch, this branch also requires a non-empty
                            // OwnerName and places no limit on the length of Via.
                            if (!string.IsNullOrEmpty(wpt.Via))
                            {
                                if (!string.IsNullOrEmpty(wpt.OwnerName))
                                {
                                    if (!NonExportedVias.Contains(wpt.Via))
                                    {
                                        string via = wpt.OwnerName;
                                        if (wpt.OwnerType == WptOwnerType.APPR)
                                            via = ((P2ADataLinq.DataModel.Approach)wpt.Owner).ApprName;
                                        fplFile.AppendLine("-ATC=" + via + ",");
                                    }
                                }
                            }
                            string Ident = wpt.Identifier.Replace("SRW", "").Replace("RW", "").Replace("DRW", "").Trim();
                            // User-defined points leave out the Via, Ident and Type lines, so
                            // their block is the point line, the code "3", the LLA line, an
                            // optional ATC line and Flags.
                            if (wpt.Type != WptType.UserDefined)
                            {
                                fplFile.AppendLine(pointNo + "-Via=");
                                fplFile.AppendLine(pointNo + "-Ident=" + Ident + "0");
                                fplFile.AppendLine(pointNo + "-Type=0");
                            }
                            fplFile.AppendLine(pointNo++ + "-Flags=");
                        }
                    }
                    catch (Exception ex)
                    {
                        classLogger.Error("Exception in FPL Export: " + ex.ToString());
                    }
                }
            }
            // The destination takes the number after the last point written. With two route points
            // it is point 4.
            fplFile.AppendLine(pointNo + "=" + DestinationAirport.IcaoCode + ",0,2");
            fplFile.AppendLine(pointNo + "-From=");
            fplFile.AppendLine(pointNo + "-LLA=" + Geo.DecLatToDeg(DestinationAirport.Position.Latitude, true, true)
             + "," + Geo.DecLonToDeg(DestinationAirport.Position.Longitude, true, true)
             + "," + Helper.CreateExportAltitudeString((int)DestinationAirport.Elevation, 0, true));
            fplFile.AppendLine(pointNo + "-Via=");
            fplFile.AppendLine(pointNo + "-Ident=" + DestinationAirport.IcaoCode + "0");
            fplFile.AppendLine(pointNo + "-Type=0");
            fplFile.AppendLine(pointNo++ + "-Flags=");
            fplFile.AppendLine("[Tuning]");
            // This tuning line is the same for every plan and does not depend on the plan's data.
            fplFile.AppendLine("PropLines=490875,490879,490927,491023,491214,491554,491749,551195");
            // The second argument, false, truncates an existing file. The import reads with the
            // same ISO-8859-1 encoding.
            using (StreamWriter sw = new StreamWriter(FilePath, false, Encoding.GetEncoding("ISO-8859-1")))
            {
                sw.Write(fplFile.ToString());
                sw.Close();
            }
            // The user is told the file was saved, giving only the file name.
            SpeechExchangeMgr.PublishPhrase("Export successful and saved to disk for your use at " + Path.GetFileName(FilePath), "", SpeechExchangeEventType.PublishInfo);
        }

        /// <summary>
        /// Reads the file that ExportToP3DFile writes: the title, rules, cruise altitude and
        /// airports from [Options], and each [CruisePoint] between the two airports as the fix of
        /// its ident nearest to its "-LLA" position, with the airway of its "-ATC" line.
        /// </summary>
        public void ImportFromP3DSectionedFile(string filePath)
        {
            // These two values carry state across lines. ident comes from the latest numbered
            // line, and wp is the waypoint made from the latest "-LLA" line, which a later "-ATC"
            // line updates.
            string ident = null;
            Wpt wp = null;
            foreach (string line in File.ReadAllLines(filePath, Encoding.GetEncoding("ISO-8859-1")))
            {
                // A line with no '=' (IndexOf gives -1) or with '=' first is skipped. This covers
                // section headers and the bare type-code lines such as "0" or "-1-VOR,".
                int split = line.IndexOf('=');
                if (split < 1)
                    continue;
                // Only the first '=' splits the line, so the value may itself contain '='.
                string key = line.Substring(0, split), value = line.Substring(split + 1);
                switch (key)
                {
                    case "TITLE":
                        Name = value;
                        break;
                    case "PLAN_TYPE":
                        // Enum.Parse throws on a name that is not a FltPlanType member, and also
                        // on an empty value.
                        Type = (FltPlanType)Enum.Parse(typeof(FltPlanType), value);
                        break;
                    case "CruisingAlt":
                        // "8500 ft" becomes 8500. Any value that is not an integer makes int.Parse
                        // throw.
                        CruiseAltitude = int.Parse(value.Replace(" ft", ""));
                        break;
                    case "DEP_ICAO":
                        DepartureAirport = DataMgr.GetAirport(value);
                        break;
                    case "ARR_ICAO":
                        DestinationAirport = DataMgr.GetAirport(value);
                        break;
                    // The export writes ATC lines with no point number, so the key is exactly
                    // "-ATC". The value "J5," becomes the airway "J5" on the most recent waypoint.
                    case "-ATC":
                        if (wp != null)
                        {
                            wp.ViaType = RouteVia.viaAirway;
                            wp.Via = value.TrimEnd(',');
                        }
                        break;
                }
                // A key made only of digits starts a point block. From "3=ABC,0,2", ident becomes
                // "ABC". The key is never empty here, because lines with '=' at position 0 were
                // skipped.
                if (key.All(char.IsDigit))
                    ident = value.Split(',')[0];
                else if (key.EndsWith("-LLA"))
                {
                    // wp is cleared first so that an "-ATC" line after an airport point does not
                    // change the previous waypoint.
                    wp = null;
                    // Airport points are skipped by comparing idents. The ?. operator lets this
                    // run even if an airport lookup returned null.
                    if (ident == DepartureAirport?.IcaoCode || ident == DestinationAirport?.IcaoCode)
                        continue;
                    // Only latitude and longitude are read. The elevation field is ignored.
                    string[] lla = value.Split(',');
                    GeoPoint pos = new GeoPoint(Geo.DegLatToDecimal(lla[0]), Geo.DegLonToDecimal(lla[1]));
                    // GetNavFix looks for a known fix with this ident near pos. If none is found,
                    // a waypoint fix is made from the file's position, with ".DP" appended to the
                    // ident.
                    wp = new Wpt(DataMgr.GetNavFix(ident, pos) ?? new NavFix { Identifier = ident + ".DP", Position = pos, Type = NavFixType.Waypoint });
                    // Points are added in file order. Nothing here clears Route first, so the
                    // imported points follow any points it already holds.
                    Route.Add(wp);
                }
            }
        }
    }
}
