/*
 * Writes the flight plan's displayed route to a plain-text file: fixed header lines, one
 * space-separated record per waypoint, then a closing "99" line. ExportToXPlaneFMSFile builds all
 * the text in one StringBuilder. It picks a numeric record code for each waypoint from the
 * waypoint's type, or from the nav fix that DataMgr finds near it, and uses code 28 with a trimmed
 * name when no fix matches. AppSettings.ExportSIDSTARWaypoints chooses between two nearly
 * identical loops. Waypoint numbers are formatted under the invariant culture, and an info phrase
 * is published once the file has been written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using System.Text;
using System.Xml.Serialization;
using P2ADataLinq.P2AEnums;
using P2ADataLinq;
using NLog;
using P2ADataLinq.Speech;
using System.Data.Common;
using System.Globalization;
using P2ADataLinq.DataModel;

using GMap.NET;
using System.Net.Http;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {

        /// <summary>
        /// Builds the whole file in memory and then writes it to FilePath in one step. An exception
        /// thrown while the records are being built therefore leaves the target file untouched.
        /// </summary>
        public void ExportToXPlaneFMSFile(string FilePath)
        {

            var fltplanSB = new StringBuilder();
            // StringBuilder.AppendLine returns the same builder instance. Every later
            // awSB.AppendLine call therefore appends to fltplanSB, and the records follow the
            // header lines in order.
            var awSB = fltplanSB.AppendLine("I");
            awSB = fltplanSB.AppendLine("600 Version - data cycle 0000, build 0000000, metadata 0000, Laminar Research, XP600, 0000, 0000, 0000, 0000");
            awSB = fltplanSB.AppendLine(" ");
            awSB = fltplanSB.AppendLine("0");

            // Waypoint numbers are written with invariant formatting so the decimal separator is always a point.
            var previousCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {


            if(AppSettings.ExportSIDSTARWaypoints)
            {
                // TOD waypoints are filtered out here before the switch runs. ToList takes a
                // snapshot of DisplayRoute, and the loop walks that snapshot.
                foreach(Wpt w in DisplayRoute.Where(wpt=>wpt.Type != WptType.TOD).ToList())
                {
                    // Only this branch drops a waypoint whose identifier equals the previous
                    // waypoint's identifier. A null identifier is compared as an empty string, so
                    // a second consecutive waypoint with a null identifier is also skipped.
                    if (w.PreviousWaypoint != null && (w.Identifier ?? "") == (w.PreviousWaypoint.Identifier ?? ""))
                        continue;

                    switch (w.Type)
                    {
                        case WptType.Airport:
                            // If the helper accepts the airport identifier against this list and
                            // the identifier begins with "Z", the first character is removed. An
                            // accepted "ZABC" would therefore be written as "ABC". Identifiers
                            // that don't start with Z are written unchanged.
                            var apident = w.Identifier;
                            if (Helper.StringContainsOneOf(apident, new List<string> { "MKJP", "BI", "BD", "CYA", "CYB", "CYC", "CYD", "CYG", "CY", "CZ", "CRJ", "CX" }))
                            {
                                if (apident.StartsWith("Z")) apident = apident.Remove(0, 1);
                            }
                            // Each record has the form: code, identifier, target altitude,
                            // latitude, longitude, separated by single spaces. A VOR "ABC" at 5000
                            // with position 47.5, 8.25 becomes "3 ABC 5000 47.5 8.25".
                            awSB.AppendLine("1 " + apident + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                        case WptType.NDB:
                            awSB.AppendLine("2 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                        case WptType.VOR:
                            awSB.AppendLine("3 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                        case WptType.Unknown:
                        case WptType.UserDefined:
                        case WptType.TOD:
                            // For unknown and user-defined points the identifier is not written;
                            // the name comes from getTrimmedWptName instead.
                            var wName = getTrimmedWptName(w);
                            awSB.AppendLine("28 " + wName + " " +w.TargetAltitude+" " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                        case WptType.TERPLeg:
                            // A NavFix_Id of 0 means no linked fix, so the leg is written as a
                            // named coordinate record without any database lookup.
                            if (w.NavFix_Id == 0)
                            {
                                //userdefined
                                var wptName = getTrimmedWptName(w);
                                awSB.AppendLine("28 " + wptName + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            }
                            else
                            {
                                // The nearest fix with this identifier is used only to choose the
                                // record code. The identifier, altitude and coordinates written
                                // are still the waypoint's own, not the fix's.
                                var navfix = DataMgr.GetNearestNavFix(w.Identifier, w.Position);
                                if (navfix != null)
                                {
                                    switch (navfix.Type)
                                    {
                                        case NavFixType.NDB:
                                            awSB.AppendLine("2 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                                            break;
                                        case NavFixType.VOR:
                                            awSB.AppendLine("3 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                                            break;
                                        case NavFixType.Airport:
                                            awSB.AppendLine("1 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                                            break;
                                        default:
                                            // Any fix type other than NDB, VOR or airport is
                                            // written with code 11.
                                            awSB.AppendLine("11 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                                            break;
                                    }
                                }
                                else
                                {
                                    // When no fix is found for a leg that has a NavFix_Id, the
                                    // code falls back to the same trimmed-name coordinate record
                                    // used for user-defined legs.
                                    var legName = getTrimmedWptName(w);
                                    awSB.AppendLine("28 " + legName + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                                }

                            }

                            break;

                        case WptType.Waypoint:
                        case WptType.Terminal_Waypoint:
                        case WptType.Named:
                            // The lookup result is only tested for null. Any fix found near the
                            // position makes the point a code 11 record under its own identifier;
                            // otherwise it is written as a code 28 record with a trimmed name.
                            if (DataMgr.GetNearestNavFix(w.Identifier, w.Position) != null)
                            {
                                awSB.AppendLine("11 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            }
                            else
                            {
                                var fixName = getTrimmedWptName(w);
                                awSB.AppendLine("28 " + fixName + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            }

                            break;
                        case WptType.Runway:
                            // Runways are written with the airport code and their raw identifier.
                            // The Z-prefix handling applied to airports is not used here.
                            awSB.AppendLine("1 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                        default:
                            // Types not listed above go through the same trimmed-name code 28
                            // record.
                            var wptName2 = getTrimmedWptName(w);
                            awSB.AppendLine("28 " + wptName2 + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                    }
                }
            }
            else
            {
                //Ohne SIDSTAR
                foreach (Wpt w in DisplayRoute.Where(wpt => wpt.Type != P2AEnums.WptType.TOD).ToList())
                {
                    // This branch writes the same record codes as the branch above for each type,
                    // but it does not skip waypoints that repeat the previous identifier.
                    switch (w.Type)
                    {
                        case WptType.Airport:
                            var apident = w.Identifier;
                            // Same identifier handling as in the first branch: an identifier
                            // accepted by the helper that starts with "Z" loses its first
                            // character.
                            if (Helper.StringContainsOneOf(apident, new List<string> { "MKJP", "BI", "BD", "CYA", "CYB", "CYC", "CYD", "CYG", "CY", "CZ", "CRJ", "CX" }))
                            {
                                if (apident.StartsWith("Z")) apident = apident.Remove(0, 1);
                            }
                            awSB.AppendLine("1 " + apident + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                        case WptType.NDB:
                            awSB.AppendLine("2 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                        case WptType.VOR:
                            awSB.AppendLine("3 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                        case WptType.Unknown:
                        case WptType.UserDefined:
                            var wName = getTrimmedWptName(w);
                            awSB.AppendLine("28 " + wName + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                        case WptType.TERPLeg:
                            if (w.NavFix_Id == 0)
                            {
                                //userdefined
                                var wptName2 = getTrimmedWptName(w);
                                awSB.AppendLine("28 " + wptName2 + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            }
                            else
                            {
                                // As in the first branch, the found fix decides only the code. The
                                // waypoint's own identifier and position are written.
                                var navfix = DataMgr.GetNearestNavFix(w.Identifier, w.Position);
                                if (navfix != null)
                                {
                                    switch (navfix.Type)
                                    {
                                        case NavFixType.NDB:
                                            awSB.AppendLine("2 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                                            break;
                                        case NavFixType.VOR:
                                            awSB.AppendLine("3 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                                            break;
                                        case NavFixType.Airport:
                                            awSB.AppendLine("1 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                                            break;
                                        default:
                                            awSB.AppendLine("11 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                                            break;
                                    }
                                }
                                else
                                {
                                    var legName = getTrimmedWptName(w);
                                    awSB.AppendLine("28 " + legName + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                                }
                            }
                            break;
                        case WptType.Waypoint:
                        case WptType.Terminal_Waypoint:
                        case WptType.Named:
                            // Only the existence of a nearby fix with this identifier matters. A
                            // miss produces a code 28 record with a trimmed name.
                            if (DataMgr.GetNearestNavFix(w.Identifier, w.Position) != null)
                            {
                                awSB.AppendLine("11 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            }
                            else
                            {
                                var fixName = getTrimmedWptName(w);
                                awSB.AppendLine("28 " + fixName + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            }
                            break;
                        case WptType.Runway:
                            awSB.AppendLine("1 " + w.Identifier + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            break;
                        default:
                            // Other types are written as code 28 records with a trimmed name.
                            if (w.Type != WptType.TOD)
                            {
                                var wName1 = getTrimmedWptName(w);
                                awSB.AppendLine("28 " + wName1 + " " + w.TargetAltitude + " " + w.Position.Latitude + " " + w.Position.Longitude);
                            }
                            break;
                    }
                }
            }

            }
            finally
            {
                // Restoring the culture in finally means the thread's culture is reset even if a
                // lookup or append throws partway through the route.
                CultureInfo.CurrentCulture = previousCulture;
            }

            // The closing line is appended after the waypoint records. It contains no numbers, so
            // the restored culture does not affect it.
            awSB = fltplanSB.AppendLine("99");

            // This StreamWriter constructor creates the file or overwrites an existing file at
            // FilePath, and writes with its default UTF-8 encoding. The using block disposes the
            // writer even if Write throws.
            using (StreamWriter outputFile = new StreamWriter(FilePath))
            {
                outputFile.Write(fltplanSB.ToString());
                outputFile.Close();
            }

            // The phrase is published only after the write succeeds. If an exception occurs
            // earlier, no message is sent. Only the file name, not the full path, goes into the
            // text.
            SpeechExchangeMgr.PublishPhrase("Route successfully exported to " + Path.GetFileName(FilePath) + " and imported into ProSim", "", SpeechExchangeEventType.PublishInfo);
        }
    }
}
