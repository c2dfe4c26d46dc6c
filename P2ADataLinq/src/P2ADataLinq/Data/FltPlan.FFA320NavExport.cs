/*
 * Builds one semicolon-separated route record from a flight plan's departure and destination
 * airports, SID, en-route waypoints, STAR, approach and cruise altitude, and writes it to a text
 * file. The export first reads any existing file to collect route names already used for the same
 * departure/destination pair. It then builds the record in a fixed order: header, name, departure
 * and runway/SID, en-route airways and waypoints, STAR, destination, approach, fixed fields and
 * cruise level. AppSettings decides whether SID, STAR and approach names are written, and whether
 * a matching existing record is reused or a fresh name is chosen. The record is appended only when
 * the file does not already hold it, and a spoken message reports the route name finally used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Microsoft.VisualBasic.FileIO;
using System.Windows;
using System.Security.Cryptography;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using P2ADataLinq.P2AEnums;
using System.Xml.Linq;
using Microsoft.VisualBasic;

namespace P2ADataLinq.Data
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        public string Name { get; set; }

        public FltPlanType Type { get; set; }

        /// <summary>
        /// Defaults to 0; the export passes it, together with a value 1000 lower, to
        /// Helper.ConvertToFlightLevel to produce the record's last field.
        /// </summary>
        public int CruiseAltitude { get; set; } = 0;

        public Airport DepartureAirport { get; set; } = new Airport();

        /// <summary>
        /// Returns an empty string when no departure airport is set, so the route name and ICAO
        /// field get an empty part instead of throwing.
        /// </summary>
        public string DepartureAirportICAO
        {
            get
            {
                if (DepartureAirport == null)
                    return "";
                else
                    return DepartureAirport.ICAO;
            }
        }

        /// <summary>
        /// Starts as a new SID rather than null, so the export's null checks only fail if the
        /// property is set to null.
        /// </summary>
        public SID ActiveSID { get; set; } = new SID();
        /// <summary>
        /// Has no initializer; the export reads route.Wpts, so this must be assigned before
        /// exporting.
        /// </summary>
        public Route route { get; set; }

        /// <summary>
        /// Returns an empty string when no destination airport is set, so the name and destination
        /// field get an empty part instead of throwing.
        /// </summary>
        public string DestinationAirportICAO
        {
            get
            {
                if (DestinationAirport == null)
                    return "";
                else
                    return DestinationAirport.ICAO;
            }
        }

        public STAR ActiveSTAR { get; set; } = new STAR();

        public Approach ActiveApproach { get; set; } = new Approach();

        /// <summary>
        /// The export only reads its count, returning without writing when it has fewer than two
        /// entries; it must be non-null by then.
        /// </summary>
        public List<Wpt> DisplayRoute;

        #region === Other Methods ===
        public void ExportToFFA320NAV_CoRte_File(string FilePath)
        {
            // With fewer than two display waypoints nothing is written and no message is spoken.
            if (DisplayRoute.Count < 2)
            { return; }

            string OldFileContents;

            List<string> AllExistingRouteNamesForDepDestPair = new List<string>();
            // Base route name is the two ICAO codes joined, e.g. "EGLL" and "LFPG" give
            // "EGLLLFPG"; existing names sharing this prefix are collected below.
            string newFileRouteName = DepartureAirportICAO + DestinationAirportICAO;

            if (File.Exists(FilePath))
            {
                // Each line is split on ';' and field index 1 holds the route name, matching the
                // layout written below; every line needs at least two fields or the indexing
                // throws.
                TextFieldParser fileParser = new TextFieldParser(FilePath);
                fileParser.TextFieldType = FieldType.Delimited;
                fileParser.Delimiters = new string[] { ";" };
                while (!fileParser.EndOfData)
                {
                    string[] FileLine = fileParser.ReadFields();
                    if (FileLine[1].Trim().StartsWith(newFileRouteName))
                    { AllExistingRouteNamesForDepDestPair.Add(FileLine[1]); }
                }
                fileParser.Close();
                fileParser.Dispose();

                // When not overwriting, a distinct name is picked now from the base name and the
                // names already in the file; overwrite mode settles the name later, when comparing
                // records.
                if (!AppSettings.OverwriteExistingExportFiles)
                {
                    newFileRouteName = GetSuitableRouteNameToUseInExportFile(newFileRouteName, AllExistingRouteNamesForDepDestPair);
                }
            }

            StringBuilder newFileResult = new StringBuilder();
            // The first field is the literal header "032YNEWDATA".
            newFileResult.Append("0" + Convert.ToString(32) + "YNEWDATA;");
            newFileResult.Append(newFileRouteName + ";" + DepartureAirportICAO + ";");
            // The runway field drops the "RW" prefix, e.g. "RW27L" becomes "27L", and is followed
            // by the SID name and the SID's last waypoint identifier.
            if (ActiveSID != null && AppSettings.ExportSIDSTARWaypoints && ActiveSID.ActiveRunwayName != null && ActiveSID.FullWpts.Count() > 0)
            {
                string depRwy = ActiveSID.ActiveRunwayName.Replace("RW", "");
                newFileResult.Append(depRwy + ";" + ActiveSID.Name + ";");
                newFileResult.Append(ActiveSID.FullWpts.Last().Identifier + ";");
            }
            else
            {
                // We did not export the SID, take off from the beginning of the route
                if (DepartureAirport.ActiveDepartureRunway(Type) != null)
                {
                    // With the setting off, no runway field is written at all on this path.
                    if (AppSettings.ExportSIDSTARWaypoints)
                    {
                        string depRwy = DepartureAirport.ActiveDepartureRunway(Type).Name.Replace("RW", "");
                        newFileResult.Append(depRwy + ";");
                    }
                }
            }

            string viaConnector = "";
            string lastWpt = "";
            // Works on a copy so route.Wpts is not changed; RUNWAY entries are dropped before any
            // index is looked up.
            List<Wpt> tmpRoute = new List<Wpt>();
            tmpRoute.AddRange(route.Wpts);
            tmpRoute.RemoveAll(delegate (Wpt w) { return w.Identifier == "RUNWAY"; });

            //clean up the full route so that we don't start with the departure runway and SID (in case the export is done after these have been added)
            if (ActiveSID != null)
            {
                if (ActiveSID.FullWpts.Count() > 0)
                {
                    // This trimming runs whatever the SID/STAR setting. Everything up to and
                    // including the SID's first waypoint is removed, then the next waypoint is
                    // written as "DCT;X;" and taken out of the list so the loop does not repeat
                    // it. If that waypoint is absent from the route, the whole route is kept.
                    int firstWptIndex = tmpRoute.FindIndex(w => w.Identifier == ActiveSID.FullWpts.First().Identifier);
                    if (firstWptIndex > -1)
                    {
                        tmpRoute.RemoveRange(0, firstWptIndex + 1);
                        if (tmpRoute.Count() > 0)
                        {
                            newFileResult.Append("DCT;");
                            viaConnector = "";
                            newFileResult.Append(tmpRoute[0].Identifier + ";");
                            tmpRoute.RemoveAt(0);
                        }
                    }
                }
            }

            // Consecutive waypoints on the same airway collapse into the airway name plus its last
            // waypoint. For A(DCT), B(UL9), C(UL9), D(UL9), the output grows "DCT;A;", then
            // "UL9;B;", then B is dropped for C, then C for D, giving "DCT;A;UL9;D;".
            foreach (Wpt aWpt in tmpRoute)
            {
                if (aWpt.Identifier == "RUNWAY")
                { continue; }

                // Remove Duplicated Way points
                if ((newFileResult.ToString().Trim().Split(' ').Last() ?? "") == (aWpt.Identifier ?? ""))
                { continue; }

                // Without a SID, keep the first waypoint's connector as it is
                if (ActiveSID == null && aWpt == tmpRoute[0] && new string[] { "DCT", "APP", "MAN" }.Contains(aWpt.Via.Trim()))
                {
                    // The connector is only remembered here, with no "DCT;" written; the
                    // identifier is appended by the common step at the end of the loop. The
                    // comparison with tmpRoute[0] is by reference.
                    viaConnector = aWpt.Via.Trim();
                }
                else if (new string[] { "DCT", "APP", "MAN" }.Contains(aWpt.Via.Trim()))
                {
                    // DCT, APP and MAN are all written as "DCT;", and the connector is cleared so
                    // a following airway is treated as new.
                    newFileResult.Append("DCT;");
                    viaConnector = "";
                }
                else
                {
                    if (!String.IsNullOrEmpty(aWpt.Via))
                    {
                        // A via that differs from the current connector starts a new airway: via
                        // and identifier are written, and continue skips the common append.
                        if (String.IsNullOrEmpty(viaConnector) || (viaConnector ?? "") != (aWpt.Via ?? ""))
                        {
                            if (aWpt.Via != "DCT") // We have already added dct so don't do it again.
                            {
                                newFileResult.Append(aWpt.Via.Trim() + ";");
                                viaConnector = aWpt.Via.Trim();
                                lastWpt = aWpt.Identifier;
                                newFileResult.Append(aWpt.Identifier + ";");
                                continue;
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(lastWpt))
                    {
                        // Still on the same airway: the previously written waypoint is removed
                        // when it ends the record, so only the newest one on that airway stays.
                        if ((viaConnector ?? "") == (aWpt.Via ?? ""))
                        {
                            // two of the same identifier in a row and the same via
                            // connector see if we can replace
                            if (newFileResult.ToString().EndsWith(lastWpt + ";"))
                            { newFileResult.Remove(newFileResult.Length - lastWpt.Length - 1, lastWpt.Length + 1); }
                        }
                    }
                }
                // Common step for all paths that did not continue: remember this waypoint and
                // write it.
                lastWpt = aWpt.Identifier;
                newFileResult.Append(aWpt.Identifier + ";");
            }

            // An arrival is written only when the STAR has waypoints.
            if (ActiveSTAR != null && ActiveSTAR.FullWpts.Count() > 0)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    // Without a transition, a direct leg to the STAR's first waypoint is added
                    // unless the record already ends on it; with a transition, only the STAR and
                    // transition names follow.
                    if (ActiveSTAR.ActiveTransition == null)
                    {
                        if (!newFileResult.ToString().EndsWith(ActiveSTAR.FullWpts.First().Identifier + ";"))
                            newFileResult.Append("DCT;" + ActiveSTAR.FullWpts.First().Identifier + ";");
                    }

                    newFileResult.Append(ActiveSTAR.Name + ";");
                    if (ActiveSTAR.ActiveTransition != null)
                    { newFileResult.Append(ActiveSTAR.ActiveTransitionName + ";"); }
                }
                else
                {
                    // With the setting off, only the direct leg to the STAR's first waypoint is
                    // written, not the STAR name.
                    if (!newFileResult.ToString().EndsWith(ActiveSTAR.FullWpts.First().Identifier + ";"))
                        newFileResult.Append("DCT;" + ActiveSTAR.FullWpts.First().Identifier + ";");
                }
            }
            // The destination field is always written, even when no STAR or approach was added.
            newFileResult.Append(DestinationAirportICAO + ";");

            if (AppSettings.ExportSIDSTARWaypoints)
            {
                if (ActiveApproach != null)
                {
                    if (!new ApproachType[] { ApproachType.Unknown, ApproachType.VFROverheadPattern, ApproachType.VFRPattern, ApproachType.VisualStraightIn }.Contains(ActiveApproach.Type))  // Only add the approach if it is an ILS or another approach type.
                    {
                        // Modify the approach name depending upon the type
                        string newAppName = ActiveApproach.Name;

                        // The prefix table is used only when the second character counts as
                        // numeric. The first matching prefix wins, so longer forms such as
                        // "RNAV-Z" and "RNAV(TF)" are tested before bare "RNAV". Replace swaps
                        // every occurrence, not only the leading one.
                        if (Information.IsNumeric(newAppName[1]))
                        {
                            if (newAppName.StartsWith("RNAV-Z"))
                            { newAppName = newAppName.Replace("RNAV-Z", "RNV"); }
                            else if (newAppName.StartsWith("RNAV-Y"))
                            { newAppName = newAppName.Replace("RNAV-Y", "RNV"); }
                            else if (newAppName.StartsWith("RNAV-X"))
                            { newAppName = newAppName.Replace("RNAV-X", "RNV"); }
                            else if (newAppName.StartsWith("RNAV-W"))
                            { newAppName = newAppName.Replace("RNAV-W", "RNV"); }
                            else if (newAppName.StartsWith("RNAV-Q"))
                            { newAppName = newAppName.Replace("RNAV-Q", "RNV"); }
                            else if (newAppName.StartsWith("LNAV/VNAV"))
                            { newAppName = newAppName.Replace("LNAV/VNAV", "RNV"); }
                            else if (newAppName.StartsWith("RNAV(TF)"))
                            { newAppName = newAppName.Replace("RNAV(TF)", "RT"); }
                            else if (newAppName.StartsWith("RNAV-RNP"))
                            { newAppName = newAppName.Replace("RNAV-RNP", "RN"); }
                            else if (newAppName.StartsWith("RNAV"))
                            { newAppName = newAppName.Replace("RNAV", "RNV"); }
                            else if (newAppName.StartsWith("LOC-BC"))
                            { newAppName = newAppName.Replace("LOC-BC", "LOB"); }
                            else if (newAppName.StartsWith("LOC"))
                            { newAppName = newAppName.Replace("LOC", "LOC"); }
                            else if (newAppName.StartsWith("LDA"))
                            { newAppName = newAppName.Replace("LDA", "LDA"); }
                            else if (newAppName.StartsWith("VOR/DME"))
                            { newAppName = newAppName.Replace("VOR/DME", "VOR"); }
                            else if (newAppName.StartsWith("VOR-"))
                            { newAppName = newAppName.Replace("VOR-", "VOR"); }
                            else if (newAppName.StartsWith("VOR"))
                            { newAppName = newAppName.Replace("VOR", "VOR"); }
                            else if (newAppName.StartsWith("VORDME"))
                            { newAppName = newAppName.Replace("VORDME", "VOR"); }
                            else if (newAppName.StartsWith("NDB"))
                            { newAppName = newAppName.Replace("NDB", "NDB"); }
                            else if (newAppName.StartsWith("ILS-BC"))
                            { newAppName = newAppName.Replace("ILS-BC", "ILS"); }
                            else if (newAppName.StartsWith("ILS"))
                            { newAppName = newAppName.Replace("ILS", "ILS"); }
                            else if (newAppName.StartsWith("TACAN"))
                            { newAppName = newAppName.Replace("TACAN", "TAC"); }
                            else if (newAppName.StartsWith("GPS"))
                            { newAppName = newAppName.Replace("GPS", "GPS"); }
                        }
                        else
                        {
                            // Otherwise the runway name is inserted after three characters unless
                            // a digit is already there, e.g. "VORZ" with RwyName "27" becomes
                            // "VOR27Z".
                            if (newAppName.Length > 3)
                            {
                                if (!Information.IsNumeric(newAppName[3]))
                                {
                                    newAppName = newAppName.Insert(3, ActiveApproach.RwyName);
                                }
                            }
                        }
                        newFileResult.Append(newAppName + ";");
                        // An approach transition, when named, follows as its own field.
                        if (!String.IsNullOrEmpty(ActiveApproach.ActiveTransitionName))
                        { newFileResult.Append(ActiveApproach.ActiveTransitionName + ";"); }
                    }
                }
            }
            // Two fixed literal fields are written after the destination and approach data.
            newFileResult.Append("250.;5.;");
            // The last field is the trimmed text of the converted cruise level, and the trailing
            // ";;" closes the record.
            newFileResult.Append(Helper.ConvertToFlightLevel(CruiseAltitude, CruiseAltitude - 1000, false).ToString().Trim() + ";;");

            if (File.Exists(FilePath))
            {
                using (StreamReader sr = new StreamReader(FilePath))
                {
                    OldFileContents = sr.ReadToEnd();
                    sr.Close();
                }
                if (OldFileContents.Last().ToString() == "\n")
                {
                    if (OldFileContents.Last().ToString() == ";")
                    { OldFileContents.Remove(OldFileContents.Length - 1, 1); }
                }
                // Nothing is added when the file already holds this exact record, trimmed; the
                // file is still rewritten below.
                if (!OldFileContents.Contains(newFileResult.ToString().Trim()))
                {
                    // Overwrite mode swaps each existing name for the base name in turn; if the
                    // file already holds that variant, its name is reused and nothing is appended.
                    if (AppSettings.OverwriteExistingExportFiles) // Overwrite existing files
                    {
                        bool foundMatch = false;
                        foreach (string routeName in AllExistingRouteNamesForDepDestPair)
                        {
                            string strTmp = string.Copy(newFileResult.ToString());
                            strTmp = strTmp.Replace(newFileRouteName, routeName);
                            if (OldFileContents.Contains(strTmp))
                            {
                                foundMatch = true;
                                newFileRouteName = routeName;
                                break;
                            }
                        }
                        if (!foundMatch)
                        {
                            // If no existing record matches but the base name is taken, a fresh
                            // name is chosen and swapped into the record before appending.
                            if (AllExistingRouteNamesForDepDestPair.Contains(newFileRouteName))
                            {
                                string gccnewFileRouteName = GetSuitableRouteNameToUseInExportFile(newFileRouteName, AllExistingRouteNamesForDepDestPair);
                                newFileResult.Replace(newFileRouteName, gccnewFileRouteName);
                                newFileRouteName = gccnewFileRouteName;
                            }
                            // A line break is added only when the file does not already end with
                            // one, so records stay one per line.
                            OldFileContents += (OldFileContents.EndsWith("\n") ? "" : Environment.NewLine) + newFileResult.ToString();
                        }
                    }
                    else
                    {
                        // In this mode the name was already made distinct at the top, so the
                        // record is simply appended.
                        OldFileContents += (OldFileContents.EndsWith("\n") ? "" : Environment.NewLine) + newFileResult.ToString();
                    }
                }
                // The whole file is rewritten with the old contents plus any appended record.
                using (StreamWriter sw = new StreamWriter(FilePath))
                {
                    sw.Write(OldFileContents);
                    sw.Close();
                }
            }
            else
            {
                // A new file holds only this record, with no trailing line break.
                using (StreamWriter sw = new StreamWriter(FilePath))
                {
                    sw.Write(newFileResult.ToString());
                    sw.Close();
                };
            }

            // The message names the route as finally stored, which in overwrite mode can be an
            // existing record's name.
            SpeechExchangeMgr.PublishPhrase("Route " + newFileRouteName + " Exported.", "", SpeechExchangeEventType.PublishInfo);
        }
        #endregion
    }
}
