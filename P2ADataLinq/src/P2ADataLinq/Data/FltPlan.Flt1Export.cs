/*
 * Writes the flight plan's route to a sectioned text file of key=value lines. The route is first
 * copied and filtered: parking spots are dropped, and one of two forms of SID/STAR points is
 * dropped depending on an app setting. The filtered list is then walked twice. The first pass
 * writes a WAYPOINT block per point with its type, country code and coordinates. The second pass
 * writes a shorter Ident/type/country entry per point under GENERALINFO. The whole text is built
 * in memory, written in one call with a fixed single-byte encoding, and then announced through the
 * speech exchange.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.VisualBasic;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Overwrites any existing file at FilePath, because the writer is opened with append set
        /// to false.
        /// </summary>
        public void ExportToFlt1File(string FilePath)
        {
            // All output is built in memory first, so an exception during a lookup or cast leaves
            // the target file untouched.
            StringBuilder content = new StringBuilder();
            content.AppendLine("[FLIGHTPLAN.1]");
            content.AppendLine("DESCRIPTION=IFR Enroute to Destination");
            // The UTC time is formatted with the current culture's default format, and a literal Z
            // is appended after it.
            content.AppendLine($"CreationDate={DateAndTime.Now.ToUniversalTime().ToString()}Z");

            // Add waypoints
            content.AppendLine("[WAYPOINT_LIST]");

            // include route
            List<Wpt> CleanRoute = new List<Wpt>();
            // Filtering a new list means the RemoveAll calls below never change DisplayRoute
            // itself.
            CleanRoute.AddRange(DisplayRoute);
            // Remove destination parking spot.  For some reason only .pln files allow this.
            // It is implied in .flt if an airport is the destination.
            // It will be wrong if they also chose a named destination runway instead of an airport passed here.
            int numRemoved = CleanRoute.RemoveAll(wpt => wpt.Type == WptType.Parking);
            // Exactly one branch runs, so only one form of the SID/STAR points survives. With the
            // setting off, NavFix points whose Source holds SID or STAR and also P3D or R2P are
            // removed. With it on, TERPLeg points matching the same markers are removed instead.
            // For example, a NavFix with Source "P3D SID" is dropped only when the setting is off.
            if (!AppSettings.ExportSIDSTARWaypoints)
            {
                numRemoved = CleanRoute.RemoveAll(x => (x.Type == WptType.NavFix && (((NavFix)x.Tag).Source.Contains("SID") || ((NavFix)x.Tag).Source.Contains("STAR")) && (((NavFix)x.Tag).Source.Contains("P3D") || ((NavFix)x.Tag).Source.Contains("R2P"))));
            }
            else
            {
                numRemoved = CleanRoute.RemoveAll(x => (x.Type == WptType.TERPLeg && (((TERPLeg)x.Tag).Source.Contains("SID") || ((TERPLeg)x.Tag).Source.Contains("STAR")) && (((TERPLeg)x.Tag).Source.Contains("P3D") || ((TERPLeg)x.Tag).Source.Contains("R2P"))));
            }
            foreach (Wpt wpt in CleanRoute)
            {
                content.AppendLine("[WAYPOINT]");
                content.AppendLine($"Identifier={wpt.Identifier}");
                // strWptType is assigned in every case of the switch, so it is definitely set
                // before it is written. CountryCode stays empty unless a case finds one.
                string CountryCode = ""; string strWptType;
                // Each case casts Tag to the type its WptType implies, so a Tag of another type
                // throws InvalidCastException.
                switch (wpt.Type)
                {
                    case WptType.Airport:
                        strWptType = "Airport";
                        CountryCode = ((Airport)wpt.Tag).CountryCode;
                        break;
                    case WptType.Runway:
                        strWptType = "Airport";
                        // A Runway waypoint may carry either a Runway or an Airport as its Tag.
                        // Either way it is written with type Airport.
                        if (wpt.Tag is Runway)
                        {
                            CountryCode = ((Runway)wpt.Tag).Airport.CountryCode;
                        }
                        else if (wpt.Tag is Airport)
                        {
                            CountryCode = ((Airport)wpt.Tag).CountryCode;
                        }
                        else
                        {
                            // Other waypoints take the country code of the airport with the same identifier, if any.
                            Airport tmpApt = DataMgr.GetAirport(wpt.Identifier);
                            if (tmpApt != null)
                            {
                                CountryCode = tmpApt.CountryCode;
                            }
                        }
                        break;
                    case WptType.VOR:
                        strWptType = "VOR";
                        CountryCode = ((VOR)wpt.Tag).CountryCode;
                        break;
                    case WptType.NDB:
                        strWptType = "NDB";
                        CountryCode = ((NDB)wpt.Tag).CountryCode;
                        break;
                    case WptType.NavFix:
                        strWptType = "User";
                        CountryCode = ((NavFix)wpt.Tag).CountryCode;
                        break;
                    case WptType.TERPLeg:
                        // OriginalPos and Position will frequently be different but we need the original
                        // Try this to get correct Country Code
                        TERPLeg terpLeg = (TERPLeg)wpt.Tag;
                        NavFix navFix = null;
                        // NavaidNavFixId takes precedence over NavFixId. An id of zero or less
                        // counts as absent. If neither id resolves to a fix, CountryCode stays
                        // empty.
                        if (terpLeg.NavaidNavFixId > 0)
                        {
                            navFix = DataMgr.GetNavFix((long)terpLeg.NavaidNavFixId);
                        }
                        else if (terpLeg.NavFixId > 0)
                        {
                            navFix = DataMgr.GetNavFix((long)terpLeg.NavFixId);
                        }
                        if (navFix != null)
                        {
                            CountryCode = navFix.CountryCode;
                        }
                        strWptType = "User";
                        break;
                    // Any other waypoint type is written as a User point with an empty country
                    // code.
                    default:
                        strWptType = "User";
                        break;
                }
                content.AppendLine($"FSTrans Type={strWptType}");

                // The country code comes from the navigation data, so FSTrans gets it in the pln file.
                content.AppendLine($"CountryCode={CountryCode}");

                // Coordinates use the invariant culture, so the decimal separator is always a point.
                content.AppendLine($"Latitude={wpt.Position.Latitude.ToString(CultureInfo.InvariantCulture)}");
                // Longitude uses the invariant culture as well, for the same decimal separator
                // reason given for latitude.
                content.AppendLine($"Longitude={wpt.Position.Longitude.ToString(CultureInfo.InvariantCulture)}");
                // FSTrans needs a blank line between waypoints to import the plan.
                content.AppendLine("");
                content.AppendLine("");
            }
            // A blank line separates the waypoint list from the GENERALINFO section.
            content.AppendLine("");

            // Add flight info
            content.AppendLine("[GENERALINFO]");
            // The plan's Name becomes the title.
            content.AppendLine($"Title={Name}");
            content.AppendLine("");

            // The second pass repeats the same type and country lookup over the same filtered
            // list. Its entries therefore match the WAYPOINT blocks in count and order. For
            // example, a route of airport, VOR, airport yields three entries in each section.
            foreach (Wpt wpt in CleanRoute)
            {
                // Both values start empty here, so the default case leaves an empty country code.
                string CountryCode = "";
                string strWptType = "";
                switch (wpt.Type)
                {
                    case WptType.Airport:
                        strWptType = "Airport";
                        CountryCode = ((Airport)wpt.Tag).CountryCode;
                        break;
                    case WptType.Runway:
                        strWptType = "Airport";
                        if (wpt.Tag is Runway)
                        {
                            CountryCode = ((Runway)wpt.Tag).Airport.CountryCode;
                        }
                        else if (wpt.Tag is Airport)
                        {
                            CountryCode = ((Airport)wpt.Tag).CountryCode;
                        }
                        else
                        {
                            // Other waypoints take the country code of the airport with the same identifier, if any.
                            Airport tmpApt = DataMgr.GetAirport(wpt.Identifier);
                            if (tmpApt != null)
                            {
                                CountryCode = tmpApt.CountryCode;
                            }
                        }
                        break;
                    case WptType.VOR:
                        strWptType = "VOR";
                        CountryCode = ((VOR)wpt.Tag).CountryCode;
                        break;
                    case WptType.NDB:
                        strWptType = "NDB";
                        CountryCode = ((NDB)wpt.Tag).CountryCode;
                        break;
                    case WptType.NavFix:
                        strWptType = "User";
                        CountryCode = ((NavFix)wpt.Tag).CountryCode;
                        break;
                    case WptType.TERPLeg:
                        // OriginalPos and Position will frequently be different but we need the original
                        // Try this to get correct Country Code
                        TERPLeg terpLeg = (TERPLeg)wpt.Tag;
                        NavFix navFix = null;
                        if (terpLeg.NavaidNavFixId > 0)
                        {
                            navFix = DataMgr.GetNavFix((long)terpLeg.NavaidNavFixId);
                        }
                        else if (terpLeg.NavFixId > 0)
                        {
                            navFix = DataMgr.GetNavFix((long)terpLeg.NavFixId);
                        }
                        if (navFix != null)
                        {
                            CountryCode = navFix.CountryCode;
                        }
                        strWptType = "User";
                        break;
                    default:
                        strWptType = "User";
                        break;
                }
                // Each entry is wrapped in blank lines, and the entry holds Ident rather than
                // Identifier.
                content.AppendLine("");
                content.AppendLine($"Ident={wpt.Identifier}");
                content.AppendLine($"FSTrans Type={strWptType}");
                content.AppendLine($"CountryCode={CountryCode}");
                content.AppendLine("");
            }
            content.AppendLine("");
            // The closing section marker ends the file.
            content.AppendLine("[END]");

            // write to file
            using (StreamWriter outFile = new StreamWriter(FilePath, false, Encoding.GetEncoding("ISO-8859-1")))
            // Don't up the current code page or Simconnect drops connection and .flt has Â
            {
                // The text is encoded with ISO-8859-1 as it is written, so characters outside that
                // set cannot be kept as they are.
                outFile.Write(content.ToString());
                outFile.Close();
            }
            // The announcement names only the file name, without its directory, and is published
            // as an info event.
            SpeechExchangeMgr.PublishPhrase("Flight plan " + Path.GetFileName(FilePath) + " exported to the Community folder for manual reload if needed", "", SpeechExchangeEventType.PublishInfo);
        }
    }
}
