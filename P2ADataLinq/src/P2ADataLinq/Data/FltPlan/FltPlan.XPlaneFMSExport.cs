/*
 * Writes the flight plan's DisplayRoute as a plain-text waypoint list for X-Plane. The list has a
 * fixed header, then one record per waypoint, then a closing line. Each record's leading code and
 * name depend on the waypoint type and, for some types, on a nav-fix lookup through DataMgr.
 * AppSettings.ExportSIDSTARWaypoints picks between two loops: one keeps TERPLeg and TOD points and
 * skips repeated identifiers, and the other filters those types out. The thread culture is
 * switched to invariant while the text is built and written, then restored, and a speech message
 * is published once the file is written.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.CodeDom;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using static System.Net.Mime.MediaTypeNames;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {

        /// <summary>
        /// FilePath is opened with a StreamWriter, so an existing file at that path is overwritten.
        /// An exception from building or writing propagates to the caller after the culture is
        /// restored, and the spoken confirmation is then not published.
        /// </summary>
        public void ExportToXPlaneFMSFile(string FilePath)
        {
            
            StringBuilder txt = new StringBuilder();
            // The current culture is captured before it is replaced so the finally block can put
            // it back. The replacement happens just before the try, and every write after it runs
            // inside the try.
            CultureInfo previousCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try {
            // The header lines are written verbatim and do not depend on the route, so an empty
            // route still produces them, followed by the closing line.
            txt.AppendLine("I");
            txt.AppendLine("425 version");
            txt.AppendLine("CYCLE 1809");
            txt.AppendLine();
            if (AppSettings.ExportSIDSTARWaypoints == true) //We want to export SID/STARs
            {
                //For all waypoints which are not of Runway type
                foreach (Wpt fltWpt in DisplayRoute.Where(x => x.Type != WptType.Runway).ToList()) {
                    // Runway points are removed by the filter above. A point whose identifier
                    // equals that of its PreviousWaypoint is skipped, with null identifiers
                    // compared as empty strings, so two null-named neighbours also count as a
                    // repeat. This check exists only in this branch.
                    if (fltWpt.PreviousWaypoint != null) {
                        if ((fltWpt.Identifier ?? "") == (fltWpt.PreviousWaypoint.Identifier ?? ""))
                        {
                            continue;
                        }
                    }
                    switch (fltWpt.Type) {
                        case WptType.Airport:
                            string strIdent = fltWpt.Identifier;
                            // If the helper matches the identifier against any of these two-letter
                            // strings and the identifier starts with L, the first character is
                            // dropped, e.g. a matched LSZH is written as SZH. A match that does
                            // not start with L is left unchanged.
                            if (Helper.StringContainsOneOf(strIdent, (new[] { "LS", "LK", "LO", "LD", "LI", "LH", "LL", "LR", "LE", "LY" }).ToList())) {
                                if (strIdent.StartsWith("L"))
                                {
                                    strIdent = strIdent.Remove(0, 1);
                                }
                            }
                            // Latitude, longitude and altitude are joined with the invariant
                            // culture's number format, which is set while this file is built, so
                            // they are always written with a decimal point.
                            txt.AppendLine("1 " + strIdent + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                        case WptType.NDB:
                            txt.AppendLine("2 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                        case WptType.VOR:
                            txt.AppendLine("3 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                        case WptType.Unknown:
                        case WptType.UserDefined:
                        case WptType.TOD:
                            // These types get a synthetic name made of the enum member name, a
                            // hyphen and the identifier, e.g. a UserDefined point WP1 becomes
                            // UserDefined-WP1. A null identifier leaves just UserDefined-.
                            string waypointName = fltWpt.Type + "-" + fltWpt.Identifier;
                            txt.AppendLine("28 " + waypointName + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                        case WptType.TERPLeg:
                            string strWaypoint;
                            // A NavFix_Id of 0 skips the database lookup entirely, and the leg is
                            // written under the synthetic type-prefixed name.
                            if (fltWpt.NavFix_Id == 0)   //If its not a navaid -> e.g. SID, STAR style waypoints
                            {
                                strWaypoint = fltWpt.Type.ToString() + "-" + fltWpt.Identifier;
                                txt.AppendLine("28 " + strWaypoint + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            } else {
                                // For a linked leg the database is searched by identifier near the
                                // waypoint's position, and the found fix's own type, not the
                                // waypoint type, picks the record code. The identifier and
                                // coordinates written still come from the waypoint.
                                NavFix nFix = DataMgr.GetNearestNavFix(fltWpt.Identifier, fltWpt.Position);
                                if (nFix != null) {
                                    switch (nFix.Type) {
                                        case NavFixType.NDB:
                                            txt.AppendLine("2 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                                            break;
                                        case NavFixType.VOR:
                                            txt.AppendLine("3 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                                            break;
                                        case NavFixType.Airport:
                                            txt.AppendLine("1 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                                            break;
                                        default:
                                            txt.AppendLine("11 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                                            break;
                                    }
                                } else {
                                    // When no fix is found, the leg falls back to the same
                                    // synthetic-name record as an unlinked leg.
                                    strWaypoint = fltWpt.Type.ToString() + "-" + fltWpt.Identifier;
                                    txt.AppendLine("28 " + strWaypoint + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                                }
                            }
                            
                            break;
                        case WptType.Waypoint:
                        case WptType.Terminal_Waypoint:
                        case WptType.Named:
                            // Only the existence of a matching fix is tested here and its type is
                            // ignored. Any found fix yields the code 11 record with the plain
                            // identifier; otherwise the type-prefixed name is used.
                            if (DataMgr.GetNearestNavFix(fltWpt.Identifier, fltWpt.Position) != null) {
                                txt.AppendLine("11 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            } else {
                                string fixName = fltWpt.Type + "-" + fltWpt.Identifier;
                                txt.AppendLine("28 " + fixName + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            }
                            break;
                        case WptType.Runway:
                            txt.AppendLine("1 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                        default:
                            // Any type without its own case gets the synthetic-name record, so a
                            // WptType member added without a case still produces a line.
                            string wptName = fltWpt.Type + "-" + fltWpt.Identifier;
                            txt.AppendLine("28 " + wptName + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                    }
                }
            } else { //We do not want to export SID/STARs
                // Without SID/STAR export, Runway, TERPLeg and TOD points are removed by this
                // filter and no repeat check is made, so consecutive points with the same
                // identifier are all written.
                foreach (Wpt fltWpt in DisplayRoute.Where(x => x.Type != WptType.Runway && x.Type != WptType.TERPLeg && x.Type != WptType.TOD).ToList()) {
                    switch (fltWpt.Type) {
                        case WptType.Airport:
                            string strIdent = fltWpt.Identifier;
                            // The identifier is trimmed by the same prefix rule as in the other
                            // branch.
                            if (Helper.StringContainsOneOf(strIdent, (new[] { "LS", "LK", "LO", "LD", "LI", "LH", "LL", "LR", "LE", "LY" }).ToList())) {
                                if (strIdent.StartsWith("L")) {
                                    strIdent = strIdent.Remove(0, 1);
                                }
                            }
                            txt.AppendLine("1 " + strIdent + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                        case WptType.NDB:
                            txt.AppendLine("2 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                        case WptType.VOR:
                            txt.AppendLine("3 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                        case WptType.Unknown:
                        case WptType.UserDefined:
                            // TOD is not listed here because the filter above has already removed
                            // those points.
                            string waypointName = fltWpt.Type + "-" + fltWpt.Identifier;
                            txt.AppendLine("28 " + waypointName + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                        case WptType.TERPLeg:
                            string strWaypoint;
                            if (fltWpt.NavFix_Id == 0)   //If its not a navaid -> e.g. SID, STAR style waypoints
                            {
                                strWaypoint = fltWpt.Type.ToString() + "-" + fltWpt.Identifier;
                                txt.AppendLine("28 " + strWaypoint + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            } else {
                                NavFix nFix = DataMgr.GetNearestNavFix(fltWpt.Identifier, fltWpt.Position);
                                if (nFix != null) {
                                    switch (nFix.Type) {
                                        case NavFixType.NDB:
                                            txt.AppendLine("2 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                                            break;
                                        case NavFixType.VOR:
                                            txt.AppendLine("3 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                                            break;
                                        case NavFixType.Airport:
                                            txt.AppendLine("1 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                                            break;
                                        default:
                                            txt.AppendLine("11 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                                            break;
                                    }
                                } else {
                                    strWaypoint = fltWpt.Type.ToString() + "-" + fltWpt.Identifier;
                                    txt.AppendLine("28 " + strWaypoint + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                                }
                            }
                            break;
                        case WptType.Waypoint:
                        case WptType.Terminal_Waypoint:
                        case WptType.Named:
                            // This uses the same existence-only nav-fix test as the other branch:
                            // a found fix gives code 11, and a missing one gives the type-prefixed
                            // name.
                            if (DataMgr.GetNearestNavFix(fltWpt.Identifier, fltWpt.Position) != null) {
                                txt.AppendLine("11 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            } else {
                                string wptName = fltWpt.Type + "-" + fltWpt.Identifier;
                                txt.AppendLine("28 " + wptName + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            }
                            break;
                        case WptType.Runway:
                            txt.AppendLine("1 " + fltWpt.Identifier + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            break;
                        default:
                            if (fltWpt.Type != WptType.TOD) {
                                string wptName2 = fltWpt.Type + "-" + fltWpt.Identifier;
                                txt.AppendLine("28 " + wptName2 + " " + fltWpt.TargetAltitude + " " + fltWpt.Position.Latitude + " " + fltWpt.Position.Longitude);
                            }
                            break;
                    }
                }
            }

                

            // The closing record is appended after the loop in either branch, so it is always the
            // last line of the file.
            txt.AppendLine("99 ");

            // The whole text is built in memory first and written in one call. The using block
            // disposes the writer even if the write throws, so the file handle is released before
            // the finally block runs.
            using (StreamWriter outputFile = new StreamWriter(FilePath)) {
                outputFile.Write(txt.ToString());
                outputFile.Close();
            }
            } finally {
                // Restoring here undoes the thread-wide culture change even when building or
                // writing fails, so later formatting on this thread uses the caller's culture
                // again.
                System.Threading.Thread.CurrentThread.CurrentCulture = previousCulture;
            }

            // Only the file name, not the directory, goes into the spoken message. This call comes
            // after the finally block and so runs only when no exception was thrown.
            SpeechExchangeMgr.PublishPhrase("X-Plane FMS file written to "+Path.GetFileName(FilePath) + ". Please import file manualy in the X-Plane FMS panel.", "", SpeechExchangeEventType.PublishInfo);
        }

    }
}
