/*
 * Builds one semicolon-separated company-route record for the FFA320 navigation export and writes
 * it to the file at FilePath. The record holds the departure, SID, en-route airways and waypoints,
 * STAR, destination, approach and cruise level. It is named from the departure and destination
 * ICAO codes. Names already in the file that start with that pair are collected first, so a
 * clashing name can be passed to GetIncrementedIdentifier or an equal record under an older name
 * can be found. An existing file is read whole, the record is appended unless its text is already
 * there, and the file is rewritten; otherwise a new file holds only the record.
 */
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        public void ExportToFFA320NAV_CoRte_File(string FilePath)
        {

            // With fewer than two displayed route points nothing is built, no file is read or
            // written and nothing is published.
            if (DisplayRoute.Count < 2) return;

            string FileContents = null;

            // Holds every record name in the existing file that begins with Departure; it feeds
            // both the renaming and the search for an equal record under another name.
            List<string> DepestingAirports = new List<string>();


            // For example, EDDF and LEMD give "EDDFLEMD", the base record name and the record's
            // first field.
            string Departure = DepartureAirportICAO + DestinationAirportICAO;

            if (File.Exists(FilePath))
            {

                using (Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(FilePath))
                {
                    parser.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                    parser.Delimiters = new string[] { ";" };
                    while (!parser.EndOfData)
                    {
                        //Process row
                        string[] fields = parser.ReadFields();

                        // Rows with fewer than two fields, such as the header row, are skipped.
                        // The match is a prefix match, so numbered names such as
                        // "EDDFLEMD1" are collected too.
                        if (fields.Length > 1 && fields[1].Trim().StartsWith(Departure))
                        {
                            DepestingAirports.Add(fields[1]);
                        }
                    }

                    parser.Close();
                }

                // With overwriting off, the record takes whatever name GetIncrementedIdentifier
                // returns for the collected names before anything is built.
                if (!AppSettings.OverwriteExistingExportFiles) Departure = GetIncrementedIdentifier(Departure, DepestingAirports);
            }

            StringBuilder FileData = new StringBuilder();

            // The section header is part of the built text, so it is written with every record,
            // including one appended to an existing file, and it is part of the duplicate check
            // further down.
            FileData.Append("[CoRte]\r\n");
            FileData.Append($"{Departure};{DepartureAirportICAO};");
            if (ActiveSID != null && AppSettings.ExportSIDSTARWaypoints)
            {
                // The runway field drops "RW", so "RW25C" becomes "25C"; the SID name and the
                // SID's final waypoint follow.
                var SIDLeveOff = ActiveSID.ActiveRunwayName.Replace("RW", "");

                FileData.Append($"{SIDLeveOff};{ActiveSID.Name};");

                FileData.Append($"{ActiveSID.FullWpts.Last().Identifier};");
            }
            else if (DepartureAirport.ActiveDepartureRunway(Type) != null && AppSettings.ExportSIDSTARWaypoints)
            {
                // With no SID, only the active departure runway is written, stripped the same way.
                var SIDLeveOff = DepartureAirport.ActiveDepartureRunway(Type).Name.Replace("RW", "");
                FileData.Append($"{SIDLeveOff};");
            }

            string via = "";
            string LastWptName = "";

            // The trimming below works on this copied list, so Route.Wpts keeps all its entries.
            var RouteWpts = new List<Wpt>();

            RouteWpts.AddRange(Route.Wpts);

            // Placeholder entries are dropped before the SID index lookup, so the range removed
            // below counts only real points.
            RouteWpts.RemoveAll(w => w.Identifier == "SIMBRIEFVIA" | w.Identifier == "UNKNOWN" | w.Identifier == "DCT");

            if (ActiveSID != null)
            {
                if (ActiveSID.FullWpts.Count() > 0)
                {

                    // Route points up to and including the SID's last waypoint are removed even
                    // when SID waypoints are not exported; if that waypoint is not in the route,
                    // the list stays whole.
                    var idx = RouteWpts.FindIndex(w => w.Identifier == ActiveSID.FullWpts.Last().Identifier);

                    if (idx > -1)
                    {
                        RouteWpts.RemoveRange(0, idx + 1);

                        if (RouteWpts.Count() > 0)
                        {
                            // The first point after the SID is written with the LastSIDSTARWpt=
                            // prefix and taken out of the list, so the loop starts with the point
                            // after it.
                            FileData.Append("LastSIDSTARWpt=");
                            via = "";
                            FileData.Append($"{RouteWpts[0].Identifier};");
                            RouteWpts.RemoveAt(0);
                        }
                    }
                }
            }



            foreach (Wpt wpt in RouteWpts)
            {

                if (wpt.Identifier == "UNKNOWN") continue;

                // A point is written only when its identifier differs from the last
                // space-separated piece of the trimmed buffer.
                string LastRteElem = FileData.ToString().Trim().Split(' ').Last() ?? "";

                if (LastRteElem != (wpt.Identifier ?? ""))
                {

                    // The first point of a route with no SID is handled on its own: a
                    // radar-vectors or observed Via only sets via, and no airway is written before
                    // the point.
                    if (ActiveSID == null && wpt == RouteWpts[0])
                    {
                        if (new string[] { "Radar Vectors", "Observed", "RADAR VECTORS" }.Contains(wpt.Via.Trim()))
                        {
                            via = wpt.Via.Trim();
                        }
                        else
                        {
                            // An airway is written when it differs from the current one. For
                            // example, A via UL602, B via UL602 and C via UN869 give "UL602;A;",
                            // then "A;" is removed and "B;" added, then "UN869;C;", leaving
                            // "UL602;B;UN869;C;".
                            if (!string.IsNullOrEmpty(wpt.Via) && (string.IsNullOrEmpty(via) || via != (wpt.Via ?? "")) && wpt.Via != "Radar Vectors")
                            {
                                FileData.Append($"{wpt.Via.Trim()};");

                                via = wpt.Via.Trim();
                            }
                            else if (!string.IsNullOrEmpty(LastWptName))
                            {
                                // When the point stays on the same airway, the previous point's
                                // entry is taken out, so only the last point on that airway is
                                // kept.
                                if (via == (wpt.Via ?? "") && FileData.ToString().EndsWith(LastWptName + ";")) FileData.Remove(FileData.Length - LastWptName.Length - 1, LastWptName.Length + 1);
                            }



                        }
                    }
                    else
                    {
                        // Here a radar-vectors or observed Via puts the LastSIDSTARWpt= prefix
                        // before the point and clears via, so the next airway is written again
                        // even if it matches the previous one.
                        if (new string[] { "Radar Vectors", "Observed", "RADAR VECTORS" }.Contains(wpt.Via.Trim()))
                        {
                            FileData.Append("LastSIDSTARWpt=");
                            via = "";
                        }
                        else
                        {

                            if (!string.IsNullOrEmpty(wpt.Via) && (string.IsNullOrEmpty(via) || via != (wpt.Via ?? "")) && wpt.Via != "Radar Vectors")
                            {
                                FileData.Append($"{wpt.Via.Trim()};");

                                via = wpt.Via.Trim();
                            }
                            else if (!string.IsNullOrEmpty(LastWptName))
                            {
                                // Same airway collapse as for the first point.
                                if (via == (wpt.Via ?? "") && FileData.ToString().EndsWith(LastWptName + ";")) FileData.Remove(FileData.Length - LastWptName.Length - 1, LastWptName.Length + 1);
                            }
                        }
                    }


                    // LastWptName changes only for points that pass the identifier check, so the
                    // collapse works from the last point written.
                    LastWptName = wpt.Identifier;
                    FileData.Append($"{wpt.Identifier};");

                }
            }

            if (ActiveSTAR != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    if (ActiveSTAR.ActiveTransition == null)
                    {
                        // With no STAR transition, the STAR's first waypoint is added with the
                        // LastSIDSTARWpt= prefix unless the text already ends with that identifier
                        // and a semicolon.
                        if (!FileData.ToString().EndsWith(ActiveSTAR.FullWpts.First().Identifier + ";"))
                        {
                            FileData.Append("LastSIDSTARWpt=" + ActiveSTAR.FullWpts.First().Identifier + ";");
                        }
                    }

                    // The STAR name is written, then the transition name when one is active.
                    FileData.Append($"{ActiveSTAR.Name};");
                    if (ActiveSTAR.ActiveTransition != null) FileData.Append($"{ActiveSTAR.ActiveTransitionName};");
                }
                else if (!FileData.ToString().EndsWith(ActiveSTAR.FullWpts.First().Identifier + ";"))
                {
                    // With SID/STAR waypoints off, only the STAR's first waypoint is written, not
                    // the STAR name.
                    FileData.Append("LastSIDSTARWpt=" + ActiveSTAR.FullWpts.First().Identifier + ";");
                }
            }

            // The destination ICAO follows the STAR part whether or not a STAR is active.
            FileData.Append($"{DestinationAirportICAO};");

            if (AppSettings.ExportSIDSTARWaypoints)
            {
                if (ActiveApproach != null)
                {
                    // Approaches typed Unknown, VFROverheadPattern, VFRPattern or Visual are left
                    // out; any other type is written.
                    if (!new ApproachType[]
                        {
                    ApproachType.Unknown,
                    ApproachType.VFROverheadPattern,
                    ApproachType.VFRPattern,
                    ApproachType.Visual
                        }.Contains(ActiveApproach.Type))
                    {


                        var AppName = ActiveApproach.Name;

                        // When the second character is a digit, the leading letter is swapped for
                        // a longer prefix, so "L25" becomes "LOC25"; Replace swaps every
                        // occurrence of that letter, not only the first.
                        if (Microsoft.VisualBasic.Information.IsNumeric(AppName[1]))
                        {
                            if (AppName.StartsWith("I"))
                            {
                                AppName = AppName.Replace("I", "RNV");

                            }
                            else if (AppName.StartsWith("R"))
                            {
                                AppName = AppName.Replace("R", "RNP");

                            }
                            else if (AppName.StartsWith("L"))
                            {
                                AppName = AppName.Replace("L", "LOC");

                            }
                            else if (AppName.StartsWith("S"))
                            {
                                AppName = AppName.Replace("S", "VOR");

                            }
                            else if (AppName.StartsWith("V"))
                            {
                                AppName = AppName.Replace("V", "VORDME");

                            }
                            else if (AppName.StartsWith("D"))
                            {
                                AppName = AppName.Replace("D", "NDBDME");

                            }
                            else if (AppName.StartsWith("Y"))
                            {
                                AppName = AppName.Replace("Y", "ILSY");

                            }
                            else if (AppName.StartsWith("X"))
                            {
                                AppName = AppName.Replace("X", "ILSX");

                            }
                            else if (AppName.StartsWith("J"))
                            {
                                AppName = AppName.Replace("J", "ILSGLS");

                            }
                            else if (AppName.StartsWith("M"))
                            {
                                AppName = AppName.Replace("M", "ILSMLS");

                            }
                            else if (AppName.StartsWith("Q"))
                            {
                                AppName = AppName.Replace("Q", "NDB");

                            }
                            else if (AppName.StartsWith("G"))
                            {
                                AppName = AppName.Replace("G", "GPS");

                            }
                            else if (AppName.StartsWith("HO1"))
                            {
                                AppName = AppName.Replace("HO1", "HELOA");

                            }
                            else if (AppName.StartsWith("HO2"))
                            {
                                AppName = AppName.Replace("HO2", "NDBDME");

                            }
                            else if (AppName.StartsWith("H"))
                            {
                                AppName = AppName.Replace("H", "NDBDME");

                            }
                            else if (AppName.StartsWith("U"))
                            {
                                AppName = AppName.Replace("U", "SDF");

                            }
                            else if (AppName.StartsWith("T"))
                            {
                                AppName = AppName.Replace("T", "TACAN");

                            }
                            else if (AppName.StartsWith("F"))
                            {
                                AppName = AppName.Replace("F", "NDBDME");

                            }
                            else if (AppName.StartsWith("P"))
                            {
                                AppName = AppName.Replace("P", "ILSMLS");

                            }
                            else if (AppName.StartsWith("B"))
                            {
                                AppName = AppName.Replace("B", "RNPAR");

                            }
                            else if (AppName.StartsWith("N"))
                            {
                                AppName = AppName.Replace("N", "ILSMLS");

                            }





                        }
                        else if (AppName.Length > 3)
                        {
                            // Otherwise, for names longer than three characters whose fourth
                            // character is not a digit, RwyName is inserted at index 3, so "ILSZ"
                            // with a RwyName of "25" gives "ILS25Z".
                            if (!Microsoft.VisualBasic.Information.IsNumeric(AppName[3]))
                            {
                                AppName = AppName.Insert(3, ActiveApproach.RwyName);
                            }

                        }

                        FileData.Append($"{AppName};");


                        // The approach transition name follows when one is set.
                        if (!string.IsNullOrEmpty(ActiveApproach.ActiveTransitionName)) FileData.Append($"{ActiveApproach.ActiveTransitionName};");
                    }
                }
            }


            // The alternate field is always written empty.
            FileData.Append("ALTN=;");

            // The last field is the result of Helper.ConvertToFlightLevel for CruiseAltitude and
            // CruiseAltitude minus 1000, and CRLF ends the record line.
            FileData.Append($"{Helper.ConvertToFlightLevel(CruiseAltitude, CruiseAltitude - 1000, false).ToString().Trim()}\r\n");


            if (File.Exists(FilePath))
            {
                // The existing file is read whole into memory and rewritten whole below.
                using (StreamReader sr = new StreamReader(FilePath))
                {
                    FileContents = sr.ReadToEnd();
                    sr.Close();
                }

                // An empty existing file skips this check. The inner check compares one character
                // to a two-character string, so it is never true, and the Remove result is
                // discarded anyway.
                if (FileContents.Length > 0 && FileContents.Last().ToString() == @"""")
                {
                    if (FileContents.Last().ToString() == "\r\n")
                    {
                        FileContents.Remove(FileContents.Length - 1, 1);
                    }
                }

                // The trimmed record, header included, is searched for as plain text; if it is
                // found, the contents stay unchanged, though the file is still rewritten.
                if (!FileContents.Contains(FileData.ToString().Trim()))
                {

                    if (AppSettings.OverwriteExistingExportFiles)
                    {

                        bool LGFound = false;

                        // With overwriting on, each collected name is tried in place of Departure;
                        // if the file already holds the record under that name, that name is kept
                        // and nothing is appended.
                        foreach (var airport in DepestingAirports)
                        {
                            var temp = string.Copy(FileData.ToString());

                            // Replace changes every occurrence of the joined ICAO pair; the
                            // separate ICAO fields are split by a semicolon and do not contain it.
                            temp = temp.Replace(Departure, airport);

                            if (FileContents.Contains(temp))
                            {
                                LGFound = true;
                                Departure = airport;
                                break;
                            }
                        }

                        if (!LGFound)
                        {
                            // Only an exact name match is renamed, everywhere it appears in the
                            // buffer, before appending; a name that merely shares the prefix is
                            // kept.
                            if (DepestingAirports.Contains(Departure))
                            {
                                var Incremented = GetIncrementedIdentifier(Departure, DepestingAirports);

                                FileData = FileData.Replace(Departure, Incremented);

                                Departure = Incremented;
                            }

                            FileContents += FileData;
                        }
                    }
                    else
                    {
                        // With overwriting off, the name was already changed at the start, so the
                        // record is appended as built.
                        FileContents += FileData;
                    }

                }

                // StreamWriter truncates the file and writes back the old contents plus any
                // appended record.
                using (StreamWriter sw = new StreamWriter(FilePath))
                {
                    sw.Write(FileContents);

                    sw.Close();
                }
            }
            else
            {
                // With no existing file, the new file holds only the header and this record.
                using (StreamWriter sw = new StreamWriter(FilePath))
                {
                    sw.Write(FileData.ToString());

                    sw.Close();
                }
            }

            // Departure now holds the final name: the reused, incremented or base one.
            SpeechExchangeMgr.PublishPhrase("Exported " + Departure + "\r\n", "", SpeechExchangeEventType.PublishInfo);
        }
    }
}
