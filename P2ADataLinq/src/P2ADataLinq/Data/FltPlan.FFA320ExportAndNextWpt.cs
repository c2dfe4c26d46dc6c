/*
 * Exports the current flight plan as one tab-separated row appended to a route file, and works out
 * which route waypoint the aircraft is heading for next. The export builds the row in a
 * StringBuilder: departure, SID, the filtered en-route waypoints grouped by airway, STAR,
 * destination, approach and cruise level. It then merges that row with any rows already in the
 * file, which is read first with a tab-delimited TextFieldParser. Waypoint tracking walks
 * DisplayRoute using each waypoint's Passed flag and the aircraft position relative to route
 * segments. It sets Passed flags as it goes, so repeated calls move the passed boundary forward
 * along the route.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using P2ADataLinq.Speech;
using P2ADataLinq.Data;
using GMap.NET;
using Microsoft.VisualBasic.FileIO;
using Microsoft.VisualBasic;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Returns without touching the file when DisplayRoute has fewer than two waypoints;
        /// otherwise the file ends up holding the new row, possibly renamed, unless an identical
        /// row is already present.
        /// </summary>
        public void ExportToFFA320_CoRte_File(string FilePath)
        {
            if (DisplayRoute.Count < 2) return;

            string FileContents;
            List<string> PreviousRouteStrings = new List<string>();
            // The default route name is the two ICAO codes joined, e.g. "AAAA" and "BBBB" give
            // "AAAABBBB". It names the new row and is the prefix used to find earlier rows for the
            // same city pair.
            var RouteString = DepartureAirportICAO + DestinationAirportICAO;

            if (File.Exists(FilePath))
            {
                //We need to get the original contents of the file as the routemanager
                //exports tsv files, so we have to read it in with a TextFieldParser
                using (TextFieldParser RdrCopy = new TextFieldParser(FilePath))
                {
                    RdrCopy.TextFieldType = Microsoft.VisualBasic.FileIO.FieldType.Delimited;
                    RdrCopy.Delimiters = new string[] { "\t" };
                    while (!RdrCopy.EndOfData)
                    {
                        var TSVFields = RdrCopy.ReadFields();
                        // Column 1 holds each row's route name. Every name starting with
                        // RouteString is collected, so earlier renamed variants of the same pair
                        // are found too.
                        if (TSVFields[1].Trim().StartsWith(RouteString))
                        {
                            PreviousRouteStrings.Add(TSVFields[1]);
                        }
                    }
                    RdrCopy.Close();
                    RdrCopy.Dispose();
                    // When existing rows must be kept, the chosen name comes from
                    // GetCorrectRouteStringForExport given the names already in the file. That
                    // result is also the name announced at the end.
                    if(!AppSettings.OverwriteExistingExportFiles) RouteString = GetCorrectRouteStringForExport(RouteString, PreviousRouteStrings);
                }
            }

            var objStrBuilder = new StringBuilder();
            // The row is positional: every Append ends with a tab so later values land in the
            // right columns, and the fixed blocks of tabs and zeros fill columns this export does
            // not set.
            objStrBuilder.Append(@"			0				0					0	0					0	0	0" + "\t");
            objStrBuilder.Append(RouteString + "\t" + DepartureAirportICAO + "\t");
            if (ActiveSID != null && AppSettings.ExportSIDSTARWaypoints)
            {
                // Runway names lose their "RW" prefix, e.g. "RW27L" becomes "27L". Without SID
                // export only the departure runway is written, and only if one is active.
                var SIDActiveRwy = ActiveSID.ActiveRunwayName.Replace("RW", "");
                objStrBuilder.Append(SIDActiveRwy + "\t" + ActiveSID.Name + "\t");
                objStrBuilder.Append(ActiveSID.FullWpts.Last().Identifier + "\t");
            }
            else
            {
                if (DepartureAirport.ActiveDepartureRunway(Type) != null)
                {
                    var DepRwy = DepartureAirport.ActiveDepartureRunway(Type).Name.Replace("RW", "");
                    objStrBuilder.Append(DepRwy + "\t");
                }
            }
            string PrevVia = "";
            string previousWpt = "";

            // The filtering works on a copy so route.Wpts is not changed. Pseudo points TOD and
            // BOD, runway points starting with "RW", and FAF are removed before anything is
            // written.
            List<Wpt> CopyOfList = new List<Wpt>();
            CopyOfList.AddRange(route.Wpts);
            int RemovedWpts = CopyOfList.RemoveAll(w => (w.Identifier == "TOD" ||
            w.Identifier == "BOD") ||
            w.Identifier.StartsWith("RW")||
            w.Identifier == "FAF");
            
            // With a SID, everything up to and including its last waypoint is dropped. The next
            // waypoint is written after a direct-style block and removed from the list, so the
            // loop below does not write it again.
            if (ActiveSID != null)
            {
                if (ActiveSID.FullWpts.Count() > 0)
                {
                    var idx = CopyOfList.FindIndex(w => w.Identifier == ActiveSID.FullWpts.Last().Identifier);
                    if (idx > -1)
                    {
                        CopyOfList.RemoveRange(0, idx + 1);
                        if (CopyOfList.Count() > 0)
                        {
                            objStrBuilder.Append(@"							0					0	0	0" + "\t");
                            PrevVia = "";
                            objStrBuilder.Append(CopyOfList[0].Identifier + "\t");
                            CopyOfList.RemoveAt(0);
                        }
                    }
                }
            }

            //Remove any STAR waypoints from the list to be added to this flightplan
            if (CopyOfList.Count() > 0)
            {
                // The list is cut at the STAR's first waypoint because the STAR section is written
                // separately after the loop. If that waypoint is not found, the list is kept
                // whole.
                if (ActiveSTAR != null)
                {
                    var FirstStarWpt = CopyOfList.FindIndex(w=>w.Identifier == ActiveSTAR.FullWpts.First().Identifier);
                    if(FirstStarWpt >-1)
                    {
                        CopyOfList.RemoveRange(FirstStarWpt ,CopyOfList.Count -FirstStarWpt);
                    }
                }
            }



            foreach (var Wpt in CopyOfList)
            {
                if (Wpt.Identifier == "BOD") continue;//Don't add bod altitudes
                // Skips a waypoint equal to the text after the last space in the trimmed row.
                if ((objStrBuilder.ToString().Trim().Split(' ').Last() ?? "") == (Wpt.Identifier ?? "")) continue;

                bool AppendIdentifierOnly = false;
                // Without a SID, a first waypoint reached by DIRECT or radar vectors is written as
                // a bare identifier, and its Via is kept in PrevVia.
                if (ActiveSID == null && Wpt == CopyOfList[0])
                {
                    if (new[] { "DIRECT", "RADAR VECTORS", "RADAR VECTORING" }.Contains(Wpt.Via.Trim()))
                    {
                        PrevVia = Wpt.Via.Trim();
                        AppendIdentifierOnly = true;
                    }
                }

                if (!AppendIdentifierOnly)
                {
                    // Direct legs, and the waypoint matching the SID's last waypoint, get the
                    // fixed direct block instead of an airway. PrevVia is cleared so the next
                    // airway is always written.
                    bool IsDirectOrLastSidWpt = true;
                    if (!new[] { "DIRECT", "RADAR VECTORS", "RADAR VECTORING" }.Contains(Wpt.Via.Trim()))
                    {
                        IsDirectOrLastSidWpt = false;
                        if (ActiveSID != null)
                        {
                            var LastSidWpt = ActiveSID.FullWpts.Last().Identifier;
                            if (LastSidWpt == null) LastSidWpt = "";
                            var CurrWpt = Wpt.Identifier;
                            if (CurrWpt == null) CurrWpt = "";
                            IsDirectOrLastSidWpt = LastSidWpt == CurrWpt;
                        }
                    }

                    if (IsDirectOrLastSidWpt)
                    {
                        objStrBuilder.Append(@"							0					0	0	0" + "\t");
                        PrevVia = "";
                    }
                    else
                    {
                        // An airway is written only when it is non-empty, differs from PrevVia and
                        // is not DIRECT. Example: A via UL9, B via UL9, C via UN14 gives "UL9 A",
                        // then "A" is dropped for B, then "UN14 C". The row reads UL9 B UN14 C,
                        // each airway followed by its last fix.
                        bool ViaAdded = false;
                        if (!string.IsNullOrEmpty(Wpt.Via))
                        {
                            bool SameAirway = false;
                            if (!string.IsNullOrEmpty(PrevVia))
                            {
                                string PV = PrevVia;
                                if (PrevVia == null) PV = "";
                                string Via = Wpt.Via;
                                if (Wpt.Via == null) Via = "";
                                SameAirway = PV == Via;
                            }
                            if (!SameAirway && Wpt.Via != "DIRECT")
                            {
                                objStrBuilder.Append(Wpt.Via.Trim() + "\t");
                                PrevVia = Wpt.Via.Trim();
                                ViaAdded = true;
                            }
                        }
                        // Still on the same airway, the previous waypoint is an intermediate fix
                        // and is removed from the end of the row; earlier fields are left alone.
                        if (!ViaAdded && !string.IsNullOrEmpty(previousWpt))
                        {
                            string PV1 = PrevVia;
                            if (PrevVia == null) PV1 = "";
                            string Via1 = Wpt.Via;
                            if (Wpt.Via == null) Via1 = "";
                            if (PV1 == Via1) //still on the same airway, drop the intermediate waypoint
                            {
                                // Removing previousWpt.Length + 1 characters takes off the
                                // identifier and its trailing tab but keeps the tab before it, so
                                // the next identifier fills the same column.
                                if (objStrBuilder.ToString().EndsWith("\t" + previousWpt + "\t"))
                                    objStrBuilder.Remove(objStrBuilder.Length - previousWpt.Length - 1, previousWpt.Length + 1);
                            }
                        }
                    }
                }

                // previousWpt lets the next iteration remove this identifier if the airway
                // continues.
                previousWpt = Wpt.Identifier;
                objStrBuilder.Append(Wpt.Identifier + "\t");
            }



            // When the STAR has no active transition, its first waypoint is written after a direct
            // block unless the row already ends with it. Then the STAR name follows, plus the
            // transition name when there is one.
            if (ActiveSTAR != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    if (ActiveSTAR.ActiveTransition == null)
                    {
                        if (!objStrBuilder.ToString().EndsWith(ActiveSTAR.FullWpts.First().Identifier + "\t"))
                        {
                            objStrBuilder.Append(@"							0					0	0	0" + "\t" +
                                ActiveSTAR.FullWpts.First().Identifier + "\t");
                        }
                    }
                    objStrBuilder.Append(ActiveSTAR.Name + "\t");
                    if (ActiveSTAR.ActiveTransition != null)
                    {
                        objStrBuilder.Append(ActiveSTAR.ActiveTransitionName + "\t");
                    }
                }
            }

            objStrBuilder.Append(DestinationAirportICAO + "\t");

            if (AppSettings.ExportSIDSTARWaypoints)
            {
                if (ActiveApproach != null)
                {
                    // Unknown, VFR pattern and visual straight-in approaches write nothing; every
                    // other approach type writes its name and any transition.
                    if (!new[]
                        {
                        P2AEnums.ApproachType.Unknown,
                        P2AEnums.ApproachType.VFROverheadPattern,
                        P2AEnums.ApproachType.VFRPattern,
                        P2AEnums.ApproachType.VisualStraightIn
                        }.Contains(ActiveApproach.Type))
                    {
                        var AppName = ActiveApproach.Name;
                        // When the name is longer than three characters and the characters at
                        // index 1 and 3 are not digits, the runway is inserted at index 3.
                        // Example: "ILSZ" with RwyName "27" becomes "ILS27Z".
                        if (AppName.Length > 3)
                        {
                            if (!Information.IsNumeric(AppName[1]))
                            {
                                if (!Information.IsNumeric(AppName[3]))
                                {
                                    AppName = AppName.Insert(3, ActiveApproach.RwyName);
                                }
                            }
                        }
                        objStrBuilder.Append(AppName + "\t");
                        if (!string.IsNullOrEmpty(ActiveApproach.ActiveTransitionName))
                        {
                            objStrBuilder.Append(ActiveApproach.ActiveTransitionName + "\t");
                        }

                    }
                }
            }

            // The row closes with fixed fields and the trimmed cruise level from
            // Helper.ConvertToFlightLevel. No line break is written after it.
            objStrBuilder.Append(@"		0			0		0	0			0	" + Helper.ConvertToFlightLevel(CruiseAltitude, CruiseAltitude - 1000, false).ToString().Trim() + @"	0");

            if (File.Exists(FilePath))
            {
                using (StreamReader RdrCopy = new StreamReader(FilePath))
                {
                    // The whole existing text is read so the new row can be compared against it
                    // and appended.
                    FileContents = RdrCopy.ReadToEnd();
                    RdrCopy.Close();
                }
                // When the file is not empty and does not end with a line break, a "0" is appended
                // unless the file already ends in "0".
                if (FileContents.Length > 0 && !FileContents.EndsWith("\n"))
                {
                    if (FileContents.Last().ToString() != "0")
                    {
                        FileContents += "0";
                    }
                }
                //Check if exactly the same entry already exists and if so ignore it.
                if (!FileContents.Contains(objStrBuilder.ToString().Trim()))
                {
                    // Before appending, each earlier name is substituted into the new row. If the
                    // file already holds that exact row under another name, nothing is appended.
                    if (AppSettings.OverwriteExistingExportFiles)
                    {
                        //Check if we have any 'alt' routes in the file exact to this one, we dont want to add alternative routes to the file
                        bool match = false;
                        foreach (var RStr in PreviousRouteStrings)
                        {
                            string RStrCopy = string.Copy(objStrBuilder.ToString());
                            RStrCopy = RStrCopy.Replace(RouteString, RStr);
                            if (FileContents.Contains(RStrCopy))
                            {
                                match = true;
                                break;
                            }
                        }
                        if (!match)
                        {
                            // A name already used in the file is replaced throughout the row
                            // before appending, but RouteString keeps the original name for the
                            // message below.
                            if (PreviousRouteStrings.Contains(RouteString))
                            {
                                var CorrectRouteString = GetCorrectRouteStringForExport(RouteString, PreviousRouteStrings);
                                objStrBuilder.Replace(RouteString, CorrectRouteString);
                            }
                            FileContents += objStrBuilder.ToString();//Add the new export route to the end of the file
                        }
                    }
                    else
                    {
                        //No need to check for existing 'alt' routes, just keep adding to the file
                        FileContents += objStrBuilder.ToString();//Add the new export route to the end of the file
                    }

                }
                // The file is rewritten with the full text even when nothing was appended.
                using (StreamWriter SW = new StreamWriter(FilePath))
                {
                    SW.Write(FileContents);
                    SW.Close();
                }
            }
            else
            {
                // A new file holds only the new row.
                using (StreamWriter SW = new StreamWriter(FilePath))
                {
                    SW.Write(objStrBuilder.ToString());
                    SW.Close();
                }
            }
            // The export result is published through SpeechExchangeMgr as an info event naming
            // RouteString.
            SpeechExchangeMgr.PublishPhrase("Route exported to Airbus Route Manager as route : " + RouteString + Environment.NewLine,
                "", SpeechExchangeEventType.PublishInfo);
        }

        /// <summary>
        /// Returns "" for a null waypoint or a null or empty position. Otherwise writes a letter
        /// from the latitude sign and the absolute latitude rounded to three places, e.g. -33.8688
        /// gives "S33.869". Then come a fixed block ending in ANYTIME, OPTIONAL and a carriage
        /// return, and the absolute longitude rounded the same way, prefixed by N or S chosen by
        /// the longitude's sign.
        /// </summary>
        private string GetLatitudeString(Wpt wp)
        {
            if (wp == null) return "";
            if (wp.Position == null) return "";
            if (wp.Position.IsEmpty) return "";
            var objStrBuilder = new StringBuilder();
            if (wp.Position.Latitude >= 0) objStrBuilder.Append("N");
            else objStrBuilder.Append("S");
            objStrBuilder.Append(Math.Abs(Math.Round(wp.Position.Latitude, 3)));
            objStrBuilder.Append(@"		0		0				0				0	0	0	" + @"			0		0		0" +
            "\t" + "ANYTIME" + "\t" + "OPTIONAL" + "\r");
            if (wp.Position.Longitude >= 0) objStrBuilder.Append("N");
            else objStrBuilder.Append("S");
            objStrBuilder.Append(Math.Abs(Math.Round(wp.Position.Longitude, 3)));
            return objStrBuilder.ToString();
        }

        /// <summary>
        /// Builds a compact degrees-and-tenths-of-minutes string: hemisphere letter, degrees padded
        /// to 2 (latitude) or 3 (longitude) digits, then minutes times ten padded to 3 digits.
        /// Example: 51.5, -0.25 gives "N51300W000150".
        /// </summary>
        private string GetLongitudeString(Wpt wp)
        {
            if (wp == null) return "";
            if (wp.Position == null) return "";
            if (wp.Position.IsEmpty) return "";
            var objStrBuilder = new StringBuilder();
            if (wp.Position.Latitude >= 0) objStrBuilder.Append("N");
            else objStrBuilder.Append("S");
            int val = (int)Math.Truncate(wp.Position.Latitude);
            objStrBuilder.Append(Math.Abs(val).ToString().PadLeft(2, '0'));
            int add;
            // The fractional degrees come from the remainder by the whole degrees. The zero-degree
            // case uses the value itself, since a remainder by zero would give NaN. Math.Abs
            // removes the sign the remainder keeps for negative values.
            if (val != 0) add = (int)(Math.Round((wp.Position.Latitude % val) * 60, 1) * 10);
            else add = (int)(Math.Round(wp.Position.Latitude * 60, 1) * 10);
            objStrBuilder.Append(Math.Abs(add).ToString().PadLeft(3, '0'));
            if (wp.Position.Longitude >= 0) objStrBuilder.Append("E");
            else objStrBuilder.Append("W");
            val = (int)Math.Truncate(wp.Position.Longitude);
            objStrBuilder.Append(Math.Abs(val).ToString().PadLeft(3, '0'));
            if (val != 0) add = (int)(Math.Round((wp.Position.Longitude % val) * 60, 1) * 10);
            else add = (int)(Math.Round(wp.Position.Longitude * 60, 1) * 10);
            objStrBuilder.Append(Math.Abs(add).ToString().PadLeft(3, '0'));
            return objStrBuilder.ToString();
        }
        /// <summary>
        /// Empties both route lists and clears the airports and procedures. NextWpt and
        /// LastActiveWpt are left as they are.
        /// </summary>
        public void ClearFlightPlan()
        {
            FullRoute.Clear();
            DisplayRoute.Clear();
            DestinationAirport = null;
            DepartureAirport = null;
            ActiveApproach = null;
            ActiveSID = null;
            ActiveSTAR = null;
        }


        /// <summary>
        /// Plain wrapper over _NextWaypoint. FindNextWaypoint declares a local of the same name, so
        /// it does not set this property.
        /// </summary>
        public Wpt NextWpt
        {
            get => _NextWaypoint;
            set => _NextWaypoint = value;
        }

        /// <summary>
        /// Returned by FindNextWaypoint when no candidate is found; nothing in this file assigns
        /// it.
        /// </summary>
        private Wpt LastActiveWpt
        {
            get => _LastActiveWpt;
            set => _LastActiveWpt = value;
        }

        /// <summary>
        /// Returns the waypoint to fly to from Pos, or null when the route or the position is
        /// missing. A first pass looks at the boundary between passed and unpassed waypoints; a
        /// catch-up pass scans from the last passed waypoint; final checks set Passed flags and
        /// skip duplicates.
        /// </summary>
        public Wpt FindNextWaypoint(GeoPoint Pos)
        {
            double AircraftTurnToWaypoint;
            Wpt NextWpt = null;
            if (DisplayRoute.Count < 2)
            {
                BuildFullAndDisplayRoutes();//If we have been on the ground and changed airport the BuildRoute may not have been
                //called, and our DisplayRoute will be missing
                if (DisplayRoute.Count < 2) return null;//if we still don't have two waypoints know the destination hasn't been set yet
            }
            if (Pos == null) return null;
            // The loop runs i from 1 to Count - 2 so that i + 1 is always valid. Case one: i is
            // the first unpassed waypoint and Pos is before segment i to i+1, so i is next. Case
            // two: i is passed and Pos is abeam segment i to i+1, so i+1 is next. Both require the
            // absolute TurnToPosition result toward i+1 to be under 90.
            for (var i = 1; i < DisplayRoute.Count - 1; i++)
            {
                if (!DisplayRoute[i].Passed && DisplayRoute[i - 1].Passed)
                {
                    if (Pos.IsBeforeSegment(DisplayRoute[i], DisplayRoute[i + 1]))
                    {
                        AircraftTurnToWaypoint = DataMgr.userAcft.TurnToPosition(DisplayRoute[i + 1].Position);
                        if (Math.Abs(AircraftTurnToWaypoint) < 90)
                        {
                            NextWpt = DisplayRoute[i];
                            break;
                        }
                    }
                }
                if (!DisplayRoute[i + 1].Passed && DisplayRoute[i].Passed)
                {
                    if (Pos.IsAbeamSegment(DisplayRoute[i], DisplayRoute[i + 1]))
                    {
                        AircraftTurnToWaypoint = DataMgr.userAcft.TurnToPosition(DisplayRoute[i + 1].Position);
                        if (Math.Abs(AircraftTurnToWaypoint) < 90)
                        {
                            NextWpt = DisplayRoute[i + 1];
                            break;
                        }
                    }
                }
            }
            if (NextWpt == null)
            {
                // On the ground at the departure airport, DisplayRoute[1] is returned directly and
                // no Passed flags change.
                if (DataMgr.userAcft.OnGround)
                {
                    if (DisplayRoute.Count > 1)
                    {
                        if (DataMgr.userAcft.NearestAirport == DepartureAirport)
                        {
                            return DisplayRoute[1];
                        }
                    }
                }
                var LastPassedWpt = DisplayRoute.FindLastIndex(w => w.Passed == true);//Catch up required ? 
                if (LastPassedWpt < 0)//none have been passed, make sure the first is flagged as passed so we don't end up in a loop
                {
                    DisplayRoute.First().Passed = true;
                    LastPassedWpt = 0;
                }
                // Catch-up: the first segment from the last passed index that Pos is abeam of,
                // with a turn under 90, gives the next waypoint. Every waypoint before it is
                // marked passed, e.g. last passed 2 and abeam 5 to 6 marks 2 to 5 and returns 6.
                for (int i = LastPassedWpt; i < DisplayRoute.Count - 1; i++)
                {
                    if (Pos.IsAbeamSegment(DisplayRoute[i], DisplayRoute[i + 1]))
                    {
                        AircraftTurnToWaypoint = DataMgr.userAcft.TurnToPosition(DisplayRoute[i + 1].Position);
                        if (Math.Abs(AircraftTurnToWaypoint) < 90)
                        {
                            NextWpt = DisplayRoute[i + 1];
                            int WptIdx = DisplayRoute.IndexOf(NextWpt);
                            for (int j = LastPassedWpt; j < WptIdx; j++) DisplayRoute[j].Passed = true;
                            break;
                        }
                    }
                }
                //Nothing found with the above criteria, fall back to the last active waypoint
                if (NextWpt == null) return LastActiveWpt;
            }
            // The candidate counts as reached when its predecessor is passed and either it is
            // within 0.2 of Pos or the turn to it exceeds 120. The first route waypoint is always
            // treated as reached.
            if ((NextWpt.PreviousWaypoint != null && NextWpt.PreviousWaypoint.Passed == true && 
                ((NextWpt.Position.DistanceTo(Pos) < 0.2) || Math.Abs(DataMgr.userAcft.TurnToPosition(NextWpt.Position)) > 120)) ||
                DisplayRoute.IndexOf(NextWpt) == 0)
            {
                NextWpt.Passed = true;
            }
            if (NextWpt.Passed)
            {
                // A reached waypoint is stepped past, as are consecutive waypoints sharing its
                // identifier, so the result is the following distinct waypoint.
                while (DisplayRoute.IndexOf(NextWpt) == 0 ||
                    (NextWpt.NextWaypoint != null && NextWpt.NextWaypoint.Identifier == NextWpt.Identifier))
                {
                    NextWpt.Passed = true;
                    NextWpt = NextWpt.NextWaypoint;
                }
                return NextWpt;
            }
            return NextWpt;
        }
        /// <summary>
        /// Variant that works on a copy of DisplayRoute without passed waypoints and waypoints at
        /// (0, 0). It returns DisplayRoute[1] when Pos is null.
        /// </summary>
        public Wpt FindNextWaypointOld(GeoPoint Pos)
        {
            if (DisplayRoute.Count < 2)
            {
                BuildFullAndDisplayRoutes();//If we have been on the ground and changed airport the BuildRoute may not have been
                //called, and our DisplayRoute will be missing
                if (DisplayRoute.Count < 2) return null;//if we still don't have two waypoints know the destination hasn't been set yet
            }
            if (Pos == null) return DisplayRoute[1];

            Wpt NextWpt = null;
            var DRCopy = new List<Wpt>();
            DRCopy.AddRange(DisplayRoute);

            int RemovedWpts = DRCopy.RemoveAll(w => w.Passed == true || w.Position.Equals(new GeoPoint(0, 0)));
            int i = 1;//We know we are passed the first point
            while (i < DRCopy.Count() - 1)
            {
                // Waypoints at the same position as their predecessor are stepped over, stopping
                // at Count - 2 so that i + 1 stays in range.
                while ((DRCopy[i - 1].Position.Equals(DRCopy[i].Position) || DRCopy[i].Passed) && i < DRCopy.Count - 2)
                {
                    i++;
                }

                //check if the next wpt is prohibiting, if so try returning the next in the list instead:
                if (i < DRCopy.Count - 1 && (Pos.IsBeforeSegment(DRCopy[i], DRCopy[i + 1]) || Pos.IsAbeamSegment(DRCopy[i - 1], DRCopy[i])))
                {
                    if (!DRCopy[i].Passed)
                    {
                        // A candidate ahead of Pos is accepted only within its TrackDistance plus
                        // 0.25 of Pos.
                        if (Pos.DistanceTo(DRCopy[i].Position) < DRCopy[i].TrackDistance+0.25)
                        {
                            NextWpt = DRCopy[i];
                            break;
                        }
                    }
                }

                // Once Pos is past segment i-1 to i, the following waypoint is taken if Pos is
                // within that waypoint's TrackDistance plus 0.25 of waypoint i.
                if (Pos.IsPastSegment(DRCopy[i - 1], DRCopy[i]))
                {
                    if (i < DRCopy.Count - 1)
                    {
                        if (!DRCopy[i + 1].Passed)
                        {
                            if (Pos.DistanceTo(DRCopy[i].Position) < DRCopy[i + 1].TrackDistance + 0.25)
                            {
                                NextWpt = DRCopy[i + 1];
                                break;
                            }
                        }
                    }
                }
                i++;
            }
            if (NextWpt == null)
            {
                // Fallback: the first unpassed waypoint with LatLonSet. If that is the copy's
                // first entry, it is marked passed and the second entry is returned instead.
                NextWpt = DRCopy.Where(w => w.Passed == false && w.LatLonSet == true).FirstOrDefault();
                if (NextWpt != null)
                {
                    if (NextWpt.Equals(DRCopy[0]) && DRCopy.Count > 1)
                    {
                        NextWpt.Passed = true;
                        NextWpt = DRCopy[1];
                    }
                }
            }

            return NextWpt;
        }
    }
}
