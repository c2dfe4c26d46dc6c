/*
 * Builds a PLN flight plan as AceXML text from the current flight plan and writes it to a file.
 * ExportToMSFSFile first appends the XML declaration and a header with the title, plan type, route
 * type, altitude and both airports. It then appends an ordered list of ATCWaypoint elements,
 * starting with the departure airport. AppSettings.ExportProcedures chooses the waypoint path:
 * either only the route waypoints marked Standard, or the SID waypoints, all route waypoints, the
 * STAR waypoints and a closing destination airport waypoint. The finished text overwrites the
 * target file in UTF-8, and then a message naming the file is published through
 * Speech.SpeechExchangeMgr.
 */
using P2ADataLinq.DataModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml.Serialization;
using P2ADataLinq.Properties;
using P2ADataLinq;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Reads the plan's Name, Type, RouteType, CruiseAltitude, both airports, route, aircraft,
        /// ActiveSID, ActiveSTAR and ActiveApproach, so these must be populated before the call.
        /// DepartureAirport.ActiveDepartureRunway(Type) must return a runway. Nothing touches the
        /// disk until the whole document has been built in memory, so an exception while building
        /// leaves any existing file at FilePath unchanged.
        /// </summary>
        public void ExportToMSFSFile(string FilePath)
        {
            // This is for exporting to the MSFS's PLN XML format
            // needs to be saved with a filename of "<my flight name>.pln"

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // The declared UTF-8 encoding matches the Encoding.UTF8 passed to the StreamWriter at
            // the end, so the bytes on disk agree with the declaration.
            sb.AppendLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            // The root element wraps a single FlightPlan.FlightPlan element. Both closing tags are
            // appended after the waypoint branches near the end, so every path through the method
            // must reach them.
            sb.AppendLine("<SimBase.Document Type=\"AceXML\" version=\"1,0\">");

            // Start the Header
            sb.AppendLine(" <Descr>AceXML Document</Descr>");
            sb.AppendLine(" <FlightPlan.FlightPlan>");
            // Only the title and the two airport names pass through Helper.ScrubString.
            // Identifiers, region codes and procedure names further down are concatenated into the
            // XML as they are.
            sb.AppendLine("  <Title>" + Helper.ScrubString(Name) + "</Title>");
            // Enum.GetName writes the member name of Type, so FltPlanType.IFR is written as "IFR".
            sb.AppendLine("  <FPType>" + Enum.GetName(typeof(FltPlanType), Type) + "</FPType>");
            // Only IFR plans carry their own RouteType. Every other plan type is written as a
            // Direct route.
            if (Type == FltPlanType.IFR)
            {
                sb.AppendLine("  <RouteType>" + Enum.GetName(typeof(FltPlanRouteType), RouteType) + "</RouteType>");
            }
            else
            {
                sb.AppendLine("  <RouteType>Direct</RouteType>");
            }

            // Local copies let the K prefix be dropped without changing the plan's properties.
            // These shortened forms are used only to filter SID and STAR waypoints further down;
            // the header and airport waypoints keep the full codes.
            string departureIcao = DepartureAirportICAO;
            string destinationIcao = DestinationAirportICAO;
            if (departureIcao.StartsWith("K"))
            {
                // The first character is removed only when the code also contains a digit. For
                // example, "K1B2" becomes "1B2", while "KABC" stays as it is.
                if (Helper.StringContainsOneOf(departureIcao, new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" }.ToList()))
                {
                    departureIcao = departureIcao.Remove(0, 1);
                }
            }
            // The destination follows the same rule, so STAR waypoint identifiers are compared
            // against "1B2" rather than "K1B2".
            if (destinationIcao.StartsWith("K"))
            {
                if (Helper.StringContainsOneOf(destinationIcao, new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" }.ToList()))
                {
                    destinationIcao = destinationIcao.Remove(0, 1);
                }
            }

            // CruiseAltitude is written through plain string concatenation, with no unit or extra
            // formatting.
            sb.AppendLine("  <CruisingAlt>" + CruiseAltitude + "</CruisingAlt>");
            sb.AppendLine("  <DepartureID>" + DepartureAirportICAO + "</DepartureID>");
            // Each position is written as latitude, longitude and elevation separated by ", ". The
            // int cast drops any fractional part of the elevation toward zero, so 433.8 would be
            // written as 433.
            sb.AppendLine("  <DepartureLLA>" + Geo.DecLatToDeg(DepartureAirport.Position.Latitude, true, true) + ", " + Geo.DecLonToDeg(DepartureAirport.Position.Longitude, true,true) + ", "  + Helper.CreateExportAltitudeString((int)DepartureAirport.Elevation, decimalPlaces: 0, trimTo: true) + "</DepartureLLA>");
            sb.AppendLine("  <DestinationID>" + DestinationAirportICAO + "</DestinationID>");
            sb.AppendLine("  <DestinationLLA>" + Geo.DecLatToDeg(DestinationAirport.Position.Latitude, true, true) + ", " + Geo.DecLonToDeg(DestinationAirport.Position.Longitude, true, true) +  ", " + Helper.CreateExportAltitudeString((int)DestinationAirport.Elevation, decimalPlaces: 0, trimTo: true) + "</DestinationLLA>");
            sb.AppendLine("  <DepartureName>" + Helper.ScrubString(DepartureAirport.Name) + "</DepartureName>");
            sb.AppendLine("  <DestinationName>" + Helper.ScrubString(DestinationAirport.Name) + "</DestinationName>");

            // The AppVersion block holds fixed values that do not depend on the plan being
            // exported.
            sb.AppendLine("  <AppVersion>");
            sb.AppendLine("    <AppVersionMajor>11</AppVersionMajor>");
            sb.AppendLine("    <AppVersionBuild>282174</AppVersionBuild>");
            sb.AppendLine("  </AppVersion>");
            // The departure airport is the first ATCWaypoint in both export branches.
            sb.AppendLine("  <ATCWaypoint id=\"" + DepartureAirport.IcaoCode + "\">");
            sb.AppendLine("    <ATCWaypointType>Airport</ATCWaypointType>");
            sb.AppendLine("    <WorldPosition>" + Geo.DecLatToDeg(DepartureAirport.Position.Latitude, true, true) + ", " + Geo.DecLonToDeg(DepartureAirport.Position.Longitude, true, true) +  ", " + Helper.CreateExportAltitudeString((int)DepartureAirport.Elevation, decimalPlaces: 0, trimTo: true) + "</WorldPosition>");
            // TrimStart('0') removes leading zeros, so runway "09" is written as 9 and "27" stays
            // 27; a number made only of zeros would become empty. ActiveDepartureRunway(Type) is
            // called again for each use here, so it must keep returning a non-null runway.
            sb.AppendLine("      <RunwayNumberFP>" + DepartureAirport.ActiveDepartureRunway(Type).RwyNumber.TrimStart('0') + "</RunwayNumberFP>" );
            // The designator element is emitted only when the runway has one, such as "L" for
            // runway 09L.
            if (!String.IsNullOrEmpty(DepartureAirport.ActiveDepartureRunway(Type).RwyDesignator))
            {
                sb.AppendLine("      <RunwayDesignatorFP>" + DepartureAirport.ActiveDepartureRunway(Type).RwyDesignator + "</RunwayDesignatorFP>");
            }
            sb.AppendLine("    <ICAO>");
            sb.AppendLine("      <ICAOIdent>" + DepartureAirportICAO + "</ICAOIdent>");
            sb.AppendLine("    </ICAO>");
            sb.AppendLine("  </ATCWaypoint>");

            // With procedures off, only route waypoints whose Standard flag is set are written,
            // each with its airway, and no destination airport element follows the loop. With
            // procedures on, the else branch writes the full ordered sequence instead.
            if (!AppSettings.ExportProcedures)
            {
                foreach (var waypoint in route.Wpts.Where(w => w.Standard))
                {
                    // Hyphen and "+" characters are stripped from the id attribute, so for example
                    // "T-ABC" becomes "TABC".
                    sb.AppendLine("  <ATCWaypoint id=\"" + waypoint.Identifier.Replace("-", "").Replace("+", "") + "\">");
                    // These types all map to Intersection, and Terminal_NDB maps to NDB. Any other
                    // type falls through to its own enum member name, so WptType.VOR writes "VOR"
                    // and WptType.Airport writes "Airport".
                    if (new[] { WptType.Named, WptType.UnNamed, WptType.Unknown, WptType.ArcAnchor, WptType.Waypoint, WptType.TERPLeg, WptType.Terminal_Waypoint, WptType.NavFix }.Contains(waypoint.Type))
                    {
                        sb.AppendLine("    <ATCWaypointType>Intersection</ATCWaypointType>");
                    }
                    else if (waypoint.Type == WptType.Terminal_NDB)
                    {
                        sb.AppendLine("    <ATCWaypointType>NDB</ATCWaypointType>");
                    }
                    else
                    {
                        sb.AppendLine("    <ATCWaypointType>" + Enum.GetName(typeof(WptType), waypoint.Type) + "</ATCWaypointType>");
                    }

                    // An airport waypoint prefers the elevation of the airport that
                    // DataMgr.GetAirport returns for its identifier. When no airport comes back,
                    // the waypoint's TargetAltitude is used, which is also what every non-airport
                    // waypoint uses.
                    if (waypoint.Type == WptType.Airport)
                    {
                        var airport = DataMgr.GetAirport(waypoint.Identifier);
                        if (airport != null)
                        {
                            sb.AppendLine("    <WorldPosition>" + Geo.DecLatToDeg(waypoint.Position.Latitude, true, true) + ", " + Geo.DecLonToDeg(waypoint.Position.Longitude, true, true) + ", " + Helper.CreateExportAltitudeString((int)airport.Elevation, decimalPlaces: 0, trimTo: true) + "</WorldPosition>");
                        }
                        else
                        {
                            sb.AppendLine("    <WorldPosition>" + Geo.DecLatToDeg(waypoint.Position.Latitude, true, true) + ", " + Geo.DecLonToDeg(waypoint.Position.Longitude, true, true) + ", " + Helper.CreateExportAltitudeString((int)(waypoint.TargetAltitude), decimalPlaces: 0, trimTo: true) + "</WorldPosition>");
                        }
                    }
                    else
                    {                        
                        sb.AppendLine("    <WorldPosition>" + Geo.DecLatToDeg(waypoint.Position.Latitude, true, true) + ", " + Geo.DecLonToDeg(waypoint.Position.Longitude, true, true) + ", " + Helper.CreateExportAltitudeString((int)(waypoint.TargetAltitude), decimalPlaces: 0, trimTo: true) + "</WorldPosition>");
                    }

                    if (!string.IsNullOrEmpty(waypoint.Via))
                    {
                        // Via is written as the ATCAirway element only when it is not in the aircraft
                        // collection and is shorter than 6 characters.
                        if (!aircraft.Contains(waypoint.Via))
                        {
                            // For example, a Via of "J80" (3 characters) is written, while a
                            // 6-character value is left out.
                            if (waypoint.Via.Length < 6)
                            {
                                sb.AppendLine("    <ATCAirway>" + waypoint.Via + "</ATCAirway>");
                            }
                        }
                    }

                    // Unlike the id attribute, ICAOIdent is also trimmed. An identifier " T-ABC "
                    // therefore gives id " TABC " but ICAOIdent "TABC".
                    var cleanedName = waypoint.Identifier.Replace("-", "").Replace("+", "").Trim();
                    sb.AppendLine("    <ICAO>");
                    // ICAORegion comes from each route waypoint's own CountryCode, whereas the SID
                    // and STAR waypoints in the other branch take the airport's code.
                    sb.AppendLine("      <ICAORegion>" + waypoint.CountryCode + "</ICAORegion>");
                    sb.AppendLine("      <ICAOIdent>" + cleanedName + "</ICAOIdent>");
                    sb.AppendLine("    </ICAO>");
                    sb.AppendLine("  </ATCWaypoint>");
                }
            }
            else
            {
                // This is a bit more complex. There is a specific order to the waypoints procedures and points that must be followed

                // Do SID Waypoints First

                if (ActiveSID != null)
                {
                    // A SID waypoint is skipped when its identifier contains the shortened
                    // departure code, or when it has no PreviousWaypoint. As a result, a point
                    // with no predecessor in the procedure is never written.
                    foreach (var wpt in ActiveSID.NamedWpts)
                    {
                        if (!wpt.Identifier.Contains(departureIcao))
                        {
                            if (wpt.PreviousWaypoint != null)
                            {
                                sb.AppendLine("  <ATCWaypoint id=\"" + wpt.Identifier.Replace("-", "").Replace("+", "") + "\">");
                                // A TERPLeg waypoint keeps its leg in Tag, and the cast requires
                                // Tag to hold a TERPLeg. The leg's NavFix type then chooses VOR,
                                // NDB or Intersection, and a missing NavFix falls back to
                                // Intersection.
                                if (wpt.Type == WptType.TERPLeg)
                                {
                                    var leg = (TERPLeg)wpt.Tag;
                                    if (leg.NavFix != null)
                                    {
                                        switch (leg.NavFix.Type)
                                        {
                                            case NavFixType.VOR:
                                                sb.AppendLine("    <ATCWaypointType>VOR</ATCWaypointType>");
                                                break;
                                            case NavFixType.NDB:
                                                sb.AppendLine("    <ATCWaypointType>NDB</ATCWaypointType>");
                                                break;
                                            default:
                                                sb.AppendLine("    <ATCWaypointType>Intersection</ATCWaypointType>");
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        sb.AppendLine("    <ATCWaypointType>Intersection</ATCWaypointType>");
                                    }
                                }
                                else if (wpt.Type == WptType.VOR)
                                {
                                    sb.AppendLine("    <ATCWaypointType>VOR</ATCWaypointType>");
                                }
                                else if (wpt.Type == WptType.Terminal_NDB || wpt.Type == WptType.NDB)
                                {
                                    sb.AppendLine("    <ATCWaypointType>NDB</ATCWaypointType>");
                                }
                                else
                                {
                                    sb.AppendLine("    <ATCWaypointType>Intersection</ATCWaypointType>");
                                }

                                sb.AppendLine("    <WorldPosition>" + Geo.DecLatToDeg(wpt.Position.Latitude, true, true) + ", " + Geo.DecLonToDeg(wpt.Position.Longitude, true, true) + ", " + Helper.CreateExportAltitudeString((int)(wpt.TargetAltitude), decimalPlaces: 0, trimTo: true) + "</WorldPosition>");
                                // Every SID waypoint written repeats the SID name and its
                                // ActiveRunway, so ActiveRunway must be set whenever ActiveSID is.
                                sb.AppendLine("    <DepartureFP>" + ActiveSID.Name + "</DepartureFP>");
                                sb.AppendLine("      <RunwayNumberFP>" + ActiveSID.ActiveRunway.RwyNumber.TrimStart('0') + "</RunwayNumberFP>");
                                if (!String.IsNullOrEmpty(ActiveSID.ActiveRunway.RwyDesignator))
                                {
                                    sb.AppendLine("      <RunwayDesignatorFP>" + ActiveSID.ActiveRunway.RwyDesignator + "</RunwayDesignatorFP>");
                                }
                                sb.AppendLine("    <ICAO>");
                                // The region is taken from the departure airport rather than the
                                // waypoint. ICAOIdent keeps the raw identifier, including any "-"
                                // or "+" that the id attribute drops.
                                sb.AppendLine("      <ICAORegion>" + DepartureAirport.CountryCode + "</ICAORegion>");
                                sb.AppendLine("      <ICAOIdent>" + wpt.Identifier + "</ICAOIdent>");
                                sb.AppendLine("    </ICAO>");
                                sb.AppendLine("  </ATCWaypoint>");
                            }
                        }
                    }
                }

                // Now do remaining Route Waypoints

                foreach (var waypoint in route.Wpts)
                {
                    // Unlike the non-procedure branch, every route waypoint is written here
                    // whatever its Standard flag, and no ATCAirway element is added. The type
                    // mapping is reduced, so airports and every other type that is not a VOR or
                    // NDB become Intersection.
                    sb.AppendLine("  <ATCWaypoint id=\"" + waypoint.Identifier.Replace("-", "").Replace("+", "") + "\">");
                    if (waypoint.Type == WptType.VOR)
                    {
                        sb.AppendLine("    <ATCWaypointType>VOR</ATCWaypointType>");
                    }
                    else if (waypoint.Type == WptType.Terminal_NDB || waypoint.Type == WptType.NDB)
                    {
                        sb.AppendLine("    <ATCWaypointType>NDB</ATCWaypointType>");
                    }
                    else
                    {
                        sb.AppendLine("    <ATCWaypointType>Intersection</ATCWaypointType>");
                    }
                    // Route waypoints here always take TargetAltitude as their elevation, with no
                    // airport lookup.
                    sb.AppendLine("    <WorldPosition>" + Geo.DecLatToDeg(waypoint.Position.Latitude, true, true) + ", " + Geo.DecLonToDeg(waypoint.Position.Longitude, true, true)  + ", " + Helper.CreateExportAltitudeString((int)(waypoint.TargetAltitude), decimalPlaces: 0, trimTo: true) + "</WorldPosition>");
                    sb.AppendLine("    <ICAO>");
                    sb.AppendLine("      <ICAORegion>" + waypoint.CountryCode + "</ICAORegion>");
                    sb.AppendLine("      <ICAOIdent>" + waypoint.Identifier + "</ICAOIdent>");
                    sb.AppendLine("    </ICAO>");
                    sb.AppendLine("  </ATCWaypoint>");
                }

                // Then do the STAR waypoints

                if (ActiveSTAR != null)
                {
                    // STAR waypoints use the same filters as the SID. Identifiers containing the
                    // shortened destination code are skipped, and so are waypoints with no
                    // PreviousWaypoint.
                    foreach (var wpt in ActiveSTAR.NamedWpts)
                    {
                        if (!wpt.Identifier.Contains(destinationIcao))
                        {
                            if (wpt.PreviousWaypoint != null)
                            {
                                sb.AppendLine("  <ATCWaypoint id=\"" + wpt.Identifier.Replace("-", "").Replace("+", "") + "\">");
                                if (wpt.Type == WptType.TERPLeg)
                                {
                                    // As for the SID, Tag must hold a TERPLeg, and the NavFix type
                                    // chooses the waypoint type, falling back to Intersection.
                                    var leg = (TERPLeg)wpt.Tag;
                                    if (leg.NavFix != null)
                                    {
                                        switch (leg.NavFix.Type)
                                        {
                                            case NavFixType.VOR:
                                                sb.AppendLine("    <ATCWaypointType>VOR</ATCWaypointType>");
                                                break;
                                            case NavFixType.NDB:
                                                sb.AppendLine("    <ATCWaypointType>NDB</ATCWaypointType>");
                                                break;
                                            default:
                                                sb.AppendLine("    <ATCWaypointType>Intersection</ATCWaypointType>");
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        sb.AppendLine("    <ATCWaypointType>Intersection</ATCWaypointType>");
                                    }
                                }
                                else if (wpt.Type == WptType.VOR)
                                {
                                    sb.AppendLine("    <ATCWaypointType>VOR</ATCWaypointType>");
                                }
                                else if (wpt.Type == WptType.Terminal_NDB || wpt.Type == WptType.NDB)
                                {
                                    sb.AppendLine("    <ATCWaypointType>NDB</ATCWaypointType>");
                                }
                                else
                                {
                                    sb.AppendLine("    <ATCWaypointType>Intersection</ATCWaypointType>");
                                }

                                sb.AppendLine("    <WorldPosition>" + Geo.DecLatToDeg(wpt.Position.Latitude, true, true) + ", " + Geo.DecLonToDeg(wpt.Position.Longitude, true, true) + ", " + Helper.CreateExportAltitudeString((int)(wpt.TargetAltitude), decimalPlaces: 0, trimTo: true) + "</WorldPosition>");
                                // Each STAR waypoint carries the STAR name and its ActiveRunway,
                                // so ActiveRunway must be non-null whenever ActiveSTAR is set.
                                sb.AppendLine("    <ArrivalFP>" + ActiveSTAR.Name + "</ArrivalFP>");
                                sb.AppendLine("      <RunwayNumberFP>" + ActiveSTAR.ActiveRunway.RwyNumber.TrimStart('0') + "</RunwayNumberFP>");
                                if (!String.IsNullOrEmpty(ActiveSTAR.ActiveRunway.RwyDesignator))
                                {
                                    sb.AppendLine("      <RunwayDesignatorFP>" + ActiveSTAR.ActiveRunway.RwyDesignator + "</RunwayDesignatorFP>");
                                }
                                sb.AppendLine("    <ICAO>");
                                // The region comes from the destination airport, and ICAOIdent
                                // keeps the raw identifier, as in the SID loop.
                                sb.AppendLine("      <ICAORegion>" + DestinationAirport.CountryCode + "</ICAORegion>");
                                sb.AppendLine("      <ICAOIdent>" + wpt.Identifier + "</ICAOIdent>");
                                sb.AppendLine("    </ICAO>");
                                sb.AppendLine("  </ATCWaypoint>");
                            }
                        }
                    }
                }

                // The destination airport closes the list only in this branch. Its runway elements
                // come from the approach or from the airport's active arrival runway.
                sb.AppendLine("  <ATCWaypoint id=\"" + DestinationAirport.IcaoCode + "\">");
                sb.AppendLine("    <ATCWaypointType>Airport</ATCWaypointType>");
                sb.AppendLine("    <WorldPosition>" + Geo.DecLatToDeg(DestinationAirport.Position.Latitude, true, true) + ", " + Geo.DecLonToDeg(DestinationAirport.Position.Longitude, true, true) + ", " + Helper.CreateExportAltitudeString((int)DestinationAirport.Elevation, decimalPlaces: 0, trimTo: true) + "</WorldPosition>");
                if (ActiveApproach != null)
                {
                    // A non-visual approach supplies its suffix when present, its TypeStr and its
                    // own runway. A VisualStraightIn approach is handled the same way as having no
                    // approach at all, and uses the airport's active arrival runway.
                    if (ActiveApproach.Type != ApproachType.VisualStraightIn)
                    {
                        if (!string.IsNullOrEmpty(ActiveApproach.Suffix))
                        {
                            sb.AppendLine("      <SuffixFP>" + ActiveApproach.Suffix + "</SuffixFP>");
                        }
                        sb.AppendLine("      <ApproachTypeFP>" + ActiveApproach.TypeStr + "</ApproachTypeFP>");
                        sb.AppendLine("      <RunwayNumberFP>" + ActiveApproach.Runway.RwyNumber.TrimStart('0') + "</RunwayNumberFP>");
                        if (!string.IsNullOrEmpty(ActiveApproach.Runway.RwyDesignator))
                        {
                            sb.AppendLine("      <RunwayDesignatorFP>" + ActiveApproach.Runway.RwyDesignator + "</RunwayDesignatorFP>");
                        }
                    }
                    else
                    {
                        // When ActiveArrivalRunway(Type) returns null, the destination waypoint is
                        // written with no runway elements at all.
                        if (DestinationAirport.ActiveArrivalRunway(Type) != null)
                        {
                            sb.AppendLine("      <RunwayNumberFP>" + DestinationAirport.ActiveArrivalRunway(Type).RwyNumber.TrimStart('0') + "</RunwayNumberFP>");
                            if (!String.IsNullOrEmpty(DestinationAirport.ActiveArrivalRunway(Type).RwyDesignator))
                            {
                                sb.AppendLine("      <RunwayDesignatorFP>" + DestinationAirport.ActiveArrivalRunway(Type).RwyDesignator + "</RunwayDesignatorFP>");
                            }
                        }
                    }
                }
                else
                {
                    // This is the same fallback as for a visual approach, taken when no approach
                    // is selected.
                    if (DestinationAirport.ActiveArrivalRunway(Type) != null)
                    {
                        sb.AppendLine("      <RunwayNumberFP>" + DestinationAirport.ActiveArrivalRunway(Type).RwyNumber.TrimStart('0') + "</RunwayNumberFP>");
                        if (!String.IsNullOrEmpty(DestinationAirport.ActiveArrivalRunway(Type).RwyDesignator))
                        {
                            sb.AppendLine("      <RunwayDesignatorFP>" + DestinationAirport.ActiveArrivalRunway(Type).RwyDesignator + "</RunwayDesignatorFP>");
                        }
                    }
                }
                sb.AppendLine("    <ICAO>");
                // Like the departure waypoint, the destination waypoint has an ICAOIdent but no
                // ICAORegion.
                sb.AppendLine("      <ICAOIdent>" + DestinationAirport.IcaoCode + "</ICAOIdent>");
                sb.AppendLine("    </ICAO>");
                sb.AppendLine("  </ATCWaypoint>");

            }



            // Both branches join here, so the document is closed the same way whichever waypoints
            // were written.
            sb.AppendLine(" </FlightPlan.FlightPlan>");
            sb.AppendLine("</SimBase.Document>");


            // Write it to a file
            using (StreamWriter sw = new StreamWriter(FilePath, false, Encoding.UTF8))
            {
                // Passing false to the StreamWriter replaces any existing file instead of
                // appending to it. Encoding.UTF8 also writes a byte order mark before the
                // declaration.
                sw.Write(sb.ToString());
                sw.Close();
            }
            
            // Path.GetFileName removes the directory, so only a name such as "MyFlight.pln"
            // appears in the message. The message is published only after the write succeeds,
            // because an exception from the StreamWriter leaves the method before this line.
            Speech.SpeechExchangeMgr.PublishPhrase("Exported MSFS PLN File to " + Path.GetFileName(FilePath), "", Speech.SpeechExchangeEventType.PublishInfo);
        }


    }
}
