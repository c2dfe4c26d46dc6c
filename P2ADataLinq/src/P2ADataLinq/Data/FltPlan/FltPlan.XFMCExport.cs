using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HtmlAgilityPack;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Creates a string that can be used to paste into the SMARTCARS / xFMC request area. It will contain a space-delimited
        /// list of waypoints to be requested from the xFMC. This is distinctly different from a proper ICAO filed flight plan,
        /// in that it's mostly intended to be human-readable.
        /// </summary>
        /// <param name="FilePath">File to write the route string to.</param>
        public void ExportToXFMCString(string FilePath)
        {
            // The route needs at least a departure and a destination entry; with fewer, nothing is
            // written and nothing is announced.
            if (DisplayRoute.Count < 2)
                return;

            StringBuilder routeStressString = new System.Text.StringBuilder();

            // The departure is written only when the first display entry is a runway or an
            // airport; any other type starts the string at the SID or route.
            if (new WptType[] { WptType.Runway, WptType.Airport }.Contains(DisplayRoute[0].Type))
            {
                routeStressString.Append(DisplayRoute[0].Identifier + " ");
            }

            //If there's a SID, put it in the string
            if (this.ActiveSID != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints == true)
                {
                    //Add all the sid fix waypoints
                    foreach (Wpt w in this.ActiveSID.FullWpts)
                    {
                        // This is a substring test on the whole string, so a fix is also skipped
                        // when its identifier appears inside an earlier token.
                        if (routeStressString.ToString().Contains(w.Identifier) == false)
                        {
                            if (DataMgr.GetNavFix(w.Identifier) != null)
                                routeStressString.Append((routeStressString.Length > 0 && !routeStressString.ToString().EndsWith(" ") ? " " : "") + "DCT " + w.Identifier);
                        }
                    }

                    routeStressString.Append(" ");
                }
                else
                {
                    routeStressString.Append("DCT ");

                    //Add the last sid fix waypoint
                    if ((this.ActiveSID.FullWpts.Last().Identifier ?? "") != (this.DisplayRoute[0].Identifier ?? ""))
                    {
                        routeStressString.AppendFormat(this.ActiveSID.FullWpts.Last().Identifier + " ");
                    }
                }
            }

            // An empty lastAirway means no airway is open, so the next airway name is written in
            // full.
            string lastAirway = "";
            string lastWaypoint = "";

            //Add the route after the SID - only including airways, waypoints, and basic navaids
            for (int i = 0; i <= this.Route.Wpts.Count - 1; i++)
            {
                // Entries named "DCT" are not written as fixes; the direct legs come from each
                // fix's Via instead.
                Wpt w = this.Route.Wpts[i];

                if (i == 0)
                {
                    // When the SID branch already ended the string with this fix, it is not
                    // written a second time.
                    if (routeStressString.ToString().EndsWith(w.Identifier + " "))
                        continue; //Don't write the first waypoint again if it's due to a SID
                }

                if (w.Identifier != "DCT")
                {
                    //Handle direct to via wpts
                    if (w.Via == "DIRECT")
                    {
                        // Only the first direct leg in the whole string gets this path. It jumps
                        // straight to writing the fix so the branch below cannot add a second
                        // "DCT".
                        if (routeStressString.ToString().Contains("DCT") == false)
                        {
                            if (ActiveSID != null && AppSettings.ExportSIDSTARWaypoints == false)
                                routeStressString.Append("DCT ");
                            else
                                routeStressString.Append("DCT ");

                            lastAirway = "";
                            goto WriteWptToString;
                        }
                    }

                    //Handle a direct to waypoint
                    if (w.Via == "DIRECT")
                    {
                        routeStressString.Append("DCT ");
                        lastAirway = "";
                    }
                    else if (routeStressString.ToString().EndsWith("DCT"))
                        lastAirway = "";
                    else
                    {
                        //Handle via changes - let's check to see if the airway is the same as the last airway, or if it came off the
                        //SID / onto the STAR
                        if (string.IsNullOrEmpty(w.Via) == false &&
                            (string.IsNullOrEmpty(lastAirway) || lastAirway != w.Via) &&
                            w.Via != "DIRECT" && w.Via.Contains("->") == false)
                        {
                            routeStressString.Append(w.Via.Trim() + " ");
                            // Trimmed so the next fix's Via on the same airway compares equal and
                            // the name isn't repeated.
                            lastAirway = w.Via.Trim();
                        }
                        else
                        {
                            //Handle via changes - are we back to the previous airway?
                            if (string.IsNullOrEmpty(lastWaypoint) == false && lastAirway == (w.Via ?? ""))
                            {
                                //We are so remove the via from the string and continue
                                int lastAt = routeStressString.ToString().LastIndexOf(lastWaypoint + " ");
                                if (lastAt >= 0)
                                    routeStressString.Remove(lastAt, lastWaypoint.Length + 1);
                                goto WriteWptToString;
                            }

                            //Not a via we are ignoring, so attach a direct to
                            if (AppSettings.ExportSIDSTARWaypoints)
                                routeStressString.Append("DCT ");
                        }
                    }

                    // Both gotos land here so the fix is still recorded and written after its leg
                    // prefix.
                    WriteWptToString:

                    lastWaypoint = w.Identifier;

                    switch (w.Type)
                    {
                        case WptType.Airport:
                            routeStressString.Append(w.Identifier + " ");
                            break;
                            
                        case WptType.NDB:
                            routeStressString.Append(w.Identifier + " ");
                            break;

                        case WptType.VOR:
                            routeStressString.Append(w.Identifier + " ");
                            break;

                        case WptType.Runway:
                            routeStressString.Append(w.Identifier + " ");
                            break;

                        case WptType.Waypoint:
                        case WptType.Terminal_Waypoint:
                        case WptType.Named:
                            //These can be either "native" Navigraph waypoints, OR they can be TERPS waypoints
                            // so we need to check the database to see if this is a TERPS waypoint - otherwise
                            // we just leave it out.
                            if (DataMgr.GetNearestNavFix(w.Identifier, w.Position) != null)
                                routeStressString.Append(w.Identifier + " ");
                            break;

                        case WptType.TERPLeg:
                            //These can be either "native" Navigraph waypoints, OR they can be TERPS waypoints
                            // so we need to check the database to see if this is a TERPS waypoint - otherwise
                            // we just leave it out.
                            if (DataMgr.GetNearestNavFix(w.Identifier, w.Position) != null)
                                routeStressString.Append(w.Identifier + " ");
                            break;
                    }
                }
            }

            //Check to see if we have a STAR, then we can use this as the last waypoint
            if (this.ActiveSTAR != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    foreach (Wpt w in ActiveSTAR.FullWpts)
                    {
                        //If this waypoint isn't already in the string...
                        if (routeStressString.ToString().Trim().EndsWith(w.Identifier) == false)
                        {
                            if (w.Identifier != "DCT")
                                routeStressString.Append("DCT " + w.Identifier + " ");
                        }
                    }
                }
                else
                {
                    //Okay - so we already have B, we are going to point to A-B-C, so we can just remove the first waypoint and append the rest
                    if (!routeStressString.ToString().EndsWith(ActiveSTAR.FullWpts.First().Identifier + " "))
                    {
                        routeStressString.Append("DCT " + ActiveSTAR.FullWpts.First().Identifier + " ");
                    }

                    routeStressString.Append("DROP ");
                }
            }

            if (ActiveApproach != null)
            {
                if (AppSettings.ExportSIDSTARWaypoints)
                {
                    foreach (Wpt w in ActiveApproach.FullWpts)
                    {
                        routeStressString.Append("DCT " + w.Identifier + " ");
                    }
                }
            }
            else
                routeStressString.Append("DCT ");

            //No star, so now lets see if we have a runway or an airport
            if (this.ActiveApproach == null || AppSettings.ExportSIDSTARWaypoints == false)
            {
                if (DisplayRoute.Last().Type == WptType.Runway)
                {
                    routeStressString.Append(DisplayRoute.Last().Identifier);
                }
                else if (DisplayRoute.Last().Type == WptType.Airport)
                    routeStressString.Append(DisplayRoute.Last().Identifier);
            }

            // The StreamWriter overwrites any existing file at FilePath. An invalid path throws
            // before the speech announcement.
            using (StreamWriter outputFile = new StreamWriter(FilePath))
            {
                outputFile.Write(routeStressString.ToString());
                outputFile.Close();
            }

            SpeechExchangeMgr.PublishPhrase("Exported flight plan to " + Path.GetFileName(FilePath) + ", you can paste it into SMARTCARS / FSMC / xFMC",
                "", P2ADataLinq.Speech.SpeechExchangeEventType.PublishInfo);
        }
    }
}
