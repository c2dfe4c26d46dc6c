/*
 * Locates add-on scenery files named in an x-center-overlays.cfg file and reads X-Plane-style
 * airport text lines, splitting each line on whitespace into token lists. GetXPAptInfo fills an
 * Airport's name, country, state and position from metadata lines whose second token is the key.
 * CreateDatabaseXPAirport pairs each 1204 line with the line after it and finds runway rows (first
 * token "100") whose fourth token matches that line's third token. It then appends " 1 ordertaxi"
 * or " 1 parkTaxi" to 1300 lines in the caller's list whose order number appears in those matches.
 * Every loader uses the same whitespace split, so a token index means the same thing in each
 * method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using P2ADataLinq.DataModel;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using System.Data.SQLite;
using LinqToDB;



namespace P2ADataLinq.Helpers
{
    public partial class TaxiwayDataMgr
    {
        /// <summary>
        /// Builds the list of add-on BGL paths from the non-blank config lines. It then appends the
        /// first overlay or layer BGL that exists among three fallback locations. The result is
        /// empty when the config file is missing or holds only blank lines.
        /// </summary>
        private static List<string> LoadCacheBglFilesFromFolder(string folderPath)
        {
            // Paths are joined with literal backslashes, so folderPath is expected without a
            // trailing separator; the "..\\" segments are resolved by the file system when the
            // path is used.
            string xCenterOverlaysFilePath = folderPath + "\\x-center-overlays.cfg";
            string xCScenerySpecialXpPath = folderPath + "\\..\\xCSceneryLibs\\Civil Transport\\scenery\\XCS_Special_XP11";

            List<string> fl = new List<string>();

            if (File.Exists(xCenterOverlaysFilePath))
            {
                List<string> aptFileLines = File.ReadAllLines(xCenterOverlaysFilePath).ToList();
                // Blank lines are dropped first, so they neither count toward the emptiness check
                // nor reach the 28-character strip below.
                var denseAptFileLines = aptFileLines.Where(aptLine => !string.IsNullOrWhiteSpace(aptLine)).ToList();
                if (denseAptFileLines.Count > 0)
                {



                    string lineParent = "";
                    string addOnBglPath;

                    foreach (string denseAptFileLine in denseAptFileLines)
                    {
                        // In C# source "\\\\" is two backslash characters. A line ending in a
                        // double backslash has every double backslash removed, and any other line
                        // gets one backslash appended.
                        if (denseAptFileLine.EndsWith("\\\\"))
                        {
                            lineParent = denseAptFileLine.Replace("\\\\", "");
                        }
                        else
                        {
                            lineParent = denseAptFileLine + "\\";
                        }

                        // Skips the first 28 characters of the config line and keeps the rest as
                        // the folder name under XCS_Special_XP11. A line shorter than 28
                        // characters is skipped.
                        if (lineParent.Length < 28)
                        {
                            continue;
                        }
                        addOnBglPath = xCScenerySpecialXpPath + "\\" + lineParent.Substring(28).Trim() + "\\ATC-Route_custom.bgl";
                        // Only paths that exist on disk are collected; if the config names a
                        // folder twice, its path is added twice.
                        if (File.Exists(addOnBglPath))
                        {
                            fl.Add(addOnBglPath);
                        }

                    }

                    // lineParent is reused here as a candidate file path; the three candidates are
                    // tried in order and the first one that exists is kept.
                    lineParent = folderPath + "\\..\\..\\scenery\\XCS_Overlays_XP11.bgl";
                    if (!File.Exists(lineParent))
                    {
                        lineParent = folderPath + "\\..\\Civil Transport\\scenery\\XCS_MMIX_Layer2.bgl";
                    }

                    if (!File.Exists(lineParent))
                    {
                        lineParent = folderPath + "\\..\\xCSceneryLibs\\Civil Transport\\scenery\\XCS_Special_XP11\\XCS_MMIX_Layer2.bgl";
                    }

                    if (File.Exists(lineParent))
                    {
                        // Removes any earlier copy, compared case-insensitively, before appending,
                        // so this file appears once and at the end of the list; the removal count
                        // in xzz is not read.
                        int xzz = fl.RemoveAll(f => f.ToLower().Equals(lineParent.ToLower()));
                        fl.Add(lineParent);
                    }
                }
            }



            return fl;

        }

        /// <summary>
        /// Uses the same config parsing as LoadCacheBglFilesFromFolder, but only on lines that
        /// contain aptICAO as a case-sensitive substring. It returns the first ATC-Route_custom.bgl
        /// that exists, or null when none does.
        /// </summary>
        private static string GetAirportBglFilePath(string folderPath, string aptICAO)
        {
            string xCenterOverlaysFilePath = folderPath + "\\x-center-overlays.cfg";
            string xCScenerySpecialXpPath = folderPath + "\\..\\xCSceneryLibs\\Civil Transport\\scenery\\XCS_Special_XP11";

            if (File.Exists(xCenterOverlaysFilePath))
            {
                List<string> aptFileLines = File.ReadAllLines(xCenterOverlaysFilePath).ToList();
                var denseAptFileLines = aptFileLines.Where(aptLine => !string.IsNullOrWhiteSpace(aptLine) && aptLine.Contains(aptICAO)).ToList();
                if (denseAptFileLines.Count > 0)
                {
                    string lineParent = "";
                    foreach (string denseAptFileLine in denseAptFileLines)
                    {
                        if (denseAptFileLine.EndsWith("\\\\"))
                        {
                            lineParent = denseAptFileLine.Replace("\\\\", "");
                        }
                        else
                        {
                            lineParent = denseAptFileLine + "\\";
                        }

                        if (lineParent.Length < 28)
                        {
                            continue;
                        }
                        string addOnBglPath = xCScenerySpecialXpPath + "\\" + lineParent.Substring(28).Trim() + "\\ATC-Route_custom.bgl";
                        if (File.Exists(addOnBglPath))
                        {
                            return addOnBglPath;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Splits each line on runs of whitespace and keeps lines with at least two tokens, e.g.
        /// "1300  47.1 8.5" gives ["1300","47.1","8.5"]. Blank and single-token lines are dropped,
        /// so indices into the result do not line up with indices into the input.
        /// </summary>
        private static List<List<string>> LoadXPAptInfoToParse(List<string> aptFileLines)
        {
            var aptInfos = aptFileLines.Select(aptLine =>
            {
                string regExPattern = @"\s+";
                Regex rgx = new Regex(regExPattern);
                return rgx.Split(aptLine).Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            }).Where(s => s.Count > 1);


            return aptInfos.Select(s => s).ToList();

        }

        /// <summary>
        /// Applies the same split but keeps only rows whose first token is "100". The inner lists
        /// returned here are the objects that CreateDatabaseXPAirport later appends markers to.
        /// </summary>
        private static List<List<string>> LoadRunwaysXPData(List<string> aptFileLines)
        {
            var rwysAptInfos = aptFileLines.Select(aptLine =>
            {
                string regExPattern = @"\s+";
                Regex rgx = new Regex(regExPattern);
                return rgx.Split(aptLine).Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            }).Where(s => s.Count > 1 && s[0].Trim().Equals("100")).Select(a =>
            {
                return a;
            });


            return rwysAptInfos.Select(s => s).ToList();

        }

        /// <summary>
        /// Applies the same split and filter as LoadXPAptInfoToParse; GetXPAptInfo reads its
        /// result.
        /// </summary>
        private static List<List<string>> LoadXPAptMetaData(List<string> aptFileLines)
        {
            var metaAptInfos = aptFileLines.Select(aptLine =>
            {
                string regExPattern = @"\s+";
                Regex rgx = new Regex(regExPattern);
                return rgx.Split(aptLine).Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            }).Where(s => s.Count > 1);


            return metaAptInfos.Select(s => s).ToList();

        }

        /// <summary>
        /// Assigns properties on apt as lines are read, so a later line with the same key
        /// overwrites an earlier one. Keys not listed in the switch are ignored.
        /// </summary>
        public static void GetXPAptInfo(ref Airport apt, List<string> aptLines)
        {
            List<List<string>> aptInfos = LoadXPAptMetaData(aptLines);

            foreach (List<string> aptInfo in aptInfos)
            {
                // Token 1 is the key, compared case-insensitively. A line with no value token
                // after the key is skipped, and so is a "country" line with fewer than two.
                if (aptInfo.Count < 3)
                {
                    continue;
                }
                switch (aptInfo[1].ToLower())
                {
                    case "name":

                        // Joins tokens 2 onward with single spaces, so "1302 name Zurich   Kloten"
                        // gives City "Zurich Kloten"; the original spacing is lost.
                        apt.City = aptInfo[2];

                        for (int i = 3; i < aptInfo.Count; i++)
                        {

                            apt.City += " " + aptInfo[i];
                        }

                        break;

                    case "country":

                        if (aptInfo.Count < 4)
                        {
                            break;
                        }
                        // Token 2 is taken as the code and the rest as the name, e.g. "1302
                        // country CH Switzerland" gives CountryCode "CH" and Country
                        // "Switzerland".
                        apt.CountryCode = aptInfo[2];
                        apt.Country = aptInfo[3];

                        for (int i = 4; i < aptInfo.Count; i++)
                        {

                            apt.Country += " " + aptInfo[i];
                        }

                        break;

                    case "latitude":

                        // Double.Parse uses the invariant culture, so "47.5" reads the same in
                        // any locale.
                        apt.PositionLatitude = Double.Parse(aptInfo[2], CultureInfo.InvariantCulture);
                        break;

                    case "longitude":

                        // A value that is not a number makes Double.Parse throw a FormatException,
                        // which ends the loop and leaves any later keys unread.
                        apt.PositionLongitude = Double.Parse(aptInfo[2], CultureInfo.InvariantCulture);
                        break;

                    case "state":
                        apt.State = aptInfo[2];

                        for (int i = 3; i < aptInfo.Count; i++)
                        {

                            apt.State += " " + aptInfo[i];
                        }

                        break;



                }
            }


        }

        /// <summary>
        /// Returns false only for an empty list and true otherwise. Its effect is the text appended
        /// to entries of aptLines, and it does not rebuild the list.
        /// </summary>
        private static bool CreateDatabaseXPAirport(ref List<string> aptLines)
        {

            if (aptLines.Count == 0)
            {
                return false;
            }

            // Here i indexes the filtered token lists, so aptLinesInfo[i + 1] is the next
            // non-blank line with two or more tokens, which may not be the next raw line.
            List<List<string>> aptLinesInfo = LoadXPAptInfoToParse(aptLines);

            List<List<string>> atcList = new List<List<string>>();
            List<List<string>> orderList = new List<List<string>>();
            List<List<string>> parkingList = new List<List<string>>();
            // The runway rows are shared references, so every Add below changes the row in
            // runwayList itself. One row can collect several "1" or "2" markers.
            List<List<string>> runwayList = LoadRunwaysXPData(aptLines);
            List<List<string>> taxiwayList = new List<List<string>>();
            List<List<string>> parkingTaxiwayList = new List<List<string>>();
            List<List<string>> orderTaxiList = new List<List<string>>();

            int i = 0;
            // The loop stops one short of the end so that aptLinesInfo[i + 1] is always in range.
            while (i < aptLinesInfo.Count - 1)
            {

                // A 1204 line followed by a 1202 line is sorted by the 1202 line's second token:
                // "ramp" goes to the parking-taxi branch, anything else to the ATC branch.
                if (aptLinesInfo[i + 1][0].Trim() == "1202")
                {
                    if (aptLinesInfo[i][0].Trim() == "1204")
                    {
                        if (aptLinesInfo[i + 1][1].Trim().ToLower() == "ramp")
                        {
                            parkingTaxiwayList.Add(aptLinesInfo[i]);

                            // dense and dense2 run the same query and so refer to the same runway
                            // row. The row is added twice and given its marker twice; the later
                            // Distinct collapses the repeated reference.
                            var dense = runwayList.Where(o => o[3].Trim().Equals(aptLinesInfo[i + 1][2].Trim())).FirstOrDefault();
                            if (dense != null)
                            {
                                dense.Add("2");
                                orderTaxiList.Add(dense);

                            }

                            var dense2 = runwayList.Where(o => o[3].Trim().Equals(aptLinesInfo[i + 1][2].Trim())).FirstOrDefault();
                            if (dense2 != null)
                            {
                                dense2.Add("2");
                                orderTaxiList.Add(dense2);

                            }
                        }
                        else
                        {
                            atcList.Add(aptLinesInfo[i]);

                            var dense = runwayList.Where(o => o[3].Trim().Equals(aptLinesInfo[i + 1][2].Trim())).FirstOrDefault();
                            if (dense != null)
                            {
                                dense.Add("1");
                                taxiwayList.Add(dense);

                            }

                            var dense2 = runwayList.Where(o => o[3].Trim().Equals(aptLinesInfo[i + 1][2].Trim())).FirstOrDefault();
                            if (dense2 != null)
                            {
                                dense2.Add("1");
                                taxiwayList.Add(dense2);

                            }
                        }


                    }
                }else if (aptLinesInfo[i][0].Trim() == "1204")
                {
                    // A 1204 line not followed by a 1202 line goes to orderList. The runway rows
                    // that match the next line's third token go to parkingList and get no marker.
                    orderList.Add(aptLinesInfo[i]);
                    var dense = runwayList.Where(o => o[3].Trim().Equals(aptLinesInfo[i + 1][2].Trim())).FirstOrDefault();
                    if (dense != null)
                    {
                        parkingList.Add(dense);

                    }

                    var dense2 = runwayList.Where(o => o[3].Trim().Equals(aptLinesInfo[i + 1][2].Trim())).FirstOrDefault();
                    if (dense2 != null)
                    {
                        parkingList.Add(dense2);

                    }
                }

                i++;

            }


            List<int> distinctparkingListOrders = new List<int>();
            // Distinct compares list references, not contents: it removes repeated adds of one
            // runway row but keeps separate rows that have equal tokens. Token 2 of each row is
            // then parsed as the order number, and a non-numeric value throws.
            parkingList = parkingList.Distinct().ToList();
            distinctparkingListOrders.AddRange(parkingList.Select(p => int.Parse(p[2])).ToList());

            List<int> distinctorderTaxiListOrders = new List<int>();
            orderTaxiList = orderTaxiList.Distinct().ToList();
            distinctorderTaxiListOrders.AddRange(orderTaxiList.Select(t => int.Parse(t[2])).ToList());

            List<int> distincttaxiwayListOrders = new List<int>();
            taxiwayList = taxiwayList.Distinct().ToList();
            distincttaxiwayListOrders.AddRange(taxiwayList.Select(t => int.Parse(t[2])).ToList());

            // Scans the raw lines rather than the token lists. It splits on single spaces with
            // empty entries removed and reads token 4 as the order number.
            for(int z=0;z<= aptLines.Count - 1; z++)
            {
                string xLine = aptLines[z];
                if (xLine.StartsWith("1300"))
                {
                    string[] xLineInfo = xLine.Split(new string[] {" "}, StringSplitOptions.RemoveEmptyEntries);
                    int xLineOrder;
                    // A non-numeric order token leaves the line unchanged.
                    if(int.TryParse(xLineInfo[4], out xLineOrder))
                    {
                        // Adds " 1 ordertaxi" when the order number is in both the ramp orders and
                        // the parking orders. The Contains check stops a second run from appending
                        // it again; e.g. with order 7 in both lists, a line ending "7" ends with
                        // "7 1 ordertaxi".
                        if(distinctorderTaxiListOrders.Count>0 && distinctorderTaxiListOrders.Contains(xLineOrder) && distinctparkingListOrders.Contains(xLineOrder) && !xLine.ToLower().Contains("1 ordertaxi"))
                        {
                            aptLines[z] += " 1 ordertaxi";
                        }

                        if (distincttaxiwayListOrders.Count > 0)
                        {
                            // The "park" test is a case-insensitive substring check on the line as
                            // it was read, before any ordertaxi append. A line with order 7 in
                            // both the taxiway and parking orders can therefore carry both
                            // markers, and an existing " 1 parkTaxi" is not appended again.
                            if (distincttaxiwayListOrders.Contains(xLineOrder) && distinctparkingListOrders.Contains(xLineOrder) && !xLine.ToLower().Contains("park"))
                            {
                                aptLines[z] += " 1 parkTaxi";
                            }
                        }
                    }
                }
            }
            

            return true;
        }

    }
}
