/*
 * Builds a flight plan text for FS9 from this plan's airports, cruise altitude and route, writes
 * it to the given path as ASCII and then announces the export through the speech manager. A header
 * block comes first, then numbered waypoint lines, then a final line for the destination airport.
 * The AppSettings.ExportSIDSTARWaypoints setting picks the waypoint source: route.Wpts when off,
 * DisplayRoute when on. One counter numbers the waypoints in both branches, so the destination
 * always takes the number after the last waypoint written.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using System;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.IO;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        public void ExportToFS9File(string FilePath)
        {
            // All text is collected in memory first, so the file is only created once every line
            // has been built.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_1);
            sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_2);

            sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_Title + Name);
            // With no description the fallback is the two ICAO codes, for example "AAAA-BBBB".
            if (string.IsNullOrEmpty(Description))
                sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_Descr + DepartureAirportICAO + "-" + DestinationAirportICAO);
            else
                sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_Descr + Description);
            // Enum.GetName returns null for a value that is not defined in FltPlanType, and the
            // line then ends right after its prefix.
            sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_Type + Enum.GetName(typeof(FltPlanType), Type));
            sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_Traffic_Blank);

                sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_Cruise + CruiseAltitude.ToString());

            // The coordinates use Geo's degree format, and the elevation is cast to int before
            // formatting, so 123.9 becomes 123.
            sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_Departure + DepartureAirportICAO + @","
                                                                     + Geo.DecLatToDeg(DepartureAirport.Position.Latitude, false, false) + ","
                                                                     + Geo.DecLonToDeg(DepartureAirport.Position.Longitude, false, false) + ","
                                                                     + Helper.CreateExportAltitudeString((int)DepartureAirport.Elevation.Value));

            // The runway line is written only when ActiveDepartureRunway finds a runway for this
            // plan type; "RW25L" is written as "25L".
            if (DepartureAirport.ActiveDepartureRunway(Type) != null)
                sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_DepartureRwy + DepartureAirport.ActiveDepartureRunway(Type).Name.Replace(@"RW", ""));

            sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_Destination + DestinationAirportICAO + @","
                                                                    + Geo.DecLatToDeg(DestinationAirport.Position.Latitude, false, false) + ","
                                                                    + Geo.DecLonToDeg(DestinationAirport.Position.Longitude, false, false) + ","
                                                                    + Helper.CreateExportAltitudeString((int)DestinationAirport.Elevation.Value));
            sb.AppendLine(@"DepartureName=" + DepartureAirport.Name);
            sb.AppendLine(@"DestinationName=" + DestinationAirport.Name);
            // This line has the same layout as a waypoint line: the ICAO code in both name fields,
            // then position and elevation, then ",0".
            sb.AppendLine(ObfuscatorString.Exporter_FS_FileHeder_Departure + DepartureAirportICAO + @","
                                                                     + DepartureAirportICAO + @","
                                                                     + Geo.DecLatToDeg(DepartureAirport.Position.Latitude, false, false) + ","
                                                                     + Geo.DecLonToDeg(DepartureAirport.Position.Longitude, false, false) + ","
                                                                     + Helper.CreateExportAltitudeString((int)DepartureAirport.Elevation.Value) + @",0");


            // The counter starts at 1 and goes up only after a waypoint line is finished, so
            // skipped points leave no gaps in the numbering.
            int wptNr = 1;

            if (!AppSettings.ExportSIDSTARWaypoints)
            {
                // The T_Bar start, procedure-turn and end points are filtered out here. ToList
                // takes a snapshot of the list before the loop runs.
                foreach (var aWpt in route.Wpts.Where(n => n.Type != WptType.T_Bar_Start && n.Type != WptType.T_Bar_PT && n.Type != WptType.T_Bar_End).ToList())
                {
                    // TOD points pass the filter but are skipped here, and they do not use up a
                    // number.
                    if(aWpt.Type != WptType.TOD) 
                    {
                        int aFSAlt = 0;

                        // Every occurrence of the markers is removed, so "LA_ABC:LA" becomes
                        // "ABC".
                        string PointName = aWpt.Identifier.Replace(@"LA_", "").Replace(@"TA_", "").Replace(@":LA", "");

                        sb.Append(@"Waypoint." + wptNr.ToString() + @"=" + PointName + @"," + PointName + @",");

                        // The type code goes after the two name fields: 6 for airports and
                        // runways, 3 for VOR, 2 for NDB and 4 for anything else. Only the first
                        // four cases read an elevation from Tag.
                        switch (aWpt.Type)
                        {
                            case WptType.Airport:
                                sb.Append(@"6,");
                                // Tag must hold an object of the matching type. In this branch a
                                // failed cast is not caught, so the whole export stops before any
                                // file is written.
                                aFSAlt = (int)((Airport)aWpt.Tag).Elevation.Value;
                                break;
                            case WptType.Runway:
                                sb.Append(@"6,");
                                aFSAlt = (int)((Runway)aWpt.Tag).Elevation.Value;
                                break;
                            case WptType.VOR:
                                sb.Append(@"3,");
                                aFSAlt = (int)((VOR)aWpt.Tag).Elevation.Value;
                                break;
                            case WptType.NDB:
                            case WptType.Terminal_NDB:
                                sb.Append(@"2,");
                                aFSAlt = (int)((NDB)aWpt.Tag).Elevation.Value;
                                break;
                            // Points that are not navaids keep an altitude of 0.
                            default:
                                sb.Append(@"4,");
                                break;
                        }

                        sb.Append(Geo.DecLatToDeg(aWpt.Position.Latitude, false, false) + @"," + Geo.DecLonToDeg(aWpt.Position.Longitude, false, false) + @"," + Helper.CreateExportAltitudeString(aFSAlt));
                        // The comparison ignores case. Anything other than DIRECT adds the airway
                        // after the "VIA." prefix is removed, so "VIA.UL607" writes ",0,UL607".
                        if (aWpt.Via.ToUpper() == "DIRECT")
                        { sb.AppendLine(@",0"); }
                        else
                        { sb.AppendLine(@",0," + aWpt.Via.Replace(@"VIA.", "")); }
                        wptNr++;
                    }

                }
            }
            else
            {
                // Unknown, user-defined, VFR pattern and TOD points are excluded before the loop
                // starts.
                foreach (var aWpt in DisplayRoute.Where(n => n.Type != WptType.Unknown &&
                                                          n.Type != WptType.UserDefined &&
                                                          n.Type != WptType.VFRPatternPoint &&
                                                          n.Type != WptType.TOD).ToList())
                {
                    // In this branch a failure on one waypoint is logged and the loop moves on.
                    // The counter is not increased for that point.
                    try
                    {
                        if (!new WptType[] { WptType.Unknown, WptType.UserDefined, WptType.VFRPatternPoint, WptType.TOD }.Contains(aWpt.Type))
                        {
                            int aFSAlt = 0;

                            string PointName = aWpt.Identifier.Replace(@"LA_", "").Replace(@"TA_", "").Replace(@":LA", "");

                            sb.Append(@"Waypoint." + wptNr.ToString() + @"=" + PointName + @"," + PointName + @",");

                            switch (aWpt.Type)
                            {
                                case WptType.Airport:
                                    sb.Append(@"6,");
                                    aFSAlt = (int)((Airport)aWpt.Tag).Elevation.Value;
                                    break;
                                case WptType.Runway:
                                    sb.Append(@"6,");
                                    aFSAlt = (int)((Runway)aWpt.Tag).Elevation.Value;
                                    break;
                                case WptType.VOR:
                                    sb.Append(@"3,");
                                    aFSAlt = (int)((VOR)aWpt.Tag).Elevation.Value;
                                    break;
                                case WptType.NDB:
                                case WptType.Terminal_NDB:
                                    sb.Append(@"2,");
                                    aFSAlt = (int)((NDB)aWpt.Tag).Elevation.Value;
                                    break;
                                // A TERPLeg has no typed Tag here, so its type code comes from a
                                // navfix lookup instead. Its altitude stays 0.
                                case WptType.TERPLeg:
                                    if (aWpt.NavFix_Id == 0)
                                        sb.Append(@"4,");
                                    else
                                    {
                                        // The lookup uses both the identifier and the position, so
                                        // a name that is used in several places resolves to the
                                        // nearest fix.
                                        NavFix aNavFix = DataMgr.GetNearestNavFix(aWpt.Identifier, aWpt.Position);

                                        if (aNavFix != null)
                                        {
                                            switch (aNavFix.Type)
                                            {
                                                case NavFixType.NDB:
                                                    sb.Append(@"2,");
                                                    break;
                                                case NavFixType.VOR:
                                                    sb.Append(@"3,");
                                                    break;
                                                default:
                                                    // Airport fixes get 6; any other navfix type, like a
                                                    // missing fix, falls back to 4.
                                                    if (aNavFix.Type == NavFixType.Airport)
                                                        sb.Append(@"6,");
                                                    else
                                                        sb.Append(@"4,");
                                                    break;
                                            }
                                        }
                                        else
                                            sb.Append(@"4,");
                                    }
                                    break;
                                default:
                                    sb.Append(@"4,");
                                    break;
                            }

                        
                            // This branch formats the altitude with Helper.CreateAltitudeString,
                            // while the other branch uses CreateExportAltitudeString.
                            sb.Append(Geo.DecLatToDeg(aWpt.Position.Latitude, false, false) + @"," + Geo.DecLonToDeg(aWpt.Position.Longitude, false, false) + @"," + Helper.CreateAltitudeString(aFSAlt));
                            if (aWpt.Via.ToUpper() == "DIRECT")
                            { sb.AppendLine(@",0"); }
                            else
                            { sb.AppendLine(@",0," + aWpt.Via.Replace("VIA.", "").Replace("HOLD_", "").Replace(@"VIA.", "").Trim()); }
                            wptNr++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and the loop continues with the next waypoint.
                        classLogger.Error(@"Error exporting FS waypoint: " + ex.ToString());
                    }
                }
            }

            // The destination is always the last waypoint line. For example, if three waypoints
            // were written, it becomes Waypoint.4 and takes its elevation from DestinationAirport.
            sb.AppendLine(@"Waypoint." + wptNr.ToString() + @"=" + DestinationAirportICAO + @"," + DestinationAirportICAO + @","
                + Geo.DecLatToDeg(DestinationAirport.Position.Latitude, false, false) + ","
                + Geo.DecLonToDeg(DestinationAirport.Position.Longitude, false, false) + ","
                + Helper.CreateExportAltitudeString((int)DestinationAirport.Elevation.Value) + ",0");

            // Passing false overwrites any existing file. The ASCII encoding turns characters
            // outside ASCII, such as accented letters in airport names, into '?'.
            using (StreamWriter sw = new StreamWriter(FilePath, false, Encoding.ASCII))
            {
                sw.Write(sb.ToString());
                sw.Close();
            }

            // Only the file name is spoken, not the full path. The break tags add short pauses in
            // the speech output.
            SpeechExchangeMgr.PublishPhrase(@"FS Flight plan: <break time=""200ms""/> " + Path.GetFileName(FilePath) + @" <break time=""200ms""/> exported to FS default flight plan directory", "", SpeechExchangeEventType.PublishInfo);
        }

    }
}
